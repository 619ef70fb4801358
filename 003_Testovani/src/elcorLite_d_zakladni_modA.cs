/*
 * Runs one board's production test from the parameter table bound to the form's grid. Parametry
 * first checks the board version and removes rows that do not apply to the selected display type
 * or operation. It then opens the tester and the print port, checks that no backup battery is
 * fitted, and hands each selected parameter name to a group test method. The helpers below drive
 * the tester: they route signals through the MUX/DMUX channels, switch supplies, calibrate, set up
 * the serial routes and poll a binary input. The static fields shared by every method are frm,
 * lite2, poLaku, jlink, the display flags and Pelmelio's encryption state and serial number; the
 * finally block in Parametry resets the Pelmelio fields and the tester for the next board.
 */
using System;
using GenDB;
using ModbusPPZ;
using Tester;
using Usb;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using PELMELIO;
using Telves.Comms.Core.Enums;
using System.Data;
using System.Management;
using Ciselniky;

namespace Testovani
{
    static partial class Testy
    {

        /// <summary>
        /// TESTY ELCOR LITE 2.0
        /// </summary>
        public static partial class elcorLite_d_zakladni_modA
        {

            /// <summary>
            /// Entry point for the whole test. Every tester operation after Tester_Open sits in
            /// try, so the finally block disconnects signals and closes the tester however the run
            /// ends: success, an exception or the early return when no rows are selected.
            /// </summary>
            public static void Parametry()
            {
                // This is taken before the try, so the finally block does not run if the cast
                // fails; the tester is not open yet at that point. Rows removed from this table
                // also disappear from the grid, because the grid is bound to it.
                DataTable table = (DataTable)frm.grid.DataSource;
                try
                {
                    // True only for the after-lacquer operation; the pruning loop below then also
                    // drops rows whose POPIS contains "_#".
                    poLaku = (frm.id_operace_input.Equals(OPERACE_PO_LAKU));
                    // True only for assembly ids 2794, 2795 and 2796. It decides which board
                    // versions are allowed and which CPU type and board type JLink gets.
                    lite2 = (frm.id_sestava.Equals(2794) || frm.id_sestava.Equals(2795) || frm.id_sestava.Equals(2796));
                    Partner_modul = (frm.id_operace_input.Equals(OPERACE_TEST_PARAM_MODULU));

                    #region verze DPS
                    if (IsExist("VER_DPS") || IsExist("VER_DPS_ONLY")) //pokud je parametr "VER_DPS", provede se test verze DPS
                    {
                        // The version is read only when the table has one of the two version
                        // parameters; otherwise verDPS keeps whatever value it already has.
                        verDPS = Testy.HeliosVER_DPS();
                        // Any mod other than A, B, L and KZ throws whatever the version is. For
                        // lite2 boards only version 1 passes, so mod "B" with version 2 on
                        // assembly 2795 throws.
                        switch (frm.mod)
                        {
                            case "A":
                            case "B":
                            case "L":
                            case "KZ":
                                if (lite2)
                                {
                                    if (verDPS != 1) throw new Exception("Nespravna verze desky. (povoleno: 1)");
                                }
                                break;
                            default:
                                throw new Exception("Neznama kombinace Mod a verDPS.");
                        }

                        // Non-lite2 boards reach this only with an accepted mod and must be
                        // version 3 or 4; for example version 2 throws here. lite2 boards skip
                        // this check because the switch above already tested them.
                        if (!lite2)
                        {
                            if ((verDPS != 3) && (verDPS != 4)) throw new Exception("Nespravna verze desky. (povoleno: 3 nebo 4)");
                        }
                    }
                    #endregion

                    // Created on every run, so the CPU type and board type always match the lite2
                    // value of the current board.
                    jlink = new JLink(lite2 ? cpuType2 : cpuType, lite2 ? ELCORTYP.ELCOR_ALFA2_2 : ELCORTYP.ELCOR_ALFA2_0); ;

                    #region oprava parametrů


                    // The loop runs backwards because rows are removed inside it; a forward index
                    // would skip the row that moves into the removed row's place.
                    for (int i = table.Rows.Count - 1; i >= 0; i--)
                    {
                        // Tagged names lose their "_#" suffix here, or become empty when the
                        // display type selected on the form does not match the tag.
                        table.Rows[i]["PARAMETR"] = MakeVersionFilter(table.Rows[i]["PARAMETR"].ToString());

                        // A row whose name is now empty is removed. An after-lacquer run also
                        // removes rows whose POPIS, not PARAMETR, contains "_#"; since PARAMETR
                        // has already been stripped, the description is the only place that still
                        // shows the tag.
                        if (table.Rows[i]["PARAMETR"].Equals(string.Empty)) table.Rows.Remove(table.Rows[i]);
                        else if (poLaku && table.Rows[i]["POPIS"].ToString().Contains("_#")) table.Rows.Remove(table.Rows[i]);

                    }
                    #endregion

                    // ReplaceFW works on the already pruned table and gets it by reference.
                    ReplaceFW(ref table);

                    // The tester is opened only after the table is ready. OdpojSignal and
                    // Tester_Close in finally undo this.
                    Tester_Open("PPZ370", 10);
                    usbC1.Open_Desc("PPZ148C1", 115200); //port pro tisk
                    // A non-empty filter from LoadCheckpoint makes the operator look at a modal
                    // image about the switches before any row runs; an empty one shows nothing.
                    string filter = LoadCheckpoint(frm.txtVyrC.Text, frm.id_operace_por_cislo);
                    if (filter != "")
                    {
                        formObrazek = new FormObrazek("Zkontroluj přepínače - ON, Zkontroluj přepínače - ON", Application.StartupPath + "\\Images\\" + "DipE3_ON_90.bmp");
                        formObrazek.ShowDialog();
                    }

                    // When the TESTUJ column is visible, the ticked rows are chosen and the
                    // checkpoint filter is ignored. Otherwise the filter is used, and
                    // DataTable.Select with an empty filter returns every row.
                    DataRow[] rows = table.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : filter);
                    // With nothing selected the method returns here, and the finally block still
                    // disconnects and closes the tester.
                    if (rows == null || rows.Length.Equals(0)) return;

                    // The battery check is skipped only for the two module operations; every other
                    // operation measures first.
                    if (frm.id_operace_input != OPERACE_TEST_MODULU
                        && frm.id_operace_input != OPERACE_TEST_PARAM_MODULU)
                    {
                        // Both DMUX addresses are disabled before the MUXes switch. The routing is
                        // set, the circuit settles for 100 ms, and then averaged AG readings are
                        // taken.
                        DMUXEnable(ADDR.adr0, false);
                        DMUXEnable(ADDR.adr1, false);
                        MUXNastav(MUX0.S7, MUX1.S7, MUX2.S7, MUX3.S7, MUX4.S3, MUX5.S7, MUX6.S2, MUX7.S7);
                        DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0, ADDR.adr1);
                        wait.ms(100);
                        MNastav(MERVST.AG, 0);
                        double meas;
                        CtiPrumer(out meas, 100, 300);
                        // A reading above 0.5 counts as a fitted backup battery and stops the
                        // whole test before any parameter row runs.
                        if (meas > 0.5) throw new Exception("V desce je vlozena zal. baterie");
                    }

                    // The encryption state and the board serial number are static on Pelmelio.
                    // They are set once for this board here and reset in finally, so the next
                    // board never inherits them.
                    PELMELIO.Pelmelio.isCrypted = PELMELIO.CRYPTED_ELG.Unknown;
                    // UInt32.Parse throws on text that is not a whole number or is out of range,
                    // for example "12a" or "-5". The finally block still resets both Pelmelio
                    // fields set just above.
                    Pelmelio.Elcor3_VyrobniCisloDesky = UInt32.Parse(frm.txtVyrC.Text);

                    KeyManager.ClassKeyManager.SetStorage("SQL", "");

                    // Rows run in the order DataTable.Select returned them, so a CHECKPOINT row
                    // saves at its own place in that order.
                    foreach (DataRow row in rows)
                    {
                        string param = row["PARAMETR"].ToString();

                        // Many case labels below share one method. This check, which skips the row
                        // when Namereno returns a non-empty string for it, decides whether that
                        // method runs again for a later label of the same group.
                        if (String.IsNullOrEmpty(param) || !String.IsNullOrEmpty(Namereno(param)))
                            continue;

                        // The grid row blinks before its test starts, so the operator can see
                        // which parameter is running when a test blocks or throws.
                        frm.Blikej_gridem(param);
                        // A name that matches no case label does nothing, and the loop goes on to
                        // the next row.
                        switch (param)
                        {
                            //TESTER TEST
                            case "POLE_D_VYR_C2":
                            case "POLE_D_VYR_C":
                            case "POLE":
                            // All four identification labels run the same tester identification.
                            case "TESTER_VYR_C": Tester_identif(); break;
                            case "CHECKPOINT": SaveCheckpoint(); break;

                            // KalibZ stores both KALIBZ0 and KALIBZ1 in one call, whichever of the
                            // two labels comes first.
                            case "KALIBZ0":  //z testeru
                            case "KALIBZ1":
                                KalibZ();
                                break;

                            //OVERENI U BAT PROUDU
                            case "BAT_POL_U_MIN": //Lite II
                            case "BAT_POL_U_MAX":
                            case "BAT_POL_I_MIN":
                            case "BAT_POL_I_MAX":
                            case "BAT_OMEZ_MIN":
                            case "BAT_OMEZ_MAX":
                                // All six battery labels lead to this single method.
                                BAT_POL_U_MIN();
                                break;

                            case "PREP_M_OFF":
                            case "PREP_S_OFF":
                            case "PREP_M_ON":
                            case "PREP_S_ON":
                            case "VIKO_ON":
                            case "VIKO_OFF":
                            case "JAZ_IN_0":
                            case "JAZ_IN_1":
                            case "INT_KLAV_0":
                            case "INT_KLAV_1":
                            case "BAT_CMP_1":
                            case "BAT_CMP_0":
                            case "EXT_PWR_M_0":
                            case "EXT_PWR_M_1":
                            case "DI4_1":
                            case "DI4_0":
                            case "VCC_MEM_1_MIN":
                            case "VCC_MEM_1_MAX":
                            case "VCC_MEM_0_MIN":
                            case "VCC_MEM_0_MAX":
                            case "VCC_KLAV_1_MIN":
                            case "VCC_KLAV_1_MAX":
                            case "VCC_KLAV_0_MIN":
                            case "VCC_KLAV_0_MAX":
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
                            case "DISP_SDA_1_MIN":
                            case "DISP_SDA_1_MAX":
                            case "DISP_SDA_0_MIN":
                            case "DISP_SDA_0_MAX":
                            case "DISP_SCL_1_MIN":
                            case "DISP_SCL_1_MAX":
                            case "DISP_SCL_0_MIN":
                            case "DISP_SCL_0_MAX":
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
                            case "TMR_1_MIN":
                            case "TMR_1_MAX":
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
                            case "PWRKEY_1_MIN":
                            case "PWRKEY_1_MAX":
                            case "PWRKEY_0_MIN":
                            case "PWRKEY_0_MAX":
                            case "UBATM_OFF_MIN":
                            case "UBATM_OFF_MAX":
                                // This one method covers switch, lid, input, supply, display,
                                // sensor, LED and GSM-line labels alike, so every label here
                                // depends on the same fixture setup inside it.
                                PREP_M_OFF(); //Lite 2
                                break;

                            #region DO ukladany do tab  DIODA1_0v5H
                            case "DO_POL_U_MIN":
                                // DO_POL_U_MIN has a method of its own; there is no matching MAX
                                // label in this group.
                                DO_POL_U_MIN(); //Lite II
                                break;

                            case "DO_ADUM_MIN":
                            case "DO_ADUM_MAX":
                            case "DO_ADUMZ_MIN":
                            case "DO_ADUMZ_MAX":
                                // The DO_ADUM labels have a method of their own, separate from the
                                // larger DO group below.
                                DO_ADUM_MIN();
                                break;
                            case "DO_DIOD1_MIN":
                            case "DO_DIOD1_MAX":
                            case "DO_DIOD2_MIN":
                            case "DO_DIOD2_MAX":
                            case "DO_DO1L_1_MIN":
                            case "DO_DO1L_1_MAX":
                            case "DO_DO1L_0_MIN":
                            case "DO_DO1L_0_MAX":
                            case "DO_DO1H_0_MIN":
                            case "DO_DO1H_0_MAX":
                            case "DO_DO1H_1_MIN":
                            case "DO_DO1H_1_MAX":
                            case "DO_DO2L_1_MIN":
                            case "DO_DO2L_1_MAX":
                            case "DO_DO2L_0_MIN":
                            case "DO_DO2L_0_MAX":
                            case "DO_DO2H_0_MIN":
                            case "DO_DO2H_0_MAX":
                            case "DO_DO2H_1_MIN":
                            case "DO_DO2H_1_MAX":
                            case "DO_IKL_MIN":
                            case "DO_IKL_MAX":
                            case "COM1_POL_U_MIN":
                            case "COM1_POL_U_MAX":
                            case "COM1_POL_I_MIN":
                            case "COM1_POL_I_MAX":

                                // The COM1_POL labels also run this DO method, not COM1_ADUM_MIN.
                                DO_DIOD1_MIN(); //Lite II
                                break;
                            #endregion

                            #region COM1
                            case "COM1_ADUM_MIN":
                            case "COM1_ADUM_MAX":
                            case "COM1_ADUMZ_MIN":
                            case "COM1_ADUMZ_MAX":
                            case "COM1_MKO_MIN":
                            case "COM1_MKO_MAX":
                            case "COM1_RSPOS_MIN":
                            case "COM1_RSPOS_MAX":
                            case "COM1_RSNEG_MIN":
                            case "COM1_RSNEG_MAX":

                                // COM1 isolation and RS line limits share one method.
                                COM1_ADUM_MIN(); //Lite II
                                break;
                            #endregion

                            #region OSC32 (Nastaveni hodin)
                            case "COM1_IKL_MIN":
                            case "COM1_IKL_MAX":
                            case "OSC32_MIN":
                            case "OSC32_MAX":
                                // The COM1_IKL labels run together with OSC32 in a single method.
                                COM1_IKL_MIN(); //Lite II
                                break;
                            #endregion

                            #region NODO
                            case "NODO_I_MIN":
                            case "NODO_I_MAX":
                            case "NODO_U_MIN":
                            case "NODO_U_MAX":
                            case "NOCOM1_I_MIN":
                            case "NOCOM1_I_MAX":
                            case "NOCOM1_U_MIN":
                            case "NOCOM1_U_MAX":
                                // Both the DO and COM1 labels of this kind run the same method.
                                NODO_I_MIN(); //Lite II
                                break;
                            #endregion

                            #region st_UINTT
                            // READ_USER_DATA has its own method.
                            case "READ_USER_DATA": READ_USER_DATA(); break;
                            #endregion

                            #region PROG
                            case "PROG_LOADER":
                            case "PROG_METROLOG":
                            case "PROG_SW":
                            case "PROG_PARAM":
                            case "PROG_USER_DATA":
                            case "PROG_KEYS":
                                // Every programming step, from loader to keys, goes to the single
                                // PROG method, which gets no argument saying which step the row
                                // asked for.
                                PROG();
                                break;
                            #endregion

                            #region Verze SW verze Loaderu
                            case "VER_SW":
                            case "VER_LOAD":
                            case "FLASH":
                                // The two version labels and FLASH share one method.
                                VerSwLoad();
                                break;
                            #endregion

                            #region Verze DPS
                            case "VER_DPS":
                                // A VER_DPS row runs VyrInfoElcorLite here as well; the verDPS
                                // check at the start used HeliosVER_DPS.
                                VyrInfoElcorLite();
                                break;
                            #endregion

                            #region U_NAP
                            //test napajeni LITE I.
                            case "U_NAP_MIN":
                            case "U_NAP_MAX":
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
                            case "VCC_32_MIN":
                            case "VCC_32_MAX":
                                    // Every supply label of this group, from U_NAP to VCC_32, runs
                                    // U_NAP_MIN.
                                    U_NAP_MIN();//Lite II
                                break;
                            #endregion

                            #region PWR
                            case "PWR_POL_U_MIN":
                            case "PWR_POL_U_MAX":
                            case "PWR_POL_I_MIN":
                            case "PWR_POL_I_MAX":
                            case "PWR_PO_MIN":
                            case "PWR_PO_MAX":
                            case "PWR_NO_MIN":
                            case "PWR_NO_MAX":
                            case "PWR_LDO33_MIN":
                            case "PWR_LDO33_MAX":
                            case "PWR_CMP1_MIN":
                            case "PWR_CMP1_MAX":
                            case "PWR_LDO31_MIN":
                            case "PWR_LDO31_MAX":
                            case "PWR_CMP0_MIN":
                            case "PWR_CMP0_MAX":
                            case "PWR_UINZ_MIN":
                            case "PWR_UINZ_MAX":
                            case "PWR_LDOZ_MIN":
                            case "PWR_LDOZ_MAX":
                            case "PWR_IZ31_MIN":
                            case "PWR_IZ31_MAX":
                            case "PWR_IBAT31_MIN":
                            case "PWR_IBAT31_MAX":
                            case "PWR_VCC31_MIN":
                            case "PWR_VCC31_MAX":
                            case "PWR_IZ33_MIN":
                            case "PWR_IZ33_MAX":
                            case "PWR_IBAT33_MIN":
                            case "PWR_IBAT33_MAX":
                            case "PWR_VCC33_MIN":
                            case "PWR_VCC33_MAX":
                            case "PWR_IBAT31_2_MIN":
                            case "PWR_IBAT31_2_MAX":
                            case "PWR_VCC31_2_MIN":
                            case "PWR_VCC31_2_MAX":
                                // All power-path labels, including the _2 repeats, share
                                // PWR_POL_U_MIN.
                                PWR_POL_U_MIN();
                                break;
                            #endregion

                            #region NOPWR
                            case "NOPWR_I_MIN":
                            case "NOPWR_I_MAX":
                            case "NOPWR_U_MIN":
                            case "NOPWR_U_MAX":
                                // The no-power labels have their own method.
                                NOPWR_I_MIN(); //Lite II
                                break;
                            #endregion

                            #region IB0 a .COM0

                            case "IB0_TXD_RXD":
                            case "I2C0_TEMP":
                            case "I2C1_BATM":
                            case "I2C2_KLAV":
                            case "PIEZO_MIN":
                            case "PIEZO_MAX":
                            case "COM0_TXD_RXD":
                            case "DI1_LF":
                            case "DI2_LF":
                            case "DI3_LF":
                            case "DI1_HF":
                            case "DI2_HF":
                            case "DI3_HF":
                            case "DI_GND_MIN":
                            case "DI_GND_MAX":
                            case "VBATM_P_MIN":
                            case "VBATM_P_MAX":
                            case "COM1_TXD_RXD":
                            case "INT_TEMP_MIN":
                            case "INT_TEMP_MAX":
                            case "BAT_IKL_MIN":
                            case "BAT_IKL_MAX":
                                // Communication, I2C, piezo, digital-input, temperature and
                                // battery-current labels all lead to this one method.
                                IB0_TXD_RXD(); //Lite II
                                break;
                            #endregion

                            #region DO_JUMP
                            case "DO_JUMP_MIN": //Lite II
                            case "DO_JUMP_MAX": //Lite II
                                // Both jumper labels lead to DO_JUMP.
                                DO_JUMP(); //Lite II
                                break;
                            #endregion

                            #region Disp
                            case "I_BAT_AVG_G_MIN":
                            case "I_BAT_AVG_G_MAX":
                            case "I_BAT_LO_G_MIN":
                            case "I_BAT_LO_G_MAX":
                            case "DISP_TEST_G":
                            case "TEST_KLAV_G":
                                // The G labels go to DISP_G and the S labels to DISP_S;
                                // MakeVersionFilter has already removed the rows of the display
                                // type that was not chosen.
                                DISP_G();
                                break;
                            case "I_BAT_AVG_S_MIN":
                            case "I_BAT_AVG_S_MAX":
                            case "I_BAT_LO_S_MIN":
                            case "I_BAT_LO_S_MAX":
                            case "DISP_TEST_S":
                            case "TEST_KLAV_S":
                                DISP_S();
                                break;

                            #endregion

                            #region ELCOR LITE ver2 test napajeni desky v modulu a kaliber s pravou deskou

                            case "U_ZALB30_ACT_MIN":
                            case "U_ZALB30_ACT_MAX":
                            case "I_ZALB30_ACT_MIN":
                            case "I_ZALB30_ACT_MAX":
                            case "PL_PREP":
                            case "PL_VIKO":
                            case "PL_PIEZO_MIN":
                            case "PL_PIEZO_MAX":
                            case "TEST_CRC_FW":
                            case "I_ZALB30_ZAL_MIN":
                            case "I_ZALB30_ZAL_MAX":
                            case "VCC_ZAL_MIN":
                            case "VCC_ZAL_MAX":
                                // These module labels, including TEST_CRC_FW and the lid and
                                // switch checks, share Modul_zalbat.
                                Modul_zalbat();
                                break;

                            #endregion

                            #region Partner - zapis ini
                            case "PARTNER_PARAM_INI":
                                // PARTNER_PARAM_INI has its own method.
                                Partner_param();
                                break;


                            #endregion

                            #region Partner hwinfo
                            case "PARTNER_HWINFO_SIGN":
                                // PARTNER_HWINFO_SIGN has its own method.
                                Partner_HwInfoSign();
                                break;
                            #endregion



                            #region Partner - testy po laku
                            case "PL_DI1_LF":
                            case "PL_DI2_LF":
                            case "PL_DI3_LF":
                            case "PL_IB0_TXD_RXD":
                            case "PL_I2C0_TEMP":
                            case "PL_I2C1_BATM":
                            case "PL_COM0_TXD_RXD":
                            case "PL_COM1_TXD_RXD":
                            case "PL_PWR_IZ31_MIN":
                            case "PL_PWR_IZ31_MAX":
                            case "PL_PWR_IBAT31_MIN":
                            case "PL_PWR_IBAT31_MAX":
                            case "PL_PWR_VCC31_MIN":
                            case "PL_PWR_VCC31_MAX":
                            case "PL_PWR_IZ33_MIN":
                            case "PL_PWR_IZ33_MAX":
                            case "PL_PWR_IBAT33_MIN":
                            case "PL_PWR_IBAT33_MAX":
                            case "PL_PWR_VCC33_MIN":
                            case "PL_PWR_VCC33_MAX":
                                // The after-lacquer labels for the partner module share one
                                // method.
                                Partner_Modul_po_laku();
                                break;


                            #endregion

                            #region Partner - displej G
                            case "PARTNER_DISP_G":
                                // PARTNER_DISP_G has its own method.
                                Partner_Disp();
                                break;
                            #endregion



                        }

                    }
                }
                finally
                {
                    // OdpojSignal comes before Tester_Close because it needs the tester; it
                    // returns at once when tester is null.
                    OdpojSignal();
                    Tester_Close();
                    // Both Pelmelio fields are static, so without this reset the next board would
                    // start with this board's encryption state and serial number.
                    PELMELIO.Pelmelio.isCrypted = PELMELIO.CRYPTED_ELG.Unknown;
                    Pelmelio.Elcor3_VyrobniCisloDesky = 0;
                }
            }





            /// <summary>
            /// Upravi parametry testu zavisle na verzi desky
            /// </summary>
            /// <param name="parametr"></param>
            /// <returns></returns>
            private static string MakeVersionFilter(string parametr)
            {
                // Only names that have "_#" after at least one character change; a name that
                // starts with "_#" or has no tag comes back as it is.
                if (parametr.IndexOf("_#") > 0)
                {
                    // s[0] is the bare name, and each later part is a tag. For example
                    // "DISP_TEST_#G" splits into "DISP_TEST" and "G", and the method returns
                    // "DISP_TEST" only when radioButtonGraph is checked.
                    string[] s = parametr.Split(new string[] { "_#" }, StringSplitOptions.None);
                    parametr = s[0];

                    
                    // The search runs over every part, including s[0]. Controls.Find(...)[0]
                    // throws IndexOutOfRangeException if the form has no radioButtonGraph.
                    if(s.FirstOrDefault(stringToCheck => stringToCheck.Equals("G")) != null)
                    {
                        // When the graph button is not checked the name becomes empty, and the
                        // caller removes the row. When it is checked, the segment flag is cleared.
                        if (!((RadioButton)frm.flowLayoutPanel1.Controls.Find("radioButtonGraph", true)[0]).Checked)
                            parametr = "";
                        else
                            segmentovyDisplej = false;
                    }

                    // The S tag runs after the G tag and can also empty the name, so a name with
                    // both tags survives only if both checks pass.
                    if(s.FirstOrDefault(stringToCheck => stringToCheck.Equals("S")) != null)
                    {
                        // The name is emptied only when neither segment button is checked.
                        if (!((RadioButton)frm.flowLayoutPanel1.Controls.Find("radioButtonSegment", true)[0]).Checked &&
                            !((RadioButton)frm.flowLayoutPanel1.Controls.Find("radioButtonSegmentVelky", true)[0]).Checked)
                            parametr = "";
                        else
                        {
                            // Both flags copy the current button states, so the display test
                            // methods know whether the small or the large segment display was
                            // chosen.
                            segmentovyDisplej = ((RadioButton)frm.flowLayoutPanel1.Controls.Find("radioButtonSegment", true)[0]).Checked;
                            segmentovyDisplejVelky= ((RadioButton)frm.flowLayoutPanel1.Controls.Find("radioButtonSegmentVelky", true)[0]).Checked;
                        }
                            
                    }

                }
                // An empty result tells the pruning loop in Parametry to remove the row.
                return parametr;
            }






            /// <summary>
            /// Returns at once when tester is null, so the finally block in Parametry can call this
            /// even if the tester was never opened.
            /// </summary>
            private static void OdpojSignal()
            {
                if (tester == null) return;
                // Both supplies go to zero before the binary outputs on both addresses are
                // cleared.
                ZNastav(0, 0);
                BINNastav(0, ADDR.adr0);
                BINNastav(0, ADDR.adr1);
                // Both DMUX addresses are disabled before every MUX moves to S7, and the 100 ms
                // wait lets the relays settle before the tester is closed.
                DMUXEnable(ADDR.adr0, false);
                DMUXEnable(ADDR.adr1, false);
                MUXNastav(MUX0.S7, MUX1.S7, MUX2.S7, MUX3.S7, MUX4.S7, MUX5.S7, MUX6.S7, MUX7.S7);
                wait.ms(100);
            }





            //zapinani napajeni
            private static void Zapni_zdroje(double U0, double U1)
            {
                // Z0 is switched off before the voltages change, and turned back on only after Z5
                // is on. Each step waits 100 ms, so the sequence takes about 400 ms.
                BINNastav(BINPIN.Z0, false, ADDR.adr0);
                wait.ms(100);
                ZNastav(U0, U1);
                wait.ms(100);
                BINNastav(BINPIN.Z5, true, ADDR.adr0);
                wait.ms(100);
                BINNastav(BINPIN.Z0, true, ADDR.adr0);
                wait.ms(100);
            }


            #region KalibZ
            /// <summary>
            /// Takes two calibration readings with different routing at 3.6 V on both supplies and
            /// stores them as KALIBZ0 and KALIBZ1. It ends with every signal disconnected.
            /// </summary>
            private static void KalibZ()
            {
                BINNastav(0, ADDR.adr0);
                BINNastav(0, ADDR.adr1);
                ZNastav(3.6, 3.6);
                DMUXEnable(ADDR.adr0, false);
                DMUXEnable(ADDR.adr1, false);
                // The DMUXes are disabled before the MUXes switch, and only then is channel 3
                // selected on address 1, followed by a 300 ms settling time.
                MUXNastav(MUX0.S7, MUX1.S7, MUX2.S7, MUX3.S7, MUX4.S7, MUX5.S7, MUX6.S2, MUX7.S3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3, ADDR.adr1);
                wait.ms(300);
                //jednoradove mereni HIE
                MNastav(MERVST.AG, 0);
                // The 3.6 passed here matches the supply voltage set above.
                double az0 = KalibZ0(3.6, 0.1);
                // The value is stored with ToString, so the decimal separator depends on the
                // current culture.
                frm.Uloz_do_table("KALIBZ0", az0.ToString(), 3);

                DMUXEnable(ADDR.adr0, false);
                DMUXEnable(ADDR.adr1, false);
                // For the second reading MUX0 goes to S3 and MUX7 back to S7, and DMUX channel 5
                // is selected on address 0 instead of address 1.
                MUXNastav(MUX0.S3, MUX1.S7, MUX2.S7, MUX3.S7, MUX4.S7, MUX5.S7, MUX6.S2, MUX7.S7);
                DMUXEnable(ADDR.adr1, false);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0, ADDR.adr0);
                // EDT_INIC is set on address 0 before the 300 ms settle and stays set until
                // OdpojSignal clears all binary outputs.
                BINNastav(BINPIN.EDT_INIC, true, ADDR.adr0);
                wait.ms(300);
                //jednoradove mereni HIE
                double az1 = KalibZ1(3.6, 0.1);
                frm.Uloz_do_table("KALIBZ1", az1.ToString(), 3);
                OdpojSignal();


            }
            #endregion

            /// <summary>
            /// Every NastavKomunikaci method sets 115200 baud on usbC1 and a DTR level, disables
            /// both DMUXes before switching MUXes, selects a DMUX channel and waits 100 ms. This
            /// one uses MUX7.S1 and channel 5 on address 0.
            /// </summary>
            private static void NastavKomunikaciHIE()
            {
                usbC1.SetBaud(115200);
                usbC1.SetDtr(false);
                DMUXEnable(ADDR.adr0, false);
                DMUXEnable(ADDR.adr1, false);
                MUXNastav(MUX0.S7, MUX1.S7, MUX2.S7, MUX3.S7, MUX4.S6, MUX5.S5, MUX6.S2, MUX7.S1);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 5, ADDR.adr0);
                wait.ms(100);
            }

            //Elcory LITE II potřebuji jiné nastavení MUXŮ
            private static void NastavKomunikaciCOM0()
            {
                // Uses the same MUX4/MUX5 positions as the HIE route but leaves MUX7 at S7 and
                // selects channels 1 and 1 on address 0.
                usbC1.SetBaud(115200);
                usbC1.SetDtr(false);
                DMUXEnable(ADDR.adr0, false);
                DMUXEnable(ADDR.adr1, false);
                MUXNastav(MUX0.S7, MUX1.S7, MUX2.S7, MUX3.S7, MUX4.S6, MUX5.S5, MUX6.S2, MUX7.S7);
                DMUXNastav(0, 0, 0, 0, 1, 1, 0, 0, ADDR.adr0);
                wait.ms(100);
            }


            private static void NastavKomunikaciCOM1_RS485()
            {
                usbC1.SetBaud(115200);
                // This is the only route that sets DTR to true.
                usbC1.SetDtr(true);
                DMUXEnable(ADDR.adr0, false);
                DMUXEnable(ADDR.adr1, false);
                // The MUX4/MUX5 positions differ from the RS232 route, and channels 1 and 1 are
                // selected on address 1.
                MUXNastav(MUX0.S7, MUX1.S7, MUX2.S7, MUX3.S7, MUX4.S4, MUX5.S6, MUX6.S7, MUX7.S7);
                DMUXNastav(0, 0, 0, 0, 1, 1, 0, 0, ADDR.adr1);
                wait.ms(100);
            }

            private static void NastavKomunikaciCOM1_RS232()
            {
                usbC1.SetBaud(115200);
                usbC1.SetDtr(false);
                DMUXEnable(ADDR.adr0, false);
                DMUXEnable(ADDR.adr1, false);
                // Matches the RS485 route except for MUX4.S5, DTR false and all channels zero on
                // address 1.
                MUXNastav(MUX0.S7, MUX1.S7, MUX2.S7, MUX3.S7, MUX4.S5, MUX5.S6, MUX6.S7, MUX7.S7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ADDR.adr1);
                wait.ms(100);
            }


             /// <summary>
             /// MUX5 goes to S1 with channel 5 on address 0 for 100 ms, then to S0, and then every
             /// MUX returns to S7. There is no wait between the last two steps.
             /// </summary>
             private static void Restart_device()
            {
                DMUXEnable(ADDR.adr1, false);
                DMUXEnable(ADDR.adr0, false);
                MUXNastav(MUX0.S7, MUX1.S7, MUX2.S7, MUX3.S7, MUX4.S7, MUX5.S1, MUX6.S7, MUX7.S7);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, ADDR.adr0);
                wait.ms(100);
                MUXNastav(MUX0.S7, MUX1.S7, MUX2.S7, MUX3.S7, MUX4.S7, MUX5.S0, MUX6.S7, MUX7.S7);
                MUXNastav(MUX0.S7, MUX1.S7, MUX2.S7, MUX3.S7, MUX4.S7, MUX5.S7, MUX6.S7, MUX7.S7);
            }


            /// <summary>
            /// Makes at most three attempts, calling frm.DotazStopTest before each one. The first
            /// exception from Protokol5Toshiba ends the method at once. If all three calls succeed,
            /// the method returns after the third without reporting anything.
            /// </summary>
            private static void UspiProcesor(Usb.USB usbC)
            {
                for (int i = 0; i < 3; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        Pelmelio.Protokol5Toshiba(usbC, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.VYR_READ_READONLY_SQL, 1000, 1);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            }

            /// <summary>
            /// Polls the named binary input until it equals ocakavam, trying at most 50 times with
            /// 1200 ms waits, which is about 60 s in the worst case plus read time. It uses the
            /// shared okam and param fields.
            /// </summary>
            private static double CtiBinar(Usb.USB usbC, string binar, string file_image, double ocakavam)
            {
                int maxpokus = 50;
                // binval starts at -1, so the loop reads at least once unless ocakavam is itself
                // -1; in that case nothing is read and -1 is returned.
                double binval = -1;
                frm.pictureBoxVysledek.Visible = false;
                frm.textBoxResult.Text = string.Empty;
                while (binval != ocakavam && maxpokus > 0)
                {
                    // Each pass reads fresh instantaneous values into the shared okam field.
                    okam = Pelmelio.ReadOkamHodnoty(usbC, param, 3);
                    binval = Pelmelio.ActualValueByOznaceni(okam, binar);
                    // The comparison is exact equality on double, so the value must match the
                    // expected value exactly.
                    if(binval == ocakavam)
                    {
                        break;
                    }
                    // After a miss, the image and a waiting message are shown, and
                    // frm.DotazStopTest is called before the wait.
                    frm.NastavImage(file_image);
                    frm.textBoxResult.Text = "Čekám na stisk";
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.CEKANI);
                    frm.pictureBoxVysledek.Visible = true;
                    frm.DotazStopTest();
                    wait.ms(1200);
                    maxpokus--;
                }
                // The image and text are cleared on every exit path, including when the attempts
                // run out.
                frm.pictureBoxVysledek.Visible = false;
                frm.textBoxResult.Text = string.Empty;
                // If the attempts run out, the last value read is returned and it differs from
                // ocakavam, so the caller must compare it again itself.
                return binval; //odečtenou hodnotu binárního vstupu
            }
        }
    }
}
