/*
 * Runs one group of board tests on a tester with a needle bed and writes each reading into the
 * result grid's table. Parametry is the entry point. It takes the rows to test, opens the tester
 * and waits in CekejDeska until a board is seated. It then opens the two USB ports and hands each
 * parameter name that has no value yet to a measurement routine. Each routine sets the routing
 * with MUXNastav, DMUXNastav, MNastav, ZNastav and BINNastav, takes readings and stores them with
 * Uloz_do_table. Often one reading fills several rows. The routines share the port baud rates, the
 * routing they leave behind and the static formObrazek, so the order of the rows changes what
 * state a routine starts from.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using GenDB;
using Telves.Comms.Core.Drivers.PelmelioII;

using Tester;
using PELMELIO;


namespace Testovani
{
    static partial class Testy
    {
        public static partial class K1_d_procesoru
        {
            /// <summary>
            /// Measures the analog output at three operator-set points. Before each reading a modal
            /// picture dialog asks the operator to set the output. If the dialog ends with stav
            /// false, an exception leaves this method and Parametry, and the rest of the run stops.
            /// The routing is set once at the top, and the second and third set points reuse it
            /// unchanged.
            /// </summary>
            private static void VystupAnalog()
            {
                string paramerametr = "I_3.7_MIN";
                double result = 0;

                // Drops the dialog left in the shared static field, because a new one is created
                // for every set point below.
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

                Testy.DMUXNastav(0, 0, 1
                           , 0, 0, 0, 0, 0);

                Testy.MNastav(MERVST.PROUD);

                Testy.ZNastav(0, 12);

                // The 500 ms pause falls between switching the routing and the first operator
                // prompt, so the first reading is not taken at the moment of switching.
                wait.ms(500);


                Testy.BINNastav(33);

                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.Výstraha);
                Testy.frm.textBoxResult.Text = "Nastav analog výstup (DATCOM.exe)";
                Testy.frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.Výstraha);

                Testy.MonitorPrint("\r\nNastav analog výstup (DATCOM.exe)");
                formObrazek = new FormObrazek("Nastav analog výstup (DATCOM.exe)", Application.StartupPath + "\\Images\\K1_7.jpg");
                formObrazek.ShowDialog();
                // Only a dialog confirmed with stav true lets the measurement go on. Any other
                // close throws, with no row written for this set point.
                if (!formObrazek.stav) throw new Exception("ERR nastav analog výstup (DATCOM.exe)");

                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.PonechatStisknuto);
                // The single value returned through result is written to both the MIN and the MAX
                // row below, so both limits are checked against the same reading.
                Testy.CekejNaInterval(paramerametr, out result, 3, 100, 2000, 300);

                // double.ToString() formats with the current culture, so the decimal separator in
                // the stored text follows the machine's settings.
                Testy.frm.Uloz_do_table(paramerametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("I_3.7_MAX", result.ToString(), 3);

                // Second set point: same prompt and reading, only the picture and the row names
                // change.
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

                // Third set point, as the second, with its own picture and rows.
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

            /// <summary>
            /// Reads the status bit for S_U_ZAL in two states and stores OK only if it follows the
            /// switch. The method reopens usbC0 at 38400 Bd and asks for a full listing twice, once
            /// after BINNastav(32) and once after BINNastav(34). It leaves usbC0 at that rate, and
            /// later routines that do not set the baud start from it.
            /// </summary>
            private static void U_ZAL()
            {
                string paramerametr = "S_U_ZAL";
                // Starts true and is only ever ANDed, so one failed check is enough to make the
                // result ERR.
                bool stav = true;
                byte[] b = null;

                // The port is closed first so that it can be opened again by its descriptor at
                // 38400 Bd, whatever rate Parametry or an earlier routine left it at.
                Testy.usbC0.Close();
                Testy.usbC0.Open_Desc("PPZ148C0", 38400, true);


                Testy.MUXNastav(MUX0.MERE_2, MUX1.MERE_2, MUX2.Prazdne
                    , MUX3.Prazdne, MUX4.Prazdne, MUX5.Prazdne
                    , MUX6.MCU_VCC, MUX7.Prazdne);

                Testy.DMUXNastav(4, 4, 0, 0, 0, 0, 0, 0);

                Testy.ZNastav(0, 12);
                wait.ms(500);

                Testy.BINNastav(32);

                b = PELMELIO.Pelmelio.ProtPelmelio(usbC0, PacketGroup.Úplný_výpis_II, PELMELIO.HESLO_ELG.Prazdne);
                // Bit 2 of byte 90 must be 0 in this state. For example, b[90] = 0x04 gives (0x04
                // >> 2) & 1 = 1, so the check fails. A reply shorter than 91 bytes throws
                // IndexOutOfRangeException here.
                stav &= ((b[90] >> 2) & 1).Equals(0);

                Testy.BINNastav(34);

                b = PELMELIO.Pelmelio.ProtPelmelio(usbC0, PacketGroup.Úplný_výpis_II, PELMELIO.HESLO_ELG.Prazdne);
                // In the second state the same bit must be 1. For example, b[90] = 0x06 gives 1
                // and passes.
                stav &= ((b[90] >> 2) & 1).Equals(1);

                Testy.frm.Uloz_do_table(paramerametr, stav ? "OK" : "ERR");
            }

            /// <summary>
            /// Reads six channels one after another on a routing set once. Only the fifth DMUX
            /// value changes, 1 to 6, to pick channel LQ1 to LQ6. Each reading fills both the MIN
            /// and the MAX row of its channel, twelve rows in all.
            /// </summary>
            private static void LQ1_6()
            {
                string parametr = "U_LQ1_MIN";
                double result = 0;

                if (formObrazek != null)
                    formObrazek = null;

                Testy.MUXNastav(MUX0.Prazdne, MUX1.Prazdne, MUX2.Prazdne
                    , MUX3.Prazdne, MUX4.MUX4_POMOCNY, MUX5.Prazdne
                    , MUX6.Prazdne, MUX7.TLAK);

                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 3);

                Testy.MNastav(MERVST.TLAK);
                Testy.ZNastav(0, 12);

                // BINNastav(32) is applied first and held for 500 ms, and only then is it replaced
                // by 1056. The two states are set in this order before the first reading.
                Testy.BINNastav(32);
                Testy.wait.ms(500);

                Testy.BINNastav(1056);

                // The first channel is read straight after the last switch, with no further pause
                // of its own.
                Testy.CekejNaInterval(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("U_LQ1_MAX", result.ToString(), 3);

                parametr = "U_LQ2_MIN";

                // Only the channel selector moves. Channels 2 to 6 are read right after their DMUX
                // change, with no pause in between.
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

            /// <summary>
            /// Writes the parameter file named in the PATH cell of PROG_PARAM_CPU into the CPU, over
            /// the meter link that U_ZAL uses (usbC0 at 38400 Bd).
            /// </summary>
            private static void Prog_param_cpu()
            {
                string parametr = "PROG_PARAM_CPU";

                Testy.usbC0.Close();
                Testy.usbC0.Open_Desc("PPZ148C0", 38400, true);

                Testy.MUXNastav(MUX0.MERE_2, MUX1.MERE_2, MUX2.Prazdne
                    , MUX3.Prazdne, MUX4.Prazdne, MUX5.Prazdne
                    , MUX6.MCU_VCC, MUX7.Prazdne);

                Testy.DMUXNastav(4, 4, 0, 0, 0, 0, 0, 0);

                Testy.ZNastav(0, 12);
                wait.ms(500);

                Testy.BINNastav(32);

                // Plain concatenation adds no separator, so the text from GetPath must bring its
                // own leading backslash, as the image paths above do. Application.StartupPath has
                // none at its end.
                PELMELIO.Pelmelio.WriteParam(Testy.usbC0, Application.StartupPath + Testy.GetPath(parametr));

                // OK is written as soon as WriteParam returns. A failed write shows up only if
                // WriteParam throws, and then the exception leaves Parametry.
                Testy.frm.Uloz_do_table(parametr, "OK");
            }

            /// <summary>
            /// As K1_d_zdroje's IKL, on this class's supply: one averaged reading fills IKL_MIN and
            /// IKL_MAX.
            /// </summary>
            private static void IKL()
            {
                string parametr = "IKL_MIN";
                double result;

                // Only the meter, BINNastav and ZNastav are set here. The MUX and DMUX routing is
                // whatever the routine run before this one left behind.
                Testy.MNastav(MERVST.KL);

                Testy.BINNastav(0);

                Testy.ZNastav(0, 12);

                wait.ms(500);

                // Unlike the other routines, this reading goes through CekejNaIntervalPrumerMin.
                Testy.CekejNaIntervalPrumerMin(parametr, out result, 3, 100, 3000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
                Testy.frm.Uloz_do_table("IKL_MAX", result.ToString(), 3);
            }

            /// <summary>
            /// The P3 RS-232 link towards the CPU (routing of K1_d_zdroje's COM_RS232_TRXD3), then
            /// the level of the P3 CTS line read as in K3's U_CTS_1_0.
            /// </summary>
            private static void COM_RS232_P3_CPU()
            {
                string parametr = "COM_RS232_P3-CPU";
                double result;

                Testy.BINNastav(32);

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                Testy.MUXNastav(MUX0.TXD3, MUX1.MERE_2, MUX2.RXD3_232,
                    MUX3.Prazdne, MUX4.TXD3_232, MUX5.TXD3,
                    MUX6.MCU_VCC, MUX7.Prazdne);

                Testy.ZNastav(0, 12);

                // Both ports go to 115200 Bd and stay there after this method. COM_RS485_P0_CPU,
                // which sets no baud, then runs at this rate if it comes later.
                Testy.usbC0.SetBaud(115200);
                Testy.usbC1.SetBaud(115200);

                // The two-second pause separates the new routing and baud rates from the link
                // test.
                wait.s(2);

                // TestKomunikace runs between usbC0 and usbC1, and its bool picks the text stored
                // in the row.
                Testy.frm.Uloz_do_table(parametr, Testy.TestKomunikace(Testy.usbC0, Testy.usbC1, 300) ? "OK" : "ERR");

                parametr = "U_CTS_P3";

                // The integer casts give the MUX and DMUX values directly. MUX2 is 7 here, where
                // BudiceRS232 uses 0 and 1 for the same line.
                Testy.DMUXNastav(0, 0, 4, 7, 0, 0, 0, 0);
                Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)3, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)7);
                Testy.MNastav(MERVST.CTI_D, 0);
                wait.ms(500);
                // CekejNaHodnotu is used rather than CekejNaInterval, and its result fills one row
                // only, U_CTS_P3.
                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3 * 1000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
            }

            /// <summary>
            /// The P3 RS-485 link towards the CPU (routing of K1_d_zdroje's COM_RS485_TRXD3).
            /// </summary>
            private static void COM_RS485_P3_CPU()
            {
                string parametr = "COM_RS485_P3-CPU";

                Testy.BINNastav(32);

                // Only the DMUX pair 2, 1 and the MUX0 and MUX2 choices differ from the RS-232
                // routing of COM_RS232_P3_CPU.
                Testy.DMUXNastav(2, 1, 0, 0, 0, 0, 0, 0);

                Testy.MUXNastav(MUX0.TXD0_RS485, MUX1.MERE_2, MUX2.RXD3_485,
                    MUX3.Prazdne, MUX4.TXD3_232, MUX5.TXD3,
                    MUX6.MCU_VCC, MUX7.Prazdne);

                Testy.ZNastav(0, 12);

                Testy.usbC0.SetBaud(115200);
                Testy.usbC1.SetBaud(115200);

                wait.s(2);

                Testy.frm.Uloz_do_table(parametr, Testy.TestKomunikace(Testy.usbC0, Testy.usbC1, 300) ? "OK" : "ERR");
            }

            /// <summary>
            /// The P0 RS-485 link towards the CPU (routing of K1_d_zdroje's COM_RS485_TRXD0).
            /// </summary>
            private static void COM_RS485_P0_CPU()
            {
                string parametr = "COM_RS485_P0-CPU";

                Testy.BINNastav(32);

                Testy.DMUXNastav(3, 3, 0, 0, 1, 1, 0, 0);

                Testy.MUXNastav(MUX0.TXD0_RS485, MUX1.MERE_2, MUX2.Prazdne,
                    MUX3.Prazdne, MUX4.RXD0, MUX5.TXD0, MUX6.MCU_VCC, MUX7.Prazdne);

                Testy.ZNastav(0, 12);

                // No baud rate is set in this method. The link test runs at whatever rate the
                // ports have now: 57600 Bd from Parametry, 115200 if a COM test with SetBaud ran
                // earlier, or usbC0 at 38400 after U_ZAL or Prog_param_cpu.
                wait.s(2);

                Testy.frm.Uloz_do_table(parametr, Testy.TestKomunikace(Testy.usbC0, Testy.usbC1, 300) ? "OK" : "ERR");
            }

            /// <summary>
            /// The P1 RS-232 link towards the CPU (routing of K1_d_zdroje's COM_RS232_TRXD2), then
            /// the level of the P1 DCR line read as U_CTS_P3.
            /// </summary>
            private static void COM_RS232_P1_CPU()
            {
                string parametr = "COM_RS232_P1-CPU";
                double result;

                Testy.BINNastav(32);
                Testy.DMUXNastav(1, 2, 0, 0, 2, 2, 0, 0);
                // Raw values are cast to the MUX enums. The two-link test uses the DMUX pair 1, 2
                // and the pair 2, 2 on the fifth and sixth selectors.
                Testy.MUXNastav((MUX0)5, (MUX1)6, (MUX2)7, (MUX3)7, (MUX4)6, (MUX5)5, (MUX6)2, (MUX7)7);
                Testy.ZNastav(0, 12);
                Testy.usbC0.SetBaud(115200);
                Testy.usbC1.SetBaud(115200);
                wait.s(2);
                Testy.frm.Uloz_do_table(parametr, Testy.TestKomunikace(Testy.usbC0, Testy.usbC1, 300) ? "OK" : "ERR");

                parametr = "U_DCR_P1";

                // The third DMUX value 6 picks the DCR line, as in BudiceRS232.
                Testy.DMUXNastav(0, 0, 6, 7, 0, 0, 0, 0);
                Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)3, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)7);
                Testy.MNastav(MERVST.CTI_D, 0);
                wait.ms(500);
                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3 * 1000, 300);

                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
            }

            /// <summary>
            /// RS-232 driver levels as K3's U_CTS_1_0 and U_CTS2_1_0 read them: driver inputs to GND
            /// (MUX2 0) for U_CTS_P3+, U_CTS_P2+ and U_DCR_P1-, to VCC (MUX2 1) for U_CTS_P3- and
            /// U_CTS_P2-. The third DMUX value picks the line: 4 CTS P3, 5 CTS P2, 6 DCR P1.
            /// </summary>
            private static void BudiceRS232()
            {
                string parametr = "U_CTS_P3+";
                double result;

                // The MUX set here stays for the first three readings. Only the third DMUX value
                // changes between them, so their order matters.
                Testy.BINNastav(32);
                Testy.DMUXNastav(0, 0, 4, 7, 0, 0, 0, 0);
                Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)0, (MUX3)3, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)7);
                Testy.MNastav(MERVST.CTI_D, 0);
                Testy.ZNastav(0, 12);
                wait.ms(500);
                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3 * 1000, 300);
                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);

                parametr = "U_CTS_P2+";
                Testy.DMUXNastav(0, 0, 5, 7, 0, 0, 0, 0);
                wait.ms(500);
                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3 * 1000, 300);
                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);

                parametr = "U_DCR_P1-";
                Testy.DMUXNastav(0, 0, 6, 7, 0, 0, 0, 0);
                wait.ms(500);
                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3 * 1000, 300);
                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);

                parametr = "U_CTS_P3-";
                Testy.DMUXNastav(0, 0, 4, 7, 0, 0, 0, 0);
                // MUX2 is switched to 1 only here, so the two minus readings must come after the
                // three readings taken with MUX2 at 0.
                Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)1, (MUX3)3, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)7);
                wait.ms(500);
                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3 * 1000, 300);
                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);

                // The MUX set for U_CTS_P3- still holds, so only the line selector moves to P2.
                parametr = "U_CTS_P2-";
                Testy.DMUXNastav(0, 0, 5, 7, 0, 0, 0, 0);
                wait.ms(500);
                Testy.CekejNaHodnotu(parametr, out result, 3, 100, 3 * 1000, 300);
                Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
            }

            /// <summary>
            /// Switching times of the digital outputs D1 to D4, on the routing of VystupyDigitalni_U
            /// with the tester timer on S_DIN (MUX3 6, fourth DMUX 4) as K1_d_zdroje's T_485_ACTIV3
            /// has it. The timer is armed on the rising edge and the output switched on (MUX2 0) for
            /// T_Dx, armed on the falling edge and the output switched off (MUX2 1) for Tp_Dx.
            /// </summary>
            private static void VystupyDigitalni_T()
            {
                double t = 0;

                Testy.BINNastav(32);
                Testy.ZNastav(0, 12);

                // k runs 0 to 3 for outputs D1 to D4. Each pass writes four rows: T_D, Tp_D and
                // their MIN and MAX pairs.
                for (ushort k = 0; k < 4; k++)
                {
                    // (k + 1) is bracketed so it is added before being joined to the text. Without
                    // the brackets, k = 0 would give "T_D01" instead of "T_D1".
                    string parametr = "T_D" + (k + 1) + "_MIN";

                    // 4 + k is an int in C#, so it is cast back to ushort. For k = 2 the call is
                    // DMUXNastav(0, 0, 2, 4, 0, 6, 2, 0), which selects D3.
                    Testy.DMUXNastav(0, 0, k, 4, 0, (ushort)(4 + k), 2, 0);
                    // The output is set off and held for 100 ms before the timer is armed, so the
                    // switch below gives the edge to measure.
                    Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)1, (MUX3)6, (MUX4)7, (MUX5)3, (MUX6)2, (MUX7)7);
                    wait.ms(100);

                    Testy.tester.TStart(true);
                    // ChybaTester is called after each TStart and TCti.
                    Testy.ChybaTester();
                    Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)0, (MUX3)6, (MUX4)7, (MUX5)3, (MUX6)2, (MUX7)7);
                    wait.ms(100);
                    // The value read fills both the MIN and the MAX row for this output.
                    t = Testy.tester.TCti();
                    Testy.ChybaTester();
                    Testy.frm.Uloz_do_table(parametr, t.ToString(), 3);
                    Testy.frm.Uloz_do_table("T_D" + (k + 1) + "_MAX", t.ToString(), 3);

                    parametr = "Tp_D" + (k + 1) + "_MIN";

                    // The output is still on from the first half of the pass, so arming here and
                    // switching it off gives the second edge. Reordering the two halves would
                    // leave no edge to time.
                    Testy.tester.TStart(false);
                    Testy.ChybaTester();
                    Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)1, (MUX3)6, (MUX4)7, (MUX5)3, (MUX6)2, (MUX7)7);
                    wait.ms(100);
                    t = Testy.tester.TCti();
                    Testy.ChybaTester();
                    Testy.frm.Uloz_do_table(parametr, t.ToString(), 3);
                    Testy.frm.Uloz_do_table("Tp_D" + (k + 1) + "_MAX", t.ToString(), 3);
                }
            }

            /// <summary>
            /// Levels of the digital outputs D1 to D4, off and on, as K3's DO1234_OFF_ON reads them
            /// (MUX2 1 off, 0 on; the DMUX pair k, 4 + k picks the output); one reading fills each
            /// MIN and MAX row.
            /// </summary>
            private static void VystupyDigitalni_U()
            {
                double result = 0;

                Testy.BINNastav(32);
                Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)1, (MUX3)7, (MUX4)7, (MUX5)3, (MUX6)2, (MUX7)7);
                // The meter mode is set once for all eight readings. After it, only MUX2 and the
                // DMUX selectors change.
                Testy.MNastav(MERVST.CTI_D, 0);
                Testy.ZNastav(0, 12);
                wait.ms(500);

                for (ushort k = 0; k < 4; k++)
                {
                    string parametr = "U_D" + (k + 1) + "_OFF_MIN";

                    // The fourth DMUX value is 0 here, where VystupyDigitalni_T uses 4 for the
                    // timer. For k = 0 the pair is 0 and 4, for D1.
                    Testy.DMUXNastav(0, 0, k, 0, 0, (ushort)(4 + k), 2, 0);
                    Testy.CekejNaInterval(parametr, out result, 3, 100, 3000, 300);

                    Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
                    Testy.frm.Uloz_do_table("U_D" + (k + 1) + "_OFF_MAX", result.ToString(), 3);
                }

                // MUX2 is switched between the loops, so all four OFF readings come before any ON
                // reading.
                Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)0, (MUX3)7, (MUX4)7, (MUX5)3, (MUX6)2, (MUX7)7);

                for (ushort k = 0; k < 4; k++)
                {
                    string parametr = "U_D" + (k + 1) + "_ON_MIN";

                    Testy.DMUXNastav(0, 0, k, 0, 0, (ushort)(4 + k), 2, 0);
                    Testy.CekejNaInterval(parametr, out result, 3, 100, 3000, 300);

                    Testy.frm.Uloz_do_table(parametr, result.ToString(), 3);
                    Testy.frm.Uloz_do_table("U_D" + (k + 1) + "_ON_MAX", result.ToString(), 3);
                }
            }
        }

        #region *** K1-Procesor ***
        public static partial class K1_d_procesoru
        {
            /// <summary>
            /// Shared by every routine in the class; VystupAnalog fills and clears it for each
            /// operator prompt.
            /// </summary>
            public static FormObrazek formObrazek = null;
            /// <summary>
            /// Number of polls in CekejDeska. With 300 ms waits per poll, this allows 40 × 300 ms =
            /// 12 s of waiting before the method gives up.
            /// </summary>
            private const int maxPokusuCekej = 40;

            /// <summary>
            /// Runs every selected row in the grid through its routine, then always closes the
            /// tester. Any exception from a routine or from CekejDeska ends the loop. The rows not
            /// reached by then stay empty.
            /// </summary>
            public static void Parametry()
            {
                // The grid's data source must be a DataTable, or the cast throws
                // InvalidCastException.
                DataTable dtResult = (DataTable)frm.grid.DataSource;


                try
                {
                    // With the TESTUJ column hidden the filter is empty, and DataTable.Select with
                    // an empty filter returns every row.
                    DataRow[] dtDataRows = dtResult.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // This return sits inside the try, so Tester_Close in the finally block still
                    // runs although Tester_Open has not been called.
                    if (dtDataRows == null || dtDataRows.Length.Equals(0)) return;
                    Tester_Open("PPZ272", 10);

                    // A board not seated within the polling time in CekejDeska ends the run with
                    // an exception before any port is opened.
                    if (!CekejDeska())
                    {
                        MonitorPrint("\r\nDPS nezaložena do jehlového pole");
                        throw new Exception("DPS nezaložena do jehlového pole");
                    }

                    // Both ports start at 57600 Bd. Routines later reopen usbC0 or change the
                    // rates, and those changes carry over to the next rows.
                    usbC0.Open_Desc("PPZ148C0", 57600);
                    usbC1.Open_Desc("PPZ148C1", 57600);

                    foreach (DataRow row in dtDataRows)
                    {
                        string parametr = row["PARAMETR"].ToString();
                        // Rows with no name are skipped, as are rows for which Namereno already
                        // gives a value. A routine writes several rows at once, so if Namereno
                        // sees those values, the sibling rows are not measured again.
                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr))) continue;
                        frm.Blikej_gridem(parametr);

                        // Several names lead to one routine, which writes all its rows. For
                        // example, "U_LQ3_MAX" runs LQ1_6, which fills all twelve U_LQ rows. A
                        // name with no case falls through the switch and nothing is measured for
                        // it.
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;

                            case "PROG_PARAM_CPU":
                                Prog_param_cpu();
                                break;

                            case "VER_DPS":
                                VER_DPS();
                                break;

                            case "IKL_MIN":
                            case "IKL_MAX":
                                IKL();
                                break;

                            case "COM_RS232_P3-CPU":
                            case "U_CTS_P3":
                                COM_RS232_P3_CPU();
                                break;

                            case "COM_RS485_P3-CPU":
                                COM_RS485_P3_CPU();
                                break;

                            case "COM_RS485_P0-CPU":
                                COM_RS485_P0_CPU();
                                break;

                            case "COM_RS232_P1-CPU":
                            case "U_DCR_P1":
                                COM_RS232_P1_CPU();
                                break;

                            case "U_CTS_P3+":
                            case "U_CTS_P2+":
                            case "U_DCR_P1-":
                            case "U_CTS_P3-":
                            case "U_CTS_P2-":
                                BudiceRS232();
                                break;

                            case "T_D1_MIN":
                            case "T_D1_MAX":
                            case "Tp_D1_MIN":
                            case "Tp_D1_MAX":
                            case "T_D2_MIN":
                            case "T_D2_MAX":
                            case "Tp_D2_MIN":
                            case "Tp_D2_MAX":
                            case "T_D3_MIN":
                            case "T_D3_MAX":
                            case "Tp_D3_MIN":
                            case "Tp_D3_MAX":
                            case "T_D4_MIN":
                            case "T_D4_MAX":
                            case "Tp_D4_MIN":
                            case "Tp_D4_MAX":
                                VystupyDigitalni_T();
                                break;

                            case "U_D1_OFF_MIN":
                            case "U_D1_OFF_MAX":
                            case "U_D2_OFF_MIN":
                            case "U_D2_OFF_MAX":
                            case "U_D3_OFF_MIN":
                            case "U_D3_OFF_MAX":
                            case "U_D4_OFF_MIN":
                            case "U_D4_OFF_MAX":
                            case "U_D1_ON_MIN":
                            case "U_D1_ON_MAX":
                            case "U_D2_ON_MIN":
                            case "U_D2_ON_MAX":
                            case "U_D3_ON_MIN":
                            case "U_D3_ON_MAX":
                            case "U_D4_ON_MIN":
                            case "U_D4_ON_MAX":
                                VystupyDigitalni_U();
                                break;

                            case "I_3.7_MIN":
                            case "I_3.7_MAX":
                            case "I_10_MIN":
                            case "I_10_MAX":
                            case "I_23_MIN":
                            case "I_23_MAX":
                                VystupAnalog();
                                break;

                            case "S_U_ZAL":
                                U_ZAL();
                                break;

                            case "U_LQ1_MIN":
                            case "U_LQ1_MAX":
                            case "U_LQ2_MIN":
                            case "U_LQ2_MAX":
                            case "U_LQ3_MIN":
                            case "U_LQ3_MAX":
                            case "U_LQ4_MIN":
                            case "U_LQ4_MAX":
                            case "U_LQ5_MIN":
                            case "U_LQ5_MAX":
                            case "U_LQ6_MIN":
                            case "U_LQ6_MAX":
                                LQ1_6();
                                break;

                        } // switch
                    } // for each

                }
                finally
                {
                    // The tester is closed on a normal end, on the early return and on any
                    // exception.
                    Tester_Close();
                }
            } // Parametry()

            #region ***** PRIVATE *****
            /// <summary>
            /// Plays the NactiHlavicku sound, the one CekejDeska uses when it starts waiting for
            /// the board.
            /// </summary>
            private static void Zahrej()
            {
                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.NactiHlavicku);
            }

            /// <summary>
            /// Checks that a board sits in the needle bed, through one reading on the meter's
            /// internal mode. A reading below 20 counts as seated; for example, 5 passes and 35
            /// does not. Otherwise the operator is prompted and the reading is polled up to
            /// maxPokusuCekej times. The method returns false if no poll passes.
            /// </summary>
            private static bool CekejDeska()
            {
                double U = 0;
                bool stav = true;
                MUXNastav((Tester.MUX0)7, Tester.MUX1.nap, (Tester.MUX2)7, Tester.MUX3.nap, (Tester.MUX4)2, Tester.MUX5.nap, (Tester.MUX6)5, Tester.MUX7.nap); // MOd BIN
                // The routing and meter mode are set once here and kept for every poll below.
                DMUXNastav(0, 0, 0, 0, 7, 0, 0, 0);
                MNastav(Tester.MERVST.M_vnitrni_Preruseni, 0);
                wait.ms(300);
                MCti(out U);
                stav = U < 20;

                if (!stav)
                {
                    Zahrej();
                    frm.textBoxResult.Text = "Založte DPS do jehlového pole";
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.NactiHlavicku);
                    MonitorPrint("\r\nČekám na založení DPS do jehlového pole");
                    // Counts down from 40 to 1. Each pass allows a stop request, waits 300 ms,
                    // reads again and prints the count to the monitor.
                    for (int i = maxPokusuCekej; i > 0; --i)
                    {
                        frm.DotazStopTest();
                        wait.ms(300);

                        MCti(out U);
                        stav = U < 20;
                        // The first reading below 20 plays the ZavestiHlavicku sound and ends the
                        // polling early with stav true.
                        if (stav) { DB.Zahraj(DB.TypHlasky.ZavestiHlavicku); break; }

                        MonitorPrint(i.ToString("0")+" ");
                        // DoEvents lets the window handle its messages between polls, since this
                        // loop runs without returning to the message loop.
                        System.Windows.Forms.Application.DoEvents();
                    }
                    // The prompt text is cleared whether or not the board was found.
                    frm.textBoxResult.Text = string.Empty;
                }


                return stav;
            }
            #endregion
        } // K1-d_procesoru 

        #endregion

    }

}
