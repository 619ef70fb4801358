/*
 * Runs the parameter-driven test sequence for one board. Parametry filters the grid's DataTable by
 * mode, display-type and post-lacquer markers, then opens the tester. It rejects a board that
 * shows voltage on the battery or supercapacitor checks, and then sends each selected, not yet
 * measured parameter name to the routine that measures it. The helpers below share the tester
 * hardware through Testy: each sets MUX/DMUX routes, meter mode and sources, records results with
 * Uloz_do_table, and several end with OdpojSignal to drop every route. Parametry's finally block
 * disconnects signals, runs PardicUp when Testy.Stav reports false for its PADRIC_UP row, closes
 * the tester and clears the shared Pelmelio fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telves.Comms.Core.Enums;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using PELMELIO;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class ultraLite_d_zakladni_NB
        {
            //sifry markeru
            //*A,*L buď automat nebo lab
            //*G graf *S segment

            public static void Parametry()
            {
                // Drives one whole test run. Every exit path passes through the finally block
                // below, including the early return when no rows are selected and any thrown
                // failure.
                DataTable dt;
                // The grid's DataSource table is edited in place, so rows removed or rewritten
                // below also change what the grid shows.
                dt = (DataTable)Testy.frm.grid.DataSource;
                try
                {
                    //pokud se ID operace PO_LAKU vyskytne zapne se Flag poLaku
                    poLaku = (Testy.frm.id_operace_input.Equals(OPERACE_PO_LAKU));


                    // The board version is checked only when the table holds a VER_DPS or
                    // VER_DPS_ONLY row. Modes A and L accept versions 2 and 3, so mode "A" with
                    // version 4 throws, and any other mode throws whatever the version.
                    if (Testy.IsExist("VER_DPS") || Testy.IsExist("VER_DPS_ONLY"))
                    {
                        verDPS = Testy.HeliosVER_DPS();
                        switch (Testy.frm.mod)    //MOD = mod aplikace
                        {
                            case "A":
                            case "L":
                                if (verDPS != 2 && verDPS != 3) throw new Exception("Nespravna verze desky. (povoleno: 2, 3)");
                                break;
                            default:
                                throw new Exception("Neznama kombinace Mod a verDPS.");
                        }
                    }

                    jlink = new JLink(cpuType, ELCORTYP.ULTRAlite);

                    // Walks the rows from last to first because rows are removed inside the loop;
                    // a forward index would skip the row that slides into a removed row's place.
                    for (int i = dt.Rows.Count - 1; i >= 0; i--)
                    {
                        // MakeVersionFilter strips the marker suffix. For example, "VIKO_ON_#A"
                        // becomes "VIKO_ON" in mode A and an empty string in mode L, and the next
                        // check deletes the row with the empty result.
                        dt.Rows[i]["PARAMETR"] = MakeVersionFilter(dt.Rows[i]["PARAMETR"].ToString());

                        //mazání nepodstatných parametrů
                        if (dt.Rows[i]["PARAMETR"].Equals(String.Empty))
                        {
                            dt.Rows.Remove(dt.Rows[i]);
                            continue;
                        }

                        // For the post-lacquer operation, any row whose POPIS contains "_#" is
                        // also dropped; no continue is needed because this is the last step for
                        // the row.
                        if (poLaku)
                        {
                            //pokud se vyskytne znak přípony po laku tak se z tabulky vymažou
                            if (dt.Rows[i]["POPIS"].ToString().Contains("_#")) dt.Rows.Remove(dt.Rows[i]);
                        }
                    }


                    // ReplaceFW runs after the filtering, so it only sees surviving rows; because
                    // dt is passed by ref, it may also put a different table into dt.
                    ReplaceFW(ref dt);


                    Tester_Open_Ppz148C1("PPZ413", 115200, 10);

                    string cp = LoadCheckpoint(Testy.frm.txtVyrC.Text, Testy.frm.id_operace_por_cislo);
                    // A non-empty checkpoint string lowers PADRIC before anything else. Unless
                    // RobotMode is on, the image dialog is modal and blocks until it is closed.
                    if (cp != "")
                    {
                        PardicDown();
                        if (!Testy.frm.RobotMode) { formObrazek = new FormObrazek("Zkontroluj přepínače - ON, Zkontroluj přepínače - ON", Application.StartupPath + "\\Images\\DipE3_ON_90.bmp"); formObrazek.ShowDialog(); }
                    }

                    // With the TESTUJ column visible, only rows with TESTUJ = 1 run; otherwise the
                    // checkpoint string itself is used as the DataTable.Select filter expression.
                    DataRow[] testy = dt.Select(Testy.frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : cp);
                    // Returning here still runs the finally block, so signals are disconnected and
                    // the tester closed even when nothing was selected.
                    if (testy == null || testy.Length.Equals(0)) return;

                    //ověření baterie zálohy ... v UltraLite pouze měření napětí
                    if (Testy.frm.id_operace_input != OPERACE_TEST_MODULU && (Testy.frm.id_operace_input != OPERACE_TEST_PARAM_MODULU))
                    {
                        // Skipped for OPERACE_TEST_MODULU and OPERACE_TEST_PARAM_MODULU. Both DMUX
                        // banks are disabled before the new MUX/DMUX route is set. The averaged DC
                        // voltage must not exceed 0.5 V; a higher reading aborts the run before
                        // any parameter is tested.
                        Testy.DMUXEnable((ModbusPPZ.ADDR)2, false);
                        Testy.DMUXEnable((ModbusPPZ.ADDR)3, false);
                        Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)3, (MUX5)7, (MUX6)2, (MUX7)7);
                        Testy.DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0, (ModbusPPZ.ADDR)3);
                        Testy.MNastav(MERVST.dc_V, 0);
                        Testy.wait.ms(100);
                        double U;
                        CtiPrumer(out U, 100, 300);
                        if (U > 0.5) throw new Exception("V desce je vlozena zal. baterie");
                    }

                    //test SKY vývodu
                    if (Testy.frm.id_operace_input != OPERACE_TEST_MODULU)
                    {
                        // Runs for every operation except OPERACE_TEST_MODULU. BINPIN 4 on address
                        // 3 is held on for 200 ms and released, then the voltage on this route is
                        // averaged, and a reading above 0.2 V aborts the run.
                        Testy.DMUXEnable((ModbusPPZ.ADDR)2, false);
                        Testy.DMUXEnable((ModbusPPZ.ADDR)3, false);
                        Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)3, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)7);
                        Testy.DMUXNastav(0, 0, 7, 0, 0, 0, 0, 0, (ModbusPPZ.ADDR)3);
                        Testy.BINNastav((BINPIN)4, true, (ModbusPPZ.ADDR)3);
                        Testy.wait.ms(200);

                        Testy.BINNastav((BINPIN)4, false, (ModbusPPZ.ADDR)3);
                        Testy.MNastav(MERVST.dc_V, 0);
                        Testy.wait.ms(100);
                        double U;
                        CtiPrumer(out U, 100, 300);
                        if (U > 0.2f) throw new Exception("V desce je vlozen superkapacitor");
                        // Both DMUX banks are disabled again so this route is not left connected
                        // when the first parameter routine starts.
                        Testy.DMUXEnable((ModbusPPZ.ADDR)2, false);
                        Testy.DMUXEnable((ModbusPPZ.ADDR)3, false);
                    }

                    // The encryption state and board serial number are shared static state on
                    // Pelmelio. They are set here and reset in finally so the next board never
                    // inherits them.
                    PELMELIO.Pelmelio.isCrypted = CRYPTED_ELG.Unknown;

                    // UInt32.Parse throws on an empty or non-numeric serial number text, or on one
                    // above 4294967295. That ends the run before any parameter is tested, and the
                    // finally block still resets both Pelmelio fields.
                    Pelmelio.Elcor3_VyrobniCisloDesky = UInt32.Parse(frm.txtVyrC.Text);
                    //nastavení úložiště pro čtení klíčů
                    KeyManager.ClassKeyManager.SetStorage("SQL", "");

                    // Rows run in the order DataTable.Select returned them. An exception thrown by
                    // any routine leaves the loop, and the remaining rows are not run.
                    foreach (DataRow row in testy)
                    {
                        // A row is skipped when its name is empty or when Namereno already returns
                        // a value for it. Several routines below store more than one value per
                        // call; EVC_CHECK, for example, writes all six EVC_CHECK_* and EVC_OMEZ_*
                        // rows.
                        string parametr = row["PARAMETR"].ToString();

                        //pokud je rádek prazdný nebo je parametr již naměřen, tak ho preskoc
                        if (String.IsNullOrEmpty(parametr) || !String.IsNullOrEmpty(Namereno(parametr))) { continue; }

                        Testy.frm.Blikej_gridem(parametr);
                        // A name not listed in any case passes through the switch with no action
                        // and no error; many labels share one routine.
                        switch (parametr)
                        {
                            case "POLE": Tester_identif(); break;
                            case "POLE_D_VYR_C": Tester_identif(); break;
                            case "POLE_D_VYR_C2": Tester_identif(); break;

                            case "TESTER_VYR_C": Tester_identif(); break;

                            case "PADRIC_DOWN": PardicDown(); break;
                            case "PADRIC_UP": PardicUp(); break;

                            // Both labels run KalibZ, which stores KALIBZ0 and KALIBZ1 in the same
                            // call.
                            case "KALIBZ0":
                            case "KALIBZ1": KalibZ(); break;

                            // EVC_CHECK fills all six of these rows in one call.
                            case "EVC_CHECK_I_MIN":
                            case "EVC_CHECK_I_MAX":
                            case "EVC_CHECK_U_MIN":
                            case "EVC_CHECK_U_MAX":
                            case "EVC_OMEZ_MIN":
                            case "EVC_OMEZ_MAX":
                                EVC_CHECK(); break;

                            case "PREP_M_OFF":
                            case "PREP_S_OFF":
                            case "PREP_M_ON":
                            case "PREP_S_ON":
                            case "VIKO_ON":
                            case "VIKO_OFF":
                            case "PROG_FW_KLAV":
                            case "JAZ_IN_0":
                            case "JAZ_IN_1":
                            case "VCC_PWDN_1_MIN":
                            case "VCC_PWDN_1_MAX":
                            case "NAP_DROP_MIN":
                            case "NAP_DROP_MAX":
                            case "LDO_3V_MIN":
                            case "LDO_3V_MAX":
                            case "INT_KLAV_1_MIN":
                            case "INT_KLAV_1_MAX":
                            case "I2C_SCL1_1":
                            case "I2C_SDA1_1":
                            case "BAT_CMP_1":
                            case "BAT_CMP_0":
                            case "VCC_MEM_1_MIN":
                            case "VCC_MEM_1_MAX":
                            case "VCC_MEM_0_MIN":
                            case "VCC_MEM_0_MAX":
                            case "RST_KLAV_1_MIN":
                            case "RST_KLAV_1_MAX":
                            case "RST_KLAV_0_MIN":
                            case "RST_KLAV_0_MAX":
                            case "VCC_HIE_1_MIN":
                            case "VCC_HIE_1_MAX":
                            case "VCC_HIE_0_MIN":
                            case "VCC_HIE_0_MAX":
                            case "VCC_DISP_1_MIN":
                            case "VCC_DISP_1_MAX":
                            case "VCC_DISP_0_MIN":
                            case "VCC_DISP_0_MAX":
                            case "DISP_A0_1_MIN":
                            case "DISP_A0_1_MAX":
                            case "DISP_A0_0_MIN":
                            case "DISP_A0_0_MAX":
                            case "DISP_RES_1_MIN":
                            case "DISP_RES_1_MAX":
                            case "DISP_RES_0_MIN":
                            case "DISP_RES_0_MAX":
                            case "DISP_CS_1_MIN":
                            case "DISP_CS_1_MAX":
                            case "DISP_CS_0_MIN":
                            case "DISP_CS_0_MAX":
                            case "DISP_DOUT_1_MIN":
                            case "DISP_DOUT_1_MAX":
                            case "DISP_DOUT_0_MIN":
                            case "DISP_DOUT_0_MAX":
                            case "DISP_CLK_1_MIN":
                            case "DISP_CLK_1_MAX":
                            case "DISP_CLK_0_MIN":
                            case "DISP_CLK_0_MAX":
                            case "BACKLIT_1_MIN":
                            case "BACKLIT_1_MAX":
                            case "BACKLIT_0_MIN":
                            case "BACKLIT_0_MAX":
                            case "VLCD_1_MIN":
                            case "VLCD_1_MAX":
                            case "VLCD_0_MIN":
                            case "VLCD_0_MAX":
                            case "CIDLOP_1_MIN":
                            case "CIDLOP_1_MAX":
                            case "CIDLOP_0_MIN":
                            case "CIDLOP_0_MAX":
                            case "CIDLOT_1_MIN":
                            case "CIDLOT_1_MAX":
                            case "CIDLOT_0_MIN":
                            case "CIDLOT_0_MAX":
                            case "LED_MIN":
                            case "LED_MAX":
                            case "DO_DO1L_1_MIN":
                            case "DO_DO1L_1_MAX":
                            case "DO_DO1L_0_MIN":
                            case "DO_DO1L_0_MAX":
                            case "DO_DO1H_1_MIN":
                            case "DO_DO1H_1_MAX":
                            case "DO_DO1H_0_MIN":
                            case "DO_DO1H_0_MAX":
                            case "DO_DO2L_1_MIN":
                            case "DO_DO2L_1_MAX":
                            case "DO_DO2L_0_MIN":
                            case "DO_DO2L_0_MAX":
                            case "DO_DO2H_1_MIN":
                            case "DO_DO2H_1_MAX":
                            case "DO_DO2H_0_MIN":
                            case "DO_DO2H_0_MAX":
                            case "OSC32_MIN":
                            case "OSC32_MAX": Vstupy_Vystupy_CPU(); break;

                            case "BAT_POL_U_MIN":
                            case "BAT_POL_U_MAX":
                            case "BAT_POL_I_MIN":
                            case "BAT_POL_I_MAX":
                                Baterie_EVC(); break;

                            case "ZAP_GSM_1_MIN":
                            case "ZAP_GSM_1_MAX":
                            case "ZAP_GSM_0_MIN":
                            case "ZAP_GSM_0_MAX":
                            case "PWRKEY_1_MIN":
                            case "PWRKEY_1_MAX":
                            case "PWRKEY_0_MIN":
                            case "PWRKEY_0_MAX":
                            case "MOD_CHECK_I_MIN":
                            case "MOD_CHECK_I_MAX":
                            case "MOD_CHECK_U_MIN":
                            case "MOD_CHECK_U_MAX":
                            case "MOD_1V8_MIN":
                            case "MOD_1V8_MAX":
                            case "MOD_SIM_MIN":
                            case "MOD_SIM_MAX":
                            case "MOD_SIM_LOAD_MIN":
                            case "MOD_SIM_LOAD_MAX":
                            case "MOD_LOAD_I_MIN":
                            case "MOD_LOAD_I_MAX":
                            case "MOD_LOAD_U_MIN":
                            case "MOD_LOAD_U_MAX":
                            case "MOD_DROP_MIN":
                            case "MOD_DROP_MAX":
                            case "MOD_PROG_SIM7020E":
                            case "MOD_IMEI":
                            case "MOD_VER_SW":
                            case "MOD_COMP_OK_MIN":
                            case "MOD_COMP_OK_MAX":
                            case "MOD_PSM_1":
                            case "MOD_COMP_OFF_MIN":
                            case "MOD_COMP_OFF_MAX":
                            case "MOD_PSM_0":
                            case "MOD_COMP_ON_MIN":
                            case "MOD_COMP_ON_MAX":
                            case "MOD_CELL_U_MIN":
                            case "MOD_CELL_U_MAX":
                                Modem(); break;

                            case "I_KLID_MIN":
                            case "I_KLID_MAX":
                            case "I_ZKRAT_3V6_MIN":
                            case "I_ZKRAT_3V6_MAX":
                            case "I_ZKRAT_Q25_3V6_MIN":
                            case "I_ZKRAT_Q25_3V6_MAX":
                            case "I_ZKRAT_Q27_3V6_MIN":
                            case "I_ZKRAT_Q27_3V6_MAX":
                            case "I_ZKRAT_2V_MIN":
                            case "I_ZKRAT_2V_MAX":
                            case "I_ZKRAT_Q25_2V_MIN":
                            case "I_ZKRAT_Q25_2V_MAX":
                            case "I_ZKRAT_Q27_2V_MIN":
                            case "I_ZKRAT_Q27_2V_MAX":
                            case "I_LOAD_330_MIN":
                            case "I_LOAD_330_MAX":
                            case "U_OMEZ_330_MIN":
                            case "U_OMEZ_330_MAX":
                            case "I_LOAD_600_MIN":
                            case "I_LOAD_600_MAX":
                            case "U_LOAD_600_MIN":
                            case "U_LOAD_600_MAX":
                                Omezovac_modemu(); break;

                            case "BATM_POL_U_MIN":
                            case "BATM_POL_U_MAX":
                            case "BATM_POL_I_MIN":
                            case "BATM_POL_I_MAX":
                            case "BATM_I_KLID_MIN":
                            case "BATM_I_KLID_MAX":
                            case "BATM_OMEZ_D_MIN":
                            case "BATM_OMEZ_D_MAX":
                            case "BATM_OMEZ_R_MIN":
                            case "BATM_OMEZ_R_MAX":
                                Baterie_modemu();
                                break;

                            // SaveCheckpoint is called at the CHECKPOINT row's position in the run
                            // order, between the routines before and after it.
                            case "CHECKPOINT": SaveCheckpoint(); break;
                            case "PROG_LOADER":
                            case "PROG_METROLOG":
                            case "PROG_SW":
                            case "PROG_PARAM":
                            case "PROG_USER_DATA":
                            case "PROG_KEYS":
                                PROG();
                                break;

                            case "TEST_CRC_FW": TEST_CRC_FW(); break;

                            case "VER_SW":
                            case "VER_LOAD":
                            case "FLASH":
                                VerSwLoad();
                                break;

                            // As a table row, VER_DPS runs VyrInfoElcorLite, which is separate
                            // from the HeliosVER_DPS check done before the loop.
                            case "VER_DPS": VyrInfoElcorLite(); break;



                            case "VCC_36_MIN":
                            case "VCC_36_MAX":
                            case "VCC_P_MIN":
                            case "VCC_P_MAX":
                            case "VBAT_P_MIN":
                            case "VBAT_P_MAX":
                            case "VCC_PWDN1_MIN":
                            case "VCC_PWDN1_MAX":
                            case "I_ZALB_ACT_MIN":
                            case "I_ZALB_ACT_MAX":
                            case "U_ZALB_ACT_MIN":
                            case "U_ZALB_ACT_MAX":
                            case "ZALB_P_MIN":
                            case "ZALB_P_MAX":
                            case "VCC_27_MIN":
                            case "VCC_27_MAX":
                            case "VCC_PWDN0_MIN":
                            case "VCC_PWDN0_MAX":
                            case "I_ZALB_ZAL_MIN":
                            case "I_ZALB_ZAL_MAX":
                            case "U_RZAL_MIN":
                            case "U_RZAL_MAX":
                            case "U_DZAL_MIN":
                            case "U_DZAL_MAX":
                            case "VCC_32_MIN":
                            case "VCC_32_MAX": FW_CPU_napajeni(); break;

                            case "DI1_LF":
                            case "DI2_LF":
                            case "DI1_HF":
                            case "DI2_HF":
                            case "DI_GND_MIN":
                            case "DI_GND_MAX":
                            case "IB0_TXD_RXD":
                            case "I2C0_TEMP":
                            case "I2C2_KLAV":
                            case "PIEZO_MIN":
                            case "PIEZO_MAX":
                            case "VBATM_P_MIN":
                            case "VBATM_P_MAX":
                            case "INT_TEMP_MIN":
                            case "INT_TEMP_MAX":
                            case "BAT_IAVG_MIN":
                            case "BAT_IAVG_MAX":
                            case "BAT_IKL_MIN":
                            case "BAT_IKL_MAX": FW_CPU_funkcionalita(); break;

                            case "S1":
                            case "S2":
                            case "S3":
                            case "S4":
                            case "S5":
                            case "S6":
                                Klavesy();
                                break;

                        }


                    }



                }
                finally
                {
                    // Signals are dropped before PADRIC moves. PardicUp runs only when a PADRIC_UP
                    // row exists and Testy.Stav reports false for it, so a row already in a true
                    // state is not repeated.
                    OdpojSignal();
                    if (Testy.IsExist("PADRIC_UP")) if (!Testy.Stav("PADRIC_UP")) PardicUp();
                    // Called a second time because PardicUp routes usbC1 through
                    // NastavKomunikaciMotory, which would otherwise stay connected when the tester
                    // closes.
                    OdpojSignal();
                    Testy.Tester_Close();
                    Pelmelio.isCrypted = CRYPTED_ELG.Unknown;
                    Pelmelio.Elcor3_VyrobniCisloDesky = 0x00;
                }
            }

            /// <summary>
            /// Returns the name with its "_#" suffix removed, or an empty string when a marker does
            /// not match the current setup. Tokens are compared whole after splitting on "_#", so
            /// "X_#A_#G" needs both mode A and the graph radio button. A and L test frm.mod; G and
            /// S test the named radio buttons and, when checked, also set the shared
            /// segmentovyDisplej flag. A name without "_#", or one starting with it (IndexOf
            /// returns 0), comes back unchanged.
            /// </summary>
            private static string MakeVersionFilter(string parametr)
            {
                if (parametr.IndexOf("_#") > 0)
                {

                    string[] SplitParametr = parametr.Split(new string[] { "_#" }, StringSplitOptions.None);
                    parametr = SplitParametr[0];

                    if (SplitParametr.FirstOrDefault(stringToCheck => stringToCheck.Equals("A")) != null)
                    {
                        //pokud není pro variantu Automat není tento rádek potřeba
                        if (frm.mod != "A") parametr = "";
                    }

                    if (SplitParametr.FirstOrDefault(stringToCheck => stringToCheck.Equals("L")) != null)
                    {
                        //pokud není pro variantu Lab není tento rádek potřeba
                        if (frm.mod != "L") parametr = "";
                    }


                    // Because Parametry visits rows from last to first, segmentovyDisplej keeps
                    // the value from the last G or S row evaluated, which is the one nearest the
                    // top of the table.
                    if (SplitParametr.FirstOrDefault(stringToCheck => stringToCheck.Equals("G")) != null)
                    {

                        // Controls.Find searches nested controls, and indexing [0] needs a control
                        // with this name to exist, otherwise it throws; the same holds for
                        // radioButtonSegment below.
                        if(!((RadioButton)frm.flowLayoutPanel1.Controls.Find("radioButtonGraph",true)[0]).Checked) parametr = "";
                        else segmentovyDisplej = false;

                    }

                    if (SplitParametr.FirstOrDefault(stringToCheck => stringToCheck.Equals("S")) != null)
                    {

                        if (!((RadioButton)frm.flowLayoutPanel1.Controls.Find("radioButtonSegment", true)[0]).Checked) parametr = "";
                        else segmentovyDisplej = true;

                    }

                }
                return parametr;
            }



            /// <summary>
            /// Returns the tester outputs to an idle state: it clears all binary outputs on
            /// addresses 2 and 3, disables both DMUX banks, sets every MUX to 7, zeroes both
            /// sources and waits 100 ms. It does nothing when tester is null, so the finally block
            /// can call it without a tester object.
            /// </summary>
            private static void OdpojSignal()
            {
                if (tester == null) return;
                Testy.BINNastav(0, (ModbusPPZ.ADDR)2);
                Testy.BINNastav(0, (ModbusPPZ.ADDR)3);
                Testy.DMUXEnable((ModbusPPZ.ADDR)2, false);
                Testy.DMUXEnable((ModbusPPZ.ADDR)3, false);
                Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)7, (MUX7)7);
                Testy.ZNastav(0, 0);
                Testy.wait.ms(100);


            }

            /// <summary>
            /// Powers the board in a fixed order. Pin1 on address 2 is switched off, the two source
            /// voltages are set, pin16 is switched on, and only then is pin1 switched back on, with
            /// a 100 ms wait after each step. EVC_CHECK calls it as Zapni_zdroje(3.6, 0).
            /// </summary>
            private static void Zapni_zdroje(double U0, double U1)
            {
                Testy.BINNastav(BINPIN.pin1, false, (ModbusPPZ.ADDR)2);
                Testy.wait.ms(100);
                Testy.ZNastav(U0, U1);
                Testy.wait.ms(100);
                Testy.BINNastav(BINPIN.pin16, true, (ModbusPPZ.ADDR)2);
                Testy.wait.ms(100);
                Testy.BINNastav(BINPIN.pin1, true, (ModbusPPZ.ADDR)2);
                Testy.wait.ms(100);
            }


            /// <summary>
            /// Lowers PADRIC and records PADRIC_DOWN as OK. If the upper status is not reported
            /// first, it drives UP by PADRIC_POJEZD + 5 and checks again, so the DOWN move of
            /// PADRIC_POJEZD starts from the top. Either failed status check throws with the text
            /// from StatusStr.
            /// </summary>
            private static void PardicDown()
            {
                String parametr = "PADRIC_DOWN";
                // The tester and the usbC1 link are ensured here because PardicDown is called both
                // from the checkpoint branch of Parametry and from the switch.
                Testy.EnsureTesterAndUsbC1Ppz148("PPZ413", 38400);
                NastavKomunikaciMotory();

                PADRIC padric = new PADRIC(usbC1, 247);
                if (!padric.StatusIsHorniKoncak())
                {

                    padric.Posun(TestCfg.PADRIC_POJEZD + 5, 10, PADRIC.eSmer.UP);
                    padric.Stop();
                    if (!padric.StatusIsHorniKoncak()) throw new Exception("Padric error " + String.Join(", ", padric.StatusStr()));
                }
                padric.Posun(TestCfg.PADRIC_POJEZD, 10, PADRIC.eSmer.DOWN);
                padric.Stop();
                if (!padric.StatusIsDolniKoncak()) throw new Exception("Padric error " + String.Join(", ", padric.StatusStr()));

                Testy.frm.Uloz_do_table(parametr, "OK");
            }

            /// <summary>
            /// Raises PADRIC by PADRIC_POJEZD + 5, five more than PardicDown's downward travel,
            /// then throws with the StatusStr text if the upper status is not reported. Parametry's
            /// finally block also calls it, so it can run after a failed or stopped run.
            /// </summary>
            private static void PardicUp()
            {
                String parametr = "PADRIC_UP";
                Testy.frm.StopTest = false; //příkaz z ovládání aplikace skrze ZASTAV je nutno vynulovat
                Testy.EnsureTesterAndUsbC1Ppz148("PPZ413", 38400);
                NastavKomunikaciMotory();

                PADRIC padric = new PADRIC(usbC1, 247);
                padric.Posun(TestCfg.PADRIC_POJEZD + 5, 10, PADRIC.eSmer.UP);
                padric.Stop();
                if (!padric.StatusIsHorniKoncak()) throw new Exception("Padric error " + String.Join(", ", padric.StatusStr()));

                Testy.frm.Uloz_do_table(parametr, "OK");
            }

            /// <summary>
            /// Measures KALIBZ0 and KALIBZ1 on two routes that differ only in the last DMUX
            /// position on address 3 (3, then 2). Each value is stored before the next route is
            /// set, and the 300 ms waits let each route settle before its reading. KalibZ0 and
            /// KalibZ1 both get 3.6 and 0.1, and all signals are disconnected afterwards.
            /// </summary>
            private static void KalibZ()
            {
                Testy.BINNastav(0, (ModbusPPZ.ADDR)2);
                Testy.BINNastav(0, (ModbusPPZ.ADDR)3);
                Testy.DMUXEnable((ModbusPPZ.ADDR)2, false);
                Testy.DMUXEnable((ModbusPPZ.ADDR)3, false);
                Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)3);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 3, 3, (ModbusPPZ.ADDR)3);
                Testy.wait.ms(300);
                Testy.MNastav(MERVST.dc_V, 0);
                Testy.wait.ms(100);
                double U0 = Testy.KalibZ0(3.6, 0.1);
                Testy.frm.Uloz_do_table("KALIBZ0", U0.ToString(), 3);

                Testy.DMUXEnable((ModbusPPZ.ADDR)2, false);
                Testy.DMUXEnable((ModbusPPZ.ADDR)3, false);
                Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)2, (MUX7)3);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 3, 2, (ModbusPPZ.ADDR)3);
                Testy.wait.ms(300);
                double U1 = Testy.KalibZ1(3.6, 0.1);
                Testy.frm.Uloz_do_table("KALIBZ1", U1.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Sets usbC1, the link PardicDown and PardicUp use, to 38400 baud with DTR off. Both
            /// DMUX banks are disabled before the MUX setting and DMUX positions 7, 7 on address 3
            /// are applied, followed by a 100 ms settle.
            /// </summary>
            private static void NastavKomunikaciMotory()
            {
                Testy.usbC1.SetBaud(38400);
                Testy.usbC1.SetDtr(false);
                Testy.DMUXEnable((ModbusPPZ.ADDR)2, false);
                Testy.DMUXEnable((ModbusPPZ.ADDR)3, false);
                Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)6, (MUX5)5, (MUX6)2, (MUX7)7);
                Testy.DMUXNastav(0, 0, 0, 0, 7, 7, 0, 0, (ModbusPPZ.ADDR)3);
                Testy.wait.ms(100);
            }

            /// <summary>
            /// Same pattern as NastavKomunikaciMotory but at 115200 baud. MUX7 is set to 1, and the
            /// DMUX call on address 2 selects 5 in its last position only.
            /// </summary>
            private static void NastavKomunikaciHIE()
            {
                Testy.usbC1.SetBaud(115200);
                Testy.usbC1.SetDtr(false);
                Testy.DMUXEnable((ModbusPPZ.ADDR)2, false);
                Testy.DMUXEnable((ModbusPPZ.ADDR)3, false);
                Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)6, (MUX5)5, (MUX6)2, (MUX7)1);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 5, (ModbusPPZ.ADDR)2);

                Testy.wait.ms(100);
            }

            /// <summary>
            /// Uses the same baud rate and MUX settings as NastavKomunikaciMotory; only the DMUX
            /// selection differs, with 1 in the fifth and sixth positions on address 2.
            /// </summary>
            private static void NastavKomunikaciModem()
            {
                Testy.usbC1.SetBaud(38400);
                Testy.usbC1.SetDtr(false);
                Testy.DMUXEnable((ModbusPPZ.ADDR)2, false);
                Testy.DMUXEnable((ModbusPPZ.ADDR)3, false);
                Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)6, (MUX5)5, (MUX6)2, (MUX7)7);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 1, 0, 0, (ModbusPPZ.ADDR)2);
                Testy.wait.ms(100);
            }

            /// <summary>
            /// Identical to NastavKomunikaciModem except that the DMUX call targets address 3 with
            /// every position 0.
            /// </summary>
            private static void NastavKomunikaciModemService()
            {

                Testy.usbC1.SetBaud(38400);
                Testy.usbC1.SetDtr(false);
                Testy.DMUXEnable((ModbusPPZ.ADDR)2, false);
                Testy.DMUXEnable((ModbusPPZ.ADDR)3, false);
                Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)6, (MUX5)5, (MUX6)2, (MUX7)7);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, (ModbusPPZ.ADDR)3);
                Testy.wait.ms(100);
            }

            /// <summary>
            /// Sets MUX5 to 1 with DMUX position 5 selected on address 2 and holds it for 100 ms.
            /// It then switches MUX5 to 0 and right after sets every MUX to 7, with no wait between
            /// those two calls. The DMUX selection on address 2 is left as set.
            /// </summary>
            private static void Reset_CPU()
            {
                Testy.DMUXEnable((ModbusPPZ.ADDR)3, false);
                Testy.DMUXEnable((ModbusPPZ.ADDR)2, false);
                Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)1, (MUX6)7, (MUX7)7);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, (ModbusPPZ.ADDR)2);
                Testy.wait.ms(100);
                Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)0, (MUX6)7, (MUX7)7);
                Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)7, (MUX6)7, (MUX7)7);
            }

            /// <summary>
            /// Sends the same Protokol5Toshiba command on the given link up to three times,
            /// checking for a stop request before each send. The command is cast from
            /// OPERACE_READ_SQL and passed 1000 and 1. The first send that throws ends the method
            /// quietly; if all three succeed it returns after the third.
            /// </summary>
            private static void UspiProcesor(Usb.USB usbC)
            {
                for (int i = 0; i < 3; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        Pelmelio.Protokol5Toshiba(usbC, (VYROBNI_PRIKAZ)OPERACE_READ_SQL, 1000, 1);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            }

            /// <summary>
            /// Checks the EVC supply in three steps and stores six values: the current drawn at 3.6
            /// V, a voltage on a second route and a current on a third route. Each value goes to
            /// both its _MIN and _MAX rows. Only the Stav results of the current and voltage _MIN
            /// rows are checked, each throwing its own message; the EVC_OMEZ value is stored
            /// without a check here.
            /// </summary>
            private static void EVC_CHECK()
            {
                OdpojSignal();
                VybijKondyVCC();

                string parametr = "EVC_CHECK_I_MIN";
                Testy.DMUXEnable((ModbusPPZ.ADDR)3, false);
                Testy.DMUXEnable((ModbusPPZ.ADDR)2, false);
                Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)7, (MUX3)7, (MUX4)7, (MUX5)1, (MUX6)7, (MUX7)7);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, (ModbusPPZ.ADDR)2);
                Zapni_zdroje(3.6, 0);
                Testy.MNastav(MERVST.dc_mA, 0);

                Testy.wait.ms(100);
                double I;
                Testy.CekejNaInterval(parametr, out I, 3, 100, 5000);
                CtiPrumer(out I, 100, 300);

                Testy.frm.Uloz_do_table(parametr, I.ToString());
                Testy.frm.Uloz_do_table("EVC_CHECK_I_MAX", I.ToString());
                if (!Testy.Stav(parametr)) throw new Exception("Není vložena deska nebo problém s napájením EVC části");

                parametr = "EVC_CHECK_U_MIN";
                // Only MUX2, MUX6 and the third DMUX position change from the current route, and
                // the meter switches to DC volts; the power set by Zapni_zdroje stays on.
                Testy.MUXNastav((MUX0)7, (MUX1)7, (MUX2)3, (MUX3)7, (MUX4)7, (MUX5)1, (MUX6)2, (MUX7)7);
                Testy.DMUXNastav(0, 0, 4, 0, 0, 5, 0, 0, (ModbusPPZ.ADDR)2);
                Testy.MNastav(MERVST.dc_V, 0);

                Testy.wait.ms(100);
                double U;
                // A single MCti reading is used here instead of an average.
                MCti(out U);

                Testy.frm.Uloz_do_table(parametr, U.ToString(), 2);
                Testy.frm.Uloz_do_table("EVC_CHECK_U_MAX", U.ToString(), 2);
                if (!Testy.Stav(parametr)) throw new Exception("Problém s napájením EVC části - nutno opravit desku");

                parametr = "EVC_OMEZ_MIN";
                Testy.DMUXEnable((ModbusPPZ.ADDR)3, false);
                Testy.DMUXEnable((ModbusPPZ.ADDR)2, false);
                // Both DMUX banks are disabled before this third route. The meter mode is given as
                // (MERVST)0, CekejNaInterval gets an extra 300 argument, and its result is stored
                // directly with no averaging step.
                Testy.MUXNastav((MUX0)2, (MUX1)7, (MUX2)5, (MUX3)7, (MUX4)7, (MUX5)1, (MUX6)7, (MUX7)1);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, (ModbusPPZ.ADDR)2);

                Testy.MNastav((MERVST)0, 0);
                Testy.wait.ms(100);
                Testy.CekejNaInterval(parametr, out I, 3, 100, 3000, 300);
                Testy.frm.Uloz_do_table(parametr, I.ToString());
                Testy.frm.Uloz_do_table("EVC_OMEZ_MAX", I.ToString());
                // Leaves every route and source off so the next routine starts from idle.
                OdpojSignal();
            }




        }
    }
}
