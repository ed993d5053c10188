/*
 * Lays out, in code, a dialog that adds or edits one project item, filling its fields from the
 * given item when there is one. The item passed in is not modified. When the dialog closes with
 * OK, a new ProjectItem is built from the fields and exposed as EditedItem, with both file paths
 * made relative to the solution folder when they lie inside it. The Browse buttons open in the
 * solution folder and put chosen files in the same relative form.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Builder.Storage;

namespace Builder
{
    /// <summary>
    /// Edits a project item. Paths inside the solution folder are kept relative to it. Cancel
    /// changes nothing; OK makes EditedItem.
    /// </summary>
    public class frmEditProjectItem : Form
    {
        /// <summary>
        /// Serves as both the browse dialog's start folder and the base for relative paths. When it
        /// is null or empty, paths stay as entered.
        /// </summary>
        readonly string m_strSolutionFolder;
        readonly TextBox txtProjectFile;
        readonly TextBox txtPolicyFile;
        readonly TextBox txtDestinationFolder;
        readonly CheckBox chkCreateShortcut;
        readonly TextBox txtName;
        readonly TextBox txtDescription;

        public frmEditProjectItem(string strSolutionFolder, ProjectItem Item)
        {
            m_strSolutionFolder = strSolutionFolder;

            Text = Item == null ? "Add Project" : "Edit Project";
            ClientSize = new Size(470, 250);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            // Rows are 32 pixels apart. Only rows given a file filter get a Browse button and a
            // narrower box.
            txtProjectFile = AddRow("Project file:", "txtProjectFile", 12, "Projects (*.mlpz)|*.mlpz|All files (*.*)|*.*");
            txtPolicyFile = AddRow("Policy file:", "txtPolicyFile", 44, "Policies (*.xml)|*.xml|All files (*.*)|*.*");
            txtDestinationFolder = AddRow("Destination folder:", "txtDestinationFolder", 76, null);
            txtName = AddRow("Name:", "txtName", 108, null);
            txtDescription = AddRow("Description:", "txtDescription", 140, null);
            chkCreateShortcut = new CheckBox { Name = "chkCreateShortcut", Text = "Create a start menu shortcut", Location = new Point(120, 172), AutoSize = true };
            var bttnOK = new Button { Name = "bttnOK", Text = "OK", Location = new Point(282, 210), Size = new Size(88, 28), DialogResult = DialogResult.OK };
            var bttnCancel = new Button { Text = "Cancel", Location = new Point(376, 210), Size = new Size(88, 28), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { chkCreateShortcut, bttnOK, bttnCancel });
            AcceptButton = bttnOK;
            CancelButton = bttnCancel;

            // A null item means a new project, so the fields start empty.
            if (Item != null)
            {
                txtProjectFile.Text = Item.ProjectFileSourcePath;
                txtPolicyFile.Text = Item.PolicyFileSourcePath;
                txtDestinationFolder.Text = Item.DestinationFolder;
                chkCreateShortcut.Checked = Item.CreateShortcut;
                txtName.Text = Item.Name;
                txtDescription.Text = Item.Description;
            }
            // EditedItem is built while the form closes, after the button that closed it has set
            // DialogResult.
            FormClosing += frmEditProjectItem_FormClosing;
        }

        /// <summary>
        /// Stays null unless the dialog closed with OK.
        /// </summary>
        public ProjectItem EditedItem { get; private set; }

        TextBox AddRow(string strLabel, string strName, int nTop, string strFilter)
        {
            // A row with a Browse button gets a box 250 wide so the button fits at x 376; other
            // boxes are 344 wide and end at the same right edge, 464.
            var Box = new TextBox { Name = strName, Location = new Point(120, nTop), Size = new Size(strFilter == null ? 344 : 250, 20) };
            Controls.Add(new Label { Text = strLabel, Location = new Point(12, nTop + 3), AutoSize = true });
            Controls.Add(Box);
            if (strFilter != null)
            {
                var bttnBrowse = new Button { Text = "Browse...", Location = new Point(376, nTop - 2), Size = new Size(88, 24) };
                // The lambda captures this row's box and filter, so each Browse button fills its
                // own field.
                bttnBrowse.Click += (sender, e) => BrowseFor(Box, strFilter);
                Controls.Add(bttnBrowse);
            }
            return Box;
        }

        void BrowseFor(TextBox Box, string strFilter)
        {
            // The using block disposes the dialog once it has closed.
            using (var Dlg = new OpenFileDialog { Filter = strFilter, InitialDirectory = m_strSolutionFolder })
            {
                if (Dlg.ShowDialog(this) == DialogResult.OK)
                {
                    Box.Text = MakeRelative(Dlg.FileName);
                }
            }
        }

        /// <summary>
        /// A path inside the solution folder becomes relative to it; any other stays as it is.
        /// </summary>
        string MakeRelative(string strPath)
        {
            // Empty paths, a missing solution folder and relative paths come back unchanged, so a
            // path that is already relative is not resolved again.
            if (string.IsNullOrEmpty(strPath) || string.IsNullOrEmpty(m_strSolutionFolder) || !Path.IsPathRooted(strPath))
                return strPath;

            // The trailing separator is forced so that C:\Sln does not match C:\SlnOld\App.mlpz as
            // a prefix.
            string strFolder = Path.GetFullPath(m_strSolutionFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string strFullPath = Path.GetFullPath(strPath);
            // The match ignores case, so C:\sln\Apps\A.mlpz under C:\Sln gives Apps\A.mlpz; a path
            // outside the folder comes back in the normalised form GetFullPath gives it.
            return strFullPath.StartsWith(strFolder, StringComparison.OrdinalIgnoreCase) ? strFullPath.Substring(strFolder.Length) : strFullPath;
        }

        void frmEditProjectItem_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel or the close box leaves EditedItem null.
            if (DialogResult == DialogResult.OK)
            {
                // Paths typed by hand are made relative here as well, like browsed ones; the
                // destination folder, name and description are kept exactly as typed.
                EditedItem = new ProjectItem
                {
                    ProjectFileSourcePath = MakeRelative(txtProjectFile.Text),
                    PolicyFileSourcePath = MakeRelative(txtPolicyFile.Text),
                    DestinationFolder = txtDestinationFolder.Text,
                    CreateShortcut = chkCreateShortcut.Checked,
                    Name = txtName.Text,
                    Description = txtDescription.Text
                };
            }
        }
    }
}
