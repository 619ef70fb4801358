namespace Tester
{
    partial class FormSelfTest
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
            this.comboBoxDMMPort = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.dataGridViewVysledek = new System.Windows.Forms.DataGridView();
            this.checkBoxM = new System.Windows.Forms.CheckBox();
            this.checkBoxZ0 = new System.Windows.Forms.CheckBox();
            this.checkBoxZ1 = new System.Windows.Forms.CheckBox();
            this.checkBoxZP = new System.Windows.Forms.CheckBox();
            this.checkBoxC = new System.Windows.Forms.CheckBox();
            this.checkBoxS = new System.Windows.Forms.CheckBox();
            this.checkBoxT = new System.Windows.Forms.CheckBox();
            this.checkBoxJP = new System.Windows.Forms.CheckBox();
            this.checkBoxUlozitZaznamOTestu = new System.Windows.Forms.CheckBox();
            this.numericUpDownAdresaJehlPole = new System.Windows.Forms.NumericUpDown();
            this.buttonStart = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewVysledek)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAdresaJehlPole)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBoxDMMPort
            // 
            this.comboBoxDMMPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxDMMPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDMMPort.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBoxDMMPort.FormattingEnabled = true;
            this.comboBoxDMMPort.Location = new System.Drawing.Point(593, 8);
            this.comboBoxDMMPort.Margin = new System.Windows.Forms.Padding(2);
            this.comboBoxDMMPort.Name = "comboBoxDMMPort";
            this.comboBoxDMMPort.Size = new System.Drawing.Size(78, 21);
            this.comboBoxDMMPort.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(512, 11);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(76, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Port multimetru";
            // 
            // dataGridViewVysledek
            // 
            this.dataGridViewVysledek.AllowUserToAddRows = false;
            this.dataGridViewVysledek.AllowUserToDeleteRows = false;
            this.dataGridViewVysledek.AllowUserToResizeColumns = false;
            this.dataGridViewVysledek.AllowUserToResizeRows = false;
            this.dataGridViewVysledek.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewVysledek.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.ColumnHeader;
            this.dataGridViewVysledek.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.dataGridViewVysledek.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridViewVysledek.Location = new System.Drawing.Point(9, 105);
            this.dataGridViewVysledek.Margin = new System.Windows.Forms.Padding(2);
            this.dataGridViewVysledek.Name = "dataGridViewVysledek";
            this.dataGridViewVysledek.ReadOnly = true;
            this.dataGridViewVysledek.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.dataGridViewVysledek.RowHeadersVisible = false;
            this.dataGridViewVysledek.RowTemplate.Height = 24;
            this.dataGridViewVysledek.Size = new System.Drawing.Size(662, 358);
            this.dataGridViewVysledek.TabIndex = 11;
            // 
            // checkBoxM
            // 
            this.checkBoxM.AutoSize = true;
            this.checkBoxM.Checked = true;
            this.checkBoxM.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxM.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxM.Location = new System.Drawing.Point(9, 11);
            this.checkBoxM.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxM.Name = "checkBoxM";
            this.checkBoxM.Size = new System.Drawing.Size(100, 17);
            this.checkBoxM.TabIndex = 2;
            this.checkBoxM.Text = "M modul měření";
            this.checkBoxM.UseVisualStyleBackColor = true;
            this.checkBoxM.CheckedChanged += new System.EventHandler(this.CheckBoxX_CheckedChanged);
            // 
            // checkBoxZ0
            // 
            this.checkBoxZ0.AutoSize = true;
            this.checkBoxZ0.Checked = true;
            this.checkBoxZ0.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxZ0.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxZ0.Location = new System.Drawing.Point(9, 32);
            this.checkBoxZ0.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxZ0.Name = "checkBoxZ0";
            this.checkBoxZ0.Size = new System.Drawing.Size(127, 17);
            this.checkBoxZ0.TabIndex = 3;
            this.checkBoxZ0.Text = "Z0 regulovatelný zdroj";
            this.checkBoxZ0.UseVisualStyleBackColor = true;
            this.checkBoxZ0.CheckedChanged += new System.EventHandler(this.CheckBoxX_CheckedChanged);
            // 
            // checkBoxZ1
            // 
            this.checkBoxZ1.AutoSize = true;
            this.checkBoxZ1.Checked = true;
            this.checkBoxZ1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxZ1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxZ1.Location = new System.Drawing.Point(9, 54);
            this.checkBoxZ1.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxZ1.Name = "checkBoxZ1";
            this.checkBoxZ1.Size = new System.Drawing.Size(126, 17);
            this.checkBoxZ1.TabIndex = 4;
            this.checkBoxZ1.Text = "Z1 regulovatelní zdroj";
            this.checkBoxZ1.UseVisualStyleBackColor = true;
            this.checkBoxZ1.CheckedChanged += new System.EventHandler(this.CheckBoxX_CheckedChanged);
            // 
            // checkBoxZP
            // 
            this.checkBoxZP.AutoSize = true;
            this.checkBoxZP.Checked = true;
            this.checkBoxZP.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxZP.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxZP.Location = new System.Drawing.Point(9, 76);
            this.checkBoxZP.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxZP.Name = "checkBoxZP";
            this.checkBoxZP.Size = new System.Drawing.Size(101, 17);
            this.checkBoxZP.TabIndex = 5;
            this.checkBoxZP.Text = "ZP pevné zdroje";
            this.checkBoxZP.UseVisualStyleBackColor = true;
            this.checkBoxZP.CheckedChanged += new System.EventHandler(this.CheckBoxX_CheckedChanged);
            // 
            // checkBoxC
            // 
            this.checkBoxC.AutoSize = true;
            this.checkBoxC.Checked = true;
            this.checkBoxC.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxC.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxC.Location = new System.Drawing.Point(150, 11);
            this.checkBoxC.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxC.Name = "checkBoxC";
            this.checkBoxC.Size = new System.Drawing.Size(124, 17);
            this.checkBoxC.TabIndex = 6;
            this.checkBoxC.Text = "C komunikace UART";
            this.checkBoxC.UseVisualStyleBackColor = true;
            this.checkBoxC.CheckedChanged += new System.EventHandler(this.CheckBoxX_CheckedChanged);
            // 
            // checkBoxS
            // 
            this.checkBoxS.AutoSize = true;
            this.checkBoxS.Checked = true;
            this.checkBoxS.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxS.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxS.Location = new System.Drawing.Point(150, 32);
            this.checkBoxS.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxS.Name = "checkBoxS";
            this.checkBoxS.Size = new System.Drawing.Size(154, 17);
            this.checkBoxS.TabIndex = 7;
            this.checkBoxS.Text = "S komunikace SPI/I2C/1W";
            this.checkBoxS.UseVisualStyleBackColor = true;
            this.checkBoxS.CheckedChanged += new System.EventHandler(this.CheckBoxX_CheckedChanged);
            // 
            // checkBoxT
            // 
            this.checkBoxT.AutoSize = true;
            this.checkBoxT.Checked = true;
            this.checkBoxT.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxT.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxT.Location = new System.Drawing.Point(150, 54);
            this.checkBoxT.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxT.Name = "checkBoxT";
            this.checkBoxT.Size = new System.Drawing.Size(104, 17);
            this.checkBoxT.TabIndex = 8;
            this.checkBoxT.Text = "T měření periody";
            this.checkBoxT.UseVisualStyleBackColor = true;
            this.checkBoxT.CheckedChanged += new System.EventHandler(this.CheckBoxX_CheckedChanged);
            // 
            // checkBoxJP
            // 
            this.checkBoxJP.AutoSize = true;
            this.checkBoxJP.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxJP.Location = new System.Drawing.Point(150, 76);
            this.checkBoxJP.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxJP.Name = "checkBoxJP";
            this.checkBoxJP.Size = new System.Drawing.Size(174, 17);
            this.checkBoxJP.TabIndex = 9;
            this.checkBoxJP.Text = "JP deska jehlového pole adresa";
            this.checkBoxJP.UseVisualStyleBackColor = true;
            this.checkBoxJP.CheckedChanged += new System.EventHandler(this.checkBoxJP_CheckedChanged);
            // 
            // checkBoxUlozitZaznamOTestu
            // 
            this.checkBoxUlozitZaznamOTestu.AutoSize = true;
            this.checkBoxUlozitZaznamOTestu.Checked = true;
            this.checkBoxUlozitZaznamOTestu.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxUlozitZaznamOTestu.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxUlozitZaznamOTestu.Location = new System.Drawing.Point(514, 32);
            this.checkBoxUlozitZaznamOTestu.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxUlozitZaznamOTestu.Name = "checkBoxUlozitZaznamOTestu";
            this.checkBoxUlozitZaznamOTestu.Size = new System.Drawing.Size(123, 17);
            this.checkBoxUlozitZaznamOTestu.TabIndex = 12;
            this.checkBoxUlozitZaznamOTestu.Text = "Uložit záznam o testu";
            this.checkBoxUlozitZaznamOTestu.UseVisualStyleBackColor = true;
            // 
            // numericUpDownAdresaJehlPole
            // 
            this.numericUpDownAdresaJehlPole.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.numericUpDownAdresaJehlPole.Location = new System.Drawing.Point(324, 76);
            this.numericUpDownAdresaJehlPole.Margin = new System.Windows.Forms.Padding(2);
            this.numericUpDownAdresaJehlPole.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this.numericUpDownAdresaJehlPole.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
            this.numericUpDownAdresaJehlPole.Name = "numericUpDownAdresaJehlPole";
            this.numericUpDownAdresaJehlPole.Size = new System.Drawing.Size(70, 20);
            this.numericUpDownAdresaJehlPole.TabIndex = 10;
            this.numericUpDownAdresaJehlPole.Value = new decimal(new int[] { 2, 0, 0, 0 });
            // 
            // buttonStart
            // 
            this.buttonStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStart.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonStart.Margin = new System.Windows.Forms.Padding(2);
            this.buttonStart.Location = new System.Drawing.Point(491, 54);
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.Size = new System.Drawing.Size(177, 39);
            this.buttonStart.TabIndex = 13;
            this.buttonStart.Text = "Start";
            this.buttonStart.UseVisualStyleBackColor = true;
            this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
            // 
            // FormSelfTest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(680, 473);
            this.Controls.Add(this.buttonStart);
            this.Controls.Add(this.numericUpDownAdresaJehlPole);
            this.Controls.Add(this.checkBoxUlozitZaznamOTestu);
            this.Controls.Add(this.checkBoxJP);
            this.Controls.Add(this.checkBoxT);
            this.Controls.Add(this.checkBoxS);
            this.Controls.Add(this.checkBoxC);
            this.Controls.Add(this.checkBoxZP);
            this.Controls.Add(this.checkBoxZ1);
            this.Controls.Add(this.checkBoxZ0);
            this.Controls.Add(this.checkBoxM);
            this.Controls.Add(this.dataGridViewVysledek);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBoxDMMPort);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MinimumSize = new System.Drawing.Size(470, 259);
            this.Name = "FormSelfTest";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Test";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewVysledek)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAdresaJehlPole)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ComboBox comboBoxDMMPort;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridView dataGridViewVysledek;
        private System.Windows.Forms.CheckBox checkBoxM;
        private System.Windows.Forms.CheckBox checkBoxZ0;
        private System.Windows.Forms.CheckBox checkBoxZ1;
        private System.Windows.Forms.CheckBox checkBoxZP;
        private System.Windows.Forms.CheckBox checkBoxC;
        private System.Windows.Forms.CheckBox checkBoxS;
        private System.Windows.Forms.CheckBox checkBoxT;
        private System.Windows.Forms.CheckBox checkBoxJP;
        private System.Windows.Forms.CheckBox checkBoxUlozitZaznamOTestu;
        private System.Windows.Forms.NumericUpDown numericUpDownAdresaJehlPole;
        private System.Windows.Forms.Button buttonStart;
    }
}
