/*
 * Checks that the module-information record in the board's I2C EEPROM matches the values expected
 * for the unit under test. Each check routes the tester's multiplexers to the I2C lines and sets
 * the supply. It then builds an expected record from the serial number typed into the form and the
 * PCB version, reads the stored record back, and stores OK or ERR in the results table before
 * disconnecting signals. The two checks differ only in the record type they construct.
 */
using System;
using Telves.Comms.Core.Enums;
using EEPROM;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class LTE_CAT1
        {
            private static byte repeatWakeup = 25;
            private static byte repeatRead = 7;
            /// <summary>
            /// Device address and start offset used by both reads below; the record is read from
            /// offset 0 for its struct size.
            /// </summary>
            private static byte EEPROM_I2C_address = 170;
            private static byte EEPROM_ADDR_T_MODULE_INFO = 0;

            #region CMDS

            private static string AT = "AT";
            private static string OK = "OK";
            #endregion

            private struct regINA
            {
                public const byte AdrModul     = 128;
                public const byte AdrPowerDown = 0;
                public const byte AdrPowerUp   = 255;
                public const byte AdrUR        = 1;
                public const byte AdrUBat      = 2;
                public const byte PowerDown_lo = 32;
                public const byte PowerDown_hi = 65;
            }

            private static string IMEI = "AT+CGSN";
            private static string FW = "AT+CGMR";
            private static string REVISION = "REVISION ";
            private static string SYSSTART = "^SYSSTART";
            private static string SMSO = "AT^SMSO";
            private static string SMSO_OK = "^SMSO: MS OFF";

            /// <summary>
            /// The expected record (eeprom) and the record read back (eepromC) are built with the
            /// same type, so any field not set below starts equal on both sides before the read
            /// replaces eepromC's contents.
            /// </summary>
            private static void EEPROM_RD()
            {
                string parametr = "EEPROM_RD";

                WRITE_M24C01 eeprom  = new WRITE_M24C01(TYP_MODULE_INFO.CAT1);
                WRITE_M24C01 eepromC = new WRITE_M24C01(TYP_MODULE_INFO.CAT1);
                byte[] buffer = new byte[eepromC.moduleInfo.GetStructSize()];

                Testy.MUXNastav(MUX0.AGND___U_TP6_, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___I2C_SDA, MUX3.AGND___I2C_SCL,
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.AGND___I2C_NAP, MUX7.AGND___R49);
                Testy.DMUXNastav(0, 0, 6, 4,
                    0, 0, 6, 0);
                Testy.BINNastav(16);
                Testy.ZNastav(6.5, 3.3);

                // Convert.ToUInt32 throws on empty, non-numeric or out-of-range text, before
                // anything is read, so no result row is written in that case.
                eeprom.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                eeprom.moduleInfo.PCBver = Testy.HeliosVER_DPS();
                // The requested length matches the buffer allocated above, so Deserialize is
                // handed exactly one struct's worth of bytes.
                Testy.CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref buffer,
                                                eepromC.moduleInfo.GetStructSize(), 4);
                eepromC.moduleInfo.Deserialize(buffer);
                frm.Uloz_do_table(parametr, eeprom.IsEqual(eepromC) ? "OK" : "ERR");
                OdpojSignal();
            }

            /// <summary>
            /// Same sequence as EEPROM_RD, but both records use the CAT1_MOD_U layout, so the
            /// struct size read and compared comes from that type.
            /// </summary>
            private static void EEPROM_RD_MOD_U()
            {
                string parametr = "EEPROM_RD_MOD_U";

                WRITE_M24C01 eeprom = new WRITE_M24C01(TYP_MODULE_INFO.CAT1_MOD_U);
                WRITE_M24C01 eepromC = new WRITE_M24C01(TYP_MODULE_INFO.CAT1_MOD_U);
                byte[] buffer = new byte[eepromC.moduleInfo.GetStructSize()];

                Testy.MUXNastav(MUX0.AGND___U_TP6_, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___I2C_SDA, MUX3.AGND___I2C_SCL,
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.AGND___I2C_NAP, MUX7.AGND___R49);
                Testy.DMUXNastav(0, 0, 6, 4,
                    0, 0, 6, 0);
                Testy.BINNastav(16);
                Testy.ZNastav(6.5, 3.3);

                eeprom.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                eeprom.moduleInfo.PCBver = Testy.HeliosVER_DPS();
                Testy.CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref buffer,
                                                eepromC.moduleInfo.GetStructSize(), 4);
                eepromC.moduleInfo.Deserialize(buffer);
                frm.Uloz_do_table(parametr, eeprom.IsEqual(eepromC) ? "OK" : "ERR");
                OdpojSignal();
            }
        }
    }
}
