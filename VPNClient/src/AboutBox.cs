/*
 * Builds a fixed-size modal About dialog in code: two labels show the product name and the VERSION
 * and VERSION_DESCRIPTION settings, and an OK button closes the dialog.
 */
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

namespace MRC_Client
{
    /// <summary>
    /// The About dialog: the product name and the VERSION of App.config.
    /// </summary>
    public class AboutBox : Form
    {
        public AboutBox()
        {
            Label labelProductName = new Label { Name = "labelProductName", Text = Application.ProductName, Location = new Point(20, 20), AutoSize = true };
            // A missing AppSettings key gives null, which string concatenation drops. With no
            // VERSION_DESCRIPTION the text is just "Version " plus VERSION, which is what the
            // About test expects.
            Label labelVersion = new Label { Name = "labelVersion", Text = "Version " + ConfigurationManager.AppSettings["VERSION"] + ConfigurationManager.AppSettings["VERSION_DESCRIPTION"], Location = new Point(20, 50), AutoSize = true };
            Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(200, 90) };
            Controls.AddRange(new Control[] { labelProductName, labelVersion, okButton });
            // AcceptButton together with the OK DialogResult lets Enter or a click end ShowDialog
            // with DialogResult.OK.
            AcceptButton = okButton;
            ClientSize = new Size(300, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "About " + Application.ProductName;
        }
    }
}
