/*
 * Runs electrical and communication checks on a 2G modem board through the tester. Most measuring
 * routines set up the tester, take a reading, store it under both the _MIN and _MAX key of their
 * pair, and end with OdpojSignal. The static fields are shared between routines, so the order of
 * calls matters. KOM_KONT_VYR_CISLA reads the module info from the board EEPROM and sets
 * vyr_c_modemu, path_ini and ini. KOMUNIKACE_MODEM and OdpojModem depend on those values.
 */
namespace Testovani
{
    using System;
    using System.Collections.Generic;
    using global::Telves.Comms.Core.Enums;
    using Usb;
    using System.IO.Ports;
    using System.Xml.Serialization;
    using System.Windows.Forms;
    using PELMELIO;
    static internal partial class Testy
    {
        public static partial class elcor3_d_modemu_2G
        {
            /// <summary>
            /// Created by KOM_KONT_VYR_CISLA from the INI path that the module info selects. Until
            /// then it stays null, which makes KOMUNIKACE_MODEM throw and OdpojModem return without
            /// doing anything.
            /// </summary>
            static IniReaderModem ini;
            static string path_ini;
            /// <summary>
            /// Serial number read from the board EEPROM, as text. It is compared with the form
            /// entry and passed on to the modem communication test.
            /// </summary>
            static string vyr_c_modemu;
            static byte repeatWakeup = 25;
            static byte repeatRead = 7;
            static long waitAfterSleep = 1;

            /// <summary>
            /// I2C address from which KOM_KONT_VYR_CISLA reads the module info block, starting at
            /// offset EEPROM_ADDR_T_MODULE_INFO.
            /// </summary>
            static byte EEPROM_I2C_address = 0xAA;
            /// <summary>
            /// Has the same value as regINA.AdrModul (0x80 = 128). KOM_I_KLID_MIN sends the
            /// power-down bytes to this address.
            /// </summary>
            static byte KOM_EEPROM_I2C_address = 0x80;
            static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;

            static string OK = "OK";
            static string IMEI = "AT+CGSN";
            static string FW = "AT+CGMR";
            static string REVISION = "Revision:";
            static string CPIN = "AT+CPIN?";              //stav SIM
            static string CPIN_OK = "+CPIN: READY";       //SIM OK
            static string POWER_DOWN = "AT+CPOWD=1";
            static string POWER_DOWN_OK = "NORMAL POWER DOWN";

            #region Registers_INA graphs
            /// <summary>
            /// Constants for ZapisI2C in MOD_I_klid_MIN. AdrModul is the I2C device address,
            /// AdrPowerDown is the register, and PowerDown_hi and PowerDown_lo are the two data
            /// bytes, written high byte first.
            /// </summary>
            struct regINA
            {
                public const byte AdrModul = 128;
                public const byte AdrPowerDown = 0;
                public const byte AdrUR = 1;
                public const byte AdrUBat = 2;

                public const byte PowerDown_hi = 65;
                public const byte PowerDown_lo = 32;
            }
            #endregion

            #region Testovani

            /// <summary>
            /// Takes four readings in one session. Q2_UBYT is read at 3.3 with J1_5 set and J1_2
            /// set 500 ms later. Changing only MUX7 and the last DMUX channel gives the TP17
            /// reading on the same supply. J1_2 is then released, and differential voltages are
            /// read at 5.5 and then at 2, the second after a longer 500 ms wait.
            /// </summary>
            static void Q2_UBYT_MIN()
            {
                string keyMin = "Q2_UBYT_MIN";
                MUXNastav(Tester.MUX0._I2C_SDA, Tester.MUX1._OFF, Tester.MUX2._LDO_EN, Tester.MUX3._OFF, Tester.MUX4._OFF, Tester.MUX5._OFF, Tester.MUX6._OFF, Tester.MUX7._OFF);
                DMUXNastav(6, 0, 7, 0, 0, 0, 0, 0);

                ZNastav(3.3, 0);
                BINNastav(Tester.BINPIN.J1_5, true);
                wait.ms(500);
                BINNastav(Tester.BINPIN.J1_2, true);

                MNastav(Tester.MERVST.MVOLT, 0);
                wait.ms(100);
                double valMin;
                MCti(out valMin);
                // The single reading is written to both rows of the pair, so MIN and MAX carry the
                // same value.
                frm.Uloz_do_table(keyMin, valMin.ToString(), 2);
                frm.Uloz_do_table("Q2_UBYT_MAX", valMin.ToString(), 2);

                keyMin = "Q2_DISCON_TP17_MIN";
                MUXNastav(Tester.MUX0._I2C_SDA, Tester.MUX1._OFF, Tester.MUX2._LDO_EN, Tester.MUX3._OFF, Tester.MUX4._OFF, Tester.MUX5._OFF, Tester.MUX6._OFF, Tester.MUX7._0);
                DMUXNastav(6, 0, 7, 0, 0, 0, 0, 3);
                wait.ms(100);
                MCti(out valMin);
                frm.Uloz_do_table(keyMin, valMin.ToString(), 2);
                frm.Uloz_do_table("Q2_DISCON_TP17_MAX", valMin.ToString(), 2);

                BINNastav(Tester.BINPIN.J1_2, false);
                keyMin = "NAP_GG_55_MIN";
                MUXNastav(Tester.MUX0._OFF, Tester.MUX1._OFF, Tester.MUX2._3, Tester.MUX3._OFF, Tester.MUX4._OFF, Tester.MUX5._OFF, Tester.MUX6._2, Tester.MUX7._OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                ZNastav(5.5, 0);
                MNastav(Tester.MERVST.MVOLT_DIF, 0);
                wait.ms(100);

                MCti(out valMin);
                frm.Uloz_do_table(keyMin, valMin.ToString(), 2);
                frm.Uloz_do_table("NAP_GG_55_MAX", valMin.ToString(), 2);

                keyMin = "NAP_GG_20_MIN";
                MUXNastav(Tester.MUX0._OFF, Tester.MUX1._OFF, Tester.MUX2._3, Tester.MUX3._OFF, Tester.MUX4._OFF, Tester.MUX5._OFF, Tester.MUX6._2, Tester.MUX7._OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                ZNastav(2, 0);
                MNastav(Tester.MERVST.MVOLT_DIF, 0);
                wait.ms(500);
                MCti(out valMin);
                frm.Uloz_do_table(keyMin, valMin.ToString(), 2);
                frm.Uloz_do_table("NAP_GG_20_MAX", valMin.ToString(), 2);

                OdpojSignal();
            }
            /// <summary>
            /// Reads a differential voltage with SDA and SCL routed through MUX3 and MUX5, after
            /// BIN5 and then BIN6 are set 500 ms apart.
            /// </summary>
            static void U1_NAP_MIN()
            {
                string keyMin = "U1_NAP_MIN";
                MUXNastav(Tester.MUX0._OFF, Tester.MUX1._OFF, Tester.MUX2._OFF, Tester.MUX3._I2C_SDA, Tester.MUX4._OFF, Tester.MUX5._I2C_SCL, Tester.MUX6._2, Tester.MUX7._OFF);
                DMUXNastav(0, 0, 0, 3, 0, 1, 0, 0);

                ZNastav(5d, 0);
                BINNastav(Tester.BINPIN.BIN5, true);
                wait.ms(500);
                BINNastav(Tester.BINPIN.BIN6, true);
                MNastav(Tester.MERVST.MVOLT_DIF, 0);
                wait.ms(500);
                double valMin;
                MCti(out valMin);
                frm.Uloz_do_table(keyMin, valMin.ToString(), 2);
                frm.Uloz_do_table("U1_NAP_MAX", valMin.ToString(), 2);

                // After the reading, the supply is set to 0 and J1_8 is set for one second between
                // two BINNastav(0) calls.
                BINNastav(0);
                ZNastav(0, 0);
                BINNastav(Tester.BINPIN.J1_8, true);
                wait.s(1);
                BINNastav(0);

                OdpojSignal();
            }
            /// <summary>
            /// Same steps as U1_NAP_MIN. Only DMUX channels 3 and 5 differ (1 and 4 instead of 3
            /// and 1), which selects another point for the same differential reading.
            /// </summary>
            static void U2_NAP_MIN()
            {
                string keyMin = "U2_NAP_MIN";
                MUXNastav(Tester.MUX0._OFF, Tester.MUX1._OFF, Tester.MUX2._OFF, Tester.MUX3._I2C_SDA, Tester.MUX4._OFF, Tester.MUX5._I2C_SCL, Tester.MUX6._2, Tester.MUX7._OFF);
                DMUXNastav(0, 0, 0, 1, 0, 4, 0, 0);

                ZNastav(5d, 0);
                BINNastav(Tester.BINPIN.BIN5, true);
                wait.ms(500);
                BINNastav(Tester.BINPIN.BIN6, true);
                MNastav(Tester.MERVST.MVOLT_DIF, 0);
                wait.ms(500);
                double valMin;
                MCti(out valMin);
                frm.Uloz_do_table(keyMin, valMin.ToString(), 2);
                frm.Uloz_do_table("U2_NAP_MAX", valMin.ToString(), 2);

                BINNastav(0);
                ZNastav(0, 0);
                BINNastav(Tester.BINPIN.J1_8, true);
                wait.s(1);
                BINNastav(0);

                OdpojSignal();
            }
            /// <summary>
            /// Reads current twice in the MAMP600 range: first after power-up, then after the
            /// regINA power-down bytes are written over I2C. The sleep rows are read only after
            /// that write, so the order of the steps must stay. One-second waits separate the write
            /// from the readings.
            /// </summary>
            static void MOD_I_klid_MIN()
            {
                string keyMin = "MOD_I_klid_MIN";
                ZNastav(3, 3);
                MNastav(Tester.MERVST.MAMP600, 0);
                wait.s(1);
                double valMin;
                CekejNaInterval(keyMin, out valMin, 3, 100, 5000, 200); 

                frm.Uloz_do_table(keyMin, valMin.ToString(), 3);
                frm.Uloz_do_table("MOD_I_klid_MAX", valMin.ToString(), 3);
                keyMin = "MOD_I_SLEEP_MIN";

                MUXNastav(Tester.MUX0._OFF, Tester.MUX1._OFF, Tester.MUX2._PWOFF, Tester.MUX3._GPIO4, Tester.MUX4._OFF, Tester.MUX5._OFF, Tester.MUX6._PWOFF, Tester.MUX7._OFF);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                wait.s(1);
                ZapisI2C(regINA.AdrModul, regINA.AdrPowerDown, new byte[] { regINA.PowerDown_hi, regINA.PowerDown_lo }, 4);

                wait.s(1);

                CekejNaInterval(keyMin, out valMin, 3, 100, 5000, 200);

                frm.Uloz_do_table(keyMin, valMin.ToString(), 3);
                frm.Uloz_do_table("MOD_I_SLEEP_MAX", valMin.ToString(), 3);

                OdpojSignal();
            }
            /// <summary>
            /// Repeats the two current readings of MOD_I_klid_MIN with a 3.6 supply and pins J1_5
            /// and J1_11 set. The power-down bytes go to KOM_EEPROM_I2C_address at offset
            /// EEPROM_ADDR_T_MODULE_INFO. Results are stored with 1 instead of 3 as the last
            /// argument.
            /// </summary>
            static void KOM_I_KLID_MIN()
            {
                string keyMin = "KOM_I_KLID_MIN";
                ZNastav(3.6, 3.6);
                BINNastav(Tester.BINPIN.J1_5, true);
                BINNastav(Tester.BINPIN.J1_11, true);
                wait.ms(2000);                  //pridano 10.11.2018 aby to vzdy cekalo na nabootavani
                MNastav(Tester.MERVST.MAMP600, 0);
                double valMin;
                CekejNaInterval(keyMin, out valMin, 3, 100, 5000, 200);

                frm.Uloz_do_table(keyMin, valMin.ToString(), 1);
                frm.Uloz_do_table("KOM_I_KLID_MAX", valMin.ToString(), 1);
                keyMin = "KOM_I_SLEEP_MIN";

                MUXNastav(Tester.MUX0._OFF, Tester.MUX1._OFF, Tester.MUX2._PWOFF, Tester.MUX3._GPIO4, Tester.MUX4._OFF, Tester.MUX5._OFF, Tester.MUX6._PWOFF, Tester.MUX7._OFF);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                wait.ms(1000);
                ZapisI2C(KOM_EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, new byte[] { regINA.PowerDown_hi, regINA.PowerDown_lo }, 4);
                wait.ms(1000);

                CekejNaInterval(keyMin, out valMin, 3, 100, 5000, 200);

                frm.Uloz_do_table(keyMin, valMin.ToString(), 1);
                frm.Uloz_do_table("KOM_I_SLEEP_MAX", valMin.ToString(), 1);

                OdpojSignal();
            }
            /// <summary>
            /// Reads the module info block from the board EEPROM and derives everything the later
            /// modem tests need. The buffer is sized from the module info structure, so exactly one
            /// structure is read and deserialized. This must run before KOMUNIKACE_MODEM.
            /// </summary>
            static void KOM_KONT_VYR_CISLA()
            {
                string keyMin = "KOM_KONT_VYR_CISLA";
                EEPROM.WRITE_M24C01 localInfo = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.ID0_M24C01);
                byte[] dataRead = new byte[localInfo.moduleInfo.GetStructSize()];

                MUXNastav(Tester.MUX0._OFF, Tester.MUX1._OFF, Tester.MUX2._PWOFF, Tester.MUX3._GPIO4, Tester.MUX4._OFF, Tester.MUX5._OFF, Tester.MUX6._PWOFF, Tester.MUX7._OFF);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(3.6, 3.6);
                BINNastav(Tester.BINPIN.J1_5, true);
                BINNastav(Tester.BINPIN.J1_11, true);
                wait.ms(2000);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref dataRead, dataRead.Length, 4);
                localInfo.moduleInfo.Deserialize(dataRead);
                vyr_c_modemu = localInfo.moduleInfo.serialNo.ToString();

                // Compares text, not numbers: serial 12345 against an entry of "12345" gives OK,
                // but against "012345" gives ERR.
                frm.Uloz_do_table(keyMin, vyr_c_modemu == frm.txtVyrC.Text ? OK : "ERR");
                keyMin = "KOM_TYP_MODEMU";
                frm.Uloz_do_table(keyMin, NazevModemu(vyr_c_modemu));
                // The INI path comes from the module info read above, so boards with different
                // module info can use different command files. From here on ini is non-null.
                path_ini = PathINI(localInfo.moduleInfo);
                ini = new IniReaderModem(path_ini);
                OdpojSignal();
            }
            /// <summary>
            /// Powers the board as KOM_KONT_VYR_CISLA does and routes the multiplexers. It opens
            /// the port at the INI baud rate (57600 when CONFIG has no RYCHLOST_PORT) and waits
            /// CAS_ZAP seconds (default 1). It then hands ini and the serial number to
            /// TEST_KOMUNIKACE_MODEM. Unlike the measuring routines, it does not call OdpojSignal.
            /// </summary>
            static void KOMUNIKACE_MODEM()
            {
                if (ini == null) throw new Exception("Soubor neexistuje! " + path_ini);
                ZNastav(3.6, 3.6);
                BINNastav(Tester.BINPIN.J1_5, true);
                BINNastav(Tester.BINPIN.J1_11, true);
                MUXNastav(Tester.MUX0._INON, Tester.MUX1._OFF, Tester.MUX2._OFF, Tester.MUX3._OFF, Tester.MUX4._I2C_SDA, Tester.MUX5._5, Tester.MUX6._OFF, Tester.MUX7._INON);
                DMUXNastav(7, 0, 0, 0, 6, 5, 0, 4);

                usbC1.Open_Desc("PPZ148C1", ini.GetUInt("CONFIG", "RYCHLOST_PORT", 57600));
                wait.s(ini.GetUInt("CONFIG", "CAS_ZAP", 1));
                TEST_KOMUNIKACE_MODEM(ini, vyr_c_modemu);

            }

            /// <summary>
            /// Sends the last command of the AT_prikazy section with its expected answer, retry
            /// count and timeout, passing usbC1 for both port arguments of ModemAnswer. The empty
            /// catch drops every exception from the try, such as a missing key or a retry value
            /// outside 0–255 for Convert.ToByte. No exception from it reaches the caller.
            /// </summary>
            static void OdpojModem()
            {
                if (ini == null) return;
                try
                {
                    Dictionary<IniReaderModem.tvalue, string> localDictLast = ini.GetDictLast("AT_prikazy");
                    ModemAnswer(usbC1, usbC1, 
                        localDictLast[IniReaderModem.tvalue.command], 
                        localDictLast[IniReaderModem.tvalue.answer],
                        Convert.ToByte(localDictLast[IniReaderModem.tvalue.retry]),
                        Convert.ToUInt32(localDictLast[IniReaderModem.tvalue.timeout]));
                }
                catch { }
            }
            #endregion
        }
    }
}
