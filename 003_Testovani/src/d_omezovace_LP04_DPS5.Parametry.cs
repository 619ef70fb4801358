/*
 * Runs the parameter measurements for boards with a DS2756 chip. Parametry selects rows from the
 * form's grid, opens the tester, checks whether batteries are fitted, and dispatches each
 * parameter name to a measuring method. A measuring method sets the supplies (ZNastav), the
 * multiplexers (MUXNastav, DMUXNastav), the binary outputs (BINNastav) and the meter mode
 * (MNastav). It then waits, reads the meter, and writes the result to the grid with
 * frm.Uloz_do_table, usually under both the _MIN and _MAX names. The static field test_s_baterkou
 * is set once per run and decides which methods may run; DatCasInic and Uspor_mod_DS2756 exchange
 * 1-Wire byte buffers through SProved. The class d_omezovace_LP04S holds resistance, short-circuit
 * current and threshold measurements written in the same style.
 */
using System;
using System.Data;
using FTD2XX_NET;
using System.Windows.Forms;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class d_omezovace_LP04S
        {
            /// <summary>
            /// Computes a resistance as a meter voltage divided by a meter current, both averaged
            /// by CtiPrumer. For example, 7.2 V over 0.6 A gives 12. If the current reads exactly
            /// 0, the double division gives Infinity or NaN rather than throwing.
            /// </summary>
            static void R1()
            {
                String param = "R1_MIN";
                double Uvodic = 0, Nulovy_drat = 0,R;

                // The binary outputs are set before the supply and multiplexers, and both readings
                // use this same routing; only the meter mode changes between them.
                BINNastav(17);
                ZNastav(7.2, 0);
                MUXNastav(MUX0.NUL, MUX1.KLAP22, MUX2.D, MUX3.NUL, MUX4.NUL, MUX5.NUL, MUX6.NUL, MUX7.NUL);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.U, 6);
                wait.ms(100);
                CtiPrumer(out Uvodic, 100, 300);
                // The voltage reading is complete before the meter switches to current mode, and
                // each mode gets its own 100 ms settling wait.
                MNastav(MERVST.I, 0);
                wait.ms(100);
                CtiPrumer(out Nulovy_drat, 100, 300);
                R = Uvodic / Nulovy_drat;

                // The same computed value is stored under both the _MIN and _MAX names, so one
                // reading fills both grid rows.
                frm.Uloz_do_table(param, R.ToString(), 0);
                frm.Uloz_do_table("R1_MAX", R.ToString(), 0);
            }
            /// <summary>
            /// Measures four currents in turn. The first block sets the supply, routing and meter
            /// mode, and each later block only changes BINNastav, so those settings carry over
            /// unchanged. Each result is stored as both the _MIN and _MAX values.
            /// </summary>
            static void IZKRAT_Q1_3()
            {
                #region IZKRAT_MIN,MAX

                string param = "IZKRAT_MIN";
                double Uvodic = 0;

                BINNastav(18);
                ZNastav(7.2, 0);
                MUXNastav(MUX0.NUL, MUX1.Q3, MUX2.NUL, MUX3.NUL, MUX4.NUL, MUX5.NUL, MUX6.KLAP22, MUX7.NUL);
                DMUXNastav(0, 4, 0, 0, 0, 0, 0, 0);
                // Supply calibration: the meter is read in MERVST.R mode, and KalibraceU turns the
                // nominal 7.2 V and that reading into the value actually sent to the supply.
                MNastav(MERVST.R, 0);
                wait.ms(500);
                MCti(out Uvodic);
                ZNastav(KalibraceU(7.2, Uvodic, 1), 0);
                // The meter switches to current mode before any of the four current readings, and
                // no block below changes it back.
                MNastav(MERVST.I, 0);

                CekejNaIntervalPrumerMin(param, out Uvodic, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, Uvodic.ToString(), 3);
                frm.Uloz_do_table("IZKRAT_MAX", Uvodic.ToString(), 3);

                #endregion

                #region IZKRAT_Q1_MIN,MAX

                param = "IZKRAT_Q1_MIN";

                // Only the binary output pattern changes here; the 100 ms wait lets the circuit
                // settle before the next reading.
                BINNastav(210);
                wait.ms(100);

                CekejNaIntervalPrumerMin(param, out Uvodic, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, Uvodic.ToString(), 3);
                frm.Uloz_do_table("IZKRAT_Q1_MAX", Uvodic.ToString(), 3);

                #endregion

                #region IZKRAT_Q2_MIN,MAX

                param = "IZKRAT_Q2_MIN";

                BINNastav(178);
                wait.ms(100);

                CekejNaIntervalPrumerMin(param, out Uvodic, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, Uvodic.ToString(), 3);
                frm.Uloz_do_table("IZKRAT_Q2_MAX", Uvodic.ToString(), 3);

                #endregion

                #region IZKRAT_Q3_MIN,MAX

                param = "IZKRAT_Q3_MIN";

                BINNastav(114);
                wait.ms(100);

                CekejNaIntervalPrumerMin(param, out Uvodic, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, Uvodic.ToString(), 3);
                frm.Uloz_do_table("IZKRAT_Q3_MAX", Uvodic.ToString(), 3);

                #endregion
            }
            /// <summary>
            /// Measures two outputs, chosen by the second DMUX code (1 and 5), at three supply
            /// levels. The levels are the calibrated start value Uin, Uin minus 0.3 V, and a fixed
            /// 3.6 V.
            /// </summary>
            static void UTP9_5_OFF_ON()
            {
                String param = "UTP9D_MIN";
                double Uin = 0, Uvodic = 0;


                BINNastav(16);
                ZNastav(3.5, 0);
                MUXNastav(MUX0.NUL, MUX1.Q3, MUX2.NUL, MUX3.NUL, MUX4.NUL, MUX5.NUL, MUX6.KLAP22, MUX7.NUL);
                DMUXNastav(0, 4, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.R, 0);
                wait.ms(500);
                MCti(out Uvodic);
                // Uin keeps the calibrated supply value so the OFF step below can be set relative
                // to it.
                ZNastav(Uin = KalibraceU(3.5, Uvodic, 1), 0);

                // DMUX code 1 is routed only after calibration, because calibration used code 4 on
                // the same channel.
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0);
                CekejNaIntervalPrumerMin(param, out Uvodic, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, Uvodic.ToString(), 3);
                frm.Uloz_do_table("UTP9D_MAX", Uvodic.ToString(), 3);

                #region UTP 5

                param = "UTP5_MIN";
                DMUXNastav(0, 5, 0, 0, 0, 0, 0, 0);
                CekejNaIntervalPrumerMin(param, out Uvodic, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, Uvodic.ToString(), 3);
                frm.Uloz_do_table("UTP5_MAX", Uvodic.ToString(), 3);

                #endregion

                #region UTP 9 OFF

                param = "UTP9_OFF_MIN";
                // The OFF level follows the calibration. For example, a calibrated Uin of 3.52 V
                // gives 3.22 V here.
                ZNastav(Uin - 0.3, 0);
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0);
                CekejNaIntervalPrumerMin(param, out Uvodic, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, Uvodic.ToString(), 3);
                frm.Uloz_do_table("UTP9_OFF_MAX", Uvodic.ToString(), 3);

                #endregion

                #region UTP 5 OFF

                param = "UTP5_OFF_MIN";
                DMUXNastav(0, 5, 0, 0, 0, 0, 0, 0);
                CekejNaIntervalPrumerMin(param, out Uvodic, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, Uvodic.ToString(), 3);
                frm.Uloz_do_table("UTP5_OFF_MAX", Uvodic.ToString(), 3);

                #endregion

                #region UTP 9 ON

                param = "UTP9_ON_MIN";
                // Unlike the OFF level, the ON level is the fixed value 3.6 V and is not derived
                // from Uin.
                ZNastav(3.6, 0);
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0);
                CekejNaIntervalPrumerMin(param, out Uvodic, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, Uvodic.ToString(), 3);
                frm.Uloz_do_table("UTP9_ON_MAX", Uvodic.ToString(), 3);

                #endregion

                #region UTP 5 ON

                param = "UTP5_ON_MIN";
                DMUXNastav(0, 5, 0, 0, 0, 0, 0, 0);
                CekejNaIntervalPrumerMin(param, out Uvodic, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, Uvodic.ToString(), 3);
                frm.Uloz_do_table("UTP5_ON_MAX", Uvodic.ToString(), 3);

                #endregion
            }

        }
        public static partial class d_omezovace_LP04_DPS5
        {
            #region Konstanty

            /// <summary>
            /// Set once per run by JeBaterka in Parametry. It is read by the dispatcher guards,
            /// DatCasInic and its calibration step.
            /// </summary>
            static bool test_s_baterkou;

            const double R_1Wire = 0.1175;

            #endregion

            /// <summary>
            /// Runs every selected grid row through its measuring method. The tester is opened once
            /// before the loop and closed in the finally block, so it is also closed when a method
            /// or a battery guard throws; a throw ends the whole run, and later rows stay
            /// unmeasured.
            /// </summary>
            static public void Parametry()
            {
                DataTable paramTable = (DataTable)frm.grid.DataSource;

                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken.
                    // Otherwise the empty filter makes DataTable.Select return all rows.
                    DataRow[] rows = paramTable.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With no rows, the method returns before the tester is opened, so there is
                    // nothing to close.
                    if (rows == null || rows.Length.Equals(0)) return;

                    Tester_Open("PPZ241", 10);
                    // Battery detection happens once, before any measurement. Every guard below
                    // depends on this value.
                    test_s_baterkou = JeBaterka();

                    NulujTester(0);

                    foreach (DataRow dr in rows)
                    {
                        string param = dr["PARAMETR"].ToString();
                        // Rows with an empty name, or whose Namereno already returns text, are
                        // skipped. A name that matches no case below only makes the grid blink.
                        if (string.IsNullOrEmpty(param) || !string.IsNullOrEmpty(Namereno(param)))
                        {
                            continue;
                        }
                        frm.Blikej_gridem(param);
                        switch (param)
                        {
                            case "POLE": case "POLE_D_VYR_C": case "TESTER_VYR_C":
                                Tester_identif(); break;
                            case "VER_DPS":
                                VER_DPS(); break;
                            case "DatCasInic":
                                DatCasInic(); break;
                            case "IKL":
                                // Methods that feed the board from the supplies throw when
                                // batteries are present. The methods from UBAT_B on throw when
                                // batteries are absent.
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                IKL(); break;
                            case "IKLUM":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                IKLUM(); break;
                            case "RGB2-C2_MIN": case "RGB2-C2_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                RGB2_C2(); break;
                            case "RGB1-C1_MIN": case "RGB1-C1_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                RGB1_C1(); break;
                            case "ROM_MIN": case "ROM_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                ROM(); break;
                            case "UJ7-11_MIN": case "UJ7-11_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UJ7_11(); break;
                            case "UJ12_MIN": case "UJ12_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UJ12(); break;
                            case "UJ6_MIN": case "UJ6_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UJ6(); break;
                            case "UJ11-9_OFF_MIN": case "UJ11-9_OFF_MAX": case "UJ10_OFF_MIN": case "UJ10_OFF_MAX":
                            case "UJ11-9_ON_MIN": case "UJ11-9_ON_MAX": case "UJ10_ON_MIN": case "UJ10_ON_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UJ10_11_OFF_ON(); break;
                            case "UBAT_MIN": case "UBAT_MAX": case "IZ1W20_ETAL": case "IZ1W20_MIN": case "IZ1W20_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UBAT_IZ1W20(); break;
                            case "UBAT_B_MIN": case "UBAT_B_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UBAT_B(); break;
                            case "UGB2": case "IGB2-C2_MIN": case "IGB2-C2_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UGB2_IGB2_C2(); break;
                            case "UGB1": case "IGB1-C1_MIN": case "IGB1-C1_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UGB1_IGB1_C1(); break;
                            case "IZKRAT_MIN": case "IZKRAT_MAX": case "UC12":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                IZKRAT_UC12(); break;
                            case "UJ17-9_MIN": case "UJ17-9_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UJ17_9(); break;
                        }
                    }
                }
                finally
                {
                    // Runs on every exit from the try block, whether by the early return, by
                    // normal completion or by an exception.
                    Tester_Close();
                }
            }
            /// <summary>
            /// Detects batteries with one meter reading in MERVST.R mode, with no settling wait
            /// before it. A reading above 2 counts as batteries present: for example, 3.9 returns
            /// true and 0.4 returns false.
            /// </summary>
            static bool JeBaterka()
            {
                double uvodic = 0;

                MUXNastav(MUX0.NUL, MUX1.NUL, MUX2.Q3, MUX3.NUL, MUX4.NUL, MUX5.NUL, MUX6.KLAP22, MUX7.NUL);
                MNastav(MERVST.R, 0);
                MCti(out uvodic);
                return (uvodic > 2);
            }
            /// <summary>
            /// Writes the production data into the chip's memory block at address 0x20 and checks
            /// that the current register reads zero. It stores the initialisation timestamp only if
            /// reading the block back gives the same data. The buffer layout used throughout is:
            /// byte 0 fixed, byte 1 a command, byte 2 an address, then data bytes.
            /// </summary>
            static void DatCasInic()
            {
                string param = "DatCasInic";
                EEPROM.WRITE_DS2756_EEPROM_1 eeAkt = new EEPROM.WRITE_DS2756_EEPROM_1();
                EEPROM.WRITE_DS2756_EEPROM_1 helpEE = new EEPROM.WRITE_DS2756_EEPROM_1();

                // Without batteries, the board is powered through the binary outputs instead.
                if (!test_s_baterkou)
                {
                    BINNastav(48);
                }

                #region Inicializace
                ZNastav(7.2, 3.3);

                MUXNastav(MUX0.NUL, MUX1.NUL, MUX2.UBAT, MUX3.UBAT, MUX4.DQ, MUX5.NUL, MUX6.NUL, MUX7.NUL);
                DMUXNastav(0, 0, 7, 7, 4, 0, 0, 0);
                byte[] helpReceive;
                // The buffer is sized for three header bytes plus the whole serialized structure,
                // so that Serialize at offset 3 fits the full block write below.
                byte[] helpSend = new byte[3 + eeAkt.StructSize];
                helpSend[0] = 0xCC; helpSend[1] = 0x6C; helpSend[2] = 0x33; helpSend[3] = 0x00;
                // Writes a 0x00 data byte at address 0x33 before the current is read. The value
                // computed from that reading is then written to the same address.
                SProved(SFUNKCE.ONEWIRE, 4, 0, helpSend, out helpReceive);
                wait.ms(100);
                ushort[] vratitko;
                // Raw read through the word-based SProved overload. Word 9 of the reply is decoded
                // as the current, with scale 1.0.
                SProved(new ushort[] { 0x03, 0x031A, 0xCC69, 0x0000 }, out vratitko);
                double proudDS2756 = Curr_decodeDS2756(vratitko[9], 1.0);
                // Sets the current-offset byte of the chip to the negative of the measured current
                // in 0.015625 A steps, rounded up before negation. For example, 0.05 A gives
                // 0.05/0.015625 = 3.2, ceiling 4, so the value is -4. The value is cast to byte through
                // int, so the byte holds its low bits (two's complement, 0xFC).
                helpSend[1] = 0x6C; helpSend[2] = 0x33; helpSend[3] = (byte)(int)(Math.Ceiling(proudDS2756 / 0.015625) * -1.0);
                SProved(SFUNKCE.ONEWIRE, 4, 0, helpSend, out helpReceive);
                #endregion

                #region Nastavení, Loadování

                // Writes 0x7C to address 0x07 and reads it back. The reply byte at index 4 must
                // shift right by 6 to exactly 1, so its top two bits must be 01 (0x40 to 0x7F);
                // otherwise the method throws.
                helpSend[1] = 0x6C; helpSend[2] = 0x07; helpSend[3] = 0x7C;
                SProved(SFUNKCE.ONEWIRE, 4, 0, helpSend, out helpReceive);
                helpSend[1] = 0x69; helpSend[2] = 0x07;
                SProved(SFUNKCE.ONEWIRE, 3, 20, helpSend, out helpReceive);
                if (!(helpReceive[4] >> 6).Equals(1)) throw new Exception("fce DatCasInic (LOCK!=1)");
                // Five bytes go out here, so two zero data bytes are written at address 0x10.
                helpSend[1] = 0x6C; helpSend[2] = 0x10; helpSend[3] = 0; helpSend[4] = 0;
                SProved(SFUNKCE.ONEWIRE, 5, 0, helpSend, out helpReceive);
                helpSend[1] = 0x69; helpSend[2] = 0x20;
                SProved(SFUNKCE.ONEWIRE, 3, 20, helpSend, out helpReceive);//Read EE
                // Byte 4 of the reply is the first data byte, the same index the status checks
                // use, so the structure is read from offset 4.
                eeAkt.Deserialize(helpReceive, 4);
                //=========================
                //zapisovany parametry
                eeAkt.VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
                // Production fields overwrite what was just read. Fields not set here keep their
                // values from the chip. Convert.ToUInt32 throws if the serial-number text box is
                // empty or not a number.
                eeAkt.VerzeHW = HeliosVER_DPS();
                // The timestamp comes from the database server, not the local clock.
                eeAkt.DatCasInic = GenDB.DB.GetServerDateTime(GenDB.DB.Con);
                eeAkt.StopMod = 0x55;
                eeAkt.Spotreba = 0;
                eeAkt.PocetRepasi = 0;
                //=========================

                helpSend[1] = 0x6C; helpSend[2] = 0x07; helpSend[3] = 0x7C;
                SProved(SFUNKCE.ONEWIRE, 4, 0, helpSend, out helpReceive);
                helpSend[1] = 0x69; helpSend[2] = 0x07;
                SProved(SFUNKCE.ONEWIRE, 3, 20, helpSend, out helpReceive);
                if (!(helpReceive[4] >> 6).Equals(1)) throw new Exception("fce DatCasInic (LOCK!=1)");
                helpSend[1] = 0x6C; helpSend[2] = 0x20;
                eeAkt.Serialize(helpSend, 3);
                // The whole buffer length is sent, so all serialized bytes are written starting at
                // address 0x20.
                SProved(SFUNKCE.ONEWIRE, helpSend.Length, 0, helpSend, out helpReceive);
                helpSend[1] = 0x48; helpSend[2] = 0x20;
                SProved(SFUNKCE.ONEWIRE, 3, 0, helpSend, out helpReceive);
                #endregion

                #region Kalibrace proudoveho registru v DS2756

                // Without batteries, the supply is switched off for 500 ms and then both outputs
                // are set to 4.05 V before the current is read again.
                if (!test_s_baterkou)
                {
                    ZNastav(0, 0);
                    wait.ms(500);
                    ZNastav(4.05, 4.05);
                    wait.ms(100);
                }

                // The same raw read as before, except the last word is 0x1000 instead of 0x0000.
                SProved(new ushort[] { 0x03, 0x031A, 0xCC69, 0x1000 }, out vratitko);

                proudDS2756 = Curr_decodeDS2756(vratitko[9], 1.0);
                string help;
                // The magnitude is rounded to three decimals before the zero check. For example,
                // 0.0004 A formats as "0.000" and passes, while 0.0006 A formats as "0.001" and
                // throws.
                string help2 = Math.Abs(proudDS2756).ToString("0.000");
                double help3 = Convert.ToDouble(help2);
                if (!help3.Equals(0.0)) throw new Exception(string.Concat("Nepodařilo se vynulovat proud. reg. v 1Wire", "(proudDS2756=", proudDS2756.ToString("0.000"), ", a má být 0,000A)"));
                #endregion

                // Reads block 0x20 back into a separate structure so it can be compared with what
                // was written.
                helpSend[1] = 0x69; helpSend[2] = 0x20;
                SProved(SFUNKCE.ONEWIRE, 3, 20, helpSend, out helpReceive);//Read EE
                helpEE.Deserialize(helpReceive, 4);
                help = string.Empty;
                // If the block read back differs, an empty string is stored and no timestamp is
                // recorded, so the parameter stays without a value.
                if (eeAkt.IsEqual(helpEE)) help = helpEE.DatCasInic.ToString();

                frm.Uloz_do_table(param, help);
            }
            /// <summary>
            /// Enables a mode bit in the chip: it writes 0x20 at address 0x31, issues the 0x48 and
            /// 0xB8 commands on that address, and reads it back. The same 0x07 write and check as
            /// in DatCasInic comes first.
            /// </summary>
            static void Uspor_mod_DS2756()
            {
                #region Inicializace
                // The 19-byte buffer only needs its first four bytes for these commands.
                byte[] receiv = new byte[19];
                receiv[0] = 0xCC;

                //nastav. napeti
                ZNastav(7.2, 3.3);

                MUXNastav(MUX0.NUL, MUX1.NUL, MUX2.UBAT, MUX3.UBAT, MUX4.DQ, MUX5.NUL, MUX6.NUL, MUX7.NUL);
                DMUXNastav(0, 0, 7, 7, 4, 0, 0, 0);
                receiv[1] = 0x6C; receiv[2] = 0x07; receiv[3] = 0x7C;
                byte[] helpReceiv;
                SProved(SFUNKCE.ONEWIRE, 4, 0, receiv, out helpReceiv);
                receiv[1] = 0x69; receiv[2] = 0x07;
                SProved(SFUNKCE.ONEWIRE, 3, 20, receiv, out helpReceiv);
                if (!(helpReceiv[4] >> 6).Equals(1)) throw new Exception("fce Uspor_mod_DS2756(LOCK!=1)");

                receiv[1] = 0x6C; receiv[2] = 0x31; receiv[3] = 0x20;
                SProved(SFUNKCE.ONEWIRE, 4, 0, receiv, out helpReceiv);
                receiv[1] = 0x48; receiv[2] = 0x31;
                SProved(SFUNKCE.ONEWIRE, 3, 0, receiv, out helpReceiv);
                receiv[1] = 0xB8; receiv[2] = 0x31;
                SProved(SFUNKCE.ONEWIRE, 3, 0, receiv, out helpReceiv);

                receiv[1] = 0x69; receiv[2] = 0x31;
                SProved(SFUNKCE.ONEWIRE, 3, 20, receiv, out helpReceiv);
                // The read-back byte must shift right by 5 to exactly 1, so its top three bits
                // must be 001. The 0x20 written above satisfies this, because 0x20 >> 5 = 1.
                if (!(helpReceiv[4] >> 5).Equals(1)) throw new Exception("fce Uspor_mod_DS2756(PMOD!=1)");
                #endregion
            }
            /// <summary>
            /// Measures current with the board powered from both supplies, routed through UBAT and
            /// DQ, with binary output pattern 48. The third argument, 40, is passed on to
            /// CekejNaIntervalPrumer.
            /// </summary>
            static void IKL()
            {
                #region IKL

                String param = "IKL";
                double Namereno = 0;

                BINNastav(48);
                ZNastav(7.2, 3.3);

                MUXNastav(MUX0.NUL, MUX1.NUL, MUX2.UBAT, MUX3.UBAT, MUX4.DQ, MUX5.NUL, MUX6.NUL, MUX7.NUL);
                DMUXNastav(0, 0, 7, 7, 4, 0, 0, 0);
                MNastav(MERVST.I, 0);
                wait.ms(100);

                CekejNaIntervalPrumer(param, out Namereno, 40, 3, 200, 5000, 1000);
                frm.Uloz_do_table(param, Namereno.ToString(), 3);

                #endregion
            }
            /// <summary>
            /// Measures current after Uspor_mod_DS2756 has changed the chip's mode. That call sets
            /// its own supply and routing, so it must come before the multiplexers are all cleared
            /// here.
            /// </summary>
            static void IKLUM()
            {
                #region IKL UM

                String param = "IKLUM";
                double Namereno = 0;

                Uspor_mod_DS2756();

                wait.ms(100);

                // All multiplexers go to NUL after the mode change, so this reading is taken with
                // the routing used for the mode change disconnected.
                MUXNastav(MUX0.NUL, MUX1.NUL, MUX2.NUL, MUX3.NUL, MUX4.NUL, MUX5.NUL, MUX6.NUL, MUX7.NUL);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.I, 0);

                // The threshold argument here is 0.5, not the 40 used in IKL.
                CekejNaIntervalPrumer(param, out Namereno, 0.5, 3, 200, 5000, 1000);
                frm.Uloz_do_table(param, Namereno.ToString(), 3);

                #endregion
            }
            /// <summary>
            /// Derives a value from two MERVST.R readings, one routed through RGB2 and one through
            /// a reference route. The reference route (MUX6.KLAP22 with DMUX codes 0b101 and 0b11)
            /// is the same in RGB1_C1 and ROM.
            /// </summary>
            static void RGB2_C2()
            {
                #region RGB2_C2
                String param = "RGB2-C2_MIN";
                double Uvodic = 0;


                ZNastav(7.2, 3.3);
                MUXNastav(MUX0.RGB2, MUX1.NUL, MUX2.Q3, MUX3.NUL, MUX4.NUL, MUX5.NUL, MUX6.NUL, MUX7.NUL);
                DMUXNastav(0b101, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.R, 0);
                BINNastav(48);
                // Pattern 48 is applied, then 112 replaces it. Only the 200 ms wait below
                // separates the last change from the first reading.
                BINNastav(112);

                wait.ms(200);

                CtiPrumer(out Uvodic, 100, 1000);
                double R1_1 = Uvodic;

                // The second reading follows the routing change with no extra wait.
                MUXNastav(MUX0.NUL, MUX1.NUL, MUX2.Q3, MUX3.NUL, MUX4.NUL, MUX5.NUL, MUX6.KLAP22, MUX7.NUL);
                DMUXNastav(0, 0, 0b101, 0, 0, 0, 0b11, 0);
                CtiPrumer(out Uvodic, 100, 1000);
                double R1_2 = Uvodic;

                // The ratio is scaled by 330. For example, readings of 1.5 and 0.5 give 330 × 3 =
                // 990. A zero reference reading gives Infinity or NaN rather than an exception.
                double RGB2_C2 = 330 * R1_1 / R1_2;
                frm.Uloz_do_table(param, RGB2_C2.ToString(), 3);
                frm.Uloz_do_table("RGB2-C2_MAX", RGB2_C2.ToString(), 3);
                #endregion
            }
            /// <summary>
            /// Same procedure and formula as RGB2_C2. The first reading uses DMUX codes 0b111 and
            /// 0b010 instead of 0b101 alone.
            /// </summary>
            static void RGB1_C1()
            {
                #region RGB1_C1
                String param = "RGB1-C1_MIN";
                double Uvodic = 0;

                ZNastav(7.2, 3.3);
                MUXNastav(MUX0.RGB2, MUX1.NUL, MUX2.Q3, MUX3.NUL, MUX4.NUL, MUX5.NUL, MUX6.NUL, MUX7.NUL);
                DMUXNastav(0b111, 0, 0b010, 0, 0, 0, 0, 0);
                MNastav(MERVST.R, 0);
                BINNastav(48);
                BINNastav(112);

                wait.ms(200);

                CtiPrumer(out Uvodic, 100, 1000);
                double R1_1 = Uvodic;

                MUXNastav(MUX0.NUL, MUX1.NUL, MUX2.Q3, MUX3.NUL, MUX4.NUL, MUX5.NUL, MUX6.KLAP22, MUX7.NUL);
                DMUXNastav(0, 0, 0b101, 0, 0, 0, 0b11, 0);
                CtiPrumer(out Uvodic, 100, 1000);
                double R1_2 = Uvodic;

                double RGB1_C1 = 330 * R1_1 / R1_2;
                frm.Uloz_do_table(param, RGB1_C1.ToString(), 3);
                frm.Uloz_do_table("RGB1-C1_MAX", RGB1_C1.ToString(), 3);
                #endregion
            }
            /// <summary>
            /// Same procedure and formula as RGB2_C2. The first reading is routed through MUX0.ROM
            /// and MUX2.KLAP22 with DMUX codes 0b111 and 0b100.
            /// </summary>
            static void ROM()
            {
                #region ROM
                String param = "ROM_MIN";
                double Uvodic = 0;

                ZNastav(7.2, 3.3);
                MUXNastav(MUX0.ROM, MUX1.NUL, MUX2.KLAP22, MUX3.NUL, MUX4.NUL, MUX5.NUL, MUX6.NUL, MUX7.NUL);
                DMUXNastav(0b111, 0, 0b100, 0, 0, 0, 0, 0);
                MNastav(MERVST.R, 0);
                BINNastav(48);
                BINNastav(112);

                wait.ms(200);

                CtiPrumer(out Uvodic, 100, 1000);
                double R1_1 = Uvodic;

                MUXNastav(MUX0.NUL, MUX1.NUL, MUX2.Q3, MUX3.NUL, MUX4.NUL, MUX5.NUL, MUX6.KLAP22, MUX7.NUL);
                DMUXNastav(0, 0, 0b101, 0, 0, 0, 0b11, 0);
                CtiPrumer(out Uvodic, 100, 1000);
                double R1_2 = Uvodic;

                double ROM = 330 * R1_1 / R1_2;
                frm.Uloz_do_table(param, ROM.ToString(), 3);
                frm.Uloz_do_table("ROM_MAX", ROM.ToString(), 3);
                #endregion
            }
            /// <summary>
            /// Reads a voltage in MERVST.U mode with the argument 7. Binary output patterns 4 and
            /// then 6 are applied, and the result is stored as both limits.
            /// </summary>
            static void UJ7_11()
            {
                #region UJ7-11
                String param = "UJ7-11_MIN";
                double Namereno = 0;

                ZNastav(7.2, 3.3);
                MUXNastav(MUX0.RGB2, MUX1.NUL, MUX2.D, MUX3.NUL, MUX4.NUL, MUX5.NUL, MUX6.NUL, MUX7.NUL);
                DMUXNastav(0b110, 0, 0b100, 0, 0, 0, 0, 0);
                MNastav(MERVST.U, 7);
                BINNastav(4);
                BINNastav(6);

                wait.ms(200);

                CekejNaIntervalPrumerMin(param, out Namereno, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, Namereno.ToString(), 3);
                frm.Uloz_do_table("UJ7-11_MAX", Namereno.ToString(), 3);
                #endregion
            }
            /// <summary>
            /// Reading in MERVST.R mode through MUX3.D with binary pattern 48. UJ6 uses the same
            /// procedure, except the fourth DMUX code is 1 instead of 0.
            /// </summary>
            static void UJ12()
            {
                #region UJ12
                String param = "UJ12_MIN";
                double Namereno = 0;

                ZNastav(7.2, 3.3);
                MUXNastav(MUX0.NUL, MUX1.NUL, MUX2.NUL, MUX3.D, MUX4.NUL, MUX5.NUL, MUX6.KLAP22, MUX7.NUL);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.R, 0);
                BINNastav(48);

                wait.ms(200);

                CekejNaIntervalPrumerMin(param, out Namereno, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, Namereno.ToString(), 3);
                frm.Uloz_do_table("UJ12_MAX", Namereno.ToString(), 3);
                #endregion
            }
            static void UJ6()
            {
                #region UJ6
                String param = "UJ6_MIN";
                double Namereno = 0;

                ZNastav(7.2, 3.3);
                MUXNastav(MUX0.NUL, MUX1.NUL, MUX2.NUL, MUX3.D, MUX4.NUL, MUX5.NUL, MUX6.KLAP22, MUX7.NUL);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                MNastav(MERVST.R, 0);
                BINNastav(48);

                wait.ms(200);

                CekejNaIntervalPrumerMin(param, out Namereno, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, Namereno.ToString(), 3);
                frm.Uloz_do_table("UJ6_MAX", Namereno.ToString(), 3);
                #endregion
            }
            /// <summary>
            /// Calibrates the main supply to 7.2 V and checks the result. It then lowers the supply
            /// to two levels relative to the calibrated value Uin, and at each level reads two
            /// outputs, chosen by the first DMUX code (0b110 and 0b100).
            /// </summary>
            static void UJ10_11_OFF_ON()
            {
                #region UJ11-9_OFF
                String param = "UJ11-9_OFF_MIN";
                double Uvodic = 0, Uin = 0;

                ZNastav(7.2, 3.3);

                #region Kalibrace napětí

                MUXNastav(MUX0.ROM, MUX1.NUL, MUX2.NUL, MUX3.NUL, MUX4.NUL, MUX5.NUL, MUX6.KLAP22, MUX7.NUL);
                DMUXNastav(0b101, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.R, 0);
                BINNastav(48);
                // The 1000 ms wait comes before the reading used for calibration, which is longer
                // than the 500 ms used elsewhere in this file.
                wait.ms(1000);
                MCti(out Uvodic);
                Uin = KalibraceU(7.2, Uvodic, 1);
                ZNastav(Uin, 3.3);
                wait.ms(500);
                MCti(out Uvodic);
                // After calibration, the reading must lie between 7.193 and 7.205 V, which is 7 mV
                // below and 5 mV above 7.2 V. Otherwise the method throws and no value of this
                // group is stored.
                if (!(Uvodic >= 7.193 && Uvodic <= 7.205)) throw new Exception(string.Concat("Kalibrované UJ15-19 (", Uvodic.ToString("0.###"), ") není v intervalu 7.193 až 7.205 V"));
                // The supply steps down to Uin − 4 first, then after 500 ms to Uin − 4.1. For
                // example, Uin = 7.23 gives 3.23 V and then 3.13 V.
                ZNastav(Uin - 4, 3.3); wait.ms(500);
                ZNastav(Uin - 4.1, 3.3);

                #endregion

                MUXNastav(MUX0.ROM, MUX1.NUL, MUX2.NUL, MUX3.NUL, MUX4.NUL, MUX5.NUL, MUX6.KLAP22, MUX7.NUL);
                DMUXNastav(0b110, 0, 0, 0, 0, 0, 0b1, 0);

                CekejNaIntervalPrumerMin(param, out Uvodic, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, Uvodic.ToString(), 3);
                frm.Uloz_do_table("UJ11-9_OFF_MAX", Uvodic.ToString(), 3);
                #endregion

                #region UJ10_OFF
                param = "UJ10_OFF_MIN";
                DMUXNastav(0b100, 0, 0, 0, 0, 0, 0b1, 0);

                CekejNaIntervalPrumerMin(param, out Uvodic, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, Uvodic.ToString(), 3);
                frm.Uloz_do_table("UJ10_OFF_MAX", Uvodic.ToString(), 3);
                #endregion

                #region UJ11-9_ON
                param = "UJ11-9_ON_MIN";
                // The ON level is a further 0.2 V below the OFF level. For example, Uin = 7.23
                // gives 2.93 V.
                double U = (Uin - 4.3);
                ZNastav(U, 3.3);
                // The first DMUX code switches between 0b110 and 0b100, the same pair used in the
                // OFF readings, so the ON pair matches the OFF pair.
                DMUXNastav(0b110, 0, 0, 0, 0, 0, 0b1, 0);

                CekejNaIntervalPrumerMin(param, out Uvodic, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, Uvodic.ToString(), 3);
                frm.Uloz_do_table("UJ11-9_ON_MAX", Uvodic.ToString(), 3);
                #endregion
                #region UJ10_ON
                param = "UJ10_ON_MIN";
                DMUXNastav(0b100, 0, 0, 0, 0, 0, 0b1, 0);

                CekejNaIntervalPrumerMin(param, out Uvodic, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, Uvodic.ToString(), 3);
                frm.Uloz_do_table("UJ10_ON_MAX", Uvodic.ToString(), 3);
                #endregion
            }
        }
    }
}
