/*
 * Measures an LTE modem board on the tester in a fixed pattern. Each private method sets the
 * multiplexers with MUXNastav and the matching DMUXNastav, then the source with ZNastav and the
 * BIN outputs, waits for settling, reads a value and records it with frm.Uloz_do_table, usually
 * under both its _MIN and _MAX parameter name. PROG_MODEM_LTE and TIME_PULZ_ON_LTE_MIN also
 * exchange AT commands with the modem over usbC1 through ModemAnswer, driven by a text file named
 * in the current grid row's PATH cell. On their normal path all methods finish by calling
 * OdpojSignal, so the next measurement starts from a disconnected fixture.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        // ###### KONFIGURACE ###### ----------------------------------------------------------------

        public static partial class elcorLite_d_LTE_Cat1_modA
        {

            /// <summary>
            /// AT commands and the reply text ModemAnswer waits for. The SIM query is sent, and
            /// must return CPIN_OK, before any file-driven modem traffic. POWER_DOWN_LTE ends each
            /// modem session, expecting OK in one method and SHUTDOWN in the other.
            /// </summary>
            static string OK = "OK";
            static string IMEI = "AT+CGSN";
            static string FW = "AT+CGMR";
            static string REVISION = "REVISION";
            static string CPIN = "AT+CPIN?";
            static string CPIN_OK = "+CPIN: READY";
            static string POWER_DOWN_LTE = "AT^SMSO";
            static string POWER_DOWN_LTE_OK = "SHUTDOWN";
            /// <summary>
            /// Retry counts passed to ModemAnswer. repeatWakeup (25) is used for the SIM check
            /// right after power-up, when the modem may still be starting. repeatRead (7) is used
            /// for the IMEI, firmware and command-file exchanges.
            /// </summary>
            static byte repeatWakeup = 25;
            static byte repeatRead = 7;
            static byte EEPROM_I2C_address = 0xAA;
            static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;

            /// <summary>
            /// Addresses and register values for the device read over I2C in the INA_I_38mA_LTE
            /// step. There CteniI2C reads register AdrUR from device AdrModul.
            /// </summary>
            struct regINA
            {
                public const byte AdrModul = 0x80;
                public const byte AdrPowerDown = 0x00;
                public const byte AdrUR = 0x01;
                public const byte AdrUBat = 0x02;
                public const byte PowerDown_hi = 0x41;
                public const byte PowerDown_lo = 0x20;
            }

            /// <summary>
            /// Records the KalibZ0 result at a 7.0 source setting under KALIBZ0P_7V0. It then
            /// switches Y5_KL_ID on, waits 2 s and lets CekejNaInterval produce the I_KLID_MIN
            /// reading. That reading is stored as both I_KLID_MIN and I_KLID_MAX, so one call fills
            /// all three parameters dispatched to it.
            /// </summary>
            static private void KALIBZ0P_7V0()   //KALIBZ0P_7V0    0,0  7,0 
            {
                string nameMeas = "KALIBZ0P_7V0";

                BINNastav(BINPIN.Y9_RUCNI_AUTO, true);
                BINNastav(BINPIN.Y2_KAL_LED, true);
                wait.ms(1000);

                OdpojSignal();
                MUXNastav(MUX0.IK1, MUX1.uhit, MUX2.uhit, MUX3.uhit, MUX4.uhit, MUX5.uhit, MUX6.U19, MUX7.uhit);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.NAP, 0);
                ZNastav(7.0, 0.0);
                wait.ms(500);

                // The second argument 0.200 is passed unchanged to KalibZ0, and its returned value
                // is what gets recorded.
                double value = KalibZ0(7.0, 0.200);

                frm.Uloz_do_table(nameMeas, value.ToString(), 3);

                ZNastav(7.0, 0.0);
                wait.ms(200);

                // Y5_KL_ID is switched on only after the calibration value is stored and the
                // source has had 200 ms at 7.0 again.
                BINNastav(BINPIN.Y5_KL_ID, true);

                nameMeas = "I_KLID_MIN";

                MNastav(MERVST.IK_KLID, 0);
                wait.ms(2000);
                CekejNaInterval(nameMeas, out value, 1, 100, 10000, 0);

                frm.Uloz_do_table(nameMeas, value.ToString(), 1);
                frm.Uloz_do_table("I_KLID_MAX", value.ToString(), 1);

                OdpojSignal();
            }

            /// <summary>
            /// Programs the modem from a command file, then reads its IMEI and firmware revision
            /// and powers it down. It records PROG_MODEM_LTE, IMEI and VER_SW_MODEM.
            /// </summary>
            static private void PROG_MODEM_LTE()
            {

                // Both USB channels are reopened at 115200 for the AT session. On normal
                // completion, the end of this method puts them back to 9600 for the later steps.
                usbC0.Open_Desc("PPZ148C0", 115200);
                usbC1.Open_Desc("PPZ148C1", 115200);

                string nameMeas = "PROG_MODEM_LTE";

                string err_wrFile = String.Empty;
                string imei = String.Empty, fw = String.Empty, ans = String.Empty,
                    file = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();

                // A missing file aborts before the fixture is powered, so no hardware state needs
                // undoing.
                if (!File.Exists(file)) throw new Exception("(!File.Exists(" + file + "))");

                MUXNastav(MUX0.uhit, MUX1.uhit, MUX2.uhit, MUX3.uhit, MUX4.U12, MUX5.U17, MUX6.uhit, MUX7.uhit);
                DMUXNastav(0, 0, 0, 0, 6, 5, 0, 0);
                ZNastav(5.0, 0.0);
                BINNastav(BINPIN.Y5_KL_ID, true);
                wait.ms(100);
                // After 100 ms in the first configuration, MUX1 is moved to IK1 (DMUX position 3).
                // The modem then gets 10 s before the SIM query.
                MUXNastav(MUX0.uhit, MUX1.IK1, MUX2.uhit, MUX3.uhit, MUX4.U12, MUX5.U17, MUX6.uhit, MUX7.uhit);
                DMUXNastav(0, 3, 0, 0, 6, 5, 0, 0);
                wait.s(10);

                // The SIM query gets up to repeatWakeup attempts. A failure throws, so the
                // remaining steps, the power-down and the port reset to 9600 do not run.
                if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup))
                    throw (new Exception("Nebyla vložená SIM karta"));

                MonitorPrint("\r\n==========\r\nzápis ze souboru");
                // Each file line is sent as-is and must answer OK within 7 tries. The first line
                // that fails is remembered and the loop stops, so later lines are never sent. An
                // empty file leaves err_wrFile empty, and PROG_MODEM_LTE is recorded as OK.
                foreach (var item in File.ReadAllLines(file))
                {
                    if (!ModemAnswer(usbC1, usbC1, item, OK, 7)) { err_wrFile = item; break; }
                }

                frm.Uloz_do_table(nameMeas, String.IsNullOrEmpty(err_wrFile) ? "OK" : "ERR(zápis ze souboru " + err_wrFile + " na 38400Bd)");

                MonitorPrint("\r\n==========\r\nčtení IMEI");
                // IMEI is the digit line OnlyDigitLine extracts from the full AT+CGSN reply. It is
                // written to the database against frm.txtVyrC.Text only when the modem answered
                // OK. Otherwise imei stays empty and an error text is recorded.
                if (ModemAnswer(usbC1, usbC1, IMEI, OK, ref ans, repeatRead, 1000))
                {
                    imei = OnlyDigitLine(ans);
                    GenDB.DB.DeleteInsertIMEI(imei, frm.txtVyrC.Text);

                    MonitorPrint("\r\n==========\r\nIMEI: " + imei + "\r\npro VYR_C: " + frm.txtVyrC.Text + "\r\nzapsán do tabulky dbo.IMEI\r\n==========");
                }
                frm.Uloz_do_table("IMEI", !String.IsNullOrEmpty(imei) ? imei : "ERR (čtení IMEI)");

                MonitorPrint("\r\n==========\r\nčtení VER FW");
                if (ModemAnswer(usbC1, usbC1, FW, REVISION, ref ans, repeatRead, 1000))
                {
                    // Example: a reply line "REVISION 01.200" becomes "01.200" once the REVISION
                    // text is removed and the rest trimmed.
                    fw = FindLine(ans, REVISION).Replace(REVISION, "").Trim();
                }
                frm.Uloz_do_table("VER_SW_MODEM", !String.IsNullOrEmpty(fw) ? fw.Trim() : "ERR (čtení VER FW)");

                // The power-down reply is not checked and only one attempt is made. The 1 s wait
                // gives the modem time before the BIN outputs are cleared.
                ModemAnswer(usbC1, usbC1, POWER_DOWN_LTE, OK, 1);
                wait.s(1);
                BINNastav(0);
                BINNastav(BINPIN.Y9_RUCNI_AUTO, true);
                wait.s(1);
                OdpojSignal();

                usbC0.Open_Desc("PPZ148C0", 9600);
                usbC1.Open_Desc("PPZ148C1", 9600);
            }

            /// <summary>
            /// Records TIME_PULZ_ON_LTE from the tester timer while the modem starts. With the
            /// modem running, it then checks the SIM, reads VDD_EXT_1V8 and runs the command/reply
            /// file. After powering the modem down, it measures IVST_3V, U_NAP38_3V, U_Q4_Q8_ON and
            /// the current derived from the I2C device.
            /// </summary>
            static private void TIME_PULZ_ON_LTE_MIN()
            {
                string nameMeas = "TIME_PULZ_ON_LTE_MIN";
                double value;
                // Two-byte receive buffer, reused for every I2C read in the loop below.
                byte[] arrRxBuff = new byte[2];
                // Only usbC1 is used here. It is opened at 115200 for the AT exchanges.
                usbC1.Open_Desc("PPZ148C1", 115200);

                ZNastav(7.0, 0.0);
                BINNastav(BINPIN.Y5_KL_ID, true);
                MUXNastav(MUX0.uhit, MUX1.uhit, MUX2.IK2, MUX3.U18, MUX4.uhit, MUX5.uhit, MUX6.uhit, MUX7.uhit);
                DMUXNastav(0, 0, 0, 0, 6, 5, 0, 0);
                wait.ms(200);

                MUXNastav(MUX0.uhit, MUX1.IK1, MUX2.uhit, MUX3.U18, MUX4.uhit, MUX5.uhit, MUX6.uhit, MUX7.uhit);
                DMUXNastav(0, 3, 0, 0, 6, 5, 0, 0);

                wait.ms(200);

                // The timer starts immediately after the second multiplexer configuration, and
                // ChybaTester is called right after the start. TCti is read only after the 10 s
                // wait.
                tester.TStart(true);
                ChybaTester();
                wait.s(10);

                value = tester.TCti();
                frm.Uloz_do_table(nameMeas, value.ToString(), 2);
                frm.Uloz_do_table("TIME_PULZ_ON_LTE_MAX", value.ToString(), 2);

                MUXNastav(MUX0.uhit, MUX1.IK1, MUX2.uhit, MUX3.uhit, MUX4.U12, MUX5.U17, MUX6.uhit, MUX7.uhit);
                DMUXNastav(0, 3, 0, 0, 6, 5, 0, 0);
                wait.s(2);
                // Same SIM check as in PROG_MODEM_LTE, done after 2 s with MUX4/MUX5 back on
                // U12/U17.
                if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup))
                    throw (new Exception("Nebyla vložená SIM karta"));

                nameMeas = "VDD_EXT_1V8_LTE_MIN";
                MUXNastav(MUX0.uhit, MUX1.IK1, MUX2.uhit, MUX3.uhit, MUX4.uhit, MUX5.uhit, MUX6.U19, MUX7.U23);
                DMUXNastav(0, 3, 0, 0, 0, 0, 0, 7);
                MNastav(MERVST.NAP, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(nameMeas, value.ToString(), 2);
                frm.Uloz_do_table("VDD_EXT_1V8_LTE_MAX", value.ToString(), 2);

                nameMeas = "TEST_MODEM_LTE";
                string expect, reply;
                bool bOK = false;
                MUXNastav(MUX0.uhit, MUX1.IK1, MUX2.uhit, MUX3.uhit, MUX4.U12, MUX5.U17, MUX6.uhit, MUX7.uhit);
                DMUXNastav(0, 3, 0, 0, 6, 5, 0, 0);


                string file = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                if (!File.Exists(file)) throw new Exception("(!File.Exists(" + file + "))");

                MonitorPrint("\r\n==========\r\nkontrola podle souboru");

                // The file is read in pairs of lines. The first line of each pair is sent to the
                // modem, and the second is the reply awaited with repeatRead tries. Reading stops
                // at the first empty line or at end of file. An empty first line leaves bOK false,
                // so TEST_MODEM_LTE records ERR; any failing pair also records ERR.
                StreamReader sr = new StreamReader(file, System.Text.Encoding.Default, false);
                while (!String.IsNullOrEmpty(expect = sr.ReadLine()))
                {
                    reply = sr.ReadLine();
                    if (!ModemAnswer(usbC1, usbC1, expect, reply, repeatRead)) { bOK = false; break; }
                    bOK = true;
                }
                sr.Close();
                frm.Uloz_do_table(nameMeas, bOK ? "OK" : "ERR");


                // The SHUTDOWN reply is not checked. The following 2 s wait precedes the current
                // reading.
                ModemAnswer(usbC1, usbC1, POWER_DOWN_LTE, POWER_DOWN_LTE_OK, 1);
                wait.s(2);

                nameMeas = "IVST_3V_LTE_MIN";
                MNastav(MERVST.IK_KLID, 0);
                wait.ms(100);

                CekejNaInterval(nameMeas, out value, 1);
                frm.Uloz_do_table(nameMeas, value.ToString(), 2);
                frm.Uloz_do_table("IVST_3V_LTE_MAX", value.ToString(), 2);

                nameMeas = "U_NAP38_3V_LTE_MIN";
                MUXNastav(MUX0.uhit, MUX1.IK1, MUX2.uhit, MUX3.IK3, MUX4.uhit, MUX5.uhit, MUX6.U19, MUX7.uhit);
                DMUXNastav(0, 3, 0, 3, 0, 0, 0, 0);
                MNastav(MERVST.NAP, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(nameMeas, value.ToString(), 2);
                frm.Uloz_do_table("U_NAP38_3V_LTE_MAX", value.ToString(), 2);

                nameMeas = "U_Q4_Q8_ON_LTE_MIN";
                MUXNastav(MUX0.uhit, MUX1.IK1, MUX2.IK5, MUX3.uhit, MUX4.uhit, MUX5.U19, MUX6.uhit, MUX7.uhit);
                DMUXNastav(0, 3, 7, 0, 0, 3, 0, 0);
                // Y24_QUECTEL_MIC1 is on only for the 1 s settle and the reading, and is switched
                // off before the value is stored.
                BINNastav(BINPIN.Y24_QUECTEL_MIC1, true);
                MNastav(MERVST.reg1, 0);
                wait.ms(1000);
                MCti(out value);
                BINNastav(BINPIN.Y24_QUECTEL_MIC1, false);
                frm.Uloz_do_table(nameMeas, value.ToString(), 2);
                frm.Uloz_do_table("U_Q4_Q8_ON_LTE_MAX", value.ToString(), 2);

                nameMeas = "INA_I_38mA_LTE_MIN";
                MUXNastav(MUX0.uhit, MUX1.IK1, MUX2.U18, MUX3.U18, MUX4.uhit, MUX5.uhit, MUX6.U18, MUX7.uhit);
                DMUXNastav(0, 3, 6, 4, 0, 0, 6, 0);
                ZNastav(7, 3.3);
                BINNastav(BINPIN.Y11_INA_POWER, true);
                BINNastav(BINPIN.Y1_INA_I2C, true);
                // A 5 s settle after powering and connecting the I2C device comes before the first
                // read.
                wait.ms(5000);
                // Up to 5 reads are made. Each in-range read decrements opacneCteni, so three
                // in-range reads end the loop early and keep the last one. An out-of-range read
                // sets value to 0 and waits 1 s, so an out-of-range fifth read leaves 0 as the
                // stored value.
                int opacneCteni = 3;
                for (int i = 0; i < 5; i++)
                {
                    CteniI2C(regINA.AdrModul, regINA.AdrUR, ref arrRxBuff, arrRxBuff.Length, 4);
                    // Example: raw 1000 gives 1000 × 2.5e-6 / 0.068 ≈ 0.0368.
                    value = Myarray.MyArray.BuffToUInt16Otoc(arrRxBuff, 0) * 2.5e-6 / 0.068;
                    MonitorPrint(value.ToString() + "\r\n");
                    // The values Hodnota returns for the MIN and MAX names are divided by 1000
                    // before the strict comparison. With 30 and 45, a reading must lie between
                    // 0.030 and 0.045, so 0.0368 counts.
                    if (Convert.ToDouble(Hodnota(nameMeas)) / 1000 < value && Convert.ToDouble(Hodnota("INA_I_38mA_LTE_MAX")) / 1000 > value)
                    {
                        --opacneCteni;
                        if (opacneCteni <= 0) break;
                    }
                    else
                    {
                        value = 0;
                        wait.ms(1000);
                    }
                }
                frm.Uloz_do_table(nameMeas, value.ToString(), 2);
                frm.Uloz_do_table("INA_I_38mA_LTE_MAX", value.ToString(), 2);

                // The BIN outputs and the source are switched off before Y9_RUCNI_AUTO is set
                // again and OdpojSignal runs.
                BINNastav(0);
                ZNastav(0, 0);
                BINNastav(BINPIN.Y9_RUCNI_AUTO, true);
                wait.s(1);
                OdpojSignal();
            }

            /// <summary>
            /// Measures the input current and the IK3/U19 voltage at a 4.5 source setting, with
            /// Y8_START_MER and Y24_QUECTEL_MIC1 on. It then repeats both readings at 7.0 without
            /// changing the BIN outputs.
            /// </summary>
            static private void IVST_4V0_ZAT_MIN()
            {
                string nameMeas = "IVST_4V0_ZAT_MIN";
                ZNastav(4.5, 0.0);
                BINNastav(BINPIN.Y8_START_MER, true);
                wait.ms(1000);
                BINNastav(BINPIN.Y24_QUECTEL_MIC1, true);
                // The meter is switched to current mode 1 s after Y24 goes on, and read after
                // another 2 s.
                MNastav(MERVST.IK_KLID, 0);
                wait.ms(2000);
                double value;
                MCti(out value);
                frm.Uloz_do_table(nameMeas, value.ToString(), 0);
                frm.Uloz_do_table("IVST_4V0_ZAT_MAX", value.ToString(), 0);

                nameMeas = "UNAP38_4V_ZAT_MIN";
                MUXNastav(MUX0.uhit, MUX1.uhit, MUX2.uhit, MUX3.IK3, MUX4.uhit, MUX5.uhit, MUX6.U19, MUX7.uhit);
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);
                MNastav(MERVST.NAP, 0);
                wait.ms(500);
                MCti(out value);
                frm.Uloz_do_table(nameMeas, value.ToString(), 2);
                frm.Uloz_do_table("UNAP38_4V_ZAT_MAX", value.ToString(), 2);

                nameMeas = "IVST_7V0_ZAT_MIN";
                // Only the source changes to 7.0. The multiplexer still holds the IK3/U19 path
                // from the previous step while current is read.
                ZNastav(7.0, 0.0);
                wait.ms(1000);
                MNastav(MERVST.IK_KLID, 0);
                wait.ms(2000);
                MCti(out value);
                frm.Uloz_do_table(nameMeas, value.ToString(), 0);
                frm.Uloz_do_table("IVST_7V0_ZAT_MAX", value.ToString(), 0);

                nameMeas = "UNAP38_7V_ZAT_MIN";
                MUXNastav(MUX0.uhit, MUX1.uhit, MUX2.uhit, MUX3.IK3, MUX4.uhit, MUX5.uhit, MUX6.U19, MUX7.uhit);
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);
                MNastav(MERVST.NAP, 0);
                wait.ms(500);
                MCti(out value);
                frm.Uloz_do_table(nameMeas, value.ToString(), 2);
                frm.Uloz_do_table("UNAP38_7V_ZAT_MAX", value.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Reads a voltage over MUX3.IK3, then U_UBAT over MUX7.U23, both with Y5_KL_ID and
            /// Y2_KAL_LED on at 7. It then releases those outputs, turns on Y1_INA_I2C and
            /// Y3_TEST_PRISTR, and lets CekejNaInterval produce U_TP10_EXT_PWR.
            /// </summary>
            static private void U_TP10_7V_MIN()
            {
                string nameMeas = "U_TP10_7V_MIN";
                MUXNastav(MUX0.uhit, MUX1.uhit, MUX2.uhit, MUX3.IK3, MUX4.uhit, MUX5.uhit, MUX6.U19, MUX7.uhit);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);
                ZNastav(7, 0);
                BINNastav(BINPIN.Y5_KL_ID, true);
                BINNastav(BINPIN.Y2_KAL_LED, true);
                MNastav(MERVST.NAP, 0);
                wait.ms(500);
                double value;
                MCti(out value);
                frm.Uloz_do_table(nameMeas, value.ToString(), 2);
                frm.Uloz_do_table("U_TP10_7V_MAX", value.ToString(), 2);

                nameMeas = "U_UBAT_MIN";
                MUXNastav(MUX0.uhit, MUX1.uhit, MUX2.uhit, MUX3.uhit, MUX4.uhit, MUX5.uhit, MUX6.U19, MUX7.U23);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3);
                MNastav(MERVST.NAP, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(nameMeas, value.ToString(), 2);
                frm.Uloz_do_table("U_UBAT_MAX", value.ToString(), 2);

                nameMeas = "U_TP10_EXT_PWR_MIN";
                MUXNastav(MUX0.uhit, MUX1.uhit, MUX2.uhit, MUX3.IK3, MUX4.uhit, MUX5.uhit, MUX6.U19, MUX7.uhit);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);

                // Y5_KL_ID is released 500 ms before Y2_KAL_LED. This differs from the order in
                // which they were switched on.
                BINNastav(BINPIN.Y5_KL_ID, false);
                wait.ms(500);
                BINNastav(BINPIN.Y2_KAL_LED, false);
                BINNastav(BINPIN.Y1_INA_I2C, true);
                BINNastav(BINPIN.Y3_TEST_PRISTR, true);

                MNastav(MERVST.NAP, 0);
                wait.ms(100);
                CekejNaInterval(nameMeas, out value, 0, 100, 2000, 200);
                frm.Uloz_do_table(nameMeas, value.ToString(), 0);
                frm.Uloz_do_table("U_TP10_EXT_PWR_MAX", value.ToString(), 0);
                OdpojSignal();
            }

            /// <summary>
            /// Reads TP13 with Y13_PR_Q6 off and then on, then U_TP15_Q6_OFF through MUX5.IK5, then
            /// the I_D6_ON current. All readings are taken at a source setting of 4 with
            /// Y8_START_MER on.
            /// </summary>
            static private void U_TP13_OFF_MIN()
            {
                string nameMeas = "U_TP13_OFF_MIN";
                MUXNastav(MUX0.uhit, MUX1.IK3, MUX2.uhit, MUX3.uhit, MUX4.uhit, MUX5.uhit, MUX6.U19, MUX7.uhit);
                DMUXNastav(0, 7, 0, 0, 0, 0, 0, 0);
                ZNastav(4, 0);
                BINNastav(BINPIN.Y8_START_MER, true);
                MNastav(MERVST.NAP, 0);
                wait.ms(1000);
                double value;
                MCti(out value);
                frm.Uloz_do_table(nameMeas, value.ToString(), 1);
                frm.Uloz_do_table("U_TP13_OFF_MAX", value.ToString(), 1);

                nameMeas = "U_TP13_ON_MIN";
                MUXNastav(MUX0.uhit, MUX1.IK3, MUX2.uhit, MUX3.uhit, MUX4.U17, MUX5.uhit, MUX6.U19, MUX7.uhit);
                DMUXNastav(0, 7, 0, 0, 7, 0, 0, 0);
                wait.ms(200);
                // Y13_PR_Q6 goes on only after the new multiplexer path has settled for 200 ms.
                // Nothing in this method switches it off again before OdpojSignal.
                BINNastav(BINPIN.Y13_PR_Q6, true);
                MNastav(MERVST.NAP, 0);
                wait.ms(1000);
                MCti(out value);
                frm.Uloz_do_table(nameMeas, value.ToString(), 1);
                frm.Uloz_do_table("U_TP13_ON_MAX", value.ToString(), 1);


                nameMeas = "U_TP15_Q6_OFF_MIN";
                MUXNastav(MUX0.uhit, MUX1.uhit, MUX2.uhit, MUX3.uhit, MUX4.U17, MUX5.IK5, MUX6.U19, MUX7.uhit);
                DMUXNastav(0, 0, 0, 0, 7, 3, 0, 0);
                MNastav(MERVST.NAP, 0);
                wait.ms(100);
                CekejNaInterval(nameMeas, out value, 1);
                frm.Uloz_do_table(nameMeas, value.ToString(), 1);
                frm.Uloz_do_table("U_TP15_Q6_OFF_MAX", value.ToString(), 1);

                // Reuses the MUX5.IK5 path from the previous step with the meter in current mode,
                // so no multiplexer change is needed.
                nameMeas = "I_D6_ON_MIN";
                MNastav(MERVST.IK_KLID, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(nameMeas, value.ToString(), 1);
                frm.Uloz_do_table("I_D6_ON_MAX", value.ToString(), 1);

                OdpojSignal();
            }

            /// <summary>
            /// Follows the same sequence as U_TP13_OFF_MIN for TP14, U_TP15_Q8_OFF and I_D7_ON.
            /// Here DMUXNastav stays all zero for both TP14 readings.
            /// </summary>
            static private void U_TP14_OFF_MIN()
            {
                string nameMeas = "U_TP14_OFF_MIN";
                MUXNastav(MUX0.uhit, MUX1.IK3, MUX2.uhit, MUX3.uhit, MUX4.uhit, MUX5.uhit, MUX6.U19, MUX7.uhit);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(4, 0);
                BINNastav(BINPIN.Y8_START_MER, true);
                MNastav(MERVST.NAP, 0);
                wait.ms(1000);
                double value;
                MCti(out value);
                frm.Uloz_do_table(nameMeas, value.ToString(), 1);
                frm.Uloz_do_table("U_TP14_OFF_MAX", value.ToString(), 1);

                nameMeas = "U_TP14_ON_MIN";
                MUXNastav(MUX0.uhit, MUX1.IK3, MUX2.uhit, MUX3.uhit, MUX4.U17, MUX5.uhit, MUX6.U19, MUX7.uhit);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(200);
                BINNastav(BINPIN.Y13_PR_Q6, true);
                MNastav(MERVST.NAP, 0);
                wait.ms(1000);
                MCti(out value);
                frm.Uloz_do_table(nameMeas, value.ToString(), 1);
                frm.Uloz_do_table("U_TP14_ON_MAX", value.ToString(), 1);


                nameMeas = "U_TP15_Q8_OFF_MIN";
                MUXNastav(MUX0.uhit, MUX1.uhit, MUX2.uhit, MUX3.uhit, MUX4.U17, MUX5.IK5, MUX6.U19, MUX7.uhit);
                DMUXNastav(0, 0, 0, 0, 7, 3, 0, 0);
                MNastav(MERVST.NAP, 0);
                wait.ms(100);
                CekejNaInterval(nameMeas, out value, 1);
                frm.Uloz_do_table(nameMeas, value.ToString(), 1);
                frm.Uloz_do_table("U_TP15_Q8_OFF_MAX", value.ToString(), 1);

                nameMeas = "I_D7_ON_MIN";
                MNastav(MERVST.IK_KLID, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(nameMeas, value.ToString(), 1);
                frm.Uloz_do_table("I_D7_ON_MAX", value.ToString(), 1);

                OdpojSignal();
            }

        }
    }
}
