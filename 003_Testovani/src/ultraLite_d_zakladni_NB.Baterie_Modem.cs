/*
 * Four scripted measurement routines: Baterie_EVC, Modem, Omezovac_modemu and Baterie_modemu. Each
 * one begins and ends with OdpojSignal and drives the fixture through helpers shared by the
 * partial class. Most measurements run in the same order: disable both DMUX outputs, set the eight
 * MUX channels and the DMUX selection, pick a meter setting with MNastav, wait, then read with
 * MCti, CekejNaInterval or CtiPrumer. Most numeric readings are stored twice with
 * frm.Uloz_do_table, under a _MIN and a _MAX name, so both rows hold the same value. Modem also
 * drives target pins through jlink, sends a command file to the modem through ModemAnswer and
 * writes the IMEI to the database. Its Stav checks throw, which ends the method early.
 */
namespace Testovani
{
    using GenDB;
    using ModbusPPZ;
    using Tester;
    using Ciselniky;
    using System;
    using System.Collections.Concurrent;
    using System.Data.SqlClient;
    using System.IO;
    using System.Management;
    using System.Windows.Forms;

    internal static partial class Testy
    {
        public static partial class ultraLite_d_zakladni_NB
        {
            /// <summary>
            /// Measures a voltage and then a current after PC7 is switched on at DMUX1. It leaves
            /// PC7 off and the signals disconnected when it finishes.
            /// </summary>
            private static void Baterie_EVC()
            {
                OdpojSignal();
                String test_name = "BAT_POL_U_MIN";
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                // This routing (MUX2 at OP_2, MUX6 at OP_1) with MERV1 is used for the voltage
                // reading. The supply and PC7 are switched only after the route is set, and the
                // 500 ms wait follows them.
                MUXNastav(MUX0.MUX_OP_0, MUX1.MUX_OP_0, MUX2.MUX_OP_2, MUX3.MUX_OP_0, MUX4.MUX_OP_0, MUX5.MUX_OP_0, MUX6.MUX_OP_1, MUX7.MUX_OP_0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ADDR.ADDR_DMUX1);
                MNastav(MERVST.MERV1, 0);
                wait.ms(100);
                ZNastav(0, 3.6);
                BINNastav(BINPIN.PC7, true, ADDR.ADDR_DMUX1);
                wait.ms(500);
                double value;
                //minima
                CekejNaInterval(test_name, out value, 3, 100, 5000, 300);
                // The single reading from CekejNaInterval is written to both the _MIN and _MAX
                // rows with last argument 2. The current rows below use 1.
                frm.Uloz_do_table(test_name, value.ToString(), 2);
                frm.Uloz_do_table("BAT_POL_U_MAX", value.ToString(), 2);
                //proud 
                test_name = "BAT_POL_I_MIN";
                // For the current step every MUX channel goes back to OP_0 and no DMUXNastav call
                // is made. Only the meter setting changes, to MERV7.
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                MUXNastav(MUX0.MUX_OP_0, MUX1.MUX_OP_0, MUX2.MUX_OP_0, MUX3.MUX_OP_0, MUX4.MUX_OP_0, MUX5.MUX_OP_0, MUX6.MUX_OP_0, MUX7.MUX_OP_0);
                MNastav(MERVST.MERV7, 0);
                wait.ms(100);
                CekejNaInterval(test_name, out value, 3, 100, 3000, 0);
                // CtiPrumer overwrites the value returned by CekejNaInterval, so only the average
                // is stored.
                CtiPrumer(out value, 100, 300);
                frm.Uloz_do_table(test_name, value.ToString(), 1);
                frm.Uloz_do_table("BAT_POL_I_MAX", value.ToString(), 1);
                // PC7 is cleared before OdpojSignal, undoing the switch made at the start of the
                // method.
                BINNastav(BINPIN.PC7, false, ADDR.ADDR_DMUX1);
                OdpojSignal();

            }

            /// <summary>
            /// Powers the board, initialises jlink, and then checks the modem control lines, modem
            /// supply, SIM supply, load current, command-file programming, IMEI and firmware, and
            /// supply thresholds. PE3 on DMUX1 and PC7 on DMUX2 are switched on here and never
            /// cleared inside the method, so OdpojSignal is the only step after them. Any exception
            /// thrown by a Stav check or a missing file leaves them set.
            /// </summary>
            private static void Modem()
            {
                OdpojSignal();
                // The VCC capacitors are discharged and the method waits 3 s before any routing or
                // supply is applied.
                VybijKondyVCC();
                wait.s(3);
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                MUXNastav(MUX0.MUX_OP_0, MUX1.MUX_OP_0, MUX2.MUX_OP_0, MUX3.MUX_OP_0, MUX4.MUX_OP_0, MUX5.MUX_OP_1, MUX6.MUX_OP_0, MUX7.MUX_OP_0);
                // Value 5 in the sixth DMUX1 position and PE3 are applied before Zapni_zdroje
                // turns both supplies on at 3.6. After that the MUX is reset to all OP_0.
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, ADDR.ADDR_DMUX1);
                BINNastav(BINPIN.PE3, true, ADDR.ADDR_DMUX1);
                wait.ms(100);
                Zapni_zdroje(3.6, 3.6);
                MUXNastav(MUX0.MUX_OP_0, MUX1.MUX_OP_0, MUX2.MUX_OP_0, MUX3.MUX_OP_0, MUX4.MUX_OP_0, MUX5.MUX_OP_0, MUX6.MUX_OP_0, MUX7.MUX_OP_0);
                wait.ms(100);
                // InitCommands runs after the supplies are on and before every jlink.SetValue and
                // jlink.ReadPin call in this method.
                jlink.InitCommands();
                wait.ms(100);
                String test_name = "ZAP_GSM_1_MIN";
                //ZAP_GSM
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                MUXNastav(MUX0.MUX_OP_0, MUX1.MUX_OP_2, MUX2.MUX_OP_0, MUX3.MUX_OP_0, MUX4.MUX_OP_0, MUX5.MUX_OP_0, MUX6.MUX_OP_1, MUX7.MUX_OP_0);
                DMUXNastav(0, 3, 0, 0, 0, 0, 0, 0, ADDR.ADDR_DMUX2);
                MNastav(MERVST.MERV1, 0);
                wait.ms(100);
                // ZAP_GSM_1 is read with PF9 driven high, and ZAP_GSM_0 is read on the same route
                // after PF9 is driven low.
                jlink.SetValue("PF", 9, true);
                wait.ms(100);
                double value;
                MCti(out value);
                frm.Uloz_do_table(test_name, value.ToString(), 2);
                frm.Uloz_do_table("ZAP_GSM_1_MAX", value.ToString(), 2);
                jlink.SetValue("PF", 9, false);
                wait.ms(100);
                test_name = "ZAP_GSM_0_MIN";
                MCti(out value);
                frm.Uloz_do_table(test_name, value.ToString(), 2);
                frm.Uloz_do_table("ZAP_GSM_0_MAX", value.ToString(), 2);
                // The modem capacitors are discharged before PC7 on DMUX2 is switched on. PC7 then
                // stays on for the rest of the method.
                VybijKondyModem();
                BINNastav(BINPIN.PC7, true, ADDR.ADDR_DMUX2);
                //PWRKEY
                test_name = "PWRKEY_1_MIN";
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                MUXNastav(MUX0.MUX_OP_0, MUX1.MUX_OP_0, MUX2.MUX_OP_0, MUX3.MUX_OP_0, MUX4.MUX_OP_0, MUX5.MUX_OP_0, MUX6.MUX_OP_1, MUX7.MUX_OP_2);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4, ADDR.ADDR_DMUX2);
                MNastav(MERVST.MERV1, 0);
                wait.ms(100);
                // For PWRKEY_1, PF7 is low and PF9 is high. Then PF7 is raised for PWRKEY_0. PF9
                // stays high from here until it is cleared in the MOD_CELL step.
                jlink.SetValue("PF", 7, false);//MODEM_ON   
                wait.ms(100);
                jlink.SetValue("PF", 9, true);//PWRKEY
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test_name, value.ToString(), 2);
                frm.Uloz_do_table("PWRKEY_1_MAX", value.ToString(), 2);
                jlink.SetValue("PF", 7, true);
                wait.ms(100);
                test_name = "PWRKEY_0_MIN";
                MCti(out value);
                frm.Uloz_do_table(test_name, value.ToString(), 2);
                frm.Uloz_do_table("PWRKEY_0_MAX", value.ToString(), 2);
                ///spuštění low power
                wait.ms(800);
                // After an 800 ms pause PF7 is dropped again, and the current is then read with
                // MERV6.
                jlink.SetValue("PF", 7, false);    //MODEM_ON   
                wait.ms(100);
                test_name = "MOD_CHECK_I_MIN";
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                MNastav(MERVST.MERV6, 0);
                wait.ms(100);
                CekejNaInterval(test_name, out value, 3, 100, 5000, 0);
                CtiPrumer(out value, 100, 300);
                frm.Uloz_do_table(test_name, value.ToString(), 1);
                frm.Uloz_do_table("MOD_CHECK_I_MAX", value.ToString(), 1);
                // Stav checks the result just stored. A false result throws, so no later
                // measurement, programming or IMEI write happens.
                if (Stav(test_name) == false) throw new Exception("Problém s napájením modemové části - nutno opravit desku");
                //napájení 
                test_name = "MOD_CHECK_U_MIN";
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                // This route (MUX6 OP_1, MUX7 OP_2, DMUX2 all zero, MERV1) is reused for
                // MOD_LOAD_U, MOD_COMP_OK, MOD_COMP_OFF and MOD_COMP_ON. It is also used in
                // Omezovac_modemu and Baterie_modemu.
                MUXNastav(MUX0.MUX_OP_0, MUX1.MUX_OP_0, MUX2.MUX_OP_0, MUX3.MUX_OP_0, MUX4.MUX_OP_0, MUX5.MUX_OP_0, MUX6.MUX_OP_1, MUX7.MUX_OP_2);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ADDR.ADDR_DMUX2);
                MNastav(MERVST.MERV1, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test_name, value.ToString(), 2);
                frm.Uloz_do_table("MOD_CHECK_U_MAX", value.ToString(), 2);
                if (Stav(test_name) == false) throw new Exception("Problém s napájením modemové části - nutno opravit desku");
                //velikost napájení 1.8V
                test_name = "MOD_1V8_MIN";
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                // MOD_1V8 has no Stav check, so a bad value is recorded but the sequence goes on.
                MUXNastav(MUX0.MUX_OP_0, MUX1.MUX_OP_0, MUX2.MUX_OP_0, MUX3.MUX_OP_0, MUX4.MUX_OP_2, MUX5.MUX_OP_0, MUX6.MUX_OP_1, MUX7.MUX_OP_0);
                DMUXNastav(0, 0, 0, 0, 3, 0, 0, 0, ADDR.ADDR_DMUX2);
                MNastav(MERVST.MERV1, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test_name, value.ToString(), 2);
                frm.Uloz_do_table("MOD_1V8_MAX", value.ToString(), 2);
                //SIMCOM 1.8V
                test_name = "MOD_SIM_MIN";
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                MUXNastav(MUX0.MUX_OP_0, MUX1.MUX_OP_0, MUX2.MUX_OP_0, MUX3.MUX_OP_0, MUX4.MUX_OP_0, MUX5.MUX_OP_0, MUX6.MUX_OP_1, MUX7.MUX_OP_2);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 1, ADDR.ADDR_DMUX2);
                MNastav(MERVST.MERV1, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test_name, value.ToString(), 2);
                frm.Uloz_do_table("MOD_SIM_MAX", value.ToString(), 2);
                // Throws with a message about the SIM card when the stored MOD_SIM result fails
                // Stav.
                if (Stav(test_name) == false) throw new Exception("Problém se napájením SIM karty - ověřit, zda je vložena");
                //Zatížení SIM karty
                test_name = "MOD_SIM_LOAD_MIN";
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                // Uses the same route as MOD_SIM. The only difference is PE2, which is on during
                // the read and switched off right after.
                MUXNastav(MUX0.MUX_OP_0, MUX1.MUX_OP_0, MUX2.MUX_OP_0, MUX3.MUX_OP_0, MUX4.MUX_OP_0, MUX5.MUX_OP_0, MUX6.MUX_OP_1, MUX7.MUX_OP_2);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 1, ADDR.ADDR_DMUX2);
                MNastav(MERVST.MERV1, 0);
                wait.ms(100);
                BINNastav(BINPIN.PE2, true, ADDR.ADDR_DMUX2);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test_name, value.ToString(), 2);
                frm.Uloz_do_table("MOD_SIM_LOAD_MAX", value.ToString(), 2);
                BINNastav(BINPIN.PE2, false, ADDR.ADDR_DMUX2);
                wait.ms(100);
                //spotřeba
                test_name = "MOD_LOAD_I_MIN";
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                MNastav(MERVST.MERV6, 0);
                wait.ms(100);
                // PE0 stays on through MOD_LOAD_I, MOD_LOAD_U and MOD_DROP, and is cleared only
                // after MOD_DROP is stored.
                BINNastav(BINPIN.PE0, true, ADDR.ADDR_DMUX2);
                wait.ms(100);
                CekejNaInterval(test_name, out value, 3, 100, 5000, 0);
                CtiPrumer(out value, 100, 300);
                // The averaged current is stored with last argument 0, unlike the other current
                // rows, which use 1.
                frm.Uloz_do_table(test_name, value.ToString(), 0);
                frm.Uloz_do_table("MOD_LOAD_I_MAX", value.ToString(), 0);
                //Napětí modemové části
                test_name = "MOD_LOAD_U_MIN";
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                MUXNastav(MUX0.MUX_OP_0, MUX1.MUX_OP_0, MUX2.MUX_OP_0, MUX3.MUX_OP_0, MUX4.MUX_OP_0, MUX5.MUX_OP_0, MUX6.MUX_OP_1, MUX7.MUX_OP_2);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ADDR.ADDR_DMUX2);
                MNastav(MERVST.MERV1, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test_name, value.ToString(), 2);
                frm.Uloz_do_table("MOD_LOAD_U_MAX", value.ToString(), 2);
                //spotřeba v RFOFF 
                test_name = "MOD_DROP_MIN";
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                // MOD_DROP uses its own route (MUX3 OP_1, MUX7 OP_1, value 4 in the fourth DMUX2
                // position) and MERV0.
                MUXNastav(MUX0.MUX_OP_0, MUX1.MUX_OP_0, MUX2.MUX_OP_0, MUX3.MUX_OP_1, MUX4.MUX_OP_0, MUX5.MUX_OP_0, MUX6.MUX_OP_0, MUX7.MUX_OP_1);
                DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0, ADDR.ADDR_DMUX2);
                MNastav(MERVST.MERV0, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test_name, value.ToString(), 1);
                frm.Uloz_do_table("MOD_DROP_MAX", value.ToString(), 1);
                BINNastav(BINPIN.PE0, false, ADDR.ADDR_DMUX2);
                wait.ms(100);

                test_name = "MOD_PROG_SIM7020E";
                // err stays empty unless a command from the file fails. An empty err is what makes
                // the stored result "OK".
                string err = String.Empty;
                string imei = "";
                string fw = "";
                string resp = "";
                // Communication is set up before the file check and before the first ModemAnswer
                // call.
                NastavKomunikaciModem();
                // The PATH cell of the selected grid row is appended to the startup path exactly
                // as it is, with no separator added.
                string file = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                // A missing file throws with its full path before any command is sent to the
                // modem.
                if (!File.Exists(file)) throw new Exception("(!File.Exists(" + file + "))");
                // A false result from the AT_CPIN exchange throws, so nothing from the file is
                // sent.
                if (ModemAnswer(usbC1, usbC1, AT_CPIN, AT_CPIN_OK, 25) == false) throw new Exception("Nebyla vložená SIM karta");
                MonitorPrint("\r\n==========\r\nzápis ze souboru");
                // Each line of the file is sent in order and must be answered with OK. The first
                // line that fails is kept in err, and the loop stops without sending the rest.
                foreach (String com in File.ReadAllLines(file))
                {
                    if (ModemAnswer(usbC1, usbC1, com, OK, 7) == false) { err = com; break; }
                }
                frm.Uloz_do_table(test_name, (String.IsNullOrEmpty(err)) ? "OK" : "ERR(zápis ze souboru " + err + " na 38400Bd)");
                MonitorPrint("\r\n==========\r\nčtení IMEI");
                // resp receives the modem reply by reference, and imei takes whatever
                // OnlyDigitLine extracts from it. The database write runs only when ModemAnswer
                // returns true.
                if (ModemAnswer(usbC1, usbC1, IMEI, OK, ref resp, 7, 1000))
                {
                    imei = OnlyDigitLine(resp);
                    DB.DeleteInsertIMEI(imei, frm.txtVyrC.Text);
                    MonitorPrint("\r\n==========\r\nIMEI: " + imei + "\r\npro VYR_C: " + frm.txtVyrC.Text + "\r\nzapsán do tabulky dbo.IMEI" + "\r\n==========");
                }
                // An empty imei, from a failed exchange or an empty extraction, is stored as an
                // error text instead of a number.
                frm.Uloz_do_table("MOD_IMEI", (String.IsNullOrEmpty(imei)) ? "ERR (čtení IMEI)" : imei);
                MonitorPrint("\r\n==========\r\nčtení VER FW");
                // resp still holds the IMEI reply when it is passed here. fw is set only if this
                // call returns true.
                if (ModemAnswer(usbC1, usbC1, FW, "", ref resp, 7, 1000))
                {
                    fw = Myarray.MyArray.StringLine(resp, -2);
                }
                frm.Uloz_do_table("MOD_VER_SW", (String.IsNullOrEmpty(fw)) ? "ERR (čtení VER FW)" : fw.Trim());
                //napětí na modulu v provozu
                test_name = "MOD_COMP_OK_MIN";
                // The supply is moved to (3.6, 2.8) and then (3.6, 2.5) and (3.6, 2.9). The module
                // voltage is read at each setting, with the PD9 pin read in between.
                ZNastav(3.6, 2.8);
                wait.ms(200);
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                MUXNastav(MUX0.MUX_OP_0, MUX1.MUX_OP_0, MUX2.MUX_OP_0, MUX3.MUX_OP_0, MUX4.MUX_OP_0, MUX5.MUX_OP_0, MUX6.MUX_OP_1, MUX7.MUX_OP_2);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ADDR.ADDR_DMUX2);
                MNastav(MERVST.MERV1, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test_name, value.ToString(), 2);
                frm.Uloz_do_table("MOD_COMP_OK_MAX", value.ToString(), 2);
                //napětí modemu v RF off
                test_name = "MOD_PSM_1";
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                //GdP DIN10 PD9 vysoká úroveň
                value = jlink.ReadPin("PD", 9);
                frm.Uloz_do_table(test_name, value.ToString(), 0);
                //vypnutí modemu (PF9 - PD9 co nejrychleji, resp. během 5s)
                test_name = "MOD_COMP_OFF_MIN";
                ZNastav(3.6, 2.5);
                wait.ms(100);
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                MUXNastav(MUX0.MUX_OP_0, MUX1.MUX_OP_0, MUX2.MUX_OP_0, MUX3.MUX_OP_0, MUX4.MUX_OP_0, MUX5.MUX_OP_0, MUX6.MUX_OP_1, MUX7.MUX_OP_2);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ADDR.ADDR_DMUX2);
                MNastav(MERVST.MERV1, 0);
                // After the drop to 2.5 the method waits 1000 ms before reading, where the
                // neighbouring steps wait 100 to 200 ms.
                wait.ms(1000);
                MCti(out value);
                frm.Uloz_do_table(test_name, value.ToString(), 2);
                frm.Uloz_do_table("MOD_COMP_OFF_MAX", value.ToString(), 2);
                //spuštění modemu (PF9 - PD9)
                test_name = "MOD_PSM_0";
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                //GdP DIN10 PD9 nízká úroveň
                value = jlink.ReadPin("PD", 9);
                frm.Uloz_do_table(test_name, value.ToString(), 0);
                test_name = "MOD_COMP_ON_MIN";
                ZNastav(3.6, 2.9);
                wait.ms(200);
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                MUXNastav(MUX0.MUX_OP_0, MUX1.MUX_OP_0, MUX2.MUX_OP_0, MUX3.MUX_OP_0, MUX4.MUX_OP_0, MUX5.MUX_OP_0, MUX6.MUX_OP_1, MUX7.MUX_OP_2);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ADDR.ADDR_DMUX2);
                MNastav(MERVST.MERV1, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test_name, value.ToString(), 2);
                frm.Uloz_do_table("MOD_COMP_ON_MAX", value.ToString(), 2);
                //vypnutí modemu (PF9 - PD9 co nejrychleji, resp. během 5s)
                jlink.SetValue("PF", 9, false);
                wait.ms(100);
                test_name = "MOD_CELL_U_MIN";
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                // MOD_CELL is the only reading in Modem with MUX0 set to OP_1. PE4 is high only
                // while it is taken.
                MUXNastav(MUX0.MUX_OP_1, MUX1.MUX_OP_0, MUX2.MUX_OP_0, MUX3.MUX_OP_0, MUX4.MUX_OP_0, MUX5.MUX_OP_0, MUX6.MUX_OP_1, MUX7.MUX_OP_0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ADDR.ADDR_DMUX2);
                MNastav(MERVST.MERV1, 0);
                wait.ms(100);
                //FOREVER_BAT_DISCHARGE (PE4)
                jlink.SetValue("PE", 4, true);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test_name, value.ToString(), 2);
                frm.Uloz_do_table("MOD_CELL_U_MAX", value.ToString(), 2);
                jlink.SetValue("PE", 4, false);
                OdpojSignal();
            }

            /// <summary>
            /// Modem supply limiter, fed from the modem battery (PC7 on DMUX2, as in Modem): quiescent current,
            /// short-circuit currents at 3.6 V and 2 V (BIN1 shorts the limiter output, BIN2 and BIN3 the
            /// branches behind Q25 and Q27), then current and output voltage under the 330 (BIN4) and 600
            /// (BIN6) loads. Currents are read as Baterie_EVC reads the battery current, voltages as Modem reads
            /// MOD_CHECK_U.
            /// </summary>
            private static void Omezovac_modemu()
            {
                // The modem capacitors are discharged first. The quiescent current is then read on
                // MERV7 with every MUX channel at OP_0 and no DMUXNastav call.
                OdpojSignal();
                VybijKondyModem();
                String test_name = "I_KLID_MIN";
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                MUXNastav(MUX0.MUX_OP_0, MUX1.MUX_OP_0, MUX2.MUX_OP_0, MUX3.MUX_OP_0, MUX4.MUX_OP_0, MUX5.MUX_OP_0, MUX6.MUX_OP_0, MUX7.MUX_OP_0);
                ZNastav(0, 3.6);
                BINNastav(BINPIN.PC7, true, ADDR.ADDR_DMUX2);
                MNastav(MERVST.MERV7, 0);
                wait.ms(500);
                double value;
                CekejNaInterval(test_name, out value, 3, 100, 5000, 300);
                // As in the other current readings, CtiPrumer replaces the CekejNaInterval value
                // before it is stored.
                CtiPrumer(out value, 100, 300);
                frm.Uloz_do_table(test_name, value.ToString(), 1);
                frm.Uloz_do_table("I_KLID_MAX", value.ToString(), 1);

                (string parametr, double U, BINPIN zkrat)[] zkraty = new (string parametr, double U, BINPIN zkrat)[]
                {
                    ("I_ZKRAT_3V6", 3.6, BINPIN.BIN1),
                    ("I_ZKRAT_Q25_3V6", 3.6, BINPIN.BIN2),
                    ("I_ZKRAT_Q27_3V6", 3.6, BINPIN.BIN3),
                    ("I_ZKRAT_2V", 2.0, BINPIN.BIN1),
                    ("I_ZKRAT_Q25_2V", 2.0, BINPIN.BIN2),
                    ("I_ZKRAT_Q27_2V", 2.0, BINPIN.BIN3)
                };
                // The loop makes no routing or MNastav call, so every short-circuit current is
                // read on the MERV7 setting left by the quiescent step. Only one BIN pin is closed
                // at a time, and it is opened before the next entry. For example,
                // ("I_ZKRAT_Q25_2V", 2.0, BIN2) sets ZNastav(0, 2.0), closes BIN2, waits 1 s and
                // stores I_ZKRAT_Q25_2V_MIN and I_ZKRAT_Q25_2V_MAX.
                foreach (var z in zkraty)
                {
                    ZNastav(0, z.U);
                    BINNastav(z.zkrat, true, ADDR.ADDR_DMUX2);
                    wait.ms(1000);
                    MCti(out value);
                    frm.Uloz_do_table(z.parametr + "_MIN", value.ToString(), 1);
                    frm.Uloz_do_table(z.parametr + "_MAX", value.ToString(), 1);
                    BINNastav(z.zkrat, false, ADDR.ADDR_DMUX2);
                    wait.ms(100);
                }

                (string proud, string napeti, BINPIN zatez)[] zateze = new (string proud, string napeti, BINPIN zatez)[]
                {
                    ("I_LOAD_330", "U_OMEZ_330", BINPIN.BIN4),
                    ("I_LOAD_600", "U_LOAD_600", BINPIN.BIN6)
                };
                // The last short-circuit entry leaves the supply at 2.0, so it is set back to 3.6
                // before the load loop.
                ZNastav(0, 3.6);
                // Each entry reads the current first. Then, with the load still closed, it
                // switches to the voltage route and reads the voltage before opening the load. For
                // example, the BIN4 entry stores I_LOAD_330_MIN and I_LOAD_330_MAX with 1, then
                // U_OMEZ_330_MIN and U_OMEZ_330_MAX with 2.
                foreach (var z in zateze)
                {
                    DMUXEnable(ADDR.ADDR_DMUX1, false);
                    DMUXEnable(ADDR.ADDR_DMUX2, false);
                    // The route and MERV7 are set again in every pass because the previous pass
                    // ended on the voltage route with MERV1.
                    MUXNastav(MUX0.MUX_OP_0, MUX1.MUX_OP_0, MUX2.MUX_OP_0, MUX3.MUX_OP_0, MUX4.MUX_OP_0, MUX5.MUX_OP_0, MUX6.MUX_OP_0, MUX7.MUX_OP_0);
                    MNastav(MERVST.MERV7, 0);
                    BINNastav(z.zatez, true, ADDR.ADDR_DMUX2);
                    wait.ms(1000);
                    MCti(out value);
                    frm.Uloz_do_table(z.proud + "_MIN", value.ToString(), 1);
                    frm.Uloz_do_table(z.proud + "_MAX", value.ToString(), 1);

                    MUXNastav(MUX0.MUX_OP_0, MUX1.MUX_OP_0, MUX2.MUX_OP_0, MUX3.MUX_OP_0, MUX4.MUX_OP_0, MUX5.MUX_OP_0, MUX6.MUX_OP_1, MUX7.MUX_OP_2);
                    DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ADDR.ADDR_DMUX2);
                    MNastav(MERVST.MERV1, 0);
                    wait.ms(100);
                    MCti(out value);
                    frm.Uloz_do_table(z.napeti + "_MIN", value.ToString(), 2);
                    frm.Uloz_do_table(z.napeti + "_MAX", value.ToString(), 2);
                    BINNastav(z.zatez, false, ADDR.ADDR_DMUX2);
                    wait.ms(100);
                }
                // PC7 on DMUX2, switched on for the quiescent step, is cleared only after both
                // loops.
                BINNastav(BINPIN.PC7, false, ADDR.ADDR_DMUX2);
                OdpojSignal();
            }

            /// <summary>
            /// Modem battery, as Baterie_EVC for the EVC battery but on DMUX2 (PC7 there connects the modem
            /// battery, as in Modem): voltage and current after connecting, quiescent current once settled,
            /// then the battery limiter as EVC_CHECK reads EVC_OMEZ, with the current flowing from the battery
            /// (D) and back into it from the board supply (R).
            /// </summary>
            private static void Baterie_modemu()
            {
                OdpojSignal();
                // The voltage route is set before the supply and PC7 are switched on, in the same
                // order as Baterie_EVC.
                VybijKondyModem();
                String test_name = "BATM_POL_U_MIN";
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                MUXNastav(MUX0.MUX_OP_0, MUX1.MUX_OP_0, MUX2.MUX_OP_0, MUX3.MUX_OP_0, MUX4.MUX_OP_0, MUX5.MUX_OP_0, MUX6.MUX_OP_1, MUX7.MUX_OP_2);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ADDR.ADDR_DMUX2);
                MNastav(MERVST.MERV1, 0);
                wait.ms(100);
                ZNastav(0, 3.6);
                BINNastav(BINPIN.PC7, true, ADDR.ADDR_DMUX2);
                wait.ms(500);
                double value;
                CekejNaInterval(test_name, out value, 3, 100, 5000, 300);
                frm.Uloz_do_table(test_name, value.ToString(), 2);
                frm.Uloz_do_table("BATM_POL_U_MAX", value.ToString(), 2);

                test_name = "BATM_POL_I_MIN";
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                MUXNastav(MUX0.MUX_OP_0, MUX1.MUX_OP_0, MUX2.MUX_OP_0, MUX3.MUX_OP_0, MUX4.MUX_OP_0, MUX5.MUX_OP_0, MUX6.MUX_OP_0, MUX7.MUX_OP_0);
                MNastav(MERVST.MERV7, 0);
                wait.ms(100);
                CekejNaInterval(test_name, out value, 3, 100, 3000, 0);
                CtiPrumer(out value, 100, 300);
                frm.Uloz_do_table(test_name, value.ToString(), 1);
                frm.Uloz_do_table("BATM_POL_I_MAX", value.ToString(), 1);

                // No routing changes here, so the quiescent current uses the MERV7 setting from
                // BATM_POL_I. Its wait and average use longer times (15000/1000 and 2000) than the
                // connection current does.
                test_name = "BATM_I_KLID_MIN";
                CekejNaInterval(test_name, out value, 3, 100, 15000, 1000);
                CtiPrumer(out value, 100, 2000);
                frm.Uloz_do_table(test_name, value.ToString(), 1);
                frm.Uloz_do_table("BATM_I_KLID_MAX", value.ToString(), 1);

                // The D and R readings share one route (MUX0 OP_1, MUX7 OP_1, MERV0). Each stores
                // the CekejNaInterval value directly with last argument 0.
                test_name = "BATM_OMEZ_D_MIN";
                DMUXEnable(ADDR.ADDR_DMUX1, false);
                DMUXEnable(ADDR.ADDR_DMUX2, false);
                MUXNastav(MUX0.MUX_OP_1, MUX1.MUX_OP_0, MUX2.MUX_OP_0, MUX3.MUX_OP_0, MUX4.MUX_OP_0, MUX5.MUX_OP_0, MUX6.MUX_OP_0, MUX7.MUX_OP_1);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ADDR.ADDR_DMUX2);
                MNastav(MERVST.MERV0, 0);
                wait.ms(100);
                CekejNaInterval(test_name, out value, 3, 100, 3000, 300);
                frm.Uloz_do_table(test_name, value.ToString(), 0);
                frm.Uloz_do_table("BATM_OMEZ_D_MAX", value.ToString(), 0);

                test_name = "BATM_OMEZ_R_MIN";
                // Only the supply changes between the D and R readings: from (0, 3.6) to (3.6, 0).
                ZNastav(3.6, 0);
                wait.ms(100);
                CekejNaInterval(test_name, out value, 3, 100, 3000, 300);
                frm.Uloz_do_table(test_name, value.ToString(), 0);
                frm.Uloz_do_table("BATM_OMEZ_R_MAX", value.ToString(), 0);
                // PC7 on DMUX2 is released before the final OdpojSignal.
                BINNastav(BINPIN.PC7, false, ADDR.ADDR_DMUX2);
                OdpojSignal();
            }
        }
    }
}
