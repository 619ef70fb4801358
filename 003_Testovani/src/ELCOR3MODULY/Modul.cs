/*
 * Holds default configuration records for the ELCOR3 module types and turns the selected one into
 * a fixed-length byte image with a trailing Modbus CRC, which SaveToFile writes to disk. The
 * constructor stores the requested type and runs only that type's default initializer on the
 * matching struct field; every other struct field stays at default(T), with null arrays and a size
 * of 0. GetFlashAddr and SaveToFile switch on the same stored type, so they read the struct the
 * constructor filled. Each Serialize zeroes its region, appends fields in a fixed order, computes
 * the CRC over all bytes before the last two, appends it, and throws if the final Offset is not
 * the declared size. The records are value types held in public fields, so callers edit them in
 * place through the Modul instance before saving.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using MODBUS;
using Myarray;
using Testovani;

namespace ELCOR3MODULY
{
    /// <summary>
    /// Třída pro praci s modulem ELCOR3
    /// Trida pro manipulaci a práci s daty modulů ELCOR3
    /// Nastavovaní parametru
    /// Ukládání konfigurací modulů
    /// </summary>
    public class Modul
    {
        /// <summary>
        /// výčet typů dostupných modulů
        /// </summary>
        public enum TYP_MODULE_INFO
        {
            /// <summary>
            /// The members keep the default values 0 through 11 in declaration order. The
            /// constructor, GetFlashAddr and SaveToFile each map a member to one struct field. A
            /// value outside this set, for example a cast integer, matches none of their cases.
            /// </summary>
            AI_Module,
            AI4_Module,
            AO_Module,
            CLO_Module,
            EXT1_Module,
            EXT2_Module,
            MechIndex,
            NAMUR_Module,
            SCR_Module,
            SELNEZO_Module,
            /// <summary>
            /// This member selects a record with its own layout (length field, struct id, key and
            /// password) and its own flash address, unlike the module records around it.
            /// </summary>
            ELCOR3_Base,
            TMR_Module
        }

        /// <summary>
        /// Set only in the constructor and never changed afterwards. GetFlashAddr and SaveToFile
        /// both switch on it, so it decides which of the twelve struct fields is live for this
        /// instance.
        /// </summary>
        private TYP_MODULE_INFO typ_modulu;

        /// <summary>
        /// navraci adresu ve FLASH pameti, kde je struktura ulozena
        /// </summary>
        public uint GetFlashAddr()
        {
            // Stays 0 when the stored type matches no case, as with a module built from
            // (TYP_MODULE_INFO)99. A result of 0 therefore means no record was selected.
            UInt32 address = 0;
            // Reads FlashAddr from the struct the constructor initialized. With the defaults
            // shown, every module record gives 0x0FE00000 and ELCOR3_Base gives 0x0FE00100.
            // FlashAddr is a public field, so a caller who edits it on the struct changes what is
            // returned here.
            switch (typ_modulu)
            {
                case TYP_MODULE_INFO.AI_Module:
                    address = AIConst.FlashAddr;
                    break;
                case TYP_MODULE_INFO.AI4_Module:
                    address = AI4Const.FlashAddr;
                    break;
                case TYP_MODULE_INFO.AO_Module:
                    address = AOConst.FlashAddr;
                    break;
                case TYP_MODULE_INFO.CLO_Module:
                    address = CLOConst.FlashAddr;
                    break;
                case TYP_MODULE_INFO.EXT1_Module:
                    address = EXT1Const.FlashAddr;
                    break;
                case TYP_MODULE_INFO.EXT2_Module:
                    address = EXT2Const.FlashAddr;
                    break;
                case TYP_MODULE_INFO.MechIndex:
                    address = MechIndex.FlashAddr;
                    break;
                case TYP_MODULE_INFO.NAMUR_Module:
                    address = NamurConst.FlashAddr;
                    break;
                case TYP_MODULE_INFO.SCR_Module:
                    address = SCRConst.FlashAddr;
                    break;
                case TYP_MODULE_INFO.SELNEZO_Module:
                    address = SELNEZOConst.FlashAddr;
                    break;
                case TYP_MODULE_INFO.ELCOR3_Base:
                    address = ELCOR3Const.FlashAddr;
                    break;
                case TYP_MODULE_INFO.TMR_Module:
                    address = TMRConst.FlashAddr;
                    break;
                default:
                    break;
            }
            return address;
        }

        /// <summary>
        /// Serializes only the struct chosen by typ_modulu into a buffer sized exactly to that
        /// record and writes it to filename, replacing any existing file. As a side effect
        /// Serialize stores the new checksum in that struct's CRC field. If Serialize throws
        /// because the byte count does not match, the exception leaves before File.WriteAllBytes,
        /// so no file is written.
        /// </summary>
        public void SaveToFile(string filename)
        {
            // Starts as an empty array rather than null, so a type with no case writes a
            // zero-length file instead of failing.
            byte[] buffer = new byte[0];
            // Must start at 0. Each Serialize passes the CRC routine a length but no start offset,
            // and its closing check compares Offset with the record size, not with start + size. A
            // record placed anywhere other than index 0 would therefore throw.
            int Offset = 0;
            switch (typ_modulu)
            {
                case TYP_MODULE_INFO.AI_Module:
                    // The buffer length comes from GetStructSize, which is the size set by the
                    // default initializer. For AI that is 54, and Serialize must advance Offset
                    // from 0 to exactly 54 or it throws.
                    buffer = new byte[AIConst.GetStructSize()];
                    AIConst.Serialize(buffer, ref Offset);
                    break;
                case TYP_MODULE_INFO.AI4_Module:
                    buffer = new byte[AI4Const.GetStructSize()];
                    AI4Const.Serialize(buffer, ref Offset);
                    break;
                case TYP_MODULE_INFO.AO_Module:
                    buffer = new byte[AOConst.GetStructSize()];
                    AOConst.Serialize(buffer, ref Offset);
                    break;
                case TYP_MODULE_INFO.CLO_Module:
                    buffer = new byte[CLOConst.GetStructSize()];
                    CLOConst.Serialize(buffer, ref Offset);
                    break;
                case TYP_MODULE_INFO.EXT1_Module:
                    buffer = new byte[EXT1Const.GetStructSize()];
                    EXT1Const.Serialize(buffer, ref Offset);
                    break;
                case TYP_MODULE_INFO.EXT2_Module:
                    buffer = new byte[EXT2Const.GetStructSize()];
                    EXT2Const.Serialize(buffer, ref Offset);
                    break;
                case TYP_MODULE_INFO.MechIndex:
                    buffer = new byte[MechIndex.GetStructSize()];
                    MechIndex.Serialize(buffer, ref Offset);
                    break;
                case TYP_MODULE_INFO.NAMUR_Module:
                    buffer = new byte[NamurConst.GetStructSize()];
                    NamurConst.Serialize(buffer, ref Offset);
                    break;
                case TYP_MODULE_INFO.SCR_Module:
                    buffer = new byte[SCRConst.GetStructSize()];
                    SCRConst.Serialize(buffer, ref Offset);
                    break;
                case TYP_MODULE_INFO.SELNEZO_Module:
                    buffer = new byte[SELNEZOConst.GetStructSize()];
                    SELNEZOConst.Serialize(buffer, ref Offset);
                    break;
                case TYP_MODULE_INFO.ELCOR3_Base:
                    buffer = new byte[ELCOR3Const.GetStructSize()];
                    ELCOR3Const.Serialize(buffer, ref Offset);
                    break;
                case TYP_MODULE_INFO.TMR_Module:
                    buffer = new byte[TMRConst.GetStructSize()];
                    TMRConst.Serialize(buffer, ref Offset);
                    break;
                default:
                    break;
            }

            // Only the record bytes are written, so the file length equals the record size, for
            // example 54 bytes for AI or 556 for EXT1. The first two bytes of every module record
            // are its fac_IdHwDps, while the base record starts with its length.
            File.WriteAllBytes(filename, buffer);
        }

        /// <summary>
        /// One public mutable struct field per module type. Only the field matching typ_modulu is
        /// initialized; the rest remain default(T) with null arrays and a size of 0. Because these
        /// are fields and not properties, calls such as AIConst.Serialize act on the stored value.
        /// A copy in a local variable is separate, except that its array fields still point at the
        /// same arrays as the field.
        /// </summary>
        public T_AI_Const AIConst = default(T_AI_Const);
        public T_AI4_Const AI4Const = default(T_AI4_Const);
        public T_AO_Const AOConst = default(T_AO_Const);
        public T_CLO_Const CLOConst = default(T_CLO_Const);
        public T_EXT1_Const EXT1Const = default(T_EXT1_Const);
        public T_EXT2_Const EXT2Const = default(T_EXT2_Const);
        /// <summary>
        /// Named after its enum member, without the Const suffix used by its neighbours; the
        /// constructor, GetFlashAddr and SaveToFile all refer to it by this name.
        /// </summary>
        public T_MechIndex_Const MechIndex = default(T_MechIndex_Const);
        public T_NAMUR_Const NamurConst = default(T_NAMUR_Const);
        public T_SCR_Const SCRConst = default(T_SCR_Const);
        public T_SELNEZO_Const SELNEZOConst = default(T_SELNEZO_Const);
        /// <summary>
        /// Filled only for ELCOR3_Base. Its size comes from the serialized lengthB field rather
        /// than from a private StructSize.
        /// </summary>
        public T_ELCOR3_Const ELCOR3Const = default(T_ELCOR3_Const);
        public T_TMR_Const TMRConst = default(T_TMR_Const);

        /// <summary>
        /// vytvori modul pozadovaneho typu s vychozim nastavenim
        /// </summary>
        public Modul(TYP_MODULE_INFO typ_modulu_pozadovany)
        {
            // Stored before the switch so that the same value later drives GetFlashAddr and
            // SaveToFile.
            typ_modulu = typ_modulu_pozadovany;
            // Runs exactly one default initializer, which allocates that record's arrays and sets
            // its size, address and random passwords. Every Serialize indexes arrays allocated
            // there, so this switch is what makes the struct that SaveToFile later picks ready to
            // serialize.
            switch (typ_modulu)
            {
                case TYP_MODULE_INFO.AI_Module:
                    AIConst.T_AI_Const_Default(typ_modulu);
                    break;
                case TYP_MODULE_INFO.AI4_Module:
                    AI4Const.T_AI4_Const_Default(typ_modulu);
                    break;
                case TYP_MODULE_INFO.AO_Module:
                    AOConst.T_AO_Const_Default(typ_modulu);
                    break;
                case TYP_MODULE_INFO.CLO_Module:
                    CLOConst.T_CLO_Const_Default(typ_modulu);
                    break;
                case TYP_MODULE_INFO.EXT1_Module:
                    EXT1Const.T_EXT1_Const_Default(typ_modulu);
                    break;
                case TYP_MODULE_INFO.EXT2_Module:
                    EXT2Const.T_EXT2_Const_Default(typ_modulu);
                    break;
                case TYP_MODULE_INFO.MechIndex:
                    MechIndex.T_MechIndex_Const_Default(typ_modulu);
                    break;
                case TYP_MODULE_INFO.NAMUR_Module:
                    NamurConst.T_NAMUR_Const_Default(typ_modulu);
                    break;
                case TYP_MODULE_INFO.SCR_Module:
                    SCRConst.T_SCR_Const_Default(typ_modulu);
                    break;
                case TYP_MODULE_INFO.SELNEZO_Module:
                    SELNEZOConst.T_SELNEZO_Const_Default(typ_modulu);
                    break;
                case TYP_MODULE_INFO.ELCOR3_Base:
                    ELCOR3Const.T_ELCOR3_Const_Default(typ_modulu);
                    break;
                case TYP_MODULE_INFO.TMR_Module:
                    TMRConst.T_TMR_Const_Default(typ_modulu);
                    break;
                // An undefined enum value leaves every struct at its default. GetFlashAddr then
                // returns 0, and SaveToFile writes an empty file.
                default:
                    break;
            }
        }

        /// <summary>
        /// navraci nahodne heslo v rozsahu 1 az 0x0FFFFFFE
        /// </summary>
        private static UInt32 NahodneHeslo()
        {
            // Four bytes from the cryptographic generator form one random 32-bit value before it
            // is reduced to the password range.
            byte[] data = new byte[4];
            // A new provider is created on every call and disposed as soon as the buffer is
            // filled. Each initializer calls this method twice, once for each password.
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(data);
            }
            // The remainder lies in 0..0x0FFFFFFD, and adding 1 shifts it to 1..0x0FFFFFFE, so the
            // result is never 0. For example, random bytes forming 0x0FFFFFFE give 0 + 1 = 1, and
            // 0x0FFFFFFD gives 0x0FFFFFFD + 1 = 0x0FFFFFFE. BitConverter reads the bytes in the
            // machine's byte order, which does not matter for a random value.
            return (BitConverter.ToUInt32(data, 0) % 0x0FFFFFFE) + 1;
        }

        /// <summary>
        /// struktura nesouci informace o modulu ELCOR3_AI
        /// </summary>
        public struct T_AI_Const
        {
            /// <summary>
            /// The flash location reported by Modul.GetFlashAddr. It is not among the serialized
            /// bytes, so changing it leaves the saved file unchanged. The same holds for FlashAddr
            /// in every record below.
            /// </summary>
            public UInt32 FlashAddr;
            //value 17152
            public UInt16 fac_IdHwDps;
            public UInt32 fac_VyrobniCislo;
            //value 192
            public float fac_KlidNabojZaDen;
            /// <summary>
            /// Two-element arrays, one entry per channel, allocated in T_AI_Const_Default.
            /// Serialize writes exactly elements 0 and 1, so longer arrays are not written whole
            /// and shorter ones throw IndexOutOfRangeException.
            /// </summary>
            public float[] fac_gainCorr;
            public float[] fac_offsetCorr;

            /// <summary>
            /// Appended as one raw block, so its length counts directly toward the record size; it
            /// must stay at 2 bytes for the total of 54 to hold.
            /// </summary>
            public Byte[] srv_aInputMode;
            public float[] srv_gainCorr;
            public float[] srv_offsetCorr;
            /// <summary>
            /// Both passwords come from NahodneHeslo. Every construction therefore gives new values
            /// in 1..0x0FFFFFFE, and a saved file carries them at bytes 44..51.
            /// </summary>
            public UInt32 access_KomHesloUziv;
            public UInt32 access_KomHesloServis;

            /// <summary>
            /// Zeroed by the initializer and overwritten on each Serialize call. It holds the
            /// checksum of the last serialized image, not of the current field values.
            /// </summary>
            public UInt16 CRC;

            /// <summary>
            /// Private and set only by the initializer. A default(T_AI_Const) reports size 0 until
            /// T_AI_Const_Default runs, and SaveToFile would then allocate an empty buffer.
            /// </summary>
            private UInt16 StructSize;

            public void T_AI_Const_Default(TYP_MODULE_INFO typ_modulu)
            {
                FlashAddr = 0x0FE00000;
                // 54 bytes = 2 (IdHwDps) + 4 (serial) + 4 (KlidNabojZaDen) + 8 + 8 (factory gain
                // and offset) + 2 (input modes) + 8 + 8 (service gain and offset) + 4 + 4
                // (passwords) + 2 (CRC). Changing any field's type or array length means changing
                // this number, or Serialize throws.
                StructSize = 54;
                CRC = 0x0000;

                // The arrays are reallocated on every call, so running the initializer again
                // discards values set through earlier references to the old arrays.
                fac_gainCorr = new float[2];
                fac_offsetCorr = new float[2];

                srv_aInputMode = new Byte[2];
                srv_gainCorr = new float[2];
                srv_offsetCorr = new float[2];

                //inicializace
                fac_IdHwDps = 0x4300;
                // The serial number starts at zero. Factory and service corrections start at gain
                // 1.0 and offset 0.0 on both channels, and both input modes start at 1.
                fac_VyrobniCislo = 0x00000000;
                fac_KlidNabojZaDen = 192.0F;
                fac_gainCorr[0] = 1.0F;
                fac_gainCorr[1] = 1.0F;
                fac_offsetCorr[0] = 0.0F;
                fac_offsetCorr[1] = 0.0F;

                srv_aInputMode[0] = 1;
                srv_aInputMode[1] = 1;
                srv_gainCorr[0] = 1.0F;
                srv_gainCorr[1] = 1.0F;
                srv_offsetCorr[0] = 0.0F;
                srv_offsetCorr[1] = 0.0F;
                // A second call draws a fresh value, so the user and service passwords are
                // independent of each other and of any previous initialization.
                access_KomHesloUziv = NahodneHeslo();
                access_KomHesloServis = NahodneHeslo();
            }

            /// <summary>
            /// SaveToFile allocates exactly this many bytes, so the value must match what Serialize
            /// writes field by field.
            /// </summary>
            public UInt16 GetStructSize()
            {
                return StructSize;
            }
            public void Serialize(Byte[] Buff, ref int Offset)
            {
                // Zeroes StructSize bytes starting at Offset. If the buffer has fewer than Offset
                // + StructSize bytes, Array.Clear throws ArgumentException before anything is
                // written.
                Array.Clear(Buff, Offset, StructSize);
                // Each numeric field is converted with BitConverter in the machine's byte order
                // and appended in this fixed sequence, independent of declaration order. UInt16
                // gives 2 bytes, UInt32 and float give 4.
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_IdHwDps), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_VyrobniCislo), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_KlidNabojZaDen), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_gainCorr[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_gainCorr[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_offsetCorr[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_offsetCorr[1]), ref Offset);

                // The input-mode array is appended as one block, one byte per channel, at offsets
                // 26..27. The numeric arrays, by contrast, are written element by element.
                MyArray.ArrayToBuff(Buff, srv_aInputMode, ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_gainCorr[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_gainCorr[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_offsetCorr[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_offsetCorr[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloUziv), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloServis), ref Offset);

                // The checksum is computed only after every payload byte is in place. The call
                // receives the buffer and a length of StructSize - 2 = 52, with no start offset,
                // so it covers bytes 0..51 of a record at index 0. The result is then appended at
                // 52..53.
                CRC = Modbus.CRCModbus(Buff, (ushort)(StructSize - 2));
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(CRC), ref Offset);

                // Fails unless the writes summed to exactly 54 bytes from a start of 0. The
                // exception message comes from the project resources.
                if (Offset != StructSize) throw new Exception(Testovani.Properties.Resources.T_AI_Const_struct);
            }
        }

        /// <summary>
        /// struktura nesouci informace o modulu ELCOR3_AI4
        /// </summary>
        public struct T_AI4_Const
        {
            public UInt32 FlashAddr;
            //value 18432
            public UInt16 fac_IdHwDps;
            public UInt32 fac_VyrobniCislo;
            //value 192
            public float fac_KlidNabojZaDen;
            /// <summary>
            /// Four-element arrays, one entry per channel. The layout repeats T_AI_Const with every
            /// per-channel field widened from two entries to four.
            /// </summary>
            public float[] fac_gainCorr;
            public float[] fac_offsetCorr;

            public Byte[] srv_aInputMode;
            public float[] srv_gainCorr;
            public float[] srv_offsetCorr;
            public UInt32 access_KomHesloUziv;
            public UInt32 access_KomHesloServis;

            public UInt16 CRC;

            private UInt16 StructSize;

            public void T_AI4_Const_Default(TYP_MODULE_INFO typ_modulu)
            {
                FlashAddr = 0x0FE00000;
                // 88 bytes = 2 + 4 + 4 (IdHwDps, serial, KlidNabojZaDen) + 16 + 16 (factory gains,
                // offsets) + 4 (input modes) + 16 + 16 (service gains, offsets) + 4 + 4
                // (passwords) + 2 (CRC).
                StructSize = 88;
                CRC = 0x0000;

                fac_gainCorr = new float[4];
                fac_offsetCorr = new float[4];

                srv_aInputMode = new Byte[4];
                srv_gainCorr = new float[4];
                srv_offsetCorr = new float[4];

                //inicializace
                fac_IdHwDps = 0x4800;
                fac_VyrobniCislo = 0x00000000;
                fac_KlidNabojZaDen = 192.0F;
                fac_gainCorr[0] = 1.0F;
                fac_gainCorr[1] = 1.0F;
                fac_gainCorr[2] = 1.0F;
                fac_gainCorr[3] = 1.0F;
                fac_offsetCorr[0] = 0.0F;
                fac_offsetCorr[1] = 0.0F;
                fac_offsetCorr[2] = 0.0F;
                fac_offsetCorr[3] = 0.0F;

                srv_aInputMode[0] = 1;
                srv_aInputMode[1] = 1;
                srv_aInputMode[2] = 1;
                srv_aInputMode[3] = 1;
                srv_gainCorr[0] = 1.0F;
                srv_gainCorr[1] = 1.0F;
                srv_gainCorr[2] = 1.0F;
                srv_gainCorr[3] = 1.0F;
                srv_offsetCorr[0] = 0.0F;
                srv_offsetCorr[1] = 0.0F;
                srv_offsetCorr[2] = 0.0F;
                srv_offsetCorr[3] = 0.0F;
                access_KomHesloUziv = NahodneHeslo();
                access_KomHesloServis = NahodneHeslo();
            }

            public UInt16 GetStructSize()
            {
                return StructSize;
            }

            /// <summary>
            /// Same sequence and checks as T_AI_Const.Serialize, with four entries per array;
            /// starting at Offset 0 it ends at 88.
            /// </summary>
            public void Serialize(Byte[] Buff, ref int Offset)
            {
                Array.Clear(Buff, Offset, StructSize);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_IdHwDps), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_VyrobniCislo), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_KlidNabojZaDen), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_gainCorr[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_gainCorr[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_gainCorr[2]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_gainCorr[3]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_offsetCorr[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_offsetCorr[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_offsetCorr[2]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_offsetCorr[3]), ref Offset);

                // The four input-mode bytes go in as one block at offsets 42..45, right after the
                // factory offsets, which end at 42.
                MyArray.ArrayToBuff(Buff, srv_aInputMode, ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_gainCorr[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_gainCorr[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_gainCorr[2]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_gainCorr[3]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_offsetCorr[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_offsetCorr[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_offsetCorr[2]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_offsetCorr[3]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloUziv), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloServis), ref Offset);

                // The checksum covers bytes 0..85 and is written at 86..87, which brings Offset to
                // 88 for the final check.
                CRC = Modbus.CRCModbus(Buff, (ushort)(StructSize - 2));
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(CRC), ref Offset);

                if (Offset != StructSize) throw new Exception(Testovani.Properties.Resources.T_AI4_Const_struct);
            }
        }

        /// <summary>
        /// struktura nesouci informace o modulu ELCOR3_AO_IOU
        /// </summary>
        public struct T_AO_Const
        {
            public UInt32 FlashAddr;
            //value 17664
            public UInt16 fac_IdHwDps;
            public UInt32 fac_VyrobniCislo;
            //value 192
            public float fac_KlidNabojZaDen;

            /// <summary>
            /// Two channels per array. There are no factory gain or offset arrays in this record,
            /// so the service values follow the 10-byte header directly.
            /// </summary>
            public float[] srv_gainCorr;
            public float[] srv_offsetCorr;
            /// <summary>
            /// UInt16 elements add 2 bytes each, while srv_outputMode adds 1 byte per element as a
            /// raw block.
            /// </summary>
            public UInt16[] srv_features;
            public Byte[] srv_outputMode;
            public UInt32 access_KomHesloUziv;
            public UInt32 access_KomHesloServis;

            public UInt16 CRC;

            private UInt16 StructSize;

            public void T_AO_Const_Default(TYP_MODULE_INFO typ_modulu)
            {
                FlashAddr = 0x0FE00000;
                // 42 bytes = 10 (IdHwDps, serial, KlidNabojZaDen) + 8 + 8 (gains, offsets) + 4
                // (features) + 2 (output modes) + 8 (passwords) + 2 (CRC).
                StructSize = 42;
                CRC = 0x0000;

                srv_gainCorr = new float[2];
                srv_offsetCorr = new float[2];
                srv_features = new ushort[2];
                srv_outputMode = new byte[2];

                //inicializace
                fac_IdHwDps = 0x4500;
                fac_VyrobniCislo = 0x00000000;
                fac_KlidNabojZaDen = 192.0F;

                srv_gainCorr[0] = 1.0F;
                srv_gainCorr[1] = 1.0F;
                srv_offsetCorr[0] = 0.0F;
                srv_offsetCorr[1] = 0.0F;
                srv_features[0] = 0;
                srv_features[1] = 0;
                srv_outputMode[0] = 1;
                srv_outputMode[1] = 1;
                access_KomHesloUziv = NahodneHeslo();
                access_KomHesloServis = NahodneHeslo();
            }

            public UInt16 GetStructSize()
            {
                return StructSize;
            }

            /// <summary>
            /// Writes the 10-byte header, then per-channel gains, offsets and feature words, the
            /// output-mode block, the passwords and the CRC. From Offset 0 the passwords land at
            /// 32..39 and the CRC at 40..41.
            /// </summary>
            public void Serialize(Byte[] Buff, ref int Offset)
            {
                Array.Clear(Buff, Offset, StructSize);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_IdHwDps), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_VyrobniCislo), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_KlidNabojZaDen), ref Offset);
                
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_gainCorr[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_gainCorr[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_offsetCorr[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_offsetCorr[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_features[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_features[1]), ref Offset);
                // The two output-mode bytes are appended as a block at offsets 30..31.
                MyArray.ArrayToBuff(Buff, srv_outputMode ,ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloUziv), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloServis), ref Offset);

                CRC = Modbus.CRCModbus(Buff, (ushort)(StructSize - 2));
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(CRC), ref Offset);

                if (Offset != StructSize) throw new Exception(Testovani.Properties.Resources.T_AO_Const_struct);
            }
        }

        /// <summary>
        /// struktura nesouci informace o modulu ELCOR3_CLO_IOU
        /// </summary>
        public struct T_CLO_Const
        {
            public UInt32 FlashAddr;
            //value 17408
            public UInt16 fac_IdHwDps;
            public UInt32 fac_VyrobniCislo;
            //value 0
            public float fac_KlidNabojZaDen;

            /// <summary>
            /// A single channel, so these are scalars rather than arrays, and nothing needs to be
            /// allocated before Serialize.
            /// </summary>
            public float srv_gainCorr;
            public float srv_offsetCorr;
            public UInt16 srv_features;
            public byte srv_outputMode;
            public UInt32 access_KomHesloUziv;
            public UInt32 access_KomHesloServis;

            public UInt16 CRC;

            private UInt16 StructSize;

            public void T_CLO_Const_Default(TYP_MODULE_INFO typ_modulu)
            {
                FlashAddr = 0x0FE00000;
                // 31 bytes = 10 (header) + 4 + 4 (gain, offset) + 2 (features) + 1 (output mode) +
                // 8 (passwords) + 2 (CRC). The single mode byte makes the total odd and places the
                // passwords at offsets 21..28 and the CRC at 29..30.
                StructSize = 31;
                CRC = 0x0000;

                //inicializace
                fac_IdHwDps = 0x4400;
                fac_VyrobniCislo = 0x00000000;
                // KlidNabojZaDen starts at 0 here, while the AI, AI4 and AO records start it at
                // 192.
                fac_KlidNabojZaDen = 0.0F;

                srv_gainCorr = 1.0F;
                srv_offsetCorr = 0.0F;
                srv_features = 0;
                srv_outputMode = 1;
                access_KomHesloUziv = NahodneHeslo();
                access_KomHesloServis = NahodneHeslo();
            }

            public UInt16 GetStructSize()
            {
                return StructSize;
            }

            public void Serialize(Byte[] Buff, ref int Offset)
            {
                Array.Clear(Buff, Offset, StructSize);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_IdHwDps), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_VyrobniCislo), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_KlidNabojZaDen), ref Offset);

                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_gainCorr), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_offsetCorr), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_features), ref Offset);
                // A lone byte is stored directly, and Offset is advanced by hand because there is
                // no array to append.
                Buff[Offset++] = srv_outputMode;
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloUziv), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloServis), ref Offset);

                CRC = Modbus.CRCModbus(Buff, (ushort)(StructSize - 2));
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(CRC), ref Offset);

                if (Offset != StructSize) throw new Exception(Testovani.Properties.Resources.T_CLO_Const_struct);
            }
        }

        /// <summary>
        /// struktura nesouci informace o modulu ELCOR3_EXT.1 kde je IDHWD 0x3E00 
        /// </summary>
        public struct T_EXT1_Const
        {
            /// <summary>
            /// Presets for Parameters. The module constructor always goes through Default.
            /// </summary>
            public enum TYP_EXT1_INFO
            {
                Default_HF,
                Default,
                DI_AI,
                NAMUR,
                NUMERIC_OUT,
                CNT_1CIN
            }
            public UInt32 FlashAddr;
            //value 15872
            public UInt16 fac_IdHwDps;
            public UInt32 fac_VyrobniCislo;
            //value 3.2
            public float[] fac_NabojZaMereni;
            //value 240
            public float fac_KlidNabojZaDen;
            public float[] fac_gainCorr;
            public float[] fac_offsetCorr;

            /// <summary>
            /// Eight digital-input mode bytes followed by two analogue-input mode bytes, both
            /// appended as raw blocks.
            /// </summary>
            public Byte[] srv_dInputMode;
            public Byte[] srv_aInputMode;
            /// <summary>
            /// Eight doubles in each array at 8 bytes per element, so these two arrays alone take
            /// 128 of the 556 bytes.
            /// </summary>
            public Double[] srv_VmKonst;
            public Double[] srv_PretoceniV;
            public UInt16[] srv_inputFtrs;
            public UInt16[] srv_encMeasPeriod;
            public float[] srv_gainCorr;
            public float[] srv_offsetCorr;
            /// <summary>
            /// A 258-byte block that Parameters zeroes and Serialize copies whole into the record.
            /// </summary>
            public Byte[] srv_KorStru;
            public UInt32 access_KomHesloUziv;
            public UInt32 access_KomHesloServis;
            /// <summary>
            /// An 80-byte block that Parameters zeroes; it is the last payload before the CRC.
            /// </summary>
            public Byte[] rawMsg_ENC_NAMUR;

            public UInt16 CRC;

            private UInt16 StructSize;

            /// <summary>
            /// Delegates to Parameters with the Default preset, so a new EXT1 module starts with
            /// fac_IdHwDps 0x3E00 (15872) and unity gains on both channels.
            /// </summary>
            public void T_EXT1_Const_Default(TYP_MODULE_INFO typ_modulu)
            {
                Parameters(TYP_EXT1_INFO.Default);
            }

            /// <summary>
            /// Rebuilds the whole record before applying the preset. Every array is reallocated,
            /// both passwords are drawn anew, and the correction and raw-message blocks are zeroed.
            /// The switch then sets IdHwDps, gains and per-channel setups. Calling it on an
            /// existing module therefore discards earlier edits and previous passwords, not just
            /// the preset-specific values.
            /// </summary>
            public void Parameters(TYP_EXT1_INFO typ_param)
            {
                FlashAddr = 0x0FE00000;
                // 556 bytes = 34 (IdHwDps 2, serial 4, two charges 8, KlidNabojZaDen 4, gains 8,
                // offsets 8) + 10 (mode bytes) + 64 + 64 (VmKonst, PretoceniV) + 16 (filters) + 4
                // (encoder periods) + 8 + 8 (service gains, offsets) + 258 (KorStru) + 8
                // (passwords) + 80 (raw message) + 2 (CRC).
                StructSize = 556;
                CRC = 0x0000;

                // These lengths must match the indexes used in Serialize: two entries for the
                // charge and correction arrays, eight for the per-input arrays, and two for the
                // encoder periods.
                fac_NabojZaMereni = new float[2];
                fac_gainCorr = new float[2];
                fac_offsetCorr = new float[2];

                srv_dInputMode = new Byte[8];
                srv_aInputMode = new Byte[2];
                srv_VmKonst = new Double[8];
                srv_PretoceniV = new Double[8];
                srv_inputFtrs = new UInt16[8];
                srv_encMeasPeriod = new UInt16[2];
                srv_gainCorr = new float[2];
                srv_offsetCorr = new float[2];
                srv_KorStru = new Byte[258];
                rawMsg_ENC_NAMUR = new Byte[80];

                //konstanty
                fac_VyrobniCislo = 0x00000000;

                fac_NabojZaMereni[0] = 3.2F;
                fac_NabojZaMereni[1] = 3.2F;

                // Shared by every preset, as are the zero offsets and the serial number; gains
                // depend on the preset.
                fac_KlidNabojZaDen = 240.0F;

                fac_offsetCorr[0] = 0.0F;
                fac_offsetCorr[1] = 0.0F;
                srv_offsetCorr[0] = 0.0F;
                srv_offsetCorr[1] = 0.0F;

                Array.Clear(srv_KorStru, 0x00, srv_KorStru.Length);

                access_KomHesloUziv = NahodneHeslo();
                access_KomHesloServis = NahodneHeslo();

                Array.Clear(rawMsg_ENC_NAMUR, 0x00, rawMsg_ENC_NAMUR.Length);

                // Only the preset-specific fields are set below. Fields assigned above apply to
                // every preset.
                switch (typ_param)
                {
                    case TYP_EXT1_INFO.Default_HF:
                        {
                            // Default_HF uses IdHwDps 0x4700 and zero factory and service gains.
                            // It sets VmKonst and PretoceniV only on the first two inputs and
                            // leaves the other six at 0.
                            fac_IdHwDps = 0x4700;

                            fac_gainCorr[0] = 0.0F;
                            fac_gainCorr[1] = 0.0F;

                            //konstanty
                            srv_dInputMode[0] = 0;
                            srv_dInputMode[1] = 0;
                            srv_dInputMode[2] = 0;
                            srv_dInputMode[3] = 0;
                            srv_dInputMode[4] = 0;
                            srv_dInputMode[5] = 0;
                            srv_dInputMode[6] = 0;
                            srv_dInputMode[7] = 0;
                            srv_aInputMode[0] = 0;
                            srv_aInputMode[1] = 0;
                            srv_VmKonst[0] = 1.0;
                            srv_VmKonst[1] = 1.0;
                            srv_VmKonst[2] = 0.0;
                            srv_VmKonst[3] = 0.0;
                            srv_VmKonst[4] = 0.0;
                            srv_VmKonst[5] = 0.0;
                            srv_VmKonst[6] = 0.0;
                            srv_VmKonst[7] = 0.0;
                            srv_PretoceniV[0] = 1E9;
                            srv_PretoceniV[1] = 1E9;
                            srv_PretoceniV[2] = 0.0;
                            srv_PretoceniV[3] = 0.0;
                            srv_PretoceniV[4] = 0.0;
                            srv_PretoceniV[5] = 0.0;
                            srv_PretoceniV[6] = 0.0;
                            srv_PretoceniV[7] = 0.0;
                            srv_inputFtrs[0] = 0;
                            srv_inputFtrs[1] = 0;
                            srv_inputFtrs[2] = 0;
                            srv_inputFtrs[3] = 0;
                            srv_inputFtrs[4] = 0;
                            srv_inputFtrs[5] = 0;
                            srv_inputFtrs[6] = 0;
                            srv_inputFtrs[7] = 0;
                            srv_encMeasPeriod[0] = 0;
                            srv_encMeasPeriod[1] = 0;
                            srv_gainCorr[0] = 0.0F;
                            srv_gainCorr[1] = 0.0F;
                        }
                        break;
                    case TYP_EXT1_INFO.Default:
                        {
                            // Default, DI_AI and NAMUR share IdHwDps 0x3E00 and unity gains, and
                            // all eight VmKonst and PretoceniV entries are 1.0 and 1E9. They
                            // differ only in mode bytes, filters and encoder periods.
                            fac_IdHwDps = 0x3E00;

                            fac_gainCorr[0] = 1.0F;
                            fac_gainCorr[1] = 1.0F;

                            //konstanty
                            srv_dInputMode[0] = 0;
                            srv_dInputMode[1] = 0;
                            srv_dInputMode[2] = 0;
                            srv_dInputMode[3] = 0;
                            srv_dInputMode[4] = 0;
                            srv_dInputMode[5] = 0;
                            srv_dInputMode[6] = 0;
                            srv_dInputMode[7] = 0;
                            srv_aInputMode[0] = 0;
                            srv_aInputMode[1] = 0;
                            srv_VmKonst[0] = 1.0;
                            srv_VmKonst[1] = 1.0;
                            srv_VmKonst[2] = 1.0;
                            srv_VmKonst[3] = 1.0;
                            srv_VmKonst[4] = 1.0;
                            srv_VmKonst[5] = 1.0;
                            srv_VmKonst[6] = 1.0;
                            srv_VmKonst[7] = 1.0;
                            srv_PretoceniV[0] = 1E9;
                            srv_PretoceniV[1] = 1E9;
                            srv_PretoceniV[2] = 1E9;
                            srv_PretoceniV[3] = 1E9;
                            srv_PretoceniV[4] = 1E9;
                            srv_PretoceniV[5] = 1E9;
                            srv_PretoceniV[6] = 1E9;
                            srv_PretoceniV[7] = 1E9;
                            srv_inputFtrs[0] = 0;
                            srv_inputFtrs[1] = 0;
                            srv_inputFtrs[2] = 0;
                            srv_inputFtrs[3] = 0;
                            srv_inputFtrs[4] = 0;
                            srv_inputFtrs[5] = 0;
                            srv_inputFtrs[6] = 0;
                            srv_inputFtrs[7] = 0;
                            srv_encMeasPeriod[0] = 0;
                            srv_encMeasPeriod[1] = 0;
                            srv_gainCorr[0] = 1.0F;
                            srv_gainCorr[1] = 1.0F;
                        }
                        break;
                    case TYP_EXT1_INFO.DI_AI:
                        {
                            fac_IdHwDps = 0x3E00;

                            fac_gainCorr[0] = 1.0F;
                            fac_gainCorr[1] = 1.0F;

                            //konstanty
                            srv_dInputMode[0] = 0;
                            srv_dInputMode[1] = 0;
                            // DI_AI sets mode 2 on digital inputs 2..7 and mode 1 on both analogue
                            // inputs, leaving digital inputs 0 and 1 at 0.
                            srv_dInputMode[2] = 2;
                            srv_dInputMode[3] = 2;
                            srv_dInputMode[4] = 2;
                            srv_dInputMode[5] = 2;
                            srv_dInputMode[6] = 2;
                            srv_dInputMode[7] = 2;
                            srv_aInputMode[0] = 1;
                            srv_aInputMode[1] = 1;
                            srv_VmKonst[0] = 1.0;
                            srv_VmKonst[1] = 1.0;
                            srv_VmKonst[2] = 1.0;
                            srv_VmKonst[3] = 1.0;
                            srv_VmKonst[4] = 1.0;
                            srv_VmKonst[5] = 1.0;
                            srv_VmKonst[6] = 1.0;
                            srv_VmKonst[7] = 1.0;
                            srv_PretoceniV[0] = 1E9;
                            srv_PretoceniV[1] = 1E9;
                            srv_PretoceniV[2] = 1E9;
                            srv_PretoceniV[3] = 1E9;
                            srv_PretoceniV[4] = 1E9;
                            srv_PretoceniV[5] = 1E9;
                            srv_PretoceniV[6] = 1E9;
                            srv_PretoceniV[7] = 1E9;
                            srv_inputFtrs[0] = 0;
                            srv_inputFtrs[1] = 0;
                            srv_inputFtrs[2] = 0;
                            srv_inputFtrs[3] = 0;
                            srv_inputFtrs[4] = 0;
                            srv_inputFtrs[5] = 0;
                            srv_inputFtrs[6] = 0;
                            srv_inputFtrs[7] = 0;
                            srv_encMeasPeriod[0] = 0;
                            srv_encMeasPeriod[1] = 0;
                            srv_gainCorr[0] = 1.0F;
                            srv_gainCorr[1] = 1.0F;
                        }
                        break;
                    case TYP_EXT1_INFO.NAMUR:
                        {
                            fac_IdHwDps = 0x3E00;

                            fac_gainCorr[0] = 1.0F;
                            fac_gainCorr[1] = 1.0F;

                            //konstanty
                            srv_dInputMode[0] = 4;
                            srv_dInputMode[1] = 4;
                            srv_dInputMode[2] = 0;
                            srv_dInputMode[3] = 0;
                            srv_dInputMode[4] = 0;
                            srv_dInputMode[5] = 0;
                            srv_dInputMode[6] = 0;
                            srv_dInputMode[7] = 0;
                            srv_aInputMode[0] = 0;
                            srv_aInputMode[1] = 0;
                            srv_VmKonst[0] = 1.0;
                            srv_VmKonst[1] = 1.0;
                            srv_VmKonst[2] = 1.0;
                            srv_VmKonst[3] = 1.0;
                            srv_VmKonst[4] = 1.0;
                            srv_VmKonst[5] = 1.0;
                            srv_VmKonst[6] = 1.0;
                            srv_VmKonst[7] = 1.0;
                            srv_PretoceniV[0] = 1E9;
                            srv_PretoceniV[1] = 1E9;
                            srv_PretoceniV[2] = 1E9;
                            srv_PretoceniV[3] = 1E9;
                            srv_PretoceniV[4] = 1E9;
                            srv_PretoceniV[5] = 1E9;
                            srv_PretoceniV[6] = 1E9;
                            srv_PretoceniV[7] = 1E9;
                            srv_inputFtrs[0] = 2;
                            srv_inputFtrs[1] = 4;
                            srv_inputFtrs[2] = 0;
                            srv_inputFtrs[3] = 0;
                            srv_inputFtrs[4] = 0;
                            srv_inputFtrs[5] = 0;
                            srv_inputFtrs[6] = 0;
                            srv_inputFtrs[7] = 0;
                            srv_encMeasPeriod[0] = 10;
                            srv_encMeasPeriod[1] = 10;
                            srv_gainCorr[0] = 1.0F;
                            srv_gainCorr[1] = 1.0F;
                        }
                        break;
                    default:
                        break;
                }
            }

            public UInt16 GetStructSize()
            {
                return StructSize;
            }

            /// <summary>
            /// From Offset 0 the sections end at these offsets: header 34, mode bytes 44, VmKonst
            /// 108, PretoceniV 172, filters 188, encoder periods 192, service corrections 208,
            /// KorStru 466, passwords 474, raw message 554. That leaves 554..555 for the CRC.
            /// </summary>
            public void Serialize(Byte[] Buff, ref int Offset)
            {
                Array.Clear(Buff, Offset, StructSize);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_IdHwDps), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_VyrobniCislo), ref Offset);
                // The two charge values sit between the serial number and KlidNabojZaDen. This
                // position is fixed by the write order, not by field declaration.
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_NabojZaMereni[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_NabojZaMereni[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_KlidNabojZaDen), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_gainCorr[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_gainCorr[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_offsetCorr[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_offsetCorr[1]), ref Offset);

                MyArray.ArrayToBuff(Buff, srv_dInputMode, ref Offset);
                MyArray.ArrayToBuff(Buff, srv_aInputMode, ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_VmKonst[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_VmKonst[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_VmKonst[2]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_VmKonst[3]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_VmKonst[4]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_VmKonst[5]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_VmKonst[6]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_VmKonst[7]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_PretoceniV[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_PretoceniV[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_PretoceniV[2]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_PretoceniV[3]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_PretoceniV[4]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_PretoceniV[5]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_PretoceniV[6]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_PretoceniV[7]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_inputFtrs[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_inputFtrs[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_inputFtrs[2]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_inputFtrs[3]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_inputFtrs[4]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_inputFtrs[5]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_inputFtrs[6]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_inputFtrs[7]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_encMeasPeriod[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_encMeasPeriod[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_gainCorr[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_gainCorr[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_offsetCorr[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_offsetCorr[1]), ref Offset);
                // The byte blocks are appended whole, so their allocated lengths of 258 and 80
                // count directly into the size check.
                MyArray.ArrayToBuff(Buff, srv_KorStru, ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloUziv), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloServis), ref Offset);
                MyArray.ArrayToBuff(Buff, rawMsg_ENC_NAMUR, ref Offset);

                // The checksum covers bytes 0..553.
                CRC = Modbus.CRCModbus(Buff, (ushort)(StructSize - 2));
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(CRC), ref Offset);

                if (Offset != StructSize) throw new Exception(Testovani.Properties.Resources.T_EXT1_Const_struct);
            }
        }

        /// <summary>
        /// struktura nesouci informace o modulu ELCOR3_EXT.2
        /// </summary>
        public struct T_EXT2_Const
        {
            public UInt32 FlashAddr;
            //value 19456
            public UInt16 fac_IdHwDps;
            public UInt32 fac_VyrobniCislo;
            //value 0
            public float fac_KlidNabojZaDen;
            public float[] fac_gainCorr;
            public float[] fac_offsetCorr;

            /// <summary>
            /// Two-element double arrays at 8 bytes per element, 32 bytes together.
            /// </summary>
            public Double[] srv_VmKonst;
            public Double[] srv_PretoceniV;
            public UInt16[] srv_inputFtrs;
            /// <summary>
            /// These input modes are UInt16 values (2 bytes each), unlike srv_aInputMode below,
            /// which uses one byte per entry.
            /// </summary>
            public UInt16[] srv_inputMode;
            /// <summary>
            /// Scalars for a single analogue output. They are written between the input section and
            /// the four analogue-input mode bytes.
            /// </summary>
            public float srv_gainCorrAO;
            public float srv_offsetCorrAO;
            public UInt16 srv_featuresAO;
            public Byte srv_outputModeAO;
            public Byte[] srv_aInputMode;
            public float[] srv_gainCorr;
            public float[] srv_offsetCorr;

            public UInt32 access_KomHesloUziv;
            public UInt32 access_KomHesloServis;
            public UInt16 CRC;

            private UInt16 StructSize;

            public void T_EXT2_Const_Default(TYP_MODULE_INFO typ_modulu)
            {
                FlashAddr = 0x0FE00000;
                // 139 bytes = 42 (header with four factory gains and offsets) + 16 + 16 (VmKonst,
                // PretoceniV) + 4 + 4 (filters, input modes) + 4 + 4 + 2 + 1 (AO gain, offset,
                // features, mode) + 4 (analogue-input modes) + 16 + 16 (service gains, offsets) +
                // 8 (passwords) + 2 (CRC).
                StructSize = 139;
                CRC = 0x0000;

                fac_gainCorr = new float[4];
                fac_offsetCorr = new float[4];
                srv_VmKonst = new Double[2];
                srv_PretoceniV = new Double[2];
                srv_inputFtrs = new UInt16[2];
                srv_inputMode = new UInt16[2];
                srv_aInputMode = new Byte[4];
                srv_gainCorr = new float[4];
                srv_offsetCorr = new float[4];

                //konstanty
                fac_IdHwDps = 0x4C00;
                fac_VyrobniCislo = 0x00000000;
                fac_KlidNabojZaDen = 0.0F;
                fac_gainCorr[0] = 1.0F;
                fac_gainCorr[1] = 1.0F;
                fac_gainCorr[2] = 1.0F;
                fac_gainCorr[3] = 1.0F;
                fac_offsetCorr[0] = 0.0F;
                fac_offsetCorr[1] = 0.0F;
                fac_offsetCorr[2] = 0.0F;
                fac_offsetCorr[3] = 0.0F;

                srv_VmKonst[0] = 1.0;
                srv_VmKonst[1] = 1.0;
                srv_PretoceniV[0] = 1E9;
                srv_PretoceniV[1] = 1E9;
                srv_inputFtrs[0] = 0;
                srv_inputFtrs[1] = 0;
                srv_inputMode[0] = 1;
                srv_inputMode[1] = 1;
                srv_gainCorrAO = 1.0F;
                srv_offsetCorrAO = 0.0F;
                srv_featuresAO = 0;
                srv_outputModeAO = 1;
                srv_aInputMode[0] = 1;
                srv_aInputMode[1] = 1;
                srv_aInputMode[2] = 1;
                srv_aInputMode[3] = 1;
                srv_gainCorr[0] = 1.0F;
                srv_gainCorr[1] = 1.0F;
                srv_gainCorr[2] = 1.0F;
                srv_gainCorr[3] = 1.0F;
                srv_offsetCorr[0] = 0.0F;
                srv_offsetCorr[1] = 0.0F;
                srv_offsetCorr[2] = 0.0F;
                srv_offsetCorr[3] = 0.0F;
                access_KomHesloUziv = NahodneHeslo();
                access_KomHesloServis = NahodneHeslo();
            }

            public UInt16 GetStructSize()
            {
                return StructSize;
            }

            public void Serialize(Byte[] Buff, ref int Offset)
            {
                Array.Clear(Buff, Offset, StructSize);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_IdHwDps), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_VyrobniCislo), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_KlidNabojZaDen), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_gainCorr[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_gainCorr[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_gainCorr[2]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_gainCorr[3]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_offsetCorr[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_offsetCorr[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_offsetCorr[2]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_offsetCorr[3]), ref Offset);

                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_VmKonst[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_VmKonst[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_PretoceniV[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_PretoceniV[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_inputFtrs[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_inputFtrs[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_inputMode[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_inputMode[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_gainCorrAO), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_offsetCorrAO), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_featuresAO), ref Offset);
                // The output-mode byte and the four analogue-input mode bytes are stored one by
                // one at offsets 92..96, with Offset advanced by hand. Writing them singly makes
                // the element count fixed at four regardless of the array length.
                Buff[Offset++] = srv_outputModeAO;
                Buff[Offset++] = srv_aInputMode[0];
                Buff[Offset++] = srv_aInputMode[1];
                Buff[Offset++] = srv_aInputMode[2];
                Buff[Offset++] = srv_aInputMode[3];
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_gainCorr[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_gainCorr[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_gainCorr[2]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_gainCorr[3]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_offsetCorr[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_offsetCorr[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_offsetCorr[2]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_offsetCorr[3]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloUziv), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloServis), ref Offset);

                // The checksum covers bytes 0..136 and is stored at 137..138.
                CRC = Modbus.CRCModbus(Buff, (ushort)(StructSize - 2));
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(CRC), ref Offset);

                if (Offset != StructSize) throw new Exception(Testovani.Properties.Resources.T_EXT2_Const_struct);
            }
        }

        /// <summary>
        /// struktura nesouci informace o modulu ELCOR3_Mech_index
        /// </summary>
        public struct T_MechIndex_Const
        {
            public UInt32 FlashAddr;
            //value 15360
            public UInt16 fac_IdHwDps;
            public UInt32 fac_VyrobniCislo;
            //value 360
            public float fac_KlidNabojZaDen;

            /// <summary>
            /// Two-channel arrays: the LPF and filter entries are UInt16, while VmKonst and
            /// PretoceniV are doubles.
            /// </summary>
            public UInt16[] srv_InputLPF;
            public Double[] srv_VmKonst;
            public Double[] srv_PretoceniV;
            public UInt16[] srv_inputFtrs;
            public UInt32 access_KomHesloUziv;
            public UInt32 access_KomHesloServis;

            public UInt16 CRC;

            private UInt16 StructSize;

            public void T_MechIndex_Const_Default(TYP_MODULE_INFO typ_modulu)
            {
                // This initializer sets CRC and StructSize at the end rather than first. Nothing
                // in between reads them, so the order does not affect the result.
                FlashAddr = 0x0FE00000;

                //konstanty
                fac_IdHwDps = 0x3C00;
                fac_VyrobniCislo = 0x00000000;
                fac_KlidNabojZaDen = 360.0F;

                srv_InputLPF = new UInt16[2];
                srv_InputLPF[0] = 0;
                srv_InputLPF[1] = 0;
                srv_VmKonst = new Double[2];
                srv_VmKonst[0] = 1.0;
                srv_VmKonst[1] = 1.0;
                srv_PretoceniV = new Double[2];
                srv_PretoceniV[0] = 1E9;
                srv_PretoceniV[1] = 1E9;
                srv_inputFtrs = new UInt16[2];
                // Both filter words start at 1, while most other records start their input filters
                // at 0.
                srv_inputFtrs[0] = 1;
                srv_inputFtrs[1] = 1;
                access_KomHesloUziv = NahodneHeslo();
                access_KomHesloServis = NahodneHeslo();

                CRC = 0x0000;
                // 60 bytes = 10 (IdHwDps, serial, KlidNabojZaDen) + 4 (LPF) + 16 + 16 (VmKonst,
                // PretoceniV) + 4 (filters) + 8 (passwords) + 2 (CRC).
                StructSize = 60;
            }

            public UInt16 GetStructSize()
            {
                return StructSize;
            }

            /// <summary>
            /// Writes the header, LPF, VmKonst, PretoceniV, filters and passwords, with the CRC at
            /// 58..59 when starting from 0.
            /// </summary>
            public void Serialize(Byte[] Buff, ref int Offset)
            {
                Array.Clear(Buff, Offset, StructSize);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_IdHwDps), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_VyrobniCislo), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_KlidNabojZaDen), ref Offset);

                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_InputLPF[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_InputLPF[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_VmKonst[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_VmKonst[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_PretoceniV[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_PretoceniV[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_inputFtrs[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_inputFtrs[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloUziv), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloServis), ref Offset);

                CRC = Modbus.CRCModbus(Buff, (ushort)(StructSize - 2));
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(CRC), ref Offset);

                if (Offset != StructSize) throw new Exception(Testovani.Properties.Resources.T_MechIndex_Const_struct);
            }
        }

        /// <summary>
        /// struktura nesouci informace o modulu ELCOR3_NAMUR_INDEX
        /// </summary>
        public struct T_NAMUR_Const
        {
            public UInt32 FlashAddr;
            //value 16384 || 16640
            public UInt16 fac_IdHwDps;
            public UInt32 fac_VyrobniCislo;
            //value 65
            public UInt16 fac_ModifikaceDPS;
            //value 3.2
            public float fac_NabojZaMereni;
            //value 192
            public float fac_KlidNabojZaDen;

            /// <summary>
            /// A single channel, so these are scalars; only the correction block and the
            /// raw-message block are arrays.
            /// </summary>
            public UInt16 srv_InputLPF;
            public Double srv_VmKonst;
            public Double srv_PretoceniV;
            public UInt16 srv_encMeasPeriod;
            public UInt16 srv_ENC_NAMUR_ftrs;
            public UInt16 srv_inputFtrs;
            public Byte[] srv_KorStru;
            public UInt32 access_KomHesloUziv;
            public UInt32 access_KomHesloServis;
            public Byte[] rawMsg_B_ENC_NAMUR;

            public UInt16 CRC;

            private UInt16 StructSize;

            public void T_NAMUR_Const_Default(TYP_MODULE_INFO typ_modulu)
            {
                // A new NAMUR module therefore gets IdHwDps 0x4000 (16384) and an ENC_NAMUR
                // feature word of 1.
                Parameters(TYP_NAMUR_INFO.Default);
            }

            /// <summary>
            /// Like T_EXT1_Const.Parameters, it resets every field, regenerates both passwords and
            /// zeroes both byte blocks before applying the preset. Switching presets on an existing
            /// module therefore discards earlier edits.
            /// </summary>
            public void Parameters(TYP_NAMUR_INFO typ_param)
            {
                FlashAddr = 0x0FE00000;
                // 219 bytes = 16 (IdHwDps, serial, ModifikaceDPS, NabojZaMereni, KlidNabojZaDen) +
                // 2 (LPF) + 8 + 8 (VmKonst, PretoceniV) + 2 + 2 + 2 (encoder period, ENC feature
                // word, filters) + 129 (KorStru) + 8 (passwords) + 40 (raw message) + 2 (CRC).
                StructSize = 219;
                CRC = 0x0000;

                srv_KorStru = new Byte[129];
                rawMsg_B_ENC_NAMUR = new Byte[40];

                //konstanty
                fac_VyrobniCislo = 0x00000000;
                fac_ModifikaceDPS = 65;
                fac_NabojZaMereni = 3.2F;
                fac_KlidNabojZaDen = 192.0F;
                srv_InputLPF = 0;
                srv_VmKonst = 1.0;
                srv_PretoceniV = 1E9;
                // The encoder period starts at 0xFFFF (65535), the largest value a UInt16 can
                // hold.
                srv_encMeasPeriod = 0xFFFF;
                srv_inputFtrs = 0;

                Array.Clear(srv_KorStru, 0x00, srv_KorStru.Length);

                access_KomHesloUziv = NahodneHeslo();
                access_KomHesloServis = NahodneHeslo();

                Array.Clear(rawMsg_B_ENC_NAMUR, 0x00, rawMsg_B_ENC_NAMUR.Length);

                switch (typ_param)
                {
                    case TYP_NAMUR_INFO.Default:
                        {
                            fac_IdHwDps = 0x4000;
                            srv_ENC_NAMUR_ftrs = 0x0001;
                        }
                        break;
                    case TYP_NAMUR_INFO.Encoder_HF_Bin:
                        {
                            // Encoder_HF_Bin overrides the common srv_inputFtrs value of 0 with 2.
                            // It uses IdHwDps 0x4100 (16640) and feature word 2.
                            srv_inputFtrs = 0x0002;
                            fac_IdHwDps = 0x4100;
                            srv_ENC_NAMUR_ftrs = 0x0002;
                        }
                        break;
                    default:
                        break;
                }
            }
            /// <summary>
            /// Preset choice for Parameters; the module constructor passes Default.
            /// </summary>
            public enum TYP_NAMUR_INFO
            {
                Default,
                Encoder_HF_Bin
            }

            public UInt16 GetStructSize()
            {
                return StructSize;
            }

            /// <summary>
            /// From Offset 0, KorStru fills 40..168, the passwords 169..176, the raw message
            /// 177..216 and the CRC 217..218.
            /// </summary>
            public void Serialize(Byte[] Buff, ref int Offset)
            {
                Array.Clear(Buff, Offset, StructSize);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_IdHwDps), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_VyrobniCislo), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_ModifikaceDPS), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_NabojZaMereni), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_KlidNabojZaDen), ref Offset);

                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_InputLPF), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_VmKonst), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_PretoceniV), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_encMeasPeriod), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_ENC_NAMUR_ftrs), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_inputFtrs), ref Offset);
                MyArray.ArrayToBuff(Buff, srv_KorStru, ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloUziv), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloServis), ref Offset);
                MyArray.ArrayToBuff(Buff, rawMsg_B_ENC_NAMUR, ref Offset);

                CRC = Modbus.CRCModbus(Buff, (ushort)(StructSize - 2));
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(CRC), ref Offset);

                if (Offset != StructSize) throw new Exception(Testovani.Properties.Resources.T_NAMUR_Const_struct);
            }
        }

        /// <summary>
        /// struktura nesouci informace o modulu ELCOR3_SCR
        /// </summary>
        public struct T_SCR_Const
        {
            public UInt32 FlashAddr;
            //value 15616
            public UInt16 fac_IdHwDps;
            public UInt32 fac_VyrobniCislo;
            //value 65
            public UInt16 fac_ModifikaceDPS;
            //value 1.35
            public float fac_NabojZaMereni;
            //value 192
            public float fac_KlidNabojZaDen;

            public UInt16 srv_measPeriodSCR;
            public UInt16 srv_SCR_encoderFtrs;
            public UInt16 srv_inputFtrs;
            public UInt32 access_KomHesloUziv;
            public UInt32 access_KomHesloServis;
            /// <summary>
            /// A 121-byte block, zeroed by the initializer and written whole after the passwords.
            /// </summary>
            public Byte[] rawMsg_As;

            public UInt16 CRC;

            private UInt16 StructSize;

            public void T_SCR_Const_Default(TYP_MODULE_INFO typ_modulu)
            {
                FlashAddr = 0x0FE00000;
                // 153 bytes = 16 (IdHwDps, serial, ModifikaceDPS, NabojZaMereni, KlidNabojZaDen) +
                // 2 + 2 + 2 (period, encoder features, filters) + 8 (passwords) + 121 (raw
                // message) + 2 (CRC).
                StructSize = 153;
                CRC = 0x0000;

                rawMsg_As = new Byte[121];

                //Konstanty dle jiz existujicich modulu
                fac_IdHwDps = 0x3D00;
                fac_VyrobniCislo = 0x00000000;
                fac_ModifikaceDPS = 65;
                fac_NabojZaMereni = 1.35F;
                fac_KlidNabojZaDen = 192.0F;

                // The measuring period starts at 0xFFFF, the encoder feature word at 0x0103 and
                // the input filter word at 1.
                srv_measPeriodSCR = 0xFFFF;
                srv_SCR_encoderFtrs = 0x0103;
                srv_inputFtrs = 0x0001;
                access_KomHesloUziv = NahodneHeslo();
                access_KomHesloServis = NahodneHeslo();
                Array.Clear(rawMsg_As, 0x00, rawMsg_As.Length);
            }

            public UInt16 GetStructSize()
            {
                return StructSize;
            }

            public void Serialize(Byte[] Buff, ref int Offset)
            {
                Array.Clear(Buff, Offset, StructSize);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_IdHwDps), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_VyrobniCislo), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_ModifikaceDPS), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_NabojZaMereni), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_KlidNabojZaDen), ref Offset);

                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_measPeriodSCR), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_SCR_encoderFtrs), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_inputFtrs), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloUziv), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloServis), ref Offset);
                // From Offset 0 the raw block occupies bytes 30..150, so the CRC lands at
                // 151..152.
                MyArray.ArrayToBuff(Buff, rawMsg_As, ref Offset);

                CRC = Modbus.CRCModbus(Buff, (ushort)(StructSize - 2));
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(CRC), ref Offset);

                if (Offset != StructSize) throw new Exception(Testovani.Properties.Resources.T_SCR_Const_struct);
            }
        }

        /// <summary>
        /// struktura nesouci informace o modulu ELCOR3_SELNEZO
        /// </summary>
        public struct T_SELNEZO_Const
        {
            /// <summary>
            /// Battery choice used only by ModBaterie to pick fac_IdHwDps.
            /// </summary>
            public enum SELNEZO_Baterie
            {
                Pb,
                Li
            }

            public UInt32 FlashAddr;
            //VALUE 0
            public UInt16 fac_IdHwDps;
            public UInt32 fac_VyrobniCislo;
            /// <summary>
            /// Two-channel input arrays, three-channel digital-output arrays and two-channel
            /// analogue-output arrays. Serialize appends the byte arrays whole and writes the wider
            /// types element by element.
            /// </summary>
            public Byte[] srv_InputMode;
            public Double[] srv_VmKonst;
            public Double[] srv_PretoceniV;
            public UInt16[] srv_inputFtrs;
            public Byte[] srv_dOutMode;
            public Byte[] srv_dOutPulseInactWidth;
            public Byte[] srv_dOutPulseActWidth;
            public Byte[] srv_dOutMeasPeriodS;
            public UInt16[] srv_dOutFtrs;
            public float[] srv_aOutGainCorr;
            public float[] srv_aOutOffsetCorr;
            public UInt16[] srv_aOutFtrs;
            public Byte[] srv_aOutMode;
            public UInt32 access_KomHesloUziv;
            public UInt32 access_KomHesloServis;
            /// <summary>
            /// A calibration pair (temperature as a float, AD register as a UInt16) placed after
            /// the passwords. Unlike in the other records, the passwords are not the last data
            /// before the CRC.
            /// </summary>
            public float cal_TemperVal;
            public UInt16 cal_ADregVal;

            public UInt16 CRC;

            private UInt16 StructSize;

            public void T_SELNEZO_Const_Default(TYP_MODULE_INFO typ_modulu)
            {
                FlashAddr = 0x0FE00000;
                // 100 bytes = 6 (IdHwDps, serial) + 2 (input modes) + 16 + 16 (VmKonst,
                // PretoceniV) + 4 (filters) + 12 (four three-byte output arrays) + 6 (output
                // feature words) + 8 + 8 (analogue gains, offsets) + 4 (analogue feature words) +
                // 2 (analogue modes) + 8 (passwords) + 4 + 2 (calibration) + 2 (CRC). This record
                // has no KlidNabojZaDen.
                StructSize = 100;
                CRC = 0x0000;

                srv_InputMode = new Byte[2];
                srv_VmKonst = new Double[2];
                srv_PretoceniV = new Double[2];
                srv_inputFtrs = new UInt16[2];

                srv_dOutMode = new Byte[3];
                srv_dOutPulseInactWidth = new Byte[3];
                srv_dOutPulseActWidth = new Byte[3];
                srv_dOutMeasPeriodS = new Byte[3];
                srv_dOutFtrs = new UInt16[3];

                srv_aOutGainCorr = new float[2];
                srv_aOutOffsetCorr = new float[2];
                srv_aOutFtrs = new UInt16[2];
                srv_aOutMode = new Byte[2];

                //inicializace
                fac_IdHwDps = 0x0000;
                // IdHwDps is set to 0 here and replaced by ModBaterie at the end, so after this
                // initializer it holds 0x4200.
                fac_VyrobniCislo = 0x00000000;
                srv_InputMode[0] = 1;
                srv_InputMode[1] = 0;
                srv_VmKonst[0] = 1.0;
                srv_VmKonst[1] = 0.0;
                srv_PretoceniV[0] = 1E9;
                srv_PretoceniV[1] = 0.0;
                srv_inputFtrs[0] = 1;
                srv_inputFtrs[1] = 0;

                srv_dOutMode[0] = 3;
                srv_dOutMode[1] = 3;
                srv_dOutMode[2] = 3;
                srv_dOutPulseInactWidth[0] = 0;
                srv_dOutPulseInactWidth[1] = 0;
                srv_dOutPulseInactWidth[2] = 0;
                srv_dOutPulseActWidth[0] = 0;
                srv_dOutPulseActWidth[1] = 0;
                srv_dOutPulseActWidth[2] = 0;
                srv_dOutMeasPeriodS[0] = 0;
                srv_dOutMeasPeriodS[1] = 0;
                srv_dOutMeasPeriodS[2] = 0;
                srv_dOutFtrs[0] = 0;
                srv_dOutFtrs[1] = 0;
                srv_dOutFtrs[2] = 0;

                // The analogue-output gains start at 0 in this initializer, while
                // T_SELNEZO_Const_Test starts them at 1.
                srv_aOutGainCorr[0] = 0.0F;
                srv_aOutGainCorr[1] = 0.0F;
                srv_aOutOffsetCorr[0] = 0.0F;
                srv_aOutOffsetCorr[1] = 0.0F;
                srv_aOutFtrs[0] = 0;
                srv_aOutFtrs[1] = 0;
                srv_aOutMode[0] = 0;
                srv_aOutMode[1] = 0;
                access_KomHesloUziv = NahodneHeslo();
                access_KomHesloServis = NahodneHeslo();

                //nastaveni teploty a AD kompenzace
                cal_TemperVal = 23.0F;
                // The calibration defaults are the same in both initializers: 23.0 for the
                // temperature and 0x8AD for the AD register.
                cal_ADregVal = 0x8AD;

                // Runs last so that its IdHwDps replaces the 0 assigned above. Calling ModBaterie
                // again later changes only that field.
                ModBaterie(SELNEZO_Baterie.Pb);//defaultní nastavení Pb baterie
            }

            /// <summary>
            /// An alternative initializer with the same size, address and array lengths, but with
            /// service values for edge-detecting inputs, pulsed outputs and unity analogue gains.
            /// The module constructor calls only T_SELNEZO_Const_Default, so this one runs only
            /// when a caller invokes it on SELNEZOConst. It also reallocates every array and draws
            /// new passwords.
            /// </summary>
            public void T_SELNEZO_Const_Test(TYP_MODULE_INFO typ_modulu)
            {
                FlashAddr = 0x0FE00000;
                StructSize = 100;
                CRC = 0x0000;

                srv_InputMode = new Byte[2];
                srv_VmKonst = new Double[2];
                srv_PretoceniV = new Double[2];
                srv_inputFtrs = new UInt16[2];

                srv_dOutMode = new Byte[3];
                srv_dOutPulseInactWidth = new Byte[3];
                srv_dOutPulseActWidth = new Byte[3];
                srv_dOutMeasPeriodS = new Byte[3];
                srv_dOutFtrs = new UInt16[3];

                srv_aOutGainCorr = new float[2];
                srv_aOutOffsetCorr = new float[2];
                srv_aOutFtrs = new UInt16[2];
                srv_aOutMode = new Byte[2];

                //inicializace
                fac_IdHwDps = 0x0000;
                fac_VyrobniCislo = 0x00000000;
                srv_InputMode[0] = 2;//Definuje nastaveni vstupů Lo/Hi pro d/a vstupy - 2 / pro d/a/e/s - 1 / napěťový vstup Aux vstupu - 0 / teploměru - 4 (ma 1 na 1. pozici)
                srv_InputMode[1] = 2;
                srv_VmKonst[0] = 1.0;
                srv_VmKonst[1] = 1.0;
                srv_PretoceniV[0] = 1E9;
                srv_PretoceniV[1] = 1E9;
                srv_inputFtrs[0] = 1;//Nastavení vstupních filtrů pro digitální vstupy / pro d/a/e/s / 1 -> detekce hran a měření na náběžnou
                srv_inputFtrs[1] = 1;

                srv_dOutMode[0] = 1;//Definuje nastavení výstupních pulsů - 1 -> pulsní řízení /// Dle universálního rozhraní - 3 
                srv_dOutMode[1] = 1;
                srv_dOutMode[2] = 1;
                srv_dOutPulseInactWidth[0] = 7;//Šířka inactive pulsu
                srv_dOutPulseInactWidth[1] = 7;
                srv_dOutPulseInactWidth[2] = 7;
                srv_dOutPulseActWidth[0] = 3;//Šířka active pulsu
                srv_dOutPulseActWidth[1] = 3;
                srv_dOutPulseActWidth[2] = 3;
                srv_dOutMeasPeriodS[0] = 10;//Perioda měření signálu na výstupu pro kontrolu provedení povelu (v S)
                srv_dOutMeasPeriodS[1] = 10;
                srv_dOutMeasPeriodS[2] = 10;
                srv_dOutFtrs[0] = 1;//Nastavení základních funkcí na výstupu pro D/A/E/S -> 0 => výstup NE, 1 -> výstup zap /první bit = 1. kanál atd.
                srv_dOutFtrs[1] = 1;
                srv_dOutFtrs[2] = 1;

                srv_aOutGainCorr[0] = 1.0F;
                srv_aOutGainCorr[1] = 1.0F;
                srv_aOutOffsetCorr[0] = 0.0F;
                srv_aOutOffsetCorr[1] = 0.0F;
                srv_aOutFtrs[0] = 0;//Nastavení základních funkcí pro proudový výstup AUX výstupu
                srv_aOutFtrs[1] = 0;
                srv_aOutMode[0] = 0;//Definuje nastavení výstupu Aux výstupu - 0 -> 0-20 mA / 1 -> 4-20 mA (v 4 - 20 s detekcí kabelu až na 1 - nemá smysl nastavovat
                srv_aOutMode[1] = 0;
                access_KomHesloUziv = NahodneHeslo();
                access_KomHesloServis = NahodneHeslo();

                //nastaveni teploty a AD kompenzace
                cal_TemperVal = 23.0F;
                cal_ADregVal = 0x8AD;

                ModBaterie(SELNEZO_Baterie.Pb);//defaultní nastavení Pb baterie
            }

            public UInt16 GetStructSize()
            {
                return StructSize;
            }
            /// <summary>
            /// Nastaveni typu Baterie
            /// </summary>
            /// <param name="typ_bat"></param>
            public void ModBaterie(SELNEZO_Baterie typ_bat)
            {
                // Only fac_IdHwDps changes: Pb gives 0x4200 and Li gives 0x4B00. A value outside
                // the enum leaves it as it was.
                switch (typ_bat)
                {
                    case SELNEZO_Baterie.Pb:
                        fac_IdHwDps = 0x4200;
                        break;
                    case SELNEZO_Baterie.Li:
                        fac_IdHwDps = 0x4B00;
                        break;
                    default:
                        break;
                }
            }

            /// <summary>
            /// From Offset 0, the digital-output section spans 44..61, the analogue-output section
            /// 62..83, the passwords 84..91 and the calibration pair 92..97, with the CRC at
            /// 98..99.
            /// </summary>
            public void Serialize(Byte[] Buff, ref int Offset)
            {
                Array.Clear(Buff, Offset, StructSize);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_IdHwDps), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_VyrobniCislo), ref Offset);
                MyArray.ArrayToBuff(Buff, srv_InputMode, ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_VmKonst[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_VmKonst[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_PretoceniV[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_PretoceniV[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_inputFtrs[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_inputFtrs[1]), ref Offset);

                MyArray.ArrayToBuff(Buff, srv_dOutMode, ref Offset);
                MyArray.ArrayToBuff(Buff, srv_dOutPulseInactWidth, ref Offset);
                MyArray.ArrayToBuff(Buff, srv_dOutPulseActWidth, ref Offset);
                MyArray.ArrayToBuff(Buff, srv_dOutMeasPeriodS, ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_dOutFtrs[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_dOutFtrs[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_dOutFtrs[2]), ref Offset);

                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_aOutGainCorr[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_aOutGainCorr[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_aOutOffsetCorr[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_aOutOffsetCorr[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_aOutFtrs[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_aOutFtrs[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, srv_aOutMode, ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloUziv), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloServis), ref Offset);

                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(cal_TemperVal), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(cal_ADregVal), ref Offset);

                // The checksum covers bytes 0..97.
                CRC = Modbus.CRCModbus(Buff, (ushort)(StructSize - 2));
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(CRC), ref Offset);

                if (Offset != StructSize) throw new Exception(Testovani.Properties.Resources.T_SELNEZO_Const_struct);
            }

            /// <summary>
            /// Reads fields in the same order Serialize writes them. The arrays must already be
            /// allocated, for example by T_SELNEZO_Const_Default, because elements are assigned by
            /// reference. It stops before the CRC, so from Offset 0 it ends at 98.
            /// </summary>
            public void Deserialize(Byte[] Buff, ref int Offset)
            {
                // Each line mirrors the Serialize line at the same position. A field added to or
                // moved in one method but not the other shifts every later value read here.
                Assigner.AssignValue(ref fac_IdHwDps, Buff, ref Offset);
                Assigner.AssignValue(ref fac_VyrobniCislo, Buff, ref Offset);
                Assigner.AssignValue(ref srv_InputMode, Buff, ref Offset);
                Assigner.AssignValue(ref srv_VmKonst[0], Buff, ref Offset);
                Assigner.AssignValue(ref srv_VmKonst[1], Buff, ref Offset);
                Assigner.AssignValue(ref srv_PretoceniV[0], Buff, ref Offset);
                Assigner.AssignValue(ref srv_PretoceniV[1], Buff, ref Offset);
                Assigner.AssignValue(ref srv_inputFtrs[0], Buff, ref Offset);
                Assigner.AssignValue(ref srv_inputFtrs[1], Buff, ref Offset);

                Assigner.AssignValue(ref srv_dOutMode, Buff, ref Offset);
                Assigner.AssignValue(ref srv_dOutPulseInactWidth, Buff, ref Offset);
                Assigner.AssignValue(ref srv_dOutPulseActWidth, Buff, ref Offset);
                Assigner.AssignValue(ref srv_dOutMeasPeriodS, Buff, ref Offset);
                Assigner.AssignValue(ref srv_dOutFtrs[0], Buff, ref Offset);
                Assigner.AssignValue(ref srv_dOutFtrs[1], Buff, ref Offset);
                Assigner.AssignValue(ref srv_dOutFtrs[2], Buff, ref Offset);

                Assigner.AssignValue(ref srv_aOutGainCorr[0], Buff, ref Offset);
                Assigner.AssignValue(ref srv_aOutGainCorr[1], Buff, ref Offset);
                Assigner.AssignValue(ref srv_aOutOffsetCorr[0], Buff, ref Offset);
                Assigner.AssignValue(ref srv_aOutOffsetCorr[1], Buff, ref Offset);
                Assigner.AssignValue(ref srv_aOutFtrs[0], Buff, ref Offset);
                Assigner.AssignValue(ref srv_aOutFtrs[1], Buff, ref Offset);
                Assigner.AssignValue(ref srv_aOutMode, Buff, ref Offset);
                Assigner.AssignValue(ref access_KomHesloUziv, Buff, ref Offset);
                Assigner.AssignValue(ref access_KomHesloServis, Buff, ref Offset);

                Assigner.AssignValue(ref cal_TemperVal, Buff, ref Offset);
                Assigner.AssignValue(ref cal_ADregVal, Buff, ref Offset);
            }

        }
        /// <summary>
        /// struktura nesouci informace o zakladni jednotce ELCOR3
        /// </summary>
        public struct T_ELCOR3_Const
        {
            public UInt32 FlashAddr;
            /// <summary>
            /// The length of the whole record including the CRC. It is serialized as the first two
            /// bytes and also serves as the size for GetStructSize and for the final check.
            /// </summary>
            public UInt16 lengthB;
            public byte structID;
            public byte safe_device;

            /// <summary>
            /// Fixed-size blocks of 16 and 6 bytes, written whole; heslo_PASS_LENGTH returns 6 to
            /// match factory_PASS.
            /// </summary>
            public Byte[] factory_KEY;
            public Byte[] factory_PASS;

            public UInt16 CRC;

            /// <summary> delka tovarniho hesla factory_PASS </summary>
            public int heslo_PASS_LENGTH { get { return 6; } }

            public void T_ELCOR3_Const_Default(TYP_MODULE_INFO typ_modulu)
            {
                // This record uses 0x0FE00100, the only FlashAddr that differs from the 0x0FE00000
                // shared by the module records.
                FlashAddr = 0x0FE00100;
                // 28 bytes = 2 (lengthB) + 1 (structID) + 1 (safe_device) + 16 (key) + 6
                // (password) + 2 (CRC).
                lengthB = 28;
                CRC = 0x0000;

                // The arrays are allocated at their serialized lengths. Replacing either with an
                // array of another length changes the final Offset and makes Serialize throw.
                factory_KEY = new Byte[16];
                factory_PASS = new Byte[6];

                // structID starts at 0 and safe_device at 1; both are single bytes written
                // directly after lengthB.
                structID = 0x00;
                safe_device = 0x01;
            }

            public UInt16 GetStructSize()
            {
                return lengthB;
            }
            /// <summary>
            /// Unlike the module records, this record starts with its own length field and stores
            /// the two single bytes directly, advancing Offset by hand. From 0, the key lands at
            /// 4..19, the password at 20..25 and the CRC at 26..27.
            /// </summary>
            public void Serialize(Byte[] Buff, ref int Offset)
            {
                Array.Clear(Buff, Offset, lengthB);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(lengthB), ref Offset);
                Buff[Offset++] = structID;
                Buff[Offset++] = safe_device;
                MyArray.ArrayToBuff(Buff, factory_KEY, ref Offset);
                MyArray.ArrayToBuff(Buff, factory_PASS, ref Offset);

                // The checksum covers bytes 0..25.
                CRC = Modbus.CRCModbus(Buff, (ushort)(lengthB - 2));
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(CRC), ref Offset);

                if (Offset != lengthB) throw new Exception(Testovani.Properties.Resources.T_ELCOR3_Const_struct);
            }
        }

        /// <summary>
        /// struktura nesouci informace o modulu ELCOR3_TMR_INFO
        /// </summary>
        public struct T_TMR_Const
        {
            public UInt32 FlashAddr;
            //value 18688
            public UInt16 fac_IdHwDps;
            public UInt32 fac_VyrobniCislo;
            //value 0
            public UInt16 fac_ModifikaceDPS;
            //value 480
            public float fac_KlidNabojZaDen;

            /// <summary>
            /// Two-channel double and UInt16 arrays, followed in the record by a 129-byte
            /// correction block.
            /// </summary>
            public Double[] srv_VmKonst;
            public Double[] srv_PretoceniV;
            public UInt16[] srv_inputFtrs;

            public Byte[] srv_KorStru;
            public UInt32 access_KomHesloUziv;
            public UInt32 access_KomHesloServis;

            public UInt16 CRC;

            private UInt16 StructSize;

            public void T_TMR_Const_Default(TYP_MODULE_INFO typ_modulu)
            {
                FlashAddr = 0x0FE00000;
                // 187 bytes = 12 (IdHwDps, serial, ModifikaceDPS, KlidNabojZaDen) + 16 + 16
                // (VmKonst, PretoceniV) + 4 (filters) + 129 (KorStru) + 8 (passwords) + 2 (CRC).
                StructSize = 187;

                //konstanty
                fac_IdHwDps = 0x4900;
                fac_VyrobniCislo = 0x00000000;
                fac_ModifikaceDPS = 0x0000;
                fac_KlidNabojZaDen = 480.0F;

                srv_VmKonst = new Double[2];
                srv_PretoceniV = new Double[2];
                srv_inputFtrs = new UInt16[2];

                srv_VmKonst[0] = 1.0;
                srv_VmKonst[1] = 1.0;
                srv_PretoceniV[0] = 1E9;
                srv_PretoceniV[1] = 1E9;
                // Both filter words start at 0x0100.
                srv_inputFtrs[0] = 0x0100;
                srv_inputFtrs[1] = 0x0100;

                // A new byte array holds zeros, so the correction block is written as 129 zero
                // bytes unless a caller fills it first.
                srv_KorStru = new Byte[129];
                access_KomHesloUziv = NahodneHeslo();
                access_KomHesloServis = NahodneHeslo();

                CRC = 0x0000;
            }

            public UInt16 GetStructSize()
            {
                return StructSize;
            }

            /// <summary>
            /// From Offset 0, KorStru occupies 48..176, the passwords 177..184 and the CRC
            /// 185..186.
            /// </summary>
            public void Serialize(Byte[] Buff, ref int Offset)
            {
                Array.Clear(Buff, Offset, StructSize);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_IdHwDps), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_VyrobniCislo), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_ModifikaceDPS), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(fac_KlidNabojZaDen), ref Offset);

                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_VmKonst[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_VmKonst[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_PretoceniV[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_PretoceniV[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_inputFtrs[0]), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(srv_inputFtrs[1]), ref Offset);
                MyArray.ArrayToBuff(Buff, srv_KorStru, ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloUziv), ref Offset);
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(access_KomHesloServis), ref Offset);

                CRC = Modbus.CRCModbus(Buff, (ushort)(StructSize - 2));
                MyArray.ArrayToBuff(Buff, BitConverter.GetBytes(CRC), ref Offset);

                // The same size check as the other records, but the message is a literal string
                // instead of a resource entry.
                if (Offset != StructSize) throw new Exception("T_TMR_Const špatná struktura");
            }
        }

    }


}
