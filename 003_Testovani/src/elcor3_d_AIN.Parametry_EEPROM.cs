/*
 * Drives the tester through the AI module checks listed in the form grid. Parametry selects the
 * rows to run, opens the tester and the usbC0 link, and reads the board version into verDPS. It
 * then dispatches each row by its PARAMETR name to a routine that routes signals, powers the
 * board, measures or talks to it, and stores results with frm.Uloz_do_table. Several names map to
 * one routine, which stores values under all of its names in one call. Routines that use Modbus
 * first call NastavKomunikaci or repeat its routing, and most routines end with OdpojSignal,
 * leaving the board unpowered.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.IO;


using AHoHASP;
using MODBUS;
using Tester;
using ELCOR3MODULY;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_d_AIN
        {
            /// <summary>
            /// Board version read once per run in Parametry. PROG adds it to fac_IdHwDps and the
            /// EEPROM routines store it as PCBver, so they rely on Parametry having set it first.
            /// </summary>
            static byte verDPS;
            /// <summary>
            /// Modbus slave address used for every register and coil call in this class.
            /// </summary>
            private const int AdrModul = 244;
            private const int AdrBroadcast = 0;
            /// <summary>
            /// I2C device address of the module-info EEPROM, used by EEPROM and EEPROM_TEST.
            /// </summary>
            private const byte EEPROM_I2C_address = 0xA4;
            private const byte EEPROM_ADDR_T_MODULE_INFO = 0;
            private const double kons_proudu = 3.814697266e-07;
            private const int repeatCom = 20;

            public static void Parametry()
            {
                DataTable tabTestyMereni = (DataTable)frm.grid.DataSource;
                ReplaceFW(ref tabTestyMereni);

                try
                {
                    //vyber testy, ktere se budou provadet
                    DataRow[] rows = tabTestyMereni.Select(frm.grid.Columns["TESTUJ"].Visible ?
                                                           "TESTUJ = 1" : "");
                    // With the TESTUJ column hidden, the empty filter selects every row. An empty
                    // selection returns before any hardware is opened.
                    if (rows == null || rows.Length == 0) return;


                    // The tester is opened first, then the usbC0 converter at 38400 baud that
                    // carries all Modbus traffic; verDPS is read only after both are open.
                    Tester_Open("PPZ333", 10);

                    usbC0.Open_Desc("PPZ148C0", 38400);
                    verDPS = HeliosVER_DPS();

                    //procházení tabulky testů a jejich volání
                    foreach (DataRow r in rows)
                    {

                        string s = r["PARAMETR"].ToString();
                        // Skips blank names and any row for which Namereno returns a non-empty
                        // string. Grouped routines store results under all their names, and this
                        // check keeps such a routine from running again for each name whose result
                        // Namereno reports.
                        if (string.IsNullOrEmpty(s) || !string.IsNullOrEmpty(Namereno(s))) continue;


                        frm.Blikej_gridem(s);

                        // Names without a case fall to default and are ignored, so their rows get
                        // no result.
                        switch (s)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C": Tester_identif(); break;

                            case "VER_DPS": VER_DPS(); break;

                            case "KALIBZ0P": KALIBZ0P(); break;
                            case "PROG_LOADER":
                            // Either programming name runs PROG, which stores results under both
                            // names.
                            case "PROG_SW": PROG(); break;
                            case "VER_SW_CPU": VER_SW_CPU(); break;
                            case "STATUS": STATUS(); break;
                            case "EEPROM": EEPROM(); break;
                            case "EEPROM_TEST": EEPROM_TEST(); break;

                            case "VCC_CPU2_Q1_OFF_MIN":
                            case "VCC_CPU2_Q1_OFF_MAX":
                            case "VCC_CPU2_Q1_ON_ZATEZ_MIN":
                            case "VCC_CPU2_Q1_ON_ZATEZ_MAX":
                            case "dU_Q1_MIN":
                            case "dU_Q1_MAX":
                            case "IKL_Q1_ON_MIN":
                            case "IKL_Q1_ON_MAX":
                            case "IKL_Q1_OFF_MIN":
                            // One call fills all ten names; the routine writes each averaged
                            // reading to its MIN and MAX row.
                            case "IKL_Q1_OFF_MAX": VCC_CPU2_Q1_OFF_MIN(); break;

                            case "VCC_ADC_Q3_OFF_MIN":
                            case "VCC_ADC_Q3_OFF_MAX":
                            case "VCC_ADC_Q3_ON_ZATEZ_MIN":
                            case "VCC_ADC_Q3_ON_ZATEZ_MAX":
                            case "dU_Q3_MIN":
                            case "dU_Q3_MAX":
                                // One call fills all six names, in the same MIN/MAX pairing.
                                VCC_ADC_Q3_OFF_MIN(); break;

                            case "R16_MIN":
                            case "R16_MAX":
                            case "R20_MIN":
                            case "R20_MAX":
                            case "R21_MIN":
                            case "R21_MAX":
                            case "R26_MIN":
                            case "R26_MAX":
                            case "KALIBZ1P_2V5":
                            case "AI1_IREF_4MA":
                            case "AI1_AI1_4MA_MIN":
                            case "AI1_AI1_4MA_MAX":
                            case "AI2_AI1_4MA_MIN":
                            case "AI2_AI1_4MA_MAX":
                            case "AI1_4MA_ERR_MIN":
                            case "AI1_4MA_ERR_MAX":
                            case "AI2_IREF_4MA":
                            case "AI1_AI2_4MA_MIN":
                            case "AI1_AI2_4MA_MAX":
                            case "AI2_AI2_4MA_MIN":
                            case "AI2_AI2_4MA_MAX":
                            case "AI2_4MA_ERR_MIN":
                            case "AI2_4MA_ERR_MAX":
                            case "KALIBZ1P_12V5":
                            case "AI1_IREF_20MA":
                            case "AI1_AI1_20MA_MIN":
                            case "AI1_AI1_20MA_MAX":
                            case "AI2_AI1_20MA_MIN":
                            case "AI2_AI1_20MA_MAX":
                            case "AI1_20MA_ERR_MIN":
                            case "AI1_20MA_ERR_MAX":
                            case "AI2_IREF_20MA":
                            case "AI1_AI2_20MA_MIN":
                            case "AI1_AI2_20MA_MAX":
                            case "AI2_AI2_20MA_MIN":
                            case "AI2_AI2_20MA_MAX":
                            case "AI2_20MA_ERR_MIN":
                            case "AI2_20MA_ERR_MAX":
                                R16_MIN(); break;

                            case "TEST_CPU": TEST_CPU(); break;

                            default: break;
                        }
                    }
                }
                finally
                {

                    // Runs on normal completion, on any exception from a test and on the early
                    // return above, so Tester_Close is called whenever Parametry leaves the try
                    // block.
                    Tester_Close();
                }

            }

            #region fce

            /// <summary>
            /// Powers the board down in a fixed order. BIN outputs and the supply go to zero first,
            /// then the routing changes with every DMUX channel at 0. A 2 s pause follows, and only
            /// then is the final routing applied.
            /// </summary>
            private static void OdpojSignal()
            {
                //vypne modul
                BINNastav(0x0000);
                ZNastav(0, 0);
                MUXNastav(MUX0.V7, MUX1.V7, MUX2.V4, MUX3.V7, MUX4.V7, MUX5.V7, MUX6.V2, MUX7.V7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(2000);
                //odpojuje USBC0
                MUXNastav(MUX0.V7, MUX1.V7, MUX2.V7, MUX3.V7, MUX4.V7, MUX5.V7, MUX6.V2, MUX7.V7);
            }
            /// <summary>
            /// Powers the board with the usbC0 routing, enables communication by adding 0x0010 to
            /// the BIN word, then polls register 1 of AdrModul until it answers. Up to 20 attempts
            /// are made, with a 1 s wait after each failure, and the 20th failure (i == 19) throws.
            /// A set frm.StopTest returns early without confirming that the module answered.
            /// </summary>
            static void NastavKomunikaci()
            {
                MUXNastav(MUX0.V6, MUX1.V5, MUX2.V7, MUX3.V7, MUX4.V7, MUX5.V7, MUX6.V7, MUX7.V7);
                DMUXNastav(7, 7, 0, 0, 0, 0, 0, 0);
                BINNastav(0x0001);


                ZNastav(3.6, 0);
                wait.ms(100);

                //povoleni komunikace
                BINNastav(0x0011);
                wait.ms(500);

                uint i;
                for (i = 0; i < 20; i++)
                {
                    if (frm.StopTest) return;
                    long mid;
                    try
                    {
                        // The value read into mid is discarded; only whether the read throws
                        // matters.
                        Modbus.CtiRegModbus(usbC0, out mid, AdrModul, 1, 1, 0x01);    //alespon jeden; ten prvni
                    }
                    catch (Exception)
                    {
                        if (i == 19) throw new Exception("CPU na usbC0 nekomunikuje");
                        else
                        {
                            wait.ms(1000);
                            continue;
                        }
                    }
                    // Reached only after a successful read, ending the retry loop.
                    break;

                }

            }
            static void KALIBZ0P()
            {
                string par = "KALIBZ0P";
                MUXNastav(MUX0.V3, MUX1.V7, MUX2.V7, MUX3.V2, MUX4.V7, MUX5.V7, MUX6.V7, MUX7.V7);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0x0000);
                MNastav(MERVST.PROUD_DC_6_7mA, 0);
                ZNastav(3.6, 0);
                wait.ms(1000);

                // The offset returned by KalibZ0 is stored directly as the KALIBZ0P result.
                double offset = KalibZ0(3.6, 0.2); //impedance
                frm.Uloz_do_table(par, offset.ToString(), 3);
                OdpojSignal();
            }
            static void PROG()
            {
                string par = "PROG_LOADER";
                // The module-info image goes to a temporary file in the application folder,
                // despite the variable name. It is flashed and then deleted, and an exception
                // before File.Delete leaves the file in place.
                string desktopPath = Application.StartupPath + @"\module_flash.bin";
                Modul moduleInfo = new Modul(Modul.TYP_MODULE_INFO.AI_Module);                 // inicializace pameti na moduleInfo

                // += adds the board version to whatever value the Modul constructor placed in
                // fac_IdHwDps.
                moduleInfo.AIConst.fac_IdHwDps += verDPS;
                // Convert.ToUInt32 throws on a non-numeric or out-of-range serial number in
                // txtVyrC, before any hardware is touched.
                moduleInfo.AIConst.fac_VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
                moduleInfo.SaveToFile(desktopPath);

                MUXNastav(MUX0.V7, MUX1.V7, MUX2.V7, MUX3.V7, MUX4.V7, MUX5.V7, MUX6.V7, MUX7.V7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0x0001);
                ZNastav(3.6, 0);
                wait.ms(100);
                // BIN switches to 0x0811 only after the board has had 100 ms of supply with
                // 0x0001.
                BINNastav(0x0811);
                wait.ms(200);

                // The flash steps run in order. The pages are erased, then the loader image, the
                // application image and the module-info file are written, the last at the address
                // the Modul object reports. Only then come BootDisable and Run, followed by a 3 s
                // wait before the temporary file is deleted.
                USBFLASHPROEFM.USBFlashProEFM.Inic("EFM32JG12BxxxF1024", true);
                USBFLASHPROEFM.USBFlashProEFM.ErasePages();
                USBFLASHPROEFM.USBFlashProEFM.Prog_file_s32(Application.StartupPath + GetPath("PROG_LOADER"));
                USBFLASHPROEFM.USBFlashProEFM.Prog_file_s32(Application.StartupPath + GetPath("PROG_SW"));
                USBFLASHPROEFM.USBFlashProEFM.Prog_file(desktopPath, moduleInfo.GetFlashAddr());
                USBFLASHPROEFM.USBFlashProEFM.BootDisable();
                USBFLASHPROEFM.USBFlashProEFM.Run();
                wait.ms(3000);
                File.Delete(desktopPath);

                // Both programming rows receive the same USBFlashProEFM.OK() result.
                frm.Uloz_do_table(par, USBFLASHPROEFM.USBFlashProEFM.OK());
                frm.Uloz_do_table("PROG_SW", USBFLASHPROEFM.USBFlashProEFM.OK());
                OdpojSignal();
            }
            static void VER_SW_CPU()
            {
                string par = "VER_SW_CPU";
                byte[] data = new byte[8];
                NastavKomunikaci();
              
                // Reads register 1 as raw bytes, and the first two form the version: bytes 3 and 5
                // give "3.05". The 8-byte array allocated above is replaced by the out parameter.
                Modbus.CtiRegModbus(usbC0, out data, AdrModul, 1, 1, false, 2);    //alespon jeden; ten prvni
                frm.Uloz_do_table(par, string.Format("{0}.{1:00}", data[0], data[1]));

                long vyrc;
                // Reads two registers from address 2 as one number and compares it with the serial
                // number in txtVyrC. A mismatch throws with the read value padded to ten digits,
                // so 12345 becomes 0000012345.
                Modbus.CtiRegModbus(usbC0, out vyrc, AdrModul, 2, 2, 0x02);

                if (vyrc != Convert.ToUInt32(frm.txtVyrC.Text))
                    throw new Exception("VYR_C DPS(" + vyrc.ToString("0000000000") + ")");

            }
            static void STATUS()
            {
                string par = "STATUS";
                string errBits = string.Empty;
                long status = 0;
                NastavKomunikaci();


                // Polls the four status registers up to 15 times with 1 s between tries, stopping
                // as soon as the masked value is 0. If it never reaches 0, the value from the last
                // try is decoded.
                for (int i = 15; i > 0; i--)
                {
                    Modbus.CtiRegModbus(usbC0, out  status, AdrModul, 382, 4, 0x02);
                    // 0x1800000000 is 0x18 shifted left by 32, so bits 35 and 36 are cleared and
                    // never keep the loop polling.
                    status &= ~((long)0x1800000000);
                    if (status == 0) break;
                    wait.ms(1000);
                }

                // Only bits 0 to 7 become DEVICE_STATUS names joined with "; ". A status of 5
                // lists the names for the values 1 and 4.
                for (int i = 0; i < 8; i++)
                {
                    int bit = (1 << i);
                    if (Convert.ToBoolean(status & bit)) errBits += ((Param_NV.DEVICE_STATUS)bit) + "; ";
                }
                // With no named bit set, the numeric status is stored instead: 0 gives "0", and a
                // value with only higher bits set, such as 256, is stored as "256".
                if (!string.IsNullOrEmpty(errBits)) errBits = errBits.TrimEnd("; ".ToCharArray());
                else errBits = status.ToString();

                frm.Uloz_do_table(par, errBits);

            }
            /// <summary>
            /// Writes the serialized module info, with the serial number from txtVyrC and PCBver
            /// from verDPS, at offset 0. OK is stored as soon as ZapisI2C returns without throwing;
            /// the content is compared in EEPROM_TEST.
            /// </summary>
            static void EEPROM()
            {
                global::EEPROM.WRITE_M24C01 eepromW = new global::EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.AI_Module);

                MUXNastav(MUX0.V7, MUX1.V7, MUX2.V6, MUX3.V6, MUX4.V7, MUX5.V7, MUX6.V6, MUX7.V0);
                DMUXNastav(0, 0, 7, 7, 0, 0, 7, 7);
                BINNastav(0x0001);
                ZNastav(3.6, 0);
                wait.ms(500);



                eepromW.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                eepromW.moduleInfo.PCBver = verDPS;
                byte[] data = eepromW.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, 0, data, 4);
                frm.Uloz_do_table("EEPROM", "OK");

                OdpojSignal();
            }
            static void EEPROM_TEST()
            {
                global::EEPROM.WRITE_M24C01 eepromW = new global::EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.AI_Module);
                global::EEPROM.WRITE_M24C01 eepromR = new global::EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.AI_Module);
                byte[] data = new byte[eepromR.moduleInfo.GetStructSize()];
                MUXNastav(MUX0.V7, MUX1.V7, MUX2.V6, MUX3.V6, MUX4.V7, MUX5.V7, MUX6.V6, MUX7.V7);
                DMUXNastav(0, 0, 7, 7, 0, 0, 7, 0);
                BINNastav(0x0001);
                MNastav(MERVST.PROUD_DC_6_7mA, 0);
                ZNastav(3.6, 0);
                wait.ms(500);


                // When NecteniI2C returns false for this address, ERR is stored before throwing,
                // so the row keeps a result even though the step aborts.
                if (!NecteniI2C(EEPROM_I2C_address, 0x00))
                {
                    frm.Uloz_do_table("EEPROM_TEST", "ERR");
                    throw new Exception("EEPROM odpovída na více adres");
                }

                // The expected object is filled the same way as in EEPROM, so the comparison uses
                // the same serial number and board version that were written.
                eepromW.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                eepromW.moduleInfo.PCBver = verDPS;
                // Reads GetStructSize bytes, the same length the data buffer was allocated with.
                CteniI2C(EEPROM_I2C_address, 0, ref data, (int)eepromR.moduleInfo.GetStructSize(), 4);
                eepromR.moduleInfo.Deserialize(data);

                frm.Uloz_do_table("EEPROM_TEST", (eepromW.IsEqual(eepromR) ? "OK" : "ERR"));
                OdpojSignal();
            }
            /// <summary>
            /// Takes five averaged readings in sequence, each stored under both its MIN and MAX
            /// name. The routing, BIN word, meter range and waits change between readings, and the
            /// supply stays at 3.6 until the final OdpojSignal.
            /// </summary>
            static void VCC_CPU2_Q1_OFF_MIN()
            {
                string par = "VCC_CPU2_Q1_OFF_MIN";


                MUXNastav(MUX0.V7, MUX1.V7, MUX2.V2, MUX3.V3, MUX4.V7, MUX5.V7, MUX6.V7, MUX7.V7);
                DMUXNastav(0, 0, 3, 2, 0, 0, 0, 0);
                BINNastav(0x0001);
                MNastav(MERVST.PROUD_DC_6_7mA, 0);
                ZNastav(3.6, 0);
                wait.ms(500);

                double val;
                CtiPrumer(out val, 100, 500);
                frm.Uloz_do_table(par, val.ToString(), 2);
                frm.Uloz_do_table("VCC_CPU2_Q1_OFF_MAX", val.ToString(), 2);


                par = "VCC_CPU2_Q1_ON_ZATEZ_MIN";
                MUXNastav(MUX0.V7, MUX1.V7, MUX2.V2, MUX3.V3, MUX4.V1, MUX5.V7, MUX6.V7, MUX7.V7);
                DMUXNastav(0, 0, 3, 2, 2, 0, 0, 0);
                BINNastav(0x0000 | 0x0010 | 0x0001);                       //2=zavedena spotreba Q1
                MNastav(MERVST.PROUD_DC_6_7mA, 0);
                ZNastav(3.6, 0);
                wait.ms(500);

                CtiPrumer(out val, 100, 500);
                frm.Uloz_do_table(par, val.ToString(), 2);
                frm.Uloz_do_table("VCC_CPU2_Q1_ON_ZATEZ_MAX", val.ToString(), 2);

                par = "dU_Q1_MIN";
                MUXNastav(MUX0.V7, MUX1.V7, MUX2.V5, MUX3.V2, MUX4.V1, MUX5.V7, MUX6.V7, MUX7.V7);
                DMUXNastav(0, 0, 0, 2, 2, 0, 0, 0);
                BINNastav(0x0000 | 0x0010 | 0x0001);                       //2=zavedena spotreba Q1
                // This reading uses the voltage range; the other readings in this routine use
                // current ranges.
                MNastav(MERVST.NAPETI_DC_5V, 0);
                ZNastav(3.6, 0);
                wait.ms(500);

                CtiPrumer(out val, 100, 500);
                frm.Uloz_do_table(par, val.ToString(), 2);
                frm.Uloz_do_table("dU_Q1_MAX", val.ToString(), 2);




                par = "IKL_Q1_ON_MIN";
                // Same routing and BIN word as NastavKomunikaci, so the Modbus writes below travel
                // over usbC0.
                MUXNastav(MUX0.V6, MUX1.V5, MUX2.V7, MUX3.V7, MUX4.V7, MUX5.V7, MUX6.V7, MUX7.V7);
                DMUXNastav(7, 7, 0, 0, 0, 0, 0, 0);
                BINNastav(0x0000 | 0x0010 | 0x0001);                       //2=zavedena spotreba
                MNastav(MERVST.PROUD_DC_67uA, 0);
                ZNastav(3.6, 0);
                wait.ms(2000);

                // Write access to the service section is unlocked first and test mode is switched
                // on before the SleepMod coil is set. VCC_ADC_Q3_OFF_MIN repeats the same unlock
                // and test-mode steps before each of its coil writes.
                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 374, MODBUS.SECTION.Servisni, 3);
                wait.ms(500);
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.ZapVypTestMod, true, 3);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.SleepMod, true, 3);
                wait.ms(500);

                // The routing is then cleared to all V7 and zero DMUX channels, with a 2 s wait
                // before the longer averaged reading.
                MUXNastav(MUX0.V7, MUX1.V7, MUX2.V7, MUX3.V7, MUX4.V7, MUX5.V7, MUX6.V7, MUX7.V7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(2000);

                CtiPrumer(out val, 100, 1000);
                frm.Uloz_do_table(par, val.ToString(), 2);
                frm.Uloz_do_table("IKL_Q1_ON_MAX", val.ToString(), 2);



                par = "IKL_Q1_OFF_MIN";
                MUXNastav(MUX0.V7, MUX1.V7, MUX2.V7, MUX3.V7, MUX4.V7, MUX5.V7, MUX6.V7, MUX7.V7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                // BIN returns to 0x0001, dropping the 0x0010 bit set in the earlier steps, and the
                // 5 s wait that follows is the longest in this routine.
                BINNastav(0x0001);                       //2=zavedena spotreba
                MNastav(MERVST.PROUD_DC_67uA, 0);
                ZNastav(3.6, 0);
                wait.ms(5000);

                CtiPrumer(out val, 100, 500);
                frm.Uloz_do_table(par, val.ToString(), 2);
                frm.Uloz_do_table("IKL_Q1_OFF_MAX", val.ToString(), 2);

                OdpojSignal();




            }
            /// <summary>
            /// Switches the AVCC_ON coil over Modbus. The first averaged reading is taken after the
            /// coil is written true, and the next two after it is written false; each is stored
            /// under both its MIN and MAX name.
            /// </summary>
            static void VCC_ADC_Q3_OFF_MIN()
            {

                string par = "VCC_ADC_Q3_OFF_MIN";

                // A first power-up with all routing cleared, followed by the NastavKomunikaci
                // routing that carries the Modbus writes below over usbC0.
                MUXNastav(MUX0.V7, MUX1.V7, MUX2.V7, MUX3.V7, MUX4.V7, MUX5.V7, MUX6.V7, MUX7.V7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0x0001);
                MNastav(MERVST.PROUD_DC_6_7mA, 0);
                ZNastav(3.6, 0);
                wait.ms(100);

                MUXNastav(MUX0.V6, MUX1.V5, MUX2.V3, MUX3.V2, MUX4.V7, MUX5.V7, MUX6.V7, MUX7.V7);
                DMUXNastav(7, 7, 1, 0, 0, 0, 0, 0);
                BINNastav(0x0000 | 0x0010 | 0x0001);                       //2=zavedena spotreba
                MNastav(MERVST.PROUD_DC_6_7mA, 0);
                ZNastav(3.6, 0);
                wait.ms(500);

                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 374, MODBUS.SECTION.Servisni, 3);
                wait.ms(500);
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.ZapVypTestMod, true, 3);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.AVCC_ON, true, 3);
                wait.ms(1000);

                double val;
                CtiPrumer(out val, 100, 500);
                frm.Uloz_do_table(par, val.ToString(), 2);
                frm.Uloz_do_table("VCC_ADC_Q3_OFF_MAX", val.ToString(), 2);


                // Unlock and test mode are sent again, in the same order as above, before AVCC_ON
                // is written false.
                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 374, MODBUS.SECTION.Servisni, 3);
                wait.ms(500);
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.ZapVypTestMod, true, 3);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.AVCC_ON, false, 3);
                wait.ms(500);
                par = "VCC_ADC_Q3_ON_ZATEZ_MIN";
                MUXNastav(MUX0.V7, MUX1.V7, MUX2.V3, MUX3.V2, MUX4.V1, MUX5.V7, MUX6.V7, MUX7.V7);
                DMUXNastav(0, 0, 1, 0, 3, 0, 0, 0);
                BINNastav(0x0000 | 0x0010 | 0x0001);
                MNastav(MERVST.PROUD_DC_6_7mA, 0);
                ZNastav(3.6, 0);
                wait.ms(500);

                CtiPrumer(out val, 100, 500);
                frm.Uloz_do_table(par, val.ToString(), 2);
                frm.Uloz_do_table("VCC_ADC_Q3_ON_ZATEZ_MAX", val.ToString(), 2);



                par = "dU_Q3_MIN";
                MUXNastav(MUX0.V7, MUX1.V7, MUX2.V2, MUX3.V5, MUX4.V1, MUX5.V7, MUX6.V7, MUX7.V7);
                DMUXNastav(0, 0, 1, 2, 3, 0, 0, 0);
                BINNastav(0x0000 | 0x0010 | 0x0001);
                // Voltage range for the last reading, as in the dU step of VCC_CPU2_Q1_OFF_MIN.
                MNastav(MERVST.NAPETI_DC_5V, 0);
                ZNastav(3.6, 0);
                wait.ms(500);

                CtiPrumer(out val, 100, 500);
                frm.Uloz_do_table(par, val.ToString(), 2);
                frm.Uloz_do_table("dU_Q3_MAX", val.ToString(), 2);

                OdpojSignal();
            }
        
            #endregion
        }
    }
}
