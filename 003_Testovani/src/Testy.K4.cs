/*
 * Runs the board test sequence for the rows chosen in the form's grid and writes each measured
 * value or OK/ERR verdict back to the results table. Parametry opens the tester, waits until the
 * board and its cable read as connected, opens two USB serial ports, and then hands each untested
 * parameter name to a routine. Its finally block stops the read thread and closes the tester even
 * when a routine throws. The routines here call NastavKomunikaci before measuring, which powers
 * the board and checks that it answers on usbC0, and then override routing and supply for their
 * own reading.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PELMELIO;
using Telves.Comms.Core.Enums;
using System.Data;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Protocols;
using Telves.Comms.Core.DataFabric;
using GenDB;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class K4_d_procesoru
        {
            /// <summary>
            /// Number of 300 ms polls in CekejDeska and CekejKabel. This gives the operator about
            /// 40 × 300 ms = 12 s, plus measurement time, to fit the board or the cable.
            /// </summary>
            private const int maxPokusuCekej = 40;
            /// <summary>
            /// Attempt limit for each communication retry loop below, and also the second argument
            /// passed to Tester_Open.
            /// </summary>
            private const int repeatCom = 10;
            private const int maxPokusu = 5;
            /// <summary>
            /// Set by the first Zahrej call. After that, Zahrej returns without playing the prompt
            /// again.
            /// </summary>
            static bool provedenZahrej;
            //######################################################################
            //######################################################################
            //######################################################################
            //######################################################################
            //######################################################################
            public static void Parametry()
            {
                // The grid's DataSource is cast to a DataTable before the try block, so a source
                // of another type throws before anything is opened.
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is hidden, the filter is empty, and DataTable.Select
                    // with an empty filter returns every row. Otherwise only rows with TESTUJ = 1
                    // are run.
                    DataRow[] dr = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Returning here still runs the finally block, so RunReadThread_MSP and
                    // Tester_Close are called even though Tester_Open was not reached.
                    if (dr == null || dr.Length.Equals(0))
                        return;

                    Tester_Open("PPZ142", repeatCom);

                    // CekejDeska must run first. It sets the multiplexers and the resistance
                    // measurement mode that CekejKabel reuses, because CekejKabel only sets the
                    // DMUX before reading.
                    if (!CekejDeska())
                    {
                        Testy.MonitorPrint("\r\nDPS do jehlového pole nezaloženo");
                        throw new Exception("DPS do jehlového pole nezaloženo");
                    }
                    if (!CekejKabel())
                    {
                        Testy.MonitorPrint("\r\nKabel do jehlového pole nepřipojen");
                        throw new Exception("Kabel do jehlového pole nepřipojen");
                    }

                    // Both ports are opened by description at 38400 baud, and only after both
                    // fixture checks have passed.
                    Testy.usbC0.Open_Desc("PPZ148C0", 38400);
                    Testy.usbC1.Open_Desc("PPZ148C1", 38400);

                    foreach (DataRow drr in dr)
                    {
                        string misto = drr["PARAMETR"].ToString();
                        // Skips rows without a name and rows for which Namereno already returns a
                        // non-empty value.
                        if (string.IsNullOrEmpty(misto) || !string.IsNullOrEmpty(Namereno(misto)))
                        {
                            continue;
                        }
                        frm.Blikej_gridem(misto);

                        // Names that share a case are handled by one routine. The routines defined
                        // in this file store a result under every name of their case in a single
                        // run.
                        switch (misto)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;

                            case "VER_DPS":
                                VyrInfoToshiba();
                                break;
                            case "VER_SW_TOSH":
                            case "VER_LOAD_TOSH":
                                VerSwLoadToshiba();
                                break;

                            case "IKLB_MIN":
                            case "IKLB_MAX":
                                IKLB();
                                break;

                            case "UB_MIN":
                            case "UB_MAX":
                                UB();
                                break;

                            //##################################################
                            //##################################################
                            //##################################################
                            case "VZAL_MIN":
                            case "VZAL_MAX":
                                VZAL();
                                break;

                            case "IKL12_MIN":
                            case "IKL12_MAX":
                                IKL12();
                                break;

                            case "IKL_VCC_MIN":
                            case "IKL_VCC_MAX":
                                IKL_VCC();
                                break;

                            case "U+_MIN":
                            case "U+_MAX":
                                U_plus();
                                break;
                            //##################################################
                            //##################################################
                            //##################################################
                            case "KOM2_0":
                            case "KOM0_2":
                                KOM2_0();
                                break;

                            case "KOM3_1_2":
                            case "KOM1_3_2":
                                KOM3_1_2();
                                break;

                            case "KOM3_1_4":
                            case "KOM1_3_4":
                                KOM3_1_4();
                                break;

                            case "IZ_MIN":
                            case "IZ_MAX":
                            case "U_SRE_MIN":
                            case "U_SRE_MAX":
                                IZ_U_SRE();
                                break;

                            case "DBOUT1":
                            case "DBOUT0":
                                DBOUT1_0();
                                break;

                            case "DBIN1":
                            case "DBIN0":
                                DBIN1_0();
                                break;
                            //##################################################
                            //##################################################
                            //##################################################

                            case "U_LQ1_MIN":
                            case "U_LQ1_MAX":
                            case "U_LQ2_MIN":
                            case "U_LQ2_MAX":
                            case "U_LQ3_MIN":
                            case "U_LQ3_MAX":
                            case "U_LQ4_MIN":
                            case "U_LQ4_MAX":
                            case "U_LQ5_MIN":
                            case "U_LQ5_MAX":
                            case "U_LQ6_MIN":
                            case "U_LQ6_MAX":
                                U_LQ1_6();
                                break;

                            //##################################################
                            //##################################################
                            case "WDT_MIN":
                            case "WDT_MAX":
                                WDT();
                                break;
                        }
                    }
                }
                finally
                {
                    // Runs even when a routine throws, stopping the usbC1 read thread before the
                    // tester is closed.
                    Testy.usbC1.RunReadThread_MSP(false);//Pojistka. Aby něco nezablokovalo knihovnu
                    Testy.Tester_Close();
                }
            }
            //######################################################################
            //######################################################################
            //######################################################################
            //######################################################################
            //######################################################################
            //######################################################################
            static void Zahrej()
            {
                if (provedenZahrej)
                    return;

                // Both CekejDeska and CekejKabel call this, so an operator who needs both prompts
                // hears the sound only once.
                DB.Zahraj(DB.TypHlasky.HlaskaPripojSondu);
                provedenZahrej = true;
            }
            //######################################################################
            //######################################################################
            //######################################################################
            //######################################################################
            private static bool CekejDeska()
            {
                double ohmy = 0;
                bool ok = true;

                // Routes MUX7 to the resistance path and selects resistance measurement.
                // CekejKabel relies on this routing still being in place.
                Testy.MUXNastav(Tester.MUX0.ZADAN, Tester.MUX1.ZADAN, Tester.MUX2.ZADAN, Tester.MUX3.ZADAN, Tester.MUX4.ZADAN,
                                Tester.MUX5.ZADAN, Tester.MUX6.VZAL, Tester.MUX7.ODPOR);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 3, 6);
                Testy.MNastav(Tester.MERVST.ODPOR, 0);
                Testy.wait.ms(300);//Nutné
                Testy.MCti(out ohmy);
                // A reading below 20 counts as the board being present. For example, 5 passes at
                // once with no prompt, while 20 or more starts the wait loop.
                ok = ohmy < 20;

                if (!ok)
                {
                    Zahrej();
                    Testy.frm.textBoxResult.Text = "Založte DPS do jehlového pole";
                    Testy.frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.HlaskaPripojSondu);
                    Testy.MonitorPrint("\r\nČekám na založení DPS do jehlového pole. Čekám na připojení kabelu do jehlového pole");
                    // Counts i down from 40 to 1. Each time it checks the stop request, waits 300
                    // ms and re-reads; after each failed poll it prints the countdown number, and
                    // DoEvents keeps the form responsive.
                    for (int i = maxPokusuCekej; i > 0; i--)
                    {
                        Testy.frm.DotazStopTest();
                        Testy.wait.ms(300);
                        Testy.MCti(out ohmy);
                        ok = ohmy < 20;
                        if (ok)
                        {
                            // The success sound plays only when the board appears during the wait,
                            // not when it was already present at the first reading.
                            DB.Zahraj(DB.TypHlasky.HlaskaUspesneTestovani);
                            break;
                        }
                        Testy.MonitorPrint(i.ToString("0") + " ");
                        Application.DoEvents();
                    }
                    // The prompt is cleared whether the wait succeeded or ran out. After 40 failed
                    // polls, ok is still false and Parametry throws.
                    Testy.frm.textBoxResult.Text = string.Empty;
                }
                return ok;
            }
            //######################################################################
            private static bool CekejKabel()
            {
                double ohmy = 0;
                bool ok = true;

                // Only the DMUX is set, to the same values as in CekejDeska, so this check depends
                // on the MUX and measurement mode left by CekejDeska.
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0,
                    3, 6);
                Testy.wait.ms(300);//Nutné
                Testy.MCti(out ohmy);
                // Same threshold of 20 and the same 40-poll wait as CekejDeska, with its own
                // prompt text.
                ok = ohmy < 20;

                if (!ok)
                {
                    Zahrej();
                    Testy.frm.textBoxResult.Text = "Připojte kabel do jehlového pole";
                    Testy.frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.HlaskaPripojSondu);
                    Testy.MonitorPrint("\r\nČekám na připojení kabelu do jehlového pole");
                    for (int i = maxPokusuCekej; i > 0; i--)
                    {
                        Testy.frm.DotazStopTest();
                        Testy.wait.ms(300);
                        Testy.MCti(out ohmy);
                        ok = ohmy < 20;
                        if (ok)
                        {
                            DB.Zahraj(DB.TypHlasky.HlaskaUspesneTestovani);
                            break;
                        }
                        Testy.MonitorPrint(i.ToString("0") + " ");
                        Application.DoEvents();
                    }
                    Testy.frm.textBoxResult.Text = string.Empty;
                }
                return ok;
            }
            //######################################################################
            private static void Vyp_nap()
            {
                // Sets both supply values to 0, then waits 1000 ms before calling
                // Pelmelio.ClearDatCasGlobal. Callers reapply power through ZNastav or
                // NastavKomunikaci.
                Testy.ZNastav(0, 0);//Vyp
                Testy.MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                Testy.wait.ms(1000);//Pro nabití elektronky na desce
                PELMELIO.Pelmelio.ClearDatCasGlobal();
            }
            //######################################################################
            private static void NastavKomunikaci()
            {
                // Declared outside the loops because its final value shows whether every attempt
                // failed.
                int i = 0;

                //COM0 je připojen k přístroji

                Testy.MUXNastav(Tester.MUX0.J12_3, Tester.MUX1.J12_2, Tester.MUX2.ZADAN, Tester.MUX3.ZADAN, Tester.MUX4.ZADAN,
                                Tester.MUX5.ZADAN, Tester.MUX6.VZAL, Tester.MUX7.ZADAN);
                // Every routine that calls this gets this routing, UB measurement mode and a 3.3
                // supply first, then overrides what it needs. IKLB and IKL_VCC make no ZNastav
                // call of their own, so they measure with this 3.3 supply still on.
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 3, 0);
                Testy.MNastav(Tester.MERVST.UB, 0);
                Testy.ZNastav(3.3, 0);


                Testy.BINNastav(128);
                // Sends an empty OutputGroup request with a limit of 1000 and discards the reply.
                // Any exception counts as a failed attempt, and the first reply leaves the loop
                // with i below 10.
                for (i = 0; i < repeatCom; i++)
                {
                    // A stop request also leaves the loop with i below 10, so no power cycle or
                    // exception follows.
                    if (frm.StopTest)
                        break;
                    try
                    {
                        byte[] edt = PELMELIO.Pelmelio.ProtPelmelio(Testy.usbC0, PacketGroup.OutputGroup, HESLO_ELG.Prazdne, null, 1000);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    break;
                }

                //--------------------
                if (i.Equals(repeatCom))
                {
                    // Reached only when all 10 attempts failed and i equals 10. The board is
                    // powered off through Vyp_nap, powered again at 3.3 and given 10 more
                    // attempts.
                    Vyp_nap();

                    Testy.ZNastav(3.3, 0);
                    for (i = 0; i < repeatCom; i++)
                    {
                        if (frm.StopTest)
                            break;
                        try
                        {
                            byte[] edt = PELMELIO.Pelmelio.ProtPelmelio(Testy.usbC0, PacketGroup.OutputGroup, HESLO_ELG.Prazdne, null, 1000);
                        }
                        catch (Exception e)
                        {
                            // Only the tenth failure of this second round throws, carrying the
                            // last exception's message. A stop request in this round ends it
                            // without an exception.
                            if (i == repeatCom - 1)
                                throw new Exception("CPU na usbC0 nekomunikuje (" + e.Message + ")");
                            continue;
                        }
                        break;
                    }
                }
                //--------------------
            }
            //######################################################################
            private static void VyrInfoToshiba()
            {
                string misto = "VER_DPS";
                // vif holds the production data written to the board. It later supplies the
                // expected values when the board's constants are read back.
                VyrobniInformaceFabric vif = new VyrobniInformaceFabric(TYP.ELSTER_COMBINED_E_H);
                VyrobniInformaceFabric vif_2 = new VyrobniInformaceFabric(TYP.ELSTER_COMBINED_E_H);

                NastavKomunikaci();

                // Instrument serial, display and OEM are fixed at 0, 0 and NONE. The board serial
                // comes from the text box, where Convert.ToUInt32 throws for non-numeric, negative
                // or over-4294967295 text.
                vif.VyrobniCisloPristroje = 0;
                vif.Display = 0;
                vif.oem = OEM_Version.NONE;
                vif.VyrobniCisloDesky = Convert.ToUInt32(frm.txtVyrC.Text);
                vif.VerzeHW = HeliosVER_DPS();


                // A write followed by a reset forms one attempt, retried up to 10 times with 1000
                // ms between. The last failure throws with the library's message.
                for (int i = 0; i < repeatCom; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        PELMELIO.Pelmelio.WriteVyrInfo(Testy.usbC0, vif, PacketGroup.GroupB);
                        PELMELIO.Pelmelio.ResetToshiba(Testy.usbC0);
                    }
                    catch (Exception e)
                    {
                        if (i == repeatCom - 1)
                            throw new Exception("Toshiba na usbC0 (" + e.Message + ")");
                        wait.ms(1000);
                        continue;
                    }
                    break;
                }
                // The PATH cell of the current grid row is appended directly to
                // Application.StartupPath, which has no trailing separator, so the cell must start
                // with one.
                PELMELIO.Pelmelio.WriteParam(Testy.usbC0, Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString());
                frm.DotazStopTest();
                Testy.wait.ms(1000);
                // Power is cycled and communication re-established, so the constants read back
                // come from the board after the writes and the reset.
                Vyp_nap();


                NastavKomunikaci();
                // The read result is kept in the shared Testy.paramKonst, and each field below is
                // compared with what vif wrote. A mismatch throws with the field and the value
                // read: for example, reading board serial 0 after writing 1234 throws "VYR_C
                // DPS(0)".
                Testy.paramKonst = PELMELIO.Pelmelio.ReadSYSTEMDATAKONST(Testy.usbC0);
                if (!Testy.paramKonst.VyrobniCisloPristroje.Equals(vif.VyrobniCisloPristroje))
                    throw new Exception("VYR_C přístroje(" + Testy.paramKonst.VyrobniCisloPristroje.ToString() + ")");
                if (!Testy.paramKonst.VyrobniCisloDesky.Equals(vif.VyrobniCisloDesky))
                    throw new Exception("VYR_C DPS(" + Testy.paramKonst.VyrobniCisloDesky.ToString() + ")");
                if (!Testy.paramKonst.display.Equals(vif.Display))
                    throw new Exception("Display(" + Testy.paramKonst.display.ToString() + ")");
                if (!Testy.paramKonst.oem.Equals(vif.oem))
                    throw new Exception("OEM(" + Testy.paramKonst.oem.ToString() + ")");

                // Only VerzeHW is stored, under VER_DPS, and only after all four fields have
                // matched.
                frm.Uloz_do_table(misto, vif.VerzeHW.ToString());
            }
            //######################################################################
            private static void VerSwLoadToshiba()
            {
                string misto = "VER_SW_TOSH";

                NastavKomunikaci();
                // Up to 10 read attempts, 1000 ms apart, with the last failure throwing. One
                // successful read supplies both version strings.
                for (int i = 0; i < repeatCom; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        Testy.paramKonst = PELMELIO.Pelmelio.ReadSYSTEMDATAKONST(Testy.usbC0);
                    }
                    catch (Exception)
                    {
                        if (i == repeatCom - 1)
                            throw new Exception("Toshiba na usbC0 nekomunikuje");
                        wait.ms(1000);
                        continue;
                    }
                    break;
                }
                // Both names are filled from the same paramKonst read, so VER_LOAD_TOSH needs no
                // separate call.
                frm.Uloz_do_table(misto, Testy.paramKonst.VerzeSW);
                frm.Uloz_do_table("VER_LOAD_TOSH", Testy.paramKonst.VerzeLoader);
            }
            //######################################################################
            private static void IKLB()
            {
                string misto = "IKLB_MIN";
                double iklb = 0;

                NastavKomunikaci();
                // The supply stays at the 3.3 set by NastavKomunikaci. This routine changes only
                // the routing and the measurement mode.
                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.ZADAN, Tester.MUX1.ZADAN, Tester.MUX2.ZADAN, Tester.MUX3.PPZ156_P2_ON, Tester.MUX4.ZADAN,
                                Tester.MUX5.ZADAN, Tester.MUX6.VZAL, Tester.MUX7.ZADAN);
                Testy.DMUXNastav(0, 0, 0, 2, 0, 0, 2, 0);
                //--------------------
                Testy.MNastav(Tester.MERVST.IKLB, 0);
                Testy.wait.ms(300);//Nutné
                // One value from CtiMinPocetOkIntervalPrumer, keyed by the MIN name, is stored
                // under both IKLB_MIN and IKLB_MAX with the same third argument, 3.
                Testy.CtiMinPocetOkIntervalPrumer(misto, out iklb);

                frm.Uloz_do_table(misto, iklb.ToString(), 3);
                frm.Uloz_do_table("IKLB_MAX", iklb.ToString(), 3);
            }
            //######################################################################
            private static void UB()
            {
                string misto = "UB_MIN";
                double ub = 0;

                NastavKomunikaci();
                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.ZADAN, Tester.MUX1.ZADAN, Tester.MUX2.ZADAN, Tester.MUX3.J11_4, Tester.MUX4.ZADAN,
                                Tester.MUX5.ZADAN, Tester.MUX6.VZAL, Tester.MUX7.ZADAN);
                Testy.DMUXNastav(0, 0, 0, 2, 0, 0, 3, 0);
                Testy.MNastav(Tester.MERVST.UB, 0);
                // Unlike IKLB, the supply is switched from the 3.3 setting to ZNastav(0, 12)
                // before reading, and CekejNaHodnotu supplies the value instead of the averaging
                // reader.
                Testy.ZNastav(0, 12);
                Testy.wait.ms(300);//Nutné
                Testy.CekejNaHodnotu(misto, out ub);

                frm.Uloz_do_table(misto, ub.ToString(), 3);
                frm.Uloz_do_table("UB_MAX", ub.ToString(), 3);
            }
            //######################################################################
            //######################################################################
            //######################################################################
            //######################################################################
            //######################################################################
            private static void VZAL()
            {
                string misto = "VZAL_MIN";
                double vzal = 0;

                NastavKomunikaci();
                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.ZADAN, Tester.MUX1.ZADAN, Tester.MUX2.ZADAN, Tester.MUX3.J11_4, Tester.MUX4.ZADAN,
                                Tester.MUX5.ZADAN, Tester.MUX6.VZAL, Tester.MUX7.ZADAN);
                Testy.DMUXNastav(0, 0, 0, 3, 0, 0, 1, 0);
                //--------------------
                Testy.MNastav(Tester.MERVST.UB, 0);

                // The supply is switched off after routing, and the value is read afterwards, so
                // VZAL is measured with no supply applied. Vyp_nap already includes a 1000 ms
                // wait, so no extra delay follows.
                Vyp_nap();
                //--------------------
                Testy.CekejNaHodnotu(misto, out vzal);

                frm.Uloz_do_table(misto, vzal.ToString(), 3);
                frm.Uloz_do_table("VZAL_MAX", vzal.ToString(), 3);
            }
            //######################################################################
            private static void IKL12()
            {
                string misto = "IKL12_MIN";
                double ikl12 = 0;

                NastavKomunikaci();
                Testy.BINNastav(0);
                // All multiplexers, MUX6 included, are set to ZADAN and the DMUX to zeros. The
                // voltage routines instead keep MUX6 on VZAL.
                Testy.MUXNastav(Tester.MUX0.ZADAN, Tester.MUX1.ZADAN, Tester.MUX2.ZADAN, Tester.MUX3.ZADAN, Tester.MUX4.ZADAN,
                    Tester.MUX5.ZADAN, Tester.MUX6.ZADAN, Tester.MUX7.ZADAN);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                //--------------------
                Testy.MNastav(Tester.MERVST.IklBAT, 0);

                Testy.ZNastav(0, 12);//CCELL nastavení pouze z důvodu zobrazení napětí spotřeby v okně MONITOR 
                Testy.wait.ms(300);//Nutné
                Testy.CtiMinPocetOkIntervalPrumer(misto, out ikl12);

                frm.Uloz_do_table(misto, ikl12.ToString(), 3);
                frm.Uloz_do_table("IKL12_MAX", ikl12.ToString(), 3);
            }
            //######################################################################
            private static void IKL_VCC()
            {
                string misto = "IKL_VCC_MIN";
                double iklvcc = 0;

                NastavKomunikaci();
                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.ZADAN, Tester.MUX1.ZADAN, Tester.MUX2.ZADAN, Tester.MUX3.ZADAN, Tester.MUX4.ZADAN,
                    Tester.MUX5.ZADAN, Tester.MUX6.ZADAN, Tester.MUX7.ZADAN);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                //--------------------
                Testy.MNastav(Tester.MERVST.IkSoucastCCELL_VCC, 0);
                // There is no ZNastav call here, so the current is read with the supply left at
                // 3.3 by NastavKomunikaci.
                Testy.wait.ms(300);//Nutné
                Testy.CtiMinPocetOkIntervalPrumer(misto, out iklvcc);

                frm.Uloz_do_table(misto, iklvcc.ToString(), 3);
                frm.Uloz_do_table("IKL_VCC_MAX", iklvcc.ToString(), 3);
            }
            //######################################################################
            private static void U_plus()
            {
                string misto = "U+_MIN";
                double uplus = 0;

                NastavKomunikaci();
                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.ZADAN, Tester.MUX1.ZADAN, Tester.MUX2.ZADAN, Tester.MUX3.J11_4, Tester.MUX4.ZADAN,
                                Tester.MUX5.ZADAN, Tester.MUX6.VZAL, Tester.MUX7.ZADAN);
                // Same routing and UB mode as UB, except that the fourth DMUX argument is 0
                // instead of 2. The supply setting and the reader match UB.
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 3, 0);
                //--------------------
                Testy.MNastav(Tester.MERVST.UB, 0);

                Testy.ZNastav(0, 12);//CCELL nastavení pouze z důvodu zobrazení napětí spotřeby v okně MONITOR 
                Testy.wait.ms(300);//Nutné
                Testy.CekejNaHodnotu(misto, out uplus);

                frm.Uloz_do_table(misto, uplus.ToString(), 3);
                frm.Uloz_do_table("U+_MAX", uplus.ToString(), 3);
            }
            //######################################################################
            //######################################################################
            private static void KOM2_0()
            {
                string misto = "KOM2_0";
                // One request object is reused for both directions. Only its addresses and ports
                // are swapped before each packing.
                PelmelioIIRequestBase elg = new PelmelioIIRequestBase(null, global::Telves.Comms.Core.Drivers.PelmelioII.PacketGroup.OutputGroup);
                // Tests the link in both directions with a PelmelioII packet echoed through the
                // board. It makes up to 5 rounds and stops at the first round where both
                // directions match.
                byte[] s = new byte[0];
                byte[] edt = new byte[64];
                int pocet = 0;
                int kom2_0 = 0;
                int kom0_2 = 0;

                // DTR on usbC1 is raised for the whole test and lowered after the rounds, before
                // the results are stored.
                Testy.usbC1.SetDtr(true);
                NastavKomunikaci();
                Testy.MUXNastav(Tester.MUX0.J12_3, Tester.MUX1.J12_2, Tester.MUX2.ZADAN, Tester.MUX3.ZADAN, Tester.MUX4.PPZ156_P0, Tester.MUX5.J12_6, Tester.MUX6.VZAL, Tester.MUX7.ZADAN);

                //----------
                for (int i = 0; i < 5; i++)
                {
                    frm.DotazStopTest();
                    // The counters are reset at the start of every round, so the stored verdicts
                    // reflect only the last round run.
                    kom2_0 = kom0_2 = 0;

                    // A single zero byte is sent on usbC0, and 100 ms is allowed before each
                    // round's packets.
                    byte[] zprava = new byte[1];
                    Testy.usbC0.WriteBuf(zprava, zprava.Length);
                    wait.ms(100);
                    //----------
                    elg.DestinationAddress = new byte[] { 1, 0 };
                    elg.DestinationPort = 2;
                    elg.SourceAddress = new byte[] { 0, 0 };
                    elg.SourcePort = 0;
                    s = new PelmelioIIProtocol().PackToProtocolPacket(elg, false);

                    // usbC1's buffers are purged before sending, so the read below sees only what
                    // arrives after this packet.
                    Testy.usbC1.PurgeTxRx();
                    Testy.usbC0.WriteBuf(s, s.Length);//Posílání přes COM0


                    // Polls usbC1 up to 5 times at 100 ms. Only a read reporting exactly 16 bytes
                    // is trimmed and unpacked; otherwise edt stays the last raw 64-byte buffer.
                    for (int ii = 0; ii < 5; ii++)
                    {
                        edt = new byte[64];
                        wait.ms(100);//Max. 8 znaků za 18ms //Nutné
                        Testy.usbC1.ReadBuf(edt, ref pocet);
                        if (pocet.Equals(16))
                        {
                            Array.Resize(ref edt, pocet);
                            edt = new PelmelioIIProtocol().UnpackFromProtocolPacket(edt, PacketGroup.OutputGroup, false);
                            break;
                        }
                    }
                    //----------
                    if (pocet.Equals(0) || BitConverter.ToString(s) != BitConverter.ToString(edt))
                        kom2_0++;

                    //====================
                    elg.DestinationAddress = new byte[] { 0, 0 };
                    // The first direction failed if no bytes arrived or if the hex strings of s
                    // and edt differ. The reply direction swaps addresses and ports and runs from
                    // usbC1 to usbC0.
                    elg.DestinationPort = 0;
                    elg.SourceAddress = new byte[] { 1, 0 };
                    elg.SourcePort = 2;
                    s = new PelmelioIIProtocol().PackToProtocolPacket(elg, false);

                    Testy.usbC0.PurgeTxRx();
                    Testy.usbC1.WriteBuf(s, s.Length);//Posílání přes COM1

                    // Here any non-zero count is accepted, not only 16.
                    for (int ii = 0; ii < 5; ii++)
                    {
                        edt = new byte[64];
                        wait.ms(100);//Max. 8 znaků za 18ms //Nutné
                        Testy.usbC0.ReadBuf(edt, ref pocet);
                        if (!pocet.Equals(0))
                        {
                            Array.Resize(ref edt, pocet);
                            edt = new PelmelioIIProtocol().UnpackFromProtocolPacket(edt, PacketGroup.OutputGroup, false);
                            break;
                        }
                    }
                    //----------
                    if (pocet.Equals(0) || BitConverter.ToString(edt) != BitConverter.ToString(s))
                        kom0_2++;
                    //====================
                    if (kom2_0.Equals(0) && kom0_2.Equals(0))
                    {
                        break;
                    }
                    // In the worst case, five failing rounds spend 5 × (100 + 500 + 500 + 500) ms
                    // = 8 s in waits alone.
                    wait.ms(500);
                }
                //----------
                Testy.usbC1.SetDtr(false);
                // ERR is stored for a direction that failed in the last round run.
                frm.Uloz_do_table(misto, kom2_0.Equals(0) ? "OK" : "ERR");
                frm.Uloz_do_table("KOM0_2", kom0_2.Equals(0) ? "OK" : "ERR");
            }
            //######################################################################
            private static void KOM3_1_2()
            {
                string misto = "KOM3_1_2";
                PelmelioIIRequestBase elg = new PelmelioIIRequestBase(null, global::Telves.Comms.Core.Drivers.PelmelioII.PacketGroup.OutputGroup);
                byte[] s = new byte[0];
                byte[] edt = new byte[64];
                int pocet = 0;
                int kom3_1_2 = 0;
                int kom1_3_2 = 0;

                // Uses the same round structure as KOM2_0, but with port 3, different routing,
                // binary outputs at 0 and no DTR change. The directions are also reversed: the
                // first packet goes out on usbC1 and is read on usbC0.
                NastavKomunikaci();
                Testy.MUXNastav(Tester.MUX0.J12_1, Tester.MUX1.J12_1, Tester.MUX2.ZADAN, Tester.MUX3.ZADAN, Tester.MUX4.PPZ156_P4_ON,
                    Tester.MUX5.J12_6, Tester.MUX6.VZAL, Tester.MUX7.ZADAN);
                Testy.DMUXNastav(1, 1, 0, 0, 1, 1, 3, 0);
                Testy.BINNastav(0);
                //----------
                for (int i = 0; i < 5; i++)
                {
                    frm.DotazStopTest();
                    kom3_1_2 = kom1_3_2 = 0;

                    byte[] zprava = new byte[1];
                    Testy.usbC0.WriteBuf(zprava, zprava.Length);
                    wait.ms(100);
                    //----------
                    elg.DestinationAddress = new byte[] { 1, 0 };
                    elg.DestinationPort = 3;
                    elg.SourceAddress = new byte[] { 0, 0 };
                    elg.SourcePort = 0;
                    s = new PelmelioIIProtocol().PackToProtocolPacket(elg, false);

                    Testy.usbC0.PurgeTxRx();
                    // This first direction must arrive on usbC0 as exactly 16 bytes to be trimmed
                    // and unpacked.
                    Testy.usbC1.WriteBuf(s, s.Length);//Posílání přes COM1

                    for (int ii = 0; ii < 5; ii++)
                    {
                        edt = new byte[64];
                        wait.ms(100);//Max. 8 znaků za 18ms //Nutné
                        Testy.usbC0.ReadBuf(edt, ref pocet);
                        if (pocet.Equals(16))
                        {
                            Array.Resize(ref edt, pocet);
                            edt = new PelmelioIIProtocol().UnpackFromProtocolPacket(edt, PacketGroup.OutputGroup, false);
                            break;
                        }
                    }
                    //----------
                    if (pocet.Equals(0) || BitConverter.ToString(s) != BitConverter.ToString(edt))
                        kom3_1_2++;
                    //====================
                    elg.DestinationAddress = new byte[] { 0, 0 };
                    // Reply direction: addresses and ports are swapped, the packet is written on
                    // usbC0, and any non-zero count read from usbC1 is accepted.
                    elg.DestinationPort = 0;
                    elg.SourceAddress = new byte[] { 1, 0 };
                    elg.SourcePort = 3;
                    s = new PelmelioIIProtocol().PackToProtocolPacket(elg, false);

                    Testy.usbC1.PurgeTxRx();
                    Testy.usbC0.WriteBuf(s, s.Length);//Posílání přes COM0

                    for (int ii = 0; ii < 5; ii++)
                    {
                        edt = new byte[64];
                        wait.ms(100);//Max. 8 znaků za 18ms //Nutné
                        Testy.usbC1.ReadBuf(edt, ref pocet);
                        if (!pocet.Equals(0))
                        {
                            Array.Resize(ref edt, pocet);
                            edt = new PelmelioIIProtocol().UnpackFromProtocolPacket(edt, PacketGroup.OutputGroup, false);
                            break;
                        }
                    }
                    //----------
                    if (pocet.Equals(0) || BitConverter.ToString(edt) != BitConverter.ToString(s))
                        kom1_3_2++;
                    //====================
                    if (kom3_1_2.Equals(0) && kom1_3_2.Equals(0))
                    {
                        break;
                    }
                    // A 500 ms pause before the next of at most 5 rounds. A round in which both
                    // directions match ends the loop early.
                    wait.ms(500);
                }
                //----------
                frm.Uloz_do_table(misto, kom3_1_2.Equals(0) ? "OK" : "ERR");
                // Both verdicts come from the last round run, as in KOM2_0.
                frm.Uloz_do_table("KOM1_3_2", kom1_3_2.Equals(0) ? "OK" : "ERR");
            }
        }
    }
}
