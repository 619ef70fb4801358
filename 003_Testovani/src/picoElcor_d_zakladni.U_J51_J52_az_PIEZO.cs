/*
 * Runs production-test steps for picoElcor boards. Each step routes tester channels with MUXNastav
 * and DMUXNastav, sets supply and outputs with ZNastav and BINNastav, commands or queries the
 * board over usbC0 through Pelmelio, and writes a reading or OK/ERR into the grid through
 * frm.Uloz_do_table. The picoElcor_d_zakladni steps share a set-param, Blikej_gridem, measure,
 * store pattern, and several retry three times with Vyp_nap between attempts. The keypad and
 * combined-converter classes each expose Parametry, which picks the rows to test, opens the tester
 * and usbC0, dispatches each unmeasured PARAMETR to a step and closes the tester in finally.
 */
using System;
using System.Data;
using System.Linq;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Enums;
using PELMELIO;
using System.Windows.Forms;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class picoElcor_d_zakladni
        {
            /// <summary>
            /// Measures J51, J52 and J56, first after SAP_TAMPER_A with 0x0000 and then after
            /// 0x2800, and stores each CekejNaInterval reading under both the _MIN and _MAX row of
            /// its name. No command is sent between the J56 ON reading and the J51/J52 ON readings,
            /// so those two still see the state set by 0x2800. Their MUX routing matches the OFF
            /// readings, so the OFF/ON difference for J51 and J52 comes from that command alone.
            /// </summary>
            private static void U_J51_J52_OFF_ON()
            {
                // param names the row highlighted by Blikej_gridem, the row the reading is stored
                // under, and is what CekejNaInterval receives.
                string param = "U_J51_OFF_MIN";

                double power = 0;

                NastavKomunikaci(true);

                Testy.MUXNastav(MUX0.SP32, MUX1.AwOS, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.MERVST, MUX7.DMUX);

                // All three OFF readings follow this single SAP_TAMPER_A command with value
                // 0x0000.
                PELMELIO.Pelmelio.Protokol5Toshiba(Testy.usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.SAP_TAMPER_A, 0x0000);
                Testy.CekejNaInterval(param, out power, 3, 100, 2000, 300);
                // The one reading is written to both the _MIN and the _MAX row; every reading in
                // this method is stored this way.
                Testy.frm.Uloz_do_table(param, power.ToString(), 3);
                Testy.frm.Uloz_do_table("U_J51_OFF_MAX", power.ToString(), 3);

                param = "U_J52_OFF_MIN";
                Testy.frm.Blikej_gridem(param);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 1);     //DMUX kanal1 SPIN1 -> ON
                Testy.CekejNaInterval(param, out power, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table(param, power.ToString(), 3);
                Testy.frm.Uloz_do_table("U_J52_OFF_MAX", power.ToString(), 3);

                param = "U_J56_OFF_MIN";
                Testy.frm.Blikej_gridem(param);
                // For J56, MUX3 goes to Power and MUX7 is disconnected; the DMUX call sets its
                // fourth argument to 3 and keeps the last at 1 from the J52 step.
                Testy.MUXNastav(MUX0.SP32, MUX1.AwOS, MUX2.Odpojit, MUX3.Power, MUX4.Odpojit, MUX5.Odpojit, MUX6.MERVST, MUX7.Odpojit);
                Testy.DMUXNastav(0, 0, 0, 3, 0, 0, 0, 1);    //DMUX kanal2 SOLENOID -> OFF
                Testy.CekejNaInterval(param, out power, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table(param, power.ToString(), 3);
                Testy.frm.Uloz_do_table("U_J56_OFF_MAX", power.ToString(), 3);

                param = "U_J56_ON_MIN";
                Testy.frm.Blikej_gridem(param);
                // 0x2800 is the only change from the J56 OFF reading; routing stays as it was.
                PELMELIO.Pelmelio.Protokol5Toshiba(Testy.usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.SAP_TAMPER_A, 0x2800);
                Testy.CekejNaInterval(param, out power, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table(param, power.ToString(), 3);
                Testy.frm.Uloz_do_table("U_J56_ON_MAX", power.ToString(), 3);



                param = "U_J51_ON_MIN";
                Testy.frm.Blikej_gridem(param);

                // Restores the routing of the first J51 reading and clears every DMUX argument,
                // undoing the Power/J56 setup before the J51 and J52 ON readings.
                Testy.MUXNastav(MUX0.SP32, MUX1.AwOS, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.MERVST, MUX7.DMUX);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.CekejNaInterval(param, out power, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table(param, power.ToString(), 3);
                Testy.frm.Uloz_do_table("U_J51_ON_MAX", power.ToString(), 3);


                param = "U_J52_ON_MIN";
                Testy.frm.Blikej_gridem(param);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 1);     //DMUX kanal1 SPIN1 -> ON
                Testy.CekejNaInterval(param, out power, 3, 100, 2000, 300);

                Testy.frm.Uloz_do_table(param, power.ToString(), 3);
                Testy.frm.Uloz_do_table("U_J52_ON_MAX", power.ToString(), 3);
            }

            /// <summary>
            /// Measures current with napajeni 3.6 passed to ZNastav and binary output 0x0002, using
            /// CekejNaIntervalPrumerMin with a 4000 argument instead of the 2000 used by the
            /// voltage steps, and stores the value under I_J66_MIN and I_J66_MAX. It sends no board
            /// command and does not call NastavKomunikaci.
            /// </summary>
            private static void I_J66()
            {

                string param = "I_J66_MIN";

                double ampere = 0;
                double napajeni = 3.6;

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0); // v AWOS konektor jsou A0,A1,A2.1(JP020),A5(JP020), A6(DIP14) nezapojeny
                Testy.MUXNastav(MUX0.SP32, MUX1.AwOS, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.MERVST, MUX7.Odpojit);
                Testy.MNastav(MERVST.Puv2, 0);
                Testy.ZNastav(napajeni, 2.8);

                // The meter stays on Puv2 while BINNastav applies 0x0002 and moves to Ptest only
                // afterwards, followed by a one-second wait before the reading loop starts.
                Testy.MNastav(MERVST.Puv2, 0);
                Testy.BINNastav(0x0002);
                Testy.MNastav(MERVST.Ptest, 0);
                Testy.wait.ms(1000);

                Testy.CekejNaIntervalPrumerMin(param, out ampere, 3, 100, 4000, 300);
                Testy.frm.Uloz_do_table(param, ampere.ToString(), 3);
                Testy.frm.Uloz_do_table("I_J66_MAX", ampere.ToString(), 3);
            }

            /// <summary>
            /// Reads J67, J69 and J70 through the sixth DMUX argument, whose values 3, 5 and 7
            /// select them in turn, first after SAP_TAMPER_A with 0x0000 and then after 0x4000;
            /// each reading goes to its _MIN and _MAX rows. Binary output 0x0402 and ZNastav(3.3,
            /// 2.8) are set once at the start and hold for all six readings.
            /// </summary>
            private static void U_J67_70_OFF_ON()
            {

                string param = "U_J67_OFF_MIN";

                double power = 0;


                NastavKomunikaci(true);

                Testy.BINNastav(0x0402);
                Testy.MUXNastav(MUX0.SP32, MUX1.AwOS, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.DMUX, MUX6.MERVST, MUX7.Odpojit);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
                Testy.ZNastav(3.3, 2.8);


                PELMELIO.Pelmelio.Protokol5Toshiba(Testy.usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.SAP_TAMPER_A, 0x0000);
                Testy.CekejNaInterval(param, out power, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table(param, power.ToString(), 3);
                Testy.frm.Uloz_do_table("U_J67_OFF_MAX", power.ToString(), 3);


                param = "U_J69_OFF_MIN";
                Testy.frm.Blikej_gridem(param);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0);
                Testy.CekejNaInterval(param, out power, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table(param, power.ToString(), 3);
                Testy.frm.Uloz_do_table("U_J69_OFF_MAX", power.ToString(), 3);


                param = "U_J70_OFF_MIN";
                Testy.frm.Blikej_gridem(param);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 7, 0, 0);
                Testy.CekejNaInterval(param, out power, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table(param, power.ToString(), 3);
                Testy.frm.Uloz_do_table("U_J70_OFF_MAX", power.ToString(), 3);


                param = "U_J67_ON_MIN";

                Testy.frm.Blikej_gridem(param);
                // The J70 step left the sixth DMUX argument at 7, so the J67 routing is set again
                // before the ON readings.
                Testy.MUXNastav(MUX0.SP32, MUX1.AwOS, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.DMUX, MUX6.MERVST, MUX7.Odpojit);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
                // 0x4000 is the only command between the OFF and ON groups; the J69 and J70 ON
                // readings reuse the state it sets.
                PELMELIO.Pelmelio.Protokol5Toshiba(Testy.usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.SAP_TAMPER_A, 0x4000);   //Cleareni DTE Flagu
                Testy.CekejNaInterval(param, out power, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table(param, power.ToString(), 3);
                Testy.frm.Uloz_do_table("U_J67_ON_MAX", power.ToString(), 3);

                param = "U_J69_ON_MIN";
                Testy.frm.Blikej_gridem(param);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0);
                Testy.CekejNaInterval(param, out power, 3, 100, 2000, 300);
                Testy.frm.Uloz_do_table(param, power.ToString(), 3);
                Testy.frm.Uloz_do_table("U_J69_ON_MAX", power.ToString(), 3);

                param = "U_J70_ON_MIN";
                Testy.frm.Blikej_gridem(param);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 7, 0, 0);
                Testy.CekejNaInterval(param, out power, 3, 100, 2000, 300);
                //AWOS neumi asi udelat odpor, dala zase SW reset
                PELMELIO.Pelmelio.Protokol5Toshiba(Testy.usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.SAP_TAMPER_A, 0x0000);
                // The 0x0000 command above is sent after CekejNaInterval has filled power, so the
                // stored J70 ON value is the one read before it.
                Testy.frm.Uloz_do_table(param, power.ToString(), 3);
                Testy.frm.Uloz_do_table("U_J70_ON_MAX", power.ToString(), 3);
            }

            /// <summary>
            /// Reads one status byte with Protokol5Toshiba1(usbC0, 0x01) per routing setup and
            /// turns two of its bits into 0/1 results: mask 0x10 gives J68 and
            /// OPERACE_TEST_PRISTROJE gives J71. The first byte, for the _0 rows, is read with MUX4
            /// on NAPETI_SOLENOID and MUX5 on PREV_CUR_COMM; the second, for the _1 rows, with
            /// NAPETI_BATERIE and PREV_CUR_COMM2.
            /// </summary>
            private static void J68_71_0_1()
            {


                string param = "J68_0";

                NastavKomunikaci(true);

                Testy.BINNastav(0x0402);
                Testy.MUXNastav(MUX0.SP32, MUX1.AwOS, MUX2.Odpojit, MUX3.Odpojit, MUX4.NAPETI_SOLENOID, MUX5.PREV_CUR_COMM, MUX6.MERVST, MUX7.Odpojit);
                Testy.DMUXNastav(0, 0, 0, 0, 7, 4, 0, 0);
                Testy.ZNastav(3.3, 3.3);
                int iQ;

                byte iLevel_U = (byte)PELMELIO.Pelmelio.Protokol5Toshiba1(Testy.usbC0, 0x01);
                // Example: a byte of 0x13 has bit 0x10 set, so iQ is 1; 0x03 gives 0.
                if ((iLevel_U & 0x10).Equals(0)) iQ = 0;
                else iQ = 1;
                Testy.frm.Uloz_do_table(param, iQ.ToString());


                param = "J71_0";
                Testy.frm.Blikej_gridem(param);
                // J71 reuses the byte read for J68 without a second read; Convert.ToInt32 of the
                // bool turns any non-zero masked bits into 1.
                iQ = System.Convert.ToInt32(!(iLevel_U & OPERACE_TEST_PRISTROJE).Equals(0));
                Testy.frm.Uloz_do_table("J71_0", iQ.ToString());


                param = "J68_1";
                Testy.frm.Blikej_gridem(param);
                // Only MUX4 and MUX5 change for the _1 readings; DMUX and supply keep the values
                // set at the start of the method.
                Testy.MUXNastav(MUX0.SP32, MUX1.AwOS, MUX2.Odpojit, MUX3.Odpojit, MUX4.NAPETI_BATERIE, MUX5.PREV_CUR_COMM2, MUX6.MERVST, MUX7.Odpojit);

                iLevel_U = (byte)PELMELIO.Pelmelio.Protokol5Toshiba1(Testy.usbC0, 0x01);
                if ((iLevel_U & 0x10).Equals(0)) iQ = 0;
                else iQ = 1;
                Testy.frm.Uloz_do_table(param, iQ.ToString());

                param = "J71_1";
                Testy.frm.Blikej_gridem(param);
                iQ = System.Convert.ToInt32(!(iLevel_U & OPERACE_TEST_PRISTROJE).Equals(0));
                Testy.frm.Uloz_do_table(param, iQ.ToString());
            }

            /// <summary>
            /// Tries up to three times to get 0x01 as the first byte of the GET_BAT_MODEM_STATUS
            /// reply, redoing communication setup and routing on each attempt, and stores OK on the
            /// first success or ERR after three failures.
            /// </summary>
            private static void BAT_MODEM_STATUS()
            {

                string param = "BAT_MODEM_STATUS";
                string result = "ERR";

                for (int i = 0; i < 3; i++)
                {
                    NastavKomunikaci(true);
                    Testy.MUXNastav(MUX0.SP32, MUX1.AwOS, MUX2.Odpojit, MUX3.BAT_MODEM, MUX4.Odpojit, MUX5.Odpojit, MUX6.MERVST, MUX7.PREV_CUR_COMM);
                    Testy.DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0);

                    // The first byte is indexed directly, so an empty reply array throws
                    // IndexOutOfRangeException out of the method instead of producing ERR.
                    byte[] iLevel = PELMELIO.Pelmelio.Protokol5Toshiba(Testy.usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.GET_BAT_MODEM_STATUS);

                    if (iLevel[0].Equals(0x01))
                    {
                        result = "OK";
                        break;
                    }
                    else
                    {
                        // A failed attempt powers off with Vyp_nap and waits one second, so the
                        // next attempt starts again from NastavKomunikaci(true).
                        Vyp_nap();
                        Testy.wait.ms(1000);
                        continue;
                    }
                }

                Testy.frm.Uloz_do_table(param, result);
            }



            /// <summary>
            /// Same three-attempt pattern as BAT_MODEM_STATUS with GET_KOMB_PREV_STATUS, but no MUX
            /// or DMUX call is made, so the routing is whatever NastavKomunikaci(true) leaves.
            /// </summary>
            private static void KOMB_PREV_STATUS()
            {
                string param = "KOMB_PREV_STATUS";
                string result = "ERR";

                for (int i = 0; i < 3; i++)
                {
                    NastavKomunikaci(true);


                    byte[] iLevel = PELMELIO.Pelmelio.Protokol5Toshiba(Testy.usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.GET_KOMB_PREV_STATUS);
                    if (iLevel[0].Equals(0x01))
                    {
                        result = "OK";
                        break;
                    }
                    else
                    {
                        Vyp_nap();
                        Testy.wait.ms(1000);
                        continue;
                    }
                }

                Testy.frm.Uloz_do_table(param, result);
            }

            /// <summary>
            /// Passes when StruktKlav returns a non-null structure whose SW_ver text is non-empty,
            /// with up to three attempts separated by Vyp_nap and a one-second wait.
            /// </summary>
            private static void KLAV_STATUS()
            {
                string param = "KLAV_STATUS";
                string result = "ERR";

                for (int i = 0; i < 3; i++)
                {
                    NastavKomunikaci(true);

                    EEPROM.KAPAC_KLAVESNICE_AWOS iTest = StruktKlav(Testy.usbC0);

                    // The first StruktKlav result is overwritten; only this second read decides
                    // the attempt.
                    iTest = StruktKlav(Testy.usbC0);

                    if (iTest != null && !String.IsNullOrEmpty(iTest.SW_ver.ToString()))
                    {
                        result = "OK";
                        break;
                    }
                    else
                    {
                        Vyp_nap();
                        Testy.wait.ms(1000);
                        continue;
                    }
                }


                Testy.frm.Uloz_do_table(param, result);
            }


            /// <summary>
            /// iQ counts mismatches within one attempt: bit 0x04 of the byte from
            /// Protokol5Toshiba1(usbC0, 0x02) must be clear with binary output 0x0C00 and set with
            /// 0x0C80. Example: reads of 0x00 then 0x04 leave iQ at 0 and the result is OK; 0x00
            /// twice gives iQ 1 and a retry.
            /// </summary>
            private static void OPTO_VIKO()
            {
                string param = "OPTO_VIKO";
                int iQ = 0;
                for (int i = 0; i < 3; i++)
                {
                    // Reset on every attempt, so the stored OK/ERR reflects only the last attempt.
                    iQ = 0;
                    NastavKomunikaci(true);

                    Testy.MUXNastav(MUX0.SP32, MUX1.AwOS, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.MERVST, MUX7.Odpojit);
                    Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                    Testy.ZNastav(3.6, 0);

                    Testy.BINNastav(0x0C00);
                    // Each output change is followed by 400 ms before the byte is read.
                    Testy.wait.ms(400);
                    byte iLevel_COMM1 = (byte)PELMELIO.Pelmelio.Protokol5Toshiba1(Testy.usbC0, 0x02);
                    if (!(iLevel_COMM1 & 0x04).Equals(0))
                        iQ++;

                    Testy.BINNastav(0x0C80);
                    Testy.wait.ms(400);
                    iLevel_COMM1 = (byte)PELMELIO.Pelmelio.Protokol5Toshiba1(Testy.usbC0, 0x02);
                    if ((iLevel_COMM1 & 0x04).Equals(0)) iQ++;
                    if (iQ.Equals(0))
                    {
                        break;
                    }
                    else
                    {
                        Vyp_nap();
                        // Between attempts this step waits 100 ms after Vyp_nap, not the one
                        // second used by the other retry loops.
                        Testy.wait.ms(100);
                        continue;
                    }
                }
                Testy.frm.Uloz_do_table(param, iQ.Equals(0) ? "OK" : "ERR");
            }

            /// <summary>
            /// Reads the first byte of GET_DInSt, drives the binary outputs through a fixed
            /// sequence with 400 ms between changes, reads GET_DInSt again and compares the byte
            /// difference with the value from Hodnota(param). The last attempt's difference is
            /// stored as the result whether or not it matched.
            /// </summary>
            private static void OPT_SNIMAC()
            {
                string param = "OPT_SNIMAC";
                long delay = 400;
                byte iQ = 0;    // 0000 0000 netestovano 

                for (int i = 0; i < 3; i++)
                {
                    NastavKomunikaci(true);


                    byte iLevel = PELMELIO.Pelmelio.Protokol5Toshiba(Testy.usbC0, VYROBNI_PRIKAZ.GET_DInSt)[0];

                    // 0x0400 stays set in every output word; the sequence sets BIT6, BIT5 and BIT4
                    // in turn and then clears BIT6 and BIT5, so the final word is 0x0400 with only
                    // BIT4 added.
                    UInt16 iGrupa = 0x0400;

                    Testy.BINNastav(iGrupa);
                    Testy.wait.ms(delay);  //delay je potreba
                    // The assignment inside each call updates iGrupa, so every step modifies the
                    // word left by the previous one.
                    Testy.BINNastav(iGrupa = (UInt16)(iGrupa | Testy.BYT.BIT6));
                    Testy.wait.ms(delay);
                    Testy.BINNastav(iGrupa = (UInt16)(iGrupa | Testy.BYT.BIT5));
                    Testy.wait.ms(delay);
                    Testy.BINNastav(iGrupa = (UInt16)(iGrupa | Testy.BYT.BIT4));
                    Testy.wait.ms(delay);
                    Testy.BINNastav(iGrupa = (UInt16)(iGrupa & (UInt16)~Testy.BYT.BIT6));
                    Testy.wait.ms(delay);
                    Testy.BINNastav(iGrupa = (UInt16)(iGrupa & (UInt16)~Testy.BYT.BIT5));
                    Testy.wait.ms(delay);
                    byte iLevel_test = PELMELIO.Pelmelio.Protokol5Toshiba(Testy.usbC0, VYROBNI_PRIKAZ.GET_DInSt)[0];

                    // The subtraction is done in int and cast to byte, so it wraps modulo 256: a
                    // baseline of 250 and a final 4 give 10.
                    iQ = (byte)(iLevel_test - iLevel);

                    // The Hodnota value must convert to a byte; a value above 255 makes
                    // Convert.ToByte throw OverflowException.
                    if (iQ.Equals(System.Convert.ToByte(Hodnota(param))))
                    {
                        break;
                    }
                    else
                    {
                        Vyp_nap();
                        Testy.wait.ms(1000);
                        continue;
                    }
                }

                Testy.frm.Uloz_do_table(param, iQ.ToString());
            }




            /// <summary>
            /// Sends SAP_TAMPER_B with MUX7 on DMUX and the last two DMUX arguments at 7, waits 100
            /// ms and reads the meter with MCti; a reading of at least 1 passes. A failing attempt
            /// puts the reading into the result text, e.g. 0.4567 becomes "ERR(0.457V)", and after
            /// three failures that last text is stored.
            /// </summary>
            private static void PIEZO()
            {
                string param = "PIEZO";
                double U_bat = 0;

                string result = "OK";

                for (int i = 0; i < 3; i++)
                {
                    // Reset each attempt so a pass after an earlier failure stores OK.
                    result = "OK";

                    NastavKomunikaci(true);

                    Testy.MUXNastav(MUX0.SP32, MUX1.AwOS, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.MERVST, MUX7.DMUX);

                    Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 7, 7);

                    PELMELIO.Pelmelio.Protokol5Toshiba(Testy.usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.SAP_TAMPER_B);

                    Testy.wait.ms(100);

                    Testy.MCti(out U_bat);


                    if (U_bat >= 1)
                        break;
                    else
                    {
                        result = "ERR(" + U_bat.ToString("0.###") + "V)";
                        Vyp_nap();
                        Testy.wait.ms(1000);
                        continue;
                    }
                }

                Testy.frm.Uloz_do_table(param, result);
            }
        }



        /// <summary>
        /// Tests a capacitive keypad board; the three constants bound the polling loops below.
        /// </summary>
        public static class picoElcor_klav_kapacitni
        {
            /// <summary>
            /// Used by CekejDeska: 30 polls with a 300 ms wait each, so at least nine seconds pass
            /// before it gives up.
            /// </summary>
            public const int maxPokusuCekej = 30;   //Pocet pokusu na cekani na DPS
            /// <summary>
            /// Number of ping attempts in NastavKomunikaci and of meter polls in D_INFRA.
            /// </summary>
            public const int repeatCom = 15;        //Pocet pokusu na dotazech
            /// <summary>
            /// Polls per key in TestKlaves, each taking at least 100 ms.
            /// </summary>
            public const int maxPokusu = 20;

            /// <summary>
            /// Builds the row list, opens tester PPZ220 and usbC0 port PPZ148C0 at 38400, waits for
            /// the board, then runs the step for each row; Tester_Close runs in finally on every
            /// exit, including the early return and exceptions.
            /// </summary>
            public static void Parametry()
            {
                DataTable dataSource = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible only rows with TESTUJ = 1 are selected;
                    // when hidden, the empty filter selects every row.
                    DataRow[] dataRows = dataSource.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (dataRows == null || dataRows.Length.Equals(0)) return;

                    Testy.Tester_Open("PPZ220", 10);
                    Testy.usbC0.Open_Desc("PPZ148C0", 38400);

                    // Without a detected board the method prints a message and throws, so no row
                    // is tested.
                    if (!CekejDeska())
                    {
                        MonitorPrint("\r\nDvířka nepřiklopena");
                        throw new Exception("Dvířka nepřiklopena");
                    }

                    foreach (DataRow row in dataRows)
                    {
                        string parametr = row["PARAMETR"].ToString();

                        // Rows with an empty name or a non-empty Namereno value are skipped.
                        // Several steps store more than one row, so a later row is skipped only if
                        // Namereno then returns what that step stored.
                        if (String.IsNullOrEmpty(parametr) || !String.IsNullOrEmpty(Namereno(parametr)))
                            continue;

                        frm.Blikej_gridem(parametr);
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
                            case "IKL_MIN":
                            case "IKL_MAX":
                            case "IKL_MODE_MIN":
                            case "IKL_MODE_MAX":
                                IKL_MODE_IKL();
                                break;
                            case "D_INFRA": D_INFRA(); break;
                            case "TL1":
                            // TL1 to TL6 and VER_SW all run TestKlaves, which stores all six key
                            // rows and VER_SW in one pass.
                            case "VER_SW": TestKlaves(); break;
                            case "TL2": TestKlaves(); break;
                            case "TL3": TestKlaves(); break;
                            case "TL4": TestKlaves(); break;
                            case "TL5": TestKlaves(); break;
                            case "TL6": TestKlaves(); break;
                        }
                    }
                }
                finally
                {
                    Testy.Tester_Close();
                }
            }

            private static void Zahrej()
            {
                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.Info5);
            }

            /// <summary>
            /// Returns true when the voltage read on the DETEKCE_DESKY route is above 4.9;
            /// otherwise it shows a prompt, polls up to maxPokusuCekej times and returns false if
            /// the voltage never rises. A reading of exactly 4.9 counts as no board.
            /// </summary>
            private static bool CekejDeska()
            {
                double napet = 0;
                bool vys = true;
                Testy.MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.DETEKCE_DESKY, MUX5.Odpojit, MUX6.Odpojit, MUX7.MERVST);
                Testy.DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0);

                Testy.MNastav(MERVST.Puv2, 0);
                Testy.MCti(out napet);
                vys = napet > 4.9;

                if (!vys)
                {
                    Zahrej();

                    frm.textBoxResult.Text = "Založte DPS, připojte plochý vodič a přiklopte dvířka";
                    frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.Info5);
                    MonitorPrint("\r\nČekám na založení DPS, připojení plochého vodiče a přiklopení dvířek");

                    Testy.MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.DETEKCE_DESKY, MUX5.Odpojit, MUX6.Odpojit, MUX7.MERVST);
                    Testy.DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0);

                    Testy.MNastav(MERVST.Puv2, 0);
                    frm.pictureBoxVysledek.Visible = true;
                    // Each poll calls DotazStopTest, swaps the prompt image, waits 300 ms and
                    // reads again; the countdown is printed, and Application.DoEvents lets the
                    // form process events between polls.
                    for (int x = maxPokusuCekej; x > 0; x--)
                    {
                        frm.DotazStopTest();
                        frm.CyklujImage("BezDesky.jpg", "SDeskou.jpg");
                        Testy.wait.ms(300);
                        Testy.MCti(out napet);
                        vys = napet > 4.9;
                        if (vys)
                        {
                            GenDB.DB.Zahraj(GenDB.DB.TypHlasky.Ok);
                            break;
                        }
                        MonitorPrint(x.ToString("0") + " ");
                        Application.DoEvents();
                    }
                    // The prompt picture and text are cleared whether or not the board appeared.
                    frm.pictureBoxVysledek.Visible = false;
                    frm.pictureBoxVysledek.Image = null;
                    frm.textBoxResult.Text = string.Empty;
                }

                return vys;
            }

            /// <summary>
            /// Sets binary output 0, routes BAT and SP32, sets ZNastav(3.6, 3.6), then sends an
            /// empty-password Dotaz packet until one call returns without throwing, for at most
            /// repeatCom attempts.
            /// </summary>
            private static void NastavKomunikaci()
            {
                int jj = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(MUX0.BAT, MUX1.SP32, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.Odpojit, MUX7.MERVST);
                Testy.DMUXNastav(2, 2, 0, 0, 0, 0, 0, 0);

                Testy.MNastav(MERVST.Puv2, 0);
                Testy.ZNastav(3.6, 3.6);

                for (; jj < repeatCom; jj++)
                {
                    try
                    {
                        byte[] f = PELMELIO.Pelmelio.ProtPelmelio(Testy.usbC0, PacketGroup.Dotaz, PELMELIO.HESLO_ELG.Prazdne, null, 1000, 1);
                    }
                    catch (Exception error)
                    {
                        // Only the attempt with index 14 throws, which is the last one while
                        // repeatCom is 15; the exception message carries the last error.
                        if (jj == 14)
                            throw new Exception("CPU na usbC0 nekomunikuje" + " (" + error.Message + ")");
                        continue;
                    }
                    break;
                }
            }

            /// <summary>
            /// Measures IKL_MODE current with the meter on Proud, then sends RUN_AK and measures
            /// IKL with CtiMinPocetOkIntervalPrumer; IKL_MODE is read before RUN_AK and IKL after
            /// it, and each value goes to its _MIN and _MAX rows.
            /// </summary>
            private static void IKL_MODE_IKL()
            {
                string param = "IKL_MODE_MIN";
                double proud = 0;
                NastavKomunikaci();

                Testy.MNastav(MERVST.Proud, 0);
                Testy.CekejNaInterval(param, out proud, 3, 100, 5000, 500);
                Testy.frm.Uloz_do_table(param, proud.ToString(), 3);
                Testy.frm.Uloz_do_table("IKL_MODE_MAX", proud.ToString(), 3);

                param = "IKL_MIN";
                Testy.frm.Blikej_gridem(param);
                PELMELIO.Pelmelio.Protokol5Toshiba(Testy.usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.RUN_AK);

                Testy.CtiMinPocetOkIntervalPrumer(param, out proud, 3, 100, 5000, 5);

                Testy.frm.Uloz_do_table(param, proud.ToString(), 3);
                Testy.frm.Uloz_do_table("IKL_MAX", proud.ToString(), 3);
            }
            /// <summary>
            /// Passes only when the first meter reading is above 0 and below 0.01 and, after output
            /// 0x0010 is set and cleared, a reading strictly between 4 and 5 appears within
            /// repeatCom polls 200 ms apart.
            /// </summary>
            private static void D_INFRA()
            {
                string param = "D_INFRA";
                double cas = 0;
                bool vys = true;

                Testy.BINNastav(0);
                Testy.ZNastav(3.6, 3.6);
                Testy.MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.DMUX, MUX6.Odpojit, MUX7.MERVST);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.Puv2, 0);

                Testy.MCti(out cas);
                vys = cas> 0 && cas < 0.01;

                // The bit is set and cleared at once, with no wait between the two calls.
                Testy.BINNastav(0x0010);
                Testy.BINNastav(0);

                int jj = 0;
                for (; jj<repeatCom; jj++)
                {
                    Testy.MCti(out cas);
                    if (cas > 4 && cas < 5)
                        break;
                    Testy.wait.ms(200);
                    MonitorPrint(jj.ToString("0") + " ");
                }
                // Example: a first reading of 0.005 and a reading of 4.3 on the third poll leave
                // jj at 2, below 15, so OK; if no poll hits the window jj reaches 15 and the
                // result is ERR.
                vys = vys && jj < repeatCom;

                Testy.frm.Uloz_do_table(param, vys ? "OK" : "ERR");
            }

            /// <summary>
            /// For each of TL1 to TL6 the operator is asked to hold only that key, and StruktKlav
            /// is polled until buttons equals the key's single bit on two reads 300 ms apart. Each
            /// key's OK/ERR is stored, and VER_SW is taken from the structure read during TL1.
            /// </summary>
            private static void TestKlaves()
            {
                string[] keys = new string[6] { "TL1", "TL2", "TL3", "TL4", "TL5", "TL6" };
                string param = keys[0];

                EEPROM.KAPAC_KLAVESNICE_AWOS klav = null;
                string result = string.Empty;
                NastavKomunikaci();
                // Supply changes to ZNastav(3.0, 3.6) after NastavKomunikaci has set 3.6, 3.6.
                Testy.ZNastav(3.0, 3.6);

                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.Info5);

                for (int ii = 0; ii<keys.Length; ii++)
                {
                    frm.Blikej_gridem(keys[ii]);
                    frm.textBoxResult.Text = "Podrž jen klávesu: " + keys[ii];
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.Info5);
                    MonitorPrint("\r\nČekám na klávesu " + keys[ii] + ", MaxPokusu = " + "(" + maxPokusu.ToString() + ")");
                    // TL1 maps to bit 0x01 and TL6 to 0x20; any other key held at the same time
                    // makes buttons differ and the poll fail.
                    byte butt = (byte)(1 << ii);
                    for (int jj = 0; jj < maxPokusu; jj++)
                    {
                        frm.DotazStopTest();
                        frm.CyklujImage("KL1_6.jpg", "KL" + (ii + 1).ToString() + ".jpg");
                        Testy.wait.ms(100);
                        // Reset on every poll so result is OK only when the loop ended through
                        // break.
                        result = "ERR";
                        klav = Testy.StruktKlav(Testy.usbC0);
                        if (klav != null && klav.buttons.Equals(butt))
                        {
                            Testy.wait.ms(300);
                            klav = Testy.StruktKlav(Testy.usbC0);
                            if (klav != null && klav.buttons.Equals(butt))
                            {
                                result = "OK";
                                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.Ok);
                                break;
                            }
                        }
                        MonitorPrint((jj+1).ToString("0") + " ");
                    }
                    if (result.Equals("ERR")) GenDB.DB.Zahraj(GenDB.DB.TypHlasky.Err);
                    // klav holds the last read, so this throws only when that read returned null;
                    // the check comes before the key's result is stored.
                    if (klav == null)
                        throw new Exception("Klávesnici se nepodařilo probudit"+"(2sec přidrž TL1(ENTER))");
                    Testy.frm.Uloz_do_table(keys[ii], result);
                    // VER_SW comes from klav after TL1, which is non-null here because of the
                    // check above.
                    if (ii.Equals(0))
                        Testy.frm.Uloz_do_table("VER_SW", klav.SW_ver.ToString());
                }
            }
        }

        public static partial class picoElcor_kombinovany_prevodnik
        {

            const int AdrModul = 0xE4;
            /// <summary>
            /// Passed to the MSP flashing tool as the third Run argument.
            /// </summary>
            const int MspListIndex = 0x128;
            /// <summary>
            /// Same row selection and dispatch as the keypad Parametry, but the tester name depends
            /// on GenDB.DB.IsXML() (PPZ233 or PPZ225) and no board-presence wait runs before the
            /// rows.
            /// </summary>
            public static void Parametry()
            {
                DataTable dataSource = (DataTable)frm.grid.DataSource;
                try
                {
                    DataRow[] dataRows = dataSource.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (dataRows == null || dataRows.Length.Equals(0)) return;

                    Testy.Tester_Open((GenDB.DB.IsXML()) ? "PPZ233" : "PPZ225", 10);
                    Testy.usbC0.Open_Desc("PPZ148C0", 38400); //19200 38400


                    foreach (DataRow row in dataRows)
                    {
                        string parametr = row["PARAMETR"].ToString();

                        if (String.IsNullOrEmpty(parametr) || !String.IsNullOrEmpty(Namereno(parametr)))
                            continue;

                        frm.Blikej_gridem(parametr);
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
                            case "LOAD_MSP":
                                LOAD_MSP();
                                break;
                            case "INIC_MSP":
                                INIC_MSP();
                                break;
                            case "VER_SW_MSP":
                                VER_SW_MSP();
                                break;
                            case "VYR_C_CIDLO":
                                VYR_C_CIDLO();
                                break;
                            case "P_MIN":
                            case "P_MAX":
                            case "T_MIN":
                            case "T_MAX":
                            case "STATUS":
                                MER_P_T();
                                break;
                            case "Imer_MIN":
                            case "Imer_MAX":
                            case "IKL_MIN":
                            case "IKL_MAX":
                                Imer_IKL();
                                break;
                        } 
                    }
                }
                finally
                {
                    Testy.Tester_Close();
                }
            }



            /// <summary>
            /// Only sets routing (BAT, SP32), the meter to Proud and ZNastav(2.7, 3.3); unlike the
            /// keypad variant it sends nothing to the board.
            /// </summary>
            private static void NastavKomunikaci()
            {
                Testy.MUXNastav(MUX0.BAT, MUX1.SP32, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.Odpojit, MUX7.Odpojit);
                Testy.DMUXNastav(1, 1, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.Proud, 0);
                Testy.ZNastav(2.7, 3.3);
            }

            /// <summary>
            /// Flashes the hex file named by the PATH cell of the current grid row and stores OK
            /// once Run has returned.
            /// </summary>
            private static void LOAD_MSP()
            {
                string param = "LOAD_MSP";
                // The path is a plain concatenation of the startup folder and the cell text, so
                // the cell must supply any leading separator; a null cell value throws on
                // ToString.
                string hexPath = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();

                // The report is printed to the monitor; a failed flash throws out of Run, so LOAD_MSP
                // is stored as OK only after a good one.
                USBFLASHPRO430.USBFlashPro430.Run(new object[] { "ProgMSP_SBW", hexPath, MspListIndex });
                Testy.MonitorPrint(USBFLASHPRO430.USBFlashPro430.report);

                frm.Uloz_do_table(param, "OK");
            }
        }

    }
}
