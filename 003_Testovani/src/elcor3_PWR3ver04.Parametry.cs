/*
 * Measures the parameters listed in the form's grid for this board. Parametry opens the tester and
 * the usbC1 device, walks the selected rows, skips rows with an empty name or a non-empty Namereno
 * result, and dispatches each name to a routine. Each routine sets the mux, demux, source Z,
 * binary outputs and multimeter, measures, writes results through frm.Uloz_do_table and ends with
 * OdpojSignal, so the next routine starts from the same neutral setup. The group routines shown
 * here fill every name of their case group in one pass, storing one reading under both its MIN and
 * MAX names.
 */
using System;
using System.Linq;
using System.Data;
using Ciselniky;
using GenDB;
using Tester;
using Telves.Comms.Core.Enums;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class elcor3_PWR3ver04
        {
            /// <summary>
            /// Entry point for the parameter run. Any exception thrown by a test routine ends the
            /// loop, leaving later rows unmeasured, and propagates to the caller after Tester_Close
            /// has run.
            /// </summary>
            public static void Parametry()
            {
                // Taken before the try, so a grid whose DataSource is not a DataTable fails with
                // an InvalidCastException before any device is opened.
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // With the TESTUJ column visible, only rows whose TESTUJ equals 1 are taken; a
                    // hidden column gives an empty filter, which DataTable.Select treats as all
                    // rows.
                    var rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Returning here still passes through the finally block, so Tester_Close runs
                    // on this path too.
                    if (rows == null || rows.Length.Equals(0)) return;

                    // The tester identifier depends on the operation: OPERACE_PO_LAKU picks one
                    // and every other operation picks the other; the second argument is 10 in both
                    // cases.
                    if (frm.id_operace_input == OPERACE_PO_LAKU)
                        Testy.Tester_Open("PPZ346", 10);
                    else
                        Testy.Tester_Open("PPZ387", 10);
                    
                    // Opened once, before the loop and after the tester, so every routine
                    // dispatched below runs with it open.
                    usbC1.Open_Desc("PPZ148C1", (uint)115200);
                    foreach (DataRow row in rows)
                    {
	                    // A DBNull cell converts to an empty string and is skipped by the next
	                    // check.
	                    String param = row["PARAMETR"].ToString();
	
	                    // A row is skipped when its name is empty or Namereno already returns a
	                    // value for it, so what runs depends on what Namereno reports at this
	                    // moment and not only on the selection.
	                    if(String.IsNullOrEmpty(param) || !String.IsNullOrEmpty(Namereno(param)))
	                    {
		                    continue;
	                    }
                        // Called for every row that will be dispatched, just before its routine
                        // runs.
                        frm.Blikej_gridem(param);
                   
	
	                    // Names matched by no case leave the switch with no action and no stored
	                    // result, since there is no default branch.
	                    switch(param)
	                    {
		                    #region Identifikacni

		                    // All three identification names run the same Tester_identif call.
		                    case "POLE":	
		                    case "POLE_D_VYR_C":		
		                    case "TESTER_VYR_C":
			                    Tester_identif();
			                    break;
		
		                    case "VER_DPS":
			                    VER_DPS();
			                    break;

		                    // EEPROM_PWR3_Z_RD compares the stored block with the expected one and
		                    // EEPROM_PWR3_Z_WR writes it; each runs only when its own row is due.
		                    case "EEPROM_PWR3_Z_RD":
			                    EEPROM_PWR3_Z_RD();
			                    break;

		                    case "EEPROM_PWR3_Z_WR":
			                    EEPROM_PWR3_Z_WR();
			                    break;

		                    #endregion

                            #region Testy parametru
		                    // One call to I_VSTUP_MIN measures all six names of this group.
		                    case "I_VSTUP_MIN":
		                    case "I_VSTUP_MAX":
		                    case "R_F1_MIN":
		                    case "R_F1_MAX":
		                    case "R_R1_MIN":
		                    case "R_R1_MAX":
				                    I_VSTUP_MIN();
				                    break;

		                    // KALIBZ0P_5V0 throws when its Iklid or U_TP12 rows fail Stav, which
		                    // stops all remaining rows.
		                    case "KALIBZ0P_5V0":
		                    case "Iklid_MIN":
		                    case "Iklid_MAX":
		                    case "U_TP12_MIN":
		                    case "U_TP12_MAX":
				                    KALIBZ0P_5V0();
				                    break;

		                    // Seventeen names, all filled by one pass of KALIBZ0P_5V0_II.
		                    case "KALIBZ0P_5V0_II":
		                    case "U_TP9_MIN":
		                    case "U_TP9_MAX":
		                    case "U_TP11_MIN":
		                    case "U_TP11_MAX":
		                    case "U_TP13_MIN":
		                    case "U_TP13_MAX":
		                    case "U_TP12_ZATEZ_MIN":
		                    case "U_TP12_ZATEZ_MAX":
		                    case "I_ZATEZ_MIN":
		                    case "I_ZATEZ_MAX":
		                    case "R4_R5_MIN":
		                    case "R4_R5_MAX":
		                    case "U_Q2_MIN":
		                    case "U_Q2_MAX":
		                    case "I_ZKRAT_MIN":
		                    case "I_ZKRAT_MAX":
				                    KALIBZ0P_5V0_II();
				                    break;

		                    // Nine names, all filled by one pass of KALIBZ0P_5V0_III.
		                    case "KALIBZ0P_5V0_III":
		                    case "U_TP6_MIN":
		                    case "U_TP6_MAX":
		                    case "U_TP6_ZAT_MIN":
		                    case "U_TP6_ZAT_MAX":
		                    case "I_MOD_ZATEZ_MIN":
		                    case "I_MOD_ZATEZ_MAX":
		                    case "U_D3_MIN":
		                    case "U_D3_MAX":
				                    KALIBZ0P_5V0_III();
				                    break;

		                    case "R21_MIN":
		                    case "R21_MAX":
				                    R21_MIN();
				                    break;

		                    case "U_BAT_TP6_MIN":
		                    case "U_BAT_TP6_MAX":
		                    case "U_BAT_TP6_ZAT_MIN":
		                    case "U_BAT_TP6_ZAT_MAX":
		                    case "I_BAT_MOD_ZATEZ_MIN":
		                    case "I_BAT_MOD_ZATEZ_MAX":		
		                    case "U_D4_MIN":
		                    case "U_D4_MAX":		
		                    case "U_PREPNUTI_TP6_MIN":
		                    case "U_PREPNUTI_TP6_MAX":
		                    case "I_BAT_SWITCH_MOD_ZATEZ_MIN":
		                    case "I_BAT_SWITCH_MOD_ZATEZ_MAX":
				                    U_BAT_TP6_MIN();
				                    break;
		                    #endregion
	                    }
                    }
	            }
                finally
                {
                    // Runs on normal completion, on the early return and when a routine throws,
                    // for example on the abort in KALIBZ0P_5V0.
                    Testy.Tester_Close();
                }
            }
            
            
            /// <summary>
            /// Returns the fixture to the neutral setup that every routine ends with: binary
            /// outputs via BINNastav(0), all eight mux channels on AGND, all demux channels 0,
            /// multimeter range V00_2 and source Z set to 0, 0. KALIBZ0P_5V0 also calls it just
            /// before throwing, so the abort path leaves the same setup.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0);
                MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.AGND, MUX3.AGND, MUX4.AGND, MUX5.AGND, MUX6.AGND, MUX7.AGND);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.V00_2, 0);
                ZNastav(0, 0);
            }



            #region EEPROM
    

            /// <summary>
            /// Checks the module-info block in the EEPROM. It builds the expected block from the
            /// serial number typed in txtVyrC and the PCB version from HeliosVER_DPS, reads the
            /// stored block over I2C and deserializes it into a second instance of the same module
            /// type. It stores OK when IsEqual reports a match, otherwise ERR.
            /// </summary>
            private static void EEPROM_PWR3_Z_RD()
            {
                string param = "EEPROM_PWR3_Z_RD";
                EEPROM.WRITE_M24C01 WR_EEPROM_wr = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.PWR_3_v1v4_G4);
                EEPROM.WRITE_M24C01 WR_EEPROM_rd = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.PWR_3_v1v4_G4);
                // Fixed 128-byte buffer, passed by ref to CteniI2C, which is asked for
                // GetStructSize bytes.
                byte[] data = new byte[128];

                // Same routing, ZNastav values and BIN9/BIN10 setup as the write routine, followed
                // by a 1000 ms wait before the bus is accessed.
                MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.IN0_IN1, MUX3.IN0_IN1, MUX4.AGND, MUX5.AGND, MUX6.IN0_IN1, MUX7.AGND);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(5, 3.30);
                BINNastav(BINPIN.BIN10, true);
                BINNastav(BINPIN.BIN9, true);
                wait.ms(1000);

                // Convert.ToUInt32 throws on empty or non-numeric text or on a value above
                // 4294967295; the exception leaves before OdpojSignal and stops the whole run.
                WR_EEPROM_wr.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                WR_EEPROM_wr.moduleInfo.PCBver = HeliosVER_DPS();
                
                // Reads from EEPROM_I2C_address starting at EEPROM_ADDR_T_MODULE_INFO, the same
                // address the write routine uses.
                CteniI2C(EEPROM_I2C_address,EEPROM_ADDR_T_MODULE_INFO, ref data, WR_EEPROM_rd.moduleInfo.GetStructSize(), 4);
                WR_EEPROM_rd.moduleInfo.Deserialize(data);

                // Only serialNo and PCBver are set on the expected object; its other fields are
                // whatever the constructor gives for PWR_3_v1v4_G4.
                frm.Uloz_do_table(param, WR_EEPROM_wr.IsEqual(WR_EEPROM_rd) ? "OK" : "ERR");
                OdpojSignal();
            }



            /// <summary>
            /// Writes the module-info block. It fills the serial number and PCB version exactly as
            /// the read check builds its expected block, serializes the block and writes it to the
            /// same EEPROM address. The result is stored as OK whenever ZapisI2C returns without
            /// throwing; no read-back happens here.
            /// </summary>
            private static void EEPROM_PWR3_Z_WR()
            {
                string param = "EEPROM_PWR3_Z_WR";
                EEPROM.WRITE_M24C01 WR_EEPROM = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.PWR_3_v1v4_G4);
                byte[] data = new byte[WR_EEPROM.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.IN0_IN1, MUX3.IN0_IN1, MUX4.AGND, MUX5.AGND, MUX6.IN0_IN1, MUX7.AGND);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(5, 3.30);
                BINNastav(BINPIN.BIN10, true);
                BINNastav(BINPIN.BIN9, true);
                wait.ms(1000);

                // Same sources as in EEPROM_PWR3_Z_RD, so a later RD check builds an identical
                // expected block.
                WR_EEPROM.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                WR_EEPROM.moduleInfo.PCBver = HeliosVER_DPS();

                data = WR_EEPROM.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, data, 4);

                frm.Uloz_do_table(param, "OK");
                OdpojSignal();
            }

            #endregion

            #region Testy

            #region Testy parametru

            //==================== nová funkce testu parametrů napájení ==============================//
            //================================= Testy parametrů ======================================//

            #region TESTY I_VSTUP_MIN , R_F1 , R_R1		
            private static void I_VSTUP_MIN()
            {
                // Measures the input current first, then the voltage drops across R_F1 and R_R1,
                // and turns each drop into a resistance by dividing it by that current; all six
                // grid rows are written in this one pass.
                string param = "I_VSTUP_MIN";

                Testy.MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.AGND, MUX3.AGND, MUX4.AGND, MUX5.AGND, MUX6.AGND, MUX7.AGND);   	// nastavení muxu
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);            // nastavení demuxu		
                Testy.ZNastav(3.0, 0);                                                                               // nastavení zdroje Z	
                wait.ms(100);
                // BIN6 and BIN5 are switched on in this order with 10 ms between them, and the
                // 1000 ms wait comes before the first reading.
                BINNastav(BINPIN.BIN6, true);   // Uakt trima 		
                wait.ms(10);
                BINNastav(BINPIN.BIN5, true);   // R_R1 		
                wait.ms(1000);

                Testy.MNastav(MERVST.V5A,0);       		            //nastavení multimetru min 1A povinně P05
                wait.ms(100);
                double dPom;
                Testy.MCti(out dPom);                               // Naměření I_VSTUP
                // Kept for the two divisions below; the multimeter moves to voltage ranges after
                // this, so the current is not read again.
                double i_vstup = dPom;
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 2);
                Testy.frm.Uloz_do_table("I_VSTUP_MAX", dPom.ToString(), 2);

                param = "R_F1_MIN";
                // Uakt trima + FVN na Z
                MUXNastav(MUX0.INP2, MUX1.AGND, MUX2.INP0_IN1, MUX3.AGND, MUX4.AGND, MUX5.AGND, MUX6.AGND, MUX7.AGND);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.V00_02,0);        	            //nastavení multimetru 
                wait.ms(100);
                Testy.MCti(out dPom);                               // Naměření napětí R_F1
                // Ohm's law: for example, a reading of 0.012 with i_vstup 0.4 gives 0.03. A zero
                // current gives infinity or NaN rather than an exception, because the division is
                // done on doubles.
                dPom = dPom / i_vstup;                              // přepočet hodnoty  
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 2);
                Testy.frm.Uloz_do_table("R_F1_MAX", dPom.ToString(), 2);


                param = "R_R1_MIN";
                // Uakt trima na Z 
                MUXNastav(MUX0.INP3, MUX1.AGND, MUX2.INP2, MUX3.AGND, MUX4.AGND, MUX5.AGND, MUX6.AGND, MUX7.AGND);
                DMUXNastav(7, 0, 7, 0, 0, 0, 0, 0);
                // R_R1 is read on the V00_2 range, whereas R_F1 used V00_02.
                Testy.MNastav(MERVST.V00_2,0);        	            //nastavení multimetru
                wait.ms(100);
                Testy.MCti(out dPom);                               // Naměření napětí R_R1
                dPom = dPom / i_vstup;                              // přepočet hodnoty  
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 2);
                Testy.frm.Uloz_do_table("R_R1_MAX", dPom.ToString(), 2);

                OdpojSignal();
            }
            #endregion

            #region TESTY KALIBZ0P_5V0, PR91, PR81	
            /// <summary>
            /// Calibrates source Z with KalibZ0q(5.00, 0.2) and stores its result, then measures
            /// the Iklid current and U_TP12. Unlike the other group routines, it checks its results
            /// with Stav and throws when a MIN or MAX row fails, which aborts the whole Parametry
            /// loop.
            /// </summary>
            private static void KALIBZ0P_5V0()
            {
                string param = "KALIBZ0P_5V0";

                Testy.MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.AGND, MUX3.AGND, MUX4.AGND, MUX5.AGND, MUX6.INP2, MUX7.INP3);    // nastavení muxu
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);          // nastavení demuxu
                Testy.ZNastav(5, 0);

                wait.ms(100);
                Testy.BINNastav(BINPIN.BIN10, true); // zapnu DPP napajeni pro zkr. 
                Testy.MNastav(MERVST.V00_2,0);

                wait.ms(1000);

                double dPom = KalibZ0q(5.00, 0.2);
                // Z is set to 5.00 again after calibration, before any measurement; the same pair
                // of calls opens the other two KALIBZ0P routines.
                Testy.ZNastav(5.00, 0);
                // Stored with 3 as the last argument, while the later values in this file use 2.
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 3);

                // IKLID
                param = "Iklid_MIN";
                // The multimeter switches to the V5A range with the routing unchanged and is read
                // after 1000 ms.
                Testy.MNastav(MERVST.V5A,0);     // ML nastavím proudovku
                Testy.wait.ms(1000);
                Testy.MCti(out dPom);
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 2);
                Testy.frm.Uloz_do_table("Iklid_MAX", dPom.ToString(), 2);

                // Stav is queried for both rows right after they are stored; a false for either
                // disconnects and throws, so U_TP12 is never measured after a failed Iklid.
                if (!Stav(param) || !Stav("Iklid_MAX"))
                {
                    OdpojSignal();
                    throw new Exception("Nelze pokračovat v měření");
                }
                // U_TP12 test
                param = "U_TP12_MIN";
                Testy.MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.AGND, MUX3.AGND, MUX4.AGND, MUX5.AGND, MUX6.INP2, MUX7.INP3); 	// nastavení muxu
                // Same mux routing as during calibration; only the last demux channel changes from
                // 2 to 4.
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);	        // nastavení demuxu
                Testy.MNastav(MERVST.V00_2,0);
                wait.ms(100);
                Testy.MCti(out dPom);					                                                       // Naměření U_TP12
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP12_MAX", dPom.ToString(), 2);

                // Same abort rule for U_TP12: the exception propagates through Parametry, whose
                // finally closes the tester.
                if (!Stav(param) || !Stav("U_TP12_MAX"))
                {
                    OdpojSignal();
                    throw new Exception("Nelze pokračovat v měření");
                }
                OdpojSignal();
                return;
            }
            #endregion

            #region TEST_KALIBZ0P_5V0_II
            /// <summary>
            /// Repeats the Z calibration, then measures U_TP9, U_TP11 and U_TP13, the U_TP12
            /// voltage and current with BIN8 on, R4_R5 as a voltage divided by that current, U_Q2,
            /// and finally the current with BIN4 on. There are no Stav checks here, so every
            /// reading is stored whatever its value.
            /// </summary>
            private static void KALIBZ0P_5V0_II()
            {
                string param = "KALIBZ0P_5V0_II";
                Testy.MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.AGND, MUX3.AGND, MUX4.AGND, MUX5.AGND, MUX6.INP2, MUX7.INP3); 	// nastavení muxu
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);	        // nastavení demuxu
                Testy.ZNastav(5, 0);

                wait.ms(100);
                Testy.BINNastav(BINPIN.BIN10,true); // zapnu DPP napajeni pro zkr. 
                Testy.MNastav(MERVST.V00_2,0);   

                wait.ms(1000);

                double dPom = KalibZ0q(5.0, 0.2);
                Testy.ZNastav(5.0, 0);
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 2);

                param = "U_TP9_MIN";
                Testy.MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.INP3, MUX3.AGND, MUX4.AGND, MUX5.AGND, MUX6.INP2, MUX7.AGND);	// nastavení muxu 
                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);	                // nastavení demuxu
                Testy.MNastav(MERVST.V00_2,0);
                wait.ms(100);
                Testy.MCti(out dPom);							            // Naměření U_TP9
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP9_MAX", dPom.ToString(), 2);	

                // TP11
                param = "U_TP11_MIN";
                Testy.MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.AGND, MUX3.AGND, MUX4.AGND, MUX5.INP3, MUX6.INP2, MUX7.AGND); 	        // nastavení muxu
                Testy.DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);	            // nastavení demuxu
                Testy.MNastav(MERVST.V00_2,0);
                wait.ms(100);
                Testy.MCti(out dPom);						                // Naměření U_TP11
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP11_MAX", dPom.ToString(), 2);

                // U_TP13 test
                param = "U_TP13_MIN";
                Testy.MUXNastav(MUX0.AGND, MUX1.INP3, MUX2.AGND, MUX3.AGND, MUX4.AGND, MUX5.AGND, MUX6.INP2, MUX7.AGND); 	        	// nastavení muxu
                Testy.DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);	            // nastavení demuxu
                Testy.MNastav(MERVST.V00_2,0);
                wait.ms(100);
                Testy.MCti(out dPom);			                            // Naměření U_TP13
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP13_MAX", dPom.ToString(), 2);

                // U_TP12ZatezTest
                param = "U_TP12_ZATEZ_MIN";
                MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.AGND, MUX3.AGND, MUX4.AGND, MUX5.AGND, MUX6.INP2, MUX7.INP3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
                // BIN8 stays on through U_TP12_ZATEZ, I_ZATEZ, R4_R5 and U_Q2 and is switched off
                // only after U_Q2, so all four readings are taken under the same condition.
                Testy.BINNastav(BINPIN.BIN8,true);  // zapnu zatez BIN8
                Testy.MNastav(MERVST.V00_2,0);

                wait.ms(100);
                Testy.MCti(out dPom);         // Naměření U_TP12_zatez
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP12_ZATEZ_MAX", dPom.ToString(), 2);

                // IzatezTest
                param = "I_ZATEZ_MIN";
                Testy.MNastav(MERVST.V5A,0); 		            //nastavení multimetru
                wait.ms(100);
                Testy.MCti(out dPom);                   // Naměření napětí
                // Named like the input current in I_VSTUP_MIN, but here it holds the I_ZATEZ
                // reading taken with BIN8 on; R4_R5 depends on it.
                double i_vstup = dPom;
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 2);
                Testy.frm.Uloz_do_table("I_ZATEZ_MAX", dPom.ToString(), 2);

                //R4R5Test  , prepocet na komp. od IVstup
                param = "R4_R5_MIN";
                Testy.MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.INP0_IN1, MUX3.AGND, MUX4.AGND, MUX5.AGND, MUX6.AGND, MUX7.INP2); 	// nastavení muxu 2 "nastavení I na 150mA
                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 0, 3);	        // nastavení demuxu	
                Testy.MNastav(MERVST.V00_02,0);        	            //nastavení multimetru
                wait.ms(100);
                Testy.MCti(out dPom);                               // Naměření napětí R4_R5
                // Same conversion as for R_F1: for example, 0.03 divided by 0.15 gives 0.2; a zero
                // current gives infinity or NaN.
                dPom = dPom / i_vstup;                  // přepočet hodnoty  
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 2);
                Testy.frm.Uloz_do_table("R4_R5_MAX", dPom.ToString(), 2);

                //UQ2Test
                param = "U_Q2_MIN";
                Testy.MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.AGND, MUX3.AGND, MUX4.AGND, MUX5.INP2, MUX6.AGND, MUX7.INP0_IN1); // nastavení muxu	
                Testy.DMUXNastav(0, 0, 0, 0, 0, 3, 0, 3);	// nastavení demuxu 
                Testy.MNastav(MERVST.V00_02,0);
                wait.ms(100);
                Testy.MCti(out dPom);                               // Naměření napětí UQ2
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 2);
                Testy.frm.Uloz_do_table("U_Q2_MAX", dPom.ToString(), 2);
                //odpojit zatez 325
                Testy.BINNastav(BINPIN.BIN8,false);
                wait.ms(100);

                // BIN8 is already off, so this current is read with BIN4 switched on in its place.
                param = "I_ZKRAT_MIN";
                Testy.BINNastav(BINPIN.BIN4,true);  // zapnu zkrat. 
                Testy.MNastav(MERVST.V5A,0);		            //nastavení multimetru
                // Waits 1000 ms, longer than the 100 ms used for the other readings, before the
                // current is read.
                wait.ms(1000);
                Testy.MCti(out dPom);                   // Naměření napětí
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 2);
                Testy.frm.Uloz_do_table("I_ZKRAT_MAX", dPom.ToString(), 2);

                Testy.BINNastav(BINPIN.BIN4,false);  // vypnu zkrat. 
                wait.ms(100);

                OdpojSignal();
            }
            #endregion

            #region TEST_KALIBZ0P_5V0_III
            /// <summary>
            /// Repeats the Z calibration and reads U_TP6 on the same routing. Then, with BIN1 on,
            /// it reads U_TP6_ZAT and the current I_MOD_ZATEZ, and finally reads U_D3 on a
            /// different routing. BIN1 is not switched off separately; it stays on until
            /// BINNastav(0) near the end.
            /// </summary>
            private static void KALIBZ0P_5V0_III()
            {
                string param = "KALIBZ0P_5V0_III";
                Testy.MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.AGND, MUX3.AGND, MUX4.AGND, MUX5.AGND, MUX6.INP2, MUX7.INP3); 	// nastavení muxu
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);	        // nastavení demuxu
                Testy.ZNastav(5, 0);

                wait.ms(100);
                Testy.BINNastav(BINPIN.BIN10,true); // zapnu DPP napajeni pro zkr. 
                Testy.MNastav(MERVST.V00_2,0);   

                wait.ms(1000);

                double dPom = KalibZ0q(5.0, 0.2);
                Testy.ZNastav(5.0, 0);
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 2);

                // TP6
                param = "U_TP6_MIN";
                // U_TP6 is read with exactly the routing used during calibration.
                Testy.MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.AGND, MUX3.AGND, MUX4.AGND, MUX5.AGND, MUX6.INP2, MUX7.INP3); 	// nastavení muxu
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);	        // nastavení demuxu
                Testy.MNastav(MERVST.V00_2,0);
                wait.ms(100);
                Testy.MCti(out dPom);					                                                            // Naměření U_TP6
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP6_MAX", dPom.ToString(), 2);

                // TP6_Zat test
                param = "U_TP6_ZAT_MIN";
                Testy.BINNastav(BINPIN.BIN1, true); //TP6 zatez
                Testy.MNastav(MERVST.V00_2,0);        	            //nastavení multimetru
                wait.ms(100);
                Testy.MCti(out dPom);                               // Naměření napětí
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP6_ZAT_MAX", dPom.ToString(), 2);

                param = "I_MOD_ZATEZ_MIN";
                // Same routing with BIN1 still on; only the multimeter range changes to V5A.
                Testy.MNastav(MERVST.V5A,0);		            //nastavení multimetru
                wait.ms(100);
                Testy.MCti(out dPom);                               // Naměření napětí
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 2);
                Testy.frm.Uloz_do_table("I_MOD_ZATEZ_MAX", dPom.ToString(), 2);

                // UD3
                param = "U_D3_MIN";
                Testy.MUXNastav(MUX0.AGND, MUX1.AGND, MUX2.AGND, MUX3.AGND, MUX4.INP3, MUX5.AGND, MUX6.AGND, MUX7.INP2); 	        // nastavení muxu
                Testy.DMUXNastav(0, 0, 0, 0, 7, 0, 0, 2);	            // nastavení demuxu
                Testy.MNastav(MERVST.V00_2,0);
                wait.ms(100);
                Testy.MCti(out dPom);						                // Naměření U_D3
                Testy.frm.Uloz_do_table(param, dPom.ToString(), 2);
                Testy.frm.Uloz_do_table("U_D3_MAX", dPom.ToString(), 2);
                // After U_D3, Z is set to 0, 0, the binary outputs are reset with BINNastav(0),
                // and BIN7 and BIN4 are switched on for the 1000 ms wait; OdpojSignal then calls
                // BINNastav(0) again.
                Testy.ZNastav(0,0);
                Testy.BINNastav(0);
                Testy.BINNastav(BINPIN.BIN7, true);
                Testy.BINNastav(BINPIN.BIN4, true);

                wait.ms(1000);
                OdpojSignal();
                return;
            }
            #endregion

            #endregion

            #endregion
        }
    }
}
