/*
 * Runs production test steps on a board through the tester's switch matrix, sources and meter, and
 * stores each result in the form's results table. Each measuring step repeats one pattern:
 * MUXNastav and DMUXNastav route signals, ZNastav and BINNastav set the source values and control
 * pins, MNastav selects a measurement, and after a delay MCti reads a value that Uloz_do_table
 * stores under the step's name. The EEPROM methods build module-info and battery blocks with
 * EEPROM.WRITE_M24C01, fill in the serial number from txtVyrC and the PCB version from
 * HeliosVER_DPS, then write or read those blocks over I2C. The modem methods exchange AT commands
 * over usbC1, replay a command file named in the selected grid row, and record the IMEI and
 * firmware revision; the IMEI is also linked to the serial number in the database. Later steps in
 * a method rely on the pins and routing that earlier steps leave set, and every method calls
 * OdpojSignal as its last step.
 */
using Microsoft.Win32;
using Myarray;
using System;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Media;
using System.Windows.Forms;
using System.Xml.Serialization;
using Telves.Comms.Core.Enums;
using Tester;
using static FTD2XX_NET.FTDI;
using System.Security.Cryptography.X509Certificates;
using GenDB;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class elcorLite_d_LTE_NB_QUECTEL
        {
            private const ushort NONE = 0; // DMUX channel not routed (DMUXNastav default 0)
            /// <summary>
            /// Calibrates with KalibZ0q, then takes a chain of readings. Most readings are stored
            /// twice, under a _MIN row and a _MAX row, so both limit rows receive the same value.
            /// </summary>
            private static void KALIBZ0P_3V6()
            {
                string cinnost = "KALIBZ0P_3V6";

                // Routes MUX0 to the 0P_3V6 point and MUX6 to IKINT. DMUX channel 0 gets 0x05, and
                // every other DMUX channel is left unrouted.
                MUXNastav(MUX0._0P_3V6, MUX1._open, MUX2._open, MUX3._open, MUX4._open, MUX5._open, MUX6._IKINT, MUX7._open);
                DMUXNastav(0x05, NONE, NONE, NONE, NONE, NONE, NONE, NONE);
                ZNastav(3.6, 0.0);
                MNastav(MERVST._iOUTSt3, 0); wait.ms(1000);
                double iKal = KalibZ0q(3.6, 0.2);
                // Re-applies the 3.6/0.0 source setting after KalibZ0q, which ran with 0.2 as its
                // second value. The next steps therefore start from the same source state.
                frm.Uloz_do_table(cinnost, iKal.ToString(), 2); ZNastav(3.6, 0.0);

                cinnost = "Iklid_3V6_MIN";
                MUXNastav(MUX0._open, MUX1._open, MUX2._open, MUX3._open, MUX4._open, MUX5._open, MUX6._open, MUX7._open);
                DMUXNastav(NONE, NONE, NONE, NONE, NONE, NONE, NONE, NONE);
                // CNT0 and CNT1 stay set from here to the end of the method, because nothing below
                // clears them.
                BINNastav(BINPIN.CNT0, true); BINNastav(BINPIN.CNT1, true);
                MNastav(MERVST._Ubat, 0); wait.ms(2000);
                // The value CekejNaInterval returns in iKal is what gets stored. The first string
                // row gets it here, and the matching _MAX row gets it on the next line.
                CekejNaInterval(cinnost, out iKal, 1, 100, 5000, 1000);
                frm.Uloz_do_table(cinnost, iKal.ToString(), 1);
                frm.Uloz_do_table("Iklid_3V6_MAX", iKal.ToString(), 1);

                cinnost = "VBAT_3V6_MIN";
                MUXNastav(MUX0._open, MUX1._open, MUX2._open, MUX3._open, MUX4._open, MUX5._open, MUX6._VREFVYST, MUX7._UBAT);
                // DMUX channel 6 is set to 0x04 to go with MUX6 being routed to VREFVYST. MUX7 is
                // routed to UBAT but its DMUX channel is left at NONE.
                DMUXNastav(NONE, NONE, NONE, NONE, NONE, NONE, 0x04, NONE);
                MNastav(MERVST._iOUTSt3, 0); wait.ms(100);
                MCti(out iKal);
                frm.Uloz_do_table(cinnost, iKal.ToString(), 2);
                frm.Uloz_do_table("VBAT_3V6_MAX", iKal.ToString(), 2);

                cinnost = "EEPROM_U_MIN";
                MUXNastav(MUX0._open, MUX1._open, MUX2._open, MUX3._15K, MUX4._open, MUX5._open, MUX6._IKINT, MUX7._open);
                DMUXNastav(NONE, NONE, NONE, 0x02, NONE, NONE, NONE, NONE);
                MNastav(MERVST._iOUTSt3, 0); wait.ms(100);
                MCti(out iKal);
                frm.Uloz_do_table(cinnost, iKal.ToString(), 2);
                frm.Uloz_do_table("EEPROM_U_MAX", iKal.ToString(), 2);

                cinnost = "UBAT_MIN";
                MUXNastav(MUX0._open, MUX1._open, MUX2._open, MUX3._open, MUX4._open, MUX5._open, MUX6._IKINT, MUX7._15K);
                DMUXNastav(NONE, NONE, NONE, NONE, NONE, NONE, NONE, 0x03);
                MNastav(MERVST._iOUTSt3, 0); wait.ms(100);
                MCti(out iKal);
                frm.Uloz_do_table(cinnost, iKal.ToString(), 2);
                frm.Uloz_do_table("UBAT_MAX", iKal.ToString(), 2);

                cinnost = "I_ZKRAT_3V6_MIN";
                // The source is reset to 3.6/0.0 before NG13 is set, so the 3.6 short-circuit
                // reading starts from a known source state.
                ZNastav(3.6, 0.0);
                BINNastav(BINPIN.NG13, true);
                MNastav(MERVST._Ubat, 0); wait.ms(1000);
                MCti(out iKal);
                frm.Uloz_do_table(cinnost, iKal.ToString(), 1);
                frm.Uloz_do_table("I_ZKRAT_3V6_MAX", iKal.ToString(), 1);

                // NG13 is cleared and there is a 100 ms pause before the source drops to 2.0, so
                // the 2 V reading starts with NG13 freshly set again.
                BINNastav(BINPIN.NG13, false); wait.ms(100);
                cinnost = "I_ZKRAT_2V_MIN"; ZNastav(2.0, 0.0);
                BINNastav(BINPIN.NG13, true);
                MNastav(MERVST._Ubat, 0); wait.ms(1000);
                MCti(out iKal);
                frm.Uloz_do_table(cinnost, iKal.ToString(), 1);
                frm.Uloz_do_table("I_ZKRAT_2V_MAX", iKal.ToString(), 1);

                BINNastav(BINPIN.NG13, false); wait.ms(100);
                cinnost = "I_VYST_330_MIN"; ZNastav(3.6, 0.0);
                // PPOFF stays set through the I_VYST_330, R57, R78 and Q19_Q21 steps until it is
                // cleared further down.
                BINNastav(BINPIN.PPOFF, true);
                MNastav(MERVST._Ubat, 0); wait.ms(1000);
                MCti(out iKal);
                // The I_VYST_330 reading is copied into Ikal because iKal is overwritten by every
                // later MCti. Ikal differs from iKal only in case.
                double Ikal = iKal;
                frm.Uloz_do_table(cinnost, iKal.ToString(), 1);
                frm.Uloz_do_table("I_VYST_330_MAX", iKal.ToString(), 1);

                cinnost = "R57_MIN";
                MUXNastav(MUX0._open, MUX1._57R, MUX2._ab, MUX3._open, MUX4._open, MUX5._open, MUX6._open, MUX7._open);
                DMUXNastav(NONE, 0x06, 0x07, NONE, NONE, NONE, NONE, NONE);
                MNastav(MERVST._dR, 0); wait.ms(100);
                MCti(out iKal);
                // The dR reading is divided by the saved I_VYST_330 reading. For example, a
                // reading of 0.5 with Ikal at 0.01 stores 50. A zero Ikal gives Infinity or NaN in
                // double arithmetic rather than an exception, and that value is stored as is.
                iKal /= Ikal;
                frm.Uloz_do_table(cinnost, iKal.ToString(), 2);
                frm.Uloz_do_table("R57_MAX", iKal.ToString(), 2);

                cinnost = "R78_MIN";
                MUXNastav(MUX0._open, MUX1._open, MUX2._open, MUX3._open, MUX4._open, MUX5._open, MUX6._78R, MUX7._01_2_3);
                DMUXNastav(NONE, NONE, NONE, NONE, NONE, NONE, 0x04, 0x07);
                MNastav(MERVST._dR, 0); wait.ms(100);
                MCti(out iKal);
                // R78 uses the same Ikal divisor, which was captured before any rerouting.
                iKal /= Ikal;
                frm.Uloz_do_table(cinnost, iKal.ToString(), 2);
                frm.Uloz_do_table("R78_MAX", iKal.ToString(), 2);

                cinnost = "Q19_Q21_MIN";
                MUXNastav(MUX0._open, MUX1._57R, MUX2._open, MUX3._open, MUX4._open, MUX5._open, MUX6._open, MUX7._01_2_3);
                DMUXNastav(NONE, 0x06, NONE, NONE, NONE, NONE, NONE, 0x07);
                MNastav(MERVST._dR, 0); wait.ms(100);
                MCti(out iKal);
                // The sign of the reading is inverted before storing, so -0.6 is stored as 0.6.
                iKal *= -1;
                frm.Uloz_do_table(cinnost, iKal.ToString(), 1);
                frm.Uloz_do_table("Q19_Q21_MAX", iKal.ToString(), 1);

                // Releases PPOFF after the resistor and transistor steps. The routing from the
                // Q19_Q21 step (MUX1 57R, MUX7 01_2_3) stays in place for I_MAX, because no
                // MUXNastav precedes it.
                BINNastav(BINPIN.PPOFF, false); wait.ms(100);
                cinnost = "I_MAX_MIN"; BINNastav(BINPIN.OUTSTcp, true);
                MNastav(MERVST._Ubat, 0); wait.ms(1000); MCti(out iKal);
                frm.Uloz_do_table(cinnost, iKal.ToString(), 1);
                frm.Uloz_do_table("I_MAX_MAX", iKal.ToString(), 1);

                // U_I_MAX is taken while OUTSTcp, set in the previous step, is still active.
                cinnost = "U_I_MAX_MIN"; MUXNastav(MUX0._open, MUX1._open, MUX2._open, MUX3._open, MUX4._open, MUX5._open, MUX6._VREFVYST, MUX7._IKINT);
                DMUXNastav(NONE, NONE, NONE, NONE, NONE, NONE, 0x04, NONE);
                MNastav(MERVST._iOUTSt3, 0); wait.ms(100);
                MCti(out iKal); frm.Uloz_do_table(cinnost, iKal.ToString(), 2);
                frm.Uloz_do_table("U_I_MAX_MAX", iKal.ToString(), 2);

                OdpojSignal();
            }
            /// <summary>
            /// Reads the module-info block back from the EEPROM at EEPROM_I2C_BATT_address and
            /// compares its serialNo with the serial number in txtVyrC. A mismatch records ERR and
            /// then aborts with an exception.
            /// </summary>
            private static void KONT_VYR_CISLA()
            {
                string cinnost = "KONT_VYR_CISLA";
                EEPROM.WRITE_M24C01 q = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MOD_LTE_NB1_BC95RD_LITE);
                // The buffer is sized from the module-info layout of MOD_LTE_NB1_BC95RD_LITE, so
                // CteniI2C below reads exactly one block of that layout.
                byte[] bA = new byte[q.moduleInfo.GetStructSize()];

                MUXNastav(MUX0._open, MUX1._open, MUX2._ON_MODEMem, MUX3._ON_MODEMem, MUX4._open, MUX5._open, MUX6._ON_MODEMem, MUX7._open);
                DMUXNastav(NONE, NONE, 0x06, 0x04, NONE, NONE, 0x06, NONE);
                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.CNT0, true); BINNastav(BINPIN.CNT1, true); BINNastav(BINPIN.MODEM_ON_OFF, true);
                wait.ms(1000);
                // Reads bA.Length bytes from EEPROM_ADDR_T_MODULE_INFO on the battery-address
                // device into bA. Deserialize then fills q.moduleInfo from those bytes.
                CteniI2C(EEPROM_I2C_BATT_address, EEPROM_ADDR_T_MODULE_INFO, ref bA, bA.Length, 4);
                q.moduleInfo.Deserialize(bA);
                // Convert.ToUInt32 throws FormatException on empty or non-numeric text and
                // OverflowException above 4294967295. In those cases no row is stored.
                frm.Uloz_do_table(cinnost, q.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text) ? "OK" : "ERR");
                // When Stav reports false for this row, the exception stops the run instead of
                // leaving only an ERR entry.
                if(!Stav(cinnost))
                    throw new Exception("Špatně zapsané výrobní číslo");
                OdpojSignal();
            }
            /// <summary>
            /// Writes the module-info, battery, battery-duration and battery-constant blocks, in
            /// that order, to the battery-address EEPROM.
            /// </summary>
            private static void EEPROM_A_CELL_DOUBLE_WR()
            {
                string cinnost = "EEPROM_A_CELL_DOUBLE_WR";
                // Uses the MI_DE_LTE_NB1_BC95 type, unlike the other EEPROM methods here, so the
                // blocks written come from that type's constructor.
                EEPROM.WRITE_M24C01 q = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MI_DE_LTE_NB1_BC95);
            byte[] bA = new byte[q.moduleInfo.GetStructSize()];

                MUXNastav(MUX0._open, MUX1._open, MUX2._ON_MODEMem, MUX3._ON_MODEMem, MUX4._open, MUX5._open, MUX6._ON_MODEMem, MUX7._open);
                DMUXNastav(NONE, NONE, 0x06, 0x04, NONE, NONE, 0x06, NONE);
                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.CNT0, true); BINNastav(BINPIN.CNT1, true); BINNastav(BINPIN.MODEM_ON_OFF, true);
                wait.ms(1000);
                // Only serialNo and PCBver are overwritten; every other field keeps the value set
                // by the constructor.
                q.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                q.moduleInfo.PCBver = HeliosVER_DPS();
                // Serialize returns the bytes that are written, so the array allocated above is
                // replaced, not filled.
                bA = q.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_BATT_address, EEPROM_ADDR_T_MODULE_INFO, bA, 4);
                bA = q.battery.Serialize();
                ZapisI2C(EEPROM_I2C_BATT_address, EEPROM_ADDR_T_BATT, bA, 4);
                bA = q.batteryDuration.Serialize();
                ZapisI2C(EEPROM_I2C_BATT_address, EEPROM_ADDR_T_BATT_DURATION, bA, 4);
                bA = q.batteryConst.Serialize();
                ZapisI2C(EEPROM_I2C_BATT_address, EEPROM_ADDR_T_BATT_CONST, bA, 4);
                // OK is recorded once all four ZapisI2C calls return. Checking the contents is
                // left to read-back methods such as EEPROM_RD.
                frm.Uloz_do_table(cinnost, "OK");
                OdpojSignal();
            }
            /// <summary>
            /// Does the same write sequence as EEPROM_A_CELL_DOUBLE_WR, but with the
            /// MOD_LTE_NB1_BC95RD_LITE layout and the EEPROM at EEPROM_I2C_MODEM_address.
            /// </summary>
            private static void EEPROM_LTE_NB1_BC95_WR()
            {
                string cinnost = "EEPROM_LTE_NB1_BC95_WR";
                EEPROM.WRITE_M24C01 q = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MOD_LTE_NB1_BC95RD_LITE);
            byte[] bA = new byte[q.moduleInfo.GetStructSize()];

                MUXNastav(MUX0._open, MUX1._open, MUX2._ON_MODEMem, MUX3._ON_MODEMem, MUX4._open, MUX5._open, MUX6._ON_MODEMem, MUX7._open);
                DMUXNastav(NONE, NONE, 0x06, 0x04, NONE, NONE, 0x06, NONE);
                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.CNT0, true); BINNastav(BINPIN.CNT1, true); BINNastav(BINPIN.MODEM_ON_OFF, true);
                // The settle time here is 100 ms, against 1000 ms in the other EEPROM methods.
                wait.ms(100);
                q.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                q.moduleInfo.PCBver = HeliosVER_DPS();
                bA = q.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_MODEM_address, EEPROM_ADDR_T_MODULE_INFO, bA, 4);
                bA = q.battery.Serialize();
                ZapisI2C(EEPROM_I2C_MODEM_address, EEPROM_ADDR_T_BATT, bA, 4);
                bA = q.batteryDuration.Serialize();
                ZapisI2C(EEPROM_I2C_MODEM_address, EEPROM_ADDR_T_BATT_DURATION, bA, 4);
                bA = q.batteryConst.Serialize();
                ZapisI2C(EEPROM_I2C_MODEM_address, EEPROM_ADDR_T_BATT_CONST, bA, 4);
                frm.Uloz_do_table(cinnost, "OK");
                OdpojSignal();
            }
            /// <summary>
            /// Compares the module-info block read from the battery-address EEPROM with an expected
            /// block built the same way the write methods build theirs.
            /// </summary>
            private static void EEPROM_RD()
            {
                string cinnost = "EEPROM_RD";
                EEPROM.WRITE_M24C01 q = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MOD_LTE_NB1_BC95RD_LITE);
                // w receives the bytes read from the device, and q holds the expected values. Both
                // start from the same type's constructor.
                EEPROM.WRITE_M24C01 w = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MOD_LTE_NB1_BC95RD_LITE);
            byte[] bA = new byte[w.moduleInfo.GetStructSize()];

                MUXNastav(MUX0._open, MUX1._open, MUX2._ON_MODEMem, MUX3._ON_MODEMem, MUX4._open, MUX5._open, MUX6._ON_MODEMem, MUX7._open);
                DMUXNastav(NONE, NONE, 0x06, 0x04, NONE, NONE, 0x06, NONE);
                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.CNT0, true); BINNastav(BINPIN.CNT1, true); BINNastav(BINPIN.MODEM_ON_OFF, true);
                wait.ms(1000);
                CteniI2C(EEPROM_I2C_BATT_address, EEPROM_ADDR_T_MODULE_INFO, ref bA, bA.Length, 4);
                // Only the module-info block of w is filled from the device; w's battery blocks
                // keep their constructor values, as q's do.
                w.moduleInfo.Deserialize(bA);
                q.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                q.moduleInfo.PCBver = HeliosVER_DPS();
                // Whatever IsEqual compares decides the row: OK on a match, otherwise ERR.
                frm.Uloz_do_table(cinnost, q.IsEqual(w) ? "OK" : "ERR");
                OdpojSignal();
            }
            /// <summary>
            /// Powers the modem, checks CFUN and the SIM, and replays a command file line by line.
            /// It then reads the IMEI, stores it with the serial number in the database, and
            /// records the firmware revision.
            /// </summary>
            private static void PROG_MODEM_BC95_G()
            {
                string cinnost = string.Empty;
                string IMEI_str = string.Empty;
                string VER_FW = string.Empty;
                string modems_answ = string.Empty;
                string answ = string.Empty;
                ZNastav(3.6, 0.0);
                BINNastav(BINPIN.CNT0, true); BINNastav(BINPIN.CNT1, true);
                wait.ms(100);
                // Routes the modem TXD, RXD and PWR_OFF lines. The 8 s wait that follows comes
                // before the first AT command is sent.
                MUXNastav(MUX0._open, MUX1._MODEM_TXD, MUX2._open, MUX3._open, MUX4._MODEM_RXD, MUX5._MODEM_PWR_OFF, MUX6._open, MUX7._open);
                DMUXNastav(NONE, 0x03, NONE, 0x07, 0x06, 0x05, NONE, NONE);
                wait.s(8);
                cinnost = "PROG_MODEM_BC95_G";
                // The grid cell's text is appended directly to StartupPath with no separator
                // added, so the cell must begin with one. An empty cell makes Value null, and
                // ToString then throws.
                string p = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();

                // A missing file aborts before any command is sent to the modem.
                if (!File.Exists(p)) throw new Exception("(!File.Exists(" + p + "))");

                if (!ModemAnswer(usbC1, usbC1, AT_FUN, OK, 10))
                    throw new Exception("Chyba CFUN");
                if (!ModemAnswer(usbC1, usbC1, AT_CPIN, AT_CPIN_OK, 10))
                    throw new Exception("Nebyla vložená SIM karta");

                MonitorPrint("\r\n==========\r\nzápis ze souboru");
                // Every line of the file, blank ones included, is sent as a command. The first
                // line whose reply does not match OK stops the loop and is kept in modems_answ.
                foreach(string P in File.ReadAllLines(p))
                {
                    if (!ModemAnswer(usbC1, usbC1, P, OK, 7))
                    {
                        modems_answ = P; break;
                    }
                }
                // An empty modems_answ means every line answered OK. Otherwise the ERR text names
                // the line that failed.
                frm.Uloz_do_table(cinnost, string.IsNullOrEmpty(modems_answ) ? "OK" : "ERR(zápis ze souboru " + modems_answ + " na 9600Bd)");

                MonitorPrint("\r\n==========\r\nčtení IMEI");
                if (ModemAnswer(usbC1, usbC1, IMEI, OK, ref answ, 7, 1000))
                {
                    // One line is taken from the reply by MyArray.StringLine with index -2 and
                    // trimmed. The IMEI is the text after its first colon.
                    IMEI_str = MyArray.StringLine(answ, -2).Trim();
                    IMEI_str = IMEI_str.Split(':')[1];
                    // The round trip through UInt64 drops surrounding spaces and leading zeros, so
                    // " 00123" becomes "123". It throws if there is no colon or the text is not a
                    // number.
                    IMEI_str = Convert.ToUInt64(IMEI_str).ToString("D");

                    //vazba imei a vyr c do tabulky
                    GenDB.DB.DeleteInsertIMEI(IMEI_str, frm.txtVyrC.Text);
                    MonitorPrint("\r\n==========\r\nIMEI: " + IMEI_str + "\r\npro VYR_C: " + frm.txtVyrC.Text + "\r\nzapsán do tabulky dbo.IMEI" + "\r\n==========");

                }
                // The IMEI row gets either the parsed number or the error text. IMEI_str stays
                // empty whenever ModemAnswer fails.
                frm.Uloz_do_table("IMEI", !string.IsNullOrEmpty(IMEI_str) ? IMEI_str : "ERR (čtení IMEI)");

                MonitorPrint("\r\n==========\r\nčtení VER FW");
                // An empty expected answer is passed, and the revision is found in the returned
                // text by FindLine with the REVISION prefix, which is then removed.
                if (ModemAnswer(usbC1, usbC1, FW, "", ref answ, 7, 1000))
                {
                    VER_FW = FindLine(answ, REVISION).Replace(REVISION, "").Trim();
                }
                frm.Uloz_do_table("VER_SW_MODEM", !string.IsNullOrEmpty(VER_FW) ? VER_FW.Trim() : "ERR (čtení VER FW)");

                // Only MUX1 changes, from MODEM_TXD to GND, with the DMUX unchanged. That state is
                // held for 1 s before OdpojSignal.
                MUXNastav(MUX0._open, MUX1._GND, MUX2._open, MUX3._open, MUX4._MODEM_RXD, MUX5._MODEM_PWR_OFF, MUX6._open, MUX7._open);
                DMUXNastav(NONE, 0x03, NONE, 0x07, 0x06, 0x05, NONE, NONE);
                wait.s(1);
                OdpojSignal();
            }
            /// <summary>
            /// Checks that the modem answers CFUN and CPIN, records OK, and then reads the firmware
            /// revision.
            /// </summary>
            private static void TEST_MODEM_BC95_G()
            {
                string cinnost;
                string VER_FW = string.Empty;
                string modems_answ = string.Empty;

                // Unlike PROG_MODEM_BC95_G, the source is set to 0.0/0.0, only CNT0 is set, and
                // MUX7 is routed to MODEMon_offLSD2.
                ZNastav(0.0, 0.0);
                BINNastav(BINPIN.CNT0, true); 
                wait.ms(100);
                MUXNastav(MUX0._open, MUX1._MODEM_TXD, MUX2._open, MUX3._open, MUX4._MODEM_RXD, MUX5._MODEM_PWR_OFF, MUX6._open, MUX7._MODEMon_offLSD2);
                DMUXNastav(NONE, 0x03, NONE, 0x07, 0x06, 0x05, NONE, 0x04);
                wait.s(8);

                if (!ModemAnswer(usbC1, usbC1, AT_FUN, OK, 10))
                    throw new Exception("Chyba CFUN");
                // cinnost is assigned only after the CFUN check. A CFUN failure therefore throws
                // before any row name exists.
                cinnost = "TEST_MODEM_BC95_G";
                if (!ModemAnswer(usbC1, usbC1, AT_CPIN, AT_CPIN_OK, 10))
                    throw new Exception("Nebyla vložená SIM karta");

                // OK is stored only after both checks pass; either failure throws first and stores
                // nothing.
                frm.Uloz_do_table(cinnost, "OK");

                MonitorPrint("\r\n==========\r\nčtení VER FW");
                if (ModemAnswer(usbC1, usbC1, FW, "", ref modems_answ, 7, 1000))
                {
                    VER_FW = FindLine(modems_answ, REVISION).Replace(REVISION, "").Trim();
                }
                frm.Uloz_do_table("VER_SW_MODEM", !string.IsNullOrEmpty(VER_FW) ? VER_FW.Trim() : "ERR (čtení VER FW)");

                // The final routing moves MUX1 to GND and MUX5 to uKL30modem and opens MUX4, and
                // is held for 1 s.
                MUXNastav(MUX0._open, MUX1._GND, MUX2._open, MUX3._open, MUX4._open, MUX5._uKL30modem, MUX6._open, MUX7._MODEMon_offLSD2);
                DMUXNastav(NONE, 0x03, NONE, 0x07, 0x00, 0x01, NONE, 0x04);
                wait.s(1);
                OdpojSignal();
            }
            /// <summary>
            /// Sweeps the second ZNastav value through 0.90, 1.2 and 3.2 while PWRONT2 and ZAP_U2
            /// are set. Each reading is stored under paired _MIN/_MAX rows.
            /// </summary>
            private static void PWR2_0V8_MIN()
            {
                string cinnost = "PWR2_0V8_MIN";
                MUXNastav(MUX0._open, MUX1._open, MUX2._open, MUX3._15K, MUX4._open, MUX5._open, MUX6._IKINT, MUX7._open);
                DMUXNastav(NONE, NONE, NONE, 0x02, NONE, NONE, NONE, NONE);
                ZNastav(3.6, 0.90);
                BINNastav(BINPIN.CNT0, true); BINNastav(BINPIN.CNT1, true);
                wait.ms(1000);
                // The order is CNT0/CNT1, then 1 s, then PWRONT2, then 1 s, then ZAP_U2. None of
                // these pins is cleared within this method.
                BINNastav(BINPIN.PWRONT2, true); wait.ms(1000);
                BINNastav(BINPIN.ZAP_U2, true); 
                MNastav(MERVST._iOUTSt3, 0); wait.ms(1000);
                double cti;
                MCti(out cti);
                frm.Uloz_do_table(cinnost, cti.ToString(), 2);
                frm.Uloz_do_table("PWR2_0V8_MAX", cti.ToString(), 2);

                cinnost = "PWR2_1V2_MIN";
                // Only the second source value changes, to 1.2; the routing from the 0.90 step is
                // kept.
                ZNastav(3.6, 1.2);
                MNastav(MERVST._iOUTSt3, 0); wait.ms(1000);
                MCti(out cti);
                frm.Uloz_do_table(cinnost, cti.ToString(), 2);
                frm.Uloz_do_table("PWR2_1V2_MAX", cti.ToString(), 2);

                // U_EXT_PWR_OFF is read while the second value is still 1.2. The matching
                // U_EXT_PWR_ON reading below is taken at 3.2.
                cinnost = "U_EXT_PWR_OFF_MIN"; MUXNastav(MUX0._LD5f, MUX1._open, MUX2._open, MUX3._open, MUX4._open, MUX5._open, MUX6._IKINT, MUX7._open);
                DMUXNastav(0x04, NONE, NONE, NONE, NONE, NONE, NONE, NONE);
                MNastav(MERVST._iOUTSt3, 0); wait.ms(100);
                MCti(out cti);
                frm.Uloz_do_table(cinnost, cti.ToString(), 2);
                frm.Uloz_do_table("U_EXT_PWR_OFF_MAX", cti.ToString(), 2);

                cinnost = "PWR2_3V0_MIN";
                MUXNastav(MUX0._open, MUX1._open, MUX2._open, MUX3._15K, MUX4._open, MUX5._open, MUX6._IKINT, MUX7._open);
                DMUXNastav(NONE, NONE, NONE, 0x02, NONE, NONE, NONE, NONE);
                // The second value is set to 3.2, not 3.0.
                ZNastav(3.6, 3.2); 
                MNastav(MERVST._iOUTSt3, 0); wait.ms(500);
                MCti(out cti);
                frm.Uloz_do_table(cinnost, cti.ToString(), 2);
                frm.Uloz_do_table("PWR2_3V0_MAX", cti.ToString(), 2);

                cinnost = "U_EXT_PWR_ON_MIN"; MUXNastav(MUX0._LD5f, MUX1._open, MUX2._open, MUX3._open, MUX4._open, MUX5._open, MUX6._IKINT, MUX7._open);
                DMUXNastav(0x04, NONE, NONE, NONE, NONE, NONE, NONE, NONE);
                MNastav(MERVST._iOUTSt3, 0); wait.ms(100);
                MCti(out cti);
                frm.Uloz_do_table(cinnost, cti.ToString(), 2);
                frm.Uloz_do_table("U_EXT_PWR_ON_MAX", cti.ToString(), 2);

                cinnost = "I_IN_BAT_MIN";
                // I_IN_BAT keeps the LD5f routing from U_EXT_PWR_ON and only switches the
                // measurement to MERVST._Ubat.
                MNastav(MERVST._Ubat, 0); wait.ms(100);
                MCti(out cti);
                frm.Uloz_do_table(cinnost, cti.ToString(), 2);
                frm.Uloz_do_table("I_IN_BAT_MAX", cti.ToString(), 2);

                cinnost = "I_IN_EXT_MIN";
                // CNT1 stays cleared for I_IN_EXT and for every step after it: U_IN_BAT, U_D3 and
                // U_T1.
                BINNastav(BINPIN.CNT1, false);
                MUXNastav(MUX0._open, MUX1._open, MUX2._open, MUX3._15K, MUX4._open, MUX5._open, MUX6._IKINT, MUX7._open);
                DMUXNastav(NONE, NONE, NONE, 0x02, NONE, NONE, NONE, NONE);
                MNastav(MERVST._IUKLID, 0); wait.ms(500);
                MCti(out cti);
                frm.Uloz_do_table(cinnost, cti.ToString(), 2);
                frm.Uloz_do_table("I_IN_EXT_MAX", cti.ToString(), 2);

                cinnost = "U_IN_BAT_MIN";
                // U_IN_BAT uses the same routing as I_IN_EXT and only changes the measurement mode
                // back to iOUTSt3.
                MNastav(MERVST._iOUTSt3, 0); wait.ms(100);
                MCti(out cti);
                frm.Uloz_do_table(cinnost, cti.ToString(), 2);
                frm.Uloz_do_table("U_IN_BAT_MAX", cti.ToString(), 2);

                cinnost = "U_D3_MIN";
                MUXNastav(MUX0._open, MUX1._open, MUX2._15D, MUX3._15D, MUX4._open, MUX5._open, MUX6._open, MUX7._open);
                DMUXNastav(NONE, NONE, 0x02, 0x02, NONE, NONE, NONE, NONE);
                MNastav(MERVST._iOUTSt3, 0); wait.ms(100);
                MCti(out cti);
                frm.Uloz_do_table(cinnost, cti.ToString(), 2);
                frm.Uloz_do_table("U_D3_MAX", cti.ToString(), 2);

                cinnost = "U_T1_MIN";
                MUXNastav(MUX0._open, MUX1._open, MUX2._15T, MUX3._open, MUX4._open, MUX5._15R, MUX6._open, MUX7._open);
                DMUXNastav(NONE, NONE, 0x02, NONE, NONE, 0x04, NONE, NONE);
                MNastav(MERVST._VBAT, 0); wait.ms(100);
                // The sign of the VBAT reading is inverted before storing, so -0.7 is stored as
                // 0.7.
                MCti(out cti); cti *= -1;
                frm.Uloz_do_table(cinnost, cti.ToString(), 2);
                frm.Uloz_do_table("U_T1_MAX", cti.ToString(), 2);

                OdpojSignal();
            }
        }
    }
}
