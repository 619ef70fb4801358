/*
 * Programs and checks the EDT124 board's I2C EEPROM image, and takes one resistance-style reading
 * for the tester's result table. The EEPROM steps share one routing and supply sequence and one
 * device address. One step writes an image built from the serial number, board version and sensor
 * ID and reads it back. The others read the stored image, deserialize it, and then compare
 * selected fields or verify its two RSA signatures. Every test routine stores its outcome through
 * frm.Uloz_do_table and ends with OdpojSignal, and two static helpers compute a bitwise CRC-8 and
 * a temperature from a raw reading scaled by 65536.
 */
using System;
using System.Linq;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class d_prevodniku_EDT124
        {

            private struct I2C
            {
                public const byte SlaveAddr = 0x80;
                /// <summary>
                /// Device address passed to every CteniI2C and ZapisI2C call in the EDT124
                /// routines.
                /// </summary>
                public const byte AdrEEPROM = 0xA6;
                public const byte I2CRead = 0x1;
                public const byte Write = 0x0;
                public const byte MeasTempNoMaster = 0xf3;
            }


            static void INI_PARAM()
            {
                string par = "INI_PARAM";
                double val = 0;
                MUXNastav(MUX0.V7, MUX1.V7, MUX2.V6, MUX3.V6, MUX4.V7, MUX5.V7, MUX6.V6, MUX7.V7); //od14.11.20 prohozene
                DMUXNastav(0, 0, 7, 7, 0, 0, 7, 0);
                BINNastav(0x0001);
                MNastav(MERVST.PROUD_DC_67uA, 0);
                ZNastav(3.6, 0);
                wait.ms(100);

                // Checked before anything is written, so a zero sensor ID aborts the step with an
                // exception and no image is stored.
                if (TempSensorID == 0) throw new Exception("TempSensorID = 0 !");
                // The board version comes from UserVER_DPS converted to a byte, and Convert.ToByte
                // throws if that value falls outside 0 to 255.
                EEPROM.EEPROM_EDT124_SI7050 eeprom = new EEPROM.EEPROM_EDT124_SI7050(vyrC, Convert.ToByte(UserVER_DPS()), TempSensorID);
                ZapisI2C(I2C.AdrEEPROM, 0, eeprom.Serialize(), 16);
                // Records 0 under INI_PARAM once the write call returns without throwing; the
                // content check is the readback below.
                frm.Uloz_do_table(par, val.ToString(), 2);
                wait.ms(100);

                par = "INI_PARAM_CHCK";
                // Reads back exactly eeprom.size bytes from offset 0 and compares them byte by
                // byte with a fresh serialization of the same object, so any differing byte gives
                // ERR.
                byte[] temp = new byte[eeprom.size];
                CteniI2C(I2C.AdrEEPROM, 0, ref temp, temp.Length, 16);
                frm.Uloz_do_table(par, temp.SequenceEqual(eeprom.Serialize()) ? "OK" : "ERR", 2);

                OdpojSignal();
            }

            private static void EEPROM_CHCK()
            {
                MUXNastav(MUX0.V7, MUX1.V7, MUX2.V6, MUX3.V6, MUX4.V7, MUX5.V7, MUX6.V6, MUX7.V7); //od14.11.20 prohozene
                DMUXNastav(0, 0, 7, 7, 0, 0, 7, 0);
                BINNastav(0x0001);
                MNastav(MERVST.PROUD_DC_67uA, 0);
                ZNastav(3.6, 0);
                wait.ms(100);

                string par = "EEPROM_CHCK";

                // The expected object carries 0 for the board version, but only the serial number
                // and sensor ID are compared below, so other stored fields do not affect the
                // result.
                EEPROM.EEPROM_EDT124_SI7050 eepromW = new EEPROM.EEPROM_EDT124_SI7050(vyrC, 0, TempSensorID);
                // Built with zeros only to get a sized object; Deserialize then fills it from the
                // bytes read.
                EEPROM.EEPROM_EDT124_SI7050 eepromR = new EEPROM.EEPROM_EDT124_SI7050(0, 0, 0);
                byte[] bufferR = new byte[eepromR.size];

                CteniI2C(I2C.AdrEEPROM, 0, ref bufferR, bufferR.Length, 16);
                eepromR.Deserialize(bufferR);
                bool IsEqual = (eepromW.factory.Regs.SerialNumber.Equals(eepromR.factory.Regs.SerialNumber) &&
                                eepromW.factory.TempSensorID.SequenceEqual(eepromR.factory.TempSensorID));

                frm.Uloz_do_table(par, IsEqual ? "OK" : "ERR", 2);
                OdpojSignal();
            }

            internal static void SIGN_CHECK()
            {
                string par = "SIGN_CHECK";

                MUXNastav(MUX0.V7, MUX1.V7, MUX2.V6, MUX3.V6, MUX4.V7, MUX5.V7, MUX6.V6, MUX7.V7); //od14.11.20 prohozene
                DMUXNastav(0, 0, 7, 7, 0, 0, 7, 0);
                BINNastav(0x0001);
                MNastav(MERVST.PROUD_DC_67uA, 0);
                ZNastav(3.6, 0);
                wait.ms(100);

                EEPROM.EEPROM_EDT124_SI7050 eeprom = new EEPROM.EEPROM_EDT124_SI7050(0, 0, 0);
                byte[] buffer = new byte[eeprom.size];
                CteniI2C(I2C.AdrEEPROM, 0, ref buffer, buffer.Length, 16);
                eeprom.Deserialize(buffer);

                // The factory signature is checked over the first 160 bytes with one key, and the
                // service signature over the first 224 bytes with a second key. Array.Copy throws
                // if Serialize returns fewer bytes than the requested length.
                int size = 160;
                byte[] data = new byte[size];
                byte[] sign = eeprom.factory.ConfDigitalSign;
                // The signed data is taken from Serialize() of the deserialized object rather than
                // from the raw buffer, so the check depends on that round trip reproducing the
                // stored bytes.
                Array.Copy(eeprom.Serialize(), 0, data, 0, size);


                KeyManager.ClassAppSign cSign = new KeyManager.ClassAppSign();
                bool signVerified = cSign.RSAHashVerify(data, sign, AHoHASP.HASP.DEF_KEY.TelvesKolArmHallMagnet);

                size = 224;
                data = new byte[size];
                sign = eeprom.service.ConfDigitalSign;
                Array.Copy(eeprom.Serialize(), 0, data, 0, size);
                // &= makes the result OK only if both verifications succeed.
                signVerified &= cSign.RSAHashVerify(data, sign, AHoHASP.HASP.DEF_KEY.TelvesKolServisAndTest);

                frm.Uloz_do_table(par, signVerified ? "OK" : "ERR", 2);

                OdpojSignal();

            }

            /// <summary>
            /// Bitwise CRC-8, most significant bit first, with initial value 0 and no final XOR,
            /// compared with targetCRC. When bit 7 is set, the shift moves it into bit 8, where it
            /// meets the set bit 8 of 0x131 and cancels, and the byte cast keeps the low 8 bits.
            /// Empty data leaves crc at 0, so it matches only a target of 0.
            /// </summary>
            internal static bool CRC(byte[] data, byte targetCRC)
            {


                ushort crc = 0x00;
                for (int i = 0; i < data.Length; i++)
                {
                    crc ^= data[i];
                    for (int bit = 0; bit < 8; bit++)
                    {
                        if ((crc & 0x80) != 0) crc = (byte)((crc << 1) ^ 0x131);
                        else crc <<= 1;
                    }
                }
                return crc.Equals((ushort)targetCRC);
                
            }

            /// <summary>
            /// Linear scaling of the raw value. For example, 0 gives -46.85; 26000 gives 175.72 ×
            /// 0.3967 − 46.85 ≈ 22.86; and 65535 gives about 128.87.
            /// </summary>
            internal static double CalcTemp(int MeasValue)
            {
             
                return 175.72 * MeasValue / 65536d - 46.85;

            }

            internal static void IZOL_STINENI_MIN()
            {
                string par = "IZOL_STINENI_MIN";

                MUXNastav(MUX0.V7, MUX1.V7, MUX2.V0, MUX3.V0, MUX4.V0, MUX5.V7, MUX6.V5, MUX7.V2);
                DMUXNastav(0, 0, 0, 7, 7, 0, 5, 5);
                BINNastav(0x0009);
                MNastav(0, 0);
                ZNastav(0, 3.0);
                // 1 s settle time before the single MCti reading.
                wait.ms(1000);
            

                double Imeas;
                MCti(out Imeas);
                Imeas = Math.Min(3.0, Imeas);

                double Iprivod = Imeas / 1e6; //[mA -> kA]
                double Unapajeci = 3.0 - Imeas; //[mA]
                Unapajeci = Math.Max(0, Unapajeci);

                // Example: a reading of 0.1 gives Iprivod 1e-7 and Unapajeci 2.9, so StinR =
                // 2.9e7. A reading of 0.001 gives 2.999e9, which the cap below reduces to 3e8. A
                // zero or negative reading takes the else branch and also ends at 3e8.
                double StinR;
                if (Iprivod > 0)
                {
                    StinR = Unapajeci / Iprivod;
                }
                else
                {
                    StinR = 3e8;
                }

                StinR = Math.Min(3e8, StinR);

                frm.Uloz_do_table(par, StinR.ToString(), 2);


                OdpojSignal();
            }
        }
    }
}
