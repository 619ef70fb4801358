/*
 * Runs the production test sequence for a board whose MSP430 module is reached over Modbus and
 * programmed through a USB flash programmer. Parametry picks rows from the grid's table, opens the
 * tester driver and two USB serial converters, and hands each parameter name to a handler. The
 * handlers set supply, multiplexer and meter routing on the tester, measure values or query the
 * module over usbC0 at slave address AdrModul, and store results with frm.Uloz_do_table. All
 * handlers share frm, tester, usbC0 and usbC1, and they rely on Parametry having opened both
 * converters at 38400 baud. Several handlers rewrite module registers, save them to EEPROM and
 * reset the module, waiting after each step.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Testovani;
using Tester;

using MODBUS;

namespace Testovani
{
    internal static partial class Testy { 

        public static partial class maxiElcor_d_rozsireni_1
        {
            private const int repeatCom = 5; //tolikrat se opakuje test komunikace s MSP
            /// <summary>
            /// Used as the Modbus slave address in every module read, write and coil call in this
            /// class.
            /// </summary>
            private const int AdrModul = 241; //adresa modulu MSP nastavena při výrobě (povolené adresy jsou 1 - 247)
            /// <summary>
            /// Passed as the fourth element of the argument array given to USBFlashPro430.Run in
            /// LOAD_MSP.
            /// </summary>
            private const int MspListIndex = 98; //Seznam pro MSP v Testr.cs


            /// <summary>
            /// Entry point: runs the handler for every selected parameter row that has a name and
            /// no stored result yet, in table order.
            /// </summary>
            public static void Parametry()
            {

                // The cast throws InvalidCastException if the grid is bound to anything other than
                // a DataTable.
                DataTable table = (DataTable)frm.grid.DataSource;

                try
                {

                    DataRow[] kontrolovaneRadky;

                    // A visible TESTUJ column limits the run to rows with TESTUJ = 1; otherwise
                    // every row of the table is taken.
                    if (frm.grid.Columns["TESTUJ"].Visible) kontrolovaneRadky = table.Select("TESTUJ = 1");
                    else kontrolovaneRadky = table.Select();

                    // This return is inside the try, so the finally block still calls
                    // Tester_Close.
                    if (kontrolovaneRadky == null || kontrolovaneRadky.Length.Equals(0)) return;
					
					// The tester must be open before any handler runs, because every handler
					// drives tester outputs or meters.
					Tester_Open("PPZ177", 10);//aktivace ovladače testeru
					
                    // Both converters start at 38400 baud; KOM485 switches them to 57600 and sets
                    // them back to 38400 so later handlers find this rate.
                    usbC0.Open_Desc("PPZ148C0", 38400);
                    usbC1.Open_Desc("PPZ148C1", 38400);

                    foreach(DataRow radek in kontrolovaneRadky){
						//načtení názvu testu z tabulky sloupec PARAMETR
                        string test = radek["PARAMETR"].ToString();
                        // A row is skipped when its name is empty or when Namereno returns a
                        // non-empty string for it.
                        if(string.IsNullOrEmpty(test) || !string.IsNullOrEmpty(Namereno(test))) continue;
                        frm.Blikej_gridem(test);//zmenní barvu na ORANŽOVOU ve sloupci PARAMERTR
                        // rozhodnutí podle toho, jaký budeme dělat na desce test
                        switch (test)
                        {
                            // Several names map to one handler. For the handlers shown here, the
                            // handler stores a result under every name in its group; IKL, for
                            // example, writes both IKL_VZAL and IKL_VCC. Names not listed in the
                            // switch do nothing.
                            case "POLE":case "POLE_D_VYR_C":case "TESTER_VYR_C":
                                Tester_identif();//10000 - PARAMETR POLE
                                break;

                            case "VER_DPS":
                                VER_DPS();//0,1 - změna slova LC na DCO a zpět
                                break;

                            case "LOAD_MSP":
                                LOAD_MSP();//! 20 - vypálí do MSP FW
                                break;

                            case "BlowFuse":
                                BlowFuse();// 21 - přpálí pojistu na MSP430
                                break;
							
							case "INIC_MSP":
                                INIC_MSP();//60 - inicializace Helios (informace v nastavovacích registrech)
                                break;

                            case "VER_SW_MSP":
                                VER_SW_MSP();//70 - zjistí verzi fw
                                break;

                            case "IKL_VZAL":
                            case "IKL_VCC":
                                IKL();
                                break;

                            // U_plus always measures U+0, U+3 and U+3Z in that order, whichever of
                            // the three names triggered it.
                            case "U+0":
                            case "U+3":
							case "U+3Z":
                                U_plus();
                                break;

                            case "DI10_11_1":
                            case "DI10_11_0":
                                DI10_11();
                                break;

                            case "AI12_1_ETAL":
                            case "AI12_1":
                            case "AI12_12_ETAL":
                            case "AI12_12":
                            case "AI12_24_ETAL":
                            case "AI12_24":

                            case "AI13_1_ETAL":
                            case "AI13_1":
                            case "AI13_12_ETAL":
                            case "AI13_12":
                            case "AI13_24_ETAL":
                            case "AI13_24":
                                AI();
                                break;

                            case "AVCC_MIN":
                            case "AVCC_MAX":
                            case "1W_DATA2":
                                AVCC_1W_DATA2();
                                break;

                            case "1W_DATA0":
                                _1W_DATA0();
                                break;

                            case "KOM_485_TXD_EXT2":
                            case "KOM_TXD1_485":
                                KOM485();
                                break;

                            case "/INT_MSP2":
                                INT_MSP();
                                break;

                            case "PT1000_KOR":
                            case "PT1000_MIN":
                            case "PT1000_MAX":
                                KOR_PT1000();
                                break;

                            case "PTLAK_KOR_UP":
                            case "PTLAK_KOR_UT":
                            case "PTLAK_MIN":
                            case "PTLAK_MAX":
                            case "PTLAK_TEPL_MIN":
                            case "PTLAK_TEPL_MAX":
                                KOR_PTLAK();
                                break;

                        }//switch (test)

                    }

                }
                finally
                {
                     // Runs on every exit, including the early return and any exception from a
                     // handler. Such exceptions are not caught in this method and still leave it
                     // after the tester is closed.
                     Tester_Close();
                }


            }

            #region JUSTFORTEST

            /// <summary>
            /// Sets the 3.6 V supply and routes the RX/TX lines so usbC0 can reach the module.
            /// Handlers call it before Modbus traffic because other handlers leave the multiplexers
            /// in different states.
            /// </summary>
            private static void NastavKomunikaci()//pro PPZ177-03 s Helios rozšíření
            {
                ZNastav(3.6, 0.0);
                MUXNastav(MUX0.RX1, MUX1.TX1, MUX2.TX0, MUX3.RX0, MUX4.SOP8, MUX5.RX1, MUX6._2k5V, MUX7.OFF);
                DMUXNastav(0, 1, 1, 2, 0, 0, 0, 0);
            }

            #endregion

            #region 10
            /// <summary>
            ///Funkce vypálí do MSP FW vybrané jako parametr. 
            /// </summary>
            private static void LOAD_MSP()
            {
                const string Test = "LOAD_MSP";

				// Priprava cesty souboru podle volby FW gridu
                string pathFS = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                // Both paths are built by plain string concatenation, so the PATH cell of the row
                // at frm.idRowGrid must start with its own separator, as the password file name
                // does.
                string pathPS = Application.StartupPath + "\\BSLPassword.txt";
                bool ret = true;

                try
                {
                    // Routing has to be in place before the next call, which talks to the module
                    // over usbC0 to choose the firmware file.
                    NastavKomunikaci();//nastavení komunikace na Helios modulu

					//Úprava řetězce s názvem souboru s FW o Lc/DCO
                    pathFS = Sehraj_DCO_MSP_souborFW_GUI(usbC0, AdrModul, pathFS);

                    //Použití aplikace FlashPro430 pro vypálení MSP430 s nastavením pro L/DCO Helios modul
                    USBFLASHPRO430.USBFlashPro430.Run(new object[] { "ProgMSP", pathFS, pathPS, MspListIndex, true, false});

                }
                catch (Exception)
                {
                    // Any exception from routing, file selection or programming becomes ERR. The
                    // exception itself is discarded; the programmer report printed below is the
                    // only detail left.
                    ret = false;   
                }
				

                // The report is printed whether programming succeeded or failed.
                MonitorPrint(USBFLASHPRO430.USBFlashPro430.report);
                frm.Uloz_do_table(Test, ret ? "OK" : "ERR");   
            
            }
			/// <summary>
            /// Vypálení přepojistky, neobsahuje ještě kontrolu další komunikace
			/// Obsahuje i důležitá varování s proceduru před vypálením přepojistky
            /// </summary>
            private static void BlowFuse()
            {
                // When BlowFuseTest returns true, the burn step and both dialogs are skipped and
                // the result is still recorded as OK.
                string Test = "BlowFuse";   
                bool ret = true;
                
                //Zjištění stavu pojistky
                if (!USBFLASHPRO430.USBFlashPro430.BlowFuseTest())//je pojistka vypálena
                {
                    // Declining either dialog raises an exception that the catch below turns into
                    // ERR, so no fuse is burned.
                    try
                    {
                        //Upozornění při pálení pojistky 
                        if (frm.grid.Columns["TESTUJ"].Visible)//předpokládá se, že se to dělá v testovací části.
                        {
                            // The confirmation dialogs appear only when the TESTUJ column is
                            // visible; with it hidden, the fuse is burned without asking.
                            string message = "Je odstartována procedura 'Spálení ochranné pojistky' (pojistku již nelze obnovit)!!!\r\n";
                            message += "Po vypálení pojistky, nelze do mikroprocesoru rady MSP430\r\n";
                            message += "přistupovat přes rozhraní (JTAG).\r\n\r\n";
                            message += "Chcete opravdu pokračovat ?\r\n\r\n";
                            DialogResult msgdialogResult = MessageBox.Show(message, "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                            //Po spálení této pojistky v MSP se už nedá nic dělat....
                            if (msgdialogResult == DialogResult.Yes)
                                msgdialogResult = MessageBox.Show("Jste si opravdu jisti ? ", "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                            // The second dialog is shown only after Yes to the first. Its answer
                            // replaces the first one, so burning needs Yes twice.
                            if (msgdialogResult == DialogResult.No)
                                throw new Exception("fce USBFlashPro430.AutoProgMSP(Volba užívatele pojistku nepálit)");
                        }

                        //vypálení pojistky v MSP
                        USBFLASHPRO430.USBFlashPro430.Run("BlowFuse");
                    }
                    catch (Exception)
                    {
                        ret = false;
                    }
                }

                // The programmer report is printed even when the burn was skipped or refused.
                MonitorPrint(USBFLASHPRO430.USBFlashPro430.report);
            
                frm.Uloz_do_table(Test, ret ? "OK" : "ERR");
            
            }
			/// <summary>
			/// Inicializace nastavovacích registrů Heliosu a MSP430
			/// </summary>
			private static void INIC_MSP()
			{
                // Brings the module up, writes the factory-section registers, saves them to
                // EEPROM, resets the module and reads back the production number to check it.
                const string Test = "INIC_MSP";
					
				UInt16 ini = 0;
				long pom;
				string pom2 = string.Empty;

				// Up to five attempts are made to read register 6, with 300 ms between failures.
				// The fifth failure (i == 4) throws out of this method. A stop request breaks out
				// early, and the writes below are then attempted anyway.
				NastavKomunikaci();

				//pětkrát se vyvolá dotaz na slave
				//USB konvertor může ztratit komunikaci s MSP při přechodu z ValidateFirmware na erase (MSP sleep mode)
				for (byte i = 0; i < 5; i++)
				{			
                    if (frm.StopTest)
                    {
                        break;
                    }

					try
					{
						//pokud MSP neinicializovelo port 1
						Modbus.CtiRegModbus(usbC0, out pom, AdrModul, 6, 1, 1);
					}
					catch (Exception)
					{
						if (i == 4) throw new Exception("MSP na usbC0 nekomunikuje");
						wait.ms(300);
						continue;
					}

					// One successful read is enough, so the loop ends here.
					break;

				}

				// Password initialisation must run before the factory-section writes that follow.
				Modbus.InicHeselMsp(usbC0, 119, AdrModul, 2); //Dá se volat vícenásobně

                frm.DotazStopTest();
                Modbus.ZapisRegModbusAlronor(usbC0, ini, 119, AdrModul, 5, MODBUS.SECTION.Tovarni, 2);
                Modbus.ZapisRegModbusAlronor(usbC0, ini, 119, AdrModul, 6, MODBUS.SECTION.Tovarni, 2);
                Modbus.ZapisRegModbusAlronor(usbC0, 1, 119, AdrModul, 17, MODBUS.SECTION.Tovarni, 2);

				// Convert.ToInt64 throws FormatException if the text box does not hold a plain
				// integer. The value is written as two registers starting at register 2, which are
				// read back below.
				Modbus.ZapisRegModbus(usbC0, Convert.ToInt64(frm.txtVyrC.Text), 119, AdrModul, 2, 2, MODBUS.SECTION.Tovarni, 2);

                // The version register holds a fixed base plus the board version; for example,
                // HeliosVER_DPS returning 2 gives 0x3102.
                UInt16 VER_DPS = (UInt16)(0x3100 + HeliosVER_DPS());

				Modbus.ZapisRegModbus(usbC0, VER_DPS, 119, AdrModul, 0, 1, MODBUS.SECTION.Tovarni, 2);
                // Registers are saved to EEPROM before the reset below, so the reset reloads the
                // values just written instead of older ones. Each step is followed by a 300 ms
                // pause.
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true, 2);  //zapíše registry do EEPROM
                wait.ms(300);
				Modbus.FSCoilModbus(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true, 2); //nastaví registry z fw
                wait.ms(300);

                // The two registers read back from register 2 must equal the text box value, or
                // the method throws.
                Modbus.CtiRegModbus(usbC0, out pom, AdrModul, 2, 2, 2);
                UInt32 ver = Convert.ToUInt32(pom);

                // The exception text shows the value read, zero-padded to ten digits; for example,
                // 12345 becomes 0000012345.
                if (!ver.Equals(Convert.ToUInt32(frm.txtVyrC.Text)))
                    throw new Exception("VYR_C DPS(" + ver.ToString("0000000000")+")");


                frm.Uloz_do_table(Test, "OK");
			}
			/// <summary>
            /// Odečtení verze software DCO/LC na HELIOSu
            /// </summary>
			private static void VER_SW_MSP()
			{
                // Reads the firmware version as two bytes from register 1, using the same five-try
                // retry loop as INIC_MSP.
                const string Test = "VER_SW_MSP";
					
				// If a stop request ends the loop before any read, the array stays zero and 0.00
				// is stored.
				byte[] ver = new byte[2];

				NastavKomunikaci();

				//pětkrát se vyvolá dotaz na slave
				//USB konvertor může ztratit komunikaci s MSP při přechodu z ValidateFirmware na erase (MSP sleep mode)
				for (byte i = 0; i < 5; i++)
				{
                    if (frm.StopTest)
                    {
                        break;
                    }

					try
					{
						//pokud MSP neinicializovelo port 1
						Modbus.CtiRegModbus(usbC0, out ver, AdrModul, 1, 1, false, 1);
					}
					catch (Exception)
					{
						if (i == 4) throw new Exception("MSP na usbC0 nekomunikuje");
						wait.ms(300);
						continue;
					}

					break;

				}

                // Formats the first byte as the major number and the second byte as a two-digit
                // minor; for example, {3, 5} gives 3.05.
                frm.Uloz_do_table(Test, string.Format("{0}.{1:00}", ver[0], ver[1]));
			}
			/// <summary>
            /// Kontroluje průsak IKL na 3V3 a vstupu Vzal pomoci UCHOPENI B
            /// </summary>
            private static void IKL()
            {
                // Two leakage readings are taken. The first uses the supply split 0.0/3.6 with the
                // 50 kOhm range; the second uses 3.6/3.6, all multiplexers off and the 10 kOhm
                // range.
                string Test = "IKL_VZAL";

				NastavKomunikaci();
                KonfigAnalog(true); 
				//----------------------------------
				ZNastav(0.0, 3.6);
				MNastav(MERVST._50kOhm, 0);
				BINNastav(1); // 360 - NV_BinOUT1 = 1
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.TX0, MUX4.OSP2, MUX5.OFF, MUX6.OFF, MUX7.SOP9);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 2);

                wait.ms(1000);
                double iprumM;
                CtiMin(Test, out iprumM, 3, 120, 3000, 1000);
                frm.Uloz_do_table(Test, iprumM.ToString(), 3);

                // IKL_VCC keeps the BIN setting from the first step and changes only supply,
                // routing and range, then waits 300 ms before reading.
                Test = "IKL_VCC";
                frm.Blikej_gridem(Test);
                //-----------------------------------
                ZNastav(3.6, 3.6);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.OFF, MUX5.OFF, MUX6.OFF, MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST._10kOhm, 0);
                wait.ms(300);
                CtiMin(Test, out iprumM, 3, 120, 3000, 1000);
                frm.Uloz_do_table(Test, iprumM.ToString(), 3);
				

			}
			/// <summary>
			/// Testuje napetí na vstupu Heliosu
			/// </summary>
			private static void U_plus()
			{
				// Three averaged voltage readings are taken in sequence. U+3 and U+3Z keep the
				// supply, meter and DMUX settings made for U+0 and change only the MUX routing.
				string Test = "U+0";

				ZNastav(3.6, 0.0);
				MNastav(MERVST._100kOhm, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.OFF, MUX5._5k12V_2, MUX6._2k5V, MUX7.OSP8);
                DMUXNastav(0, 0, 0, 1, 0, 1, 0, 1);
				
                double avg;
                CtiPrumer(Test, out avg, 3, 100, 2000, 1000);
                frm.Uloz_do_table(Test, avg.ToString(), 3);

				//----------------------
				Test = "U+3";
                // U+3 is the U+0 routing with MUX5 off and MUX2/MUX3 on TX0.
                frm.Blikej_gridem(Test);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.TX0, MUX3.TX0, MUX4.OFF, MUX5.OFF, MUX6._2k5V, MUX7.OSP8);
                CtiPrumer(Test, out avg, 3, 100, 2000, 1000);
                frm.Uloz_do_table(Test, avg.ToString(), 3);

				// U+3Z uses the U+3 routing with MUX5 switched back on.
				Test = "U+3Z";
                frm.Blikej_gridem(Test);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.TX0, MUX3.TX0, MUX4.OFF, MUX5._5k12V_2, MUX6._2k5V, MUX7.OSP8);
                CtiPrumer(Test, out avg, 3, 100, 2000, 1000);
                frm.Uloz_do_table(Test, avg.ToString(), 3);
				
			}
			/// <summary>
			/// Testuje stav vstupu z BIN konfigurovaných sa XIOall
			/// </summary>
			private static void DI10_11()
			{
				// Configures the module's pins as binary inputs, saves the configuration and
				// resets the module, then reads the two input bits under different tester output
				// states.
				string Test = "DI10_11_1";

				string Vystup = string.Empty;
                byte[] buffer = new byte[64];
				int index = 0;
				long pom = 0;

				NastavKomunikaci();

                // ConfigRegMSP fills the byte buffer and advances index by the bytes written. The
                // write below sends index / 2 registers, so 8 bytes become 4 sixteen-bit registers
                // starting at register 23.
                Testy.ConfigRegMSP(buffer, ref index, MODBUS.CONFIG_MSP.IN_BIN);

                //zapiš konfiguraci portů
				Modbus.ZapisRegModbus(usbC0, buffer, 119, AdrModul, 23, (byte)(index / 2), MODBUS.SECTION.Servisni, 2);
				  
				Modbus.ZapisRegModbus(usbC0, 0, 119, AdrModul, 43, 1, MODBUS.SECTION.Servisni, 2);
				Modbus.ZapisRegModbus(usbC0, 0, 119, AdrModul, 45, 1, MODBUS.SECTION.Servisni, 2);  //DI9 výstup DI10 vstup

                Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.WriteEEPROM, true, 2);

                wait.ms(300);

                Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.Reset_nacti_koef_MS, true, 2);

                wait.ms(300);

                frm.DotazStopTest();
                // Extra 500 ms after the reset before register 59 is read, so the inputs are read
                // only after the module has restarted.
                wait.ms(500);
				//==============
				Modbus.CtiRegModbus(usbC0, out pom, AdrModul, 59, 1, 2);

                //stav DI10 a DI11
                for (int i = 0; i < 2; i++) Vystup += Convert.ToString((pom >> i) & 1);

				// Vystup lists bit 0 first and bit 1 second; for example, a register value of 2
				// (binary 10) gives 01.
				frm.Uloz_do_table(Test, Vystup);


				Test = "DI10_11_0";
				frm.Blikej_gridem(Test);
				Vystup = string.Empty;


                // The second check reads the two bits one at a time, each after its own DMUX
                // setting, and again stores bit 0 first.
                MUXNastav(MUX0.RX1, MUX1.TX1, MUX2.OFF, MUX3.OFF, MUX4.OFF, MUX5.OFF, MUX6._2k5V, MUX7.RX0);
				DMUXNastav(0, 1, 1, 2, 0, 0, 6, 6);

                // Only bit 0 counts from this read, taken with the DMUX values 6, 6.
                Modbus.CtiRegModbus(usbC0, out pom, AdrModul, 59, 1, 2);
                Vystup += Convert.ToString(pom & 1); //začátek načtení DI10 a DI11



				// Only bit 1 counts from the read after switching the DMUX values to 7, 7.
				DMUXNastav(0, 1, 1, 2, 0, 0, 7, 7);
                
                Modbus.CtiRegModbus(usbC0, out pom, AdrModul, 59, 1, 2);
                Vystup += Convert.ToString((pom >> 1) & 1); //konec načtení DI10 a DI11 

				frm.Uloz_do_table(Test, Vystup);
			}
			/// <summary>
			/// Testuje analogové vstupy
			/// </summary>
			private static void AI()
			{
				// For each of two channels and three input levels, the tester meter reading is
				// stored under the _ETAL name and the module reading under the plain name. Both
				// use the same tester output level.
				string Test = "AI12_1";
				string Etal = "AI12_1_ETAL";

                double avg;
                NastavKomunikaci();
                KonfigAnalog(false);

				//gain
				Modbus.ZapisRegModbusAlronor(usbC0, 1, 119, AdrModul, 9, MODBUS.SECTION.Tovarni, 2);
				// Both gain registers are set to 1. Without the EEPROM save and reset below, the
				// module would not reload the new gain.
				Modbus.ZapisRegModbusAlronor(usbC0, 1, 119, AdrModul, 11, MODBUS.SECTION.Tovarni, 2);

				//write actual setpoints to EEPROM
				Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.WriteEEPROM, true, 2);
				wait.ms(300);
				//Reset and setpoints reload
				Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.Reset_nacti_koef_MS, true, 2);
				// This pause after the reset is 2000 ms, longer than the 300 ms used elsewhere,
				// before the measurement routing is set.
				wait.ms(2000);
				//--------------------
				MUXNastav(MUX0.RX1, MUX1.TX1, MUX2.OFF, MUX3.OFF, MUX4.OFF, MUX5._5k12V_2, MUX6._2k5V, MUX7.OFF);
				// BIN 2 with these DMUX values feeds the AI12 channel; the AI13 block later
				// switches to BIN 4 and other DMUX values.
				DMUXNastav(0, 1, 1, 2, 0, 2, 1, 0);
				BINNastav(2);
                ZNastav(3.6, 0.415);
				MNastav(MERVST._1kOhm, 0);
				
                // The tester's own meter reading is stored as the reference value for this level.
                MCti(out avg);
                frm.Uloz_do_table(Etal, avg.ToString(), 3);
				
				frm.Blikej_gridem(Test);
				wait.ms(2000);
				// Register 100 holds the AI12 reading and register 102 the AI13 reading. Each read
				// waits 2000 ms after the output level changes.
				Modbus.CtiRegModbusAlronor(usbC0, out avg, AdrModul, 100, 2);
                // Scales the raw register value by 30/1000; for example, a raw 400 gives 12.
                avg = avg * 30 / 1000;
                frm.Uloz_do_table(Test, Etal, avg.ToString(), 3);

				//--------------------
				Etal = "AI12_12_ETAL";
				frm.Blikej_gridem(Etal);

                ZNastav(3.6, 5.07);
                MNastav(MERVST._1kOhm, 0);
                MCti(out avg);
                frm.Uloz_do_table(Etal, avg.ToString(), 3);

				Test = "AI12_12";
				frm.Blikej_gridem(Test);
				wait.ms(2000);
				Modbus.CtiRegModbusAlronor(usbC0, out avg, AdrModul, 100, 2);
                avg = avg * 30 / 1000;
                frm.Uloz_do_table(Test, Etal, avg.ToString(), 3);

				//--------------------

				Etal = "AI12_24_ETAL";
                frm.Blikej_gridem(Etal);

                ZNastav(3.6, 10.14);
                MNastav(MERVST._1kOhm, 0);
                MCti(out avg);
                frm.Uloz_do_table(Etal, avg.ToString(), 3);

				Test = "AI12_24";
				frm.Blikej_gridem(Test);
				wait.ms(2000);

				Modbus.CtiRegModbusAlronor(usbC0, out avg, AdrModul, 100, 2);
                avg = avg * 30 / 1000;
                frm.Uloz_do_table(Test, Etal, avg.ToString(), 3);

				//=======================================
				DMUXNastav(0, 1, 1, 2, 0, 3, 2, 0);
				// The routing and BIN change here move the remaining three levels to the AI13
				// channel, read from register 102.
				BINNastav(4);
				
				Etal = "AI13_1_ETAL";
                frm.Blikej_gridem(Etal);
                ZNastav(3.6, 0.415);
				MNastav(MERVST._1kOhm, 0);
                MCti(out avg);
                frm.Uloz_do_table(Etal, avg.ToString(), 3);

				Test = "AI13_1";
				frm.Blikej_gridem(Test);
				wait.ms(2000);
				Modbus.CtiRegModbusAlronor(usbC0, out avg, AdrModul, 102, 2);
                avg = avg * 30 / 1000;
                frm.Uloz_do_table(Test, Etal, avg.ToString(), 3);

				//--------------------
				Etal = "AI13_12_ETAL";
                frm.Blikej_gridem(Etal);
                ZNastav(3.6, 5.07);
                MNastav(MERVST._1kOhm, 0);
                MCti(out avg);
                frm.Uloz_do_table(Etal, avg.ToString(), 3);

				Test = "AI13_12";
				frm.Blikej_gridem(Test);
                wait.ms(2000);
				Modbus.CtiRegModbusAlronor(usbC0, out avg, AdrModul, 102, 2);
                avg = avg * 30 / 1000;
                frm.Uloz_do_table(Test, Etal, avg.ToString(), 3);

				//--------------------
				Etal = "AI13_24_ETAL";
                frm.Blikej_gridem(Etal);
                ZNastav(3.6, 10.14);
                MNastav(MERVST._1kOhm, 0);
                MCti(out avg);
                frm.Uloz_do_table(Etal, avg.ToString(), 3);

				Test = "AI13_24";
				frm.Blikej_gridem(Test);
                wait.ms(2000);

				Modbus.CtiRegModbusAlronor(usbC0, out avg, AdrModul, 102, 2);
                avg = avg * 30 / 1000;
                frm.Uloz_do_table(Test, Etal, avg.ToString(), 3);

			}
			/// <summary>
			/// Testuje AVCC a komunikaci 1W
			/// </summary>
			private static void AVCC_1W_DATA2()
			{
				// Pulses the AVCC coil on the module, waits 100 ms and takes one tester reading;
				// the 1W_DATA2 check then follows.
				string Test = "AVCC_MIN";

                ZNastav(3.6, 0.0);
                MUXNastav(MUX0.RX1, MUX1.TX1, MUX2.TX0, MUX3.RX0, MUX4.OFF, MUX5.OFF, MUX6._2k5V, MUX7.OSP8);
                DMUXNastav(0, 1, 1, 2, 0, 0, 0, 5);
                MNastav(MERVST._100kOhm, 0);
                wait.ms(500);

                string ret;

				// The module must be reachable over usbC0 for this coil write; the routing above
				// includes the RX/TX lines.
				Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.AVCC_Puls, true, 2);

				wait.ms(100);
                double pom;
                MCti(out pom);

                // The single reading is stored under both AVCC_MIN and AVCC_MAX.
                frm.Uloz_do_table(Test, pom.ToString(), 3);
                frm.Uloz_do_table("AVCC_MAX", pom.ToString(), 3);

				Test = "1W_DATA2";
				frm.Blikej_gridem(Test);
				
				// The result stays ERR unless the tester reply passes every check below.
				ret = "ERR"; 
				MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.SOP7, MUX3.SOP7, MUX4.OFF, MUX5.OFF, MUX6._2k5V, MUX7.OFF);
				DMUXNastav(0, 0, 6, 6, 0, 0, 0, 0);
				byte[] buffer;
				// Three bytes are sent through the tester's one-wire function and one byte is
				// expected back.
				byte[] localbuffer = new byte[3] { 0x55, 0xA0, 0x05 };
			
				SProved(SFUNKCE.FN_Do1W_BaudRate9600_BezZarovky, 3, 1, localbuffer, out buffer);
				// OK needs tester status 0 and a reply exactly one byte long.
				if (tester.Status.Equals(0) && buffer.Length.Equals(1) && ((byte)(buffer[0] >> 8)).Equals((byte)0))
                    ret = "OK";

				frm.Uloz_do_table(Test, ret);
			}
			/// <summary>
			/// Testuje komunikaci 1W
			/// </summary>
			private static void _1W_DATA0()
			{
				// Receives eight bytes over one-wire from the tester and passes only if exactly
				// eight arrive and the third byte equals 0x2D.
				string Test = "1W_DATA0";
				string Vystup = "ERR";

				byte[] buf;
				byte[] localbuf = new byte[1];

				ZNastav(3.6, 0.0);
				MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.SOP7, MUX3.SOP7, MUX4.SOP5, MUX5.OFF, MUX6.OFF, MUX7.OFF);
				DMUXNastav(0, 0, 7, 7, 7, 0, 0, 0);

				wait.ms(100);

				// Nothing is sent (count 0); the one-byte buffer is only an argument slot, and
				// eight bytes are requested back.
				SProved(SFUNKCE.FN_Ze1W_BaudRate9600_BezZarovky, 0, 8, localbuf, out buf);

               if (buf.Length.Equals(8) && buf[2].Equals((byte)0x2D))
                    Vystup = "OK";


				frm.Uloz_do_table(Test, Vystup);
			}
			/// <summary>
			/// Testuje komunikaci RS485
			/// </summary>
			private static void KOM485()
			{
				// Tests RS485 in both directions between the two converters, using DTR to pick
				// which one drives the line.
				string Test = "KOM_485_TXD_EXT2";

                // Both converters switch to 57600 baud for this test. The first direction sets DTR
                // high on usbC0 and low on usbC1, so data runs from usbC0 to usbC1.
                usbC0.SetBaud(57600);
                usbC0.SetDtr(true);
                usbC1.SetBaud(57600);
                usbC1.SetDtr(false);


                ZNastav(3.6, 0.0);
				MUXNastav(MUX0.RX1, MUX1.TX1, MUX2.TX0, MUX3.TX0, MUX4.SOP8, MUX5.RX1, MUX6._2k5V, MUX7.SOP9);
				DMUXNastav(0, 1, 0, 1, 0, 0, 0, 0);

                // TestKomunikace is given the sending converter first and the receiving converter
                // second.
                frm.Uloz_do_table(Test, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

				Test = "KOM_TXD1_485";
				frm.Blikej_gridem(Test);

                // DTR is swapped and MUX7 rerouted, then a 200 ms pause comes before the reverse
                // test from usbC1 to usbC0.
                usbC1.SetDtr(true);
                usbC0.SetDtr(false);
              

                MUXNastav(MUX0.RX1, MUX1.TX1, MUX2.TX0, MUX3.TX0, MUX4.SOP8, MUX5.RX1, MUX6._2k5V, MUX7.OSP7);
                wait.ms(200);
                frm.Uloz_do_table(Test, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");

                //restore mode
                usbC0.SetBaud(38400);
                // Both converters return to the 38400 baud set in Parametry, with DTR low, so
                // later Modbus handlers work.
                usbC1.SetBaud(38400);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);
			}
			
            #endregion

        }

    }
}
