/*
 * Runs test steps for one board type on a tester. Each step sets the switch matrix (MUXNastav,
 * DMUXNastav), binary pins (BINNastav), two supply values (ZNastav) and the meter mode (MNastav),
 * waits for the board to settle, then takes readings and stores them through frm.Uloz_do_table.
 * Each step ends with OdpojSignal, which returns the tester to its idle setup. The EEPROM steps
 * build a WRITE_M24C01 from the serial number typed in frm.txtVyrC and from HeliosVER_DPS, then
 * either write its blocks over I2C at the fixed offsets in the static fields or read them back and
 * compare. KONT_VYR_CISLA throws when the stored serial number differs from the typed one, instead
 * of only recording ERR.
 */
using System;
using System.Windows.Forms;
using System.Data.OleDb;

using Telves.Comms.Core.Enums;

using Ciselniky;
using Tester;
using EEPROM;

namespace Testovani
{
    static partial class Testy
    {   
        public static partial class elcor3_d_baterie_modemu_HB_03U_19Ah
        {

            /// <summary>
            /// Device address passed to every CteniI2C and ZapisI2C call in this class.
            /// </summary>
            private static byte EEPROM_I2C_address = 0xA0;
            /// <summary>
            /// Byte offsets of the four EEPROM blocks. Their spacing leaves 0x38 (56) bytes for
            /// module info, 0x10 (16) for battery and 8 for battery duration. A block whose
            /// serialized size outgrows its gap would, if written contiguously, reach the next
            /// block's offset.
            /// </summary>
            private static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;												//Module Info
            private static byte EEPROM_ADDR_T_BATT = 0x38;																//Battery
            private static byte EEPROM_ADDR_T_BATT_DURATION = 0x48;														//Battery_duration
            private static byte EEPROM_ADDR_T_BATT_CONST = 0x50;															//Battery_const
            
            
            #region Pomocné testy
            /// <summary>
            /// Idle setup used at the end of each step (KONT_VYR_CISLA skips it when it throws):
            /// all BIN pins cleared, both ZNastav values zero, every MUX off except MUX6, which
            /// stays on A, and every DMUX at 0. The 200 ms wait lets the next step start from a
            /// settled state.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0x0000);							//Všechny signály z BIN odpojeny.
                ZNastav(0, 0);									//Zátěž 0, proud na analogové zátěži je vypnut
                MUXNastav(MUX0.off, MUX1.off, MUX2.off, MUX3.off, MUX4.off, MUX5.off, MUX6.A, MUX7.off);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);			//Nastav všechny multiplexory DMUX na hodnotu 0 (všechny odpojeny)	 
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }
            #endregion

            #region elcor3_d_baterie_modemu

            /// <summary>
            /// Reads only the module info block and compares its serialNo with the typed serial
            /// number. The result is stored as OK or ERR under this method's name before Stav is
            /// asked about it.
            /// </summary>
            private static void KONT_VYR_CISLA()
            {
                //Pro potřeby programování PIC je omezen vstup do testovacího procesu zápisem výrobního čísla do EEPROM
                //Pokud není v chipu EEPROM nic zapsáno nebo je zapsáno jiné výrobní číslo než jaké je vyobrazeno na etiketě na DPS, pak test skončí testem KONT_VYR_CISLA.
                //Jsou mezi nimi porovnáno pokud se neshodují jsou proces zastaven.
                
                string testName = System.Reflection.MethodBase.GetCurrentMethod().Name;				//získání názvu funkce pro logging
                // Only moduleInfo of this object is used here: its struct size sets how many bytes
                // are read, and Deserialize fills it from those bytes.
                var writeEEPROM = new WRITE_M24C01(TYP_MODULE_INFO.ROT_BAT_DATA_THERM);				//obsahuje všechny struktury EEPROM (T1 - T7)
                byte[] buff = new byte[writeEEPROM.moduleInfo.GetStructSize()];						//T1 obsahuje výrobní číslo a další informace o modulu + TEST FAIL
                                
                // Same switch, pin and supply setup as the BAT_ EEPROM steps: REPROG on, UMCOD not
                // set.
                MUXNastav(MUX0.off, MUX1.off, MUX2.A, MUX3.B, MUX4.off, MUX5.off, MUX6.B, MUX7.off);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                BINNastav(BINPIN.REPROG, true);
                ZNastav(0, 3.6);								//0V na výstup modemu + co nejvyší napětí na programovatelných zdrojích (ale nemělo by překročit 3.7V z důvodu samotného startu modemu)
                wait.ms(500);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref buff, buff.Length, 4);			//čtení z I2C EEPROM (připojeno k I2C linkám PIC a LM75)
                // After Deserialize, serialNo holds the stored number. The typed text is parsed
                // with Convert.ToUInt32, which throws FormatException for non-numeric text and
                // OverflowException above 4294967295, so a bad entry ends the step before any
                // result is stored. Example: stored 1234 and typed 1234 gives OK; typed 1235 gives
                // ERR and the exception below.
                writeEEPROM.moduleInfo.Deserialize(buff);

                //teď uložím, že jsem opravdu testoval výrobní číslo, které je uloženo v EEPROM. V opačném případě dalo by se namířit na jakýkoliv modul a ihned začít testovat bez zadání aktuálního výrobního čísla.
                frm.Uloz_do_table(testName, ((writeEEPROM.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text)) ? "OK" : "ERR"));

                //Pokud se výrobní čísla neshodují, test končí.
                if (!Stav(testName)) throw new Exception("Špatně zapsané výrobní číslo");

                // Reached only when the serial numbers matched.
                OdpojSignal();
            }
            
            /// <summary>
            /// Checks the EEPROM content. writeEEPROM1 is the expected image, built the way the
            /// write steps build theirs, and writeEEPROM2 receives the four blocks read back.
            /// IsEqual between the two decides OK or ERR.
            /// </summary>
            private static void EEPROM_RD_HB_03_19Ah()
            {
                string testName = System.Reflection.MethodBase.GetCurrentMethod().Name;				//získání názvu funkce pro logging

                var writeEEPROM1 = new WRITE_M24C01(TYP_MODULE_INFO.ROT_BAT_DATA_THERM);				//obsahuje všechny struktury EEPROM (T1 - T7)
                var writeEEPROM2 = new WRITE_M24C01(TYP_MODULE_INFO.ROT_BAT_DATA_THERM);
                // buff starts at the module info size. It is passed by ref to each read, with that
                // block's own struct size as the count.
                byte[] buff = new byte[writeEEPROM2.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.off, MUX1.off, MUX2.A, MUX3.B, MUX4.off, MUX5.off, MUX6.B, MUX7.off);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                BINNastav(BINPIN.REPROG, true);
                BINNastav(BINPIN.UMCOD, true);
                // Unlike the BAT_ EEPROM steps, this one sets UMCOD and ZNastav(3, 3). Its 1000 ms
                // wait is twice the 500 ms used by the write step with the same setup.
                ZNastav(3, 3);
                wait.ms(1000);

                //T1
                writeEEPROM1.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);																//společná data
                // PCBver comes from HeliosVER_DPS at test time, so the expected image matches only
                // if that returns the same value it gave when the EEPROM was written.
                writeEEPROM1.moduleInfo.PCBver = HeliosVER_DPS();
                
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref buff,writeEEPROM2.moduleInfo.GetStructSize(), 4);						//čtení z I2C EEPROM (připojeno k I2C linkám PIC a LM75)
                writeEEPROM2.moduleInfo.Deserialize(buff);
                
                //T2
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, ref buff, writeEEPROM2.battery.GetStructSize(), 4);						//čtení z I2C EEPROM (připojeno k I2C linkám PIC a LM75)
                writeEEPROM2.battery.Deserialize(buff);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, ref buff, writeEEPROM2.batteryDuration.GetStructSize(), 4);						//čtení z I2C EEPROM (připojeno k I2C linkám PIC a LM75)
                writeEEPROM2.batteryDuration.Deserialize(buff);
                
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, ref buff, writeEEPROM2.batteryConst.GetStructSize(), 4);						//čtení z I2C EEPROM (připojeno k I2C linkám PIC a LM75)
                writeEEPROM2.batteryConst.Deserialize(buff);

                // Parts of writeEEPROM2 not filled by the four reads keep what the constructor
                // gave them, as in writeEEPROM1, so only the blocks read here can differ.
                frm.Uloz_do_table(testName, writeEEPROM1.IsEqual(writeEEPROM2) ? "OK" : "ERR");
                OdpojSignal();
            }

            /// <summary>
            /// Writes the expected image: the serial number from frm.txtVyrC and PCBver in module
            /// info, plus the battery, battery duration and battery constant blocks as the
            /// constructor leaves them.
            /// </summary>
            private static void EEPROM_WR_HB_03_19Ah()
            {
                string testName = System.Reflection.MethodBase.GetCurrentMethod().Name;				//získání názvu funkce pro logging

                var writeEEPROM1 = new WRITE_M24C01(TYP_MODULE_INFO.ROT_BAT_DATA_THERM);				//obsahuje všechny struktury EEPROM (T1 - T7)
                byte[] buff = new byte[writeEEPROM1.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.off, MUX1.off, MUX2.A, MUX3.B, MUX4.off, MUX5.off, MUX6.B, MUX7.off);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                BINNastav(BINPIN.REPROG, true);
                BINNastav(BINPIN.UMCOD, true);
                ZNastav(3, 3);
                wait.ms(500);

                //T1
                writeEEPROM1.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);																//společná data
                writeEEPROM1.moduleInfo.PCBver = HeliosVER_DPS();

                // Each Serialize result replaces buff and is written at its block's offset. The
                // trailing 4 is the same value every CteniI2C and ZapisI2C call in this class
                // passes.
                buff = writeEEPROM1.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, buff, 4);							//zapisuji blok 4B

                //T2
                buff = writeEEPROM1.battery.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, buff, 4);

                buff = writeEEPROM1.batteryDuration.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, buff, 4);

                buff = writeEEPROM1.batteryConst.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, buff, 4);

                // OK is stored without reading anything back. A bad write shows up only when
                // EEPROM_RD_HB_03_19Ah or BAT_EEPROM_RD_HB_03_19Ah compares the content.
                frm.Uloz_do_table(testName, "OK");
                OdpojSignal();
            }

            /// <summary>
            /// Same four writes as EEPROM_WR_HB_03_19Ah, but under the setup of KONT_VYR_CISLA:
            /// ZNastav(0, 3.6) and REPROG without UMCOD.
            /// </summary>
            private static void BAT_EEPROM_WR_HB_03_19Ah()
            {
                string testName = System.Reflection.MethodBase.GetCurrentMethod().Name;				//získání názvu funkce pro logging

                var writeEEPROM1 = new WRITE_M24C01(TYP_MODULE_INFO.ROT_BAT_DATA_THERM);				//obsahuje všechny struktury EEPROM (T1 - T7)
                byte[] buff = new byte[writeEEPROM1.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.off, MUX1.off, MUX2.A, MUX3.B, MUX4.off, MUX5.off, MUX6.B, MUX7.off);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                BINNastav(BINPIN.REPROG, true);
                ZNastav(0, 3.6);							 //0V na výstup modemu + co nejvyší napětí na programovatelných zdrojích (ale nemělo by překročit 3.7V z důvodu samotného startu modemu)
                wait.ms(500);

                //T1
                writeEEPROM1.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);													//společná data
                writeEEPROM1.moduleInfo.PCBver = HeliosVER_DPS();

                buff = writeEEPROM1.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, buff, 4);						//zapisuji blok 4B

                //T2
                buff = writeEEPROM1.battery.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, buff, 4);

                buff = writeEEPROM1.batteryDuration.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, buff, 4);

                buff = writeEEPROM1.batteryConst.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, buff, 4);

                frm.Uloz_do_table(testName, "OK");
                OdpojSignal();
            }

            /// <summary>
            /// Read-back check matching EEPROM_RD_HB_03_19Ah, but under the ZNastav(0, 3.6) setup
            /// without UMCOD that BAT_EEPROM_WR_HB_03_19Ah uses.
            /// </summary>
            private static void BAT_EEPROM_RD_HB_03_19Ah()
            {
                string testName = System.Reflection.MethodBase.GetCurrentMethod().Name;				//získání názvu funkce pro logging

                var writeEEPROM1 = new WRITE_M24C01(TYP_MODULE_INFO.ROT_BAT_DATA_THERM);				//obsahuje všechny struktury EEPROM (T1 - T7)
                var writeEEPROM2 = new WRITE_M24C01(TYP_MODULE_INFO.ROT_BAT_DATA_THERM);
                byte[] buff = new byte[writeEEPROM2.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.off, MUX1.off, MUX2.A, MUX3.B, MUX4.off, MUX5.off, MUX6.B, MUX7.off);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                BINNastav(BINPIN.REPROG, true);
                ZNastav(0, 3.6);								//0V na výstup modemu + co nejvyší napětí na programovatelných zdrojích (ale nemělo by překročit 3.7V z důvodu samotného startu modemu)
                wait.ms(500);

                //T1
                writeEEPROM1.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);																//společná data
                writeEEPROM1.moduleInfo.PCBver = HeliosVER_DPS();
                
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref buff, writeEEPROM2.moduleInfo.GetStructSize(), 4);						//čtení z I2C EEPROM (připojeno k I2C linkám PIC a LM75)
                writeEEPROM2.moduleInfo.Deserialize(buff);
                
                //T2
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, ref buff, writeEEPROM2.battery.GetStructSize(), 4);				//čtení z I2C EEPROM (připojeno k I2C linkám PIC a LM75)
                writeEEPROM2.battery.Deserialize(buff);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, ref buff, writeEEPROM2.batteryDuration.GetStructSize(), 4);		//čtení z I2C EEPROM (připojeno k I2C linkám PIC a LM75)
                writeEEPROM2.batteryDuration.Deserialize(buff);
                
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, ref buff, writeEEPROM2.batteryConst.GetStructSize(), 4);				//čtení z I2C EEPROM (připojeno k I2C linkám PIC a LM75)
                writeEEPROM2.batteryConst.Deserialize(buff);

                frm.Uloz_do_table(testName, writeEEPROM1.IsEqual(writeEEPROM2) ? "OK" : "ERR");
                OdpojSignal();
            }

            /// <summary>
            /// Takes one reading with PIN10 on after a 2000 ms settle and keeps it as Imax. It then
            /// moves the meter to further points: R3 and F1 are stored as readings divided by Imax,
            /// Q1 as read, and Q3 with its sign inverted.
            /// </summary>
            private static void I_VYST_360_MIN()
            {
                string testName = System.Reflection.MethodBase.GetCurrentMethod().Name;				//získání názvu funkce pro logging
                MUXNastav(MUX0.off, MUX1.off, MUX2.off, MUX3.off, MUX4.off, MUX5.off, MUX6.off, MUX7.off);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(3.6, 0);
                BINNastav(BINPIN.REPROG, true);
                BINNastav(BINPIN.UMCOD, true);
                MNastav(MERVST.FILTR_S_KAL, 0);
                BINNastav(BINPIN.PIN10, true);
                wait.ms(2000);

                double val;
                MCti(out val);
                // Imax is the divisor for the R3 and F1 ratios below. If it reads 0, the double
                // division gives infinity or NaN rather than an exception.
                var Imax = val;
                frm.Uloz_do_table(testName, val.ToString(), 1);
                frm.Uloz_do_table("I_VYST_360_MAX", val.ToString(), 1);

                // testName is reused from here on as the name under which each further reading is
                // stored.
                testName = "R3_MIN";
                MUXNastav(MUX0.I_prop_A, MUX1.off, MUX2.off, MUX3.off, MUX4.off, MUX5.off, MUX6.A, MUX7.off);
                DMUXNastav(7, 0, 0, 0, 0, 0, 2, 0);
                MNastav(MERVST.FILTR_REZ, 0);
                wait.ms(100);
                MCti(out val);
                // Example: a reading of 0.36 with Imax 1.2 stores 0.3 under R3_MIN and R3_MAX.
                val = val / Imax;

                frm.Uloz_do_table(testName, val.ToString(), 1);
                frm.Uloz_do_table("R3_MAX", val.ToString(), 1);

                testName = "F1_MIN";
                MUXNastav(MUX0.off, MUX1.off, MUX2.off, MUX3.I_prop_B, MUX4.off, MUX5.off, MUX6.A, MUX7.off);
                DMUXNastav(0, 0, 0, 3, 0, 0, 3, 0);
                MNastav(MERVST.FILTR_REZ, 0);
                wait.ms(100);
                MCti(out val);
                // Same ratio as R3, taken on the MUX3 I_prop_B point with DMUX channels 3 and 3.
                val = val / Imax;

                frm.Uloz_do_table(testName, val.ToString(), 1);
                frm.Uloz_do_table("F1_MAX", val.ToString(), 1);

                testName = "Q1_MIN";
                // Q1 is stored as read, with no division by Imax, and the meter switches to
                // FILTR_U_KAL.
                MUXNastav(MUX0.U_off_A, MUX1.off, MUX2.off, MUX3.off, MUX4.off, MUX5.off, MUX6.U_out_B, MUX7.off);
                DMUXNastav(7, 0, 0, 0, 0, 0, 4, 0);
                MNastav(MERVST.FILTR_U_KAL, 0);
                wait.ms(100);
                MCti(out val);
                frm.Uloz_do_table(testName, val.ToString(), 1);
                frm.Uloz_do_table("Q1_MAX", val.ToString(), 1);

                testName = "Q3_MIN";
                MUXNastav(MUX0.U_off_A, MUX1.off, MUX2.off, MUX3.U_on_B, MUX4.off, MUX5.off, MUX6.off, MUX7.off);
                DMUXNastav(4, 0, 0, 3, 0, 0, 0, 0);
                MNastav(MERVST.FILTR_U_KAL, 0);
                wait.ms(100);
                MCti(out val);
                // The sign is inverted before storing, so a reading of -0.25 is stored as 0.25
                // under Q3_MIN and Q3_MAX.
                val = -val; 
                frm.Uloz_do_table(testName, val.ToString(), 1);
                frm.Uloz_do_table("Q3_MAX", val.ToString(), 1);
                OdpojSignal();
            }
            /// <summary>
            /// Powers the board with the first supply value at 3.6 and REPROG and UMCOD on, then
            /// waits 500 ms. Only after that are the meter and PIN11 set, and a single reading is
            /// taken after another 1000 ms.
            /// </summary>
            private static void I_ZKRAT_3V6_MIN()
            {
                string testName = System.Reflection.MethodBase.GetCurrentMethod().Name;				//získání názvu funkce pro logging
                MUXNastav(MUX0.off, MUX1.off, MUX2.off, MUX3.off, MUX4.off, MUX5.off, MUX6.off, MUX7.off);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(3.6, 0);
                BINNastav(BINPIN.REPROG, true);
                BINNastav(BINPIN.UMCOD, true);
                wait.ms(500);

                MNastav(MERVST.FILTR_S_KAL, 0);
                BINNastav(BINPIN.PIN11, true);

                wait.ms(1000);

                double val;
                MCti(out val);
                frm.Uloz_do_table(testName, val.ToString(), 1);
                frm.Uloz_do_table("I_ZKRAT_3V6_MAX", val.ToString(), 1);
                OdpojSignal();
            }
            
            /// <summary>
            /// Sets both supply values to 3.6. The reading comes from CekejNaInterval with this
            /// step's name and the arguments 1, 100, 5000 and 500, rather than from a single MCti
            /// call.
            /// </summary>
            private static void IKL_3V6_MIN()
            {
                string testName = System.Reflection.MethodBase.GetCurrentMethod().Name;				//získání názvu funkce pro logging
                MUXNastav(MUX0.off, MUX1.off, MUX2.off, MUX3.off, MUX4.off, MUX5.off, MUX6.off, MUX7.off);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.REPROG, true);
                BINNastav(BINPIN.UMCOD, true);
                MNastav(MERVST.FILTR_S_KAL, 0);
                wait.ms(100);
                double actVal;
                CekejNaInterval(testName, out actVal, 1, 100, 5000, 500);					//Testuji IKL při VBAT=3.6V.
                frm.Uloz_do_table(testName, actVal.ToString(), 1);
                frm.Uloz_do_table("IKL_3V6_MAX", actVal.ToString(), 1);
                OdpojSignal();
            }
            
            /// <summary>
            /// Stores the value returned by KalibZ0q(3, 0.2) with the first supply at 3. It then
            /// raises the supply to 3.6 and reads three points that differ only in the first DMUX
            /// channel: 0 for VBAT, 1 for UBAT and 6 for the EEPROM voltage.
            /// </summary>
            private static void KALIBZ0P_3V()
            {

                string testName = System.Reflection.MethodBase.GetCurrentMethod().Name;				//získání názvu funkce pro logging

                MUXNastav(MUX0.off, MUX1.off, MUX2.off, MUX3.off, MUX4.G, MUX5.off, MUX6.A, MUX7.off);
                DMUXNastav(0, 0, 0, 0, 7, 0, 0, 0);
                ZNastav(3, 0);
                BINNastav(BINPIN.REPROG, true);
                BINNastav(BINPIN.UMCOD, true);
                MNastav(MERVST.FILTR_REZ, 0);
                wait.ms(1000);

                double val = KalibZ0q(3, 0.2);
                // KALIBZ0P_3V is the one value in this class stored under a single name instead of
                // a _MIN and _MAX pair.
                frm.Uloz_do_table("KALIBZ0P_3V", val.ToString(), 2);


                ZNastav(3.6, 0);														//nutné pro posouzení VBAT 3V6
                testName = "VBAT_3V6_MIN";

                // The MUX setting stays the same for all three readings; the first DMUXNastav
                // argument alone picks the point. None of the three has a wait after the supply
                // change.
                MUXNastav(MUX0.I_prop_A, MUX1.off, MUX2.off, MUX3.off, MUX4.off, MUX5.off, MUX6.A, MUX7.off);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.FILTR_REZ, 0);
                MCti(out val);
                frm.Uloz_do_table(testName, val.ToString(), 2);
                frm.Uloz_do_table("VBAT_3V6_MAX", val.ToString(), 2);

                testName = "UBAT_3V6_MIN";
                MUXNastav(MUX0.I_prop_A, MUX1.off, MUX2.off, MUX3.off, MUX4.off, MUX5.off, MUX6.A, MUX7.off);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.FILTR_REZ, 0);
                MCti(out val);
                frm.Uloz_do_table(testName, val.ToString(), 2);
                frm.Uloz_do_table("UBAT_3V6_MAX", val.ToString(), 2);

                //EEPROM
                testName = "EEPROM_U_MIN";
                MUXNastav(MUX0.I_prop_A, MUX1.off, MUX2.off, MUX3.off, MUX4.off, MUX5.off, MUX6.A, MUX7.off);
                DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.FILTR_REZ, 0);
                MCti(out val);
                frm.Uloz_do_table(testName, val.ToString(), 2);
                frm.Uloz_do_table("EEPROM_U_MAX", val.ToString(), 2);
                OdpojSignal();
            }
            
            /// <summary>
            /// Sets no supply and clears every BIN pin, so it runs with ZNastav as last set, which
            /// after OdpojSignal is (0, 0). The value comes from CtiPrumer(out val, 100, 500) with
            /// the meter in R_shunt mode, using the same MUX0 and MUX3 routing as Q3 in
            /// I_VYST_360_MIN.
            /// </summary>
            private static void R14_10K_MIN()
            {
                string testName = System.Reflection.MethodBase.GetCurrentMethod().Name;				//získání názvu funkce pro logging

                MUXNastav(MUX0.U_off_A, MUX1.off, MUX2.off, MUX3.U_on_B, MUX4.off, MUX5.off, MUX6.off, MUX7.off);
                DMUXNastav(1, 0, 0, 3, 0, 0, 0, 0);
                BINNastav(0x0000);
                MNastav(MERVST.R_shunt, 0);
                wait.ms(100);
                double val;
                CtiPrumer(out val, 100, 500);
                frm.Uloz_do_table(testName, val.ToString(), 1);
                frm.Uloz_do_table("R14_10K_MAX", val.ToString(), 1);
                OdpojSignal();
            }
            
            /// <summary>
            /// Reads in three phases, each after a 2000 ms wait: supply 3, supply 2.5, then supply
            /// 3 again. The same MUX and DMUX routing is kept throughout, so only the supply
            /// changes between the readings.
            /// </summary>
            private static void U_COMP_OFF_MIN()
            {
                string testName = System.Reflection.MethodBase.GetCurrentMethod().Name;				//získání názvu funkce pro logging
                MUXNastav(MUX0.I_prop_A, MUX1.off, MUX2.off, MUX3.off, MUX4.off, MUX5.off, MUX6.A, MUX7.off);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(3, 0);
                BINNastav(BINPIN.REPROG, true);
                BINNastav(BINPIN.UMCOD, true);
                MNastav(MERVST.FILTR_REZ, 0);
                wait.ms(2000);

                double actVal;

                //1
                MCti(out actVal);
                // First phase: one MCti reading at supply 3.
                frm.Uloz_do_table(testName, actVal.ToString(), 2);						//1.reference
                frm.Uloz_do_table("U_COMP_OFF_MAX", actVal.ToString(), 2);

                //2
                testName = "U_COMP_ON_MIN";
                ZNastav(2.5, 0);
                MNastav(MERVST.FILTR_REZ, 0);
                wait.ms(2000);

                // Second phase: the value comes from CekejNaInterval under U_COMP_ON_MIN rather
                // than from one MCti call.
                CekejNaInterval(testName, out actVal, 1, 100, 5000, 300);
                frm.Uloz_do_table(testName, actVal.ToString(), 1); //2.reference
                frm.Uloz_do_table("U_COMP_ON_MAX", actVal.ToString(), 1);

                //3
                testName = "U_COMP_OFF2_MIN";
                // Third phase repeats the first phase's supply and meter settings after the 2.5
                // phase, and stores its reading under separate U_COMP_OFF2 names.
                ZNastav(3, 0);
                MNastav(MERVST.FILTR_REZ, 0);
                wait.ms(2000);
                MCti(out actVal);
                frm.Uloz_do_table(testName, actVal.ToString(), 2); //3.reference
                frm.Uloz_do_table("U_COMP_OFF2_MAX", actVal.ToString(), 2);

                OdpojSignal();
            }
                       
            /// <summary>
            /// Powers the board at 3.6 with REPROG and UMCOD on, then sets PIN1 after 500 ms. After
            /// setting the meter and waiting 1000 ms, it sets PIN10 directly before the single MCti
            /// reading.
            /// </summary>
            private static void U_D1_R_MIN()
            {
                string testName = System.Reflection.MethodBase.GetCurrentMethod().Name;				//získání názvu funkce pro logging

                MUXNastav(MUX0.off, MUX1.off, MUX2.I_on_A, MUX3.off, MUX4.U_off_B, MUX5.off, MUX6.off, MUX7.off);
                DMUXNastav(0, 0, 0, 0, 7, 0, 0, 0);
                ZNastav(3.6, 0);
                BINNastav(BINPIN.REPROG, true);
                BINNastav(BINPIN.UMCOD, true);
                wait.ms(500);

                BINNastav(BINPIN.PIN1, true);

                MNastav(MERVST.FILTR_S_KAL, 0);
                wait.ms(1000);

                BINNastav(BINPIN.PIN10, true);
                double actVal;
                MCti(out actVal);
                frm.Uloz_do_table(testName, actVal.ToString(), 1);
                frm.Uloz_do_table("U_D1_R_MAX", actVal.ToString(), 1);
                OdpojSignal();
            }
                        
            /// <summary>
            /// With both ZNastav values at 0 and only REPROG set, reads VBAT and UBAT at the same
            /// points as KALIBZ0P_3V (first DMUX channel 0, then 1). It then reads UZAT with PIN10
            /// on, and finally the D1 point routed like U_D1_R.
            /// </summary>
            private static void BAT_VBAT_MIN()
            {
                string testName = System.Reflection.MethodBase.GetCurrentMethod().Name;				//získání názvu funkce pro logging
                
                MUXNastav(MUX0.I_prop_A, MUX1.off, MUX2.off, MUX3.off, MUX4.off, MUX5.off, MUX6.A, MUX7.off);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(0, 0);
                BINNastav(BINPIN.REPROG, true);

                MNastav(MERVST.FILTR_REZ, 0);
                wait.ms(1000);

                double actVal;
                MCti(out actVal);
                // Pairs with VBAT_3V6 from KALIBZ0P_3V, which reads the same point with the first
                // supply at 3.6.
                frm.Uloz_do_table(testName, actVal.ToString(), 2);
                frm.Uloz_do_table("BAT_VBAT_MAX", actVal.ToString(), 2);

                // UBAT BAT
                testName = "BAT_UBAT_MIN";
                MUXNastav(MUX0.I_prop_A, MUX1.off, MUX2.off, MUX3.off, MUX4.off, MUX5.off, MUX6.A, MUX7.off);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.FILTR_REZ, 0);
                wait.ms(100);
                MCti(out actVal);
                frm.Uloz_do_table(testName, actVal.ToString(), 2);
                frm.Uloz_do_table("BAT_UBAT_MAX", actVal.ToString(), 2);

                // UZAT
                testName = "BAT_UZAT_MIN";
                // UZAT goes through MUX6.U_zat_B with MUX7 on A and DMUX channel 3 on the seventh
                // multiplexer.
                MUXNastav(MUX0.off, MUX1.off, MUX2.off, MUX3.off, MUX4.off, MUX5.off, MUX6.U_zat_B, MUX7.A);
                DMUXNastav(0, 0, 0, 0, 0, 0, 3, 0);
                BINNastav(BINPIN.PIN10, true);
                MNastav(MERVST.FILTR_REZ, 0);
                // ZNastav(0, 0) repeats the value already set at the start of this step.
                ZNastav(0, 0);
                wait.ms(500);
                MCti(out actVal);
                frm.Uloz_do_table(testName, actVal.ToString(), 2);
                frm.Uloz_do_table("BAT_UZAT_MAX", actVal.ToString(), 2);

                // PIN10 is on only for the UZAT reading. It is cleared here, so the D1 reading
                // below runs without it.
                BINNastav(BINPIN.PIN10, false);

                // Q1 BAT
                testName = "BAT_U_D1_R_MIN";

                // Same DMUX and MUX4 setting as U_D1_R, but MUX2 is U_on_A instead of I_on_A and
                // the meter uses FILTR_U_KAL instead of FILTR_S_KAL.
                MUXNastav(MUX0.off, MUX1.off, MUX2.U_on_A, MUX3.off, MUX4.U_off_B, MUX5.off, MUX6.off, MUX7.off);
                DMUXNastav(0, 0, 0, 0, 7, 0, 0, 0);
                MNastav(MERVST.FILTR_U_KAL, 0);
                wait.ms(100);

                MCti(out actVal);
                frm.Uloz_do_table(testName, actVal.ToString(), 1);
                frm.Uloz_do_table("BAT_U_D1_R_MAX", actVal.ToString(), 1);
                OdpojSignal();
            }

            #endregion

        }
    }
}
