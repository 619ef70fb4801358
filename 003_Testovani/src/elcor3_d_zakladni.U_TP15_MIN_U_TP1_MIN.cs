/*
 * Runs two fixed measurement sequences on test hardware and records each result in the form's
 * table. Each step sets a test name, routes signals, optionally selects a meter mode with MNastav,
 * waits, reads a value, then stores that one value twice: under the MIN name and under the same
 * name with "MIN" replaced by "MAX". Routing follows one pattern: disable both DMUX units, set all
 * eight MUX channels, then call DMUXNastav for one Modbus address. Some values come instead from a
 * reply to Protokol5Toshiba over usbC0, read at fixed byte offsets while VPP_EN on PC55 is held
 * on. MUX settings, BIN outputs and the meter mode persist from one step to the next, so
 * reordering or deleting a step changes the conditions of the steps after it.
 */
using System;
using System.IO.Ports;
using System.Resources;
using System.Windows.Forms;

using Telves.Comms.Core.Enums;
using FTD2XX_NET;

using Ciselniky;
using System.Management;
using System.Security.Cryptography;
using KeyManager;

using FTD2XX_NET;
using Myarray;
using PELMELIO;
using static Testovani.Testy.TEST;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_d_zakladni
        {
            /// <summary>
            /// Measures the U_TP*, U_D*, IKL_BATZ36*, VCC_P and ZAL_BAT_MEAS values in a fixed
            /// order, changing the ZNastav setting twice partway through. Steps that call neither
            /// MNastav nor MUXNastav inherit the routing and mode of the step before them. Like
            /// U_TP1_MIN, it opens with OdpojSignal, VybijKondy and Zapni_zdroje, and closes with
            /// OdpojSignal.
            /// </summary>
            internal static void U_TP15_MIN()
            {
                OdpojSignal();
                VybijKondy();
                // Same opening as U_TP1_MIN except for the second argument, 3 here and 0 there;
                // the 500 ms wait comes before any output is switched.
                Zapni_zdroje(3.6, 3);
                wait.ms(500);

                // These two IO148 outputs are set here and never set false in this method, so they
                // stay on for every step below.
                BINNastav(Tester.BINPIN.V_BAT_DIREKT, true, ModbusPPZ.ADDR.PPZ_IO148);
                BINNastav(Tester.BINPIN.OPERACE_EDT, true, ModbusPPZ.ADDR.PPZ_IO148);

                double value;
              
                string testName = "U_TP15_MIN";

                // Disabling both DMUX units before MUXNastav puts each MUX change in place before
                // DMUXNastav selects an input; the 100 ms wait after DMUXNastav comes before any
                // reading.
                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);

                MUXNastav(Tester.MUX0.MUX_NASTAV_5BIT, Tester.MUX1.MUX_NASTAV_5BIT, Tester.MUX2.MUX_NASTAV_5BIT,
                Tester.MUX3.MUX_NASTAV_5BIT, Tester.MUX4.MUX_NASTAV_5BIT, Tester.MUX5.MUX_NASTAV_5BIT, Tester.MUX6.BAT50k, Tester.MUX7.NIC);
                // Only the last DMUX field differs across U_TP15 (3), U_TP16 (4) and U_TP54 (5),
                // so those two later steps keep this MUX setting and the MereniUGND mode set
                // below.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(100);
                MNastav(Tester.MERVST.MereniUGND, 0);
                wait.ms(100);
                // MCti takes one reading with no settling loop, and the result is stored as is.
                MCti(out value);
                // Replace changes every "MIN" in the name, so "U_TP15_MIN" becomes "U_TP15_MAX"; a
                // name containing MIN anywhere else would be altered too. The last argument is 2
                // for voltage-mode steps and 1 for the current steps and U_TP55_47.
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);

                testName = "U_TP16_MIN";
                // No MNastav here, so the MereniUGND mode from U_TP15 still applies.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);

                testName = "U_TP54_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 5, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);

                testName = "U_TP57_36_MIN";
                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);

                MUXNastav(Tester.MUX0.MUX_NASTAV_5BIT, Tester.MUX1.MUX_NASTAV_5BIT, Tester.MUX2.MUX_NASTAV_5BIT, Tester.MUX3.MUX_NASTAV_5BIT, Tester.MUX4.MUX_NASTAV_5BIT, Tester.MUX5.POH_100_45K_ADC4, Tester.MUX6.BAT50k, Tester.MUX7.MUX_NASTAV_5BIT);
                // This step calls no MNastav, so it also reads in the MereniUGND mode selected for
                // U_TP15.
                DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(100);
                // The out value of CekejNaInterval is overwritten by CtiPrumer on the next line,
                // so the stored number is whatever CtiPrumer returns.
                CekejNaInterval(testName, out value, 3, 100, 3000, 0);
                CtiPrumer(out value, 100, 300);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);

                testName = "VCC_P_MIN";
                // VPP_EN is switched on before NastavKomunikaciHIE and the request, and switched
                // off again after the value is stored.
                BINNastav(Tester.BINPIN.VPP_EN, true, ModbusPPZ.ADDR.PPZ_PC55);
                NastavKomunikaciHIE();
                var buff = PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Cast_3);
                // BitConverter.ToSingle reads four bytes starting at offset 6 as a float in
                // machine byte order (little-endian on x86 and x64) and widens it to double.
                // ZAL_BAT_MEAS reads offset 10 of the same command's reply. A reply shorter than
                // offset plus four bytes makes this call throw.
                value = BitConverter.ToSingle(buff, 6);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);
                BINNastav(Tester.BINPIN.VPP_EN, false, ModbusPPZ.ADDR.PPZ_PC55);

                testName = "U_TP73_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);

                MUXNastav(Tester.MUX0.MUX_NASTAV_5BIT, Tester.MUX1.MUX_NASTAV_5BIT, Tester.MUX2.MUX_NASTAV_5BIT, Tester.MUX3.POH_100_45K_ADC0_5, Tester.MUX4.MUX_NASTAV_5BIT, Tester.MUX5.MUX_NASTAV_5BIT, Tester.MUX6.BAT50k, Tester.MUX7.MUX_NASTAV_5BIT);
                // This DMUXNastav call targets IO148 rather than PC55. MCti then reads in the
                // MereniUGND mode that is still selected.
                DMUXNastav(0, 0, 0, 7, 0, 0, 0, 0, ModbusPPZ.ADDR.PPZ_IO148);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);

                testName = "IKL_BATZ36_36_MIN";
                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);
                // Every MUX channel is set to MUX_NASTAV_5BIT, and no DMUXNastav follows the two
                // DMUXEnable(false) calls before the current reading.
                MUXNastav(Tester.MUX0.MUX_NASTAV_5BIT, Tester.MUX1.MUX_NASTAV_5BIT, Tester.MUX2.MUX_NASTAV_5BIT, Tester.MUX3.MUX_NASTAV_5BIT,
                    Tester.MUX4.MUX_NASTAV_5BIT, Tester.MUX5.MUX_NASTAV_5BIT, Tester.MUX6.MUX_NASTAV_5BIT, Tester.MUX7.MUX_NASTAV_5BIT);
                // Switching to MereniProudu lasts until U_D2 selects MereniUGND again.
                MNastav(Tester.MERVST.MereniProudu, 0);
                wait.ms(100);
                // The arguments to CekejNaInterval here (15000, 500) are larger than in the
                // voltage steps, and the table entry uses 1 instead of 2.
                CekejNaInterval(testName, out value, 3, 100, 15000, 500);
                CtiPrumer(out value, 100, 300);
                frm.Uloz_do_table(testName, value.ToString(), 1);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 1);

                testName = "ZAL_BAT_MEAS_MIN";
                BINNastav(Tester.BINPIN.VPP_EN, true, ModbusPPZ.ADDR.PPZ_PC55);
                NastavKomunikaciHIE();
                // A fresh Cast_3 request is made rather than reusing the VCC_P reply, so this
                // value reflects the device state after the current measurement.
                buff = PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Cast_3);
                value = BitConverter.ToSingle(buff, 10);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);
                BINNastav(Tester.BINPIN.VPP_EN, false, ModbusPPZ.ADDR.PPZ_PC55);

                testName = "U_D2_MIN";
                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);
                MUXNastav(Tester.MUX0.MUX_NASTAV_5BIT, Tester.MUX1.MUX_NASTAV_5BIT, Tester.MUX2.POH_100_45K_ADC1_6, Tester.MUX3.MUX_NASTAV_5BIT, Tester.MUX4.MUX_NASTAV_5BIT, Tester.MUX5.MUX_NASTAV_5BIT, Tester.MUX6.MUX_NASTAV_5BIT, Tester.MUX7.BAT50k);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 7, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(100);
                // PTRC stays on through U_D11 and is cleared only after that step, together with
                // OPERACE_EDT_INIC. Both U_D readings depend on that overlap.
                BINNastav(Tester.BINPIN.PTRC, true, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(500);
                // Restores MereniUGND after the IKL step. U_D11, U_TP57_27 and U_TP73_0 inherit
                // this mode because they call no MNastav.
                MNastav(Tester.MERVST.MereniUGND, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);

                testName = "U_D11_MIN";
                // Only the third DMUX field changes, from 1 to 0. The MUX setting and meter mode
                // stay as U_D2 left them.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 7, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(100);
                BINNastav(Tester.BINPIN.OPERACE_EDT_INIC, true, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(500);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);
                BINNastav(Tester.BINPIN.PTRC, false, ModbusPPZ.ADDR.PPZ_PC55);
                BINNastav(Tester.BINPIN.OPERACE_EDT_INIC, false, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(500);

                testName = "U_TP57_27_MIN";
                // From here until ZNastav(3.4, 3) below, every step runs under this 2.65 setting.
                // The 4000 ms wait separates the change from the first reading.
                ZNastav(2.65, 3);
                wait.ms(4000);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);
                MUXNastav(Tester.MUX0.MUX_NASTAV_5BIT, Tester.MUX1.MUX_NASTAV_5BIT, Tester.MUX2.MUX_NASTAV_5BIT, Tester.MUX3.MUX_NASTAV_5BIT,
                    Tester.MUX4.MUX_NASTAV_5BIT, Tester.MUX5.POH_100_45K_ADC4, Tester.MUX6.BAT50k, Tester.MUX7.MUX_NASTAV_5BIT);
                DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(100);
                // The fourth numeric argument is 4000 here, where the other U_TP57 steps use 3000.
                CekejNaInterval(testName, out value, 3, 100, 4000, 0);
                CtiPrumer(out value, 100, 300);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);

                testName = "U_TP73_0_MIN";
                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);
                MUXNastav(Tester.MUX0.MUX_NASTAV_5BIT, Tester.MUX1.MUX_NASTAV_5BIT,
                Tester.MUX2.MUX_NASTAV_5BIT, Tester.MUX3.POH_100_45K_ADC0_5, Tester.MUX4.MUX_NASTAV_5BIT, Tester.MUX5.MUX_NASTAV_5BIT, Tester.MUX6.BAT50k, Tester.MUX7.MUX_NASTAV_5BIT);
                // Same routing as U_TP73_1: the fourth DMUX field is 7 on IO148, and the reading
                // uses the MereniUGND mode carried over from U_D2.
                DMUXNastav(0, 0, 0, 7, 0, 0, 0, 0, ModbusPPZ.ADDR.PPZ_IO148);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);

                testName = "IKL_BATZ36_27_MIN";
                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);
                MUXNastav(Tester.MUX0.MUX_NASTAV_5BIT, Tester.MUX1.MUX_NASTAV_5BIT, Tester.MUX2.MUX_NASTAV_5BIT, Tester.MUX3.MUX_NASTAV_5BIT,
                    Tester.MUX4.MUX_NASTAV_5BIT, Tester.MUX5.MUX_NASTAV_5BIT, Tester.MUX6.MUX_NASTAV_5BIT, Tester.MUX7.MUX_NASTAV_5BIT);
                MNastav(Tester.MERVST.MereniProudu, 0);
                wait.ms(100);
                // This current step uses larger CekejNaInterval arguments and a 2000 passed to
                // CtiPrumer, compared with 300 in most voltage steps.
                CekejNaInterval(testName, out value, 3, 100, 7000, 1000);
                CtiPrumer(out value, 100, 2000);
                frm.Uloz_do_table(testName, value.ToString(), 1);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 1);

                testName = "U_TP55_47_MIN";
                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);
                // MUX2 and MUX7 are routed while both DMUX units are off. DMUXNastav on PC55 then
                // sets the third field to 3 and the last to 7 before MereniGND is chosen.
                MUXNastav(Tester.MUX0.MUX_NASTAV_5BIT, Tester.MUX1.MUX_NASTAV_5BIT, Tester.MUX2.POH_100_45K_ADC2_37_80K, Tester.MUX3.MUX_NASTAV_5BIT, Tester.MUX4.MUX_NASTAV_5BIT, Tester.MUX5.MUX_NASTAV_5BIT, Tester.MUX6.MUX_NASTAV_5BIT, Tester.MUX7.POH_8_2K_ADC3);
                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 7, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(100);
                MNastav(Tester.MERVST.MereniGND, 0);
                wait.ms(100);
                CekejNaInterval(testName, out value, 3, 100, 4000, 0);
                CtiPrumer(out value, 100, 1000);
                frm.Uloz_do_table(testName, value.ToString(), 1);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 1);

                testName = "VZAL_U_TP88_RZ_MIN";
                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);
                MUXNastav(Tester.MUX0.MUX_NASTAV_5BIT, Tester.MUX1.MUX_NASTAV_5BIT,Tester.MUX2.MUX_NASTAV_5BIT, Tester.MUX3.POH_100_45K_ADC0_5, Tester.MUX4.MUX_NASTAV_5BIT, Tester.MUX5.MUX_NASTAV_5BIT, Tester.MUX6.BAT50k, Tester.MUX7.MUX_NASTAV_5BIT);
                DMUXNastav(0, 0, 0, 5, 0, 0, 0, 0, ModbusPPZ.ADDR.PPZ_IO148);
                wait.ms(100);
                // RCONTR is held on for 1500 ms before the mode is set and the reading is taken,
                // and it is cleared only after both table entries are written.
                BINNastav(Tester.BINPIN.RCONTR, true, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(1500);
                MNastav(Tester.MERVST.MereniUGND, 0);
                wait.ms(100);
                CekejNaInterval(testName, out value, 3, 100, 3000, 0);
                CtiPrumer(out value, 100, 300);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);
                BINNastav(Tester.BINPIN.RCONTR, false, ModbusPPZ.ADDR.PPZ_PC55);

                testName = "U_TP57_MIN";
                // Changes the ZNastav setting back to 3.4 and waits 3000 ms before the final
                // U_TP57 reading, which inherits MereniUGND from the previous step.
                ZNastav(3.4, 3);
                wait.ms(3000);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);
                MUXNastav(Tester.MUX0.MUX_NASTAV_5BIT, Tester.MUX1.MUX_NASTAV_5BIT, Tester.MUX2.MUX_NASTAV_5BIT, Tester.MUX3.MUX_NASTAV_5BIT, Tester.MUX4.MUX_NASTAV_5BIT,
                Tester.MUX5.POH_100_45K_ADC4, Tester.MUX6.BAT50k, Tester.MUX7.MUX_NASTAV_5BIT);
                DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(100);
                CekejNaInterval(testName, out value, 3, 100, 3000, 0);
                CtiPrumer(out value, 100, 300);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);
                // The sequence ends by calling OdpojSignal, which is also how it began.
                OdpojSignal();
            }
            /// <summary>
            /// Private, so it is callable only from within elcor3_d_zakladni. It measures U_TP1,
            /// UEXT, IKL_BAT+ and U_TP57 values with SW and OPERACE_TEST_PRISTROJE active, and
            /// reads BAT+_P plus a rate from two USB readings. Like U_TP15_MIN, it is bracketed by
            /// OdpojSignal calls.
            /// </summary>
            static void U_TP1_MIN()
            {
                OdpojSignal();
                VybijKondy();
                Zapni_zdroje(3.6, 0);
                // SW and OPERACE_TEST_PRISTROJE are set on PC55 first, with 100 ms between them,
                // then on IO148, and RDC3 on PC55 is cleared. The IO148 outputs and RDC3 are
                // reversed after the USB steps, while OPERACE_TEST_PRISTROJE on PC55 stays on to
                // the end.
                BINNastav(Tester.BINPIN.SW, true, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(100);
                BINNastav(Tester.BINPIN.OPERACE_TEST_PRISTROJE, true, ModbusPPZ.ADDR.PPZ_PC55);
                string testName = "U_TP1_MIN";
                BINNastav(Tester.BINPIN.SW, true, ModbusPPZ.ADDR.PPZ_IO148);
                BINNastav(Tester.BINPIN.RDC3, false, ModbusPPZ.ADDR.PPZ_PC55);
                BINNastav(Tester.BINPIN.OPERACE_TEST_PRISTROJE, true, ModbusPPZ.ADDR.PPZ_IO148);
                wait.ms(200);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);
                MUXNastav(Tester.MUX0.MUX_NASTAV_5BIT, Tester.MUX1.MUX_NASTAV_5BIT, Tester.MUX2.MUX_NASTAV_5BIT, Tester.MUX3.MUX_NASTAV_5BIT,
                    Tester.MUX4.MUX_NASTAV_5BIT, Tester.MUX5.MUX_NASTAV_5BIT, Tester.MUX6.BAT50k, Tester.MUX7.NIC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(100);
                MNastav(Tester.MERVST.MereniUGND, 0);
                wait.ms(100);
                double value;
                CekejNaInterval(testName, out value, 3, 100, 3000, 0);
                CtiPrumer(out value, 100, 300);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);

                testName = "BAT+_P_MIN";
                // VPP_EN remains on across both USB steps, BAT+_P and I_BAT+_P_RZ, and is cleared
                // once the rate has been stored.
                BINNastav(Tester.BINPIN.VPP_EN, true, ModbusPPZ.ADDR.PPZ_PC55);
                NastavKomunikaciHIE();
                var buff = PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Cast_3);
                // BAT+_P comes from offset 2 of the Cast_3 reply, decoded the same way as VCC_P in
                // U_TP15_MIN.
                value = BitConverter.ToSingle(buff, 2);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);

                testName = "I_BAT+_P_RZ_MIN";
                // A Cast_5 request is sent first and its reply is discarded; only the two Cast_3
                // replies that follow feed the calculation.
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Cast_5);
                buff = PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Cast_3);
                double bat;
                // BuffToUInt16 reads the first bytes of the reply as an unsigned count, which is
                // scaled by the shared koefNaboj into a double.
                bat = (double)Myarray.MyArray.BuffToUInt16(buff, 0) * koefNaboj;
                // The timestamps are taken after each reply returns, so the interval covers the
                // 3000 ms wait plus the second request, and it is never near zero.
                DateTime t1 = DateTime.Now;
                wait.ms(3000);
                buff = PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Cast_3);
                double bat2;
                bat2 = (double)Myarray.MyArray.BuffToUInt16(buff, 0) * koefNaboj;
                DateTime t2 = DateTime.Now;
                // Example: bat 50.0, bat2 49.4, elapsed 3000 ms gives (0.6 × 3.6) / 3000 =
                // 0.00072. If bat2 is larger than bat, the stored value is negative.
                value = ((bat - bat2) * 3.6) / (t2 - t1).TotalMilliseconds;
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);
                BINNastav(Tester.BINPIN.VPP_EN, false, ModbusPPZ.ADDR.PPZ_PC55);
                BINNastav(Tester.BINPIN.OPERACE_TEST_PRISTROJE, false, ModbusPPZ.ADDR.PPZ_IO148);
                BINNastav(Tester.BINPIN.RDC3, true, ModbusPPZ.ADDR.PPZ_PC55);
                BINNastav(Tester.BINPIN.SW, false, ModbusPPZ.ADDR.PPZ_IO148);

                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);
                // MUX7 is first set to GND with all IO148 DMUX fields at 0. After 100 ms it
                // switches to FVREF, followed by a 2 s wait before UEXT_31 begins.
                MUXNastav(Tester.MUX0.MUX_NASTAV_5BIT, Tester.MUX1.MUX_NASTAV_5BIT,
                Tester.MUX2.MUX_NASTAV_5BIT, Tester.MUX3.MUX_NASTAV_5BIT, Tester.MUX4.MUX_NASTAV_5BIT, Tester.MUX5.MUX_NASTAV_5BIT, Tester.MUX6.MUX_NASTAV_5BIT, Tester.MUX7.GND);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.PPZ_IO148);
                wait.ms(100);
                MUXNastav(Tester.MUX0.MUX_NASTAV_5BIT, Tester.MUX1.MUX_NASTAV_5BIT,
                Tester.MUX2.MUX_NASTAV_5BIT, Tester.MUX3.MUX_NASTAV_5BIT, Tester.MUX4.MUX_NASTAV_5BIT, Tester.MUX5.MUX_NASTAV_5BIT, Tester.MUX6.MUX_NASTAV_5BIT, Tester.MUX7.FVREF);
                wait.s(2);

                testName = "UEXT_31_MIN";
                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);
                MUXNastav(Tester.MUX0.POH_10K_ADC5, Tester.MUX1.MUX_NASTAV_5BIT, Tester.MUX2.MUX_NASTAV_5BIT, Tester.MUX3.MUX_NASTAV_5BIT,
                    Tester.MUX4.MUX_NASTAV_5BIT, Tester.MUX5.MUX_NASTAV_5BIT, Tester.MUX6.BAT50k, Tester.MUX7.MUX_NASTAV_5BIT);
                // Selects the first DMUX field, 5 on PC55, matching MUX0 set to POH_10K_ADC5.
                // UEXT_33 repeats this routing.
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(100);
                MNastav(Tester.MERVST.MereniUGND, 0);
                wait.ms(100);
                CekejNaInterval(testName, out value, 3, 100, 3000, 0);
                CtiPrumer(out value, 100, 300);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);

                testName = "IKL_BAT+_31_MIN";
                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);
                MUXNastav(Tester.MUX0.MUX_NASTAV_5BIT, Tester.MUX1.MUX_NASTAV_5BIT, Tester.MUX2.MUX_NASTAV_5BIT, Tester.MUX3.MUX_NASTAV_5BIT,
                    Tester.MUX4.MUX_NASTAV_5BIT, Tester.MUX5.MUX_NASTAV_5BIT, Tester.MUX6.MUX_NASTAV_5BIT, Tester.MUX7.MUX_NASTAV_5BIT);
                // No CtiPrumer follows in this step, so the stored value is CekejNaInterval's own
                // out value; IKL2_BAT+_31 works the same way.
                MNastav(Tester.MERVST.MereniProuduUA, 0);
                wait.ms(100);
                CekejNaInterval(testName, out value, 3, 100, 3000, 0);
                frm.Uloz_do_table(testName, value.ToString(), 1);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 1);

                testName = "U_TP57_31_MIN";
                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);
                MUXNastav(Tester.MUX0.MUX_NASTAV_5BIT, Tester.MUX1.MUX_NASTAV_5BIT, Tester.MUX2.MUX_NASTAV_5BIT, Tester.MUX3.MUX_NASTAV_5BIT, Tester.MUX4.MUX_NASTAV_5BIT,
                Tester.MUX5.POH_100_45K_ADC4, Tester.MUX6.BAT50k, Tester.MUX7.MUX_NASTAV_5BIT);
                DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(100);
                MNastav(Tester.MERVST.MereniUGND, 0);
                wait.ms(100);
                CekejNaInterval(testName, out value, 3, 100, 3000, 0);
                CtiPrumer(out value, 100, 300);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);

                testName = "UEXT_33_MIN";
                // SW on PC55 is turned off for UEXT_33, IKL_BAT+_33 and U_TP57_33, after the
                // WaitAfterStart delay. UEXT_33 calls no MNastav and reads in the MereniUGND mode
                // left by U_TP57_31.
                BINNastav(Tester.BINPIN.SW, false, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(WaitAfterStart);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);
                MUXNastav(Tester.MUX0.POH_10K_ADC5, Tester.MUX1.MUX_NASTAV_5BIT, Tester.MUX2.MUX_NASTAV_5BIT, Tester.MUX3.MUX_NASTAV_5BIT,
                    Tester.MUX4.MUX_NASTAV_5BIT, Tester.MUX5.MUX_NASTAV_5BIT, Tester.MUX6.BAT50k, Tester.MUX7.MUX_NASTAV_5BIT);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(100);
                CekejNaInterval(testName, out value, 3, 100, 3000, 0);
                CtiPrumer(out value, 100, 300);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);

                testName = "IKL_BAT+_33_MIN";
                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);
                MUXNastav(Tester.MUX0.MUX_NASTAV_5BIT, Tester.MUX1.MUX_NASTAV_5BIT, Tester.MUX2.MUX_NASTAV_5BIT, Tester.MUX3.MUX_NASTAV_5BIT,
                    Tester.MUX4.MUX_NASTAV_5BIT, Tester.MUX5.MUX_NASTAV_5BIT, Tester.MUX6.MUX_NASTAV_5BIT, Tester.MUX7.MUX_NASTAV_5BIT);
                MNastav(Tester.MERVST.MereniProuduUA, 0);
                wait.ms(100);
                // Unlike the IKL_BAT+_31 step, this one follows CekejNaInterval with CtiPrumer, so
                // the stored value is CtiPrumer's.
                CekejNaInterval(testName, out value, 3, 100, 5000, 300);
                CtiPrumer(out value, 100, 500);
                frm.Uloz_do_table(testName, value.ToString(), 1);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 1);

                testName = "U_TP57_33_MIN";
                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);
                MUXNastav(Tester.MUX0.MUX_NASTAV_5BIT, Tester.MUX1.MUX_NASTAV_5BIT, Tester.MUX2.MUX_NASTAV_5BIT, Tester.MUX3.MUX_NASTAV_5BIT, Tester.MUX4.MUX_NASTAV_5BIT,
                Tester.MUX5.POH_100_45K_ADC4, Tester.MUX6.BAT50k, Tester.MUX7.MUX_NASTAV_5BIT);
                DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(100);
                MNastav(Tester.MERVST.MereniUGND, 0);
                wait.ms(100);
                CekejNaInterval(testName, out value, 3, 100, 3000, 0);
                CtiPrumer(out value, 100, 300);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);

                testName = "IKL2_BAT+_31_MIN";
                // SW on PC55 is switched back on before the second pair of readings, which repeat
                // the IKL_BAT+_31 and U_TP57_31 routing.
                BINNastav(Tester.BINPIN.SW, true, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(100);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);
                MUXNastav(Tester.MUX0.MUX_NASTAV_5BIT, Tester.MUX1.MUX_NASTAV_5BIT, Tester.MUX2.MUX_NASTAV_5BIT, Tester.MUX3.MUX_NASTAV_5BIT,
                    Tester.MUX4.MUX_NASTAV_5BIT, Tester.MUX5.MUX_NASTAV_5BIT, Tester.MUX6.MUX_NASTAV_5BIT, Tester.MUX7.MUX_NASTAV_5BIT);
                MNastav(Tester.MERVST.MereniProuduUA, 0);
                wait.ms(100);
                CekejNaInterval(testName, out value, 3, 100, 3000, 0);
                frm.Uloz_do_table(testName, value.ToString(), 1);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 1);

                testName = "U_TP57_2_31_MIN";
                DMUXEnable(ModbusPPZ.ADDR.PPZ_PC55, false);
                DMUXEnable(ModbusPPZ.ADDR.PPZ_IO148, false);
                MUXNastav(Tester.MUX0.MUX_NASTAV_5BIT, Tester.MUX1.MUX_NASTAV_5BIT, Tester.MUX2.MUX_NASTAV_5BIT,
                Tester.MUX3.MUX_NASTAV_5BIT, Tester.MUX4.MUX_NASTAV_5BIT, Tester.MUX5.POH_100_45K_ADC4, Tester.MUX6.BAT50k, Tester.MUX7.MUX_NASTAV_5BIT);
                DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0, ModbusPPZ.ADDR.PPZ_PC55);
                wait.ms(100);
                MNastav(Tester.MERVST.MereniUGND, 0);
                wait.ms(100);
                CekejNaInterval(testName, out value, 3, 100, 3000, 0);
                CtiPrumer(out value, 100, 300);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table(testName.Replace("MIN", "MAX"), value.ToString(), 2);
                // Closes the sequence with OdpojSignal, as in U_TP15_MIN.
                OdpojSignal();
            }
            }
        }
    }
