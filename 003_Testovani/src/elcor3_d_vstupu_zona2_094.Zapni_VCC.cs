/*
 * Measures test point TP159 across several supply switching states and supplies helpers that
 * discharge the VCC capacitors and power the board through binary outputs on tester module addr70.
 * PWR4_PREP_Cat1_6V_Q14 follows a fixed order: disconnect, discharge, pulse the PWR4 config pin,
 * set the sources, then for each state route the MUX, set the meter, settle and read. Each reading
 * goes into both its _MIN and _MAX grid row. The three Zapni_VCC variants write the same five pins
 * in the same order and differ only in the states noted on them.
 */
using FTD2XX_NET;
using System.Windows.Forms;
using System.Resources;


namespace Testovani
{
    static partial class Testy 
    {
        public static partial class elcor3_d_vstupu_zona2_094
        {
            /// <summary>
            /// I2C address of the module EEPROM and the offset of its module-info block, held as
            /// static byte fields of this partial class.
            /// </summary>
            static byte EEPROM_I2C_address = 0xA2;
            static byte EEPROM_ADDR_T_MODULE_INFO = 0;


            /// <summary>
            /// Takes three TP159 readings against analog ground in sequence: with MUX7 released,
            /// with PWR3_ON_OFF routed on MUX7, and again after MUX7 is released.
            /// </summary>
            static void PWR4_PREP_Cat1_6V_Q14()
            {
                string spName = "PWR4_U_TP159_6V_OFF_MIN";

                // Starting from a disconnected, discharged board keeps the first OFF reading free
                // of charge left by a previous step.
                OdpojSignal();

                VybijKondyVCC();

                // The config pin on module addr63 is pulsed for one second and then released, not
                // left on.
                BINNastav(Tester.BINPIN.PWR_CONFIG_PWR4_Zvet, true, ModbusPPZ.ADDR.addr63);
                wait.ms(1000);
                BINNastav(Tester.BINPIN.PWR_CONFIG_PWR4_Zvet, false, ModbusPPZ.ADDR.addr63);

                // Only the second source is set to 3.6 here, and DOUT3 on addr63 stays on for all
                // three readings.
                ZNastav(0.0, 3.6);
                BINNastav(Tester.BINPIN.DOUT3, true, ModbusPPZ.ADDR.addr63);

                MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic,
                    Tester.MUX4.TP159, Tester.MUX5.Nic, Tester.MUX6.Voltmetr_AGND, Tester.MUX7.Nic);

                MNastav(Tester.MERVST.rumer_stejnosm, 0);
                // The 100 ms pause lets the meter and routing settle before the single MCti read.
                wait.ms(100);
                double u;
                MCti(out u);
                frm.Uloz_do_table(spName, u.ToString(), 2);
                frm.Uloz_do_table("PWR4_U_TP159_6V_OFF_MAX", u.ToString(), 2);//Aby se vyplnilo do reportu, test proběhne v Testy.MIN()


                spName = "PWR4_U_TP159_6V_ON_MIN";
                MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic,
                    Tester.MUX4.TP159, Tester.MUX5.Nic, Tester.MUX6.Voltmetr_AGND, Tester.MUX7.PWR3_ON_OFF);
                // DMUX channel 4 gets value 4 on addr63, and every other channel gets 0.
                DMUXNastav(0, 0, 0, 0, 4, 0, 0, 0, ModbusPPZ.ADDR.addr63);

                MNastav(Tester.MERVST.rumer_stejnosm, 0);
                wait.ms(100);
                MCti(out u);
                frm.Uloz_do_table(spName, u.ToString(), 2);
                frm.Uloz_do_table("PWR4_U_TP159_6V_ON_MAX", u.ToString(), 2);//Aby se vyplnilo do reportu, test proběhne v Testy.MIN()


                spName = "PWR4_U_TP159_6V_OFF2_MIN";
                MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic,
                    Tester.MUX4.TP159, Tester.MUX5.Nic, Tester.MUX6.Voltmetr_AGND, Tester.MUX7.Nic);
                DMUXNastav(0, 0, 0, 0, 4, 0, 0, 0, ModbusPPZ.ADDR.addr63);

                MNastav(Tester.MERVST.rumer_stejnosm, 0);
                wait.ms(100);
                // This reading comes from CekejNaInterval for the OFF2 row rather than from one
                // MCti call, and the value it returns in u is what gets stored.
                CekejNaInterval(spName, out u, 2, 100, 5000, 200);
                frm.Uloz_do_table(spName, u.ToString(), 2);
                frm.Uloz_do_table("PWR4_U_TP159_6V_OFF2_MAX", u.ToString(), 2);//Aby se vyplnilo do reportu, test proběhne v Testy.MIN()

                // Leaves the tester disconnected so the next test starts from a known state.
                OdpojSignal();
            }

            /// <summary>
            /// Holds DOUT0 on module addr70 for one second and then releases it, so
            /// PWR4_PREP_Cat1_6V_Q14 starts with the VCC capacitors discharged.
            /// </summary>
            static void VybijKondyVCC()
            {
                BINNastav(Tester.BINPIN.DOUT0, true, ModbusPPZ.ADDR.addr70);
                wait.ms(1000);
                BINNastav(Tester.BINPIN.DOUT0, false, ModbusPPZ.ADDR.addr70);
            }
            /// <summary>
            /// The three power-up variants differ in only two lines: DOUT3 is off in Zapni_VCC_CPU,
            /// and BIN5 is off in Zapni_VCC. Keep the other lines identical
            /// across all three.
            /// </summary>
            static void Zapni_VCC_PWDN()//2013.4.2 - program se může spustit pomocí PWDN i když napájení testeru není přes PWR4_U_PWDN
            {
                // All five writes go to module addr70, with PWR4_PWDN cleared first and
                // TEST_PS_ON_CPU set last; in this variant both DOUT3 and BIN5 stay on.
                BINNastav(Tester.BINPIN.PWR4_PWDN, false, ModbusPPZ.ADDR.addr70);
                BINNastav(Tester.BINPIN.BIN6, true, ModbusPPZ.ADDR.addr70);
                BINNastav(Tester.BINPIN.DOUT3, true, ModbusPPZ.ADDR.addr70);
                BINNastav(Tester.BINPIN.BIN5, true, ModbusPPZ.ADDR.addr70);
                BINNastav(Tester.BINPIN.TEST_PS_ON_CPU, true, ModbusPPZ.ADDR.addr70);
            }
            static void Zapni_VCC_CPU()
            {
                BINNastav(Tester.BINPIN.PWR4_PWDN, false, ModbusPPZ.ADDR.addr70);
                BINNastav(Tester.BINPIN.BIN6, true, ModbusPPZ.ADDR.addr70);
                BINNastav(Tester.BINPIN.DOUT3, false, ModbusPPZ.ADDR.addr70);
                BINNastav(Tester.BINPIN.BIN5, true, ModbusPPZ.ADDR.addr70);
                BINNastav(Tester.BINPIN.TEST_PS_ON_CPU, true, ModbusPPZ.ADDR.addr70);
            }
            static void Zapni_VCC()
            {
                BINNastav(Tester.BINPIN.PWR4_PWDN, false, ModbusPPZ.ADDR.addr70);
                BINNastav(Tester.BINPIN.BIN6, true, ModbusPPZ.ADDR.addr70);
                BINNastav(Tester.BINPIN.DOUT3, true, ModbusPPZ.ADDR.addr70);
                BINNastav(Tester.BINPIN.BIN5, false, ModbusPPZ.ADDR.addr70);
                BINNastav(Tester.BINPIN.TEST_PS_ON_CPU, true, ModbusPPZ.ADDR.addr70);
            }

            //CPU - skutečnou adresu modulu nepoužívat, kvuli ověření, že tester komunikuje s desttinmodulem
            struct regCPU
            {
                /// <summary>
                /// CPU register numbers: the first three fit in a byte, while heslo through AON1
                /// (374 to 400) exceed 255 and need ushort; AIN1 to AIN4 are consecutive and AON1
                /// follows them.
                /// </summary>
                public const byte ver_sw = 0x01;
                public const byte ver_hw = 0x00;
                public const byte vyr_c = 0x02;
                public const ushort heslo = 374;
                public const ushort status = 382;
                public const ushort AIN1 = 396;
                public const ushort AIN2 = 397;
                public const ushort AIN3 = 398;
                public const ushort AIN4 = 399;
                public const ushort AON1 = 400;
            }
        }
    }
}
