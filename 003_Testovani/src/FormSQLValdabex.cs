/*
 * Shows one device's production record in a fixed grid of labels: the header, the settings and
 * battery panel, and the CPU, MSP and four P/T columns are all filled from the device's nastaveni
 * dictionary. The constructor fills the form from a freshly made AHODevice. Pressing Enter in the
 * serial-number box calls ShowSQL, which parses the number, loads matching records through
 * SQLAHOConnector, takes the newest by Datum, parses its content and fills the labels again.
 * ViewOnly turns the form into a display with only the OK button active.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using Telves.Comms.Core.DataFabric;
using Telves.Comms.Core.Drivers.PelmelioII;

using Ciselniky;
using Testovani.Properties;

namespace Testovani
{
    public partial class FormSQLValdabex : Form
    {
        private static PelmelioIIDriver driver = null;
        private static ContentDT souborDT = null;
        private static structReadData rd = new structReadData();

        public FormSQLValdabex()
        {
            InitializeComponent();

            // Replaces the designer's sample texts with whatever a freshly constructed device
            // provides, so the form does not open showing placeholder values.
            InitializeTextBox(new AHODevice());
        }

        /// <summary>
        /// naplneni textboxu daty
        /// </summary>
        public void InitializeTextBox(AHODevice device)
        {
            Dictionary<string, object> nastaveni = device.nastaveni;

            // When treeStructure or constParam is null, that part becomes null, and string
            // concatenation treats null as empty; with both null the label reads " var.".
            textPristroj.Text = device.treeStructure?.SystemData.Nazev + " var." + device.constParam?.VariantaPristroje;

            textVYR_C.Text = str(nastaveni, "VYR_C");
            textIdentif.Text = str(nastaveni, "IdentCislo");
            textZakazka.Text = str(nastaveni, "Zakazka");
            textCas.Text = device.Datum.ToString();

            textPvzt.Text = str(nastaveni, "P_vzt");
            textTvzt.Text = str(nastaveni, "T_vzt");
            textOEM.Text = str(nastaveni, "OEM");
            textDisplay.Text = str(nastaveni, "Displ");
            textSchvaleni.Text = str(nastaveni, "Schv");
            textJazyk.Text = str(nastaveni, "Jazyk");

            textBaterieVYR_C.Text = str(nastaveni, "VC_Bat");
            textBaterieKapacita.Text = str(nastaveni, "Kap_Bat");
            // The six battery labels are cleared first because the loop below uses an empty EVC
            // type label to recognise the first battery module.
            textBaterieTypEVC.Text = "";
            textBaterieModEVC.Text = "";
            textBaterieTypModem.Text = "";
            textBaterieModModem.Text = "";
            textBaterieTyp3.Text = "";
            textBaterieMod3.Text = "";
            // The ?? false skips the whole block when contentDT is null or has no SpotrebicInfo
            // group.
            if (device.contentDT?.IsGroup(PacketGroup.SpotrebicInfo) ?? false)
            {
                List<PARAM.T_Module_Info> spotrebice = new PARAM.MODULYINFO(device.contentDT.Get(PacketGroup.SpotrebicInfo)).Moduly;
                foreach (PARAM.T_Module_Info si in spotrebice)
                {
                    // A module counts as a battery when its name contains one of these four
                    // substrings. The first match fills the EVC pair, and every later match
                    // overwrites the Modem pair. For example, with modules "Battery A", "Batt B"
                    // and "D-Cell C", EVC shows A and Modem ends with C, while Typ3/Mod3 stay
                    // empty.
                    if (si.modul.moduleName.Contains("Battery ") || si.modul.moduleName.Contains("Batt ") || si.modul.moduleName.Contains("A-Cell ") || si.modul.moduleName.Contains("D-Cell "))
                    {
                        if (string.IsNullOrEmpty(textBaterieTypEVC.Text))
                        {
                            textBaterieTypEVC.Text = si.modul.moduleName;
                            textBaterieModEVC.Text = si.modul.customersMod;
                        }
                        else
                        {
                            textBaterieTypModem.Text = si.modul.moduleName;
                            textBaterieModModem.Text = si.modul.customersMod;
                        }
                    }
                }
            }

            textCPU_VYR_C.Text = str(nastaveni, "VC_Pr");
            textCPU_FW.Text = str(nastaveni, "FW_Pr");
            textCPU_CRC.Text = str(nastaveni, "CRC_Pr");
            textCPU_HW.Text = str(nastaveni, "HW_Pr");
            textCPU_Typ.Text = str(nastaveni, "");
            textCPU_Rozsah.Text = str(nastaveni, "");
            textCPU_Digit.Text = str(nastaveni, "");
            textCPU_Offset.Text = str(nastaveni, "");
            textCPU_Mereni.Text = str(nastaveni, "");
            richTextCPU_Status.Text = str(nastaveni, "Status_Pr");
            // Called after the text is assigned because the colour is chosen from the box's
            // current text.
            BackColorOK(richTextCPU_Status);

            textMSP_VYR_C.Text = str(nastaveni, "VC_Vs");
            textMSP_FW.Text = str(nastaveni, "FW_Vs");
            textMSP_CRC.Text = str(nastaveni, "CRC_Vs");
            textMSP_HW.Text = str(nastaveni, "HW_Vs");
            textMSP_Typ.Text = str(nastaveni, "");
            textMSP_Rozsah.Text = str(nastaveni, "");
            textMSP_Digit.Text = str(nastaveni, "");
            textMSP_Offset.Text = str(nastaveni, "");
            textMSP_Mereni.Text = str(nastaveni, "");
            richTextMSP_Status.Text = str(nastaveni, "Status_Vs");
            BackColorOK(richTextMSP_Status);

            textMSP2_VYR_C.Text = str(nastaveni, "VC_Ro");
            textMSP2_FW.Text = str(nastaveni, "FW_Ro");
            textMSP2_CRC.Text = str(nastaveni, "CRC_Ro");
            textMSP2_HW.Text = str(nastaveni, "HW_Ro");
            textMSP2_Typ.Text = str(nastaveni, "");
            textMSP2_Rozsah.Text = str(nastaveni, "");
            textMSP2_Digit.Text = str(nastaveni, "");
            textMSP2_Offset.Text = str(nastaveni, "");
            textMSP2_Mereni.Text = str(nastaveni, "");
            richTextRo_Status.Text = str(nastaveni, "Status_Ro");
            BackColorOK(richTextRo_Status);

            textA1_VYR_C.Text = str(nastaveni, "VC_P1");
            textA1_FW.Text = str(nastaveni, "FW_P1");
            textA1_CRC.Text = str(nastaveni, "");
            textA1_HW.Text = str(nastaveni, "HW_P1");
            textA1_Typ.Text = str(nastaveni, "Typ_P1");
            textA1_Rozsah.Text = str(nastaveni, "Rozsah_P1");
            textA1_Digit.Text = str(nastaveni, "Digit_P1");
            textA1_Offset.Text = str(nastaveni, "Offset_P1");
            textA1_Mereni.Text = str(nastaveni, "Mereni_P1");
            // The four P/T columns show status in plain labels, so no colouring is applied to
            // them.
            textA1_Status.Text = str(nastaveni, "Status_P1");

            textA2_VYR_C.Text = str(nastaveni, "VC_T1");
            textA2_FW.Text = str(nastaveni, "FW_T1");
            textA2_CRC.Text = str(nastaveni, "");
            textA2_HW.Text = str(nastaveni, "HW_T1");
            textA2_Typ.Text = str(nastaveni, "Typ_T1");
            textA2_Rozsah.Text = str(nastaveni, "Rozsah_T1");
            textA2_Digit.Text = str(nastaveni, "Digit_T1");
            textA2_Offset.Text = str(nastaveni, "Offset_T1");
            textA2_Mereni.Text = str(nastaveni, "Mereni_T1");
            textA2_Status.Text = str(nastaveni, "Status_T1");

            textA3_VYR_C.Text = str(nastaveni, "VC_P2");
            textA3_FW.Text = str(nastaveni, "FW_P2");
            textA3_CRC.Text = str(nastaveni, "");
            textA3_HW.Text = str(nastaveni, "HW_P2");
            textA3_Typ.Text = str(nastaveni, "Typ_P2");
            textA3_Rozsah.Text = str(nastaveni, "Rozsah_P2");
            textA3_Digit.Text = str(nastaveni, "Digit_P2");
            textA3_Offset.Text = str(nastaveni, "Offset_P2");
            textA3_Mereni.Text = str(nastaveni, "Mereni_P2");
            textA3_Status.Text = str(nastaveni, "Status_P2");

            textA4_VYR_C.Text = str(nastaveni, "VC_T2");
            textA4_FW.Text = str(nastaveni, "FW_T2");
            textA4_CRC.Text = str(nastaveni, "");
            textA4_HW.Text = str(nastaveni, "HW_T2");
            textA4_Typ.Text = str(nastaveni, "Typ_T2");
            textA4_Rozsah.Text = str(nastaveni, "Rozsah_T2");
            textA4_Digit.Text = str(nastaveni, "Digit_T2");
            textA4_Offset.Text = str(nastaveni, "Offset_T2");
            textA4_Mereni.Text = str(nastaveni, "Mereni_T2");
            textA4_Status.Text = str(nastaveni, "Status_T2");
        }

        /// <summary>
        /// Returns "" for a missing key and null for a key stored with a null value; otherwise it
        /// returns the value's ToString(). A null dictionary throws on ContainsKey.
        /// </summary>
        private string str(Dictionary<string, object> nastaveni, string key)
        {
            if (!nastaveni.ContainsKey(key)) return "";
            else return nastaveni[key]?.ToString();
        }

        private void BackColorOK(RichTextBox richText)
        {
            // Only an empty text or exactly "OK" keeps the neutral background. The comparison is
            // case-sensitive, so "ok" or "W32 uziv warning" turns the box salmon.
            if (richText.Text == "" || richText.Text == "OK") richText.BackColor = SystemColors.Control;
            else richText.BackColor = Color.Salmon;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // The designer also sets DialogResult.OK on this button, so a form opened with
            // ShowDialog returns OK.
            Close();
        }

        private void textVYR_C_KeyUp(object sender, KeyEventArgs e)
        {
            // Only the Return key starts a lookup; any other key release in the box does nothing.
            if (e.KeyCode == Keys.Return)
            {
                ShowSQL(textVYR_C.Text);
            }
        }

        public void ViewOnly()
        {
            // Enter now presses OK. Because the serial box is disabled, it cannot raise KeyUp, so
            // no new lookup can start.
            AcceptButton = buttonOK;
            textVYR_C.Enabled = false;
        }

        public void ShowSQL(string VYR_C)
        {
            uint cislo;
            // The input is trimmed before parsing, so " 2023000172 " is accepted. Text that is
            // empty, negative, non-numeric or above 4294967295 fails and shows the same "no
            // record" message as an unsuccessful lookup.
            if (!uint.TryParse(VYR_C?.Trim(), out cislo))
            {
                MessageBox.Show("SQL Valdabex neobsahuje záznam v.č. " + VYR_C, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            SQLAHOConnector connector = new SQLAHOConnector(0, "");
            // Loads every record found for the serial number into connector.Devices; an empty list
            // means the number is unknown.
            connector.ParseNastaveni(cislo, "");
            if (connector.Devices.Count == 0)
            {
                MessageBox.Show("SQL Valdabex neobsahuje záznam v.č. " + VYR_C, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                // When several records share the serial number, the one with the latest Datum is
                // shown. OrderBy is stable, so among equal dates the last one in Devices order
                // wins.
                AHODevice device = connector.Devices.OrderBy(d => d.Datum).Last();
                // The content is parsed before the labels are filled, because InitializeTextBox
                // reads device.contentDT for the battery rows.
                device.ParseContent(selective:true);
                InitializeTextBox(device);
            }
        }
    }
}
