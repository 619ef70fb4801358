/*
 * Runs two measurement sequences that exclude each other by `frm.mod`. `PWR_POL_U_MIN` runs only
 * when the mode is not "L", and `NOPWR_I_MIN` runs only when it is "L". Each step sets up the same
 * pattern: it turns off both DMUX addresses, selects MUX channels, enables DMUX lines, and sets
 * the meter mode with `MNastav`. It then reads a value into the shared local `vys` through `MCti`,
 * `CekejNaInterval` or `CtiPrumer`. Hardware settings carry over from one step to the next, so
 * later steps that skip reconfiguration depend on the order of the earlier ones. Every reading is
 * stored twice through `frm.Uloz_do_table`, under a _MIN name and under its paired _MAX name.
 */
using System;
using System.Windows.Forms;

using ModbusPPZ;
using Tester;
namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcorLite_d_zakladni_modA
        {

            private static void PWR_POL_U_MIN()
            {
				// The whole body is skipped in mode "L", so this method and `NOPWR_I_MIN` never
				// both run their steps on one pass.
				if(!Testy.frm.mod.Equals("L"))
				{
					// Starts from a disconnected state; the same call closes the sequence at the
					// end, so no routing is left over from an earlier test.
					OdpojSignal();
					BINNastav(BINPIN.P37, true, ADDR.BIN1);	// generator 
					
					// proveď operaci
					const string nazev = "PWR_POL_U_MIN";
					ZNastav(0, 5);	// serve 5 = err
					// Both DMUX addresses are disabled before each new MUX selection. The next
					// `DMUXNastav` then enables only the lines this step needs.
					DMUXEnable(ADDR.BIN1, false);
					DMUXEnable(ADDR.BIN2, false);
					MUXNastav(MUX0.ADC_CH7, MUX1.LEDY_SIG_CH7, MUX2.LINE3_CH3, MUX3.VZDUCHOVY_SNIMAC_ED, MUX4.CH7_KONDENZAM_REFERENCE, MUX5.ADC_CH7, MUX6.LINE2_CH2, MUX7.CH7_RH_NAPETI);
					DMUXNastav(0x0000, 0x0000, 0x0005, 0x0000, 0x0000, 0x0000, 0x0000, 0x0000, ADDR.BIN1);	// povolí ADC_CH5
					BINNastav(BINPIN.P00, true, ADDR.BIN1);	// ochrana
					wait.ms(300L);
					MNastav(MERVST.Napeti, 0);
					double vys;
					// This is the only `CekejNaInterval` call in the voltage steps with 300 as its
					// last argument; the later steps pass 0. The value it returns is stored
					// directly, without averaging.
					CekejNaInterval(nazev, out vys, 3, 100, 3000, 300);
					frm.Uloz_do_table(nazev, vys.ToString(), 2);
					// One reading fills both the _MIN and _MAX entries, with the same third
					// argument, 2.
					frm.Uloz_do_table("PWR_POL_U_MAX", vys.ToString(), 2);

					// proveď operaci
					const string nazev2 = "PWR_POL_I_MIN";
					DMUXEnable(ADDR.BIN1, false);
					DMUXEnable(ADDR.BIN2, false);
					MUXNastav(MUX0.ADC_CH7, MUX1.LEDY_SIG_CH7, MUX2.ADC_CH7, MUX3.VZDUCHOVY_SNIMAC_ED, MUX4.CH7_KONDENZAM_REFERENCE, MUX5.ADC_CH7, MUX6.ADC_CH7, MUX7.CH7_RH_NAPETI);
					MNastav(MERVST.ProudD, 0);
					CekejNaInterval(nazev2, out vys, 3, 100, 3000, 0);
					// `CtiPrumer` writes `vys` after `CekejNaInterval`, so the stored current
					// comes from `CtiPrumer(out vys, 100, 300)`. This pattern repeats in the later
					// current and VCC steps.
					CtiPrumer(out vys, 100, 300);
					frm.Uloz_do_table(nazev2, vys.ToString(), 1);
					frm.Uloz_do_table("PWR_POL_I_MAX", vys.ToString(), 1);
					// Releases P00, which was set true before the first measurement, so it spans
					// both polarity readings.
					BINNastav(BINPIN.P00, false, ADDR.BIN1);	// ochrana

					// proveď operaci
					const string nazev3 = "PWR_PO_MIN";
					// `Zapni_zdroje` is called once here. After this point only `ZNastav` changes
					// that setting.
					Zapni_zdroje(3.6, 1.5);	// 170810
					BINNastav(BINPIN.IO36, true, ADDR.BIN1);
					wait.ms(100L);
					// * * voltmetr do QC1
					DMUXEnable(ADDR.BIN1, false);
					DMUXEnable(ADDR.BIN2, false);
					MUXNastav(MUX0.LINE1_CH1, MUX1.LEDY_SIG_CH7, MUX2.ADC_CH7, MUX3.VZDUCHOVY_SNIMAC_ED, MUX4.CH7_KONDENZAM_REFERENCE, MUX5.ADC_CH7, MUX6.LINE1_CH1, MUX7.CH7_RH_NAPETI);
					// The seventh DMUX value, 0x0004, is used only in this step. `PWR_NO_MIN`
					// below resets it to zero.
					DMUXNastav(0x0001, 0x0000, 0x0000, 0x0000, 0x0000, 0x0000, 0x0004, 0x0000, ADDR.BIN1);
					BINNastav(BINPIN.P09, true, ADDR.BIN1);
					wait.ms(100L);

					// Millivolt mode stays in force for the `PWR_NO_MIN` read below, which does
					// not call `MNastav` again.
					MNastav(MERVST.NapetiMiliV, 0);
					MCti(out vys);
					frm.Uloz_do_table(nazev3, vys.ToString(), 2);
					frm.Uloz_do_table("PWR_PO_MAX", vys.ToString(), 2);

					// proveď operaci
					const string nazev4 = "PWR_NO_MIN";
					// Only the DMUX word changes here (first value 0x0001 becomes 0x0004, seventh
					// cleared). The MUX routing and meter mode from `PWR_PO_MIN` stay in place.
					DMUXNastav(0x0004, 0x0000, 0x0000, 0x0000, 0x0000, 0x0000, 0x0000, 0x0000, ADDR.BIN1);	// povolí ADC_CH2
					wait.ms(100L);
					MCti(out vys);
					frm.Uloz_do_table(nazev4, vys.ToString(), 2);
					frm.Uloz_do_table("PWR_NO_MAX", vys.ToString(), 2);
					
					// P09 was held only across the two millivolt readings.
					BINNastav(BINPIN.P09, false, ADDR.BIN1);

					// proveď operaci
					const string nazev5 = "PWR_LDO33_MIN";
					BINNastav(BINPIN.IO35, true, ADDR.BIN1);
					wait.ms(100L);
					// Sets the 3.35 level, then waits 200 ms before switching routing. Every
					// `ZNastav` change in this method is followed by a wait before the next
					// reading.
					ZNastav(3.6, 3.35);
					wait.ms(200L);
					DMUXEnable(ADDR.BIN1, false);
					DMUXEnable(ADDR.BIN2, false);
					MUXNastav(MUX0.LINE2_CH2, MUX1.LEDY_SIG_CH7, MUX2.ADC_CH7, MUX3.VZDUCHOVY_SNIMAC_ED, MUX4.CH7_KONDENZAM_REFERENCE, MUX5.LINE1_CH1, MUX6.LINE2_CH2, MUX7.CH7_RH_NAPETI);
					DMUXNastav(0x0002, 0x0000, 0x0000, 0x0000, 0x0000, 0x0005, 0x0000, 0x0000, ADDR.BIN1);	// povolí ADC_CH6 // 170810
					wait.ms(100L);
					MNastav(MERVST.Napeti, 0);
					MCti(out vys);
					frm.Uloz_do_table(nazev5, vys.ToString(), 2);
					frm.Uloz_do_table("PWR_LDO33_MAX", vys.ToString(), 2);

					// proveď operaci
					const string nazev6 = "PWR_CMP1_MIN";
					// Switches only the first DMUX value from 0x0002 to 0x0007, with the sixth
					// value still 0x0005. `PWR_CMP1` therefore reads from the same setup as
					// `PWR_LDO33`.
					DMUXNastav(0x0007, 0x0000, 0x0000, 0x0000, 0x0000, 0x0005, 0x0000, 0x0000, ADDR.BIN1);	// 170810
					wait.ms(100L);
					MCti(out vys);
					frm.Uloz_do_table(nazev6, vys.ToString(), 2);
					frm.Uloz_do_table("PWR_CMP1_MAX", vys.ToString(), 2);
					
					// proveď operaci
					const string nazev7 = "PWR_LDO31_MIN";
					// Repeats the `LDO33`/`CMP1` pair of readings at the 3.15 setting. The MUX
					// routing and meter mode from the 3.35 steps are reused unchanged.
					ZNastav(3.6, 3.15);
					wait.ms(200L);
					DMUXNastav(0x0002, 0x0000, 0x0000, 0x0000, 0x0000, 0x0005, 0x0000, 0x0000, ADDR.BIN1);
					wait.ms(100L);
					MCti(out vys);
					frm.Uloz_do_table(nazev7, vys.ToString(), 2);
					frm.Uloz_do_table("PWR_LDO31_MAX", vys.ToString(), 2);

					// proveď operaci
					const string nazev8 = "PWR_CMP0_MIN";
					DMUXNastav(0x0007, 0x0000, 0x0000, 0x0000, 0x0000, 0x0005, 0x0000, 0x0000, ADDR.BIN1);
					wait.ms(100L);
					MCti(out vys);
					frm.Uloz_do_table(nazev8, vys.ToString(), 2);
					frm.Uloz_do_table("PWR_CMP0_MAX", vys.ToString(), 2);
					// IO35 stays set for all four `LDO` and `CMP` readings and is cleared only
					// after them.
					BINNastav(BINPIN.IO35, false, ADDR.BIN1);

					// proveď operaci
					const string nazev9 = "PWR_UINZ_MIN";
					// The `UINZ` and `LDOZ` steps run at the 4.5 setting. They do not call
					// `DMUXEnable` first, so the new DMUX words are applied over the enabled state
					// left by the previous step.
					ZNastav(3.6, 4.5);
					wait.ms(100L);
					MUXNastav(MUX0.ADC_CH7, MUX1.LEDY_SIG_CH7, MUX2.LINE3_CH3, MUX3.VZDUCHOVY_SNIMAC_ED, MUX4.CH7_KONDENZAM_REFERENCE, MUX5.LINE1_CH1, MUX6.LINE2_CH2, MUX7.LINE1_CH1);
					DMUXNastav(0x0000, 0x0000, 0x0005, 0x0000, 0x0000, 0x0005, 0x0000, 0x0001, ADDR.BIN1);	// povolí ADC_CH5 a ADC_CH1
					wait.ms(100L);
					MCti(out vys);
					frm.Uloz_do_table(nazev9, vys.ToString(), 2);
					frm.Uloz_do_table("PWR_UINZ_MAX", vys.ToString(), 2);

					// proveď operaci
					const string nazev10 = "PWR_LDOZ_MIN";
					MUXNastav(MUX0.LINE2_CH2, MUX1.LEDY_SIG_CH7, MUX2.ADC_CH7, MUX3.VZDUCHOVY_SNIMAC_ED, MUX4.CH7_KONDENZAM_REFERENCE, MUX5.LINE1_CH1, MUX6.LINE2_CH2, MUX7.LINE1_CH1);
					DMUXNastav(0x0002, 0x0000, 0x0000, 0x0000, 0x0000, 0x0005, 0x0000, 0x0001, ADDR.BIN1);	// 170810
					wait.ms(100L);
					MCti(out vys);
					frm.Uloz_do_table(nazev10, vys.ToString(), 2);
					frm.Uloz_do_table("PWR_LDOZ_MAX", vys.ToString(), 2);
					// Changes the MUX selection after `LDOZ` is stored, before the 3.55 setting is
					// applied.
					MUXNastav(MUX0.ADC_CH7, MUX1.LEDY_SIG_CH7, MUX2.ADC_CH7, MUX3.VZDUCHOVY_SNIMAC_ED, MUX4.CH7_KONDENZAM_REFERENCE, MUX5.ADC_CH0, MUX6.LINE2_CH2, MUX7.ADC_CH0);	// 170810

					// proveď operaci
					const string nazev11 = "PWR_IZ31_MIN";
					ZNastav(3.6, 3.55);
					// Waits a full second after the change to 3.55, longer than the 100 to 200 ms
					// used for the earlier level changes.
					wait.s(1);
					DMUXEnable(ADDR.BIN1, false);
					DMUXEnable(ADDR.BIN2, false);
					MUXNastav(MUX0.ADC_CH7, MUX1.LEDY_SIG_CH7, MUX2.ADC_CH7, MUX3.VZDUCHOVY_SNIMAC_ED, MUX4.CH7_KONDENZAM_REFERENCE, MUX5.ADC_CH7, MUX6.ADC_CH7, MUX7.CH7_RH_NAPETI);
					MNastav(MERVST.ProudMiliA, 0);
					CekejNaInterval(nazev11, out vys, 3, 100, 3000, 0);
					CtiPrumer(out vys, 100, 300);
					frm.Uloz_do_table(nazev11, vys.ToString(), 2);
					frm.Uloz_do_table("PWR_IZ31_MAX", vys.ToString(), 2);

					// proveď operaci
					const string nazev12 = "PWR_IBAT31_MIN";
					// Changes only the meter range and keeps the routing from `PWR_IZ31`. The
					// reading uses a 5000 timeout and is stored without `CtiPrumer`.
					MNastav(MERVST.ProudMikroA, 0);
					CekejNaInterval(nazev12, out vys, 3, 100, 5000, 0);
					frm.Uloz_do_table(nazev12, vys.ToString(), 2);
					frm.Uloz_do_table("PWR_IBAT31_MAX", vys.ToString(), 2);


					const string nazev13 = "PWR_VCC31_MIN";
					DMUXEnable(ADDR.BIN1, false);
					DMUXEnable(ADDR.BIN2, false);
					MUXNastav(MUX0.ADC_CH7, MUX1.LEDY_SIG_CH7, MUX2.LINE3_CH3, MUX3.VZDUCHOVY_SNIMAC_ED, MUX4.CH7_KONDENZAM_REFERENCE, MUX5.ADC_CH7, MUX6.LINE2_CH2, MUX7.CH7_RH_NAPETI);
					DMUXNastav(0x0000, 0x0000, 0x0004, 0x0000, 0x0000, 0x0000, 0x0000, 0x0000, ADDR.BIN1);	// povolí ADC_CH2
					wait.ms(100L);
					MNastav(MERVST.Napeti, 0);
					CekejNaInterval(nazev13, out vys, 3, 100, 3000, 0);
					CtiPrumer(out vys, 100, 300);
					frm.Uloz_do_table(nazev13, vys.ToString(), 2);
					frm.Uloz_do_table("PWR_VCC31_MAX", vys.ToString(), 2);

					const string nazev14 = "PWR_IZ33_MIN";
					// The 4.0 setting gets the longest settle time in the sequence, 3 s, before
					// the `IZ33` reading.
					ZNastav(3.6, 4.0);
					wait.s(3);
					DMUXEnable(ADDR.BIN1, false);
					DMUXEnable(ADDR.BIN2, false);
					MUXNastav(MUX0.ADC_CH7, MUX1.LEDY_SIG_CH7, MUX2.ADC_CH7, MUX3.VZDUCHOVY_SNIMAC_ED, MUX4.CH7_KONDENZAM_REFERENCE, MUX5.ADC_CH7, MUX6.ADC_CH7, MUX7.CH7_RH_NAPETI);
					MNastav(MERVST.ProudMiliA, 0);
					CekejNaInterval(nazev14, out vys, 3, 100, 3000, 0);
					CtiPrumer(out vys, 100, 300);
					frm.Uloz_do_table(nazev14, vys.ToString(), 2);
					frm.Uloz_do_table("PWR_IZ33_MAX", vys.ToString(), 2);

					const string nazev15 = "PWR_IBAT33_MIN";
					// P39 is set and P40 cleared just for the `IBAT33` reading. The block after it
					// reverses both pins in the opposite order, so their state is restored before
					// `PWR_VCC33`.
					BINNastav(BINPIN.P39, true, ADDR.BIN1);	// generator
					wait.ms(100);
					BINNastav(BINPIN.P40, false, ADDR.BIN1);	// generator  
					wait.ms(200);
					MNastav(MERVST.ProudMikroA, 0);
					CekejNaInterval(nazev15, out vys, 3, 100, 5000, 300);
					CtiPrumer(out vys, 100, 500);
					// `IBAT33` and the polarity current are the readings stored with 1 as the
					// third argument; the others use 2.
					frm.Uloz_do_table(nazev15, vys.ToString(), 1);
					frm.Uloz_do_table("PWR_IBAT33_MAX", vys.ToString(), 1);

					BINNastav(BINPIN.P40, true, ADDR.BIN1);	// generator  
					wait.ms(200);
					BINNastav(BINPIN.P39, false, ADDR.BIN1);	// generator
					wait.ms(100);

					const string nazev16 = "PWR_VCC33_MIN";
					DMUXEnable(ADDR.BIN1, false);
					DMUXEnable(ADDR.BIN2, false);
					MUXNastav(MUX0.ADC_CH7, MUX1.LEDY_SIG_CH7, MUX2.LINE3_CH3, MUX3.VZDUCHOVY_SNIMAC_ED, MUX4.CH7_KONDENZAM_REFERENCE, MUX5.ADC_CH7, MUX6.LINE2_CH2, MUX7.CH7_RH_NAPETI);
					DMUXNastav(0x0000, 0x0000, 0x0004, 0x0000, 0x0000, 0x0000, 0x0000, 0x0000, ADDR.BIN1);	// povolí ADC_CH2
					wait.ms(100L);
					MNastav(MERVST.Napeti, 0);
					CekejNaInterval(nazev16, out vys, 3, 100, 3000, 0);
					CtiPrumer(out vys, 100, 300);
					frm.Uloz_do_table(nazev16, vys.ToString(), 2);
					frm.Uloz_do_table("PWR_VCC33_MAX", vys.ToString(), 2);
					
					// Returns to the 3.55 setting and repeats the `IBAT31` and `VCC31`
					// measurements, storing them under the _2 names.
					ZNastav(3.6, 3.55);
					wait.s(1);
					const string nazev17 = "PWR_IBAT31_2_MIN";
					DMUXEnable(ADDR.BIN1, false);
					DMUXEnable(ADDR.BIN2, false);
					MUXNastav(MUX0.ADC_CH7, MUX1.LEDY_SIG_CH7, MUX2.ADC_CH7, MUX3.VZDUCHOVY_SNIMAC_ED, MUX4.CH7_KONDENZAM_REFERENCE, MUX5.ADC_CH7, MUX6.ADC_CH7, MUX7.CH7_RH_NAPETI);
					MNastav(MERVST.ProudMikroA, 0);
					CekejNaInterval(nazev17, out vys, 3, 100, 3000, 0);
					CtiPrumer(out vys, 100, 300);
					frm.Uloz_do_table(nazev17, vys.ToString(), 2);
					frm.Uloz_do_table("PWR_IBAT31_2_MAX", vys.ToString(), 2);

					const string nazev18 = "PWR_VCC31_2_MIN";
					DMUXEnable(ADDR.BIN1, false);
					DMUXEnable(ADDR.BIN2, false);
					MUXNastav(MUX0.ADC_CH7, MUX1.LEDY_SIG_CH7, MUX2.LINE3_CH3, MUX3.VZDUCHOVY_SNIMAC_ED, MUX4.CH7_KONDENZAM_REFERENCE, MUX5.ADC_CH7, MUX6.LINE2_CH2, MUX7.CH7_RH_NAPETI);
					DMUXNastav(0x0000, 0x0000, 0x0004, 0x0000, 0x0000, 0x0000, 0x0000, 0x0000, ADDR.BIN1);	// povolí ADC_CH2
					wait.ms(100L);
					MNastav(MERVST.Napeti, 0);
					CekejNaInterval(nazev18, out vys, 3, 100, 3000, 0);
					CtiPrumer(out vys, 100, 300);
					frm.Uloz_do_table(nazev18, vys.ToString(), 2);
					frm.Uloz_do_table("PWR_VCC31_2_MAX", vys.ToString(), 2);
					
					// Disconnects after the last reading. Nothing after this point reads the
					// meter.
					OdpojSignal();
				}
            }
			/// <summary>
			/// Runs only in mode "L". It takes one current reading and one voltage reading and
			/// stores each under its paired _MIN and _MAX names.
			/// </summary>
			private static void NOPWR_I_MIN()
			{
				if(Testy.frm.mod.Equals("L"))
				{
					OdpojSignal();
					// The `ZNastav` call with 0 and 4 is followed by a 2 s wait, then IO36 is set
					// and 300 ms pass before the current is read.
					ZNastav(0, 4);
					wait.s(2);
					BINNastav(BINPIN.IO36, true, ADDR.BIN1);
					wait.ms(300);
					// proveď operaci
					const string nazev17 = "NOPWR_I_MIN";
					MNastav(MERVST.ProudMiliA, 0);
					double vys;
					// As in the other current steps, the value from `CekejNaInterval` is replaced
					// by the `CtiPrumer` average before it is stored.
					CekejNaInterval(nazev17, out vys, 3, 100, 3000, 0);
					CtiPrumer(out vys, 100, 300);
					frm.Uloz_do_table(nazev17, vys.ToString(), 2);
					frm.Uloz_do_table("NOPWR_I_MAX", vys.ToString(), 2);

					// proveď operaci
					const string nazev18 = "NOPWR_U_MIN";
					// Sets the MUX without calling `DMUXEnable` first. It uses the same routing
					// and DMUX word (0x0005 on the third value) as the first polarity-voltage
					// step.
					MUXNastav(MUX0.ADC_CH7, MUX1.LEDY_SIG_CH7, MUX2.LINE3_CH3, MUX3.VZDUCHOVY_SNIMAC_ED, MUX4.CH7_KONDENZAM_REFERENCE, MUX5.ADC_CH7, MUX6.LINE2_CH2, MUX7.CH7_RH_NAPETI);
					DMUXNastav(0x0000, 0x0000, 0x0005, 0x0000, 0x0000, 0x0000, 0x0000, 0x0000, ADDR.BIN1);	// povolí ADC_CH5
					wait.ms(100L);
					MNastav(MERVST.Napeti, 0);
					MCti(out vys);
					frm.Uloz_do_table(nazev18, vys.ToString(), 2);
					frm.Uloz_do_table("NOPWR_U_MAX", vys.ToString(), 2);

					// Disconnects at the end of the mode "L" sequence, as the other method does.
					OdpojSignal();
				}
			}
        }
    }
}
