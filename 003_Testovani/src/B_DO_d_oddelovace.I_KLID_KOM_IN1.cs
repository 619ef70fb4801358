/*
 * Tests a B-DO unit by repeating one pattern: set the routing with MUXNastav and DMUXNastav, pick
 * a range with MNastav, wait, read with MCti and store the value through frm.Uloz_do_table.
 * B_DO_I_KLID_MIN first calls ZNastav(12.000, 5.000) and takes one reading. It then reads at the
 * MUX2.TP3 / MUX6.TP4 / DMUX2.TP5 route and at each of the four outputs, first before and then
 * after its ID pin is set, and ends with a modal picture dialog whose stav flag gives OK or ERR.
 * B_DO_KOM_IN1 reuses the same per-output DMUX4 routing to run TestKomunikace between usbC0 and
 * usbC1 on each channel. Both methods end with OdpojSignal.
 */
using System.Windows.Forms;

using Tester;


namespace Testovani
{
    static partial class Testy
    {
        public static partial class B_DO_d_oddelovace
        {
            /// <summary>
            /// Each reading is written twice, under its _MIN key and its _MAX key, so both rows of
            /// the table get one identical value. The method returns nothing and reports only
            /// through frm.Uloz_do_table.
            /// </summary>
            private static void B_DO_I_KLID_MIN()
            {
                string aktualni_cislo_testu;

                aktualni_cislo_testu = "B_DO_I_KLID_MIN";

                ZNastav(12.000, 5.000);
                MNastav(MERVST.Im40_100m_STEJ, 0);

                // The first reading waits 1500 ms after ZNastav and the first range change. Later
                // steps change only routing or one BIN pin and wait 100 ms.
                wait.ms(1500);

                double d15;
                MCti(out d15);

                // d15.ToString() formats with the current culture, so the decimal separator stored
                // in the table follows the machine's regional settings.
                frm.Uloz_do_table(aktualni_cislo_testu, d15.ToString(), 2);
                frm.Uloz_do_table("B_DO_I_KLID_MAX", d15.ToString(), 2);     //        Iklid 3mA+-50%. Pouze informativní info, že je v pořádku.

                //                DO_00 OUT2
                aktualni_cislo_testu = "B_DO_U_OUT_MIN";
                // Every MUXNastav and DMUXNastav call passes a value for all eight channels, so no
                // route from the previous step is left unspecified.
                MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.TP3, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.TP4, MUX7.Odpojit);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.TP5, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);

                MNastav(MERVST.Um05_15_STEJ, 0);
                wait.ms(100);

                MCti(out d15);
                frm.Uloz_do_table(aktualni_cislo_testu, d15.ToString(), 2);
                frm.Uloz_do_table("B_DO_U_OUT_MAX", d15.ToString(), 2);
                //  OUT_n >15V          

                // DO_00 ON
                aktualni_cislo_testu = "B_DO_OUT1_OFF_MIN";
                // All four OFF readings keep MUX4.TZ1 and change only DMUX4: TP17 for OUT1,
                // Odpojit for OUT2, TP5 for OUT3 and TP7 for OUT4. The ON readings below repeat
                // exactly this mapping.
                MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.TZ1, MUX5.Odpojit, MUX6.Odpojit, MUX7.Odpojit);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.TP17, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                // MNastav is set again in every step even when the range does not change, so no
                // step depends on the range left by the one before it.
                MNastav(MERVST.Um05_15_STEJ, 0);
                wait.ms(100);

                MCti(out d15);
                frm.Uloz_do_table(aktualni_cislo_testu, d15.ToString(), 2); //  OUT1 0 
                frm.Uloz_do_table("B_DO_OUT1_OFF_MAX", d15.ToString(), 2); //  OUT1 0 

                aktualni_cislo_testu = "B_DO_OUT2_OFF_MIN";
                MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.TZ1, MUX5.Odpojit, MUX6.Odpojit, MUX7.Odpojit);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                MNastav(MERVST.Um05_15_STEJ, 0);
                wait.ms(100);

                MCti(out d15);
                frm.Uloz_do_table(aktualni_cislo_testu, d15.ToString(), 2); //  OUT_n = 0
                frm.Uloz_do_table("B_DO_OUT2_OFF_MAX", d15.ToString(), 2); //  OUT_n = 0

                aktualni_cislo_testu = "B_DO_OUT3_OFF_MIN";
                MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.TZ1, MUX5.Odpojit, MUX6.Odpojit, MUX7.Odpojit);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.TP5, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                MNastav(MERVST.Um05_15_STEJ, 0);
                wait.ms(100);

                MCti(out d15);
                frm.Uloz_do_table(aktualni_cislo_testu, d15.ToString(), 2); //  OUT_n = 0
                frm.Uloz_do_table("B_DO_OUT3_OFF_MAX", d15.ToString(), 2); //  OUT_n = 0

                aktualni_cislo_testu = "B_DO_OUT4_OFF_MIN";
                MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.TZ1, MUX5.Odpojit, MUX6.Odpojit, MUX7.Odpojit);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.TP7, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                MNastav(MERVST.Um05_15_STEJ, 0);
                wait.ms(100);

                MCti(out d15);
                frm.Uloz_do_table(aktualni_cislo_testu, d15.ToString(), 2); //  OUT_n = 0
                frm.Uloz_do_table("B_DO_OUT4_OFF_MAX", d15.ToString(), 2); //  OUT_n = 0

                //                DO_00 OFF
                aktualni_cislo_testu = "B_DO_OUT1_ON_MIN";
                // ID pins are only ever set true in this method and are never cleared here. Each
                // ON reading therefore runs with the earlier channels' pins still set, and by the
                // OUT4 step ID0 to ID3 are all true.
                BINNastav(BINPIN.ID0, true);
                MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.TZ1, MUX5.Odpojit, MUX6.Odpojit, MUX7.Odpojit);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.TP17, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                MNastav(MERVST.Um05_15_STEJ, 0);
                wait.ms(100);

                MCti(out d15);
                frm.Uloz_do_table(aktualni_cislo_testu, d15.ToString(), 2); //  OUT1 1
                frm.Uloz_do_table("B_DO_OUT1_ON_MAX", d15.ToString(), 2); //  OUT1 1
                //  OUT_n <5V 

                aktualni_cislo_testu = "B_DO_OUT2_ON_MIN";
                BINNastav(BINPIN.ID1, true);
                MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.TZ1, MUX5.Odpojit, MUX6.Odpojit, MUX7.Odpojit);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                MNastav(MERVST.Um05_15_STEJ, 0);
                wait.ms(100);

                MCti(out d15);
                frm.Uloz_do_table(aktualni_cislo_testu, d15.ToString(), 2); //  OUT_n TZ 
                frm.Uloz_do_table("B_DO_OUT2_ON_MAX", d15.ToString(), 2); //  OUT_n TZ

                aktualni_cislo_testu = "B_DO_OUT3_ON_MIN";
                BINNastav(BINPIN.ID2, true);
                MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.TZ1, MUX5.Odpojit, MUX6.Odpojit, MUX7.Odpojit);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.TP5, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                MNastav(MERVST.Um05_15_STEJ, 0);
                wait.ms(100);

                MCti(out d15);
                frm.Uloz_do_table(aktualni_cislo_testu, d15.ToString(), 2); //  OUT_n = 0
                frm.Uloz_do_table("B_DO_OUT3_ON_MAX", d15.ToString(), 2); //  OUT_n = 0
                //  OUT_n <5V 

                aktualni_cislo_testu = "B_DO_OUT4_ON_MIN";
                // After this step ID0 to ID3 stay set through the LED dialog until OdpojSignal
                // runs.
                BINNastav(BINPIN.ID3, true);
                MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.TZ1, MUX5.Odpojit, MUX6.Odpojit, MUX7.Odpojit);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.TP7, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                MNastav(MERVST.Um05_15_STEJ, 0);
                wait.ms(100);

                MCti(out d15);
                frm.Uloz_do_table(aktualni_cislo_testu, d15.ToString(), 2); //  OUT_n = 0
                frm.Uloz_do_table("B_DO_OUT4_ON_MAX", d15.ToString(), 2); //  OUT_n = 0

                aktualni_cislo_testu = "B_DO_TEST_LED";
                // A new FormTestObrazek is created on every run and stored in the formTestObrazek
                // field. If Images\B-DO_LED.png under Application.StartupPath is missing,
                // Image.FromFile throws, and neither the LED result nor OdpojSignal is reached.
                formTestObrazek = new FormTestObrazek();
                formTestObrazek.pictureBox2.Image = System.Drawing.Image.FromFile(Application.StartupPath + "\\Images\\B-DO_LED.png");
                // ShowDialog blocks until the form is closed. Only then is formTestObrazek.stav
                // read, with true giving OK and false giving ERR.
                formTestObrazek.ShowDialog();
                frm.Uloz_do_table(aktualni_cislo_testu, formTestObrazek.stav ? "OK" : "ERR");
                OdpojSignal();
            }

            /// <summary>
            /// Tests communication between the two USB ports at 1200 Bd through each of the four
            /// B-DO channels: C0 sends into input n and C1 receives from output n, which is routed
            /// as in B_DO_I_KLID_MIN. Both ports are opened again for every channel.
            /// </summary>
            private static void B_DO_KOM_IN1()
            {
                string aktualni_cislo_testu;

                aktualni_cislo_testu = "B_DO_KOM_IN1";
                // ZNastav and the first routing get a 1000 ms wait. The later channels change only
                // routing and wait 100 ms.
                ZNastav(12.000, 5.000);
                MUXNastav(MUX0.TCP, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.TZ1, MUX5.Odpojit, MUX6.Odpojit, MUX7.Odpojit);
                // This DMUXNastav overload takes an int in the first position instead of a DMUX0
                // value. The four channels pass 6, 4, 2 and 0, while DMUX4 follows the same TP17 /
                // Odpojit / TP5 / TP7 order as the OUT1 to OUT4 readings.
                DMUXNastav(6, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.TP17, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                wait.ms(1000);
                // Each channel repeats the open of both ports followed by SetDtr(false) on both,
                // so every TestKomunikace call starts right after its own open with DTR cleared on
                // both ports.
                usbC0.Open_Desc("PPZ148C0", 1200);
                usbC1.Open_Desc("PPZ148C1", 1200);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);
                // TestKomunikace gets usbC0 first, usbC1 second and 100 as the third argument. Its
                // boolean result maps to OK or ERR, and a false on one channel does not stop the
                // remaining channels.
                frm.Uloz_do_table(aktualni_cislo_testu, TestKomunikace(usbC0, usbC1, 100) ? "OK" : "ERR");

                aktualni_cislo_testu = "B_DO_KOM_IN2";
                MUXNastav(MUX0.TCP, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.TZ1, MUX5.Odpojit, MUX6.Odpojit, MUX7.Odpojit);
                DMUXNastav(4, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                wait.ms(100);
                usbC0.Open_Desc("PPZ148C0", 1200);
                usbC1.Open_Desc("PPZ148C1", 1200);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);
                frm.Uloz_do_table(aktualni_cislo_testu, TestKomunikace(usbC0, usbC1, 100) ? "OK" : "ERR");

                aktualni_cislo_testu = "B_DO_KOM_IN3";
                MUXNastav(MUX0.TCP, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.TZ1, MUX5.Odpojit, MUX6.Odpojit, MUX7.Odpojit);
                DMUXNastav(2, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.TP5, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                wait.ms(100);
                usbC0.Open_Desc("PPZ148C0", 1200);
                usbC1.Open_Desc("PPZ148C1", 1200);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);
                frm.Uloz_do_table(aktualni_cislo_testu, TestKomunikace(usbC0, usbC1, 100) ? "OK" : "ERR");

                aktualni_cislo_testu = "B_DO_KOM_IN4";
                MUXNastav(MUX0.TCP, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.TZ1, MUX5.Odpojit, MUX6.Odpojit, MUX7.Odpojit);
                DMUXNastav(0, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.TP7, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                wait.ms(100);
                usbC0.Open_Desc("PPZ148C0", 1200);
                usbC1.Open_Desc("PPZ148C1", 1200);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);
                frm.Uloz_do_table(aktualni_cislo_testu, TestKomunikace(usbC0, usbC1, 100) ? "OK" : "ERR");
                // OdpojSignal runs once, after the fourth channel's result has been stored.
                OdpojSignal();
            }
        }
    }
}
