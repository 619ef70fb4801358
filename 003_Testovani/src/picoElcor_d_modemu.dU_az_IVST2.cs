/*
 * Runs a series of board measurements and modem checks through static helper calls. Each test
 * first routes the fixture with BINNastav, ZNastav, MUXNastav, DMUXNastav and MNastav, then waits
 * for the setting to settle. It reads one or more values with MCti or CekejNaIntervalPrumerMin and
 * writes the result into the form's table under named parameters. dU trims the supply in steps
 * until a read-back matches the target, then polls a derived value against table limits, while
 * MODEM_RXTX switches the modem's rate and checks an AT reply. dU sets the static Syshalt flag
 * after writing SYSHALT and U_MP19 clears it, so the order in which these methods run decides its
 * value.
 */
using System;
using Tester;

namespace Testovani
{
    partial class Testy
    {
        //#####################################################################################################
        //picoElcor_d_modem, napeti, test komunikace
        //#####################################################################################################
        public static partial class picoElcor_d_modemu
        {
            /// <summary>
            /// Retry count passed to ModemAnswer in both MODEM_RXTX checks.
            /// </summary>
            static byte repeatWakeup = 5;
            static byte repeatRead = 12;

            #region // AT pøíkazy

            /// <summary>
            /// Command strings for the modem. ATE0 is the probe that MODEM_RXTX sends, and OK is
            /// the text it passes as the expected reply.
            /// </summary>
            static String ATE0 = "ATE0";
            static String ATBAUD = "AT+IPR=";
            static String ATW = "AT&W";
            static String OK = "OK";
            static String IMEI = "AT+CGSN";
            static String FW = "AT+CGMR";
            static String FWVER = "S/W v";

            /* Karta tester SIM, musí být pøítomna, poté pøíkaz "AT#SYSHALT" zastaví modem,
             * po pouští se pomocí "AT+CFUN=1,1". Od 7.6.2017 je pro miniLED a elcore využit
             * radiový modul s LGA kontakty - není pøítomna SIM karta a modemem nelze zastavit
             * modem. Po startu tak nebude bìžet jako elcore. Do testàka je zapojen generátor do
             * kontaktu SIMDATA - v1.0.1.205 126 je test SIM kontaktù     */
            static String SYSHALT = "AT#SYSHALT";   

            /// <summary>
            /// Set to true right after dU writes SYSHALT, and back to false at the start of U_MP19.
            /// It is static, so it keeps its value between test calls.
            /// </summary>
            static bool Syshalt = false;
            #endregion

            //#####################################################################################################
            //dU
            //#####################################################################################################
            private static void dU()
            {
                // Measures at 2.5 V and then at 3.7 V. The supply starts from a calibrated setting
                // and is trimmed until MCti reads back the target. A value derived from two
                // readings is then polled up to S times until it falls inside the table limits.
                // The name variable dUmin is reused for the 3.7 V MIN row.
                string dUmin = "dU_2.5_MIN";
                double U1 = 0.0, U2 = 0.0; 
                double dU = 0.0, dU2 = 0.0;
                double dUzac = 0.0;
                // Upper bound on polling attempts per voltage. A value that never passes costs
                // about 20 × 900 ms of waits per loop, and the last value is still stored.
                int S = 20;

                //nastav defaultní hodnoty
                BINNastav((ushort)0);
                ZNastav(2.5, 0.0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._1, MUX3._3, MUX4._1, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(0, 0, 1, 7, 0, 0, 2, 0);

                MNastav(MERVST._1, 0);
                BINNastav(4);
                wait.ms(200);

                //###################################
                //2.5 V test
                //kalibrace z parametru tabulky
                MCti(out U1);
                // KalibraceU turns the target and the first reading into a starting setting for
                // the supply.
                dU = KalibraceU(2.5, U1, 1.0);

                //uprav napìtí PSU
                ZNastav(dU, 0.0);
                wait.ms(200);

                //ète se 2x protože po zmìnì napájení je nepøesní
                MCti(out U1);
                // Closed-loop trim: the gap between target and reading is added to the last
                // setting. Example: a setting of 2.60 and a reading of 2.45 give 2.5 − 2.45 + 2.60
                // = 2.65. A second pass follows, because the first reading after a supply change
                // is noted as inaccurate.
                dU = 2.5 - U1 + dU;
                ZNastav(dU, 0.0);
                wait.ms(200);

                //pokus o pøesnìjší kalibraci
                MCti(out U1);
                dU = 2.5 - U1 + dU;
                ZNastav(dU, 0.0);

                BINNastav((ushort)0);
                // SYSHALT is written with the switch word at 0, passing 38400 and a list of three
                // rates to WriteATprikaz.
                WriteATprikaz(usbC0, SYSHALT, 38400, new uint[] { 38400, 115200, 4800 });
                Syshalt = true;

                // The trimmed setting is applied again after the modem command. The following
                // DMUXNastav changes only the fourth selector, from 7 to 3, before a 1 s settle.
                ZNastav(dU, 0.0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._1, MUX3._3, MUX4._1, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(0, 0, 1, 3, 0, 0, 2, 0);
                wait.ms(1000);

                // Limits are read from the table once, before the loop, and compared against the
                // scaled value dU2.
                double dUmin_n = Convert.ToDouble(Hodnota(dUmin));
                double dUmax_n = Convert.ToDouble(Hodnota("dU_2.5_MAX"));

                for (int i = 0; i < S; i++)
                {
                    //pres digitron
                    DMUXNastav(0, 0, 1, 4, 0, 0, 0, 0);
                    wait.ms(200);
                    MCti(out U1);
                    DMUXNastav(0, 0, 1, 5, 0, 0, 0, 0);
                    wait.ms(200);
                    MCti(out U2);
                    // Derived from the readings on selectors 4 and 5. Example: U1 = 0.020 and U2 =
                    // −0.018 give (0.020 + 0.018) / 19 = 0.002, which scales to 2.0 for the limit
                    // check.
                    dUzac = (Math.Abs(U1) + Math.Abs(U2)) / 19;

                    // Every attempt overwrites the measured value in both rows, so the form shows
                    // each polled value.
                    frm.UlozNamereno(dUmin, dUzac.ToString(), 3);
                    frm.UlozNamereno("dU_2.5_MAX", dUzac.ToString(), 3);

                    dU2 = dUzac * 1000;
                    
                    // Both bounds are strict, so a value equal to either limit counts as outside
                    // and polling continues.
                    if ((dU2 > dUmin_n) && (dU2 < dUmax_n)) break;  //namìøená hodnota je ok
                    
                    wait.ms(500);
                }
                // Runs whether the loop broke early or used all attempts, so the last computed
                // value is the one stored.
                frm.Uloz_do_table(dUmin, dUzac.ToString(), 3);
                frm.Uloz_do_table("dU_2.5_MAX", dUzac.ToString(), 3);

                //###################################
                //3.7 V test
                dUmin = "dU_3.7_MIN";
                // Same sequence at 3.7 V, with two differences: there is only one trim pass, and
                // the seventh selector stays at 2 while polling, where the 2.5 V loop sets it to
                // 0.
                ZNastav(3.7, 0.0);
                DMUXNastav(0, 0, 1, 7, 0, 0, 2, 0);
                wait.ms(200);

                //kalibrace z parametru tabulky
                MCti(out U1);
                dU = KalibraceU(3.7, U1, 1.0);

                //uprav napìtí PSU
                ZNastav(dU, 0.0);
                wait.ms(200);

                //èete se 2x protože po zmìnì napájení je nepøesní
                MCti(out U1);
                dU = 3.7 - U1 + dU;
                ZNastav(dU, 0.0);
                wait.ms(1000);

                double dUmin37_n = Convert.ToDouble(Hodnota(dUmin));
                double dUmax37_n = Convert.ToDouble(Hodnota("dU_3.7_MAX"));

                for (int i = 0; i < S; i++)
                {
                    //pres digitron
                    DMUXNastav(0, 0, 1, 4, 0, 0, 2, 0);
                    wait.ms(200);
                    MCti(out U1);
                    DMUXNastav(0, 0, 1, 5, 0, 0, 2, 0);
                    wait.ms(200);
                    MCti(out U2);
                    dUzac = (Math.Abs(U1) + Math.Abs(U2)) / 19;

                    frm.UlozNamereno(dUmin, dUzac.ToString(), 3);
                    frm.UlozNamereno("dU_3.7_MAX", dUzac.ToString(), 3);

                    dU2 = dUzac * 1000;
                    if ((dU2 > dUmin37_n) && (dU2 < dUmax37_n)) break;  //namìøená hodnota je ok

                    wait.ms(500);
                }
                frm.Uloz_do_table(dUmin, dUzac.ToString(), 3);
                frm.Uloz_do_table("dU_3.7_MAX", dUzac.ToString(), 3);
            }

            //#####################################################################################################
            //U_MP19
            //#####################################################################################################
            private static void U_MP19()
            {
                // Clears the switch word and Syshalt, powers at 3.7 V, and waits for
                // CekejNaIntervalPrumerMin to deliver a value. That single value is stored to both
                // the MIN and MAX rows.
                string U_MP19n = "U_MP19_MIN";
                double U_MP19 = 0.0;

                BINNastav((ushort)0);
                Syshalt = false;
                ZNastav(3.7, 0.0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._3, MUX4._1, MUX5._7, MUX6._2, MUX7._0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST._1, 0);
                BINNastav((ushort)2);
                wait.ms(200);

                CekejNaIntervalPrumerMin(U_MP19n, out U_MP19, 3, 100, 5000, 300);

                frm.Uloz_do_table(U_MP19n, U_MP19.ToString(), 3);
                frm.Uloz_do_table("U_MP19_MAX", U_MP19.ToString(), 3);
            }

            //#####################################################################################################
            //R_KONT
            //#####################################################################################################
            private static void R_KONT()
            {
                string R_KONT = "R_KONT";
                double R = 0.0;

                // Calls VlozSIM(false) before routing. This test takes a single reading in MNastav
                // mode _4 after a fixed 200 ms and stores only the R_KONT row.
                VlozSIM(false);

                BINNastav((ushort)0);
                ZNastav(3.7, 0.0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._5, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._0);
                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                MNastav(MERVST._4, 0);
                wait.ms(200);

                MCti(out R);

                frm.Uloz_do_table(R_KONT, R.ToString(), 3);
            }

            //#####################################################################################################
            //SimVCC (napìtí baterie pro modem)
            //#####################################################################################################
            private static void SIM_VCC()
            {
                string SimVCCn = "SIM_VCC_MIN";
                double SimVCC = 0.0;

                // Same shape as U_MP19, but at 3.6 V and with different selector routing.
                VlozSIM(false);

                BINNastav((ushort)0);
                ZNastav(3.6, 0.0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._1, MUX3._3, MUX4._1, MUX5._7, MUX6._2, MUX7._0);
                DMUXNastav(0, 0, 2, 6, 0, 0, 0, 0);

                MNastav(MERVST._1, 0);
                BINNastav((ushort)2);
                wait.ms(200);

                CekejNaIntervalPrumerMin(SimVCCn, out SimVCC, 3, 100, 5000, 300);

                frm.Uloz_do_table(SimVCCn, SimVCC.ToString(), 3);
                frm.Uloz_do_table("SIM_VCC_MAX", SimVCC.ToString(), 3);
            }

            //#####################################################################################################
            //modemRXTX - projde pøi 4800Bd a 38400Bd
            //#####################################################################################################
            private static void MODEM_RXTX()
            {
                string modemRXTXn;
                bool ok;

                //----------------------
                //rychlost 38400 je jako default
                modemRXTXn = "MODEM_RXTX_4800";
                // A failed switch throws, so the remaining checks don't run and the exception goes
                // to the caller. This rate list starts with 38400, while the second switch below
                // starts with 4800, the rate this step sets.
                if (!PrepModemBd(usbC0, 4800, new uint[] { 38400, 4800, 115200 })) throw new Exception("Nepodařilo se přepnout modem na 4800Bd");

                MonitorPrint("\r\n==========\r\ntest komunikace 4800");
                // ModemAnswer's result is stored as the text OK or ERR. A failed reply does not
                // stop the test.
                ok = ModemAnswer(usbC0, usbC0, ATE0, OK, repeatWakeup);

                frm.Uloz_do_table(modemRXTXn, ok ? "OK" : "ERR");

                //==================================

                modemRXTXn = "MODEM_RXTX_38400";
                if (!PrepModemBd(usbC0, 38400, new uint[] { 4800, 38400, 115200 })) throw new Exception("Nepodařilo se přepnout modem na 38400Bd");

                MonitorPrint("\r\n==========\r\ntest komunikace 38400");
                ok = ModemAnswer(usbC0, usbC0, ATE0, OK, repeatWakeup);

                frm.Uloz_do_table(modemRXTXn, ok ? "OK" : "ERR");
            }

            //#####################################################################################################
            //IVST2
            //#####################################################################################################
            private static void IVST2()
            {
                // Measures twice with the same routing except MUX7, which is _0 first and _1 after
                // a 3 s wait; each result goes to its own MIN/MAX pair. CekejNaIntervalPrumerMin
                // is given 15000 here, where the other tests pass 5000.
                string ivst2run = "IVST_3.3_RUN_MIN";
                string ivst2slp = "IVST_3.3_SLEEP_MIN";
                double ivst2 = 0.0;

                BINNastav((ushort)0);
                MUXNastav(MUX0._6, MUX1._5, MUX2._7, MUX3._7, MUX4._1, MUX5._7, MUX6._2, MUX7._0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST._5, 0);

                ZNastav(3.3, 0.0);
                BINNastav((ushort)2);

                CekejNaIntervalPrumerMin(ivst2run, out ivst2, 3, 100, 15000, 300);

                frm.Uloz_do_table(ivst2run, ivst2.ToString(), 3);
                frm.Uloz_do_table("IVST_3.3_RUN_MAX", ivst2.ToString(), 3);

                //poèkat pro pøipojení nabíjeèky (tak je to vypoètené), pro GSM s NMOS se tranzistorem, jinak 100ms
                //v1.0.1.205 126 pøipojení NABV
                MUXNastav(MUX0._6, MUX1._5, MUX2._7, MUX3._7, MUX4._1, MUX5._7, MUX6._2, MUX7._1);
                // Fixed 3 s wait after switching MUX7, as the note above explains, in place of the
                // usual 200 ms settle.
                wait.s(3);

                CekejNaIntervalPrumerMin(ivst2slp, out ivst2, 3, 100, 15000, 300);

                frm.Uloz_do_table(ivst2slp, ivst2.ToString(), 3);
                frm.Uloz_do_table("IVST_3.3_SLEEP_MAX", ivst2.ToString(), 3);
            }
        }
    }
}
