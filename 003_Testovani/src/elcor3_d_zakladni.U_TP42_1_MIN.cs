/*
 * Runs a fixed series of test-point checks on a board, all driven through the jlink, tester, frm
 * and wait objects shared from the enclosing partial class. The method first disconnects signals,
 * enables JTAG and initialises jlink. Each block then does the same steps: route one point through
 * MUXNastav and DMUXNastav, set a microcontroller pin with jlink.SetValue, wait, read a value with
 * MCti, and write it to the results table under a MIN key and a MAX key. Most points are read
 * twice, first with the driven pin low and then high. A final block runs only when verDPS is at
 * least 5 and reads through tester.TStart and TCti instead. OdpojSignal closes the sequence just
 * as it opened it.
 */
using Tester;
using static Testovani.Testy.TEST;

namespace Testovani
{
	/// <summary> Obsahuje metody a definice jednotlivych testu pro Testovani HS227
	/// </summary>
	static partial class Testy
	{
//==============================================================================================
		#region Virtual_ELCOR3_D_ZAKLADNI_(TMS und JTAG)

		///<summary>elcor3-d_SYS_9820</summary>
		public static partial class elcor3_d_zakladni
		{
			// U_TP42 MIN MAX, U_TP25 MIN MAX, U_TP21 MIN MAX, A0 MIN MAX, RESET MIN MAX, CS MIN MAX, SDA MIN MAX, SCL MIN MAX, BCKLT MIN MAX, U_TP32 MIN MAX, U_TP36 MIN MAX, U_TP74 MIN MAX, U_TP75 MIN MAX, U_TP86 MIN MAX, U_TP87 MIN MAX, U_TP12 MIN MAX, U_TP4 MIN MAX, U_TP13 MIN MAX, U_TP7 MIN MAX, U_TP58 MIN MAX, U_TP59 MIN MAX, U_TP89 MIN MAX, U_TP60 MIN MAX, U_TP61 MIN MAX, U_TP62 MIN MAX, U_TP2 MIN MAX, U_TP81 MIN MAX, U_TP83 MIN MAX, U_TP34 MIN MAX, OSC32 MIN MAX
			static void U_TP42_1_MIN()
			{
				// OdpojSignal runs first and again as the very last call, so the method starts and
				// ends with the same call. ZapniJtag and jlink.InitCommands follow it, and both
				// come before any other jlink call in the method.
				OdpojSignal();
				ZapniJtag();
				jlink.InitCommands();

				// SetupCmuClk and the 100 ms pause after it run once, before the first pin is set.
				// No later block repeats this step.
				jlink.SetupCmuClk();
				wait.ms(100);

				// BIN2 and BIN3 on ADDR42 are set true here and never set back in this method.
				// They stay on through every block below, including the OSC32 reading at the end.
				BINNastav(BINPIN.BIN2, true, ModbusPPZ.ADDR.ADDR42);
				BINNastav(BINPIN.BIN3, true, ModbusPPZ.ADDR.ADDR42);
				

				//==============================================================================================
				string pole = "U_TP42_1_MIN";
				// u takes each reading through MCti's out parameter, and in the last block from
				// tester.TCti. The same variable is reused for every point, so each value is
				// stored to the table before the next read overwrites it.
				double u = 0F;

				// Every block opens in this order: both DMUX addresses (ADDR41 and ADDR42) are
				// passed false, then MUXNastav sets all eight MUX inputs, then DMUXNastav is sent
				// to one address. DMUXEnable is never called with true anywhere in this method.
				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				// For TP42, MUX2 is MCU_PWR and MUX6 is DPS, and the other six inputs are ZAKAZ.
				MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.MCU_PWR, MUX3.ZAKAZ, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				// Across the blocks, any non-zero DMUXNastav value sits in the position of the MUX
				// input that is set to something other than ZAKAZ or DPS. Here that is the third
				// position, matching MUX2.
				DMUXNastav(0, 0, 5, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR41);					//spojeni vstup 42,1  DPS

				// Six pins are set before the first TP42 reading: PD3, PC9, PC10 and PE7 high,
				// PE10 and PE12 low. PC9 and PC10 are not changed again in this method. PE10 and
				// PE12 are the pins the SDA and SCL blocks toggle later.
				jlink.SetValue("PD", 3, true);				//nastaveni vstupu
				jlink.SetValue("PC", 9, true);
				jlink.SetValue("PC", 10, true);
				jlink.SetValue("PE", 10, false);
				jlink.SetValue("PE", 12, false);
				jlink.SetValue("PE", 7, true);

				wait.ms(100);

				// PD3 goes low for the first TP42 reading, and that value is stored under the
				// U_TP42_1 keys. The second reading, taken after PD3 returns high, goes under the
				// U_TP42_0 keys.
				jlink.SetValue("PD", 3, false);				//nastaveni vstupu

				wait.ms(100);

				// The 100 ms wait before each MCti call gives the new pin level time before the
				// read. Every two-state block below keeps this same order: set pin, wait, read.
				MCti(out u);						//Mereni

				// One reading fills two keys: pole as the MIN key, then the matching MAX key
				// written as a literal. u.ToString() formats the double with the current culture.
				// The third argument, 2, is the same in every store call in the method.
				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP42_1_MAX", u.ToString(), 2);

				// PD3 is driven back high here and is not set low again in this method. Most later
				// blocks instead end with their pin low.
				jlink.SetValue("PD", 3, true);				//nastaveni vstupu

				wait.ms(100);

				// pole is reassigned before the second read so the next MIN store uses the new
				// key. Each MAX key is written as a literal, so a key name change has to be made
				// in both places.
				pole = "U_TP42_0_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP42_0_MAX", u.ToString(), 2);

				// Clearing PE7 ends the TP42 setup. The SDA and SCL blocks set it false again
				// before their own readings.
				jlink.SetValue("PE", 7, false);

				//==============================================================================================
				pole = "U_TP25_MIN";
				
				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				// TP25 uses MUX7 set to MCU_nRST, with the eighth DMUX value 2, still on ADDR41.
				MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.ZAKAZ, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.MCU_nRST);

				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2, ModbusPPZ.ADDR.ADDR41);				//spojeni vstup 42,1  3V3_PWR_MCU

				// TP25 is read only once, with PF4 high. It gets a single MIN/MAX pair, and PF4 is
				// set back low right after the store.
				jlink.SetValue("PF", 4, true);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP25_MAX", u.ToString(), 2);

				jlink.SetValue("PF", 4, false);				//nastaveni vstupu

				//==============================================================================================
				pole = "U_TP21_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.ZAKAZ, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.MCU_nRST);

				// TP21 uses the same MUX setting as TP25, but the eighth DMUX value changes from 2
				// to 1.
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 1, ModbusPPZ.ADDR.ADDR41);				//spojeni vstup 42,1  nRST_nMCPWR

				// PC11 is low for the first TP21 reading, stored under the _0 keys. It is then
				// driven high for the _1 reading and finally set low again.
				jlink.SetValue("PC", 11, false);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP21_0_MAX", u.ToString(), 2);

				jlink.SetValue("PC", 11, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP21_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP21_1_MAX", u.ToString(), 2);

				jlink.SetValue("PC", 11, false);

				//==============================================================================================
				pole = "A0_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				// MUX3 is PPZ_ADR0 for the A0, RES, CS, SDA and SCL blocks. Only the fourth DMUX
				// value changes between them, taking the values 2, 3, 4, 5 and 6, all on ADDR41.
				MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.PPZ_ADR0, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR41);				//spojeni vstup 42,1  A0

				// PA13 follows the usual cycle for A0: low for the _0 reading, high for the _1
				// reading, then low again.
				jlink.SetValue("PA", 13, false);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("A0_0_MAX", u.ToString(), 2);

				jlink.SetValue("PA", 13, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "A0_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("A0_1_MAX", u.ToString(), 2);

				jlink.SetValue("PA", 13, false);

				//==============================================================================================
				pole = "RES_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				// This block writes its results under RES_ keys, and PD4 is the pin it toggles.
				MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.PPZ_ADR0, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR41);				//spojeni vstup 42,1  RES

				jlink.SetValue("PD", 4, false);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("RES_0_MAX", u.ToString(), 2);

				jlink.SetValue("PD", 4, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "RES_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("RES_1_MAX", u.ToString(), 2);

				jlink.SetValue("PD", 4, false);

				//==============================================================================================
				pole = "CS_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.PPZ_ADR0, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				// For CS, PB9 runs through the same low, high, low cycle, with fourth DMUX value
				// 4.
				DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR41);				//spojeni vstup 42,1  CS

				jlink.SetValue("PB", 9, false);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("CS_0_MAX", u.ToString(), 2);

				jlink.SetValue("PB", 9, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "CS_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("CS_1_MAX", u.ToString(), 2);

				jlink.SetValue("PB", 9, false);

				//==============================================================================================
				pole = "SDA_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.PPZ_ADR0, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				DMUXNastav(0, 0, 0, 5, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR41);				//spojeni vstup 42,1  SDA

				// PE7 is set false again although the TP42 block already cleared it. PE10 is the
				// pin this block actually toggles between the two SDA readings.
				jlink.SetValue("PE", 7, false);				//nastaveni vstupu
				jlink.SetValue("PE", 10, false);

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("SDA_0_MAX", u.ToString(), 2);

				jlink.SetValue("PE", 10, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "SDA_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("SDA_1_MAX", u.ToString(), 2);

				jlink.SetValue("PE", 10, false);

						//==============================================================================================
				pole = "SCL_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.PPZ_ADR0, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				DMUXNastav(0, 0, 0, 6, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR41);				//spojeni vstup 42,1  SCL

				// Like SDA, this block clears PE7 again and then toggles PE12 instead of PE10.
				jlink.SetValue("PE", 7, false);				//nastaveni vstupu
				jlink.SetValue("PE", 12, false);

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("SCL_0_MAX", u.ToString(), 2);

				jlink.SetValue("PE", 12, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "SCL_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("SCL_1_MAX", u.ToString(), 2);

				jlink.SetValue("PE", 12, false);


				//==============================================================================================
				pole = "BCKLT_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				// BCKLT is the only block that uses DYNO on MUX2. It also leaves MUX6 at ZAKAZ, as
				// only the OSC32 block does otherwise, so DPS is not selected for this reading.
				MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.DYNO, MUX3.PPZ_ADR0, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.ZAKAZ, MUX7.ZAKAZ);

				DMUXNastav(0, 0, 7, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR41);				//spojeni vstup 42,1  BCKLT

				// PA14 is held high through both BCKLT readings. PB10 goes from low to high
				// between them.
				jlink.SetValue("PA", 14, true);				//nastaveni vstupu
				jlink.SetValue("PB", 10, false);

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("BCKLT_0_MAX", u.ToString(), 2);

				jlink.SetValue("PB", 10, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "BCKLT_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("BCKLT_1_MAX", u.ToString(), 2);

				// Both PA14 and PB10 are set back low once the second BCKLT pair is stored.
				jlink.SetValue("PA", 14, false);			//reset vstupu
				jlink.SetValue("PB", 10, false);

				//==============================================================================================
				pole = "U_TP32_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.PPZ_ADR0, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				// TP32 keeps MUX3 at PPZ_ADR0 and uses fourth DMUX value 1 on ADDR41.
				DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR41);				//spojeni vstup 42,1  TP32

				// PA14 is already low after the BCKLT block, and it is set low again here before
				// the first TP32 reading.
				jlink.SetValue("PA", 14, false);			//nastaveni vstupu

				// The first TP32 reading waits 1000 ms rather than the 100 ms used everywhere
				// else. This block therefore adds close to a second to the run.
				wait.ms(1000);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP32_0_MAX", u.ToString(), 2);

				jlink.SetValue("PA", 14, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP32_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP32_1_MAX", u.ToString(), 2);

				jlink.SetValue("PA", 14, false);			//reset vstupu
				//==============================================================================================
				pole = "U_TP36_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.PPZ_ADR0, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				// All eight DMUX values are zero for TP36 on ADDR41, with MUX3 still at PPZ_ADR0.
				// TP36 toggles the same PA14 pin as TP32.
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR41);				//spojeni vstup 42,1  TP36

				jlink.SetValue("PA", 14, false);			//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP36_0_MAX", u.ToString(), 2);

				jlink.SetValue("PA", 14, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP36_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP36_1_MAX", u.ToString(), 2);

				jlink.SetValue("PA", 14, false);			//reset vstupu
				//==============================================================================================
				pole = "U_TP74_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				// TP74 returns to MUX7 set to MCU_nRST, with eighth DMUX value 6, and toggles PA8.
				MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.ZAKAZ, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.MCU_nRST);

				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 6, ModbusPPZ.ADDR.ADDR41);				//spojeni vstup 42,1  TP74

				jlink.SetValue("PA", 8, false);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP74_0_MAX", u.ToString(), 2);

				jlink.SetValue("PA", 8, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP74_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP74_1_MAX", u.ToString(), 2);

				jlink.SetValue("PA", 8, false);				//reset vstupu

				//==============================================================================================
				pole = "U_TP75_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				// TP75 sets MUX5 to MCU_PWR with sixth DMUX value 7 on ADDR41, and PB1 is its
				// toggled pin.
				MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.ZAKAZ, MUX4.ZAKAZ, MUX5.MCU_PWR, MUX6.DPS, MUX7.ZAKAZ);

				DMUXNastav(0, 0, 0, 0, 0, 7, 0, 0, ModbusPPZ.ADDR.ADDR41);					//spojeni vstup 42,1  TP75

				jlink.SetValue("PB", 1, false);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP75_0_MAX", u.ToString(), 2);

				jlink.SetValue("PB", 1, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP75_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP75_1_MAX", u.ToString(), 2);

				jlink.SetValue("PB", 1, false);				//reset vstupu
								//==============================================================================================
				pole = "U_TP86_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.PPZ_ADR0, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				// From TP86 onward, DMUXNastav sends its settings to ADDR42 instead of ADDR41.
				// DMUXEnable still passes false to both addresses first.
				DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR42);				//spojeni vstup 42,1  TP86

				jlink.SetValue("PB", 2, false);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP86_0_MAX", u.ToString(), 2);

				jlink.SetValue("PB", 2, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP86_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP86_1_MAX", u.ToString(), 2);

				jlink.SetValue("PB", 2, false);				//reset vstupu
				//==============================================================================================
				pole = "U_TP87_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.PPZ_ADR0, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				// TP87 uses the same routing as TP86 except the fourth DMUX value, which is 4
				// instead of 3. PB6 is toggled.
				DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR42);				//spojeni vstup 42,1  TP87

				jlink.SetValue("PB", 6, false);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP87_0_MAX", u.ToString(), 2);

				jlink.SetValue("PB", 6, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP87_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP87_1_MAX", u.ToString(), 2);

				jlink.SetValue("PB", 6, false);				//reset vstupu
				//==============================================================================================
				pole = "U_TP12_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				// MUX0 is MCU_VBAT for the TP12, TP4, TP13 and TP7 blocks. Only the first DMUX
				// value differs between them: 3, 1, 5 and 6, each on ADDR42.
				MUXNastav(MUX0.MCU_VBAT, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.ZAKAZ, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				DMUXNastav(3, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR42);				//spojeni vstup 42,1  TP12

				// PF9 runs low, high, low for TP12. TP4 below uses PA10, TP13 uses PE0 and TP7
				// uses PD9, each in the same cycle.
				jlink.SetValue("PF", 9, false);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP12_0_MAX", u.ToString(), 2);

				jlink.SetValue("PF", 9, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP12_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP12_1_MAX", u.ToString(), 2);

				jlink.SetValue("PF", 9, false);				//reset vstupu
				//==============================================================================================
				pole = "U_TP4_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				MUXNastav(MUX0.MCU_VBAT, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.ZAKAZ, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR42);				//spojeni vstup 42,1  TP4

				jlink.SetValue("PA", 10, false);			//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP4_0_MAX", u.ToString(), 2);

				jlink.SetValue("PA", 10, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP4_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP4_1_MAX", u.ToString(), 2);

				jlink.SetValue("PA", 10, false);			//reset vstupu
				//==============================================================================================
				pole = "U_TP13_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				MUXNastav(MUX0.MCU_VBAT, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.ZAKAZ, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR42);				//spojeni vstup 42,1  TP13

				jlink.SetValue("PE", 0, false);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP13_0_MAX", u.ToString(), 2);

				jlink.SetValue("PE", 0, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP13_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP13_1_MAX", u.ToString(), 2);

				jlink.SetValue("PE", 0, false);				//reset vstupu
				//==============================================================================================
				pole = "U_TP7_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				MUXNastav(MUX0.MCU_VBAT, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.ZAKAZ, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR42);				//spojeni vstup 42,1  TP7

				jlink.SetValue("PD", 9, false);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP7_0_MAX", u.ToString(), 2);

				jlink.SetValue("PD", 9, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP7_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP7_1_MAX", u.ToString(), 2);

				jlink.SetValue("PD", 9, false);				//reset vstupu
				//==============================================================================================
				pole = "U_TP58_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				// MUX1 is MCU_RX for the TP58, TP59, TP60, TP61 and TP62 blocks. Their second DMUX
				// value runs 0, 1, 2, 3, 4 on ADDR42.
				MUXNastav(MUX0.ZAKAZ, MUX1.MCU_RX, MUX2.ZAKAZ, MUX3.ZAKAZ, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR42);				//spojeni vstup 42,1  TP58

				// PD7 is toggled for TP58. TP59 and TP60 use PA3 and PA4, and TP61 and TP62 use
				// PC2 and PC3.
				jlink.SetValue("PD", 7, false);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP58_0_MAX", u.ToString(), 2);

				jlink.SetValue("PD", 7, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP58_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP58_1_MAX", u.ToString(), 2);

				jlink.SetValue("PD", 7, false);				//reset vstupu
				//==============================================================================================
				pole = "U_TP59_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				MUXNastav(MUX0.ZAKAZ, MUX1.MCU_RX, MUX2.ZAKAZ, MUX3.ZAKAZ, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR42);					//spojeni vstup 42,1  TP59

				jlink.SetValue("PA", 3, false);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP59_0_MAX", u.ToString(), 2);

				jlink.SetValue("PA", 3, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP59_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP59_1_MAX", u.ToString(), 2);

				jlink.SetValue("PA", 3, false);				//reset vstupu
				//==============================================================================================
				pole = "U_TP89_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				// TP89 sits among the MCU_RX blocks but routes through MUX3 set to PPZ_ADR0, with
				// fourth DMUX value 6 on ADDR42. It toggles PA15.
				MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.PPZ_ADR0, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				DMUXNastav(0, 0, 0, 6, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR42);				//spojeni vstup 42,1  TP89

				jlink.SetValue("PA", 15, false);			//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP89_0_MAX", u.ToString(), 2);

				jlink.SetValue("PA", 15, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP89_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP89_1_MAX", u.ToString(), 2);

				jlink.SetValue("PA", 15, false);			//reset vstupu
				//==============================================================================================
				pole = "U_TP60_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				MUXNastav(MUX0.ZAKAZ, MUX1.MCU_RX, MUX2.ZAKAZ, MUX3.ZAKAZ, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				DMUXNastav(0, 2, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR42);				//spojeni vstup 42,1  TP60

				jlink.SetValue("PA", 4, false);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP60_0_MAX", u.ToString(), 2);

				jlink.SetValue("PA", 4, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP60_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP60_1_MAX", u.ToString(), 2);

				jlink.SetValue("PA", 4, false);				//reset vstupu
				//==============================================================================================
				pole = "U_TP61_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				MUXNastav(MUX0.ZAKAZ, MUX1.MCU_RX, MUX2.ZAKAZ, MUX3.ZAKAZ, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				DMUXNastav(0, 3, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR42);				//spojeni vstup 42,1  TP61

				jlink.SetValue("PC", 2, false);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP61_0_MAX", u.ToString(), 2);

				jlink.SetValue("PC", 2, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP61_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP61_1_MAX", u.ToString(), 2);

				jlink.SetValue("PC", 2, false);				//reset vstupu
				//==============================================================================================
				pole = "U_TP62_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				MUXNastav(MUX0.ZAKAZ, MUX1.MCU_RX, MUX2.ZAKAZ, MUX3.ZAKAZ, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				DMUXNastav(0, 4, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR42);				//spojeni vstup 42,1  TP62

				jlink.SetValue("PC", 3, false);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP62_0_MAX", u.ToString(), 2);

				jlink.SetValue("PC", 3, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP62_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP62_1_MAX", u.ToString(), 2);

				jlink.SetValue("PC", 3, false);				//reset vstupu
				//==============================================================================================
				pole = "U_TP2_0_MIN";
				
				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				// TP2 uses MUX2 set to MCU_PWR, as TP42 does, but with third DMUX value 4 on
				// ADDR42 instead of 5 on ADDR41. PD2 is toggled.
				MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.MCU_PWR, MUX3.ZAKAZ, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				DMUXNastav(0, 0, 4, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR42);				//spojeni vstup 42,1  TP2

				jlink.SetValue("PD", 2, false);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP2_0_MAX", u.ToString(), 2);

				jlink.SetValue("PD", 2, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP2_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP2_1_MAX", u.ToString(), 2);

				jlink.SetValue("PD", 2, false);				//reset vstupu
				//==============================================================================================
				pole = "U_TP81_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.PPZ_ADR0, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				// TP81 uses MUX3 set to PPZ_ADR0 with all DMUX values zero on ADDR42, and toggles
				// PF8. TP83 below changes only the fourth value, to 2, and toggles PB5.
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR42);				//spojeni vstup 42,1  TP81

				jlink.SetValue("PF", 8, false);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP81_0_MAX", u.ToString(), 2);

				jlink.SetValue("PF", 8, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP81_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP81_1_MAX", u.ToString(), 2);

				jlink.SetValue("PF", 8, false);				//reset vstupu
				//==============================================================================================
				pole = "U_TP83_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.PPZ_ADR0, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.DPS, MUX7.ZAKAZ);

				DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR42);				//spojeni vstup 42,1  TP83

				jlink.SetValue("PB", 5, false);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP83_0_MAX", u.ToString(), 2);

				jlink.SetValue("PB", 5, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP83_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP83_1_MAX", u.ToString(), 2);

				jlink.SetValue("PB", 5, false);				//reset vstupu
			//==============================================================================================
				pole = "U_TP34_0_MIN";

				DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
				DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
				// TP34 uses MUX5 set to MCU_PWR like TP75, but with sixth DMUX value 6 on ADDR42
				// instead of 7 on ADDR41.
				MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.ZAKAZ, MUX4.ZAKAZ, MUX5.MCU_PWR, MUX6.DPS, MUX7.ZAKAZ);

				DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0, ModbusPPZ.ADDR.ADDR42);				//spojeni vstup 42,1  TP34

				jlink.SetValue("PF", 6, false);				//nastaveni vstupu

				wait.ms(100);

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP34_0_MAX", u.ToString(), 2);

				jlink.SetValue("PF", 6, true);				//nastaveni vstupu

				wait.ms(100);

				pole = "U_TP34_1_MIN";

				MCti(out u);						//Mereni

				frm.Uloz_do_table(pole, u.ToString(), 2);

				frm.Uloz_do_table("U_TP34_1_MAX", u.ToString(), 2);

				// After PF6 is cleared, all pins toggled in the two-state blocks are low again
				// before the OSC32 block. The exceptions are PD3, left high by the TP42 block, and
				// PC9 and PC10, which stay high from the start.
				jlink.SetValue("PF", 6, false);				//reset vstupu
				//==============================================================================================
				if (verDPS >= 5U)
				{
					// This block runs only when verDPS is 5 or more, compared as an unsigned
					// value. With a lower value no OSC32 keys are written, and the method goes
					// straight to OdpojSignal.
					pole = "OSC32_MIN";

					DMUXEnable(ModbusPPZ.ADDR.ADDR41, false);
					DMUXEnable(ModbusPPZ.ADDR.ADDR42, false);
					// Only MUX7 is set, to KRISTAL, and MUX6 stays at ZAKAZ. The eighth DMUX value
					// is 1 on ADDR42, and no jlink pin is driven for this reading.
					MUXNastav(MUX0.ZAKAZ, MUX1.ZAKAZ, MUX2.ZAKAZ, MUX3.ZAKAZ, MUX4.ZAKAZ, MUX5.ZAKAZ, MUX6.ZAKAZ, MUX7.KRISTAL);

					DMUXNastav(0, 0, 0, 0, 0, 0, 0, 1, ModbusPPZ.ADDR.ADDR42);				//spojeni vstup 42,1  OSC32

					wait.ms(100);

					// This reading comes from tester instead of MCti. The order is TStart(true), a
					// 100 ms wait, then TCti, whose return value is stored in u.
					tester.TStart(true);						//zacatek mereni

					wait.ms(100);

					u = tester.TCti();							//Mereni

					// As in every other block, one reading fills both OSC32_MIN and OSC32_MAX.
					frm.Uloz_do_table(pole, u.ToString(), 2);

					frm.Uloz_do_table("OSC32_MAX", u.ToString(), 2);
				}

				//==============================================================================================
				//konec testu
				OdpojSignal();
			}
		}
		#endregion Virtual_ELCOR3-D_KONTAKTOVANI_(TMS und JTAG)

//==============================================================================================
	}
}
