/*
 * Fixed-layout records for small EEPROM chips, each class holding field values and copying them to
 * or from a byte buffer at a caller-given offset. Serialize zeroes StructSize bytes at the offset,
 * writes the fields in order with BitConverter in machine byte order, then stores a
 * Pelmelio.CRCSum result as the record's last byte and in CheckSum. Deserialize reads the same
 * order back, taking the stored checksum as it is without recomputing it. IsEqual compares
 * StructSize, CheckSum and the data fields it lists, and throws if given null.
 */
using System;
using System.Linq;
using System.Text;
using PELMELIO;

namespace EEPROM
{
	#region WRITE_DS2436
	/// <summary>
	/// Layout is 16 bytes, matching StructSize: VyrobniCislo (4), VerzeHW (1), DatumInicializace
	/// (6), free (4), CheckSum (1).
	/// </summary>
	public class WRITE_DS2436
	{
		public uint VyrobniCislo = 0;
		public byte VerzeHW = 0; 
		public byte[] DatumInicializace;
		public uint free = 0;

		public byte CheckSum = 0;
		public byte StructSize = 16;

		public WRITE_DS2436()
		{
			DatumInicializace = new byte[6];
		}

		/// <summary>
		/// free is read and written but is not part of this comparison.
		/// </summary>
		public bool IsEqual(WRITE_DS2436 eqClass)
		{
			if (eqClass.StructSize != StructSize)
				return false;
			if (eqClass.CheckSum != CheckSum)
				return false;
			if (eqClass.VyrobniCislo != VyrobniCislo)
				return false;
			if (eqClass.VerzeHW != VerzeHW)
				return false;
			if (!eqClass.DatumInicializace.SequenceEqual(DatumInicializace))
				return false;
			return true;
		}

		/// <summary>
		/// Buff must hold 16 bytes from Offset; otherwise BitConverter or Buffer.BlockCopy throws
		/// partway through, leaving earlier fields already overwritten.
		/// </summary>
		public void Deserialize(byte[] Buff, int Offset)
		{
			VyrobniCislo = BitConverter.ToUInt32(Buff, Offset);
			Offset += 4;

			VerzeHW = Buff[Offset++];

			Buffer.BlockCopy(Buff, Offset, DatumInicializace, 0, DatumInicializace.Length);
			Offset += DatumInicializace.Length;

			free = BitConverter.ToUInt32(Buff, Offset);
			Offset += 4;

			CheckSum = Buff[Offset++];
		}

		public void Serialize(byte[] Buff, int Offset)
		{
			Array.Clear(Buff, Offset, StructSize);

			Buffer.BlockCopy(BitConverter.GetBytes(VyrobniCislo), 0, Buff, Offset, 4);
			Offset += 4;

			// Only the first of the short's two bytes is copied; on a little-endian machine that
			// byte is the VerzeHW value itself.
			Buffer.BlockCopy(BitConverter.GetBytes((short)VerzeHW), 0, Buff, Offset, 1);
			Offset++;

			Buffer.BlockCopy(DatumInicializace, 0, Buff, Offset, DatumInicializace.Length);
			Offset += DatumInicializace.Length;

			Buffer.BlockCopy(BitConverter.GetBytes(free), 0, Buff, Offset, 4);
			Offset += 4;

			// Offset is now start+15, so Offset-(StructSize-1) is the record start: with Offset 0
			// it is 15-15 = 0, and the checksum lands at index 15, the last byte. Because CheckSum
			// is also assigned, IsEqual after Serialize uses the fresh value.
			CheckSum = Pelmelio.CRCSum(Buff, Offset - (StructSize - 1), Offset);
			Buff[Offset++] = CheckSum;
		}

	}
	#endregion

	#region WRITE_DS2756_EEPROM_1
	/// <summary>
	/// Layout is 16 bytes: VyrobniCislo (4), VerzeHW (1), DatumInicializace (6), StopMod (1),
	/// Spotreba (2), PocetRepasi (1), CheckSum (1).
	/// </summary>
	public class WRITE_DS2756_EEPROM_1
	{
		public uint VyrobniCislo = 0;
		public byte VerzeHW = 0;
		public byte[] DatumInicializace;
		public byte StopMod = 0;
		public ushort Spotreba = 0;
		public byte PocetRepasi = 0;
		public DateTime DatCasInic;

		public byte CheckSum = 0;
		public byte StructSize = 16;

		public WRITE_DS2756_EEPROM_1()
		{
			DatumInicializace = new byte[6];
		}

		/// <summary>
		/// DatCasInic is not compared; the date is compared only through its six raw bytes.
		/// </summary>
		public bool IsEqual(WRITE_DS2756_EEPROM_1 eqClass)
		{
			if (eqClass.StructSize != StructSize)
				return false;
			if (eqClass.CheckSum != CheckSum)
				return false;
			if (eqClass.VyrobniCislo != VyrobniCislo)
				return false;
			if (eqClass.VerzeHW != VerzeHW)
				return false;
			if (!eqClass.DatumInicializace.SequenceEqual(DatumInicializace))
				return false;
			if (eqClass.StopMod != StopMod)
				return false;
			if (eqClass.Spotreba != Spotreba)
				return false;
			if (eqClass.PocetRepasi != PocetRepasi)
				return false;

			return true;
		}
    
		public void Deserialize(byte[] Buff, int Offset)
		{
			VyrobniCislo = BitConverter.ToUInt32(Buff, Offset);
			Offset += 4;
			VerzeHW = Buff[Offset++];

			Buffer.BlockCopy(Buff, Offset, DatumInicializace, 0, DatumInicializace.Length);
			Offset += DatumInicializace.Length;

			// DatCasInic is derived from the raw bytes just read, so after a read the two describe
			// the same stored date.
			DatCasInic = new Telves.Comms.Core.DataFabric.DATETIMEFabric(DatumInicializace, 0).GetDateTime();

			StopMod = Buff[Offset++];
			Spotreba = BitConverter.ToUInt16(Buff, Offset);
			Offset += 2;
			PocetRepasi = Buff[Offset++];

			CheckSum = Buff[Offset++];
		}

		public void Serialize(byte[] Buff, int Offset)
		{
			Array.Clear(Buff, Offset, StructSize);
      
			Buffer.BlockCopy(BitConverter.GetBytes(VyrobniCislo), 0, Buff, Offset, 4);
			Offset += 4;

			Buff[Offset++] = VerzeHW;

			int n = 0;
			// DatCasInic is handed to Pelmelio.SetDateTime together with DatumInicializace and
			// index 0 right before that array is copied into Buff, so the written date depends on
			// DatCasInic and not only on the array.
			Pelmelio.SetDateTime(DatumInicializace, ref n, DatCasInic);

			Buffer.BlockCopy(DatumInicializace, 0, Buff, Offset, DatumInicializace.Length);
			Offset += DatumInicializace.Length;

			Buff[Offset++] = StopMod;

			Buffer.BlockCopy(BitConverter.GetBytes(Spotreba), 0, Buff, Offset, 2);
			Offset += 2;

			Buff[Offset++] = PocetRepasi;

			// Ten data bytes plus the six date bytes put Offset at start+15, and 15-(16-1) gives
			// the record start again.
			CheckSum = Pelmelio.CRCSum(Buff, Offset - (StructSize - 1), Offset);
			Buff[Offset++] = CheckSum;
		}

	}
	#endregion

	#region WRITE_DS2756_EEPROM_2
	/// <summary>
	/// Layout is 15 bytes: MaxCapacity (4, float), SelfDischargeCurrentDaily (2), batVoltageWarning
	/// (4, float), batVoltageError (4, float), CheckSum (1).
	/// </summary>
	public class WRITE_DS2756_EEPROM_2
	{
		public float MaxCapacity = 0;
		public ushort SelfDischargeCurrentDaily = 0; //nA/day
		public float batVoltageWarning = 0;
		public float batVoltageError = 0; 

		public byte CheckSum = 0;
		public byte StructSize = 15;
		public WRITE_DS2756_EEPROM_2(){}
    
		/// <summary>
		/// Floats are compared exactly, so a NaN in any of them makes two records unequal even when
		/// their bytes match.
		/// </summary>
		public bool IsEqual(WRITE_DS2756_EEPROM_2 eqClass)
		{
			if (eqClass.StructSize != StructSize)
				return false;
			if (eqClass.CheckSum != CheckSum)
				return false;
			if (eqClass.MaxCapacity != MaxCapacity)
				return false;
			if (eqClass.SelfDischargeCurrentDaily != SelfDischargeCurrentDaily)
				return false;
			if (eqClass.batVoltageWarning != batVoltageWarning)
				return false;
			if (eqClass.batVoltageError != batVoltageError)
				return false;
			return true;
		}
    
		public void Deserialize(byte[] Buff, int Offset)
		{
			MaxCapacity = BitConverter.ToSingle(Buff, Offset);
			Offset += 4;
      
			SelfDischargeCurrentDaily = BitConverter.ToUInt16(Buff, Offset);
			Offset += 2;
      
			batVoltageWarning = BitConverter.ToSingle(Buff, Offset);
			Offset += 4;
      
			batVoltageError = BitConverter.ToSingle(Buff, Offset);
			Offset += 4;
      
			CheckSum = Buff[Offset++];
		}

		public void Serialize(byte[] Buff, int Offset)
		{
			Array.Clear(Buff, Offset, StructSize);
      
			Buffer.BlockCopy(BitConverter.GetBytes(MaxCapacity), 0, Buff, Offset, 4);
			Offset += 4;

			Buffer.BlockCopy(BitConverter.GetBytes(SelfDischargeCurrentDaily), 0, Buff, Offset, 2);
			Offset += 2;

			Buffer.BlockCopy(BitConverter.GetBytes(batVoltageWarning), 0, Buff, Offset, 4);
			Offset += 4;

			Buffer.BlockCopy(BitConverter.GetBytes(batVoltageError), 0, Buff, Offset, 4);
			Offset += 4;
      
			// Offset is start+14 here and StructSize-1 is 14, so the second argument is again the
			// record start and the checksum goes to index 14.
			CheckSum = Pelmelio.CRCSum(Buff, Offset - (StructSize - 1), Offset);
			Buff[Offset++] = CheckSum;
		}
	}
  #endregion

	#region WRITE_DS2430A
	/// <summary>
	/// A 32-byte record (the whole EEPROM of the DS2430A): serial number (4), capacity in mAh (4),
	/// initialisation date (6), consumption (2), free (15) and checksum (1).
	/// </summary>
	public class WRITE_DS2430A
	{
		public uint VyrobniCislo = 0;
		public float Kapacita = 0;
		public byte[] DatumInicializace;
		public DateTime DatCasInic;
		public ushort Spotreba = 0;

		public byte CheckSum = 0;
		public byte StructSize = 32;

		public WRITE_DS2430A()
		{
			DatumInicializace = new byte[6];
		}

		/// <summary>
		/// Kapacita is compared as an exact float; DatCasInic is not compared.
		/// </summary>
		public bool IsEqual(WRITE_DS2430A eqClass)
		{
			if (eqClass.StructSize != StructSize)
				return false;
			if (eqClass.CheckSum != CheckSum)
				return false;
			if (eqClass.VyrobniCislo != VyrobniCislo)
				return false;
			if (eqClass.Kapacita != Kapacita)
				return false;
			if (!eqClass.DatumInicializace.SequenceEqual(DatumInicializace))
				return false;
			if (eqClass.Spotreba != Spotreba)
				return false;
			return true;
		}

		public void Deserialize(byte[] Buff, int Offset)
		{
			VyrobniCislo = BitConverter.ToUInt32(Buff, Offset);
			Offset += 4;
			Kapacita = BitConverter.ToSingle(Buff, Offset);
			Offset += 4;

			Buffer.BlockCopy(Buff, Offset, DatumInicializace, 0, DatumInicializace.Length);
			Offset += DatumInicializace.Length;
			// DatCasInic follows the six bytes just read, so it reflects the stored date after a
			// read.
			DatCasInic = new Telves.Comms.Core.DataFabric.DATETIMEFabric(DatumInicializace, 0).GetDateTime();

			Spotreba = BitConverter.ToUInt16(Buff, Offset);
			// The 2 covers Spotreba and the 15 skips the free bytes unread, leaving Offset at
			// start+31, the checksum byte.
			Offset += 2 + 15;

			CheckSum = Buff[Offset++];
		}

		public void Serialize(byte[] Buff, int Offset)
		{
			Array.Clear(Buff, Offset, StructSize);

			Buffer.BlockCopy(BitConverter.GetBytes(VyrobniCislo), 0, Buff, Offset, 4);
			Offset += 4;
			Buffer.BlockCopy(BitConverter.GetBytes(Kapacita), 0, Buff, Offset, 4);
			Offset += 4;

			int n = 0;
			// Called with index 0 just before DatumInicializace is copied, so the written date
			// depends on DatCasInic.
			Pelmelio.SetDateTime(DatumInicializace, ref n, DatCasInic);
			Buffer.BlockCopy(DatumInicializace, 0, Buff, Offset, DatumInicializace.Length);
			Offset += DatumInicializace.Length;

			Buffer.BlockCopy(BitConverter.GetBytes(Spotreba), 0, Buff, Offset, 2);
			// The skipped 15 free bytes keep the zeros from Array.Clear; Offset ends at start+31,
			// so the formula below gives start+31-31 = start.
			Offset += 2 + 15;

			// The checksum covers the 31 bytes before it, starting at the record start.
			CheckSum = Pelmelio.CRCSum(Buff, Offset - (StructSize - 1), Offset);
			Buff[Offset++] = CheckSum;
		}
	}
	#endregion
}
