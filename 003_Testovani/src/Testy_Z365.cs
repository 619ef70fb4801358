/*
 * Runs hardware test steps on a tester. Each step sets the BIN output word (BINNastav), the supply
 * (ZNastav), the MUX and DMUX routing and the meter mode (MNastav), reads or averages values, and
 * stores them by parameter name with frm.Uloz_do_table. Parametry in d_omezovace_HB01 opens the
 * tester, checks whether a battery is fitted, walks the selected grid rows and hands each
 * parameter name to the step that measures it, then closes the tester in a finally block. Many
 * steps store one value under both a _MIN and a _MAX name. The static flag test_s_baterkou is set
 * once per Parametry run; it gates which steps may run and changes the power sequence in
 * DatCasInic.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using GenDB;
using Tester;

namespace Testovani {
    internal static partial class Testy
    {
        /// <summary>
        /// omezovace z T024
        /// </summary>
        public static partial class d_omezovace_B02 {
            // Data words of the BIN outputs (BIN_16: 0x10 ...)
            const ushort BIN_00 = 0x00, BIN_01 = 0x01, BIN_16 = 0x10, BIN_17 = 0x11;
            // U_MP2 - v 52 jiz není BMAX!

            // - U_MP2 - OK 24.11.2014
            private static void U_MP2()
            {
                // P names both the interval wait and the first stored row; the same reading is
                // then stored again as U_MP2_MAX, so the _MIN and _MAX rows hold one identical
                // value.
                string P = "U_MP2_MIN";
                double pmer = 0;

                // Output word, meter mode, supply and routing are all set before the wait, so
                // CekejNaInterval reads through the configured path.
                Testy.BINNastav(BIN_16);
                Testy.MNastav(MERVST.MER_U_KLASIK, 0);
                Testy.ZNastav(3.6, 0);
                Testy.MUXNastav(MUX0.RS232_G, MUX1.NEZAP, MUX2.NEZAP, MUX3.HAL, MUX4.NEZAP, MUX5.NEZAP, MUX6.NEZAP, MUX7.DS1820);
                Testy.DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);

                // The fifth argument is 2000 here and in UB_MP8, against 30000 in UB_MP8_Z; the
                // other numeric arguments match across the three calls.
                Testy.CekejNaInterval(P, out pmer, 3, 200, 2000, 400);
                Testy.frm.Uloz_do_table(P, pmer.ToString(), 3);
                Testy.frm.Uloz_do_table("U_MP2_MAX", pmer.ToString(), 3);
            }

            // - R5_MIN - OK 24.11.2014
            private static void R5()
            {
                string P = "R5_MIN";
                double pmer1 = 0;
                double pmer2 = 0;
                double vys = 0;

                // Two averaged readings are taken over the same routing, first in MER_R mode and
                // then in MER_PROUD_DC_VALIDACE mode; the 200 ms wait only follows the first mode
                // switch.
                Testy.BINNastav(BIN_17);
                Testy.ZNastav(3.6, 0);
                Testy.MUXNastav(MUX0.RS232_G, MUX1.NEZAP, MUX2.RTE, MUX3.U_2, MUX4.NEZAP, MUX5.NEZAP, MUX6.NEZAP, MUX7.NEZAP);
                Testy.DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);

                Testy.MNastav(MERVST.MER_R, 0);
                Testy.wait.ms(200);
                Testy.CtiPrumer(out pmer1, 100, 300); // R v kOhm
                Testy.MNastav(MERVST.MER_PROUD_DC_VALIDACE, 0);
                Testy.CtiPrumer(out pmer2, 100, 300); // R v kOhm
                // Quotient of the two readings, e.g. pmer1 = 2.4 and pmer2 = 0.012 give 200; a
                // zero pmer2 gives Infinity or NaN in double arithmetic rather than an exception,
                // and that text is stored.
                vys = pmer1 / pmer2;                  // R v Ohm

                Testy.frm.Uloz_do_table(P, vys.ToString(), 3);
                Testy.frm.Uloz_do_table("R5_MAX", vys.ToString(), 3);
            }

            // - R1- 4_MIN - OK 24.11.2014
            private static void R1_4()
            {
                string P = "R1-4_MIN";
                double pmer1 = 0;
                double pmer2 = 0;
                double vys = 0;

                // Same two-reading quotient as R5, but MUX2 and MUX3 are routed differently and
                // DMUX3 is set to 1.
                Testy.BINNastav(BIN_17);
                Testy.ZNastav(3.6, 0);
                Testy.MUXNastav(MUX0.RS232_G, MUX1.NEZAP, MUX2.UA_BAT, MUX3.RTE, MUX4.NEZAP, MUX5.NEZAP, MUX6.NEZAP, MUX7.NEZAP);
                Testy.DMUXNastav(7, 0, 0, 1, 0, 0, 0, 0);

                Testy.MNastav(MERVST.MER_R, 0);
                Testy.wait.ms(200);
                Testy.CtiPrumer(out pmer1, 100, 300);  // R v kOhm
                Testy.MNastav(MERVST.MER_PROUD_DC_VALIDACE, 0);
                Testy.CtiPrumer(out pmer2, 100, 300);  // R v kOhm
                vys = pmer1 / pmer2;                   // R v Ohm

                Testy.frm.Uloz_do_table(P, vys.ToString(), 3);
                Testy.frm.Uloz_do_table("R1-4_MAX", vys.ToString(), 3);
            }
            
            // - IKL - OK 24.11.2014
            private static void IKL()
            {
                string P = "IKL_MIN";
                double pp;                           // pro proud v uA

                Testy.BINNastav(BIN_16);
                Testy.ZNastav(3.6, 0);
                Testy.MUXNastav(MUX0.RS232_G, MUX1.NEZAP, MUX2.NEZAP, MUX3.NEZAP, MUX4.NEZAP, MUX5.NEZAP, MUX6.NEZAP, MUX7.DS1820);
                Testy.DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);

                // The meter is switched to current mode once; CekejNaIntervalPrumerMin then fills
                // pp.
                Testy.MNastav(MERVST.MER_PROUD_DC_VALIDACE, 0);

                Testy.CekejNaIntervalPrumerMin(P, out pp, 3, 100, 20000, 500);
                // The sign is dropped so the stored current is non-negative, e.g. -35.2 becomes
                // 35.2.
                pp = Math.Abs(pp);
                Testy.frm.Uloz_do_table(P, pp.ToString(), 3);
                Testy.frm.Uloz_do_table("IKL_MAX", pp.ToString(), 3);
            }

            // - UGB1 - OK 2.12.2014
            private static void U_IGB1_C2()
            {
                string P = "UGB1";
                double pmer = 0;

                // Two measurements share one DMUX setting: a voltage stored under UGB1, then a
                // value scaled into IGB1-C2 after MUX2 and MUX3 are re-routed and the meter is
                // switched to MER_R.
                Testy.BINNastav(BIN_00);
                Testy.MUXNastav(MUX0.SE104, MUX1.NEZAP, MUX2.NEZAP, MUX3.HAL, MUX4.NEZAP, MUX5.NEZAP, MUX6.NEZAP, MUX7.DS1820);
                Testy.DMUXNastav(7, 0, 0, 1, 0, 0, 0, 0);

                Testy.MNastav(MERVST.MER_U_KLASIK, 0);
                Testy.wait.ms(200);
                Testy.CtiPrumer(out pmer, 100, 300);
                Testy.frm.Uloz_do_table(P, pmer.ToString(), 3);

                P = "IGB1-C2_MIN";

                Testy.MUXNastav(MUX0.SE104, MUX1.NEZAP, MUX2.UA_BAT, MUX3.RTE, MUX4.NEZAP, MUX5.NEZAP, MUX6.NEZAP, MUX7.NEZAP);

                Testy.MNastav(MERVST.MER_R, 0);
                Testy.wait.ms(200);

                // Averaging uses 3000 here instead of the 300 used by the other CtiPrumer calls of
                // this class.
                Testy.CtiPrumer(out pmer, 100, 3000);
                // The reading is divided by four and made positive, e.g. pmer = -10 gives 2.5.
                double vys = Math.Abs(pmer / 4);
                
                Testy.frm.Uloz_do_table(P, vys.ToString(), 3);
                Testy.frm.Uloz_do_table("IGB1-C2_MAX", vys.ToString(), 3);
            }

            // - UB_MP8 - OK 2.12.2014
            private static void UB_MP8()
            {
                string P = "UB_MP8_MIN";
                double pmer = 0;                // pro výstupní proud z MERu

                // BIN_00 clears the output word and every DMUX channel is 0; only MUX3 and MUX7
                // are set to something other than NEZAP for this voltage reading.
                Testy.BINNastav(BIN_00);
                Testy.MUXNastav(MUX0.NEZAP, MUX1.NEZAP, MUX2.NEZAP, MUX3.HAL, MUX4.NEZAP, MUX5.NEZAP, MUX6.NEZAP, MUX7.DS1820);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.MER_U_KLASIK, 0);

                Testy.CekejNaInterval(P, out pmer, 3, 200, 2000, 400);

                Testy.frm.Uloz_do_table(P, pmer.ToString(), 3);
                Testy.frm.Uloz_do_table("UB_MP8_MAX", pmer.ToString(), 3);
            }

            // - UB_MP8_Z - OK 2.12.2014
            private static void UB_MP8_Z()
            {
                string P = "UB_MP8_Z_MIN";
                double pmer = 0;                // pro výstupní proud z MERu

                Testy.MUXNastav(MUX0.NEZAP, MUX1.NEZAP, MUX2.NEZAP, MUX3.HAL, MUX4.NEZAP, MUX5.NEZAP, MUX6.NEZAP, MUX7.DS1820);
                Testy.DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                Testy.wait.ms(2000); // pockame nez tester pres ovladani logiky relatek vypne napajeni na dobu 4 sekund
                // BIN_01 is written only after the 2 s wait, so the output change follows the
                // routing change.
                Testy.BINNastav(BIN_01);

                Testy.MNastav(MERVST.MER_U_KLASIK, 0);

                // Same call as in UB_MP8 apart from the fifth argument, which is 30000 instead of
                // 2000.
                Testy.CekejNaInterval(P, out pmer, 3, 200, 30000, 400);

                Testy.frm.Uloz_do_table(P, pmer.ToString(), 3);
                Testy.frm.Uloz_do_table("UB_MP8_Z_MAX", pmer.ToString(), 3);
            }
        }
        /// <summary>
        /// omezovace z T025
        /// </summary>
        public static partial class d_omezovace_HB01 {

            #region Helios

            /// <summary>
            /// Written by JeBaterka at the start of each Parametry run. It is read by the dispatch
            /// guards and by DatCasInic, so those rely on Parametry having set it first.
            /// </summary>
            private static bool test_s_baterkou;

            private const double R_1Wire  = 0.1;
            /// <summary>
            /// BIN_18 equals decimal 18 (0x12); the name follows the decimal value, as BIN_16 and
            /// BIN_17 do in the other class.
            /// </summary>
            const ushort BIN_00 = 0x00, BIN_18 = 0x12;
            // Settling times [ms]
            const int WAIT_STAB_100 = 100, WAIT_STAB_200 = 200, WAIT_STAB_300 = 300, WAIT_STAB_1S = 1000;

            

            // - Parametry(T025 HB01OM)
            public static void Parametry() {
                // The grid's DataSource is cast directly to DataTable, and the rows to run are
                // selected from it below.
                DataTable dt = (DataTable)frm.grid.DataSource;
                try {
                    // With the TESTUJ column visible, only rows where TESTUJ = 1 are taken; with
                    // it hidden, the empty filter returns every row.
                    DataRow[] tests = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // An empty selection returns here, before Tester_Open; the finally block still
                    // calls Tester_Close.
                    if (tests == null || tests.Length.Equals(0)) return;

                    // Ovladac na zacatku testu zapne baterku.
                    Testy.Tester_Open("PPZ226", 10); // II. verze ovladace bez ochranne diody za FB

                    // Battery detection runs after Tester_Open because JeBaterka drives the
                    // multiplexers and the meter; its result holds for the whole loop.
                    test_s_baterkou = JeBaterka();

                    // NulujTester(0) runs after detection, so JeBaterka works with the state left
                    // by Tester_Open.
                    Testy.NulujTester(0);
                    foreach (DataRow row in tests) {
                        string param = row["PARAMETR"].ToString();
                        // Rows with no parameter name, or whose name already has a value from
                        // Namereno, are skipped. Grouped case labels call one method that stores
                        // every name of its group, so later rows of that group are skipped once
                        // Namereno reports those values.
                        if (string.IsNullOrEmpty(param) || !string.IsNullOrEmpty(Namereno(param))) continue;
                        // Highlights the current row in the grid before its step runs.
                        frm.Blikej_gridem(param);
                        // Names not listed in the switch are passed over without action or error.
                        switch (param) {
                            case "POLE"            :
                            case "POLE_D_VYR_C"    :
                            case "TESTER_VYR_C"    : Tester_identif(); break;
                            case "VER_DPS"         : VER_DPS();        break;

                            case "DatCasInic"      :
                            case "BAT_TYP"         : DatCasInic();     break;

                            // ----------------------------------------------------
                            // S BATERKAMA - napajime operator bez napajeci jednotky
                            // ----------------------------------------------------
                            case "IKL"             : if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi"); IKL(); break;          // stredni hodnota v mA, odecteme IKLUM
                            // Each guard throws before any hardware step and leaves the loop;
                            // finally closes the tester and the exception reaches the caller, so
                            // no further rows are measured. With a battery fitted, for example,
                            // the first IKL or IKLUM row ends the run.
                            case "IKLUM"           : if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi"); IKLUM(); break;        // nejlepsi snimek

                            case "UJ8"             :
                            case "UJ6_8"           :
                            case "UD1_MIN"         :
                            case "UD1_MAX"         :
                            case "UJ10"            :
                            case "UJ6_10"          :
                            case "UD2_MIN"         :
                            // All eight names are measured together by UJ6; whichever of them
                            // reaches the loop first triggers the call.
                            case "UD2_MAX"         : if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi"); UJ6(); break;

                            case "UJ1OFF"          :
                            case "UJ7OFF"          :
                            case "UJ1ON"           :
                            // UJ1_7 stores all four of these names in one pass.
                            case "UJ7ON"           : if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi"); UJ1_7(); break;

                            case "UJ1"             :
                            case "UJ11"            :
                            case "R-J11-1_MIN"     :
                            // UJ1_11_R_J11_1 stores UJ1, UJ11 and both R-J11-1 names.
                            case "R-J11-1_MAX"     : if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi"); UJ1_11_R_J11_1(); break;

                            case "RGB2-C6_MIN"     :
                            case "RGB2-C6_MAX"     : if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");  RGB2_C6(); break;

                            case "RGB1-C6_MIN"     :
                            case "RGB1-C6_MAX"     : if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");  RGB1_C6(); break;

                            case "R-J8-2_MIN"      :
                            case "R-J8-2_MAX"      : if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");  R_J8_2(); break;

                            case "UBAT_MIN"        :
                            case "UBAT_MAX"        : if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");  UBAT(); break;

                            case "IZ20_1W_ETAL"    :
                            case "IZ20_1W_MIN"     :
                            case "IZ20_1W_MAX"     : if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");  IZ20(); break;
                           
                            // ----------------------------------------------------
                            // BEZ BATERIE, napajime operator i s napajeci jednotkou
                            // ----------------------------------------------------
                            case "UBAT_B_MIN"      :
                            // The guard is inverted from here on: these steps need a battery and
                            // throw when JeBaterka found none.
                            case "UBAT_B_MAX"      : if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií"); UBAT_B(); break;             // merime bez baterky                  

                            case "UGB2"            :
                            case "IGB2-C6_MIN"     :
                            case "IGB2-C6_MAX"     : if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií"); UGB2_IGB2_C6(); break;         // merime bez baterky                  

                            case "UGB1"            :
                            case "IGB1-C6_MIN"     :
                            case "IGB1-C6_MAX"     : if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií"); UGB1_IGB1_C6(); break;         // merime bez baterky

                            case "IZKRAT_MIN"      : 
                            case "IZKRAT_MAX"      : 
                            // UC6 is produced by the same step as IZKRAT_MIN and IZKRAT_MAX.
                            case "UC6"             : if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií"); IZKRAT_UC6();  break;          // merime bez baterky

                        }
                    }
                } finally {
                    // Runs on normal completion, on the early return and on any thrown exception.
                    Testy.Tester_Close();
                }
            }

            // Test, zda je v pristroji vlozena baterie.
            private static bool JeBaterka() {
                double pmer = 0;

                // Routes MUX2 and MUX6 with DMUX2 = 2, then takes one voltage reading rather than
                // an average.
                Testy.MUXNastav(       MUX0.NEZAP, MUX1.NEZAP,     MUX2.HAL,    MUX3.NEZAP, MUX4.NEZAP, MUX5.NEZAP,   MUX6.U_2, MUX7.NEZAP);
                Testy.DMUXNastav(       0,              0,              2,                  0,          0,          0,          0,          0);

                Testy.MNastav(MERVST.MER_U_KLASIK, 0);
                Testy.MCti(out pmer);
                
                // Only a reading strictly above 2 counts as a battery: 2.5 returns true, while 2.0
                // and 0.3 return false.
                return pmer > 2;
            }

            // - DatCasInic (T025 HB01OM) - OK 25.11.2014
            private static void DatCasInic()  {
                const string eName = "DatCasInic";

                // Two instances of one structure: dsEPromern is filled from a read, edited and
                // written back, and dsEProued receives the final read-back used for comparison.
                EEPROM.WRITE_DS2756_EEPROM_1 dsEProued = new EEPROM.WRITE_DS2756_EEPROM_1();
                EEPROM.WRITE_DS2756_EEPROM_1 dsEPromern = new EEPROM.WRITE_DS2756_EEPROM_1();
                bool repase = frm.FindControl("Repase") != null;

                // Supply, BIN word and routing are set before any SProved traffic in this method.
                ZNastav(3.7, 0);
                BINNastav(32);
                MUXNastav(MUX0.NEZAP, MUX1.NEZAP,      MUX2.UBAT, MUX3.UBAT, MUX4.HAL, MUX5.NEZAP, MUX6.NEZAP, MUX7.NEZAP);
                DMUXNastav(0,             0,          7,         7,          0,               0,               0,          0);
               
                byte[] rec;

                // The buffer holds three header bytes plus the structure size, so Serialize at
                // offset 3 fits and cmd.Length sends header and payload together; shorter commands
                // reuse the buffer with an explicit length.
                byte[] cmd = new byte[3 + dsEPromern.StructSize];
                cmd[0] = 0xcc; cmd[1] = 108; cmd[2] = 51; cmd[3] = 0; // odemykani EEPROM
                // Each length passed to SProved matches the cmd bytes set just above: 4 here, 5
                // where cmd[4] is set, and 3 for the calls that take 20 and yield rec.
                Testy.SProved(SFUNKCE.SPEC, 4, 0, cmd, out rec);
                Testy.wait.ms(100);

                UInt16[] recInt;
                // Word-based SProved overload; element 9 of its reply is what Curr_decodeDS2756
                // turns into a current.
                Testy.SProved(new UInt16[] { 0x03, 0x31A, 0xCC69, 0x00 }, out recInt);
                double proud = Testy.Curr_decodeDS2756(recInt[9], 1); // precona namerena hodnota proud. registru DS2756
                
                // The current is divided by 0.015625 (1/64), rounded up, negated and cast to a
                // byte. For example, 0.05 gives 3.2, ceiling 4, then -4, which becomes byte 252 in
                // the default unchecked context; -0.03 gives -1.92, ceiling -1, then 1.
                cmd[1] = 108; cmd[2] = 51; cmd[3] = (byte)(int)(Math.Ceiling(proud / 0.015625) * (-1));              // resetuj proud. registr v DS2756, pres ktery usporujeme pristroj
                Testy.SProved(SFUNKCE.SPEC, 4, 0, cmd, out rec);

                // The 108/7/0x7C command followed by the 105/7 read forms the lock check, used
                // twice here and once in Uspor_mod_DS2756.
                cmd[1] = 108; cmd[2] = 7; cmd[3] = 0x7C;                                                          // LOCK bit = 1
                Testy.SProved(SFUNKCE.SPEC, 4, 0, cmd, out rec);

                cmd[1] = 105; cmd[2] = 7;
                Testy.SProved(SFUNKCE.SPEC, 3, 20, cmd, out rec);

                // rec[4] >> 6 equals 1 only when the top two bits are 01: 0x40 or 0x7C passes,
                // while 0xC0 gives 3 and 0x3F gives 0, and both throw.
                if (!(rec[4]>>6).Equals(1)) throw new Exception("fce DatCasInic (LOCK!=1)");
                

                // Five bytes go out because cmd[4] is also zeroed here; Serialize overwrites it
                // later.
                cmd[1] = 108; cmd[2] = 16; cmd[3] = 0; cmd[4] = 0;
                Testy.SProved(SFUNKCE.SPEC, 5, 0, cmd, out rec);

                cmd[1] = 105; cmd[2] = 32;
                Testy.SProved(SFUNKCE.SPEC, 3, 20, cmd, out rec);

                // Current device contents are read into dsEPromern first, so fields not assigned
                // below keep their stored values when the structure is written back.
                dsEPromern.Deserialize(rec, 4);

                // Convert.ToUInt32 throws on blank, non-numeric or negative serial-number text,
                // ending the step before the structure is written.
                dsEPromern.VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
                dsEPromern.VerzeHW      = HeliosVER_DPS();
                // The timestamp comes from the database server's clock.
                dsEPromern.DatCasInic   = GenDB.DB.GetServerDateTime(GenDB.DB.Con);
                // The out target is a field of dsEPromern, so a successful parse lands directly in
                // the structure; an unparsable value, or one above 255, throws.
                if (!byte.TryParse(Hodnota("BAT_TYP"), out dsEPromern.StopMod)) throw new Exception("Hodnota parametru BAT_TYP nenalezena");
                dsEPromern.Spotreba     = 0;
                // Both counters are reset to zero every time this step runs.
                dsEPromern.PocetRepasi  = 0;


                // The lock check is repeated right before the structure is written.
                cmd[1] = 108; cmd[2] = 7; cmd[3] = 0x7C;                                                          // LOCK bit = 1
                Testy.SProved(SFUNKCE.SPEC, 4, 0, cmd, out rec);

                cmd[1] = 105; cmd[2] = 7;
                Testy.SProved(SFUNKCE.SPEC, 3, 20, cmd, out rec);

                if (!(rec[4]>>6).Equals(1)) throw new Exception("fce DatCasInic (LOCK!=1)");

                cmd[1] = 108; cmd[2] = 32;
                // Serialize fills cmd from offset 3, after the header bytes set just above, and
                // the whole buffer is sent.
                dsEPromern.Serialize(cmd, 3);
                Testy.SProved(SFUNKCE.SPEC, cmd.Length, 0, cmd, out rec);

                // prenut data do FLASH pameti
                cmd[1] = 72; cmd[2] = 32;
                Testy.SProved(SFUNKCE.SPEC, 3, 0, cmd, out rec);

                // spotrebuji ~ 20mAh
                if (!test_s_baterkou) 
                    { Testy.ZNastav(0, 0); Testy.wait.ms(500); Testy.ZNastav(3.7, 0); Testy.wait.ms(100); } // pokud nemam baterie, zmena napajeni(vynulovani). proudoveho reg v DS2756 a probudi polohovac

                // After the optional power cycle, the current is read again with 0x1000 as the
                // last request word and decoded from element 9.
                UInt16[] recPar; Testy.SProved(new UInt16[] { 0x03, 0x031A, 0xCC69, 0x1000 }, out recPar);
                proud = Testy.Curr_decodeDS2756(recPar[9], 1);
                double proud_abs = Math.Abs(proud);
                // Rounds through a three-decimal string: 0.0004 becomes 0 and passes, while 0.0006
                // becomes 0.001 and throws. Formatting and parsing both use the current culture,
                // so the round trip is consistent.
                proud_abs = Convert.ToDouble(proud_abs.ToString("0.000"));

                if (!proud_abs.Equals(0)) throw new Exception("Nepodařilo se vynulovat proud. reg. v 1Wire(proudDS2756=" + proud.ToString("0.000") + ", a má být 0,000A)");

                cmd[1] = 105; cmd[2] = 32;
                Testy.SProved(SFUNKCE.SPEC, 3, 20, cmd, out rec);
                // Read-back into the second structure after all writes, for comparison with what
                // was sent.
                dsEProued.Deserialize(rec, 4);


                string DatCasInic = string.Empty;
                // The timestamp is stored only when the read-back matches the written structure;
                // otherwise an empty string is stored and nothing is thrown.
                if(dsEPromern.IsEqual(dsEProued)) DatCasInic = dsEProued.DatCasInic.ToString();
                
                Testy.frm.Uloz_do_table(eName, DatCasInic);
                // BAT_TYP is stored from the read-back value, not from the parsed input.
                Testy.frm.Uloz_do_table("BAT_TYP", dsEProued.StopMod.ToString());
            }

            // nastaveni DS2756, aby usporil svuj spici mod spotrebuje ~ 20mAh
            private static void Uspor_mod_DS2756() {
                // Only the first four entries of the 19-byte buffer are ever set, and cmd[0] stays
                // 0xcc for every command.
                byte[] cmd = new byte[19];
                byte[] recPar;
                cmd[0] = 0xcc;
                // Sets the same supply, BIN word and routing as DatCasInic, so IKLUM can call it
                // directly.
                Testy.BINNastav(32);
                Testy.ZNastav(3.7, 0);
                Testy.MUXNastav(MUX0.NEZAP, MUX1.NEZAP, MUX2.UBAT, MUX3.UBAT, MUX4.HAL, MUX5.NEZAP, MUX6.NEZAP, MUX7.NEZAP);
                Testy.DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);

                // 1) vynuluj predchzi mereni CC registr                                                        <-- pokud V>3,6 pak vysledek pozitivni - zde chci nabit baterie
                cmd[1] = 108; cmd[2] = 7; cmd[3] = 0x7C;                                                          // LOCK bit = 1
                Testy.SProved(SFUNKCE.SPEC, 4, 0, cmd, out recPar);

                cmd[1] = 105; cmd[2] = 7;
                Testy.SProved(SFUNKCE.SPEC, 3, 20, cmd, out recPar);

                // Same top-two-bits test as in DatCasInic; a failure throws before the mode
                // commands are sent.
                if (!(recPar[4] >> 6).Equals(1)) throw new Exception("fce Uspor_mod_DS2756(LOCK!=1)");

                // 2) DS2756 - prechod do low power mod
                cmd[1] = 108; cmd[2] = 0x31; cmd[3] = 0x20;                                   // zapiseme 53 do EEPROM, kod pro prechazeni do low power mod
                // The three commands run in the order their comments give (store the code, copy,
                // apply), and the read below checks the outcome.
                Testy.SProved(SFUNKCE.SPEC, 4, 0, cmd, out recPar);

                cmd[1] = 0x48; cmd[2] = 0x31;                                                                   // kopiruj data z EEPROM
                Testy.SProved(SFUNKCE.SPEC, 3, 0, cmd, out recPar);

                cmd[1] = 0xB8; cmd[2] = 0x31;                                                                   // instrukce PMOD - z EEPROM zapsano 0x35 do PMOD reg.
                Testy.SProved(SFUNKCE.SPEC, 3, 0, cmd, out recPar);

                // 3) overeni zda je navzdy v low power mode
                cmd[1] = 0x69; cmd[2] = 0x31;                                                                   // b7,b6=pMOD Register Destination  00b = FlashB, 01b = EEPROM, 10b = Shadow EEPROM ram
                Testy.SProved(SFUNKCE.SPEC, 3, 20, cmd, out recPar);

                // Passes only when the top three bits of recPar[4] are 001: 0x20 or 0x35 shift to
                // 1, while 0x60 gives 3 and throws.
                if (!(recPar[4] >> 5).Equals(1)) throw new Exception("fce Uspor_mod_DS2756(PMOD!=1)");


            }

            // - IKL - 26.11.2014
            private static void IKL()
            {
                string P = "IKL";
                double pp;                           // pro proud v uA

                // Uses the same power and routing as DatCasInic before the meter switches to
                // current.
                Testy.BINNastav(32);
                Testy.ZNastav(3.7, 0);
                Testy.MUXNastav(MUX0.NEZAP, MUX1.NEZAP, MUX2.UBAT, MUX3.UBAT, MUX4.HAL, MUX5.NEZAP, MUX6.NEZAP, MUX7.NEZAP);
                Testy.DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);

                Testy.MNastav(MERVST.MER_PROUD_DC_VALIDACE, 0);
                Testy.wait.ms(WAIT_STAB_100);

                // pp is stored as returned; unlike IKL in d_omezovace_B02, no Math.Abs is applied.
                Testy.CekejNaIntervalPrumer(P, out pp, 50, 3, 100, 5000, WAIT_STAB_300);
                Testy.frm.Uloz_do_table(P, pp.ToString(), 3);
            }

            //  - IKLUM - OK 26.11.2014
            private static void IKLUM()
            {
                string P = "IKLUM";
                double pp;                           // pro proud v uA

                // Any failed check inside Uspor_mod_DS2756 throws and ends the step before
                // measuring.
                Uspor_mod_DS2756();     // prepese DS2756 do stavu spanku - cchip se bude uspavat, spotrebuje jednou za ~pul roku ~20mAh

                Testy.BINNastav(32);
                Testy.ZNastav(3.7, 0);
                
                Testy.wait.ms(WAIT_STAB_100);
               
                // Every MUX is set to NEZAP and every DMUX channel to 0 before the current
                // reading, unlike IKL, which keeps the UBAT routing.
                Testy.MUXNastav(MUX0.NEZAP, MUX1.NEZAP, MUX2.NEZAP, MUX3.NEZAP, MUX4.NEZAP, MUX5.NEZAP, MUX6.NEZAP, MUX7.NEZAP);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                Testy.MNastav(MERVST.MER_PROUD_DC_VALIDACE, 0);
                // Passes 0.5 and WAIT_STAB_1S where IKL passes 50 and WAIT_STAB_300.
                Testy.CekejNaIntervalPrumer(P, out pp, 0.5, 3, 100, 10000, WAIT_STAB_1S);
                Testy.frm.Uloz_do_table(P, pp.ToString(), 3);
            }

            //  - UJ8 - OK 26.11.2014
            private static void UJ6()
            {
                string P = "UJ8";
                double pmer1 = 0;           // pro stejnosmerne napeti na baterii+
                double pmer2 = 0;           // pro stejnosmerne napeti na baterii-
                double UD1 = 0;             // promenna pro rozdil napeti na pinech baterie

                Testy.BINNastav(32);                                                        // BATERIE ODPOJENY OD PPZ226.PAN1 Od 22.09.09 + 2004, Z172 - piny3-4 nezapojeny
                Testy.ZNastav(3.7, 0);
                Testy.MUXNastav(MUX0.NEZAP, MUX1.NEZAP, MUX2.HAL, MUX3.NEZAP, MUX4.NEZAP, MUX5.NEZAP, MUX6.U_2, MUX7.NEZAP);
                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);

                // The meter stays in voltage mode for all four readings; only routing, BIN word
                // and supply change.
                Testy.MNastav(MERVST.MER_U_KLASIK, 0);

                Testy.wait.ms(200);
                Testy.CtiPrumer(out pmer1, 100, 300);
                Testy.frm.Uloz_do_table(P, pmer1.ToString(), 3);

                P = "UJ6_8";
                Testy.MUXNastav(MUX0.NEZAP, MUX1.NEZAP, MUX2.NEZAP, MUX3.HAL, MUX4.NEZAP, MUX5.NEZAP, MUX6.U_2, MUX7.NEZAP);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.wait.ms(200);
                Testy.CtiPrumer(out pmer2, 100, 300);
                Testy.frm.Uloz_do_table(P, pmer2.ToString(), 3);

                P = "UD1_MIN";
                // Absolute difference, e.g. 3.65 and 3.60 give 0.05; the same value goes to both
                // UD1 names.
                UD1 = Math.Abs(pmer1 - pmer2);

                Testy.frm.Uloz_do_table(P, UD1.ToString(), 3);
                Testy.frm.Uloz_do_table("UD1_MAX", UD1.ToString(), 3);

                // BIN_00 and a 0 V setpoint apply to the second pair, so UJ10 and UJ6_10 are read
                // with the tester supply at zero.
                Testy.BINNastav(BIN_00);
                Testy.ZNastav(0, 0);

                P = "UJ10";
                Testy.MUXNastav(MUX0.NEZAP, MUX1.NEZAP, MUX2.HAL, MUX3.NEZAP, MUX4.HAL, MUX5.NEZAP, MUX6.U_2, MUX7.NEZAP);    //Od 22.09.09 + 2004, Z172 - piny3-4 nezapojeny
                Testy.DMUXNastav(0, 0, 7, 0, 0, 0, 0, 0);
                Testy.wait.ms(200);
                Testy.CtiPrumer(out pmer1, 100, 300);
                Testy.frm.Uloz_do_table(P, pmer1.ToString(), 3);

                P = "UJ6_10";
                Testy.MUXNastav(MUX0.NEZAP, MUX1.NEZAP, MUX2.NEZAP, MUX3.HAL, MUX4.HAL, MUX5.NEZAP, MUX6.U_2, MUX7.NEZAP);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.wait.ms(200);
                Testy.CtiPrumer(out pmer2, 100, 300);
                Testy.frm.Uloz_do_table(P, pmer2.ToString(), 3);

                P = "UD2_MIN";
                // UD1 is reused for the second difference; its earlier value is already stored.
                UD1 = Math.Abs(pmer1 - pmer2);
                
                Testy.frm.Uloz_do_table(P, UD1.ToString(), 3);
                Testy.frm.Uloz_do_table("UD2_MAX", UD1.ToString(), 3);

            }

            //  - UJ1_7 - OK 26.11.2014
            private static void UJ1_7()
            {
                string P = "UJ1OFF";
                double pmer, prol, UB=0;

                Testy.BINNastav(32);
                Testy.ZNastav(3.7, 0);
                Testy.MUXNastav(MUX0.NEZAP, MUX1.NEZAP, MUX2.HAL, MUX3.NEZAP, MUX4.NEZAP, MUX5.NEZAP, MUX6.U_2, MUX7.NEZAP);   //Od 22.09.09 + 2004, Z172 - piny3-4 nezapojeny
                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);

                Testy.MNastav(MERVST.MER_U_KLASIK, 0);
                Testy.wait.ms(WAIT_STAB_100);

                // A single reading at 3.7 V goes to KalibraceU, and its result UB becomes the new
                // supply setpoint.
                Testy.MCti(out pmer);
                UB=KalibraceU(3.7, pmer);

                Testy.ZNastav(UB, 0); 
                Testy.wait.ms(WAIT_STAB_100);
                // prol is the gap between setpoint and measured voltage, e.g. UB = 3.72 and pmer =
                // 3.70 give 0.02; it is added to every later setpoint.
                Testy.MCti(out pmer); prol = UB - pmer;           


                Testy.DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);       // dioda A2 - ztrata pouzita pri teplote +25°C ~ 12mV
                Testy.wait.ms(WAIT_STAB_200);

                // The supply steps down through five levels, 200 ms each, ending at 2.45 + prol
                // before the averaged UJ1OFF reading; with prol = 0.02 the levels are 2.92, 2.72,
                // 2.62, 2.57 and 2.47.
                Testy.ZNastav(2.9 + prol, 0);
                Testy.wait.ms(WAIT_STAB_200);
                Testy.ZNastav(2.7 + prol, 0);
                Testy.wait.ms(WAIT_STAB_200);
                Testy.ZNastav(2.6 + prol, 0);
                Testy.wait.ms(WAIT_STAB_200);
                Testy.ZNastav(2.55 + prol, 0);
                Testy.wait.ms(WAIT_STAB_200);
                Testy.ZNastav(2.45 + prol, 0);
                Testy.wait.ms(WAIT_STAB_200);
                Testy.CtiPrumer(out pmer, 200, 1000);
                Testy.frm.Uloz_do_table(P, pmer.ToString(), 3);

                P = "UJ7OFF";
                Testy.MUXNastav(MUX0.NEZAP, MUX1.NEZAP, MUX2.NEZAP, MUX3.HAL, MUX4.NEZAP, MUX5.NEZAP, MUX6.U_2, MUX7.NEZAP);    //Od 22.09.09 + 2004, Z172 - piny3-4 nezapojeny
                // UJ7OFF is read at the same final supply level, with only the routing changed.
                Testy.DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);

                Testy.wait.ms(WAIT_STAB_200);
                Testy.CtiPrumer(out pmer, 100, 300);
                Testy.frm.Uloz_do_table(P, pmer.ToString(), 3);

                P = "UJ1ON";
                Testy.MUXNastav(MUX0.NEZAP, MUX1.NEZAP, MUX2.HAL, MUX3.NEZAP, MUX4.NEZAP, MUX5.NEZAP, MUX6.U_2, MUX7.NEZAP);    //Od 22.09.09 + 2004, Z172 - piny3-4 nezapojeny
                Testy.DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                // The ON readings follow the lowered supply of the OFF part; the supply is raised
                // in two steps to 3.2 + prol.
                Testy.ZNastav(3.00 + prol, 0);
                Testy.wait.ms(WAIT_STAB_100);
                Testy.ZNastav(3.2 + prol, 0);
                Testy.wait.ms(WAIT_STAB_200);
                Testy.CtiPrumer(out pmer, 100, 300);
                Testy.frm.Uloz_do_table (P, pmer.ToString(), 3);

                P="UJ7ON";
                Testy.MUXNastav(MUX0.NEZAP, MUX1.NEZAP, MUX2.NEZAP, MUX3.HAL, MUX4.NEZAP, MUX5.NEZAP, MUX6.U_2, MUX7.NEZAP);    //Od 22.09.09 + 2004, Z172 - piny3-4 nezapojeny
                Testy.DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);

                Testy.wait.ms(WAIT_STAB_200);
                Testy.CtiPrumer(out pmer, 100, 300);
                Testy.frm.Uloz_do_table(P, pmer.ToString(), 3);
                           
            }

            //  - UJ1_11_R_J11_1 - OK 26.11.2014
            private static void UJ1_11_R_J11_1()
            {

                string P = "UJ1";

                double pmer=0, pmer1=0, RJ111=0;


                // BIN word 96 and a fixed 2.45 V supply are used, with no KalibraceU or prol
                // correction as in UJ1_7.
                Testy.BINNastav(96);                                                        
                Testy.ZNastav(2.45, 0);
                Testy.MUXNastav(MUX0.NEZAP, MUX1.NEZAP, MUX2.HAL, MUX3.NEZAP, MUX4.NEZAP, MUX5.NEZAP, MUX6.U_2, MUX7.NEZAP);   //Od 22.09.09 + 2004, Z172 - piny3-4 nezapojeny
                Testy.DMUXNastav(0,0,3,0,0,0,0,0);

                Testy.MNastav(MERVST.MER_U_KLASIK, 0);
                Testy.wait.ms(100);
                Testy.CtiPrumer(out pmer, 100, 300);

                Testy.frm.Uloz_do_table(P, pmer.ToString(), 3);

                P = "UJ11";
                Testy.MUXNastav(MUX0.NEZAP, MUX1.NEZAP, MUX2.NEZAP, MUX3.HAL, MUX4.NEZAP, MUX5.NEZAP, MUX6.U_2, MUX7.NEZAP);
                Testy.DMUXNastav(0,0, 0, 2, 0,0, 0,0);                                              //zapnem zatez

                Testy.wait.ms(100);
                Testy.CtiPrumer(out pmer1, 100, 300);
              
                Testy.frm.Uloz_do_table(P, pmer1.ToString(), 3);

                P = "R-J11-1_MIN";
                // Relative change between the two voltages, multiplied by 10 and 1000. For
                // example, pmer = 2.40 and pmer1 = 2.46 give 0.06 / 2.40 = 0.025, then 250. The
                // sign is kept, so a drop gives a negative value, and pmer = 0 gives Infinity or
                // NaN.
                RJ111 = 10D * (pmer1 - pmer) / pmer * 1000; // vstupni proud omezovace je desetinasobkem kolimatorovoho proudu

                Testy.frm.Uloz_do_table(P, RJ111.ToString(), 3);
                Testy.frm.Uloz_do_table("R-J11-1_MAX", RJ111.ToString(), 3);
            }

            //  - RGB2-C6 - OK 26.11.2014
            private static void RGB2_C6()
            {

                string P = "RGB2-C6_MIN";
                double pmer = 0, pmer1=0;

                Testy.ZNastav(3.7, 0);

                Testy.MUXNastav(MUX0.NEZAP, MUX1.NEZAP, MUX2.HAL, MUX3.NEZAP, MUX4.NEZAP, MUX5.NEZAP, MUX6.U_2, MUX7.NEZAP);  //Od 22.09.09 + 2004, Z172 - piny3-4 nezapojeny
                Testy.DMUXNastav(0, 0, 6, 0, 0, 0, 3, 0); // A2= zataz omezovace

                Testy.MNastav(MERVST.MER_U_KLASIK, 0);

                // BIN_18 is set only after routing and meter mode, right before the settling wait.
                Testy.BINNastav(BIN_18);
                Testy.wait.ms(WAIT_STAB_200);
                Testy.CtiPrumer(out pmer, 100, 300);
                // Only DMUX6 changes for the second reading.
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                Testy.CtiPrumer(out pmer1, 100, 300);

                // The ratio is scaled by 160 and made positive, e.g. pmer = 3.2 and pmer1 = -0.8
                // give 40.
                double vys = Math.Abs(160 * pmer1 / pmer);

                #region LIMITY

                // The same value goes to both RGB2-C6 names.
                Testy.frm.Uloz_do_table(P, vys.ToString(), 3);
                Testy.frm.Uloz_do_table("RGB2-C6_MAX", vys.ToString(), 3);

                #endregion
            }
            #endregion
        }
    }
}
