/*
 * Routes the tester's multiplexers, binary outputs and supply for serial-link checks on the board,
 * and records each check as "OK" or "ERR" in the results table under its parameter name. Each
 * method sets baud, DTR and routing first, then runs Testy.TestKomunikace and turns a true result
 * into "OK". Later checks in a method reuse the routing set by the earlier ones.
 */
using System;
using System.Windows.Forms;
using PELMELIO;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class K3
        {
            //######################################################################
            //######################################################################
            static void COM_DIO1234()
            {
                // The four checks share the binary, multiplexer and supply setup made here.
                // Between checks only the sixth DMUXNastav argument changes, taking the values 4,
                // 5, 6 and 7.
                string misto = "COM_DIO1";
                Testy.BINNastav(0);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 4, 2, 0);
                Testy.MUXNastav(Tester.MUX0.ZADAN, Tester.MUX1.ZADAN, Tester.MUX2.ZADAN, Tester.MUX3.ZADAN, Tester.MUX4.PPZ156_P4_ON, Tester.MUX5.PPZ156_P5_ON, Tester.MUX6.VZAL, Tester.MUX7.ZADAN);//COM3,P4,P5
                Testy.ZNastav(14, 4);
                // The same port, usbC1, is passed as both arguments with a limit of 300, unlike
                // the two-port checks further down.
                frm.Uloz_do_table(misto, Testy.TestKomunikace(Testy.usbC1, Testy.usbC1, 300).Equals(true) ? "OK" : "ERR");

                misto = "COM_DIO2";
                Testy.DMUXNastav(0, 0, 0, 0, 1, 5, 2, 0);
                frm.Uloz_do_table(misto, Testy.TestKomunikace(Testy.usbC1, Testy.usbC1, 300).Equals(true) ? "OK" : "ERR");

                misto = "COM_DIO3";
                Testy.DMUXNastav(0, 0, 0, 0, 1, 6, 2, 0);
                frm.Uloz_do_table(misto, Testy.TestKomunikace(Testy.usbC1, Testy.usbC1, 300).Equals(true) ? "OK" : "ERR");

                misto = "COM_DIO4";
                Testy.DMUXNastav(0, 0, 0, 0, 1, 7, 2, 0);
                frm.Uloz_do_table(misto, Testy.TestKomunikace(Testy.usbC1, Testy.usbC1, 300).Equals(true) ? "OK" : "ERR");
            }
            //######################################################################
            static void COM_232_485()
            {
                string misto = "COM_232_485";
                // Both ports are set to 57600 baud before routing. Only usbC1 gets DTR here,
                // whereas COM_485_P2_P0 raises it on both ports.
                Testy.usbC0.SetBaud(57600);
                Testy.usbC1.SetBaud(57600);
                Testy.usbC1.SetDtr(true);
                Testy.BINNastav(160);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MUXNastav(Tester.MUX0.J12_1, Tester.MUX1.J12_1, Tester.MUX2.ZADAN, Tester.MUX3.ZADAN, Tester.MUX4.J12_5, Tester.MUX5.J12_6, Tester.MUX6.VZAL, Tester.MUX7.ZADAN);
                Testy.ZNastav(14, 0);

                // One routing serves both directions. The first call passes usbC0 then usbC1, the
                // second swaps them, and each result is stored under its own name.
                frm.Uloz_do_table(misto, Testy.TestKomunikace(Testy.usbC0, Testy.usbC1, 100).Equals(true) ? "OK" : "ERR");
                misto = "COM_485_232";
                frm.Uloz_do_table(misto, Testy.TestKomunikace(Testy.usbC1, Testy.usbC0, 100).Equals(true) ? "OK" : "ERR");
            }            
            //######################################################################
            static void COM_485_P2_P0()
            {
                string misto = "COM_485_P2";
                Testy.usbC0.SetBaud(57600);
                Testy.usbC0.SetDtr(true);
                Testy.usbC1.SetBaud(57600);
                Testy.usbC1.SetDtr(true);
                Testy.BINNastav(160);
                // Differs from COM_232_485 in this DMUX setting and in routing MUX0 to J12_3. The
                // two calls below use the same swapped argument order.
                Testy.DMUXNastav(1, 1, 0, 0, 0, 0, 0, 7);
                Testy.MUXNastav(Tester.MUX0.J12_3, Tester.MUX1.J12_1, Tester.MUX2.ZADAN, Tester.MUX3.ZADAN, Tester.MUX4.J12_5, Tester.MUX5.J12_6, Tester.MUX6.VZAL, Tester.MUX7.ZADAN);
                Testy.ZNastav(14, 0);

                frm.Uloz_do_table(misto, Testy.TestKomunikace(Testy.usbC0, Testy.usbC1, 100).Equals(true) ? "OK" : "ERR");
                misto = "COM_485_P0";
                frm.Uloz_do_table(misto, Testy.TestKomunikace(Testy.usbC1, Testy.usbC0, 100).Equals(true) ? "OK" : "ERR");
            }            
        }
    }
}
