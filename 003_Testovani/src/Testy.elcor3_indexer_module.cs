/*
 * Runs parameter-by-parameter tests on a tester for three nested test classes. Each class has a
 * Parametry entry point that picks rows from the grid, opens the tester and the ports usbC0 and
 * usbC1, and sends each row's PARAMETR name through a switch to a measurement method. A
 * measurement method sets the tester up through MUXNastav, DMUXNastav, BINNastav, MNastav and
 * ZNastav, waits, reads values, and writes the results back into the grid with frm.Uloz_do_table.
 * One method usually serves a group of names and stores all of them, often the same reading under
 * both a _MIN and a _MAX name. Tester_Close sits in a finally block, so it runs however the loop
 * ends.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using Telves.Comms.Core.Enums;
using System.Xml.Serialization;

namespace Testovani
{
    static partial class Testy
    {
        /// <summary>
        /// Tests for the elcor3 indexer module. Every measurement method here ends with
        /// OdpojSignal, so each parameter starts from the same disconnected tester state no matter
        /// which parameter ran before it.
        /// </summary>
        public static class elcor3_indexer_module
        {
            /// <summary>
            /// I2C device address used by both EEPROM_WR and EEPROM_RD. The two must stay equal, or
            /// the read-back compares against a different device.
            /// </summary>
            static byte EEPROM_I2C_address = 0xA8;
            /// <summary>
            /// Start offset of the module-info block in the EEPROM. Write and read share it, so
            /// EEPROM_RD reads back exactly the bytes EEPROM_WR stored.
            /// </summary>
            static byte EEPROM_ADDR_T_MODULE_INFO = 0x0;


			/// <summary>
			/// Entry point for this module. It filters the grid rows, opens the tester and both
			/// ports, and runs one measurement method per row. Several names map to one method
			/// because that method stores all of them in one pass.
			/// </summary>
			public static void Parametry()
            {
                // The grid's DataSource is cast directly to DataTable, so this assumes the grid
                // was bound to a table and not to a view or another source.
                DataTable dataTable = (DataTable)frm.grid.DataSource;

                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken. When
                    // it is hidden, an empty filter expression is passed instead.
                    DataRow[] dr = dataTable.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // This early return happens inside try, so the finally block still calls
                    // Tester_Close even though nothing was opened.
                    if (dr == null || dr.Length.Equals(0)) return;

                    // The tester is opened before the two ports. The measurement methods reach the
                    // tester and the ports only through these static handles.
                    Tester_Open("PPZ317", 10);
                    // Both ports run at 115200 here, while d_hlavice opens the same descriptors at
                    // 9600. TestKomunikace in TXD_L0_MIN runs at this rate.
                    usbC0.Open_Desc("PPZ148C0", 115200);
                    usbC1.Open_Desc("PPZ148C1", 115200);

                    foreach (DataRow row in dr)
                    {
                        string nazev = "";

                        #region PARAMETRY

                        nazev = row["PARAMETR"].ToString();
                        // A row is skipped when its name is empty or when Namereno returns a
                        // non-empty string for it. A grouped name that comes later in the grid
                        // reaches its shared method again unless Namereno reports a value for it.
                        if (String.IsNullOrEmpty(nazev) || !String.IsNullOrEmpty(Namereno(nazev))) continue;
                        // Marks the current row in the grid before its measurement starts.
                        frm.Blikej_gridem(nazev);

                        switch (nazev)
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
                                KalibZ0Nastav();
                                break;

                            // EEPROM_WR must run before EEPROM_RD for the comparison in EEPROM_RD
                            // to succeed. Rows run in the order Select returns them.
                            case "EEPROM_WR":
                                EEPROM_WR();
                                break;

                            case "EEPROM_RD":
                                EEPROM_RD();
                                break;

                            case "VLOZENI_DPS":
                                VLOZENI_DPS();
                                break;

                            case "IKL_VCC_PWDN_MIN":
                            case "IKL_VCC_PWDN_MAX":
                                IKL_VCC_PWDN_MIN();
                                break;

                            case "U_Q2_OFF_ZATEZ_MIN":
                            case "U_Q2_OFF_ZATEZ_MAX":
                            case "I_Q2_OFF_ZATEZ_MIN":
                            case "I_Q2_OFF_ZATEZ_MAX":
                            case "U_UP_ON_ZATEZ_MIN":
                            case "U_UP_ON_ZATEZ_MAX":
                            case "DU_Q2_ON_ZATEZ_MIN":
                            case "DU_Q2_ON_ZATEZ_MAX":
                            case "R11_MIN":
                            case "R11_MAX":
                            case "U_UP_ON_MIN":
                            case "U_UP_ON_MAX":
                                U_Q2_OFF_ZATEZ_MIN();
                                break;

                            case "TXD_L0_MIN":
                            case "TXD_L0_MAX":
                            case "TXD_L1_MIN":
                            case "TXD_L1_MAX":
                            case "RXD_L0_MIN":
                            case "RXD_L0_MAX":
                            case "RXD_L1_MIN":
                            case "RXD_L1_MAX":
                            case "TEST_KOM":
                                TXD_L0_MIN();
                                break;

                            case "CALIB_R":
                            case "R7_MIN":
                            case "R7_MAX":
                                R7_MIN();
                                break;

                            // Names with no case, such as names meant for another test class, are
                            // passed over silently.
                            default:
                                break;
                        }

                        #endregion
                    }
                }
                finally
                {
                    // Runs on normal completion, on the early return, and when a measurement
                    // throws, for example from Convert.ToUInt32 in the EEPROM methods.
                    Tester_Close();
                }
            }

            /// <summary>
            /// Returns the tester to its idle setup. All MUX channels are set to MUX_EMPTY, all
            /// DMUX values to 0, BIN to 0, the meter to MODE_VOLT_4, and both ZNastav values to 0.
            /// Every method in this class calls it last.
            /// </summary>
            private static void OdpojSignal()
            {
                //odpojení vsech signalu
                BINNastav(0);
                MUXNastav(Tester.MUX0.MUX_EMPTY, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_EMPTY, Tester.MUX3.MUX_EMPTY, Tester.MUX4.MUX_EMPTY, Tester.MUX5.MUX_EMPTY, Tester.MUX6.MUX_EMPTY, Tester.MUX7.MUX_EMPTY);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.MODE_VOLT_4, 0);
                ZNastav(0, 0);
            }

            /// <summary>
            /// Routes MUX2 to R2 and MUX7 to D1 with ZNastav(3.6, 0), waits one second, and lets
            /// KalibZ0 produce a calibration value from 3.6 and 0.2. The value is stored under
            /// KALIBZ_Z0P with the third argument 3 instead of the 2 used by most readings.
            /// </summary>
            private static void KalibZ0Nastav()
            {
                string nazev = "KALIBZ_Z0P";

                MUXNastav(Tester.MUX0.MUX_EMPTY, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_R2, Tester.MUX3.MUX_EMPTY, Tester.MUX4.MUX_EMPTY, Tester.MUX5.MUX_EMPTY, Tester.MUX6.MUX_EMPTY, Tester.MUX7.MUX_D1);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0);
                MNastav(Tester.MERVST.MODE_VOLT_4, 0);
                ZNastav(3.6, 0);
                // The one-second wait comes before KalibZ0, so the reading is taken after the
                // supply has been on that long.
                wait.ms(1000);

                double val = KalibZ0(3.6, 0.2);

                frm.Uloz_do_table(nazev, val.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Builds the module-info structure for ELCOR3_INDEXER, fills in the serial number and
            /// PCB version, serializes it, and writes it over I2C. Afterwards it records OK without
            /// reading anything back; that check is left to EEPROM_RD.
            /// </summary>
            private static void EEPROM_WR()
            {
                string nazev = "EEPROM_WR";

                EEPROM.WRITE_M24C01 target = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.ELCOR3_INDEXER);
                // Sized to the structure, but the Serialize call below replaces this array with
                // its own result.
                byte[] data = new byte[target.moduleInfo.GetStructSize()];

                // MUX2, MUX3 and MUX6 go to their RESET selections, and DMUX values of 7 are
                // placed in the same positions, before the write.
                MUXNastav(Tester.MUX0.MUX_EMPTY, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_RESET, Tester.MUX3.MUX_RESET2, Tester.MUX4.MUX_EMPTY, Tester.MUX5.MUX_EMPTY, Tester.MUX6.MUX_RESET, Tester.MUX7.MUX_EMPTY);
                DMUXNastav(0, 0, 7, 7, 0, 0, 7, 0);
                ZNastav(3.6, 0);
                BINNastav(0);
                wait.ms(500);

                //nastavím strukturu pro zapsaní k serial nosu
                target.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                target.moduleInfo.PCBver = HeliosVER_DPS();
                data = target.moduleInfo.Serialize();

                // The last argument, 4, is the same as in the matching CteniI2C call in EEPROM_RD.
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, data, 4);

                frm.Uloz_do_table(nazev, "OK");

                OdpojSignal();
            }


            /// <summary>
            /// Rebuilds the structure EEPROM_WR would write, from the same text box and
            /// HeliosVER_DPS, and reads the same number of bytes back from the same address and
            /// offset. It then compares the two with IsEqual. If the text box or PCB version
            /// changed between the write and the read, the result is ERR even if the EEPROM holds
            /// what was written.
            /// </summary>
            private static void EEPROM_RD()
            {
                string nazev = "EEPROM_RD";

                EEPROM.WRITE_M24C01 data = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.ELCOR3_INDEXER);
                EEPROM.WRITE_M24C01 dataRed = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.ELCOR3_INDEXER);
                // The buffer length and the read length both come from GetStructSize, so
                // Deserialize gets a buffer of exactly one structure.
                byte[] registr = new byte[dataRed.moduleInfo.GetStructSize()];

                // Uses the same routing and power setup as EEPROM_WR, so the read happens under
                // the same conditions as the write.
                MUXNastav(Tester.MUX0.MUX_EMPTY, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_RESET, Tester.MUX3.MUX_RESET2, Tester.MUX4.MUX_EMPTY, Tester.MUX5.MUX_EMPTY, Tester.MUX6.MUX_RESET, Tester.MUX7.MUX_EMPTY);
                DMUXNastav(0, 0, 7, 7, 0, 0, 7, 0);
                ZNastav(3.6, 0);
                BINNastav(0);
                wait.ms(500);

                //nastavím strukturu pro zapsaní k serial nosu
                data.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                data.moduleInfo.PCBver = HeliosVER_DPS();

                // registr is passed by ref, so CteniI2C may fill it or replace it before
                // Deserialize.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref registr, dataRed.moduleInfo.GetStructSize(), 4);

                dataRed.moduleInfo.Deserialize(registr);

                // IsEqual compares the expected structure with the one read back. Any mismatch is
                // stored as ERR.
                frm.Uloz_do_table(nazev, data.IsEqual(dataRed) ? "OK" : "ERR");

                OdpojSignal();
            }

            /// <summary>
            /// Routes MUX6 and MUX7 to D1 with DMUX6 set to 7, measures voltage, and stores the
            /// averaged reading under VLOZENI_DPS.
            /// </summary>
            private static void VLOZENI_DPS()
            {
                string nazev = "VLOZENI_DPS";
                double val_mer;

                MUXNastav(Tester.MUX0.MUX_EMPTY, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_EMPTY, Tester.MUX3.MUX_EMPTY, Tester.MUX4.MUX_EMPTY, Tester.MUX5.MUX_EMPTY, Tester.MUX6.MUX_D1, Tester.MUX7.MUX_D1);
                DMUXNastav(0, 0, 0, 0, 0, 0, 7, 0);
                BINNastav(0);
                MNastav(Tester.MERVST.MODE_VOLT_4, 0);
                ZNastav(3.6, 0);
                wait.ms(500);

                CtiPrumer(out val_mer, 100, 500);

                frm.Uloz_do_table(nazev, val_mer.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Measures current with MUX6 on 0INPWR after a two-second wait, longer than the 500 ms
            /// used elsewhere. The average is stored under both IKL_VCC_PWDN_MIN and
            /// IKL_VCC_PWDN_MAX, so one reading answers both limit rows.
            /// </summary>
            private static void IKL_VCC_PWDN_MIN()
            {
                string nazev = "IKL_VCC_PWDN_MIN";
                double val_mer;

                MUXNastav(Tester.MUX0.MUX_EMPTY, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_EMPTY, Tester.MUX3.MUX_EMPTY, Tester.MUX4.MUX_EMPTY, Tester.MUX5.MUX_EMPTY, Tester.MUX6.MUX_0INPWR, Tester.MUX7.MUX_EMPTY);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0);
                MNastav(Tester.MERVST.MODE_CURR_1, 0);
                ZNastav(3.6, 0);
                wait.ms(2000);

                // Uses 1000 as the second averaging argument, unlike the 500 used by most other
                // reads in this class.
                CtiPrumer(out val_mer, 100, 1000);
                frm.Uloz_do_table(nazev, val_mer.ToString(), 2);
                frm.Uloz_do_table("IKL_VCC_PWDN_MAX", val_mer.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Runs five tester setups in a fixed order and stores six results, each under both its
            /// _MIN and _MAX name. These are the voltage and current with Q2 off under load, the UP
            /// voltage under load, the Q2 voltage difference, R11 as a voltage-to-current ratio,
            /// and the UP voltage without the BIN load.
            /// </summary>
            private static void U_Q2_OFF_ZATEZ_MIN()
            {
                MUXNastav(Tester.MUX0.MUX_EMPTY, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_EMPTY, Tester.MUX3.MUX_R2, Tester.MUX4.MUX_EMPTY, Tester.MUX5.MUX_EMPTY, Tester.MUX6.MUX_EMPTY, Tester.MUX7.MUX_D1);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(2);
                MNastav(Tester.MERVST.MODE_VOLT_4, 0);
                ZNastav(3.6, 0);
                wait.ms(500);

                double val_mer;
                CtiPrumer(out val_mer, 100, 500);
                frm.Uloz_do_table("U_Q2_OFF_ZATEZ_MIN", val_mer.ToString(), 2);
                frm.Uloz_do_table("U_Q2_OFF_ZATEZ_MAX", val_mer.ToString(), 2);

                // Only the meter mode changes here, so the current is read with the same routing
                // and BIN 2 as the voltage just before it.
                MNastav(Tester.MERVST.MODE_CURR_1, 0);
                wait.ms(500);

                CtiPrumer(out val_mer, 100, 500);
                frm.Uloz_do_table("I_Q2_OFF_ZATEZ_MIN", val_mer.ToString(), 2);
                frm.Uloz_do_table("I_Q2_OFF_ZATEZ_MAX", val_mer.ToString(), 2);

                // Moves R2 to MUX2, adds 0INPWR on MUX6 and sets DMUX2 to 1 to take the loaded UP
                // voltage.
                MUXNastav(Tester.MUX0.MUX_EMPTY, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_R2, Tester.MUX3.MUX_EMPTY, Tester.MUX4.MUX_EMPTY, Tester.MUX5.MUX_EMPTY, Tester.MUX6.MUX_0INPWR, Tester.MUX7.MUX_D1);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                BINNastav(2);
                MNastav(Tester.MERVST.MODE_VOLT_4, 0);
                ZNastav(3.6, 0);
                wait.ms(500);

                CtiPrumer(out val_mer, 100, 500);
                frm.Uloz_do_table("U_UP_ON_ZATEZ_MIN", val_mer.ToString(), 2);
                frm.Uloz_do_table("U_UP_ON_ZATEZ_MAX", val_mer.ToString(), 2);
                

                // MUX2 and MUX3 select CDOWN and COUT, and the meter switches to MODE_VOLT_2, for
                // the voltage difference stored as DU_Q2_ON_ZATEZ.
                MUXNastav(Tester.MUX0.MUX_EMPTY, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_CDOWN, Tester.MUX3.MUX_COUT, Tester.MUX4.MUX_EMPTY, Tester.MUX5.MUX_EMPTY, Tester.MUX6.MUX_0INPWR, Tester.MUX7.MUX_EMPTY);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(2);
                MNastav(Tester.MERVST.MODE_VOLT_2, 0);

                ZNastav(3.6, 0);
                wait.ms(500);

                CtiPrumer(out val_mer, 100, 500);
                frm.Uloz_do_table("DU_Q2_ON_ZATEZ_MIN", val_mer.ToString(), 2);
                frm.Uloz_do_table("DU_Q2_ON_ZATEZ_MAX", val_mer.ToString(), 2);

                double temp;
                // Same signals as the previous step but with MUX2 and MUX3 swapped and DMUX2 set
                // to 1. This setup is used to derive R11.
                MUXNastav(Tester.MUX0.MUX_EMPTY, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_COUT, Tester.MUX3.MUX_CDOWN, Tester.MUX4.MUX_EMPTY, Tester.MUX5.MUX_EMPTY, Tester.MUX6.MUX_0INPWR, Tester.MUX7.MUX_EMPTY);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                BINNastav(2);

                MNastav(Tester.MERVST.MODE_VOLT_2, 0);
                ZNastav(3.6, 0);
                wait.ms(500);

                CtiPrumer(out val_mer, 100, 500);

                // The meter switches to current without a new wait, so temp is read right after
                // val_mer under the same routing.
                MNastav(Tester.MERVST.MODE_CURR_1, 0);

                CtiPrumer(out temp, 100, 500);
                // R11 is voltage divided by current. For example, 0.5 over 0.01 gives 50. A
                // current reading of zero gives infinity or NaN, which is then stored as text.
                val_mer /= temp;

                frm.Uloz_do_table("R11_MIN", val_mer.ToString(), 2);
                frm.Uloz_do_table("R11_MAX", val_mer.ToString(), 2);

                // The same routing as the UP-under-load step, but with BIN 0 and a one-second
                // wait. This gives the UP voltage without that load.
                MUXNastav(Tester.MUX0.MUX_EMPTY, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_R2, Tester.MUX3.MUX_EMPTY, Tester.MUX4.MUX_EMPTY, Tester.MUX5.MUX_EMPTY, Tester.MUX6.MUX_0INPWR, Tester.MUX7.MUX_D1);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                BINNastav(0);

                MNastav(Tester.MERVST.MODE_VOLT_4, 0);
                ZNastav(3.6, 0);
                wait.ms(1000);

                CtiPrumer(out val_mer, 100, 500);
                frm.Uloz_do_table("U_UP_ON_MIN", val_mer.ToString(), 2);
                frm.Uloz_do_table("U_UP_ON_MAX", val_mer.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Measures the TXD levels on L0 and L1 and the RXD levels on L0 and L1, each under
            /// both _MIN and _MAX names, then runs a communication test stored as TEST_KOM. The
            /// test relies on usbC0 and usbC1 having been opened by Parametry.
            /// </summary>
            private static void TXD_L0_MIN()
            {
                //sepnuti
                MUXNastav( Tester.MUX0.MUX_RXD01, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_EMPTY, Tester.MUX3.MUX_EMPTY, Tester.MUX4.MUX_EMPTY, Tester.MUX5.MUX_R1,
                            Tester.MUX6.MUX_EMPTY, Tester.MUX7.MUX_D1);

                // The position comments mark which DMUX argument belongs to which signal. Only
                // positions 0 and 5 are set to 7 for this reading.
                DMUXNastav(7, //RXD00
                           0, 0, 0, 
                           0, //RXD10
                           7, //TXD0 do L0
                           0, 0);
                BINNastav(0);
                MNastav(Tester.MERVST.MODE_VOLT_4, 0);
                ZNastav(3.6, 0);

                wait.ms(500);

                string nazev = "TXD_L0_MIN";
                double val_mer;

                CtiPrumer(out val_mer, 100, 500);
                frm.Uloz_do_table(nazev, val_mer.ToString(), 2);
                frm.Uloz_do_table("TXD_L0_MAX", val_mer.ToString(), 2);

                //druhy MUX
                MUXNastav(Tester.MUX0.MUX_RXD00, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_EMPTY, Tester.MUX3.MUX_EMPTY, Tester.MUX4.MUX_EMPTY, Tester.MUX5.MUX_R1,
                            Tester.MUX6.MUX_EMPTY, Tester.MUX7.MUX_D1);

                DMUXNastav(7, //RXD00
                           0, 0, 0, 
                           0, //RXD10
                           7, //TXD0 do L1
                           0, 0);
                BINNastav(0);
                MNastav(Tester.MERVST.MODE_VOLT_4, 0);
                ZNastav(3.6, 0);

                wait.ms(500);

                CtiPrumer(out val_mer, 100, 500);
                frm.Uloz_do_table("TXD_L1_MIN", val_mer.ToString(), 2);
                frm.Uloz_do_table("TXD_L1_MAX", val_mer.ToString(), 2);

                //rxd
                MUXNastav(Tester.MUX0.MUX_EMPTY, Tester.MUX1.MUX_RXD00, Tester.MUX2.MUX_EMPTY, Tester.MUX3.MUX_EMPTY, Tester.MUX4.MUX_RXD10, Tester.MUX5.MUX_EMPTY,
                            Tester.MUX6.MUX_EMPTY, Tester.MUX7.MUX_D1);

                DMUXNastav(0, 
                           7, //RXD00
                           0, 0, 
                           7, //RXD10
                           0,
                           0, 0);
                BINNastav(0);
                MNastav(Tester.MERVST.MODE_VOLT_4, 0);
                ZNastav(3.6, 0);

                wait.ms(500);

                CtiPrumer(out val_mer, 100, 500);
                frm.Uloz_do_table("RXD_L0_MIN", val_mer.ToString(), 2);
                frm.Uloz_do_table("RXD_L0_MAX", val_mer.ToString(), 2);

                //druhy MUX
                MUXNastav(Tester.MUX0.MUX_EMPTY, Tester.MUX1.MUX_RXD00, Tester.MUX2.MUX_EMPTY, Tester.MUX3.MUX_EMPTY, Tester.MUX4.MUX_EMPTY, Tester.MUX5.MUX_EMPTY,
                            Tester.MUX6.MUX_EMPTY, Tester.MUX7.MUX_D1);

                DMUXNastav(0, 
                           7, //RXD00
                           0, 0, 
                           7, //RXD10
                           0,
                           0, 0);
                BINNastav(0);
                MNastav(Tester.MERVST.MODE_VOLT_4, 0);
                ZNastav(3.6, 0);

                wait.ms(500);

                CtiPrumer(out val_mer, 100, 500);
                frm.Uloz_do_table("RXD_L1_MIN", val_mer.ToString(), 2);
                frm.Uloz_do_table("RXD_L1_MAX", val_mer.ToString(), 2);



                //TEST_KOMUNIKACE
                MUXNastav(Tester.MUX0.MUX_RXD11, Tester.MUX1.MUX_WPIN, Tester.MUX2.MUX_EMPTY, Tester.MUX3.MUX_EMPTY, Tester.MUX4.MUX_TXD00, Tester.MUX5.MUX_TXD01,
                            Tester.MUX6.MUX_EMPTY, Tester.MUX7.MUX_EMPTY);

                DMUXNastav(7, //rxd11
                           7, //wpin
                           0, 0, 7, 7, 0, 0);
                BINNastav(0);
                MNastav(Tester.MERVST.MODE_VOLT_4, 0);
                ZNastav(3.6, 0);

                wait.ms(200);

                // TestKomunikace exchanges data between usbC0 and usbC1 with 50 as its count
                // argument. True is stored as OK, false as ERR.
                frm.Uloz_do_table("TEST_KOM", TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                OdpojSignal();
            }

            /// <summary>
            /// Measures R7 with a four-wire ohm range and subtracts a calibration reading. The
            /// first pass, with DMUX2 and DMUX3 at 5, gives CALIB_R. The second pass, at 6, gives
            /// the raw value. For example, 10.12 minus 0.12 is stored as 10.00 under R7_MIN and
            /// R7_MAX.
            /// </summary>
            private static void R7_MIN()
            {
                MUXNastav(Tester.MUX0.MUX_EMPTY, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_COUT, Tester.MUX3.MUX_CDOWN, Tester.MUX4.MUX_EMPTY, Tester.MUX5.MUX_EMPTY, Tester.MUX6.MUX_EMPTY, Tester.MUX7.MUX_EMPTY);
                DMUXNastav(0, 0, 5, 5, 0, 0, 0, 0);
                BINNastav(0);
                MNastav(Tester.MERVST.MODE_OHM_4, 7);
                // ZNastav(0, 0) keeps both outputs at zero during the resistance measurement.
                ZNastav(0, 0);

                wait.ms(500);

                double val_mer;

                CtiPrumer(out val_mer, 100, 500);
                // The calibration value is kept in kalR7 because val_mer is overwritten by the
                // second reading.
                double kalR7 = val_mer;
                frm.Uloz_do_table("CALIB_R", val_mer.ToString(), 3);


                MUXNastav(Tester.MUX0.MUX_EMPTY, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_COUT, Tester.MUX3.MUX_CDOWN, Tester.MUX4.MUX_EMPTY, Tester.MUX5.MUX_EMPTY, Tester.MUX6.MUX_EMPTY, Tester.MUX7.MUX_EMPTY);
                DMUXNastav(0, 0, 6, 6, 0, 0, 0, 0);
                BINNastav(0);
                MNastav(Tester.MERVST.MODE_OHM_4, 7);
                ZNastav(0, 0);

                wait.ms(500);

                CtiPrumer(out val_mer, 100, 500);
                val_mer -= kalR7;

                frm.Uloz_do_table("R7_MIN", val_mer.ToString(), 2);
                frm.Uloz_do_table("R7_MAX", val_mer.ToString(), 2);

                OdpojSignal();
            }
		}		

        /// <summary>
        /// Tests for d_hlavice. These methods call no OdpojSignal, so each one sets every tester
        /// part it needs itself, and state left by one method carries into the next.
        /// </summary>
        public static class d_hlavice
        {
            /// <summary>
            /// Same flow as the elcor3 entry point, but with its own tester descriptor and with
            /// both ports at 9600. KOM_TTL_HIE03 tests communication at that rate.
            /// </summary>
            public static void Parametry()
            {
                DataTable dataTable = (DataTable)frm.grid.DataSource;

                try
                {
                    DataRow[] dr = dataTable.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (dr == null || dr.Length.Equals(0)) return;

                    Tester_Open("PPZ213", 10);
                    usbC0.Open_Desc("PPZ148C0", 9600);
                    usbC1.Open_Desc("PPZ148C1", 9600);

                    foreach (DataRow row in dr)
                    {
                        string nazev = "";

                        #region PARAMETRY                        
                        nazev = row["PARAMETR"].ToString();
                        // Grouped names such as the three LED names are written together by one
                        // method call.
                        if (String.IsNullOrEmpty(nazev) || !String.IsNullOrEmpty(Namereno(nazev))) continue;
                        frm.Blikej_gridem(nazev);

                        switch (nazev)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;

                            case "VER_DPS":
                                VER_DPS();
                                break;

                            case "IKL_MIN":
                            case "IKL_MAX":
                                IKL();
                                break;

                            case "LED_COM":
                            case "LED_STATUS":
                            case "LED_MODEM":
                                LED();
                                break;

                            case "REED":
                                REED();
                                break;

                            case "KOM_TTL_HIE03":
                            case "KOM_HIE03_TTL":
                                KOM_TTL_HIE03();
                                break;

                            default:
                                break;
                        }
                        #endregion
                    }
                }
                finally
                {
                    Tester_Close();
                }

            }

            /// <summary>
            /// Routes MUX0 to RXD00 and MUX6 to R1 with DMUX0 at 1, measures current with
            /// ZNastav(2.8, 3.3), and stores one value from CekejNaIntervalPrumerMin under both
            /// IKL_MIN and IKL_MAX. BINNastav is not called here, so BIN keeps whatever the
            /// previous method left.
            /// </summary>
            private static void IKL()
            {
                string nazev = "IKL_MIN";
                double val_mer = 0;

                MUXNastav(Tester.MUX0.MUX_RXD00, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_EMPTY, Tester.MUX3.MUX_EMPTY, Tester.MUX4.MUX_EMPTY, Tester.MUX5.MUX_EMPTY, Tester.MUX6.MUX_R1, Tester.MUX7.MUX_EMPTY);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.MODE_CURR_1, 0);
                ZNastav(2.8, 3.3);
                wait.ms(1000);

                // The name is passed along with the output value, and the result comes back
                // through val_mer. That value is stored even if it lies outside the limits.
                CekejNaIntervalPrumerMin(nazev, out val_mer, 3, 100, 1000, 300);

                frm.Uloz_do_table(nazev, val_mer.ToString(), 3);
                frm.Uloz_do_table("IKL_MAX", val_mer.ToString(), 3);
            }

            /// <summary>
            /// Checks three LEDs in the same way, changing only the last DMUX value (2, 3, 4). Each
            /// LED gets a failure count. A reading at BIN 0 must be from 4 to 5, and a reading at
            /// BIN 4 must be from 0 to 0.01. For example, 4.6 then 0.003 gives a count of 0 and OK;
            /// 4.6 then 0.2 gives 1 and ERR.
            /// </summary>
            private static void LED()
            {
                string nazev = "LED_COM";
                double val_mer = 0;
                int pocet = 0;

                MUXNastav(Tester.MUX0.MUX_RXD01, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_EMPTY, Tester.MUX3.MUX_EMPTY, Tester.MUX4.MUX_EMPTY, Tester.MUX5.MUX_EMPTY, Tester.MUX6.MUX_R1, Tester.MUX7.MUX_R2);
                DMUXNastav(1, 0, 0, 0, 0, 0, 2, 2);
                BINNastav(0);
                MNastav(Tester.MERVST.MODE_VOLT_4, 0);
                ZNastav(7.2, 3.3);

                wait.ms(100);
                MCti(out val_mer);
                // Both bounds are inclusive, so exactly 4 or 5 passes.
                if ((val_mer < 4) || (val_mer > 5)) pocet++;

                BINNastav(4);
                wait.ms(100);
                MCti(out val_mer);
                // A negative reading fails here as well as anything above 0.01.
                if ((val_mer < 0) || (val_mer > 0.01)) pocet++;
                frm.Uloz_do_table(nazev, pocet.Equals(0) ? "OK" : "ERR");

                nazev = "LED_STATUS";
                // The count must be reset here; otherwise a failure on LED_COM would also mark
                // LED_STATUS as ERR.
                pocet = 0;

                // Only DMUX7 changes from the previous setup, so routing, meter mode and supply
                // carry over from the LED_COM setup.
                DMUXNastav(1, 0, 0, 0, 0, 0, 2, 3);
                BINNastav(0);

                wait.ms(100);
                MCti(out val_mer);
                if ((val_mer < 4) || (val_mer > 5)) pocet++;

                BINNastav(4);
                wait.ms(100);
                MCti(out val_mer);
                if ((val_mer < 0) || (val_mer > 0.01)) pocet++;
                frm.Uloz_do_table(nazev, pocet.Equals(0) ? "OK" : "ERR");

                nazev = "LED_MODEM";
                pocet = 0;

                DMUXNastav(1, 0, 0, 0, 0, 0, 2, 4);
                BINNastav(0);

                wait.ms(100);
                MCti(out val_mer);
                if ((val_mer < 4) || (val_mer > 5)) pocet++;

                BINNastav(4);
                wait.ms(100);
                MCti(out val_mer);
                if ((val_mer < 0) || (val_mer > 0.01)) pocet++;
                frm.Uloz_do_table(nazev, pocet.Equals(0) ? "OK" : "ERR");
            }

            /// <summary>
            /// Reads resistance twice at MODE_OHM_2. At BIN 0 the reading must be at least 20, and
            /// after BINNastav(1) it must be at most 20. Either failure adds to the count, and any
            /// non-zero count stores ERR. Exactly 20 passes both checks.
            /// </summary>
            private static void REED()
            {
                string nazev = "REED";
                double val_mer = 0;
                int pocet = 0;

                BINNastav(0);
                MUXNastav(Tester.MUX0.MUX_RXD01, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_EMPTY, Tester.MUX3.MUX_EMPTY, Tester.MUX4.MUX_EMPTY, Tester.MUX5.MUX_EMPTY, Tester.MUX6.MUX_R1, Tester.MUX7.MUX_SD);
                DMUXNastav(1, 0, 0, 0, 0, 0, 1, 1);
                ZNastav(7.2, 3.3);
                MNastav(Tester.MERVST.MODE_OHM_2, 0);
                wait.ms(100);

                MCti(out val_mer);
                if( val_mer < 20)
                    pocet++;

                BINNastav(1);
                wait.ms(100);

                MCti(out val_mer);
                if (val_mer > 20)
                    pocet++;

                frm.Uloz_do_table(nazev, pocet.Equals(0) ? "OK" : "ERR");
            }

            /// <summary>
            /// Tests communication in both directions. First usbC0 sends to usbC1 with MUX4 on
            /// TXD00 and MUX5 on TXD01. Then MUX4 and MUX5 are swapped and the port arguments are
            /// reversed. The DMUX, meter and supply settings from the first setup stay in force for
            /// the second test.
            /// </summary>
            private static void KOM_TTL_HIE03()
            {
                string nazev = "KOM_TTL_HIE03";
                BINNastav(0);

                MUXNastav(Tester.MUX0.MUX_TXD00,
                        Tester.MUX1.MUX_TXD01,
                        Tester.MUX2.MUX_EMPTY,
                        Tester.MUX3.MUX_EMPTY,
                        Tester.MUX4.MUX_TXD00,
                        Tester.MUX5.MUX_TXD01,
                        Tester.MUX6.MUX_EMPTY,
                        Tester.MUX7.MUX_D1);


                DMUXNastav(1, //TXD00
                        1, //TXD01
                        0,0,
                        3, //RXD00
                        3, //RXD01
                        0,0);

                MNastav(Tester.MERVST.MODE_VOLT_4, 0);
                ZNastav(7.2, 3.3);


                // The test runs right after ZNastav with no wait, unlike the elcor3 communication
                // test.
                frm.Uloz_do_table(nazev, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");


                nazev = "KOM_HIE03_TTL";

                // Only MUX4 and MUX5 change from the first setup, with their TXD00 and TXD01
                // selections swapped.
                MUXNastav(Tester.MUX0.MUX_TXD00,
                        Tester.MUX1.MUX_TXD01,
                        Tester.MUX2.MUX_EMPTY,
                        Tester.MUX3.MUX_EMPTY,
                        Tester.MUX4.MUX_TXD01,
                        Tester.MUX5.MUX_TXD00,
                        Tester.MUX6.MUX_EMPTY,
                        Tester.MUX7.MUX_D1);

                frm.Uloz_do_table(nazev, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");
            }
		}
		
        public static partial class d_komunikace_RS232A
        {
            /// <summary>
            /// Same flow as the other entry points, with the same tester descriptor as d_hlavice
            /// but both ports at 115200. The class is partial, so its other members may be declared
            /// elsewhere.
            /// </summary>
            public static void Parametry()
            {
                DataTable dataTable = (DataTable)frm.grid.DataSource;

                try
                {
                    DataRow[] dr = dataTable.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (dr == null || dr.Length.Equals(0)) return;

                    Tester_Open("PPZ213", 10);
                    usbC0.Open_Desc("PPZ148C0", 115200);
                    usbC1.Open_Desc("PPZ148C1", 115200);

                    foreach (DataRow row in dr)
                    {
                        string nazev = "";

                        #region PARAMETRY                        
                        nazev = row["PARAMETR"].ToString();
                        if (String.IsNullOrEmpty(nazev) || !String.IsNullOrEmpty(Namereno(nazev))) continue;
                        frm.Blikej_gridem(nazev);

                        switch (nazev)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;

                            case "VER_DPS":
                                VER_DPS();
                                break;

                            case "IKL_MIN":
                            case "IKL_MAX":
                                IKL();
                                break;

                            case "U-_MIN":
                            case "U-_MAX":
                            case "U+_MIN":
                            case "U+_MAX":
                                U_minus_plus();
                                break;

                            case "KOM_TTL_232":
                            case "KOM_232_TTL":
                                KOM_TTL_232();
                                break;

                            default:
                                break;
                        }
                        #endregion
                    }
                }
                finally
                {
                    Tester_Close();
                }


            }

            /// <summary>
            /// Routes MUX0 and MUX4 to RXD00 and MUX5 and MUX6 to R1, measures current with
            /// ZNastav(7.2, 3.3), and stores one value under both IKL_MIN and IKL_MAX. Unlike the
            /// d_hlavice IKL, it sets no DMUX values and no wait.
            /// </summary>
            private static void IKL()
            {
                string nazev = "IKL_MIN";
                double val_mer = 0;

                MUXNastav(Tester.MUX0.MUX_RXD00, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_EMPTY, Tester.MUX3.MUX_EMPTY, Tester.MUX4.MUX_RXD00, Tester.MUX5.MUX_R1, Tester.MUX6.MUX_R1, Tester.MUX7.MUX_EMPTY);
                MNastav(Tester.MERVST.MODE_CURR_1, 0);
                ZNastav(7.2, 3.3);

                CekejNaIntervalPrumerMin(nazev, out val_mer, 3, 100, 1000, 300);

                frm.Uloz_do_table(nazev, val_mer.ToString(), 3);
                frm.Uloz_do_table("IKL_MAX", val_mer.ToString(), 3);
            }

            /// <summary>
            /// Measures two voltages with the same routing as IKL, but in MODE_VOLT_4. U- uses
            /// RXD00 on MUX0, and U+ switches MUX0 to RXD01. Each value is stored under its _MIN
            /// and _MAX names.
            /// </summary>
            private static void U_minus_plus()
            {
                string nazev = "U-_MIN";
                double val_mer = 0;

                MUXNastav(Tester.MUX0.MUX_RXD00, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_EMPTY, Tester.MUX3.MUX_EMPTY, Tester.MUX4.MUX_RXD00, Tester.MUX5.MUX_R1, Tester.MUX6.MUX_R1, Tester.MUX7.MUX_EMPTY);
                MNastav(Tester.MERVST.MODE_VOLT_4, 0);
                ZNastav(7.2, 3.3);

                CekejNaIntervalPrumerMin(nazev, out val_mer, 3, 100, 1000, 300);

                frm.Uloz_do_table(nazev, val_mer.ToString(), 3);
                frm.Uloz_do_table("U-_MAX", val_mer.ToString(), 3);


                nazev = "U+_MIN";

                // Only MUX0 changes; meter mode and supply stay as set for U-, so the two readings
                // differ only in that selection.
                MUXNastav(Tester.MUX0.MUX_RXD01, Tester.MUX1.MUX_EMPTY, Tester.MUX2.MUX_EMPTY, Tester.MUX3.MUX_EMPTY, Tester.MUX4.MUX_RXD00, Tester.MUX5.MUX_R1, Tester.MUX6.MUX_R1, Tester.MUX7.MUX_EMPTY);

                CekejNaIntervalPrumerMin(nazev, out val_mer, 3, 100, 1000, 300);

                frm.Uloz_do_table(nazev, val_mer.ToString(), 3);
                frm.Uloz_do_table("U+_MAX", val_mer.ToString(), 3);



            }
		}
    }
}
