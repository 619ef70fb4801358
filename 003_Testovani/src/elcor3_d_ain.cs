/*
 * Runs the fixture measurements for the analog-input module and records each result with
 * frm.Uloz_do_table. R16_MIN works in one fixed order. It derives four resistances as a measured
 * voltage divided by a reference current, and stops if Stav rejects any of them. It then stores
 * two calibration results and compares the currents the module reports in registers 396 and 397
 * with reference currents that the fixture measures at two levels. Every step first sets routing
 * and supplies through MUXNastav, DMUXNastav, BINNastav, MNastav and ZNastav and waits for them to
 * settle. TEST_CPU checks the module's serial number and hardware version over Modbus.
 */
using System;

using Tester;
using MODBUS;

namespace Testovani
{
	static partial class Testy
	{
		public static partial class elcor3_d_AIN
		{
			#region Tests
			/// <summary>
			/// Fills many table rows in one pass, and each _MIN row is written together with its
			/// _MAX twin holding the same value. When Stav rejects either row of a resistance step,
			/// the method calls OdpojSignal and throws, so none of the later rows are written.
			/// napetiR16 is reused as a scratch value for voltages, resistances, currents and
			/// errors alike.
			/// </summary>
			private static void R16_MIN()
			{
				string cv = "R16_MIN";

				// nastavení přípravku
				MUXNastav(MUX0.V_OFF, MUX1.V_OFF, MUX2.V_OFF, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_OFF, MUX7.V_OFF); // směrování signálu odpojen
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0); // směrování signálu odpojen
				// All routing is off with only VZ0 set, so the fixture capacitor charges before
				// any signal is routed to the module.
				BINNastav((ushort)Tester.BINPIN.VZ0);
				MNastav(MERVST.DC_NAPETI); // měření odpojeno
				ZNastav(3.6, 0);
				wait.ms(100); // čekání na nabití kondenzátoru v přípravku
				
				// puštění vstupních signálů
				MUXNastav(MUX0.V_L16_PW, MUX1.V_L16_SIG, MUX2.V_OFF, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_L16_SIG, MUX7.V_L20_2); // MUX0_R16_PW-MUX1_R16_SIG-MUX6_R20_2-MUX7_1-MUX7_R21_PW
				DMUXNastav(0x07, 0x07, 0, 0, 0, 0, 0, 0); // DMUX0/DMUX1 R16_SIG-DMUX2/DMUX3 R16_SIG
				BINNastav(0x0011); // R16_PW-R16_PS
				MNastav(MERVST.HI_A_VSTUP); // měření napětí
				ZNastav(3.6, 2);
				wait.ms(200); // čekání na nabití kondenzátoru v přípravku
				
				// Adding the R16_GND bit (0x0011 | 0x0004 = 0x0015) closes the load path whose
				// averaged voltage gives the reference current.
				BINNastav(0x0015); // R16_PW-R16_PS-R16_GND
				wait.ms(1000); // čekání na ustálení proudu
				double napetiZatizeni;
				CtiPrumer(out napetiZatizeni, 100, 1000);
				// Reference current is the averaged voltage divided by 78.0, e.g. 0.312 / 78.0 =
				// 0.004; every resistance below is a voltage divided by this value.
				double proudIref = napetiZatizeni / 78.0;

				// změření odporu R16
				MUXNastav(MUX0.V_L16_PW, MUX1.V_L16_SIG, MUX2.V_OFF, MUX3.V_L16_SIG, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_OFF, MUX7.V_L20_SIG); // MUX0_R16_PW-MUX1_R16_SIG-MUX3_R16_SIG-MUX7_R20_SIG
				DMUXNastav(0x07, 0x07, 0, 0, 0, 0, 0, 0x02); // DMUX0/DMUX1 R16_SIG-DMUX2/DMUX3 R16_SIG-DMUX7 R20_SIG-R16pozitiv
				MNastav(MERVST.HI_A_VSTUP); // přepnutí meření
				wait.ms(300);
				double napetiR16;
				CtiPrumer(out napetiR16, 100, 1000);
				// Resistance is voltage over reference current: a reading of 0.4 with proudIref
				// 0.004 is stored as 100, with three decimals.
				napetiR16 = napetiR16 / proudIref;
				frm.Uloz_do_table(cv, napetiR16.ToString(), 3);
				frm.Uloz_do_table("R16_MAX", napetiR16.ToString(), 3);

				if (!Stav(cv) || !Stav("R16_MAX"))
				{
					OdpojSignal();
					throw new Exception("Nelze pokračovat v měření");
				}
					

				// R20 uses the reference current taken for R16 and no new reference is read, so
				// the R16 setup above must run first.
				cv = "R20_MIN";
				// změření odporu R20
				MUXNastav(MUX0.V_L16_PW, MUX1.V_L16_SIG, MUX2.V_OFF, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_L16_SIG, MUX7.V_L20_2); // MUX0_R16_PW-MUX1_R16_SIG-MUX6_R20_2-MUX7_R20_2
				DMUXNastav(0x07, 0x07, 0, 0, 0, 0, 0x02, 0x02); // DMUX0/DMUX1 R16_SIG-DMUX2/DMUX3 R16_SIG-DMUX6/DMUX7 R20_SIG
				wait.ms(300);
				double napetiR20;
				CtiPrumer(out napetiR20, 100, 1000);
				napetiR20 = napetiR20 / proudIref;
				frm.Uloz_do_table(cv, napetiR20.ToString(), 3);
				frm.Uloz_do_table("R20_MAX", napetiR20.ToString(), 3);
				
				if (!Stav(cv) || !Stav("R20_MAX"))
				{
					OdpojSignal();
					throw new Exception("Nelze pokračovat v měření");
				}

				cv = "R21_MIN";

				// nastavení přípravku
				MUXNastav(MUX0.V_L16_PW, MUX1.V_L16_SIG, MUX2.V_OFF, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_L16_SIG, MUX7.V_L20_2); // MUX0_R16_PW-MUX1_R16_SIG-MUX6_R20_2-MUX7_R20_2
				DMUXNastav(0x07, 0x07, 0, 0, 0, 0, 0x01, 0x01); // DMUX0/DMUX1 R16_SIG-DMUX2/DMUX3 R16_SIG-DMUX6/DMUX7 R21_SIG-R21negativ
				BINNastav(0x0011); // R16_PW-R16_PS
				MNastav(MERVST.HI_A_VSTUP);
				ZNastav(3.6, 2);
				wait.ms(200); // čekání na nabití kondenzátoru v přípravku

				// R21 gets its own reference current with 0x0019, where the R21_PS bit replaces
				// R16_GND; the R26 step below reuses this value.
				BINNastav(0x0019); // R16_PW-R21_PS

				wait.ms(1000); // čekání na ustálení proudu
				CtiPrumer(out napetiZatizeni, 100, 1000);
				proudIref = napetiZatizeni / 78.0;

				// změření odporu R21
				MUXNastav(MUX0.V_L16_PW, MUX1.V_L16_SIG, MUX2.V_OFF, MUX3.V_L16_SIG, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_OFF, MUX7.V_L20_SIG); // MUX0_R16_PW-MUX1_R16_SIG-MUX3_R16_SIG-MUX7_R20_SIG
				DMUXNastav(0x07, 0x07, 0, 0, 0, 0, 0, 0x03); // DMUX0/DMUX1 R16_SIG-DMUX2/DMUX3 R16_SIG-DMUX7 R20_SIG-R21pozitiv
				MNastav(MERVST.HI_A_VSTUP); // přepnutí meření
				wait.ms(300);
				double napetiR21;
				CtiPrumer(out napetiR21, 100, 1000);
				napetiR21 = napetiR21 / proudIref;
				frm.Uloz_do_table(cv, napetiR21.ToString(), 3);
				frm.Uloz_do_table("R21_MAX", napetiR21.ToString(), 3);
				
				if (!Stav(cv) || !Stav("R21_MAX"))
				{
					OdpojSignal();
					throw new Exception("Nelze pokračovat v měření");
				}

				// R26 is divided by proudIref from the R21 step, not from the R16 step.
				cv = "R26_MIN";

				// změření odporu R26
				MUXNastav(MUX0.V_L16_PW, MUX1.V_L16_SIG, MUX2.V_OFF, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_L16_SIG, MUX7.V_L20_2); // MUX0_R16_PW-MUX1_R16_SIG-MUX6_R20_2-MUX7_R20_2
				DMUXNastav(0x07, 0x07, 0, 0, 0, 0, 0x03, 0x03); // DMUX0/DMUX1 R16_SIG-DMUX2/DMUX3 R16_SIG-DMUX6/DMUX7 R26_SIG
				wait.ms(300);
				double napetiR26;
				CtiPrumer(out napetiR26, 100, 1000);
				napetiR26 = napetiR26 / proudIref;
				frm.Uloz_do_table(cv, napetiR26.ToString(), 3);
				frm.Uloz_do_table("R26_MAX", napetiR26.ToString(), 3);
				
				if (!Stav(cv) || !Stav("R26_MAX"))
				{
					OdpojSignal();
					throw new Exception("Nelze pokračovat v měření");
				}

				cv = "KALIBZ1P_2V5";
				// deska ERR napětí 2,5	
				// nastavení přípravku
				MUXNastav(MUX0.V_L17_7V5_PW, MUX1.V_OFF, MUX2.V_OFF, MUX3.V_L16_SIG, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_OFF, MUX7.V_OFF); // MUX0_R17_7V5_PW-MUX3_R16_SIG
				DMUXNastav(0x02, 0, 0, 0, 0, 0, 0, 0); // DMUX0/DMUX1 R17_7V5_SIG
				BINNastav(0x0011); // R16_PW-R16_PS
				MNastav(MERVST.DC_NAPETI); // měření napětí
				ZNastav(3.6, 2.5);
				wait.ms(1000); // čekání na ustálení napětí

				// KalibZ1 runs at the 2.5 level just set with ZNastav, and its return value
				// becomes the row's value.
				napetiR16 = KalibZ1(2.5, 0.2);
				frm.Uloz_do_table(cv, napetiR16.ToString(), 3);
				cv = "AI1_IREF_4MA";
				
				// deska ERR proud 25mA
				// nastavení přípravku
				MUXNastav(MUX0.V_L16_PW, MUX1.V_L16_SIG, MUX2.V_OFF, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_L16_SIG, MUX7.V_L20_2); // MUX0_R16_PW-MUX1_R16_SIG-MUX6_R20_2-MUX7_R20_2
				DMUXNastav(0x07, 0x07, 0, 0, 0, 0, 0, 0); // DMUX0/DMUX1 R16_SIG-DMUX2/DMUX3 R16_SIG
				BINNastav(0x0015); // R16_PW-R16_PS-R16_GND
				MNastav(MERVST.HI_A_VSTUP);
				// The 4 mA reference is measured on the same load path as R16's reference, and is
				// stored with four decimals because it is a current.
				ZNastav(3.6, 2.572);
				wait.ms(1000); // čekání na ustálení napětí

				CtiPrumer(out napetiR16, 100, 1000);
				double proudIref2 = napetiR16 / 78.0;
				frm.Uloz_do_table(cv, proudIref2.ToString(), 4);

				// výstupní proud bez modifikátoru
				cv = "AI1_AI1_4MA_MIN";
				// One measurement start serves both reads below: register 396 (regCPU.AIN1) and
				// then 397 (regCPU.AIN2) are read without starting a new measurement.
				Modbus.FStartMereniModbus(usbC0, 0, (byte)MODBUS.DRUH_MER.CteniProduAI); // zapnutí měření na 1ms
				long regValue;
				Modbus.CtiRegModbus(usbC0, out regValue, AdrModul, 396, 1);
				// Register counts become a current when multiplied by kons_proudu; the AI1 value
				// is kept in proud1AI1 for the error row.
				napetiR16 = regValue * kons_proudu;
				double proud1AI1 = napetiR16;
				
				frm.Uloz_do_table(cv, napetiR16.ToString(), 4);
				frm.Uloz_do_table("AI1_AI1_4MA_MAX", napetiR16.ToString(), 4);

				cv = "AI2_AI1_4MA_MIN";
				Modbus.CtiRegModbus(usbC0, out regValue, AdrModul, 397, 1);
				napetiR16 = regValue * kons_proudu;
				frm.Uloz_do_table(cv, napetiR16.ToString(), 4);
				frm.Uloz_do_table("AI2_AI1_4MA_MAX", napetiR16.ToString(), 4);

				// chyba 
				cv = "AI1_4MA_ERR_MIN";
				// Error as a percentage of 0.025, e.g. (0.0042 − 0.0040) / 0.025 × 100 = 0.8.
				napetiR16 = (proud1AI1 - proudIref2) / 0.025 * 100d;
				frm.Uloz_do_table(cv, napetiR16.ToString(), 4);
				frm.Uloz_do_table("AI1_4MA_ERR_MAX", napetiR16.ToString(), 4);

				cv = "AI2_IREF_4MA";
				// nastavení přípravku
				MUXNastav(MUX0.V_L16_PW, MUX1.V_L16_SIG, MUX2.V_OFF, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_L16_SIG, MUX7.V_L20_2); // MUX0_R16_PW-MUX1_R16_SIG-MUX6_R20_2-MUX7_R20_2
				// For the AI2 point, DMUX6/DMUX7 move to 0x01 and BIN to 0x0019, and the reference
				// is measured again before both channels are read. The error row then uses AI2's
				// reading.
				DMUXNastav(0x07, 0x07, 0, 0, 0, 0, 0x01, 0x01); // DMUX0/DMUX1 R16_SIG-DMUX2/DMUX3 R16_SIG
				BINNastav(0x0019); // R16_PW-R16_PS
				MNastav(MERVST.HI_A_VSTUP);
				ZNastav(3.6, 2.572);
				wait.ms(1000); // čekání na ustálení napětí

				CtiPrumer(out napetiR16, 100, 1000);
				proudIref2 = napetiR16 / 78.0;
				frm.Uloz_do_table(cv, proudIref2.ToString(), 4);

				// výstupní proud bez modifikátoru
				cv = "AI1_AI2_4MA_MIN";
				Modbus.FStartMereniModbus(usbC0, 0, (byte)MODBUS.DRUH_MER.CteniProduAI); // zapnutí měření na 1ms
				Modbus.CtiRegModbus(usbC0, out regValue, AdrModul, 396, 1);
				napetiR16 = regValue * kons_proudu;
				frm.Uloz_do_table(cv, napetiR16.ToString(), 4);
				frm.Uloz_do_table("AI1_AI2_4MA_MAX", napetiR16.ToString(), 4);

				cv = "AI2_AI2_4MA_MIN";
				Modbus.CtiRegModbus(usbC0, out regValue, AdrModul, 397, 1);
				napetiR16 = regValue * kons_proudu;
				double proud2AI2 = napetiR16;
				frm.Uloz_do_table(cv, napetiR16.ToString(), 4);
				frm.Uloz_do_table("AI2_AI2_4MA_MAX", napetiR16.ToString(), 4);

				// chyba 
				cv = "AI2_4MA_ERR_MIN";
				napetiR16 = (proud2AI2 - proudIref2) / 0.025 * 100d;
				frm.Uloz_do_table(cv, napetiR16.ToString(), 4);
				frm.Uloz_do_table("AI2_4MA_ERR_MAX", napetiR16.ToString(), 4);

				// Proud 20mA
				cv = "KALIBZ1P_12V5";// deska ERR napětí 12,5	
				// nastavení přípravku
				MUXNastav(MUX0.V_L17_7V5_PW, MUX1.V_OFF, MUX2.V_OFF, MUX3.V_L16_SIG, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_OFF, MUX7.V_OFF); // MUX0_R17_7V5_PW-MUX3_R16_SIG
				DMUXNastav(0x02, 0, 0, 0, 0, 0, 0, 0); // DMUX0/DMUX1 R17_7V5_SIG
				BINNastav(0x0011); // R16_PW-R16_PS
				MNastav(MERVST.DC_NAPETI); // měření napětí
				ZNastav(3.6, 12.5);
				wait.ms(1000); // čekání na ustálení napětí

				// Same calibration as the 2.5 point, now at the 12.5 level set just before.
				napetiR16 = KalibZ1(12.5, 0.2);
				frm.Uloz_do_table(cv, napetiR16.ToString(), 3);
				
				cv = "AI1_IREF_20MA";
				// deska ERR proud 100mA
				// nastavení přípravku
				MUXNastav(MUX0.V_L16_PW, MUX1.V_L16_SIG, MUX2.V_OFF, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_L16_SIG, MUX7.V_L20_2); // MUX0_R16_PW-MUX1_R16_SIG-MUX6_R20_2-MUX7_R20_2
				DMUXNastav(0x07, 0x07, 0, 0, 0, 0, 0, 0); // DMUX0/DMUX1 R16_SIG-DMUX2/DMUX3 R16_SIG
				BINNastav(0x0015); // R16_PW-R16_PS-R16_GND
				MNastav(MERVST.HI_A_VSTUP);
				ZNastav(3.6, 12.86);
				wait.ms(1000); // čekání na ustálení napětí

				CtiPrumer(out napetiR16, 100, 1000);
				proudIref2 = napetiR16 / 78.0;
				frm.Uloz_do_table(cv, proudIref2.ToString(), 4);

				// výstupní proud bez modifikátoru
				cv = "AI1_AI1_20MA_MIN";
				// At 20 mA, only register 396 is read for the AI1 point and only 397 for the AI2
				// point, so no cross-channel rows are written at this level.
				Modbus.FStartMereniModbus(usbC0, 0, (byte)MODBUS.DRUH_MER.CteniProduAI); // zapnutí měření na 1ms
				Modbus.CtiRegModbus(usbC0, out regValue, AdrModul, 396, 1);
				napetiR16 = regValue * kons_proudu;
				proud1AI1 = napetiR16;
				frm.Uloz_do_table(cv, napetiR16.ToString(), 4);
				frm.Uloz_do_table("AI1_AI1_20MA_MAX", napetiR16.ToString(), 4);

				// chyba 
				cv = "AI1_20MA_ERR_MIN";
				napetiR16 = (proud1AI1 - proudIref2) / 0.025 * 100d;
				frm.Uloz_do_table(cv, napetiR16.ToString(), 4);
				frm.Uloz_do_table("AI1_20MA_ERR_MAX", napetiR16.ToString(), 4);


				cv = "AI2_IREF_20MA";
				// nastavení přípravku
				MUXNastav(MUX0.V_L16_PW, MUX1.V_L16_SIG, MUX2.V_OFF, MUX3.V_OFF, MUX4.V_OFF, MUX5.V_OFF, MUX6.V_L16_SIG, MUX7.V_L20_2); // MUX0_R16_PW-MUX1_R16_SIG-MUX6_R20_2-MUX7_R20_2
				DMUXNastav(0x07, 0x07, 0, 0, 0, 0, 0x01, 0x01); // DMUX0/DMUX1 R16_SIG-DMUX2/DMUX3 R16_SIG
				BINNastav(0x0019); // R16_PW-R16_PS
				MNastav(MERVST.HI_A_VSTUP);
				ZNastav(3.6, 12.86);
				wait.ms(1000); // čekání na ustálení napětí

				CtiPrumer(out napetiR16, 100, 1000);
				proudIref2 = napetiR16 / 78.0;
				frm.Uloz_do_table(cv, proudIref2.ToString(), 4);

				// výstupní proud bez modifikátoru
				cv = "AI2_AI2_20MA_MIN";
				Modbus.FStartMereniModbus(usbC0, 0, (byte)MODBUS.DRUH_MER.CteniProduAI); // zapnutí měření na 1ms
				Modbus.CtiRegModbus(usbC0, out regValue, AdrModul, 397, 1);
				napetiR16 = regValue * kons_proudu;
				proud2AI2 = napetiR16;
				frm.Uloz_do_table(cv, napetiR16.ToString(), 4);
				frm.Uloz_do_table("AI2_AI2_20MA_MAX", napetiR16.ToString(), 4);

				// chyba 
				cv = "AI2_20MA_ERR_MIN";
				napetiR16 = (proud2AI2 - proudIref2) / 0.025 * 100d;
				frm.Uloz_do_table(cv, napetiR16.ToString(), 4);
				frm.Uloz_do_table("AI2_20MA_ERR_MAX", napetiR16.ToString(), 4);

				OdpojSignal();

			}

			private static void TEST_CPU()
			{
				string cv = "TEST_CPU";
				// Communication is set up first because both reads below go over usbC0 to
				// AdrModul.
				NastavKomunikaci();
				long reg;
				// The serial number is read as two registers starting at regCPU.vyr_c.
				// Convert.ToInt64 throws FormatException if the form's text is not a number.
				Modbus.CtiRegModbus(usbC0, out reg, AdrModul,regCPU.vyr_c,2);
				// The message pads the read value to ten digits, e.g. 1234 is shown as 0000001234.
				if (!reg.Equals(Convert.ToInt64(frm.txtVyrC.Text))) throw new Exception("VYR_C DPS(" + reg.ToString("0000000000") + ")");
				Modbus.CtiRegModbus(usbC0, out reg, AdrModul, regCPU.ver_hw, 1);
				// Only the low byte of ver_hw is compared, so a read value of 0x0103 matches
				// verDPS 3.
				if ((reg & 0xFF) != verDPS) throw new Exception("ver_hw != " + verDPS.ToString());
				frm.Uloz_do_table(cv, "OK");

			}
			#endregion Tests
			
			#region CPU_Registers
			/// <summary>
			/// Module register addresses passed to CtiRegModbus. AIN1 and AIN2 equal the literals
			/// 396 and 397 read in R16_MIN.
			/// </summary>
			struct regCPU
			{
				public const byte ver_sw = 0x01;
				public const byte ver_hw = 0x00;
				public const byte vyr_c = 0x02;
				public const ushort heslo = 374;
				public const ushort status = 382;
				public const ushort AIN1 = 396;
				public const ushort AIN2 = 397;
			}
			#endregion CPU_Registers
		}

	}
}
