/*
 * Runs one group of hardware test steps for a module on the tester. Each step sets the tester's
 * MUX and DMUX routing, sets the Z1/Z2 sources with ZNastav and waits. It then measures or talks
 * to the module and stores every result in the frm table under a named test. The steps share the
 * tester's routing, source and binary-output state, so four of the six begin with OdpojSignal and
 * VybijKondyVCC, and all six end with OdpojSignal. EEPROM_RD builds its expected record from the
 * same form fields EEPROM_WR writes, so it reports OK only when the EEPROM holds what a write with
 * the current serial number and board version would store.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Tester;
using ELCOR3MODULY;
using ModbusPPZ;
using USBFLASHPROEFM;



namespace Testovani
{
    internal static partial class Testy
    {
        //############################################################################ ELCOR3 ZONA2 - [ELCOR3] D_VSTUPY Zona2 (094)
        public static partial class elcor3_d_vstupu_zona2_094
        {
            /// <summary>
            /// Calibrates Z2 at 3.3 V through KalibZ0q, then switches VCC on and takes a fixed
            /// sequence of current and voltage readings. Each reading is written twice, under its
            /// _MIN and _MAX names, so both table entries for a quantity always hold the same
            /// value.
            /// </summary>
            static void KALIBZ0P()
            {
                string nazev_testu = "KALIBZ0P_3V3";

                double _mereno_v_mV;

                OdpojSignal();
                VybijKondyVCC(); 
                MUXNastav(MUX0.VSTUP_321_300,  MUX1.NIC,  MUX2.NIC,  MUX3.NIC,  MUX4.NIC,  MUX5.NIC,  MUX6.UPGROUND,  MUX7.NIC);

                DMUXNastav(0,0,0,0, 0,0,0,0, ADDR.MODUL);
                ZNastav(3.3, 0.0);  // Z2 = 3.3V
                MNastav(MERVST.MULTIRANGE, 0);

                // The 500 ms pause separates the routing and source changes above from the start
                // of the calibration.
                wait.ms(500);

                // The value stored for the calibration test is whatever KalibZ0q returns for the
                // 3.3 and 0.2 arguments.
                _mereno_v_mV = KalibZ0q(3.3, 0.2);
                frm.Uloz_do_table(nazev_testu, _mereno_v_mV.ToString(), 2);

                // ZNastav is called again with the same 3.3 V before VCC is switched on, so Z2 is
                // at 3.3 V at power-up whatever the calibration left set.
                ZNastav(3.3, 0.0);  // Z2 = 3.3V
                Zapni_VCC();
                wait.ms(100);

                nazev_testu = "I_VCC_KLID_MIN";
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.NIC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ADDR.MODUL);
                MNastav(MERVST.ER_DC100mA, 0);
                wait.ms(100);
                // The current steps take their value from CekejNaInterval through _mereno_v_mV,
                // while the voltage steps below take a single MCti reading after a fixed delay.
                CekejNaInterval(nazev_testu, out _mereno_v_mV, 1, 100, 5000, 500);
                frm.Uloz_do_table(nazev_testu, _mereno_v_mV.ToString(), 1);
                frm.Uloz_do_table("I_VCC_KLID_MAX", _mereno_v_mV.ToString(), 1);

                nazev_testu = "U_PWDN_OFF_MIN";
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.U_PWDN_OFF, MUX4.NIC, MUX5.NIC, MUX6.UPGROUND, MUX7.NIC);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0, ADDR.MODUL);
                MNastav(MERVST.MULTIRANGE, 0);
                wait.ms(100);
                MCti(out _mereno_v_mV);
                frm.Uloz_do_table(nazev_testu, _mereno_v_mV.ToString(), 2);
                frm.Uloz_do_table("U_PWDN_OFF_MAX", _mereno_v_mV.ToString(), 2);

                nazev_testu = "I_PWDN_MIN";
                MUXNastav(MUX0.VSTUP_322_200, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.NIC);
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0, ADDR.MODUL);
                // OPERACE_TEST_PRISTROJE is set here and not cleared anywhere in this method, so
                // it stays on for the U_PWDN_ON and later readings.
                BINNastav(BINPIN.OPERACE_TEST_PRISTROJE, true, ADDR.MODUL);
                MNastav(MERVST.ER_DC100mA, 0);
                wait.ms(500);
                CekejNaInterval(nazev_testu, out _mereno_v_mV, 1, 100, 5000, 500);
                frm.Uloz_do_table(nazev_testu, _mereno_v_mV.ToString(), 1);
                frm.Uloz_do_table("I_PWDN_MAX", _mereno_v_mV.ToString(), 1);

                nazev_testu = "U_PWDN_ON_MIN";
                MUXNastav(MUX0.VSTUP_322_200, MUX1.NIC, MUX2.NIC, MUX3.U_PWDN_OFF, MUX4.NIC, MUX5.NIC, MUX6.UPGROUND, MUX7.NIC);
                DMUXNastav(2, 0, 0, 1, 0, 0, 3, 0, ADDR.MODUL);
                MNastav(MERVST.MULTIRANGE, 0);
                wait.ms(100);
                MCti(out _mereno_v_mV);
                frm.Uloz_do_table(nazev_testu, _mereno_v_mV.ToString(), 2);
                frm.Uloz_do_table("U_PWDN_ON_MAX", _mereno_v_mV.ToString(), 2);

                nazev_testu = "U_VCC_CPU2_ON_MIN";
                MUXNastav(MUX0.VSTUP_321_300, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.UPGROUND, MUX7.NIC);
                DMUXNastav(3, 0, 0, 0, 0, 0, 3, 0, ADDR.MODUL);
                // VCC_CPU_ON is driven false before the U_VCC_CPU2_ON reading and is not restored
                // within this method.
                BINNastav(BINPIN.VCC_CPU_ON, false, ADDR.MODUL);
                MNastav(MERVST.MULTIRANGE, 0);
                wait.ms(200);
                MCti(out _mereno_v_mV);
                frm.Uloz_do_table(nazev_testu, _mereno_v_mV.ToString(), 2);
                frm.Uloz_do_table("U_VCC_CPU2_ON_MAX", _mereno_v_mV.ToString(), 2);

                nazev_testu = "U_VCC_S0_ON_MIN";
                MUXNastav(MUX0.NIC, MUX1.UZEMNI_VYPINAC, MUX2.U_VCC_S0_ON, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.UPGROUND, MUX7.NIC);
                DMUXNastav(0, 6, 4, 0, 0, 0, 3, 0, ADDR.MODUL);
                MNastav(MERVST.MULTIRANGE, 0);
                wait.ms(100);
                MCti(out _mereno_v_mV);
                frm.Uloz_do_table(nazev_testu, _mereno_v_mV.ToString(), 2);
                frm.Uloz_do_table("U_VCC_S0_ON_MAX", _mereno_v_mV.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Calibrates Z1 at 5 V through KalibZ1q with VSTUP_131_A2 routed on MUX4 and DMUX
            /// group 4 at 5, waiting 1000 ms before calibrating, and stores one result.
            /// </summary>
            private static void KALIBZ1P()
            {
                string nazev_testu = "KALIBZ1P_II_5V0";

                double _mereno_v_mV;

                OdpojSignal();
                VybijKondyVCC();

                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.VSTUP_131_A2, MUX5.NIC, MUX6.UPGROUND, MUX7.NIC);

                DMUXNastav(0, 0, 0, 0, 5, 0, 0, 0, ADDR.MODUL);
                ZNastav(0.0, 5.0);  // Z1 = 5V
                MNastav(MERVST.MULTIRANGE, 0);
                wait.ms(1000);

                _mereno_v_mV = KalibZ1q(5.0, 0.2);
                frm.Uloz_do_table(nazev_testu, _mereno_v_mV.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Pulses JLINK_DISABLE for 3 s and powers the CPU from a 3.6 V source. It then uses
            /// jlink to read pins PC1 and PC2 under two DMUX settings each. Finally it drives PD7,
            /// PA3, PE14, PF12 and PA9 while the tester measures the resulting voltages.
            /// </summary>
            private static void JTAG_IN_OUT()
            {
                double _mereno_v_mV = 0;


                BINNastav(BINPIN.JLINK_DISABLE, true, ADDR.MODUL);
                wait.s(3);
                BINNastav(BINPIN.JLINK_DISABLE, false, ADDR.MODUL);

                // The power-up routing below uses DMUXNastav without an ADDR argument after both
                // DMUX groups are disabled, unlike the measurement steps that pass ADDR.MODUL.
                DMUXEnable(ADDR.MODUL, false);
                DMUXEnable(ADDR.SBERNICE, false);
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.U_VCC_CPU2_ON, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.NIC);
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);
                VybijKondyVCC();
                BINNastav(BINPIN.CPU2_ON, true);
                wait.ms(500);

                // The source is set to 3.6 V before Zapni_VCC_CPU, so the CPU comes up at that
                // level; each stage is followed by a 500 ms pause.
                ZNastav(3.6, 0.0);
                Zapni_VCC_CPU();
                wait.ms(500);


                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.NIC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(100);

                // InitCommands comes before every ReadPin and SetValue call in this method.
                jlink.InitCommands();

                // ReadPin's result is stored in _mereno_v_mV and recorded like an analog reading:
                // first with all routing off, then with UZEMNI_VYPINAC routed and DMUX group 1 at
                // 2.
                _mereno_v_mV = jlink.ReadPin("PC", 1);
                frm.Uloz_do_table("JTAG_LED1_OUT_S0_OFF_PC1", _mereno_v_mV.ToString(), 2);

                MUXNastav(MUX0.NIC, MUX1.UZEMNI_VYPINAC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.NIC);
                DMUXNastav(0, 2, 0, 0, 0, 0, 0, 0, ADDR.MODUL);

                _mereno_v_mV = jlink.ReadPin("PC", 1);
                frm.Uloz_do_table("JTAG_LED1_OUT_S0_ON_PC1", _mereno_v_mV.ToString(), 2);

                // PC2 is first read under the group-1 setting 2 left from the PC1 step, then again
                // with setting 3, giving its S0_OFF and S0_ON entries.
                _mereno_v_mV = jlink.ReadPin("PC", 2);
                frm.Uloz_do_table("JTAG_LED2_OUT_S0_OFF_PC2", _mereno_v_mV.ToString(), 2);

                MUXNastav(MUX0.NIC, MUX1.UZEMNI_VYPINAC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.NIC);
                DMUXNastav(0, 3, 0, 0, 0, 0, 0, 0, ADDR.MODUL);

                _mereno_v_mV = jlink.ReadPin("PC", 2);
                frm.Uloz_do_table("JTAG_LED2_OUT_S0_ON_PC2", _mereno_v_mV.ToString(), 2);


                // LEDka CPU
                jlink.SetValue("PD", 7, false);
                MUXNastav(MUX0.NIC, MUX1.VSTUP_391_A5, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.UPGROUND, MUX7.NIC);
                DMUXNastav(0, 5, 0, 0, 0, 0, 0, 0, ADDR.MODUL);
                MNastav(MERVST.MULTIRANGE, 0);
                wait.ms(100);
                // For PD7, driven false above, CekejNaInterval supplies the _OFF reading; after
                // PD7 is driven true, one MCti reading fills both _ON entries.
                CekejNaInterval("JTAG_LED1_ON_S0_OFF_PD7_MIN", out _mereno_v_mV, 3, 100, 2000);
                frm.Uloz_do_table("JTAG_LED1_ON_S0_OFF_PD7_MIN", _mereno_v_mV.ToString(), 2);
                frm.Uloz_do_table("JTAG_LED1_ON_S0_OFF_PD7_MAX", _mereno_v_mV.ToString(), 2);
                jlink.SetValue("PD", 7, true);
                MUXNastav(MUX0.NIC, MUX1.VSTUP_391_A5, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.UPGROUND, MUX7.NIC);
                DMUXNastav(0, 5, 0, 0, 0, 0, 0, 0, ADDR.MODUL);
                MNastav(MERVST.MULTIRANGE, 0);
                wait.ms(100);
                MCti(out _mereno_v_mV);
                frm.Uloz_do_table("JTAG_LED1_ON_S0_ON_PD7_MIN", _mereno_v_mV.ToString(), 2);
                frm.Uloz_do_table("JTAG_LED1_ON_S0_ON_PD7_MAX", _mereno_v_mV.ToString(), 2);


                // LEDka Dialog
                jlink.SetValue("PA", 3, false);
                MUXNastav(MUX0.NIC, MUX1.VSTUP_391_A5, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.UPGROUND, MUX7.NIC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ADDR.MODUL);
                MNastav(MERVST.MULTIRANGE, 0);
                wait.ms(100);
                // PA3 is measured in the same order as PD7, but with DMUX group 1 at 0 instead of
                // 5 and with 2 instead of 3 as the argument after the out parameter.
                CekejNaInterval("JTAG_LED2_ON_S0_OFF_PA3_MIN", out _mereno_v_mV, 2, 100, 2000);
                frm.Uloz_do_table("JTAG_LED2_ON_S0_OFF_PA3_MIN", _mereno_v_mV.ToString(), 2);
                frm.Uloz_do_table("JTAG_LED2_ON_S0_OFF_PA3_MAX", _mereno_v_mV.ToString(), 2);
                jlink.SetValue("PA", 3, true);
                MUXNastav(MUX0.NIC, MUX1.VSTUP_391_A5, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.UPGROUND, MUX7.NIC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ADDR.MODUL);
                MNastav(MERVST.MULTIRANGE, 0);
                wait.ms(100);
                MCti(out _mereno_v_mV);
                frm.Uloz_do_table("JTAG_LED2_ON_S0_ON_PA3_MIN", _mereno_v_mV.ToString(), 2);
                frm.Uloz_do_table("JTAG_LED2_ON_S0_ON_PA3_MAX", _mereno_v_mV.ToString(), 2);

                // CEKANI
                jlink.SetValue("PE", 14, true);
                MUXNastav(MUX0.NIC, MUX1.VSTUP_391_A5, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.UPGROUND, MUX7.NIC);
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0, ADDR.MODUL);
                MNastav(MERVST.MULTIRANGE, 0);
                wait.ms(100);
                // PE14 is driven true for the _OFF reading and false for the _ON reading, the
                // reverse of PD7 and PA3.
                CekejNaInterval("JTAG_Q12_OFF_PE14_MIN", out _mereno_v_mV, 3, 100, 2000);
                frm.Uloz_do_table("JTAG_Q12_OFF_PE14_MIN", _mereno_v_mV.ToString(), 2);
                frm.Uloz_do_table("JTAG_Q12_OFF_PE14_MAX", _mereno_v_mV.ToString(), 2);
                // ON 
                jlink.SetValue("PE", 14, false);
                MUXNastav(MUX0.NIC, MUX1.VSTUP_391_A5, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.UPGROUND, MUX7.NIC);
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0, ADDR.MODUL);
                MNastav(MERVST.MULTIRANGE, 0);
                wait.ms(100);
                MCti(out _mereno_v_mV);
                frm.Uloz_do_table("JTAG_Q12_ON_PE14_MIN", _mereno_v_mV.ToString(), 2);
                frm.Uloz_do_table("JTAG_Q12_ON_PE14_MAX", _mereno_v_mV.ToString(), 2);


                // U_PREP
                jlink.SetValue("PF", 12, false);
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.VSTUP_351_A3, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.UPGROUND, MUX7.NIC);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0, ADDR.MODUL);
                MNastav(MERVST.MULTIRANGE, 0);
                wait.ms(100);
                // PF12 follows the PD7 order, false for _OFF and true for _ON, and is measured
                // through VSTUP_351_A3 on MUX2 with DMUX group 2 at 1.
                CekejNaInterval("JTAG_Q9_OFF_PF12_MIN", out _mereno_v_mV, 3, 100, 2000);
                frm.Uloz_do_table("JTAG_Q9_OFF_PF12_MIN", _mereno_v_mV.ToString(), 2);
                frm.Uloz_do_table("JTAG_Q9_OFF_PF12_MAX", _mereno_v_mV.ToString(), 2);
                // ON 
                jlink.SetValue("PF", 12, true);
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.VSTUP_351_A3, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.UPGROUND, MUX7.NIC);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0, ADDR.MODUL);
                MNastav(MERVST.MULTIRANGE, 0);
                wait.ms(100);
                MCti(out _mereno_v_mV);
                frm.Uloz_do_table("JTAG_Q9_ON_PF12_MIN", _mereno_v_mV.ToString(), 2);
                frm.Uloz_do_table("JTAG_Q9_ON_PF12_MAX", _mereno_v_mV.ToString(), 2);
                // PA9 is only driven true and read once through VSTUP_321_300 with DMUX group 0 at
                // 4; the same value fills both its entries.
                jlink.SetValue("PA", 9, true);
                MUXNastav(MUX0.VSTUP_321_300, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.UPGROUND, MUX7.NIC);
                DMUXNastav(4, 0, 0, 0, 0, 0, 0, 0, ADDR.MODUL);
                MNastav(MERVST.MULTIRANGE, 0);
                wait.ms(100);
                MCti(out _mereno_v_mV);
                frm.Uloz_do_table("JTAG_U_LED6_PA9_MIN", _mereno_v_mV.ToString(), 2);
                frm.Uloz_do_table("JTAG_U_LED6_PA9_MAX", _mereno_v_mV.ToString(), 2);


                OdpojSignal();
            }

            /// <summary>
            /// Generates a module-info image file, powers the CPU with the same sequence as
            /// JTAG_IN_OUT, then programs the EFM32GG330F1024 through USBFlashProEFM and starts it.
            /// </summary>
            private static void PROG_CPU()
            {
                string nazev_testu = "PROG_LOADER";  // nazev testu, ktery se uklada do protokolu

                // The image goes to module_flash.bin in the application's startup folder and is
                // deleted after programming.
                string module_flash_path =  Application.StartupPath + "\\module_flash.bin";
                Modul _mm = new Modul(Modul.TYP_MODULE_INFO.EXT2_Module);
                // The += adds the board version to whatever value fac_IdHwDps already holds in the
                // new EXT2_Module Modul, rather than replacing it.
                _mm.EXT2Const.fac_IdHwDps += HeliosVER_DPS();  // nacteni aktualni HW verze DPS z hlavniho formulare
                // Convert.ToUInt32 throws if txtVyrC does not hold a whole number in UInt32 range,
                // which ends the step before anything is switched or programmed.
                _mm.EXT2Const.fac_VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);  // doplneni vyrobniho cisla
                _mm.SaveToFile(module_flash_path);  // vytvoreni vystupniho souboru programovatelneho do Flash pameti


                BINNastav(BINPIN.JLINK_DISABLE, true, ADDR.MODUL);
                wait.s(3);
                BINNastav(BINPIN.JLINK_DISABLE, false, ADDR.MODUL);

                DMUXEnable(ADDR.MODUL, false);
                DMUXEnable(ADDR.SBERNICE, false);


                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.U_VCC_CPU2_ON, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.NIC);
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);
                VybijKondyVCC();
                BINNastav(BINPIN.CPU2_ON, true);
                wait.ms(500);

                ZNastav(3.6, 0.0);
                Zapni_VCC_CPU();
                wait.ms(500);



                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.NIC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(100);


                // [4] Spusteni nahrani bootloaderu a aplikace

                
                USBFlashProEFM.Inic("EFM32GG330F1024", true);
                // After the erase, the loader and application images are written from GetPath
                // locations under the startup folder. The module image then goes to the address
                // from _mm.GetFlashAddr(), and only after that are BootDisable and Run called.
                USBFlashProEFM.ErasePages();
                USBFlashProEFM.Prog_file_s32(Application.StartupPath + GetPath("PROG_LOADER"));
                USBFlashProEFM.Prog_file_s32(Application.StartupPath + GetPath("PROG_SW")); 
                USBFlashProEFM.Prog_file(module_flash_path, _mm.GetFlashAddr());
                USBFlashProEFM.BootDisable();
                USBFlashProEFM.Run();

                // The 3 s pause after Run comes before the temporary file is deleted and the
                // results are recorded.
                wait.ms(3000);

                File.Delete(module_flash_path);  // vymazani vytvoreneho souboru



                
                // Both table entries take the same USBFlashProEFM.OK() value, so PROG_LOADER and
                // PROG_SW pass or fail together.
                frm.Uloz_do_table(nazev_testu, USBFlashProEFM.OK());
                frm.Uloz_do_table("PROG_SW", USBFlashProEFM.OK());



 
                OdpojSignal();
            }

            /// <summary>
            /// Powers the module with Z1 and Z2 at 3.3 V and VCC_PWDN and
            /// ZAPNUTI_SPLNOVACIHO_NAPETI on. It then serializes a PWR4Digi_Module info record
            /// carrying the serial number and board version and writes it over I2C at
            /// EEPROM_ADDR_T_MODULE_INFO.
            /// </summary>
            private static void EEPROM_WR()
            {
                string nazev_testu = "EEPROM_PWR4_MOD_94_WR";  // nazev testu, ktery se uklada do protokolu

                var moduleInfo = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.PWR4Digi_Module);
                byte[] moduleInfoArr = new byte[moduleInfo.moduleInfo.GetStructSize()];

                OdpojSignal();
                VybijKondyVCC(); 

                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.DOSAZENO_VCC_PWDN_3V3, MUX3.NEPRIPOJENO_AVCC_PWDN_3V3, MUX4.NIC, MUX5.NIC, MUX6.DOSAZENO_AGND, MUX7.NIC);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0, ADDR.MODUL);
                ZNastav(3.3, 3.3);  // Z2 = 3.3V, Z1 = 3.3V

                Zapni_VCC_PWDN();
                BINNastav(BINPIN.ZAPNUTI_SPLNOVACIHO_NAPETI, true, ADDR.MODUL);
                wait.ms(1000);

                // PCBver is assigned here rather than added to as in PROG_CPU. A serial number
                // that is not a valid UInt32 throws here, after power-up but before the I2C write.
                moduleInfo.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                moduleInfo.moduleInfo.PCBver = HeliosVER_DPS();  // nacteni aktualni HW verze DPS z hlavniho formulare

                moduleInfoArr = moduleInfo.moduleInfo.Serialize();

                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, moduleInfoArr, 4);

                // "OK" is recorded whenever ZapisI2C returns; the stored content is compared only
                // in EEPROM_RD.
                frm.Uloz_do_table(nazev_testu, "OK");

                OdpojSignal();
            }

            /// <summary>
            /// Powers the module as EEPROM_WR does, reads the module-info record back over I2C and
            /// compares it with a record built from the current form values.
            /// </summary>
            private static void EEPROM_RD()
            {
                string nazev_testu = "EEPROM_PWR4_MOD_94_RD";  // nazev testu, ktery se uklada do protokolu

                var moduleInfo = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.PWR4Digi_Module);
                var moduleInfo_OLD = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.PWR4Digi_Module); // Promena pouze pro porovnani co je v Eepromce
                // The buffer is sized to one serialized record, and the read below requests
                // exactly that many bytes, so Deserialize gets a full record.
                byte[] moduleInfoArr = new byte[moduleInfo_OLD.moduleInfo.GetStructSize()];

                OdpojSignal();
                VybijKondyVCC(); 

                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.DOSAZENO_VCC_PWDN_3V3, MUX3.NEPRIPOJENO_AVCC_PWDN_3V3, MUX4.NIC, MUX5.NIC, MUX6.DOSAZENO_AGND, MUX7.NIC);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0, ADDR.MODUL);  
                ZNastav(3.3, 3.3);  // Z2 = 3.3V, Z1 = 3.3V

                Zapni_VCC_PWDN();
                BINNastav(BINPIN.ZAPNUTI_SPLNOVACIHO_NAPETI, true, ADDR.MODUL);
                wait.ms(1000);

                // The expected record is filled exactly as EEPROM_WR fills it. A board written
                // with another serial number, or with a board version that has changed since
                // writing, therefore yields "ERR".
                moduleInfo.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                moduleInfo.moduleInfo.PCBver = HeliosVER_DPS();  // nacteni aktualni HW verze DPS z hlavniho formulare

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref moduleInfoArr, moduleInfo_OLD.moduleInfo.GetStructSize(), 4);  // pri cteni to musi byt platny VCC a Z1 do svorkovnice
                moduleInfo_OLD.moduleInfo.Deserialize(moduleInfoArr);


                // IsEqual compares the expected record with the one deserialized from the EEPROM,
                // and its result picks "OK" or "ERR" for the table.
                frm.Uloz_do_table(nazev_testu, moduleInfo.IsEqual(moduleInfo_OLD) ? "OK" : "ERR");

                OdpojSignal();
            }
        }
    }    
}
