/*
 * Runs hardware test steps for three limiter families and writes each result into the grid table
 * through frm.Uloz_do_table. Each step follows the same order: set ZNastav, MUXNastav, DMUXNastav,
 * MNastav and BINNastav, wait for the readings to settle, read through MCti, CtiPrumer,
 * CekejNaIntervalPrumerMin, CekejNaHodnotu or a 1-Wire exchange, then store the value. Most steps
 * write the same number to both the _MIN and _MAX row of a parameter. The LP02 and LP03 Parametry
 * methods select grid rows, open the tester and two USB interfaces, and call one routine per
 * parameter name that has no value yet. They always close the tester in a finally block. Settings
 * not changed by a step stay as the previous step left them, so some later stages depend on
 * earlier calls.
 */
using System;
using System.Data;
using PELMELIO;
using EEPROM;
using FTD2XX_NET;
using GenDB;
using Telves.Comms.Core.DataFabric;
using Tester;

namespace Testovani
{
    /// <summary>
    /// Testy pro Omezovace
    /// </summary>
    internal static partial class Testy
    {
        /// <summary>
        /// Třída pro testování omezovačů PLUG&PLAY HB02
        /// </summary>
        public static partial class d_omezovace_HB02
        {
            /// <summary>
            /// Test odporu R1 průchozí otvor Q1
            /// </summary>
            private static void R1()
            {
                // Measures the same MUX path twice, first on the DCV range and then on the DCmA
                // range, and stores their ratio.
                const string testName = "R1_MIN";
                //proměnné
                double UQ1off = 0, UQ1on = 0;

                //nastaveni zdroje
                ZNastav(3.0, 0.0);

                //nastaveni multiplexeru
                MUXNastav(MUX0.U_bat,
                          MUX1.U_Q1,
                          MUX2.Disconnect,
                          MUX3.Disconnect,
                          MUX4.Disconnect,
                          MUX5.Disconnect,
                          MUX6.Disconnect,
                          MUX7.Disconnect);
                //nastaveni demultiplexeru
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                // The first reading is taken on the DCV range; the same point is read again after
                // the range switch on the next MNastav.
                MNastav(MERVST.DCV, 0);//nastaveni rozsahu
                // BINNastav(0x11) stays active for both readings and is cleared only after the
                // ratio is computed.
                BINNastav(0x11); //nastavení vstupů BIN- výstup na TDK5
                wait.ms(200);
                // CtiPrumer is given 100 and 300 here; the result becomes the numerator of the
                // ratio.
                CtiPrumer(out UQ1on, 100, 300);
                // Only the meter range changes between the two readings; source, MUX, DMUX and BIN
                // settings are unchanged.
                MNastav(MERVST.DCmA, 0);//nastaveni ofsetu
                wait.ms(200);
                // This second reading becomes the denominator; a zero gives an infinite or NaN
                // ratio rather than an exception, because the values are double.
                CtiPrumer(out UQ1off, 100, 300);
                // Example: UQ1on = 2.4 and UQ1off = 0.8 give ret = 3.0.
                double ret = UQ1on / UQ1off;

                // BIN outputs are reset to 0x00 before the results are stored, so the next test
                // starts with them cleared.
                BINNastav(0x00);
                // The ratio is stored under both R1_MIN and R1_MAX, each call passing 3 as the
                // third argument.
                frm.Uloz_do_table(testName, ret.ToString(), 3);
                frm.Uloz_do_table("R1_MAX", ret.ToString(), 3); // nezapisována maximální hodnota  

            }


            /// <summary>
            /// Test proudu naprázdno Q1 + Q2 + Q3
            /// </summary>
            private static void IZKRAT_Q1_Q2_Q3()
            {
                // testName is a variable because it is reassigned for each of the four stages
                // below, which all share one measurement setup.
                string testName = "IZKRAT_MIN";
                //proměnné
                double IZ = 0;

                //nastaveni BIN
                BINNastav((ushort)(ver_hw_2 ? 0x402 : 0x12));

                //nastaveni zdroje
                ZNastav(3.00, 0.0);

                //nastaveni multiplexeru
                MUXNastav(MUX0.U_bat,
                          MUX1.Disconnect,
                          MUX2.Disconnect,
                          MUX3.Disconnect,
                          MUX4.Disconnect,
                          MUX5.Disconnect,
                          MUX6.U_GND1,
                          MUX7.Disconnect);
                //nastaveni demultiplexeru
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                // This DCV reading feeds only the KalibraceU call on the next ZNastav; it is not
                // stored.
                MNastav(MERVST.DCV, 0);

                // A 300 ms settling time is used before the reading that drives the calibration.
                wait.ms(300);
                // IZ is reused: here it holds the voltage for KalibraceU, and later the value for
                // each stage.
                MCti(out IZ);

                //NASTAVENÍ KALIBRACE
                ZNastav(KalibraceU(3.00, IZ, 1.0), 0.0);

                //nastaveni multiplexeru
                MUXNastav(MUX0.Disconnect,
                          MUX1.Disconnect,
                          MUX2.Disconnect,
                          MUX3.Disconnect,
                          MUX4.Disconnect,
                          MUX5.Disconnect,
                          MUX6.Disconnect,
                          MUX7.Disconnect);
                //nastaveni demultiplexeru
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                // The meter switches to DCmA with every MUX channel disconnected, and the three Q
                // stages below keep this range.
                MNastav(MERVST.DCmA, 0);

                // Waits 200 ms after the range change before the interval read starts.
                wait.ms(200);
                // CekejNaIntervalPrumerMin receives the current testName together with 3, 100,
                // 3000 and 300; its result in IZ is stored directly.
                CekejNaIntervalPrumerMin(testName, out IZ, 3, 100, 3000, 300);
                // The base stage result is stored under IZKRAT_MIN first.
                frm.Uloz_do_table(testName, IZ.ToString(), 3);
                // The same value is then copied into IZKRAT_MAX.
                frm.Uloz_do_table("IZKRAT_MAX", IZ.ToString(), 3); // nezapisována maximální hodnota  

                // From this stage on, only testName and the BIN code change; source, MUX, DMUX and
                // meter range stay as set above.
                testName = "IZKRAT_Q1_MIN";
                // ver_hw_2 selects between two sets of BIN codes, one set per stage, so both
                // hardware variants run the same Q1, Q2 and Q3 sequence.
                BINNastav((ushort)(ver_hw_2 ? 0x4C2 : 0xD2));
                // Each BIN change is followed by the same 200 ms wait before reading.
                wait.ms(200);
                // Reads the Q1 stage with the same interval arguments as the base stage.
                CekejNaIntervalPrumerMin(testName, out IZ, 3, 100, 3000, 300);
                // The Q1 result is stored under IZKRAT_Q1_MIN.
                frm.Uloz_do_table(testName, IZ.ToString(), 3);
                // The same Q1 value is copied into IZKRAT_Q1_MAX.
                frm.Uloz_do_table("IZKRAT_Q1_MAX", IZ.ToString(), 3); // nezapisována maximální hodnota  

                // The Q2 stage follows the same pattern with its own row names.
                testName = "IZKRAT_Q2_MIN";
                // The Q2 BIN code is also chosen by ver_hw_2.
                BINNastav((ushort)(ver_hw_2 ? 0x4A2 : 0xB2));
                // Waits 200 ms after the BIN change.
                wait.ms(200);
                // Reads the Q2 stage with the same interval arguments.
                CekejNaIntervalPrumerMin(testName, out IZ, 3, 100, 3000, 300);
                // The Q2 result is stored under IZKRAT_Q2_MIN.
                frm.Uloz_do_table(testName, IZ.ToString(), 3);
                // The same Q2 value is copied into IZKRAT_Q2_MAX.
                frm.Uloz_do_table("IZKRAT_Q2_MAX", IZ.ToString(), 3); // nezapisována maximální hodnota  

                // The Q3 stage is the last one; its BIN code stays active after the method
                // returns.
                testName = "IZKRAT_Q3_MIN";
                // The Q3 BIN code is chosen by ver_hw_2.
                BINNastav((ushort)(ver_hw_2 ? 0x462 : 0x72));
                // Waits 200 ms after the BIN change.
                wait.ms(200);
                // Reads the Q3 stage with the same interval arguments.
                CekejNaIntervalPrumerMin(testName, out IZ, 3, 100, 3000, 300);
                // The Q3 result is stored under IZKRAT_Q3_MIN.
                frm.Uloz_do_table(testName, IZ.ToString(), 3);
                // The same Q3 value is copied into IZKRAT_Q3_MAX.
                frm.Uloz_do_table("IZKRAT_Q3_MAX", IZ.ToString(), 3); // nezapisována maximální hodnota  
            }


            /// <summary>
            /// Test úbytku baterie UBAT a proudu IZ1W10 (1W nezatížen, proud decentralní jednotky 10mA).
            ///     UBAT z dekoderu
            ///     IZ1W10 = toto má znači celkový proud v 1W na úrovni -2.9V.
            /// </summary>
            private static void UBAT_IZ1W10()
            {
                //test UBAT
                string testName = "UBAT_MIN";
                //proměnné
                double UDT1_bat = 0, KalU_on, IZ;

                //nastavení zdroje
                ZNastav(3.0, 3.8);

                // The DCV range is set before the MUX is routed, so the first MCti reading uses
                // it.
                MNastav(MERVST.DCV, 0);
                //nastaveni multiplexeru
                MUXNastav(MUX0.U_bat,
                          MUX1.Disconnect,
                          MUX2.U_31,
                          MUX3.U_32,
                          MUX4.U_KalU,
                          MUX5.Disconnect,
                          MUX6.U_GND1,
                          MUX7.Disconnect);
                //nastaveni demultiplexeru
                DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);
                // BINNastav(0x10) is followed by the longest wait in this file, 1000 ms, before
                // the first reading.
                BINNastav(0x10);
                // Waits 1000 ms so the first reading is taken only after this settling time.
                wait.ms(1000);

                //měření UDT1_bat
                MCti(out UDT1_bat);

                //měření KalU_on
                KalU_on = KalibraceU(3, UDT1_bat, 1);
                // ZNastav is applied again with the value KalibraceU derived from the reading,
                // keeping 3.8 as the second argument.
                ZNastav(KalU_on, 3.8);
                // Waits 200 ms after the calibrated ZNastav before the 1-Wire exchange.
                wait.ms(200);

                // The same four-word request is sent here and again for IZ1W10_MIN; the returned
                // array must have at least 10 elements, because indexes 8 and 9 are read.
                UInt16[] cteciPoz_SProved = { 3, 0x31a, 0xcc61, 0 };
                UInt16[] Vrat_UInt16ArrayProved;
                // SProved fills Vrat_UInt16ArrayProved from the request words.
                SProved(cteciPoz_SProved, out Vrat_UInt16ArrayProved);
                // Word 8 of the reply is converted with Volts_decodeDS2756; the result is stored
                // as both UBAT rows.
                double Vrat_Double = (Volts_decodeDS2756(Vrat_UInt16ArrayProved[8]));

                // The decoded voltage is stored under UBAT_MIN.
                frm.Uloz_do_table(testName, Vrat_Double.ToString(), 3);
                // The same decoded voltage is copied into UBAT_MAX.
                frm.Uloz_do_table("UBAT_MAX", Vrat_Double.ToString(), 3);

                //test IZ1W10
                testName = "IZ1W10_ETAL";

                //nastaveni multiplexeru
                MUXNastav(MUX0.Disconnect,
                          MUX1.Disconnect,
                          MUX2.U_31,
                          MUX3.U_32,
                          MUX4.U_KalU,
                          MUX5.Disconnect,
                          MUX6.U_GND1,
                          MUX7.I_24);
                //nastaveni demultiplexeru
                DMUXNastav(5, 0, 7, 7, 0, 0, 1, 0);

                // Switches to the DCA range after routing MUX7.I_24 and setting the first DMUX
                // channel to 5; the reading below is the reference value.
                MNastav(MERVST.DCA, 0); 
                // Waits 200 ms after the range change.
                wait.ms(200);
                // The meter reading is stored alone under IZ1W10_ETAL and is reused below as the
                // minuend.
                MCti(out IZ);
                // Only the IZ1W10_ETAL row is written here; it has no MIN and MAX pair.
                frm.Uloz_do_table(testName, IZ.ToString(), 3);

                // testName is switched to IZ1W10_MIN for the difference stored below.
                testName = "IZ1W10_MIN";

                // Waits 300 ms before repeating the 1-Wire request.
                wait.ms(300);

                // The request is repeated after the extra wait, so the decoded current comes from
                // a fresh reply rather than the UBAT one.
                UInt16[] SProved_LS = { 3, 0x31a, 0xcc61, 0 };
                UInt16[] Vrat_UInt16ArrayProved_LS;
                SProved(SProved_LS, out Vrat_UInt16ArrayProved_LS);
                // Word 9 is decoded as current with Curr_decodeDS2756, using R_1Wire as the second
                // argument.
                double Vrat_Double_LS = (Curr_decodeDS2756(Vrat_UInt16ArrayProved_LS[9], R_1Wire));

                // Example: meter 0.0102 and decoded 0.0100 give tmp = 0.0002; the difference is
                // stored as both IZ1W10 rows.
                double tmp = IZ - Vrat_Double_LS;
                // The difference is stored under IZ1W10_MIN.
                frm.Uloz_do_table(testName, tmp.ToString(), 3);
                // The same difference is copied into IZ1W10_MAX.
                frm.Uloz_do_table("IZ1W10_MAX", tmp.ToString(), 3);
            }


            /// <summary>
            /// Test úbytku napětí v propojeném vedení UJ6-19
            /// </summary>
            private static void UJ6_19()
            {
                // Two readings share one setup and differ only in the first DMUX channel, 3 for
                // UJ6 and 4 for UJ19.
                string testName = "UJ6_MIN";
                //proměnné
                double UDT1_pos;

                //nastaveni BIN
                BINNastav(0x400);

                //nastaveni zdroje
                ZNastav(1.8, 0.0);

                //nastaveni multiplexeru
                MUXNastav(MUX0.U_bat,
                          MUX1.Disconnect,
                          MUX2.Disconnect,
                          MUX3.Disconnect,
                          MUX4.Disconnect,
                          MUX5.Disconnect,
                          MUX6.U_GND1,
                          MUX7.Disconnect);
                //nastaveni demultiplexeru
                DMUXNastav(3, 0, 0, 0, 0, 0, 0, 0);

                // The DCV range set here is kept for the UJ19 reading as well.
                MNastav(MERVST.DCV, 0);

                // Waits 200 ms after the range change.
                wait.ms(200);
                // Reads UJ6 with the interval arguments 3, 100, 3000 and 300.
                CekejNaIntervalPrumerMin(testName, out UDT1_pos, 3, 100, 3000, 300);
                // The UJ6 result is stored under UJ6_MIN.
                frm.Uloz_do_table(testName, UDT1_pos.ToString(), 3);
                // The same UJ6 value is copied into UJ6_MAX.
                frm.Uloz_do_table("UJ6_MAX", UDT1_pos.ToString(), 3);
                // testName is switched before the second read, because CekejNaIntervalPrumerMin is
                // given the name of the row being measured.
                testName = "UJ19_MIN";
                //nastaveni demultiplexeru
                DMUXNastav(4, 0, 0, 0, 0, 0, 0, 0);

                // Waits 200 ms after the DMUX change before the UJ19 reading.
                wait.ms(200);
                // Reads UJ19 with the same interval arguments as UJ6.
                CekejNaIntervalPrumerMin(testName, out UDT1_pos, 3, 100, 3000, 300);
                // The UJ19 result is stored under UJ19_MIN.
                frm.Uloz_do_table(testName, UDT1_pos.ToString(), 3);
                // The same UJ19 value is copied into UJ19_MAX.
                frm.Uloz_do_table("UJ19_MAX", UDT1_pos.ToString(), 3);
            }


            /// <summary>
            /// Test
            /// </summary>
            private static void UD5_6()
            {
                // Two readings, UD5 and UD6, differ in the first DMUX channel and the BIN code.
                string testName = "UD5_MIN";
                //proměnné
                double PrumNapeti;

                //nastaveni zdroje
                ZNastav(1.9, 0);

                // The DCV range is set before routing and is kept for both stages.
                MNastav(MERVST.DCV, 0);//nastaveni rozsahu

                //nastaveni multiplexeru
                MUXNastav(MUX0.U_bat,
                          MUX1.U_Q1,
                          MUX2.Disconnect,
                          MUX3.Disconnect,
                          MUX4.Disconnect,
                          MUX5.Disconnect,
                          MUX6.Disconnect,
                          MUX7.Disconnect);
                //nastaveni demultiplexeru
                DMUXNastav(7, 4, 0, 0, 0, 0, 0, 0);
                // BINNastav(0x201) applies to the UD5 stage only; UD6 replaces it with 0x11.
                BINNastav(0x201);
                // Only 100 ms of settling here, but the interval read below waits up to 5000 with
                // 1000 as the last argument, longer than the 3000 and 300 used by most other
                // steps.
                wait.ms(100);

                // Reads UD5 with the interval arguments 3, 100, 5000 and 1000.
                CekejNaIntervalPrumerMin(testName, out PrumNapeti, 3, 100, 5000, 1000);
                // The UD5 result is stored under UD5_MIN.
                frm.Uloz_do_table(testName, PrumNapeti.ToString(), 3);
                // The same UD5 value is copied into UD5_MAX.
                frm.Uloz_do_table("UD5_MAX", PrumNapeti.ToString(), 3);

                // testName is switched to UD6_MIN before the second stage.
                testName = "UD6_MIN";
                // The second DMUX channel stays 4 in both stages; only the first changes, from 7
                // to 5.
                DMUXNastav(5, 4, 0, 0, 0, 0, 0, 0);
                // BIN is switched to 0x11 for the UD6 stage.
                BINNastav(0x11);
                // Waits 100 ms after the DMUX and BIN change.
                wait.ms(100);

                // Reads UD6 with the same longer interval arguments.
                CekejNaIntervalPrumerMin(testName, out PrumNapeti, 3, 100, 5000, 1000);
                // The UD6 result is stored under UD6_MIN.
                frm.Uloz_do_table(testName, PrumNapeti.ToString(), 3);
                // The same UD6 value is copied into UD6_MAX.
                frm.Uloz_do_table("UD6_MAX", PrumNapeti.ToString(), 3);
            }


            /// <summary>
            /// Test úbytku baterie za bezpečnostní diodou UBATB - místo výstupu na TDK5 za TDT5
            /// </summary>
            private static void UBAT_B()
            {
                //test UBAT_B
                const string testName = "UBAT_B_MIN";

                //nastavení BIN-0
                BINNastav(0x00);

                //nastaveni multiplexeru
                MUXNastav(MUX0.Disconnect,
                          MUX1.Disconnect,
                          MUX2.U_31,
                          MUX3.U_32,
                          MUX4.U_KalU,
                          MUX5.Disconnect,
                          MUX6.Disconnect,
                          MUX7.Disconnect);

                //nastaveni demultiplexeru
                DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);

                // Neither ZNastav nor MNastav is called in UBAT_B, so the exchange runs under the
                // values last given by earlier code.
                wait.ms(200);

                // The request words match those in UBAT_IZ1W10, and reply word 8 is decoded as a
                // voltage in the same way.
                UInt16[] SProved_LS = { 3, 0x31a, 0xcc61, 0 };
                UInt16[] Vrat_UInt16ArrayProved_LS;
                // SProved fills the reply array from the same request words.
                SProved(SProved_LS, out Vrat_UInt16ArrayProved_LS);
                // Word 8 of the reply is converted with Volts_decodeDS2756.
                double Vrat_Double_LS = (Volts_decodeDS2756(Vrat_UInt16ArrayProved_LS[8]));

                // The decoded voltage is stored under UBAT_B_MIN.
                frm.Uloz_do_table(testName, Vrat_Double_LS.ToString(), 3);
                // The same decoded voltage is copied into UBAT_B_MAX.
                frm.Uloz_do_table("UBAT_B_MAX", Vrat_Double_LS.ToString(), 3);
            }


            /// <summary>
            /// Test napětí na výstupu na třetím bezpečnostním členu UGB[7/6]
            /// </summary>
            private static void UGB1()
            {
                // UGB1 and UGB2 share every setting except the first DMUX channel, 5 here and 7 in
                // UGB2.
                const string testName = "UGB1_MIN";
                //proměnné
                double UTDT5;

                //nastaveni BIN
                BINNastav(0x00);

                //nastaveni multiplexeru
                MUXNastav(MUX0.U_bat,
                          MUX1.Disconnect,
                          MUX2.U_31,
                          MUX3.U_32,
                          MUX4.U_KalU,
                          MUX5.Disconnect,
                          MUX6.U_GND1,
                          MUX7.Disconnect);
                //nastaveni demultiplexeru
                DMUXNastav(5, 0, 7, 7, 0, 0, 0, 0);
                // The DCV range is set after routing and before the settling wait.
                MNastav(MERVST.DCV, 0);

                // Waits 200 ms before the interval read.
                wait.ms(200);
                // Reads with the interval arguments 3, 100, 3000 and 300.
                CekejNaIntervalPrumerMin(testName, out UTDT5, 3, 100, 3000, 300);
                // The result is stored under UGB1_MIN.
                frm.Uloz_do_table(testName, UTDT5.ToString(), 3);
                // The same value is copied into UGB1_MAX.
                frm.Uloz_do_table("UGB1_MAX", UTDT5.ToString(), 3);
            }


            /// <summary>
            /// Test napětí na výstupu na třetím bezpečnostním členu UGB[8/2]
            /// </summary>
            private static void UGB2()
            {
                // Same sequence as UGB1 with the first DMUX channel set to 7.
                const string testName = "UGB2_MIN";
                //proměnné
                double UTDT5;

                //nastaveni multiplexeru
                //nastaveni BIN
                BINNastav(0x00);

                // BIN is already cleared before the MUX is routed.
                MUXNastav(MUX0.U_bat,
                          MUX1.Disconnect,
                          MUX2.U_31,
                          MUX3.U_32,
                          MUX4.U_KalU,
                          MUX5.Disconnect,
                          MUX6.U_GND1,
                          MUX7.Disconnect);
                //nastaveni demultiplexeru
                DMUXNastav(7, 0, 7, 7, 0, 0, 0, 0);

                // The DCV range is set after routing and before the settling wait.
                MNastav(MERVST.DCV, 0);

                // Waits 200 ms before the interval read.
                wait.ms(200);
                // Reads with the interval arguments 3, 100, 3000 and 300.
                CekejNaIntervalPrumerMin(testName, out UTDT5, 3, 100, 3000, 300);
                // The result is stored under UGB2_MIN.
                frm.Uloz_do_table(testName, UTDT5.ToString(), 3);
                // The same value is copied into UGB2_MAX.
                frm.Uloz_do_table("UGB2_MAX", UTDT5.ToString(), 3);
            }


            /// <summary>
            /// Test proudu naprázdno omezovače s uzavřeným vodičem
            /// </summary>
            private static void IZ600()
            {
                // Reads an averaged voltage and converts it to a current before storing.
                const string testName = "IZ600_MIN";
                //proměnné
                double I_0;

                //nastaveni BIN
                BINNastav(0x01);

                //nastaveni multiplexeru
                MUXNastav(MUX0.U_bat,
                          MUX1.U_Q1,
                          MUX2.Disconnect,
                          MUX3.Disconnect,
                          MUX4.Disconnect,
                          MUX5.Disconnect,
                          MUX6.Disconnect,
                          MUX7.Disconnect);
                //nastaveni demultiplexeru
                DMUXNastav(6, 3, 0, 0, 0, 0, 0, 0);

                // Uses the DCV range, so the averaged reading below is a voltage.
                MNastav(MERVST.DCV, 0);

                // Waits 200 ms before the averaged read.
                wait.ms(200);
                // CtiPrumer is given 100 and 300, the same arguments as in HB02 R1.
                CtiPrumer(out I_0, 100, 300);
                // Ohm's law on the divisor: a reading of 0.94 gives I_0 = 0.2.
                I_0 = I_0 / 4.7; // R0 = 4.7R
                // The current is stored under IZ600_MIN.
                frm.Uloz_do_table(testName, I_0.ToString(), 3);
                // The same current is copied into IZ600_MAX.
                frm.Uloz_do_table("IZ600_MAX", I_0.ToString(), 3);
            }


            /// <summary>
            /// Test napětí na výstupu na prvním bezpečnostním členu UGB[7/6] se zapříčinajícím prvkem
            /// </summary>
            private static void UGB1Z()
            {
                // UGB1Z calls neither MNastav nor ZNastav, so both keep the values from the step
                // before it.
                const string testName = "UGB1Z_MIN";
                //proměnné
                double UDT5;

                //nastaveni BIN
                BINNastav(0x01);

                //Příklad rozložení MUX
                MUXNastav(MUX0.U_bat,
                          MUX1.Disconnect,
                          MUX2.Disconnect,
                          MUX3.Disconnect,
                          MUX4.Disconnect,
                          MUX5.Disconnect,
                          MUX6.U_GND1,
                          MUX7.Disconnect);

                // The first DMUX channel 5 matches UGB1; the other DMUX channels are 0 here
                // instead of 7.
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);

                // Waits 200 ms before the interval read.
                wait.ms(200);
                // Reads with the interval arguments 3, 100, 3000 and 300.
                CekejNaIntervalPrumerMin(testName, out UDT5, 3, 100, 3000, 300);
                // The result is stored under UGB1Z_MIN.
                frm.Uloz_do_table(testName, UDT5.ToString(), 3);
                // The same value is copied into UGB1Z_MAX.
                frm.Uloz_do_table("UGB1Z_MAX", UDT5.ToString(), 3);
            }


            /// <summary>
            /// Test napětí na výstupu na druhém bezpečnostním členu UGB[8/2] se zapříčinajícím prvkem
            /// </summary>
            private static void UGB2Z()
            {
                // Like UGB1Z, but with the first DMUX channel set to 7; the meter range and
                // ZNastav are also inherited.
                const string testName = "UGB2Z_MIN";
                //proměnné
                double UDT5;

                //nastaveni BIN
                BINNastav(0x01);

                //Příklad rozložení MUX
                MUXNastav(MUX0.U_bat,
                          MUX1.Disconnect,
                          MUX2.Disconnect,
                          MUX3.Disconnect,
                          MUX4.Disconnect,
                          MUX5.Disconnect,
                          MUX6.U_GND1,
                          MUX7.Disconnect);

                // The first DMUX channel 7 matches UGB2; the other DMUX channels are 0 here
                // instead of 7.
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);

                // Waits 200 ms before the interval read.
                wait.ms(200);
                // Reads with the interval arguments 3, 100, 3000 and 300.
                CekejNaIntervalPrumerMin(testName, out UDT5, 3, 100, 3000, 300);
                // The result is stored under UGB2Z_MIN.
                frm.Uloz_do_table(testName, UDT5.ToString(), 3);
                // The same value is copied into UGB2Z_MAX.
                frm.Uloz_do_table("UGB2Z_MAX", UDT5.ToString(), 3);
            }
        }


        /// <summary>
        /// Třída pro testování omezovačů PLUG&PLAY LP02
        /// </summary>
        public static class d_omezovace_LP02
        {
            /// <summary>
            /// Nastaveno z funkce JeBaterka(), zda je na pozici baterie => True nebo není baterie => False
            /// </summary>
            private static bool poziceSBat;


            /// <summary>
            /// Provedení všech testů, kde je checkbox [TESTUJ] "1" - tím se to nařídí podle struktury testu
            /// </summary>
            public static void Parametry()
            {
                // The rows come from the DataTable behind frm.grid; the cast must succeed for
                // anything below to run.
                DataTable _dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is hidden, the filter is an empty string and
                    // DataTable.Select returns every row.
                    DataRow[] adrs =
                        _dt.Select(((frm.grid.Columns["TESTUJ"].Visible) ? "TESTUJ = 1" : ""));
                    // Returning here still runs the finally block, so Tester_Close is called even
                    // though Tester_Open was not.
                    if (adrs == null || adrs.Length.Equals(0)) { return; }

                    // The tester and both USB interfaces are opened only once there is at least
                    // one row to process.
                    Tester_Open("PPZ182", 10);//nastavena max. hodnota proudu a napětí, multiplex a demultiplex
                    // usbC0 is opened with descriptor PPZ148C0 at 57600 and is the only interface
                    // given the extra true argument.
                    usbC0.Open_Desc("PPZ148C0", 57600, true);//otevření rozhraní pro hlavní deku na pozici 1Wire rozsah 8-bitový posunovák HW1A
                    // usbC1 is opened with descriptor PPZ148C1 at the same 57600 rate.
                    usbC1.Open_Desc("PPZ148C1", 57600); //otevření rozhraní pro k-komunikaci rozsah 8-bitový posunovák HW1A
                    // poziceSBat is read once per run, before the loop; R1 and R2345 check it for
                    // every row.
                    poziceSBat = JeBaterka();
                    // The detected position is reported through MonitorPrint before any test runs.
                    if (poziceSBat) MonitorPrint("\r\nObsazena pozice s baterií"); else MonitorPrint("\r\nObsazena pozice bez baterie");


                    // Rows are handled in the order Select returns them.
                    foreach (DataRow adr in adrs)
                    {
                        // The PARAMETR value decides which routine runs for the row.
                        String param_name = adr["PARAMETR"].ToString();
                        // A row is skipped when its name is empty or Namereno already returns a
                        // non-empty string for it.
                        if( string.IsNullOrEmpty( param_name ) || !string.IsNullOrEmpty( Namereno( param_name ) ) )
                            continue;

                        // Blikej_gridem is given the parameter name before its routine runs.
                        frm.Blikej_gridem(param_name);

                        // Names that match no case fall through without any action.
                        switch (param_name)
                        {
                            // POLE, POLE_D_VYR_C and TESTER_VYR_C all call the same
                            // Tester_identif.
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            // VER_DPS runs its routine of the same name.
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            // DatCasInic runs the write-and-verify routine below.
                            case "DatCasInic":
                                DatCasInic();
                                break;
                            // VBAT runs regardless of the battery position.
                            case "VBAT":    //zkontrola napětí baterie 
                                VBAT();
                                break;
                            // The R1 rows are measured only when JeBaterka returned false; with a
                            // battery present they are left empty.
                            case "R1_MIN":  //U šasi
                            case "R1_MAX":
                                if (!poziceSBat) R1();
                                break;
                            // VCC runs regardless of the battery position.
                            case "VCC":     //VCC omezovače
                                VCC();
                                break;
                            // Like R1, R2345 is skipped when poziceSBat is true.
                            case "R2345_MIN":   //U 1wire
                            case "R2345_MAX":
                                if (!poziceSBat) R2345();
                                break;
                            // All six U_ERR names lead to the single ERR routine, which writes
                            // every one of those rows.
                            case "U_ERR_D_MIN":
                            case "U_ERR_D_MAX":

                            case "U_ERR_H_MIN":
                            case "U_ERR_H_MAX":

                            case "U_ERR_HYS_MIN":
                            case "U_ERR_HYS_MAX":
                                // ERR is reached from any of the six U_ERR row names.
                                ERR();
                                break;
                        }
                    }
                    
                }
                finally
                {
                    // Runs on normal exit, on early return and on exceptions.
                    Tester_Close();
                }
            }


            /// <summary>
            /// Funkce pro detekci přítomnosti baterie na pozici tester. NV memory zde v tomhle případu hraje roli pro 
            /// detekci URV, ID slave není potřeba, protože závisí na pozici obsazení tester, který vykonává operaci
            /// </summary>
            /// <returns> Vrací stav čidla přítomnosti baterie, s baterií = True, bez baterie = False</returns>
            private static Boolean JeBaterka()
            {
                // ret receives the single DCV reading that decides the result.
                double ret;

                // Routes U_bat and I_CBat through the MUX with every other channel disconnected.
                MUXNastav(
                    MUX0.U_bat,
                    MUX1.Disconnect,
                    MUX2.Disconnect,
                    MUX3.Disconnect,
                    MUX4.I_CBat,
                    MUX5.Disconnect,
                    MUX6.Disconnect,
                    MUX7.Disconnect);
                // All DMUX channels are set to 0 for the detection reading.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                // Uses the DCV range for the detection reading.
                MNastav(MERVST.DCV, 0);
                // Waits 300 ms before the single reading.
                wait.ms(300);
                MCti(out ret);
                // Strictly greater than 1.0: 3.6 returns true, 0.02 returns false and exactly 1.0
                // returns false.
                return (ret > 1.0);

            }


            /// <summary>
            /// Test digitálního obvodu v LP 02 - zápis aktuálního datumu do EEPROM
            ///     - Napájení baterie
            ///     - Zápis do 1-wire
            ///     - Čtení z 1-wire a kontrola zapsaných dat
            /// </summary>
            private static void DatCasInic()
            {
                // Writes a serialized record, reads it back and stores the date only if both
                // records compare equal.
                const string testName = "DatCasInic";

                //nastavení zdroje
                ZNastav(3.65, 0);

                // The MUX routing is set once and used for both the writes and the reads below.
                MUXNastav(
                    MUX0.Disconnect,
                    MUX1.U_1W10,            //>> PC based tester je připojen na pozici 1-wire
                    MUX2.U_31,              //>> připojeno na 1-wire DS2438
                    MUX3.U_32,              //>> připojeno na 1-wire DS2438
                    MUX4.I_CBat,
                    MUX5.Disconnect,
                    MUX6.Disconnect,
                    MUX7.Disconnect
                );

                // Only the second DMUX channel is set, to 1.
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0);
                // dataTester is the record written; dataTmp receives the read-back copy.
                WRITE_DS2430A dataTester = new WRITE_DS2430A();
                WRITE_DS2430A dataTmp = new WRITE_DS2430A();
                // Both buffers are StructSize long; the copies below use bytes 0 to 31, so
                // StructSize must be at least 32.
                byte[] _toWrite = new byte[dataTester.StructSize];
                byte[] _toRead = new byte[dataTmp.StructSize];

                //Naplnění struktury daty, která chci zapsat aby byla oveřena funkčnost
                dataTester.Kapacita = 16500.0f;     //mAh
                // The date comes from DB.GetServerDateTime on DB.Con.
                dataTester.DatCasInic = DB.GetServerDateTime(DB.Con);
                // Spotreba is written as zero.
                dataTester.Spotreba = 0;
                // Convert.ToUInt32 throws on empty, non-numeric or too-large text in txtVyrC, and
                // that exception passes up to Parametry.
                dataTester.VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
                // Serialize fills _toWrite from offset 0.
                dataTester.Serialize(_toWrite, 0);

                // arrayRece is reassigned by each SProved call and is read only after the two read
                // requests.
                byte[] arrayRece;
                // 19 bytes: three leading bytes followed by one 16-byte half of _toWrite.
                byte[] arraySend = new byte[19];
                // Bytes 0 and 1 stay the same for both write calls.
                arraySend[0] = 0xcc;
                arraySend[1] = 0x0F;
                // Byte 2 follows the offset of the half being sent: 0x00 with _toWrite bytes 0 to
                // 15, and 0x10 (16) with bytes 16 to 31.
                arraySend[2] = 0x00;
                // Copies the first 16 bytes of _toWrite into arraySend from index 3.
                Buffer.BlockCopy(_toWrite, 0, arraySend, 3, 16);
                // The write calls send all 19 bytes and pass 0 as the third argument.
                SProved(SFUNKCE.ONOFF4_DS2760_I2c, arraySend.Length, 0, arraySend, out arrayRece);

                // Byte 2 is set to 0x10 for the second half.
                arraySend[2] = 0x10;
                // Copies _toWrite bytes 16 to 31 into arraySend from index 3.
                Buffer.BlockCopy(_toWrite, 16, arraySend, 3, 16);
                // Sends the second half with the same arguments as the first.
                SProved(SFUNKCE.ONOFF4_DS2760_I2c, arraySend.Length, 0, arraySend, out arrayRece);

                byte[] arrayRece2;
                // This separate three-byte sequence is sent only after both halves, and is
                // followed by a 200 ms wait before reading.
                byte[] arraySend2 = { 0xcc, 0x55, 0xa5 };
                SProved(SFUNKCE.ONOFF4_DS2760_I2c, arraySend2.Length, 0, arraySend2, out arrayRece2);
                // Waits 200 ms before the read requests.
                wait.ms(200);
                // arraySend is reused: only bytes 1 and 2 change, and the 16 data bytes left in it
                // are not sent, because the length passed is 3.
                arraySend[1] = 0xf0;
                arraySend[2] = 0x00;
                // Read requests pass 3 and 20 where the writes passed 19 and 0.
                SProved(SFUNKCE.ONOFF4_DS2760_I2c, 3, 20, arraySend, out arrayRece);
                // The data is taken from reply bytes 4 to 19, so each reply must hold at least 20
                // bytes.
                Buffer.BlockCopy(arrayRece, 4, _toRead, 0, 16);
                // Byte 2 is set to 0x10 to read the second half.
                arraySend[2] = 0x10;
                // Sends the second read request with the same arguments.
                SProved(SFUNKCE.ONOFF4_DS2760_I2c, 3, 20, arraySend, out arrayRece);
                // Bytes 4 to 19 of the second reply fill _toRead from offset 16.
                Buffer.BlockCopy(arrayRece, 4, _toRead, 16, 16);
                // Deserialize rebuilds dataTmp from both read halves.
                dataTmp.Deserialize(_toRead, 0);
                string ret = string.Empty;
                // Only an exact IsEqual match stores the date; otherwise an empty string is
                // stored.
                if (dataTester.IsEqual(dataTmp)) ret = dataTmp.DatCasInic.ToString();
                // Uloz_do_table is called here without the third argument that most other calls
                // pass.
                frm.Uloz_do_table(testName, ret);
            }




            /// <summary>
            /// Fce k měření napětí baterie
            /// </summary>
            private static void VBAT()
            {
                // testName is the same literal VBAT that CekejNaHodnotu receives below.
                string testName = "VBAT";
                double UB;
                //nastaveni zdroje
                ZNastav(3.65, 0);

                //nastaveni multiplexeru
                MUXNastav(MUX0.U_bat,  //+UBAT
                          MUX1.Disconnect,
                          MUX2.Disconnect,
                          MUX3.Disconnect,
                          MUX4.I_CBat,      //IBAT+(bez měření proudu na nastvaoveném measure I_UBAT je na pozici multpilexeru mux6.disconnect?!??!!!?!?)
                          MUX5.Disconnect,
                          MUX6.Disconnect,
                          MUX7.Disconnect);

                // All DMUX channels are set to 0.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                // The DCV range is set right before the wait for a value.
                MNastav(MERVST.DCV, 0);//nastaveni rozsahu

                // CekejNaHodnotu is given the row name VBAT together with 3, 200, 2000 and 1000;
                // UB holds its result.
                CekejNaHodnotu("VBAT", out UB, 3, 200, 2000, 1000);
                // The result is stored under VBAT.
                frm.Uloz_do_table(testName, UB.ToString(), 3);
            }


            /// <summary>
            /// Fce zkoušejícího odporu v závislosti na U_šasi
            /// </summary>
            private static void R1()
            {
                // Takes two DCV readings that differ only in the first DMUX channel and turns them
                // into one value by a fixed-factor formula.
                const string testName = "R1_MIN";
                //proměnné
                double R1_1, R1_2;

                //nastaveni zdroje
                BINNastav(0x01);
                // ZNastav is called after BINNastav(0x01) and before routing.
                ZNastav(3.65, 0);

                //nastaveni multiplexeru
                MUXNastav(MUX0.U_bat,  //+UBAT
                          MUX1.Disconnect,
                          MUX2.Disconnect,
                          MUX3.Disconnect,
                          MUX4.I_CBat,      //IBAT+(bez měření proudu na nastvaoveném measure I_UBAT je na pozici multpilexeru mux6.disconnect?!??!!!?!?)
                          MUX5.Disconnect,
                          MUX6.Disconnect,
                          MUX7.Disconnect);

                // The first reading uses DMUX channel 1, and the second uses 0.
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);

                // The DCV range is kept for both readings.
                MNastav(MERVST.DCV, 0);
                // Only 50 ms of settling before each reading.
                wait.ms(50);

                // R1_1 is the reading with the first DMUX channel set to 1.
                MCti(out R1_1); //naměřená hodnota ZATÍŽENÍ Ural/(1-wire raz +2x 1-wire)

                // Returning the first DMUX channel to 0 is the only change between the two
                // readings.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                // Waits 50 ms after the DMUX change.
                wait.ms(50);

                // R1_2 is the reading with the first DMUX channel set to 0.
                MCti(out R1_2); //naměřená hodnota ZATÍŽENÍ Ural/(1-wire raz)

                // Example: R1_1 = 3.0 and R1_2 = 2.0 give (1.0 × 996) / 2.0 = 498; an R1_2 of zero
                // gives an infinite or NaN result, and R1_1 below R1_2 gives a negative one.
                double Vrat = ((R1_1 - R1_2) * 996.0 / R1_2); //strcut že z hodnot 1-wire



                // The result is stored under R1_MIN.
                frm.Uloz_do_table(testName, Vrat.ToString(), 3);
                // The same result is copied into R1_MAX.
                frm.Uloz_do_table("R1_MAX", Vrat.ToString(), 3); // nezapisována maximální hodnota  
            }


            /// <summary>
            /// Fce k  měření napětí kondenzátoru, při vybíjení napálení na kondenzátor
            /// </summary>
            private static void VCC()
            {
                // Uses the same routing as VBAT, with the first DMUX channel set to 1.
                const string testName = "VCC";
                //proměnné
                double K12V;


                //nastaveni zdroje
                ZNastav(3.65, 0);

                //nastaveni multiplexeru
                MUXNastav(MUX0.U_bat,
                          MUX1.Disconnect,
                          MUX2.Disconnect,
                          MUX3.Disconnect,
                          MUX4.I_CBat,
                          MUX5.Disconnect,
                          MUX6.Disconnect,
                          MUX7.Disconnect);

                // The first DMUX channel is 1; the others are 0.
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);

                // Uses the DCV range.
                MNastav(MERVST.DCV, 0);
                // Waits 50 ms before waiting for the value.
                wait.ms(50);
                // Same arguments as in VBAT, but under the name VCC.
                CekejNaHodnotu("VCC", out K12V, 3, 200, 2000, 1000);
                // The result is stored under VCC.
                frm.Uloz_do_table(testName, K12V.ToString(), 3);
            }


            /// <summary>
            /// Fce k měření odporu 1-wire
            /// </summary>
            private static void R2345()
            {
                // Same two-reading pattern as R1, with the DMUX order reversed and a different
                // formula.
                const string testName = "R2345_MIN";
                //proměnné
                double R1, R2345, K24V;

                //nastaveni BIN
                BINNastav(0x2);
                // BINNastav(0x2) is applied before routing.
                MUXNastav(MUX0.U_bat,
                          MUX1.Disconnect,
                          MUX2.Disconnect,
                          MUX3.Disconnect,
                          MUX4.I_CBat,
                          MUX5.Disconnect,
                          MUX6.Disconnect,
                          MUX7.Disconnect);

                // The first reading uses all DMUX channels at 0.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                // The DCV range is set before ZNastav here.
                MNastav(MERVST.DCV, 0);//nastaveni rozsahu

                // ZNastav is applied last, after routing and range.
                ZNastav(3.65, 0);
                // The longer 300 ms wait covers the ZNastav change before the first reading.
                wait.ms(300); //čeká po změnu konstatnty
                // The local R1 holds the reading with DMUX channel 0.
                MCti(out R1);//naměřená hodnota Zatížení 1Wire

                // The first DMUX channel is switched to 1 for the second reading.
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);

                // Waits 50 ms after the DMUX change.
                wait.ms(50);

                // K24V holds the reading with DMUX channel 1.
                MCti(out K24V);//naměřená hodnota Zatížení 1Wire

                // 0.013 is subtracted before scaling; example: R1 = 3.0 and K24V = 2.0 give (0.987
                // × 110.45) / 2.0 ≈ 54.51; a K24V of zero gives an infinite or NaN result.
                R2345 = ((R1 - K24V - 0.013) * 110.45 / K24V);
                //uložení proměnné do tableu
                frm.Uloz_do_table(testName, R2345.ToString(), 3);
                // The same result is copied into R2345_MAX.
                frm.Uloz_do_table("R2345_MAX", R2345.ToString(), 3); // nezapisována maximální hodnota  
            }


            /// <summary>
            /// Fce testování vypínacího prahu dolní a horní dle TDS pro LP2
            /// </summary>
            private static void ERR()
            {
                // Checks the two end points first, then scans the second ZNastav value down to
                // find the D threshold and up to find the H threshold; the hysteresis is their
                // difference.
                double U_bat;

                // BIN outputs are cleared before the checks.
                BINNastav(0x00);
                // Start point: the second ZNastav value is 3.5.
                ZNastav(3.65, 3.5);

                // Routes U_bat, U_1W10 and I_CBat.
                MUXNastav(MUX0.U_bat,
                          MUX1.U_1W10,
                          MUX2.Disconnect,
                          MUX3.Disconnect,
                          MUX4.I_CBat,
                          MUX5.Disconnect,
                          MUX6.Disconnect,
                          MUX7.Disconnect);

                // The first DMUX channel is set to 2.
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);

                // Uses the DCV range for all readings in ERR.
                MNastav(MERVST.DCV, 0);

                // Waits 50 ms before the first check.
                wait.ms(50);

                // U_bat holds the reading at the start point.
                MCti(out U_bat);
                // Below 3.6 at the start point, both U_ERR_D rows get an error text.
                if (U_bat < 3.6)
                {
                    // The error text goes to U_ERR_D_MIN.
                    frm.Uloz_do_table("U_ERR_D_MIN", "ERR(U < 3,6V)");
                    // The same text goes to U_ERR_D_MAX.
                    frm.Uloz_do_table("U_ERR_D_MAX", "ERR(U < 3,6V)");
                }

                // Moves to the other end point, with the second value at 4.7.
                ZNastav(3.65, 4.7);

                // Read immediately after ZNastav, with no wait.
                MCti(out U_bat);

                // Above 0.1 at this end point, both U_ERR_H rows get an error text.
                if (U_bat > 0.1)
                {
                    // The error text goes to U_ERR_H_MIN.
                    frm.Uloz_do_table("U_ERR_H_MIN", "ERR(U > 0,1V)");
                    // The same text goes to U_ERR_H_MAX.
                    frm.Uloz_do_table("U_ERR_H_MAX", "ERR(U > 0,1V)");
                }

                // Stays 4.7 when the downward scan is skipped, which the rising scan below checks.
                double U_red = 4.7;
                // The downward scan runs only while Namereno returns an empty string for
                // U_ERR_D_MIN.
                if (String.IsNullOrEmpty(Namereno("U_ERR_D_MIN")))
                {
                    // Steps from 4.7 down by 0.01, at most about 120 steps; without a break it
                    // ends near 3.5, with the usual floating-point drift from repeated
                    // subtraction.
                    for (U_red = 4.7; U_red > 3.5; U_red -= 0.01)
                    {
                        // Each step sets the second ZNastav value to the current U_red.
                        ZNastav(3.65, U_red);
                        // Reads right after each ZNastav step.
                        MCti(out U_bat);
                        // Every step records the current U_red through ZapisNamereno, before the
                        // break test.
                        ZapisNamereno("U_ERR_D_MIN", U_red, 3);
                        // The first reading above 3.6 stops the scan, and U_red keeps the value
                        // that caused it.
                        if (U_bat > 3.6)
                        {
                            // Leaves the loop with U_red unchanged.
                            break;
                        }
                        // Waits 10 ms between steps.
                        wait.ms(10);
                    }
                    //Vypisy spolecne:
                    frm.Uloz_do_table("U_ERR_D_MIN", U_red.ToString(), 3);
                    // The same U_red value is copied into U_ERR_D_MAX.
                    frm.Uloz_do_table("U_ERR_D_MAX", U_red.ToString(), 3);
                }
                
                // The rising scan starts where the falling one stopped.
                double U_Z = U_red;
                // When U_red is exactly 4.7 (scan skipped, or a break on its first step), the
                // rising scan starts from 3.65 instead.
                if (U_Z == 4.7) U_Z = 3.65;

                // The rising scan runs only while Namereno returns an empty string for
                // U_ERR_H_MIN.
                if (String.IsNullOrEmpty(Namereno("U_ERR_H_MIN")))
                {
                    // Rises by 0.01 until it reaches 4.7; without a break, U_Z ends near 4.7.
                    for (; U_Z < 4.7; U_Z += 0.01)
                    {
                        // Each step sets the second ZNastav value to the current U_Z.
                        ZNastav(3.65, U_Z);
                        // Reads right after each ZNastav step.
                        MCti(out U_bat);
                        // Like the falling scan, each step records U_Z before the break test.
                        ZapisNamereno("U_ERR_H_MIN", U_Z, 3);
                        // The first reading below 0.1 stops the scan.
                        if (U_bat < 0.1)
                        {
                            // Leaves the loop with U_Z unchanged.
                            break;
                        }
                        // Waits 10 ms between steps.
                        wait.ms(10);
                    }

                    //Vypisy spolecne:
                    frm.Uloz_do_table("U_ERR_H_MIN", U_Z.ToString(), 3);
                    // The same U_Z value is copied into U_ERR_H_MAX.
                    frm.Uloz_do_table("U_ERR_H_MAX", U_Z.ToString(), 3);
                }


                // double.MaxValue is the marker for a hysteresis that could not be computed.
                double Hys = double.MaxValue;
                // Both rows must give numeric values through DB.IsNumeric; after an error text the
                // marker stays and the error string is stored instead.
                if( DB.IsNumeric( Namereno( "U_ERR_D_MIN" ) ) && DB.IsNumeric( Namereno( "U_ERR_H_MIN" ) ) )
                    Hys = U_Z - U_red;
                // Example: U_red = 4.21 and U_Z = 4.35 give 0.14; the difference uses this call's
                // loop variables, not the stored rows.
                String val = Hys.Equals( double.MaxValue ) ? "ERR(H nebo D nezadana)" :
                    (Hys).ToString();
                // Stored under U_ERR_HYS_MIN with the third argument 3.
                frm.Uloz_do_table("U_ERR_HYS_MIN", val, 3);
                // The same value is copied into U_ERR_HYS_MAX.
                frm.Uloz_do_table("U_ERR_HYS_MAX", val, 3); // nezapisována maximální hodnota  
            }


        }


        /// <summary>
        /// Třída pro úpravu testovacího procesu omezovačů PLUG&PLAY LP03
        /// </summary>
        public static partial class d_omezovace_LP03
        {
            /// <summary>
            /// Provedení všech testů, kde je poloha jezdce "1" - tím se to nařídí podle struktury testu
            /// </summary>
            public static void Parametry()
            {
                // Same row selection, skip rule and finally-close as LP02 Parametry, without
                // battery detection.
                DataTable _dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is hidden, the empty filter returns every row.
                    DataRow[] adrs =
                        _dt.Select(((frm.grid.Columns["TESTUJ"].Visible) ? "TESTUJ = 1" : ""));
                    // Returning here still runs the finally block with Tester_Close.
                    if (adrs == null || adrs.Length.Equals(0)) { return; }

                    // The tester is opened under PPZ088, and the USB interfaces use the same
                    // descriptors as LP02.
                    Tester_Open("PPZ088", 10);
                    usbC0.Open_Desc("PPZ148C0", 57600, true);//otevření rozhraní pro hlavní deku na pozici 1Wire rozsah 8-bitový posunovák HW1A
                    usbC1.Open_Desc("PPZ148C1", 57600); //otevření rozhraní pro k-komunikaci rozsah 8-bitový posunovák HW1A

                    // Rows are handled in the order Select returns them.
                    foreach (DataRow adr in adrs)
                    {
                        String param_name = adr["PARAMETR"].ToString();
                        // Empty names and names with a non-empty Namereno result are skipped.
                        if( string.IsNullOrEmpty( param_name ) || !string.IsNullOrEmpty( Namereno( param_name ) ) )
                            continue;

                        // Blikej_gridem is given the parameter name before its routine runs.
                        frm.Blikej_gridem(param_name);

                        // Names that match no case do nothing.
                        switch (param_name)
                        {
                            // POLE, POLE_D_VYR_C and TESTER_VYR_C all call Tester_identif.
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            // VER_DPS runs its routine of the same name.
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            // DatCasInic runs the LP03 routine below, not the LP02 one.
                            case "DatCasInic":
                                DatCasInic();
                                break;
                            // IKL runs its routine of the same name.
                            case "IKL":
                                IKL();
                                break;
                            // Both UB rows call UB.
                            case "UB_MIN":
                            case "UB_MAX":
                                UB();
                                break;
                            // Both UBz rows call UBz.
                            case "UBz_MIN":
                            case "UBz_MAX":
                                UBz();
                                break;
                            // Iz runs its routine of the same name.
                            case "Iz":
                                Iz();
                                break;
                            // Tt and Tb share T_1Wire.
                            case "Tt":
                            case "Tb":
                                T_1Wire();
                                break;
                            // C1 and C0 share C_1Wire.
                            case "C1":
                            case "C0":
                                C_1Wire();
                                break;
                            // UB1 calls UB1_1Wire.
                            case "UB1":
                                UB1_1Wire();
                                break;
                        }
                    }
                }
                finally
                {
                    // Runs on normal exit, on early return and on exceptions.
                    Tester_Close();
                }
            }


            /// <summary>
            /// Test digitálního obvodu v LP 03 - zápis aktuálního datumu do EEPROM
            /// </summary>
            private static void DatCasInic()
            {
                // Writes a record through RW_1Wire calls, applies the ZNastav reset sequence,
                // reads the record back and stores the date only on a match.
                const string testName = "DatCasInic";

                //nastavení zdroje
                ZNastav(3.6, 0);

                // The same MUX routing is used for the writes and the read-back.
                MUXNastav(
                    MUX0.Disconnect,
                    MUX1.Disconnect,
                    MUX2.U_31,              //>> připojeno na 1-wire DS2436
                    MUX3.U_32,              //>> připojeno na 1-wire DS2436
                    MUX4.I_Bat,
                    MUX5.Disconnect,
                    MUX6.U_GND1,            //>> zem
                    MUX7.Disconnect
                );
                // All DMUX channels are set to 0.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                // dataTester is written and dataTmp is filled from the read-back.
                WRITE_DS2436 dataTester = new WRITE_DS2436();
                WRITE_DS2436 dataTmp = new WRITE_DS2436();
                // Convert.ToUInt32 throws on empty, non-numeric or too-large text in txtVyrC.
                dataTester.VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
                // VerzeHW takes the value returned by HeliosVER_DPS.
                dataTester.VerzeHW = HeliosVER_DPS();

                // _crc_temp is the ref argument for the SetDateTime call.
                int _crc_temp = 0;
                // The date goes through Pelmelio.SetDateTime into DatumInicializace. The CRC
                // accumulator starts at zero and its result is not used afterwards.
                Pelmelio.SetDateTime(dataTester.DatumInicializace, ref _crc_temp, DB.GetServerDateTime(DB.Con));

                // The buffer is 24 bytes, while the write and read calls below pass 23.
                byte[] _toWrite = new byte[24];
                // Serialize fills _toWrite from offset 0.
                dataTester.Serialize(_toWrite, 0);

                // Each RW_1Wire call is followed by StatusDS2436 with NVB before the next step.
                RW_1Wire(23, 0, _toWrite);
                // The NVB status check follows the data write.
                StatusDS2436(STATUS_DS2436.NVB);

                // A single-byte RW_1Wire call, again followed by the NVB status check.
                RW_1Wire((byte)0x44);
                // The NVB status check follows the 0x44 call.
                StatusDS2436(STATUS_DS2436.NVB);


                // Another single-byte call, followed by the last NVB check before the reset.
                RW_1Wire((byte)0x22);
                // The NVB status check follows the 0x22 call.
                StatusDS2436(STATUS_DS2436.NVB);

                //reset modulu
                ZNastav(0.0, 0);
                // The read-back happens only after 500 ms at ZNastav(0.0, 0), so the compared data
                // is what the device returns after this reset.
                wait.ms(500);
                // ZNastav is restored to 3.6, and the read follows with no wait.
                ZNastav(3.6, 0);

                //načtení dat 
                byte[] _toRead = RW_1Wire(0x11, 0, 23);
                // Deserialize rebuilds dataTmp from the bytes returned by RW_1Wire.
                dataTmp.Deserialize(_toRead, 0);
                // ret stays empty unless the records match.
                string ret = string.Empty;
                // On a mismatch an empty string is stored.
                if (dataTmp.IsEqual(dataTester))
                    ret = new DATETIMEFabric(dataTmp.DatumInicializace, 0).ToString("");
                // Uloz_do_table is called here without the third argument.
                frm.Uloz_do_table(testName, ret);
            }
        }
    }
}
