/*
 * Runs the parameter sequence for a board: it opens the tester and the device link, calibrates the
 * supply once, prepares the device, and filters the grid's parameter rows. It then calls a
 * measuring routine for each selected row that has no measured value yet. Row filtering depends on
 * segmentovyDisplej, which is detected before the loop, and on the device's category list. The
 * finally block closes the tester and resets the shared crypto mode, board serial number and
 * calibration flag, also when a step throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using PELMELIO;
using KeyManager;
using static Telves.Comms.Core.DataFabric.PARAM;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class picoElcor_132
        {
            const int maxPokusu = 70;
            static bool segmentovyDisplej = false;
            public static FormObrazek formObrazek = null;
            /// <summary>
            /// Set by NapajeniKalibrovane and cleared in the finally block of Parametry, so
            /// calibration runs at most once per Parametry call.
            /// </summary>
            static bool zkalibrovaneNapajeni = false;

            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    Tester_Open("PPZ175", 10);
                    usbC1.Open_Desc("PPZ148C1", 38400);
                    PELMELIO.Pelmelio.isCrypted = CRYPTED_ELG.Unknown;
                    // uint.Parse throws on empty or non-numeric serial text; the finally block
                    // still closes the tester.
                    PELMELIO.Pelmelio.Elcor3_VyrobniCisloDesky = uint.Parse(frm.txtVyrC.Text);

                    ClassKeyManager.SetStorage("SQL", "");
                    Komunikace();
                    PrilozHlavici();
                    segmentovyDisplej = Testy.IsSegmentDisp(Testy.usbC1);

                    // Iterating backwards keeps indexes valid while rows are removed; any row
                    // whose filtered name comes back empty is dropped.
                    for (int i = dt.Rows.Count - 1; i >= 0; i--)
                    {
                        dt.Rows[i]["PARAMETR"] = MakeVersionFilter(dt.Rows[i]["PARAMETR"].ToString());
                        if (dt.Rows[i]["PARAMETR"].Equals(string.Empty)) dt.Rows.Remove(dt.Rows[i]);
                    }

                    List<string> kategorie = Vyr_c_zarizeni_ElcorLite(usbC1);
                    // When no category has 485 at characters 2 to 4, every row whose POPIS
                    // contains _# is removed.
                    if ((kategorie.FirstOrDefault(x => x.Substring(2, 3).Equals("485"))) == null)
                    {
                        for (int i = dt.Rows.Count - 1; i >= 0; i--)
                        {
                            if (dt.Rows[i]["POPIS"].ToString().Contains("_#")) dt.Rows.Remove(dt.Rows[i]);
                        }
                    }
                    // With the TESTUJ column visible, only rows with TESTUJ = 1 are taken; an
                    // empty filter selects all rows.
                    DataRow[] dRow = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (dRow == null || dRow.Length.Equals(0)) return;
                    foreach (DataRow k in dRow)
                    {
                        string p = k["PARAMETR"].ToString();
                        // Rows that already hold a measured value are skipped, so a routine that
                        // fills both its _MIN and _MAX rows runs once for the pair. Parameters
                        // that have no case below are ignored.
                        if (string.IsNullOrEmpty(p) || !string.IsNullOrEmpty(Namereno(p)))
                        {
                            continue;
                        }
                        frm.Blikej_gridem(p);

                        switch (p)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;

                            case "Iactiv_MIN":
                            case "Iactiv_MAX":
                                Iactiv();
                                break;

                            case "IKL_BAT_MIN":
                            case "IKL_BAT_MAX":
                                IKL_BAT();
                                break;

                            case "Ubz_MIN":
                            case "Ubz_MAX":
                                Ubz();
                                break;

                            case "Ub_MIN":
                            case "Ub_MAX":
                                Ub();
                                break;

                            case "INIC":
                                INIC();
                                break;

                            case "TYP_SYSTKONST":
                            case "OEM":
                                Typ_SystKonst();
                                break;
                        }
                    }
                }
                finally
                {
                    zkalibrovaneNapajeni = false;
                    Tester_Close();
                    PELMELIO.Pelmelio.isCrypted = CRYPTED_ELG.Unknown;
                    PELMELIO.Pelmelio.Elcor3_VyrobniCisloDesky = 0;
                }
            }
            /// <summary>
            /// For example, Ub_MIN_#G splits into Ub_MIN and G and becomes empty when a segment
            /// display was found, while Ub_MIN_#S becomes empty when none was. A name with no _#
            /// after its first character is returned unchanged.
            /// </summary>
            private static string MakeVersionFilter(string parametr)
            {
                if (parametr.IndexOf("_#") > 0)
                {
                    string[] items = parametr.Split(new[] { "_#" }, StringSplitOptions.None);
                    parametr = items[0];

                    if (items.FirstOrDefault(x => x.Equals("G")) != null && segmentovyDisplej) parametr = "";
                    if (items.FirstOrDefault(x => x.Equals("S")) != null && !segmentovyDisplej) parametr = "";

                }
                return parametr;
            }



            /// <summary>
            /// Sets the supply to U, reads it back after 1 s, then sets it to KalibraceU of the
            /// target and the reading, followed by BINNastav(1) and a 4 s wait. Returns at once
            /// once the flag is already set.
            /// </summary>
            private static void NapajeniKalibrovane(double U)
            {
                if (zkalibrovaneNapajeni) return;

                Testy.MUXNastav(MUX0.X, MUX1.X, MUX2.X, MUX3.X, MUX4.X, MUX5.k3, MUX6.k2, MUX7.X);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 1, 0, 0);
                Testy.MNastav(MERVST.U100, 0);

                Testy.ZNastav(U, 0);
                Testy.wait.ms(1000);

                double u;
                Testy.MCti(out u);

                Testy.ZNastav(Testy.KalibraceU(U, u, 1), 0);
                Testy.BINNastav(1);

                zkalibrovaneNapajeni = true;
                Testy.wait.ms(4000);
            }

            private static void Komunikace()
            {
                //nastav všechny dmux na 0
                NapajeniKalibrovane(3.6);

                // The supply is calibrated to 3.6 V before this routing is applied and the JJ_uA
                // range is selected.
                Testy.MUXNastav(MUX0.X, MUX1.X, MUX2.X, MUX3.X, MUX4.k5, MUX5.k6, MUX6.k2, MUX7.X);

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.JJ_uA, 0);
            }

        }
    }
}
