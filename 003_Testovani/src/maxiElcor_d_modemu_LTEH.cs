/*
 * Drives one pass of the LTE board test. Parametry opens the tester and the modem port, checks
 * that a board is present, then walks the selected grid rows and hands each parameter name to its
 * test routine. Helper routines disconnect the board, wait for a SIM, switch the modem's serial
 * rate and put the modem to sleep. PROG_MODEM powers the modem, brings its port to 38400, sends a
 * command file line by line, reads the IMEI and firmware version into the result table, and
 * records the IMEI in the database. The tester is closed in a finally block on every exit.
 */
using System;
using System.Data;
using System.IO;
using System.Management;
using System.Windows.Forms;
using Myarray;
using GenDB;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class maxiElcor_d_modemu_LTEH
        {
            public static void Parametry()
            {
                var dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken.
                    // Otherwise the empty filter selects every row.
                    var dr = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With no selected rows the method returns early. The finally block still
                    // calls Tester_Close, even though Tester_Open has not run yet.
                    if (dr == null || dr.Length.Equals(0)) return;

                    Testy.Tester_Open("PPZ304", 10);
                    usbC0.Open_Desc("PPZ148C0", 38400);
                
                    // VlozDesku must report a board before any routine runs. Otherwise the pass
                    // stops with an exception, and Tester_Close still runs.
                    if (!VlozDesku()) throw new Exception("Čekám na vložení desky");

                    foreach (var dataRow in dr)
                    {
                        string param = dataRow["PARAMETR"].ToString();
                        // A row is skipped when its name is empty or when Namereno returns a
                        // non-empty string for that name.
                        if (string.IsNullOrEmpty(param) || !string.IsNullOrEmpty(Namereno(param))) continue;

                        frm.Blikej_gridem(param);

                        // Several names share one case and call the same routine. A name that
                        // matches no case is passed over without any action.
                        switch (param)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                            Tester_identif();
                            break;

                            case "VER_DPS":
                            VER_DPS();
                            break;

                            case "PROG_MODEM":
                            case "IMEI":
                            case "VER_SW_MODEM":
                            PROG_MODEM();
                            break;

                            case "TEST_MODEM":
                            TEST_MODEM();
                            break;


                            case "IKL_OFF_MIN":
                            case "IKL_OFF_MAX" :
                            IKL_OFF();
                            break;

                            case "IVST_33_RUN_MIN":
                            case "IVST_33_RUN_MAX":
                            case "IVST_65_RUN_MIN":
                            case "IVST_65_RUN_MAX":
                            IVST_RUN();
                            break;

                            case "UNAP38_33_MIN":
                            case "UNAP38_33_MAX" :
                            case "UNAP38_65_MIN":
                            case "UNAP38_65_MAX":                                       
                            UNAP38();
                            break;

                            case "UNAP38_36_MIN":
                            case "UNAP38_36_MAX":
                            case "UNAP38_36_OFF_MIN":
                            case "UNAP38_36_OFF_MAX":                           
                            UNAP38_36();
                            break;

                            case "IVST_33Z_MIN" :
                            case "IVST_33Z_MAX":
                            case "UNAP38_33Z_MIN":
                            case "UNAP38_33Z_MAX":
                            case "IVST_65Z_MIN" :
                            case "IVST_65Z_MAX":
                            case "UNAP38_65Z_MIN":
                            case "UNAP38_65Z_MAX":
                            case "UCIN_33_MIN"  : 
                            case "UCIN_33_MAX"  :
                            case "UCIN_65_MIN"  :
                            case "UCIN_65_MAX"  :
                            IVST_33();
                            break;

                            case "UNAP38_3":
                            UNAP38_3();
                            break;

                            case "IVST_K1_MIN" : 
                            case "IVST_K1_MAX" :
                            IVST_K1_MIN();
                            break;

                            case "UNAP38_3_2":
                            UNAP38_3_2();
                            break;

                            case "IVST_K2_MIN": 
                            case "IVST_K2_MAX": 
                            IVST_K2_MIN();
                            break;

                            case "dU_25_MIN": 
                            case "dU_25_MAX": 
                            case "dU_37_MIN": 
                            case "dU_37_MAX": 
                            dU();
                            break;

                            case "Rkont" :
                            R_KONT();
                            break;

                            case "SIM_VCC_MIN":
                            case "SIM_VCC_MAX":
                            SIM_VCC();
                            break;

                            case "MODEM_RXDTXD_115200":
                            MODEM_RXDTXD_115200();
                            break;

                            case "IVST_33_MIN":
                            case "IVST_33_MAX":
                            case "IVST_65_MIN":
                            case "IVST_65_MAX":
                            IVST();
                            break;

                            case "IVST_33_SLEEP_MIN":
                            case "IVST_33_SLEEP_MAX":
                            // The sleep measurement runs only when verDPS is positive. Otherwise
                            // these rows get no value in this pass.
                            if (verDPS > 0)
                            {
                                IVST_33_SLEEP_MIN();
                            }
                            break;

                            case "UTP28_MIN" :                            
                            UTP28_MIN();
                            break;

                            case "UTP29_0_0_MIN" : 
                            UTP29_0_0_MIN();
                            break;

                            case "R51_MIN":
                            case "R51_MAX":
                            case "R11_MIN":
                            case "R11_MAX":
                            R51_MIN();
                            break;
                        }
                    }
                }
                finally
                {
                    // This runs on every exit from the try block, including an exception from any
                    // routine, so one failing test ends the whole pass with the tester closed.
                    Testy.Tester_Close();
                }
            }

            private static void OdpojSignal()
            {
                // This returns BIN, every MUX and every DMUX argument to their idle values,
                // disables DMUX at Suda_s_lichou, and sets the supply to 0. PROG_MODEM calls it as
                // its last step.
                BINNastav(0);
                MUXNastav(Tester.MUX0.TL, Tester.MUX1.TL, Tester.MUX2.TL, Tester.MUX3.TL, Tester.MUX4.TL, Tester.MUX5.TL, Tester.MUX6.TL, Tester.MUX7.TL);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                DMUXEnable(ModbusPPZ.ADDR.Suda_s_lichou, false);
                ZNastav(0);
            }

            private static bool VlozDesku()
            {
                // With 5.0 V applied and MUX4 on PRAMNA_POLE, the V_DC_5 reading decides whether a
                // board is present. A reading of 4.8 returns true, and 4.5 or less returns false.
                ZNastav(5.0, 0);
                MUXNastav(Tester.MUX0.TL, Tester.MUX1.TL, Tester.MUX2.TL, Tester.MUX3.TL, Tester.MUX4.PRAMNA_POLE, Tester.MUX5.TL, Tester.MUX6.NE, Tester.MUX7.TL);
                DMUXNastav(0, 0, 0, 0, 3, 0, 0, 0);
                BINNastav(1);
                MNastav(Tester.MERVST.V_DC_5);
                double odp;
                Testy.MCti(out odp);
                return odp > 4.5;
            }

            private static void VlozSIM(bool exception)
            {
                // The modem is polled with CPIN and OK is expected, one read per try, for up to
                // repeatWakeup tries. Between tries the SIM prompt and images are shown and the
                // loop waits 1 s.
                bool logged = false;
                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.resetSMS15s);
                frm.textBoxResult.Text = "Vložte SIM kartu do jehlového pole";
                frm.pictureBoxVysledek.Visible = false;

                for (int i = 0; i < repeatWakeup; i++)
                {
                    MonitorPrint("\r\nČekám na vložení SIM karty");
                    if (ModemAnswer(usbC0, usbC0, CPIN, OK, 1))
                    {
                        logged = true;
                        break;
                    }
                    frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.resetSMS15s);
                    frm.pictureBoxVysledek.Visible = true;
                    frm.CyklujImage("SIM1.jpg", "SIM2.jpg");
                    // BIN goes to 0 only on passes 0, 10, 20 and so on. After each 1 s wait it is
                    // set back to 17.
                    if (i % 10 == 0)
                        BINNastav(0);
                    wait.ms(1000);
                    BINNastav(17);
                }
                frm.textBoxResult.Text = string.Empty;
                frm.pictureBoxVysledek.Visible = false;
                // The exception is raised only when no OK arrived and exception is true. With
                // false, a missing SIM just returns.
                if (!logged & exception) throw new Exception("Nebyla vložená SIM karta");
            }

            private static bool PrepModemBd(uint pozadovaneBd, params uint[] rychlostiBd)
            {
                // Each listed rate is tried in turn. For example, with (38400, 115200, 38400) the
                // port is first set to 115200 and AT+IPR=38400 is sent. If OK arrives, the port
                // moves to 38400 and AT&W must answer OK. If the 115200 try fails, the 38400 try
                // matches the requested rate and returns true on OK without AT&W.
                for (int i = 0; i < rychlostiBd.Length; i++)
                {
                    usbC0.SetBaud(rychlostiBd[i]);
                    MonitorPrint("\r\n==========\r\npřepínám na " + pozadovaneBd);
                    if (ModemAnswer(usbC0, usbC0, ATBAUD + pozadovaneBd, OK, repeatRead))
                    {
                        if (rychlostiBd[i].Equals(pozadovaneBd)) return true;
                        // The port follows the modem to the new rate before AT&W, because the
                        // modem answers OK at the rate it had. A failed AT&W lets the loop try the
                        // next listed rate.
                        usbC0.SetBaud(pozadovaneBd);

                        MonitorPrint("\r\n==========\r\nuložení konfigurace");
                        if (ModemAnswer(usbC0, usbC0, ATW, OK, repeatRead))
                            return true;
                    }
                }
                // When every rate fails, the port is still left at the requested rate before false
                // is returned.
                usbC0.SetBaud(pozadovaneBd);
                return false;
            }

            private static void UspiModem()
            {
                //čeká na zapnutí modemu, nebrat v potaz
                MonitorPrint("\r\n==========\r\nČekám na zapnutí modemu"); 
                // All three return values are ignored. Each step waits with its retry count, but a
                // failure does not stop the sequence.
                ModemAnswer(usbC0, usbC0, "", SYSSTART, repeatWakeup); 

                MonitorPrint("\r\n==========\r\nUsínání modemu");
                ModemAnswer(usbC0, usbC0, ATE0, OK, repeatWakeup);
                ModemAnswer(usbC0, usbC0, SMSO, SMSO_OK, repeatRead);
            }

            private static void PROG_MODEM()
            {
                string testName = "PROG_MODEM";
                string problemLine = string.Empty;
                string IMEImod = string.Empty;
                string VERmod = string.Empty;
                string help = string.Empty;
                // The command file path is the application start folder joined with the PATH cell
                // of the current grid row. A missing file throws before the board is powered.
                string path = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value;
                if (!File.Exists(path)) throw new Exception("(!File.Exists("+path+"))");

                ZNastav(3.6, 0);
                MUXNastav(Tester.MUX0.VYKON_ZDROJ, Tester.MUX1.ZDROJ4V8, Tester.MUX2.TL, Tester.MUX3.TL, Tester.MUX4.TL, Tester.MUX5.TL, Tester.MUX6.TL, Tester.MUX7.TL);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);   
                BINNastav(17);

                wait.s(3);
                // If the modem answers at neither 115200 nor 38400, BIN is cycled through 0 for 1
                // s back to 17 and the routine waits for SYSSTART. PrepModemBd has already left
                // the port at 38400.
                if (!PrepModemBd(38400, 115200, 38400))
                {
                    MonitorPrint("\r\n==========\r\nČekám na zapnutí modemu");

                    BINNastav(0);
                    wait.s(1);
                    BINNastav(17);
                    ModemAnswer(usbC0, usbC0, "", SYSSTART, repeatWakeup);
                }

                // VlozSIM(true) throws when no SIM answer comes, which ends PROG_MODEM before the
                // file is sent.
                VlozSIM(true);

                MonitorPrint("\r\n==========\r\nzápis ze souboru");
                foreach (var line in File.ReadAllLines(path))
                {
                    // Before the line that matches CGATT, if the last response kept in help does
                    // not match PBREADY, an empty command is sent and PBREADY is awaited.
                    if (MyArray.CompareString(line, CGATT))
                    if (!MyArray.CompareString(help, PBREADY))
                    {
                        MonitorPrint("\r\n==========\r\nČekám " + PBREADY);
                        ModemAnswer(usbC0, usbC0, "", PBREADY, repeatWakeup);
                    }
                    // Each file line is sent with OK expected and up to repeatRead tries, and help
                    // is overwritten by each response. problemLine keeps only the last failing
                    // line, and any failure makes the stored result ERR.
                    if (!ModemAnswer(usbC0, usbC0, line, OK, ref help, repeatRead, 1000)) problemLine = line;
                }

                frm.Uloz_do_table(testName, string.IsNullOrEmpty(problemLine) ? "OK" : "ERR(zápis ze souboru " + problemLine + " na 38400Bd)");

                MonitorPrint("\r\n==========\r\nčtení IMEI");
                if (ModemAnswer(usbC0, usbC0, IMEI, OK, ref help, repeatRead, 1000))
                {
                    // OnlyDigitLine extracts the digits from the response. The IMEI is passed to
                    // DB.DeleteInsertIMEI together with the text of txtVyrC.
                    IMEImod = OnlyDigitLine(help);

                    DB.DeleteInsertIMEI(IMEImod, frm.txtVyrC.Text);
                    MonitorPrint("\r\n==========\r\nIMEI: " + IMEImod + "\r\npro VYR_C: " + frm.txtVyrC.Text + "\r\nzapsán do tabulky dbo.IMEI\r\n==========");
                }
                frm.Uloz_do_table("IMEI", !string.IsNullOrEmpty(IMEImod) ? IMEImod : "ERR (čtení IMEI na 38400Bd)");

                MonitorPrint("\r\n==========\r\nčtení VER FW");
                // Here VERSION is the expected answer and repeatWakeup tries are used. The
                // REVISION line is taken and its prefix removed.
                if (ModemAnswer(usbC0, usbC0, FW, VERSION, ref help, repeatWakeup, 1000))
                {
                    VERmod = FindLine(help, REVISION).Replace(REVISION, "").Trim();
                }
                frm.Uloz_do_table("VER_SW_MODEM", !string.IsNullOrEmpty(VERmod) ? VERmod : "ERR (čtení VER FW na 38400Bd)");

                // Signals are disconnected only when the routine runs to its end. An exception
                // earlier leaves supply and routing as they were set.
                OdpojSignal();
            } 
        }    
    }    
}
