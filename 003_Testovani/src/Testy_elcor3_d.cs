/*
 * Four private test steps of the EXT1 extension in the Testy partial class, run on a fixture
 * against the module at AdrModul. Each step first sets the fixture with MUXNastav, DMUXNastav,
 * BINNastav, MNastav and ZNastav, then waits a fixed time. It then reads values with CtiPrumer or
 * from module registers over Modbus on usbC0, and stores each one under a text key through
 * frm.Uloz_do_table. Most readings are stored twice, under a _MIN and a _MAX key with the same
 * value. Each step ends with OdpojSignal. usbC0, usbC1, AdrModul, kons_proudu and frm come from
 * the enclosing class.
 */
using MODBUS;
using System.Windows.Forms;
using Tester;

namespace Testovani
{
	internal static partial class Testy
	{
		public static partial class elcor3_d_EXT1 {

			/// <summary>
			/// Measures the off-state input voltages of DI3 to DI8, then checks pulse counting on
			/// each of those inputs through module registers 426 to 456.
			/// </summary>
			private static void U_DI3_OFF_MIN()
			{
				string mer = "U_DI3_OFF_MIN";
				double mer_hod;
				double hod;
				ushort adr = 402;

				// The module is programmed with the DI_AI type before any reading, so the later
				// register reads use that configuration.
				PROG(ELCOR3MODULY.Modul.T_EXT1_Const.TYP_EXT1_INFO.DI_AI);

				// In this first reading the seventh DMUXNastav argument is 0, stored as DI3. The
				// next five blocks change only that argument, to 1 to 5, and store the readings as
				// DI4 to DI8.
				MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.U2P, MUX4.NC, MUX5.NC, MUX6.U3P, MUX7.NC); //asi pozor na DI4, DI5 z U3P
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				BINNastav(0b_0000_0000_0001_0001);
				MNastav(MERVST.CIT_I_ODB, 0);
				ZNastav(3.6, 0);
				wait.ms(500);
				CtiPrumer(out mer_hod, 100, 500);
				mer_hod *= 2; //delic
				frm.Uloz_do_table("U_DI3_OFF_MIN", mer_hod.ToString(), 2);
				frm.Uloz_do_table("U_DI3_OFF_MAX", mer_hod.ToString(), 2);

				DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
				wait.ms(500);
				CtiPrumer(out mer_hod, 100, 500);
				mer_hod *= 2; //delic
				frm.Uloz_do_table("U_DI4_OFF_MIN", mer_hod.ToString(), 2);
				frm.Uloz_do_table("U_DI4_OFF_MAX", mer_hod.ToString(), 2);

				DMUXNastav(0, 0, 0, 0, 0, 0, 2, 0);
				wait.ms(500);
				CtiPrumer(out mer_hod, 100, 500);
				mer_hod *= 2; //delic
				frm.Uloz_do_table("U_DI5_OFF_MIN", mer_hod.ToString(), 2);
				frm.Uloz_do_table("U_DI5_OFF_MAX", mer_hod.ToString(), 2);

				DMUXNastav(0, 0, 0, 0, 0, 0, 3, 0);
				wait.ms(500);
				CtiPrumer(out mer_hod, 100, 500);
				mer_hod *= 2; //delic
				frm.Uloz_do_table("U_DI6_OFF_MIN", mer_hod.ToString(), 2);
				frm.Uloz_do_table("U_DI6_OFF_MAX", mer_hod.ToString(), 2);

				DMUXNastav(0, 0, 0, 0, 0, 0, 4, 0);
				wait.ms(500);
				CtiPrumer(out mer_hod, 100, 500);
				mer_hod *= 2; //delic
				frm.Uloz_do_table("U_DI7_OFF_MIN", mer_hod.ToString(), 2);
				frm.Uloz_do_table("U_DI7_OFF_MAX", mer_hod.ToString(), 2);

				DMUXNastav(0, 0, 0, 0, 0, 0, 5, 0);
				wait.ms(500);
				CtiPrumer(out mer_hod, 100, 500);
				mer_hod *= 2; //delic
				frm.Uloz_do_table("U_DI8_OFF_MIN", mer_hod.ToString(), 2);
				frm.Uloz_do_table("U_DI8_OFF_MAX", mer_hod.ToString(), 2);

				MUXNastav(MUX0.Z5, MUX1.Z4, MUX2.Z1, MUX3.Z1, MUX4.Z0, MUX5.Z0, MUX6.NC, MUX7.NC);
				DMUXNastav(7, 7, 6, 6, 6, 6, 0, 0);
				BINNastav(0b_0000_0000_0001_0001);
				MNastav(MERVST.CIT_I_ODB, 0);
				ZNastav(3.6, 0);
				// Registers 426, 432, 438, 444, 450 and 456 are 6 apart, one per input, and are
				// the same addresses the loop reads. Each gets the same write before the loop
				// starts.
				MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 374, AdrModul, 426, MODBUS.SECTION.Tovarni, 2);
				MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 374, AdrModul, 432, MODBUS.SECTION.Tovarni, 2);
				MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 374, AdrModul, 438, MODBUS.SECTION.Tovarni, 2);
				MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 374, AdrModul, 444, MODBUS.SECTION.Tovarni, 2);
				MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 374, AdrModul, 450, MODBUS.SECTION.Tovarni, 2);
				MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 374, AdrModul, 456, MODBUS.SECTION.Tovarni, 2);
				// Short pause after the six register writes, before the first input is driven.
				wait.ms(100);

				for (int i = 0; i < 6; i++) //vstupni a vystupni piny
				{
					// Each case sets a pattern with MUX2 at Z1, waits 100 ms, then sets the same
					// pattern with MUX2 at Z0. MUX3 to MUX5 differ per case and pick the input.
					// Pass i uses register 426 + 6*i, for example i = 3 gives 444 for IMP_DI6.
					switch (i)
					{
						case 0:
							mer = "IMP_DI3";
							MUXNastav(MUX0.Z5, MUX1.Z4, MUX2.Z1, MUX3.Z1, MUX4.Z0, MUX5.Z0, MUX6.NC, MUX7.NC);
							wait.ms(100);
							MUXNastav(MUX0.Z5, MUX1.Z4, MUX2.Z0, MUX3.Z1, MUX4.Z0, MUX5.Z0, MUX6.NC, MUX7.NC);
							adr = 426;
							break;
						case 1:
							mer = "IMP_DI4";
							MUXNastav(MUX0.Z5, MUX1.Z4, MUX2.Z1, MUX3.Z1, MUX4.Z1, MUX5.Z0, MUX6.NC, MUX7.NC);
							wait.ms(100);
							MUXNastav(MUX0.Z5, MUX1.Z4, MUX2.Z0, MUX3.Z1, MUX4.Z1, MUX5.Z0, MUX6.NC, MUX7.NC);
							adr = 432;
							break;
						case 2:
							mer = "IMP_DI5";
							MUXNastav(MUX0.Z5, MUX1.Z4, MUX2.Z1, MUX3.Z1, MUX4.Z0, MUX5.Z1, MUX6.NC, MUX7.NC);
							wait.ms(100);
							MUXNastav(MUX0.Z5, MUX1.Z4, MUX2.Z0, MUX3.Z1, MUX4.Z0, MUX5.Z1, MUX6.NC, MUX7.NC);
							adr = 438;
							break;
						case 3:
							mer = "IMP_DI6";
							MUXNastav(MUX0.Z5, MUX1.Z4, MUX2.Z1, MUX3.Z0, MUX4.Z1, MUX5.Z0, MUX6.NC, MUX7.NC);
							wait.ms(100);
							MUXNastav(MUX0.Z5, MUX1.Z4, MUX2.Z0, MUX3.Z0, MUX4.Z1, MUX5.Z0, MUX6.NC, MUX7.NC);
							adr = 444;
							break;
						case 4:
							mer = "IMP_DI7";
							MUXNastav(MUX0.Z5, MUX1.Z4, MUX2.Z1, MUX3.Z0, MUX4.Z0, MUX5.Z1, MUX6.NC, MUX7.NC);
							wait.ms(100);
							MUXNastav(MUX0.Z5, MUX1.Z4, MUX2.Z0, MUX3.Z0, MUX4.Z0, MUX5.Z1, MUX6.NC, MUX7.NC);
							adr = 450;
							break;
						case 5:
							mer = "IMP_DI8";
							MUXNastav(MUX0.Z5, MUX1.Z4, MUX2.Z1, MUX3.Z0, MUX4.Z1, MUX5.Z1, MUX6.NC, MUX7.NC);
							wait.ms(100);
							MUXNastav(MUX0.Z5, MUX1.Z4, MUX2.Z0, MUX3.Z0, MUX4.Z1, MUX5.Z1, MUX6.NC, MUX7.NC);
							adr = 456;
							break;
					}
					// 3000 ms wait before the register of the driven input is read.
					wait.ms(3000);
					MODBUS.Modbus.CtiRegModbus(usbC0, out mer_hod, AdrModul, adr, 2);
					frm.Uloz_do_table(mer, mer_hod.ToString(), 2);
					// mer_hod is reset because it now collects the sum of all six registers. Each
					// read lands in hod first.
					mer_hod = 0;
					MODBUS.Modbus.CtiRegModbus(usbC0, out hod, AdrModul, 426, 2);
					mer_hod += hod;
					MODBUS.Modbus.CtiRegModbus(usbC0, out hod, AdrModul, 432, 2);
					mer_hod += hod;
					MODBUS.Modbus.CtiRegModbus(usbC0, out hod, AdrModul, 438, 2);
					mer_hod += hod;
					MODBUS.Modbus.CtiRegModbus(usbC0, out hod, AdrModul, 444, 2);
					mer_hod += hod;
					MODBUS.Modbus.CtiRegModbus(usbC0, out hod, AdrModul, 450, 2);
					mer_hod += hod;
					MODBUS.Modbus.CtiRegModbus(usbC0, out hod, AdrModul, 456, 2);
					mer_hod += hod;
					// The _ALL key holds the total over all six inputs. For example, if IMP_DI3
					// reads 10 and the other five read 0, IMP_DI3_ALL is also 10. A larger total
					// means counts also showed up on other registers.
					frm.Uloz_do_table(mer + "_ALL", mer_hod.ToString(), 2);
					// Repeats the pre-loop write on the register just read, so the next pass's
					// _ALL sum sees this register in that state again.
					MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 374, AdrModul, adr, MODBUS.SECTION.Tovarni, 2);
				}
				OdpojSignal();
			}

			/// <summary>
			/// Reads the analogue supply voltage with AVCC switched by Modbus coils. It then
			/// compares the module's AI1 and AI2 register readings with reference values measured
			/// on the fixture at two settings, ZNastav 2.036 and 10.18.
			/// </summary>
			private static void VCC_ADC_Q11_OFF_MIN()
			{
				double mer_hod;
				double mer_hod2;
				double mer_hod3;
				long hod = 0;

				MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				// Sets the fixture with bit 0 only, then 100 ms later with bits 0, 4 and 11,
				// before the module is programmed.
				BINNastav(0b_0000_0000_0000_0001);
				MNastav(MERVST.CIT_I_ODB, 0);
				ZNastav(3.6, 0);
				wait.ms(100);
				BINNastav(0b_0000_1000_0001_0001);
				wait.ms(200);

				PROG(ELCOR3MODULY.Modul.T_EXT1_Const.TYP_EXT1_INFO.DI_AI);

				MUXNastav(MUX0.Z5, MUX1.Z4, MUX2.U3, MUX3.U2P, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
				DMUXNastav(7, 7, 1, 0, 0, 0, 0, 0);
				BINNastav(0b_0000_0000_0001_0001);
				MNastav(MERVST.CIT_I_ODB, 0);
				ZNastav(3.6, 0);
				wait.ms(500);

				// Each coil group is preceded by PovolZapisModbus with 374 and the service
				// section. The same sequence is repeated before AVCC is switched off.
				MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 374, MODBUS.SECTION.Servisni, 3);
				wait.ms(500);
				MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.ZapVypTestMod, true, 3);
				wait.ms(300);

				//VCC_ADC_Q11_ON

				MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.AVCC_ON, true, 3);
				// 1000 ms wait after the AVCC_ON coil is set before averaging.
				wait.ms(1000);
				CtiPrumer(out mer_hod, 100, 500);
				frm.Uloz_do_table("VCC_ADC_Q11_OFF_MIN", mer_hod.ToString(), 2);
				frm.Uloz_do_table("VCC_ADC_Q11_OFF_MAX", mer_hod.ToString(), 2);

				//VCC_ADC_Q11_OFF

				MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 374, MODBUS.SECTION.Servisni, 3);
				wait.ms(500);
				MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.ZapVypTestMod, true, 3);
				wait.ms(300);
				MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.AVCC_ON, false, 3);
				wait.ms(500);

				MUXNastav(MUX0.NC, MUX1.NC, MUX2.U3, MUX3.U2P, MUX4.Z1, MUX5.NC, MUX6.NC, MUX7.NC);
				DMUXNastav(0, 0, 1, 0, 3, 0, 0, 0);
				BINNastav(0b_0000_0000_0001_0001);
				MNastav(MERVST.CIT_I_ODB, 0);
				ZNastav(3.6, 0);
				wait.ms(500);
				CtiPrumer(out mer_hod, 100, 500);
				frm.Uloz_do_table("VCC_ADC_Q11_ON_ZATEZ_MIN", mer_hod.ToString(), 2);
				frm.Uloz_do_table("VCC_ADC_Q11_ON_ZATEZ_MAX", mer_hod.ToString(), 2);

				MUXNastav(MUX0.NC, MUX1.NC, MUX2.Z3, MUX3.Z2, MUX4.Z1, MUX5.NC, MUX6.NC, MUX7.NC);
				DMUXNastav(0, 0, 1, 2, 3, 0, 0, 0);
				BINNastav(0b_0000_0000_0001_0001);
				// MNastav switches to CIT_P_ODB for the dU keys. Every other reading in this block
				// stays on CIT_I_ODB.
				MNastav(MERVST.CIT_P_ODB, 0);
				ZNastav(3.6, 0);
				wait.ms(500);
				CtiPrumer(out mer_hod, 100, 500);
				frm.Uloz_do_table("dU_Q11_MIN", mer_hod.ToString(), 2);
				frm.Uloz_do_table("dU_Q11_MAX", mer_hod.ToString(), 2);

				MUXNastav(MUX0.Z5, MUX1.Z4, MUX2.NC, MUX3.U2P, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.Z4);
				DMUXNastav(7, 7, 0, 0, 0, 0, 0, 0);
				BINNastav(0b_0000_0000_0001_0101); //cerveny pitani, ziva zem
				MNastav(MERVST.CIT_P_ODB, 0);
				ZNastav(3.6, 2.036);
				wait.ms(1000);
				CtiPrumer(out mer_hod, 100, 500);
				// Converts the fixture reading by dividing by 390 and multiplying by 10. For
				// example, a reading of 0.156 gives 0.004. The result is kept in mer_hod3 as the
				// reference for the error below.
				mer_hod = mer_hod / 390d * 10d;
				mer_hod3 = mer_hod;
				frm.Uloz_do_table("AI1_IREF_4MA", mer_hod.ToString(), 4);

				// FStartMereniModbus is called before registers 396 and 397 are read with count 1.
				// Each raw value is scaled by kons_proudu.
				MODBUS.Modbus.FStartMereniModbus(usbC0, 0, 2);
				MODBUS.Modbus.CtiRegModbus(usbC0, out hod, AdrModul, 396, 1, 2);
				mer_hod = hod * kons_proudu;
				frm.Uloz_do_table("AI1_AI1_4MA_MIN", mer_hod.ToString(), 4);
				frm.Uloz_do_table("AI1_AI1_4MA_MAX", mer_hod.ToString(), 4);

				// The AI1 value is kept in mer_hod2, because mer_hod is overwritten by the AI2
				// read next.
				mer_hod2 = mer_hod;
				MODBUS.Modbus.CtiRegModbus(usbC0, out hod, AdrModul, 397, 1, 2);
				mer_hod = hod * kons_proudu;
				frm.Uloz_do_table("AI2_AI1_4MA_MIN", mer_hod.ToString(), 4);
				frm.Uloz_do_table("AI2_AI1_4MA_MAX", mer_hod.ToString(), 4);
				// Error is (module value - reference) / 0.025 * 100. For example, 0.00405 against
				// 0.004 gives 0.2, and a module reading below the reference gives a negative
				// result.
				mer_hod = (mer_hod2 - mer_hod3) / 0.025d * 100d; //NPV_ADC vypocet chyby  25mA
				frm.Uloz_do_table("AI1_4MA_ERR_MIN", mer_hod.ToString(), 4);
				frm.Uloz_do_table("AI1_4MA_ERR_MAX", mer_hod.ToString(), 4);

				ZNastav(3.6, 10.18);
				wait.ms(1000);
				CtiPrumer(out mer_hod, 100, 500);
				mer_hod = mer_hod / 390d * 10d;
				frm.Uloz_do_table("AI1_IREF_20MA", mer_hod.ToString(), 4);

				// The 20 mA reference replaces the 4 mA one in mer_hod3. Only register 396 is read
				// at this setting.
				mer_hod3 = mer_hod;
				MODBUS.Modbus.FStartMereniModbus(usbC0, 0, 2);
				MODBUS.Modbus.CtiRegModbus(usbC0, out hod, AdrModul, 396, 1, 2);
				mer_hod = hod * kons_proudu;
				frm.Uloz_do_table("AI1_AI1_20MA_MIN", mer_hod.ToString(), 4);
				frm.Uloz_do_table("AI1_AI1_20MA_MAX", mer_hod.ToString(), 4);

				mer_hod2 = mer_hod;
				mer_hod = (mer_hod2 - mer_hod3) / 0.025d * 100d; //NPV_ADC vypocet chyby  25mA
				frm.Uloz_do_table("AI1_20MA_ERR_MIN", mer_hod.ToString(), 4);
				frm.Uloz_do_table("AI1_20MA_ERR_MAX", mer_hod.ToString(), 4);

				// The second channel is selected by the last DMUXNastav argument set to 1 and
				// BINNastav bit 3 in place of bit 2. The rest of the setup is the same as for AI1.
				MUXNastav(MUX0.Z5, MUX1.Z4, MUX2.NC, MUX3.U2P, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.Z4);
				DMUXNastav(7, 7, 0, 0, 0, 0, 0, 1);
				BINNastav(0b_0000_0000_0001_1001);//cerveny proud2, ziva zem2
				MNastav(MERVST.CIT_P_ODB, 0);
				ZNastav(3.6, 2.036);
				wait.ms(1000);
				CtiPrumer(out mer_hod, 100, 500);
				mer_hod = mer_hod / 390d * 10d;
				frm.Uloz_do_table("AI2_IREF_4MA", mer_hod.ToString(), 4);
				mer_hod3 = mer_hod;
				MODBUS.Modbus.FStartMereniModbus(usbC0, 0, 2);
				MODBUS.Modbus.CtiRegModbus(usbC0, out hod, AdrModul, 396, 1, 2);
				mer_hod = hod * kons_proudu;
				frm.Uloz_do_table("AI1_AI2_4MA_MIN", mer_hod.ToString(), 4);
				frm.Uloz_do_table("AI1_AI2_4MA_MAX", mer_hod.ToString(), 4);
				MODBUS.Modbus.CtiRegModbus(usbC0, out hod, AdrModul, 397, 1, 2);
				mer_hod = hod * kons_proudu;
				frm.Uloz_do_table("AI2_AI2_4MA_MIN", mer_hod.ToString(), 4);
				frm.Uloz_do_table("AI2_AI2_4MA_MAX", mer_hod.ToString(), 4);

				mer_hod2 = mer_hod;
				mer_hod = (mer_hod2 - mer_hod3) / 0.025d * 100d; //NPV_ADC vypocet chyby  25mA
				frm.Uloz_do_table("AI2_4MA_ERR_MIN", mer_hod.ToString(), 4);
				frm.Uloz_do_table("AI2_4MA_ERR_MAX", mer_hod.ToString(), 4);

				ZNastav(3.6, 10.18);
				wait.ms(1000);
				CtiPrumer(out mer_hod, 100, 500);
				mer_hod = mer_hod / 390d * 10d;
				frm.Uloz_do_table("AI2_IREF_20MA", mer_hod.ToString(), 4);
				// Here mer_hod2 holds the reference and mer_hod the module value, so the error
				// formula is written the other way round. It still gives module minus reference.
				mer_hod2 = mer_hod;
				MODBUS.Modbus.FStartMereniModbus(usbC0, 0, 2);
				MODBUS.Modbus.CtiRegModbus(usbC0, out hod, AdrModul, 397, 1, 2);
				mer_hod = hod * kons_proudu;
				frm.Uloz_do_table("AI2_AI2_20MA_MIN", mer_hod.ToString(), 4);
				frm.Uloz_do_table("AI2_AI2_20MA_MAX", mer_hod.ToString(), 4);
				mer_hod = (mer_hod - mer_hod2) / 0.025d * 100d; //NPV_ADC vypocet chyby 25mA
				frm.Uloz_do_table("AI2_20MA_ERR_MIN", mer_hod.ToString(), 4);
				frm.Uloz_do_table("AI2_20MA_ERR_MAX", mer_hod.ToString(), 4);

				OdpojSignal();
			}

			/// <summary>
			/// Reads the U1P and U2P voltages with Q4 off and loaded. It reads the dU values with
			/// MNastav on CIT_P_ODB, then tests RS485 traffic between usbC0 and usbC1 with and
			/// without EXTB routed.
			/// </summary>
			private static void U1P_Q4_OFF_MIN()
			{
				double mer_hod;
				MUXNastav(MUX0.NC, MUX1.NC, MUX2.Z3, MUX3.U2N, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
				DMUXNastav(0, 0, 3, 3, 0, 0, 0, 0);
				BINNastav(0b_0000_0000_0000_0001);
				MNastav(MERVST.CIT_I_ODB, 0);
				ZNastav(3.6, 0);

				wait.ms(500);
				CtiPrumer(out mer_hod, 100, 500);
				frm.Uloz_do_table("U1P_Q4_OFF_MIN", mer_hod.ToString(), 2);
				frm.Uloz_do_table("U1P_Q4_OFF_MAX", mer_hod.ToString(), 2);

				// Only the fourth DMUXNastav argument changes, from 3 to 4, switching from the U1P
				// to the U2P reading.
				DMUXNastav(0, 0, 3, 4, 0, 0, 0, 0);
				wait.ms(500);
				CtiPrumer(out mer_hod, 100, 500);
				frm.Uloz_do_table("U2P_Q4_OFF_MIN", mer_hod.ToString(), 2);
				frm.Uloz_do_table("U2P_Q4_OFF_MAX", mer_hod.ToString(), 2);

				MUXNastav(MUX0.NC, MUX1.NC, MUX2.Z3, MUX3.U2N, MUX4.Z1, MUX5.NC, MUX6.NC, MUX7.Q4);
				DMUXNastav(0, 0, 3, 3, 4, 0, 0, 6);
				BINNastav(0b_0000_0000_0000_0001);
				MNastav(MERVST.CIT_I_ODB, 0);
				ZNastav(3.6, 0);
				wait.ms(500);
				CtiPrumer(out mer_hod, 100, 500);
				frm.Uloz_do_table("U1P_Q4_ON_ZATEZ_MIN", mer_hod.ToString(), 2);
				frm.Uloz_do_table("U1P_Q4_ON_ZATEZ_MAX", mer_hod.ToString(), 2);

				MUXNastav(MUX0.NC, MUX1.NC, MUX2.Z4, MUX3.U2P, MUX4.Z1, MUX5.NC, MUX6.NC, MUX7.Q4);
				DMUXNastav(0, 0, 0, 3, 4, 0, 0, 6);
				BINNastav(0b_0000_0000_0000_0001);
				// The dU readings use MUX2 at Z4 and MUX3 at U2P instead of Z3 and U2N, together
				// with CIT_P_ODB.
				MNastav(MERVST.CIT_P_ODB, 0);
				ZNastav(3.6, 0);
				wait.ms(500);
				CtiPrumer(out mer_hod, 100, 500);
				frm.Uloz_do_table("dU_U1P_MIN", mer_hod.ToString(), 2);
				frm.Uloz_do_table("dU_U1P_MAX", mer_hod.ToString(), 2);

				MUXNastav(MUX0.NC, MUX1.NC, MUX2.Z3, MUX3.U2N, MUX4.Z1, MUX5.NC, MUX6.NC, MUX7.Q4);
				DMUXNastav(0, 0, 3, 4, 5, 0, 0, 6);
				BINNastav(0b_0000_0000_0000_0001);
				MNastav(MERVST.CIT_I_ODB, 0);
				ZNastav(3.6, 0);
				wait.ms(500);
				CtiPrumer(out mer_hod, 100, 500);
				frm.Uloz_do_table("U2P_Q4_ON_ZATEZ_MIN", mer_hod.ToString(), 2);
				frm.Uloz_do_table("U2P_Q4_ON_ZATEZ_MAX", mer_hod.ToString(), 2);

				MUXNastav(MUX0.NC, MUX1.NC, MUX2.Z4, MUX3.U2P, MUX4.Z1, MUX5.NC, MUX6.NC, MUX7.Q4);
				DMUXNastav(0, 0, 0, 4, 5, 0, 0, 6);
				BINNastav(0b_0000_0000_0000_0001);
				MNastav(MERVST.CIT_P_ODB, 0);
				ZNastav(3.6, 0);
				wait.ms(500);
				CtiPrumer(out mer_hod, 100, 500);
				frm.Uloz_do_table("dU_U2P_MIN", mer_hod.ToString(), 2);
				frm.Uloz_do_table("dU_U2P_MAX", mer_hod.ToString(), 2);

				MUXNastav(MUX0.Z5, MUX1.Z4, MUX2.NC, MUX3.NC, MUX4.U1RX_DI, MUX5.U1TX_DO, MUX6.NC, MUX7.Q4);
				DMUXNastav(6, 6, 0, 0, 1, 1, 0, 7);
				BINNastav(0b_0000_0000_0000_0001);
				MNastav(MERVST.CIT_I_ODB, 0);
				ZNastav(3.6, 0);
				wait.ms(100);
				// DTR is set low on usbC0 and high on usbC1 before the exchange.
				usbC0.SetDtr(false);
				usbC1.SetDtr(true);
				bool err = TestKomunikace(usbC1, usbC0, 50);
				// The result is OK only when both calls return true. The two calls use the same
				// arguments with usbC0 and usbC1 in swapped order.
				err &= TestKomunikace(usbC0, usbC1, 50);
				frm.Uloz_do_table("COM_RS485", err ? "OK" : "ERR");

				MUXNastav(MUX0.Z5, MUX1.Z4, MUX2.NC, MUX3.NC, MUX4.U1RX_DI, MUX5.U1TX_DO, MUX6.NC, MUX7.EXTB);
				wait.ms(100);
				// With MUX7 on EXTB, the expected result flips for the call that puts usbC1 first.
				// OK is stored only if that call fails and the call with usbC0 first still
				// succeeds.
				err = !TestKomunikace(usbC1, usbC0, 50);
				err &= TestKomunikace(usbC0, usbC1, 50);
				frm.Uloz_do_table("COM_RS485_DIS_EXTB", err ? "OK" : "ERR");

				OdpojSignal();
			}

			/// <summary>
			/// Measures UZ between Z3 and Z4. It takes one scaled reading before and one after,
			/// named IZT1 and IZT2, under the same fixture setup.
			/// </summary>
			private static void UZ_Z3_Z4_MIN()
			{
				MUXNastav(MUX0.NC,MUX1.NC,MUX2.NC,MUX3.NC,MUX4.NC,MUX5.NC,MUX6.NC,MUX7.NC);
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				// Starts from an all-NC routing with only BINNastav bit 8 set and both ZNastav
				// values at 0, then waits 500 ms before switching.
				BINNastav(0b_0000_0001_0000_0000);
				MNastav(MERVST.CIT_I_ODB, 0);
				ZNastav(0, 0);
				wait.ms(500);

				MUXNastav(MUX0.U2X, MUX1.NC, MUX2.Z4, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
				DMUXNastav(2, 0, 4, 0, 0, 0, 0, 0);
				BINNastav(0b_0000_0001_0010_0000);
				MNastav(MERVST.CIT_P_ODB, 0);
				// The second ZNastav value is 8 for both IZT readings and 10 for the UZ reading.
				ZNastav(0, 8);
				wait.ms(1000);
				double mer;
				CtiPrumer(out mer, 100, 500);
				// The averaged reading is divided by -22000, which also flips its sign. For
				// example, -11 gives 0.0005. Only the MAX key is stored for the IZT values.
				mer /= -22000;
				frm.Uloz_do_table("IZT1_Z3_Z4_MAX", mer.ToString(), 2);

				MUXNastav(MUX0.NC, MUX1.NC, MUX2.U3, MUX3.U2P, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
				DMUXNastav(0, 0, 4, 0, 0, 0, 0, 0);
				BINNastav(0b_0000_0001_0010_0000);
				MNastav(MERVST.CIT_I_ODB, 0);
				ZNastav(0, 10);
				wait.ms(1000);
				CtiPrumer(out mer, 100, 500);
				frm.Uloz_do_table("UZ_Z3_Z4_MIN", mer.ToString(), 2);
				frm.Uloz_do_table("UZ_Z3_Z4_MAX", mer.ToString(), 2);

				// Repeats the first IZT setup exactly, so IZT2 can be compared with IZT1 taken
				// before the UZ reading.
				MUXNastav(MUX0.U2X, MUX1.NC, MUX2.Z4, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
				DMUXNastav(2, 0, 4, 0, 0, 0, 0, 0);
				BINNastav(0b_0000_0001_0010_0000);
				MNastav(MERVST.CIT_P_ODB, 0);
				ZNastav(0, 8);
				wait.ms(1000);
				CtiPrumer(out mer, 100, 500);
				mer /= -22000;
				frm.Uloz_do_table("IZT2_Z3_Z4_MAX", mer.ToString(), 2);

				OdpojSignal();
			}
		}
	}
}
