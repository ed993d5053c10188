/*
 * Shows build messages in a details list, one row per message, and answers whether any error or
 * warning was added since the last clear. Each row keeps its severity in Tag, which the checks
 * read back.
 */
using System.Linq;
using System.Windows.Forms;

namespace Builder
{
    /// <summary>
    /// Lists the build's messages with their severity.
    /// </summary>
    public class ccOutput : UserControl, IBuildOutput
    {
        readonly ListView lvMessages;

        public ccOutput()
        {
            lvMessages = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.Nonclickable };
            lvMessages.Columns.Add("Severity", 90);
            lvMessages.Columns.Add("Message", 1000);
            Controls.Add(lvMessages);
        }

        public bool AnyErrors => HasMessages(MessageSeverity.Error);

        public bool AnyWarnings => HasMessages(MessageSeverity.Warning);

        public void ClearMessages()
        {
            lvMessages.Items.Clear();
        }

        public void AddMessage(MessageSeverity Severity, string strMessage)
        {
            // Tag holds the boxed enum value that HasMessages unboxes.
            lvMessages.Items.Add(new ListViewItem(new[] { Severity.ToString(), strMessage }) { Tag = Severity });
        }

        bool HasMessages(MessageSeverity Severity)
        {
            // Scans every row each time AnyErrors or AnyWarnings is read.
            return lvMessages.Items.Cast<ListViewItem>().Any(x => (MessageSeverity)x.Tag == Severity);
        }
    }
}
