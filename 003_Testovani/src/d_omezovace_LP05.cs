/*
 * Runs the LP05 board tests for the rows chosen in frm.grid, in one of two modes fixed at the
 * start. After Tester_Open, JeBaterka reads a voltage to decide whether a battery is connected and
 * stores the answer in jeBat. The serial number in frm.txtVyrC is then checked against that mode,
 * and a mismatch throws before any row is measured. The row loop measures the board only without a
 * battery and measures UBAT only with one, so rows belonging to the other mode stay empty. Each
 * measuring method routes the tester, waits for a value with CekejNaIntervalPrumerMin, and writes
 * it under both its _MIN and _MAX name.
 */
using System;
using System.Data;
using System.Linq;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static class d_omezovace_LP05
        {
            /// <summary>
            /// Set once per Parametry run from JeBaterka and read by the switch cases to choose the
            /// mode.
            /// </summary>
            static bool jeBat;

            public static void Parametry()
            {
                var dt = (DataTable)frm.grid.DataSource;
                try
                {
                    var rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");//vyberu pouze ty radky, které se budou testovat
                    if (rows == null || rows.Length.Equals(0)) return;

			        Tester_Open("PPZ265");
                    jeBat = JeBaterka();
                    // With a battery, the two fixed serials 1503700001 and 1503700002 are refused,
                    // and the number must be read from the battery. Without one, only those two
                    // serials are accepted. Either exception skips the row loop, and finally still
                    // calls Tester_Close.
                    if (jeBat && (frm.txtVyrC.Text.Equals("1503700001") || frm.txtVyrC.Text.Equals("1503700002"))) throw new Exception("Nelze použít VYR_C: 1503700001 nebo 1503700002, načtěte jej z baterie");
                    if (!jeBat && (!frm.txtVyrC.Text.Equals("1503700001") && !frm.txtVyrC.Text.Equals("1503700002"))) throw new Exception("Sejměte příslušné VYR_C z jehlového pole");
                    //** Testování - procházení jednotlivých parametrů ze seznamu v gridu **
                    foreach (DataRow r in rows)
                    {
                        var row = r["PARAMETR"].ToString();
                        // Rows with no name, or for which Namereno already returns a value, are
                        // skipped.
                        if (string.IsNullOrEmpty(row) || !string.IsNullOrEmpty(Namereno(row))) continue;

                        frm.Blikej_gridem(row);

                        switch (row)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C": Tester_identif(); break;

                            case "VER_DPS": VER_DPS(); break;

                            case "IZ200_MIN":
                            // Each case runs its method only in the matching mode. Otherwise break
                            // leaves the row unmeasured.
                            case "IZ200_MAX": if (!jeBat) IZ200(); break;

                            case "UP_D2_MIN":
                            case "UP_D2_MAX": if (!jeBat)  UP_D2(); break;

                            case "UP_D1_MIN":
                            case "UP_D1_MAX": if (!jeBat)   UP_D1(); break;

                            case "UP_D3_MIN": 
                            case "UP_D3_MAX": if (!jeBat) UP_D3(); break;

                            case "U_F1_MIN": 
                            case "U_F1_MAX": if (!jeBat) U_F1(); break;

                            case "IZ_D3_MIN":
                            case "IZ_D3_MAX": if (!jeBat) IZ_D3(); break;

                            case "IZ_D1_MIN": 
                            case "IZ_D1_MAX": if (!jeBat) IZ_D1(); break;

                            case "IZ_D2_MIN": 
                            case "IZ_D2_MAX": if (!jeBat) IZ_D2(); break;

                            case "UBAT_MIN":
                            case "UBAT_MAX": if (jeBat) UBAT(); break;

                            case "UBAT_Z200_MIN":
                            case "UBAT_Z200_MAX": if (jeBat) UBAT_Z200(); break;


                            default: break;
                        }
                    }
                }
                finally { Tester_Close(); }
            }




            //*************************************** TESTOVACI FUNKCE ********************************************
            private static bool JeBaterka()
            {
                Double U = 0; 
                MUXNastav(MUX0.vupl, MUX1.UP_D1, MUX2.vupl, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.GB2_12, MUX7.vupl); DMUXNastav(0, 1, 0, 0, 0, 0, 2, 0);
                MNastav(Tester.MERVST.OUT_UBAT, 0);
                wait.ms(300);
                MCti(out U);
                // The absolute value makes either polarity count. A reading of -6 or 6 gives true,
                // while 4.9 gives false.
                return (Math.Abs(U) > 5);
            }
            private static void IZ200()
            {
                String param = "IZ200_MIN"; Double I;
                BINNastav(0x10);
                ZNastav(10, 0);
                // Every MUX is set to vupl, every DMUX value to 0, and the reading is taken from
                // OUT_RB200.
                MUXNastav(MUX0.vupl, MUX1.vupl, MUX2.vupl, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.vupl, MUX7.vupl); DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.OUT_RB200, 0);
                CekejNaIntervalPrumerMin(param, out I, 0, 100, 3000, 300);

                // This stores with 0 as the last argument, where the other tests pass 3, and
                // CekejNaIntervalPrumerMin also gets 0 in that position here.
                frm.Uloz_do_table(param, I.ToString(), 0);
                frm.Uloz_do_table("IZ200_MAX", I.ToString(), 0);
            }

            private static void UP_D2()
            {
                String param = "UP_D2_MIN"; Double U;
                BINNastav(0x10);
                ZNastav(10, 0);
                MUXNastav(MUX0.GB2_12, MUX1.UP_D2, MUX2.vupl, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.vupl, MUX7.vupl); DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.OUT_UBAT, 0);
                CekejNaIntervalPrumerMin(param, out U, 3, 100, 3000, 300);

                frm.Uloz_do_table(param, U.ToString(), 3);
                frm.Uloz_do_table("UP_D2_MAX", U.ToString(), 3);
            }



            private static void UP_D1()
            {
                String param = "UP_D1_MIN"; Double U;
                BINNastav(0x10);
                ZNastav(10,0);
                MUXNastav(MUX0.GB1_C, MUX1.UP_D1, MUX2.vupl, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.vupl, MUX7.vupl); DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.OUT_UBAT, 0);

                CekejNaIntervalPrumerMin(param, out U, 3, 100, 3000, 300);
                frm.Uloz_do_table(param, U.ToString(), 3);
                frm.Uloz_do_table("UP_D1_MAX", U.ToString(), 3);
            }

            private static void UP_D3()
            {
                String param = "UP_D3_MIN"; Double U;
                BINNastav(0x10);
                ZNastav(10, 0);
                MUXNastav(MUX0.GB2_12, MUX1.vupl, MUX2.vupl, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.vupl, MUX7.GB1_12); DMUXNastav(2, 0, 0, 0, 0, 0, 0, 3); 
                MNastav(Tester.MERVST.OUT_UBAT, 0);

                CekejNaIntervalPrumerMin(param, out U, 3, 100, 3000, 300);
                frm.Uloz_do_table(param, U.ToString(), 3);
                frm.Uloz_do_table("UP_D3_MAX", U.ToString(), 3);
            }

            private static void U_F1()
            {
                String param = "U_F1_MIN"; Double U;
                BINNastav(0x10);
                ZNastav(10, 0);
                MUXNastav(MUX0.GB1_C, MUX1.vupl, MUX2.vupl, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.vupl, MUX7.GB2_C); DMUXNastav(1, 0, 0, 0, 0, 0, 0, 3);
                MNastav(Tester.MERVST.Ubat, 0);
                CekejNaIntervalPrumerMin(param, out U, 3, 100, 3000, 300);

                frm.Uloz_do_table(param, U.ToString(), 3);
                frm.Uloz_do_table("U_F1_MAX", U.ToString(), 3);
            }


            private static void IZ_D3()
            {
                String param = "IZ_D3_MIN"; Double I;
                // The value 32 equals 0x20. IZ_D1 uses 0x60 and IZ_D2 uses 0xe0, each adding one
                // more bit to the previous pattern (0x20, then 0x40, then 0x80).
                BINNastav(32);
                ZNastav(10, 0);
                MUXNastav(MUX0.vupl, MUX1.IZ1W20, MUX2.vupl, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.GB2_12, MUX7.vupl); DMUXNastav(0, 3, 0, 0, 0, 0, 2, 0);
                MNastav(Tester.MERVST.IZ1W20, 0);
                CekejNaIntervalPrumerMin(param, out I, 3, 100, 3000, 300);

                frm.Uloz_do_table(param, I.ToString(), 3);
                frm.Uloz_do_table("IZ_D3_MAX", I.ToString(), 3);
            }

            private static void IZ_D1()
            {
                String param = "IZ_D1_MIN"; Double I;
                BINNastav(0x60);
                ZNastav(10, 0);
                MUXNastav(MUX0.vupl, MUX1.IZ1W20, MUX2.vupl, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.GB2_12, MUX7.vupl); DMUXNastav(0, 0, 0, 0, 0, 0, 2, 0);
                MNastav(Tester.MERVST.IZ1W20, 0);
                CekejNaIntervalPrumerMin(param, out I, 3, 100, 3000, 300);

                frm.Uloz_do_table(param, I.ToString(), 3);
                frm.Uloz_do_table("IZ_D1_MAX", I.ToString(), 3);
            }

            private static void IZ_D2()
            {
                String param = "IZ_D2_MIN"; Double I;
                BINNastav(0xe0);
                ZNastav(10, 0);
                MUXNastav(MUX0.vupl, MUX1.IZ1W20, MUX2.vupl, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.GB2_12, MUX7.vupl); DMUXNastav(0, 4, 0, 0, 0, 0, 2, 0);
                MNastav(Tester.MERVST.IZ1W20, 0);
                CekejNaIntervalPrumerMin(param, out I, 3, 100, 3000, 300);

                frm.Uloz_do_table(param, I.ToString(), 3);
                frm.Uloz_do_table("IZ_D2_MAX", I.ToString(), 3);
            }


            private static void UBAT()
            {
                String param = "UBAT_MIN"; 
                Double U = 0;
                BINNastav(0x0);
                // The battery tests use ZNastav(0, 0) and BINNastav(0x0) instead of ZNastav(10, 0)
                // and 0x10. The routing is the same as the one JeBaterka reads.
                ZNastav(0, 0);
                MUXNastav(MUX0.vupl, MUX1.UP_D1, MUX2.vupl, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.GB2_12, MUX7.vupl); DMUXNastav(0, 1, 0, 0, 0, 0, 2, 0);
                MNastav(Tester.MERVST.OUT_UBAT, 0);
                CekejNaIntervalPrumerMin(param, out U, 3, 100, 3000, 300);

                frm.Uloz_do_table(param, U.ToString(), 3);
                frm.Uloz_do_table("UBAT_MAX",U.ToString(), 3);
            }


            private static void UBAT_Z200()
            {
                String param = "UBAT_Z200_MIN";
                Double U = 0;
                Boolean nabito = false; //jedeme dokola, ve foru se na to kouknu a nabijeni nastavi na true


                ZNastav(0, 0); BINNastav(0x0);
                MUXNastav(MUX0.vupl, MUX1.UP_D1, MUX2.vupl, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.GB2_12, MUX7.vupl); DMUXNastav(0, 1, 0, 0, 0, 0, 2, 0);
                MNastav(Tester.MERVST.OUT_UBAT, 0);
 
                //** zjistim zda neni nabito uz na vstupu (prechodem relatko, zkratem) **
                MCti(out U);
                // This check runs once before any charging starts. The exception leaves Parametry,
                // and finally still calls Tester_Close.
                if (U < 0) throw new Exception("Obrácená polarita baterie.");

                for(int i = 0; i < 2; i++)
                {   //jedeme 2krat dokola, pokud není napětí na baterii >4V, tak se udělá komplexní reset od relátka po D_OZ
                    if (nabito || frm.StopTest)
                        break;
                 
                    //** zjistim zda neni nabito uz na vstupu (prechodem relatko, zkratem), pokud ne, tak zacnu testovat VISTUP_Z200 - nabíjecí cyklus 
                    BINNastav(0x80); wait.s(30); MCti(out U); BINNastav(0x0); nabito = U >= 4;

                    // Up to six more 15 s pulses follow. One pass can therefore spend 30 + 6 × 15
                    // = 120 s charging, then 5 s and 2 s more, before the final wait. frm.StopTest
                    // cuts this short.
                    for (int j = 0; j < 6; j++)
                    {
                        if (nabito || frm.StopTest)
                            break;

                        BINNastav(0x80); wait.s(15); MCti(out U); BINNastav(0x0); nabito = U >= 4;
                    }
                    wait.s(5);
                    BINNastav(0x10);  wait.s(2); 
                    // nabito is replaced by this call's result. A failed wait starts the second
                    // pass even if U reached 4 during charging, while a successful one ends the
                    // outer loop at its next check.
                    nabito = CekejNaIntervalPrumerMin(param, out U, 3, 100, 5000, 300);
                }

                // U holds the last reading taken, either from CekejNaIntervalPrumerMin or from the
                // read before the loop if frm.StopTest was already set.
                frm.Uloz_do_table(param,  U.ToString(), 3);
                frm.Uloz_do_table("UBAT_Z200_MAX", U.ToString(), 3);
            }
        }
    }
}
