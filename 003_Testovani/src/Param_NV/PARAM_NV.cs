/*
 * Converts the factory hardware record to and from a byte buffer at a running offset shared with
 * the caller. Deserialize decodes the known fields and keeps the bytes between them and the CRC
 * unparsed. Serialize writes those values back, then computes a new Modbus CRC over what it wrote
 * and appends it.
 */
using System;
using Myarray;

namespace Param_NV
{
    /// <summary>
    /// Struktury uzivatelskych dat v pameti pristroje.
    /// </summary>
    internal static class PARAM_NV
    {
        /// <summary>
        /// Tovarni informace o HW (little-endian): lengthB (2), mainBoardSN (4), deviceParam:
        /// display (1), dispDailyChrg (float 4), dalsi bajty struktury beze zmeny, CRC (2, Modbus
        /// pres predchozi bajty). Serialize zapise presne lengthB bajtu.
        /// </summary>
        public class T_PARAM_HW_FACTORY
        {
            public struct T_DEVICE_PARAM
            {
                public byte display;
                public float dispDailyChrg;
            }

            /// <summary>
            /// Sizes of length, serial number, display and float: 2+4+1+4 = 11. Adding the 2-byte
            /// CRC gives the default lengthB of 13, which is a record with no extra bytes.
            /// </summary>
            const int ZNAMYCH = 2 + 4 + 1 + 4;

            public ushort lengthB = ZNAMYCH + 2;
            public uint mainBoardSN;
            public T_DEVICE_PARAM deviceParam;
            public ushort CRC;
            /// <summary>
            /// Keeps the unparsed bytes so Serialize can write them back unchanged.
            /// </summary>
            byte[] ostatni = new byte[0];

            public void Deserialize(byte[] Buff, ref int Offset)
            {
                int start = Offset;
                lengthB = BitConverter.ToUInt16(Buff, Offset); Offset += 2;
                // lengthB counts the whole record, including itself and the CRC, so it must be at
                // least 13 and must end inside Buff.
                if (lengthB < ZNAMYCH + 2 || start + lengthB > Buff.Length) throw new Exception("T_PARAM_HW_FACTORY: chybná délka " + lengthB);
                mainBoardSN = BitConverter.ToUInt32(Buff, Offset); Offset += 4;
                deviceParam.display = Buff[Offset++];
                deviceParam.dispDailyChrg = BitConverter.ToSingle(Buff, Offset); Offset += 4;
                // For example, lengthB 20 leaves 20 - 11 - 2 = 7 extra bytes.
                ostatni = new byte[lengthB - ZNAMYCH - 2];
                Buffer.BlockCopy(Buff, Offset, ostatni, 0, ostatni.Length); Offset += ostatni.Length;
                CRC = BitConverter.ToUInt16(Buff, Offset); Offset += 2;
            }

            public void Serialize(byte[] Buff, ref int Offset)
            {
                int start = Offset;
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(lengthB), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(mainBoardSN), ref Offset);
                Buff[Offset++] = deviceParam.display;
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(deviceParam.dispDailyChrg), ref Offset);
                MyArray.ArrayToBuff(Buff, ostatni, ref Offset);
                // The CRC covers every byte written from start up to here, excluding the CRC
                // itself.
                byte[] obsah = new byte[Offset - start];
                Buffer.BlockCopy(Buff, start, obsah, 0, obsah.Length);
                CRC = MODBUS.Modbus.CRCModbus(obsah, obsah.Length);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(CRC), ref Offset);
            }
        }
    }
}
