using System.Drawing;
using System.Windows.Forms;

namespace Telves.Comms.Core
{
    /// <summary>Dialog pro zadání jedné hodnoty obsluhou: pole inputBox s výchozím textem, OK a Cancel.</summary>
    public class MessageBoxInput : Form
    {
        public TextBox inputBox;

        public MessageBoxInput(string vychozi)
        {
            Text = "Zadejte hodnotu";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(260, 80);

            inputBox = new TextBox { Text = vychozi, Location = new Point(12, 12), Width = 236 };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(92, 45) };
            Button zrusit = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(173, 45) };
            Controls.AddRange(new Control[] { inputBox, ok, zrusit });
            AcceptButton = ok;
            CancelButton = zrusit;
        }
    }
}
