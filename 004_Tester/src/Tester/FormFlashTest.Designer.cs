namespace Tester
{
    partial class FormFlashTest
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.dataGridViewVysledek = new System.Windows.Forms.DataGridView();
            this.checkBoxUlozitZaznamOTestu = new System.Windows.Forms.CheckBox();
            this.buttonStart = new System.Windows.Forms.Button();
            this.numericUpDownVyrCislo = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxParametrizace = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewVysledek)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownVyrCislo)).BeginInit();
            this.SuspendLayout();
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
            this.dataGridViewVysledek.Location = new System.Drawing.Point(9, 88);
            this.dataGridViewVysledek.Margin = new System.Windows.Forms.Padding(2);
            this.dataGridViewVysledek.Name = "dataGridViewVysledek";
            this.dataGridViewVysledek.ReadOnly = true;
            this.dataGridViewVysledek.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.dataGridViewVysledek.RowHeadersVisible = false;
            this.dataGridViewVysledek.RowTemplate.Height = 24;
            this.dataGridViewVysledek.Size = new System.Drawing.Size(730, 430);
            this.dataGridViewVysledek.TabIndex = 5;
            // 
            // checkBoxUlozitZaznamOTestu
            // 
            this.checkBoxUlozitZaznamOTestu.AutoSize = true;
            this.checkBoxUlozitZaznamOTestu.Checked = true;
            this.checkBoxUlozitZaznamOTestu.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxUlozitZaznamOTestu.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxUlozitZaznamOTestu.Location = new System.Drawing.Point(214, 57);
            this.checkBoxUlozitZaznamOTestu.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxUlozitZaznamOTestu.Name = "checkBoxUlozitZaznamOTestu";
            this.checkBoxUlozitZaznamOTestu.Size = new System.Drawing.Size(123, 17);
            this.checkBoxUlozitZaznamOTestu.TabIndex = 4;
            this.checkBoxUlozitZaznamOTestu.Text = "Uložit záznam o testu";
            this.checkBoxUlozitZaznamOTestu.UseVisualStyleBackColor = true;
            // 
            // buttonStart
            // 
            this.buttonStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStart.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonStart.Location = new System.Drawing.Point(9, 41);
            this.buttonStart.Margin = new System.Windows.Forms.Padding(2);
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.Size = new System.Drawing.Size(144, 32);
            this.buttonStart.TabIndex = 0;
            this.buttonStart.Text = "&Start";
            this.buttonStart.UseVisualStyleBackColor = true;
            this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
            // 
            // numericUpDownVyrCislo
            // 
            this.numericUpDownVyrCislo.Location = new System.Drawing.Point(59, 10);
            this.numericUpDownVyrCislo.Margin = new System.Windows.Forms.Padding(2);
            this.numericUpDownVyrCislo.Maximum = new decimal(new int[] {
            16999,
            0,
            0,
            0});
            this.numericUpDownVyrCislo.Minimum = new decimal(new int[] {
            15001,
            0,
            0,
            0});
            this.numericUpDownVyrCislo.Name = "numericUpDownVyrCislo";
            this.numericUpDownVyrCislo.Size = new System.Drawing.Size(97, 20);
            this.numericUpDownVyrCislo.TabIndex = 1;
            this.numericUpDownVyrCislo.Value = new decimal(new int[] {
            15001,
            0,
            0,
            0});
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 11);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Výr.číslo";
            // 
            // checkBoxParametrizace
            // 
            this.checkBoxParametrizace.AutoSize = true;
            this.checkBoxParametrizace.Checked = true;
            this.checkBoxParametrizace.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxParametrizace.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxParametrizace.Location = new System.Drawing.Point(214, 11);
            this.checkBoxParametrizace.Margin = new System.Windows.Forms.Padding(2);
            this.checkBoxParametrizace.Name = "checkBoxParametrizace";
            this.checkBoxParametrizace.Size = new System.Drawing.Size(124, 17);
            this.checkBoxParametrizace.TabIndex = 2;
            this.checkBoxParametrizace.Text = "Provést parametrizaci";
            this.checkBoxParametrizace.UseVisualStyleBackColor = true;
            // 
            // FormFlashTest
            // 
            this.AcceptButton = this.buttonStart;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(748, 527);
            this.Controls.Add(this.checkBoxParametrizace);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.numericUpDownVyrCislo);
            this.Controls.Add(this.checkBoxUlozitZaznamOTestu);
            this.Controls.Add(this.buttonStart);
            this.Controls.Add(this.dataGridViewVysledek);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "FormFlashTest";
            this.ShowIcon = false;
            this.Text = "FormFlashTest";
            this.Shown += new System.EventHandler(this.FormFlashTest_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewVysledek)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownVyrCislo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.DataGridView dataGridViewVysledek;
        private System.Windows.Forms.CheckBox checkBoxUlozitZaznamOTestu;
        private System.Windows.Forms.Button buttonStart;
        private System.Windows.Forms.NumericUpDown numericUpDownVyrCislo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkBoxParametrizace;
    }
}
