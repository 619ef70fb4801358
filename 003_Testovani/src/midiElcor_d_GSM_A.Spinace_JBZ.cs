/*
 * Runs two fixed measurement sequences on a test fixture. Most steps set routing through
 * BINNastav, DMUXNastav and MUXNastav, obtain a reading in X, and write that one value under both
 * a _MIN and a _MAX key with frm.Uloz_do_table. Spinace_JBZ walks one list of points under four
 * settings. The first three settings start by reading a level with CtiPrumer and passing it to
 * KalibraceU, and the returned k and m replace the nominal ZNastav arguments; the fourth setting
 * only changes the BINNastav word. U_dU_I_BAT stores one scaled reading and then a chain of
 * readings. Each step inherits the routing left by the step before it, so the order of steps
 * matters.
 */
using System.Windows.Forms;
using Ciselniky;
using System.Xml.XPath;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        #region midiElcor_d_GSM_A
        public static partial class midiElcor_d_GSM_A
        {
            /// <summary>
            /// Measures the same set of points in four passes, each under a different BINNastav
            /// word or ZNastav setting. Two extra entries are differences between readings kept in
            /// locals from earlier steps.
            /// </summary>
            static void Spinace_JBZ()
            {
                // Holds the current _MIN key. It is passed to CekejNaIntervalPrumerMin and used as
                // the first table key of each step.
                string _mereni;
                // Reused for every calibration read, every interval result and every stored
                // difference, so each value must be written out before the next call overwrites
                // it.
                double X;
                // _value1 keeps the U_MP36_33 reading and _value2 keeps the U_MP35_33 reading.
                // Both start at 0 until those steps run.
                double _value1 = 0, _value2 = 0;

                // U_docasneMax keeps the U_MP33_36 reading and U_slepeMin keeps the U_MP32_36
                // reading. They are subtracted once both are set.
                double U_docasneMax = 0.0;
                double U_slepeMin = 0.0;

                // The BINNastav word is cleared before DMUXNastav, MUXNastav, MNastav and ZNastav
                // change. It is set to 0x0010 only after they are all in place.
                BINNastav(0x0);
                DMUXNastav(0, 0, 0, 0, 0, 3, 1, 0);
                MUXNastav(MUX0.nic, MUX1.nic, MUX2.nic, MUX3.nic, MUX4.nic, MUX5.Z, MUX6.P, MUX7.nic);
                MNastav(MERVST.U, 0);
                ZNastav(3.2, 3.6);
                BINNastav(0x0010);
                // wait.ms(300) sits between switching the word and the CtiPrumer read, so the read
                // does not follow the change immediately.
                wait.ms(300);
                // The averaged reading goes into X, with 100 and 500 as the read parameters.
                // KalibraceU consumes it on the next line.
                CtiPrumer(out X, 100, 500);
                // KalibraceU gets the nominal 3.2, the measured X and 0.2. Its result k becomes
                // the first ZNastav argument for this pass, including the later ZNastav(k, m)
                // call.
                double k = KalibraceU(3.2, X, 0.2);
                ZNastav(k, 3.6);

                _mereni = "U_MP26_JBZ_MIN";
                // Gets the name of the current point plus the takt_ms, timeOut_ms and mer_ms
                // values shared by every step, and returns its result through X.
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                // The same X is written under the MIN and MAX keys. X.ToString() without a format
                // uses the current culture, so the decimal separator in the table follows the
                // machine settings.
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP26_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP19_JBZ_MIN";
                // Z moves from MUX5 to MUX4, and the sixth DMUXNastav argument goes back to 0.
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                MUXNastav(MUX0.nic, MUX1.nic, MUX2.nic, MUX3.nic, MUX4.Z, MUX5.nic, MUX6.P, MUX7.nic);
                wait.ms(300);
                CtiPrumer(out X, 100, 500);
                double m = KalibraceU(3.6, X, 0.2);
                ZNastav(k, m);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP19_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP31_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 5, 0, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP31_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP30_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 3, 0, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP30_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP34_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 4, 0, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP34_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP23_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 2, 0, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP23_JBZ_MAX", X.ToString(), 3);// MAX

                _mereni = "U_MP33_JBZ_MIN";
                // Z returns to MUX5, and from here the sixth DMUXNastav argument selects the point
                // (6, 7, 4 and 5).
                DMUXNastav(0, 0, 0, 0, 0, 6, 1, 0);
                MUXNastav(MUX0.nic, MUX1.nic, MUX2.nic, MUX3.nic, MUX4.nic, MUX5.Z, MUX6.P, MUX7.nic);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP33_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP36_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 7, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP36_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP32_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 4, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP32_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP35_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 5, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP35_JBZ_MAX", X.ToString(), 3); // MAX

                // (aneb mereni 2-te verze JBZ)
                _mereni = "U_MP26_2_JBZ_MIN";
                // The second pass starts on the same route as the first step, but with nominal 2.3
                // instead of 3.2.
                DMUXNastav(0, 0, 0, 0, 0, 3, 1, 0);
                MUXNastav(MUX0.nic, MUX1.nic, MUX2.nic, MUX3.nic, MUX4.nic, MUX5.Z, MUX6.P, MUX7.nic);
                ZNastav(2.3, 3.6);
                BINNastav(0x0010);
                wait.ms(300);
                CtiPrumer(out X, 100, 500);
                // k from the first pass is overwritten, and every ZNastav call after this uses the
                // 2.3-based value.
                k = KalibraceU(2.3, X, 0.2);
                ZNastav(k, 3.6);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP26_2_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP19_2_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                MUXNastav(MUX0.nic, MUX1.nic, MUX2.nic, MUX3.nic, MUX4.Z, MUX5.nic, MUX6.P, MUX7.nic);
                wait.ms(300);
                CtiPrumer(out X, 100, 500);
                m = KalibraceU(3.6, X, 0.2);
                ZNastav(k, m);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP19_2_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP31_2_JBZ_MIN";
                // As in the first pass, only the fifth DMUXNastav argument selects points while
                // MUX4.Z holds.
                DMUXNastav(0, 0, 0, 0, 5, 0, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP31_2_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP30_2_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 3, 0, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP30_2_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP34_2_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 4, 0, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP34_2_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP23_2_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 2, 0, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP23_2_JBZ_MAX", X.ToString(), 3);// MAX

                _mereni = "U_MP33_2_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 6, 1, 0);
                MUXNastav(MUX0.nic, MUX1.nic, MUX2.nic, MUX3.nic, MUX4.nic, MUX5.Z, MUX6.P, MUX7.nic);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP33_2_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP36_2_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 7, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP36_2_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP26_33_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 3, 1, 0);
                
                ZNastav(2.0, 3.6);
                // 0x0110 is the earlier word 0x0010 plus bit 0x0100. It is set after ZNastav(2.0,
                // 3.6), before the wait and the calibration read.
                BINNastav(0x0110);

                wait.ms(300);
                CtiPrumer(out X, 100, 500);
                k = KalibraceU(2.0, X, 0.2);
                ZNastav(k, 3.6);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP26_33_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP19_33_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                MUXNastav(MUX0.nic, MUX1.nic, MUX2.nic, MUX3.nic, MUX4.Z, MUX5.nic, MUX6.P, MUX7.nic);
                wait.ms(300);
                CtiPrumer(out X, 100, 500);
                m = KalibraceU(3.6, X, 0.2);
                ZNastav(k, m);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP19_33_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP31_33_JBZ_MIN";
                // The MUX4.Z steps repeat with the fifth DMUXNastav argument 5, 3, 4 and 2.
                DMUXNastav(0, 0, 0, 0, 5, 0, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP31_33_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP30_33_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 3, 0, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP30_33_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP34_33_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 4, 0, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP34_33_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP23_33_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 2, 0, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP23_33_JBZ_MAX", X.ToString(), 3);// MAX

                _mereni = "U_MP33_33_JBZ_MIN";
                // Back to MUX5.Z for the points chosen by the sixth DMUXNastav argument.
                DMUXNastav(0, 0, 0, 0, 0, 6, 1, 0);
                MUXNastav(MUX0.nic, MUX1.nic, MUX2.nic, MUX3.nic, MUX4.nic, MUX5.Z, MUX6.P, MUX7.nic);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP33_33_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP36_33_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 7, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                _value1 = X;
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP36_33_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP32_33_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 4, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP32_33_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP35_33_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 5, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                // Saved so it can be subtracted from after X is reused.
                _value2 = X;
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP35_33_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP35-36_JBZ_MIN";
                X = _value2 - _value1;
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP35-36_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP26_36_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 3, 1, 0);
                // Bit 0x0100 of 0x0110 is replaced by 0x0200. No wait.ms or CtiPrumer call follows
                // here, so the next call acts right after the switch.
                BINNastav(0x0210);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP26_36_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP19_36_JBZ_MIN";
                // Same MUX4.Z routing as in the earlier passes, with no recalibration.
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                MUXNastav(MUX0.nic, MUX1.nic, MUX2.nic, MUX3.nic, MUX4.Z, MUX5.nic, MUX6.P, MUX7.nic);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP19_36_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP31_36_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 5, 0, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP31_36_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP30_36_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 3, 0, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP30_36_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP34_36_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 4, 0, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP34_36_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP23_36_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 2, 0, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP23_36_JBZ_MAX", X.ToString(), 3);// MAX

                _mereni = "U_MP33_36_JBZ_MIN";
                // MUX5.Z again, for the points chosen by the sixth DMUXNastav argument.
                DMUXNastav(0, 0, 0, 0, 0, 6, 1, 0);
                MUXNastav(MUX0.nic, MUX1.nic, MUX2.nic, MUX3.nic, MUX4.nic, MUX5.Z, MUX6.P, MUX7.nic);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                U_docasneMax = X;
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP33_36_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP36_36_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 7, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP36_36_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP32_36_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 4, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                U_slepeMin = X;
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP32_36_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP32-33_JBZ_MIN";
                // MP32 minus MP33 from the fourth pass. For example, 5.5 − 4.25 stores 1.25. The
                // difference is computed before the MP35 step, so the last measured step follows
                // it.
                X = U_slepeMin - U_docasneMax;
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP32-33_JBZ_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP35_36_JBZ_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 5, 1, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP35_36_JBZ_MAX", X.ToString(), 3); // MAX

            }




            /// <summary>
            /// Stores one scaled reading taken under a fixed ZNastav and BINNastav 0x0018. It then
            /// measures a chain of points by changing only DMUXNastav and MUXNastav, each result
            /// going into the same _MIN and _MAX pair.
            /// </summary>
            static void U_dU_I_BAT()
            {
                string _mereni;
                double X;

                _mereni = "I_MP37_Z_BAT_MIN";
                // As in Spinace_JBZ, the word is cleared first and set to 0x0018 only after
                // routing and ZNastav(2.0, 3.6) are in place. No KalibraceU call adjusts the 2.0
                // here.
                BINNastav(0x0);
                DMUXNastav(0, 0, 0, 1, 0, 0, 3, 2);
                MUXNastav(MUX0.nic, MUX1.nic, MUX2.nic, MUX3.I, MUX4.nic, MUX5.nic, MUX6.Z, MUX7.P);
                MNastav(MERVST.U, 0);
                ZNastav(2.0, 3.6);
                BINNastav(0x0018);
                wait.ms(300);
                // This single read uses 200 and 1000 instead of the 100 and 500 used for
                // calibration reads. No CekejNaIntervalPrumerMin call follows for this point.
                CtiPrumer(out X, 200, 1000);
                // The averaged value is divided by 11.9 before storing. For example, a reading of
                // 23.8 is stored as 2.
                X = X / 11.9;
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("I_MP37_Z_BAT_MAX", X.ToString(), 3); // MAX

                _mereni = "U_MP5_BAT_MIN";
                // MP5 - 1.:0.
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 1);
                // P and Z swap places between MUX6 and MUX7 compared with the first step, while
                // MUX3.I stays.
                MUXNastav(MUX0.nic, MUX1.nic, MUX2.nic, MUX3.I, MUX4.nic, MUX5.nic, MUX6.P, MUX7.Z);
                // Same MNastav arguments as earlier in this method, applied again after the
                // routing change.
                MNastav(MERVST.U, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("U_MP5_BAT_MAX", X.ToString(), 3); // MAX

                _mereni = "dU_MP5-19_BAT_MIN";
                // 1.:MP5:MP19:0.
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 1);
                // The DMUXNastav setting matches the previous step, so only the move of P to MUX4
                // changes what is measured.
                MUXNastav(MUX0.nic, MUX1.nic, MUX2.nic, MUX3.I, MUX4.P, MUX5.nic, MUX6.nic, MUX7.Z);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("dU_MP5-19_BAT_MAX", X.ToString(), 3); // MAX

                _mereni = "dU_MP19-20_BAT_MIN";
                // 1.:MP20:0.
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                // Z on MUX4 and P on MUX5. The next two steps keep this routing and change only
                // the fifth and sixth DMUXNastav arguments (1,1 and then 2,2).
                MUXNastav(MUX0.nic, MUX1.nic, MUX2.nic, MUX3.I, MUX4.Z, MUX5.P, MUX6.nic, MUX7.nic);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("dU_MP19-20_BAT_MAX", X.ToString(), 3); // MAX

                _mereni = "dU_MP21-22_BAT_MIN";
                DMUXNastav(0, 0, 0, 1, 1, 1, 0, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("dU_MP21-22_BAT_MAX", X.ToString(), 3); // MAX

                _mereni = "dU_MP23-38_BAT_MIN";
                DMUXNastav(0, 0, 0, 1, 2, 2, 0, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("dU_MP23-38_BAT_MAX", X.ToString(), 3); // MAX

                _mereni = "dU_MP20-21_BAT_MIN";
                DMUXNastav(0, 0, 0, 1, 1, 0, 0, 0);
                MUXNastav(MUX0.nic, MUX1.nic, MUX2.nic, MUX3.I, MUX4.P, MUX5.Z, MUX6.nic, MUX7.nic);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("dU_MP20-21_BAT_MAX", X.ToString(), 3); // MAX

                _mereni = "dU_MP22-23_BAT_MIN";
                DMUXNastav(0, 0, 0, 1, 2, 1, 0, 0);
                CekejNaIntervalPrumerMin(_mereni, out X, 3, takt_ms, timeOut_ms, mer_ms);
                frm.Uloz_do_table(_mereni, X.ToString(), 3); // MIN
                frm.Uloz_do_table("dU_MP22-23_BAT_MAX", X.ToString(), 3); // MAX

            }


            #endregion
        }
    }
}
