/*
 * Runs fixture test steps for a battery module and records each result in the form's parameter
 * table. Each step follows the same order: route the MUX and DMUX channels, switch BIN outputs,
 * set the supply with ZNastav and the meter mode with MNastav, wait to settle, read with MCti or
 * CekejNaInterval, then store the value with frm.Uloz_do_table, usually under both a _MIN and a
 * _MAX name. On its normal path each step ends with OdpojSignal, so the next step starts from a
 * cleared fixture. The EEPROM steps write or read back four serialized blocks over I2C at fixed
 * offsets, building the expected content from the serial number in frm.txtVyrC and from
 * HeliosVER_DPS. Parametry, in the second class, opens the tester and two USB devices, walks the
 * selected grid rows, skips rows already filled and dispatches each name to a step, closing the
 * tester in a finally block.
 */
using System;
using System.Linq;
using System.Data;

using Telves.Comms.Core.Enums;
using System.Windows.Forms;

using EEPROM;
using FTD2XX_NET;
using KeyManager;
using Tester;

namespace Testovani
{
	static partial class Testy
	{
		static public partial class elcor3_d_baterie_B_03U
		{
			/// <summary>
			/// I2C device address of the EEPROM, passed unchanged to every CteniI2C and ZapisI2C
			/// call below.
			/// </summary>
			static byte EEPROM_I2C_address = 0xA0;
			/// <summary>
			/// Start offsets of the four EEPROM blocks. The gaps between them are 56 bytes (0 to
			/// 56), 16 bytes (56 to 72) and 8 bytes (72 to 80); the read and write steps use the
			/// same offsets, so a change must be made on both sides.
			/// </summary>
			static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;	//0x00
			static byte EEPROM_ADDR_T_BATT = 56;  //0x38
			static byte EEPROM_ADDR_T_BATT_DURATION = 72; //0x48
			static byte EEPROM_ADDR_T_BATT_CONST = 80;    //0x50

			// Routes of the DMUX channels (PORTx_y: route y on fixture port x, _DEF: disconnected)
			const ushort PORT2_0 = 0, PORT3_0 = 0, PORT3_1 = 1, PORT3_6 = 6, PORT3_7 = 7, PORT3_DEF = 0;
			const ushort PORT4_0 = 0, PORT4_2_3V = 2, PORT4_3_3V3 = 3, PORT4_4_6V = 4, PORT4_7 = 7, PORT4_DEF = 0;
			const ushort PORT5_2 = 2, PORT5_DEF = 0, PORT7_0 = 0, PORT7_DEF = 0, PORT8_3 = 3, PORT8_DEF = 0;
			const ushort PORT9_0 = 0, PORT9_6V = 6, PORT9_DEF = 0, PORT10_0 = 0, PORT10_3 = 3, PORT10_DEF = 0;

			// Napětí zdroje
			static class Face
			{
				/// <summary>
				/// Supply value passed to ZNastav. Steps pass it as (value, 0), (value, value) or
				/// (0, value) depending on which outputs they need.
				/// </summary>
				public const double NAP_3_6V = 3.6;
			}

			/// <summary>
			/// Returns the fixture to its idle state: all BIN outputs cleared at once, both supply
			/// values at 0, every MUX channel at M7 and every DMUX route at 0. Steps switch BIN
			/// pins on one at a time and never clear them all, so this call is what keeps one
			/// step's pins from staying active in the next. The 200 ms wait lets relays settle
			/// before the next step reroutes.
			/// </summary>
			static private void OdpojSignal()
			{
				BINNastav(0x0000);
				ZNastav(0, 0);
				MUXNastav(MUX0.M7, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M7, MUX5.M7, MUX6.M7, MUX7.M7);
				DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
				wait.ms(200);
			}

			/// <summary>
			/// Stores one calibration value and then a chain of voltage and current readings. Later
			/// readings reuse the routing and BIN pins set by earlier ones, so the blocks must run
			/// in this order.
			/// </summary>
			static private void B_03U_KALIBZ0P_3V6()
			{
				string PARAMETR = "B_03U_KALIBZ0P_3V6";

				//Naprogramovani baterie
				MUXNastav(MUX0.M3, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M7, MUX5.M7, MUX6.M2, MUX7.M7);
				DMUXNastav(5, PORT3_0, PORT3_0, PORT3_0, PORT4_DEF, PORT7_DEF, PORT3_0, PORT8_DEF);
				ZNastav(Face.NAP_3_6V, 0);
				BINNastav(BINPIN.PX_1024, true);
				MNastav(MERVST.U, 0);
				wait.ms(1000);
				// The value KalibZ0q returns for the 3.6 supply and 0.200 is stored directly with
				// two decimals.
				double value1 = KalibZ0q((double)Face.NAP_3_6V, 0.200);
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);


				PARAMETR = "B_03U_U_BAT_MIN";
				MUXNastav(MUX0.M3, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M7, MUX5.M7, MUX6.M2, MUX7.M7);
				DMUXNastav(PORT2_0, PORT3_DEF, PORT3_DEF, PORT3_DEF, PORT4_DEF, PORT7_DEF, PORT3_DEF, PORT8_DEF);
				ZNastav(Face.NAP_3_6V, Face.NAP_3_6V);
                BINNastav(BINPIN.PX_32, true);
				wait.ms(1000);
				MNastav(MERVST.U, 0);
				// CekejNaInterval also returns a value through value1, but MCti on the next line
				// overwrites it, so the table gets the later MCti reading.
				CekejNaInterval(PARAMETR, out value1, 2, 100, 40000, 100);
				MCti(out value1);
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);


				PARAMETR = "B_03U_U_BAT_MAX";
				// The MAX row gets the same reading as the MIN row; one measurement fills both.
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);


				PARAMETR = "B_03U_I_KLID_MIN";
				// Only the meter mode changes here; the routing, supply and PX_32 from the voltage
				// block stay in place for the current reading.
				MNastav(MERVST.I, 0);
                wait.ms(100);
                CekejNaInterval(PARAMETR, out value1, 1, 100, 15000);
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 1);

				PARAMETR = "B_03U_I_KLID_MAX";
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 1);


				PARAMETR = "B_03U_I_ZKRAT_MIN";
				MUXNastav(MUX0.M7, MUX1.M7, MUX2.M3, MUX3.M2, MUX4.M7, MUX5.M7, MUX6.M7, MUX7.M7);
				DMUXNastav(PORT2_0, PORT3_0, PORT3_7, PORT4_7, PORT5_DEF, PORT7_DEF, PORT9_DEF, PORT10_DEF);
                BINNastav(BINPIN.PX_2, true);
				MNastav(MERVST.U, 0);
				wait.ms(1000);
				MCti(out value1);
                // The stored value is half the meter reading; a reading of 0.8 is stored as 0.4.
                // The same halving is applied to the load reading below.
                value1 = value1 / 2;
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 1);

				PARAMETR = "B_03U_I_ZKRAT_MAX";
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 1);

                // PX_2 is switched off and followed by a 2 s pause before PX_4 is switched on for
                // the next reading.
                BINNastav(BINPIN.PX_2, false);
				wait.ms(2000);

				PARAMETR = "B_03U_I_ZATEZ_MIN";
				MUXNastav(MUX0.M7, MUX1.M7, MUX2.M3, MUX3.M2, MUX4.M7, MUX5.M7, MUX6.M7, MUX7.M7);
				DMUXNastav(PORT2_0, PORT3_0, PORT3_7, PORT4_7, PORT5_DEF, PORT7_DEF, PORT9_DEF, PORT10_DEF);
                BINNastav(BINPIN.PX_4, true);
				MNastav(MERVST.U, 0);
				wait.ms(1000);
				MCti(out value1);
				value1 = value1 / 2;
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 1);


				PARAMETR = "B_03U_I_ZATEZ_MAX";
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 1);

				PARAMETR = "B_03U_U_ZATEZ_MIN";
				MUXNastav(MUX0.M3, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M7, MUX5.M7, MUX6.M2, MUX7.M7);
                // Like the earlier voltage routing, except the seventh DMUX channel is set to
                // route 0 here.
                DMUXNastav(PORT2_0, PORT3_DEF, PORT3_DEF, PORT3_DEF, PORT4_DEF, PORT7_DEF, PORT3_0, PORT8_DEF);
				MNastav(MERVST.U, 0);
				CekejNaInterval(PARAMETR, out value1, 2, 100, 5000, 100);
				MCti(out value1);
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);
				PARAMETR = "B_03U_U_ZATEZ_MAX";
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);

				OdpojSignal();
			}


			/// <summary>
			/// Reads the module-info block from EEPROM offset 0 and compares its serial number with
			/// the one typed in frm.txtVyrC. Convert.ToUInt32 throws on non-numeric or out-of-range
			/// text.
			/// </summary>
			static private void KONT_VYR_CISLA()
			{
				string PARAMETR = "KONT_VYR_CISLA";


				WRITE_M24C01 writeM24Cxx = new WRITE_M24C01(TYP_MODULE_INFO.BATERIE_B_03U);
				// The buffer length is the module-info struct size, so exactly one module-info
				// block is read.
				byte[] buffer = new byte[writeM24Cxx.moduleInfo.GetStructSize()];


				MUXNastav(MUX0.M7, MUX1.M7, MUX2.M6, MUX3.M6, MUX4.M7, MUX5.M7, MUX6.M6, MUX7.M7);
				DMUXNastav(PORT2_0, PORT3_0, PORT3_6, PORT4_4_6V, PORT5_DEF, PORT7_DEF, PORT9_6V, PORT10_0);
                BINNastav(BINPIN.PX_16, true);
                BINNastav(BINPIN.PX_1024, true);
                ZNastav(Face.NAP_3_6V, Face.NAP_3_6V);
				wait.ms(1000);
				CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref buffer, buffer.Length, 4);

				writeM24Cxx.moduleInfo.Deserialize(buffer);

				frm.Uloz_do_table(PARAMETR, (writeM24Cxx.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text)) ? "OK" : "ERR");

				// When the stored result is not OK the method throws; the throw comes before
				// OdpojSignal, so this method does not reset the routing on that path.
				if (Stav(PARAMETR) == false)
					throw (new Exception("Špatně zapsané výrobní číslo"));
				OdpojSignal();
			}



			/// <summary>
			/// Builds the expected content (type B_03U, serial number from the form, PCB version
			/// from HeliosVER_DPS) and reads all four blocks into a second instance, then stores OK
			/// only if IsEqual reports both instances equal.
			/// </summary>
			static private void EEPROM_B_03U_RD()
			{
				string PARAMETR = "EEPROM_B_03U_RD";

				WRITE_M24C01 writeM24Cxx = new WRITE_M24C01(TYP_MODULE_INFO.BATERIE_B_03U);
				WRITE_M24C01 writeM24Cxxcp = new WRITE_M24C01(TYP_MODULE_INFO.BATERIE_B_03U);
				// One buffer serves all four reads. Each call passes the size of the struct being
				// read as the byte count.
				byte[] buffer = new byte[writeM24Cxxcp.moduleInfo.GetStructSize()];

				MUXNastav(MUX0.M7, MUX1.M7, MUX2.M6, MUX3.M6, MUX4.M7, MUX5.M7, MUX6.M6, MUX7.M7);
				DMUXNastav(PORT2_0, PORT3_0, PORT3_6, PORT4_4_6V, PORT5_DEF, PORT7_DEF, PORT9_6V, PORT10_0);
                BINNastav(BINPIN.PX_16, true);
                BINNastav(BINPIN.PX_1024, true);
                ZNastav(Face.NAP_3_6V, Face.NAP_3_6V);
				wait.ms(1000);

				writeM24Cxx.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
				writeM24Cxx.moduleInfo.PCBver = HeliosVER_DPS();

				//modul info
				CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref buffer, writeM24Cxxcp.moduleInfo.GetStructSize(), 4);
				writeM24Cxxcp.moduleInfo.Deserialize(buffer);
				//battery
				CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, ref buffer, writeM24Cxxcp.battery.GetStructSize(), 4);
				writeM24Cxxcp.battery.Deserialize(buffer);
				CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, ref buffer, writeM24Cxxcp.batteryDuration.GetStructSize(), 4);
				writeM24Cxxcp.batteryDuration.Deserialize(buffer);
				CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, ref buffer, writeM24Cxxcp.batteryConst.GetStructSize(), 4);
				writeM24Cxxcp.batteryConst.Deserialize(buffer);
				frm.Uloz_do_table(PARAMETR, (writeM24Cxx.IsEqual(writeM24Cxxcp)) ? "OK" : "ERR");

				OdpojSignal();
			}
			/// <summary>
			/// Same read-back and comparison as EEPROM_B_03U_RD, but both instances are built with
			/// module type BATERIE_B_03DU.
			/// </summary>
			static private void EEPROM_B_03DU_RD()
			{
				string PARAMETR = "EEPROM_B_03DU_RD";

				WRITE_M24C01 writeM24Cxx = new WRITE_M24C01(TYP_MODULE_INFO.BATERIE_B_03DU);
				WRITE_M24C01 writeM24Cxxcp = new WRITE_M24C01(TYP_MODULE_INFO.BATERIE_B_03DU);
				byte[] buffer = new byte[writeM24Cxxcp.moduleInfo.GetStructSize()];

				MUXNastav(MUX0.M7, MUX1.M7, MUX2.M6, MUX3.M6, MUX4.M7, MUX5.M7, MUX6.M6, MUX7.M7);
				DMUXNastav(PORT2_0, PORT3_0, PORT3_6, PORT4_4_6V, PORT5_DEF, PORT7_DEF, PORT9_6V, PORT10_0);
                BINNastav(BINPIN.PX_16, true);
                BINNastav(BINPIN.PX_1024, true);
                ZNastav(Face.NAP_3_6V, Face.NAP_3_6V);
				wait.ms(1000);

				writeM24Cxx.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
				writeM24Cxx.moduleInfo.PCBver = HeliosVER_DPS();

				//modul info
				CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref buffer, writeM24Cxxcp.moduleInfo.GetStructSize(), 4);
				writeM24Cxxcp.moduleInfo.Deserialize(buffer);
				//battery
				CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, ref buffer, writeM24Cxxcp.battery.GetStructSize(), 4);
				writeM24Cxxcp.battery.Deserialize(buffer);
				CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, ref buffer, writeM24Cxxcp.batteryDuration.GetStructSize(), 4);
				writeM24Cxxcp.batteryDuration.Deserialize(buffer);
				CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, ref buffer, writeM24Cxxcp.batteryConst.GetStructSize(), 4);
				writeM24Cxxcp.batteryConst.Deserialize(buffer);
				frm.Uloz_do_table(PARAMETR, (writeM24Cxx.IsEqual(writeM24Cxxcp)) ? "OK" : "ERR");

				OdpojSignal();
			}

			/// <summary>
			/// Writes the four blocks at their offsets, serialized from an instance of type B_03U
			/// carrying the form's serial number and the PCB version.
			/// </summary>
			static private void EEPROM_B_03U_WR()
			{
				string PARAMETR = "EEPROM_B_03U_WR";

				WRITE_M24C01 writeM24Cxx = new WRITE_M24C01(TYP_MODULE_INFO.BATERIE_B_03U);
				byte[] buffer = new byte[writeM24Cxx.moduleInfo.GetStructSize()];

				MUXNastav(MUX0.M7, MUX1.M7, MUX2.M6, MUX3.M6, MUX4.M7, MUX5.M7, MUX6.M6, MUX7.M7);
				DMUXNastav(PORT2_0, PORT3_0, PORT3_6, PORT4_4_6V, PORT5_DEF, PORT7_DEF, PORT9_6V, PORT10_0);
                BINNastav(BINPIN.PX_16, true);
                BINNastav(BINPIN.PX_1024, true);
                ZNastav(Face.NAP_3_6V, Face.NAP_3_6V);
				wait.ms(1000);

				writeM24Cxx.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
				writeM24Cxx.moduleInfo.PCBver = HeliosVER_DPS();

				// The buffer is replaced with the serialized block before each write, so the
				// earlier allocation only sets its first size.
				buffer = writeM24Cxx.moduleInfo.Serialize();
				ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, buffer, 4);

				buffer = writeM24Cxx.battery.Serialize();
				ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, buffer, 4);
				buffer = writeM24Cxx.batteryDuration.Serialize();
				ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, buffer, 4);
				buffer = writeM24Cxx.batteryConst.Serialize();
				ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, buffer, 4);

				// OK is stored unconditionally once the four ZapisI2C calls return. This method
				// does not read the data back; EEPROM_B_03U_RD does that comparison.
				frm.Uloz_do_table(PARAMETR, "OK");


				OdpojSignal();
			}
			/// <summary>
			/// Same writes as EEPROM_B_03U_WR, built with module type BATERIE_B_03DU.
			/// </summary>
			static private void EEPROM_B_03DU_WR()
			{
				string PARAMETR = "EEPROM_B_03DU_WR";


				WRITE_M24C01 writeM24Cxx = new WRITE_M24C01(TYP_MODULE_INFO.BATERIE_B_03DU);
				byte[] buffer = new byte[writeM24Cxx.moduleInfo.GetStructSize()];


				MUXNastav(MUX0.M7, MUX1.M7, MUX2.M6, MUX3.M6, MUX4.M7, MUX5.M7, MUX6.M6, MUX7.M7);
				DMUXNastav(PORT2_0, PORT3_0, PORT3_6, PORT4_4_6V, PORT5_DEF, PORT7_DEF, PORT9_6V, PORT10_0);
                BINNastav(BINPIN.PX_16, true);
                BINNastav(BINPIN.PX_1024, true);
                ZNastav(Face.NAP_3_6V, Face.NAP_3_6V);
				wait.ms(1000);

				writeM24Cxx.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
				writeM24Cxx.moduleInfo.PCBver = HeliosVER_DPS();


				buffer = writeM24Cxx.moduleInfo.Serialize();
				ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, buffer, 4);

				buffer = writeM24Cxx.battery.Serialize();
				ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, buffer, 4);
				buffer = writeM24Cxx.batteryDuration.Serialize();
				ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, buffer, 4);
				buffer = writeM24Cxx.batteryConst.Serialize();
				ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, buffer, 4);

				frm.Uloz_do_table(PARAMETR, "OK");

				OdpojSignal();
			}


			/// <summary>
			/// Stores one voltage reading from CekejNaInterval under both the MIN and MAX names.
			/// This step shares its routing and BIN pins with U_SUP_VYB_MIN and
			/// B_03U_U_SUP_VYB_2_MIN.
			/// </summary>
			static private void B_03U_U_SUP_VYB_MIN()
			{
				string PARAMETR = "B_03U_U_SUP_VYB_MIN";

				// To se zapne! Uinicialni napeti pro nabijeni kondenzatoru
				MUXNastav(MUX0.M7, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M7, MUX5.M7, MUX6.M2, MUX7.M3);  // KAPAC ZACINA NABIJET!!!
				DMUXNastav(PORT2_0, PORT3_0, PORT3_0, PORT3_0, PORT4_0, PORT7_0, PORT3_0, PORT8_3);
				BINNastav(BINPIN.PX_1024, true);
				BINNastav(BINPIN.PX_8, true);
				MNastav(MERVST.U, 0);
				wait.ms(500);
				CekejNaInterval(PARAMETR, out double value1, 2, 100, 30000, 1000);
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);                
				frm.Uloz_do_table("B_03U_U_SUP_VYB_MAX", value1.ToString(), 2);

				OdpojSignal();
			}

			/// <summary>
			/// Measures a current after a long wait and keeps it in value2. Later voltage readings
			/// are divided by it, so this first block must run before them.
			/// </summary>
			static private void I_ZAT_SUP_MIN()
			{
				 string PARAMETR = "I_ZAT_SUP_MIN";

				ZNastav(Face.NAP_3_6V, 0);

                BINNastav(BINPIN.PX_1, true);
                BINNastav(BINPIN.PX_1024, true);


                // KAPAC ZACINA NABIJET!!!
                BINNastav(BINPIN.PX_32, true);
				MNastav(MERVST.I, 0);
				// A fixed 20 s wait before CekejNaInterval reads the current.
				wait.ms(20000); // CEKAM, ATO SE KAPACITORY NABIJI
				CekejNaInterval(PARAMETR, out double value1, 1, 100, 5000);
				double value2 = value1;
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);
				frm.Uloz_do_table("I_ZAT_SUP_MAX", value1.ToString(), 2);


				PARAMETR = "R41_R42_MIN";
				MUXNastav(MUX0.M7, MUX1.M3, MUX2.M7, MUX3.M2, MUX4.M7, MUX5.M7, MUX6.M7, MUX7.M7);
				DMUXNastav(PORT2_0, PORT3_1, PORT3_0, PORT4_2_3V, PORT5_DEF, PORT7_DEF, PORT9_0, PORT10_0);
				MNastav(MERVST.U, 0);
				wait.ms(100);
				MCti(out value1);
				// Voltage reading divided by the stored current; 1.2 over 0.004 gives 300. If
				// value2 is 0, double division gives Infinity or NaN, which is stored as text.
				value1 = value1 / value2;
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);

				PARAMETR = "R41_R42_MAX";
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);

				PARAMETR = "R43_R44_MIN";
				MUXNastav(MUX0.M7, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M7, MUX5.M3, MUX6.M7, MUX7.M2);
				// The sixth DMUX channel is given route 4 as a literal, which none of the named
				// constants has.
				DMUXNastav(PORT2_0, PORT3_0, PORT3_0, PORT4_0, PORT5_DEF, 4, PORT9_0, PORT10_3);
				MNastav(MERVST.U, 0);
				wait.ms(100);
				MCti(out value1);
				value1 = value1 / value2;
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);

				PARAMETR = "R43_R44_MAX";
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);

				PARAMETR = "Q7_MIN";
				MUXNastav(MUX0.M7, MUX1.M7, MUX2.M7, MUX3.M5, MUX4.M7, MUX5.M2, MUX6.M7, MUX7.M7);
				DMUXNastav(PORT2_0, PORT3_0, PORT3_0, PORT4_3_3V3, PORT5_DEF, 4, PORT9_0, PORT10_0);
				// MERVST.R mode; this reading is stored as read, without the division.
				MNastav(MERVST.R, 0);
				wait.ms(100);
				MCti(out value1);
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);

				PARAMETR = "Q7_MAX";
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);

				PARAMETR = "U_CAP_MIN";
				// PX_1 is switched off before the capacitor voltage reading, while PX_32 and
				// PX_1024 from the first block stay on.
				BINNastav(BINPIN.PX_1, false);
				MUXNastav(MUX0.M7, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M7, MUX5.M7, MUX6.M2, MUX7.M3);
				DMUXNastav(PORT2_0, PORT3_0, PORT3_0, PORT3_0, PORT4_0, PORT7_0, PORT3_0, PORT8_3);
				MNastav(MERVST.U, 0);
				wait.ms(1000);

				CekejNaInterval(PARAMETR, out value1, 2, 100, 20000, 100);
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);

				PARAMETR = "U_CAP_MAX";
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);

				PARAMETR = "I_NAPRAZDNO_MIN";
				// The current reading keeps the routing of the U_CAP block; only the meter mode
				// changes.
				MNastav(MERVST.I, 0);
				wait.ms(100);
				CekejNaInterval(PARAMETR, out value1, 1, 100, 20000, 1000);

				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);

				PARAMETR = "I_NAPRAZDNO_MAX";
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);


				OdpojSignal();
			}
			/// <summary>
			/// After the same charging setup as B_03U_U_SUP_VYB_MIN, takes two test-point voltages.
			/// The second uses the same routing as the first reading.
			/// </summary>
			static private void U_SUP_VYB_MIN()
			{
				string PARAMETR = "U_SUP_VYB_MIN";

				// To se zapne! Uinicialni napeti pro nabijeni kondenzatoru
				MUXNastav(MUX0.M7, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M7, MUX5.M7, MUX6.M2, MUX7.M3);  // KAPAC ZACINA NABIJET!!!
				DMUXNastav(PORT2_0, PORT3_0, PORT3_0, PORT3_0, PORT4_0, PORT7_0, PORT3_0, PORT8_3);
				BINNastav(BINPIN.PX_1024, true);
				BINNastav(BINPIN.PX_8, true);
				MNastav(MERVST.U, 0);
				wait.ms(500);
				CekejNaInterval(PARAMETR, out double value1, 2, 100, 30000, 1000);
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);
				frm.Uloz_do_table("U_SUP_VYB_MAX", value1.ToString(), 2);

				PARAMETR = "U_TP5_MINUS_MIN";
				MUXNastav(MUX0.M7, MUX1.M7, MUX2.M7, MUX3.M3, MUX4.M7, MUX5.M7, MUX6.M2, MUX7.M7);
				DMUXNastav(PORT2_0, PORT3_0, PORT3_0, PORT4_3_3V3, PORT5_DEF, PORT7_DEF, PORT9_0, PORT10_0);
				// The supply values are swapped here to (0, value), unlike the (value, 0) used
				// elsewhere.
				ZNastav(0, Face.NAP_3_6V);
                BINNastav(BINPIN.PX_512, true);
				MNastav(MERVST.U, 0);
				wait.ms(100);
				MCti(out value1);
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);

				PARAMETR = "U_TP5_MINUS_MAX";
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);

				PARAMETR = "U_TP4_MINUS_MIN";
				MUXNastav(MUX0.M7, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M7, MUX5.M7, MUX6.M2, MUX7.M3);
				DMUXNastav(PORT2_0, PORT3_0, PORT3_0, PORT3_0, PORT4_0, PORT7_0, PORT3_0, PORT8_3);
				MNastav(MERVST.U, 0);
				wait.ms(100);
				MCti(out value1);
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);

				PARAMETR = "U_TP4_MINUS_MAX";
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);

				OdpojSignal();
			}

			/// <summary>
			/// Same pattern as I_ZAT_SUP_MIN with a 10 s wait: the current is kept in value2 and
			/// the next voltage reading is divided by it, then two diode voltages are read.
			/// </summary>
			static private void I_2_ZAT_SUP_MIN()
			{

				string PARAMETR = "I_2_ZAT_SUP_MIN";
				double value1 = 0;
				double value2 = 0;

				ZNastav(Face.NAP_3_6V, 0);
				BINNastav(BINPIN.PX_1, true);
				BINNastav(BINPIN.PX_1024, true);
				BINNastav(BINPIN.PX_32, true);  // KAPAC ZACINA NABIJET!!! A TO JE RELE PR4
				MNastav(MERVST.I, 0);
                wait.ms(10000); 
				CekejNaInterval(PARAMETR, out value1, 1, 100, 5000); 
				value2 = value1;
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);
				frm.Uloz_do_table("I_2_ZAT_SUP_MAX", value1.ToString(), 2);

				PARAMETR = "R_R41_R42_MIN";
				MUXNastav(MUX0.M7, MUX1.M7, MUX2.M3, MUX3.M2, MUX4.M7, MUX5.M7, MUX6.M7, MUX7.M7);
				DMUXNastav(PORT2_0, PORT3_0, PORT3_1, PORT4_2_3V, PORT5_DEF, PORT7_DEF, PORT9_DEF, PORT10_DEF);
				MNastav(MERVST.U, 0);
				wait.ms(100);
				MCti(out value1);
				// Ratio of the voltage reading to the current from the first block; a current of 0
				// gives Infinity or NaN.
				value1 = value1 / value2;
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);

				PARAMETR = "R_R41_R42_MAX";
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);

				PARAMETR = "U_D2_MIN";
				MUXNastav(MUX0.M7, MUX1.M3, MUX2.M2, MUX3.M7, MUX4.M7, MUX5.M7, MUX6.M7, MUX7.M7);
				DMUXNastav(PORT2_0, PORT3_1, PORT3_1, PORT4_DEF, PORT5_DEF, PORT7_DEF, PORT9_DEF, PORT10_DEF);
				MNastav(MERVST.U, 0);
				wait.ms(500);
				MCti(out value1);
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);

				PARAMETR = "U_D2_MAX";
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);

				PARAMETR = "U_D3_MIN";
				MUXNastav(MUX0.M7, MUX1.M7, MUX2.M2, MUX3.M7, MUX4.M3, MUX5.M7, MUX6.M7, MUX7.M7);
				DMUXNastav(PORT2_0, PORT3_DEF, PORT3_1, PORT4_DEF, PORT5_2, PORT7_DEF, PORT9_DEF, PORT10_DEF);
                // PX_32 is switched off and PX_2048 on, so U_D3 is read with a different BIN state
                // than U_D2.
                BINNastav(BINPIN.PX_32, false);
				BINNastav(BINPIN.PX_2048, true);
				MNastav(MERVST.U, 0);
				wait.ms(500);
				MCti(out value1);
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);

				PARAMETR = "U_D3_MAX";
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);


				OdpojSignal();
			}

			/// <summary>
			/// Same setup and single reading as B_03U_U_SUP_VYB_MIN, stored under the _2 names.
			/// </summary>
			static private void B_03U_U_SUP_VYB_2_MIN()
			{
				string PARAMETR = "B_03U_U_SUP_VYB_2_MIN";

				MUXNastav(MUX0.M7, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M7, MUX5.M7, MUX6.M2, MUX7.M3);
				DMUXNastav(PORT2_0, PORT3_0, PORT3_0, PORT3_0, PORT4_0, PORT7_0, PORT3_0, PORT8_3);
                BINNastav(BINPIN.PX_1024, true);
                BINNastav(BINPIN.PX_8, true);
                MNastav(MERVST.U, 0);
				wait.ms(500);
				CekejNaInterval(PARAMETR, out double value1, 2, 100, 30000, 1000);
				frm.Uloz_do_table(PARAMETR, value1.ToString(), 2);
				frm.Uloz_do_table("B_03U_U_SUP_VYB_2_MAX", value1.ToString(), 2);


				OdpojSignal();
			}
		}

		static public partial class elcor3_d_baterie_modemu_HB_03U_19Ah
		{
			/// <summary>
			/// Runs the selected grid rows for this module type. Each row's name picks one step,
			/// and a step may fill several rows at once.
			/// </summary>
			public static void Parametry()
			{
				DataTable dt = (DataTable)frm.grid.DataSource;

				try
				{
					// When the TESTUJ column is visible only rows with TESTUJ = 1 are taken;
					// otherwise the filter string is empty and DataTable.Select returns every row.
					DataRow[] result = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");

					// Returning here still runs the finally block, so Tester_Close is called even
					// though nothing was opened.
					if (result == null || result.Length.Equals(0))
						return;

					Tester_Open("PPZ306", 10);
					usbC0.Open_Desc("PPZ148C0", 9600);
					usbC1.Open_Desc("PPZ148C1", 9600);

					foreach (DataRow row in result)
					{
						string PARAMETR = row["PARAMETR"].ToString();						

						// Rows with an empty name, or for which Namereno returns text, are
						// skipped. Since one step stores several rows, later rows of the same case
						// group are skipped once the first has filled them.
						if (string.IsNullOrEmpty(PARAMETR) || !string.IsNullOrEmpty(Namereno(PARAMETR)))
							continue;

						frm.Blikej_gridem(PARAMETR);

						// Several case labels lead to the same step, because that step stores all
						// of those rows. Names not listed here match no case and are passed over.
						switch (PARAMETR)
						{
							case "POLE":
							case "POLE_D_VYR_C":
							case "TESTER_VYR_C":
								Tester_identif();
								break;

							case "KONT_VYR_CISLA":
								KONT_VYR_CISLA();
								break;

							case "VER_DPS":
								VER_DPS();
								break;

							case "EEPROM_RD_HB_03_19Ah":
								EEPROM_RD_HB_03_19Ah();
								break;

							case "EEPROM_WR_HB_03_19Ah":
								EEPROM_WR_HB_03_19Ah();
								break;

							case "BAT_EEPROM_WR_HB_03_19Ah":
								BAT_EEPROM_WR_HB_03_19Ah();
								break;

							case "BAT_EEPROM_RD_HB_03_19Ah":
								BAT_EEPROM_RD_HB_03_19Ah();
								break;

							case "I_VYST_360_MIN":
							case "I_VYST_360_MAX":
							case "R3_MIN":
							case "R3_MAX":
							case "F1_MIN":
							case "F1_MAX":
							case "Q1_MIN":
							case "Q1_MAX":
							case "Q3_MIN":
							case "Q3_MAX":
								I_VYST_360_MIN();
								break;

							case "I_ZKRAT_3V6_MIN":
							case "I_ZKRAT_3V6_MAX":
								I_ZKRAT_3V6_MIN();
								break;

							case "IKL_3V6_MIN":
							case "IKL_3V6_MAX":
								IKL_3V6_MIN();
								break;

							case "KALIBZ0P_3V":
							case "VBAT_3V6_MIN":
							case "VBAT_3V6_MAX":
							case "UBAT_3V6_MIN":
							case "UBAT_3V6_MAX":
							case "EEPROM_U_MIN":
							case "EEPROM_U_MAX":
								KALIBZ0P_3V();
								break;

							case "R14_10K_MIN":
							case "R14_10K_MAX":
								R14_10K_MIN();
								break;

							case "U_COMP_OFF_MIN":
							case "U_COMP_OFF_MAX":
							case "U_COMP_ON_MIN":
							case "U_COMP_ON_MAX":
							case "U_COMP_OFF2_MIN":
							case "U_COMP_OFF2_MAX":
								U_COMP_OFF_MIN();
								break;

							case "U_D1_R_MIN":
							case "U_D1_R_MAX":
								U_D1_R_MIN();
								break;

							case "BAT_VBAT_MIN":
							case "BAT_VBAT_MAX":
							case "BAT_UBAT_MIN":
							case "BAT_UBAT_MAX":
							case "BAT_UZAT_MIN":
							case "BAT_UZAT_MAX":
							case "BAT_U_D1_R_MIN":
							case "BAT_U_D1_R_MAX":
								BAT_VBAT_MIN();
								break;
						}
					}
				}
				finally
				{
					// Runs on every exit, including exceptions thrown by a step such as
					// KONT_VYR_CISLA.
					Tester_Close();
				}


			}
		}
	}
}
