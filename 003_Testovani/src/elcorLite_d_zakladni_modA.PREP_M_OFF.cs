
/*
 * Runs one fixed sequence of checks on the board under test and records each result in the results
 * table. It first powers the board through tester relays and supplies, then works step by step,
 * and each step routes signals with MUXNastav/DMUXNastav, drives or reads board pins through
 * jlink, and stores the value in `d` with Uloz_do_table under the step's key. Order matters
 * because several steps leave pins or tester outputs set that later steps run with. The `lite2`
 * flag chooses between two pin assignments wherever the layouts differ. The sequence begins and
 * ends with OdpojSignal.
 */
namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcorLite_d_zakladni_modA
        {
            private static void PREP_M_OFF()
            {
                // Called here and again as the last statement, so the sequence both starts from
                // and returns to whatever state OdpojSignal sets up.
                OdpojSignal();
                // DMUXNastav takes one value per MUX position, in the same order as MUXNastav.
                // Here the only nonzero slot (the sixth, value 5) matches MUX5, the only MUX moved
                // off VSE. Most later steps pair their routing the same way.
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VSE, Tester.MUX5.JAZ_c, Tester.MUX6.VSE, Tester.MUX7.VSE);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, ModbusPPZ.ADDR.DetekceRozhrani);
                // PWRKEY is held true for 1000 ms and then released, and both calls go to the
                // MemoryPowerOn address rather than DetekceRozhrani. Shortening the wait changes
                // the pulse length the board sees.
                Testy.BINNastav(Tester.BINPIN.PWRKEY, true, ModbusPPZ.ADDR.MemoryPowerOn);
                Testy.wait.ms(1000);
                Testy.BINNastav(Tester.BINPIN.PWRKEY, false, ModbusPPZ.ADDR.MemoryPowerOn);
                Testy.BINNastav(Tester.BINPIN.Vbst_En, true, ModbusPPZ.ADDR.DetekceRozhrani);
                Testy.wait.ms(100);
                // The 3.6 set here is the same value ZNastav restores after the comparator steps,
                // so every step after those runs at the power-up supply level.
                Zapni_zdroje(3.6, 3);
                // Every MUX is returned to VSE before jlink.InitCommands, so no routing from the
                // power-up steps is still in place when jlink starts.
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VSE, Tester.MUX5.VSE, Tester.MUX6.VSE, Tester.MUX7.VSE);
                Testy.wait.ms(100);
                // Must run before the first jlink.ReadPin or jlink.SetValue below, because every
                // pin read and drive in the rest of the sequence goes through jlink.
                Testy.jlink.InitCommands();
                Testy.wait.ms(100);
                Testy.BINNastav(Tester.BINPIN.BIN6, true, ModbusPPZ.ADDR.DetekceRozhrani);
                // Every step writes its reading into `d`, and the next step overwrites it, so each
                // value has to be stored before the following measurement.
                double d;

                string cislotestu = "PREP_M_OFF";
                // The prompt plays once for all six operator steps that follow, not once per step.
                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.Prepni_prepinace_do_polohy);
                // For each Prepinace call, the bool matches the position named in the operator
                // message and picture. The switch steps use PE5 and PE6, and the button steps use
                // PB1. These six Uloz_do_table calls pass no third argument, unlike every later
                // step.
                d = Prepinace("PE", 5, false, "DipE3_OFF_90.bmp", "Prepni prepinace do polohy OFF");
                frm.Uloz_do_table(cislotestu, "" + d);

                cislotestu = "PREP_S_OFF";
                d = Prepinace("PE", 6, false, "DipE3_OFF_90.bmp", "Prepni prepinace do polohy OFF");
                frm.Uloz_do_table(cislotestu, "" + d);

                cislotestu = "PREP_M_ON";
                d = Prepinace("PE", 5, true, "DipE3_ON_90.bmp", "Prepni prepinace do polohy ON");
                frm.Uloz_do_table(cislotestu, "" + d);

                cislotestu = "PREP_S_ON";
                d = Prepinace("PE", 6, true, "DipE3_ON_90.bmp", "Prepni prepinace do polohy ON");
                frm.Uloz_do_table(cislotestu, "" + d);

                cislotestu = "VIKO_ON";
                // VIKO_ON and VIKO_OFF check the same pin PB1, with the bool true for the pressed
                // picture and false for the released one.
                d = Prepinace("PB", 1, true, "Elcor3_TL_S3_red.jpg", "Stiskni tlacitko S3");
                frm.Uloz_do_table(cislotestu, "" + d);

                cislotestu = "VIKO_OFF";
                d = Prepinace("PB", 1, false, "Elcor3_TL_S3.jpg", "Uvolni tlacitko S3");
                frm.Uloz_do_table(cislotestu, "" + d);

                // Both DMUX addresses are disabled before the new routing is applied, so nothing
                // from the power-up routing on MemoryPowerOn stays active. Pin reads store with a
                // third argument of 0, meter readings with 2, and the final step with 1.
                cislotestu = "JAZ_IN_0";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                DMUXEnable(ModbusPPZ.ADDR.MemoryPowerOn, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VSE, Tester.MUX5.VSE, Tester.MUX6.VSE, Tester.MUX7.JAZ_cb);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 5, ModbusPPZ.ADDR.DetekceRozhrani);
                Testy.wait.ms(100);
                // Example: with lite2 true this reads PE13, otherwise PA15. The same choice is
                // repeated for JAZ_IN_1 so both states are read from one pin.
                d = jlink.ReadPin(lite2 ? "PE" : "PA", lite2 ? 13 : 15);
                frm.Uloz_do_table(cislotestu, "" + d, 0);

                cislotestu = "JAZ_IN_1";

                // Only MUX7 changes from JAZ_cb to JAZ. The DMUX setting from the JAZ_IN_0 step
                // stays, so the two reads differ only in that selection.
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VSE, Tester.MUX5.VSE, Tester.MUX6.VSE, Tester.MUX7.JAZ);
                Testy.wait.ms(100);
                d = jlink.ReadPin((lite2 ? "PE" : "PA"), (lite2 ? 13 : 15));
                frm.Uloz_do_table(cislotestu, "" + d, 0);



                // Reads PC11 twice, once with MUX7 on INT_KLAV and DMUX slot 2, and once with
                // INT_KLAV_a0 and the DMUX left unchanged.
                cislotestu = "INT_KLAV_0";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VSE, Tester.MUX5.VSE, Tester.MUX6.VSE, Tester.MUX7.INT_KLAV);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2, ModbusPPZ.ADDR.DetekceRozhrani);
                Testy.wait.ms(100);
                d = jlink.ReadPin("PC", 11);
                frm.Uloz_do_table(cislotestu, "" + d, 0);

                cislotestu = "INT_KLAV_1";
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VSE, Tester.MUX5.VSE, Tester.MUX6.VSE, Tester.MUX7.INT_KLAV_a0);
                Testy.wait.ms(100);
                d = jlink.ReadPin("PC", 11);
                frm.Uloz_do_table(cislotestu, "" + d, 0);

                cislotestu = "BAT_CMP_1";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VSE, Tester.MUX5.VSE, Tester.MUX6.VSE, Tester.MUX7.VSE);
                // Supply is set to 2.9 for the _1 reading and then 3.3 for the _0 reading of PD1.
                // The 500 ms and 1000 ms waits give the supply time to settle before each read.
                ZNastav(2.9, 3);
                Testy.wait.ms(500);
                d = jlink.ReadPin("PD", 1);
                frm.Uloz_do_table(cislotestu, "" + d, 0);

                cislotestu = "BAT_CMP_0";
                ZNastav(3.3, 3);
                Testy.wait.ms(1000);
                d = jlink.ReadPin("PD", 1);
                frm.Uloz_do_table(cislotestu, "" + d, 0);
                // Returns the supply to the 3.6 used since power-up. Without this, every later
                // voltage step would measure at 3.3.
                ZNastav(3.6, 3);

                // EXT_PWR reads PD11 with MUX6 on JAZ and then on JAZ_a5, using DMUX slot value 5
                // set once for both reads.
                cislotestu = "EXT_PWR_M_0";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VSE, Tester.MUX5.VSE, Tester.MUX6.JAZ, Tester.MUX7.VSE);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 5, 0, ModbusPPZ.ADDR.DetekceRozhrani);
                Testy.wait.ms(100);
                d = jlink.ReadPin("PD", 11);
                frm.Uloz_do_table(cislotestu, "" + d, 0);

                cislotestu = "EXT_PWR_M_1";
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VSE, Tester.MUX5.VSE, Tester.MUX6.JAZ_a5, Tester.MUX7.VSE);
                Testy.wait.ms(100);
                d = jlink.ReadPin("PD", 11);
                frm.Uloz_do_table(cislotestu, "" + d, 0);


                // DI4 uses the same MUX6 routing idea with DMUX value 6 and pin PA7. The _1 key is
                // read first with JAZ, and _0 second with JAZ_a4.
                cislotestu = "DI4_1";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VSE, Tester.MUX5.VSE, Tester.MUX6.JAZ, Tester.MUX7.VSE);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 6, 0, ModbusPPZ.ADDR.DetekceRozhrani);
                Testy.wait.ms(100);
                d = jlink.ReadPin("PA", 7);
                frm.Uloz_do_table(cislotestu, "" + d, 0);

                cislotestu = "DI4_0";
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VSE, Tester.MUX5.VSE, Tester.MUX6.JAZ_a4, Tester.MUX7.VSE);
                Testy.wait.ms(100);
                d = jlink.ReadPin("PA", 7);
                frm.Uloz_do_table(cislotestu, "" + d, 0);

                // From here on, the steps are meter readings read with MCti instead of pin reads.
                // Each meter value is stored under both the _MIN and _MAX key of its step.
                cislotestu = "VCC_MEM_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VCC, Tester.MUX3.VSE, Tester.MUX4.VSE, Tester.MUX5.VSE, Tester.MUX6.VCC_a4, Tester.MUX7.VSE);
                Testy.DMUXNastav(0, 0, 6, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.DetekceRozhrani);

                // PC9, PE2, PE10 and PE12 are set here and not changed again in this method, so
                // every later step runs with them at these levels. Only the PD pin is toggled
                // inside this step.
                jlink.SetValue("PD", lite2 ? 10 : 3, true);
                jlink.SetValue("PC", 9, true);
                jlink.SetValue("PE", 2, true);
                jlink.SetValue("PE", 10, false);
                jlink.SetValue("PE", 12, false);

                Testy.wait.ms(100);
                // The PD pin (10 if lite2, otherwise 3) is driven false before the VCC_MEM_1
                // reading and true again before VCC_MEM_0, so the key number is the opposite of
                // the driven level.
                jlink.SetValue("PD", lite2 ? 10 : 3, false);
                Testy.wait.ms(100);
                // Sets the meter mode once. Every MCti call after this uses the ukaz setting until
                // the last step switches to mux_ubat.
                Testy.MNastav(Tester.MERVST.ukaz, 0);
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                // The same `d` is stored as VCC_MEM_1_MAX, so both limit keys for this state get
                // one identical reading.
                frm.Uloz_do_table("VCC_MEM_1_MAX", "" + d, 2);

                jlink.SetValue("PD", lite2 ? 10 : 3, true);
                Testy.wait.ms(100);

                cislotestu = "VCC_MEM_0_MIN";
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("VCC_MEM_0_MAX", "" + d, 2);

                // PF6 is driven true for the _1 reading and false for the _0 reading. The DMUX
                // sets slot 3 to 7 and slot 8 to 2, matching the MUX2 VCC and MUX7 INT_KLAV
                // selections.
                cislotestu = "VCC_KLAV_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VCC, Tester.MUX3.VSE, Tester.MUX4.VSE, Tester.MUX5.VSE, Tester.MUX6.VCC_a4, Tester.MUX7.INT_KLAV);
                Testy.DMUXNastav(0, 0, 7, 0, 0, 0, 0, 2, ModbusPPZ.ADDR.DetekceRozhrani);

                jlink.SetValue("PF", 6, true);

                Testy.wait.ms(100);
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("VCC_KLAV_1_MAX", "" + d, 2);

                jlink.SetValue("PF", 6, false);
                Testy.wait.ms(100);
                cislotestu = "VCC_KLAV_0_MIN";
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("VCC_KLAV_0_MAX", "" + d, 2);

                cislotestu = "VCC_HIE_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VCC, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VSE, Tester.MUX5.VSE, Tester.MUX6.VCC_a4, Tester.MUX7.VSE);
                Testy.DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.DetekceRozhrani);

                // Example: with lite2 true this drives PF8, otherwise PC10. The release below must
                // use the same ternaries, or the pin set here would stay high.
                jlink.SetValue(lite2 ? "PF" : "PC", lite2 ? 8 : 10, true);

                Testy.wait.ms(100);
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("VCC_HIE_1_MAX", "" + d, 2);

                jlink.SetValue(lite2 ? "PF" : "PC", lite2 ? 8 : 10, false);
                Testy.wait.ms(100);
                cislotestu = "VCC_HIE_0_MIN";
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("VCC_HIE_0_MAX", "" + d, 2);

                cislotestu = "VCC_DISP_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VCC, Tester.MUX4.VSE, Tester.MUX5.VSE, Tester.MUX6.VCC_a4, Tester.MUX7.INT_KLAV);
                Testy.DMUXNastav(0, 0, 0, 4, 0, 0, 0, 3, ModbusPPZ.ADDR.DetekceRozhrani);

                // PA11 is turned off again after the VCC_DISP_0 reading, so the following DISP_*
                // steps run with it low.
                jlink.SetValue("PA", 11, true); // Napeti VCC_DISP po MUX7 prepinace

                Testy.wait.ms(100);
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("VCC_DISP_1_MAX", "" + d, 2);

                jlink.SetValue("PA", 11, false);
                Testy.wait.ms(100);

                cislotestu = "VCC_DISP_0_MIN";
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("VCC_DISP_0_MAX", "" + d, 2);

                // The DISP_A0, DISP_RES, DISP_CS, DISP_SDA and DISP_SCL steps all use the same MUX
                // routing. They differ only in the fifth DMUX value (4, 5, 6, 2, 3) and in the pin
                // they toggle.
                cislotestu = "DISP_A0_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VCC_D, Tester.MUX5.VSE, Tester.MUX6.VCC_a4, Tester.MUX7.INT_KLAV);
                Testy.DMUXNastav(0, 0, 0, 0, 4, 0, 0, 3, ModbusPPZ.ADDR.DetekceRozhrani);

                // Example: with lite2 true this is PA9, otherwise PB4. The release uses the
                // identical expression.
                jlink.SetValue(lite2 ? "PA" : "PB", lite2 ? 9 : 4, true);

                Testy.wait.ms(100);
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("DISP_A0_1_MAX", "" + d, 2);

                jlink.SetValue(lite2 ? "PA" : "PB", lite2 ? 9 : 4, false);
                Testy.wait.ms(100);
                cislotestu = "DISP_A0_0_MIN";
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("DISP_A0_0_MAX", "" + d, 2);

                cislotestu = "DISP_RES_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VCC_D, Tester.MUX5.VSE, Tester.MUX6.VCC_a4, Tester.MUX7.INT_KLAV);
                Testy.DMUXNastav(0, 0, 0, 0, 5, 0, 0, 3, ModbusPPZ.ADDR.DetekceRozhrani);

                jlink.SetValue("PC", 6, true); // Napeti VCC_DISP_RES po MUX7 prepinace

                Testy.wait.ms(100);
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("DISP_RES_1_MAX", "" + d, 2);

                jlink.SetValue("PC", 6, false);
                Testy.wait.ms(100);
                cislotestu = "DISP_RES_0_MIN";
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("DISP_RES_0_MAX", "" + d, 2);

                cislotestu = "DISP_CS_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VCC_D, Tester.MUX5.VSE, Tester.MUX6.VCC_a4, Tester.MUX7.INT_KLAV);
                Testy.DMUXNastav(0, 0, 0, 0, 6, 0, 0, 3, ModbusPPZ.ADDR.DetekceRozhrani);

                // The CS pin is on port PB in both variants. Only the number changes: 7 with
                // lite2, 9 without.
                jlink.SetValue("PB", lite2 ? 7 : 9, true); // Napeti VCC_DISP_CS po MUX7 prepinace

                Testy.wait.ms(100);
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("DISP_CS_1_MAX", "" + d, 2);

                jlink.SetValue("PB", lite2 ? 7 : 9, false);
                Testy.wait.ms(100);
                cislotestu = "DISP_CS_0_MIN";
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("DISP_CS_0_MAX", "" + d, 2);

                cislotestu = "DISP_SDA_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VCC_D, Tester.MUX5.VSE, Tester.MUX6.VCC_a4, Tester.MUX7.INT_KLAV);
                Testy.DMUXNastav(0, 0, 0, 0, 2, 0, 0, 3, ModbusPPZ.ADDR.DetekceRozhrani);

                jlink.SetValue("PD", 0, true); // Napeti VCC_DISP_SDA po MUX7 prepinace

                Testy.wait.ms(100);
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("DISP_SDA_1_MAX", "" + d, 2);

                jlink.SetValue("PD", 0, false);
                Testy.wait.ms(100);
                cislotestu = "DISP_SDA_0_MIN";
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("DISP_SDA_0_MAX", "" + d, 2);

                cislotestu = "DISP_SCL_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VCC_D, Tester.MUX5.VSE, Tester.MUX6.VCC_a4, Tester.MUX7.INT_KLAV);
                Testy.DMUXNastav(0, 0, 0, 0, 3, 0, 0, 3, ModbusPPZ.ADDR.DetekceRozhrani);

                jlink.SetValue("PD", 2, true); // Napeti VCC_DISP_SCL po MUX7 prepinace

                Testy.wait.ms(100);
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("DISP_SCL_1_MAX", "" + d, 2);

                jlink.SetValue("PD", 2, false);
                Testy.wait.ms(100);
                cislotestu = "DISP_SCL_0_MIN";
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("DISP_SCL_0_MAX", "" + d, 2);

                cislotestu = "BACKLIT_1_MIN";
                // VypnoutPodsvit is switched on here and not switched back within this method.
                Testy.BINNastav(Tester.BINPIN.VypnoutPodsvit, true, ModbusPPZ.ADDR.DetekceRozhrani);
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VCC, Tester.MUX4.VSE, Tester.MUX5.VSE, Tester.MUX6.VCC_a4, Tester.MUX7.VSE);
                Testy.DMUXNastav(0, 0, 0, 4, 0, 0, 2, 0, ModbusPPZ.ADDR.DetekceRozhrani);

                // PA11 is held high across both backlight readings while PB6 (lite2) or PB10 is
                // toggled, and PA11 is released only after BACKLIT_0 is stored.
                jlink.SetValue("PA", 11, true);
                jlink.SetValue("PB", lite2 ? 6 : 10, true);

                Testy.wait.ms(100);
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("BACKLIT_1_MAX", "" + d, 2);

                jlink.SetValue("PB", lite2 ? 6 : 10, false);
                Testy.wait.ms(100);

                cislotestu = "BACKLIT_0_MIN";
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("BACKLIT_0_MAX", "" + d, 2);
                jlink.SetValue("PA", 11, false);

                // VLCD toggles PA11 directly. It waits 500 ms after the pin goes low, longer than
                // the 100 ms used by the other _0 readings.
                cislotestu = "VLCD_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VCC_D, Tester.MUX5.VSE, Tester.MUX6.VCC_a4, Tester.MUX7.INT_KLAV);
                Testy.DMUXNastav(0, 0, 0, 0, 7, 0, 0, 3, ModbusPPZ.ADDR.DetekceRozhrani);

                jlink.SetValue("PA", 11, true);

                Testy.wait.ms(100);
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("VLCD_1_MAX", "" + d, 2);

                jlink.SetValue("PA", 11, false);
                Testy.wait.ms(500);
                cislotestu = "VLCD_0_MIN";
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("VLCD_0_MAX", "" + d, 2);

                // CIDLOP takes its _1 reading with PA10 low. For _0, MUX7 moves to INT_KLAV_a0 and
                // PA10 goes high, followed by a 150 ms wait.
                cislotestu = "CIDLOP_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VSE, Tester.MUX5.CIDLO, Tester.MUX6.VCC_a4, Tester.MUX7.INT_KLAV);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 2, 0, 7, ModbusPPZ.ADDR.DetekceRozhrani);

                jlink.SetValue("PA", 10, false);

                Testy.wait.ms(100);
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("CIDLOP_1_MAX", "" + d, 2);

                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VSE, Tester.MUX5.CIDLO, Tester.MUX6.VCC_a4, Tester.MUX7.INT_KLAV_a0);
                jlink.SetValue("PA", 10, true);
                Testy.wait.ms(150);
                cislotestu = "CIDLOP_0_MIN";
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("CIDLOP_0_MAX", "" + d, 2);

                // CIDLOT repeats the CIDLOP pattern with the sixth DMUX value 3 instead of 2. It
                // starts by driving PA10 low again because the previous step left it high.
                cislotestu = "CIDLOT_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VSE, Tester.MUX5.CIDLO, Tester.MUX6.VCC_a4, Tester.MUX7.INT_KLAV);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 3, 0, 7, ModbusPPZ.ADDR.DetekceRozhrani);

                jlink.SetValue("PA", 10, false);

                Testy.wait.ms(100);
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("CIDLOT_1_MAX", "" + d, 2);

                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VSE, Tester.MUX5.CIDLO, Tester.MUX6.VCC_a4, Tester.MUX7.INT_KLAV_a0);
                // PA10 is left high after this step, since no later step in this method drives it.
                jlink.SetValue("PA", 10, true);

                Testy.wait.ms(150);
                cislotestu = "CIDLOT_0_MIN";
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("CIDLOT_0_MAX", "" + d, 2);

                // TMR stores a single reading under both keys with no pin driven, so it measures
                // whatever state the earlier steps left.
                cislotestu = "TMR_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VCC, Tester.MUX4.VSE, Tester.MUX5.JAZ, Tester.MUX6.VCC_a4, Tester.MUX7.VSE);
                Testy.DMUXNastav(0, 0, 0, 1, 0, 4, 0, 0, ModbusPPZ.ADDR.DetekceRozhrani);
                Testy.wait.ms(100);
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("TMR_1_MAX", "" + d, 2);

                // LED has only one state: PE7 is driven high for the reading and then released
                // with no second measurement.
                cislotestu = "LED_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VCC, Tester.MUX2.VSE, Tester.MUX3.VSE, Tester.MUX4.VSE, Tester.MUX5.VSE, Tester.MUX6.VCC_a4, Tester.MUX7.VSE);
                Testy.DMUXNastav(0, 3, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.DetekceRozhrani);

                jlink.SetValue("PE", 7, true);

                Testy.wait.ms(100);
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("LED_MAX", "" + d, 2);

                jlink.SetValue("PE", 7, false);

                // ZAP_GSM, SLEEP and PWRKEY share MUX3 VCC routing and differ in the fourth DMUX
                // value (7, 5, 6) and the pin toggled (PF9, PF7, PD9). Each takes a _1 reading
                // with the pin high and a _0 reading after releasing it.
                cislotestu = "ZAP_GSM_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VCC, Tester.MUX4.VSE, Tester.MUX5.VSE, Tester.MUX6.VCC_a4, Tester.MUX7.VSE);
                Testy.DMUXNastav(0, 0, 0, 7, 0, 0, 0, 0, ModbusPPZ.ADDR.DetekceRozhrani);

                jlink.SetValue("PF", 9, true);

                Testy.wait.ms(100);
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("ZAP_GSM_1_MAX", "" + d, 2);

                jlink.SetValue("PF", 9, false);
                Testy.wait.ms(100);

                cislotestu = "ZAP_GSM_0_MIN";
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("ZAP_GSM_0_MAX", "" + d, 2);

                cislotestu = "SLEEP_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VCC, Tester.MUX4.VSE, Tester.MUX5.VSE, Tester.MUX6.VCC_a4, Tester.MUX7.VSE);
                Testy.DMUXNastav(0, 0, 0, 5, 0, 0, 0, 0, ModbusPPZ.ADDR.DetekceRozhrani);

                jlink.SetValue("PF", 7, true);

                Testy.wait.ms(100);
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("SLEEP_1_MAX", "" + d, 2);

                jlink.SetValue("PF", 7, false);
                Testy.wait.ms(100);

                cislotestu = "SLEEP_0_MIN";
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("SLEEP_0_MAX", "" + d, 2);

                cislotestu = "PWRKEY_1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.VSE, Tester.MUX3.VCC, Tester.MUX4.VSE, Tester.MUX5.VSE, Tester.MUX6.VCC_a4, Tester.MUX7.VSE);
                Testy.DMUXNastav(0, 0, 0, 6, 0, 0, 0, 0, ModbusPPZ.ADDR.DetekceRozhrani);

                jlink.SetValue("PD", 9, true);

                Testy.wait.ms(100);
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("PWRKEY_1_MAX", "" + d, 2);

                jlink.SetValue("PD", 9, false);
                Testy.wait.ms(100);

                cislotestu = "PWRKEY_0_MIN";
                Testy.MCti(out d);
                frm.Uloz_do_table(cislotestu, "" + d, 2);
                frm.Uloz_do_table("PWRKEY_0_MAX", "" + d, 2);

                // Both DMUX addresses are disabled, as at JAZ_IN_0. The meter is switched to
                // mux_ubat before PE4 is driven low, so the reading taken after the total 200 ms
                // of waits uses that setting.
                cislotestu = "UBATM_OFF_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DetekceRozhrani, false);
                DMUXEnable(ModbusPPZ.ADDR.MemoryPowerOn, false);
                Testy.MUXNastav(Tester.MUX0.VSE, Tester.MUX1.VSE, Tester.MUX2.UBATM, Tester.MUX3.VSE, Tester.MUX4.VSE, Tester.MUX5.VSE, Tester.MUX6.VCC_a4, Tester.MUX7.VSE);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0, ModbusPPZ.ADDR.DetekceRozhrani);
                Testy.MNastav(Tester.MERVST.mux_ubat, 0);

                Testy.wait.ms(100);

                jlink.SetValue("PE", 4, false);

                Testy.wait.ms(100);
                Testy.MCti(out d);
                // This step stores with a third argument of 1, unlike the 2 used by the other
                // meter readings.
                frm.Uloz_do_table(cislotestu, "" + d, 1);
                frm.Uloz_do_table("UBATM_OFF_MAX", "" + d, 1);
                OdpojSignal();
            }
        }
    }
}
