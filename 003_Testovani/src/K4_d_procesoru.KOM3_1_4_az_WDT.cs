/*
 * Test steps for a production tester, grouped by product. Each step sets the MUXNastav, DMUXNastav
 * and BINNastav routing, the supply (ZNastav) and the meter range (MNastav). It then takes a
 * reading, a bit pattern or a communication result and hands it to frm.Uloz_do_table under a
 * parameter name; paired _MIN and _MAX names always get the same value. The two Parametry methods
 * take rows from the grid's DataTable, skip rows already measured, dispatch each remaining
 * parameter name to its step, and close the tester in a finally block. All steps share the static
 * frm, usbC0 and usbC1 members, so they must run one at a time in the order the dispatcher or
 * caller gives.
 */
using System;
using System.Windows.Forms;
using Telves.Comms.Core.Protocols;
using Telves.Comms.Core.Drivers.PelmelioII;
using Ciselniky;
using EEPROM;
using System.Data;
using GenDB;
using PELMELIO;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class K4_d_procesoru
        {

            /// <summary>
            /// Checks a packet round trip in both directions between the usbC0 and usbC1 ports,
            /// with up to five attempts, and stores "KOM3_1_4" for the usbC1-to-usbC0 direction and
            /// "KOM1_3_4" for the reverse. Both counters are cleared at the start of every attempt,
            /// so the stored results reflect only the last attempt that ran.
            /// </summary>
            private static void KOM3_1_4()
            {
                #region INIT
                string parametr = "KOM3_1_4";
                // One request object is reused for both directions; only its addresses and ports
                // are changed before each packing.
                PelmelioIIRequestBase request = new PelmelioIIRequestBase(null, PacketGroup.TOSHIBA_DEBUG);
                byte[] requestPacket = new byte[] { };
                byte[] responsPacket = new byte[64];
                // ReadBuf writes the received byte count here by reference, and both polling loops
                // share it, so each loop overwrites what the previous one left.
                int iREsp = 0;
                int err_c0 = 0;
                int err_c1 = 0;
                int i = 0;
                #endregion
                // DTR on usbC1 stays set for the whole exchange and is cleared only after the
                // attempts finish.
                usbC1.SetDtr(true);
                NastavKomunikaci();
                MUXNastav(MUX0.SpinacHaléLQ, MUX1.GNDquerySV, MUX2.GND, MUX3.GND, MUX4.KK4, MUX5.EzTestRxTx, MUX6.SpinacPRTS, MUX7.GND);
                DMUXNastav(1, 1, 0, 0, 2, 2, 3, 0);
                BINNastav(0);
                for (i = 0; i < 5; i++)
                {
                    frm.DotazStopTest();
                    err_c0 = err_c1 = 0;
                    // The single zero byte goes out on usbC0 before the request, and the 100 ms
                    // wait gives the line time to settle before usbC1 transmits.
                    byte[] onRS485 = { 0x00 };
                    usbC0.WriteBuf(onRS485, 1);
                    wait.ms(100);
                    request.DestinationAddress = new byte[] { 0x01, 0x00 };
                    request.DestinationPort = 0x03;
                    request.SourceAddress = new byte[] { 0x00, 0x00 };
                    request.SourcePort = 0x00;
                    requestPacket = new PelmelioIIProtocol().PackToProtocolPacket(request, false);
                    // The usbC0 buffers are purged before usbC1 sends, so the reading side cannot
                    // pick up bytes left from an earlier attempt.
                    usbC0.PurgeTxRx();
                    usbC1.WriteBuf(requestPacket, requestPacket.Length);
                    // Polls up to five times, 100 ms apart, and accepts only a read of exactly 16
                    // bytes. For example, if every poll returns 12 bytes, the loop ends with iREsp
                    // at 12 and responsPacket still holding the raw 64-byte buffer, so the
                    // comparison below counts an error.
                    for (int j = 0; j < 5; j++)
                    {
                        wait.ms(100);
                        // A fresh buffer on each poll keeps bytes from an earlier poll out of the
                        // current read.
                        responsPacket = new byte[64];
                        usbC0.ReadBuf(responsPacket, ref iREsp);
                        if (iREsp.Equals(0x10))
                        {
                            Array.Resize(ref responsPacket, iREsp);
                            responsPacket = new PelmelioIIProtocol().UnpackFromProtocolPacket(responsPacket, PacketGroup.TOSHIBA_DEBUG, false);
                            break;
                        }
                    }
                    // BitConverter.ToString turns both arrays into hyphenated hex text, so the
                    // check requires identical length and identical bytes. A count of zero counts
                    // as an error even before the comparison.
                    if (iREsp.Equals(0) || BitConverter.ToString(responsPacket) != BitConverter.ToString(requestPacket))
                        err_c0++;
                    // Same exchange in the reverse direction, with the two address and port pairs
                    // swapped, sent by usbC0 and read on usbC1.
                    request.DestinationAddress = new byte[] { 0x00, 0x00 };
                    request.DestinationPort = 0x00;
                    request.SourceAddress = new byte[] { 0x01, 0x00 };
                    request.SourcePort = 0x03;
                    requestPacket = new PelmelioIIProtocol().PackToProtocolPacket(request, false);
                    usbC1.PurgeTxRx();
                    usbC0.WriteBuf(requestPacket, requestPacket.Length);
                    // Unlike the first direction, this loop accepts any non-zero byte count, and
                    // the comparison decides whether it matches.
                    for (int j = 0; j < 5; j++)
                    {
                        wait.ms(100);
                        responsPacket = new byte[64];
                        usbC1.ReadBuf(responsPacket, ref iREsp);
                        if (! iREsp.Equals(0))
                        {
                            Array.Resize(ref responsPacket, iREsp);
                            responsPacket = new PelmelioIIProtocol().UnpackFromProtocolPacket(responsPacket, PacketGroup.TOSHIBA_DEBUG, false);
                            break;
                        }
                    }
                    if (iREsp.Equals(0) || BitConverter.ToString(responsPacket) != BitConverter.ToString(requestPacket))
                        err_c1++;
                    // Stops retrying as soon as both directions pass. Otherwise it pauses 500 ms
                    // before the next of the five attempts.
                    if (err_c0.Equals(0) && err_c1.Equals(0)) { break; }
                    wait.ms(500);
                }
                usbC1.SetDtr(false);
                frm.Uloz_do_table(parametr, err_c0.Equals(0) ? "OK" : "ERR");
                frm.Uloz_do_table("KOM1_3_4", err_c1.Equals(0) ? "OK" : "ERR");
            }


            
            /// <summary>
            /// Loads the parameter file named in the current grid row into the device, then
            /// measures a current and a voltage. Each reading is stored under both its _MIN and
            /// _MAX name.
            /// </summary>
            private static void IZ_U_SRE()
            {
                #region INIT
                string parametr = "IZ_MIN";
                double d;
                #endregion
                NastavKomunikaci();
                // The PATH cell is appended directly to the startup path with no separator added,
                // so the cell text must carry its own leading separator.
                Pelmelio.WriteParam(usbC0, System.Windows.Forms.Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString());
                frm.DotazStopTest();
                // The supply is switched off and communication is set up again before the
                // measuring configuration is applied.
                Vyp_nap();
                NastavKomunikaci();
                MUXNastav(MUX0.SpinacPRTS, MUX1.TesterTxRx, MUX2.GND, MUX3.MonBATPSTabsv, MUX4.GND, MUX5.GND, MUX6.SpinacPRTS, MUX7.GND);
                DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0);
                BINNastav(192);
                ZNastav(3.3, 8);
                MNastav(MERVST._100mA, 0);
                // Output 4 is set false for both measurements and set back to true only after the
                // voltage reading has been taken.
                Pelmelio.ZapisStavOutToshiba(usbC0, 4, false);
                wait.ms(300);
                Testy.CekejNaHodnotu(parametr, out d, 3, 100, 3000, 300);
                frm.Uloz_do_table(parametr, d.ToString(), 3);
                frm.Uloz_do_table("IZ_MAX", d.ToString(), 3);

                parametr = "U_SRE_MIN";
                frm.Blikej_gridem(parametr);
                // Only the meter range changes for the voltage reading; the routing and supply
                // from the current reading stay in place.
                MNastav(MERVST._V20, 0);
                wait.ms(300);
                Testy.CekejNaHodnotu(parametr, out d, 3, 100, 3000, 300);
                Pelmelio.ZapisStavOutToshiba(usbC0, 4, true);
                frm.Uloz_do_table(parametr, d.ToString(), 3);
                frm.Uloz_do_table("U_SRE_MAX", d.ToString(), 3);
            }
            
            
            
            /// <summary>
            /// Builds two four-character patterns, one digit per channel. Each digit is "1" when
            /// the meter reads strictly between 2 and 3.5 and "0" otherwise. "DBOUT1" is measured
            /// with the outputs set false and "DBOUT0" with them set true.
            /// </summary>
            private static void DBOUT1_0()
            {
                #region INIT
                string parametr = "DBOUT1";
                double d;
                string meas = string.Empty;
                // Four channels are measured, although the output loops below drive indices 0 to
                // 4.
                byte Rozsah = 4;
                #endregion
                 NastavKomunikaci();
                MUXNastav(MUX0.SpinacPRTS, MUX1.TesterTxRx, MUX2.GND, MUX3.GND, MUX4.GND, MUX5.GND, MUX6.SpinacPRTS, MUX7.TestDBout_K1234);
                // All five outputs start false, so each measured channel begins from the same
                // state.
                for (int j = 0; j < 5; j++) Pelmelio.ZapisStavOutToshiba(usbC0, (byte)j, false);
                for (int i = 0; i < Rozsah; i++)
                {
                    frm.DotazStopTest();
                    string o = string.Empty;
                    // The last DMUX value selects channel i for the meter; the same index also
                    // picks which output is written.
                    DMUXNastav(0, 0, 0, 0, 0, 0, 3, (ushort)i);
                    Pelmelio.ZapisStavOutToshiba(usbC0, (byte)i, false);
                    // Up to five readings one second apart, stopping on the first "1". For
                    // example, readings of 1.0 on every try give "0" after about five seconds,
                    // while 2.8 on the first try gives "1" at once; the digits then join in
                    // channel order, such as "10".
                    for (int j = 0; j < 5; j++)
                    {
                        MCti(out d);
                        o = ((d > 2 && d < 3.5) ? "1" : "0");
                        if (o.Equals("1")) { break; }
                        wait.ms(1000);
                    }
                    meas += o;
                }
                frm.Uloz_do_table(parametr, meas);

                #region SNULOVANI
                parametr = "DBOUT0";
                frm.Blikej_gridem(parametr);
                meas = string.Empty;
                // Every output is switched to true before the second pass, which expects each
                // channel to fall outside the 2 to 3.5 window.
                for (int j = 0; j < 5; j++) Pelmelio.ZapisStavOutToshiba(usbC0, (byte)j, true);
                for (int i = 0; i < Rozsah; i++)
                {
                    frm.DotazStopTest();
                    string o = string.Empty;
                    DMUXNastav(0, 0, 0, 0, 0, 0, 3, (ushort)i);
                    // Mirror of the first pass: it stops on the first "0", so a channel still in
                    // the window after five tries is recorded as "1".
                    for (int j = 0; j < 5; j++)
                    {
                        MCti(out d);
                        o = ((d > 2 && d < 3.5) ? "1" : "0");
                        if (o.Equals("0")) { break; }
                        wait.ms(1000);
                    }
                    meas += o;
                }
                #endregion
                frm.Uloz_do_table(parametr, meas);
            }
            
            
            /// <summary>
            /// Reads device values through usbC0 until a designated value reaches its expected
            /// state, then stores the low three bits of that value as a digit string for "DBIN1"
            /// and "DBIN0".
            /// </summary>
            private static void DBIN1_0()
            {
                #region INIT
                string parametr = "DBIN1";
                byte b = 0;
                string meas = string.Empty;
                #endregion
                NastavKomunikaci();
                DMUXNastav(0, 0, 0, 0, 0, 0, 3, 0);
                for (int i = 0; i < 5; i++)
                {
                    frm.DotazStopTest();
                    // Each poll reads the parameters first and then the instantaneous values
                    // derived from them, and stores both in the shared param and okam members.
                    param = Pelmelio.ReadParam(usbC0, 0x400, paramKonst);
                    okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 1);
                    b = (byte)Pelmelio.ActualValueByOznaceni(okam, "B02");
                    // Up to five polls one second apart. If 7 never appears, b keeps the last
                    // value read and that value is turned into digits.
                    if (b.Equals(7)) { break; }
                    wait.ms(1000);
                }
                // The loop runs for bits 0 to 2, least significant first. For example, b = 7 gives
                // "111", b = 6 gives "011" and b = 5 gives "101".
                for (int i = 0; i <= (7 - 5); i++) meas += Convert.ToString((b >> i) & 0x1);
                frm.Uloz_do_table(parametr, meas);

                parametr = "DBIN0";
                frm.Blikej_gridem(parametr);
                meas = string.Empty;
                // The binary output setting changes before the second pass, which reads a
                // different designation and waits for it to become 0, ideally giving "000".
                BINNastav(32);
                for (int i = 0; i < 5; i++)
                {
                    frm.DotazStopTest();
                    param = Pelmelio.ReadParam(usbC0, 0x400, paramKonst);
                    okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 1);
                    b = (byte)Pelmelio.ActualValueByOznaceni(okam, "B01");
                    if (b.Equals(0)) { break; }
                    wait.ms(1000);
                }
                for (int i = 0; i <= (7 - 5); i++) meas += Convert.ToString((b >> i) & 0x1);
                frm.Uloz_do_table(parametr, meas);
            }
            
            
            /// <summary>
            /// Measures six voltages with the same routing and supply. Between readings only the
            /// third DMUX value changes, from 0 to 5, and each reading is stored under both its
            /// _MIN and _MAX name.
            /// </summary>
            private static void U_LQ1_6()
            {
                #region INIT
                string parametr = "U_LQ1_MIN";
                double d;
                #endregion
                MUXNastav(MUX0.GND, MUX1.GND, MUX2.SpinacHaléLQ, MUX3.GND, MUX4.GND, MUX5.GND, MUX6.GND, MUX7.TestDBout_K1234);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
                ZNastav(3.3, 0);
                BINNastav(0x10);
                MNastav(MERVST._V20, 0);
                wait.ms(300);
                // The first reading follows the 300 ms settling time after routing. Each later
                // name is highlighted with Blikej_gridem before its own channel switch and
                // settling wait.
                CekejNaHodnotu(parametr, out d, 3, 100, 3000, 300);
                frm.Uloz_do_table(parametr, d.ToString(), 3);
                frm.Uloz_do_table("U_LQ1_MAX", d.ToString(), 3);
                parametr = "U_LQ2_MIN";
                frm.Blikej_gridem(parametr);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 4);
                wait.ms(300);
                CekejNaHodnotu(parametr, out d, 3, 100, 3000, 300);
                frm.Uloz_do_table(parametr, d.ToString(), 3);
                frm.Uloz_do_table("U_LQ2_MAX", d.ToString(), 3);
                parametr = "U_LQ3_MIN";
                frm.Blikej_gridem(parametr);
                DMUXNastav(0, 0, 2, 0, 0, 0, 0, 4);
                wait.ms(300);
                CekejNaHodnotu(parametr, out d, 3, 100, 3000, 300);
                frm.Uloz_do_table(parametr, d.ToString(), 3);
                frm.Uloz_do_table("U_LQ3_MAX", d.ToString(), 3);
                parametr = "U_LQ4_MIN";
                frm.Blikej_gridem(parametr);
                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 4);
                wait.ms(300);
                CekejNaHodnotu(parametr, out d, 3, 100, 3000, 300);
                frm.Uloz_do_table(parametr, d.ToString(), 3);
                frm.Uloz_do_table("U_LQ4_MAX", d.ToString(), 3);
                parametr = "U_LQ5_MIN";
                frm.Blikej_gridem(parametr);
                DMUXNastav(0, 0, 4, 0, 0, 0, 0, 4);
                wait.ms(300);
                CekejNaHodnotu(parametr, out d, 3, 100, 3000, 300);
                frm.Uloz_do_table(parametr, d.ToString(), 3);
                frm.Uloz_do_table("U_LQ5_MAX", d.ToString(), 3);
                parametr = "U_LQ6_MIN";
                frm.Blikej_gridem(parametr);
                DMUXNastav(0, 0, 5, 0, 0, 0, 0, 4);
                wait.ms(300);
                CekejNaHodnotu(parametr, out d, 3, 100, 3000, 300);
                frm.Uloz_do_table(parametr, d.ToString(), 3);
                frm.Uloz_do_table("U_LQ6_MAX", d.ToString(), 3);
            }
            
            
            /// <summary>
            /// Loads the parameter file from the current grid row into the device, then stores the
            /// value returned by Wdt for usbC0 under both "WDT_MIN" and "WDT_MAX".
            /// </summary>
            private static void WDT()
            {
                string parametr = "WDT_MIN";
                NastavKomunikaci();
                Pelmelio.WriteParam(usbC0, System.Windows.Forms.Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString());
                long d = Wdt(usbC0);
                frm.Uloz_do_table(parametr, d.ToString());
                frm.Uloz_do_table("WDT_MAX", d.ToString());
            }
        }
    

        
        
        #region LP04S-OTK
        /// <summary>
        /// Test steps for one product type, run through its Parametry dispatcher.
        /// </summary>
        public static class LP04S_OTK
        {
            /// <summary>
            /// Evaluates to 0.1175.
            /// </summary>
            private const double R_1Wire = 0.08 + 0.035 + 0.0025;

            /// <summary>
            /// Opens the tester, runs the step for each selected parameter name in grid order, and
            /// always closes the tester afterwards.
            /// </summary>
            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible only rows with TESTUJ = 1 are taken.
                    // Otherwise the empty filter selects every row.
                    DataRow[] rstest = dt.Select((frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : ""));
                    // Returning inside the try still runs the finally block, so Tester_Close is
                    // called even though Tester_Open has not run yet.
                    if (rstest == null || rstest.Length.Equals(0)) return;
                    Tester_Open("PPZ281", 10);
                    foreach (DataRow dr in rstest)
                    {
                        string parametr = dr["PARAMETR"].ToString();
                        // Rows with an empty name or an existing measurement are skipped, which
                        // lets an interrupted run resume. If Namereno reports values stored by an
                        // earlier step, the other names in that step's group are skipped too.
                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr)))
                        { //v případě nedokončeného testu parametr neexistuje a pokračuje se tam kde to bylo přerušeno
                            continue;
                        }
                        frm.Blikej_gridem(parametr);
                        // Names that match no case do nothing. Each continue simply moves on to
                        // the next row.
                        switch (parametr)
                        {
                            #region test info
                            case "POLE": //název pole, kde se testuje
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                continue;
                            #endregion
                            #region nastav datum

                            case "DatCasInic":
                                DatCasInic();
                                continue;
                            #endregion
                            #region UBAT
                            case "UBAT_MIN":
                            case "UBAT_MAX":
                            case "+UBAT_MIN":
                            case "+UBAT_MAX":
                                UBAT_plusUBAT();
                                continue;
                            #endregion
                            #region IZ200 + IBATZ
                            case "IZ200_MIN":
                            case "IZ200_MAX":
                            case "U+UBATZ_MIN":
                            case "U+UBATZ_MAX":
                                IZ200_U_plus_BATZ();
                                continue;
                            #endregion
                        }
                    }
                }
                finally { Tester_Close(); }
            }

            /// <summary>
            /// Sets up the battery chip over the single-wire bus through SProved. It corrects the
            /// current register, checks the lock bit, and verifies that the board serial number
            /// matches the operator's entry. It then writes the updated record with the server
            /// date, and after a power cycle confirms that the current reads zero and the record
            /// reads back unchanged. The last check decides whether the date is stored or an empty
            /// string.
            /// </summary>
            private static void DatCasInic()
            {
                string parametr = "DatCasInic";
                WRITE_DS2756_EEPROM_1 origdps = new WRITE_DS2756_EEPROM_1();
                WRITE_DS2756_EEPROM_1 cmpdps = new WRITE_DS2756_EEPROM_1();


                #region "pocatecni" stav - servis. úroveň
                ZNastav(0, 3.3);
                MUXNastav(MUX0.GND, MUX1.GND, MUX2.MonUBAT, MUX3.MonUBAT, MUX4.IZ, MUX5.GND, MUX6.GND, MUX7.GND);
                DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);

                byte[] response;
                // The first three bytes carry the command header; the rest is sized to hold a
                // whole serialized record for the later full write.
                byte[] data = new byte[3 + origdps.StructSize];
                data[0] = 0xCC;
                data[1] = 0x6C;//zápis 
                data[2] = 0x33;//zapis do ram
                data[3] = 0;
                // A request length of 3 + 1 sends only the header and data[3], here a single zero.
                SProved(SFUNKCE.SPI_1W, 3 + 1, 0, data, out response);//zprava pro "new Wire(SPI-1W rozhrani)", request length, response length, request, response
                wait.ms(100);
                #endregion
                #region nuluji proudový registr
                ushort[] t;
                // t[9] of this reply is decoded as the current used for the correction below.
                SProved(new ushort[] { 3, 0x31A, 0xCC69, 0 }, out t);
                double proudDS2756 = Curr_decodeDS2756(t[9], 1);
                #endregion
                #region zapis korekce proudu
                data[1] = 0x6C;//zápis 
                data[2] = 0x33;//zapis do ram
                // The correction is the current in steps of 0.015625, rounded up and negated. For
                // example, 0.05 gives 3.2, which rounds up to 4, so -4 is sent as byte 252 in the
                // default unchecked context; -0.03 gives -1.92, which rounds up to -1, so 1 is
                // sent.
                data[3] = (byte)(int)(Math.Ceiling(proudDS2756 / 0.015625) * -1);//zapis do ram
                SProved(SFUNKCE.SPI_1W, 3 + 1, 0, data, out response);//zprava pro "new Wire(SPI-1W rozhrani)", request length, response length, request, response
                #endregion
                #region zapis LOCK do eeprom
                data[1] = 0x6C;//zapis 
                data[2] = 0x07;//zapis EEPROM
                data[3] = 124;//zapis EEPROM
                SProved(SFUNKCE.SPI_1W, 3 + 1, 0, data, out response);

                data[1] = 0x69;//ctení 
                data[2] = 0x07;//zapis EEPROM
                SProved(SFUNKCE.SPI_1W, 3, 3 + 17, data, out response);
                // Only the top two bits of the read-back byte are tested and must be 01, meaning
                // bit 7 clear and bit 6 set; the value 124 written above shifts down to exactly 1.
                if ((response[3 + 1] >> 6) != 0x1) { throw new Exception("fce DatCasInic (LOCK!=1)"); }
                #endregion
                #region    DPS_
                data[1] = 0x6C;//zápis
                data[2] = 0x10;//zapis EEPROM         
                data[3] = 0;//nulování na start
                data[4] = 0;//nulování na start
                // The length 3 + 2 sends two zero bytes, data[3] and data[4].
                SProved(SFUNKCE.SPI_1W, 3 + 2, 0, data, out response);
                data[1] = 0x69;//ctení
                data[2] = 0x20;
                SProved(SFUNKCE.SPI_1W, 3, 3 + 17, data, out response);
                // The record starts at offset 4 of the reply, after the echoed header.
                origdps.Deserialize(response, 3 + 1);

                // Convert.ToUInt32 throws if the entered text is not a valid unsigned number. A
                // mismatch throws with the board's number padded to ten digits.
                if (!(origdps.VyrobniCislo == Convert.ToUInt32(frm.txtVyrC.Text))) throw new Exception("VYR_C DPS(" + origdps.VyrobniCislo.ToString("0000000000") + ")");
                origdps.DatCasInic = DB.GetServerDateTime(DB.Con);
                origdps.StopMod = 85;
                origdps.Spotreba = 0;//nulování při spouštění testu, tj.PROTO, abych viděl ten spuštěný test
                origdps.PocetRepasi = 0;//nulování při spouštění testu, tj.PROTO, abych viděl ten spuštěný test

                data[1] = 0x6C;//zapis 
                data[2] = 0x07;//zapis EEPROM
                data[3] = 124;//zapis EEPROM
                // The lock byte is written and checked again right before the full record write.
                SProved(SFUNKCE.SPI_1W, 3 + 1, 0, data, out response);
                data[1] = 0x69;//ctení 
                data[2] = 0x07;//zapis EEPROM
                SProved(SFUNKCE.SPI_1W, 3, 3 + 17, data, out response);
                if ((response[3 + 1] >> 6) != 0x1) { throw new Exception("fce DatCasInic (LOCK!=1)"); }

                data[1] = 0x6C;//zápis 
                data[2] = 0x20;//zapis EEPROM   
                // The record overwrites data from offset 3, so the write below sends the header
                // plus the whole record.
                origdps.Serialize(data, 3);
                SProved(SFUNKCE.SPI_1W, data.Length, 0, data, out response);
                //zápis EEPROM "ab_EEPROM.LOCK=0;updateDallasEEPROM(ab_EEPROM);" commandy v jednom paketu ("TI code" ....bez ACK)
                data[1] = 0x48;
                data[2] = 0x20;//zapis EEPROM
                SProved(SFUNKCE.SPI_1W, 3, 0, data, out response);
                //nulování při korektním ukončení testu, tj.PROTO, abych neviděl spuštěný test
                ZNastav(0, 0);
                wait.ms(500);
                ZNastav(4.05, 4.05);
                wait.ms(100);
                #endregion

                #region nuluji proudový registr
                ushort[] u;
                // This query differs from the first one only in its last word; u[9] is decoded the
                // same way.
                SProved(new ushort[] { 3, 0x31A, 0xCC69, 0x1000 }, out u);
                proudDS2756 = Curr_decodeDS2756(u[9], 1);
                #endregion

                string vysl;
                // The absolute current is rounded through three-decimal text and parsed back, so
                // it passes only if it rounds to zero; 0.0004 passes, while 0.0006 becomes 0.001
                // and throws.
                double pd = Math.Abs(proudDS2756); pd = System.Convert.ToDouble(pd.ToString("0.000"));
                if (!pd.Equals(0.000)) throw new Exception("Nepodařilo se vynulovat proud. reg. v 1Wire(proudDS2756=" + proudDS2756.ToString("0.000") + ", a má být 0,000A)");
                data[1] = 0x69;//ctení 
                data[2] = 0x20;
                SProved(SFUNKCE.SPI_1W, 3, 3 + 17, data, out response);
                cmpdps.Deserialize(response, 3 + 1);
                vysl = string.Empty;
                // The record read back after the restart must match the one written. Otherwise an
                // empty string is stored.
                if (origdps.IsEqual(cmpdps)) vysl = cmpdps.DatCasInic.ToString();
                frm.Uloz_do_table(parametr, vysl);
            }

            /// <summary>
            /// Reads the battery voltage from the chip query and then the +UBAT voltage from the
            /// meter, storing each under both its _MIN and _MAX name.
            /// </summary>
            private static void UBAT_plusUBAT()
            {
                #region INIT
                string parametr = "UBAT_MIN";
                double d;
                #endregion
                #region "pocatecni" stav - servis. úroveň
                ZNastav(0, 3.3);
                MNastav(MERVST._V20, 0);
                MUXNastav(MUX0.GND, MUX1.GND, MUX2.MonUBAT, MUX3.MonUBAT, MUX4.IZ, MUX5.GND, MUX6.GND, MUX7.GND);
                DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);
                // One second of settling follows the routing change before the chip is queried.
                wait.ms(1000);
                ushort[] q = { 3, 0x31A, 0xCC69, 0 };
                ushort[] parRes;
                SProved(q, out parRes);
                // parRes[8] holds the value decoded as voltage, from the same query layout whose
                // word 9 DatCasInic decodes as current.
                double vDS2756 = Volts_decodeDS2756(parRes[8]);
                frm.Uloz_do_table(parametr, vDS2756.ToString(), 3);
                frm.Uloz_do_table("UBAT_MAX", vDS2756.ToString(), 3);
                #endregion
                #region +UBAT
                parametr = "+UBAT_MIN";
                // Routing switches to the meter path; the supply and the 20 V range set above stay
                // in place.
                MUXNastav(MUX0.GND, MUX1.GND, MUX2.MonBATPSTabsv, MUX3.GND, MUX4.GND, MUX5.GND, MUX6.SpinacPRTS, MUX7.GND);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                wait.ms(200);
                Testy.CekejNaIntervalPrumerMin(parametr, out d, 3, 100, 2000, 300);
                frm.Uloz_do_table(parametr, d.ToString(), 3);
                frm.Uloz_do_table("+UBAT_MAX", d.ToString(), 3);
                #endregion
            }

            /// <summary>
            /// Takes an averaged meter reading and stores it divided by 33, then measures the
            /// +UBATZ voltage over the same path that UBAT_plusUBAT uses for +UBAT. The supply
            /// stays off throughout.
            /// </summary>
            private static void IZ200_U_plus_BATZ()
            {
                #region INIT
                string parametr = "IZ200_MIN";
                double d = 0, d2 = 0;
                #endregion
                #region "pocatecni" stav - servis. úroveň
                ZNastav(0, 0);
                BINNastav(1);
                MNastav(MERVST._V20, 0);
                MUXNastav(MUX0.GND, MUX1.MonSPITester, MUX2.MonBATPSTabsv, MUX3.GND, MUX4.GND, MUX5.GND, MUX6.GND, MUX7.GND);
                DMUXNastav(0, 3, 0, 0, 0, 0, 0, 0);
                wait.ms(1000);
                CtiPrumer(out d, 100, 300);
                // For example, an average of 1.65 is stored as 0.05.
                d2 = d / 33;
                frm.Uloz_do_table(parametr, d2.ToString(), 3);
                frm.Uloz_do_table("IZ200_MAX", d2.ToString(), 3);
                #endregion
                // BINNastav stays at 1 for this second measurement, since it is not reset here.
                parametr = "U+UBATZ_MIN";
                MUXNastav(MUX0.GND, MUX1.GND, MUX2.MonBATPSTabsv, MUX3.GND, MUX4.GND, MUX5.GND, MUX6.SpinacPRTS, MUX7.GND);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                wait.ms(200);
                Testy.CekejNaIntervalPrumerMin(parametr, out d, 3, 100, 2000, 300);
                frm.Uloz_do_table(parametr, d.ToString(), 3);
                frm.Uloz_do_table("U+UBATZ_MAX", d.ToString(), 3);
            }
        }
        #endregion
        #region midiElcor-d-GSM
        public static partial class midiElcor_d_GSM
        {
            /// <summary>
            /// Same dispatch pattern as LP04S_OTK.Parametry, but it also opens usbC0 and usbC1 by
            /// description at 115200 baud before the rows are processed. The finally block calls
            /// only Tester_Close.
            /// </summary>
            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // The empty filter used when TESTUJ is hidden selects every row.
                    DataRow[] rstest = dt.Select((frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : ""));
                    if (rstest == null || rstest.Length.Equals(0)) return;
                    Tester_Open("PPZ201", 10);
                    usbC0.Open_Desc("PPZ148C0", 115200);
                    usbC1.Open_Desc("PPZ148C1", 115200);
                    foreach (DataRow dr in rstest)
                    {
                        string parametr = dr["PARAMETR"].ToString();
                        // Already-measured or unnamed rows are skipped, which lets an interrupted
                        // run resume where it stopped.
                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr)))
                        { //v případě nedokončeného testu parametr neexistuje a pokračuje se tam kde to bylo přerušeno
                            continue;
                        }
                        frm.Blikej_gridem(parametr);
                        switch (parametr)
                        {
                            #region test info
                            case "POLE": //název pole, kde se testuje
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                Testy.VER_DPS();
                                break;
                            #endregion
                            #region IKL38
                            case "IKL38":
                                IKL38();
                                break;
                            #endregion
                            #region IRZ
                            case "IRZ0_MP5_MIN":
                            case "IRZ0_MP5_MAX":
                            case "IRZQ2_MIN":
                            case "IRZQ2_MAX":
                            case "IRZ0_MP15_MIN":
                            case "IRZ0_MP15_MAX":
                                IRZ();
                                break;
                            #endregion
                            #region IKL28
                            case "IKL28":
                                IKL28();
                                break;
                            #endregion
                            #region UNAP_33
                            case "UNAP_33_MIN":
                            case "UNAP_33_MAX":
                                UNAP_33();
                                break;
                            #endregion
                            #region IZM_UZM
                            case "IZM0_MIN":
                            case "IZM0_MAX":
                            case "IZM1_MIN":
                            case "IZM1_MAX":
                            case "UZM_MIN":
                            case "UZM_MAX":
                                IZM_UZM();
                                break;
                            #endregion
                            #region ON_MODEM
                            case "ON_MODEM":
                                ON_MODEM();
                                break;
                            #endregion
                            #region I1W_U1W
                            case "I1W":
                            case "U1W_MIN":
                            case "U1W_MAX":
                                I1W_U1W();
                                break;
                            #endregion
                            #region COM
                            case "COM_RXD_MOD":
                                COM_RXD_MOD();
                                break;
                            #endregion
                            #region COM_RXD_TXD_MOD
                            case "COM_RXD_TXD_MOD":
                                COM_RXD_TXD_MOD();
                                break;
                            #endregion
                            #region COM_RXD_M_TXD_M
                            case "COM_RXD_M_TXD_M":
                                COM_RXD_M_TXD_M();
                                break;
                            #endregion
                            #region COM_RXD_M_SER_TXD
                            case "COM_RXD_M_SER_TXD":
                                COM_RXD_M_SER_TXD();
                                break;
                            #endregion
                        }
                    }
                }
                finally { Tester_Close(); }
            }

            /// <summary>
            /// Measures a current on the 10 A range with binary output 1 switched on, and switches
            /// it off afterwards so the next step starts with BINNastav(0).
            /// </summary>
            private static void IKL38()
            {
                #region INIT
                string parametr = "IKL38";
                double d;
                #endregion
                DMUXNastav(0, 0, 2, 0, 0, 0, 0, 0);
                MUXNastav(MUX0.GND, MUX1.GND, MUX2.TesterIN, MUX3.GND, MUX4.GND, MUX5.GND, MUX6.GND, MUX7.GND);
                MNastav(MERVST._10A, 0);
                ZNastav(3.6, 2.8);
                BINNastav(1);
                // The four-second wait lets the current settle before averaging begins.
                wait.ms(4000);
                CekejNaIntervalPrumer(parametr, out d, 2, 3, 200, 5000, 1000);
                BINNastav(0);
                frm.Uloz_do_table(parametr, d.ToString(), 3);
            }

            /// <summary>
            /// Takes three averaged minimum readings on the 10 A range. The second differs from the
            /// first only in the MUX2 source, and the third adds binary output 4 with a
            /// three-second wait. Each result is stored under both its _MIN and _MAX name.
            /// </summary>
            private static void IRZ()
            {
                #region INIT
                string parametr = "IRZ0_MP5_MIN";
                double d;
                #endregion               
                BINNastav(0);
                DMUXNastav(0, 0, 2, 0, 0, 0, 0, 0);
                MUXNastav(MUX0.GND, MUX1.GND, MUX2.TesterIN, MUX3.GND, MUX4.GND, MUX5.GND, MUX6.GND, MUX7.GND);
                MNastav(MERVST._10A, 0);
                ZNastav(3.6, 3.3);
                Testy.CekejNaIntervalPrumerMin(parametr, out d, 3, 200, 5000, 1000);
                frm.Uloz_do_table(parametr, d.ToString(), 3);
                frm.Uloz_do_table("IRZ0_MP5_MAX", d.ToString(), 3);
                parametr = "IRZQ2_MIN";
                MUXNastav(MUX0.GND, MUX1.GND, MUX2.Mon52a, MUX3.GND, MUX4.GND, MUX5.GND, MUX6.GND, MUX7.GND);
                Testy.CekejNaIntervalPrumerMin(parametr, out d, 3, 200, 5000, 1000);
                frm.Uloz_do_table(parametr, d.ToString(), 3);
                frm.Uloz_do_table("IRZQ2_MAX", d.ToString(), 3);
                parametr = "IRZ0_MP15_MIN";
                // Output 4 is on only for this last reading and is cleared right after it.
                BINNastav(4);
                wait.ms(3000);
                CekejNaIntervalPrumerMin(parametr, out d, 3, 200, 5000, 1000);
                BINNastav(0);
                frm.Uloz_do_table(parametr, d.ToString(), 3);
                frm.Uloz_do_table("IRZ0_MP15_MAX", d.ToString(), 3);
            }

            /// <summary>
            /// Measures a current on the 100 mA range with every MUX and DMUX grounded and binary
            /// output 1 on, storing its magnitude.
            /// </summary>
            private static void IKL28()
            {
                #region INIT
                string parametr = "IKL28";
                double d;
                #endregion
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MUXNastav(MUX0.GND, MUX1.GND, MUX2.GND, MUX3.GND, MUX4.GND, MUX5.GND, MUX6.GND, MUX7.GND);
                ZNastav(3.6, 2.8);
                BINNastav(1);
                MNastav(MERVST._100mA, 0);
                wait.ms(2000);
                CekejNaIntervalPrumer(parametr, out d, -0.1, 3, 200, 5000, 1000);
                BINNastav(0);
                // Math.Abs stores a negative average as a positive value; for example, -0.012 is
                // stored as 0.012.
                frm.Uloz_do_table(parametr, Math.Abs(d).ToString(), 3);
            }

            /// <summary>
            /// Measures the supply-side voltage over the meter path on the 20 V range with binary
            /// outputs cleared, and stores it under both "UNAP_33_MIN" and "UNAP_33_MAX".
            /// </summary>
            private static void UNAP_33()
            {
                #region INIT
                string parametr = "UNAP_33_MIN";
                double d;
                #endregion
                BINNastav(0);
                MUXNastav(MUX0.GND, MUX1.GND, MUX2.MonBATPSTabsv, MUX3.GND, MUX4.GND, MUX5.GND, MUX6.SpinacPRTS, MUX7.GND);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST._V20, 0);
                ZNastav(3.6, 0);
                Testy.CekejNaIntervalPrumerMin(parametr, out d, 3, 200, 5000, 1000);
                frm.Uloz_do_table(parametr, d.ToString(), 3);
                frm.Uloz_do_table("UNAP_33_MAX", d.ToString(), 3);
            }
        }
        #endregion
    }
}
