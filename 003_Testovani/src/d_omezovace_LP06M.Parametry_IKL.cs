/*
 * Runs a set of named measurements on a device under test through a tester and writes each result
 * into the form's table. Parametry walks the grid rows chosen for testing, skips rows that already
 * have a value, and sends each parameter name to a routine; many routines serve several names and
 * store all of the ones shown here. Each routine follows the same pattern: set the supply with
 * ZNastav, route signals with MUXNastav and DMUXNastav, set outputs with BINNastav and the meter
 * range with MNastav, wait, read one value or an average, scale it, and call Uloz_do_table. A
 * battery check made once at the start splits the names into a group that needs a battery and a
 * group that must run without one, and a mismatch throws. Several routines also talk to the DS2756
 * over 1-Wire through SProved.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class d_omezovace_LP06
        {
            /// <summary>
            /// Measures a reference current with the tester, reads the current reported by the
            /// DS2756, and stores the reference plus the difference between the two. It needs the
            /// no-battery setup, because it recalibrates the supply, and it returns with
            /// BINNastav(0) but leaves the supply at the corrected setpoint.
            /// </summary>
            private static void IZ20()
            {
                string parametr = "IZ20_1W_ETAL";
                double korekce = 0;
                double napeti = 0;
                double proud = 0;

                Testy.ZNastav(3.7, 0.000);
                Testy.MNastav(Tester.MERVST.Proud120A, (int)(0.000));                                                             // proudovy shunt nastav v mA
                Testy.MUXNastav(Tester.MUX0.m, Tester.MUX1.m, Tester.MUX2.Z120, Tester.MUX3.m, Tester.MUX4.m, Tester.MUX5.m, Tester.MUX6.A, Tester.MUX7.m);            // GB1, UGB2
                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                Testy.BINNastav(32);
                Testy.wait.ms(300);

                // The averaged reading taken at a nominal 3.7 supply is passed to KalibraceU, and
                // the setpoint it returns replaces 3.7, so the reference reading below is taken at
                // the corrected supply.
                Testy.CtiPrumer(out proud, 100, 500);
                korekce = Testy.KalibraceU(3.7, proud, 1);

                Testy.ZNastav(korekce, 0.000);
                Testy.wait.ms(100);
                Testy.MUXNastav(Tester.MUX0.m, Tester.MUX1.m, Tester.MUX2.Z120, Tester.MUX3.m, Tester.MUX4.m, Tester.MUX5.m, Tester.MUX6.A, Tester.MUX7.m);            // GB1, UGB2
                Testy.DMUXNastav(0, 0, 6, 0, 0, 0, 4, 0);
                Testy.BINNastav(34);
                Testy.wait.ms(100);
                Testy.CtiPrumer(out napeti, 100, 1000);
                // The reading is scaled by the fixed divisor 160, for example 1.6 gives 0.01; the
                // unrounded result is stored as IZ20_1W_ETAL and is also used for the difference
                // below.
                double IZ20_1W_ETAL = napeti / 160;

                Testy.frm.Uloz_do_table(parametr, IZ20_1W_ETAL.ToString(), 3);

                parametr = "IZ20_1W_MIN";

                Testy.MUXNastav(Tester.MUX0.m, Tester.MUX1.m, Tester.MUX2.E, Tester.MUX3.E, Tester.MUX4.D, Tester.MUX5.m, Tester.MUX6.A, Tester.MUX7.m);             //UBAT_B_TP
                Testy.DMUXNastav(0, 0, 7, 7, 4, 0, 0, 0);    
                Testy.wait.ms(300);
                
                // The same fixed request is used in UBAT_B and DatCasInic; word 9 of the reply is
                // decoded as current, with R_1Wire as the second argument.
                ushort[] zprava = new ushort[] { 3, 794, 52329, 0 };
                ushort[] odpoved_ushort;
                Testy.SProved(zprava, out odpoved_ushort);
                double proudDS2756 = Testy.Curr_decodeDS2756(odpoved_ushort[9], R_1Wire);

                // The stored value is the tester reference minus the DS2756 reading, for example
                // 0.0100 - 0.0094 = 0.0006; a negative result means the device reads high.
                double IZ20_1W_MIN = IZ20_1W_ETAL - proudDS2756;

                Testy.BINNastav(0);

                Testy.frm.Uloz_do_table(parametr, IZ20_1W_MIN.ToString(), 3);

                // The same value is written under both the MIN and MAX names, so one call fills
                // all three rows that Parametry maps to this routine.
                Testy.frm.Uloz_do_table("IZ20_1W_MAX", IZ20_1W_MIN.ToString(), 3);
            }

            /// <summary>
            /// Reads the battery voltage that the DS2756 reports (reply word 8, decoded by
            /// Volts_decodeDS2756) over the UBAT_B_TP route and stores it under both UBAT_B names.
            /// It is only reached when a battery is present.
            /// </summary>
            private static void UBAT_B()
            {
                string parametr = "UBAT_B_MIN";

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.m, Tester.MUX1.m, Tester.MUX2.E, Tester.MUX3.E, Tester.MUX4.D, Tester.MUX5.m, Tester.MUX6.m, Tester.MUX7.m);             //UBAT_B_TP
                Testy.DMUXNastav(0, 0, 7, 7, 4, 0, 0, 0);  
                Testy.wait.ms(200);

                ushort[] zprava = new ushort[] { 3, 794, 52329, 0 };
                ushort[] odpoved_ushort;
                Testy.SProved(zprava, out odpoved_ushort);
                double UBAT_B =  Testy.Volts_decodeDS2756(odpoved_ushort[8]);

                Testy.frm.Uloz_do_table(parametr, UBAT_B.ToString(), 3);

                Testy.frm.Uloz_do_table("UBAT_B_MAX", UBAT_B.ToString(), 3);
            }

            /// <summary>
            /// Takes two averaged readings with a battery fitted: first the voltage on the 120 A
            /// range with all demux channels at 0, then the reading on the 10 A range through
            /// MUX2.D with demux channel 7 set to 1. The second reading is divided by 8 and stored
            /// under both IGB2-C6 names.
            /// </summary>
            private static void UGB2_IGB2_C6()
            {
                string parametr = "UGB2";
                double napeti = 0;
                
                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.m, Tester.MUX1.m, Tester.MUX2.Z120, Tester.MUX3.m, Tester.MUX4.m, Tester.MUX5.m, Tester.MUX6.A, Tester.MUX7.m);            // GB1, UGB2
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.Proud120A, (int)(0));                                                    
                Testy.wait.ms(200);

                Testy.CtiPrumer(out napeti, 100, 1000);
                double UGB2 = napeti;

                Testy.frm.Uloz_do_table(parametr, UGB2.ToString(), 3);
                parametr = "IGB2-C6_MIN";

                // The route and range change before the second reading and are followed by a 200
                // ms wait, so the averaged current is not taken while the relays and range are
                // still settling.
                Testy.MUXNastav(Tester.MUX0.m, Tester.MUX1.m, Tester.MUX2.D, Tester.MUX3.m, Tester.MUX4.m, Tester.MUX5.m, Tester.MUX6.A, Tester.MUX7.m);            // UGB2_IGB2_C6
                Testy.MNastav(Tester.MERVST.Proud10A, (int)(0));
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                Testy.wait.ms(200);

                Testy.CtiPrumer(out napeti, 100, 1000);
            
                double IGB2_C6 = napeti;
                // The 10 A range reading is scaled by 1/8, for example 0.40 gives 0.05; only the
                // scaled value is stored.
                double IGB2 = IGB2_C6 / 8;

                Testy.frm.Uloz_do_table(parametr, IGB2.ToString(), 3);

                Testy.frm.Uloz_do_table("IGB2-C6_MAX", IGB2.ToString(), 3);
            }

            /// <summary>
            /// Does the same as UGB2_IGB2_C6, except that demux channel 3 is set to 2 for both
            /// readings and the waits are 300 ms; its first route and setting match the ones
            /// JeBaterka uses to detect the battery.
            /// </summary>
            private static void UGB1_IGB1_C6()
            {
                string parametr = "UGB1";
                double napeti = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.m, Tester.MUX1.m, Tester.MUX2.Z120, Tester.MUX3.m, Tester.MUX4.m, Tester.MUX5.m, Tester.MUX6.A, Tester.MUX7.m);            // GB1, UGB2
                Testy.DMUXNastav(0, 0, 2, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.Proud120A, (int)(0));
                Testy.wait.ms(300);

                Testy.CtiPrumer(out napeti, 100, 1000);
                double UGB1 = napeti;

                Testy.frm.Uloz_do_table(parametr, UGB1.ToString(), 3);
                parametr = "IGB1-C6_MIN";

                Testy.MUXNastav(Tester.MUX0.m, Tester.MUX1.m, Tester.MUX2.D, Tester.MUX3.m, Tester.MUX4.m, Tester.MUX5.m, Tester.MUX6.A, Tester.MUX7.m);             // UGB2_IGB2_C6
                Testy.DMUXNastav(0, 0, 2, 0, 0, 0, 1, 0);
                Testy.MNastav(Tester.MERVST.Proud10A, (int)(0));
                Testy.wait.ms(300);

                Testy.CtiPrumer(out napeti, 100, 1000);
                double IGB1_C6 = napeti;
                // Scaled by 1/8 in the same way as IGB2, for example 0.80 gives 0.10.
                double IGB1 = IGB1_C6 / 8;

                Testy.frm.Uloz_do_table(parametr, IGB1.ToString(), 3);

                Testy.frm.Uloz_do_table("IGB1-C6_MAX", IGB1.ToString(), 3);
            }

            /// <summary>
            /// Measures a short-circuit reading while BINNastav(1) is active, then measures UC6 on
            /// a second route, and only then turns the output off. This ordering keeps output 1 on
            /// for both readings.
            /// </summary>
            private static void IZKRAT_UC6()
            {
                string parametr = "IZKRAT_MIN";
                double napeti = 0;

                Testy.MUXNastav(Tester.MUX0.m, Tester.MUX1.m, Tester.MUX2.C, Tester.MUX3.m, Tester.MUX4.m, Tester.MUX5.m, Tester.MUX6.C, Tester.MUX7.m);            // IZKRAT_UC6
                Testy.DMUXNastav(0, 0, 5, 0, 0, 0, 3, 0);
                Testy.MNastav(Tester.MERVST.Proud120A, (int)(0));
                Testy.BINNastav(1);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out napeti, 100, 500);

                // The averaged reading is divided by 3.522, for example 7.044 gives 2.0; the
                // result is written to both IZKRAT names before the route is switched.
                double IZKRAT = (napeti / 3.522);

                Testy.frm.Uloz_do_table(parametr, IZKRAT.ToString(), 3);
                Testy.frm.Uloz_do_table("IZKRAT_MAX", IZKRAT.ToString(), 3);
                parametr = "UC6";

                // Switches to the Z120 route with demux channel 3 set to 1 and takes the UC6
                // average at once; the value is stored unscaled.
                Testy.MUXNastav(Tester.MUX0.m, Tester.MUX1.m, Tester.MUX2.Z120, Tester.MUX3.m, Tester.MUX4.m, Tester.MUX5.m, Tester.MUX6.A, Tester.MUX7.m);            // IZKRAT_UC6
                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                Testy.CtiPrumer(out napeti, 100, 500);

                Testy.BINNastav(0);
                Testy.frm.Uloz_do_table(parametr, napeti.ToString(), 3);
            }

           
        }

        public static partial class d_omezovace_LP06M
        {
            static bool test_s_baterkou;    // je-li test_s_baterkou true, test bez baterii neprobiha, jinak probiha pouze test bez baterii

            #region definice
            /// <summary>
            /// Passed as the second argument of Curr_decodeDS2756 in IZ20; DatCasInic passes 1 in
            /// that place.
            /// </summary>
            private const double R_1Wire = 0.1;

            /// <summary>
            /// Entry point for this test set. It gathers the rows to test, opens the tester,
            /// detects the battery once, and then runs the routine for each row's parameter. Any
            /// exception stops the loop and leaves the remaining rows untested, but the finally
            /// block still closes the tester.
            /// </summary>
            public static void Parametry()
            {
                // The grid must be bound to a DataTable; any other DataSource makes this cast
                // throw before the try block is entered, so the tester is never opened.
                DataTable d = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are selected;
                    // an empty filter string makes DataTable.Select return every row.
                    DataRow[] rows = d.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Returns before the tester is opened when nothing is selected, so
                    // Tester_Close in finally runs on a tester that was not opened.
                    if ((rows == null) || (rows.Length.Equals(0))) return;

                    Tester_Open("PPZ231", 10);
                    // The battery is detected only once per run, and the result sets which branch
                    // of every guard in the switch applies to all rows.
                    test_s_baterkou = JeBaterka();
                    CheckBox repase = (CheckBox)frm.FindControl("Repase");
                    if (repase != null)
                        if (!test_s_baterkou) repase.Checked = false;     // pri testu bez baterky nesmi byt zakrtnuto REPASE

                    NulujTester(0);

                    foreach (DataRow dr in rows)
                    {
                        string parametr = dr["PARAMETR"].ToString();
                        // Skips unnamed rows and rows that Namereno already reports a value for.
                        // This is what can stop a multi-name routine from running once per row,
                        // for example IZ20 followed by rows IZ20_1W_MIN and IZ20_1W_MAX.
                        if (string.IsNullOrEmpty(parametr) || (!string.IsNullOrEmpty(Namereno(parametr)))) continue;

                        frm.Blikej_gridem(parametr);

                        // Names that match no case fall through silently, with nothing measured or
                        // stored.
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
                            case "DatCasInic":
                            case "BAT_TYP":
                            case "Repase":
                                DatCasInic();
                                break;
                            case "IKL":
                                // The routines from IKL through IZ20 must run without a battery;
                                // when one is present they throw, which ends the whole run.
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                IKL();
                                break;
                            case "IKLUM":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                 IKLUM();
                                break;
                            case "UJ14":
                            case "UJ6_1":
                            case "UJ6_14_MIN":
                            case "UJ6_14_MAX":
                            case "UJ10":
                            case "UJ6_2":
                            case "UJ6_10_MIN":
                            case "UJ6_10_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UJ6();
                                break;
                            case "UJ1_MIN":
                            case "UJ1_MAX":
                            case "dUJ1_MIN":
                            case "dUJ1_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                dUJ1();
                                break;
                            case "UJ1OFF":
                            case "UJ11OFF":
                            case "UJ7OFF":
                            case "UJ1ON":
                            case "UJ11ON":
                            case "UJ7ON":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UJ1_11_7();
                                break;
                            case "RGB2-C6_MIN":
                            case "RGB2-C6_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                RGB2_C6();
                                break;
                            case "RGB1-C6_MIN":
                            case "RGB1-C6_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                RGB1_C6();
                                break;
                            case "ROM_MIN":
                            case "ROM_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                ROM();
                                break;
                            case "UBAT_MIN":
                            case "UBAT_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UBAT();
                                break;
                            case "IZ20_1W_ETAL":
                            case "IZ20_1W_MIN":
                            case "IZ20_1W_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                IZ20();
                                break;
                            case "UBAT_B_MIN":
                            case "UBAT_B_MAX":
                                // The routines from UBAT_B onward need a battery, so the guard is
                                // inverted.
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UBAT_B();
                                break;
                            case "UGB2":
                            case "IGB2-C6_MIN":
                            case "IGB2-C6_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UGB2_IGB2_C6();
                                break;
                            case "UGB1":
                            case "IGB1-C6_MIN":
                            case "IGB1-C6_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UGB1_IGB1_C6();
                                break;
                            case "IZKRAT_MIN":
                            case "IZKRAT_MAX":
                            case "UC6":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                IZKRAT_UC6();
                                break;

                        }


                    }
                }
                finally
                {
                    Tester_Close();
                }
            }


            #endregion
            /// <summary>
            /// Sets the same route and 120 A range that UGB1 uses, takes a single reading with no
            /// settling wait, and reports a battery when the reading is above 2, for example 3.6
            /// gives true and 0.1 gives false.
            /// </summary>
            private static bool JeBaterka()
            {
                double naměřeno;
                MUXNastav(Tester.MUX0.m, Tester.MUX1.m, Tester.MUX2.Z120, Tester.MUX3.m, Tester.MUX4.m, Tester.MUX5.m, Tester.MUX6.A, Tester.MUX7.m);            // GB1, UGB2
                DMUXNastav(0, 0, 2, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.Proud120A, 0);
                MCti(out naměřeno);
                return naměřeno > 2;
            }

            /// <summary>
            /// Programs the DS2756 and checks it. The current is read with address 0x33 cleared,
            /// and the negated result is written back to 0x33. The code then checks the LOCK bits,
            /// writes the serial number, hardware version, server time and BAT_TYP into a block at
            /// 0x20, and confirms that the current now reads zero. The block is read back and
            /// compared with what was written.
            /// </summary>
            private static void DatCasInic()
            {
                string parametr = "DatCasInic";

                //DatCasInic, BatTyp a Repase se zapisuje v memory EEPROM DS2756

                EEPROM.WRITE_DS2756_EEPROM_1 unq = new EEPROM.WRITE_DS2756_EEPROM_1();
                EEPROM.WRITE_DS2756_EEPROM_1 unqRet = new EEPROM.WRITE_DS2756_EEPROM_1();

                Testy.ZNastav(3.7, 0.000);
                Testy.BINNastav(32);
                Testy.MUXNastav(Tester.MUX0.m, Tester.MUX1.m, Tester.MUX2.E, Tester.MUX3.E, Tester.MUX4.D, Tester.MUX5.m, Tester.MUX6.m, Tester.MUX7.m);             //UBAT_B_TP
                Testy.DMUXNastav(0, 0, 7, 7, 4, 0, 0, 0);
  
                byte[] odpoved = null;
                // The buffer holds the 0xCC prefix, two command bytes and the serialized
                // structure; the shorter sends give SProved a length of 3, 4 or 5 and reuse the
                // same buffer.
                byte[] zprava = new byte[3 + unq.StructSize];
                zprava[0] = 0xCC;
                zprava[1] = 0x6C;
                zprava[2] = 0x33;
                // Address 0x33 is cleared before the current is read, so the reading below does
                // not include any value left there from an earlier write.
                zprava[3] = 0;
                Testy.SProved(Tester.SFUNKCE.Skip_ROM, 4, 0, zprava, out odpoved);    
                Testy.wait.ms(100);
    
                ushort[] zprava_ushort = new ushort[] { 3, 794, 52329, 0 };
                ushort[] odpoved_ushort;
                Testy.SProved(zprava_ushort, out odpoved_ushort);

                double proudDS2756 = Testy.Curr_decodeDS2756(odpoved_ushort[9], 1);
                zprava[1] = 0x6C;
                zprava[2] = 0x33;
                // The current is divided into steps of 0.015625, rounded up and negated, then
                // wraps to a byte in the default unchecked context. For example, 0.05 gives 3.2,
                // which rounds up to 4, negates to -4 and is sent as 252 (0xFC); -0.03 gives
                // -1.92, which becomes -1 and is sent as 1.
                zprava[3] = (byte)(int)(Math.Ceiling(proudDS2756 / 0.015625)*-1);  // mkConv 20kohm 1mR resistor, constant 0.009765625 default 
                Testy.SProved(Tester.SFUNKCE.Skip_ROM, 4, 0, zprava, out odpoved);

                zprava[1] = 0x6C;
                zprava[2] = 0x07;
                zprava[3] = 0x7C;
                Testy.SProved(Tester.SFUNKCE.Skip_ROM, 4, 0, zprava, out odpoved);

                zprava[1] = 0x69;
                zprava[2] = 0x07;
                Testy.SProved(Tester.SFUNKCE.Skip_ROM, 3, 20, zprava, out odpoved);
                // Byte 4 is the first byte after the echo (the same offset Deserialize uses). Its
                // top two bits must equal 01, for example 0x40 and 0x7F pass while 0xC0 and 0x00
                // throw.
                if (!(odpoved[4] >> 6).Equals(0x01))
                    throw new Exception("fce DatCasInic (LOCK!=1)");

                zprava[1] = 0x6C;
                zprava[2] = 0x10;
                zprava[3] = 0;
                zprava[4] = 0;
                Testy.SProved(Tester.SFUNKCE.Skip_ROM, 5, 0, zprava, out odpoved);

                // Convert.ToUInt32 throws a FormatException when the serial number box is empty or
                // not numeric, and an OverflowException when the number is out of range.
                unq.VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
                unq.VerzeHW = HeliosVER_DPS();
                unq.DatCasInic = GenDB.DB.GetServerDateTime(GenDB.DB.Con);
                // BAT_TYP must already hold a value that parses as a byte from 0 to 255; otherwise
                // the routine throws before anything is written to 0x20.
                if (!byte.TryParse(Hodnota("BAT_TYP"), out unq.StopMod)) throw new Exception("Hodnota parametru BAT_TYP nenalezena");
                unq.Spotreba = 0;
                unq.PocetRepasi = 0;

                //uzamknuti pameti
                zprava[1] = 0x6C;
                // The write to 0x07 and the read-back check of its top two bits are repeated right
                // before the block is written.
                zprava[2] = 0x07;
                zprava[3] = 0x7C;  //lock
                Testy.SProved(Tester.SFUNKCE.Skip_ROM, 4, 0, zprava, out odpoved);

                zprava[1] = 0x69;
                zprava[2] = 0x07;
                Testy.SProved(Tester.SFUNKCE.Skip_ROM, 3, 20, zprava, out odpoved);
                if (!(odpoved[4] >> 6).Equals(0x01))
                    throw new Exception("fce DatCasInic (LOCK!=1)");

                zprava[1] = 0x6C;
                zprava[2] = 0x20;
                // The structure is serialized from offset 3, right after the command bytes, and
                // the whole buffer is sent to address 0x20.
                unq.Serialize(zprava, 3);
                Testy.SProved(Tester.SFUNKCE.Skip_ROM, zprava.Length, 0, zprava, out odpoved);

                //reset zarizeni
                zprava[1] = 0x48;
                zprava[2] = 0x20;
                Testy.SProved(Tester.SFUNKCE.Skip_ROM, 3, 0, zprava, out odpoved);

                // Without a battery, the supply is held at 0 for 500 ms and then restored to 3.7,
                // so the device restarts before the current check; with a battery, the supply
                // stays on.
                if (!test_s_baterkou)
                {
                    Testy.ZNastav(0, 0.0000);
                    Testy.wait.ms(500);
                    Testy.ZNastav(3.7, 0.000);
                    Testy.wait.ms(100);
                }

                ushort[] odpoved_ushort2;
                Testy.SProved(new ushort[] { 3, 794, 52329, 0x1000 }, out odpoved_ushort2);
                proudDS2756 = Testy.Curr_decodeDS2756(odpoved_ushort2[9], 1);
                // The absolute current is rounded to three decimals through text, so 0.0004 passes
                // as 0.000 while 0.0006 becomes 0.001 and throws.
                double proudZaokrouhleno = Convert.ToDouble(Math.Abs(proudDS2756).ToString("0.000"));
                if (!proudZaokrouhleno.Equals(0)) throw new Exception("Nepodařilo se vynulovat proud. reg. v 1Wire(proudDS2756=" + proudDS2756.ToString("0.000") + ", a má být 0,000A)");

                zprava[1] = 0x69;
                zprava[2] = 0x20;
                Testy.SProved(Tester.SFUNKCE.Skip_ROM, 3, 20, zprava, out odpoved);

                // The 20 bytes read from 0x20 are deserialized past the echo; the DatCasInic time
                // is stored only when the whole structure matches what was written, and an empty
                // string is stored otherwise.
                unqRet.Deserialize(odpoved, 4);    // preskoci echo
                string ret = string.Empty;
                if (unq.IsEqual(unqRet)) ret = unqRet.DatCasInic.ToString();

                frm.Uloz_do_table(parametr, ret);
                // BAT_TYP and Repase are stored from the read-back even when the comparison
                // failed.
                frm.Uloz_do_table("BAT_TYP", unqRet.StopMod.ToString());
                frm.Uloz_do_table("Repase", unqRet.PocetRepasi.ToString());

            }

            /// <summary>
            /// Puts the DS2756 into the mode that IKLUM measures. It writes the 0x07 sequence and
            /// checks it, writes 0x20 to address 0x31, copies it to memory, recalls it to RAM, and
            /// confirms that the read-back matches the PMOD check.
            /// </summary>
            static void Uspor_mod_DS2756()
            {
                // The buffer has 19 bytes, but only the first four are ever filled, and each send
                // passes a length of 3 or 4.
                byte[] zprava = new byte[19];
                zprava[0] = 0xCC;
                Testy.BINNastav(32);
                Testy.ZNastav(3.7, 0.000);
                Testy.MUXNastav(Tester.MUX0.m, Tester.MUX1.m, Tester.MUX2.E, Tester.MUX3.E, Tester.MUX4.D, Tester.MUX5.m, Tester.MUX6.m, Tester.MUX7.m);             //UBAT_B_TP
                Testy.DMUXNastav(0, 0, 7, 7, 4, 0, 0, 0);
  
                //unlock
                zprava[1] = 0x6C;   
                zprava[2] = 0x07;
                zprava[3] = 0x7C;
                byte[] odpoved;
                Testy.SProved(Tester.SFUNKCE.Skip_ROM, 4, 0, zprava, out odpoved);

                //kontrola unlock
                zprava[1] = 0x69;
                zprava[2] = 0x07;
                Testy.SProved(Tester.SFUNKCE.Skip_ROM, 3, 20, zprava, out odpoved);
                if (!(odpoved[4] >> 6).Equals(0x01))
                    throw new Exception("fce Uspor_mod_DS2756(LOCK!=1)");

               //zapis parametru
                zprava[1] = 0x6C;
                // The single data byte 0x20 is written to address 0x31; the later check expects
                // bits 7 to 5 of that register to read back as 001.
                zprava[2] = 0x31;
                zprava[3] = 0x20;
                Testy.SProved(Tester.SFUNKCE.Skip_ROM, 4, 0, zprava, out odpoved);

                //prenos do pameti
                zprava[1] = 0x48;
                zprava[2] = 0x31;
                // The copy and recall steps run before the read-back, so the check sees the value
                // stored in memory and not only the value written to RAM.
                Testy.SProved(Tester.SFUNKCE.Skip_ROM, 3, 0, zprava, out odpoved);

                //prenos z pameti do ram
                zprava[1] = 0xB8;
                zprava[2] = 0x31;
                Testy.SProved(Tester.SFUNKCE.Skip_ROM, 3, 0, zprava, out odpoved);

                //kontrola zapisu parametru
                zprava[1] = 0x69;
                zprava[2] = 0x31;
                Testy.SProved(Tester.SFUNKCE.Skip_ROM, 3, 20, zprava, out odpoved);
                // Bits 7 to 5 must equal 001, for example 0x20 and 0x3F pass while 0x60 and 0x00
                // throw.
                if (!(odpoved[4] >> 5).Equals(0x01))
                    throw new Exception("fce Uspor_mod_DS2756(PMOD!=1)");
            }

            /// <summary>
            /// Measures the current drawn on the 120 mA range over the UBAT_B_TP route with output
            /// 32 on, and stores the result returned by CekejNaIntervalPrumer.
            /// </summary>
            private static void IKL()
            {
                string parametr = "IKL";
                double proud = 0;

                Testy.BINNastav(32);
                Testy.ZNastav(3.7, 0.000);
                Testy.MUXNastav(Tester.MUX0.m, Tester.MUX1.m, Tester.MUX2.E, Tester.MUX3.E, Tester.MUX4.D, Tester.MUX5.m, Tester.MUX6.m, Tester.MUX7.m);             //UBAT_B_TP
                Testy.DMUXNastav(0, 0, 7, 7, 4, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.Proud120MA, 0);
                Testy.wait.ms(100);

                // IKLUM calls the same helper with 0.5 and 10000 in place of 50 and 5000; the
                // parameter name is passed along with the values.
                Testy.CekejNaIntervalPrumer(parametr, out proud, 50, 3, 200, 5000, 1000);
                Testy.frm.Uloz_do_table(parametr, proud.ToString(), 3);
             }

            /// <summary>
            /// Switches the DS2756 into the mode set by Uspor_mod_DS2756, opens every multiplexer
            /// to m with all demux channels at 0, and then measures the current on the 120 mA
            /// range.
            /// </summary>
            private static void IKLUM()
            {
                string parametr = "IKLUM";
                double proud = 0;

                // This must run first, because it throws if the PMOD check fails, and then no
                // current is measured or stored.
                Uspor_mod_DS2756();

                Testy.ZNastav(3.7, 0.000);
                Testy.wait.ms(100);
                Testy.MUXNastav(Tester.MUX0.m, Tester.MUX1.m, Tester.MUX2.m, Tester.MUX3.m, Tester.MUX4.m, Tester.MUX5.m, Tester.MUX6.m, Tester.MUX7.m);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.BINNastav(32);
                Testy.MNastav(Tester.MERVST.Proud120MA, 0);
                Testy.CekejNaIntervalPrumer(parametr, out proud, 0.5, 3, 200, 10000, 1000);
                Testy.frm.Uloz_do_table(parametr, proud.ToString(), 3);
            }

            /// <summary>
            /// Reads two voltage pairs and stores each voltage and the absolute difference of each
            /// pair. The UJ14 and UJ6_1 pair is read with the supply at 3.7 and output 32 on; the
            /// UJ10 and UJ6_2 pair is read with both turned off, so the second pair depends on the
            /// first having run before it.
            /// </summary>
            private static void UJ6()
            {
                string parametr = "UJ14";
                double napeti = 0;
                double UJ14_napeti = 0;
                double UJ10_napeti = 0;
                double UJ6_X_napeti = 0;

                Testy.ZNastav(3.7, 0.000);
                Testy.MUXNastav(Tester.MUX0.m, Tester.MUX1.m, Tester.MUX2.Z120, Tester.MUX3.m, Tester.MUX4.m, Tester.MUX5.m, Tester.MUX6.A, Tester.MUX7.m);
                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                Testy.BINNastav(32);
                Testy.MNastav(Tester.MERVST.Proud120A, 0);
                Testy.wait.ms(200);

                Testy.CtiPrumer(out napeti, 200, 1000);
                UJ14_napeti = napeti;
                Testy.frm.Uloz_do_table(parametr, napeti.ToString(), 3);

                parametr = "UJ6_1";

                Testy.MUXNastav(Tester.MUX0.m, Tester.MUX1.m, Tester.MUX2.m, Tester.MUX3.Z120, Tester.MUX4.m, Tester.MUX5.m, Tester.MUX6.A, Tester.MUX7.m);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.wait.ms(200);
                Testy.CtiPrumer(out napeti, 200, 1000);
                UJ6_X_napeti = napeti;
                Testy.frm.Uloz_do_table(parametr, napeti.ToString(), 3);

                parametr = "UJ6_14_MIN";
                //UJ14 - UJ6min
                double UJ6_14_MIN = Math.Abs(UJ14_napeti - UJ6_X_napeti);
                Testy.frm.Uloz_do_table(parametr, UJ6_14_MIN.ToString(), 3);
                Testy.frm.Uloz_do_table("UJ6_14_MAX", UJ6_14_MIN.ToString(), 3);

                Testy.BINNastav(0);                 //pro napeti UJ10 a UJ6 vypinam test
                Testy.ZNastav(0, 0);

                parametr = "UJ10";

                Testy.MUXNastav(Tester.MUX0.m, Tester.MUX1.m, Tester.MUX2.Z120, Tester.MUX3.m, Tester.MUX4.D, Tester.MUX5.m, Tester.MUX6.A, Tester.MUX7.m);
                Testy.DMUXNastav(0, 0, 7, 0, 4, 0, 0, 0);
                Testy.wait.ms(200);
                Testy.CtiPrumer(out napeti, 200, 1000);
                UJ10_napeti = napeti;
                Testy.frm.Uloz_do_table(parametr, napeti.ToString(), 3);

                parametr = "UJ6_2";
                Testy.MUXNastav(Tester.MUX0.m, Tester.MUX1.m, Tester.MUX2.m, Tester.MUX3.Z120, Tester.MUX4.D, Tester.MUX5.m, Tester.MUX6.A, Tester.MUX7.m);
                Testy.DMUXNastav(0, 0, 0, 0, 4, 0, 0, 0);
                Testy.wait.ms(200);
                Testy.CtiPrumer(out napeti, 200, 1000);
                UJ6_X_napeti = napeti;
                Testy.frm.Uloz_do_table(parametr, napeti.ToString(), 3);

                parametr = "UJ6_10_MIN";
                // The variable is reused for the UJ10 and UJ6_2 pair, and its value is stored
                // under the UJ6_10 names.
                UJ6_14_MIN = Math.Abs(UJ10_napeti - UJ6_X_napeti);
                Testy.frm.Uloz_do_table(parametr, UJ6_14_MIN.ToString(), 3);
                Testy.frm.Uloz_do_table("UJ6_10_MAX", UJ6_14_MIN.ToString(), 3);
            }
            /// <summary>
            /// Calibrates the supply so that the reading on demux channel 1 is 3.7, then stores the
            /// channel 3 reading as UJ1. It switches output 33 on, readjusts the supply twice
            /// toward 3.7, reads channel 3 again, and stores the change between the two channel 3
            /// readings as dUJ1.
            /// </summary>
            private static void dUJ1()
            {
                string parametr = "UJ1_MIN";
                double UJ1_R10 = 0; double UJ1_R11 = 0;
                double UJ1_MCu = 0; double UJ1_Ucc = 0; double UJ1_kor = 0;
                double dUJ1;

                //********************** UJ1 *****************************
                //kalibrace if УJ1=0
                Testy.ZNastav(3.7, 0.000);
                Testy.MUXNastav(Tester.MUX0.m, Tester.MUX1.m, Tester.MUX2.Z120, Tester.MUX3.m, Tester.MUX4.m, Tester.MUX5.m, Tester.MUX6.A, Tester.MUX7.m);             //RCJ17
                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                Testy.BINNastav(32);
                Testy.MNastav(Tester.MERVST.Proud120A, (int)(0));
                Testy.wait.ms(100);

                Testy.MCti(out UJ1_R10);
                // The single reading taken at a nominal 3.7 is turned by KalibraceU into a
                // corrected setpoint, which is applied before UJ1 is read.
                UJ1_kor = KalibraceU(3.7, UJ1_R10, 1);
                Testy.ZNastav(UJ1_kor, 0.000); 

                Testy.DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                Testy.wait.ms(100);

                Testy.MCti(out UJ1_MCu);
                Testy.frm.Uloz_do_table(parametr, UJ1_MCu.ToString(), 3);
                Testy.frm.Uloz_do_table("UJ1_MAX", UJ1_MCu.ToString(), 3);

                //********************** dUJ1 *****************************
                parametr = "dUJ1_MIN";

                Testy.BINNastav(33);
                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);

                Testy.wait.ms(100);

                Testy.MCti(out UJ1_Ucc);
                // Each pass shifts the setpoint by the remaining error, for example a setpoint of
                // 3.75 with a reading of 3.62 becomes 3.7 - 3.62 + 3.75 = 3.83. A second pass
                // corrects whatever the first left over.
                UJ1_kor = 3.7 - UJ1_Ucc + UJ1_kor;
                Testy.ZNastav(UJ1_kor, 0.000);
                Testy.wait.ms(100);                    //u Helios je potreba cekat cca 200ms
                Testy.MCti(out UJ1_Ucc);                  // 2x cteni dUJ1
                UJ1_kor = 3.7 - UJ1_Ucc + UJ1_kor;
                Testy.ZNastav(UJ1_kor, 0.000);

                Testy.DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                Testy.wait.ms(200);

                Testy.MCti(out UJ1_R11);                        //dUJ1 = (UJ1_MCu-UJ1_R11)
                // The result is the UJ1 reading minus the reading taken after output 33 was
                // switched on and the supply readjusted, for example 1.20 - 1.15 = 0.05; it is
                // stored under both names.
                dUJ1 = UJ1_MCu - UJ1_R11;

                Testy.frm.Uloz_do_table(parametr, dUJ1.ToString(), 3);
                Testy.frm.Uloz_do_table("dUJ1_MAX", dUJ1.ToString(), 3);
            }
        }
    }
}
