using System;
using System.Linq;
using System.Management;
using System.Data;
using System.Windows.Forms;
using Telves.Comms.Core.Enums;
using PELMELIO;

using FTD2XX_NET;
using Tester;
using EEPROM;

namespace Testovani
{
	internal static partial class Testy
	{
		public static partial class elcor3_baterie_EVC
		{
			/// <summary>
			/// The 7-bit device address 0x50 is shifted left by one into the 8-bit bus form, so
			/// 0x50 becomes 0xA0 with the read/write bit left clear.
			/// </summary>
			private static byte EEPROM_I2C_address = Convert.ToByte((0x50 << 1));
			/// <summary>
			/// The block offsets below fix a layout: module info may take at most 56 bytes before
			/// the battery block at 56, battery at most 16 bytes before duration at 72, and
			/// duration at most 8 bytes before the constants at 80.
			/// </summary>
			private static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;								// Adresa 0. .... struct T_RD_INFO
			private static byte EEPROM_ADDR_T_BATT = (0x38);                                                // Adresa 56
			private static byte EEPROM_ADDR_T_BATT_DURATION = (0x48);                                       // Adresa 72
			private static byte EEPROM_ADDR_T_BATT_CONST = (0x50);                                          // Adresa 80

			/******************************************************************************
			 * Budu zapisovat data do pameti (musim udelat vzdycky pri zapisu 
			 * -> ukladam kompletni *.dat)
			 */

			private static void EEPROM_WR()
			{
				string TestName = "EEPROM_WR";

				// Every write and read test builds this object from the same OPERACE_TEST_MODULU
				// value, so the read-back comparison only matches when both sides use the same
				// module type.
				EEPROM.WRITE_M24C01 READ_M24C01_I2CEEPROM = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_MODULU);          // Vytvorim pro zapis
				// This first buffer is sized for module info but is replaced by each Serialize
				// result, so each block is written with its own length.
				byte[] rawbytes = new byte[READ_M24C01_I2CEEPROM.moduleInfo.GetStructSize()];

				// inciace pluga
				Testy.MUXNastav(MUX0.W_N01, MUX1.W_N01, MUX2.W_N07, MUX3.W_N07, MUX4.W_N01, MUX5.W_N01, MUX6.W_N07, MUX7.W_N01);
				Testy.DMUXNastav(0, 0, Tester.DMUX2.I2C, Tester.DMUX3.CH3, 0, 0, Tester.DMUX6.I2C, 0);
				Testy.BINNastav(Tester.BINPIN.LOAD_I2C, true);						//  I2C ani spinaji externi loady
				Testy.BINNastav(Tester.BINPIN.LOAD_TOP, true);							// Tester BIN_LOAD_TOP. 3.6V NAPAJENI TESTERU
				Testy.ZNastav(3.6, 3.6);							// Set source (VCC = 3.6V)
				// The wait gives the unit time to settle on the 3.6 V supply before the first I2C
				// transfer.
				Testy.wait.ms(1000);
				// Convert.ToUInt32 throws FormatException on empty or non-numeric text and
				// OverflowException above 4294967295, so a bad serial entry aborts the test before
				// anything is written.
				READ_M24C01_I2CEEPROM.moduleInfo.serialNo = Convert.ToUInt32(Testy.frm.txtVyrC.Text);
				READ_M24C01_I2CEEPROM.moduleInfo.PCBver = Testy.HeliosVER_DPS();      // Zapisu musim nastavit hodnoty
				rawbytes = READ_M24C01_I2CEEPROM.moduleInfo.Serialize();          // Zapis HW info + Batt Conts
				// The four blocks are written in address order, each to its fixed offset, and the
				// result is recorded as OK without reading anything back; EEPROM_RD does the
				// check.
				Testy.ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, rawbytes, 4);      //    --||--

				rawbytes = READ_M24C01_I2CEEPROM.battery.Serialize();          // Zapis Bateri info + Batt Const
				Testy.ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, rawbytes, 4);       //    --||--

				rawbytes = READ_M24C01_I2CEEPROM.batteryDuration.Serialize();      // Zapis Bateri duration
				Testy.ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, rawbytes, 4);   //    --||--

				rawbytes = READ_M24C01_I2CEEPROM.batteryConst.Serialize();          // Zapis Bateri const
				Testy.ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, rawbytes, 4);       //    --||--
				Testy.frm.Uloz_do_table(TestName, "OK", 2);

				// Ukoncim testovani 
				OdpojSignal();
			}



			/******************************************************************************
			 * Kalibrace zateze a mereni zkratovych proudu
			 */

			private static void KALIBZ0P_3V6_II()
			{
				string TestName = "KALIBZ0P_3V6_II";

				// inciace pluga
				Testy.MUXNastav(MUX0.TESTPIN, MUX1.W_N01, MUX2.W_N01, MUX3.W_N01, MUX4.W_N01, MUX5.W_N01, MUX6.W_N01, MUX7.W_N16);
				// The calibration load has to be switched in before KalibZ0q runs, or the
				// calibration measures an open circuit.
				Testy.DMUXNastav(Tester.DMUX0.K_KALIBZ, 0, 0, 0, 0, 0, 0, 0);                    // Nastav kalibacni zatez

				Testy.ZNastav(3.6, 0.0);                          // Set source (VCC = 3.6V)
				Testy.BINNastav(Tester.BINPIN.LOAD_I2C, true);						//  I2C ani spinaji externi loady
				Testy.BINNastav(Tester.BINPIN.LOAD_TOP, true);                          // Tester BIN_LOAD_TOP. 3.6V NAPAJENI TESTERU

				Testy.MNastav(MERVST.MODE_MERENI_SVORKOVNICOVE, 0);
				Testy.wait.ms(1000);
				// The returned value is stored as the calibration result, and CurrentI is reused
				// for every later reading in this method.
				double CurrentI = Testy.KalibZ0q(3.6, 0.2);             // Kalibrace zateze pro 3.6V
				Testy.frm.Uloz_do_table(TestName, CurrentI.ToString(), 2);

				TestName = "I_ZKRAT_3V6_MIN";

				Testy.MUXNastav(MUX0.W_N01, MUX1.W_N01, MUX2.W_N01, MUX3.W_N01, MUX4.W_N01, MUX5.W_N01, MUX6.W_N01, MUX7.W_N01);
				Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

				// The meter is moved to current measurement before the instrument pin is raised,
				// so the first reading after the wait is already a supply current.
				Testy.MNastav(MERVST.MERENI_ODBERU, 0);

				Testy.ZNastav(3.6, 0.0);                          // Set source (VCC = 3.6V)
				Testy.wait.ms(1000);
				// This pin stays raised through the 2.5 V and Q1 to Q3 readings that follow, until
				// OdpojSignal clears all pins.
				Testy.BINNastav(Tester.BINPIN.BIN5, true);

				Testy.MCti(out CurrentI);
				Testy.frm.Uloz_do_table(TestName, CurrentI.ToString(), 2);

				//kopie stejneho meri pro max
				Testy.frm.Uloz_do_table("I_ZKRAT_3V6_MAX", CurrentI.ToString(), 2);

				TestName = "I_ZKRAT_2V5_MIN";

				Testy.ZNastav(2.5f, 0.0f);                          // Set source (VCC = 2.5V)
				Testy.wait.ms(500);
				Testy.MCti(out CurrentI);
				Testy.frm.Uloz_do_table(TestName, CurrentI.ToString(), 2);

				//kopie stejneho meri pro max
				Testy.frm.Uloz_do_table("I_ZKRAT_2V5_MAX", CurrentI.ToString(), 2);

				TestName = "I_ZKRAT_Q1_MIN";

				Testy.ZNastav(3.5f, 0.0f);                          // Set source (VCC = 3.5V)
				// Each Q step switches off exactly one of LOADQ1 to LOADQ3 and keeps the other two
				// on, so each reading shows the effect of the one that is off.
				Testy.BINNastav(Tester.BINPIN.LOADQ1, false);					//  Vypinam odpor Q1
				Testy.BINNastav(Tester.BINPIN.LOADQ2, true);					// Zapinam LOAD_Q2
				Testy.BINNastav(Tester.BINPIN.LOADQ3, true);						// Zapinam LOAD_Q3
				Testy.wait.ms(1000);
				Testy.MCti(out CurrentI);
				Testy.frm.Uloz_do_table(TestName, CurrentI.ToString(), 2);

				//kopie stejneho meri pro max
				Testy.frm.Uloz_do_table("I_ZKRAT_Q1_MAX", CurrentI.ToString(), 2);

				TestName = "I_ZKRAT_Q2_MIN";

				Testy.BINNastav(Tester.BINPIN.LOADQ2, false);					// Vypinam LOAD_Q2
				Testy.BINNastav(Tester.BINPIN.LOADQ1, true);					//  Zapinam odpor Q1
				Testy.BINNastav(Tester.BINPIN.LOADQ3, true);					// Zapinam LOAD_Q3

				Testy.wait.ms(1000);
				Testy.MCti(out CurrentI);
				Testy.frm.Uloz_do_table(TestName, CurrentI.ToString(), 2);

				//kopie stejneho meri pro max
				Testy.frm.Uloz_do_table("I_ZKRAT_Q2_MAX", CurrentI.ToString(), 2);

				TestName = "I_ZKRAT_Q3_MIN";

				Testy.BINNastav(Tester.BINPIN.LOADQ3, false);					// Vypinam LOAD_Q3
				Testy.BINNastav(Tester.BINPIN.LOADQ1, true);					//  Zapinam odpor Q1
				Testy.BINNastav(Tester.BINPIN.LOADQ2, true);					//  Zapinam LOAD_Q2

				Testy.wait.ms(1000);
				Testy.MCti(out CurrentI);
				Testy.frm.Uloz_do_table(TestName, CurrentI.ToString(), 2);

				//kopie stejneho meri pro max
				Testy.frm.Uloz_do_table("I_ZKRAT_Q3_MAX", CurrentI.ToString(), 2);

				// Ukoncim testovani 
				OdpojSignal();
			}


			/******************************************************************************
			 * Kalibrace zateze a mereni pod zatezi
			 */

			private static void KALIBZ0P_3V6_III()
			{
				string TestName = "KALIBZ0P_3V6_III";


				// inciace pluga
				Testy.MUXNastav(MUX0.TESTPIN, MUX1.W_N01, MUX2.W_N01, MUX3.W_N01, MUX4.W_N01, MUX5.W_N01, MUX6.W_N01, MUX7.W_N16);
				Testy.DMUXNastav(Tester.DMUX0.K_KALIBZ, 0, 0, 0, 0, 0, 0, 0);

				Testy.ZNastav(3.6, 0.0);                          // Set source (VCC = 3.6V)
				Testy.BINNastav(Tester.BINPIN.LOAD_I2C, true);						//  I2C ani spinaji externi loady
				Testy.BINNastav(Tester.BINPIN.LOAD_TOP, true);                          // Tester BIN_LOAD_TOP. 3.6V NAPAJENI TESTERU

				Testy.MNastav(MERVST.MODE_MERENI_SVORKOVNICOVE, 0);
				Testy.wait.ms(1000);
				double CurrentI = Testy.KalibZ0q(3.6, 0.2); // Kalibrace zateze pro 3.6V
				Testy.frm.Uloz_do_table(TestName, CurrentI.ToString(), 2);

				TestName = "I_ZATEZ_MIN";

				Testy.ZNastav(3.6, 0.0);                          // Set source (VCC = 3.6V)
				Testy.MNastav(MERVST.MERENI_ODBERU, 0);
				Testy.wait.ms(500);
				Testy.BINNastav(Tester.BINPIN.BIN6, true);				//  Tester inicializuje EDT -> zapojim zatezovy odpor
				Testy.wait.ms(1000);

				Testy.MCti(out CurrentI);
				// Iomin keeps the loaded current for the R1_R2 ratio below; it must be taken
				// before CurrentI is overwritten.
				double Iomin = CurrentI;                            // Ulozim si pro smernicci zkratovani
				Testy.frm.Uloz_do_table(TestName, CurrentI.ToString(), 2);


				//kopie stejneho meri pro max
				Testy.frm.Uloz_do_table("I_ZATEZ_MAX", CurrentI.ToString(), 2);


				TestName = "R1_R2_MIN";

				Testy.MUXNastav(MUX0.TESTPIN, MUX1.W_N01, MUX2.W_N01, MUX3.W_N01, MUX4.W_N01, MUX5.W_N01, MUX6.W_N08, MUX7.W_N01);
				Testy.DMUXNastav(Tester.DMUX0.K_KALIBZ, 0, 0, Tester.DMUX3.CH3, 0, 0, 2, 0);
				Testy.MNastav(MERVST.MODE_MERENI_SVORKOVNICOVE, 0);
				Testy.wait.ms(100);
				Testy.MCti(out CurrentI);
				// This stores a ratio rather than an absolute value, e.g. 0.05 read against an
				// Iomin of 0.2 gives 0.25; if Iomin is zero the double division gives infinity or
				// NaN instead of throwing.
				CurrentI = CurrentI / Iomin;                 // Pro dalsi urceni odporu

				Testy.frm.Uloz_do_table(TestName, CurrentI.ToString(), 2);

				//kopie stejneho meri pro max
				Testy.frm.Uloz_do_table("R1_R2_MAX", CurrentI.ToString(), 2);

				TestName = "Q1_Q2_Q3_MIN";

				Testy.MUXNastav(MUX0.W_N01, MUX1.W_N01, MUX2.W_N01, MUX3.W_N01, MUX4.W_N08, MUX5.W_N01, MUX6.W_N09, MUX7.W_N01);
				Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 2, 0);
				// The Q1_Q2_Q3 reading uses the less precise terminal mode, unlike the readings
				// before and after it.
				Testy.MNastav(MERVST.MODE_MERENI_SVORKOVNICOVE_NEPRESNE, 0);
				Testy.wait.ms(100);
				Testy.MCti(out CurrentI);
				Testy.frm.Uloz_do_table(TestName, CurrentI.ToString(), 2);

				//kopie stejneho meri pro max
				Testy.frm.Uloz_do_table("Q1_Q2_Q3_MAX", CurrentI.ToString(), 2);

				TestName = "U_BAT_Z_MIN";

				Testy.MUXNastav(MUX0.TESTPIN, MUX1.W_N01, MUX2.W_N01, MUX3.W_N01, MUX4.W_N01, MUX5.W_N01, MUX6.W_N01, MUX7.W_N16);
				Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				Testy.MNastav(MERVST.MODE_MERENI_SVORKOVNICOVE, 0);
				Testy.wait.ms(100);
				Testy.MCti(out CurrentI);
				Testy.frm.Uloz_do_table(TestName, CurrentI.ToString(), 2);

				//kopie stejneho meri pro max
				Testy.frm.Uloz_do_table("U_BAT_Z_MAX", CurrentI.ToString(), 2);

				// OdpojSignal clears all pins, multiplexers and the source, so the next test
				// starts from a known idle state.
				OdpojSignal();
			}

			/******************************************************************************
			 * Ctu data z pameti a porovnavam je se zapsanymi
			 */

			private static void EEPROM_RD()
			{
				string TestName = "EEPROM_RD";

				// This object is never read from the bus; it is filled the same way EEPROM_WR
				// fills its own, serial number and PCB version included, so it holds what the
				// write should have stored.
				EEPROM.WRITE_M24C01 WRITE_M24C01_I2CEEPROM = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_MODULU);          // Vytvorim pro porovnani
				EEPROM.WRITE_M24C01 READ_M24C01_I2CEEPROM = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_MODULU);          // Vytvorim pro cteni
				byte[] rawbytes = new byte[READ_M24C01_I2CEEPROM.moduleInfo.GetStructSize()];

				// inciace pluga
				Testy.MUXNastav(MUX0.W_N01, MUX1.W_N01, MUX2.W_N07, MUX3.W_N07, MUX4.W_N01, MUX5.W_N01, MUX6.W_N07, MUX7.W_N01);
				Testy.DMUXNastav(0, 0, Tester.DMUX2.I2C, Tester.DMUX3.CH3, 0, 0, Tester.DMUX6.I2C, 0);
				Testy.BINNastav(Tester.BINPIN.LOAD_I2C, true);						//  I2C ani spinaji externi loady
				Testy.BINNastav(Tester.BINPIN.LOAD_TOP, true);							// Tester BIN_LOAD_TOP. 3.6V NAPAJENI TESTERU
				Testy.ZNastav(3.6, 3.6);							// Set source (VCC = 3.6V)
				Testy.wait.ms(1000);
				// The serial number and PCB version must be set here exactly as in the write, or
				// IsEqual fails even when the memory is correct.
				WRITE_M24C01_I2CEEPROM.moduleInfo.serialNo = Convert.ToUInt32(Testy.frm.txtVyrC.Text);
				WRITE_M24C01_I2CEEPROM.moduleInfo.PCBver = Testy.HeliosVER_DPS();      // Zapisu musim nastavit hodnoty

				// Naplnim pamet daty
				Testy.CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref rawbytes, READ_M24C01_I2CEEPROM.moduleInfo.GetStructSize(), 4);  // cteni HW info + Batt Conts
				READ_M24C01_I2CEEPROM.moduleInfo.Deserialize(rawbytes);

				Testy.CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, ref rawbytes, READ_M24C01_I2CEEPROM.battery.GetStructSize(), 4);      // cteni Bateri info + Batt Const
				READ_M24C01_I2CEEPROM.battery.Deserialize(rawbytes);

				Testy.CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, ref rawbytes, READ_M24C01_I2CEEPROM.batteryDuration.GetStructSize(), 4);  // cteni Bateri duration
				READ_M24C01_I2CEEPROM.batteryDuration.Deserialize(rawbytes);

				Testy.CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, ref rawbytes, READ_M24C01_I2CEEPROM.batteryConst.GetStructSize(), 4);  // cteni Bateri const
				READ_M24C01_I2CEEPROM.batteryConst.Deserialize(rawbytes);

				// Only the overall result is recorded; a mismatch in any of the four blocks gives
				// ERR without saying which one.
				Testy.frm.Uloz_do_table(TestName, (WRITE_M24C01_I2CEEPROM.IsEqual(READ_M24C01_I2CEEPROM)) ? "OK" : "ERR");

				// Ukoncim testovani 
				OdpojSignal();
			}


			/******************************************************************************
			 * Napeti baterie, proud pod zatezi, napajeni J5 a zkratovy proud
			 */

			private static void U_BAT2_MIN()
			{
				string TestName = "U_BAT2_MIN";

				Testy.MUXNastav(MUX0.TESTPIN, MUX1.W_N01, MUX2.W_N01, MUX3.W_N01, MUX4.W_N01, MUX5.W_N01, MUX6.W_N01, MUX7.W_N16);
				Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				// The battery voltage has to be read with no load, since the later tests depend on
				// this value.
				Testy.MNastav(MERVST.MODE_MERENI_SVORKOVNICOVE, 0);          // Musi byt BEZ ZATEZE
				Testy.BINNastav(Tester.BINPIN.LOAD_TOP, true);					// Aktivuj LOAD_TOP
				Testy.wait.ms(200);

				double CurrentI;
				Testy.MCti(out CurrentI);

				Testy.frm.Uloz_do_table(TestName, CurrentI.ToString(), 2);
				//kopie stejneho meri pro max
				Testy.frm.Uloz_do_table("U_BAT2_MAX", CurrentI.ToString(), 2);

				Testy.BINNastav(Tester.BINPIN.LOAD_TOP, false);					// Deaktivuj LOAD_TOP
				// Od tohohle se odvozuji dalsi testy
				if ((!Testy.Stav(TestName)) || (!Testy.Stav("U_BAT2_MAX")))
				{
					OdpojSignal();
					throw new System.Exception("Nelze pokračovat v měření");
				}


				// Zjisteni proudu pod zatezi (bez kalibrace)
				TestName = "I_ZAT2_MIN";

				Testy.MUXNastav(MUX0.TESTPIN, MUX1.W_N01, MUX2.W_N01, MUX3.W_N01, MUX4.W_N01, MUX5.W_N01, MUX6.W_N08, MUX7.W_N01);
				Testy.DMUXNastav(Tester.DMUX0.K_KALIBZ, 0, 0, 0, 0, 0, 2, 0);
				Testy.BINNastav(Tester.BINPIN.LOAD_TOP, true);					// Aktivuj LOAD_TOP
				Testy.BINNastav(Tester.BINPIN.BIN6, true);									// Cislicovy loader ON
				Testy.MNastav(MERVST.MODE_MERENI_SVORKOVNICOVE, 0);
				Testy.wait.ms(2000);

				Testy.MCti(out CurrentI);
				// The reading is halved before it is stored, e.g. 0.30 read gives 0.15 recorded.
				CurrentI = CurrentI / 2;

				Testy.frm.Uloz_do_table(TestName, CurrentI.ToString(), 1);
				Testy.frm.Uloz_do_table("I_ZAT2_MAX", CurrentI.ToString(), 1);

				// Toto meri i napajeni
				TestName = "U_BAT2_Z_MIN";

				Testy.MUXNastav(MUX0.TESTPIN, MUX1.W_N01, MUX2.W_N01, MUX3.W_N01, MUX4.W_N01, MUX5.W_N01, MUX6.W_N01, MUX7.W_N16);
				Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				Testy.MNastav(MERVST.MODE_MERENI_SVORKOVNICOVE, 0);
				Testy.wait.ms(100);
				Testy.MCti(out CurrentI);
				Testy.frm.Uloz_do_table(TestName, CurrentI.ToString(), 2);
				Testy.frm.Uloz_do_table("U_BAT2_Z_MAX", CurrentI.ToString(), 2);

				// Test napajeni
				TestName = "U_BAT2_J5_MIN";

				Testy.MUXNastav(MUX0.W_N01, MUX1.W_N01, MUX2.W_N01, MUX3.W_N01, MUX4.W_N01, MUX5.W_N17, MUX6.W_N01, MUX7.W_N17);
				Testy.DMUXNastav(0, 0, 0, 0, 0, Tester.DMUX5.CH3, 0, Tester.DMUX7.CH3);
				Testy.MNastav(MERVST.MODE_MERENI_SVORKOVNICOVE, 0);
				Testy.wait.ms(2000);
				Testy.MCti(out CurrentI);
				Testy.frm.Uloz_do_table(TestName, CurrentI.ToString(), 1);
				Testy.frm.Uloz_do_table("U_BAT2_J5_MAX", CurrentI.ToString(), 1);
				// The EDT pin is dropped before the short-circuit step so the load and the short
				// are not applied together.
				Testy.BINNastav(Tester.BINPIN.BIN6, false);

				// Testovani zkratem
				TestName = "I_ZKRAT2_MIN";

				Testy.MUXNastav(MUX0.TESTPIN, MUX1.W_N01, MUX2.W_N01, MUX3.W_N01, MUX4.W_N01, MUX5.W_N01, MUX6.W_N08, MUX7.W_N01);
				Testy.DMUXNastav(Tester.DMUX0.K_KALIBZ, 0, 0, 0, 0, 0, 2, 0);
				Testy.BINNastav(Tester.BINPIN.BIN5, true);                    // Test ZKRATEM zatez. odp
				Testy.MNastav(MERVST.MODE_MERENI_SVORKOVNICOVE, 0);
				Testy.wait.ms(1000);
				Testy.MCti(out CurrentI);			// Testovani zkratem
				// The short-circuit reading is halved the same way as the loaded one.
				CurrentI = CurrentI / 2;

				Testy.frm.Uloz_do_table(TestName, CurrentI.ToString(), 1);
				Testy.frm.Uloz_do_table("I_ZKRAT2_MAX", CurrentI.ToString(), 1);

				// Ukoncim testovani 
				OdpojSignal();
			}



			/******************************************************************************
			 * Testuje napeti bez zateze a pod zatezi
			 */

			private static void B_03_U_MIN()
			{
				string TestName = "B_03_U_MIN";

				Testy.MUXNastav(MUX0.TESTPIN, MUX1.W_N01, MUX2.W_N01, MUX3.W_N01, MUX4.W_N01, MUX5.W_N01, MUX6.W_N01, MUX7.W_N01);
				Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				// Both voltage readings in this method are taken with the meter in MODE_ZKRAT.
				Testy.MNastav(MERVST.MODE_ZKRAT, 0);
				Testy.BINNastav(Tester.BINPIN.LOAD_TOP, true);
				Testy.wait.ms(200);

				double CurrentI;
				Testy.MCti(out CurrentI);

				Testy.frm.Uloz_do_table(TestName, CurrentI.ToString(), 2);
				//kopie stejneho meri pro max
				Testy.frm.Uloz_do_table("B_03_U_MAX", CurrentI.ToString(), 2);



				// Toto meri i napajeni
				TestName = "B_03_U_ZAT_MIN";

				Testy.MUXNastav(MUX0.TESTPIN, MUX1.W_N01, MUX2.W_N01, MUX3.W_N01, MUX4.W_N01, MUX5.W_N01, MUX6.W_N01, MUX7.W_N01);
				Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				Testy.MNastav(MERVST.MODE_ZKRAT, 0);
				Testy.BINNastav(Tester.BINPIN.BIN6, true);					//  Tester inicializuje EDT -> zapojim zatezovy odpor
				Testy.wait.ms(1200);
				Testy.MCti(out CurrentI);
				Testy.frm.Uloz_do_table(TestName, CurrentI.ToString(), 2);
				Testy.frm.Uloz_do_table("B_03_U_ZAT_MAX", CurrentI.ToString(), 2);


				// Ukoncim testovani 
				OdpojSignal();
			}


			/******************************************************************************
			 * Budu zapisovat data do pameti (musim udelat vzdycky pri zapisu 
			 * -> ukladam kompletni *.dat)
			 */

			private static void B_03_EEPROM_WR()
			{
				string TestName = "B_03_EEPROM_WR";

				EEPROM.WRITE_M24C01 WRITE_M24C01_I2CEEPROM = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_MODULU);		// Vytvorim pro zapis
				byte[] rawbytes = new byte[WRITE_M24C01_I2CEEPROM.moduleInfo.GetStructSize()];

				// inciace pluga
				Testy.MUXNastav(MUX0.W_N01, MUX1.W_N01, MUX2.W_N07, MUX3.W_N07, MUX4.W_N01, MUX5.W_N01, MUX6.W_N07, MUX7.W_N01);
				Testy.DMUXNastav(0, 0, Tester.DMUX2.I2C, Tester.DMUX3.CH3, 0, 0, Tester.DMUX6.I2C, 0);
				Testy.BINNastav(Tester.BINPIN.LOAD_TOP, true);						// Tester BIN_LOAD_TOP

				// Unlike EEPROM_WR, the first source output is set to zero and only the second
				// carries 3.6 V, with a shorter 200 ms settle time.
				Testy.ZNastav(0.0, 3.6);							// Set source
				Testy.wait.ms(200);

				WRITE_M24C01_I2CEEPROM.moduleInfo.serialNo = Convert.ToUInt32(Testy.frm.txtVyrC.Text);
				WRITE_M24C01_I2CEEPROM.moduleInfo.PCBver = Testy.HeliosVER_DPS();      // Zapisu musim nastavit hodnoty
				rawbytes = WRITE_M24C01_I2CEEPROM.moduleInfo.Serialize();					 // Zapis HW info + Batt Conts
				Testy.ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, rawbytes, 4);		 //    --||--

				rawbytes = WRITE_M24C01_I2CEEPROM.battery.Serialize();						 // Zapis Bateri info + Batt Const
				Testy.ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, rawbytes, 4);			 //    --||--

				rawbytes = WRITE_M24C01_I2CEEPROM.batteryDuration.Serialize();				 // Zapis Bateri duration
				Testy.ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, rawbytes, 4);	 //    --||--

				rawbytes = WRITE_M24C01_I2CEEPROM.batteryConst.Serialize();					 // Zapis Bateri const
				Testy.ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, rawbytes, 4);		 //    --||--
				Testy.frm.Uloz_do_table(TestName, "OK", 2);

				// Ukoncim testovani 
				OdpojSignal();
			}

			/******************************************************************************
			 * Ctu data z pameti a porovnavam je se zapsanymi
			 */

			private static void B_03_EPROM_RD()
			{ // ! Je nutene po testu B_03_EPROM_WR!!!
				string TestName = "B_03_EEPROM_RD";

				EEPROM.WRITE_M24C01 WRITE_M24C01_I2CEEPROM = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_MODULU);          // Vytvorim pro porovnani
				EEPROM.WRITE_M24C01 READ_M24C01_I2CEEPROM = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_MODULU);          // Vytvorim pro cteni
				byte[] rawbytes = new byte[READ_M24C01_I2CEEPROM.moduleInfo.GetStructSize()];

				// inciace pluga
				Testy.MUXNastav(MUX0.W_N01, MUX1.W_N01, MUX2.W_N07, MUX3.W_N07, MUX4.W_N01, MUX5.W_N01, MUX6.W_N07, MUX7.W_N01);
				Testy.DMUXNastav(0, 0, Tester.DMUX2.I2C, Tester.DMUX3.CH3, 0, 0, Tester.DMUX6.I2C, 0);
				Testy.BINNastav(Tester.BINPIN.LOAD_TOP, true);						// Tester BIN_LOAD_TOP

				Testy.ZNastav(0.0, 3.6);							// Set source
				Testy.wait.ms(200);

				WRITE_M24C01_I2CEEPROM.moduleInfo.serialNo = Convert.ToUInt32(Testy.frm.txtVyrC.Text);
				WRITE_M24C01_I2CEEPROM.moduleInfo.PCBver = Testy.HeliosVER_DPS();      // Zapisu musim nastavit hodnoty

				// Naplnim pamet daty
				Testy.CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref rawbytes, READ_M24C01_I2CEEPROM.moduleInfo.GetStructSize(), 4);              // cteni HW info + Batt Conts
				READ_M24C01_I2CEEPROM.moduleInfo.Deserialize(rawbytes);

				Testy.CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, ref rawbytes, READ_M24C01_I2CEEPROM.battery.GetStructSize(), 4);                  // cteni Bateri info + Batt Const
				READ_M24C01_I2CEEPROM.battery.Deserialize(rawbytes);

				Testy.CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, ref rawbytes, READ_M24C01_I2CEEPROM.batteryDuration.GetStructSize(), 4);          // cteni Bateri duration
				READ_M24C01_I2CEEPROM.batteryDuration.Deserialize(rawbytes);

				Testy.CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, ref rawbytes, READ_M24C01_I2CEEPROM.batteryConst.GetStructSize(), 4);          // cteni Bateri const
				READ_M24C01_I2CEEPROM.batteryConst.Deserialize(rawbytes);

				Testy.frm.Uloz_do_table(TestName, (WRITE_M24C01_I2CEEPROM.IsEqual(READ_M24C01_I2CEEPROM)) ? "OK" : "ERR");

				// Ukoncim testovani 
				OdpojSignal();
			}


			/******************************************************************************
			 * Kontrola vyrobniho cisla zapsaneho v pameti
			 */

			private static void VYR_C_TEST()
			{
				// ! Je nutene po testu B_03_EPROM_WR!!!
				string TestName = "VYR_C_TEST";

				EEPROM.WRITE_M24C01 READ_M24C01_I2CEEPROM = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_MODULU);          // Vytvorim pro cteni
				byte[] rawbytes = new byte[READ_M24C01_I2CEEPROM.moduleInfo.GetStructSize()];

				// inciace pluga
				Testy.MUXNastav(MUX0.W_N01, MUX1.W_N01, MUX2.W_N07, MUX3.W_N07, MUX4.W_N01, MUX5.W_N01, MUX6.W_N07, MUX7.W_N01);
				Testy.DMUXNastav(0, 0, Tester.DMUX2.I2C, Tester.DMUX3.CH3, 0, 0, Tester.DMUX6.I2C, 0);
				Testy.BINNastav(Tester.BINPIN.LOAD_TOP, true);						// Tester BIN_LOAD_TOP

				Testy.ZNastav(0.0, 3.6);							// Set source
				Testy.wait.ms(200);

				// Naplnim pamet daty
				Testy.CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref rawbytes, READ_M24C01_I2CEEPROM.moduleInfo.GetStructSize(), 4);              // cteni HW info + Batt Conts
				READ_M24C01_I2CEEPROM.moduleInfo.Deserialize(rawbytes);
				string VYR_C = READ_M24C01_I2CEEPROM.moduleInfo.serialNo.ToString();
				// The entered serial is parsed the same way as when it is written, so leading zeros
				// or surrounding spaces, such as 0123 against a stored 123, still give OK.
				Testy.frm.Uloz_do_table(TestName, (VYR_C.Equals(Convert.ToUInt32(Testy.frm.txtVyrC.Text).ToString())) ? "OK" : "ERR");

				// A wrong serial number stops the whole run. In that case the exception is thrown
				// before OdpojSignal, so the fixture is not released here.
				if (!Testy.Stav(TestName)) throw new System.Exception("Nesouhlasí VYR_C, nelze pokračovat v testu");
				// Ukoncim testovani 
				OdpojSignal();
			}
		}

		public static partial class elcor3_baterie_EVC2
		{
			public static void Parametry()
			{ // Nacitam ze sablony vybranou operaci a volam jeji metody
				DataTable dt = (DataTable)Testy.frm.grid.DataSource;
				try
				{
					// The TESTUJ filter only applies while that column is shown in the grid.
					DataRow[] rows = dt.Select(Testy.frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");//vyfiltrovani jen zaskrtnutych
					// When no rows are selected the method returns before the tester is opened, so
					// the finally block closes a tester that was never opened.
					if (rows == null || rows.Length.Equals(0)) return;

					Testy.Tester_Open("PPZ315", 10);
					// The board version is read once per run, before any test method uses verDPS.
					verDPS = Testy.HeliosVER_DPS();

					foreach (DataRow row in rows)
					{
						string NazevTestu = row["PARAMETR"].ToString();

						// Rows with no name, or whose result is already recorded, are skipped.
						// Several names map to one method, so once that method has recorded the
						// values for its other names, those names are not run again.
						if (string.IsNullOrEmpty(NazevTestu) || !string.IsNullOrEmpty(Testy.Namereno(NazevTestu))) continue;//nema smysl pokol neni nazev nastaven nebo kdyz byl test jiz proveden
						Testy.frm.Blikej_gridem(NazevTestu);
						switch (NazevTestu)
						{
							# region 1. Iicializace testu
							case "POLE":
							case "POLE_D_VYR_C":
							case "TESTER_VYR_C":
								Tester_identif();
								break;
							case "VER_DPS":
								VER_DPS();
								break;
							case "KONT_VYR_CISLA":
								KONT_VYR_CISLA();
								break;
							#endregion
							#region Kalibrace zateze

							case "KALIBZ":
								KalibZ();
								break;
							#endregion
							#region 1. Mereni menu

							case "IKL_MIN":
							case "IKL_MAX":
							case "U_BAT_MIN":
							case "U_BAT_MAX":
								IKL_MIN();
								break;
							#endregion
							#region 2. EEPROM R/W

							case "EEPROM":
								EEPROM();
								break;
							case "BAT_EEPROM":
								BAT_EEPROM();
								break;
							case "EEPROM_TEST":
								EEPROM_TEST();
								break;
							case "BAT_EEPROM_TEST":
								BAT_EEPROM_TEST();
								break;
							#endregion
							#region 3. Kalibrace

							case "KALIBZ0P_3V3":
							case "IKL_VCC_MIN":
							case "IKL_VCC_MAX":
							case "U_OUT_MIN":
							case "U_OUT_MAX":
								KALIBZ0P_3V3();
								break;

							#endregion
							#region 4. Zkratove proudy

							case "I_ZKRAT_3_6_V_MIN":
							case "I_ZKRAT_3_6_V_MAX":
							case "I_ZKRAT_2_5_V_MIN":
							case "I_ZKRAT_2_5_V_MAX":
							case "I_ZKRAT_Q1_MIN":
							case "I_ZKRAT_Q1_MAX":
							case "I_ZKRAT_Q2_MIN":
							case "I_ZKRAT_Q2_MAX":
							case "I_ZKRAT_Q3_MIN":
							case "I_ZKRAT_Q3_MAX":
								I_ZKRAT_3_6_V_MIN();
								break;
							#endregion
							#region 5. Mereni kalib zatize
							// Kalibrace zateze a mereni zkratovaneho proudu
							case "I_ZATEZ_MIN":
							case "I_ZATEZ_MAX":
							case "U_OUT_ZAT_MIN":
							case "U_OUT_ZAT_MAX":
							case "HODNOTA_R1_R2_MIN":
							case "HODNOTA_R1_R2_MAX":
							case "ODPOR_Q1_Q2_Q3_MIN":
							case "ODPOR_Q1_Q2_Q3_MAX":

								I_ZATEZ_MIN();
								break;


							#endregion
							#region 6. Testovani zdroje J2 a J5
							case "U_D2_MIN":
							case "U_D2_MAX":
							case "U_D3_MIN":
							case "U_D3_MAX":
								U_D2_MIN();
								break;

							#endregion
							#region 7. Bateriove testy
							case "BAT_ZKRAT_MIN":
							case "BAT_ZKRAT_MAX":
								BAT_ZKRAT_MIN();
								break;
							case "BAT_U_OUT_MIN":
							case "BAT_U_OUT_MAX":
								BAT_U_OUT_MIN();
								break;
							case "BAT_I_ZAT_MIN":
							case "BAT_I_ZAT_MAX":
							case "BAT_J5_MIN":
							case "BAT_J5_MAX":
								BAT_I_ZAT_MIN();
								break;

							#endregion
							// Names not listed here are skipped without recording anything.
							default:
								break;
						}
					}
				}
				finally
				{
					// The tester is closed even when a test throws, such as the serial number
					// check.
					Testy.Tester_Close();
				}
			}

			/******************************************************************************
			 * Restart zarizeni vypnutim napajeni
			 */
			private static void Restart_device()
			{
				Testy.ZNastav(0, 0);					// odpojime zdroj
				Testy.MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
				// The supply stays off for 150 ms before power is restored, so the unit sees a
				// real power cycle.
				Testy.wait.ms(150);
				Testy.ZNastav(3.6, 0);				// zpet zapunojon zdroj
				PELMELIO.Pelmelio.ClearDatCasGlobal();
			}

			private static void OdpojSignal()
			{
				// The pins are cleared first and the source is switched off last, so no load or
				// signal path is changed while the unit is still powered from a pin.
				Testy.BINNastav(0x0000);								// Tester neni v inicializacnim rezimu
				Testy.MUXNastav(MUX0.W_N01, MUX1.W_N01, MUX2.W_N01, MUX3.W_N01, MUX4.W_N01, MUX5.W_N01, MUX6.W_N01, MUX7.W_N01);
				Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				Testy.MNastav(MERVST.MODE_MERENI_SVORKOVNICOVE, 0);
				Testy.ZNastav(0, 0);
			}


			/******************************************************************************
			 * Kontrola vyrobniho cisla zapsaneho v pameti
			 */
			private static void KONT_VYR_CISLA()
			{
				string TestName = "KONT_VYR_CISLA";

				// The module type is fixed here instead of taken from OPERACE_TEST_MODULU, so the
				// size read and the layout decoded are always those of this type.
				EEPROM.WRITE_M24C01 READ_M24C01_I2CEEPROM = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.HELIOS_BNS_VDB2_PRODUKCE_DPS_VER_5_X);          // Vytvorim pro cteni
				byte[] rawbytes = new byte[READ_M24C01_I2CEEPROM.moduleInfo.GetStructSize()];

				// inciace pluga
				Testy.MUXNastav(MUX0.W_N01, MUX1.W_N01, MUX2.W_N07, MUX3.W_N07, MUX4.W_N01, MUX5.W_N01, MUX6.W_N07, MUX7.W_N01);
				Testy.DMUXNastav(0, 0, Tester.DMUX2.I2C, Tester.DMUX3.CH3, 0, 0, Tester.DMUX6.I2C, 0);
				Testy.ZNastav(3.3, 3.3);							// Set source (VCC = 3.3V)
				Testy.BINNastav(Tester.BINPIN.BIN5, true);
				Testy.BINNastav(Tester.BINPIN.LOAD_I2C, true);									//  I2C ani spinaji externi loady
				Testy.wait.ms(1000);

				// Naplnim pamet daty
				Testy.CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref rawbytes, rawbytes.Length, 4);              // cteni HW info + Batt Conts
				READ_M24C01_I2CEEPROM.moduleInfo.Deserialize(rawbytes);

				// The comparison is numeric, so leading zeros in the entered serial do not matter,
				// but non-numeric text throws instead of giving ERR.
				Testy.frm.Uloz_do_table(TestName, (READ_M24C01_I2CEEPROM.moduleInfo.serialNo == (Convert.ToUInt32(Testy.frm.txtVyrC.Text))) ? "OK" : "ERR");

				// As in VYR_C_TEST, the exception is thrown before OdpojSignal, so the fixture is
				// not released here.
				if (!Testy.Stav(TestName)) throw new System.Exception("Špatně zapsané výrobní číslo");
				// Ukoncim testovani 
				OdpojSignal();
			}


			/******************************************************************************
			 * Kalibrace zateze
			 */

			private static void KalibZ()
			{
				string TestName = "KALIBZ";

				Testy.MUXNastav(MUX0.TESTPIN, MUX1.W_N01, MUX2.W_N01, MUX3.W_N01, MUX4.W_N01, MUX5.W_N01, MUX6.W_N01, MUX7.W_N01);
				Testy.DMUXNastav(Tester.DMUX0.K_KALIBZ, 0, 0, 0, 0, 0, 0, 0);                    // Nastav kalibacni zatez       

				Testy.ZNastav(3.0f, 0.0f);                          // Set source (VCC = 3V)
				Testy.wait.ms(100);
				// The raw mask switches on a single pin, here the one that is otherwise named
				// LOAD_I2C.
				Testy.BINNastav(0x0010);							//  I2C ani spinaji externi loady
				Testy.MNastav(MERVST.MODE_ZKRAT, 0);
				Testy.wait.ms(100);
				// The calibration is run at 3 V to match the source set above, and its result is
				// stored with precision 3.
				double CurrentI = Testy.KalibZ0(3.0f, 0.2);             // Kalibrace zateze pro 3V
				Testy.frm.Uloz_do_table(TestName, CurrentI.ToString(), 3);



				// Ukoncim testovani 
				OdpojSignal();
			}
		}
	}
}
