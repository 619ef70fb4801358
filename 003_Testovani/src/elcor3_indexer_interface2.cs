/*
 * Runs the production test of an indexer interface module. Parametry selects the grid rows to
 * test, opens the tester, the usbC0 serial link and a JLink session, then passes each row name
 * that has no measurement yet to a routine. One routine often fills a whole group of rows, so the
 * remaining names in that group are then skipped. The routines share static state (frm, usbC0,
 * jlink, verDPS) and mostly follow one pattern: route MUX and DMUX, set binary outputs and
 * sources, wait, measure or communicate, store to the grid, then OdpojSignal. EEPROM writes the
 * module-info block that EEPROM_TEST reads back and compares.
 */
using System;
using MODBUS;
using System.Windows.Forms;
using FTD2XX_NET;
using ELCOR3MODULY;
using EEPROM;
using Telves.Comms.Core.Enums;

namespace Testovani
{
    static partial class Testy 
    {   
        public static partial class elcor3_indexer_interface2 //531457
        {
            /// <summary>
            /// Modbus slave address of the module CPU, used for every usbC0 register read and write
            /// here.
            /// </summary>
            const int AdrModul = 0xFC;
            const int AdrBroadcast = 0x0;
            /// <summary>
            /// I2C address of the module-info EEPROM and the byte offset at which the serialized
            /// block is written and read back.
            /// </summary>
            const byte EEPROM_I2C_address = 0xA8;
            const byte EEPROM_ADDR_T_MODULE_INFO = 0;
            /// <summary>
            /// Number of read attempts NastavKomunikaci makes, 1 s apart, so it gives up after
            /// about 20 s.
            /// </summary>
            const int repeatCom = 20;

            public const ushort DI1 = 203;

            #region Testy

            public static void Parametry()
            {
                // The cast throws if the grid's DataSource is not a DataTable.
                System.Data.DataTable tbl = (System.Data.DataTable)Testy.frm.grid.DataSource;

                // tbl is passed by ref, so the rows selected below come from whatever table
                // ReplaceFW leaves in it.
                ReplaceFW(ref tbl);

                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken;
                    // otherwise the empty filter selects every row.
                    System.Data.DataRow[] rows = tbl.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Returning here still runs the finally block, so Tester_Close is called even
                    // though the tester was never opened.
                    if (rows == null || rows.Length.Equals(0)) return;

                    Tester_Open("PPZ390", 10);

                    usbC0.Open_Desc("PPZ148C0", 38400);                    
                    // verDPS is read once per run and then used by PROG and both EEPROM routines.
                    verDPS = HeliosVER_DPS();
                    jlink = new JLink(cpuType, ELCORTYP.indexer, null, 0);  

                    foreach (System.Data.DataRow row in rows)
                    {
                        string valueTest = row["PARAMETR"].ToString();
                        // Rows that already hold a value are skipped; for example,
                        // VCC_CPU2_Q1_OFF_MIN stores all fourteen rows of its group, so the other
                        // thirteen names are passed over.
                        if (string.IsNullOrEmpty(valueTest) || !string.IsNullOrEmpty(Namereno(valueTest))) continue;

                        Testy.frm.Blikej_gridem(valueTest);
                        // A name with no matching case is highlighted, but nothing runs for it.
                        switch (valueTest)
                        {                          
                            case "POLE":
                            case "POLE_D_VYR_C": 
                            case "TESTER_VYR_C": Tester_identif(); break;
                            case "VER_DPS": VER_DPS(); break;
                            case "KALIBZ0P":
                            // KALIBZ1P is handled by KALIBZ0P because that routine stores both
                            // calibration rows.
                            case "KALIBZ1P": KALIBZ0P(); break;
                            case "PROG_LOADER":
                            case "PROG_SW": PROG_DEVICE(); break;
                            case "EEPROM": EEPROM(); break;
                            case "EEPROM_TEST": EEPROM_TEST(); break;
                            case "STATUS": STATUS(); break;
                            case "VCC_CPU2_Q1_OFF_MIN":
                            case "VCC_CPU2_Q1_OFF_MAX":
                            case "VCC_CPU2_Q1_ON_ZATEZ_MIN":
                            case "VCC_CPU2_Q1_ON_ZATEZ_MAX":
                            case "dU_Q1_MIN":
                            case "dU_Q1_MAX":
                            case "dU_Q3_ON_MIN":
                            case "dU_Q3_ON_MAX":
                            case "dU_Q3_OFF_MIN":
                            case "dU_Q3_OFF_MAX":
                            case "COMP_VCC_Q4_OFF_MIN":
                            case "COMP_VCC_Q4_OFF_MAX":
                            case "COMP_VCC_Q4_ON_MIN":
                            case "COMP_VCC_Q4_ON_MAX":
                                VCC_CPU2_Q1_OFF_MIN(); break;
                            case "UP_MIN":
                            case "UP_MAX":
                            case "UP_ZATEZ_MIN":
                            case "UP_ZATEZ_MAX":
                            case "LED1_OUT_MIN":
                            case "LED1_OUT_MAX":
                            case "LED2_OUT_MIN":
                            case "LED2_OUT_MAX":
                            case "LED1_ON_ON_MIN":
                            case "LED1_ON_ON_MAX":
                            case "LED1_ON_OFF_MIN":
                            case "LED1_ON_OFF_MAX":
                            case "LED2_ON_OFF_MIN":
                            case "LED2_ON_OFF_MAX":
                                UP_MIN(); break;
                            case "IKL_VCC_CPU2_VZAL0V0_MIN":
                            case "IKL_VCC_CPU2_VZAL0V0_MAX":
                            case "IKL_VCC_CPU2_VZAL3V0_MIN":
                            case "IKL_VCC_CPU2_VZAL3V0_MAX":
                            case "IKL_VCC_CPU2_VZAL3V6_MIN":
                            case "IKL_VCC_CPU2_VZAL3V6_MAX":
                            case "IKL_VZAL_VCC_CPU2_2V5_MIN":
                            case "IKL_VZAL_VCC_CPU2_2V5_MAX":
                            case "IKL_VZAL_VCC_CPU2_2V3_MIN":
                            case "IKL_VZAL_VCC_CPU2_2V3_MAX":
                            case "IKL_VZAL_VCC_CPU2_0V0_MIN":
                            case "IKL_VZAL_VCC_CPU2_0V0_MAX":
                            case "VZAL_VCC_MIN":
                            case "VZAL_VCC_MAX":
                            case "VZAL_VCC_CPU2_MIN":
                            case "VZAL_VCC_CPU2_MAX":
                                IKL_VCC_CPU2_VZAL0V0_MIN(); break;
                            case "OTACKY":
                            case "OTACKY_STATUS": OTACKY(); break;
                            case "TEST_CPU": TEST_CPU(); break;
                        }
                    }
                }
                finally
                {
                    // The tester is closed whether the loop finishes, returns early or throws.
                    Tester_Close();
                }
            }
        
        
        


            #endregion Testy
            
            #region SubRutiny
            
            /// <summary>
            /// Clears every binary output, zeroes both sources, releases every MUX and DMUX
            /// channel, and then waits 200 ms so the board is unpowered before the next step.
            /// </summary>
            static void OdpojSignal()
            {
                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic,
                    Tester.MUX5.Nic, Tester.MUX6.Nic, Tester.MUX7.Nic);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }            

            /// <summary>
            /// Powers the board from the first source at 3.6 while MUX5 carries CPU_UA_COM0_TX,
            /// then reroutes the CPU COM0 RX and TX lines to the tester and polls the CPU until it
            /// answers.
            /// </summary>
            static void NastavKomunikaci()
            {                
                MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic,
                    Tester.MUX5.CPU_UA_COM0_TX, Tester.MUX6.Nic, Tester.MUX7.Nic);
                DMUXNastav(0, 0, 0, 0, 0, 2, 0, 0);
                ZNastav(3.6, 0);
                BINNastav(1);
                wait.ms(1000);

                                
                MUXNastav(Tester.MUX0.CPU_RX_COM0, Tester.MUX1.CPU_TX_COM0, Tester.MUX2.Nic, Tester.MUX3.Nic,
                    Tester.MUX4.Nic, Tester.MUX5.Nic, Tester.MUX6.Nic, Tester.MUX7.Nic);
                DMUXNastav(7, 7, 0, 0, 0, 0, 0, 0);
 
                BINNastav(17);
                wait.ms(2000); //nutno} pockat nez CPU dobehne u ELCOR

                long odpoved;
                // A failed read waits 1 s and retries; the twentieth failure (i == 19) throws, and
                // a successful read breaks out. If StopTest is set, the method returns without
                // establishing communication.
                for (int i = 0; i < repeatCom; i++) //hook solution, mozna to vypada blbe, ale feri COMOS chybu, kdy probublava do GUI navzdory slusne ochrane
                {
                    if (frm.StopTest) return;
                    try
                    {
                        Modbus.CtiRegModbus(usbC0, out odpoved, AdrModul, 1, 1, 1);
                    }

                    catch (Exception)// je udelani chyby, kdyz je tester obsazen
                    {
                        if (i == repeatCom - 1)
                            throw new Exception("CPU na usbC0 nekomunikuje");
                        else
                        {
                            wait.ms(1000);
                            continue;
                        }
                    }
                    break;
                }
            }

            /// <summary>
            /// Runs two calibrations at 3.6 with 0.2: the first with DMUX0 = 1 and the first source
            /// on, the second with DMUX0 = 2 and the second source on, each after a 1 s settle.
            /// </summary>
            static void KALIBZ0P()
            {
                string spName = "KALIBZ0P";

                MUXNastav(Tester.MUX0.KALIBZ1_PLUS, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.ZATEZ,
                    Tester.MUX4.Nic, Tester.MUX5.Nic, Tester.MUX6.Nic, Tester.MUX7.Nic);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0);

                MNastav(Tester.MERVST.rumer_stejnosm, 0);
                ZNastav(3.6, 0);
                wait.ms(1000);
                double kalzap = Testy.KalibZ0(3.6, 0.2);
                frm.Uloz_do_table(spName, kalzap.ToString() , 3);

                MUXNastav(Tester.MUX0.KALIBZ1_PLUS, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.ZATEZ,
                    Tester.MUX4.Nic, Tester.MUX5.Nic, Tester.MUX6.Nic, Tester.MUX7.Nic);
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(0, 3.6);

                wait.ms(1000);
                kalzap = Testy.KalibZ1(3.6, 0.2);
                frm.Uloz_do_table("KALIBZ1P", kalzap.ToString(), 3);
                OdpojSignal();
            }            

            /// <summary>
            /// Builds the module-info image for typ_index, saves it to module_flash.bin in the
            /// start folder, powers the board, routes the PC serial lines, then flashes the loader,
            /// the SW and the image through USBFlashProEFM and starts the CPU.
            /// </summary>
            static void PROG(Modul.TYP_MODULE_INFO typ_index)
            {
                string filePath = Application.StartupPath + @"\module_flash.bin";

                //vytvarim objekt dich je odpovednym za komunikaci s vnitrnim Flash
                Modul modul = new Modul(Modul.TYP_MODULE_INFO.MechIndex);
                modul.MechIndex.T_MechIndex_Const_Default(typ_index);
                // += adds verDPS to the default hardware ID rather than replacing it.
                modul.MechIndex.fac_IdHwDps += verDPS;

                //zadavam, jak ma vypadat obrazek v uzivatelske pameti
                modul.MechIndex.fac_VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
                //a ukladam obrazek do souboru
                modul.SaveToFile(filePath);

                MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic,
                    Tester.MUX5.CPU_UA_COM0_TX, Tester.MUX6.Nic, Tester.MUX7.Nic);
                DMUXNastav(0, 0, 0, 0, 0, 2, 0, 0);
                BINNastav(1);

                MNastav(Tester.MERVST.rumer_stejnosm, 0);
                ZNastav(3.6, 0);
                wait.ms(1000);

                MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.PC_TX_by_MAX3232D, Tester.MUX3.Nic, Tester.MUX4.Nic,
                    Tester.MUX5.Nic, Tester.MUX6.Nic, Tester.MUX7.PC_RX_by_MAX3232D);
                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 1);
                BINNastav(2065);

                wait.ms(2000);// Tak abych se netrefil na puvodni program v CPU... 

                // The order matters: the programmer is set up, pages are erased, the loader, SW
                // and module-info image are written, the valid-SW flag is set, and only then does
                // the CPU run.
                USBFLASHPROEFM.USBFlashProEFM.Inic("EFM32LG230F256", true); // Nastavi USBFlashPro pro program v CPU
                USBFLASHPROEFM.USBFlashProEFM.ErasePages();
                USBFLASHPROEFM.USBFlashProEFM.Prog_file_s32(Application.StartupPath + GetPath("PROG_LOADER")); // Zaloha loader CPU1

                USBFLASHPROEFM.USBFlashProEFM.Prog_file_s32(Application.StartupPath + GetPath("PROG_SW"));     // SW
                USBFLASHPROEFM.USBFlashProEFM.Prog_file(filePath, modul.GetFlashAddr());
                USBFLASHPROEFM.USBFlashProEFM.BootDisable(); // Nastavi v Bootloaderu priznak platneho SW
                USBFLASHPROEFM.USBFlashProEFM.Run();

                wait.ms(3000);
                // The image file is removed after programming, and the next PROG call writes it
                // again.
                System.IO.File.Delete(filePath);                

                OdpojSignal();
            }
            
            static void PROG_DEVICE()
            {
                PROG(Modul.TYP_MODULE_INFO.MechIndex);
                // Both rows receive the same USBFlashProEFM.OK() result, read after PROG returns.
                frm.Uloz_do_table("PROG_LOADER", USBFLASHPROEFM.USBFlashProEFM.OK());
                frm.Uloz_do_table("PROG_SW", USBFLASHPROEFM.USBFlashProEFM.OK());
            }

            /// <summary>
            /// Serializes the module info, with the serial number from the form and the PCB version
            /// from verDPS, and writes it at offset 0 of the EEPROM; "OK" is stored once ZapisI2C
            /// returns.
            /// </summary>
            static void EEPROM()
            {
                WRITE_M24C01 eeprom = new WRITE_M24C01(TYP_MODULE_INFO.MECH_INDEX);
                byte[] pole = new byte[eeprom.moduleInfo.GetStructSize()];

                MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.SCL0_EEP, Tester.MUX3.SCL0_EEP, Tester.MUX4.Nic,
                    Tester.MUX5.Nic, Tester.MUX6.SDA0_EEP, Tester.MUX7.Nic);
                DMUXNastav(0, 0, 7, 7, 0, 0, 7, 0);
                BINNastav(1);
                ZNastav(3.6, 0);
                wait.ms(500);

                //zapis do eeprom
                eeprom.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                eeprom.moduleInfo.PCBver = verDPS;
                pole = eeprom.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, pole, 4);

                frm.Uloz_do_table("EEPROM", "OK");
                OdpojSignal();
            }

            /// <summary>
            /// Builds the expected block from the form and verDPS, reads the stored block back,
            /// deserializes it and stores OK or ERR depending on IsEqual.
            /// </summary>
            static void EEPROM_TEST()
            {
                string spName = "EEPROM_TEST";

                WRITE_M24C01 eepromGrid = new WRITE_M24C01(TYP_MODULE_INFO.MECH_INDEX);
                WRITE_M24C01 eepromCpu = new WRITE_M24C01(TYP_MODULE_INFO.MECH_INDEX);
                byte[] pole = new byte[eepromCpu.moduleInfo.GetStructSize()];

                MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.SCL0_EEP, Tester.MUX3.SCL0_EEP, Tester.MUX4.Nic,
                    Tester.MUX5.Nic, Tester.MUX6.SDA0_EEP, Tester.MUX7.Nic);
                DMUXNastav(0, 0, 7, 7, 0, 0, 7, 0);
                BINNastav(1);

                MNastav(Tester.MERVST.rumer_stejnosm, 0);
                ZNastav(3.6, 0);
                wait.ms(500);

                // If NecteniI2C returns false, the row is marked ERR and the exception propagates
                // out through Parametry's finally, which ends the remaining rows.
                if (!(NecteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO)))
                {
                    frm.Uloz_do_table("EEPROM_TEST", "ERR");
                    throw new Exception("EEPROM odpovída na více adres");
                }

                //zapis do eeprom
                eepromGrid.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                eepromGrid.moduleInfo.PCBver = verDPS;

                // Reads exactly GetStructSize bytes from offset 0 into pole.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref pole, eepromCpu.moduleInfo.GetStructSize(), 4);
                eepromCpu.moduleInfo.Deserialize(pole);

                frm.Uloz_do_table(spName, eepromGrid.IsEqual(eepromCpu) ? "OK" : "ERR");
                OdpojSignal();
            }
            
            /// <summary>
            /// After communication is set up and two factory-section register writes are made,
            /// polls status register 0xC6 up to 15 times, 1 s apart, and stops early once it reads
            /// zero; if all 15 reads are nonzero, the last read is kept.
            /// </summary>
            static void STATUS()
            {
                string spName = "STATUS", hodnota = string.Empty;
                long vst_cpu = 0;
                NastavKomunikaci();
                wait.ms(400);

                Modbus.ZapisRegModbus(usbC0, 0, 0xBE, AdrModul, 0xC7, SECTION.Tovarni, 2);
                Modbus.ZapisRegModbus(usbC0, 0, 0xBE, AdrModul, 0xCB, SECTION.Tovarni, 2);

                for (int i = 15; i > 0; i--)//kdybyhom byli nestahli momechindex, tak asi po 10s ma bejt vypnutej watchdog a status by mel bejt 0
                {
                    Modbus.CtiRegModbus(usbC0, out vst_cpu, AdrModul, 0xC6, 1, 2);
                    // Bit 0x2000 is cleared before the zero check, so it neither keeps the loop
                    // running nor appears in the stored text.
                    vst_cpu &= ~0x2000;
                    if (vst_cpu.Equals(0L)) { break; }
                    wait.ms(1000);
                }

                // Names each set bit of the low eight through MODULY_STATUS and joins them with ";
                // ". For example, 0x05 stores the names for 1 and 4. If none of those bits is set,
                // the number itself is stored, so 0x100 gives "256".
                for (int i = 0; i < 8; i++)
                {
                    int pom = 1 << i;
                    if (Convert.ToBoolean(vst_cpu & pom))
                        hodnota += ((MODULY_STATUS)pom).ToString() + "; ";
                }
                if(!string.IsNullOrEmpty(hodnota))   hodnota = hodnota.TrimEnd("; ".ToCharArray());
                else hodnota = vst_cpu.ToString();

                frm.Uloz_do_table(spName, hodnota);
            }
            /// <summary>
            /// Takes seven readings in turn, each stored as both _MIN and _MAX. From the second
            /// reading on, the board is powered and driven through jlink, which Parametry must have
            /// created first.
            /// </summary>
            static void VCC_CPU2_Q1_OFF_MIN()
            {
                string spName = "VCC_CPU2_Q1_OFF_MIN";
                MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.VCC_CPU, Tester.MUX3.Voltmetr_AGND, Tester.MUX4.Nic,
                    Tester.MUX5.Nic, Tester.MUX6.Nic, Tester.MUX7.Nic);
                DMUXNastav(0, 0, 3, 2, 0, 0, 0, 0);
                BINNastav(1);
                
                MNastav(Tester.MERVST.rumer_stejnosm, 0);
                ZNastav(3.6, 0);
                wait.ms(500);
                double meas;
                CtiPrumer(out meas, 100, 500);
                frm.Uloz_do_table(spName, meas.ToString(), 2);
                frm.Uloz_do_table("VCC_CPU2_Q1_OFF_MAX", meas.ToString(), 2);

                spName = "VCC_CPU2_Q1_ON_ZATEZ_MIN";
                MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.VCC_CPU, Tester.MUX3.Voltmetr_AGND, Tester.MUX4.Zatez_plus,
                    Tester.MUX5.Nic, Tester.MUX6.Nic, Tester.MUX7.Nic);
                DMUXNastav(0, 0, 3, 2, 2, 0, 0, 0);
                // Uses the same binary-output value as PROG, and jlink.InitCommands only runs
                // after the board has had 500 ms on this setting.
                BINNastav(2065);
                MNastav(Tester.MERVST.rumer_stejnosm, 0);
                ZNastav(3.6, 0);
                wait.ms(500);
                jlink.InitCommands();                
                wait.ms(1000);
                CtiPrumer(out meas, 100, 500);

                frm.Uloz_do_table(spName, meas.ToString(), 2);
                frm.Uloz_do_table("VCC_CPU2_Q1_ON_ZATEZ_MAX", meas.ToString(), 2);


                spName = "dU_Q1_MIN";
                MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Diff_KALIBZ2_75k, Tester.MUX3.ZATEZ, Tester.MUX4.Zatez_plus,
                    Tester.MUX5.Nic, Tester.MUX6.Nic, Tester.MUX7.Nic);
                DMUXNastav(0, 0, 0, 2, 2, 0, 0, 0);
                // The dU readings use the differential meter mode across Diff_KALIBZ2_75k.
                MNastav(Tester.MERVST.rumer_stejnosm_diff, 0);
                wait.ms(100);
                CtiPrumer(out meas, 100, 500);
                frm.Uloz_do_table(spName, meas.ToString(), 2);
                frm.Uloz_do_table("dU_Q1_MAX", meas.ToString(), 2);

                spName = "dU_Q3_ON_MIN";
                MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Diff_KALIBZ2_75k, Tester.MUX4.Nic,
                    Tester.MUX5.VCC_CPU2, Tester.MUX6.PWRconfig, Tester.MUX7.Nic);
                DMUXNastav(0, 0, 0, 2, 0, 2, 2, 0);
                MNastav(Tester.MERVST.rumer_stejnosm_diff, 0);
                wait.ms(100);
                // PE10 low gives the Q3 ON reading, and setting it high for the next reading gives
                // the Q3 OFF reading.
                jlink.SetValue("PE", 10, false);
                wait.ms(1000);
                CtiPrumer(out meas, 100, 500);

                frm.Uloz_do_table(spName, meas.ToString(), 2);
                frm.Uloz_do_table("dU_Q3_ON_MAX", meas.ToString(), 2);

                spName = "dU_Q3_OFF_MIN";
                jlink.SetValue("PE", 10, true);
                wait.ms(1000);
                CtiPrumer(out meas, 100, 500);
                frm.Uloz_do_table(spName, meas.ToString(), 2);
                frm.Uloz_do_table("dU_Q3_OFF_MAX", meas.ToString(), 2);

                spName = "COMP_VCC_Q4_OFF_MIN";
                MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Compout, Tester.MUX3.Nic, Tester.MUX4.Nic,
                    Tester.MUX5.Nic, Tester.MUX6.Compout, Tester.MUX7.Nic);
                DMUXNastav(0, 0, 3, 0, 0, 0, 3, 0);
                MNastav(Tester.MERVST.rumer_stejnosm, 0);
                wait.ms(100);
                jlink.SetValue("PF", 4, false); //24V byla
                wait.ms(1000);
                CtiPrumer(out meas, 100, 500);
                // Only the Q4 OFF reading is scaled by 100 (a read of 0.12 is stored as 12); the
                // Q4 ON reading below is stored unscaled.
                meas *= 100;//Je tam čidlo napětí
                frm.Uloz_do_table(spName, meas.ToString(), 2);
                frm.Uloz_do_table("COMP_VCC_Q4_OFF_MAX", meas.ToString(), 2);

                spName = "COMP_VCC_Q4_ON_MIN";
                jlink.SetValue("PF", 4, true); //24V nebyla
                wait.ms(1000);
                CtiPrumer(out meas, 100, 500);
                frm.Uloz_do_table(spName, meas.ToString(), 2);
                frm.Uloz_do_table("COMP_VCC_Q4_ON_MAX", meas.ToString(), 2);

                // Leaves the board unpowered after the last reading.
                OdpojSignal();
            }
            
            #endregion SubRutiny 
        }        
    }
}
