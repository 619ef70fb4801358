/*
 * Reads identity data from the device over usbC0 and checks its keys, storing each result in the
 * form's table. READ_MODULES parses the module list from ReadMODULY into a serial number per
 * module type. READ_BINAR stores the value of one named parameter, and it passes paramKonst, as
 * set by READ_MODULES, to ReadParam. Klavesy asks the operator to hold each key and polls the
 * device until it reports that key or the attempts run out.
 */
using System;
using GenDB;
using System.Windows.Forms;
using Telves.Comms.Core.Enums;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class elcor3_parametrizace
        {
            private static void READ_MODULES()
            {
                paramKonst = PELMELIO.Pelmelio.ReadSYSTEMDATAKONST(usbC0);

                // DEVICE is first stored from the device's own serial, padded to ten digits (1234
                // becomes 0000001234). It is stored again under the same key near the end, from
                // txtVyrC.
                frm.Uloz_do_table("DEVICE", paramKonst.VyrobniCisloPristroje.ToString("0000000000"));

                EEPROM.WRITE_M24C01 code;

                string unknownModules = string.Empty;//seznam neznamych modulu pro log

                ushort id;
                ushort type;
                var moduly = PELMELIO.Pelmelio.ReadMODULY(usbC0);
                // The loop has no increment of its own: starting at offset 5, i moves by 2 below
                // and then by whatever Deserialize consumes. The type is read at i with
                // BuffToUInt16Otoc, and the id four bytes further on with BuffToUInt16.
                for (int i = 5; i < moduly.Length; )
                {
                    type = Myarray.MyArray.BuffToUInt16Otoc(moduly, i);
                    id = Myarray.MyArray.BuffToUInt16(moduly, i + 4);
                    i += 2;
                    // Records the position before matching, so the code can tell whether any enum
                    // entry consumed the record.
                    int iPuvodni = i;
                    foreach (TYP_MODULE_INFO pom in Enum.GetValues(typeof(TYP_MODULE_INFO)))
                    {
                        code = new EEPROM.WRITE_M24C01(pom);
                        if (id == code.moduleInfo.moduleID)
                        {
                            code.moduleInfo.Deserialize(moduly, ref i);
                            frm.Uloz_do_table(pom.ToString().ToUpper(), code.moduleInfo.serialNo.ToString("0000000000"));
                        }
                    }//foreach

                    // No known module id matched, so the record is read with the
                    // OPERACE_TEST_MODULU layout and filed by type: 1 as EDT96, 2 as EDT101.
                    if(i == iPuvodni) //nepovedlo se najit polozku v enumu TYP_MODULE_INFO
                    {//je to MUT modul
                        code = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)Testy.OPERACE_TEST_MODULU);
                        code.moduleInfo.Deserialize(moduly, ref i);
                        switch(type)
                        {
                            case 1:
                                frm.Uloz_do_table("EDT96", code.moduleInfo.serialNo.ToString("0000000000"));
                                break;
                            case 2:
                                frm.Uloz_do_table("EDT101", code.moduleInfo.serialNo.ToString("0000000000"));
                                break;
                            default:
                                // Unmatched types are collected as hex id and serial; for example,
                                // id 26 with serial 42 adds "001A:0000000042, ".
                                unknownModules += id.ToString("X4") + ":" + code.moduleInfo.serialNo.ToString("0000000000") + ", ";
                                break;
                        }
                    }
                }
                // The list is printed and stored only when at least one unknown module was found.
                if (!string.IsNullOrEmpty(unknownModules))
                {
                    MonitorPrint("\r\nUnknown modules:" + unknownModules);
                    frm.Uloz_do_table("MODULE_UNKNOWN", unknownModules);
                }

                frm.Uloz_do_table("DEVICE", frm.txtVyrC.Text);
                frm.Uloz_do_table("IO_BOARD_MODULE", frm.FindControlTextBox("textBox_IO_BOARD_MODULE").Text);

                frm.Uloz_do_table("READ_MODULES", "OK");
            }
            

            private static void READ_BINAR(string parametr)
            {
                param = PELMELIO.Pelmelio.ReadParam(usbC0, 1024, paramKonst);
                okam = PELMELIO.Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
                int hodnota = (int)PELMELIO.Pelmelio.ActualValueByOznaceni(okam, parametr);
                // Stored as the value, an underscore, then parametr without its first two
                // characters: a value of 1 for "DI3" gives "1_3". The cast to int drops any
                // fraction, and a parametr shorter than two characters makes Substring throw.
                frm.Uloz_do_table("READ_BINAR", hodnota.ToString() + "_" + parametr.Substring(2, parametr.Length - 2));
            }

            private static void Klavesy()
            {
                // Each key's expected first response byte is a distinct single bit (1, 2, 4, 8,
                // 16, 32). The array order sets the prompt order, not the key numbers.
                var klavesy = new[] {
                                    new {parametr = "S1", Keyboard = 1, img = "Elcor3_Klav1.png"},
                                    new {parametr = "S4", Keyboard = 8, img = "Elcor3_Klav4.png"},
                                    new {parametr = "S3", Keyboard = 16, img = "Elcor3_Klav3.png"},
                                    new {parametr = "S6", Keyboard = 2*16, img = "Elcor3_Klav6.png"},
                                    new {parametr = "S5", Keyboard = 4, img = "Elcor3_Klav5.png"},
                                    new {parametr = "S2", Keyboard = 2, img = "Elcor3_Klav2.png"},
                                 };

                var res = string.Empty;
                byte[] pris = new byte[0];
                DB.Zahraj(DB.TypHlasky.Zacni_Akci);
                for (int i = 0; i < klavesy.Length; i++)
                {
                    if (!IsExist(klavesy[i].parametr)) continue;
                    frm.Blikej_gridem(klavesy[i].parametr);

                    frm.textBoxResult.Text = "Podrž jen klávesu: " + klavesy[i].parametr;
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Zacni_Akci);

                    MonitorPrint("\r\nČekám na klávesu " + klavesy[i].parametr + ", MaxPokusu = (" + maxPokusu.ToString() + ")");
                    for (int j = 0; j < maxPokusu; j++)
                    {
                        frm.DotazStopTest();

                        frm.CyklujImage("Elcor3_Klav1_6.png", klavesy[i].img);

                        wait.ms(300);

                        try
                        {
                            // Any exception from this call counts as no answer for the current
                            // attempt.
                            pris = PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.SET_TEST);//0xAB
                        }
                        catch (Exception)
                        {
                            pris = null;
                        }

                        res = "ERR";

                        // Only an exact match of the first byte passes. Any other value retries
                        // until maxPokusu attempts, about 300 ms apart, are used up, and then ERR
                        // is stored.
                        if (pris != null && pris[0] == klavesy[i].Keyboard)
                        {
                            res = "OK";
                            DB.Zahraj(DB.TypHlasky.Stisknuto);
                            break;
                        }

                        MonitorPrint((j + 1).ToString("0") + " ");
                    }

                    if (res.Equals("ERR")) DB.Zahraj(DB.TypHlasky.Zrus_Akci);
                    frm.Uloz_do_table(klavesy[i].parametr, res);
                }
                frm.pictureBoxVysledek.Visible = false;
            }
        }
    }
}
