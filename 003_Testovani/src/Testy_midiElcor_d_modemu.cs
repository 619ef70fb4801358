/*
 * Measurement routines for one board type. Each routine sets the tester's routing, meter range and
 * supply through MUXNastav, DMUXNastav, MNastav, ZNastav and BINNastav, waits for settling, takes
 * readings and writes the results with frm.Uloz_do_table. Most analog tests store one averaged
 * value under both a _MIN and a _MAX name, so both limit rows get the same reading. Several
 * routines first trim the ZNastav setpoint in read-and-correct passes, then call SysHalt and set
 * the same routing again before the real measurement. The modem routines change the baud rate with
 * PrepModemBd and record OK or ERR from an ATE0 exchange.
 */
using System;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class midiElcor_d_modemu
        {

            #region Konstanty pro testy

            private static byte repeatWakeup = 12;              // pocet opakovani wakeup a pouzit v SetSimBdRate pri zmene Baudrate
            private static byte repeatRead = 5;                 // pocet pokusu na cteni predepsane hodnoty          pro SMSReceive, modemTest a pro smsSend
            /// <summary>
            /// ATE0 is the standard AT command that turns off command echo; MODEM_RXTX sends it and
            /// expects the OK string below as the reply.
            /// </summary>
            private static string ATE0 = "ATE0";
            /// <summary>
            /// AT+IPR= takes the baud rate appended after the equals sign.
            /// </summary>
            private static string ATBAUD = "AT+IPR=";
            /// <summary>
            /// AT&amp;W stores the current settings in the modem's stored profile.
            /// </summary>
            private static string ATW = "AT&W";
            private static string OK = "OK";
            /// <summary>
            /// AT+CGSN asks for the product serial number, which is the IMEI on GSM modules, and
            /// AT+CGMR below asks for the firmware revision.
            /// </summary>
            private static string IMEI = "AT+CGSN";
            private static string FW = "AT+CGMR";
            private static string FWVER = "S/W v";
            private static string SYSHALT = "AT#SYSHALT";

            #endregion

            #region Testy

            /// <summary>
            /// Runs two cases, with a 2 V and then a 3.6 V target. Each case trims the setpoint,
            /// halts via SysHalt, reads current on the 1 mA range and then voltage through the 200k
            /// path, and stores each averaged value under both its _MIN and _MAX name.
            /// </summary>
            private static void IVST1()
            {
                String nazevTestu = "IVST_2_MIN";
                double nameraHodnota = 0, temp = 0, jednotkovyOdpor = 0;

                // Starts from the nominal 2 V, and the reading below is used to make up for the
                // drop in the 10R path.
                ZNastav(2, 0);
                MUXNastav(MUX0.Volno, MUX1.Volno, MUX2.v27CPU1Per, MUX3.BatBUfOut, MUX4.Pripojeni, MUX5.Volno, MUX6.BatBUs, MUX7.vPwrFET);
                DMUXNastav(0, 0, 7, 3, 0, 0, 2, 0);                     // pripojeni jendotkoveho odporu 10R
                MNastav(MERVST.U10000Ri10M, 0);
                BINNastav(2);                                           // v0=0, v33=1, v18=2

                wait.ms(200);
                // First correction: 4 - reading equals 2 + (2 - reading), so the whole shortfall
                // is added to the setpoint; a reading of 1.9 gives 2.1.
                MCti(out temp);
                jednotkovyOdpor = 4 - temp;                             // vypocteni odporu 10R
                ZNastav(jednotkovyOdpor, 0);            
                wait.ms(200);
                MCti(out temp);
                // Second correction adds the remaining error to the previous setpoint: if 2.1 now
                // reads 1.98, the setpoint becomes 2.1 + 0.02 = 2.12.
                jednotkovyOdpor = 2 - (temp) + jednotkovyOdpor;
                ZNastav(jednotkovyOdpor, 0);
                // BINNastav(0) and SysHalt run before the real measurement, and afterwards the
                // trimmed setpoint and the same routing are applied again before the meter is
                // switched to the current range.
                BINNastav(0);
                SysHalt();

                ZNastav(jednotkovyOdpor, 0);                       
                MUXNastav(MUX0.Volno, MUX1.Volno, MUX2.v27CPU1Per, MUX3.BatBUfOut, MUX4.Pripojeni, MUX5.Volno, MUX6.BatBUs, MUX7.vPwrFET);
                DMUXNastav(0, 0, 7, 3, 0, 0, 2, 0);                     // pripojeni jendotkoveho odporu 10R
                MNastav(MERVST.I1mA, 0);                                // mereni proudu
                wait.ms(200);
                // The single averaged value goes under both the _MIN and the _MAX name so both
                // limit rows receive it.
                CekejNaIntervalPrumerMin(nazevTestu, out nameraHodnota);
                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());
                frm.Uloz_do_table("IVST_2_MAX", nameraHodnota.ToString());

                nazevTestu = "UNAP38_2_MIN";

                // Only the DMUX routing and the meter range change here; the supply and MUX
                // settings from the current test stay in place for this voltage reading.
                DMUXNastav(0, 0, 7, 2, 0, 0, 0, 0);                     // pripojeni odporu 200k
                MNastav(MERVST.U10000Ri10M, 0);
                wait.ms(200);
                CekejNaIntervalPrumerMin(nazevTestu, out nameraHodnota);

                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());
                frm.Uloz_do_table("UNAP38_2_MAX", nameraHodnota.ToString());

                nazevTestu = "IVST_3.6_MIN";

                // Same sequence as the 2 V case at 3.6 V, except that MUX7 stays Volno; the first
                // correction uses 7.2, which is 2 × 3.6.
                ZNastav(3.6, 0);
                MUXNastav(MUX0.Volno, MUX1.Volno, MUX2.v27CPU1Per, MUX3.BatBUfOut, MUX4.Pripojeni, MUX5.Volno, MUX6.BatBUs, MUX7.Volno);
                DMUXNastav(0, 0, 7, 3, 0, 0, 2, 0);                     // pripojeni jendotkoveho odporu 10R
                wait.ms(200);

                MCti(out temp);
                jednotkovyOdpor = 7.2 - temp;                             // vypocteni odporu 10R
                ZNastav(jednotkovyOdpor, 0);
                wait.ms(200);
                MCti(out temp);
                jednotkovyOdpor = 3.6 - (temp) + jednotkovyOdpor;
                ZNastav(jednotkovyOdpor, 0);
                BINNastav(0);
                SysHalt();

                ZNastav(jednotkovyOdpor, 0);
                MUXNastav(MUX0.Volno, MUX1.Volno, MUX2.v27CPU1Per, MUX3.BatBUfOut, MUX4.Pripojeni, MUX5.Volno, MUX6.BatBUs, MUX7.Volno);
                DMUXNastav(0, 0, 7, 3, 0, 0, 2, 0);                     // pripojeni jendotkoveho odporu 10R
                MNastav(MERVST.I1mA, 0);                                // mereni proudu
                wait.ms(200);
                CekejNaIntervalPrumerMin(nazevTestu, out nameraHodnota);
                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());
                frm.Uloz_do_table("IVST_3.6_MAX", nameraHodnota.ToString());

                nazevTestu = "UNAP38_3.6_MIN";

                DMUXNastav(0, 0, 7, 2, 0, 0, 0, 0);
                MNastav(MERVST.U10000Ri10M, 0);
                wait.ms(200);
                CekejNaIntervalPrumerMin(nazevTestu, out nameraHodnota);

                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());
                frm.Uloz_do_table("UNAP38_3.6_MAX", nameraHodnota.ToString());
            }

            /// <summary>
            /// Calls SysHalt first, then sets 3.76, routes v33PHIE with the third DMUX argument at
            /// 6, and stores the averaged voltage under both limit names.
            /// </summary>
            private static void U_MP11()
            {
                String nazevTestu = "U_MP11_MIN";
                double nameraHodnota = 0;

                SysHalt();

                ZNastav(3.76, 0);
                MUXNastav(MUX0.Volno, MUX1.Volno, MUX2.v33PHIE, MUX3.Volno, MUX4.Pripojeni, MUX5.Volno, MUX6.BatBUs, MUX7.Volno);
                DMUXNastav(0, 0, 6, 0, 0, 0, 0, 0);
                MNastav(MERVST.U10000Ri10M, 0);
                BINNastav(2);
                wait.ms(200);
                CekejNaIntervalPrumerMin(nazevTestu, out nameraHodnota);
                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());
                frm.Uloz_do_table("U_MP11_MAX", nameraHodnota.ToString());
            }

            /// <summary>
            /// Two-stage test: a first reading on the 10000 range trims the setpoint once. After
            /// SysHalt the routing moves to v27CPU2Per on the 1000 range, and the averaged reading
            /// is divided by 0.2 before it is stored.
            /// </summary>
            private static void IZKRAT()
            {
                String nazevTestu = "IZKRAT_MIN";
                double nameraHodnota = 0, temp = 0;

                VypNapajeni();

                ZNastav(3.76, 0);
                MUXNastav(MUX0.Volno, MUX1.Volno, MUX2.Volno, MUX3.BatBUfOut, MUX4.Pripojeni, MUX5.Volno, MUX6.BatBUs, MUX7.Volno);
                DMUXNastav(0, 0, 0, 3, 0, 0, 2, 0);
                MNastav(MERVST.U10000Ri10M, 0);                      
                BINNastav(3);
                wait.ms(200);
                MCti(out temp);

                // 7.52 is twice the 3.76 target, so this works out to 3.76 + (3.76 - reading): a
                // single correction with no second pass. The result stays in temp and becomes the
                // setpoint after SysHalt.
                temp = 7.52 - temp;                             // vypocteni odporu 10R
                BINNastav(0);
                SysHalt();

                ZNastav(temp, 0);
                MUXNastav(MUX0.Volno, MUX1.Volno, MUX2.Volno, MUX3.v27CPU2Per, MUX4.Pripojeni, MUX5.Volno, MUX6.BatBUs, MUX7.Volno);
                DMUXNastav(0, 0, 0, 1, 0, 0, 1, 0);
                MNastav(MERVST.U1000Ri10M, 0);
                BINNastav(3);
                wait.ms(200);
                // Unlike most routines here, the averaging call does not get the test name; the
                // value is named only when it is stored.
                CtiPrumer(out temp);

                // Dividing by 0.2 multiplies by 5: a reading of 0.4 is stored as 2.0.
                nameraHodnota = temp / 0.2;                     // vypocteni odporu 1k
                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());
                frm.Uloz_do_table("IZKRAT_MAX", nameraHodnota.ToString());
            }

            /// <summary>
            /// Steps BINNastav through 2, 18 and 34 on the same 3 V supply and stores one plain
            /// value at each step via CekejNaHodnotu. It then switches to the 1 mA range for a
            /// current reading that is stored under both limit names.
            /// </summary>
            private static void UNAP_38_1()
            {
                String nazevTestu = "UNAP38_3";
                double nameraHodnota = 0;

                SysHalt();
                ZNastav(3, 0);                                              // napajeni BAT1 a BatBUfOut
                MUXNastav(MUX0.Volno, MUX1.Volno, MUX2.Volno, MUX3.BatBUfOut, MUX4.Pripojeni, MUX5.v27CPU3FPer, MUX6.BatBUs, MUX7.Volno);              
                DMUXNastav(0, 0, 0, 2, 0, 3, 0, 0);
                MNastav(MERVST.U10000Ri10M, 0);
                BINNastav(2);
                wait.ms(200);
                // These rows have no _MIN/_MAX pair, so each value is stored once under its own
                // name.
                CekejNaHodnotu(nazevTestu, out nameraHodnota);
                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());                               // spusti se SIM

                nazevTestu = "UNAP38_4";

                BINNastav(18);
                wait.ms(200);
                CekejNaHodnotu(nazevTestu, out nameraHodnota);                          // SIM zapne Buc
                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());

                nazevTestu = "UNAP38_01";

                // The BIN setting changes first, and then the routing adds v27CPU1Per with the
                // third DMUX argument at 7 (200k).
                BINNastav(34);                                                          // zapni mereni
                MUXNastav(MUX0.Volno, MUX1.Volno, MUX2.v27CPU1Per, MUX3.BatBUfOut, MUX4.Pripojeni, MUX5.v27CPU3FPer, MUX6.BatBUs, MUX7.Volno);
                DMUXNastav(0, 0, 7, 2, 0, 3, 0, 0);                                     // 200k
                wait.ms(200);
                CekejNaHodnotu(nazevTestu, out nameraHodnota);
                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());

                nazevTestu = "IVST_K1_MIN";

                // v27CPU1Per is removed again and the resistor choice moves to the seventh DMUX
                // argument for the current measurement.
                MUXNastav(MUX0.Volno, MUX1.Volno, MUX2.Volno, MUX3.BatBUfOut, MUX4.Pripojeni, MUX5.v27CPU3FPer, MUX6.BatBUs, MUX7.Volno);
                DMUXNastav(0, 0, 0, 2, 0, 0, 3, 0);                                     // R222, 83k, BUfOUT
                MNastav(MERVST.I1mA, 0);       
                wait.ms(200);
                CekejNaIntervalPrumerMin(nazevTestu, out nameraHodnota);

                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());
                frm.Uloz_do_table("IVST_K1_MAX", nameraHodnota.ToString());
            }

            /// <summary>
            /// Same four-step sequence as UNAP_38_1 with different DMUX choices: the sixth argument
            /// is 2 instead of 3, and the seventh is 2 instead of 3 for the current step. Results
            /// use _2-suffixed names so both variants can sit in one table.
            /// </summary>
            private static void UNAP_38_2()
            {
                String nazevTestu = "UNAP38_3_2";
                double nameraHodnota = 0;

                SysHalt();
                ZNastav(3, 0);                                                              // napajeni BAT1 a BatBUfOut
                MUXNastav(MUX0.Volno, MUX1.Volno, MUX2.Volno, MUX3.BatBUfOut, MUX4.Pripojeni, MUX5.v27CPU3FPer, MUX6.BatBUs, MUX7.Volno);
                DMUXNastav(0, 0, 0, 2, 0, 2, 0, 0);                                         // 2M
                MNastav(MERVST.U10000Ri10M, 0);
                BINNastav(2);
                wait.ms(200);
                CekejNaHodnotu(nazevTestu, out nameraHodnota);
                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());                    // spusti se SIM

                nazevTestu = "UNAP38_4_2";

                BINNastav(18);
                wait.ms(200);
                CekejNaHodnotu(nazevTestu, out nameraHodnota);                              // SIM zapne Buc
                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());

                nazevTestu = "UNAP38_01_2";

                BINNastav(34);                                                              // zapni mereni
                MUXNastav(MUX0.Volno, MUX1.Volno, MUX2.v27CPU1Per, MUX3.BatBUfOut, MUX4.Pripojeni, MUX5.v27CPU3FPer, MUX6.BatBUs, MUX7.Volno);
                DMUXNastav(0, 0, 7, 2, 0, 2, 0, 0);                                         // 2M
                wait.ms(200);
                CekejNaHodnotu(nazevTestu, out nameraHodnota);
                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());                    // U_38K_1

                nazevTestu = "IVST_K2_MIN";

                MUXNastav(MUX0.Volno, MUX1.Volno, MUX2.Volno, MUX3.BatBUfOut, MUX4.Pripojeni, MUX5.v27CPU3FPer, MUX6.BatBUs, MUX7.Volno);
                DMUXNastav(0, 0, 0, 2, 0, 0, 2, 0);                                                         // 83k
                MNastav(MERVST.I1mA, 0);
                wait.ms(200);
                CekejNaIntervalPrumerMin(nazevTestu, out nameraHodnota);

                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());
                frm.Uloz_do_table("IVST_K2_MAX", nameraHodnota.ToString());
            }

            /// <summary>
            /// Measures dU at 2.5 V and then at 3.7 V. The routine trims the setpoint, restarts
            /// through SysHalt, then retries up to pokusy times until the scaled reading falls
            /// strictly between the limits read from the table.
            /// </summary>
            private static void dU()
            {
                String nazevTestu = "dU_2.5_MIN";
                double namY = 0, namZ = 0, nmeze = 0, temp = 0;
                double nameraHodnota = 0, jednotkovyOdpor = 0;
                int pokusy = 20;

                VypNapajeni();
                ZNastav(2.5, 0);                                                    // SIM_VCC
                MUXNastav(MUX0.Volno, MUX1.Volno, MUX2.v27CPU1Per, MUX3.BatBUfOut, MUX4.Pripojeni, MUX5.Volno, MUX6.BatBUs, MUX7.Volno);
                DMUXNastav(0, 0, 1, 3, 0, 0, 2, 0);                                 // R104; 1k
                MNastav(MERVST.U10000Ri10M, 0);
                BINNastav(4);                                                       // spusti se simulator SIM  
                wait.ms(200);
                MCti(out temp);
                // 5 is twice 2.5, so the first step adds the whole shortfall, and the next two
                // passes each add the remaining error; readings of 2.4, 2.48 and 2.5 give
                // setpoints 2.6, 2.62 and 2.62.
                jednotkovyOdpor = 5 - temp;                                         // vypocteni odporu 10R

                ZNastav(jednotkovyOdpor, 0);
                wait.ms(200);
                MCti(out temp);
                jednotkovyOdpor = 2.5 - temp + jednotkovyOdpor;
                ZNastav(jednotkovyOdpor, 0);
                wait.ms(200);
                MCti(out temp);
                jednotkovyOdpor = 2.5 - temp + jednotkovyOdpor;
                ZNastav(jednotkovyOdpor, 0);

                BINNastav(0);
                SysHalt();

                ZNastav(jednotkovyOdpor, 0);
                MUXNastav(MUX0.Volno, MUX1.Volno, MUX2.v27CPU1Per, MUX3.BatBUfOut, MUX4.Pripojeni, MUX5.Volno, MUX6.BatBUs, MUX7.Volno);
                DMUXNastav(0, 0, 1, 3, 0, 0, 2, 0);                     // R104; 1k
                BINNastav(4);
                // A one-second wait after BINNastav(4) comes before the first retry pass.
                wait.ms(1000);

                double testMin = Convert.ToDouble(Hodnota("dU_2.5_MIN"));
                double testMax = Convert.ToDouble(Hodnota("dU_2.5_MAX"));

                for (int i = 0; i < pokusy; i++)
                {
                    // Each attempt reads two DMUX positions, with the fourth argument at 4 and
                    // then at 5, and waits 200 ms before each reading.
                    DMUXNastav(0, 0, 1, 4, 0, 0, 0, 0);
                    wait.ms(200);
                    MCti(out namZ);

                    DMUXNastav(0, 0, 1, 5, 0, 0, 0, 0);
                    wait.ms(200);
                    MCti(out namY);

                    // Summing the magnitudes keeps the two readings from cancelling, and the sum
                    // is then divided by 19: readings of 0.5 and -0.45 give 0.95 / 19 = 0.05,
                    // which scales to 50 below.
                    nameraHodnota = (Math.Abs(namZ) + Math.Abs(namY)) / 19;
                    // Every attempt records the unscaled value via UlozNamereno under both names,
                    // so each try is logged.
                    frm.UlozNamereno(nazevTestu, nameraHodnota.ToString());
                    frm.UlozNamereno("dU_2.5_MAX", nameraHodnota.ToString());

                    // The value is scaled by 1000 for the limit comparison, and the scaled
                    // value is what gets stored in the table.
                    nmeze = nameraHodnota * 1000;

                    // Both bounds are exclusive: a value equal to testMin or testMax counts as out
                    // of range, so the loop waits 500 ms and tries again.
                    if((nmeze > testMin) && (nmeze < testMax))
                        break; 
                    wait.ms(500);
                }

                // After the loop, nmeze holds the last attempt's value, and that value is stored
                // even if it is still out of range after all 20 tries.
                frm.Uloz_do_table(nazevTestu, nmeze.ToString());
                frm.Uloz_do_table("dU_2.5_MAX", nmeze.ToString());

                nazevTestu = "dU_3.7_MIN";                

                // There is no VypNapajeni or SysHalt here. The 3.7 V case keeps the BINNastav(4)
                // state and the MUX routing from the 2.5 V part and trims in two passes, 7.4 being
                // twice 3.7.
                ZNastav(3.7, 0);                                                    // SIM_VCC
                DMUXNastav(0, 0, 1, 3, 0, 0, 2, 0);                                 // R104; 1k
                wait.ms(200);
                MCti(out temp);
                jednotkovyOdpor = 7.4 - temp;                                       // vypocteni odporu 10R

                ZNastav(jednotkovyOdpor, 0);
                wait.ms(200);
                MCti(out temp);
                jednotkovyOdpor = 3.7 - temp + jednotkovyOdpor;
                ZNastav(jednotkovyOdpor, 0);

                wait.ms(1000);

                double test2Min = Convert.ToDouble(Hodnota("dU_3.7_MIN"));
                double test2Max = Convert.ToDouble(Hodnota("dU_3.7_MAX"));

                for (int i = 0; i < pokusy; i++)
                {
                    // Unlike the 2.5 V loop, these DMUX calls also set the seventh argument to 2.
                    DMUXNastav(0, 0, 1, 4, 0, 0, 2, 0);
                    wait.ms(200);
                    MCti(out namZ);

                    DMUXNastav(0, 0, 1, 5, 0, 0, 2, 0);
                    wait.ms(200);
                    MCti(out namY);

                    nameraHodnota = (Math.Abs(namZ) + Math.Abs(namY)) / 19;
                    frm.UlozNamereno(nazevTestu, nameraHodnota.ToString());
                    frm.UlozNamereno("dU_3.7_MAX", nameraHodnota.ToString());

                    nmeze = nameraHodnota * 1000;

                    if ((nmeze > test2Min) && (nmeze < test2Max))
                        break;
                    wait.ms(500);
                }

                frm.Uloz_do_table(nazevTestu, nmeze.ToString());
                frm.Uloz_do_table("dU_3.7_MAX", nmeze.ToString());
            }

            /// <summary>
            /// Calls VypNapajeni, sets 3.7 V, sets every DMUX argument to 0, and stores the
            /// averaged voltage with vPwrFET on MUX7 under both limit names.
            /// </summary>
            private static void U_MP19()
            {
                String nazevTestu = "U_MP19_MIN";
                double nameraHodnota = 0;

                VypNapajeni();
                ZNastav(3.7, 0);
                MUXNastav(MUX0.Volno, MUX1.Volno, MUX2.Volno, MUX3.BatBUfOut, MUX4.Pripojeni, MUX5.Volno, MUX6.BatBUs, MUX7.vPwrFET);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.U10000Ri10M, 0);
                BINNastav(2);
                wait.ms(200);
                CekejNaIntervalPrumerMin(nazevTestu, out nameraHodnota);
                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());
                frm.Uloz_do_table("U_MP19_MAX", nameraHodnota.ToString());
            }

            /// <summary>
            /// Takes one MCti reading on the I10uAa range, with no averaging and no interval wait,
            /// and stores it under the single name R_KONT.
            /// </summary>
            private static void R_KONT()
            {
                String nazevTestu = "R_KONT";
                double nameraHodnota = 0;

                // VlozSIM(false) comes before powering off. MUX4 is Volno here, whereas the other
                // routines in this class use Pripojeni.
                VlozSIM(false);
                VypNapajeni();
                ZNastav(3.7, 0);
                MUXNastav(MUX0.Volno, MUX1.Volno, MUX2.v27CPU3Per, MUX3.Volno, MUX4.Volno, MUX5.Volno, MUX6.BatBUs, MUX7.vPwrFET);
                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                MNastav(MERVST.I10uAa, 0);
                wait.ms(200);
                MCti(out nameraHodnota);

                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());
            }

            /// <summary>
            /// Starts like R_KONT with VlozSIM(false) and VypNapajeni, then reads an averaged
            /// voltage at 3.6 with the fourth DMUX argument at 6 and stores it under both limit
            /// names.
            /// </summary>
            private static void SIM_VCC()
            {
                String nazevTestu = "SIM_VCC_MIN";
                double nameraHodnota = 0;

                VlozSIM(false);
                VypNapajeni();
                ZNastav(3.6, 0);
                MUXNastav(MUX0.Volno, MUX1.Volno, MUX2.v27CPU1Per, MUX3.BatBUfOut, MUX4.Pripojeni, MUX5.Volno, MUX6.BatBUs, MUX7.vPwrFET);
                DMUXNastav(0, 0, 2, 6, 0, 0, 0, 0);                                         // pripojeni 0.227R
                MNastav(MERVST.U10000Ri10M, 0);
                BINNastav(2);
                wait.ms(200);
                CekejNaIntervalPrumerMin(nazevTestu, out nameraHodnota);

                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());
                frm.Uloz_do_table("SIM_VCC_MAX", nameraHodnota.ToString());
            }

            /// <summary>
            /// Checks modem communication at 4800 and then at 38400 baud. Each stage changes the
            /// rate with PrepModemBd, prints a separator to the monitor, and records OK or ERR from
            /// ModemAnswer given ATE0, OK and repeatRead.
            /// </summary>
            private static void MODEM_RXTX()
            {
                String nazevTestu = "MODEM_RXTX_4800";
                bool vysledek;

                VypNapajeni();

                // A false return throws instead of recording ERR, so a failed switch ends the
                // routine and the 38400 stage does not run.
                if (!PrepModemBd(usbC0, 4800, 38400, 4800, 115200))
                    throw new Exception("Nepodařilo se přepnout modem na 4800Bd");

                MonitorPrint(String.Format("\r\n==========\r\ntest komunikace 4800"));

                vysledek = ModemAnswer(usbC0, usbC0, ATE0, OK, repeatRead);

                frm.Uloz_do_table(nazevTestu, vysledek ? "OK" : "ERR");


                nazevTestu = "MODEM_RXTX_38400";

                // This call lists its rates in a different order from the first call, with 38400
                // first.
                if (!PrepModemBd(usbC0, 38400, 4800, 38400, 115200))
                    throw new Exception("Nepodařilo se přepnout modem na 38400Bd");

                MonitorPrint(String.Format("\r\n==========\r\ntest komunikace 38400"));

                vysledek = ModemAnswer(usbC0, usbC0, ATE0, OK, repeatRead);

                frm.Uloz_do_table(nazevTestu, vysledek ? "OK" : "ERR");
            }

            /// <summary>
            /// Single-rate version of MODEM_RXTX for 9600 baud, which also throws on a failed
            /// switch.
            /// </summary>
            private static void MODEM_RXTX_9600()
            {
                String nazevTestu = "MODEM_RXTX_9600";
                bool vysledek;

                VypNapajeni();

                if (!PrepModemBd(usbC0, 9600, 38400, 4800, 115200))
                    throw new Exception("Nepodařilo se přepnout modem na 9600Bd");

                MonitorPrint(String.Format("\r\n==========\r\ntest komunikace 9600"));

                vysledek = ModemAnswer(usbC0, usbC0, ATE0, OK, repeatRead);

                frm.Uloz_do_table(nazevTestu, vysledek ? "OK" : "ERR");
            }

            /// <summary>
            /// Measures current on the 1 mA range at 3.3 V in two states: first with vPwrFET on
            /// MUX7, then with vCPU2hFzEXT2 on MUX7 after a 3 s wait. Both readings use the
            /// CekejNaIntervalPrumerMin overload with three extra arguments.
            /// </summary>
            private static void IVST2()
            {
                String nazevTestu = "IVST_3.3_RUN_MIN";
                double nameraHodnota = 0;

                VypNapajeni();
                MUXNastav(MUX0.BATSIM_VSIM, MUX1.v0CPU3Per, MUX2.Volno, MUX3.Volno, MUX4.Pripojeni, MUX5.Volno, MUX6.BatBUs, MUX7.vPwrFET);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.I1mA, 0);

                // Routing and meter range are set before ZNastav here, the reverse of most
                // routines, and no wait.ms comes before the first averaging call.
                ZNastav(3.3, 0);

                BINNastav(2);
                CekejNaIntervalPrumerMin(nazevTestu, out nameraHodnota, 3, 200, 15000);
                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());
                frm.Uloz_do_table("IVST_3.3_RUN_MAX", nameraHodnota.ToString());

                nazevTestu = "IVST_3.3_SLEEP_MIN";

                MUXNastav(MUX0.BATSIM_VSIM, MUX1.v0CPU3Per, MUX2.Volno, MUX3.Volno, MUX4.Pripojeni, MUX5.Volno, MUX6.BatBUs, MUX7.vCPU2hFzEXT2);
                wait.s(3);
                CekejNaIntervalPrumerMin(nazevTestu, out nameraHodnota, 3, 200, 15000);
                frm.Uloz_do_table(nazevTestu, nameraHodnota.ToString());
                frm.Uloz_do_table("IVST_3.3_SLEEP_MAX", nameraHodnota.ToString());
            }

            #endregion

        }
    }
}
