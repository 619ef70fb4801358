/*
 * Runs one production test step per private method for the board behind usbC0 and writes each
 * outcome as a named row through frm.Uloz_do_table, as "OK", "ERR" or a measured value. Each step
 * follows the same path: set the tester (Odpovidac, ZNastav, MNastav, BINNastav), route signals
 * with the shared mux and dmux settings, talk to the Toshiba processor through Protokol5Toshiba or
 * the EEPROM readers, then measure with the tester. mux and dmux are not locals, and each step
 * changes only some of their members, so the routing left by one step carries into the next. Order
 * matters in places: VCC_2V runs VerSwLoadToshiba and VDD itself when their rows are still empty,
 * and IKL_HIE must leave BIN at 0.
 */
using Telves.Comms.Core.Enums;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class miniElcor_d_procesoru
        {
            /// <summary>
            /// One selector value for each of the tester's eight multiplexers, applied together by
            /// MUXNastav; a step assigns only the channels it needs, and the rest keep the values
            /// set by earlier steps.
            /// </summary>
            private struct MUX
            {
                public Tester.MUX0 mux0;
                public Tester.MUX1 mux1;
                public Tester.MUX2 mux2;
                public Tester.MUX3 mux3;
                public Tester.MUX4 mux4;
                public Tester.MUX5 mux5;
                public Tester.MUX6 mux6;
                public Tester.MUX7 mux7;
            }

            /// <summary>
            /// Eight ushort codes M0–M7 applied together by DMUXNastav; steps reuse one shared
            /// instance and change only the codes they need, e.g. M2 picks the key in
            /// KLAVESNICE_ZNAK and M7 picks the signal in Signaly.
            /// </summary>
            public struct DMUX
            {
                public ushort M0;
                public ushort M1;
                public ushort M2;
                public ushort M3;
                public ushort M4;
                public ushort M5;
                public ushort M6;
                public ushort M7;
            }

            /// <summary>
            /// Makes contact with the Toshiba using the retry loop, waits three seconds, then
            /// queries it once more; the row is ERR when the returned flags masked with BIT3
            /// compare equal to BIT3, otherwise OK.
            /// </summary>
            private static void FLASH()
            {
                PELMELIO.TEST_PROT5 test = new PELMELIO.TEST_PROT5();
                string name = "FLASH";
                test.flags = 0;
                test.keyboard = 0;
                Odpovidac(true);
                // Retry loop shared in form by most steps: up to repeatCom attempts spaced one
                // second apart, leaving on the first reply; a failure on the last attempt throws,
                // and a set StopTest leaves the loop with no request sent.
                for (int i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest) break;
                    try
                    { test = PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, 1); }
                    catch (System.Exception ex)
                    {
                        // Only the final attempt turns the communication failure into a thrown
                        // exception, which ends this step and writes no FLASH row.
                        if (i == repeatCom - 1) throw new System.Exception("Toshiba na usbC0 nekomunikuje");
                        wait.ms(1000);
                        continue;
                    }
                    break;
                }
                // The status whose flags decide the row comes from this later query, not from the
                // contact reply, after this three-second pause.
                wait.ms(3000);
                test = PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, 10);
                frm.Uloz_do_table(name, (test.flags & (byte)BYT.BIT3).Equals((uint)BYT.BIT3) ? "ERR" : "OK");
            }


            /// <summary>
            /// Produces two rows. First it makes sure the production DIP switch reads as ON,
            /// prompting the operator if needed. Then 1W_DATA0 is judged by the length of an EEPROM
            /// read, and 1W_DATA1 by a 32-bit value read over the 1-Wire path.
            /// </summary>
            private static void WIRE()
            {
                PELMELIO.TEST_PROT5 test = new PELMELIO.TEST_PROT5();
                string name = "1W_DATA0";
                // Resets the tester with ZNastav(0, 0) and allows 300 ms before switching the
                // responder on and contacting the device.
                ZNastav(0, 0);
                wait.ms(300);
                Odpovidac(true);
                test.flags = 0;
                test.keyboard = 0;
                bool validniDIP = false;
                for (int i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest) break;
                    try
                    { test = PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, 1); }
                    catch (System.Exception ex)
                    {
                        if (i == repeatCom - 1) throw new System.Exception("Toshiba na usbC0 nekomunikuje");
                        wait.ms(1000);
                        continue;
                    }
                    break;
                }
				
				// valid DIP check
                if ((test.keyboard >> 6 & 0x02) != 0)
                {
                    // raise the buzzer of the tester
                    GenDB.DB.Zahraj((GenDB.DB.TypHlasky)5);
                    // show text on the tester user interface
                    frm.textBoxResult.Text = "Přepni výrobní přepínač (černý) do ON";
                    // show picture on the tester user interface
                    frm.pictureBoxVysledek.Visible = true;
                    // show color on the tester user interface
                    frm.textBoxResult.BackColor = GenDB.DB.Barva((GenDB.DB.TypHlasky)5);

                    // wait for the valid DIP
                    for (int i = 70; i > 0; i--)
                    {
                        frm.DotazStopTest();
                        // zmena obrazku
                        frm.CyklujImage("Dip_ON.bmp", "Dip_free.bmp");
                        wait.ms(200);
                        test = PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, 10);
                        // The same bit-7 test as above, inverted: a cleared bit counts as a valid
                        // DIP position.
                        validniDIP = (test.keyboard >> 6 & 0x02) == 0;
                        // check that the switch was on valid place
                        if (validniDIP)
                        {
                            // play sound
                            GenDB.DB.Zahraj((GenDB.DB.TypHlasky)1);
                            break;
                        }
                    }
                    // The prompt text and picture are cleared whether or not the switch was found
                    // in place, before a possible throw.
                    frm.textBoxResult.Text = string.Empty;
                    frm.pictureBoxVysledek.Visible = false;

                    // if the check is failed
                    if (!validniDIP) throw new System.Exception("Výrobní přepínač (černý) není v ON");

                }
                // A buff of exactly 11 bytes passes. A 17-byte buff passes only when the UInt32 at
                // offset 11 prints in decimal starting with "31", e.g. 3101234567. Any other
                // length stays ERR.
                byte[] buff = new byte[0];
                uint strangeSN = 0;
                string result = "ERR";
                PELMELIO.Pelmelio.ReadEEPROM(usbC0, out buff, 165, 0, 10, 11);
                if (buff.Length.Equals(11)) result = "OK";
                else if (buff.Length.Equals(17)) { strangeSN = Myarray.MyArray.BuffToUInt32(buff, 11); if (strangeSN.ToString().Substring(0, 2).Equals("31")) result = "OK"; }
                frm.Uloz_do_table(name, result);

                name = "1W_DATA1";
                strangeSN = 0;
                result = "ERR";
                // repeatCom also serves as the expected byte count here. The row passes only when
                // that many bytes arrive and the UInt32 at offset 4 equals 913219900 exactly.
                PELMELIO.Pelmelio.ReadEEPROM_1W_DATA(usbC0, out buff, 0, 0, repeatCom, 10);
                if (buff.Length == repeatCom)
                {
                    strangeSN = Myarray.MyArray.BuffToUInt32(buff, 4);
                    if (strangeSN == 913219900) result = "OK";
                }
                frm.Uloz_do_table(name, result);
            }

            /// <summary>
            /// Routes the supply to the meter (MUX6=3, MUX7=2, DMUX M6=4) and waits through
            /// CekejNaInterval until a reading is taken. The one reading fills both the VDD_MIN and
            /// VDD_MAX rows.
            /// </summary>
            private static void VDD()
            {
                string name = "VDD_MIN";
                ZNastav(0, 0);
                wait.ms(300);
                Odpovidac(true);
                // This MUX6/MUX7 pair remains in the shared mux after the step, and VCC_2V depends
                // on it.
                mux.mux6 = (Tester.MUX6)3;
                mux.mux7 = (Tester.MUX7)2;
                MUXNastav(mux);
                dmux.M6 = 4;
                DMUXNastav(dmux);
                double value;
                CekejNaInterval(name, out value, 3, 500, 10000, 2000); 
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("VDD_MAX", value.ToString(), 3);
            }

            private static void VCC_2V()
            {
                // Zalezi na verzi SW v toshibe:
                // -------------------------
                // Nova verze = Full Boot
                // -------------------------
                // Stara verze = Load
                // -------------------------
                // BIN8 (BIN3=1) zakorenim jen pri FullBoot      
                // 
                // VCC_2V zavisi na VDD
                // 
                string name = "VER_LOAD_TOSH";
                // Namereno returns the value already stored for a row. An empty VER_LOAD_TOSH
                // means the version step has not run yet, so it runs here first.
                if (string.IsNullOrEmpty(Namereno(name))) VerSwLoadToshiba();
                // The measurement runs only when the version row is not "Load"; for "Load",
                // neither VCC_2V row is written.
                if(!Myarray.MyArray.CompareString(Namereno(name), "Load"))
                {
                    // VERZE FULL BOOT
                    if(string.IsNullOrEmpty(Namereno("VDD_MIN"))) VDD();
                    name = "VCC_2V_MIN";
                    // Only M6 changes, from 4 in VDD to 5, so the same routing path now selects
                    // this voltage.
                    dmux.M6 = 5; 
                    DMUXNastav(dmux);
                    BINNastav(8);
                    double value;
                    CekejNaInterval(name, out value, 3, 500, 10000, 2000);
                    // As in VDD, the one reading fills both the MIN and MAX rows.
                    frm.Uloz_do_table(name, value.ToString(), 3);
                    frm.Uloz_do_table("VCC_2V_MAX", value.ToString(), 3);
                }

            }

            /// <summary>
            /// Switches the responder on, sends command 165 with retries, sets the meter with
            /// MNastav(5, 0) and waits 2 s. It then routes every multiplexer except MUX6, with M2=6
            /// and BIN 0, and averages a reading with CekejNaIntervalPrumer.
            /// </summary>
            private static void IKL_VCC()
            {
                string name = "IKL_VCC";
                double value = 0;
                Odpovidac(true);
                for (int i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest) break;
                    try
                    { PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)165); }
                    catch (System.Exception ex)
                    {
                        if (i == repeatCom - 1) throw new System.Exception("Toshiba na usbC0 nekomunikuje");
                        wait.ms(1000);
                        continue;
                    }
                    break;
                }
                // The 2 s pause after this meter setting comes before routing and measuring.
                MNastav((Tester.MERVST)5, 0);
                wait.ms(2000);
                // MUX6 is not assigned here, so whatever value the previous step left in the
                // shared mux stays in effect.
                mux.mux0 = (Tester.MUX0)7;
                mux.mux1 = (Tester.MUX1)7;
                mux.mux2 = (Tester.MUX2)1;
                mux.mux3 = (Tester.MUX3)7;
                mux.mux4 = (Tester.MUX4)7;
                mux.mux5 = (Tester.MUX5)7;
                mux.mux7 = (Tester.MUX7)7;
                MUXNastav(mux);
                dmux.M2 = 6;
                DMUXNastav(dmux);
                BINNastav(0);
                // IKL_HIE differs only in the fourth numeric argument, 40000 here and 8000 there;
                // the other arguments match.
                CekejNaIntervalPrumer(name, out value, 0.00004, 3, 200, 40000, 2000);
                frm.Uloz_do_table(name, value.ToString(), 3);
            }

            /// <summary>
            /// Same sequence as IKL_VCC, except that BIN is set to 4 before the meter is configured
            /// and the averaging uses a smaller fourth argument. BIN returns to 0 after the
            /// reading.
            /// </summary>
            private static void IKL_HIE()
            {
                string name = "IKL_HIE";
                double value = 0;
                Odpovidac(true);
                for (int i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest) break;
                    try
                    { PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)165); }
                    catch (System.Exception ex)
                    {
                        if (i == repeatCom - 1) throw new System.Exception("Toshiba na usbC0 nekomunikuje");
                        wait.ms(1000);
                        continue;
                    }
                    break;
                }
                // BIN 4 is set before MNastav and the 2 s wait, so it is in place for the whole
                // settling time.
                BINNastav(4);
                MNastav((Tester.MERVST)5, 0);
                wait.ms(2000);
                mux.mux0 = (Tester.MUX0)7;
                mux.mux1 = (Tester.MUX1)7;
                mux.mux2 = (Tester.MUX2)1;
                mux.mux3 = (Tester.MUX3)7;
                mux.mux4 = (Tester.MUX4)7;
                mux.mux5 = (Tester.MUX5)7;
                mux.mux7 = (Tester.MUX7)7;
                MUXNastav(mux);
                dmux.M2 = 6;
                DMUXNastav(dmux);
                CekejNaIntervalPrumer(name, out value, 0.00004, 3, 200, 8000, 2000);
                //  Musi byt na 0 -> Probuzeni z BSU -> SLEEP
                BINNastav(0);
                frm.Uloz_do_table(name, value.ToString(), 3);
            }
            /// <summary>
            /// Switches the responder off, routes MUX6=2, sets the meter with MNastav(6, 0) and
            /// ZNastav(0, 3), allows 300 ms, and stores the value CtiMin returns.
            /// </summary>
            private static void IKL_VZAL()
            {
                string name = "IKL_VZAL";
                Odpovidac(false);
                mux.mux6 = (Tester.MUX6)2;
                MUXNastav(mux);
                MNastav((Tester.MERVST)6, 0);
                ZNastav(0, 3);
                wait.ms(300);
                double value;
                CtiMin(name, out value, 3, 100, 2000, 1000);
                frm.Uloz_do_table(name, value.ToString(), 3);

            }

            /// <summary>
            /// Checks six keys in turn, selecting each through dmux.M2 codes 0 to 5. The low six
            /// bits of the keyboard byte must match 0x3F with only that key's BYT bit cleared, so
            /// exactly one key line differs from the others.
            /// </summary>
            private static void KLAVESNICE_ZNAK()
            {
                PELMELIO.TEST_PROT5 test = new PELMELIO.TEST_PROT5();
                string name = "KL_RIGHT";
                string result = "ERR";
                test.flags = 0;
                test.keyboard = 0;
                Odpovidac(false);
                mux.mux2 = (Tester.MUX2)4;
                mux.mux6 = (Tester.MUX6)2;
                MUXNastav(mux);
                dmux.M2 = 0;
                dmux.M6 = 1;
                DMUXNastav(dmux);
                // This loop checks DotazStopTest on each pass instead of the StopTest flag; later
                // keys use a single query each, with no retry.
                for (int i = 0; i < repeatCom; i++)
                {
                    frm.DotazStopTest();
                    try
                    { test = PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, 1); }
                    catch (System.Exception ex)
                    {
                        if (i == repeatCom - 1) throw new System.Exception("Toshiba na usbC0 nekomunikuje");
                        wait.ms(1000);
                        continue;
                    }
                    break;
                }
                // Masking with 0x3F ignores bits 6 and 7, including bit 7 that WIRE reads as the
                // DIP state. With BIT0 as 0x01, the expected value is 0x3E.
                if ((test.keyboard & 0x3F) == ((int)~BYT.BIT0 & 0x3F)) result = "OK";
                frm.Uloz_do_table(name, result);

                frm.DotazStopTest();
                name = "KL_DOWN";
                result = "ERR";
                // Changing only M2 moves the selection to the next key; the MUX routing and M6 = 1
                // stay as set above.
                dmux.M2 = 1;
                DMUXNastav(dmux);
                test = PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, 10);
                if ((test.keyboard & 0x3F) == ((int)~BYT.BIT1 & 0x3F)) result = "OK";
                frm.Uloz_do_table(name, result);

                frm.DotazStopTest();
                name = "KL_LEFT";
                result = "ERR";
                dmux.M2 = 2;
                DMUXNastav(dmux);
                test = PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, 10);
                if ((test.keyboard & 0x3F) == ((int)~BYT.BIT2 & 0x3F)) result = "OK";
                frm.Uloz_do_table(name, result);

                frm.DotazStopTest();
                name = "KL_UP";
                result = "ERR";
                dmux.M2 = 3;
                DMUXNastav(dmux);
                test = PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, 10);
                if ((test.keyboard & 0x3F) == ((int)~BYT.BIT3 & 0x3F)) result = "OK";
                frm.Uloz_do_table(name, result);

                frm.DotazStopTest();
                name = "KL_ENTER";
                result = "ERR";
                dmux.M2 = 4;
                DMUXNastav(dmux);
                test = PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, 10);
                if ((test.keyboard & 0x3F) == ((int)~BYT.BIT4 & 0x3F)) result = "OK";
                frm.Uloz_do_table(name, result);

                frm.DotazStopTest();
                name = "KL_ESCAPE";
                result = "ERR";
                dmux.M2 = 5;
                DMUXNastav(dmux);
                test = PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, 10);
                if ((test.keyboard & 0x3F) == ((int)~BYT.BIT5 & 0x3F)) result = "OK";
                frm.Uloz_do_table(name, result);
            }

            /// <summary>
            /// Produces one OK/ERR row per device signal. EXT_PWR reads a flag from the device's
            /// status reply. Most other rows toggle a device output with command 85 and watch the
            /// meter through MCti, while /RESET sweeps the ZNastav setting instead. Every row
            /// counts failures in pocetErr and reports ERR when any occurred.
            /// </summary>
            private static void Signaly()
            {
                PELMELIO.TEST_PROT5 test = new PELMELIO.TEST_PROT5();
                string name = "EXT_PWR";
                int pocetErr = 0;
                int i = 0;
                double value = 0;
                Odpovidac(false);
                MNastav((Tester.MERVST)1, 0);
                for (i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest) break;
                    try
                    { PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)165); }
                    catch (System.Exception ex)
                    {
                        if (i == repeatCom - 1) throw new System.Exception("Toshiba na usbC0 nekomunikuje");
                        wait.ms(1000);
                        continue;
                    }
                    break;
                }

                mux.mux3 = (Tester.MUX3)1;
                mux.mux6 = (Tester.MUX6)2;
                mux.mux7 = (Tester.MUX7)7;
                MUXNastav(mux);
                dmux.M3 = 5;
                dmux.M6 = 0;
                dmux.M7 = 7;
                DMUXNastav(dmux);
                // Presetting ext_pwr to 1 means that if StopTest ends the loop before any reply
                // arrives, the first check still counts as an error.
                test.ext_pwr = 1;
                for (i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest) break;
                    try
                    { test = PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, 2); }
                    catch (System.Exception ex)
                    {
                        if (i == repeatCom - 1) throw new System.Exception("Toshiba na usbC0 nekomunikuje");
                        wait.ms(1000);
                        continue;
                    }
                    break;
                }

                // With MUX3=1, the device must report ext_pwr as 0.
                if (test.ext_pwr != 0) pocetErr++;

                // Switching MUX3 to 0 must flip the report to 1, so EXT_PWR passes only when both
                // states are seen.
                mux.mux3 = (Tester.MUX3)0;
                MUXNastav(mux);
                test = PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, 10);
                if (test.ext_pwr != 1) pocetErr++;
                frm.Uloz_do_table(name, (pocetErr > 0) ? "ERR" : "OK");

                name = "/PWR_IB";
                pocetErr = 0;
                mux.mux6 = (Tester.MUX6)2;
                mux.mux7 = (Tester.MUX7)3;
                MUXNastav(mux);
                dmux.M6 = 0;
                dmux.M7 = 0;
                DMUXNastav(dmux);
                // Resends command 85 with mask 1 and reads the meter up to repeatCom times,
                // stopping once the reading exceeds 2. No delay separates attempts, so the settle
                // time is only the time each call takes.
                for (i = 0; i < repeatCom; i++)
                {
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)85, 1);
                    MCti(out value);
                    if (value > 2)
                    {
                        break;
                    }
                }
                // i is declared outside the loop, so it equals repeatCom only when no break
                // happened; with repeatCom 5 and every reading 1.5, the loop ends at i = 5 and one
                // error is counted.
                if (i == repeatCom) pocetErr++;

                // The reverse half sends mask 0 and waits for a reading below 0.8, so each signal
                // must show both a high and a low level.
                for (i = 0; i < repeatCom; i++)
                {
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)85, 0);
                    MCti(out value);
                    if (value < 0.8)
                    {
                        break;
                    }
                }
                if (i == repeatCom) pocetErr++;

                frm.Uloz_do_table(name, (pocetErr > 0) ? "ERR" : "OK");

                name = "/ZAP_RS";
                pocetErr = 0;
                // Only M7 changes between the following blocks, selecting the next signal: 1 here,
                // then 2 to 6; the mask sent with command 85 changes along with it.
                dmux.M7 = 1;
                DMUXNastav(dmux);
                for (i = 0; i < repeatCom; i++)
                {
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)85, 4);
                    MCti(out value);
                    if (value > 2)
                    {
                        break;
                    }
                }
                if (i == repeatCom) pocetErr++;

                for (i = 0; i < repeatCom; i++)
                {
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)85, 0);
                    MCti(out value);
                    if (value < 0.8)
                    {
                        break;
                    }
                }
                if (i == repeatCom) pocetErr++;

                frm.Uloz_do_table(name, (pocetErr > 0) ? "ERR" : "OK");

                name = "/DREN_IB";
                pocetErr = 0;
                dmux.M7 = 2;
                DMUXNastav(dmux);
                for (i = 0; i < repeatCom; i++)
                {
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)85, 2);
                    MCti(out value);
                    if (value > 2)
                    {
                        break;
                    }
                }
                if (i == repeatCom) pocetErr++;

                for (i = 0; i < repeatCom; i++)
                {
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)85, 0);
                    MCti(out value);
                    if (value < 0.8)
                    {
                        break;
                    }
                }
                if (i == repeatCom) pocetErr++;

                frm.Uloz_do_table(name, (pocetErr > 0) ? "ERR" : "OK");

                name = "UART";
                pocetErr = 0;
                dmux.M7 = 3;
                DMUXNastav(dmux);
                for (i = 0; i < repeatCom; i++)
                {
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)85, 8);
                    MCti(out value);
                    if (value > 2)
                    {
                        break;
                    }
                }
                if (i == repeatCom) pocetErr++;

                for (i = 0; i < repeatCom; i++)
                {
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)85, 0);
                    MCti(out value);
                    if (value < 0.8)
                    {
                        break;
                    }
                }
                if (i == repeatCom) pocetErr++;

                frm.Uloz_do_table(name, (pocetErr > 0) ? "ERR" : "OK");

                name = "PROG1";
                pocetErr = 0;
                dmux.M7 = 4;
                DMUXNastav(dmux);
                for (i = 0; i < repeatCom; i++)
                {
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)85, 16);
                    MCti(out value);
                    if (value > 2)
                    {
                        break;
                    }
                }
                if (i == repeatCom) pocetErr++;

                for (i = 0; i < repeatCom; i++)
                {
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)85, 0);
                    MCti(out value);
                    if (value < 0.8)
                    {
                        break;
                    }
                }
                if (i == repeatCom) pocetErr++;

                frm.Uloz_do_table(name, (pocetErr > 0) ? "ERR" : "OK");

                name = "/PROG_RST";
                pocetErr = 0;
                dmux.M7 = 5;
                DMUXNastav(dmux);
                for (i = 0; i < repeatCom; i++)
                {
                    // This mask is the OPERACE_EDT_INIC constant cast to byte, not a literal like
                    // the other blocks.
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)85, (byte)OPERACE_EDT_INIC);
                    MCti(out value);
                    if (value > 2)
                    {
                        break;
                    }
                }
                if (i == repeatCom) pocetErr++;

                for (i = 0; i < repeatCom; i++)
                {
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)85, 0);
                    MCti(out value);
                    if (value < 0.8)
                    {
                        break;
                    }
                }
                if (i == repeatCom) pocetErr++;
                frm.Uloz_do_table(name, (pocetErr > 0) ? "ERR" : "OK");

                name = "/PROG_TCK";
                pocetErr = 0;
                dmux.M7 = 6;
                DMUXNastav(dmux);
                for (i = 0; i < repeatCom; i++)
                {
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)85, 128);
                    MCti(out value);
                    if (value > 2)
                    {
                        break;
                    }
                }
                if (i == repeatCom) pocetErr++;

                for (i = 0; i < repeatCom; i++)
                {
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)85, 0);
                    MCti(out value);
                    if (value < 0.8)
                    {
                        break;
                    }
                }
                if (i == repeatCom) pocetErr++;
                frm.Uloz_do_table(name, (pocetErr > 0) ? "ERR" : "OK");

                // PROG2 is read through a different path: MUX6=3 and MUX7=2, as in VDD, with M6=3
                // and M7=7.
                name = "PROG2";
                pocetErr = 0;
                mux.mux6 = (Tester.MUX6)3;
                mux.mux7 = (Tester.MUX7)2;
                MUXNastav(mux);
                dmux.M6 = 3;
                dmux.M7 = 7;
                DMUXNastav(dmux);
                for (i = 0; i < repeatCom; i++)
                {
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)85, (byte)OPERACE_TEST_PRISTROJE);
                    MCti(out value);
                    if (value > 2)
                    {
                        break;
                    }
                }
                if (i == repeatCom) pocetErr++;

                for (i = 0; i < repeatCom; i++)
                {
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)85, 0);
                    MCti(out value);
                    if (value < 0.8)
                    {
                        break;
                    }
                }
                if (i == repeatCom) pocetErr++;
                frm.Uloz_do_table(name, (pocetErr > 0) ? "ERR" : "OK");

                // Restores the EXT_PWR routing (MUX6=2, MUX7=7, M6=0, M7=7) except that MUX3=3 and
                // M3=3 select this line.
                name = "/RESET";
                pocetErr = 0;
                mux.mux3 = (Tester.MUX3)3;
                mux.mux6 = (Tester.MUX6)2;
                mux.mux7 = (Tester.MUX7)7;
                MUXNastav(mux);
                dmux.M3 = 3;
                dmux.M6 = 0;
                dmux.M7 = 7;
                DMUXNastav(dmux);
                // At the 2.3 setting the reading must not exceed 0.8, and it is taken with no
                // wait. At the 3.3 setting it must reach at least 2 after 500 ms, so both states
                // must hold for a pass.
                ZNastav(2.3, 3);
                MCti(out value);
                if (value > 0.8) pocetErr++;
                ZNastav(3.3, 3);
                wait.ms(500);
                MCti(out value);
                if (value < 2) pocetErr++;
                frm.Uloz_do_table(name, (pocetErr > 0) ? "ERR" : "OK");

            }

            /// <summary>
            /// Measures the period of five display signals, selected by dmux.M3 codes 1, 2, 4, 6
            /// and 7. Each passes when the period lies between 0.000005 and 0.000006; the error
            /// text scales it by 1,000,000 and labels it "us".
            /// </summary>
            private static void Displej()
            {
                string name = "/CS1";
                string result = "ERR";
                double value = 0;
                Odpovidac(false);
                mux.mux3 = (Tester.MUX3)6;
                mux.mux6 = (Tester.MUX6)2;
                MUXNastav(mux);
                // Command 165 is followed by a 700 ms wait inside the try, so that pause happens
                // only after a successful send.
                for (int i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest) break;
                    try
                    {
                        PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)165);
                        wait.ms(700);
                    }
                    catch (System.Exception ex)
                    {
                        if (i == repeatCom - 1) throw new System.Exception("Toshiba na usbC0 nekomunikuje");
                        wait.ms(1000);
                        continue;
                    }
                    break;
                }

                dmux.M3 = 1;
                dmux.M6 = 0;
                DMUXNastav(dmux);
                // The tester's period measurement is started before command 90 goes out and read
                // back 100 ms later, so the signal the command produces falls inside the
                // measurement.
                tester.TStart(false);
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)90, 0);
                wait.ms(100);
                value = tester.TCti();
                result = "ERR";
                if (value >= 0.000005 && value <= 0.000006) result = "OK";
                // A failed first reading gets one more try, with the same routing reapplied and a
                // 200 ms wait. If that also fails, the period is added to the row text, e.g.
                // 0.0000072 becomes "ERR(perioda=7.2 us)".
                if (result == "ERR")
                {
                    DMUXNastav(dmux);
                    tester.TStart(false);
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)90, 0);
                    wait.ms(200);
                    value = tester.TCti();
                    if (value >= 0.000005 && value <= 0.000006) result = "OK"; else result += "(perioda=" + (value * 1000000).ToString("0.##") + " us)";
                }
                frm.Uloz_do_table(name, result);

                name = "/RES";
                // Only M3 changes for each signal; MUX3=6, MUX6=2 and M6=0 stay as set for /CS1.
                dmux.M3 = 2;
                DMUXNastav(dmux);
                tester.TStart(false);
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)90, 0);
                wait.ms(100);
                value = tester.TCti();
                result = "ERR";
                if (value >= 0.000005 && value <= 0.000006) result = "OK";
                if (result == "ERR")
                {
                    DMUXNastav(dmux);
                    tester.TStart(false);
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)90, 0);
                    wait.ms(200);
                    value = tester.TCti();
                    if (value >= 0.000005 && value <= 0.000006) result = "OK"; else result += "(perioda=" + (value * 1000000).ToString("0.##") + " us)";
                }
                frm.Uloz_do_table(name, result);

                name = "A0";
                dmux.M3 = 4;
                DMUXNastav(dmux);
                tester.TStart(false);
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)90, 0);
                wait.ms(100);
                value = tester.TCti();
                result = "ERR";
                if (value >= 0.000005 && value <= 0.000006) result = "OK";
                if (result == "ERR")
                {
                    DMUXNastav(dmux);
                    tester.TStart(false);
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)90, 0);
                    wait.ms(200);
                    value = tester.TCti();
                    if (value >= 0.000005 && value <= 0.000006) result = "OK"; else result += "(perioda=" + (value * 1000000).ToString("0.##") + " us)";
                }
                frm.Uloz_do_table(name, result);

                name = "SCLK";
                dmux.M3 = 6;
                DMUXNastav(dmux);
                tester.TStart(false);
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)90, 0);
                wait.ms(100);
                value = tester.TCti();
                result = "ERR";
                if (value >= 0.000005 && value <= 0.000006) result = "OK";
                if (result == "ERR")
                {
                    DMUXNastav(dmux);
                    tester.TStart(false);
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)90, 0);
                    wait.ms(200);
                    value = tester.TCti();
                    if (value >= 0.000005 && value <= 0.000006) result = "OK"; else result += "(perioda=" + (value * 1000000).ToString("0.##") + " us)";
                }
                frm.Uloz_do_table(name, result);

                name = "SDATA";
                dmux.M3 = 7;
                DMUXNastav(dmux);
                tester.TStart(false);
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)90, 0);
                wait.ms(100);
                value = tester.TCti();
                result = "ERR";
                if (value >= 0.000005 && value <= 0.000006) result = "OK";
                if (result == "ERR")
                {
                    DMUXNastav(dmux);
                    tester.TStart(false);
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)90, 0);
                    wait.ms(200);
                    value = tester.TCti();
                    if (value >= 0.000005 && value <= 0.000006) result = "OK"; else result += "(perioda=" + (value * 1000000).ToString("0.##") + " us)";
                }
                frm.Uloz_do_table(name, result);
            }
            /// <summary>
            /// Switches the responder off and stores the number returned by Wdt(usbC0) in both the
            /// WDT_MIN and WDT_MAX rows.
            /// </summary>
            private static void WDT()
            {
                string name = "WDT_MIN";
                
                Odpovidac(false);
                long value = Wdt(usbC0);
                frm.Uloz_do_table(name, value.ToString());

                frm.Uloz_do_table("WDT_MAX", value.ToString());
            }

        }

        public static partial class miniElcor_d_SCR
        {
            /// <summary>
            /// Declared const, so each of these values is compiled into every place that uses it.
            /// </summary>
            private const int Opakuj = 40;
            private const int AdrModul = 249;
            private const int MspListIndex = 94;

        }
    }
}
