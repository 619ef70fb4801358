/*
 * Reads fixed-size numbers and raw byte runs out of a byte buffer at a moving offset, so
 * successive calls sharing one offset variable step through the buffer field by field. Each
 * numeric overload uses the incoming value only to get a scratch array of the right size, copies
 * that many bytes from the buffer into it, advances the offset and decodes in the machine's byte
 * order.
 */
using System; 

namespace Testovani
{
    public static class Assigner
    {
        public static void AssignValue(ref Int16 value, byte[] buff, ref int offset)
        {
            // GetBytes only sizes b (2 bytes here); its contents are overwritten by the copy.
            byte[] b = BitConverter.GetBytes(value);
            // Throws if fewer than b.Length bytes remain after offset, and offset is then left
            // unchanged.
            Buffer.BlockCopy(buff, offset, b, 0, b.Length);
            // For example, offset 4 becomes 6, pointing at the next field.
            offset += b.Length;
            value = BitConverter.ToInt16(b, 0);
        }

        public static void AssignValue(ref UInt16 value, byte[] buff, ref int offset)
        {
            byte[] b = BitConverter.GetBytes(value);
            Buffer.BlockCopy(buff, offset, b, 0, b.Length);
            offset += b.Length;
            value = BitConverter.ToUInt16(b, 0);
        }

        public static void AssignValue(ref Int32 value, byte[] buff, ref int offset)
        {
            byte[] b = BitConverter.GetBytes(value);
            Buffer.BlockCopy(buff, offset, b, 0, b.Length);
            offset += b.Length;
            value = BitConverter.ToInt32(b, 0);
        }

        public static void AssignValue(ref UInt32 value, byte[] buff, ref int offset)
        {
            byte[] b = BitConverter.GetBytes(value);
            Buffer.BlockCopy(buff, offset, b, 0, b.Length);
            offset += b.Length;
            value = BitConverter.ToUInt32(b, 0);
        }

        public static void AssignValue(ref Int64 value, byte[] buff, ref int offset)
        {
            // The same pattern with 8 bytes: offset 4 becomes 12.
            byte[] b = BitConverter.GetBytes(value);
            Buffer.BlockCopy(buff, offset, b, 0, b.Length);
            offset += b.Length;
            value = BitConverter.ToInt64(b, 0);
        }

        public static void AssignValue(ref UInt64 value, byte[] buff, ref int offset)
        {
            byte[] b = BitConverter.GetBytes(value);
            Buffer.BlockCopy(buff, offset, b, 0, b.Length);
            offset += b.Length;
            value = BitConverter.ToUInt64(b, 0);

        }

        public static void AssignValue(ref Single value, byte[] buff, ref int offset)
        {
            byte[] b = BitConverter.GetBytes(value);
            Buffer.BlockCopy(buff, offset, b, 0, b.Length);
            offset += b.Length;
            value = BitConverter.ToSingle(b, 0);
        }

        public static void AssignValue(ref Double value, byte[] buff, ref int offset)
        {
            byte[] b = BitConverter.GetBytes(value);
            Buffer.BlockCopy(buff, offset, b, 0, b.Length);
            offset += b.Length;
            value = BitConverter.ToDouble(b, 0);
        }

        /// <summary>
        /// The caller must allocate value with the length to read; the copy fills it in place.
        /// </summary>
        public static void AssignValue(ref byte[] value, byte[] buff, ref int offset)
        {
            Buffer.BlockCopy(buff, offset, value, 0, value.Length);
            offset += value.Length;

        }
        public static void AssignValue(ref sbyte[] value, byte[] buff, ref int offset)
        {
            // BlockCopy copies raw bytes, so each byte is read as signed: 0xFF becomes -1.
            Buffer.BlockCopy(buff, offset, value, 0, value.Length);
            offset += value.Length;
        }
    }
}
