/*
 * Runs one fixed measurement sequence on the board under test and writes every result into the
 * form's table. It first calls OdpojSignal, pulses the power-key pin and calls Zapni_zdroje. Each
 * quantity then gets its own block: route the meter with MUXNastav and DMUXNastav, wait, read, and
 * store the value under both its _MIN and _MAX row. Some values are read from the device itself,
 * through Pelmelio reads on usbC1 instead of the meter. ZNastav is called with 2.65 and later with
 * 3.4, so the order of the blocks decides which setting each reading is taken under.
 */
using System;
using Tester;
using ModbusPPZ;

namespace Testovani
{
	internal static partial class Testy
	{
		public static partial class elcorLite_d_zakladni_modA
		{
			/// <summary>
			/// Takes no input and returns nothing; every result goes to frm through Uloz_do_table,
			/// and the method ends with the same OdpojSignal call it starts with.
			/// </summary>
			private static void U_NAP_MIN()
			{ double temp;
				byte[] dataHIE = new byte[0];

				OdpojSignal();

				MUXNastav(MUX0.OTEV, MUX1.OTEV, MUX2.OTEV, MUX3.OTEV, MUX4.OTEV, MUX5.IOB_S, MUX6.OTEV, MUX7.OTEV);
				
				DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, ADDR.DMUX_OUT_2);

				// The pin is set true, held for 1000 ms and set false, giving a single one-second
				// pulse on DMUX_OUT_3.
				BINNastav(BINPIN.elcorLite_PWRKEY, true, ADDR.DMUX_OUT_3);
				wait.ms(1000);
				BINNastav(BINPIN.elcorLite_PWRKEY, false, ADDR.DMUX_OUT_3);

				Zapni_zdroje(3.6, 3);

				// All eight MUX channels are opened and held open for 1000 ms after Zapni_zdroje,
				// before any reading is routed.
				MUXNastav(MUX0.OTEV, MUX1.OTEV, MUX2.OTEV, MUX3.OTEV, MUX4.OTEV, MUX5.OTEV, MUX6.OTEV, MUX7.OTEV);
				wait.ms(1000);

				// BIN6 is driven on the DMUX_OUT_2 output.
				BINNastav(BINPIN.BIN6, true, ADDR.DMUX_OUT_2);

				// s names the row; each block stores the same temp twice, under s and under its
				// _MAX twin. The last argument is 2 for voltage rows, 1 for current rows and for
				// U_RZAL, and 0 for VCC_DROP.
				string s = "U_NAP_MIN";
				DMUXEnable(ADDR.DMUX_OUT_2, false);
				DMUXEnable(ADDR.DMUX_OUT_3, false);
				MUXNastav(MUX0.OTEV, MUX1.OTEV, MUX2.IOB_P, MUX3.OTEV, MUX4.OTEV, MUX5.OTEV, MUX6.IOB_P, MUX7.OTEV);
				DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0, ADDR.DMUX_OUT_2);
				wait.ms(100);
				// The meter mode set here stays in force until the next MNastav call, so later
				// blocks that only call MCti read in whatever mode was last chosen.
				MNastav(Tester.MERVST.METODA_V, 0);
				MCti(out temp);
				frm.Uloz_do_table(s, temp.ToString(), 2);
				frm.Uloz_do_table("U_NAP_MAX", temp.ToString(), 2);



				s = "VCC_DROP_MIN";
				DMUXEnable(ADDR.DMUX_OUT_2, false);
				MUXNastav(MUX0.OTEV, MUX1.IOB_S, MUX2.ZAPNUT, MUX3.OTEV, MUX4.OTEV, MUX5.OTEV, MUX6.OTEV, MUX7.IOA_S);
				DMUXNastav(0, 4, 0, 0, 0, 0, 0, 6, ADDR.DMUX_OUT_2);
				wait.ms(200);
				// VCC_DROP is read in RESISTANCE mode, and its rows are the only ones stored with
				// 0 as the last argument.
				MNastav(Tester.MERVST.RESISTANCE, 0);
				MCti(out temp);
				frm.Uloz_do_table(s, temp.ToString(), 0);
				frm.Uloz_do_table("VCC_DROP_MAX", temp.ToString(), 0);
																	  									
				MUXNastav(MUX0.OTEV, MUX1.OTEV, MUX2.OTEV, MUX3.OTEV, MUX4.OTEV, MUX5.OTEV, MUX6.OTEV, MUX7.OTEV);
				wait.ms(200);

				s = "U_LDO_MIN";

				DMUXEnable(ADDR.DMUX_OUT_2, false);
				DMUXEnable(ADDR.DMUX_OUT_3, false);

				MUXNastav(MUX0.OTEV, MUX1.IOB_P, MUX2.OTEV, MUX3.OTEV, MUX4.OTEV, MUX5.OTEV, MUX6.IOB_P, MUX7.OTEV);
				DMUXNastav(0, 2, 0, 0, 0, 0, 0, 0, ADDR.DMUX_OUT_2);
				wait.ms(100);
				MNastav(Tester.MERVST.METODA_V, 0);
				MCti(out temp);
				frm.Uloz_do_table(s, temp.ToString(), 2);
				frm.Uloz_do_table("U_LDO_MAX", temp.ToString(), 2);

				s = "VCC_36_MIN";
				DMUXEnable(ADDR.DMUX_OUT_2, false);
				DMUXEnable(ADDR.DMUX_OUT_3, false);
				MUXNastav(MUX0.OTEV, MUX1.OTEV, MUX2.IOB_P, MUX3.OTEV, MUX4.OTEV, MUX5.OTEV, MUX6.IOB_P, MUX7.OTEV);
				DMUXNastav(0, 0, 4, 0, 0, 0, 0, 0, ADDR.DMUX_OUT_2);
				wait.ms(100);
				// CekejNaInterval writes temp, but CtiPrumer overwrites it at once, so the stored
				// value is the CtiPrumer average.
				CekejNaInterval(s, out temp, 3, 100, 3000, 0);
				CtiPrumer(out temp, 100, 300);
				frm.Uloz_do_table(s, temp.ToString(), 2);
				frm.Uloz_do_table("VCC_36_MAX", temp.ToString(), 2);
				 

				s = "VCC_P_MIN"; 
				NastavKomunikaciHIE();
				// Only the reply bytes are kept; BitConverter.ToSingle reads the four bytes at
				// offset 6 in machine byte order and throws if the reply is shorter than 10 bytes.
				dataHIE = PELMELIO.Pelmelio.Protokol5Toshiba(usbC1, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.HODNOTY_RTC);
				temp = BitConverter.ToSingle(dataHIE, 6);
				frm.Uloz_do_table(s, temp.ToString(), 2);
				frm.Uloz_do_table("VCC_P_MAX", temp.ToString(), 2);

				s = "VBAT_P_MIN";
				// The reads are chained: the constants feed ReadParam, its result feeds
				// ReadOkamHodnoty, and ActualValueByVstup picks input index 2 from those values.
				paramKonst = PELMELIO.Pelmelio.ReadSYSTEMDATAKONST(usbC1);
				param = PELMELIO.Pelmelio.ReadParam(usbC1, 1024, paramKonst);
				okam = PELMELIO.Pelmelio.ReadOkamHodnoty(usbC1, param, 3);
				temp = PELMELIO.Pelmelio.ActualValueByVstup(okam, global::Telves.Comms.Core.Enums.TYP.VSTUP, 2);
				frm.Uloz_do_table(s, temp.ToString(), 2);
				frm.Uloz_do_table("VBAT_P_MAX", temp.ToString(), 2);

				s = "VCC_PWDN1_MIN";
				DMUXEnable(ADDR.DMUX_OUT_2, false);
				DMUXEnable(ADDR.DMUX_OUT_3, false);
				MUXNastav(MUX0.OTEV, MUX1.IOB_P, MUX2.OTEV, MUX3.OTEV, MUX4.OTEV, MUX5.OTEV, MUX6.IOB_P, MUX7.OTEV);
				DMUXNastav(0, 4, 0, 0, 0, 0, 0, 0, ADDR.DMUX_OUT_2);
				wait.ms(100);
				// No MNastav precedes this read, so it uses METODA_V from the U_LDO block; the
				// PWDN0 read below does the same.
				MCti(out temp);
				frm.Uloz_do_table(s, temp.ToString(), 2);
				frm.Uloz_do_table("VCC_PWDN1_MAX", temp.ToString(), 2);

				s = "PWDN0_MIN";
				DMUXEnable(ADDR.DMUX_OUT_2, false);
				DMUXEnable(ADDR.DMUX_OUT_3, false);
				MUXNastav(MUX0.OTEV, MUX1.IOB_P, MUX2.OTEV, MUX3.OTEV, MUX4.OTEV, MUX5.OTEV, MUX6.IOB_P, MUX7.OTEV);
				DMUXNastav(0, 5, 0, 0, 0, 0, 0, 0, ADDR.DMUX_OUT_2);
				wait.ms(100);
				MCti(out temp);
				frm.Uloz_do_table(s, temp.ToString(), 2);
				frm.Uloz_do_table("PWDN0_MAX", temp.ToString(), 2);
				
				s = "I_ZALB_ACT_MIN";
				DMUXEnable(ADDR.DMUX_OUT_2, false);
				DMUXEnable(ADDR.DMUX_OUT_3, false);
				MUXNastav(MUX0.OTEV, MUX1.OTEV, MUX2.OTEV, MUX3.OTEV, MUX4.OTEV, MUX5.OTEV, MUX6.OTEV, MUX7.OTEV); //off
				MNastav(Tester.MERVST.METODA_I, 0);
				// The CekejNaInterval arguments here are 15000 and 500, where the voltage blocks
				// pass 3000 and 0.
				CekejNaInterval(s, out temp, 3, 100, 15000, 500);
				
				CtiPrumer(out temp, 100, 300);
				frm.Uloz_do_table(s, temp.ToString(), 1);
				frm.Uloz_do_table("I_ZALB_ACT_MAX", temp.ToString(), 1);
				

				s = "U_ZALB_ACT_MIN";
				DMUXEnable(ADDR.DMUX_OUT_2, false);
				DMUXEnable(ADDR.DMUX_OUT_3, false);
				MUXNastav(MUX0.OTEV, MUX1.OTEV, MUX2.OTEV, MUX3.IOB_P, MUX4.OTEV, MUX5.OTEV, MUX6.IOB_P, MUX7.OTEV);
				// This block routes through DMUX_OUT_3 rather than DMUX_OUT_2, and switches the
				// meter back to METODA_V.
				DMUXNastav(0, 0, 0, 5, 0, 0, 0, 0, ADDR.DMUX_OUT_3);
				wait.ms(200);
				MNastav(Tester.MERVST.METODA_V, 0);
				MCti(out temp);
				frm.Uloz_do_table(s, temp.ToString(), 2);
				frm.Uloz_do_table("U_ZALB_ACT_MAX", temp.ToString(), 2);

				s = "ZALB_P_MIN";
				NastavKomunikaciHIE();
				dataHIE = PELMELIO.Pelmelio.Protokol5Toshiba(usbC1, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.HODNOTY_RTC);
				// A fresh reply to the same command is requested, and the float is taken from
				// offset 10 instead of 6, so the reply must be at least 14 bytes long.
				temp = BitConverter.ToSingle(dataHIE, 10);
				
				frm.Uloz_do_table(s, temp.ToString(), 2);
				frm.Uloz_do_table("ZALB_P_MAX", temp.ToString(), 2);

				s = "VCC_27_MIN";
				// Every block from here to the VCC_32 block is read after this 2.65 call.
				ZNastav(2.65, 3);
				wait.ms(4000);			//ctej s prodlevou 4s

				DMUXEnable(ADDR.DMUX_OUT_2, false);
				DMUXEnable(ADDR.DMUX_OUT_3, false);	
				MUXNastav(MUX0.OTEV, MUX1.OTEV, MUX2.IOB_P, MUX3.OTEV, MUX4.OTEV, MUX5.OTEV, MUX6.IOB_P, MUX7.OTEV);
				DMUXNastav(0, 0, 4, 0, 0, 0, 0, 0, ADDR.DMUX_OUT_2);
				wait.ms(100); 
				CekejNaInterval(s, out temp, 3, 100, 3000, 0);
				CtiPrumer(out temp, 100, 300);
				frm.Uloz_do_table(s, temp.ToString(), 2);
				frm.Uloz_do_table("VCC_27_MAX", temp.ToString(), 2);
				 

				// Uses the same routing and METODA_V mode as VCC_PWDN1, now taken after the 2.65
				// call; the PWDN1 block below likewise repeats the PWDN0 routing.
				s = "VCC_PWDN0_MIN";
				DMUXEnable(ADDR.DMUX_OUT_2, false);
				DMUXEnable(ADDR.DMUX_OUT_3, false);
				MUXNastav(MUX0.OTEV, MUX1.IOB_P, MUX2.OTEV, MUX3.OTEV, MUX4.OTEV, MUX5.OTEV, MUX6.IOB_P, MUX7.OTEV);
				DMUXNastav(0, 4, 0, 0, 0, 0, 0, 0, ADDR.DMUX_OUT_2);
				wait.ms(100);
				MCti(out temp);
				frm.Uloz_do_table(s, temp.ToString(), 2);
				frm.Uloz_do_table("VCC_PWDN0_MAX", temp.ToString(), 2);

				s = "PWDN1_MIN";
				DMUXEnable(ADDR.DMUX_OUT_2, false);
				DMUXEnable(ADDR.DMUX_OUT_3, false);
				MUXNastav(MUX0.OTEV, MUX1.IOB_P, MUX2.OTEV, MUX3.OTEV, MUX4.OTEV, MUX5.OTEV, MUX6.IOB_P, MUX7.OTEV);
				DMUXNastav(0, 5, 0, 0, 0, 0, 0, 0, ADDR.DMUX_OUT_2);
				wait.ms(100);
				MCti(out temp);
				frm.Uloz_do_table(s, temp.ToString(), 2);
				frm.Uloz_do_table("PWDN1_MAX", temp.ToString(), 2);


				s = "I_ZALB_ZAL_MIN";
				DMUXEnable(ADDR.DMUX_OUT_2, false);
				DMUXEnable(ADDR.DMUX_OUT_3, false);
				
				MUXNastav(MUX0.OTEV, MUX1.OTEV, MUX2.OTEV, MUX3.OTEV, MUX4.OTEV, MUX5.OTEV, MUX6.OTEV, MUX7.OTEV); //off

				// A two-second pause with all channels open comes before the meter is switched to
				// METODA_I.
				wait.s(2);

				MNastav(Tester.MERVST.METODA_I, 0);
				CekejNaInterval(s, out temp, 3, 100, 3000, 1000);
				// The average window is 2000 here, against 300 in the other averaged current and
				// voltage reads.
				CtiPrumer(out temp, 100, 2000);
				frm.Uloz_do_table(s, temp.ToString(), 1);
				frm.Uloz_do_table("I_ZALB_ZAL_MAX", temp.ToString(), 1);

				s = "U_RZAL_MIN";
				DMUXEnable(ADDR.DMUX_OUT_2, false);
				DMUXEnable(ADDR.DMUX_OUT_3, false);
				MUXNastav(MUX0.OTEV, MUX1.IOB_S, MUX2.OTEV, MUX3.IOB_S, MUX4.OTEV, MUX5.OTEV, MUX6.OTEV, MUX7.OTEV);
				DMUXNastav(0, 7, 0, 5, 0, 0, 0, 0, ADDR.DMUX_OUT_3);
				wait.ms(100);
				// RESISTANCE mode is set after routing through DMUX_OUT_3 and is still in force
				// for the U_DZAL read.
				MNastav(Tester.MERVST.RESISTANCE, 0);

				CekejNaInterval(s, out temp, 3, 100, 3000, 0);
				CtiPrumer(out temp, 100, 1000);
				frm.Uloz_do_table(s, temp.ToString(), 1);
				frm.Uloz_do_table("U_RZAL_MAX", temp.ToString(), 1);


				s = "U_DZAL_MIN";
				DMUXEnable(ADDR.DMUX_OUT_2, false);
				DMUXEnable(ADDR.DMUX_OUT_3, false);
				MUXNastav(MUX0.OTEV, MUX1.OTEV, MUX2.OTEV, MUX3.IOB_S, MUX4.IOB_P, MUX5.OTEV, MUX6.OTEV, MUX7.OTEV);
				DMUXNastav(0, 0, 0, 5, 2, 0, 0, 0, ADDR.DMUX_OUT_3);
				wait.ms(100);
				MNastav(Tester.MERVST.RESISTANCE, 0);
				MCti(out temp);
				frm.Uloz_do_table(s, temp.ToString(), 2);
				frm.Uloz_do_table("U_DZAL_MAX", temp.ToString(), 2);


				s = "VCC_32_MIN";
				// The last reading comes after this 3.4 call and a 1000 ms wait, and its routing
				// matches the VCC_36 and VCC_27 blocks.
				ZNastav(3.4, 3);
				wait.ms(1000);
				DMUXEnable(ADDR.DMUX_OUT_2, false);
				DMUXEnable(ADDR.DMUX_OUT_3, false);
				MUXNastav(MUX0.OTEV, MUX1.OTEV, MUX2.IOB_P, MUX3.OTEV, MUX4.OTEV, MUX5.OTEV, MUX6.IOB_P, MUX7.OTEV);
				DMUXNastav(0, 0, 4, 0, 0, 0, 0, 0, ADDR.DMUX_OUT_2);
				wait.ms(100);
				MNastav(Tester.MERVST.METODA_V, 0);
				CekejNaInterval(s, out temp, 3, 100, 3000, 0);
				CtiPrumer(out temp, 100, 300);
				frm.Uloz_do_table(s, temp.ToString(), 2);
				frm.Uloz_do_table("VCC_32_MAX", temp.ToString(), 2);

				// Ends with the same call as the start, so the next test begins from that state.
				OdpojSignal();
 

			}
		}
		
	}
}
