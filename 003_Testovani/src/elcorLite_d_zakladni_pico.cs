/*
 * Runs the production test of one board on a tester controlled over Modbus. Parametry filters the
 * parameter grid by board variant and operation, opens the tester and two USB converters, and
 * checks that no backup battery is fitted. It then walks the selected rows and hands each
 * parameter name to the routine that measures its group. The routines share state set in
 * Parametry, such as pico2, the JLink object, the open tester connections and the PELMELIO serial
 * number, so they depend on it having run first. Each routine switches the tester's multiplexers,
 * binary outputs and supplies, takes readings and stores them with Uloz_do_table. OdpojSignal
 * returns the tester to an all-off state, and Parametry's finally block also closes the ports and
 * clears PELMELIO.
 */
using System;
using System.IO.Ports;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Telves.Comms.Core.Enums;
using GenDB;
using Ciselniky;
using static Testovani.Testy.elcorLite_d_zakladni_modA;


namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcorLite_d_zakladni_pico
        {
            /// <summary>
            /// pico2 is set in Parametry before any test routine runs. It selects the JLink CPU
            /// type and the switch and button ports and pins read in d20_PREP_M_OFF.
            /// </summary>
            static bool pico2 = false, testModulu = false; // pico2: sestava 2851 (druha varianta CPU)
            #region Parametry
            /// <summary>
            /// Setup runs inside the try, so a failed check, an exception or the early return when
            /// no rows are selected all still reach the finally block that disconnects the tester
            /// and resets PELMELIO.
            /// </summary>
            public static void Parametry()
            {
                // The DataSource table itself is edited here, so the rows removed or renamed below
                // are the ones the later Select and the test loop see.
                DataTable grid_table = (DataTable) frm.grid.DataSource;


                try
                {
                    // poLaku is true only for the after-lacquer operation; the filter below uses
                    // it to drop every row whose description carries the variant marker.
                    poLaku = frm.id_operace_input.Equals(OPERACE_PO_LAKU);
                    if (frm.id_sestava.Equals(2851))
                    {
                        pico2 = true;
                    }
                    else
                    {
                        pico2 = false;
                    }

                    // The board version is read only when the grid lists a version parameter. Any
                    // value other than 1 or 2 throws before Tester_Open is reached, so no ports
                    // are opened for a wrong board.
                    if (IsExist("VER_DPS") || IsExist("VER_DPS_ONLY"))
                    {
                        verDPS = HeliosVER_DPS();
                        if (verDPS != 1 && verDPS != 2)
                            throw new Exception("Nespravna verze desky. (povoleno: 1, 2)");
                    }
                    // The JLink object is built from pico2 before the loop, so every JTAG step in
                    // the test routines uses the CPU type matching the assembly.
                    jlink = new JLink(pico2 ? cpuType2 : cpuType, pico2 ? ELCORTYP.RA2L1 : ELCORTYP.RA2L1_32kb, null, 0);
                    #region GetParam



                    // Iterating from the last row down lets rows be removed without shifting the
                    // indices still to be visited. An empty name from MakeVersionFilter means the
                    // row belongs to a display variant that is not selected, so the row is
                    // removed.
                    for (int i = grid_table.Rows.Count - 1; i >= 0; i--)
                    {
                        grid_table.Rows[i]["PARAMETR"] = MakeVersionFilter(grid_table.Rows[i]["PARAMETR"].ToString());
                        if (grid_table.Rows[i]["PARAMETR"].Equals(string.Empty))
                        {
                            grid_table.Rows.Remove(grid_table.Rows[i]);
                        }
                        else if (poLaku && grid_table.Rows[i]["POPIS"].ToString().Contains("_#"))
                        {
                            // After lacquering, rows whose description contains the variant marker
                            // are removed even when their name survived the filter.
                            grid_table.Rows.Remove(grid_table.Rows[i]);
                        }

                    }
                    ReplaceFW(ref grid_table);
                    // Ports are opened only after validation and filtering. From here on, any
                    // failure depends on the finally block to close them. Both USB converters run
                    // at 115200 Bd.
                    Tester_Open("PPZ380", 3);
                    usbC0.Open_Desc("PPZ148C0", 115200);
                    usbC1.Open_Desc("PPZ148C1", 115200);

                    // A non-empty checkpoint for this serial number and operation order makes the
                    // operator confirm the switch picture first. The same text is then the row
                    // filter when the TESTUJ column is hidden.
                    string checkpoint = LoadCheckpoint(frm.txtVyrC.Text, frm.id_operace_por_cislo);
                    if (checkpoint != "")
                    {
                        formObrazek = new FormObrazek("Zkontroluj přepínače - ON, Zkontroluj přepínače - ON",
                                Application.StartupPath + @"\Images\DipE3_ON_90.bmp");
                        formObrazek.ShowDialog();
                    }
                    // With TESTUJ visible, only the rows the operator ticked are run; otherwise
                    // the checkpoint string is passed to Select as the filter expression.
                    DataRow[] radky = grid_table.Select(frm.grid.Columns["TESTUJ"].Visible
                                                       ? "TESTUJ = 1"
                                                       : checkpoint);
                    if (radky == null || radky.Length.Equals(0))
                    {
                        // Nothing is left to test; this return still passes through finally, which
                        // disconnects the tester and closes the ports.
                        return;
                    }
                    // Outside the two module-test operations, the board must not carry a backup
                    // battery. The multimeter is routed through MUX4, and an averaged DC reading
                    // above 0.5 V stops the run before any test routine executes.
                    if (frm.id_operace_input != Testy.OPERACE_TEST_MODULU && frm.id_operace_input != Testy.OPERACE_TEST_PARAM_MODULU)
                    {
                        DMUXEnable(ModbusPPZ.ADDR.MM1);
                        DMUXEnable(ModbusPPZ.ADDR.MM2);
                        MUXNastav(Tester.MUX0.OFF, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.MULTIMETR,
                            Tester.MUX5.OFF, Tester.MUX6.ZATIZ, Tester.MUX7.OFF);
                        DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0, ModbusPPZ.ADDR.MM2);
                        wait.ms(100);
                        MNastav(Tester.MERVST.VOLT_DC, 0);
                        double napVst;
                        CtiPrumer(out napVst, 100, 300);
                        if (napVst > 0.5) throw new Exception("V desce je vlozena zal. baterie");
                    }
                    // PELMELIO state is static and shared. It is reset here and again in finally,
                    // so one board's encryption state and serial number never carry over to the
                    // next run. uint.Parse throws if the serial number field is not a plain
                    // unsigned number, which also ends the run through finally.
                    PELMELIO.Pelmelio.isCrypted = PELMELIO.CRYPTED_ELG.Unknown;

                    PELMELIO.Pelmelio.Elcor3_VyrobniCisloDesky = uint.Parse(frm.txtVyrC.Text);
                    #endregion

                    KeyManager.ClassKeyManager.SetStorage("SQL", "");

                    foreach (DataRow radek in radky)
                    {

                        // Rows with an empty name, or with a value already reported by Namereno,
                        // are skipped. Many names below map to one routine that stores values for
                        // its whole group, and this check keeps the other rows of that group from
                        // repeating the measurement once their values are recorded.
                        string sTest = radek["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(sTest) || !string.IsNullOrEmpty(Namereno(sTest)))
                        {
                            continue;
                        }
                        frm.Blikej_gridem(sTest);
                        // Each case list holds every parameter that one routine fills. The first
                        // row of a group reached in the loop triggers the whole routine.
                        switch (sTest)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "POLE_D_VYR_C2":
                            case "TESTER_VYR_C":
                                Tester_identif();// kontrola identifikace testeru
                                break;
                            case "CHECKPOINT":
                                SaveCheckpoint();
                                break;
                            case "KALIBZ0":
                            case "KALIBZ1":
                                KalibZ();
                                break;
                            case "d20_PREP_M_OFF":
                            case "PREP_S_OFF":
                            case "PREP_M_ON":
                            case "PREP_S_ON":
                            case "VIKO_ON":
                            case "VIKO_OFF":
                                // One pass of d20_PREP_M_OFF stores all six switch and button
                                // values.
                                d20_PREP_M_OFF();
                                break;

                            case "READ_USER_DATA":
                                READ_USER_DATA();
                                break;
                            case "PROG_LOADER":
                            case "PROG_METROLOG":
                            case "PROG_SW":
                            case "PROG_PARAM":
                            case "PROG_USER_DATA":
                            case "PROG_KEYS":
                                PROG();
                                break;
                            case "VER_SW":
                            case "VER_LOAD":
                            case "FLASH":
                                VerSwLoad();
                                break;
                            case "VER_DPS":
                                VyrInfoElcorLite();
                                break;
                            case "d10_BAT_POL_U_MIN":
                            case "d10_BAT_POL_U_MAX":
                            case "BAT_POL_I_MIN":
                            case "BAT_POL_I_MAX":
                            case "BAT_OMEZ_MIN":
                            case "BAT_OMEZ_MAX":
                                // One call covers battery polarity voltage, charge current and
                                // limit voltage, and stores both the MIN and MAX row of each.
                                d10_BAT_POL_U_MIN();
                                break;

                            case "d21_ENT_1":
                            case "d21_ENT_0":
                            case "ESC_1":
                            case "ESC_0":
                            case "DI2_1":
                            case "DI2_0":
                            case "TX0_1_MIN":
                            case "TX0_1_MAX":
                            case "TX0_0_MIN":
                            case "TX0_0_MAX":
                            case "HFOSC_MIN":
                            case "HFOSC_MAX":
                                d21_ENT_1();
                                break;
                            case "d22_JAZ_IN_0":
                            case "d22_JAZ_IN_1":
                            case "BAT_CMP_1":
                            case "BAT_CMP_0":
                            case "VCC_MEM_1_MIN":
                            case "VCC_MEM_1_MAX":
                            case "VCC_MEM_0_MIN":
                            case "VCC_MEM_0_MAX":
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
                            case "OPT_VCC_MIN":
                            case "OPT_VCC_MAX":
                            case "LED_MIN":
                            case "LED_MAX":
                            case "ZAP_GSM_1_MIN":
                            case "ZAP_GSM_1_MAX":
                            case "ZAP_GSM_0_MIN":
                            case "ZAP_GSM_0_MAX":
                            case "SLEEP_1_MIN":
                            case "SLEEP_1_MAX":
                            case "SLEEP_0_MIN":
                            case "SLEEP_0_MAX":
                            case "PSM_1_MIN":
                            case "PSM_1_MAX":
                            case "PSM_0_MIN":
                            case "PSM_0_MAX":
                            case "UBATM_OFF_MIN":
                            case "UBATM_OFF_MAX":
                                d22_JAZ_IN_0();
                                break;
                            case "d30_NODO_I_MIN":
                            case "d30_NODO_I_MAX":
                            case "NODO_U_MIN":
                            case "NODO_U_MAX":
                                d30_NODO_I_MIN();
                                break;
                            case "d31_DO1L_1_MIN":
                            case "d31_DO1L_1_MAX":
                            case "DO1L_0_MIN":
                            case "DO1L_0_MAX":
                            case "DO1H_0_MIN":
                            case "DO1H_0_MAX":
                            case "DO1H_1_MIN":
                            case "DO1H_1_MAX":
                            case "OSC32_MIN":
                            case "OSC32_MAX":
                                d31_DO1L_1_MIN();
                                break;
                            case "d40_U_NAP_MIN":
                            case "d40_U_NAP_MAX":
                            case "VCC_DROP_MIN":
                            case "VCC_DROP_MAX":
                            case "U_LDO_MIN":
                            case "U_LDO_MAX":
                            case "VCC_36_MIN":
                            case "VCC_36_MAX":
                            case "VCC_P_MIN":
                            case "VCC_P_MAX":
                            case "VBAT_P_MIN":
                            case "VBAT_P_MAX":
                            case "VCC_PWDN1_MIN":
                            case "VCC_PWDN1_MAX":
                            case "PWDN0_MIN":
                            case "PWDN0_MAX":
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
                            case "PWDN1_MIN":
                            case "PWDN1_MAX":
                            case "I_ZALB_ZAL_MIN":
                            case "I_ZALB_ZAL_MAX":
                            case "U_RZAL_MIN":
                            case "U_RZAL_MAX":
                            case "U_DZAL_MIN":
                            case "U_DZAL_MAX":
                            case "VCC_PWDN2_MIN":
                            case "VCC_PWDN2_MAX":
                                // All supply, power-down and backup-battery rows in this list are
                                // filled by the single d40_U_NAP_MIN routine.
                                d40_U_NAP_MIN();
                                break;
                            case "d50_DI1_OPT":
                            case "IB0_TXD_RXD":
                                d50_DI1_OPT();
                                break;
                            case "d51_I2C1_BATM":
                            case "COM0_TXD_RXD":
                            case "VBATM_P_MIN":
                            case "VBATM_P_MAX":
                            case "INT_TEMP_MIN":
                            case "INT_TEMP_MAX":
                            case "BAT_IKL_MIN":
                            case "BAT_IKL_MAX":
                                d51_I2C1_BATM();
                                break;
                            case "DISP_TEST_S":
                            case "I_BAT_AVG_S_MIN":
                            case "I_BAT_AVG_S_MAX":
                            case "I_BAT_LO_S_MIN":
                            case "I_BAT_LO_S_MAX":
                                DISP_S();
                                break;
                            case "U_ZALB30_ACT_MIN":
                            case "U_ZALB30_ACT_MAX":
                            case "I_ZALB30_ACT_MIN":
                            case "I_ZALB30_ACT_MAX":
                            case "I_ZALB30_ZAL_MIN":
                            case "I_ZALB30_ZAL_MAX":
                            case "VCC_ZAL_MIN":
                            case "VCC_ZAL_MAX":
                                Modul_zalbat();
                                break;

                            // Names not listed here stay without a value and do not stop the loop.
                            default:
                                break;
                        }
                    }

                }
                finally
                {
                    // Runs on success, on exception and on the early return. OdpojSignal does
                    // nothing when there is no tester object, so it is harmless if the run failed
                    // before the tester was set up.
                    OdpojSignal();

                    //*** uzavře všechny porty
                    Tester_Close();
                    PELMELIO.Pelmelio.isCrypted = PELMELIO.CRYPTED_ELG.Unknown;
                    // Clearing the serial number to 0 keeps a later run from reporting this
                    // board's number.
                    PELMELIO.Pelmelio.Elcor3_VyrobniCisloDesky = 0;
                }
            }

            /// <summary>
            /// Reads a name of the form NAME_#FLAG: the part before the first marker is the name,
            /// and every later part is a variant flag. G keeps the row only when radioButtonGraph
            /// is checked, and S only when radioButtonSegment is; a kept row also sets
            /// segmentovyDisplej. Example: LED_MIN_#S splits into LED_MIN and S, and returns
            /// LED_MIN with segmentovyDisplej true when the segment button is checked, otherwise an
            /// empty string.
            /// </summary>
            private static string MakeVersionFilter(string parametr)
            {
                // The marker must follow at least one character; a name that starts with it, or
                // has none, is returned unchanged.
                if (parametr.IndexOf("_#") > 0)
                {
                    string[] casti = parametr.Split(new string[] { "_#" }, StringSplitOptions.None);
                    parametr = casti[0];
                    // Contains checks every part of the split, including the name part itself.
                    if (casti.Contains("G"))
                    {
                        // Find searches nested controls too; indexing with [0] throws if the
                        // button is not in the panel.
                        RadioButton radioGraf = (RadioButton) frm.flowLayoutPanel1.Controls.Find("radioButtonGraph", true)[0];
                        if (!radioGraf.Checked)
                            parametr = "";
                        else
                            segmentovyDisplej = false;
                    }
                    // The S check runs after G, so a name carrying both flags survives only when
                    // both buttons are checked. In that case segmentovyDisplej ends with the value
                    // set by the S branch.
                    if (casti.Contains("S"))
                    {
                        RadioButton radioSegment = (RadioButton) frm.flowLayoutPanel1.Controls.Find("radioButtonSegment", true)[0];
                        if (!radioSegment.Checked)
                            parametr = "";
                        else
                            segmentovyDisplej = true;
                    }
                }
                return parametr;
            }
            #endregion Parametry

            #region Zakladni_funkce_testeru

            /// <summary>
            /// Brings the tester to an idle state: supplies at 0 V, both binary banks cleared, both
            /// demultiplexer boards disabled and every multiplexer off, then a 100 ms pause. Test
            /// routines call it first, and Parametry calls it in finally.
            /// </summary>
            private static void OdpojSignal()
            {
                if (tester == null)
                    return;
                ZNastav(0, 0);   //vypnuti 
                BINNastav(0, ModbusPPZ.ADDR.BIN1);     //vypnuti 
                BINNastav(0, ModbusPPZ.ADDR.BIN2);     //vypnuti 
                DMUXEnable(ModbusPPZ.ADDR.MM1); //vypnuti 
                DMUXEnable(ModbusPPZ.ADDR.MM2); //vypnuti 
                MUXNastav(
                    Tester.MUX0.OFF,
                    Tester.MUX1.OFF,
                    Tester.MUX2.OFF,
                    Tester.MUX3.OFF,
                    Tester.MUX4.OFF,
                    Tester.MUX5.OFF,
                    Tester.MUX6.OFF,
                    Tester.MUX7.OFF);
                wait.ms(100);

            }


            /// <summary>
            /// Powers the board in a fixed order: the output switch goes off, both voltages are
            /// set, the supplies are enabled, and only then does the output switch come back on.
            /// There is a 100 ms pause between steps, so the board sees the new voltages at
            /// switch-on.
            /// </summary>
            private static void Zapni_zdroje(double U0, double U1)
            {
                BINNastav(Tester.BINPIN.ZAP_ZDROJA, false, ModbusPPZ.ADDR.BIN1); //vypnuti
                wait.ms(100);
                ZNastav(U0, U1); //nastaveni napajeni testovane desky
                wait.ms(100);
                BINNastav(Tester.BINPIN.ZDROJ, true, ModbusPPZ.ADDR.BIN1); //zapnuti zdroju
                wait.ms(100);
                BINNastav(Tester.BINPIN.ZAP_ZDROJA, true, ModbusPPZ.ADDR.BIN1); //zapnuti
                wait.ms(100);

            }

            /// <summary>
            /// Drives IN8 on BIN2 for one second to discharge the VCC capacitors, then releases it.
            /// The power-up routines call it so the board starts from an empty VCC.
            /// </summary>
            private static void VybijKondyVCC()
            {
                BINNastav(Tester.BINPIN.IN8, true, ModbusPPZ.ADDR.BIN2); //vybit kondenzatory VCC =>mraveneni
                wait.ms(1000);
                BINNastav(Tester.BINPIN.IN8, false, ModbusPPZ.ADDR.BIN2); //vypnuti mraveneni
            }
            /// <summary>
            /// Powers the board with the JTAG lines connected. After a 4 s pause, MUX5 is routed to
            /// JTAG through position 5 on MM1, VCC is discharged, MASKA_VSECHNA is set on BIN1, and
            /// the supplies come up at 3.6 V and 3.0 V. The multiplexers are then opened again,
            /// with 500 ms before the caller starts JLink commands.
            /// </summary>
            private static void ZapniJtag()
            {
                wait.ms(4000);
                DMUXEnable(ModbusPPZ.ADDR.MM1);
                DMUXEnable(ModbusPPZ.ADDR.MM2);
                MUXNastav(
                    Tester.MUX0.OFF,
                    Tester.MUX1.OFF,
                    Tester.MUX2.OFF,
                    Tester.MUX3.OFF,
                    Tester.MUX4.OFF,
                    Tester.MUX5.JTAG,
                    Tester.MUX6.OFF,
                    Tester.MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, ModbusPPZ.ADDR.MM1);
                VybijKondyVCC();
                BINNastav(Tester.BINPIN.MASKA_VSECHNA, true, ModbusPPZ.ADDR.BIN1);
                wait.ms(500);

                Zapni_zdroje(3.6, 3.0);
                MUXNastav(
                    Tester.MUX0.OFF,
                    Tester.MUX1.OFF,
                    Tester.MUX2.OFF,
                    Tester.MUX3.OFF,
                    Tester.MUX4.OFF,
                    Tester.MUX5.OFF,
                    Tester.MUX6.OFF,
                    Tester.MUX7.OFF);
                wait.ms(500);
            }

            /// <summary>
            /// Uses the same power-up path as ZapniJtag but skips the 4 s lead-in and the
            /// MASKA_VSECHNA output. It keeps the second supply at 0 V and waits a full second
            /// after the multiplexers are opened.
            /// </summary>
            private static void ZapniCPU()
            {
                DMUXEnable(ModbusPPZ.ADDR.MM1);
                DMUXEnable(ModbusPPZ.ADDR.MM2);
                MUXNastav(
                    Tester.MUX0.OFF,
                    Tester.MUX1.OFF,
                    Tester.MUX2.OFF,
                    Tester.MUX3.OFF,
                    Tester.MUX4.OFF,
                    Tester.MUX5.JTAG,
                    Tester.MUX6.OFF,
                    Tester.MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, ModbusPPZ.ADDR.MM1);
                VybijKondyVCC();

                Zapni_zdroje(3.6, 0.0);
                MUXNastav(
                    Tester.MUX0.OFF,
                    Tester.MUX1.OFF,
                    Tester.MUX2.OFF,
                    Tester.MUX3.OFF,
                    Tester.MUX4.OFF,
                    Tester.MUX5.OFF,
                    Tester.MUX6.OFF,
                    Tester.MUX7.OFF);
                wait.ms(1000);
            }



            /// <summary>
            /// Calibrates in two steps and fills both the KALIBZ0 and KALIBZ1 rows from this single
            /// call. First, MUX6 ZATIZ is joined with MUX7 ZEM, with both supplies at 3.6 V, for
            /// KalibZ0. Then the multimeter is switched in on MUX4 with EDT_VG on for KalibZ1. The
            /// tester is disconnected at the end.
            /// </summary>
            private static void KalibZ()
            {
                BINNastav(0, ModbusPPZ.ADDR.BIN1);
                BINNastav(0, ModbusPPZ.ADDR.BIN2);
                ZNastav(3.6, 3.6);   //aby to zapnulo zdroje pro R100
                DMUXEnable(ModbusPPZ.ADDR.MM1);
                DMUXEnable(ModbusPPZ.ADDR.MM2);
                MUXNastav(
                    Tester.MUX0.OFF,
                    Tester.MUX1.OFF,
                    Tester.MUX2.OFF,
                    Tester.MUX3.OFF,
                    Tester.MUX4.OFF,
                    Tester.MUX5.OFF,
                    Tester.MUX6.ZATIZ,
                    Tester.MUX7.ZEM);

                // Only the last demultiplexer position on MM2 is set here, to 3. The second step
                // replaces this with position 2 on the MUX4 slot.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3, ModbusPPZ.ADDR.MM2);

                wait.ms(300);
                MNastav(Tester.MERVST.VOLT_DC, 0);
                double U = KalibZ0(3.6, 0.1);
                frm.Uloz_do_table("KALIBZ0", U.ToString(), 3);

                DMUXEnable(ModbusPPZ.ADDR.MM1);
                DMUXEnable(ModbusPPZ.ADDR.MM2);

                MUXNastav(
                    Tester.MUX0.OFF,
                    Tester.MUX1.OFF,
                    Tester.MUX2.OFF,
                    Tester.MUX3.OFF,
                    Tester.MUX4.MULTIMETR,
                    Tester.MUX5.OFF,
                    Tester.MUX6.ZATIZ,
                    Tester.MUX7.OFF);

                DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0, ModbusPPZ.ADDR.MM2);
                BINNastav(Tester.BINPIN.EDT_VG, true, ModbusPPZ.ADDR.BIN1);

                wait.ms(300);

                double Z = KalibZ1(3.6, 0.1);
                frm.Uloz_do_table("KALIBZ1", Z.ToString(), 3);

                OdpojSignal();

            }


            /// <summary>
            /// Prepares the HIE link. usbC1 is set to 115200 Bd with DTR low, MUX4 and MUX5 are
            /// routed to the RS485 lines, MUX7 goes to PC_COM, and the last MM1 position is set to
            /// 5.
            /// </summary>
            private static void NastavKomunikaciHIE()
            {

                usbC1.SetBaud(115200);
                usbC1.SetDtr(false);
                DMUXEnable(ModbusPPZ.ADDR.MM1);
                DMUXEnable(ModbusPPZ.ADDR.MM2);
                MUXNastav(
                    Tester.MUX0.OFF,
                    Tester.MUX1.OFF,
                    Tester.MUX2.OFF,
                    Tester.MUX3.OFF,
                    Tester.MUX4.RS485_0,
                    Tester.MUX5.RS485_1,
                    Tester.MUX6.ZATIZ,
                    Tester.MUX7.PC_COM);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 5, ModbusPPZ.ADDR.MM1);

                wait.ms(100);
            }
            /// <summary>
            /// Differs from NastavKomunikaciHIE only in leaving MUX7 off and setting MM1 positions
            /// 1 and 1 on the MUX4 and MUX5 slots instead.
            /// </summary>
            private static void NastavKomunikaciCOM0()
            {

                usbC1.SetBaud(115200);
                usbC1.SetDtr(false);
                DMUXEnable(ModbusPPZ.ADDR.MM1);
                DMUXEnable(ModbusPPZ.ADDR.MM2);
                MUXNastav(
                    Tester.MUX0.OFF,
                    Tester.MUX1.OFF,
                    Tester.MUX2.OFF,
                    Tester.MUX3.OFF,
                    Tester.MUX4.RS485_0,
                    Tester.MUX5.RS485_1,
                    Tester.MUX6.ZATIZ,
                    Tester.MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 1, 1, 0, 0, ModbusPPZ.ADDR.MM1);

                wait.ms(100);
            }

            /// <summary>
            /// Connects JTAG through MM1, then switches MUX5 to HOLDDOWN and straight back to off.
            /// The hold lasts only for the time between those two MUXNastav calls.
            /// </summary>
            private static void Restart_device()
            {
                DMUXEnable(ModbusPPZ.ADDR.MM2);
                DMUXEnable(ModbusPPZ.ADDR.MM1);
                MUXNastav(
                    Tester.MUX0.OFF,
                    Tester.MUX1.OFF,
                    Tester.MUX2.OFF,
                    Tester.MUX3.OFF,
                    Tester.MUX4.OFF,
                    Tester.MUX5.JTAG,
                    Tester.MUX6.OFF,
                    Tester.MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, ModbusPPZ.ADDR.MM1);
                wait.ms(100);

                MUXNastav(
                    Tester.MUX0.OFF,
                    Tester.MUX1.OFF,
                    Tester.MUX2.OFF,
                    Tester.MUX3.OFF,
                    Tester.MUX4.OFF,
                    Tester.MUX5.HOLDDOWN,
                    Tester.MUX6.OFF,
                    Tester.MUX7.OFF);


                MUXNastav(
                    Tester.MUX0.OFF,
                    Tester.MUX1.OFF,
                    Tester.MUX2.OFF,
                    Tester.MUX3.OFF,
                    Tester.MUX4.OFF,
                    Tester.MUX5.OFF,
                    Tester.MUX6.OFF,
                    Tester.MUX7.OFF);
            }

            /// <summary>
            /// Sends the same production command to the board over the given converter up to three
            /// times, checking before each attempt whether the operator asked to stop. The first
            /// exception ends the method without rethrowing; otherwise it returns after three
            /// sends. The command is the read-SQL operation code cast to VYROBNI_PRIKAZ.
            /// </summary>
            private static void UspiProcesor(Usb.USB usbC)
            {
                for (int i = 0; i < 3; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        PELMELIO.Pelmelio.Protokol5Toshiba(usbC, (VYROBNI_PRIKAZ)(Testy.OPERACE_READ_SQL), 1000, 1);
                    }
                    catch (Exception) { return; }
                }
            }
            #endregion Zakladni_funkce_testeru

            #region Testy
            /// <summary>
            /// Checks the two DIP switches and the S3 button while the operator changes them. The
            /// board is powered over JTAG and its HF clock set up through JLink first. Each
            /// Prepinace call gets a port, a pin, the expected state, a picture and a prompt, and
            /// its result is stored under the matching name. pico2 boards use PE6, PE5 and PB1; the
            /// other variant uses PA8, PA9 and PA10.
            /// </summary>
            private static void d20_PREP_M_OFF()
            {

                OdpojSignal();  //pro jistotu

                ZapniJtag();
                jlink.InitCommands();
                jlink.SetupCmuClkHF();

                wait.ms(100);//60ms nestabilní
                BINNastav(Tester.BINPIN.EDT_VG, true, ModbusPPZ.ADDR.BIN1);
                double U = 2;
                string test = "d20_PREP_M_OFF";
                DB.Zahraj(DB.TypHlasky.Vloz_DPS);

                // The order follows the pictures shown: both switches OFF, then both ON, then the
                // button pressed and released.
                U = Prepinace(pico2 ? "PE" : "PA", pico2 ? 6 : 8, false, @"DipE3_OFF_90.bmp", @"Prepni prepinace do polohy OFF");
                frm.Uloz_do_table(test, U.ToString());

                test = "PREP_S_OFF";
                U = Prepinace(pico2 ? "PE" : "PA", pico2 ? 5 : 9, false, @"DipE3_OFF_90.bmp", @"Prepni prepinace do polohy OFF");
                frm.Uloz_do_table(test, U.ToString());

                test = "PREP_M_ON";
                U = Prepinace(pico2 ? "PE" : "PA", pico2 ? 6 : 8, true, @"DipE3_ON_90.bmp", @"Prepni prepinace do polohy ON");
                frm.Uloz_do_table(test, U.ToString());

                test = "PREP_S_ON";
                U = Prepinace(pico2 ? "PE" : "PA", pico2 ? 5 : 9, true, @"DipE3_ON_90.bmp", @"Prepni prepinace do polohy ON");
                frm.Uloz_do_table(test, U.ToString());

                test = "VIKO_ON";
                U = Prepinace(pico2 ? "PB" : "PA", pico2 ? 1 : 10, true, @"Elcor3_TL_S3_red.jpg", @"Stiskni tlacitko S3");
                frm.Uloz_do_table(test, U.ToString());

                test = "VIKO_OFF";
                U = Prepinace(pico2 ? "PB" : "PA", pico2 ? 1 : 10, false, @"Elcor3_TL_S3.jpg", @"Uvolni tlacitko S3");
                frm.Uloz_do_table(test, U.ToString());
            }

            /// <summary>
            /// Measures three battery values in sequence, storing each reading under both its MIN
            /// and MAX row so one reading is checked against both limits. The first is voltage on
            /// MEM0 with HW set. The second is current in AMPER mode, with HW still set and all
            /// multiplexers open. The third is a reading with the supplies at 3.6 V and 0 V and the
            /// multimeter on MUX0.
            /// </summary>
            private static void d10_BAT_POL_U_MIN()
            {
                OdpojSignal();  //pro jistotu
                //******  kontrola minimalniho napětí baterie
                string test = "d10_BAT_POL_U_MIN";

                #region Zapnuti MOSFETu
                MNastav(Tester.MERVST.VOLT_DC, 0);
                ZNastav(0, 3.6);   //aby udrzel baterii
                MUXNastav(
                    Tester.MUX0.OFF,
                    Tester.MUX1.OFF,
                    Tester.MUX2.MEM0,
                    Tester.MUX3.OFF,
                    Tester.MUX4.OFF,
                    Tester.MUX5.OFF,
                    Tester.MUX6.ZATIZ,
                    Tester.MUX7.OFF);

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.MM1); //Odpojeni od PPZ
                BINNastav(Tester.BINPIN.HW, true, ModbusPPZ.ADDR.BIN1); //HW=1 do PPZ
                wait.ms(500);

                #endregion Zapnuti MOSFETu
                double U;

                CekejNaInterval(test, out U, 3, 100, 5000, 300);

                frm.Uloz_do_table(test, U.ToString(), 2);
                frm.Uloz_do_table("d10_BAT_POL_U_MAX", U.ToString(), 2);

                //******  kontrola proudu do baterie
                test = "BAT_POL_I_MIN";
                #region Zapnuti MOSFETu2
                MNastav(Tester.MERVST.AMPER, 0);
                DMUXEnable(ModbusPPZ.ADDR.MM1);
                DMUXEnable(ModbusPPZ.ADDR.MM2);

                MUXNastav(
                    Tester.MUX0.OFF,
                    Tester.MUX1.OFF,
                    Tester.MUX2.OFF,
                    Tester.MUX3.OFF,
                    Tester.MUX4.OFF,
                    Tester.MUX5.OFF,
                    Tester.MUX6.OFF,
                    Tester.MUX7.OFF);
                wait.ms(100);

                #endregion Zapnuti MOSFETu2
                double I;
                CekejNaInterval(test, out I, 3, 100, 3000, 0);

                // The averaged reading overwrites the value from CekejNaInterval, so only the
                // average is stored for the current rows.
                CtiPrumer(out I, 100, 300);

                frm.Uloz_do_table(test, I.ToString(), 1);
                frm.Uloz_do_table("BAT_POL_I_MAX", I.ToString(), 1);



                // HW is released only after the current reading, so both the voltage and the
                // current steps run with it set.
                BINNastav(Tester.BINPIN.HW, false, ModbusPPZ.ADDR.BIN1); //HW =0



                #region Odpojeni ostatnich baterii

                test = "BAT_OMEZ_MIN";
                // Clearing both binary banks before the third step also drops anything set earlier
                // in this routine, before JTAG and the supplies are brought up again.
                BINNastav(0, ModbusPPZ.ADDR.BIN1);
                BINNastav(0, ModbusPPZ.ADDR.BIN2);
                DMUXEnable(ModbusPPZ.ADDR.MM2);
                DMUXEnable(ModbusPPZ.ADDR.MM1);

                MUXNastav(
                    Tester.MUX0.MULTIMETR,
                    Tester.MUX1.OFF,
                    Tester.MUX2.SUPRESOR,
                    Tester.MUX3.OFF,
                    Tester.MUX4.OFF,
                    Tester.MUX5.JTAG,
                    Tester.MUX6.OFF,
                    Tester.MUX7.JTAG);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, ModbusPPZ.ADDR.MM1);

                Zapni_zdroje(3.6, 0);


                // default(Tester.MERVST) selects the enum member whose value is 0.
                MNastav(default(Tester.MERVST), 0);

                CekejNaInterval(test, out U, 3, 100, 3000, 300);

                frm.Uloz_do_table(test, U.ToString(), 0);
                frm.Uloz_do_table("BAT_OMEZ_MAX", U.ToString(), 0);

                // Leaves the tester idle for whatever routine the loop runs next.
                OdpojSignal();
                #endregion Odpojeni ostatnich baterii
            }
            #endregion Testy





        }
    }
}
