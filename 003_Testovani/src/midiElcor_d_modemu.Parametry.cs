/*
 * Measures a modem board on a tester and stores each result in the form's result table. Parametry
 * opens the tester and the usbC0 link, walks the selected grid rows and hands each parameter name
 * to a measurement method. Each method sets the supply, the MUX/DMUX routing and the meter mode
 * through Testy, then waits for or averages a reading and writes it with frm.Uloz_do_table. Steps
 * that talk to the modem first run PrepModemBd to bring it to a known baud rate and then exchange
 * commands through ModemAnswer. The tester is closed in a finally block however the run ends.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Usb;
using System.Linq;
using GenDB;

namespace Testovani
{
    //PM68i farta
    //podfarty -> MIDI, DMIDI
    internal static partial class Testy
    {
        public static partial class midiElcor_d_GSM_A
        {
            //karta PPZ148D -> Test
            private static long takt_ms = 100;
            /// <summary>
            /// Together with takt_ms and mer_ms, these values are passed in the same argument
            /// positions to every CekejNaIntervalPrumerMin and CekejNaHodnotu call in the methods
            /// below, and the first two also go to CekejNaInterval, so changing one field changes
            /// all of those waits at once.
            /// </summary>
            private static long timeOut_ms = 4000;
            private static long mer_ms = 100;

            //karta PPZ148D -> Napajeni
            #region private static void U_dU_I_JBZ()
            private static void U_dU_I_JBZ()
            {
                // Each block below picks a parameter name, reroutes DMUX (and MUX only where it
                // changes) and takes one value. It stores that value under both the _MIN name and
                // the _MAX name produced by Replace; for example "dU_MP26-30_JBZ_MIN" is also
                // stored as "dU_MP26-30_JBZ_MAX". Blocks without their own MUXNastav or MNastav
                // call rely on the setting left by the block before, so reordering the blocks
                // changes what is measured.
                string nameParam = "I_MP37_Z_JBZ_MIN";
                double Ux = 0;
                // Output pattern 0x00 is applied before any routing or supply change, and 0x18 is
                // applied only after the routing, meter mode and supply are all set.
                Testy.BINNastav(0x00); //vypnout vše? V základě vypínal jen od 0x04

                Testy.DMUXNastav(0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x03, 0x02);
                Testy.MUXNastav(Tester.MUX0.HZ, Tester.MUX1.HZ, Tester.MUX2.HZ, Tester.MUX3.bat, Tester.MUX4.HZ, Tester.MUX5.HZ, Tester.MUX6.ADC3, Tester.MUX7.ADC2);
                Testy.MNastav(Tester.MERVST.proud, 0);
                Testy.ZNastav(3.6, 3.6);

                Testy.BINNastav(0x18);

                // This fixed 300 ms pause is the only settling time the first reading gets,
                // because CtiPrumer averages immediately and, unlike the CekejNa calls below, does
                // not wait for a value window.
                Testy.wait.ms(300);

                Testy.CtiPrumer(out Ux, 200, 1000);
                // The averaged reading is scaled by 11.9 before storing, so the table receives the
                // scaled value and not the raw one.
                double Uadc = Ux / 11.9;
                frm.Uloz_do_table(nameParam, Uadc.ToString(), 3);
                frm.Uloz_do_table(nameParam.Replace("MIN", "MAX"), Uadc.ToString(), 3);

                nameParam = "U_MP26_JBZ1_MIN";
                Testy.DMUXNastav(0x00, 0x00, 0x00, 0x01, 0x00, 0x03, 0x01, 0x02);
                Testy.MUXNastav(Tester.MUX0.HZ, Tester.MUX1.HZ, Tester.MUX2.HZ, Tester.MUX3.bat, Tester.MUX4.HZ, Tester.MUX5.ADC3, Tester.MUX6.ADC2, Tester.MUX7.HZ);
                Testy.MNastav(Tester.MERVST.proud, 0);
                // From here on, each value comes from CekejNaIntervalPrumerMin with the class
                // timing fields, and its parameter name is passed along with it.
                Testy.CekejNaIntervalPrumerMin(nameParam, out Ux, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(nameParam, Ux.ToString(), 3);
                frm.Uloz_do_table(nameParam.Replace("MIN", "MAX"), Ux.ToString(), 3);

                nameParam = "dU_MP26-30_JBZ_MIN";
                Testy.DMUXNastav(0x00, 0x00, 0x00, 0x01, 0x03, 0x03, 0x00, 0x00);
                Testy.MUXNastav(Tester.MUX0.HZ, Tester.MUX1.HZ, Tester.MUX2.HZ, Tester.MUX3.bat, Tester.MUX4.ADC2, Tester.MUX5.ADC3, Tester.MUX6.HZ, Tester.MUX7.HZ);
                Testy.CekejNaIntervalPrumerMin(nameParam, out Ux, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(nameParam, Ux.ToString(), 3);
                frm.Uloz_do_table(nameParam.Replace("MIN", "MAX"), Ux.ToString(), 3);

                nameParam = "dU_MP32-34_JBZ_MIN";
                Testy.DMUXNastav(0x00, 0x00, 0x00, 0x01, 0x04, 0x04, 0x00, 0x00);
                // Only the DMUX channels change here; the MUX routing and meter mode from the
                // previous block stay in force.
                Testy.CekejNaIntervalPrumerMin(nameParam, out Ux, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(nameParam, Ux.ToString(), 3);
                frm.Uloz_do_table(nameParam.Replace("MIN", "MAX"), Ux.ToString(), 3);

                nameParam = "dU_MP35-23_JBZ_MIN";
                Testy.DMUXNastav(0x00, 0x00, 0x00, 0x01, 0x02, 0x05, 0x00, 0x00);
                Testy.CekejNaIntervalPrumerMin(nameParam, out Ux, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(nameParam, Ux.ToString(), 3);
                frm.Uloz_do_table(nameParam.Replace("MIN", "MAX"), Ux.ToString(), 3);

                nameParam = "dU_MP30-32_JBZ_MIN";
                Testy.DMUXNastav(0x00, 0x00, 0x00, 0x01, 0x03, 0x04, 0x00, 0x00);
                // MUX4 and MUX5 swap ADC2 and ADC3 compared with the earlier dU blocks, and the
                // last two blocks keep this swapped routing.
                Testy.MUXNastav(Tester.MUX0.HZ, Tester.MUX1.HZ, Tester.MUX2.HZ, Tester.MUX3.bat, Tester.MUX4.ADC3, Tester.MUX5.ADC2, Tester.MUX6.HZ, Tester.MUX7.HZ);
                Testy.CekejNaIntervalPrumerMin(nameParam, out Ux, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(nameParam, Ux.ToString(), 3);
                frm.Uloz_do_table(nameParam.Replace("MIN", "MAX"), Ux.ToString(), 3);

                nameParam = "dU_MP34-35_JBZ_MIN";
                Testy.DMUXNastav(0x00, 0x00, 0x00, 0x01, 0x04, 0x05, 0x00, 0x00);
                Testy.CekejNaIntervalPrumerMin(nameParam, out Ux, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(nameParam, Ux.ToString(), 3);
                frm.Uloz_do_table(nameParam.Replace("MIN", "MAX"), Ux.ToString(), 3);
            }
            #endregion

            #region private static void U_MP41()
            /// <summary>
            /// Reads the same point twice from one routing, first with the supply set to 2.0 and
            /// then to 3.3, and stores the results as U_MP41_OFF and U_MP41_ON. Only the supply
            /// call changes between the two reads.
            /// </summary>
            private static void U_MP41()
            {
                string nameParam = "U_MP41_OFF";
                double U = 0;
                // Outputs, DMUX and MUX are all reset and rerouted before BINNastav(0x30), so the
                // pattern is applied to a known routing.
                Testy.BINNastav(0x00);
                Testy.DMUXNastav(0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00);
                Testy.MUXNastav(Tester.MUX0.HZ, Tester.MUX1.HZ, Tester.MUX2.HZ, Tester.MUX3.HZ, Tester.MUX4.HZ, Tester.MUX5.HZ, Tester.MUX6.ADC2, Tester.MUX7.ADC3);
                Testy.MNastav(Tester.MERVST.proud, 0);

                Testy.BINNastav(0x30);
                Testy.ZNastav(2.0, 3.6);
                Testy.CekejNaHodnotu(nameParam, out U, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(nameParam, U.ToString(), 3);
                nameParam = "U_MP41_ON";
                Testy.ZNastav(3.3, 3.6);
                Testy.CekejNaHodnotu(nameParam, out U, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(nameParam, U.ToString(), 3);
            }
            #endregion

            #region private static void R52()
            /// <summary>
            /// Derives R52 as the ratio of two readings. Ux52 is taken in resistance mode and must
            /// settle between -0.0002 and -0.00005; Ux22 is taken in current mode with MUX3 on Rut
            /// and must settle between 3 and 3.6. For example, 3.3 / -0.0001 gives 33000. Both
            /// waits use the class step and timeout, and the single ratio is stored as both MIN and
            /// MAX.
            /// </summary>
            private static void R52()
            {
                string nameParam = "R52_MIN";
                double R, Ux52, Ux22;
                R = 0;
                Ux52 = 0;
                Ux22 = 0;

                Testy.BINNastav(0x02);
                Testy.DMUXNastav(0x00, 0x00, 0x00, 0x02, 0x00, 0x00, 0x00, 0x00);
                Testy.MUXNastav(Tester.MUX0.HZ, Tester.MUX1.HZ, Tester.MUX2.HZ, Tester.MUX3.HZ, Tester.MUX4.HZ, Tester.MUX5.HZ, Tester.MUX6.ADC4, Tester.MUX7.ADC2);
                Testy.MNastav(Tester.MERVST.odpor, 0);
                Testy.ZNastav(2, 3.6);
                Testy.CekejNaInterval(out Ux52, -0.0002, -0.00005, takt_ms, timeOut_ms);

                Testy.MUXNastav(Tester.MUX0.HZ, Tester.MUX1.HZ, Tester.MUX2.HZ, Tester.MUX3.Rut, Tester.MUX4.HZ, Tester.MUX5.HZ, Tester.MUX6.ADC4, Tester.MUX7.ADC2);
                Testy.MNastav(Tester.MERVST.proud, 0);
                Testy.CekejNaInterval(out Ux22, 3, 3.6, takt_ms, timeOut_ms);

                // Abs is needed because the Ux52 window is entirely negative, which makes the raw
                // quotient negative.
                R = Math.Abs(Ux22 / Ux52);
                frm.Uloz_do_table(nameParam, R.ToString(), 3);
                frm.Uloz_do_table(nameParam.Replace("MIN", "MAX"), R.ToString(), 3);
            }
            #endregion

        }

        //DPS_MODEM
        public static partial class midiElcor_d_modemu
        {

            #region public static void Parametry() -> control cyklus
            /// <summary>
            /// Test loop for the modem board. It first selects rows, then opens the tester in the
            /// mode chosen by checkBoxProgModem and opens usbC0, and then runs one measurement
            /// method per pending parameter. An exception from any method ends the whole loop, and
            /// the finally block still closes the tester.
            /// </summary>
            public static void Parametry()
            {
                // The grid's DataSource must be a DataTable, because the cast throws otherwise.
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    //omezený výběr
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Select with an empty filter returns every row, so when the TESTUJ column is
                    // hidden all rows are tested. When nothing is selected the method returns
                    // before opening anything, although the finally block still calls
                    // Tester_Close.
                    if (rows == null || rows.Length.Equals(0)) return;

                    // The same checkbox also changes the supply setup in PrepModemBd and skips the
                    // SIM check and file programming in PROG_MODEM.
                    if (frm.checkBoxProgModem.Checked)
                        Tester_Open_only();
                    else Tester_Open("PPZ202", 10);
                    // usbC0 is opened once here at 115200 and shared by every modem step;
                    // PrepModemBd later changes its baud with SetBaud.
                    usbC0.Open_Desc("PPZ148C0", 115200);

                    foreach (DataRow row in rows)
                    {
                        string PopParam = row["PARAMETR"].ToString();
                        // Rows with an empty name are skipped, and so are rows for which Namereno
                        // returns a non-empty value. Several names share one method that writes
                        // all of them, so a later row of the same group is skipped once Namereno
                        // returns its stored value.
                        if (String.IsNullOrEmpty(PopParam) || !String.IsNullOrEmpty(Namereno(PopParam))) continue;

                            frm.Blikej_gridem(PopParam);

                            // The switch has no default branch, so a name not listed here is only
                            // highlighted by Blikej_gridem and then ignored.
                            switch (PopParam)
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
                                case "UMP1_MIN":
                                case "UMP1_MAX":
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
                                case "U_MP11_MIN":
                                case "U_MP11_MAX":
                                    U_MP11();
                                    break;
                                case "IZKRAT_MIN":
                                case "IZKRAT_MAX":
                                    IZKRAT();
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
                                case "dU_2.5_MIN":
                                case "dU_2.5_MAX":
                                case "dU_3.7_MIN":
                                case "dU_3.7_MAX":
                                    dU();
                                    break;
                                case "U_MP19_MIN":
                                case "U_MP19_MAX":
                                    U_MP19();
                                    break;
                                case "R_KONT":
                                    R_KONT();
                                    break;
                                case "SIM_VCC_MIN":
                                case "SIM_VCC_MAX":
                                    SIM_VCC();
                                    break;
                                case "MODEM_RXTX_4800":
                                case "MODEM_RXTX_38400":
                                    MODEM_RXTX();
                                    break;
                                case "MODEM_RXTX_9600":
                                    MODEM_RXTX_9600();
                                    break;
                                case "IVST_3.3_RUN_MIN":
                                case "IVST_3.3_RUN_MAX":
                                case "IVST_3.3_SLEEP_MIN":
                                case "IVST_3.3_SLEEP_MAX":
                                    IVST2();
                                    break;
                            }
                        
                    }
                }
                finally { Tester_Close(); }
            }
            #endregion

            #region private static void VlozSIM(bool exception)
            /// <summary>
            /// Checks the SIM contact through a resistance reading in dload mode, where a value
            /// under 20 counts as inserted. If the first reading fails, it prompts the operator and
            /// polls up to 25 times, about one second apart. With exception false, a missing SIM
            /// returns silently; with exception true, it throws.
            /// </summary>
            private static void VlozSIM(bool exception)
            {
                double Rut = 0;
                bool done = false;

                //test hradiel SIM
                Testy.MUXNastav(Tester.MUX0.HZ, Tester.MUX1.HZ, Tester.MUX2.ADC3, Tester.MUX3.HZ, Tester.MUX4.HZ, Tester.MUX5.HZ, Tester.MUX6.ADC2, Tester.MUX7.Rpul);
                Testy.DMUXNastav(0x00, 0x00, 0x03, 0x00, 0x00, 0x00, 0x00, 0x00);
                Testy.MNastav(Tester.MERVST.dload, 0);
                Testy.MCti(out Rut);
                done = Rut < 20;
                if (!done)
                {
                    DB.Zahraj(DB.TypHlasky.OperatorLinka);
                    frm.textBoxResult.Text = "Vložte SIM kartu do jehlového pole";

                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.OperatorLinka);
                    MonitorPrint("\r\nČekám na vložení SIM karty");
                    // A pass whose reading is under 20 is accepted only if a second reading taken
                    // 500 ms later is also under 20. A single low reading therefore does not end
                    // the wait, and the countdown goes on.
                    for (int i = 25; i > 0; i--)
                    {
                        // DotazStopTest is called once per pass, before each reading.
                        frm.DotazStopTest();
                        frm.CyklujImage("SIM1.jpg", "SIM2.jpg");
                        Testy.MCti(out Rut);
                        done = Rut < 20;
                        if (done)
                        {
                            Testy.wait.ms(500);
                            Testy.MCti(out Rut);
                            done = Rut < 20;
                            if (done)
                            {
                                DB.Zahraj(DB.TypHlasky.OK);
                                break;
                            }
                        }
                        MonitorPrint(i.ToString("0") + " ");
                        Testy.wait.ms(1000);
                    }
                    // The prompt text is cleared after the loop whether or not the SIM was found,
                    // but only on the path where a prompt was shown.
                    frm.textBoxResult.Text = string.Empty;
                }
                // The picture is hidden on every path, including when the first reading already
                // passed.
                frm.pictureBoxVysledek.Visible = false;
                if (!done & exception) throw new Exception("Nebyla vložená SIM karta(Rkont>20Ohm");
            }
            #endregion

            #region private static void NapajeniKalibrovane(double U, bool zatez)
            /// <summary>
            /// Sets the supply to U, waits one second, reads it back and then applies one
            /// correction that adds back the shortfall. For example, with U = 3.6 and a reading of
            /// 3.5, the new setpoint is 3.6 + (3.6 - 3.5) = 3.7. The correction is made once,
            /// without reading the result again.
            /// </summary>
            private static void NapajeniKalibrovane(double U, bool zatez)
            {
                Testy.MUXNastav(Tester.MUX0.HZ, Tester.MUX1.HZ, zatez ? Tester.MUX2.Rpul : Tester.MUX2.HZ, Tester.MUX3.Rut, Tester.MUX4.Rpul, Tester.MUX5.Rpul, Tester.MUX6.ADC2, Tester.MUX7.HZ);
                Testy.DMUXNastav(0x00, 0x00, 0x00, 0x03, 0x00, 0x06, 0x02, 0x00);
                Testy.MNastav(Tester.MERVST.proud, 0);
                Testy.ZNastav(U, 0);
                Testy.wait.ms(1000);
                double Ux;
                Testy.MCti(out Ux);
                Ux = U+(U-Ux);
                Testy.ZNastav(Ux, 0);
            }
            #endregion

            #region private static bool PrepModemBd(Usb.USB usb, uint pozadovaneBd, params uint[] rychlostiBd)
            /// <summary>
            /// Tries to bring the modem to pozadovaneBd by testing each rate in rychlostiBd in
            /// turn. For each rate, it sets usb to that rate and sends ATBAUD with the target rate,
            /// expecting OK. If the modem already ran at the target rate, it returns true at once.
            /// Otherwise it moves usb to the target rate and sends ATW, returning true on OK. It
            /// returns false when no rate works.
            /// </summary>
            private static bool PrepModemBd(Usb.USB usb, uint pozadovaneBd, params uint[] rychlostiBd)
            {
                // The two branches differ in supply values, MUX/DMUX routing and whether
                // BINNastav(0x02) is applied, so every caller gets this supply and routing as a
                // side effect before any modem traffic.
                if (frm.checkBoxProgModem.Checked) 
                { 
                    Testy.ZNastav(3.6, 2.8);
                    Testy.MUXNastav(Tester.MUX0.bat, Tester.MUX1.Rut, Tester.MUX2.HZ, Tester.MUX3.HZ, Tester.MUX4.HZ, Tester.MUX5.HZ, Tester.MUX6.HZ, Tester.MUX7.HZ);
                    Testy.DMUXNastav(0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00); 
                }
                else
                {
                    Testy.BINNastav(0x02);
                    Testy.ZNastav(3.6, 0);
                    Testy.MUXNastav(Tester.MUX0.bat, Tester.MUX1.Rut, Tester.MUX2.Rpul, Tester.MUX3.HZ, Tester.MUX4.Rpul, Tester.MUX5.HZ, Tester.MUX6.ADC2, Tester.MUX7.Rpul);
                    Testy.DMUXNastav(0x00, 0x00, 0x02, 0x00, 0x00, 0x00, 0x00, 0x00);
                }
                // The index is a byte, so a list of more than 255 rates would never end the loop.
                // The callers pass between two and five rates.
                for (byte i = 0; i < rychlostiBd.Length; i++)
                {
                    usb.SetBaud(rychlostiBd[i]);

                    // zmenit na požadovanou
                    MonitorPrint("\r\n==========\r\npřepínám na " + pozadovaneBd.ToString());
                    if (ModemAnswer(usb,usb,ATBAUD + pozadovaneBd.ToString(), OK, repeatWakeup))
                    {
                        // pokud je když nastartované change baudrate tak ok
                        if (rychlostiBd[i].Equals(pozadovaneBd)) return true;

                        // ulozit změněny bd
                        usb.SetBaud(pozadovaneBd);
                        MonitorPrint("\r\n==========\r\nuložení konfigurace");
                        // If ATW gets no OK, the loop goes on with the next listed rate, with the
                        // usb baud still at the target rate.
                        if (ModemAnswer(usb,usb,ATW, OK, repeatRead)) return true;
                    }
                }
                return false;
            }
            #endregion
            /// <summary>
            /// Throws if the modem cannot be brought to pozadovaneBd. After that, it sends prikazAT
            /// at that rate and throws unless the answer is OK.
            /// </summary>
            private static void WriteATprikaz(Usb.USB usb, string prikazAT, uint pozadovaneBd, params uint[] rychlostiBd)
            {
                if (!PrepModemBd(usb, pozadovaneBd, rychlostiBd)) throw new Exception("Nepodařilo se přepnout modem na " + pozadovaneBd.ToString() + "Bd");
                MonitorPrint("\r\n==========\r\nzápis AT příkazu");
                if (!ModemAnswer(usb,usb,prikazAT, OK, repeatRead)) throw new Exception("AT příkaz nepotvrzen OK");
            }
            #region private static void SysHalt()
            /// <summary>
            /// Sets the supply to zero, routes MUX2 and DMUX channel 2 as below, and waits 500 ms.
            /// It is the first half of SysHalt.
            /// </summary>
            private static void VypNapajeni()
            {
                //uvolnit modem
                Testy.ZNastav(0, 0);
                Testy.MUXNastav(Tester.MUX0.HZ, Tester.MUX1.HZ, Tester.MUX2.Rpul, Tester.MUX3.HZ, Tester.MUX4.HZ, Tester.MUX5.HZ, Tester.MUX6.HZ, Tester.MUX7.HZ);
                Testy.DMUXNastav(0x00, 0x00, 0x07, 0x00, 0x00, 0x00, 0x00, 0x00);
                wait.ms(500);
            }
            /// <summary>
            /// Removes the supply first. WriteATprikaz then calls PrepModemBd, which applies 3.6
            /// again before sending SYSHALT at 38400. The modem is therefore power-cycled before
            /// the command. The rate list holds 38400 twice, so that rate is tried twice.
            /// </summary>
            private static void SysHalt()
            {
                VypNapajeni();
                //p39 dole ... ON -> OFF v pohodě
                //DSP napajeno...není to korektni ukončeni...OS startuje..když je restart cyklický napr.
                WriteATprikaz(usbC0, SYSHALT, 38400, new uint[] { 38400, 38400 });
            }
            #endregion

            #region private static void IKL_OFF() 
            /// <summary>
            /// Sets 3.7 with the meter in ampermetr mode and applies pattern 0x02, then waits a
            /// fixed 4 s before the averaged wait (200, 5000 and 1000 here instead of the class
            /// fields). The absolute value is stored under both MIN and MAX.
            /// </summary>
            private static void IKL_OFF()
            {
                string nameParam = "IKL_OFF_MIN";
                double U = 0;

                //bat=3.7, nesepnuty IC $14, 2,8V na 104
                Testy.ZNastav(3.7, 0);
                Testy.MUXNastav(Tester.MUX0.HZ, Tester.MUX1.HZ, Tester.MUX2.HZ, Tester.MUX3.HZ, Tester.MUX4.Rut, Tester.MUX5.HZ, Tester.MUX6.HZ, Tester.MUX7.HZ);
                Testy.DMUXNastav(0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00);
                Testy.MNastav(Tester.MERVST.ampermetr, 0);
                Testy.BINNastav(0x02);

                wait.ms(4000);
                Testy.CekejNaIntervalPrumerMin(nameParam, out U, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nameParam, Math.Abs(U).ToString(), 3);
                frm.Uloz_do_table(nameParam.Replace("MIN", "MAX"), Math.Abs(U).ToString(), 3);
            }
            #endregion
            #region private static void PROG_MODEM()
            /// <summary>
            /// Programs the modem from a text file and reads the IMEI. The file path is the
            /// application start folder joined with the PATH cell of the current grid row, and a
            /// missing file throws. When checkBoxProgModem is checked, the SIM check and the file
            /// writing are skipped, but the IMEI is still read.
            /// </summary>
            private static void PROG_MODEM()
            {
                string nameParam = "PROG_MODEM";
                string t_ans = string.Empty;
                string t_ansDigit = string.Empty;
                string t_ansIMEI = string.Empty;
                if (!frm.checkBoxProgModem.Checked) VlozSIM(true);

                // The PATH value is appended to StartupPath without a separator, so it must begin
                // with one.
                string txtpath = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                if (!File.Exists(txtpath)) throw new Exception("(!File.Exists(" + txtpath + "))");

                // This step accepts four starting rates, 38400, 9600, 115200 and 4800, in that
                // order.
                if (!PrepModemBd(usbC0, 38400, 38400, 9600, 115200, 4800)) throw new Exception("Nepodařilo se přepnout modem na 38400Bd");
                if (!frm.checkBoxProgModem.Checked)
                {
                    MonitorPrint("\r\n==========\r\nzápis ze souboru");
                    // Each file line is sent as one command expecting OK. The first line without
                    // OK stops the loop, and that line is recorded in t_ans, which then blocks the
                    // IMEI read below.
                    foreach (string t_rx in File.ReadAllLines(txtpath))
                    {
                        if (!ModemAnswer(usbC0, usbC0, t_rx, OK, repeatWakeup))
                        {
                            t_ans = "(zápis ze souboru " + t_rx + " na 38400Bd)";
                            break;
                        }
                    }
                    // The PROG_MODEM result is written only in this branch, so when the checkbox
                    // is checked this parameter stays without a value.
                    frm.Uloz_do_table(nameParam, string.IsNullOrEmpty(t_ans) ? "OK" : "ERR" + t_ans);
                }

                if (string.IsNullOrEmpty(t_ans))
                {
                    MonitorPrint("\r\n==========\r\nčtení IMEI");
                    // The digits extracted by OnlyDigitLine are passed to DB.DeleteInsertIMEI
                    // together with the production number in txtVyrC. If the command gets no OK,
                    // t_ansDigit stays empty and an ERR text is stored as IMEI.
                    if (ModemAnswer(usbC0, usbC0, IMEI, OK, ref t_ansIMEI, repeatWakeup, 1000)) { t_ansDigit = OnlyDigitLine(t_ansIMEI); DB.DeleteInsertIMEI(t_ansDigit,frm.txtVyrC.Text);
                        MonitorPrint("\r\n==========\r\nIMEI: " + t_ansDigit + "\r\npro VYR_C: "+frm.txtVyrC.Text+ "\r\nzapsán do tabulky dbo.IMEI\r\n==========");
                    }
                    frm.Uloz_do_table("IMEI", !string.IsNullOrEmpty(t_ansDigit) ? t_ansDigit : "ERR (čtení IMEI na 38400Bd)");
                }
            }
            #endregion

            #region private static void VER_SW_MODEM()
            /// <summary>
            /// Reads the firmware version at 38400. The accepted starting rates are 38400, 115200
            /// and 4800, which leaves out 9600 unlike PROG_MODEM. The result is the line of the
            /// answer containing FWVER, with that prefix removed and the rest trimmed; an empty
            /// result stores an ERR text.
            /// </summary>
            private static void VER_SW_MODEM()
            {
                string nameParam = "VER_SW_MODEM";
                string t_SW = string.Empty;
                string t_ansHW2 = string.Empty;

                if (!PrepModemBd(usbC0, 38400, 38400, 115200, 4800)) throw new Exception("Nepodařilo se přepnout modem na 38400Bd");
                MonitorPrint("\r\n==========\r\nčtení VER FW");
                if (ModemAnswer(usbC0, usbC0, FW, OK, ref t_ansHW2, repeatRead, 1000)) { t_SW = FindLine(t_ansHW2, FWVER).Replace(FWVER, "").Trim(); }
                frm.Uloz_do_table(nameParam, !string.IsNullOrEmpty(t_SW) ? t_SW : "ERR (čtení VER FW na 38400Bd)");
            }
            #endregion
            #region private static void IVST()
            /// <summary>
            /// Runs SysHalt first, then measures current in ampermetr mode at 1.8 and then at 3.7.
            /// Each reading may take up to 15 s to settle, and each is stored as both MIN and MAX.
            /// </summary>
            private static void IVST()
            {
                string nameParam = "IVST_1.8_MIN";
                double U = 0;

                SysHalt();
                
                // iv na sim (SYSHALT)1.8V - IC14
                Testy.ZNastav(1.8, 0);
                Testy.MUXNastav(Tester.MUX0.HZ, Tester.MUX1.HZ, Tester.MUX2.HZ, Tester.MUX3.HZ, Tester.MUX4.Rpul, Tester.MUX5.HZ, Tester.MUX6.HZ, Tester.MUX7.HZ);
                Testy.DMUXNastav(0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00);
                Testy.MNastav(Tester.MERVST.ampermetr, 0);
                Testy.BINNastav(0x02);
                Testy.CekejNaIntervalPrumerMin(nameParam, out U, 3, 200, 15000, 1000);
                frm.Uloz_do_table(nameParam, U.ToString(), 3);
                frm.Uloz_do_table(nameParam.Replace("MIN", "MAX"), U.ToString(), 3);


                // Only the supply changes here; the routing, meter mode and output pattern from
                // the 1.8 step are reused.
                nameParam = "IVST_3.7_MIN";
                // iv na sim (SYSHALT)3.7V - IC14
                Testy.ZNastav(3.7, 0);
                Testy.CekejNaIntervalPrumerMin(nameParam, out U, 3, 200, 15000, 1000);
                frm.Uloz_do_table(nameParam, U.ToString(), 3);
                frm.Uloz_do_table(nameParam.Replace("MIN", "MAX"), U.ToString(), 3);

            }
            #endregion

            #region private static void UNAP38()
            /// <summary>
            /// Same sequence as IVST but in current mode with MUX3 on Rut, DMUX channel 3 at 0x02
            /// and ADC2 on MUX6. It measures at 1.8 and 3.7 after SysHalt, with waits of up to 15
            /// s.
            /// </summary>
            private static void UNAP38()
            {
                string nameParam = "UNAP38_1.8_MIN";
                double U = 0;

                SysHalt();

                // ISIM otevřen je 0 na 38
                Testy.ZNastav(1.8, 0);
                Testy.MUXNastav(Tester.MUX0.HZ, Tester.MUX1.HZ, Tester.MUX2.HZ, Tester.MUX3.Rut, Tester.MUX4.Rpul, Tester.MUX5.HZ, Tester.MUX6.ADC2, Tester.MUX7.HZ);
                Testy.DMUXNastav(0x00, 0x00, 0x00, 0x02, 0x00, 0x00, 0x00, 0x00);
                Testy.MNastav(Tester.MERVST.proud, 0);
                Testy.BINNastav(0x02);
                Testy.CekejNaIntervalPrumerMin(nameParam, out U, 3, 200, 15000, 1000);
                frm.Uloz_do_table(nameParam, U.ToString(), 3);
                frm.Uloz_do_table(nameParam.Replace("MIN", "MAX"), U.ToString(), 3);


                // As in IVST, the 3.7 step keeps the routing set for 1.8.
                nameParam = "UNAP38_3.7_MIN";
                // ISIM otevřen je 0 na 38
                Testy.ZNastav(3.7, 0);
                Testy.CekejNaIntervalPrumerMin(nameParam, out U, 3, 200, 15000, 1000);
                frm.Uloz_do_table(nameParam, U.ToString(), 3);
                frm.Uloz_do_table(nameParam.Replace("MIN", "MAX"), U.ToString(), 3);
            }
            #endregion
            #region private static void U_I_LIM()
            /// <summary>
            /// Chain of five readings that share one supply setup. UMP1 is measured first and kept
            /// in Uo, and the last reading, UMP4, is subtracted from it to give dUMP1_MP4. Every
            /// later step reuses the supply and any routing it does not reset, so the order
            /// matters.
            /// </summary>
            private static void U_I_LIM()
            {
                string nameParam = "UMP1_MIN";
                double U = 0;
                double Uo = 0;
                double Ux = 0;
                Testy.ZNastav(2.5, 0);
                Testy.MUXNastav(Tester.MUX0.HZ, Tester.MUX1.HZ, Tester.MUX2.Rpul, Tester.MUX3.Rut, Tester.MUX4.Rpul, Tester.MUX5.HZ, Tester.MUX6.ADC2, Tester.MUX7.HZ);
                Testy.DMUXNastav(0x00, 0x00, 0x00, 0x03, 0x00, 0x00, 0x02, 0x00);
                Testy.MNastav(Tester.MERVST.proud, 0);
                Testy.BINNastav(0x02);

                Testy.wait.ms(200);

                Testy.MCti(out U);

                // The new setpoint is 5 minus the reading taken at 2.5. For example, a reading of
                // 2.3 sets the supply to 2.7.
                Ux = 5 - U;
                Testy.ZNastav(Ux, 0);
                Testy.wait.ms(200);

                Testy.CekejNaIntervalPrumerMin(nameParam, out Uo, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nameParam, Uo.ToString(), 3);
                frm.Uloz_do_table(nameParam.Replace("MIN", "MAX"), Uo.ToString(), 3);

                nameParam = "I_LIM_MIN";
                // Only the meter mode changes, so the current is taken from the same routing as
                // UMP1.
                Testy.MNastav(Tester.MERVST.ampermetr, 0);

                Testy.wait.ms(200);

                Testy.CekejNaIntervalPrumerMin(nameParam, out U, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nameParam, U.ToString(), 3);
                frm.Uloz_do_table(nameParam.Replace("MIN", "MAX"), U.ToString(), 3);

                // This step returns the meter to current mode, which the UMP3 and UMP4 steps keep.
                nameParam = "UMP28_ILIM_MIN";
                Testy.MUXNastav(Tester.MUX0.HZ, Tester.MUX1.HZ, Tester.MUX2.Rpul, Tester.MUX3.HZ, Tester.MUX4.Rpul, Tester.MUX5.ADC3, Tester.MUX6.ADC2, Tester.MUX7.HZ);
                Testy.DMUXNastav(0x00, 0x00, 0x00, 0x00, 0x00, 0x01, 0x00, 0x00);
                Testy.MNastav(Tester.MERVST.proud, 0);

                Testy.wait.ms(200);

                Testy.CekejNaIntervalPrumerMin(nameParam, out U, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nameParam, U.ToString(), 3);
                frm.Uloz_do_table(nameParam.Replace("MIN", "MAX"), U.ToString(), 3);

                nameParam = "UMP3_ILIM_MIN";
                Testy.MUXNastav(Tester.MUX0.HZ, Tester.MUX1.HZ, Tester.MUX2.Rpul, Tester.MUX3.HZ, Tester.MUX4.Rpul, Tester.MUX5.HZ, Tester.MUX6.ADC2, Tester.MUX7.ADC3);
                Testy.DMUXNastav(0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x03);

                Testy.wait.ms(200);

                Testy.CekejNaIntervalPrumerMin(nameParam, out U, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nameParam, U.ToString(), 3);
                frm.Uloz_do_table(nameParam.Replace("MIN", "MAX"), U.ToString(), 3);

                // Only DMUX channel 7 changes, so this step keeps the MUX routing of UMP3.
                nameParam = "UMP4_ILIM_MIN";
                Testy.DMUXNastav(0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x06);
                
                Testy.wait.ms(200);

                Testy.CekejNaIntervalPrumerMin(nameParam, out U, 3, 200, 5000, 1000);
                frm.Uloz_do_table(nameParam, U.ToString(), 3);
                frm.Uloz_do_table(nameParam.Replace("MIN", "MAX"), U.ToString(), 3);

                // U holds the UMP4 reading at this point, so with Uo = 2.45 and U = 2.40 the
                // stored difference is 0.05.
                frm.Uloz_do_table("dUMP1_MP4", (Uo - U).ToString(), 3);
            }
            #endregion
        }
    }
}
