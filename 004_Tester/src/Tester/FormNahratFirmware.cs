using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

namespace Tester
{
    public class FormNahratFirmware : Form
    {
        TesterPPZ148 tester;
        string hexData;
        private RichTextBox richTextBoxConsole;
        private Button buttonZavrit;
        private System.ComponentModel.IContainer components = null;

        public FormNahratFirmware(TesterPPZ148 Tester, string HexData)
        {
            InitializeComponent();
            tester = Tester;
            hexData = HexData;
        }
        #region Vlastni funkce
        private void NahratFirmware()
        {
            const int VelikostBloku = 64;
            uint AdrH;
            byte AdrL;
            string HexPol;
            string FWVersion;
            bool Loader;
            byte[] Blok = new byte[VelikostBloku];
            byte[] BlokReset = new byte[VelikostBloku];

            richTextBoxConsole.AppendText("Nahravani firmware\n\n");
            richTextBoxConsole.Refresh();

            hexData = hexData.Trim();
            // Data must start with an address token, or nothing is written.
            if (!hexData.StartsWith("@"))
                richTextBoxConsole.AppendText("Data nemaji spravny format\n");
            else
            {
                richTextBoxConsole.AppendText("Identifikace pred: ");
                richTextBoxConsole.Refresh();
                tester.IdentifikaceFirmware(out Loader, out FWVersion);
                if (tester.Status < 0)
                    richTextBoxConsole.AppendText("Chyba pri komunikaci s testerem\n");
                else
                {
                    if (!Loader)
                        richTextBoxConsole.AppendText("firmware v. " + FWVersion + "\n");
                    else
                        richTextBoxConsole.AppendText("loader v." + FWVersion + "\n");

                    //Start loaderu
                    richTextBoxConsole.AppendText("Start loaderu: ");
                    richTextBoxConsole.Refresh();
                    tester.StartLoaderu();
                    // Gives the device a second to restart into the loader before it is identified
                    // again.
                    Thread.Sleep(1000);
                    tester.IdentifikaceFirmware(out Loader, out FWVersion);
                    if (tester.Status < 0)
                        richTextBoxConsole.AppendText("Chyba pri komunikaci s testerem\n");
                    else
                    {
                        if (Loader)
                            richTextBoxConsole.AppendText("loader v." + FWVersion + "\n");
                        else
                        {
                            richTextBoxConsole.AppendText("nepodarilo se provest\n");
                            return;
                        }

                        //Nahrani firmware
                        richTextBoxConsole.AppendText("Zapis do FLASH: ");
                        richTextBoxConsole.AppendText(" ");
                        // The top block starts as all 0xFF, so addresses not given in the data
                        // stay 0xFF.
                        for (int i = 0; i < VelikostBloku; i++) BlokReset[i] = 0xFF;
                        int j = 0;
                        AdrL = (byte)j;
                        AdrH = (uint)j;
                        HexPol = DalsiPolozka(ref hexData);
                        try
                        {
                            while (HexPol != "")
                            {
                                System.Windows.Forms.Application.DoEvents();
                                if (!HexPol.StartsWith("q"))
                                {
                                    if (HexPol.StartsWith("@"))
                                    {
                                        // A new address breaks continuity, so the partly filled
                                        // block is written before the jump.
                                        if (AdrL > 0)
                                        {
                                            // AdrH - AdrL is the block start, e.g. 10 bytes from
                                            // 0x1000 leave AdrH 0x100A and AdrL 10, giving 0x1000.
                                            ZapisBloku(AdrH - AdrL, AdrL, Blok, false);
                                            AdrL = 0;
                                        }
                                        AdrH = Convert.ToUInt32(HexPol.Remove(0, 1), 16);
                                        AdrL = 0;
                                    }
                                    else
                                    {
                                        if (AdrH >= 0xFFC0 & AdrH <= 0xFFFF)
                                        {
                                            if (AdrL > 0)
                                            {
                                                ZapisBloku(AdrH - AdrL, AdrL, Blok, false);
                                                AdrL = 0;
                                            }
                                            // Index is the offset inside the top block, e.g.
                                            // 0xFFFE goes to 62.
                                            BlokReset[(int)AdrH - 0xFFC0] = Convert.ToByte(HexPol, 16);
                                            AdrH++;
                                        }
                                        else
                                        {
                                            Blok[AdrL] = Convert.ToByte(HexPol, 16);
                                            AdrH++;
                                            AdrL++;
                                            // A block is written as soon as it holds 64 bytes.
                                            if (AdrL > VelikostBloku - 1)
                                            {
                                                ZapisBloku(AdrH - AdrL, AdrL, Blok, false);
                                                AdrL = 0;
                                            }
                                        }
                                    }
                                }
                                HexPol = DalsiPolozka(ref hexData);
                            }
                            if (AdrL > 0)
                            {
                                ZapisBloku(AdrH - AdrL, AdrL, Blok, false);
                                AdrL = 0;
                            }
                            // Offsets 62 and 63 are 0xFFFE and 0xFFFF. If both are still 0xFF, the
                            // data had no reset vector and the top block is not written.
                            if (BlokReset[VelikostBloku - 2] == 0xFF & BlokReset[VelikostBloku - 1] == 0xFF)
                            {
                                // Undo removes the last progress text, so the line ends with one
                                // result.
                                richTextBoxConsole.Undo();
                                richTextBoxConsole.AppendText("nenalezena hodnota reset vektoru\n");
                            }
                            else
                            {
                                ZapisBloku(0xFFC0, VelikostBloku, BlokReset, true);
                                richTextBoxConsole.Undo();
                                richTextBoxConsole.AppendText("ok\n");
                            }
                        }
                        catch (ArgumentNullException) { }
                        catch
                        {
                            richTextBoxConsole.Undo();
                            richTextBoxConsole.AppendText("Chyba pri zpracovani hex dat\n");
                        }
                        // Wait before identifying so the device can restart after the last write.
                        Thread.Sleep(1000);
                        //Identifikace FW po nahrani
                        richTextBoxConsole.AppendText("Identifikace po: ");
                        richTextBoxConsole.Refresh();
                        tester.IdentifikaceFirmware(out Loader, out FWVersion);
                        if (tester.Status < 0)
                            richTextBoxConsole.AppendText("\nNahrani firmware: chyba\n");
                        else
                            if (!Loader)
                            richTextBoxConsole.AppendText("firmware v." + FWVersion + "\nNahrani firmware: ok\n");
                        else
                            richTextBoxConsole.AppendText("loader   v. " + FWVersion + "\nNahrani firmware: chyba\n");
                    }
                }
            }
        }
        /// <summary>
        /// Logs the block address while writing. A failed status throws and stops the upload,
        /// except for the last block (Posledni), which is only logged.
        /// </summary>
        private int ZapisBloku(uint Adr, byte Pocet, byte[] Data, bool Posledni)
        {
            tester.ZapisBloku(Adr, Pocet, Data);
            if (tester.Status >= 0 | Posledni)
            {
                richTextBoxConsole.Undo();
                richTextBoxConsole.AppendText("0x" + Adr.ToString("X") + "\n");
            }
            else
            {
                richTextBoxConsole.Undo();
                richTextBoxConsole.AppendText("Chyba při nahrávání firmware\n");
                throw new ArgumentNullException();
            }
            return tester.Status;
        }
        private string DalsiPolozka(ref string S)
        {
            string Polozka = "";
            //dokud aktualni znak neni HEX cislice mazu ho
            while (S.Length > 0)
                if (!Char.IsLetterOrDigit(S, 0) & S[0] != '@') S = S.Remove(0, 1);
                else break;
            //dokud aktualni znak je HEX cislice pridavam ho do vystupu
            while (S.Length > 0)
                if (Char.IsLetterOrDigit(S, 0) | S[0] == '@')
                {
                    Polozka += S[0].ToString();
                    S = S.Remove(0, 1);
                }
                else break;
            return Polozka;
        }
        #endregion
        #region Overrides Form and other
        private void ButtonZavrit_Click(object sender, EventArgs e)
        {
            Close();
        }
        private void FormNahratFirmware_Shown(object sender, EventArgs e)
        {
            buttonZavrit.Enabled = false;
            NahratFirmware();
            buttonZavrit.Enabled = true;
        }
        #endregion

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
            this.richTextBoxConsole = new System.Windows.Forms.RichTextBox();
            this.buttonZavrit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // richTextBoxConsole
            // 
            this.richTextBoxConsole.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBoxConsole.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBoxConsole.Location = new System.Drawing.Point(9, 10);
            this.richTextBoxConsole.Margin = new System.Windows.Forms.Padding(2);
            this.richTextBoxConsole.Name = "richTextBoxConsole";
            this.richTextBoxConsole.Size = new System.Drawing.Size(363, 215);
            this.richTextBoxConsole.TabIndex = 1;
            this.richTextBoxConsole.Text = "";
            // 
            // buttonZavrit
            // 
            this.buttonZavrit.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonZavrit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonZavrit.Location = new System.Drawing.Point(296, 238);
            this.buttonZavrit.Margin = new System.Windows.Forms.Padding(2);
            this.buttonZavrit.Name = "buttonZavrit";
            this.buttonZavrit.Size = new System.Drawing.Size(76, 26);
            this.buttonZavrit.TabIndex = 0;
            this.buttonZavrit.Text = "&Zavřít";
            this.buttonZavrit.UseVisualStyleBackColor = true;
            this.buttonZavrit.Click += new System.EventHandler(this.ButtonZavrit_Click);
            // 
            // FormNahratFirmware
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(381, 274);
            this.ControlBox = false;
            this.Controls.Add(this.buttonZavrit);
            this.Controls.Add(this.richTextBoxConsole);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormNahratFirmware";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Nahrát firmware";
            this.Shown += new System.EventHandler(this.FormNahratFirmware_Shown);
            this.ResumeLayout(false);

        }
    }
}
