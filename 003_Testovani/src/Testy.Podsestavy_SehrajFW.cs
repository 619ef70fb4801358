/*
 * Checks that the serial numbers read from a device agree with the subassemblies registered for it
 * in the database. It also builds an MSP430 programming file that puts 256 bytes read from the
 * processor ahead of a firmware image. The Vyr_c_zarizeni readers gather the numbers and store
 * what they read in the shared paramKonst member (Vyr_c_zarizeni also sets param). The
 * TestPodsestav checks take element 0 as the device, test the rest and throw once, listing every
 * failure. TestPodsestavBoth chains the two checks around a database change, and each _GUI wrapper
 * turns a failed build into a two-step confirmation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Linq;


using Myarray;
using Usb;
using GenDB;

using PELMELIO;
using Telves.Comms.Core.DataFabric;
using Telves.Comms.Core.Enums;
using PARAM = Telves.Comms.Core.DataFabric.PARAM;

namespace Testovani
{
    static partial class Testy
    {
        /// <summary>
        /// Recursive check: every number the database links to the device list, and every number
        /// linked to those in turn, counts as registered. A number read from the device passes when
        /// it appears anywhere in that expanded set.
        /// </summary>
        static void TestPodsestav(List<string> vyr_c_str, int[] kod_pelmelio_yes, int[] kod_pelmelio_no)
        {
            MonitorPrint(Environment.NewLine + "TestPodsestav");

            string tisk_vyr_c_err = "";
            // Element 0 is later used as the device in the error text and is skipped by the test
            // loop, so an empty list is rejected before any database access.
            if (vyr_c_str.Count == 0) throw new Exception(Testovani.Properties.Resources.NevyctenyVyrC);

            List<string> DB_INMOD = DB.Vyr_c_DB(vyr_c_str);
            // At least one directly linked subassembly is required; an empty first level throws
            // with the device number in the message.
            if (DB_INMOD.Count == 0) throw new Exception(Testovani.Properties.Resources.NejsouPodsestavy + " (" + vyr_c_str[0] + ")");

            // Expands one database level per pass: each round asks for the numbers linked to the
            // previous round's results and adds them, stopping when a round returns nothing.
            List<string> DB_INMODBC = DB.Vyr_c_DB(DB_INMOD);
            while (DB_INMODBC.Count > 0)
            {
                DB_INMOD.AddRange(DB_INMODBC);
                DB_INMODBC = DB.Vyr_c_DB(DB_INMODBC);
            }

            // One serial number per line; the lines are trimmed next so stray spaces in the file
            // don't stop a Contains match.
            List<string> ignoreVyrC = new List<string>(File.ReadAllLines(Application.StartupPath + "\\" + "TestPristroje_Ignore_VYR_C" + ".txt"));   // Nactu si  vyjimky
            for (int i = 0; i < ignoreVyrC.Count; i++) ignoreVyrC[i] = ignoreVyrC[i].Trim();

            MonitorPrint(Environment.NewLine + "====Test VYR_C====");
            // Starts at 1 because element 0 is the device itself. A number is tested only if no
            // "no" code selects it, a "yes" code selects it or the "yes" array is null, and it is
            // not in the ignore list; otherwise it is printed as NoTest.
            for (int i = 1; i < vyr_c_str.Count; i++)
            {
                if (!VybraneVyrCislo(vyr_c_str[i], kod_pelmelio_no)
                    && (VybraneVyrCislo(vyr_c_str[i], kod_pelmelio_yes) || kod_pelmelio_yes == null)
                    && !ignoreVyrC.Contains(vyr_c_str[i]))
                {
                    // Exact string comparison, so leading zeros matter: "0000012345" and "12345"
                    // are different numbers here.
                    if (DB_INMOD.Find(x => x.Equals(vyr_c_str[i])) == null)
                    {
                        // Builds a comma-separated list, e.g. two failures give "0000012345,
                        // 0000067890"; the loop keeps going so every result is printed before the
                        // single throw below.
                        tisk_vyr_c_err += (tisk_vyr_c_err.Length > 0 ? ", " : "") + vyr_c_str[i];
                        MonitorPrint(Environment.NewLine + vyr_c_str[i] + " ERR");
                    }
                    else MonitorPrint(Environment.NewLine + vyr_c_str[i] + " OK");
                }
                else MonitorPrint(Environment.NewLine + vyr_c_str[i] + " NoTest");
            }
            MonitorPrint(Environment.NewLine + "==================");

            if (tisk_vyr_c_err.Length > 0) throw new Exception(Testovani.Properties.Resources.TestKompletaceErr + " (" + tisk_vyr_c_err + ")");

            MonitorPrint(Environment.NewLine + "End TestPodsestav");
        }

        /// <summary>
        /// Compares the device's list with the list expected for the Helios assembly as two set
        /// differences: kritickeSN holds numbers present on the device but not expected, and
        /// kritickePrebytecnaWeight holds numbers expected but not present. Except also drops
        /// duplicates within each result.
        /// </summary>
        static void TestSestavaHelios(List<string> vyr_cList2, List<string> vyr_cHelios2, PARAM.SYSTEMDATAKONST konst)
        {
            MonitorPrint(Environment.NewLine + "Test komplexni sestava Helios");

            List<string> kritickeSN = vyr_cList2.Except(vyr_cHelios2).ToList();
            List<string> kritickePrebytecnaWeight = vyr_cHelios2.Except(vyr_cList2).ToList();

            // The device and board numbers are removed from both differences, formatted the way
            // the readers format them, e.g. 12345 becomes "0000012345"; Remove does nothing when
            // the number is absent.
            kritickeSN.Remove(konst.VyrobniCisloDesky.ToString("0000000000"));
            kritickeSN.Remove(konst.VyrobniCisloPristroje.ToString("0000000000"));

            kritickePrebytecnaWeight.Remove(konst.VyrobniCisloDesky.ToString("0000000000"));
            kritickePrebytecnaWeight.Remove(konst.VyrobniCisloPristroje.ToString("0000000000"));

            // Numbers listed in this file are dropped from both differences, so they are reported
            // neither as unexpected nor as missing.
            List<string> ignoreVyrC = new List<string>(File.ReadAllLines(Application.StartupPath + "\\" + "TestPristroje_Ignore_VYR_C" + ".txt"));   // Nactu si  vyjimky

            kritickeSN = kritickeSN.Except(ignoreVyrC).ToList<string>();
            kritickePrebytecnaWeight = kritickePrebytecnaWeight.Except(ignoreVyrC).ToList<string>();

            // Nactu disable SN
            List<string> ignoreModules = new List<string>(File.ReadAllLines(Application.StartupPath + "\\" + "IgnoreModuly" + ".txt"));
            // Each line of IgnoreModuly is used as a regular expression. Regex.IsMatch is
            // unanchored, so a pattern like "615" removes any number containing those digits
            // anywhere. Both lists are filtered by every pattern in turn.
            foreach (var disable_maska in ignoreModules)
            {
                kritickeSN = kritickeSN.FindAll(t => !Regex.IsMatch(t, disable_maska));
                kritickePrebytecnaWeight = kritickePrebytecnaWeight.FindAll(t => !Regex.IsMatch(t, disable_maska));
            }

            // Ozivovani mechaniky tak ignoruji vsechny desky Helios navic - pokud nemam stejne desky na obou stranach
            if(frm.id_operace_input == OPERACE_OZIVENI_PRISTROJE)
            {
                // The pattern is unanchored and '.' matches any character, so it selects any
                // number with "615" that has at least two characters before it and five after,
                // e.g. "0061512345". Of those, only boards whose database module type is "P/W" are
                // dropped from the missing list. The matches are collected first so the list can
                // be changed inside the loop.
                var boardek = kritickePrebytecnaWeight.FindAll(t => Regex.IsMatch(t, "..615....."));
                foreach(string s in boardek)
                {
                    if (DB.GetMod(s) == "P/W") kritickePrebytecnaWeight.Remove(s);
                }
            }

            // Unexpected numbers are checked before missing ones, so when both exist only the
            // first message is thrown.
            if (kritickeSN.Count > 0) throw new Exception(Environment.NewLine + "Obsahuje neregistrovane moduly s výrobníma číslami: " + String.Join(", ", kritickeSN));
            if (kritickePrebytecnaWeight.Count > 0) throw new Exception(Environment.NewLine + "Chybí moduly s výrobníma číslami: " + String.Join(", ", kritickePrebytecnaWeight));
        }

        /// <summary>
        /// Same filtering and reporting as TestPodsestav, but each number is judged by asking the
        /// database whether it is allowed as a subassembly of element 0, without expanding any
        /// hierarchy.
        /// </summary>
        static void TestPodsestavHelios(List<string> vyr_cList, int[] kod_pelmelio_yes, int[] kod_pelmelio_no)
        {
            MonitorPrint(Environment.NewLine + "TestPodsestav Helios");

            string tisk_vyr_c_err = "";
            if (vyr_cList.Count == 0) throw new Exception(Testovani.Properties.Resources.NevyctenyVyrC);

            List<string> ignoreVyrC = new List<string>(File.ReadAllLines(Application.StartupPath + "\\" + "TestPristroje_Ignore_VYR_C" + ".txt"));   // Nactu si  vyjimky

            MonitorPrint(Environment.NewLine + "====Test VYR_C====");
            for (int i = 1; i < vyr_cList.Count; i++)
            {
                if (!VybraneVyrCislo(vyr_cList[i], kod_pelmelio_no)
                    && (VybraneVyrCislo(vyr_cList[i], kod_pelmelio_yes) || kod_pelmelio_yes == null)
                    && !ignoreVyrC.Contains(vyr_cList[i]))
                {
                    if (DB.PovolenePodsestava(vyr_cList[0], vyr_cList[i]))
                    {
                        MonitorPrint(Environment.NewLine + vyr_cList[i] + " OK");
                    }
                    else
                    {
                        tisk_vyr_c_err += (tisk_vyr_c_err.Length > 0 ? ", " : "") + vyr_cList[i];
                        MonitorPrint(Environment.NewLine + vyr_cList[i] + " ERR");
                    }
                        
                }
                else MonitorPrint(Environment.NewLine + vyr_cList[i] + " NoTest");
            }
            MonitorPrint(Environment.NewLine + "==================");

            if (tisk_vyr_c_err.Length > 0) throw new Exception(Testovani.Properties.Resources.TestKompletaceHeliosErr + " (" + tisk_vyr_c_err + ")");

            MonitorPrint(Environment.NewLine + "End TestPodsestav Helios" + Environment.NewLine);
        }

        /// <summary>
        /// Tries three strategies in order and returns at the first one that throws nothing. First
        /// comes the Helios check. Next, the assembly is rewritten through MakeKompletaceAsHelios
        /// and the Helios check is repeated. Last comes the recursive TestPodsestav. Earlier
        /// exceptions are discarded, so only a failure of TestPodsestav reaches the caller.
        /// </summary>
        static void TestPodsestavBoth(List<string> vyr_c_str, int[] kod_pelmelio_yes, int[] kod_pelmelio_no, string vyr_c_pristroje)
        {
            try
            {
                TestPodsestavHelios(vyr_c_str, kod_pelmelio_yes, kod_pelmelio_no);
            }
            catch
            {
                try
                {
                    // Reached after any exception from the first check, not only a failed
                    // comparison. The assembly is changed in the database before the retry, and
                    // that change stays even if the retry fails. If uint.Parse throws on a
                    // non-numeric id, that also leads to the fallback.
                    DB.MakeKompletaceAsHelios(vyr_c_pristroje, uint.Parse(DB.Get_id_vyr_c(vyr_c_pristroje)));
                    TestPodsestavHelios(vyr_c_str, kod_pelmelio_yes, kod_pelmelio_no);
                }
                catch
                {
                    TestPodsestav(vyr_c_str, kod_pelmelio_yes, kod_pelmelio_no);
                }
            }
        }

        /// <summary>
        /// Loopback check between two ports: returns true when the five test bytes sent on send_usb
        /// are found in what recv_usb holds after cekacka milliseconds (50 by default).
        /// </summary>
        static bool TestKomunikace(Usb.USB send_usb, Usb.USB recv_usb, long cekacka = 50)
        {
            byte[] testDataOk = new byte[5] {0xAA, 0x00, 0xFF, 0x55, 0xAA};
            byte[] DataIn = new byte[64];
            int pocetIn = 0;
            bool ret = false;
            /* vymazeni pole */
            Array.Clear(DataIn, 0, DataIn.Length);

            // Emptied first so bytes left from earlier traffic cannot be read as the echo.
            recv_usb.PurgeTxRx();

            send_usb.WriteBuf(testDataOk, testDataOk.Length);
            wait.ms(cekacka);

            recv_usb.ReadBuf(DataIn, ref pocetIn);
            // The match uses the echoed five-byte pattern. The read buffer holds 64 bytes.
            if (MyArray.CompareBuffPosuv(DataIn, ref pocetIn, testDataOk, testDataOk.Length, testDataOk.Length))
                ret = true;

            return ret;
        }


        /// <summary>
        /// Appends three 16-bit words, high byte first, in the order CONFIG_OUT, CONFIG_IN_BIN,
        /// CONFIG_IN_IMP, starting at DataOut[pocetOut], and advances pocetOut by 6. The caller
        /// must leave six free bytes from that index.
        /// </summary>
        static void ConfigRegMSP(byte[] DataOut, ref int pocetOut, MODBUS.CONFIG_MSP config)
        {
            ushort CONFIG_OUT = 0x0000, CONFIG_IN_BIN = 0x0000, CONFIG_IN_IMP = 0x0000;

            // A config value with no case leaves all three words at zero. IN_AI12_13 sets the same
            // words as IN_IMP_VF.
            switch (config)
            {
                case MODBUS.CONFIG_MSP.OUT_BIN:
                    CONFIG_OUT = 0xFF00;
                    CONFIG_IN_BIN = 0x0000;
                    CONFIG_IN_IMP = 0x0000;
                    break;

                case MODBUS.CONFIG_MSP.IN_BIN:
                    CONFIG_OUT = 0x0000;
                    CONFIG_IN_BIN = 0x0000;
                    CONFIG_IN_IMP = 0x0000;
                    break;

                case MODBUS.CONFIG_MSP.IN_IMP_VF:
                    CONFIG_OUT = 0x0000;
                    CONFIG_IN_BIN = 0xffff;
                    CONFIG_IN_IMP = 0xff;
                    break;

                case MODBUS.CONFIG_MSP.IN_IMP_NF:
                    CONFIG_OUT = 0x0000;
                    CONFIG_IN_BIN = 0xffff;
                    CONFIG_IN_IMP = 0x00;
                    break;

                case MODBUS.CONFIG_MSP.OUT_IN_IMP_NF:
                    CONFIG_OUT = 0xF000;
                    CONFIG_IN_BIN = 0x000F;
                    CONFIG_IN_IMP = 0x00;
                    break;

                case MODBUS.CONFIG_MSP.AMR2_TEST:
                    CONFIG_OUT = 0x1000;
                    CONFIG_IN_BIN = 0x0000;
                    CONFIG_IN_IMP = 0x0000;
                    break;
                case MODBUS.CONFIG_MSP.IN_AI12_13:
                CONFIG_OUT = 0x0000;
                CONFIG_IN_BIN = 0xffff;
                CONFIG_IN_IMP = 0xff;
                break;
            }

            // Bit 0 is forced on for every config after the switch. For example, OUT_BIN gives
            // 0xFF00 | 1 = 0xFF01, written as bytes FF 01 00 00 00 00; an unlisted config still
            // gives 00 01 00 00 00 00.
            CONFIG_OUT |= 0x0001; /* zapnuti ochranneho EN10 */

            DataOut[pocetOut++] = (byte)(CONFIG_OUT >> 8);
            DataOut[pocetOut++] = (byte)(CONFIG_OUT & 0xff);
            DataOut[pocetOut++] = (byte)(CONFIG_IN_BIN >> 8);
            DataOut[pocetOut++] = (byte)(CONFIG_IN_BIN & 0xff);
            DataOut[pocetOut++] = (byte)(CONFIG_IN_IMP >> 8);
            DataOut[pocetOut++] = (byte)(CONFIG_IN_IMP & 0xff);
        }


        /// <summary>
        /// Returns the path to program. When reading the processor succeeds, that is the built
        /// progBSL.txt. Otherwise the user must answer Yes to both warnings, and then the unchanged
        /// pathFirmware is returned. Any No throws and stops the caller.
        /// </summary>
        public static string Sehraj_DCO_MSP_souborFW_GUI(USB usb, byte AdrModul, string pathFirmware)
        {
            DialogResult questionResult = DialogResult.No;

            string pathBSL = Application.StartupPath + "\\progBSL.txt";
            if (!Sehraj_DCO_MSP_souborFW(usb, AdrModul, pathFirmware, pathBSL))
            {
                string tex = "Z MSP430 nelze vyčíst data pro vytvoření souboru FW.\r\n"
                        + "(kalibrační data procesoru v sektoru INFO A budou ztracena)\r\n"
                        + "Chcete opravdu pokračovat a nahrát FW bez kalibračních dat ?\r\n\r\n";

                questionResult = MessageBox.Show(tex, "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (questionResult == DialogResult.Yes)
                    questionResult = MessageBox.Show("Jste si opravdu jisti ? ", "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                if (questionResult == DialogResult.No) throw new Exception("fce USBFlashPro430.AutoProgMSP(!(Testy.usbC0.IsOpen && Pelmelio.Sehraj_DCO_MSP_souborFW(Testy.usbC0, pathDataFile, pathBSL)))");
            }
            else
            {
                // Success is still checked against the file on disk before its path replaces
                // pathFirmware.
                if (!File.Exists(pathBSL)) throw new Exception("fce USBFlashPro430.AutoProgMSP(!File.Exists(pathBSL))");
                pathFirmware = pathBSL;
            }

            return pathFirmware;
        }

        public static bool Sehraj_DCO_MSP_souborFW(USB usb, byte AdrModul, string pathFirmware, string pathSoubor)
        {
            uint timeOut = usb.Cekacka;
            // Set for the reads below; the finally block puts the saved value back even when a
            // read or the file work fails.
            usb.Cekacka = 70;
            try
            {
                byte[] hdr_fw = new UTF8Encoding(true).GetBytes("@1000\r\n");
                byte[] delim_fw = new UTF8Encoding(true).GetBytes("\r\n");
                byte[] SFR = new byte[256];
                byte[] DataIn = null;
                // 0x1000 + 256 * 7 is 0x1700. The switch below moves it to 0x1800 for a DCO5 slot
                // and keeps 0x1700 for any other slot id.
                ushort startMemAdress = 0x1000 + 256 * 7;
                int repeat = 3;

                // test of slot defines
                switch(Convert.ToInt32( usb.Plugs.Element["A_Slot0"]["nazev"] ))
                {
                    case (int)Konstant.PELMELIO_LITE_DCO_ID.DID_DCO4:
                        startMemAdress = 0x1000 + 256 * 7;
                        break;
                    case (int)Konstant.PELMELIO_LITE_DCO_ID.DID_DCO5:
                        startMemAdress = 0x1100 + 256 * 7;
                        break;
                }

                // Cteni reg_1
                for (int i = 0; i < repeat; i++)
                {
                    try {
                        // Only this first read is retried: up to repeat (3) attempts, one second
                        // apart. The exception thrown after the last attempt is caught by the
                        // outer catch, so the caller sees only false.
                        MODBUS.Modbus.CtiRegModbus(usb, out DataIn, AdrModul, startMemAdress, 47, false, 2, OPERACE_TEST_MODULU);
                        break;
                    } catch (Exception e)
                    {
                        if (i == repeat - 1) throw new Exception(Testovani.Properties.Resources.CpuNeodpovida + " (" + e.Message + ")");
                        wait.ms(1000);
                    }
                }
                if (DataIn == null || DataIn.Length.Equals(0)) throw new Exception("fce Sehraj_DCO_MSP_souborFW(Length == 0)");
                // The three reads fill SFR at byte offsets 0, 94 and 188 with 47, 47 and 34
                // registers of two bytes each: 94 + 94 + 68 = 256 bytes, exactly SFR's length. A
                // longer reply would make BlockCopy throw and the method return false.
                System.Buffer.BlockCopy(DataIn, 0, SFR, 0, DataIn.Length);

                // Cteni reg_2
                startMemAdress += 47;
                MODBUS.Modbus.CtiRegModbus(usb, out DataIn, AdrModul, startMemAdress, 47, false, 2, OPERACE_TEST_MODULU);
                if (DataIn.Length.Equals(0)) throw new Exception("fce Sehraj_DCO_MSP_souborFW(Length == 0)");
                System.Buffer.BlockCopy(DataIn, 0, SFR, 47 * 2, DataIn.Length);

                // Cteni reg_3
                startMemAdress += 34;
                MODBUS.Modbus.CtiRegModbus(usb, out DataIn, AdrModul, startMemAdress, 34, false, 2, OPERACE_TEST_MODULU);
                if (DataIn.Length.Equals(0)) throw new Exception("fce Sehraj_DCO_MSP_souborFW(Length == 0)");
                System.Buffer.BlockCopy(DataIn, 0, SFR, 94 * 2, DataIn.Length);

                /* KVULI POVEDENE KONSTRUKCI MSP430 SE NAJDOU V KAZDEM SLOVU CELOCISELNE PROHOZANE BAJTY A DEJE TU CATAS
                 * MY MAME JEN CTIHLAVU - TO MUSIME NAPRED PROHODIT - ABY BYLI V SPRAVNEM PORADI... SAKRA A JE TU FW*/
                for (int i = 0; i < SFR.Length; i += 2)
                {
                    // Swaps the two bytes of every word, e.g. 0x12 0x34 becomes 0x34 0x12. This
                    // turns the high-byte-first register data into the MSP430's low-byte-first
                    // memory order before it is printed.
                    byte pom = SFR[i];
                    SFR[i] = SFR[i + 1];
                    SFR[i + 1] = pom;
                }

                // Nacteni FW
                BinaryReader b = new BinaryReader(File.OpenRead(pathFirmware));
                b.BaseStream.Position = 0;
                byte[] read_fw = new byte[b.BaseStream.Length];
                Array.Clear(read_fw, 0, read_fw.Length);
                // ReadBytes replaces the cleared array with a new one holding the whole file.
                read_fw = b.ReadBytes((int)b.BaseStream.Length);

                int length_fw = read_fw.Length;
                // Reserves room for the header, three characters per SFR byte, 16 two-byte line
                // breaks, 17 more bytes and then the firmware. For a 1000-byte firmware: 7 + 768 +
                // (32 + 17) + 1000 = 1824.
                int out_len_fw = hdr_fw.Length + SFR.Length * 3 + ((16 * delim_fw.Length) + 17) + length_fw;
                byte[] out_fw = new byte[out_len_fw];

                // Slouceni
                System.Buffer.BlockCopy(hdr_fw, 0, out_fw, 0, hdr_fw.Length);
                int pos_buf = hdr_fw.Length;

                string hexByte;
                byte[] hexByteByte;
                // 16 passes of 16 bytes each; every pass appends one hex text line followed by
                // CRLF.
                for (int i = 0; i < SFR.Length; i += 16)
                {
                    hexByte = string.Empty;
                    Myarray.MyArray.BytesToStrHeh(ref hexByte, 2, " ", SFR, i, 16);
                    hexByteByte = Encoding.ASCII.GetBytes(hexByte);
                    Buffer.BlockCopy(hexByteByte, 0, out_fw, pos_buf, hexByteByte.Length);
                    pos_buf += hexByteByte.Length;

                    Buffer.BlockCopy(delim_fw, 0, out_fw, pos_buf, delim_fw.Length);
                    pos_buf += delim_fw.Length;
                }

                // The firmware file is copied unchanged right after the last hex line.
                Buffer.BlockCopy(read_fw, 0, out_fw, pos_buf, length_fw);

                // vytvoreni souboru
                FileStream write_soubor = File.Create(pathSoubor);
                write_soubor.Write(out_fw, 0, out_fw.Length);
                write_soubor.Close();

                MonitorPrint(Environment.NewLine + "End Sehraj_DCO_MSP_souborFW");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                usb.Cekacka = timeOut;
            }
        }




        /// <summary>
        /// Same confirmation flow as Sehraj_DCO_MSP_souborFW_GUI, but the file is built through
        /// Sehraj_DCO_MSP_souborFW_Tunel.
        /// </summary>
        public static string Sehraj_DCO_MSP_souborFW_Tunel_GUI(USB usb, byte AdrModul, string pathFirmware)
        {
            DialogResult questionResult = DialogResult.No;

            string pathBSL = Application.StartupPath + "\\progBSL.txt";
            if (!Sehraj_DCO_MSP_souborFW_Tunel(usb, AdrModul, pathFirmware, pathBSL))
            {
                string tex = "Z MSP430 nelze vyčíst data pro vytvoření souboru FW.\r\n"
                        + "(kalibrační data procesoru v sektoru INFO A budou ztracena)\r\n"
                        + "Chcete opravdu pokračovat a nahrát FW bez kalibračních dat ?\r\n\r\n";

                questionResult = MessageBox.Show(tex, "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (questionResult == DialogResult.Yes)
                    questionResult = MessageBox.Show("Jste si opravdu jisti ? ", "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                if (questionResult == DialogResult.No) throw new Exception("fce USBFlashPro430.AutoProgMSP(!(Testy.usbC0.IsOpen && Pelmelio.Sehraj_DCO_MSP_souborFW(Testy.usbC0, pathDataFile, pathBSL)))");
            }
            else
            {
                if (!File.Exists(pathBSL)) throw new Exception("fce USBFlashPro430.AutoProgMSP(!File.Exists(pathBSL))");
                pathFirmware = pathBSL;
            }
            
            return pathFirmware;
        }

        /// <summary>
        /// Same file layout as Sehraj_DCO_MSP_souborFW, with three differences in the code:
        /// registers are read with CtiRegModbusTunel, the first read is tried up to 10 times, and
        /// the port's Cekacka value is left as it is.
        /// </summary>
        public static bool Sehraj_DCO_MSP_souborFW_Tunel(USB usb, byte AdrModul, string pathFirmware, string pathSoubor)
        {
            MonitorPrint(Environment.NewLine + "Start Sehraj_DCO_MSP_souborFW_Tunel");
            try
            {
                byte[] hdr_fw = new UTF8Encoding(true).GetBytes("@1000\r\n"); // header of firmware
                byte[] delim_fw = new UTF8Encoding(true).GetBytes("\r\n");
                byte[] SFR = new byte[256];
                byte[] DataIn = null;
                ushort startMemAdress = 0x1000 + 256 * 7;
                int repeat = 10;

                // test of slot defines
                switch (Convert.ToInt32(usb.Plugs.Element["A_Slot0"]["nazev"]))
                {
                    case (int)Konstant.PELMELIO_LITE_DCO_ID.DID_DCO4:
                        startMemAdress = 0x1000 + 256 * 7;
                        break;
                    case (int)Konstant.PELMELIO_LITE_DCO_ID.DID_DCO5:
                        startMemAdress = 0x1100 + 256 * 7;
                        break;
                }
                

                // Cteni reg_1
                for (int i = 0; i < repeat; i++)
                {
                    try
                    {
                        MODBUS.Modbus.CtiRegModbusTunel(usb, out DataIn, AdrModul, startMemAdress, 47);
                        break;
                    }
                    catch (Exception)
                    {
                        if (i == repeat - 1) throw new Exception(Testovani.Properties.Resources.MspNeodpovida);
                        wait.ms(1000);
                    }
                }
                if (DataIn == null || DataIn.Length.Equals(0)) throw new Exception("fce Sehraj_DCO_MSP_souborFW(DataIn.Length.Equals(0))");
                System.Buffer.BlockCopy(DataIn, 0, SFR, 0, DataIn.Length);

                // Cteni reg_2
                startMemAdress += 47;
                MODBUS.Modbus.CtiRegModbusTunel(usb, out DataIn, AdrModul, startMemAdress, 47);
                if (DataIn.Length.Equals(0)) throw new Exception("fce Sehraj_DCO_MSP_souborFW(DataIn.Length.Equals(0))");
                System.Buffer.BlockCopy(DataIn, 0, SFR, 47 * 2, DataIn.Length);

                // Cteni reg_3
                startMemAdress += 34;
                MODBUS.Modbus.CtiRegModbusTunel(usb, out DataIn, AdrModul, startMemAdress, 34);
                if (DataIn.Length.Equals(0)) throw new Exception("fce Sehraj_DCO_MSP_souborFW(DataIn.Length.Equals(0))");
                System.Buffer.BlockCopy(DataIn, 0, SFR, 94 * 2, DataIn.Length);

                /* KVULI POVEDENE KONSTRUKCI MSP430 SE NAJDOU V KAZDEM SLOVU CELOCISELNE PROHOZANE BAJTY A DEJE TU CATAS
                 * MY MAME JEN CTIHLAVU - TO MUSIME NAPRED PROHODIT - ABY BYLI V SPRAVNEM PORADI... SAKRA A JE TU FW*/
                for (int i = 0; i < SFR.Length; i += 2)
                {
                    byte pom = SFR[i];
                    SFR[i] = SFR[i + 1];
                    SFR[i + 1] = pom;
                }

                // Nacteni FW
                BinaryReader b = new BinaryReader(File.OpenRead(pathFirmware));
                b.BaseStream.Position = 0;
                byte[] read_fw = new byte[b.BaseStream.Length];
                Array.Clear(read_fw, 0, read_fw.Length);
                read_fw = b.ReadBytes((int)b.BaseStream.Length);

                int length_fw = read_fw.Length;
                int out_len_fw = hdr_fw.Length + SFR.Length * 3 + ((16 * delim_fw.Length) + 17) + length_fw;
                byte[] out_fw = new byte[out_len_fw];

                // Slouceni
                System.Buffer.BlockCopy(hdr_fw, 0, out_fw, 0, hdr_fw.Length);
                int pos_buf = hdr_fw.Length;

                string hexByte;
                byte[] hexByteByte;
                for (int i = 0; i < SFR.Length; i += 16)
                {
                    hexByte = string.Empty;
                    Myarray.MyArray.BytesToStrHeh(ref hexByte, 2, " ", SFR, i, 16);
                    hexByteByte = Encoding.ASCII.GetBytes(hexByte);
                    Buffer.BlockCopy(hexByteByte, 0, out_fw, pos_buf, hexByteByte.Length);
                    pos_buf += hexByteByte.Length;

                    Buffer.BlockCopy(delim_fw, 0, out_fw, pos_buf, delim_fw.Length);
                    pos_buf += delim_fw.Length;
                }

                Buffer.BlockCopy(read_fw, 0, out_fw, pos_buf, length_fw);

                // vytvoreni souboru
                FileStream write_soubor = File.Create(pathSoubor);
                write_soubor.Write(out_fw, 0, out_fw.Length);
                write_soubor.Close();

                MonitorPrint(Environment.NewLine + "End Sehraj_DCO_MSP_souborFW_Tunel");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }



        /// <summary>
        /// Collects serial numbers as ten-digit strings: the device, board and battery numbers from
        /// the constant block, then one per display, then each Helios-type module with its sensor
        /// numbers. Zero or non-positive values are skipped, so element 0 is the device number only
        /// when that is non-zero; otherwise the board number takes its place.
        /// </summary>
        public static List<string> Vyr_c_zarizeni(USB usb)
        {
            List<string> listVyrC = new List<string>();
            uint vyrC = 0;
            long long_helios = 0;
            bool input_a0, input_a1;

            // Both results go to the shared members rather than locals, so they remain set after
            // this method returns.
            paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usb);
            param = PELMELIO.Pelmelio.ReadParam(usb, 1024, paramKonst);

            vyrC = paramKonst.VyrobniCisloPristroje;
            if (vyrC != 0) listVyrC.Add(vyrC.ToString("0000000000"));
            vyrC = paramKonst.VyrobniCisloDesky;
            if (vyrC != 0) listVyrC.Add(vyrC.ToString("0000000000"));
            vyrC = paramKonst.VyrobniCisloBaterie;
            if (vyrC != 0) listVyrC.Add(vyrC.ToString("0000000000"));

            // ----------------
            // Displej
            foreach (PARAM.ZARIZENIDATA modul in param.ListOfZarizeni())
            {
                switch (modul.Typ)
                {
                    case TYP.M_PC_COM:
                    case TYP.P_M_PC_COM:
                        // Reads two registers starting at register 2 of the display's own address
                        // into one number; only a positive value is taken as a serial number.
                        MODBUS.Modbus.CtiRegModbusTunel(usb, out long_helios, ((PARAM.DISPLAYDATA)modul).Adresa, 2, 2);
                        if (long_helios > 0) listVyrC.Add(long_helios.ToString("0000000000"));
                        break;
                }
            }

            // ----------------
            // Helios
            foreach (PARAM.HWMELCOR2DATA modul in param.ListOfZarizeni(t => t is PARAM.HWMELCOR2DATA))
            {
                switch (modul.Typ)
                {
                    case TYP.HWMEL_COR:
                    case TYP.HWMEL_COR2:
                        // The address comes from a fixed table keyed by module type, not from the
                        // module's own configuration.
                        MODBUS.Modbus.CtiRegModbusTunel(usb, out long_helios, global::Telves.Comms.Core.Constants.AdresyZarizeni[modul.Typ], 2, 2);
                        if (long_helios > 0)
                        {
                            listVyrC.Add(long_helios.ToString("0000000000"));
                            input_a0 = input_a1 = false;
                            // The pressure number is listed only when some ANALOG node under the
                            // module's owner uses input 0, and the temperature number only when
                            // one uses input 1. With only input 1 in use, just the temperature
                            // number is added.
                            foreach (PARAM.ANALOGDATA analog in modul.OwnerTreeNodeStructure.ListOfAll(t => t.Typ == TYP.ANALOG))
                            {
                                input_a0 |= analog.Vstup.Equals(0);
                                input_a1 |= analog.Vstup.Equals(1);
                            }

                            vyrC = modul.VyrobniCisloTlaku;
                            if (vyrC != 0 & input_a0) listVyrC.Add(vyrC.ToString("0000000000"));
                            vyrC = modul.VyrobniCisloTeploty;
                            if (vyrC != 0 & input_a1) listVyrC.Add(vyrC.ToString("0000000000"));
                        }
                        break;

                    case TYP.HWM_EVC04:
                        MODBUS.Modbus.CtiRegModbusTunel(usb, out long_helios, global::Telves.Comms.Core.Constants.AdresyZarizeni[modul.Typ], 2, 2);
                        if (long_helios > 0)
                        {
                            listVyrC.Add(long_helios.ToString("0000000000"));
                            input_a0 = input_a1 = false;
                            foreach (PARAM.ANALOGDATA analog in modul.OwnerTreeNodeStructure.ListOfAll(t => t.Typ == TYP.ANALOG))
                            {
                                input_a0 |= analog.Vstup.Equals(0);
                                input_a1 |= analog.Vstup.Equals(1);
                            }

                            vyrC = modul.VyrobniCisloTlaku;
                            if (vyrC != 0 & input_a0) listVyrC.Add(vyrC.ToString("0000000000"));
                            vyrC = modul.VyrobniCisloTeploty;
                            if (vyrC != 0 & input_a1) listVyrC.Add(vyrC.ToString("0000000000"));
                        }
                        break;

                    // No Modbus read for this type: the modem battery number from the constant
                    // block and the module's pressure number are added whenever non-zero, without
                    // the analog-input check.
                    case TYP.HWM_RF_MODUL:
                        vyrC = paramKonst.VyrobniCisloBaterieModemu;
                        if (vyrC != 0) listVyrC.Add(vyrC.ToString("0000000000"));
                        vyrC = modul.VyrobniCisloTlaku;
                        if (vyrC != 0) listVyrC.Add(vyrC.ToString("0000000000"));
                        break;
                }
            }            

            return listVyrC;
        }

        /// <summary>
        /// Same constant-block numbers as Vyr_c_zarizeni, but module numbers come from a raw module
        /// table read in one block and decoded record by record.
        /// </summary>
        public static List<string> Vyr_c_zarizeni_Elcor3(USB usb)
        {
            List<string> listVyrC = new List<string>();
            uint vyrC = 0;

            paramKonst = PELMELIO.Pelmelio.ReadSYSTEMDATAKONST(usb);

            vyrC = paramKonst.VyrobniCisloPristroje;
            if (vyrC != 0) listVyrC.Add(vyrC.ToString("0000000000"));
            vyrC = paramKonst.VyrobniCisloDesky;
            if (vyrC != 0) listVyrC.Add(vyrC.ToString("0000000000"));
            vyrC = paramKonst.VyrobniCisloBaterie;
            if (vyrC != 0) listVyrC.Add(vyrC.ToString("0000000000"));

            byte[] allReadData = PELMELIO.Pelmelio.ReadMODULY(usb);
            EEPROM.WRITE_M24C01 wmod = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_MODULU);
            // Parsing starts at byte 5 and skips 2 bytes before each record. Deserialize advances
            // i past the record, which ends the loop once i reaches the data length. One wmod is
            // reused, so its moduleInfo always holds the latest record.
            for (int i = 5; i < allReadData.Length;)
            {
                i += 2;

                wmod.moduleInfo.Deserialize(allReadData, ref i);

                if(wmod.moduleInfo.serialNo != 0)
                {
                    string vyrcis = wmod.moduleInfo.serialNo.ToString("0000000000");
                    listVyrC.Add(vyrcis);

                    // A record with module ID 0xFFFF stops the collection with an exception when
                    // IsIgnoredSN returns true for its number.
                    if (wmod.moduleInfo.moduleID.Equals(0xFFFF) && IsIgnoredSN(vyrcis))
                        throw new Exception("ModuleID = 0xFFFF, informujte oddeleni vyvoje. (Vyrobni cislo " + vyrcis + ")");
                }
            }

            return listVyrC;
        }

        /// <summary>
        /// Same record walk as Vyr_c_zarizeni_Elcor3, but without the battery number and without
        /// the 0xFFFF check.
        /// </summary>
        public static List<string> Vyr_c_zarizeni_ElcorLite(USB usb)
        {
            List<string> listVyrC = new List<string>();
            uint vyrC = 0;

            paramKonst = PELMELIO.Pelmelio.ReadSYSTEMDATAKONST(usb);

            vyrC = paramKonst.VyrobniCisloPristroje;
            if (vyrC != 0) listVyrC.Add(vyrC.ToString("0000000000"));
            vyrC = paramKonst.VyrobniCisloDesky;
            if (vyrC != 0) listVyrC.Add(vyrC.ToString("0000000000"));

            byte[] allReadData = PELMELIO.Pelmelio.ReadMODULY(usb);
            EEPROM.WRITE_M24C01 wmod = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_MODULU);
            for (int i = 5; i < allReadData.Length; )
            {
                i += 2;

                wmod.moduleInfo.Deserialize(allReadData, ref i);

                if (wmod.moduleInfo.serialNo != 0)
                    listVyrC.Add(wmod.moduleInfo.serialNo.ToString("0000000000"));
            }

            return listVyrC;
        }

        /// <summary>
        /// Returns the decoded info of every module record with a non-zero serial number. A new
        /// WRITE_M24C01 is built for each record, unlike in the serial readers, so every list entry
        /// comes from its own instance.
        /// </summary>
        public static List<EEPROM.WRITE_M24C01.T_moduleInfo_ID0> ListIDModulu(USB usb)
        {
            List<EEPROM.WRITE_M24C01.T_moduleInfo_ID0> list = new List<EEPROM.WRITE_M24C01.T_moduleInfo_ID0>();
            EEPROM.WRITE_M24C01 wmod;
            byte[] allReadData = PELMELIO.Pelmelio.ReadMODULY(usb);
            for (int i = 5; i < allReadData.Length; )
            {
                i += 2;
                wmod = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_MODULU);
                wmod.moduleInfo.Deserialize(allReadData, ref i);

                if(wmod.moduleInfo.serialNo != 0) list.Add(wmod.moduleInfo);
            }

            return list;
        }

        /// <summary>
        /// Does nothing when checkBoxOpravar is ticked. Otherwise it reads the POR_CISLO cell of
        /// the current grid row as an integer and stores it through Uloz_do_table with "0" and 0.
        /// int.Parse throws if the cell is not numeric.
        /// </summary>
        public static void SaveCheckpoint()
        {
            if (frm.checkBoxOpravar.Checked) return;
            int rowInBuffer = int.Parse(ObsahBunky("POR_CISLO", frm.idRowGrid));
            frm.Uloz_do_table(rowInBuffer, "0", 0);
        }
    }
}
