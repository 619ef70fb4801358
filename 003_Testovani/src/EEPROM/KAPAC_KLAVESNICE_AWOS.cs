/*
 * Decodes a 17-byte keyboard status record: five single bytes followed by six 16-bit raw button
 * counts stored high byte first.
 */
using System;

namespace EEPROM
{
    public class KAPAC_KLAVESNICE_AWOS
    {
        public Byte buttons;
        public Byte n_buttons;
        public Byte dev_ID;
        public Byte SW_ver;
        public Byte reserved;
        public UInt16[] button_raw_counts;
        public Byte StructSize;

        public KAPAC_KLAVESNICE_AWOS()
        {
            buttons = 0;
            n_buttons = 0;
            dev_ID = 0;
            SW_ver = 0;
            reserved = 0;
            button_raw_counts = new ushort[6];
            Array.Clear(button_raw_counts, 0, button_raw_counts.Length);
            StructSize = 17;
        }

        /// <summary>
        /// Offset is a local copy, so the caller's offset does not advance; Buff needs at least
        /// Offset + 17 bytes.
        /// </summary>
        public void Deserialize(byte[] Buff, int Offset)
        {
            buttons = Buff[Offset++];
            n_buttons = Buff[Offset++];
            dev_ID = Buff[Offset++];
            SW_ver = Buff[Offset++];
            reserved = Buff[Offset++];

            for(int i = 0; i < button_raw_counts.Length; i++)
            {
                // Big-endian assembly, e.g. bytes 0x01, 0x2C give (1 << 8) + 0x2C = 300.
                button_raw_counts[i] = (UInt16)((Buff[Offset] << 8) + Buff[Offset + 1]);
                Offset += 2;
            }
        }
    }
}
