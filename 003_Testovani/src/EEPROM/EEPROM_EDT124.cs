/*
 * Builds and converts a device EEPROM image made of three consecutive blocks: an ID block, a
 * factory block and a service block. The three sensor subclasses rebuild the blocks with their
 * serial number, electronics version and sensor ID, a sensor-specific number passed to Factory,
 * and two calibration coefficients. They then recompute the CRC. ComputeCRC stores a Modbus CRC
 * over the factory registers and the two service trims into the service registers, so it must run
 * after any change to those values. Serialize concatenates the blocks in ID, factory, service
 * order, and Deserialize reads them back in that same order through one shared offset.
 */
using System;
using System.Text;
using Testovani;
using Myarray;
using MODBUS;

namespace EEPROM
{
    /// <summary>
    /// The three subclasses differ only in the third Factory argument (11, 13, 14) and the values
    /// put into coefficients 0 and 4.
    /// </summary>
    public class EEPROM_EDT124_SI7050 : EEPROM_EDT124
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="vyr_c">Vyrobni cislo</param>
        /// <param name="ver_dps">Verze elektroniky(ID)</param>
        /// <param name="tempSensorID">Hodnota ID teplotniho cipu</param>
        public EEPROM_EDT124_SI7050(UInt32 vyr_c, Byte ver_dps, UInt64 tempSensorID)
            : base()
        {
            // base() has already built default blocks; they are replaced so Factory receives the
            // real serial number, version and sensor ID, and size is recomputed from the new
            // blocks.
            id = new ID();
            factory = new Factory(vyr_c, ver_dps, 11, tempSensorID);
            service = new Service();
            size = id.size + factory.size + service.size;

            // Coefficients are set before ComputeCRC so the stored CRC covers them; changing any
            // of them later needs another ComputeCRC call.
            factory.Regs.CalibCoef[0] = 1376.235F;
            factory.Regs.CalibCoef[4] = 1.1714488F;

            this.ComputeCRC();
        }
    }

    public class EEPROM_EDT124_STS3X : EEPROM_EDT124
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="vyr_c">Vyrobni cislo</param>
        /// <param name="ver_dps">Verze elektroniky(ID)</param>
        /// <param name="tempSensorID">Hodnota ID teplotniho cipu</param>
        public EEPROM_EDT124_STS3X(UInt32 vyr_c, Byte ver_dps, UInt64 tempSensorID)
            : base()
        {
            id = new ID();
            // Same sequence as the SI7050 image, with 13 as the Factory type argument and its own
            // coefficient pair below.
            factory = new Factory(vyr_c, ver_dps, 13, tempSensorID);
            service = new Service();
            size = id.size + factory.size + service.size;

            factory.Regs.CalibCoef[0] = 2184.5F;
            factory.Regs.CalibCoef[4] = 1.1666666F;

            this.ComputeCRC();
        }
    }

    public class EEPROM_EDT124_TSYS03 : EEPROM_EDT124
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="vyr_c">Vyrobni cislo</param>
        /// <param name="ver_dps">Verze elektroniky(ID)</param>
        /// <param name="tempSensorID">Hodnota ID teplotniho cipu</param>
        public EEPROM_EDT124_TSYS03(UInt32 vyr_c, Byte ver_dps, UInt64 tempSensorID)
            : base()
        {
            id = new ID();
            // Same sequence again, with 14 as the Factory type argument.
            factory = new Factory(vyr_c, ver_dps, 14, tempSensorID);
            service = new Service();
            size = id.size + factory.size + service.size;

            factory.Regs.CalibCoef[0] = 4369.0F;
            factory.Regs.CalibCoef[4] = 1.1F;

            this.ComputeCRC();
        }
    }

    public class EEPROM_EDT124
    {
        public int size;
        public ID id;
        public Factory factory;
        public Service service;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public EEPROM_EDT124()
        {
            id = new ID();
            factory = new Factory(0, 0, 0, 0);
            service = new Service();

            // ComputeCRC does not read size, so computing size afterwards is harmless here.
            this.ComputeCRC();
            size = id.size + factory.size + service.size;
        }

        public void ComputeCRC()
        {
            // The scratch buffer starts zeroed; any bytes the three writes leave unfilled stay
            // zero and still enter the CRC, because temp.Length is passed rather than ofs.
            byte[] temp = new byte[120];
            int ofs = 0;
            MyArray.ArrayToBuff(temp, this.factory.Regs.Serialize(), ref ofs);
            MyArray.ArrayToBuff(temp, BitConverter.GetBytes(this.service.Regs.OffsetTrim), ref ofs);
            MyArray.ArrayToBuff(temp, BitConverter.GetBytes(this.service.Regs.SpanTrim), ref ofs);

            // The CRC lands in the service registers, so a Serialize after this call emits it with
            // the image.
            this.service.Regs.CRC16 = Modbus.CRCModbus(temp, temp.Length);
        }

        public Byte[] Serialize()
        {
            // The buffer length comes from size, which must equal the sum of the three block
            // sizes.
            Byte[] buff = new byte[size];
            int ofs = 0;
            MyArray.ArrayToBuff(buff, this.id.Serialize(), ref ofs);
            MyArray.ArrayToBuff(buff, this.factory.Serialize(), ref ofs);
            MyArray.ArrayToBuff(buff, this.service.Serialize(), ref ofs);

            return buff;
        }

        public void Deserialize(Byte[] buff)
        {
            // The offset is passed by reference so each block continues where the previous one
            // stopped; the stored CRC16 is read as is and is not compared here.
            int ofs = 0;
            id.Deserialize(buff, ref ofs);
            factory.Deserialize(buff, ref ofs);
            service.Deserialize(buff, ref ofs);
        }
    }

    public class ID
    {
        public readonly int size;
        internal UInt16 DataFrameID;
        internal Byte[] NotUsed = new Byte[30];      //Currently not used

        /// <summary>
        /// Construktor
        /// </summary>
        public ID()
        {
            // 32 bytes: 2 for DataFrameID plus the 30 reserved bytes.
            size = 32;
            DataFrameID = 1;
        }

        /// <summary>
        /// Serialize class
        /// </summary>
        /// <returns></returns>
        public byte[] Serialize()
        {
            Byte[] temp = new Byte[this.size];
            int offset = 0;
            // BitConverter writes the two bytes of DataFrameID in host byte order.
            MyArray.ArrayToBuff(temp, BitConverter.GetBytes(this.DataFrameID), ref offset);
            MyArray.ArrayToBuff(temp, this.NotUsed, ref offset);
            return temp;
        }

        /// <summary>
        /// Deserialize class
        /// </summary>
        /// <param name="buff"></param>
        /// <param name="offset"></param>
        public void Deserialize(Byte[] buff, ref int offset)
        {
            Assigner.AssignValue(ref DataFrameID, buff, ref offset);
            Assigner.AssignValue(ref NotUsed, buff, ref offset);
        }
    }
}
