/*
 * Static helpers for arrays and caller-owned byte buffers: resizing, slicing, shifting and
 * clearing ranges, packing integers little- or big-endian, encoding and decoding several four-byte
 * floating-point layouts as well as big-endian IEEE singles and doubles, converting bytes to and
 * from decimal, hex and bit strings, and finding a byte pattern in a receive buffer. A few
 * unrelated utilities set the input language and thread culture, convert icons, read files, round
 * down to a multiple and pick one line out of a text. The class has no fields, and buffers are
 * written at the given offset with only the runtime's index checks. ResizeRef backs the append
 * helpers, and several float codecs build on the 16-bit readers and writers.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Myarray
{
#region Class MyArray

    /// <summary>
    /// The class is static so that the 16-bit readers declared with this can serve as extension
    /// methods on byte[].
    /// </summary>
    public static class MyArray
    {
        /// <summary>
        /// creates-reinitializes new array and preserves its content
        /// </summary>
        /// <param name="array">source array</param>
        /// <param name="newSize">size of the new array</param>
        /// <returns></returns>
        public static System.Array Resize(System.Array array, int newSize)
        {
            // GetType gives the array type, for example int[], and GetElementType then yields int,
            // so the new array keeps the element type. Growing pads with default values and
            // shrinking drops the tail: {1,2,3} resized to 5 gives {1,2,3,0,0}, and resized to 2
            // gives {1,2}.
            System.Type elementType = array.GetType();
            System.Array newArray = System.Array.CreateInstance(elementType.GetElementType(), newSize);
            System.Array.Copy(array, 0, newArray, 0, Math.Min(array.Length, newSize));
            return newArray;
        }
        /// <summary>
        /// creates-reinitializes new array and preserves its content
        /// </summary>
        /// <param name="array">source array</param>
        /// <param name="newSize"> size of the new array</param>
        public static void ResizeRef(ref System.Array array,int newSize)
        {
            var elementType = array.GetType();
            System.Array newArray = System.Array.CreateInstance(elementType.GetElementType(), newSize);
            System.Array.Copy(array, 0, newArray, 0, Math.Min(array.Length, newSize));
            // Only the caller's variable is redirected; any other reference still points at the
            // old array, which is unchanged.
            array = newArray;
        }
        /// <summary>
        /// Copy part of array from source to destination
        /// </summary>
        /// <param name="range">source array</param>
        /// <param name="start">starting at index </param>
        /// <param name="count"> number of copied items</param>
        /// <returns>return array with copy content</returns>
        public static System.Array GetRange(System.Array range, int start, int count)
        {
            // start + count must lie inside the source, or Array.Copy throws; GetRange({5,6,7,8},
            // 1, 2) returns {6,7}.
            System.Type elementType = range.GetType();
            System.Array newRange = System.Array.CreateInstance(elementType.GetElementType(), count);
            System.Array.Copy(range, start, newRange, 0, count);
            return newRange;
        }
        /// <summary>
        /// sets entire range of items with the specified value 
        /// </summary>
        /// <param name="array">array</param>
        /// <param name="start">starting position</param>
        /// <param name="count">count of items</param>
        /// <param name="value">value</param>
        public static void SetRange(object[] array, Int32 start, Int32 count, object value)
        {
            // Items are written one by one, so a range running past the end throws
            // IndexOutOfRangeException after the earlier items are already set.
            for (int i = 0; i < count; i++)
                array[i + start] = value;
        }

        /// <summary>
        /// A byte[] can't be passed as object[] because array covariance covers only reference
        /// types, so bytes need their own overload.
        /// </summary>
        public static void SetRange(byte[] array, Int32 start, Int32 count, byte value)
        {
            for (int i = 0; i < count; i++)
                array[i + start] = value;
        }
        /// <summary>
        /// converts source array into destination array
        /// </summary>
        /// <param name="array">source array</param>
        /// <param name="type">conversion type</param>
        /// <remarks>The conversion is based on casting each array element into specified type.</remarks>
        /// <returns>This method returns an array of the specified type with length identical to the source array.</returns>
        /// <example>
        ///	can be used for converting a general purpose object[] array into a strong type, such as double[], without performing
        ///	individual item conversion where similar functionality also already exist in the <see cref="System.Convert"/> class.
        /// <code>
        ///	static void ConvertObjectArrayIntoDouble()
        ///	{
        ///		object[] objs = new object[]{(double)1,(double)2,(double)3,(double)4,(double)5};
        ///		System.Array array = MyArray.Convert(objs,typeof(double));
        ///		Console.WriteLine(array.GetType().ToString());
        ///	}
        /// </code>
        /// </example>
        public static System.Array Convert(System.Array array,System.Type type)
        {
            // Array.Copy does the per-element conversion, for example unboxing each boxed double
            // of an object[] into a double[]; an element that can't be stored as the target type
            // makes the copy throw.
            System.Array arrayDest = System.Array.CreateInstance(type, array.Length);
            System.Array.Copy(array, 0, arrayDest, 0, array.Length);
            return arrayDest;
        }
        /// <summary>
        /// insert values into an array
        /// </summary>
        /// <param name="array">source array</param>
        /// <param name="index">starting index</param>
        /// <param name="count">number of cleared items to be inserted</param>
        /// <returns></returns>
        public static System.Array InsertHelper(System.Array array, int index, int count) 
        {
            // Shifts the tail right by count in place, and the last count items fall off the end.
            // For {1,2,3,4,5} with index 1 and count 2, two items move from index 1 to index 3,
            // giving {1,2,3,2,3}, and the clear then yields {1,0,0,2,3}.
            System.Array.Copy (array, index, array, index + count, array.Length - (index + count));
            // Clearing writes the element type's default value, 0 or null, into the opened gap.
            System.Array.Clear (array, index, count);
            // The same instance is returned; the array's length never changes.
            return array;
        }
        /// <summary>
        /// remove values from an array
        /// </summary>
        /// <param name="array">source array</param>
        /// <param name="index">starting index</param>
        /// <param name="count">number of items to be removed</param>
        /// <returns></returns>
        public static System.Array RemoveHelper(System.Array array, int index, int count)
        {
            // Shifts the tail left over the removed items. For {1,2,3,4,5} with index 1 and count
            // 2, the items 4 and 5 move to index 1, giving {1,4,5,4,5}.
            System.Array.Copy (array, index + count, array, index, array.Length - (index + count));
            // The freed slots at the end are cleared, so the example ends as {1,4,5,0,0}.
            System.Array.Clear(array, array.Length - count, count);
            return array;
        }
        public static void StringPlusStringToBytes(ref System.Array arrB, string str)
        {
            // Outer spaces are trimmed first, so the buffer grows by the length actually copied.
            str = str.Trim();
            // The copy into the new tail assumes the ASCII bytes number exactly str.Length, one
            // per char.
            MyArray.ResizeRef(ref arrB, arrB.Length + str.Length);
            System.Array.Copy((new System.Text.ASCIIEncoding()).GetBytes(str), 0, arrB, arrB.Length - str.Length, str.Length);
        }
        public static void BytesPlusBytes(ref System.Array arrB, byte[] bytes,int pocet)
        {
            // Grows the buffer by pocet, then writes the first pocet bytes of bytes at the old
            // end: a 3-byte buffer plus pocet 2 becomes 5 bytes, written from index 3.
            MyArray.ResizeRef(ref arrB, arrB.Length + pocet);
            System.Array.Copy(bytes, 0, arrB, arrB.Length - pocet, pocet);
        }
        public static void Copy2DArrTo2DArr(object[,] srcArr, int srcOffsetX, object[,] dstArr, int dstOffsetX, int CountX, int CountY)
        {
            // Copies CountX rows from row srcOffsetX of the source to row dstOffsetX of the destination.
            for (int i = 0; i < CountX; i++)
            {
                // The column index always starts at 0 in both arrays; only the row index is
                // offset.
                for (int j = 0; j < CountY; j++)
                    dstArr[i + dstOffsetX, j] = srcArr[i + srcOffsetX, j];
            }
        }
        public static void UInt16ToBuff(byte[] Buff, int Offset, ushort cislo)
        {
            // Little-endian, low byte first: 0x1234 writes 0x34 and then 0x12.
            Buff[Offset] = (byte)(cislo & 0xFF);
            Buff[Offset + 1] = (byte)(cislo >> 8);
        }
        public static void UInt16ToBuffOtoc(byte[] Buff, int Offset, ushort cislo)
        {
            // Big-endian, high byte first: 0x1234 writes 0x12 and then 0x34.
            Buff[Offset] = (byte)(cislo >> 8);
            Buff[Offset + 1] = (byte)(cislo & 0xFF);
        }
        /// <summary>
        /// Reads little-endian, the inverse of UInt16ToBuff: bytes 0x34, 0x12 give 0x12 * 256 +
        /// 0x34 = 0x1234.
        /// </summary>
        public static ushort BuffToUInt16(this byte[] Buff, int Offset)
        {
            unchecked { return (ushort)(Buff[Offset + 1] * 256 + Buff[Offset]); }
        }
        /// <summary>
        /// Reads big-endian, the inverse of UInt16ToBuffOtoc.
        /// </summary>
        public static ushort BuffToUInt16Otoc(this byte[] Buff, int Offset)
        {
            unchecked { return (ushort)(Buff[Offset] * 256 + Buff[Offset + 1]); }
        }
        // UInt32
        public static void UInt32ToBuff(byte[] Buff, int Offset, uint cislo)
        {
            // Little-endian, so 0x11223344 is stored as 44 33 22 11.
            Buff[Offset] = (byte)(cislo & 0xFF);
            Buff[Offset + 1] = (byte)((cislo >> 8) & 0xFF);
            Buff[Offset + 2] = (byte)((cislo >> 16) & 0xFF);
            Buff[Offset + 3] = (byte)((cislo >> 24) & 0xFF);
        }
        public static uint BuffToUInt32(byte[] Buff, int Offset)
        {
            // The top-byte product is computed in int and wraps negative when that byte is 128 or
            // more; unchecked allows the wrap, and the cast to uint restores the full 32-bit
            // pattern.
            unchecked { return (uint)(Buff[Offset + 3] * 16777216 + Buff[Offset + 2] * 65536 + Buff[Offset + 1] * 256 + Buff[Offset]); }
        }
        // UInt64
        public static void UInt64ToBuff(byte[] Buff, int Offset, ulong cislo)
        {
            // Little-endian over eight bytes, lowest byte at Offset.
            Buff[Offset] = (byte)(cislo & 0xFF);
            Buff[Offset + 1] = (byte)((cislo >> 8) & 0xFF);
            Buff[Offset + 2] = (byte)((cislo >> 16) & 0xFF);
            Buff[Offset + 3] = (byte)((cislo >> 24) & 0xFF);
            Buff[Offset + 4] = (byte)((cislo >> 32) & 0xFF);
            Buff[Offset + 5] = (byte)((cislo >> 40) & 0xFF);
            Buff[Offset + 6] = (byte)((cislo >> 48) & 0xFF);
            Buff[Offset + 7] = (byte)((cislo >> 56) & 0xFF);
        }
        public static ulong BuffToUInt64(byte[] Buff, int Offset)
        {
            unchecked
            {
                // Each byte is widened to ulong before it is multiplied, and the multipliers run
                // from 256^7 down to 256^0, so every product fits.
                return ((ulong)Buff[Offset + 7] * 72057594037927936 + (ulong)Buff[Offset + 6] * 281474976710656 + (ulong)Buff[Offset + 5] * 1099511627776 + (ulong)Buff[Offset + 4] * 4294967296 +
                    (ulong)Buff[Offset + 3] * 16777216 + (ulong)Buff[Offset + 2] * 65536 + (ulong)Buff[Offset + 1] * 256 + (ulong)Buff[Offset]);
            }
        }
        // float
        public static double BuffToFloat(byte[] Buff, int Offset)
        {
            uint I = (uint)Offset;
            int Sign;
            int Exp;
            double Mant;
            ushort[] Wrd = new ushort[2];
            // Reads a big-endian IEEE single. Wrd[1] takes the first two bytes, which hold the
            // sign, the exponent and the top 7 mantissa bits; Wrd[0] takes the low 16 mantissa
            // bits.
            Wrd[1] = BuffToUInt16Otoc(Buff, Offset);
            Wrd[0] = BuffToUInt16Otoc(Buff, Offset + 2);
            // Four zero bytes return 0 before any exponent math.
            if ((Wrd[1] == 0) && (Wrd[0] == 0)) return (0);
            if ((Wrd[1] & (1 << 15)) != 0) Sign = -1; else Sign = 1;
            // The 8-bit biased exponent sits in bits 14..7 of the high word.
            Exp = (Wrd[1] >> 7) & 0xFF;
            // Keeps the top 7 mantissa bits and sets the implicit leading 1 at bit 7, so Wrd[1] /
            // 128 falls in [1, 2).
            Wrd[1] = (ushort)((Wrd[1] & 0x7F) | 0x80);
            if (Exp == 0xFF)// not a number or infinity
            {
                // A zero mantissa gives infinity with the sign bit's sign; any other mantissa
                // gives NaN.
                if ((Wrd[1] & (0x7F)) == 0 && (Wrd[0] == 0))
                { if (Sign < 0) { return Double.NegativeInfinity; } else { return Double.PositiveInfinity; } }
                else { return (Double.NaN); }
            }
            // Trace for bytes 3F 80 00 00: Wrd[1] is 0x3F80, Exp is 127, Wrd[1] becomes 128 and
            // Mant is 1, so the result is 1 * 2^0 = 1.0.
            Mant = (double)Wrd[1] / 128d + (double)Wrd[0] / 8388608d;
            // The bias of 127 matches IEEE single precision.
            return (Sign * Mant * Math.Pow(2, Exp - 127));
        }
        public static void FloatToBuff(byte[] Buff, int Offset, double X)
        {
            uint I = (uint)Offset;
            ushort[] Wrd = new ushort[2];
            // Zero is written as four zero bytes, the case BuffToFloat checks first.
            if (X == 0d)
            {
                Buff[I] = 0;
                Buff[1 + I] = 0;
                Buff[2 + I] = 0;
                Buff[3 + I] = 0;
            }
            else
            {
                int Sign;
                // Sign becomes bit 15 later, and the rest of the encoding works on the magnitude.
                if (X < 0d)
                {
                    Sign = 1;
                    X = -X;
                }
                else
                {
                    Sign = 0;
                }
                // Exp = floor(log2 X); for X = 6 that is 2.
                int Exp = (int)Math.Floor(Math.Log(X) / Math.Log(2));
                // Exponents outside -126..127 are not encoded; fixed four-byte patterns are
                // written instead.
                if (Exp < -126)
                {
                    //  Zaporny podtecenim
                    Buff[I] = 128;
                    Buff[1 + I] = 255;
                    Buff[2 + I] = 0;
                    Buff[3 + I] = 0;
                }
                else if (Exp > 127)
                {
                    //  Kladny přetečen
                    Buff[I] = 0;
                    Buff[1 + I] = 255;
                    Buff[2 + I] = 0;
                    Buff[3 + I] = 0;
                }
                else
                {
                    // Normalizes X into [1, 2); 6 becomes 1.5.
                    X = X / Math.Pow(2, Exp);
                    // X * 128 lies in [128, 256), with bit 7 as the implicit 1 and bits 6..0 as
                    // the top mantissa bits; 1.5 gives 192.
                    Wrd[0] = (ushort)(X * 128);
                    // Subtracts the part already stored, leaving a remainder below 1/128; for 1.5
                    // the remainder is 0.
                    X = X - ((Wrd[0] & 0xFF) / 128d);
                    // The remainder times 2^23 gives the low 16 mantissa bits, and the cast
                    // truncates anything finer.
                    Wrd[1] = (ushort)(X * 8388608.0);
                    // Drops the implicit 1 and packs the biased exponent Exp + 127 at bits 14..7
                    // and the sign at bit 15. For 6.0 this is 0x40 | (129 << 7) = 0x40C0, so the
                    // bytes written are 40 C0 00 00.
                    Wrd[0] = (ushort)((Wrd[0] & 0x7F) | ((Exp + 127) << 7) | (Sign << 15));
                    // Bytes are written high word first, each word big-endian, the order
                    // BuffToFloat reads.
                    Buff[I] = (byte)(Wrd[0] >> 8);
                    Buff[1 + I] = (byte)Wrd[0];
                    Buff[2 + I] = (byte)(Wrd[1] >> 8);
                    Buff[3 + I] = (byte)Wrd[1];
                }
            }
        }
        
        // float v ramci veriwellu
        public static double BuffToFloatVeris(byte[] Buff, int Offset)
        {
            uint I = (uint)Offset;
            int Sign = 0;
            byte Exp = 0;
            double Mant = 0;
            // This byte holds the sign at bit 7 and the top mantissa bits below it.
            Exp = Buff[I + 1];
            // All-zero bytes decode to 0.
            if ((Buff[I] == 0) && (Buff[I + 1] == 0) && (Buff[I + 2] == 0) && (Buff[I + 3] == 0)) { return (0d); }
            // For a negative value bit 7 is already set and doubles as the implicit 1; for a
            // positive value the implicit 1 is ORed in. Either way the byte ends up in [128, 255].
            if ((Buff[I + 1] & 0x80) != 0) { Sign = -1; }
            else { Sign = 1; Exp = (byte)(Exp | 0x80); }
            // Mantissa = byte1/128 + byte2/2^15 + byte3/2^23, which lies in [1, 2).
            Mant = Exp / 128d + (double)Buff[I + 2] / 32768d + (double)Buff[I + 3] / 8388608d;
            // The first byte is the exponent with bias 129. Bytes 81 00 00 00 give an exponent of
            // 0 and Mant 1, which is 1.0.
            return (Sign * Mant * Math.Pow(2, Buff[I] - 129));
        }
        public static void FloatToBuffVeris(byte[] Buff, int Offset, double X)
        {
            uint I = (uint)Offset;
            int Sign = 0;
            int Exp = 0;
            if (X == 0d)
            {
                Buff[I] = 0;
                Buff[I + 1] = 0;
                Buff[I + 2] = 0;
                Buff[I + 3] = 0;
                return;
            }
            if (X < 0d) { Sign = 1; X = -X; }
            else { Sign = 0; }
            // The exponent stays signed, so values below 1 scale up into [1, 2); Exp + 129 is the
            // biased byte.
            Exp = (int)Math.Floor(Math.Log(X) / Math.Log(2));
            X = X / Math.Pow(2, Exp);
            // X = 1 gives Exp 0, so the stored byte is 129 (0x81), matching the reader's example.
            Buff[I] = (byte)(Exp + 129);
            // X * 128 is in [128, 256), so bit 7 holds the implicit 1 until the sign step.
            Buff[I + 1] = (byte)(X * 128);
            // Each step subtracts the bits already stored and scales the remainder to the next
            // byte's weight, first 2^15 and then 2^23.
            X = X - Buff[I + 1] / 128d;
            Buff[I + 2] = (byte)(X * 32768d);
            X = X - Buff[I + 2] / 32768d;
            Buff[I + 3] = (byte)(X * 8388608d);
            // Additive operators bind tighter than &, so the mask is 0x7F for a positive value,
            // which clears the implicit 1, and 0xFF for a negative one, which keeps bit 7 set as
            // the sign; this is the convention BuffToFloatVeris reads.
            Buff[I + 1] = (byte)(Buff[I + 1] & 0x7F + 0x80 * Sign);
        }
        // float firmy Pelraro: IEEE single, vyssi byte prvni
        public static void FloatToBuffPelraro(byte[] Buff, int Offset, double X)
        {
            // The double is narrowed to float precision, and the argument order selects the
            // FloatToBuff(float, byte[], int) overload, which writes big-endian.
            FloatToBuff((float)X, Buff, Offset);
        }
        // f l o a t   firmy V i l d a
        public static double BuffToFloatAlronor(ushort Data1, ushort Data2)
        {
            // Data1 carries the exponent in its high byte, the sign at bit 7 and the top 7
            // mantissa bits; Data2 carries the low 16 mantissa bits.
            if (Data1 == 0 && Data2 == 0)
                return 0;

            int Sign;
            // Here the sign sits at bit 7, below the exponent byte, not at the top bit as in IEEE.
            if ((Data1 & 0x80) != 0)
                Sign = -1;
            else
                Sign = 1;

            int Exp = (Data1 >> 8) & 0xFF;
            // Keeps the top 7 mantissa bits and sets bit 7 as the implicit 1, overwriting the sign
            // already read, so Data1 / 128 lies in [1, 2).
            Data1 = (ushort)((Data1 & 0xFF) | 0x80);
            // With exponent 255, a zero mantissa gives infinity with the sign's sign, and any
            // other mantissa gives NaN.
            if (Exp == 0xFF)
            {
                if ((Data1 & 0x7F) == 0 && Data2 == 0)
                    if (Sign < 0)
                        return (double.NegativeInfinity);
                    else
                        return (double.PositiveInfinity);
                else
                    return (Double.NaN);
            }

            double Mant;
            Mant = (double)Data1 / 128d + (double)Data2 / 8388608d;
            // The bias is 128: Data1 0x8000 with Data2 0 gives an exponent of 128 and Mant 1,
            // which is 1.0.
            return (Sign * Mant * Math.Pow(2, Exp - 128));
        }
        public static double BuffToFloatAlronor(byte[] Buff, int Offset)
        {
            // Reading little-endian and then swapping the bytes makes each word big-endian, so
            // bytes 80 00 00 00 give Data1 0x8000.
            ushort Data1 = BuffToUInt16(Buff, Offset);
            ushort Data2 = BuffToUInt16(Buff, Offset + 2);
            // The shift is done in int, and the ushort cast drops the bits above 15: 0x1234
            // becomes 0x3412.
            Data1 = (ushort)((Data1 << 8) | (Data1 >> 8));
            Data2 = (ushort)((Data2 << 8) | (Data2 >> 8));

            // From here on the decoding is the same as BuffToFloatAlronor(ushort, ushort).
            if (Data1 == 0 && Data2 == 0)
                return 0;

            int Sign;
            if ((Data1 & 0x80) != 0)
                Sign = -1;
            else
                Sign = 1;

            int Exp = (Data1 >> 8) & 0xFF;
            Data1 = (ushort)((Data1 & 0xFF) | 0x80);
            if (Exp == 0xFF)
            {
                if ((Data1 & 0x7F) == 0 && Data2 == 0)
                    if (Sign < 0)
                        return (double.NegativeInfinity);
                    else
                        return (double.PositiveInfinity);
                else
                    return (Double.NaN);
            }

            double Mant;
            Mant = (double)Data1 / 128d + (double)Data2 / 8388608d;
            return (Sign * Mant * Math.Pow(2, Exp - 128));
        }
        public static void FloatToBuffAlronor(out ushort Data1, out ushort Data2, double X)
        {
            if (X == 0d)
            {
                Data1 = Data2 = 0;
                return;
            }

            int Sign;
            if (X < 0d)
            {
                Sign = 1;
                X = -X;
            }
            else
            {
                Sign = 0;
            }

            // Exp = floor(log2 X), with the same normalization as FloatToBuff.
            int Exp = (int)Math.Floor(Math.Log(X) / Math.Log(2));
            // Exponents outside -127..127 are not encoded; fixed word patterns are returned
            // instead.
            if (Exp < -127) //  Zaporny podtecenim
            {
                Data1 = 0xFF80;
                Data2 = 0;
                return;
            }
            else if (Exp > 127) //  Kladny přetečenim
            {
                Data1 = 0x7F80;
                Data2 = 0;
                return;
            }

            X = X / Math.Pow(2, Exp);
            // For X = 1, Exp is 0 and Data1 is 128, with the implicit 1 at bit 7.
            Data1 = (ushort)(X * 128);
            X = X - ((Data1 & 0xFF) / 128.0);
            // The remainder scaled by 2^23 gives the low 16 mantissa bits; for 1.0 it is 0.
            Data2 = (ushort)(X * 8388608.0);
            // Replaces bit 7 with the sign and puts Exp + 128 in the high byte; for 1.0 the result
            // is 0 | (128 << 8) | 0 = 0x8000.
            Data1 = (ushort)((Data1 & 0x7F) | ((Exp + 128) << 8) | (Sign << 7));
        }
        public static void FloatToBuffAlronor(byte[] Buff, int Offset, double X)
        {
            ushort Data1, Data2;
            if (X == 0d)
            {
                Data1 = Data2 = 0;
            }
            else
            {
                int Sign;
                if (X < 0d)
                {
                    Sign = 1;
                    X = -X;
                }
                else
                {
                    Sign = 0;
                }

                // The encoding repeats FloatToBuffAlronor(out, out, double) and then stores the
                // words into the buffer.
                int Exp = (int)Math.Floor(Math.Log(X) / Math.Log(2));
                if (Exp < -127) //  Zaporny podtecenim
                {
                    Data1 = 0xFF80;
                    Data2 = 0;
                }
                else if (Exp > 127) //  Kladny přetečenim
                {
                    Data1 = 0x7F80;
                    Data2 = 0;
                }
                else
                {
                    X = X / Math.Pow(2, Exp);
                    Data1 = (ushort)(X * 128);
                    X = X - ((Data1 & 0xFF) / 128.0);
                    Data2 = (ushort)(X * 8388608.0);
                    Data1 = (ushort)((Data1 & 0x7F) | ((Exp + 128) << 8) | (Sign << 7));
                }
            }
            // Swapping before the little-endian writes stores each word high byte first, the order
            // BuffToFloatAlronor(byte[], int) reads: 1.0 becomes 80 00 00 00.
            Data1 = (ushort)((Data1 << 8) | (Data1 >> 8));
            Data2 = (ushort)((Data2 << 8) | (Data2 >> 8));

            UInt16ToBuff(Buff, Offset, Data1);
            UInt16ToBuff(Buff, Offset + 2, Data2);
        }

        public static void StrDecToBytes(byte[] Buff, ref int Count, string strBuff)
        {
            //pomocne promenne
            char[] delimiter = { ',' };
            string[] like256 = new string[256];
            int i = 0;

            strBuff = strBuff.Trim();
            // Split caps the result at 256 pieces, so at most 256 bytes are written, and Buff must
            // have room for every piece.
            like256 = strBuff.Split(delimiter, 256);

            for (i = 0; i < like256.Length; i++)
            {
                // Empty pieces, as in "1,,3", become 0, and any other piece must be a decimal
                // 0..255 for ToByte; "10,20" gives 10, 20.
                if (like256[i].Length > 0)
                    Buff[i] = System.Convert.ToByte(like256[i], 10);
                else
                    Buff[i] = 0;
            }
            // Count is the number of pieces including empty ones, so "10,20" sets Count to 2.
            Count = i;
        }

        public static void BytesToStrDec(ref string strBuff, byte[] Buff, int Count)
        {
            // Appends to whatever strBuff already holds; bytes 1 and 255 append "1,255".
            for (int i = 0; i < Count; i++)
            {
                // pokud nejsem na prvni pozici tak uložím oddělovac
                if (i != 0) strBuff += ",";
                strBuff += System.Convert.ToString(Buff[i], 10);
            }
        }

        public static void HexDecToBytes(byte[] byteBuf, ref int Count, string strBuf)
        {
            char[] delimiter = { ',' };
            string[] like256 = new string[64];
            int i = 0;

            // odeberu vsechny bile mezery na zacatku i konci stringu
            strBuf = strBuf.Trim();

            // The same as StrDecToBytes but in base 16 with at most 64 pieces; "0A,ff" gives 10,
            // 255 and Count 2.
            like256 = strBuf.Split(delimiter, 64);

            for (i = 0; i < like256.Length; i++)
            {
                // za prazdny string zadam nulu
                if (like256[i].Length > 0)
                    byteBuf[i] = System.Convert.ToByte(like256[i], 16);
                else
                    byteBuf[i] = 0;
            }
            Count = i;
        }

        public static void BytesToStrHeh(ref string strBuf, int CoutHex, string Oddelovac, byte[] byteBuf, int Offset, int Count)
        {
            StringBuilder sb = new StringBuilder();

            // The existing text of strBuf is kept and the hex is appended after it.
            sb.Append(strBuf);

            for (int i = 0; i < Count; i++)
            {
                // The format is "X" followed by CoutHex, such as "X2", and the separator goes only
                // between items. Bytes 10 and 255 with CoutHex 2 and a space separator append "0A
                // FF".
                sb.Append(byteBuf[i + Offset].ToString(string.Format("X" + CoutHex.ToString(), new object[0])));
                if (i < Count - 1)
                    sb.Append(Oddelovac);
            }
            strBuf = sb.ToString();
        }
        public static string BytesToStrHeh(byte[] byteBuf, int Offset, int Count)
        {
            string StrVysl = string.Empty;
            // Produces two-digit hex separated by single spaces.
            BytesToStrHeh(ref StrVysl, 2, " ", byteBuf, Offset, Count);
            return StrVysl;
        }
        public static void StrHehToBytes(ref byte[] byteBuf,string StrHeh)
        {
            byte[] Buff=null;
            int Count = 0;
            // Null or empty input leaves byteBuf null, not an empty array.
            if (StrHeh != null && StrHeh.Length > 0)
            {
                // An odd length gets a leading zero, so "ABC" parses as 0A BC.
                if (StrHeh.Length % 2 != 0) StrHeh = "0" + StrHeh;

                Count = StrHeh.Length / 2;
                Buff = new byte[Count];
                string HexBytes;
                for (int i = 0; i < Count; i++)
                {
                    // There are no separators; each pair of characters is one byte.
                    HexBytes = StrHeh.Substring(i * 2, 2);
                    Buff[i] = System.Convert.ToByte(HexBytes, 16);
                }
            }

            byteBuf = Buff;
        }
        public static string BytesToStr(byte[] Buff, int Offset, int Count)
        {
            // Bytes above 0x7F do not map to ASCII and decode to '?'.
            return (Encoding.ASCII.GetString(Buff, Offset, Count));
        }

        public static void BytesToStrBites(ref string strBuf, string Oddelovac, byte[] byteBuf)
        {
            StringBuilder sb = new StringBuilder();
            byte data;
            byte mask;
            int Count = 0;

            for (int k = 0; k < byteBuf.Length; k++)
            {
                data = byteBuf[k];
                mask = 0x80;
                for (int i = 7; i >= 0; i--)
                {
                    // Bits are emitted most significant first, so 0x05 becomes "00000101".
                    if ((data & mask) > 0) sb.Append('1');
                    else sb.Append('0');
                    Count++;
                    mask >>= 1;
                }
                // The separator goes between bytes, never after the last one.
                if (k < byteBuf.Length - 1)
                {
                    sb.Append(Oddelovac);
                }
            }
            // Unlike BytesToStrHeh, this replaces strBuf instead of appending to it.
            strBuf = sb.ToString();
        }

        public static void ArrayToBuff(byte[] Buff, byte[] Source, ref int Offset)
        {
            System.Buffer.BlockCopy(Source, 0, Buff, Offset, Source.Length);
            // Offset moves past the copied bytes, so repeated calls pack arrays back to back.
            Offset += Source.Length;
        }

        public static bool CompareBuffPosuv(byte[] rx, ref int pocetRx, byte[] tx, int pocetTx, int pocetZnakuTx)
        {
            // Both rx and tx must hold at least pocetZnakuTx bytes; the pattern is the first
            // pocetZnakuTx bytes of tx.
            if (pocetRx >= pocetZnakuTx && pocetTx >= pocetZnakuTx)
            {
                int i = 0;
                for (i = 0; i <= pocetRx - pocetZnakuTx; i++)
                {
                    // The scan stops where the pattern still fits inside the valid data.
                    if (CompareBuff(rx, i, tx, 0, pocetZnakuTx))//nalezena retezce tx v rx na indexu i
                    {
                        // On a match at i > 0 the bytes before it are dropped, so rx then starts
                        // with the pattern. With pocetRx 6 and a match at 2, bytes 2..5 move to
                        // 0..3 and pocetRx becomes 4.
                        if (i > 0)
                        {
                            pocetRx -= i;
                            System.Buffer.BlockCopy(rx, i, rx, 0, pocetRx);
                            return (true);
                        }
                        else
                        {
                            return (true);
                        }
                    }
                }
                if (i == pocetRx) { return (false); }//nenalezen retezec tx v rx
            }
            // When there is no match, false is returned and rx and pocetRx are left unchanged.
            return (false);
        }
        public static int CompareBuffIndex(byte[] rx, int pocetRx, byte[] tx, int pocetTx)
        {
            // Requires at least as many received bytes as the pattern length; returns the first
            // match index or -1.
            if (pocetRx >= pocetTx)
            {
                int i = 0;
                // With rx 01 02 03 04, pocetRx 4 and tx 03 04, i runs from 0 to 2 and the method
                // returns 2.
                for (i = 0; i <= pocetRx - pocetTx; i++)
                {
                    if (CompareBuff(rx, i, tx, 0, pocetTx))//nalezena retezce tx v rx na indexu i
                        return (i);
                }
                if (i == pocetRx) { return (-1); }//nenalezen retezec tx v rx
            }
            return (-1);
        }
        public static bool CompareBuff(byte[] Buff, int Offset, byte[] Buff1, int Offset1, int Count)
        {
            // A Count of 0 compares nothing and returns true.
            for (int i = 0; i < Count; i++)
            {
                if (Buff[i + Offset] != Buff1[i + Offset1])
                    return (false);
            }
            return (true);
        }
        public static bool CompareString(string Str, int Offset, string Str1, int Offset1)
        {
            // The search is case-insensitive and uses the current culture. It looks for the part
            // of Str1 from Offset1 at each position of Str from Offset on, so ("xxABc", 0, "abc",
            // 0) matches at i = 2.
            for (int i = 0; i + Offset < Str.Length; i++)
            {
                if (String.Compare(Str, i + Offset, Str1, Offset1, Str1.Length, true) == 0)
                    return (true);
            }
            return (false);
        }
        public static bool CompareString(string Str, string Str1)
        {
            // The same search as the four-argument overload with both offsets 0; an empty Str
            // returns false.
            for (int i = 0; i < Str.Length; i++)
            {
                if (String.Compare(Str, i, Str1, 0, Str1.Length, true) == 0)
                    return (true);
            }
            return (false);
        }
        public static byte HexToByte(byte[] pByte, int index)
        {
            byte data;

            // Expects digits 0-9 or uppercase A-F at index and index + 1; "3F" gives 3 * 16 + 15 =
            // 63.
            if (pByte[index] < System.Convert.ToByte('A')) data = (byte)((pByte[index] - System.Convert.ToByte('0')) * 16);
            else data = (byte)((pByte[index] - System.Convert.ToByte('A') + 10) * 16);

            if (pByte[index + 1] < System.Convert.ToByte('A')) data += (byte)(pByte[index + 1] - System.Convert.ToByte('0'));
            else data += (byte)(pByte[index + 1] - System.Convert.ToByte('A') + 10);

            return (data);
        }

        public static byte[] HexToBytes(string text)
        {
                // Reads pairs of hex digits with no separators, and an odd trailing character is
                // ignored: "0AFF1" gives 0A FF.
                return Enumerable.Range(0, text.Length / 2)
                                 .Select(i => System.Convert.ToByte(text.Substring(i * 2, 2), 16))
                                 .ToArray();
        }
        
        public static long BuffToLong(byte[] data, int Offset, int pocet)
        {
            long l = 0;
            // Big-endian: each byte shifts the total left by 8 bits, so 01 02 with pocet 2 gives
            // 258; pocet 0 gives 0.
            for (int i = 0; i <= (pocet - 1); i++)
                l = (l << 8) + (long)data[i + Offset];
            return (l);
        }
        public static double BuffToDouble(byte[] data, int Offset)
        {
            int j = 7;
            byte[] arr = new byte[8];
            double d;
            // The 8 bytes are reversed before BitConverter, which uses the machine's byte order,
            // so on a little-endian machine a big-endian double is read: 3F F0 00 00 00 00 00 00
            // gives 1.0.
            for (int i = 0; i < arr.Length; i++, j--) arr[j] = data[Offset + i];
            d = BitConverter.ToDouble(arr, 0);
            return (d);

        }

        public static double BuffToDoubleAlronor(byte[] data, int Offset)
        {
            byte[] arr = new byte[8];
            double d;
            // The bytes are copied without reversal, so they are taken in the machine's byte
            // order.
            for (int i = 0; i < arr.Length; i++) arr[i] = data[Offset + i];
            d = BitConverter.ToDouble(arr, 0);
            return (d);

        }

        public static float BuffToFloat1(byte[] data, int Offset)
        {
            int j = 3;
            byte[] arr = new byte[4];
            float f;
            // Reverses 4 bytes, so on a little-endian machine the big-endian bytes 3F 80 00 00
            // give 1.0f.
            for (int i = 0; i < arr.Length; i++, j--) arr[j] = data[Offset + i];
            f = BitConverter.ToSingle(arr, 0);
            return (f);
        }

        public static void LongToBuff(long cislo, byte[] buff, int Offset, int pocetByte)
        {
            // Writes the low pocetByte bytes big-endian, j walking back from the last slot while i
            // counts the shifts; 0x0102 with pocetByte 2 writes 01 02.
            for (int i = 0, j = pocetByte - 1; j >= 0; j--, i++) buff[j + Offset] = (byte)(cislo >> 8 * i);
        }

        public static void DoubleToBuff(double cislo, byte[] buff, int Offset)
        {
            int j = 7;
            byte[] arraysys_data = new byte[8];
            Buffer.BlockCopy(BitConverter.GetBytes(cislo), 0, arraysys_data, 0, 8);
            // Writes the machine-order bytes reversed, the inverse of BuffToDouble.
            for (int i = 0; i < arraysys_data.Length; i++, j--) buff[Offset + i] = arraysys_data[j];
        }

        public static void FloatToBuff(float cislo, byte[] buff, int Offset)
        {
            int j = 3;
            byte[] arraysys_data = new byte[4];
            Buffer.BlockCopy(BitConverter.GetBytes(cislo), 0, arraysys_data, 0, 4);
            // Writes the machine-order bytes reversed, the inverse of BuffToFloat1; on a
            // little-endian machine 1.0f becomes 3F 80 00 00.
            for (int i = 0; i < arraysys_data.Length; i++, j--) buff[Offset + i] = arraysys_data[j];
        }

        public static void SetKlavesnice(string strCulture)
        {
            // Picks the first installed input language whose culture English name contains
            // strCulture, using a case-sensitive match; if none matches, the current language
            // stays.
            foreach(InputLanguage IL in InputLanguage.InstalledInputLanguages)
                if (IL.Culture.EnglishName.IndexOf(strCulture)>=0) 
                {
                    InputLanguage.CurrentInputLanguage = IL;
                    break;
                }
        }
        public static void SetCulture(string strCulture = null, string separator = null)
        {
            // Starts from a clone because the current culture can be read-only, and assigning the
            // decimal separator needs a writable instance.
            CultureInfo culture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
            if(!string.IsNullOrEmpty(strCulture)) culture = new CultureInfo(strCulture);
            // For example, a separator of "." makes this thread's culture format and parse numbers
            // with a dot.
            if(!string.IsNullOrEmpty(separator)) culture.NumberFormat.NumberDecimalSeparator = separator;
            // Both the formatting culture and the UI culture change, but only for the calling
            // thread.
            Thread.CurrentThread.CurrentCulture = culture;    
            Thread.CurrentThread.CurrentUICulture = culture;    
        }
        public static Icon GetIcon(Image image)
        {
            // The image must be a Bitmap, or the cast throws InvalidCastException.
            return Icon.FromHandle(((Bitmap) image).GetHicon());
        }
        public static Image GetImage(Icon icon)
        {
            return icon.ToBitmap();
        }
        public static byte[] GetByteFile(string path)
        {
            BinaryReader b = null;
            FileStream f = new FileStream(path,FileMode.Open,FileAccess.Read);
            b = new BinaryReader(f);
            // Reads the whole file in one call, and the cast to int limits this to lengths that
            // fit in int.
            byte[] ret = b.ReadBytes((int)f.Length);
            // Closing the BinaryReader also closes the FileStream under it.
            b.Close();
            b = null;
            return ret;
        }
        // read byte soubor a prevede na string
        public static  string GetStringFile(string path)
        {
            byte[] b = MyArray.GetByteFile(path);
            // Decodes the file as ASCII, so bytes above 0x7F become '?'.
            return System.Text.Encoding.ASCII.GetString(b, 0, b.Length);
 
        }
        public static byte[] GetByteImage(string pathImage,System.Drawing.Imaging.ImageFormat formatImage)
        {
            Image img = Image.FromFile(pathImage);
            MemoryStream mStream = new MemoryStream();
            // The image is re-encoded in formatImage, so the bytes can differ from the file's own.
            img.Save(mStream, formatImage);
            return (mStream.ToArray());
        }

        public static double Zaokrouhli(double cislo, uint naJakeCislo)
        {
            // The cast truncates toward zero before the rounding step.
            int c = (int)cislo;
            // The int % uint operation runs in long, and a divisor of 0 throws
            // DivideByZeroException.
            if ((c % naJakeCislo) != 0)
            {
                int delitel = (int)(c / naJakeCislo);
                // Rounds toward zero to a multiple: 47.9 with 10 gives 40, and -47 gives -40.
                c = (int)(delitel * naJakeCislo);
            }
            return (c);
        }
        // pokus o univerzalne prevedeni cisla kterecislo ma anglitinu fallback
        public static double ToDoubleEng(object number)
        {
            double value;
            try
            {
                // The current culture is tried first, and en-US is tried only if that conversion
                // throws; a failure there propagates to the caller.
                value = System.Convert.ToDouble(number);
            }
            catch
            {
                value = System.Convert.ToDouble(number, CultureInfo.GetCultureInfo("en-US").NumberFormat);

            }
            return (value);
        }
        /// <summary>
        /// vrati pozadovanou radku z retezce(vetsiho textu)
        /// </summary>
        /// <param name="line">retezec s textem</param>
        /// <param name="id_line">index radku pro navrarci (0=prvni radek)</param>
        /// <returns></returns>
        public static String StringLine(String line, Int32 id_line)
        {
            // Trims the text and splits on CRLF or LF, dropping empty lines, so blank lines do not
            // count toward the index.
            String[] strTmp = line.Trim().Split(new String[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            
            // A negative index counts from the end, so -1 is the last line.
            if (id_line < 0) id_line = strTmp.Length + id_line;

            // Any index still out of range returns an empty string.
            if (id_line >= 0 && id_line < strTmp.Length)
                return strTmp[id_line];
            else 
                return String.Empty;
        }
    }
#endregion
}
