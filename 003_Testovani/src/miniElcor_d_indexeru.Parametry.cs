/*
 * Runs the test sequence: Parametry picks the grid rows to test, opens the tester and the usbC0
 * Modbus link, waits for a board in the fixture and sends each row that has no value yet to a
 * measuring method chosen by its name. Several names lead to one method, and since filled rows are
 * skipped, a method that stores all rows of its group, as PROG does, runs once for that group. The
 * methods share module address 252, ModA and the helpers NastavKomunikaci, which resets the
 * fixture and waits for the CPU to answer, and Vyp_nap, which removes power.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using ELCOR3MODULY;
using FTD2XX_NET;
using GenDB;
using MODBUS;
using USBFLASHPROEFM;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class miniElcor_d_indexeru
        {
            /// <summary>
            /// Set in Parametry from TYP_MODULU; NastavKomunikaci uses it to swap which of MUX0 and
            /// MUX1 gets the A or the D HomeUre route.
            /// </summary>
            private static bool ModA;
            private const int AdrModul = 252;
            /// <summary>
            /// Try count in NastavKomunikaci, whose literal 19 is the last pass only while this
            /// stays 20.
            /// </summary>
            private const int repeatCom = 20;   
            /// <summary>
            /// Extra board-detection reads in CekejDeska, 300 ms apart, about 12 s in all.
            /// </summary>
            private const int maxPokusuCekej = 40;   

            //раздел снятия и автосохранения параметров
            public static void Parametry()
            {
                DataTable VisibleRows = (DataTable)frm.grid.DataSource;
                // VisibleRows is passed by ref, so ReplaceFW may put in another table, and the
                // rows are selected from whatever it leaves.
                ReplaceFW(ref VisibleRows);

                try
                {
                    DataRow[] rows;
                    // With the TESTUJ column visible, only rows marked 1 are tested; otherwise
                    // every row is.
                    if (frm.grid.Columns["TESTUJ"].Visible) rows = VisibleRows.Select("TESTUJ = 1");
                    else rows = VisibleRows.Select();

                    // This return is inside try, so Tester_Close in finally runs although
                    // Tester_Open was not reached.
                    if (rows == null || rows.Length.Equals(0)) return;

                    Tester_Open("PPZ268", 10);

                    // usbC0 is opened only after a board is found; when CekejDeska times out the
                    // exception ends the run before any row is measured.
                    if (!CekejDeska())
                    {
                        MonitorPrint("\r\nDPS nezaložena do jehlového pole");
                        throw new Exception("DPS nezaložena do jehlového pole");
                    }

                    usbC0.Open_Desc("PPZ148C0", 38400);
                    usbC0.SetRts(true);

                    ModA = (Hodnota("TYP_MODULU") == "A");

                    foreach (DataRow row in rows)
                    {
                        string nazev = row["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(nazev)) continue;
                        // Rows with a value are skipped: after PROG stores PROG_LOADER, PROG_SW
                        // and INIC_CPU, the later two rows do not call PROG again.
                        if (!string.IsNullOrEmpty(Namereno(nazev))) continue;

                        frm.Blikej_gridem(nazev);

                        switch (nazev)
                        {
                            // Unknown names continue the foreach, so such rows go through
                            // Blikej_gridem but get no value.
                            default: continue;

                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif(); break;

                            case "VER_DPS": VER_DPS(); break;

                            case "PROG_LOADER":
                            case "PROG_SW":
                            case "INIC_CPU":
                                PROG(); break;

                            case "VER_SW_CPU": VER_SW_CPU(); break;

                            case "STATUS": STATUS(); break;

                            case "PREP_S1": PREP_S1(); break;

                            case "IKL_UNAP_MIN":
                            case "IKL_UNAP_MAX":
                                IKL_UNAP(); break;

                            case "IKL_VZAL_MIN":
                            case "IKL_VZAL_MAX":
                            case "IKL_VZAL1_MIN":
                            case "IKL_VZAL1_MAX":
                                IKL_VZAL_VZAL1(); break;

                            case "U_TP6_MIN":
                            case "U_TP6_MAX":
                                U_TP6(); break;

                            case "U_TP22_MIN":
                            case "U_TP22_MAX":
                                U_TP22(); break;

                            case "U_TP14_OFF_MIN":
                            case "U_TP14_OFF_MAX":
                            case "U_TP14_ON_MIN":
                            case "U_TP14_ON_MAX":
                                U_TP14(); break;

                            case "U_TP31_OFF_MIN":
                            case "U_TP31_OFF_MAX":
                            case "U_TP31_ON_MIN":
                            case "U_TP31_ON_MAX":
                                U_TP31(); break;

                            case "U_TP1_OFF_MIN":
                            case "U_TP1_OFF_MAX":
                            case "U_TP20_OFF_MIN":
                            case "U_TP20_OFF_MAX":
                            case "U_TP21_OFF_MIN":
                            case "U_TP21_OFF_MAX":
                            case "U_TP23_OFF_MIN":
                            case "U_TP23_OFF_MAX":
                            case "U6_TP1_OFF_MIN":
                            case "U6_TP1_OFF_MAX":
                            case "U6_TP20_ON_MIN":
                            case "U6_TP20_ON_MAX":
                            case "U6_TP21_OFF_MIN":
                            case "U6_TP21_OFF_MAX":
                            case "U6_TP23_ON_MIN":
                            case "U6_TP23_ON_MAX":
                            case "U8_TP1_OFF_MIN":
                            case "U8_TP1_OFF_MAX":
                            case "U8_TP20_OFF_MIN":
                            case "U8_TP20_OFF_MAX":
                            case "U8_TP21_ON_MIN":
                            case "U8_TP21_ON_MAX":
                            case "U8_TP23_ON_MIN":
                            case "U8_TP23_ON_MAX":
                                U_TP1_TP23();  break;

                            case "HL2": 
                            case "HL3":
                                HL23(); break;
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }
            }


            private static void Zahrej()
            {
                DB.Zahraj(DB.TypHlasky.HheeeOOoo_PFFUEEE);
            }

            /// <summary>
            /// Takes a meter reading below 20.0 in DMM_R mode as a present board. If the first read
            /// fails, it prompts the operator and reads up to maxPokusuCekej more times, 300 ms
            /// apart, printing the countdown and calling Application.DoEvents so the form keeps
            /// updating; it returns the last result, false when every try fails.
            /// </summary>
            private static bool CekejDeska()
            {
                double buf = 0;
                bool ok = true;

                MUXNastav(MUX0.DEL, MUX1.DEL, MUX2.DEL, MUX3.DEL, MUX4.DMM_I, MUX5.DEL, MUX6.DMM_U, MUX7.DEL);
                DMUXNastav(DMUX0.DEL, DMUX1.DEL, DMUX2.DEL, DMUX3.DEL, DMUX4.DMM_U, DMUX5.DEL, DMUX6.DEL, DMUX7.DEL);
                MNastav(MERVST.DMM_R, 0);
                
                wait.ms(300);
                MCti(out buf);
                ok = buf < 20.0;

                if (!ok)
                {
                    Zahrej();
                    frm.textBoxResult.Text = "Založte DPS do jehlového pole";
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.HheeeOOoo_PFFUEEE);

                    MonitorPrint("\r\nČekám na založení DPS do jehlového pole");

                    for (int i = maxPokusuCekej; i > 0; i--)
                    {
                        frm.DotazStopTest();

                        wait.ms(300);
                        MCti(out buf);

                        ok = buf < 20.0;
                        if (ok)
                        {
                            DB.Zahraj(DB.TypHlasky.Vsevishnij_gotov_EEE);
                            break;
                        }
                        MonitorPrint(i.ToString("0") + " ");
                        Application.DoEvents();
                    }
                    // The prompt is cleared whether or not the board was found.
                    frm.textBoxResult.Text = string.Empty;
                }
                return ok;
            }


            /// <summary>
            /// Zeroes BIN, sets ZNastav(3.6, 0), routes the link lines by ModA and reads register 1
            /// until a read succeeds. A failed read waits 1 s and retries, and only pass 19 throws,
            /// so 20 failures take about 19 s before the exception. A set frm.StopTest returns at
            /// once without an error.
            /// </summary>
            private static void NastavKomunikaci()
            {
                BINNastav(0);
                ZNastav(3.6, 0);
                MUXNastav(ModA ? MUX0.HomeUre_A : MUX0.HomeUre_D, ModA ? MUX1.HomeUre_D : MUX1.HomeUre_A, MUX2.DEL, MUX3.DEL, MUX4.DEL, MUX5.DEL, MUX6.J17v, MUX7.DEL);
                DMUXNastav(DMUX0.DEL, DMUX1.DEL, DMUX2.DEL, DMUX3.DEL, DMUX4.DEL, DMUX5.DEL, DMUX6.DEL, DMUX7.DEL);
                MNastav(MERVST.DMM_U, 0);

                long adres;

                for (int i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest) return;
                    try { MODBUS.Modbus.CtiRegModbus(usbC0, out adres, AdrModul, 1, 1, 1); }
                    catch (Exception) { if (i == 19) throw new Exception("CPU na usbC0 nekomunikuje"); wait.ms(1000); continue; }
                    return;
                }
            }


            /// <summary>
            /// Zeroes BIN and the supply, keeps MUX2 on zpetna_vazba for 2 s and then releases it;
            /// MUX6 stays on J17v in both routings.
            /// </summary>
            private static void Vyp_nap()
            {
                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(MUX0.DEL, MUX1.DEL, MUX2.zpetna_vazba, MUX3.DEL, MUX4.DEL, MUX5.DEL, MUX6.J17v, MUX7.DEL);
                DMUXNastav(DMUX0.DEL, DMUX1.DEL, DMUX2.DEL, DMUX3.DEL, DMUX4.DEL, DMUX5.DEL, DMUX6.DEL, DMUX7.DEL);

                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(2000);
                MUXNastav(MUX0.DEL, MUX1.DEL, MUX2.DEL, MUX3.DEL, MUX4.DEL, MUX5.DEL, MUX6.J17v, MUX7.DEL);
            }
            

            /// <summary>
            /// Flashes the two firmware files given in PATH of the PROG_LOADER grid row and the row
            /// after it. It then writes factory data built from the PCB version and serial number
            /// into a temporary file. The serial text must parse as UInt32, or Convert throws
            /// before any flashing.
            /// </summary>
            private static void PROG()
            {
                string nazev_parametru = "PROG_LOADER";
                String name = System.Windows.Forms.Application.StartupPath + "\\module_flash.bin";

                Modul m = new Modul(Modul.TYP_MODULE_INFO.MechIndex);
                // += adds the value from HeliosVER_DPS to what the new Modul already holds in
                // fac_IdHwDps.
                m.MechIndex.fac_IdHwDps += HeliosVER_DPS();
                m.MechIndex.fac_VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
                m.SaveToFile(name);

                BINNastav(miniElcor_d_HF.BIN.BEZ_7);
                ZNastav(3.6, 0);
                MUXNastav(MUX0.DEL, MUX1.DEL, MUX2.DEL, MUX3.DEL, MUX4.DEL, MUX5.DEL, MUX6.DEL, MUX7.DEL);
                DMUXNastav(DMUX0.DEL, DMUX1.DEL, DMUX2.DEL, DMUX3.DEL, DMUX4.DEL, DMUX5.DEL, DMUX6.DEL, DMUX7.DEL);
                MNastav(MERVST.DMM_U, 0);
                wait.ms(1000);

                // The chip is set up and erased before writing; both firmware images go first and
                // the factory block last, at the address from m.GetFlashAddr().
                USBFlashProEFM.Inic("EFM32LG230F256", true);
                USBFlashProEFM.ErasePages();
                frm.Blikej_gridem(nazev_parametru);
                // PATH is appended to StartupPath unchanged, so it has to begin with a path
                // separator.
                USBFlashProEFM.Prog_file_s32(System.Windows.Forms.Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString());
                USBFlashProEFM.Prog_file_s32(System.Windows.Forms.Application.StartupPath + frm.grid.Rows[frm.idRowGrid + 1].Cells["PATH"].Value.ToString());
                USBFlashProEFM.Prog_file(name, m.GetFlashAddr());
                USBFlashProEFM.Run();
                System.IO.File.Delete(name);

                Vyp_nap();
                wait.ms(3000);

                // One USBFlashProEFM.OK() result is stored for all three rows, which makes
                // Parametry skip the PROG_SW and INIC_CPU rows.
                frm.Uloz_do_table(nazev_parametru, USBFlashProEFM.OK());
                frm.Uloz_do_table("PROG_SW", USBFlashProEFM.OK());
                frm.Uloz_do_table("INIC_CPU", USBFlashProEFM.OK());
            }


            /// <summary>
            /// Stores the firmware version from register 1 as major.minor, e.g. bytes 2 and 7 give
            /// "2.07". It then reads the serial from two registers starting at 2 and throws when it
            /// differs from txtVyrC, showing it with 10 digits, e.g. 0000012345.
            /// </summary>
            private static void VER_SW_CPU()
            {
                string nazev_parametru = "VER_SW_CPU";
                byte[] ver_c = new byte[8];

                NastavKomunikaci();

                MODBUS.Modbus.CtiRegModbus(usbC0, out ver_c, AdrModul, 1, 1, false, 2);
                frm.Uloz_do_table(nazev_parametru, string.Format("{0}.{1:00}", ver_c[0], ver_c[1]));

                long DPS;
                MODBUS.Modbus.CtiRegModbus(usbC0, out DPS, AdrModul, 2, 2, 2);

                if (!DPS.Equals(Convert.ToUInt32(frm.txtVyrC.Text))) throw new Exception("VYR_C DPS(" + DPS.ToString("0000000000") + ")");
            }

         
            /// <summary>
            /// Writes 0 to registers 199 and 203, then reads register 198 up to 15 times, 1 s
            /// apart, until it is 0 after masking. Set bits 0–7 become MODULY_STATUS names joined
            /// by "; ", e.g. 5 gives the names for 1 and 4; with none of them set the number itself
            /// is stored, such as "0" or "256" for bit 8 alone.
            /// </summary>
            private static void STATUS()
            {
                string nazev_parametru = "STATUS";
                string result = string.Empty;
                long reg = 0;

                NastavKomunikaci();

                MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 190, AdrModul, 199, SECTION.Tovarni);  // Vm_error
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 190, AdrModul, 203, SECTION.Tovarni);  // Vc_error

                for (int i = 15; i > 0; i--)
                {
                    MODBUS.Modbus.CtiRegModbus(usbC0, out reg, AdrModul, 198, 1, 2);
                    // The mask clears bit 13 (0x2000) only, so that bit neither keeps the loop
                    // waiting nor appears in the result.
                    reg &= unchecked((long)0xFFFFDFFF);     // iskl EE2
                    if (reg.Equals(0)) break;
                    wait.ms(1000);
                }
                for (int i = 0; i < 8; i++)
                {
                    int mask = 1 << i;
                    if (Convert.ToBoolean(reg & mask)) result += ((MODULY_STATUS)mask).ToString() + "; ";
                }
                // TrimEnd strips trailing ';' and ' ' characters, removing the last separator.
                if (!string.IsNullOrEmpty(result)) result = result.TrimEnd("; ".ToCharArray());
                else result = reg.ToString();

                frm.Uloz_do_table(nazev_parametru, result);
            }


            /// <summary>
            /// Uses bit 0 of register 246: when it is set, the operator is asked to switch
            /// everything ON and the code waits for bit 0 to clear; then it asks for OFF and waits
            /// for bit 0 to set. Each wait runs up to 70 passes of 200 ms plus a read, at least 14
            /// s, and a change counts only when a read 700 ms later agrees. chyb counts the waits
            /// that time out.
            /// </summary>
            private static void PREP_S1()
            {
                string nazev_parametru = "PREP_S1";
                long buf;
                bool err = false;
                int chyb = 0;

                NastavKomunikaci();

                MODBUS.Modbus.CtiRegModbus(usbC0, out buf, AdrModul, 246, 1, 1);

                if (((byte)buf & BYT.BIT0).Equals(BYT.BIT0)) // DIP ksit
                {
                    Zahrej();
                    frm.textBoxResult.Text = "Přepni všechny přepínače do ON";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.HheeeOOoo_PFFUEEE);

                    for (int i = 70; i > 0; i--)
                    {
                        frm.DotazStopTest();
                        frm.CyklujImage("Dip2_ON_90.bmp", "Dip2_free_90.bmp");
                        wait.ms(200);
                        MODBUS.Modbus.CtiRegModbus(usbC0, out buf, AdrModul, 246, 1, 1);
                        err = !((byte)buf & BYT.BIT0).Equals(0);    // платка заложена, но переключатели не все в ON
                        if (!err) // первение проверка что все переключатели в ON
                        {
                            wait.ms(700);
                            MODBUS.Modbus.CtiRegModbus(usbC0, out buf, AdrModul, 246, 1, 1);
                            err = !((byte)buf & BYT.BIT0).Equals(0);    // платка заложена, но переключатели не все в ON
                            if (!err)   // ну если чтение подтвердило все переключатели
                            {
                                DB.Zahraj(DB.TypHlasky.Vsevishnij_gotov_EEE);
                                break;
                            }
                        }
                    }
                    if (err) chyb++;
                }

                // err is false here both when bit 0 was clear at the start and when the ON wait
                // succeeded; after an ON timeout the OFF step is skipped.
                if (!err) // переключатели в ON
                {
                    Zahrej();
                    frm.textBoxResult.Text = "Přepni všechny přepínače do OFF";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.HheeeOOoo_PFFUEEE);

                    for (int i = 70; i > 0; i--)
                    {
                        frm.DotazStopTest();
                        frm.CyklujImage("Dip2_OFF_90.bmp", "Dip2_free_90.bmp");
                        wait.ms(200);
                        MODBUS.Modbus.CtiRegModbus(usbC0, out buf, AdrModul, 246, 1, 1);
                        err = ((byte)buf & BYT.BIT0).Equals(BYT.BIT0);
                        if (err)
                        {
                            wait.ms(700);
                            MODBUS.Modbus.CtiRegModbus(usbC0, out buf, AdrModul, 246, 1, 1);
                            err = ((byte)buf & BYT.BIT0).Equals(BYT.BIT0);
                            if (err)
                            {
                                DB.Zahraj(DB.TypHlasky.Vsevishnij_gotov_EEE);
                                break;
                            }
                        }
                    }
                    if (!err) chyb++;
                }

                // The prompt and the picture are cleared whether the steps passed or failed.
                frm.pictureBoxVysledek.Visible = false;
                frm.textBoxResult.Text = string.Empty;

                frm.Uloz_do_table(nazev_parametru, chyb.Equals(0) ? "OK" : "ERR");
            }



        }
    }
}
