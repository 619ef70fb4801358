/*
 * Runs the electrical and EEPROM checks for one board under test as private static test steps of a
 * nested partial class. Each step drives the fixture in a fixed order: it sets the two ZNastav
 * levels, switches BINNastav outputs, routes signals with MUXNastav and DMUXNastav, picks a meter
 * mode with MNastav, waits, then reads a value with MCti or CekejNaInterval. Every reading is
 * written to the form's table through frm.Uloz_do_table under a row name. Within a step, later
 * measurements inherit the routing, supply and output states left by earlier ones, so the order of
 * calls matters. Each step that runs to its end finishes with OdpojSignal.
 */
using System;
using System.Windows.Forms;
using Telves.Comms.Core.Enums;
using Ciselniky;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcorLite_d_LTE_NB_QUECTEL
        {
            /// <summary>
            /// Steps the first ZNastav level down from 3.6 to 2.8 and 2.4, then back up to 2.9, and
            /// writes four reading pairs (U_MODEM, U_TP18, U_COMP_ON, U_COMP_OFF), each taken at
            /// the level in force at that moment.
            /// </summary>
            static void U_MODEM_MIN() //36V
            {
                string sName = "U_MODEM_MIN";
                // Start at 3.6; the second level stays 0 for the whole step.
                ZNastav(3.6, 0);
                BINNastav(BINPIN.pwr_DPS_EN, true); //BIN1-DPS_PWR_EN: ON
                BINNastav(BINPIN.pwr_VCC_ON, true); //BIN2-V_PWR_ON: ON
                wait.ms(100);
                MUXNastav(MUX0.connOFF, MUX1.V_MOD_BAT, MUX2.connOFF, MUX3.TP28, MUX4.connOFF, MUX5.connOFF, MUX6.TP17_TP22, MUX7.connOFF); //2-VMOD_BAT
                DMUXNastav(0, 3, 0, 7, 0, 0, 0, 0); //multimetr: U_MOD_BAT
                // The board is held at 3.6 for 5 s before the level drops to 2.8, so the first
                // reading is never taken straight after power-up.
                wait.ms(5000);
                ZNastav(2.8, 0);
                MUXNastav(MUX0.connOFF, MUX1.V_MOD_BAT, MUX2.connOFF, MUX3.TP28, MUX4.connOFF, MUX5.connOFF, MUX6.TP17_TP22, MUX7.connOFF); //2-VMOD_BAT
                DMUXNastav(0, 3, 0, 7, 0, 0, 0, 0); //multimetr: U_MOD_BAT
                MNastav(MERVST.DCV, 0);
                wait.ms(100);
                double fU_MODEM;
                // fU_MODEM is reused for all four readings; each value is stored before the next
                // read overwrites it.
                MCti(out fU_MODEM);
                // The one reading is written under both the _MIN and _MAX row names, so both rows
                // of the pair hold the same value. double.ToString() with no format uses the
                // current culture, so the decimal separator follows the machine's settings.
                frm.Uloz_do_table(sName, fU_MODEM.ToString(), 2);
                frm.Uloz_do_table("U_MODEM_MAX", fU_MODEM.ToString(), 2);

                sName = "U_TP18_MIN";
                // Only MUX3 and MUX4 change here (TP28 off, TP18 on); the level is still 2.8, so
                // U_TP18 is read at that level.
                MUXNastav(MUX0.connOFF, MUX1.V_MOD_BAT, MUX2.connOFF, MUX3.connOFF, MUX4.TP18, MUX5.connOFF, MUX6.TP17_TP22, MUX7.connOFF); //3-vstup z testpointu TP18 (STAT_LED)
                DMUXNastav(0, 3, 0, 0, 0, 0, 0, 0); //multimetr: U_MOD_BAT
                MNastav(MERVST.DCV, 0);
                wait.ms(100);
                MCti(out fU_MODEM);
                frm.Uloz_do_table(sName, fU_MODEM.ToString(), 2);
                frm.Uloz_do_table("U_TP18_MAX", fU_MODEM.ToString(), 2);

                sName = "U_COMP_ON_MIN";
                MUXNastav(MUX0.connOFF, MUX1.V_MOD_BAT, MUX2.connOFF, MUX3.TP28, MUX4.connOFF, MUX5.connOFF, MUX6.TP17_TP22, MUX7.connOFF); //2-VMOD_BAT + 3-vstup z testpointu TP28 (zapojen multimetr v ose TP28 a UREG33) //nastaveni musi byt na jine hodnote nez je nasleduji, kvuli spravne funkci releove matice
                DMUXNastav(0, 3, 0, 7, 0, 0, 0, 0); //multimetr: U_MOD_BAT
                // The level drops to 2.4 only after the routing is set, which keeps the order the
                // comment above asks for.
                ZNastav(2.4, 0);
                MNastav(MERVST.DCV, 0);
                wait.ms(100);
                // CekejNaInterval receives the row name and fills fU_MODEM instead of a single
                // MCti read; its result is stored the same way.
                CekejNaInterval(sName, out fU_MODEM, 1, 100, 3000, 200);
                frm.Uloz_do_table(sName, fU_MODEM.ToString(), 2);
                frm.Uloz_do_table("U_COMP_ON_MAX", fU_MODEM.ToString(), 2);

                sName = "U_COMP_OFF_MIN";
                // The level goes back up to 2.9 on the TP28 route left from the previous block,
                // and the read follows a 1000 ms wait rather than 100 ms.
                ZNastav(2.9, 0);
                MNastav(MERVST.DCV, 0);
                wait.ms(1000);
                MCti(out fU_MODEM);
                frm.Uloz_do_table(sName, fU_MODEM.ToString(), 2);
                frm.Uloz_do_table("U_COMP_OFF_MAX", fU_MODEM.ToString(), 2);

                // MUX1 moves from V_MOD_BAT to V_PWR, and the fixture is held for 2 s before the
                // signals are disconnected.
                MUXNastav(MUX0.connOFF, MUX1.V_PWR, MUX2.connOFF, MUX3.TP28, MUX4.connOFF, MUX5.connOFF, MUX6.TP17_TP22, MUX7.connOFF); //2-VMOD_BAT
                DMUXNastav(0, 3, 0, 7, 0, 0, 0, 0); //multimetr: U_MOD_BAT
                wait.ms(2000);
                OdpojSignal();
            }


            /// <summary>
            /// Takes one reading with both ZNastav levels at 0 and only DPS_EN and I_LIMIT1
            /// switched on. It then stops the sequence if either stored row fails.
            /// </summary>
            static void U_SUPERKAP_MIN() //to by reset (modem 1,8V)
            {
                string sName = "U_SUPERKAP_MIN";
                MUXNastav(MUX0.V_PWR, MUX1.connOFF, MUX2.TP28, MUX3.connOFF, MUX4.connOFF, MUX5.connOFF, MUX6.TP17_TP22, MUX7.connOFF);
                DMUXNastav(3, 0, 7, 0, 0, 0, 0, 0); //7-multimetr nemeri
                ZNastav(0, 0);
                BINNastav(BINPIN.pwr_DPS_EN, true); //BIN1-DPS_PWR_EN: ON
                BINNastav(BINPIN.pwr_I_LIMIT1, true); //BIN4-I_LIMIT1: on
                MNastav(MERVST.DCV, 0);
                wait.ms(1000);
                double fU_SUPERKAP;
                // A single MCti read after a 1 s wait; no retry or interval wait is used here.
                MCti(out fU_SUPERKAP);

                frm.Uloz_do_table(sName, fU_SUPERKAP.ToString(), 2);
                frm.Uloz_do_table("U_SUPERKAP_MAX", fU_SUPERKAP.ToString(), 2);
                OdpojSignal();
                // Stav is asked about the two rows just written. OdpojSignal has already run, so
                // the routing is released before the exception leaves this method and any later
                // step. If both checks pass, the method returns normally.
                if ((!Stav("U_SUPERKAP_MIN")) || (!Stav("U_SUPERKAP_MAX"))) throw new Exception("Nelze pokračovat v měření");
            }


            /// <summary>
            /// Writes three reading pairs (D6, U_R53_R56, D7) from the same ZARIZENI_BAT route. D6
            /// is taken with pwr_ON set, and D7 with pwr_INIC set.
            /// </summary>
            static void D6_MIN() //to by reset (modem 3/3,6V)
            {
                string sName = "D6_MIN";
                MUXNastav(MUX0.TP17_TP22, MUX1.connOFF, MUX2.connOFF, MUX3.connOFF, MUX4.ZARIZENI_BAT, MUX5.connOFF, MUX6.connOFF, MUX7.connOFF); //4-napajeci napeti modulu BAT (nadruzene pres odpor)
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0); //dmux1-vstup z Zarizeni[BAT]
                ZNastav(3.6, 0);
                BINNastav(BINPIN.pwr_DPS_EN, true); //BIN1-DPS_PWR_EN: ON
                // pwr_ON goes on 100 ms before I_LIMIT1, and the reading follows 500 ms after
                // I_LIMIT1.
                BINNastav(BINPIN.pwr_ON, true); //BIN5-V_MOD_PWR_ON: ON
                wait.ms(100);
                BINNastav(BINPIN.pwr_I_LIMIT1, true); //BIN4-I_LIMIT1: on
                MNastav(MERVST.DCV, 0);
                wait.ms(500);
                double dD6;
                MCti(out dD6);
                // D6 and D7 rows are stored with 1 as the last argument, while the other rows in
                // this file use 2.
                frm.Uloz_do_table(sName, dD6.ToString(), 1);
                frm.Uloz_do_table("D6_MAX", dD6.ToString(), 1);

                sName = "U_R53_R56_MIN"; //test PT_GSM
                // pwr_ON and I_LIMIT1 are still on from the D6 block when this route is read.
                MUXNastav(MUX0.connOFF, MUX1.connOFF, MUX2.V_MOD_PWR, MUX3.connOFF, MUX4.TP18, MUX5.connOFF, MUX6.connOFF, MUX7.connOFF);
                DMUXNastav(0, 0, 7, 0, 1, 0, 0, 0); //dmux1-vstup z Zarizeni[BAT]
                MNastav(MERVST.DCV, 0);
                wait.ms(100);
                double fU_AC_DET_N;
                MCti(out fU_AC_DET_N);
                frm.Uloz_do_table(sName, fU_AC_DET_N.ToString(), 2);
                frm.Uloz_do_table("U_R53_R56_MAX", fU_AC_DET_N.ToString(), 2);

                // Both outputs are switched off before the D7 block, so D7 is read with pwr_INIC
                // instead of pwr_ON, and with I_LIMIT1 switched on afresh.
                BINNastav(BINPIN.pwr_ON, false); //BIN5-V_MOD_PWR_ON: OFF                   
                BINNastav(BINPIN.pwr_I_LIMIT1, false); //BIN4-I_LIMIT1: off

                sName = "D7_MIN";
                MUXNastav(MUX0.TP17_TP22, MUX1.connOFF, MUX2.connOFF, MUX3.connOFF, MUX4.ZARIZENI_BAT, MUX5.connOFF, MUX6.connOFF, MUX7.connOFF); //4-napajeci napeti modulu BAT (nadruzene pres odpor)
                DMUXNastav(7, 0, 0, 0, 1, 0, 0, 0); //dmux1-vstup z Zarizeni[BAT]
                BINNastav(BINPIN.pwr_INIC, true);
                wait.ms(100);
                BINNastav(BINPIN.pwr_I_LIMIT1, true); //BIN4-I_LIMIT1: on
                MNastav(MERVST.DCV, 0);
                wait.ms(500);
                // dD6 is reused to hold the D7 reading.
                MCti(out dD6);
                frm.Uloz_do_table(sName, dD6.ToString(), 1);
                frm.Uloz_do_table("D7_MAX", dD6.ToString(), 1);
                OdpojSignal();
            }

            /// <summary>
            /// Reads the module-info block over I2C and compares it with an expected block. The
            /// expected block is built from the module-type defaults plus the serial number and PCB
            /// version, and the row gets OK or ERR.
            /// </summary>
            static void EEPROM_A_CELL_DOUBLE_RD()
            {
                string sName = "EEPROM_A_CELL_DOUBLE_RD";

                // ee holds the expected contents and eer the contents read back; both start from
                // the same module-type constructor.
                EEPROM.WRITE_M24C01 ee = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MI_DE_LTE_NB1_BC95);
                EEPROM.WRITE_M24C01 eer = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MI_DE_LTE_NB1_BC95);
                // The buffer is sized from the struct size, so the I2C read length matches what
                // Deserialize parses.
                byte[] abEEP = new byte[eer.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.connOFF, MUX1.connOFF, MUX2.RS485_DXP_DXN, MUX3.RS485_DXP_DXN, MUX4.connOFF, MUX5.connOFF, MUX6.RS485_DXP_DXN, MUX7.connOFF); //2-USBA_DPLUS //3-USBA ...//6-UART_1A_LINE ...
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0); //osciloskop-CLK_I2C; multimetr-RX_I2C //UART_A_Rx ... //UART_1A_Tx ... UART_1A_Rx
                ZNastav(3.6, 3.6); //2-VPWR; 4-VMOD_BAT
                BINNastav(BINPIN.pwr_DPS_EN, true); //BIN1-DPS_PWR_EN: ON
                BINNastav(BINPIN.pwr_VCC_ON, true); //BIN2-V_PWR_ON: ON
                BINNastav(BINPIN.pwr_MOD_BAT_ON, true);
                // The I2C read is only issued after the supply switches are on and a 1 s wait.
                wait.ms(1000);

                // abEEP is filled by reference from EEPROM_I2C_BATT_address at offset
                // EEPROM_ADDR_T_MODULE_INFO.
                CteniI2C(EEPROM_I2C_BATT_address, EEPROM_ADDR_T_MODULE_INFO, ref abEEP, abEEP.Length, 4);

                eer.moduleInfo.Deserialize(abEEP);
                // Convert.ToUInt32 throws FormatException on non-numeric text and
                // OverflowException on negative or too-large values. In that case no row is
                // written and OdpojSignal is not reached.
                ee.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                ee.moduleInfo.PCBver = HeliosVER_DPS();

                // Apart from serialNo and PCBver, ee keeps its constructor values, so those fields
                // must also match the EEPROM for OK.
                frm.Uloz_do_table(sName, ee.IsEqual(eer) ? "OK" : "ERR");

                OdpojSignal();
            }

            /// <summary>
            /// Same sequence as the step above, but with the MI_GS module type and the modem EEPROM
            /// address.
            /// </summary>
            static void EEPROM_LTE_NB1_BC95_RD()
            {
                string sName = "EEPROM_LTE_NB1_BC95_RD";

                EEPROM.WRITE_M24C01 ee = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MI_GS_LTE_NB1_BC95);
                EEPROM.WRITE_M24C01 eer = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MI_GS_LTE_NB1_BC95);
                byte[] abEEP = new byte[eer.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.connOFF, MUX1.connOFF, MUX2.RS485_DXP_DXN, MUX3.RS485_DXP_DXN, MUX4.connOFF, MUX5.connOFF, MUX6.RS485_DXP_DXN, MUX7.connOFF); //2-USBA_DPLUS //3-USBA ...//6-UART_1A_LINE ...
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0); //osciloskop-CLK_I2C; multimetr-RX_I2C //UART_A_Rx ... //UART_1A_Tx ... UART_1A_Rx
                ZNastav(3.6, 3.6); //2-VPWR; 4-VMOD_BAT
                BINNastav(BINPIN.pwr_DPS_EN, true); //BIN1-DPS_PWR_EN: ON
                BINNastav(BINPIN.pwr_VCC_ON, true); //BIN2-V_PWR_ON: ON
                BINNastav(BINPIN.pwr_MOD_BAT_ON, true);
                wait.ms(1000);

                // The only hardware difference from the step above is the I2C device address.
                CteniI2C(EEPROM_I2C_MODEM_address, EEPROM_ADDR_T_MODULE_INFO, ref abEEP, abEEP.Length, 4);

                eer.moduleInfo.Deserialize(abEEP);
                ee.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                ee.moduleInfo.PCBver = HeliosVER_DPS();

                frm.Uloz_do_table(sName, ee.IsEqual(eer) ? "OK" : "ERR");
                OdpojSignal();
            }

            /// <summary>
            /// Writes five pairs: module supply idle, supply with misia_TpO_NET on, current with it
            /// on, a reading over TP23_TP26, and a current after a two-stage reroute.
            /// </summary>
            static void U_NAP_MODEM_MIN()
            {
                string sName = "U_NAP_MODEM_MIN";
                // The first route leaves MUX1 off during power-up; V_MOD_BAT is added after 500
                // ms.
                MUXNastav(MUX0.connOFF, MUX1.connOFF, MUX2.connOFF, MUX3.TP28, MUX4.connOFF, MUX5.connOFF, MUX6.TP17_TP22, MUX7.connOFF); //2-VMOD_BAT  //testPoint
                DMUXNastav(0, 0, 0, 7, 0, 0, 0, 0); //multimetr: U_MOD_BAT
                ZNastav(3.6, 0); //2-VPWR
                BINNastav(BINPIN.pwr_DPS_EN, true); //BIN1-DPS_PWR_EN: ON
                BINNastav(BINPIN.pwr_VCC_ON, true); //BIN2-V_PWR_ON: ON
                wait.ms(500);
                MUXNastav(MUX0.connOFF, MUX1.V_MOD_BAT, MUX2.connOFF, MUX3.TP28, MUX4.connOFF, MUX5.connOFF, MUX6.TP17_TP22, MUX7.connOFF); //2-VMOD_BAT
                DMUXNastav(0, 3, 0, 7, 0, 0, 0, 0); //multimetr: U_MOD_BAT
                MNastav(MERVST.DCV, 0);
                wait.ms(1000);
                double fU_MODU;
                MCti(out fU_MODU);
                frm.Uloz_do_table(sName, fU_MODU.ToString(), 2);
                frm.Uloz_do_table("U_NAP_MODEM_MAX", fU_MODU.ToString(), 2);

                sName = "U_NAP_MODEM_ZAT_MIN";
                // misia_TpO_NET stays on for every later block in this method.
                BINNastav(BINPIN.misia_TpO_NET, true); //BIN8-TpO_NET: ON
                wait.ms(200);
                MUXNastav(MUX0.connOFF, MUX1.V_MOD_BAT, MUX2.connOFF, MUX3.TP28, MUX4.connOFF, MUX5.V_MOD_SIG, MUX6.TP17_TP22, MUX7.connOFF); //2-VMOD_BAT  //testPoint //5-V_MOD_SIG
                DMUXNastav(0, 3, 0, 7, 0, 1, 0, 0); //multimetr: U_MOD_BAT //V_MOD_SIG
                MNastav(MERVST.DCV, 0);
                wait.ms(1000);
                MCti(out fU_MODU);
                frm.Uloz_do_table(sName, fU_MODU.ToString(), 2);
                frm.Uloz_do_table("U_NAP_MODEM_ZAT_MAX", fU_MODU.ToString(), 2);

                sName = "I_MODEM_ZAT_MIN";
                // The route is unchanged; only the meter mode switches to DCA, so fU_MODU holds a
                // current here.
                MNastav(MERVST.DCA, 0);
                wait.ms(100);
                CekejNaInterval(sName, out fU_MODU, 2, 100, 5000, 0);
                frm.Uloz_do_table(sName, fU_MODU.ToString(), 2);
                frm.Uloz_do_table("I_MODEM_ZAT_MAX", fU_MODU.ToString(), 2);

                sName = "U_TRANZISTORY_MIN";
                // MUX0 (V_MOD_PWR) and MUX6 (TP23_TP26) are added, and the meter goes back to DCV.
                MUXNastav(MUX0.V_MOD_PWR, MUX1.V_MOD_BAT, MUX2.connOFF, MUX3.connOFF, MUX4.connOFF, MUX5.V_MOD_SIG, MUX6.TP23_TP26, MUX7.connOFF); //0-V_MOD_PWR; 1-VMOD_BAT; 5-V_MOD_SIG; 6-TP23_TP26
                DMUXNastav(6, 3, 0, 0, 0, 1, 4, 0); //7-V_MOD_PWR; 4-U_MOD_BAT; 5-U_MOD_SIG;
                MNastav(MERVST.DCV, 0);
                wait.ms(1000);
                MCti(out fU_MODU);
                frm.Uloz_do_table(sName, fU_MODU.ToString(), 2);
                frm.Uloz_do_table("U_TRANZISTORY_MAX", fU_MODU.ToString(), 2);

                sName = "I_MODEM_ZKRAT_MIN";
                // First stage: MUX5 is off for 1 s before V_MOD_SIG is routed back with DMUX
                // channel 6 instead of 1.
                MUXNastav(MUX0.V_MOD_PWR, MUX1.V_MOD_BAT, MUX2.connOFF, MUX3.connOFF, MUX4.connOFF, MUX5.connOFF, MUX6.TP23_TP26, MUX7.connOFF); //0-V_MOD_PWR; 1-VMOD_BAT; 5-V_MOD_SIG; 6-TP23_TP26
                DMUXNastav(6, 3, 0, 0, 0, 0, 4, 0); //7-V_MOD_PWR; 4-U_MOD_BAT; 5-U_MOD_SIG;
                wait.ms(1000);
                MUXNastav(MUX0.V_MOD_PWR, MUX1.V_MOD_BAT, MUX2.connOFF, MUX3.connOFF, MUX4.connOFF, MUX5.V_MOD_SIG, MUX6.TP23_TP26, MUX7.connOFF); //0-V_MOD_PWR; 1-VMOD_BAT; 5-V_MOD_SIG; 6-TP23_TP26
                DMUXNastav(6, 3, 0, 0, 0, 6, 4, 0); //7-V_MOD_PWR; 4-U_MOD_BAT; 5-U_MOD_SIG;
                MNastav(MERVST.DCA, 0);
                wait.ms(500);
                // The current after the two-stage reroute is taken through CekejNaInterval in DCA
                // mode.
                CekejNaInterval(sName, out fU_MODU, 2, 100, 5000, 0);
                frm.Uloz_do_table(sName, fU_MODU.ToString(), 2);
                frm.Uloz_do_table("I_MODEM_ZKRAT_MAX", fU_MODU.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Reads TP17_TP22 with V_MOD_BAT routed, then pulses DTR, reads TP100 through
            /// CekejNaInterval, and finally reads the current in DCA mode.
            /// </summary>
            static void U_TP100_ON_1_MIN() //Power Up #1-Slow
            {
                string sName = "U_TP100_ON_1_MIN";
                MUXNastav(MUX0.TP17_TP22, MUX1.connOFF, MUX2.connOFF, MUX3.connOFF, MUX4.connOFF, MUX5.connOFF, MUX6.TP17_TP22, MUX7.connOFF); //0-TP17_TP22
                DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0); //multimetr: TP17-DCV | r6
                // The two levels are 3.6 and 4.5.
                ZNastav(3.6, 4.5); //2-VPWR
                BINNastav(BINPIN.pwr_DPS_EN, true); //BIN1-DPS_PWR_EN: ON
                BINNastav(BINPIN.pwr_VCC_ON, true); //BIN2-V_PWR_ON: ON
                wait.ms(500);
                MUXNastav(MUX0.TP17_TP22, MUX1.V_MOD_BAT, MUX2.connOFF, MUX3.connOFF, MUX4.connOFF, MUX5.connOFF, MUX6.TP17_TP22, MUX7.connOFF); //0-TP17_TP22 //1-VMOD_BAT
                DMUXNastav(6, 3, 0, 0, 0, 0, 0, 0); //multimetr: TP17-DCV | r6 //TP18
                MNastav(MERVST.DCV, 0);
                wait.ms(1000);
                double fU_MODU;
                MCti(out fU_MODU);
                frm.Uloz_do_table(sName, fU_MODU.ToString(), 2);
                frm.Uloz_do_table("U_TP100_ON_1_MAX", fU_MODU.ToString(), 2);

                sName = "U_TP100_OFF_1_MIN";
                MUXNastav(MUX0.TP17_TP22, MUX1.V_MOD_BAT, MUX2.connOFF, MUX3.connOFF, MUX4.TP100, MUX5.connOFF, MUX6.TP17_TP22, MUX7.connOFF); //0-TP17_TP22 //4-TP100
                DMUXNastav(6, 3, 0, 0, 2, 0, 0, 0); //multimetr: TP17-DCV | r6 //TP18
                wait.ms(100);
                // DTR is held on for 10 ms and then released; the meter mode is set only after the
                // pulse.
                BINNastav(BINPIN.misio_DTR, true); //BIN11-DTR
                wait.ms(10);
                BINNastav(BINPIN.misio_DTR, false); //BIN11-DTR
                MNastav(MERVST.DCV, 0);
                wait.ms(1000);
                // This reading starts 1000 ms after the pulse.
                CekejNaInterval(sName, out fU_MODU, 2, 100, 5000, 200); //pocka na pripadnou zmenu napeti behem X sec //testpoint TP100 
                frm.Uloz_do_table(sName, fU_MODU.ToString(), 2);
                frm.Uloz_do_table("U_TP100_OFF_1_MAX", fU_MODU.ToString(), 2);

                sName = "I_OMEZ_1_MIN";
                // The current is read on the TP100 route left from the previous block.
                MNastav(MERVST.DCA, 0);
                wait.ms(100);
                CekejNaInterval(sName, out fU_MODU, 2, 100, 5000, 0);
                frm.Uloz_do_table(sName, fU_MODU.ToString(), 2);
                frm.Uloz_do_table("I_OMEZ_1_MAX", fU_MODU.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Same sequence and timings as U_TP100_ON_1_MIN; it differs only in the DMUX channel
            /// on TP100 and the _2 row names.
            /// </summary>
            static void U_TP100_ON_2_MIN() //Power Down #2
            {
                string sName = "U_TP100_ON_2_MIN";
                MUXNastav(MUX0.TP17_TP22, MUX1.connOFF, MUX2.connOFF, MUX3.connOFF, MUX4.connOFF, MUX5.connOFF, MUX6.TP17_TP22, MUX7.connOFF); //0-TP17_TP22
                DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0); //multimetr: TP17-DCV | r6
                ZNastav(3.6, 4.5); //2-VPWR
                BINNastav(BINPIN.pwr_DPS_EN, true); //BIN1-DPS_PWR_EN: ON
                BINNastav(BINPIN.pwr_VCC_ON, true); //BIN2-V_PWR_ON: ON
                wait.ms(500);
                MUXNastav(MUX0.TP17_TP22, MUX1.V_MOD_BAT, MUX2.connOFF, MUX3.connOFF, MUX4.connOFF, MUX5.connOFF, MUX6.TP17_TP22, MUX7.connOFF); //0-TP17_TP22 //1-VMOD_BAT
                DMUXNastav(6, 3, 0, 0, 0, 0, 0, 0); //multimetr: TP17-DCV | r6 //TP18
                MNastav(MERVST.DCV, 0);
                wait.ms(1000);
                double fU_MODU;
                MCti(out fU_MODU);
                frm.Uloz_do_table(sName, fU_MODU.ToString(), 2);
                frm.Uloz_do_table("U_TP100_ON_2_MAX", fU_MODU.ToString(), 2);

                sName = "U_TP100_OFF_2_MIN";
                MUXNastav(MUX0.TP17_TP22, MUX1.V_MOD_BAT, MUX2.connOFF, MUX3.connOFF, MUX4.TP100, MUX5.connOFF, MUX6.TP17_TP22, MUX7.connOFF); //0-TP17_TP22 //4-TP100
                // DMUX4 is set to 5 here, where the _1 step uses 2.
                DMUXNastav(6, 3, 0, 0, 5, 0, 0, 0); //multimetr: TP17-DCV | r6 //TP18
                wait.ms(100);
                BINNastav(BINPIN.misio_DTR, true); //BIN11-DTR
                wait.ms(10);
                BINNastav(BINPIN.misio_DTR, false); //BIN11-DTR
                MNastav(MERVST.DCV, 0);
                wait.ms(1000);
                CekejNaInterval(sName, out fU_MODU, 2, 100, 5000, 200); //pocka na pripadnou zmenu napeti behem X sec //testpoint TP100  
                frm.Uloz_do_table(sName, fU_MODU.ToString(), 2);
                frm.Uloz_do_table("U_TP100_OFF_2_MAX", fU_MODU.ToString(), 2);

                sName = "I_OMEZ_2_MIN";
                MNastav(MERVST.DCA, 0);
                wait.ms(100);
                CekejNaInterval(sName, out fU_MODU, 2, 100, 5000, 0);
                frm.Uloz_do_table(sName, fU_MODU.ToString(), 2);
                frm.Uloz_do_table("I_OMEZ_2_MAX", fU_MODU.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Holds the first level at 3.9 for 5 s, then reads through CekejNaInterval, and writes
            /// one pair.
            /// </summary>
            static void MODUL_BAT_SUP_MIN()
            {
                string sName = "MODUL_BAT_SUP_MIN";
                MUXNastav(MUX0.connOFF, MUX1.V_PWR, MUX2.TP28, MUX3.connOFF, MUX4.connOFF, MUX5.connOFF, MUX6.TP17_TP22, MUX7.connOFF); //1-V_PWR; 2-TP28
                DMUXNastav(0, 3, 7, 0, 0, 0, 0, 0);//3-multimetr (V_MOD_PWR)
                ZNastav(3.9, 0);
                BINNastav(BINPIN.pwr_DPS_EN, true); //BIN1-DPS_PWR_EN: ON
                BINNastav(BINPIN.pwr_VCC_ON, true); //BIN2-V_PWR_ON: ON
                MNastav(MERVST.DCV, 0);
                wait.ms(5000);
                double dU_SUPAC;
                // This call passes 30000 where the other CekejNaInterval calls pass 3000 or 5000.
                CekejNaInterval(sName, out dU_SUPAC, 2, 100, 30000, 0);
                frm.Uloz_do_table(sName, dU_SUPAC.ToString(), 2);
                frm.Uloz_do_table("MODUL_BAT_SUP_MAX", dU_SUPAC.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Raises the second ZNastav level from 0.9 to 1.2 to 3.2 with the first level at 0,
            /// and writes nine pairs. The EXT_PWR_OFF pair is read while the level is 1.2, and the
            /// EXT_PWR_ON pair while it is 3.2, so moving these blocks changes what they see.
            /// </summary>
            static void MODUL_PWR2_0V8_MIN() //ret
            {
                string sName = "MODUL_PWR2_0V8_MIN";
                MUXNastav(MUX0.connOFF, MUX1.connOFF, MUX2.connOFF, MUX3.TP28, MUX4.connOFF, MUX5.connOFF, MUX6.TP17_TP22, MUX7.connOFF); //3-TP28
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);//2-multimetr (V_MOD_BAT)
                // The second level is 0.9 and DPS_EN is on; DEMO follows 500 ms later, and
                // I_LIMIT2 follows 1 s after that.
                ZNastav(0, 0.9);
                BINNastav(BINPIN.pwr_DPS_EN, true); //BIN1-DPS_PWR_EN: ON
                wait.ms(500);
                BINNastav(BINPIN.pwr_DEMO, true); //BIN7-DEMO_OUT: ON
                wait.ms(1000);
                BINNastav(BINPIN.pwr_I_LIMIT2, true);
                MNastav(MERVST.DCV, 0);
                wait.ms(1000);
                double fU_BAT12V;
                MCti(out fU_BAT12V);
                frm.Uloz_do_table(sName, fU_BAT12V.ToString(), 2);
                frm.Uloz_do_table("MODUL_PWR2_0V8_MAX", fU_BAT12V.ToString(), 2);

                sName = "MODUL_PWR2_1V2_MIN"; //ret
                // Only the level changes; the TP28 route and the DCV mode stay as they are.
                ZNastav(0, 1.2);
                MNastav(MERVST.DCV, 0);
                wait.ms(1000);
                MCti(out fU_BAT12V);
                frm.Uloz_do_table(sName, fU_BAT12V.ToString(), 2);
                frm.Uloz_do_table("MODUL_PWR2_1V2_MAX", fU_BAT12V.ToString(), 2);

                sName = "MODUL_U_EXT_PWR_OFF_MIN";
                // The route switches to TP17_TP22 with DMUX channel 4 while the level is still
                // 1.2.
                MUXNastav(MUX0.TP17_TP22, MUX1.connOFF, MUX2.connOFF, MUX3.connOFF, MUX4.connOFF, MUX5.connOFF, MUX6.TP17_TP22, MUX7.connOFF); //0-TP17_TP22
                DMUXNastav(4, 0, 0, 0, 0, 0, 0, 0);//uC
                MNastav(MERVST.DCV, 0);
                wait.ms(100);
                double dU_CAPT3;
                MCti(out dU_CAPT3);
                frm.Uloz_do_table(sName, dU_CAPT3.ToString(), 2);
                frm.Uloz_do_table("MODUL_U_EXT_PWR_OFF_MAX", dU_CAPT3.ToString(), 2);

                sName = "MODUL_PWR2_3V0_MIN";
                MUXNastav(MUX0.connOFF, MUX1.connOFF, MUX2.connOFF, MUX3.TP28, MUX4.connOFF, MUX5.connOFF, MUX6.TP17_TP22, MUX7.connOFF); //3-TP28
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);//2-multimetr (V_MOD_PWR)
                // The level is raised to 3.2 on the TP28 route before the ON-state readings.
                ZNastav(0, 3.2);
                MNastav(MERVST.DCV, 0);
                wait.ms(500);
                MCti(out fU_BAT12V);
                frm.Uloz_do_table(sName, fU_BAT12V.ToString(), 2);
                frm.Uloz_do_table("MODUL_PWR2_3V0_MAX", fU_BAT12V.ToString(), 2);

                sName = "MODUL_U_EXT_PWR_ON_MIN";
                MUXNastav(MUX0.TP17_TP22, MUX1.connOFF, MUX2.connOFF, MUX3.connOFF, MUX4.connOFF, MUX5.connOFF, MUX6.TP17_TP22, MUX7.connOFF); //0-TP17_TP22
                DMUXNastav(4, 0, 0, 0, 0, 0, 0, 0);//uC
                MNastav(MERVST.DCV, 0);
                wait.ms(100);
                MCti(out dU_CAPT3);
                frm.Uloz_do_table(sName, dU_CAPT3.ToString(), 2);
                frm.Uloz_do_table("MODUL_U_EXT_PWR_ON_MAX", dU_CAPT3.ToString(), 2);

                sName = "MODUL_I_IN_EXT_MIN";
                MUXNastav(MUX0.connOFF, MUX1.connOFF, MUX2.connOFF, MUX3.TP28, MUX4.connOFF, MUX5.connOFF, MUX6.TP17_TP22, MUX7.connOFF); //3-TP28
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);//2-multimetr (V_MOD_BAT)
                // DCA_MAX is read on the TP28 route at 3.2.
                MNastav(MERVST.DCA_MAX, 0);
                wait.ms(500);
                MCti(out fU_BAT12V);
                frm.Uloz_do_table(sName, fU_BAT12V.ToString(), 2);
                frm.Uloz_do_table("MODUL_I_IN_EXT_MAX", fU_BAT12V.ToString(), 2);

                sName = "MODUL_U_IN_BAT_MIN";
                // The meter goes back to DCV with no reroute, so U_IN_BAT is read on the same
                // route as the current before it.
                MNastav(MERVST.DCV, 0);
                wait.ms(100);
                MCti(out dU_CAPT3);
                frm.Uloz_do_table(sName, dU_CAPT3.ToString(), 2);
                frm.Uloz_do_table("MODUL_U_IN_BAT_MAX", dU_CAPT3.ToString(), 2);

                sName = "MODUL_U_D3_MIN";
                // MUX2 goes to TP28 and MUX3 to V_MOD_PWR.
                MUXNastav(MUX0.connOFF, MUX1.connOFF, MUX2.TP28, MUX3.V_MOD_PWR, MUX4.connOFF, MUX5.connOFF, MUX6.connOFF, MUX7.connOFF); //2#-CLM_CTRL; 3-MOD_PCR - vstup z testpointu TP5 (D1)
                DMUXNastav(0, 0, 2, 2, 0, 0, 0, 0);//D1 - multimetr (VPWR)
                MNastav(MERVST.DCV, 0);
                wait.ms(100);
                MCti(out dU_CAPT3);
                frm.Uloz_do_table(sName, dU_CAPT3.ToString(), 2);
                frm.Uloz_do_table("MODUL_U_D3_MAX", dU_CAPT3.ToString(), 2);

                sName = "MODUL_U_T1_MIN";
                MUXNastav(MUX0.connOFF, MUX1.connOFF, MUX2.RES_CURR_SENSE, MUX3.connOFF, MUX4.connOFF, MUX5.ANT_SW1_OUT, MUX6.connOFF, MUX7.connOFF);
                DMUXNastav(0, 0, 2, 0, 0, 4, 0, 0);//6-V_RES_SENSE_RES - multimetr - odecet od R8
                // The NDCV mode is used only here in this file.
                MNastav(MERVST.NDCV, 0);//nezatizeny chod DCV
                wait.ms(100);
                MCti(out dU_CAPT3);
                // The sign is flipped before storing; for example, a reading of -0.65 is stored as
                // 0.65.
                dU_CAPT3 *= -1;
                frm.Uloz_do_table(sName, dU_CAPT3.ToString(), 2);
                frm.Uloz_do_table("MODUL_U_T1_MAX", dU_CAPT3.ToString(), 2);
                OdpojSignal();
            }
        }
    }
}
