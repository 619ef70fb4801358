/*
 * Measures one board's battery voltage, supply voltages and currents, and short-circuit current.
 * Each private method sets the routing with MUXNastav, DMUXNastav, BINNastav and MNastav, waits,
 * takes a reading and writes it into frm's table. Some readings come from the tester's own meter
 * through MCti or CtiPrumer. Others come from the reply to a fixed four-word command sent through
 * SProved, with a fixed word of the reply decoded. Most results are stored under both a _MIN and a
 * _MAX name, so one measurement fills both limit rows.
 */
using System;
using Tester;


namespace Testovani
{
    static partial class Testy
    {
        public static partial class d_omezovace_LP04_DPS5
        {
            private static void UBAT_IZ1W20()
            {
                String param = "UBAT_MIN";
                Double U = 0, I = 0;

                ZNastav(7.2, 3.3);

                MNastav(Tester.MERVST.OUT_UBAT, 0); MUXNastav(MUX0.GB2_12, MUX1.vupl, MUX2.GB2_12, MUX3.GB2_12, MUX4.Ubat_ZMU_VP, MUX5.vupl, MUX6.GB2_12, MUX7.vupl); DMUXNastav(7, 0, 0, 0, 4, 0, 0, 0); BINNastav(0x30);
                // The source is first set to 7.2 with 3.3, and the actual value is read into U
                // after 1 s. The source is then reset to KalibraceU(7.2, U, 1) with 3.8, so later
                // readings use the corrected level. The DMUX is changed only after that.
                wait.ms(1000); MCti(out U); ZNastav(KalibraceU(7.2, U, 1), 3.8); DMUXNastav(7, 0, 7, 7, 4, 0, 0, 0);
                
                // The reply must hold at least ten words, because word 8 is read here and word 9
                // below. A shorter reply throws IndexOutOfRangeException.
                wait.ms(200); ushort[] data = { 0x0003, 0x031a, 0xCC69, 0x0000 }; ushort[] vysledek; SProved(data, out vysledek);
                double u = Volts_decodeDS2756(vysledek[8]);
                // One decoded voltage fills both UBAT_MIN and UBAT_MAX.
                frm.Uloz_do_table(param, u.ToString(), 3); frm.Uloz_do_table("UBAT_MAX", u.ToString(), 3);

                //******** Ubat 1mA ************
                param = "IZ1W20_ETAL"; MUXNastav(MUX0.vupl, MUX1.IZ1W20, MUX2.GB2_12, MUX3.GB2_12, MUX4.Ubat_ZMU_VP, MUX5.vupl, MUX6.GB2_12, MUX7.vupl); DMUXNastav(0, 0, 7, 7, 4, 0, 1, 0); MNastav(Tester.MERVST.IZ1W20, 0);
                wait.ms(200); MCti(out I);
                frm.Uloz_do_table(param, I.ToString(), 3);

                //********* spotreba D-OZ z baterky *********
                param = "IZ1W20_MIN";
                ushort[] data2 = { 0x0003, 0x031a, 0xCC69, 0x0000 }; ushort[] vysledek2; SProved(data2, out vysledek2);
                double u2 = Curr_decodeDS2756(vysledek2[9], R_1Wire); // ukládám co přečetl senzor při základní spotřebě
                // The current the sensor reports is subtracted from the tester's reading. For
                // example, I = 0.012 and u2 = 0.002 give 0.010, which is stored as both IZ1W20
                // limits.
                double Curr_max = I - u2;
                frm.Uloz_do_table(param, Curr_max.ToString(), 3); frm.Uloz_do_table("IZ1W20_MAX", Curr_max.ToString(), 3);
            }

            private static void UBAT_B()
            {
                String param = "UBAT_B_MIN";

                MUXNastav(MUX0.vupl, MUX1.vupl, MUX2.GB2_12, MUX3.GB2_12, MUX4.Ubat_ZMU_VP, MUX5.vupl, MUX6.vupl, MUX7.vupl); DMUXNastav(0, 0, 7, 7, 4, 0, 0, 0); BINNastav(0x0);
                // This uses the same command and the same reply word 8 as UBAT_IZ1W20, with MUX0
                // set to vupl and BINNastav(0x0). This method calls neither MNastav nor ZNastav,
                // so those keep whatever the previous method left.
                wait.ms(200); ushort[] data = { 0x0003, 0x031a, 0xCC69, 0x0000 }; ushort[] vysledek; SProved(data, out vysledek);
                double u = Volts_decodeDS2756(vysledek[8]);
                frm.Uloz_do_table(param, u.ToString(), 3); frm.Uloz_do_table("UBAT_B_MAX", u.ToString(), 3);
            }


            private static void UGB2_IGB2_C2()
            {
                String param = "UGB2";
                Double U = 0, i;

                //********* UGB2 **********
                MUXNastav(MUX0.vupl, MUX1.vupl, MUX2.GB1_C, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.GB2_12, MUX7.vupl); DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0); BINNastav(0x0); MNastav(Tester.MERVST.OUT_UBAT, 0); 
                // The averaged reading is stored under the single name UGB2, with no MIN/MAX pair.
                wait.ms(200); CtiPrumer(out U); frm.Uloz_do_table(param, U.ToString(), 3);

                //********* iGB2-C2 **********
                param = "IGB2-C2_MIN";
                MUXNastav(MUX0.GB1_C, MUX1.vupl, MUX2.GB2_C, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.vupl, MUX7.vupl); DMUXNastav(5, 0, 0, 0, 0, 0, 1, 0); MNastav(Tester.MERVST.Ubat, 7);

                // The averaged reading is divided by 8 before it is stored, so 0.4 becomes 0.05.
                wait.ms(200); CtiPrumer(out i); double i8 = i / 8;
                frm.Uloz_do_table(param, i8.ToString(), 3); frm.Uloz_do_table("IGB2-C2_MAX", i8.ToString(), 3); 
            }

            private static void UGB1_IGB1_C1()
            {
                String param = "UGB1";
                Double U = 0, i = 0;

                //********* UGB1 **********
                MUXNastav(MUX0.GB1_C, MUX1.vupl, MUX2.GB1_C, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.vupl, MUX7.vupl); DMUXNastav(5, 0, 2, 0, 0, 0, 0, 0); BINNastav(0x0); MNastav(Tester.MERVST.OUT_UBAT, 0);
                wait.ms(200); CtiPrumer(out U); 
                frm.Uloz_do_table(param, U.ToString(), 3);

                //********* iGB1-C1 **********
                param = "IGB1-C1_MIN";
                MUXNastav(MUX0.GB1_C, MUX1.vupl, MUX2.GB2_C, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.vupl, MUX7.vupl); DMUXNastav(7, 0, 2, 0, 0, 0, 0, 0); MNastav(Tester.MERVST.Ubat, 7);

                // This uses the same scaling as IGB2-C2, the averaged reading divided by 8, after
                // switching MNastav to Ubat, 7.
                wait.ms(200); CtiPrumer(out i); double i8 = i / 8;
                frm.Uloz_do_table(param, i8.ToString(), 3); frm.Uloz_do_table("IGB1-C1_MAX", i8.ToString(), 3);
            }


            private static void IZKRAT_UC12()
            {
                String param = "IZKRAT_MIN";
                Double I = 0, U;

                //******** Ikrat ************
                MUXNastav(MUX0.vupl, MUX1.vupl, MUX2.GB1_C, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.GB2_12, MUX7.vupl); DMUXNastav(0, 0, 5, 0, 0, 0, 4, 0); MNastav(Tester.MERVST.OUT_UBAT, 0); BINNastav(1);
                // The reading is taken after only 100 ms. For example, 0.05 gives ikrat = 0.25.
                wait.ms(100); MCti(out I); var ikrat = I / 0.2; // 0.20 ohm je odpor v nozce GB2 této M3 desky
                frm.Uloz_do_table(param, ikrat.ToString(), 3); frm.Uloz_do_table("IZKRAT_MAX", ikrat.ToString(), 3);

                //******** UC12 *************
                param = "UC12"; MUXNastav(MUX0.GB2_12, MUX1.vupl, MUX2.vupl, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.GB2_12, MUX7.vupl); DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                // There is no wait before this read, unlike the other steps, so U is taken right
                // after the routing change.
                MCti(out U);
                frm.Uloz_do_table(param, U.ToString(), 3);
            }

            private static void UJ17_9()
            {
                String param = "UJ17-9_MIN";
                Double U;

                MUXNastav(MUX0.GB2_12, MUX1.vupl, MUX2.vupl, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.GB2_12, MUX7.vupl); DMUXNastav(6, 0, 0, 0, 0, 0, 1, 0); MNastav(Tester.MERVST.OUT_UBAT, 0); BINNastav(2);

                // The 2000 here is the value the LP05 tests pass as 3000. Whatever this call
                // returns is not used, and U is stored as both limits.
                CekejNaIntervalPrumerMin(param, out U, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, U.ToString(), 3); frm.Uloz_do_table("UJ17-9_MAX", U.ToString(), 3);
            }
        }
    }
}
