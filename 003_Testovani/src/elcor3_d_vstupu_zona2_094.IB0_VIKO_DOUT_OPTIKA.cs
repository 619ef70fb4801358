/*
 * Six test routines each start with OdpojSignal and VybijKondyVCC, set the supply with ZNastav,
 * run a series of measurement steps and end with OdpojSignal. A measurement step sets the routing
 * with MUXNastav and DMUXNastav, sometimes changes a BINPIN output, calls MNastav, waits, reads a
 * value with MCti and writes it through frm.Uloz_do_table. Most steps store their one reading
 * under both a _MIN and a _MAX key. The routines share the objects frm, usbC0, usbC1 and tester,
 * and the static import of BINPIN lets pins be written bare, as in VST_ZAT or OTV.
 */
using System.Windows.Forms;
using Ciselniky;
using ModbusPPZ;
using ParametryPPZi;
using System.Dynamic;
using Tester;
using static Tester.BINPIN;

namespace Testovani
{
    static partial class Testy
    {
        static public partial class elcor3_d_vstupu_zona2_094
        {

            /// <summary>
            /// Reads T1, P1 and P2 in two states, then both RS485 lines and U_R12_Q2, checks
            /// communication between usbC0 and usbC1 in both directions, and stores a value read
            /// from tester. No step resets BIN6, IB0_RS, BIN_RS_BT or the DTR lines, so later steps
            /// run with whatever earlier steps set, and the order of steps must be kept when
            /// inserting new ones.
            /// </summary>
            static void IB0_CIDLA()
            {
                string jmenoMer = "T1_OFF_MIN";
                OdpojSignal();
                VybijKondyVCC();
                MUXNastav(MUX0.X6, MUX1.X2, MUX2.X6, MUX3.X6, MUX4.X6, MUX5.X6, MUX6.X3, MUX7.X6);
                DMUXNastav(0, Konst.INHIBIT, 0, 0, 0, 0, Konst.INHIBIT, 0, ADDR.Konf); 

                // The supply is set with ZNastav(3.3, 0) and Zapni_VCC_PWDN before any reading.
                // The first reading then waits 100 ms and another 500 ms after MNastav, which is
                // longer than the 100 ms used by the steps that follow.
                ZNastav(3.3, 0);
                Zapni_VCC_PWDN();
                wait.ms(100);
                MNastav(MERVST.VDC, 0);
                wait.ms(500);
                double vysl;

                MCti(out vysl);
                // One reading fills both keys. The third argument is 2 for readings taken after
                // MNastav with MERVST.VDC or VAC, and 1 for the MERVST.IDC readings and for the
                // tester value.
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("T1_OFF_MAX", vysl.ToString(), 2);

                jmenoMer = "P1_OFF_MIN";
                MUXNastav(MUX0.X6, MUX1.X2, MUX2.X6, MUX3.X6, MUX4.X6, MUX5.X6, MUX6.X3, MUX7.X6);
                DMUXNastav(0, Konst.INHIBIT, 0, 0, 0, 0, 5, 0, ADDR.Konf);
                MNastav(MERVST.VDC, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("P1_OFF_MAX", vysl.ToString(), 2);

                jmenoMer = "P2_OFF_MIN";
                MUXNastav(MUX0.X6, MUX1.X2, MUX2.X3, MUX3.X6, MUX4.X6, MUX5.X6, MUX6.X6, MUX7.X6);
                DMUXNastav(0, Konst.INHIBIT, Konst.INHIBIT, 0, 0, 0, 0, 0, ADDR.Konf);
                MNastav(MERVST.VDC, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("P2_OFF_MAX", vysl.ToString(), 2);

                jmenoMer = "T1_ON_MIN";
                MUXNastav(MUX0.X6, MUX1.X2, MUX2.X6, MUX3.X6, MUX4.X6, MUX5.X6, MUX6.X3, MUX7.X6);
                DMUXNastav(0, Konst.INHIBIT, 0, 0, 0, 0, Konst.INHIBIT, 0, ADDR.Konf);

                // Driving BIN6 false is the only change between the OFF group above and the ON
                // group below. The T1, P1 and P2 ON steps repeat the MUX and DMUX settings of
                // their OFF steps exactly; for example, T1 uses MUX1.X2 and MUX6.X3 with DMUX
                // slots two and seven inhibited both times.
                BINNastav(BINPIN.BIN6, false, ADDR.Konf);
                MNastav(MERVST.VDC, 0);
                // The wait here is 500 ms, as for the first reading of the routine. The P1 and P2
                // ON readings that follow wait only 100 ms.
                wait.ms(500);

                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("T1_ON_MAX", vysl.ToString(), 2);

                jmenoMer = "P1_ON_MIN";
                MUXNastav(MUX0.X6, MUX1.X2, MUX2.X6, MUX3.X6, MUX4.X6, MUX5.X6, MUX6.X3, MUX7.X6);
                DMUXNastav(0, Konst.INHIBIT, 0, 0, 0, 0, 5, 0, ADDR.Konf);
                MNastav(MERVST.VDC, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("P1_ON_MAX", vysl.ToString(), 2);
                
                jmenoMer = "P2_ON_MIN";
                MUXNastav(MUX0.X6, MUX1.X2, MUX2.X3, MUX3.X6, MUX4.X6, MUX5.X6, MUX6.X6, MUX7.X6);
                DMUXNastav(0, Konst.INHIBIT, Konst.INHIBIT, 0, 0, 0, 0, 0, ADDR.Konf);
                MNastav(MERVST.VDC, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("P2_ON_MAX", vysl.ToString(), 2);

                // Neither RS485 reading calls MNastav, so the last call before them was with
                // MERVST.VDC. Only the routing changes: MUX4.X3 for the plus line and MUX5.X3 for
                // the minus line.
                jmenoMer = "IB0_RS485plus_OFF_MIN";
                MUXNastav(MUX0.X6, MUX1.X2, MUX2.X6, MUX3.X6, MUX4.X3, MUX5.X6, MUX6.X6, MUX7.X6);
                DMUXNastav(0, Konst.INHIBIT, 0, 0, Konst.INHIBIT, 0, 0, 0, ADDR.Konf);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("IB0_RS485plus_OFF_MAX", vysl.ToString(), 2);

                jmenoMer = "IB0_RS485minus_OFF_MIN";
                MUXNastav(MUX0.X6, MUX1.X2, MUX2.X6, MUX3.X6, MUX4.X6, MUX5.X3, MUX6.X6, MUX7.X6);
                DMUXNastav(0, Konst.INHIBIT, 0, 0, 0, 6, 0, 0, ADDR.Konf);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("IB0_RS485minus_OFF_MAX", vysl.ToString(), 2);

                jmenoMer = "U_R12_Q2_MIN";
                MUXNastav(MUX0.X6, MUX1.X6, MUX2.X2, MUX3.X3, MUX4.X6, MUX5.X6, MUX6.X6, MUX7.X6);
                DMUXNastav(0, 0, Konst.INHIBIT, 1, 0, 0, 0, 0, ADDR.Konf);
                // IB0_RS is set true before U_R12_Q2 is read, and BIN_RS_BT is driven false after
                // the reading is stored. Neither output is changed again in this routine, so the
                // communication tests below run with both left this way.
                BINNastav(IB0_RS, true, ADDR.Konf);
                wait.ms(200);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("U_R12_Q2_MAX", vysl.ToString(), 2);
                BINNastav(BIN_RS_BT, false, ADDR.Konf);

                jmenoMer = "KOM_CIDLO1_RS232_38400";
                // DTR is set to opposite levels on the two ports and swapped for the reverse
                // direction. TestKomunikace gets usbC1 first and usbC0 second here, and the ports
                // reversed below. Its bool result is stored as the text OK or ERR, and no number
                // is kept.
                BINNastav(OT1_39kHz_DATA, false, ADDR.Konf);
                usbC0.SetDtr(false);
                usbC1.SetDtr(true);
                MUXNastav(MUX0.X6, MUX1.X5, MUX2.X6, MUX3.X6, MUX4.X4, MUX5.X7, MUX6.X6, MUX7.X6);
                DMUXNastav(0, 6, 0, 0, Konst.INHIBIT, 6, 0, 0, ADDR.Konf);
                wait.ms(200);
                frm.Uloz_do_table(jmenoMer, (TestKomunikace(usbC1, usbC0, 50)) ? "OK" : "ERR");
                jmenoMer = "KOM_RS232_CIDLO1_38400";
                usbC0.SetDtr(true);
                usbC1.SetDtr(false);
                // The reverse direction uses MUX0.X4 with DMUX slot one at 2, instead of MUX1.X5
                // with slot two at 6. MUX4.X4, MUX5.X7 and their DMUX slots stay the same for both
                // directions.
                MUXNastav(MUX0.X4, MUX1.X6, MUX2.X6, MUX3.X6, MUX4.X4, MUX5.X7, MUX6.X6, MUX7.X6);
                DMUXNastav(2, 0, 0, 0, Konst.INHIBIT, 6, 0, 0, ADDR.Konf);
                wait.ms(200);
                frm.Uloz_do_table(jmenoMer, (TestKomunikace(usbC0, usbC1, 50)) ? "OK" : "ERR");

                jmenoMer = "TIME_485_IB0_MIN";
                MUXNastav(MUX0.X0, MUX1.X6, MUX2.X6, MUX3.X7, MUX4.X6, MUX5.X6, MUX6.X6, MUX7.X6);
                DMUXNastav(2, 0, 0, 6, 0, 0, 0, 0, ADDR.Konf);

                // tester.TStart(true) and ChybaTester run before the routing change. MUX0 then
                // switches from X0 to X1 and back to X0 with the same DMUX settings, and after 500
                // ms tester.TCti gives the value stored in az under both TIME keys.
                tester.TStart(true);
                ChybaTester();

                MUXNastav(MUX0.X1, MUX1.X6, MUX2.X6, MUX3.X7, MUX4.X6, MUX5.X6, MUX6.X6, MUX7.X6);
                DMUXNastav(2, 0, 0, 6, 0, 0, 0, 0, ADDR.Konf);
                MUXNastav(MUX0.X0, MUX1.X6, MUX2.X6, MUX3.X7, MUX4.X6, MUX5.X6, MUX6.X6, MUX7.X6);
                DMUXNastav(2, 0, 0, 6, 0, 0, 0, 0, ADDR.Konf);
                wait.ms(500);
                double az;
                az = tester.TCti();
                frm.Uloz_do_table(jmenoMer, az.ToString(),1);
                frm.Uloz_do_table("TIME_485_IB0_MAX", az.ToString(),1);
                OdpojSignal();
            }

            /// <summary>
            /// Reads one point twice. The first reading uses MUX0.X6 with DMUX slot one at 0; the
            /// second uses MUX0.X0 with slot one at 1 and slot seven at 3. MUX4.X3 and MUX6.X2 stay
            /// the same for both.
            /// </summary>
            static void VIKO()
            {
                string jmenoMer = "U_VIKO_OFF_MIN";

                OdpojSignal();
                VybijKondyVCC();
                MUXNastav(MUX0.X6, MUX1.X6, MUX2.X6, MUX3.X6, MUX4.X3, MUX5.X6, MUX6.X2, MUX7.X6);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0, ADDR.Konf);
                // The supply starts the same way as in IB0_CIDLA: ZNastav(3.3, 0), Zapni_VCC_PWDN
                // and 100 ms, then MNastav and 500 ms before the first reading.
                ZNastav(3.3, 0);
                Zapni_VCC_PWDN();
                wait.ms(100);
                MNastav(MERVST.VDC, 0);
                wait.ms(500);

                double vysl;

                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("U_VIKO_OFF_MAX", vysl.ToString(), 2);

                jmenoMer = "U_VIKO_ON_MIN";

                MUXNastav(MUX0.X0, MUX1.X6, MUX2.X6, MUX3.X6, MUX4.X3, MUX5.X6, MUX6.X2, MUX7.X6);
                DMUXNastav(1, 0, 0, 0, 1, 0, 3, 0, ADDR.Konf);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("U_VIKO_ON_MAX", vysl.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Runs with ZNastav(0, 15) and does not call Zapni_VCC_PWDN. It takes one value
            /// through CekejNaInterval with MERVST.IDC, then one MERVST.VDC reading routed through
            /// MUX2.X3, MUX6.X2 and DMUX slot three at 5 on ADDR.IO0.
            /// </summary>
            static void DOUT_NAP_15V()
            {
                string jmenoMer = "I_VYSTUP_KLID_15V_MIN";

                OdpojSignal();
                VybijKondyVCC();
                ZNastav(0, 15);
                BINNastav(VST_ZAT, true, ADDR.IO0);
                MNastav(MERVST.IDC, 0);
                wait.ms(100);

                double vysl;
                // The value comes from CekejNaInterval, called with the measurement name and the
                // numbers 1, 100, 5000 and 500, rather than from a single MCti call. Whatever it
                // leaves in vysl is stored under both current keys.
                CekejNaInterval(jmenoMer, out vysl, 1, 100, 5000, 500);

                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 1);
                frm.Uloz_do_table("I_VYSTUP_KLID_15V_MAX", vysl.ToString(), 1);

                jmenoMer = "U_TP47_15V_MIN";
                MUXNastav(MUX0.X6, MUX1.X6, MUX2.X3, MUX3.X6, MUX4.X6, MUX5.X6, MUX6.X2, MUX7.X6);
                DMUXNastav(0, 0, 5, 0, 0, 0, 0, 0, ADDR.IO0);
                MNastav(MERVST.VDC, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("U_TP47_15V_MAX", vysl.ToString(), 2);
                
                OdpojSignal();
            }
            /// <summary>
            /// Stores the value returned by KalibZ1q, then sets VST_ZAT true and takes voltage and
            /// current readings at several points under ZNastav(0, 5).
            /// </summary>
            static void DOUT_NAP_5V()
            {
                string jmenoMer = "KALIBZ1P_5V";

                OdpojSignal();
                VybijKondyVCC();
                MUXNastav(MUX0.X6, MUX1.X6, MUX2.X6, MUX3.X6, MUX4.X3, MUX5.X6, MUX6.X2, MUX7.X6);
                DMUXNastav(0, 0, 0, 0, 5, 0, 0, 0, ADDR.Konf);
                ZNastav(0, 5);
                MNastav(MERVST.VDC, 0);
                wait.ms(1000);
                // KalibZ1q(5, 0.2) runs after a 1000 ms wait, and its result is stored only under
                // KALIBZ1P_5V, with no _MAX key. ZNastav(0, 5) is then called again with the same
                // values before the next steps.
                double vysl = KalibZ1q(5, 0.2);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                ZNastav(0, 5);

                jmenoMer = "U_TP47_5V_MIN";
                // DMUXEnable is called with false for both ADDR.Konf and ADDR.IO0 before the
                // routing is set up again on ADDR.IO0. The calibration step above made its DMUX
                // settings on ADDR.Konf.
                DMUXEnable(ADDR.Konf, false);
                DMUXEnable(ADDR.IO0, false);
                BINNastav(VST_ZAT, true, ADDR.IO0);
                MUXNastav(MUX0.X6, MUX1.X6, MUX2.X3, MUX3.X6, MUX4.X6, MUX5.X6, MUX6.X2, MUX7.X6);
                DMUXNastav(0, 0, 5, 0, 0, 0, 0, 0, ADDR.IO0);
                MNastav(MERVST.VDC, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("U_TP47_5V_MAX", vysl.ToString(), 2);
                jmenoMer = "I_ZAT_VST1_2_MIN";
                // Only VST_1 and the MNastav mode change here; the routing stays as in the
                // previous step, and the reading is stored under the current keys.
                BINNastav(VST_1, true, ADDR.IO0);
                MNastav(MERVST.IDC, 0);
                wait.ms(200);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 1);
                frm.Uloz_do_table("I_ZAT_VST1_2_MAX", vysl.ToString(), 1);

                // These three steps keep VST_1 and VST_ZAT set and move the reading point through
                // MUX4.X3, MUX2.X3 and MUX0.X3, each with DMUX slot five at 6.
                jmenoMer = "U_TP48_ZAT_MIN";
                MUXNastav(MUX0.X6, MUX1.X6, MUX2.X6, MUX3.X6, MUX4.X3, MUX5.X6, MUX6.X2, MUX7.X6);
                DMUXNastav(0, 0, 0, 0, 6, 0, 0, 0, ADDR.IO0);
                MNastav(MERVST.VDC, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("U_TP48_ZAT_MAX", vysl.ToString(), 2);

                jmenoMer = "U_TP47_ZAT_MIN";
                MUXNastav(MUX0.X6, MUX1.X6, MUX2.X3, MUX3.X6, MUX4.X6, MUX5.X6, MUX6.X2, MUX7.X6);
                DMUXNastav(0, 0, 5, 0, 6, 0, 0, 0, ADDR.IO0);
                MNastav(MERVST.VDC, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("U_TP47_ZAT_MAX", vysl.ToString(), 2);

                jmenoMer = "U_TP50_ZAT_MIN";
                MUXNastav(MUX0.X3, MUX1.X6, MUX2.X6, MUX3.X6, MUX4.X6, MUX5.X6, MUX6.X2, MUX7.X6);
                DMUXNastav(2, 0, 0, 0, 6, 0, 0, 0, ADDR.IO0);
                MNastav(MERVST.VDC, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("U_TP50_ZAT_MAX", vysl.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Sets VST_ZAT true on both ADDR.Konf and ADDR.IO0 and BIN5 true on ADDR.IO0 under
            /// ZNastav(3.3, 10), then reads DOUT1 and DOUT2 points in different states. Every DMUX
            /// setting in this routine goes to ADDR.IO0.
            /// </summary>
            static void DOUT()
            {
                string jmenoMer = "DOUT1_U_TP45_OFF_MIN";

                OdpojSignal();
                VybijKondyVCC();
                ZNastav(3.3, 10);
                BINNastav(VST_ZAT, true, ADDR.Konf);
                BINNastav(VST_ZAT, true, ADDR.IO0);
                BINNastav(BINPIN.BIN5, true, ADDR.IO0);
                // Before the first reading, MUX1 toggles X1, X0, X1, X0 with 100 ms pauses: first
                // with DMUX slot two inhibited, then with it at 5. After a final 200 ms the
                // reading is taken with MUX1.X0, with no wait between MNastav and MCti.
                MUXNastav(MUX0.X6, MUX1.X1, MUX2.X6, MUX3.X6, MUX4.X3, MUX5.X6, MUX6.X2, MUX7.X6);
                DMUXNastav(0, Konst.INHIBIT, 0, 0, Konst.INHIBIT, 0, 0, 0, ADDR.IO0);
                wait.ms(100);
                MUXNastav(MUX0.X6, MUX1.X0, MUX2.X6, MUX3.X6, MUX4.X3, MUX5.X6, MUX6.X2, MUX7.X6);
                DMUXNastav(0, Konst.INHIBIT, 0, 0, Konst.INHIBIT, 0, 0, 0, ADDR.IO0);
                wait.ms(100);
                MUXNastav(MUX0.X6, MUX1.X1, MUX2.X6, MUX3.X6, MUX4.X3, MUX5.X6, MUX6.X2, MUX7.X6);
                DMUXNastav(0, 5, 0, 0, Konst.INHIBIT, 0, 0, 0, ADDR.IO0);
                wait.ms(100);
                MUXNastav(MUX0.X6, MUX1.X0, MUX2.X6, MUX3.X6, MUX4.X3, MUX5.X6, MUX6.X2, MUX7.X6);
                DMUXNastav(0, 5, 0, 0, Konst.INHIBIT, 0, 0, 0, ADDR.IO0);
                wait.ms(200);
                MNastav(MERVST.VDC, 0);
                double vysl;
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("DOUT1_U_TP45_OFF_MAX", vysl.ToString(), 2);
                jmenoMer = "DOUT1_U_TP45_ON_MIN";
                // The ON reading goes back to MUX1.X1 with DMUX slot two inhibited, the same
                // routing as the first setting of the toggle sequence above.
                MUXNastav(MUX0.X6, MUX1.X1, MUX2.X6, MUX3.X6, MUX4.X3, MUX5.X6, MUX6.X2, MUX7.X6);
                DMUXNastav(0, Konst.INHIBIT, 0, 0, Konst.INHIBIT, 0, 0, 0, ADDR.IO0);
                MNastav(MERVST.VDC, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("DOUT1_U_TP45_ON_MAX", vysl.ToString(), 2);
                
                jmenoMer = "DOUT2_U_TP74_OFF_MIN";	
						        // The TP74 point is routed through MUX0.X3 with DMUX slot one at 6
						        // and slot four at 3. MUX1 stays at X1 with slot two inhibited.
						        MUXNastav(MUX0.X3, MUX1.X1, MUX2.X6, MUX3.X6, MUX4.X6, MUX5.X6, MUX6.X2, MUX7.X6);
                DMUXNastav(6, Konst.INHIBIT, 0, 3, 0, 0, 0, 0, ADDR.IO0);	
MNastav(MERVST.VDC, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("DOUT2_U_TP74_OFF_MAX", vysl.ToString(), 2);

                jmenoMer = "DOUT2_U_TP44_OFF_MIN";
// The TP44 OFF and ON steps differ only in MUX1: X0 for OFF and X1 for ON, with DMUX slots two and
// five both at 5. In the OFF step the 100 ms wait comes before MNastav, not between MNastav and
// MCti.
MUXNastav(MUX0.X6, MUX1.X0, MUX2.X6, MUX3.X6, MUX4.X3, MUX5.X6, MUX6.X2, MUX7.X6);
            DMUXNastav(0, 5, 0, 0, 5, 0, 0, 0, ADDR.IO0);
                wait.ms(100);
                MNastav(MERVST.VDC, 0);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("DOUT2_U_TP44_OFF_MAX", vysl.ToString(), 2);
                jmenoMer = "DOUT2_U_TP44_ON_MIN";
                MUXNastav(MUX0.X6, MUX1.X1, MUX2.X6, MUX3.X6, MUX4.X3, MUX5.X6, MUX6.X2, MUX7.X6);
            DMUXNastav(0, 5, 0, 0, 5, 0, 0, 0, ADDR.IO0);

			    MNastav(MERVST.VDC, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("DOUT2_U_TP44_ON_MAX", vysl.ToString(), 2);

                jmenoMer = "DOUT1_U_TP74_OFF_MIN";												
				// Uses the same TP74 point as the DOUT2 step, MUX0.X3 with DMUX slot one at 6.
				// Here slot two is at 5 instead of inhibited, and slot four is at 0 instead of 3.
				MUXNastav(MUX0.X3, MUX1.X1, MUX2.X6, MUX3.X6, MUX4.X6, MUX5.X6, MUX6.X2, MUX7.X6);
                DMUXNastav(6, 5, 0, 0, 0, 0, 0, 0, ADDR.IO0);				
MNastav(MERVST.VDC, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("DOUT1_U_TP74_OFF_MAX", vysl.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Reads TP111 in three states built up in order: after the supply starts, after OTV is
            /// driven false, and after ZAT_DOUT is also set true. It then takes two MERVST.VAC
            /// readings for Q8 and Q7, and two LED readings that differ only in DMUX slot two, at 2
            /// or 3.
            /// </summary>
            static void OPTIKA()
            {
                string jmenoMer = "U_TP111_OFF_MIN";

                OdpojSignal();
                VybijKondyVCC();
                ZNastav(3.3, 0);
                Zapni_VCC_PWDN();
                wait.ms(100);
                MUXNastav(MUX0.X6, MUX1.X6, MUX2.X6, MUX3.X6, MUX4.X3, MUX5.X6, MUX6.X2, MUX7.X6);
                DMUXNastav(0, 0, 0, 0, 6, 0, 0, 0, ADDR.Konf);
                // The first reading follows MNastav with no wait. Its only delay is the 100 ms
                // after Zapni_VCC_PWDN, which comes before the routing is set.
                MNastav(MERVST.VDC, 0);
                double vysl;
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("U_TP111_OFF_MAX", vysl.ToString(), 2);

                jmenoMer = "U_TP111_ON_MIN";
                // Changing OTV is the only change from the OFF reading: there is no MNastav call
                // and the routing stays the same, with 500 ms before the read.
                BINNastav(OTV, false, ADDR.Konf);
                wait.ms(500);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("U_TP111_ON_MAX", vysl.ToString(), 2);
                jmenoMer = "U_TP111_ON_ZAT_MIN";

                BINNastav(ZAT_DOUT, true, ADDR.Konf);
				MNastav(MERVST.VDC, 0);
                wait.ms(500);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("U_TP111_ON_ZAT_MAX", vysl.ToString(), 2);

                jmenoMer = "U_Q8_MIN";
				// The Q8 and Q7 readings both use MUX0.X2 with DMUX slot one at 3 and slot five at
				// 6. Q8 goes through MUX2.X5 with slot three at 4, and Q7 through MUX3.X5 with
				// slot four at 1.
				MUXNastav(MUX0.X2, MUX1.X6, MUX2.X5, MUX3.X6, MUX4.X6, MUX5.X6, MUX6.X6, MUX7.X6);
                DMUXNastav(3, 0, 4, 0, 6, 0, 0, 0, ADDR.Konf);	
				MNastav(MERVST.VAC, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("U_Q8_MAX", vysl.ToString(), 2);
                jmenoMer = "U_Q7_MIN";
                MUXNastav(MUX0.X2, MUX1.X6, MUX2.X6, MUX3.X5, MUX4.X6, MUX5.X6, MUX6.X6, MUX7.X6);
                DMUXNastav(3, 0, 0, 1, 6, 0, 0, 0, ADDR.Konf);	
				MNastav(MERVST.VAC, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("U_Q7_MAX", vysl.ToString(), 2);

                jmenoMer = "U_LED1_OUT_KLID_MIN";
                MUXNastav(MUX0.X6, MUX1.X3, MUX2.X6, MUX3.X6, MUX4.X6, MUX5.X6, MUX6.X2, MUX7.X6);
                DMUXNastav(0, 2, 0, 0, 0, 0, 0, 0, ADDR.Konf);
                MNastav(MERVST.VDC, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("U_LED1_OUT_KLID_MAX", vysl.ToString(), 2);

                jmenoMer = "U_LED2_OUT_KLID_MIN";
                MUXNastav(MUX0.X6, MUX1.X3, MUX2.X6, MUX3.X6, MUX4.X6, MUX5.X6, MUX6.X2, MUX7.X6);
                DMUXNastav(0, 3, 0, 0, 0, 0, 0, 0, ADDR.Konf); 
                MNastav(MERVST.VDC, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(jmenoMer, vysl.ToString(), 2);
                frm.Uloz_do_table("U_LED2_OUT_KLID_MAX", vysl.ToString(), 2);
                OdpojSignal();
            }
        }
    }
}
