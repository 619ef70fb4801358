/*
 * Runs board tests on a test fixture and writes each result into the TESTY grid through
 * frm.Uloz_do_table. Each Parametry entry point works the same way. It takes the rows to test from
 * the grid's DataTable and opens the tester with its fixture code. It then checks board or battery
 * state, and for every parameter still unmeasured it calls a routine that switches the tester
 * (BINNastav, ZNastav, MUXNastav, DMUXNastav, MNastav), waits, reads and stores. The static
 * test_s_baterkou flag is set once before the loop and decides which parameters may run. A finally
 * block closes the tester however the run ends.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;

using GenDB;
using Tester;

// Funkce pro testování parametru a ukládání jejich výsledků do tabulky TESTY

namespace Testovani
{
    static partial class Testy
    {
        #region CL1

        public static partial class CL1
        {
            /// <summary>
            /// Groups byte constants under one name; each trailing comment notes the data type of
            /// the item at that value.
            /// </summary>
            struct regMSP
            {
                public const byte ident_modulu = 0; // char
                public const byte c_revize = 1; // char
                public const byte vyr_c = 2; // char
                public const byte per_cteni = 7; // word
                public const byte status_okam = 18; // char
                public const byte pocitadlo1 = 19; // long
                public const byte heslo = 33; // 2 byte
                public const byte adresa = 35; // char
                public const byte data_asyn = 38; // int
                public const byte data_syn = 103; // int
            }

            /// <summary>
            /// Takes one averaged reading with ZLED1 switched in and stores it under both the
            /// I_AO3_MIN and I_AO3_MAX names.
            /// </summary>
            static private void I_AO3()
            {
                string i_param = "I_AO3_MIN";
                double v;

                BINNastav(0x00);

                MNastav(MERVST.UDCB, 0);
                ZNastav(2.5, 5);

                DMUXNastav(0, 0, 2, 0, 2, 0, 0, 0);
                MUXNastav(MUX0.X, MUX1.X, MUX2.X, MUX3.X, MUX4.UC, MUX5.X, MUX6.AO3, MUX7.X);

                wait.ms(500);

                // Only MUX2 changes here, to ZLED1, after the rest of the routing has had 500 ms
                // to settle.
                MUXNastav(MUX0.X, MUX1.X, MUX2.ZLED1, MUX3.X, MUX4.UC, MUX5.X, MUX6.AO3, MUX7.X);
                CekejNaIntervalPrumerMin(i_param, out v, 3, 100, 5000, 500);
                frm.Uloz_do_table(i_param, v.ToString(), 3);
                // Both rows get the same number, so one measurement fills the MIN and MAX
                // parameters alike.
                frm.Uloz_do_table("I_AO3_MAX", v.ToString(), 3);   // mA
	        }

            /// <summary>
            /// Pass/fail check: stores "OK" or "ERR" instead of a number.
            /// </summary>
            static private void LED()
            {
                string param = "LED";
                double v;
                bool ok;

                BINNastav(0x01); // Rozepnuti ze zkratu

                MUXNastav(MUX0.X, MUX1.X, MUX2.ZLED2, MUX3.X, MUX4.UC, MUX5.X, MUX6.X, MUX7.X);
                DMUXNastav(0, 0, 1, 0, 1, 0, 0, 0);

                MNastav(MERVST.THC0_Thc, 0);
                ZNastav(0.0, 5);

                wait.ms(1500); // doba pro ustaleni signalu pred merenim

                // MCti takes a single reading, with no averaging, after the fixed 1.5 s wait.
                MCti(out v);

                // Both bounds are exclusive: 2.0 gives OK, while 1.7 or 2.4 exactly gives ERR.
                ok = (v > 1.7 && v < 2.4);

	            frm.Uloz_do_table(param, ok ? "OK" : "ERR");
	        }
        }

        #endregion
        #region D_BATERIE_LP04S

        /// <summary>
        /// Tests a board that may carry four batteries. The battery count found at start decides
        /// whether the no-battery group (IZ) or the battery group (I_Rz, UTP1–4) may be measured.
        /// </summary>
        public static class d_baterie_LP04S
        {
            /// <summary>
            /// Written by Parametry from PocetBaterii before the parameter loop and read only by
            /// its dispatch guards; true means all four positions read above 3.
            /// </summary>
            static bool test_s_baterkou;

            public static void Parametry()
            {
                // zobrazit Sql tabulku
                DataTable dtTesty = (DataTable) frm.grid.DataSource;
                try
                {
                    // najit parametry k testovani
                    DataRow[] dataRows = dtTesty.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // This return sits inside the try, so the finally block still runs
                    // Tester_Close.
                    if (dataRows == null || dataRows.Length.Equals(0)) return;
                    Tester_Open("PPZ279", 10);

                    // A count of 0 means the board is tested without batteries and 4 means with
                    // batteries; counts 1, 2 or 3 stop the whole run with an exception.
                    int pozice = PocetBaterii();
                    if (pozice > 0 && pozice < 4)
                    {
                        MonitorPrint("\r\nNa DPS rozpoznány méně než 3 baterie");
                        throw new Exception("Na DPS rozpoznány méně než 3 baterie");
                    }
                    test_s_baterkou = pozice.Equals(4);
                    MonitorPrint("\r\n====DPS " + (test_s_baterkou ? "s bateriemi" : "bez baterii"));

                    foreach (DataRow r in dataRows)
                    {
                        string param = r["PARAMETR"].ToString();
                        // Rows with no parameter name, and rows for which Namereno returns a
                        // non-empty value, are skipped, so a rerun only works on parameters not
                        // yet filled.
                        if (string.IsNullOrEmpty(param) || !string.IsNullOrEmpty(Namereno(param)))
                        {
                            continue;
                        }

                        frm.Blikej_gridem(param);
                        // Names not listed here are highlighted but nothing is measured for them.
                        // Paired names such as IZ_MIN and IZ_MAX call one routine that stores
                        // both.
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

                            // bez baterky
                            case "IZ_MIN":
                            case "IZ_MAX":
                                // The exception leaves the loop at once; the parameters after it
                                // stay unmeasured and the finally block closes the tester.
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                // Besides IZ this routine also stores UD1–UD3 MIN/MAX, even though
                                // only the IZ names lead here.
                                IZ_UD1_3();
                                break;

                            // s baterkou
                            case "I_Rz_MIN":
                            case "I_Rz_MAX":
                            case "UTP1_MIN":
                            case "UTP1_MAX":
                            case "UTP2_MIN":
                            case "UTP2_MAX":
                            case "UTP3_MIN":
                            case "UTP3_MAX":
                            case "UTP4_MIN":
                            case "UTP4_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                // One call stores I_Rz and all four UTP voltages, each under its
                                // MIN and MAX name.
                                I_Rz_UTP1_4();
                                break;
                        }
                    }
                }
                finally
                {
                    // Runs on normal completion, on the early return and on any exception,
                    // including the battery-count and guard exceptions above.
                    Tester_Close();
                }
            }

            // zjisti počet zapojených baterií
            static private int PocetBaterii()
            {
                // Switches the third DMUX argument through 0, 1, 2 and 5, takes one reading at
                // each position, and counts every reading above 3. For example, readings 3.7, 3.6,
                // 0.1 and 3.8 give 3, which Parametry rejects.
                double v = 0;
                int baterie = 0;

                MUXNastav(MUX0.X, MUX1.X, MUX2.ZTC2_RTD, MUX3.X, MUX4.X, MUX5.X, MUX6.UID_74, MUX7.X);
                DMUXNastav(00, 0, 0, 0, 0, 0, 0x00, 0);

                // The meter mode is set once, before the first read, and stays in place for the
                // three readings that follow.
                MNastav(MERVST.UDCA, 0);
                MCti(out v);
                if (v > 3) baterie++;

                DMUXNastav(00, 0, 01, 0, 0, 0, 0x00, 0);
                MCti(out v);
                if (v > 3) baterie++;

                DMUXNastav(00, 0, 02, 0, 0, 0, 0x00, 0);
                MCti(out v);
                if (v > 3) baterie++;

                DMUXNastav(00, 0, 05, 0, 0, 0, 0x00, 0);
                MCti(out v);
                if (v > 3) baterie++;

                return baterie;
            }

            /// <summary>
            /// First measures current with all MUX/DMUX channels cleared, then battery voltages 1
            /// to 3 one after another. Each value is stored under both its MIN and MAX name.
            /// </summary>
            static private void IZ_UD1_3()
            {
                string param = "IZ_MIN";
                double v;

                BINNastav(0x30);
                ZNastav(1.9, 0);
                MUXNastav(MUX0.X, MUX1.X, MUX2.X, MUX3.X, MUX4.X, MUX5.X, MUX6.X, MUX7.X);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MNastav(MERVST.I, 0);
                wait.ms(1000);

                CekejNaIntervalPrumerMin(param, out v, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, v.ToString(), 3);
                frm.Uloz_do_table("IZ_MAX", v.ToString(), 3);     // mA

                // Napeti baterie 1-U01
                param = "UD1_MIN";
                // Battery voltages use the same routing and meter mode as PocetBaterii, with the
                // seventh DMUX argument set to 01. The third argument (0, 1, 2) then picks the
                // battery.
                MUXNastav(MUX0.X, MUX1.X, MUX2.ZTC2_RTD, MUX3.X, MUX4.X, MUX5.X, MUX6.UID_74, MUX7.X);
                MNastav(MERVST.UDCA, 0);
                DMUXNastav(00, 0, 0, 0, 0, 0, 01, 0);
                wait.ms(200);  // rozeznani baterky

                CekejNaIntervalPrumerMin(param, out v, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, v.ToString(), 3);
                frm.Uloz_do_table("UD1_MAX", v.ToString(), 3);

                // Napeti baterie 2-U02
                param = "UD2_MIN";
                DMUXNastav(00, 0, 01, 0, 0, 0, 01, 0);
                wait.ms(200);  // rozeznani baterky

                CekejNaIntervalPrumerMin(param, out v, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, v.ToString(), 3);
                frm.Uloz_do_table("UD2_MAX", v.ToString(), 3);

                // Napeti baterie 3-U03
                param = "UD3_MIN";
                DMUXNastav(00, 0, 02, 0, 0, 0, 01, 0);
                wait.ms(200);  // rozeznani baterky

                CekejNaIntervalPrumerMin(param, out v, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, v.ToString(), 3);
                frm.Uloz_do_table("UD3_MAX", v.ToString(), 3);
            }

            /// <summary>
            /// Measures the battery current as a voltage divided by 33, then the four UTP voltages.
            /// It needs the batteries connected, which BINNastav(0x01) restores first.
            /// </summary>
            static private void I_Rz_UTP1_4()
            {
                string param = "I_Rz_MIN";
                double v, pp;

                BINNastav(0x01); //zpet na baterku

                // I baterie
                MUXNastav(MUX0.X, MUX1.X, MUX2.ZTC2_RTD, MUX3.X, MUX4.X, MUX5.X, MUX6.UID_74, MUX7.X);
                DMUXNastav(00, 0, 04, 0, 0, 0, 02, 0);
                MNastav(MERVST.UDCA, 0);
                wait.ms(1000);

                CtiPrumer(out v, 100, 300);
                // Plain division of the averaged reading: 0.66 becomes 0.02, and that value goes
                // into both I_Rz rows.
                pp = v / 33;
                frm.Uloz_do_table(param, pp.ToString(), 3);
                frm.Uloz_do_table("I_Rz_MAX", pp.ToString(), 3);

                // UTP1
                param = "UTP1_MIN";
                // Clearing the seventh DMUX argument back to 00 moves from the current routing to
                // the voltage routing; the third argument then selects positions 0, 1, 2 and 5 as
                // in PocetBaterii.
                DMUXNastav(00, 0, 00, 0, 0, 0, 00, 0);
                wait.ms(200);

                // UTP1 to UTP3 pass 30000 as the fifth argument, where UTP4 and the other routines
                // in this class pass 2000.
                CekejNaIntervalPrumerMin(param, out v, 3, 100, 30000, 300);
                frm.Uloz_do_table(param, v.ToString(), 3);
                frm.Uloz_do_table("UTP1_MAX", v.ToString(), 3);

                // UTP2
                param = "UTP2_MIN";
                DMUXNastav(00, 0, 01, 0, 0, 0, 00, 0);
                wait.ms(200);

                CekejNaIntervalPrumerMin(param, out v, 3, 100, 30000, 300);
                frm.Uloz_do_table(param, v.ToString(), 3);
                frm.Uloz_do_table("UTP2_MAX", v.ToString(), 3);

                // UTP3
                param = "UTP3_MIN";
                DMUXNastav(00, 0, 02, 0, 0, 0, 00, 0);
                wait.ms(200);

                CekejNaIntervalPrumerMin(param, out v, 3, 100, 30000, 300);
                frm.Uloz_do_table(param, v.ToString(), 3);
                frm.Uloz_do_table("UTP3_MAX", v.ToString(), 3);

                // UTP4
                param = "UTP4_MIN";
                DMUXNastav(00, 0, 05, 0, 0, 0, 00, 0);
                wait.ms(200);  // rozeznani baterky

                CekejNaIntervalPrumerMin(param, out v, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, v.ToString(), 3);
                frm.Uloz_do_table("UTP4_MAX", v.ToString(), 3);
            }
        }
        # endregion D_BATERIE_LP04S

        #region D_OMEZOVACE_B01

        /// <summary>
        /// Tests the B01 board. Board presence must be confirmed before the battery check, and the
        /// battery state then decides which group of parameters may run.
        /// </summary>
        public static class d_omezovace_B01
        {
            /// <summary>
            /// Set once per run from JeBaterka and read by the dispatch guards and by DatCasInic,
            /// where it decides whether the supply is cycled before the EEPROM is read back.
            /// </summary>
            static bool test_s_baterkou;

            public static void Parametry()
            {
                // zobrazit Sql tabulku
                DataTable dtTesty = (DataTable) frm.grid.DataSource;
                try
                {
                    // najit parametry k testovani
                    DataRow[] dataRows = dtTesty.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (dataRows == null || dataRows.Length.Equals(0)) return;
                    // Runs only when at least one row was selected, so an empty selection never
                    // touches the tester apart from the Tester_Close in finally.
                    Tester_Open("PPZ218", 10);

                    // test detekce DPS
                    if (!JeDeska())
                    {
                        MonitorPrint("\r\nDPS do jehlového pole nezaložena");
                        throw new Exception("DPS do jehlového pole nezaložena");
                    }
                    test_s_baterkou = JeBaterka();
                    MonitorPrint("\r\nDPS s " + (test_s_baterkou ? "baterii" : "bez baterie"));

                    foreach (DataRow r in dataRows)
                    {
                        string param = r["PARAMETR"].ToString();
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
                            // One call writes the EEPROM record and stores both DatCasInic and
                            // BAT_TYP.
                            case "DatCasInic":
                            case "BAT_TYP":
                                DatCasInic();
                                break;

                            // bez baterky
                            case "IKL_MIN":
                            case "IKL_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze meřit s baterií");
                                IKL();
                                break;
                            case "U_MP2_MIN":
                            case "U_MP2_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze meřit s baterií");
                                U_MP2();
                                break;

                            case "R1-7_MIN":
                            case "R1-7_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze meřit s baterií");
                                R1_7();
                                break;

                            case "R8-9_MIN":
                            case "R8-9_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze meřit s baterií");
                                R8_9();
                                break;

                            // s baterkou
                            case "UGB1":
                            case "IGB1-C2_MIN":
                            case "IGB1-C2_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze meřit bez baterie");
                                U_IGB1_C2();
                                break;

                            case "UB_MP8_MIN":
                            case "UB_MP8_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze meřit bez baterie");
                                UB_MP8();
                                break;

                            case "UB_MP8_Z_MIN":
                            case "UB_MP8_Z_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze meřit bez baterie");
                                UB_MP8_Z();
                                break;
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }
            }

            /// <summary>
            /// Switches only the meter to UDCA and keeps whatever MUX/DMUX routing is active, here
            /// the routing left by JeDeska. A reading above 2 counts as a battery, so exactly 2.0
            /// returns false.
            /// </summary>
            static private bool JeBaterka()
            {
                double v;

                MNastav(MERVST.UDCA, 0);
                MCti(out v);
                return v > 2;
            }

            // test napeti od IO:bat+ a 1.8V.
            static private bool JeDeska()
            {
                double napeti;

                MUXNastav(MUX0.IO_MP5, MUX1.XX, MUX2.IO_MP5, MUX3.ZTERM4, MUX4.IO_MP5, MUX5.IO_MP5, MUX6.IO_MP5, MUX7.PicU);
                MNastav(MERVST.Ubatery, 0);
                MCti(out napeti);
                return napeti < 20;
            }

            /// <summary>
            /// Builds an EEPROM record from the production number, hardware version, server time
            /// and BAT_TYP, and writes it over I2C. It then reads the record back and compares it.
            /// The date is stored only on a match; BAT_TYP is always stored from the value read
            /// back.
            /// </summary>
            static private void DatCasInic()
            {
                string param = "DatCasInic";

                EEPROM.WRITE_DS2756_EEPROM_1 str = new EEPROM.WRITE_DS2756_EEPROM_1();
                EEPROM.WRITE_DS2756_EEPROM_1 str_cti = new EEPROM.WRITE_DS2756_EEPROM_1();
                // Both buffers take their size from StructSize of the same type, so the read-back
                // length equals the written length.
                byte[] bufTX = new byte[str.StructSize];
                byte[] bufRX = new byte[str_cti.StructSize];

                // nastaveni testeru
                BINNastav(0x10);
                ZNastav(3.6, 0);
                MUXNastav(MUX0.UREG, MUX1.XX, MUX2.ZI2C, MUX3.ZI2C, MUX4.XX, MUX5.XX, MUX6.ZI2C, MUX7.PicU);
                DMUXNastav(7, 0, 7, 7, 0, 0, 7, 0);

                // Convert.ToUInt32 throws on empty or non-numeric text and on values outside the
                // uint range, such as negative numbers, before anything is written.
                str.VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
                str.VerzeHW = HeliosVER_DPS();
                // The date and time come from the database server rather than the local clock.
                str.DatCasInic = GenDB.DB.GetServerDateTime(GenDB.DB.Con);
                // BAT_TYP must parse as a byte (0–255); a missing value, or one such as "300",
                // aborts the routine without writing anything.
                if (!byte.TryParse(Hodnota("BAT_TYP"), out str.StopMod)) throw new Exception("Hodnota parametru BAT_TYP nenalezena");
                str.Spotreba = 0;
                str.PocetRepasi = 0;

                // The record is written from buffer offset 0 to EEPROM address 0x00 of the I2C
                // device at 0xA0.
                str.Serialize(bufTX, 0);
                ZapisI2C(0xA0, 0x00, bufTX, 0x04);
                // Without a battery the supply is set to 0 for 500 ms and back to 3.6 V before the
                // read-back, so the comparison covers data that survived a power cycle. With a
                // battery, no cycle takes place.
                if (!test_s_baterkou)
                {
                    ZNastav(0, 0); //dovypnout
                    wait.ms(500);
                    ZNastav(3.6, 0);
                    wait.ms(100);
                }


                // cteni EEPROM
                CteniI2C(0xA0, 0x00, ref bufRX, bufRX.Length, 0x04);
                str_cti.Deserialize(bufRX, 0);

                string vys = string.Empty;
                // On any mismatch vys stays empty, and an empty string is stored for DatCasInic.
                if (str.IsEqual(str_cti)) vys = str_cti.DatCasInic.ToString();
                frm.Uloz_do_table(param, vys);
                // Stored even when the comparison fails, because it shows what the device actually
                // holds.
                frm.Uloz_do_table("BAT_TYP", str_cti.StopMod.ToString());
            }

            // Proud v klidovem stavu od baterky
            static private void IKL()
            {
                string param = "IKL_MIN";
                double i;

                BINNastav(0x10);
                ZNastav(3.6, 0);
                MUXNastav(MUX0.UREG, MUX1.XX, MUX2.XX, MUX3.XX, MUX4.XX, MUX5.XX, MUX6.XX, MUX7.PicU);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);

                MNastav(MERVST.I, 0);
                wait.ms(2000);

                CekejNaInterval(param, out i, 3, 200, 2000, 400);
                // The stored current never has a sign: a reading of -1.25 is stored as 1.25.
                i = Math.Abs(i);
                frm.Uloz_do_table(param, i.ToString(), 3);  // uA
                frm.Uloz_do_table("IKL_MAX", i.ToString(), 3);
            }

            static private void U_MP2()
            {
                string param = "U_MP2_MIN";
                double v;

                // The meter mode is set before the supply and routing, unlike most routines here;
                // no explicit wait comes before CekejNaInterval.
                BINNastav(0x10);
                MNastav(MERVST.UDCA, 0);

                // posilani proudu a cekani na ustaleni prostredi pri testu klidu
                ZNastav(3.6, 0);
                MUXNastav(MUX0.X, MUX1.XX, MUX2.XX, MUX3.ZTERM4, MUX4.XX, MUX5.XX, MUX6.XX, MUX7.PicU);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                CekejNaInterval(param, out v, 3, 200, 2000, 400);
                frm.Uloz_do_table(param, v.ToString(), 3);
                frm.Uloz_do_table("U_MP2_MAX", v.ToString(), 3);
            }

            /// <summary>
            /// Returns a ratio of two averaged readings: one in R1 mode, then one in RGB2 mode on
            /// the same routing. For example, 50 / 2 = 25 is stored under both R1-7 names.
            /// </summary>
            static private void R1_7()
            {
                string param = "R1-7_MIN";
                double r_baterka, rgb1, ohm;

                BINNastav(0x11);
                ZNastav(3.6, 0);
                MUXNastav(MUX0.X, MUX1.XX, MUX2.R1_7, MUX3.PicUR, MUX4.X, MUX5.X, MUX6.X, MUX7.X);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                // mereni RGB1
                MNastav(MERVST.R1, 0);
                // The 200 ms settle comes only before the first reading; the second is read right
                // after the mode change.
                wait.ms(200);
                CtiPrumer(out r_baterka, 100, 300);
                // RGB2
                MNastav(MERVST.RGB2, 0);
                CtiPrumer(out rgb1, 100, 300);
                // vypocet RGB = RGB1/RGB2
                ohm = r_baterka / rgb1;

                frm.Uloz_do_table(param, ohm.ToString(), 3);
                frm.Uloz_do_table("R1-7_MAX", ohm.ToString(), 3);
            }

            /// <summary>
            /// Same ratio as R1_7; only the routing differs, with MUX2 and MUX3 on R8_9 and the
            /// fourth DMUX argument set to 1.
            /// </summary>
            static private void R8_9()
            {
                string param = "R8-9_MIN";
                double r_baterka, rgb1, ohm;

                BINNastav(0x11);
                ZNastav(3.6, 0);
                MUXNastav(MUX0.X, MUX1.XX, MUX2.R8_9, MUX3.R8_9, MUX4.X, MUX5.X, MUX6.X, MUX7.X); // DMux v HW
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);

                // mereni RGB1
                MNastav(MERVST.R1, 0);
                wait.ms(200);
                CtiPrumer(out r_baterka, 100, 300);
                // RGB2
                MNastav(MERVST.RGB2, 0);
                CtiPrumer(out rgb1, 100, 300);
                // vypocet RGB = RGB1/RGB2
                ohm = r_baterka / rgb1;

                frm.Uloz_do_table(param, ohm.ToString(), 3);
                frm.Uloz_do_table("R8-9_MAX", ohm.ToString(), 3);
            }

            /// <summary>
            /// Stores the UGB1 voltage once, then a second averaged reading in R1 mode, scaled to
            /// IGB1-C2 and stored under both its MIN and MAX names.
            /// </summary>
            static private void U_IGB1_C2()
            {
                string param = "UGB1";
                double v;

                // napeti UGB1
                BINNastav(0x00);
                MUXNastav(MUX0.X, MUX1.X, MUX2.X, MUX3.XV, MUX4.X, MUX5.X, MUX6.X, MUX7.PicU);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                MNastav(MERVST.UDCA, 0);
                wait.ms(200);

                CtiPrumer(out v, 100, 300);
                frm.Uloz_do_table(param, v.ToString(), 3);

                // napeti IGB1_MIN
                param = "IGB1-C2_MIN";
                // The DMUX setting from the UGB1 step stays in place; only the MUX routing and the
                // meter mode change.
                MUXNastav(MUX0.X, MUX1.X, MUX2.XIG, MUX3.R8_9, MUX4.X, MUX5.X, MUX6.X, MUX7.X);
                MNastav(MERVST.R1, 0);
                wait.ms(200);

                CtiPrumer(out v, 100, 500);
                // The scaling is plain division: a reading of 6.4 is stored as 0.5.
                double napeti = v / 12.8; // Prepocet na IGB1-C2!!!

                frm.Uloz_do_table(param, napeti.ToString(), 3);
                frm.Uloz_do_table("IGB1-C2_MAX", napeti.ToString(), 3);
            }

            /// <summary>
            /// Reads UB_MP8 with BIN 0x00 and all DMUX channels at 0, waiting through
            /// CekejNaInterval with no separate settle time.
            /// </summary>
            static private void UB_MP8()
            {
                string param = "UB_MP8_MIN";
                double v;

                BINNastav(0x00);
                MUXNastav(MUX0.X, MUX1.X, MUX2.X, MUX3.UB_MP8, MUX4.X, MUX5.X, MUX6.X, MUX7.PicU);
                DMUXNastav(00, 0, 00, 0, 0, 0, 0x00, 0);
                MNastav(MERVST.UDCA, 0);
                CekejNaInterval(param, out v, 3, 200, 2000, 400);

                frm.Uloz_do_table(param, v.ToString(), 3);
                frm.Uloz_do_table("UB_MP8_MAX", v.ToString(), 3);
            }

            /// <summary>
            /// Measures UB_MP8 after the battery is switched off and back on. BIN 0x02 is held for
            /// 2 s before BIN 0x01 restores it.
            /// </summary>
            static private void UB_MP8_Z()
            {
                string param = "UB_MP8_Z_MIN";
                double v;

                BINNastav(0x02); // Vypnuti a zapnuti baterky
                MUXNastav(MUX0.X, MUX1.X, MUX2.X, MUX3.UB_MP8, MUX4.X, MUX5.X, MUX6.X, MUX7.PicU);
                DMUXNastav(00, 0, 00, 0, 0, 0, 0x00, 0);
                wait.ms(2000);

                // Start 
                BINNastav(0x01); // Zpet na baterku ihned pak se nastavuje
                // The meter is set and read right after reconnection, and the 4000 argument is
                // larger than in UB_MP8.
                MNastav(MERVST.UDCA, 0);
                CekejNaInterval(param, out v, 3, 200, 4000, 400);

                frm.Uloz_do_table(param, v.ToString(), 3);
                frm.Uloz_do_table("UB_MP8_Z_MAX", v.ToString(), 3);
            }

        }
        #endregion D_OMEZOVACE_B01

        #region D_OMEZOVACE_B02

        public static partial class d_omezovace_B02
        {
            /// <summary>
            /// Set once per run by this class's JeBaterka and read by the dispatch guards and by
            /// DatCasInic's decision to power-cycle the board.
            /// </summary>
            static bool test_s_baterkou;

            /// <summary>
            /// Same sequence as the B01 runner, with fixture code PPZ251, its own board and battery
            /// checks, and the R5 and R1-4 parameters.
            /// </summary>
            public static void Parametry()
            {
                // zobrazit Sql tabulku
                DataTable dtTesty = (DataTable) frm.grid.DataSource;
                try
                {
                    // najit parametry k testovani
                    DataRow[] dataRows = dtTesty.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (dataRows == null || dataRows.Length.Equals(0)) return;
                    Tester_Open("PPZ251", 10);

                    // test detekce DPS
                    if (!JeDeska())
                    {
                        MonitorPrint("\r\nDPS do jehlového pole nezaložena");
                        throw new Exception("DPS do jehlového pole nezaložena");
                    }
                    test_s_baterkou = JeBaterka();
                    MonitorPrint("\r\nDPS s " + (test_s_baterkou ? "baterii" : "bez baterie"));

                    foreach (DataRow r in dataRows)
                    {
                        string param = r["PARAMETR"].ToString();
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
                            case "DatCasInic":
                            case "BAT_TYP":
                                DatCasInic();
                                break;

                            // bez baterky
                            case "U_MP2_MIN":
                            case "U_MP2_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze meřit s baterií");
                                U_MP2();
                                break;

                            case "R5_MIN":
                            case "R5_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze meřit s baterií");
                                R5();
                                break;

                            case "R1-4_MIN":
                            case "R1-4_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze meřit s baterií");
                                R1_4();
                                break;

                            case "IKL_MIN":
                            case "IKL_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze meřit s baterií");
                                IKL();
                                break;

                            // s baterkou
                            case "UGB1":
                            case "IGB1-C2_MIN":
                            case "IGB1-C2_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze meřit bez baterie");
                                U_IGB1_C2();
                                break;

                            case "UB_MP8_MIN":
                            case "UB_MP8_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze meřit bez baterie");
                                UB_MP8();
                                break;

                            case "UB_MP8_Z_MIN":
                            case "UB_MP8_Z_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze meřit bez baterie");
                                UB_MP8_Z();
                                break;
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }
            }

            // test napeti od IO:bat+ a 1.8V.
            static private bool JeDeska()
            {
                double napeti;

                // Differs from the B01 check: it uses ZTERM5 on MUX3 and sets the fourth DMUX
                // argument to 1, with the same threshold of below 20.
                MUXNastav(MUX0.IO_MP5, MUX1.XX, MUX2.IO_MP5, MUX3.ZTERM5, MUX4.IO_MP5, MUX5.IO_MP5, MUX6.IO_MP5, MUX7.PicU);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                MNastav(MERVST.Ubatery, 0);
                MCti(out napeti);
                return napeti < 20;
            }

            /// <summary>
            /// When the first UDCA reading is above 2, BIN 0x02 is pulsed for 300 ms and then set
            /// back to 0x00. The result comes from the second reading, which is also taken when no
            /// pulse was sent.
            /// </summary>
            static private bool JeBaterka()
            {
                double v;

                MNastav(MERVST.UDCA, 0);
                MCti(out v);

                // Zapnuti baterky
                if (v > 2)
                {
                    BINNastav(0x02);
                    wait.ms(300);
                    BINNastav(0x00);
                }
                MCti(out v);
                return v > 2;
            }

            /// <summary>
            /// Writes two EEPROM records, at 0x00 and 0x18, and reads both back. DatCasInic is
            /// stored only when both records match what was written.
            /// </summary>
            static private void DatCasInic()
            {
                string param = "DatCasInic";

                EEPROM.WRITE_DS2756_EEPROM_1 str = new EEPROM.WRITE_DS2756_EEPROM_1();
                EEPROM.WRITE_DS2756_EEPROM_2 str2 = new EEPROM.WRITE_DS2756_EEPROM_2();
                // bufTX is sized for the first record and reused for the second, so the second
                // record's Serialize must fit into that size.
                byte[] bufTX = new byte[str.StructSize];
                EEPROM.WRITE_DS2756_EEPROM_1 str_cti = new EEPROM.WRITE_DS2756_EEPROM_1();
                EEPROM.WRITE_DS2756_EEPROM_2 str_cti2 = new EEPROM.WRITE_DS2756_EEPROM_2();
                byte[] bufRX = new byte[str_cti.StructSize];

                // nastaveni testeru
                BINNastav(0x10);
                ZNastav(3.6, 0);
                MUXNastav(MUX0.UREG, MUX1.XX, MUX2.ZI2C, MUX3.ZI2C, MUX4.XX, MUX5.XX, MUX6.ZI2C, MUX7.PicU);
                DMUXNastav(7, 0, 7, 7, 0, 0, 7, 0);

                str.VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
                str.VerzeHW = HeliosVER_DPS();
                str.DatCasInic = GenDB.DB.GetServerDateTime(GenDB.DB.Con);
                // In this variant StopMod is always 0xcc; the value read back is stored as BAT_TYP.
                str.StopMod = 0xcc;
                str.Spotreba = 0;
                str.PocetRepasi = 0;

                // The first record goes to EEPROM address 0x00, like in B01.
                str.Serialize(bufTX, 0);
                ZapisI2C(0xA0, 0x00, bufTX, 0x04);

                str2.MaxCapacity = 15.5f;
                str2.SelfDischargeCurrentDaily = 40;
                str2.batVoltageWarning = 3;
                str2.batVoltageError = 2.85f;

                str2.Serialize(bufTX, 0);
                // The second record goes to address 0x18 through the same I2C device 0xA0.
                ZapisI2C(0xA0, 0x18, bufTX, 0x04);

                // Without a battery the board is switched with BIN 0x02 and then 0x10 before the
                // read-back, so the data is checked after a power cycle.
                if (!test_s_baterkou)
                {
                    wait.ms(100);
                    BINNastav(0x02);
                    wait.ms(3000); // nevime kdy se to uplne vypne
                    BINNastav(0x10);
                    wait.ms(500);
                }


                // cteni EEPROM
                CteniI2C(0xA0, 0x00, ref bufRX, bufRX.Length, 0x04);
                str_cti.Deserialize(bufRX, 0);

				// cteni EEPROM 
				CteniI2C(0xA0, 0x18, ref bufRX, bufRX.Length, 0x04);
				str_cti2.Deserialize(bufRX, 0);

                string vys = string.Empty;
                if (str.IsEqual(str_cti)) vys = str_cti.DatCasInic.ToString();
                // A mismatch in the second record clears vys even when the first record matched,
                // so both records must match for the date to be stored.
                if (!str2.IsEqual(str_cti2)) vys = "";
                frm.Uloz_do_table(param, vys);
                // BAT_TYP always stores the StopMod value read back from the first record,
                // whatever the comparison result.
                frm.Uloz_do_table("BAT_TYP", str_cti.StopMod.ToString());
            }
        }

        #endregion D_OMEZOVACE_B02
    }
}
