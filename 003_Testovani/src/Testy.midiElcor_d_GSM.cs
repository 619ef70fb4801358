/*
 * Runs tester checks on one board and writes each reading or pass/fail result into the form's
 * result table through frm.Uloz_do_table. Each test follows the same pattern. It sets the tester's
 * switching through BINNastav, DMUXNastav, MUXNastav, MNastav and ZNastav, then waits for or
 * checks a reading, then stores it under one or more parameter names. The tests share the tester's
 * switching state and the usbC0 port, so a test inherits whatever the previous one left set unless
 * it overrides it.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Ciselniky;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class midiElcor_d_GSM
        {
            #region test IZM_UZM

            /// <summary>
            /// Stores three readings in one pass: IZM0, then IZM1, then UZM. BINNastav(0x04) and
            /// the DMUX setting stay in place for all three steps. Between steps only the measuring
            /// range and MUX3 change, and ZNastav changes before the UZM step.
            /// </summary>
            static void IZM_UZM()
            {
                string namerene = "IZM0_MIN";
                double mereno = 0;


                BINNastav((ushort)0x04);
                DMUXNastav((ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x01, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00);
                MUXNastav(Tester.MUX0.MUX0_VOLNY, Tester.MUX1.MUX1_VOLNY, Tester.MUX2.MUX2_VOLNY, Tester.MUX3.MUX3_IZM, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_LA, Tester.MUX7.MUX7_VOLNY);
                MNastav(Tester.MERVST.R1, 0);
                ZNastav(0.0, 4.0);
                // The averaged reading goes under both the _MIN and the _MAX name, so both table
                // rows hold the same number.
                CekejNaIntervalPrumerMin(namerene, out mereno, 3, 200, 5000, 1000);
                frm.Uloz_do_table(namerene, mereno.ToString(), 3);
                frm.Uloz_do_table("IZM0_MAX", mereno.ToString(), 3);

                namerene = "IZM1_MIN";
                // ZNastav is not called again here, so the IZM1 reading runs with the 0.0 and 4.0
                // values set for IZM0. Only the range changes to R3 and MUX3 changes to IZM1.
                MNastav(Tester.MERVST.R3, 0);
                MUXNastav(Tester.MUX0.MUX0_VOLNY, Tester.MUX1.MUX1_VOLNY, Tester.MUX2.MUX2_VOLNY, Tester.MUX3.MUX3_IZM1, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_LA, Tester.MUX7.MUX7_VOLNY);
                CekejNaIntervalPrumerMin(namerene, out mereno, 3, 200, 5000, 1000);
                frm.Uloz_do_table(namerene, mereno.ToString(), 3);
                frm.Uloz_do_table("IZM1_MAX", mereno.ToString(), 3);

                namerene = "UZM_MIN";
                // MUX3 goes back to IZM while the range switches to R2 and ZNastav switches to
                // 10.0 for the voltage reading.
                MUXNastav(Tester.MUX0.MUX0_VOLNY, Tester.MUX1.MUX1_VOLNY, Tester.MUX2.MUX2_VOLNY, Tester.MUX3.MUX3_IZM, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_LA, Tester.MUX7.MUX7_VOLNY);
                MNastav(Tester.MERVST.R2, 0);
                ZNastav(0.0, 10.0);
                CekejNaIntervalPrumerMin(namerene, out mereno, 3, 200, 5000, 1000);
                // BINNastav is reset to 0x00 after the last reading and before the values are
                // stored, so the next test starts from that setting.
                BINNastav((ushort)0x00);
                frm.Uloz_do_table(namerene, mereno.ToString(), 3);
                frm.Uloz_do_table("UZM_MAX", mereno.ToString(), 3);
            }

            #endregion

            #region test I1W_U1W

            /// <summary>
            /// Stores an averaged I1W reading first. It then keeps the same BIN, DMUX and MUX
            /// settings and changes the range to R2 and ZNastav to 11.5 for U1W.
            /// </summary>
            static void I1W_U1W()
            {
                string namerene = "I1W";
                double mereno = 0;

                BINNastav((ushort)0x02);
                DMUXNastav((ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x02, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00);
                MUXNastav(Tester.MUX0.MUX0_VOLNY, Tester.MUX1.MUX1_VOLNY, Tester.MUX2.MUX2_VOLNY, Tester.MUX3.MUX3_IZM, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_LA, Tester.MUX7.MUX7_VOLNY);
                MNastav(Tester.MERVST.R1, 0);
                ZNastav(0.0, 1.0);
                // A fixed 5000 pause runs before averaging begins, in addition to the wait done
                // inside CekejNaIntervalPrumer.
                wait.ms(5000);
                CekejNaIntervalPrumer(namerene, out mereno, 0.0000001, 3, 200, 5000, 1000);
                frm.Uloz_do_table(namerene, mereno.ToString(), 3);

                namerene = "U1W_MIN";
                MNastav(Tester.MERVST.R2, 0);
                ZNastav(0.0, 11.5);
                // Only one U1W value is taken, and it is written to both U1W_MIN and U1W_MAX.
                CekejNaIntervalPrumerMin(namerene, out mereno, 3, 200, 5000, 1000);
                BINNastav((ushort)0x00);
                frm.Uloz_do_table(namerene, mereno.ToString(), 3);
                frm.Uloz_do_table("U1W_MAX", mereno.ToString(), 3);
            }

            #endregion

            #region test ON_MODEM

            /// <summary>
            /// A pass/fail check with two steps, one for each MUX2 position. chyba0 counts how many
            /// of the two CekejNaInterval calls return false. The result is stored as OK only when
            /// that count stays at zero.
            /// </summary>
            static void ON_MODEM()
            {
                string namerene = "ON_MODEM";
                double mereno = 0;
                int chyba0 = 0;

                ZNastav(3.6, 2.8);
                BINNastav((ushort)0x01);
                DMUXNastav((ushort)0x00, (ushort)0x00, (ushort)0x01, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00);
                MNastav(Tester.MERVST.R2, 0);
                MUXNastav(Tester.MUX0.MUX0_VOLNY, Tester.MUX1.MUX1_VOLNY, Tester.MUX2.MUX2_MOD, Tester.MUX3.MUX3_IZM, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_LA, Tester.MUX7.MUX7_VOLNY);
                // With MUX2_MOD the reading must fall between -0.2 and 0.8; a false return adds 1
                // to chyba0.
                if (!CekejNaInterval(out mereno, -0.2, 0.8, 200, 4000)) chyba0 += 1;
                MUXNastav(Tester.MUX0.MUX0_VOLNY, Tester.MUX1.MUX1_VOLNY, Tester.MUX2.MUX2_ONMOD, Tester.MUX3.MUX3_IZM, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_LA, Tester.MUX7.MUX7_VOLNY);
                // With MUX2_ONMOD the reading must fall between 2.4 and 5.0. Both checks always
                // run, so chyba0 ends at 0, 1 or 2.
                if (!CekejNaInterval(out mereno, 2.4, 5.0, 200, 4000)) chyba0 += 1;
                BINNastav((ushort)0x00);
                // Both failures and a single failure give the same ERR text; the measured values
                // themselves are not stored.
                frm.Uloz_do_table(namerene, chyba0.Equals(0) ? "OK" : "ERR", 3);
            }

            #endregion

            #region test COM rxd/txd

            /// <summary>
            /// The four COM tests share the same power and BIN setup. They differ only in the MUX1
            /// selection and the first two DMUX arguments. Each stores OK or ERR from
            /// TestKomunikace, which uses usbC0 as both of its port arguments.
            /// </summary>
            static void COM_RXD_MOD()
            {
                string namerene = "COM_RXD_MOD";

                ZNastav(3.6, 2.8);
                BINNastav((ushort)0x01);
                MUXNastav(Tester.MUX0.MUX0_KOMUN, Tester.MUX1.MUX1_KOMUN, Tester.MUX2.MUX2_VOLNY, Tester.MUX3.MUX3_VOLNY, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_LA, Tester.MUX7.MUX7_VOLNY);                
                DMUXNastav((ushort)0x00, (ushort)0x01, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00);
                frm.Uloz_do_table(namerene, TestKomunikace(usbC0, usbC0, 50) ? "OK" : "ERR");
                BINNastav((ushort)0x00);
            }

            /// <summary>
            /// Same as COM_RXD_MOD, except MUX1 is set to MODKOMUN and the second DMUX argument is
            /// 0x02.
            /// </summary>
            static void COM_RXD_TXD_MOD()
            {
                string namerene = "COM_RXD_TXD_MOD";

                ZNastav(3.6, 2.8);
                BINNastav((ushort)0x01);
                MUXNastav(Tester.MUX0.MUX0_KOMUN, Tester.MUX1.MUX1_MODKOMUN, Tester.MUX2.MUX2_VOLNY, Tester.MUX3.MUX3_VOLNY, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_LA, Tester.MUX7.MUX7_VOLNY);
                DMUXNastav((ushort)0x00, (ushort)0x02, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00);
                frm.Uloz_do_table(namerene, TestKomunikace(usbC0, usbC0, 50) ? "OK" : "ERR");
                BINNastav((ushort)0x00);
            }

            /// <summary>
            /// Uses MUX1_KOMUN like COM_RXD_MOD, but the second DMUX argument is 0x03.
            /// </summary>
            static void COM_RXD_M_TXD_M()
            {
                string namerene = "COM_RXD_M_TXD_M";

                ZNastav(3.6, 2.8);
                BINNastav((ushort)0x01);
                MUXNastav(Tester.MUX0.MUX0_KOMUN, Tester.MUX1.MUX1_KOMUN, Tester.MUX2.MUX2_VOLNY, Tester.MUX3.MUX3_VOLNY, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_LA, Tester.MUX7.MUX7_VOLNY);
                DMUXNastav((ushort)0x00, (ushort)0x03, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00);
                frm.Uloz_do_table(namerene, TestKomunikace(usbC0, usbC0, 50) ? "OK" : "ERR");
                BINNastav((ushort)0x00);
            }

            /// <summary>
            /// Uses MUX1_MODKOMUN, and is the only variant whose first DMUX argument is non-zero
            /// (0x01 together with 0x01).
            /// </summary>
            static void COM_RXD_M_SER_TXD()
            {
                string namerene = "COM_RXD_M_SER_TXD";

                ZNastav(3.6, 2.8);
                BINNastav((ushort)0x01);
                MUXNastav(Tester.MUX0.MUX0_KOMUN, Tester.MUX1.MUX1_MODKOMUN, Tester.MUX2.MUX2_VOLNY, Tester.MUX3.MUX3_VOLNY, Tester.MUX4.MUX4_VOLNY, Tester.MUX5.MUX5_VOLNY, Tester.MUX6.MUX6_LA, Tester.MUX7.MUX7_VOLNY);
                DMUXNastav((ushort)0x01, (ushort)0x01, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00, (ushort)0x00);
                // TestKomunikace runs before BINNastav(0x00), so if it throws, the BIN setting
                // stays at 0x01.
                frm.Uloz_do_table(namerene, TestKomunikace(usbC0, usbC0, 50) ? "OK" : "ERR");
                BINNastav((ushort)0x00);
            }

            #endregion
        }
    }
}
