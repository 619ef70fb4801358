/*
 * Runs one production-test session over the rows of the grid's DataTable and sends each parameter
 * name to the routine that measures it. Parametry calls ReplaceFW on the table, picks the rows to
 * run, opens the tester and the usbC0 port, and reads verDPS once. It then loops over the rows,
 * skipping names that are empty or already have a value, and dispatches each name through one
 * switch. Many names share one routine, and several cases run only above or below board version 6.
 * NastavKomunikaci powers and routes the tester for the adapter and retries an echo until the CPU
 * answers. Vyp_nap is the power-off step.
 */
#region using...

using System;
using System.Data;
using System.Data.OleDb;
using System.IO.Ports;
using System.Linq;
using System.Timers;

using PELMELIO; // class pelmelio
using Ciselniky;

using KeyManager;
using FTD2XX_NET; 

#endregion

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class picoElcor_d_zakladni
        {
            /// <summary>
            /// Set once per Parametry run, before the row loop. Every version-gated case below
            /// compares it with 6, so one board runs exactly one member of each paired routine,
            /// such as IKL_BAT for versions below 6 and IKL_BAT1_I_J14_13 for 6 and up.
            /// </summary>
            private static byte verDPS; //verze FE modulu
            /// <summary>
            /// Number of echo attempts in NastavKomunikaci. The attempt with index repeatCom - 1
            /// (19) is the one that turns a failure into an exception.
            /// </summary>
            private const int repeatCom = 20; // pocet opakovani komunikace
           
            public static void Parametry()
            {
                // The grid must be bound directly to a DataTable, because the cast throws on any
                // other data source. ReplaceFW gets the table by ref, so it may swap in a
                // different table before rows are selected.
                DataTable dataTable = (DataTable) frm.grid.DataSource;

                ReplaceFW(ref dataTable);

                try
                {
                    // When the TESTUJ column is hidden, the filter is an empty string, and
                    // DataTable.Select then returns every row. Otherwise only rows with TESTUJ = 1
                    // run.
                    DataRow[] rows = dataTable.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Returning here is still inside the try, so the finally block calls
                    // Tester_Close even though Tester_Open was never reached.
                    if ((rows == null) || (rows.Length.Equals(0))) return;
                    Tester_Open("PPZ228", 10);
                    usbC0.Open_Desc("PPZ148C0", 38400u);


                    // Read only after both the tester and usbC0 are open, and read once for the
                    // whole loop, so a board swapped mid-run would keep the old version.
                    verDPS = HeliosVER_DPS();

                    foreach (DataRow dr in rows)
                    {
                        string TestName = dr["PARAMETR"].ToString();
                        // A row whose Namereno text is not empty is skipped. Because one routine
                        // serves several names, such as a MIN and a MAX pair, rows it has already
                        // filled are not measured a second time.
                        if (string.IsNullOrEmpty(TestName) || !string.IsNullOrEmpty(Namereno(TestName)))
                        {
                            continue;
                        }
                        frm.Blikej_gridem(TestName);

                        // Names that match no case fall through without action and leave their row
                        // empty. Names whose version gate fails behave the same way.
                        switch (TestName)
                        {
                                #region picoElcor
                            case "POLE": case "POLE_D_VYR_C": case "TESTER_VYR_C":
                                  Tester_identif();
                                  break;
                                #endregion

                            case "REED_KONTAKT":
                                Reed_kontakt();
                                break;
                            case "PROG_LOADER":
                            case "PROG_METROLOG":
                            case "PROG_SW":
                            case "PROG_PARAM":
                                PROG();
                                break;
                            case "VER_SW": case "VER_LOAD":  
                                VerSwLoadToshiba();
                                break; 
                            case "PREP_S1": case "PREP_S2":
                                PREP();
                                break;
                            case "FLASH":
                                FLASH();
                                break;
                            case "RTC": case "RTC_KOR":  
                                RTC();
                                break; 
                               case "RTC_10s_MIN": case "RTC_10s_MAX": 
                                RTC_10s();
                                break;
                            case "VER_DPS":
                                VyrInfoToshiba(); 
                                break;
                            case "IKL_BAT_MIN": case "IKL_BAT_MAX":
                                // Gated below version 6, the opposite of the IKL_BAT1 case that
                                // follows.
                                if (verDPS < 6) IKL_BAT();
                                break;

                            case "I_BAT_MIN": case "I_BAT_MAX": case "I_J14-13_MIN": case "I_J14-13_MAX":
                            case "IKL_BAT1_MIN": case "IKL_BAT1_MAX":
                                if (verDPS >= 6) IKL_BAT1_I_J14_13();
                                break;

                            case "U_J11_MIN": case "U_J11_MAX":
                                U_J11();
                                break;

                            case "U_J31_MIN": case "U_J31_MAX":
                                U_J31();
                                break;

                            case "IZ_5_ETAL": case "IZ_5":
                                IZ_5();
                                break;
 

                            case "U_J17_MIN": case "U_J17_MAX":
                                if (verDPS < 6) U_J17();
                                break;

                            case "U_J17_1_MIN": case "U_J17_1_MAX":
                                if (verDPS >= 6) U_J17_1();
                                break;

                            case "U_J18_MIN": case "U_J18_MAX":
                                if (verDPS < 6) U_J18();
                                break;
    
                            case "U_J18_1_MIN": case "U_J18_1_MAX":
                                if (verDPS >= 6) U_J18_1();
                                break;

                            case "U_J81_MIN": case "U_J81_MAX":
                                if (verDPS >= 6) U_J81();
                                break;

                            case "U_J80_MIN": case "U_J80_MAX":
                                if (verDPS >= 6) U_J80();
                                break;

                            case "/CS1": case "/RES": case "A0": case "SCLK": case "SDATA":
                                 Displej();
                                break;
                                
                            
                            case "U_J9_MIN": case "U_J9_MAX":
                                  U_J9();
                                break;

                            case "U_J47_ON_MIN": case "U_J47_ON_MAX": case "U_J47_OFF_MIN": case "U_J47_OFF_MAX":
                                U_J47_ON_OFF();
                                break;

                            case "U_J51_OFF_MIN": case "U_J51_OFF_MAX": case "U_J52_OFF_MIN": case "U_J52_OFF_MAX": case "U_J56_OFF_MIN": case "U_J56_OFF_MAX":
                            case "U_J56_ON_MIN": case "U_J56_ON_MAX": case "U_J51_ON_MIN": case "U_J51_ON_MAX": case "U_J52_ON_MIN": case "U_J52_ON_MAX":
                                  U_J51_J52_OFF_ON();
                                break;

                            case "I_J66_MIN": case "I_J66_MAX":
                                  I_J66();
                                break;


                            case "U_J67_OFF_MIN": case "U_J67_OFF_MAX": case "U_J69_OFF_MIN": case "U_J69_OFF_MAX": case "U_J70_OFF_MIN": case "U_J70_OFF_MAX":
                            case "U_J67_ON_MIN": case "U_J67_ON_MAX": case "U_J68_ON_MIN": case "U_J68_ON_MAX": case "U_J69_ON_MIN": case "U_J69_ON_MAX": case "U_J70_ON_MIN": case "U_J70_ON_MAX":
                                U_J67_70_OFF_ON();
                                break;

                            case "J68_0": case "J71_0": case "J68_1": case "J71_1":
                                J68_71_0_1(); 
                                break;

                            case "BAT_MODEM_STATUS":
                                 BAT_MODEM_STATUS(); 
                                break;

                            case "KOMB_PREV_STATUS":
                                 KOMB_PREV_STATUS();
                                break;

                            case "KLAV_STATUS":
                                 KLAV_STATUS();
                                break;

                            case "OPTO_VIKO":
                                 OPTO_VIKO();
                                break;

                            case "OPT_SNIMAC":
                                 OPT_SNIMAC();
                                break;

                            case "PIEZO":
                                 PIEZO();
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
            ///  Povypnuti (pri chybe se nastavi na 0)
            /// </summary>
            private static void Vyp_nap()
            {
                // Both supply settings go to zero first. The 500 ms wait then passes before the
                // global state is cleared, so the next step starts from an unpowered board.
                ZNastav(0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(500);
                PELMELIO.Pelmelio.ClearDatCasGlobal();
            }

           /// <summary>
            ///  Test přepínačů jsou ON
            /// </summary>
            private static void TEST_PREP_ON()
            {
                    // The reply is cast to byte and masked with 3, so only its two lowest bits
                    // decide the result. For example, 0x04 & 3 = 0 passes, while 0x05 & 3 = 1
                    // throws.
                    var ElgVer = PELMELIO.Pelmelio.Protokol5Toshiba1(usbC0, 2u);

                    var state = (byte) ((byte) ElgVer & 3);
                    if (!state.Equals(0)) throw new Exception("Přepínače nejsou v ON");  
            }
            
            
            private static void NastavKomunikaci(bool testPrepON)
            {
                // The routing, measurement mode and supply voltage are set before the echo loop.
                // Every attempt therefore talks to a board that is already powered and connected
                // to the adapter path.
                BINNastav(0x400);
                MUXNastav(Tester.MUX0.MUX5, Tester.MUX1.MUX6, Tester.MUX2.MUX7, Tester.MUX3.MUX7,
                Tester.MUX4.MUX7, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX6); // adapter
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.U, 0);
                ZNastav(3.6, 0);
                // Each pass sends one echo with a 1000 ms argument. Any exception moves on to the
                // next attempt. If StopTest is set, the loop breaks without an error and execution
                // still reaches the optional switch check.
                for (var i = 0; i < repeatCom; i++)
                {
                   if (frm.StopTest)
                   {
                     break;
                   }
                    try
                    {
                           var VerBytes = PELMELIO.Pelmelio.ProtPelmelio(usbC0, global::Telves.Comms.Core.Drivers.PelmelioII.PacketGroup.Echo, PELMELIO.HESLO_ELG.Prazdne, null, 1000, 1);
                    }
                    catch (Exception ex)
                    {
                            // Only the last attempt, where i == 19, rethrows, wrapping the
                            // driver's message. Earlier failures are swallowed by continue.
                            if (i == repeatCom - 1) throw new Exception("CPU na usbC0 nekomunikuje (" + ex.Message + ")"); // rozsireni
                            continue;
                    }
                    // Reached only when the echo returned without throwing, so one good reply ends
                    // the retries.
                    break;
                }
                // Checked only after the loop. This point is reached when the echo succeeded or
                // StopTest broke the loop, because a final failure has already thrown.
                if (testPrepON) TEST_PREP_ON();
            }

        }
    }
}
