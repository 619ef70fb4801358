/*
 * Holds two test sequences for the tester: one for a board with a GSM module, and one for a modem
 * board on a needle bed. Each Parametry reads the rows of the grid's data table, opens the tester
 * and USB serial ports, walks the rows and calls the routine matching each PARAMETR name. A
 * finally block closes the tester. Measuring routines share one pattern: set the source with
 * ZNastav, route MUXNastav and DMUXNastav, choose a range with MNastav, set a BINNastav bit, wait
 * for a value, clear the bits and store the result. The modem class also checks that a board is in
 * the needle bed and provides power-up helpers that the dispatcher calls before modem routines.
 */
using System;
using System.Data;
using System.IO.Ports;
using System.Windows.Forms;
using FTD2XX_NET;
using Tester;



namespace Testovani
{
    internal static partial class Testy
    {
        /// <summary>
        /// Testovací procedury pro tester Maxima Elcor verze G03 s GSM modulem
        /// </summary>
        public static class maxiElcor_d_GSM
        {
            /// <summary>
            /// Returns without testing when no rows are selected; the finally block still runs
            /// Tester_Close in that case. Otherwise it opens the tester as PPZ176 and both USB
            /// ports at 115200 before the loop, so every routine below can use them.
            /// </summary>
            public static void Parametry()
            {
                System.Data.DataTable dt = (System.Data.DataTable)frm.grid.DataSource;                      //vyberu prvky k testu
                try
                {
                // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken; when it
                // is hidden, the empty filter selects every row.
                DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                if ((rows == null) || (rows.Length.Equals(0))) return;

                Testy.Tester_Open("PPZ176", 10);
                usbC0.Open_Desc("PPZ148C0", 115200);
                usbC1.Open_Desc("PPZ148C1", 115200);

                foreach (DataRow row in rows) //projedu všechny testy
                {
                    string nazev = row["PARAMETR"].ToString();
                    if (nazev == "") continue;
                    // A row is skipped when its name is empty or Namereno returns a non-empty
                    // string for it. Several names map to one routine, and that routine writes
                    // both of its rows in one call.
                    if (!string.IsNullOrEmpty(Namereno(nazev))) continue;
                    frm.Blikej_gridem(nazev);
                        // There is no default branch, so names not listed here do nothing.
                        switch (nazev)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C": Tester_identif(); break;

                            case "VER_DPS": VER_DPS(); break;
                            case "IKL": IKL(); break;
                            case "UNAP_28_MIN": case "UNAP_28_MAX": UNAP_28(); break;
                            case "IZM0_MIN": case "IZM0_MAX": IZM0(); break;
                            case "IZM1_MIN": case "IZM1_MAX": IZM1(); break;
                            case "UZM_MIN": case "UZM_MAX": UZM(); break;
                            case "I1W": I1W(); break;
                            case "U1W_MIN": case "U1W_MAX": U1W(); break;
                            case "ON_MODEM": ON_MODEM(); break;
                            case "COM_TXD": case "COM_RXD": COM_TXD_RXD(); break;
                            case "COM_RMS_TXD1": COM_RXD_MOD_SER(); break; //na dps od V02.02.05 nahrazeno spárovaným portem COM5+COM6
                            case "COM_RMS_TRM": COM_RXD_MOD_SER_TXD_RXD_MOD(); break;
                        }                    
                }
            }
            finally { Tester_Close(); }
        }
            /// <summary>
            /// Powers with 3.6 on the Ip range and sets bit 0 (0x01) while CekejNaIntervalPrumer
            /// waits for the IKL value. The bits are cleared before the result is stored.
            /// </summary>
            private static void IKL()
            {
                string nazev = "IKL";
                double U = 0;
                ZNastav(3.6, 0); MUXNastav(MUX0.VSS, MUX1.VBAT, MUX2.FREE, MUX3.FREE, MUX4.FREE, MUX5.FREE, MUX6.FREE, MUX7.FREE); DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0); MNastav(MERVST.Ip, 0); //nastavim mereni

                BINNastav(0x01); CekejNaIntervalPrumer(nazev, out U, 100, 3, 200, 5000, 1000); BINNastav(0x00);
                frm.Uloz_do_table(nazev, U.ToString(), 3);
            }
            /// <summary>
            /// Same bit 0 switching as IKL, but measured on the U_1k range through
            /// CekejNaIntervalPrumerMin and stored under both UNAP_28 rows.
            /// </summary>
            private static void UNAP_28()
            {
                string nazev = "UNAP_28_MIN";
                double U = 0;
                ZNastav(3.6, 0); MUXNastav(MUX0.VSS, MUX1.FREE, MUX2.SER_SB, MUX3.FREE, MUX4.FREE, MUX5.FREE, MUX6.ANA_UDC, MUX7.FREE); DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0); MNastav(MERVST.U_1k, 0); //nastavim mereni

                BINNastav(0x01); CekejNaIntervalPrumerMin(nazev, out U, 3, 200, 5000, 1000); BINNastav(0x00);
                frm.Uloz_do_table(nazev, U.ToString(), 3);
                frm.Uloz_do_table("UNAP_28_MAX", U.ToString(), 3);
            }
            /// <summary>
            /// IZM0 and IZM1 differ only in the input routed to MUX3 (SER_SB or SER_SA) and the
            /// current range (Ip_1 or Ip_2). Both use source (0, 4) and bit 2 (0x04).
            /// </summary>
            private static void IZM0()
            {
                string nazev = "IZM0_MIN";
                double U = 0;
                ZNastav(0, 4); MUXNastav(MUX0.VSS, MUX1.FREE, MUX2.FREE, MUX3.SER_SB, MUX4.FREE, MUX5.FREE, MUX6.ANA_UDC, MUX7.FREE); DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0); MNastav(MERVST.Ip_1, 0); //nastavim mereni

                BINNastav(0x04); CekejNaIntervalPrumerMin(nazev, out U, 3, 200, 5000, 1000); BINNastav(0x00);
                frm.Uloz_do_table(nazev, U.ToString(), 3);
                frm.Uloz_do_table("IZM0_MAX", U.ToString(), 3);
            }
            private static void IZM1()
            {
                string nazev = "IZM1_MIN";
                double U = 0;
                ZNastav(0, 4); MUXNastav(MUX0.VSS, MUX1.FREE, MUX2.FREE, MUX3.SER_SA, MUX4.FREE, MUX5.FREE, MUX6.ANA_UDC, MUX7.FREE); DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0); MNastav(MERVST.Ip_2, 0); //nastavim mereni

                BINNastav(0x04); CekejNaIntervalPrumerMin(nazev, out U, 3, 200, 5000, 1000); BINNastav(0x00);
                frm.Uloz_do_table(nazev, U.ToString(), 3);
                frm.Uloz_do_table("IZM1_MAX", U.ToString(), 3);
            }
            /// <summary>
            /// Same routing as IZM0, but with source (0, 10) and the U_1k range, so the same output
            /// is read as a voltage.
            /// </summary>
            private static void UZM()
            {
                string nazev = "UZM_MIN";
                double U = 0;
                ZNastav(0, 10); MUXNastav(MUX0.VSS, MUX1.FREE, MUX2.FREE, MUX3.SER_SB, MUX4.FREE, MUX5.FREE, MUX6.ANA_UDC, MUX7.FREE); DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0); MNastav(MERVST.U_1k, 0); //nastavim mereni

                BINNastav(0x04); CekejNaIntervalPrumerMin(nazev, out U, 3, 200, 5000, 1000); BINNastav(0x00);
                frm.Uloz_do_table(nazev, U.ToString(), 3);
                frm.Uloz_do_table("UZM_MAX", U.ToString(), 3);
            }
            /// <summary>
            /// Routes DMUX channel 2 on MUX3 with the Ip_1 range and bit 1 (0x02). The fixed 5000
            /// ms delay runs before CekejNaIntervalPrumer starts, so this test always takes at
            /// least five seconds.
            /// </summary>
            private static void I1W()
            {
                string nazev = "I1W";
                double U = 0;
                ZNastav(0, 4); MUXNastav(MUX0.VSS, MUX1.FREE, MUX2.FREE, MUX3.SER_SB, MUX4.FREE, MUX5.FREE, MUX6.ANA_UDC, MUX7.FREE); DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0); MNastav(MERVST.Ip_1, 0); //nastavim mereni

                BINNastav(0x02); wait.ms(5000); //na dps od V02.02.03 se alarm1w vypíná do 1s po zapmutí klavesy, proto 5s čekání
                CekejNaIntervalPrumer(nazev, out U, 1, 3, 200, 5000, 1000); BINNastav(0x00);
                frm.Uloz_do_table(nazev, U.ToString(), 3);
            }
            /// <summary>
            /// Voltage counterpart of I1W: same routing and bit 1, source (0, 10), U_1k range,
            /// stored under both U1W rows.
            /// </summary>
            private static void U1W()
            {
                string nazev = "U1W_MIN";
                double U = 0;
                ZNastav(0, 10); MUXNastav(MUX0.VSS, MUX1.FREE, MUX2.FREE, MUX3.SER_SB, MUX4.FREE, MUX5.FREE, MUX6.ANA_UDC, MUX7.FREE); DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0); MNastav(MERVST.U_1k, 0); //nastavim mereni

                BINNastav(0x02); CekejNaIntervalPrumerMin(nazev, out U, 3, 200, 5000, 1000); BINNastav(0x00);
                frm.Uloz_do_table(nazev, U.ToString(), 3);
                frm.Uloz_do_table("U1W_MAX", U.ToString(), 3);
            }
            /// <summary>
            /// Counts failed checks in i. With SWITCH0 routed, the reading must fall between -0.2
            /// and 0.8; with SWITCH1, between 2.4 and 5. Both checks always run, so i ends at 0, 1
            /// or 2, and any non-zero count stores ERR.
            /// </summary>
            private static void ON_MODEM()
            {
                string nazev = "ON_MODEM";
                double U = 0; int i = 0;
                // Bit 0 stays set across both checks and is cleared only after the second one.
                ZNastav(3.6, 3.3); DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0); MNastav(MERVST.U_1k, 0);
                BINNastav(0x01);

                MUXNastav(MUX0.VSS, MUX1.VBAT, MUX2.SWITCH0, MUX3.SER_SB, MUX4.FREE, MUX5.FREE, MUX6.ANA_UDC, MUX7.FREE);
                if (!CekejNaInterval(out U, (-0.2), 0.8, 200, 4000)) i++;
                MUXNastav(MUX0.VSS, MUX1.VBAT, MUX2.SWITCH1, MUX3.SER_SB, MUX4.FREE, MUX5.FREE, MUX6.ANA_UDC, MUX7.FREE);
                if (!CekejNaInterval(out U, 2.4, 5, 200, 4000)) i++;
                BINNastav(0x00);
                frm.Uloz_do_table(nazev, i.Equals(0) ? "OK" : "ERR", 3);
            }
            /// <summary>
            /// Sends through usbC0 and checks receipt on usbC1 for COM_TXD, then the reverse
            /// direction for COM_RXD, with the same routing for both. Each direction is stored
            /// separately as OK or ERR.
            /// </summary>
            private static void COM_TXD_RXD()
            {
                string nazev = "COM_TXD";
                ZNastav(3.6, 3.3);
                BINNastav(0x01);
                MUXNastav(MUX0.TXD_SER_0, MUX1.TXD_SER_1, MUX2.FREE, MUX3.FREE, MUX4.TXD_SER_1, MUX5.TXD_SER_0, MUX6.ANA_UDC, MUX7.FREE);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                // The two-argument form of Uloz_do_table is used here, unlike the three-argument
                // calls in the measuring routines.
                frm.Uloz_do_table(nazev, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                nazev = "COM_RXD";
                frm.Uloz_do_table(nazev, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");

                BINNastav(0x00);
            }
            /// <summary>
            /// Returns before touching the tester when HeliosVER_DPS reports below 5, so the
            /// COM_RMS_TXD1 row gets no value.
            /// </summary>
            private static void COM_RXD_MOD_SER()//V02.02.04 doplnen test - posíláni do RxD COM1, čtení z RxD COM2
            {
                string nazev = "COM_RMS_TXD1";
                if (HeliosVER_DPS() < 5) return;//od 5 verze DPS
                ZNastav(3.6, 3.3);
                BINNastav(0x01);
                MUXNastav(MUX0.TXD_SER_0, MUX1.FREE, MUX2.FREE, MUX3.FREE, MUX4.FREE, MUX5.TXD_SER_1, MUX6.ANA_UDC, MUX7.FREE);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                frm.Uloz_do_table(nazev, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");
                BINNastav(0x00);
            }
            /// <summary>
            /// Same routing and early return as COM_RXD_MOD_SER; the only difference is the sixth
            /// DMUX value set to 1.
            /// </summary>
            private static void COM_RXD_MOD_SER_TXD_RXD_MOD()//V02.02.04 doplnen test - posíláni do RxD COM1, čtení z RxD COM2 a pak odeslání do TxD COM2 a čtení z RxD COM1 -= vlastní RS a přímá propojka
            {
                string nazev = "COM_RMS_TRM";
                if (HeliosVER_DPS() < 5) return;//od 5 verze DPS
                ZNastav(3.6, 3.3);
                BINNastav(0x01);
                MUXNastav(MUX0.TXD_SER_0, MUX1.FREE, MUX2.FREE, MUX3.FREE, MUX4.FREE, MUX5.TXD_SER_1, MUX6.ANA_UDC, MUX7.FREE);
                DMUXNastav(1, 0, 0, 0, 0, 1, 0, 0);//bK je DC-RXD, tím se přes něj pošle odpověď z RxD COM2 do TxD COM1
                frm.Uloz_do_table(nazev, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");
                BINNastav(0x00);
            }
        }
        /// <summary>
        /// Testovací procedury pro tester Maxima Elcor verze G03 s modemem, testy s jehlovým polem
        /// </summary>
        public static partial class maxiElcor_d_modemu
        {
            /// <summary>
            /// How the tester opens depends on checkBoxProgModem. When checked, only the tester and
            /// usbC0 are opened and no board check is made. Otherwise the tester opens as PPZ191
            /// and CekejDeska must return true; if not, a message is printed and an exception ends
            /// the run, with Tester_Close still called by the finally block.
            /// </summary>
            public static void Parametry()
            {
                System.Data.DataTable dt = (System.Data.DataTable)frm.grid.DataSource;                    //vyberu prvky k testu
                try
                {
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if ((rows == null) || (rows.Length.Equals(0))) return;

                    if (frm.checkBoxProgModem.Checked)
                    {
                        Testy.Tester_Open_only();
                        usbC0.Open_Desc("PPZ148C0", 115200);
                    }
                    else
                    {
                        Testy.Tester_Open("PPZ191", 10);
                        usbC0.Open_Desc("PPZ148C0", 115200);
                        if(!CekejDeska())
                        {
                            MonitorPrint("\r\nDPS do jehlového pole nezaložena");
                            throw new Exception("DPS do jehlového pole nezaložena");
                        }
                    }

                    foreach (DataRow row in rows) //projedu všechny testy
                    {
                        string nazev = row["PARAMETR"].ToString();
                        if (nazev == "") continue;
                        if (!string.IsNullOrEmpty(Namereno(nazev))) continue;
                        frm.Blikej_gridem(nazev);
                        switch (nazev)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C": Tester_identif(); break;

                            case "VER_DPS": VER_DPS(); break;
                            case "IKL_OFF": IKL_OFF(); break;
                            // Modem routines get their power routine first and a suffix that
                            // selects which set of rows they serve: empty, _2 or _SERV_2.
                            // PROG_MODEM and IMEI share one call.
                            case "PROG_MODEM": case "IMEI": NapajeniModemuOn(); PROG_MODEM(""); break;
                            case "PROG_MODEM_2": NapajeniModemu2On(); PROG_MODEM("_2"); break;
                            case "IKL_ON_MIN": case "IKL_ON_MAX": IKL_ON(); break;
                            case "IKL_ON_RESET_MIN": case "IKL_ON_RESET_MAX": IKL_ON_RESET(); break;
                            case "U7_38_MIN": case "U7_38_MAX": U7_38(); break;
                            case "U7_38Z_MIN": case "U7_38Z_MAX": U7_38Z(); break;
                            case "IIN7Z_MIN": case "IIN7Z_MAX": IIN7Z(); break;
                            case "IZKRAT7_MIN": case "IZKRAT7_MAX": IZKRAT7(); break;
                            case "dU7_MIN": case "dU7_MAX": dU7(); break;
                            case "U12_38_MIN": case "U12_38_MAX": U12_38(); break;
                            case "U12_38Z_MIN": case "U12_38Z_MAX": U12_38Z(); break;
                            case "IIN12Z_MIN": case "IIN12Z_MAX": IIN12Z(); break;
                            case "IZKRAT12_MIN": case "IZKRAT12_MAX": IZKRAT12(); break;
                            case "dU12_MIN": case "dU12_MAX": dU12(); break;
                            case "U_TP3_MIN":case "U_TP3_MAX": U_TP3(); break;
                            case "IKL2_OFF": IKL2_OFF(); break;
                            case "IKL2_ON_MIN": case "IKL2_ON_MAX": IKL2_ON(); break;
                            case "IKL2_ON_RESET_MIN": case "IKL2_ON_RESET_MAX": IKL2_ON_RESET(); break;
                            case "U_TP4_0_MIN": case "U_TP4_0_MAX": case "U_TP4_1_MIN": case "U_TP4_1_MAX": U_TP4(); break;
                            case "U_TP8_0_MIN": case "U_TP8_0_MAX": case "U_TP8_1_MIN": case "U_TP8_1_MAX": U_TP8(); break;
                            case "U_TP7_MIN":case "U_TP7_MAX": U_TP7(); break;
                            case "U7_TP5_MIN": case "U7_TP5_MAX": U7_TP5(); break;
                            case "U7_TP5Z_MIN": case "U7_TP5Z_MAX": U7_TP5Z(); break;
                            case "IIN7Z_2_MIN": case "IIN7Z_2_MAX": IIN7Z_2(); break;
                            case "IZKRAT7_2_MIN": case "IZKRAT7_2_MAX": IZKRAT7_2(); break;
                            case "dU7_2_MIN": case "dU7_2_MAX": dU7_2(); break;
                            case "U4_38_2_MIN": case "U4_38_2_MAX": U4_38_2(); break;
                            case "U4_38Z_2_MIN": case "U4_38Z_2_MAX": U4_38Z_2(); break;
                            case "IIN4Z_2_MIN": case "IIN4Z_2_MAX": IIN4Z_2(); break;
                            case "dU4_2_MIN": case "dU4_2_MAX": dU4_2(); break;
                            case "BAT_ERR2_1": case "BAT_ERR2_0": BAT_ERR2(); break;
                            case "LED_MODEM_MIN": case "LED_MODEM_MAX": LED_MODEM(); break;
                            case "U4_38_MIN": case "U4_38_MAX": U4_38(); break;
                            case "U4_38Z_MIN": case "U4_38Z_MAX": U4_38Z(); break;
                            case "IIN4Z_MIN": case "IIN4Z_MAX": IIN4Z(); break;
                            case "dU4_MIN": case "dU4_MAX": dU4(); break;
                            case "BAT_ERR_1": case "BAT_ERR_0": BAT_ERR(); break;
                            case "MODEM_RXTX_4800": case "MODEM_RXTX_38400": NapajeniModemuOn();MODEM_RXTX(""); break;
                            case "MODEM_RXTX_4800_2": case "MODEM_RXTX_38400_2": NapajeniModemu2On();MODEM_RXTX("_2"); break;
                            case "MODEM_RXTX_4800_SERV_2": case "MODEM_RXTX_38400_SERV_2": NapajeniModemuServ2On();MODEM_RXTX("_SERV_2"); break;
                            case "VER_SW_MODEM": NapajeniModemuOn(); VER_SW_MODEM(""); break;
                            case "VER_SW_MODEM_2": NapajeniModemu2On(); VER_SW_MODEM("_2"); break;
                        }
                    }
                }
                finally { Tester_Close(); }
            }
            /// <summary>
            /// Reads the needle A voltage once on the U_500 range and returns true for any value
            /// below 20. A reading of 20 or more returns false, which makes Parametry throw.
            /// </summary>
            private static bool CekejDeska()
            {
                double U;
                MUXNastav(MUX0.VSS, MUX1.FREE, MUX2.FREE, MUX3.FREE, MUX4.FREE, MUX5.CLAVIATURA_AD, MUX6.JEHLA_A, MUX7.FREE);
                DMUXNastav(0, 0, 0, 0, 0, 7, 2, 0);
                MNastav(MERVST.U_500 , 0); //nastavim mereni jehla A
                MCti(out U);
                //pokud může být pod jehlami U(VSS) pak je deska false
                return U < 20 ;
            }
            /// <summary>
            /// Applies U, waits 1000 ms, reads the value back and corrects the setpoint once by the
            /// error. For example, with U = 3.6 and a reading of 3.5 the source is set to 3.6 + 0.1
            /// = 3.7. No second reading checks the correction. When zatez is true, MUX2 also routes
            /// JEHLA_VBAT.
            /// </summary>
            private static void NapajeniKalibrovane(double U, bool zatez)
            {
                MUXNastav(MUX0.FREE, MUX1.FREE, zatez ? MUX2.JEHLA_VBAT : MUX2.FREE, MUX3.VSS_ZDROJ_M, MUX4.TP1, MUX5.VBAT, MUX6.ANA_UDC, MUX7.FREE);
                DMUXNastav(0, 0, 0, 3, 0, 6, 2, 0);
                MNastav(MERVST.U_1k, 0); ZNastav(U, 0);
                wait.ms(1000);
                
                double uzM;
                MCti(out uzM);
                uzM = U + (U - uzM); ZNastav(uzM, 0);
            }

            /// <summary>
            /// Powers the modem in one of two ways depending on checkBoxProgModem, matching the
            /// opening choice made in Parametry.
            /// </summary>
            private static void NapajeniModemuOn()
            {
            //pokud je test modemu zapojeny na tester s jehlovým polem (s možností naprogramovat modem)
            if (frm.checkBoxProgModem.Checked)
            {
                 // bP - /Q0  ON   modem
                 // nepoužito: bT - E1 , napětí také na TP4
                ZNastav(7.2, 3.3);
                // In programming mode the switch goes to SWITCH0 for one second, then to SWITCH1,
                // with 3.3 as the second source value.
                MUXNastav(MUX0.TP4, MUX1.TP3, MUX2.SWITCH0, MUX3.FREE, MUX4.FREE, MUX5.FREE, MUX6.FREE, MUX7.FREE);
                wait.s(1);

                MUXNastav(MUX0.TP4, MUX1.TP3, MUX2.SWITCH1, MUX3.FREE, MUX4.FREE, MUX5.FREE, MUX6.FREE, MUX7.FREE);
            }
            //pokud se test modemu neprogramuje ISP programátorem jako u tester s jehlovým polem - ale připojí se programovací kabel a prgosoftem
            else
            {
                // bP - /Q0  ON   modem
                // nepoužito: bT - E1 , napětí také na TP4                
                ZNastav(7.2, 0);
                // Without programming mode the second source value is 0, TP3 and TP4 swap between
                // MUX0 and MUX1, and the demultiplexer is set to all zeros.
                MUXNastav(MUX0.TP3, MUX1.TP4, MUX2.FREE, MUX3.FREE, MUX4.TP1, MUX5.FREE, MUX6.ANA_UDC, MUX7.FREE);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
            }
        }
        }
    }
}
