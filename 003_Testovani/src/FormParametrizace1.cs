/*
 * Shows a dialog for entering and checking production serial numbers for a device, its CPU board,
 * its input board and up to eight sensors. The constructor fills the boxes from the TreeStructure
 * and enables only those that apply. VyplnAnalog builds AnalogProInicializaci, whose index i lines
 * up with boxy[i + 3]. As Return is pressed, textVC_KeyDown moves focus through the enabled boxes
 * and closes the dialog with OK after the last one. A caller can then run KontrolyVC to check the
 * entered numbers against a text file next to the executable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static Telves.Comms.Core.DataFabric.PARAM;
using Telves.Comms.Core.Enums;

namespace Testovani
{
    public partial class FormParametrizace1 : Form
    {
        /// <summary>
        /// Label/box pairs in screen order. Both DalsiTextBox's focus order and the constructor's i
        /// + 3 mapping to AnalogProInicializaci rely on this order.
        /// </summary>
        VyrobneBoxy[] boxy;

        public FormParametrizace1(TreeStructure param, string zakazka, string VyrC)
        {
            InitializeComponent();

            // Indices 0–2 hold the device, CPU board and input board. Indices 3–10 are the two
            // PT1000 boxes and six digital sensor boxes.
            boxy = new VyrobneBoxy[] 
            {
                new VyrobneBoxy(label2, textPristroj),
                new VyrobneBoxy(label3, textBoxCPU),
                new VyrobneBoxy(label4, textVstupniDeska),
                new VyrobneBoxy(label5, textPT1000),
                new VyrobneBoxy(label6, textPT1000_2),
                new VyrobneBoxy(label7, textDigitalniCidlo1),
                new VyrobneBoxy(label8, textDigitalniCidlo2),
                new VyrobneBoxy(label9, textDigitalniCidlo3),
                new VyrobneBoxy(label10, textDigitalniCidlo4),
                new VyrobneBoxy(label11, textDigitalniCidlo5),
                new VyrobneBoxy(label12, textDigitalniCidlo6),
            };



            Zakazka = zakazka;
            // An empty or blank string gives 0; text that is not a UInt32 throws before the form
            // is shown.
            VyrobniCislo = GetUInt32Safe(VyrC);
            // The setter writes the number as text, so the Enabled test below reads it back by
            // parsing that text.
            VyrobniCisloCPU = param.ConstParam.VyrobniCisloDesky;
            VyrC_VstupniDeska = 1000000000;


            // The CPU box can be edited only when the parameters carry no board number (0).
            textBoxCPU.Enabled = VyrobniCisloCPU == 0;
            // The input board box can be edited only for ELCOR3-capable parameters, and not for
            // the two excluded device types.
            textVstupniDeska.Enabled = param.ConstParam.Umi_ELCOR3 &&
              param.SystemData.Typ != TYP.PRISTROJ_PPZ_121C &&
              param.SystemData.Typ != TYP.PRISTROJ_PVZ_221;

            // This must run before the loop below, which reads AnalogProInicializaci.
            VyplnAnalog(param);


            // The i + 3 < boxy.Length bound shows at most 8 entries. With 10 entries in the list,
            // entries 8 and 9 get no box.
            for (int i = 0; i < AnalogProInicializaci.Count && i + 3 < boxy.Length; i++)
            {
                boxy[i + 3].label.Text = AnalogProInicializaci[i].Nazev;
                // KontrolyVC reads the Tag back to decide which file list a box is checked
                // against.
                boxy[i + 3].box.Tag = AnalogProInicializaci[i];
                // A box stays disabled when its entry has a null or empty Nazev.
                boxy[i + 3].box.Enabled = !string.IsNullOrEmpty(AnalogProInicializaci[i].Nazev);

                switch (i)
                {
                    case 0: VyrC_PT1000 = AnalogProInicializaci[i].VyrobniCislo; break;
                    case 1: VyrC_PT1000_HW = AnalogProInicializaci[i].VyrobniCislo; break;
                    case 2: VyrC_DigitalniCidlo1 = AnalogProInicializaci[i].VyrobniCislo; break;
                    case 3: VyrC_DigitalniCidlo2 = AnalogProInicializaci[i].VyrobniCislo; break;
                    case 4: VyrC_DigitalniCidlo3 = AnalogProInicializaci[i].VyrobniCislo; break;
                    case 5: VyrC_DigitalniCidlo4 = AnalogProInicializaci[i].VyrobniCislo; break;
                    case 6: VyrC_DigitalniCidlo5 = AnalogProInicializaci[i].VyrobniCislo; break;
                    case 7: VyrC_DigitalniCidlo6 = AnalogProInicializaci[i].VyrobniCislo; break;
                }
            }
        }

        private void FormParametrizace1_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        /// <summary>
        /// Reads comma-separated lists from VyrobniCislaInfo.txt. It checks that characters 2–4 of
        /// each relevant serial number appear in the list, and throws on the first mismatch. For
        /// text "ABCDEFGHIJ", Substring(2, 3) is "CDE". Text shorter than 5 characters makes
        /// Substring throw ArgumentOutOfRangeException.
        /// </summary>
        public void KontrolyVC()
        {
            var reader = new IniReader(AppDomain.CurrentDomain.BaseDirectory + "VyrobniCislaInfo.txt");
            List<string> seznam;

            if (textVstupniDeska.Enabled)
            {
                // Split(',') does not trim, so "a, b" yields " b". That item only matches a
                // substring that starts with a space.
                seznam = new List<string>(reader.GetValue("VyrobniCisla", "VstupniDesky").Split(','));
                if (!seznam.Any(t => t == textVstupniDeska.Text.Substring(2, 3)))
                    throw new Exception("Vyrobni cislo vstupni desky nesouhlasi s VyrobniCislaInfo.txt");
            }
            for (int i = 0; i < boxy.Length; i++)
            {
                // The two PT1000 slots are not checked against the file.
                if (boxy[i].box == textPT1000 || boxy[i].box == textPT1000_2)
                    continue;

                // Boxes without a Tag, such as the first three, are skipped.
                if (boxy[i].box.Tag == null)
                    continue;

                if (!boxy[i].box.Enabled)
                    continue;

                ANALOG_PRO_INICIALIZACI analog = (ANALOG_PRO_INICIALIZACI)boxy[i].box.Tag;
                // The TypCidla value picks the list key. Values other than 0–3 are not checked.
                switch (analog.TypCidla)
                {
                    case 0:
                        seznam = new List<string>(reader.GetValue("VyrobniCisla", "VstupniDesky").Split(','));
                        if (!seznam.Any(t => t == textVstupniDeska.Text.Substring(2, 3)))
                            throw new Exception("Vyrobni cislo vstupni desky nesouhlasi s VyrobniCislaInfo.txt");
                        break;

                    case 1:
                        seznam = new List<string>(reader.GetValue("VyrobniCisla", "CidlaTlaku").Split(','));
                        if (!seznam.Any(t => t == boxy[i].box.Text.Substring(2, 3)))
                            throw new Exception("Vyrobni cislo tlaku nesouhlasi s VyrobniCislaInfo.txt");
                        break;

                    case 2:
                        seznam = new List<string>(reader.GetValue("VyrobniCisla", "CidlaTeploty").Split(','));
                        if (!seznam.Any(t => t == boxy[i].box.Text.Substring(2, 3)))
                            throw new Exception("Vyrobni cislo teploty nesouhlasi s VyrobniCislaInfo.txt");
                        break;

                    case 3:
                        seznam = new List<string>(reader.GetValue("VyrobniCisla", "CidlaKombinovana").Split(','));
                        if (!seznam.Any(t => t == boxy[i].box.Text.Substring(2, 3)))
                            throw new Exception("Vyrobni cislo kombinovaneho cidla nesouhlasi s VyrobniCislaInfo.txt");
                        break;

                }
            }

        }

        /// <summary>
        /// Entries 0 and 1 are reserved slots for the two PT1000 boxes. Entries 2 onward are
        /// pressure/temperature devices that have child nodes, sorted by port and then by address.
        /// This method also sets JazykPristroje on the passed parameters to 0.
        /// </summary>
        private void VyplnAnalog(TreeStructure param)
        {
            AnalogProInicializaci = new List<ANALOG_PRO_INICIALIZACI>();
            param.SystemData.JazykPristroje = 0;
            foreach (TLAKELGASDATA zarozeni in param.ListOfZarizeni(t => t.Typ.In(TYP.ZARIZENI_AJ_A4_A20, TYP.ZARIZENI_TLAKELGAS)))
            {
                if ((zarozeni).OwnerTreeNodeStructure.Nodes.Count > 0)
                {
                    ANALOG_PRO_INICIALIZACI analog = new ANALOG_PRO_INICIALIZACI();
                    analog.JeCidlo = true;
                    analog.AdresaZarizeni = zarozeni.Adresa;
                    analog.PortZarizeni = zarozeni.Bit_PORT;
                    analog.Nazev = zarozeni.Nazev;
                    analog.VyrobniCislo = zarozeni.VyrobniCislo;
                    // ZARIZENI_AJ_A4_A20 becomes type 2, which is checked against the temperature
                    // list; the other matched type becomes 1, which is checked against the
                    // pressure list.
                    analog.TypCidla = zarozeni.Typ == TYP.ZARIZENI_AJ_A4_A20 ? 2 : 1;
                    analog.Objekt = zarozeni;
                    AnalogProInicializaci.Add(analog);
                }
            }
            AnalogProInicializaci = AnalogProInicializaci.OrderBy(z => z.PortZarizeni).ThenBy(z => z.AdresaZarizeni).ToList();
            // The two inserts shift the sorted devices to index 2 and up, so they line up with the
            // digital sensor boxes.
            AnalogProInicializaci.Insert(0, new ANALOG_PRO_INICIALIZACI());
            AnalogProInicializaci.Insert(1, new ANALOG_PRO_INICIALIZACI());


            // Fills slot 0 from any matching measurement device that has computed object number 1.
            // If several match, the last one found wins.
            foreach (ZARIZENIDATA zarozeni in param.ListOfZarizeni(t => t.Typ.In(TYP.MERENI_UMD_1, TYP.MERENI_VYSOKE_CISTOTY, TYP.MERENI_VYSOKE_CISTOTY_2)))
            {
                ANALOGDATA analog4 = (ANALOGDATA)(zarozeni).OwnerTreeNodeStructure.FindObjectCislo(TYP.POCITANE, 1);
                if (analog4 != null)
                {
                    AnalogProInicializaci[0].JeCidlo = true;
                    AnalogProInicializaci[0].AdresaZarizeni = zarozeni.Adresa;
                    AnalogProInicializaci[0].Nazev = zarozeni.Nazev;
                    AnalogProInicializaci[0].VyrobniCislo = 0;
                    AnalogProInicializaci[0].Objekt = analog4;
                }
            }
            // Fills slot 1 in the same way from molecular conductivity measurement devices.
            foreach (ZARIZENIDATA zarozeni in param.ListOfZarizeni(t => t.Typ.In(TYP.MERENI_MOLEKULARNI_VODIVOST)))
            {
                ANALOGDATA analog5 = (ANALOGDATA)zarozeni.OwnerTreeNodeStructure.FindObjectCislo(TYP.POCITANE, 1);
                if (analog5 != null)
                {
                    AnalogProInicializaci[1].JeCidlo = true;
                    AnalogProInicializaci[1].AdresaZarizeni = zarozeni.Adresa;
                    AnalogProInicializaci[1].Nazev = zarozeni.Nazev;
                    AnalogProInicializaci[1].VyrobniCislo = 0;
                    AnalogProInicializaci[1].Objekt = analog5;
                }
            }

        }



        public bool IsAnyBoxEnabled()
        {
            return boxy.Any(t => t.box.Enabled);
        }

        /// <summary>
        /// Returns the first enabled box after vc in boxy order. It returns null if vc is the last
        /// box, is not in boxy, or is followed only by disabled boxes. For example, from textBoxCPU
        /// with the input board disabled and textPT1000 enabled, it returns textPT1000.
        /// </summary>
        private TextBox DalsiTextBox(TextBox vc)
        {
            for (int i = 0; i < boxy.Length - 1; i++)
            {
                if (boxy[i].box == vc)
                {
                    for (int j = i + 1; j < boxy.Length; j++)
                    {
                        if (boxy[j].box.Enabled)
                            return boxy[j].box;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Whitespace-only text gives 0. Unparsable text, or values outside 0–4294967295, throw
        /// Exception. A null string fails in Trim, is swallowed by the catch, and ends in the same
        /// Exception.
        /// </summary>
        private UInt32 GetUInt32Safe(string cislo)
        {
            try
            {
                UInt32 hodnota = 0;
                if (cislo.Trim() == "") return 0;
                
                if (UInt32.TryParse(cislo.Trim(), out hodnota))
                    return hodnota;
            }
            catch
            {
            }
            throw new Exception(cislo + "nieje cislo");

        }

        /// <summary>
        /// Each getter parses the box text on every read, so it can throw if the text is not a
        /// UInt32.
        /// </summary>
        public string Zakazka { get { return inputZakazka.Text; } set { inputZakazka.Text = value; } }
        public UInt32 VyrobniCislo { get { return GetUInt32Safe(textPristroj.Text); } set { textPristroj.Text = value.ToString(); } }
        public UInt32 VyrobniCisloCPU { get { return GetUInt32Safe(textBoxCPU.Text); } set { textBoxCPU.Text = value.ToString(); } }

        public UInt32 VyrC_VstupniDeska { get { return GetUInt32Safe(textVstupniDeska.Text); } set { textVstupniDeska.Text = value.ToString(); } }
        
        public UInt32 VyrC_PT1000 { get { return GetUInt32Safe(textPT1000.Text); } set { textPT1000.Text = value.ToString(); } }
        public UInt32 VyrC_PT1000_HW { get { return GetUInt32Safe(textPT1000_2.Text); } set { textPT1000_2.Text = value.ToString(); } }

        public UInt32 VyrC_DigitalniCidlo1 { get { return GetUInt32Safe(textDigitalniCidlo1.Text); } set { textDigitalniCidlo1.Text = value.ToString(); } }
        public UInt32 VyrC_DigitalniCidlo2 { get { return GetUInt32Safe(textDigitalniCidlo2.Text); } set { textDigitalniCidlo2.Text = value.ToString(); } }
        public UInt32 VyrC_DigitalniCidlo3 { get { return GetUInt32Safe(textDigitalniCidlo3.Text); } set { textDigitalniCidlo3.Text = value.ToString(); } }
        public UInt32 VyrC_DigitalniCidlo4 { get { return GetUInt32Safe(textDigitalniCidlo4.Text); } set { textDigitalniCidlo4.Text = value.ToString(); } }
        public UInt32 VyrC_DigitalniCidlo5 { get { return GetUInt32Safe(textDigitalniCidlo5.Text); } set { textDigitalniCidlo5.Text = value.ToString(); } }
        public UInt32 VyrC_DigitalniCidlo6 { get { return GetUInt32Safe(textDigitalniCidlo6.Text); } set { textDigitalniCidlo6.Text = value.ToString(); } }


        /// <summary>
        /// Replaced by VyplnAnalog. Indices 0–1 match the PT1000 boxes and 2–7 match the digital
        /// sensor boxes.
        /// </summary>
        public List<ANALOG_PRO_INICIALIZACI> AnalogProInicializaci = new List<ANALOG_PRO_INICIALIZACI>();


        /// <summary>
        /// Runs on any key, not only Return. It closes with OK when the input board box is
        /// disabled, and otherwise moves focus on.
        /// </summary>
        private void textPristroj_KeyDown(object sender, KeyEventArgs e)
        {
            if (!textVstupniDeska.Enabled)
                DialogResult = DialogResult.OK;
            else
                DalsiTextBox(sender as TextBox).Focus();
        }

        /// <summary>
        /// Shared KeyDown handler for the serial number boxes. It stores the box value and, on
        /// Return, advances focus or closes the dialog.
        /// </summary>
        private void textVC_KeyDown(object sender, KeyEventArgs e)
        {
            UInt32 cislo;
            // On Return, a valid number is written back through the setter, which normalizes the
            // text. For example, " 0042 " becomes "42". Invalid text is left as it is.
            if (sender == textPristroj && e.KeyCode == Keys.Return && UInt32.TryParse(textPristroj.Text.Trim(), out cislo)) VyrobniCislo = cislo;
            if (sender == textBoxCPU && e.KeyCode == Keys.Return && UInt32.TryParse(textBoxCPU.Text.Trim(), out cislo)) VyrobniCisloCPU = cislo;
            if (sender == textVstupniDeska && e.KeyCode == Keys.Return && UInt32.TryParse(textVstupniDeska.Text.Trim(), out cislo)) VyrC_VstupniDeska = cislo;

            // Sensor boxes store their value on every key, not only Return. KeyDown is raised
            // before the typed character reaches Text, so the stored number reflects the text as
            // it was before this key. A non-numeric text throws here.
            if (sender == textPT1000) AnalogProInicializaci[0].VyrobniCislo = GetUInt32Safe(textPT1000.Text);
            if (sender == textPT1000_2) AnalogProInicializaci[1].VyrobniCislo = GetUInt32Safe(textPT1000_2.Text);

            if (sender == textDigitalniCidlo1) AnalogProInicializaci[2].VyrobniCislo = GetUInt32Safe(textDigitalniCidlo1.Text);
            if (sender == textDigitalniCidlo2) AnalogProInicializaci[3].VyrobniCislo = GetUInt32Safe(textDigitalniCidlo2.Text);
            if (sender == textDigitalniCidlo3) AnalogProInicializaci[4].VyrobniCislo = GetUInt32Safe(textDigitalniCidlo3.Text);
            if (sender == textDigitalniCidlo4) AnalogProInicializaci[5].VyrobniCislo = GetUInt32Safe(textDigitalniCidlo4.Text);
            if (sender == textDigitalniCidlo5) AnalogProInicializaci[6].VyrobniCislo = GetUInt32Safe(textDigitalniCidlo5.Text);
            if (sender == textDigitalniCidlo6) AnalogProInicializaci[7].VyrobniCislo = GetUInt32Safe(textDigitalniCidlo6.Text);


            // Setting DialogResult on a modal form closes it. That happens when no enabled box
            // follows the sender.
            if (e.KeyCode == Keys.Return)
            {
                TextBox next = DalsiTextBox(sender as TextBox);
                if (next == null)
                    DialogResult = DialogResult.OK;
                else
                {
                    if (!next.Enabled)
                        DialogResult = DialogResult.OK;
                    next.Focus();
                }
            }
        }

        /// <summary>
        /// Pairs a box with the label that names it, so the constructor can relabel sensor rows.
        /// ToString gives a readable line for each pair.
        /// </summary>
        private class VyrobneBoxy
        {

            public Label label;
            public TextBox box;

            public override string ToString()
            {
                return label.Text + ", " + box.Name + "= " + box.Text + (box?.Enabled == false ? ", read only" : "");
            }
            public VyrobneBoxy(Label _label, TextBox _box)
            {
                label = _label;
                box = _box;
            }


        }

    }
}
