/*
 * Runs the module's final checks. Parametry opens the tester and the usbC0 Modbus port, then calls
 * one routine for each selected grid row that is still unmeasured. Each routine starts with
 * NastavKomunikaci, which sets the tester outputs and supply and retries a register read until the
 * CPU answers. ModA is set from the TYP_MODULU row before any routine runs and picks the
 * multiplexer routing there. The switch checks wait for the operator to set the DIP switches and
 * then turn the counter shaft, polling Modbus registers until Namereno accepts a reading.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using GenDB;
using Tester;
using MODBUS;

namespace Testovani
{
    static partial class Testy
    {
        public static class miniElcor_d_indexeru_OTK
        {
            /// <summary>
            /// Register numbers for this class. stav_in_spicek, GPIO and PocetPulsuZavory differ
            /// from the miniElcor_d_indexeru table, so each class must use its own.
            /// </summary>
            private struct regCPU
            {
                public const byte ver_hw = 0;
                public const byte ver_sw = 1;
                public const byte vyr_c = 2;
                public const byte konst_vstup_citace = 19;
                public const byte pretoc_citacu = 23;
                public const byte stav_pocitadla_Vm = 199;
                public const byte stav_pocitadla_Vc = 203;

                public const byte heslo = 190;
                public const byte status = 198;
                public const byte stav_in_spicek = 238;
                public const byte f_Y2 = 111;
                public const byte f_Y1 = 113;
                public const byte GPIO = 246;
                public const byte PocetPulsuZavory = 244;
            }

            /// <summary>
            /// Modbus slave address of the module, used for every register and coil access in this
            /// class.
            /// </summary>
            const int AdrModul = 252;
            /// <summary>
            /// Passed to Tester_Open and used as the attempt count in NastavKomunikaci.
            /// </summary>
            const int repeatCom = 10;
            /// <summary>
            /// True for module type A. Parametry sets it and NastavKomunikaci reads it, so the
            /// routines rely on Parametry having run first.
            /// </summary>
            static bool ModA;

            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;

                try
                {
                    // When the TESTUJ column is hidden the filter is empty and Select returns
                    // every row; otherwise only rows with TESTUJ = 1 are returned.
                    DataRow[] r = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Returning here still passes through the finally block, so Tester_Close runs
                    // even though Tester_Open has not been called.
                    if (r == null || r.Length.Equals(0)) return;

                    Tester_Open("PPZ275", repeatCom);
                    usbC0.Open_Desc("PPZ148C0", 38400);
                    // RTS is raised right after the port opens, before any Modbus traffic.
                    usbC0.SetRts(true);

                    ModA = Hodnota("TYP_MODULU") == "A";

                    foreach (DataRow rr in r)
                    {
                        string nazev = rr["PARAMETR"].ToString();
                        // Rows with no name, or with a value already measured, are skipped, so a
                        // rerun only measures the rows still empty.
                        if (string.IsNullOrEmpty(nazev) || !string.IsNullOrEmpty(Namereno(nazev))) continue;
                        frm.Blikej_gridem(nazev);
                        // Names not listed fall through with no action. The three identification
                        // names share Tester_identif.
                        switch (nazev)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VYR_C_DPS":
                                VYR_C_DPS();
                                break;
                            case "PP_S1_ON":
                                PP_S1_ON();
                                break;
                            case "PP_S1_OFF":
                                PP_S1_OFF();
                                break;
                        }
                    } // foreach
                }
                finally
                {
                    Tester_Close();
                }
            }
            /// <summary>
            /// Resets BIN, DMUX and meter, routes the first two channels by ModA and sets the
            /// supply to 3.6 / 3.3. It then probes the CPU until one register read succeeds.
            /// </summary>
            private static void NastavKomunikaci()
            {
                BINNastav(0);
                MUXNastav(ModA ? MUX0.VCC : MUX0.Com, ModA ? MUX1.Com : MUX1.VCC, 
                    MUX2.Dis, MUX3.Dis, MUX4.Dis, MUX5.Dis, MUX6.UCC, MUX7.Dis);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.ZAV);
                ZNastav(3.6, 3.3);

                long reg;
                for(int i = 0; i<repeatCom; i++)
                {
                    // A stop request returns without error and without confirming communication.
                    if (frm.StopTest) return;
                    try
                    {
                        // Reading register 1 only probes the link and its value is discarded. The
                        // first read that succeeds reaches the break.
                        Modbus.CtiRegModbus(usbC0, out reg, AdrModul, 1, 1, 1);
                    }
                    catch (Exception)
                    {
                        // With repeatCom = 10 the exception is thrown on the tenth failure, after
                        // nine 1 s waits.
                        if (i == repeatCom -1 ) throw new Exception("CPU na usbC0 nekomunikuje");
                        wait.ms(1000);
                        continue;
                    }
                    break;
                }
            }

            /// <summary>
            /// Sets the supply to 0, logs it and waits 2 s. Callers that go on afterwards call
            /// NastavKomunikaci to power the module again.
            /// </summary>
            private static void Vyp_nap()
            {
                ZNastav(0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(2000);
            }


            private static void VYR_C_DPS()
            {
                string par = "VYR_C_DPS";

                NastavKomunikaci();
                long dat;
                Modbus.CtiRegModbus(usbC0, out dat, AdrModul, regCPU.vyr_c, 2, 2);
                // The two-register serial number is stored zero-padded to ten digits, so 1234
                // becomes 0000001234.
                frm.Uloz_do_table(par, dat.ToString("0000000000"));

                Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.ReadEEPROM, true, 1);
                // 1000000000 is written to pretoc_citacu in the Tovarni section, between the
                // ReadEEPROM and WriteEEPROM coil commands. The 190 argument equals regCPU.heslo.
                Modbus.ZapisRegModbus(usbC0, Convert.ToDouble(1000000000), 190, AdrModul, regCPU.pretoc_citacu, MODBUS.SECTION.Tovarni, 2);
                Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.WriteEEPROM, true, 1);
                Vyp_nap();
            }
            /// <summary>
            /// Checks counter Vm after the switches are set ON. It first waits until BIT0 of GPIO
            /// reads clear. Then it zeroes both counters, asks the operator to turn the shaft
            /// backward, and stores the last Vm reading.
            /// </summary>
            private static void PP_S1_ON()
            {
                string par = "PP_S1_ON";
                long dat=0;
                bool res = true;

                NastavKomunikaci();
                Modbus.CtiRegModbus(usbC0, out dat, AdrModul, regCPU.GPIO, 1, 1);
                // A set BIT0 means the switches are not yet ON. If the bit is already clear, the
                // prompt loop is skipped and res stays true.
                if ((((byte)dat) & BYT.BIT0).Equals(BYT.BIT0))
                {
                    DB.Zahraj(DB.TypHlasky.Hr);
                    frm.textBoxResult.Text = "Přepni všechny přepínače do ON";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Hr);

                    // 2 * 35 = 70 polls, each at least 200 ms apart.
                    for (int i = 2 * 35; i > 0; i--)
                    {
                        frm.DotazStopTest();
                        frm.CyklujImage("Dip2_ON_180.bmp", "Dip2_free_180.bmp");
                        wait.ms(200);
                        Modbus.CtiRegModbus(usbC0, out dat, AdrModul, regCPU.GPIO, 1, 1);
                        res = (((byte)dat) & BYT.BIT0).Equals(0);
                        if (res)
                        {
                            // A clear bit must still read clear 700 ms later before it counts.
                            wait.ms(700);
                            Modbus.CtiRegModbus(usbC0, out dat, AdrModul, regCPU.GPIO, 1, 1);
                            res = (((byte)dat) & BYT.BIT0).Equals(0);
                            if (res)
                            {
                                DB.Zahraj(DB.TypHlasky.Ok);
                                frm.pictureBoxVysledek.Visible = false;
                                frm.textBoxResult.Text = string.Empty;
                                // After confirmation the module is power-cycled and reconnected
                                // before the counters are cleared.
                                Vyp_nap();
                                NastavKomunikaci();
                                break;
                            }
                        }
                    }
                }
                // res is false here only when all 70 polls ended without a confirmed read.
                if (!res)
                {
                    MonitorPrint("\r\nPřepínače nejsou v ON");
                    throw new Exception("Přepínače nejsou v ON");
                }

                // Both counters are zeroed before the operator turns the shaft, so the stored
                // value reflects only this rotation.
                Modbus.ZapisRegModbus(usbC0, 0, 190, AdrModul, regCPU.stav_pocitadla_Vm, MODBUS.SECTION.Tovarni, 2);
                Modbus.ZapisRegModbus(usbC0, 0, 190, AdrModul, regCPU.stav_pocitadla_Vc, MODBUS.SECTION.Tovarni, 2);
                DB.Zahraj(DB.TypHlasky.Hr);
                frm.textBoxResult.Text = "Pomalu otáčej hřídelí počítadla(směr VZAD)";
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Hr);
                MonitorPrint("\r\nČekám na otáčení počítadla(směr VZAD)");
                frm.pictureBoxVysledek.Image = Image.FromFile(Application.StartupPath + "\\Images\\IndexerOtacetBack.jpg");
                for (int i = 2 * 35; i > 0; i--)
                {
                    Application.DoEvents();
                    frm.DotazStopTest();
                    Modbus.CtiRegModbus(usbC0, out dat, AdrModul, regCPU.stav_pocitadla_Vm, 2, 1);
                    // Readings above 900000000 are treated as a backward wrap below zero, using
                    // the 1000000000 also written to pretoc_citacu in VYR_C_DPS. For example,
                    // 999999995 becomes -(1000000000 - 999999995) = -5.
                    if (dat > 900000000) dat = -(1000000000 - dat);
                    // The loop ends as soon as Namereno accepts the reading. Otherwise it stops
                    // after 70 passes of at least 300 ms each, and the last reading is stored
                    // anyway.
                    if (Namereno(par, dat))
                    {
                        DB.Zahraj(DB.TypHlasky.Ok);
                        break;
                    }
                    MonitorPrint(i.ToString("0") + " ");
                    wait.ms(300);
                }
                frm.pictureBoxVysledek.Visible = false;
                frm.textBoxResult.Text = string.Empty;
                frm.Uloz_do_table(par, dat.ToString());
            }

            /// <summary>
            /// Mirrors PP_S1_ON with the opposite switch state. It waits for BIT0 of GPIO to read
            /// set, confirms it after 700 ms and power-cycles. It then zeroes both counters, asks
            /// for forward rotation and stores the last wrapped Vm reading.
            /// </summary>
            private static void PP_S1_OFF()
            {
                string par = "PP_S1_OFF";
                long dat;
                bool res = true;

                NastavKomunikaci();
                Modbus.CtiRegModbus(usbC0, out dat, AdrModul, regCPU.GPIO, 1, 1);
                // A clear BIT0 is the state that needs operator action, the opposite of PP_S1_ON.
                if(!(((byte)dat) & BYT.BIT0).Equals(BYT.BIT0))
                {
                    DB.Zahraj(DB.TypHlasky.Hr);
                    frm.textBoxResult.Text = "Přepni všechny přepínače do OFF";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Hr);

                    for (int i = 2*35; i > 0; i--)
                    {
                        frm.DotazStopTest();
                        frm.CyklujImage("Dip2_OFF_180.bmp", "Dip2_free_180.bmp");
                        wait.ms(200);
                        Modbus.CtiRegModbus(usbC0, out dat, AdrModul, regCPU.GPIO, 1, 1);
                        res = ((byte)dat & BYT.BIT0).Equals(BYT.BIT0);
                        if (res)
                        {
                            wait.ms(700);
                            Modbus.CtiRegModbus(usbC0, out dat, AdrModul, regCPU.GPIO, 1, 1);
                            res = ((byte)dat & BYT.BIT0).Equals(BYT.BIT0);
                            if (res)
                            {
                                DB.Zahraj(DB.TypHlasky.Ok);
                                frm.pictureBoxVysledek.Visible = false;
                                frm.textBoxResult.Text = string.Empty;
                                Vyp_nap();
                                NastavKomunikaci();
                                break;
                            }
                        }
                    }
                }
                if (!res)
                {
                    MonitorPrint("\r\nPřepínače nejsou v OFF");
                    throw new Exception("Přepínače nejsou v OFF");
                }

                Modbus.ZapisRegModbus(usbC0, 0, 190, AdrModul, regCPU.stav_pocitadla_Vm, MODBUS.SECTION.Tovarni, 2);
                Modbus.ZapisRegModbus(usbC0, 0, 190, AdrModul, regCPU.stav_pocitadla_Vc, MODBUS.SECTION.Tovarni, 2);
                DB.Zahraj(DB.TypHlasky.Hr);
                frm.textBoxResult.Text = "Pomalu otáčej hřídelí počítadla(směr VPŘED)";
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Hr);
                MonitorPrint("\r\nČekám na otáčení počítadla(směr VPŘED)");
                frm.pictureBoxVysledek.Image = Image.FromFile(Application.StartupPath + "\\Images\\IndexerOtacetDown.jpg");
                for (int i = 2 * 35; i > 0; i--)
                {
                    Application.DoEvents();
                    frm.DotazStopTest();
                    Modbus.CtiRegModbus(usbC0, out dat, AdrModul, regCPU.stav_pocitadla_Vm, 2, 1);
                    // Same wrap rule as in PP_S1_ON, so a small forward rotation stays positive
                    // and a backward slip comes out negative.
                    if (dat > 900000000) dat = -(1000000000 - dat);
                    if (Namereno(par, dat))
                    {
                        DB.Zahraj(DB.TypHlasky.Ok);
                        break;
                    }
                    MonitorPrint(i.ToString("0") + " ");
                    wait.ms(300);
                }
                frm.pictureBoxVysledek.Visible = false;
                frm.textBoxResult.Text = string.Empty;
                frm.Uloz_do_table(par, dat.ToString());
            }
        }
    }
}
