/*
 * Takes the parameter rows from the grid's table, skips those that already have a value, and
 * passes each remaining name to the method that measures its group. Each group method sets the
 * tester's MUX and DMUX routes, its BIN outputs, its source (ZNastav) and its meter (MNastav). It
 * then waits for the signals to settle, reads a value and writes it into the table under both the
 * MIN and the MAX name of that parameter. The sensor methods also check serial communication over
 * the two USB ports opened in Parametry and time a signal with the tester's timer, then call
 * OdpojSignal to return the fixture to rest. The tester and both ports must be open before a group
 * method runs, which Parametry arranges before its loop; it closes the tester in its finally
 * block.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Ciselniky;

using System.Data;
using Tester;
using static Tester.BINPIN;

namespace Testovani
{
    static partial class Testy
    {
        /// <summary>
        /// Ridici program pro ovladani tester pro modul ELCOR 3 verze 2.
        /// </summary>
        public static partial class elcor3_d_vstupu_zona2
        {
            /// <summary>
            /// Postupné čte potřebné parametry ze seznamu. 
            /// </summary>
            public static void Parametry()
            {
                // The cast requires the grid's DataSource to be a DataTable, and this line sits
                // before the try.
                DataTable name = (DataTable)frm.grid.DataSource;
                try
                {
                    DataRow[] foundRows;
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken; when
                    // it is hidden, the empty filter returns every row of the table.
                    foundRows = name.Select(frm.grid.Columns["TESTUJ"].Visible == true ? "TESTUJ = 1":"");
                    // With nothing selected the method ends before opening the tester or the
                    // ports; the return is inside the try, so the finally block still calls
                    // Tester_Close.
                    if (foundRows == null || foundRows.Length.Equals(0)) return;
                    // The tester and both ports are opened once for the whole run and shared by
                    // every group method called from the switch.
                    Tester_Open("PPZ298", 10);
                    usbC0.Open_Desc("PPZ148C0", 38400); //testovaný modul
                    usbC1.Open_Desc("PPZ148C1", 38400); //tester
                    // Rows are handled in the order Select returned them, and one group method
                    // stores values for several parameter names in a single call.
                    for (int Irow = 0; Irow < foundRows.Length; Irow++)
                    {
                        var item = foundRows[Irow];
                        string fin = item["PARAMETR"].ToString();
                        // Rows without a parameter name are skipped.
                        if (string.IsNullOrEmpty(fin)) continue;
                        // A row is measured only while Namereno returns null or an empty string
                        // for its name.
                        if (!string.IsNullOrEmpty(Namereno(fin))) continue; //namerena hodnota 
                        frm.Blikej_gridem(fin);

                        // Each case list names the parameters one method stores. A name matched by
                        // no case leaves the row untouched, with no error.
                        switch (fin)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                            break;

                            case "VER_DPS":
                                VER_DPS();
                            break;

                            case "CIDLO1_OFF_MIN":
                            case "CIDLO1_OFF_MAX":
                            case "CIDLO1_ON_MIN":
                            case "CIDLO1_ON_MAX":
                            case "CIDLO1_RS485plus_OFF_MIN":
                            case "CIDLO1_RS485plus_OFF_MAX":
                            case "CIDLO1_RS485minus_OFF_MIN":
                            case "CIDLO1_RS485minus_OFF_MAX":
                            case "U_R23_Q2_MIN":
                            case "U_R23_Q2_MAX":
                            case "U_R25_Q2_MIN":
                            case "U_R25_Q2_MAX":  
                            case "KOM_CIDLO1_RS232_38400":
                            case "KOM_RS232_CIDLO1_38400":     
                            case "TIME_485_IB0_MIN":   
                            case "TIME_485_IB0_MAX":
                                // CIDLO1_OFF_MIN stores all sixteen names of this list in one
                                // pass, whichever of them started the call.
                                CIDLO1_OFF_MIN();
                            break;

                            case "CIDLO3_OFF_MIN":
                            case "CIDLO3_OFF_MAX":
                            case "CIDLO3_ON_MIN":
                            case "CIDLO3_ON_MAX":
                            case "CIDLO3_RS485plus_OFF_MIN":
                            case "CIDLO3_RS485plus_OFF_MAX":
                            case "CIDLO3_RS485minus_OFF_MIN":
                            case "CIDLO3_RS485minus_OFF_MAX":
                            case "U_R24_Q2_MIN":
                            case "U_R24_Q2_MAX":
                            case "U_R54_Q2_MIN":
                            case "U_R54_Q2_MAX":
                            case "KOM_CIDLO3_RS232_38400":
                            case "KOM_RS232_CIDLO3_38400":
                            case "TIME_485_IB1_MIN":
                            case "TIME_485_IB1_MAX":
                                // CIDLO3_OFF_MIN likewise stores all sixteen names of this list in
                                // one pass.
                                CIDLO3_OFF_MIN();
                            break;

                            case "DOUT1_U_TP73_OFF_MIN":
                            case "DOUT1_U_TP73_OFF_MAX":
                            case "DOUT1_U_TP45_OFF_MIN":
                            case "DOUT1_U_TP45_OFF_MAX":
                            case "DOUT1_U_TP74_OFF_MIN":
                            case "DOUT1_U_TP74_OFF_MAX":
                            case "DOUT1_U_TP73_ON_MIN":
                            case "DOUT1_U_TP73_ON_MAX":
                            case "DOUT1_U_TP45_ON_MIN":
                            case "DOUT1_U_TP45_ON_MAX":
                                DOUT1_U_TP73_OFF_MIN();
                            break;

                            case "DOUT2_U_TP72_OFF_MIN":
                            case "DOUT2_U_TP72_OFF_MAX":
                            case "DOUT2_U_TP44_OFF_MIN":
                            case "DOUT2_U_TP44_OFF_MAX":
                            case "DOUT2_U_TP74_OFF_MIN":
                            case "DOUT2_U_TP74_OFF_MAX":
                            case "DOUT2_U_TP72_ON_MIN":
                            case "DOUT2_U_TP72_ON_MAX":
                            case "DOUT2_U_TP44_ON_MIN":
                            case "DOUT2_U_TP44_ON_MAX":
                                DOUT2_U_TP72_OFF_MIN();
                            break;

                            case "DOUT3_U_TP70_OFF_MIN":
                            case "DOUT3_U_TP70_OFF_MAX":
                            case "DOUT3_U_TP43_OFF_MIN":
                            case "DOUT3_U_TP43_OFF_MAX":
                            case "DOUT3_U_TP70_ON_MIN":
                            case "DOUT3_U_TP70_ON_MAX":
                            case "DOUT3_U_TP43_ON_MIN":
                            case "DOUT3_U_TP43_ON_MAX":
                                DOUT3_U_TP70_OFF_MIN();
                            break;

                            case "DOUT4_U_TP71_OFF_MIN":
                            case "DOUT4_U_TP71_OFF_MAX":
                            case "DOUT4_U_TP29_OFF_MIN":
                            case "DOUT4_U_TP29_OFF_MAX":
                            case "DOUT4_U_TP71_ON_MIN":
                            case "DOUT4_U_TP71_ON_MAX":
                            case "DOUT4_U_TP29_ON_MIN":
                            case "DOUT4_U_TP29_ON_MAX":
                                DOUT4_U_TP71_OFF_MIN();
                            break;

                            case "KALIBZ0P_3V3":
                            case "I_VCC_KLID_MIN":
                            case "I_VCC_KLID_MAX":
                            case "U_PWDN_OFF_MIN":
                            case "U_PWDN_OFF_MAX":
                            case "I_PWDN_MIN":
                            case "I_PWDN_MAX":
                            case "U_PWDN_ON_MIN":
                            case "U_PWDN_ON_MAX":
                                KALIBZ0P_3V3();
                            break;

                            case "KALIBZ0P_A3_5V":
                            case "U_TP47_5V_MIN":
                            case "U_TP47_5V_MAX":
                            case "I_ZAT_VST1_2_MIN":
                            case "I_ZAT_VST1_2_MAX":
                            case "U_TP48_MIN":
                            case "U_TP48_MAX":
                            case "U_D1_MIN":
                            case "U_D1_MAX":
                            case "I_ZAT_VST3_4_MIN":
                            case "I_ZAT_VST3_4_MAX":
                            case "U_TP32_MIN":
                            case "U_TP32_MAX":
                                KALIBZ0P_A3_5V();
                            break;

                            case "KALIBZ0P_A3_15V":
                            case "I_VYSTUP_KLID_15V_MIN":
                            case "I_VYSTUP_KLID_15V_MAX":
                            case "U_TP47_15V_MIN":
                            case "U_TP47_15V_MAX":
                                KALIBZ0P_A3_15V();
                            break;

                            case "U_DIN1_OFF_MIN":
                            case "U_DIN1_OFF_MAX":
                            case "DIN1_TIME_MIN":
                            case "DIN1_TIME_MAX":
                            case "U_DIN2_OFF_MIN":
                            case "U_DIN2_OFF_MAX":
                            case "DIN2_TIME_MIN":
                            case "DIN2_TIME_MAX":
                            case "U_DIN3_OFF_MIN":
                            case "U_DIN3_OFF_MAX":
                            case "DIN3_TIME_MIN":
                            case "DIN3_TIME_MAX":
                            case "U_DIN4_OFF_MIN":
                            case "U_DIN4_OFF_MAX":
                            case "DIN4_TIME_MIN":
                            case "DIN4_TIME_MAX":
                                U_DIN1_OFF_MIN();
                            break;

                            case "U_TP1_ZAP_IB_OFF_MIN":
                            case "U_TP1_ZAP_IB_OFF_MAX":
                            case "U_TP1_ZAP_IB_ON_MIN":
                            case "U_TP1_ZAP_IB_ON_MAX":
                            case "U_TP16_PWDN_OFF_MIN":
                            case "U_TP16_PWDN_OFF_MAX":
                            case "U_TP16_PWDN_ON_MIN":
                            case "U_TP16_PWDN_ON_MAX":
                            case "U_TP27_DIS_EXTB_OFF_MIN":
                            case "U_TP27_DIS_EXTB_OFF_MAX":
                            case "U_TP27_DIS_EXTB_ON_MIN":
                            case "U_TP27_DIS_EXTB_ON_MAX":
                            case "U_TP34_ZAP_CIDLA_OFF_MIN":
                            case "U_TP34_ZAP_CIDLA_OFF_MAX":
                            case "U_TP34_ZAP_CIDLA_ON_MIN":
                            case "U_TP34_ZAP_CIDLA_ON_MAX":
                            case "U_TP55_RXD_IB3_OFF_MIN":
                            case "U_TP55_RXD_IB3_OFF_MAX":
                            case "U_TP3_TXD_IB_OFF_MIN":
                            case "U_TP3_TXD_IB_OFF_MAX":
                            case "U_TP3_TXD_IB_ON_MIN":
                            case "U_TP3_TXD_IB_ON_MAX":
                                U_TP1_ZAP_IB_OFF_MIN();
                            break; 
        
                            case "U_VIKO_OFF_MIN":
                            case "U_VIKO_OFF_MAX":
                            case "U_VIKO_ON_MIN":
                            case "U_VIKO_ON_MAX": 
                                U_VIKO_OFF_MIN();
                            break;

                            case "R_SIT1_MIN":
                            case "R_SIT1_MAX":                  
                                R_SIT1_MIN();
                            break;

                            case "R_SIT2_MIN":
                            case "R_SIT2_MAX":
                            case "R_SIT3_MIN":
                            case "R_SIT3_MAX":
                            case "R_SIT4_MIN":
                            case "R_SIT4_MAX":
                            case "R_SIT5_MIN":
                            case "R_SIT5_MAX": 
                            case "R_SIT6_MIN":
                            case "R_SIT6_MAX": 
                            case "R_SIT7_MIN":
                            case "R_SIT7_MAX": 
                            case "R_SIT8_MIN":
                            case "R_SIT8_MAX":
                                R_SIT2_MIN();
                            break;
                        }
                    }
                }
                finally
                {
                    // This runs on every exit from the try, including an exception thrown by a
                    // group method and the early return above.
                    Tester_Close();
                }
            }
            // Routes of this fixture's DMUX channels, the numbers DMUXNastav takes (0 = nothing
            // connected, as OdpojSignal leaves them); a name has one number on every channel it is used on.
            const ushort Nezapojeno = 0, Zem = 1, Proud_5mA = 1, _BE2 = 1, _UART_A0_TXD_NIO29_PIN3 = 1;
            /// <summary>
            /// The RS485 channels use 1 for the OFF route and 2 for the ON route; sensor 1 takes
            /// its rest voltages on the OFF routes and sensor 3 on the ON routes.
            /// </summary>
            const ushort RS485plus_Off = 1, RS485plus_On = 2, RS485minus_Off = 1, RS485minus_On = 2;
            /// <summary>
            /// RS485IB0_DIN and RS485IB0_RO share the number 2 but go to channels 1 and 3 in the
            /// IB0 timing step; RS485_RE and RS485_EXTA_DI go to channels 0 and 3 in the IB1 step.
            /// </summary>
            const ushort RS485IB0_DIN = 2, RS485IB0_RO = 2, RS485_RE = 2, RS485_EXTA_DI = 3;
            /// <summary>
            /// Sensor 1's receive and transmit routes are both 3, on channels 4 and 5; sensor 3
            /// uses 4 and 6 on the same channels.
            /// </summary>
            const ushort RS232_CIDLO1_RXD = 3, RS232_CIDLO1_TXD = 3, RS232_CIDLO3_RXD = 4, RS232_CIDLO3_TXD = 6;


            /// <summary>
            /// Nastavení výchozích hodnot
            /// </summary>
            static void OdpojSignal()
            {
                BINNastav(0); //vsechny pin na zem
                // Every MUX goes to position _7, the same position the measurement steps give to
                // the MUXes they do not use.
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._7, MUX7._7);
                // All eight DMUX channels go to 0, the Nezapojeno route.
                DMUXNastav(0, 0, 0, 0, 0, 0,0,0);
                MNastav(MERVST.U, 0);
                // The source goes back to 0.0, 0.0, so the 3.3 set by the sensor methods does not
                // carry into the next group.
                ZNastav(0.0, 0.0);
            }

            /// <summary>
            /// Same reset as OdpojSignal, but the BIN and DMUX calls carry the ModbusPPZ.ADDR.A3
            /// address, and the DMUX outputs at that address are then switched off with
            /// DMUXEnable(..., false).
            /// </summary>
            static void OdpojSignal_ADDR_A3()
            {
                BINNastav(0, ModbusPPZ.ADDR.A3);
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._7, MUX7._7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.A3);
                MNastav(MERVST.U, 0);
                DMUXEnable(ModbusPPZ.ADDR.A3, false);
                ZNastav(0.0, 0.0);
            }

            /// <summary>
            /// Runs the sensor 1 sequence in this order: rest and switched voltage, two RS485 rest
            /// voltages, two resistor voltages, two communication checks and one timing. Each step
            /// keeps the BIN outputs left by the step before unless it changes them, so reordering
            /// steps changes what they measure.
            /// </summary>
            static void CIDLO1_OFF_MIN()
            {
                // name holds the MIN name of the current step and is reassigned before each one.
                string name = "CIDLO1_OFF_MIN";

                //klidove napeti
                MUXNastav(MUX0._7, MUX1._2, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._3, MUX7._7);
                // Channel 1 gets the Proud_5mA route; channel 6 gets 7, which the sensor 3 method
                // leaves at 0.
                DMUXNastav(0, Proud_5mA, 0, 0, 0, 0, 7, 0);  //I_PROUD_SET                    
                ZNastav(3.3, 0.0); //Um_Vcc_ZTP81  PUP_VCC
                // Of these five outputs, only BIN6 and _A3_n1_Vstup_EXTB are changed later in this
                // method; the rest stay on until OdpojSignal clears all pins.
                BINNastav(_A0_n1_PLUS_12V, true);
                BINNastav(Tester.BINPIN.BIN5, true);
                BINNastav(Tester.BINPIN.BIN6, true);
                BINNastav(_A1_n8, true);
                BINNastav(_A3_n1_Vstup_EXTB, true);

                // Voltage measurement is selected with 0 as second argument, as in OdpojSignal.
                MNastav(MERVST.U, 0);
                // The 500 ms wait follows the switching of the supplies and the source, before
                // MCti reads the meter.
                wait.ms(500);
                double val; 
                MCti(out val);
                // The same reading goes under the MIN and the MAX name, so both limit rows of this
                // parameter hold one value; every voltage step passes 2 as third argument.
                Testy.frm.Uloz_do_table(name, val.ToString(), 2);
                frm.Uloz_do_table("CIDLO1_OFF_MAX", val.ToString(), 2);

                //zapojeni cidla
                name = "CIDLO1_ON_MIN";
                // Dropping BIN6 is the only change from the previous step. The ON
                // reading therefore differs from the OFF reading only by that signal.
                BINNastav(Tester.BINPIN.BIN6, false);

                // The meter is selected again and given another 500 ms, so the ON reading is taken
                // after BIN6 has dropped.
                MNastav(MERVST.U, 0);
                wait.ms(500);
                MCti(out val);
                Testy.frm.Uloz_do_table(name, val.ToString(), 2);
                frm.Uloz_do_table("CIDLO1_ON_MAX", val.ToString(), 2);

                //klidove napeti na RS485plus
                name = "CIDLO1_RS485plus_OFF_MIN";
                // Only MUX4 and DMUX channel 4 move to the RS485plus route, while MUX6 returns to
                // _7 and channel 6 to 0; BIN6 stays off from the ON step.
                MUXNastav(MUX0._7, MUX1._2, MUX2._7, MUX3._7, MUX4._3, MUX5._7, MUX6._7, MUX7._7);
                DMUXNastav(0, Proud_5mA, 0, 0, RS485plus_Off, 0, 0, 0);  //I_PROUD_SET_5mA                                  
                // The meter is not reselected here, and only 100 ms pass before the reading.
                wait.ms(100);
                MCti(out val);
                Testy.frm.Uloz_do_table(name, val.ToString(), 2);
                frm.Uloz_do_table("CIDLO1_RS485plus_OFF_MAX", val.ToString(), 2);

                //klidove napeti na RS485minus
                name = "CIDLO1_RS485minus_OFF_MIN";
                // Same as the RS485plus step but on MUX5 and DMUX channel 5, with MUX4 and channel
                // 4 returned to rest.
                MUXNastav(MUX0._7, MUX1._2, MUX2._7, MUX3._7, MUX4._7, MUX5._3, MUX6._7, MUX7._7);
                DMUXNastav(0, Proud_5mA, 0, 0, 0, RS485minus_Off, 0, 0);  //I_PROUD_SET_5mA                                  
                wait.ms(100);
                MCti(out val);
                Testy.frm.Uloz_do_table(name, val.ToString(), 2);
                frm.Uloz_do_table("CIDLO1_RS485minus_OFF_MAX", val.ToString(), 2);

                //klidove napeti na PIN 5, 4 QR2 - R23 (KALIB3V3 nelze)
                name = "U_R23_Q2_MIN";
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._3, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                // DMUX channel 3 takes _BE2 and channel 6 Nezapojeno; the R25 step below differs
                // only by Zem on channel 6 and by its BIN pin.
                DMUXNastav(0, 0, 0, _BE2, 0, 0, Nezapojeno, 0);
                // The pin is on just for this reading and off again right after it, so the R25
                // step sees only its own pin.
                BINNastav(_BE1_n7_R23_Q2_PIN5, true);
                wait.ms(200);
                MCti(out val);
                Testy.frm.Uloz_do_table(name, val.ToString(), 2);
                frm.Uloz_do_table("U_R23_Q2_MAX", val.ToString(), 2);
                BINNastav(_BE1_n7_R23_Q2_PIN5, false);

                //klidove napeti na PIN 6, 2 QR2 - R25 (KALIB3V3 nelze)
                name = "U_R25_Q2_MIN";
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._3, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(0, 0, 0, _BE2, 0, 0, Zem, 0);
                BINNastav(_BE1_n8_R25_Q2_PIN6, true);
                wait.ms(200);
                MCti(out val);
                Testy.frm.Uloz_do_table(name, val.ToString(), 2);
                frm.Uloz_do_table("U_R25_Q2_MAX", val.ToString(), 2);
                BINNastav(_BE1_n8_R25_Q2_PIN6, false);

                //test NIO29 - komunikace cidlem - rychlost 38400 Bd, 
                name = "KOM_CIDLO1_RS232_38400";
                // EXTB is off for this direction of the check and is switched back on for the next
                // one.
                BINNastav(_A3_n1_Vstup_EXTB, false);
                // DTR is false on the port of the module under test and true on the tester port
                // here; the next check sets both true.
                usbC0.SetDtr(false);
                usbC1.SetDtr(true);
                MUXNastav(MUX0._4, MUX1._7, MUX2._7, MUX3._7, MUX4._4, MUX5._6, MUX6._7, MUX7._7);
                // Channel 0 gets the NIO29 pin 3 route, and channels 4 and 5 get the sensor 1
                // receive and transmit routes.
                DMUXNastav(_UART_A0_TXD_NIO29_PIN3, 0, 0, 0, RS232_CIDLO1_RXD, RS232_CIDLO1_TXD, 0, 0);
                wait.ms(200);
                // TestKomunikace gets usbC1 first, usbC0 second and 50 as third argument; true is
                // stored as OK and false as ERR, with no third argument to Uloz_do_table.
                frm.Uloz_do_table(name, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");
                
                //KOM_RS232_CIDLO1_38400
                name = "KOM_RS232_CIDLO1_38400";
                BINNastav(_A3_n1_Vstup_EXTB, true);
                usbC0.SetDtr(true);
                usbC1.SetDtr(true);
                MUXNastav(MUX0._7, MUX1._5, MUX2._7, MUX3._7, MUX4._4, MUX5._6, MUX6._7, MUX7._7);
                // Channel 0 returns to 0 and channel 1 takes RS232_CIDLO1_TXD instead, while
                // channels 4 and 5 keep their routes.
                DMUXNastav(0, RS232_CIDLO1_TXD, 0, 0, RS232_CIDLO1_RXD, RS232_CIDLO1_TXD, 0, 0);
                wait.ms(200);
                // The two ports swap places compared with the previous check.
                frm.Uloz_do_table(name, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");  //( NIO29_PIN2 , NIO29_PIN3 ) 

                //test Time in 0 komodita 
                name = "TIME_485_IB0_MIN";
                // A single byte is all that is written to the tester port during the timing step.
                byte[] dataval = { 0xA5 };
                MUXNastav(MUX0._7, MUX1._0, MUX2._7, MUX3._6, MUX4._7, MUX5._7, MUX6._7, MUX7._7);  //connect A6 to TVi
                DMUXNastav(0, RS485IB0_DIN, 0, RS485IB0_RO, 0, 0, 0, 0);
                // The timer is started and ChybaTester called before the byte goes out through
                // usbC1.
                tester.TStart(true);
                ChybaTester();
                usbC1.WriteBuf(dataval, 1);
                // After the write, MUX1 goes from _0 to _1 and then back to _0 below, while every
                // DMUX call repeats the same four routes.
                MUXNastav(MUX0._7, MUX1._1, MUX2._7, MUX3._6, MUX4._7, MUX5._7, MUX6._7, MUX7._7);  //connect A6 to Tst1
                DMUXNastav(0, RS485IB0_DIN, 0, RS485IB0_RO, 0, 0, 0, 0);
                
                //druha konf od tvori v klidovem stavu
                MUXNastav(MUX0._7, MUX1._0, MUX2._7, MUX3._6, MUX4._7, MUX5._7, MUX6._7, MUX7._7);  //connect A6 to Tvi
                DMUXNastav(0, RS485IB0_DIN, 0, RS485IB0_RO, 0, 0, 0, 0);
                // 500 ms pass before TCti reads the timer value into val.
                wait.ms(500);
                val = tester.TCti();
                // Time values are stored with 1 as third argument instead of 2, again under both
                // names.
                frm.Uloz_do_table(name, val.ToString(), 1);
                frm.Uloz_do_table("TIME_485_IB0_MAX", val.ToString(), 1);
                
                // All BIN pins, MUX and DMUX routes, the meter and the source are reset, including
                // the outputs switched on at the start, so the next group starts from rest.
                OdpojSignal();
            }

            /// <summary>
            /// Does for sensor 3 what the sensor 1 method does, with different channels. Here the
            /// ON step switches off _A1_n8 instead of BIN6.
            /// </summary>
            static void CIDLO3_OFF_MIN()
            {
                // name is reassigned before each step, as in the sensor 1 method.
                string name = "CIDLO3_OFF_MIN";

                //klidove napeti
                MUXNastav(MUX0._7, MUX1._2, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._3, MUX7._7);
                // Unlike the sensor 1 method, DMUX channel 6 stays at 0 here.
                DMUXNastav(0, Proud_5mA, 0, 0, 0, 0, 0, 0);  //I_PROUD_SET                    
                ZNastav(3.3, 0.0); //Um_Vcc_ZTP81  PUP_VCC
                BINNastav(_A0_n1_PLUS_12V, true);
                BINNastav(Tester.BINPIN.BIN5, true);
                BINNastav(Tester.BINPIN.BIN6, true);
                BINNastav(_A1_n8, true);
                BINNastav(_A3_n1_Vstup_EXTB, true);
                MNastav(MERVST.U, 0);
                wait.ms(500);
                double val; 
                MCti(out val);
                Testy.frm.Uloz_do_table(name, val.ToString(), 2);
                frm.Uloz_do_table("CIDLO3_OFF_MAX", val.ToString(), 2);

                //zapojeni cidla
                name = "CIDLO3_ON_MIN";
                // _A1_n8 stays off for the rest of this method; the first communication check
                // switches it off once more.
                BINNastav(_A1_n8, false);
                MNastav(MERVST.U, 0);
                wait.ms(500);
                MCti(out val);
                Testy.frm.Uloz_do_table(name, val.ToString(), 2);
                frm.Uloz_do_table("CIDLO3_ON_MAX", val.ToString(), 2);

                //klidove napeti na RS485plus
                name = "CIDLO3_RS485plus_OFF_MIN";
                MUXNastav(MUX0._7, MUX1._2, MUX2._7, MUX3._7, MUX4._3, MUX5._7, MUX6._7, MUX7._7);
                // Sensor 3 takes RS485plus_On (2) on channel 4, where sensor 1 used RS485plus_Off.
                DMUXNastav(0, Proud_5mA, 0, 0, RS485plus_On, 0, 0, 0);  //I_PROUD_SET_5mA                                  
                wait.ms(100);
                MCti(out val);
                Testy.frm.Uloz_do_table(name, val.ToString(), 2);
                frm.Uloz_do_table("CIDLO3_RS485plus_OFF_MAX", val.ToString(), 2);

                //klidove napeti na RS485minus
                name = "CIDLO3_RS485minus_OFF_MIN";
                MUXNastav(MUX0._7, MUX1._2, MUX2._7, MUX3._7, MUX4._7, MUX5._3, MUX6._7, MUX7._7);
                // Likewise RS485minus_On (2) on channel 5 in place of sensor 1's RS485minus_Off.
                DMUXNastav(0, Proud_5mA, 0, 0, 0, RS485minus_On, 0, 0);  //I_PROUD_SET_5mA                                  
                wait.ms(100);
                MCti(out val);
                Testy.frm.Uloz_do_table(name, val.ToString(), 2);
                frm.Uloz_do_table("CIDLO3_RS485minus_OFF_MAX", val.ToString(), 2);

                //klidove napeti na PIN 5, 4 QR1 - R24 
                name = "U_R24_Q2_MIN";
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._3, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                // Channel 6 stays 0 for R24; the R54 step below puts 2 on it.
                DMUXNastav(0, 0, 0, _BE2, 0, 0, 0, 0);
                // Each resistor pin is on only for its own reading and is cleared before the next
                // step.
                BINNastav(_BE1_n9_R24_Q2_PIN5, true);
                wait.ms(200);
                MCti(out val);
                Testy.frm.Uloz_do_table(name, val.ToString(), 2);
                frm.Uloz_do_table("U_R24_Q2_MAX", val.ToString(), 2);
                BINNastav(_BE1_n9_R24_Q2_PIN5, false);

                //klidove napeti na PIN 5, 4 QR1 - R54 
                name = "U_R54_Q2_MIN";
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._3, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(0, 0, 0, _BE2, 0, 0, 2, 0);
                BINNastav(_BE1_n10_R54_Q2_PIN5, true);
                wait.ms(200);
                MCti(out val);
                Testy.frm.Uloz_do_table(name, val.ToString(), 2);
                frm.Uloz_do_table("U_R54_Q2_MAX", val.ToString(), 2);
                BINNastav(_BE1_n10_R54_Q2_PIN5, false);

                //test NIO29 - komunikace cidlem - rychlost 38400 Bd, 
                name = "KOM_CIDLO3_RS232_38400";
                MUXNastav(MUX0._4, MUX1._7, MUX2._7, MUX3._7, MUX4._4, MUX5._6, MUX6._7, MUX7._7);
                // Channel 0 takes RS232_CIDLO3_TXD (6), and channels 4 and 5 take the sensor 3
                // receive and transmit routes. Here the routes are set before the BIN pins and
                // DTR, the reverse of the sensor 1 order.
                DMUXNastav(RS232_CIDLO3_TXD, 0, 0, 0, RS232_CIDLO3_RXD, RS232_CIDLO3_TXD, 0, 0);
                BINNastav(_A1_n8, false);
                BINNastav(_A3_n1_Vstup_EXTB, false);
                usbC0.SetDtr(false);
                usbC1.SetDtr(true);
                wait.ms(200);
                // The port order matches the sensor 1 check in this direction: usbC1 first, usbC0
                // second.
                frm.Uloz_do_table(name, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");
                
                //KOM_RS232_CIDLO3_38400
                name = "KOM_RS232_CIDLO3_38400";
                MUXNastav(MUX0._6, MUX1._7, MUX2._7, MUX3._7, MUX4._4, MUX5._6, MUX6._7, MUX7._7);
                // The literal 6 on channel 0 has the same value as RS232_CIDLO3_TXD, and MUX0
                // moves from _4 to _6.
                DMUXNastav(6, 0, 0, 0, RS232_CIDLO3_RXD, RS232_CIDLO3_TXD, 0, 0);
                // EXTB goes back on and both DTR lines are set true before the reverse check.
                BINNastav(_A3_n1_Vstup_EXTB, true);
                usbC0.SetDtr(true);
                usbC1.SetDtr(true);
                wait.ms(200);
                frm.Uloz_do_table(name, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                //test Time in 1 komodita 
                name = "TIME_485_IB1_MIN";
                // MUX0 and DMUX channels 0 and 3 carry the timing routes here, where sensor 1 used
                // MUX1 and channels 1 and 3.
                MUXNastav(MUX0._0, MUX1._7, MUX2._7, MUX3._6, MUX4._7, MUX5._7, MUX6._7, MUX7._7);  //connect A6 to Tvi
                DMUXNastav(RS485_RE, 0, 0, RS485_EXTA_DI, 0, 0, 0, 0);
                // Unlike the IB0 step, no byte is written between starting the timer and reading
                // it.
                tester.TStart(true);
                ChybaTester();
                MUXNastav(MUX0._1, MUX1._7, MUX2._7, MUX3._6, MUX4._7, MUX5._7, MUX6._7, MUX7._7);  //connect A6 to Tst1
                DMUXNastav(RS485_RE, 0, 0, RS485_EXTA_DI, 0, 0, 0, 0);
                //druha konf od tvori v klidovem stavu
                MUXNastav(MUX0._0, MUX1._7, MUX2._7, MUX3._6, MUX4._7, MUX5._7, MUX6._7, MUX7._7);  //connect A6 to Tvi
                DMUXNastav(RS485_RE, 0, 0, RS485_EXTA_DI, 0, 0, 0, 0);
                wait.ms(500);
                // After the 500 ms wait the timer value is read and stored with 1 as third
                // argument under both names.
                val = tester.TCti();
                frm.Uloz_do_table(name, val.ToString(), 1);
                frm.Uloz_do_table("TIME_485_IB1_MAX", val.ToString(), 1);

                // Same full reset as at the end of the sensor 1 method.
                OdpojSignal();
            }
        }
    }
}
