using System.Drawing;
using System.Windows.Forms;

namespace Testovani
{
    /// <summary>
    /// Dotaz na hodnotu, kterou obsluha zapíše (např. verze DPS); text je předvyplněn hodnotou
    /// z konstruktoru. OK vrací DialogResult.OK, zavření nebo Storno DialogResult.Cancel.
    /// </summary>
    public class MessageBoxInput : Form
    {
        public TextBox inputBox;

        public MessageBoxInput(string hodnota)
        {
            Text = "Zadej hodnotu";
            ClientSize = new Size(300, 90);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            inputBox = new TextBox { Text = hodnota, Location = new Point(12, 12), Width = 276 };
            Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(132, 50) };
            Button btnStorno = new Button { Text = "Storno", DialogResult = DialogResult.Cancel, Location = new Point(213, 50) };
            Controls.AddRange(new Control[] { inputBox, btnOK, btnStorno });
            AcceptButton = btnOK;
            CancelButton = btnStorno;
        }
    }
}
