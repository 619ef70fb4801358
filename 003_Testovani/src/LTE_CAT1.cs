/*
 * Drives a test fixture and a USB-connected modem through a fixed series of measurements, writing
 * each result as a named row with Uloz_do_table. Most steps follow the same pattern. MUXNastav and
 * the matching DMUXNastav route the signals, ZNastav and BINNastav set sources and outputs, and
 * MNastav picks the meter input. Then a wait lets values settle before MCti or a specialised
 * reader takes the value. The modem steps wait for the modem to answer AT with SYSSTART, then send
 * commands taken from the file named by the PATH cell of the current grid row. The measurement
 * methods end with OdpojSignal. The two file-driven modem helpers are called from inside them and
 * leave that to their caller.
 */
using System;
using System.IO;
using System.Text; 
using System.Windows.Forms;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class LTE_CAT1
        {
            // Stav binárního výstupu pro BINNastav(BINPIN, bool).
            const bool ZAP = true;

            #region MIN TEST standby

            /// <summary>
            /// Stores one sleep-current reading under both IKL_INA_SLEEP_MIN and IKL_INA_SLEEP_MAX.
            /// If Stav returns false for either row, it ends the whole run with an exception.
            /// OdpojSignal runs on both the failing and the passing path of that final check.
            /// </summary>
            private static void IKL_INA_SLEEP_MIN() // IKL_INA_SLEEP MAX | MIN
            {
                // The same string is the key given to the reading routine, to Uloz_do_table and to
                // Stav, so all three must use identical text.
                string formatInformation = "IKL_INA_SLEEP_MIN";

                double dataINASleepMin;

                // Routing, sources and the CT output are all set before the I2C write, so the
                // board is already in this configuration when the write is sent.
                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.ekVL, Tester.MUX2.E6V8, Tester.MUX3.ONpulz, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.E6V8, Tester.MUX7.ekVL);
                Testy.DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                Testy.ZNastav(6.5, 3.3);
                Testy.BINNastav(Tester.BINPIN.CT, ZAP);
                // Writes 0x41, 0x20 to I2C address 0x80 so the board enters the state whose
                // sleep current is measured here.
                Testy.ZapisI2C(0x80, 0, new byte[] { 0x41, 0x20 }, 4);

                // The meter is switched to MEE_V only after the I2C write. The 3 s wait that
                // follows comes before the averaging reader starts.
                Testy.MNastav(Tester.MERVST.MEE_V, 0);

                Testy.wait.ms(3000);

                // Fills dataINASleepMin through the out parameter. The numeric arguments go to the
                // reader unchanged, and this method applies no limits of its own.
                Testy.CtiMinPocetOkIntervalPrumer(formatInformation, out dataINASleepMin, 1, 100, 7000, 5);

                // One measurement feeds both the MIN and the MAX row.
                Testy.frm.Uloz_do_table(formatInformation, dataINASleepMin.ToString(), 2);
                Testy.frm.Uloz_do_table("IKL_INA_SLEEP_MAX", dataINASleepMin.ToString(), 2);

                // Stav is queried only after both rows exist. On failure the fixture is
                // disconnected first, and then the exception stops the run.
                if (!Testy.Stav(formatInformation) || !Testy.Stav("IKL_INA_SLEEP_MAX"))
                {
                    OdpojSignal();
                    throw new Exception("Nelze pokračovat v měření");
                }

                OdpojSignal();
            }

            #endregion MIN TEST standby

            #region USB testy LTE-CAT1

            /// <summary>
            /// Writes parameter lines from a file into the modem, then reads the IMEI and the
            /// firmware revision, recording the rows ELS61_WR_PARAM, ELS61_RD_IMEI and ELS61_RD_FW.
            /// The caller must already have started the modem and routed the USB lines, because
            /// nothing here does it.
            /// </summary>
            private static void MODEM_PARAM()
            {
                string formatInformation = "ELS61_WR_PARAM";

                string txtErr = string.Empty;
                // These stay empty unless the modem answers. An empty value at the end is what
                // turns the row into its ERR text.
                string IMEIstring = string.Empty;
                string FWstring = string.Empty;
                string recvLine = string.Empty;

                // The PATH cell of the grid row at idRowGrid is appended to the startup folder as
                // it stands, with no separator added, so the stored value has to carry one.
                string strFromInfo = Application.StartupPath + Testy.frm.grid.Rows[Testy.frm.idRowGrid].Cells["PATH"].Value.ToString();
                // A missing file throws before any modem traffic, so none of this method's rows
                // are written.
                if (!File.Exists(strFromInfo)) throw new Exception("(!File.Exists(" + strFromInfo + "))");

                Testy.MonitorPrint("\r\n==========\r\nzápis ze souboru");

                // Each line, blank ones included, is sent as a command that must answer OK. An
                // empty file sends nothing and records OK.
                string[] info = File.ReadAllLines(strFromInfo);
                foreach (string strFromFile in info)
                {
                    // The first failing command stops the loop and its text goes into txtErr, so
                    // later lines are never sent. Example: with lines A, B, C and B failing, C is
                    // skipped and the row reads "ERR(zápis ze souboru B)".
                    if (!Testy.ModemAnswer(usbC1, usbC1, strFromFile, OK, repeatRead))
                    {
                        txtErr = "(zápis ze souboru " + strFromFile + ")";
                        break;
                    }
                }

                Testy.frm.Uloz_do_table(formatInformation, string.IsNullOrEmpty(txtErr) ? "OK" : "ERR" + txtErr);

                ///////////////////////////////////////////////////////////////

                formatInformation = "ELS61_RD_IMEI";

                Testy.MonitorPrint("\r\n==========\r\nčtení IMEI");
                // This overload also returns the reply through recvLine and takes 1000 as its last
                // argument. recvLine is reused for the firmware query below.
                if (Testy.ModemAnswer(usbC1, usbC1, IMEI, OK, ref recvLine, repeatRead, 1000))
                {
                    // The digits extracted by OnlyDigitLine become the IMEI. That value and the
                    // txtVyrC text go to DeleteInsertIMEI, so the database is touched only when
                    // the modem answered.
                    IMEIstring = Testy.OnlyDigitLine(recvLine);

                    GenDB.DB.DeleteInsertIMEI(IMEIstring, Testy.frm.txtVyrC.Text);

                    Testy.MonitorPrint("\r\n==========\r\nIMEI: " + IMEIstring + "\r\npro VYR_C: " + Testy.frm.txtVyrC.Text + "\r\nzapsán do tabulky dbo.IMEI\r\n==========");
                }
                // If the query failed or OnlyDigitLine returned empty text, the row gets the ERR
                // text rather than a blank value.
                Testy.frm.Uloz_do_table(formatInformation, !string.IsNullOrEmpty(IMEIstring) ? IMEIstring : "ERR (čtení IMEI)");

                ///////////////////////////////////////////////////////////////
                
                formatInformation = "ELS61_RD_FW";

                Testy.MonitorPrint("\r\n==========\r\nčtení VER FW");
                if (Testy.ModemAnswer(usbC1, usbC1, FW, OK, ref recvLine, repeatRead, 1000))
                {
                    // Keeps the reply line that contains REVISION, removes that marker and trims
                    // the rest, so only the revision text is recorded.
                    FWstring = Testy.FindLine(recvLine, REVISION).Replace(REVISION, "").Trim();
                }
                Testy.frm.Uloz_do_table(formatInformation, !string.IsNullOrEmpty(FWstring) ? FWstring : "ERR (čtení VER FW)");
            }

            /// <summary>
            /// Checks the modem against a file of command/answer pairs: each command line is
            /// followed by its expected answer. The whole file produces a single ELS61_RD_PARAM row
            /// of OK or ERR.
            /// </summary>
            private static void MODEM_PARAM_TEST()
            {
                string formatInformation = "ELS61_RD_PARAM";
                // These locals hide the like-named AT and OK members used by the other methods, so
                // within this method they hold lines read from the file.
                string AT, OK;
                // Starts true, so a file whose first line is empty records OK without any modem
                // traffic.
                bool result = true;

                string strFromInfo = Application.StartupPath + Testy.frm.grid.Rows[Testy.frm.idRowGrid].Cells["PATH"].Value.ToString();
                if (!File.Exists(strFromInfo)) throw new Exception("(!File.Exists(" + strFromInfo + "))");

                Testy.MonitorPrint("\r\n==========\r\nkontrola podle souboru");

                // Reads with the system default encoding and with byte-order-mark detection turned
                // off.
                StreamReader inp = new StreamReader(strFromInfo, System.Text.Encoding.Default, false);

                // The loop ends at end of file or at the first empty command line, so anything
                // after a blank command line is ignored.
                while (!String.IsNullOrEmpty(AT = inp.ReadLine()))
                {
                    // With an odd number of lines this final read returns null, and that null is
                    // passed on as the expected answer.
                    OK = inp.ReadLine();

                    // A mismatch sets result to false and leaves at once. Each passing pair sets
                    // it back to true.
                    if (!Testy.ModemAnswer(usbC1, usbC1, AT, OK, repeatRead))
                    {
                        result = false;
                        break;
                    }
                    else result = true;
                }
                inp.Close();

                // Only the overall outcome is recorded. Which pair failed is not stored in the
                // row.
                Testy.frm.Uloz_do_table(formatInformation, result ? "OK" : "ERR");
            }

            #endregion USB testy LTE-CAT1


            ///////////////////////////////////////////////////////////////
            /// MAX TEST operace
            ///////////////////////////////////////////////////////////////

            #region Spolecne_operace

            private static void KALIBZ0P_6V5_II() // NAPAJECI REZIM ZALOHA VYSILANI PRIJEM
            {
                // Calibrates at 6.5 V, reads voltages, starts the modem, writes its parameters,
                // reads the on/off line before and after SMSO, and finally reads the current with
                // the modem off. The modem must answer before MODEM_PARAM runs. SMSO must precede
                // both OFF readings.
                string formatInformation = "KALIBZ0P_6V5_II";

                Testy.MUXNastav(Tester.MUX0.PS1, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.ekVL);
                Testy.DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                Testy.ZNastav(6.5, 0);
                Testy.MNastav(Tester.MERVST.MER, 0);
                Testy.wait.ms(1000);

                // KalibZ0q gets the 6.5 V target and 0.2 and returns the value stored in the
                // calibration row. Later readings in this method do not use it.
                double data = Testy.KalibZ0q(6.5, 0.2);

                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 3);

                ///////////////////////////////////////////////////////////////

                formatInformation = "U_TP24_MIN";

                // The source is set again and CT switched on, with 1 s allowed before the routing
                // to the test point.
                Testy.ZNastav(6.5, 0);
                Testy.BINNastav(Tester.BINPIN.CT, ZAP);
                Testy.wait.ms(1000);

                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.PDUmax, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(0, 0, 0, 3, 0, 0, 0, 4);

                Testy.MNastav(Tester.MERVST.MER, 0);

                Testy.wait.ms(1000);

                // MCti fills data through the out parameter. As throughout this file, one reading
                // feeds both the MIN and the MAX row.
                Testy.MCti(out data);
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);

                Testy.frm.Uloz_do_table("U_TP24_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////
                // nahodit modem

                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.G2T2, Tester.MUX5.NPR5v8, Tester.MUX6.ekVL, Tester.MUX7.DMUX_4);
                // After routing to G2T2 and NPR5v8, 3 s pass before the modem is first addressed.
                Testy.DMUXNastav(0, 0, 0, 0, 6, 5, 0, 4);
                Testy.wait.ms(3000);

                // Sends AT and expects SYSSTART, retrying according to repeatWakeup. Without that
                // answer the run stops here and no later rows are written.
                if (!Testy.ModemAnswer(usbC1, usbC1, AT, SYSSTART, repeatWakeup))
                {
                    throw new Exception("Modem nekomunikuje");
                }

                // A further 3 s pass after the modem answers and before the next reading.
                Testy.wait.ms(3000);

                ///////////////////////////////////////////////////////////////

                formatInformation = "U_TP28_MIN";

                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.PDUmax, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.DMUX_4);
                // This reading and the next three (U_TP47, U_SIM, U_TP29) follow one pattern:
                // routing, meter set to MER, a 100 ms settle, then one reading stored as MIN and
                // MAX.
                Testy.DMUXNastav(0, 0, 0, 6, 0, 0, 0, 4);

                Testy.MNastav(Tester.MERVST.MER, 0);

                Testy.wait.ms(100);

                Testy.MCti(out data);
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP28_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////

                formatInformation = "U_TP47_MIN";

                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.PDVs, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(0, 3, 0, 0, 0, 0, 0, 4);

                Testy.MNastav(Tester.MERVST.MER, 0);

                Testy.wait.ms(100);

                Testy.MCti(out data);
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP47_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////

                formatInformation = "U_SIM_MIN";

                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.ekVL, Tester.MUX5.SIMepr, Tester.MUX6.G5T6, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 3, 0, 4);

                Testy.MNastav(Tester.MERVST.MER, 0);

                Testy.wait.ms(100);

                Testy.MCti(out data);
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);
                Testy.frm.Uloz_do_table("U_SIM_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////

                formatInformation = "U_TP29_MIN";

                Testy.MUXNastav(Tester.MUX0.PS1, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(1, 0, 0, 0, 0, 0, 0, 4);

                Testy.MNastav(Tester.MERVST.MER, 0);

                Testy.wait.ms(100);

                Testy.MCti(out data);
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP29_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////

                formatInformation = "ELS61_WR_PARAM";

                // The routing used for modem start-up is restored before MODEM_PARAM, which
                // records its rows under its own names.
                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.G2T2, Tester.MUX5.NPR5v8, Tester.MUX6.ekVL, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(0, 0, 0, 0, 6, 5, 0, 4);

                MODEM_PARAM();

                ///////////////////////////////////////////////////////////////

                formatInformation = "U_TP14_ON_MIN";

                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.ON_OFFvst, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(0, 0, 0, 0, 7, 0, 0, 4);

                Testy.MNastav(Tester.MERVST.MER, 0);

                Testy.wait.ms(100);

                Testy.MCti(out data);
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP14_ON_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////

                formatInformation = "U_TP14_OFF_MIN";

                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.G2T2, Tester.MUX5.NPR5v8, Tester.MUX6.ekVL, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(0, 0, 0, 0, 6, 5, 0, 4);

                // SMSO is sent over the modem routing and its result is not checked. The 3 s wait
                // comes before the line is read again.
                Testy.ModemAnswer(usbC1, usbC1, SMSO, SMSO_OK, repeatRead);
                Testy.wait.ms(3000);

                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.ON_OFFvst, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(0, 0, 0, 0, 7, 0, 0, 4);

                Testy.MNastav(Tester.MERVST.MER, 0);

                Testy.wait.ms(100);

                // CekejNaInterval receives the row name, 1, 100 and 10000 and returns its value
                // through data. That value becomes both the OFF MIN and the OFF MAX row.
                Testy.CekejNaInterval(formatInformation, out data, 1, 100, 10000);
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP14_OFF_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////

                formatInformation = "I_MODEM_OFF_MIN";

                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.ekVL, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);

                // For the off-current reading every MUX except MUX7 is set to ekVL, and the meter
                // uses MEE_V.
                Testy.MNastav(Tester.MERVST.MEE_V, 0);

                Testy.wait.ms(100);

                Testy.MCti(out data);
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);
                Testy.frm.Uloz_do_table("I_MODEM_OFF_MAX", data.ToString(), 2);

                // MUX7 moves to ekVL1 and 3 s pass before OdpojSignal releases the fixture.
                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.ekVL, Tester.MUX7.ekVL1);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);

                Testy.wait.ms(3000);

                OdpojSignal();
            }

            #endregion Spolecne_operace

            #region TPY_BEZ_KOZUMEZHODNOT

            /// <summary>
            /// Calibrates at 3.3 V, times the ON pulse, then checks the modem against the file and
            /// sends SMSO. It then loads the output at 6.5 V and 3.3 V to derive two efficiency
            /// figures and ends with two voltage readings.
            /// </summary>
            private static void KALIBZ0P_3V3() // USER NAPETI
            {
                string formatInformation = "KALIBZ0P_3V3";

                double data;

                Testy.MUXNastav(Tester.MUX0.PS1, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.ekVL);
                Testy.DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                Testy.ZNastav(3.3, 0);
                Testy.MNastav(Tester.MERVST.MER, 0);
                Testy.wait.ms(1000);

                data = Testy.KalibZ0q(3.3, 0.2);

                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 3);

                ///////////////////////////////////////////////////////////////

                formatInformation = "TIME_ON_PULZ_MIN";

                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.ONpulz, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.ekVL);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.ZNastav(3.3, 0);
                Testy.BINNastav(Tester.BINPIN.CT, ZAP);

                Testy.wait.ms(1000);

                // The timer starts before MUX7 is switched to DMUX_4, and TCti is read after 3 s,
                // so the switch falls inside the timed span.
                Testy.tester.TStart();
                
                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.ONpulz, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
              
                Testy.wait.ms(3000);

                data = Testy.tester.TCti();
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);
                
                Testy.frm.Uloz_do_table("TIME_ON_PULZ_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////

                formatInformation = "ELS61_RD_PARAM";

                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.G2T2, Tester.MUX5.NPR5v8, Tester.MUX6.ekVL, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(0, 0, 0, 0, 6, 5, 0, 4);

                Testy.wait.ms(2000);
                // Start-up is checked as in the 6.5 V method. A missing SYSSTART stops the run
                // before MODEM_PARAM_TEST.
                if (!Testy.ModemAnswer(usbC1, usbC1, AT, SYSSTART, repeatWakeup))
                {
                    throw new Exception("Modem nekomunikuje");
                }

                Testy.wait.ms(3000);

                MODEM_PARAM_TEST();

                // SMSO follows the file check, with its answer unchecked, and 3 s pass before the
                // load readings.
                Testy.ModemAnswer(usbC1, usbC1, SMSO, SMSO_OK, repeatRead);
                Testy.wait.ms(3000);

                ///////////////////////////////////////////////////////////////
               
                formatInformation = "U_MODEM_6V5_MIN";

                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.PDUmax, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(0, 0, 0, 3, 0, 0, 0, 4);

                Testy.ZNastav(6.5, 0);
                // ZATAZ is switched on here and stays on for the rest of this method, so the 6.5 V
                // and the 3.3 V load readings are both taken with it set.
                Testy.BINNastav(Tester.BINPIN.ZATAZ, ZAP);
                
                Testy.MNastav(Tester.MERVST.MER, 0);

                Testy.wait.ms(1000);

                Testy.MCti(out data);
                // Saved for the efficiency figures, because data is overwritten by the current
                // reading next.
                double ZATAZ_napeti6V5 = data;
                
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);

                Testy.frm.Uloz_do_table("U_MODEM_6V5_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////
          
                formatInformation = "I_VST_zatez_6V5_MIN";

                // Only the meter input changes for the current reading. Routing and source stay as
                // they were for the voltage reading.
                Testy.MNastav(Tester.MERVST.MEE_V, 0);
                Testy.wait.ms(100);

                Testy.MCti(out data);

                double ZATAZ_proud6V5 = data;
                
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);
                
                Testy.frm.Uloz_do_table("I_VST_zatez_6V5_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////
             
                //realny vypocet ucinnosti
                formatInformation = "Ucinost_6V5_MIN";

                // The voltage reading divided by 18. Example: 3.6 gives 0.2.
                double VSTUPproud = (ZATAZ_napeti6V5 / 18);
                // Percent figure: the voltage reading times the derived value, divided by 6.5
                // times the measured current, times 100. Example: 3.6 and 0.12 give 0.72 / 0.78 ×
                // 100 ≈ 92.3. A current of 0 makes the double division yield infinity or NaN, and
                // that is stored as text.
                data = (double)(((ZATAZ_napeti6V5) * (VSTUPproud)) / ((6.5) * (ZATAZ_proud6V5)) * 100);

                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);

                Testy.frm.Uloz_do_table("Ucinost_6V5_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////

                formatInformation = "U_MODEM_3V3_MIN";

                // The source goes to 3.3 and the meter back to MER, while the routing from the 6.5
                // V step is kept.
                Testy.ZNastav(3.3, 0);
                Testy.MNastav(Tester.MERVST.MER, 0);

                Testy.wait.ms(1000);

                Testy.MCti(out data);
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);

                Testy.frm.Uloz_do_table("U_MODEM_3V3_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////

                formatInformation = "I_VST_zatez_3V3_MIN";

                Testy.MNastav(Tester.MERVST.MEE_V, 0);
                Testy.wait.ms(100);

                Testy.MCti(out data);

                double ZATAZproud3v3 = data;
                                
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);

                Testy.frm.Uloz_do_table("I_VST_zatez_3V3_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////

                //realny vypocet 3v3 ucinnosti
                formatInformation = "Ucinost_3V3_MIN";

                // The numerator is the one from the 6.5 V step, and the U_MODEM_3V3 reading is
                // only stored. Example: 0.72 over 3.3 × 0.25 = 0.825 gives ≈ 87.3.
                data = (double)(((ZATAZ_napeti6V5) * (VSTUPproud)) / ((3.3) * (ZATAZproud3v3)) * 100);
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);

                Testy.frm.Uloz_do_table("Ucinost_3V3_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////

                formatInformation = "U_Q8_MIN";

                // Routing moves to USBx2 on MUX2 and PDUmax on MUX3 for the last two voltage
                // readings, which are taken with ZATAZ still on.
                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.ekVL, Tester.MUX2.USBx2, Tester.MUX3.PDUmax, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.ekVL, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(0, 0, 1, 7, 0, 0, 0, 4);

                Testy.MNastav(Tester.MERVST.MER, 0);

                Testy.wait.ms(100);

                Testy.MCti(out data);
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);

                Testy.frm.Uloz_do_table("U_Q8_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////

                formatInformation = "U_Q1+Q4_MIN";

                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.ekVL, Tester.MUX2.USBvst, Tester.MUX3.ekVL, Tester.MUX4.USBx2, Tester.MUX5.ekVL, Tester.MUX6.ekVL, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 0, 4);

                Testy.MNastav(Tester.MERVST.MER, 0);

                Testy.wait.ms(100);

                Testy.MCti(out data);
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);

                Testy.frm.Uloz_do_table("U_Q1+Q4_MAX", data.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Calibrates at 5 V, reads a test point with CT on, then switches BIN6 on and reads
            /// the input current and two test points in that state. The ACTIVE rows depend on BIN6
            /// being set before them.
            /// </summary>
            private static void KALIBZ0P_5V()
            {
                string formatInformation = "KALIBZ0P_5V";

                double data;

                Testy.MUXNastav(Tester.MUX0.PS1, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.ekVL);
                Testy.DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                Testy.ZNastav(5, 0);
                Testy.MNastav(Tester.MERVST.MER, 0);

                Testy.wait.ms(1000);

                // Here the calibration row is stored with 2 as its last argument, where the 6.5 V
                // and 3.3 V methods pass 3.
                data = Testy.KalibZ0q(5, 0.2);

                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);

                ///////////////////////////////////////////////////////////////

                formatInformation = "U_TP44_normal_MIN";

                Testy.ZNastav(5, 0);

                Testy.wait.ms(100);

                Testy.BINNastav(Tester.BINPIN.CT, ZAP);
                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.PDVs, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(0, 1, 0, 0, 0, 0, 0, 4);

                Testy.MNastav(Tester.MERVST.MER, 0);

                Testy.wait.ms(1000);

                Testy.MCti(out data);
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);

                Testy.frm.Uloz_do_table("U_TP44_normal_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////

                formatInformation = "I_VST_ACTIVE_MIN";

                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.NAPIJENIvst, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);

                Testy.wait.ms(100);

                // BIN6 is set only after the new routing and a 100 ms wait. The 3 s wait that
                // follows precedes the current reading.
                Testy.BINNastav(Tester.BINPIN.BIN6, ZAP);
                Testy.MNastav(Tester.MERVST.MEE_V, 0);
                Testy.wait.ms(3000);

                Testy.MCti(out data);
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);

                Testy.frm.Uloz_do_table("I_VST_ACTIVE_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////

                formatInformation = "U_TP21_ACTIVE_1_MIN";

                // BIN6 is still on for this and the next reading, which is why they are recorded
                // as ACTIVE values.
                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.ON_OFFvst, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);

                Testy.MNastav(Tester.MERVST.MER, 0);

                Testy.wait.ms(100);

                Testy.MCti(out data);
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);

                Testy.frm.Uloz_do_table("U_TP21_ACTIVE_1_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////

                formatInformation = "U_TP44_ACTIVE_MIN";

                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.PDVs, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(0, 1, 0, 0, 0, 0, 0, 4);

                Testy.MNastav(Tester.MERVST.MER, 0);

                Testy.wait.ms(100);

                Testy.MCti(out data);
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);

                Testy.frm.Uloz_do_table("U_TP44_ACTIVE_MAX", data.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Runs the same sequence as KALIBZ0P_5V, but with different DMUX values on MUX1 and
            /// its own row names.
            /// </summary>
            private static void KALIBZ0P_5V_II() // minimum
            {
                string formatInformation = "KALIBZ0P_5V_II";

                double data;

                Testy.MUXNastav(Tester.MUX0.PS1, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.ekVL);
                Testy.DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                Testy.ZNastav(5, 0);
                Testy.MNastav(Tester.MERVST.MER, 0);

                Testy.wait.ms(1000);
                data = Testy.KalibZ0q(5, 0.2);

                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);

                ///////////////////////////////////////////////////////////////

                formatInformation = "U_TP42_normal_MIN";

                Testy.ZNastav(5, 0);

                Testy.wait.ms(100);

                Testy.BINNastav(Tester.BINPIN.CT, ZAP);
                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.PDVs, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(0, 6, 0, 0, 0, 0, 0, 4);

                Testy.MNastav(Tester.MERVST.MER, 0);

                Testy.wait.ms(1000);

                Testy.MCti(out data);
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);

                Testy.frm.Uloz_do_table("U_TP42_normal_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////

                formatInformation = "I_VST_ACTIVE_2_MIN";

                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.NAPIJENIvst, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.DMUX_4);
                // In this step DMUX1 is 7 while MUX1 is on NAPIJENIvst. The corresponding step in
                // KALIBZ0P_5V uses 0.
                Testy.DMUXNastav(0, 7, 0, 0, 0, 0, 0, 4);

                Testy.wait.ms(100);

                Testy.BINNastav(Tester.BINPIN.BIN6, ZAP);
                Testy.MNastav(Tester.MERVST.MEE_V, 0);
                Testy.wait.ms(3000);

                Testy.MCti(out data);
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);

                Testy.frm.Uloz_do_table("I_VST_ACTIVE_2_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////

                formatInformation = "U_TP21_ACTIVE_2_MIN";

                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.ON_OFFvst, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);

                Testy.MNastav(Tester.MERVST.MER, 0);

                Testy.wait.ms(100);

                Testy.MCti(out data);
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);

                Testy.frm.Uloz_do_table("U_TP21_ACTIVE_2_MAX", data.ToString(), 2);

                ///////////////////////////////////////////////////////////////

                formatInformation = "U_TP42_ACTIVE_MIN";

                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.PDVs, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.G5T6, Tester.MUX7.DMUX_4);
                Testy.DMUXNastav(0, 6, 0, 0, 0, 0, 0, 4);

                Testy.MNastav(Tester.MERVST.MER, 0);

                Testy.wait.ms(100);

                Testy.MCti(out data);
                Testy.frm.Uloz_do_table(formatInformation, data.ToString(), 2);

                Testy.frm.Uloz_do_table("U_TP42_ACTIVE_MAX", data.ToString(), 2);

                OdpojSignal();
            }            

            #endregion TPY_BEZ_KOZUMEZHODNOT

            ///////////////////////////////////////////////////////////////
            /// SPECIALNI operace
            ///////////////////////////////////////////////////////////////

            #region SPECIFICKE_OPERACE

            private static void R9_MIN()
            {
                // Derives a resistance from one reading taken with every MUX on ekVL, all DMUX
                // values at 0 and 3.3 as the second ZNastav argument.
                string information;
                information = "R9_MIN";

                Testy.MUXNastav(Tester.MUX0.ekVL, Tester.MUX1.ekVL, Tester.MUX2.ekVL, Tester.MUX3.ekVL, Tester.MUX4.ekVL, Tester.MUX5.ekVL, Tester.MUX6.ekVL, Tester.MUX7.ekVL);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.ZNastav(0, 3.3);

                Testy.MNastav(Tester.MERVST.MEE, 0);
                Testy.wait.ms(3000);

                double mierenaCoulds;
                Testy.MCti(out mierenaCoulds);

                // Resistance is 3.3 divided by the reading. Example: 0.0011 gives 3000. A reading
                // of exactly 0 gives infinity, which is stored as text.
                double vypocitanyOdpor = 3.3 / mierenaCoulds;

            // The computed value is stored as both R9_MIN and R9_MAX, and then the fixture is
            // released.
            Testy.frm.Uloz_do_table(information, vypocitanyOdpor.ToString(), 2);

            Testy.frm.Uloz_do_table("R9_MAX", vypocitanyOdpor.ToString(), 2);

                OdpojSignal();
            }

            #endregion SPECIFICKE_OPERACE
        }
    }
}
