using System;
using System.Windows.Forms;
using Telves.Comms.Core.Enums;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        // DMUX_RLY_n: relay n of a DMUX channel, the number DMUXNastav takes (0 = no relay).
        const ushort DMUX_RLY_0 = 0, DMUX_RLY_1 = 1, DMUX_RLY_2 = 2, DMUX_RLY_4 = 4, DMUX_RLY_5 = 5, DMUX_RLY_6 = 6, DMUX_RLY_7 = 7;

        public static partial class elcor3_RS232
        {
            /// <summary>
            /// Calibrates Z1 at 15 V, then measures the supply current and several test point
            /// voltages. Each single reading is stored under both the _MIN and _MAX rows, so the
            /// grid limits judge that one value.
            /// </summary>
            private static void KALIBZ1P_15V()
            {
                string parametr = "KALIBZ1P_15V";
                //nastaveni extzeru                     UREF0   UREF1   ODBOR   VREF    IGEN0   IGEN1   TAUX0   TAUX1
                MUXNastav(MUX0.M_MUX0_GND, MUX1.M_MUX1_UREFEXT0, MUX2.M_MUX2_R_117G_RKAL, MUX3.M_MUX3_VREFEXT, MUX4.M_MUX4_IGENEXT0, MUX5.M_MUX5_IGENEXT1, MUX6.M_MUX6_R_0, MUX7.M_MUX7_TAUXEXT1);
                //nastaveni A-D prevodniku              ZVN  PNA     DIR     ABM     DUT     REXC    TAUX0   TAUX1
                DMUXNastav(DMUX_RLY_7, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0);
                //nastaveni napajeni
                ZNastav(0, 15);
                //nastaveni binarnich linek             RESERVED1 +15V
                BINNastav(BINPIN.B_RESERVED1, true);
                //napajeni merice
                MNastav(MERVST.M_ST_DUTRE, 0);
                //cekani na ustaleni merice
                wait.ms(1000);
                //mereni napeti napajecky
                double val = KalibZ1q(15, 0.2); //elcor3_1 KALIBZ1P_15V
                //vypnuti napajeni
                ZNastav(0, 15);
                // The calibration result is stored only after the supply has been set again. This
                // keeps the grid write out of the time the module is being measured.
                frm.Uloz_do_table(parametr, val.ToString(), 2);
                //................................................................................
                //nastaveni napajeni
                parametr = "I_NJZ_15V_MIN";
                //nastaveni extzeru                     UREF0   UREF1   ODBOR   VREF    IGEN0   IGEN1   TAUX0   TAUX1
                MUXNastav(MUX0.M_MUX0_GND, MUX1.M_MUX1_UREFEXT0, MUX2.M_MUX2_R_117G_RKAL, MUX3.M_MUX3_VREFEXT, MUX4.M_MUX4_IGENEXT0, MUX5.M_MUX5_IGENEXT1, MUX6.M_MUX6_R_0, MUX7.M_MUX7_TAUXEXT1);
                //nastaveni A-D prevodniku              ZVN  PNA     DIR     ABM     DUT     REXC    TAUX0   TAUX1
                DMUXNastav(DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0);
                //napajeni merice
                MNastav(MERVST.M_ST_UGENEXT0, 0);
                // This short pause after switching the meter to UGENEXT0 comes before
                // CekejNaInterval starts polling. Polling then runs until the reading settles or
                // the 3000 ms limit passes.
                wait.ms(100);
                //cekani na ustaleni merice
                CekejNaInterval(parametr, out val, 1, 100, 3000, 500);
                // The same value goes to the MIN and MAX rows, so both limits are checked against
                // one reading.
                frm.Uloz_do_table(parametr, val.ToString(), 2);
                frm.Uloz_do_table("I_NJZ_15V_MAX", val.ToString(), 2);
                //-------------------------------------------------------------------------------
                parametr = "U_TP14_ZAT_15V_MIN";
                //nastaveni extzeru                     UREF0   UREF1   ODBOR   VREF    IGEN0   IGEN1   TAUX0   TAUX1
                MUXNastav(MUX0.M_MUX0_R_0, MUX1.M_MUX1_UREFEXT0, MUX2.M_MUX2_R_117G_RKAL, MUX3.M_MUX3_VREFEXT, MUX4.M_MUX4_R_124, MUX5.M_MUX5_IGENEXT1, MUX6.M_MUX6_R_0, MUX7.M_MUX7_TAUXEXT1);
                //nastaveni A-D prevodniku              ZVN  PNA     DIR     ABM     DUT     REXC    TAUX0   TAUX1
                DMUXNastav(DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_2, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0);
                //nastaveni napajeni
                BINNastav(BINPIN.B_TPREF0, true);
                //napajeni merice
                MNastav(MERVST.M_ST_DUTRE, 0);
                // A 100 ms settle after the relays change is enough here because the meter is
                // already powered. The first power-up above waited 1000 ms.
                wait.ms(100);
                //mereni napeti napajecky
                MCti(out val);
                // Stored as both limits, so one reading passes only if it lies inside the MIN..MAX
                // window.
                frm.Uloz_do_table(parametr, val.ToString(), 2);
                frm.Uloz_do_table("U_TP14_ZAT_15V_MAX", val.ToString(), 2);
                //-------------------------------------------------------------------------------
                parametr = "U_TP10_ZAT_15V_MIN";
                //nastaveni extzeru                     UREF0   UREF1   ODBOR   VREF    IGEN0   IGEN1   TAUX0   TAUX1
                MUXNastav(MUX0.M_MUX0_GND, MUX1.M_MUX1_UREFEXT0, MUX2.M_MUX2_R_117G_RKAL, MUX3.M_MUX3_VREFEXT, MUX4.M_MUX4_IGENEXT0, MUX5.M_MUX5_IGENEXT1, MUX6.M_MUX6_R_0, MUX7.M_MUX7_TAUXEXT1);
                //nastaveni A-D prevodniku              ZVN  PNA     DIR     ABM     DUT     REXC    TAUX0   TAUX1
                DMUXNastav(DMUX_RLY_1, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0);
                //napajeni merice
                MNastav(MERVST.M_ST_DUTRE, 0);
                //cekani na ustaleni merice
                wait.ms(100);
                //mereni napeti napajecky
                MCti(out val);
                // B_TPREF0 is still on from the TP14 step. TP10 is therefore read under the same
                // load condition.
                frm.Uloz_do_table(parametr, val.ToString(), 2);
                // B_TPREF0 is released here, so TP15 and later readings are taken without it.
                frm.Uloz_do_table("U_TP10_ZAT_15V_MAX", val.ToString(), 2);
                //vypnuti bin
                BINNastav(BINPIN.B_TPREF0, false);

                //-------------------------------------------------------------------------------
                parametr = "U_TP15_MIN";
                //nastaveni extzeru                     UREF0   UREF1   ODBOR   VREF    IGEN0   IGEN1   TAUX0   TAUX1
                MUXNastav(MUX0.M_MUX0_R_0, MUX1.M_MUX1_UREFEXT0, MUX2.M_MUX2_R_124, MUX3.M_MUX3_VREFEXT, MUX4.M_MUX4_IGENEXT0, MUX5.M_MUX5_IGENEXT1, MUX6.M_MUX6_R_0, MUX7.M_MUX7_TAUXEXT1);
                //nastaveni A-D prevodniku              ZVN  PNA     DIR     ABM     DUT     REXC    TAUX0   TAUX1
                DMUXNastav(DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_2, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0);
                //napajeni merice
                MNastav(MERVST.M_ST_DUTRE, 0);
                wait.ms(100);
                //mereni napeti napajecky
                MCti(out val);

                // Single reading, stored under both limits as in the steps above.
                frm.Uloz_do_table(parametr, val.ToString(), 2);
                frm.Uloz_do_table("U_TP15_MAX", val.ToString(), 2);
                //-------------------------------------------------------------------------------
                parametr = "U_TP3_OFF_MIN";
                //nastaveni extzeru                     UREF0   UREF1   ODBOR   VREF    IGEN0   IGEN1   TAUX0   TAUX1
                MUXNastav(MUX0.M_MUX0_R_0, MUX1.M_MUX1_UREFEXT0, MUX2.M_MUX2_R_117G_RKAL, MUX3.M_MUX3_VREFEXT, MUX4.M_MUX4_IGENEXT0, MUX5.M_MUX5_R_124, MUX6.M_MUX6_R_0, MUX7.M_MUX7_TAUXEXT1);
                //nastaveni A-D prevodniku              ZVN  PNA     DIR     ABM     DUT     REXC    TAUX0   TAUX1
                DMUXNastav(DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_2, DMUX_RLY_0, DMUX_RLY_0);
                //napajeni merice
                MNastav(MERVST.M_ST_DUTRE, 0);
                wait.ms(100);
                //mereni napeti napajecky
                MCti(out val);

                frm.Uloz_do_table(parametr, val.ToString(), 2);
                // After this row the signals are disconnected before the supply is changed for the
                // Z2-Z4 measurement.
                frm.Uloz_do_table("U_TP3_OFF_MAX", val.ToString(), 2);

                //………………podminkove ukonceni……………………………………………………………
                OdpojSignal();


                //-------------------------------------------------------------------------------
                parametr = "U_Z2_Z4_MIN";
                //nastaveni extzeru                     UREF0   UREF1   ODBOR   VREF    IGEN0   IGEN1   TAUX0   TAUX1
                MUXNastav(MUX0.M_MUX0_R_0, MUX1.M_MUX1_UREFEXT0, MUX2.M_MUX2_R_117G_RKAL, MUX3.M_MUX3_VREFEXT, MUX4.M_MUX4_R_124, MUX5.M_MUX5_IGENEXT1, MUX6.M_MUX6_R_0, MUX7.M_MUX7_TAUXEXT1);
                //nastaveni A-D prevodniku              ZVN  PNA     DIR     ABM     DUT     REXC    TAUX0   TAUX1
                DMUXNastav(DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_1, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0);
                //nastaveni napajeni
                ZNastav(10, 0);
                //nastaveni binarnich linek             D10:B_RESERVED4:D0
                BINNastav(BINPIN.B_RESERVED4, true);
                //napajeni merice
                MNastav(MERVST.M_ST_DUTRE, 0);
                // The supply and B_RESERVED4 were just changed, so the reading waits the same 100
                // ms settle as the other voltage steps.
                wait.ms(100);
                //mereni lini COM428
                MCti(out val);
                frm.Uloz_do_table(parametr, val.ToString(), 2);
                // Stored under both limits as a single reading.
                frm.Uloz_do_table("U_Z2_Z4_MAX", val.ToString(), 2);

                // Leaves routing disconnected so the next test starts from a known relay state.
                OdpojSignal();
            }
            /// <summary>
            /// Loopback test between the two tester channels. It runs RS232 first, then RS485, each
            /// at 9600 and 115200 Bd. The JBZ_* rows pass usbC0 first and the *_JBZ rows reverse
            /// the order, so both directions are checked.
            /// </summary>
            private static void JBZ_RS232_9600Bd()
            {
                string parametr = "JBZ_RS232_9600Bd";
                //nastaveni extzeru                                      TPREF0  UREF1   ODBOR           IGEN0   IGEN1   TAUX0   TAUX1
                MUXNastav(MUX0.M_MUX0_COM92, MUX1.M_MUX1_UREFEXT0, MUX2.M_MUX2_R_117G_RKAL, MUX3.M_MUX3_VREFEXT, MUX4.M_MUX4_IGENEXT0, MUX5.M_MUX5_COM41, MUX6.M_MUX6_TAUXEXT0, MUX7.M_MUX7_TAUXEXT1);
                //nastaveni A-D prevodniku                               ZVN          PNA       DIR               ABM     DUT   REXC    TAUX0   TAUX1
                DMUXNastav(DMUX_RLY_6, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_2, DMUX_RLY_0, DMUX_RLY_0);
                //nastaveni napajeni
                ZNastav(3.3, 5);
                //nastaveni binarnich linek                              D10:RESERVED1:D0
                BINNastav(BINPIN.B_RESERVED1, true);
                BINNastav(BINPIN.BIN5, true);
                //otevreni komunikace
                usbC0.Open_Desc("PPZ148C0", 9600);
                // Both channels must run at the same baud rate, or the loopback fails.
                usbC1.Open_Desc("PPZ148C1", 9600);
                // DTR is set false on every RS232 block and true on every RS485 block. Keep this
                // pairing when adding another rate.
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);
                // Waits one second after opening before any traffic is exchanged.
                wait.ms(1000);
                frm.Uloz_do_table(parametr, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");
                #region Linka COM_232_115200Bd
                //otevreni komunikace
                parametr = "JBZ_RS232_115200Bd";
                // The channels are reopened at the new rate without being closed first. The relay
                // routing is left unchanged from the 9600 Bd step.
                usbC0.Open_Desc("PPZ148C0", 115200);
                usbC1.Open_Desc("PPZ148C1", 115200);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);
                wait.ms(1000);
                frm.Uloz_do_table(parametr, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");
                #endregion


                #region Linka COM_485_9600Bd
                //nastaveni extzeru                                      TPREF0  UREF1   ODBOR           IGEN0   IGEN1   TAUX0   TAUX1
                parametr = "JBZ_RS485_9600Bd";
                // MUX4 moves to COM4A and the DUT and REXC relays move to 5, which changes the
                // path from RS232 to RS485.
                MUXNastav(MUX0.M_MUX0_COM92, MUX1.M_MUX1_UREFEXT0, MUX2.M_MUX2_R_117G_RKAL, MUX3.M_MUX3_VREFEXT, MUX4.M_MUX4_COM4A, MUX5.M_MUX5_COM41, MUX6.M_MUX6_TAUXEXT0, MUX7.M_MUX7_TAUXEXT1);
                //nastaveni A-D prevodniku                               ZVN      PNA     DIR     ABM     DUT     REXC    TAUX0   TAUX1
                DMUXNastav(DMUX_RLY_6, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_5, DMUX_RLY_5, DMUX_RLY_0, DMUX_RLY_0);
                //cekani na ustaleni merice
                wait.ms(1000);

                usbC0.Open_Desc("PPZ148C0", 9600);
                usbC1.Open_Desc("PPZ148C1", 9600);
                usbC0.SetDtr(true);
                usbC1.SetDtr(true);
                wait.ms(1000);
                // Same direction as the RS232 step, now over the RS485 routing.
                frm.Uloz_do_table(parametr, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");
                #endregion


                #region Linka COM_485_115200Bd
                //otevreni komunikace
                parametr = "JBZ_RS485_115200Bd";
                usbC0.Open_Desc("PPZ148C0", 115200);
                usbC1.Open_Desc("PPZ148C1", 115200);
                usbC0.SetDtr(true);
                usbC1.SetDtr(true);
                wait.ms(1000);
                frm.Uloz_do_table(parametr, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");
                #endregion

                //nastaveni extzeru                                      TPREF0  UREF1   ODBOR           IGEN0   IGEN1   TAUX0   TAUX1
                parametr = "RS232_JBZ_9600Bd";
                // Routing for the opposite direction: MUX1 carries COM92, and PNA is switched to
                // 6.
                MUXNastav(MUX0.M_MUX0_R_0, MUX1.M_MUX1_COM92, MUX2.M_MUX2_R_117G_RKAL, MUX3.M_MUX3_VREFEXT, MUX4.M_MUX4_COM42, MUX5.M_MUX5_IGENEXT1, MUX6.M_MUX6_TAUXEXT0, MUX7.M_MUX7_TAUXEXT1);
                //nastaveni A-D prevodniku                               ZVN          PNA       DIR       ABM     DUT     REXC    TAUX0   TAUX1
                DMUXNastav(DMUX_RLY_6, DMUX_RLY_6, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_1, DMUX_RLY_5, DMUX_RLY_0, DMUX_RLY_0);
                //cekani na ustaleni merice
                wait.ms(1000);

                usbC0.Open_Desc("PPZ148C0", 9600);
                usbC1.Open_Desc("PPZ148C1", 9600);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);
                wait.ms(1000);
                // The arguments are reversed compared with the JBZ_* rows, so usbC1 leads this
                // exchange.
                frm.Uloz_do_table(parametr, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");

                //otevreni komunikace
                parametr = "RS232_JBZ_115200Bd";
                // Extra settle before the rate change. It is kept in the same position in the
                // RS485 block below.
                wait.ms(1000);

                usbC0.Open_Desc("PPZ148C0", 115200);
                usbC1.Open_Desc("PPZ148C1", 115200);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);
                wait.ms(1000);
                frm.Uloz_do_table(parametr, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");

                //nastaveni extzeru                                      TPREF0  UREF1   ODBOR           IGEN0   IGEN1   TAUX0   TAUX1
                parametr = "RS485_JBZ_9600Bd";
                // RS485 routing for the reversed direction, with MUX1 set to COM45 and MUX4 set to
                // COM4A.
                MUXNastav(MUX0.M_MUX0_R_0, MUX1.M_MUX1_COM45, MUX2.M_MUX2_R_117G_RKAL, MUX3.M_MUX3_VREFEXT, MUX4.M_MUX4_COM4A, MUX5.M_MUX5_COM41, MUX6.M_MUX6_TAUXEXT0, MUX7.M_MUX7_TAUXEXT1);
                //nastaveni A-D prevodniku                               ZVN          PNA     DIR     ABM     DUT     REXC    TAUX0   TAUX1
                DMUXNastav(DMUX_RLY_6, DMUX_RLY_6, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_5, DMUX_RLY_5, DMUX_RLY_0, DMUX_RLY_0);
                //cekani na ustaleni merice
                wait.ms(1000);

                usbC0.Open_Desc("PPZ148C0", 9600);
                usbC1.Open_Desc("PPZ148C1", 9600);
                usbC0.SetDtr(true);
                usbC1.SetDtr(true);
                wait.ms(1000);
                // Same reversed argument order as the RS232_JBZ rows.
                frm.Uloz_do_table(parametr, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");

                //otevreni komunikace
                parametr = "RS485_JBZ_115200Bd";
                wait.ms(1000);

                usbC0.Open_Desc("PPZ148C0", 115200);
                usbC1.Open_Desc("PPZ148C1", 115200);
                usbC0.SetDtr(true);
                usbC1.SetDtr(true);
                wait.ms(1000);
                frm.Uloz_do_table(parametr, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");

                //………………podminkove ukonceni……………………………………………………………
                OdpojSignal();




            }
            /// <summary>
            /// Pulse measurement on TP18. The module is powered first, then the routing is switched
            /// to feed the pulses to the tester counter, and the result is read through a separate
            /// route.
            /// </summary>
            private static void PULZ_TP18_MIN()
            {
                string parametr = "PULZ_TP18_MIN";
                double val = 0;
                MUXNastav(MUX0.M_MUX0_R_0, MUX1.M_MUX1_UREFEXT0, MUX2.M_MUX2_R_117G_RKAL, MUX3.M_MUX3_COM45, MUX4.M_MUX4_IGENEXT0, MUX5.M_MUX5_IGENEXT1, MUX6.M_MUX6_TAUXEXT0, MUX7.M_MUX7_TAUXEXT1);
                DMUXNastav(DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0);
                ZNastav(3.3, 5);
                BINNastav(BINPIN.B_RESERVED1, true);
                //vypnutí UART pro mereni tester
                BINNastav(BINPIN.BIN5, true);
                //cekani na ustaleni
                wait.ms(500);

                //nastavení pro čtení měřičky
                MUXNastav(MUX0.M_MUX0_COM41, MUX1.M_MUX1_UREFEXT0, MUX2.M_MUX2_R_117G_RKAL, MUX3.M_MUX3_COM45, MUX4.M_MUX4_IGENEXT0, MUX5.M_MUX5_IGENEXT1, MUX6.M_MUX6_TAUXEXT0, MUX7.M_MUX7_TAUXEXT1);
                DMUXNastav(DMUX_RLY_6, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0);
                //cekani na ustaleni
                wait.ms(500);
                // Counting starts only after the routing has settled for 500 ms, so relay
                // switching does not add pulses.
                tester.TStart(true);
                //kouknu jestli ma tester chybu uvnitr testeru
                ChybaTester();
                //nastavení pro čtení měřičky
                MUXNastav(MUX0.M_MUX0_COM4, MUX1.M_MUX1_UREFEXT0, MUX2.M_MUX2_R_117G_RKAL, MUX3.M_MUX3_COM45, MUX4.M_MUX4_IGENEXT0, MUX5.M_MUX5_IGENEXT1, MUX6.M_MUX6_TAUXEXT0, MUX7.M_MUX7_TAUXEXT1);
                // Routing is changed again after the tester has started, to read the count through
                // COM4.
                DMUXNastav(DMUX_RLY_6, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_0);
                //cekani na ustaleni
                wait.ms(100);
                //nacteni hodnoty z testeru
                val = tester.TCti();

                // Stored with 3 rather than 2, like the other pulse and current rows. The same
                // value is written to both limits.
                frm.Uloz_do_table(parametr, val.ToString(), 3);
                frm.Uloz_do_table("PULZ_TP18_MAX", val.ToString(), 3);
                OdpojSignal();
            }


            #region EEPROM 232-485
            /// <summary>
            /// Device address byte and start offset of the module info block. WR, RD and
            /// KONT_VYR_CISLA all use these two fields, so they always stay in agreement.
            /// </summary>
            private static byte EEPROM_I2C_address = 0xA4;
            private static byte EEPROM_ADDR_T_MODULE_INFO = 0;


            /// <summary>
            /// Writes module info built from the serial number in txtVyrC and the PCB version.
            /// Convert.ToUInt32 throws on empty, non-numeric or out-of-range text. That happens
            /// after the relays are set, so an exception leaves the routing switched.
            /// </summary>
            private static void EEPROM_232_485_WR()
            {
                string parametr = "EEPROM_232_485_WR";
                EEPROM.WRITE_M24C01 jbzInf = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MODULE_INFO_232_485);
                byte[] data = new byte[jbzInf.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.M_MUX0_COM4, MUX1.M_MUX1_UREFEXT0, MUX2.M_MUX2_I2C_SCL, MUX3.M_MUX3_COM45, MUX4.M_MUX4_IGENEXT0, MUX5.M_MUX5_IGENEXT1, MUX6.M_MUX6_INNONC, MUX7.M_MUX7_TAUXEXT1);
                DMUXNastav(DMUX_RLY_6, DMUX_RLY_0, DMUX_RLY_6, DMUX_RLY_4, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_6, DMUX_RLY_0);
                ZNastav(3.3, 0);
                BINNastav(BINPIN.BIN5, true);
                wait.ms(1000);


                jbzInf.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                jbzInf.moduleInfo.PCBver = HeliosVER_DPS();
                //vygenerovani dat
                data = jbzInf.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, data, 4);
                // OK is recorded without reading anything back. Verification happens only in
                // EEPROM_232_485_RD.
                frm.Uloz_do_table(parametr, "OK");
                OdpojSignal();
            }

            private static void EEPROM_232_485_RD()
            {
                string parametr = "EEPROM_232_485_RD";

                // Rebuilds the expected block from the same inputs as WR, so RD matches only if
                // txtVyrC and HeliosVER_DPS have not changed since the write.
                EEPROM.WRITE_M24C01 jbzInf = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MODULE_INFO_232_485);
                EEPROM.WRITE_M24C01 jbzInfCopy = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MODULE_INFO_232_485);
                byte[] data = new byte[jbzInfCopy.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.M_MUX0_COM4, MUX1.M_MUX1_UREFEXT0, MUX2.M_MUX2_I2C_SCL, MUX3.M_MUX3_COM45, MUX4.M_MUX4_IGENEXT0, MUX5.M_MUX5_IGENEXT1, MUX6.M_MUX6_INNONC, MUX7.M_MUX7_TAUXEXT1);
                DMUXNastav(DMUX_RLY_6, DMUX_RLY_0, DMUX_RLY_6, DMUX_RLY_4, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_6, DMUX_RLY_0);
                ZNastav(3.3, 0);
                BINNastav(BINPIN.BIN5, true);
                wait.ms(1000);

                jbzInf.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                jbzInf.moduleInfo.PCBver = HeliosVER_DPS();

                // Reads exactly GetStructSize bytes, the size that Serialize produced for the
                // write.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref data, jbzInfCopy.moduleInfo.GetStructSize(), 4);
                jbzInfCopy.moduleInfo.Deserialize(data);
                // The whole block is compared through IsEqual, not only the serial number.
                frm.Uloz_do_table(parametr, jbzInf.IsEqual(jbzInfCopy) ? "OK" : "ERR");

                OdpojSignal();
            }

            /// <summary>
            /// Reads the block back and compares only the serial number with txtVyrC. A mismatch
            /// throws, which ends the run after the ERR has been recorded.
            /// </summary>
            private static void KONT_VYR_CISLA()
            {
                string parametr = "KONT_VYR_CISLA";
                EEPROM.WRITE_M24C01 jbzInf = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MODULE_INFO_232_485);
                byte[] data = new byte[jbzInf.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.M_MUX0_COM4, MUX1.M_MUX1_UREFEXT0, MUX2.M_MUX2_I2C_SCL, MUX3.M_MUX3_COM45, MUX4.M_MUX4_IGENEXT0, MUX5.M_MUX5_IGENEXT1, MUX6.M_MUX6_INNONC, MUX7.M_MUX7_TAUXEXT1);
                DMUXNastav(DMUX_RLY_6, DMUX_RLY_0, DMUX_RLY_6, DMUX_RLY_4, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_6, DMUX_RLY_0);
                ZNastav(3.3, 0);
                BINNastav(BINPIN.BIN5, true);
                wait.ms(1000);

                //rozparsovani dat
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref data, data.Length, 4);

                jbzInf.moduleInfo.Deserialize(data);
                frm.Uloz_do_table(parametr, jbzInf.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text) ? "OK" : "ERR");
                // Stav reads back the result just stored, so the exception follows the grid
                // verdict.
                if (!Stav(parametr))
                    throw new Exception("Špatně zapsané výrobní číslo");

                OdpojSignal();
            }
            #endregion
        }
    }
}
