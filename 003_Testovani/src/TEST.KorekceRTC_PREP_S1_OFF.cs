/*
 * Calibrates the device's real-time clock against a tester counter, and records switch and
 * digital-input levels on the test fixture. KorekceRTC sends VYROBNI_PRIKAZ.KALIBRACE_CASU_1_OD
 * through Protokol5Toshiba on usbC0 and takes five counter readings. It drops the lowest and
 * highest, and when the middle three agree within 1 µs it turns their mean's deviation from one
 * second into a signed microsecond correction, which it returns and sends back with KOREKCE_CASU.
 * PREP_S1_OFF works over JTAG: it reads S1, S2 and S3 through Prepinace, then drives each input to
 * two levels through MUX/DMUX settings or BIN2 relays, waits 100 ms, reads a CPU pin and stores
 * each value in the result table under its own name. Both methods rely on shared state from the
 * enclosing partial class: usbC0, jlink, frm and the multiplexer helpers.
 */
using System;
using System.Threading;

using GenDB;
using PELMELIO;
using FTD2XX_NET;
using KeyManager;
using System.Windows.Forms;
using Telves.Comms.Core.Enums;
using System.ServiceProcess;
using Ciselniky;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
    public static partial class TEST
        {
        // DMUX desky přípravku: stejné kroky v elcor3_d_zakladni.PREP_S1_OFF (elcor3_d_zakladni.PREP_S1_OFF.cs) vypínají DMUX1, DMUX2 a piny DI nastavují na DMUX2
        private static class DMUXAdr { internal const ModbusPPZ.ADDR HOTOVO = ModbusPPZ.ADDR.DMUX1, DI = ModbusPPZ.ADDR.DMUX2; }

        /// <summary>
        /// Performs the RTC measurement and, only if it passes, both returns the correction through
        /// korekceRTC and writes it to the device; any failed check throws instead, after the
        /// calibration-end command has been sent.
        /// </summary>
        internal static void KorekceRTC(out Int16 korekceRTC)
        {
            // min and max are overwritten on the first measuring pass, so these starting values
            // never reach the checks below.
            double minCasOdm = Double.MaxValue, maxCasOdm = Double.MinValue, stredniCasOdm = 0;
            // Largest accepted spread between the kept readings, in seconds (1 µs).
            double offsetOdm = 1e-6;
            const int pocetOdm = 5;
            // The array is reused across passes; each pass overwrites all five slots before
            // sorting.
            double[] casOdm = new double[pocetOdm];
            double hodnotaKorekce;

            // An out parameter must be assigned on every return path; this value stays in place
            // until the correction is computed.
            korekceRTC = Int16.MinValue;

            MonitorPrint("\r\nStart kalibrace RTC");

            ZapniCpu();

            // --- nastavení relé ---
            BINNastav(BINPIN.re0, true, ModbusPPZ.ADDR.BIN2); // R1_On
            NastavKomunikaciHIE();
            MUXNastav(MUX0.w, MUX1.z, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.y);
            DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0x6);

            // At most two measuring passes; the second runs only when the first pass's kept
            // readings differ by more than offsetOdm.
            for (int odmereni = 0; odmereni < 2; odmereni++) // testuji dokud nemám všechny měřené hodnoty v rozsahu 1e-6
            {
                // nastavím DAT, CAS na 0 a změřím čas odměru 5 x a vyberu z nich min a max (Pelmelio.Protokol5Toshiba 0xba) 
                for (int pokus = 0; pokus < 30; pokus++) // opakuji dokud mi nepřijde OK byte
                {
                    frm.DotazStopTest();

                    try
                    {
                        // Start command for the measurement; any exception counts as a failed
                        // attempt.
                        Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.KALIBRACE_CASU_1_OD);
                    }
                    catch (Exception)
                    {
                        // The 30th failure rethrows, which ends the whole calibration; earlier
                        // failures wait 300 ms before the next attempt.
                        if (pokus == 29) throw;
                        Thread.Sleep(300);
                        continue;
                    }
                    break;
                }

                for (int odmer = 0; odmer < casOdm.Length; odmer++)
                {
                    frm.DotazStopTest();
                    // Each reading is half of the Citac(4, false) result and is treated as seconds
                    // in the checks below.
                    casOdm[odmer] = Citac(4, false) / 2;
                    MonitorPrint("\r\n" + (odmer + 1) + ". změřená hodnota=" + casOdm[odmer] + "s");
                }

                // After sorting ascending, index 0 and index 4 hold the extreme readings and are
                // discarded; indices 1..3 are the three kept values.
                Array.Sort(casOdm);
                // Second-lowest and second-highest readings, so one outlier at each end cannot
                // fail the spread check; e.g. sorted {0.999990, 0.9999995, 0.9999998, 1.0000001,
                // 1.00002} keeps a spread of 0.6 µs and passes.
                minCasOdm = casOdm[1];
                maxCasOdm = casOdm[casOdm.Length - 2];

                // A pass whose kept spread is within 1 µs ends the loop with min, max and casOdm
                // still holding that pass's data.
                if (maxCasOdm - minCasOdm <= offsetOdm)
                    break;

                // Runs after every failing pass, including the second, so the device is restarted
                // before the final checks throw.
                Restart_device();
            }
            
            // Sent whether or not the measurement succeeded, so the device leaves calibration mode
            // before any of the errors below is thrown.
            PELMELIO.Pelmelio.ClearDatCasGlobal();
            PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.KONEC_KALIBRACE_CASU); // dám CPU info, že jsem dočítal hodnoty

            // A kept minimum of exactly zero means at least two of the five readings were zero or
            // below.
            if (minCasOdm == 0)
            {
                MonitorPrint("\r\nNezískano " + pocetOdm + " úspěšných odměrů");
                throw new Exception("\r\nNezískano " + pocetOdm + " úspěšných odměrů");
            }

            // Negative readings are rejected here; a zero minimum was already reported by the
            // check above.
            if (maxCasOdm <= 0 || minCasOdm <= 0)
            {
                MonitorPrint("\r\nMax=" + maxCasOdm + "s, Min=" + minCasOdm + "s ERR");
                throw new Exception("\r\nMax=" + maxCasOdm + "s, Min=" + minCasOdm + "s");
            }
            else if (maxCasOdm - minCasOdm > offsetOdm)      //  pokud maxCasOdm-minCasOdm ,je kladné číslo > offset > chyba
            {
                // The spread is shown in microseconds (seconds × 1e6); this branch is reached when
                // the second pass also failed.
                MonitorPrint("\r\nMax-Min=" + Convert.ToString((maxCasOdm - minCasOdm) * 1e6) + "us ERR");
                throw new Exception("\r\nMax-Min=" + Convert.ToString((maxCasOdm - minCasOdm) * 1e6) + "us a ma byt < 1 us");
            }
            else
            {   // spočítám korekci RTC
                // The mean uses the same three middle readings that passed the spread check,
                // indices 1 to 3.
                stredniCasOdm = 0;
                for (int i = 1; i < casOdm.Length - 1; i++) // zprůměruji hodnoru crystalu (velikost chyby crystalu)
                    stredniCasOdm += casOdm[i];
                stredniCasOdm = stredniCasOdm / (casOdm.Length - 2);

                // Positive when the measured second is shorter than 1 s; e.g. mean 0.9999985 gives
                // (1 − 0.9999985) × 1e6 = 1.5.
                hodnotaKorekce = (1 - stredniCasOdm) * 1e6;    // spočítám o kolik "us" je třeba hodiny posunout
                // Adding ±0.5 before truncation rounds halves away from zero: 1.5 → 2.0 → 2, and
                // −2.3 → −2.8 → −2.
                hodnotaKorekce += (hodnotaKorekce < 0) ? -0.5 : 0.5; // matematické zaokrouhlení
                // Convert.ToInt16 throws OverflowException if the rounded correction falls outside
                // −32768..32767, i.e. a deviation of about ±32.8 ms per second.
                korekceRTC = Convert.ToInt16(Math.Truncate(hodnotaKorekce));               // výsledek
                // The cast keeps the two's-complement bits in the default unchecked context, so a
                // correction of −2 is sent as 65534.
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.KOREKCE_CASU, (UInt16)korekceRTC); // vypočítaná korekce
            }
        }

        //###  nastavit prepinace1, test S1-S2  ###OFF
        private static void PREP_S1_OFF()
        {
            // Releases the fixture signals before JTAG is powered; the same call closes the
            // method.
            OdpojSignal(); // Rozdělám vše, co zavadí o JTAG
            ZapniJtag(); // Zapnu Power a JTAG
            // Runs before the first pin access; the sequence repeats it with the same 100 ms wait
            // before the digital-input section.
            jlink.InitCommands();
            wait.ms(100);

            string name = "PREP_S1_OFF";
            // Plays the prompt for the operator to press S1 before the switch states are read.
            DB.Zahraj(DB.TypHlasky.zmackni_S1);
            double value;
            // S1 and S2 are both read on port PE, pins 5 and 6; the OFF states are read first,
            // then the ON states.
            Prepinace("PE", 5, false, out value, false);
            frm.Uloz_do_table(name, value.ToString());

            name = "PREP_S2_OFF";
            Prepinace("PE", 6, false, out value, false);
            frm.Uloz_do_table(name, value.ToString());

            name = "PREP_S1_ON";
            Prepinace("PE", 5, true, out value, false);
            frm.Uloz_do_table(name, value.ToString());


            name = "PREP_S2_ON";
            Prepinace("PE", 6, true, out value, false);
            frm.Uloz_do_table(name, value.ToString());


            //###  S3 ###OFF
            name = "TL_S3_OFF";
            // S3 is read on PC7; unlike S1 and S2, the last argument to Prepinace is true.
            Prepinace("PC", 7, false, out value, true);
            frm.Uloz_do_table(name, value.ToString());

            //###  S3 ###ON
            name = "TL_S3_ON";
            Prepinace("PC", 7, true, out value, true);
            frm.Uloz_do_table(name, value.ToString());


            //###  nastavit Digital inputs  ###OFF
            jlink.InitCommands();
            wait.ms(100);
            name = "DI1_0";
            // Each input block first disables both DMUX boards; then MUX and DMUX2 route one level
            // to the input, and the next read captures the _0 state.
            DMUXEnable(DMUXAdr.HOTOVO, false);
            DMUXEnable(DMUXAdr.DI, false);        // piny Digital input
            MUXNastav(MUX0.x, MUX1.x, MUX2.a, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            // The third DMUX2 argument selects the source for DI1; DI2 uses 2 in the same position
            // and reads PC4 instead of PC0.
            DMUXNastav((ushort)0, (ushort)0, (ushort)3, (ushort)0, (ushort)0, (ushort)0, (ushort)0, 0, DMUXAdr.DI);
            wait.ms(100);
            value = jlink.ReadPin("PC", 0);
            frm.Uloz_do_table(name, value.ToString(), 0);

            name = "DI1_1";
            // Only MUX2 changes, from a to b, while DMUX2 keeps its setting, so the _1 reading
            // differs from the _0 reading only in the routed level.
            MUXNastav(MUX0.x, MUX1.x, MUX2.b, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            wait.ms(100);
            value = jlink.ReadPin("PC", 0);
            frm.Uloz_do_table(name, value.ToString(), 0);

            name = "DI2_0";
            DMUXEnable(DMUXAdr.HOTOVO, false);
            DMUXEnable(DMUXAdr.DI, false);        // piny Digital input
            MUXNastav(MUX0.x, MUX1.x, MUX2.a, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            DMUXNastav((ushort)0, (ushort)0, (ushort)2, (ushort)0, (ushort)0, (ushort)0, (ushort)0, 0, DMUXAdr.DI);
            wait.ms(100);
            value = jlink.ReadPin("PC", 4);
            frm.Uloz_do_table(name, value.ToString(), 0);

            name = "DI2_1";
            MUXNastav(MUX0.x, MUX1.x, MUX2.b, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            wait.ms(100);
            value = jlink.ReadPin("PC", 4);
            frm.Uloz_do_table(name, value.ToString(), 0);


            name = "DI3_0";
            DMUXEnable(DMUXAdr.HOTOVO, false);
            DMUXEnable(DMUXAdr.DI, false);        // piny Digital input
            MUXNastav(MUX0.x, MUX1.a, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            // DI3 and DI4 are switched through MUX1 and the second DMUX2 argument (5 and 6) and
            // are read on PE8 and PC1.
            DMUXNastav((ushort)0, (ushort)5, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, 0, DMUXAdr.DI);   // při 0V
            wait.ms(100);
            value = jlink.ReadPin("PE", 8);
            frm.Uloz_do_table(name, value.ToString(), 0);

            name = "DI3_1";
            MUXNastav(MUX0.x, MUX1.b, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            wait.ms(100);
            value = jlink.ReadPin("PE", 8);
            frm.Uloz_do_table(name, value.ToString(), 0);


            name = "DI4_0";
            DMUXEnable(DMUXAdr.HOTOVO, false);
            DMUXEnable(DMUXAdr.DI, false);        // piny Digital input
            MUXNastav(MUX0.x, MUX1.a, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            DMUXNastav((ushort)0, (ushort)6, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, 0, DMUXAdr.DI);      // při 0V
            wait.ms(100);
            value = jlink.ReadPin("PC", 1);
            frm.Uloz_do_table(name, value.ToString(), 0);

            name = "DI4_1";
            MUXNastav(MUX0.x, MUX1.b, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            wait.ms(100);
            value = jlink.ReadPin("PC", 1);
            frm.Uloz_do_table(name, value.ToString(), 0);


            //###  nastavit ext power zapnuto M  ###OFF
            name = "EXT_PWR_M_0";
            DMUXEnable(DMUXAdr.HOTOVO, false);
            DMUXEnable(DMUXAdr.DI, false);        // piny Digital input
            MUXNastav(MUX0.a, MUX1.x, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            // The inputs from here to RXD_GSM_INT are switched through MUX0 and the first DMUX2
            // argument; for this external-power input the value is 7 and the pin is PA9.
            DMUXNastav((ushort)7, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, 0, DMUXAdr.DI);
            wait.ms(100);
            value = jlink.ReadPin("PA", 9);
            frm.Uloz_do_table(name, value.ToString(), 0);

            name = "EXT_PWR_M_1";
            MUXNastav(MUX0.b, MUX1.x, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            wait.ms(100);
            value = jlink.ReadPin("PA", 9);
            frm.Uloz_do_table(name, value.ToString(), 0);


            //###  nastavit log out GSM  ###OFF
            name = "LOGOUT_GSM_0";
            DMUXEnable(DMUXAdr.HOTOVO, false);
            DMUXEnable(DMUXAdr.DI, false);        // piny Digital input
            MUXNastav(MUX0.a, MUX1.x, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            // Same MUX0 routing with DMUX2 value 2; the level is read on PD10.
            DMUXNastav((ushort)2, 0, 0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, 0, DMUXAdr.DI);
            wait.ms(100);
            value = jlink.ReadPin("PD", 10);
            frm.Uloz_do_table(name, value.ToString(), 0);

            name = "LOGOUT_GSM_1";
            MUXNastav(MUX0.b, MUX1.x, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            wait.ms(100);
            value = jlink.ReadPin("PD", 10);
            frm.Uloz_do_table(name, value.ToString(), 0);


            //###  nastavit reset GSM s logic0  ###OFF
            name = "RXD_GSM_0";
            DMUXEnable(DMUXAdr.HOTOVO, false);
            DMUXEnable(DMUXAdr.DI, false);        // piny Digital input
            MUXNastav(MUX0.a, MUX1.x, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            // RXD_GSM and RXD_GSM_INT use identical routing (DMUX2 value 4) and differ only in the
            // pin read, PE1 versus PE9.
            DMUXNastav((ushort)4, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, 0, DMUXAdr.DI);
            wait.ms(100);
            value = jlink.ReadPin("PE", 1);
            frm.Uloz_do_table(name, value.ToString(), 0);

            name = "RXD_GSM_1";
            MUXNastav(MUX0.b, MUX1.x, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            wait.ms(100);
            value = jlink.ReadPin("PE", 1);
            frm.Uloz_do_table(name, value.ToString(), 0);


            //###  nastavit reset GSM s log0 a vysl.int  ###OFF
            name = "RXD_GSM_INT_0";
            DMUXEnable(DMUXAdr.HOTOVO, false);
            DMUXEnable(DMUXAdr.DI, false);        // piny Digital input
            MUXNastav(MUX0.a, MUX1.x, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            DMUXNastav((ushort)4, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, 0, DMUXAdr.DI);
            wait.ms(100);
            value = jlink.ReadPin("PE", 9);
            frm.Uloz_do_table(name, value.ToString(), 0);

            name = "RXD_GSM_INT_1";
            MUXNastav(MUX0.b, MUX1.x, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            wait.ms(100);
            value = jlink.ReadPin("PE", 9);
            frm.Uloz_do_table(name, value.ToString(), 0);


            //###  nastavit CPU2 int. C+P0+P3  ###OFF
            name = "IB_INT_0";
            DMUXEnable(DMUXAdr.HOTOVO, false);
            DMUXEnable(DMUXAdr.DI, false);        // piny Digital input
            // For IB_INT the MUX1 order is reversed: b gives the _0 reading and a gives the _1
            // reading.
            MUXNastav(MUX0.x, MUX1.b, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            DMUXNastav((ushort)0, (ushort)7, 0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, 0, DMUXAdr.DI);
            wait.ms(100);
            value = jlink.ReadPin("PA", 7);
            frm.Uloz_do_table(name, value.ToString(), 0);

            name = "IB_INT_1";
            MUXNastav(MUX0.x, MUX1.a, MUX2.x, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            wait.ms(100);
            value = jlink.ReadPin("PA", 7);
            frm.Uloz_do_table(name, value.ToString(), 0);


            //###  nastavit CPU2 int. RX_VIKO  ###OFF
            name = "RX_VIKO_0";
            DMUXEnable(DMUXAdr.HOTOVO, false);
            DMUXEnable(DMUXAdr.DI, false);        // piny Digital input
            MUXNastav(MUX0.x, MUX1.x, MUX2.a, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            DMUXNastav((ushort)0, 0, (ushort)7, (ushort)0, (ushort)0, (ushort)0, (ushort)0, 0, DMUXAdr.DI);
            wait.ms(100);
            value = jlink.ReadPin("PC", 6);
            frm.Uloz_do_table(name, value.ToString(), 0);

            name = "RX_VIKO_1";
            MUXNastav(MUX0.x, MUX1.x, MUX2.b, MUX3.x, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            wait.ms(100);
            value = jlink.ReadPin("PC", 6);
            frm.Uloz_do_table(name, value.ToString(), 0);


            //###  nastavit CPU2 int. CPU_INT  ###OFF
            name = "CPU2_INT_0";
            DMUXEnable(DMUXAdr.HOTOVO, false);
            DMUXEnable(DMUXAdr.DI, false);        // piny Digital input
            // CPU2_INT also reads its _0 state with b and its _1 state with a, here on MUX3 with
            // DMUX2 value 1 and pin PA12.
            MUXNastav(MUX0.x, MUX1.x, MUX2.x, MUX3.b, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            DMUXNastav((ushort)0, 0, 0, (ushort)1, (ushort)0, (ushort)0, (ushort)0, 0, DMUXAdr.DI);
            wait.ms(100);
            value = jlink.ReadPin("PA", 12);
            frm.Uloz_do_table(name, value.ToString(), 0);

            name = "CPU2_INT_1";
            MUXNastav(MUX0.x, MUX1.x, MUX2.x, MUX3.a, MUX4.x, MUX5.x, MUX6.w, MUX7.x);
            wait.ms(100);
            value = jlink.ReadPin("PA", 12);
            frm.Uloz_do_table(name, value.ToString(), 0);


            //###  nastavit kláv. int  ###OFF
            name = "INT_KLAV_0";
            DMUXEnable(DMUXAdr.HOTOVO, false);
            DMUXEnable(DMUXAdr.DI, false);        // piny Digital input
            // This input is driven by BIN2 relay re11 rather than the multiplexers: the relay on
            // gives the _0 reading on PF5 and the relay off gives the _1 reading.
            BINNastav(BINPIN.re11, true, ModbusPPZ.ADDR.BIN2);                      // R3_A_FETOFF
            wait.ms(100);
            value = jlink.ReadPin("PF", 5);
            frm.Uloz_do_table(name, value.ToString(), 0);

            name = "INT_KLAV_1";
            BINNastav(BINPIN.re11, false, ModbusPPZ.ADDR.BIN2);                    // R3_A_FETOFF
            wait.ms(100);
            value = jlink.ReadPin("PF", 5);
            frm.Uloz_do_table(name, value.ToString(), 0);


            //###  nastavit Jazus IN  ###OFF
            name = "JAZ_IN_0";
            DMUXEnable(DMUXAdr.HOTOVO, false);
            DMUXEnable(DMUXAdr.DI, false);        // piny Digital input
            // Relay re0 on BIN2 is the one KorekceRTC switches on; here it is on for the _0
            // reading on PF3 and off for the _1 reading, so the sequence ends with re0 off.
            BINNastav(BINPIN.re0, true, ModbusPPZ.ADDR.BIN2);                       // R1_On
            wait.ms(100);
            value = jlink.ReadPin("PF", 3);
            frm.Uloz_do_table(name, value.ToString(), 0);

            name = "JAZ_IN_1";
            BINNastav(BINPIN.re0, false, ModbusPPZ.ADDR.BIN2);                      // R1_On
            wait.ms(100);
            value = jlink.ReadPin("PF", 3);
            frm.Uloz_do_table(name, value.ToString(), 0);


            //###  Vypnout napájení  ###OFF
            OdpojSignal(); // Rozdělám vše, co zavadí o JTAG

        }// end of PREP_S1_OFF
        }// end of TEST
    } // end of Testy
} // end of namespace Testovani
