/*
 * Runs the two communication checks for d_komunikace_RS232A. One routing and supply setup is made,
 * then data goes from usbC0 to usbC1 and back again, and each result is written to the result
 * table as OK or ERR.
 */
using System.IO.Ports;
using System.Windows.Forms;
using FTD2XX_NET;
using FTChipID;
using Ciselniky;
using Tester;


namespace Testovani
{
    //Tester PPZ148
    internal static partial class Testy
    {
        public static partial class d_komunikace_RS232A
        {
            //---------------------------------------------------------------------------------------
            private static void KOM_TTL_232()
            //---------------------------------------------------------------------------------------
            {
                string param = "KOM_TTL_232";
                MUXNastav(MUX0.TXD, MUX1.RST, MUX2.X, MUX3.X, MUX4.TXD, MUX5.RST, MUX6.X, MUX7.R); //TTL RXD - RS232 TXD
                MNastav(MERVST.CYKL, 0);
                ZNastav(7.2, 3.3);
                // TestKomunikace gets the sending port first; its bool result becomes the stored
                // text.
                frm.Uloz_do_table(param, TestKomunikace(usbC0, usbC1) ? "OK" : "ERR");

                param = "KOM_232_TTL";
                // The reverse direction reuses the routing and settings made above; nothing is
                // reset between the two transfers.
                frm.Uloz_do_table(param, TestKomunikace(usbC1, usbC0) ? "OK" : "ERR");
            }
            //---------------------------------------------------------------------------------------
        } //public static partial class d_komunikace_RS232A
        //---------------------------------------------------------------------------------------
    } //internal static partial class Testy
    //--------------------
}
