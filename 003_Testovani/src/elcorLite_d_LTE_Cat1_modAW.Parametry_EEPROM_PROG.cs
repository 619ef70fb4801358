/*
 * Runs the selected test steps for one modem type on a tester rig. Parametry reads the board
 * version into verDPS and removes grid rows that do not apply to that version. It then opens the
 * tester and two USB serial channels, walks the selected rows, and sends each row's PARAMETR name
 * to a step method. Each step method sets the tester's MUX/DMUX routing, load blocks and BIN
 * outputs, waits for the circuit to settle, then measures, uses I2C, or talks to the modem over
 * usbC1; many steps store results for several row names at once. The steps shown here end with
 * OdpojSignal, except when KONT_VYR_CISLA throws, and the finally block in Parametry always
 * disconnects the modem and closes the tester.
 */
using System.Windows.Forms;
using GenDB;
using KeyManager;
using System;
using System.Data;
using System.IO;
using System.Linq;
using Telves.Comms.Core.Enums;
using Tester;
using static System.String;

namespace Testovani
{
    static partial class Testy
    {
        //Individuální nastavení testů podle typu modemu
        public static partial class elcorLite_d_LTE_Cat1_modAW
        {
            /// <summary>
            /// Steps run in grid row order, not switch order, so the order of the rows in the table
            /// decides the hardware sequence.
            /// </summary>
            public static void Parametry()
            {
                DataTable table = (DataTable)frm.grid.DataSource;
                try
                {
                    // verDPS must be set before OcistiTesty runs, because the pruning reads it;
                    // PROG_MODEM reads it again later.
                    verDPS = HeliosVER_DPS();

                    // Rows are removed from the same DataTable that is queried next, so pruned
                    // test names can no longer be selected.
                    OcistiTesty(( DataTable)frm.grid.DataSource);
                    // With TESTUJ visible only rows having TESTUJ = 1 are returned; with it hidden
                    // the empty filter returns every remaining row.
                    DataRow[] method = table.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");//filtrování - může se testovat 1 nebo více testů
                    // Returning here still runs the finally block below.
                    if (method == null || method.Length.Equals(0)) return;

                    //spuštění testeru a nastavení připojených periférií
                    if (frm.id_operace_input == OPERACE_TEST_KOMUNIKACE_PRISTROJE ||
                        frm.id_operace_input == OPERACE_PREHRAVANI_FW_MODEMU)
                    {
                        // Communication-test and modem-FW operations use tester "PPZ395"; every
                        // other operation uses "PPZ362".
                        Tester_Open("PPZ395", 10);
                        // These three values are cleared only for these two operations, so later
                        // steps do not reuse values from an earlier run; FLASH_FW then waits its
                        // 1-second default because ini is null.
                        ini = null;
                        path_ini = string.Empty;
                        vyr_c_modemu = string.Empty;
                    }
                    else
                    {
                        Tester_Open("PPZ362", 10);
                    }
                    // Both channels are opened at 115200 baud; PROG_MODEM reopens usbC1 with the
                    // same description and baud when a command fails.
                    usbC0.Open_Desc("PPZ148C0", 115200);//PC-TESTER
                    usbC1.Open_Desc("PPZ148C1", 115200);//TESTER-MODEM


                    //provádění testů
                    foreach (DataRow row in method)
                    {
                        string test = row["PARAMETR"].ToString();
                        // Rows with an empty name are skipped, and so are rows for which Namereno
                        // already returns a value. Several row names below share one method that
                        // stores all of them. The skip prevents that method from running again
                        // only for rows whose stored value Namereno reports.
                        if (IsNullOrEmpty(test) || !IsNullOrEmpty(Namereno(test)))
                        {
                            continue;
                        }

                        //Blikání txtBUDE: konec->začátek
                        frm.Blikej_gridem(test);
                        // A name with no matching case does nothing and the loop moves on to the
                        // next row.
                        switch (test)
                        {
                            // All three identification rows go to Tester_identif.
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;

                            //inicializační testy kontrolovaného modemu
                            case "KONT_VYR_CISLA":
                                KONT_VYR_CISLA();
                                break;
                            case "EEPROM_LTE_Cat1_ModA_W_Lite_RD":
                                EEPROM_LTE_Cat1_ModA_W_Lite_RD();
                                break;
                            case "EEPROM_LTE_Cat1_ModA_W_Lite_WR":
                                EEPROM_LTE_Cat1_ModA_W_Lite_WR();
                                break;
                            // IVST_5V0_ZAT_MIN stores all four of these row names from two
                            // readings.
                            case "IVST_5V0_ZAT_MIN":
                            case "IVST_5V0_ZAT_MAX":
                            case "UNAP38_ZAT_MIN":
                            case "UNAP38_ZAT_MAX":
                                IVST_5V0_ZAT_MIN();
                                break;
                            // KALIBZ0P_5V0 stores the KALIBZ0P_5V0 row and both I_KLID rows.
                            case "KALIBZ0P_5V0":
                            case "I_KLID_MIN":
                            case "I_KLID_MAX":
                                KALIBZ0P_5V0();
                                break;
                            case "KALIBZ1P_5V0":
                                KALIBZ1P_5V0();
                                break;
                            case "KALIBZ1P_4V5":
                                KALIBZ1P_4V5();
                                break;
                            case "FLASH_FW":
                                FLASH_FW();
                                break;
                            // PROG_MODEM also stores the IMEI and VER_SW_MODEM rows, which have no
                            // case of their own. The USIM rows survive only when verDPS is 3 or
                            // more.
                            case "UNAP38_MIN":
                            case "UNAP38_MAX":
                            case "USIM_MIN":
                            case "USIM_MAX":
                            case "USIM_LOAD_MIN":
                            case "USIM_LOAD_MAX":
                            case "PROG_MODEM":
                                PROG_MODEM();
                                break;
                            // Fifteen row names go to TIME_PULZ_ON_MIN. After OcistiTesty, only
                            // one of the I_MOD_PSM and I_MOD_NOPSM pairs can still be present.
                            case "TIME_PULZ_ON_MIN":
                            case "TIME_PULZ_ON_MAX":
                            case "VDD_EXT_1V8_MIN":
                            case "VDD_EXT_1V8_MAX":
                            case "TEST_MODEM":
                            case "I_MOD_PSM_MIN":
                            case "I_MOD_PSM_MAX":
                            case "I_MOD_NOPSM_MIN":
                            case "I_MOD_NOPSM_MAX":
                            case "U_NAP38_6V_MIN":
                            case "U_NAP38_6V_MAX":
                            case "U_Q4_Q8_ON_MIN":
                            case "U_Q4_Q8_ON_MAX":
                            case "INA_I_38mA_MIN":
                            case "INA_I_38mA_MAX":
                                TIME_PULZ_ON_MIN();
                                break;
                            case "U_TP10_ONLY_BAT_MIN":
                            case "U_TP10_ONLY_BAT_MAX":
                                U_TP10_ONLY_BAT_MIN();
                                break;
                            case "U_OUT_4V1_MIN":
                            case "U_OUT_4V1_MAX":
                            case "U_OUT_4V5_MIN":
                            case "U_OUT_4V5_MAX":
                                U_OUT_4V1_MIN();
                                break;
                            case "U_TP10_ONLY_EXT_MIN":
                            case "U_TP10_ONLY_EXT_MAX":
                                U_TP10_ONLY_EXT_MIN();
                                break;

                            // Twelve row names for the Q6/D6 circuit share Prepeti_D6_U12_Q6.
                            case "UNAP38_Q6_ON_MIN":
                            case "UNAP38_Q6_ON_MAX":
                            case "U_TP13_MIN":
                            case "U_TP13_MAX":
                            case "U_TP13_OV_MIN":
                            case "U_TP13_OV_MAX":
                            case "U_TP15_Q6_MIN":
                            case "U_TP15_Q6_MAX":
                            case "I_D6_MIN":
                            case "I_D6_MAX":
                            case "UNAP38_Q6_OFF_MIN":
                            case "UNAP38_Q6_OFF_MAX":
                                Prepeti_D6_U12_Q6();
                                break;

                            // Twelve row names for the Q8/D7 circuit share Prepeti_D7_U11_Q8.
                            case "UNAP38_Q8_ON_MIN":
                            case "UNAP38_Q8_ON_MAX":
                            case "U_TP14_MIN":
                            case "U_TP14_MAX":
                            case "U_TP14_OV_MIN":
                            case "U_TP14_OV_MAX":
                            case "U_TP15_Q8_MIN":
                            case "U_TP15_Q8_MAX":
                            case "I_D7_MIN":
                            case "I_D7_MAX":
                            case "UNAP38_Q8_OFF_MIN":
                            case "UNAP38_Q8_OFF_MAX":
                                Prepeti_D7_U11_Q8();
                                break;
                            case "U_TP32_MIN":
                            case "U_TP32_MAX":
                                U_TP32_MIN();
                                break;

                            case "PRACOVISTE":
                                // The call is qualified with Testy, so it runs the enclosing
                                // class's PRACOVISTE.
                                Testy.PRACOVISTE();
                                break;

                            // Both communication-check rows go to KOM_KONT_VYR_CISLA.
                            case "KOM_KONT_VYR_CISLA":
                            case "KOM_TYP_MODEMU":
                                KOM_KONT_VYR_CISLA();
                                break;
                            case "KOM_I_KLID_MIN":
                            case "KOM_I_KLID_MAX":
                                KOM_I_KLID_MIN();
                                break;
                            // All six modem-dialogue rows go to KOMUNIKACE_MODEM.
                            case "TYP_MODEMU_MODEM":
                            case "TEST_AT":
                            case "ECHO_OFF":
                            case "SIM_OK":
                            case "VERZE_FW_MODEMU":
                            case "SILA_SIGNALU":
                                KOMUNIKACE_MODEM();
                                break;
                        }
                    }
                }
                finally
                {
                    // This runs after a normal finish, after the early return, and when a step
                    // throws (for example a wrong serial number or a missing SIM). The modem is
                    // disconnected before the tester is closed, and the exception still propagates
                    // afterwards.
                    OdpojModem();
                    Tester_Close();
                }
            }

            /// <summary> vypnutí napájení a periferií  </summary>
            static void OdpojSignal()
            {
                // Leaves the rig in one reset state: BIN outputs and load blocks off, MUX0 on
                // NAPAJENI_OFF, MUX6 on VYVOD_10, the other MUX channels on VYVOD_NIC, and all
                // DMUX values 0.
                BINNastav(0);//vypnutí BIN výstupů
                ZNastav(0, 0);//vypnutí zatěžovacích bloků

                //vypnutí MUX a DMUX
                MUXNastav(MUX0.NAPAJENI_OFF,
                    MUX1.VYVOD_NIC,
                    MUX2.VYVOD_NIC,
                    MUX3.VYVOD_NIC,
                    MUX4.VYVOD_NIC,
                    MUX5.VYVOD_NIC,
                    MUX6.VYVOD_10,
                    MUX7.VYVOD_NIC);
                DMUXNastav(0,  //D0
                    0, //D1
                    0, //D2
                    0, //D3
                    0, //D4
                    0, //D5
                    0, //D6
                    0); //D7
                MonitorPrint("\r\n" + "=============================" + "\r\n" + "Napájení vypnuto");
                // The 200 ms pause follows the switch-off, before the next step reconfigures the
                // rig.
                wait.ms(200);
            }
            /// <summary>Smaže testy, které jsou u jednotlivých verzí kondenzátorů zbytečné</summary>
            static void OcistiTesty(DataTable table)
            {
                // Worked cases: verDPS 2 removes the four USIM rows and the I_MOD_NOPSM pair;
                // verDPS 3 keeps USIM and removes I_MOD_NOPSM; verDPS 4 or more keeps USIM and
                // removes the I_MOD_PSM pair. Exactly one of the two current pairs is removed for
                // every version.
                if (verDPS < 3)
                {
                    TableRemoveByName(table, "USIM_MIN");
                    TableRemoveByName(table, "USIM_MAX");
                    TableRemoveByName(table, "USIM_LOAD_MIN");
                    TableRemoveByName(table, "USIM_LOAD_MAX");
                }
                if (verDPS < 4)
                {
                    TableRemoveByName(table, "I_MOD_NOPSM_MIN");
                    TableRemoveByName(table, "I_MOD_NOPSM_MAX");
                }
                else
                {
                    TableRemoveByName(table, "I_MOD_PSM_MIN");
                    TableRemoveByName(table, "I_MOD_PSM_MAX");
                }
            }
            /// <summary>Kontrola zapsaného výrobního čísla</summary>
            static void KONT_VYR_CISLA()
            {
                //MERENI
                string test = "KONT_VYR_CISLA";

                // The layout is chosen by casting OPERACE_TEST_PARAM_MODULU to TYP_MODULE_INFO.
                // The buffer is sized with GetStructSize, so the I2C read below fills exactly one
                // structure.
                var eepromWR = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_PARAM_MODULU);
                byte[] infoWR = new byte[eepromWR.moduleInfo.GetStructSize()];

                //testerOpen
                MUXNastav(MUX0.NAPAJENI_OFF,
                         MUX1.VYVOD_NIC,
                         MUX2.MODUL_5V0_BUDIC_SERVIS,
                         MUX3.MODUL_5V0,
                         MUX4.VYVOD_NIC,
                         MUX5.VYVOD_NIC,
                         MUX6.MODUL_5V0,
                         MUX7.VYVOD_NIC);
                // These DMUX values are the same as in the EEPROM read and write steps, which use
                // the same I2C access path.
                DMUXNastav(0,  //D0
                                0, //D1
                                6, //D2 -na摜 funkci vstupu I2C EEPROM v modemu
                                4, //D3 -ov漣 na投enosti vstupu I2C EEPROM v modemu
                                0, //D4
                                0, //D5
                                6, //D6
                                0); //D7
                ZNastav(5, 3.3);
                BINNastav(BINPIN.EDT_INIC, true); //EDT_INIC
                BINNastav(BINPIN.SESSION_ON, true); //Session on
                // The 100 ms pause comes after the supply and BIN outputs are switched on and
                // before the first I2C transfer.
                wait.ms(100);

                // Reads infoWR.Length bytes from EEPROM_ADDR_T_MODULE_INFO; the same address and
                // length are used by the read and write steps.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref infoWR, infoWR.Length, 4);
                // serialNo is compared with txtVyrC.Text converted to UInt32. For example, text
                // "12345" with a stored 12345 gives OK and anything else gives ERR. Empty or
                // non-numeric text makes Convert throw before anything is stored. When Stav(test)
                // rejects the result, an exception is thrown.
                eepromWR.moduleInfo.Deserialize(infoWR);
                //SestaveniPrijimaci

                frm.Uloz_do_table(test, (eepromWR.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text)) ? "OK":"ERR");
                //vyhodnoceni
                if (!Stav( test)) throw new Exception("Špatně zapsané výrobní číslo");
                // Reached only when Stav accepts the result; after a throw, shutdown is left to
                // the finally block in Parametry.
                OdpojSignal();
            }
            /// <summary>Čtení EEPROM modemu</summary>
            static void EEPROM_LTE_Cat1_ModA_W_Lite_RD()
            {
                //MERENI
                string test = "EEPROM_LTE_Cat1_ModA_W_Lite_RD";

                // Both objects use module type 75. eepromRD receives the bytes read from the
                // EEPROM, and eepromWR is built as the expected image, in the same way as the
                // write step builds it.
                var eepromWR = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)75);
                var eepromRD = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)75);
                // The buffer size comes from the read object's structure, so it matches the layout
                // being deserialized.
                byte[] infoRD = new byte[eepromRD.moduleInfo.GetStructSize()];

                 //testerOpen
                MUXNastav(MUX0.NAPAJENI_OFF,
                    MUX1.VYVOD_NIC,
                    MUX2.MODUL_5V0_BUDIC_SERVIS,
                    MUX3.MODUL_5V0,
                    MUX4.VYVOD_NIC,
                    MUX5.VYVOD_NIC,
                    MUX6.MODUL_5V0,
                    MUX7.VYVOD_NIC);
                DMUXNastav(0,  //D0
                       0, //D1
                       6, //D2 -na摜 funkci vstupu I2C EEPROM v modemu
                       4, //D3 -ov漣 na投enosti vstupu I2C EEPROM v modemu
                       0, //D4
                       0, //D5
                       6, //D6
                       0); //D7
                ZNastav(5, 3.3);
                BINNastav(BINPIN.EDT_INIC, true); //EDT_INIC
                BINNastav(BINPIN.SESSION_ON, true); //Session on
                wait.ms(100);
                // Same address, offset and length as the write step, so this read checks exactly
                // what that step writes.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref infoRD, infoRD.Length, 4);
                eepromRD.moduleInfo.Deserialize(infoRD);
                //SestaveniPrijimaci
                eepromWR.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                // Only serialNo and PCBver are set on the expected image; every other field
                // compared by IsEqual keeps its constructed value.
                eepromWR.moduleInfo.PCBver = HeliosVER_DPS();
                // A mismatch only records ERR; unlike KONT_VYR_CISLA, this step does not throw.
                frm.Uloz_do_table(test, (eepromWR.IsEqual(eepromRD)) ? "OK":"ERR");
                OdpojSignal();
            }
           /// <summary>Zápis EEPROM modemu</summary>
            static void EEPROM_LTE_Cat1_ModA_W_Lite_WR()
            {
                //MERENI
                string test = "EEPROM_LTE_Cat1_ModA_W_Lite_WR";

                // Builds the same type-75 image that the read step expects, so running WR then RD
                // on one unit should give OK.
                var eepromWR = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)75);
                byte[] infoWR = new byte[eepromWR.moduleInfo.GetStructSize()];

                //testerOpen
                MUXNastav(MUX0.NAPAJENI_OFF,
                    MUX1.VYVOD_NIC,
                    MUX2.MODUL_5V0_BUDIC_SERVIS,
                    MUX3.MODUL_5V0,
                    MUX4.VYVOD_NIC,
                    MUX5.VYVOD_NIC,
                    MUX6.MODUL_5V0,
                    MUX7.VYVOD_NIC);

                DMUXNastav(0,  //D0
                       0, //D1
                       6, //D2 -na摜 funkci vstupu I2C EEPROM v modemu
                       4, //D3 -ov漣 na投enosti vstupu I2C EEPROM v modemu
                       0, //D4
                       0, //D5
                       6, //D6
                       0); //D7
                ZNastav(5, 3.3);
                BINNastav(BINPIN.EDT_INIC, true); //EDT_INIC
                BINNastav(BINPIN.SESSION_ON, true); //Session on
                wait.ms(100);

                //SestaveniPrijimaci
                eepromWR.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                // PCBver comes from a fresh HeliosVER_DPS call, the same source the read step uses
                // for its expected value.
                eepromWR.moduleInfo.PCBver = HeliosVER_DPS();
                // Serialize produces the bytes written below and replaces the array allocated
                // earlier.
                infoWR = eepromWR.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, infoWR, 4);
                // The 200 ms pause follows the write, before OdpojSignal removes power.
                wait.ms(200);
                // OK is stored whenever ZapisI2C returns without throwing; the content is checked
                // only by the read step.
                frm.Uloz_do_table(test, "OK");

                OdpojSignal();
            }
            /// <summary>Pulzování modemu a čtení proudu</summary>
            static void IVST_5V0_ZAT_MIN()
            {
                //MERENI
                string test = "IVST_5V0_ZAT_MIN";
                // One variable holds both readings in turn.
                double value;

                //testerOpen
                ZNastav(5, 0);
                // BIN6 is on for 1 s before PULZ_ON is set, and the load block from ZNastav(5, 0)
                // stays active through both readings.
                BINNastav(BINPIN.BIN6, true);
                wait.ms(1000);
                BINNastav(BINPIN.PULZ_ON, true); //PULZ_ON

                //IVST_5V0_ZAT_MIN
                MNastav(MERVST.NASTAV_R_10_R_100, 0);

                // The 2 s settle time comes before the first reading on the NASTAV_R_10_R_100
                // range.
                wait.ms(2000);
                MCti(out value);
                // The single reading is stored under both the MIN and MAX names, so one
                // measurement fills both rows.
                frm.Uloz_do_table(test, value.ToString(), 1);
                frm.Uloz_do_table("IVST_5V0_ZAT_MAX", value.ToString(), 1);

                //UNAP38_ZAT_MIN
                test = "UNAP38_ZAT_MIN";
                // No OdpojSignal is called between the two readings. Only the routing changes
                // (MUX3 to VYTVOR_ADC_U, D3 = 3) and the MNastav range; the load and BIN outputs
                // stay as they were.
                MUXNastav(MUX0.NAPAJENI_OFF,
                   MUX1.VYVOD_NIC,
                   MUX2.VYVOD_NIC,
                   MUX3.VYTVOR_ADC_U,
                   MUX4.VYVOD_NIC,
                   MUX5.VYVOD_NIC,
                   MUX6.VYVOD_10,
                   MUX7.VYVOD_NIC);
                DMUXNastav(0,  //D0
                  0, //D1
                  0, //D2
                  3, //D3
                  0, //D4
                  0, //D5
                  0, //D6
                  0); //D7
                MNastav(MERVST.NASTAV_R_1k5_R_3k3, 0);
                wait.ms(500);
                MCti(out value);
                // The second reading is stored under both UNAP38_ZAT names.
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("UNAP38_ZAT_MAX", value.ToString(), 2);

                //vypnutí signálů a periferií
                OdpojSignal();
            }
            /// <summary>Kalibrace 5V zátěže</summary>
            static void KALIBZ0P_5V0()
            {
                //MERENI
                string test = "KALIBZ0P_5V0";

                //testerOpen
                BINNastav(BINPIN.ZAT_EN_R, true); //ZAT_EN_R
                BINNastav(BINPIN.ON_5V, true);//5V_ON
                wait.ms(1000);
                // This clears all BIN outputs and the load, so ZAT_EN_R and 5V_ON stay on only for
                // the 1 s before it.
                OdpojSignal();

                //KALIBZ0_5V0
                MUXNastav(MUX0.MODUL_5V0,
                    MUX1.VYVOD_NIC,
                    MUX2.VYVOD_NIC,
                    MUX3.VYVOD_NIC,
                    MUX4.VYVOD_NIC,
                    MUX5.VYVOD_NIC,
                    MUX6.VYVOD_10,
                    MUX7.VYVOD_NIC);
                // D0 = 5 together with MUX0.MODUL_5V0 is the routing used for the zero-load
                // measurement.
                DMUXNastav(5,  //D0
                           0, //D1
                           0, //D2
                           0, //D3
                           0, //D4
                           0, //D5
                           0, //D6
                           0); //D7
                MNastav(MERVST.NASTAV_R_1k5_R_3k3, 0);
                ZNastav(5, 0);//zjištění parazitního proudu zatěžovacího bloku
                wait.ms(500);

                // KalibZ0 is called with 5 and 0.2. Its result is stored under KALIBZ0P_5V0 before
                // the load is changed to ZNastav(7, 3) for pulsing.
                double value = KalibZ0(5 ,0.2);//volání KalibZ0()

                frm.Uloz_do_table(test, value.ToString(), 3);

                //pulsování modemem za účelem kalibrace 5V
                ZNastav(7, 3);
                // The waits of 100 ms separate the load change, SESSION_ON and MOD_PULZ_PSM, so
                // each is applied in turn.
                wait.ms(100);
                BINNastav(BINPIN.SESSION_ON, true);//Session on
                wait.ms(100);
                BINNastav(BINPIN.MOD_PULZ_PSM, true);//MOD_PULZ_PSM

                //měření proudu
                test = "I_KLID_MIN";
                MNastav(MERVST.NASTAV_R_10_R_100, 0);
                wait.ms(2000);
                // This waits for the I_KLID_MIN reading using the given limits and timing; the
                // value stored afterwards comes from CtiPrumer, which averages several readings.
                CekejNaInterval(test, out value, 1, 100, 5000, 1000);

                //ukládám průměrnou hodnotu z několika měření
                CtiPrumer(out value, 100, 500);

                // The same average is stored under I_KLID_MIN and I_KLID_MAX.
                frm.Uloz_do_table(test, value.ToString(), 1);
                frm.Uloz_do_table("I_KLID_MAX", value.ToString(), 1);

                //odpojení signálů a periferií
                OdpojSignal();
            }
            /// <summary>Naprogramování CPU modulu</summary>
            static void FLASH_FW()
            {
                //MERENI
                string test = "FLASH_FW";
                // Load 7 with 0 and EDT_INIC are set 1 s before the routing; only MUX7.CT_10V with
                // D7 = 4 is routed for flashing.
                ZNastav(7, 0);
                BINNastav(BINPIN.EDT_INIC, true);
                wait.ms(1000);

                //PerionalEnable
                MUXNastav(MUX0.NAPAJENI_OFF,
                    MUX1.VYVOD_NIC,
                    MUX2.VYVOD_NIC,
                    MUX3.VYVOD_NIC,
                    MUX4.VYVOD_NIC,
                    MUX5.VYVOD_NIC,
                    MUX6.VYVOD_NIC,
                    MUX7.CT_10V);

                DMUXNastav(0,  //D0
                    0, //D1
                    0, //D2
                    0, //D3
                    0, //D4
                    0, //D5
                    0, //D6
                    4); //D7

                // The wait time is read in seconds from the CAS_ZAP key in the CONFIG section,
                // with a default of 1, also used when ini is not loaded yet.
                wait.s(ini?.GetUInt("CONFIG", "CAS_ZAP", 1) ?? 1);
                // The image is shown with an empty second argument, and OK is stored right after
                // it; nothing in this method checks the flashing result.
                InfoObrazek("ELS62_flash_FW.png", "");
                frm.Uloz_do_table(test, "OK");

                OdpojSignal();//proti chybám pøi fl讨hování FW

                // The extra second follows power-off, before the next step.
                wait.ms(1000);
            }
            /// <summary>Programování modemu</summary>
            static void PROG_MODEM()
            {
                //MERENI
                string test;
                double value;

                // ERR holds the first command line from the file that the modem did not confirm;
                // empty means every line got OK.
                string ERR = Empty;

                string imei = Empty;
                // imei_ERR receives the raw response of both the IMEI query and the firmware
                // query, so it is reused.
                string imei_ERR = Empty;

                // FW_ERR holds the parsed firmware revision; empty means the revision was not
                // read.
                string FW_ERR = Empty;
                ZNastav(6, 0);
                BINNastav(BINPIN.EDT_INIC, true);
                wait.ms(100);

                // MUX1.MODUL_1V8 with D1 = 3 stays in every routing set by this method until
                // OdpojSignal.
                MUXNastav(MUX0.NAPAJENI_OFF,
                    MUX1.MODUL_1V8,
                    MUX2.VYVOD_NIC,
                    MUX3.VYVOD_NIC,
                    MUX4.VYVOD_NIC,
                    MUX5.VYVOD_NIC,
                    MUX6.VYVOD_NIC,
                    MUX7.VYVOD_NIC);
                DMUXNastav(0,  //D0
                    3, //D1
                    0, //D2
                    0, //D3
                    0, //D4
                    0, //D5
                    0, //D6
                    0); //D7

                wait.ms(100);

                //************************************
                //** Nastavení periferií pro operace **
                //************************************
                test = "UNAP38_MIN";
                // Adds the ADC voltage route (MUX3, D3 = 3) for the UNAP38 reading, which is
                // stored under both names.
                MUXNastav(MUX0.NAPAJENI_OFF,
                    MUX1.MODUL_1V8,
                    MUX2.VYVOD_NIC,
                    MUX3.VYTVOR_ADC_U,
                    MUX4.VYVOD_NIC,
                    MUX5.VYVOD_NIC,
                    MUX6.VYVOD_10,
                    MUX7.VYVOD_NIC);
                DMUXNastav(0,  //D0
                  3, //D1
                  0, //D2
                  3, //D3
                  0, //D4
                  0, //D5
                  0, //D6
                  0); //D7
                MNastav(MERVST.NASTAV_R_1k5_R_3k3, 0);
                wait.s(1);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("UNAP38_MAX", value.ToString(), 2);

                // The condition verDPS > 2 matches OcistiTesty, which removes the USIM rows when
                // verDPS < 3.
                if(verDPS>2)
                {
                    test = "USIM_MIN";
                    // MUX2.VYVOD_USIM replaces the ADC route on MUX3 for the USIM readings.
                    MUXNastav(MUX0.NAPAJENI_OFF,
                        MUX1.MODUL_1V8,
                        MUX2.VYVOD_USIM,
                        MUX3.VYVOD_NIC,
                        MUX4.VYVOD_NIC,
                        MUX5.VYVOD_NIC,
                        MUX6.VYVOD_10,
                        MUX7.VYVOD_NIC);
                    DMUXNastav(0,  //D0
                        3, //D1
                        0, //D2
                        0, //D3
                        0, //D4
                        0, //D5
                        0, //D6
                        0); //D7
                MNastav(MERVST.NASTAV_R_1k5_R_3k3, 0);

                    // The reading comes 13 s after this routing is set.
                    wait.s(13);
                    MCti(out value);

                    frm.Uloz_do_table(test, value.ToString(), 2);
                    frm.Uloz_do_table("USIM_MAX", value.ToString(), 2);

                    //zotavňování proudu po SIM

                    test = "USIM_LOAD_MIN";
                    // SIM_LOAD is on for 1 s before the USIM_LOAD reading and is switched off
                    // again after both rows are stored.
                    BINNastav(BINPIN.SIM_LOAD, true);//SIM_LOAD
                    wait.s(1);
            MCti(out value);
                    frm.Uloz_do_table(test, value.ToString(), 2);
                    frm.Uloz_do_table("USIM_LOAD_MAX", value.ToString(), 2);

                    //zotavňování proudu se SIM
                    BINNastav(BINPIN.SIM_LOAD, false);//SIM_LOAD
                }

                //nahrávání souboru s FW

                //** Nastavení periferií pro operace**
                test = "PROG_MODEM";

                // MUX4/MUX5 route USART3 TX/RX with D4 = 6 and D5 = 5. The ADC and USIM routes are
                // dropped, keeping only the 1V8 route and the serial link.
                MUXNastav(MUX0.NAPAJENI_OFF,
                       MUX1.MODUL_1V8,
                       MUX2.VYVOD_NIC,
                       MUX3.VYVOD_NIC,
                       MUX4.VYTVOR_USART3_TX,
                       MUX5.VYTVOR_USART3_RX,
                       MUX6.VYVOD_NIC,
                       MUX7.VYVOD_NIC);
                DMUXNastav(0,  //D0
                    3, //D1
                    0, //D2
                    0, //D3
                    6, //D4
                    5, //D5
                    0, //D6
                    0); //D7

                // The 20 s wait comes after the serial link is routed, before the first command is
                // sent to the modem.
                wait.s(20);
                //Nalezení koncové FW kontrolovaného modemu
                string path = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value;
                // The PATH cell of row idRowGrid is appended to Application.StartupPath with no
                // separator added, so the cell must start with one; "\fw\a.txt" after a start
                // folder "X" gives "X\fw\a.txt".
                if (!File.Exists(path))
                    throw new Exception("(!File.Exists("+path+"))");

                // If the first CPIN check fails, usbC1 is set to 115200 baud and checked once
                // more; a second failure throws, which ends the run through the finally block.
                if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup)) {
                    usbC1.SetBaud(115200);

                    if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup))
                    {
                        throw new Exception("Nebyla vložená SIM karta");
                    }
                }

                MonitorPrint("\r\n" + "==========" + "\r\n" + "zápis ze souboru");

                //načtení souborů .txt s příkazy a  jejich aplikace na modem
                foreach (string checkFile in File.ReadAllLines(path))
                {
                    // Each file line, including an empty one, is sent as a command that expects
                    // OK. On failure usbC1 is reopened at 115200 baud and the line is retried
                    // once.
                    if (!ModemAnswer(usbC1, usbC1, checkFile, OK, repeatRead))
                    {
                        usbC1.Open_Desc("PPZ148C1", 115200);
                        if (!ModemAnswer(usbC1, usbC1, checkFile, OK, repeatRead))
                        {
                            // An empty failing line is stored as two quote marks, so ERR is still
                            // non-empty and the row shows which command failed.
                            ERR = checkFile.Length > 0 ? checkFile : "\"\"";
                            // Stopping at the first line that fails twice skips the rest of the
                            // file; IMEI and firmware are still queried afterwards.
                            break;//pro zamezení nekonečné smyčky v případě špatné komunikace nebo SIM karty
                        }

                    }

                }

                //ukazuje jestli zápis FW proběhl v pořádku
                frm.Uloz_do_table(test, IsNullOrEmpty(ERR) ? "OK" : "ERR(zápis ze souboru " + ERR + " na 38400Bd)");
                MonitorPrint("\r\n" + "==========" + "\r\n" + "čtení IMEI");

                //načtení IMEI
                if (ModemAnswer(usbC1, usbC1, IMEI, OK, ref imei_ERR, repeatRead, 1000))
                {
                    // OnlyDigitLine takes the IMEI from the raw response. The database row for
                    // this serial number is written only when the query succeeds.
                    imei = OnlyDigitLine(imei_ERR);

                    //zapsání IMEI do v databázi 
                    GenDB.DB.DeleteInsertIMEI(imei, frm.txtVyrC.Text);
                    MonitorPrint("\r\n" + "==========" + "\r\n" + "IMEI: " + imei + "\r\n"
                        + "pro VYR_C: " + frm.txtVyrC.Text + "\r\n"
                        + "zapsán do tabulky dbo.IMEI" + "\r\n" + "==========");
                }

                //ukládání pro protokol
                frm.Uloz_do_table("IMEI", !IsNullOrEmpty(imei) ? imei : "ERR (čtení IMEI)");

                MonitorPrint("\r\n" + "==========" + "\r\n" + "čtení VER FW");

                // The firmware query expects REVISION in the response. For example, a line of
                // REVISION followed by " 1.2 " gives "1.2" after the replace and trim.
                if (ModemAnswer(usbC1, usbC1, FW, REVISION, ref imei_ERR, repeatRead, 1000))
                {
                    FW_ERR = FindLine(imei_ERR, REVISION).Replace(REVISION, "").Trim();

                }

                //ukládání pro protokol testu
                frm.Uloz_do_table("VER_SW_MODEM", !IsNullOrEmpty(FW_ERR) ? FW_ERR : "ERR (čtení VER FW)");

                //Power down LTE
                ModemAnswer(usbC1, usbC1, POWER_DOWN_LTE, POWER_DOWN_OK, 1);


                //nastavení modemu
                wait.s(1);
                //zastavení načítání FW
                BINNastav(0);//vypnutí BIN výstupů
                // After all BIN outputs are cleared, only RST_EN and ZAT_EN_R are set; they stay
                // on for 2 s before OdpojSignal switches everything off.
                BINNastav(BINPIN.RST_EN, true);//RST_EN
                BINNastav(BINPIN.ZAT_EN_R, true);//ZAT_EN R
                wait.s(2);

                OdpojSignal();
            }
        }
        
    }
}
