/*
 * Measures resistances R4, R1-6 and R7 and checks the serial link between the usbC0 and usbC1
 * adapters in both directions, storing each result in the form's table. Each routine first routes
 * the tester with MUXNastav and DMUXNastav, then sets the supply (ZNastav), binary outputs
 * (BINNastav) and meter mode (MNastav), waits for the readings to settle, and only then reads. R4
 * and R1_6 take two readings in sequence and store their ratio. Every resistance result is written
 * under both its _MIN and _MAX names with the same value.
 */
namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class miniElcor_d_UART
        {
            #region      PARAMETRY

            /// <summary>
            /// Takes two readings in a fixed order: first in MereniVysokeR mode into U6, then in
            /// MereniNap mode into Is. The order matters because the meter mode is switched between
            /// the two reads, and each read follows a 300 ms settle.
            /// </summary>
            private static void R4()
            {
                //******************  3     R4_    **********
                string name = "R4_MIN";
                double Is = 0;
                double U6 = 0; //U6 nemusi byt
                //-----------------------

                MUXNastav(Tester.MUX0.OdpojVse, Tester.MUX1.OdpojVse, Tester.MUX2.VYDAC3, Tester.MUX3.OdpojVse,
                                                       Tester.MUX4.OdpojVse, Tester.MUX5.OdpojVse, Tester.MUX6.KanalBAT, Tester.MUX7.OdpojVse);

                DMUXNastav((ushort)0, (ushort)0, (ushort)1, (ushort)0,// nebude nutne testovat
                           (ushort)0, (ushort)0, (ushort)2, (ushort)0);
                MNastav(Tester.MERVST.MereniVysokeR, 0);
                ZNastav(0, 8);
                BINNastav((ushort)18);
                wait.ms(300);//testovano ze muze byt 200ms

                MCti(out U6); // bez MCti(out name,out U6); jaksi v del nestiha povolit MonitorPrint;
                MNastav(Tester.MERVST.MereniNap, 0);
                wait.ms(300);//testovano ze muze byt 200ms

                MCti(out Is);//napeti   
                // Worked example: a voltage reading of 1.2 divided by a first reading of 0.4
                // stores 3.
                Is = (Is / U6);//proud

                // The same number goes into both the lower-limit and upper-limit rows, so one
                // measurement is checked against both bounds in the table.
                frm.Uloz_do_table(name, Is.ToString(), 3);
                frm.Uloz_do_table("R4_MAX", Is.ToString(), 3);
            }

            /// <summary>
            /// Same two-reading ratio as R4, but with different MUX, DMUX and BIN settings. Here
            /// the supply and binary outputs are set before the meter is switched to MereniVysokeR.
            /// </summary>
            private static void R1_6()
            {
                //******************  5   odp senzoru NE   **********
                string name = "R1-6_MIN";
                double Is = 0;
                double U6 = 0; //U6 nemusi byt
                //-----------------------

                MUXNastav(Tester.MUX0.OdpojVse, Tester.MUX1.VZALOHA3V, Tester.MUX2.OdpojVse, Tester.MUX3.VYDAC3,
                                                       Tester.MUX4.OdpojVse, Tester.MUX5.OdpojVse, Tester.MUX6.OdpojVse, Tester.MUX7.OdpojVse);

                DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)1,// nebude nutne testovat
                           (ushort)0, (ushort)0, (ushort)0, (ushort)0);

                ZNastav(0, 8);
                BINNastav((ushort)34);

                MNastav(Tester.MERVST.MereniVysokeR, 0);
                wait.ms(300); //testovano ze muze byt 200ms

                MCti(out U6); // bez MCti(out name,out U6); jaksi v del nestiha povolit MonitorPrint;
                MNastav(Tester.MERVST.MereniNap, 0);
                wait.ms(300); //testovano ze muze byt 200ms

                MCti(out Is);//napeti   
                Is = (Is / U6);//proud

                frm.Uloz_do_table(name, Is.ToString(), 3);
                frm.Uloz_do_table("R1-6_MAX", Is.ToString(), 3);
            }

            /// <summary>
            /// Unlike R4 and R1_6, the binary outputs and supply are cleared before routing. A
            /// single value comes from CekejNaInterval in MereniMaleR mode rather than from two
            /// reads.
            /// </summary>
            private static void R7()
            {
                //******************  7    **********
                string name = "R7_MIN";
                double Is = 0;
                //-----------------------

                BINNastav((ushort)0);
                ZNastav(0, 0);
                MUXNastav(Tester.MUX0.OdpojVse, Tester.MUX1.OdpojVse, Tester.MUX2.OdpojVse, Tester.MUX3.VYDAC3,
                                                       Tester.MUX4.OdpojVse, Tester.MUX5.OdpojVse, Tester.MUX6.VZALOHA7V, Tester.MUX7.OdpojVse);
                DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)0,
                           (ushort)0, (ushort)0, (ushort)0, (ushort)0);


                MNastav(Tester.MERVST.MereniMaleR, 0);
                CekejNaInterval(out Is, 340, 345, 100, 5000);
                // The returned value is shifted down by 15 before storing, so 342 is stored as 327
                // under both R7 names.
                Is -= 15; //posunuti v tabulce    

                frm.Uloz_do_table(name, Is.ToString(), 3);
                frm.Uloz_do_table("R7_MAX", Is.ToString(), 3);
            }

            /// <summary>
            /// Powers the board at ZNastav(3.3, 3.3) and waits 300 ms. It then runs TestKomunikace
            /// twice with the adapters swapped, so each direction gets its own OK/ERR row.
            /// </summary>
            private static void KOM_TP10_TP4_TP5_TP9()
            {
                //******************  8     **********
                string name="KOM_TP10_TP4";

                BINNastav((ushort)0);
              
                MUXNastav(Tester.MUX0.ProudovaSmycka5, Tester.MUX1.Mer_UKL, Tester.MUX2.OdpojVse, Tester.MUX3.OdpojVse,
                                                   Tester.MUX4.ProudovaSmycka5, Tester.MUX5.Mer_UKL, Tester.MUX6.OdpojVse, Tester.MUX7.DO3VelkeI);
                DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)0,
                           (ushort)0, (ushort)0, (ushort)0, (ushort)0); // nebude nutne testovat

                MNastav(Tester.MERVST.MereniNap, 0);//20130122 pridano kvuli provoz dovoleno
                ZNastav(3.3, 3.3);
                wait.ms(300);

                frm.Uloz_do_table(name, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                name = "KOM_TP5_TP9";
                // The second call reverses sender and receiver, so a link that works only one way
                // fails one of the two rows.
                frm.Uloz_do_table(name, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");
            }
            #endregion
        }
    }
}
