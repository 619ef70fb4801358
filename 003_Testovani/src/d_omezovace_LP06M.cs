/*
 * Runs parameter tests on a device connected to a tester and stores each result as text with
 * frm.Uloz_do_table under a parameter name. Each routine follows the same pattern: set the source
 * (ZNastav), the binary switches (BINNastav), the multiplexer routing (MUXNastav/DMUXNastav) and
 * the meter mode (MNastav), wait for the values to settle, read a single value (MCti) or an
 * averaged one (CtiPrumer), then scale it. Parametry in the 06MS class selects the grid rows
 * marked for testing, opens the tester, and detects whether batteries are fitted. It then resets
 * the tester and calls a routine for each unmeasured parameter name, with the battery state
 * deciding which routines may run. Several routines also talk to a DS2756 through SProved: they
 * decode its voltage and current, and DatCasInic writes, copies and verifies a serialized data
 * block.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        #region 06M

        public static partial class d_omezovace_LP06M
        {
            /// <summary>
            /// Stores UJ1, UJ11 and UJ7 twice: first as OFF values after the source is stepped
            /// down, then as ON values after it is stepped up. Before stepping, it finds an offset:
            /// it reads U1 at 3.7 V, sets the source to 7.40 − U1, reads U2, and keeps Uzdroje − U2
            /// in U1. Every later set-point adds this offset. For example, U1 = 3.6 gives Uzdroje =
            /// 3.8. If U2 then reads 3.7, the offset is 0.1, so the first step becomes 3.0 V.
            /// </summary>
            private static void UJ1_11_7()
            {
                #region main
                string en = "UJ1OFF";
                double Uxxx; double U1 = 0; double U2 = 0; double Uzdroje = 0;

                BINNastav(32);
                ZNastav(3.7, 0);
                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.QvOVCI, MUX3.IZ20b, MUX4.NC, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.UM, 0);
                wait.ms(100);
                MCti(out U1);   //7,35V
                // Worked example: a reading of 7.35 V here would give a source setting of 0.05 V.
                // Both U1 and U2 are read with the same routing, so their difference is what the
                // later steps correct for.
                Uzdroje = 7.40 - U1;
                ZNastav(Uzdroje, 0);
                wait.ms(100);
                MCti(out U2);   //aktuální až po nastavení zdroje
                //lavý fáz. posuv - test fáz. porovnávače (UJ13) v 3. kvadrantu
                U1 = Uzdroje - U2;
                // From here on U1 holds the offset, not a measured voltage. Every ZNastav below
                // adds it to the nominal level.
                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                wait.ms(200);
                // The source is walked down in 200 ms steps from 2.9 V to 2.45 V, plus the offset,
                // instead of being set straight to the final level. The UJ1OFF value is read only
                // after the last step.
                ZNastav(2.9 + U1, 0);
                wait.ms(200);
                ZNastav(2.7 + U1, 0);
                wait.ms(200);
                ZNastav(2.6 + U1, 0);
                wait.ms(200);
                ZNastav(2.55 + U1, 0);
                wait.ms(200);
                ZNastav(2.45 + U1, 0);
                wait.ms(200);
                CtiPrumer(out Uxxx, 200, 1000);
                frm.Uloz_do_table(en, Uxxx.ToString(), 3);
                #endregion

                #region UJ11 setup

                // The UJ11 and UJ7 OFF readings reuse the last low source level, 2.45 V plus the
                // offset. Only the routing changes between them, so they must stay after the
                // step-down sequence.
                en = "UJ11OFF";
                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.NC, MUX3.IZKRATa, MUX4.NC, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);

                #endregion

                #region UJ11_MIN (limit port 2)
                wait.ms(200);
                CtiPrumer(out Uxxx, 200, 1000);
                frm.Uloz_do_table(en, Uxxx.ToString(), 3);
                #endregion

                #region UJ7 setup

                en = "UJ7OFF";
                // Only the fourth DMUX argument changes from 2 to 1 here. The MUX routing set for
                // UJ11 stays in place for the UJ7 reading.
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                #endregion

                #region UJ7_MIN (limit port 1)
                wait.ms(200);
                CtiPrumer(out Uxxx, 200, 1000);
                frm.Uloz_do_table(en, Uxxx.ToString(), 3);
                #endregion

                #region UJ1 setup

                en = "UJ1ON";

                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.QvOVCI, MUX3.IZ20b, MUX4.NC, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a);
                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);

                // The step back up goes through 3.0 V to 3.2 V, plus the same offset, before the
                // ON readings. The UJ11ON and UJ7ON readings below are taken at this level.
                ZNastav(3 + U1, 0);
                wait.ms(100);
                ZNastav(3.2 + U1, 0);
                #endregion

                #region UJ1_MAX (limit OZ)
                wait.ms(200);
                CtiPrumer(out Uxxx, 200, 1000);
                frm.Uloz_do_table(en, Uxxx.ToString(), 3);
                #endregion
                #region UJ11 setup

                en = "UJ11ON";

                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.NC, MUX3.IZKRATa, MUX4.NC, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);

                #endregion

                #region UJ11_MAX (limit port 2)
                wait.ms(200);
                CtiPrumer(out Uxxx, 200, 1000);
                frm.Uloz_do_table(en, Uxxx.ToString(), 3);
                #endregion

                #region UJ7 setup

                en = "UJ7ON";
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                #endregion

                #region UJ7_MAX (limit port 1)
                wait.ms(200);
                CtiPrumer(out Uxxx, 200, 1000);
                frm.Uloz_do_table(en, Uxxx.ToString(), 3);
                #endregion
            }

            /// <summary>
            /// Measures a reference voltage U170R and a second voltage, then derives a current as
            /// |160 · U / U170R|. The same value is stored for both RGB2-C6_MIN and RGB2-C6_MAX.
            /// For example, U170R = 3.2 and UIRGB2xC6 = 0.02 give 160 · 0.02 / 3.2 = 1.0.
            /// </summary>
            private static void RGB2_C6()
            {
                #region RGB2-C6
                string en = "RGB2-C6_MIN";
                double U170R = 0, UIRGB2xC6 = 0;

                ZNastav(3.7, 0);

                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.QvOVCI, MUX3.IZ20b, MUX4.NC, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a);
                DMUXNastav(0, 0, 6, 0, 0, 0, 4, 0);

                MNastav(Tester.MERVST.UM, 0);
                BINNastav(18);

                wait.ms(200);
                CtiPrumer(out U170R, 100, 1000);
                // Only the DMUX routing changes between the two readings. The source, switches and
                // meter mode stay as set for the reference reading.
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                CtiPrumer(out UIRGB2xC6, 100, 1000);
                // If U170R reads 0, the double division gives Infinity or NaN instead of throwing,
                // and that text is what gets stored.
                double I_RGB2xC6 = Math.Abs(160 * UIRGB2xC6 / U170R);
                frm.Uloz_do_table(en, I_RGB2xC6.ToString(), 3);
                frm.Uloz_do_table("RGB2-C6_MAX", I_RGB2xC6.ToString(), 3);
                #endregion
            }

            /// <summary>
            /// Works the same way as RGB2_C6, except that binary switch pattern 40 is used. For the
            /// second reading the third DMUX argument is also switched to 2.
            /// </summary>
            private static void RGB1_C6()
            {
                #region RGB1-C6
                string en = "RGB1-C6_MIN";
                double U170R = 0, UIRGB1xC6 = 0;

                ZNastav(3.7, 0);

                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.QvOVCI, MUX3.IZ20b, MUX4.NC, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a);
                DMUXNastav(0, 0, 6, 0, 0, 0, 4, 0);

                MNastav(Tester.MERVST.UM, 0);
                BINNastav(40);

                wait.ms(200);
                CtiPrumer(out U170R, 100, 1000);
                DMUXNastav(0, 0, 2, 0, 0, 0, 1, 0);
                CtiPrumer(out UIRGB1xC6, 100, 1000);
                double I_RGB1xC6 = Math.Abs(160 * UIRGB1xC6 / U170R);
                frm.Uloz_do_table(en, I_RGB1xC6.ToString(), 3);
                frm.Uloz_do_table("RGB1-C6_MAX", I_RGB1xC6.ToString(), 3);
                #endregion
            }

            /// <summary>
            /// Takes the reference voltage U170R in voltage mode, then reroutes MUX2 to QtxtOUT and
            /// switches the meter to current mode (IM) for the second reading. Itxt = 160 · UItxt /
            /// U170R is stored under both ROM_MIN and ROM_MAX. Unlike the RGB routines there is no
            /// Math.Abs, so a negative result keeps its sign.
            /// </summary>
            private static void ROM()
            {
                #region ROM
                string en = "ROM_MIN";
                double U170R = 0, UItxt = 0;

                ZNastav(3.7, 0);

                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.QvOVCI, MUX3.IZ20b, MUX4.NC, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a);
                DMUXNastav(0, 0, 6, 0, 0, 0, 4, 0);

                MNastav(Tester.MERVST.UM, 0);
                BINNastav(34);

                wait.ms(200);
                CtiPrumer(out U170R, 100, 1000);
                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.QtxtOUT, MUX3.IZ20b, MUX4.NC, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a);
                DMUXNastav(0, 0, 3, 0, 0, 0, 3, 0);
                MNastav(Tester.MERVST.IM, 0);
                wait.ms(200);
                CtiPrumer(out UItxt, 100, 1000);
                double Itxt = 160 * UItxt / U170R;
                frm.Uloz_do_table(en, Itxt.ToString(), 3);
                frm.Uloz_do_table("ROM_MAX", Itxt.ToString(), 3);
                #endregion
            }

            /// <summary>
            /// Sets 3.7 V and reads the supply as the device sees it. It then sets the source to
            /// the value KalibraceU returns for the 3.7 V target and that reading. Next it routes
            /// the DS2756 path and sends a request. Word 8 of the reply is decoded as the battery
            /// voltage and stored as UBAT_MIN and UBAT_MAX.
            /// </summary>
            private static void UBAT()
            {
                #region UBAT
                string en = "UBAT_MIN";
                double Nast_Zdroj = 0; double UBAT = 0;

                ZNastav(3.7, 0);
                MNastav(Tester.MERVST.UM, 0);

                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.QvOVCI, MUX3.IZ20b, MUX4.NC, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);

                //seřízení
                BINNastav(32);

                wait.ms(100);
                MCti(out UBAT);

                Nast_Zdroj = KalibraceU(3.7, UBAT, 1);
                ZNastav(Nast_Zdroj, 0);
                wait.ms(100);

                // This routing (MUX2/MUX3 to SSout, MUX4 to DB0, DMUX 7, 7, 4) is the same in
                // every routine that sends the sf4 request with SProved.
                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.SSout, MUX3.SSout, MUX4.DB0, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a);
                DMUXNastav(0, 0, 7, 7, 4, 0, 0, 0);
                wait.ms(200);

                // The same four-word request appears in UBAT, IZ20 and UBAT_B. Word 8 of the reply
                // is passed to Volts_decodeDS2756, and IZ20 passes word 9 to Curr_decodeDS2756.
                ushort[] sf4 = { 3, 794, 52329, 0 };
                ushort[] sf4_res;
                SProved(sf4, out sf4_res);
                double UDS2756 = Volts_decodeDS2756(sf4_res[8]);
                frm.Uloz_do_table(en, UDS2756.ToString(), 3);
                frm.Uloz_do_table("UBAT_MAX", UDS2756.ToString(), 3);
                #endregion
            }

            /// <summary>
            /// Calibrates the source as UBAT does. It then measures a reference current as UIZ20 /
            /// 160 and stores it as IZ20_1W_ETAL. Next it reads the current the DS2756 reports and
            /// stores the difference, reference minus reported, as both IZ20_1W_MIN and
            /// IZ20_1W_MAX. For example, UIZ20 = 1.6 gives 0.01. A reported 0.0095 then gives
            /// 0.0005.
            /// </summary>
            private static void IZ20()
            {
                #region IZ20
                string en = "IZ20_1W_ETAL";
                double Nast_Zdroj = 0; double UBAT = 0; double UIZ20 = 0;
                ZNastav(3.7, 0);
                MNastav(Tester.MERVST.UM, 0);

                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.QvOVCI, MUX3.IZ20b, MUX4.NC, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                //seřízení
                BINNastav(32);

                wait.ms(100);
                MCti(out UBAT);

                Nast_Zdroj = KalibraceU(3.7, UBAT, 1);
                ZNastav(Nast_Zdroj, 0);
                wait.ms(100);

                //měření etalonu proudové reference
                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.QvOVCI, MUX3.IZ20b, MUX4.NC, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a);
                DMUXNastav(0, 0, 6, 0, 0, 0, 4, 0);
                BINNastav(34);
                wait.ms(100);
                CtiPrumer(out UIZ20, 100, 1000);
                double I_IZ20 = UIZ20 / 160;
                frm.Uloz_do_table(en, I_IZ20.ToString(), 3);

                //měření aktuální proudové reference
                en = "IZ20_1W_MIN";
                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.SSout, MUX3.SSout, MUX4.DB0, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a);//OUTPUT
                DMUXNastav(0, 0, 7, 7, 4, 0, 0, 0);


                wait.ms(200);
                ushort[] sf4 = { 3, 794, 52329, 0 };
                ushort[] sf4_res;
                SProved(sf4, out sf4_res);
                // Word 9 of the reply is decoded with R_1Wire as the second argument. The sign of
                // curr carries into the subtraction below.
                double curr = Curr_decodeDS2756(sf4_res[9], R_1Wire);
                //v test driveru
                double IIZ20 = I_IZ20 - curr;

                // The switches are cleared before the results are stored, so no later step in this
                // routine runs with pattern 34 still set.
                BINNastav(0);
                frm.Uloz_do_table(en, IIZ20.ToString(), 3);
                frm.Uloz_do_table("IZ20_1W_MAX", IIZ20.ToString(), 3);
                #endregion
            }

            /// <summary>
            /// Reads the DS2756 voltage with the switches cleared and MUX6 not connected, without
            /// setting the source first. Whatever source level the previous routine left stays in
            /// place.
            /// </summary>
            private static void UBAT_B()
            {
                #region UBAT_B
                string en = "UBAT_B_MIN";
                BINNastav(0);

                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.SSout, MUX3.SSout, MUX4.DB0, MUX5.NC, MUX6.NC, MUX7.IZ20a);
                DMUXNastav(0, 0, 7, 7, 4, 0, 0, 0);
                wait.ms(200);

                ushort[] sf4 = { 3, 794, 52329, 0 };
                ushort[] sf4_res;
                SProved(sf4, out sf4_res);
                double UBAT = Volts_decodeDS2756(sf4_res[8]);
                frm.Uloz_do_table(en, UBAT.ToString(), 3);
                frm.Uloz_do_table("UBAT_B_MAX", UBAT.ToString(), 3);
                #endregion
            }

            /// <summary>
            /// Reads UGB2 in voltage mode with all DMUX channels at 0 and stores it under the plain
            /// name UGB2, with no _MIN/_MAX pair. It then switches to current mode, routes MUX2 to
            /// QtxtOUT and divides that reading by 8. For example, 0.4 becomes 0.05, stored as
            /// IGB2-C6_MIN and IGB2-C6_MAX.
            /// </summary>
            private static void UGB2_IGB2_C6()
            {
                #region UBAT_G2_IGB2_C6
                string en = "UGB2";
                double UGB2 = 0.0;
                BINNastav(0);
                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.QvOVCI, MUX3.IZ20b, MUX4.NC, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.UM, 0);
                wait.ms(200);
                CtiPrumer(out UGB2, 100, 1000);

                //UGB2
                frm.Uloz_do_table(en, UGB2.ToString(), 3);

                double IGB2_C6;
                //IGB2_C6
                en = "IGB2-C6_MIN";
                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.QtxtOUT, MUX3.IZ20b, MUX4.NC, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a);
                MNastav(Tester.MERVST.IM, 0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                wait.ms(200);
                CtiPrumer(out IGB2_C6, 100, 1000);
                // IGB2_C6 is reused: it holds the raw reading first and the scaled value
                // afterwards. UIGB2_C6 keeps the raw reading for the division.
                double UIGB2_C6 = IGB2_C6;
                IGB2_C6 = UIGB2_C6 / 8;
                frm.Uloz_do_table(en, IGB2_C6.ToString(), 3);
                frm.Uloz_do_table("IGB2-C6_MAX", IGB2_C6.ToString(), 3);
                #endregion
            }

            /// <summary>
            /// Mirrors UGB2_IGB2_C6, with the third DMUX argument set to 2 for both readings. The
            /// same divide-by-8 scaling applies, and UGB1 is stored under its plain name.
            /// </summary>
            private static void UGB1_IGB1_C6()
            {
                #region UGB1_IGB1_C6
                string en = "UGB1";
                double UGB1 = 0.0;
                BINNastav(0);
                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.QvOVCI, MUX3.IZ20b, MUX4.NC, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a);
                DMUXNastav(0, 0, 2, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.UM, 0);
                wait.ms(200);
                CtiPrumer(out UGB1, 100, 1000);

                //UGB1
                frm.Uloz_do_table(en, UGB1.ToString(), 3);

                double IGB1_C6;
                //IGB1_C6
                en = "IGB1-C6_MIN";
                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.QtxtOUT, MUX3.IZ20b, MUX4.NC, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a);
                DMUXNastav(0, 0, 2, 0, 0, 0, 1, 0);
                MNastav(Tester.MERVST.IM, 0);
                wait.ms(200);
                CtiPrumer(out IGB1_C6, 100, 1000);
                double UIGB1_C6 = IGB1_C6;
                IGB1_C6 = UIGB1_C6 / 8;
                frm.Uloz_do_table(en, IGB1_C6.ToString(), 3);
                frm.Uloz_do_table("IGB1-C6_MAX", IGB1_C6.ToString(), 3);
                #endregion
            }

            /// <summary>
            /// Closes switch pattern 1 and reads a voltage, dividing it by 3.522. For example,
            /// 1.761 gives 0.5, stored as IZKRAT_MIN and IZKRAT_MAX. It then reroutes to DMUX
            /// channel 1 and reads UC6 while pattern 1 is still set. Only after that are the
            /// switches cleared.
            /// </summary>
            private static void IZKRAT_UC6()
            {
                #region IZKRAT_UC6
                string en = "IZKRAT_MIN";
                double UIZKRATa = 0.0;
                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.QvOVCI, MUX3.IZ20b, MUX4.NC, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a);
                DMUXNastav(0, 0, 5, 0, 0, 0, 3, 0);
                MNastav(Tester.MERVST.UM, 0);
                BINNastav(1);
                wait.ms(100);
                MCti(out UIZKRATa);
                double IIZKRATa = UIZKRATa / 3.522;
                frm.Uloz_do_table(en, IIZKRATa.ToString(), 3);
                frm.Uloz_do_table("IZKRAT_MAX", IIZKRATa.ToString(), 3);

                //UC6
                en = "UC6";
                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.QvOVCI, MUX3.IZ20b, MUX4.NC, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                // UIZKRATa is reused for the UC6 voltage, and that raw reading is stored unscaled.
                MCti(out UIZKRATa);
                BINNastav(0);
                frm.Uloz_do_table(en, UIZKRATa.ToString(), 3);
                #endregion
            }
        }
        #endregion 06M

        #region 06MS

        public static partial class d_omezovace_LP06MS
        {
            #region vstupy pro napájecí baterie
            /// <summary>
            /// Constant 0.1 for the second argument of Curr_decodeDS2756. DatCasInic in this class
            /// passes a literal 1 there instead.
            /// </summary>
            private const double R_1Wire = 0.1;
            // Battery voltage set on the source Z0 (U_BAT_RAW: the same voltage on Z1, not calibrated)
            static class Jmereni
            {
                public const double U_BAT = 3.7, U_BAT_RAW = U_BAT;
            }
            #endregion

            // 2.17. Testování parametrů přístroje



            static bool test_s_baterkou;


            // Sub main
            public static void Parametry()
            {



                // The grid's DataSource is cast before the try block, so a failed cast throws
                // without reaching Tester_Close.
                DataTable t = (System.Data.DataTable)frm.grid.DataSource;


                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are selected.
                    // Otherwise the empty filter selects every row. The early return on no rows
                    // still passes through the finally block, so Tester_Close runs even though
                    // Tester_Open was never reached.
                    DataRow[] dr_t = t.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (dr_t == null || dr_t.Length.Equals(0)) return;
                    Tester_Open("PPZ282", 10);

                    //<<<<<<<===== 06MS měří i s bat. napájením
                    test_s_baterkou = JeBaterka();

                    // Battery detection runs before the tester reset. The result stays in
                    // test_s_baterkou for the whole loop and is also read by DatCasInic.
                    NulujTester(0);

                    // vybrané parametry hodnot najdi podle jména v DataTable a zavolej odpovídající funkci
                    foreach (DataRow r in dr_t)
                    {
                        string p_name = r["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(p_name)) continue;//název bez parametru
                        // One routine serves several names, such as UJ10_MIN and UJ10_MAX. This
                        // check is what keeps the routine from running again for a later row whose
                        // value it already stored.
                        if (!string.IsNullOrEmpty(Namereno(p_name))) continue; // název je už naměřen (a přijat), měření se nebude opakovat

                        frm.Blikej_gridem(p_name);

                        // Names not listed here fall to the default branch and are skipped
                        // silently. A guard that throws leaves the loop, so every remaining
                        // selected row goes unmeasured in this run.
                        switch (p_name)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Testy.Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            // BAT_TYP shares a branch with DatCasInic because that routine reads
                            // the BAT_TYP value and stores it back.
                            case "DatCasInic":
                            case "BAT_TYP":
                                DatCasInic();
                                break;

                            // voláno podle jmen parametrů
                            // vstupní kontrola
                            case "IKL_MIN":
                            case "IKL_MAX":
                                // These guards are the inverse of the 06MS guards below: input
                                // checks and 06M tests require that no batteries are detected.
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                IKL();
                                break;
                            case "IKLUM":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                IKLUM();
                                break;

                            //06M testy
                            // UJ10 UJ12 UJ11 UJ5
                            case "UJ10_MIN":
                            case "UJ10_MAX":
                            case "UJ12_MIN":
                            case "UJ12_MAX":
                            case "UJ11_MIN":
                            case "UJ11_MAX":
                            case "UJ5_MIN":
                            case "UJ5_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UJ10_12_11_5();
                                break;
                            // UJ10 UJ23
                            case "UJ10-23":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UJ10_23();
                                break;
                            // R1
                            case "R1_MIN":
                            case "R1_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                R1();
                                break;
                            // R47
                            case "R47_MIN":
                            case "R47_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                R47();
                                break;
                            // IZKRAT, IZKRATQ1, Q2, Q3
                            case "IZKRAT_MIN":
                            case "IZKRAT_MAX":
                            case "IZKRAT_Q1_MIN":
                            case "IZKRAT_Q1_MAX":
                            case "IZKRAT_Q2_MIN":
                            case "IZKRAT_Q2_MAX":
                            case "IZKRAT_Q3_MIN":
                            case "IZKRAT_Q3_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                IZKRAT_Q1_Q2_Q3();
                                break;
                            // UJ6, UJ20, UJ14, UJ18, UJ19
                            case "UJ6_MIN":
                            case "UJ6_MAX":
                            case "UJ20_MIN":
                            case "UJ20_MAX":
                            case "UJ14_MIN":
                            case "UJ14_MAX":
                            case "UJ18_MIN":
                            case "UJ18_MAX":
                            case "UJ19_MIN":
                            case "UJ19_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UJ6_19();
                                break;
                            case "UBAT_MIN":
                            case "UBAT_MAX":
                            case "IZ1W10_ETAL":
                            case "IZ1W10_MIN":
                            case "IZ1W10_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UBAT_IZ1W10();
                                break;
                            case "UD5_MIN":
                            case "UD5_MAX":
                            case "UD6_MIN":
                            case "UD6_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UD5_6();
                                break;

                            //06MS testy
                            case "UBAT_B_MIN":
                            case "UBAT_B_MAX":
                                // Battery-only tests throw when JeBaterka found no batteries. The
                                // finally block still closes the tester.
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UBAT_B();
                                break;
                            case "UGB1_MIN":
                            case "UGB1_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UGB1();
                                break;
                            case "UGB2_MIN":
                            case "UGB2_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UGB2();
                                break;
                            case "IZ600_MIN":
                            case "IZ600_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                IZ600();
                                break;
                            case "UGB1Z_MIN":
                            case "UGB1Z_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UGB1Z();
                                break;
                            case "UGB2Z_MIN":
                            case "UGB2Z_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UGB2Z();
                                break;
                            default: break;
                        }
                    }
                }
                finally { Tester_Close(); }
            }

            /// <summary>
            /// Routes the battery input to the meter in voltage mode and reads it once. Below −2 V
            /// it throws, reporting reversed polarity; above 2 V it reports batteries present. For
            /// example, 3.9 returns true, 0.5 returns false, and −3 throws. Any value from −2 to 2
            /// inclusive counts as no batteries.
            /// </summary>
            static private bool JeBaterka()
            {
                double U = 0;
                //vynulovat zdroj, sepnout všechny předpěťové rezistory na variabilní napětí a propojit je na kanál B měřící jednotky, 
                //změřit napětí, když je menší než 2 V pak 06MS nemá baterky, když je větší než 2V pak 06MS má baterky
                MUXNastav(MUX0.IZKRATa, MUX1.IGB2, MUX2.NC, MUX3.IZ20b, MUX4.NC, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.UM, 0);
                wait.ms(200);
                MCti(out U);
                if (U < -2) throw new Exception("Záporné napětí, přepólovaný kabel");
                return U > 2;
            }

            /// <summary>
            /// Programs the DS2756 and checks the result. It zeroes a register, then writes a
            /// correction derived from the measured current, and checks a status bit after a write.
            /// It reads the serialized block at 0xB0 into cc and updates its fields, then writes
            /// the block back and copies it. After that it checks the current is zero, and re-reads
            /// the block to compare it with cc. The DatCasInic value is stored only when the
            /// read-back matches.
            /// </summary>
            static private void DatCasInic()
            {
                string en = "DatCasInic";
                EEPROM.WRITE_DS2756_EEPROM_1 cc = new EEPROM.WRITE_DS2756_EEPROM_1();
                EEPROM.WRITE_DS2756_EEPROM_1 cc2 = new EEPROM.WRITE_DS2756_EEPROM_1();
                bool Repase = frm.FindControl("Repase") != null;

                if (!test_s_baterkou)
                {
                    // With batteries present the switches are left as they are. Without them,
                    // pattern 16 is set before any 1-Wire traffic.
                    BINNastav(16); //spínač 1. přístroje na ON, spínač 2. přístroje pro přeubtí bat. napájení na OFF
                }
                ZNastav(3, 0);
                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.SSout, MUX3.SSout, MUX4.DB0, MUX5.NC, MUX6.IZKRATb, MUX7.IZ20a); //OUTPUT
                DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);
                byte[] data;
                // The buffer holds three header bytes followed by the serialized structure. Index
                // 4 is also written directly further down, so StructSize must be at least 2. Byte
                // 0 is set once and reused by every command.
                byte[] Write_LOCK = new byte[3 + cc.StructSize];
                Write_LOCK[0] = 0xCC; Write_LOCK[1] = 0x6C; Write_LOCK[2] = 0x33; Write_LOCK[3] = 0x00; //přibalit nulování před budoucí všemi funkcemi
                // For each SProved call, the count argument matches how many leading bytes of
                // Write_LOCK were filled for that step. That is 4 for address plus value, 5 for
                // two values, 3 for address only, and the full length for the block. Reads pass 20
                // and take their results from data[4] onward.
                SProved(Tester.SFUNKCE.DSHID, 4, 0, Write_LOCK, out data);

                wait.ms(100);
                ushort[] sf4_1 = { 3, 794, 52329, 0 };
                ushort[] sf4_res_1;
                SProved(sf4_1, out sf4_res_1);
                double curr = Curr_decodeDS2756(sf4_res_1[9], 1);
                // The correction is −ceil(curr / 0.015625), with 0.015625 equal to 1/64, cast
                // through int to byte. In the default unchecked context, a negative result wraps
                // around. For example, curr = 0.05 gives 3.2, ceiling 4, written as −4, i.e. byte
                // 252. curr = −0.03 gives −1.92, ceiling −1, written as 1. This reading is taken
                // after the zeroing write above.
                Write_LOCK[1] = 0x6C; Write_LOCK[2] = 0x33; Write_LOCK[3] = (byte)(int)(Math.Ceiling(curr / 0.015625) * -1); //proud v DS2756 nulovat
                SProved(Tester.SFUNKCE.DSHID, 4, 0, Write_LOCK, out data);

                Write_LOCK[1] = 0x6C; Write_LOCK[2] = 0x07; Write_LOCK[3] = 0x7C; //Write WPR 0,64V na HW 
                SProved(Tester.SFUNKCE.DSHID, 4, 0, Write_LOCK, out data);
                Write_LOCK[1] = 0x69; Write_LOCK[2] = 0x07;
                SProved(Tester.SFUNKCE.DSHID, 3, 20, Write_LOCK, out data); //kontrola WPR
                // data[4] >> 6 keeps only the top two bits, so the check passes only when they are
                // 01. A value of 0x40–0x7F passes, while 0xC0 or 0x3F throws.
                if (!((data[4] >> 6).Equals(1))) throw new Exception("fce DatCasInic (LOCK!=1)");

                Write_LOCK[1] = 0x6C; Write_LOCK[2] = 0x10; Write_LOCK[3] = 0x00; Write_LOCK[4] = 0x00; //datum a čas?? (0x12 - 0x16)?
                SProved(Tester.SFUNKCE.DSHID, 5, 0, Write_LOCK, out data);
                Write_LOCK[1] = 0x69; Write_LOCK[2] = 0xB0; //přečeti DATUM a ČAS
                SProved(Tester.SFUNKCE.DSHID, 3, 20, Write_LOCK, out data);

                // cc is filled from the reply starting at index 4. The fields not overwritten
                // below keep the values already in the device.
                cc.Deserialize(data, 4);
                // Convert.ToUInt32 throws on empty or non-numeric text in the serial-number box.
                // That would abort the routine after some registers have already been written.
                cc.VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
                cc.VerzeHW = HeliosVER_DPS();
                cc.DatCasInic = GenDB.DB.GetServerDateTime(GenDB.DB.Con);

                // BAT_TYP must parse as a byte (0–255), or the routine throws before anything is
                // written to the block.
                if (!byte.TryParse(Hodnota("BAT_TYP"), out cc.StopMod)) throw new Exception("Hodnota parametru BAT_TYP nenalezena");
                cc.Spotreba = 0;
                // The repair counter is reset to 0 unless a Repase control exists, batteries are
                // present and the box is checked. In that case the value read from the device is
                // incremented, so 2 becomes 3. When the control is missing, the first operand is
                // already true, so the cast is never evaluated.
                if (!(Repase && test_s_baterkou) || !((CheckBox)frm.FindControl("Repase")).Checked) cc.PocetRepasi = 0;
                else cc.PocetRepasi++;

                // Same write and top-two-bits check as before, repeated right before the
                // serialized block is written.
                Write_LOCK[1] = 0x6C; Write_LOCK[2] = 0x07; Write_LOCK[3] = 0x7C; //Write Memory ECON 0x1C tj. 3,5 let
                SProved(Tester.SFUNKCE.DSHID, 4, 0, Write_LOCK, out data);
                Write_LOCK[1] = 0x69; Write_LOCK[2] = 0x07;
                SProved(Tester.SFUNKCE.DSHID, 3, 20, Write_LOCK, out data); //kontrola LocECON
                if (!((data[4] >> 6).Equals(1))) throw new Exception("fce DatCasInic (LOCK!=1)");

                Write_LOCK[1] = 0x6C; Write_LOCK[2] = 0xB0; //Write Serializační data  0xB0 do 0xFF
                // The structure is serialized into the buffer after the three header bytes. The
                // whole buffer length is then sent in one write.
                cc.Serialize(Write_LOCK, 3);
                SProved(Tester.SFUNKCE.DSHID, Write_LOCK.Length, 0, Write_LOCK, out data);

                Write_LOCK[1] = 0x48; Write_LOCK[2] = 0xB0; //prov. kopíruj serializační data do EEPROMU
                SProved(Tester.SFUNKCE.DSHID, 3, 0, Write_LOCK, out data);


                // Without batteries, the source is dropped to 0 V for 500 ms and brought back to 3
                // V before verification. With batteries, this power cycle is skipped.
                if (!test_s_baterkou) //se spínačem 2. se pokus o kopii provést vždy
                {
                    //uzavři prázdné baterie
                    ZNastav(0, 0);
                    wait.ms(500);
                    ZNastav(3, 0);
                    wait.ms(100);
                }
                //kontroluj zdar
                ushort[] sf4_2 = { 3, 794, 52329, 4096 };
                ushort[] sf4_res_2;
                SProved(sf4_2, out sf4_res_2);
                curr = Curr_decodeDS2756(sf4_res_2[9], 1);
                string v = string.Empty;
                // The magnitude is rounded to three decimals by formatting and re-parsing in the
                // current culture. For example, 0.0004 becomes 0.000 and passes, while 0.0006
                // becomes 0.001 and throws.
                double d = Math.Abs(curr); d = Convert.ToDouble(d.ToString("0.000"));
                if (!d.Equals(0)) throw new Exception("Nepodařilo se vynulovat proud. reg. v 1Wire(proudDS2756=" + curr.ToString("0.000") + ", a má být 0,000A)");

                Write_LOCK[1] = 0x69; Write_LOCK[2] = 0xB0; //přečeti Seriální data
                SProved(Tester.SFUNKCE.DSHID, 3, 20, Write_LOCK, out data);
                cc2.Deserialize(data, 4);
                // When the re-read block differs from cc, v stays empty. An empty DatCasInic value
                // is stored instead of an exception being thrown.
                if (cc.IsEqual(cc2)) v = cc2.DatCasInic.ToString();

                frm.Uloz_do_table(en, v);
                // BAT_TYP and the repair count are stored from the re-read copy cc2, not from the
                // values prepared in cc.
                frm.Uloz_do_table("BAT_TYP", cc2.StopMod.ToString());
                if (Repase)
                    frm.Uloz_do_table("Repase", cc2.PocetRepasi.ToString());
            }

            /// <summary>
            /// Sets the DS2756 sleep-mode byte. It does the same write and top-two-bits check as
            /// DatCasInic, writes 0x20 at address 0x31, copies it, then recalls and re-reads it.
            /// The final check requires data[4] &gt;&gt; 5 to equal 1, meaning the top three bits
            /// are 001. Written value 0x20 passes; 0x60 would give 3 and throw. Only the first four
            /// bytes of the 19-byte buffer are used.
            /// </summary>
            private static void Uspor_mod_DS2756()
            {
                byte[] data;
                byte[] Write_LOCK = new byte[19]; //obecná definice
                Write_LOCK[0] = 0xCC;

                // Unlike DatCasInic, this routine sets switch pattern 16 whether or not batteries
                // are present, and leaves MUX6 unconnected.
                BINNastav(16);
                ZNastav(3, 0);
                MUXNastav(MUX0.UJ12, MUX1.IGB2, MUX2.SSout, MUX3.SSout, MUX4.DB0, MUX5.NC, MUX6.NC, MUX7.IZ20a); //OUTPUT
                DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);

                Write_LOCK[1] = 0x6C; Write_LOCK[2] = 0x07; Write_LOCK[3] = 0x7C; //Write WPR 0,64V na HW 
                SProved(Tester.SFUNKCE.DSHID, 4, 0, Write_LOCK, out data);

                Write_LOCK[1] = 0x69; Write_LOCK[2] = 0x07;
                SProved(Tester.SFUNKCE.DSHID, 3, 20, Write_LOCK, out data); //kontrola WPR
                if (!((data[4] >> 6).Equals(1))) throw new Exception("fce Uspor_mod_DS2756(LOCK!=1)");

                Write_LOCK[1] = 0x6C; Write_LOCK[2] = 0x31; Write_LOCK[3] = 0x20;//Zápis Sleep Mode Control do 1tého bytu 0x31 paměti RAM
                SProved(Tester.SFUNKCE.DSHID, 4, 0, Write_LOCK, out data);
                Write_LOCK[1] = 0x48; Write_LOCK[2] = 0x31;
                SProved(Tester.SFUNKCE.DSHID, 3, 0, Write_LOCK, out data); //Prov.kop. Sleep Mode Control do EEPROMU  0x31  (0= normal mode, 1= smart low power mode) 
                Write_LOCK[1] = 0xB8; Write_LOCK[2] = 0x31;
                SProved(Tester.SFUNKCE.DSHID, 3, 0, Write_LOCK, out data); //Prov.nahr. Sleep Mode Control zpátky do RAMky 0x31 
                Write_LOCK[1] = 0x69; Write_LOCK[2] = 0x31;
                SProved(Tester.SFUNKCE.DSHID, 3, 20, Write_LOCK, out data); //Prov.kontrola že se opravdu přesunul 0x31 do EEPROMky
                if (!((data[4] >> 5).Equals(1))) throw new Exception("fce Uspor_mod_DS2756(PMOD!=1)");
            }
        }
        #endregion 06MS
    }
}
