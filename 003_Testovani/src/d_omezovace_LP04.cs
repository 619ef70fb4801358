/*
 * Runs the LP04 test sequence on the PPZ190 tester. Parametry detects whether a battery is fitted
 * and whether the board version is above 3, forces the Repase check box off without a battery,
 * zeroes the tester, and then sends each selected, unmeasured grid row to a test method, gated on
 * those two flags. DatCasInic prepares the DS2756 device: it offsets the current register, checks
 * LOCK, writes the serial number, date, stop mode and repair count into the block at 0x20, checks
 * that the current reads zero, and verifies the block by reading it back. Uspor_mod_DS2756 sets
 * and verifies register 0x31 in the same write-then-read pattern. test_s_baterkou and ver_hw_4 are
 * shared class state, set once per Parametry run.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Myarray;
using GenDB;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        /// <summary>
        /// Testy pro omezovace LP04
        /// </summary>
        public static partial class d_omezovace_LP04
        {
            /// <summary>
            /// Passed as the second argument to Curr_decodeDS2756 for both current readings in
            /// DatCasInic.
            /// </summary>
            const double R_1Wire = 0.1175;

            public static void Parametry()
            {
                DataTable tabPar = (DataTable)frm.grid.DataSource;
                try
                {
                    DataRow[] dr = tabPar.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (dr == null || dr.Length.Equals(0)) return;

                    Tester_Open("PPZ190", 10);
                    // Both flags are computed once, before the loop. For example, a
                    // HeliosVER_DPS() result of 4 sets ver_hw_4 and selects the RGB and IZ40 tests
                    // without the OLD suffix, while 3 selects the OLD ones.
                    test_s_baterkou = JeBaterka();
                    ver_hw_4 = HeliosVER_DPS() > 3;

                    // FindControl may return null, and the check below allows for that.
                    CheckBox chb_test_rep = (CheckBox)frm.FindControl("Repase");

                    // vnutim repase do negativu
                    if (chb_test_rep != null && !test_s_baterkou)
                        chb_test_rep.Checked = false;

                    NulujTester(0);

                    foreach (DataRow t in dr)
                    {
                        string param = t["PARAMETR"].ToString();

                        if (string.IsNullOrEmpty(param) || !string.IsNullOrEmpty(Namereno(param)))
                        {
                            continue;
                        }

                        frm.Blikej_gridem(param);

                        switch (param)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            // Repase has no method of its own, because DatCasInic writes both the
                            // DatCasInic row and the Repase row.
                            case "DatCasInic":
                            case "Repase":
                                DatCasInic();
                                break;


                            case "IKL":
                                if (!test_s_baterkou)
                                    IKL();
                                break;
                            case "IKLUM":
                                if (!test_s_baterkou)
                                    IKLUM();
                                break;
                            // testy jen pro dps vyssi verze
                            case "RGB2-C2_MIN":
                            case "RGB2-C2_MAX":
                                if (!test_s_baterkou && ver_hw_4)
                                    RGB2_C2();
                                break;
                            case "RGB1-C1_MIN":
                            case "RGB1-C1_MAX":
                                if (!test_s_baterkou && ver_hw_4)
                                    RGB1_C1();
                                break;
                            // testy jen pro dps nizsi verze
                            case "RGB2-C2_OLD_MIN":
                            case "RGB2-C2_OLD_MAX":
                                if (!test_s_baterkou && !ver_hw_4)
                                    RGB2_C2_OLD();
                                break;
                            case "RGB1-C1_OLD_MIN":
                            case "RGB1-C1_OLD_MAX":
                                if (!test_s_baterkou && !ver_hw_4)
                                    RGB1_C1_OLD();
                                break;

                            case "ROM_MIN":
                            case "ROM_MAX":
                                if (!test_s_baterkou)
                                    ROM();
                                break;

                            case "UBAT_MIN":
                            case "UBAT_MAX":
                                if (!test_s_baterkou)
                                    UBAT();
                                break;
                            case "IZ40_MIN":
                            case "IZ40_MAX":
                                if (!test_s_baterkou && ver_hw_4)
                                    IZ40();
                                break;
                            // testy jen pro dps nizsi verze
                            case "IZ40_OLD_MIN":
                            case "IZ40_OLD_MAX":
                                if (!test_s_baterkou && !ver_hw_4)
                                    IZ40_OLD();
                                break;

                            case "UBAT_B_MIN":
                            case "UBAT_B_MAX":
                                if (test_s_baterkou)
                                    UBAT_B();
                                break;
                            // Unlike the other UBAT cases, UBAT_4B is not gated on the battery
                            // flag.
                            case "UBAT_4B_MIN":
                            case "UBAT_4B_MAX":
                                UBAT_4B();
                                break;


                            case "UGB2":
                            case "IGB2-C2_MIN":
                            case "IGB2-C2_MAX":
                                if (test_s_baterkou)
                                    UGB2_IGB2_C2();
                                break;
                            case "UGB1":
                            case "IGB1-C1_MIN":
                            case "IGB1-C1_MAX":
                                if (test_s_baterkou)
                                    UGB1_IGB1_C1();
                                break;

                            case "IZKRAT_MIN":
                            case "IZKRAT_MAX":
                            case "UC12":
                                if (test_s_baterkou)
                                    IZKRAT_UC12();
                                break;
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }
            }

            static bool JeBaterka()
            {
                double nameno = 0;
                // Reads KANAL1 with MUX2 on _RESET_2, without touching DMUX or the supply. A
                // reading above 2 counts as a battery: 2.5 gives true and 1.9 gives false.
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2._RESET_2, MUX3.OFF, MUX4.OFF, MUX5.OFF, MUX6._TYP_DS2756, MUX7.OFF);
                MNastav(MERVST.KANAL1, 0);
                MCti(out nameno);
                return nameno > 2;
            }

            private static void DatCasInic()
            {
                string param = "DatCasInic";
                EEPROM.WRITE_DS2756_EEPROM_1 PrectenaHodnota = new EEPROM.WRITE_DS2756_EEPROM_1();
                EEPROM.WRITE_DS2756_EEPROM_1 UlozenaHodnota = new EEPROM.WRITE_DS2756_EEPROM_1();

                ZNastav(4.05, 4.05);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2._RESET_1, MUX3._RESET_1, MUX4.UB, MUX5.OFF, MUX6.OFF, MUX7.OFF);
                DMUXNastav(0, 0, 7, 7, 4, 0, 0, 0);


                #region DS2756
                byte[] data;
                // zapis holds three header bytes followed by the record, so Serialize at offset 3
                // fills the rest. In the short writes, index 3 and 4 carry the data. The length
                // given to SProved equals the number of leading bytes filled: 4 for one data byte,
                // 5 for two, and 3 for a command alone.
                byte[] zapis = new byte[3 + UlozenaHodnota.StructSize];
                zapis[0] = 0xCC; // parametr pro RW_1WIRE()
                zapis[1] = 0x6C;
                zapis[2] = 0x33;
                zapis[3] = 0x00;

                // ujistit se, ze v registru 0x33 nic neni
                SProved(Tester.SFUNKCE._1W_Write, 4, 0, zapis, // vymazat proudovy registr
                            out data);
                wait.ms(100);

                ushort[] nactene;

                // Word 9 of the reply holds the raw current value that Curr_decodeDS2756 converts.
                SProved(new ushort[] { 3, 0x31A, 0xCC69, 0x00 }, out nactene); // cteni registru modu
                double proudDS2756 = Curr_decodeDS2756(nactene[9], R_1Wire); // nacitane proudu DS2756 z registru proudu
                zapis[1] = 0x6C; // cislo registru
                zapis[2] = 0x33; // cislo registru
                // Writes the negated step count into register 0x33. For 0.05: 0.05 / 0.015625 =
                // 3.2, ceiling gives 4, negation gives -4, and the unchecked byte cast gives 0xFC.
                // For -0.03: -1.92 rounds up to -1, and negation gives 1.
                zapis[3] = (byte)(int)(Math.Ceiling(proudDS2756 / 0.015625) * -1);

                SProved(Tester.SFUNKCE._1W_Write, 4, 0, zapis,
                            out data);
                zapis[1] = 0x6C;
                zapis[2] = 0x07;
                zapis[3] = 0x7C; // pro LP04

                SProved(Tester.SFUNKCE._1W_Write, 4, 0, zapis, out data);

                zapis[1] = 0x69;
                zapis[2] = 0x07;
                SProved(Tester.SFUNKCE._1W_Write, 3, 20, zapis, out data);
                // The shifted value equals 1 only when bits 7..6 of data[4] are 01. So 0x40 or
                // 0x7F pass, while 0xC0 gives 3 and 0x3F gives 0, and both of those throw.
                if (!(data[4] >> 6).Equals(1))
                    throw new Exception("fce DatCasInic (LOCK!=1)");


                zapis[1] = 0x6C;
                zapis[2] = 0x10;
                zapis[3] = 0x00;
                zapis[4] = 0x00;

                SProved(Tester.SFUNKCE._1W_Write, 5, 0, zapis,
                        out data);

                zapis[1] = 0x69;
                zapis[2] = 0x20;
                // Reads come with 20 as the third argument, and the reply is taken from data[4]
                // onward.
                SProved(Tester.SFUNKCE._1W_Write, 3, 20, zapis, out data);


                // The record starts from the device's current block, so fields not set below,
                // including PocetRepasi, keep their stored values.
                UlozenaHodnota.Deserialize(data, 4);
                #endregion
                UlozenaHodnota.VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
                UlozenaHodnota.DatCasInic = DB.GetServerDateTime(DB.Con);
                UlozenaHodnota.StopMod = 0x55;
                // Boards reporting version 0 get stop mode 0x5A instead of 0x55.
                if (HeliosVER_DPS() == 0)
                    UlozenaHodnota.StopMod = 0x5A;
                UlozenaHodnota.Spotreba = 0x00000000;
                // zapis repasi
                if (test_s_baterkou && ((CheckBox)frm.FindControl("Repase")).Checked)
                    UlozenaHodnota.PocetRepasi++;
                else
                    UlozenaHodnota.PocetRepasi = 0;

                #region DS2756
                // LOCK is checked again right before the record is written.
                zapis[1] = 0x6C;
                zapis[2] = 0x07;
                zapis[3] = 0x7C; // pro LP04
                SProved(Tester.SFUNKCE._1W_Write, 4, 0, zapis, out data);
                zapis[1] = 0x69;
                zapis[2] = 0x07;
                SProved(Tester.SFUNKCE._1W_Write, 3, 20, zapis, out data);
                if (!(data[4] >> 6).Equals(1))
                    throw new Exception("fce DatCasInic (LOCK!=1)");

                zapis[1] = 0x6C;
                zapis[2] = 0x20;
                UlozenaHodnota.Serialize(zapis, 3);
                // Passing zapis.Length sends the header and the whole serialized record in one
                // write.
                SProved(Tester.SFUNKCE._1W_Write, zapis.Length, 0, zapis, out data);

                // zapsat zaznam o testu
                zapis[1] = 0x48;
                zapis[2] = 0x20;

                SProved(Tester.SFUNKCE._1W_Write, 3, 0, zapis, out data);
                // Without a battery, the board is switched off for 500 ms and then on again, with
                // 100 ms to settle, before the current is checked; with a battery, the supply
                // stays on.
                if (!test_s_baterkou)
                {
                    ZNastav(0, 0);
                    wait.ms(500);

                    ZNastav(4.05, 4.05);
                    wait.ms(100);
                }
                SProved(new ushort[] { 3, 0x31A, 0xCC69, 0x1000 }, out nactene);
                proudDS2756 = Curr_decodeDS2756(nactene[9], R_1Wire); // nacitane proudu DS2756 z registru proudu

                double test = Math.Abs(proudDS2756);
                // Rounding through ToString("0.000") means 0.0004 becomes 0.000 and passes, while
                // 0.0006 becomes 0.001 and throws. Both the formatting and the parse use the
                // current culture, so a comma separator works too.
                test = Convert.ToDouble(test.ToString("0.000"));
                if (!test.Equals(0))
                    throw new Exception("Nepodařilo se vynulovat proud. reg. v 1Wire(proudDS2756=" + proudDS2756.ToString("0.000") + ", a má být 0,000A)");

                zapis[1] = 0x69;
                zapis[2] = 0x20;
                SProved(Tester.SFUNKCE._1W_Write, 3, 20, zapis, out data);
                // The block is read again and compared through IsEqual. On a mismatch DatCasInic
                // gets an empty value, while Repase always gets the read-back count.
                PrectenaHodnota.Deserialize(data, 4);
                #endregion
                // porovnani a zapis vysledku
                string vysl = string.Empty;
                if (UlozenaHodnota.IsEqual(PrectenaHodnota))
                    vysl = PrectenaHodnota.DatCasInic.ToString();

                frm.Uloz_do_table(param, vysl);
                frm.Uloz_do_table("Repase", PrectenaHodnota.PocetRepasi.ToString());
            }

            /// <summary>
            /// Uses the same supply setup and LOCK check as DatCasInic. It then writes 0x20 to
            /// register 0x31, sends 0x48 and 0xB8 for that register, reads it back, and throws
            /// unless the shifted value is 1.
            /// </summary>
            static void Uspor_mod_DS2756()
            {
                // Only the first four of the 19 bytes are filled, and the counts passed to SProved
                // never exceed four.
                byte[] zapis = new byte[19];
                zapis[0] = 0xCC;

                ZNastav(4.05, 4.05);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2._RESET_1, MUX3._RESET_1, MUX4.UB, MUX5.OFF, MUX6.OFF, MUX7.OFF);
                DMUXNastav(0, 0, 7, 7, 4, 0, 0, 0);

                // ujistit se, ze je LOCK = 1
                zapis[1] = 0x6C;
                zapis[2] = 0x07;
                zapis[3] = 0x7C; // pro LP04
                byte[] data;
                SProved(Tester.SFUNKCE._1W_Write, 4, 0, zapis, out data);
                zapis[1] = 0x69;
                zapis[2] = 0x07;
                SProved(Tester.SFUNKCE._1W_Write, 3, 20, zapis, out data);
                if (!(data[4] >> 6).Equals(1))
                    throw new Exception("fce Uspor_mod_DS2756(LOCK!=1)");

                zapis[1] = 0x6C;
                zapis[2] = 0x31;
                zapis[3] = 0x20;

                SProved(Tester.SFUNKCE._1W_Write, 4, 0, zapis, out data);

                zapis[1] = 0x48;
                zapis[2] = 0x31;
                SProved(Tester.SFUNKCE._1W_Write, 3, 0, zapis, out data);

                zapis[1] = 0xB8;
                zapis[2] = 0x31;

                SProved(Tester.SFUNKCE._1W_Write, 3, 0, zapis, out data);

                zapis[1] = 0x69;
                zapis[2] = 0x31;
                SProved(Tester.SFUNKCE._1W_Write, 3, 20, zapis, out data);
                // The shifted value equals 1 only when bits 7..5 of data[4] are 001. So 0x20 and
                // 0x3F pass, while 0x60 gives 3 and throws.
                if (!(data[4] >> 5).Equals(1))
                    throw new Exception("fce Uspor_mod_DS2756(PMOD!=1)");
            }
        }
    }
}
