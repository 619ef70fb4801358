/*
 * Runs the CL1 board test. Parametry picks the grid rows to test and opens the tester. For each
 * row not yet measured, it calls one routine chosen by the row's PARAMETR text, and closes the
 * tester in finally on success or failure. Each routine first sets the tester routing with
 * BINNastav, MUXNastav and DMUXNastav, then the measuring mode with MNastav and the supply with
 * ZNastav, and after that measures, prompts the operator or drives the USBFlashPro430 programmer.
 * Results go back to the grid through frm.Uloz_do_table. A routine that serves a _MIN/_MAX pair
 * writes the same single reading to both rows. Programming the MSP430 and blowing its fuse both
 * need two Yes answers.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Testovani
{
    static partial class Testy
    {
        /// <summary>
        /// Třída Test_CL1 ... modul write_MSP
        /// </summary>
        public static partial class CL1
        {
            //Parametry testu CL1
            private const int Opakuj = 40;                               // ms Konstanta udává max. počet opakování měření napětí
            private const int AdrModul = 249;                            // logická adresa řídicího modulu
            /// <summary>
            /// Used both as the Tester_Open argument and as the list index passed to
            /// USBFlashPro430.Run in LOAD_MSP, so the two refer to the same entry.
            /// </summary>
            private const int MspListIndex = 10;

            /// <summary>
            /// Test Parametrů 
            /// </summary>
            public static void Parametry()
            {
                // The cast runs before the try block, so if DataSource is not a DataTable the
                // exception escapes without Tester_Close being called.
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {

                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are tested.
                    // Otherwise the empty filter string makes Select return every row in the
                    // table.
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // This return sits inside the try, so the finally block still calls
                    // Tester_Close even though Tester_Open has not run yet.
                    if (rows == null || rows.Length.Equals(0)) return;

                    Tester_Open("PPZ223", MspListIndex);

                    #region Test parametrů
                    foreach (DataRow row in rows)
                    {
                        string parametr = row["PARAMETR"].ToString();
                        // A row is skipped when it has no parameter name or when Namereno already
                        // returns a value for it. If that value is the stored result, the partner
                        // _MAX row of a pair is not measured a second time after its _MIN routine
                        // has filled both.
                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr))) { continue; }
                        frm.Blikej_gridem(parametr);
                        // Several names map to one routine. A PARAMETR value not listed here
                        // matches no case, and the row is left untouched without any error.
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif(); break;
                            case "VER_DPS":
                                VER_DPS(); break;
                            case "LOAD_MSP":
                                LOAD_MSP(); break;
                            case "BlowFuse":
                                BlowFuse(); break;
                            case "I_U12_MIN":
                            case "I_U12_MAX":
                                I_U12(); break;
                            case "I_DIN_MIN":
                            case "I_DIN_MAX":
                                I_DIN(); break;
                            case "VCC_MIN":
                            case "VCC_MAX":
                                VCC(); break;
                            case "I_AO1_MIN":
                            case "I_AO1_MAX":
                            case "I_AO2_MIN":
                            case "I_AO2_MAX":
                                I_AO2_1(); break;
                            case "I_AO3_MIN":
                            case "I_AO3_MAX":
                                I_AO3(); break;
                            case "LED":
                                LED(); break;
                        }
                    }
                    #endregion

                }
                catch (Exception)
                {
                    // A bare throw rethrows the original exception with its stack trace, so the
                    // only effect of this catch is that the finally still closes the tester before
                    // the caller sees the failure.
                    throw;
                }
                finally
                {
                    Tester_Close();
                }
            }

            /// <summary>
            /// Routes DTR and RTS through MUX0 and MUX1 and the DIN_COM2 signal through MUX2. It
            /// leaves every DMUX channel at 0 and sets the supply to 3.6 with the second ZNastav
            /// value at 0, as a fixed set-up for serial communication.
            /// </summary>
            private static void NastavKomunikaci()
            {
                BINNastav(0x0000);                                       // test <=> BIN 
                MUXNastav(Tester.MUX0.MUX0_DTR,                          // DTR => uP_RST          (VYS)
                          Tester.MUX1.MUX1_RTS,                          // RTS => MSP430_TEST     (VYS)
                          Tester.MUX2.MUX2_DIN_COM2,                     // DIN_COM2      (VST) -> WatchDog_IN (PWM5) 
                          Tester.MUX3.MUX3_NC,                           // COM2_IN       (VST) -> uP_TXD      (VYS)
                          Tester.MUX4.MUX4_NC,                           // DIN_COM1        VST -> RS485_RX    (VYS)
                          Tester.MUX5.MUX5_NC,                           // IN_COM1         VST -> RS485_TX    (VYS)
                          Tester.MUX6.MUX6_NC,                           // AO4_PWM4(TST) <-> IN2(VST) 
                          Tester.MUX7.MUX7_NC);                          // Enable8 (VYS) -> AI7(VST) 

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(3.6, 0);//K12_SEL
            }

            private static void LOAD_MSP()
            {
                string testName = "LOAD_MSP";
                // The PATH cell is appended directly to StartupPath with no separator in between,
                // so the cell value has to start with a backslash. It is read from the row at
                // frm.idRowGrid, not from the row being iterated in Parametry.
                string pathDataFile = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                string pathBSL = Application.StartupPath + "\\BSLPassword.txt";
                // Starting at No means the programming only goes ahead after two explicit Yes
                // answers. The first No skips the second question and reaches the throw.
                DialogResult dr = DialogResult.No;

                #region Nastaveni vstupů a výstupů
                BINNastav(0x0003);                             // MSP_TEST + RST             
                MUXNastav(Tester.MUX0.MUX0_NC,                          // 
                          Tester.MUX1.MUX1_NC,                          //                  
                          Tester.MUX2.MUX2_NC,                          //                  
                          Tester.MUX3.MUX3_NC,                            // 
                          Tester.MUX4.MUX4_NC,                            // 
                          Tester.MUX5.MUX5_NC,                          // 
                          Tester.MUX6.MUX6_NC,                          // 
                          Tester.MUX7.MUX7_NC);                          // 

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(0, 5);
                #endregion

                #region Dotazy uživateli : "Chcete pokračovat ?"
                string txt = "Kalibrační data procesoru v sektoru INFO A budou ztracena\r\n";
                txt += "Chcete opravdu pokračovat ?\r\n\r\n";
                dr = MessageBox.Show(txt, "Upozorneni", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                if (dr == DialogResult.Yes)
                    dr = MessageBox.Show("Jste si opravdu jisti ? ", "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                // The exception aborts the whole Parametry loop, and Parametry's finally then
                // closes the tester. Its message text is fixed and does not depend on which
                // question was answered No.
                if (dr == DialogResult.No) throw new Exception("fce USBFlashPro430.AutoProgMSP(!(Testy.usbC0.IsOpen && Pelmelio.Sehraj_DCO_MSP_souborFW(Testy.usbC0, pathDataFile, pathBSL)))");
                #endregion

                // The data file, the password file and the same MspListIndex used to open the
                // tester are passed to the programmer. Its report is printed next so the operator
                // sees the programmer's output.
                USBFLASHPRO430.USBFlashPro430.Run("ProgMSP", pathDataFile, pathBSL, MspListIndex, false, true);
                MonitorPrint(USBFLASHPRO430.USBFlashPro430.report);

                // OK is written only once Run and MonitorPrint have returned without throwing.
                // This method itself checks no result from the programmer.
                frm.Uloz_do_table(testName, "OK");
            }

            private static void BlowFuse()
            {
                string testName = "BlowFuse";

                // When BlowFuseTest returns true, the routing, the confirmation and the Run call
                // are all skipped, and the row is still marked OK below.
                if (!USBFLASHPRO430.USBFlashPro430.BlowFuseTest())
                {
                    #region Nastaveni vstupů a výstupů
                    BINNastav(0x0003);                             // MSP_TEST + RST             
                    MUXNastav(Tester.MUX0.MUX0_NC,                          // 
                              Tester.MUX1.MUX1_NC,                          //                  
                              Tester.MUX2.MUX2_NC,                          //                  
                              Tester.MUX3.MUX3_NC,                            // 
                              Tester.MUX4.MUX4_NC,                            // 
                              Tester.MUX5.MUX5_NC,                          // 
                              Tester.MUX6.MUX6_NC,                          // 
                              Tester.MUX7.MUX7_NC);                          // 

                    DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                    ZNastav(0, 5);
                    #endregion

                    // The confirmation is shown only when the TESTUJ column is visible. With the
                    // column hidden, the fuse is blown without any question.
                    if (frm.grid.Columns["TESTUJ"].Visible)
                    {
                        #region Dotaz uživateli
                        string hlaska = "Je odstartována procedura 'Spálení ochranné pojistky' (pojistku již nelze obnovit)!!!\r\n";
                        hlaska += "Po vypálení pojistky, nelze do mikroprocesoru rady MSP430\r\n";
                        hlaska += "přistupovat přes rozhraní (JTAG).\r\n\r\n";
                        hlaska += "Chcete opravdu pokračovat ?\r\n\r\n";
                        DialogResult dr = MessageBox.Show(hlaska, "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                        if (dr == DialogResult.Yes)
                            dr = MessageBox.Show("Jste si opravdu jisti ? ", "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                        // A No at either dialog aborts here, before Run("BlowFuse") is called.
                        if (dr == DialogResult.No) throw new Exception("fce USBFlashPro430.AutoProgMSP(Volba užívatele pojistku nepálit)");
                        #endregion
                    }

                    USBFLASHPRO430.USBFlashPro430.Run("BlowFuse");
                    MonitorPrint(USBFLASHPRO430.USBFlashPro430.report);
                }

                frm.Uloz_do_table(testName, "OK");
            }

            private static void I_U12()
            {
                string testName = "I_U12_MIN";
                double proud = 0.0;

                #region Nastaveni vstupů a výstupů
                BINNastav(0x0000);                             // 
                MUXNastav(Tester.MUX0.MUX0_NC,                          // 
                          Tester.MUX1.MUX1_NC,                          //                  
                          Tester.MUX2.MUX2_NC,                          // 
                          Tester.MUX3.MUX3_NC,                            // 
                          Tester.MUX4.MUX4_NC,                            // 
                          Tester.MUX5.MUX5_NC,                          // 
                          Tester.MUX6.MUX6_NC,                          //                
                          Tester.MUX7.MUX7_NC);                         // 

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                // Measures with PROUD_mA, whereas I_DIN and I_AO2_1 use PROUD2_mA.
                MNastav(Tester.MERVST.PROUD_mA, 0);
                ZNastav(8, 0);
                // Waits four seconds after power-up before the averaging wait starts, far longer
                // than the other routines in this file.
                wait.ms(4000);
                #endregion

                #region Čekej X milisec na napětí v rozmezí <min.; max.>
                CekejNaIntervalPrumerMin(testName, out proud, 3, 100, 3000, 500);
                #endregion

                // One averaged reading is stored as both I_U12_MIN and I_U12_MAX. The limits held
                // in the two rows decide pass or fail.
                frm.Uloz_do_table(testName, proud.ToString(), 3);
                frm.Uloz_do_table("I_U12_MAX", proud.ToString(), 3);
            }

            private static void I_DIN()
            {
                string testName = "I_DIN_MIN";
                double proud = 0.0;

                #region Nastaveni vstupů a výstupů
                BINNastav(0x0000);                             // 
                MUXNastav(Tester.MUX0.MUX0_NC,                          // 
                          Tester.MUX1.MUX1_NC,                          //                  
                          Tester.MUX2.MUX2_8V,                          // 
                          Tester.MUX3.MUX3_NC,                            // 
                          Tester.MUX4.MUX4_3V,                            // 
                          Tester.MUX5.MUX5_NC,                          // 
                          Tester.MUX6.MUX6_NC,                          //                
                          Tester.MUX7.MUX7_NC);                         // 

                // DMUX channels 2 and 4 are set to 3 to match the MUX2_8V and MUX4_3V sources
                // chosen above. Every other channel stays at 0.
                DMUXNastav(0, 0, 3, 0, 3, 0, 0, 0);
                MNastav(Tester.MERVST.PROUD2_mA, 0);
                ZNastav(8, 0);
                #endregion

                #region Čekej X milisec na napětí v rozmezí <min.; max.>
                CekejNaIntervalPrumerMin(testName, out proud, 3, 100, 3000, 500);
                #endregion

                frm.Uloz_do_table(testName, proud.ToString(), 3);
                frm.Uloz_do_table("I_DIN_MAX", proud.ToString(), 3);
            }

            private static void VCC()
            {
                string testName = "VCC_MIN";
                double volts = 0.0;

                #region Nastaveni vstupů a výstupů
                // VCC is the only measurement routine here that sets BIN to 0x0001. It reads the
                // value through the UIT3INA2 input rather than a current range.
                BINNastav(0x0001);                             // 
                MUXNastav(Tester.MUX0.MUX0_NC,                          // 
                          Tester.MUX1.MUX1_NC,                          //                  
                          Tester.MUX2.MUX2_4_5V,                          // 
                          Tester.MUX3.MUX3_NC,                            // 
                          Tester.MUX4.MUX4_3V,                            // 
                          Tester.MUX5.MUX5_NC,                          // 
                          Tester.MUX6.MUX6_NC,                          //                
                          Tester.MUX7.MUX7_NC);                         // 

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.UIT3INA2, 0);
                ZNastav(0, 5);
                #endregion

                #region Čekej X milisec na napětí v rozmezí <min.; max.>
                CekejNaIntervalPrumerMin(testName, out volts, 3, 100, 3000, 500);
                #endregion

                frm.Uloz_do_table(testName, volts.ToString(), 3);
                frm.Uloz_do_table("VCC_MAX", volts.ToString(), 3);
            }

            private static void I_AO2_1()
            {
                //kalibrační resistor na testeru musí být 249 ohm, by se testoval jen profil II - 4-20mA!!
                string testName = "I_AO2_MIN";
                bool bOK = false;
                double proud = 0.0;
                // This delay in milliseconds is used after every supply off and supply on step.
                // One power-cycled reading therefore costs at least 900 ms.
                long dTime = 450;

                // Switching the supply off first means the routing below is changed while the
                // board is unpowered. The board then starts fresh when ZNastav(0, 5) follows.
                ZNastav(0, 0);
                wait.ms(dTime);
                #region Nastaveni vstupů a výstupů - dip všechny OFF
                BINNastav(0x0000);                             // 
                MUXNastav(Tester.MUX0.MUX0_NC,                          // 
                          Tester.MUX1.MUX1_NC,                          //                  
                          Tester.MUX2.MUX2_4_5V,                          // 
                          Tester.MUX3.MUX3_NC,                            // 
                          Tester.MUX4.MUX4_3V,                            // 
                          Tester.MUX5.MUX5_NC,                          // 
                          Tester.MUX6.MUX6_METER_V,                          //                
                          Tester.MUX7.MUX7_NC);                         // 

                DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0);
                MNastav(Tester.MERVST.PROUD2_mA, 0);
                ZNastav(0, 5);
                wait.ms(dTime);
                #endregion

                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.stop);
                MCti(out proud);
                // Readings below 9.0e-3 start the DIP 1 prompt. Readings of 10.0e-3 or more go
                // straight to the all-OFF prompt. A first reading in between, for example 9.5e-3,
                // runs neither loop, so that one value is stored for all four AO1 and AO2 rows.
                if (proud < 9.0e-3)
                {
                    frm.textBoxResult.Text = "Přepni DIP 1 na přepínači do ON";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.stop);

                    // Allows up to 70 attempts. Each attempt needs 0.9 s, or 1.8 s when the first
                    // reading passes, so the operator has roughly one to two minutes. Running out
                    // of attempts throws nothing, and the last reading is simply stored.
                    for (int cyklus = 70; cyklus > 0; cyklus--)
                     {
                        frm.DotazStopTest();

                        frm.CyklujImage("Dip_ON1.bmp", "Dip_free.bmp");

                        ZNastav(0, 0);
                        wait.ms(dTime);
                        ZNastav(0, 5);
                        wait.ms(dTime);
                        MCti(out proud);
                        bOK = (proud > 10.0e-3);
                        // The current must exceed 10.0e-3 on two consecutive power cycles before
                        // the loop accepts it. This filters out a reading taken while the switch
                        // is still bouncing or only half set.
                        if (bOK)
                        {
                            ZNastav(0, 0);
                            wait.ms(dTime);
                            ZNastav(0, 5);
                            wait.ms(dTime);
                            MCti(out proud);
                            bOK = (proud > 10.0e-3);
                            if (bOK)
                            {
                                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.ok);
                                break;
                            }
                        }
                    }
                }
                // The reading taken with DIP 1 on, or the first reading when no prompt was needed,
                // is stored as both I_AO2_MIN and I_AO2_MAX.
                frm.Uloz_do_table(testName, proud.ToString(), 3);
                frm.Uloz_do_table("I_AO2_MAX", proud.ToString(), 3);

                testName = "I_AO1_MIN";
                // This test uses the value just stored. So the all-OFF prompt also runs when the
                // first loop ran out of attempts with a last reading above 10.0e-3.
                if (proud > 10.0e-3)
                {
                    frm.textBoxResult.Text = "Přepni všechny přepínače do OFF";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.stop);
                  
                    for (int cyklus = 70; cyklus > 0; cyklus--)
                    {
                        frm.DotazStopTest();

                        frm.CyklujImage("Dip_OFF.bmp", "Dip_free.bmp");

                        ZNastav(0, 0);
                        wait.ms(dTime);
                        ZNastav(0, 5);
                        wait.ms(dTime);
                        MCti(out proud);
                        // Mirrors the first loop. It needs two consecutive power-cycled readings
                        // below 9.0e-3 to accept that every switch is off.
                        bOK = (proud < 9.0e-3);
                        if (bOK)
                        {
                            ZNastav(0, 0);
                            wait.ms(dTime);
                            ZNastav(0, 5);
                            wait.ms(dTime);
                            MCti(out proud);
                            bOK = (proud < 9.0e-3);
                            if (bOK)
                            {
                                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.ok);
                                break;
                            }
                        }
                    }
                }
                // Both AO1 rows get the last reading. When the second loop did not run, this is
                // the same value already stored for AO2.
                frm.Uloz_do_table(testName, proud.ToString(), 3);
                frm.Uloz_do_table("I_AO1_MAX", proud.ToString(), 3);


                // Clears the prompt box and hides the picture, so later routines do not inherit
                // the DIP instructions.
                frm.pictureBoxVysledek.Visible = false;
                frm.textBoxResult.Text = string.Empty;
            }
        }
    }
}
