/*
 * Measures B-PRO parameters. Each routine routes the signal with MUXNastav and DMUXNastav, powers
 * the board with ZNastav and BIN outputs, sets the meter to DC, waits, reads once with MCti and
 * stores that value under both the MIN and MAX names. BIN outputs stay on until OdpojSignal in
 * B_PRO_d_oddelovace_TestPristroje_A clears everything. LED checks test the stored rows with Stav;
 * on failure they show a picture dialog and throw, skipping that reset.
 * B_PRO_d_oddelovace_TestPristroje_A.Parametry dispatches only identification and board-version
 * parameters.
 */
using System;
using System.CodeDom;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using FTD2XX_NET;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class B_PRO_d_oddelovace_TestPristroje    //UTT
        {

            /// <summary>
            /// Measures, in order, OUT2 off, the LED with OUT2 off, OUT2 on, the LED with OUT2 on,
            /// and the loaded U+ output. Each step reuses the BIN outputs switched on in earlier
            /// steps.
            /// </summary>
            private static void B_PRO_U_OUT2_OFF_MIN()      //UTT OK
            {
                string param = "B-PRO_U_OUT2_OFF_MIN";
                Testy.MUXNastav(MUX0.AllOff, MUX1.AllOff, MUX2.DIN1, MUX3.AllOff, MUX4.AllOff, MUX5.AllOff, MUX6.USB5V_DETEKCE, MUX7.AllOff);
                Testy.DMUXNastav(0, 0, 7, 0, 0, 0, 0, 0);
                Testy.ZNastav(12, 14);
                // BIN5 is switched on first and given 100 ms before BIN1. Neither is cleared
                // during the later measurements in this routine.
                Testy.BINNastav(BINPIN.BIN5, true);
                wait.ms(100);
                Testy.BINNastav(BINPIN.BIN1, true);

                Testy.MNastav(MERVST.DC, 0);
                // One second passes between choosing the DC range and reading. The LED readings
                // below wait only 100 ms.
                wait.ms(1000);
                double buffer;
                Testy.MCti(out buffer);
                // The single reading is stored under the MIN name and then, unchanged, under the
                // MAX name, so both limit rows are compared against the same value.
                Testy.frm.Uloz_do_table(param, buffer.ToString(), 2);

                Testy.frm.Uloz_do_table("B-PRO_U_OUT2_OFF_MAX", buffer.ToString(), 2);

                //UTT

                param = "B-PRO_LED_OFF_OUT2_MIN";
                // The MUX2 input from the previous step is switched off, MUX5 routes DINA1
                // instead, and the sixth DMUX value becomes 1.
                Testy.MUXNastav(MUX0.AllOff, MUX1.AllOff, MUX2.AllOff, MUX3.AllOff, MUX4.AllOff, MUX5.DINA1, MUX6.USB5V_DETEKCE, MUX7.AllOff);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 1, 0, 0);

                Testy.MNastav(MERVST.DC, 0);
                wait.ms(100);
                Testy.MCti(out buffer);
                Testy.frm.Uloz_do_table(param, buffer.ToString(), 2);

                Testy.frm.Uloz_do_table("B-PRO_LED_OFF_OUT2_MAX", buffer.ToString(), 2);


                //UTT

                param = "B-PRO_U_OUT2_ON_MIN";
                Testy.MUXNastav(MUX0.AllOff, MUX1.AllOff, MUX2.DIN1, MUX3.AllOff, MUX4.AllOff, MUX5.AllOff, MUX6.USB5V_DETEKCE, MUX7.AllOff);
                Testy.DMUXNastav(0, 0, 7, 0, 0, 0, 0, 0);
                // Apart from restoring the first routing, ARIDLOSET is the only change from the
                // OUT2 off measurement. BIN5 and BIN1 are still on.
                Testy.BINNastav(BINPIN.ARIDLOSET, true);

                Testy.MNastav(MERVST.DC, 0);
                wait.ms(1000);

                Testy.MCti(out buffer);
                // This reading and its MAX twin are stored with 0 as the third argument, whereas
                // the other readings here pass 2.
                Testy.frm.Uloz_do_table(param, buffer.ToString(), 0);

                Testy.frm.Uloz_do_table("B-PRO_U_OUT2_ON_MAX", buffer.ToString(), 0);

                //UTT
                param = "B-PRO_LED_ON_OUT2_MIN";
                Testy.MUXNastav(MUX0.AllOff, MUX1.AllOff, MUX2.AllOff, MUX3.AllOff, MUX4.AllOff, MUX5.DINA1, MUX6.USB5V_DETEKCE, MUX7.AllOff);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 1, 0, 0);

                Testy.MNastav(MERVST.DC, 0);
                wait.ms(100);
                Testy.MCti(out buffer);
                Testy.frm.Uloz_do_table(param, buffer.ToString(), 2);

                Testy.frm.Uloz_do_table("B-PRO_LED_ON_OUT2_MAX", buffer.ToString(), 2);


                // Stav is asked about both LED ON rows just stored. If either returns false, the
                // operator sees the DO2 picture dialog, and the thrown exception ends the routine
                // before the loaded-output step and OdpojSignal.
                if (!Testy.Stav("B-PRO_LED_ON_OUT2_MIN") || !Testy.Stav("B-PRO_LED_ON_OUT2_MAX"))//Chyba při rozsvícení LED diody DO2.
                {
                    FormObrazek ff = new FormObrazek("Zkontroluj LED diodu DO2 a pusti test znova", Application.StartupPath + "\\Images\\LED_DO2.png");
                    ff.HideErr();
                    ff.ShowDialog();
                    throw new Exception("Zkontroluj LED diodu DO2");
                }

                //UTT

                param = "B-PRO_U+_OUT_ZAT_MIN";
                Testy.MUXNastav(MUX0.AllOff, MUX1.AllOff, MUX2.DIN1, MUX3.AllOff, MUX4.AllOff, MUX5.AllOff, MUX6.USB5V_DETEKCE, MUX7.AllOff);
                Testy.DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                // DO1 is switched on in addition to BIN5, BIN1 and ARIDLOSET, and the third DMUX
                // value moves from 7 to 3 for the loaded U+ reading.
                Testy.BINNastav(BINPIN.DO1, true);

                Testy.MNastav(MERVST.DC, 0);
                wait.ms(500);
                Testy.MCti(out buffer);
                Testy.frm.Uloz_do_table(param, buffer.ToString(), 2);

                Testy.frm.Uloz_do_table("B-PRO_U+_OUT_ZAT_MAX", buffer.ToString(), 2);

                // Clears every output, including all the BIN outputs switched on above.
                B_PRO_d_oddelovace_TestPristroje_A.OdpojSignal();
            }

            /// <summary>
            /// Measures U+ on the communication side. The supply is 12,0 rather than the 12,14 used
            /// for OUT2, and DIN2_485PAIR is routed on MUX4. BIN5 is switched on, then USB5V after
            /// 100 ms, and the reading is taken one second after the meter is set.
            /// </summary>
            private static void B_PRO_U_OUT_KOM_MIN() //UTT
            {
                string param = "B-PRO_U+_OUT_KOM_MIN";
                Testy.MUXNastav(MUX0.AllOff, MUX1.AllOff, MUX2.AllOff, MUX3.AllOff, MUX4.DIN2_485PAIR, MUX5.AllOff, MUX6.USB5V_DETEKCE, MUX7.AllOff);
                Testy.DMUXNastav(0, 0, 0, 0, 6, 0, 0, 0);
                Testy.ZNastav(12, 0);
                Testy.BINNastav(BINPIN.BIN5, true);
                wait.ms(100);
                Testy.BINNastav(BINPIN.USB5V, true);
                Testy.MNastav(MERVST.DC, 0);

                wait.ms(1000);
                double buffer;
                Testy.MCti(out buffer);
                Testy.frm.Uloz_do_table(param, buffer.ToString(), 2);

                Testy.frm.Uloz_do_table("B-PRO_U+_OUT_KOM_MAX", buffer.ToString(), 2);

                B_PRO_d_oddelovace_TestPristroje_A.OdpojSignal();
            }

            /// <summary>
            /// Reads the TXD LED first with both channels idle, and then after a burst has been
            /// written to usbC1.
            /// </summary>
            private static void B_PRO_LED_TXD_OFF_MIN()         //UTT
            {//relé LED 005005
                string param = "B-PRO_LED_TXD_OFF_MIN";
                Testy.ZNastav(12, 0);
                Testy.BINNastav(BINPIN.BIN5, true);
                Testy.MUXNastav(MUX0.RXD_KOM2, MUX1.TXD_KOM1, MUX2.AllOff, MUX3.AllOff, MUX4.RXD_KOM1, MUX5.TXD_KOM2, MUX6.USB5V_DETEKCE, MUX7.AllOff);
                Testy.DMUXNastav(3, 4, 0, 0, 5, 0, 0, 0);
                wait.ms(1000);

                // Both channels are reopened at 1200 baud, and DTR is set on each before the idle
                // reading.
                Testy.usbC0.Open_Desc("PPZ148C0", 1200);
                Testy.usbC1.Open_Desc("PPZ148C1", 1200);
                Testy.usbC0.SetDtr(true);
                Testy.usbC1.SetDtr(true);

                Testy.MNastav(MERVST.DC, 0);

                wait.ms(100);
                double buffer;
                Testy.MCti(out buffer);
                Testy.frm.Uloz_do_table(param, buffer.ToString(), 2);

                Testy.frm.Uloz_do_table("B-PRO_LED_TXD_OFF_MAX", buffer.ToString(), 2);

                //
                param = "B-PRO_LED_TXD_ON_MIN";
                byte[] buff = new byte[] { 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5,
                                            0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5 };
                // The buffer is passed with its own length, so adding or removing bytes changes
                // how much is sent without any other edit.
                Testy.usbC1.WriteBuf(buff, buff.Length);

                Testy.MNastav(MERVST.DC, 0);


                // The ON reading follows the write and MNastav directly, with no wait between
                // them.
                Testy.MCti(out buffer);

                Testy.frm.Uloz_do_table(param, buffer.ToString(), 2);

                Testy.frm.Uloz_do_table("B-PRO_LED_TXD_ON_MAX", buffer.ToString(), 2);


                // Same check as for DO2: if either TXD ON row fails Stav, the KOM picture is shown
                // and the routine throws before OdpojSignal.
                if (!Testy.Stav("B-PRO_LED_TXD_ON_MIN") || !Testy.Stav("B-PRO_LED_TXD_ON_MAX"))//Chyba při rozsvícení LED diody KOM.
                {
                    FormObrazek ff = new FormObrazek("Zkontroluj LED diodu KOM a pusti test znova", Application.StartupPath + "\\Images\\LED_KOM.png");
                    ff.HideErr();
                    ff.ShowDialog();
                    throw new Exception("Zkontroluj LED diodu KOM");
                }                B_PRO_d_oddelovace_TestPristroje_A.OdpojSignal();
            }

            /// <summary>
            /// Same sequence as the TXD routine, with these differences: MUX1 is on TXD_KOM2, MUX3
            /// is on USB3, the second and fourth DMUX values are 5 and 1, and the burst goes to
            /// usbC0 instead of usbC1.
            /// </summary>
            private static void B_PRO_LED_RXD_OFF_MIN()//UTT
            {//relé LED 007021
                string param = "B-PRO_LED_RXD_OFF_MIN";
                Testy.ZNastav(12, 0);
                Testy.BINNastav(BINPIN.BIN5, true);
                Testy.MUXNastav(MUX0.RXD_KOM2, MUX1.TXD_KOM2, MUX2.AllOff, MUX3.USB3, MUX4.RXD_KOM1, MUX5.TXD_KOM2, MUX6.USB5V_DETEKCE, MUX7.AllOff);
                Testy.DMUXNastav(3, 5, 0, 1, 5, 0, 0, 0);
                wait.ms(1000);

                Testy.usbC0.Open_Desc("PPZ148C0", 1200);
                Testy.usbC1.Open_Desc("PPZ148C1", 1200);
                Testy.usbC0.SetDtr(true);
                Testy.usbC1.SetDtr(true);

                Testy.MNastav(MERVST.DC, 0);

                wait.ms(100);
                double buffer;
                Testy.MCti(out buffer);
                Testy.frm.Uloz_do_table(param, buffer.ToString(), 2);

                Testy.frm.Uloz_do_table("B-PRO_LED_RXD_OFF_MAX", buffer.ToString(), 2);

                //
                param = "B-PRO_LED_RXD_ON_MIN";
                byte[] buff = new byte[] { 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5,
                                            0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5 };
                Testy.usbC0.WriteBuf(buff, buff.Length);

                Testy.MNastav(MERVST.DC, 0);


                Testy.MCti(out buffer);

                Testy.frm.Uloz_do_table(param, buffer.ToString(), 2);

                Testy.frm.Uloz_do_table("B-PRO_LED_RXD_ON_MAX", buffer.ToString(), 2);


                // A failed RXD ON row shows the same KOM picture and message as the TXD check
                // does.
                if (!Testy.Stav("B-PRO_LED_RXD_ON_MIN") || !Testy.Stav("B-PRO_LED_RXD_ON_MAX"))//Chyba při rozsvícení LED diody Přij.
                {
                    FormObrazek ff = new FormObrazek("Zkontroluj LED diodu KOM a pusti test znova", Application.StartupPath + "\\Images\\LED_KOM.png");
                    ff.HideErr();
                    ff.ShowDialog();
                    throw new Exception("Zkontroluj LED diodu KOM");
                }
            // Reached only when both RXD ON rows pass Stav.
            B_PRO_d_oddelovace_TestPristroje_A.OdpojSignal();
            }

            /// <summary>
            /// Test LED
            /// </summary>
            private static void B_PRO_TEST_LED()
            {
                // The operator judges the LED colours visually. BIN5 is switched on, then BIN0 and
                // BIN1 after 200 ms, MUX6 is left off, and a picture form is shown while bursts
                // alternate between the two USB channels.
                string param = "B-PRO_TEST_LED";
                Testy.ZNastav(12, 0);
                Testy.BINNastav(BINPIN.BIN5, true);
                Testy.wait.ms(200);
                Testy.BINNastav(BINPIN.BIN0, true);
                Testy.BINNastav(BINPIN.BIN1, true);
                Testy.MUXNastav(MUX0.RXD_KOM2, MUX1.TXD_KOM2, MUX2.AllOff, MUX3.AllOff, MUX4.RXD_KOM1, MUX5.TXD_KOM2, MUX6.AllOff, MUX7.AllOff);
                Testy.DMUXNastav(3, 5, 0, 0, 5, 0, 0, 0);

                Testy.wait.ms(1000);
                // pocet counts down from 15 to 0, so there are up to 16 passes of at least one
                // second each. Odd values, starting with 15, show the second picture and write to
                // usbC1. Even values show the first picture and write to usbC0, ending with pocet
                // 0 on usbC0.
                int pocet = 15;
                byte[] buff = new byte[] { 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5,
                                            0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5, 0xa5 };

                Testy.usbC0.Open_Desc("PPZ148C0", 1200);
                Testy.usbC1.Open_Desc("PPZ148C1", 1200);
                Testy.usbC0.SetDtr(true);
                Testy.usbC1.SetDtr(true);

                // Show does not block, so the loop keeps writing and switching pictures while the
                // form stays open. The operator's verdict is read from form.stav after the loop.
                FormTestObrazek form = new FormTestObrazek();
                form.btnOK.Focus();
                while (pocet >= 0)
                {
                    if (pocet%2==0)
                    {
                        form.pictureBox2.Image = Image.FromFile(Application.StartupPath+"\\Images\\B-PRO_LED_BARVY.png");
                        Testy.usbC0.WriteBuf(buff, buff.Length);
                        Testy.wait.ms(1000);
                    }
                    else
                    {
                        form.pictureBox2.Image = Image.FromFile(Application.StartupPath + "\\Images\\B-PRO_LED_BARVY_2.png");
                        Testy.usbC1.WriteBuf(buff, buff.Length);
                        Testy.wait.ms(1000);
                    }

                    form.Show();
                    pocet--;
                    form.pictureBox2.Refresh();
                    // The loop ends early when the form sets hide or the test is stopped. The
                    // result below is still taken from form.stav in either case.
                    if (form.hide || Testy.frm.StopTest)
                    {
                        form.Hide();
                        break;
                    }
                }
                form.Hide();
                // Nothing is measured here: the row gets OK or ERR from the form's stav flag
                // alone.
                Testy.frm.Uloz_do_table(param, form.stav ? "OK" : "ERR");
                B_PRO_d_oddelovace_TestPristroje_A.OdpojSignal();

            }

        }




        public static class B_PRO_d_oddelovace_TestPristroje_A
        {
            public static void Parametry() //UTT
            {
                DataTable t = (DataTable)Testy.frm.grid.DataSource;
                try
                {
                    // Same row selection as the other Parametry: TESTUJ = 1 when that column is
                    // visible, otherwise every row. An empty result returns, and the finally still
                    // calls Tester_Close.
                    DataRow[] dt = t.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (dt == null || dt.Length.Equals(0)) return;
                    // Only the PPZ376 tester is opened. Unlike the B_RS entry point, this method
                    // opens no USB channel.
                    Testy.Tester_Open("PPZ376", 10);
                    foreach (DataRow row in dt)
                    {
                        string polozka = row["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(polozka) || !string.IsNullOrEmpty(Namereno(polozka))) { continue; }
                        Testy.frm.Blikej_gridem(polozka);
                        // Only the identification and board-version names are dispatched. Every
                        // other selected parameter is flashed in the grid and left without a
                        // value.
                        switch (polozka)
                        {
                            case "POLE": case "POLE_D_VYR_C": case "TESTER_VYR_C": Tester_identif(); break;//UTT
                            case "VER_DPS": VER_DPS(); break;//UTT
                        }


                    }
                }
                finally { Testy.Tester_Close(); }
            }
            /// <summary>
            /// Shared reset for every routine in B_PRO_d_oddelovace_TestPristroje. It sets BIN
            /// outputs to 0 and the supply to 0,0, switches every multiplexer off except MUX6,
            /// which stays on USB5V_DETEKCE, and sets all DMUX values to 0. It then prints a
            /// monitor message and waits 200 ms.
            /// </summary>
            internal static void OdpojSignal()
            {
                Testy.BINNastav(0);
                Testy.ZNastav(0, 0);
                Testy.MUXNastav(MUX0.AllOff, MUX1.AllOff, MUX2.AllOff, MUX3.AllOff, MUX4.AllOff, MUX5.AllOff, MUX6.USB5V_DETEKCE, MUX7.AllOff);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                Testy.wait.ms(200);
            }

        }


    }
}
