/*
 * Runs the LP03_MSP test sequence. Parametry opens the tester, decides whether a battery is
 * present, checks the serial number against that, opens two USB links, and then sends each
 * selected, not yet measured grid row to one measurement method. The flag jeBat is set once per
 * run and read by the switch; when it is set, LOAD_MSP, IKL_OFF, IKL_ON and Iz are skipped. Each
 * method configures supply, multiplexers and meter, measures or talks to the device, and stores
 * its results through frm.Uloz_do_table. The tester is closed in a finally block whatever happens.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Myarray;
using Telves.Comms.Core.DataFabric;
using GenDB;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        public static class d_omezovace_LP03_MSP
        {
            /// <summary>
            /// Passed as the third element of the argument array given to USBFlashPro430.Run in
            /// LOAD_MSP.
            /// </summary>
            private const int MspListIndex = 291;

            // jsem baterka ?
            static bool jeBat = false;

            public static void Parametry()
            {
                DataTable tabPar = (DataTable)frm.grid.DataSource;
                try
                {
                    // With the TESTUJ column visible, only rows where TESTUJ = 1 are taken;
                    // otherwise the empty filter makes DataTable.Select return every row.
                    DataRow[] dr = tabPar.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Returning here still runs the finally block, so Tester_Close is called.
                    if (dr == null || dr.Length.Equals(0)) return;

                    Tester_Open("PPZ262", 10);

                    jeBat = JeBaterka();
                    // The fixed serial 1501600001 may appear only when no battery is present. With
                    // a battery it is refused, and without one it is required. Either mismatch
                    // throws before any USB link is opened.
                    if (jeBat && frm.txtVyrC.Text.Equals("1501600001"))
                        throw new Exception("Nelze použít VYR_C: 1501600001, načtěte jej z baterie");
                    if (!jeBat && !frm.txtVyrC.Text.Equals("1501600001"))
                        throw new Exception("Sejměte VYR_C: 1501600001 z jehlového pole");

                    usbC0.Open_Desc("PPZ148C0", 57600, true);
                    usbC1.Open_Desc("PPZ148C1", 57600);

                    foreach (DataRow t in dr)
                    {
                        string param = t["PARAMETR"].ToString();
                        // Rows with an empty name, or for which Namereno already reports a value,
                        // are skipped, so a rerun only measures what is still missing.
                        if (string.IsNullOrEmpty(param) || !string.IsNullOrEmpty(Namereno(param)))
                        {
                            continue;
                        }
                        frm.Blikej_gridem(param);

                        // Several names share one case because one method stores more than one
                        // row; for example, UB writes both UB_MIN and UB_MAX. Names not listed
                        // fall through and nothing is done.
                        switch (param)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C": Tester_identif(); break;
                            case "VER_DPS": VER_DPS(); break;
                            case "LOAD_MSP": if (!jeBat) LOAD_MSP(); break;
                            case "DatCasInic": DatCasInic(); break;
                            case "IKL_OFF": if (!jeBat) IKL_OFF(); break;
                            case "IKL_ON": if (!jeBat) IKL_ON(); break;
                            case "UB_MIN":
                            case "UB_MAX": UB(); break;
                            case "UBz_MIN":
                            case "UBz_MAX": UBz(); break;
                            case "Iz": if (!jeBat) Iz(); break;
                            case "Tt":
                            case "Tb": T_CPU(); break;
                            case "C1":
                            case "C0": C_CPU(); break;
                            case "UB1": UB1_CPU(); break;
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }
            }

            /// <summary>
            /// Reads KANAL1 with MUX5 on IBATREG without setting the supply first. Any reading
            /// above 3.5 counts as a battery: 3.6 gives true and 3.4 gives false.
            /// </summary>
            private static bool JeBaterka()
            {
                double nameno = 0;
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.OFF, MUX5.IBATREG, MUX6._TYP_DS2756, MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.KANAL1, 0);
                MCti(out nameno);
                return nameno > 3.5;
            }

            private static void LOAD_MSP()
            {
                string param = "LOAD_MSP";

                BINNastav(0x0010); // spojit daney pro SBW

                // PATH is joined to Application.StartupPath by plain concatenation, which adds no
                // separator, so the value in the frm.idRowGrid row must begin with one.
                string fw = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                USBFLASHPRO430.USBFlashPro430.Run(new object[] { "ProgMSP_SBW", fw, MspListIndex });
                // The programmer report is only printed. OK is stored whenever Run returns, but if
                // Run throws, the BINNastav(0x0000) below is not reached.
                Testy.MonitorPrint(USBFLASHPRO430.USBFlashPro430.report);

                BINNastav(0x0000); // odpojit daney pro SBW
                frm.Uloz_do_table(param, "OK");
            }

            private static void DatCasInic()
            {
                string param = "DatCasInic";
                // Writes a record with the serial number, HW version and server date, power-cycles
                // the board and reads the record back. The date is stored only when the read-back
                // equals what was written; otherwise an empty string is stored.
                EEPROM.WRITE_DS2436 PrectenaHodnota = new EEPROM.WRITE_DS2436();
                EEPROM.WRITE_DS2436 UlozenaHodnota = new EEPROM.WRITE_DS2436();

                ZNastav(3.6, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2._RESET, MUX3._RESET, MUX4.KLIKL, MUX5.OFF, MUX6._TYP_DS2756, MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                // Convert.ToUInt32 throws if the serial is not a whole number or exceeds
                // 4294967295.
                UlozenaHodnota.VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
                UlozenaHodnota.VerzeHW = HeliosVER_DPS();

                int nac = 0;

                PELMELIO.Pelmelio.SetDateTime(UlozenaHodnota.DatumInicializace, ref nac, DB.GetServerDateTime(DB.Con));

                byte[] data = new byte[24];

                UlozenaHodnota.Serialize(data, 0);
                // The record goes out in three RW_1Wire steps, and each is followed by
                // StatusDS2436 with NVB before the next one or the power cycle.
                RW_1Wire(0x17, 0x00, data);
                StatusDS2436(EEPROM.STATUS_DS2436.NVB);

                RW_1Wire(0x44);
                StatusDS2436(EEPROM.STATUS_DS2436.NVB);

                RW_1Wire(0x22);
                StatusDS2436(EEPROM.STATUS_DS2436.NVB);

                // zhasnu a zase rozsvitim, aby se nactla z ROM
                ZNastav(0, 0);
                wait.ms(500);

                ZNastav(3.6, 0);
                // The read-back starts only after the 500 ms off period and the supply being set
                // to 3.6 again.
                byte[] pole = RW_1Wire(0x11, 0x00, 0x17);
                PrectenaHodnota.Deserialize(pole, 0);

                // porovnani a zapis vysledku
                string vysl = string.Empty;
                if (PrectenaHodnota.IsEqual(UlozenaHodnota))
                    vysl = new DATETIMEFabric(PrectenaHodnota.DatumInicializace, 0).ToString("");

                frm.Uloz_do_table(param, vysl);
            }

            /// <summary>
            /// Differs from IKL_ON only in MUX4, which is PB here and KLIKL there. Both wait on
            /// IMER2 with the same arguments.
            /// </summary>
            private static void IKL_OFF()
            {
                string param = "IKL_OFF";
                double nameno = 0;

                ZNastav(3.6, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.PB, MUX5.OFF, MUX6._TYP_DS2756, MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.IMER2, 0);

                CekejNaHodnotu(param, out nameno, 3, 100, 3000, 300);

                frm.Uloz_do_table(param, nameno.ToString(), 3);
            }

            private static void IKL_ON()
            {
                string param = "IKL_ON";
                double nameno = 0;

                ZNastav(3.6, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.KLIKL, MUX5.OFF, MUX6._TYP_DS2756, MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.IMER2, 0);

                CekejNaHodnotu(param, out nameno, 3, 100, 3000, 300);

                frm.Uloz_do_table(param, nameno.ToString(), 3);
            }

            private static void UB()
            {
                string param = "UB_MIN";
                double nameno = 0;

                ZNastav(3.65, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.PB, MUX5.IBATREG, MUX6._TYP_DS2756, MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.KANAL1, 0);

                // Before the interval measurement the supply is corrected. After 300 ms, KANAL1 is
                // read, KalibraceU turns the 3.65 target and that reading into a new setpoint, and
                // the supply is set to it, so the final reading is taken at the corrected level.
                wait.ms(300);
                MCti(out nameno);
                nameno = KalibraceU(3.65, nameno);
                ZNastav(nameno, 0);
                wait.ms(300);

                CekejNaInterval(param, out nameno, 3, 100, 2000, 300);

                frm.Uloz_do_table(param, nameno.ToString(), 3);
                // The single value is written to both UB_MIN and UB_MAX.
                frm.Uloz_do_table("UB_MAX", nameno.ToString(), 3);
            }

            private static void UBz()
            {
                string param = "UBz_MIN";
                double nameno = 0;

                ZNastav(3.65, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.PB, MUX5.IBATREG, MUX6._TYP_DS2756, MUX7.OFF);
                // While calibrating, DMUX output six is 0x01 and BIN is 0x0001. DMUX is cleared
                // once the new setpoint is applied, but BIN stays 0x0001 until the measurement
                // ends.
                DMUXNastav(0, 0, 0, 0, 0, 0x01, 0, 0);
                MNastav(MERVST.KANAL1, 0);
                BINNastav(0x0001);

                wait.ms(300);
                MCti(out nameno);
                nameno = KalibraceU(3.65, nameno);
                ZNastav(nameno, 0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(300);

                CekejNaInterval(param, out nameno, 3, 100, 2000, 300);

                BINNastav(0x0000);
                frm.Uloz_do_table(param, nameno.ToString(), 3);
                frm.Uloz_do_table("UBz_MAX", nameno.ToString(), 3);
            }

            private static void Iz()
            {
                string param = "Iz";
                double nameno = 0;

                ZNastav(3.65, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.PB, MUX5.IBATREG, MUX6._TYP_DS2756, MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.KANAL1, 0);
                BINNastav(0x0001);

                wait.ms(300);
                MCti(out nameno);
                nameno = KalibraceU(3.65, nameno);
                ZNastav(nameno, 0);
                // The supply is calibrated on KANAL1, then the meter switches to IMER2 and waits
                // at once, without the extra 300 ms used in UB; BIN is still 0x0001 when Iz
                // returns.
                MNastav(MERVST.IMER2, 0);
                CekejNaHodnotu(param, out nameno, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, nameno.ToString(), 3);
            }

            private static void T_CPU()
            {
                string param = "Tt";

                ZNastav(3.65, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2._RESET, MUX3._RESET, MUX4.KLIKL, MUX5.OFF, MUX6._TYP_DS2756, MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                // Tt comes from the tester's TeplCti and Tb from the 1-Wire device; Tb is stored
                // with "Tt" as an extra argument.
                double nameno = tester.TeplCti();

                frm.Uloz_do_table(param, nameno.ToString());

                param = "Tb";

                RW_1Wire(0xD2);
                RW_1Wire(0xD2);
                StatusDS2436(EEPROM.STATUS_DS2436.TB);
                ushort nameno2 = MyArray.BuffToUInt16(RW_1Wire(0xB2, 96, 97), 0);

                double nameno3 = Temp_decodeDS2436(nameno2);
                frm.Uloz_do_table(param, "Tt", nameno3.ToString(), 1);
            }

            private static void C_CPU()
            {
                string param = "C1";

                ZNastav(3.65, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2._RESET, MUX3._RESET, MUX4.KLIKL, MUX5.OFF, MUX6._TYP_DS2756, MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                RW_1Wire(0xB8);
                // The bound is parsed from Hodnota("C1") on each loop test. A non-numeric value
                // throws FormatException, and 0 sends no 0xB5.
                for (int i = 0; i < int.Parse(Hodnota(param)); i++)
                    RW_1Wire(0xB5);
                ushort nameno = MyArray.BuffToUInt16(RW_1Wire(0xB2, 130, 131), 0);
                frm.Uloz_do_table(param, nameno.ToString());

                param = "C0";
                RW_1Wire(0xB8);
                // C0 is read from the same positions as C1, after a fresh 0xB8 and without the
                // repeated commands.
                ushort nameno2 = MyArray.BuffToUInt16(RW_1Wire(0xB2, 130, 131), 0);
                frm.Uloz_do_table(param, nameno2.ToString());
            }

            private static void UB1_CPU()
            {
                string param = "UB1";

                ZNastav(3.65, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2._RESET, MUX3._RESET, MUX4.KLIKL, MUX5.OFF, MUX6._TYP_DS2756, MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                RW_1Wire(0xB4);
                StatusDS2436(EEPROM.STATUS_DS2436.ADB);
                // The raw value from positions 119 and 120, read after StatusDS2436 with ADB, is
                // converted by Volts_decodeDS2436.
                ushort nameno = MyArray.BuffToUInt16(RW_1Wire(0xB2, 119, 120), 0);

                double nameno2 = Volts_decodeDS2436(nameno);
                frm.Uloz_do_table(param, nameno2.ToString(), 3);
            }
        }
    }
}
