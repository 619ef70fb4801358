/*
 * Runs a series of miniElcor test steps on the tester. Most steps route the fixture with MUXNastav
 * and DMUXNastav (often also ZNastav, BINNastav and MNastav), then measure, exchange serial data
 * between usbC0 and usbC1, or send Modbus commands to the module at AdrModul. Each step records
 * its outcome with frm.Uloz_do_table. The steps share static tester state, so any step that needs
 * a routing sets it itself. Several steps retry their first Modbus call a few times and poll
 * frm.StopTest to end early, and the calibration steps follow every register change with
 * WriteEEPROM and Reset_nacti_koef_MS.
 */
using FTD2XX_NET;
using MODBUS;
using Myarray;
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class miniElcor_d_vstupu
        {
            #region 1Wire
            /// <summary>
            /// Measures a current in the MER_1W_READ mode, reads a value back from the device
            /// through SProved, and records their difference. Iz_10 holds the raw reading, and
            /// Iz_1Wire_MIN and Iz_1Wire_MAX both receive the same difference.
            /// </summary>
            static void Iz_10_1Wire()
            {
                string par = "Iz_10";
                double val;

                ZNastav(3.6, 0.0);
                reset_0();

                BINNastav(0x0000);                    
                MUXNastav(Tester.MUX0.M_VOLNY, Tester.MUX1.M_VOLNY, Tester.MUX2.M_GND_PRVKY, Tester.MUX3.M_GND_PRVKY, Tester.MUX4.M_VOLNY, Tester.MUX5.M_VOLNY, Tester.MUX6.M_RS232, Tester.MUX7.M_VOLNY);  //MUX 2.6.3.8.5.7
                DMUXNastav(7, 7, 7, 7, 7, 4, 0, 0);
                // The first routing is held for 10 ms. MUX5 is then switched, then MUX4 and MUX7,
                // each in its own MUXNastav call, and DMUXNastav applies the final selection only
                // after that.
                wait.ms(10);
                MUXNastav(Tester.MUX0.M_VOLNY, Tester.MUX1.M_VOLNY, Tester.MUX2.M_GND_PRVKY, Tester.MUX3.M_GND_PRVKY, Tester.MUX4.M_VOLNY, Tester.MUX5.M_VOLNY_RS232, Tester.MUX6.M_RS232, Tester.MUX7.M_VOLNY);  //MUX 2.6.3.8.1.7
                MUXNastav(Tester.MUX0.M_VOLNY, Tester.MUX1.M_VOLNY, Tester.MUX2.M_GND_PRVKY, Tester.MUX3.M_GND_PRVKY, Tester.MUX4.M_UP, Tester.MUX5.M_VOLNY_RS232, Tester.MUX6.M_RS232, Tester.MUX7.M_UP);  //MUX 2.6.3.8.1.5
                DMUXNastav(7, 7, 7, 7, 4, 4, 0, 4);

                MNastav(Tester.MERVST.MER_1W_READ, 0);
                // The val returned by CtiPrumer is stored as Iz_10 and is also used below as the
                // value the device reading is subtracted from.
                CtiPrumer(par, out val, 3, 100, 4000, 2000);
                frm.Uloz_do_table(par, val.ToString(), 3);

                par = "Iz_1Wire_MIN";

                // U_1Wire sends the same four-word request. This method uses word 9 of the reply
                // and U_1Wire uses word 8, so the reply must hold at least ten words here or the
                // index throws.
                ushort[] odp = new ushort[] { 3, 0x0312, 0xCC69, 0x0000 };
                ushort[] vratil;

                SProved(odp, out vratil);
                double ocet_read = Curr_decodeDS2756(vratil[9], 0.47);
                // Example: val = 5.0 and ocet_read = 1.2 give Iz = 3.8, which is stored under both
                // limit rows.
                double Iz = val - ocet_read;
                frm.Uloz_do_table(par, Iz.ToString(), 3);

                par = "Iz_1Wire_MAX";
                frm.Uloz_do_table(par, Iz.ToString(), 3);
            }
            #endregion

            #region 1Wire
            /// <summary>
            /// Reads a voltage reported by the device and stores it as both U_1Wire_MIN and
            /// U_1Wire_MAX. Before the read, the level set by ZNastav is corrected once from a
            /// measured value.
            /// </summary>
            static void U_1Wire()
            {
                string par = "U_1Wire_MIN";

                ZNastav(3.6, 0.0);
                MUXNastav(Tester.MUX0.M_VOLNY, Tester.MUX1.M_VOLNY, Tester.MUX2.M_GND_PRVKY, Tester.MUX3.M_GND_PRVKY, Tester.MUX4.M_UP, Tester.MUX5.M_VOLNY_RS232, Tester.MUX6.M_RS232, Tester.MUX7.M_UBAT);  //MUX 2.6.3.8.1.5
                DMUXNastav(7, 7, 7, 7, 4, 4, 0, 4);

                MNastav(Tester.MERVST.MicroAmp, 0);
                // The 500 ms wait follows the switch to MicroAmp, before MCti reads val.
                wait.ms(500);
                double val;
                MCti(out val);
                // KalibraceU combines the nominal 3.6, the measured val and 0.500 into Ical. Ical
                // replaces the 3.6 set above for the rest of this step.
                double Ical = KalibraceU(3.6, val, 0.500);
                ZNastav(Ical, 0.0);

                // Before the request goes out, MUX6 and MUX7 are released and the last DMUXNastav
                // argument drops from 4 to 0.
                MUXNastav(Tester.MUX0.M_VOLNY, Tester.MUX1.M_VOLNY, Tester.MUX2.M_GND_PRVKY, Tester.MUX3.M_GND_PRVKY, Tester.MUX4.M_UP, Tester.MUX5.M_VOLNY_RS232, Tester.MUX6.M_VOLNY, Tester.MUX7.M_VOLNY);  //MUX 2.6.3.8.1.5
                DMUXNastav(7, 7, 7, 7, 4, 4, 0, 0);
                ushort[] odp = new ushort[] { 3, 0x0312, 0xCC69, 0x0000 };
                ushort[] vratil;

                SProved(odp, out vratil);
                // Word 8 of the reply is decoded, so the reply must hold at least nine words.
                double calc = Volts_decodeDS2756(vratil[8]);
                frm.Uloz_do_table(par, calc.ToString(), 3);

                frm.Uloz_do_table("U_1Wire_MAX", calc.ToString(), 3);            
            }
            #endregion

            #region  - ON_MODEM / ZAP_MENIC
            /// <summary>
            /// Switches the modem on and off by Modbus coils and checks two points through
            /// CekejNaInterval. The sixth DMUXNastav argument selects the point: 3 counts into
            /// ZAP_MENIC and 2 into ON_MODEM. Each point must fall in the window 2 to 15 while the
            /// modem is on and -0.2 to 0.8 while it is off. Any miss marks that point's row ERR.
            /// </summary>
            static void ON_MODEM_ZAP_MENIC()
            {
                string par = "ON_MODEM";

                double val = 0;
                int chyba = 0;
                int chyba_menic = 0;

                NastavKomunikaci();
                MUXNastav(Tester.MUX0.Rx1_RS232_TTL, Tester.MUX1.T_RS485, Tester.MUX2.M_VOLNY, Tester.MUX3.M_VOLNY, Tester.MUX4.M_VOLNY, Tester.MUX5.USBA_Rx0, Tester.MUX6.M_RS232, Tester.MUX7.M_VOLNY); // MUX 0.5.7.7.7.3
                DMUXNastav(0, 0, 7, 7, 7, 3, 0, 0);
                MNastav(Tester.MERVST.MicroAmp, 0);

                // Each failed ModemZap write waits 1 s and retries. After ten failures the loop
                // ends without an exception and the checks below still run.
                int t = 0;
                while (t < 10) // toto je kvuli miniElcoru, je to maximalne 10s, kdy vda vstoupi do rezimu
                {
                    try
                    {
                        Modbus.FSCoilModbus(usbC0, AdrModul, CA.ModemZap, true, 1);
                    }
                    catch(Exception)
                    {
                        wait.s(1);
                        t++;
                        continue;
                    }
                    break;
                }

                if(!CekejNaInterval(out val, 2, 15, 1000, 5000))
                    chyba_menic++;

                DMUXNastav(0, 0, 7, 7, 7, 2, 0, 0);

                if(!CekejNaInterval(out val, 2, 15, 1000, 5000))
                    chyba++;

                // ModemVyp is written with a last argument of 2, where ModemZap used 1. From here
                // on, both points are checked against the off window.
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.ModemVyp, true, 2);

                if(!CekejNaInterval(out val, -0.2, 0.8, 1000, 5000))
                    chyba++;

                // Switching back to point 3 checks the off state there too, in the reverse order
                // of the on checks.
                DMUXNastav(0, 0, 7, 7, 7, 3, 0, 0);

                if(!CekejNaInterval(out val, -0.2, 0.8, 1000, 5000))
                    chyba_menic++;

                frm.Uloz_do_table(par, chyba > 0 ? "ERR" : "OK");

                par = "ZAP_MENIC";
                frm.Uloz_do_table(par, chyba_menic > 0 ? "ERR" : "OK");

                // The off command is sent a second time after both results are stored, so the
                // modem is commanded off when the step ends.
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.ModemVyp, true, 2);
            }
            #endregion

            #region KOM1_RK1 2x TxRxD1
            //prepinani na strane USB - 0.5.7.3.1.1.1.7
            static void KOM1_RK1()
            {
                // At 9600 baud the step makes up to five tries and passes on the first success. At
                // 115200 it makes a single try. If StopTest ends the tries, the 9600 row stays
                // ERR.
                string par = "KOM1_RK1_9600";
                string ok = "ERR";

                ZNastav(3.6, 0.0);
                MUXNastav(Tester.MUX0.M_VOLNY, Tester.MUX1.T_RS485, Tester.MUX2.M_VOLNY, Tester.MUX3.M_RS232, Tester.MUX4.M_RS232, Tester.MUX5.M_VOLNY, Tester.MUX6.Rx0_TxD1, Tester.MUX7.M_VOLNY);  //MUX 0.5.7.3.1.1.7.7
                DMUXNastav(7, 0, 7, 4, 5, 7, 5, 7);

                usbC1.SetBaud((uint)9600);
                usbC0.SetBaud((uint)9600);
                // Tries are spaced 500 ms apart. A successful TestKomunikace breaks out at once,
                // so a working link costs only one exchange.
                for(int i = 0; i < 5; i++)
                {
                    if(frm.StopTest)
                        break;
                    if(TestKomunikace(usbC1, usbC0))
                    {
                        ok = "OK";
                        break;
                    }
                    wait.ms(500);
                }
                frm.Uloz_do_table(par, ok);

                par = "KOM1_RK1_115200";

                // Both ports are switched to the new rate before the 50 ms pause. Only one attempt
                // follows, with no retry.
                usbC1.SetBaud((uint)115200);
                usbC0.SetBaud((uint)115200);
                wait.ms(50);
                frm.Uloz_do_table(par, (TestKomunikace(usbC1, usbC0)) ? "OK" : "ERR");
            }
            #endregion

            #region KOM2_RK2 2x RxTxD 0 a 2
            //prepinani na strane USB - 0.5.7.3.2.1.1.7
            static void KOM2_RK2()
            {
                // Same procedure as KOM1_RK1. Only the fifth DMUXNastav argument differs (0
                // instead of 5).
                string par = "KOM2_RK2_9600";
                string ok = "ERR";
                
                ZNastav(3.6, 0.0);
                MUXNastav(Tester.MUX0.M_VOLNY, Tester.MUX1.T_RS485, Tester.MUX2.M_VOLNY, Tester.MUX3.M_RS232, Tester.MUX4.M_RS232, Tester.MUX5.M_VOLNY, Tester.MUX6.Rx0_TxD1, Tester.MUX7.M_VOLNY);  //MUX 0.5.7.3.2.1.7.7
                DMUXNastav(7, 0, 7, 4, 0, 7, 5, 7);

                usbC1.SetBaud((uint)9600);
                usbC0.SetBaud((uint)9600);
                for(int i = 0; i < 5; i++)
                {
                    if(frm.StopTest)
                        break;
                    if(TestKomunikace(usbC1, usbC0))
                    {
                        ok = "OK";
                        break;
                    }
                    wait.ms(500);
                }
                frm.Uloz_do_table(par, ok);

                par = "KOM2_RK2_115200";
                
                // As in KOM1_RK1, the 115200 check is a single attempt after 50 ms.
                usbC1.SetBaud((uint)115200);
                usbC0.SetBaud((uint)115200);
                wait.ms(50);
                frm.Uloz_do_table(par, (TestKomunikace(usbC1, usbC0)) ? "OK" : "ERR");
            }
            #endregion

            #region KOM0_RS232 2x RxTxD2
            // prepinani na strane USB - 0.5.7.0.6.1.1.7
            static void KOM0_RS232()
            {
                string par = "KOM0_RS232_9600";
                
                BINNastav(0x0002);                    //nastaveni komunikace TTL/232
                // ZNastav gets a second value of 4.5 here, where the other communication steps
                // pass 0.0.
                ZNastav(3.6, 4.5);
                MUXNastav(Tester.MUX0.USBA_Tx0, Tester.MUX1.USBA, Tester.MUX2.M_VOLNY, Tester.MUX3.GND, Tester.MUX4.M_RS232, Tester.MUX5.Rx0_RS232, Tester.MUX6.M_RS232, Tester.MUX7.M_VOLNY);  //MUX 0.5.7.0.6.1.7.7
                DMUXNastav(1, 1, 7, 3, 1, 0, 1, 7);

                usbC1.SetBaud((uint)9600);
                usbC0.SetBaud((uint)9600);
                wait.ms(50);
                // Both directions must pass. The && evaluates the usbC0-to-usbC1 test only when
                // the first direction succeeded, so a failure ends after one exchange.
                frm.Uloz_do_table(par, (TestKomunikace(usbC1, usbC0) && (TestKomunikace(usbC0, usbC1))) ? "OK" : "ERR");

                par = "KOM0_RS232_115200";

                usbC1.SetBaud((uint)115200);
                usbC0.SetBaud((uint)115200);
                wait.ms(50);
                // The same two-direction rule is applied at 115200, again with one attempt.
                frm.Uloz_do_table(par, (TestKomunikace(usbC1, usbC0) && (TestKomunikace(usbC0, usbC1))) ? "OK" : "ERR");
            }
            #endregion

            #region KOM0_RS232 9600 OPTO 2x RxTxD2
            // prepinani na strane USB - 0.5.7.0.6.1.1.7 - vstupni aOptočlen pro opto musi byt do 4v a pricemž T2-MSP UCA0SIMO jen sekne vsechny jedničky a rovnou jde log.0, tudiz net pripojenej na MSP pfff :(
            static void KOM0_RS232_9600_OPTO()
            {
                // Sends eight bytes from usbC1 and checks what usbC0 received. The check is
                // CompareBuffPosuv over rd_buf, with ocet as the received count and posli as the
                // expected pattern.
                string par = "KOM0_RS232_9600_OPTO";

                byte[] posli = { 0xAA, 0x00, 0xFF, 0xAA, 0xAA };
                // posli equals the last five bytes of prijmi (AA 00 FF AA AA), so the expected
                // pattern is only the tail of what is sent.
                byte[] prijmi = { 0xFF, 0xFF, 0xAA, 0xAA, 0x00, 0xFF, 0xAA, 0xAA };
                // rd_buf has room for 64 bytes, far more than the eight sent. ocet starts at 0 and
                // ReadBuf updates it by reference.
                byte[] rd_buf = new byte[64];
                int ocet = 0;

                BINNastav(2);  //nastaveni komunikace RS232, tranceiver vypnuty
                DMUXNastav(1, 1, 7, 3, 1, 0, 1, 7);  //prepína komunikaci do optiky
                MUXNastav(Tester.MUX0.M_VOLNY, Tester.MUX1.M_RS232, Tester.MUX2.M_VOLNY, Tester.MUX3.M_VOLNY, Tester.MUX4.M_RS232, Tester.MUX5.USBA_Rx0, Tester.MUX6.M_RS232, Tester.MUX7.M_VOLNY);  // MUX0.6.7.5.7.3.1.7
                ZNastav(3.6, 4.5);

                usbC1.SetBaud((uint)9600);
                usbC0.SetBaud((uint)9600);
                wait.ms(50);
                usbC1.WriteBuf(prijmi, prijmi.Length);
                // At 9600 baud with 10 bits per character, eight bytes take about 8.3 ms, well
                // inside this 50 ms pause.
                wait.ms(50);
                usbC0.ReadBuf(rd_buf, ref ocet);
                frm.Uloz_do_table(par, (MyArray.CompareBuffPosuv(rd_buf, ref ocet, posli, posli.Length, posli.Length)) ? "OK" : "ERR");
            }
            #endregion

            #region KOM0_485 / KOM0_485_RS485
            /// <summary>
            /// Runs one RS485 check at the given baud and stores it under parametr. The caller
            /// chooses both the row name and the rate, so the same routine serves several rows.
            /// </summary>
            static void KOM0_485(string parametr, uint baud)
            {                
                
                BINNastav(0x0004);                    //nastaveni komunikace RS485 , send enable
                ZNastav(3.6, 3.5);
                usbC1.SetDtr(true);                   //tester naciba send
                MUXNastav(Tester.MUX0.Rx1_RS232_TTL, Tester.MUX1.T_RS485, Tester.MUX2.M_VOLNY, Tester.MUX3.GND, Tester.MUX4.U_KALIBR, Tester.MUX5.Rx0_TxD1, Tester.MUX6.M_RS232, Tester.MUX7.M_VOLNY);  //MUX 0.5.7.0.4.6.7.7
                DMUXNastav(1, 1, 7, 3, 2, 1, 1, 7);
                
                // The baud argument is passed unchanged to both ports. Both directions must pass,
                // and the reverse test runs only if the first succeeded.
                usbC1.SetBaud(baud);
                usbC0.SetBaud(baud);
                wait.ms(50);
                usbC1.WriteBuf(new byte[] { 0xAA }, 1);
                frm.Uloz_do_table(parametr, (TestKomunikace(usbC1, usbC0) && (TestKomunikace(usbC0, usbC1))) ? "OK" : "ERR");

                // DTR is released only after the result is stored. An exception from any call
                // above leaves DTR set for the next step.
                usbC1.SetDtr(false);
            }
            #endregion

            #region KOM_TxD_M / KOM_RxD_M
            /// <summary>
            /// The first half is a loopback on usbC0 alone, where sender and receiver are the same
            /// port, at 9600 and then 115200. The second half reroutes MUX0 and MUX4 and tests
            /// usbC1 to usbC0 in one direction only.
            /// </summary>
            static void KOM_TxRxD0_M()
            {
                string par = "KOM_TxD0_M_9600";

                ZNastav(3.6, 0.0);
                MUXNastav(Tester.MUX0.USBA_Tx0, Tester.MUX1.T_RS485, Tester.MUX2.M_VOLNY, Tester.MUX3.M_VOLNY, Tester.MUX4.M_VOLNY, Tester.MUX5.M_VOLNY, Tester.MUX6.M_RS232, Tester.MUX7.M_VOLNY);  //MUX 2.7.0.7.7.7.2.7
                DMUXNastav(1, 6, 7, 7, 7, 7, 0, 7);
                usbC0.SetBaud((uint)9600);
                wait.ms(50);
                // TestKomunikace(usbC0, usbC0) passes only if usbC0 receives its own transmission
                // through the routing set above.
                frm.Uloz_do_table(par, TestKomunikace(usbC0, usbC0) ? "OK" : "ERR");

                par = "KOM_TxD0_M_115200";
                usbC0.SetBaud((uint)115200);
                wait.ms(50);
                frm.Uloz_do_table(par, TestKomunikace(usbC0, usbC0) ? "OK" : "ERR");

                par = "KOM_RxD0_M_9600";

                MUXNastav(Tester.MUX0.M_VOLNY, Tester.MUX1.T_RS485, Tester.MUX2.M_VOLNY, Tester.MUX3.M_VOLNY, Tester.MUX4.USBA_Rx0, Tester.MUX5.M_VOLNY, Tester.MUX6.M_RS232, Tester.MUX7.M_VOLNY);  //MUX x.7.x.7.5.7.2.7
                DMUXNastav(7, 1, 7, 7, 3, 7, 0, 7);

                // usbC1 was not set in the first half, so both ports get the rate here.
                usbC1.SetBaud((uint)9600);
                usbC0.SetBaud((uint)9600);
                wait.ms(50);
                frm.Uloz_do_table(par, (TestKomunikace(usbC1, usbC0)) ? "OK" : "ERR");

                par = "KOM_RxD0_M_115200";

                usbC1.SetBaud((uint)115200);
                usbC0.SetBaud((uint)115200);
                wait.ms(50);
                frm.Uloz_do_table(par, (TestKomunikace(usbC1, usbC0)) ? "OK" : "ERR");
            }
            #endregion

            #region /ZAP_IB
            /// <summary>
            /// Writes IntSberniceZapVyp false and expects the reading in 2.0 to 4.0, then writes
            /// true and expects 0 to 0.8. Either miss records ERR.
            /// </summary>
            static void ZAP_IB()
            {
                string par = "/ZAP_IB";
                // val starts as NaN and is overwritten by each CekejNaInterval call.
                double val = double.NaN;
                int chyba = 0;

                ZNastav(3.6, 0.0);
                MUXNastav(Tester.MUX0.Rx1_RS232_TTL, Tester.MUX1.T_RS485, Tester.MUX2.M_VOLNY, Tester.MUX3.M_VOLNY, Tester.MUX4.M_VOLNY, Tester.MUX5.USBA_Rx0, Tester.MUX6.M_RS232, Tester.MUX7.M_VOLNY);  //MUX 0.5.7.7.7.3.7
                DMUXNastav(0, 0, 7, 7, 7, 5, 0, 7);
                MNastav(Tester.MERVST.MicroAmp, 0);

                int t = 0;
                // The write is tried up to five times, 1 s apart. StopTest breaks out without
                // writing, and the interval checks still run.
                while (t < 5)
                {
                    if (frm.StopTest)
                        break;

                    try
                    {
                        Modbus.FSCoilModbus(usbC0, AdrModul, CA.IntSberniceZapVyp, false, 1);
                    }
                    catch (Exception)
                    {
                        // The fifth failure throws instead of waiting, which aborts the step, so
                        // at most four 1 s waits occur.
                        if (t == 4)
                            throw new Exception("MSP na usbC0 nekomunikuje");

                        wait.s(1);
                        t++;
                        continue;
                    }
                    break;
                }

                if(!CekejNaInterval(out val, 2.0, 4.0, 500, 4000))
                    chyba++;

                Modbus.FSCoilModbus(usbC0, AdrModul, CA.IntSberniceZapVyp, true, 2);

                if (!CekejNaInterval(out val, 0, 0.8, 500, 4000))
                    chyba++;

                frm.Uloz_do_table(par, chyba > 0 ? "ERR" : "OK");
            }
            #endregion

            #region U_/ZAP_IB
            /// <summary>
            /// Uses the same routing and meter mode as ZAP_IB but writes no coil. It stores the
            /// value obtained through CekejNaHodnotu.
            /// </summary>
            static void U_ZAP_IB()
            {
                string par = "U_/ZAP_IB";

                ZNastav(3.6, 0.0);
                MUXNastav(Tester.MUX0.Rx1_RS232_TTL, Tester.MUX1.T_RS485, Tester.MUX2.M_VOLNY, Tester.MUX3.M_VOLNY, Tester.MUX4.M_VOLNY, Tester.MUX5.USBA_Rx0, Tester.MUX6.M_RS232, Tester.MUX7.M_VOLNY);  //MUX 0.5.7.7.7.3.7
                DMUXNastav(0, 0, 7, 7, 7, 5, 0, 7);
                MNastav(Tester.MERVST.MicroAmp, 0);

                double val;

                CekejNaHodnotu(par, out val, 3, 200, 600, 3000);
                frm.Uloz_do_table(par, val.ToString(), 3);
            }
            #endregion

            #region KOR_PT1000_PTLAK
            /// <summary>
            /// Calibration step. The three factor slots 7, 13 and 15 are reset to 1.0 and three
            /// readings are taken. Each factor is computed as a constant divided by its reading and
            /// written back. After a commit and reset, the readings are taken again and stored.
            /// </summary>
            static void KOR_PT1000_PTLAK()
            {
                string par = "PT1000_KOR_MIN";

                double koef = 0, koef_up = 0, koef_ut = 0;
                double data, data_up, data_ut;

                NastavKomunikaci();
                // KonfigAnalog(false) writes 261 to the analog configuration and already commits
                // and resets before any factor is touched.
                KonfigAnalog(false);
                Modbus.ZapisRegModbusVilda(usbC0, 1.0, 119, AdrModul, 7, SECTION.Tovarni);
                Modbus.ZapisRegModbusVilda(usbC0, 1.0, 119, AdrModul, 13, SECTION.Tovarni);
                Modbus.ZapisRegModbusVilda(usbC0, 1.0, 119, AdrModul, 15, SECTION.Tovarni);
                // The three 1.0 values are committed by WriteEEPROM and followed by
                // Reset_nacti_koef_MS. The 2000 ms wait comes before the first read.
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true, 2);
                wait.ms(300);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true, 2);
                wait.ms(2000);

                Modbus.CtiRegModbusVilda(usbC0, out data, AdrModul, MspListIndex);
                // Example: data = 0.2 gives koef = 0.192308 / 0.2 = 0.96154. A data of 0 gives
                // infinity, and that value is written as is.
                koef = 0.192308 / data;
                // Each read pairs with a slot: the MspListIndex reading sets slot 7, register 94
                // sets slot 13, and register 96 sets slot 15. Both the MIN and MAX rows get the
                // same factor.
                Modbus.ZapisRegModbusVilda(usbC0, koef, 119, AdrModul, 7, SECTION.Tovarni); // novy korekcni 1.0 a ulozit
                frm.Uloz_do_table(par, koef.ToString(), 5);

                frm.Uloz_do_table("PT1000_KOR_MAX", koef.ToString(), 5);
                par = "PTLAK_KOR_UP_MIN";
                Modbus.CtiRegModbusVilda(usbC0, out data, AdrModul, 94);

                koef_up = 0.333167 / data;
                Modbus.ZapisRegModbusVilda(usbC0, koef_up, 119, AdrModul, 13, SECTION.Tovarni); // novy korekcni 1.0 a ulozit
                frm.Uloz_do_table(par, koef_up.ToString(), 5);

                frm.Uloz_do_table("PTLAK_KOR_UP_MAX", koef_up.ToString(), 5);
                par = "PTLAK_KOR_UT_MIN";
                Modbus.CtiRegModbusVilda(usbC0, out data, AdrModul, 96);

                koef_ut = 0.333333 / data;
                Modbus.ZapisRegModbusVilda(usbC0, koef_ut, 119, AdrModul, 15, SECTION.Tovarni); // novy korekcni 1.0 a ulozit
                frm.Uloz_do_table(par, koef_ut.ToString(), 5);

                frm.Uloz_do_table("PTLAK_KOR_UT_MAX", koef_ut.ToString(), 5);
                // All three factors are written first, then committed together by one WriteEEPROM
                // and one reset.
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true, 2);

                wait.ms(300);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true, 2);


                // After the second reset and the wait, the same three registers are read again.
                // Each reading is stored under both its MIN and MAX row.
                par = "PT1000_MIN";

                wait.ms(2000); // tohle je tady proto protoze miniElcor2 nema minikoeficienty po resetu, kde
                // tlakomer, teplomer datumove OK !!!!
                Modbus.CtiRegModbusVilda(usbC0, out data, AdrModul, MspListIndex);

                frm.Uloz_do_table(par, data.ToString(), 5);

                frm.Uloz_do_table("PT1000_MAX", data.ToString(), 5);
                par = "PTLAK_MIN";
                Modbus.CtiRegModbusVilda(usbC0, out data_up, AdrModul, 94);

                frm.Uloz_do_table(par, data_up.ToString(), 5);

                frm.Uloz_do_table("PTLAK_MAX", data_up.ToString(), 5);
                par = "PTLAK_TEPL_MIN";
                Modbus.CtiRegModbusVilda(usbC0, out data_ut, AdrModul, 96);

                frm.Uloz_do_table(par, data_ut.ToString(), 5);

                frm.Uloz_do_table("PTLAK_TEPL_MAX", data_ut.ToString(), 5);
            }
            #endregion

            #region DEFAULT_PT1000_PTLAK
            /// <summary>
            /// Writes 1.0 to slots 7, 9, 11, 13 and 15, then commits and resets, whereas the
            /// calibration step touches only slots 7, 13 and 15. It records OK whenever all calls
            /// return without an exception, with no read-back.
            /// </summary>
            static void DEFAULT_PT1000_PTLAK()
            {
                string par = "DEFAULT_PT1000_PTLAK";
                NastavKomunikaci();
                KonfigAnalog(false);
                Modbus.ZapisRegModbusVilda(usbC0, 1.0, 119, AdrModul, 7, SECTION.Tovarni); // default nastaveni
                Modbus.ZapisRegModbusVilda(usbC0, 1.0, 119, AdrModul, 9, SECTION.Tovarni); // default nastaveni
                Modbus.ZapisRegModbusVilda(usbC0, 1.0, 119, AdrModul, 11, SECTION.Tovarni); // default nastaveni   
                Modbus.ZapisRegModbusVilda(usbC0, 1.0, 119, AdrModul, 13, SECTION.Tovarni); // default nastaveni
                Modbus.ZapisRegModbusVilda(usbC0, 1.0, 119, AdrModul, 15, SECTION.Tovarni); // default nastaveni
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true, 2);
                wait.ms(300);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true, 2);

                wait.ms(2000); // tohle je tady proto protoze miniElcor2 nema minikoeficienty po resetu, kde
                // tlakomer, teplomer datumove OK !!!!
                frm.Uloz_do_table(par, "OK");
            }
            #endregion

            #region AVCC_1W_DATA1 All2_AVCC_1W_DATA1
            /// <summary>
            /// Writes the AVCC_Puls coil, measures the UBAT point in MicroAmp mode, and stores the
            /// value as both AVCC_MIN and AVCC_MAX. It then sends a four-word request through
            /// SProved and judges the reply.
            /// </summary>
            static void AVCC_1W_DATA1()
            {
                string par = "AVCC_MIN";

                NastavKomunikaci();
                wait.ms(100);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.AVCC_Puls, true, 2);
                MUXNastav(Tester.MUX0.M_VOLNY, Tester.MUX1.M_VOLNY, Tester.MUX2.M_VOLNY, Tester.MUX3.M_VOLNY, Tester.MUX4.M_VOLNY, Tester.MUX5.M_VOLNY, Tester.MUX6.M_RS232, Tester.MUX7.M_UBAT);  //MUX 2.7.7.7.7.7.3
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 5);
                MNastav(Tester.MERVST.MicroAmp, 0);
                double val;
                // MCti runs with no wait after the routing and meter mode change.
                MCti(out val);
                frm.Uloz_do_table(par, val.ToString(), 3);

                frm.Uloz_do_table("AVCC_MAX", val.ToString(), 3);
                par = "1W_DATA1";

                string ok = "ERR";
                MUXNastav(Tester.MUX0.M_VOLNY, Tester.MUX1.M_VOLNY, Tester.MUX2.M_GND_PRVKY, Tester.MUX3.M_GND_PRVKY, Tester.MUX4.M_VOLNY, Tester.MUX5.M_VOLNY, Tester.MUX6.M_RS232, Tester.MUX7.M_VOLNY);  //MUX 2.6.3.8.8.7
                DMUXNastav(0, 0, 6, 6, 0, 0, 0, 0);
                // This request differs from the one used by the current and voltage reads above.
                // Only word 2 of its reply is examined.
                ushort[] odp = { 4, 0x0301, 0x55A0, 0x0500 };
                ushort[] vratil;
                SProved(odp, out vratil);

                // OK needs tester.Status 0, at least three reply words, and a zero high byte in
                // word 2. The length test comes first, so a short reply cannot throw. Example:
                // 0x00C3 gives OK, and 0x12C3 gives ERR.
                if (tester.Status == 0 && vratil.Length > 2 && ((byte)(vratil[2] >> 8)) == 0x00)
                    ok = "OK";
                frm.Uloz_do_table(par, ok);
            }
            #endregion


            /// <summary>
            /// Writes register 44 in the Servisni section: 261 normally, or 0 when nemerit is true.
            /// The write is retried up to five times, 1 s apart, and the fifth failure throws.
            /// </summary>
            static void KonfigAnalog(bool nemerit)
            {
                long reg = 261;
                if(nemerit)
                    reg = 0;
                for(int t = 0; t < 5; t++)
                {
                    if(frm.StopTest)
                        break;

                    try
                    {
                        Modbus.ZapisRegModbus(usbC0, reg, 0x77, AdrModul, 44, 1, SECTION.Servisni, 1);
                    }
                    catch(Exception)
                    {
                        if(t == 4)
                            throw new Exception("MSP na usbC0 nekomunikuje");

                        wait.s(1);
                        continue;
                    }
                    break;
                }

                // The commit and reset run even when StopTest ended the loop before any write
                // succeeded. Each is followed by a 300 ms wait.
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true, 2);
                wait.ms(300);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true, 2);
                wait.ms(300);
            }

            /// <summary>
            /// Writes 4 to register 23, retrying up to five times 300 ms apart, and throws on the
            /// fifth failure with usbC0.Desc in the message. It then waits 5 s between two
            /// DotazStopTest calls, prints the Citac(20, false) result, and returns it.
            /// </summary>
            static double Mer10s_periodu()
            {
                // The NegativeInfinity start value is always replaced by Citac before the return,
                // so it is never returned.
                double citac = double.NegativeInfinity;

                for(int t = 0; t < 5; t++)
                {
                    if(frm.StopTest)
                        break;

                    try
                    {
                        Modbus.ZapisRegModbus(usbC0, 4, 0x77, AdrModul, 23, 1);
                    }
                    catch(Exception)
                    {
                        if(t == 4)
                            throw new Exception("MSP na " + usbC0.Desc + " nekomunikuje");

                        Thread.Sleep(300);
                        continue;
                    }
                    break;
                }

                frm.DotazStopTest();
                wait.ms(5000);
                frm.DotazStopTest();
                citac = Citac(20, false);
                MonitorPrint("\r\nHodnota 10s=" + citac.ToString() + "s");
                return citac;
            }

            /// <summary>
            /// Produces pocet pulses. Each pulse connects MUX2 and MUX3 for mezera_ms / 2 and
            /// releases them for kladna_ms / 2, using integer halves, so 101 gives 50 ms. Example:
            /// pocet 3 with 100 and 100 takes 3 × (50 + 50) = 300 ms.
            /// </summary>
            static void GenerujNfPulsy_DI12(int kladna_ms, int mezera_ms, int pocet)
            {
                for(int i = 0; i < pocet; i++)
                {
                    MUXNastav(Tester.MUX0.Rx1_RS232_TTL, Tester.MUX1.T_RS485, Tester.MUX2.Rx1_fq, Tester.MUX3.Rx1_NF_TTL, Tester.MUX4.M_VOLNY, Tester.MUX5.M_VOLNY, Tester.MUX6.M_VOLNY, Tester.MUX7.M_VOLNY);  //MUX 0.5.4.2.7.7.7.7
                    wait.ms(mezera_ms / 2);
                    MUXNastav(Tester.MUX0.Rx1_RS232_TTL, Tester.MUX1.T_RS485, Tester.MUX2.M_VOLNY, Tester.MUX3.M_VOLNY, Tester.MUX4.M_VOLNY, Tester.MUX5.M_VOLNY, Tester.MUX6.M_VOLNY, Tester.MUX7.M_VOLNY);  //MUX 0.5.7.7.7.7.7.7
                    wait.ms(kladna_ms / 2);
                }
                // Leaves MUX2 and MUX3 released. When pocet is zero or negative, this is the only
                // routing applied.
                MUXNastav(Tester.MUX0.Rx1_RS232_TTL, Tester.MUX1.T_RS485, Tester.MUX2.M_VOLNY, Tester.MUX3.M_VOLNY, Tester.MUX4.M_VOLNY, Tester.MUX5.M_VOLNY, Tester.MUX6.M_VOLNY, Tester.MUX7.M_VOLNY);  //MUX 0.5.7.7.7.7.7.7
            }
        }
    }
}
