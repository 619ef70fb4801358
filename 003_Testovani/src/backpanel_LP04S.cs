/*
 * Tests the LP04S back panel. Parametry opens the tester, waits for the board and then the cable
 * on the needle bed, resets the tester, and runs one routine per grid row that is still
 * unmeasured, closing the tester in finally. The routines power the board with ZNastav(7.2, 3.3)
 * and talk to the battery-monitor chip over 1-Wire through SProved. DatCasInic programs that
 * chip's offset, control register and EEPROM record, then checks the current reading and the
 * record. IKLUM first puts the chip into its low-power mode with Uspor_mod_DS2756. The other
 * routines measure voltages or currents and store them, a _MIN/_MAX pair getting one shared value.
 */
using GenDB;
using System;
using System.Data;
using System.Windows.Forms;

namespace Testovani
{
    static partial class Testy
    {
        /// <summary>
        /// Třída terminalBB ... modul backpanel_LP04S
        /// </summary>
        public static class backpanel_LP04S
        {
            /// <summary>
            /// Passed as the second argument to every Curr_decodeDS2756 call in this class, so all
            /// decoded currents share this value.
            /// </summary>
            private const double R_1Wire = 0.1175;
            /// <summary>
            /// Number of 300 ms polls in CekejDeska and CekejKabel. At 40 polls the operator gets
            /// at least about 12 s to insert the board or cable.
            /// </summary>
            private const int maxPokusuCekej = 40;

            /// <summary>
            /// Test Parametrů 
            /// </summary>
            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (rows == null || rows.Length.Equals(0)) return;

                    Tester_Open("PPZ278", 10);

                    #region pokud vyplývají podmínky, čeká se na založení DPS a kabelu
                    // If the board never shows up, the method throws. Parametry's finally still
                    // closes the tester, and no parameter row is touched.
                    if (!CekejDeska())
                    {
                        MonitorPrint("\r\nDPS nezaložená do jehlového pole");
                        throw new Exception("DPS nezaložená do jehlového pole");
                    }
                    // The cable check relies on the measuring mode that CekejDeska has just set,
                    // because CekejKabel calls no MNastav of its own. The order of the two checks
                    // therefore matters.
                    if (!CekejKabel())
                    {
                        MonitorPrint("\r\nKabel do jehlového pole nepřipojen");
                        throw new Exception("Kabel do jehlového pole nepřipojen");
                    }
                    // Runs after both presence checks pass and before any parameter routine.
                    NulujTester(0);
                    #endregion

                    #region Test parametrů
                    foreach (DataRow row in rows)
                    {
                        string parametr = row["PARAMETR"].ToString();
                        // Same skip rule as in the CL1 test: empty names and rows for which
                        // Namereno already returns text are passed over.
                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr))) { continue; }
                        frm.Blikej_gridem(parametr);
                        // UBAT_MIN, UBAT_MAX and all three IZ1W20 names lead to one routine that
                        // fills all five rows. Names not listed match no case and do nothing.
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif(); break;
                            case "VER_DPS":
                                VER_DPS(); break;
                            case "DatCasInic":
                                DatCasInic(); break;
                            case "IKL":
                                IKL(); break;
                            case "IKLUM":
                                IKLUM(); break;
                            case "UTP8_MIN":
                            case "UTP8_MAX":
                                UTP8(); break;
                            case "UTP5_MIN":
                            case "UTP5_MAX":
                                UTP5(); break;
                            case "UBAT_MIN":
                            case "UBAT_MAX":
                            case "IZ1W20_ETAL":
                            case "IZ1W20_MIN":
                            case "IZ1W20_MAX":
                                UBAT_IZ1W20(); break;
                        }
                    }
                    #endregion

                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    Tester_Close();
                }
            }

            private static void Zahrej()
            {
                DB.Zahraj(DB.TypHlasky.stop);
            }
            #region DPS a Kabel pripojen
            /// <summary>
            /// Reports whether the board is seated, judged by one reading on the UBAT_PROTOKOL_mV
            /// range through MUX6_U1 and MUX7_UTP1.
            /// </summary>
            private static bool CekejDeska()
            {
                double volts = 0.0;
                bool ok = true;

                #region nastaveni MUXu a MEASURMENT
                MUXNastav(Tester.MUX0.MUX0_NC,   // +5VPack - MP_HARD EQU P4.3           PWM4        VYS!!  
                          Tester.MUX1.MUX1_NC,   // IKL -------------------------------- PWM3        
                          Tester.MUX2.MUX2_NC,   // IKL2
                          Tester.MUX3.MUX3_NC,   // +Vbat -------------------------------                   
                          Tester.MUX4.MUX4_NC,   // SIGN(+5VVDD) -- MP_SIGN EQU P5.7      PWM5 
                          Tester.MUX5.MUX5_NC,   // 
                          Tester.MUX6.MUX6_U1,   // U1 --- MASHINE EQU P1.7 
                          Tester.MUX7.MUX7_UTP1);  // UTP1---------- P2 ---- GND  MP_TEST // KEY

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.UBAT_PROTOKOL_mV, 0);
                #endregion

                #region testovani desky v jehlovem poli
                wait.ms(300);
                MCti(out volts);
                // A reading below 20 counts as present. The initial true in ok is always replaced
                // here.
                ok = (volts < 20e0) ? true : false;

                // Only when the first reading fails does the method prompt, beep and poll. Each
                // poll lets the operator stop the test, waits 300 ms, prints the remaining count
                // and pumps the message loop so the form stays responsive.
                if (!ok)
                {
                    Zahrej();
                    frm.textBoxResult.Text = "Založte DPS do jehlového pole";
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.stop);
                    MonitorPrint("\r\nČekám na založení DPS do jehlového pole");
                    for (int i = maxPokusuCekej; i > 0; i--)
                    {
                        frm.DotazStopTest();
                        wait.ms(300);
                        MCti(out volts);
                        ok = (volts < 20e0) ? true : false;
                        if (ok)
                        {
                            DB.Zahraj(DB.TypHlasky.ok);
                            break;
                        }
                        MonitorPrint(i.ToString("0") + " ");
                        Application.DoEvents();
                    }
                    frm.textBoxResult.Text = string.Empty;
                }
                #endregion

                // Returns false when all 40 polls stayed at 20 or above. The prompt text is
                // cleared either way.
                return ok;
            }

            /// <summary>
            /// Works like CekejDeska, but routes MUX2_INT_MCU and MUX3_UTP1 with DMUX channel 3 set
            /// to 3. It keeps the measuring mode left by the previous MNastav call.
            /// </summary>
            private static bool CekejKabel()
            {
                double volts = 0.0;
                bool ok = false;
                #region nastaveni MUXu a MEASURMENT
                MUXNastav(Tester.MUX0.MUX0_NC,   // +5VPack - MP_HARD EQU P4.3           PWM4        VYS!!  
                          Tester.MUX1.MUX1_NC,   // IKL -------------------------------- PWM3        
                          Tester.MUX2.MUX2_INT_MCU,   // IKL2
                          Tester.MUX3.MUX3_UTP1,   // +Vbat -------------------------------                   
                          Tester.MUX4.MUX4_NC,   // SIGN(+5VVDD) -- MP_SIGN EQU P5.7      PWM5 
                          Tester.MUX5.MUX5_NC,   // 
                          Tester.MUX6.MUX6_NC,   // U1 --- MASHINE EQU P1.7 
                          Tester.MUX7.MUX7_NC);  // UTP1---------- P2 ---- GND  MP_TEST // KEY

                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);
                #endregion

                #region testovani kabelu v jehlovem poli
                wait.ms(300);
                MCti(out volts);
                ok = (volts < 20e0) ? true : false;

                if (!ok)
                {
                    Zahrej();
                    frm.textBoxResult.Text = "Připojte kabel do jehlového pole";
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.stop);
                    MonitorPrint("\r\nČekám na připojení kabelu do jehlového pole");
                    for (int i = maxPokusuCekej; i > 0; i--)
                    {
                        frm.DotazStopTest();
                        wait.ms(300);
                        MCti(out volts);
                        ok = (volts < 20e0) ? true : false;
                        if (ok)
                        {
                            DB.Zahraj(DB.TypHlasky.ok);
                            break;
                        }
                        MonitorPrint(i.ToString("0") + " ");
                        Application.DoEvents();
                    }
                    frm.textBoxResult.Text = string.Empty;
                }
                #endregion

                return ok;
            }
            #endregion

            #region DatCasInic
            private static void DatCasInic()
            {
                string testName = "DatCasInic";

                #region DS2782 (HELIOS) - internReg=0 (proud.otestuju), uMillivolts=7200 (pro 1WIRE), tUnits=3 (ms)
                // writeRecord gathers the EEPROM content to program. readRecord is filled from a
                // second read at the end so the two can be compared.
                EEPROM.WRITE_DS2756_EEPROM_1 writeRecord = new EEPROM.WRITE_DS2756_EEPROM_1();
                EEPROM.WRITE_DS2756_EEPROM_1 readRecord = new EEPROM.WRITE_DS2756_EEPROM_1();

                ZNastav(7.2, 3.3);
                    #region Nastaveni MUXu 
                    MUXNastav(Tester.MUX0.MUX0_NC,  // 
                              Tester.MUX1.MUX1_NC,  // 
                              Tester.MUX2.MUX2_1WIRE,  // ODPOJIT RS232 od 1WIRE
                              Tester.MUX3.MUX3_UTP5,  // ODPOJIT RS232 od 1WIRE
                              Tester.MUX4.MUX4_UTP1,  // 
                              Tester.MUX5.MUX5_NC,  // 
                              Tester.MUX6.MUX6_NC,  // 
                              Tester.MUX7.MUX7_NC);  // 

                    DMUXNastav(
                        0, // Sel_SECU_ON_OFF(P5.0)-NEBUDE OV!!!
                        0, // Sel_K14_+5V(P5.1)
                        7,//reserve
                        7,//DIP1-ON -> reset
                        0, // 3.3V1/ON_
                        0, // 
                        0, // 
                        0);// 
                    #endregion

                // Byte 0 stays 0xCC for every command below, and each SProved call gets the number
                // of leading bytes filled for that command. Index 4 is written further down, so
                // the record size must be at least 2 or the array write throws.
                byte[] outPack = new byte[3 + writeRecord.StructSize];
                byte[] recPack;
                outPack[0] = 0xCC;              // COMM Register
                outPack[1] = 0x6C;              // Zapis EEPROM 
                outPack[2] = 0x33;              // regZastaven(3Adr), 
                // Writing 0 to the register at 0x33 first means the current read next is taken
                // without any earlier correction applied.
                outPack[3] = 0x00;              // oba nastavit proud.mereni

                SProved(Tester.SFUNKCE.RW_1_WIRE, 4, 0, outPack, out recPack);
                wait.ms(100);
                    #region precti proud v 1W registrech
                    ushort[] wRecPack1W;
                    SProved(new ushort[] { 3, 794, 0xCCA9, 0 }, out wRecPack1W); 
                    #endregion
                // Index 9 of the reply is decoded as current. The same index is used for this in
                // UBAT_IZ1W20.
                double proud1Wx = Curr_decodeDS2756(wRecPack1W[9], R_1Wire);

                outPack[1] = 0x6C;              // Zapis EEPROM 
                outPack[2] = 0x33;              // regZastaven(3Adr), 
                // Converts the current to counts of 0.015625 and negates them. For example, 0.05
                // gives 3.2, rounded up to 4, so -4 is stored as the byte 0xFC in the default
                // unchecked context. A reading of -0.05 gives -3.2, which rounds up to -3, so 3 is
                // stored.
                outPack[3] = (byte)(int)(Math.Ceiling(proud1Wx / 0.015625) * -1); //(proud.simula.1xC + proud.mer.1xC)/2

                SProved(Tester.SFUNKCE.RW_1_WIRE, 4, 0, outPack, out recPack);

                outPack[1] = 0x6C;              // Zapis EEPROM 
                outPack[2] = 0x07;              // conRegMSB, 
                outPack[3] = 0x7C;              // PMOD='1',DI_CNV='1',UVOLTOFF='1',OV1='1',OV0='1',OT='0',DI1='0',DI0='0'

                SProved(Tester.SFUNKCE.RW_1_WIRE, 4, 0, outPack, out recPack);

                outPack[1] = 0x69;              // cCODE=105d(Block 1),
                outPack[2] = 0x07;              // conRegMSB, 

                // This read is sent with 20 as the second count, as are all the other 0x69 reads.
                // The reply byte at index 4 holds the control register checked next.
                SProved(Tester.SFUNKCE.RW_1_WIRE, 3, 20, outPack, out recPack);

                // Shifting right by 6 keeps the top two bits, so the check passes only for the
                // pattern 01. For example, 0x40 gives 1 and passes, while 0xC0 gives 3 and throws.
                if (!(recPack[4] >> 6).Equals(1)) throw new Exception("fce DatCasInic (LOCK!=1)");

                outPack[1] = 0x6C;              // Zapis EEPROM 
                outPack[2] = 0x10;              // EEPROM adresa  
                outPack[3] = 0x00;              // EEPROM adresa .. LSB
                outPack[4] = 0x00;              // Tak zacnu soucasti sériovky -  počátek EEPROM DS2782

                // The two address bytes at 3 and 4 are sent along with the command, which is why
                // five bytes go out here.
                SProved(Tester.SFUNKCE.RW_1_WIRE, 5, 0, outPack, out recPack);

                outPack[1] = 0x69;              // cCODE=105d(Block 1),
                outPack[2] = 0x20;              // operace DS2782read7S   

                SProved(Tester.SFUNKCE.RW_1_WIRE, 3, 20, outPack, out recPack);

                // Reads the current EEPROM content first so that any record fields not set below
                // keep their stored values when the record is written back.
                writeRecord.Deserialize(recPack, 4);

                // Convert.ToUInt32 throws when the serial-number box is empty or not a whole
                // number, and this aborts the run before anything is written to the EEPROM.
                writeRecord.VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
                writeRecord.VerzeHW = HeliosVER_DPS();
                // Uses the database server's clock, not the PC's clock. The same value becomes the
                // test result when the readback matches.
                writeRecord.DatCasInic = DB.GetServerDateTime(DB.Con);
                writeRecord.StopMod = 0x55; // 0 až 7 dekadicky //neni nahravány; default 0x55  - 85d
                writeRecord.Spotreba = 0; //neni nahravány; default 0x00
                writeRecord.PocetRepasi = 0; //neni nahravány; default 0x00

                outPack[1] = 0x6C;              // Zapis EEPROM 
                outPack[2] = 0x07;              // conRegMSB, 
                outPack[3] = 0x7C;              // PMOD='1',DI_CNV='1',UVOLTOFF='1',OV1='1',OV0='1',OT='0',DI1='0',DI0='0' 

                SProved(Tester.SFUNKCE.RW_1_WIRE, 4, 0, outPack, out recPack);

                outPack[1] = 0x69;              // cCODE=105d(Block 1),
                outPack[2] = 0x07;              // conRegMSB, 

                SProved(Tester.SFUNKCE.RW_1_WIRE, 3, 20, outPack, out recPack);

                // The control register is written and its lock bits checked again before the
                // record write, with the same 01 rule as above.
                if (!(recPack[4] >> 6).Equals(1)) throw new Exception("fce DatCasInic (LOCK!=1)");

                outPack[1] = 0x6C;              // Zapis EEPROM 
                outPack[2] = 0x20;              // EEPROM adresa  
                // Serialize fills outPack from index 3 on, so the write below sends the whole
                // buffer, outPack.Length bytes.
                writeRecord.Serialize(outPack, 3);
                
                SProved(Tester.SFUNKCE.RW_1_WIRE, outPack.Length, 0, outPack, out recPack);

                outPack[1] = 0x48;              // Write Pulse
                outPack[2] = 0x20;              // pocet 1ms cyklu

                SProved(Tester.SFUNKCE.RW_1_WIRE, 3, 0, outPack, out recPack);
                #endregion

                #region Simulace proudu
                // The supply is switched off for 500 ms and then set to 4.05 on both outputs. The
                // current register is then read under these new conditions.
                ZNastav(0, 0);
                wait.ms(500);
                ZNastav(4.05, 4.05);
                wait.ms(100);
                #endregion

                #region precti 1W registry
                ushort[] wRecPack;
                SProved(new ushort[] { 3, 794, 0xCCA9, 0x1000 }, out wRecPack);
                #endregion

                // decode acummulated current
                double proud1W = Curr_decodeDS2756(wRecPack[9], R_1Wire);
                string hlaska;
                double wb;
                wb = Math.Abs(proud1W);
                // Formatting to three decimals and parsing back in the same culture rounds the
                // magnitude. For example, 0.0004 becomes 0 and passes, while 0.0006 becomes 0.001
                // and throws.
                wb = Convert.ToDouble(wb.ToString("0.000"));

                if (!(wb == 0)) throw new Exception("Nepodařilo se vynulovat proud. reg. v 1Wire(proudDS2756=" + proud1W.ToString("0.000") + ", a má být 0,000A)");

                outPack[1] = 0x69;              // cCODE=105d(Block 1),
                outPack[2] = 0x20;              // operace DS2782read7S  

                SProved(Tester.SFUNKCE.RW_1_WIRE, 3, 20, outPack, out recPack);

                // The record is read back after the power cycle, so the comparison shows whether
                // the write actually reached the EEPROM.
                readRecord.Deserialize(recPack, 4);

                #region porovnani zapsaneho a vycteneho zaznamu
                hlaska = string.Empty;
                // On a mismatch the stored result is an empty string rather than an exception, and
                // the grid limits decide what that means.
                if (writeRecord.IsEqual(readRecord))
                    hlaska = readRecord.DatCasInic.ToString();
                #endregion

                frm.Uloz_do_table(testName, hlaska);
            }

            /// <summary>
            /// Puts the 1-Wire chip into its low-power state. IKLUM calls it so the current can be
            /// measured afterwards.
            /// </summary>
            private static void Uspor_mod_DS2756()
            {
                // 19 bytes is large enough for every command below. Only the first three or four
                // bytes are sent each time.
                byte[] pack1wire = new byte[19];
                pack1wire[0] = 0xCC;              // COMM Register

                ZNastav(7.2, 3.3);
                #region Nastaveni MUXu 
                MUXNastav(Tester.MUX0.MUX0_NC,  // 
                          Tester.MUX1.MUX1_NC,  // 
                          Tester.MUX2.MUX2_1WIRE,  // ODPOJIT RS232 od 1WIRE
                          Tester.MUX3.MUX3_UTP5,  // ODPOJIT RS232 od 1WIRE
                          Tester.MUX4.MUX4_UTP1,  // 
                          Tester.MUX5.MUX5_NC,  // 
                          Tester.MUX6.MUX6_NC,  // 
                          Tester.MUX7.MUX7_NC);  // 

                DMUXNastav(
                    0, // Sel_SECU_ON_OFF(P5.0)-NEBUDE OV!!!
                    0, // Sel_K14_+5V(P5.1)
                    7,//reserve
                    7,//DIP1-ON -> reset
                    0, // 3.3V1/ON_
                    0, // 
                    0, // 
                    0);// 
                #endregion

                pack1wire[1] = 0x6C;              // Zapis EEPROM 
                pack1wire[2] = 0x07;              // conRegMSB, 
                pack1wire[3] = 0x7C;              // PMOD='1',DI_CNV='1',UVOLTOFF='1',OV1='1',OV0='1',OT='0',DI1='0',DI0='0'

                byte[] recPack;
                SProved(Tester.SFUNKCE.RW_1_WIRE, 4, 0, pack1wire, out recPack);

                pack1wire[1] = 0x69;              // cCODE=105d(Block 1),
                pack1wire[2] = 0x07;              // conRegMSB, 

                SProved(Tester.SFUNKCE.RW_1_WIRE, 3, 20, pack1wire, out recPack);

                // Throws unless the top two bits of the control register read back as 01, the same
                // lock check as in DatCasInic.
                if (!(recPack[4] >> 6).Equals(1)) throw new Exception("fce Uspor_mod_DS2756(LOCK!=1)");

                #region Slave na sleep
                pack1wire[1] = 0x6C;              // Zapis EEPROM - write 1 byte - complement - register address
                pack1wire[2] = 0x31;              // 
                pack1wire[3] = 0x20; //value

                // Writes 0x20 to address 0x31. The next two commands, also given 0x31, follow it.
                SProved(Tester.SFUNKCE.RW_1_WIRE, 4, 0, pack1wire, out recPack);

                pack1wire[1] = 0x48;              // Write Pulse (112ms)
                pack1wire[2] = 0x31;              // 

                SProved(Tester.SFUNKCE.RW_1_WIRE, 3, 0, pack1wire, out recPack);

                pack1wire[1] = 0xB8;              // Read to SLEEP
                pack1wire[2] = 0x31;              // 

                SProved(Tester.SFUNKCE.RW_1_WIRE, 3, 0, pack1wire, out recPack);

                pack1wire[1] = 0x69;              // cCODE=105d(Block 1) - TEST OF SLAVE FUNCTION
                pack1wire[2] = 0x31;              // 

                SProved(Tester.SFUNKCE.RW_1_WIRE, 3, 20, pack1wire, out recPack);

                // Shifting right by 5 gives 1 only when bit 5 is set and bits 6 and 7 are clear.
                // For example, 0x20 passes, while 0x60 gives 3 and throws.
                if (!(recPack[4] >> 5).Equals(1)) throw new Exception("fce Uspor_mod_DS2756(PMOD!=1)");
                #endregion
            }

            private static void IKL()
            {
                string testName = "IKL";
                double current = 0.0;

                #region Nastaveni MUXu 
                ZNastav(7.2, 3.3);

                MUXNastav(Tester.MUX0.MUX0_NC,  // 
                          Tester.MUX1.MUX1_NC,  // 
                          Tester.MUX2.MUX2_1WIRE,  // ODPOJIT RS232 od 1WIRE
                          Tester.MUX3.MUX3_UTP5,  // ODPOJIT RS232 od 1WIRE
                          Tester.MUX4.MUX4_UTP1,  // 
                          Tester.MUX5.MUX5_NC,  // 
                          Tester.MUX6.MUX6_NC,  // 
                          Tester.MUX7.MUX7_NC);  // 

                DMUXNastav(
                    0, // Sel_SECU_ON_OFF(P5.0)-NEBUDE OV!!!
                    0, // Sel_K14_+5V(P5.1)
                    7,//reserve
                    7,//DIP1-ON -> reset
                    4, // 3.3V1/ON_
                    0, // 
                    0, // 
                    0);// 

                MNastav(Tester.MERVST.PROUD_mA, 0);
                wait.ms(100);
                #endregion

                #region Proud se musí pohybovat mezi 32mA až 40mA pro trvalou sběrnici a do 20mA pro periodickou sběrnici
                // 40 is the value this routine passes as its limit, and IKLUM uses 0.5 at the same
                // position. The remaining arguments are identical in both calls.
                CekejNaIntervalPrumer(testName, out current, 40, 3, 200, 5000, 1000);
                #endregion

                frm.Uloz_do_table(testName, current.ToString(), 3);
            }

            private static void IKLUM()
            {
                string testName = "IKLUM";
                double current = 0.0;

                #region Spotreba.DS2782Usporny mod (tHELIOS: 4.7mA, žádný periodický provoz)
                // The chip is switched to low power while it is still routed and powered. Only
                // after that are all MUX and DMUX channels disconnected for the current
                // measurement.
                Uspor_mod_DS2756();
                wait.ms(100);
                #endregion

                #region Nastaveni MUXu 
                MUXNastav(Tester.MUX0.MUX0_NC,  // 
                          Tester.MUX1.MUX1_NC,  // 
                          Tester.MUX2.MUX2_NC,  // ODPOJIT RS232 od 1WIRE
                          Tester.MUX3.MUX3_NC,  // ODPOJIT RS232 od 1WIRE
                          Tester.MUX4.MUX4_NC,  // 
                          Tester.MUX5.MUX5_NC,  // 
                          Tester.MUX6.MUX6_NC,  // 
                          Tester.MUX7.MUX7_NC);  // 

                DMUXNastav(
                    0, // Sel_SECU_ON_OFF(P5.0)
                    0, // Sel_K14_+5V(P5.1)
                    0,//reserve
                    0,//DIP1-ON -> reset
                    0, // 3.3V1/ON_
                    0, // 
                    0, // 
                    0);// 

                MNastav(Tester.MERVST.PROUD_mA, 0);
                #endregion

                #region Proud se musí pohybovat do 0.5 mA
                // Measures with every MUX at NC and every DMUX channel at 0, so only the supply
                // path is connected while the current is read.
                CekejNaIntervalPrumer(testName, out current, 0.5, 3, 200, 5000, 1000);
                #endregion

                frm.Uloz_do_table(testName, current.ToString(), 3);
            }

            #endregion

            private static void UTP8()
            {
                string testName = "UTP8_MIN";
                double volts = 0.0;

                #region nastaveni MUXu a MEASURMENT
                ZNastav(7.2, 3.3);

                MUXNastav(Tester.MUX0.MUX0_NC,  // 
                          Tester.MUX1.MUX1_NC,  // 
                          Tester.MUX2.MUX2_NC,  // ODPOJIT RS232 od 1WIRE
                          Tester.MUX3.MUX3_UTP8,  // ODPOJIT RS232 od 1WIRE
                          Tester.MUX4.MUX4_NC,  // 
                          Tester.MUX5.MUX5_NC,  // 
                          Tester.MUX6.MUX6_UTP8,  // 
                          Tester.MUX7.MUX7_NC);  // 

                // UTP8 and UTP5 use identical supply, MUX and measuring settings. They differ only
                // in DMUX channel 3, which is 0 here and 1 in UTP5.
                DMUXNastav(
                    0, // Sel_SECU_ON_OFF(P5.0)
                    0, // Sel_K14_+5V(P5.1)
                    0,//reserve
                    0,//DIP1-ON -> reset
                    0, // 3.3V1/ON_
                    0, // 
                    0, // 
                    0);// 

                MNastav(Tester.MERVST.NAPETI_V, 0);
                wait.ms(200);
                #endregion

                #region Napětí v UTP8 se musí pohybovat do 0.6V
                // The one averaged value is written to both the _MIN and _MAX rows below.
                CekejNaIntervalPrumerMin(testName, out volts, 3, 100, 2000, 300);
                #endregion

                frm.Uloz_do_table(testName, volts.ToString(), 3);
                frm.Uloz_do_table("UTP8_MAX", volts.ToString(), 3);
            }

            private static void UTP5()
            {
                string testName = "UTP5_MIN";
                double volts = 0.0;

                #region nastaveni MUXu a MEASURMENT
                ZNastav(7.2, 3.3);

                MUXNastav(Tester.MUX0.MUX0_NC,  // 
                          Tester.MUX1.MUX1_NC,  // 
                          Tester.MUX2.MUX2_NC,  // ODPOJIT RS232 od 1WIRE
                          Tester.MUX3.MUX3_UTP8,  // ODPOJIT RS232 od 1WIRE
                          Tester.MUX4.MUX4_NC,  // 
                          Tester.MUX5.MUX5_NC,  // 
                          Tester.MUX6.MUX6_UTP8,  // 
                          Tester.MUX7.MUX7_NC);  // 

                DMUXNastav(
                    0, // Sel_SECU_ON_OFF(P5.0)
                    0, // Sel_K14_+5V(P5.1)
                    0,//reserve
                    1,//DIP1-ON -> reset
                    0, // 3.3V1/ON_
                    0, // 
                    0, // 
                    0);// 

                MNastav(Tester.MERVST.NAPETI_V, 0);
                wait.ms(200);
                #endregion

                #region Napětí v UTP5 se musí pohybovat do 0.6V
                CekejNaIntervalPrumerMin(testName, out volts, 3, 100, 2000, 300);
                #endregion

                frm.Uloz_do_table(testName, volts.ToString(), 3);
                frm.Uloz_do_table("UTP5_MAX", volts.ToString(), 3);
            }

            private static void UBAT_IZ1W20()
            {
                string testName = "UBAT_MIN";
                double volts = 0.0, voltsShunt;
                #region testeru + sonda nízké impedance snižuje i 1Wire napětí
                //               7.2V                Uchytu Tester - 1W 
                //                |                        |
                //                |     Rc=1.175R          |    za spojem 
                //  Rst=1.175R---(H)---==========---(LB)---U1---10mm konektoru---Sonda---Uchytu pinzety 1W---vstup 1W



                #endregion

                #region nastaveni MUXu a MEASURMENT
                ZNastav(7.2, 3.3);

                // The voltage range is selected before the routing, and the measurement is taken
                // after a one-second settle with DMUX channel 0 set to 7.
                MNastav(Tester.MERVST.NAPETI_V, 0);

                MUXNastav(Tester.MUX0.MUX0_UBAT,  // 
                          Tester.MUX1.MUX1_NC,  // 
                          Tester.MUX2.MUX2_1WIRE,  // ODPOJIT RS232 od 1WIRE
                          Tester.MUX3.MUX3_UTP5,  // ODPOJIT RS232 od 1WIRE
                          Tester.MUX4.MUX4_UTP1,  // 
                          Tester.MUX5.MUX5_NC,  // 
                          Tester.MUX6.MUX6_UTP8,  // 
                          Tester.MUX7.MUX7_NC);  // 

                DMUXNastav(
                    7, // Sel_SECU_ON_OFF(P5.0)
                    0, // Sel_K14_+5V(P5.1)
                    0,//reserve
                    0,//DIP1-ON -> reset
                    0, // 3.3V1/ON_
                    0, // 
                    0, // 
                    0);// 

                wait.ms(1000);
                // This first reading measures what the board actually receives from the 7.2
                // setpoint. KalibraceU uses it to correct the supply.
                MCti(out volts);
                #endregion

                #region UBAT_ETALON(75%)<=UBAT_DPS<=1.2*UBAT_ETALON(75%)
                // The supply is set to the value KalibraceU returns for the 7.2 target, the
                // measured voltage and factor 1.0. The chip therefore reads the battery voltage
                // from a corrected supply.
                ZNastav(KalibraceU(7.2, volts, 1.0), 3.3);

                DMUXNastav(
                    7, // Sel_SECU_ON_OFF(P5.0)
                    0, // Sel_K14_+5V(P5.1)
                    7,//reserve
                    7,//DIP1-ON -> reset
                    0, // 3.3V1/ON_
                    0, // 
                    0, // 
                    0);// 

                wait.ms(200);

                ushort[] recPack;
                SProved(new ushort[] { 3, 794, 0xCCA9, 0 }, out recPack);

                // decode VDD-DS2756(0.009775V)
                double UBAT = Volts_decodeDS2756(recPack[8]);

                frm.Uloz_do_table(testName, UBAT.ToString(), 3);
                frm.Uloz_do_table("UBAT_MAX", UBAT.ToString(), 3);

                #endregion

                #region IZ1W20: 20mA+-10%
                testName = "IZ1W20_ETAL";

                MUXNastav(Tester.MUX0.MUX0_NC,  // 
                          Tester.MUX1.MUX1_UTP5,  // 
                          Tester.MUX2.MUX2_1WIRE,  // ODPOJIT RS232 od 1WIRE
                          Tester.MUX3.MUX3_UTP5,  // DEBUG with prifuk
                          Tester.MUX4.MUX4_UTP1,  // 
                          Tester.MUX5.MUX5_NC,  // 
                          Tester.MUX6.MUX6_UTP8,  // 
                          Tester.MUX7.MUX7_NC);  // 

                DMUXNastav(
                    0, // Sel_SECU_ON_OFF(P5.0)
                    0, // Sel_K14_+5V(P5.1)
                    7,//reserve
                    7,//DIP1-ON -> reset
                    0, // 3.3V1/ON_
                    0, // 
                    1, // 
                    0);// 

                MNastav(Tester.MERVST.PROUD2_mA, 0);
                wait.ms(200);

                // The tester's own current reading is stored as IZ1W20_ETAL and is then used as
                // the reference for the chip's reading.
                MCti(out voltsShunt);
                frm.Uloz_do_table(testName, voltsShunt.ToString(), 3);

                testName = "IZ1W20_MIN";

                SProved(new ushort[] { 3, 794, 0xCCA9, 0 }, out recPack);

                // decode VDD-DS2756(0.009775V)
                double proudRegistr = Curr_decodeDS2756(recPack[9], R_1Wire);
                // The stored value is the reference minus the chip's decoded current. For example,
                // 0.0200 from the tester and 0.0195 from the register give 0.0005, written to both
                // IZ1W20_MIN and IZ1W20_MAX.
                double Proud = voltsShunt - proudRegistr;

                frm.Uloz_do_table(testName, Proud.ToString(), 3);
                frm.Uloz_do_table("IZ1W20_MAX", Proud.ToString(), 3);
                #endregion
            }
        }
    }
}
