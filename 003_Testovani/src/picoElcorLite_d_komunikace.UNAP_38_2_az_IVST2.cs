/*
 * Runs a series of board measurements and two kinds of communication checks. Each measuring method
 * follows the same steps: set the switch word with BINNastav, the supply values with ZNastav, and
 * the routing with MUXNastav and DMUXNastav, then choose the meter range with MNastav and wait for
 * the reading to settle. Results come from the CekejNa… and CtiPrumer helpers and go to
 * frm.Uloz_do_table, often written under both a _MIN and a _MAX name from one value. Before
 * exchanging data, the communication methods either set both USB ports to 38400 baud or move the
 * modem to a new rate through PrepModemBd.
 */
using System;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class picoElcorLite_d_komunikace
        {
            static byte repeatWakeup = 12;
            /// <summary>
            /// repeatRead is the count passed to ModemAnswer in MODEM_RXTX for each rate it checks.
            /// </summary>
            static byte repeatRead = 5;

            /// <summary>
            /// AT command texts and expected replies shared by the modem tests. MODEM_RXTX sends
            /// ATE0 and passes OK as the reply to look for.
            /// </summary>
            static String ATE0 = "ATE0";
            static String ATBAUD = "AT+IPR=";
            static String ATW = "AT&W";
            static String OK = "OK";
            static String OK_SYSHALT = "NORMAL POWER DOWN";
            static String IMEI = "AT+CGSN";
            static String FW = "AT+CGMR";
            static String REVISION = "Revision:";
            static String SYSHALT = "AT+CPOWD=1";

            /// <summary>
            /// Takes three DC voltage readings while raising the switch word in 0x10 steps (0x902,
            /// 0x912, 0x922), then one DC current reading with the switch word left at 0x922. Each
            /// result is stored under its own test name.
            /// </summary>
            static void UNAP_38_2()
            {
                // ------------------------------
                // 9. UNAP38 3, 4 musi bát do 3V, napětí na J4d1 (odpor 10kOhm) 0,044 - 0,117V; 2,85V - 3,1V 
                string nazev = "UNAP38_3_2";
                double mereno = 0;
                // The switch word is set to 0 before routing and meter range change, and 0x902 is
                // applied only after MNastav has selected DC volts.
                BINNastav(0);
                ZNastav(3, 0);
                MUXNastav(Tester.MUX0.MUX_Odpojen, Tester.MUX1.MUX_Odpojen, Tester.MUX2.MUX_Odpojen, Tester.MUX3.L12, Tester.MUX4.MUX_Odpojen, Tester.MUX5.MUX_Odpojen, Tester.MUX6.L14, Tester.MUX7.MUX_Odpojen);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);
                MNastav(Tester.MERVST.DC_V, 0);
                BINNastav(0x902);
                wait.ms(200);
                CekejNaHodnotu(nazev, out mereno, 3, 100, 5000, 300);
                frm.Uloz_do_table(nazev, mereno.ToString(), 3);

                nazev = "UNAP38_4_2";
                BINNastav(0x902 + 0x10);
                wait.ms(200);
                CekejNaHodnotu(nazev, out mereno, 3, 100, 5000, 300);
                frm.Uloz_do_table(nazev, mereno.ToString(), 3);

                nazev = "UNAP38_01_2";
                // 0x902 + 0x10 + 0x10 is 0x922. For this third reading MUX2 is also joined to L11,
                // with its DMUX channel set to 7.
                BINNastav(0x902 + 0x10 + 0x10);
                MUXNastav(Tester.MUX0.MUX_Odpojen, Tester.MUX1.MUX_Odpojen, Tester.MUX2.L11, Tester.MUX3.L12, Tester.MUX4.MUX_Odpojen, Tester.MUX5.MUX_Odpojen, Tester.MUX6.L14, Tester.MUX7.MUX_Odpojen);
                DMUXNastav(0, 0, 7, 2, 0, 0, 0, 0);
                wait.ms(200);
                CekejNaHodnotu(nazev, out mereno, 3, 100, 5000, 300);
                frm.Uloz_do_table(nazev, mereno.ToString(), 3);

                nazev = "IVST_K2_MIN";
                // Routing goes back to the set-up of the first two readings: MUX2 is off and the
                // DMUX fourth channel is 2. The switch word stays at 0x922 while the meter moves
                // to DC amps.
                MUXNastav(Tester.MUX0.MUX_Odpojen, Tester.MUX1.MUX_Odpojen, Tester.MUX2.MUX_Odpojen, Tester.MUX3.L12, Tester.MUX4.MUX_Odpojen, Tester.MUX5.MUX_Odpojen, Tester.MUX6.L14, Tester.MUX7.MUX_Odpojen);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);
                MNastav(Tester.MERVST.DC_A, 0);
                wait.ms(200);
                // One averaged current value is written under both IVST_K2_MIN and IVST_K2_MAX, so
                // the pair holds the same number.
                CekejNaIntervalPrumerMin(nazev, out mereno, 3, 100, 5000, 300); 
                frm.Uloz_do_table(nazev, mereno.ToString(), 3);
                frm.Uloz_do_table("IVST_K2_MAX", mereno.ToString(), 3);

            }

            /// <summary>
            /// Trims the supply to 2 V and then to 3.7 V. At each level it reads DMUX channels 4
            /// and 5 and scales their sum into a dU value checked against the table limits, making
            /// at most pokusu attempts per level.
            /// </summary>
            static void dU()
            {
                // ------------------------------
                // 10. dU musi bát 13mV až 17mV "Rozdíl dvou měření vstupu BAT" 

                // - nastavení offsetu
                string nazev = "dU_2_MIN"; 
                double mereno = 0;
                double UOFF = 0;
                double BATmin = 0;
                double prumerneU = 0; 
                double BATpom = 0;
                double dU = 0;
                // Maximum number of read attempts per supply level; the loops never exceed it.
                int pokusu = 20;

                BINNastav(0);
                ZNastav(2, 0);
                MUXNastav(Tester.MUX0.MUX_Odpojen, Tester.MUX1.MUX_Odpojen, Tester.MUX2.L11, Tester.MUX3.L12, Tester.MUX4.MUX_Odpojen, Tester.MUX5.MUX_Odpojen, Tester.MUX6.L14, Tester.MUX7.MUX_Odpojen);
                DMUXNastav(0, 0, 1, 7, 0, 0, 0, 0);
                MNastav(Tester.MERVST.DC_V, 0);
                BINNastav(0x804);
                wait.ms(200);
                MCti(out mereno);
                // KalibraceU gives a first corrected setting for the 2 V target from the reading
                // at nominal 2 V. Each of the next two steps adds the remaining error (target
                // minus reading) to the setting. For example, a setting of 2.01 with a reading of
                // 1.98 becomes 2 - 1.98 + 2.01 = 2.03.
                UOFF = KalibraceU(2, mereno, 1);
                ZNastav(UOFF, 0);
                wait.ms(200);
                MCti(out mereno);
                UOFF = 2 - mereno + UOFF;
                ZNastav(UOFF, 0);
                wait.ms(200);

                MCti(out mereno);
                UOFF = 2 - mereno + UOFF;
                ZNastav(UOFF, 0);
                // A longer 1 s settle follows the last correction, before the first dU attempt.
                wait.ms(1000);

                // Limits are looked up by name, nazev and nazev + "_MAX", and converted to double;
                // they are compared with the ×1000 value below.
                double min = Convert.ToDouble(Hodnota(nazev));
                double max = Convert.ToDouble(Hodnota(nazev + "_MAX"));

                for (int i = 0; i < pokusu; i++)
                {
                    // DMUX fourth channel 4 gives BATmin and channel 5 gives BATpom, with a 200 ms
                    // settle after each switch.
                    DMUXNastav(0, 0, 1, 4, 0, 0, 0, 0);
                    wait.ms(200);
                    MCti(out BATmin);
                    DMUXNastav(0, 0, 1, 5, 0, 0, 0, 0);
                    wait.ms(200);
                    MCti(out BATpom);
                    // The absolute readings are summed and divided by 19. For example, 0.14 and
                    // 0.145 give 0.285 / 19 = 0.015, which becomes 15 after the ×1000 below.
                    prumerneU = (Math.Abs(BATmin) + Math.Abs(BATpom)) / 19;
                    // Every attempt is recorded with UlozNamereno under both names before the
                    // limit check.
                    frm.UlozNamereno(nazev, prumerneU.ToString(), 3);
                    frm.UlozNamereno(nazev + "_MAX", prumerneU.ToString(), 3);
                    dU = prumerneU * 1000;
                    // The check is strict at both ends, so a value exactly equal to min or max
                    // counts as a miss and is tried again after 500 ms.
                    if (dU > min && dU < max) break;
                    wait.ms(500);
                }

                // The stored value is the last one computed, whether it passed or all pokusu
                // attempts ran out.
                frm.Uloz_do_table(nazev, prumerneU.ToString(), 3);
                frm.Uloz_do_table(nazev + "_MAX", prumerneU.ToString(), 3);

                nazev = "dU_3.7_MIN";
                ZNastav(3.7, 0);
                // For the 3.7 V half, the seventh DMUX channel is 2 in every routing call, next to
                // the same 7, 4 and 5 selections on the fourth channel.
                DMUXNastav(0, 0, 1, 7, 0, 0, 2, 0);
                wait.ms(200);
                MCti(out mereno);
                // Only one correction step follows KalibraceU here, against two at the 2 V level.
                UOFF = KalibraceU(3.7, mereno, 1);
                ZNastav(UOFF, 0);
                wait.ms(200);
                MCti(out mereno);
                UOFF = 3.7 - mereno + UOFF;
                ZNastav(UOFF, 0);
                wait.ms(1000);

                min = Convert.ToDouble(Hodnota(nazev));
                max = Convert.ToDouble(Hodnota(nazev + "_MAX"));

                for (int i = 0; i < pokusu; i++)
                {
                    DMUXNastav(0, 0, 1, 4, 0, 0, 2, 0);
                    wait.ms(200);
                    MCti(out BATmin);
                    DMUXNastav(0, 0, 1, 5, 0, 0, 2, 0);
                    wait.ms(200);
                    MCti(out BATpom);
                    prumerneU = (Math.Abs(BATmin) + Math.Abs(BATpom)) / 19;
                    frm.UlozNamereno(nazev, prumerneU.ToString(), 3);
                    frm.UlozNamereno(nazev + "_MAX", prumerneU.ToString(), 3);
                    dU = prumerneU * 1000;
                    if (dU > min && dU < max) break;
                    wait.ms(500);
                }

                frm.Uloz_do_table(nazev, prumerneU.ToString(), 3);
                frm.Uloz_do_table(nazev + "_MAX", prumerneU.ToString(), 3);

            }

            static void SIM_VCC()
            {
                // ------------------------------
                // 12. SIM_VCC - 1,8V
                string nazev = "SIM_VCC_MIN";
                double mereno = 0;
                // VlozSIM(false) is called before the switch word, supply and routing are set, so
                // the reading below is taken in that state.
                VlozSIM(false);

                BINNastav(0x882);
                ZNastav(3.6, 0);
                MUXNastav(Tester.MUX0.MUX_Odpojen, Tester.MUX1.MUX_Odpojen, Tester.MUX2.L11, Tester.MUX3.L12, Tester.MUX4.J26d4, Tester.MUX5.MUX_Odpojen, Tester.MUX6.L14, Tester.MUX7.J27d1);
                DMUXNastav(0, 0, 2, 6, 0, 0, 0, 0);
                MNastav(Tester.MERVST.DC_V, 0);
                wait.ms(200);
                // One averaged reading fills both SIM_VCC_MIN and SIM_VCC_MAX.
                CekejNaIntervalPrumerMin(nazev, out mereno, 3, 100, 5000, 300);
                frm.Uloz_do_table(nazev, mereno.ToString(), 3);
                frm.Uloz_do_table("SIM_VCC_MAX", mereno.ToString(), 3);

            }

            /// <summary>
            /// Measures a current on DMUX fifth channel 4 with ZNastav(0, 1), then a voltage with
            /// MUX4 moved to L15 and ZNastav(0, 12).
            /// </summary>
            static void I_U_J30()
            {
                // ------------------------------
                // 13. I_J30 - 0,243 - 0,252mA; 6,4 - 6,9V

                string nazev = "I_J30";
                double mereno = 0;

                BINNastav(0x8);
                ZNastav(0, 1);
                MUXNastav(Tester.MUX0.MUX_Odpojen, Tester.MUX1.MUX_Odpojen, Tester.MUX2.MUX_Odpojen, Tester.MUX3.MUX_Odpojen, Tester.MUX4.MUX_Odpojen, Tester.MUX5.MUX_Odpojen, Tester.MUX6.L14, Tester.MUX7.MUX_Odpojen);
                DMUXNastav(0, 0, 0, 0, 4, 0, 0, 0);
                MNastav(Tester.MERVST.DC_mA, 0);
                // A 2 s settle comes before the current reading, longer than the 200 ms used
                // before the voltage reading.
                wait.ms(2000);
                CekejNaHodnotu(nazev, out mereno, 3, 100, 5000, 300);
                // The current is stored as its absolute value, so the sign the meter returns does
                // not change the result.
                frm.Uloz_do_table(nazev, Math.Abs(mereno).ToString(), 3);

                nazev = "U_J30_MIN";
                MUXNastav(Tester.MUX0.MUX_Odpojen, Tester.MUX1.MUX_Odpojen, Tester.MUX2.MUX_Odpojen, Tester.MUX3.MUX_Odpojen, Tester.MUX4.L15, Tester.MUX5.MUX_Odpojen, Tester.MUX6.L14, Tester.MUX7.MUX_Odpojen);
                ZNastav(0, 12);
                MNastav(Tester.MERVST.DC_V, 0);
                wait.ms(200);
                // One averaged voltage fills both U_J30_MIN and U_J30_MAX.
                CekejNaIntervalPrumerMin(nazev, out mereno, 3, 100, 5000, 300);
                frm.Uloz_do_table(nazev, mereno.ToString(), 3);
                frm.Uloz_do_table("U_J30_MAX", mereno.ToString(), 3);

            }

            /// <summary>
            /// Reads a voltage on DMUX sixth channel 7, then derives R48 from one current and two
            /// voltage readings. The R48 part also connects MUX7 to J27d3, with the eighth DMUX
            /// channel at 7.
            /// </summary>
            static void U_R_MP12()
            {
                // ------------------------------
                // 14. U_MP12 - 2,59V - 3,1V; R48 - 37,5Ohm

                string nazev = "U_MP12_MIN";
                double mereno = 0;
                double cesta1 = 0;
                double cesta2 = 0;
                double mp12 = 0;
                BINNastav(0x802);
                ZNastav(3.6, 0);
                MUXNastav(Tester.MUX0.MUX_Odpojen, Tester.MUX1.MUX_Odpojen, Tester.MUX2.MUX_Odpojen, Tester.MUX3.MUX_Odpojen, Tester.MUX4.MUX_Odpojen, Tester.MUX5.L13, Tester.MUX6.L14, Tester.MUX7.MUX_Odpojen);
                DMUXNastav(0, 0, 0, 0, 0, 7, 0, 0);
                MNastav(Tester.MERVST.DC_V, 0);
                wait.ms(2000);
                CekejNaHodnotu(nazev, out mereno, 3, 100, 5000, 300);
                frm.Uloz_do_table(nazev, mereno.ToString(), 3);
                frm.Uloz_do_table(nazev + "_MAX", mereno.ToString(), 3);

                nazev = "R48_MIN";
                MUXNastav(Tester.MUX0.MUX_Odpojen, Tester.MUX1.MUX_Odpojen, Tester.MUX2.MUX_Odpojen, Tester.MUX3.MUX_Odpojen, Tester.MUX4.MUX_Odpojen, Tester.MUX5.L13, Tester.MUX6.L14, Tester.MUX7.J27d3);
                DMUXNastav(0, 0, 0, 0, 0, 2, 0, 7);
                MNastav(Tester.MERVST.DC_I, 0);
                wait.ms(200);
                // The current is read first on sixth channel 2. The meter then switches to volts
                // without any routing change, so mp12 and cesta1 are taken on the same connection.
                CtiPrumer(out mp12, 100, 300);
                MNastav(Tester.MERVST.DC_V, 0);
                wait.ms(200);
                CtiPrumer(out cesta1, 100, 300);
                DMUXNastav(0, 0, 0, 0, 0, 7, 0, 7);
                wait.ms(200);
                CtiPrumer(out cesta2, 100, 300);
                // The result is the voltage change from channel 2 to channel 7 divided by the
                // current. For example, 0.125, 0.5 and 0.01 give 0.375 / 0.01 = 37.5. A zero
                // current makes this double division give Infinity or NaN rather than throw.
                mereno = (cesta2 - cesta1) / mp12;

                frm.Uloz_do_table(nazev, mereno.ToString(), 0);
                frm.Uloz_do_table(nazev + "_MAX", mereno.ToString(), 0);
            }

            static void U_MP2_OFF_ON()
            {
                // ------------------------------
                // 15. U_MP2_OFF 2,59V až 3,1V; U_MP2_ON 0V až 0,04V

                string nazev = "U_MP2_OFF";
                double mereno = 0;

                BINNastav(0x802);
                ZNastav(3.6, 0);
                MUXNastav(Tester.MUX0.MUX_Odpojen, Tester.MUX1.MUX_Odpojen, Tester.MUX2.MUX_Odpojen, Tester.MUX3.MUX_Odpojen, Tester.MUX4.MUX_Odpojen, Tester.MUX5.L13, Tester.MUX6.L14, Tester.MUX7.MUX_Odpojen);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0);
                MNastav(Tester.MERVST.DC_V, 0);
                wait.ms(200);
                // This CtiPrumer overload takes the name and the same numeric arguments as
                // CekejNaHodnotu, unlike the three-argument form used in U_R_MP12.
                CtiPrumer(nazev, out mereno, 3, 100, 5000, 300);
                frm.Uloz_do_table(nazev, mereno.ToString(), 3);

                nazev = "U_MP2_ON_MIN";
                // Only the switch word changes for the ON reading, from 0x802 to 0x882, and
                // CekejNaInterval is called with no settle delay after it.
                BINNastav(0x882);
                CekejNaInterval(nazev, out mereno, 3, 100, 5000, 300);
                frm.Uloz_do_table(nazev, mereno.ToString(), 3);
                frm.Uloz_do_table(nazev + "_MAX", mereno.ToString(), 3);

            }

            static void U_J33_OFF_ON()
            {
                // ------------------------------
                // 16. U_J33_OFF 0V až 300mV "J33 je opěťové napájení GSM modulu. Kontrola jeho aktivace po zapnutí a vypnutí tarifikátoru"; U_J33_ON 3,5V až 3,7V

                string nazev = "U_J33_OFF_MIN";
                double mereno = 0;

                BINNastav(0x400);
                // Here the supply value goes in the second ZNastav argument (0, 3.6); most other
                // tests in this class put it in the first.
                ZNastav(0, 3.6);
                MUXNastav(Tester.MUX0.MUX_Odpojen, Tester.MUX1.MUX_Odpojen, Tester.MUX2.MUX_Odpojen, Tester.MUX3.MUX_Odpojen, Tester.MUX4.MUX_Odpojen, Tester.MUX5.L13, Tester.MUX6.L14, Tester.MUX7.MUX_Odpojen);
                DMUXNastav(0, 0, 0, 0, 0, 4, 0, 0);
                MNastav(Tester.MERVST.DC_V, 0);
                wait.ms(200);    
                CekejNaInterval(nazev, out mereno, 3, 100, 5000, 300);
                frm.Uloz_do_table(nazev, mereno.ToString(), 3);
                frm.Uloz_do_table(nazev + "_MAX", mereno.ToString(), 3);

                nazev = "U_J33_ON_MIN";
                // The switch word moving from 0x400 to 0x401 is the only change between the OFF
                // and ON readings.
                BINNastav(0x401);
                wait.ms(200);
                CekejNaInterval(nazev, out mereno, 3, 100, 5000, 300);
                frm.Uloz_do_table(nazev, mereno.ToString(), 3);
                frm.Uloz_do_table(nazev + "_MAX", mereno.ToString(), 3);
              
            }

            static void U_J3_OFF_ON()
            {
                // ------------------------------
                // 18. U_J3_OFF 0V až 300mV; U_J3_ON 3V až 3,45V

                string nazev = "U_J3_OFF_MIN";
                double mereno = 0;

                BINNastav(0x802);
                ZNastav(3.6, 0);
                MUXNastav(Tester.MUX0.MUX_Odpojen, Tester.MUX1.MUX_Odpojen, Tester.MUX2.MUX_Odpojen, Tester.MUX3.L12, Tester.MUX4.MUX_Odpojen, Tester.MUX5.MUX_Odpojen, Tester.MUX6.L14, Tester.MUX7.MUX_Odpojen);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.DC_V, 0);
                wait.ms(200);
                CekejNaInterval(nazev, out mereno, 3, 100, 5000, 300);
                frm.Uloz_do_table(nazev, mereno.ToString(), 3);
                frm.Uloz_do_table(nazev + "_MAX", mereno.ToString(), 3);

                nazev = "U_J3_ON_MIN";
                // 0x882 is held for 1 s and then set back to 0x802 before the ON reading, so the
                // reading is taken after that pulse rather than during it.
                BINNastav(0x882);
                wait.ms(1000);
                BINNastav(0x802);
                CekejNaInterval(nazev, out mereno, 3, 100, 5000, 300);
                frm.Uloz_do_table(nazev, mereno.ToString(), 3);
                frm.Uloz_do_table(nazev + "_MAX", mereno.ToString(), 3);

            }

            /// <summary>
            /// Routes the tester lines to the board and stores OK or ERR from TestKomunikace
            /// between the two USB converters, with 50 as its third argument.
            /// </summary>
            static void TXD_MOD_TX_RX_MOD_SERV()
            {
                // ------------------------------
                string nazev = "TXD_MOD->TX_RX_MOD_SERV";

                usbC0.SetBaud(38400);     // komunikace ve výrobě je na 38400baud/s
                usbC1.SetBaud(38400);     // komunikace ve výrobě je na 38400baud/s

                // ------------------------------
                // 21. TXD_MOD->TX_RX_MOD_SERV (J13d3->J6d1)
                BINNastav(0x882);
                MUXNastav(Tester.MUX0.L10d3, Tester.MUX1.L11, Tester.MUX2.MUX_Odpojen, Tester.MUX3.MUX_Odpojen, Tester.MUX4.MUX_Odpojen, Tester.MUX5.L11, Tester.MUX6.L14, Tester.MUX7.J27d1);
                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
                ZNastav(3.6, 0);
                wait.ms(1000);

                // A false result from TestKomunikace is stored as ERR instead of stopping the run.
                frm.Uloz_do_table(nazev, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");
            }
            /// <summary>
            /// Same exchange as TXD_MOD_TX_RX_MOD_SERV, but MUX4 is on L11 in place of MUX1, and
            /// DMUX first channel is 1 with fifth channel 3.
            /// </summary>
            static void RXD_MOD_SERV_TX_RX_MOD_SERV()
            {
                // ------------------------------
                string nazev = "RXD_MOD_SERV->TX_RX_MOD_SERV";

                usbC0.SetBaud(38400);     // komunikace ve výrobě je na 38400baud/s
                usbC1.SetBaud(38400);     // komunikace ve výrobě je na 38400baud/s


                // RXD_MOD_SERV->TX_RX_MOD_SERV (J13d4->J6d3)
                BINNastav(0x882);
                MUXNastav(Tester.MUX0.L10d3, Tester.MUX1.MUX_Odpojen, Tester.MUX2.MUX_Odpojen, Tester.MUX3.MUX_Odpojen, Tester.MUX4.L11, Tester.MUX5.L11, Tester.MUX6.L14, Tester.MUX7.J27d1);
                DMUXNastav(1, 0, 0, 0, 3, 3, 0, 0);
                ZNastav(3.6, 0);
                wait.ms(1000);

                frm.Uloz_do_table(nazev, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");
            }

            /// <summary>
            /// Moves the modem to 4800 baud and then to 38400 baud, and at each rate checks that
            /// ATE0 draws OK through ModemAnswer. A failed rate switch throws and skips the
            /// remaining steps, while a missing reply only stores ERR.
            /// </summary>
            static void MODEM_RXTX()
            {
                // ------------------------------
                string nazev = "MODEM_RXTX_4800";

                // Each candidate list passed to PrepModemBd starts with the rate not being
                // targeted: 38400 here, and 4800 for the later switch.
                if (!PrepModemBd(usbC0, usbC1, 4800, new uint[] { 38400, 4800, 115200 }))
                    throw new Exception("Nepodařilo se přepnout modem na 4800Bd");

                MonitorPrint("\r\n==========\r\ntest komunikace 4800");
                bool test = ModemAnswer(usbC0, usbC1, ATE0, OK, repeatRead);
                frm.Uloz_do_table(nazev, test ? "OK" : "ERR");
                // ----------------------
                nazev = "MODEM_RXTX_38400";
                if (!PrepModemBd(usbC0, usbC1, 38400, new uint[] { 4800, 38400, 115200 }))
                    throw new Exception("Nepodařilo se přepnout modem na 38400Bd");
                MonitorPrint("\r\n==========\r\ntest komunikace 38400");
                test = ModemAnswer(usbC0, usbC1, ATE0, OK, repeatRead);
                 frm.Uloz_do_table(nazev, test ? "OK" : "ERR");
            }

            /// <summary>
            /// Measures current at a 3.3 supply value twice: first right after the switch word goes
            /// to 0x882, then after MUX7 moves from J27d1 to J27d2 and a 3 s wait. Each result
            /// fills its _MIN and _MAX names.
            /// </summary>
            static void IVST2()
            {
                string nazev = "IVST_3.3_RUN_MIN";
                double mereno = 0;
                BINNastav(0);
                MUXNastav(Tester.MUX0.L10d3, Tester.MUX1.L11, Tester.MUX2.MUX_Odpojen, Tester.MUX3.MUX_Odpojen, Tester.MUX4.MUX_Odpojen, Tester.MUX5.MUX_Odpojen, Tester.MUX6.L14, Tester.MUX7.J27d1);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.DC_A, 0);
                // The supply is set after routing and meter range, and the switch word after the
                // supply. No delay comes before the first reading.
                ZNastav(3.3, 0);
                BINNastav(0x882);      // MOD_ON_OFF/CPU.J7d4
                // The fourth numeric argument is 15000 in both readings here, against 5000 in most
                // other readings in this class.
                CekejNaIntervalPrumerMin(nazev, out mereno, 3, 100, 15000, 300);
                frm.Uloz_do_table(nazev, mereno.ToString(), 3);
                frm.Uloz_do_table(nazev + "_MAX", mereno.ToString(), 3);

                nazev = "IVST_3.3_SLEEP_MIN";
                MUXNastav(Tester.MUX0.L10d3, Tester.MUX1.L11, Tester.MUX2.MUX_Odpojen, Tester.MUX3.MUX_Odpojen, Tester.MUX4.MUX_Odpojen, Tester.MUX5.MUX_Odpojen, Tester.MUX6.L14, Tester.MUX7.J27d2);
                wait.s(3);
                CekejNaIntervalPrumerMin(nazev, out mereno, 3, 100, 15000, 300);
                frm.Uloz_do_table(nazev, mereno.ToString(), 3);
                frm.Uloz_do_table(nazev + "_MAX", mereno.ToString(), 3);
                        
            }
        }
    }
}
