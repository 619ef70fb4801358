/*
 * Runs the keypad board test. Parametry walks the selected grid rows, skips any row that already
 * has a value and dispatches each name to a routine. A routine sets pins, MUX/DMUX routing, meter
 * range and supply, then reads or programs the board and writes its results. One routine fills
 * several rows, so the skip check keeps it from running again for its sibling rows. The tester is
 * opened once per run and closed in a finally block.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using System.Data;
using Testovani;
using System.Drawing.Text;
using GenDB;
using Telves.Comms.Core.Enums;
using PELMELIO;
using EEPROM;


namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class elcor3_klav
        {

            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 run. Otherwise
                    // the empty filter selects every row.
                    DataRow[] dr = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With no rows nothing is opened. The return still passes through the finally
                    // block, so Tester_Close runs anyway.
                    if (dr == null || dr.Length.Equals(0)) return;
                    Tester_Open("PPZ309");
                    foreach (var item in dr)
                    {
                        string par = item["PARAMETR"].ToString();
						// Empty names and rows already filled are skipped. For example, once
						// UKL_MIN has written UKL_*, STAB_INIC_* and IKL_*, the rows UKL_MAX
						// through IKL_MAX do not run it again.
						if (string.IsNullOrEmpty(par) || !string.IsNullOrEmpty(Namereno(par))) { continue; }
                        frm.Blikej_gridem(par);
                        switch (par)
                        {
                            case "POLE": case "POLE_D_VYR_C": case "TESTER_VYR_C":
                                Tester_identif(); continue;
                            case "VER_DPS":
                                VER_DPS();continue;
							case "U_START_MIN":case "U_START_MAX":
								U_START_MIN(); continue;
							case "LOAD_MSP":
								LOAD_MSP(); continue;
							case "UKL_MIN":case "UKL_MAX":case "STAB_INIC_MIN": case "STAB_INIC_MAX": case "IKL_MIN": case "IKL_MAX":
								UKL_MIN(); continue;
							case "VER_FW":case "I_PROV_MIN": case "I_PROV_MAX":  
								VER_FW(); continue;
							case "U_PIEZO_MIN": case "U_PIEZO_MAX":
								U_PIEZO_MIN(); continue;
							case "M_U_GND_MIN": case "M_U_GND_MAX":case "M_U_MIN": case "M_U_MAX":  
								M_U_GND_MIN(); continue;
                            case "S1": case "S2": case "S3": case "S4": case "S5": case "S6":
                                TestKlaves(); continue;
                            // Names without a routine here are passed over and get no result.
                            default:
                                continue;
                        }
                    }
                }
                finally                {                    Tester_Close();                }

				
            }
			/// <summary>
			/// Returns the fixture to idle: all binary pins cleared, every MUX and DMUX line set to
			/// NIC, DMUX board 0x2 disabled, meter back to the 11mA range and ZNastav(0, 0).
			/// </summary>
			private static void OdpojSignal()
            {
				BINNastav(0);
                MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.NIC, Tester.MUX7.NIC);
                DMUXNastav(Tester.DMUX0_0.NIC, Tester.DMUX0_1.NIC, Tester.DMUX1_0.NIC, Tester.DMUX1_1.NIC, Tester.DMUX2_0.NIC, Tester.DMUX2_1.NIC, Tester.DMUX3_0.NIC, Tester.DMUX3_1.NIC);
                DMUXEnable(ModbusPPZ.ADDR.PPZ309_0x2, false);
                MNastav(Tester.MERVST.MERVST_11mA, 0);
                ZNastav(0, 0);
            }
            /// <summary>
            /// List index passed to USBFlashPro430.Run together with the prepared image path.
            /// </summary>
            const int MspListIndex = 574;
            const int maxPokusu = 40;
            /// <summary>
            /// Address passed to AplicCRC as the place for the serialized module info.
            /// </summary>
            const ushort ADDR_MODULE_INFO = 6592;
            /// <summary>
            /// One key of the keypad test: row name, code the keypad reports while only that key is
            /// down, and the picture shown to the operator.
            /// </summary>
            internal class F<T1, T2, T3>
            {
                public T1 parametr;
                public T2 Keyboard;
                public T3 img;
                public F(T1 parametr, T2 Keyboard, T3 img) { this.parametr = parametr; this.Keyboard = Keyboard; this.img = img; }
            }
            private static void U_START_MIN()
            {
                string par = "U_START_MIN";
                MUXNastav(Tester.MUX0.ELCOR3_D_ZAKL_IV_EKO_MON, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.ELCOR3_D_ZAKL_U2_OUT, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.NIC, Tester.MUX7.NIC);
                DMUXNastav(Tester.DMUX0_0.ELCOR3_D_ZAKL_CARD_DET, Tester.DMUX0_1.NIC, Tester.DMUX1_0.NIC, Tester.DMUX1_1.NIC, Tester.DMUX2_0.NIC, Tester.DMUX2_1.NIC, Tester.DMUX3_0.NIC, Tester.DMUX3_1.NIC);
                BINNastav(34);
                MNastav(Tester.MERVST.MERVST_11mA, 0);
                ZNastav(3.6, 0.0);
                wait.ms(100);
                CtiPrumer(out double v, 100, 300);
                frm.Uloz_do_table(par, v.ToString(),3);
                frm.Uloz_do_table("U_START_MAX", v.ToString(), 3);
                OdpojSignal();

                // Either row failing throws an exception asking the operator to insert the board.
                // Nothing catches it here, so the remaining rows are not tested.
                if (!Stav(par) || !Stav("U_START_MAX")) throw new Exception("Vložte desku do přípravku");
            }
			
            private static void LOAD_MSP()
            {
                string par = "LOAD_MSP";
                // PATH from the current grid row is appended to StartupPath with no separator, so
                // it must begin with one.
                string path = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                string new_path = path;
                WRITE_M24C01 wr = new WRITE_M24C01(TYP_MODULE_INFO.E2_ELCOR3_KLAV_L);
                byte[] bytes = new byte[wr.moduleInfo.GetStructSize()];
                // Convert.ToUInt32 throws on an empty or non-numeric serial number, before
                // anything is programmed.
                wr.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                wr.moduleInfo.PCBver = HeliosVER_DPS();
                bytes = wr.moduleInfo.Serialize();
				// AplicCRC takes the image, ADDR_MODULE_INFO and the serialized bytes, and returns
				// the path that is programmed and then deleted.
				new_path = AplicCRC(path, ADDR_MODULE_INFO,bytes);
				MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.NIC, Tester.MUX7.NIC);
				DMUXNastav(Tester.DMUX0_0.NIC, Tester.DMUX0_1.NIC, Tester.DMUX1_0.NIC, Tester.DMUX1_1.NIC, Tester.DMUX2_0.NIC, Tester.DMUX2_1.NIC, Tester.DMUX3_0.NIC, Tester.DMUX3_1.NIC);
				BINNastav(2082);
				MNastav(Tester.MERVST.MERVST_0Ohm, 0);
				ZNastav(3.6, 0.0);	
				// Supply is applied and given 700 ms before programming starts.
				wait.ms(700);
				USBFLASHPRO430.USBFlashPro430.Run("ProgMSP_SBW_all", new_path, MspListIndex);
				MonitorPrint(USBFLASHPRO430.USBFlashPro430.report);
				// If Run throws, the delete and the OK row are both skipped.
				File.Delete(new_path);
                frm.Uloz_do_table(par, "OK");
            }
			
            /// <summary>
            /// Fills the UKL, STAB_INIC and IKL row pairs in one pass. The last two readings are
            /// divided by 2200, so a reading of 4.4 is stored as 0.002.
            /// </summary>
            private static void UKL_MIN()
            {
                string par = "UKL_MIN";
                MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.ELCOR3_D_ZAKL_U1_OUT, Tester.MUX3.ELCOR3_D_ZAKL_U1_OUT, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.NIC, Tester.MUX7.NIC);
                DMUXNastav(Tester.DMUX0_0.NIC, Tester.DMUX0_1.NIC, Tester.DMUX1_0.ELCOR3_D_ZAKL_I_PROVOZ, Tester.DMUX1_1.ELCOR3_KLAV_EKO, Tester.DMUX2_0.NIC, Tester.DMUX2_1.NIC, Tester.DMUX3_0.NIC, Tester.DMUX3_1.NIC);
                BINNastav(2);
                MNastav(Tester.MERVST.MERVST_11mA, 0);
                ZNastav(0, 0.0);
                wait.ms(100);
                CtiPrumer(out double v, 100, 300);
                frm.Uloz_do_table(par, v.ToString(), 3);
                frm.Uloz_do_table("UKL_MAX", v.ToString(), 3);


                par = "STAB_INIC_MIN";
                MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.ELCOR3_D_ZAKL_U_EK_MON, Tester.MUX3.ELCOR3_D_ZAKL_U2_OUT, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.NIC, Tester.MUX7.NIC);
                DMUXNastav(Tester.DMUX0_0.NIC, Tester.DMUX0_1.NIC, Tester.DMUX1_0.ELCOR3_D_ZAKL_U_EK_MON, Tester.DMUX1_1.ELCOR3_D_ZAKL_U_EK_MON, Tester.DMUX2_0.NIC, Tester.DMUX2_1.NIC, Tester.DMUX3_0.NIC, Tester.DMUX3_1.NIC);
                BINNastav(0);
                MNastav(Tester.MERVST.MERVST_0Ohm, 3);
                ZNastav(0.0, 0.0);
                wait.ms(100);
                CtiPrumer(out v, 100, 1000);
                v /= 2200;
                frm.Uloz_do_table(par, v.ToString(), 3);
                frm.Uloz_do_table("STAB_INIC_MAX", v.ToString(), 3);


                par = "IKL_MIN";
                BINNastav(2);
                wait.ms(100);
                BINNastav(14);
                wait.s(2);
                BINNastav(12);
                // The value from CekejNaInterval is discarded. The stored figure is the CtiPrumer
                // reading divided by 2200.
                CekejNaInterval(par, out v, 3, 200, 15000, 100);
                CtiPrumer(out v, 100, 1000);
                v /= 2200;
                frm.Uloz_do_table(par, v.ToString(), 3);
                frm.Uloz_do_table("IKL_MAX", v.ToString(), 3);

                OdpojSignal();
            }
        }
    }
}
