/*
 * Parametry reads the selected rows from the form's grid, opens the tester and checks that the
 * board is in place. It then passes each row's parameter name to the method that measures its
 * group. Tester_Close sits in a finally block, so it runs on every exit after the try is entered,
 * including the early return when nothing is selected and the exception when the board is missing.
 * The measuring methods shown here set the switch word, routing, meter range and supply, take one
 * averaged reading, and store it under both the MIN and MAX names.
 */
using System;
using System.Data;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class picoElcorLite_d_opt_snimac_pulsu
        {
            public static void Parametry()
            {

                // The grid's DataSource is cast to DataTable before the try block, so a failing
                // cast leaves without reaching Tester_Close.
                DataTable data = (DataTable)frm.grid.DataSource;
                try
                {
                    // If the TESTUJ column is visible, only rows with TESTUJ = 1 are taken; if it
                    // is hidden, the empty filter makes Select return every row.
                    DataRow[] testy = data.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // This return still passes through the finally block, so Tester_Close runs
                    // even when nothing is tested.
                    if (testy == null || testy.Length.Equals(0)) return;
           
                    Tester_Open("PPZ256", 10);
                    // Board presence is checked once, before any row, using the resistance reading
                    // in CekejDeska; if it fails, no row is measured.
                    if (!CekejDeska())
                    {
                        MonitorPrint("\r\nDPS nebo plochý vodič nezaložen");
                        throw new Exception("DPS nebo plochý vodič nezaložen");
                    }

                    // cyklus pres vybrané testy
                    foreach (DataRow t in testy)
                    {
                        String parametr = t["PARAMETR"].ToString();
                        // A row is skipped when its name is empty or Namereno already returns text
                        // for it, so a name measured earlier is not measured again.
                        if (String.IsNullOrEmpty(parametr)  ||   // prazdny test
                            !String.IsNullOrEmpty(Namereno(parametr)) ) continue;    // namereno uz existuje
                        frm.Blikej_gridem(parametr);
                        // Several names lead to one method. IKL and U_MB1 store both names of
                        // their pair from one reading, so the second name of a pair then meets the
                        // Namereno check above. A name with no matching case passes through the
                        // switch and nothing is measured for it.
                        switch (parametr)
                        {
                            // tester
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                // POLE, POLE_D_VYR_C and TESTER_VYR_C all lead to Tester_identif.
                                Tester_identif();
                                continue;               
                            case "VER_DPS":
                                VER_DPS();
                                continue;
                            // Proudová spotřeba za provozu
                            case "IKL_MIN":
                            case "IKL_MAX":
                                IKL();
                                continue;
                            // Přesnost napájecího napětí CPU
                            case "U_MB1_MIN":
                            case "U_MB1_MAX":
                                U_MB1();
                                continue;
                            // Napájecí napětí výstupů do 30V nepřipojené	
                            case "U_OUT1_EXT_OFF_MIN":
                            case "U_OUT1_EXT_OFF_MAX":
                            case "U_OUT2_EXT_OFF_MIN":
                            case "U_OUT2_EXT_OFF_MAX":
                            case "U_OUT3_EXT_OFF_MIN":
                            case "U_OUT3_EXT_OFF_MAX":
                            case "U_OUT1_EXT_ON_MIN":
                            case "U_OUT1_EXT_ON_MAX":
                            case "U_OUT2_EXT_ON_MIN":
                            case "U_OUT2_EXT_ON_MAX":
                            case "U_OUT3_EXT_ON_MIN":
                            case "U_OUT3_EXT_ON_MAX":
                                U_OUT_EXT();
                                continue;
                            // Napájecí napětí výstupů v nízké úrovni ke společnému výstupu	
                            case "U_OUT1_IN1_ZO_MIN":
                            case "U_OUT1_IN1_ZO_MAX":
                            case "U_OUT2_IN1_ZO_MIN":
                            case "U_OUT2_IN1_ZO_MAX":
                            case "U_OUT3_IN1_ZO_MIN":
                            case "U_OUT3_IN1_ZO_MAX":
                            case "U_OUT1_IN2_ZO_MIN":
                            case "U_OUT1_IN2_ZO_MAX":
                            case "U_OUT2_IN2_ZO_MIN":
                            case "U_OUT2_IN2_ZO_MAX":
                            case "U_OUT3_IN2_ZO_MIN":
                            case "U_OUT3_IN2_ZO_MAX":
                            case "U_OUT1_IN3_ZO_MIN":
                            case "U_OUT1_IN3_ZO_MAX":
                            case "U_OUT2_IN3_ZO_MIN":
                            case "U_OUT2_IN3_ZO_MAX":
                            case "U_OUT3_IN3_ZO_MIN":
                            case "U_OUT3_IN3_ZO_MAX":
                                U_OUT_IN_ZO();
                                continue;
                            // Napájecí napětí výstupů do 30V připojené na 15V	
                            case "U_OUTIN1_15_MIN":
                            case "U_OUTIN1_15_MAX":
                            case "U_OUTIN2_15_MIN":
                            case "U_OUTIN2_15_MAX":
                            case "U_OUTIN3_15_MIN":
                            case "U_OUTIN3_15_MAX":
                                U_OUTIN_15();
                                continue;
                            // Napájecí napětí výstupů do 30V připojené na 16V	
                            case "U_OUTIN1_16_MIN":
                            case "U_OUTIN1_16_MAX":
                            case "U_OUTIN2_16_MIN":
                            case "U_OUTIN2_16_MAX":
                            case "U_OUTIN3_16_MIN":
                            case "U_OUTIN3_16_MAX":
                                U_OUTIN_16();
                                continue;
                            // Napájecí napětí vstupů na 1.1
                            case "R11_MIN":
                            case "R11_MAX":
                                R11();
                                continue;
                            // Napájecí napětí výstupů do 30V připojené na 22V	by se mělo po nastavení log.1 na vstupu zmenšit
                            case "U_OUTIN1_22_ON_MIN":
                            case "U_OUTIN1_22_ON_MAX":
                            case "U_OUTIN2_22_ON_MIN":
                            case "U_OUTIN2_22_ON_MAX":
                            case "U_OUTIN3_22_ON_MIN":
                            case "U_OUTIN3_22_ON_MAX":
                            case "U_OUTIN1_22_OFF_MIN":
                            case "U_OUTIN1_22_OFF_MAX":
                            case "U_OUTIN2_22_OFF_MIN":
                            case "U_OUTIN2_22_OFF_MAX":
                            case "U_OUTIN3_22_OFF_MIN":
                            case "U_OUTIN3_22_OFF_MAX":
                                U_OUTIN_22();
                                continue;
                            // Napájecí napětí výstupů do 30V připojené na 20V	by se mělo po nastavení log.1 na vstupu zmenšit
                            case "U_OUTIN1_20_ON_MIN":                
                            case "U_OUTIN1_20_ON_MAX":
                            case "U_OUTIN2_20_ON_MIN":
                            case "U_OUTIN2_20_ON_MAX":
                            case "U_OUTIN3_20_ON_MIN":
                            case "U_OUTIN3_20_ON_MAX":
                            case "U_OUTIN1_20_OFF_MIN":
                            case "U_OUTIN1_20_OFF_MAX":
                            case "U_OUTIN2_20_OFF_MIN":
                            case "U_OUTIN2_20_OFF_MAX":
                            case "U_OUTIN3_20_OFF_MIN":
                            case "U_OUTIN3_20_OFF_MAX":
                                U_OUTIN_20();
                                continue;
                        }
                    }

                }
                finally
                {
                    Tester_Close();                     // vráti USB port do default stavu
                }
            }

            /// <summary>
            /// Measures resistance through MUX4 J13d4 and MUX6 J29d1, with the seventh DMUX channel
            /// at 1. It returns true only when the reading is below 20.
            /// </summary>
            static bool CekejDeska()
            {
                // StrIO_SN/IO.J9d1
                double mereno = 0;
                MUXNastav(Tester.MUX0.MUX_Odpojen, Tester.MUX1.MUX_Odpojen, Tester.MUX2.MUX_Odpojen, Tester.MUX3.MUX_Odpojen, Tester.MUX4.J13d4, Tester.MUX5.MUX_Odpojen, Tester.MUX6.J29d1, Tester.MUX7.MUX_Odpojen);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                MNastav(Tester.MERVST.OHM, 0);
                MCti(out mereno);
                return (mereno < 20);   // test deska zasunuta nebo ne.
            }


            /// <summary>
            /// Every MUX is disconnected and ZNastav gets 2.8 for both arguments. One averaged
            /// current reading then fills both IKL_MIN and IKL_MAX.
            /// </summary>
            static void IKL()
            {
                // - 100% : ------------------------------
                // 3. IKL (I_KL_MIN 0,4mA až I_KL_MAX 0,65mA)

                string nazev = "IKL_MIN";
                double mereno = 0;

                BINNastav(0);
                MUXNastav(Tester.MUX0.MUX_Odpojen, Tester.MUX1.MUX_Odpojen, Tester.MUX2.MUX_Odpojen, Tester.MUX3.MUX_Odpojen, Tester.MUX4.MUX_Odpojen, Tester.MUX5.MUX_Odpojen, Tester.MUX6.MUX_Odpojen, Tester.MUX7.MUX_Odpojen);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.DC_A, 0);
                ZNastav(2.8, 2.8);   
                // The last two arguments are 20000 and 500 here, against 5000 and 300 in the other
                // file's readings.
                CekejNaIntervalPrumerMin(nazev, out mereno, 3, 100, 20000, 500);
                frm.Uloz_do_table(nazev, mereno.ToString(), 3);
                frm.Uloz_do_table("IKL_MAX", mereno.ToString(), 3);

            }


            /// <summary>
            /// Uses the same ZNastav values as IKL, but connects MUX0 to L10d2 with the first DMUX
            /// channel at 6 and reads DC volts. Its last two arguments are 3000 and 500.
            /// </summary>
            static void U_MB1()
            {
                // 4. U_MB1 (2.59V až 3.1V)
                string nazev = "U_MB1_MIN";
                double mereno = 0;
                BINNastav(0);
                MUXNastav(Tester.MUX0.L10d2, Tester.MUX1.MUX_Odpojen, Tester.MUX2.MUX_Odpojen, Tester.MUX3.MUX_Odpojen, Tester.MUX4.MUX_Odpojen, Tester.MUX5.MUX_Odpojen, Tester.MUX6.L14, Tester.MUX7.MUX_Odpojen);
                DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.DC_V, 0);
                ZNastav(2.8, 2.8);   
                CekejNaIntervalPrumerMin(nazev, out mereno, 3, 100, 3000, 500);
                frm.Uloz_do_table(nazev, mereno.ToString(), 3);
                frm.Uloz_do_table("U_MB1_MAX", mereno.ToString(), 3);
            }
        }
    }
}
