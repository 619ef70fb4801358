/*
 * Implements every TesterParent operation without touching any device. Setters do nothing beyond
 * setting the shared Status field to 0, except BINNastav by pin, which only returns 0. Readers
 * return fixed values: NC on input multiplexers, 7 on every output channel, zeros, NaN
 * coefficients, or the text held in PPZ_Idn. Shorter overloads forward to the address overload
 * with ModbusPPZ.ADDR.A2, except ZNastav and MCti, which use A1. A value set through one call
 * never changes what a later read returns; PoleIdnSet is the only way to change what the emulator
 * reports. The byte-level SProved and SProvedNova pack bytes into words, call the word-level
 * SProved and unpack its all-zero reply.
 */
using System;
namespace Tester
{
	public class TesterEmulator : TesterParent
	{
		/// <summary>
		/// Returned by both PoleIdn overloads and by CtiParametryPole; PoleIdnSet replaces it.
		/// </summary>
		private string PPZ_Idn = "Emulator";
		public TesterEmulator()
		{
		}
		#region Základní ovládací funkce
		public override void Open()
		{
		}
		public override void Close()
		{
		}
		public void PoleIdnSet(string Idn)
		{
			PPZ_Idn = Idn;
		}
			
		public override string PoleIdn()
		{
			return PoleIdn(ModbusPPZ.ADDR.A2);
		}
		public override string PoleIdn(ModbusPPZ.ADDR Adresa) {
			// The address is ignored. PadRight widens to at least 32 characters but does not cut a
			// longer value, so an Idn over 32 characters comes back unchanged.
			return PPZ_Idn.PadRight(32);
		}
		#endregion
		
		#region Multiplexery na vstupu
		public override void MUXNastav(MUX0 M0, MUX1 M1, MUX2 M2, MUX3 M3, MUX4 M4, MUX5 M5, MUX6 M6, MUX7 M7)
		{
			// Any selection is accepted, and MUXCti does not echo it back.
			Status = 0;
		}
		public override void MUXCti(out MUX0 M0, out MUX1 M1, out MUX2 M2, out MUX3 M3, out MUX4 M4, out MUX5 M5, out MUX6 M6, out MUX7 M7)
		{
			// Every input multiplexer reads as NC regardless of earlier MUXNastav calls.
			M0 = MUX0.NC;
			M1 = MUX1.NC;
			M2 = MUX2.NC;
			M3 = MUX3.NC;
			M4 = MUX4.NC;
			M5 = MUX5.NC;
			M6 = MUX6.NC;
			M7 = MUX7.NC;
		}
		#endregion
		
		#region Multiplexery na výstupu
		public override void DMUXNastav(ushort M0, ushort M1, ushort M2, ushort M3, ushort M4, ushort M5, ushort M6, ushort M7)
		{
			// The default target is pole A2 with the outputs enabled.
			DMUXNastav(M0, M1, M2, M3, M4, M5, M6, M7, ModbusPPZ.ADDR.A2, true);
		}
		public override void DMUXNastav(ushort M0, ushort M1, ushort M2, ushort M3, ushort M4, ushort M5, ushort M6, ushort M7, ModbusPPZ.ADDR Adresa)
		{
			DMUXNastav(M0, M1, M2, M3, M4, M5, M6, M7, Adresa, true);
		}
		public override void DMUXNastav(ushort M0, ushort M1, ushort M2, ushort M3, ushort M4, ushort M5, ushort M6, ushort M7, ModbusPPZ.ADDR Adresa, bool Enable)
		{
			Status = 0;
		}
		public override void DMUXBINNastav(ushort M0, ushort M1, ushort M2, ushort M3, ushort M4, ushort M5, ushort M6, ushort M7, ushort Data)
		{
			Status = 0;
		}
		public override void DMUXCti(out ushort M0, out ushort M1, out ushort M2, out ushort M3, out ushort M4, out ushort M5, out ushort M6, out ushort M7)
		{
			DMUXCti(out M0, out M1, out M2, out M3, out M4, out M5, out M6, out M7, ModbusPPZ.ADDR.A2);
		}
		public override void DMUXCti(out ushort M0, out ushort M1, out ushort M2, out ushort M3, out ushort M4, out ushort M5, out ushort M6, out ushort M7, ModbusPPZ.ADDR Adresa)
		{
			bool x;
			// The enable flag is discarded; callers that need it use the overload with out
			// Enabled.
			DMUXCti(out M0, out M1, out M2, out M3, out M4, out M5, out M6, out M7, Adresa, out x);
		}
		public override void DMUXCti(out ushort M0, out ushort M1, out ushort M2, out ushort M3, out ushort M4, out ushort M5, out ushort M6, out ushort M7, ModbusPPZ.ADDR Adresa, out bool Enabled)
		{
			// Fixed value 7 on all eight channels, with Enabled false, independent of DMUXNastav
			// or DMUXEnable.
			M0 = 7;
			M1 = 7;
			M2 = 7;
			M3 = 7;
			M4 = 7;
			M5 = 7;
			M6 = 7;
			M7 = 7;
			Enabled = false;
		}
		public override void DMUXEnable(ModbusPPZ.ADDR Adresa, bool Enable)
		{
			Status = 0;
		}
		#endregion
		
		#region Binární multiplexer
		public override void BINNastav(ushort Data, ModbusPPZ.ADDR Adresa = ModbusPPZ.ADDR.A2)
		{
			Status = 0;
		}
		/// <summary>
		/// Returns 0 and, unlike the other setters, leaves Status as it was.
		/// </summary>
		public override ushort BINNastav(BINPIN Pin, bool Enable, ModbusPPZ.ADDR Adresa = ModbusPPZ.ADDR.A2)
		{
			return 0;
		}
		public override ushort BINCti()
		{
			return BINCti(ModbusPPZ.ADDR.A2);
		}
		public override ushort BINCti(ModbusPPZ.ADDR Adresa)
		{
			return 0;
		}
		#endregion
		
		#region Funkce testeru
		public override double KalibZ0(double U, double Uc, double dU)
		{
			// Every calibration variant returns 0 whatever voltages are passed.
			return 0;
		}
		public override double KalibZ1(double U, double Uc, double dU)
		{
			return 0;
		}
		public override double KalibZ0q(double U, double Uc, double dU)
		{
			return 0;
		}
		public override double KalibZ1q(double U, double Uc, double dU)
		{
			return 0;
		}
		public override void ZNastav(double NapetiZ0, double NapetiZ1)
		{
			// Unlike most shorter overloads here, this targets A1, as MCti does.
			ZNastav(NapetiZ0, NapetiZ1, ModbusPPZ.ADDR.A1);
		}
		public override void ZNastav(double NapetiZ0, double NapetiZ1, ModbusPPZ.ADDR Adresa)
		{
			Status = 0;
		}
		public override void ZCti(out double NapetiZ0, out double NapetiZ1)
		{
			NapetiZ0 = 0;
			NapetiZ1 = 0;
		}
		public override void MNastav(MERVST Vstup, ushort Zesileni)
		{
			Status = 0;
		}
		public override void MCtiNast(out MERVST Vstup, out ushort Zesileni)
		{
			// Reports input M_UM with gain 0, whatever MNastav was given.
			Vstup = MERVST.M_UM;
			Zesileni = 0;
		
		}
		public override void MCti(out double Avg, out double Min, out double Max)
		{
			MCti(out Avg, out Min, out Max, ModbusPPZ.ADDR.A1);
		}
		public override void MCti(out double Avg, out double Min, out double Max, ModbusPPZ.ADDR Adresa)
		{
			Avg = 0;
			Min = 0;
			Max = 0;
		}
		#endregion

		#region Sladění
		public override void SProved(ushort[] DataIn, out ushort[] DataOut)
		{
			// DataIn[1] carries the write count in its high byte and the read count in its low
			// byte, so % 256 extracts the read count. For example, 5*256+6 gives a reply of 6 zero
			// words. Throws IndexOutOfRangeException if DataIn has fewer than two words.
			DataOut = new ushort[DataIn[1] % 256];
		}
		public override void SProved(SFUNKCE funkce, int ZapsatBytu, int CistBytu, byte[] DataIn, out byte[] DataOut)
		{
			ushort[] dataIn1;
			ushort[] dataOut1;
			// Nejprve zkontroluji rozměry
			if(ZapsatBytu > 32) 
				throw new System.ArgumentException("ZapsatBytu musí být <= 32");
			// Both counts are capped at 32 bytes, so the count word built below never exceeds
			// 32*256+32.
			if(CistBytu > 32)
				throw new System.ArgumentException("CistBytu musí být <= 32");
			// DataIn may be longer than ZapsatBytu. Extra bytes are ignored, except that with an
			// odd count the next byte, if present, fills the low half of the last word.
			if(DataIn.Length < ZapsatBytu)
				throw new System.ArgumentException("Málo dat v DataIn");
			// Data jsem si bezpečně ošetřil, sladím data ve správě
			int ns = (ZapsatBytu + 1) / 2;
			// The frame is the function code, then the count word (write bytes * 256 + read
			// bytes), then ns big-endian byte pairs. For example, ZapsatBytu 3 and CistBytu 4 give
			// ns 2, count word 772 and four words in total.
			dataIn1 = new ushort[2  +  ns];
			dataIn1[0] = (ushort)funkce;
			dataIn1[1] = (ushort)(ZapsatBytu * 256  +  CistBytu);
			for(int i=2; i < (2  +  ns); i++) {
				try {
					// With an odd count, the second byte of the last pair can lie past the end of
					// DataIn. The caught IndexOutOfRangeException then leaves that word's low byte
					// at 0.
					dataIn1[i] = (ushort)( DataIn[(i-2)*2] * 256 );
					dataIn1[i] += DataIn[(i-2)*2  +  1];
				}
				catch { }
			}
			
			// The word-level overload decides the reply length and Status.
			SProved(dataIn1, out dataOut1);
			// A negative Status yields an empty array instead of CistBytu bytes.
			if(Status < 0) DataOut = new byte[0];
			else {
				DataOut = new byte[CistBytu];
				for(int i=0; i < CistBytu; i++) {
					// Even indices take the high byte and odd indices the low byte of word i/2.
					// For example, word 0x1234 gives bytes 0x12 then 0x34.
					if((i%2)==0) DataOut[i] = (byte)(dataOut1[i/2] / 256);
					else DataOut[i] = (byte)((dataOut1[i/2]) % 256);
				}
			}
		}
		/// <summary>
		/// Same framing as SProved; the tester's reply starts with two header words, the emulated
		/// one has none.
		/// </summary>
		public override void SProvedNova(SFUNKCE funkce, int ZapsatBytu, int CistBytu, byte[] DataIn, out byte[] DataOut)
		{
			ushort[] dataIn1;
			ushort[] dataOut1;
			// Nejprve zkontroluji rozměry
			if(ZapsatBytu > 32) 
				throw new System.ArgumentException("ZapsatBytu musí být <= 32");
			if(CistBytu > 32)
				throw new System.ArgumentException("CistBytu musí být <= 32");
			if(DataIn.Length < ZapsatBytu)
				throw new System.ArgumentException("Málo dat v DataIn");
			// Data jsem si bezpečně ošetřil, sladím data ve správě
			int ns = (ZapsatBytu+1) / 2;
			dataIn1 = new ushort[2  +  ns];
			dataIn1[0] = (ushort)funkce;
			dataIn1[1] = (ushort)(ZapsatBytu * 256  +  CistBytu);
			for(int i=2; i < (2  +  ns); i++) {
				try {
					dataIn1[i] = (ushort)( DataIn[(i-2)*2] * 256 );
					dataIn1[i] += DataIn[(i-2)*2  +  1];
				}
				catch { }
			}
			
			// Framing and unpacking match SProved step for step, so both produce identical output
			// for the same input.
			SProved(dataIn1, out dataOut1);
			if(Status < 0) DataOut = new byte[0];
			else {
				DataOut = new byte[CistBytu];
				for(int i=0; i < CistBytu; i++) {
					// The emulated reply has no header words, so bytes 0 and 1 come from word 0.
					if((i%2)==0) DataOut[i] = (byte)(dataOut1[i/2] / 256);
					else DataOut[i] = (byte)((dataOut1[i/2]) % 256);
				}
			}
		}
		#endregion

		#region Teplota
		public override void TStart(bool Hrana = true)
		{
			// Only Status changes; TCti and TeplCti return 0.0 regardless.
			Status = 0;
		}
		public override double TCti()
		{
			return 0.0;
		}
		public override double TeplCti()
		{
			return TeplCti(ModbusPPZ.ADDR.A2);
		}
		public override double TeplCti(ModbusPPZ.ADDR Adresa)
		{
			return 0.0;
		}
		#endregion
		
		#region Parametrické chování
		public override void CtiParametryTesteru(out string Idn, out uint VyrCislo, out double ZUmax, out double ZKoef0, out double ZKoef1, out double[] ZBocnik, out double MKoefUM, out double MKoefU, out double MKoefI)
		{
			// ZBocnik always has five entries. Every coefficient is NaN, so any calculation using
			// them yields NaN rather than a plausible number.
			ZBocnik = new double[5];
			ZUmax = double.NaN;
			ZKoef0 = double.NaN;
			ZKoef1 = double.NaN;
			ZBocnik[0] = double.NaN;
			ZBocnik[1] = double.NaN;
			ZBocnik[2] = double.NaN;
			ZBocnik[3] = double.NaN;
			ZBocnik[4] = double.NaN;
			MKoefUM = double.NaN;
			MKoefU = double.NaN;
			MKoefI = double.NaN;
			VyrCislo = 0;
			// A fixed identification, padded to 32 characters like the value from PoleIdn.
			Idn = "Tester PPZ148".PadRight(32);
		}
		public override void CtiParametryPole(out string Idn, out uint VyrCislo, out ModbusPPZ.ADDR AdresaPole)
		{
			CtiParametryPole(out Idn, out VyrCislo, ModbusPPZ.ADDR.A2, out AdresaPole);
		}
		public override void CtiParametryPole(out string Idn, out uint VyrCislo, ModbusPPZ.ADDR Adresa, out ModbusPPZ.ADDR AdresaPole)
		{
			VyrCislo = 0;
			// Idn comes from PoleIdn(), which ignores the address, while AdresaPole simply echoes
			// the argument.
			Idn = PoleIdn();
			AdresaPole = Adresa;
		}
		public override void IdentifikaceFirmware(out bool LoaderAktivni, out string VerzeFirmware)
		{
			// Both overloads report the loader as inactive and firmware 1.08, one as text and one
			// as a number.
			LoaderAktivni = false;
			VerzeFirmware = "1.08";
		}
		public override void IdentifikaceFirmware(out bool LoaderAktivni, out double VerzeFirmware)
		{
			LoaderAktivni = false;
			VerzeFirmware = 1.08;
		}
		#endregion
	}
}
