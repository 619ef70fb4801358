/*
 * Runs production test steps on a connected device. Each private static method switches the
 * fixture's outputs and multiplexers to route one signal to the meter, waits for the reading to
 * settle, and writes it to Testy.frm under a paired _MIN and _MAX row name; other steps query the
 * device over usbC0 or usbC1 and record OK or ERR. Every method starts with OdpojSignal,
 * VybijKondy and Zapni_zdroje and ends with OdpojSignal, so each one starts from the same
 * powered-up state. Within a measuring step the order is: set the row name, disable both DMUX
 * banks, call MUXNastav and DMUXNastav, wait, set the meter with MNastav, wait, then
 * CekejNaInterval and usually CtiPrumer. The two display tests block on a modal picture dialog and
 * throw if the operator rejects it.
 */
using System;
using Telves.Comms.Core.Enums;
using PELMELIO;
using Myarray;
using Tester;
using ModbusPPZ;
using System.Windows.Forms;
using System.Threading;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class TEST
        {
            private static byte verDPS = 0;
            /// <summary>
            /// Shared dialog reference, replaced by a new FormObrazek in each display test; after
            /// ShowDialog returns, its stav flag decides whether the test goes on or throws.
            /// </summary>
            public static FormObrazek formObrazek = null;
            private static string cpuType = "EFM32GG280F1024";
            private static uint adrPROG_PARAM = 0xF6000; // adresa zacatku programovatelnych parametru - flash
            private static string cpuType2 = "EFM32GG11B320F2048";
            private static uint adrPROG_PARAM2 = 0x1F6000; // adresa zacatku programovatelnych parametru - flash
            private static readonly uint baudeSpeed = 115200;

          
            /// <summary>
            /// Measures supply, test-point and current values in three power states: SPORAK_INIC on
            /// (rows ending _31), then off after a restart wait (rows ending _33), then on again
            /// (IKL2 and U_TP57_2_31 rows). The row suffixes only stay correct if that order of
            /// BINNastav calls is kept.
            /// </summary>
            private static void U_TP1_MIN()
            {
                // Power-up sequence shared by every method here; the second argument to
                // Zapni_zdroje is 0 here, 3 in PIEZO_MIN and 0 in the display tests.
                OdpojSignal();
                VybijKondy();
                Zapni_zdroje(3.6, 0);

                // SPORAK ON
                Testy.BINNastav(BINPIN.OPERACE_SPORAK_INIC, true, ADDR.BINOUT2);
                // 100 ms gap between setting SPORAK_INIC and TEST_PRISTROJE, both on BINOUT2. The
                // same BINPIN on BINOUT3 is a separate output, used below for the PROPLIFLU
                // simulation.
                Testy.wait.ms(100);
                Testy.BINNastav(BINPIN.OPERACE_TEST_PRISTROJE, true, ADDR.BINOUT2);

                // txt holds the current row name. It is passed to CekejNaInterval and used as the
                // _MIN table key, while the matching _MAX key is written as a literal.
                string txt = "U_TP1_MIN";
                //enable RS485_B
                Testy.BINNastav(BINPIN.OPERACE_DIR485, true, ADDR.BINOUT2);
                //  P1.8V  ON
                Testy.BINNastav(BINPIN.OPERACE_VYSKON1, false, ADDR.BINOUT2);
                //SIMULACE PROPLIFLU -> ON
                Testy.BINNastav(BINPIN.OPERACE_TEST_PRISTROJE, true, ADDR.BINOUT3);
                // 200 ms settle time after switching RS485, P1.8V and the simulation on. Per the
                // comments above, OPERACE_VYSKON1 turns P1.8V on when set to false.
                Testy.wait.ms(200);

                //DMUX IN OFF
                Testy.DMUXEnable(ADDR.BINOUT2, false);
                // Both DMUX banks are disabled before MUXNastav and DMUXNastav reroute the signal;
                // every rerouting in this file follows that order.
                Testy.DMUXEnable(ADDR.BINOUT3, false);
                //MUX IN
                Testy.MUXNastav(MUX0.HZ_ZDROJ, MUX1.HZ_ZDROJ, MUX2.HZ_ZDROJ,
                    MUX3.HZ_ZDROJ, MUX4.HZ_ZDROJ, MUX5.HZ_ZDROJ, MUX6.HZ_TEST_BATERII_OFF, MUX7.VTG_U_OUT);
                //DMUX OUT
                Testy.DMUXNastav(DMUX0.RESET_MOD_ALARMEM, DMUX1.BZUC_MOD, DMUX2.BZUC_BLIK, DMUX3.MERICI_KOLECKO, DMUX4.SIMUL_OBSAZ_VST,
                    DMUX5.TEST_BATERII, DMUX6.LINKA_A2A_B2B, DMUX7.VTG_U_OUT, ADDR.BINOUT2);
                //Přivedení napájení do přístroje(BAT-->TP1) - TŘEBA DPS link
                //BAT napětí attachne přístroj
                Testy.wait.ms(100);

                // nastavi se posun o 0.465V, aby bylo zdrojove napeti v rozmezi 3.565V - 3.665V
                Testy.MNastav(MERVST.HZ_M57_diagnost_posun, 0);
                // 100 ms after MNastav before the reading is awaited; the same pattern repeats
                // before each CekejNaInterval below.
                Testy.wait.ms(100);

                double tmp;
                // The value CekejNaInterval puts in tmp is overwritten by CtiPrumer on the next
                // call. For this row, the stored result is the CtiPrumer value.
                Testy.CekejNaInterval(txt, out tmp, 3, 100, 3000, 0);

                // cte prumer dle napeti referencniho
                Testy.CtiPrumer(out tmp, 100, 300);

                // The single reading is stored under both the _MIN and _MAX row names. The third
                // argument 2 is used for the voltage rows here, 1 for the current rows and 0 in
                // PIEZO_MIN.
                Testy.frm.Uloz_do_table(txt, tmp.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP1_MAX", tmp.ToString(), 2);

                txt = "BAT+_P_MIN";
                // TEST_BATERII_P_PLUS is switched on, and HIE communication is set up before the
                // device is queried over usbC0.
                Testy.BINNastav(BINPIN.OPERACE_TEST_BATERII_P_PLUS, true, ADDR.BINOUT2);              
                NastavKomunikaciHIE();

                // The battery value is decoded as a 4-byte float at offset ADR_VER.BAT_PLUS in the
                // CTI_VER_KONFIG reply. BitConverter throws if the reply is null or too short for
                // that offset, and it uses the machine's byte order.
                byte[] version = Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.CTI_VER_KONFIG);
                float napBateriiOM2 = BitConverter.ToSingle(version, ADR_VER.BAT_PLUS);

                tmp = napBateriiOM2;
                Testy.frm.Uloz_do_table(txt, tmp.ToString(), 2);
                Testy.frm.Uloz_do_table("BAT+_P_MAX", tmp.ToString(), 2);

                txt = "I_BAT+_P_RZ_MIN";
                // The CTI_TRI_HODN_INT reply is discarded; only the two CTI_VER_KONFIG reads that
                // follow are used.
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.CTI_TRI_HODN_INT);
                //odečtení napájecího napětí
                byte[] napeti = Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.CTI_VER_KONFIG);
                // Takes the first two reply bytes as a UInt16 and scales them by koefNaboj.
                double napBat1 = MyArray.BuffToUInt16(napeti,0)*koefNaboj;
                // The start time is taken after the first read returns, so the interval covers the
                // 3000 ms wait plus the duration of the second read.
                DateTime start = DateTime.Now;
                Testy.wait.ms(3000);

                //odečtení napájecího napětí
                napeti = Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.CTI_VER_KONFIG);
                double napBat2 = MyArray.BuffToUInt16(napeti, 0) * koefNaboj;
                // Current from the charge drop: tmp = (napBat1 - napBat2) * 3.6 / elapsed
                // milliseconds. For example, 1000 and 990 over 3000 ms give 10 * 3.6 / 3000 =
                // 0.012. If the second value is higher, the result is negative.
                DateTime stop = DateTime.Now;
                //pokles naboje
                tmp = ((napBat1 - napBat2) * 3.6) / ((stop - start).TotalMilliseconds);
                Testy.frm.Uloz_do_table(txt, tmp.ToString(), 2);
                Testy.frm.Uloz_do_table("I_BAT+_P_RZ_MAX", tmp.ToString(), 2);

                //SIMULACE PROPLIFLU -> OFF
                Testy.BINNastav(BINPIN.OPERACE_TEST_PRISTROJE, false, ADDR.BINOUT3);
                //P1.8V OFF
                Testy.BINNastav(BINPIN.OPERACE_VYSKON1, true, ADDR.BINOUT2);
                //disable RS485_B
                Testy.BINNastav(BINPIN.OPERACE_DIR485, false, ADDR.BINOUT2);

                // The simulation, P1.8V and RS485 outputs are released just above before the
                // UEXT_31 step; P1.8V goes off with OPERACE_VYSKON1 set to true.
                txt = "UEXT_31_MIN";              
                //DMUX IN OFF
                Testy.DMUXEnable(ADDR.BINOUT2, false);
                // The signal is routed from IKL_TP31 on both MUX0 and DMUX0, with DMUX7 on
                // INTERVAL_100MS.
                Testy.DMUXEnable(ADDR.BINOUT3, false);
                //MUX IN
                Testy.MUXNastav(MUX0.IKL_TP31, MUX1.HZ_ZDROJ, MUX2.HZ_ZDROJ,
                    MUX3.HZ_ZDROJ, MUX4.HZ_ZDROJ, MUX5.HZ_ZDROJ, MUX6.HZ_TEST_BATERII_OFF, MUX7.HZ_ZDROJ);
                //DMUX OUT
                Testy.DMUXNastav(DMUX0.IKL_TP31, DMUX1.BZUC_MOD, DMUX2.BZUC_BLIK, DMUX3.MERICI_KOLECKO,
                    DMUX4.SIMUL_OBSAZ_VST, DMUX5.TEST_BATERII, DMUX6.LINKA_A2A_B2B, DMUX7.INTERVAL_100MS, ADDR.BINOUT2);
                Testy.wait.ms(100);

                // nastavi se posun o 0.465V, aby bylo zdrojove napeti v rozmezi 3.565V - 3.665V
                Testy.MNastav(MERVST.HZ_M57_diagnost_posun, 0);
                Testy.wait.ms(100);

                // The voltage is averaged as in the U_TP1 step; only the routing differs.
                Testy.CekejNaInterval(txt, out tmp, 3, 100, 3000, 0);

                // cte prumer dle napeti referencniho
                Testy.CtiPrumer(out tmp, 100, 300);

                Testy.frm.Uloz_do_table(txt, tmp.ToString(), 2);
                Testy.frm.Uloz_do_table("UEXT_31_MAX", tmp.ToString(), 2);

                // Current steps set every MUX channel to HZ_ZDROJ, including MUX6, and call no
                // DMUXNastav. The two DMUXEnable(false) calls are the last DMUX setting before the
                // meter switches to HZ_M57_simulace_ikl.
                txt = "IKL_BAT+_31_MIN";
                //DMUX IN OFF
                Testy.DMUXEnable(ADDR.BINOUT2, false);
                Testy.DMUXEnable(ADDR.BINOUT3, false);
                //MUX IN
                Testy.MUXNastav(MUX0.HZ_ZDROJ, MUX1.HZ_ZDROJ, MUX2.HZ_ZDROJ, MUX3.HZ_ZDROJ, MUX4.HZ_ZDROJ,
                    MUX5.HZ_ZDROJ, MUX6.HZ_ZDROJ, MUX7.HZ_ZDROJ);
                // simulace spotřeby
                Testy.MNastav(MERVST.HZ_M57_simulace_ikl, 0);
                Testy.wait.ms(100);

                // No CtiPrumer follows, so the stored value is the one CekejNaInterval returned.
                Testy.CekejNaInterval(txt, out tmp, 3, 100, 3000, 0);
                Testy.frm.Uloz_do_table(txt, tmp.ToString(), 1);
                Testy.frm.Uloz_do_table("IKL_BAT+_31_MAX", tmp.ToString(), 1);
               
                // TP57 is selected on both MUX5 and DMUX5; the rest of the DMUX set matches the
                // U_TP1 step.
                txt = "U_TP57_31_MIN";        
                //DMUX IN OFF
                Testy.DMUXEnable(ADDR.BINOUT2, false);
                Testy.DMUXEnable(ADDR.BINOUT3, false);
                //MUX IN
                Testy.MUXNastav(MUX0.HZ_ZDROJ, MUX1.HZ_ZDROJ, MUX2.HZ_ZDROJ,
                    MUX3.HZ_ZDROJ, MUX4.HZ_ZDROJ, MUX5.TP57, MUX6.HZ_TEST_BATERII_OFF, MUX7.HZ_ZDROJ);
                //DMUX OUT
                Testy.DMUXNastav(DMUX0.RESET_MOD_ALARMEM, DMUX1.BZUC_MOD, DMUX2.BZUC_BLIK, DMUX3.MERICI_KOLECKO,
                    DMUX4.SIMUL_OBSAZ_VST, DMUX5.TP57, DMUX6.LINKA_A2A_B2B, DMUX7.INTERVAL_100MS, ADDR.BINOUT2);
                Testy.wait.ms(100);

                // nastavi se posun o 0.465V, aby bylo zdrojove napeti v rozmezi 3.565V - 3.665V
                Testy.MNastav(MERVST.HZ_M57_diagnost_posun, 0);
                Testy.wait.ms(100);

                // Same wait-then-average sequence as the other voltage rows.
                Testy.CekejNaInterval(txt, out tmp, 3, 100, 3000, 0);

                // cte prumer dle napeti referencniho
                Testy.CtiPrumer(out tmp, 100, 300);

                Testy.frm.Uloz_do_table(txt, tmp.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP57_31_MAX", tmp.ToString(), 2);

                // Switching SPORAK_INIC off makes the device restart, and WaitAfterStart is waited
                // before any rerouting. The following rows carry the _33 suffix for this state.
                txt = "UEXT_33_MIN";               
                //SPORAK OFF
                Testy.BINNastav(BINPIN.OPERACE_SPORAK_INIC, false, ADDR.BINOUT2);
                //wait for restart
                Testy.wait.ms(WaitAfterStart);
                //DMUX IN OFF
                Testy.DMUXEnable(ADDR.BINOUT2, false);
                Testy.DMUXEnable(ADDR.BINOUT3, false);
                //MUX IN
                Testy.MUXNastav(MUX0.IKL_TP31, MUX1.HZ_ZDROJ, MUX2.HZ_ZDROJ,
                    MUX3.HZ_ZDROJ, MUX4.HZ_ZDROJ, MUX5.HZ_ZDROJ, MUX6.HZ_TEST_BATERII_OFF, MUX7.HZ_ZDROJ);
                //DMUX OUT
                Testy.DMUXNastav(DMUX0.IKL_TP31, DMUX1.BZUC_MOD, DMUX2.BZUC_BLIK, DMUX3.MERICI_KOLECKO,
                    DMUX4.SIMUL_OBSAZ_VST, DMUX5.TEST_BATERII, DMUX6.LINKA_A2A_B2B, DMUX7.INTERVAL_100MS, ADDR.BINOUT2);
                Testy.wait.ms(100);

                // Here, MNastav is not called again before the wait, so the meter stays on
                // HZ_M57_diagnost_posun from the U_TP57_31 step.
                Testy.CekejNaInterval(txt, out tmp, 3, 100, 3000, 0);

                // cte prumer dle napeti referencniho
                Testy.CtiPrumer(out tmp, 100, 300);

                Testy.frm.Uloz_do_table(txt, tmp.ToString(), 2);
                Testy.frm.Uloz_do_table("UEXT_33_MAX", tmp.ToString(), 2);

                txt = "IKL_BAT+_33_MIN";
                //DMUX IN OFF
                Testy.DMUXEnable(ADDR.BINOUT2, false);
                Testy.DMUXEnable(ADDR.BINOUT3, false);
                //MUX IN
                Testy.MUXNastav(MUX0.HZ_ZDROJ, MUX1.HZ_ZDROJ, MUX2.HZ_ZDROJ,
                    MUX3.HZ_ZDROJ, MUX4.HZ_ZDROJ, MUX5.HZ_ZDROJ, MUX6.HZ_ZDROJ, MUX7.HZ_ZDROJ);
                // simulace spotřeby
                Testy.MNastav(MERVST.HZ_M57_simulace_ikl, 0);
                Testy.wait.ms(100);

                // This current step passes 5000 and 300 instead of 3000 and 0 as the last two
                // arguments, and it is the only current step in U_TP1_MIN followed by CtiPrumer,
                // with a 500 window.
                Testy.CekejNaInterval(txt, out tmp, 3, 100, 5000, 300);

                // cte prumer dle napeti referencniho
                Testy.CtiPrumer(out tmp, 100, 500);

                Testy.frm.Uloz_do_table(txt, tmp.ToString(), 1);
                Testy.frm.Uloz_do_table("IKL_BAT+_33_MAX", tmp.ToString(), 1);

                // Same TP57 routing as U_TP57_31, now taken in the SPORAK-off state.
                txt = "U_TP57_33_MIN";
                //DMUX IN OFF
                Testy.DMUXEnable(ADDR.BINOUT2, false);
                Testy.DMUXEnable(ADDR.BINOUT3, false);
                //MUX IN
                Testy.MUXNastav(MUX0.HZ_ZDROJ, MUX1.HZ_ZDROJ, MUX2.HZ_ZDROJ,
                    MUX3.HZ_ZDROJ, MUX4.HZ_ZDROJ, MUX5.TP57, MUX6.HZ_TEST_BATERII_OFF, MUX7.HZ_ZDROJ);
                //DMUX OUT
                Testy.DMUXNastav(DMUX0.RESET_MOD_ALARMEM, DMUX1.BZUC_MOD, DMUX2.BZUC_BLIK, DMUX3.MERICI_KOLECKO,
                    DMUX4.SIMUL_OBSAZ_VST, DMUX5.TP57, DMUX6.LINKA_A2A_B2B, DMUX7.INTERVAL_100MS, ADDR.BINOUT2);
                Testy.wait.ms(100);

                // nastavi se posun o 0.465V, aby bylo zdrojove napeti v rozmezi 3.565V - 3.665V
                Testy.MNastav(MERVST.HZ_M57_diagnost_posun, 0);
                Testy.wait.ms(100);

                Testy.CekejNaInterval(txt, out tmp, 3, 100, 3000, 0);

                // cte prumer dle napeti referencniho
                Testy.CtiPrumer(out tmp, 100, 300);

                Testy.frm.Uloz_do_table(txt, tmp.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP57_33_MAX", tmp.ToString(), 2);
                
                // SPORAK_INIC is switched back on, with only a 100 ms wait, for the second round
                // of _31 measurements.
                txt = "IKL2_BAT+_31_MIN";               
                //SPORAK ON
                Testy.BINNastav(BINPIN.OPERACE_SPORAK_INIC, true, ADDR.BINOUT2);
                //wait
                Testy.wait.ms(100);
                //DMUX IN OFF
                Testy.DMUXEnable(ADDR.BINOUT2, false);
                Testy.DMUXEnable(ADDR.BINOUT3, false);
                //MUX IN
                Testy.MUXNastav(MUX0.HZ_ZDROJ, MUX1.HZ_ZDROJ, MUX2.HZ_ZDROJ, MUX3.HZ_ZDROJ,
                    MUX4.HZ_ZDROJ, MUX5.HZ_ZDROJ, MUX6.HZ_ZDROJ, MUX7.HZ_ZDROJ);
                // simulace spotřeby
                Testy.MNastav(MERVST.HZ_M57_simulace_ikl, 0);
                Testy.wait.ms(100);

                // As in IKL_BAT+_31, the stored value comes straight from CekejNaInterval without
                // averaging.
                Testy.CekejNaInterval(txt, out tmp, 3, 100, 3000, 0);

                Testy.frm.Uloz_do_table(txt, tmp.ToString(), 1);
                Testy.frm.Uloz_do_table("IKL2_BAT+_31_MAX", tmp.ToString(), 1);

                // This step repeats U_TP57_31 after the off/on cycle; the readings are stored
                // under separate _2_ rows.
                txt = "U_TP57_2_31_MIN";
                //DMUX IN OFF
                Testy.DMUXEnable(ADDR.BINOUT2, false);
                Testy.DMUXEnable(ADDR.BINOUT3, false);
                //MUX IN
                Testy.MUXNastav(MUX0.HZ_ZDROJ, MUX1.HZ_ZDROJ, MUX2.HZ_ZDROJ,
                    MUX3.HZ_ZDROJ, MUX4.HZ_ZDROJ, MUX5.TP57, MUX6.HZ_TEST_BATERII_OFF, MUX7.HZ_ZDROJ);
                //DMUX OUT
                Testy.DMUXNastav(DMUX0.RESET_MOD_ALARMEM, DMUX1.BZUC_MOD, DMUX2.BZUC_BLIK, DMUX3.MERICI_KOLECKO,
                    DMUX4.SIMUL_OBSAZ_VST, DMUX5.TP57, DMUX6.LINKA_A2A_B2B, DMUX7.INTERVAL_100MS, ADDR.BINOUT2);
                Testy.wait.ms(100);

                // nastavi se posun o 0.465V, aby bylo zdrojove napeti v rozmezi 3.565V - 3.665V
                Testy.MNastav(MERVST.HZ_M57_diagnost_posun, 0);
                Testy.wait.ms(100);

                Testy.CekejNaInterval(txt, out tmp, 3, 100, 3000, 0);

                // cte prumer dle napeti referencniho
                Testy.CtiPrumer(out tmp, 100, 300);

                Testy.frm.Uloz_do_table(txt, tmp.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP57_2_31_MAX", tmp.ToString(), 2);
               
                // This call does not reset SPORAK_INIC, which is left on; this method does not
                // switch it back off.
                OdpojSignal();
                
            }

            /// <summary>
            /// Checks the piezo pulse with up to three attempts, then the I2C, internal bus and
            /// COM1/COM2 links by protocol replies, and ends with a battery current reading after
            /// the processor is put to sleep.
            /// </summary>
            private static void PIEZO_MIN()
            {
                string txt = "PIEZO_MIN";
                double tmp = 0;
                // isOK is set by the piezo attempts and only decides whether the retry loop stops
                // early.
                bool isOK = false;

                OdpojSignal();
                VybijKondy();
                Zapni_zdroje(3.6, 3);

                // 500 ms settle time after power-up, before the first rerouting.
                Testy.wait.ms(500);

                //DMUX IN OFF
                Testy.DMUXEnable(ADDR.BINOUT2, false);
                Testy.DMUXEnable(ADDR.BINOUT3, false);
                //MUX IN
                Testy.MUXNastav(MUX0.HZ_17, MUX1.HZ_ZDROJ_IN, MUX2.HZ_ZDROJ, MUX3.HZ_17,
                    MUX4.HZ_ZDROJ, MUX5.HZ_ZDROJ, MUX6.HZ_TEST_BATERII_OFF, MUX7.HZ_ZDROJ);
                //DMUX OUT
                Testy.DMUXNastav(DMUX0.RESET_MOD_ALARMEM, DMUX1.BZUC_MOD, DMUX2.BZUC_BLIK, DMUX3.PIEZO, DMUX4.SIMUL_OBSAZ_VST,
                    DMUX5.TEST_BATERII,DMUX6.BUZZER,DMUX7.INTERVAL_100MS, ADDR.BINOUT2);

                //simulace zakazu baterka 
                //Mrtvé-> baterka je signalizovaná jako živá.  Tlačenka je odchrapávaná jako stisknuta - pro ochranu proti závadám znovuuvádění do provozu
                Testy.BINNastav(BINPIN.OPERACE_TEST_BATERII_P_PLUS, true, ADDR.BINOUT2);

                // Up to three attempts. Each one arms the tester, sends STARTUP_XINPUTS, reads the
                // tester after 100 ms and writes both rows, so a later attempt writes the rows
                // again. A failed attempt calls Restart_device, including the third one, and the
                // method goes on whatever the result.
                for (int i = 0; i < 3; i++)
                {
                    //nalepeni impulzu u Piezo kondenzátoru
                    tester.TStart(true);              
                    Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.STARTUP_XINPUTS);
                    Testy.wait.ms(100);
                    // TCti returns the value captured since TStart; it is checked against both the
                    // MIN and MAX rows.
                    tmp = tester.TCti();
                    frm.Uloz_do_table(txt, tmp.ToString(), 0);
                    frm.Uloz_do_table("PIEZO_MAX", tmp.ToString(), 0);
                    isOK = Namereno(txt, tmp, 0);
                    // Both limit checks must pass for the loop to stop before the third attempt.
                    isOK &= Namereno("PIEZO_MAX", tmp, 0);
                    if (isOK)
                    {
                        //Namereno breakne, pokud je namereno, cili test je OK
                        break;
                    }
                    //provedu reset a znovu zkouším
                    Restart_device();
                }


                txt = "I2C_SDA/SCL_0";
                byte[] tmpBuffer = new byte[1];
                // The reply passes only if it is not null, has at least three bytes, and indices 1
                // and 2, the second and third bytes, are not 0xFF; index 0 is not examined. The
                // request carries a single zero byte as its data.
                byte[] rd = PELMELIO.Pelmelio.ProtPelmelio(usbC0, PELMELIO.Pelmelio.Packets.AUTENTIZACE_UZIVATELE_2, HESLO_ELG.Uplne, tmpBuffer, 3500, 3);
                // If either of the first two reply bytes is 0xFF, the bus is reported ERR. The
                // reply shorter than three bytes is also reported ERR.
                frm.Uloz_do_table(txt, rd == null || rd.Length < 3 || rd[1] == 0xFF || rd[2] == 0xFF ? "ERR" : "OK");

                txt = "I2C_SDA/SCL_1";
                // OK only when the first byte of the BOOT_MENU reply equals 1; an empty reply
                // makes the indexing throw instead of recording ERR.
                byte[] vysl=PELMELIO.Pelmelio.Protokol5Toshiba(usbC0,VYROBNI_PRIKAZ.BOOT_MENU);
                frm.Uloz_do_table(txt, vysl[0].Equals(1) ? "OK" : "ERR");

                //testovani TXD/RXD
                txt = "TXD/RXD_IB0";
                byte[] rdHIE_IB0 = new byte[] { };
                byte[] rdHIE_IB1 = new byte[] { };

                // The two read requests differ only in their second byte, 0x00 for IB0 and 0x01
                // for IB1.
                byte[] addr_IB0 = new byte[] { 0x00, 0x00, 0xF8, 0x03, 0x00, 0x00, 0x00, 0x01 };
                byte[] addr_IB1 = new byte[] { 0x00, 0x01, 0xF8, 0x03, 0x00, 0x00, 0x00, 0x01 };

                // XTERMINAL_4ND is sent once before the IB0 and IB1 read loops.
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.XTERMINAL_4ND);
                // Up to ten CTENI_OBECNE reads with a 500 ms pause after each empty reply, so an
                // unanswered bus costs at least 5000 ms of pauses. The first non-empty reply means
                // OK.
                for (int ii = 0; ii < 10; ii++)
                {
                    rdHIE_IB0 = PELMELIO.Pelmelio.ProtPelmelio(usbC0, PELMELIO.Pelmelio.Packets.CTENI_OBECNE, PELMELIO.HESLO_ELG.Uplne, addr_IB0, 3500, 3);
                    if (rdHIE_IB0.Length != 0)
                    {
                        break;
                    }
                    Testy.wait.ms(500);
                }
                frm.Uloz_do_table(txt, rdHIE_IB0.Length != 0 ? "OK" : "ERR");

                txt = "TXD/RXD_IB1";
                // IB1 gets only five attempts, at least 2500 ms of pauses when every reply is
                // empty.
                for (int h = 0; h < 5; h++)
                {
                    rdHIE_IB1 = PELMELIO.Pelmelio.ProtPelmelio(usbC0, PELMELIO.Pelmelio.Packets.CTENI_OBECNE, PELMELIO.HESLO_ELG.Uplne, addr_IB1, 3500, 3);
                    if (rdHIE_IB1.Length != 0)
                    {
                        break;
                    }
                    Testy.wait.ms(500);
                }
                frm.Uloz_do_table(txt, rdHIE_IB1.Length != 0 ? "OK" : "ERR");

                txt = "TXD/RXD_COM1";
                //uspani procesoru
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.XTERMINAL_4ND);
                //nastavení komunikace
                NastavKomunikaciCOM1();
                // COM checks look only at whether PROC_SN over usbC1 completes. Its reply is
                // discarded, and any exception is recorded as ERR instead of stopping the test.
                try
                {
                    PELMELIO.Pelmelio.ProtPelmelio(usbC1, PELMELIO.Pelmelio.Packets.PROC_SN, HESLO_ELG.Uplne, null, 2000, 3);
                    frm.Uloz_do_table(txt, "OK");
                }
                catch (Exception)
                {
                    frm.Uloz_do_table(txt, "ERR");
                }

                txt = "TXD/RXD_COM2";
                //nastavení komunikace
                NastavKomunikaciCOM2();
                // XTERMINAL_4ND is not sent again before COM2; only the port setup changes.
                try
                {
                    PELMELIO.Pelmelio.ProtPelmelio(usbC1, PELMELIO.Pelmelio.Packets.PROC_SN, HESLO_ELG.Uplne, null, 2000, 3);
                    frm.Uloz_do_table(txt, "OK");
                }
                catch (Exception)
                {
                    frm.Uloz_do_table(txt, "ERR");
                }

                // izolační proud
                txt = "IKL_BAT_MIN";
                //nastavení komunikace
                NastavKomunikaciHIE();
                // HIE communication is restored on usbC0 before UspiProcesor is called for the
                // current measurement.
                UspiProcesor(usbC0);

                //Normalni -> baterka je signalizovaná jako vybitá.  Tlačenka jsou je normálně stisknuta
                Testy.BINNastav(BINPIN.OPERACE_TEST_BATERII_P_PLUS, false, ADDR.BINOUT2);
                //DMUX IN OFF
                Testy.DMUXEnable(ADDR.BINOUT2, false);
                Testy.DMUXEnable(ADDR.BINOUT3, false);
                //MUX IN
                Testy.MUXNastav(MUX0.HZ_ZDROJ, MUX1.HZ_ZDROJ, MUX2.HZ_ZDROJ,
                    MUX3.HZ_ZDROJ, MUX4.HZ_ZDROJ, MUX5.HZ_ZDROJ, MUX6.HZ_ZDROJ, MUX7.HZ_ZDROJ);
                // simulace spotřeby
                Testy.MNastav(MERVST.HZ_M57_simulace_ikl, 0);
                Testy.wait.ms(100);

                // The widest wait in this file for a current row, 6000 and 3000, followed by
                // averaging with a 500 window.
                Testy.CekejNaInterval(txt, out tmp, 3, 100, 6000, 3000);

                // cte prumer dle napeti referencniho
                Testy.CtiPrumer(out tmp, 100, 500);

                // Stored with third argument 0, as in the piezo rows.
                Testy.frm.Uloz_do_table(txt, tmp.ToString(), 0);
                Testy.frm.Uloz_do_table("IKL_BAT_MAX", tmp.ToString(), 0);

                OdpojSignal();
            }

            /// <summary>
            /// Asks the operator to confirm the display, then measures the backup battery voltage
            /// and current, the current with P1.8V on, and the VCC voltage at TP57, and finishes
            /// with a one-second IN_BQ_STAV pulse.
            /// </summary>
            private static void U_ZALB30_MIN()
            {
                string txt = "TEST_DISPLEJ30";

                OdpojSignal();
                VybijKondy();
                Zapni_zdroje(3.3, 0);

                // The picture is loaded from the Images folder under the application's startup
                // path; ShowDialog blocks until the operator closes the form.
                formObrazek = new FormObrazek("Elcor3 displej, Test Modulu", Application.StartupPath + "\\Images\\elcor3_d_zakladni_displej.png");
                formObrazek.ShowDialog();
                // A rejected display throws, which skips every later step, including the closing
                // OdpojSignal.
                if (!formObrazek.stav)
                    throw new Exception("Chyba displeje");
                                
                frm.Uloz_do_table(txt, "OK");

                // The backup battery voltage is routed on MUX2 with every DMUX channel set to
                // HZ_ZDROJ, and the meter then gets a 1000 ms settle time.
                txt = "U_ZALB30_MIN";
                // žalovací baterie
                Testy.DMUXEnable(ADDR.BINOUT2, false);
                Testy.DMUXEnable(ADDR.BINOUT3, false);
                Testy.MUXNastav(MUX0.HZ_ZDROJ, MUX1.HZ_ZDROJ, MUX2.VCC_ZALOZ_30_36_38, MUX3.HZ_ZDROJ, MUX4.HZ_ZDROJ,
                    MUX5.HZ_ZDROJ, MUX6.HZ_TEST_BATERII_OFF, MUX7.HZ_ZDROJ);
                Testy.DMUXNastav(DMUX0.HZ_ZDROJ, DMUX1.HZ_ZDROJ, DMUX2.HZ_ZDROJ, DMUX3.HZ_ZDROJ,
                    DMUX4.HZ_ZDROJ, DMUX5.HZ_ZDROJ, DMUX6.HZ_ZDROJ, DMUX7.HZ_ZDROJ, ADDR.BINOUT2);
                Testy.wait.ms(100);

                // nastavi se posun o 1.206V
                Testy.MNastav(MERVST.HZ_M57_diagnost_posun, 0);
                Testy.wait.ms(1000);
                double tmp;
                // A 5000 value is passed here; the result is then averaged with CtiPrumer.
                Testy.CekejNaInterval(txt, out tmp, 3, 100, 5000, 0);

                // cte prumer dle napeti referencniho
                Testy.CtiPrumer(out tmp, 100, 300);

                Testy.frm.Uloz_do_table(txt, tmp.ToString(), 2);
                Testy.frm.Uloz_do_table("U_ZALB30_MAX", tmp.ToString(), 2);
                
                // The current path uses VZALOB_30_I on both MUX2 and DMUX2, MUX7 I_VYSTUP and
                // DMUX7 METODA_1S, with the meter set to HZ_M57_val.
                txt = "I_ZALB30_MIN";
                //DMUX IN OFF
                Testy.DMUXEnable(ADDR.BINOUT2, false);
                Testy.DMUXEnable(ADDR.BINOUT3, false);
                //MUX IN
                Testy.MUXNastav(MUX0.HZ_ZDROJ, MUX1.HZ_ZDROJ, MUX2.VZALOB_30_I, MUX3.HZ_ZDROJ, MUX4.HZ_ZDROJ,
                    MUX5.HZ_ZDROJ, MUX6.HZ_ZDROJ, MUX7.I_VYSTUP);
                //DMUX OUT
                Testy.DMUXNastav(DMUX0.HZ_ZDROJ, DMUX1.HZ_ZDROJ, DMUX2.VZALOB_30_I, DMUX3.HZ_ZDROJ, DMUX4.HZ_ZDROJ,
                    DMUX5.HZ_ZDROJ, DMUX6.HZ_ZDROJ, DMUX7.METODA_1S, ADDR.BINOUT2);
                //Přivedení napájení do přístroje(BAT-->TP1)
                //BAT napětí attachne přístroj
                Testy.wait.ms(100);

                // jestli je třeba nastavení posunu se dojde k provedení
                Testy.MNastav(MERVST.HZ_M57_val, 0);
                Testy.wait.ms(1000);
                Testy.CekejNaInterval(txt, out tmp, 3, 100, 4000, 0);

                // cte prumer dle napeti referencniho
                Testy.CtiPrumer(out tmp, 100, 300);

                Testy.frm.Uloz_do_table(txt, tmp.ToString(), 2);
                Testy.frm.Uloz_do_table("I_ZALB30_MAX", tmp.ToString(), 2);

                // No rerouting is done for IZ_ZALB30: the same current path is read again after
                // P1.8V is switched on, so the difference from I_ZALB30 comes from that rail.
                txt = "IZ_ZALB30_MIN";

                //P1.8V ON
                //pokud se hodnoty nebudou rovnat v MAX je rozdíl provoz I, tést impulzu
                Testy.BINNastav(BINPIN.OPERACE_VYSKON1, false, ADDR.BINOUT2);
                // 2000 ms after switching P1.8V on; CekejNaInterval then gets 7000 and 1000 and
                // CtiPrumer a 1000 window, the longest in this method.
                Testy.wait.ms(2000);

                Testy.CekejNaInterval(txt, out tmp, 3, 100, 7000, 1000);

                // cte prumer dle napeti referencniho
                Testy.CtiPrumer(out tmp, 100, 1000);

                Testy.frm.Uloz_do_table(txt, tmp.ToString(), 1);
                Testy.frm.Uloz_do_table("IZ_ZALB30_MAX", tmp.ToString(), 1);
              
                // P1.8V is not switched off before this step; the TP57 routing matches the U_TP57
                // steps in U_TP1_MIN.
                txt = "U_VCC_ZB30_MIN";
                //DMUX IN OFF
                Testy.DMUXEnable(ADDR.BINOUT2, false);
                Testy.DMUXEnable(ADDR.BINOUT3, false);
                //MUX IN
                Testy.MUXNastav(MUX0.HZ_ZDROJ, MUX1.HZ_ZDROJ, MUX2.HZ_ZDROJ,
                    MUX3.HZ_ZDROJ, MUX4.HZ_ZDROJ, MUX5.TP57, MUX6.HZ_TEST_BATERII_OFF, MUX7.HZ_ZDROJ);
                //DMUX OUT
                Testy.DMUXNastav(DMUX0.RESET_MOD_ALARMEM, DMUX1.BZUC_MOD, DMUX2.BZUC_BLIK, DMUX3.MERICI_KOLECKO,
                    DMUX4.SIMUL_OBSAZ_VST, DMUX5.TP57, DMUX6.LINKA_A2A_B2B, DMUX7.INTERVAL_100MS, ADDR.BINOUT2);
                Testy.wait.ms(100);

                // nastavi se posun o 0.465V, aby bylo zdrojove napeti v rozmezi 3.565V - 3.665V
                Testy.MNastav(MERVST.HZ_M57_diagnost_posun, 0);
                Testy.wait.ms(500);

                // Here the last argument to CekejNaInterval is 100 instead of 0.
                Testy.CekejNaInterval(txt, out tmp, 3, 100, 3000, 100);

                // cte prumer dle napeti referencniho
                Testy.CtiPrumer(out tmp, 100, 300);

                Testy.frm.Uloz_do_table(txt, tmp.ToString(), 2);
                Testy.frm.Uloz_do_table("U_VCC_ZB30_MAX", tmp.ToString(), 2);

                //DMUX IN OFF
                Testy.DMUXEnable(ADDR.BINOUT2, false);
                Testy.DMUXEnable(ADDR.BINOUT3, false);
                // The only DMUXNastav here that targets BINOUT3; MUX7 selects VCC_ZALOZ_30_36_38
                // while the pulse below runs.
                Testy.MUXNastav(MUX0.HZ_ZDROJ, MUX1.HZ_ZDROJ, MUX2.HZ_ZDROJ, MUX3.HZ_ZDROJ, MUX4.HZ_ZDROJ,
                   MUX5.HZ_ZDROJ, MUX6.HZ_ZDROJ, MUX7.VCC_ZALOZ_30_36_38);
                //DMUX 
                Testy.DMUXNastav(DMUX0.HZ_ZDROJ, DMUX1.HZ_ZDROJ, DMUX2.HZ_ZDROJ, DMUX3.HZ_ZDROJ,
                    DMUX4.HZ_ZDROJ, DMUX5.HZ_ZDROJ, DMUX6.HZ_ZDROJ, DMUX7.HZ_ZDROJ, ADDR.BINOUT3);
                // IN_BQ_STAV on BINOUT3 is held high for 1000 ms and then cleared; no reading is
                // taken during the pulse.
                Testy.BINNastav(BINPIN.IN_BQ_STAV, true, ADDR.BINOUT3);
                Testy.wait.ms(1000);
                // After the pulse, MUX7 is set to UVOLNENI and the other channels return to
                // HZ_ZDROJ.
                Testy.BINNastav(BINPIN.IN_BQ_STAV, false, ADDR.BINOUT3);
                //uvolnim MUX
                Testy.MUXNastav(MUX0.HZ_ZDROJ, MUX1.HZ_ZDROJ, MUX2.HZ_ZDROJ, MUX3.HZ_ZDROJ, MUX4.HZ_ZDROJ,
                    MUX5.HZ_ZDROJ, MUX6.HZ_TEST_BATERII_OFF, MUX7.UVOLNENI);

                OdpojSignal();
            }

            /// <summary>
            /// Same sequence as U_ZALB30_MIN with _36 row names. It differs in setting
            /// OPERACE_EDT_INIC before the display check and using DMUX2 RES_MOD_I in the first
            /// voltage step; the MUX2 values are the same as in the 30 variant.
            /// </summary>
            private static void U_ZALB36_MIN()
            {
                string txt = "TEST_DISPLEJ36";

                OdpojSignal();
                VybijKondy();
                Zapni_zdroje(3.3, 0);

                // EDT_INIC is set before the operator sees the display and is not cleared within
                // this method.
                Testy.BINNastav(BINPIN.OPERACE_EDT_INIC, true, ADDR.BINOUT2);

                formObrazek = new FormObrazek("Elcor3 displej, Test Modulu", Application.StartupPath + "\\Images\\elcor3_d_zakladni_displej.png");
                formObrazek.ShowDialog();
                // As in the 30 variant, a rejected display throws and skips the remaining steps
                // and OdpojSignal.
                if (!formObrazek.stav)
                    throw new Exception("Chyba displeje");
                              
                frm.Uloz_do_table(txt, "OK");

                txt = "U_ZALB36_MIN";
                // žalovací baterie
                Testy.DMUXEnable(ADDR.BINOUT2, false);
                Testy.DMUXEnable(ADDR.BINOUT3, false);
                Testy.MUXNastav(MUX0.HZ_ZDROJ, MUX1.HZ_ZDROJ, MUX2.VCC_ZALOZ_30_36_38, MUX3.HZ_ZDROJ, MUX4.HZ_ZDROJ,
                    MUX5.HZ_ZDROJ, MUX6.HZ_TEST_BATERII_OFF, MUX7.HZ_ZDROJ);
                // DMUX2 uses RES_MOD_I here, where U_ZALB30_MIN sets HZ_ZDROJ; every other channel
                // is HZ_ZDROJ.
                Testy.DMUXNastav(DMUX0.HZ_ZDROJ, DMUX1.HZ_ZDROJ, DMUX2.RES_MOD_I, DMUX3.HZ_ZDROJ, DMUX4.HZ_ZDROJ,
                    DMUX5.HZ_ZDROJ, DMUX6.HZ_ZDROJ, DMUX7.HZ_ZDROJ, ADDR.BINOUT2);
                Testy.wait.ms(100);

                // nastavi se posun o 1.206V
                Testy.MNastav(MERVST.HZ_M57_diagnost_posun, 0);
                Testy.wait.ms(1000);

                double tmp;
                // The reading waits with 5000 and is then averaged, as in the 30 variant.
                Testy.CekejNaInterval(txt, out tmp, 3, 100, 5000, 0);
                // cte prumer dle napeti referencniho
                Testy.CtiPrumer(out tmp, 100, 300);

                Testy.frm.Uloz_do_table(txt, tmp.ToString(), 2);
                Testy.frm.Uloz_do_table("U_ZALB36_MAX", tmp.ToString(), 2);

                // The current is routed the same way as I_ZALB30, through VZALOB_30_I and
                // METODA_1S.
                txt = "I_ZALB36_MIN";
                //DMUX IN OFF
                Testy.DMUXEnable(ADDR.BINOUT2, false);
                Testy.DMUXEnable(ADDR.BINOUT3, false);
                //MUX IN
                Testy.MUXNastav(MUX0.HZ_ZDROJ, MUX1.HZ_ZDROJ, MUX2.VZALOB_30_I, MUX3.HZ_ZDROJ, MUX4.HZ_ZDROJ,
                    MUX5.HZ_ZDROJ, MUX6.HZ_ZDROJ, MUX7.I_VYSTUP);
                //DMUX OUT
                Testy.DMUXNastav(DMUX0.HZ_ZDROJ, DMUX1.HZ_ZDROJ, DMUX2.VZALOB_30_I, DMUX3.HZ_ZDROJ, DMUX4.HZ_ZDROJ,
                    DMUX5.HZ_ZDROJ, DMUX6.HZ_ZDROJ, DMUX7.METODA_1S, ADDR.BINOUT2);
                Testy.wait.ms(100);

                // jestli je třeba nastavení posunu se dojde k provedení
                Testy.MNastav(MERVST.HZ_M57_val, 0);
                Testy.wait.ms(1000);

                Testy.CekejNaInterval(txt, out tmp, 3, 100, 4000, 0);

                // cte prumer dle napeti referencniho
                Testy.CtiPrumer(out tmp, 100, 300);

                Testy.frm.Uloz_do_table(txt, tmp.ToString(), 2);
                Testy.frm.Uloz_do_table("I_ZALB36_MAX", tmp.ToString(), 2);

                // The same current path is read again with P1.8V switched on; no MUX or DMUX
                // change comes before it.
                txt = "IZ_ZALB36_MIN";

                //P1.8V ON
                //pokud se hodnoty nebudou rovnat v MAX je rozdíl provoz I, tést impulzu
                Testy.BINNastav(BINPIN.OPERACE_VYSKON1, false, ADDR.BINOUT2);
                Testy.wait.ms(2000);
                Testy.CekejNaInterval(txt, out tmp, 3, 100, 7000, 1000);

                // cte prumer dle napeti referencniho
                Testy.CtiPrumer(out tmp, 100, 1000);

                Testy.frm.Uloz_do_table(txt, tmp.ToString(), 1);
                Testy.frm.Uloz_do_table("IZ_ZALB36_MAX", tmp.ToString(), 1);

                // TP57 voltage with P1.8V still on, using the 500 ms settle time and a last
                // argument of 100 to CekejNaInterval.
                txt = "U_VCC_ZB36_MIN";
                //DMUX IN OFF
                Testy.DMUXEnable(ADDR.BINOUT2, false);
                Testy.DMUXEnable(ADDR.BINOUT3, false);
                //MUX IN
                Testy.MUXNastav(MUX0.HZ_ZDROJ, MUX1.HZ_ZDROJ, MUX2.HZ_ZDROJ,
                    MUX3.HZ_ZDROJ, MUX4.HZ_ZDROJ, MUX5.TP57, MUX6.HZ_TEST_BATERII_OFF, MUX7.HZ_ZDROJ);
                //DMUX OUT
                Testy.DMUXNastav(DMUX0.RESET_MOD_ALARMEM, DMUX1.BZUC_MOD, DMUX2.BZUC_BLIK, DMUX3.MERICI_KOLECKO,
                    DMUX4.SIMUL_OBSAZ_VST, DMUX5.TP57, DMUX6.LINKA_A2A_B2B, DMUX7.INTERVAL_100MS, ADDR.BINOUT2);
                Testy.wait.ms(100);

                // nastavi se posun o 0.465V, aby bylo zdrojove napeti v rozmezi 3.565V - 3.665V
                Testy.MNastav(MERVST.HZ_M57_diagnost_posun, 0);
                Testy.wait.ms(500);

                Testy.CekejNaInterval(txt, out tmp, 3, 100, 3000, 100);

                // cte prumer dle napeti referencniho
                Testy.CtiPrumer(out tmp, 100, 300);

                Testy.frm.Uloz_do_table(txt, tmp.ToString(), 2);
                Testy.frm.Uloz_do_table("U_VCC_ZB36_MAX", tmp.ToString(), 2);

                //DMUX IN OFF
                Testy.DMUXEnable(ADDR.BINOUT2, false);
                Testy.DMUXEnable(ADDR.BINOUT3, false);
                // Routes VCC_ZALOZ_30_36_38 on MUX7 and sets the BINOUT3 DMUX bank to HZ_ZDROJ
                // before the IN_BQ_STAV pulse.
                Testy.MUXNastav(MUX0.HZ_ZDROJ, MUX1.HZ_ZDROJ, MUX2.HZ_ZDROJ, MUX3.HZ_ZDROJ, MUX4.HZ_ZDROJ,
                   MUX5.HZ_ZDROJ, MUX6.HZ_ZDROJ, MUX7.VCC_ZALOZ_30_36_38);
                //DMUX 
                Testy.DMUXNastav(DMUX0.HZ_ZDROJ, DMUX1.HZ_ZDROJ, DMUX2.HZ_ZDROJ, DMUX3.HZ_ZDROJ,
                    DMUX4.HZ_ZDROJ, DMUX5.HZ_ZDROJ, DMUX6.HZ_ZDROJ, DMUX7.HZ_ZDROJ, ADDR.BINOUT3);
                // The IN_BQ_STAV pulse is 1000 ms long, the same as in the 30 variant, and MUX7 is
                // then set to UVOLNENI.
                Testy.BINNastav(BINPIN.IN_BQ_STAV, true, ADDR.BINOUT3);
                Testy.wait.ms(1000);
                Testy.BINNastav(BINPIN.IN_BQ_STAV, false, ADDR.BINOUT3);
                //uvolnim MUX
                Testy.MUXNastav(MUX0.HZ_ZDROJ, MUX1.HZ_ZDROJ, MUX2.HZ_ZDROJ, MUX3.HZ_ZDROJ, MUX4.HZ_ZDROJ,
                    MUX5.HZ_ZDROJ, MUX6.HZ_TEST_BATERII_OFF, MUX7.UVOLNENI);
                
                // This call is reached only if the display was confirmed.
                OdpojSignal();
            }
        }
        
    }
}
