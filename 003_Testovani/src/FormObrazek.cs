/*
 * Shows an operator instruction picture with OK and ERR buttons and closes on either, leaving the
 * answer in stav for the caller to read after the form closes; HideErr turns it into a plain
 * acknowledgement.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Testovani
{
    /// <summary>
    /// Obrázek s pokynem pro obsluhu; OK nastaví stav = true, ERR (nebo zavření) stav = false.
    /// </summary>
    public class FormObrazek : Form
    {
        /// <summary>
        /// Set only by the buttons; closing the window any other way leaves the default false,
        /// which counts as a failure.
        /// </summary>
        public bool stav;
        private Button btnOK;
        private Button btnErr;

        public FormObrazek(string caption, string imagePath)
        {
            Text = caption;
            Size = new Size(800, 600);
            StartPosition = FormStartPosition.CenterScreen;
            PictureBox pictureBox = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
            if (File.Exists(imagePath))
                pictureBox.Image = Image.FromStream(new MemoryStream(File.ReadAllBytes(imagePath)));
            btnOK = new Button { Text = "OK", Dock = DockStyle.Right, Width = 120, BackColor = Color.LightGreen };
            btnErr = new Button { Text = "ERR", Dock = DockStyle.Left, Width = 120, BackColor = Color.IndianRed };
            btnOK.Click += (s, e) => { stav = true; Close(); };
            btnErr.Click += (s, e) => { stav = false; Close(); };
            Panel panel = new Panel { Dock = DockStyle.Bottom, Height = 50 };
            panel.Controls.AddRange(new Control[] { btnOK, btnErr });
            Controls.AddRange(new Control[] { pictureBox, panel });
            // Enter presses OK.
            AcceptButton = btnOK;
        }

        /// <summary>
        /// Jen potvrzení pokynu, bez volby chyby.
        /// </summary>
        public void HideErr()
        {
            btnErr.Visible = false;
        }
    }
}
