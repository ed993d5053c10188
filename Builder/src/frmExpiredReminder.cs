/*
 * Shows a fixed-size notice that either the licence or the maintenance period ran out on the given
 * date, with the title and wording chosen by the Expired value. Enter and Escape both close it
 * through its single OK button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Builder
{
    /// <summary>
    /// Tells the user that the licence, or its maintenance period, has expired.
    /// </summary>
    public class frmExpiredReminder : Form
    {
        public enum Expired
        {
            License,
            Maintenance
        }

        public frmExpiredReminder(DateTime dtExpired, Expired What)
        {
            Text = What == Expired.License ? "License Expired" : "Maintenance Period Expired";
            ClientSize = new Size(360, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            // ToShortDateString uses the current culture's short date format and does not convert
            // the value, so a UTC expiry date is shown as UTC.
            string strMessage = What == Expired.License
                ? "Your developer license expired on " + dtExpired.ToShortDateString() + ". Renew it to build installers."
                : "Your maintenance period expired on " + dtExpired.ToShortDateString() + ". Renew it to receive updates.";
            var lblMessage = new Label { Name = "lblMessage", Location = new Point(12, 12), Size = new Size(336, 50), Text = strMessage };
            var bttnOK = new Button { Text = "OK", Location = new Point(260, 72), Size = new Size(88, 28), DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[] { lblMessage, bttnOK });
            AcceptButton = bttnOK;
            CancelButton = bttnOK;
        }
    }
}
