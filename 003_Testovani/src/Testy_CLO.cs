/*
 * Runs the CLO board test. Parametry takes the grid's data table, picks the rows to test, opens
 * the tester with one of two identifiers, and walks the rows. Each parameter name is sent to a
 * handler that measures a whole group of related values and writes them back with
 * frm.Uloz_do_table. The measuring handlers shown here set MUX/DMUX routing, BIN outputs, ZNastav
 * and the MNastav meter mode, wait for settling, read with MCti and end with OdpojSignal, so the
 * next handler starts from the same routing. A failed gate check throws, which ends the remaining
 * rows, and the finally block still closes the tester.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GenDB;
using USBFLASHPROEFM;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class CLO_d_proud_vystupu
        {

            const int repeatSwitch = 5;
            // Odstartuje testovaní DPS
            // všechny testy
            public static void Parametry()
            {
                System.Data.DataTable dtGridTable = (System.Data.DataTable)frm.grid.DataSource;

                // ReplaceFW takes the table by ref, so the rows are selected from whatever table
                // it leaves in dtGridTable; the cast above throws if the grid is not bound
                // directly to a DataTable.
                ReplaceFW(ref dtGridTable);


                try
                {


                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are tested.
                    // When it is hidden, the empty filter makes Select return every row of the
                    // table.
                    System.Data.DataRow[] foundRows = dtGridTable.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With nothing selected the method returns before Tester_Open, but the finally
                    // block still calls Tester_Close.
                    if (foundRows == null || foundRows.Length.Equals(0)) return;


                    // The tester identifier depends on the operation: OPERACE_TEST_PRISTROJE opens
                    // "PPZ406" and any other operation opens "PPZ342".
                    if (frm.id_operace_input == Testy.OPERACE_TEST_PRISTROJE)
                    {
                        Tester_Open("PPZ406", 10);
                    }
                    else
                    {
                        Tester_Open("PPZ342", 10);
                    }
                    foreach (System.Data.DataRow ro in foundRows)
                    {
                        string param = ro["PARAMETR"].ToString();

                        // Many names map to one handler that measures and stores the whole group.
                        // For example, the rows KALIBZ0P_5V, Iklid_L20_MIN through U_VCC_TP1_MAX
                        // all run KALIBZ0P_5V. A row is passed over when its name is empty or
                        // Namereno already returns a non-empty value for it.
                        if (string.IsNullOrEmpty(param) || !string.IsNullOrEmpty(Namereno(param))) continue;
                        frm.Blikej_gridem(param);
                        switch (param)
                        {

                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                continue;
                            // VER_DPS is a gate: CheckVerDps throws on failure, and no later row
                            // is measured.
                            case "VER_DPS":
                                CheckVerDps();
                                continue;
                            // The ON and OFF handlers each prompt the operator to move the switch
                            // before measuring. The MIN and MAX rows of each pair receive one
                            // shared reading.
                            case "U_SW_ON_MIN":
                            case "U_SW_ON_MAX":
                                U_SW_ON_MIN();
                                continue;
                            case "U_SW_OFF_MIN":
                            case "U_SW_OFF_MAX":
                                U_SW_OFF_MIN();
                                continue;

                            case "KALIBZ0P_5V":
                            case "Iklid_L20_MIN":
                            case "Iklid_L20_MAX":
                            case "U_VCC_TP1_MIN":
                            case "U_VCC_TP1_MAX":
                                KALIBZ0P_5V();
                                continue;

                            // All three programming rows run the same PROG call, which stores one
                            // programmer result for each of them.
                            case "PROG_LOADER":
                            case "PROG_SW":
                            case "INIC_CPU":
                                PROG();
                                continue;

                            case "KALIBZ1P_3V":
                            case "I_IN_OFF_3V_MIN":
                            case "I_IN_OFF_3V_MAX":
                            case "U_TP21_3V_MIN":
                            case "U_TP21_3V_MAX":
                            case "U_TP16_3V_MIN":
                            case "U_TP16_3V_MAX":
                            case "U_TP17_3V_MIN":
                            case "U_TP17_3V_MAX":
                            case "I_IN_ON_3V_MIN":
                            case "I_IN_ON_3V_MAX":
                            case "U_TP17_3V_ON_MIN":
                            case "U_TP17_3V_ON_MAX":
                                KALIBZ1P_3V();
                                continue;

                            case "KALIBZ1P_15V":
                            case "I_IN_OFF_15V_MIN":
                            case "I_IN_OFF_15V_MAX":
                            case "I_IN_ON_15V_MIN":
                            case "I_IN_ON_15V_MAX":
                            case "U_TP21_15V_MIN":
                            case "U_TP21_15V_MAX":
                            case "U_TP16_15V_MIN":
                            case "U_TP16_15V_MAX":

                                KALIBZ1P_15V();
                                continue;

                            case "I_Z2N_15V_MIN":
                            case "I_Z2N_15V_MAX":
                                I_Z2N_15V_MIN();
                                continue;

                            case "KALIBZ0P_40V":
                            case "I_L20_40V_MIN":
                            case "I_L20_40V_MAX":
                            case "U_TP1_MIN":
                            case "U_TP1_MAX":
                                KALIBZ0P_40V();
                                continue;

                            case "U_LED_ERROR_MIN":
                            case "U_LED_ERROR_MAX":
                            case "U_LED_DATA_MIN":
                            case "U_LED_DATA_MAX":
                                U_LED_ERROR_MIN();
                                continue;


                            case "R16_MIN":
                            case "R16_MAX":
                                R16_MIN();
                                continue;

                            case "I_L20_10mA_MIN":
                            case "I_L20_10mA_MAX":
                            case "I_L20_20mA_MIN":
                            case "I_L20_20mA_MAX":
                                I_L20_10mA_MIN();
                                continue;

                            case "CLO_I_klid_L20_MIN":
                            case "CLO_I_klid_L20_MAX":
                            case "CLO_U_TP1_MIN":
                            case "CLO_U_TP1_MAX":
                            case "CLO_I_IN_MIN":
                            case "CLO_I_IN_MAX":
                            case "CLO_U_TP16_MIN":
                            case "CLO_U_TP16_MAX":
                            case "CLO_U_LED_PWR_MIN":
                            case "CLO_U_LED_PWR_MAX":
                            case "CLO_L20_5mA_MIN":
                            case "CLO_L20_5mA_MAX":
                            case "CLO_L20_15mA_MIN":
                            case "CLO_L20_15mA_MAX":
                            case "CLO_TEST_LED":
                                CLO_I_klid_L20_MIN();
                                continue;
                            // Names with no case here run nothing and stay unmeasured.
                            default:
                                continue;
                        }

                    }
                }
                finally
                {
                    // Runs on normal completion, on the empty-selection return and when a handler
                    // throws, so the tester is closed in each case.
                    Tester_Close();
                }
            }

            /// <summary>
            /// Runs the VER_DPS measurement, then throws when Stav reports it failed. The exception
            /// leaves Parametry's loop, so the test stops after the tester is closed.
            /// </summary>
            private static void CheckVerDps()
            {
                VER_DPS();
                if (!Stav("VER_DPS")) { throw new Exception("Nelze pokračovat v měření"); }
            }

            /// <summary>
            /// Returns the tester to the rest state used at the end of the measuring handlers. BIN
            /// outputs are cleared, ZNastav is set to (0, 0), every MUX is open except MUX6 on
            /// SW_TP12, and all DMUX channels are 0. The monitor line reports the supply as off,
            /// and the 200 ms wait gives the switching time to settle.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(Tester.MUX0.SW_OTEV, Tester.MUX1.SW_OTEV, Tester.MUX2.SW_OTEV, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_OTEV, Tester.MUX6.SW_TP12, Tester.MUX7.SW_OTEV);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");

                wait.ms(200);

            }



            /// <summary>
            /// Operator-assisted measurement with at most five readings. After the prompt, each
            /// pass applies ZNastav(10, 0) and IN_I_ON, switches the meter to IOK, waits 2 s, lets
            /// the operator stop via DotazStopTest, reads, and records the value for both rows. The
            /// loop ends once Stav is true for both rows, or after the fifth reading.
            /// </summary>
            private static void U_SW_ON_MIN()
            {
                string param = "U_SW_ON_MIN";
                double result = 0;
                int iterace = 5;

                DB.Zahraj(DB.TypHlasky.Hlaska);
                frm.textBoxResult.Text = "Přepni přepínač do ON";
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Hlaska); frm.CyklujImage("DipE3_ON_90R.bmp", "DipE3_ON_90R.bmp");
                frm.pictureBoxVysledek.Visible = true;

                while (!(Stav(param) && Stav(param + "_MAX")))
                {
                    ZNastav(10, 0);
                    BINNastav(Tester.BINPIN.IN_I_ON, true);
                    MNastav(Tester.MERVST.IOK, 0);
                    Testy.wait.ms(2000);
                    frm.DotazStopTest();
                    MCti(out result);
                    wait.ms(200);


                    // Each pass's reading goes through UlozNamereno before the while condition
                    // tests Stav again. Only the last reading is written with Uloz_do_table after
                    // the loop.
                    frm.UlozNamereno(param, result.ToString(), 2);
                    frm.UlozNamereno(param + "_MAX", result.ToString(), 2);

                    // Trace: iterace goes 5→4→3→2→1 over four failing passes. On the fifth pass
                    // iterace == 1, so the loop breaks and skips the in-loop disconnect and the 1
                    // s pause that separate the tries.
                    if (iterace == 1)
                    {
                        break;
                    }
                    iterace--;
                    OdpojSignal();
                    Testy.wait.ms(1000);

                }

                frm.textBoxResult.Text = "";
                frm.pictureBoxVysledek.Visible = false;
                // result holds the last reading taken, whether that reading passed or the tries
                // ran out.
                frm.Uloz_do_table(param, result.ToString(), 2);
                frm.Uloz_do_table(param + "_MAX", result.ToString(), 2);

                OdpojSignal();

            }

            /// <summary>
            /// Same electrical setup and retry loop as U_SW_ON_MIN, with the operator told to set
            /// the switch to OFF. Only the prompt, the picture and the stored row names differ.
            /// </summary>
            private static void U_SW_OFF_MIN()
            {
                string param = "U_SW_OFF_MIN";
                double result = 0; int iterace = 5;

                DB.Zahraj(DB.TypHlasky.Hlaska);
                frm.textBoxResult.Text = "Přepni přepínač do OFF";
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Hlaska);
                frm.CyklujImage("DipE3_OFF_90R.bmp", "DipE3_OFF_90R.bmp");
                frm.pictureBoxVysledek.Visible = true;

                while (!(Stav(param) && Stav(param + "_MAX")))
                {
                    ZNastav(10, 0);
                    BINNastav(Tester.BINPIN.IN_I_ON, true);
                    MNastav(Tester.MERVST.IOK, 0);
                    Testy.wait.ms(2000);
                    frm.DotazStopTest();
                    MCti(out result);
                    wait.ms(200);

                    frm.UlozNamereno(param, result.ToString(), 2);
                    frm.UlozNamereno(param + "_MAX", result.ToString(), 2);
                    if (iterace == 1)
                    {
                        break;
                    }
                    iterace--;
                    OdpojSignal();
                    Testy.wait.ms(1000);

                }
                frm.textBoxResult.Text = "";

                frm.pictureBoxVysledek.Visible = false;
                frm.Uloz_do_table(param, result.ToString(), 2);
                frm.Uloz_do_table(param + "_MAX", result.ToString(), 2);
                OdpojSignal();
            }

            private static void KALIBZ0P_5V()
            {
                //Kalibrace
                string param = "KALIBZ0P_5V";
                // Calibration routing puts MUX0 on SW_VCC and DMUX channel 0 at 7, with ZNastav(5,
                // 0) and the meter in MERR. KalibZ0q(5, 0.2) runs after a 1 s settle, and its
                // return value is stored as KALIBZ0P_5V with no pass check.
                MUXNastav(Tester.MUX0.SW_VCC, Tester.MUX1.SW_OTEV, Tester.MUX2.SW_OTEV, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_OTEV, Tester.MUX6.SW_TP12, Tester.MUX7.SW_OTEV);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0);
                ZNastav(5, 0);
                MNastav(Tester.MERVST.MERR, 0);
                Testy.wait.ms(1000);
                var result = KalibZ0q(5, 0.2);
                // ZNastav(5, 0) is applied again after calibration, before the current reading.
                ZNastav(5, 0);

                frm.Uloz_do_table(param, result.ToString(), 3);

                //Iklid
                param = "Iklid_L20_MIN";
                // Quiescent current: IN_I_ON is switched on, the meter goes to IOK, and the
                // reading follows a 2 s wait. If either Iklid row fails, the method throws and
                // skips the VCC step.
                BINNastav(Tester.BINPIN.IN_I_ON, true);
                MNastav(Tester.MERVST.IOK, 0);
                Testy.wait.ms(2000);
                MCti(out result);
                frm.Uloz_do_table(param, result.ToString(), 2);
                frm.Uloz_do_table(param + "_MAX", result.ToString(), 2);
                if (!(Stav(param) && Stav(param + "_MAX"))) throw new Exception("Nelze pokračovat v měření");

                //Napětí VCC
                param = "U_VCC_TP1_MIN";
                // Same MUX routing as the calibration. DMUX changes to (2,0,0,0,0,0,7,0) and the
                // meter returns from IOK to MERR, with only 100 ms to settle.
                MUXNastav(Tester.MUX0.SW_VCC, Tester.MUX1.SW_OTEV, Tester.MUX2.SW_OTEV, Tester.MUX3.SW_OTEV, Tester.MUX4.SW_OTEV, Tester.MUX5.SW_OTEV, Tester.MUX6.SW_TP12, Tester.MUX7.SW_OTEV);
                DMUXNastav(2, 0, 0, 0, 0, 0, 7, 0);
                MNastav(Tester.MERVST.MERR, 0);
                wait.ms(100);
                MCti(out result);
                frm.Uloz_do_table(param, result.ToString(), 2);
                frm.Uloz_do_table(param + "_MAX", result.ToString(), 2);
                if (!(Stav(param) && Stav(param + "_MAX"))) throw new Exception("Nelze pokračovat v měření");
                // Reached only when both gates pass.
                OdpojSignal();
            }



            /// <summary>
            /// Builds a module data file, powers the board and enables programming, erases the
            /// chip, then flashes two image files followed by the module data. Boot is then
            /// disabled, the program is started, and the one programmer result is stored in three
            /// rows.
            /// </summary>
            private static void PROG()
            {
                string param = "PROG_LOADER";
                
                // The module data file is written next to the executable and deleted after
                // programming.
                string path = Application.StartupPath + "\\module_flash.bin";
                ELCOR3MODULY.Modul modul = new ELCOR3MODULY.Modul(ELCOR3MODULY.Modul.TYP_MODULE_INFO.CLO_Module);
                // += adds HeliosVER_DPS() to the value fac_IdHwDps has after the Modul constructor
                // for the CLO type.
                modul.CLOConst.fac_IdHwDps += HeliosVER_DPS();

                // Convert.ToUInt32 throws for text that is not a whole number in 0..4294967295,
                // for example empty text or "-1". That happens before the file is saved or
                // anything is flashed.
                modul.CLOConst.fac_VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
                modul.SaveToFile(path);


                #region nastav a spust proc
                // Power-up order: ZNastav(5, 0) and IN_I_ON, 1 s, then PROG_EN, 1 s, and only then
                // programmer initialisation with the chip name and page erase.
                ZNastav(5, 0);
                BINNastav(Tester.BINPIN.IN_I_ON, true);

                Testy.wait.ms(1000);
                BINNastav(Tester.BINPIN.PROG_EN, true);
                Testy.wait.ms(1000);
                USBFlashProEFM.Inic("EFM32JG1B100F128GM32", true);
                USBFlashProEFM.ErasePages();
                // Takes the firmware files from the PROG_LOADER grid row and the one after it, so
                // those two rows must stay next to each other, in this order.
                frm.Blikej_gridem(param);
                // The PATH cell is appended directly to StartupPath with no separator, so its
                // value must start with a backslash. An empty cell Value makes ToString throw.
                USBFlashProEFM.Prog_file_s32(Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString());
                USBFlashProEFM.Prog_file_s32(Application.StartupPath + frm.grid.Rows[frm.idRowGrid + 1].Cells["PATH"].Value.ToString());
                // The module data goes last, at the address GetFlashAddr reports for this module
                // type.
                USBFlashProEFM.Prog_file(path, modul.GetFlashAddr());
                USBFlashProEFM.BootDisable();
                USBFlashProEFM.Run();

                // The board runs for 3 s before the temporary file is deleted and the signals are
                // disconnected.
                Testy.wait.ms(3000);
                System.IO.File.Delete(path);
                #endregion
                
                OdpojSignal();
                // OK() is called once per row, and its result fills PROG_LOADER, PROG_SW and
                // INIC_CPU alike. These rows are therefore not judged separately.
                frm.Uloz_do_table(param, USBFlashProEFM.OK());
                frm.Uloz_do_table("PROG_SW", USBFlashProEFM.OK());
                frm.Uloz_do_table("INIC_CPU", USBFlashProEFM.OK());
                
            }


        }


    }
}
