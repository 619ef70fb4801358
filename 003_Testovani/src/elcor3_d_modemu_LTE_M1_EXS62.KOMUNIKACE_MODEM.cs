/*
 * Holds the board measurement routines and the modem communication helpers. Each U_/I_ routine
 * turns on power with ZNastav/BINNastav, routes the multiplexers, picks a meter mode with MNastav
 * and reads with MCti. It writes the same reading into the MIN and MAX rows, so the table's limits
 * decide pass or fail. KOM_KONT_VYR_CISLA reads the module record, keeps the serial number and
 * builds ini. KOMUNIKACE_MODEM and OdpojModem depend on that ini, so the serial-number row has to
 * run before them. The static strings at the end hold the AT commands and the answers expected
 * from the modem.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using FTD2XX_NET;
using Tester;
using Telves.Comms.Core.Enums;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class elcor3_d_modemu_LTE_M1_EXS62
        {
            /// <summary>
            /// Measures the Q8 voltage and then the Q1/Q4 voltage on AIN3, with source 0 at 3.3 V.
            /// It stores each reading under both the MIN and MAX names.
            /// </summary>
            private static void U_Q8_MIN()
            {
                string TEST_NAME = nameof(U_Q8_MIN);

                MUXNastav(MUX0.General0, MUX1.General0, MUX2.General0, MUX3.AIN3, MUX4.AIN2, MUX5.General0, MUX6.General0, MUX7.General0);
                DMUXNastav(0, 0, 0, 0b111, 0, 0, 0, 0);
                ZNastav(3.3, 0);
                BINNastav(BINPIN.S4, true);
                wait.ms(500);

                // Order matters: S0 on, MUX7 routed to AIN1 after 100 ms, a 1 s settle, then S2 on
                // 200 ms before the meter mode is set.
                BINNastav(BINPIN.S0, true);
                wait.ms(100);
                MUXNastav(MUX0.General0, MUX1.General0, MUX2.General0, MUX3.AIN3, MUX4.AIN2, MUX5.General0, MUX6.General0, MUX7.AIN1);
                DMUXNastav(0, 0, 0, 0b111, 0, 0, 0, 0b100);
                wait.ms(1000);
                BINNastav(BINPIN.S2, true);
                wait.ms(200);
                MNastav(MERVST.U_AIN3_DC, 0);
                wait.ms(100);
                double value;
                MCti(out value);
                frm.Uloz_do_table(TEST_NAME, value.ToString(), 1);
                frm.Uloz_do_table($"U_Q8_MAX", value.ToString(), 1);

                // TEST_NAME is reused. The second reading keeps the same meter mode and changes
                // only the MUX1/MUX4 routing, with DMUX3 cleared.
                TEST_NAME = $"U_Q1_Q4_MIN";
                MUXNastav(MUX0.General0, MUX1.AIN2, MUX2.General0, MUX3.General0, MUX4.AIN2_, MUX5.General0, MUX6.General0, MUX7.AIN1);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0b100);
                MNastav(MERVST.U_AIN3_DC, 0);

                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table($"{TEST_NAME}", value.ToString(), 1);
                frm.Uloz_do_table($"U_Q1_Q4_MAX", value.ToString(), 1);

                // Shutdown: all outputs and sources off, then S3 and S1 held on for 1 s, then all
                // outputs cleared again before OdpojSignal.
                BINNastav(0);
                ZNastav(0, 0);
                BINNastav(BINPIN.S3, true);
                BINNastav(BINPIN.S1, true);
                wait.s(1);
                BINNastav(0);

                OdpojSignal();
            }

            /// <summary>
            /// Reads TP15 twice with both sources at 3.3 V. The first reading has only S7 on. The
            /// second follows S4 switching on and MUX7 being routed to AIN1, each with a 500 ms
            /// settle.
            /// </summary>
            private static void U_TP15_VCC_ZAP_MIN()
            {
                string TEST_NAME = nameof(U_TP15_VCC_ZAP_MIN);

                MUXNastav(MUX0.General0, MUX1.General0, MUX2.AIN3, MUX3.General0, MUX4.General0, MUX5.General0, MUX6.AIN2, MUX7.General0);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                ZNastav(3.3, 3.3);
                BINNastav(BINPIN.S7, true);
                wait.ms(500);

                MNastav(MERVST.U_AIN3_DC, 0);
                wait.ms(100);
                double value;
                MCti(out value);
                frm.Uloz_do_table(TEST_NAME, value.ToString(), 2);
                frm.Uloz_do_table($"U_TP15_VCC_ZAP_MAX", value.ToString(), 2);

                TEST_NAME = $"U_TP15_MOD_ON_MIN";
                BINNastav(BINPIN.S4, true);
                wait.ms(500);
                MUXNastav(MUX0.General0, MUX1.General0, MUX2.AIN3, MUX3.General0, MUX4.General0, MUX5.General0, MUX6.AIN2, MUX7.AIN1);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0b100);
                wait.ms(500);
                MNastav(MERVST.U_AIN3_DC, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table($"{TEST_NAME}", value.ToString(), 2);
                frm.Uloz_do_table($"U_TP15_MOD_ON_MAX", value.ToString(), 2);

                BINNastav(0);
                ZNastav(0, 0);
                BINNastav(BINPIN.S3, true);
                BINNastav(BINPIN.S1, true);
                wait.s(1);
                BINNastav(0);

                OdpojSignal();
            }

            /// <summary>
            /// Pulses S7 for 10 ms with sources at 3.3 V and 4.5 V. It then reads the voltage and,
            /// from the same routing, the current on AIN3, storing each as MIN and MAX.
            /// </summary>
            private static void U1_ON_NAP_MIN()
            {
                string TEST_NAME = nameof(U1_ON_NAP_MIN);

                MUXNastav(MUX0.General0, MUX1.General0, MUX2.General0, MUX3.AIN1, MUX4.General0, MUX5.AIN3, MUX6.AIN2, MUX7.General0);
                DMUXNastav(0, 0, 0, 0b011, 0, 1, 0, 0);
                ZNastav(3.3, 4.5);
                BINNastav(BINPIN.S4, true);
                wait.ms(500);

                BINNastav(BINPIN.S7, true);
                wait.ms(10);
                BINNastav(BINPIN.S7, false);
                // Selecting voltage mode right after the pulse and then waiting 500 ms gives the
                // reading time to settle.
                MNastav(MERVST.U_AIN3_DC, 0);
                wait.ms(500);
                double value;
                MCti(out value);
                frm.Uloz_do_table(TEST_NAME, value.ToString(), 1);
                frm.Uloz_do_table($"U1_ON_NAP_MAX", value.ToString(), 1);

                TEST_NAME = $"I_U1_ON_MIN";
                MNastav(MERVST.I_AIN3, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(TEST_NAME, value.ToString(), 1);
                frm.Uloz_do_table($"I_U1_ON_MAX", value.ToString(), 1);

                BINNastav(0);
                ZNastav(0, 0);
                BINNastav(BINPIN.S3, true);
                BINNastav(BINPIN.S1, true);
                wait.s(1);
                BINNastav(0);

                OdpojSignal();
            }

            /// <summary>
            /// Same sequence as U1_ON_NAP_MIN, but with different DMUX3 and DMUX5 values, and the
            /// results go to the U2 rows.
            /// </summary>
            private static void U2_ON_NAP_MIN()
            {
                string TEST_NAME = nameof(U2_ON_NAP_MIN);

                MUXNastav(MUX0.General0, MUX1.General0, MUX2.General0, MUX3.AIN1, MUX4.General0, MUX5.AIN3, MUX6.AIN2, MUX7.General0);
                DMUXNastav(0, 0, 0, 0b001, 0, 0b100, 0, 0);
                ZNastav(3.3, 4.5);
                BINNastav(BINPIN.S4, true);
                wait.ms(500);

                BINNastav(BINPIN.S7, true);
                wait.ms(10);
                BINNastav(BINPIN.S7, false);
                MNastav(MERVST.U_AIN3_DC, 0);
                wait.ms(500);
                double value;
                MCti(out value);
                frm.Uloz_do_table(TEST_NAME, value.ToString(), 1);
                frm.Uloz_do_table($"U2_ON_NAP_MAX", value.ToString(), 1);

                TEST_NAME = $"I_U2_ON_MIN";
                MNastav(MERVST.I_AIN3, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(TEST_NAME, value.ToString(), 1);
                frm.Uloz_do_table($"I_U2_ON_MAX", value.ToString(), 1);

                BINNastav(0);
                ZNastav(0, 0);
                BINNastav(BINPIN.S3, true);
                BINNastav(BINPIN.S1, true);
                wait.s(1);
                BINNastav(0);

                OdpojSignal();
            }

            /// <summary>
            /// Reads the module record using the FM3 layout and keeps the serial number as text. It
            /// stores the typed-number check and the modem type name, then builds ini from the path
            /// derived from the record.
            /// </summary>
            private static void KOM_KONT_VYR_CISLA()
            {
                string TEST_NAME = nameof(KOM_KONT_VYR_CISLA);
                EEPROM.WRITE_M24C01 ee = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MODULE_INFO_FM3);    //tady se naplni podle aktualniho firmwaru tester, ale jenom plnou strukturu a pak se podle velikosti precte odpovidajici velikost
                byte[] rawData = new byte[ee.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.A0, MUX1.General0, MUX2.D0_, MUX3.D0_, MUX4.General0, MUX5.General0, MUX6.D0_, MUX7.General0);
                DMUXNastav(0b110, 0, 0b110, 0b100, 0, 0, 0b110, 0);
                ZNastav(0, 3.6);
                BINNastav(BINPIN.S10, true);
                wait.ms(2000);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref rawData, rawData.Length, 4); //podle velkosti rawData se natahne jenom prislusna cast informaci ve strukture, u ostatnich je to cely nahrany blok
                ee.moduleInfo.Deserialize(rawData);
                vyr_c_modemu = ee.moduleInfo.serialNo.ToString();
                // This is a string comparison, not a numeric one. A typed "0123" does not match a
                // stored serial 123, whose text is "123".
                frm.Uloz_do_table(TEST_NAME, (vyr_c_modemu == frm.txtVyrC.Text) ? "OK" : "ERR");
                TEST_NAME = "KOM_TYP_MODEMU";
                // Fills the KOM_TYP_MODEMU row here, so the loop skips that row when it reaches
                // it.
                frm.Uloz_do_table(TEST_NAME, NazevModemu(vyr_c_modemu));
                path_ini = PathINI(ee.moduleInfo);
                ini = new IniReaderModem(path_ini);
                OdpojSignal();
            }

            /// <summary>
            /// Powers both sources at 3.6 V with S4 and S10 on and waits 2 s. It then reads the
            /// supply current in I_AIN3 mode until the reading settles.
            /// </summary>
            private static void KOM_I_KLID_MIN()
            {
                string TEST_NAME = nameof(KOM_I_KLID_MIN);

                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.S4, true);
                BINNastav(BINPIN.S10, true);
                wait.ms(2000);

                MNastav(MERVST.I_AIN3, 0);
                double value;
                // The current is read every 100 ms until it settles, for at most 5 s, to 3 places,
                // and measured for another 200 ms once inside the limits.
                CekejNaInterval(TEST_NAME, out value, pocetMist: 3, takt_ms: 100, timeOut_ms: 5 * 1000, jesteMer_ms: 200);
                frm.Uloz_do_table(TEST_NAME, value.ToString(), 1);
                frm.Uloz_do_table($"KOM_I_KLID_MAX", value.ToString(), 1);
                OdpojSignal();
            }

            /// <summary>
            /// Depends on KOM_KONT_VYR_CISLA having built ini. Without it the method throws and
            /// shows path_ini, which is empty after Parametry resets it.
            /// </summary>
            private static void KOMUNIKACE_MODEM()
            {
                if (ini == null)
                    throw new Exception($"Soubor neexistuje! {path_ini}");

                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.S4, true);
                BINNastav(BINPIN.S10, true);

                MUXNastav(MUX0.TES_COM_TX, MUX1.General0, MUX2.General0, MUX3.General0, MUX4.D0_, MUX5.D0_, MUX6.General0, MUX7.AIN1);
                DMUXNastav(7, 0, 0, 0, 0b110, 0b101, 0, 0b100);

                // Reopens the port at RYCHLOST_PORT from ini, or 57600 when the key is missing. It
                // then waits CAS_ZAP seconds, default 1, before talking to the modem.
                usbC1.Open_Desc("PPZ148C1", ini.GetUInt("CONFIG", "RYCHLOST_PORT", 57600));
                wait.s(ini.GetUInt("CONFIG", "CAS_ZAP", 1));
                TEST_KOMUNIKACE_MODEM(ini, vyr_c_modemu);
            }

            /// <summary>
            /// AT commands and the answers expected from the modem during the communication
            /// dialogue.
            /// </summary>
            static string OK = "OK";
            static string IMEI = "AT+CGSN";
            static string FW = "AT+CGMR";
            static string ATE = "ATE0";
            static string REVISION = "REVISION";
            static string CPIN = "AT+CPIN?";
            static string CPIN_OK = "+CPIN: READY";
            static string POWER_DOWN = "AT^SMSO";
            static string POWER_DOWN_OK = "NORMAL POWER DOWN";
            /// <summary>
            /// Retry counts used by the communication routines, each set to 5.
            /// </summary>
            static byte repeatWakeup = 5;
            static byte repeatRead = 5;
            /// <summary>
            /// I2C address and start offset of the module-info record, used by every EEPROM read
            /// and write in these tests.
            /// </summary>
            private static byte EEPROM_I2C_address = 0b10101010;
            private static byte EEPROM_ADDR_T_MODULE_INFO = 0;

            private struct regINA
            {
                public const byte AdrModul = 0b_1000_0000;
                public const byte AdrPowerDown = 0b_0000_0000;
                public const byte AdrUR = 0b_0000_0001;
                public const byte AdrUBat = 0b_0000_0010;

                public const byte PowerDown_hi = 0b_0100_0001;
                public const byte PowerDown_lo = 0b_0010_0000;
            }

            /// <summary>
            /// Sends the last command in the AT_prikazy section, with its expected answer, retry
            /// count and timeout taken from the same entry. It returns at once without ini, and
            /// swallows any exception, including from Convert, so the caller's finally can still
            /// close the tester.
            /// </summary>
            private static void OdpojModem()
            {
                if (ini == null) return;
                try
                {
                    var modem = ini.GetDictLast("AT_prikazy");
                    ModemAnswer(usbC1, usbC1, modem[IniReaderModem.tvalue.command], modem[IniReaderModem.tvalue.answer], Convert.ToByte(modem[IniReaderModem.tvalue.retry]), Convert.ToUInt32(modem[IniReaderModem.tvalue.timeout]));
                }
                catch
                { }
            }


        }
    }
}
