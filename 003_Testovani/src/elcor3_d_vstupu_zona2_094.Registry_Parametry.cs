/*
 * Drives a hardware tester through fixed measurement sequences and writes each reading into the
 * grid's table. Parametry is the entry point for elcor3_d_vstupu_zona2_094. It takes the grid's
 * DataTable, selects the rows to test, opens the tester, two USB channels and a JLink object, then
 * walks the rows and sends each parameter name through a switch to the routine that measures it,
 * with Tester_Close in a finally block. Each routine sets the MUX, DMUX, source, BIN and meter
 * settings in a fixed order, waits, reads, stores the value under one or more row names with
 * frm.Uloz_do_table, and ends with OdpojSignal. Steps inside a routine share tester state, so a
 * later step relies on settings left by an earlier one.
 */
using System;
using System.Data;
using System.Windows.Forms;

using ModbusPPZ; //KOMUNIKACE S PPZ

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_d_baterie_modemu_HB_04U
        {
            #region BAT_3V_6

            /// <summary>
            /// Takes a single reading and stores it as both Iklid_7V2_MIN and Iklid_7V2_MAX. The
            /// steps run in order: ZNastav with 7.2 and 0, then ON_OFF_OUT and ON_OFF with 50 ms
            /// and 200 ms gaps. Only after that is the second ZNastav argument raised from 0 to
            /// 3.3, and the meter set to proud5 and given 100 ms. Moving the 3.3 step ahead of the
            /// pins would apply it before they are on.
            /// </summary>
            private static void Iklid_7V2_MIN()
            {
                string Parametr = "Iklid_7V2_MIN";
                MUXNastav(Tester.MUX0.sledovani_IN, Tester.MUX1.Z0, Tester.MUX2.sledovani_OUT, Tester.MUX3.MOD, Tester.MUX4.evc_5V, Tester.MUX5.V7_2, Tester.MUX6.Q14_T7, Tester.MUX7.DOUT_OTEVR1);
                DMUXNastav();
                ZNastav(7.2, 0);
                BINNastav(Tester.BINPIN.ON_OFF_OUT, true);
                wait.ms(50);
                BINNastav(Tester.BINPIN.ON_OFF, true);
                wait.ms(200);
                ZNastav(7.2, 3.3);
                MNastav(Tester.MERVST.proud5, 0);
                wait.ms(100);
                double value;
                // CekejNaInterval gets the row name and the numbers 1, 100, 5000 and 1000, and
                // hands back the reading through value; it is the only read in this method.
                CekejNaInterval(Parametr, out value, 1, 100, 5000, 1000);
                // The same value goes into the MIN and the MAX row, so both rows of the pair hold
                // the identical reading and neither needs a measurement of its own.
                frm.Uloz_do_table(Parametr, value.ToString(), 2);
                frm.Uloz_do_table("Iklid_7V2_MAX", value.ToString(), 2);
                OdpojSignal();
            }

     

            /// <summary>
            /// Runs four steps in a fixed order, each storing under its own row names: a KalibZ0q
            /// calibration at 6.5 with DMUX setting 5, the VBAT reading at 6.5 with both enable
            /// pins on, the EEPROM reading, and the I_ZKRAT reading at 6.0 with BIN6 on. Parametr
            /// is reassigned before each step and names the MIN row that step stores into.
            /// </summary>
            private static void KALIBZ0P_6V5()
            {
                string Parametr = "KALIBZ0P_6V5";
                MUXNastav(Tester.MUX0.VBAT, Tester.MUX1.Z0, Tester.MUX2.sledovani_OUT, Tester.MUX3.MOD, Tester.MUX4.evc_5V, Tester.MUX5.V7_2, Tester.MUX6.V7_2, Tester.MUX7.DOUT_OTEVR1);
                DMUXNastav(5);
                ZNastav(6.5, 0);
                MNastav(Tester.MERVST.proud, 0);
                // 1000 ms pass after the meter is set before KalibZ0q runs. KalibZ0q receives 6.5,
                // the same first argument given to ZNastav, and 0.200.
                wait.ms(1000);
                double value = KalibZ0q(6.5, 0.200);
                frm.Uloz_do_table(Parametr, value.ToString(), 2);
                Parametr = "VBAT_6V5_MIN";
                // Same MUX routing as the calibration step, but DMUXNastav is now called with no
                // argument instead of 5.
                MUXNastav(Tester.MUX0.VBAT, Tester.MUX1.Z0, Tester.MUX2.sledovani_OUT, Tester.MUX3.MOD, Tester.MUX4.evc_5V, Tester.MUX5.V7_2, Tester.MUX6.V7_2, Tester.MUX7.DOUT_OTEVR1);
                DMUXNastav();
                ZNastav(6.5, 0);
                BINNastav(Tester.BINPIN.ON_OFF_OUT, true);
                BINNastav(Tester.BINPIN.ON_OFF, true);
                MNastav(Tester.MERVST.proud, 0);
                // A 2000 ms wait follows the two enable pins, which are switched back to back with
                // no gap here, unlike in Iklid_7V2_MIN.
                wait.ms(2000);
                MCti(out value);
                frm.Uloz_do_table(Parametr, value.ToString(), 2);
                frm.Uloz_do_table("VBAT_6V5_MAX", value.ToString(), 2);
                Parametr = "EEPROM_U_MIN";
                // The EEPROM step calls neither ZNastav nor BINNastav and reads without a wait. It
                // therefore runs on the 6.5 source setting and the ON_OFF_OUT and ON_OFF pins left
                // on by the VBAT step, and moving it before that step would change its conditions.
                MUXNastav(Tester.MUX0.sledovani_IN, Tester.MUX1.VEEPROM, Tester.MUX2.sledovani_OUT, Tester.MUX3.MOD, Tester.MUX4.evc_5V, Tester.MUX5.V7_2, Tester.MUX6.V7_2, Tester.MUX7.DOUT_OTEVR1);
                DMUXNastav(0, 4);
                MNastav(Tester.MERVST.proud, 0);
                MCti(out value);
                frm.Uloz_do_table(Parametr, value.ToString(), 2);
                frm.Uloz_do_table("EEPROM_U_MAX", value.ToString(), 2);
                Parametr = "I_ZKRAT_6V0_MIN";
                // The I_ZKRAT step lowers the first source argument to 6.0 and switches BIN6 on
                // only after 100 ms; the pins from the earlier steps stay on.
                ZNastav(6.0, 0);
                wait.ms(100);
                BINNastav(Tester.BINPIN.BIN6, true);
                MNastav(Tester.MERVST.proud5, 0);
                wait.ms(500);//doba pro vytvoreni naboje
                // CekejNaInterval gets 1000 and 100 here, where Iklid_7V2_MIN passes 5000 and
                // 1000.
                CekejNaInterval(Parametr, out value, 1, 100, 1000, 100);
                // This pair is stored with 1 as the last argument; every other row in this file is
                // stored with 2.
                frm.Uloz_do_table(Parametr, value.ToString(), 1);
                frm.Uloz_do_table("I_ZKRAT_6V0_MAX", value.ToString(), 1);
                OdpojSignal();
            }

            /// <summary>
            /// Reads two points. One uses MUX5.UC2CPUc with DMUX setting (0,0,0,0,0,6), the other
            /// MUX4.UC2CPUc with (0,0,0,0,2). They are taken at a first source argument of 5.2,
            /// then 4.7, then 5.2 again, and the OFF, ON and OFF2 row groups follow that order. The
            /// TP7 steps never call ZNastav, so each one reads at the level set by the COMP step
            /// just before it; reordering the steps would pair them with a different level.
            /// </summary>
            private static void U_COMP_OFF_MIN()
            {
                string Parametr = "U_COMP_OFF_MIN";
                MUXNastav(Tester.MUX0.sledovani_IN, Tester.MUX1.Z0, Tester.MUX2.sledovani_OUT, Tester.MUX3.MOD, Tester.MUX4.evc_5V, Tester.MUX5.UC2CPUc, Tester.MUX6.V7_2, Tester.MUX7.DOUT_OTEVR1);
                DMUXNastav(0, 0, 0, 0, 0, 6);
                ZNastav(5.2, 0);
                BINNastav(Tester.BINPIN.ON_OFF_OUT, true);
                BINNastav(Tester.BINPIN.ON_OFF, true);
                MNastav(Tester.MERVST.proud, 0);
                // The first step also switches both enable pins on and waits 2000 ms. Later steps
                // leave the pins on and wait 1000 ms, except the return to 5.2, which waits 2000
                // ms again.
                wait.ms(2000);
                double value;
                MCti(out value);
                frm.Uloz_do_table(Parametr, value.ToString(), 2);
                frm.Uloz_do_table("U_COMP_OFF_MAX", value.ToString(), 2);
                Parametr = "U_TP7_OFF_MIN";
                MUXNastav(Tester.MUX0.sledovani_IN, Tester.MUX1.Z0, Tester.MUX2.sledovani_OUT, Tester.MUX3.MOD, Tester.MUX4.UC2CPUc, Tester.MUX5.V7_2, Tester.MUX6.V7_2, Tester.MUX7.DOUT_OTEVR1);
                DMUXNastav(0, 0, 0, 0, 2);
                MNastav(Tester.MERVST.proud, 0);
                wait.ms(1000);
                MCti(out value);
                frm.Uloz_do_table(Parametr, value.ToString(), 2);
                frm.Uloz_do_table("U_TP7_OFF_MAX", value.ToString(), 2);
                Parametr = "U_COMP_ON_MIN";
                MUXNastav(Tester.MUX0.sledovani_IN, Tester.MUX1.Z0, Tester.MUX2.sledovani_OUT, Tester.MUX3.MOD, Tester.MUX4.evc_5V, Tester.MUX5.UC2CPUc, Tester.MUX6.V7_2, Tester.MUX7.DOUT_OTEVR1);
                DMUXNastav(0, 0, 0, 0, 0, 6);
                // Lowering 5.2 to 4.7 is the only change besides the routing; the pins and the
                // meter mode stay as they were.
                ZNastav(4.7, 0);
                MNastav(Tester.MERVST.proud, 0);
                wait.ms(1000);
                MCti(out value);
                frm.Uloz_do_table(Parametr, value.ToString(), 2);
                frm.Uloz_do_table("U_COMP_ON_MAX", value.ToString(), 2);
                Parametr = "U_TP7_ON_MIN";
                MUXNastav(Tester.MUX0.sledovani_IN, Tester.MUX1.Z0, Tester.MUX2.sledovani_OUT, Tester.MUX3.MOD, Tester.MUX4.UC2CPUc, Tester.MUX5.V7_2, Tester.MUX6.V7_2, Tester.MUX7.DOUT_OTEVR1);
                DMUXNastav(0, 0, 0, 0, 2);
                MNastav(Tester.MERVST.proud, 0);
                wait.ms(1000);
                MCti(out value);
                frm.Uloz_do_table(Parametr, value.ToString(), 2);
                frm.Uloz_do_table("U_TP7_ON_MAX", value.ToString(), 2);
                Parametr = "U_COMP_OFF2_MIN";
                MUXNastav(Tester.MUX0.sledovani_IN, Tester.MUX1.Z0, Tester.MUX2.sledovani_OUT, Tester.MUX3.MOD, Tester.MUX4.evc_5V, Tester.MUX5.UC2CPUc, Tester.MUX6.V7_2, Tester.MUX7.DOUT_OTEVR1);
                DMUXNastav(0, 0, 0, 0, 0, 6);
                // Back to 5.2, so U_COMP_OFF2 and U_TP7_OFF2 repeat the first two readings after
                // the 4.7 step and can be set against U_COMP_OFF and U_TP7_OFF.
                ZNastav(5.2, 0);
                MNastav(Tester.MERVST.proud, 0);
                wait.ms(2000);
                MCti(out value);
                frm.Uloz_do_table(Parametr, value.ToString(), 2);
                frm.Uloz_do_table("U_COMP_OFF2_MAX", value.ToString(), 2);
                Parametr = "U_TP7_OFF2_MIN";
                MUXNastav(Tester.MUX0.sledovani_IN, Tester.MUX1.Z0, Tester.MUX2.sledovani_OUT, Tester.MUX3.MOD, Tester.MUX4.UC2CPUc, Tester.MUX5.V7_2, Tester.MUX6.V7_2, Tester.MUX7.DOUT_OTEVR1);
                DMUXNastav(0, 0, 0, 0, 2);
                MNastav(Tester.MERVST.proud, 0);
                wait.ms(1000);
                MCti(out value);
                frm.Uloz_do_table(Parametr, value.ToString(), 2);
                frm.Uloz_do_table("U_TP7_OFF2_MAX", value.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Takes three readings without any ZNastav call, so the source stays at whatever
            /// setting it had when the method starts. ON_OFF_OUT is switched on first. The two VBAT
            /// readings differ only in the TEST pin. The third reroutes with MUX4.UC2CPUc and DMUX
            /// setting 7 and waits only 100 ms.
            /// </summary>
            private static void BAT_U_BAT_MIN()
            {
                string Parametr = "BAT_U_BAT_MIN";
                MUXNastav(Tester.MUX0.VBAT, Tester.MUX1.Z0, Tester.MUX2.sledovani_OUT, Tester.MUX3.MOD, Tester.MUX4.evc_5V, Tester.MUX5.V7_2, Tester.MUX6.V7_2, Tester.MUX7.DOUT_OTEVR1);
                DMUXNastav();
                BINNastav(Tester.BINPIN.ON_OFF_OUT, true);
                MNastav(Tester.MERVST.proud, 0);
                wait.ms(500);
                double value;
                MCti(out value);
                frm.Uloz_do_table(Parametr, value.ToString(), 2);
                frm.Uloz_do_table("BAT_U_BAT_MAX", value.ToString(), 2);
                Parametr = "BAT_U_ZAT_MIN";
                // TEST stays on from here to the end of the method, including the BAT_Ubat reading
                // after the rerouting.
                BINNastav(Tester.BINPIN.TEST, true);
                MNastav(Tester.MERVST.proud, 0);
                wait.ms(500);
                MCti(out value);
                frm.Uloz_do_table(Parametr, value.ToString(), 2);
                frm.Uloz_do_table("BAT_U_ZAT_MAX", value.ToString(), 2);
                Parametr = "BAT_Ubat_MIN";
                MUXNastav(Tester.MUX0.sledovani_IN, Tester.MUX1.Z0, Tester.MUX2.sledovani_OUT, Tester.MUX3.MOD, Tester.MUX4.UC2CPUc, Tester.MUX5.V7_2, Tester.MUX6.V7_2, Tester.MUX7.DOUT_OTEVR1);
                DMUXNastav(0, 0, 0, 0, 7);
                MNastav(Tester.MERVST.proud, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(Parametr, value.ToString(), 2);
                frm.Uloz_do_table("BAT_Ubat_MAX", value.ToString(), 2);
                // TEST is cleared explicitly before OdpojSignal runs.
                BINNastav(Tester.BINPIN.TEST, false);
                OdpojSignal();
            }


            #endregion

            /// <summary>
            /// Holds only constants and no instance fields, so an instance carries no data and the
            /// values are read as regCPU members.
            /// </summary>
            struct regCPU
            {
                #region REGISTRY_PRIV
                /// <summary>
                /// The REGISTRY_PRIV and REGISTRY_PUB regions do not change access, since every
                /// member is public const. Being const, each value is compiled into the code that
                /// reads it.
                /// </summary>
                public const byte ver_sw = 1; //Sw.version (big.0.0)  - read-only
                public const byte ver_hw = 0; //Hw.version (big.0.0) - read-only
                public const byte vyr_c = 2;  //Year of productions
                #endregion REGISTRY_PRIV

                #region REGISTRY_PUB
                /// <summary>
                /// Sdílim s aplikací PPZ
                /// </summary>
                public const ushort heslo = 0xBE;
                /// <summary>
                /// status is a byte while heslo is a ushort, so code that needs both as bytes must
                /// cast heslo.
                /// </summary>
                public const byte status = 0xC6;
                #endregion REGISTRY_PUB
            }
        }  

        /// <summary>
        /// MUXU/IL ELCOR3-D-vstupu
        /// </summary>
        public static partial class elcor3_d_vstupu_zona2_094
        {
            #region ADRESA
            /// <summary>
            /// Private compile-time constant, readable only inside elcor3_d_vstupu_zona2_094 and
            /// fixed at build time.
            /// </summary>
            private const int AdrModul = 253; //iniAdrPPZ148
            /// <summary>
            /// Broadcast everywhere
            /// </summary>
            private const int AdrBroadcast = 0;
            

            #endregion


            /// <summary>
            /// Rows are taken in table order, and each non-empty parameter name that has not been
            /// measured yet is dispatched to one routine. Names that match no case are blinked in
            /// the grid and otherwise ignored. There is no catch, so an exception from any routine
            /// stops the loop, runs Tester_Close and then reaches the caller.
            /// </summary>
            public static void Parametry()
            {
                #region DEKLARACE TESTU
                DataTable dt;
                // Explicit cast: a DataSource that is not a DataTable throws InvalidCastException
                // here, before the try block, so Tester_Close does not run in that case.
                dt = (DataTable)frm.grid.DataSource;
                // ReplaceFW takes the table by ref, so dt may refer to a different table
                // afterwards; rows are selected from whatever it leaves there.
                ReplaceFW(ref dt);

                try
                {
                    // With TESTUJ visible, only rows whose TESTUJ equals 1 are taken. When it is
                    // hidden, the filter is the empty string, which DataTable.Select treats as no
                    // filter, so every row is returned.
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : ""); //pouze testované radky (nebo vse)                    
                    // This return sits inside try, so the finally block still calls Tester_Close
                    // even though Tester_Open has not run yet.
                    if (rows == null || rows.Length.Equals(0)) return; //nic se netestuje

                    // The tester, both USB channels and the JLink object are opened once, before
                    // the loop, so each routine in the loop starts with them already open. 38400
                    // is passed to each Open_Desc call.
                    Tester_Open("PPZ409", 10); //10miliOhm je kalibrační rezistor
                    usbC0.Open_Desc("PPZ148C0", 38400);
                    usbC1.Open_Desc("PPZ148C1", 38400);

                    jlink = new JLink("EFM32GG330F1024", ELCORTYP.EXT2, null, 0);
                    #endregion DEKLARACE TESTU
                    // Routines such as R_SIT store values for several names at once. Once Namereno
                    // reports a value for those names, the later rows of that group are skipped by
                    // the check below instead of running the routine again.
                    foreach (DataRow row in rows)
                    {
                        //-------Vyplnění seznamu parametrů a jejich hodnoty---------
                        string Parametr = row["PARAMETR"].ToString(); //název parametru(nemusí odpovídat názvu funkce) 
                        #region BLOKOVANI TESTU
                        // Rows with an empty name are skipped without being blinked.
                        if (String.IsNullOrEmpty(Parametr)) continue;
                        // A row that already holds a result is skipped, and this is what stops a
                        // grouped routine from running once per name in its group.
                        if (!String.IsNullOrEmpty(Namereno(Parametr))) continue; //blokace provedeného testu nebudeme dělat dvakrát...
                        #endregion BLOKOVANI TESTU

                        // Every row that passes both checks is blinked, including names the switch
                        // does not handle.
                        frm.Blikej_gridem(Parametr);


                        // Several names map to one routine: the routine measures the whole group,
                        // and whichever of its names comes first in the table triggers it. A name
                        // that matches no case does nothing, as there is no default.
                        switch (Parametr)
                        {
                            case ("POLE"):
                            case ("POLE_D_VYR_C"):
                            case ("TESTER_VYR_C"):
                                Tester_identif();
                                break;
                            case ("VER_DPS"):
                                VER_DPS();
                                break;
 

                            case ("R_SIT1_MIN"):
                            case ("R_SIT1_MAX"):
                                R_SIT();
                                break;


            case ("KALIBZ0P_3V3"):
            case ("I_VCC_KLID_MIN"):
            case ("I_VCC_KLID_MAX"):
            case ("U_PWDN_OFF_MIN"):
            case ("U_PWDN_OFF_MAX"):
            case ("I_PWDN_MIN"):
            case ("I_PWDN_MAX"):
            case ("U_PWDN_ON_MIN"):
            case ("U_PWDN_ON_MAX"):
            case ("U_VCC_CPU2_ON_MIN"):
            case ("U_VCC_CPU2_ON_MAX"):
            case ("U_VCC_S0_ON_MIN"):
            case ("U_VCC_S0_ON_MAX"):
                KALIBZ0P();
                                break;
            case ("KALIBZ1P_II_5V0"):
                KALIBZ1P();
                break;
            case ("JTAG_LED1_OUT_S0_OFF_PC1"):
            case ("JTAG_LED1_OUT_S0_ON_PC1"):       
            case ("JTAG_LED2_OUT_S0_OFF_PC1"):
            case ("JTAG_LED2_OUT_S0_ON_PC1"):
            case ("JTAG_LED1_ON_S0_OFF_PD7_MIN"):
            case ("JTAG_LED1_ON_S0_OFF_PD7_MAX"):
            case ("JTAG_LED1_ON_S0_ON_PD7_MIN"):
            case ("JTAG_LED1_ON_S0_ON_PD7_MAX"):
            case ("JTAG_LED2_ON_S0_OFF_PD7_MIN"):
            case ("JTAG_LED2_ON_S0_OFF_PD7_MAX"):
            case ("JTAG_LED2_ON_S0_ON_PD7_MIN"):
            case ("JTAG_LED2_ON_S0_ON_PD7_MAX"):
            case ("JTAG_Q2_OFF_PE14_MIN"):
            case ("JTAG_Q2_OFF_PE14_MAX"):
            case ("JTAG_Q2_ON_PE14_MIN"):
            case ("JTAG_Q2_ON_PE14_MAX"):
            case ("JTAG_Q9_OFF_PF12_MIN"):
            case ("JTAG_Q9_OFF_PF12_MAX"):
            case ("JTAG_Q9_ON_PF12_MIN"):
            case ("JTAG_Q9_ON_PF12_MAX"):
            case ("JTAG_U_LED_PA9_MIN"):
            case ("JTAG_U_LED_PA9_MAX"):
                JTAG_IN_OUT();
                break;
            // PROG_LOADER and PROG_SW both lead to PROG_CPU, so the second of them runs it again
            // only if its row is still empty when reached.
            case ("PROG_LOADER"):
            case ("PROG_SW"):
                PROG_CPU();
                break;
            // The WR and RD names are separate cases, so the write and the read are two routine
            // calls, made in the order their rows appear in the table.
            case ("EEPROM_PWR4_MOD_94_WR"):
                EEPROM_WR();
                break;
            case ("EEPROM_PWR4_MOD_94_RD"):
                EEPROM_RD();
                break;                                
            case ("VCC_NOZAL_MIN"):
            case ("VCC_NOZAL_MAX"):
            case ("PWDN_NOZAL_MIN"):
            case ("PWDN_NOZAL_MAX"):
            case ("I_NOZAL_MIN"):
            case ("I_NOZAL_MAX"):
            case ("PWDN_ZAL_MIN"):
            case ("PWDN_ZAL__MAX"):
            case ("VCC_ZAL_MIN"):
            case ("VCC_ZAL_MAX"):
            case ("I_ZAL_MIN"):
            case ("I_ZAL_MAX"):
            case ("VCC_NOZAL2_MIN"):
            case ("VCC_NOZAL2_MAX"):
            case ("PWDN_NOZAL2_MIN"):
            case ("PWDN_NOZAL2_MAX"):
            case ("I_NOZAL2_MIN"):
            case ("I_NOZAL2_MAX"):
            case ("I_VCC_2_MIN"):
            case ("I_VCC_2_MAX"):
                NAP_VCC_ZAL();
                break;
            case ("U_TP136_28V_MIN"):
            case ("U_TP136_28V_MAX"):
            case ("I_KLID_28V_MIN"):
            case ("I_KLID_28V_MAX"):
            case ("U_TP136_5V_MIN"):
            case ("U_TP136_5V_MAX"):
            case ("I_KLID_5V_MIN"):
            case ("I_KLID_5V_MAX"):
            case ("I_NASTAV_5mA_MIN"):
            case ("I_NASTAV_5mA_MAX"):
            case ("I_NASTAV_20mA_MIN"):
            case ("I_NASTAV_20mA_MAX"):     
                AOUT();
                break;
            case ("IN1_PROUD_MIN"):
            case ("IN1_PROUD_MAX"):
            case ("IN2_PROUD_MIN"):
            case ("IN2_PROUD_MAX"):
            case ("IN3_PROUD_MIN"):
            case ("IN3_PROUD_MAX"):
            case ("IN4_PROUD_MIN"):
            case ("IN4_PROUD_MAX"):
                AIN();
                break;
            case ("U_DIN1_OFF_MIN"):
            case ("U_DIN1_OFF_MAX"):
            case ("DIN1_TIME_MIN"):
            case ("DIN1_TIME_MAX"):
            case ("U_DIN2_OFF_MAX"):
            case ("DIN2_TIME_MIN"):
            case ("DIN2_TIME_MAX"):
            case ("U_DIN3_OFF_MIN"):
            case ("U_DIN3_OFF_MAX"):
            case ("DIN3_TIME_MIN"):
            case ("DIN3_TIME_MAX"):
            case ("U_DIN4_OFF_MIN"):
            case ("U_DIN4_OFF_MAX"):
            case ("DIN4_TIME_MIN"):
            case ("DIN4_TIME_MAX"):
                DIN();
                break;
            case ("T1_OFF_MIN"):
            case ("T1_OFF_MAX"):
            case ("P1_OFF_MIN"):
            case ("P1_OFF_MAX"):
            case ("P2_OFF_MIN"):
            case ("P2_OFF_MAX"):
            case ("T1_ON_MIN"):
            case ("T1_ON_MAX"):
            case ("P1_ON_MIN"):
            case ("P1_ON_MAX"):
            case ("P2_ON_MIN"):
            case ("P2_ON_MAX"):
            case ("IB0_RS485plus_OFF_MIN"):
            case ("IB0_RS485plus_OFF_MAX"):
            case ("IB0_RS485minus_OFF_MIN"):
            case ("IB0_RS485minus_OFF_MAX"):
            case ("U_R12_Q2_MIN"):
            case ("U_R12_Q2_MAX"):
            case ("KOM_CIDLO1_RS232_38400"):
            case ("KOM_RS232_CIDLO1_38400"):
            case ("TIME_485_IB0_MIN"):
            case ("TIME_485_IB0_MAX"):
                IB0_CIDLA();
                break;
            case ("U_VIKO_OFF_MIN"):
            case ("U_VIKO_OFF_MAX"):
            case ("U_VIKO_ON_MIN"):
            case ("U_VIKO_ON_MAX"):
                VIKO();
                break;
            case ("I_VYSTUP_KLID_15V_MIN"):
            case ("I_VYSTUP_KLID_15V_MAX"):
            case ("U_TP47_15V_MIN"):
            case ("U_TP47_15V_MAX"):     
                DOUT_NAP_15V();
                break;
            case ("KALIBZ1P_5V"):
            case ("U_TP47_5V_MIN"):
            case ("U_TP47_5V_MAX"):
            case ("I_ZAT_VST1_2_MIN"):
            case ("I_ZAT_VST1_2_MAX"):
            case ("U_TP48_ZAT_MIN"):
            case ("U_TP48_ZAT_MAX"):
            case ("U_TP47_ZAT_MIN"):
            case ("U_TP47_ZAT_MAX"):
            case ("U_TP50_ZAT_MIN"):
            case ("U_TP50_ZAT_MAX"): 
                DOUT_NAP_5V();
                break;
            case ("DOUT1_U_TP45_OFF_MIN"):
            case ("DOUT1_U_TP45_OFF_MAX"):
            case ("DOUT1_U_TP45_ON_MIN"):
            case ("DOUT1_U_TP45_ON_MAX"):
            case ("DOUT2_U_TP74_OFF_MIN"):
            case ("DOUT2_U_TP74_OFF_MAX"):
            case ("DOUT2_U_TP44_OFF_MIN"):
            case ("DOUT2_U_TP44_OFF_MAX"):
            case ("DOUT2_U_TP44_ON_MIN"):
            case ("DOUT2_U_TP44_ON_MAX"):
            case ("DOUT1_U_TP74_OFF_MIN"):
            case ("DOUT1_U_TP74_OFF_MAX"):
                DOUT();
                break;
            case ("U_TP111_OFF_MIN"):
            case ("U_TP111_OFF_MAX"):
            case ("U_TP111_ON_MIN"):
            case ("U_TP111_ON_MAX"):
            case ("U_TP111_ON_ZAT_MIN"):
            case ("U_TP111_ON_ZAT_MAX"):
            case ("U_Q8_MIN"):
            case ("U_Q8_MAX"):
            case ("U_Q7_MIN"):
            case ("U_Q7_MAX"):
            case ("U_LED1_OUT_KLID_MIN"):
            case ("U_LED1_OUT_KLID_MAX"):
            case ("U_LED2_OUT_KLID_MIN"):
            case ("U_LED2_OUT_KLID_MAX"):
                OPTIKA();
                break;
            case ("U_TP157_15V_MIN"):
            case ("U_TP157_15V_MAX"):
            case ("I_IB1_VST_15V_MIN"):
            case ("I_IB1_VST_15V_MAX"):
            case ("U_TP157_5V_MIN"):
            case ("U_TP157_5V_MAX"):
            case ("I_IB1_VST_5V_MIN"):
            case ("I_IB1_VST_5V_MAX"):
            case ("U_TP158_MIN"):
            case ("U_TP158_MAX"):
            case ("U_TP158_ZAT_MIN"):
            case ("U_TP158_ZAT_MAX"):
            case ("U_TP157_ZAT_MIN"):
            case ("U_TP157_ZAT_MAX"):
            case ("U_TP156_ZAT_MIN"):
            case ("U_TP156_ZAT_MAX"):
                IB1_NAP();
                break;
            case ("TIME_485_IB1_MIN"):
            case ("TIME_485_IB1_MAX"):
            case ("KOM_CPU_SELNEZO_38400"):
            case ("KOM_SELNEZO_CPU_38400"):
                IB1_RS485();
                break;
            case ("PWR4_IVST_15V_MIN"):
            case ("PWR4_IVST_15V_MAX"):
            case ("PWR4_U_MOD_15V_MIN"):
            case ("PWR4_U_MOD_15V_MAX"):
            case ("PWR4_U_EVC_15V_MIN"):
            case ("PWR4_U_EVC_15V_MAX"):
                PWR4_EXTNAP_15V();
                break;
            case ("PWR4_IVST_9V_MIN"):
            case ("PWR4_IVST_9V_MAX"):
            case ("PWR4_U_MOD_9V_MIN"):
            case ("PWR4_U_MOD_9V_MAX"):
            case ("PWR4_U_EVC_9V_MIN"):
            case ("PWR4_U_EVC_9V_MAX"):
            case ("PWR4_IVST_ZAT_MOD_EVC_MIN"):
            case ("PWR4_IVST_ZAT_MOD_EVC_MAX"):
            case ("PWR4_U_L4_D12_MIN"):
            case ("PWR4_U_L4_D12_MAX"):
            case ("PWR4_U_F1_MIN"):
            case ("PWR4_U_F1_MAX"):
            case ("PWR4_U_D13_MIN"):
            case ("PWR4_U_D13_MAX"):
            case ("PWR4_U_TP154_MIN"):
            case ("PWR4_U_TP154_MAX"):                
            case ("PWR4_U_TP39_MIN"):
            case ("PWR4_U_TP39_MAX"):
            case ("PWR4_U_TP90_MIN"):
            case ("PWR4_U_TP90_MAX"):
            case ("PWR4_EVC_IVYST_MIN"):
            case ("PWR4_EVC_IVYST_MAX"):
            case ("PWR4_IOMEZ_EVC_ZKRAT_MIN"):
            case ("PWR4_IOMEZ_EVC_ZKRAT_MAX"):
                PWR4_EXTNAP_9V();
                break;
            case ("PWR4_IVST_BAT_3V3_MIN"):
            case ("PWR4_IVST_BAT_3V3_MAX"):
            case ("PWR4_U_BAT_TP159_MIN"):
            case ("PWR4_U_BAT_TP159_MAX"):
            case ("PWR4_U_BAT_TP149_MIN"):
            case ("PWR4_U_BAT_TP149_MAX"):
            case ("PWR4_U_BAT_TP39_MIN"):
            case ("PWR4_U_BAT_TP39_MAX"):
            case ("PWR4_IVST_BAT_ZAT_MOD_MIN"):
            case ("PWR4_IVST_BAT_ZAT_MOD_MAX"):
            case ("PWR4_U_Q15_Q17_MIN"):
            case ("PWR4_U_Q15_Q17_MAX"):
            case ("PWR4_U_D11_MIN"):
            case ("PWR4_U_D11_MAX"):
            case ("PWR4_U_BAT_ZAT_TP149_MIN"):
            case ("PWR4_U_BAT_ZAT_TP149_MAX"):        
                PWR4_NAP_BAT();
                break;
            case ("PWR4_U_TP159_ONLY_BAT_MIN"):
            case ("PWR4_U_TP159_ONLY_BAT_MAX"):
            case ("PWR4_U_TP159_EXT_PWR_MIN"):
            case ("PWR4_U_TP159_EXT_PWR_MAX"):
            case ("PWR4_U_TP159_ONLY_BAT2_MIN"):
            case ("PWR4_U_TP159_ONLY_BAT2_MAX"):
                PWR4_PREP_2G_3V();
                break;

            case ("PWR4_U_TP159_6V_OFF_MIN"):
            case ("PWR4_U_TP159_6V_OFF_MAX"):
            case ("PWR4_U_TP159_6V_ON_MIN"):
            case ("PWR4_U_TP159_6V_ON_MAX"):
            case ("PWR4_U_TP159_6V_OFF2_MIN"):
            case ("PWR4_U_TP159_6V_OFF2_MAX"):
                
                // Last case of the switch. Any name below it in the table that is not listed
                // anywhere falls out of the switch without a call.
                PWR4_PREP_Cat1_6V_Q14();
                    break;
                        }




                    }
                }
                finally
                {
                    // Runs on normal completion, on the early return and when a routine throws;
                    // because there is no catch, an exception continues to the caller after the
                    // close.
                    Tester_Close();

                }
            }

            /// <summary>
            /// Odpojuje vse
            /// </summary>
            private static void OdpojSignal()
            {
                // Order: the source is zeroed first, then both BIN banks are cleared, both DMUXes
                // disabled and the MUX reset with no arguments. The 100 ms wait comes last, so the
                // next routine starts only after all of this switching.
                ZNastav(0, 0);//zdroj
                BINNastav(0, ModbusPPZ.ADDR.BVYBIN1);
                BINNastav(0, ModbusPPZ.ADDR.BVYBIN2);
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX2, false);
                MUXNastav(); //hradlo
                wait.ms(100);
            }




            /// <summary>
            /// Measures in MERVST.odpor mode with the source at zero. Both DMUXes are disabled
            /// before the routing is set, so no DMUX path from the previous test is left on while
            /// the MUX changes. Unlike the other routines, the meter mode is set after the 500 ms
            /// wait and read straight away.
            /// </summary>
            private static void R_SIT()
            {
                string Parametr = "R_SIT1_MIN";
                ZNastav(0, 0);            
                DMUXEnable(ModbusPPZ.ADDR.DMUX1, false);
                DMUXEnable(ModbusPPZ.ADDR.DMUX2, false);
                MUXNastav(Tester.MUX0.sledovani_IN, Tester.MUX1.Z0, Tester.MUX2.sledovani_OUT, Tester.MUX3.MOD, Tester.MUX4.evc_5V, Tester.MUX5.V7_2, Tester.MUX6.V7_2, Tester.MUX7.R_SIT);
                // Only the eighth value is 1, and the DMUX1 address is passed explicitly, so this
                // call configures DMUX1 after both were disabled above.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 1, ModbusPPZ.ADDR.DMUX1);
                wait.ms(500);
                MNastav(Tester.MERVST.odpor, 0); 
                double value;
                MCti(out value);
                frm.Uloz_do_table(Parametr, value.ToString(), 2);
                // One reading fills both R_SIT1 rows, which is why the R_SIT1_MAX row is then
                // skipped by the Namereno check in Parametry.
                frm.Uloz_do_table("R_SIT1_MAX", value.ToString(), 2);
                OdpojSignal();
            }
        }


    }
}
