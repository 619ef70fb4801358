/*
 * Runs production test steps for a modem board on the tester and records each reading in the
 * results grid through frm.Uloz_do_table. Most steps follow the same pattern: route signals with
 * MUXNastav/DMUXNastav, set supplies and outputs with ZNastav/BINNastav, wait, measure, store,
 * then release the routing with OdpojSignal. Many readings are stored under both a MIN and a MAX
 * name so that one measurement fills both limit rows. KOM_KONT_VYR_CISLA reads the module EEPROM
 * and sets the shared vyr_c_modemu, path_ini and ini, which KOMUNIKACE_MODEM and OdpojModem then
 * rely on, so it has to run first. Parametry of the battery class walks the grid rows and sends
 * each parameter name to the routine that measures it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Myarray;
using Tester;
using Telves.Comms.Core.Enums;
using static Testovani.Testy;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class elcorLite_d_2G_modP
        {
            #region Konstanty
            /// <summary>
            /// Command strings for the modem's serial AT interface and the replies awaited for
            /// them; ModemAnswer receives a command together with the text it waits for. For
            /// example, CPIN is sent and CPIN_OK is expected back.
            /// </summary>
            static string OK = "OK";
            static string IMEI = "AT+CGSN";
            static string FW = "AT+CGMR";
            static string ATE = "ATE0";
            static string REVISION = "Revision:";
            static string REVISION_LTE = "+CGMR:";
            static string CPIN = "AT+CPIN?";
            static string CPIN_OK = "+CPIN: READY";
            /// <summary>
            /// Two power-down command sets; the routines here send only POWER_DOWN_LTE, and they
            /// wait for OK rather than POWER_DOWN_OK.
            /// </summary>
            static string POWER_DOWN = "AT+CPOWD=1";
            static string POWER_DOWN_OK = "NORMAL POWER DOWN";
            static string POWER_DOWN_LTE = "AT+CPOF";
            /// <summary>
            /// Retry counts passed to ModemAnswer: repeatWakeup (25) for the SIM readiness check,
            /// and repeatRead (7) for each command read from the test file.
            /// </summary>
            static byte repeatWakeup = 25;
            static byte repeatRead = 7;

            /// <summary>
            /// Every EEPROM routine here writes and reads the module-info record at this I2C
            /// address and offset 0, so a write test and a later read test touch the same bytes.
            /// </summary>
            static byte EEPROM_I2C_address = 0xAA; //170d
            static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;


            /// <summary>
            /// The INA current read in TIME_PULZ_ON_LTE_MIN passes 0x80 and 0x01 as literals. These
            /// equal AdrModul and AdrUR.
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


            #endregion
            #region Metody

            /// <summary>
            /// Runs the LTE modem checks as one chain: start-up timing, SIM presence, supply
            /// voltage, a scripted AT exchange, power-down, currents, then shutdown of the tester.
            /// Each step depends on the routing and outputs left by the one before it. A missing
            /// SIM or a missing command file throws and stops the chain at that point.
            /// </summary>
            static void TIME_PULZ_ON_LTE_MIN()
            {
                string testName = nameof(TIME_PULZ_ON_LTE_MIN);
                double hod;
                byte[] storage = new byte[2];

                // Every ModemAnswer call in this method uses usbC1, opened here at 115200 baud.
                usbC1.Open_Desc("PPZ148C1", 115200);

                // The first routing is held for 200 ms before MUX1 switches from _7 to _1 and
                // DMUX1 to 0x03. The tester timing starts only after both routings have been given
                // time to settle.
                ZNastav(3, 0);
                BINNastav(BINPIN.BIN4, true);
                MUXNastav(MUX0._7, MUX1._7, MUX2._1, MUX3._6, MUX4._7, MUX5._7, MUX6._7, MUX7._7);
                DMUXNastav((UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x06, (UInt16)0x05, (UInt16)0x00, (UInt16)0x00);
                wait.ms(200);
                MUXNastav(MUX0._7, MUX1._1, MUX2._7, MUX3._6, MUX4._7, MUX5._7, MUX6._7, MUX7._7);
                DMUXNastav((UInt16)0x00, (UInt16)0x03, (UInt16)0x00, (UInt16)0x00, (UInt16)0x06, (UInt16)0x05, (UInt16)0x00, (UInt16)0x00);
                wait.ms(200);
                // ChybaTester runs right after TStart(true), and TCti reads the result after a 10
                // s wait. The wait therefore has to cover the full measurement.
                tester.TStart(true); ChybaTester();
                wait.s(10);
                hod = tester.TCti();
                // One reading fills both the MIN and the MAX rows, so both limits are judged
                // against the same value.
                frm.Uloz_do_table(testName, hod.ToString(),2);
                //alternativa k TIME_PULZ_ON_LTE_MAX testu
                frm.Uloz_do_table("TIME_PULZ_ON_LTE_MAX", hod.ToString(), 2);

                //detekuj SIM kartu
                MUXNastav(MUX0._7, MUX1._1, MUX2._7, MUX3._7, MUX4._6, MUX5._5, MUX6._7, MUX7._7);
                DMUXNastav((UInt16)0x00, (UInt16)0x03, (UInt16)0x00, (UInt16)0x00, (UInt16)0x06, (UInt16)0x05, (UInt16)0x00, (UInt16)0x00);
                wait.s(2);
                // Sends AT+CPIN? up to 25 times. If +CPIN: READY never comes back, the exception
                // aborts every later step in this method.
                if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup)) { throw new Exception("Nebyla vložená SIM karta"); }


                testName = "VDD_EXT_28V_LTE_MIN";
                // MUX6._2 and MUX7._3 connect the measured point, and SRV1 selects the measuring
                // range. MCti reads after a 100 ms settle.
                MUXNastav(MUX0._7, MUX1._1, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._3);
                DMUXNastav((UInt16)0x00, (UInt16)0x03, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x07);
                MNastav(MERVST.SRV1, 0);
                wait.ms(100);
                MCti(out hod);
                frm.Uloz_do_table(testName, hod.ToString(), 2);
                //alternativa k VDD_EXT_28V_LTE_MAX testu
                frm.Uloz_do_table("VDD_EXT_28V_LTE_MAX", hod.ToString(), 2);


                //testy na modem
                string AT, odpoved;
                testName = "TEST_MODEM_LTE";
                bool ret = false;

                MUXNastav(MUX0._7, MUX1._1, MUX2._7, MUX3._7, MUX4._6, MUX5._5, MUX6._7, MUX7._7);
                DMUXNastav((UInt16)0x00, (UInt16)0x03, (UInt16)0x00, (UInt16)0x00, (UInt16)0x06, (UInt16)0x05, (UInt16)0x00, (UInt16)0x00);

                //pokud je pouzit soubor
                string pathFile;
                // Application.StartupPath and the grid's PATH cell are joined as plain strings, so
                // the cell value has to carry any separator it needs.
                pathFile = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                if (!File.Exists(pathFile)) { throw new Exception("(!File.Exists(" + pathFile + "))"); }

                MonitorPrint("\r\n==========\r\nkontrola podle souboru");

                // The file holds alternating lines: an AT command, then its expected reply.
                // Reading stops at the first empty line or at end of file.
                StreamReader sr = new StreamReader(pathFile, System.Text.Encoding.Default, false);
                while (!(string.IsNullOrEmpty(AT = sr.ReadLine())))
                {
                    odpoved = sr.ReadLine();
                    // The first failing pair sets ret to false and ends the loop, so later
                    // commands are never sent. An empty file leaves ret false. Example: with three
                    // pairs where the second fails, the result is ERR and the third command is
                    // skipped.
                    if (!ModemAnswer(usbC1, usbC1, AT, odpoved, repeatRead)) { ret = false; break; }
                    ret = true;
                }
                sr.Close();
                frm.Uloz_do_table(testName, ret ? "OK" : "ERR");



                // The power-down reply is allowed two tries, and its result is not checked, so a
                // missing OK does not fail the test.
                ModemAnswer(usbC1, usbC1, POWER_DOWN_LTE, OK, 2);

                wait.s(15);//pockej na zaslani do cloudu

                //test basic proudu
                testName = "IVST_3V_LTE_MIN";
                // SRV5 is selected on the routing left by the AT test. CekejNaInterval receives
                // the test name and returns the value through hod.
                MNastav(MERVST.SRV5, 0);
                wait.ms(100);
                CekejNaInterval(testName, out hod);
                frm.Uloz_do_table(testName, hod.ToString(), 2);
                //alternativa k IVST_3V_LTE_MAX testu
                frm.Uloz_do_table("IVST_3V_LTE_MAX", hod.ToString(), 2);


                // MUX3._3 and MUX6._2 are used together with DMUX3 0x03. The supply voltage is
                // read on SRV1 after 100 ms.
                testName = "U_NAP38_3V_LTE_MIN";
                MUXNastav(MUX0._7, MUX1._1, MUX2._7, MUX3._3, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav((UInt16)0x00, (UInt16)0x03, (UInt16)0x00, (UInt16)0x03, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00);
                MNastav(MERVST.SRV1, 0);
                wait.ms(100);
                MCti(out hod);
                frm.Uloz_do_table(testName, hod.ToString(), 2);
                //alternativa k U_NAP38_3V_LTE_MAX testu
                frm.Uloz_do_table("U_NAP38_3V_LTE_MAX", hod.ToString(), 2);
                

                //test  proudu ON
                testName = "U_Q4_Q8_ON_LTE_MIN";
                MUXNastav(MUX0._7, MUX1._1, MUX2._5, MUX3._7, MUX4._7, MUX5._2, MUX6._7, MUX7._7);
                DMUXNastav((UInt16)0x00, (UInt16)0x03, (UInt16)0x07, (UInt16)0x00, (UInt16)0x00, (UInt16)0x03, (UInt16)0x00, (UInt16)0x00);
                // BIN7 is on only for the 1 s settle and the read, and it is switched off before
                // the value is stored.
                BINNastav(BINPIN.BIN7, true);
                MNastav(MERVST.SRV0, 0);
                wait.ms(1000);
                MCti(out hod);
                BINNastav(BINPIN.BIN7, false);
                frm.Uloz_do_table(testName, hod.ToString(), 2);
                //alternativa k U_Q4_Q8_ON_LTE_MAX testu
                frm.Uloz_do_table("U_Q4_Q8_ON_LTE_MAX", hod.ToString(), 2);

                //test proudu modemu
                testName = "INA_I_38mA_LTE_MIN";
                // This routing carries the I2C lines used for the reading below. The batteries and
                // the modem enable are then switched on, and the board gets 5 s before the first
                // read.
                MUXNastav(MUX0._7, MUX1._1, MUX2._6, MUX3._6, MUX4._7, MUX5._7, MUX6._6, MUX7._7);
                DMUXNastav((UInt16)0x00, (UInt16)0x03, (UInt16)0x06, (UInt16)0x04, (UInt16)0x00, (UInt16)0x00, (UInt16)0x06, (UInt16)0x00);

                ZNastav(3, 3);//zapnute baterky
                BINNastav(BINPIN.BIN4, true);//prip baterky
                BINNastav(BINPIN.BIN10, true);//enable modemu
                BINNastav(BINPIN.BIN1, true);


                //nemusí v prvním pokusu sedět
                wait.ms(5000);
                // Up to 5 reads are made. pokusu counts in-range reads and ends the loop early
                // once three are reached; these reads need not be consecutive. An out-of-range
                // read is followed by a 1 s pause.
                int pokusu = 3;
                for (int i = 0; i < 5; i++)
                {

                    CteniI2C(0x80, 0x01, ref storage, storage.Length, 4);
                    // Two bytes from register 0x01 are turned into a count by
                    // MyArray.BuffToUInt16Otoc, multiplied by 2.5e-6 and divided by 0.068.
                    // Example: a count of 1000 gives 0.0025 / 0.068 ≈ 0.0368.
                    hod = MyArray.BuffToUInt16Otoc(storage, 0) * 2.5e-6 / 0.068;
                    MonitorPrint(hod + "\r\n");
                    // The limits come from the grid values divided by 1000. Both comparisons are
                    // strict, so a reading exactly on a limit counts as out of range.
                    if (((Convert.ToDouble(Hodnota(testName)) / 1000) < hod) && (Convert.ToDouble(Hodnota("INA_I_38mA_LTE_MAX")) / 1000) > hod)
                    { pokusu--; if (pokusu <= 0) { break; } }
                    else
                    {
                        // hod is cleared so that, if the last attempt is out of range, the value
                        // stored below is 0 rather than that stale reading.
                        hod = 0;
                        wait.ms(1000);
                    }
                }

                // The stored value is whatever hod holds after the last attempt: the last in-range
                // reading, or 0 if the final read failed.
                frm.Uloz_do_table(testName, hod.ToString(), 2);
                //alternativa k INA_I_38mA_LTE_MAX testu
                frm.Uloz_do_table("INA_I_38mA_LTE_MAX", hod.ToString(), 2);


                // All binary outputs are reset through the UInt16 overload and both supplies are
                // set to 0. Only after that is BIN9 raised and the signals disconnected.
                BINNastav((UInt16)0);
                ZNastav(0, 0);
                BINNastav(BINPIN.BIN9, true);//STOP PPZ148!!!! OMG

                wait.s(1);
                OdpojSignal();

            }

            /// <summary>
            /// Writes the module-info record to the EEPROM. The module type comes from
            /// OPERACE_TEST_PARAM_MODULU, the serial number from the serial text box, and the PCB
            /// version from HeliosVER_DPS(). The result is recorded as OK without reading back;
            /// EEPROM_LTE_RD performs the comparison.
            /// </summary>
            static void EEPROM_LTE_WR()
            {
                string testName = nameof(EEPROM_LTE_WR);
                // The record layout is chosen by casting OPERACE_TEST_PARAM_MODULU to
                // TYP_MODULE_INFO, so the same value must be in effect when EEPROM_LTE_RD runs.
                var EEPROM_WR = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)(OPERACE_TEST_PARAM_MODULU));
                byte[] buff = new byte[EEPROM_WR.moduleInfo.GetStructSize()];

                MUXNastav(MUX0._7, MUX1._7, MUX2._6, MUX3._6, MUX4._7, MUX5._7, MUX6._6, MUX7._7);
                DMUXNastav((UInt16)0x00, (UInt16)0x00, (UInt16)0x06, (UInt16)0x04, (UInt16)0x00, (UInt16)0x00, (UInt16)0x06, (UInt16)0x00);
                ZNastav(3, 3);
                BINNastav(BINPIN.BIN4, true);
                BINNastav(BINPIN.BIN10, true);
                wait.ms(100);

                // Convert.ToUInt32 throws on empty, non-numeric or out-of-range text, and that
                // stops the write before anything is sent.
                EEPROM_WR.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                EEPROM_WR.moduleInfo.PCBver = HeliosVER_DPS();

                buff = EEPROM_WR.moduleInfo.Serialize();
                // The serialized record is written from offset 0. The 200 ms wait before reporting
                // gives the EEPROM time to finish the write.
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, buff, 4);//zapis info o modulu
                wait.ms(200);
                frm.Uloz_do_table(testName, "OK");

                OdpojSignal();
            }

            /// <summary>
            /// Builds the expected record the same way EEPROM_LTE_WR does, reads the stored record
            /// back, and records OK only when IsEqual finds them equal. The serial text box must
            /// therefore still hold the value that was written.
            /// </summary>
            static void EEPROM_LTE_RD()
            {
                string testName = nameof(EEPROM_LTE_RD);
                var EEPROM_WR = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)(OPERACE_TEST_PARAM_MODULU));

                var EEPROM_RD = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)(OPERACE_TEST_PARAM_MODULU));
                // The buffer is sized from the record structure, so the read length always matches
                // the record that was written.
                byte[] buff = new byte[EEPROM_RD.moduleInfo.GetStructSize()];//stejne velké sruktury

                MUXNastav(MUX0._7, MUX1._7, MUX2._6, MUX3._6, MUX4._7, MUX5._7, MUX6._6, MUX7._7);
                DMUXNastav((UInt16)0x00, (UInt16)0x00, (UInt16)0x06, (UInt16)0x04, (UInt16)0x00, (UInt16)0x00, (UInt16)0x06, (UInt16)0x00);
                ZNastav(3, 3);
                BINNastav(BINPIN.BIN4, true);
                BINNastav(BINPIN.BIN10, true);
                wait.ms(100);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref buff, buff.Length, 4);
                EEPROM_RD.moduleInfo.Deserialize(buff);

                EEPROM_WR.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                EEPROM_WR.moduleInfo.PCBver = HeliosVER_DPS();

                // EEPROM_WR here holds only expected values; nothing is written to the device in
                // this method.
                frm.Uloz_do_table(testName, EEPROM_WR.IsEqual(EEPROM_RD) ? "OK" : "ERR");

                OdpojSignal();
            }
            /// <summary>
            /// Measures the same point twice: first with MUX4._7, then with MUX4._0 and DMUX4 0x01.
            /// Each reading fills its own MIN and MAX pair.
            /// </summary>
            static void U_MOD_ON_MIN()
            {
                string testName = nameof(U_MOD_ON_MIN);

                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._3, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav((UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x03, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00);
                // The 3.5 supply and BIN4 are applied on an initial routing and held for 500 ms
                // before MUX1 and DMUX1 switch the point onto the meter.
                ZNastav(3.5, 0);
                BINNastav(BINPIN.BIN4, true);
                wait.ms(500);
                MUXNastav(MUX0._7, MUX1._1, MUX2._7, MUX3._3, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav((UInt16)0x00, (UInt16)0x03, (UInt16)0x00, (UInt16)0x03, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00);
                MNastav(MERVST.SRV1, 0);
                wait.ms(1000);
                double hod;
                MCti(out hod);
                frm.Uloz_do_table(testName, hod.ToString(), 2);
                //alternativa k U_MOD_ON_MAX testu
                frm.Uloz_do_table("U_MOD_ON_MAX", hod.ToString(), 2);
                
                testName = "U_MOD_OFF_MIN";
                // Only MUX4 and DMUX4 change from the ON step. The off value is read through
                // CekejNaInterval with an extra argument of 2 instead of a single MCti.
                MUXNastav(MUX0._7, MUX1._1, MUX2._7, MUX3._3, MUX4._0, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav((UInt16)0x00, (UInt16)0x03, (UInt16)0x00, (UInt16)0x03, (UInt16)0x01, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00);
                MNastav(MERVST.SRV1, 0);
                wait.ms(1000);
                CekejNaInterval(testName, out hod, 2);
                frm.Uloz_do_table(testName, hod.ToString(), 2);
                //alternativa k U_MOD_OFF_MAX testu
                frm.Uloz_do_table("U_MOD_OFF_MAX", hod.ToString(), 2);

                OdpojSignal();
            }


            /// <summary>
            /// Takes four readings in order, each reusing the outputs set by the one before. BIN6
            /// is set at the start and BIN8 partway through, and both stay on until OdpojSignal.
            /// </summary>
            static void U_TP13_OFF_MIN()
            {
                string testName = nameof(U_TP13_OFF_MIN);

                MUXNastav(MUX0._1, MUX1._3, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav((UInt16)0x03, (UInt16)0x07, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00);
                ZNastav(3.5, 0);
                BINNastav(BINPIN.BIN6, true);
                MNastav(MERVST.SRV1, 0);
                wait.ms(1000);
                double hod;
                MCti(out hod);
                frm.Uloz_do_table(testName, hod.ToString(), 1);
                //alternativa k U_TP13_OFF_MAX testu
                frm.Uloz_do_table("U_TP13_OFF_MAX", hod.ToString(), 1);


                testName = "U_TP13_ON_MIN";
                MUXNastav(MUX0._1, MUX1._3, MUX2._7, MUX3._7, MUX4._0, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav((UInt16)0x03, (UInt16)0x07, (UInt16)0x00, (UInt16)0x00, (UInt16)0x07, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00);
                wait.ms(200);
                // BIN8 is raised only after the new routing has had 200 ms to settle. It stays on
                // for the two readings that follow.
                BINNastav(BINPIN.BIN8, true);
                MNastav(MERVST.SRV1, 0);
                wait.ms(100);
                MCti(out hod);
                frm.Uloz_do_table(testName, hod.ToString(), 2);
                //alternativa k U_TP13_ON_MAX testu
                frm.Uloz_do_table("U_TP13_ON_MAX", hod.ToString(), 2);


                testName = "U_TP15_Q6_OFF_MIN";
                MUXNastav(MUX0._1, MUX1._7, MUX2._7, MUX3._7, MUX4._0, MUX5._3, MUX6._2, MUX7._7);
                DMUXNastav((UInt16)0x03, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x07, (UInt16)0x03, (UInt16)0x00, (UInt16)0x00);
                MNastav(MERVST.SRV1, 0);
                wait.ms(100);
                // This reading runs with BIN8 still on; CekejNaInterval supplies the value.
                CekejNaInterval(testName, out hod);
                frm.Uloz_do_table(testName, hod.ToString(), 1);
                //alternativa k U_TP15_Q6_OFF_MAX testu
                frm.Uloz_do_table("U_TP15_Q6_OFF_MAX", hod.ToString(), 1);

                testName = "I_D6_ON_MIN";
                // Only the meter range changes to SRV5. The routing from the previous step is
                // reused.
                MNastav(MERVST.SRV5, 0);
                wait.ms(100);
                MCti(out hod);
                frm.Uloz_do_table(testName, hod.ToString(), 1);
                //alternativa k I_D6_ON_MAX testu
                frm.Uloz_do_table("I_D6_ON_MAX", hod.ToString(), 1);

                OdpojSignal();
            }

            /// <summary>
            /// Follows the same four-step order as U_TP13_OFF_MIN, with different DMUX values and
            /// different result names.
            /// </summary>
            static void U_TP14_OFF_MIN()
            {
                string testName = nameof(U_TP14_OFF_MIN);

                MUXNastav(MUX0._1, MUX1._3, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav((UInt16)0x03, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00);
                ZNastav(3.5, 0);
                BINNastav(BINPIN.BIN6, true);
                MNastav(MERVST.SRV1, 0);
                wait.ms(1000);
                double hod;
                MCti(out hod);
                frm.Uloz_do_table(testName, hod.ToString(), 1);
                //alternativa k U_TP14_OFF_MAX testu
                frm.Uloz_do_table("U_TP14_OFF_MAX", hod.ToString(), 1);


                testName = "U_TP14_ON_MIN";
                MUXNastav(MUX0._1, MUX1._3, MUX2._7, MUX3._7, MUX4._0, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav((UInt16)0x03, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00);
                wait.ms(200);
                BINNastav(BINPIN.BIN8, true);
                MNastav(MERVST.SRV1, 0);
                wait.ms(100);
                MCti(out hod);
                frm.Uloz_do_table(testName, hod.ToString(), 2);
                //alternativa k U_TP14_ON_MAX testu
                frm.Uloz_do_table("U_TP14_ON_MAX", hod.ToString(), 2);


                testName = "U_TP15_Q8_OFF_MIN";
                MUXNastav(MUX0._1, MUX1._7, MUX2._7, MUX3._7, MUX4._0, MUX5._3, MUX6._2, MUX7._7);
                DMUXNastav((UInt16)0x03, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x07, (UInt16)0x03, (UInt16)0x00, (UInt16)0x00);
                MNastav(MERVST.SRV1, 0);
                wait.ms(100);
                CekejNaInterval(testName, out hod);
                frm.Uloz_do_table(testName, hod.ToString(), 1);
                //alternativa k U_TP15_Q8_OFF_MAX testu
                frm.Uloz_do_table("U_TP15_Q8_OFF_MAX", hod.ToString(), 1);

                testName = "I_D7_ON_MIN";
                MNastav(MERVST.SRV5, 0);
                wait.ms(100);
                MCti(out hod);
                frm.Uloz_do_table(testName, hod.ToString(), 1);
                //alternativa k I_D7_ON_MAX testu
                frm.Uloz_do_table("I_D7_ON_MAX", hod.ToString(), 1);

                OdpojSignal();
            }


            /// <summary>
            /// Same write sequence as EEPROM_LTE_WR, but the record type is fixed to E2GLITE_MOD_P
            /// instead of coming from OPERACE_TEST_PARAM_MODULU.
            /// </summary>
            static void EEPROM_2Glite_ModA_WR()
            {
                string testName = nameof(EEPROM_2Glite_ModA_WR);
                var EEPROM_WR = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.E2GLITE_MOD_P);
                byte[] buff = new byte[EEPROM_WR.moduleInfo.GetStructSize()];

                MUXNastav(MUX0._7, MUX1._7, MUX2._6, MUX3._6, MUX4._7, MUX5._7, MUX6._6, MUX7._7);
                DMUXNastav((UInt16)0x00, (UInt16)0x00, (UInt16)0x06, (UInt16)0x04, (UInt16)0x00, (UInt16)0x00, (UInt16)0x06, (UInt16)0x00);
                ZNastav(3, 3);
                BINNastav(BINPIN.BIN4, true);
                BINNastav(BINPIN.BIN10, true);
                wait.ms(100);

                EEPROM_WR.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                EEPROM_WR.moduleInfo.PCBver = HeliosVER_DPS();

                buff = EEPROM_WR.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, buff, 4);//zapis info o modulu
                wait.ms(200);
                frm.Uloz_do_table(testName, "OK");

                OdpojSignal();
            }

            /// <summary>
            /// Read-back check for EEPROM_2Glite_ModA_WR. It uses the same fixed E2GLITE_MOD_P
            /// type, so the expected and stored records share one layout.
            /// </summary>
            static void EEPROM_2Glite_ModA_RD()
            {
                string testName = nameof(EEPROM_2Glite_ModA_RD);
                var EEPROM_WR = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.E2GLITE_MOD_P);

                var EEPROM_RD = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.E2GLITE_MOD_P);
                byte[] buff = new byte[EEPROM_RD.moduleInfo.GetStructSize()];//stejne velké sruktury

                MUXNastav(MUX0._7, MUX1._7, MUX2._6, MUX3._6, MUX4._7, MUX5._7, MUX6._6, MUX7._7);
                DMUXNastav((UInt16)0x00, (UInt16)0x00, (UInt16)0x06, (UInt16)0x04, (UInt16)0x00, (UInt16)0x00, (UInt16)0x06, (UInt16)0x00);
                ZNastav(3, 3);
                BINNastav(BINPIN.BIN4, true);
                BINNastav(BINPIN.BIN10, true);
                wait.ms(100);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref buff, buff.Length, 4);
                EEPROM_RD.moduleInfo.Deserialize(buff);

                EEPROM_WR.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                EEPROM_WR.moduleInfo.PCBver = HeliosVER_DPS();

                frm.Uloz_do_table(testName, EEPROM_WR.IsEqual(EEPROM_RD) ? "OK" : "ERR");

                OdpojSignal();
            }

            /// <summary>
            /// Reads the module-info record and sets the shared vyr_c_modemu, path_ini and ini.
            /// KOMUNIKACE_MODEM and OdpojModem depend on these, so this method has to run before
            /// them. It then measures the idle current.
            /// </summary>
            static void KOM_KONT_VYR_CISLA()
            {
                string testName = nameof(KOM_KONT_VYR_CISLA);

                double hod;

                // The record is parsed with the E2GLITE_MOD_C layout, even though the write
                // routines here use other layouts.
                EEPROM.WRITE_M24C01 EEPROM_RD = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.E2GLITE_MOD_C);
                byte[] buff = new byte[EEPROM_RD.moduleInfo.GetStructSize()];//stejne velké sruktury

                MUXNastav(MUX0._7, MUX1._7, MUX2._6, MUX3._6, MUX4._7, MUX5._7, MUX6._6, MUX7._7);
                DMUXNastav((UInt16)0x00, (UInt16)0x00, (UInt16)0x06, (UInt16)0x04, (UInt16)0x00, (UInt16)0x00, (UInt16)0x06, (UInt16)0x00);
                // Both supplies are set to 3.6, and the board gets 2 s before the EEPROM is read.
                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.BIN4, true);
                BINNastav(BINPIN.BIN10, true);
                wait.ms(2000);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref buff, buff.Length, 4);
                EEPROM_RD.moduleInfo.Deserialize(buff);
                // The check compares strings. If the text box holds "0123" and the EEPROM holds
                // 123, the stored serial reads "123" and the result is ERR.
                vyr_c_modemu = EEPROM_RD.moduleInfo.serialNo.ToString();
                frm.Uloz_do_table(testName, vyr_c_modemu == frm.txtVyrC.Text ? "OK" : "ERR");


                testName = "KOM_TYP_MODEMU";
                frm.Uloz_do_table(testName, NazevModemu(vyr_c_modemu));

                // The INI path is chosen from the module info just read. The reader stored in ini
                // is used by the later modem communication steps.
                path_ini = PathINI(EEPROM_RD.moduleInfo);
                ini = new IniReaderModem(path_ini);


                testName = "KOM_I_KLID_MIN";
                wait.ms(2000);
                MNastav(MERVST.SRV5, 0);
                // CekejNaInterval fills hod first, then CtiPrumer overwrites it. The value stored
                // is therefore the average from CtiPrumer.
                CekejNaInterval(testName, out hod, 3, 100, 5000, 200);//aktuálně diagnostický proud testFW 
                CtiPrumer(out hod);
                frm.Uloz_do_table(testName, hod.ToString(), 1);
                //alternativa k KOM_I_KLID_MAX testu
                frm.Uloz_do_table("KOM_I_KLID_MAX", hod.ToString(), 1);

                OdpojSignal();//nasazuji kliduv

            }

            /// <summary>
            /// Throws when ini has not been set. Otherwise it powers the board, opens usbC1 at the
            /// baud rate from the INI, waits the configured switch-on time, and runs
            /// TEST_KOMUNIKACE_MODEM with the serial number read earlier.
            /// </summary>
            static void KOMUNIKACE_MODEM()
            {
                if (ini == null) throw new Exception("Soubor neexistuje! " + path_ini);
                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.BIN4, true);
                BINNastav(BINPIN.BIN10, true);

                MUXNastav(MUX0._0, MUX1._7, MUX2._7, MUX3._7, MUX4._6, MUX5._5, MUX6._7, MUX7._1);//PPZ148p MOD p - p ?
                DMUXNastav((UInt16)0x07, (UInt16)0x00, (UInt16)0x00, (UInt16)0x00, (UInt16)0x06, (UInt16)0x05, (UInt16)0x00, (UInt16)0x04);

                // CONFIG/RYCHLOST_PORT sets the baud rate, with 57600 used when the key is absent.
                usbC1.Open_Desc("PPZ148C1", ini.GetUInt("CONFIG", "RYCHLOST_PORT", 57600));
             
                // CONFIG/CAS_ZAP gives the wait in seconds before the first command, and defaults
                // to 1.
                wait.s(ini.GetUInt("CONFIG", "CAS_ZAP", 1));
                TEST_KOMUNIKACE_MODEM(ini, vyr_c_modemu);
            }

            /// <summary>
            /// Sends the last entry of the INI's AT_prikazy section, with that entry's answer,
            /// retry count and timeout. It does nothing when ini is null.
            /// </summary>
            static void OdpojModem()
            {
                if (ini == null) return;
                try
                {
                    // Any exception is swallowed, including a bad retry or timeout value that
                    // fails Convert.ToByte or Convert.ToUInt32, so this call never stops the
                    // caller.
                    var dict = ini.GetDictLast("AT_prikazy");
                    ModemAnswer(usbC1, usbC1, dict[IniReaderModem.tvalue.command], dict[IniReaderModem.tvalue.answer], Convert.ToByte(dict[IniReaderModem.tvalue.retry]), Convert.ToUInt32(dict[IniReaderModem.tvalue.timeout]));
                }
                catch
                { }
            }

            #endregion

        }

        public static partial class elcorLite_d_baterie_HBL_03U
        {
            /// <summary>
            /// Takes the selected grid rows and calls the routine for each parameter name. The
            /// tester is closed at the end whatever happens.
            /// </summary>
            public static void Parametry()
            {
                System.Data.DataTable dt = (System.Data.DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken.
                    // Otherwise the empty filter selects every row.
                    System.Data.DataRow[] queryRowsArray = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // This early return sits inside the try block, so the finally still calls
                    // Tester_Close even though the tester was never opened.
                    if (queryRowsArray == null || queryRowsArray.Length.Equals(0)) return;

                    // The tester and usbC0 are opened only after at least one row has been
                    // selected.
                    Tester_Open("PPZ360", 10);
                    usbC0.Open_Desc("PPZ148C0", 38400);

                    foreach (var row in queryRowsArray)
                    {
                        //pokud je již výsledek v buňce ULOZ tak to ignoruj (netestuj) 
                        string testName = row["PARAMETR"].ToString();
                        // A row is skipped when its name is empty or it already holds a measured
                        // value. So when a routine fills both a MIN and a MAX row, the partner row
                        // is skipped and the measurement runs once.
                        if (string.IsNullOrEmpty(testName) || !string.IsNullOrEmpty(Namereno(testName))) continue;
                        frm.Blikej_gridem(testName);

                        // The switch has no default branch, so a parameter name not listed here is
                        // silently left unmeasured.
                        switch (testName)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif(); break;
                            case "VER_DPS":
                                VER_DPS(); break;

                            case "Iklid_3V_MIN":
                            case "Iklid_3V_MAX":
                                Iklid_3V_MIN(); break;

                            case "KONT_VYR_CISLA":
                                KONT_VYR_CISLA(); break;
                            case "EEPROM_HBL_03U_WR":
                                EEPROM_HBL_03U_WR(); break;
                            case "KALIBZ0P_3V6":
                            case "VBAT_3V6_MIN":
                            case "VBAT_3V6_MAX":
                            case "EEPROM_U_MIN":
                            case "EEPROM_U_MAX":
                            case "I_ZKRAT_3V7_MIN":
                            case "I_ZKRAT_3V7_MAX":
                                KALIBZ0P_3V6(); break;
                            case "I_ZKRAT_2V_MIN":
                            case "I_ZKRAT_2V_MAX":
                                I_ZKRAT_2V_MIN(); break;

                            case "I_VYST_330_MIN":
                            case "I_VYST_330_MAX":
                            case "R9_MIN":
                            case "R9_MAX":
                            case "R30_MIN":
                            case "R30_MAX":
                            case "Q2_Q4_MIN":
                            case "Q2_Q4_MAX":
                            case "I_MAX_MIN":
                            case "I_MAX_MAX":
                            case "U_I_MAX_MIN":
                            case "U_I_MAX_MAX":
                                I_VYST_330_MIN(); break;
                            case "D1_MIN":
                            case "D1_MAX":
                                D1_MIN(); break;
                            case "EEPROM_HBL_03U_RD":
                                EEPROM_HBL_03U_RD(); break;
                            case "VBAT_MIN":
                            case "VBAT_MAX":
                                VBAT_MIN(); break;

                            case "EEPROM2_U_MIN":
                            case "EEPROM2_U_MAX":
                            case "U_COMP_MIN":
                            case "U_COMP_MAX":
                            case "I_ZKRAT_MIN":
                            case "I_ZKRAT_MAX":
                                EEPROM2_U_MIN(); break;

                            case "I_MAX_BATERIE_MIN":
                            case "I_MAX_BATERIE_MAX":
                                I_MAX_BATERIE_MIN(); break;

                            case "U_COMP_OFF_MIN":
                            case "U_COMP_OFF_MAX":
                            case "U_COMP_ON_MIN":
                            case "U_COMP_ON_MAX":
                                U_COMP_OFF_MIN(); break;

                            case "EEPROM_HBL_03_WR":
                                EEPROM_HBL_03_WR(); break;
                            case "EEPROM_HBL_03_RD":
                                EEPROM_HBL_03_RD(); break;
                        }
                    }
                }
                finally
                {
                    // Runs on a normal finish, on the early return and on any exception thrown by
                    // a test routine.
                    Tester_Close();
                }
            }
        }
    }
}
