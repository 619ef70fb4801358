/*
 * Runs a test plan for one device, identified by the serial number typed into frm.txtVyrC.
 * Parametry opens the tester (the emulator for OPERACE_OZIVENI_PRISTROJE, the PPZ393 otherwise)
 * and the HIE USB link, reads the device's parameters, module list and display type, and prunes
 * and selects the plan rows. It then walks the selected rows and sends each PARAMETR name to a
 * step method. The steps drive the tester's sources, MUX/DMUX channels and meters, talk to the
 * device through PELMELIO.Pelmelio on usbC0, and store results with frm.Uloz_do_table, often
 * filling a MIN and a MAX row from one reading. They share the static fields param, paramKonst,
 * moduly and usbC0, so the setup at the top of Parametry must run before any step. A finally block
 * disconnects the tester signals, closes the tester and clears Pelmelio's static crypt state and
 * board serial, whether the run ends normally or by an exception.
 */
using Telves.Comms.Core.DataFabric;
using GenDB;
using KeyManager;
using MODBUS;
using ModbusPPZ;
using Param_NV;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Tester;
using static Telves.Comms.Core.DataFabric.PARAM;
using Telves.Comms.Core.Enums;
using System.Text.RegularExpressions;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcorLite_d_OTK
        {
            /// <summary>
            /// Row names (PARAMETR) of the test plan that Parametry dispatches on and the steps store under.
            /// </summary>
            private static class Parametery
            {
                /// <summary>
                /// Each constant's value is spelled exactly like its name, and Parametry's switch
                /// compares these values with the PARAMETR text of the plan rows, so changing a
                /// value breaks the match with the stored plan without any compile error.
                /// </summary>
                public const string
                    POLE = "POLE", TESTER_VYR_C = "TESTER_VYR_C", CHECKPOINT = "CHECKPOINT", Iactiv_MIN = "Iactiv_MIN",
                    Iactiv_MAX = "Iactiv_MAX", IKL_BAT_MIN = "IKL_BAT_MIN", IKL_BAT_MAX = "IKL_BAT_MAX", IKL_BAT_MOD_MIN = "IKL_BAT_MOD_MIN",
                    IKL_BAT_MOD_MAX = "IKL_BAT_MOD_MAX", IKL_BAT_MOD_ULTRALITE_MIN = "IKL_BAT_MOD_ULTRALITE_MIN",
                    IKL_BAT_MOD_ULTRALITE_MAX = "IKL_BAT_MOD_ULTRALITE_MAX", Usc_BB_MODEM_ULTRALITE_MIN = "Usc_BB_MODEM_ULTRALITE_MIN",
                    Usc_BB_MODEM_ULTRALITE_MAX = "Usc_BB_MODEM_ULTRALITE_MAX", IKL_BAT_MOD_6V_MIN = "IKL_BAT_MOD_6V_MIN",
                    IKL_BAT_MOD_6V_MAX = "IKL_BAT_MOD_6V_MAX", TELVES_PARAM1 = "TELVES_PARAM1", INIC = "INIC",
                    BAT_CAP_EVC = "BAT_CAP_EVC", TEST_MODULY_HELIOS = "TEST_MODULY_HELIOS", TYP_SYSTKONST = "TYP_SYSTKONST",
                    OEM = "OEM", S1 = "S1", S4 = "S4", S2 = "S2", S3 = "S3", S5 = "S5", S6 = "S6", SMECH1 = "SMECH1",
                    SMECH2 = "SMECH2", Ubat_EVC_MIN = "Ubat_EVC_MIN", Ubat_EVC_MAX = "Ubat_EVC_MAX", CAP_BAT_EVC_MIN = "CAP_BAT_EVC_MIN",
                    CAP_BAT_EVC_MAX = "CAP_BAT_EVC_MAX", I_STINENI_GND_MIN = "I_STINENI_GND_MIN", I_STINENI_GND_MAX = "I_STINENI_GND_MAX",
                    Ubat_MODEM_MIN = "Ubat_MODEM_MIN", Ubat_MODEM_MAX = "Ubat_MODEM_MAX", Ubat_MODEM_ULTRALITE_MIN = "Ubat_MODEM_ULTRALITE_MIN",
                    Ubat_MODEM_ULTRALITE_MAX = "Ubat_MODEM_ULTRALITE_MAX", Usc_MODEM_ULTRALITE_MIN = "Usc_MODEM_ULTRALITE_MIN",
                    Usc_MODEM_ULTRALITE_MAX = "Usc_MODEM_ULTRALITE_MAX", CAP_BAT_MODEM_MIN = "CAP_BAT_MODEM_MIN",
                    CAP_BAT_MODEM_MAX = "CAP_BAT_MODEM_MAX", TLAK_ETALON = "TLAK_ETALON", TLAK_ETALON_TRIM_TIME = "TLAK_ETALON_TRIM_TIME",
                    TLAK1_MIN = "TLAK1_MIN", TLAK1_MAX = "TLAK1_MAX", MERR_TLAK1_MIN = "MERR_TLAK1_MIN", MERR_TLAK1_MAX = "MERR_TLAK1_MAX",
                    TLAK2_MIN = "TLAK2_MIN", TLAK2_MAX = "TLAK2_MAX", MERR_TLAK2_MIN = "MERR_TLAK2_MIN", MERR_TLAK2_MAX = "MERR_TLAK2_MAX",
                    TLAK3_MIN = "TLAK3_MIN", TLAK3_MAX = "TLAK3_MAX", MERR_TLAK3_MIN = "MERR_TLAK3_MIN", MERR_TLAK3_MAX = "MERR_TLAK3_MAX",
                    TLAK4_MIN = "TLAK4_MIN", TLAK4_MAX = "TLAK4_MAX", MERR_TLAK4_MIN = "MERR_TLAK4_MIN", MERR_TLAK4_MAX = "MERR_TLAK4_MAX",
                    TLAK_BAROMETR_MIN = "TLAK_BAROMETR_MIN", TLAK_BAROMETR_MAX = "TLAK_BAROMETR_MAX", MERR_BAROMETR_MIN = "MERR_BAROMETR_MIN",
                    MERR_BAROMETR_MAX = "MERR_BAROMETR_MAX", BAROMETR_CALIB = "BAROMETR_CALIB", TEMP1_MIN = "TEMP1_MIN",
                    TEMP1_MAX = "TEMP1_MAX", TEMP2_MIN = "TEMP2_MIN", TEMP2_MAX = "TEMP2_MAX", TEMP3_MIN = "TEMP3_MIN",
                    TEMP3_MAX = "TEMP3_MAX", TEMP4_MIN = "TEMP4_MIN", TEMP4_MAX = "TEMP4_MAX", PULZY_DIN1 = "PULZY_DIN1",
                    PULZY_DIN2 = "PULZY_DIN2", PULZY_DIN3 = "PULZY_DIN3", PULZY_DIN4 = "PULZY_DIN4", U_OUT1_OFF_MIN = "U_OUT1_OFF_MIN",
                    U_OUT1_OFF_MAX = "U_OUT1_OFF_MAX", U_OUT1_ON_MIN = "U_OUT1_ON_MIN", U_OUT1_ON_MAX = "U_OUT1_ON_MAX",
                    U_OUT1A_OFF_MIN = "U_OUT1A_OFF_MIN", U_OUT1A_OFF_MAX = "U_OUT1A_OFF_MAX", U_OUT1A_ON_MIN = "U_OUT1A_ON_MIN",
                    U_OUT1A_ON_MAX = "U_OUT1A_ON_MAX", U_OUT1B_OFF_MIN = "U_OUT1B_OFF_MIN", U_OUT1B_OFF_MAX = "U_OUT1B_OFF_MAX",
                    U_OUT1B_ON_MIN = "U_OUT1B_ON_MIN", U_OUT1B_ON_MAX = "U_OUT1B_ON_MAX", U_OUT2_OFF_MIN = "U_OUT2_OFF_MIN",
                    U_OUT2_OFF_MAX = "U_OUT2_OFF_MAX", U_OUT2_ON_MIN = "U_OUT2_ON_MIN", U_OUT2_ON_MAX = "U_OUT2_ON_MAX",
                    SWITCH_OFF = "SWITCH_OFF", LITE_EXT_PWR_EVC_ERR = "LITE_EXT_PWR_EVC_ERR", LITE_EXT_PWR_EVC_OK = "LITE_EXT_PWR_EVC_OK",
                    LITE_I_EXT_PWR_EVC_MIN = "LITE_I_EXT_PWR_EVC_MIN", LITE_I_EXT_PWR_EVC_MAX = "LITE_I_EXT_PWR_EVC_MAX",
                    LITE_EXT_PWR_MOD_ERR = "LITE_EXT_PWR_MOD_ERR", LITE_EXT_PWR_MOD_OK = "LITE_EXT_PWR_MOD_OK",
                    LITE_I_EXT_PWR_MOD_MIN = "LITE_I_EXT_PWR_MOD_MIN", LITE_I_EXT_PWR_MOD_MAX = "LITE_I_EXT_PWR_MOD_MAX",
                    LITE_RS232_CAP_BAT_EVC_MIN = "LITE_RS232_CAP_BAT_EVC_MIN", LITE_RS232_CAP_BAT_EVC_MAX = "LITE_RS232_CAP_BAT_EVC_MAX",
                    LITE_RS485_CAP_BAT_EVC_MIN = "LITE_RS485_CAP_BAT_EVC_MIN", LITE_RS485_CAP_BAT_EVC_MAX = "LITE_RS485_CAP_BAT_EVC_MAX",
                    BIN_STAV_DI4_LOG0 = "BIN_STAV_DI4_LOG0", Ubat_EVC_2_MIN = "Ubat_EVC_2_MIN", NAP_BATERIE_MODEMU_6V = "NAP_BATERIE_MODEMU_6V",
                    NAP_BATERIE_MODEMU_3V = "NAP_BATERIE_MODEMU_3V";
            }

            /// <summary>
            /// Entry point for one test run: prepares the tester, the device link and the shared
            /// device data, builds the list of rows to run, and runs each row's step in grid order.
            /// Any exception from setup or from a step ends the whole run, and the finally block
            /// still cleans up.
            /// </summary>
            public static void Parametry()
            {
                try
                {
                    // Crypt state and board serial are static on Pelmelio, so they are reset here
                    // before any device traffic and again in finally; a leftover value from a
                    // previous unit would otherwise carry into this run.
                    PELMELIO.Pelmelio.isCrypted = PELMELIO.CRYPTED_ELG.Unknown;
                    // UInt32.Parse throws on empty or non-numeric serial text. In that case no
                    // device traffic has happened yet, and the finally block still resets the
                    // static fields.
                    PELMELIO.Pelmelio.Elcor3_VyrobniCisloDesky = UInt32.Parse(frm.txtVyrC.Text);
                    ClassKeyManager.SetStorage(ClassKeyManager.TYP_STORAGE.SQL.ToString(), "");

                    // The operation id chooses the tester and the baud rate that is opened first.
                    // The candidate list given to ZistiRychlostHIE starts with that same rate and
                    // then lists the other, so the two branches only swap the order of 115200 and
                    // 38400.
                    if (frm.id_operace_input == OPERACE_OZIVENI_PRISTROJE) 
                    {
                        Tester_Open_Emulator();
                        usbC0.Open_Desc(usbC0.Find_Family_Desc("HIE"), 115200);
                        ZistiRychlostHIE(usbC0, new uint []{115200, 38400});
                    } else {
                        Tester_Open("PPZ393", 10);
                        usbC0.Open_Desc(usbC0.Find_Family_Desc("HIE"), 38400);
                        ZistiRychlostHIE(usbC0, new uint[] {38400, 115200});
                    }
                        
                    // External modem power stays on only for the reads below.
                    // VYPNI_EXT_NAPAJENI_MODEM switches it off again once the plan has been
                    // pruned.
                    ZAPNI_EXT_NAPAJENI_MODEM();
                    PrilozHlavici();
                    // param, moduly and segmentovyDisplej are shared fields. CekejNapetiModemu and
                    // INIC read param, and IKL_BAT, TEST_MODULY_HELIOS and INIC read moduly, so
                    // these reads must come before the row loop.
                    param = PELMELIO.Pelmelio.ReadParam(usbC0, 1024, paramKonst);
                    moduly = ListIDModulu(usbC0);
                    segmentovyDisplej = IsSegmentDisp(usbC0);

                    // OcistiTesty gets this operation's plan table together with the module list
                    // and the display flag read just above, which is why those reads come first.
                    OcistiTesty(GenDB.DB.GetParametrTable(frm.id_operace_por_cislo), moduly, segmentovyDisplej);
                    VYPNI_EXT_NAPAJENI_MODEM();
                    ReplaceOEM(frm.txtVyrC.Text);
                    frm.SpocitajPercentoSum("GG_I_PER_BAT");
                    // LoadCheckpoint returns a string that is used directly as a DataTable.Select
                    // filter expression when the TESTUJ column is hidden.
                    string nazevCheckpointu = LoadCheckpoint(frm.txtVyrC.Text, frm.id_operace_por_cislo);
                    // With the TESTUJ column visible, only rows marked TESTUJ = 1 are run.
                    // Otherwise the checkpoint filter decides which rows run. Rows come back in
                    // the order the DataTable holds them, and that order is the test order.
                    DataRow[] testy = ((DataTable)frm.grid.DataSource).Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : nazevCheckpointu);

                    foreach (DataRow r in testy ) 
                    {
                        string name = r["PARAMETR"].ToString();

                        // Rows with no name, and rows for which Testy.Namereno already returns a
                        // value, are skipped. Because most steps write the partner rows of their
                        // group too, a later row of that group can be found already filled and
                        // skipped here.
                        if (String.IsNullOrEmpty(name) || !String.IsNullOrEmpty(Testy.Namereno(name))) continue;
                        frm.Blikej_gridem(name);

                        // There is no default branch, so a row whose name matches no case is left
                        // untouched and the loop moves on.
                        switch (name)
                        {
                            // "POLE_D_VYR_C" is matched as a literal because it has no constant in
                            // Parametery.
                            case Parametery.POLE:
                            case "POLE_D_VYR_C":
                            case Parametery.TESTER_VYR_C:
                                Tester_identif();
                                break;

                            case Parametery.CHECKPOINT:
                                SaveCheckpoint();
                                break;

                            // INFO_OBRAZEK is the one case that passes row data to its step: the
                            // row's Hodnota and Path columns.
                            case "INFO_OBRAZEK":
                                InfoObrazek(r["Hodnota"].ToString(), r["Path"].ToString());
                                break;

                            case Parametery.Iactiv_MIN:
                            case Parametery.Iactiv_MAX:
                            case Parametery.IKL_BAT_MIN:
                            case Parametery.IKL_BAT_MAX: IKL_BAT(); break;

                            case Parametery.IKL_BAT_MOD_MIN:
                            case Parametery.IKL_BAT_MOD_MAX: IKL_BAT_MOD_MIN(); break;

                            case Parametery.IKL_BAT_MOD_ULTRALITE_MIN:
                            case Parametery.IKL_BAT_MOD_ULTRALITE_MAX:
                            case Parametery.Usc_BB_MODEM_ULTRALITE_MIN:
                            case Parametery.Usc_BB_MODEM_ULTRALITE_MAX:
                                IKL_BAT_MOD_ULTRALITE_MIN(); break;

                            case Parametery.IKL_BAT_MOD_6V_MIN:
                            case Parametery.IKL_BAT_MOD_6V_MAX: IKL_BAT_MOD_6V_MIN(); break;

                            case Parametery.TELVES_PARAM1: TELVES_PARAM1(); break;
                            // Both names run INIC, which fills BAT_CAP_EVC itself, but only when
                            // the plan contains that row.
                            case Parametery.INIC:    
                            case Parametery.BAT_CAP_EVC: INIC(); break;
                            case Parametery.TEST_MODULY_HELIOS: TEST_MODULY_HELIOS(); break;
                            case Parametery.TYP_SYSTKONST:
                            case Parametery.OEM: Typ_SystKonst(); break;
                            case Parametery.S1:
                            case Parametery.S4:
                            case Parametery.S2:
                            case Parametery.S3:
                            case Parametery.S5:
                            case Parametery.S6:
                            case Parametery.SMECH1:
                            case Parametery.SMECH2: Klavesy(); break;
                            case Parametery.Ubat_EVC_MIN:
                            case Parametery.Ubat_EVC_MAX: Ubat_EVC_MIN(); break;
                            case Parametery.CAP_BAT_EVC_MIN:
                            case Parametery.CAP_BAT_EVC_MAX: CAP_BAT_EVC_MIN(); break;
                            case Parametery.I_STINENI_GND_MIN:
                            case Parametery.I_STINENI_GND_MAX: I_STINENI_GND_MIN(); break;
                            case Parametery.Ubat_MODEM_MIN:
                            case Parametery.Ubat_MODEM_MAX: Ubat_MODEM_MIN(); break;

                            case Parametery.Ubat_MODEM_ULTRALITE_MIN:
                            case Parametery.Ubat_MODEM_ULTRALITE_MAX: Ubat_MODEM_ULTRALITE_MIN(); break;

                            case Parametery.Usc_MODEM_ULTRALITE_MIN:
                            case Parametery.Usc_MODEM_ULTRALITE_MAX: Usc_MODEM_ULTRALITE_MIN(); break;

                            case Parametery.CAP_BAT_MODEM_MIN:
                            case Parametery.CAP_BAT_MODEM_MAX: CAP_BAT_MODEM_MIN(); break;
                            case Parametery.TLAK_ETALON:
                            case Parametery.TLAK_ETALON_TRIM_TIME: TLAK_ETALON(); break;
                            case Parametery.TLAK1_MIN:
                            case Parametery.TLAK1_MAX: TLAK1_MIN(); break;
                            case Parametery.MERR_TLAK1_MIN:
                            case Parametery.MERR_TLAK1_MAX: MERR_TLAK1_MIN(); break;
                            case Parametery.TLAK2_MIN:
                            case Parametery.TLAK2_MAX: TLAK2_MIN(); break;
                            case Parametery.MERR_TLAK2_MIN:
                            case Parametery.MERR_TLAK2_MAX: MERR_TLAK2_MIN(); break;
                            // Unlike TLAK1 and TLAK2, the TLAK3, TLAK4 and barometer groups send
                            // their MERR rows to the same method as their pressure rows.
                            case Parametery.TLAK3_MIN:
                            case Parametery.TLAK3_MAX:
                            case Parametery.MERR_TLAK3_MIN:
                            case Parametery.MERR_TLAK3_MAX: TLAK3_MIN(); break;
                            case Parametery.TLAK4_MIN:
                            case Parametery.TLAK4_MAX:
                            case Parametery.MERR_TLAK4_MIN:
                            case Parametery.MERR_TLAK4_MAX: TLAK4_MIN(); break;
                            case Parametery.TLAK_BAROMETR_MIN:
                            case Parametery.TLAK_BAROMETR_MAX:
                            case Parametery.MERR_BAROMETR_MIN:
                            case Parametery.MERR_BAROMETR_MAX: TLAK_BAROMETR_MIN(); break;
                            case Parametery.BAROMETR_CALIB: BAROMETR_CALIB(); break;
                            case Parametery.TEMP1_MIN:
                            case Parametery.TEMP1_MAX: TEMP1_MIN(); break;
                            case Parametery.TEMP2_MIN:
                            case Parametery.TEMP2_MAX: TEMP2_MIN(); break;
                            case Parametery.TEMP3_MIN:
                            case Parametery.TEMP3_MAX: TEMP3_MIN(); break;
                            case Parametery.TEMP4_MIN:
                            case Parametery.TEMP4_MAX: TEMP4_MIN(); break;
                            case Parametery.PULZY_DIN1:
                            case Parametery.PULZY_DIN2:
                            case Parametery.PULZY_DIN3:
                            case Parametery.PULZY_DIN4: PULZY_DIN1(); break;
                            case Parametery.U_OUT1_OFF_MIN:
                            case Parametery.U_OUT1_OFF_MAX:
                            case Parametery.U_OUT1_ON_MIN:
                            case Parametery.U_OUT1_ON_MAX: U_OUT1_OFF_MIN(); break;
                            case Parametery.U_OUT1A_OFF_MIN:
                            case Parametery.U_OUT1A_OFF_MAX:
                            case Parametery.U_OUT1A_ON_MIN:
                            case Parametery.U_OUT1A_ON_MAX:
                            case Parametery.U_OUT1B_OFF_MIN:
                            case Parametery.U_OUT1B_OFF_MAX:
                            case Parametery.U_OUT1B_ON_MIN:
                            case Parametery.U_OUT1B_ON_MAX: U_OUT1A_OFF_MIN(); break;
                            case Parametery.U_OUT2_OFF_MIN:
                            case Parametery.U_OUT2_OFF_MAX:
                            case Parametery.U_OUT2_ON_MIN:
                            case Parametery.U_OUT2_ON_MAX: U_OUT2_OFF_MIN(); break;
                            case Parametery.SWITCH_OFF: SWITCH_OFF(); break;
                            case Parametery.LITE_EXT_PWR_EVC_ERR:
                            case Parametery.LITE_EXT_PWR_EVC_OK:
                            case Parametery.LITE_I_EXT_PWR_EVC_MIN:
                            case Parametery.LITE_I_EXT_PWR_EVC_MAX: LITE_EXT_PWR_EVC_ERR(); break;
                            case Parametery.LITE_EXT_PWR_MOD_ERR:
                            case Parametery.LITE_EXT_PWR_MOD_OK:
                            case Parametery.LITE_I_EXT_PWR_MOD_MIN:
                            case Parametery.LITE_I_EXT_PWR_MOD_MAX: LITE_EXT_PWR_MOD_ERR(); break;
                            case Parametery.LITE_RS232_CAP_BAT_EVC_MIN:
                            case Parametery.LITE_RS232_CAP_BAT_EVC_MAX: LITE_RS232_CAP_BAT_EVC_MIN(); break;
                            case Parametery.LITE_RS485_CAP_BAT_EVC_MIN:
                            case Parametery.LITE_RS485_CAP_BAT_EVC_MAX: LITE_RS485_CAP_BAT_EVC_MIN(); break;
                            case Parametery.BIN_STAV_DI4_LOG0: BIN_STAV_DI4_LOG0(); break;
                            case Parametery.Ubat_EVC_2_MIN: Ubat_EVC_2_MIN(); break;
                        }
                    }
                } finally
                {
                    OdpojSignal();
                    Tester_Close();
                    PELMELIO.Pelmelio.isCrypted = PELMELIO.CRYPTED_ELG.Unknown;
                    PELMELIO.Pelmelio.Elcor3_VyrobniCisloDesky = 0;
                }
            }


            /// <summary>
            /// Returns the tester to a neutral state. Source 0 is set to zero, the binary outputs
            /// at ADR2 are cleared, the DMUX at ADR2 is disabled and all eight MUX channels are set
            /// to NC, followed by a 100 ms settle. Nothing is done when tester is null. Steps call
            /// it at their end so that the next step starts from this state.
            /// </summary>
            static void OdpojSignal()
            {
                if (tester != null)
                {
                    ZNastav(0, 0);
                    BINNastav((ushort)0, ADDR.ADR2);
                    DMUXEnable(ADDR.ADR2, false);
                    MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
                    wait.ms(100);
                }
            }

            /// <summary>
            /// Sends Modbus tunnel commands to the two module kinds described by the EXTERNI_MODUL1
            /// and SEGMENT_ROZHRANI module-info records, but only to those whose moduleID appears
            /// in moduly. A kind that is missing from the list is skipped without error.
            /// </summary>
            static void UspiModuly(Usb.USB usbC, List<EEPROM.WRITE_M24C01.T_moduleInfo_ID0> moduly)
            {
                EEPROM.WRITE_M24C01.T_moduleInfo_ID0 modul_ext1 = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.EXTERNI_MODUL1).moduleInfo;
                EEPROM.WRITE_M24C01.T_moduleInfo_ID0 modul_scr = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.SEGMENT_ROZHRANI).moduleInfo;

                // For the ext1 module, write access with its password is requested again before
                // each coil write, so there are two enable/coil pairs: one for ZapVypTestMod, then
                // one for UspiModul.
                if (moduly.Any(x => x.moduleID == modul_ext1.moduleID))
                {
                    //Modul ext1
                    Modbus.PovolZapisModbusTunel3(usbC, 0, modul_ext1.AdrModul, modul_ext1.AdrHeslo, SECTION.Servisni);
                    Modbus.FSCoilModbusTunel3(usbC, 0, modul_ext1.AdrModul, CA.ZapVypTestMod, true);
                    Modbus.PovolZapisModbusTunel3(usbC, 0, modul_ext1.AdrModul, modul_ext1.AdrHeslo, SECTION.Servisni);
                    Modbus.FSCoilModbusTunel3(usbC, 0, modul_ext1.AdrModul, CA.UspiModul, true);
                }

                // For the scr module, one write enable is followed by two coil writes:
                // ZapVypTestMod, then Deska_Off.
                if (moduly.Any(x => x.moduleID == modul_scr.moduleID))
                {
                    //Modul scr
                    Modbus.PovolZapisModbusTunel3(usbC, 0, modul_scr.AdrModul, modul_scr.AdrHeslo, SECTION.Servisni);
                    Modbus.FSCoilModbusTunel3(usbC, 0, modul_scr.AdrModul, CA.ZapVypTestMod, true);
                    Modbus.FSCoilModbusTunel3(usbC, 0, modul_scr.AdrModul, CA.Deska_Off, true);
                }
            }

            /// <summary>
            /// Looks up the device's module list from the DB. For each entry that matches the
            /// pattern and whose DB.GetMod value is "P/W", it sets source 0 to 3.3 and turns on BIN
            /// pin IckaZD10_1. Several matches repeat the same settings, and no match leaves the
            /// tester unchanged.
            /// </summary>
            static void ZAPNI_EXT_NAPAJENI_MODEM()
            {
                List<string> moduly = DB.SeznamModuluHelios(frm.txtVyrC.Text);
                // Regex.IsMatch is unanchored, so an entry matches if it has "615" with at least
                // two characters before it and five after it anywhere in the string. For example,
                // "AB615CDEFG" matches and "615CDEFG" does not.
                foreach (string modul in moduly.FindAll(t => Regex.IsMatch(t, @"..615.....")))
                {
                    if (DB.GetMod(modul) == "P/W")
                    {
                        ZNastav(0, 3.3);
                        BINNastav(BINPIN.IckaZD10_1, true);
                    }
                }
            }

            /// <summary>
            /// Undoes ZAPNI_EXT_NAPAJENI_MODEM unconditionally, even if that method changed
            /// nothing.
            /// </summary>
            static void VYPNI_EXT_NAPAJENI_MODEM()
            {
                ZNastav(0, 0);
                BINNastav(BINPIN.IckaZD10_1, false);
            }

            /// <summary>
            /// Takes two current readings and stores each into its MIN and MAX rows: first Iactiv
            /// with the device powered and freshly reset, then IKL_BAT after the present modules
            /// have been sent their sleep commands. It finishes by running GG_I_PER_BAT_MIN and
            /// then releasing the tester.
            /// </summary>
            static void IKL_BAT()
            {
                string t = Parametery.Iactiv_MIN;
                Double qc = 0;

                // The UBAT_EVC source gets the modem battery level chosen by NapetiBaterieModemu
                // (0, 3.3 or 5.2). The test switch is closed only when that level is non-zero.
                ZNastav(UBAT_EVC, NapetiBaterieModemu());
                BINNastav(BINPIN.UBat_FIX, true);
                if (NapetiBaterieModemu() > 0) BINNastav(BINPIN.TestPrepinac, true);
                wait.ms(1000);
                PrepON_E3(usbC0);
                PELMELIO.Pelmelio.ResetToshiba(usbC0);
                MNastav(MERVST.IM, 0);
                // The second reading uses a much longer time argument (120000 against 10000) and a
                // different last argument (30 against 10) than this one.
                CtiPrumerBezExtremu(t, out qc, 2, 500, 10000, 1, 10);
                // The same averaged value goes into both the MIN and the MAX row, so the plan's
                // limits for the two rows decide whether it passes.
                frm.Uloz_do_table(t, qc.ToString(), 3);
                frm.Uloz_do_table(Parametery.Iactiv_MAX, qc.ToString(), 3);

                t = Parametery.IKL_BAT_MIN;
                qc = 0;

                // UspiModuly depends on moduly, which Parametry filled before the loop.
                UspiModuly(usbC0, moduly);
                MNastav(MERVST.IM, 0);
                CtiPrumerBezExtremu(t, out qc, 2, 500, 120000, 1, 30);
                frm.Uloz_do_table(t, qc.ToString(), 3);
                frm.Uloz_do_table(Parametery.IKL_BAT_MAX, qc.ToString(), 3);

                GG_I_PER_BAT_MIN();

                OdpojSignal();
            }

            /// <summary>
            /// Measures one value and stores it into GG_I_PER_BAT_MIN and GG_I_PER_BAT_MAX, making
            /// at most two attempts. An attempt switches the MUX/DMUX through three setups, waits
            /// with CekejNaInterval for a reading between 0 and 0.1, then averages and scales the
            /// reading. The loop ends early once DB.Stav reports both rows as passing. Otherwise
            /// the second attempt's value is the one kept.
            /// </summary>
            static void GG_I_PER_BAT_MIN()
            {
                string n1 = "GG_I_PER_BAT_MIN";
                string n2 = "GG_I_PER_BAT_MAX";
                Double q1 = 0;
                DataTable dt = ((DataTable)frm.grid.DataSource);
                DataRow r1 = DB.FindDataRowDlePARAMETRU(dt, n1);
                DataRow r2 = DB.FindDataRowDlePARAMETRU(dt, n2);

                for (int i = 0; i < 2; i++)
                {
                    MUXNastav(MUX0.NC, MUX1.NC, MUX2.I_GG, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.V_Ser2, MUX7.NC);
                    DMUXNastav(0, 0, 0, 0, 0, 5, 4, 7);
                    wait.ms(1000);

                    MUXNastav(MUX0.NC, MUX1.NC, MUX2.I_GG, MUX3.NC, MUX4.NC, MUX5.V_Ser2, MUX6.V_Ser2, MUX7.NC);
                    DMUXNastav(0, 0, 0, 0, 0, 5, 4, 7);
                    MNastav(MERVST.UM, 0);
                    wait.ms(500);

                    // The value that CekejNaInterval writes to q1 is only part of the wait.
                    // CtiPrumer below overwrites q1 before it is used.
                    CekejNaInterval(out q1, 0, 0.1, 100, 15000);
                    MUXNastav(MUX0.NC, MUX1.NC, MUX2.I_GG, MUX3.NC, MUX4.NC, MUX5.V_Ser2, MUX6.NC, MUX7.V_BAT);
                    DMUXNastav(0, 0, 0, 0, 0, 5, 4, 7);

                    wait.ms(200);
                    CtiPrumer(out q1, 100, 300);
                    // The average is multiplied by -4e-5. For example, an average of -2500 gives
                    // 0.1, and a positive average gives a negative result.
                    q1 *= -4 * 1.0E-5;
                    // ZapisNamereno writes the value before the pass check so that DB.Stav on the
                    // next line judges this attempt's value. The Uloz_do_table calls after the
                    // loop then store the kept value with a different last argument (2).
                    ZapisNamereno(n1, q1, 3);
                    ZapisNamereno(n2, q1, 3);

                    if (DB.Stav(dt, r1) && DB.Stav(dt, r2)) break;
                }

                frm.Uloz_do_table(n1, q1.ToString(), 2);
                frm.Uloz_do_table(n2, q1.ToString(), 2);
            }

            /// <summary>
            /// Returns 5.2 when the plan has a NAP_BATERIE_MODEMU_6V row, 3.3 when it has a
            /// NAP_BATERIE_MODEMU_3V row, and 0 when it has neither. The 3V check comes last, so
            /// 3.3 wins if both rows exist.
            /// </summary>
            static double NapetiBaterieModemu()
            {
                double napeti = 0;

                if (IsExist(Parametery.NAP_BATERIE_MODEMU_6V)) napeti = 5.2;
                if (IsExist(Parametery.NAP_BATERIE_MODEMU_3V)) napeti = 3.3;
                return napeti;
            }

            /// <summary>
            /// Polls the device's instantaneous BV_MOD value up to 10 times until it falls within
            /// [minV, maxV], both ends inclusive. It throws if no reading does. Each attempt waits
            /// 1 s after reading, even on success, so the call takes between 1 s and about 10 s
            /// plus the read time.
            /// </summary>
            static void CekejNapetiModemu(double minV, double maxV)
            {
                double nap = 0;
                bool zjisteno = false;

                for (int i = 0; i < 10; i++)
                {
                    // okam is a shared field, so after this call it holds the last reading taken
                    // here. ReadOkamHodnoty needs param, which Parametry read during setup.
                    okam = PELMELIO.Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
                    nap = PELMELIO.Pelmelio.ActualValueByOznaceni(okam, "BV_MOD");
                    wait.ms(1000);

                    if (nap >= minV && nap <= maxV)
                    {
                        zjisteno = true;
                        break;
                    }
                }

                if(!zjisteno) throw new Exception("Kabel baterie modemu neni pripojen.");
            }

            /// <summary>
            /// Returns one number from the device's factory diagnostics archive: "UBATMOD" reads
            /// entry 1 and "UBATMOD_UL" reads entry 2. Every call also rereads the system constants
            /// into the shared paramKonst. The device reads happen before the name is checked, so
            /// an unknown name still causes them and then throws.
            /// </summary>
            static double TovarniDiagHodnota(string parametr)
            {
                paramKonst = PELMELIO.Pelmelio.ReadSYSTEMDATAKONST(usbC0);
                double returned;
                string pelmelioReturned;
                DiagnosticsStructure export = PELMELIO.Pelmelio.ReadArchiveTovarni(usbC0, paramKonst);

                switch (parametr)
                {

                    case "UBATMOD":
                        // Takes the text before the first ';', trims it, turns a decimal comma
                        // into a dot and parses it with the invariant culture. For example, "3,72
                        // ; V" becomes 3.72. Text that is not a number throws FormatException.
                        pelmelioReturned = export.Diagnostics[1].Value.Split(new char[] { ';' })[0].Trim();
                        returned = Double.Parse(pelmelioReturned.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                        break;

                    case "UBATMOD_UL":
                        pelmelioReturned = export.Diagnostics[2].Value.Split(new char[] { ';' })[0].Trim();
                        returned = Double.Parse(pelmelioReturned.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                        break;


                    default:
                        throw new Exception("neznámý parametr");
                }

                return returned;
            }

            /// <summary>
            /// Makes up to three attempts to get a UBATMOD_UL factory value within [minV, maxV],
            /// inclusive. Each attempt first clears archive block VN_20, then reads and prints the
            /// attempt number, the window and the value to the monitor. If none is in range it
            /// throws the same message as CekejNapetiModemu, with no delay between attempts.
            /// </summary>
            static void NapetiModemuTovarni(double minV, double maxV)
            {
                double nap;
                bool zjisteno = false;

                for (int i = 0; i < 3; i++)
                {
                    PELMELIO.Pelmelio.NulovaniArchivu(usbC0, (uint)BLOCK_ID.VN_20);
                    nap = TovarniDiagHodnota("UBATMOD_UL");
                    MonitorPrint("\r\nNapeti baterie modemu, pokus c." + i.ToString());
                    MonitorPrint("\r\nOcekavam hodnotu: " + minV.ToString() + " < U < " + maxV.ToString());
                    MonitorPrint("\r\nNamerena hodnota: " + nap.ToString() + "V");

                    if (nap >= minV && nap <= maxV)
                    {
                        zjisteno = true;
                        break;
                    }
                }

                if (!zjisteno) throw new Exception("Kabel baterie modemu neni pripojen.");
            }

            /// <summary>
            /// Checks the modem battery path in two phases before measuring. With UBAT_EVC at 0 and
            /// after a reset, BV_MOD must fall within 0–0.3. After the NapetiBaterieModemu level is
            /// applied, the current meter is selected and the device is reset again, BV_MOD must
            /// reach 3.1–3.5. Only then is the current averaged and stored into both IKL_BAT_MOD
            /// rows.
            /// </summary>
            static void IKL_BAT_MOD_MIN()
            {
                string test = Parametery.IKL_BAT_MOD_MIN;
                Double proud = 0;

                ZNastav(UBAT_EVC, 0);
                BINNastav(BINPIN.UBat_FIX, true);
                BINNastav(BINPIN.TestPrepinac, true);
                wait.ms(1000);
                PELMELIO.Pelmelio.ResetToshiba(usbC0);
                // If either voltage check fails, the exception stops the step before any current
                // is stored. Parametry's finally then releases the tester.
                CekejNapetiModemu(0, 0.3);
                ZNastav(UBAT_EVC, NapetiBaterieModemu());
                MNastav(MERVST.IKL_MOD, 0);
                PELMELIO.Pelmelio.ResetToshiba(usbC0);
                CekejNapetiModemu(3.1, 3.5);

                CtiPrumerBezExtremu(test, out proud, 2, 100, 6000, 1, 30);
                frm.Uloz_do_table(test, proud.ToString(), 2);
                frm.Uloz_do_table(Parametery.IKL_BAT_MOD_MAX, proud.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// The sequence is: calibrate source 1 at 3.8 V, apply 0 V and wait for the factory
            /// modem voltage to settle within ±0.1, read the UBATMOD diagnostic into both
            /// Usc_BB_MODEM_ULTRALITE rows, and throw if either row fails its limits. After that,
            /// 3.8 V is applied, the value must reach 3.6–4.0, and the current is averaged into
            /// both IKL_BAT_MOD_ULTRALITE rows.
            /// </summary>
            static void IKL_BAT_MOD_ULTRALITE_MIN()
            {
                string iklMinName = Parametery.IKL_BAT_MOD_ULTRALITE_MIN;
                Double proud = 0;

                MUXNastav(MUX0.V_ZM, MUX1.NC, MUX2.I_GG, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.UM, 0);
                wait.ms(200);
                // Calibrates the tester's 3.8 V output, which is the same level applied further
                // down in this method.
                KalibZ1q(3.8, 0.2);
                ZNastav(UBAT_EVC, 0);
                BINNastav(BINPIN.UBat_FIX, true);
                BINNastav(BINPIN.TestPrepinac, true);
                NapetiModemuTovarni(-0.1, 0.1);
                // proud holds the UBATMOD diagnostic value here, not a current. It is replaced by
                // the averaged current further down.
                proud = TovarniDiagHodnota("UBATMOD");
                frm.Uloz_do_table(Parametery.Usc_BB_MODEM_ULTRALITE_MIN, proud.ToString(), 2);
                frm.Uloz_do_table(Parametery.Usc_BB_MODEM_ULTRALITE_MAX, proud.ToString(), 2);
                if (!Stav(Parametery.Usc_BB_MODEM_ULTRALITE_MIN) || !Stav(Parametery.Usc_BB_MODEM_ULTRALITE_MAX)) throw new Exception("Superkapacitor modemu nebyl detekován!");
                ZNastav(UBAT_EVC, 3.8);
                MNastav(MERVST.IKL_MOD, 0);
                wait.ms(1000);
                NapetiModemuTovarni(3.6, 4.0);
                CtiPrumerBezExtremu(iklMinName, out proud, 2, 100, 6000, 1, 30);
                frm.Uloz_do_table(iklMinName, proud.ToString(), 2);
                frm.Uloz_do_table(Parametery.IKL_BAT_MOD_ULTRALITE_MAX, proud.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Follows the same two-phase check as IKL_BAT_MOD_MIN, but the second window is
            /// 1.25–1.35 instead of 3.1–3.5. Results go into the IKL_BAT_MOD_6V rows.
            /// </summary>
            static void IKL_BAT_MOD_6V_MIN()
            {
                string test = Parametery.IKL_BAT_MOD_6V_MIN;
                Double proud = 0;

                ZNastav(UBAT_EVC, 0);
                BINNastav(BINPIN.UBat_FIX, true);
                BINNastav(BINPIN.TestPrepinac, true);
                wait.ms(1000);
                PELMELIO.Pelmelio.ResetToshiba(usbC0);
                CekejNapetiModemu(0, 0.3);
                ZNastav(UBAT_EVC, NapetiBaterieModemu());
                MNastav(MERVST.IKL_MOD, 0);
                PELMELIO.Pelmelio.ResetToshiba(usbC0);
                CekejNapetiModemu(1.25, 1.35);

                CtiPrumerBezExtremu(test, out proud, 2, 100, 6000, 1, 30);
                frm.Uloz_do_table(test, proud.ToString(), 2);
                frm.Uloz_do_table(Parametery.IKL_BAT_MOD_6V_MAX, proud.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Loads the KEY_SIGN id/key arrays stored under the board serial VyrC and saves the
            /// same arrays again under VyrC together with the device serial VyrcPristroje. The
            /// storage is set to SQL before both the load and the save. It throws if nothing is
            /// found for the board, if either serial is 0, or if the first id or key entry is
            /// missing.
            /// </summary>
            static void UlozVyrCPristroja(UInt32 VyrC, UInt32 VyrcPristroje)
            {
                Byte[][] id = new Byte[0][];
                String[] key = new String[0];
                PELMELIO.Pelmelio.FakeHASP();
                ClassKeyManager.SetStorage(ClassKeyManager.TYP_STORAGE.SQL.ToString(), "");
                ClassKeyManager.Load(EnumKey.KEY_SIGN, VyrC, ref id, ref key);
                if (id == null || key == null) throw new Exception("Výrobné číslo desky " + VyrC.ToString() + " nenalezeno v DB klíče");
                // For OPERACE_TEST_PRISTROJE_PO_OPRAVE only, an empty first key is replaced with
                // "none", so the check below does not reject it.
                if (frm.id_operace_input == OPERACE_TEST_PRISTROJE_PO_OPRAVE)
                    if (String.IsNullOrEmpty(key[0])) key[0] = "none";
                if (VyrC == 0 || VyrcPristroje == 0 || id[0] == null || String.IsNullOrEmpty(key[0])) throw new Exception("Chyba pri vyčtení klíčů u desky " + VyrC.ToString());
                ClassKeyManager.SetStorage(ClassKeyManager.TYP_STORAGE.SQL.ToString(), "");
                ClassKeyManager.Save(EnumKey.KEY_SIGN, VyrC, VyrcPristroje, ref id, ref key, null);
            }

            /// <summary>
            /// Builds the device's assembly list, with the device serial padded to 10 digits first
            /// followed by each module serial, and passes it to TestSestavaHelios together with the
            /// DB list for this serial. For example, serial 12345 becomes "0000012345". "OK" is
            /// stored only when TestSestavaHelios returns without throwing.
            /// </summary>
            static void TEST_MODULY_HELIOS()
            {
                string test = Parametery.TEST_MODULY_HELIOS;
                paramKonst = PELMELIO.Pelmelio.ReadSYSTEMDATAKONST(usbC0);
                List<string> sestavaPristroje = moduly.Select(x => x.serialNo.ToString()).ToList();
                sestavaPristroje.Insert(0, paramKonst.VyrobniCisloPristroje.ToString("0000000000"));
                List<string> sestavaVyrobku = DB.SeznamModuluHelios(frm.txtVyrC.Text);
                TestSestavaHelios(sestavaPristroje, sestavaVyrobku, paramKonst);
                frm.Uloz_do_table(test, "OK");
            }

            /// <summary>
            /// Prepares the device: power on, reset, measuring head, clock, password and cleared
            /// counters and archives. It then reads the listed alarm statuses, checks battery
            /// capacity, serial and assembly, and copies the board's signing keys to the device
            /// serial. Any failed check throws before INIC's row is written.
            /// </summary>
            static void INIC()
            {
                string test = Parametery.INIC;
            
                PrepON_E3(usbC0);
                PELMELIO.Pelmelio.ResetToshiba(usbC0);
                PrilozHlavici();
                // The date and time are written with an offset argument of 7200, which is 2 hours
                // in seconds.
                PELMELIO.Pelmelio.WriteDatCas(usbC0, DATETIMEFabric.Now, (long)TimeSpan.FromHours(2).TotalSeconds);
                byte[] passIndentif = new byte[8];
                // The password is eight zero bytes, because a new byte array starts zeroed.
                PELMELIO.Pelmelio.WritePassword(usbC0, 801, passIndentif);

                if(frm.id_operace_input != 9) //Rets PO OPRAVE TESTY
                {
                    PELMELIO.Pelmelio.NulovaniArchivu(usbC0, (uint)BLOCK_ID.ARCHIV_15m);
                    PELMELIO.Pelmelio.NulovaniArchivu(usbC0, (uint)BLOCK_ID.underPDResetStatus);
                    PELMELIO.Pelmelio.NulovaniArchivu(usbC0, (uint)BLOCK_ID.SPOT_MERENI);
                    PELMELIO.Pelmelio.NulovaniArchivu(usbC0, (uint)BLOCK_ID.EXT_ARCH);
                }
                
                // Counters, the combined event archive and the event block are cleared for every
                // operation, including the one that skips the four archives above.
                PELMELIO.Pelmelio.NulujCitace(usbC0, paramKonst, param);
                PELMELIO.Pelmelio.NulovaniArchivu(usbC0, (uint)BLOCK_ID.ALL_ARCHEVENT);
                PELMELIO.Pelmelio.NulovaniArchivu(usbC0, (uint)BLOCK_ID.EVENT);

                // The device's status text is requested for these alarm bits. An empty result
                // counts as OK, and any other text is stored as the INIC result.
                STATUSOKAMZITY statOkamZity = STATUSOKAMZITY.ALARM_24V | STATUSOKAMZITY.ALARM_TLAK1 | STATUSOKAMZITY.ALARM_TLAK2 | STATUSOKAMZITY.ALARM_TLAK3 |
                                              STATUSOKAMZITY.ALARM_TLAK4 | STATUSOKAMZITY.ALARM_TLAK_BATERIE | STATUSOKAMZITY.ALARM_TLAK_BAROMETR |
                                              STATUSOKAMZITY.ALARM_TLAK_OLEJE;
                STATUSOKAMZITY2 statOkamZity2 = STATUSOKAMZITY2.ALARM_KAPSENZORU | STATUSOKAMZITY2.ALARM_KAPSENZORU2 | STATUSOKAMZITY2.ALARM_KAPSENZORU3 | STATUSOKAMZITY2.ALARM_KAPSENZORU4 |
                                                STATUSOKAMZITY2.ALARM_KAPSENZORU_BAROMETR | STATUSOKAMZITY2.ALARM_ZTRATA_NVRAM | STATUSOKAMZITY2.ALARM_RTC | STATUSOKAMZITY2.ALARM_ZDROJ_V | STATUSOKAMZITY2.ALARM_EXT_ZDROJ_V;
                string result = PELMELIO.Pelmelio.ReadStatusyOkamzity(usbC0, statOkamZity, statOkamZity2);
               
                // paramKonst is reread after the resets and writes, so the capacity, serial and
                // board serial checked below reflect the device's current state.
                paramKonst = PELMELIO.Pelmelio.ReadSYSTEMDATAKONST(usbC0);

                if (IsExist(Parametery.BAT_CAP_EVC))
                {
                    frm.Uloz_do_table(Parametery.BAT_CAP_EVC, paramKonst.ZbyvaKapacitaBaterie.ToString(), 1);
                    if (!Stav(Parametery.BAT_CAP_EVC)) throw new Exception("Chyba bapacity baterie");
                }
                // The device serial must equal the typed serial exactly, or the step throws and
                // shows the value the device returned.
                if (!paramKonst.VyrobniCisloPristroje.Equals(Convert.ToUInt32(frm.txtVyrC.Text))) throw new Exception("VYR_C vyčtené z přístroje je (" + paramKonst.VyrobniCisloPristroje.ToString() + ")");
                List<string> sestavaPristroje = moduly.Select(x => x.serialNo.ToString()).ToList();
                sestavaPristroje.Insert(0, paramKonst.VyrobniCisloPristroje.ToString("0000000000"));
                TestPodsestavBoth(sestavaPristroje, null, null, frm.txtVyrC.Text);
                UlozVyrCPristroja(paramKonst.VyrobniCisloDesky, Convert.ToUInt32(frm.txtVyrC.Text));
                frm.Uloz_do_table(test, String.IsNullOrEmpty(result) ? "OK" : result);
            }

            /// <summary>
            /// Turns the device off through PrepOFF_E3 and marks the row OK. The switch-off itself
            /// is not verified here.
            /// </summary>
            static void SWITCH_OFF()
            {
                PrepOFF_E3(usbC0);
                frm.Uloz_do_table(Parametery.SWITCH_OFF, "OK");
            }

            /// <summary>
            /// One read of the system constants fills two rows, TYP_SYSTKONST with Typ and OEM with
            /// oem, which is why both names lead here in Parametry.
            /// </summary>
            static void Typ_SystKonst()
            {
                string test = Parametery.TYP_SYSTKONST;
                paramKonst = PELMELIO.Pelmelio.ReadSYSTEMDATAKONST(usbC0);
                frm.Uloz_do_table(test, paramKonst.Typ.ToString());
                frm.Uloz_do_table(Parametery.OEM, paramKonst.oem.ToString());
            }
        }
    }
}
