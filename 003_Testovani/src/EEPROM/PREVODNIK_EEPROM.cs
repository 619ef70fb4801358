/*
 * Holds the 320-byte configuration record of a capacitive converter and converts it to and from a
 * byte buffer. Deserialize walks the buffer at fixed offsets. It reads integers with BitConverter,
 * real values as 32-bit IEEE floats through the hand-written JakoIEEEFloat, and the calibration
 * time as a four-word OLE Automation date, then checks a 16-bit word sum. Serialize writes the
 * same layout back with the inverse encoders and appends a freshly computed sum. IsEqual compares
 * decoded fields rather than bytes.
 */
using System;
using System.Linq;
using System.Text;

namespace EEPROM
{
    /// <summary>
    /// Kapacitni prevodnik
    /// </summary>
    public class PREVODNIK_EEPROM
    {
        /// <summary>
        /// Set only by Deserialize: true when the stored CheckSum matched the word sum of the
        /// record's first 318 bytes; Serialize and IsEqual leave it untouched.
        /// </summary>
        public bool checkSumOK;
        /// <summary>
        /// Datum and cas kompenzace snimace
        /// </summary>
        public DateTime DatCasKalibrace;
        /// <summary>
        /// hw verze snimace
        /// </summary>
        public ushort ver_hw;
        /// <summary>
        /// sw verze snimace
        /// </summary>
        public ushort ver_map;
        /// <summary>
        /// vyrobni cislo
        /// </summary>
        public uint vyr_c;
        /// <summary>
        /// typ snimace
        /// </summary>
        public ushort typ_snimace;
        /// <summary>
        /// rezervace Free
        /// </summary>
        public Byte[] free;
        /// <summary>
        /// tlak pracovni od
        /// </summary>
        public double tlak_prac_od;
        /// <summary>
        /// tlak pracovni do
        /// </summary>
        public double tlak_prac_do;
        /// <summary>
        /// teplota pracovni od
        /// </summary>
        public double tepl_prac_od;
        /// <summary>
        /// teplota pracovni do
        /// </summary>
        public double tepl_prac_do;
        /// <summary>
        /// rezervace Free
        /// </summary>
        public Byte[] free1;
        /// <summary>
        /// tlak mereny od
        /// </summary>
        public double tlak_mer_od;
        /// <summary>
        /// tlak mereny do
        /// </summary>
        public double tlak_mer_do;
        /// <summary>
        /// teplota merena od
        /// </summary>
        public double tepl_mer_od;
        /// <summary>
        /// teplota merena do
        /// </summary>
        public double tepl_mer_do;
        /// <summary>
        /// rezervace Free
        /// </summary>
        public double free2;
        /// <summary>
        /// rezervace Free
        /// </summary>
        public double free3;
        /// <summary>
        /// rezervace Free
        /// </summary>
        public double free4;
        /// <summary>
        /// rezervace Free
        /// </summary>
        public double free5;
        /// <summary>
        /// rezervace Free
        /// </summary>
        public double free6;
        /// <summary>
        /// rezervace Free
        /// </summary>
        public double free7;
        /// <summary>
        /// Datum cas kalibrace
        /// </summary>
        public UInt16[] datcas_kalibr;
        /// <summary>
        /// kategorie presnosti
        /// </summary>
        public char[] kat_presnosti;
        /// <summary>
        /// rezervace Free
        /// </summary>
        public Byte[] free8;
        /// <summary>
        /// koeficienty tlaku
        /// </summary>
        public double[] tlak_kal_koef;
        /// <summary>
        /// koeficienty teploty
        /// </summary>
        public double[] tepl_kal_koef;
        /// <summary>
        /// rezervace Free
        /// </summary>
        public Byte[] free9;
        /// <summary>
        /// dostavovaci tlak pro nulu
        /// </summary>
        public double tlak_dostav_0;
        /// <summary>
        /// dostav tlak pro zesileni
        /// </summary>
        public double tlak_dostav_zes;
        /// <summary>
        /// dostav teplota pro nulu
        /// </summary>
        public double tepl_dostav_0;
        /// <summary>
        /// dostav teploska pro zesileni
        /// </summary>
        public double tepl_dostav_zes;
        /// <summary>
        /// rezervace Free
        /// </summary>
        public Byte[] free10;
        /// <summary>
        /// checksum celej struktury
        /// </summary>
        public UInt16 CheckSum;
        /// <summary>
        /// velikost struktury
        /// </summary>
        public UInt16 StructSize;

        /// <summary>
        /// The array lengths set here fix the byte layout. In order: 10 header bytes, 2 free, four
        /// floats, 4 free, ten floats, 8 date bytes, 4 accuracy chars, 12 free, then 25 and 15
        /// coefficient floats. After these come 40 free, four floats, 6 free and the 2-byte sum,
        /// 320 bytes in all.
        /// </summary>
        public PREVODNIK_EEPROM()
        {
            checkSumOK = false;
            free = new Byte[2];
            free1 = new Byte[4];
            datcas_kalibr = new UInt16[4];
            kat_presnosti = new Char[4];
            free8 = new Byte[12];
            tlak_kal_koef = new Double[25];
            tepl_kal_koef = new Double[15];
            free9 = new Byte[40];
            free10 = new Byte[6];
            // StructSize must equal that total, because CRCCheckSum and both checksum slices take
            // their ranges from it.
            StructSize = 320;
        }

        /// <summary>
        /// Stops at the first difference; reserve fields, checkSumOK and DatCasKalibrace are not
        /// compared, although the raw date words in datcas_kalibr are. Double.Equals treats two NaN
        /// values as equal, unlike ==.
        /// </summary>
        public bool IsEqual(PREVODNIK_EEPROM eqClass)
        {
            // StructSize and CheckSum are checked first, so records with different stored sums are
            // unequal even if every decoded field matches.
            if (!(eqClass.StructSize == this.StructSize))
                return false;
            else if (!(eqClass.CheckSum == this.CheckSum))
                return false;
            else if (!(eqClass.ver_hw == this.ver_hw))
                return false;
            else if (!(eqClass.ver_map == this.ver_map))
                return false;
            else if (!(eqClass.vyr_c == this.vyr_c))
                return false;
            else if (!(eqClass.typ_snimace == this.typ_snimace))
                return false;
            else if (!(eqClass.tlak_prac_od.Equals(this.tlak_prac_od)))
                return false;
            else if (!(eqClass.tlak_prac_do.Equals(this.tlak_prac_do)))
                return false;
            else if (!(eqClass.tepl_prac_od.Equals(this.tepl_prac_od)))
                return false;
            else if (!(eqClass.tepl_prac_do.Equals(this.tepl_prac_do)))
                return false;
            else if (!(eqClass.tlak_mer_od.Equals(this.tlak_mer_od)))
                return false;
            else if (!(eqClass.tlak_mer_do.Equals(this.tlak_mer_do)))
                return false;
            else if (!(eqClass.tepl_mer_od.Equals(this.tepl_mer_od)))
                return false;
            else if (!(eqClass.tepl_mer_do.Equals(this.tepl_mer_do)))
                return false;
            else if (!(eqClass.datcas_kalibr.SequenceEqual(this.datcas_kalibr)))
                return false;
            else if (!(eqClass.kat_presnosti.SequenceEqual(this.kat_presnosti)))
                return false;
            else
            {
                // Loop bounds come from eqClass, so this object needs coefficient arrays at least
                // as long; the constructor gives every instance 25 and 15.
                for(int i = 0; i < eqClass.tlak_kal_koef.Length; i++)
                {
                    if (!(eqClass.tlak_kal_koef[i].Equals(this.tlak_kal_koef[i])))
                        return false;
                }

                for (int i = 0; i < eqClass.tepl_kal_koef.Length; i++)
                {
                    if (!(eqClass.tepl_kal_koef[i].Equals(this.tepl_kal_koef[i])))
                        return false;
                }

                if (!(eqClass.tlak_dostav_0.Equals(this.tlak_dostav_0)))
                    return false;
                else if (!(eqClass.tlak_dostav_zes.Equals(this.tlak_dostav_zes)))
                    return false;
                else if (!(eqClass.tepl_dostav_0.Equals(this.tepl_dostav_0)))
                    return false;
                else if (!(eqClass.tepl_dostav_zes.Equals(this.tepl_dostav_zes)))
                    return false;

            }

            return true;
        }

        /// <summary>
        /// Sums the buffer as 16-bit words read in host byte order from index 0, stepping by 2
        /// while i &lt; StructSize - 2. That is 159 words covering bytes 0..317, with ushort
        /// addition wrapping modulo 65536. The buffer must start at the record's first byte, which
        /// is why both callers cut the record out with Skip/Take.
        /// </summary>
        private UInt16 CRCCheckSum(byte[] Buff)
        {
            UInt16 val = 0;

            for (int i = 0; i < (StructSize - 2); i += 2)
                val += (BitConverter.ToUInt16(Buff, i));

            return val;
        }

        /// <summary>
        /// Returns a new array and leaves Data untouched. SwapWords reverses word order, e.g.
        /// {0x1111, 0x2222} becomes {0x2222, 0x1111}. SwapBytes then exchanges the bytes of each
        /// word, e.g. 0x1234 becomes 0x12 + 0x34 * 256 = 0x3412.
        /// </summary>
        private UInt16[] Swap(UInt16[] Data, bool SwapBytes, bool SwapWords)
        {
            UInt16[] NewDat = new UInt16[Data.Length];

            for (int i = 0; i < Data.Length; i++)
            {
                if (SwapWords)
                    NewDat[NewDat.Length - i - 1] = Data[i];
                else
                    NewDat[i] = Data[i];
            }

            if (SwapBytes)
            {
                for (int i = 0; i < Data.Length; i++)
                {
                    if (SwapBytes)
                        NewDat[i] = (ushort)((NewDat[i] / 256) + (((NewDat[i]) % 256) * 256));
                }
            }
            return NewDat;
        }
        private Double JakoIEEEDouble(UInt16[] data, bool SwapBytes, bool SwapWords)
        {
            // Swap always allocates a copy, so masking data[0] below never alters the caller's
            // array, such as datcas_kalibr.
            data = Swap(data, SwapBytes, SwapWords);
            if (data[0] == 0 && data[1] == 0 && data[2] == 0 && data[3] == 0)
                return 0;
            else
            {
                int sign;
                if ((data[0] & 0x8000) != 0)
                    sign = -1;
                else
                    sign = 1;

                // Word 0 carries the sign in bit 15, the 11-bit exponent in bits 14..4 and the top
                // four fraction bits in bits 3..0.
                int exponent = (((int)(data[0])) >> 4) & 0x07FF;

                // Keeps the four fraction bits and sets the implicit leading 1 at bit 4, so
                // data[0] / 16.0 lies in [1, 2).
                data[0] = (UInt16)((data[0] & 0x000F) | 0x0010);

                // An all-ones exponent means infinity, signed as read, when the fraction bits
                // tested are zero, and NaN otherwise.
                if (exponent == 0x7FF)
                {
                    if (((data[0] & 0x000F) == 0) && (data[1] == 0) && (data[2] == 0))
                    {
                        if (sign < 0)
                            return (Double.NegativeInfinity);
                        else
                            return (Double.PositiveInfinity);
                    }
                    else
                    {
                        return (Double.NaN);
                    }
                }

                // Word 0 gives 1 plus four fraction bits, word 1 the next 16 bits scaled by 2^-20,
                // word 2 the next 16 scaled by 2^-36. Example: 1.0 is {0x3FF0, 0, 0, 0}, so
                // exponent = 0x3FF = 1023, data[0] becomes 0x10, value = 16/16 = 1, and the result
                // is 1 * 2^0 = 1.
                Double value = (data[0] / 16.0) + (data[1] / 1048576.0) + (data[2] / 68719476736.0);

                return (sign * value * Math.Pow(2, exponent - 1023));
            }
        }

        /// <summary>
        /// Decodes words already in high-word-first order, without swapping.
        /// </summary>
        private Double JakoIEEEDouble(UInt16[] data)
        {
            return (JakoIEEEDouble(data, false, false));
        }

        /// <summary>
        /// FromOADate throws ArgumentException when the decoded number falls outside the OLE
        /// Automation date range, so corrupt date words abort Deserialize.
        /// </summary>
        private DateTime JakoCasDoubleOA(UInt16[] data, bool SwapBytes, bool SwapWords)
        {
            data = Swap(data, SwapBytes, SwapWords);

            DateTime DatumKalibrace;
            double value = JakoIEEEDouble(data);
            DatumKalibrace = DateTime.FromOADate(value);

            return DatumKalibrace;
        }

        private Double JakoIEEEFloat(UInt16[] data, bool SwapBytes, bool SwapWords)
        {
            data = Swap(data, SwapBytes, SwapWords);
            if (data[0] == 0 && data[1] == 0)
                return 0;
            else
            {
                int sign;
                if ((data[0] & 0x8000) != 0)
                    sign = -1;
                else
                    sign = 1;

                // Word 0 holds the sign in bit 15, the 8-bit exponent in bits 14..7 and the top 7
                // fraction bits in bits 6..0.
                int exponent = (((int)(data[0])) >> 7) & 0xFF;

                // Keeping the low 8 bits and forcing bit 7 replaces the exponent's lowest bit with
                // the implicit leading 1, so data[0] / 128.0 lies in [1, 2).
                data[0] = (UInt16)((data[0] & 0x00FF) | 0x0080);

                // An all-ones exponent yields infinity when the 7 + 16 fraction bits are zero,
                // otherwise NaN.
                if (exponent == 0xFF)
                {
                    if (((data[0] & 0x007F) == 0) && (data[1] == 0))
                    {
                        if (sign < 0)
                            return (Double.NegativeInfinity);
                        else
                            return (Double.PositiveInfinity);
                    }
                    else
                    {
                        return (Double.NaN);
                    }
                }

                // Word 1 adds the low 16 fraction bits scaled by 2^-23. Example: 1.0f arrives as
                // {0x3F80, 0x0000}, so exponent = (0x3F80 >> 7) & 0xFF = 127, data[0] becomes
                // 0x80, value = 128/128 = 1, and the result is 1 * 2^0 = 1.
                Double value = (data[0] / 128.0) + (data[1] / 8388608.0);

                return (sign * value * Math.Pow(2, exponent - 127));
            }
        }

        /// <summary>
        /// Encodes X as an IEEE single in two words, high word first before the optional swaps. The
        /// exponent is floor(log2 X); X is then scaled into [1, 2) and cut into 8 + 16 bits by
        /// truncation, not rounding.
        /// </summary>
        private UInt16[] JakoIEEEFloat(double X, bool SwapBytes, bool SwapWords)
        {
            UInt16[] IEEEdata = new UInt16[2];

            // Zero returns two zero words immediately; skipping Swap changes nothing, since every
            // word is zero.
            if (X == 0)
            {
                IEEEdata[0] = IEEEdata[1] = 0x00;
                return IEEEdata;
            }

            int sign, exponent;
            if (X < 0)
            {
                sign = 1;
                X = -X;
            }
            else
            {
                sign = 0;
            }

            exponent = (int)Math.Floor(Math.Log(X) / Math.Log(2));
            // Exponents below -126 or above 127 return fixed two-word patterns at once, also
            // without the swap step.
            if (exponent < -126)
            {
                IEEEdata[0] = 0xff80;
                IEEEdata[1] = 0x00;
                return IEEEdata;
            }
            else if (exponent > 127)
            {
                IEEEdata[0] = 0xff00;
                IEEEdata[1] = 0x00;
                return IEEEdata;
            }

            X = X / Math.Pow(2, exponent);

            // X is now in [1, 2), so X * 128 gives 128..255: the implicit 1 in bit 7 plus the top
            // 7 fraction bits.
            IEEEdata[0] = (UInt16)(X * 128.0);
            // The remainder is below 1/128; scaling it by 2^23 puts the low 16 fraction bits into
            // word 1.
            X = X - (IEEEdata[0] & 0xff) / 128.0;
            IEEEdata[1] = (UInt16)(X * 8388608);
            // Bit 7 is dropped and the biased exponent and sign go above the fraction. Example:
            // for 1.5, exponent = 0 and X * 128 = 192 = 0xC0 with remainder 0, so word 0 = 0x40 |
            // 127 << 7 = 0x3FC0 and word 1 = 0, i.e. 0x3FC00000.
            IEEEdata[0] = (UInt16)((IEEEdata[0] & 0x7F) | ((exponent + 127) << 7) | (sign << 15));

            // Serialize passes SwapWords, so the low word comes first; on a little-endian host,
            // 1.5 is then stored as bytes 00 00 C0 3F.
            IEEEdata = Swap(IEEEdata, SwapBytes, SwapWords);

            return (IEEEdata);
        }

        /// <summary>
        /// The same scheme for an IEEE double: exponent limited to -1022..1023, X scaled into [1,
        /// 2) and split by truncation into 4 + 16 + 16 + 16 fraction bits.
        /// </summary>
        private UInt16[] JakoIEEEDouble(double X, bool SwapBytes, bool SwapWords)
        {
            UInt16[] IEEEdata = new UInt16[4];

            if (X == 0)
            {
                IEEEdata[0] = IEEEdata[1] = IEEEdata[2] = IEEEdata[3] = 0x00;
                return IEEEdata;
            }

            int sign, exponent;
            if (X < 0)
            {
                sign = 1;
                X = -X;
            }
            else
            {
                sign = 0;
            }

            exponent = (int)Math.Floor(Math.Log(X) / Math.Log(2));
            if (exponent < -1022)
            {
                IEEEdata[0] = 0xfff0;
                IEEEdata[1] = IEEEdata[2] = IEEEdata[3] = 0x00;
                return IEEEdata;
            }
            else if (exponent > 1023)
            {
                IEEEdata[0] = 0x7ff0;
                IEEEdata[1] = IEEEdata[2] = IEEEdata[3] = 0x00;
                return IEEEdata;
            }

            X = X / Math.Pow(2, exponent);

            // X * 16 is 16..31, the implicit 1 at bit 4 plus the top 4 fraction bits; each
            // following step subtracts what was taken and scales the remainder for the next word.
            IEEEdata[0] = (UInt16)(X * 16);
            X = X - (IEEEdata[0] / 16.0);
            IEEEdata[1] = (UInt16)(X * 1048576.0);
            X = X - (IEEEdata[1] / 1048576.0);
            IEEEdata[2] = (UInt16)(X * 68719476736.0);
            X = X - (IEEEdata[2] / 68719476736.0);
            IEEEdata[3] = (UInt16)(X * Math.Pow(2, 52));
            // Example: 1.0 gives exponent 0 and words {16, 0, 0, 0}; word 0 becomes 0 | 1023 << 4
            // = 0x3FF0, the high word of 0x3FF0000000000000.
            IEEEdata[0] = (UInt16)((IEEEdata[0] & 0x0F) | ((exponent + 1023) << 4) | (sign << 15));

            IEEEdata = Swap(IEEEdata, SwapBytes, SwapWords);

            return (IEEEdata);
        }

        private UInt16[] JakoIEEEDouble(double X)
        {
            return (JakoIEEEDouble(X, false, false));
        }

        /// <summary>
        /// The inverse of the DateTime decoder: ToOADate gives a double, encoded high word first
        /// and then optionally swapped.
        /// </summary>
        private UInt16[] JakoCasDoubleOA(DateTime X, bool SwapBytes, bool SwapWords)
        {
            UInt16[] data;
            double value = X.ToOADate();
            data = JakoIEEEDouble(value);
            data = Swap(data, SwapBytes, SwapWords);

            return data;
        }

        /// <summary>
        /// Reads one 320-byte record starting at Offset; Buff needs at least Offset + 320 bytes or
        /// BitConverter and indexing throw. Offset is a local copy, so the caller's offset does not
        /// move.
        /// </summary>
        public void Deserialize(byte[] Buff, int Offset)
        {
            ver_hw = BitConverter.ToUInt16(Buff, Offset);
            Offset += 2;
            ver_map = BitConverter.ToUInt16(Buff, Offset); ;
            Offset += 2;
            vyr_c = BitConverter.ToUInt32(Buff, Offset);
            Offset += 4;
            typ_snimace = BitConverter.ToUInt16(Buff, Offset);
            Offset += 2;
            // Reserve bytes are kept raw so Serialize can write them back unchanged.
            for (int i = 0; i < free.Length; i++)
            {
                free[i] = Buff[Offset++];
            }

            // Each float takes four bytes, low word first. The words are read in buffer order and
            // SwapWords moves the later one to the front as the high word. For example, bytes 00
            // 00 80 3F read as {0x0000, 0x3F80} and decode to 1.0.
            tlak_prac_od = JakoIEEEFloat(new ushort[] {BitConverter.ToUInt16(Buff, Offset),
                BitConverter.ToUInt16(Buff, Offset + 2)}, false, true);
            Offset += 4;

            tlak_prac_do = JakoIEEEFloat(new ushort[] {BitConverter.ToUInt16(Buff, Offset),
                BitConverter.ToUInt16(Buff, Offset + 2)}, false, true);
            Offset += 4;

            tepl_prac_od = JakoIEEEFloat(new ushort[] {BitConverter.ToUInt16(Buff, Offset),
                BitConverter.ToUInt16(Buff, Offset + 2)}, false, true);
            Offset += 4;

            tepl_prac_do = JakoIEEEFloat(new ushort[] {BitConverter.ToUInt16(Buff, Offset),
                BitConverter.ToUInt16(Buff, Offset + 2)}, false, true);
            Offset += 4;

            for (int i = 0; i < free1.Length; i++)
            {
                free1[i] = Buff[Offset++];
            }
            tlak_mer_od = JakoIEEEFloat(new ushort[] {BitConverter.ToUInt16(Buff, Offset),
                BitConverter.ToUInt16(Buff, Offset + 2)}, false, true);
            Offset += 4;

            tlak_mer_do = JakoIEEEFloat(new ushort[] {BitConverter.ToUInt16(Buff, Offset),
                BitConverter.ToUInt16(Buff, Offset + 2)}, false, true);
            Offset += 4;

            tepl_mer_od = JakoIEEEFloat(new ushort[] {BitConverter.ToUInt16(Buff, Offset),
                BitConverter.ToUInt16(Buff, Offset + 2)}, false, true);
            Offset += 4;

            tepl_mer_do = JakoIEEEFloat(new ushort[] {BitConverter.ToUInt16(Buff, Offset),
                BitConverter.ToUInt16(Buff, Offset + 2)}, false, true);
            Offset += 4;

            // The six reserve floats are decoded like real fields, so Serialize re-encodes them
            // rather than copying their bytes.
            free2 = JakoIEEEFloat(new ushort[] {BitConverter.ToUInt16(Buff, Offset),
                BitConverter.ToUInt16(Buff, Offset + 2)}, false, true);
            Offset += 4;

            free3 = JakoIEEEFloat(new ushort[] {BitConverter.ToUInt16(Buff, Offset),
                BitConverter.ToUInt16(Buff, Offset + 2)}, false, true);
            Offset += 4;

            free4 = JakoIEEEFloat(new ushort[] {BitConverter.ToUInt16(Buff, Offset),
                BitConverter.ToUInt16(Buff, Offset + 2)}, false, true);
            Offset += 4;

            free5 = JakoIEEEFloat(new ushort[] {BitConverter.ToUInt16(Buff, Offset),
                BitConverter.ToUInt16(Buff, Offset + 2)}, false, true);
            Offset += 4;

            free6 = JakoIEEEFloat(new ushort[] {BitConverter.ToUInt16(Buff, Offset),
                BitConverter.ToUInt16(Buff, Offset + 2)}, false, true);
            Offset += 4;

            free7 = JakoIEEEFloat(new ushort[] {BitConverter.ToUInt16(Buff, Offset),
                BitConverter.ToUInt16(Buff, Offset + 2)}, false, true);
            Offset += 4;

            // The calibration time is four words kept raw in datcas_kalibr, high word first with
            // no swapping.
            for (int i = 0; i < datcas_kalibr.Length; i++)
            {
                datcas_kalibr[i] = BitConverter.ToUInt16(Buff, Offset);
                Offset += 2;
            }

            // datcas_kalibr is not changed by this decode because Swap hands the decoder a copy;
            // all-zero words decode as OA date 0.
            DatCasKalibrace = JakoCasDoubleOA(datcas_kalibr, false, false);
            // Each accuracy byte becomes one char directly.
            for (int i = 0; i < kat_presnosti.Length; i++)
            {
                kat_presnosti[i] = (char)Buff[Offset++];
            }
            for (int i = 0; i < free8.Length; i++)
            {
                free8[i] = Buff[Offset++];
            }
            // The 25 pressure and 15 temperature coefficients follow back to back in the same
            // four-byte float format.
            for (int i = 0; i < tlak_kal_koef.Length; i++)
            {
                tlak_kal_koef[i] = JakoIEEEFloat(new ushort[] {BitConverter.ToUInt16(Buff, Offset),
                    BitConverter.ToUInt16(Buff, Offset + 2)}, false, true);
                Offset += 4;
            }
            for (int i = 0; i < tepl_kal_koef.Length; i++)
            {
                tepl_kal_koef[i] = JakoIEEEFloat(new ushort[] {BitConverter.ToUInt16(Buff, Offset),
                    BitConverter.ToUInt16(Buff, Offset + 2)}, false, true);
                Offset += 4;
            }
            for (int i = 0; i < free9.Length; i++)
            {
                free9[i] = Buff[Offset++];
            }
            tlak_dostav_0 = JakoIEEEFloat(new ushort[] {BitConverter.ToUInt16(Buff, Offset),
                BitConverter.ToUInt16(Buff, Offset + 2)}, false, true);
            Offset += 4;

            tlak_dostav_zes = JakoIEEEFloat(new ushort[] {BitConverter.ToUInt16(Buff, Offset),
                BitConverter.ToUInt16(Buff, Offset + 2)}, false, true);
            Offset += 4;

            tepl_dostav_0 = JakoIEEEFloat(new ushort[] {BitConverter.ToUInt16(Buff, Offset),
                BitConverter.ToUInt16(Buff, Offset + 2)}, false, true);
            Offset += 4;

            tepl_dostav_zes = JakoIEEEFloat(new ushort[] {BitConverter.ToUInt16(Buff, Offset),
                BitConverter.ToUInt16(Buff, Offset + 2)}, false, true);
            Offset += 4;
            for (int i = 0; i < free10.Length; i++)
            {
                free10[i] = Buff[Offset++];
            }

            // The stored sum is the last field, so Offset then sits 320 bytes past the record
            // start, which the slice below relies on. CRCCheckSum stops at byte 318, so the stored
            // sum is excluded.
            CheckSum = BitConverter.ToUInt16(Buff, Offset);
            Offset += 2;

            // The sum covers index 0 onward (see CRCCheckSum), so it is taken over a copy of this
            // block alone.
            checkSumOK = CheckSum.Equals(CRCCheckSum(Buff.Skip(Offset - StructSize).Take(StructSize).ToArray()));
        }

        /// <summary>
        /// Konvertuje datove promenne na pole byte - pripaven pro zapis do EEPROM
        /// </summary>
        public void Serialize(byte[] Buff, int Offset)
        {
            // Writes the record into Buff at Offset with the layout Deserialize reads; Buff needs
            // Offset + 320 bytes. CheckSum and checkSumOK are not updated.
            Buffer.BlockCopy(BitConverter.GetBytes(ver_hw), 0, Buff, Offset, 2);
            Offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(ver_map), 0, Buff, Offset, 2);
            Offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(vyr_c), 0, Buff, Offset, 4);
            Offset += 4;
            Buffer.BlockCopy(BitConverter.GetBytes(typ_snimace), 0, Buff, Offset, 2);
            Offset += 2;
            for (int i = 0; i < free.Length; i++)
                Buff[Offset++] = free[i];

            // Each float is encoded twice with the same arguments, once per word; after SwapWords,
            // element 0 is the low half, written first.
            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tlak_prac_od, false, true)[0]), 0, Buff, Offset, 2);
            Offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tlak_prac_od, false, true)[1]), 0, Buff, Offset, 2);
            Offset += 2;

            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tlak_prac_do, false, true)[0]), 0, Buff, Offset, 2);
            Offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tlak_prac_do, false, true)[1]), 0, Buff, Offset, 2);
            Offset += 2;

            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tepl_prac_od, false, true)[0]), 0, Buff, Offset, 2);
            Offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tepl_prac_od, false, true)[1]), 0, Buff, Offset, 2);
            Offset += 2;

            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tepl_prac_do, false, true)[0]), 0, Buff, Offset, 2);
            Offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tepl_prac_do, false, true)[1]), 0, Buff, Offset, 2);
            Offset += 2;

            for (int i = 0; i < free1.Length; i++)
                Buff[Offset++] = free1[i];

            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tlak_mer_od, false, true)[0]), 0, Buff, Offset, 2);
            Offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tlak_mer_od, false, true)[1]), 0, Buff, Offset, 2);
            Offset += 2;

            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tlak_mer_do, false, true)[0]), 0, Buff, Offset, 2);
            Offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tlak_mer_do, false, true)[1]), 0, Buff, Offset, 2);
            Offset += 2;

            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tepl_mer_od, false, true)[0]), 0, Buff, Offset, 2);
            Offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tepl_mer_od, false, true)[1]), 0, Buff, Offset, 2);
            Offset += 2;

            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tepl_mer_do, false, true)[0]), 0, Buff, Offset, 2);
            Offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tepl_mer_do, false, true)[1]), 0, Buff, Offset, 2);
            Offset += 2;

            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(free2, false, true)[0]), 0, Buff, Offset, 2);
            Offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(free2, false, true)[1]), 0, Buff, Offset, 2);
            Offset += 2;

            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(free3, false, true)[0]), 0, Buff, Offset, 2);
            Offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(free3, false, true)[1]), 0, Buff, Offset, 2);
            Offset += 2;

            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(free4, false, true)[0]), 0, Buff, Offset, 2);
            Offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(free4, false, true)[1]), 0, Buff, Offset, 2);
            Offset += 2;

            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(free5, false, true)[0]), 0, Buff, Offset, 2);
            Offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(free5, false, true)[1]), 0, Buff, Offset, 2);
            Offset += 2;

            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(free6, false, true)[0]), 0, Buff, Offset, 2);
            Offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(free6, false, true)[1]), 0, Buff, Offset, 2);
            Offset += 2;

            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(free7, false, true)[0]), 0, Buff, Offset, 2);
            Offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(free7, false, true)[1]), 0, Buff, Offset, 2);
            Offset += 2;

            // The date words are rebuilt from DatCasKalibrace, not copied from datcas_kalibr, so
            // editing only the raw array does not reach the output, and that array is not
            // refreshed here.
            UInt16[] DatumCas = JakoCasDoubleOA(DatCasKalibrace, false, false);
            for (int i = 0; i < datcas_kalibr.Length; i++)
            {
                Buffer.BlockCopy(BitConverter.GetBytes(DatumCas[i]), 0, Buff, Offset, 2);
                Offset += 2;
            }

            // Each char is narrowed to its low byte, so characters above 255 lose their high byte.
            for (int i = 0; i < kat_presnosti.Length; i++)
                Buff[Offset++] = (byte)kat_presnosti[i];

            for (int i = 0; i < free8.Length; i++)
                Buff[Offset++] = free8[i];

            // Coefficients are encoded once per value and written low half first, matching
            // Deserialize.
            for (int i = 0; i < tlak_kal_koef.Length; i++)
            {
                UInt16[] buffer = JakoIEEEFloat(tlak_kal_koef[i], false, true);
                Buffer.BlockCopy(BitConverter.GetBytes(buffer[0]), 0, Buff, Offset, 2);
                Offset += 2;
                Buffer.BlockCopy(BitConverter.GetBytes(buffer[1]), 0, Buff, Offset, 2);
                Offset += 2;
            }

            for (int i = 0; i < tepl_kal_koef.Length; i++)
            {
                UInt16[] buffer = JakoIEEEFloat(tepl_kal_koef[i], false, true);
                Buffer.BlockCopy(BitConverter.GetBytes(buffer[0]), 0, Buff, Offset, 2);
                Offset += 2;
                Buffer.BlockCopy(BitConverter.GetBytes(buffer[1]), 0, Buff, Offset, 2);
                Offset += 2;
            }

            for (int i = 0; i < free9.Length; i++)
                Buff[Offset++] = free9[i];

            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tlak_dostav_0, false, true)[0]), 0, Buff, Offset, 2);
            Offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tlak_dostav_0, false, true)[1]), 0, Buff, Offset, 2);
            Offset += 2;

            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tlak_dostav_zes, false, true)[0]), 0, Buff, Offset, 2);
            Offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tlak_dostav_zes, false, true)[1]), 0, Buff, Offset, 2);
            Offset += 2;

            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tepl_dostav_0, false, true)[0]), 0, Buff, Offset, 2);
            Offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tepl_dostav_0, false, true)[1]), 0, Buff, Offset, 2);
            Offset += 2;

            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tepl_dostav_zes, false, true)[0]), 0, Buff, Offset, 2);
            Offset += 2;
            Buffer.BlockCopy(BitConverter.GetBytes(JakoIEEEFloat(tepl_dostav_zes, false, true)[1]), 0, Buff, Offset, 2);
            Offset += 2;

            for (int i = 0; i < free10.Length; i++)
                Buff[Offset++] = free10[i];

            // Offset is now 318 bytes past the start, so the slice is exactly the bytes just
            // written, and their word sum fills the last two bytes. Example: if the only nonzero
            // words are 0x0001 and 0xFFFF, the sum wraps to 0x0000.
            Buffer.BlockCopy(BitConverter.GetBytes(CRCCheckSum(Buff.Skip(Offset - (StructSize - 2)).Take(StructSize - 2).ToArray())), 0, Buff, Offset, 2);
            Offset += 2;
        }

    }
}
