/*
 * Password prompt form. Load focuses the masked box and clears both the box and the stored value.
 * Clicking OK or pressing Return in the box stores the text in heslo and closes the form, and the
 * caller reads Heslo afterwards. A confirmed blank entry comes back as the text "Empty", while
 * closing without confirming leaves the empty string set by Load, so the two cases stay distinct.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ciselniky
{
    public class FormHeslo : Form
    {
#region Property

        string heslo;

        /// <summary>Vraci zadane heslo v textboxu</summary>
        public string Heslo
        {
            get { return heslo; }
            // A value set before the form is shown does not survive, because FormHeslo_Load clears
            // heslo.
            set { heslo = value; }
        }
#endregion

#region NevyuzitePromene
        private System.ComponentModel.IContainer components = null;

        /// <summary>Uvolni vsechny pouzivane zdroje.</summary>
        /// <param name="disposing">true, jestlize maji byt spravovane zdroje zlikvidovany; jinak false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Potřebná metoda zde uvedená (nepustí se editor kódu).
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonOK = new System.Windows.Forms.Button();
            this.maskedTextBoxPassword = new System.Windows.Forms.MaskedTextBox();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(62, 37);
            this.buttonOK.Margin = new System.Windows.Forms.Padding(2);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(58, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "&OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.ButtonOK_Click);
            // 
            // maskedTextBoxPassword
            // 
            this.maskedTextBoxPassword.Location = new System.Drawing.Point(10, 7);
            this.maskedTextBoxPassword.Margin = new System.Windows.Forms.Padding(2);
            this.maskedTextBoxPassword.Name = "maskedTextBoxPassword";
            this.maskedTextBoxPassword.PasswordChar = '*';
            this.maskedTextBoxPassword.Size = new System.Drawing.Size(162, 20);
            this.maskedTextBoxPassword.TabIndex = 0;
            this.maskedTextBoxPassword.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MaskedTextBoxPassword_KeyDown);
            // 
            // FormHeslo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(182, 67);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.maskedTextBoxPassword);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormHeslo";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Heslo";
            this.Load += new System.EventHandler(this.FormHeslo_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
#endregion

#region Grafika
        #region winControl
        private Button buttonOK;
        private MaskedTextBox maskedTextBoxPassword;
        #endregion
#endregion

        /// <summary>Konstruktor</summary>
        public FormHeslo()
        {
            InitializeComponent();
        }

        #region Event Zakladni
        private void FormHeslo_Load(object sender, EventArgs e)
        {
            maskedTextBoxPassword.Focus();
            // The chained assignment clears the box and the field together, so a form shown again
            // never displays or returns an earlier entry.
            heslo = maskedTextBoxPassword.Text = string.Empty;
        }

            /// <summary>Stiskn tlacitko OK, ulozi heslo</summary>
        private void ButtonOK_Click(object sender, EventArgs e)
        {
            // A blank box is stored as the literal "Empty" rather than an empty string, so
            // confirming with nothing typed differs from closing the window.
            heslo = maskedTextBoxPassword.Text.Equals(string.Empty) ? "Empty" : maskedTextBoxPassword.Text;
            maskedTextBoxPassword.Focus();
            this.Close();
        }

        /// <summary>Po stisku return potvrdi heslo</summary>
        private void MaskedTextBoxPassword_KeyDown(object sender, KeyEventArgs e)
        {
            // Return goes through the same handler as the button, so both ways of confirming store
            // the value identically.
            if (e.KeyCode == Keys.Return) ButtonOK_Click(this, new EventArgs());
        }
        #endregion
    }
}
