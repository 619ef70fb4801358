/*
 * Measures supply currents and test-point voltages of the module on the tester and records each
 * result in the parameter grid. Each routine first calls NastavKomunikaci, then routes the analog
 * multiplexers (MUXNastav, DMUXNastav, BINNastav) and the supply (ZNastav), and waits 300 ms. It
 * then takes one reading through CekejNaIntervalPrumerMin and writes that same value into both the
 * _MIN and _MAX rows of the parameter. Routines that need the module in a given state first unlock
 * service writes with PovolZapisModbus, then switch Modbus coils such as ZapVypTestMod around the
 * measurement. Routines with several steps flash the next grid row with Blikej_gridem before each
 * further reading.
 */
using System;
using System.Management;
using System.Windows.Forms;
using GenDB;
using Tester;
using MODBUS;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class miniElcor_d_indexeru
        {
            /// <summary>
            /// Register numbers of the module's CPU, used as Modbus register addresses. Here GPIO
            /// is an alias of stav_in_spicek (246). Several values differ from the regCPU table in
            /// the OTK class, so each class has to keep its own.
            /// </summary>
            private struct regCPU
            {
                public const byte ver_hw               =    0;
                public const byte ver_sw               =    1;
                public const byte vyr_c                =    2;
                public const byte konst_vstup_citace   =    19;
                public const byte pretoc_citacu        =    23;
                public const byte stav_pocitadla_Vm    =    199;
                public const byte stav_pocitadla_Vc    =    203;
                
                /// <summary>
                /// Register passed to PovolZapisModbus before any coil is written in this class.
                /// </summary>
                public const byte heslo          =    190;
                public const byte status         =    198;
                public const byte stav_in_spicek =    246;
                public const byte f_Y2           =    111;
                public const byte f_Y1           =    113;
                public const byte GPIO           =    stav_in_spicek;
                public const byte PocetPulsuZavory = 252;
            }

            
            /// <summary>
            /// Measures the supply current with every analog multiplexer disabled and MNastav set
            /// to MERVST.UNA. The single reading is stored as both IKL_UNAP_MIN and IKL_UNAP_MAX.
            /// </summary>
            static void IKL_UNAP() 
            {
                string par = "IKL_UNAP_MIN";
                double pom;

                NastavKomunikaci();
                MUXNastav(MUX0.Dis, MUX1.Dis, MUX2.Dis, MUX3.Dis, MUX4.Dis, MUX5.Dis, MUX6.Dis, MUX7.Dis);
                MNastav(MERVST.UNA, 0);
                wait.ms(300);
                // The call gets the _MIN name and returns its result in pom through the out
                // parameter. That one value is then written under both the _MIN and _MAX names.
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 4000, 300);
                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("IKL_UNAP_MAX", pom.ToString(), 3);
            }
            /// <summary>
            /// Measures current under MERVST.VZA in two supply states. The first reading uses
            /// ZNastav(3.6, 3.6). For the second, the first ZNastav value is dropped to 0 while the
            /// other stays at 3.6. Both readings share the multiplexer and meter setup made once at
            /// the start.
            /// </summary>
            static void IKL_VZAL_VZAL1() 
            {
                string par = "IKL_VZAL_MIN";
                double pom;

                NastavKomunikaci();
                MUXNastav(MUX0.Dis, MUX1.Dis, MUX2.Dis, MUX3.Dis, MUX4.Dis, MUX5.Dis, MUX6.Dis, MUX7.Dis);
                MNastav(MERVST.VZA, 0);
                ZNastav(3.6, 3.6);
                wait.ms(300);
                // The first reading passes 6000 where every other call in this file passes 4000 in
                // the same argument position.
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 6000, 300);
                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("IKL_VZAL_MAX", pom.ToString(), 3);
                
                par = "IKL_VZAL1_MIN";
                // Flashing the IKL_VZAL1_MIN row marks the second step in the grid before its
                // supply change.
                frm.Blikej_gridem(par);
                ZNastav(0, 3.6);
                wait.ms(300);
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 4000, 300);
                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("IKL_VZAL1_MAX", pom.ToString(), 3);
            }

            /// <summary>
            /// Reads TP6 with MUX2 on TP6 and MUX6 on UCC and all other channels disabled. No
            /// Modbus writes are made.
            /// </summary>
            static void U_TP6() 
            {
                string par = "U_TP6_MIN";
                double pom;

                NastavKomunikaci();
                MUXNastav(MUX0.Dis, MUX1.Dis, MUX2.TP6, MUX3.Dis, MUX4.Dis, MUX5.Dis, MUX6.UCC, MUX7.Dis);
                wait.ms(300);
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 4000, 300);
                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("U_TP6_MAX", pom.ToString(), 3);
            }
            /// <summary>
            /// Measures TP22 through MUX2.TP6 with the third DMUX argument set to 1. During the
            /// reading the module is held in test mode with its LED switched on over Modbus.
            /// </summary>
            static void U_TP22()
            {
                string par = "U_TP22_MIN";
                double pom;

                NastavKomunikaci();
                // The first two channels depend on ModA: type A gets VCC on MUX0 and Com on MUX1,
                // and otherwise the two are swapped. Every routine here that writes Modbus coils
                // uses this routing.
                MUXNastav(ModA ? MUX0.VCC : MUX0.Com, ModA ? MUX1.Com: MUX1.VCC, MUX2.TP6, MUX3.Dis, MUX4.Dis, MUX5.Dis, MUX6.UCC, MUX7.Dis);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                // Service writes are unlocked through the heslo register before any coil is
                // written, and the coil writes below come after it.
                Modbus.PovolZapisModbus(usbC0, AdrModul, regCPU.heslo, MODBUS.SECTION.Servisni);
                Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod, true);
                Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypLED, true);
                wait.ms(300);
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 4000, 300);
                // LED and test mode are switched back in reverse order before the value is stored.
                // These calls omit the true argument that was used to switch them on.
                Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypLED);
                Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod);

                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("U_TP22_MAX", pom.ToString(), 3);
            }
            /// <summary>
            /// Measures TP14 twice. The OFF reading is taken with the VCC coil cleared and the
            /// supply at 2.4 / 3.6. The ON reading is taken with the supply at 3.0 / 3.6 and the
            /// VCC coil set again. Test mode stays on across both readings and is cleared only
            /// after the ON reading.
            /// </summary>
            static void U_TP14()
            {
                string par = "U_TP14_OFF_MIN";
                double pom;

                NastavKomunikaci();
                MUXNastav(ModA ? MUX0.VCC : MUX0.Com, ModA ? MUX1.Com: MUX1.VCC, MUX2.TP6, MUX3.Dis, MUX4.Dis, MUX5.Dis, MUX6.UCC, MUX7.Dis);
                DMUXNastav(0, 0, 2, 0, 0, 0, 0, 0);
                Modbus.PovolZapisModbus(usbC0, AdrModul, regCPU.heslo, MODBUS.SECTION.Servisni);
                Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod, true);
                // VCC is switched off over Modbus while the ModA routing is still in place; MUX0
                // and MUX1 are disabled only afterwards, for the OFF reading.
                Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypVCC, false);
                ZNastav(2.4, 3.6);
                MUXNastav(MUX0.Dis, MUX1.Dis, MUX2.TP6, MUX3.Dis, MUX4.Dis, MUX5.Dis, MUX6.UCC, MUX7.Dis);
                wait.ms(300);
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 4000, 300);
                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("U_TP14_OFF_MAX", pom.ToString(), 3);

                par = "U_TP14_ON_MIN";
                frm.Blikej_gridem(par);
                // The ModA routing is restored before the coil write that turns VCC back on, the
                // same order as when it was switched off.
                MUXNastav(ModA ? MUX0.VCC : MUX0.Com, ModA ? MUX1.Com : MUX1.VCC, MUX2.TP6, MUX3.Dis, MUX4.Dis, MUX5.Dis, MUX6.UCC, MUX7.Dis);
                ZNastav(3.0, 3.6);
                // A 1000 ms wait follows the supply change before the Modbus write, longer than
                // the 300 ms settle used elsewhere.
                wait.ms(1000);
                Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypVCC, true);
                wait.ms(300);
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 4000, 300);
                Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod, false);
                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("U_TP14_ON_MAX", pom.ToString(), 3);
            }
            /// <summary>
            /// Measures TP31 with the third DMUX argument set to 3. The first reading is taken in
            /// test mode alone, the second after the COMP_VCC coil is set, and test mode is cleared
            /// after the second reading.
            /// </summary>
            static void U_TP31()
            {
                string par = "U_TP31_OFF_MIN";
                double pom;

                NastavKomunikaci();
                MUXNastav(ModA ? MUX0.VCC : MUX0.Com, ModA ? MUX1.Com : MUX1.VCC, MUX2.TP6, MUX3.Dis, MUX4.Dis, MUX5.Dis, MUX6.UCC, MUX7.Dis);
                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                Modbus.PovolZapisModbus(usbC0, AdrModul, regCPU.heslo, MODBUS.SECTION.Servisni);
                Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod, true);
                wait.ms(300);
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 4000, 300);
                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("U_TP31_OFF_MAX", pom.ToString(), 3);
                
                par = "U_TP31_ON_MIN";
                frm.Blikej_gridem(par);
                // Only the COMP_VCC coil changes between the OFF and ON readings. The routing from
                // the first step is kept.
                Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypCOMP_VCC, true);
                wait.ms(300);
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 4000, 300);
                Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod, false);
                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("U_TP31_ON_MAX", pom.ToString(), 3);
            }
            /// <summary>
            /// Takes twelve readings: TP1, TP20, TP21 and TP23 under three BIN settings. Those
            /// settings are the one left by NastavKomunikaci, then BINNastav(2), then BINNastav(4).
            /// The fifth DMUXNastav argument picks the point: 0 for TP1 via MUX4.TP1, 1 for TP20, 2
            /// for TP21 and 3 for TP23. No Modbus writes are made.
            /// </summary>
            static void U_TP1_TP23() 
            {
                string par = "U_TP1_OFF_MIN";
                double pom;

                NastavKomunikaci();
                MUXNastav(ModA ? MUX0.VCC : MUX0.Com, ModA ? MUX1.Com : MUX1.VCC, MUX2.Dis, MUX3.Dis, MUX4.TP1, MUX5.Dis, MUX6.UCC, MUX7.Dis);
                wait.ms(300);
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 4000, 300);
                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("U_TP1_OFF_MAX", pom.ToString(), 3);

                par = "U_TP20_OFF_MIN";
                frm.Blikej_gridem(par);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                wait.ms(300);
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 4000, 300);
                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("U_TP20_OFF_MAX", pom.ToString(), 3);

                par = "U_TP21_OFF_MIN";
                frm.Blikej_gridem(par);
                DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0);
                wait.ms(300);
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 4000, 300);
                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("U_TP21_OFF_MAX", pom.ToString(), 3);

                par = "U_TP23_OFF_MIN";
                frm.Blikej_gridem(par);
                DMUXNastav(0, 0, 0, 0, 3, 0, 0, 0);
                wait.ms(300);
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 4000, 300);
                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("U_TP23_OFF_MAX", pom.ToString(), 3);

                par = "U6_TP1_OFF_MIN";
                frm.Blikej_gridem(par);
                // BIN is changed before DMUX returns to 0, so the TP1 reading of each group
                // already uses the new BIN value.
                BINNastav(2);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(300);
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 4000, 300);
                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("U6_TP1_OFF_MAX", pom.ToString(), 3);

                // Row names carry the expected state. With BINNastav(2) the TP20 and TP23 rows are
                // ON rows; with BINNastav(4) the TP21 and TP23 rows are.
                par = "U6_TP20_ON_MIN";
                frm.Blikej_gridem(par);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                wait.ms(300);
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 4000, 300);
                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("U6_TP20_ON_MAX", pom.ToString(), 3);

                par = "U6_TP21_OFF_MIN";
                frm.Blikej_gridem(par);
                DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0);
                wait.ms(300);
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 4000, 300);
                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("U6_TP21_OFF_MAX", pom.ToString(), 3);

                par = "U6_TP23_ON_MIN";
                frm.Blikej_gridem(par);
                DMUXNastav(0, 0, 0, 0, 3, 0, 0, 0);
                wait.ms(300);
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 4000, 300);
                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("U6_TP23_ON_MAX", pom.ToString(), 3);

                
                par = "U8_TP1_OFF_MIN";
                frm.Blikej_gridem(par);
                BINNastav(4);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(300);
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 4000, 300);
                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("U8_TP1_OFF_MAX", pom.ToString(), 3);

                par = "U8_TP20_OFF_MIN";
                frm.Blikej_gridem(par);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                wait.ms(300);
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 4000, 300);
                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("U8_TP20_OFF_MAX", pom.ToString(), 3);

                par = "U8_TP21_ON_MIN";
                frm.Blikej_gridem(par);
                DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0);
                wait.ms(300);
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 4000, 300);
                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("U8_TP21_ON_MAX", pom.ToString(), 3);

                par = "U8_TP23_ON_MIN";
                frm.Blikej_gridem(par);
                DMUXNastav(0, 0, 0, 0, 3, 0, 0, 0);
                wait.ms(300);
                CekejNaIntervalPrumerMin(par, out pom, 3, 100, 4000, 300);
                frm.Uloz_do_table(par, pom.ToString(), 3);
                frm.Uloz_do_table("U8_TP23_ON_MAX", pom.ToString(), 3);
            }
            /// <summary>
            /// Checks the two test LEDs. In test mode it switches on TestLED1, then TestLED2, and
            /// after each one polls a register until it reads 5. It makes up to 10 reads per LED, 1
            /// s apart. The last value read is stored under HL2 or HL3, whether it is 5 or not.
            /// </summary>
            static void HL23() 
            {
                string par = "HL2";
                long dat=0;

                NastavKomunikaci();
                MUXNastav(ModA ? MUX0.VCC : MUX0.Com, ModA ? MUX1.Com : MUX1.VCC, MUX2.TP6, MUX3.Dis, MUX4.Dis, MUX5.Dis, MUX6.UCC, MUX7.Dis);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Modbus.PovolZapisModbus(usbC0, AdrModul, regCPU.heslo, MODBUS.SECTION.Servisni);
                Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod, true);
                Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.TestLED1, true);
                // If the register returns 5 on the third read, the loop breaks after about 2 s and
                // stores "5". If it never does, the tenth value is stored after a final 1 s wait.
                for (int ii = 10; ii > 0; ii--)
                {
                    // The register address passed is AdrModul itself, the same value as the slave
                    // address.
                    Modbus.CtiRegModbus(usbC0, out dat, (byte)AdrModul, AdrModul, 1);
                    if (dat.Equals(5)) break;
                    wait.ms(1000);
                }
                frm.Uloz_do_table(par, dat.ToString());

                par = "HL3";
                frm.Blikej_gridem(par);
                // Service writes are unlocked again before TestLED2 is switched. TestLED1 is not
                // switched off first, and test mode is cleared only after the HL3 poll.
                Modbus.PovolZapisModbus(usbC0, AdrModul, regCPU.heslo, MODBUS.SECTION.Servisni);
                Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.TestLED2, true);
                for (int ii = 10; ii > 0; ii--)
                {
                    Modbus.CtiRegModbus(usbC0, out dat, (byte)AdrModul, AdrModul, 1);
                    if (dat.Equals(5)) break;
                    wait.ms(1000);
                }
                Modbus.FSCoilModbus(usbC0, (byte)AdrModul, MODBUS.CA.ZapVypTestMod,
                    false);
                frm.Uloz_do_table(par, dat.ToString());
            }

        }
    }
}
