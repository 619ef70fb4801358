/*
 * Builds and parses fixed-size binary images of configuration records. Factory (160 bytes) nests
 * FactoryConf (112 bytes), and Service (64 bytes) nests ServiceConf (10 bytes). These classes
 * write through MyArray.ArrayToBuff and read through Testovani.Assigner.AssignValue, passing one
 * offset by ref, so an outer Deserialize hands its running position on to the nested record. The
 * WRITE_M24C01 structures instead use BinaryWriter/BinaryReader, take their defaults from the
 * ConstantsNV tables keyed by TYP_MODULE_INFO, and append a checksum when serialized. Their
 * Default methods must run before Serialize or Deserialize, because those methods set the sizes
 * and array lengths that the other two rely on.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using Telves.Comms.Core.DataFabric;
using Telves.Comms.Core.Enums;
using MODBUS;
using Myarray;

namespace EEPROM
{
    /// <summary>
    /// Record of 160 bytes: the 112-byte FactoryConf, then the 16-byte TempSensorID, then the
    /// 32-byte ConfDigitalSign (112 + 16 + 32 = 160).
    /// </summary>
    public class Factory
    {
        /// <summary>
        /// Must equal the sum of the parts written by Serialize; it sets the length of the output
        /// buffer.
        /// </summary>
        public readonly int size;
        public FactoryConf Regs;
        public byte[] TempSensorID;
        public byte[] ConfDigitalSign;
        /// <summary>
        /// Only the first 8 bytes of TempSensorID receive the sensor ID, in the machine's byte
        /// order from BitConverter; the other 8 stay zero. ConfDigitalSign starts as 32 zero bytes.
        /// </summary>
        public Factory(uint vyr_c,byte ver_dps, byte revision,ulong tempSensorID)
        {
            size = 160;
            Regs = new FactoryConf(vyr_c, ver_dps, revision);
            TempSensorID = new byte[16];
            Buffer.BlockCopy(BitConverter.GetBytes(tempSensorID), 0, TempSensorID, 0, 8);
            ConfDigitalSign = new byte[32];
        }

        public byte[] Serialize()
        {
            // Every write shares the same offset by ref, so each piece follows the previous one in
            // field order.
            byte[] buff = new byte[size];
            int offset = 0;
            MyArray.ArrayToBuff(buff, Regs.Serialize(), ref offset);
            MyArray.ArrayToBuff(buff, TempSensorID, ref offset);
            MyArray.ArrayToBuff(buff, ConfDigitalSign, ref offset);
            return buff;
        }
        /// <summary>
        /// Reads in the same order Serialize writes and advances the caller's offset, so a caller
        /// can go on reading after this record. Regs and both arrays must already exist, which the
        /// constructor ensures.
        /// </summary>
        public void Deserialize(byte[] buff,ref int offset)
        {
            Regs.Deserialize(buff,ref offset);
            Testovani.Assigner.AssignValue(ref TempSensorID, buff, ref offset);
            Testovani.Assigner.AssignValue(ref ConfDigitalSign, buff, ref offset);
        }
    }

    /// <summary>
    /// Fixed 112-byte layout: 16 bytes of header and integer fields (IdStruktury 2, HWNum 1, HWRev
    /// 1, NotUsed1 2, SerialNumber 4, SensorType 2, NotUsed2 2, Units 2). These are followed by 8
    /// bytes of OperRange, 8 of MeasRange, 6 of three UInt16 calibration fields, 68 of CalibCoef
    /// (17 floats), 2 of CoefFormat and 4 of NotUsed3 (16 + 8 + 8 + 6 + 68 + 2 + 4 = 112).
    /// </summary>
    public class FactoryConf
    {
        public readonly int size;
        /// <summary>
        /// Never set by the constructor, so a fresh instance serializes it as 0.
        /// </summary>
        public UInt16 IdStruktury;
        public byte HWNum;
        public byte HWRev;
        public byte[] NotUsed1 = new byte[2];
        public UInt32 SerialNumber;
        public UInt16 SensorType;
        public byte[] NotUsed2 = new byte[2];
        public UInt16 Units;
        public float[] OperRange;
        public float[] MeasRange;
        public UInt16 CalibResult;
        public UInt16 PrimaryOffsetGain;
        public UInt16 AuxOffsetGain;
        public float[] CalibCoef;
        public UInt16 CoefFormat;
        public byte[] NotUsed3=new byte[4];
        /// <summary>
        /// The three arguments go to SerialNumber, HWNum and HWRev. The range arrays get two values
        /// each (low, high), and all 17 calibration coefficients start at zero.
        /// </summary>
        public FactoryConf(uint vyr_c,byte ver_dps, byte revision)
        {
            size = 112;
            HWNum = ver_dps;
            HWRev = revision;
            SerialNumber = vyr_c;
            SensorType = 0x0010;   // NREL® RTD (2-wire NREL) 
            // Only bit 5 is set (0x0020).
            Units = 0b0000000000100000; // pouze jednotky
            OperRange = new float[2];
            OperRange[0] = -50.0f;
            OperRange[1] = 100.0f;
            MeasRange = new float[2];
            MeasRange[0] = -40.0f;
            MeasRange[1] = 70.0f;
            CalibResult = 0;
            PrimaryOffsetGain = 0;
            AuxOffsetGain = 0;
            // The array length, 17, fixes both the 68 bytes written and the count read back in
            // Deserialize.
            CalibCoef = new float[17];
            CalibCoef[0] = 0;
            CalibCoef[4] = 0;
            CoefFormat = 0;
        }
        /// <summary>
        /// Each value goes in through BitConverter, so multi-byte fields land in the machine's byte
        /// order. The reserved arrays are copied as is, keeping the layout at 112 bytes.
        /// </summary>
        public byte[] Serialize()
        {
            byte[] buff = new byte[size];
            int offset = 0;
            MyArray.ArrayToBuff(buff, BitConverter.GetBytes(IdStruktury), ref offset);
            buff[offset++] = HWNum;
            buff[offset++] = HWRev;
            MyArray.ArrayToBuff(buff, NotUsed1, ref offset);
            MyArray.ArrayToBuff(buff, BitConverter.GetBytes(SerialNumber), ref offset);
            MyArray.ArrayToBuff(buff, BitConverter.GetBytes(SensorType), ref offset);
            MyArray.ArrayToBuff(buff, NotUsed2, ref offset);
            MyArray.ArrayToBuff(buff, BitConverter.GetBytes(Units), ref offset);
            // The float arrays are written element by element; their lengths from the constructor
            // decide how much space they take.
            foreach (float val in OperRange) MyArray.ArrayToBuff(buff, BitConverter.GetBytes(val), ref offset);
            foreach (float val in MeasRange) MyArray.ArrayToBuff(buff, BitConverter.GetBytes(val), ref offset);
            MyArray.ArrayToBuff(buff, BitConverter.GetBytes(CalibResult), ref offset);
            MyArray.ArrayToBuff(buff, BitConverter.GetBytes(PrimaryOffsetGain), ref offset);
            MyArray.ArrayToBuff(buff, BitConverter.GetBytes(AuxOffsetGain), ref offset);

            foreach (float val in CalibCoef) MyArray.ArrayToBuff(buff, BitConverter.GetBytes(val), ref offset);
            MyArray.ArrayToBuff(buff, BitConverter.GetBytes(CoefFormat), ref offset);
            MyArray.ArrayToBuff(buff, NotUsed3, ref offset);
            return buff;
        }
        /// <summary>
        /// Mirrors Serialize field by field. The float loops use the existing array lengths, so the
        /// arrays must keep the sizes set by the constructor for the offsets to line up.
        /// </summary>
        public void Deserialize(byte[] buff, ref int offset)
        {
            Testovani.Assigner.AssignValue(ref IdStruktury, buff, ref offset);
            HWNum = buff[offset++];
            HWRev = buff[offset++];
            Testovani.Assigner.AssignValue(ref NotUsed1, buff, ref offset);
            Testovani.Assigner.AssignValue(ref SerialNumber, buff, ref offset);
            Testovani.Assigner.AssignValue(ref SensorType, buff, ref offset);
            Testovani.Assigner.AssignValue(ref NotUsed2, buff, ref offset);
            Testovani.Assigner.AssignValue(ref Units, buff, ref offset);

            for (int i = 0; i < OperRange.Length;i++ ) Testovani.Assigner.AssignValue(ref OperRange[i],buff,ref offset);
            for (int i = 0; i < MeasRange.Length; i++) Testovani.Assigner.AssignValue(ref MeasRange[i], buff, ref offset);
            Testovani.Assigner.AssignValue(ref CalibResult, buff, ref offset);
            Testovani.Assigner.AssignValue(ref PrimaryOffsetGain, buff, ref offset);
            Testovani.Assigner.AssignValue(ref AuxOffsetGain, buff, ref offset);

            for (int i = 0; i < CalibCoef.Length; i++) Testovani.Assigner.AssignValue(ref CalibCoef[i], buff, ref offset);
           
            Testovani.Assigner.AssignValue(ref CoefFormat, buff, ref offset);
            Testovani.Assigner.AssignValue(ref NotUsed3, buff, ref offset);
        }
    }

    /// <summary>
    /// 64-byte record made of the 10-byte ServiceConf, 22 reserved bytes and the 32-byte
    /// ConfDigitalSign (10 + 22 + 32 = 64).
    /// </summary>
    public class Service
    {
        public readonly int size;
        public ServiceConf Regs;
        public byte[] NotUsed;
        public byte[] ConfDigitalSign;
        public Service()
        {
            size = 64;
            Regs = new ServiceConf();
            NotUsed = new byte[22];
            ConfDigitalSign = new byte[32];
        }

        public byte[] Serialize()
        {
            byte[] buff = new byte[size];
            int offset = 0;
            MyArray.ArrayToBuff(buff, Regs.Serialize(), ref offset);
            MyArray.ArrayToBuff(buff, NotUsed, ref offset);
            MyArray.ArrayToBuff(buff, ConfDigitalSign, ref offset);
            return buff;
        }
        /// <summary>
        /// Like Factory.Deserialize, it reads the nested ServiceConf first and leaves the shared
        /// offset just past the signature.
        /// </summary>
        public void Deserialize(byte[] buff, ref int offset)
        {
            Regs.Deserialize(buff, ref offset);
            Testovani.Assigner.AssignValue(ref NotUsed, buff, ref offset);
            Testovani.Assigner.AssignValue(ref ConfDigitalSign, buff, ref offset);
        }
    }

    /// <summary>
    /// 10-byte layout: CRC16 (2 bytes), then OffsetTrim and SpanTrim (4 bytes each).
    /// </summary>
    public class ServiceConf
    {
        public readonly int size;
        /// <summary>
        /// Not computed in this class; Serialize writes whatever value it holds, which is 0 for a
        /// fresh instance.
        /// </summary>
        internal UInt16 CRC16;
        internal float OffsetTrim;
        internal float SpanTrim;
        public ServiceConf()
        {
            // The defaults, offset 0.0 and span 1.0, leave a value unchanged when applied as
            // offset plus span factor.
            size = 10;
            OffsetTrim = 0.0f;
            SpanTrim = 1.0f;
        }

        public byte[] Serialize()
        {
            byte[] buff = new byte[size];
            int offset = 0;
            MyArray.ArrayToBuff(buff, BitConverter.GetBytes(CRC16), ref offset);
            MyArray.ArrayToBuff(buff, BitConverter.GetBytes(OffsetTrim), ref offset);
            MyArray.ArrayToBuff(buff, BitConverter.GetBytes(SpanTrim), ref offset);
            return buff;
        }
        public void Deserialize(byte[] buff, ref int offset)
        {
            Testovani.Assigner.AssignValue(ref CRC16, buff, ref offset);
            Testovani.Assigner.AssignValue(ref OffsetTrim, buff, ref offset);
            Testovani.Assigner.AssignValue(ref SpanTrim, buff, ref offset);
        }
    }

    /// <summary>
    /// Holds the four structures of a module's memory image, each filled with defaults for the
    /// module type given to the constructor.
    /// </summary>
    public class WRITE_M24C01
    {
        internal TYP_MODULE_INFO typ_modulu;
        public T_moduleInfo_ID0 moduleInfo = new T_moduleInfo_ID0();
        public T_Battery battery = new T_Battery();
        public T_Battery_Duration batteryDuration = new T_Battery_Duration();
        public T_Battery_Const batteryConst = new T_Battery_Const();

        /// <summary>
        /// Each nested Default method runs here. Without them, StructSize stays 0 and the arrays
        /// stay null, so a later Serialize throws.
        /// </summary>
        public WRITE_M24C01(TYP_MODULE_INFO typ_modulu_pozadovany)
        {
            typ_modulu = typ_modulu_pozadovany;
            moduleInfo.T_moduleInfo_ID0_Default(typ_modulu_pozadovany);
            battery.T_Battery_Default();
            batteryDuration.T_Battery_Duration_Default();
            batteryConst.T_Battery_Const_Default(typ_modulu_pozadovany);
        }

        /// <summary>
        /// Only moduleInfo and batteryConst are compared. Different battery timestamps or durations
        /// therefore do not make two instances unequal.
        /// </summary>
        public bool IsEqual(WRITE_M24C01 eqClass)
        {
            if (moduleInfo.IsEqual(eqClass.moduleInfo) == false) return false;
            if (batteryConst.IsEqual(eqClass.batteryConst) == false) return false;
            return true;
        }

        /// <summary>
        /// Module identification record of 48 bytes (structure ID 0) or 52 bytes (structure ID 1),
        /// closed by a checksum.
        /// </summary>
        public struct T_moduleInfo_ID0
        {
            public byte sizeB;              //offset= 0 value = 48
            public byte structID;           //offset= 1	value = 0 
            public UInt16 moduleID;          //offset= 2	value = 0x8005 
            public byte[] moduleName;   //offset= 4	value[12] = "H15-M2310"
            public byte[] customersMod; //offset=16 value[12] = "0014"
            public UInt32 serialNo;         //offset= 28
            public UInt16 PCBver;           //offset= 32
            public float moduleDailyChrg;   //offset= 36
            public float moduleChrgPerSec;  //offset= 40;
            public UInt16 CheckSum;         //offset=46
            /// <summary>
            /// Expected serialized length; Serialize throws when the written byte count differs
            /// from it.
            /// </summary>
            private byte StructSize;

            // pomocne
            public byte AdrModul;
            /// <summary>
            /// AdrModul and AdrHeslo are not written by Serialize or read by Deserialize.
            /// </summary>
            public UInt16 AdrHeslo;   //output only

            /// <summary>
            /// Takes the first ConstantsNV entry whose moduleTyp matches, searching device
            /// batteries, then modem batteries, then module EEPROM entries. First throws
            /// InvalidOperationException when nothing matches. The name arrays are cloned, so later
            /// edits do not change the shared table entry.
            /// </summary>
            public void T_moduleInfo_ID0_Default(TYP_MODULE_INFO typ_modulu)
            {
                VLASTNOSTIBATERII typ_modulu_pozadovany = ConstantsNV.batteriesDevice.Concat(ConstantsNV.batteriesModem).Concat(ConstantsNV.modulEEPROM).Where(m => m.moduleTyp == typ_modulu).First();

                // Starts from the 48-byte, structure ID 0 layout; the switch below may change it
                // to 52 bytes and ID 1.
                StructSize = 48;

                CheckSum = 0;
                sizeB = StructSize;
                structID = 0;
                serialNo = 0;
                PCBver = 0;
                AdrHeslo = 0;

                moduleID = typ_modulu_pozadovany.moduleID;
                AdrModul = typ_modulu_pozadovany.moduleAdr;
                moduleName = (byte[])typ_modulu_pozadovany.moduleNameRaw.Clone();
                customersMod = (byte[])typ_modulu_pozadovany.info.customersModRaw.Clone();
                moduleDailyChrg = typ_modulu_pozadovany.info.moduleDailyChrg;
                moduleChrgPerSec = typ_modulu_pozadovany.info.moduleChrgPerSec;

                // The multi-module variants get AdrHeslo 0x00BE, and the relay and LF modules get
                // 0x0176. BDM and any type numbered 81 to 94 switch to the 52-byte structure ID 1.
                // GSM and Ethernet keep the defaults.
                switch (typ_modulu)
                {
                    case TYP_MODULE_INFO.modMulti://H17-M10402 Digital IFA
                    case TYP_MODULE_INFO.modMultiMIFA:
                    case TYP_MODULE_INFO.modMultiMDA:
                        AdrHeslo = 0x00BE;
                        break;
                    case TYP_MODULE_INFO.modRelee://H15-M2030 Digital IFA
                    case TYP_MODULE_INFO.modLF://H21-M2030 Digital IFA
                        AdrHeslo = 0x0176;
                        break;
                    case TYP_MODULE_INFO.modBDM:
                        this.sizeB = this.StructSize = 52;
                        structID = 1;
                        break;
                    case TYP_MODULE_INFO.modGSMrxtx:
                        break;
                    case TYP_MODULE_INFO.modEth:
                        break;
                    default:
                        // moduly se strukturou ID 1
                        if ((int)typ_modulu >= 81 && (int)typ_modulu <= 94)
                        {
                            this.sizeB = this.StructSize = 52;
                            structID = 1;
                        }
                        break;
                }
            }

            /// <summary>
            /// Compares sizes, IDs, PCB version, both charge values and serial number. Names,
            /// customersMod, CheckSum and the address fields are ignored. Floats are compared
            /// exactly, so a NaN charge makes the result false.
            /// </summary>
            public bool IsEqual(T_moduleInfo_ID0 eqStruct)
            {
                if (eqStruct.StructSize != this.StructSize) return false;
                if (eqStruct.sizeB != this.sizeB) return false;
                if (eqStruct.structID != this.structID) return false;
                if (eqStruct.moduleID != this.moduleID) return false;
                if (eqStruct.PCBver != this.PCBver) return false;
                if (eqStruct.moduleDailyChrg != this.moduleDailyChrg) return false;
                if (eqStruct.moduleChrgPerSec != this.moduleChrgPerSec) return false;
                if (eqStruct.serialNo != this.serialNo) return false;
                return true;
            }

            /// <summary>
            /// StructSize is private and Deserialize does not touch it, so this returns the value
            /// from T_moduleInfo_ID0_Default, or 0 if that never ran.
            /// </summary>
            public byte GetStructSize()
            {
                return StructSize;
            }

            public string moduleNameStr
            {
                get
                {
                    // A null array gives an empty string. Trailing and leading NUL bytes and
                    // spaces are cut, so "H15-M2310" padded with zeros comes back as "H15-M2310".
                    return Encoding.UTF8.GetString(this.moduleName ?? new byte[] { }).Trim('\0', ' ');
                }
            }
            public string customersModStr
            {
                get
                {
                    return Encoding.UTF8.GetString(this.customersMod ?? new byte[] { }).Trim('\0', ' ');
                }
            }
            /// <summary>
            /// Last character of the trimmed customer modification text, for example '4' from
            /// "0014", or a space when the text is empty.
            /// </summary>
            public char Modifikace
            {
                get
                {
                    string s = customersModStr;
                    if (string.IsNullOrEmpty(s)) return ' ';
                    else return s.Last();
                }
            }
            public string CisloModifikace
            {
                get
                {
                    // Returns the last space-separated part; for example "X 0014" gives "0014",
                    // and text with no spaces comes back whole.
                    string[] splitted = customersModStr.Split(' ');
                    if (splitted.Length == 0) return "...";
                    else return splitted.Last();
                }
            }
            public override string ToString()
            {
                // moduleID is printed as four uppercase hex digits, for example "8005, S/N = 0,
                // H15-M2310, (0014)".
                return moduleID.ToString("X4") + ", S/N = " + serialNo + ", " + moduleNameStr + ", (" + customersModStr + ")";
            }



            #region Pro čtení
            /// <summary>
            /// Reads from position index of Buff and then writes the new stream position back. This
            /// lets the caller continue right after this record.
            /// </summary>
            public void Deserialize(byte[] Buff, ref int index)
            {
                MemoryStream ms = new MemoryStream(Buff);
                ms.Position = index;
                Deserialize(ms);
                index = (int)ms.Position;
            }

            public void Deserialize(byte[] Buff)
            {
                Deserialize(new MemoryStream(Buff));
            }

            /// <summary>
            /// moduleName must already hold an array, for example from T_moduleInfo_ID0_Default,
            /// because its length sets how many bytes are read for the name fields. The stored
            /// CheckSum is taken as read and is not recomputed or checked. StructSize is left
            /// unchanged.
            /// </summary>
            public void Deserialize(MemoryStream memStream)
            {
                BinaryReader br = new BinaryReader(memStream);

                //vzhledem k větším délkám nutno bajty přečíst samostatně
                sizeB = br.ReadByte();
                structID = br.ReadByte();
                moduleID = br.ReadUInt16();
                moduleName = br.ReadBytes(moduleName.Length);
                customersMod = br.ReadBytes(moduleName.Length);
                serialNo = br.ReadUInt32();
                PCBver = br.ReadUInt16();
                moduleDailyChrg = br.ReadSingle();
                // The 4-byte moduleChrgPerSec is present only for these two module IDs, so the
                // record is 4 bytes longer for them.
                if (moduleID == 0x9005 || moduleID == 0x9008) // m24 a m10402
                {
                    moduleChrgPerSec = br.ReadSingle();
                }
                CheckSum = br.ReadUInt16();
                MonitorPrint("Deserialize");
            }

            /// <summary>
            /// The writer stores multi-byte values little-endian and writes the name arrays as raw
            /// bytes with no length prefix. The fixed fields take 16 bytes, so without
            /// moduleChrgPerSec the two name arrays must total 32 bytes to reach 48. With the extra
            /// 4 bytes they must again total 32 to reach 52.
            /// </summary>
            public byte[] Serialize()
            {
                MemoryStream memStream = new MemoryStream();
                BinaryWriter bw = new BinaryWriter(memStream);


                bw.Write(sizeB);
                bw.Write(structID);
                bw.Write(moduleID);
                bw.Write(moduleName);//modulo_SW
                bw.Write(customersMod);

                bw.Write(serialNo);
                bw.Write(PCBver);
                bw.Write(moduleDailyChrg);

                if (moduleID == 0x9005 || moduleID == 0x9008) // m24 a m10402
                {
                    bw.Write(moduleChrgPerSec);
                }

                // The checksum covers every byte written so far. It is stored in the struct and
                // then appended as the final 2 bytes.
                CheckSum = Modbus.CRCModbus(memStream.ToArray(), (int)memStream.Position);

                bw.Write(CheckSum);

                // The length check runs after the checksum is written, so it counts the whole
                // record.
                if (memStream.Position != StructSize) throw new Exception(Testovani.Properties.Resources.T_moduleInfo_struct);
                MonitorPrint("Serialize");
                return memStream.ToArray();
            }

            /// <summary>
            /// Serialize and Deserialize both call this, so every read or write of the record also
            /// logs its fields.
            /// </summary>
            public void MonitorPrint(string nadpis)
            {
                Testovani.Testy.monitor("\n"+nadpis+":\r\n");
                Testovani.Testy.monitor(string.Format("sizeB:{0}\r\n",sizeB));
                Testovani.Testy.monitor(string.Format("structID:{0}\r\n",structID));
                Testovani.Testy.monitor(string.Format("moduleID:0x{0:X4}\r\n", moduleID));
                Testovani.Testy.monitor("moduleName:"+moduleNameStr+"\r\n");
                Testovani.Testy.monitor("\r\ncustomersMod:"+customersModStr+"\r\n");
                Testovani.Testy.monitor(string.Format("\r\nserialNo:{0}\r\n",serialNo));
                Testovani.Testy.monitor(string.Format("PCBver:{0}\r\n",PCBver));
                Testovani.Testy.monitor(string.Format("moduleDailyChrg:{0}\r\n",moduleDailyChrg));
                Testovani.Testy.monitor(string.Format("moduleChrgPerSec:{0}\r\n",moduleChrgPerSec));
                Testovani.Testy.monitor(string.Format("CheckSum:0x{0:X4}\r\n",CheckSum));
            }
            #endregion
        }

        /// <summary>
        /// 11-byte battery record: six timestamp bytes, battery type 1, Spotreba 2, PocetRepasi 1,
        /// then a 1-byte checksum (6 + 1 + 2 + 1 + 1 = 11).
        /// </summary>
        public struct T_Battery
        {
            public byte second;
            public byte minute;
            public byte hour;
            public byte day;
            public byte month;
            public byte year;
            public byte TypBaterie;
            public UInt16 Spotreba;
            public byte PocetRepasi;
            public byte CheckSum;
            public byte StructSize;

            /// <summary>
            /// Stamps the record with the local clock at call time and zeroes the counters. It must
            /// run before Serialize, because it sets StructSize.
            /// </summary>
            public void T_Battery_Default()
            {
                StructSize = 11;
                DateTime dateTime = DateTime.Now;
                second = (byte)dateTime.Second;
                minute = (byte)dateTime.Minute;
                hour = (byte)dateTime.Hour;
                day = (byte)dateTime.Day;
                month = (byte)dateTime.Month;
                // Keeps only the last two digits of the year, so it fits in one byte.
                year = (byte)(dateTime.Year % 100);
                TypBaterie = 0xCC;//konfigurační bajt (0xCC - PLT253450, 0xCA - PLT233450)
                Spotreba = 0;
                PocetRepasi = 0;
                CheckSum = 0;
            }

            public byte GetStructSize()
            {
                return StructSize;
            }
            #region Pro čtení

            /// <summary>
            /// Reads from the start of Buff. StructSize is not set, and the stored checksum is not
            /// checked against the data.
            /// </summary>
            public void Deserialize(byte[] Buff)
            {
                BinaryReader br = new BinaryReader(new MemoryStream(Buff));

                //vzhledem k větším délkám nutno bajty přečíst samostatně
                second = br.ReadByte();
                minute = br.ReadByte();
                hour = br.ReadByte();
                day = br.ReadByte();
                month = br.ReadByte();
                year = br.ReadByte();
                TypBaterie = br.ReadByte();
                Spotreba = br.ReadUInt16();
                PocetRepasi = br.ReadByte();
                CheckSum = br.ReadByte();
            }

            public byte[] Serialize()
            {
                MemoryStream memStream = new MemoryStream();
                BinaryWriter bw = new BinaryWriter(memStream);
                bw.Write(second);
                bw.Write(minute);
                bw.Write(hour);
                bw.Write(day);
                bw.Write(month);
                bw.Write(year);
                bw.Write(TypBaterie);
                bw.Write(Spotreba);
                bw.Write(PocetRepasi);
                // Checksum is the low byte of the sum of the 10 bytes before it. For example, a
                // byte sum of 300 gives 300 mod 256 = 44.
                CheckSum = (byte)memStream.ToArray().Sum(b => (int)b);
                bw.Write(CheckSum);
                // Throws unless StructSize is 11; a struct that never ran T_Battery_Default has 0
                // there.
                if (memStream.Position != StructSize) throw new Exception(Testovani.Properties.Resources.T_Batterry_Default_struct);
                return memStream.ToArray();
            }
            #endregion
        }

        /// <summary>
        /// 8-byte record: a 32-bit duration followed by its bitwise complement as a check value.
        /// </summary>
        public struct T_Battery_Duration
        {
            public UInt32 duration;
            public UInt32 CheckSum;
            public byte StructSize;

            public void T_Battery_Duration_Default()
            {
                StructSize = 8;

                duration = 0;
                CheckSum = 0;
            }

            public byte GetStructSize()
            {
                return StructSize;
            }

            #region Pro čtení

            /// <summary>
            /// Reads both values from the start of Buff without checking that CheckSum is the
            /// complement of duration.
            /// </summary>
            public void Deserialize(byte[] Buff)
            {
                BinaryReader br = new BinaryReader(new MemoryStream(Buff));

                //vzhledem k větším délkám nutno bajty přečíst samostatně
                duration = br.ReadUInt32();
                CheckSum = br.ReadUInt32();
            }

            public byte[] Serialize()
            {
                MemoryStream memStream = new MemoryStream();
                BinaryWriter bw = new BinaryWriter(memStream);

                // For example, duration 5 gives CheckSum 0xFFFFFFFA, and a duration of 0 gives
                // 0xFFFFFFFF.
                CheckSum = ~duration;
                bw.Write(duration);
                bw.Write(CheckSum);
                if (memStream.Position != StructSize) throw new Exception(Testovani.Properties.Resources.T_Battery_Duration_struct);
                return memStream.ToArray();
            }
            #endregion
        }

        /// <summary>
        /// 42-byte battery constants record: five floats and batConstReg (24 bytes), four reserved
        /// floats (16 bytes), then a 2-byte CRC (24 + 16 + 2 = 42).
        /// </summary>
        public struct T_Battery_Const
        {
            public float maxCapacity;
            public float batVoltageWarning;
            public float batVoltageError;
            public float batVoltageFactor;
            public float batNomVoltage;
            public uint batConstReg;
            public float[] reserved;
            public ushort CheckSum;
            private byte StructSize;
            public long Position;//pouze pro výpis

            /// <summary>
            /// Sets the size and a four-element zero reserved array, then copies the battery values
            /// from the same ConstantsNV lookup as T_moduleInfo_ID0_Default. It throws when the
            /// type has no entry.
            /// </summary>
            public void T_Battery_Const_Default(TYP_MODULE_INFO typ_modulu)
            {
                StructSize = 42;

                CheckSum = 0;
                reserved = new float[4];
                reserved.Initialize();

                VLASTNOSTIBATERII typ_modulu_pozadovany = ConstantsNV.batteriesDevice.Concat(ConstantsNV.batteriesModem).Concat(ConstantsNV.modulEEPROM).Where(m => m.moduleTyp == typ_modulu).First();

                maxCapacity = typ_modulu_pozadovany.info.maxCapacity;
                batVoltageWarning = typ_modulu_pozadovany.info.batVoltageWarning;
                batVoltageError = typ_modulu_pozadovany.info.batVoltageError;
                batVoltageFactor = typ_modulu_pozadovany.info.batVoltageFactor;
                batNomVoltage = typ_modulu_pozadovany.info.batNomVoltage;
                batConstReg = typ_modulu_pozadovany.info.batConstReg;
            }

            public byte GetStructSize()
            {
                return StructSize;
            }

            /// <summary>
            /// Compares StructSize and the six battery values exactly. The reserved floats and
            /// CheckSum are not compared.
            /// </summary>
            public bool IsEqual(T_Battery_Const eqStruct)
            {
                if (eqStruct.StructSize != this.StructSize) return false;
                if (eqStruct.maxCapacity != this.maxCapacity) return false;
                if (eqStruct.batVoltageWarning != this.batVoltageWarning) return false;
                if (eqStruct.batVoltageError != this.batVoltageError) return false;
                if (eqStruct.batVoltageFactor != this.batVoltageFactor) return false;
                if (eqStruct.batNomVoltage != this.batNomVoltage) return false;
                if (eqStruct.batConstReg != this.batConstReg) return false;
                return true;
            }

            #region Pro čtení

            /// <summary>
            /// The reserved array must already exist, because its length sets how many floats are
            /// read. Position ends at 42 when Buff starts with a full record. The checksum is read
            /// but not checked.
            /// </summary>
            public void Deserialize(byte[] Buff)
            {
                BinaryReader br = new BinaryReader(new MemoryStream(Buff));

                maxCapacity = br.ReadSingle();
                batVoltageWarning = br.ReadSingle();
                batVoltageError = br.ReadSingle();
                batVoltageFactor = br.ReadSingle();
                batNomVoltage = br.ReadSingle();
                batConstReg = br.ReadUInt32();
                for (int i = 0; i < reserved.Length; i++) reserved[i] = br.ReadSingle();
                CheckSum = br.ReadUInt16();
                Position = br.BaseStream.Position;
                MonitorPrint("Deserialize");
            }

            /// <summary>
            /// The CRC covers the first 40 bytes, and appending it brings the record to 42. Any
            /// other reserved length makes the size check throw.
            /// </summary>
            public byte[] Serialize()
            {
                MemoryStream memStream = new MemoryStream();
                BinaryWriter bw = new BinaryWriter(memStream);


                bw.Write(maxCapacity);
                bw.Write(batVoltageWarning);
                bw.Write(batVoltageError);
                bw.Write(batVoltageFactor);
                bw.Write(batNomVoltage);
                bw.Write(batConstReg);
                for (int i = 0; i < reserved.Length; i++) bw.Write(reserved[i]);

                CheckSum = Modbus.CRCModbus(memStream.ToArray(), (int)memStream.Position);

                bw.Write(CheckSum);

                if (memStream.Position != StructSize) throw new Exception(Testovani.Properties.Resources.T_Battery_Const_struct);
                Position = memStream.Position;

                MonitorPrint("Serialize");
                return memStream.ToArray();
            }

            /// <summary>
            /// Logs the battery values and checksum; the reserved floats and Position are not
            /// printed.
            /// </summary>
            public void MonitorPrint(string nadpis)
            {
                Testovani.Testy.monitor("\n" + nadpis + ":\r\n");
                Testovani.Testy.monitor(string.Format("maxCapacity:{0}\r\n", maxCapacity));
                Testovani.Testy.monitor(string.Format("batVoltageWarning:{0}\r\n", batVoltageWarning));
                Testovani.Testy.monitor(string.Format("batVoltageError:{0}\r\n", batVoltageError));
                Testovani.Testy.monitor(string.Format("batVoltageFactor:{0}\r\n", batVoltageFactor));
                Testovani.Testy.monitor(string.Format("batNomVoltage:{0}\r\n", batNomVoltage));
                Testovani.Testy.monitor(string.Format("batConstReg:{0}\r\n", batConstReg));
                Testovani.Testy.monitor(string.Format("CheckSum:0x{0:X4}\r\n", CheckSum));
            }
            #endregion
        }
    }
}
