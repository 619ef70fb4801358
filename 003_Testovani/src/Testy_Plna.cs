/*
 * Runs the full test of a device over the tester and a USB link. Parametry takes the rows to test
 * from the grid, opens both connections, and calls one routine per parameter row; both keys of a
 * _MIN/_MAX pair map to the same routine. Most routines go through Komunikace, which calibrates
 * the supply once per run, and PrilozHlavici, which waits until the device answers a date-time
 * read. The zkalibrovaneNapajeni flag and the shared paramKonst carry state between routines. A
 * routine that sets the supply itself clears the flag, and the finally block of Parametry resets
 * the flag and the static device settings after every run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using PELMELIO;
using MODBUS;
using Telves.Comms.Core.DataFabric;
using Telves.Comms.Core.Enums;
using static Testovani.Testy.miniElcor_OTK_plna;

namespace Testovani
{
    internal static partial class Testy
    {
        public static class elcor3_d_OTK_plna
        {
            /// <summary>
            /// Number of date-time read attempts in PrilozHlavici, 500 ms apart, before it gives up
            /// with an exception.
            /// </summary>
            private const int maxPokusu = 70;
            /// <summary>
            /// Module list filled by TEST_MODULY_DUPLICITY from the USB link.
            /// </summary>
            private static List<EEPROM.WRITE_M24C01.T_moduleInfo_ID0> moduly;
            //variables
            static bool zkalibrovaneNapajeni = false;

            /// <summary>
            /// A row whose key is empty, or whose Namereno value is already non-empty, is skipped.
            /// Each routine below writes both rows of its pair. Keys that the switch does not list
            /// are passed over without error.
            /// </summary>
            public static void Parametry()
            {
                DataTable data = (DataTable)frm.grid.DataSource;
                try
                {
                    ReplaceOEM(frm.txtVyrC.Text);
                    // With the TESTUJ column visible, only rows marked 1 are taken. Otherwise the
                    // empty filter makes DataTable.Select return every row.
                    DataRow[] rows = data.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Returning here still runs the finally block.
                    if (rows == null || rows.Length.Equals(0)) return;


                    Tester_Open("PPZ175", 10);   //pokus o opakovane navolani spojeni
                    usbC1.Open_Desc("PPZ148C1", 38400);

                    // The static device settings are set for this run from the serial entered in
                    // txtVyrC and cleared again in finally.
                    Pelmelio.isCrypted = CRYPTED_ELG.Unknown;
                    // uint.Parse throws on an entry that is not a whole number in the uint range.
                    // That ends the run through the finally block before any row is tested.
                    Pelmelio.Elcor3_VyrobniCisloDesky = uint.Parse(frm.txtVyrC.Text);
                    KeyManager.ClassKeyManager.SetStorage("SQL", "");
                   
                    foreach (DataRow row in rows)
                    {
                        string testKey = row["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(testKey) || (!string.IsNullOrEmpty(Namereno(testKey))))
                        {
                            continue;
                        }

                        frm.Blikej_gridem(testKey);
                        switch (testKey)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "TEST_MODULY_DUPLICITY":
                                TEST_MODULY_DUPLICITY();
                                break;
                            case "Iactiv_MIN":
                            case "Iactiv_MAX":
                                Iactiv();
                                break;
                            case "IKL_BAT_MIN":
                            case "IKL_BAT_MAX":
                                IKL_BAT();
                                break;
                            case "IKL_BAT1_MIN":
                            case "IKL_BAT1_MAX":
                                IKL_BAT1();
                                break;
                            case "IKL_EXT_MIN":
                            case "IKL_EXT_MAX":
                                IKL_EXT();
                                break;
                            case "Ubz_MIN":
                            case "Ubz_MAX":
                                NapetiBaterie("Ubz_MIN", false);
                                break;
                            case "Rtlak":
                                Rtlak();
                                break;
                            case "Ub_MIN":
                            case "Ub_MAX":
                                NapetiBaterie("Ub_MIN", true);
                                break;
                            case "INIC":
                                INIC();
                                break;
                            case "TYP_SYSTKONST":
                            case "OEM":
                                Typ_SystKonst();
                                break;
                            case "S1":
                            case "S4":
                            case "S2":
                            case "S3":
                            case "S5":
                            case "S6":
                                Klavesy();
                                break;
                        }
                    }
                }
                finally
                {
                    // Cleared so that the next run calibrates the supply again, even when this run
                    // stopped on an exception.
                    zkalibrovaneNapajeni = false;
                    Tester_Close();
                    Pelmelio.isCrypted = CRYPTED_ELG.Unknown;
                    Pelmelio.Elcor3_VyrobniCisloDesky = 0;
                }
            }

            //kalibrace napajeni
            static void NapajeniKalibrovane(double U)
            {
                // Calibrates once per run. The supply is set to U, the differential voltage is
                // read after one second, and KalibraceU turns the target and the reading into the
                // corrected setting. The flag stays set until a routine that changes the supply
                // clears it, and then the next Komunikace recalibrates. The 4 s wait after
                // BINNastav(1) happens only on a calibrating call.
                if (zkalibrovaneNapajeni) return;
                MUXNastav(Tester.MUX0._OFF, Tester.MUX1._OFF, Tester.MUX2._OFF, Tester.MUX3._OFF, Tester.MUX4._OFF, Tester.MUX5._I2C_SCL, Tester.MUX6._2, Tester.MUX7._OFF);
                DMUXNastav(0, 0, 0, 0, 0, 1, 0, 0);
                MNastav(Tester.MERVST.MVOLT_DIF, 0);
                ZNastav(U, 0);
                wait.ms(1000);
                double Umeren;
                MCti(out Umeren);
                ZNastav(KalibraceU(U, Umeren, 1), 0);
                BINNastav(1);
                zkalibrovaneNapajeni = true;
                wait.ms(4000);
            }

            //komunikace
            static void Komunikace()
            {
                // Every routine that talks to the device starts here. After calibration at 3.5,
                // the I2C lines are routed and the MAMP600 range is selected, and the current
                // tests then read in that range.
                NapajeniKalibrovane(3.5);
                MUXNastav(Tester.MUX0._OFF, Tester.MUX1._OFF, Tester.MUX2._OFF, Tester.MUX3._OFF, Tester.MUX4._I2C_SCL, Tester.MUX5._I2C_SDA, Tester.MUX6._2, Tester.MUX7._OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.MAMP600, 0);  
            }

            static void TEST_MODULY_DUPLICITY()
            {
                // Serial numbers are grouped as text, and any that occurs more than once makes the
                // result ERR. For serials 10, 11 and 10, group "10" has two members, so duplicitni
                // is ["10"] and ERR is stored. An empty module list gives OK.
                string testKey = "TEST_MODULY_DUPLICITY";
                Komunikace();
                PrilozHlavici();
                moduly = ListIDModulu(usbC1);

                List<string> duplicitni = moduly.Select(x => x.serialNo.ToString()).GroupBy(x => x)
                                  .Where(g => g.Count() > 1)
                                  .Select(g => g.Key)
                                  .ToList();
                frm.Uloz_do_table(testKey, duplicitni.Count == 0 ? "OK" : "ERR");
            }
            /// <summary>
            /// Uspani modulu.
            /// </summary>
            /// <param name="usbC"></param>
            static void UspiModuly(Usb.USB usbC)
            {
                // The two template records supply only the module IDs to match and the module and
                // password addresses used for the Modbus writes.
                EEPROM.WRITE_M24C01.T_moduleInfo_ID0 ZAP_VYP_TEST_MOD = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.ID0_ZAP_VYP_TEST_MOD).moduleInfo;
                EEPROM.WRITE_M24C01.T_moduleInfo_ID0 MODEMKA = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.ID0_IR_KOM).moduleInfo;
                byte[] data = Pelmelio.ReadMODULY(usbC);
                EEPROM.WRITE_M24C01 eeprom = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_MODULU);
                // index starts at 5 and each pass adds 2 before Deserialize, so the first record
                // is read from offset 7. Deserialize moves index past the record through ref, and
                // that advance is what ends the loop once index reaches the data length.
                int index = 5;
                while (index < data.Length)
                {
                    index = index + 2;
                    eeprom.moduleInfo.Deserialize(data, ref index);
                    if (eeprom.moduleInfo.moduleID == ZAP_VYP_TEST_MOD.moduleID)
                    {
                        // Write permission is requested again before the second coil, so each of
                        // the two coil writes follows its own enable.
                        Modbus.PovolZapisModbusTunel3(usbC, 0, ZAP_VYP_TEST_MOD.AdrModul, ZAP_VYP_TEST_MOD.AdrHeslo, SECTION.Servisni);
                        Modbus.FSCoilModbusTunel3(usbC, 0, ZAP_VYP_TEST_MOD.AdrModul, CA.ZapVypTestMod, true);
                        Modbus.PovolZapisModbusTunel3(usbC, 0, ZAP_VYP_TEST_MOD.AdrModul, ZAP_VYP_TEST_MOD.AdrHeslo, SECTION.Servisni);
                        Modbus.FSCoilModbusTunel3(usbC, 0, ZAP_VYP_TEST_MOD.AdrModul, CA.UspiModul, true);
                    }
                    if (eeprom.moduleInfo.moduleID == MODEMKA.moduleID)
                    {
                        // For this module, one enable precedes both coil writes.
                        Modbus.PovolZapisModbusTunel3(usbC, 0, MODEMKA.AdrModul, MODEMKA.AdrHeslo, SECTION.Servisni);
                        Modbus.FSCoilModbusTunel3(usbC, 0, MODEMKA.AdrModul, CA.ZapVypTestMod, true);
                        Modbus.FSCoilModbusTunel3(usbC, 0, MODEMKA.AdrModul, CA.Deska_Off, true);
                    }
                }
            }

            static void Iactiv()
            {
                // Reads current with the head applied and after PrepOFF_E3, in the MAMP600 range
                // set by Komunikace.
                string testKey = "Iactiv_MIN";
                double valMin = 0;
                Komunikace();
                PrilozHlavici();
                PrepOFF_E3(usbC1);
                CekejNaIntervalPrumerMin(testKey, out valMin, 3, 200, 10000, 1000);
                frm.Uloz_do_table(testKey, valMin.ToString(), 3);
                frm.Uloz_do_table("Iactiv_MAX", valMin.ToString(), 3);
            }

            static void IKL_BAT()
            {
                // Same start as Iactiv, but UspiModuly puts the matching modules to sleep first,
                // and the reading goes through CtiMinPocetOkIntervalPrumer.
                string testKey = "IKL_BAT_MIN";
                double minValue = 0;

                Komunikace();
                PrilozHlavici();
                PrepOFF_E3(usbC1);
                UspiModuly(usbC1); 
                CtiMinPocetOkIntervalPrumer(testKey, out minValue, 3, 200, 60000, 10);
                frm.Uloz_do_table(testKey, minValue.ToString(), 3);
                frm.Uloz_do_table("IKL_BAT_MAX", minValue.ToString(), 3);
            }

            static void IKL_BAT1()
            {
                // Like IKL_BAT but without UspiModuly. SejmiHlavici is called between PrepOFF_E3
                // and the reading.
                string testKey = "IKL_BAT1_MIN";
                double valMin = 0;
                Komunikace();
                PrilozHlavici();
                PrepOFF_E3(usbC1);
                SejmiHlavici();
                CtiMinPocetOkIntervalPrumer(testKey, out valMin, 3, 200, 40000, 10);
                frm.Uloz_do_table(testKey, valMin.ToString(), 3);
                frm.Uloz_do_table("IKL_BAT1_MAX", valMin.ToString(), 3);
            }

            /// <summary>
            /// Napětí baterie, jak ho přístroj čte (parametr 165 po 0.00488 V), průměr z deseti
            /// čtení uložený do řádků _MIN a _MAX. Záložní baterie (vlozBaterii = false): přístroj
            /// se vypne a nastartuje znovu s kalibrací; hlavní baterie (true): po navázání
            /// komunikace se odpojí napájení a obsluha vloží baterii.
            /// </summary>
            static void NapetiBaterie(string param, bool vlozBaterii)
            {
                double Average = 0;
                // For the backup battery, the supply is switched off before Komunikace, so the
                // cleared flag makes Komunikace calibrate and power the device again.
                if (!vlozBaterii)
                {
                    ZNastav(0, 0);
                    zkalibrovaneNapajeni = false;
                }
                Komunikace();
                PrilozHlavici();
                PrepON_E3(usbC1);
                // For the main battery, the supply goes off only after PrepON_E3. Clearing the
                // flag makes the next Komunikace recalibrate.
                if (vlozBaterii)
                {
                    ZNastav(0, 0);
                    zkalibrovaneNapajeni = false;
                    VlozBat(param, 3, "BezBat.jpg", "SBat.jpg");
                }
                for (int i = 0; i < 10; i++)
                {
                    byte[] bufcombus = new byte[0];
                    // BuffToUInt16 takes the raw value at offset 7 of the reply. For example, a
                    // raw 700 gives 700 × 0.00488 = 3.416 V.
                    Pelmelio.ReadEEPROM(usbC1, out bufcombus, (ushort)165, 0, 3, 11);
                    Average = Average + (Myarray.MyArray.BuffToUInt16(bufcombus, 7) * 0.00488);
                    // Shows the running mean after each read: with readings of 3.40 and 3.42 V,
                    // the second pass shows 6.82 / 2 = 3.41.
                    frm.UlozNamereno(param, Convert.ToString(Average / (i + 1)), 3);
                    wait.ms(200);
                    frm.DotazStopTest();
                }
                frm.Uloz_do_table(param, Convert.ToString(Average / 10), 3);
                // Replace turns Ub_MIN into Ub_MAX. Parametry passes Ubz_MIN for both Ubz keys, so
                // that pair is filled the same way.
                frm.Uloz_do_table(param.Replace("_MIN", "_MAX"), Convert.ToString(Average / 10), 3);
            }

            static void IKL_EXT()
            {
                string testKey = "IKL_EXT_MIN";
                double valMin = 0;
                Komunikace();
                PrilozHlavici();
                PrepOFF_E3(usbC1);
                // The supply is set directly here, without calibration, so the flag is cleared.
                // The reading then uses the MAMP60 range instead of MAMP600.
                ZNastav(3.5, 10);
                zkalibrovaneNapajeni = false;
                MNastav(Tester.MERVST.MAMP60, 0);
                CekejNaIntervalPrumerMin(testKey, out valMin, 3, 200, 25000, 2000);
                frm.Uloz_do_table(testKey, valMin.ToString(), 3);
                frm.Uloz_do_table("IKL_EXT_MAX", valMin.ToString(), 3);
            }

            static void Rtlak()
            {
                string testKey = "Rtlak";
                double valMin = 0;
                // Works with the supply at 0, in the MOHM range, and without Komunikace. The
                // cleared flag makes any later routine calibrate again.
                ZNastav(0, 0);
                zkalibrovaneNapajeni = false;
                MUXNastav(Tester.MUX0._OFF, Tester.MUX1._OFF, Tester.MUX2._LDO_EN, Tester.MUX3._OFF, Tester.MUX4._I2C_SCL, Tester.MUX5._I2C_SDA, Tester.MUX6._2, Tester.MUX7._OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                MNastav(Tester.MERVST.MOHM, 0);
                CekejNaHodnotu(testKey, out valMin, 1, 200, 3000, 2000);
                frm.Uloz_do_table(testKey, valMin.ToString(), 1);
            }

            static void UlozVyrCPristroja(uint VyrC, uint VyrcPristroje)
            {
                // doplneni klicu v databazi
                byte[][] Key = new byte[0][];
                // Loads the PlnaInstalaceSW keys stored for board serial VyrC and saves them again
                // together with device serial VyrcPristroje. A null result, a zero serial, a null
                // first key or an empty first value throws before anything is saved. In the
                // OPERACE_TEST_PRISTROJE_PO_OPRAVE operation, an empty first value is first
                // replaced by "none", so it passes the check.
                string[] Value = new string[0];
                Pelmelio.FakeHASP();
                KeyManager.ClassKeyManager.SetStorage("SQL", "");
                KeyManager.ClassKeyManager.Load(KeyManager.EnumKey.PlnaInstalaceSW, VyrC, ref Key, ref Value);
                if (Key == null || Value == null) throw new Exception("Výrobné číslo desky " + VyrC + " nenalezeno v DB klíče");
                if(frm.id_operace_input == OPERACE_TEST_PRISTROJE_PO_OPRAVE &&  string.IsNullOrEmpty(Value[0]))Value[0] = "none";
                if (VyrC.Equals(0) || VyrcPristroje.Equals(0) || Key[0] == null || string.IsNullOrEmpty(Value[0]))
                    throw new Exception("Chyba pri vyčtení klíčů u desky " + VyrC);
                KeyManager.ClassKeyManager.SetStorage("SQL", "");
                KeyManager.ClassKeyManager.Save(KeyManager.EnumKey.PlnaInstalaceSW, VyrC, VyrcPristroje, ref Key, ref Value);
            }

            static void INIC()
            {
                // Prepares the device once the head answers. It sets date, time and password,
                // clears archives and counters, reads the instant statuses and system constants,
                // checks the serial number and subassemblies, and stores the keys. Each failed
                // check throws, so the later steps and the INIC result are skipped.
                string testKey = "INIC";
                Komunikace();
                PrilozHlavici();

                //Vstup do pristroje  
                PrepON_E3(usbC1);
                Pelmelio.WriteDatCas(usbC1, DATETIMEFabric.Now, 7200);
                Pelmelio.WritePassword(usbC1, 801, new byte[8]); // heslo 0
                //Mazani archivu
                Pelmelio.NulovaniArchivu(usbC1, 0x8715);
                // NulujCitace receives paramKonst as an earlier routine left it, because
                // paramKonst is refreshed from the device only further below.
                Pelmelio.NulujCitace(usbC1, paramKonst, param);
                Pelmelio.NulovaniArchivu(usbC1, 0x2000);
                Pelmelio.NulovaniArchivu(usbC1, 0x4000);
                Pelmelio.NulovaniArchivu(usbC1, 0x1000);
                Pelmelio.NulovaniArchivu(usbC1, 0x800);
                Pelmelio.NulovaniArchivu(usbC1, 2);
                //Aktivace statusu okamžitych hodnot
                Param_NV.STATUSOKAMZITY stavAktivn = (Param_NV.STATUSOKAMZITY)0x21012A00;
                Param_NV.STATUSOKAMZITY2 stavAktiv2 = (Param_NV.STATUSOKAMZITY2)(-60293747);
                string okamzity = Pelmelio.ReadStatusyOkamzity(usbC1, stavAktivn, stavAktiv2);
                //Cetní systemových konstant
                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC1);
                // BAT_CAP_EVC is checked only when the grid has that row. The value is stored
                // first, and then Stav decides whether to stop.
                if (IsExist("BAT_CAP_EVC"))
                {
                    frm.Uloz_do_table("BAT_CAP_EVC", paramKonst.ZbyvaKapacitaBaterie.ToString(), 1);
                    if (!Stav("BAT_CAP_EVC")) throw new Exception("Chyba bapacity baterie");
                }
                // Compares the device serial with the form entry as numbers. Convert.ToUInt32
                // throws on an entry that is not numeric.
                if (!paramKonst.VyrobniCisloPristroje.Equals(Convert.ToUInt32(frm.txtVyrC.Text)))
                    throw new Exception("VYR_C vyčtené z přístroje je (" + paramKonst.VyrobniCisloPristroje + ")");
                //Testovani podsestavy  
                TestPodsestavBoth(Vyr_c_zarizeni_Elcor3(usbC1), null, null, frm.txtVyrC.Text);
                UlozVyrCPristroja(paramKonst.VyrobniCisloDesky, Convert.ToUInt32(frm.txtVyrC.Text));

                // An empty status text stores OK. Any other text is stored as the result itself.
                frm.Uloz_do_table(testKey, string.IsNullOrEmpty(okamzity) ? "OK" : okamzity);
            }
            static void Typ_SystKonst()
            {
                // Refreshes the shared paramKonst and stores both the type and the OEM, which is
                // why both keys lead here.
                string testKey = "TYP_SYSTKONST";
                Komunikace();
                PrilozHlavici();
                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC1);
                frm.Uloz_do_table(testKey, paramKonst.Typ.ToString());
                frm.Uloz_do_table("OEM", paramKonst.oem.ToString());
            }

            static void PrilozHlavici()
            {

                int i;

                // Each attempt is a date-time read, and the first one that succeeds ends the loop.
                // Only the first failure plays the prompt and shows the picture. Later failures
                // just cycle the images and wait 500 ms.
                for (i = 1; i <= maxPokusu; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        Pelmelio.ReadDatCas(usbC1);
                        break;
                    }
                    catch (Exception)
                    {
                    }
                    if (i.Equals(1))
                    {
                        GenDB.DB.Zahraj(GenDB.DB.TypHlasky.HLAVICKA_VSTUP);
                        frm.textBoxResult.Text = "Priloz hlavici";
                        frm.pictureBoxVysledek.Visible = true;
                        frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.HLAVICKA_VSTUP);
                    }
                    frm.CyklujImage("BezHie.jpg", "SHie.jpg");
                    MonitorPrint("\r\nPřilož hlavičku " + i + " sec");
                    wait.ms(500);
                }
                // i passes maxPokusu only when all 70 reads failed. If the read succeeds on the
                // third attempt, i is 3 and the prompt shown at attempt 1 is hidden again. A
                // success on the first attempt leaves the picture as it was.
                if (i > maxPokusu) throw new Exception("hlavička nepřiložena(timeOut=" + maxPokusu + "sec)");
                else if (frm.pictureBoxVysledek.Visible)
                {
                    GenDB.DB.Zahraj(GenDB.DB.TypHlasky.OVERUJI);
                    frm.textBoxResult.Text = string.Empty;
                    frm.pictureBoxVysledek.Visible = false;
                }
            }
        }
    }
}
