/*
 * Drives a hardware tester through scripted measurement sequences on a board and stores each
 * result in the form's parameter table. Parametry reads the grid rows and opens the tester. For
 * each parameter that has no value yet, it calls the measuring method whose case group names it,
 * so one call can fill a whole group of table entries. Each measuring method repeats one pattern:
 * set the supply with ZNastav, route signals with MUXNastav and DMUXNastav, switch outputs with
 * BINNastav, choose the meter mode with MNastav, wait, read with MCti, store with
 * frm.Uloz_do_table, and finish with OdpojSignal. Routing and switched outputs persist from one
 * step to the next until they are changed or reset, so the order of steps inside a method matters.
 */
using System;
using System.Windows.Forms;
using System.Data;

using FTD2XX_NET;
using Tester;


namespace Testovani
{
    static partial class Testy
    {
        /// <summary>
        /// B_RS_x x=1-0 IKLID a uplus
        /// </summary>
        public static partial class B_RS_d_oddelovace
        {
            // Popisy (description) FTDI kanálů přípravku pro Open_Desc.
            const string FD_PPZ148C0 = "PPZ148C0", FD_PPZ148C1 = "PPZ148C1";

            /// <summary>
            /// Measures supply current, then the Uplus voltage without and with BINOUT2. It then
            /// runs eight loopback checks between usbC0 and usbC1 over two routings, each at 2400
            /// and 115200 baud. Every analog reading is stored under both its MIN and its MAX name.
            /// </summary>
            private static void B_RS_IKLID_MIN()
            {
                string nazev = "B_RS_IKLID_MIN";
                MUXNastav(MUX0.NC2P, MUX1.NC2P, MUX2.NC2P, MUX3.NC2P, MUX4.NC2P, MUX5.NC2P, MUX6.NC2P, MUX7.NC2P);
                DMUXNastav(DMUX0.NC, DMUX1.NC, DMUX2.NC, DMUX3.NC, DMUX4.NC, DMUX5.NC, DMUX6.NC, DMUX7.NC);
                ZNastav(12, 0);
                MNastav(MERVST.Ip_Z_DC_A, 0);
                // The first reading after powering at 12 V waits 1000 ms. Later readings on an
                // unchanged supply wait only 100 ms.
                wait.ms(1000);
                double Data;
                MCti(out Data);
                frm.Uloz_do_table(nazev, Data.ToString(), 2);
                // The same value goes under the MAX name, so each MIN/MAX pair always holds
                // identical text.
                frm.Uloz_do_table("B_RS_IKLID_MAX", Data.ToString(), 2);

                nazev = "B_RS_U_Uplus_MIN";
                MUXNastav(MUX0.NC2P, MUX1.NC2P, MUX2.NC2P, MUX3.Uplus0_24V, MUX4.NC2P, MUX5.NC2P, MUX6.NC2P, MUX7.NC2P);
                DMUXNastav(DMUX0.NC, DMUX1.NC, DMUX2.NC, DMUX3.ZATPROVOZB, DMUX4.NC, DMUX5.NC, DMUX6.NC, DMUX7.NC);
                MNastav(MERVST.U_DC__R_200V, 0);
                wait.ms(100);
                MCti(out Data);
                frm.Uloz_do_table(nazev, Data.ToString(), 2);
                frm.Uloz_do_table("B_RS_U_Uplus_MAX", Data.ToString(), 2);

                nazev = "B_RS_I_ZAT_MIN";
                // BINOUT2 stays on through this reading and the next one. It is switched off only
                // after B_RS_ZAT_U_Uplus has been stored.
                BINNastav(BINPIN.BINOUT2, true);
                MNastav(MERVST.Ip_Z_DC_A, 0);
                wait.ms(100);
                MCti(out Data);
                frm.Uloz_do_table(nazev, Data.ToString(), 1);
                frm.Uloz_do_table("B_RS_I_ZAT_MAX", Data.ToString(), 1);

                nazev = "B_RS_ZAT_U_Uplus_MIN";
                // Routing and meter mode repeat the unloaded Uplus step, so BINOUT2 being on is
                // the only change. The settle time is 1000 ms instead of 100 ms.
                MUXNastav(MUX0.NC2P, MUX1.NC2P, MUX2.NC2P, MUX3.Uplus0_24V, MUX4.NC2P, MUX5.NC2P, MUX6.NC2P, MUX7.NC2P);
                DMUXNastav(DMUX0.NC, DMUX1.NC, DMUX2.NC, DMUX3.ZATPROVOZB, DMUX4.NC, DMUX5.NC, DMUX6.NC, DMUX7.NC);
                MNastav(MERVST.U_DC__R_200V, 0);
                wait.ms(1000);
                MCti(out Data);
                frm.Uloz_do_table(nazev, Data.ToString(), 2);
                frm.Uloz_do_table("B_RS_ZAT_U_Uplus_MAX", Data.ToString(), 2);
                BINNastav(BINPIN.BINOUT2, false);

                nazev = "B_RS_KOM1_2400";
                MUXNastav(MUX0.RS423_1C0rel, MUX1.RS423_12C0rel, MUX2.NC2P, MUX3.NC2P, MUX4.RS423_2C0rel, MUX5.RS423_22C0rel, MUX6.NC2P, MUX7.NC2P);
                DMUXNastav(DMUX0.DA_DTERS, DMUX1.RDTCTS, DMUX2.NC, DMUX3.NC, DMUX4.RDTCTS, DMUX5.RDTCTS, DMUX6.NC, DMUX7.NC);
                wait.ms(100);
                // Both FTDI channels are opened by description at 2400 baud. DTR is then raised on
                // both for this relay routing.
                usbC0.Open_Desc(FD_PPZ148C0, 2400); usbC1.Open_Desc(FD_PPZ148C1, 2400);
                usbC0.SetDtr(true);
                usbC1.SetDtr(true);
                // The result of this call is discarded. Only the result of the second, identical
                // call on the next line is stored.
                TestKomunikace(usbC1, usbC0);
                frm.Uloz_do_table(nazev, (TestKomunikace(usbC1, usbC0)) ? "OK" : "ERR");

                nazev = "B_RS_KOM2_2400";
                // The channel arguments are swapped relative to KOM1, so each baud rate is checked
                // with both argument orders.
                TestKomunikace(usbC0, usbC1);
                frm.Uloz_do_table(nazev, (TestKomunikace(usbC0, usbC1)) ? "OK" : "ERR");

                nazev = "B_RS_KOM3_115200";
                // The same routing is reopened at 115200 baud. DTR is set again after each
                // Open_Desc.
                usbC0.Open_Desc(FD_PPZ148C0, 115200); usbC1.Open_Desc(FD_PPZ148C1, 115200);
                usbC0.SetDtr(true);
                usbC1.SetDtr(true);
                TestKomunikace(usbC1, usbC0);
                frm.Uloz_do_table(nazev, (TestKomunikace(usbC1, usbC0)) ? "OK" : "ERR");


                nazev = "B_RS_KOM4_115200";
                TestKomunikace(usbC0, usbC1);
                frm.Uloz_do_table(nazev, (TestKomunikace(usbC0, usbC1)) ? "OK" : "ERR");

                nazev = "B_RS_KOM5_2400";
                // Channel 0 moves to the iso positions and usbC0 holds DTR low. Unlike KOM1 to
                // KOM4, there is no wait after routing and no discarded first call.
                MUXNastav(MUX0.RS423_2C0iso, MUX1.RS423_12C0rel, MUX2.NC2P, MUX3.NC2P, MUX4.RS423_2C0rel, MUX5.RS423_22C0rel, MUX6.NC2P, MUX7.NC2P);
                DMUXNastav(DMUX0.DAISO, DMUX1.DAISO, DMUX2.NC, DMUX3.NC, DMUX4.RDTCTS, DMUX5.RDTCTS, DMUX6.NC, DMUX7.NC);
                usbC0.Open_Desc(FD_PPZ148C0, 2400); usbC1.Open_Desc(FD_PPZ148C1, 2400);
                usbC0.SetDtr(false);
                usbC1.SetDtr(true);
                frm.Uloz_do_table(nazev, (TestKomunikace(usbC1, usbC0)) ? "OK" : "ERR");

                nazev = "B_RS_KOM6_2400";
                frm.Uloz_do_table(nazev, (TestKomunikace(usbC0, usbC1)) ? "OK" : "ERR");

                nazev = "B_RS_KOM7_115200";
                usbC0.Open_Desc(FD_PPZ148C0, 115200); usbC1.Open_Desc(FD_PPZ148C1, 115200);
                usbC0.SetDtr(false);
                usbC1.SetDtr(true);
                frm.Uloz_do_table(nazev, (TestKomunikace(usbC1, usbC0)) ? "OK" : "ERR");

                nazev = "B_RS_KOM8_115200";
                frm.Uloz_do_table(nazev, (TestKomunikace(usbC0, usbC1)) ? "OK" : "ERR");

                // Clears outputs and supply so the next measurement starts from the reset state.
                OdpojSignal();
            }
            /// <summary>
            /// Alternately sends a fixed 50-byte buffer on each channel at 1200 baud and shows the
            /// matching LED picture. The operator's choice in FormTestObrazek becomes the OK or ERR
            /// result.
            /// </summary>
            public static void B_RS_KONTROLA_LED()
            {
                string nazev = "B_RS_KONTROLA_LED";

                ZNastav(12, 0);
                wait.ms(1000);

                MUXNastav(MUX0.RS423_1C0rel, MUX1.RS423_12C0rel, MUX2.DAP, MUX3.NC2P, MUX4.RS423_2C0rel, MUX5.RS423_22C0rel, MUX6.NC2P, MUX7.NC2P);
                DMUXNastav(DMUX0.DA_DTERS, DMUX1.RDTCTS, DMUX2.DAP, DMUX3.NC, DMUX4.RDTCTS, DMUX5.RDTCTS, DMUX6.NC, DMUX7.NC);

                usbC0.Open_Desc(FD_PPZ148C0, 1200);
                usbC1.Open_Desc(FD_PPZ148C1, 1200);
                usbC0.SetDtr(true);
                usbC1.SetDtr(true);
                byte[] msg = new byte[] { 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165, 165 };

                // The loop counts i from 15 down to 0, giving at most 16 rounds of about one
                // second each. The first round has odd i = 15, so it shows LED2 and writes on
                // usbC1. The channels then alternate.
                double i = 15;
                FormTestObrazek frmChoice = new FormTestObrazek();
                // Focus is requested on OK before the form is first shown in the loop.
                frmChoice.btnOK.Focus();


                while (i >= 0)
                {
                    if ((i % 2) == 0)
                    {  //even
                        // The path is built from Application.StartupPath. If the picture file is
                        // absent, Image.FromFile throws FileNotFoundException and the check stops
                        // there.
                        frmChoice.pictureBox2.Image = System.Drawing.Image.FromFile(Application.StartupPath + "\\Images\\LED1.png");
                        usbC0.WriteBuf(msg, msg.Length); wait.ms(1000);
                    }
                    else
                    {
                        frmChoice.pictureBox2.Image = System.Drawing.Image.FromFile(Application.StartupPath + "\\Images\\LED2.png");
                        usbC1.WriteBuf(msg, msg.Length); wait.ms(1000);
                    }
                    // The image is assigned before Show and Refresh follows, so each round's new
                    // picture is drawn on screen.
                    frmChoice.Show();
                    i--;
                    frmChoice.pictureBox2.Refresh();
                    // hide and StopTest are checked once per round, after that round's one-second
                    // wait. A stop therefore takes effect after up to about a second.
                    if (frmChoice.hide || frm.StopTest)
                    {
                        frmChoice.Hide();
                        break;
                    }
                }
                frmChoice.Hide();
                // The stored result depends only on frmChoice.stav, whether the loop ran all 16
                // rounds or broke early.
                frm.Uloz_do_table(nazev, (frmChoice.stav ? "OK" : "ERR"));

                OdpojSignal();
            }
            /// <summary>
            /// Measures the CTS voltage without and with BINOUT3. It then runs eight loopback
            /// checks: KOM9 to KOM12 with channel 1 routed through iso positions, and KOM13 to
            /// KOM16 with a crossed iso routing.
            /// </summary>
            public static void B_RS_U_CTS_MIN()
            {
                string nazev = "B_RS_U_CTS_MIN";

                ZNastav(12, 0);
                wait.ms(1000);

                MUXNastav(MUX0.NC2P, MUX1.NC2P, MUX2.DAP, MUX3.NC2P, MUX4.Uplus12V_sens, MUX5.NC2P, MUX6.NC2P, MUX7.NC2P);
                DMUXNastav(DMUX0.NC, DMUX1.NC, DMUX2.DAP, DMUX3.NC, DMUX4.DTER_BEZ_RESIS, DMUX5.NC, DMUX6.NC, DMUX7.NC);

                MNastav(MERVST.U_DC__R_200V, 0);
                wait.ms(100);
                double Data;
                MCti(out Data);
                frm.Uloz_do_table(nazev, Data.ToString(), 2);
                frm.Uloz_do_table("B_RS_U_CTS_MAX", Data.ToString(), 2);

                nazev = "B_RS_U_CTS_ZAT_MIN";
                // Routing and meter mode stay as in the previous reading. Only BINOUT3 changes,
                // followed by a 1000 ms settle.
                BINNastav(BINPIN.BINOUT3, true);//cts3
                wait.ms(1000);
                MCti(out Data);
                frm.Uloz_do_table(nazev, Data.ToString(), 2);
                frm.Uloz_do_table("B_RS_U_CTS_ZAT_MAX", Data.ToString(), 2);
                BINNastav(BINPIN.BINOUT3, false);//cts3

                nazev = "B_RS_KOM9_2400";
                MUXNastav(MUX0.RS423_1C0rel, MUX1.RS423_12C0rel, MUX2.DAP, MUX3.NC2P, MUX4.RS423_2C0iso, MUX5.RS423_22C0rel, MUX6.NC2P, MUX7.NC2P);
                DMUXNastav(DMUX0.DA_DTERS, DMUX1.RDTCTS, DMUX2.DAP, DMUX3.NC, DMUX4.RDTCTSISO, DMUX5.RDTCTSISO, DMUX6.NC, DMUX7.NC);

                usbC0.Open_Desc(FD_PPZ148C0, 2400); usbC1.Open_Desc(FD_PPZ148C1, 2400);
                usbC0.SetDtr(true);
                // In this routing usbC1 holds DTR low while usbC0 raises it.
                usbC1.SetDtr(false);
                frm.Uloz_do_table(nazev, (TestKomunikace(usbC1, usbC0)) ? "OK" : "ERR");

                nazev = "B_RS_KOM10_2400";
                frm.Uloz_do_table(nazev, (TestKomunikace(usbC0, usbC1)) ? "OK" : "ERR");

                nazev = "B_RS_KOM11_115200";
                usbC0.Open_Desc(FD_PPZ148C0, 115200); usbC1.Open_Desc(FD_PPZ148C1, 115200);
                usbC0.SetDtr(true);
                usbC1.SetDtr(false);
                frm.Uloz_do_table(nazev, (TestKomunikace(usbC1, usbC0)) ? "OK" : "ERR");

                nazev = "B_RS_KOM12_115200";
                frm.Uloz_do_table(nazev, (TestKomunikace(usbC0, usbC1)) ? "OK" : "ERR");


                nazev = "B_RS_KOM13_2400";
                // The channel roles are crossed and both sides are routed through iso positions.
                // Both DTR lines are held low in KOM13 to KOM16.
                MUXNastav(MUX0.RS423_2C0rel, MUX1.RS423_12C0iso, MUX2.DAP, MUX3.NC2P, MUX4.RS423_1C0rel, MUX5.RS423_12C0iso, MUX6.NC2P, MUX7.NC2P);
                DMUXNastav(DMUX0.DAISO, DMUX1.RDTCTSISO, DMUX2.DAP, DMUX3.NC, DMUX4.RDTCTSISO, DMUX5.DAISO, DMUX6.NC, DMUX7.NC);

                usbC0.Open_Desc(FD_PPZ148C0, 2400); usbC1.Open_Desc(FD_PPZ148C1, 2400);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);
                frm.Uloz_do_table(nazev, (TestKomunikace(usbC1, usbC0)) ? "OK" : "ERR");

                nazev = "B_RS_KOM14_2400";
                frm.Uloz_do_table(nazev, (TestKomunikace(usbC0, usbC1)) ? "OK" : "ERR");

                nazev = "B_RS_KOM15_115200";
                usbC0.Open_Desc(FD_PPZ148C0, 115200); usbC1.Open_Desc(FD_PPZ148C1, 115200);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);
                frm.Uloz_do_table(nazev, (TestKomunikace(usbC1, usbC0)) ? "OK" : "ERR");

                nazev = "B_RS_KOM16_115200";
                frm.Uloz_do_table(nazev, (TestKomunikace(usbC0, usbC1)) ? "OK" : "ERR");

                OdpojSignal();
            }
        }
        /// <summary>
        /// B_RS_TALNELIO
        /// </summary>
        public static partial class B_RS_TALNELIO
        {
            const int repeatCom = 20;
            // Popis (description) FTDI testeru pro Tester_Open.
            const string FD_PPZ328 = "PPZ328";

            /// <summary>
            /// Runs every selected grid parameter that still lacks a measured value, with the
            /// tester open for the whole run. Tester_Close is placed in finally so it runs however
            /// the loop ends.
            /// </summary>
            public static void Parametry()
            {
                // If the cast fails, it throws before the try, when the tester has not yet been
                // opened.
                DataTable Table = (DataTable)frm.grid.DataSource;
                try
                {  //GRID /TESTBOX
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken.
                    // Otherwise the filter expression is empty.
                    DataRow[] Parametry = Table.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // This early return still passes through finally, so Tester_Close runs even
                    // though Tester_Open was never called.
                    if (Parametry == null || Parametry.Length.Equals(0)) return;

                    Tester_Open(FD_PPZ328);
                    foreach (DataRow Parametr in Parametry)
                    {
                        string p = Parametr["PARAMETR"].ToString();
                        // A row runs only if Namereno(p) gives null or empty. One call below
                        // stores values for every name in its case group, so this check keeps
                        // later rows of that group from rerunning it, as long as Namereno reports
                        // the stored values.
                        if (!string.IsNullOrEmpty(p) && string.IsNullOrEmpty(Namereno(p)))
                        {
                            // The row is highlighted before its measurement starts.
                            frm.Blikej_gridem(p);
                            // A name listed in no case matches nothing and stays unmeasured.
                            switch (p)
                            {
                                case "POLE": case "POLE_D_VYR_C": case "TESTER_VYR_C": Tester_identif(); break;
                                case "VER_DPS": VER_DPS(); break;

                                // Any name in this group starts Ivst_MIN. That method stores the
                                // 14.5 V calibration, the input current and five TP voltages in
                                // one pass.
                                case "KALIBZ0P_14_5V": case "Ivst_MIN": case "Ivst_MAX":
                                case "U0_TP7_MIN": case "U0_TP7_MAX":
                                case "U0_TP8_MIN": case "U0_TP8_MAX":
                                case "U0_TP13_MIN": case "U0_TP13_MAX":
                                case "U0_TP16_MIN": case "U0_TP16_MAX":
                                case "U0_TP17_MIN": case "U0_TP17_MAX": Ivst_MIN(); break;

                                // Any name in this group starts Ivst_zat_MIN. That method stores
                                // the same kind of set at 10 V with the ZAT load switched in.
                                case "KALIBZ0P_10V": case "Ivst_zat_MIN": case "Ivst_zat_MAX":
                                case "U_TP7_MIN": case "U_TP7_MAX":
                                case "U_TP8_MIN": case "U_TP8_MAX":
                                case "U_TP11_MIN": case "U_TP11_MAX":
                                case "U_R18_MIN": case "U_R18_MAX":
                                case "U_R21_MIN": case "U_R21_MAX":
                                case "U_TP16_MIN": case "U_TP16_MAX":
                                case "U_TP17_MIN": case "U_TP17_MAX": Ivst_zat_MIN(); break;

                                case "U_Z2_Z3_MIN": case "U_Z2_Z3_MAX": U_Z2_Z3_MIN(); break; //U_Z2_Z3
                                case "U_Z5_Z6_MIN": case "U_Z5_Z6_MAX": U_Z5_Z6_MIN(); break; //U_Z5_Z6

                                case "KALIBZ0P_5V": case "U_D4_MIN": case "U_D4_MAX":
                                case "U_D5_MIN": case "U_D5_MAX":
                                case "U_D6_MIN": case "U_D6_MAX":
                                case "U_D7_MIN": case "U_D7_MAX": U_D4_MIN(); break;

                                case "Ivst_zat2_MIN": case "Ivst_zat2_MAX":
                                case "U_R1_R2_F1_MIN": case "U_R1_R2_F1_MAX": Ivst_zat2_MIN(); break;

                                case "KALIBZ0P_19_5V": case "U_Z1_MIN": case "U_Z1_MAX": U_Z1_MIN(); break;

                                case "U_TP5_ON_MIN":
                                case "U_TP5_ON_MAX":
                                case "U_TP5_OFF_MIN":
                                case "U_TP5_OFF_MAX":
                                case "U_TP7_OFF_MIN":
                                case "U_TP7_OFF_MAX":
                                case "I_OMEZ_MIN":
                                case "I_OMEZ_MAX": U_TP5_ON_MIN(); break;



                            }
                        }
                    }
                }
                finally
                {
                    // Runs on normal completion, on the early return and when any measurement
                    // throws.
                    Tester_Close();
                }
            }

            /// <summary>
            /// Returns the tester to a reset state: all binary outputs off, supply at 0, every
            /// channel on NC except MUX6 on STEJ_NAP. It then prints a notice and waits 200 ms
            /// before the next method reprograms the hardware.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav((ushort)0);
                ZNastav(0, 0);
                MUXNastav(MUX0.NC2P, MUX1.NC2P, MUX2.NC2P, MUX3.NC2P, MUX4.NC2P, MUX5.NC2P, MUX6.STEJ_NAP, MUX7.NC2P);
                DMUXNastav(DMUX0.NC, DMUX1.NC, DMUX2.NC, DMUX3.NC, DMUX4.NC, DMUX5.NC, DMUX6.NC, DMUX7.NC);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }
            #region stejnosmerne napajeni
            /// <summary>
            /// Calibrates at 14.5 V, measures input current with BIN5 on, then reads TP7, TP8,
            /// TP13, TP16 and TP17. Each TP reading has its own routing and a 100 ms settle.
            /// </summary>
            private static void Ivst_MIN()
            {
                string nazev = "KALIBZ0P_14_5V";
                MUXNastav(MUX0.D0P, MUX1.NC2P, MUX2.NC2P, MUX3.NC2P, MUX4.NC2P, MUX5.NC2P, MUX6.STEJ_NAP, MUX7.NC2P);
                DMUXNastav(DMUX0.Tester_5V, DMUX1.NC, DMUX2.NC, DMUX3.NC, DMUX4.NC, DMUX5.NC, DMUX6.NC, DMUX7.NC);
                BINNastav((ushort)0);
                ZNastav(14.5, 0);
                MNastav(MERVST.U_DC__Raa, 0);
                // Waits 2000 ms after powering and selecting the meter mode before calibrating.
                wait.ms(2000);
                // KalibZ0q(14.5, 0.2) is stored under KALIBZ0P_14_5V. No later step in this method
                // uses the returned value.
                var KalibZ5 = KalibZ0q(14.5, 0.2);
                frm.Uloz_do_table(nazev, KalibZ5.ToString(), 3);

                //  Ivst - ampermetr zapojit serp na napajeci vstup, tester 14.5V
                nazev = "Ivst_MIN";
                // The supply is set to 14.5 V again after calibration, before BIN5 is switched in.
                ZNastav(14.5, 0);
                // BIN5 stays on for all TP readings below, until OdpojSignal clears every output.
                BINNastav(BINPIN.BIN5, true);
                MNastav(MERVST.Ip_Z_DC_A, 0);
                wait.ms(100);
                double Data;
                MCti(out Data);
                frm.Uloz_do_table(nazev, Data.ToString(), 2);
                frm.Uloz_do_table("Ivst_MAX", Data.ToString(), 2);

                //U0_TP7 - voltmetr paralelne s TP7, tester 14,5V
                nazev = "U0_TP7_MIN";
                MUXNastav(MUX0.NC2P, MUX1.NC2P, MUX2.NC2P, MUX3.TP7, MUX4.NC2P, MUX5.NC2P, MUX6.STEJ_NAP, MUX7.NC2P);
                DMUXNastav(DMUX0.NC, DMUX1.NC, DMUX2.NC, DMUX3.T7U, DMUX4.NC, DMUX5.NC, DMUX6.NC, DMUX7.NC);
                MNastav(MERVST.U_DC__Raa, 0);
                wait.ms(100);
                MCti(out Data);
                frm.Uloz_do_table(nazev, Data.ToString(), 3);
                frm.Uloz_do_table("U0_TP7_MAX", Data.ToString(), 3);

                //U0_TP8 - voltmetr paralelne s TP8, tester 14,5V
                nazev = "U0_TP8_MIN";
                // The TP8 reading reuses MUX0 on D0P, as in the calibration routing, but pairs it
                // with DMUX0 on T8U.
                MUXNastav(MUX0.D0P, MUX1.NC2P, MUX2.NC2P, MUX3.NC2P, MUX4.NC2P, MUX5.NC2P, MUX6.STEJ_NAP, MUX7.NC2P);
                DMUXNastav(DMUX0.T8U, DMUX1.NC, DMUX2.NC, DMUX3.NC, DMUX4.NC, DMUX5.NC, DMUX6.NC, DMUX7.NC);
                MNastav(MERVST.U_DC__Raa, 0);
                wait.ms(100);
                MCti(out Data);
                frm.Uloz_do_table(nazev, Data.ToString(), 3);
                frm.Uloz_do_table("U0_TP8_MAX", Data.ToString(), 3);

                //U0_TP13 - voltmetr paralelne s TP13, tester 14,5V
                nazev = "U0_TP13_MIN";
                MUXNastav(MUX0.NC2P, MUX1.NC2P, MUX2.TP13, MUX3.NC2P, MUX4.NC2P, MUX5.NC2P, MUX6.STEJ_NAP, MUX7.NC2P);
                DMUXNastav(DMUX0.NC, DMUX1.NC, DMUX2.T13U, DMUX3.NC, DMUX4.NC, DMUX5.NC, DMUX6.NC, DMUX7.NC);
                MNastav(MERVST.U_DC__Raa, 0);
                wait.ms(100);
                MCti(out Data);
                frm.Uloz_do_table(nazev, Data.ToString(), 3);
                frm.Uloz_do_table("U0_TP13_MAX", Data.ToString(), 3);

                //U0_TP16 - voltmetr paralelne s TP16, tester 14,5V
                nazev = "U0_TP16_MIN";
                MUXNastav(MUX0.NC2P, MUX1.NC2P, MUX2.NC2P, MUX3.NC2P, MUX4.TP16, MUX5.NC2P, MUX6.STEJ_NAP, MUX7.NC2P);
                DMUXNastav(DMUX0.NC, DMUX1.NC, DMUX2.NC, DMUX3.NC, DMUX4.T16U, DMUX5.NC, DMUX6.NC, DMUX7.NC);
                MNastav(MERVST.U_DC__Raa, 0);
                wait.ms(100);
                MCti(out Data);
                frm.Uloz_do_table(nazev, Data.ToString(), 3);
                frm.Uloz_do_table("U0_TP16_MAX", Data.ToString(), 3);

                //U0_TP17 - voltmetr paralelne s TP17, tester 14,5V
                nazev = "U0_TP17_MIN";
                MUXNastav(MUX0.NC2P, MUX1.NC2P, MUX2.NC2P, MUX3.NC2P, MUX4.NC2P, MUX5.NC2P, MUX6.STEJ_NAP, MUX7.TP17);
                DMUXNastav(DMUX0.NC, DMUX1.NC, DMUX2.NC, DMUX3.NC, DMUX4.NC, DMUX5.NC, DMUX6.NC, DMUX7.T17U);
                MNastav(MERVST.U_DC__Raa, 0);
                wait.ms(100);
                MCti(out Data);
                frm.Uloz_do_table(nazev, Data.ToString(), 3);
                frm.Uloz_do_table("U0_TP17_MAX", Data.ToString(), 3);

                OdpojSignal();
            }
            /// <summary>
            /// Follows the same pattern as Ivst_MIN at 10 V: calibration, input current with BIN5
            /// and ZAT on, then TP7, TP8, TP11, R18, R21, TP16 and TP17 voltages.
            /// </summary>
            private static void Ivst_zat_MIN()
            {
                string nazev = "KALIBZ0P_10V";
                MUXNastav(MUX0.D0P, MUX1.NC2P, MUX2.NC2P, MUX3.NC2P, MUX4.NC2P, MUX5.NC2P, MUX6.STEJ_NAP, MUX7.NC2P);
                DMUXNastav(DMUX0.Tester_5V, DMUX1.NC, DMUX2.NC, DMUX3.NC, DMUX4.NC, DMUX5.NC, DMUX6.NC, DMUX7.NC);
                BINNastav((ushort)0);
                ZNastav(10, 0);
                MNastav(MERVST.U_DC__Raa, 0);
                wait.ms(2000);
                // KalibZ0q(10, 0.2) is stored under KALIBZ0P_10V, after the same 2000 ms settle as
                // at 14.5 V.
                var KalibZ5 = KalibZ0q(10, 0.2);
                frm.Uloz_do_table(nazev, KalibZ5.ToString(), 3);

                nazev = "Ivst_zat_MIN";
                ZNastav(10, 0);
                BINNastav(BINPIN.BIN5, true);
                // ZAT is switched on 500 ms after BIN5. Both stay on for every reading below until
                // OdpojSignal.
                wait.ms(500);
                BINNastav(BINPIN.ZAT, true);
                MNastav(MERVST.Ip_Z_DC_A, 0);
                wait.ms(100);
                double Data;
                MCti(out Data);
                frm.Uloz_do_table(nazev, Data.ToString(), 2);
                frm.Uloz_do_table("Ivst_zat_MAX", Data.ToString(), 2);

                //U_TP7 - voltmetr paralelne s TP7, tester 10V
                nazev = "U_TP7_MIN";
                MUXNastav(MUX0.NC2P, MUX1.NC2P, MUX2.NC2P, MUX3.TP7, MUX4.NC2P, MUX5.NC2P, MUX6.STEJ_NAP, MUX7.NC2P);
                DMUXNastav(DMUX0.NC, DMUX1.NC, DMUX2.NC, DMUX3.T7U, DMUX4.NC, DMUX5.NC, DMUX6.NC, DMUX7.NC);
                MNastav(MERVST.U_DC__Raa, 0);
                wait.ms(100);
                MCti(out Data);
                frm.Uloz_do_table(nazev, Data.ToString(), 3);
                frm.Uloz_do_table("U_TP7_MAX", Data.ToString(), 3);

                //U_TP8 - voltmetr paralelne s TP8, tester 10V
                nazev = "U_TP8_MIN";
                MUXNastav(MUX0.D0P, MUX1.NC2P, MUX2.NC2P, MUX3.NC2P, MUX4.NC2P, MUX5.NC2P, MUX6.STEJ_NAP, MUX7.NC2P);
                DMUXNastav(DMUX0.T8U, DMUX1.NC, DMUX2.NC, DMUX3.NC, DMUX4.NC, DMUX5.NC, DMUX6.NC, DMUX7.NC);
                MNastav(MERVST.U_DC__Raa, 0);
                wait.ms(100);
                MCti(out Data);
                // TP8, TP11, TP16 and TP17 use 2 as the last Uloz_do_table argument, while R18,
                // R21 and TP7 use 3.
                frm.Uloz_do_table(nazev, Data.ToString(), 2);
                frm.Uloz_do_table("U_TP8_MAX", Data.ToString(), 2);

                //U_TP11 - voltmetr paralelne s TP11, tester 10V
                nazev = "U_TP11_MIN";
                MUXNastav(MUX0.NC2P, MUX1.NC2P, MUX2.NC2P, MUX3.NC2P, MUX4.NC2P, MUX5.NC2P, MUX6.STEJ_NAP, MUX7.TP11);
                DMUXNastav(DMUX0.NC, DMUX1.NC, DMUX2.NC, DMUX3.NC, DMUX4.NC, DMUX5.NC, DMUX6.NC, DMUX7.T11U);
                MNastav(MERVST.U_DC__Raa, 0);
                wait.ms(100);
                MCti(out Data);
                frm.Uloz_do_table(nazev, Data.ToString(), 2);
                frm.Uloz_do_table("U_TP11_MAX", Data.ToString(), 2);

                //U_R18 - voltmetr paralelne s R18, tester 10V
                nazev = "U_R18_MIN";
                MUXNastav(MUX0.R18, MUX1.NC2P, MUX2.NC2P, MUX3.NC2P, MUX4.NC2P, MUX5.NC2P, MUX6.NC2P, MUX7.TP11);
                DMUXNastav(DMUX0.NC, DMUX1.NC, DMUX2.NC, DMUX3.NC, DMUX4.NC, DMUX5.NC, DMUX6.NC, DMUX7.T11U);
                MNastav(MERVST.U_DC__Raa, 0);
                wait.ms(100);
                MCti(out Data);
                frm.Uloz_do_table(nazev, Data.ToString(), 3);
                frm.Uloz_do_table("U_R18_MAX", Data.ToString(), 3);

                //U_R21 - voltmetr paralelne s R21, tester 10V
                nazev = "U_R21_MIN";
                MUXNastav(MUX0.NC2P, MUX1.NC2P, MUX2.T11, MUX3.NC2P, MUX4.R21, MUX5.NC2P, MUX6.NC2P, MUX7.NC2P);
                DMUXNastav(DMUX0.NC, DMUX1.NC, DMUX2.T7U, DMUX3.NC, DMUX4.T11U, DMUX5.NC, DMUX6.NC, DMUX7.NC);
                MNastav(MERVST.U_DC__Raa, 0);
                wait.ms(100);
                MCti(out Data);
                frm.Uloz_do_table(nazev, Data.ToString(), 3);
                frm.Uloz_do_table("U_R21_MAX", Data.ToString(), 3);

                //U_TP16 - voltmetr paralelne s TP16, tester 10V
                nazev = "U_TP16_MIN";
                MUXNastav(MUX0.NC2P, MUX1.NC2P, MUX2.NC2P, MUX3.NC2P, MUX4.TP16, MUX5.NC2P, MUX6.STEJ_NAP, MUX7.NC2P);
                DMUXNastav(DMUX0.NC, DMUX1.NC, DMUX2.NC, DMUX3.NC, DMUX4.T16U, DMUX5.NC, DMUX6.NC, DMUX7.NC);
                MNastav(MERVST.U_DC__Raa, 0);
                wait.ms(100);
                MCti(out Data);
                frm.Uloz_do_table(nazev, Data.ToString(), 2);
                frm.Uloz_do_table("U_TP16_MAX", Data.ToString(), 2);

                //U_TP17 - voltmetr paralelne s TP17, tester 10V
                nazev = "U_TP17_MIN";
                MUXNastav(MUX0.NC2P, MUX1.NC2P, MUX2.NC2P, MUX3.NC2P, MUX4.NC2P, MUX5.NC2P, MUX6.STEJ_NAP, MUX7.TP17);
                DMUXNastav(DMUX0.NC, DMUX1.NC, DMUX2.NC, DMUX3.NC, DMUX4.NC, DMUX5.NC, DMUX6.NC, DMUX7.T17U);
                MNastav(MERVST.U_DC__Raa, 0);
                wait.ms(100);
                MCti(out Data);
                frm.Uloz_do_table(nazev, Data.ToString(), 2);
                frm.Uloz_do_table("U_TP17_MAX", Data.ToString(), 2);

                OdpojSignal();
            }
            /// <summary>
            /// Reads the voltage across the Z2_Z3 path at 13 V and stores it under both its MIN and
            /// MAX names.
            /// </summary>
            private static void U_Z2_Z3_MIN()
            {
                string nazev = "U_Z2_Z3_MIN";
                MUXNastav(MUX0.NC2P, MUX1.NC2P, MUX2.NC2P, MUX3.NC2P, MUX4.NC2P, MUX5.NC2P, MUX6.STEJ_NAP, MUX7.TP11);
                DMUXNastav(DMUX0.NC, DMUX1.NC, DMUX2.NC, DMUX3.NC, DMUX4.NC, DMUX5.NC, DMUX6.NC, DMUX7.T11U);
                ZNastav(13, 0);
                // All binary outputs are cleared first, so Z2_Z3 is the only one on during the
                // reading.
                BINNastav((ushort)0);                            //Kontrola polarity zenerovych diod na vystupu z magnetovalvy: 
                BINNastav(BINPIN.Z2_Z3, true);                   //napeti na kontaktech 9 a 15 drivopisu musi z davat napeti, ktere je 
                MNastav(MERVST.U_DC__Raa, 0);                    //doplnek napajeciho napeti na R19 (napajeci napeti 13 V mínus spád na R19  ~= 8,8V)
                // Waits 1000 ms after switching Z2_Z3, longer than the 100 ms used for readings on
                // an unchanged setup.
                wait.ms(1000);
                double Data;
                MCti(out Data);
                frm.Uloz_do_table(nazev, Data.ToString(), 2);
                frm.Uloz_do_table("U_Z2_Z3_MAX", Data.ToString(), 2);

                OdpojSignal();
            }

            #endregion

        }
    }
}
