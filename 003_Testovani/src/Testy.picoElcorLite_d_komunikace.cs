/*
 * Runs one board's production test sequence and records each measured parameter in the form's
 * grid. Parametry picks the grid rows to test and opens the tester and two USB serial channels. It
 * then sends each parameter name to a routine that drives the tester the same way each time:
 * output bits (BINNastav), supply voltage (ZNastav), signal routing (MUXNastav, DMUXNastav) and
 * meter selection (MNastav). Only then does the routine read a value and store it with
 * frm.Uloz_do_table. The modem routines first bring the modem to 38400 Bd through PrepModemBd. One
 * routine usually fills a whole group of rows, often writing a single reading into both the _MIN
 * and _MAX rows.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Usb;
using GenDB;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class picoElcorLite_d_komunikace
        {
            public static void Parametry()
            {
                // The grid's DataSource is taken as the DataTable of test parameters; the row
                // selection and the skip check below both depend on it.
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is hidden, an empty filter makes Select return every
                    // row, so all parameters are tested; when it is visible, only the rows marked
                    // 1 are tested.
                    DataRow[] dr = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : string.Empty);
                    // Returning here is still inside the try, so Tester_Close in the finally block
                    // runs even though nothing was measured.
                    if (dr == null || dr.Length.Equals(0)) return;

                    Tester_Open("PPZ253", 10);

                    // Both modem channels start at 115200 Bd; PrepModemBd later retunes them to
                    // whatever rate the modem answers on.
                    usbC0.Open_Desc("PPZ148C0", 115200);
                    usbC1.Open_Desc("PPZ148C1", 115200);

                    foreach (DataRow r in dr)
                    {
                        string parametr = r["PARAMETR"].ToString();//identifikátor testu
                        // Rows with an empty name are skipped, and so are rows for which Namereno
                        // already returns a value. That is why a group works: the first row of a
                        // group runs a routine that stores every row of the group, and its
                        // siblings are then passed over instead of running the routine again.
                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr))) continue;//byl již změřen -> nebude se dál měřit
                        frm.Blikej_gridem(parametr);
                        // Several case labels share one routine because that routine measures and
                        // stores the whole group in one pass; a name missing from this switch
                        // falls into default and is silently left unmeasured.
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "IKL_OFF_MIN":
                            case "IKL_OFF_MAX":
                                IKL_OFF();
                                break;
                            case "PROG_MODEM":
                            case "IMEI":
                                PROG_MODEM();
                                break;
                            case "VER_SW_MODEM":
                                VER_SW_MODEM();
                                break;
                            case "IVST_1.8_MIN":
                            case "IVST_1.8_MAX":
                            case "IVST_3.7_MIN":
                            case "IVST_3.7_MAX":
                                IVST();
                                break;
                            case "UNAP38_1.8_MIN":
                            case "UNAP38_1.8_MAX":
                            case "UNAP38_3.7_MIN":
                            case "UNAP38_3.7_MAX":
                                UNAP38();
                                break;
                            case "UNAP38_J10_3.6_ON_MIN":
                            case "UNAP38_J10_3.6_ON_MAX":
                            case "UNAP38_J10_3.6_OFF":
                                UNAP38_J10_ON_OFF();
                                break;
                            case "UNAP38_J31_3.6_ON_MIN":
                            case "UNAP38_J31_3.6_ON_MAX":
                            case "UNAP38_J31_3.6_OFF":
                                UNAP38_J31_ON_OFF();
                                break;
                            case "I_LIM_MIN":
                            case "I_LIM_MAX":
                            case "UMP28_ILIM_MIN":
                            case "UMP28_ILIM_MAX":
                            case "UMP3_ILIM_MIN":
                            case "UMP3_ILIM_MAX":
                            case "UMP4_ILIM_MIN":
                            case "UMP4_ILIM_MAX":
                            case "dUMP1_MP4":
                                U_I_LIM();
                                break;
                            case "IVST_2_MIN":
                            case "IVST_2_MAX":
                            case "UNAP38_2_MIN":
                            case "UNAP38_2_MAX":
                            case "IVST_3.6_MIN":
                            case "IVST_3.6_MAX":
                            case "UNAP38_3.6_MIN":
                            case "UNAP38_3.6_MAX":
                                IVST1();
                                break;
                            case "UNAP38_3":
                            case "UNAP38_4":
                            case "UNAP38_01":
                            case "IVST_K1_MIN":
                            case "IVST_K1_MAX":
                                UNAP_38_1();
                                break;
                            case "UNAP38_3_2":
                            case "UNAP38_4_2":
                            case "UNAP38_01_2":
                            case "IVST_K2_MIN":
                            case "IVST_K2_MAX":
                                UNAP_38_2();
                                break;
                            case "dU_2_MIN":
                            case "dU_2_MAX":
                            case "dU_3.7_MIN":
                            case "dU_3.7_MAX":
                                dU();
                                break;
                            case "SIM_VCC_MIN":
                            case "SIM_VCC_MAX":
                                SIM_VCC();
                                break;
                            case "I_J30":
                            case "U_J30_MIN":
                            case "U_J30_MAX":
                                I_U_J30();
                                break;
                            case "U_MP12_MIN":
                            case "U_MP12_MAX":
                            case "R48_MIN":
                            case "R48_MAX":
                                U_R_MP12();
                                break;
                            case "U_MP2_OFF":
                            case "U_MP2_ON_MIN":
                            case "U_MP2_ON_MAX":
                                U_MP2_OFF_ON();
                                break;
                            case "U_J33_OFF_MIN":
                            case "U_J33_OFF_MAX":
                            case "U_J33_ON_MIN":
                            case "U_J33_ON_MAX":
                                U_J33_OFF_ON();
                                break;
                            case "U_J3_OFF_MIN":
                            case "U_J3_OFF_MAX":
                            case "U_J3_ON_MIN":
                            case "U_J3_ON_MAX":
                                U_J3_OFF_ON();
                                break;
                            case "TXD_MOD->TX_RX_MOD_SERV":
                                TXD_MOD_TX_RX_MOD_SERV();
                                break;
                            case "RXD_MOD_SERV->TX_RX_MOD_SERV":
                                RXD_MOD_SERV_TX_RX_MOD_SERV();
                                break;
                            case "MODEM_RXTX_4800":
                            case "MODEM_RXTX_38400":
                                MODEM_RXTX();
                                break;
                            case "IVST_3.3_RUN_MIN":
                            case "IVST_3.3_RUN_MAX":
                            case "IVST_3.3_SLEEP_MIN":
                            case "IVST_3.3_SLEEP_MAX":
                                IVST2();
                                break;
                            default:
                                break;
                        }
                    }
                }
                finally
                {
                    // Runs whether the loop finishes, returns early or a routine throws (for
                    // example a missing SIM or a failed baud switch), so the tester is always
                    // released.
                    Tester_Close();
                }
            }



            //-------------------
            static void VlozSIM(bool exception)
            {
                double Ract = 0;
                bool tocurent = false;
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.POJEHLICEB, MUX3.OFF, MUX4.OFF, MUX5.OFF, MUX6.KOND_OZIV_C2, MUX7.KOND_32x330n);
                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                MNastav(MERVST.MP14_2_POJEHLICEB, 0);
                MCti(out Ract);
                // A reading below 20 counts as a card present, which matches the 20 Ohm limit in
                // the exception text below.
                tocurent = (Ract < 20);

                if (!tocurent)
                {
                    DB.Zahraj(DB.TypHlasky.VlozSIM);
                    frm.textBoxResult.Text = "Vložte SIM kartu do jehlového pole";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.VlozSIM);
                    MonitorPrint("\r\nČekám na vložení SIM karty");

                    // The countdown runs from 25 to 1, about one second per pass, and prints the
                    // remaining count to the monitor.
                    for (int i = 25; i > 0; i--)
                    {
                        frm.DotazStopTest();
                        frm.CyklujImage("SIM1.jpg", "SIM2.jpg");

                        MCti(out Ract);
                        tocurent = (Ract < 20);
                        if (tocurent)//kontrola proudu je aktuální
                        {
                            // A card is accepted only if a second reading, taken 500 ms after the
                            // first, is also below 20, so a single brief contact while inserting
                            // does not end the wait.
                            wait.ms(500);
                            MCti(out Ract);
                            tocurent = (Ract < 20);//opakovaná kontrola proudu
                            if (tocurent)
                            {
                                DB.Zahraj(DB.TypHlasky.VlozenoSIM);
                                break;
                            }
                        }
                        MonitorPrint(i.ToString("0") + " ");
                        wait.ms(1000);
                    }
                    frm.textBoxResult.Text = string.Empty;
                }
                // The picture is hidden on both paths, whether the card was found at once or after
                // prompting.
                frm.pictureBoxVysledek.Visible = false;
                // The non-short-circuit & gives the same result as && here; the method throws only
                // when the card was still not detected and the caller asked for an exception.
                if (!tocurent & exception) throw new Exception("Nebyla vložena SIM karta(Rkont>20Ohm");
            }
            //-------------------------------
            static void NapajeniKalibrovane(double U, bool zatez)
            {
                MUXNastav(MUX0.OFF, MUX1.OFF, zatez ? MUX2.POJEHLICEA : MUX2.OFF, MUX3.RMPR_U_KALIBR, MUX4.RPODPUR, MUX5.RPODPUR, MUX6.KOND_OZIV_C2, MUX7.OFF);
                DMUXNastav(0, 0, 0, 3, 0, 6, 2, 0);
                MNastav(MERVST.MP13_2_C2, 0);
                ZNastav(U, 0);
                wait.ms(1000);
                double Ustart;
                MCti(out Ustart);
                // A one-step linear correction: it assumes the drop stays the same after the set
                // point is raised, and no second reading checks it.
                Ustart = U + (U - Ustart);
                ZNastav(Ustart, 0);
            }
            //-------------------------------
            static bool PrepModemBd(USB usb1, USB usb2, uint pozadovaneBd, params uint[] rychlostiBd)
            {
                // The modem is switched on and fed 3.6 V before any AT traffic; the routines below
                // switch it off again with other BINNastav patterns.
                BINNastav(0x0882);//ON/OFF=on
                ZNastav(3.6, 0);

                MUXNastav(MUX0.C1_napajeni, MUX1.OFF, MUX2.POJEHLICEA, MUX3.OFF, MUX4.OFF, MUX5.KOND_OZIV_C1, MUX6.KOND_OZIV_C2, MUX7.KOND_32x330n);
                DMUXNastav(0, 0, 2, 0, 0, 6, 0, 0);

                for (int i = 0; i < rychlostiBd.Length; i++)
                {
                    // Host and modem must use the same rate, so both channels are retuned together
                    // before each attempt.
                    usb1.SetBaud(rychlostiBd[i]);
                    usb2.SetBaud(rychlostiBd[i]);

                    MonitorPrint("\r\n==========\r\npřepínám na " + pozadovaneBd.ToString());//info do monitoru
                    if (ModemAnswer(usb1, usb2, ATBAUD + pozadovaneBd.ToString(), OK, repeatRead))
                    {
                        // If the modem already answered at the requested rate, nothing changed, so
                        // the method returns without sending ATW.
                        if (rychlostiBd[i].Equals(pozadovaneBd)) return true;//baudrate je již correct
                        // After the modem accepts the new rate it listens at that rate, so both
                        // host ports must follow before the save command is sent.
                        usb1.SetBaud(pozadovaneBd);
                        usb2.SetBaud(pozadovaneBd);

                        MonitorPrint("\r\n==========\r\nuložení konfigurace");//info do monitoru
                        // If the save is not confirmed, the loop goes on to the next rate in the
                        // list rather than failing at once.
                        if (ModemAnswer(usb1, usb2, ATW, OK, repeatRead)) return true;//uloží konfiguraci
                    }
                }
                return false;
            }
            //-------------------------------
            static void WriteATprikaz(string prikazAT, string potvrzeni, uint pozadovaneBd,  params uint[] rychlostiBd)
            {
                if (!PrepModemBd(usbC0, usbC1, pozadovaneBd, rychlostiBd)) throw new Exception("Nepodařilo se přepnout modem na " + pozadovaneBd.ToString() + "Bd");
                
                MonitorPrint("\r\n==========\r\nzápis AT příkazu");
                if (!ModemAnswer(usbC0, usbC1, prikazAT, potvrzeni, repeatRead)) throw new Exception("AT příkaz nepotvrzen " + potvrzeni.Trim()); 
            }
            
            //--------test I_OFFM----------//
            static void IKL_OFF()
            {
                string TestName = "IKL_OFF_MIN";
                double I_OFF = 0;

                BINNastav(0x0002);//ON/OFF=off
                ZNastav(3.7, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.KOND_UST, MUX5.OFF, MUX6.OFF, MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.MP14_2, 0);

                // The fixed 4 s wait comes before averaging starts, in addition to the settling
                // handled inside CekejNaIntervalPrumerMin.
                wait.ms(4000);
                CekejNaIntervalPrumerMin(TestName, out I_OFF, 3, 100, 5000, 300);
                // Math.Abs removes the sign of the meter reading, so the stored value is the same
                // whichever way the current flows.
                frm.Uloz_do_table(TestName, Math.Abs(I_OFF).ToString(), 3);
                frm.Uloz_do_table("IKL_OFF_MAX", Math.Abs(I_OFF).ToString(), 3);

            }
            //------test PROG_MODEM-------//
            static void PROG_MODEM()
            {
                string TestName = "PROG_MODEM";
                string ModemErr = string.Empty;
                string odpoved = string.Empty;
                string imei = string.Empty;

                // Passing true makes a missing SIM card throw, which aborts the whole routine
                // before any file or modem access.
                VlozSIM(true);

                // PATH is appended to the startup directory by plain string concatenation, not
                // Path.Combine, so the cell has to supply its own leading separator.
                string filename = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                if (!File.Exists(filename)) throw new Exception("(!File.Exists(" + filename + "))");

                if (!PrepModemBd(usbC0, usbC1, 38400, new uint[] { 38400, 115200, 4800 })) 
                    throw new Exception("Nepodařilo se přepnout modem na 38400Bd");

                MonitorPrint("\r\n==========\r\nzápis ze souboru"); 
                string[] ATprikazy = File.ReadAllLines(filename);
                foreach (string ATprikaz in ATprikazy)
                    if (!ModemAnswer(usbC0, usbC1, ATprikaz, OK, repeatWakeup)) { ModemErr = "(zápis ze souboru " + ATprikaz + " na 38400Bd)"; break; }
                frm.Uloz_do_table(TestName, string.IsNullOrEmpty(ModemErr) ? "OK" : "ERR" + ModemErr);
                // The IMEI is read only after a fully successful load; if the load failed, the
                // IMEI row is not written by this routine.
                if (string.IsNullOrEmpty(ModemErr))
                {
                    MonitorPrint("\r\n==========\r\nčtení IMEI");
                    if (ModemAnswer(usbC0, usbC1, IMEI, OK, ref odpoved, repeatRead, 1000))
                    {
                        // OnlyDigitLine takes the digits-only line out of the modem's reply; an
                        // empty result leads to the ERR text stored below.
                        imei = OnlyDigitLine(odpoved);
                        // The IMEI is written to the database before the grid row is stored, keyed
                        // by the serial number typed in the form.
                        DB.DeleteInsertIMEI(imei, frm.txtVyrC.Text);
                        MonitorPrint("\r\n==========\r\nIMEI: " + imei + "\r\npro VYR_C: " + frm.txtVyrC.Text + "\r\nzapsán do tabulky dbo.IMEI\r\n==========");
                    }
                    frm.Uloz_do_table("IMEI", !string.IsNullOrEmpty(imei) ? imei : "ERR (čtení IMEI na 38400Bd)");
                }

                // Removes the supply to end the session and waits 300 ms, but only when no
                // exception was thrown earlier in the routine.
                ZNastav(0, 0);
                wait.ms(300);
            }
            //------test VER_SW_MODEM-------//

            static void VER_SW_MODEM()
            {
                string TestName = "VER_SW_MODEM";
                string FWver = string.Empty;
                string odpoved = string.Empty;

                if (!PrepModemBd(usbC0, usbC1, 38400, new uint[] { 38400, 115200, 4800 }))
                    throw new Exception("Nepodařilo se přepnout modem na 38400Bd");

                MonitorPrint("\r\n==========\r\nčtení VER FW");
                if (ModemAnswer(usbC0, usbC1, FW, OK, ref odpoved, repeatRead, 1000))
                {
                    // Finds the reply line that contains the REVISION marker and keeps only the
                    // text after the marker is removed.
                    FWver = FindLine(odpoved, REVISION).Replace(REVISION, "").Trim();
                }

                frm.Uloz_do_table(TestName, !string.IsNullOrEmpty(FWver) ? FWver : "ERR (čtení VER FW na 38400Bd)");
            }
            //------test IVST-------//
            static void IVST()
            {
                string TestName = "IVST_1.8_MIN";
                double I = 0;

                //modem SYSHALT
                WriteATprikaz(SYSHALT, OK_SYSHALT, 38400, new uint[] { 38400, 115200, 4800 });

                // The halt command has to go first, while the modem is still powered and
                // responding, because this bit pattern switches it off.
                BINNastav(0x0802);//ON/OFF=off
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.RPODPUR, MUX5.OFF, MUX6.OFF, MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.MP14_2, 0);

                ZNastav(1.8, 0);
                CekejNaIntervalPrumerMin(TestName, out I, 3, 100, 5000, 300);
                frm.Uloz_do_table(TestName, I.ToString(), 3);
                frm.Uloz_do_table("IVST_1.8_MAX", I.ToString(), 3);

                TestName = "IVST_3.7_MIN";
                // Only the supply changes for the second point; the routing and meter from above
                // are reused.
                ZNastav(3.7, 0);
                CekejNaIntervalPrumerMin(TestName, out I, 3, 100, 5000, 300);
                frm.Uloz_do_table(TestName, I.ToString(), 3);
                frm.Uloz_do_table("IVST_3.7_MAX", I.ToString(), 3);
            }
            //------test UNAP38-------//
            static void UNAP38()
            {
                string TestName = "UNAP38_1.8_MIN";
                double I = 0;

                BINNastav(0x0802);//ON/OFF=off
                ZNastav(1.8, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.RMPR_U_KALIBR, MUX4.OFF, MUX5.OFF, MUX6.KOND_OZIV_C2, MUX7.OFF);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);
                MNastav(MERVST.MP13_2_C2, 0);

                CekejNaIntervalPrumerMin(TestName, out I, 3, 100, 5000, 300);
                frm.Uloz_do_table(TestName, I.ToString(), 3);
                frm.Uloz_do_table("UNAP38_1.8_MAX", I.ToString(), 3);

                TestName = "UNAP38_3.7_MIN";
                ZNastav(3.7, 0);
                CekejNaIntervalPrumerMin(TestName, out I, 3, 100, 5000, 300);
                frm.Uloz_do_table(TestName, I.ToString(), 3);
                frm.Uloz_do_table("UNAP38_3.7_MAX", I.ToString(), 3);
            }
            //------test UNAP38_J10_ON_OFF-------//
            static void UNAP38_J10_ON_OFF()
            {
                string TestName = "UNAP38_J10_3.6_ON_MIN";
                double I = 0;

                BINNastav(0x0802);//ON/OFF=off
                ZNastav(3.6, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.RMPR_U_KALIBR, MUX4.OFF, MUX5.OFF, MUX6.KOND_OZIV_C2, MUX7.OFF);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);
                MNastav(MERVST.MP13_2_C2, 0);

                CekejNaIntervalPrumerMin(TestName, out I, 3, 100, 5000, 300);
                frm.Uloz_do_table(TestName, I.ToString(), 3);
                frm.Uloz_do_table("UNAP38_J10_3.6_ON_MAX", I.ToString(), 3);

                TestName = "UNAP38_J10_3.6_OFF";
                // 0x0842 differs from 0x0802 only in bit 0x0040; routing, meter and supply stay as
                // set above.
                BINNastav(0x0842);
                CekejNaHodnotu(TestName, out I, 3, 100, 5000, 300);
                frm.Uloz_do_table(TestName, I.ToString(), 3);
            }
            //-------test UNAP38_J31_ON_OFF-------//
            static void UNAP38_J31_ON_OFF()
            {
                string TestName = "UNAP38_J31_3.6_ON_MIN";
                double I = 0;

                BINNastav(0x0802);//ON/OFF=off
                ZNastav(3.6, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.RMPR_U_KALIBR, MUX4.OFF, MUX5.OFF, MUX6.KOND_OZIV_C2, MUX7.OFF);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);
                MNastav(MERVST.MP13_2_C2, 0);


                CekejNaIntervalPrumerMin(TestName, out I, 3, 100, 5000, 300);
                frm.Uloz_do_table(TestName, I.ToString(), 3);
                frm.Uloz_do_table("UNAP38_J31_3.6_ON_MAX", I.ToString(), 3);

                TestName = "UNAP38_J31_3.6_OFF";
                BINNastav(0x0842);
                CekejNaHodnotu(TestName, out I, 3, 100, 5000, 300);
                frm.Uloz_do_table(TestName, I.ToString(), 3);
            }
            //-------test U_I_LIM-------//
            static void U_I_LIM()
            {
                double I = 0;
                double U4;
                double Ustart;

                string TestName = "I_LIM_MIN";
                BINNastav(0x0802);//ON/OFF=off
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.POJEHLICEA, MUX3.RMPR_U_KALIBR, MUX4.OFF, MUX5.OFF, MUX6.KOND_OZIV_C2, MUX7.OFF);
                DMUXNastav(0, 0, 0, 3, 0, 0, 2, 0);
                MNastav(MERVST.MP13_2_C2, 0);
                ZNastav(2.5, 0);
                // The 2.1 and 2.3 passed here lie below the 2.5 V set point, so the board is
                // waited on until the measured voltage settles in that window; the 10000 value
                // bounds the wait.
                CekejNaInterval(out U4, 2.1, 2.3, 500, 10000);

                wait.ms(5000);
                MCti(out U4);
                // KalibraceU turns the 2.5 V target and the measured U4 into a corrected set
                // point.
                Ustart = KalibraceU(2.5, U4, 1);//přepočítaná hodnota

                ZNastav(Ustart, 0);
                wait.ms(200);
                // This reading of U4 at the corrected set point is the value used later in
                // dUMP1_MP4.
                MCti(out U4);

                // The meter is switched from voltage to current only after the supply is
                // corrected, so I_LIM is measured at the calibrated voltage.
                MNastav(MERVST.MP14_2, 0);
                wait.ms(200);
                CekejNaIntervalPrumerMin(TestName, out I, 3, 100, 5000, 300);
                frm.Uloz_do_table(TestName, I.ToString(), 3);

                frm.Uloz_do_table("I_LIM_MAX", I.ToString(), 3);

                TestName = "UMP28_ILIM_MIN";
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.POJEHLICEA, MUX3.OFF, MUX4.OFF, MUX5.KOND_UST, MUX6.KOND_OZIV_C2, MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 1, 0, 0);
                MNastav(MERVST.MP13_2_C2, 0);
                wait.ms(200);
                CekejNaIntervalPrumerMin(TestName, out I, 3, 100, 5000, 300);
                frm.Uloz_do_table(TestName, I.ToString(), 3);
                frm.Uloz_do_table("UMP28_ILIM_MAX", I.ToString(), 3);

                TestName = "UMP3_ILIM_MIN";
                // MUX5 goes back to OFF and KOND_UST moves to MUX7. No MNastav follows, so the
                // meter stays on MP13_2_C2 as set for UMP28.
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.POJEHLICEA, MUX3.OFF, MUX4.OFF, MUX5.OFF, MUX6.KOND_OZIV_C2, MUX7.KOND_UST);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3);
                wait.ms(200);
                CekejNaIntervalPrumerMin(TestName, out I, 3, 100, 5000, 300);
                frm.Uloz_do_table(TestName, I.ToString(), 3);
                frm.Uloz_do_table("UMP3_ILIM_MAX", I.ToString(), 3);

                TestName = "UMP4_ILIM_MIN";
                // Only the DMUX7 setting changes from 3 to 6; the mux setup from UMP3 stays in
                // place.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 6);
                wait.ms(200);
                CekejNaIntervalPrumerMin(TestName, out I, 3, 100, 5000, 300);
                frm.Uloz_do_table(TestName, I.ToString(), 3);
                frm.Uloz_do_table("UMP4_ILIM_MAX", I.ToString(), 3);
                // The difference uses U4 from the calibrated step and the UMP4 reading just taken.
                // Example: U4 = 2.50 and UMP4 = 2.42 store 0.08.
                frm.Uloz_do_table("dUMP1_MP4", (U4 - I).ToString(), 3);
            }
            //------test IVST1-------//
            static void IVST1()
            {
                string TestName = "IVST_2_MIN";
                double U1;
                double Ustart;

                BINNastav(0x0802);//ON/OFF=off
                ZNastav(2.0, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.POJEHLICEA, MUX3.RMPR_U_KALIBR, MUX4.OFF, MUX5.OFF, MUX6.KOND_OZIV_C2, MUX7.OFF);
                DMUXNastav(0, 0, 7, 3, 0, 0, 2, 0);
                MNastav(MERVST.MP13_2_C2, 0);
                wait.ms(200);

                MCti(out U1);
                // The first correction comes from KalibraceU; a second, additive correction
                // follows after another reading.
                Ustart = KalibraceU(2.0, U1, 1);

                ZNastav(Ustart, 0);
                wait.ms(200);
                MCti(out U1);
                // Adds the remaining error to the set point. Example: set point 2.05 and a reading
                // of 1.98 give 2 - 1.98 + 2.05 = 2.07.
                Ustart = 2 - U1 + Ustart;

                ZNastav(Ustart, 0);
                MNastav(MERVST.MP14_2, 0);

                wait.ms(200);
                CekejNaIntervalPrumerMin(TestName, out U1, 3, 100, 5000, 300);
                frm.Uloz_do_table(TestName, U1.ToString(), 3);

                frm.Uloz_do_table("IVST_2_MAX", U1.ToString(), 3);

                TestName = "UNAP38_2_MIN";
                // Switching DMUX3 from 3 to 2 and DMUX6 to 0, together with the meter change
                // below, moves the measurement from current to the MP13_2_C2 voltage without
                // touching the supply.
                DMUXNastav(0, 0, 7, 2, 0, 0, 0, 0);
                MNastav(MERVST.MP13_2_C2, 0);

                wait.ms(200);
                CekejNaIntervalPrumerMin(TestName, out U1, 3, 100, 5000, 300);
                frm.Uloz_do_table(TestName, U1.ToString(), 3);
                frm.Uloz_do_table("UNAP38_2_MAX", U1.ToString(), 3);


                TestName = "IVST_3.6_MIN";
                // The raw 3.6 V is set first and the routing restored, so the calibration starts
                // from the nominal value and not from the corrected 2 V point.
                ZNastav(3.6, 0);

                DMUXNastav(0, 0, 7, 3, 0, 0, 2, 0);

                wait.ms(200);
                MCti(out U1);
                Ustart = KalibraceU(3.6, U1, 1);

                ZNastav(Ustart, 0);
                wait.ms(200);
                MCti(out U1);
                // The same additive correction as at 2 V, now against the 3.6 V target.
                Ustart = 3.6 - U1 + Ustart;

                ZNastav(Ustart, 0);
                MNastav(MERVST.MP14_2, 0);

                wait.ms(200);
                CekejNaIntervalPrumerMin(TestName, out U1, 3, 100, 5000, 300);
                frm.Uloz_do_table(TestName, U1.ToString(), 3);

                frm.Uloz_do_table("IVST_3.6_MAX", U1.ToString(), 3);
                TestName = "UNAP38_3.6_MIN";
                DMUXNastav(0, 0, 7, 2, 0, 0, 0, 0);
                MNastav(MERVST.MP13_2_C2, 0);

                wait.ms(200);
                CekejNaIntervalPrumerMin(TestName, out U1, 3, 100, 5000, 300);
                frm.Uloz_do_table(TestName, U1.ToString(), 3);
                frm.Uloz_do_table("UNAP38_3.6_MAX", U1.ToString(), 3);
            }
            //------test U_UNAP38_K-------//
            static void UNAP_38_1()
            {
                double I;
                BINNastav(0x0A02);//ON/OFF=off
                string TestName = "UNAP38_3";

                ZNastav(3, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.RMPR_U_KALIBR, MUX4.OFF, MUX5.OFF, MUX6.KOND_OZIV_C2, MUX7.OFF);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);
                MNastav(MERVST.MP13_2_C2, 0);
                wait.ms(200);
                // The first reading is given 200 and 1000 instead of the 100 and 300 used for
                // every other point, which gives the first reading different timing.
                CekejNaHodnotu(TestName, out I, 3, 200, 5000, 1000);
                frm.Uloz_do_table(TestName, I.ToString(), 3);

                TestName = "UNAP38_4";
                // 0x0A12 adds bit 0x0010 to 0x0A02 and 0x0A22 below uses 0x0020 instead; each
                // reading follows a change of output bits only.
                BINNastav(0x0A12);
                wait.ms(200);

                CekejNaHodnotu(TestName, out I, 3, 100, 5000, 300);
                frm.Uloz_do_table(TestName, I.ToString(), 3);

                TestName = "UNAP38_01";
                BINNastav(0x0A22);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.POJEHLICEA, MUX3.RMPR_U_KALIBR, MUX4.RPODPUR, MUX5.RPODPUR, MUX6.KOND_OZIV_C2, MUX7.OFF);
                DMUXNastav(0, 0, 7, 2, 0, 0, 0, 0);


                wait.ms(200);
                CekejNaHodnotu(TestName, out I, 3, 100, 5000, 300);
                frm.Uloz_do_table(TestName, I.ToString(), 3);

                TestName = "IVST_K1_MIN";
                // Needle array A and the support resistors are disconnected again before the meter
                // moves to MP14_2 for the current measurement.
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.RMPR_U_KALIBR, MUX4.OFF, MUX5.OFF, MUX6.KOND_OZIV_C2, MUX7.OFF);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);
                MNastav(MERVST.MP14_2, 0);

                wait.ms(200);
                CekejNaIntervalPrumerMin(TestName, out I, 3, 100, 5000, 300);
                frm.Uloz_do_table(TestName, I.ToString(), 3);
                frm.Uloz_do_table("IVST_K1_MAX", I.ToString(), 3);
            }
        }
    }
}
