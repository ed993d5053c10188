/*
 * Builds a small fixed-size dialog in code showing the product name, version and company as
 * Application reports them. Its single OK button is both the accept and the cancel button, so
 * Enter and Escape each close it with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Builder
{
    /// <summary>
    /// The program's name, version and company.
    /// </summary>
    public class frmAbout : Form
    {
        public frmAbout()
        {
            Text = "About " + Application.ProductName;
            ClientSize = new Size(320, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var lblAbout = new Label
            {
                Name = "lblAbout",
                Location = new Point(12, 12),
                Size = new Size(296, 60),
                Text = Application.ProductName + Environment.NewLine + "Version " + Application.ProductVersion + Environment.NewLine + Application.CompanyName
            };
            // Setting DialogResult on the button closes the modal dialog when it is clicked, with
            // no handler needed.
            var bttnOK = new Button { Text = "OK", Location = new Point(220, 82), Size = new Size(88, 28), DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[] { lblAbout, bttnOK });
            AcceptButton = bttnOK;
            CancelButton = bttnOK;
        }
    }
}
