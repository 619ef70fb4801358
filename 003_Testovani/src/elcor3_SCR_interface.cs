using System;
using System.Collections.Concurrent;
using System.Windows.Forms;
using HANDLE = System.UInt32;
using PPZ_ID_HANDLE = System.UInt32;

using Tester;

namespace Testovani
{
    static partial class Testy
    {
        /// <summary>
        /// definice funkci pro plosny spoj Elcor3v5 - SCR_interface
        /// </summary>
        public static partial class elcor3_SCR_interface
        {
            /// <summary>
            /// Funkce zkratuje kondenzatory -test zda se da vybit
            /// </summary>
            private static void SC_DISCHARGE_MIN()
            {
                // SC_DISCHARGE_MIN and SC_DISCHARGE_MAX are both filled from the one reading taken
                // below, so a single value is checked against both limits.
                string nazevTestu = "SC_DISCHARGE_MIN";

                // The meter is routed to the capacitor node with the sources off, so the reading
                // shows the voltage decaying as the capacitors discharge.
                MUXNastav(MUX0.H, MUX1.H, MUX2.H, MUX3.KVP, MUX4.H, MUX5.rDEL, MUX6.ALFA, MUX7.H);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0);
                MNastav(MERVST.USS, 0);
                ZNastav(0, 0);
                wait.ms(200);

                double vyslednaHodnota;
                // Waits up to 20000 ms, polling every 100 ms, for the reading to fall into the
                // expected window; whatever value it ends on is the one stored.
                CekejNaInterval(nazevTestu, out vyslednaHodnota, 2, 100, 20000, 0);
                frm.Uloz_do_table(nazevTestu, vyslednaHodnota.ToString(), 2);
                frm.Uloz_do_table("SC_DISCHARGE_MAX", vyslednaHodnota.ToString(), 2);
                // Leaves the fixture neutral so the next test starts with nothing connected.
                OdpojSignal();
            }

            /// <summary>
            /// nacte asynch. zpravu(tuto dekoduju) a synch. zpravu (tuto commander vyhodnoti), pokud odblokovan) z modulu 
            /// </summary>
            private static void SynchAsynch(out bool synch, out bool asynch)
            {
                // Both outputs start false, so any early exit (status never clears, error bit set,
                // empty message) reports no message.
                synch = false;
                asynch = false;

                Int64 status = 0;
                Byte[] regPole_synch = new Byte[2];

                // Service write access must be unlocked with the password register before the
                // test-mode and board-off coils will be accepted.
                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, (Int32)regCPU.heslo, MODBUS.SECTION.Servisni, 3);
                wait.ms(500);

                // Test mode is switched on before the board is turned off; the pauses give the
                // module time to act on each coil.
                MODBUS.Modbus.FSCoilModbus(usbC0, (Byte)AdrModul, MODBUS.CA.ZapVypTestMod, true, 3);
                wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (Byte)AdrModul, MODBUS.CA.Deska_Off, true, 3);
                wait.ms(500);

                // Up to 7 polls, each about 1.5 s, wait for bit 9 (communication busy) in the
                // status register to clear.
                for (Int32 pEE = 0; pEE < 7; pEE++)    //cekej na ukonceni komunikace master-SW a SCR-HW    **1DSP-cca 250msec; 1ms/7=142msec
                {
                    MODBUS.Modbus.CtiRegModbus(usbC0, out status, (Byte)AdrModul, (UInt16)regCPU.status, 1, 1);
                    wait.ms(500);
                    if ((status & 0x200) == 0)
                    {
                        // Only once communication is idle is the asynchronous measurement
                        // triggered; the 2 s pause lets the module exchange it with the SCR
                        // hardware.
                        MODBUS.Modbus.FSCoilModbus(usbC0, (Byte)AdrModul, MODBUS.CA.SCR_ODMER, true, 1);    //Asynchr. zprava
                        wait.ms(2000);

                        // Up to 7 polls wait for bit 8 (ready) to be set, and then check that error
                        // bit 2 is clear.
                        for (Int32 pEE1 = 0; pEE1 < 7; pEE1++)   //cekej na ukonceni komunikace master-SW a SCR-HW    **2DSP-cca 1,5sec; 2sec/7=285msec
                        {
                            MODBUS.Modbus.CtiRegModbus(usbC0, out status, (Byte)AdrModul, (UInt16)regCPU.status, 1, 1);
                            wait.ms(500);
                            // Only bit 2 is tested for an error, although the register layout
                            // gives error bits 0 to 4.
                            if ((status & 0x100) != 0)
                            {
                                if ((status & 0x4) == 0)   //Ready je 1 a  Error je 0 => neni chyba
                                {
                                    // synch is set as soon as the status is clean, even when the
                                    // message register later reads 0.
                                    synch = true;
                                    MODBUS.Modbus.CtiRegModbus(usbC0, out regPole_synch, (Byte)AdrModul, regCPU.asyncMsg, 1, false, 1);
                                    wait.ms(500);
                                    // A nonzero first byte of the asynchronous message register
                                    // counts as a received message.
                                    if (regPole_synch[0] != 0)
                                    {
                                        asynch = true;
                                        break;
                                    }//end if (regPole_synch[0] != 0)
                                }
                            }//endif ((status & 0x100) != 0)
                            wait.ms(1000);
                        }//end for v2
                        // Returns after the inner loop whether or not a message arrived, so the
                        // measurement is triggered at most once.
                        return;
                    }//end if ((status & 0x200) == 0)
                    wait.ms(1000);
                }//end for
            }//end SynchAsynch
            
            /// <summary>
            /// Register numbers of the module CPU used with the Modbus calls above.
            /// </summary>
            private struct regCPU
            {
                public const Byte ver_sw = 1;
                public const Byte ver_hw = 0;
                public const Byte vyr_c = 2;
                public const UInt16 heslo = 190;
                /// <summary>
                /// Bit layout: bits 0 to 4 are error 1 to 5, bit 8 is ready, bit 9 is communication
                /// busy.
                /// </summary>
                public const Byte status = 198;                 //zde je pro okruh asynch z modulu: bit0..4-err1-5, bit8-ready, bit9-com
                public const UInt16 asyncMsg = 256;             //registr asynchro zpravy na ktery se dotazuji

            }//end struct regCPU
        }//end elcor3_SCR_interface
    }
}
