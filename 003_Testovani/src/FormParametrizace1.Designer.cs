namespace Testovani
{
    partial class FormParametrizace1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.inputZakazka = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.groupVyrobniCisla = new System.Windows.Forms.GroupBox();
            this.textBoxCPU = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textDigitalniCidlo6 = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.textDigitalniCidlo5 = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.textDigitalniCidlo4 = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.textDigitalniCidlo3 = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.textDigitalniCidlo2 = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.textDigitalniCidlo1 = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.textPT1000_2 = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.textPT1000 = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textVstupniDeska = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textPristroj = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupVyrobniCisla.SuspendLayout();
            this.SuspendLayout();
            // 
            // inputZakazka
            // 
            this.inputZakazka.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.inputZakazka.Enabled = false;
            this.inputZakazka.Location = new System.Drawing.Point(72, 22);
            this.inputZakazka.Margin = new System.Windows.Forms.Padding(2);
            this.inputZakazka.Name = "inputZakazka";
            this.inputZakazka.ReadOnly = true;
            this.inputZakazka.Size = new System.Drawing.Size(169, 20);
            this.inputZakazka.TabIndex = 2;
            this.inputZakazka.Text = "V24010/01";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(19, 24);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(49, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Zakázka";
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            // 
            // groupVyrobniCisla
            // 
            this.groupVyrobniCisla.Controls.Add(this.textBoxCPU);
            this.groupVyrobniCisla.Controls.Add(this.label3);
            this.groupVyrobniCisla.Controls.Add(this.textDigitalniCidlo6);
            this.groupVyrobniCisla.Controls.Add(this.label12);
            this.groupVyrobniCisla.Controls.Add(this.textDigitalniCidlo5);
            this.groupVyrobniCisla.Controls.Add(this.label11);
            this.groupVyrobniCisla.Controls.Add(this.textDigitalniCidlo4);
            this.groupVyrobniCisla.Controls.Add(this.label10);
            this.groupVyrobniCisla.Controls.Add(this.textDigitalniCidlo3);
            this.groupVyrobniCisla.Controls.Add(this.label9);
            this.groupVyrobniCisla.Controls.Add(this.textDigitalniCidlo2);
            this.groupVyrobniCisla.Controls.Add(this.label8);
            this.groupVyrobniCisla.Controls.Add(this.textDigitalniCidlo1);
            this.groupVyrobniCisla.Controls.Add(this.label7);
            this.groupVyrobniCisla.Controls.Add(this.textPT1000_2);
            this.groupVyrobniCisla.Controls.Add(this.label6);
            this.groupVyrobniCisla.Controls.Add(this.textPT1000);
            this.groupVyrobniCisla.Controls.Add(this.label5);
            this.groupVyrobniCisla.Controls.Add(this.textVstupniDeska);
            this.groupVyrobniCisla.Controls.Add(this.label4);
            this.groupVyrobniCisla.Controls.Add(this.textPristroj);
            this.groupVyrobniCisla.Controls.Add(this.label2);
            this.groupVyrobniCisla.Location = new System.Drawing.Point(12, 60);
            this.groupVyrobniCisla.Name = "groupVyrobniCisla";
            this.groupVyrobniCisla.Size = new System.Drawing.Size(260, 337);
            this.groupVyrobniCisla.TabIndex = 0;
            this.groupVyrobniCisla.TabStop = false;
            this.groupVyrobniCisla.Text = "Výrobní čísla";
            // 
            // textBoxCPU
            // 
            this.textBoxCPU.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxCPU.Location = new System.Drawing.Point(133, 60);
            this.textBoxCPU.Margin = new System.Windows.Forms.Padding(2);
            this.textBoxCPU.Name = "textBoxCPU";
            this.textBoxCPU.Size = new System.Drawing.Size(102, 20);
            this.textBoxCPU.TabIndex = 3;
            this.textBoxCPU.Text = "1847400030";
            this.textBoxCPU.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textVC_KeyDown);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 62);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(61, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "CPU deska";
            // 
            // textDigitalniCidlo6
            // 
            this.textDigitalniCidlo6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textDigitalniCidlo6.Enabled = false;
            this.textDigitalniCidlo6.Location = new System.Drawing.Point(133, 300);
            this.textDigitalniCidlo6.Margin = new System.Windows.Forms.Padding(2);
            this.textDigitalniCidlo6.Name = "textDigitalniCidlo6";
            this.textDigitalniCidlo6.Size = new System.Drawing.Size(102, 20);
            this.textDigitalniCidlo6.TabIndex = 21;
            this.textDigitalniCidlo6.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textVC_KeyDown);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(13, 302);
            this.label12.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(78, 13);
            this.label12.TabIndex = 20;
            this.label12.Text = "Digitalni čidlo 6";
            // 
            // textDigitalniCidlo5
            // 
            this.textDigitalniCidlo5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textDigitalniCidlo5.Enabled = false;
            this.textDigitalniCidlo5.Location = new System.Drawing.Point(133, 276);
            this.textDigitalniCidlo5.Margin = new System.Windows.Forms.Padding(2);
            this.textDigitalniCidlo5.Name = "textDigitalniCidlo5";
            this.textDigitalniCidlo5.Size = new System.Drawing.Size(102, 20);
            this.textDigitalniCidlo5.TabIndex = 19;
            this.textDigitalniCidlo5.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textVC_KeyDown);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(13, 278);
            this.label11.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(78, 13);
            this.label11.TabIndex = 18;
            this.label11.Text = "Digitalni čidlo 5";
            // 
            // textDigitalniCidlo4
            // 
            this.textDigitalniCidlo4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textDigitalniCidlo4.Enabled = false;
            this.textDigitalniCidlo4.Location = new System.Drawing.Point(133, 252);
            this.textDigitalniCidlo4.Margin = new System.Windows.Forms.Padding(2);
            this.textDigitalniCidlo4.Name = "textDigitalniCidlo4";
            this.textDigitalniCidlo4.Size = new System.Drawing.Size(102, 20);
            this.textDigitalniCidlo4.TabIndex = 17;
            this.textDigitalniCidlo4.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textVC_KeyDown);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(13, 254);
            this.label10.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(78, 13);
            this.label10.TabIndex = 16;
            this.label10.Text = "Digitalni čidlo 4";
            // 
            // textDigitalniCidlo3
            // 
            this.textDigitalniCidlo3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textDigitalniCidlo3.Enabled = false;
            this.textDigitalniCidlo3.Location = new System.Drawing.Point(133, 228);
            this.textDigitalniCidlo3.Margin = new System.Windows.Forms.Padding(2);
            this.textDigitalniCidlo3.Name = "textDigitalniCidlo3";
            this.textDigitalniCidlo3.Size = new System.Drawing.Size(102, 20);
            this.textDigitalniCidlo3.TabIndex = 15;
            this.textDigitalniCidlo3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textVC_KeyDown);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(13, 230);
            this.label9.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(78, 13);
            this.label9.TabIndex = 14;
            this.label9.Text = "Digitalni čidlo 3";
            // 
            // textDigitalniCidlo2
            // 
            this.textDigitalniCidlo2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textDigitalniCidlo2.Enabled = false;
            this.textDigitalniCidlo2.Location = new System.Drawing.Point(133, 204);
            this.textDigitalniCidlo2.Margin = new System.Windows.Forms.Padding(2);
            this.textDigitalniCidlo2.Name = "textDigitalniCidlo2";
            this.textDigitalniCidlo2.Size = new System.Drawing.Size(102, 20);
            this.textDigitalniCidlo2.TabIndex = 13;
            this.textDigitalniCidlo2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textVC_KeyDown);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(13, 206);
            this.label8.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(78, 13);
            this.label8.TabIndex = 12;
            this.label8.Text = "Digitalni čidlo 2";
            // 
            // textDigitalniCidlo1
            // 
            this.textDigitalniCidlo1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textDigitalniCidlo1.Enabled = false;
            this.textDigitalniCidlo1.Location = new System.Drawing.Point(133, 180);
            this.textDigitalniCidlo1.Margin = new System.Windows.Forms.Padding(2);
            this.textDigitalniCidlo1.Name = "textDigitalniCidlo1";
            this.textDigitalniCidlo1.Size = new System.Drawing.Size(102, 20);
            this.textDigitalniCidlo1.TabIndex = 11;
            this.textDigitalniCidlo1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textVC_KeyDown);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(13, 182);
            this.label7.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(78, 13);
            this.label7.TabIndex = 10;
            this.label7.Text = "Digitalni čidlo 1";
            // 
            // textPT1000_2
            // 
            this.textPT1000_2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textPT1000_2.Enabled = false;
            this.textPT1000_2.Location = new System.Drawing.Point(133, 145);
            this.textPT1000_2.Margin = new System.Windows.Forms.Padding(2);
            this.textPT1000_2.Name = "textPT1000_2";
            this.textPT1000_2.Size = new System.Drawing.Size(102, 20);
            this.textPT1000_2.TabIndex = 9;
            this.textPT1000_2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textVC_KeyDown);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(13, 147);
            this.label6.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(106, 13);
            this.label6.TabIndex = 8;
            this.label6.Text = "PT1000 na rozšíření";
            // 
            // textPT1000
            // 
            this.textPT1000.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textPT1000.Enabled = false;
            this.textPT1000.Location = new System.Drawing.Point(133, 121);
            this.textPT1000.Margin = new System.Windows.Forms.Padding(2);
            this.textPT1000.Name = "textPT1000";
            this.textPT1000.Size = new System.Drawing.Size(102, 20);
            this.textPT1000.TabIndex = 7;
            this.textPT1000.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textVC_KeyDown);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(13, 123);
            this.label5.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(82, 13);
            this.label5.TabIndex = 6;
            this.label5.Text = "PT1000 na HW";
            // 
            // textVstupniDeska
            // 
            this.textVstupniDeska.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textVstupniDeska.Enabled = false;
            this.textVstupniDeska.Location = new System.Drawing.Point(133, 84);
            this.textVstupniDeska.Margin = new System.Windows.Forms.Padding(2);
            this.textVstupniDeska.Name = "textVstupniDeska";
            this.textVstupniDeska.Size = new System.Drawing.Size(102, 20);
            this.textVstupniDeska.TabIndex = 5;
            this.textVstupniDeska.Text = "1847400030";
            this.textVstupniDeska.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textVC_KeyDown);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 86);
            this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(76, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "Vstupní deska";
            // 
            // textPristroj
            // 
            this.textPristroj.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textPristroj.Enabled = false;
            this.textPristroj.Location = new System.Drawing.Point(133, 36);
            this.textPristroj.Margin = new System.Windows.Forms.Padding(2);
            this.textPristroj.Name = "textPristroj";
            this.textPristroj.ReadOnly = true;
            this.textPristroj.Size = new System.Drawing.Size(102, 20);
            this.textPristroj.TabIndex = 1;
            this.textPristroj.Text = "2446102843";
            this.textPristroj.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textPristroj_KeyDown);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 38);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Přístroj";
            // 
            // FormParametrizace1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(288, 412);
            this.Controls.Add(this.groupVyrobniCisla);
            this.Controls.Add(this.inputZakazka);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormParametrizace1";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Výrobní nastavení - Parametrizace 1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormParametrizace1_FormClosing);
            this.groupVyrobniCisla.ResumeLayout(false);
            this.groupVyrobniCisla.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public System.Windows.Forms.TextBox inputZakazka;
        private System.Windows.Forms.Label label1;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.GroupBox groupVyrobniCisla;
        public System.Windows.Forms.TextBox textDigitalniCidlo6;
        private System.Windows.Forms.Label label12;
        public System.Windows.Forms.TextBox textDigitalniCidlo5;
        private System.Windows.Forms.Label label11;
        public System.Windows.Forms.TextBox textDigitalniCidlo4;
        private System.Windows.Forms.Label label10;
        public System.Windows.Forms.TextBox textDigitalniCidlo3;
        private System.Windows.Forms.Label label9;
        public System.Windows.Forms.TextBox textDigitalniCidlo2;
        private System.Windows.Forms.Label label8;
        public System.Windows.Forms.TextBox textDigitalniCidlo1;
        private System.Windows.Forms.Label label7;
        public System.Windows.Forms.TextBox textPT1000_2;
        private System.Windows.Forms.Label label6;
        public System.Windows.Forms.TextBox textPT1000;
        private System.Windows.Forms.Label label5;
        public System.Windows.Forms.TextBox textVstupniDeska;
        private System.Windows.Forms.Label label4;
        public System.Windows.Forms.TextBox textPristroj;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.TextBox textBoxCPU;
        private System.Windows.Forms.Label label3;
    }
}
