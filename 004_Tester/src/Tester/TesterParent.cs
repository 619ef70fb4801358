/*
 * Defines the operations a tester implementation provides: pole identification, input and output
 * multiplexer selection, the binary multiplexer, calibration, setting and measuring voltages, the
 * SProved data exchange, temperature and parameter and firmware queries. Results come back through
 * return values and out parameters. The public Status field is the state shared between an
 * implementation and its callers; TesterEmulator's byte-level SProved checks it after the
 * word-level exchange. Many operations come as overload sets in which the shorter form leaves out
 * the pole address or enable flag, and the implementation picks the default.
 */
namespace Tester
{
	public abstract class TesterParent
	{
		/// <summary>
		/// Outcome code of the last operation. TesterEmulator's setters set it to 0, and its
		/// byte-level SProved returns no data when it is negative.
		/// </summary>
		public int Status = 0;
		#region Základní ovládací funkce
		public abstract void Open();
		public abstract void Close();
		public abstract string PoleIdn();
		public abstract string PoleIdn(ModbusPPZ.ADDR Adresa);
		#endregion
		
		#region Multiplexery na vstupu
		public abstract void MUXNastav(MUX0 M0, MUX1 M1, MUX2 M2, MUX3 M3, MUX4 M4, MUX5 M5, MUX6 M6, MUX7 M7);
		public abstract void MUXCti(out MUX0 M0, out MUX1 M1, out MUX2 M2, out MUX3 M3, out MUX4 M4, out MUX5 M5, out MUX6 M6, out MUX7 M7);
		#endregion
		
		#region Multiplexery na výstupu
		/// <summary>
		/// The overloads let callers omit the pole address and enable flag; TesterEmulator fills in
		/// A2 and enabled.
		/// </summary>
		public abstract void DMUXNastav(ushort M0, ushort M1, ushort M2, ushort M3, ushort M4, ushort M5, ushort M6, ushort M7);
		public abstract void DMUXNastav(ushort M0, ushort M1, ushort M2, ushort M3, ushort M4, ushort M5, ushort M6, ushort M7, ModbusPPZ.ADDR Adresa);
		public abstract void DMUXNastav(ushort M0, ushort M1, ushort M2, ushort M3, ushort M4, ushort M5, ushort M6, ushort M7, ModbusPPZ.ADDR Adresa, bool Enable);
		public abstract void DMUXBINNastav(ushort M0, ushort M1, ushort M2, ushort M3, ushort M4, ushort M5, ushort M6, ushort M7, ushort Data);
		/// <summary>
		/// In the same way, the shorter read forms drop the address and Enabled output;
		/// TesterEmulator reads A2.
		/// </summary>
		public abstract void DMUXCti(out ushort M0, out ushort M1, out ushort M2, out ushort M3, out ushort M4, out ushort M5, out ushort M6, out ushort M7);
		public abstract void DMUXCti(out ushort M0, out ushort M1, out ushort M2, out ushort M3, out ushort M4, out ushort M5, out ushort M6, out ushort M7, ModbusPPZ.ADDR Adresa);
		public abstract void DMUXCti(out ushort M0, out ushort M1, out ushort M2, out ushort M3, out ushort M4, out ushort M5, out ushort M6, out ushort M7, ModbusPPZ.ADDR Adresa, out bool Enabled);
		public abstract void DMUXEnable(ModbusPPZ.ADDR Adresa, bool Enable);
		#endregion
		
		#region Binární multiplexer
		/// <summary>
		/// Optional parameter defaults are taken from the static type at the call site. A call
		/// through TesterParent therefore uses A2 from here, even if an override declares another
		/// default.
		/// </summary>
		public abstract void BINNastav(ushort Data, ModbusPPZ.ADDR Adresa = ModbusPPZ.ADDR.A2);
		public abstract ushort BINNastav(BINPIN Pin, bool Enable, ModbusPPZ.ADDR Adresa = ModbusPPZ.ADDR.A2);
		public abstract ushort BINCti();
		public abstract ushort BINCti(ModbusPPZ.ADDR Adresa);
		#endregion
		
		#region Funkce testeru
		/// <summary>
		/// Public fields initialised to 0; nothing in this class assigns them.
		/// </summary>
		public double Z0Kalib=0, Z1Kalib=0, Z0qKalib=0, Z1qKalib=0;
		public abstract double KalibZ0(double U, double Uc, double dU);
		public abstract double KalibZ1(double U, double Uc, double dU);
		public abstract double KalibZ0q(double U, double Uc, double dU);
		public abstract double KalibZ1q(double U, double Uc, double dU);
		public abstract void ZNastav(double NapetiZ0, double NapetiZ1);
		public abstract void ZNastav(double NapetiZ0, double NapetiZ1, ModbusPPZ.ADDR Adresa);
		public abstract void ZCti(out double NapetiZ0, out double NapetiZ1);
		public abstract void MNastav(MERVST Vstup, ushort Zesileni);
		public abstract void MCtiNast(out MERVST Vstup, out ushort Zesileni);
		public abstract void MCti(out double Avg, out double Min, out double Max);
		public abstract void MCti(out double Avg, out double Min, out double Max, ModbusPPZ.ADDR Adresa);
		#endregion
		
		#region Sladění
		/// <summary>
		/// Word-level exchange. DataIn[0] holds the function code and DataIn[1] packs the write and
		/// read byte counts, as the byte-level overloads in TesterEmulator build them.
		/// </summary>
		public abstract void SProved(ushort[] DataIn, out ushort[] DataOut);
		/// <summary>
		/// In TesterEmulator, a count above 32, or a DataIn shorter than ZapsatBytu, throws
		/// ArgumentException.
		/// </summary>
		public abstract void SProved(SFUNKCE funkce, int ZapsatBytu, int CistBytu, byte[] DataIn, out byte[] DataOut);
		public abstract void SProvedNova(SFUNKCE funkce, int ZapsatBytu, int CistBytu, byte[] DataIn, out byte[] DataOut);
		#endregion
		
		#region Teplota
		public abstract void TStart(bool Hrana = true);
		public abstract double TCti();
		public abstract double TeplCti();
		public abstract double TeplCti(ModbusPPZ.ADDR Adresa);
		#endregion
		
		#region Parametrické chování
		/// <summary>
		/// Returns all tester parameters at once through out values. The implementation chooses the
		/// length of ZBocnik; TesterEmulator uses five.
		/// </summary>
		public abstract void CtiParametryTesteru(out string Idn, out uint VyrCislo, out double ZUmax, out double ZKoef0, out double ZKoef1, out double[] ZBocnik, out double MKoefUM, out double MKoefU, out double MKoefI);
		public abstract void CtiParametryPole(out string Idn, out uint VyrCislo, out ModbusPPZ.ADDR AdresaPole);
		public abstract void CtiParametryPole(out string Idn, out uint VyrCislo, ModbusPPZ.ADDR Adresa, out ModbusPPZ.ADDR AdresaPole);
		/// <summary>
		/// The firmware version is available both as text and as a number.
		/// </summary>
		public abstract void IdentifikaceFirmware(out bool LoaderAktivni, out string VerzeFirmware);
		public abstract void IdentifikaceFirmware(out bool LoaderAktivni, out double VerzeFirmware);
		#endregion
	}
}
