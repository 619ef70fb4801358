/*
 * Runs the test steps for a board with an LTE modem. It stores and checks a serial number and PCB
 * version in an I2C EEPROM, calibrates zero, sends modem commands from a file over serial ports at
 * 115200 baud, then measures timing, voltages and currents. Each step sets the routing with
 * MUXNastav/DMUXNastav, the source values with ZNastav and the outputs with BINNastav, waits for
 * the values to settle, reads a value and records it with frm.Uloz_do_table. Many readings are
 * written under both a _MIN and a _MAX name, and most steps end with OdpojSignal. The steps share
 * the form (serial-number text and the current grid row's PATH), the usbC0/usbC1 ports and the
 * EEPROM address fields, so the write and read steps agree only if these stay unchanged between
 * them.
 */
using System;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Tester;
using Telves.Comms.Core.Enums;
using _MERENI = Tester.MERVST;
using C = Tester.Constants;
using System.IO;


namespace Testovani
{
    internal static partial class Testy
    {

        public static partial class syrerexLite_d_LTE_Cat1_modP
        {
            /// <summary>
            /// The reply expected for each command line from the file in PROG_MODEM_LTE and for the
            /// power-down command sent there.
            /// </summary>
            static string OK = "OK";
            /// <summary>
            /// Each AT command below is paired with an expected answer when passed to ModemAnswer:
            /// CGSN with OK, CGMR with REVISION, CPIN? with CPIN_OK, and SMSO with OK in
            /// PROG_MODEM_LTE but with POWER_DOWN_LTE_OK in TIME_PULZ_ON_LTE_MIN.
            /// </summary>
            static string IMEI = "AT+CGSN";
            static string FW = "AT+CGMR";
            static string REVISION = "REVISION";
            static string CPIN = "AT+CPIN?";
            static string CPIN_OK = "+CPIN: READY";
            /// <summary>
            /// One try is allowed for this command and its result is ignored, so a modem that gives
            /// no answer does not fail the step.
            /// </summary>
            static string POWER_DOWN_LTE = "AT^SMSO";
            static string POWER_DOWN_LTE_OK = "SHUTDOWN";

            /// <summary>
            /// Repeat count for the SIM-ready check after power-up. It is larger than repeatRead
            /// because the modem is still starting at that point.
            /// </summary>
            private static byte repeatWakeup = 25;
            /// <summary>
            /// Repeat count for the IMEI and firmware reads and for each command/answer pair in the
            /// file check. The file lines written in PROG_MODEM_LTE use a literal 7 instead.
            /// </summary>
            private static byte repeatRead = 7;
            /// <summary>
            /// Register constants for the current sensor. AdrModul is the device address and AdrUR
            /// the register that CteniI2C reads in the INA_I_38mA_LTE_MIN loop.
            /// </summary>
            private struct regINA
            {
                public const byte AdrModul = 0x80;
                public const byte AdrPowerDown = 0x00;
                public const byte AdrUR = 0x01;
                public const byte AdrUBat = 0x02;

                public const byte PowerDown_hi = 0x41;
                public const byte PowerDown_lo = 0x20;
            }
            /// <summary>
            /// The device address and start offset are used by both the EEPROM write and read
            /// steps, so the read step reads back the same block the write step stored.
            /// </summary>
            private static byte EEPROM_I2C_address = 0xAA;
            private static byte EEPROM_ADDR_T_MODULE_INFO = 0x0;
            /// <summary>
            /// Both ports are opened by these descriptions at 115200 for the modem steps and
            /// reopened at 9600 at the end of PROG_MODEM_LTE.
            /// </summary>
            private static class _CONN0 { public const string Descrition = "PPZ148C0"; } // tester line C0
            private static class _CONN1 { public const string Descrition = "PPZ148C1"; } // tester line C1



            #region ==========testy==========

            /// <summary>
            /// Zápis Serial nr + HeliosVER_DPS do EEPROM
            /// </summary>
            private static void EEPROM_LTE_modP_WR()
            {
                // The method name, taken by reflection, is the result key, so renaming the method
                // changes the row it reports to.
                string test = MethodBase.GetCurrentMethod().Name;

                // The module-info layout is picked from OPERACE_TEST_PARAM_MODULU.
                // EEPROM_LTE_modP_RD builds it the same way, so both steps serialize the same
                // structure size.
                EEPROM.WRITE_M24C01 s_moduleInfo = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_PARAM_MODULU);

                byte[] b = new byte[s_moduleInfo.moduleInfo.GetStructSize()];

                // This routing and power sequence matches EEPROM_LTE_modP_RD, so the EEPROM is
                // powered the same way for writing and reading.
                MUXNastav(C.MUX0DK, C.MUX1DK, C.MUX2DT, C.MUX3DT, C.MUX4DK, C.MUX5DK, C.MUX6U_AKU, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1DK, C.DMUX2VDD_BACKUP, C.DMUX3VDD_EXT, C.DMUX4DK, C.DMUX5DK, C.DMUX6U_AKU, C.DMUX7DK);

                ZNastav(0, C.U_BAT);

                BINNastav(BINPIN.BIN5, true);
                BINNastav(C.K10_UBAT, true);
                
                // 500 ms of settling after power-up before the first I2C access.
                wait.ms(500);

                // Convert.ToUInt32 throws on empty or non-numeric text or values above 4294967295,
                // which ends the step before anything is written.
                s_moduleInfo.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                s_moduleInfo.moduleInfo.PCBver = HeliosVER_DPS();

                // Serialize produces the byte image that ZapisI2C stores at offset
                // EEPROM_ADDR_T_MODULE_INFO; the read step passes it to Deserialize.
                b = s_moduleInfo.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, b, 4);

                // A wait after the write before the signals are disconnected.
                wait.ms(200);
                // zapis do Result.....
                frm.Uloz_do_table(test, "OK");

                OdpojSignal();

            }

            /// <summary>
            /// cteni Serial nr + HeliosVER_DPS z EEPROM
            /// test,pokud dane odpovidaj k zadanym v aplikaci, stav OK               
            /// </summary>
            private static void EEPROM_LTE_modP_RD()
            {
                string test = MethodBase.GetCurrentMethod().Name;

                // Two structures: s_moduleInfo holds the values expected from the form, and
                // s_moduleInfo_Err receives what was read from the EEPROM.
                EEPROM.WRITE_M24C01 s_moduleInfo = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_PARAM_MODULU);//objekt pro zadane hodnoty
                EEPROM.WRITE_M24C01 s_moduleInfo_Err = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_PARAM_MODULU);//objekt pro nacitane hodnoty

                // The buffer is sized from the structure, and its length is the byte count for
                // CteniI2C, so exactly one structure image is read.
                byte[] b = new byte[s_moduleInfo_Err.moduleInfo.GetStructSize()];
                MUXNastav(C.MUX0DK, C.MUX1DK, C.MUX2DT, C.MUX3DT, C.MUX4DK, C.MUX5DK, C.MUX6U_AKU, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1DK, C.DMUX2VDD_BACKUP, C.DMUX3VDD_EXT, C.DMUX4DK, C.DMUX5DK, C.DMUX6U_AKU, C.DMUX7DK);

                ZNastav(0, C.U_BAT);

                BINNastav(BINPIN.BIN5, true);
                BINNastav(C.K10_UBAT, true);

                wait.ms(500);

                //cteni z EEPROM
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref b, b.Length, 4);

                // Fills the read-back structure from the raw bytes.
                s_moduleInfo_Err.moduleInfo.Deserialize(b);


                // The expected values come from the same sources as in EEPROM_LTE_modP_WR. If the
                // serial-number text or HeliosVER_DPS changed between the two steps, IsEqual fails
                // and ERR is recorded.
                s_moduleInfo.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                s_moduleInfo.moduleInfo.PCBver = HeliosVER_DPS();


                // zapis do Result.....
                frm.Uloz_do_table(test, s_moduleInfo.IsEqual(s_moduleInfo_Err) ? "OK" : "ERR");


                OdpojSignal();
            }

            /// <summary>
            /// kalibrace 0V
            /// </summary>
            private static void KALIBZ0P_5V0()
            {
                // Turns on K9_P5 and K1_UBAT for one second, then disconnects everything before
                // the calibration routing is set.
                string test = MethodBase.GetCurrentMethod().Name;
                BINNastav(C.K9_P5, true);
                BINNastav(C.K1_UBAT, true);
                wait.ms(1000);
                OdpojSignal();

                MUXNastav(C.MUX0_AI1, C.MUX1DK, C.MUX2DK, C.MUX3DK, C.MUX4DK, C.MUX5DK, C.MUX6_AI18, C.MUX7DK);
                DMUXNastav(C.DMUX0AI1, C.DMUX1DK, C.DMUX2DK, C.DMUX3DK, C.DMUX4DK, C.DMUX5DK, C.DMUX6DK, C.DMUX7DK);
                MNastav(_MERENI.A4, 0);
                // The source is set to C.nap_parazity for the zero calibration and then raised to
                // C.naskok_kal_zdroje after KalibZ1 returns.
                ZNastav(0, C.nap_parazity);
                wait.ms(500);

                // KalibZ1 returns the calibration value, which is recorded under the method name.
                double d = KalibZ1(C.naskok_kal_zdroje, 0.2);

                frm.Uloz_do_table(test, d.ToString(), 3);

                ZNastav(0, C.naskok_kal_zdroje);
                wait.ms(200);

                BINNastav(BINPIN.BIN5, true);


                // The same variable test is reused for the quiescent-current reading, so
                // CekejNaInterval and the first record use the I_KLID_MIN name.
                test = "I_KLID_MIN";
                MNastav(_MERENI.A_INFINITE, 0);
                // A 2 s wait after switching to the A_INFINITE measurement, before CekejNaInterval
                // (up to 10000 with step 100) produces d.
                wait.ms(2000);
                CekejNaInterval(test, out d, 1, 100, 10000, 0);

                // zapis do Result.....
                frm.Uloz_do_table(test, d.ToString(), 1);

                // The single reading is also written under I_KLID_MAX, so one value fills both
                // limit rows.
                frm.Uloz_do_table("I_KLID_MAX", d.ToString(), 1);

                OdpojSignal();
            }


            /// <summary>
            /// programování a všeobecný test MODEM GSM
            /// </summary>
            private static void PROG_MODEM_LTE()
            {

                // nastaveni portu RS
                usbC0.Open_Desc(_CONN0.Descrition, 115200);
                // Both ports run at 115200 for this step. The reopen at 9600 at the end is reached
                // only if nothing below throws.
                usbC1.Open_Desc(_CONN1.Descrition, 115200);




                string test = MethodBase.GetCurrentMethod().Name;


                // Stays empty unless a file line gets no OK reply, and that empty value is what
                // makes the result below OK.
                string serrorName = String.Empty;// jméno chybného souboru
                string sIMEI = String.Empty;
                string sFW = String.Empty;

                string sAnswerBuff = String.Empty;

                // vytvoreni cesty a kontrola
                string path = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                // Checked before any routing or power is applied, so a missing file ends the step
                // with the board unpowered.
                if (!File.Exists(path))
                    throw new Exception("(!File.Exists(" + path + "))");


                // The first routing powers the board at 4.5 with BIN5 on; 100 ms later channel 1
                // is switched to RS232 and the modem gets 10 s to start before the first command.
                MUXNastav(C.MUX0DK, C.MUX1DK, C.MUX2DK, C.MUX3DK, C.MUX4_RS232, C.MUX5_RS232, C.MUX6DK, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1DK, C.DMUX2DK, C.DMUX3DK, C.DMUX4_RS232, C.DMUX5_RS232, C.DMUX6DK, C.DMUX7DK);
                ZNastav(0, 4.5);
                BINNastav(BINPIN.BIN5, true);
                wait.ms(100);

                MUXNastav(C.MUX0DK, C.MUX1_RS232, C.MUX2DK, C.MUX3DK, C.MUX4_RS232, C.MUX5_RS232, C.MUX6DK, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1_RS232, C.DMUX2DK, C.DMUX3DK, C.DMUX4_RS232, C.DMUX5_RS232, C.DMUX6DK, C.DMUX7DK);

                wait.s(10);


                //test spojení
                if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup))
                    throw new Exception("Nebyla vložená SIM karta");

                //zapis ze souboru

                MonitorPrint("\r\n==========\r\nzápis ze souboru");

                // Every file line, empty ones included, is sent as a command that must get OK
                // within 7 tries. The first failing line is kept and the loop stops; for example,
                // if the third line fails, later lines are not sent and that line's text appears
                // in the ERR result.
                foreach (string s in File.ReadAllLines(path))
                {
                    

                    if (!ModemAnswer(usbC1, usbC1, s, OK, 7))
                    {
                        serrorName = s;
                        break;
                    }

                }
                frm.Uloz_do_table(test, string.IsNullOrEmpty(serrorName) ? "OK" : "ERR(zápis ze souboru " + serrorName + " na 38400Bd)");

                //čtení IMEI

                MonitorPrint("\r\n==========\r\nčtení IMEI");
                // sAnswerBuff collects the modem's reply. OnlyDigitLine picks out the digit line,
                // and that IMEI is stored in the database together with the serial-number text.
                if (ModemAnswer(usbC1, usbC1, IMEI, OK, ref sAnswerBuff, repeatRead, 1000))
                {
                    sIMEI = OnlyDigitLine(sAnswerBuff);//oprava toho ze nekdy put prazdny row

                    GenDB.DB.DeleteInsertIMEI(sIMEI, frm.txtVyrC.Text);
                    MonitorPrint("\r\n==========\r\nIMEI: " + sIMEI + "\r\npro VYR_C: " + frm.txtVyrC.Text + "\r\nzapsán do tabulky dbo.IMEI\r\n==========");
                }

                // If the read fails or yields nothing, sIMEI stays empty and an ERR text is
                // recorded instead of an IMEI.
                frm.Uloz_do_table("IMEI", !string.IsNullOrEmpty(sIMEI) ? sIMEI : "ERR (čtení IMEI)");
                //čtení verzí FW 


                MonitorPrint("\r\n==========\r\nčtení VER FW");
                // sAnswerBuff is reused here. FindLine takes the line containing REVISION, then
                // the word is removed and the rest trimmed; for example, a line "REVISION 01.000"
                // yields "01.000".
                if (ModemAnswer(usbC1, usbC1, FW, REVISION, ref sAnswerBuff, repeatRead, 1000))
                {
                    sFW = FindLine(sAnswerBuff, REVISION).Replace(REVISION, "").Trim();


                }
                frm.Uloz_do_table("VER_SW_MODEM", !string.IsNullOrEmpty(sFW) ? sFW.Trim() : "ERR (čtení VER FW)");

                // zapne se v FW a pak musí natáhnout vypínací vypínač
                ModemAnswer(usbC1, usbC1, POWER_DOWN_LTE, OK, 1);

                wait.s(1);

                BINNastav(0);
                BINNastav(C.S78_MODEM, true);
                wait.s(1);

                OdpojSignal();

                //nastaveni portu RS pokud stalo
                usbC0.Open_Desc(_CONN0.Descrition, 9600);
                usbC1.Open_Desc(_CONN1.Descrition, 9600);


            }

            /// <summary>
            /// doba buzeni pulzu zapalu
            /// </summary>
            private static void TIME_PULZ_ON_LTE_MIN()
            {
                string test = MethodBase.GetCurrentMethod().Name;
                double d;

                byte[] ba = new byte[2];

                // nastaveni portu RS
                usbC1.Open_Desc(_CONN1.Descrition, 115200);
                ZNastav(0, 6);

                BINNastav(BINPIN.BIN5, true);
                // Two routing stages 200 ms apart. tester.TStart(true) and ChybaTester are then
                // called, and after 10 s TCti gives the time stored under both the MIN and MAX
                // names.
                MUXNastav(C.MUX0DK, C.MUX1DK, C.MUX2_TOPENI, C.MUX3U_BAT, C.MUX4DK, C.MUX5DK, C.MUX6DK, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1DK, C.DMUX2DK, C.DMUX3DK, C.DMUX4_RS232, C.DMUX5_RS232, C.DMUX6DK, C.DMUX7DK);
                wait.ms(200);

                MUXNastav(C.MUX0DK, C.MUX1_RS232, C.MUX2DK, C.MUX3U_BAT, C.MUX4DK, C.MUX5DK, C.MUX6DK, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1CTS_GPS, C.DMUX2DK, C.DMUX3DK, C.DMUX4_RS232, C.DMUX5_RS232, C.DMUX6DK, C.DMUX7DK);
                wait.ms(200);
                tester.TStart(true);
                ChybaTester();

                wait.s(10);

                //zastavit a odecist cas
                d = tester.TCti();
                frm.Uloz_do_table(test, d.ToString(), 2);
                frm.Uloz_do_table("TIME_PULZ_ON_LTE_MAX", d.ToString(), 2);


                // Routes the serial lines back and allows 2 s before the SIM-ready check, which
                // throws on failure like the one in PROG_MODEM_LTE.
                MUXNastav(C.MUX0DK, C.MUX1_RS232, C.MUX2DK, C.MUX3DK, C.MUX4_RS232, C.MUX5_RS232, C.MUX6DK, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1_RS232, C.DMUX2DK, C.DMUX3DK, C.DMUX4_RS232, C.DMUX5_RS232, C.DMUX6DK, C.DMUX7DK);
                wait.s(2);
                if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup))
                    throw new Exception("Nebyla vložená SIM karta");

                //proud do vnějších obvodů z VDD_EXT_1V8

                test = "VDD_EXT_1V8_LTE_MIN";
                // VDD_EXT is measured with A4 after a 100 ms settle, with the modem running.
                MUXNastav(C.MUX0DK, C.MUX1_RS232, C.MUX2DK, C.MUX3DK, C.MUX4DK, C.MUX5DK, C.MUX6DT, C.MUX7_VDD_EXT);
                DMUXNastav(C.DMUX0DK, C.DMUX1CTS_GPS, C.DMUX2DK, C.DMUX3DK, C.DMUX4DK, C.DMUX5DK, C.DMUX6DK, C.DMUX7VDD_EXT);
                MNastav(_MERENI.A4, 0);
                wait.ms(100);
                MCti(out d);
                frm.Uloz_do_table(test, d.ToString(), 2);
                frm.Uloz_do_table("VDD_EXT_1V8_LTE_MAX", d.ToString(), 2);



                test = "TEST_MODEM_LTE";
                bool iok;
                string a, o;
                // iok starts false and becomes true only after a pair passes, so a file whose
                // first line is empty records ERR.
                iok = false;
                MUXNastav(C.MUX0DK, C.MUX1_RS232, C.MUX2DK, C.MUX3DK, C.MUX4_RS232, C.MUX5_RS232, C.MUX6DK, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1CTS_GPS, C.DMUX2DK, C.DMUX3DK, C.DMUX4_RS232, C.DMUX5_RS232, C.DMUX6DK, C.DMUX7DK);

                //kontrola podle souboru
                string path = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                if (!File.Exists(path))
                    throw new Exception("(!File.Exists(" + path + "))");

                MonitorPrint("\r\n==========\r\nkontrola podle souboru");
                // The file is read in pairs: a command line, then its expected answer. The loop
                // ends at the first empty or missing command line, and the last read o is null if
                // a command has no answer line after it.
                StreamReader s = new StreamReader(path, System.Text.Encoding.Default, false);

                while (!string.IsNullOrEmpty(a = s.ReadLine()))
                {
                    o = s.ReadLine();

                    // A failing pair sets iok false and stops the loop. For example, with pairs
                    // AT/OK then ATI/X, a failure on the second pair records ERR even though the
                    // first passed.
                    if (!ModemAnswer(usbC1, usbC1, a, o, repeatRead))
                    {
                        iok = false;
                        break;
                    }
                    iok = true;

                }

                s.Close();

                // zapis do Result.....
                frm.Uloz_do_table(test, iok ? "OK" : "ERR");



                //shut down modemu


                ModemAnswer(usbC1, usbC1, POWER_DOWN_LTE, POWER_DOWN_LTE_OK, 1);
                wait.s(2);



                test = "IVST_3V_LTE_MIN";
                MNastav(_MERENI.A_INFINITE, 0);
                wait.ms(100);
                CekejNaInterval(test, out d, 1, 100, 5000, 0);
                frm.Uloz_do_table(test, d.ToString(), 2);

                frm.Uloz_do_table("IVST_3V_LTE_MAX", d.ToString(), 2);


                test = "U_NAP38_3V_LTE_MIN";
                MUXNastav(C.MUX0DK, C.MUX1_RS232, C.MUX2DK, C.MUX3U_38, C.MUX4DK, C.MUX5DK, C.MUX6DT, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1CTS_GPS, C.DMUX2DK, C.DMUX3U_38, C.DMUX4DK, C.DMUX5DK, C.DMUX6DK, C.DMUX7DK);
                MNastav(_MERENI.A4, 0);
                wait.ms(100);

                MCti(out d);
                frm.Uloz_do_table(test, d.ToString(), 2);
                frm.Uloz_do_table("U_NAP38_3V_LTE_MAX", d.ToString(), 2);

                // tah na ovládání Q4 A Q8
                test = "U_Q4_Q8_ON_LTE_MIN";
                MUXNastav(C.MUX0DK, C.MUX1_RS232, C.MUX2_GPS_RST, C.MUX3DK, C.MUX4DK, C.MUX5DT, C.MUX6DK, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1CTS_GPS, C.DMUX2U_R2, C.DMUX3DK, C.DMUX4DK, C.DMUX5CTS_GPS, C.DMUX6DK, C.DMUX7DK);
                // P1_3V_VYP_MOD is held on only for the 1 s measurement and released before the
                // result is recorded.
                BINNastav(C.P1_3V_VYP_MOD, true);
                MNastav(_MERENI.A1, 0);
                wait.ms(1000);
                MCti(out d);
                BINNastav(C.P1_3V_VYP_MOD, false);
                frm.Uloz_do_table(test, d.ToString(), 2);
                frm.Uloz_do_table("U_Q4_Q8_ON_LTE_MAX", d.ToString(), 2);



                /////current sensor

                test = "INA_I_38mA_LTE_MIN";
                MUXNastav(C.MUX0DK, C.MUX1_RS232, C.MUX2DT, C.MUX3DT, C.MUX4DK, C.MUX5DK, C.MUX6U_AKU, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1CTS_GPS, C.DMUX2DT, C.DMUX3BUTTON, C.DMUX4DK, C.DMUX5DK, C.DMUX6DT, C.DMUX7DK);
                // Source 3.5 with K10_UBAT and S34_MEXT on, then 5 s before the first sensor read.
                ZNastav(0, 3.5);

                BINNastav(C.K10_UBAT, true);
                BINNastav(C.S34_MEXT, true);

                wait.ms(5000);
                // Three in-range readings are needed within five tries. prb is not reset on a
                // miss, so the hits need not be consecutive. A miss sets d to 0 and waits 1 s, so
                // d ends as 0 if the fifth try misses.
                int prb = 3;
                for (int i = 0; i < 5; i++)
                {

                    CteniI2C(regINA.AdrModul, regINA.AdrUR, ref ba, ba.Length, 4);
                    // Converts the 16-bit value from the two bytes: raw × 2.5e-6 / 0.068. For
                    // example, raw 1032 gives 0.0379.
                    d = (Myarray.MyArray.BuffToUInt16Otoc(ba, 0) * 2.5E-6 / 0.068) ;
                    MonitorPrint(  d + "\r\n");
                    // The limit texts from Hodnota are divided by 1000 and parsed with the current
                    // culture. For example, limits 30 and 45 become 0.030 and 0.045, and 0.0379
                    // lies between them.
                    if ((Convert.ToDouble(Hodnota(test)) / 1000) < d
                        && (Convert.ToDouble(Hodnota("INA_I_38mA_LTE_MAX")) / 1000) > d)
                    {
                        prb--;
                        if (prb <= 0)
                            break;
                    }
                    else
                    {
                        d = 0;
                        wait.ms(1000);
                    }
                    
                }

                frm.Uloz_do_table(test, d.ToString(), 2);
                frm.Uloz_do_table("INA_I_38mA_LTE_MAX", d.ToString(), 2);
                
                // Clears the outputs and the source, then sets K9_P5 for one second before
                // disconnecting.
                BINNastav(0);
                ZNastav(0, 0);
                BINNastav(C.K9_P5, true);

                wait.s(1);
                OdpojSignal();

               
            }

            /// <summary>
            /// zatizovaci resistory testera zaapnuty,nastaveny, testuji se vstupy,vystupy niceho  
            /// </summary>
            private static void IVST_4V0_ZAT_MIN()
            {
                string test = MethodBase.GetCurrentMethod().Name;
                // The first ZNastav argument is set here instead of the second, with BIN6 on and,
                // after one second, the S77_P3 load, followed by a 2 s settle before the current
                // reading.
                ZNastav(4.5, 0);
                BINNastav(BINPIN.BIN6, true);
                wait.ms(1000);
                BINNastav(C.S77_P3, true);// induktor

                MNastav(_MERENI.A_CURRENT, 0);
                wait.ms(2000);

                double d;

                MCti(out d);
                frm.Uloz_do_table(test, d.ToString(), 0);
                frm.Uloz_do_table("IVST_4V0_ZAT_MAX", d.ToString(), 0);

                test = "UNAP38_4V_ZAT_MIN";
                MUXNastav(C.MUX0DK, C.MUX1DK, C.MUX2DK, C.MUX3U_38, C.MUX4DK, C.MUX5DK, C.MUX6DT, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1DK, C.DMUX2DK, C.DMUX3U_38, C.DMUX4DK, C.DMUX5DK, C.DMUX6DK, C.DMUX7DK);
                MNastav(_MERENI.A4, 0);
                wait.ms(500);

                MCti(out d);
                frm.Uloz_do_table(test, d.ToString(), 2);

                frm.Uloz_do_table("UNAP38_4V_ZAT_MAX", d.ToString(), 2);


                // No disconnect comes between the 4.5 and 7 readings, so BIN6 and S77_P3 stay on
                // and the same loads apply at the higher source value.
                test = "IVST_7V0_ZAT_MIN";
                ZNastav(7, 0);
                wait.ms(1000);

                MNastav(_MERENI.A_CURRENT, 0);
                wait.ms(2000);

                
                MCti(out d);
                frm.Uloz_do_table(test, d.ToString(), 0);
                frm.Uloz_do_table("IVST_7V0_ZAT_MAX", d.ToString(), 0);

                test = "UNAP38_7V_ZAT_MIN";
                MUXNastav(C.MUX0DK, C.MUX1DK, C.MUX2DK, C.MUX3U_38, C.MUX4DK, C.MUX5DK, C.MUX6DT, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1DK, C.DMUX2DK, C.DMUX3U_38, C.DMUX4DK, C.DMUX5DK, C.DMUX6DK, C.DMUX7DK);
                MNastav(_MERENI.A4, 0);
                wait.ms(500);

                MCti(out d);
                frm.Uloz_do_table(test, d.ToString(), 2);
                frm.Uloz_do_table("UNAP38_7V_ZAT_MAX", d.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// test pouziteho napajeni
            /// </summary>
            private static void U_TP10_5V_MIN()
            {
                string test = MethodBase.GetCurrentMethod().Name;

                MUXNastav(C.MUX0DK, C.MUX1DK, C.MUX2DK, C.MUX3U_38, C.MUX4DK, C.MUX5DK, C.MUX6DT, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1DK, C.DMUX2DK, C.DMUX3DT, C.DMUX4DK, C.DMUX5DK, C.DMUX6DK, C.DMUX7DK);

                // The board is fed from C.naskok_kal_zdroje through BIN5 and K1_UBAT for the first
                // two voltage readings.
                ZNastav(0, C.naskok_kal_zdroje);

                BINNastav(BINPIN.BIN5, true);
                BINNastav(C.K1_UBAT, true);

                MNastav(_MERENI.A4, 0);
                wait.ms(500);

                double d;
                MCti(out d);
                frm.Uloz_do_table(test, d.ToString(), 2);

                frm.Uloz_do_table("U_TP10_5V_MAX", d.ToString(), 2);

                test = "U_UBAT_MIN";
                MUXNastav(C.MUX0DK, C.MUX1DK, C.MUX2DK, C.MUX3DK, C.MUX4DK, C.MUX5DK, C.MUX6DT, C.MUX7BUTTON);
                DMUXNastav(C.DMUX0DK, C.DMUX1DK, C.DMUX2DK, C.DMUX3DK, C.DMUX4DK, C.DMUX5DK, C.DMUX6DK, C.DMUX7BUTTON);
                MNastav(_MERENI.A4, 0);
                wait.ms(100);
                MCti(out d);
                frm.Uloz_do_table(test, d.ToString(), 2);

                frm.Uloz_do_table("U_UBAT_MAX", d.ToString(), 2);



                test = "U_TP20_EXT_PWR_MIN";

                MUXNastav(C.MUX0U_ACC, C.MUX1DK, C.MUX2DK, C.MUX3DK, C.MUX4DK, C.MUX5DK, C.MUX6DT, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1DK, C.DMUX2DK, C.DMUX3DK, C.DMUX4DK, C.DMUX5DK, C.DMUX6DK, C.DMUX7DK);
                MNastav(_MERENI.A4, 0);
                wait.ms(100);
                // CekejNaInterval waits up to 2000 for this reading. Its last argument (200 here,
                // 300 in the two readings below) is the only difference between these calls.
                CekejNaInterval(test, out d, 1, 100, 2000, 200);
                frm.Uloz_do_table(test, d.ToString(), 1);

                frm.Uloz_do_table("U_TP20_EXT_PWR_MAX", d.ToString(), 1);


                test = "U_EXT_PWR_OFF_MIN";

                MUXNastav(C.MUX0U_ACC, C.MUX1DK, C.MUX2DK, C.MUX3DK, C.MUX4DK, C.MUX5DK, C.MUX6DT, C.MUX7DK);
                DMUXNastav(C.DMUX0BAUT_BACKUP, C.DMUX1DK, C.DMUX2DK, C.DMUX3DK, C.DMUX4DK, C.DMUX5DK, C.DMUX6DK, C.DMUX7DK);
                // K1_UBAT is turned off and the source dropped to 3.5 for the OFF reading, then
                // raised to 4.1 for the ON reading. The OFF reading must come first for this
                // sequence.
                BINNastav(C.K1_UBAT, false);
                ZNastav(0, 3.5);
                MNastav(_MERENI.A4, 0);
                wait.ms(500);
                CekejNaInterval(test, out d, 1, 100, 2000, 300);
                frm.Uloz_do_table(test, d.ToString(), 1);

                frm.Uloz_do_table("U_EXT_PWR_OFF_MAX", d.ToString(), 1);

                test = "U_EXT_PWR_ON_MIN";
                MUXNastav(C.MUX0U_ACC, C.MUX1DK, C.MUX2DK, C.MUX3DK, C.MUX4DK, C.MUX5DK, C.MUX6DT, C.MUX7DK);
                DMUXNastav(C.DMUX0BAUT_BACKUP, C.DMUX1DK, C.DMUX2DK, C.DMUX3DK, C.DMUX4DK, C.DMUX5DK, C.DMUX6DK, C.DMUX7DK);
                ZNastav(0, 4.1);
                MNastav(_MERENI.A4, 0);
                wait.ms(500);
                CekejNaInterval(test, out d, 1, 100, 2000, 300);
                frm.Uloz_do_table(test, d.ToString(), 1);

                frm.Uloz_do_table("U_EXT_PWR_ON_MAX", d.ToString(), 1);

                OdpojSignal();
            }



            /// <summary>
            /// test vystupu a vstupu - komunikace v módě AT!!!!
            /// </summary>
            private static void U_TP13_OFF_MIN()
            {
                string test = MethodBase.GetCurrentMethod().Name;

                MUXNastav(C.MUX0DK, C.MUX1_RS232_GPS, C.MUX2DK, C.MUX3DK, C.MUX4DK, C.MUX5DK, C.MUX6DT, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1DSR_GPS, C.DMUX2DK, C.DMUX3DK, C.DMUX4DK, C.DMUX5DK, C.DMUX6DK, C.DMUX7DK);

                // The OFF reading is taken before S33_MOD_POW is turned on. S33_MOD_POW then stays
                // on through the TP15 and D6 readings until OdpojSignal.
                ZNastav(C.nap_parazity, 0);
                BINNastav(BINPIN.BIN6, true);
                MNastav(_MERENI.A4, 0);
                wait.ms(1000);
                double d;
                MCti(out d);
                frm.Uloz_do_table(test, d.ToString(), 1);
                frm.Uloz_do_table("U_TP13_OFF_MAX", d.ToString(), 1);

                test = "U_TP13_ON_MIN";
                MUXNastav(C.MUX0DK, C.MUX1_RS232_GPS, C.MUX2DK, C.MUX3DK, C.MUX4_RS232_DTR, C.MUX5DK, C.MUX6DT, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1DSR_GPS, C.DMUX2DK, C.DMUX3DK, C.DMUX4DTR_GPS, C.DMUX5DK, C.DMUX6DK, C.DMUX7DK);
                wait.ms(200);
                BINNastav(C.S33_MOD_POW, true);//! power UP,ON

                MNastav(_MERENI.A4, 0);
                wait.ms(1000);
                MCti(out d);
                frm.Uloz_do_table(test, d.ToString(), 1);
                frm.Uloz_do_table("U_TP13_ON_MAX", d.ToString(), 1);

                test = "U_TP15_Q6_OFF_MIN";
                MUXNastav(C.MUX0DK, C.MUX1DK, C.MUX2DK, C.MUX3DK, C.MUX4_RS232_DTR, C.MUX5CTS_GPS, C.MUX6DT, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1DK, C.DMUX2DK, C.DMUX3DK, C.DMUX4DTR_GPS, C.DMUX5CTS_GPS, C.DMUX6DK, C.DMUX7DK);
                MNastav(_MERENI.A4, 0);
                wait.ms(100);
                // Waits up to 5000 for the TP15 value, since it may need time to settle after
                // power-up.
                CekejNaInterval(test, out d, 1, 100, 5000, 0);

                frm.Uloz_do_table(test, d.ToString(), 1);


                frm.Uloz_do_table("U_TP15_Q6_OFF_MAX", d.ToString(), 1);


                test = "I_D6_ON_MIN";

                // The routing is the same as the TP15 reading and only the measurement mode
                // changes, so this current comes from the same connection.
                MNastav(_MERENI.A_CURRENT, 0);
                wait.ms(100);
                MCti(out d);
                frm.Uloz_do_table(test, d.ToString(), 1);
                frm.Uloz_do_table("I_D6_ON_MAX", d.ToString(), 1);

                OdpojSignal();
            }

            /// <summary>
            /// Same sequence as U_TP13_OFF_MIN, with the RTS line in place of DTR and D7 in place
            /// of D6. S33_MOD_POW stays on from the ON reading until OdpojSignal.
            /// </summary>
            private static void U_TP14_OFF_MIN()
            {
                string test = MethodBase.GetCurrentMethod().Name;

                MUXNastav(C.MUX0DK, C.MUX1_RS232_GPS, C.MUX2DK, C.MUX3DK, C.MUX4DK, C.MUX5DK, C.MUX6DT, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1DK, C.DMUX2DK, C.DMUX3DK, C.DMUX4DK, C.DMUX5DK, C.DMUX6DK, C.DMUX7DK);

                ZNastav(C.nap_parazity, 0);
                BINNastav(BINPIN.BIN6, true);
                MNastav(_MERENI.A4, 0);
                wait.ms(1000);
                double d;
                MCti(out d);
                frm.Uloz_do_table(test, d.ToString(), 1);
                frm.Uloz_do_table("U_TP14_OFF_MAX", d.ToString(), 1);

                test = "U_TP14_ON_MIN";
                MUXNastav(C.MUX0DK, C.MUX1_RS232_GPS, C.MUX2DK, C.MUX3DK, C.MUX4_RS232_RTS, C.MUX5DK, C.MUX6DT, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1DK, C.DMUX2DK, C.DMUX3DK, C.DMUX4DK, C.DMUX5DK, C.DMUX6DK, C.DMUX7DK);
                wait.ms(200);
                BINNastav(C.S33_MOD_POW, true);//! power UP

                MNastav(_MERENI.A4, 0);
                wait.ms(1000);
                MCti(out d);
                frm.Uloz_do_table(test, d.ToString(), 1);

                frm.Uloz_do_table("U_TP14_ON_MAX", d.ToString(), 1);


                test = "U_TP15_Q8_OFF_MIN";
                MUXNastav(C.MUX0DK, C.MUX1DK, C.MUX2DK, C.MUX3DK, C.MUX4_RS232_RTS, C.MUX5CTS_GPS, C.MUX6DT, C.MUX7DK);
                DMUXNastav(C.DMUX0DK, C.DMUX1DK, C.DMUX2DK, C.DMUX3DK, C.DMUX4RTS_GPS, C.DMUX5CTS_GPS, C.DMUX6DK, C.DMUX7DK);
                MNastav(_MERENI.A4, 0);
                wait.ms(100);
                // Waits up to 5000 for the TP15 value through the Q8 routing, as the Q6 reading
                // does in U_TP13_OFF_MIN.
                CekejNaInterval(test, out d, 1, 100, 5000, 0);

                frm.Uloz_do_table(test, d.ToString(), 1);


                frm.Uloz_do_table("U_TP15_Q8_OFF_MAX", d.ToString(), 1);


                test = "I_D7_ON_MIN";

                // Only the measurement mode changes from the TP15 reading, so the D7 current comes
                // from the same routing.
                MNastav(_MERENI.A_CURRENT, 0);
                wait.ms(100);
                MCti(out d);
                frm.Uloz_do_table(test, d.ToString(), 1);
                frm.Uloz_do_table("I_D7_ON_MAX", d.ToString(), 1);


                OdpojSignal();


            }





            #endregion
        }


    }
}
