/*
 * Runs a sequence of measurement steps on a fixture through the shared Testy members, and stores
 * each result by name with frm.Uloz_do_table. Most steps follow the same pattern: set eight
 * routing selectors with MUXNastav and eight values with DMUXNastav, choose a meter mode with
 * MNastav, wait, then read a number with MCti. Timing steps instead use tester.TStart, ChybaTester
 * and TCti, and communication steps open usbC0 and usbC1 and call TestKomunikace. The supply set
 * by ZNastav, the BINNastav word, the meter mode and the open ports all persist across steps and
 * across methods, so each step relies on whatever the previous one left and changes only what it
 * sets. Each of the six methods ends with OdpojSignal.
 */
using System.Windows;

using Ciselniky;
using System.Windows.Forms;
using KeyManager;
using System.Management;
using Tester;
using Microsoft.Win32;

using FTD2XX_NET;
using FTChipID;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class B_RS_d_oddelovace
        {
        /// <summary>
        /// Takes ten readings in one run: one at mode M11_Up first, then eight at M5 after changing
        /// only the routing, and two more after BINNastav(BINPIN.P9). Each reading is stored under
        /// both its _MIN and _MAX name, so a single pass fills both limit rows.
        /// </summary>
        static void U_RTS_ON_TP8_MIN()
        {
            // Left unassigned because MCti's out parameter always writes it before it is used.
            double outValue;
            string value_name = "Iklid_RTS_ON_MIN";
            // MUXNastav and DMUXNastav take all eight positions on every call. A step therefore
            // sets the whole routing and does not add to the previous one; anything not wanted
            // must be passed as Open or B_OFF.
            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_U7, MUX6.MUX6_Open, MUX7.MUX7_Open);
            Testy.DMUXNastav(Ciselniky.BIN0.B_OFF, Ciselniky.BIN1.B_OFF, Ciselniky.BIN2.B_OFF, Ciselniky.BIN3.B_OFF, Ciselniky.BIN4.B_OFF, Ciselniky.BIN5.RTS_OFF, Ciselniky.BIN6.B_OFF, Ciselniky.BIN7.AVADD_ON);

            // Supply and BINNastav are set only here in this method, and every later step keeps
            // these settings until the BINNastav(BINPIN.P9) step near the end.
            Testy.ZNastav(12.0,5.0);
            Testy.BINNastav((ushort)832);
            Testy.MNastav(MERVST.M11_Up, 0);
            // The first read waits 1000 ms after the supply and mode change. Later steps that
            // change only routing wait 100 ms.
            Testy.wait.ms(1000);

            // ToString uses the current culture, so the stored text follows the machine's decimal
            // separator and is not a fixed format.
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);

            // The same value goes to the _MAX row as well. This pattern repeats in every numeric
            // step below.
            Testy.frm.Uloz_do_table("Iklid_RTS_ON_MAX", outValue.ToString(),2);

            value_name = "U_RTS_ON_TP8_MIN";
            // Meter mode changes here from M11_Up to M5. From this point every step calls
            // MNastav(M5, 0) again, even when the mode is already M5.
            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_RTS, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_Open);

            // Some positions take a raw ushort in place of an enum member. The value is passed
            // through as it stands.
            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.B_OFF, (ushort)7, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_RTS_ON_TP8_MAX", outValue.ToString(),2);

            // The route and DMUX values here are the same ones the RTS_OFF step reuses after
            // BINNastav(BINPIN.P9). The two readings differ only in the BINNastav setting and the
            // longer wait.
            value_name = "U_RTS_ON_TP39_MIN";
            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_TP35);

            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_ON);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_RTS_ON_TP39_MAX", outValue.ToString(),2);

            value_name = "U_RTS_ON_TP38_MIN";
            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_TP39, MUX7.MUX7_TP38);

            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, (ushort)1, BIN7.B_OFF);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_RTS_ON_TP38_MAX", outValue.ToString(),2);

            value_name = "U_RTS_ON_TP37_MIN";
            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_TP5, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_Open);

            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.RTS_X, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_RTS_ON_TP37_MAX", outValue.ToString(),2);

            value_name = "U_RTS_ON_TP36_MIN";
            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_TP5, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_Open);

            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.RTS_MIN, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_RTS_ON_TP36_MAX", outValue.ToString(),2);

            value_name = "U_RTS_ON_TP33_MIN";
           // DMUX is all B_OFF here, so this reading is taken with only the MUX routing applied.
           Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_TP33, MUX6.MUX6_U7, MUX7.MUX7_Open);

            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_RTS_ON_TP33_MAX", outValue.ToString(),2);

            value_name = "U_RTS_ON_TP35_MIN";
           Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_TP35);

            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.RTS_MAX);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_RTS_ON_TP35_MAX", outValue.ToString(),2);

            value_name = "U_RTS_OFF_TP39_MIN";
            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_TP35);

            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_ON);
            // This is the only BINNastav change in the method. It stays in force for both OFF
            // readings and for anything that runs after this method until someone sets BINNastav
            // again.
            Testy.BINNastav((ushort)BINPIN.P9);
            Testy.MNastav(MERVST.M5, 0);
            // The two OFF readings wait 1000 ms, not 100 ms, because they follow the BINNastav
            // change.
            Testy.wait.ms(1000);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_RTS_OFF_TP39_MAX", outValue.ToString(),2);

            value_name = "U_RTS_OFF_TP35_MIN";
            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_TP35);

            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.RTS_MAX);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(1000);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_RTS_OFF_TP35_MAX", outValue.ToString(),2);

            // The routing and modes set above are cleared here and not left for the next method.
            OdpojSignal();


        }
        /// <summary>
        /// Three timing measurements. Each one arms the tester while MUX0 is at MUX0_CR, switches
        /// MUX0 to MUX0_TIME, waits 100 ms, and reads the result with TCti. The MUX0 change comes
        /// after TStart, so the tester is armed before the timed signal is routed to it.
        /// </summary>
        static void U13_A_TIME_MIN()
        {
            string value_name = "U13_A_TIME_MIN";
            // This method initialises the value to 0 even though TCti overwrites it before it is
            // used.
            double outValue = 0;
            Testy.MUXNastav(MUX0.MUX0_CR, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_U2, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_Open);

            Testy.DMUXNastav(BIN0.B_ON, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_ON, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);
            
            // Supply and BINNastav are set again here instead of relying on the previous method,
            // because OdpojSignal ran in between.
            Testy.ZNastav(12.0, 5.0);
            Testy.BINNastav((ushort)832);
            Testy.wait.ms(1000);

            // ChybaTester is called right after every TStart, before the route is switched, so any
            // error check happens on the armed tester before the measurement.
            Testy.tester.TStart();
            Testy.ChybaTester();
           
            // Only MUX0 differs from the routing set before TStart. The DMUX values repeat the
            // previous call unchanged.
            Testy.MUXNastav(MUX0.MUX0_TIME, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_U2, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_Open);

            Testy.DMUXNastav(BIN0.B_ON, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_ON, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);
            
            Testy.wait.ms(100);
            // TCti returns its value directly, unlike MCti which uses an out parameter.
            outValue = Testy.tester.TCti();
            // Timing results are stored with 3 as the last argument. Voltage readings in this file
            // use 2.
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(), 3);

            Testy.frm.Uloz_do_table("U13_A_TIME_MAX", outValue.ToString(), 3);

            // The B measurement differs from A only in DMUX position 3, which is the raw value 1
            // here instead of BIN3.B_ON.
            value_name = "U13_B_TIME_MIN";
            Testy.MUXNastav(MUX0.MUX0_CR, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_U2, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_Open);

            Testy.DMUXNastav(BIN0.B_ON, BIN1.B_OFF, BIN2.B_OFF, (ushort)1, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);

            // A 500 ms pause separates each new arming routing from TStart. The first measurement
            // uses the 1000 ms supply wait instead.
            Testy.wait.ms(500);
            Testy.tester.TStart();
            Testy.ChybaTester();

            Testy.MUXNastav(MUX0.MUX0_TIME, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_U2, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_Open);

            Testy.DMUXNastav(BIN0.B_ON, BIN1.B_OFF, BIN2.B_OFF, (ushort)1, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);
            
            Testy.wait.ms(100);

            outValue = Testy.tester.TCti();
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(), 3);

            Testy.frm.Uloz_do_table("U13_B_TIME_MAX", outValue.ToString(), 3);
           
            // Before TStart, DMUX position 3 is B_OFF here. Before the read it is the raw value 1,
            // so the routing changes in two positions between arming and reading.
            value_name = "U3_TIME_MIN";
            Testy.MUXNastav(MUX0.MUX0_CR, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_U2, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_Open);

            Testy.DMUXNastav(BIN0.B_ON, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);

            Testy.wait.ms(500);
            Testy.tester.TStart();
            Testy.ChybaTester();

            Testy.MUXNastav(MUX0.MUX0_TIME, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_U2, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_Open);

            Testy.DMUXNastav(BIN0.B_ON, BIN1.B_OFF, BIN2.B_OFF, (ushort)1, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);
            
            Testy.wait.ms(100);
            outValue = Testy.tester.TCti();
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(), 3);

            Testy.frm.Uloz_do_table("U3_TIME_MAX", outValue.ToString(), 3);

            OdpojSignal();
        }
        /// <summary>
        /// Runs four RS232 loopback checks: each direction between usbC1 and usbC0, each at Bd2400
        /// and Bd115200. Each check stores "OK" or "ERR" from TestKomunikace with no trailing
        /// numeric argument.
        /// </summary>
        static void KOM_JB_NJB_2400_RS232()
        {
            string value_name = "KOM_JB_NJB_2400_RS232";
            // This routing stays fixed for all four checks. Only the port speed and the argument
            // order of TestKomunikace change between them.
            Testy.MUXNastav(MUX0.MUX0_TP18, MUX1.MUX1_TP35, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_TP18, MUX5.MUX5_TP35, MUX6.MUX6_U7, MUX7.MUX7_TP35);

            Testy.DMUXNastav(BIN0.B_ON, BIN1.B_ON, BIN2.B_OFF, BIN3.B_OFF, BIN4.PPZ3_X, BIN5.B_OFF, BIN6.B_OFF, BIN7.RTS_MAX);
            Testy.ZNastav(12.0, 5.0);
            Testy.BINNastav((ushort)832);
            Testy.wait.ms(1000);

            // Both ports are opened by description string at the enum's baud value, cast to uint.
            // Each check reopens both ports before it runs, so every check sets its own speed.
            Testy.usbC0.Open_Desc("PPZ148C0", (uint)Ciselniky.enBaud.Bd2400);
            Testy.usbC1.Open_Desc("PPZ148C1", (uint)Ciselniky.enBaud.Bd2400);
            
            // The first two arguments name the two ports, and 50 is passed unchanged as the third.
            // The bool result is turned into the stored text.
            Testy.frm.Uloz_do_table(value_name, (Testy.TestKomunikace(Testy.usbC1, Testy.usbC0, 50)) ? "OK" : "ERR");

            value_name = "KOM_JB_NJB_115200_RS232";

            Testy.usbC0.Open_Desc("PPZ148C0", (uint)Ciselniky.enBaud.Bd115200);
            Testy.usbC1.Open_Desc("PPZ148C1", (uint)Ciselniky.enBaud.Bd115200);

            Testy.frm.Uloz_do_table(value_name, (Testy.TestKomunikace(Testy.usbC1, Testy.usbC0, 50)) ? "OK" : "ERR");

            value_name = "KOM_NJB_JB_2400_RS232";

            Testy.usbC0.Open_Desc("PPZ148C0", (uint)Ciselniky.enBaud.Bd2400);
            Testy.usbC1.Open_Desc("PPZ148C1", (uint)Ciselniky.enBaud.Bd2400);

            // For the NJB_JB checks, usbC0 and usbC1 swap places in the arguments. That swap is
            // the only thing that tells the two directions apart.
            Testy.frm.Uloz_do_table(value_name, (Testy.TestKomunikace(Testy.usbC0, Testy.usbC1, 50)) ? "OK" : "ERR");

            value_name = "KOM_NJB_JB_115200_RS232";
            Testy.usbC0.Open_Desc("PPZ148C0", (uint)Ciselniky.enBaud.Bd115200);
            Testy.usbC1.Open_Desc("PPZ148C1", (uint)Ciselniky.enBaud.Bd115200);

            Testy.frm.Uloz_do_table(value_name, (Testy.TestKomunikace(Testy.usbC0, Testy.usbC1, 50)) ? "OK" : "ERR");

            // The ports are not closed here. They stay as they were last opened, at Bd115200, when
            // OdpojSignal runs.
            OdpojSignal();
        }
        /// <summary>
        /// Same four-check structure as the RS232 method. The differences are the routing, the DMUX
        /// values, and DTR being raised on both ports after every reopen.
        /// </summary>
        static void KOM_JB_NJB_2400_RS485()
        {
            string value_name = "KOM_JB_NJB_2400_RS485";
            Testy.MUXNastav(MUX0.MUX0_TP37, MUX1.MUX1_TP15, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_TP37, MUX5.MUX5_TP15, MUX6.MUX6_Open, MUX7.MUX7_Open);

            // Positions 0 and 1 take raw values 5 and 6 instead of enum members.
            Testy.DMUXNastav((ushort)5, (ushort)6, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_ON, BIN5.B_ON, BIN6.B_OFF, BIN7.B_OFF);
            Testy.ZNastav(12.0, 5.0);
            Testy.BINNastav((ushort)832);
            Testy.wait.ms(1000);

            Testy.usbC0.Open_Desc("PPZ148C0", (uint)Ciselniky.enBaud.Bd2400);
            Testy.usbC1.Open_Desc("PPZ148C1", (uint)Ciselniky.enBaud.Bd2400);
            // DTR is set only after Open_Desc and is set again after each of the later reopens.
            // Each of the four checks therefore runs with DTR raised on both ports.
            Testy.usbC0.SetDtr(true);
            Testy.usbC1.SetDtr(true);

            // The argument order matches the RS232 method: usbC1 first for JB_NJB and usbC0 first
            // for NJB_JB.
            Testy.frm.Uloz_do_table(value_name, (Testy.TestKomunikace(Testy.usbC1, Testy.usbC0, 50)) ? "OK" : "ERR");

            value_name = "KOM_JB_NJB_115200_RS485";

            Testy.usbC0.Open_Desc("PPZ148C0", (uint)Ciselniky.enBaud.Bd115200);
            Testy.usbC1.Open_Desc("PPZ148C1", (uint)Ciselniky.enBaud.Bd115200);
            Testy.usbC0.SetDtr(true);
            Testy.usbC1.SetDtr(true);

            Testy.frm.Uloz_do_table(value_name, (Testy.TestKomunikace(Testy.usbC1, Testy.usbC0, 50)) ? "OK" : "ERR");

            value_name = "KOM_NJB_JB_2400_RS485";

            Testy.usbC0.Open_Desc("PPZ148C0", (uint)Ciselniky.enBaud.Bd2400);
            Testy.usbC1.Open_Desc("PPZ148C1", (uint)Ciselniky.enBaud.Bd2400);
            Testy.usbC0.SetDtr(true);
            Testy.usbC1.SetDtr(true);

            Testy.frm.Uloz_do_table(value_name, (Testy.TestKomunikace(Testy.usbC0, Testy.usbC1, 50)) ? "OK" : "ERR");

            value_name = "KOM_NJB_JB_115200_RS485";
            Testy.usbC0.Open_Desc("PPZ148C0", (uint)Ciselniky.enBaud.Bd115200);
            Testy.usbC1.Open_Desc("PPZ148C1", (uint)Ciselniky.enBaud.Bd115200);
            Testy.usbC0.SetDtr(true);
            Testy.usbC1.SetDtr(true);

            Testy.frm.Uloz_do_table(value_name, (Testy.TestKomunikace(Testy.usbC0, Testy.usbC1, 50)) ? "OK" : "ERR");

            OdpojSignal();
        }
        /// <summary>
        /// First stores a value returned by KalibZ1q. Then it takes one reading at mode M11_Up,
        /// followed by thirteen readings at M5, each under its own routing. The supply and
        /// BINNastav settings made at the start hold for all of them.
        /// </summary>
        static void KALIBZ1P_5V()
        {
            double outValue;
            string value_name = "KALIBZ1P_5V";
            Testy.MUXNastav(MUX0.MUX0_TP30, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_Open);

            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);
            Testy.ZNastav(12.0,5.0);
            // This method uses a different BINNastav value from the 832 used by the methods above.
            // Every step here runs with this setting.
            Testy.BINNastav((ushort)320);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(1000);
            // The calibration value comes straight from KalibZ1q(5, 0.2) and is stored only once,
            // with no _MAX row. The outValue from MNastav/MCti is not used for it.
            outValue = Testy.KalibZ1q(5, 0.2);
            Testy.frm.Uloz_do_table("KALIBZ1P_5V", outValue.ToString(),3);

            // This step switches the meter to M11_Up and calls ZNastav again with the same 12.0
            // and 5.0 before reading.
            value_name = "Iklid_JB_MIN";
            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_U7, MUX6.MUX6_Open, MUX7.MUX7_TP30);
            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_OFF, BIN5.RTS_OFF, BIN6.B_OFF, BIN7.AVADD_ON);
            Testy.ZNastav(12.0, 5.0);
            // This is the only non-M5 mode in the method. The next step switches back to M5.
            Testy.MNastav(MERVST.M11_Up, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);

            Testy.frm.Uloz_do_table("Iklid_JB_MAX", outValue.ToString(),2);

            // The routing and DMUX values here are the same ones used for the calibration at the
            // top, now read as a plain M5 measurement.
            value_name = "U_JB_TP1_MIN";
            Testy.MUXNastav(MUX0.MUX0_TP30, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_Open);
            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_JB_TP1_MAX", outValue.ToString(),2);

            value_name = "U_JB_TP21_MIN";
            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_TP5, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_Open);
            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.JB_X, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_JB_TP21_MAX", outValue.ToString(),2);

            value_name = "U_JB_TP20_MIN";
            // DMUX position 0 takes the raw value 3 here, with the routing used for TP1.
            Testy.MUXNastav(MUX0.MUX0_TP30, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_Open);
            Testy.DMUXNastav((ushort)3, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_JB_TP20_MAX", outValue.ToString(),2);

            value_name = "U_JB_TP22_MIN";
            // DMUX is all B_OFF and only MUX2 is routed. The TP19, TP37 and TP36 steps that follow
            // keep this MUX routing and change only DMUX position 2.
            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_TP5, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_Open);
            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_JB_TP22_MAX", outValue.ToString(),2);

            value_name = "U_JB_TP19_MIN";
            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_TP5, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_Open);
            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, (ushort)2, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_JB_TP19_MAX", outValue.ToString(),2);

            value_name = "U_JB_TP37_MIN";
            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_TP5, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_Open);
            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.RTS_X, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_JB_TP37_MAX", outValue.ToString(),2);

            value_name = "U_JB_TP36_MIN";
            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_TP5, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_Open);
            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.RTS_MIN, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_JB_TP36_MAX", outValue.ToString(),2);
           
            value_name = "U_JB_TP18_MIN";

            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_TP26, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_Open);
            Testy.DMUXNastav(BIN0.B_OFF, BIN1.JB_X, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_JB_TP18_MAX", outValue.ToString(),2);

            value_name = "U_JB_TP33_MIN";

            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_TP33, MUX6.MUX6_U7, MUX7.MUX7_Open);

            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_JB_TP33_MAX", outValue.ToString(),2);

            value_name = "U_JB_TP32_MIN";
            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_TP32, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_Open);

            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_OFF, BIN4.PPZ3_X, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_JB_TP32_MAX", outValue.ToString(),2);

            value_name = "U_JB_TP35_MIN";
            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_TP35);

            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, BIN7.RTS_MAX);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_JB_TP35_MAX", outValue.ToString(),2);

            // The TP16 and TP15 steps share the TP33 MUX routing and differ from it only in DMUX
            // position 5.
            value_name = "U_JB_TP16_MIN";
            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_TP33, MUX6.MUX6_U7, MUX7.MUX7_Open);

            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_OFF, (ushort)7, BIN6.B_OFF, BIN7.B_OFF);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_JB_TP16_MAX", outValue.ToString(),2);

            value_name = "U_JB_TP15_MIN";

            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_TP33, MUX6.MUX6_U7, MUX7.MUX7_Open);

            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_ON, BIN6.B_OFF, BIN7.B_OFF);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_JB_TP15_MAX", outValue.ToString(),2);

            value_name = "U_JB_TP14_MIN";

            // The TP14 step reuses the TP32 MUX routing, with B_ON at DMUX position 4 instead of
            // PPZ3_X.
            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_TP32, MUX5.MUX5_Open, MUX6.MUX6_U7, MUX7.MUX7_Open);

            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_ON, BIN5.B_OFF, BIN6.B_OFF, BIN7.B_OFF);
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);
            Testy.frm.Uloz_do_table("U_JB_TP14_MAX", outValue.ToString(),2);


            // All routing is cleared. The BINNastav value of 320 stays as it is until the next
            // method sets its own.
            OdpojSignal();

        }
        /// <summary>
        /// Takes a reading at mode M2 and keeps it. Then it reads at M5 with the same routing.
        /// Finally it changes the routing and divides the new reading by the kept one to produce a
        /// ratio stored under ODPOR_R1.
        /// </summary>
        static void I_ZAT_NJB_MIN()
        {
            string value_name = "I_ZAT_NJB_MIN";
            double outValue;
            // Holds the first (M2) reading so the last step can divide by it. The reading is
            // stored under both the _MIN and _MAX name, so the name refers to neither limit in
            // particular.
            double outValueMin = 0;

            Testy.MUXNastav(MUX0.MUX0_TP30, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_Open, MUX6.MUX6_Open, MUX7.MUX7_TP38);
            Testy.DMUXNastav(BIN0.JB_NOT_ZAT, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_OFF, BIN5.B_OFF, BIN6.B_OFF, (ushort)3);
          // The second supply argument is 0.0 here, while every other method passes 5.0.
          Testy.ZNastav(12.0, 0.0);

            // This is a third BINNastav value, different from both 832 and 320.
            Testy.BINNastav((ushort)3136);
            // M2 is used only for this first reading in the file.
            Testy.MNastav(MERVST.M2, 0);
            Testy.wait.ms(1000);
            Testy.MCti(out outValue);
            // The value is copied before outValue is reused, because the next MCti overwrites
            // outValue.
            outValueMin = outValue;
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),1);

            Testy.frm.Uloz_do_table("I_ZAT_NJB_MAX", outValue.ToString(),1);

            value_name = "U_D1+L1+R2_MIN";
            // Only the meter mode changes here; the routing stays as set for the M2 reading.
            Testy.MNastav(MERVST.M5, 0);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);

            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);

            Testy.frm.Uloz_do_table("U_D1+L1+R2_MAX", outValue.ToString(),2);

            // No MNastav call precedes this reading, so it is taken in the M5 mode left by the
            // previous step.
            value_name = "ODPOR_R1_MIN";
            Testy.MUXNastav(MUX0.MUX0_Open, MUX1.MUX1_Open, MUX2.MUX2_Open, MUX3.MUX3_Open, MUX4.MUX4_Open, MUX5.MUX5_U8, MUX6.MUX6_Open, MUX7.MUX7_TP35);
            // DMUX position 7 keeps the raw value 3 from the first step, while positions 0 and 5
            // change.
            Testy.DMUXNastav(BIN0.B_OFF, BIN1.B_OFF, BIN2.B_OFF, BIN3.B_OFF, BIN4.B_OFF, (ushort)1, BIN6.B_OFF, (ushort)3);
            Testy.wait.ms(100);
            Testy.MCti(out outValue);
            // The result is a ratio of the two readings. For example, 2.4 divided by 0.012 gives
            // 200. If the M2 reading was 0, double division gives Infinity, or NaN when both
            // readings are 0, and that text is what gets stored.
            outValue /= outValueMin;
            Testy.frm.Uloz_do_table(value_name, outValue.ToString(),2);

            Testy.frm.Uloz_do_table("ODPOR_R1_MAX", outValue.ToString(),2);

            // Routing is cleared after the ratio is stored. The 0.0 supply setting stays as it is.
            OdpojSignal();
        }




        }
    }
}
