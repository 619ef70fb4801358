/*
 * Runs a fixed production test sequence on a device and records the results, using the tester
 * object for power, multiplexing and measurements and a Modbus link for reading and writing the
 * device. Clicking Start builds a new ModbusDevice, runs the Test* methods in a fixed order,
 * returns the tester outputs to an idle state, and adds an overall result row. Each test adds one
 * grid row with PridejRadekTestu and then fills it with the DoplnRadekTestu* helpers. The helpers
 * always write to the last row, so a test must add its row before filling it. Measured values are
 * also gathered in a VysledekCSV and appended, together with a text report, to files in the
 * working directory.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Globalization;
using ModbusPPZ;

namespace Tester
{
    public partial class FormFlashTest : Form
    {
        /// <summary>
        /// Holds one run's values for the CSV line. NaN and "nekom" stay in place for any value
        /// whose test failed or did not run, because each test sets its field only on success.
        /// </summary>
        public class VysledekCSV
        {
            public DateTime CasTestu = DateTime.MinValue;
            public String Parametrizace = "nekom";
            public double KorekceMereniTeploty = double.NaN;
            public uint VyrCislo = 0;
            public String VerzeFirmware = "nekom";
            public double Ikl = double.NaN;
            public double Um4V = double.NaN;
            public double Um6V = double.NaN;
            public double Tepl = double.NaN;
            public double I10mA = double.NaN;
            public double I100mA = double.NaN;
            public double I1000mA = double.NaN;
            public double Jas10mA = double.NaN;
            public double Jas100mA = double.NaN;
            public double Jas1000mA = double.NaN;
            public double Otepleni = double.NaN;
        }
        /// <summary>
        /// Overall pass flag. It is reset to true at each Start and only ever cleared after that,
        /// by a failed row or an exception.
        /// </summary>
        bool CelkovyVysledek = true;
        /// <summary>
        /// Tester hardware wrapper passed in by the caller. It is used for supply voltage,
        /// multiplexer routing and measurements.
        /// </summary>
        TesterPPZ148 tester;
        /// <summary>
        /// Created anew for each Start run. Several tests call Init and Close on it again
        /// themselves.
        /// </summary>
        ModbusDevice modbusDevice;
        VysledekCSV vysledekCSV;
    
        public FormFlashTest(TesterPPZ148 tst)
        {
            // The grid columns are added here in code rather than in the designer. Their header
            // texts carry trailing spaces because the designer sets AutoSizeColumnsMode to
            // ColumnHeader, so the padding sets the column widths.
            InitializeComponent();
            tester = tst;

            dataGridViewVysledek.Rows.Clear();
            dataGridViewVysledek.Columns.Clear();
            dataGridViewVysledek.Columns.Add("Test", "Test  ");
            dataGridViewVysledek.Columns.Add("PopisTestu", "Popis testu                                                                 ");
            dataGridViewVysledek.Columns.Add("SpravnaHodnota", "Správná hodnota      ");
            dataGridViewVysledek.Columns.Add("SkutecnaHodnota", "Skutečná hodnota      ");
            dataGridViewVysledek.Columns.Add("Vysledek", "Výsledek");
        }

        private void FormFlashTest_Shown(object sender, EventArgs e)
        {
            // Focuses the serial number box and selects its text, so typed digits replace the old
            // value.
            numericUpDownVyrCislo.Focus();
            numericUpDownVyrCislo.Select(0, 10);
        }

        /// <summary>
        /// Waits about Cas milliseconds in 10 ms slices and pumps window messages between them, so
        /// the form keeps repainting. For example, 500 gives 50 slices, 25 gives three slices (30
        /// ms), and zero or a negative value returns at once.
        /// </summary>
        private void Cekat(int Cas)
        {
            while (Cas > 0)
            {
                Thread.Sleep(10);
                Application.DoEvents();
                Cas -= 10;
            }
        }

        /// <summary>
        /// Starts a test row with a placeholder in the actual value column and scrolls it into
        /// view. Refresh repaints the grid right away, since the tests run on the UI thread and
        /// would otherwise block painting until the end.
        /// </summary>
        private void PridejRadekTestu(String Test, String Popis, String SpravnaHod)
        {
            dataGridViewVysledek.Rows.Add();
            int r = dataGridViewVysledek.Rows.Count - 1;
            dataGridViewVysledek.Rows[r].Cells[0].Value = Test;
            dataGridViewVysledek.Rows[r].Cells[1].Value = Popis;
            dataGridViewVysledek.Rows[r].Cells[2].Value = SpravnaHod;
            dataGridViewVysledek.Rows[r].Cells[3].Value = "... probíhá";
            dataGridViewVysledek.FirstDisplayedScrollingRowIndex = r;
            dataGridViewVysledek.Refresh();
        }

        /// <summary>
        /// Fills the actual value of the most recently added row, so it must follow the matching
        /// PridejRadekTestu call.
        /// </summary>
        private void DoplnRadekTestuSkutHodnota(String SkutecnaHod)
        {
            int r = dataGridViewVysledek.Rows.Count - 1;
            dataGridViewVysledek.Rows[r].Cells[3].Value = SkutecnaHod;
            dataGridViewVysledek.Refresh();
        }

        /// <summary>
        /// Writes "ok" or "chyba" into the last row. A false result also clears CelkovyVysledek, so
        /// any failed row fails the whole run.
        /// </summary>
        private void DoplnRadekTestuVysledek(bool Vysledek)
        {
            int r = dataGridViewVysledek.Rows.Count - 1;
            if (Vysledek)
                dataGridViewVysledek.Rows[r].Cells[4].Value = "ok"; 
            else
                dataGridViewVysledek.Rows[r].Cells[4].Value = "chyba";
            dataGridViewVysledek.Refresh();
            if (Vysledek == false) CelkovyVysledek = false;
        }

        /// <summary>
        /// Returns s padded or cut to exactly length characters; for example ("Test", 10) gives
        /// "Test" plus six spaces. This keeps the report columns aligned.
        /// </summary>
        private String TruncateString(String s, int length)
        {
            if (s.Length < length) s = s.PadRight(length);
            if (s.Length > length) s = s.Substring(0, length);
            return s;
        }

        /// <summary>
        /// Builds the text report from every grid row, one fixed-width line per row, under a header
        /// with the current time. The serial number is taken from the actual value cell of the row
        /// labelled "IDN.1", so whatever text that row shows, including an error text, ends up in
        /// the report file name. If no such row exists, the serial stays "Neznamy". Empty cells
        /// give "" because Convert.ToString of a null object returns an empty string.
        /// </summary>
        private void VysledkyTestu(out String VyrCislo, out String Vysledky)
        {
            VyrCislo = "Neznamy";
            String s = "\r\n" + 
                       "Datum a čas testu: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + "\r\n";
            s += TruncateString("Test", 10) + " ";
            s += TruncateString("PopisTestu", 60) + " ";
            s += TruncateString("SpravnaHodnota", 30) + " ";
            s += TruncateString("SkutecnaHodnota", 30) + " ";
            s += TruncateString("Vysledek", 30) + " ";
            s += "\r\n";
            for (int i = 0; i < dataGridViewVysledek.Rows.Count; i++)
            {
                if (System.Convert.ToString(dataGridViewVysledek.Rows[i].Cells[0].Value) == "IDN.1")
                    VyrCislo = System.Convert.ToString(dataGridViewVysledek.Rows[i].Cells[3].Value).Trim();
                s += TruncateString(System.Convert.ToString(dataGridViewVysledek.Rows[i].Cells[0].Value), 10) + " ";
                s += TruncateString(System.Convert.ToString(dataGridViewVysledek.Rows[i].Cells[1].Value), 60) + " ";
                s += TruncateString(System.Convert.ToString(dataGridViewVysledek.Rows[i].Cells[2].Value), 30) + " ";
                s += TruncateString(System.Convert.ToString(dataGridViewVysledek.Rows[i].Cells[3].Value), 30) + " ";
                s += TruncateString(System.Convert.ToString(dataGridViewVysledek.Rows[i].Cells[4].Value), 10);
                s += "\r\n";
            }
            Vysledky = s;
        }

        /// <summary>
        /// Packs each pair of characters into one ushort, the low byte first. For example "AB"
        /// gives 65 + 66*256 = 16961. The integer division drops a trailing odd character.
        /// </summary>
        public void StringToUInt16(String inbuf, out ushort[] Data)
        {
            Data = new ushort[inbuf.Length/2];
            for (int i=0; i<inbuf.Length/2; i++)
            {
                Data[i] = (ushort)(inbuf[i*2] + inbuf[1 + i*2] * 256);
            }
        }

        /// <summary>
        /// Does the reverse of StringToUInt16, writing two characters per word with the low byte
        /// first. For example 0x07D0 becomes the character 0xD0 followed by 0x07.
        /// </summary>
        public void UInt16ToString(ushort[] Data, out String outbuf)
        {
            outbuf = "";
			for (int i = 0; i < Data.Length; i++)
			{
			    outbuf += System.Convert.ToChar(Data[i] % 256).ToString();
			    outbuf += System.Convert.ToChar(Data[i] / 256).ToString();
			}
        }

        /// <summary>
        /// Sends a three-character request and decodes five words from the reply: state,
        /// temperature, Vcc, maximum temperature and minimum Vcc. Returns the SendRec status, -100
        /// or -101. The out values stay NaN on any failure.
        /// </summary>
        private int CistOkamziteHodnoty(out ushort MerStav, 
                                        out double Teplota, out double Vcc, 
                                        out double TeplotaMax, out double VccMin)
        {
            MerStav = 0;
            Teplota = Vcc = TeplotaMax = VccMin = double.NaN;
            string sSend = "";
            sSend += System.Convert.ToChar(110).ToString();
            sSend += System.Convert.ToChar(2).ToString();
            sSend += System.Convert.ToChar(0).ToString();
			String sRec;
			int Stav;

            Stav = modbusDevice.SendRec(sSend, out sRec, 0);
            if (Stav < 0) return Stav;
            // A reply of at least 14 characters, minus the 4 skipped below, leaves 10 characters,
            // which is exactly the five words read here.
            if (sRec.Length < 14) return -100; //Málo dat v odpovědi
            if (sRec[3] < System.Convert.ToChar(10)) return -101; //kód chyby ve slave; musíme počítat s chybou v komunikaci
            sRec = sRec.Substring(4);
            ushort[] Data;
            StringToUInt16(sRec, out Data);
            MerStav = Data[0];
            // Voltages arrive in hundredths; for example 412 becomes 4.12 V.
            Vcc = (Data[2] / 100.0);
            VccMin = (Data[4] / 100.0);
            // Temperatures are signed 16-bit values sent as ushort, so values above 32767 wrap
            // negative; for example 65531 becomes -5.
            if (Data[1] > 32767)
                Teplota = (Data[1] - 65536);
            else
                Teplota = (Data[1]);
            if (Data[3] > 32767)
                TeplotaMax = (Data[3] - 65536);
            else
                TeplotaMax = (Data[3]);
            return Stav;
        }

        /// <summary>
        /// Sends the time and intensity words and returns the first word of the reply as MerStav.
        /// The request is the characters 110, 1, 4, then the four data characters (low byte first),
        /// then 110, 1, 5. The order of the two appends matters, because the 110, 1, 4 prefix is
        /// added last, in front of everything built so far.
        /// </summary>
        private int PoslatNastaveni(ushort Cas, ushort Intenzita, out ushort MerStav)
        {
            MerStav = 0;
            String sData="";
            ushort[] A_sData = new ushort[2];
            A_sData[0] = Cas;
            A_sData[1] = Intenzita;
            UInt16ToString(A_sData, out sData);
            
            String sSend=sData;
            sSend += System.Convert.ToChar(110).ToString();
            sSend += System.Convert.ToChar(1).ToString();
            sSend += System.Convert.ToChar(5).ToString();
            sSend = System.Convert.ToChar(110).ToString() +
                    System.Convert.ToChar(1).ToString() +
                    System.Convert.ToChar(4).ToString() +
                    sSend;
			String sRec;
			int Stav;

            Stav = modbusDevice.SendRec(sSend, out sRec, 0);
            if (Stav < 0) return Stav;
            // Needs at least 6 characters, which after skipping 4 leaves the single MerStav word.
            if (sRec.Length < 6) return -100; //Málo dat v odpovědi
            if (sRec[3] < System.Convert.ToChar(2)) return -101; //kód chyby ve slave; musíme počítat s chybou v komunikaci
            sRec = sRec.Substring(4);
            ushort[] Data;
            StringToUInt16(sRec, out Data);
            MerStav = Data[0];
            return Stav;
        }

        /// <summary>
        /// Writes a 32-bit token as two holding registers, high word first (0x1234, then 0x5678),
        /// and then forces a coil. A negative register write result stops it before the coil step.
        /// The leading zeros in 030 and 018 do not make octal literals in C#; these are decimal 30
        /// and 18.
        /// </summary>
        private int UnlockFS()
        {
            int Rozruseno = 0;
            const UInt32 F_TOKEN = 0x12345678;
            ushort[] A_data = new ushort[2];

            A_data[0] = (ushort)(F_TOKEN / 0x10000);
            A_data[1] = (ushort)(F_TOKEN % 0x10000);
            Rozruseno = modbusDevice.WriteHoldingReg(030, A_data);
            if (Rozruseno < 0) return Rozruseno;

            Rozruseno = modbusDevice.ForceSingleCoil(018, 0xFF00);

            return Rozruseno;
        }

        /// <summary>
        /// Row INI.1 checks that the tester answers. Its identity and firmware are shown. Each
        /// repeated out p only discards parameters that are not needed.
        /// </summary>
        private void TestIdn(bool IdentifikaceEtalonu)
        {
            PridejRadekTestu("INI.1", "Identifikace, komunikace s testerem", "");
            String Ident;
            UInt32 VerzeFirmware;
            double p;
            double[] A_p;
            tester.CtiParametryTesteru(out Ident, out VerzeFirmware, out p, out p, out p, out A_p, out p, out p, out p);
            Ident = Ident.Trim();
            if (tester.Status < 0)
            {
                DoplnRadekTestuSkutHodnota("nekomunikuje");
                DoplnRadekTestuVysledek(false);
                CelkovyVysledek = false;
            }
            else
            {
                DoplnRadekTestuSkutHodnota(Ident + " " + VerzeFirmware.ToString());
                DoplnRadekTestuVysledek(true);
            }

            // Row INI.2 passes when the identity of the needle field contains "ppz168" in any
            // letter case, because it is compared after ToLower.
            if (IdentifikaceEtalonu)
            {
                PridejRadekTestu("INI.2", "Identifikace, komunikace s jehlovym polem", "");
                Ident = tester.PoleIdn();
                if (tester.Status < 0)
                {
                    DoplnRadekTestuSkutHodnota("nekomunikuje");
                    DoplnRadekTestuVysledek(false);
                    CelkovyVysledek = false;
                }
                else
                {
                    DoplnRadekTestuSkutHodnota(Ident);
                    Ident = Ident.ToLower();
                    if(Ident.Contains("ppz168"))
                        DoplnRadekTestuVysledek(true);
                    else
                        DoplnRadekTestuVysledek(false);
                }

            }
        }

        /// <summary>
        /// Powers the device and routes the link, then writes the parameters and the temperature
        /// correction. Each write follows UnlockFS and is confirmed by forcing coil 1. PAR.2 runs
        /// even if PAR.1 failed.
        /// </summary>
        private void TestParametrizace()
        {
            tester.ZNastav(0.0, 5.0);
            tester.MUXNastav(MUX0.C0_RXp, MUX1.C0_RXm, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
            tester.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
            tester.MNastav(MERVST.M_IZ1P,0);
            System.Threading.Thread.Sleep(200);

            PridejRadekTestu("PAR.1", "Parametrizece", "");
            int Rozruseno;
            ushort[] A_WriteParam = new ushort[5];
            // The numeric box range 15001–16999 always fits in a ushort.
            A_WriteParam[0] = (ushort)numericUpDownVyrCislo.Value;
            A_WriteParam[1] = 0;
            A_WriteParam[2] = 70;
            A_WriteParam[3] = 465;
            A_WriteParam[4] = 247;
            Rozruseno = UnlockFS();
            Rozruseno = modbusDevice.WriteHoldingReg(002, A_WriteParam);
            if (Rozruseno < 0)
            {
                DoplnRadekTestuSkutHodnota("Chyba kom.");
                DoplnRadekTestuVysledek(false);
            }
            else
            {
                Rozruseno = modbusDevice.ForceSingleCoil(001, 0xFF00);
                if (Rozruseno < 0)
                {
                    DoplnRadekTestuSkutHodnota("Chyba kom.");
                    DoplnRadekTestuVysledek(false);
                }
                else
                {
                    DoplnRadekTestuSkutHodnota("ok");
                    DoplnRadekTestuVysledek(true);
                    vysledekCSV.Parametrizace = "ok";
                }
            }

            PridejRadekTestu("PAR.2", "Korekce měření teploty", "-5°C až +5°C");
            ushort P_MerStav;
            double A_Tepl, A_Vcc, A_TeplMax, A_VccMin;
            double TeplotaSnimacu = tester.TeplCti();
            Rozruseno = CistOkamziteHodnoty(out P_MerStav, out A_Tepl, out A_Vcc, out A_TeplMax, out A_VccMin);
            if (Rozruseno < 0)
            {
                DoplnRadekTestuSkutHodnota("Chyba kom.");
                DoplnRadekTestuVysledek(false);
            }
            else
            {
                // A difference of more than 5 °C between the device and the tester's sensor is
                // rejected rather than written as a correction.
                if (Math.Abs(A_Tepl - TeplotaSnimacu) > 5.0)
                {
                    DoplnRadekTestuSkutHodnota("Velká diference");
                    DoplnRadekTestuVysledek(false);
                }
                else
                {
                    double KorTepl = (TeplotaSnimacu - A_Tepl);
                    A_WriteParam = new ushort[1];
                    // The correction is scaled by 1.17 and rounded to the nearest integer, with
                    // halves going to even, and negatives are stored as two's complement. For
                    // example, sensor 23.0 and device 25 give -2.0, which becomes -2.34, rounds to
                    // -2 and is stored as 65534.
                    A_WriteParam[0] = (ushort)System.Convert.ToInt16(KorTepl * 1.17);
                    Rozruseno = UnlockFS();
                    Rozruseno = modbusDevice.WriteHoldingReg(003, A_WriteParam);
                    if (Rozruseno < 0)
                    {
                        DoplnRadekTestuSkutHodnota("Chyba kom.");
                        DoplnRadekTestuVysledek(false);
                    }
                    else
                    {
                        Rozruseno = modbusDevice.ForceSingleCoil(001, 0xFF00);
                        if (Rozruseno < 0)
                        {
                            DoplnRadekTestuSkutHodnota("Chyba kom.");
                            DoplnRadekTestuVysledek(false);
                        }
                        else
                        {
                            DoplnRadekTestuSkutHodnota(KorTepl.ToString("0.0°C"));
                            DoplnRadekTestuVysledek(true);
                            vysledekCSV.KorekceMereniTeploty = KorTepl;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads 7 holding registers from address 0 twice, once for each row. Word 2 is the serial
        /// number, and word 1 holds the firmware version with the major number in the high byte and
        /// the minor in the low byte. Closes the Modbus link at the end, so later tests call Init
        /// again.
        /// </summary>
        private void TestCteniVC()
        {
            tester.ZNastav(0.0, 5.0);
            tester.MUXNastav(MUX0.C0_RXp, MUX1.C0_RXm, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
            tester.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
            tester.MNastav(MERVST.M_IZ1P,0);
            System.Threading.Thread.Sleep(200);

            PridejRadekTestu("IDN.1", "Výrobní číslo", "15000 až 15999");
            int Rozruseno;
            Rozruseno = modbusDevice.Init();
            UInt32 VyrCislo;
            int Verze1, Verze2;
            String VerzeFirmware;
            ushort[] A_CistiUcelova;
            Rozruseno = modbusDevice.ReadHoldingReg(000, 007, out A_CistiUcelova);
            if (Rozruseno < 0)
            {
                VyrCislo = 0;
                DoplnRadekTestuSkutHodnota("Chyba kom.");
                DoplnRadekTestuVysledek(false);
            }
            else
            {
                VyrCislo = A_CistiUcelova[2];
                VerzeFirmware = ((A_CistiUcelova[1] & 0xFF00) >> 8).ToString() + "." + (A_CistiUcelova[1] & 0xFF).ToString();
                DoplnRadekTestuSkutHodnota(VyrCislo.ToString());
                // Passes only for serial numbers 15000 to 15999, both included.
                DoplnRadekTestuVysledek((VyrCislo >= 15000) && (VyrCislo <= 15999));
                vysledekCSV.VyrCislo = VyrCislo;
            }
            PridejRadekTestu("IDN.2", "Verze firmware", "1.3 a vyšší");
            Rozruseno = modbusDevice.ReadHoldingReg(000, 007, out A_CistiUcelova);
            if (Rozruseno < 0)
            {
                VerzeFirmware = "?";
                DoplnRadekTestuSkutHodnota("Chyba kom.");
                DoplnRadekTestuVysledek(false);
            }
            else
            {
                Verze1= (A_CistiUcelova[1] & 0xFF00) >> 8;
                Verze2= (A_CistiUcelova[1] & 0xFF);
                VerzeFirmware = Verze1.ToString() + "." + Verze2.ToString();
                DoplnRadekTestuSkutHodnota(VerzeFirmware);
                // Version 0x0103 reads as "1.3" and passes. 1.2 fails, and 2.0 passes through the
                // first condition.
                DoplnRadekTestuVysledek((Verze1 > 1) || ((Verze1 == 1) && (Verze2 >= 3)));
                vysledekCSV.VerzeFirmware = VerzeFirmware;
            }
            modbusDevice.Close();
        }

        /// <summary>
        /// Measures the current draw at 5 V after a 500 ms settle. The first MCti value is
        /// multiplied by 1000 and shown in mA, and the pass range is 3.0 to 3.6 inclusive.
        /// </summary>
        private void TestIkl()
        {
            PridejRadekTestu("IKL.1", "Měření klidového odběru", "3,0 až 3,6 mA ");
            tester.ZNastav(0.0, 5.0);
            tester.MUXNastav(MUX0.C0_RXp, MUX1.C0_RXm, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
            tester.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
            tester.MNastav(MERVST.M_IZ1P,0);
            System.Threading.Thread.Sleep(500);
            double IKl, d;
            tester.MCti(out IKl, out d, out d);
            IKl *= 1000;
            DoplnRadekTestuSkutHodnota(IKl.ToString("0.0 mA"));
            DoplnRadekTestuVysledek(((IKl >= 3.0) && (IKl <= 3.6)));
            vysledekCSV.Ikl = IKl;
        }

        /// <summary>
        /// Steps the supply through 4 V, 6 V and back to 5 V, reading the device's own measurements
        /// each time. In these calls the second out parameter is temperature, so MV4V receives the
        /// temperature and the voltage checks use MVcc.
        /// </summary>
        private void TestMereniUT()
        {
            tester.ZNastav(0.0, 4.0);
            tester.MUXNastav(MUX0.C0_RXp, MUX1.C0_RXm, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
            tester.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
            tester.MNastav(MERVST.M_IZ1P,0);
            System.Threading.Thread.Sleep(200);

            int Rozruseno;
            ushort P_MerStav;
            double MV4V, MVcc, MTepl, VccMax, VccMin;
            PridejRadekTestu("MUT.1", "Měření napětí 4V", "3,90V až 4,10V");
            Rozruseno = modbusDevice.Init();
            Rozruseno = CistOkamziteHodnoty(out P_MerStav, out MV4V, out MVcc, out VccMax, out VccMin);
            if (Rozruseno < 0)
            {
                DoplnRadekTestuSkutHodnota("Chyba kom.");
                DoplnRadekTestuVysledek(false);
            }
            else
            {
                DoplnRadekTestuSkutHodnota(MVcc.ToString("F2") + " V");
                DoplnRadekTestuVysledek((MVcc >= 3.90) && (MVcc <= 4.10));
                vysledekCSV.Um4V = MVcc;
            }
            PridejRadekTestu("MUT.2", "Měření napětí 6V", "5,90V až 6,10V");
            tester.ZNastav(0.0, 6.0);
            System.Threading.Thread.Sleep(500);
            Rozruseno = CistOkamziteHodnoty(out P_MerStav, out MV4V, out MVcc, out VccMax, out VccMin);
            if (Rozruseno < 0)
            {
                DoplnRadekTestuSkutHodnota("Chyba kom.");
                DoplnRadekTestuVysledek(false);
            }
            else 
            {
                DoplnRadekTestuSkutHodnota(MVcc.ToString("F2") + " V");
                DoplnRadekTestuVysledek((MVcc >= 5.90) && (MVcc <= 6.10));
                vysledekCSV.Um6V = MVcc;
            }

            double TeplotaSnimacu = tester.TeplCti();
            // The temperature window is the sensor reading ±2, rounded with halves to even. For
            // example, 22.6 gives 21 to 25, and 22.5 gives 20 to 24.
            double TeplMin = Math.Round(TeplotaSnimacu - 2, 0);
            double TeplMax = Math.Round(TeplotaSnimacu + 2, 0);
            PridejRadekTestu("MUT.3", "Měření teploty", TeplMin.ToString("F0") + "°C až " + TeplMax.ToString("F0") + "°C");
            tester.ZNastav(0.0, 5.0);
            System.Threading.Thread.Sleep(200);
            Rozruseno = CistOkamziteHodnoty(out P_MerStav, out MTepl, out MVcc, out VccMax, out VccMin);
            if (Rozruseno < 0)
            {
                DoplnRadekTestuSkutHodnota("Chyba kom.");
                DoplnRadekTestuVysledek(false);
            }
            else 
            {
                DoplnRadekTestuSkutHodnota(MTepl.ToString("F0") + "°C");
                DoplnRadekTestuVysledek((MTepl >= TeplMin) && (MTepl <= TeplMax));
                vysledekCSV.Tepl = MTepl;
            }

            modbusDevice.Close();
        }

        /// <summary>
        /// Runs three lighting steps at 10, 100 and 1200 units, measuring current draw and then
        /// brightness for each. It then compares the device temperature after the run with a
        /// reading taken before, as FL.7. Each step's pass or fail branch depends only on the
        /// result of forcing coil 4; the earlier Init and PoslatNastaveni results are overwritten.
        /// </summary>
        private void TestSviceni()
        {
            int Rozruseno;
            ushort IdstIlum = 0;
            // Brightness factor; each brightness reading is the first MCti value times this, so
            // 0.05 shows as about 5.9 %.
            double PcaKJasZe10mA = 117.64705882352942;
            double Iilum, Jilum;
            // Turns milliamps into the intensity word. Convert.ToUInt16 rounds the result, so 10
            // gives 31, 100 gives 307 and 1200 gives 3679.
            double PcaaNaMA = 3.0657568900000003;

            tester.ZNastav(0.0, 4.6);
            tester.MUXNastav(MUX0.C0_RXp, MUX1.C0_RXm, MUX2.M_U, MUX3.M_COM, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
            tester.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
            System.Threading.Thread.Sleep(200);
            PridejRadekTestu("FL.1", "Odběr při svícení proudem 10mA", "12,5 mA až 14,5 mA");
            Rozruseno = modbusDevice.Init();
            Rozruseno = PoslatNastaveni(2000, System.Convert.ToUInt16(10.0 * PcaaNaMA), out IdstIlum);
            Rozruseno = modbusDevice.ForceSingleCoil(004, 0xFF00);
            if (Rozruseno < 0)
            {
                DoplnRadekTestuSkutHodnota("Chyba kom.");
                DoplnRadekTestuVysledek(false);
            }
            else
            {
                // The light has 500 ms to settle before the current is measured; Cekat keeps the
                // form repainting meanwhile.
                Cekat(500);
                tester.MNastav(MERVST.M_IZ1P,0);
                tester.MCti(out Iilum, out Jilum, out Jilum);
                Iilum *= 1000.0;
                DoplnRadekTestuSkutHodnota(Iilum.ToString("0.0 mA"));
                DoplnRadekTestuVysledek((Iilum >= 12.5) && (Iilum <= 14.5));
                vysledekCSV.I10mA = Iilum;
            }

            double TepPred, Tep, Vcc, TMax, VccMin;
            // Reads the baseline temperature TepPred after the first lighting step. FL.7 subtracts
            // it from the reading taken after all steps.
            Rozruseno = CistOkamziteHodnoty(out IdstIlum, out TepPred, out Vcc, out TMax, out VccMin);
            PridejRadekTestu("FL.2", "Jas při svícení proudem 10mA", "0,3% až 1,5%");
            if (Rozruseno < 0)
            {
                DoplnRadekTestuSkutHodnota("Chyba kom.");
                DoplnRadekTestuVysledek(false);
            }
            else
            {
                tester.MNastav(MERVST.M_U,0);
                tester.MCti(out Iilum, out Jilum, out Jilum);
                Iilum *= PcaKJasZe10mA;
                DoplnRadekTestuSkutHodnota(Iilum.ToString("0.0 ") + "%");
                DoplnRadekTestuVysledek((Iilum >= 0.3) && (Iilum <= 1.5));
                vysledekCSV.Jas10mA = Iilum;
            }

            PridejRadekTestu("FL.3", "Odběr při svícení proudem 100mA", "100 mA až 106 mA");
            Rozruseno = modbusDevice.Init();
            Rozruseno = PoslatNastaveni(2000, System.Convert.ToUInt16(100.0 * PcaaNaMA), out IdstIlum);
            Rozruseno = modbusDevice.ForceSingleCoil(004, 0xFF00);
            if (Rozruseno < 0)
            {
                DoplnRadekTestuSkutHodnota("Chyba kom.");
                DoplnRadekTestuVysledek(false);
            }
            else
            {
                Cekat(500); 
                tester.MNastav(MERVST.M_IZ1P,0);
                tester.MCti(out Iilum, out Jilum, out Jilum);
                Iilum *= 1000.0;
                DoplnRadekTestuSkutHodnota(Iilum.ToString("0 mA"));
                DoplnRadekTestuVysledek((Iilum >= 100.0) && (Iilum <= 106.0));
                vysledekCSV.I100mA = Iilum;
            }
            PridejRadekTestu("FL.4", "Jas při svícení proudem 100mA", "9% až 15%");
            // Reuses Rozruseno from the FL.3 coil write, so a communication failure there also
            // fails this brightness row. FL.6 does the same with FL.5.
            if (Rozruseno < 0)
            {
                DoplnRadekTestuSkutHodnota("Chyba kom.");
                DoplnRadekTestuVysledek(false);
            }
            else
            {
                tester.MNastav(MERVST.M_U,0);
                tester.MCti(out Iilum, out Jilum, out Jilum);
                Iilum *= PcaKJasZe10mA;
                DoplnRadekTestuSkutHodnota(Iilum.ToString("0.0 ") + "%");
                DoplnRadekTestuVysledek((Iilum >= 9.0) && (Iilum <= 15.0));
                vysledekCSV.Jas100mA = Iilum;
            }

			PridejRadekTestu("FL.5", "Odběr při svícení proudem 1200mA", "1164 mA až 1236 mA");
			Rozruseno = modbusDevice.Init();
			Rozruseno = PoslatNastaveni(2000, System.Convert.ToUInt16(1200.0 * PcaaNaMA), out IdstIlum);
			Rozruseno = modbusDevice.ForceSingleCoil(004, 0xFF00);
			if (Rozruseno < 0)
            {
                DoplnRadekTestuSkutHodnota("Chyba kom.");
                DoplnRadekTestuVysledek(false);
            }
            else
            {
                Cekat(500);
                tester.MNastav(MERVST.M_IZ1P,0);
                tester.MCti(out Iilum, out Jilum, out Jilum);
                Iilum *= 1000.0;
                DoplnRadekTestuSkutHodnota(Iilum.ToString("0 mA"));
                DoplnRadekTestuVysledek((Iilum >= 1164.0) && (Iilum <= 1236.0));
                vysledekCSV.I1000mA = Iilum;
            }
            PridejRadekTestu("FL.6", "Jas při svícení proudem 1000mA", "80% až 120%");
            if (Rozruseno < 0)
            {
                DoplnRadekTestuSkutHodnota("Chyba kom.");
                DoplnRadekTestuVysledek(false);
            }
            else
            {
                tester.MNastav(MERVST.M_U,0);
                tester.MCti(out Iilum, out Jilum, out Jilum);
                Iilum *= PcaKJasZe10mA;
                DoplnRadekTestuSkutHodnota(Iilum.ToString("0.0 ") + "%");
                DoplnRadekTestuVysledek((Iilum >= 80) && (Iilum <= 120));
                vysledekCSV.Jas1000mA = Iilum;
			}
			// The 2 s pause lets heat build up before the temperature for FL.7 is read.
			System.Threading.Thread.Sleep(2000);

			PridejRadekTestu("FL.7", "Změna teploty po svícení", "8°C až 14°C");
			Rozruseno = CistOkamziteHodnoty(out IdstIlum, out Tep, out Vcc, out TMax, out VccMin);
			if (Rozruseno < 0)
			{
				DoplnRadekTestuSkutHodnota("Chyba kom.");
				DoplnRadekTestuVysledek(false);
			}
			else
			{
				// Temperature rise; for example 22 before and 32 after give 10 °C, which is within
				// 8–14.
				Iilum = Tep - TepPred;
				DoplnRadekTestuSkutHodnota(Iilum.ToString("0°C"));
				DoplnRadekTestuVysledek((Iilum >= 8.0) && (Iilum <= 14.0));
				vysledekCSV.Otepleni = Iilum;
			}
        }

        /// <summary>
        /// Clears the grid and the pass flag, opens the Modbus link with fixed USB and serial
        /// settings, and runs the tests in sequence. Parametrization runs only when its checkbox is
        /// set. It then parks the tester with 0 V, all multiplexers disconnected and voltage
        /// measurement selected. The summary row and the file output run both after success and
        /// after an exception.
        /// </summary>
        private void buttonStart_Click(object sender, EventArgs e)
        {
            dataGridViewVysledek.Rows.Clear();
            CelkovyVysledek = true;
            numericUpDownVyrCislo.Focus();
            numericUpDownVyrCislo.Select(0, 10);
            this.Cursor = Cursors.WaitCursor;
		    try
            {
                modbusDevice = new ModbusDevice();
				modbusDevice.USBDeviceDescriptor = "PPZ148C0";
				modbusDevice.UseD2XX  = true;
                modbusDevice.SlaveAddress = ADDR.A247;
                modbusDevice.Rychlost = 38400;
                modbusDevice.Parita = System.IO.Ports.Parity.None;
                modbusDevice.DtrEnable = false;
                modbusDevice.ReceiveBezCasovani = false;
				modbusDevice.Init();

                vysledekCSV = new VysledekCSV();
                vysledekCSV.CasTestu = DateTime.Now;

                // TestIdn runs first and also checks the needle field, because it is passed true.
                TestIdn(true);
                if (checkBoxParametrizace.Checked)
                    TestParametrizace();
                TestCteniVC();
                TestIkl();
                TestMereniUT();
                TestSviceni(); 
                tester.ZNastav(0.0, 0.0);
                tester.MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
                tester.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                tester.BINNastav(0, ADDR.A2);
                tester.MNastav(MERVST.M_U,0);
                modbusDevice.Close();
            }
            catch (Exception x)
            {
                CelkovyVysledek = false;
                // The reset after an error is wrapped in its own try with an empty catch, so a
                // tester that cannot be reached still lets Close, the cursor reset and the error
                // message happen.
                try
                {
                    tester.ZNastav(0.0, 0.0);
                    tester.MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
                    tester.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                    tester.BINNastav(0, ADDR.A2);
                    tester.MNastav(MERVST.M_U,0);
                }
                catch { }
                modbusDevice.Close();
                this.Cursor = Cursors.Default;
                MessageBox.Show("Chyba při provádění testu. Test bude předčasně ukončen\n\n" + x.ToString(),
                    "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);            
            }
            // The summary row is added last. It shows CelkovyVysledek, which earlier rows or the
            // catch block may already have cleared.
            PridejRadekTestu("Vše", "Celkový výsledek", "");
            DoplnRadekTestuSkutHodnota("");
            DoplnRadekTestuVysledek(CelkovyVysledek);

            if (checkBoxUlozitZaznamOTestu.Checked)
            {
                String VyrCislo, s;
                VysledkyTestu(out VyrCislo, out s);
                // Relative path, so the report goes to the working directory. It is appended
                // rather than overwritten, so repeated runs of one serial number stack up in one
                // file.
                String fileText = "Test report_" + VyrCislo + ".txt";
                try
                {
                    File.AppendAllText(fileText, s);
                }
                catch(Exception ex) 
                {
                    MessageBox.Show("Chyba při ukládání výsledků testu do souboru:\n" + fileText +
                    "\n" + ex.Message, "Pozor", MessageBoxButtons.OK, MessageBoxIcon.Error);  
				}
                
				String fileCSV = "TestResults.csv";
                try
                {
				// The header row is written only when the CSV file does not exist yet, so every
				// later run appends only data lines.
				if (File.Exists(fileCSV) == false)
				{
					File.WriteAllText(fileCSV, "Cas;VyrCislo;VerzeFW;Parametrizace;KorekceTeploty;Ikl;Um4V;Um6V;Tepl;I10mA;I100mA;I1000mA;Jas10mA;Jas100mA;Jas1000mA;Otepleni\n");
				}
                // A comma decimal separator, with semicolons between fields so the two do not
                // clash. Values that were never measured print as "NaN".
                NumberFormatInfo nfi = new NumberFormatInfo();
                nfi.NaNSymbol = "NaN";
                nfi.NumberDecimalSeparator = ",";
				String sTest = "";
                sTest += vysledekCSV.CasTestu.ToString("dd.MM.yyyy HH:mm:ss") + ";";
                sTest += vysledekCSV.VyrCislo.ToString() + ";";
                sTest += vysledekCSV.VerzeFirmware + ";";
                sTest += vysledekCSV.Parametrizace + ";";
                sTest += vysledekCSV.KorekceMereniTeploty.ToString("F1", nfi) + ";";
                sTest += vysledekCSV.Ikl.ToString("F2", nfi) + ";";
                sTest += vysledekCSV.Um4V.ToString("F2", nfi) + ";";
                sTest += vysledekCSV.Um6V.ToString("F2", nfi) + ";";
                sTest += vysledekCSV.Tepl.ToString("F1", nfi) + ";";
                sTest += vysledekCSV.I10mA.ToString("F1", nfi) + ";";
                sTest += vysledekCSV.I100mA.ToString("F1", nfi) + ";";
                sTest += vysledekCSV.I1000mA.ToString("F1", nfi) + ";";
                sTest += vysledekCSV.Jas10mA.ToString("F1", nfi) + ";";
                sTest += vysledekCSV.Jas100mA.ToString("F1", nfi) + ";";
                sTest += vysledekCSV.Jas1000mA.ToString("F1", nfi) + ";";
                sTest += vysledekCSV.Otepleni.ToString("F1", nfi) + ";";

                File.AppendAllText(fileCSV, sTest + "\n");
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Chyba při ukládání výsledků testu do souboru:\n" + fileCSV +
                    "\n" + ex.Message, "Pozor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
			// Restores the normal cursor on every path out of the handler; the catch block already
			// reset it before its message box.
			this.Cursor = Cursors.Default;
		}
    }
}
