/*
 * Runs the production test of an EXT1 module. It walks the parameter rows chosen in the grid. Each
 * row dispatches to a routine that does some of the following: programs the module's flash, drives
 * the tester's multiplexers, binary outputs and load, reads averaged values or Modbus registers
 * over usbC0, and stores the results in the grid table under fixed parameter names. One routine
 * fills many parameters at once, so the case labels group every name a routine writes. PROG builds
 * a per-unit flash image and sets verDPS, which TEST_CPU then compares with the module's
 * hardware-version register. HF, read from the plan before the loop, chooses the firmware type
 * TEST_CPU flashes, and Parametry closes the tester in a finally block.
 */
using System;
using System.Windows.Forms;
using ELCOR3MODULY;
using System.Reflection.Emit;
using System.Management;
using System.Runtime.Versioning;
using System.Management.Instrumentation;
using System.IO.Ports;
using MODBUS;
using System.Net.Sockets;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_d_EXT1
        {
            /// <summary>
            /// Entry point for this module's parameter test. Rows come from the grid's table,
            /// filtered by the TESTUJ column when it is visible, and each row's PARAMETR value
            /// selects a routine. An exception from any routine leaves the loop and reaches the
            /// caller after the finally block has closed the tester.
            /// </summary>
            public static void Parametry()
            {
                // The explicit cast throws InvalidCastException if the grid is bound to anything
                // other than a DataTable. dt is passed by reference to ReplaceFW, so rows are
                // selected from whatever table ReplaceFW leaves in it.
                System.Data.DataTable dt = (System.Data.DataTable)frm.grid.DataSource;
                ReplaceFW(ref dt);
                try
                {
                    // With the TESTUJ column visible, only rows where TESTUJ = 1 are taken. With
                    // it hidden the filter string is empty, and DataTable.Select then returns
                    // every row.
                    System.Data.DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // This return is inside the try, so the finally block still calls Tester_Close
                    // even though Tester_Open below has not run yet.
                    if ((rows == null) || (rows.Length.Equals(0))) return;

                    // The tester and both USB channels are opened only when at least one row is
                    // selected.
                    Tester_Open("PPZ331", 10);

                    // Both channels are opened by description at 38400 baud; every Modbus call in
                    // this code uses usbC0.
                    usbC0.Open_Desc("PPZ148C0", 38400);
                    usbC1.Open_Desc("PPZ148C1", 38400);

                    // Varianta z plánu (řádek VARIANT: HF nebo PLNA) určuje typ programování v TEST_CPU.
                    HF = Hodnota("VARIANT").Equals("HF");

                    // Rows are handled one at a time in the order Select returned them.
                    foreach (System.Data.DataRow rw in rows)
                    {
                        string par = rw["PARAMETR"].ToString();
                        // Rows with no parameter name are skipped, as are rows for which Namereno
                        // returns a non-empty string.
                        if ((string.IsNullOrEmpty(par)) || (!string.IsNullOrEmpty(Namereno(par))))
                        {
                            continue;
                        }

                        frm.Blikej_gridem(par);
                        // There is no default branch, so a name not listed here only gets the
                        // Blikej_gridem call and is otherwise ignored. Each group of labels lists
                        // parameters that one routine stores, so any of them starts that whole
                        // routine.
                        switch (par)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "VARIANT":
                                VARIANT();
                                break;
                            // R47_55_MIN stores every one of these names in a single run, after
                            // flashing the module as NAMUR.
                            case "R47_55_MIN":
                            case "R47_55_MAX":
                            case "MEN_IVST_MIN":
                            case "MEN_IVST_MAX":
                            case "MEN_UVYST_MIN":
                            case "MEN_UVYST_MAX":
                            case "MEN_UVST_5MA_MIN":
                            case "MEN_UVST_5MA_MAX":
                            case "MEN_IVST_5MA_MIN":
                            case "MEN_IVST_5MA_MAX":
                            case "MEN_UVYST_5MA_MIN":
                            case "MEN_UVYST_5MA_MAX":
                            case "MEN_UCIN_5MA_MIN":
                            case "MEN_UCIN_5MA_MAX":
                            case "MEN_UVST_10MA_MIN":
                            case "MEN_UVST_10MA_MAX":
                            case "MEN_IVST_10MA_MIN":
                            case "MEN_IVST_10MA_MAX":
                            case "MEN_UVYST_10MA_MIN":
                            case "MEN_UVYST_10MA_MAX":
                            case "MEN_UCIN_10MA_MIN":
                            case "MEN_UCIN_10MA_MAX":
                            case "Q6_Q6_OFF_MIN":
                            case "Q6_Q6_OFF_MAX":
                            case "Q6_Q6_ON_MIN":
                            case "Q6_Q6_ON_MAX":
                            case "LOAD_EN_OFF_MIN":
                            case "LOAD_EN_OFF_MAX":
                            case "Q8_Q8_OFF_MIN":
                            case "Q8_Q8_OFF_MAX":
                            case "Q8_Q8_ON_MIN":
                            case "Q8_Q8_ON_MAX":
                            case "Q9_Q9_OFF_MIN":
                            case "Q9_Q9_OFF_MAX":
                            case "Q9_Q9_ON_MIN":
                            case "Q9_Q9_ON_MAX":
                            case "dU_Q6_MIN":
                            case "dU_Q6_MAX":
                            case "dU_Q8_MIN":
                            case "dU_Q8_MAX":
                            case "dU_Q9_MIN":
                            case "dU_Q9_MAX":
                            case "dU_R47_55_MIN":
                            case "dU_R47_55_MAX":
                                R47_55_MIN();
                                break;
                            // VREF_U19_MIN stores these ten values, also after flashing the module
                            // as NAMUR.
                            case "VREF_U19_MIN":
                            case "VREF_U19_MAX":
                            case "IKL_NAM_PULZY_MIN":
                            case "IKL_NAM_PULZY_MAX":
                            case "DI1_PULZY_DI1":
                            case "DI2_PULZY_DI1":
                            case "DI1_PULZY_DI2":
                            case "DI2_PULZY_DI2":
                            case "PULZ_U16_MIN":
                            case "PULZ_U16_MAX":
                                VREF_U19_MIN();
                                break;
                            case "U_DI3_OFF_MIN":
                            case "U_DI3_OFF_MAX":
                            case "U_DI4_OFF_MIN":
                            case "U_DI4_OFF_MAX":
                            case "U_DI5_OFF_MIN":
                            case "U_DI5_OFF_MAX":
                            case "U_DI6_OFF_MIN":
                            case "U_DI6_OFF_MAX":
                            case "U_DI7_OFF_MIN":
                            case "U_DI7_OFF_MAX":
                            case "U_DI8_OFF_MIN":
                            case "U_DI8_OFF_MAX":
                            case "IMP_DI3":
                            case "IMP_DI3_ALL":
                            case "IMP_DI4":
                            case "IMP_DI4_ALL":
                            case "IMP_DI5":
                            case "IMP_DI5_ALL":
                            case "IMP_DI6":
                            case "IMP_DI6_ALL":
                            case "IMP_DI7":
                            case "IMP_DI7_ALL":
                            case "IMP_DI8":
                            case "IMP_DI8_ALL":
                                U_DI3_OFF_MIN();
                                break;
                            case "VCC_ADC_Q11_OFF_MIN":
                            case "VCC_ADC_Q11_OFF_MAX":
                            case "VCC_ADC_Q11_ON_ZATEZ_MIN":
                            case "VCC_ADC_Q11_ON_ZATEZ_MAX":
                            case "dU_Q11_MIN":
                            case "dU_Q11_MAX":
                            case "AI1_IREF_4MA":
                            case "AI1_AI1_4MA_MIN":
                            case "AI1_AI1_4MA_MAX":
                            case "AI2_AI1_4MA_MIN":
                            case "AI2_AI1_4MA_MAX":
                            case "AI1_4MA_ERR_MIN":
                            case "AI1_4MA_ERR_MAX":
                            case "AI1_IREF_20MA":
                            case "AI1_AI1_20MA_MIN":
                            case "AI1_AI1_20MA_MAX":
                            case "AI1_20MA_ERR_MIN":
                            case "AI1_20MA_ERR_MAX":
                            case "AI2_IREF_4MA":
                            case "AI1_AI2_4MA_MIN":
                            case "AI1_AI2_4MA_MAX":
                            case "AI2_AI2_4MA_MIN":
                            case "AI2_AI2_4MA_MAX":
                            case "AI2_4MA_ERR_MIN":
                            case "AI2_4MA_ERR_MAX":
                            case "AI2_IREF_20MA":
                            case "AI2_AI2_20MA_MIN":
                            case "AI2_AI2_20MA_MAX":
                            case "AI2_20MA_ERR_MIN":
                            case "AI2_20MA_ERR_MAX":
                                VCC_ADC_Q11_OFF_MIN();
                                break;
                            case "U1P_Q4_OFF_MIN":
                            case "U1P_Q4_OFF_MAX":
                            case "U2P_Q4_OFF_MIN":
                            case "U2P_Q4_OFF_MAX":
                            case "U1P_Q4_ON_ZATEZ_MIN":
                            case "U1P_Q4_ON_ZATEZ_MAX":
                            case "dU_U1P_MIN":
                            case "dU_U1P_MAX":
                            case "U2P_Q4_ON_ZATEZ_MIN":
                            case "U2P_Q4_ON_ZATEZ_MAX":
                            case "dU_U2P_MIN":
                            case "dU_U2P_MAX":
                            case "COM_RS485":
                            case "COM_RS485_DIS_EXTB":
                                U1P_Q4_OFF_MIN();
                                break;
                            case "IZT1_Z3_Z4_MAX":
                            case "UZ_Z3_Z4_MIN":
                            case "UZ_Z3_Z4_MAX":
                            case "IZT2_Z3_Z4_MAX":
                                UZ_Z3_Z4_MIN();
                                break;
                            // Flashes the module again, with the type chosen by HF, and checks the
                            // serial number and hardware version over Modbus.
                            case "TEST_CPU":
                                TEST_CPU();
                                break;
                        }
                    }
                }
                finally
                {
                    // Runs on normal completion, on the early return and when a routine throws.
                    Tester_Close();
                }
            }

            /// <summary>
            /// Returns the tester to its idle state: binary outputs cleared, load set to zero,
            /// every multiplexer on Su and every demultiplexer on 0. It then prints a monitor
            /// message and pauses 200 ms before the next step switches anything.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0x0000);
                ZNastav(0, 0);
                MUXNastav(Tester.MUX0.Su, Tester.MUX1.Su, Tester.MUX2.Su, Tester.MUX3.Su, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Su);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }

            /// <summary>
            /// Powers the module over the communication route (MUX0 U, MUX1 Ril, first two
            /// demultiplexers on 7) and waits until its CPU answers a read of the ver_sw register
            /// on usbC0. It returns on the first successful read and returns without error when
            /// frm.StopTest is set. It throws after repeatCom failed attempts.
            /// </summary>
            private static void NastavKomunikaci()
            {
                MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.Su, Tester.MUX3.Su, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Su);
                DMUXNastav(7, 7, 0, 0, 0, 0, 0, 0);

                // BIN 0x0001 with load 3.6 comes first, then BIN 0x0011 after 100 ms, with 500 ms
                // more before the first Modbus attempt.
                BINNastav(0x0001);
                ZNastav(3.6);
                wait.ms(100);
                BINNastav(0x0011);
                wait.ms(500);

                long tmp;
                // Example with repeatCom = 3: the first and second failed reads are each followed
                // by a 1 s pause, and the third failure throws at once. With repeatCom of 0 or
                // less the loop never runs, and the method returns without having read anything
                // from the CPU.
                for (int j = 0; j < repeatCom; j++)
                {
                    // A stop request ends the wait quietly, and the caller carries on with its own
                    // Modbus reads.
                    if (frm.StopTest) return;

                    try
                    {
                        // The value read is discarded; only whether the call throws matters.
                        MODBUS.Modbus.CtiRegModbus(usbC0, out tmp, AdrModul, regCPU.ver_sw, 1, 1);
                        return;
                    }
                    catch (Exception)
                    {
                        // Every exception from the read is caught. Only on the last attempt is it
                        // replaced by a new exception, whose message does not include the original
                        // cause.
                        if (j == repeatCom - 1) throw new Exception("CPU na usbC0 nekomunikuje");
                    }

                    wait.ms(1000);
                }
            }

            /// <summary>
            /// Naprogramuje loader, program a tovární data modulu EXT1 s parametry daného typu vstupů.
            /// </summary>
            private static void PROG(ELCOR3MODULY.Modul.T_EXT1_Const.TYP_EXT1_INFO typ_ext1)
            {
                // Temporary factory-data image in the application folder; it is written before
                // flashing and deleted afterwards.
                string path = Application.StartupPath + "\\module_flash.bin";

                // The module object is filled for the chosen input type first, then board version
                // and serial number are set. SaveToFile writes the values present at that moment,
                // so these steps must come before it.
                ELCOR3MODULY.Modul module = new ELCOR3MODULY.Modul(ELCOR3MODULY.Modul.TYP_MODULE_INFO.EXT1_Module);
                module.EXT1Const.Parameters(typ_ext1);
                // verDPS is shared static state. TEST_CPU later compares the low byte of the
                // ver_hw register with the value stored here, so the check is only meaningful
                // after this PROG call.
                verDPS = HeliosVER_DPS();
                // Uses += so the value set by Parameters is kept and combined with verDPS instead
                // of replaced.
                module.EXT1Const.fac_IdHwDps += verDPS;            // verze DPS
                // Convert.ToUInt32 throws FormatException for empty or non-numeric text and
                // OverflowException for negative or too large numbers. A bad serial in txtVyrC
                // therefore stops the test before anything is flashed.
                module.EXT1Const.fac_VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);

                module.SaveToFile(path);

                // PROG sets the tester up itself: all multiplexers on Su, BIN 0x0001 with load
                // 3.6, then after 100 ms BIN 0x0811 and a 200 ms pause before the programmer is
                // initialised.
                MUXNastav(Tester.MUX0.Su, Tester.MUX1.Su, Tester.MUX2.Su, Tester.MUX3.Su, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Su);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0x0001);
                ZNastav(3.6);
                wait.ms(100);

                BINNastav(0x0811);
                wait.ms(200);
                // Flashing order: initialise the programmer for the named EFM32 part, erase, write
                // the loader, then the application, then the saved data image at the address the
                // module object reports. After that, boot is disabled and the CPU is started.
                USBFLASHPROEFM.USBFlashProEFM.Inic("EFM32JG1B100F128GM32", true);
                USBFLASHPROEFM.USBFlashProEFM.ErasePages();
                USBFLASHPROEFM.USBFlashProEFM.Prog_file_s32(Application.StartupPath + GetPath("PROG_LOADER"));
                USBFLASHPROEFM.USBFlashProEFM.Prog_file_s32(Application.StartupPath + GetPath("PROG_SW"));
                USBFLASHPROEFM.USBFlashProEFM.Prog_file(path, module.GetFlashAddr());
                USBFLASHPROEFM.USBFlashProEFM.BootDisable();
                USBFLASHPROEFM.USBFlashProEFM.Run();

                // Gives the started firmware 3 s before the file is deleted and the tester idled.
                // If any flashing call throws, neither the deletion nor OdpojSignal is reached.
                wait.ms(3000);
                System.IO.File.Delete(path);
                OdpojSignal();
            }

            /// <summary>
            /// Flashes the module as NAMUR, then takes a fixed sequence of averaged readings and
            /// stores each one under both its _MIN and _MAX name. Later steps rely on coil states
            /// and route settings made earlier in the same run, so the order of the blocks cannot
            /// be changed freely.
            /// </summary>
            static void R47_55_MIN()
            {
                MUXNastav(Tester.MUX0.Su, Tester.MUX1.Su, Tester.MUX2.Su, Tester.MUX3.Su, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Su);              // MUX nast podle tabulky
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);                                                               // DMUX nast podle tabulky
                BINNastav(0x0001);                                                                                // Uspani testeru
                MNastav(Tester.MERVST.Ri_pol, 0);
                ZNastav(3.6);                                           
                wait.ms(100);

                BINNastav(0x0811);                                                                                // zap tvo mod + 0V5
                wait.ms(200);                                                                                     // zap tvo mod + 0V5

                // PROG repeats the power-up just done here and ends with OdpojSignal, so the
                // tester is idle when the first measuring route is set up.
                PROG(ELCOR3MODULY.Modul.T_EXT1_Const.TYP_EXT1_INFO.NAMUR);

                MUXNastav(Tester.MUX0.Su, Tester.MUX1.Rz, Tester.MUX2.N, Tester.MUX3.C, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Su);
                DMUXNastav(0, 0, 0, 5, 0, 0, 0, 0);

                BINNastav(0x0001);
                MNastav(Tester.MERVST.Uo_pol, 0);
                ZNastav(3.6);
           
                wait.ms(500);      // ustaleni napeti
                
                double prud,prd1,prd2;

                // First reading, taken with Uo_pol on the N/C route; it becomes the numerator of
                // the R47_55 value.
                CtiPrumer(out prd1, 100, 500);

                MUXNastav(Tester.MUX0.Su, Tester.MUX1.Rz, Tester.MUX2.L, Tester.MUX3.Z, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Su);
                DMUXNastav(0, 0, 3, 5, 0, 0, 0, 0);

                BINNastav(0x0001);
                MNastav(Tester.MERVST.Ri_pol, 0);
                ZNastav(3.6);
                wait.ms(500);      // ustaleni napeti

                CtiPrumer(out prd2, 100, 500);

                // prud is the second reading divided by 330, and the stored value is prd1 / prud,
                // i.e. prd1 * 330 / prd2. Example: prd1 = 2 and prd2 = 3.3 give prud = 0.01 and a
                // result of 200. A zero second reading makes prud 0, and the double division
                // yields infinity or NaN, which is stored as text rather than raising an error.
                prud = (prd2 / 330);

                prd1 = prd1 / prud;
            
                // Values are turned into text with ToString, so the decimal separator follows the
                // current culture.
                frm.Uloz_do_table("R47_55_MIN", prd1.ToString(), 2);           
                frm.Uloz_do_table("R47_55_MAX", prd1.ToString(), 2); 

                //Varta

                MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.Su, Tester.MUX3.Su, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Su);
                // The communication route with BIN 0x0011 powers the module for the Modbus part.
                // The 2 s wait comes before the first Modbus write.
                DMUXNastav(7, 7, 0, 0, 0, 0, 0, 0);
                BINNastav(0x0011);
                MNastav(Tester.MERVST.Ri_pol, 0);
                ZNastav(3.6);

                wait.ms(2000);      // ustaleni napeti

                // Enables writing to the service section with 0x0176, the same number as
                // regCPU.heslo. The coil writes below follow after a 500 ms pause.
                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 0x0176, MODBUS.SECTION.Servisni, 3);
                wait.ms(500);

                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.ZapVypTestMod, true, 3); //zapneme testovaci mod
                wait.ms(500);
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.Zap_5V, false, 3);//5V vyp
                wait.ms(500);

                // From here only the meter selection changes, from Up_pol to Ri_pol, without
                // touching the route. MEN_IVST and MEN_UVYST therefore come from the same load
                // setting of 3.6, 3.3.
                MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.Z, Tester.MUX3.C, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Su);
                DMUXNastav(7, 7, 4, 0, 0, 0, 0, 0);
                BINNastav(0x0411);
                MNastav(Tester.MERVST.Up_pol, 0);
                ZNastav(3.6, 3.3);                                                                                // úbytek na int.odporu 0,6V + 10% na dráze (3,6V*10%)
                
                wait.ms(1000);                                                                                    // ustaleni napeti

                CtiPrumer(out prd1, 100, 500);                                                                    // cteni hod napeti s prum 
           
                frm.Uloz_do_table("MEN_IVST_MIN", prd1.ToString(), 2);        
                frm.Uloz_do_table("MEN_IVST_MAX", prd1.ToString(), 2);        

                MNastav(Tester.MERVST.Ri_pol, 0);
 
                wait.ms(500);      // ustaleni napeti

                CtiPrumer(out prd1, 100, 500);   
           
                frm.Uloz_do_table("MEN_UVYST_MIN", prd1.ToString(), 2);          
                frm.Uloz_do_table("MEN_UVYST_MAX", prd1.ToString(), 2);          

                // 5 mA block: MUX7 on Ruv, BIN 0x0451 and load 1.8. The Ri_pol reading is kept in
                // i1 and stored as MEN_UVST_5MA; the Up_pol reading that follows is kept in i2 as
                // MEN_IVST_5MA.
                MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.Su, Tester.MUX3.C, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Ruv);
                DMUXNastav(7, 7, 0, 0, 0, 0, 0, 4);
                BINNastav(0x0451);
                MNastav(Tester.MERVST.Ri_pol, 0);
                ZNastav(3.6, 1.8);                                                                                // R=180 pro 5mA
                
                wait.ms(1000);                                                                                    // ustaleni napeti

                CtiPrumer(out prd1, 100, 500);                                                 
                double i1 = prd1;
                
                frm.Uloz_do_table("MEN_UVST_5MA_MIN", prd1.ToString(), 2);      
                frm.Uloz_do_table("MEN_UVST_5MA_MAX", prd1.ToString(), 2);      

                MNastav(Tester.MERVST.Up_pol, 0);
                wait.ms(500);      // ustaleni napeti

                CtiPrumer(out prd1, 100, 500);                                                 
                double i2 = prd1;

                frm.Uloz_do_table("MEN_IVST_5MA_MIN", prd1.ToString(), 2);      
                frm.Uloz_do_table("MEN_IVST_5MA_MAX", prd1.ToString(), 2);      
      
                // The route goes back to the MEN_UVYST one without setting BIN or the load again,
                // so BIN 0x0451 and load 1.8 stay in force. This reading is kept in v1.
                MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.Z, Tester.MUX3.C, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Su);
                DMUXNastav(7, 7, 4, 0, 0, 0, 0, 0);
                
                MNastav(Tester.MERVST.Ri_pol, 0);
                wait.ms(500);      // ustaleni napeti

                CtiPrumer(out prd1, 100, 500);                                                 
                double v1 = prd1;

                frm.Uloz_do_table("MEN_UVYST_5MA_MIN", prd1.ToString(), 2);      
                frm.Uloz_do_table("MEN_UVYST_5MA_MAX", prd1.ToString(), 2);      
            
                // MEN_UCIN_5MA is v1 squared, divided by 1500, divided by (i1 * i2), times 100.
                // Example: v1 = 3, i1 = 2, i2 = 3 give 9 / 1500 = 0.006, divided by 6 = 0.001,
                // times 100 = 0.1. A zero i1 or i2 gives infinity or NaN instead of an exception.
                prd1 = v1 * v1/1500 / (i1 * i2) * 100;

                frm.Uloz_do_table("MEN_UCIN_5MA_MIN", prd1.ToString(), 2);      
                frm.Uloz_do_table("MEN_UCIN_5MA_MAX", prd1.ToString(), 2);      

                // 10 mA block: the same steps as the 5 mA block with BIN 0x04D1 and load 2.7. i1,
                // i2 and v1 are overwritten with the new readings.
                MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.Su, Tester.MUX3.C, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Ruv);
                DMUXNastav(7, 7, 0, 0, 0, 0, 0, 4);
                BINNastav(0x04D1);
                MNastav(Tester.MERVST.Ri_pol, 0);
                ZNastav(3.6, 2.7);
                
                wait.ms(1000);                                                                                    // ustaleni napeti

                CtiPrumer(out prd1, 100, 500);                                                 
                 i1 = prd1;
                
                frm.Uloz_do_table("MEN_UVST_10MA_MIN", prd1.ToString(), 2);      
                frm.Uloz_do_table("MEN_UVST_10MA_MAX", prd1.ToString(), 2);      

                MNastav(Tester.MERVST.Up_pol, 0);
                wait.ms(500);      // ustaleni napeti

                CtiPrumer(out prd1, 100, 500);                                                 
                 i2 = prd1;

                frm.Uloz_do_table("MEN_IVST_10MA_MIN", prd1.ToString(), 2);      
                frm.Uloz_do_table("MEN_IVST_10MA_MAX", prd1.ToString(), 2);      

                MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.Z, Tester.MUX3.C, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Su);
                DMUXNastav(7, 7, 4, 0, 0, 0, 0, 0);
                
                MNastav(Tester.MERVST.Ri_pol, 0);
                wait.ms(500);      // ustaleni napeti

                CtiPrumer(out prd1, 100, 500);                                                 
                v1 = prd1;

                frm.Uloz_do_table("MEN_UVYST_10MA_MIN", prd1.ToString(), 2);      
                frm.Uloz_do_table("MEN_UVYST_10MA_MAX", prd1.ToString(), 2);      

                    // Same formula as for 5 mA with 750 in place of 1500. For example, v1 = 3, i1
                    // = 2, i2 = 3 give 9 / 750 = 0.012, divided by 6 = 0.002, times 100 = 0.2.
                    prd1 = v1 * v1 / (750) / (i1 * i2) * 100;

                frm.Uloz_do_table("MEN_UCIN_10MA_MIN", prd1.ToString(), 2);      
                frm.Uloz_do_table("MEN_UCIN_10MA_MAX", prd1.ToString(), 2);      


                //DO1
     
                MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.Su, Tester.MUX3.C, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Ruv);
                DMUXNastav(7, 7, 0, 0, 0, 0, 0, 4);
                // BIN 0x0D1 and load 0.0. Service writing and test mode are requested again, and
                // the Zap_5V, DI1_ON and DI2_ON coils are all set off, so the first Q6, Q8 and Q9
                // readings are taken with those coils off.
                BINNastav(0x0D1);
                MNastav(Tester.MERVST.Ri_pol, 0);
                ZNastav(3.6, 0.0);                                                                               
                
                wait.ms(100);                                                                                     // ustaleni napeti

                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 0x0176, MODBUS.SECTION.Servisni, 3);
                wait.ms(500);


                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.ZapVypTestMod, true, 3); //Tvovaci mod zap
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.Zap_5V, false, 3);//5V vyp
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.DI1_ON, false, 2);//zac cit do1
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.DI2_ON, false, 2);//zac cit do2
                
                wait.ms(500);                                                                                    // Tvr.mod

                // BIN is raised to 0x1D1 for 500 ms and dropped back to 0x0D1 before the OFF
                // reading. The same pulse, held for 1 s, is repeated before LOAD_EN_OFF.
                BINNastav(0x1D1);
                wait.ms(500);     

                BINNastav(0x0D1);
                wait.ms(1000);                                                                                    // Tvr.mod

                CtiPrumer(out prd1, 100, 500);
                frm.Uloz_do_table("Q6_Q6_OFF_MIN", prd1.ToString(), 2);      
                frm.Uloz_do_table("Q6_Q6_OFF_MAX", prd1.ToString(), 2);      

                // Switching the Zap_5V coil on is the only change between the Q6_Q6_OFF and
                // Q6_Q6_ON readings.
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.Zap_5V, true, 10);
                wait.ms(500);

                CtiPrumer(out prd1, 100, 500);                                                 
                frm.Uloz_do_table("Q6_Q6_ON_MIN", prd1.ToString(), 2);      
                frm.Uloz_do_table("Q6_Q6_ON_MAX", prd1.ToString(), 2);      

                // MUX6 on I0, with its demultiplexer on 6, adds the LOAD_EN route. The 5V coil
                // stays on from the previous step.
                MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.Su, Tester.MUX3.C, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.I0, Tester.MUX7.Ruv);
                DMUXNastav(7, 7, 0, 0, 0, 0, 6, 4);

                wait.ms(500);                                                                                    // Tvr.mod

                BINNastav(0x1D1);
                wait.ms(1000);     

                BINNastav(0x0D1);
                wait.ms(1000);                                                                                   

                CtiPrumer(out prd1, 100, 500);                                                 
                frm.Uloz_do_table("LOAD_EN_OFF_MIN", prd1.ToString(), 2);      
                frm.Uloz_do_table("LOAD_EN_OFF_MAX", prd1.ToString(), 2);      

                MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.Su, Tester.MUX3.C, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Ruv);
                // MUX6 returns to Su, and the last demultiplexer selects 2 for Q8 and later 3 for
                // Q9. Each ON reading follows its matching coil being switched on: DI1_ON for Q8,
                // DI2_ON for Q9.
                DMUXNastav(7, 7, 0, 0, 0, 0, 0, 2);

                wait.ms(500);                                                                                    // Tvr.mod
     
                CtiPrumer(out prd1, 100, 500);                                                 
                frm.Uloz_do_table("Q8_Q8_OFF_MIN", prd1.ToString(), 2);      
                frm.Uloz_do_table("Q8_Q8_OFF_MAX", prd1.ToString(), 2);  
  
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.DI1_ON, true, 2);//zac cit do1
                wait.ms(500);

                CtiPrumer(out prd1, 100, 500);                                                 
                frm.Uloz_do_table("Q8_Q8_ON_MIN", prd1.ToString(), 2);      
                frm.Uloz_do_table("Q8_Q8_ON_MAX", prd1.ToString(), 2);  

                MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.Su, Tester.MUX3.C, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Ruv);
                DMUXNastav(7, 7, 0, 0, 0, 0, 0, 3);

                wait.ms(500);                                                                                    // Tvr.mod

                CtiPrumer(out prd1, 100, 500);                                                 
                frm.Uloz_do_table("Q9_Q9_OFF_MIN", prd1.ToString(), 2);      
                frm.Uloz_do_table("Q9_Q9_OFF_MAX", prd1.ToString(), 2);      

                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.DI2_ON, true, 2);//zac cit do2
                wait.ms(500);

                CtiPrumer(out prd1, 100, 500);                                                 
                frm.Uloz_do_table("Q9_Q9_ON_MIN", prd1.ToString(), 2);      
                frm.Uloz_do_table("Q9_Q9_ON_MAX", prd1.ToString(), 2);      

                MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.Su, Tester.MUX3.N4, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Rc20);
                // The dU readings use Uo_pol, with MUX7 on Rc20 for Q6, Q8 and Q9 and back on Su
                // for dU_R47_55. The Zap_5V, DI1_ON and DI2_ON coils are still on from the steps
                // above, since nothing switches them off before OdpojSignal.
                DMUXNastav(7, 7, 0, 5, 0, 0, 0, 4);
            
                MNastav(Tester.MERVST.Uo_pol, 0);
 
                 wait.ms(500);                                                                                    // ustaleni napeti

                 CtiPrumer(out prd1, 100, 500);                                                 
                 frm.Uloz_do_table("dU_Q6_MIN", prd1.ToString(), 2);      
                 frm.Uloz_do_table("dU_Q6_MAX", prd1.ToString(), 2);  

                 MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.N, Tester.MUX3.Su, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Rc20);
                 DMUXNastav(7, 7, 4, 0, 0, 0, 0, 2);
                 MNastav(Tester.MERVST.Uo_pol, 0);

                wait.ms(500);      // ustaleni napeti
                CtiPrumer(out prd1, 100, 500);                                                 
                frm.Uloz_do_table("dU_Q8_MIN", prd1.ToString(), 2);      
                frm.Uloz_do_table("dU_Q8_MAX", prd1.ToString(), 2);  


                MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.N, Tester.MUX3.Su, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Rc20);
                DMUXNastav(7, 7, 4, 0, 0, 0, 0, 3);
                MNastav(Tester.MERVST.Uo_pol, 0);
                
                wait.ms(500);      // ustaleni napeti
                CtiPrumer(out prd1, 100, 500);                                                 
                frm.Uloz_do_table("dU_Q9_MIN", prd1.ToString(), 2);      
                frm.Uloz_do_table("dU_Q9_MAX", prd1.ToString(), 2);  

                MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.N, Tester.MUX3.C, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Su);
                DMUXNastav(7, 7, 0, 5, 0, 0, 0, 3);
                MNastav(Tester.MERVST.Uo_pol, 0);
                
                wait.ms(500);      // ustaleni napeti
                CtiPrumer(out prd1, 100, 500);                                                 
                frm.Uloz_do_table("dU_R47_55_MIN", prd1.ToString(), 2);      
                frm.Uloz_do_table("dU_R47_55_MAX", prd1.ToString(), 2);  

                OdpojSignal();
            }
             
            /// <summary>
            /// Flashes the module as NAMUR, then stores the VREF and IKL_NAM_PULZY readings from
            /// CtiPrumer. It also stores the contents of registers 0x192 and 0x198 for two input
            /// routings, and a 0x192 count scaled after a 2 s U20mA period.
            /// </summary>
            static void VREF_U19_MIN()
            {
                MUXNastav(Tester.MUX0.Su, Tester.MUX1.Su, Tester.MUX2.Su, Tester.MUX3.Su, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Su);              // MUX nast podle tabulky
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);                                                               // DMUX nast podle tabulky
                BINNastav(0x0001);                                                                                // Uspani testeru
                MNastav(Tester.MERVST.Ri_pol, 0);
                ZNastav(3.6);
                wait.ms(100);

                BINNastav(0x0811);                                                                                // zap tvo mod + 0V5
                wait.ms(200);                                                                                      // zap tvo mod + 0V5

                PROG(ELCOR3MODULY.Modul.T_EXT1_Const.TYP_EXT1_INFO.NAMUR);

                MUXNastav(Tester.MUX0.Su, Tester.MUX1.Su, Tester.MUX2.N, Tester.MUX3.C, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Su);
                DMUXNastav(0, 0, 5, 0, 0, 0, 0, 0);
                // BIN 0x0011 with load 0 and Uo_pol on the N/C route; 1 s settling before the
                // averaged read.
                BINNastav(0x0011);
                MNastav(Tester.MERVST.Uo_pol, 0);
                ZNastav(3.6, 0); 
                
                wait.ms(1000);
                
                double val;

                CtiPrumer(out val, 100, 500);

                frm.Uloz_do_table("VREF_U19_MIN", val.ToString(), 2);
                frm.Uloz_do_table("VREF_U19_MAX", val.ToString(), 2);

                // IKLID
                MUXNastav(Tester.MUX0.Su, Tester.MUX1.Su, Tester.MUX2.Su, Tester.MUX3.Su, Tester.MUX4.Su, Tester.MUX5.Su, Tester.MUX6.Su, Tester.MUX7.Su);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);                                                               // DMUX nast podle tabulky

                // Only the meter is switched to U5V, with all multiplexers on Su. BIN and the load
                // keep the values set for the VREF reading.
                MNastav(Tester.MERVST.U5V, 0);

                wait.ms(1000);
                CtiPrumer(out val, 100, 500);

                frm.Uloz_do_table("IKL_NAM_PULZY_MIN", val.ToString(), 2);
                frm.Uloz_do_table("IKL_NAM_PULZY_MAX", val.ToString(), 2);

                // DI1 15V
                MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.Zpovi, Tester.MUX3.Su, Tester.MUX4.Zpovi, Tester.MUX5.Ri_0, Tester.MUX6.Su, Tester.MUX7.Su);
                // In this first DI block MUX2 and MUX4 start on Zpovi and MUX5 on Ri_0. The second
                // block swaps MUX4 and MUX5.
                DMUXNastav(7, 7, 6, 0, 7, 7, 0, 0);                                                             

                BINNastav(0x0011);                                                                                // BIN zap napajeni DI1 
                MNastav(Tester.MERVST.Ri_pol, 0);                                                                 // m rezistor
                ZNastav(3.6, 0);                                                                                  // R 0
                wait.ms(100);
           
     
                // 0x192 and 0x198 are 402 and 408, the values of regCPU.DI1 and regCPU.DI2. They
                // are written in the factory section with 0x0176, the same number as regCPU.heslo.
                // This happens before MUX2 moves from Zpovi to Ri_0, and the registers are read 2
                // s after that switch, so the stored values come after the write.
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 0x0176, AdrModul, 0x192, MODBUS.SECTION.Tovarni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 0x0176, AdrModul, 0x198, MODBUS.SECTION.Tovarni, 2);
                wait.ms(100);

                MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.Ri_0, Tester.MUX3.Su, Tester.MUX4.Zpovi, Tester.MUX5.Ri_0, Tester.MUX6.Su, Tester.MUX7.Su);
                wait.ms(2000);                                                                                    // Tvr.mod

                MODBUS.Modbus.CtiRegModbus(usbC0, out val, AdrModul, 0x192, 2);
                
               
                frm.Uloz_do_table("DI1_PULZY_DI1", val.ToString(), 2);       
                
                MODBUS.Modbus.CtiRegModbus(usbC0, out val, AdrModul, 0x198, 2);
                frm.Uloz_do_table("DI2_PULZY_DI1", val.ToString(), 2);       

                // Same sequence with MUX4 on Ri_0 and MUX5 on Zpovi; the readings go to the _DI2
                // names.
                MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.Zpovi, Tester.MUX3.Su, Tester.MUX4.Ri_0, Tester.MUX5.Zpovi, Tester.MUX6.Su, Tester.MUX7.Su);
                DMUXNastav(7, 7, 6, 0, 7, 7, 0, 0);

                BINNastav(0x0011);                                                                                // BIN zap napajeni DI1 
                MNastav(Tester.MERVST.Ri_pol, 0);                                                                 // m rezistor
                ZNastav(3.6, 0);                                                                                  // R 0
                wait.ms(100);


                MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 0x0176, AdrModul, 0x192, MODBUS.SECTION.Tovarni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 0x0176, AdrModul, 0x198, MODBUS.SECTION.Tovarni, 2);
                wait.ms(100);

                MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.Ri_0, Tester.MUX3.Su, Tester.MUX4.Ri_0, Tester.MUX5.Zpovi, Tester.MUX6.Su, Tester.MUX7.Su);
                wait.ms(2000);

                MODBUS.Modbus.CtiRegModbus(usbC0, out val, AdrModul, 0x192, 2);
                frm.Uloz_do_table("DI1_PULZY_DI2", val.ToString(), 2);          
                
                MODBUS.Modbus.CtiRegModbus(usbC0, out val, AdrModul, 0x198, 2);
                frm.Uloz_do_table("DI2_PULZY_DI2", val.ToString(), 2);       



                // DI1 start
                MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.Su, Tester.MUX3.Su, Tester.MUX4.Zpovi, Tester.MUX5.Ri_0, Tester.MUX6.Su, Tester.MUX7.Su);
                DMUXNastav(7, 7, 0, 0, 7, 7, 0, 0);

                // BIN 0x0013 here instead of 0x0011, and only register 0x192 is written before the
                // U20mA period.
                BINNastav(0x0013);                                                                                // BIN zap napajeni DI1 
                MNastav(Tester.MERVST.Ri_pol, 0);                                                                 // m rezistor
                ZNastav(3.6, 0);                                                                                  // R 0
                wait.ms(1000);


                MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 0x0176, AdrModul, 0x192, MODBUS.SECTION.Tovarni, 2);
                wait.ms(100);

                // For 2 s MUX0 is on U20mA, MUX1 on Su and the first demultiplexer on 6. Then the
                // U/Ril route with 7, 7 is restored, and the register is read 100 ms later.
                MUXNastav(Tester.MUX0.U20mA, Tester.MUX1.Su, Tester.MUX2.Su, Tester.MUX3.Su, Tester.MUX4.Zpovi, Tester.MUX5.Ri_0, Tester.MUX6.Su, Tester.MUX7.Su);
                DMUXNastav(6, 0, 0, 0, 7, 7, 0, 0);                                                          // U20mA

                wait.ms(2000);      // ustaleni napeti

                MUXNastav(Tester.MUX0.U, Tester.MUX1.Ril, Tester.MUX2.Su, Tester.MUX3.Su, Tester.MUX4.Zpovi, Tester.MUX5.Ri_0, Tester.MUX6.Su, Tester.MUX7.Su);
                DMUXNastav(7, 7, 0, 0, 7, 7, 0, 0);

                wait.ms(100);      // ustaleni napeti

                MODBUS.Modbus.CtiRegModbus(usbC0, out val, AdrModul, 0x192, 2);
                // The value read is divided by 11000; e.g. a register value of 22000 is stored as
                // 2 under both PULZ_U16 names.
                val = val / 11000;

                frm.Uloz_do_table("PULZ_U16_MIN", val.ToString(), 2);
                frm.Uloz_do_table("PULZ_U16_MAX", val.ToString(), 2);

                OdpojSignal();
            }
             
            /// <summary>
            /// Flashes the module as NUMERIC_OUT when HF is set and as CNT_1CIN otherwise, then
            /// waits for Modbus communication. It checks the serial number and the hardware version
            /// that PROG wrote, and stores OK under TEST_CPU only if both match. A mismatch throws,
            /// which ends Parametry's loop after the tester is closed.
            /// </summary>
            static void TEST_CPU()
            {
                String sekce = "TEST_CPU";
                Int64 nacteno;
                
                PROG(HF ? ELCOR3MODULY.Modul.T_EXT1_Const.TYP_EXT1_INFO.NUMERIC_OUT : ELCOR3MODULY.Modul.T_EXT1_Const.TYP_EXT1_INFO.CNT_1CIN);

                NastavKomunikaci();
                // Register 0x0002, the same number as regCPU.vyr_c, is compared with txtVyrC
                // converted again, the text PROG wrote into fac_VyrobniCislo.
                MODBUS.Modbus.CtiRegModbus(usbC0, out nacteno, AdrModul, 0x0002, 2, 2);
               
                if (!(nacteno).Equals(Convert.ToUInt32(frm.txtVyrC.Text)))
                    throw new Exception("VYR_C DPS(" + (nacteno).ToString("0000000000") + ")");

                MODBUS.Modbus.CtiRegModbus(usbC0, out nacteno, AdrModul, regCPU.ver_hw, 1, 2);
   
                // Only the low byte of ver_hw is compared; e.g. a register value of 0x0203 gives 3
                // and matches verDPS 3.
                if (!((nacteno & 0xFF) == verDPS))
                    throw new Exception("ver_hw != " + verDPS.ToString());

                frm.Uloz_do_table(sekce, "OK");
            }

            /// <summary>
            /// Writes back the variant read from the plan before the loop: HF when HF is set, PLNA
            /// otherwise.
            /// </summary>
            static void VARIANT()
            {
                frm.Uloz_do_table("VARIANT", HF ? "HF" : "PLNA");
            }

            /// <summary>
            /// Register numbers for the module's Modbus calls. Only ver_hw and ver_sw are used by
            /// name here, while 0x0002, 0x0176, 0x192 and 0x198 appear as literals with the same
            /// values as vyr_c, heslo, DI1 and DI2.
            /// </summary>
            private struct regCPU
            {
                public const Byte ver_hw = 0;
                public const Byte ver_sw = 1;
                public const Byte vyr_c = 2;
                public const Byte konst_vstup_citace = 19;     // 4 regy
                public const Byte pretoc_citacu = 23;
                public const Byte stav_pocitadla_Vm = 199;
                public const Byte stav_pocitadla_Vc = 203;
                /// <summary>
                /// heslo is a UInt16 rather than a Byte because 0x176 (374) exceeds the Byte
                /// maximum of 255; the same holds for the DI and AIN numbers below.
                /// </summary>
                public const UInt16 heslo = 0x176;
                public const Byte status = 198;
                /// <summary>
                /// DI1 and DI2 are 6 apart, as are DI3 to DI8 (426 up to 456), while AIN1 and AIN2
                /// are adjacent.
                /// </summary>
                public const UInt16 DI1 = 402;
                public const UInt16 DI2 = 408;
                public const UInt16 DI3 = 426;
                public const UInt16 DI4 = 432;
                public const UInt16 DI5 = 438;
                public const UInt16 DI6 = 444;
                public const UInt16 DI7 = 450;
                public const UInt16 DI8 = 456;
                public const UInt16 AIN1 = 396;
                public const UInt16 AIN2 = 397;
            }
        }
       
        public static partial class elcor3_d_modemu_2G
        {

        }           

    }
}
