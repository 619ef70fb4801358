/*
 * Runs the selected test rows of the result grid against the device. Parametry opens the tester
 * and two FTDI serial channels, walks the rows, and dispatches each parameter name to the routine
 * that measures it, closing the tester in a finally block. The measurement routines set routing,
 * meter mode, supply and operation word, then take a settled reading, and OdpojSignal returns all
 * of these to idle afterwards. A routine usually fills several rows, so any name in a group starts
 * the same routine.
 */
using System;
using System.Linq;
using System.Data;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class elcor3_RS232
        {
            #region RS232

            public static void Parametry()
            {
                // The grid must be bound to a DataTable. Otherwise the cast throws before the try
                // block, so Tester_Close is not reached.
                DataTable datovaTabulka = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken;
                    // otherwise the empty filter makes Select return every row.
                    DataRow[] vybraneParametry = datovaTabulka.Select((frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : ""));
                    // Returning here still passes through the finally block, so Tester_Close runs
                    // although nothing was opened.
                    if (vybraneParametry == null || vybraneParametry.Length.Equals(0)) return;       //podminka pro debugging

                    // The tester and both serial channels are opened before any row is processed;
                    // both channels use 38400 baud.
                    Tester_Open("PPZ308", 10);
                    usbC0.Open_Desc("PPZ148C0", 38400);        
                    usbC1.Open_Desc("PPZ148C1", 38400);
                    usbC0.SetDtr(false);        //!!!!!!!! musi se vypnout, jinak se nedaji cist znaky z FTDI pokud je pristroj U_PWR OFF (mimo komunkaci v PARAMETRY) !!!!!!
                    usbC1.SetDtr(false);




                    foreach (DataRow radekParametru in vybraneParametry)
                    {
                        string nazevParametru = radekParametru["PARAMETR"].ToString();
                        // A row is handled only if it has a name and Namereno returns empty for
                        // it, so a row that already has a result is not measured again.
                        if (!string.IsNullOrEmpty(nazevParametru) && (string.IsNullOrEmpty(Namereno(nazevParametru))))
                        {
                            // The row is highlighted before dispatch, even when its name matches
                            // no case; in that case nothing else happens for it.
                            frm.Blikej_gridem(nazevParametru);

                            // Case groups map every row that one routine writes to that routine,
                            // e.g. U_TP10_ZAT_3V6_MAX starts KALIBZ1P_3V6. Whether the remaining
                            // rows of the group run it again depends on what Namereno returns for
                            // them.
                            switch (nazevParametru)       //reference na navesti se provadi stringem (string nazevParametru = radek["PARAMETR"].ToString();)
                            {
                                case "POLE":
                                case "POLE_D_VYR_C":
                                case "TESTER_VYR_C":
                                    Tester_identif();
                                    break;
                                case "VER_DPS":
                                    VER_DPS();
                                    break;

                                case "KALIBZ1P_3V6":
                                case "I_NJZ_3V6_MIN":
                                case "I_NJZ_3V6_MAX":
                                case "U_TP14_ZAT_3V6_MIN":
                                case "U_TP14_ZAT_3V6_MAX":
                                case "U_TP10_ZAT_3V6_MIN":
                                case "U_TP10_ZAT_3V6_MAX":
                                    KALIBZ1P_3V6();
                                    break;
                                case "I_JBZ_MIN":
                                case "I_JBZ_MAX":
                                    I_JBZ_MIN();
                                    break;
                                case "KALIBZ1P_15V":
                                case "I_NJZ_15V_MIN":
                                case "I_NJZ_15V_MAX":
                                case "U_TP14_ZAT_15V_MIN":
                                case "U_TP14_ZAT_15V_MAX":
                                case "U_TP10_ZAT_15V_MIN":
                                case "U_TP10_ZAT_15V_MAX":
                                case "U_TP15_MIN":
                                case "U_TP15_MAX":
                                case "U_TP3_OFF_MIN":
                                case "U_TP3_OFF_MAX":
                                case "U_Z2_Z4_MIN":
                                case "U_Z2_Z4_MAX":
                                    KALIBZ1P_15V();
                                    break;

                                case "JBZ_RS232_9600Bd":
                                case "JBZ_RS232_115200Bd":
                                case "JBZ_RS485_9600Bd":
                                case "JBZ_RS485_115200Bd":
                                case "RS232_JBZ_9600Bd":
                                case "RS232_JBZ_115200Bd":
                                case "RS485_JBZ_9600Bd":
                                case "RS485_JBZ_115200Bd":
                                    JBZ_RS232_9600Bd();
                                    break;

                                case "PULZ_TP18_MIN":
                                case "PULZ_TP18_MAX":
                                    PULZ_TP18_MIN();
                                    break;

                                case "EEPROM_232_485_WR":
                                    EEPROM_232_485_WR();
                                    break;
                                case "EEPROM_232_485_RD":
                                    EEPROM_232_485_RD();
                                    break;

                                case "KONT_VYR_CISLA":
                                    KONT_VYR_CISLA();
                                    break;



                            }
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }


            }

            #region pomocné metody pro 
            /// <summary>
            /// Returns the fixture to idle: operation word 0, all multiplexers NO_SIGNAL,
            /// demultiplexer zeros, meter LINE_OK and both supply values 0. Both measurement
            /// routines in this class call it last.
            /// </summary>
            static void OdpojSignal()
            {
                BINNastav(0);
                MUXNastav(MUX0.NO_SIGNAL, MUX1.NO_SIGNAL, MUX2.NO_SIGNAL, MUX3.NO_SIGNAL, MUX4.NO_SIGNAL, MUX5.NO_SIGNAL, MUX6.NO_SIGNAL, MUX7.NO_SIGNAL);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.LINE_OK, 0);
                ZNastav(0, 0);
            }
            #endregion pomocné metody pro slave 

            #region test.L1P.RS232.xxx
            /// <summary>
            /// Stores the result of KalibZ1q(4, 0.2), then measures three pairs under ZNastav(0,
            /// 4), writing each reading to both its MIN and MAX row. The later steps rely on the
            /// supply set right after calibration, since none of them calls ZNastav again.
            /// </summary>
            static void KALIBZ1P_3V6()
            {

                String parametr = "KALIBZ1P_3V6";
                MUXNastav(MUX0.MNAP, MUX1.NO_SIGNAL, MUX2.NO_SIGNAL, MUX3.NO_SIGNAL, MUX4.NO_SIGNAL, MUX5.NO_SIGNAL, MUX6.BAT_ON, MUX7.NO_SIGNAL);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(0, 4);
                BINNastav(BINPIN.DISPLEJ, true);  //puvodni 1P100ECL
                MNastav(MERVST.LINE_OK, 0);
                wait.ms(1000);                  //cekani na ustaleni
                double kalibrovanaZatez = KalibZ1q(4, 0.2);   //je nutna na odebrani 0 a 4A
                ZNastav(0, 4);     //musi byt nastavene znova, jinak TESTER jebne kdyz pracuje po delsi dobu a pak se PPZ hodi do komunikace (tudiz nastavi hodnoty v AP2 pristroji na nuly) 
                frm.Uloz_do_table(parametr, kalibrovanaZatez.ToString(),2);


                parametr = "I_NJZ_3V6_MIN";  //a I_NJZ_3V6_MAX
                MUXNastav(MUX0.MNAP, MUX1.NO_SIGNAL, MUX2.NO_SIGNAL, MUX3.NO_SIGNAL, MUX4.NO_SIGNAL, MUX5.NO_SIGNAL, MUX6.BAT_ON, MUX7.NO_SIGNAL);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                // The demultiplexer is zeroed and the meter inverted. CekejNaInterval receives the
                // parameter name and fills temp2, which is stored to both rows.
                MNastav(MERVST.LINK_INVERT, 0);
                wait.ms(100);
                double temp2;
                CekejNaInterval(parametr, out temp2, 1, 100, 3000, 500);
                frm.Uloz_do_table(parametr, temp2.ToString(),2);
                frm.Uloz_do_table("I_NJZ_3V6_MAX", temp2.ToString(),2);


                parametr = "U_TP14_ZAT_3V6_MIN";  //a U_TP14_ZAT_3V6_MAX
                MUXNastav(MUX0.EXT_PWR_OFF, MUX1.NO_SIGNAL, MUX2.NO_SIGNAL, MUX3.NO_SIGNAL, MUX4.MUX3, MUX5.NO_SIGNAL, MUX6.BAT_ON, MUX7.NO_SIGNAL);
                DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0);
                // EDT_INIC is set here and not cleared before the TP10 step, which therefore runs
                // with it still set.
                BINNastav(BINPIN.EDT_INIC, true);
                MNastav(MERVST.LINE_OK, 0);
                wait.ms(100);
                double tempS1;
                MCti(out tempS1);
                frm.Uloz_do_table(parametr, tempS1.ToString(),2);
                frm.Uloz_do_table("U_TP14_ZAT_3V6_MAX", tempS1.ToString(),2);


                parametr = "U_TP10_ZAT_3V6_MIN";    //a U_TP10_ZAT_3V6_MAX
                MUXNastav(MUX0.MNAP, MUX1.NO_SIGNAL, MUX2.NO_SIGNAL, MUX3.NO_SIGNAL, MUX4.NO_SIGNAL, MUX5.NO_SIGNAL, MUX6.BAT_ON, MUX7.NO_SIGNAL);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.LINE_OK, 0);
                wait.ms(100);
                double tempS2;
                MCti(out tempS2);
                frm.Uloz_do_table(parametr, tempS2.ToString(),2);
                frm.Uloz_do_table("U_TP10_ZAT_3V6_MAX", tempS2.ToString(),2);

                OdpojSignal();
            }

            /// <summary>
            /// Measures one current with NAP_REG routing, LINK_ON, ZNastav(3.3, 0) and pin BIN5,
            /// waiting a second before CekejNaInterval. The result goes to both rows with 1 as the
            /// last argument, where the other routines pass 2.
            /// </summary>
            static void I_JBZ_MIN()     //a I_JBZ_MAX   //! spolecne !
            {
                String parametr = "I_JBZ_MIN";
                MUXNastav(MUX0.NAP_REG, MUX1.NO_SIGNAL, MUX2.NO_SIGNAL, MUX3.NO_SIGNAL, MUX4.NO_SIGNAL, MUX5.NO_SIGNAL, MUX6.NO_SIGNAL, MUX7.NO_SIGNAL);
                DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.LINK_ON, 0);
                ZNastav(3.3, 0);
                BINNastav(BINPIN.BIN5, true);
                wait.ms(1000);
                double temp;

                CekejNaInterval(parametr, out temp, 1, 100, 3000, 500);
                frm.Uloz_do_table(parametr, temp.ToString(),1);
                frm.Uloz_do_table("I_JBZ_MAX", temp.ToString(),1);

                OdpojSignal();
            }


            #endregion
            #endregion
        }
	}
}
