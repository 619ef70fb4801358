namespace Testovani
{
    partial class FormSQLValdabex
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
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.buttonOK = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.textZakazka = new System.Windows.Forms.Label();
            this.labelVYR_C = new System.Windows.Forms.Label();
            this.textVYR_C = new System.Windows.Forms.TextBox();
            this.labelZakazka = new System.Windows.Forms.Label();
            this.textIdentif = new System.Windows.Forms.Label();
            this.labelIdentif = new System.Windows.Forms.Label();
            this.textPristroj = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.textBaterieVYR_C = new System.Windows.Forms.Label();
            this.labelBaterieVYR_C = new System.Windows.Forms.Label();
            this.textBaterieMod3 = new System.Windows.Forms.Label();
            this.textBaterieTyp3 = new System.Windows.Forms.Label();
            this.textBaterieModModem = new System.Windows.Forms.Label();
            this.textBaterieTypModem = new System.Windows.Forms.Label();
            this.textBaterieModEVC = new System.Windows.Forms.Label();
            this.textBaterieTypEVC = new System.Windows.Forms.Label();
            this.labelBaterieTyp = new System.Windows.Forms.Label();
            this.textBaterieKapacita = new System.Windows.Forms.Label();
            this.labelBaterieKapacita = new System.Windows.Forms.Label();
            this.labelBaterie = new System.Windows.Forms.Label();
            this.textJazyk = new System.Windows.Forms.Label();
            this.labelJazyk = new System.Windows.Forms.Label();
            this.textSchvaleni = new System.Windows.Forms.Label();
            this.labelSchvaleni = new System.Windows.Forms.Label();
            this.textDisplay = new System.Windows.Forms.Label();
            this.labelDisplay = new System.Windows.Forms.Label();
            this.textOEM = new System.Windows.Forms.Label();
            this.labelOEM = new System.Windows.Forms.Label();
            this.textTvzt = new System.Windows.Forms.Label();
            this.labelTvzt = new System.Windows.Forms.Label();
            this.textPvzt = new System.Windows.Forms.Label();
            this.labelPvzt = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.richTextRo_Status = new System.Windows.Forms.RichTextBox();
            this.richTextMSP_Status = new System.Windows.Forms.RichTextBox();
            this.textCas = new System.Windows.Forms.Label();
            this.labelCas = new System.Windows.Forms.Label();
            this.richTextCPU_Status = new System.Windows.Forms.RichTextBox();
            this.textA4_Status = new System.Windows.Forms.Label();
            this.textA4_Mereni = new System.Windows.Forms.Label();
            this.textA4_Offset = new System.Windows.Forms.Label();
            this.textA4_Digit = new System.Windows.Forms.Label();
            this.textA4_Rozsah = new System.Windows.Forms.Label();
            this.textA4_Typ = new System.Windows.Forms.Label();
            this.textA4_HW = new System.Windows.Forms.Label();
            this.textA4_CRC = new System.Windows.Forms.Label();
            this.textA4_FW = new System.Windows.Forms.Label();
            this.textA4_VYR_C = new System.Windows.Forms.Label();
            this.textA3_Status = new System.Windows.Forms.Label();
            this.textA3_Mereni = new System.Windows.Forms.Label();
            this.textA3_Offset = new System.Windows.Forms.Label();
            this.textA3_Digit = new System.Windows.Forms.Label();
            this.textA3_Rozsah = new System.Windows.Forms.Label();
            this.textA3_Typ = new System.Windows.Forms.Label();
            this.textA3_HW = new System.Windows.Forms.Label();
            this.textA3_CRC = new System.Windows.Forms.Label();
            this.textA3_FW = new System.Windows.Forms.Label();
            this.textA3_VYR_C = new System.Windows.Forms.Label();
            this.textA2_Status = new System.Windows.Forms.Label();
            this.textA2_Mereni = new System.Windows.Forms.Label();
            this.textA2_Offset = new System.Windows.Forms.Label();
            this.textA2_Digit = new System.Windows.Forms.Label();
            this.textA2_Rozsah = new System.Windows.Forms.Label();
            this.textA2_Typ = new System.Windows.Forms.Label();
            this.textA2_HW = new System.Windows.Forms.Label();
            this.textA2_CRC = new System.Windows.Forms.Label();
            this.textA2_FW = new System.Windows.Forms.Label();
            this.textA2_VYR_C = new System.Windows.Forms.Label();
            this.textA1_Status = new System.Windows.Forms.Label();
            this.textA1_Mereni = new System.Windows.Forms.Label();
            this.textA1_Offset = new System.Windows.Forms.Label();
            this.textA1_Digit = new System.Windows.Forms.Label();
            this.textA1_Rozsah = new System.Windows.Forms.Label();
            this.textA1_Typ = new System.Windows.Forms.Label();
            this.textA1_HW = new System.Windows.Forms.Label();
            this.textA1_CRC = new System.Windows.Forms.Label();
            this.textA1_FW = new System.Windows.Forms.Label();
            this.textA1_VYR_C = new System.Windows.Forms.Label();
            this.textMSP2_Mereni = new System.Windows.Forms.Label();
            this.textMSP2_Offset = new System.Windows.Forms.Label();
            this.textMSP2_Digit = new System.Windows.Forms.Label();
            this.textMSP2_Rozsah = new System.Windows.Forms.Label();
            this.textMSP2_Typ = new System.Windows.Forms.Label();
            this.textMSP2_HW = new System.Windows.Forms.Label();
            this.textMSP2_CRC = new System.Windows.Forms.Label();
            this.textMSP2_FW = new System.Windows.Forms.Label();
            this.textMSP2_VYR_C = new System.Windows.Forms.Label();
            this.textMSP_Mereni = new System.Windows.Forms.Label();
            this.textMSP_Offset = new System.Windows.Forms.Label();
            this.textMSP_Digit = new System.Windows.Forms.Label();
            this.textMSP_Rozsah = new System.Windows.Forms.Label();
            this.textMSP_Typ = new System.Windows.Forms.Label();
            this.textMSP_HW = new System.Windows.Forms.Label();
            this.textMSP_CRC = new System.Windows.Forms.Label();
            this.textMSP_FW = new System.Windows.Forms.Label();
            this.textMSP_VYR_C = new System.Windows.Forms.Label();
            this.labelStatus = new System.Windows.Forms.Label();
            this.textCPU_Mereni = new System.Windows.Forms.Label();
            this.labelMereni = new System.Windows.Forms.Label();
            this.textCPU_Offset = new System.Windows.Forms.Label();
            this.labelOffset = new System.Windows.Forms.Label();
            this.textCPU_Digit = new System.Windows.Forms.Label();
            this.labelDigit = new System.Windows.Forms.Label();
            this.textCPU_Rozsah = new System.Windows.Forms.Label();
            this.labelRozsireni = new System.Windows.Forms.Label();
            this.textCPU_Typ = new System.Windows.Forms.Label();
            this.labelTyp = new System.Windows.Forms.Label();
            this.textCPU_HW = new System.Windows.Forms.Label();
            this.labelHW = new System.Windows.Forms.Label();
            this.textCPU_CRC = new System.Windows.Forms.Label();
            this.labelCRC = new System.Windows.Forms.Label();
            this.textCPU_FW = new System.Windows.Forms.Label();
            this.labelFW = new System.Windows.Forms.Label();
            this.textCPU_VYR_C = new System.Windows.Forms.Label();
            this.labelVYR_C2 = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this.labelA4 = new System.Windows.Forms.Label();
            this.labelA3 = new System.Windows.Forms.Label();
            this.labelA2 = new System.Windows.Forms.Label();
            this.labelA1 = new System.Windows.Forms.Label();
            this.labelMSP2 = new System.Windows.Forms.Label();
            this.labelMSP = new System.Windows.Forms.Label();
            this.labelCPU = new System.Windows.Forms.Label();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonOK.Location = new System.Drawing.Point(712, 380);
            this.buttonOK.Margin = new System.Windows.Forms.Padding(2);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(84, 27);
            this.buttonOK.TabIndex = 78;
            this.buttonOK.Text = "&OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel2.Controls.Add(this.textZakazka);
            this.panel2.Controls.Add(this.labelVYR_C);
            this.panel2.Controls.Add(this.textVYR_C);
            this.panel2.Controls.Add(this.labelZakazka);
            this.panel2.Controls.Add(this.textIdentif);
            this.panel2.Controls.Add(this.labelIdentif);
            this.panel2.Controls.Add(this.textPristroj);
            this.panel2.Location = new System.Drawing.Point(12, 12);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(984, 28);
            this.panel2.TabIndex = 0;
            // 
            // textZakazka
            // 
            this.textZakazka.AutoSize = true;
            this.textZakazka.Location = new System.Drawing.Point(864, 6);
            this.textZakazka.Name = "textZakazka";
            this.textZakazka.Size = new System.Drawing.Size(62, 13);
            this.textZakazka.TabIndex = 6;
            this.textZakazka.Text = "V25014_01";
            // 
            // labelVYR_C
            // 
            this.labelVYR_C.AutoSize = true;
            this.labelVYR_C.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelVYR_C.Location = new System.Drawing.Point(168, 6);
            this.labelVYR_C.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelVYR_C.Name = "labelVYR_C";
            this.labelVYR_C.Size = new System.Drawing.Size(86, 13);
            this.labelVYR_C.TabIndex = 1;
            this.labelVYR_C.Text = "V.č. přístroje:";
            // 
            // textVYR_C
            // 
            this.textVYR_C.Location = new System.Drawing.Point(256, 3);
            this.textVYR_C.Name = "textVYR_C";
            this.textVYR_C.Size = new System.Drawing.Size(100, 20);
            this.textVYR_C.TabIndex = 2;
            this.textVYR_C.Text = "2023000172";
            this.textVYR_C.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textVYR_C_KeyUp);
            // 
            // labelZakazka
            // 
            this.labelZakazka.AutoSize = true;
            this.labelZakazka.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelZakazka.Location = new System.Drawing.Point(784, 6);
            this.labelZakazka.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelZakazka.Name = "labelZakazka";
            this.labelZakazka.Size = new System.Drawing.Size(75, 13);
            this.labelZakazka.TabIndex = 5;
            this.labelZakazka.Text = "Zakázka č.:";
            // 
            // textIdentif
            // 
            this.textIdentif.AutoSize = true;
            this.textIdentif.Location = new System.Drawing.Point(542, 6);
            this.textIdentif.Name = "textIdentif";
            this.textIdentif.Size = new System.Drawing.Size(46, 13);
            this.textIdentif.TabIndex = 4;
            this.textIdentif.Text = "101.325";
            // 
            // labelIdentif
            // 
            this.labelIdentif.AutoSize = true;
            this.labelIdentif.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelIdentif.Location = new System.Drawing.Point(454, 6);
            this.labelIdentif.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelIdentif.Name = "labelIdentif";
            this.labelIdentif.Size = new System.Drawing.Size(83, 13);
            this.labelIdentif.TabIndex = 3;
            this.labelIdentif.Text = "Identif. číslo:";
            // 
            // textPristroj
            // 
            this.textPristroj.AutoSize = true;
            this.textPristroj.Location = new System.Drawing.Point(6, 6);
            this.textPristroj.Name = "textPristroj";
            this.textPristroj.Size = new System.Drawing.Size(93, 13);
            this.textPristroj.TabIndex = 0;
            this.textPristroj.Text = " ELCORPlus var.0";
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.textBaterieVYR_C);
            this.panel1.Controls.Add(this.labelBaterieVYR_C);
            this.panel1.Controls.Add(this.textBaterieMod3);
            this.panel1.Controls.Add(this.textBaterieTyp3);
            this.panel1.Controls.Add(this.textBaterieModModem);
            this.panel1.Controls.Add(this.textBaterieTypModem);
            this.panel1.Controls.Add(this.textBaterieModEVC);
            this.panel1.Controls.Add(this.textBaterieTypEVC);
            this.panel1.Controls.Add(this.labelBaterieTyp);
            this.panel1.Controls.Add(this.textBaterieKapacita);
            this.panel1.Controls.Add(this.labelBaterieKapacita);
            this.panel1.Controls.Add(this.labelBaterie);
            this.panel1.Controls.Add(this.textJazyk);
            this.panel1.Controls.Add(this.labelJazyk);
            this.panel1.Controls.Add(this.textSchvaleni);
            this.panel1.Controls.Add(this.labelSchvaleni);
            this.panel1.Controls.Add(this.textDisplay);
            this.panel1.Controls.Add(this.labelDisplay);
            this.panel1.Controls.Add(this.textOEM);
            this.panel1.Controls.Add(this.labelOEM);
            this.panel1.Controls.Add(this.textTvzt);
            this.panel1.Controls.Add(this.labelTvzt);
            this.panel1.Controls.Add(this.textPvzt);
            this.panel1.Controls.Add(this.labelPvzt);
            this.panel1.Location = new System.Drawing.Point(14, 46);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(164, 421);
            this.panel1.TabIndex = 1;
            // 
            // textBaterieVYR_C
            // 
            this.textBaterieVYR_C.AutoSize = true;
            this.textBaterieVYR_C.Location = new System.Drawing.Point(64, 201);
            this.textBaterieVYR_C.Name = "textBaterieVYR_C";
            this.textBaterieVYR_C.Size = new System.Drawing.Size(67, 13);
            this.textBaterieVYR_C.TabIndex = 23;
            this.textBaterieVYR_C.Text = "2156000012";
            // 
            // labelBaterieVYR_C
            // 
            this.labelBaterieVYR_C.AutoSize = true;
            this.labelBaterieVYR_C.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelBaterieVYR_C.Location = new System.Drawing.Point(6, 201);
            this.labelBaterieVYR_C.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelBaterieVYR_C.Name = "labelBaterieVYR_C";
            this.labelBaterieVYR_C.Size = new System.Drawing.Size(61, 13);
            this.labelBaterieVYR_C.TabIndex = 22;
            this.labelBaterieVYR_C.Text = "Vyr. číslo";
            // 
            // textBaterieMod3
            // 
            this.textBaterieMod3.AutoSize = true;
            this.textBaterieMod3.Location = new System.Drawing.Point(27, 394);
            this.textBaterieMod3.Name = "textBaterieMod3";
            this.textBaterieMod3.Size = new System.Drawing.Size(65, 13);
            this.textBaterieMod3.TabIndex = 21;
            this.textBaterieMod3.Text = "Mod 54 Saft";
            // 
            // textBaterieTyp3
            // 
            this.textBaterieTyp3.AutoSize = true;
            this.textBaterieTyp3.Location = new System.Drawing.Point(9, 374);
            this.textBaterieTyp3.Name = "textBaterieTyp3";
            this.textBaterieTyp3.Size = new System.Drawing.Size(70, 13);
            this.textBaterieTyp3.TabIndex = 20;
            this.textBaterieTyp3.Text = "Battery B03U";
            // 
            // textBaterieModModem
            // 
            this.textBaterieModModem.AutoSize = true;
            this.textBaterieModModem.Location = new System.Drawing.Point(27, 344);
            this.textBaterieModModem.Name = "textBaterieModModem";
            this.textBaterieModModem.Size = new System.Drawing.Size(65, 13);
            this.textBaterieModModem.TabIndex = 19;
            this.textBaterieModModem.Text = "Mod 54 Saft";
            // 
            // textBaterieTypModem
            // 
            this.textBaterieTypModem.AutoSize = true;
            this.textBaterieTypModem.Location = new System.Drawing.Point(6, 324);
            this.textBaterieTypModem.Name = "textBaterieTypModem";
            this.textBaterieTypModem.Size = new System.Drawing.Size(70, 13);
            this.textBaterieTypModem.TabIndex = 18;
            this.textBaterieTypModem.Text = "Battery B03U";
            // 
            // textBaterieModEVC
            // 
            this.textBaterieModEVC.AutoSize = true;
            this.textBaterieModEVC.Location = new System.Drawing.Point(27, 294);
            this.textBaterieModEVC.Name = "textBaterieModEVC";
            this.textBaterieModEVC.Size = new System.Drawing.Size(65, 13);
            this.textBaterieModEVC.TabIndex = 17;
            this.textBaterieModEVC.Text = "Mod 54 Saft";
            // 
            // textBaterieTypEVC
            // 
            this.textBaterieTypEVC.AutoSize = true;
            this.textBaterieTypEVC.Location = new System.Drawing.Point(9, 274);
            this.textBaterieTypEVC.Name = "textBaterieTypEVC";
            this.textBaterieTypEVC.Size = new System.Drawing.Size(70, 13);
            this.textBaterieTypEVC.TabIndex = 16;
            this.textBaterieTypEVC.Text = "Battery B03U";
            // 
            // labelBaterieTyp
            // 
            this.labelBaterieTyp.AutoSize = true;
            this.labelBaterieTyp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelBaterieTyp.Location = new System.Drawing.Point(6, 247);
            this.labelBaterieTyp.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelBaterieTyp.Name = "labelBaterieTyp";
            this.labelBaterieTyp.Size = new System.Drawing.Size(28, 13);
            this.labelBaterieTyp.TabIndex = 15;
            this.labelBaterieTyp.Text = "Typ";
            // 
            // textBaterieKapacita
            // 
            this.textBaterieKapacita.AutoSize = true;
            this.textBaterieKapacita.Location = new System.Drawing.Point(64, 224);
            this.textBaterieKapacita.Name = "textBaterieKapacita";
            this.textBaterieKapacita.Size = new System.Drawing.Size(25, 13);
            this.textBaterieKapacita.TabIndex = 14;
            this.textBaterieKapacita.Text = "100";
            // 
            // labelBaterieKapacita
            // 
            this.labelBaterieKapacita.AutoSize = true;
            this.labelBaterieKapacita.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelBaterieKapacita.Location = new System.Drawing.Point(6, 224);
            this.labelBaterieKapacita.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelBaterieKapacita.Name = "labelBaterieKapacita";
            this.labelBaterieKapacita.Size = new System.Drawing.Size(57, 13);
            this.labelBaterieKapacita.TabIndex = 13;
            this.labelBaterieKapacita.Text = "Kapacita";
            // 
            // labelBaterie
            // 
            this.labelBaterie.AutoSize = true;
            this.labelBaterie.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelBaterie.Location = new System.Drawing.Point(6, 176);
            this.labelBaterie.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelBaterie.Name = "labelBaterie";
            this.labelBaterie.Size = new System.Drawing.Size(47, 13);
            this.labelBaterie.TabIndex = 12;
            this.labelBaterie.Text = "Baterie";
            // 
            // textJazyk
            // 
            this.textJazyk.AutoSize = true;
            this.textJazyk.Location = new System.Drawing.Point(64, 135);
            this.textJazyk.Name = "textJazyk";
            this.textJazyk.Size = new System.Drawing.Size(21, 13);
            this.textJazyk.TabIndex = 11;
            this.textJazyk.Text = "CS";
            // 
            // labelJazyk
            // 
            this.labelJazyk.AutoSize = true;
            this.labelJazyk.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelJazyk.Location = new System.Drawing.Point(6, 135);
            this.labelJazyk.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelJazyk.Name = "labelJazyk";
            this.labelJazyk.Size = new System.Drawing.Size(39, 13);
            this.labelJazyk.TabIndex = 10;
            this.labelJazyk.Text = "Jazyk";
            // 
            // textSchvaleni
            // 
            this.textSchvaleni.AutoSize = true;
            this.textSchvaleni.Location = new System.Drawing.Point(64, 110);
            this.textSchvaleni.Name = "textSchvaleni";
            this.textSchvaleni.Size = new System.Drawing.Size(49, 13);
            this.textSchvaleni.TabIndex = 9;
            this.textSchvaleni.Text = "ČMI MID";
            // 
            // labelSchvaleni
            // 
            this.labelSchvaleni.AutoSize = true;
            this.labelSchvaleni.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelSchvaleni.Location = new System.Drawing.Point(6, 110);
            this.labelSchvaleni.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelSchvaleni.Name = "labelSchvaleni";
            this.labelSchvaleni.Size = new System.Drawing.Size(50, 13);
            this.labelSchvaleni.TabIndex = 8;
            this.labelSchvaleni.Text = "Schvál.";
            // 
            // textDisplay
            // 
            this.textDisplay.AutoSize = true;
            this.textDisplay.Location = new System.Drawing.Point(64, 85);
            this.textDisplay.Name = "textDisplay";
            this.textDisplay.Size = new System.Drawing.Size(13, 13);
            this.textDisplay.TabIndex = 7;
            this.textDisplay.Text = "0";
            // 
            // labelDisplay
            // 
            this.labelDisplay.AutoSize = true;
            this.labelDisplay.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelDisplay.Location = new System.Drawing.Point(6, 85);
            this.labelDisplay.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelDisplay.Name = "labelDisplay";
            this.labelDisplay.Size = new System.Drawing.Size(48, 13);
            this.labelDisplay.TabIndex = 6;
            this.labelDisplay.Text = "Display";
            // 
            // textOEM
            // 
            this.textOEM.AutoSize = true;
            this.textOEM.Location = new System.Drawing.Point(64, 60);
            this.textOEM.Name = "textOEM";
            this.textOEM.Size = new System.Drawing.Size(71, 13);
            this.textOEM.TabIndex = 5;
            this.textOEM.Text = "PELMELIO, s.r.o.";
            // 
            // labelOEM
            // 
            this.labelOEM.AutoSize = true;
            this.labelOEM.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelOEM.Location = new System.Drawing.Point(6, 60);
            this.labelOEM.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelOEM.Name = "labelOEM";
            this.labelOEM.Size = new System.Drawing.Size(34, 13);
            this.labelOEM.TabIndex = 4;
            this.labelOEM.Text = "OEM";
            // 
            // textTvzt
            // 
            this.textTvzt.AutoSize = true;
            this.textTvzt.Location = new System.Drawing.Point(64, 35);
            this.textTvzt.Name = "textTvzt";
            this.textTvzt.Size = new System.Drawing.Size(19, 13);
            this.textTvzt.TabIndex = 3;
            this.textTvzt.Text = "15";
            // 
            // labelTvzt
            // 
            this.labelTvzt.AutoSize = true;
            this.labelTvzt.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelTvzt.Location = new System.Drawing.Point(6, 35);
            this.labelTvzt.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelTvzt.Name = "labelTvzt";
            this.labelTvzt.Size = new System.Drawing.Size(40, 13);
            this.labelTvzt.TabIndex = 2;
            this.labelTvzt.Text = "T vzt.";
            // 
            // textPvzt
            // 
            this.textPvzt.AutoSize = true;
            this.textPvzt.Location = new System.Drawing.Point(64, 10);
            this.textPvzt.Name = "textPvzt";
            this.textPvzt.Size = new System.Drawing.Size(46, 13);
            this.textPvzt.TabIndex = 1;
            this.textPvzt.Text = "101.325";
            // 
            // labelPvzt
            // 
            this.labelPvzt.AutoSize = true;
            this.labelPvzt.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelPvzt.Location = new System.Drawing.Point(6, 10);
            this.labelPvzt.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelPvzt.Name = "labelPvzt";
            this.labelPvzt.Size = new System.Drawing.Size(40, 13);
            this.labelPvzt.TabIndex = 0;
            this.labelPvzt.Text = "P vzt.";
            // 
            // panel3
            // 
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel3.Controls.Add(this.richTextRo_Status);
            this.panel3.Controls.Add(this.richTextMSP_Status);
            this.panel3.Controls.Add(this.textCas);
            this.panel3.Controls.Add(this.labelCas);
            this.panel3.Controls.Add(this.richTextCPU_Status);
            this.panel3.Controls.Add(this.textA4_Status);
            this.panel3.Controls.Add(this.textA4_Mereni);
            this.panel3.Controls.Add(this.textA4_Offset);
            this.panel3.Controls.Add(this.buttonOK);
            this.panel3.Controls.Add(this.textA4_Digit);
            this.panel3.Controls.Add(this.textA4_Rozsah);
            this.panel3.Controls.Add(this.textA4_Typ);
            this.panel3.Controls.Add(this.textA4_HW);
            this.panel3.Controls.Add(this.textA4_CRC);
            this.panel3.Controls.Add(this.textA4_FW);
            this.panel3.Controls.Add(this.textA4_VYR_C);
            this.panel3.Controls.Add(this.textA3_Status);
            this.panel3.Controls.Add(this.textA3_Mereni);
            this.panel3.Controls.Add(this.textA3_Offset);
            this.panel3.Controls.Add(this.textA3_Digit);
            this.panel3.Controls.Add(this.textA3_Rozsah);
            this.panel3.Controls.Add(this.textA3_Typ);
            this.panel3.Controls.Add(this.textA3_HW);
            this.panel3.Controls.Add(this.textA3_CRC);
            this.panel3.Controls.Add(this.textA3_FW);
            this.panel3.Controls.Add(this.textA3_VYR_C);
            this.panel3.Controls.Add(this.textA2_Status);
            this.panel3.Controls.Add(this.textA2_Mereni);
            this.panel3.Controls.Add(this.textA2_Offset);
            this.panel3.Controls.Add(this.textA2_Digit);
            this.panel3.Controls.Add(this.textA2_Rozsah);
            this.panel3.Controls.Add(this.textA2_Typ);
            this.panel3.Controls.Add(this.textA2_HW);
            this.panel3.Controls.Add(this.textA2_CRC);
            this.panel3.Controls.Add(this.textA2_FW);
            this.panel3.Controls.Add(this.textA2_VYR_C);
            this.panel3.Controls.Add(this.textA1_Status);
            this.panel3.Controls.Add(this.textA1_Mereni);
            this.panel3.Controls.Add(this.textA1_Offset);
            this.panel3.Controls.Add(this.textA1_Digit);
            this.panel3.Controls.Add(this.textA1_Rozsah);
            this.panel3.Controls.Add(this.textA1_Typ);
            this.panel3.Controls.Add(this.textA1_HW);
            this.panel3.Controls.Add(this.textA1_CRC);
            this.panel3.Controls.Add(this.textA1_FW);
            this.panel3.Controls.Add(this.textA1_VYR_C);
            this.panel3.Controls.Add(this.textMSP2_Mereni);
            this.panel3.Controls.Add(this.textMSP2_Offset);
            this.panel3.Controls.Add(this.textMSP2_Digit);
            this.panel3.Controls.Add(this.textMSP2_Rozsah);
            this.panel3.Controls.Add(this.textMSP2_Typ);
            this.panel3.Controls.Add(this.textMSP2_HW);
            this.panel3.Controls.Add(this.textMSP2_CRC);
            this.panel3.Controls.Add(this.textMSP2_FW);
            this.panel3.Controls.Add(this.textMSP2_VYR_C);
            this.panel3.Controls.Add(this.textMSP_Mereni);
            this.panel3.Controls.Add(this.textMSP_Offset);
            this.panel3.Controls.Add(this.textMSP_Digit);
            this.panel3.Controls.Add(this.textMSP_Rozsah);
            this.panel3.Controls.Add(this.textMSP_Typ);
            this.panel3.Controls.Add(this.textMSP_HW);
            this.panel3.Controls.Add(this.textMSP_CRC);
            this.panel3.Controls.Add(this.textMSP_FW);
            this.panel3.Controls.Add(this.textMSP_VYR_C);
            this.panel3.Controls.Add(this.labelStatus);
            this.panel3.Controls.Add(this.textCPU_Mereni);
            this.panel3.Controls.Add(this.labelMereni);
            this.panel3.Controls.Add(this.textCPU_Offset);
            this.panel3.Controls.Add(this.labelOffset);
            this.panel3.Controls.Add(this.textCPU_Digit);
            this.panel3.Controls.Add(this.labelDigit);
            this.panel3.Controls.Add(this.textCPU_Rozsah);
            this.panel3.Controls.Add(this.labelRozsireni);
            this.panel3.Controls.Add(this.textCPU_Typ);
            this.panel3.Controls.Add(this.labelTyp);
            this.panel3.Controls.Add(this.textCPU_HW);
            this.panel3.Controls.Add(this.labelHW);
            this.panel3.Controls.Add(this.textCPU_CRC);
            this.panel3.Controls.Add(this.labelCRC);
            this.panel3.Controls.Add(this.textCPU_FW);
            this.panel3.Controls.Add(this.labelFW);
            this.panel3.Controls.Add(this.textCPU_VYR_C);
            this.panel3.Controls.Add(this.labelVYR_C2);
            this.panel3.Location = new System.Drawing.Point(184, 46);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(812, 421);
            this.panel3.TabIndex = 8;
            // 
            // richTextRo_Status
            // 
            this.richTextRo_Status.BackColor = System.Drawing.SystemColors.Control;
            this.richTextRo_Status.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextRo_Status.Location = new System.Drawing.Point(283, 272);
            this.richTextRo_Status.Name = "richTextRo_Status";
            this.richTextRo_Status.ReadOnly = true;
            this.richTextRo_Status.Size = new System.Drawing.Size(110, 112);
            this.richTextRo_Status.TabIndex = 82;
            this.richTextRo_Status.Text = "W32 uziv warning\nE12 error";
            // 
            // richTextMSP_Status
            // 
            this.richTextMSP_Status.BackColor = System.Drawing.SystemColors.Control;
            this.richTextMSP_Status.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextMSP_Status.Location = new System.Drawing.Point(173, 272);
            this.richTextMSP_Status.Name = "richTextMSP_Status";
            this.richTextMSP_Status.ReadOnly = true;
            this.richTextMSP_Status.Size = new System.Drawing.Size(110, 112);
            this.richTextMSP_Status.TabIndex = 81;
            this.richTextMSP_Status.Text = "W32 uziv warning\nE12 error";
            // 
            // textCas
            // 
            this.textCas.AutoSize = true;
            this.textCas.Location = new System.Drawing.Point(65, 387);
            this.textCas.Name = "textCas";
            this.textCas.Size = new System.Drawing.Size(79, 13);
            this.textCas.TabIndex = 80;
            this.textCas.Text = "26.9.2025 9:38";
            // 
            // labelCas
            // 
            this.labelCas.AutoSize = true;
            this.labelCas.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelCas.Location = new System.Drawing.Point(13, 387);
            this.labelCas.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelCas.Name = "labelCas";
            this.labelCas.Size = new System.Drawing.Size(28, 13);
            this.labelCas.TabIndex = 79;
            this.labelCas.Text = "Čas";
            // 
            // richTextCPU_Status
            // 
            this.richTextCPU_Status.BackColor = System.Drawing.SystemColors.Control;
            this.richTextCPU_Status.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextCPU_Status.Location = new System.Drawing.Point(63, 272);
            this.richTextCPU_Status.Name = "richTextCPU_Status";
            this.richTextCPU_Status.ReadOnly = true;
            this.richTextCPU_Status.Size = new System.Drawing.Size(110, 112);
            this.richTextCPU_Status.TabIndex = 19;
            this.richTextCPU_Status.Text = "W32 uziv warning\nE12 error";
            // 
            // textA4_Status
            // 
            this.textA4_Status.AutoSize = true;
            this.textA4_Status.Location = new System.Drawing.Point(722, 272);
            this.textA4_Status.Name = "textA4_Status";
            this.textA4_Status.Size = new System.Drawing.Size(22, 13);
            this.textA4_Status.TabIndex = 77;
            this.textA4_Status.Text = "OK";
            // 
            // textA4_Mereni
            // 
            this.textA4_Mereni.AutoSize = true;
            this.textA4_Mereni.Location = new System.Drawing.Point(722, 247);
            this.textA4_Mereni.Name = "textA4_Mereni";
            this.textA4_Mereni.Size = new System.Drawing.Size(49, 13);
            this.textA4_Mereni.TabIndex = 76;
            this.textA4_Mereni.Text = "ČMI MID";
            // 
            // textA4_Offset
            // 
            this.textA4_Offset.AutoSize = true;
            this.textA4_Offset.Location = new System.Drawing.Point(722, 222);
            this.textA4_Offset.Name = "textA4_Offset";
            this.textA4_Offset.Size = new System.Drawing.Size(13, 13);
            this.textA4_Offset.TabIndex = 75;
            this.textA4_Offset.Text = "0";
            // 
            // textA4_Digit
            // 
            this.textA4_Digit.AutoSize = true;
            this.textA4_Digit.Location = new System.Drawing.Point(722, 197);
            this.textA4_Digit.Name = "textA4_Digit";
            this.textA4_Digit.Size = new System.Drawing.Size(13, 13);
            this.textA4_Digit.TabIndex = 74;
            this.textA4_Digit.Text = "4";
            // 
            // textA4_Rozsah
            // 
            this.textA4_Rozsah.AutoSize = true;
            this.textA4_Rozsah.Location = new System.Drawing.Point(722, 171);
            this.textA4_Rozsah.Name = "textA4_Rozsah";
            this.textA4_Rozsah.Size = new System.Drawing.Size(62, 13);
            this.textA4_Rozsah.TabIndex = 73;
            this.textA4_Rozsah.Text = "10-100 kPa";
            // 
            // textA4_Typ
            // 
            this.textA4_Typ.AutoSize = true;
            this.textA4_Typ.Location = new System.Drawing.Point(722, 146);
            this.textA4_Typ.Name = "textA4_Typ";
            this.textA4_Typ.Size = new System.Drawing.Size(13, 13);
            this.textA4_Typ.TabIndex = 72;
            this.textA4_Typ.Text = "0";
            // 
            // textA4_HW
            // 
            this.textA4_HW.AutoSize = true;
            this.textA4_HW.Location = new System.Drawing.Point(722, 121);
            this.textA4_HW.Name = "textA4_HW";
            this.textA4_HW.Size = new System.Drawing.Size(13, 13);
            this.textA4_HW.TabIndex = 71;
            this.textA4_HW.Text = "6";
            // 
            // textA4_CRC
            // 
            this.textA4_CRC.AutoSize = true;
            this.textA4_CRC.Location = new System.Drawing.Point(722, 96);
            this.textA4_CRC.Name = "textA4_CRC";
            this.textA4_CRC.Size = new System.Drawing.Size(62, 13);
            this.textA4_CRC.TabIndex = 70;
            this.textA4_CRC.Text = "31AC 1EC3";
            // 
            // textA4_FW
            // 
            this.textA4_FW.AutoSize = true;
            this.textA4_FW.Location = new System.Drawing.Point(722, 71);
            this.textA4_FW.Name = "textA4_FW";
            this.textA4_FW.Size = new System.Drawing.Size(52, 13);
            this.textA4_FW.TabIndex = 69;
            this.textA4_FW.Text = "1.22 1.22";
            // 
            // textA4_VYR_C
            // 
            this.textA4_VYR_C.AutoSize = true;
            this.textA4_VYR_C.Location = new System.Drawing.Point(722, 46);
            this.textA4_VYR_C.Name = "textA4_VYR_C";
            this.textA4_VYR_C.Size = new System.Drawing.Size(67, 13);
            this.textA4_VYR_C.TabIndex = 68;
            this.textA4_VYR_C.Text = "1947005167";
            // 
            // textA3_Status
            // 
            this.textA3_Status.AutoSize = true;
            this.textA3_Status.Location = new System.Drawing.Point(612, 272);
            this.textA3_Status.Name = "textA3_Status";
            this.textA3_Status.Size = new System.Drawing.Size(22, 13);
            this.textA3_Status.TabIndex = 67;
            this.textA3_Status.Text = "OK";
            // 
            // textA3_Mereni
            // 
            this.textA3_Mereni.AutoSize = true;
            this.textA3_Mereni.Location = new System.Drawing.Point(612, 247);
            this.textA3_Mereni.Name = "textA3_Mereni";
            this.textA3_Mereni.Size = new System.Drawing.Size(49, 13);
            this.textA3_Mereni.TabIndex = 66;
            this.textA3_Mereni.Text = "ČMI MID";
            // 
            // textA3_Offset
            // 
            this.textA3_Offset.AutoSize = true;
            this.textA3_Offset.Location = new System.Drawing.Point(612, 222);
            this.textA3_Offset.Name = "textA3_Offset";
            this.textA3_Offset.Size = new System.Drawing.Size(13, 13);
            this.textA3_Offset.TabIndex = 65;
            this.textA3_Offset.Text = "0";
            // 
            // textA3_Digit
            // 
            this.textA3_Digit.AutoSize = true;
            this.textA3_Digit.Location = new System.Drawing.Point(612, 197);
            this.textA3_Digit.Name = "textA3_Digit";
            this.textA3_Digit.Size = new System.Drawing.Size(13, 13);
            this.textA3_Digit.TabIndex = 64;
            this.textA3_Digit.Text = "4";
            // 
            // textA3_Rozsah
            // 
            this.textA3_Rozsah.AutoSize = true;
            this.textA3_Rozsah.Location = new System.Drawing.Point(612, 171);
            this.textA3_Rozsah.Name = "textA3_Rozsah";
            this.textA3_Rozsah.Size = new System.Drawing.Size(62, 13);
            this.textA3_Rozsah.TabIndex = 63;
            this.textA3_Rozsah.Text = "10-100 kPa";
            // 
            // textA3_Typ
            // 
            this.textA3_Typ.AutoSize = true;
            this.textA3_Typ.Location = new System.Drawing.Point(612, 146);
            this.textA3_Typ.Name = "textA3_Typ";
            this.textA3_Typ.Size = new System.Drawing.Size(13, 13);
            this.textA3_Typ.TabIndex = 62;
            this.textA3_Typ.Text = "0";
            // 
            // textA3_HW
            // 
            this.textA3_HW.AutoSize = true;
            this.textA3_HW.Location = new System.Drawing.Point(612, 121);
            this.textA3_HW.Name = "textA3_HW";
            this.textA3_HW.Size = new System.Drawing.Size(13, 13);
            this.textA3_HW.TabIndex = 61;
            this.textA3_HW.Text = "6";
            // 
            // textA3_CRC
            // 
            this.textA3_CRC.AutoSize = true;
            this.textA3_CRC.Location = new System.Drawing.Point(612, 96);
            this.textA3_CRC.Name = "textA3_CRC";
            this.textA3_CRC.Size = new System.Drawing.Size(62, 13);
            this.textA3_CRC.TabIndex = 60;
            this.textA3_CRC.Text = "31AC 1EC3";
            // 
            // textA3_FW
            // 
            this.textA3_FW.AutoSize = true;
            this.textA3_FW.Location = new System.Drawing.Point(612, 71);
            this.textA3_FW.Name = "textA3_FW";
            this.textA3_FW.Size = new System.Drawing.Size(52, 13);
            this.textA3_FW.TabIndex = 59;
            this.textA3_FW.Text = "1.22 1.22";
            // 
            // textA3_VYR_C
            // 
            this.textA3_VYR_C.AutoSize = true;
            this.textA3_VYR_C.Location = new System.Drawing.Point(612, 46);
            this.textA3_VYR_C.Name = "textA3_VYR_C";
            this.textA3_VYR_C.Size = new System.Drawing.Size(67, 13);
            this.textA3_VYR_C.TabIndex = 58;
            this.textA3_VYR_C.Text = "1947005167";
            // 
            // textA2_Status
            // 
            this.textA2_Status.AutoSize = true;
            this.textA2_Status.Location = new System.Drawing.Point(499, 272);
            this.textA2_Status.Name = "textA2_Status";
            this.textA2_Status.Size = new System.Drawing.Size(22, 13);
            this.textA2_Status.TabIndex = 57;
            this.textA2_Status.Text = "OK";
            // 
            // textA2_Mereni
            // 
            this.textA2_Mereni.AutoSize = true;
            this.textA2_Mereni.Location = new System.Drawing.Point(499, 247);
            this.textA2_Mereni.Name = "textA2_Mereni";
            this.textA2_Mereni.Size = new System.Drawing.Size(49, 13);
            this.textA2_Mereni.TabIndex = 56;
            this.textA2_Mereni.Text = "ČMI MID";
            // 
            // textA2_Offset
            // 
            this.textA2_Offset.AutoSize = true;
            this.textA2_Offset.Location = new System.Drawing.Point(499, 222);
            this.textA2_Offset.Name = "textA2_Offset";
            this.textA2_Offset.Size = new System.Drawing.Size(13, 13);
            this.textA2_Offset.TabIndex = 55;
            this.textA2_Offset.Text = "0";
            // 
            // textA2_Digit
            // 
            this.textA2_Digit.AutoSize = true;
            this.textA2_Digit.Location = new System.Drawing.Point(499, 197);
            this.textA2_Digit.Name = "textA2_Digit";
            this.textA2_Digit.Size = new System.Drawing.Size(13, 13);
            this.textA2_Digit.TabIndex = 54;
            this.textA2_Digit.Text = "4";
            // 
            // textA2_Rozsah
            // 
            this.textA2_Rozsah.AutoSize = true;
            this.textA2_Rozsah.Location = new System.Drawing.Point(499, 171);
            this.textA2_Rozsah.Name = "textA2_Rozsah";
            this.textA2_Rozsah.Size = new System.Drawing.Size(62, 13);
            this.textA2_Rozsah.TabIndex = 53;
            this.textA2_Rozsah.Text = "10-100 kPa";
            // 
            // textA2_Typ
            // 
            this.textA2_Typ.AutoSize = true;
            this.textA2_Typ.Location = new System.Drawing.Point(499, 146);
            this.textA2_Typ.Name = "textA2_Typ";
            this.textA2_Typ.Size = new System.Drawing.Size(13, 13);
            this.textA2_Typ.TabIndex = 52;
            this.textA2_Typ.Text = "0";
            // 
            // textA2_HW
            // 
            this.textA2_HW.AutoSize = true;
            this.textA2_HW.Location = new System.Drawing.Point(499, 121);
            this.textA2_HW.Name = "textA2_HW";
            this.textA2_HW.Size = new System.Drawing.Size(13, 13);
            this.textA2_HW.TabIndex = 51;
            this.textA2_HW.Text = "6";
            // 
            // textA2_CRC
            // 
            this.textA2_CRC.AutoSize = true;
            this.textA2_CRC.Location = new System.Drawing.Point(499, 96);
            this.textA2_CRC.Name = "textA2_CRC";
            this.textA2_CRC.Size = new System.Drawing.Size(62, 13);
            this.textA2_CRC.TabIndex = 50;
            this.textA2_CRC.Text = "31AC 1EC3";
            // 
            // textA2_FW
            // 
            this.textA2_FW.AutoSize = true;
            this.textA2_FW.Location = new System.Drawing.Point(499, 71);
            this.textA2_FW.Name = "textA2_FW";
            this.textA2_FW.Size = new System.Drawing.Size(52, 13);
            this.textA2_FW.TabIndex = 49;
            this.textA2_FW.Text = "1.22 1.22";
            // 
            // textA2_VYR_C
            // 
            this.textA2_VYR_C.AutoSize = true;
            this.textA2_VYR_C.Location = new System.Drawing.Point(499, 46);
            this.textA2_VYR_C.Name = "textA2_VYR_C";
            this.textA2_VYR_C.Size = new System.Drawing.Size(67, 13);
            this.textA2_VYR_C.TabIndex = 48;
            this.textA2_VYR_C.Text = "1947005167";
            // 
            // textA1_Status
            // 
            this.textA1_Status.AutoSize = true;
            this.textA1_Status.Location = new System.Drawing.Point(392, 272);
            this.textA1_Status.Name = "textA1_Status";
            this.textA1_Status.Size = new System.Drawing.Size(22, 13);
            this.textA1_Status.TabIndex = 47;
            this.textA1_Status.Text = "OK";
            // 
            // textA1_Mereni
            // 
            this.textA1_Mereni.AutoSize = true;
            this.textA1_Mereni.Location = new System.Drawing.Point(392, 247);
            this.textA1_Mereni.Name = "textA1_Mereni";
            this.textA1_Mereni.Size = new System.Drawing.Size(49, 13);
            this.textA1_Mereni.TabIndex = 46;
            this.textA1_Mereni.Text = "ČMI MID";
            // 
            // textA1_Offset
            // 
            this.textA1_Offset.AutoSize = true;
            this.textA1_Offset.Location = new System.Drawing.Point(392, 222);
            this.textA1_Offset.Name = "textA1_Offset";
            this.textA1_Offset.Size = new System.Drawing.Size(13, 13);
            this.textA1_Offset.TabIndex = 45;
            this.textA1_Offset.Text = "0";
            // 
            // textA1_Digit
            // 
            this.textA1_Digit.AutoSize = true;
            this.textA1_Digit.Location = new System.Drawing.Point(392, 197);
            this.textA1_Digit.Name = "textA1_Digit";
            this.textA1_Digit.Size = new System.Drawing.Size(13, 13);
            this.textA1_Digit.TabIndex = 44;
            this.textA1_Digit.Text = "4";
            // 
            // textA1_Rozsah
            // 
            this.textA1_Rozsah.AutoSize = true;
            this.textA1_Rozsah.Location = new System.Drawing.Point(392, 171);
            this.textA1_Rozsah.Name = "textA1_Rozsah";
            this.textA1_Rozsah.Size = new System.Drawing.Size(62, 13);
            this.textA1_Rozsah.TabIndex = 43;
            this.textA1_Rozsah.Text = "10-100 kPa";
            // 
            // textA1_Typ
            // 
            this.textA1_Typ.AutoSize = true;
            this.textA1_Typ.Location = new System.Drawing.Point(392, 146);
            this.textA1_Typ.Name = "textA1_Typ";
            this.textA1_Typ.Size = new System.Drawing.Size(13, 13);
            this.textA1_Typ.TabIndex = 42;
            this.textA1_Typ.Text = "0";
            // 
            // textA1_HW
            // 
            this.textA1_HW.AutoSize = true;
            this.textA1_HW.Location = new System.Drawing.Point(392, 121);
            this.textA1_HW.Name = "textA1_HW";
            this.textA1_HW.Size = new System.Drawing.Size(13, 13);
            this.textA1_HW.TabIndex = 41;
            this.textA1_HW.Text = "6";
            // 
            // textA1_CRC
            // 
            this.textA1_CRC.AutoSize = true;
            this.textA1_CRC.Location = new System.Drawing.Point(392, 96);
            this.textA1_CRC.Name = "textA1_CRC";
            this.textA1_CRC.Size = new System.Drawing.Size(62, 13);
            this.textA1_CRC.TabIndex = 40;
            this.textA1_CRC.Text = "31AC 1EC3";
            // 
            // textA1_FW
            // 
            this.textA1_FW.AutoSize = true;
            this.textA1_FW.Location = new System.Drawing.Point(392, 71);
            this.textA1_FW.Name = "textA1_FW";
            this.textA1_FW.Size = new System.Drawing.Size(52, 13);
            this.textA1_FW.TabIndex = 39;
            this.textA1_FW.Text = "1.22 1.22";
            // 
            // textA1_VYR_C
            // 
            this.textA1_VYR_C.AutoSize = true;
            this.textA1_VYR_C.Location = new System.Drawing.Point(392, 46);
            this.textA1_VYR_C.Name = "textA1_VYR_C";
            this.textA1_VYR_C.Size = new System.Drawing.Size(67, 13);
            this.textA1_VYR_C.TabIndex = 38;
            this.textA1_VYR_C.Text = "1947005167";
            // 
            // textMSP2_Mereni
            // 
            this.textMSP2_Mereni.AutoSize = true;
            this.textMSP2_Mereni.Location = new System.Drawing.Point(282, 247);
            this.textMSP2_Mereni.Name = "textMSP2_Mereni";
            this.textMSP2_Mereni.Size = new System.Drawing.Size(49, 13);
            this.textMSP2_Mereni.TabIndex = 37;
            this.textMSP2_Mereni.Text = "ČMI MID";
            // 
            // textMSP2_Offset
            // 
            this.textMSP2_Offset.AutoSize = true;
            this.textMSP2_Offset.Location = new System.Drawing.Point(282, 222);
            this.textMSP2_Offset.Name = "textMSP2_Offset";
            this.textMSP2_Offset.Size = new System.Drawing.Size(13, 13);
            this.textMSP2_Offset.TabIndex = 36;
            this.textMSP2_Offset.Text = "0";
            // 
            // textMSP2_Digit
            // 
            this.textMSP2_Digit.AutoSize = true;
            this.textMSP2_Digit.Location = new System.Drawing.Point(282, 197);
            this.textMSP2_Digit.Name = "textMSP2_Digit";
            this.textMSP2_Digit.Size = new System.Drawing.Size(13, 13);
            this.textMSP2_Digit.TabIndex = 35;
            this.textMSP2_Digit.Text = "4";
            // 
            // textMSP2_Rozsah
            // 
            this.textMSP2_Rozsah.AutoSize = true;
            this.textMSP2_Rozsah.Location = new System.Drawing.Point(282, 171);
            this.textMSP2_Rozsah.Name = "textMSP2_Rozsah";
            this.textMSP2_Rozsah.Size = new System.Drawing.Size(62, 13);
            this.textMSP2_Rozsah.TabIndex = 34;
            this.textMSP2_Rozsah.Text = "10-100 kPa";
            // 
            // textMSP2_Typ
            // 
            this.textMSP2_Typ.AutoSize = true;
            this.textMSP2_Typ.Location = new System.Drawing.Point(282, 146);
            this.textMSP2_Typ.Name = "textMSP2_Typ";
            this.textMSP2_Typ.Size = new System.Drawing.Size(13, 13);
            this.textMSP2_Typ.TabIndex = 33;
            this.textMSP2_Typ.Text = "0";
            // 
            // textMSP2_HW
            // 
            this.textMSP2_HW.AutoSize = true;
            this.textMSP2_HW.Location = new System.Drawing.Point(282, 121);
            this.textMSP2_HW.Name = "textMSP2_HW";
            this.textMSP2_HW.Size = new System.Drawing.Size(13, 13);
            this.textMSP2_HW.TabIndex = 32;
            this.textMSP2_HW.Text = "6";
            // 
            // textMSP2_CRC
            // 
            this.textMSP2_CRC.AutoSize = true;
            this.textMSP2_CRC.Location = new System.Drawing.Point(282, 96);
            this.textMSP2_CRC.Name = "textMSP2_CRC";
            this.textMSP2_CRC.Size = new System.Drawing.Size(62, 13);
            this.textMSP2_CRC.TabIndex = 31;
            this.textMSP2_CRC.Text = "31AC 1EC3";
            // 
            // textMSP2_FW
            // 
            this.textMSP2_FW.AutoSize = true;
            this.textMSP2_FW.Location = new System.Drawing.Point(282, 71);
            this.textMSP2_FW.Name = "textMSP2_FW";
            this.textMSP2_FW.Size = new System.Drawing.Size(52, 13);
            this.textMSP2_FW.TabIndex = 30;
            this.textMSP2_FW.Text = "1.22 1.22";
            // 
            // textMSP2_VYR_C
            // 
            this.textMSP2_VYR_C.AutoSize = true;
            this.textMSP2_VYR_C.Location = new System.Drawing.Point(282, 46);
            this.textMSP2_VYR_C.Name = "textMSP2_VYR_C";
            this.textMSP2_VYR_C.Size = new System.Drawing.Size(67, 13);
            this.textMSP2_VYR_C.TabIndex = 29;
            this.textMSP2_VYR_C.Text = "1947005167";
            // 
            // textMSP_Mereni
            // 
            this.textMSP_Mereni.AutoSize = true;
            this.textMSP_Mereni.Location = new System.Drawing.Point(172, 247);
            this.textMSP_Mereni.Name = "textMSP_Mereni";
            this.textMSP_Mereni.Size = new System.Drawing.Size(49, 13);
            this.textMSP_Mereni.TabIndex = 28;
            this.textMSP_Mereni.Text = "ČMI MID";
            // 
            // textMSP_Offset
            // 
            this.textMSP_Offset.AutoSize = true;
            this.textMSP_Offset.Location = new System.Drawing.Point(172, 222);
            this.textMSP_Offset.Name = "textMSP_Offset";
            this.textMSP_Offset.Size = new System.Drawing.Size(13, 13);
            this.textMSP_Offset.TabIndex = 27;
            this.textMSP_Offset.Text = "0";
            // 
            // textMSP_Digit
            // 
            this.textMSP_Digit.AutoSize = true;
            this.textMSP_Digit.Location = new System.Drawing.Point(172, 197);
            this.textMSP_Digit.Name = "textMSP_Digit";
            this.textMSP_Digit.Size = new System.Drawing.Size(13, 13);
            this.textMSP_Digit.TabIndex = 26;
            this.textMSP_Digit.Text = "4";
            // 
            // textMSP_Rozsah
            // 
            this.textMSP_Rozsah.AutoSize = true;
            this.textMSP_Rozsah.Location = new System.Drawing.Point(172, 171);
            this.textMSP_Rozsah.Name = "textMSP_Rozsah";
            this.textMSP_Rozsah.Size = new System.Drawing.Size(62, 13);
            this.textMSP_Rozsah.TabIndex = 25;
            this.textMSP_Rozsah.Text = "10-100 kPa";
            // 
            // textMSP_Typ
            // 
            this.textMSP_Typ.AutoSize = true;
            this.textMSP_Typ.Location = new System.Drawing.Point(172, 146);
            this.textMSP_Typ.Name = "textMSP_Typ";
            this.textMSP_Typ.Size = new System.Drawing.Size(13, 13);
            this.textMSP_Typ.TabIndex = 24;
            this.textMSP_Typ.Text = "0";
            // 
            // textMSP_HW
            // 
            this.textMSP_HW.AutoSize = true;
            this.textMSP_HW.Location = new System.Drawing.Point(172, 121);
            this.textMSP_HW.Name = "textMSP_HW";
            this.textMSP_HW.Size = new System.Drawing.Size(13, 13);
            this.textMSP_HW.TabIndex = 23;
            this.textMSP_HW.Text = "6";
            // 
            // textMSP_CRC
            // 
            this.textMSP_CRC.AutoSize = true;
            this.textMSP_CRC.Location = new System.Drawing.Point(172, 96);
            this.textMSP_CRC.Name = "textMSP_CRC";
            this.textMSP_CRC.Size = new System.Drawing.Size(62, 13);
            this.textMSP_CRC.TabIndex = 22;
            this.textMSP_CRC.Text = "31AC 1EC3";
            // 
            // textMSP_FW
            // 
            this.textMSP_FW.AutoSize = true;
            this.textMSP_FW.Location = new System.Drawing.Point(172, 71);
            this.textMSP_FW.Name = "textMSP_FW";
            this.textMSP_FW.Size = new System.Drawing.Size(52, 13);
            this.textMSP_FW.TabIndex = 21;
            this.textMSP_FW.Text = "1.22 1.22";
            // 
            // textMSP_VYR_C
            // 
            this.textMSP_VYR_C.AutoSize = true;
            this.textMSP_VYR_C.Location = new System.Drawing.Point(172, 46);
            this.textMSP_VYR_C.Name = "textMSP_VYR_C";
            this.textMSP_VYR_C.Size = new System.Drawing.Size(67, 13);
            this.textMSP_VYR_C.TabIndex = 20;
            this.textMSP_VYR_C.Text = "1947005167";
            // 
            // labelStatus
            // 
            this.labelStatus.AutoSize = true;
            this.labelStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelStatus.Location = new System.Drawing.Point(11, 272);
            this.labelStatus.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(43, 13);
            this.labelStatus.TabIndex = 9;
            this.labelStatus.Text = "Status";
            // 
            // textCPU_Mereni
            // 
            this.textCPU_Mereni.AutoSize = true;
            this.textCPU_Mereni.Location = new System.Drawing.Point(63, 247);
            this.textCPU_Mereni.Name = "textCPU_Mereni";
            this.textCPU_Mereni.Size = new System.Drawing.Size(49, 13);
            this.textCPU_Mereni.TabIndex = 18;
            this.textCPU_Mereni.Text = "ČMI MID";
            // 
            // labelMereni
            // 
            this.labelMereni.AutoSize = true;
            this.labelMereni.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelMereni.Location = new System.Drawing.Point(11, 247);
            this.labelMereni.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelMereni.Name = "labelMereni";
            this.labelMereni.Size = new System.Drawing.Size(48, 13);
            this.labelMereni.TabIndex = 8;
            this.labelMereni.Text = "Měření";
            // 
            // textCPU_Offset
            // 
            this.textCPU_Offset.AutoSize = true;
            this.textCPU_Offset.Location = new System.Drawing.Point(63, 222);
            this.textCPU_Offset.Name = "textCPU_Offset";
            this.textCPU_Offset.Size = new System.Drawing.Size(13, 13);
            this.textCPU_Offset.TabIndex = 17;
            this.textCPU_Offset.Text = "0";
            // 
            // labelOffset
            // 
            this.labelOffset.AutoSize = true;
            this.labelOffset.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelOffset.Location = new System.Drawing.Point(11, 222);
            this.labelOffset.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelOffset.Name = "labelOffset";
            this.labelOffset.Size = new System.Drawing.Size(41, 13);
            this.labelOffset.TabIndex = 7;
            this.labelOffset.Text = "Offset";
            // 
            // textCPU_Digit
            // 
            this.textCPU_Digit.AutoSize = true;
            this.textCPU_Digit.Location = new System.Drawing.Point(63, 197);
            this.textCPU_Digit.Name = "textCPU_Digit";
            this.textCPU_Digit.Size = new System.Drawing.Size(13, 13);
            this.textCPU_Digit.TabIndex = 16;
            this.textCPU_Digit.Text = "4";
            // 
            // labelDigit
            // 
            this.labelDigit.AutoSize = true;
            this.labelDigit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelDigit.Location = new System.Drawing.Point(11, 197);
            this.labelDigit.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelDigit.Name = "labelDigit";
            this.labelDigit.Size = new System.Drawing.Size(33, 13);
            this.labelDigit.TabIndex = 6;
            this.labelDigit.Text = "Digit";
            // 
            // textCPU_Rozsah
            // 
            this.textCPU_Rozsah.AutoSize = true;
            this.textCPU_Rozsah.Location = new System.Drawing.Point(63, 171);
            this.textCPU_Rozsah.Name = "textCPU_Rozsah";
            this.textCPU_Rozsah.Size = new System.Drawing.Size(62, 13);
            this.textCPU_Rozsah.TabIndex = 15;
            this.textCPU_Rozsah.Text = "10-100 kPa";
            // 
            // labelRozsireni
            // 
            this.labelRozsireni.AutoSize = true;
            this.labelRozsireni.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelRozsireni.Location = new System.Drawing.Point(11, 171);
            this.labelRozsireni.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelRozsireni.Name = "labelRozsireni";
            this.labelRozsireni.Size = new System.Drawing.Size(39, 13);
            this.labelRozsireni.TabIndex = 5;
            this.labelRozsireni.Text = "Rozs.";
            // 
            // textCPU_Typ
            // 
            this.textCPU_Typ.AutoSize = true;
            this.textCPU_Typ.Location = new System.Drawing.Point(63, 146);
            this.textCPU_Typ.Name = "textCPU_Typ";
            this.textCPU_Typ.Size = new System.Drawing.Size(13, 13);
            this.textCPU_Typ.TabIndex = 14;
            this.textCPU_Typ.Text = "0";
            // 
            // labelTyp
            // 
            this.labelTyp.AutoSize = true;
            this.labelTyp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelTyp.Location = new System.Drawing.Point(11, 146);
            this.labelTyp.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelTyp.Name = "labelTyp";
            this.labelTyp.Size = new System.Drawing.Size(28, 13);
            this.labelTyp.TabIndex = 4;
            this.labelTyp.Text = "Typ";
            // 
            // textCPU_HW
            // 
            this.textCPU_HW.AutoSize = true;
            this.textCPU_HW.Location = new System.Drawing.Point(63, 121);
            this.textCPU_HW.Name = "textCPU_HW";
            this.textCPU_HW.Size = new System.Drawing.Size(13, 13);
            this.textCPU_HW.TabIndex = 13;
            this.textCPU_HW.Text = "6";
            // 
            // labelHW
            // 
            this.labelHW.AutoSize = true;
            this.labelHW.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelHW.Location = new System.Drawing.Point(11, 121);
            this.labelHW.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelHW.Name = "labelHW";
            this.labelHW.Size = new System.Drawing.Size(28, 13);
            this.labelHW.TabIndex = 3;
            this.labelHW.Text = "HW";
            // 
            // textCPU_CRC
            // 
            this.textCPU_CRC.AutoSize = true;
            this.textCPU_CRC.Location = new System.Drawing.Point(63, 96);
            this.textCPU_CRC.Name = "textCPU_CRC";
            this.textCPU_CRC.Size = new System.Drawing.Size(62, 13);
            this.textCPU_CRC.TabIndex = 12;
            this.textCPU_CRC.Text = "31AC 1EC3";
            // 
            // labelCRC
            // 
            this.labelCRC.AutoSize = true;
            this.labelCRC.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelCRC.Location = new System.Drawing.Point(11, 96);
            this.labelCRC.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelCRC.Name = "labelCRC";
            this.labelCRC.Size = new System.Drawing.Size(32, 13);
            this.labelCRC.TabIndex = 2;
            this.labelCRC.Text = "CRC";
            // 
            // textCPU_FW
            // 
            this.textCPU_FW.AutoSize = true;
            this.textCPU_FW.Location = new System.Drawing.Point(63, 71);
            this.textCPU_FW.Name = "textCPU_FW";
            this.textCPU_FW.Size = new System.Drawing.Size(52, 13);
            this.textCPU_FW.TabIndex = 11;
            this.textCPU_FW.Text = "1.22 1.22";
            // 
            // labelFW
            // 
            this.labelFW.AutoSize = true;
            this.labelFW.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelFW.Location = new System.Drawing.Point(11, 71);
            this.labelFW.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelFW.Name = "labelFW";
            this.labelFW.Size = new System.Drawing.Size(26, 13);
            this.labelFW.TabIndex = 1;
            this.labelFW.Text = "FW";
            // 
            // textCPU_VYR_C
            // 
            this.textCPU_VYR_C.AutoSize = true;
            this.textCPU_VYR_C.Location = new System.Drawing.Point(63, 46);
            this.textCPU_VYR_C.Name = "textCPU_VYR_C";
            this.textCPU_VYR_C.Size = new System.Drawing.Size(67, 13);
            this.textCPU_VYR_C.TabIndex = 10;
            this.textCPU_VYR_C.Text = "1947005167";
            // 
            // labelVYR_C2
            // 
            this.labelVYR_C2.AutoSize = true;
            this.labelVYR_C2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelVYR_C2.Location = new System.Drawing.Point(11, 46);
            this.labelVYR_C2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelVYR_C2.Name = "labelVYR_C2";
            this.labelVYR_C2.Size = new System.Drawing.Size(30, 13);
            this.labelVYR_C2.TabIndex = 0;
            this.labelVYR_C2.Text = "V.č.";
            // 
            // panel4
            // 
            this.panel4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel4.Controls.Add(this.labelA4);
            this.panel4.Controls.Add(this.labelA3);
            this.panel4.Controls.Add(this.labelA2);
            this.panel4.Controls.Add(this.labelA1);
            this.panel4.Controls.Add(this.labelMSP2);
            this.panel4.Controls.Add(this.labelMSP);
            this.panel4.Controls.Add(this.labelCPU);
            this.panel4.Location = new System.Drawing.Point(184, 46);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(812, 36);
            this.panel4.TabIndex = 2;
            // 
            // labelA4
            // 
            this.labelA4.AutoSize = true;
            this.labelA4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelA4.Location = new System.Drawing.Point(722, 10);
            this.labelA4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelA4.Name = "labelA4";
            this.labelA4.Size = new System.Drawing.Size(56, 13);
            this.labelA4.TabIndex = 6;
            this.labelA4.Text = "P/T (A4)";
            // 
            // labelA3
            // 
            this.labelA3.AutoSize = true;
            this.labelA3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelA3.Location = new System.Drawing.Point(612, 10);
            this.labelA3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelA3.Name = "labelA3";
            this.labelA3.Size = new System.Drawing.Size(56, 13);
            this.labelA3.TabIndex = 5;
            this.labelA3.Text = "P/T (A3)";
            // 
            // labelA2
            // 
            this.labelA2.AutoSize = true;
            this.labelA2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelA2.Location = new System.Drawing.Point(502, 10);
            this.labelA2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelA2.Name = "labelA2";
            this.labelA2.Size = new System.Drawing.Size(56, 13);
            this.labelA2.TabIndex = 4;
            this.labelA2.Text = "P/T (A2)";
            // 
            // labelA1
            // 
            this.labelA1.AutoSize = true;
            this.labelA1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelA1.Location = new System.Drawing.Point(392, 10);
            this.labelA1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelA1.Name = "labelA1";
            this.labelA1.Size = new System.Drawing.Size(56, 13);
            this.labelA1.TabIndex = 3;
            this.labelA1.Text = "P/T (A1)";
            // 
            // labelMSP2
            // 
            this.labelMSP2.AutoSize = true;
            this.labelMSP2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelMSP2.Location = new System.Drawing.Point(282, 10);
            this.labelMSP2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelMSP2.Name = "labelMSP2";
            this.labelMSP2.Size = new System.Drawing.Size(71, 13);
            this.labelMSP2.TabIndex = 2;
            this.labelMSP2.Text = "MSP (Roz.)";
            // 
            // labelMSP
            // 
            this.labelMSP.AutoSize = true;
            this.labelMSP.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelMSP.Location = new System.Drawing.Point(172, 10);
            this.labelMSP.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelMSP.Name = "labelMSP";
            this.labelMSP.Size = new System.Drawing.Size(67, 13);
            this.labelMSP.TabIndex = 1;
            this.labelMSP.Text = "MSP (Vst.)";
            // 
            // labelCPU
            // 
            this.labelCPU.AutoSize = true;
            this.labelCPU.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelCPU.Location = new System.Drawing.Point(62, 10);
            this.labelCPU.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelCPU.Name = "labelCPU";
            this.labelCPU.Size = new System.Drawing.Size(74, 13);
            this.labelCPU.TabIndex = 0;
            this.labelCPU.Text = "CPU (Proc.)";
            // 
            // FormSQLValdabex
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1008, 481);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSQLValdabex";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Zadej výrobní číslo";
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label textPristroj;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label labelPvzt;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label labelBaterie;
        private System.Windows.Forms.Label textJazyk;
        private System.Windows.Forms.Label labelJazyk;
        private System.Windows.Forms.Label textSchvaleni;
        private System.Windows.Forms.Label labelSchvaleni;
        private System.Windows.Forms.Label textDisplay;
        private System.Windows.Forms.Label labelDisplay;
        private System.Windows.Forms.Label textOEM;
        private System.Windows.Forms.Label labelOEM;
        private System.Windows.Forms.Label textTvzt;
        private System.Windows.Forms.Label labelTvzt;
        private System.Windows.Forms.Label textPvzt;
        private System.Windows.Forms.Label textBaterieModEVC;
        private System.Windows.Forms.Label textBaterieTypEVC;
        private System.Windows.Forms.Label labelBaterieTyp;
        private System.Windows.Forms.Label textBaterieKapacita;
        private System.Windows.Forms.Label labelBaterieKapacita;
        private System.Windows.Forms.Label textBaterieMod3;
        private System.Windows.Forms.Label textBaterieTyp3;
        private System.Windows.Forms.Label textBaterieModModem;
        private System.Windows.Forms.Label textBaterieTypModem;
        private System.Windows.Forms.Label textZakazka;
        private System.Windows.Forms.Label labelZakazka;
        private System.Windows.Forms.Label textIdentif;
        private System.Windows.Forms.Label labelIdentif;
        private System.Windows.Forms.TextBox textVYR_C;
        private System.Windows.Forms.Label labelVYR_C;
        private System.Windows.Forms.Label textCPU_Rozsah;
        private System.Windows.Forms.Label labelRozsireni;
        private System.Windows.Forms.Label textCPU_Typ;
        private System.Windows.Forms.Label labelTyp;
        private System.Windows.Forms.Label textCPU_HW;
        private System.Windows.Forms.Label labelHW;
        private System.Windows.Forms.Label textCPU_CRC;
        private System.Windows.Forms.Label labelCRC;
        private System.Windows.Forms.Label textCPU_FW;
        private System.Windows.Forms.Label labelFW;
        private System.Windows.Forms.Label textCPU_VYR_C;
        private System.Windows.Forms.Label labelVYR_C2;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label labelA1;
        private System.Windows.Forms.Label labelMSP2;
        private System.Windows.Forms.Label labelMSP;
        private System.Windows.Forms.Label labelCPU;
        private System.Windows.Forms.Label labelA4;
        private System.Windows.Forms.Label labelA3;
        private System.Windows.Forms.Label labelA2;
        private System.Windows.Forms.Label textMSP_Mereni;
        private System.Windows.Forms.Label textMSP_Offset;
        private System.Windows.Forms.Label textMSP_Digit;
        private System.Windows.Forms.Label textMSP_Rozsah;
        private System.Windows.Forms.Label textMSP_Typ;
        private System.Windows.Forms.Label textMSP_HW;
        private System.Windows.Forms.Label textMSP_CRC;
        private System.Windows.Forms.Label textMSP_FW;
        private System.Windows.Forms.Label textMSP_VYR_C;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Label textCPU_Mereni;
        private System.Windows.Forms.Label labelMereni;
        private System.Windows.Forms.Label textCPU_Offset;
        private System.Windows.Forms.Label labelOffset;
        private System.Windows.Forms.Label textCPU_Digit;
        private System.Windows.Forms.Label labelDigit;
        private System.Windows.Forms.RichTextBox richTextCPU_Status;
        private System.Windows.Forms.Label textA4_Status;
        private System.Windows.Forms.Label textA4_Mereni;
        private System.Windows.Forms.Label textA4_Offset;
        private System.Windows.Forms.Label textA4_Digit;
        private System.Windows.Forms.Label textA4_Rozsah;
        private System.Windows.Forms.Label textA4_Typ;
        private System.Windows.Forms.Label textA4_HW;
        private System.Windows.Forms.Label textA4_CRC;
        private System.Windows.Forms.Label textA4_FW;
        private System.Windows.Forms.Label textA4_VYR_C;
        private System.Windows.Forms.Label textA3_Status;
        private System.Windows.Forms.Label textA3_Mereni;
        private System.Windows.Forms.Label textA3_Offset;
        private System.Windows.Forms.Label textA3_Digit;
        private System.Windows.Forms.Label textA3_Rozsah;
        private System.Windows.Forms.Label textA3_Typ;
        private System.Windows.Forms.Label textA3_HW;
        private System.Windows.Forms.Label textA3_CRC;
        private System.Windows.Forms.Label textA3_FW;
        private System.Windows.Forms.Label textA3_VYR_C;
        private System.Windows.Forms.Label textA2_Status;
        private System.Windows.Forms.Label textA2_Mereni;
        private System.Windows.Forms.Label textA2_Offset;
        private System.Windows.Forms.Label textA2_Digit;
        private System.Windows.Forms.Label textA2_Rozsah;
        private System.Windows.Forms.Label textA2_Typ;
        private System.Windows.Forms.Label textA2_HW;
        private System.Windows.Forms.Label textA2_CRC;
        private System.Windows.Forms.Label textA2_FW;
        private System.Windows.Forms.Label textA2_VYR_C;
        private System.Windows.Forms.Label textA1_Status;
        private System.Windows.Forms.Label textA1_Mereni;
        private System.Windows.Forms.Label textA1_Offset;
        private System.Windows.Forms.Label textA1_Digit;
        private System.Windows.Forms.Label textA1_Rozsah;
        private System.Windows.Forms.Label textA1_Typ;
        private System.Windows.Forms.Label textA1_HW;
        private System.Windows.Forms.Label textA1_CRC;
        private System.Windows.Forms.Label textA1_FW;
        private System.Windows.Forms.Label textA1_VYR_C;
        private System.Windows.Forms.Label textMSP2_Mereni;
        private System.Windows.Forms.Label textMSP2_Offset;
        private System.Windows.Forms.Label textMSP2_Digit;
        private System.Windows.Forms.Label textMSP2_Rozsah;
        private System.Windows.Forms.Label textMSP2_Typ;
        private System.Windows.Forms.Label textMSP2_HW;
        private System.Windows.Forms.Label textMSP2_CRC;
        private System.Windows.Forms.Label textMSP2_FW;
        private System.Windows.Forms.Label textMSP2_VYR_C;
        private System.Windows.Forms.Label textBaterieVYR_C;
        private System.Windows.Forms.Label labelBaterieVYR_C;
        private System.Windows.Forms.Label textCas;
        private System.Windows.Forms.Label labelCas;
        private System.Windows.Forms.RichTextBox richTextMSP_Status;
        private System.Windows.Forms.RichTextBox richTextRo_Status;
    }
}
