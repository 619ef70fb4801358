/*
 * Runs hardware test steps for elcor3_d_vstupu_plus. Each method sets the tester's switching state
 * through MUXNastav, DMUXNastav, BINNastav and ZNastav, waits, takes a reading and writes it into
 * the result table through frm.Uloz_do_table. Analog steps select the MERVST.Z measurement with
 * MNastav, read a value with MCti or the averaging CtiPrumer, and store the same number under a
 * _MIN key and a matching _MAX key. Timing steps start the tester with TStart, send one byte over
 * a USB device and read the result with TCti. Communication steps open the USB devices, set DTR
 * and store OK or ERR from TestKomunikace. Every method passes kalibU0 to ZNastav and ends with
 * OdpojSignal.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows.Forms;
using Tester;
using System.Data.SqlClient;

namespace Testovani
{
    static partial class Testy
    {
        
        public static partial class elcor3_d_vstupu_plus
        {
            /// <summary>
            /// Measures four points in one pass. For each point, DMUXNastav's fourth argument
            /// selects it: 0 for UTP56, 1 for UTP28, 2 for UTP5 and 3 for UTP8. The ON reading uses
            /// BIN 0x21 and the OFF reading uses 0x21 with one extra bit set. ZNastav (with 0 as
            /// its second value), the MUX setup and MNastav are applied once at the start and left
            /// in place for all eight readings.
            /// </summary>
            static void UTP56_ON_MIN()
            {
                String rr = "UTP56_ON_MIN";
                // Reused for every reading; each MCti call overwrites it through its out
                // parameter.
                double hodnota = 0;

                Testy.ZNastav(Testy.elcor3_d_vstupu_plus.kalibU0, 0);
                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P3S3, Tester.MUX4.P0S8, Tester.MUX5.P0S8, Tester.MUX6.P3S2, Tester.MUX7.P0S8);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 3, 0);
                // 0x21 is this method's base BIN pattern; every OFF step below adds a single bit
                // to it.
                Testy.BINNastav(0x21);
                Testy.MNastav(Tester.MERVST.Z, 0);
                // Every reading in this method follows a 100 ms wait after the last switching
                // change.
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);

                // The same reading is stored as both the _MIN and the _MAX entry, and every
                // numeric store in this file passes 3 as the third argument. double.ToString()
                // formats with the current culture, so the decimal separator in the stored text
                // follows the machine's settings.
                frm.Uloz_do_table(rr, hodnota.ToString(), 3);
                frm.Uloz_do_table("UTP56_ON_MAX", hodnota.ToString(), 3);

                rr = "UTP56_OFF_MIN";

                // 0xA1 = 0x21 | 0x80, so only bit 0x80 differs from the ON step.
                Testy.BINNastav(0xA1);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);
                frm.Uloz_do_table("UTP56_OFF_MAX", hodnota.ToString(), 3);


                rr = "UTP28_ON_MIN";

                // Only the fourth DMUX argument changes here (0 to 1). BIN is set back to 0x21
                // because the previous step set 0xA1.
                Testy.DMUXNastav(0, 0, 0, 1, 0, 0, 3, 0);
                Testy.BINNastav(0x21);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);
                frm.Uloz_do_table("UTP28_ON_MAX", hodnota.ToString(), 3);

                rr = "UTP28_OFF_MIN";

                // 0x121 = 0x21 | 0x100.
                Testy.BINNastav(0x121);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);
                frm.Uloz_do_table("UTP28_OFF_MAX", hodnota.ToString(), 3);


                rr = "UTP5_ON_MIN";

                Testy.DMUXNastav(0, 0, 0, 2, 0, 0, 3, 0);
                Testy.BINNastav(0x21);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);
                frm.Uloz_do_table("UTP5_ON_MAX", hodnota.ToString(), 3);

                rr = "UTP5_OFF_MIN";

                // 0x221 = 0x21 | 0x200.
                Testy.BINNastav(0x221);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);
                frm.Uloz_do_table("UTP5_OFF_MAX", hodnota.ToString(), 3);

                rr = "UTP8_ON_MIN";

                Testy.DMUXNastav(0, 0, 0, 3, 0, 0, 3, 0);
                Testy.BINNastav(0x21);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);
                frm.Uloz_do_table("UTP8_ON_MAX", hodnota.ToString(), 3);

                rr = "UTP8_OFF_MIN";

                // 0x421 = 0x21 | 0x400, so the four OFF steps use bits 0x80, 0x100, 0x200 and
                // 0x400 in turn.
                Testy.BINNastav(0x421);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);
                frm.Uloz_do_table("UTP8_OFF_MAX", hodnota.ToString(), 3);

                // Called last in every method of this file. There is no try/finally, so an
                // exception from any earlier call skips it.
                OdpojSignal();
                //---------------------- konec
            }

            /// <summary>
            /// Tests four points with averaged readings: UTP73, UTP72, UTP70 and UTP71.
            /// DMUXNastav's sixth and eighth arguments pick the point, stepping through 4, 5, 6 and
            /// 7. Before each OFF reading, MUX5 is pulsed P3S0, P3S1, P3S0 with 100 ms between
            /// changes, then the value is averaged after a 1000 ms wait. For the ON reading, MUX5
            /// is set to P3S1 again.
            /// </summary>
            static void UTP73_OFF_MIN()
            {
                String rr = "UTP73_OFF_MIN";
                double hodnota = 0;

                // Most methods here pass 0 as ZNastav's second value; this one and UTP45_OFF_MIN
                // pass kalibU1.
                Testy.ZNastav(Testy.elcor3_d_vstupu_plus.kalibU0, Testy.elcor3_d_vstupu_plus.kalibU1);
                // 0x3 is set once and not changed again in this method.
                Testy.BINNastav(0x3);     //BIN 0x3
                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P3S0, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 04, 0, 0x04);
                Testy.wait.ms(100);
                // The same P3S0, P3S1, P3S0 sequence on MUX5 precedes every OFF reading. Only the
                // DMUX step before it differs from point to point.
                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P3S1, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                Testy.wait.ms(100);
                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P3S0, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                // MNastav is called only here, after the first pulse; all later readings in the
                // method use the measurement it set.
                Testy.MNastav(Tester.MERVST.Z, 0);
                // OFF readings wait 1000 ms after the pulse, ten times the 100 ms used before ON
                // readings.
                Testy.wait.ms(1000);
                // OFF readings pass 500 as the last CtiPrumer argument and ON readings pass 300;
                // the middle argument is 100 in every call.
                Testy.CtiPrumer(out hodnota, 100, 500);              //výčet hodnot průměrováním

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //UDP73_OFF_MIN
                frm.Uloz_do_table("UTP73_OFF_MAX", hodnota.ToString(), 3);       //UDP73_OFF_MAX


                rr = "UTP73_ON_MIN";

                // MUX5 returns to P3S1 without a DMUX change, so the point selected for the OFF
                // reading is kept.
                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P3S1, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                Testy.wait.ms(100);
                Testy.CtiPrumer(out hodnota, 100, 300);

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //UDP73_ON_MIN
                frm.Uloz_do_table("UTP73_ON_MAX", hodnota.ToString(), 3);       //UDP73_ON_MAX

                rr = "UTP72_OFF_MIN";

                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P3S0, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                // The sixth and eighth DMUX arguments step from 4 to 5. MUX5 is set to P3S0 first,
                // so the pulse below starts from the same state as it did for UTP73.
                Testy.DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0x5);
                Testy.wait.ms(100);
                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P3S1, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                Testy.wait.ms(100);
                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P3S0, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out hodnota, 100, 500);

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //UDP72_OFF_MIN
                frm.Uloz_do_table("UTP72_OFF_MAX", hodnota.ToString(), 3);       //UDP72_OFF_MAX

                rr = "UTP72_ON_MIN";

                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P3S1, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                Testy.wait.ms(100);
                Testy.CtiPrumer(out hodnota, 100, 300);

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //UDP72_ON_MIN
                frm.Uloz_do_table("UTP72_ON_MAX", hodnota.ToString(), 3);       //UDP72_ON_MAX

                rr = "UTP70_OFF_MIN";

                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P3S0, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                // Value 6 selects the point stored as UTP70.
                Testy.DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0x6);
                Testy.wait.ms(100);
                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P3S1, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                Testy.wait.ms(100);
                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P3S0, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out hodnota, 100, 500);

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);      //UDP70_OFF_MIN
                frm.Uloz_do_table("UTP70_OFF_MAX", hodnota.ToString(), 3);      //UDP70_OFF_MAX

                rr = "UTP70_ON_MIN";

                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P3S1, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                Testy.wait.ms(100);
                Testy.CtiPrumer(out hodnota, 100, 300);

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);      //UDP70_ON_MIN
                frm.Uloz_do_table("UTP70_ON_MAX", hodnota.ToString(), 3);      //UDP70_ON_MAX

                rr = "UTP71_OFF_MIN";
                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P3S0, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                // Value 7 selects the point stored as UTP71, which is recorded after UTP70.
                Testy.DMUXNastav(0, 0, 0, 0, 0, 7, 0, 0x7);
                Testy.wait.ms(100);
                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P3S1, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                Testy.wait.ms(100);
                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P3S0, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out hodnota, 100, 500);

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //UDP71_OFF_MIN
                frm.Uloz_do_table("UTP71_OFF_MAX", hodnota.ToString(), 3);       //UDP71_OFF_MAX

                rr = "UTP71_ON_MIN";

                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P3S1, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                // Repeats the DMUX values already set for the OFF reading, so the selected point
                // stays the same.
                Testy.DMUXNastav(0, 0, 0, 0, 0, 7, 0, 0x7);
                Testy.wait.ms(100);
                Testy.CtiPrumer(out hodnota, 100, 300);

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //UDP71_ON_MIN
                frm.Uloz_do_table("UTP71_ON_MAX", hodnota.ToString(), 3);       //UDP71_ON_MAX


                OdpojSignal();
                //---------------------- konec
            }

            /// <summary>
            /// Tests four points with single MCti readings: UTP45, UTP44, UTP43 and UTP29.
            /// DMUXNastav's sixth argument steps from 4 to 7 and its eighth from 0 to 3. Each OFF
            /// reading uses MUX5 P0S8 with 3 as the seventh DMUX argument; each ON reading uses
            /// MUX5 P3S1 with 6. BIN stays 0x3 throughout and is re-sent with every step.
            /// </summary>
            static void UTP45_OFF_MIN()
            {
                String rr = "UTP45_OFF_MIN";
                double hodnota = 0;

                Testy.ZNastav(Testy.elcor3_d_vstupu_plus.kalibU0, Testy.elcor3_d_vstupu_plus.kalibU1);

                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P0S8, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 4, 3, 0);
                Testy.BINNastav(0x3);
                // MNastav is set here and again before UTP43_OFF_MIN; the steps in between reuse
                // this setting.
                Testy.MNastav(Tester.MERVST.Z, 0);
                Testy.wait.ms(100);
                Testy.MCti( out hodnota );      //vycteni hodnot

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //UDP45_OFF_MIN
                frm.Uloz_do_table("UTP45_OFF_MAX", hodnota.ToString(), 3);       //UDP45_OFF_MAX


                rr = "UTP45_ON_MIN";

                // For ON, MUX5 switches from P0S8 to P3S1 and the seventh DMUX argument from 3 to
                // 6. The point arguments (4 and 0) stay unchanged.
                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P3S1, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 4, 6, 0);
                Testy.BINNastav(0x3);

                Testy.wait.ms(100);
                Testy.MCti(out hodnota);      //vycteni hodnot

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //UDP45_ON_MIN
                frm.Uloz_do_table("UTP45_ON_MAX", hodnota.ToString(), 3);       //UDP45_ON_MAX

                rr = "UTP44_OFF_MIN";

                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P0S8, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                // Shows how the point steps: the sixth, seventh and eighth arguments are (5, 3, 1)
                // here, against (4, 3, 0) for UTP45_OFF.
                Testy.DMUXNastav(0, 0, 0, 0, 0, 5, 3, 1);
                Testy.BINNastav(0x3);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);      //vycteni hodnot

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //UDP44_OFF_MIN
                frm.Uloz_do_table("UTP44_OFF_MAX", hodnota.ToString(), 3);       //UDP44_OFF_MAX

                rr = "UTP44_ON_MIN";

                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P3S1, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 5, 6, 1);
                Testy.BINNastav(0x3);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);      //vycteni hodnot

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //UDP44_ON_MIN
                frm.Uloz_do_table("UTP44_ON_MAX", hodnota.ToString(), 3);       //UDP44_ON_MAX

                rr = "UTP43_OFF_MIN";

                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P0S8, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 6, 3, 2);
                Testy.MNastav(Tester.MERVST.Z, 0);
                Testy.BINNastav(0x3);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);      //vycteni hodnot

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //UDP43_OFF_MIN
                frm.Uloz_do_table("UTP43_OFF_MAX", hodnota.ToString(), 3);       //UDP43_OFF_MAX


                rr = "UTP43_ON_MIN";

                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P3S1, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 6, 6, 2);
                Testy.BINNastav(0x3);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);      //vycteni hodnot

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //UDP43_ON_MIN
                frm.Uloz_do_table("UTP43_ON_MAX", hodnota.ToString(), 3);       //UDP43_ON_MAX

                rr = "UTP29_OFF_MIN";

                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P0S8, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 7, 3, 3);
                Testy.BINNastav(0x3);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);      //vycteni hodnot

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //UDP29_OFF_MIN
                frm.Uloz_do_table("UTP29_OFF_MAX", hodnota.ToString(), 3);       //UDP29_OFF_MAX


                rr = "UTP29_ON_MIN";

                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P3S1, Tester.MUX6.P3S2, Tester.MUX7.P3S3);
                // This ON step sends BIN before DMUX; the other ON steps send DMUX first.
                Testy.BINNastav(0x3);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 7, 6, 3);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);      //vycteni hodnot

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //UDP29_ON_MIN
                frm.Uloz_do_table("UTP29_ON_MAX", hodnota.ToString(), 3);       //UDP29_ON_MAX




                OdpojSignal();
                //---------------------- konec
            }

            /// <summary>
            /// Measures two paths in turn, T_U8 and then T_U9. For each, the tester is started with
            /// TStart(true) and checked with ChybaTester, the one-byte bufOut is written to a USB
            /// device, and TCti gives the value after a 100 ms wait. T_U8 writes on usbC0 and T_U9
            /// on usbC1.
            /// </summary>
            static void T_U8_MIN()
            {
                String rr = "T_U8_MIN";
                // The same one-byte buffer is written in both steps, so bufOut.Length passes 1.
                byte[] bufOut = { 0x55 };    //data pro komunikaci
                // Has no initial value; it is assigned from TCti before each store.
                double hodnota;

                // Both devices are opened by description at 38400 baud, as in every method here
                // that uses them.
                Testy.usbC0.Open_Desc("PPZ148C0", 38400);       //PPZ148 0
                Testy.usbC1.Open_Desc("PPZ148C1", 38400);        //PPZ148 1          
                // DTR starts false on both. Of the methods in this file, only RS485_TP2 and
                // TP57_RS485 set it true, and only on usbC1.
                Testy.usbC0.SetDtr(false);
                Testy.usbC1.SetDtr(false);

                Testy.ZNastav(Testy.elcor3_d_vstupu_plus.kalibU0, 0);     //nastaveni Z i potenciometrů
                Testy.MUXNastav(Tester.MUX0.P3S0, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P3S0, Tester.MUX4.P0S8, Tester.MUX5.P3S1, Tester.MUX6.P0S8, Tester.MUX7.P0S8);
                Testy.DMUXNastav(2, 0, 0, 5, 0, 2, 0, 0);
                Testy.BINNastav(0x21);


                // TStart and ChybaTester come before the byte is written, and TCti is read only
                // after the write and the 100 ms wait.
                Testy.tester.TStart(true);      //start měření

                Testy.ChybaTester();            //vyhodí chybu pokud je na testeru chyba

                Testy.usbC0.WriteBuf(bufOut, bufOut.Length);        //odeslání komunikačního byte
                Testy.wait.ms(100);                             //čekání - nutné

                hodnota = Testy.tester.TCti();                  //čtení hodnoty z testeru

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //T_U8_MIN
                frm.Uloz_do_table("T_U8_MAX", hodnota.ToString(), 3);       //T_U8_MAX

                rr = "T_U9_MIN";

                // T_U9 changes MUX0 to P0S8 and MUX4 to P3S1, and the fourth to sixth DMUX
                // arguments to (5, 3, 3). ZNastav and BIN keep the values from the first step.
                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P3S0, Tester.MUX4.P3S1, Tester.MUX5.P3S1, Tester.MUX6.P0S8, Tester.MUX7.P0S8);
                Testy.DMUXNastav(0, 0, 0, 5, 3, 3, 0, 0);

                Testy.tester.TStart(true);      //start měření

                Testy.ChybaTester();            //vyhodí chybu pokud je na testeru chyba

                Testy.usbC1.WriteBuf(bufOut, bufOut.Length);        //odeslání komunikačního byte
                Testy.wait.ms(100);                             //čekání - nutné

                hodnota = Testy.tester.TCti();                  //čtení hodnoty z testeru

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //T_U9_MIN
                frm.Uloz_do_table("T_U9_MAX", hodnota.ToString(), 3);       //T_U9_MAX



                OdpojSignal();
                //---------------------- konec
            }

            /// <summary>
            /// Records UTP27_0 first and UTP27_1 second, under the keys in its strings. Both
            /// readings share one MUX setup. Between them, the seventh DMUX argument changes from 7
            /// to 0 and BIN from 0x21 to 0x821, which is 0x21 | 0x800.
            /// </summary>
            static void UTP27_1_MIN()
            {
                String rr = "UTP27_0_MIN";
                double hodnota = 0;

                Testy.ZNastav(Testy.elcor3_d_vstupu_plus.kalibU0, 0);

                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P3S0, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S8, Tester.MUX5.P0S8, Tester.MUX6.P3S2, Tester.MUX7.P0S8);
                Testy.DMUXNastav(0, 7, 0, 0, 0, 0, 7, 0);
                Testy.BINNastav(0x21);

                Testy.MNastav(Tester.MERVST.Z, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);      //vycteni hodnot

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //mim
                frm.Uloz_do_table("UTP27_0_MAX", hodnota.ToString(), 3);       //max

                rr = "UTP27_1_MIN";

                Testy.DMUXNastav(0, 7, 0, 0, 0, 0, 0, 0);
                Testy.BINNastav(0x821);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);      //vycteni hodnot

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //mim
                frm.Uloz_do_table("UTP27_1_MAX", hodnota.ToString(), 3);       //max










                OdpojSignal();
                //---------------------- konec
            }

            /// <summary>
            /// Records UTP1_1 first and UTP1_0 second. The two readings differ only in MUX0: P0S1
            /// for UTP1_1 and P0S0 for UTP1_0. DMUX (7, 0, 0, 4, ...) stays, and BIN is re-sent
            /// with the same 0x21.
            /// </summary>
            static void UTP1_0_MIN()
            {
                String rr = "UTP1_1_MIN";
                double hodnota = 0;

                Testy.ZNastav(Testy.elcor3_d_vstupu_plus.kalibU0, 0);

                Testy.MUXNastav(Tester.MUX0.P0S1, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P3S3, Tester.MUX4.P0S8, Tester.MUX5.P0S8, Tester.MUX6.P3S2, Tester.MUX7.P0S8);
                Testy.DMUXNastav(7, 0, 0, 4, 0, 0, 0, 0);
                Testy.BINNastav(0x21);
                Testy.MNastav(Tester.MERVST.Z, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);      //vycteni hodnot

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //mim
                frm.Uloz_do_table("UTP1_1_MAX", hodnota.ToString(), 3);       //max

                rr = "UTP1_0_MIN";

                Testy.MUXNastav(Tester.MUX0.P0S0, Tester.MUX1.P0S8, Tester.MUX2.P0S8, Tester.MUX3.P3S3, Tester.MUX4.P0S8, Tester.MUX5.P0S8, Tester.MUX6.P3S2, Tester.MUX7.P0S8);
                Testy.BINNastav(0x21);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);      //vycteni hodnot

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //mim
                frm.Uloz_do_table("UTP1_0_MAX", hodnota.ToString(), 3);       //max














                OdpojSignal();
                //---------------------- konec
            }

            /// <summary>
            /// The two readings differ only in MUX4: P0S0 for UTP35_0 and P0S1 for UTP35_1.
            /// </summary>
            static void UTP35_0_MIN()
            {
                String rr = "UTP35_0_MIN";
                double hodnota = 0;

                Testy.ZNastav(Testy.elcor3_d_vstupu_plus.kalibU0, 0);

                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P3S0, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S0, Tester.MUX5.P0S8, Tester.MUX6.P3S2, Tester.MUX7.P0S8);
                Testy.DMUXNastav(0, 1, 0, 0, 3, 0, 0, 0);
                Testy.BINNastav(0x21);
                Testy.MNastav(Tester.MERVST.Z, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);      //vycteni hodnot

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //mim
                frm.Uloz_do_table("UTP35_0_MAX", hodnota.ToString(), 3);       //max

                rr = "UTP35_1_MIN";

                Testy.MUXNastav(Tester.MUX0.P0S8, Tester.MUX1.P3S0, Tester.MUX2.P0S8, Tester.MUX3.P0S8, Tester.MUX4.P0S1, Tester.MUX5.P0S8, Tester.MUX6.P3S2, Tester.MUX7.P0S8);
                // This step waits 200 ms, twice the 100 ms used before the first reading.
                Testy.wait.ms(200);
                Testy.MCti(out hodnota);      //vycteni hodnot

                frm.Uloz_do_table(rr, hodnota.ToString(), 3);       //mim
                frm.Uloz_do_table("UTP35_1_MAX", hodnota.ToString(), 3);       //max

                OdpojSignal();
                //---------------------- konec
            }

            /// <summary>
            /// Runs four communication checks, each storing OK or ERR from TestKomunikace with 50
            /// as its third argument. The first three pass usbC0 as both device arguments and
            /// differ only in their DMUX settings. The last sets DTR true on usbC1, switches MUX1
            /// to P3S1, MUX4 to P3S0 and MUX5 to P3S2, and passes usbC1 then usbC0.
            /// </summary>
            static void RS485_TP2()
            {
                String rr = "RS485_TP2";

                Testy.usbC0.Open_Desc("PPZ148C0", 38400);       //PPZ148 0
                Testy.usbC1.Open_Desc("PPZ148C1", 38400);        //PPZ148 1          
                Testy.usbC0.SetDtr(false);
                Testy.usbC1.SetDtr(false);

                Testy.ZNastav(Testy.elcor3_d_vstupu_plus.kalibU0, 0);

                Testy.MUXNastav(MUX0.P3S0, MUX1.P3S2, MUX2.P0S8, MUX3.P0S8, MUX4.P0S8, MUX5.P0S8, MUX6.P0S8, MUX7.P0S8);
                Testy.DMUXNastav(0, 3, 0, 0, 0, 0, 0, 0);
                Testy.BINNastav(0x21);
                
                Testy.wait.ms(100);

                // Uloz_do_table gets two arguments here: a text result, without the 3 passed with
                // measured numbers.
                frm.Uloz_do_table(rr, (Testy.TestKomunikace(Testy.usbC0, Testy.usbC0, 50)) ? "OK" : "ERR");

                rr = "RS485_TP63";

                // Only DMUX changes; MUX and BIN stay from the previous check. The check runs
                // directly after the change, without the 100 ms wait used above.
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                frm.Uloz_do_table(rr, (Testy.TestKomunikace(Testy.usbC0, Testy.usbC0, 50)) ? "OK" : "ERR");

                rr = "TP36_TP63";

                // MUX and BIN are re-sent with the same values as for RS485_TP2; only the first
                // DMUX argument differs (1).
                Testy.MUXNastav(MUX0.P3S0, MUX1.P3S2, MUX2.P0S8, MUX3.P0S8, MUX4.P0S8, MUX5.P0S8, MUX6.P0S8, MUX7.P0S8);
                Testy.DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                Testy.BINNastav(0x21);

                frm.Uloz_do_table(rr, (Testy.TestKomunikace(Testy.usbC0, Testy.usbC0, 50)) ? "OK" : "ERR");

                rr = "TP64_RS485";

                // usbC1 DTR becomes true here and stays true until the method ends.
                Testy.usbC1.SetDtr(true);
                Testy.MUXNastav(MUX0.P0S8, MUX1.P3S1, MUX2.P0S8, MUX3.P0S8, MUX4.P3S0, MUX5.P3S2, MUX6.P0S8, MUX7.P0S8);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                frm.Uloz_do_table(rr, (Testy.TestKomunikace(Testy.usbC1, Testy.usbC0, 50)) ? "OK" : "ERR");

                OdpojSignal();
                //---------------------- konec
            }

            /// <summary>
            /// Runs four checks. TP57_RS485 passes usbC0 then usbC1, RS485_TP33 and RS485_TP55 pass
            /// usbC1 then usbC0, and TP4_TP55 passes usbC0 twice. usbC1 has DTR true for the whole
            /// method.
            /// </summary>
            static void TP57_RS485()
            {
                String rr = "TP57_RS485";

                Testy.usbC0.Open_Desc("PPZ148C0", 38400);       //PPZ148 0
                Testy.usbC1.Open_Desc("PPZ148C1", 38400);        //PPZ148 1          
                Testy.usbC0.SetDtr(false);
                Testy.usbC1.SetDtr(true);


                Testy.ZNastav(Testy.elcor3_d_vstupu_plus.kalibU0, 0);

                Testy.MUXNastav(MUX0.P3S0, MUX1.P3S2, MUX2.P0S8, MUX3.P0S8, MUX4.P3S0, MUX5.P3S2, MUX6.P0S8, MUX7.P0S8);
                Testy.DMUXNastav(2, 0, 0, 0, 1, 1, 0, 0);
                // 0x825 = 0x21 | 0x800 | 0x4. The next step drops 0x800 (giving 0x25), and the
                // last drops 0x4 as well (giving 0x21).
                Testy.BINNastav(0x825);

                Testy.wait.ms(100);

                frm.Uloz_do_table(rr, (Testy.TestKomunikace(Testy.usbC0, Testy.usbC1, 50)) ? "OK" : "ERR");

                rr = "RS485_TP33";

                // The second DMUX argument goes from 0 to 4 for RS485_TP33, then to 2 for
                // RS485_TP55; the other arguments stay (2, ..., 1, 1).
                Testy.DMUXNastav(2, 4, 0, 0, 1, 1, 0, 0);
                Testy.BINNastav(0x25);
                frm.Uloz_do_table(rr, (Testy.TestKomunikace(Testy.usbC1, Testy.usbC0, 50)) ? "OK" : "ERR");

                rr = "RS485_TP55";
                Testy.DMUXNastav(2, 2, 0, 0, 1, 1, 0, 0);
                frm.Uloz_do_table(rr, (Testy.TestKomunikace(Testy.usbC1, Testy.usbC0, 50)) ? "OK" : "ERR");

                rr = "TP4_TP55";

                // usbC0 DTR is set false again, the value it already had since the start of the
                // method. BIN returns to 0x21, and DMUX clears its fifth and sixth arguments for
                // TP4_TP55.
                Testy.usbC0.SetDtr(false);
                Testy.BINNastav(0x21);
                Testy.DMUXNastav(4, 2, 0, 0, 0, 0, 0, 0);

                frm.Uloz_do_table(rr, (Testy.TestKomunikace(Testy.usbC0, Testy.usbC0, 50)) ? "OK" : "ERR");

                OdpojSignal();
                //---------------------- konec
            }

            /// <summary>
            /// Runs one check stored as TP22_TP55. Only usbC0 is opened, and it is passed as both
            /// TestKomunikace device arguments. The MUX settings match TP57_RS485, BIN is 0x21 and
            /// DMUX is (3, 2, 0, 0, 1, 1, 0, 0).
            /// </summary>
            static void TP22_TP55()
            {
                String rr = "TP22_TP55";

                Testy.usbC0.Open_Desc("PPZ148C0", 38400);       //PPZ148 0
                Testy.usbC0.SetDtr(false);

                Testy.ZNastav(Testy.elcor3_d_vstupu_plus.kalibU0, 0);

                Testy.MUXNastav(MUX0.P3S0, MUX1.P3S2, MUX2.P0S8, MUX3.P0S8, MUX4.P3S0, MUX5.P3S2, MUX6.P0S8, MUX7.P0S8);
                Testy.BINNastav(0x21);
                // DMUX is sent after BIN here, and the 100 ms wait follows both.
                Testy.DMUXNastav(3, 2, 0, 0, 1, 1, 0, 0);
                
                Testy.wait.ms(100);

                frm.Uloz_do_table(rr, (Testy.TestKomunikace(Testy.usbC0, Testy.usbC0, 50)) ? "OK" : "ERR");

                OdpojSignal();
                //---------------------- konec
            }

        }
    }
}
