/*
 * Runs a series of measurement and communication checks on a board through a tester. Most steps
 * call ZNastav with one or two voltages, set signal routing with MUXNastav and DMUXNastav, choose
 * a meter mode with MNastav, then read with MCti, CtiPrumer or one of the CekejNaInterval helpers
 * and store the value under a text key with frm.Uloz_do_table. The communication steps drive the
 * serial ports usbC0 and usbC1 instead: they set baud rate and DTR, exchange AT commands or Modbus
 * frames, and record "OK" or an "ERR" text. Every step calls MUXNastav and DMUXNastav itself
 * before it measures or talks. The static strings at the end are the AT command and reply texts
 * the modem steps share.
 */
namespace Testovani
{
    using System;
    using System.Windows.Forms;

    internal static partial class Testy
    {
        public static partial class AMR1_d_zakladni_BGA
        {
            /// <summary>
            /// Measures the output set to U and computes the offset k = U - measured. It then calls
            /// ZNastav again with U + k, so the output moves against the error. Example: U = 5.0
            /// and a reading of 4.9 give k = 0.1 and a new setpoint of 5.1. The 3000 ms wait comes
            /// before the single MCti read. The method returns k and prints U, k and the corrected
            /// setpoint to the monitor.
            /// </summary>
            private static double KorekceZdroje(double U)
            {
                double measured = 0.0;
                ZNastav(U, 0.0);
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CA2, Tester.MUX3.CA0, Tester.MUX4.CA2, Tester.MUX5.CY0, Tester.MUX6.CX2, Tester.MUX7.CI0);
                DMUXNastav(0, 0, 1, 0, 3, 1, 1, 0);
                MNastav(Tester.MERVST.UDa200, 0);
                wait.ms(0xbb8L);
                MCti(out measured);
                // Mirroring the reading around U gives the corrected setpoint: U + (U - measured).
                double setpoint = (2.0 * U) - measured;
                ZNastav(setpoint, 0.0);
                MonitorPrint("\r\nKorekce zdroje k=" + (U - measured) + "V, U=" + U + "V, Uk=" + setpoint + "V");
                return (U - measured);
            }

            /// <summary>
            /// Takes a first reading at 4.1 V and sets the next setpoint to 8.0 minus that reading.
            /// Two averaged readings follow, taken on DMUXNastav routes that differ only in the
            /// fifth value (6, then 7). The magnitude of the first and the signed second are summed
            /// and divided by 19.5. Example: first = -0.5 and second = 0.475 give (0.5 + 0.475) /
            /// 19.5 = 0.05.
            /// </summary>
            private static void dU4()
            {
                string key = "dU4_MIN";
                double first = 0.0;
                double second = 0.0;
                ZNastav(4.1, 0.0);
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CA2, Tester.MUX3.CA0, Tester.MUX4.CA2, Tester.MUX5.CY0, Tester.MUX6.CX2, Tester.MUX7.CI0);
                DMUXNastav(0, 0, 2, 0, 3, 1, 1, 0);
                MNastav(Tester.MERVST.UDa200, 0);
                wait.ms(0xbb8L);
                MCti(out first);
                // first is reused after this line: CtiPrumer overwrites it, so the formula below
                // uses the averaged value, not the 4.1 V reading.
                double setpoint = 8.0 - first;
                ZNastav(setpoint, 0.0);
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CA2, Tester.MUX3.CA0, Tester.MUX4.CA2, Tester.MUX5.CY0, Tester.MUX6.CX2, Tester.MUX7.CI0);
                DMUXNastav(0, 0, 2, 0, 6, 0, 1, 0);
                MNastav(Tester.MERVST.UDa200, 0);
                wait.ms(0xfa0L);
                CtiPrumer(out first, 200L, 0x7d0L);
                DMUXNastav(0, 0, 2, 0, 7, 0, 1, 0);
                CtiPrumer(out second, 200L, 0x7d0L);
                double result = (Math.Abs(first) + second) / 19.5;
                // One computed value is stored under both the MIN and the MAX key, so both rows
                // hold the same number.
                frm.Uloz_do_table(key, Convert.ToString(result), 3);
                frm.Uloz_do_table("dU4_MAX", Convert.ToString(result), 3);
            }

            /// <summary>
            /// Reads one averaged value at 7.0 V on the VCC route and stores it under both VCC_MIN
            /// and VCC_MAX.
            /// </summary>
            private static void VCC()
            {
                string key = "VCC_MIN";
                double value = 0.0;
                ZNastav(7.0, 0.0);
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CI0, Tester.MUX3.CI0, Tester.MUX4.CI0, Tester.MUX5.CI0, Tester.MUX6.CX2, Tester.MUX7.CX3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 2);
                MNastav(Tester.MERVST.UDa200, 0);
                // Like the other single-value steps, this uses the argument set 3, 200, 5000
                // (0x1388) and 1000 (0x3e8).
                CekejNaIntervalPrumerMin(key, out value, 3, 200L, 0x1388L, 0x3e8L);
                frm.Uloz_do_table(key, Convert.ToString(value), 3);
                frm.Uloz_do_table("VCC_MAX", Convert.ToString(value), 3);
            }

            /// <summary>
            /// Same procedure as VCC, but the last DMUXNastav value is 1 instead of 2 and
            /// BINNastav(4) is active during the reading.
            /// </summary>
            private static void U_plus()
            {
                string key = "U+_MIN";
                double value = 0.0;
                ZNastav(7.0, 0.0);
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CI0, Tester.MUX3.CI0, Tester.MUX4.CI0, Tester.MUX5.CI0, Tester.MUX6.CX2, Tester.MUX7.CX3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 1);
                BINNastav(4);
                MNastav(Tester.MERVST.UDa200, 0);
                CekejNaIntervalPrumerMin(key, out value, 3, 200L, 0x1388L, 0x3e8L);
                frm.Uloz_do_table(key, Convert.ToString(value), 3);
                frm.Uloz_do_table("U+_MAX", Convert.ToString(value), 3);
                // BINNastav(0) runs only when no exception ends the method earlier, and the
                // following steps are called with it in that state.
                BINNastav(0);
            }

            /// <summary>
            /// Measures the same point twice. First it waits for a reading near -0.3 and stores it
            /// as U1+OFF. Then it switches only MUX3 from CI0 to CA0 and stores the second reading
            /// as both ON_MIN and ON_MAX.
            /// </summary>
            private static void U1_plus()
            {
                string key = "U1+OFF";
                double value = 0.0;
                ZNastav(7.0, 0.0);
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CI0, Tester.MUX3.CI0, Tester.MUX4.CI0, Tester.MUX5.CI0, Tester.MUX6.CX2, Tester.MUX7.CX3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                BINNastav(8);
                MNastav(Tester.MERVST.UDa200, 0);
                // Unlike the Min variant used elsewhere, CekejNaIntervalPrumer takes a target
                // value, here -0.3. The last argument is 400 instead of 1000.
                CekejNaIntervalPrumer(key, out value, -0.3, 3, 200L, 0x1388L, 400L);
                frm.Uloz_do_table(key, Convert.ToString(value), 3);
                key = "U1+ON_MIN";
                // Only MUX3 changes here, and the DMUXNastav routing and meter mode set above stay
                // as they are for the ON reading.
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CI0, Tester.MUX3.CA0, Tester.MUX4.CI0, Tester.MUX5.CI0, Tester.MUX6.CX2, Tester.MUX7.CX3);
                CekejNaIntervalPrumerMin(key, out value, 3, 200L, 0x1388L, 0x3e8L);
                frm.Uloz_do_table(key, Convert.ToString(value), 3);
                frm.Uloz_do_table("U1+ON_MAX", Convert.ToString(value), 3);
                BINNastav(0);
            }

            /// <summary>
            /// Reads on a route where MUX6 and MUX7 are swapped (CX3 and CX2) compared with VCC.
            /// The DMUXNastav values are 3 and 7.
            /// </summary>
            private static void UNAP18()
            {
                string key = "UNAP18_MIN";
                double value = 0.0;
                ZNastav(7.0, 0.0);
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CI0, Tester.MUX3.CA0, Tester.MUX4.CI0, Tester.MUX5.CI0, Tester.MUX6.CX3, Tester.MUX7.CX2);
                DMUXNastav(0, 0, 0, 0, 0, 0, 3, 7);
                MNastav(Tester.MERVST.UDa200, 0);
                CekejNaIntervalPrumerMin(key, out value, 3, 200L, 0x1388L, 0x3e8L);
                frm.Uloz_do_table(key, Convert.ToString(value), 3);
                frm.Uloz_do_table("UNAP18_MAX", Convert.ToString(value), 3);
            }

            /// <summary>
            /// The routing is set before ZNastav, and there is a 2000 ms wait before MUX3 is
            /// connected. Two readings are then taken on the same route with targets -1.0 and 1.0,
            /// stored as RESET_0 and RESET_1.
            /// </summary>
            private static void U12_RESET()
            {
                string key = "U12_RESET_0";
                double value = 0.0;
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CI0, Tester.MUX3.CI0, Tester.MUX4.CI0, Tester.MUX5.CX3, Tester.MUX6.CX2, Tester.MUX7.CI0);
                ZNastav(7.0, 0.0);
                wait.ms(0x7d0L);
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CI0, Tester.MUX3.CA0, Tester.MUX4.CI0, Tester.MUX5.CX3, Tester.MUX6.CX2, Tester.MUX7.CI0);
                DMUXNastav(0, 0, 0, 0, 0, 1, 1, 0);
                MNastav(Tester.MERVST.UDa200, 0);
                CekejNaIntervalPrumer(key, out value, -1.0, 3, 200L, 0x1388L, 0x3e8L);
                frm.Uloz_do_table(key, Convert.ToString(value), 3);
                key = "U12_RESET_1";
                // Nothing between the two reads changes the routing or the supply. The second call
                // differs only in its target of 1.0.
                CekejNaIntervalPrumer(key, out value, 1.0, 3, 200L, 0x1388L, 0x3e8L);
                frm.Uloz_do_table(key, Convert.ToString(value), 3);
            }

            /// <summary>
            /// ZNastav gets a second value of 12.0 here, where the earlier steps pass 0.0. The
            /// single reading is stored under both U16 keys.
            /// </summary>
            private static void U16()
            {
                string key = "U16_MIN";
                double value = 0.0;
                ZNastav(7.0, 12.0);
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CI0, Tester.MUX3.CI0, Tester.MUX4.CI0, Tester.MUX5.CI0, Tester.MUX6.CX2, Tester.MUX7.CX3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 5);
                MNastav(Tester.MERVST.UDa200, 0);
                CekejNaIntervalPrumerMin(key, out value, 3, 200L, 0x1388L, 0x3e8L);
                frm.Uloz_do_table(key, Convert.ToString(value), 3);
                frm.Uloz_do_table("U16_MAX", Convert.ToString(value), 3);
            }

            /// <summary>
            /// Reads with MUX2 on CA2 and a target of 1.0 for DO2_1. It then moves MUX2 to CX0 and
            /// reads with a target of 0.1 for DO2_0. Everything else stays as it is.
            /// </summary>
            private static void DO2()
            {
                string key = "DO2_1";
                double value = 0.0;
                ZNastav(7.0, 12.0);
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CA2, Tester.MUX3.CI0, Tester.MUX4.CI0, Tester.MUX5.CI0, Tester.MUX6.CX2, Tester.MUX7.CX3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 4);
                MNastav(Tester.MERVST.UDa200, 0);
                CekejNaIntervalPrumer(key, out value, 1.0, 3, 200L, 0x1388L, 0x3e8L);
                frm.Uloz_do_table(key, Convert.ToString(value), 3);
                key = "DO2_0";
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CX0, Tester.MUX3.CI0, Tester.MUX4.CI0, Tester.MUX5.CI0, Tester.MUX6.CX2, Tester.MUX7.CX3);
                CekejNaIntervalPrumer(key, out value, 0.1, 3, 200L, 0x1388L, 0x3e8L);
                frm.Uloz_do_table(key, Convert.ToString(value), 3);
            }

            /// <summary>
            /// Sends a Modbus coil command on usbC1 at 38400 baud (0x9600) with DTR low, then waits
            /// 300 ms. It reads the output at 7.0 V with a target of 1.0. Lowering the first
            /// ZNastav value to 4.9 gives the second reading, with a target of 0.1.
            /// </summary>
            private static void DO1()
            {
                string key = "DO1_1";
                double value = 0.0;
                ZNastav(7.0, 12.0);
                usbC1.SetBaud(0x9600);
                usbC1.SetDtr(false);
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CI0, Tester.MUX3.CI0, Tester.MUX4.CK2, Tester.MUX5.CY1, Tester.MUX6.CX2, Tester.MUX7.CI0);
                DMUXNastav(0, 0, 0, 0, 0, 5, 1, 0);
                // No try/catch wraps this call, so any exception it throws ends DO1 before a
                // result is stored.
                MODBUS.Modbus.FSCoilModbus(usbC1, 250, MODBUS.CA.Reset_nacti_koef_MS, true, 2);
                wait.ms(300L);
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CI0, Tester.MUX3.CA0, Tester.MUX4.CI0, Tester.MUX5.CI0, Tester.MUX6.CX2, Tester.MUX7.CX3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 3);
                MNastav(Tester.MERVST.UDa200, 0);
                CekejNaIntervalPrumer(key, out value, 1.0, 3, 200L, 0x1388L, 0x3e8L);
                frm.Uloz_do_table(key, Convert.ToString(value), 3);
                key = "DO1_0";
                // Only the first ZNastav value changes between the DO1_1 and DO1_0 readings.
                // Routing and meter mode carry over.
                ZNastav(4.9, 12.0);
                CekejNaIntervalPrumer(key, out value, 0.1, 3, 200L, 0x1388L, 0x3e8L);
                frm.Uloz_do_table(key, Convert.ToString(value), 3);
            }

            /// <summary>
            /// Checks that the output goes above 2.8 at 5.1 V and below 0.1 at 4.9 V. Each check
            /// polls MCti once per second, up to 7 times for the first and up to 5 for the second.
            /// A check that runs out of polls appends its text with the last reading, for example
            /// "log1(2.5V)". If no text was added, the stored result is "OK".
            /// </summary>
            private static void BAT_ERR()
            {
                string key = "BAT_ERR_0_1";
                double value = 0.0;
                string errors = string.Empty;
                ZNastav(5.1, 0.0);
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CI0, Tester.MUX3.CA0, Tester.MUX4.CA2, Tester.MUX5.CI0, Tester.MUX6.CX2, Tester.MUX7.CI0);
                DMUXNastav(0, 0, 0, 0, 5, 0, 1, 0);
                MNastav(Tester.MERVST.UDa200, 0);
                int polls = 0;
                // A reading above 2.8 or a stop request ends the loop with polls below 7, so
                // neither case adds log1 text.
                while (polls < 7)
                {
                    if (frm.StopTest)
                    {
                        break;
                    }
                    MCti(out value);
                    if (value > 2.8)
                    {
                        break;
                    }
                    wait.ms(0x3e8L);
                    polls++;
                }
                // value holds the last reading, which is the value shown in the error text.
                if (polls.Equals(7))
                {
                    errors = errors + "log1(" + value.ToString("0.###") + "V)";
                }
                ZNastav(4.9, 0.0);
                polls = 0;
                // polls was reset above, so this loop counts on its own, from 0 to 5.
                while (polls < 5)
                {
                    if (frm.StopTest)
                    {
                        break;
                    }
                    MCti(out value);
                    if (value < 0.1)
                    {
                        break;
                    }
                    wait.ms(0x3e8L);
                    polls++;
                }
                // Only an exhausted loop sets polls to 5. A break on a low reading or on StopTest
                // leaves it below 5.
                if (polls.Equals(5))
                {
                    errors = errors + "log0(" + value.ToString("0.###") + "V)";
                }
                errors = errors.TrimEnd(new char[] { ';' });
                frm.Uloz_do_table(key, string.IsNullOrEmpty(errors) ? "OK" : ("ERR " + errors));
            }

            /// <summary>
            /// Reads at 7.0 V and 12.0 on a route with DMUXNastav values 5 and 7. The value is
            /// stored under both ULED_PWR keys.
            /// </summary>
            private static void ULED_PWR()
            {
                string key = "ULED_PWR_MIN";
                double value = 0.0;
                ZNastav(7.0, 12.0);
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CI0, Tester.MUX3.CI0, Tester.MUX4.CI0, Tester.MUX5.CI0, Tester.MUX6.CX3, Tester.MUX7.CX2);
                DMUXNastav(0, 0, 0, 0, 0, 0, 5, 7);
                MNastav(Tester.MERVST.UDa200, 0);
                CekejNaIntervalPrumerMin(key, out value, 3, 200L, 0x1388L, 0x3e8L);
                frm.Uloz_do_table(key, Convert.ToString(value), 3);
                frm.Uloz_do_table("ULED_PWR_MAX", Convert.ToString(value), 3);
            }

            /// <summary>
            /// First reads with usbC0 at 1200 baud (0x4b0) and DTR high, waiting for a value near
            /// 2.0. Then it writes 100 bytes to usbC0 and reads once, 200 ms after WriteBuf
            /// returns, for ULED_COM_0. At 10 bits per byte, 100 bytes at 1200 baud take about 833
            /// ms on the line.
            /// </summary>
            private static void ULED_COM()
            {
                string key = "ULED_COM_1";
                double value = 0.0;
                usbC0.SetBaud(0x4b0);
                usbC0.SetDtr(true);
                ZNastav(7.0, 0.0);
                MUXNastav(Tester.MUX0.CK0, Tester.MUX1.CK2, Tester.MUX2.CI0, Tester.MUX3.CI0, Tester.MUX4.CI0, Tester.MUX5.CI0, Tester.MUX6.CX3, Tester.MUX7.CX2);
                DMUXNastav(0, 0, 0, 0, 0, 0, 6, 7);
                MNastav(Tester.MERVST.UDa200, 0);
                CekejNaInterval(key, out value, 2.0, 3, 200L, 0x1388L, 0x3e8L);
                frm.Uloz_do_table(key, Convert.ToString(value), 3);
                key = "ULED_COM_0";
                byte[] buf = new byte[100];
                for (int i = 0; i < 100; i++)
                {
                    // 170 is 0xAA, binary 10101010, so the line toggles on every bit.
                    buf[i] = 170;
                }
                usbC0.WriteBuf(buf, buf.Length);
                wait.ms(200L);
                // This is a single MCti read with no averaging or target, unlike ULED_COM_1 above.
                MCti(out value);
                frm.Uloz_do_table(key, Convert.ToString(value), 3);
            }

            /// <summary>
            /// Sets both ports to 57600 baud (0xe100) with DTR high and runs TestKomunikace between
            /// them. It makes up to 5 attempts, 1000 ms apart. frm.DotazStopTest is called before
            /// every attempt.
            /// </summary>
            private static void RXD_ALL()
            {
                string key = "RXD_ALL";
                usbC0.SetBaud(0xe100);
                usbC0.SetDtr(true);
                usbC1.SetBaud(0xe100);
                usbC1.SetDtr(true);
                ZNastav(7.0, 0.0);
                MUXNastav(Tester.MUX0.CK0, Tester.MUX1.CK2, Tester.MUX2.CI0, Tester.MUX3.CI0, Tester.MUX4.CK2, Tester.MUX5.CY1, Tester.MUX6.CX2, Tester.MUX7.CI0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 7, 0);
                int attempt = 0;
                // Up to 5 attempts, 1 s apart. attempt stays below 5 only when an attempt succeeded,
                // which the result check relies on.
                for (attempt = 0; attempt < 5; attempt++)
                {
                    frm.DotazStopTest();
                    if (TestKomunikace(usbC0, usbC1, 50L))
                    {
                        break;
                    }
                    wait.ms(0x3e8L);
                }
                // attempt is only below 5 after a break on success, so this maps success to "OK"
                // and five failures to "ERR".
                frm.Uloz_do_table(key, (attempt < 5) ? "OK" : "ERR");
            }

            /// <summary>
            /// Same attempt loop as RXD_ALL, but MUX3 is on CA0 and the sixth DMUXNastav value is
            /// 2, so a different line is checked.
            /// </summary>
            private static void U12_TXD()
            {
                string key = "U12_TXD";
                usbC0.SetBaud(0xe100);
                usbC0.SetDtr(true);
                usbC1.SetBaud(0xe100);
                usbC1.SetDtr(true);
                ZNastav(7.0, 0.0);
                MUXNastav(Tester.MUX0.CK0, Tester.MUX1.CK2, Tester.MUX2.CI0, Tester.MUX3.CA0, Tester.MUX4.CK2, Tester.MUX5.CY1, Tester.MUX6.CX2, Tester.MUX7.CI0);
                DMUXNastav(0, 0, 0, 0, 0, 2, 7, 0);
                int attempt = 0;
                // Same retry scheme as RXD_ALL: after 5 failures attempt equals 5 and the result is
                // ERR.
                for (attempt = 0; attempt < 5; attempt++)
                {
                    frm.DotazStopTest();
                    if (TestKomunikace(usbC0, usbC1, 50L))
                    {
                        break;
                    }
                    wait.ms(0x3e8L);
                }
                frm.Uloz_do_table(key, (attempt < 5) ? "OK" : "ERR");
            }

            /// <summary>
            /// The file path is the application start folder joined with the PATH cell of the
            /// current grid row. A missing file throws before anything is switched. After
            /// PrepModemBd, both ports run at 38400 baud and each file line is sent with
            /// ModemAnswer, which must reply OK. Then AT+CGSN is sent, and the digit line taken
            /// from the reply is written to the database with the production number from txtVyrC.
            /// </summary>
            private static void U12_RXD()
            {
                string key = "U12_RXD";
                string error = string.Empty;
                string path = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                if (!System.IO.File.Exists(path))
                {
                    throw new Exception("(!File.Exists(" + path + "))");
                }
                // The candidate rates 115200 (0x1c200), 38400 (0x9600) and 4800 (0x12c0) are
                // passed with a target of 38400. A false return throws, so U12_RXD stores no
                // result in that case.
                if (!AMR1_d_zakladni_MOLEX.PrepModemBd(usbC1, 0x9600, new uint[] { 0x1c200, 0x9600, 0x12c0 }))
                {
                    throw new Exception("Nepodařilo se přepnout modem na 4800Bd");
                }
                MUXNastav(Tester.MUX0.CK0, Tester.MUX1.CK2, Tester.MUX2.CI0, Tester.MUX3.CA0, Tester.MUX4.CK2, Tester.MUX5.CY1, Tester.MUX6.CX2, Tester.MUX7.CI0);
                DMUXNastav(0, 0, 0, 0, 0, 3, 7, 0);
                usbC0.SetBaud(0x9600);
                usbC0.SetDtr(true);
                usbC1.SetBaud(0x9600);
                usbC1.SetDtr(true);
                MonitorPrint("\r\n==========\r\nzápis ze souboru");
                // Lines are sent in file order, and the first one without an OK stops the loop.
                // That line is kept in the error text, and the IMEI read below is skipped.
                foreach (string line in System.IO.File.ReadAllLines(path))
                {
                    if (!ModemAnswer(usbC0, usbC1, line, OK, 10))
                    {
                        error = "(zápis ze souboru " + line + " na 38400Bd)";
                        break;
                    }
                }
                if (string.IsNullOrEmpty(error))
                {
                    string iMEI = string.Empty;
                    string Dat = string.Empty;
                    MonitorPrint("\r\n==========\r\nčtení IMEI");
                    // This overload also returns the reply text in Dat. The last two arguments are
                    // 10 and 1000 (0x3e8).
                    if (ModemAnswer(usbC0, usbC1, IMEI, OK, ref Dat, 10, 0x3e8))
                    {
                        // OnlyDigitLine picks the digit line out of the raw reply. The database
                        // call uses that text together with the production number.
                        iMEI = OnlyDigitLine(Dat);
                        GenDB.DB.DeleteInsertIMEI(iMEI, frm.txtVyrC.Text);
                        MonitorPrint(string.Concat(new object[] { "\r\n==========\r\nIMEI: ", iMEI, "\r\npro VYR_C: ", frm.txtVyrC.Text, "\r\nzapsán do tabulky dbo.IMEI\r\n==========" }));
                    }
                    else
                    {
                        error = "(čtení IMEI na 38400Bd)";
                    }
                }
                frm.Uloz_do_table(key, string.IsNullOrEmpty(error) ? "OK" : ("ERR" + error));
            }

            /// <summary>
            /// Switches the modem to 38400 baud, sends AT+CGMR and takes the reply line that
            /// FindLine returns for "S/W v". The prefix is removed and the rest trimmed, so a line
            /// "S/W v1.2" would give "1.2". An empty result, or a failed exchange, stores the ERR
            /// text instead of a version.
            /// </summary>
            private static void VER_SW_MODEM()
            {
                string key = "VER_SW_MODEM";
                string version = string.Empty;
                string Dat = string.Empty;
                // The candidate list here starts with 38400, where U12_RXD starts with 115200.
                if (!AMR1_d_zakladni_MOLEX.PrepModemBd(usbC1, 0x9600, new uint[] { 0x9600, 0x1c200, 0x12c0 }))
                {
                    throw new Exception("Nepodařilo se přepnout modem na 38400Bd");
                }
                MUXNastav(Tester.MUX0.CK0, Tester.MUX1.CK2, Tester.MUX2.CI0, Tester.MUX3.CA0, Tester.MUX4.CK2, Tester.MUX5.CY1, Tester.MUX6.CX2, Tester.MUX7.CI0);
                DMUXNastav(0, 0, 0, 0, 0, 3, 7, 0);
                usbC0.SetBaud(0x9600);
                usbC0.SetDtr(true);
                usbC1.SetBaud(0x9600);
                usbC1.SetDtr(true);
                MonitorPrint("\r\n==========\r\nčtení VER FW");
                if (ModemAnswer(usbC0, usbC1, FW, OK, ref Dat, 5, 0x3e8))
                {
                    version = FindLine(Dat, FWVER).Replace(FWVER, "").Trim();
                }
                frm.Uloz_do_table(key, !string.IsNullOrEmpty(version) ? version : "ERR (čtení VER FW na 38400Bd)");
            }

            /// <summary>
            /// Uses the IDa60 meter mode where the other single-value steps use UDa200. It also
            /// waits longer: 500, 60000 (0xea60) and 2000 (0x7d0) in place of 200, 5000 and 1000.
            /// </summary>
            private static void IKL_ON()
            {
                string key = "IKL_ON_MIN";
                double value = 0.0;
                ZNastav(7.0, 0.0);
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CI0, Tester.MUX3.CA0, Tester.MUX4.CI0, Tester.MUX5.CI0, Tester.MUX6.CX2, Tester.MUX7.CI0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                MNastav(Tester.MERVST.IDa60, 0);
                CekejNaIntervalPrumerMin(key, out value, 3, 500L, 0xea60L, 0x7d0L);
                frm.Uloz_do_table(key, Convert.ToString(value), 3);
                frm.Uloz_do_table("IKL_ON_MAX", Convert.ToString(value), 3);
            }

            /// <summary>
            /// Switches the modem to 38400 baud, routes both ports with the sixth DMUXNastav value
            /// at 4, and stores whether ATE0 is answered with OK.
            /// </summary>
            private static void TXD_MODEM()
            {
                string key = "TXD_MODEM";
                if (!AMR1_d_zakladni_MOLEX.PrepModemBd(usbC1, 0x9600, new uint[] { 0x9600, 0x1c200, 0x12c0 }))
                {
                    throw new Exception("Nepodařilo se přepnout modem na 38400Bd");
                }
                usbC0.SetBaud(0x9600);
                usbC0.SetDtr(true);
                usbC1.SetBaud(0x9600);
                usbC1.SetDtr(true);
                MUXNastav(Tester.MUX0.CK0, Tester.MUX1.CK2, Tester.MUX2.CI0, Tester.MUX3.CA0, Tester.MUX4.CK2, Tester.MUX5.CY1, Tester.MUX6.CX2, Tester.MUX7.CI0);
                DMUXNastav(0, 0, 0, 0, 0, 4, 7, 0);
                MonitorPrint("\r\n==========\r\ntest komunikace 38400");
                bool answered = ModemAnswer(usbC0, usbC1, ATE0, OK, 10);
                frm.Uloz_do_table(key, answered ? "OK" : "ERR");
            }

            /// <summary>
            /// Checks the modem reply at 4800 baud and then at 38400. For each rate it calls
            /// PrepModemBd, sets both ports, clears usbC0 with PurgeTxRx, and sends ATE0 with usbC0
            /// given as both ports. Failures add to the error text, so if both fail the result is
            /// "ERR(4800Bd)(38400Bd)".
            /// </summary>
            private static void RS485()
            {
                string key = "RS485";
                string error = string.Empty;
                if (!AMR1_d_zakladni_MOLEX.PrepModemBd(usbC1, 0x12c0, new uint[] { 0x9600, 0x12c0, 0x1c200 }))
                {
                    throw new Exception("Nepodařilo se přepnout modem na 4800Bd");
                }
                MUXNastav(Tester.MUX0.CK0, Tester.MUX1.CK2, Tester.MUX2.CI0, Tester.MUX3.CA0, Tester.MUX4.CI0, Tester.MUX5.CI0, Tester.MUX6.CX2, Tester.MUX7.CI0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                usbC0.SetBaud(0x12c0);
                usbC0.SetDtr(true);
                usbC1.SetBaud(0x12c0);
                usbC1.SetDtr(true);
                // PurgeTxRx clears data left in the usbC0 buffers before ModemAnswer reads the
                // reply on the same port.
                usbC0.PurgeTxRx();
                if (!ModemAnswer(usbC0, usbC0, ATE0, OK, 5))
                {
                    error = "(4800Bd)";
                }
                // The second PrepModemBd call lists 4800 first among its candidates, the rate set
                // just above.
                if (!AMR1_d_zakladni_MOLEX.PrepModemBd(usbC1, 0x9600, new uint[] { 0x12c0, 0x9600, 0x1c200 }))
                {
                    throw new Exception("Nepodařilo se přepnout modem na 38400Bd");
                }
                MUXNastav(Tester.MUX0.CK0, Tester.MUX1.CK2, Tester.MUX2.CI0, Tester.MUX3.CA0, Tester.MUX4.CI0, Tester.MUX5.CI0, Tester.MUX6.CX2, Tester.MUX7.CI0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                usbC0.SetBaud(0x9600);
                usbC0.SetDtr(true);
                usbC1.SetBaud(0x9600);
                usbC1.SetDtr(true);
                usbC0.PurgeTxRx();
                if (!ModemAnswer(usbC0, usbC0, ATE0, OK, 5))
                {
                    error = error + "(38400Bd)";
                }
                frm.Uloz_do_table(key, string.IsNullOrEmpty(error) ? "OK" : ("ERR" + error));
            }

            /// <summary>
            /// Reads Modbus registers over usbC1 and stores them next to tester measurements. The
            /// Modbus reset is retried up to 5 times, 300 ms apart, and the fifth failure throws. A
            /// stop request leaves the loop without a throw, so the register reads still run. The
            /// pairs stored are current, then current with the reference, then temperature, then
            /// supply voltage.
            /// </summary>
            private static void _1WIRE()
            {
                string key = "I_1W";
                double value = 0.0;
                long reg = 0L;
                double voltage = 0.0;
                usbC1.SetBaud(0x9600);
                usbC1.SetDtr(false);
                ZNastav(7.0, 0.0);
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CI0, Tester.MUX3.CI0, Tester.MUX4.CK2, Tester.MUX5.CY1, Tester.MUX6.CX2, Tester.MUX7.CI0);
                DMUXNastav(0, 0, 0, 0, 0, 5, 7, 0);
                wait.ms(0x3e8L);
                for (int i = 0; i < 5; i++)
                {
                    if (frm.StopTest)
                    {
                        break;
                    }
                    try
                    {
                        MODBUS.Modbus.FSCoilModbus(usbC1, 250, MODBUS.CA.ResetSlaby, true, 1);
                        wait.ms(300L);
                        break;
                    }
                    catch (Exception)
                    {
                        if (i == 4)
                        {
                            throw new Exception("MSP na usbC1 nekomunikuje");
                        }
                        wait.ms(300L);
                    }
                }
                // The register value is cast to ushort, so only its low 16 bits count. Each count
                // is 0.00013298, so reg = 1000 gives 0.13298.
                MODBUS.Modbus.CtiRegModbus(usbC1, out reg, 250, regMSP.okam_proud, 1, 2);
                double current = 0.00013298000000000002 * ((ushort) reg);
                frm.Uloz_do_table(key, Convert.ToString(current), 3);
                key = "I_ETAL_Z";
                ZNastav(7.0, 3.5);
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CI2, Tester.MUX3.CI0, Tester.MUX4.CK2, Tester.MUX5.CY1, Tester.MUX6.CX2, Tester.MUX7.CI0);
                DMUXNastav(0, 0, 3, 0, 0, 5, 7, 0);
                // Meter mode U3WIR is used for this single reading. The averaged value is stored
                // with its sign inverted.
                MNastav(Tester.MERVST.U3WIR, 0);
                wait.ms(0x3e8L);
                CtiPrumer(out value, 200L, 0x7d0L);
                frm.Uloz_do_table(key, Convert.ToString(value * -1.0), 3);
                key = "I_1W_Z";
                // Same retry scheme as the first loop, repeated after the supply and routing
                // change to 7.0 and 3.5.
                for (int j = 0; j < 5; j++)
                {
                    if (frm.StopTest)
                    {
                        break;
                    }
                    try
                    {
                        MODBUS.Modbus.FSCoilModbus(usbC1, 250, MODBUS.CA.ResetSlaby, true, 1);
                        wait.ms(300L);
                        break;
                    }
                    catch (Exception)
                    {
                        if (j == 4)
                        {
                            throw new Exception("MSP na usbC1 nekomunikuje");
                        }
                        wait.ms(300L);
                    }
                }
                MODBUS.Modbus.CtiRegModbus(usbC1, out reg, 250, regMSP.okam_proud, 1, 2);
                current = 0.00013298000000000002 * ((ushort) reg);
                // This overload passes I_ETAL_Z as an extra argument, so the 1-Wire current is
                // stored alongside the reference key.
                frm.Uloz_do_table(key, "I_ETAL_Z", Convert.ToString(current), 3);
                key = "T_ETAL";
                double etalonT = tester.TeplCti();
                // ChybaTester runs right after TeplCti and before the temperature is stored.
                ChybaTester();
                frm.Uloz_do_table(key, Convert.ToString(etalonT), 2);
                key = "T_1W";
                MODBUS.Modbus.CtiRegModbus(usbC1, out reg, 250, regMSP.teplota, 1, 2);
                // Each count is 0.125, so reg = 200 gives 25.0.
                double temperature = 0.125 * ((ushort) reg);
                frm.Uloz_do_table(key, "T_ETAL", Convert.ToString(temperature), 2);
                key = "U_ETAL";
                MODBUS.Modbus.CtiRegModbus(usbC1, out reg, 250, regMSP.napaj_napeti, 1, 2);
                // voltage is read from the register here but stored only at the end. The tester
                // reading of the same supply comes first. Each count is 0.015616, so reg = 448
                // gives about 6.996.
                voltage = 0.015616 * ((ushort) reg);
                MUXNastav(Tester.MUX0.CI0, Tester.MUX1.CI0, Tester.MUX2.CI0, Tester.MUX3.CI0, Tester.MUX4.CA2, Tester.MUX5.CI0, Tester.MUX6.CX2, Tester.MUX7.CI0);
                DMUXNastav(0, 0, 0, 0, 3, 0, 1, 0);
                MNastav(Tester.MERVST.UDa200, 0);
                wait.ms(0x3e8L);
                CtiPrumer(out value, 200L, 0x7d0L);
                frm.Uloz_do_table(key, Convert.ToString(value), 3);
                frm.Uloz_do_table("U_1W", "U_ETAL", Convert.ToString(voltage), 3);
            }


            /// <summary>
            /// Command and reply texts passed to ModemAnswer. Every exchange in the shown steps
            /// expects OK as the reply.
            /// </summary>
            private static string ATE0 = "ATE0";
            private static string ATBAUD = "AT+IPR=";
            private static string ATW = "AT&W";
            private static string OK = "OK";
            private static string IMEI = "AT+CGSN";
            private static string FW = "AT+CGMR";
            private static string FWVER = "S/W v";
        }
    }
}
