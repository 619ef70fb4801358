/*
 * Runs a series of production-test steps, each a static method that configures the tester
 * (ZNastav, MUXNastav, DMUXNastav, MNastav, BINNastav), then checks meter readings or talks to the
 * unit over usbC0/usbC1, and stores a named OK/ERR or numeric result through frm.Uloz_do_table.
 * The steps share static state they do not own: the ports usbC0 and usbC1, the retry count
 * repeatCom, the module address AdrModul and the form frm, whose DotazStopTest is called inside
 * retry loops. Most communication uses one retry pattern: try up to repeatCom times, break on
 * success, continue on an exception, and throw once the attempt index reaches 9. KorekceRTC_Tunel
 * needs a strict order: prepare registers, persist and reset, measure, write the correction to
 * register 6, persist again, then check the RTC status bit.
 */
#define Diag
using System;
using System.Threading;
using MODBUS;
using Telves.Comms.Core.Enums;

#pragma warning disable 659
namespace Testovani {
    internal static partial class Testy {
                public static partial class AMR03 {


            /// <summary>
            /// Makes three window checks and reports one combined result. Two AC checks run on DMUX
            /// channels 7 and 6 at ZNastav 12.7, and one DC check runs at 10.45. A failed check
            /// adds to err but does not stop the step, so every check runs before the single OK/ERR
            /// is stored.
            /// </summary>
            static void VYP_LOAD() {
                string TESTNAME = "VYP_LOAD";
                int err = 0;
                ZNastav(12.7);
                MUXNastav(Tester.MUX0._5MonDiagToshTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._7PlusVBAudio, Tester.MUX3._7PlusVBPOK, Tester.MUX4._7PlusVBmGLS, Tester.MUX5._7PlusVBmULS, Tester.MUX6._2USBVBmK0, Tester.MUX7._5KOM);
                DMUXNastav(0, 0, 0, 0, 0, 0, 4, 7);
                MNastav(Tester.MERVST.AC, 6);
                BINNastav(1);
                double tmpValue;
                // The window is 8e-3 to 30e-3. A false result from CekejNaInterval counts as one
                // failure.
                if (!CekejNaInterval(out tmpValue, 8e-3, 30e-3, 1000, 20000))
                    err++;
                // Only the last DMUX entry changes, from 7 to 6, so the same AC window is applied
                // to a second channel.
                DMUXNastav(0, 0, 0, 0, 0, 0, 4, 6);
                if (!CekejNaInterval(out tmpValue, 8e-3, 30e-3, 1000, 20000))
                    err++;

                // The last MUX entry switches to _3MmK and the meter goes to DC range 0 before
                // ZNastav drops from 12.7 to 10.45. Only then is the 2.5 to 3.5 window checked, so
                // this order must stay.
                MUXNastav(Tester.MUX0._5MonDiagToshTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._7PlusVBAudio, Tester.MUX3._7PlusVBPOK, Tester.MUX4._7PlusVBmGLS, Tester.MUX5._7PlusVBmULS, Tester.MUX6._2USBVBmK0, Tester.MUX7._3MmK);
                MNastav(Tester.MERVST.DC, 0);
                ZNastav(10.45);
                if (!CekejNaInterval(out tmpValue, 2.5, 3.5, 1000, 20000))
                    err++;
                // err is only compared with zero. One failure and three failures both give "ERR",
                // and the count itself is never stored.
                frm.Uloz_do_table(TESTNAME, (err > 0) ? "ERR" : "OK");
            }
            /// <summary>
            /// Runs a single DC window check of 10 to 11 on the last DMUX channel set to 7, with
            /// BINNastav(1) and ZNastav 10.45 already applied. The result is stored as OK/ERR under
            /// "LOAD_T6".
            /// </summary>
            static void LOAD_T6() {
                string TESTNAME = "LOAD_T6";
                int err = 0;

                MUXNastav(Tester.MUX0._5MonDiagToshTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._7PlusVBAudio, Tester.MUX3._7PlusVBPOK, Tester.MUX4._7PlusVBmGLS, Tester.MUX5._7PlusVBmULS, Tester.MUX6._2USBVBmK0, Tester.MUX7._3MmK);
                MNastav(Tester.MERVST.DC, 0);
                BINNastav(1);
                ZNastav(10.45);

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 7);
                double tmpValue;
                if (!CekejNaInterval(out tmpValue, 10, 11, 1000, 20000))
                    err++;
                frm.Uloz_do_table(TESTNAME, (err > 0) ? "ERR" : "OK");
            }
            /// <summary>
            /// BINNastav is set to 1 while ZNastav applies 10.45, then reset to 0 before the meter
            /// is switched to the Ohm20kW range. CtiMin then fills value, and that reading is
            /// stored as text with the extra argument 3 instead of an OK/ERR verdict.
            /// </summary>
            static void IKL10() {
                string TESTNAME = "IKL10";

                BINNastav(1);
                ZNastav(10.45);

                BINNastav(0);
                MNastav(Tester.MERVST.Ohm20kW, 0);
                double value;
                CtiMin(TESTNAME, out value, 3, 120, 4000, 1000);
                frm.Uloz_do_table(TESTNAME, value.ToString(), 3);
            }
            /// <summary>
            /// Checks the same DMUX channel twice at two ZNastav levels: first it must read near
            /// zero, then inside a positive window. This yields one combined OK/ERR under
            /// "VYP_+12V".
            /// </summary>
            static void VYP_12V() {
                string TESTNAME = "VYP_+12V";
                int err = 0;

                ZNastav(10.45);

                BINNastav(0);
                MUXNastav(Tester.MUX0._5MonDiagToshTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._7PlusVBAudio, Tester.MUX3._7PlusVBPOK, Tester.MUX4._7PlusVBmGLS, Tester.MUX5._3MmK, Tester.MUX6._2USBVBmK0, Tester.MUX7._7PlusVBmUSB);
                DMUXNastav(0, 0, 0, 0, 0, 2, 0, 0);
                MNastav(Tester.MERVST.DC, 0);
                double tmpValue;
                // At ZNastav 10.45 the reading must lie between -0.2 and 0.2. A reading of 0.3,
                // for example, fails this check and adds to err.
                if (!CekejNaInterval(out tmpValue, -2e-1, 2e-1, 1000, 20000))
                    err++;
                // After raising ZNastav to 12.8, the same channel must read between 11 and 15.
                ZNastav(12.8);
                if (!CekejNaInterval(out tmpValue, 11, 15, 1000, 20000))
                    err++;

                frm.Uloz_do_table(TESTNAME, (err > 0) ? "ERR" : "OK");
            }
            /// <summary>
            /// Produces two separate results from one sequence: err covers DMUX channel 7 and is
            /// stored as "ON_MODEM", and errUsbC0 covers channel 6 and is stored as "ZAP_MENIC".
            /// Both channels must read low (-0.2 to 0.8) before the command is sent over usbC0, and
            /// high (2 to 15) after it.
            /// </summary>
            static void ON_MODEM_MENIC() {
                string TESTNAME = "ON_MODEM";
                int err = 0;
                int errUsbC0 = 0;

                MNastav(Tester.MERVST.DC, 0);
                ZNastav(12.8, 5);
                MUXNastav(Tester.MUX0._5MonDiagToshTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._3MmK, Tester.MUX3._7PlusVBPOK, Tester.MUX4._7PlusVBmGLS, Tester.MUX5._7PlusVBmULS, Tester.MUX6._2USBVBmK0, Tester.MUX7._7PlusVBmUSB);
                DMUXNastav(0, 0, 7, 0, 0, 0, 0, 0);
                double value;
                if (!CekejNaInterval(out value, -2e-1, 8e-1, 1000, 20000))
                    err++;
                // Channel 6 is read right after channel 7 and before the command. A failure here
                // counts toward ZAP_MENIC, not ON_MODEM.
                DMUXNastav(0, 0, 6, 0, 0, 0, 0, 0);
                if (!CekejNaInterval(out value, -2e-1, 8e-1, 1000, 20000))
                    errUsbC0++;

                // Retries the command up to repeatCom times, with a 1000 ms pause after each
                // failed attempt. The break after the try block ends the loop on the first
                // success.
                for (int y = 0; y < repeatCom; y++) {
                    frm.DotazStopTest();
                    try {
                        PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.SERIOVE_CISLO_3, 2);
                    } catch (Exception ex) {
                        // On the attempt with index 9, the caught message is wrapped into a new
                        // exception that aborts the step without storing either result.
                        if (y == 9)
                            throw new Exception("Toshiba na usbC0 nekomunikuje(" + ex.Message + ")");
                        wait.ms(1000);
                        continue;
                    }
                    break;
                }

                // DMUX is still on channel 6 from the earlier check, so the first high-level check
                // after the command belongs to errUsbC0.
                if (!CekejNaInterval(out value, 2, 15, 1000, 20000))
                    errUsbC0++;

                // The DMUX is switched back to channel 7 for the ON_MODEM high-level check, so the
                // two post-command checks run in the reverse channel order of the pre-command
                // ones.
                DMUXNastav(0, 0, 7, 0, 0, 0, 0, 0);
                if (!CekejNaInterval(out value, 2, 15, 1000, 20000))
                    err++;

                frm.Uloz_do_table(TESTNAME, (err > 0) ? "ERR" : "OK");
                frm.Uloz_do_table("ZAP_MENIC", (errUsbC0 > 0) ? "ERR" : "OK");
            }

            /// <summary>
            /// Sends one service request over usbC0 with up to repeatCom attempts. The step passes
            /// if any attempt returns without an exception.
            /// </summary>
            static void SKM()
            {
                string TESTNAME = "SKM";

                ZNastav(12.8, 5);
                MUXNastav(Tester.MUX0._5MonDiagToshTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._3MmK, Tester.MUX3._7PlusVBPOK,
                    Tester.MUX4._7PlusVBmGLS, Tester.MUX5._7PlusVBmULS, Tester.MUX6._2USBVBmK0, Tester.MUX7._7PlusVBmUSB);
                DMUXNastav(0, 0, 7, 0, 0, 0, 0, 0);

                int err = 0;
                for (int y = 0; y < repeatCom; y++) {
                    MonitorPrint("Test SKM (" + (y + 1).ToString() + ") pokus");
                    // err is reset at the start of every attempt, so only the last attempt decides
                    // the result. A success after two failures still ends with err = 0 and stores
                    // "OK".
                    err = 0;
                    try {
                        byte[] data_rx = PELMELIO.Pelmelio.ProtPelmelio(usbC0, global::Telves.Comms.Core.Drivers.PelmelioII.PacketGroup.Servisni, PELMELIO.HESLO_ELG.Neni, null, 500, 2);
                    } catch (Exception) {
                        err++;
                        continue;
                    }
                    break;
                }
                frm.Uloz_do_table(TESTNAME, (err > 0) ? "ERR" : "OK");
            }

            /// <summary>
            /// Runs Modbus.TestToshCidloModbusTunel between usbC0 and usbC1 once, with no retry,
            /// under the MUX4/MUX5 and DMUX settings set just before. Any exception is caught and
            /// turned into "ERR", so a failure does not stop the test sequence.
            /// </summary>
            static void SKDK485() {
                string TESTNAME = "SKDK485";

                ZNastav(12.8, 5);
                MUXNastav(Tester.MUX0._5MonDiagToshTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._7PlusVBAudio, Tester.MUX3._7PlusVBPOK, Tester.MUX4._5MonDiagDigiT,
                    Tester.MUX5._6MonIskraT, Tester.MUX6._2USBVBmK0, Tester.MUX7._7PlusVBmUSB);
                DMUXNastav(0, 0, 0, 0, 1, 1, 0, 0);

                int err = 0;
                try {
                    Modbus.TestToshCidloModbusTunel(usbC0, usbC1, 4);
                } catch (Exception) {
                    err++;
                }

                frm.Uloz_do_table(TESTNAME, (err > 0) ? "ERR" : "OK");
            }
            /// <summary>
            /// Runs the same tunnel test as SKDK485 but with a different MUX4 entry and all DMUX
            /// channels at 0, with DTR on usbC1 held high for its duration.
            /// </summary>
            static void SK_RS485() {
                string TESTNAME = "SK_RS485";

                usbC1.SetDtr(true);
                ZNastav(12.8, 5);
                MUXNastav(Tester.MUX0._5MonDiagToshTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._7PlusVBAudio, Tester.MUX3._7PlusVBPOK, Tester.MUX4._4MonDiagAmrT,
                    Tester.MUX5._6MonIskraT, Tester.MUX6._2USBVBmK0, Tester.MUX7._7PlusVBmUSB);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                int err = 0;
                try {
                    Modbus.TestToshCidloModbusTunel(usbC0, usbC1, 4);
                } catch (Exception) {
                    err++;
                }

                // DTR is dropped after the try/catch, so it is cleared whether the tunnel test
                // passed or threw.
                usbC1.SetDtr(false);
                frm.Uloz_do_table(TESTNAME, (err > 0) ? "ERR" : "OK");
            }
            /// <summary>
            /// Repeats the SKM request pattern on usbC0 at 38400 baud, under a different MUX0
            /// entry, DMUX channels 0 and 1 set to 1, and BINNastav(8). As in SKM, only the outcome
            /// of the last attempt sets err.
            /// </summary>
            static void SKHIE() {
                string TESTNAME = "SKHIE";

                ZNastav(12.8);
                usbC0.SetBaud(38400);

                int err = 0;

                MUXNastav(Tester.MUX0._6ChargeTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._7PlusVBAudio, Tester.MUX3._7PlusVBPOK, Tester.MUX4._7PlusVBmGLS,
                    Tester.MUX5._7PlusVBmULS, Tester.MUX6._2USBVBmK0, Tester.MUX7._7PlusVBmUSB);
                DMUXNastav(1, 1, 0, 0, 0, 0, 0, 0);
                BINNastav(8);
                for (int y = 0; y < repeatCom; y++) {
                    MonitorPrint("Test SKHIE (" + (y + 1).ToString() + ") pokus");
                    err = 0;
                    try {
                        byte[] data_rx = PELMELIO.Pelmelio.ProtPelmelio(usbC0, global::Telves.Comms.Core.Drivers.PelmelioII.PacketGroup.Servisni, PELMELIO.HESLO_ELG.Neni, null, 500, 2);
                    } catch (Exception) {
                        err++;
                        continue;
                    }
                    break;
                }
                usbC0.SetBaud(38400);
                frm.Uloz_do_table(TESTNAME, (err > 0) ? "ERR" : "OK");
            }
            /// <summary>
            /// Reads four DC values, one for each DMUX channel-2 position 0 to 3, and stores them
            /// as "USV1_1" to "USV1_4". Each value is stored with the extra argument 2.
            /// </summary>
            static void USV1() {
                BINNastav(0);
                usbC0.SetBaud(38400);
                ZNastav(12);
                MUXNastav(Tester.MUX0._5MonDiagToshTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._3MmK, Tester.MUX3._7PlusVBPOK, Tester.MUX4._0MonDiagIskraT,
                    Tester.MUX5._7PlusVBmULS, Tester.MUX6._2USBVBmK0, Tester.MUX7._7PlusVBmUSB);
                DMUXNastav(0, 0, 0, 0, 1, 0, 1, 0);
                MNastav(Tester.MERVST.DC, 0);
                double value;
                for (int y = 0; y < 4; y++) {
                    string TESTNAME = "USV1_" + Convert.ToString(y + 1);
                    // Only the third DMUX entry follows the loop index, so y = 2 selects position
                    // 2 and produces the result named "USV1_3".
                    DMUXNastav(0, 0, (ushort)y, 0, 1, 0, 1, 0);
                    CekejNaHodnotu(TESTNAME, out value, 2, 500, 5000);
                    frm.Uloz_do_table(TESTNAME, value.ToString(), 2);
                }
            }
            /// <summary>
            /// Does the same four readings as USV1, but before each reading switches on unit output
            /// y over usbC0, and switches it off again afterwards.
            /// </summary>
            static void USV0() {
                BINNastav(0);
                usbC0.SetBaud(38400);
                ZNastav(12, 5);
                MUXNastav(Tester.MUX0._5MonDiagToshTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._3MmK, Tester.MUX3._7PlusVBPOK, Tester.MUX4._0MonDiagIskraT,
                    Tester.MUX5._7PlusVBmULS, Tester.MUX6._2USBVBmK0, Tester.MUX7._7PlusVBmUSB);
                DMUXNastav(0, 0, 0, 0, 1, 0, 1, 0);
                MNastav(Tester.MERVST.DC, 0);
                double value;
                for (int y = 0; y < 4; y++) {
                    string TESTNAME = "USV0_" + Convert.ToString(y + 1);

                    DMUXNastav(0, 0, (ushort)y, 0, 1, 0, 1, 0);

                    for (int i = 0; i < repeatCom; i++) {
                        frm.DotazStopTest();
                        try {
                            // The output index is the same y that picked the DMUX position, so
                            // output 0 is checked on position 0, output 1 on position 1, and so
                            // on.
                            PELMELIO.Pelmelio.ZapisStavOutToshiba(usbC0, (byte)y, true);
                        } catch (Exception) {
                            if (i == 9)
                                throw new Exception("Toshiba na usbC0 nekomunikuje");
                            continue;
                        }
                        break;
                    }
                    CekejNaHodnotu(TESTNAME, out value, 2, 500, 5000);
                    frm.Uloz_do_table(TESTNAME, value.ToString(), 2);
                    // The switch-off write runs after the result is stored, so each output is on
                    // only for its own reading. This write is sent once, without the retry loop.
                    PELMELIO.Pelmelio.ZapisStavOutToshiba(usbC0, (byte)y, false);
                }
            }
            /// <summary>
            /// For DMUX channel-3 positions 4 and 5, reads the Digital_IN register through the
            /// Modbus tunnel and appends a single bit of it to a string. The two characters are
            /// stored together as the result.
            /// </summary>
            static void DBIN1_5_6() {
                string TESTNAME = "DBIN1_5_6";
                long value = 0;
                string reg_value = String.Empty;

                usbC0.SetBaud(38400);

                ZNastav(12, 5);
                MUXNastav(Tester.MUX0._5MonDiagToshTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._7PlusVBAudio, Tester.MUX3._7PlusVBPOK, Tester.MUX4._0MonDiagIskraT,
                    Tester.MUX5._7PlusVBmULS, Tester.MUX6._2USBVBmK0, Tester.MUX7._7PlusVBmUSB);
                for (int y = 4; y <= 5; y++) {
                    DMUXNastav(0, 0, 0, (ushort)y, 1, 0, 1, 0);
                    for (int i = 0; i < repeatCom; i++) {
                        frm.DotazStopTest();
                        try {
                            Modbus.CtiRegModbusTunel(usbC0, out value, AdrModul, Modbus.COM_REG_MSP.Digital_IN, 1, false);
                        } catch (Exception) {
                            if (i == 9)
                                throw new Exception("Toshiba na usbC0 nekomunikuje");
                            continue;
                        }
                        break;
                    }

                    // The bit index equals the DMUX position. For example, if position 4 reads
                    // 0x10 and position 5 reads 0x10, bit 4 gives "1" and bit 5 gives "0", so the
                    // stored result is "10".
                    reg_value += Convert.ToString((value >> y) & 0x1);
                }
                frm.Uloz_do_table(TESTNAME, reg_value);
            }
            /// <summary>
            /// Runs the same procedure as DBIN1_5_6 but with MUX3 set to _4MonDiagAmrT instead of
            /// _7PlusVBPOK, and stores its bit pair under its own name.
            /// </summary>
            static void DBIN0_5_6() {
                string TESTNAME = "DBIN0_5_6";
                long value = 0;
                string reg_value = String.Empty;

                usbC0.SetBaud(38400);

                ZNastav(12, 5);
                reg_value = String.Empty;
                MUXNastav(Tester.MUX0._5MonDiagToshTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._7PlusVBAudio, Tester.MUX3._4MonDiagAmrT, Tester.MUX4._0MonDiagIskraT,
                    Tester.MUX5._7PlusVBmULS, Tester.MUX6._2USBVBmK0, Tester.MUX7._7PlusVBmUSB);

                for (int y = 4; y <= 5; y++) {
                    DMUXNastav(0, 0, 0, (ushort)y, 1, 0, 1, 0);
                    for (int i = 0; i < repeatCom; i++) {
                        frm.DotazStopTest();
                        try {
                            Modbus.CtiRegModbusTunel(usbC0, out value, AdrModul, Modbus.COM_REG_MSP.Digital_IN, 1, false);
                        } catch (Exception) {
                            if (i == 9)
                                throw new Exception("Toshiba na usbC0 nekomunikuje");
                            continue;
                        }
                        break;
                    }

                    reg_value += Convert.ToString((value >> y) & 0x1);
                }
                frm.Uloz_do_table(TESTNAME, reg_value);
            }
            /// <summary>
            /// Zeroes four registers on the unit, persists them and reloads, then pulses each of
            /// four inputs and reads back that input's register. The value read back is stored as
            /// the input's result.
            /// </summary>
            static void DBIN_NF() {
                string TESTNAME = "DBIN_NF_1";

                MUXNastav(Tester.MUX0._5MonDiagToshTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._7PlusVBAudio, Tester.MUX3._7PlusVBPOK, Tester.MUX4._0MonDiagIskraT,
                    Tester.MUX5._7PlusVBmULS, Tester.MUX6._2USBVBmK0, Tester.MUX7._7PlusVBmUSB);

                usbC0.SetBaud(38400);
                ZNastav(12, 5);

                for (int y = 0; y < repeatCom; y++) {
                    frm.DotazStopTest();
                    try {
                        // Registers 43, 49, 55 and 61 are set to 0 in the Servisni section. These
                        // are the same four addresses that reg_ptr visits later, so every count
                        // starts from zero.
                        Modbus.ZapisRegModbusTunel(usbC0, 0, 83, AdrModul, 43, 2, SECTION.Servisni);
                        Modbus.ZapisRegModbusTunel(usbC0, 0, 83, AdrModul, 49, 2, SECTION.Servisni);
                        Modbus.ZapisRegModbusTunel(usbC0, 0, 83, AdrModul, 55, 2, SECTION.Servisni);
                        Modbus.ZapisRegModbusTunel(usbC0, 0, 83, AdrModul, 61, 2, SECTION.Servisni);
                        // WriteEEPROM and then Reset_nacti_koef_MS are each followed by a 300 ms
                        // wait. If any write in the block fails, the whole block is repeated from
                        // register 43.
                        Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.WriteEEPROM, true);
                        wait.ms(300);
                        Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true);
                        wait.ms(300);
                    }
                    catch (Exception) {
                        if (y == 9)
                            throw new Exception("Toshiba na usbC0 nekomunikuje");
                        continue;
                    }
                    break;
                }

                // Starts at 43 and steps by 6, so input y is read at 43 + 6*y: 43, 49, 55 and 61.
                ushort reg_ptr = 43;

                for (int y = 0; y < 4; y++) {
                    TESTNAME = "DBIN_NF_" + Convert.ToString(y + 1);
                    DMUXNastav(0, 0, 0, (ushort)y, 1, 0, 1, 0);
                    // Uses repeatCom for the pulse length, the gap and the count alike. A
                    // repeatCom of 10, for example, gives ten cycles of two 5 ms waits.
                    GenerujPulsy(repeatCom, repeatCom, repeatCom);

                    long Value = long.MinValue;
                    Modbus.CtiRegModbusTunel(usbC0, out Value, AdrModul, reg_ptr, 2);
                    // Only the low 16 bits are kept by the ushort cast. A value of 0x0001000A, for
                    // example, is stored as "10".
                    frm.Uloz_do_table(TESTNAME, ((ushort)Value).ToString());
                    reg_ptr += 6;
                }
            }

            /// <summary>
            /// Produces pocet pulses by switching MUX3 between _4MonDiagAmrT and _7PlusVBPOK, with
            /// all other MUX entries unchanged.
            /// </summary>
            static void GenerujPulsy(int kladna_ms, int mezera_ms, int pocet) {

                for (int i = 0; i < pocet; i++) {

                    MUXNastav(Tester.MUX0._5MonDiagToshTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._7PlusVBAudio, Tester.MUX3._4MonDiagAmrT, Tester.MUX4._0MonDiagIskraT, Tester.MUX5._7PlusVBmULS, Tester.MUX6._2USBVBmK0, Tester.MUX7._7PlusVBmUSB);

                    // Each phase waits half its argument, using integer division, so an argument
                    // of 5 waits 2 ms and one pulse lasts about (mezera_ms/2 + kladna_ms/2) ms.
                    wait.ms(mezera_ms / 2);

                    MUXNastav(Tester.MUX0._5MonDiagToshTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._7PlusVBAudio, Tester.MUX3._7PlusVBPOK, Tester.MUX4._0MonDiagIskraT,
                    Tester.MUX5._7PlusVBmULS, Tester.MUX6._2USBVBmK0, Tester.MUX7._7PlusVBmUSB);

                    wait.ms(kladna_ms / 2);
                }


                // The final call leaves MUX3 on _7PlusVBPOK, which is the state DBIN_NF expects
                // afterwards. It also sets that state when pocet is 0 and the loop never runs.
                MUXNastav(Tester.MUX0._5MonDiagToshTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._7PlusVBAudio, Tester.MUX3._7PlusVBPOK, Tester.MUX4._0MonDiagIskraT,
                   Tester.MUX5._7PlusVBmULS, Tester.MUX6._2USBVBmK0, Tester.MUX7._7PlusVBmUSB);
            }

            /// <summary>
            /// Measures current twice, with unit output 0 switched on (DO1_OPTO_MAX) and then off
            /// (DO1_OPTO_MIN). Each time the tester moves between the communication setup and the
            /// measuring setup.
            /// </summary>
            static void DO1_OPTO() {
                string TESTNAME = "DO1_OPTO_MAX";

                usbC0.SetBaud(38400);
                ZNastav(12, 5);
                MUXNastav(Tester.MUX0._5MonDiagToshTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._7PlusVBAudio, Tester.MUX3._7PlusVBPOK, Tester.MUX4._0MonDiagIskraT,
                   Tester.MUX5._7PlusVBmULS, Tester.MUX6._2USBVBmK0, Tester.MUX7._7PlusVBmUSB);

                DMUXNastav(0, 0, 0, 0, 1, 0, 1, 0);

                for (int i = 0; i < repeatCom; i++) {
                    frm.DotazStopTest();
                    try {
                        PELMELIO.Pelmelio.ZapisStavOutToshiba(usbC0, 0, true);
                    } catch (Exception) {
                        if (i == 9)
                            throw new Exception("Toshiba na usbC0 nekomunikuje");
                        continue;
                    }
                    break;
                }

                // Swaps to the measuring MUX/DMUX setup only after the switch-on write has
                // succeeded under the communication setup.
                MUXNastav(Tester.MUX0._7PlusVBmUSB, Tester.MUX1._4MonDiagAmrT, Tester.MUX2._7PlusVBAudio, Tester.MUX3._2USBVBmK0, Tester.MUX4._7PlusVBmGLS,
                    Tester.MUX5._7PlusVBmULS, Tester.MUX6._7PlusVBmUSB, Tester.MUX7._7PlusVBmUSB);
                DMUXNastav(0, 4, 0, 6, 0, 0, 0, 0);

                MNastav(Tester.MERVST.Proud, 0);
                // Waits 1000 ms after selecting the Proud range and before MCti reads the value.
                wait.ms(1000);
                double value;
                MCti(out value);
                frm.Uloz_do_table(TESTNAME, value.ToString(), 2);

                TESTNAME = "DO1_OPTO_MIN";
                // Restores the same MUX/DMUX setup used for the switch-on write before the
                // switch-off write is sent, then swaps back to the measuring setup for the second
                // reading.
                MUXNastav(Tester.MUX0._5MonDiagToshTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._7PlusVBAudio, Tester.MUX3._7PlusVBPOK, Tester.MUX4._0MonDiagIskraT,
                    Tester.MUX5._7PlusVBmULS, Tester.MUX6._2USBVBmK0, Tester.MUX7._7PlusVBmUSB);
                DMUXNastav(0, 0, 0, 0, 1, 0, 1, 0);
                PELMELIO.Pelmelio.ZapisStavOutToshiba(usbC0, 0, false);

                MUXNastav(Tester.MUX0._7PlusVBmUSB, Tester.MUX1._4MonDiagAmrT, Tester.MUX2._7PlusVBAudio, Tester.MUX3._2USBVBmK0, Tester.MUX4._7PlusVBmGLS,
                    Tester.MUX5._7PlusVBmULS, Tester.MUX6._7PlusVBmUSB, Tester.MUX7._7PlusVBmUSB);
                DMUXNastav(0, 4, 0, 6, 0, 0, 0, 0);

                MNastav(Tester.MERVST.Proud, 0);
                wait.ms(1000);

                MCti(out value);
                frm.Uloz_do_table(TESTNAME, value.ToString(), 2);
            }

            /// <summary>
            /// Sets up usbC0 at 38400 baud and the communication MUX/DMUX, then stores "OK" or
            /// "ERR" from the bool that TestPrepAMR3 returns.
            /// </summary>
            static void PREP() {
                string TESTNAME = "PREP";
                usbC0.SetBaud(38400);
                ZNastav(12, 5);
                MUXNastav(Tester.MUX0._5MonDiagToshTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._7PlusVBAudio, Tester.MUX3._7PlusVBPOK, Tester.MUX4._0MonDiagIskraT,
                   Tester.MUX5._7PlusVBmULS, Tester.MUX6._2USBVBmK0, Tester.MUX7._7PlusVBmUSB);
                DMUXNastav(0, 0, 0, 0, 1, 0, 1, 0);

                frm.Uloz_do_table(TESTNAME, TestPrepAMR3(usbC0, AdrModul) ? "OK" : "ERR");
            }
            /// <summary>
            /// Stores the single value returned by Wdt(usbC0) under both "WDT_MIN" and "WDT_MAX".
            /// </summary>
            static void WDT() {
                string TESTNAME = "WDT_MIN";
                usbC0.SetBaud(38400);
                ZNastav(12, 5);
                MUXNastav(Tester.MUX0._5MonDiagToshTRasw, Tester.MUX1._6MonDiagToshT, Tester.MUX2._7PlusVBAudio, Tester.MUX3._7PlusVBPOK, Tester.MUX4._0MonDiagIskraT,
                   Tester.MUX5._7PlusVBmULS, Tester.MUX6._2USBVBmK0, Tester.MUX7._7PlusVBmUSB);
                DMUXNastav(0, 0, 0, 0, 1, 0, 1, 0);
                long value = Wdt(usbC0);
                frm.Uloz_do_table(TESTNAME, value.ToString());

                frm.Uloz_do_table("WDT_MAX", value.ToString());
            }

            /// <summary>
            /// Measures the unit's timebase with Citac, checks that the readings are stable and
            /// nonzero, and writes a rounded correction to factory register 6. It then persists the
            /// change, confirms that RTC status bit BYT.BIT1 is clear, and returns the written
            /// correction in korekceRTC. Every failure is thrown rather than reported as a result.
            /// </summary>
            private static void KorekceRTC_Tunel(out short korekceRTC) {
                int res = 0;
                double min = double.MaxValue;
                double max = double.MinValue;
                double prumer = 0.0;
                double value = 0;

                // Holds Int16.MinValue until a correction has actually been computed near the end.
                korekceRTC = Int16.MinValue;


                MonitorPrint("\r\nStart kalibrace RTC");

                // Writes 1 to service register 11, retrying every 300 ms. frm.StopTest ends the
                // loop early without writing, and the attempt with index 9 rethrows the original
                // exception.
                for (int pokus = 0; pokus < repeatCom; pokus++) {
                    if (frm.StopTest)
                        break;
                    try {
                        Modbus.ZapisRegModbusTunel(usbC0, 0, 83, AdrModul, 11, 1, SECTION.Servisni);
                    } catch (Exception) {
                        if (pokus == 9)
                            throw;
                        Thread.Sleep(300);
                        continue;
                    }
                    break;
                }

                frm.DotazStopTest();

                // Clears the old correction by writing 0 to factory register 6 before measuring.
                // This is the same register that receives the new value later.
                Modbus.ZapisRegModbusTunel(usbC0, 0, 83, AdrModul, 6, 1, SECTION.Tovarni);
                Modbus.ZapisRegModbusTunel(usbC0, 0, 83, AdrModul, 43, 2, SECTION.Servisni);
                Modbus.ZapisRegModbusTunel(usbC0, 0, 83, AdrModul, 49, 2, SECTION.Servisni);
                Modbus.ZapisRegModbusTunel(usbC0, 0, 83, AdrModul, 55, 2, SECTION.Servisni);
                Modbus.ZapisRegModbusTunel(usbC0, 0, 83, AdrModul, 61, 2, SECTION.Servisni);
                Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.WriteEEPROM, true);
                wait.ms(300);
                Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true);
                wait.ms(300);
                // Runs InicHeselMspTunel after the reset and before the factory write to register
                // 10.
                Modbus.InicHeselMspTunel(usbC0, 83, AdrModul);
                frm.DotazStopTest();
                Modbus.ZapisRegModbusTunel(usbC0, 1, 83, AdrModul, 10, 1, SECTION.Tovarni);
                frm.DotazStopTest();
                // Waits 5000 ms after register 10 is set to 1, before the first Citac reading is
                // taken.
                wait.ms(5000);

                // Makes at most two passes of five readings and leaves early once a pass spreads
                // by 1 µs or less. Because min, max and prumer are reset for each pass, the checks
                // below only see the last pass.
                for (int pokus = 0; pokus < 2; pokus++) {


                    min = double.MaxValue;
                    max = double.MinValue;

                    value = 0.0;
                    prumer = 0.0;
                    for (res = 0; res < 5; res++) {
                        value = Citac(2, false);
                        prumer += value;
                        MonitorPrint("Zmeřená hodnota=" + value.ToString() + "s");
                        if (value > max)
                            max = value;
                        if (value < min)
                            min = value;
                    }
                    if ((max - min) <= 1.0e-6)
                        break;
                }
                MonitorPrint("\r\nMax=" + max.ToString() + "s");
                MonitorPrint("\r\nMin=" + min.ToString() + "s");

                // Checks for a zero extreme before the spread check. A pass whose readings are all
                // 0, for example, would pass the spread test, so it has to be rejected here.
                if (max.Equals(0.0) || min.Equals(0.0)) {
                    MonitorPrint("\r\nMax=" + max.ToString() + "s, Min=" + min.ToString() + "s ERR");
                    throw new Exception("\r\nMax=" + max.ToString() + "s, Min=" + min.ToString() + "s");
                }

                // For example, a max of 1.0000021 and a min of 1.0000005 give a spread of 1.6 µs,
                // which is over 1e-6 and throws.
                if ((max - min) > 1.0e-6) {
                    MonitorPrint("\r\nMax-Min=" + Convert.ToString((max - min) * 1.0e6) + "us ERR");
                    throw new Exception("\r\nMax-Min=" + Convert.ToString((max - min) * 1.0e6) + "us a ma byt < 1 us");
                }

                MonitorPrint("\r\nMax-Min=" + Convert.ToString((max - min) * 1.0e6) + "us OK");

                // res is 5 when the loop ends, so this gives the mean of the last pass's five
                // readings.
                prumer /= res;
                MonitorPrint("\r\nPrůměr z naměřených hodnot=" + prumer.ToString() + "s");
                // Scales the mean's difference from 1 by 0x50000 (327680). For example, a mean of
                // 0.99999 gives 3.2768, while 1.00002 gives -6.5536.
                double value_to_write = (1.0 - prumer) * 0x50000;

                // Adds or subtracts 0.5 so that the later truncating cast rounds half away from
                // zero. 3.2768 becomes 3.7768 and casts to 3, and -6.5536 becomes -7.0536 and
                // casts to -7.
                if (value_to_write < 0)
                    value_to_write -= 0.5;
                else
                    value_to_write += 0.5;

                Modbus.ZapisRegModbusTunel(usbC0, (long)value_to_write, 83, AdrModul, 6, 1, SECTION.Tovarni);

                // Takes the same rounded value that was written to register 6, so the caller
                // receives what was written to the unit.
                korekceRTC = (Int16)value_to_write;

                frm.DotazStopTest();

                MonitorPrint("\r\nDo reg. 0x06 zapsána hodnota=" + ((long)value_to_write).ToString());

                // Persists register 6 and waits 2000 ms before the status register is read.
                Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.WriteEEPROM, true);
                wait.ms(2000);

                frm.DotazStopTest();
                long status;
                Modbus.CtiRegModbusTunel(usbC0, out status, AdrModul, Modbus.COM_REG_MSP.RTC_STAT, 1);

                // Only the low byte of RTC_STAT is tested. If its BYT.BIT1 bit is set, the
                // calibration fails with an exception even though the correction has already been
                // written and persisted.
                if (((byte)status & BYT.BIT1) == BYT.BIT1) { // cteni BIT1 stavoveho slova
                    MonitorPrint("\r\nStatus Bit1 = 1 ERR");
                    throw new Exception("\r\nStatus Bit1 = 1 ERR");
                }
                else
                    MonitorPrint("\r\nStatus Bit1 = 0 OK");
            }

        }
    }
}
