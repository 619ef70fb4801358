/*
 * Drives the board test. Parametry walks the selected grid rows, opens a tester and dispatches
 * each parameter name to a routine; a finally block closes the tester. KALIBZ_Z0P, U_START_MIN,
 * IKL_MIN and VER_FW set MUX/DMUX routes, BIN outputs, meter mode and a 3.6 V source, wait, store
 * their readings through frm.Uloz_do_table and then call OdpojSignal. LOAD_MSP instead builds an
 * image containing the serialized module info and programs it through USBFlashPro430.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Ciselniky;
using EEPROM;
using MODBUS;
using ModbusPPZ;
using Telves.Comms.Core.Enums;

using Tester;






namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class elcor3_klav2
        {
            const int MspListIndex = 0x023E; // 574 - ELCOR_PLUS_MSP_T1-S1
            const int maxPokusu = 20;
            /// <summary>
            /// Address handed to AplicCRC together with the serialized module info in LOAD_MSP.
            /// </summary>
            const ushort ADDR_MODULE_INFO = 0x19C0;

            public static void Parametry()
            {
                DataTable dtGrid = (DataTable)frm.grid.DataSource;

                try
                {
                    // With the TESTUJ column visible, only rows marked 1 are taken. Otherwise the
                    // empty filter makes Select return every row.
                    DataRow[] rows = dtGrid.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (rows == null || rows.Length.Equals(0))
                        return;

                    // Picks the tester from characters 3 to 5 of the typed serial number.
                    // Substring throws if the text is shorter than five characters.
                    if (frm.txtVyrC.Text.Substring(2, 3).Equals("620"))
                        Tester_Open("PPZ368", 10);
                    else
                        Tester_Open("PPZ309", 10);

                    foreach (DataRow row in rows)
                    {
                        string parametr = row["PARAMETR"].ToString();

                        // Skips a row when Namereno returns non-empty text for it. The MIN and MAX
                        // labels of a pair route to one routine that stores both names.
                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr)))
                            continue;

                        frm.Blikej_gridem(parametr);

                        // Names without a case label do nothing. S1 to S6 all call TestKlaves, and
                        // POLE, POLE_D_VYR_C and TESTER_VYR_C all call Tester_identif.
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
                            case "KALIBZ_Z0P":
                                KALIBZ_Z0P();
                                break;
                            case "U_START_MIN":
                            case "U_START_MAX":
                                U_START_MIN();
                                break;
                            case "LOAD_MSP":
                                LOAD_MSP();
                                break;
                            case "IKL_MIN":
                            case "IKL_MAX":
                                IKL_MIN();
                                break;
                            case "VER_FW":
                            case "I_PROV_MIN":
                            case "I_PROV_MAX":
                                VER_FW();
                                break;
                            case "U_PIEZO_MIN":
                            case "U_PIEZO_MAX":
                                U_PIEZO_MIN();
                                break;
                            case "M_U_GND_MIN":
                            case "M_U_GND_MAX":
                            case "M_U_MIN":
                            case "M_U_MAX":
                                M_U_GND_MIN();
                                break;
                            case "S1"://tlacitko ENTER
                                TestKlaves();
                                break;
                            case "S2"://K1
                                TestKlaves();
                                break;
                            case "S3"://K2
                                TestKlaves();
                                break;
                            case "S4"://ESC
                                TestKlaves();
                                break;
                            case "S5"://NAHORU
                                TestKlaves();
                                break;
                            case "S6"://DOLU
                                TestKlaves();
                                break;
                        }
                    }
                }
                finally
                {
                    // Runs even when a routine throws, for example at the U_START check, so the
                    // tester is closed either way.
                    Tester_Close();
                }
            }

            /// <summary>
            /// Returns the fixture to a released state. It sets BIN to 0, opens every MUX and DMUX,
            /// calls DMUXEnable with false for ELCOR_PLUS, and sets the meter and source to zero.
            /// </summary>
            static void OdpojSignal()
            {
                BINNastav(0); // !!!!!!!!!!!!!!!!!!

                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.OPEN, MUX3.OPEN, MUX4.OPEN, MUX5.OPEN, MUX6.OPEN, MUX7.OPEN);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.OPEN, (ushort)DMUX3.OPEN, (ushort)DMUX4.OPEN, (ushort)DMUX5.OPEN, (ushort)DMUX6.OPEN, (ushort)DMUX7.OPEN);
                DMUXEnable(ModbusPPZ.ADDR.ELCOR_PLUS, false);

                MNastav(MERVST.FVrychlost, 0);
                ZNastav(0, 0);
            }

            static void KALIBZ_Z0P()
            {
                string parametr = "KALIBZ_Z0P";

                MUXNastav(MUX0.ZAVADA1, MUX1.OPEN, MUX2.OPEN, MUX3.KLAV, MUX4.OPEN, MUX5.OPEN, MUX6.OPEN, MUX7.OPEN);
                DMUXNastav((ushort)DMUX0.ZAV1, (ushort)DMUX1.OPEN, (ushort)DMUX2.OPEN, (ushort)DMUX3.OPEN, (ushort)DMUX4.OPEN, (ushort)DMUX5.OPEN, (ushort)DMUX6.OPEN, (ushort)DMUX7.OPEN);
                BINNastav(0); // !!!!!!!!!!!!!!!!!!

                MNastav(MERVST.FVrychlost, 0);
                ZNastav(3.6, 0);   //////nasimulovat baterky 3v6
                wait.ms(1000);  //cekej na init EDT


                // KalibZ0 receives the 3.6 V source value and 0.2, and its return value is stored
                // directly.
                double hodnota = KalibZ0(3.6, 0.2);
                frm.Uloz_do_table(parametr, hodnota.ToString(), 3);

                OdpojSignal();
            }

            static void U_START_MIN()
            {
                string parametr = "U_START_MIN";

                MUXNastav(MUX0.ZAVADA1, MUX1.OPEN, MUX2.OPEN, MUX3.KLAV, MUX4.OPEN, MUX5.OPEN, MUX6.OPEN, MUX7.OPEN);
                DMUXNastav((ushort)DMUX0.plus, (ushort)DMUX1.OPEN, (ushort)DMUX2.OPEN, (ushort)DMUX3.OPEN, (ushort)DMUX4.OPEN, (ushort)DMUX5.OPEN, (ushort)DMUX6.OPEN, (ushort)DMUX7.OPEN);
                // 0x02 + 0x20 is 0x22. Unlike IKL_MIN and VER_FW, bit 0x01 is not set here.
                BINNastav(0x02 + 0x20); // !!!!!!!!!!!!!!!!!!

                MNastav(MERVST.FVrychlost, 0);
                ZNastav(3.6, 0);   //////nasimulovat baterky 3v6
                // Allows only 100 ms to settle before the average, against 1 s or more in the
                // other routines of this file.
                wait.ms(100);

                double hodnota;
                CtiPrumer(out hodnota, 100, 300);
                
                frm.Uloz_do_table(parametr, hodnota.ToString(), 3);
                frm.Uloz_do_table(parametr.Replace("MIN", "MAX"), hodnota.ToString(), 3);

                OdpojSignal();


                // Runs after OdpojSignal, so the fixture is already released when this throws. If
                // Stav is false for either name, the message asks for the board to be put in the
                // fixture, and the finally in Parametry still closes the tester.
                if (!Stav(parametr) || !Stav(parametr.Replace("MIN", "MAX")))
                    throw new Exception("Vložte desku do přípravku");
            }

            static void LOAD_MSP()
            {
                string parametr = "LOAD_MSP";
                // The PATH cell of row frm.idRowGrid is appended directly to
                // Application.StartupPath, so it must begin with a path separator.
                string path_ELCOR_PLUS_T1_S1 = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();

                string path_ELCOR_PLUS_MSP_CRC = path_ELCOR_PLUS_T1_S1;


                // Builds the module info block. The serial number comes from the typed text, and
                // Convert.ToUInt32 throws on non-numeric or out-of-range text. The PCB version
                // comes from HeliosVER_DPS. The array sized by GetStructSize is replaced by the
                // result of Serialize.
                EEPROM.WRITE_M24C01 ee = new WRITE_M24C01(TYP_MODULE_INFO.ModulePlusT1);
                byte[] param = new byte[ee.moduleInfo.GetStructSize()];
                ee.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                ee.moduleInfo.PCBver = HeliosVER_DPS();
                param = ee.moduleInfo.Serialize();

                // AplicCRC receives the source image, ADDR_MODULE_INFO and the serialized block,
                // and returns the path of the file that is programmed and then deleted.
                path_ELCOR_PLUS_MSP_CRC = AplicCRC(path_ELCOR_PLUS_T1_S1, ADDR_MODULE_INFO, param);


                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.OPEN, MUX3.OPEN, MUX4.OPEN, MUX5.OPEN, MUX6.OPEN, MUX7.OPEN);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.OPEN, (ushort)DMUX3.OPEN, (ushort)DMUX4.OPEN, (ushort)DMUX5.OPEN, (ushort)DMUX6.OPEN, (ushort)DMUX7.OPEN);
                BINNastav(0x801);
                MNastav(MERVST.CEKANI, 0);
                ZNastav(3.6, 0);   //////nasimulovat baterky 3v6
                wait.ms(1000);  //cekej na init EDT

                // Programs that file with ProgMSP_SBW_all and MspListIndex. The report goes to the
                // monitor, and OK is written once Run returns.
                USBFLASHPRO430.USBFlashPro430.Run(new object[] { "ProgMSP_SBW_all", path_ELCOR_PLUS_MSP_CRC, MspListIndex });

                MonitorPrint(USBFLASHPRO430.USBFlashPro430.report);
                File.Delete(path_ELCOR_PLUS_MSP_CRC);

                frm.Uloz_do_table(parametr, "OK");
            }

            static void IKL_MIN()
            {
                string parametr = "IKL_MIN";

                MUXNastav(MUX0.ZAVADA1, MUX1.OPEN, MUX2.OPEN, MUX3.KLAV, MUX4.OPEN, MUX5.OPEN, MUX6.OPEN, MUX7.OPEN);
                DMUXNastav((ushort)DMUX0.p7, (ushort)DMUX1.OPEN, (ushort)DMUX2.OPEN, (ushort)DMUX3.plus, (ushort)DMUX4.OPEN, (ushort)DMUX5.OPEN, (ushort)DMUX6.OPEN, (ushort)DMUX7.OPEN);
                BINNastav(0x01); // !!!!!!!!!!!!!!!!!!    add A1

                MNastav(MERVST.FVrychlost, 0);
                ZNastav(3.6, 0);   //////nasimulovat baterky 3v6
                // The 5 s wait is the longest settle time in this file.
                wait.ms(5000);  //cekej na init EDT

                MUXNastav(MUX0.ZAVADA1, MUX1.OPEN, MUX2.OPEN, MUX3.KLAV, MUX4.OPEN, MUX5.ALG, MUX6.OPEN, MUX7.OPEN);
                DMUXNastav((ushort)DMUX0.p7, (ushort)DMUX1.OPEN, (ushort)DMUX2.OPEN, (ushort)DMUX3.plus, (ushort)DMUX4.OPEN, (ushort)DMUX5.adc3, (ushort)DMUX6.OPEN, (ushort)DMUX7.OPEN);

                double hodnota;  //generovani prurazu
                CekejNaInterval(out hodnota, 0, 0.1, 100, 12000);   //na max zavady musi byt stale zapnuto

                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.OPEN, MUX3.KLAV, MUX4.OPEN, MUX5.ALG, MUX6.OPEN, MUX7.PLUS);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.OPEN, (ushort)DMUX3.plus, (ushort)DMUX4.OPEN, (ushort)DMUX5.adc3, (ushort)DMUX6.OPEN, (ushort)DMUX7.kalgnd);
                wait.ms(200);
                CtiPrumer(out hodnota, 100, 300);
                // Scales by -4e-06, half the factor used in IKL_VCC_CPU2_VZAL0V0_MIN, so a reading
                // of -25000 is stored as 0.1.
                hodnota *= -4e-06;

                frm.Uloz_do_table(parametr, hodnota.ToString(), 2);
                frm.Uloz_do_table(parametr.Replace("MIN", "MAX"), hodnota.ToString(), 2);

                OdpojSignal();
            }

            static void VER_FW()
            {
                string parametr = "VER_FW";
                double hodnota = 0;
                byte[] b = new byte[7];

                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.P1, MUX3.P2, MUX4.OPEN, MUX5.OPEN, MUX6.P1, MUX7.OPEN);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.p7, (ushort)DMUX3.p7, (ushort)DMUX4.OPEN, (ushort)DMUX5.OPEN, (ushort)DMUX6.p7, (ushort)DMUX7.OPEN);
                BINNastav(0x01); // !!!!!!!!!!!!!!!!!!    add A1
                MNastav(MERVST.ZN_TPR, 0);
                ZNastav(3.6, 0);   //////nasimulovat baterky 3v6
                wait.ms(1000);  //cekej na init EDT

                // Fills the 7-byte buffer through CteniI2C with 0x90 and 0x77; only b[2] and b[3]
                // are used.
                CteniI2C(0x90, 0x77, ref b, b.Length, 4);
                // Combines b[3] with b[2] in hundredths. With b[3]=2, b[2]=15 gives 2.15 and
                // b[2]=5 gives 2.05. A b[2] of 100 or more carries into the integer part, so 150
                // adds 1.5.
                hodnota = b[3] + b[2] / 100.0;

                frm.Uloz_do_table("VER_FW", hodnota.ToString(), 3);

                parametr = "I_PROV_MIN";

                // Writes one zero byte at 0x05 through OPERACE_EDT_INIC. After 1 s the averaged
                // reading is stored under both I_PROV names.
                ZapisI2C(OPERACE_EDT_INIC, 0x05, new byte[1], 4);
                wait.ms(1000);
                CtiPrumer(out hodnota, 100, 300);

                frm.Uloz_do_table(parametr, hodnota.ToString(), 3);
                frm.Uloz_do_table(parametr.Replace("MIN", "MAX"), hodnota.ToString(), 3);

                OdpojSignal();
            }
        }
    }
}
