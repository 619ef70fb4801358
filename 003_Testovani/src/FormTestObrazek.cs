/*
 * Shows a picture for the operator to judge, with OK and ERR buttons, an optional help picture on
 * the right and an optional large text line on top. Either button stores the answer in stav and
 * sets hide; a modal dialog then closes, while a form shown with Show is only hidden so the same
 * instance can be shown again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Testovani
{
    /// <summary>
    /// Kontrola obsluhou podle obrázku (LED, displej); volající plní pictureBox2 a zobrazí okno
    /// modálně nebo v cyklu přes Show. Odpověď: stav (OK = true), hide = obsluha odpověděla.
    /// </summary>
    public class FormTestObrazek : Form
    {
        public bool stav;
        /// <summary>
        /// Set on any answer and never cleared here, so it stays true after the first answer until
        /// something outside resets it.
        /// </summary>
        public bool hide;
        public PictureBox pictureBox2;
        public PictureBox pictureBoxHelp;
        public Button btnOK;
        public TextBox textBoxContainer;
        private Button btnErr;

        public FormTestObrazek()
        {
            Size = new Size(800, 600);
            StartPosition = FormStartPosition.CenterScreen;
            pictureBox2 = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
            // Hidden until ShowHelp.
            pictureBoxHelp = new PictureBox { Dock = DockStyle.Right, Width = 300, SizeMode = PictureBoxSizeMode.Zoom, Visible = false };
            textBoxContainer = new TextBox { Dock = DockStyle.Top, ReadOnly = true, TextAlign = HorizontalAlignment.Center, Font = new Font(FontFamily.GenericSansSerif, 24F), Visible = false };
            btnOK = new Button { Text = "OK", Dock = DockStyle.Right, Width = 120, BackColor = Color.LightGreen };
            btnErr = new Button { Text = "ERR", Dock = DockStyle.Left, Width = 120, BackColor = Color.IndianRed };
            btnOK.Click += (s, e) => Odpoved(true);
            btnErr.Click += (s, e) => Odpoved(false);
            Panel panel = new Panel { Dock = DockStyle.Bottom, Height = 50 };
            panel.Controls.AddRange(new Control[] { btnOK, btnErr });
            Controls.AddRange(new Control[] { pictureBox2, pictureBoxHelp, textBoxContainer, panel });
            // Enter answers OK.
            AcceptButton = btnOK;
        }

        private void Odpoved(bool ok)
        {
            stav = ok;
            hide = true;
            if (Modal) Close();
            else Hide();
        }

        public void ShowHelp()
        {
            pictureBoxHelp.Visible = true;
        }

        public void HideErr()
        {
            btnErr.Visible = false;
        }
    }
}
