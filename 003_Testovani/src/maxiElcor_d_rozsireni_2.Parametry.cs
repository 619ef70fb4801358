/*
 * Runs production tests on a module that answers Modbus at address AdrModul on the usbC0 port,
 * while the tester's routing is set through MUXNastav, DMUXNastav, ZNastav, MNastav and BINNastav.
 * Parametry opens the tester and both USB ports, then walks the selected grid rows and dispatches
 * each row that has not yet been measured to the test method matching its PARAMETR name. It closes
 * the tester in a finally block. Most tests first call NastavKomunikaci, then write regMSP
 * registers, commit them by pulsing the CA.WriteEEPROM and CA.Reset_nacti_koef_MS coils with
 * pauses, and read values back. Several methods fill two or three grid rows in turn, highlighting
 * each row with frm.Blikej_gridem before storing its result through frm.Uloz_do_table.
 */
using System;
using System.Linq;

using System.Windows.Forms;
using System.Data;

using MODBUS;
using USBFLASHPRO430;

namespace Testovani
{
    static partial class Testy
    {

      
        /// <summary>Testy MaxiElcor_d_rozsireni_1(MSP) </summary>
        static public partial class maxiElcor_d_rozsireni_1
        {
            /// <summary>
            /// Register numbers passed as the register argument of the Modbus read and write calls
            /// in this class. The kor_ entries from kor_t_pt1000 on, and the measurement entries
            /// from int_t on, are spaced two apart. vyr_c is written and read back as two registers
            /// (address 0x0002, count 2) in INIC_MSP.
            /// </summary>
            struct regMSP
            {
                public const byte ident_modulu = 0;
                public const byte c_revize = 1;
                public const byte vyr_c = 2;
                public const byte offset_int_t = 5;
                public const byte kor_casu = 6;
                public const byte kor_t_pt1000 = 7;
                public const byte kor_vstup_ai12 = 9;	
                public const byte kor_vstup_ai13 = 11;
                public const byte kor_tlak_Up = 13;
                public const byte kor_tlak_Ut = 15;
                public const byte kor_barom_tlak = 17;

                public const byte per_probuzeni_outputs = 23;
                public const byte konfig_di_do = 24;
                public const byte namur_encoder = 25;
                public const byte konfig_anal_per = 44;
                public const byte IMP_NF = 43;
                public const byte SF_imp_vstup=45;

                /// <summary>
                /// DI10_11_12_13 reads this register through the literal 59 rather than this name.
                /// </summary>
                public const byte stav_bin = 59;
                public const byte status_okam = 60;
                public const byte pocitadlo1 = 64;

                public const byte int_t = 92;
                public const byte tlak = 94;
                public const byte t_tlak_cidla = 96;
                public const byte t_pt1000 = 98;
                public const byte vstup_ai12 = 100;
                public const byte vstup_ai13 = 102;

                public const byte heslo=119;
                public const byte adresa = 121;

            }

            /// <summary>Test MaxiELCOR- servisní rozhraní testy </summary>
            private static void INT_MSP()
            {
                //Testovací bod
                string PARAMETR = "/INT_MSP2";

                // chyby counts failed interval checks across the two phases. A single miss in
                // either phase turns the stored result into ERR.
                double measVal = Double.NaN;
                Int32 chyby = 0;

                //---UŽIVATEL
                Testy.MNastav(Tester.MERVST.m20k, 0);


                NastavKomunikaci();

                //register-AI pro servisní rozhraní: 23
                Int32 i;
                // Up to five attempts to write the value 5 to per_probuzeni_outputs in
                // SECTION.Servisni. A failed attempt waits 1 s and retries, and the fifth failure
                // throws and ends the test. A raised StopTest leaves the loop without writing, and
                // the method carries on.
                for (i = 0; i < 5; i++)
                {
                    try
                    {
                        if (frm.StopTest) { break; }
                        Modbus.ZapisRegModbus(usbC0, 5L, regMSP.heslo, AdrModul, regMSP.per_probuzeni_outputs, 1, SECTION.Servisni, 1);
                        break;
                    }
                    catch (Exception)
                    {
                        if (i == 4) throw new Exception("MSP na usbC0 nekomunikuje");
                        wait.s(1);
                    }
                }

                //OFF-int_temp (hardwerové přerušení vypnut)
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.INTMspZapVyp, regMSP.heslo, SECTION.Tovarni, false, 2);

                // Measurement routing: every MUX goes to GNDA except MUX6, which stays on BIN8.
                // This replaces the bus routing that NastavKomunikaci set up.
                Testy.MUXNastav(Tester.MUX0.GNDA, Tester.MUX1.GNDA,
                                Tester.MUX2.GNDA, Tester.MUX3.GNDA,
                                Tester.MUX4.GNDA, Tester.MUX5.GNDA,
                                Tester.MUX6.BIN8, Tester.MUX7.GNDA);

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3);


                // With the coil written false, the reading must settle inside 2 to 4. A miss only
                // adds to chyby, and the second phase still runs.
                if (!CekejNaInterval(out measVal, 2, 4, 200, 5000)) chyby++;



                // The measurement routing above replaced the bus routing, so the bus routing is
                // restored before the next coil write can reach the module.
                NastavKomunikaci();



                //ON-int_temp
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.INTMspZapVyp, regMSP.heslo, SECTION.Tovarni, true, 2);
                Testy.MUXNastav(Tester.MUX0.GNDA, Tester.MUX1.GNDA,
                                Tester.MUX2.GNDA, Tester.MUX3.GNDA,
                                Tester.MUX4.GNDA, Tester.MUX5.GNDA,
                                Tester.MUX6.BIN8, Tester.MUX7.GNDA);

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3);

                // With the coil written true, the accepted window drops to 0 to 0.8.
                if (!CekejNaInterval(out measVal, 0, 0.8, 200, 5000)) chyby++;




                frm.Uloz_do_table(PARAMETR, chyby > 0 ? "ERR" : "OK");
            }

            /// <summary>
            /// Calibrates the kor_t_pt1000 factor. It writes 1, commits, reads the value at
            /// MspListIndex (98, the same number as regMSP.t_pt1000), and then writes 0.192308
            /// divided by that reading if the result falls inside the window.
            /// </summary>
            static void KOR_PT1000()
            {
                string PARAMETR = "PT1000_KOR";
                double EtalVal = 0, measVal = 0;



                NastavKomunikaci();
                // false writes the nonzero configuration word to konfig_anal_per, so the module
                // keeps measuring during calibration.
                KonfigAnalog(false);


                // Setting the factor to 1 and committing first means the next reading is taken
                // with a factor of 1, and the ratio computed from it replaces that 1.
                Modbus.ZapisRegModbusAlronor(usbC0, 1, regMSP.heslo, AdrModul, regMSP.kor_t_pt1000, SECTION.Tovarni);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true);
                wait.ms(300);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true);
                // The 2000 ms pause after the reset coil gives the module time before the reading
                // is taken.
                wait.ms(2000);

                Modbus.CtiRegModbusAlronor(usbC0, out measVal, AdrModul, MspListIndex);
                // Example: a reading of 0.1920 gives 0.192308 / 0.1920 ≈ 1.0016, which is
                // accepted. A reading of 0.1930 gives ≈ 0.9964, which is rejected. A reading of 0
                // gives infinity, which fails the window.
                EtalVal = 0.192308 / measVal;

                // The window is open at both ends, 1.0 to 1.004. A rejected ratio leaves the
                // factor at 1 and stores an empty result.
                if (EtalVal > 1.0 && EtalVal < 1.004)
                {
                    Modbus.ZapisRegModbusAlronor(usbC0, EtalVal, regMSP.heslo, AdrModul, regMSP.kor_t_pt1000, SECTION.Tovarni);
                    frm.Uloz_do_table(PARAMETR, EtalVal.ToString(), 5);
                }
                else frm.Uloz_do_table(PARAMETR, string.Empty, 5);

                // Commits whichever factor is now in place, either the new ratio or the 1 written
                // earlier, before the check reading.
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true);
                wait.ms(300);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true);
                
                // After another 2000 ms, one reading is taken and stored into both PT1000_MIN and
                // PT1000_MAX.
                PARAMETR = "PT1000_MIN";
                frm.Blikej_gridem(PARAMETR);

                wait.ms(2000);
                Modbus.CtiRegModbusAlronor(usbC0, out measVal, AdrModul, MspListIndex);

                frm.Uloz_do_table(PARAMETR, measVal.ToString(), 5);
                frm.Uloz_do_table("PT1000_MAX", measVal.ToString(), 5);
                
             }

            /// <summary>
            /// Calibrates two factors the same way as KOR_PT1000, with a target of 0.333333 and a
            /// window of 0.996 to 1.004. kor_tlak_Up comes from the tlak reading and kor_tlak_Ut
            /// from the t_tlak_cidla reading.
            /// </summary>
            static void KOR_PTLAK()
            {
                string PARAMETR = "PTLAK_KOR_UP";
                double EtalVal = 0, measVal = 0, measVal1 = 0;




                NastavKomunikaci();
                KonfigAnalog(false);

                // Both factors are set to 1 and committed together, so both readings below are
                // taken with factors of 1.
                Modbus.ZapisRegModbusAlronor(usbC0, 1, regMSP.heslo, AdrModul, regMSP.kor_tlak_Up, SECTION.Tovarni);
                Modbus.ZapisRegModbusAlronor(usbC0, 1, regMSP.heslo, AdrModul, regMSP.kor_tlak_Ut, SECTION.Tovarni);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true);
                wait.ms(300);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true);
                wait.ms(2000);

                Modbus.CtiRegModbusAlronor(usbC0, out measVal1, AdrModul, regMSP.tlak);
                // Example: a reading of 0.3340 gives 0.333333 / 0.3340 ≈ 0.9980, which lies inside
                // the window and is written to kor_tlak_Up.
                EtalVal = 0.333333 / measVal1;


                if (EtalVal > 0.996 && EtalVal < 1.004)
                {
                    Modbus.ZapisRegModbusAlronor(usbC0, EtalVal, regMSP.heslo, AdrModul, regMSP.kor_tlak_Up, SECTION.Tovarni);
                    frm.Uloz_do_table(PARAMETR,EtalVal.ToString(), 5);
                }
                else frm.Uloz_do_table(PARAMETR, string.Empty, 5);



                PARAMETR = "PTLAK_KOR_UT";
                frm.Blikej_gridem(PARAMETR);
                // The second reading is taken right away, with no extra commit or pause after the
                // kor_tlak_Up write.
                Modbus.CtiRegModbusAlronor(usbC0, out measVal1, AdrModul, regMSP.t_tlak_cidla);
                EtalVal = 0.333333 / measVal1;

                if (EtalVal > 0.996 && EtalVal < 1.004)
                {
                    Modbus.ZapisRegModbusAlronor(usbC0, EtalVal, regMSP.heslo, AdrModul, regMSP.kor_tlak_Ut, SECTION.Tovarni);
                    frm.Uloz_do_table(PARAMETR,EtalVal.ToString(), 5);
                }
                else frm.Uloz_do_table(PARAMETR, string.Empty, 5);


                // One commit stores whichever factors were accepted. The 2000 ms pause that
                // follows precedes the check readings.
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true);
                wait.ms(300);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true);


                PARAMETR = "PTLAK_MIN";
                frm.Blikej_gridem(PARAMETR);
                wait.ms(2000);

                // Each check value is read once and stored into both its MIN and MAX rows: tlak
                // for PTLAK_MIN and PTLAK_MAX, t_tlak_cidla for the two TEPL rows.
                Modbus.CtiRegModbusAlronor(usbC0, out measVal1, AdrModul, regMSP.tlak);

                frm.Uloz_do_table(PARAMETR, measVal1.ToString(), 5);
                frm.Uloz_do_table("PTLAK_MAX", measVal1.ToString(), 5);
                                
                PARAMETR = "PTLAK_TEPL_MIN";
                frm.Blikej_gridem(PARAMETR);
                Modbus.CtiRegModbusAlronor(usbC0, out measVal1, AdrModul, regMSP.t_tlak_cidla);
                frm.Uloz_do_table(PARAMETR, measVal1.ToString(), 5);
                frm.Uloz_do_table("PTLAK_TEPL_MAX", measVal1.ToString(), 5);

            }

            /// <summary>
            /// Writes the analog configuration word to konfig_anal_per, using the same five-attempt
            /// retry as INT_MSP, then commits it with the coil pair and a 300 ms pause after each
            /// coil.
            /// </summary>
            static void KonfigAnalog(bool nemerit)
            {
                // 0b100011101 is 285 in decimal (256 + 16 + 8 + 4 + 1). Passing nemerit = true
                // writes 0 instead.
                Int64 data = 0b100011101;
                if (nemerit) data = 0;

                Int32 i;
                for (i = 0; i < 5; i++)
                {
                    try
                    {
                        if (frm.StopTest) { break; }
                        Modbus.ZapisRegModbus(usbC0, data, regMSP.heslo, AdrModul, regMSP.konfig_anal_per, 1, SECTION.Servisni, 1);
                        break;
                    }
                    catch (Exception)
                    {
                        if (i == 4) throw new Exception("MSP na usbC0 nekomunikuje");
                        wait.s(1);
                    }
                }

                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true);
                wait.ms(300);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true);
                wait.ms(300);
            }

        }

        /// <summary>Testy MaxiElcor_d_rozsireni_2(MSP) </summary>
        static public partial class maxiElcor_d_rozsireni_2
        {
            const Int32 repeatCom = 5;
            /// <summary>
            /// Modbus address of the module, used by every Modbus call in this class.
            /// </summary>
            private const Int32 AdrModul = 242;
            /// <summary>
            /// Used both as the register that KOR_PT1000 reads and as an argument to
            /// USBFlashPro430.Run in LOAD_MSP.
            /// </summary>
            private const Int32 MspListIndex = 98;

            /// <summary>
            /// Entry point for the test run. It needs frm.grid bound to a DataTable that has
            /// PARAMETR and TESTUJ columns.
            /// </summary>
            public static void Parametry()
            {

                DataTable tab = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 run. Otherwise
                    // the empty filter selects every row. With nothing selected, the method
                    // returns before any device is opened.
                    DataRow[] rows = tab.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (rows == null || rows.Length.Equals(0)) return;

                    // Opened inside the try, so the finally block calls Tester_Close even when a
                    // port open or a test throws.
                    Tester_Open("PPZ209", 10);

                    usbC0.Open_Desc("PPZ148C0", 38400);
                    usbC1.Open_Desc("PPZ148C1", 38400);
                    foreach (DataRow row in rows)
                    {
                        //Testovací bod
                        string PARAMETR = row["PARAMETR"].ToString();

                        // Skips rows with no PARAMETR and rows whose Namereno already holds a
                        // value, so a rerun only fills the missing results.
                        if (string.IsNullOrEmpty(PARAMETR) || !string.IsNullOrEmpty(Namereno(PARAMETR))) continue;

                        frm.Blikej_gridem(PARAMETR);

                        // Several names share one method because that method fills every row in
                        // its group itself, such as U+0, U+3 and U+3Z in U_plus. Names with no
                        // case are skipped silently. An exception from any test ends the whole
                        // loop.
                        switch (PARAMETR)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif(); break;
                            case "VER_DPS": VER_DPS(); break;
                            case "LOAD_MSP": LOAD_MSP(); break;
                            case "BlowFuse": BlowFuse(); break;
                            case "INIC_MSP": INIC_MSP(); break;
                            case "VER_SW_MSP": VER_SW_MSP(); break;

                            case "IKL_VZAL":
                            case "IKL_VCC": IKL(); break;

                            case "U+0":
                            case "U+3":
                            case "U+3Z": U_plus(); break;

                            case "DI10_11_12_13_1":
                            case "DI10_11_12_13_0": DI10_11_12_13(); break;

                            case "AI10_1_ETAL":
                            case "AI10_1":
                            case "AI10_12_ETAL":
                            case "AI10_12":
                            case "AI10_24_ETAL":
                            case "AI10_24":
                            case "AI11_1_ETAL":
                            case "AI11_1":
                            case "AI11_12_ETAL":
                            case "AI11_12":
                            case "AI11_24_ETAL":
                            case "AI11_24":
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
                            case "AI13_24": AI(); break;

                            case "AVCC_MIN":
                            case "AVCC_MAX":
                                AVCC(); break;

                            case "KOM_485_TXD_EXT2":
                            case "KOM_TXD1_485": KOM485(); break;

                            case "/INT_MSP2": INT_MSP(); break;
                        }
                    }


                }
                finally
                {
                    Tester_Close();
                }
            }


            /// <summary>
            /// Sets the tester routing used for Modbus traffic on the bus and switches BINNastav to
            /// 8. Tests that reroute the tester for measurement call this again before they next
            /// talk to the module.
            /// </summary>
            static void NastavKomunikaci()
            {
                //---KOMUNIKACE(ENTES a USB COM) IFCE2&EXT2(485)
                Testy.ZNastav(3.6, 0);
                Testy.MUXNastav(Tester.MUX0.GIN4, Tester.MUX1.GIN5,
                                Tester.MUX2.GIN0, Tester.MUX3.GIN1,
                                Tester.MUX4.GIN6, Tester.MUX5.GIN4,
                                Tester.MUX6.BIN8, Tester.MUX7.GIN7);
                Testy.DMUXNastav(0, 1, 1, 2, 0, 0, 0, 0);
                Testy.BINNastav(8);//power modulu=ON
            }

            #region CASE

            #region ENTES RAISER

            #region Server MSP

            /// <summary>
            /// Programs the firmware named by the PATH cell of the current grid row. Any exception
            /// while routing or flashing turns the result into ERR, and the USBFlashPro430 report
            /// is printed in either case.
            /// </summary>
            static void LOAD_MSP()
            {
                //Testovací bod
                string PARAMETR = "LOAD_MSP";
                // The PATH cell is appended directly to Application.StartupPath, so it must begin
                // with a path separator.
                string fileFW = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString(), fileBSLPass = Application.StartupPath + "\\BSLPassword.txt";
                Boolean chyby = true;
                try
                {
                    //------------------------------------HEX--------------------
                    NastavKomunikaci();
                   
                        // The returned path replaces fileFW and is the file that gets flashed.
                        fileFW = Sehraj_DCO_MSP_souborFW_GUI(usbC0, AdrModul, fileFW);
                   

                    USBFlashPro430.Run("ProgMSP", fileFW, fileBSLPass, MspListIndex, true, false);
                }
                catch (Exception)
                {
                    // chyby holds true for success here, so clearing it records ERR.
                    chyby = false;
                }
                
                MonitorPrint(USBFlashPro430.report);
                frm.Uloz_do_table(PARAMETR, !chyby ? "ERR" : "OK");


            }

            /// <summary>
            /// Runs the fuse procedure only when USBFlashPro430.BlowFuseTest returns false.
            /// Otherwise nothing is run and OK is stored.
            /// </summary>
            static void BlowFuse()
            {
                //Testovací bod
                string PARAMETR = "BlowFuse";
                Boolean chyby = true;

                if (!USBFlashPro430.BlowFuseTest())
                {
                    
                    try
                    {
                        // Confirmation is asked only in interactive selection mode, when the
                        // TESTUJ column is visible. In the other mode, Run("BlowFuse") executes
                        // without prompting.
                        if (frm.grid.Columns["TESTUJ"].Visible)
                        {
                            string message = "Je odstartována procedura 'Spálení ochranné pojistky' (pojistku již nelze obnovit)!!!\r\n";
                            message += "Po vypálení pojistky, nelze do mikroprocesoru rady MSP430\r\n";
                            message += "přistupovat přes rozhraní (JTAG).\r\n\r\n";
                            message += "Chcete opravdu pokračovat ?\r\n\r\n";
                            DialogResult res = MessageBox.Show(message, "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                            // The second question is shown only after Yes. Answering No to either
                            // question reaches the throw, which is caught and stored as ERR.
                            if (res == DialogResult.Yes) res = MessageBox.Show("Jste si opravdu jisti ? ", "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                            if (res == DialogResult.No) throw new Exception("fce USBFlashPro430.AutoProgMSP(Volba užívatele pojistku nepálit)");
                        }
                        USBFlashPro430.Run("BlowFuse");
                    }
                    catch (Exception)
                    {chyby = false;}
                }
                MonitorPrint(USBFlashPro430.report);
                frm.Uloz_do_table(PARAMETR, !chyby ? "ERR" : "OK");


            }

            /// <summary>
            /// Checks communication, sets initial factors, writes the serial number from
            /// frm.txtVyrC and the identification word, commits, and then verifies the serial by
            /// reading it back. A mismatch throws instead of storing ERR.
            /// </summary>
            static void INIC_MSP()
            {

                //Testovací bod
                string PARAMETR = "INIC_MSP";
                string report = string.Empty;

                NastavKomunikaci();

                Int32 i;
                for (i = 0; i < 5; i++)
                {
                    try
                    {
                        if (frm.StopTest) { break; }
                        // Five attempts to read register 0x0006 with a 300 ms pause between them.
                        // The value is discarded, since the read only proves that the module
                        // answers.
                        Modbus.CtiRegModbus(usbC0, out long regValForLoop, AdrModul, 0x0006, 1, 1);
                        break;
                    }
                    catch (Exception)
                    {
                        if (i == 4) throw new Exception("MSP na usbC0 nekomunikuje");
                        wait.ms(300);
                    }
                }
                

                //-------------------HESLO---------------------------------
                Modbus.InicHeselMsp(usbC0, regMSP.heslo, AdrModul);

                // Lets the operator stop the test before any factory registers are overwritten.
                frm.DotazStopTest();
                //----inic 5,6,---------------------------------
                Modbus.ZapisRegModbusAlronor(usbC0, 0, regMSP.heslo, AdrModul, regMSP.offset_int_t, SECTION.Tovarni);
                Modbus.ZapisRegModbusAlronor(usbC0, 0, regMSP.heslo, AdrModul, regMSP.kor_casu, SECTION.Tovarni);


                //PRIPOJENI SNIMACU NULOVAT
                Modbus.ZapisRegModbusAlronor(usbC0, 1, regMSP.heslo, AdrModul, regMSP.kor_tlak_Ut, SECTION.Tovarni);
                Modbus.ZapisRegModbusAlronor(usbC0, 1, regMSP.heslo, AdrModul, regMSP.kor_barom_tlak, SECTION.Tovarni);


                //------------VYR_C DPS a VER_DPS --------------

                Modbus.ZapisRegModbus(usbC0, Convert.ToInt64(frm.txtVyrC.Text), regMSP.heslo, AdrModul, regMSP.vyr_c, 2, SECTION.Tovarni);


                // Example: if HeliosVER_DPS returns 3, the word is 14 * 1024 + 3 = 14336 + 3 =
                // 14339. The cast keeps only 16 bits.
                UInt16 val = (UInt16)(14 * 1024 + HeliosVER_DPS());
                Modbus.ZapisRegModbus(usbC0, val, regMSP.heslo, AdrModul, regMSP.ident_modulu, 1, SECTION.Tovarni);


                // Pulses WriteEEPROM and then the reset coil, each followed by 300 ms, so the
                // read-back below sees the committed values.
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true);
                wait.ms(300);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true);
                wait.ms(300);

                // Reads the two registers at 0x0002, the same place vyr_c was written, as one
                // 32-bit value.
                Modbus.CtiRegModbus(usbC0, out long chk32, AdrModul, 0x0002, 2, 2);

                UInt32 inA;
                inA = Convert.ToUInt32(chk32);


                if (inA.Equals(Convert.ToUInt32(frm.txtVyrC.Text)))
                {
                    frm.Uloz_do_table(PARAMETR, "OK");
                }
                else
                {
                     // The mismatch message shows the read value zero-padded to ten digits, for
                     // example 0000012345.
                     throw new Exception("VYR_C DPS(" + inA.ToString("0000000000") + ")");
                }

            }

            /// <summary>
            /// Reads register 0x0001 as two bytes and formats them as major.minor. Example: bytes
            /// {2, 5} give "2.05".
            /// </summary>
            static void VER_SW_MSP()
            {

                //Testovací bod
                string PARAMETR = "VER_SW_MSP";

                Byte[] ver=new byte[2];

                NastavKomunikaci();

                Int32 i;
                for (i = 0; i < 5; i++)
                {
                    try
                    {
                        if (frm.StopTest) { break; }
                        // If StopTest breaks out before a successful read, ver keeps its zeroed
                        // bytes and "0.00" is stored.
                        Modbus.CtiRegModbus(usbC0, out ver, AdrModul, 0x0001, 1, false, 1);
                        break;
                    }
                    catch (Exception)
                    {
                        if (i == 4) throw new Exception("MSP na usbC0 nekomunikuje");
                        wait.ms(300);
                    }
                }
                
                
                

                frm.Uloz_do_table(PARAMETR, $"{ver[0]}.{ver[1]:00}");
            }

            /// <summary>
            /// Measures two minimum values in sequence. IKL_VZAL is taken with the module's analog
            /// configuration set to 0 and ZNastav(0, 3.6). IKL_VCC is taken after switching to
            /// ZNastav(3.6, 3.6) and a different MNastav range.
            /// </summary>
            static void IKL()
            {
                //Testovací bod
                string PARAMETR = "IKL_VZAL";

                Double measVal = 0;

                NastavKomunikaci();
                // true writes 0 to konfig_anal_per, so both values are taken with that
                // configuration active.
                KonfigAnalog(true);

                //---ŘIZENÍ APLIKACE
                Testy.ZNastav(0.0d, 3.6);
                //---UMĚLÝ

                Testy.MNastav(Tester.MERVST.m47, 0);
                //---PRIPD DPS
                Testy.BINNastav(1);

                //---PŘIPOJENÍ BODU GND_0
                Testy.MUXNastav(Tester.MUX0.GNDA, Tester.MUX1.GNDA,
                                Tester.MUX2.GNDA, Tester.MUX3.GIN0,
                                Tester.MUX4.GNDA, Tester.MUX5.GNDA,
                                Tester.MUX6.GNDA, Tester.MUX7.COND0);

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);






                //---ČEKÁNÍ NA USTÁLENÍ
                wait.ms(1000);

                //---TEST
                Testy.CtiMin(PARAMETR, out measVal, 3, 120, 3000,1000);

                // Stored with three decimal places, the same as IKL_VCC below.
                frm.Uloz_do_table(PARAMETR, measVal.ToString(),3);

                //---ŘIZENÍ APLIKACE
                PARAMETR = "IKL_VCC";
                frm.Blikej_gridem(PARAMETR);

                Testy.ZNastav(3.6, 3.6);

                //---UMĚLÝ
                Testy.MNastav(Tester.MERVST.m24, 0);

                // Only 300 ms here, compared with the 1000 ms before the first reading, because
                // the routing stays the same and only the supply and range change.
                wait.ms(300);

                //---TEST
                Testy.CtiMin(PARAMETR, out measVal, 3, 120, 3000, 1000);

                frm.Uloz_do_table(PARAMETR, measVal.ToString(), 3);


            }

            /// <summary>
            /// Takes three averaged readings in one pass. U+3 differs from U+0 by the MUX2 and MUX3
            /// routing, and U+3Z repeats the U+3 routing with BINNastav 12 in place of 8.
            /// </summary>
            static void U_plus()
            {

                //Testovací bod
                string PARAMETR = "U+0";

                Double measVal = 0;
                //---ŘIZENÍ APLIKACE

                //---MĚŘIČ
                Testy.ZNastav(3.6, 0);
                Testy.MNastav(Tester.MERVST.m20k, 0);

                Testy.MUXNastav(Tester.MUX0.GNDA, Tester.MUX1.GNDA,
                                Tester.MUX2.GNDA, Tester.MUX3.GNDA,
                                Tester.MUX4.GNDA, Tester.MUX5.BIN4,
                                Tester.MUX6.BIN8, Tester.MUX7.GNDA);

                Testy.DMUXNastav(0, 0, 0, 1, 0, 1, 0, 1);

                //---PŘIPOJENÍ BODU GND_0


            //---BIN8 odpojení PŘIPD na DPS

            Testy.BINNastav(8);

                // The same CtiPrumer arguments (3, 100, 2000, 1000) are used for all three
                // readings, so the rows are comparable.
                Testy.CtiPrumer(PARAMETR, out measVal, 3, 100, 2000, 1000);
                frm.Uloz_do_table(PARAMETR, measVal.ToString(),3);



       

                //---ŘIZENÍ APLIKACE
                PARAMETR = "U+3";
                frm.Blikej_gridem(PARAMETR);

                //---PŘIPOJENÍ BODU GND_3
                Testy.MUXNastav(Tester.MUX0.GNDA, Tester.MUX1.GNDA,
                                Tester.MUX2.GIN0, Tester.MUX3.GIN0,
                                Tester.MUX4.GNDA, Tester.MUX5.GNDA,
                                Tester.MUX6.BIN8, Tester.MUX7.GNDA);

                //---ČEKÁNÍ NA USTÁLENÍ
                Testy.CtiPrumer(PARAMETR, out measVal, 3, 100, 2000, 1000);
                frm.Uloz_do_table(PARAMETR, measVal.ToString(),3);

                //---ŘIZENÍ APLIKACE
                PARAMETR = "U+3Z";
                frm.Blikej_gridem(PARAMETR);
                //---PŘIPOJENÍ BODU GND_3

                Testy.MUXNastav(Tester.MUX0.GNDA, Tester.MUX1.GNDA,
                                Tester.MUX2.GIN0, Tester.MUX3.GIN0,
                                Tester.MUX4.GNDA, Tester.MUX5.GNDA,
                                Tester.MUX6.BIN8, Tester.MUX7.GNDA);

                // Only the BINNastav value changes from the U+3 step, since the MUX call just
                // before repeats the same routing.
                Testy.BINNastav(12);

                //---ČEKÁNÍ NA USTÁLENÍ
                Testy.CtiPrumer(PARAMETR, out measVal, 3, 100, 2000, 1000);
                frm.Uloz_do_table(PARAMETR, measVal.ToString(), 3);

            }

            #endregion

            #endregion

            #region TESTĚR

            /// <summary>Test MaxiELCOR(D2)- DI</summary>
            static void DI10_11_12_13()
            {
                //Testovací bod
                string PARAMETR = "DI10_11_12_13_1";

                // Collects one character per input, with bit 0 first.
                string reportPasted = string.Empty;
             
                // ConfigRegMSP fills this buffer and advances AdrBinPtr. The 64 bytes limit how
                // much configuration it can hold.
                Byte[] AdrBin = new byte[64];
                Int32 AdrBinPtr = 0;
                Int64 regVal = 0;
                
                //---KOMUNIKACE
                NastavKomunikaci();

                Testy.ConfigRegMSP(AdrBin, ref AdrBinPtr, MODBUS.CONFIG_MSP.IN_BIN);
                // Modbus registers are 16 bits wide, so the register count is half the byte count.
                // Example: AdrBinPtr = 4 gives 2 registers.
                Modbus.ZapisRegModbus(usbC0, AdrBin, regMSP.heslo, AdrModul, regMSP.per_probuzeni_outputs, (byte)(AdrBinPtr / 2), SECTION.Servisni, 2);

                
                // Zeroes IMP_NF and SF_imp_vstup before the commit, so these registers hold 0
                // while the inputs are read.
                Modbus.ZapisRegModbus(usbC0, (long)(0), regMSP.heslo, AdrModul, regMSP.IMP_NF, 1, SECTION.Servisni, 2);
                Modbus.ZapisRegModbus(usbC0, (long)(0), regMSP.heslo, AdrModul, regMSP.SF_imp_vstup, 1, SECTION.Servisni, 2);
                
                //ČEKÁNÍ NA USTÁLENÍ BUŠKU
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true);
                wait.ms(300);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true);
                wait.ms(300);

                //---PŘEDPOKLÁDÁ SVĚTELNÉ VSTUPY
                frm.DotazStopTest();
                wait.ms(500);

                // 59 is regMSP.stav_bin. Example: a value of 11 (binary 1011) produces "1101",
                // because the loop takes bits 0, 1, 2 and 3 in that order.
                Modbus.CtiRegModbus(usbC0, out regVal, AdrModul, 59, 1, 2);
                // In C#, >> binds tighter than &, so each step computes (regVal >> i) & 1.
                for (Int32 i = 0; i < 4; i++) reportPasted += Convert.ToString(regVal >> i & 0x01);

                frm.Uloz_do_table(PARAMETR, reportPasted);


                //DI10,11,12,13,0
                PARAMETR = "DI10_11_12_13_0";
                frm.Blikej_gridem(PARAMETR);

                reportPasted = string.Empty;

                // New routing for the "0" pass. From here on, each DMUXNastav change is followed
                // by reading exactly one bit.
                Testy.MUXNastav(Tester.MUX0.GIN4, Tester.MUX1.GIN5,
                                Tester.MUX2.GNDA, Tester.MUX3.GNDA,
                                Tester.MUX4.BIN2, Tester.MUX5.BIN4,
                                Tester.MUX6.GNDA, Tester.MUX7.GIN7);


                // Setting 4,4 checks bit 0, then 5,5 checks bit 1, 2,2 checks bit 2 and 3,3 checks
                // bit 3. Each check reads the full register and keeps only its own bit.
                Testy.DMUXNastav(0, 1, 1, 2, 4, 4, 0, 0);

                Modbus.CtiRegModbus(usbC0, out regVal, AdrModul, 59, 1, 2);
                reportPasted += Convert.ToString(regVal & 0x01);

                Testy.DMUXNastav(0, 1, 1, 2, 5, 5, 0, 0);

                Modbus.CtiRegModbus(usbC0, out regVal, AdrModul, 59, 1, 2);
                reportPasted += Convert.ToString(regVal >> 1 & 0x01);

                Testy.DMUXNastav(0, 1, 1, 2, 2, 2, 0, 0);

                Modbus.CtiRegModbus(usbC0, out regVal, AdrModul, 59, 1, 2);
                reportPasted += Convert.ToString(regVal >> 2 & 0x01);


                Testy.DMUXNastav(0, 1, 1, 2, 3, 3, 0, 0);


                Modbus.CtiRegModbus(usbC0, out regVal, AdrModul, 59, 1, 2);
                reportPasted += Convert.ToString(regVal >> 3 & 0x01);


                // The expected string is whatever the grid row holds. This method only records the
                // four bits in the order bit 0, 1, 2, 3.
                frm.Uloz_do_table(PARAMETR,reportPasted);

            }

            #endregion

            #endregion
        }

    }

 }
