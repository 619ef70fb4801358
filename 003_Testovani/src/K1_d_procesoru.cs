using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Telves.Comms.Core.Drivers.PelmelioII;

using Tester;
using PELMELIO;


namespace Testovani
{
    static partial class Testy
    {
        public static partial class K1_d_procesoru
        {
            private static void VystupAnalog()
            {
                string paramerametr = "I_3.7_MIN";
                double result = 0;

                if (formObrazek != null)
                    formObrazek = null;

                Testy.MUXNastav(MUX0.Prazdne
                     , MUX1.Prazdne
                     , MUX2.ANALOG
                     , MUX3.Prazdne
                     , MUX4.MUX4_POMOCNY
                     , MUX5.Prazdne
                     , MUX6.Prazdne
                     , MUX7.Prazdne);

                // Demultiplexer channel 1 on output 2 matches MUX2.ANALOG selected just above. The
                // two settings change together.
                Testy.DMUXNastav(0, 0, 1
                           , 0, 0, 0, 0, 0);

                Testy.MNastav(MERVST.PROUD);

                Testy.ZNastav(0, 12);

                wait.ms(500);


                Testy.BINNastav(33);

                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.Výstraha);
                Testy.frm.textBoxResult.Text = "Nastav analog výstup (DATCOM.exe)";
                Testy.frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.Výstraha);

                Testy.MonitorPrint("\r\nNastav analog výstup (DATCOM.exe)");
                // The operator sets the analog output externally and confirms from a picture. Each
                // of the three steps uses its own image (K1_7, K1_8, K1_9), and the order must
                // match I_3.7, I_10, I_23.
                formObrazek = new FormObrazek("Nastav analog výstup (DATCOM.exe)", Application.StartupPath + "\\Images\\K1_7.jpg");
                formObrazek.ShowDialog();
                // Closing or cancelling the picture dialog without confirming aborts the whole
                // test with an exception. No result is written for this current step.
                if (!formObrazek.stav) throw new Exception("ERR nastav analog výstup (DATCOM.exe)");

                // The acknowledgement tone is played only after the operator confirms, right
                // before the measurement.
                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.PonechatStisknuto);
                // One reading fills both the MIN and MAX rows, so the limit check against both
                // bounds happens wherever those rows are evaluated.
                Testy.CekejNaInterval(paramerametr, out result, 3, 100, 2000, 300);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("I_3.7_MAX", result.ToString(), 3);

                paramerametr = "I_10_MIN";
                if (formObrazek != null)
                    formObrazek = null;

                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.Výstraha);
                Testy.frm.textBoxResult.Text = "Nastav analog výstup (DATCOM.exe)";
                Testy.frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.Výstraha);

                Testy.MonitorPrint("\r\nNastav analog výstup (DATCOM.exe)");
                formObrazek = new FormObrazek("Nastav analog výstup (DATCOM.exe)", Application.StartupPath + "\\Images\\K1_8.jpg");
                formObrazek.ShowDialog();
                if (!formObrazek.stav) throw new Exception("ERR nastav analog výstup (DATCOM.exe)");

                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.PonechatStisknuto);
                Testy.CekejNaInterval(paramerametr, out result, 3, 100, 2000, 300);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("I_10_MAX", result.ToString(), 3);

                paramerametr = "I_23_MIN";

                if (formObrazek != null)
                    formObrazek = null;

                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.Výstraha);
                Testy.frm.textBoxResult.Text = "Nastav analog výstup (DATCOM.exe)";
                Testy.frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.Výstraha);

                Testy.MonitorPrint("\r\nNastav analog výstup (DATCOM.exe)");
                formObrazek = new FormObrazek("Nastav analog výstup (DATCOM.exe)", Application.StartupPath + "\\Images\\K1_9.jpg");
                formObrazek.ShowDialog();
                if (!formObrazek.stav) throw new Exception("ERR nastav analog výstup (DATCOM.exe)");

                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.PonechatStisknuto);
                Testy.CekejNaInterval(paramerametr, out result, 3, 100, 2000, 300);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("I_23_MAX", result.ToString(), 3);
            }

            private static void U_ZAL()
            {
                string paramerametr = "S_U_ZAL";
                bool stav = true;
                byte[] b = null;

                // The port is reopened at 38400 baud for the meter protocol exchange below,
                // replacing whatever rate it had before.
                Testy.usbC0.Close();
                Testy.usbC0.Open_Desc("PPZ148C0", 38400, true);


                Testy.MUXNastav(MUX0.MERE_2, MUX1.MERE_2, MUX2.Prazdne
                    , MUX3.Prazdne, MUX4.Prazdne, MUX5.Prazdne
                    , MUX6.MCU_VCC, MUX7.Prazdne);

                Testy.DMUXNastav(4, 4, 0, 0, 0, 0, 0, 0);

                Testy.ZNastav(0, 12);
                wait.ms(500);

                Testy.BINNastav(Testy.OPERACE_TEST_PRISTROJE);

                // b[90] assumes the response holds at least 91 bytes. A shorter or null reply
                // throws here rather than being stored as ERR.
                b = PELMELIO.Pelmelio.ProtPelmelio(usbC0, PacketGroup.Úplný_výpis_II, PELMELIO.HESLO_ELG.Prazdne);
                // Bit 2 of byte 90 in the full-dump response must be 0 with the normal
                // test-operation outputs and 1 after BINNastav(34). Both conditions are ANDed into
                // stav, so either mismatch gives ERR.
                stav &= ((b[90] >> 2) & 1).Equals(0);

                Testy.BINNastav(34);

                b = PELMELIO.Pelmelio.ProtPelmelio(usbC0, PacketGroup.Úplný_výpis_II, PELMELIO.HESLO_ELG.Prazdne);
                stav &= ((b[90] >> 2) & 1).Equals(1);

                Testy.frm.Uloz_do_table(paramerametr, stav ? "OK" : "ERR");
            }

            private static void LQ1_6()
            {
                string parametr = "U_LQ1_MIN";
                double result = 0;

                if (formObrazek != null)
                    formObrazek = null;

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne
                    , MUX3.Prazdne, MUX4.MUX4_POMOCNY, MUX5.Prazdne
                    , MUX6.Prazdne, MUX7.TLAK);

                // Only the fifth demultiplexer value changes per LED (1 to 6) while the MUX
                // routing stays fixed, so each of LQ1 to LQ6 is read on the same meter path.
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 3);

                Testy.MNastav(MERVST.TLAK);
                Testy.ZNastav(0, 12);

                Testy.BINNastav(Testy.OPERACE_TEST_PRISTROJE);
                Testy.wait.ms(500);

                // 1056 is bits 5 and 10 set (32 + 1024), applied after the general test-operation
                // outputs have settled for 500 ms.
                Testy.BINNastav(1056);

                Testy.CekejNaInterval(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("U_LQ1_MAX", result.ToString(), 3);

                parametr = "U_LQ2_MIN";

                Testy.DMUXNastav(0, 0, 0, 0, 2, 0, 0, 3);
                Testy.CekejNaInterval(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("U_LQ2_MAX", result.ToString(), 3);

                parametr = "U_LQ3_MIN";

                Testy.DMUXNastav(0, 0, 0, 0, 3, 0, 0, 3);
                Testy.CekejNaInterval(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("U_LQ3_MAX", result.ToString(), 3);

                parametr = "U_LQ4_MIN";

                Testy.DMUXNastav(0, 0, 0, 0, 4, 0, 0, 3);
                Testy.CekejNaInterval(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("U_LQ4_MAX", result.ToString(), 3);

                parametr = "U_LQ5_MIN";

                Testy.DMUXNastav(0, 0, 0, 0, 5, 0, 0, 3);
                Testy.CekejNaInterval(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("U_LQ5_MAX", result.ToString(), 3);

                parametr = "U_LQ6_MIN";

                Testy.DMUXNastav(0, 0, 0, 0, 6, 0, 0, 3);
                Testy.CekejNaInterval(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("U_LQ6_MAX", result.ToString(), 3);

            }
        }

        public static partial class K1_d_zdroje
        {
            public const int maxPokusuCekej = 40;

            public static void Parametry()
            {
                DataTable data = (DataTable)Testy.frm.grid.DataSource;

                try
                {
                    //vsechny radky do dataRows
                    System.Data.DataRow[] dataRows;

                    //seleknuti radku z GridView
                    if (!Testy.frm.grid.Columns["TESTUJ"].Visible)
                        dataRows = data.Select("");
                    else
                        dataRows = data.Select("TESTUJ = 1");

                    // With no selected rows, the method returns before the tester is opened. The
                    // finally block still calls Tester_Close.
                    if (dataRows == null || dataRows.Length.Equals(0)) return;

                    Testy.Tester_Open("PPZ271", 10);

                    // The serial ports are opened only after a board is confirmed, so a missing
                    // board throws before any port is touched. Tester_Close still runs in the
                    // finally block.
                    if (!CekejDeska())
                    {
                        Testy.MonitorPrint("\r\nDPS nezaložena do jehlového pole");
                        throw new Exception("DPS nezaložena do jehlového pole");
                    }

                    //2x comport
                    Testy.usbC0.Open_Desc("PPZ148C0", 57600, true);
                    // Both ports start at 57600 baud. The RS-232/RS-485 port-3 tests switch them
                    // to 115200, and nothing shown here switches them back, so the order of rows
                    // affects the baud rate of any later serial test.
                    Testy.usbC1.Open_Desc("PPZ148C1", 57600);

                    //projdi vsechny neprazdne parametry
                    foreach (System.Data.DataRow item in dataRows)
                    {
                        string parametr = item["PARAMETR"].ToString();
                        // Rows with no parameter name are skipped, and so are rows that already
                        // hold a measured value. This is why one routine serving several
                        // parameters (for example IKL_MIN and IKL_MAX) runs only once: its first
                        // run fills every row it covers.
                        if (string.IsNullOrEmpty(parametr) ||
                            !string.IsNullOrEmpty(Testy.Namereno(parametr))) continue;

                        Testy.frm.Blikej_gridem(parametr);

                        // Each routine writes every parameter of its group at once. Adding a new
                        // parameter name to an existing group also needs the routine to store it,
                        // otherwise the routine runs again for that row.
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Testy.Tester_identif();
                                break;

                            case "VER_DPS": Testy.VER_DPS(); break;

                            case "IKL_MIN":
                            case "IKL_MAX": IKL(); break;

                            case "UZAL_230V_MIN":
                            case "UZAL_230V_MAX":
                            case "UZAL_10V": UZAL_230_10(); break;

                            case "U_Z1_MIN":
                            case "U_Z1_MAX":
                            case "U_Z2_MIN":
                            case "U_Z2_MAX":
                            case "U_Z3_MIN":
                            case "U_Z3_MAX": U_Z1_Z2_Z3(); break;

                            case "UZ_Z1_MIN":
                            case "UZ_Z1_MAX":
                            case "UZ_Z2_MIN":
                            case "UZ_Z2_MAX":
                            case "UZ_Z3_MIN":
                            case "UZ_Z3_MAX": UZ_Z1_Z2_Z3(); break;

                            case "U+_MIN":
                            case "U+_MAX": U_plus(); break;

                            case "U+Z_MIN":
                            case "U+Z_MAX": U_plus_Z(); break;

                            case "VCC_MIN":
                            case "VCC_MAX": VCC(); break;

                            case "U_J2-8_0":
                            case "U_J2-8_1":
                            case "U_J10-1_0":
                            case "U_J10-1_1": U_J2_8(); break;

                            case "U_J4-2_0":
                            case "U_J4-2_1":
                            case "U_J10-11_0":
                            case "U_J10-11_1": U_J4_2(); break;

                            case "COM_RS485P0-RXD0":
                            case "COM_TXD0-RS485P0": COM_RS485_TRXD0(); break;

                            case "COM_RS232P3-RXD3":
                            case "COM_TXD3-RS232P3": COM_RS232_TRXD3(); break;

                            case "COM_RS485P3-RXD3":
                            case "COM_TXD3-RS485P3": COM_RS485_TRXD3(); break;

                            case "COM_RS232P2-RXD2":
                            case "COM_TXD2-RS232P2": COM_RS232_TRXD2(); break;

                            case "T_485_ACTIV3_MIN":
                            case "T_485_ACTIV3_MAX": T_485_ACTIV3(); break;

                            case "T_485_ACTIV0_MIN":
                            case "T_485_ACTIV0_MAX": T_485_ACTIV0(); break;

                        }
                    }

                }
                finally
                {
                    // Runs on every exit path, including the early return and exceptions raised by
                    // individual tests, so the fixture is always released.
                    Testy.Tester_Close();
                }
            }

            private static void Zahrej()
            {
                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.Výstraha);
            }



            /// <summary>
            /// Routes the MCU_VCC and MERE_1 channels to the meter and reports whether a board is
            /// present. If the first reading already shows a board, it returns without prompting.
            /// </summary>
            private static bool CekejDeska()
            {
                double result = 0;
                bool stav = true;

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne, MUX3.Prazdne,
                                        MUX4.Prazdne, MUX5.Prazdne, MUX6.MCU_VCC, MUX7.MERE_1);

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 1, 7);

                Testy.MNastav(MERVST.Prazdne);

                wait.ms(300);

                Testy.MCti(out result);

                // A reading below 20.0 on the measured channel is taken as a board lying in the
                // needle bed. At or above 20.0 the operator is prompted and the wait loop starts.
                stav = (result < 20.0);

                if (!stav)
                {
                    Zahrej();

                    Testy.frm.textBoxResult.Text = "Založte DPS do jehlového pole";
                    Testy.frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.Výstraha);
                    Testy.MonitorPrint("\r\nČekám na založení DPS do jehlového pole");

                    // Waits at most maxPokusuCekej (40) further polls of about 300 ms each,
                    // roughly 12 s, before giving up. An early break happens only when the reading
                    // drops below 20.0.
                    for (int retryCnt = maxPokusuCekej; retryCnt > 0; retryCnt--)
                    {
                        // Polled on every pass so the operator can abort the wait, and DoEvents
                        // below keeps the form responsive while this loop runs on the UI thread.
                        Testy.frm.DotazStopTest();
                        wait.ms(300);

                        Testy.MCti(out result);

                        stav = (result < 20.0);

                        if (stav)
                        {
                            GenDB.DB.Zahraj(GenDB.DB.TypHlasky.PonechatStisknuto);
                            break;
                        }

                        Testy.MonitorPrint(retryCnt.ToString("0") + " ");
                        System.Windows.Forms.Application.DoEvents();
                    }

                    // Cleared whether or not the board appeared. The caller decides from the
                    // returned stav whether to abort.
                    Testy.frm.textBoxResult.Text = string.Empty;
                }

                return stav;
            }


            private static void IKL()
            {
                string parametr;
                double result;

                parametr = "IKL_MIN";

                Testy.MNastav(MERVST.KL);

                // Output bit 9 (value 512). Together with ZNastav(0, 10) it appears as the 10 V
                // supply configuration used by IKL, VCC and the connector tests.
                Testy.BINNastav((1 << 9));

                Testy.ZNastav(0, 10);

                // The meter and supply must settle before averaging, otherwise the first samples
                // fall outside the allowed deviation of 300.
                wait.ms(500); // ceka se na ustaleni voltmetru a zmeni

                Testy.CekejNaIntervalPrumerMin(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("IKL_MAX", result.ToString(), 3);
            }

            private static void UZAL_230_10()
            {
                string parametr;
                double result;

                parametr = "UZAL_230V_MIN";

                Testy.BINNastav((1 << 8));

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 5);

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne, MUX3.Prazdne,
                        MUX4.Prazdne, MUX5.Prazdne, MUX6.MCU_VCC, MUX7.TLAK);

                Testy.MNastav(MERVST.TLAK);

                // Both supply arguments are non-zero here, unlike the 12-only or 10-only setups
                // elsewhere.
                Testy.ZNastav(12, 10);

                Testy.CekejNaIntervalPrumerMin(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("UZAL_230V_MAX", result.ToString(), 3);

                parametr = "UZAL_10V";

                // Bits 8 and 9 together give 256 + 512 = 768. The routing from the 230 V step is
                // kept, so only the output bits change between the two readings.
                Testy.BINNastav((1 << 8) + (1 << 9));

                // A single-value read is used here, unlike the averaged minimum of the first
                // reading, and its result is stored under one row only.
                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
            }

            private static void U_Z1_Z2_Z3()
            {
                string paramerametr = "U_Z1_MIN";

                double result;
                Testy.BINNastav((1 << 8));
                Testy.DMUXNastav(0, 0, 2, 0, 0, 0, 2, 0);

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne,
                         MUX2.MERE_3, MUX3.Prazdne, MUX4.Prazdne, 
                         MUX5.Prazdne, MUX6.MCU_VCC, MUX7.Prazdne);

                Testy.MNastav(MERVST.TLAK);

                Testy.ZNastav(12, 0);
                Testy.CekejNaIntervalPrumerMin(paramerametr, out result, 3,
                     100, 3000, 300);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("U_Z1_MAX", result.ToString(), 3);

                paramerametr = "U_Z2_MIN";

                Testy.DMUXNastav(0, 0, 3, 0, 0, 0, 3, 0);
                Testy.CekejNaHodnotu(paramerametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("U_Z2_MAX", result.ToString(), 3);

                paramerametr = "U_Z3_MIN";

                Testy.DMUXNastav(0, 0, 4, 0, 0, 0, 4, 0);
                Testy.CekejNaHodnotu(paramerametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("U_Z3_MAX", result.ToString(), 3);
            }

            private static void UZ_Z1_Z2_Z3()
            {
                string paramerametr = "UZ_Z1_MIN";
                double result;

                // UZ_Z1  (zaloha Z1)
                Testy.BINNastav((1 << 8));
                Testy.DMUXNastav(0, 0, 2, 0, 0, 0, 2, 0);

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, 
                        MUX2.MERE_3, MUX3.Prazdne, MUX4.Prazdne,
                        MUX5.Prazdne, MUX6.MCU_VCC, MUX7.Prazdne);

                Testy.MNastav(MERVST.TLAK);

                Testy.ZNastav(12, 0);

                // Bit 5 (Z1), bit 6 (Z2) and bit 7 (Z3) are each added to bit 8 in turn. Only one
                // backup bit is active at a time, and it is paired with the matching DMUX channel
                // (2, 3, 4).
                Testy.BINNastav((1 << 8) + (1 << 5));
                Testy.CekejNaIntervalPrumerMin(paramerametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("UZ_Z1_MAX", result.ToString(), 3);

                // UZ_Z2 (zaloha Z2)
                paramerametr = "UZ_Z2_MIN";

                Testy.DMUXNastav(0, 0, 3, 0, 0, 0, 3, 0);

                Testy.BINNastav((1 << 8) + (1 << 6));
                Testy.CekejNaHodnotu(paramerametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("UZ_Z2_MAX", result.ToString(), 3);

                // UZ_Z3 (zaloha Z3)
                paramerametr = "UZ_Z3_MIN";

                Testy.DMUXNastav(0, 0, 4, 0, 0, 0, 4, 0);

                Testy.BINNastav((1 << 8) + (1 << 7));
                Testy.CekejNaHodnotu(paramerametr, out result, 3, 100, 3000, 300);

                // Output bits are cleared once the last backup reading is taken. The stored value
                // comes from the reading, not from the state after reset.
                Testy.BINNastav(0);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("UZ_Z3_MAX", result.ToString(), 3);
            }

            private static void U_plus()
            {
                string paramerametr = "U+_MIN";
                double result;

                Testy.BINNastav((1 << 8));
                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne,
                        MUX2.MERE_3, MUX3.Prazdne, MUX4.Prazdne,
                        MUX5.Prazdne, MUX6.MCU_VCC, MUX7.Prazdne);

                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 1, 0);

                Testy.MNastav(MERVST.TLAK);
                Testy.ZNastav(12, 0);

                Testy.CekejNaIntervalPrumerMin(paramerametr, out result, 3,
                    100, 3000, 300);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("U+_MAX", result.ToString(), 3);
            }

            private static void U_plus_Z()
            {
                string paramerametr = "U+Z_MIN";
                double result;

                // Bit 4 is added on top of bit 8 (256 + 16 = 272). This is the only difference
                // from U_plus, whose routing is identical.
                Testy.BINNastav((1 << 8) + (1 << 4));

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, 
                        MUX2.MERE_3, MUX3.Prazdne, MUX4.Prazdne,
                        MUX5.Prazdne, MUX6.MCU_VCC, MUX7.Prazdne);

                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 1, 0);

                Testy.MNastav(MERVST.TLAK);
                Testy.ZNastav(12, 0);

                Testy.CekejNaIntervalPrumerMin(paramerametr, out result, 3,
                    100, 3000, 300);

                // Reset before storing so bit 4 does not stay active for the next test in the row
                // order.
                Testy.BINNastav(0);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("U+Z_MAX", result.ToString(), 3);
            }

            private static void VCC()
            {
                string paramerametr = "VCC_MIN";
                double result;

                Testy.BINNastav((1 << 9));

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne, 
                    MUX3.Prazdne, MUX4.Prazdne, MUX5.Prazdne,
                    MUX6.MCU_VCC, MUX7.TLAK);

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);

                Testy.MNastav(MERVST.TLAK);
                Testy.ZNastav(0.00, 10);

                Testy.CekejNaIntervalPrumerMin(paramerametr, out result, 3,
                    100, 3000, 300);

                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("VCC_MAX", result.ToString(), 3);
            }

            private static void U_J2_8()
            {
                string parametr = "U_J2-8_0";
                double result;

                Testy.BINNastav((1 << 9));

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne,
                    MUX3.J2_8_0, MUX4.Prazdne, MUX5.Prazdne,
                    MUX6.MCU_VCC, MUX7.TLAK);

                Testy.DMUXNastav(0, 0, 0, 3, 0, 0, 0, 3);

                Testy.MNastav(MERVST.TLAK);
                Testy.ZNastav(0.00, 10);

                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);

                // Only the MUX3 source changes, from J2_8_0 to J2_8_1. The DMUX channel from the
                // previous step stays in effect.
                parametr = "U_J2-8_1";

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne, MUX3.J2_8_1,
                    MUX4.Prazdne, MUX5.Prazdne, MUX6.MCU_VCC, MUX7.TLAK);

                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);

                parametr = "U_J10-1_0";

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne,
                    MUX3.J2_8_0, MUX4.Prazdne, MUX5.Prazdne,
                    MUX6.MCU_VCC, MUX7.TLAK);

                // DMUX channel 2 selects the J10-1 pair, while the same MUX3 sources J2_8_0 and
                // J2_8_1 are reused.
                Testy.DMUXNastav(0, 0, 0, 2, 0, 0, 0, 2);

                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);

                parametr = "U_J10-1_1";

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne,
                            MUX3.J2_8_1, MUX4.Prazdne, MUX5.Prazdne,
                            MUX6.MCU_VCC, MUX7.TLAK);

                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
            }

            private static void U_J4_2()
            {
                string parametr = "U_J4-2_0";
                double result;

                Testy.BINNastav((1 << 9));

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne,
                            MUX3.J2_8_0, MUX4.Prazdne, MUX5.Prazdne,
                            MUX6.MCU_VCC, MUX7.TLAK);

                Testy.DMUXNastav(0, 0, 0, 1, 0, 0, 0, 1);

                Testy.MNastav(MERVST.TLAK);
                Testy.ZNastav(0.00, 10);

                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);

                parametr = "U_J4-2_1";

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne,
                                MUX3.J2_8_1, MUX4.Prazdne, MUX5.Prazdne,
                                MUX6.MCU_VCC, MUX7.TLAK);

                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);

                parametr = "U_J10-11_0";

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne,
                                MUX3.J2_8_0, MUX4.Prazdne, MUX5.Prazdne,
                                MUX6.MCU_VCC, MUX7.TLAK);

                // All DMUX channels set to 0 select the J10-11 pair. The J4-2 pair uses channel 1.
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);

                parametr = "U_J10-11_1";

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne,
                                MUX3.J2_8_1, MUX4.Prazdne, MUX5.Prazdne,
                                MUX6.MCU_VCC, MUX7.TLAK);

                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
            }

            private static void COM_RS485_TRXD0()
            {
                string parametr = "COM_RS485P0-RXD0";

                Testy.BINNastav((1 << 8));

                Testy.DMUXNastav(3, 3, 0, 0, 1, 1, 0, 0);

                Testy.MUXNastav(MUX0.TXD0_RS485, MUX1.MERE_2, MUX2.Prazdne, 
                    MUX3.Prazdne, MUX4.RXD0, MUX5.TXD0, MUX6.MCU_VCC, MUX7.Prazdne);

                Testy.ZNastav(12, 0);
                // A 2 s pause after power-up lets the board start before the loopback exchange.
                // Both directions then share this single setup.
                wait.s(2);

                // The first argument sends and the second receives, so the swapped call in the
                // next step tests the opposite direction. 300 is passed as the per-test limit.
                Testy.frm.Uloz_do_table(parametr, Testy.TestKomunikace(Testy.usbC0, Testy.usbC1, 300) ? "OK" : "ERR");

                parametr = "COM_TXD0-RS485P0";

                Testy.frm.Uloz_do_table(parametr, Testy.TestKomunikace(Testy.usbC1, Testy.usbC0, 300) ? "OK" : "ERR");
            }

            private static void COM_RS232_TRXD3()
            {
                string parametr = "COM_RS232P3-RXD3";

                Testy.BINNastav((1 << 9));

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                Testy.MUXNastav(MUX0.TXD3, MUX1.MERE_2, MUX2.RXD3_232, 
                    MUX3.Prazdne, MUX4.TXD3_232, MUX5.TXD3,
                    MUX6.MCU_VCC, MUX7.Prazdne);

                Testy.ZNastav(0, 10);

                // Both ends must match. Without this, the ports keep the 57600 baud set when the
                // test was opened.
                Testy.usbC0.SetBaud(115200);
                Testy.usbC1.SetBaud(115200);

                wait.s(2);

                Testy.frm.Uloz_do_table(parametr, Testy.TestKomunikace(Testy.usbC0, Testy.usbC1, 300) ? "OK" : "ERR");

                parametr = "COM_TXD3-RS232P3";

                Testy.frm.Uloz_do_table(parametr, Testy.TestKomunikace(Testy.usbC1, Testy.usbC0, 300) ? "OK" : "ERR");
            }

            private static void COM_RS485_TRXD3()
            {
                string parametry = "COM_RS485P3-RXD3";

                Testy.BINNastav((1 << 9));

                Testy.DMUXNastav(2, 1, 0, 0, 0, 0, 0, 0);

                Testy.MUXNastav(MUX0.TXD0_RS485, MUX1.MERE_2, MUX2.RXD3_485,
                    MUX3.Prazdne, MUX4.TXD3_232, MUX5.TXD3, 
                    MUX6.MCU_VCC, MUX7.Prazdne);

                Testy.ZNastav(0, 10);

                Testy.usbC0.SetBaud(115200);
                Testy.usbC1.SetBaud(115200);

                wait.s(2);

                Testy.frm.Uloz_do_table(parametry, Testy.TestKomunikace(Testy.usbC0, Testy.usbC1, 300) ? "OK" : "ERR");

                parametry = "COM_TXD3-RS485P3";

                // Before the reverse direction, MUX2 moves from RXD3_485 to RXD3_232. The other
                // routing is kept.
                Testy.MUXNastav(MUX0.TXD0_RS485, MUX1.MERE_2, MUX2.RXD3_232,
                   MUX3.Prazdne, MUX4.TXD3_232, MUX5.TXD3, MUX6.MCU_VCC,
                   MUX7.Prazdne);

                Testy.frm.Uloz_do_table(parametry, Testy.TestKomunikace(Testy.usbC1, Testy.usbC0, 300) ? "OK" : "ERR");
            }
        }

    }

}
