/*
 * Drives the converter test sequence and the helpers it calls. Parametry reads the parameter grid,
 * sets the shared uart flag and the tester name in PPZ, opens the tester and the usbC0 port, and
 * passes each selected row to a routine chosen by parameter name. Most routines follow the same
 * order: NastavKomunikaci routes the bus and powers the unit, a Modbus read or write goes through
 * usbC0 at AdrModul, the result is stored in the table, and OdpojSignal powers down. The DB_*
 * routines build text records from values that earlier rows stored, so their rows must come after
 * those rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.IO;
using Myarray;
using MODBUS;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class d_prevodniku
        {
            public static void Parametry()
            {
                // The grid's data source is cast straight to DataTable; every row lookup and the
                // UART check below run on it.
                DataTable dataTable = (DataTable)frm.grid.DataSource;

                // True when any row is named UART, whether or not it is marked for testing;
                // NastavKomunikaci reads this flag to choose UART or I2C routing.
                uart = dataTable.Select("PARAMETR = 'UART'").Length.Equals(0) ? false : true;
                // Assembly id 2884 gives PPZ393, 2889 gives PPZ316, and any other id falls through
                // to PPZ349.
                PPZ = frm.id_sestava == 2884 ? "PPZ393" : frm.id_sestava == 2889 ? "PPZ316" : "PPZ349";


                // The shielding checkbox is made visible only when IsExist reports an
                // OHM_STINENI_MIN row; nothing here hides it again.
                if (IsExist("OHM_STINENI_MIN")) frm.checkBoxStineni.Visible = true;

                //Pro Etalon-Trim vyzaduji heslo
                if (frm.FindControlCheckBox("checkBox_ETALON_TRIM")?.Checked ?? false)
                {
                    // Heslo 1.level
                    if (GenDB.DB.Heslo(GenDB.Typ_heslo.l1) != 0) throw new Exception("Špatné heslo pro kalibraci ETALONU.");
                }

                // The table is passed by ref, so if ReplaceFW assigns a new table the row
                // selection below runs on that one.
                ReplaceFW(ref dataTable);

                DataRow[] dataSelect;
                try
                {
                    // With the TESTUJ column visible only rows with TESTUJ = 1 are taken;
                    // otherwise the empty filter selects every row, in table order.
                    dataSelect = dataTable.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // This return is inside the try, so the finally still calls Tester_Close even
                    // though nothing was opened for testing.
                    if (dataSelect == null || dataSelect.Length.Equals(0)) return;

                    Tester_Open(PPZ, 10);
                    // All Modbus traffic in the routines below goes through this port, opened at
                    // 38400 baud with DTR raised.
                    usbC0.Open_Desc("PPZ148C0", 38400);
                    usbC0.SetDtr(true);
                    foreach (DataRow dr in dataSelect)
                    {
                        string parametr = dr["PARAMETR"].ToString();

                        // Rows with an empty name or an existing measured value are skipped, so a
                        // rerun continues from where it stopped. A routine that fills several rows
                        // (RD_UP also stores RD_UT) is then not run again for the sibling row once
                        // that row holds a value.
                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr))) continue;

                        frm.Blikej_gridem(parametr);

                        // A name matching no case is passed over without any action or error.
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "PROG_SW":
                                PROG();
                                break;
                            case "VER_SW_CPU":
                                VER_SW_CPU();
                                break;
                            case "CPU_TYPE":
                            case "UART":
                                // These rows only get OK; the UART row's real effect is the uart
                                // flag set at the top.
                                frm.Uloz_do_table(parametr, "OK");
                                break;
                            case "RD_VAR_HW":
                            case "RD_VER_DPS":
                                RD_VAR_HW();
                                break;
                            case "RD_TYPE":
                            case "RD_UNIT":
                                RD_TYPE();
                                break;
                            case "RD_UP":
                            case "RD_UT":
                                RD_UP();
                                break;
                            case "RD_MRANGE_MIN":
                            case "RD_MRANGE_MAX":
                                RD_MRANGE_MIN();
                                break;
                            case "INI1_VARHW":
                            case "INI1_VERDPS":
                                INI1();
                                break;
                            case "INI1_DEFAULT":
                                INI1_DEFAULT();
                                break;
                            case "INI2_PARAM":
                            case "INI2_DEFAULT":
                                INI2();
                                break;
                            case "CH1_2V7_MIN":
                            case "CH1_2V7_MAX":
                            case "CH2_2V7_MIN":
                            case "CH2_2V7_MAX":
                                CH1_2V7_MIN();
                                break;
                            case "CH1_2V8_MIN":
                            case "CH1_2V8_MAX":
                            case "CH2_T_MIN":
                            case "CH2_T_MAX":
                                CH1_2V8_MIN();
                                break;
                            case "STATUS":
                                STATUS();
                                break;
                            case "IKL_MIN":
                            case "IKL_MAX":
                            case "IPR_MIN":
                            case "IPR_MAX":
                                IKL_MIN();
                                break;
                            case "MEAS_MIN":
                            case "MEAS_MAX":
                                MEAS_MIN();
                                break;
                            case "DB_INIC":
                                DB_INIC();
                                break;
                            case "DB_KONTROLA":
                                DB_KONTROLA();
                                break;
                            case "DB_KONTROLA2":
                                DB_KONTROLA2();
                                break;
                            case "RD_SN":
                                RD_SN();
                                break;
                            case "RD_CALIB":
                                RD_CALIB();
                                break;
                            case "RD_DEG_MRANGE_MIN":
                            case "RD_DEG_MRANGE_MAX":
                                RD_DEG_MRANGE_MIN();
                                break;
                            case "WR_DEG_MRANGE_MIN":
                            case "WR_DEG_MRANGE_MAX":
                                WR_DEG_MRANGE_MIN();
                                break;
                            case "WR_DEG_CALIB":
                                WR_DEG_CALIB();
                                break;
                            case "DB_DEGRADACE":
                                DB_DEGRADACE();
                                break;
                            case "ETALON_HW":
                                ETALON_HW();
                                break;
                            case "MEAS":
                                MEAS();
                                break;
                            case "OHM_STINENI_MIN":
                            case "OHM_STINENI_MAX":
                                OHM_STINENI_V2_MIN();
                                break;
                            case "BAR_ACTUAL":
                                BAR_ACTUAL();
                                break;
                            case "ETALON_SN":
                            case "ETALON_MEAS":
                            case "ETALON_MERR_MIN":
                            case "ETALON_MERR_MAX":
                            case "ETALON_TRIM":
                                ETALON_SN();
                                break;
                            case "IZOL_STINENI_MIN":
                                IZOL_STINENI_MIN();
                                break;
                            case "IZOL_POUZDRO_MIN":
                                IZOL_POUZDRO_MIN();
                                break;
                        }
                    }
                }
                finally { Tester_Close(); }
            }




            /// <summary>
            /// Returns the tester to a disconnected state: outputs zeroed, every MUX inactive
            /// except MUX6 set to PWR, and all DMUX channels at 0. Each routine ends with it, so
            /// the next one starts from the same state; the 200 ms wait lets the unit settle.
            /// </summary>
            internal static void OdpojSignal()
            {
                BINNastav(0);

                ZNastav(0, 0);
                MUXNastav(Tester.MUX0.nAKT, Tester.MUX1.nAKT, Tester.MUX2.nAKT, Tester.MUX3.nAKT, Tester.MUX4.nAKT, Tester.MUX5.nAKT, Tester.MUX6.PWR, Tester.MUX7.nAKT);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }

            /// <summary>
            /// Routes the converter's communication lines and powers it before a Modbus exchange.
            /// With uart set, MUX0 goes to UART0 and the first two DMUX channels to 6; otherwise
            /// MUX0 goes to I2C0 and they go to 7. The 100 ms wait comes before any Modbus call
            /// that follows.
            /// </summary>
            internal static void NastavKomunikaci()
            {
                if (uart)
                {
                    MUXNastav(Tester.MUX0.UART0, Tester.MUX1.UART0, Tester.MUX2.nAKT, Tester.MUX3.nAKT, Tester.MUX4.nAKT, Tester.MUX5.nAKT, Tester.MUX6.nAKT, Tester.MUX7.nAKT);
                    DMUXNastav(6, 6, 0, 0, 0, 0, 0, 0);
                }
                else
                {
                    MUXNastav(Tester.MUX0.I2C0, Tester.MUX1.UART0, Tester.MUX2.nAKT, Tester.MUX3.nAKT, Tester.MUX4.nAKT, Tester.MUX5.nAKT, Tester.MUX6.nAKT, Tester.MUX7.nAKT);
                    DMUXNastav(7, 7, 0, 0, 0, 0, 0, 0);
                }
                BINNastav(1);
                ZNastav(3.6, 0);
                wait.ms(100);
            }

            /// <summary>
            /// Writes a register file to the unit. Each line is "address;type;value"; values are
            /// packed into bytes and consecutive registers are merged into one block sent by
            /// ZapisBuffer, so the file costs fewer Modbus writes.
            /// </summary>
            internal static void ZapisZeSouboru(string parametr)
            {
                ci ci;
                // Counts the current 1-based line for the error message at the end.
                int radek = 1;
                ci.buffer = new List<byte>();
                ci.pocatecniAdresaRegistru = 0;
                ci.predchoziAdresaRegistru = 0;
                ci.predchoziPocetBytu = 0;


                try
                {
                    string[] lines = File.ReadAllLines(Application.StartupPath + GetPath(parametr));

                    foreach (string s_radek in lines)
                    {
                        string[] elements = s_radek.Split(';');
                        int adrReg = int.Parse(elements[0]);
                        string typReg = elements[1];
                        string hodnota = elements[2];

                        byte[] buffer = new byte[4];

                        switch (typReg)
                        {
                            case "uint":
                            default:
                                // Unknown type names fall to this default and are written as a
                                // 16-bit register. BitConverter gives little-endian bytes on
                                // common hosts, so the Reverse puts the high byte first.
                                buffer = BitConverter.GetBytes(UInt16.Parse(hodnota));
                                Array.Reverse(buffer);
                                break;
                            case "ulong":
                                // An ulong gives 8 bytes, which count as four registers in the run
                                // check below.
                                buffer = BitConverter.GetBytes(UInt64.Parse(hodnota));
                                Array.Reverse(buffer);
                                break;
                            case "float":
                                // Floats keep the preset 4-byte buffer and are filled by
                                // FloatToBuffPelraro instead of BitConverter.
                                MyArray.FloatToBuffPelraro(buffer, 0, double.Parse(hodnota));
                                break;
                            case "uchar":
                                buffer = BitConverter.GetBytes(Int16.Parse(hodnota));
                                Array.Reverse(buffer);
                                break;
                        }

                        // The byte count also sets how many registers the line covers, at 2 bytes
                        // per register.
                        int pocetByte = buffer.Length;

                        // A line continues the current run when its address equals
                        // predchoziAdresaRegistru plus predchoziPocetBytu/2 and the block stays at
                        // most 54 bytes. Otherwise the block is flushed and a new one starts.
                        // Example: a uint at 4 followed by one at 5 gives 4 + 2/2 = 5, so they
                        // merge; a float at 7 next gives 5 + 1 = 6, not 7, so it starts a new
                        // block.
                        if (ci.buffer.Count.Equals(0))
                        { ci.pocatecniAdresaRegistru = adrReg; CtiBufferDoSeznamu(adrReg, pocetByte, buffer, ref ci); }
                        else if ((ci.predchoziAdresaRegistru + (ci.predchoziPocetBytu / 2)).Equals(adrReg) && (!((ci.buffer.Count + pocetByte) > 54)))
                        { CtiBufferDoSeznamu(adrReg, pocetByte, buffer, ref ci); }
                        else { ZapisBuffer(ref ci); ci.pocatecniAdresaRegistru = adrReg; CtiBufferDoSeznamu(adrReg, pocetByte, buffer, ref ci); }

                        // Values at these addresses are also copied into the table as INI2_*
                        // entries, for whichever file is being written. DB_INIC reads them back
                        // from there.
                        switch (adrReg)
                        {
                            case 4: { frm.Uloz_do_table("INI2_TYPE", hodnota); break; }
                            case 6: { frm.Uloz_do_table("INI2_UNIT", hodnota); break; }
                            case 7: { frm.Uloz_do_table("INI2_ORANGE_MIN", hodnota); break; }
                            case 9: { frm.Uloz_do_table("INI2_ORANGE_MAX", hodnota); break; }
                            case 11: { frm.Uloz_do_table("INI2_MRANGE_MIN", hodnota); break; }
                            case 13: { frm.Uloz_do_table("INI2_MRANGE_MAX", hodnota); break; }
                        }
                        radek++;

                    }

                    // Sends the last block, which the loop leaves unwritten because flushing there
                    // only happens when a new run begins.
                    ZapisBuffer(ref ci);

                }
                catch (Exception) { throw new Exception("error čtení/konverze/zápis z ini souboru(" + parametr + ", radek: " + radek + ")"); }
            }

            /// <summary>
            /// Returns the value column of the first line whose address equals register, or "0"
            /// when no line matches. A line with a non-numeric first column makes int.Parse throw.
            /// </summary>
            static string GetRegModbus(string[] csv_lines, int register)
            {
                string data = "0";
                foreach (string line in csv_lines)
                {
                    string[] elements = line.Split(';');
                    if (int.Parse(elements[0]).Equals(register))
                    {
                        data = elements[2];
                        break;
                    }
                }
                return data;
            }

            /// <summary>
            /// Stores an initialization record for the unit in the database. It combines values
            /// measured earlier in the run with registers read from the INI2_DEFAULT file.
            /// </summary>
            static void DB_INIC()
            {
                // The lookups below throw KeyNotFoundException for any code not listed here, for
                // example a type value of 5.
                Dictionary<int, string> enumTypSenzoru = new Dictionary<int, string>(){  {0,"nezname"}, {1,"tlak abs."}, {2,"tlak rel."}, {16,"teplota"}, };
                Dictionary<int, string> enumJednotky = new Dictionary<int, string>() { { 0, "nezname" }, { 3, "kPa" }, { 32, "C" } };

                string[] csv_lines = File.ReadAllLines(Application.StartupPath + GetPath("INI2_DEFAULT"));
                // These registers pack two 16-bit numbers; the record prints them as quotient and
                // remainder of 65536. Example: 131075 prints as "2 3".
                uint kor_pga_p = uint.Parse(GetRegModbus(csv_lines, 16));
                uint kor_pga_t = uint.Parse(GetRegModbus(csv_lines, 17));

                // The "0" prefix turns an empty value into 0, which maps to "nezname", and leaves
                // other numbers unchanged: "3" parses as 3, which maps to kPa. The Replace calls
                // write decimal commas as dots.
                string poznamka = "[Inicializace]"
                + "\r\nCas=" + DateTime.Now.ToString("G")
                + "\r\nVyrobniCislo=" + frm.txtVyrC.Text
                + "\r\nVerzeHardware=" + Namereno("RD_VAR_HW").Replace(',', '.')
                + "\r\nVerzeSoftware=" + Namereno("VER_SW_CPU").Replace(',', '.')
                + "\r\nTypSenzoru=" + enumTypSenzoru[int.Parse("0" + Namereno("INI2_TYPE"))]
                + "\r\nJednotky=" + enumJednotky[int.Parse("0" + Namereno("INI2_UNIT"))]
                + "\r\nPracovniRozsah=" + Namereno("INI2_ORANGE_MIN") + " " + Namereno("INI2_ORANGE_MAX")
                + "\r\nMericiRozsah=" + Namereno("INI2_MRANGE_MIN") + " " + Namereno("INI2_MRANGE_MAX")
                + "\r\nKorekce zesileni= " + GetRegModbus(csv_lines, 56)
                + "\r\nKorekce offsetu= " + GetRegModbus(csv_lines, 54)
                + "\r\nTlakPGA=" + (kor_pga_p / 65536).ToString() + " " + (kor_pga_p % 65536).ToString()
                + "\r\nTeplotaPGA=" + (kor_pga_t / 65536).ToString() + " " + (kor_pga_t % 65536).ToString()
                + "\r\nSpecPripad= 0"
                + "\r\nKoeficienty1=" + GetRegModbus(csv_lines, 18) + " " + GetRegModbus(csv_lines, 20) + " " + GetRegModbus(csv_lines, 22) + " " + GetRegModbus(csv_lines, 24)
                + " Koeficienty2=" + GetRegModbus(csv_lines, 26) + " " + GetRegModbus(csv_lines, 28) + " " + GetRegModbus(csv_lines, 30) + " " + GetRegModbus(csv_lines, 32)
                + " Koeficienty3=" + GetRegModbus(csv_lines, 34) + " " + GetRegModbus(csv_lines, 36) + " " + GetRegModbus(csv_lines, 38) + " " + GetRegModbus(csv_lines, 40)
                + " Koeficienty4=" + GetRegModbus(csv_lines, 42) + " " + GetRegModbus(csv_lines, 44) + " " + GetRegModbus(csv_lines, 46) + " " + GetRegModbus(csv_lines, 48)
                + "\r\n";

                // uint.Parse throws if the serial-number box is empty or not numeric, before
                // anything is stored.
                GenDB.DB.UlozCidla(frm.result, uint.Parse(frm.txtVyrC.Text), "Inicializace", poznamka);
                frm.Uloz_do_table("DB_INIC", "OK");
            }
            /// <summary>
            /// Stores a test-check record in the database. Each line prints a value from an earlier
            /// row and OK or Chyba according to Stav for that row.
            /// </summary>
            static void DB_KONTROLA()
            {
                Dictionary<int, string> enumTypSenzoru = new Dictionary<int, string>(){  {0,"nezname"}, {1,"tlak abs."}, {2,"tlak rel."}, {16,"teplota"},  };
                Dictionary<int, string> enumJednotky = new Dictionary<int, string>() { { 0, "nezname" }, { 3, "kPa" }, { 32, "C" } };

                string poznamka = "[Kontrola na testeru]"
                + "\r\nCas=" + DateTime.Now.ToString("G") + ""
                + "\r\nV.č. " + frm.txtVyrC.Text + ", " + enumTypSenzoru[int.Parse("0" + Namereno("RD_TYPE"))]
                + "\r\nTlak HW = " + Namereno("RD_UP").Replace(',', '.') + " " + (Stav("RD_UP") ? "OK" : "Chyba")
                + "\r\nTlak HW = " + Namereno("RD_UT").Replace(',', '.') + " " + (Stav("RD_UT") ? "OK" : "Chyba")
                + "\r\nKlidová spotřeba = " + Namereno("IKL_MIN").Replace(',', '.') + " " + Jednotka("IKL_MIN") + " " + (Stav("IKL_MIN") ? "OK" : "Chyba")
                + "\r\nSpotřeba při měření = " + Namereno("IPR_MIN").Replace(',', '.') + " " + Jednotka("IPR_MIN") + " " + (Stav("IPR_MIN") ? "OK" : "Chyba")
                + "\r\nRozsah " + Namereno("RD_MRANGE_MIN") + " - " + Namereno("RD_MRANGE_MAX") + " " + enumJednotky[int.Parse("0" + Namereno("RD_UNIT"))]
                + "\r\nZměřeno P = " + Namereno("MEAS_MIN").Replace(',', '.') + " " + enumJednotky[int.Parse("0" + Namereno("RD_UNIT"))] + " " + (Stav("MEAS_MIN") ? "OK" : "Chyba")
                + "\r\n";

                GenDB.DB.UlozCidla(frm.result, uint.Parse(frm.txtVyrC.Text), "Kontrola na testeru", poznamka);
                frm.Uloz_do_table("DB_KONTROLA", "OK");
            }
            /// <summary>
            /// Same record as DB_KONTROLA plus a one-line table giving the measured pressure and
            /// its error.
            /// </summary>
            static void DB_KONTROLA2()
            {
                Dictionary<int, string> enumTypSenzoru = new Dictionary<int, string>(){  {0,"nezname"}, {1,"tlak abs."}, {2,"tlak rel."}, {16,"teplota"},  };
                Dictionary<int, string> enumJednotky = new Dictionary<int, string>() { { 0, "nezname" }, { 3, "kPa" }, { 32, "C" } };

                // Vypocet chyby na cidle
                double etalonHW = 0;
                double chyba = 100 * Convert.ToDouble(Namereno("MEAS")) / Convert.ToDouble(Namereno("RD_MRANGE_MAX"));
                if (IsExist("ETALON_HW"))
                {
                    etalonHW = Convert.ToDouble(Namereno("ETALON_HW"));
                    chyba = 100 * (Convert.ToDouble(Namereno("MEAS")) - Convert.ToDouble(Namereno("ETALON_HW"))) / Convert.ToDouble(Namereno("ETALON_HW"));
                }

                string poznamka = "[Kontrola na testeru]"
                + "\r\nCas=" + DateTime.Now.ToString("G") + ""
                + "\r\nV.č. " + frm.txtVyrC.Text + ", " + enumTypSenzoru[int.Parse("0" + Namereno("RD_TYPE"))]
                + "\r\nTlak HW = " + Namereno("RD_UP").Replace(',', '.') + " " + (Stav("RD_UP") ? "OK" : "Chyba")
                + "\r\nTlak HW = " + Namereno("RD_UT").Replace(',', '.') + " " + (Stav("RD_UT") ? "OK" : "Chyba")
                + "\r\nKlidová spotřeba = " + Namereno("IKL_MIN").Replace(',', '.') + " " + Jednotka("IKL_MIN") + " " + (Stav("IKL_MIN") ? "OK" : "Chyba")
                + "\r\nSpotřeba při měření = " + Namereno("IPR_MIN").Replace(',', '.') + " " + Jednotka("IPR_MIN") + " " + (Stav("IPR_MIN") ? "OK" : "Chyba")
                + "\r\nRozsah " + Namereno("RD_MRANGE_MIN") + " - " + Namereno("RD_MRANGE_MAX") + " " + enumJednotky[int.Parse("0" + Namereno("RD_UNIT"))]
                + "\r\nZměřeno P = " + Namereno("MEAS").Replace(',', '.') + " " + enumJednotky[int.Parse("0" + Namereno("RD_UNIT"))] + " " + (Stav("MEAS_MIN") ? "OK" : "Chyba")

                + "\r\n"
                + "\r\n Tepl[°C] Tlak[kPa] TlakX[kPa]   ChybaP"
                + "\r\n       25 " + etalonHW.ToString("0.##").Replace(',', '.').PadLeft(9) + " " + Namereno("MEAS").Replace(',', '.').PadLeft(10) + " " + chyba.ToString("0.##").Replace(',', '.').PadLeft(8);

                // The record is stored under the same "Kontrola na testeru" heading as
                // DB_KONTROLA; only the table's status entry differs.
                GenDB.DB.UlozCidla(frm.result, uint.Parse(frm.txtVyrC.Text), "Kontrola na testeru", poznamka);
                frm.Uloz_do_table("DB_KONTROLA2", "OK");
            }

            /// <summary>
            /// Flashes firmware. Every MUX is disconnected, the unit is powered on pin setting
            /// 2049, and the programmer is run with the file named in the PATH cell of the current
            /// grid row.
            /// </summary>
            static void PROG()
            {
                string parametr = "PROG_SW";
                MUXNastav(Tester.MUX0.nAKT, Tester.MUX1.nAKT, Tester.MUX2.nAKT, Tester.MUX3.nAKT, Tester.MUX4.nAKT, Tester.MUX5.nAKT, Tester.MUX6.nAKT, Tester.MUX7.nAKT);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                BINNastav(2049);
                ZNastav(3.6, 0);
                wait.ms(100);
                // Any other CPU_TYPE leaves MspListIndex at whatever value it held before.
                switch (Hodnota("CPU_TYPE"))
                {
                    case "MSP430F2272": MspListIndex = 88; break;
                    case "MSP430G2513": MspListIndex = 296; break;
                }

                // frm.idRowGrid selects the row, so the PATH must be in the row the grid currently
                // points at.
                string path = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                USBFLASHPRO430.USBFlashPro430.Run(new object[] { "ProgMSP_SBW", path, MspListIndex });
                // The programmer's report is only printed to the monitor; OK is stored on the next
                // line without reading it.
                MonitorPrint(USBFLASHPRO430.USBFlashPro430.report);
                

                frm.Uloz_do_table(parametr, "OK");

                OdpojSignal();
            }

            /// <summary>
            /// Reads register 1 and formats its two bytes as major.minor with a two-digit minor:
            /// bytes 2 and 5 give "2.05".
            /// </summary>
            static void VER_SW_CPU()
            {
                string parametr = "VER_SW_CPU";

                byte[] returndata = new byte[2];
                NastavKomunikaci();
                Modbus.CtiRegModbus(usbC0, out returndata, AdrModul, (ushort)1, (ushort)1, false, 2);
                frm.Uloz_do_table(parametr, string.Format("{0}.{1:00}", returndata[0], returndata[1]));

                OdpojSignal();
            }
            /// <summary>
            /// Register 0 holds two values: its first byte is stored as RD_VAR_HW and its second as
            /// RD_VER_DPS, so one call fills both rows.
            /// </summary>
            static void RD_VAR_HW()
            {
                string parametr = "RD_VAR_HW";

                byte[] returndata = new byte[2];
                NastavKomunikaci();
                Modbus.CtiRegModbus(usbC0, out returndata, AdrModul, (ushort)0, (ushort)1, false, 2);
                frm.Uloz_do_table(parametr, returndata[0].ToString());
                frm.Uloz_do_table("RD_VER_DPS", returndata[1].ToString());

                OdpojSignal();
            }
            /// <summary>
            /// Reads registers 4 and 6 as 16-bit numbers, first byte high: bytes 0 and 16 give 16.
            /// DB_KONTROLA looks these codes up as sensor type and unit.
            /// </summary>
            static void RD_TYPE()
            {
                string parametr = "RD_TYPE";

                byte[] returndata = new byte[2];
                NastavKomunikaci();
                Modbus.CtiRegModbus(usbC0, out returndata, AdrModul, (ushort)4, (ushort)1, false, 2);
                double value = returndata[0] * 256 + returndata[1];
                frm.Uloz_do_table(parametr, value.ToString());

                parametr = "RD_UNIT";
                Modbus.CtiRegModbus(usbC0, out returndata, AdrModul, (ushort)6, (ushort)1, false, 2);
                value = returndata[0] * 256 + returndata[1];
                frm.Uloz_do_table(parametr, value.ToString());

                OdpojSignal();
            }
            /// <summary>
            /// The StartOdmer coil starts a measurement, and the 200 ms wait comes before reading
            /// the UP and UT results as floats.
            /// </summary>
            static void RD_UP()
            {
                string parametr = "RD_UP";

                NastavKomunikaci();
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.StartOdmer, true, 1);
                wait.ms(200);
                double value;
                Modbus.CtiRegModbusPelraro(usbC0, out value, AdrModul, regMSP.UP, 2);
                frm.Uloz_do_table(parametr, value.ToString(), 2);

                Modbus.CtiRegModbusPelraro(usbC0, out value, AdrModul, regMSP.UT, 2);
                frm.Uloz_do_table("RD_UT", value.ToString(), 2);

                OdpojSignal();
            }
            /// <summary>
            /// Compares the serial number held in registers 2–3 with the one typed on the form.
            /// </summary>
            static void RD_SN()
            {
                string parametr = "RD_SN";

                long returndata = 0;
                NastavKomunikaci();
                Modbus.CtiRegModbus(usbC0, out returndata, AdrModul, (ushort)2, (ushort)2, 2);

                frm.Uloz_do_table(parametr, long.Parse(frm.txtVyrC.Text) == returndata ? "OK" : "ERR");
                // On mismatch ERR is stored and the exception ends the whole test loop;
                // Parametry's finally closes the tester, and OdpojSignal is not reached.
                if (!Stav(parametr)) throw new Exception("Výrobní čísla se neshodují! Predtím zapsané " + returndata + " je špatné.");

                OdpojSignal();
            }
            /// <summary>
            /// Reads the measuring range from registers 11 and 13, the addresses ZapisZeSouboru
            /// copies into INI2_MRANGE_MIN and INI2_MRANGE_MAX.
            /// </summary>
            static void RD_MRANGE_MIN()
            {
                string parametr = "RD_MRANGE_MIN";

                NastavKomunikaci();

                double returndata;
                Modbus.CtiRegModbusPelraro(usbC0, out returndata, AdrModul, 11, 2);
                frm.Uloz_do_table(parametr, returndata.ToString());

                parametr = "RD_MRANGE_MAX";
                Modbus.CtiRegModbusPelraro(usbC0, out returndata, AdrModul, 13, 2);
                frm.Uloz_do_table(parametr, returndata.ToString());

                OdpojSignal();
            }
            /// <summary>
            /// Writes the factory identification: hardware variant and DPS version into register 0,
            /// and the serial number into registers 2–3, then saves to EEPROM.
            /// </summary>
            static void INI1()
            {
                string parametr = "INI1_VARHW";

                string dps_vers;
                // The INI1_VERDPS value picks the DPS version source: "RD_VER_DPS" takes the value
                // read from the unit, "DPS" asks HeliosVER_DPS, and anything else is used as the
                // number itself.
                switch (Hodnota("INI1_VERDPS"))
                {
                    case "RD_VER_DPS": dps_vers = Namereno("RD_VER_DPS"); break;
                    case "DPS": dps_vers = HeliosVER_DPS().ToString(); break;
                    default: dps_vers = Hodnota("INI1_VERDPS"); break;
                }

                // Convert.ToByte throws for non-numeric text or values above 255. Values from 101
                // to 255 make the operator enter the version, with 10 offered in the dialog;
                // cancelling aborts the test.
                if (Convert.ToByte(dps_vers) > 100)
                {
                    var frm2 = new MessageBoxInput("10");
                    if (frm2.ShowDialog() != DialogResult.OK) throw new Exception("Je nutne vyplnit DPS");
                    dps_vers = frm2.inputBox.Text;
                }

                NastavKomunikaci();
                // The operator's entry is converted only here, so a non-byte entry throws at this
                // point.
                byte[] iadata = new byte[2] { Convert.ToByte(Hodnota("INI1_VARHW")), Convert.ToByte(dps_vers) };
                Modbus.ZapisRegModbus(usbC0, iadata, regMSP.heslo, (byte)AdrModul, 0, (byte)1, SECTION.Tovarni, 4);

                Modbus.ZapisRegModbus(usbC0, long.Parse(frm.txtVyrC.Text), regMSP.heslo, (byte)AdrModul, 2, (byte)2, SECTION.Tovarni, 4);
                // The WriteEEPROM coil saves the written registers; the 200 ms wait comes before
                // power is cut by ZNastav.
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true, 1);
                wait.ms(200);
                ZNastav(0, 0);
                frm.UlozNamereno(parametr, Hodnota(parametr), 0);
                frm.UlozNamereno("INI1_VERDPS", dps_vers, 0);

                OdpojSignal();
            }
            /// <summary>
            /// Writes the serial number and both register files, then changes the user and service
            /// passwords, then saves to EEPROM.
            /// </summary>
            static void INI2()
            {
                string parametr = "INI2_PARAM";
                byte[] iadata = new byte[4];

                NastavKomunikaci();
                Modbus.ZapisRegModbus(usbC0, long.Parse(frm.txtVyrC.Text), regMSP.heslo, (byte)AdrModul, 2, (byte)2, SECTION.Tovarni, 4);
                ZapisZeSouboru(parametr);
                frm.Uloz_do_table(parametr, "OK");

                parametr = "INI2_DEFAULT";
                ZapisZeSouboru(parametr);
                // Writing must be enabled again before each write to the heslo register; each
                // write is followed by its coil, first ChangeUserPassword and then
                // ChangeServicePassword.
                Modbus.PovolZapisModbus(usbC0, AdrModul, regMSP.heslo, SECTION.Tovarni, 2);
                Modbus.ZapisRegModbus(usbC0, iadata, (byte)AdrModul, regMSP.heslo, (byte)2, 2);

                Modbus.FSCoilModbus(usbC0, AdrModul, CA.ChangeUserPassword, true, 1);
                Modbus.PovolZapisModbus(usbC0, AdrModul, regMSP.heslo, SECTION.Tovarni, 2);
                Modbus.ZapisRegModbus(usbC0, iadata, (byte)AdrModul, regMSP.heslo, (byte)2, 2);

                Modbus.FSCoilModbus(usbC0, AdrModul, CA.ChangeServicePassword, true, 1);

                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true, 1);
                wait.ms(200);
                ZNastav(0, 0);
                // The extra second after power-off comes before OdpojSignal reconnects anything.
                wait.ms(1000);

                frm.Uloz_do_table(parametr, "OK");

                OdpojSignal();
            }
            /// <summary>
            /// Writes the INI1_DEFAULT register file and saves it to EEPROM, with the same
            /// power-off and waits as INI2.
            /// </summary>
            static void INI1_DEFAULT()
            {

                string parametr = "INI1_DEFAULT";
                // iadata is never used in this routine.
                byte[] iadata = new byte[4];

                NastavKomunikaci();

                ZapisZeSouboru(parametr);


                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true, 1);
                wait.ms(200);
                ZNastav(0, 0);
                wait.ms(1000);

                frm.Uloz_do_table(parametr, "OK");

                OdpojSignal();
            }
            /// <summary>
            /// Reads the raw UP and UT values and scales them to volts against 2.7. UP is further
            /// divided by 4: raw 65535 gives 0.675. UT is not: raw 32768 gives about 1.35.
            /// </summary>
            static void CH1_2V7_MIN()
            {
                string parametr = "CH1_2V7_MIN";

                NastavKomunikaci();
                wait.ms(1000);

                double returndata;
                Modbus.CtiRegModbusPelraro(usbC0, out returndata, AdrModul, regMSP.UP, 2);
                returndata = 2.7 / 65535 * returndata / 4;
                frm.Uloz_do_table(parametr, returndata.ToString(), 2);

                // The same value fills the MIN and MAX rows, so it is checked against both limits.
                frm.Uloz_do_table("CH1_2V7_MAX", returndata.ToString(), 2);

                parametr = "CH2_2V7_MIN";

                Modbus.CtiRegModbusPelraro(usbC0, out returndata, AdrModul, regMSP.UT, 2);
                returndata = 2.7 / 65535 * returndata;
                frm.Uloz_do_table(parametr, returndata.ToString(), 2);
                frm.Uloz_do_table("CH2_2V7_MAX", returndata.ToString(), 2);

                OdpojSignal();
            }
            /// <summary>
            /// Same as CH1_2V7_MIN with a 2.8 scale for UP. The UT channel is instead checked as a
            /// temperature against a reference sensor read by the tester.
            /// </summary>
            static void CH1_2V8_MIN()
            {
                string parametr = "CH1_2V8_MIN";

                NastavKomunikaci();
                wait.ms(1000);
                double returndata;
                Modbus.CtiRegModbusPelraro(usbC0, out returndata, AdrModul, regMSP.UP, 2);
                returndata = 2.8 / 65535 * returndata / 4;
                frm.Uloz_do_table(parametr, returndata.ToString(), 2);

                frm.Uloz_do_table("CH1_2V8_MAX", returndata.ToString(), 2);

                parametr = "CH2_T_MIN";
                // Switches the measuring input to MerVstSTM32 before TeplCti reads the reference
                // temperature; the result is cast to float.
                MNastav(Tester.MERVST.MerVstSTM32, 0);
                returndata = (float)TeplCti();

                // Limits are set to ±3 around the reference: 24.0 gives 21.0 and 27.0.
                ZapisHodnotu(parametr, returndata - 3, 3);
                ZapisHodnotu("CH2_T_MAX", returndata + 3, 3);

                Modbus.CtiRegModbusPelraro(usbC0, out returndata, AdrModul, regMSP.UT, 2);
                // UT is divided by 256 to give degrees: raw 6400 gives 25.0, inside those limits.
                returndata = returndata / 256;
                frm.Uloz_do_table(parametr, returndata.ToString(), 2);
                frm.Uloz_do_table("CH2_T_MAX", returndata.ToString(), 2);

                OdpojSignal();
            }
            /// <summary>
            /// Waits one second, then powers the unit and reads the status register. Only the bits
            /// set in the STATUS_MASK row are kept.
            /// </summary>
            static void STATUS()
            {
                string parametr = "STATUS";
                long returndata = 0;
                wait.ms(1000);
                NastavKomunikaci();
                Modbus.CtiRegModbus(usbC0, out returndata, AdrModul, regMSP.status, (ushort)1, 2);
                // The mask is parsed as a decimal number: status 15 with mask 3 gives 3, which is
                // stored as the STATUS value.
                returndata = returndata & long.Parse(Hodnota("STATUS_MASK"));
                frm.Uloz_do_table("STATUS_MASK", "OK");
  
                
                frm.Uloz_do_table(parametr, returndata.ToString());

                OdpojSignal();
            }
        }
    }
}
