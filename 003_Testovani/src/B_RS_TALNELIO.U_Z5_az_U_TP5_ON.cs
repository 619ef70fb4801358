/*
 * Each routine measures a board under test by the same steps: it sets the MUX and DMUX channels,
 * calls ZNastav, switches BIN pins, picks a meter range with MNastav, waits, reads with MCti and
 * stores the reading through frm.Uloz_do_table, usually under both a MIN and a MAX parameter name.
 * The Parametry methods of B_IB_LED and B_RS_DNZ choose the grid rows to run and open the tester
 * once with a board code string. They skip rows that have no name or already have a result, send
 * each remaining name to the routine that covers its group, and close the tester in a finally
 * block. The routines work on shared tester state, so each one ends with OdpojSignal, which puts
 * the BIN pins, ZNastav and both multiplexers back to one fixed setting before the next routine
 * starts.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using FTD2XX_NET;
using System.Xml.Schema;
using System.Data;
using System.Drawing.Imaging;
using System.IO.Ports;
using System.Linq;
using System.Management;



namespace Testovani
{
    static partial class Testy
    {
        public static partial class B_RS_TALNELIO
        {
            /// <summary>
            /// The Z5/Z6 reading is taken through MUX6 and MUX7 with ZNastav(10, 8). BINNastav(0)
            /// runs before the test relay pin is switched on, and KOND_C11_12 is switched on only
            /// after a further 100 ms. The DC01V reading is taken after a 1 s wait.
            /// </summary>
            static void U_Z5_Z6_MIN()
            {
                string parameter = "U_Z5_Z6_MIN";

                // MUX = 7:0 = D6_D7;
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.NC,
                           Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.D8_9__C11_12, Tester.MUX7.D10_11__C431_32);

                // DMUX = 7:0 = U_Z5_Z6_MIN;
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);

                // Z nastavení zdroje na 10.0V vše co není v tabulce se vypíná.
                ZNastav(10, 8);

                // Vypnutí testu //Vypni testovací relé
                BINNastav(0);
                BINNastav(Tester.BINPIN.REL_PRIPR_TEST, true);

                // WaitNEW()
                wait.ms(100);

                // Test kondenzátorů C11 a C12
                BINNastav(Tester.BINPIN.KOND_C11_12, true);

                // MOD=2, ST=1, WT=0
                MNastav(Tester.MERVST.DC01V, 0);

                // WaitNEW()
                wait.ms(1000);

                // : MCti() >> [HodnotaProm]
                double data;
                // A single MCti reading fills data, and the same value is stored as both
                // U_Z5_Z6_MIN and U_Z5_Z6_MAX, so the two table entries are always equal.
                MCti(out data);
                frm.Uloz_do_table(parameter, data.ToString(), 2);

                // : MCti() >> [HodnotaProm]
                frm.Uloz_do_table("U_Z5_Z6_MAX", data.ToString(), 2);

                // Vypnutí testu //Vypni testovací relé
                OdpojSignal();
            }

            /// <summary>
            /// Despite its name, this routine first stores a KalibZ0q result as KALIBZ0P_5V (last
            /// argument 3). It then runs four near-identical blocks for D4, D5, D6 and D7. The
            /// blocks differ only in the DMUX channel-2 value (7, 5, 0, 2) and in the BIN pin
            /// switched on (C1_D4_D5_D7_K21, C5_DVERE__K22, C7_TALNELIO__K23, C4__K21_20__SIGN). In
            /// each block the pin is set with true, DC01V is selected, the routine waits 500 ms and
            /// reads, and the single-argument BINNastav call for that pin comes before the value is
            /// stored under the block's MIN and MAX names. In total it writes nine table entries.
            /// </summary>
            static void U_D4_MIN()
            {
                // parameter is reassigned before each block, so every Uloz_do_table(parameter, …)
                // call writes under the name assigned most recently.
                string parameter = "KALIBZ0P_5V";

                //  MUX = 7:0 = RVOLT.B_R-S_TALNELIO_V211b;
                MUXNastav(Tester.MUX0._5V__D3, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.NC,
                           Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.D8_9__C11_12, Tester.MUX7.NC);

                // DMUX = 7:0 = U_D4_MIN;
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);

                // B_RS_TALNELIO_V212b
                BINNastav(0);

                // Z: I_VST>0.100 B_RS_TALNELIO_V213b
                ZNastav(5, 0);

                // Nastav měřicí funkci MOD=1, ST=1, WT=0 B_RS_TALNELIO_V214b
                MNastav(Tester.MERVST.DC01V, 0);

                // Čekej 1 s B_RS_TALNELIO_V215b
                wait.ms(1000);

                // Kompenzace naměřené hodnoty
                double pom = KalibZ0q(5, 0.2);
                // ZNastav(5, 0) is issued again right after KalibZ0q returns, with the same
                // arguments used before calibration, so the MUX change that follows starts from
                // that setting. pom keeps the calibration result until the first MCti overwrites
                // it.
                ZNastav(5, 0);

                //naměřené hodnoty z D4
                frm.Uloz_do_table(parameter, pom.ToString(), 3);

                // Nastavení MUXU
                parameter = "U_D4_MIN";
                // MUX = 7:0 = RVOLT.B_R-S_TALNELIO_V218b;
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2._5V__D6__M03, Tester.MUX3.NC,
                           Tester.MUX4._5V__D2_D4_D5_D7__S21, Tester.MUX5.NC, Tester.MUX6.NC, Tester.MUX7.NC);

                // DMUX = 7:0 = U_D4_MIN;
                DMUXNastav(0, 0, 7, 0, 2, 0, 0, 0);

                // B_RS_TALNELIO_V219b
                ZNastav(5, 0);

                // Čekej 1 s B_RS_TALNELIO_V220b
                wait.ms(100);

                // BIN=x1xxx000
                BINNastav(Tester.BINPIN.KOND_C1_C4_C5_C7, true);

                // Čekej 1 s B_RS_TALNELIO_V222b
                wait.ms(100);

                // BIN=xx0xx001    KOND_C1
                BINNastav(Tester.BINPIN.C1_D4_D5_D7_K21, true);

                // Nastav měřicí funkci MOD=1, ST=1, WT=0 B_RS_TALNELIO_V223b
                MNastav(Tester.MERVST.DC01V, 0);

                // Čekej 1 s B_RS_TALNELIO_V224b
                wait.ms(500);

                // :MCti()  >> [HodnotaProm]
                MCti(out pom);

                // BIN=xx0xx000
                BINNastav((ushort)Tester.BINPIN.C1_D4_D5_D7_K21);

                // parameter; // :MCti()  >> [HodnotaProm]
                frm.Uloz_do_table(parameter, pom.ToString(), 2);

                // MAX=U_D4_MAX; // HodnotaProm;
                frm.Uloz_do_table("U_D4_MAX", pom.ToString(), 2);



                // Nastavení MUXU
                parameter = "U_D5_MIN";
                // MUX = 7:0 = RVOLT.B_R-S_TALNELIO_V218b;
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2._5V__D6__M03, Tester.MUX3.NC,
                           Tester.MUX4._5V__D2_D4_D5_D7__S21, Tester.MUX5.NC, Tester.MUX6.NC, Tester.MUX7.NC);

                // DMUX = 7:0 = U_D5_MIN;
                DMUXNastav(0, 0, 5, 0, 2, 0, 0, 0);

                // Čekej 1 s B_RS_TALNELIO_V220b
                wait.ms(100);

                // BIN=xx0xx010 KOND_C5
                BINNastav(Tester.BINPIN.C5_DVERE__K22, true);

                // Nastav měřicí funkci MOD=1, ST=1, WT=0 B_RS_TALNELIO_V223b
                MNastav(Tester.MERVST.DC01V, 0);

                // Čekej 1 s B_RS_TALNELIO_V224b
                wait.ms(500);

                // :MCti()  >> [HodnotaProm]
                MCti(out pom);

                // BIN=xx0xx000
                BINNastav((ushort)Tester.BINPIN.C5_DVERE__K22);

                // parameter; // :MCti()  >> [HodnotaProm]
                frm.Uloz_do_table(parameter, pom.ToString(), 2);

                // MAX=U_D5_MAX; // HodnotaProm;
                frm.Uloz_do_table("U_D5_MAX", pom.ToString(), 2);




                // Nastavení MUXU
                parameter = "U_D6_MIN";
                // MUX = 7:0 = RVOLT.B_R-S_TALNELIO_V218b;
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2._5V__D6__M03, Tester.MUX3.NC,
                           Tester.MUX4._5V__D2_D4_D5_D7__S21, Tester.MUX5.NC, Tester.MUX6.NC, Tester.MUX7.NC);

                // DMUX = 7:0 = U_D6_MIN;
                DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0);

                // Čekej 1 s B_RS_TALNELIO_V220b
                wait.ms(100);

                // BIN=xx0xx100 KOND_C7
                BINNastav(Tester.BINPIN.C7_TALNELIO__K23, true);

                // Nastav měřicí funkci MOD=1, ST=1, WT=0 B_RS_TALNELIO_V223b
                MNastav(Tester.MERVST.DC01V, 0);

                // Čekej 1 s B_RS_TALNELIO_V224b
                wait.ms(500);

                // :MCti()  >> [HodnotaProm]
                MCti(out pom);

                // BIN=xx0xx000
                BINNastav((ushort)Tester.BINPIN.C7_TALNELIO__K23);

                // parameter; // :MCti()  >> [HodnotaProm]
                frm.Uloz_do_table(parameter, pom.ToString(), 2);

                // MAX=U_D6_MAX; // HodnotaProm;
                frm.Uloz_do_table("U_D6_MAX", pom.ToString(), 2);




                // Nastavení MUXU
                parameter = "U_D7_MIN";
                // MUX = 7:0 = RVOLT.B_R-S_TALNELIO_V218b;
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2._5V__D6__M03, Tester.MUX3.NC,
                           Tester.MUX4._5V__D2_D4_D5_D7__S21, Tester.MUX5.NC, Tester.MUX6.NC, Tester.MUX7.NC);

                // DMUX = 7:0 = U_D7_MIN;
                DMUXNastav(0, 0, 2, 0, 2, 0, 0, 0);

                // Čekej 1 s B_RS_TALNELIO_V220b
                wait.ms(100);

                // BIN=xx0x1000 KOND_C4
                BINNastav(Tester.BINPIN.C4__K21_20__SIGN, true);

                // Nastav měřicí funkci MOD=1, ST=1, WT=0 B_RS_TALNELIO_V223b
                MNastav(Tester.MERVST.DC01V, 0);

                // Čekej 1 s B_RS_TALNELIO_V224b
                wait.ms(500);

                // :MCti()  >> [HodnotaProm]
                MCti(out pom);

                // BIN=xx0xx000
                BINNastav((ushort)Tester.BINPIN.C4__K21_20__SIGN);

                // parameter; // :MCti()  >> [HodnotaProm]
                frm.Uloz_do_table(parameter, pom.ToString(), 2);

                // MAX=U_D7_MAX; // HodnotaProm;
                frm.Uloz_do_table("U_D7_MAX", pom.ToString(), 2);

                // Vypnutí testu //Vypni testovací relé
                OdpojSignal();
            }

            /// <summary>
            /// Two quantities come from one setup. First the DC1m1 reading is taken after
            /// REL_PRIPR_TEST, C3_ZAT and ZAT2 are switched on, each 100 ms apart. Then, without
            /// changing MUX or BIN, the range is switched to DC01V and a second reading is divided
            /// by the first.
            /// </summary>
            static void Ivst_zat2_MIN()
            {
                string parameter = "Ivst_zat2_MIN";

                // MUX = 7:0 = RVOLT.B_R-S_TALNELIO_V211b;
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.VST__R3_4, Tester.MUX2.NC, Tester.MUX3.NC,
                           Tester.MUX4.NC, Tester.MUX5.ZAT__P1, Tester.MUX6.NC, Tester.MUX7.NC);

                // DMUX = 7:0 = Ivst_zat2_MIN;
                DMUXNastav(0, 1, 0, 0, 0, 6, 0, 0);

                // Z: IZAT.B_R-S_TALNELIO_V212b
                ZNastav(6, 0);

                // WaitNEW() //Pockej 100 ms
                wait.ms(100);

                // BIN=xx1xx000 //Zapni test
                BINNastav(Tester.BINPIN.REL_PRIPR_TEST, true);

                // WaitNEW() //Pockej 100 ms
                wait.ms(100);

                // KOND_C3
                BINNastav(Tester.BINPIN.C3_ZAT, true);

                // WaitNEW() //Pockej 100 ms
                wait.ms(100);

                // Zátěž 2
                BINNastav(Tester.BINPIN.ZAT2, true);

                // Nastav měřicí funkci //Nastavení měřícího invertovaného rozsahu
                // MOD= 5 , ST = 0
                MNastav(Tester.MERVST.DC1m1, 0);

                // WaitNEW() //Pockej 1000 ms
                wait.ms(1000);

                // data receives the DC1m1 reading, and promX keeps a copy because data is
                // overwritten by the next MCti.
                double data;
                MCti(out data);
                double promX = data;
                frm.Uloz_do_table(parameter, data.ToString(), 2);

                // parameter; // : MCti()  >> [HodnotaProm]
                // MAX=Ivst_zat2_MAX;
                frm.Uloz_do_table("Ivst_zat2_MAX", data.ToString(), 2);

                // From here parameter names the derived ratio, not a direct reading.
                parameter = "U_R1_R2_F1_MIN";

                // MOD=1 ST=1 //Nastavení měřícího rozsahu
                MNastav(Tester.MERVST.DC01V, 0);
                // WaitNEW() //Čekej 100ms
                wait.ms(100);

                //  MCti() >> [HodnotaProm0]:Hodnota naměřené 
                MCti(out data);
                // promX becomes the DC01V reading divided by the DC1m1 reading. For example, 2.4 /
                // 0.012 gives 200. If the first reading is 0, the double division gives Infinity
                // (or NaN for 0/0), and that text is what gets stored.
                promX = data / promX;
                // The ratio is stored under both U_R1_R2_F1_MIN and U_R1_R2_F1_MAX.
                frm.Uloz_do_table(parameter, promX.ToString(), 2);

                // MAX=U_R1_R2_F1_MAX;
                frm.Uloz_do_table("U_R1_R2_F1_MAX", promX.ToString(), 2);

                // BIN = xxxxxxxx  
                OdpojSignal();
            }

            /// <summary>
            /// The first phase stores a calibration value as KALIBZ0P_19_5V (last argument 3) using
            /// MUX7 _19_5V__S14 and DMUX channel 7 = 1, after a 2 s wait on the DC20V range. The
            /// second phase switches MUX3 to _5V__C2__S35 and sets BIN pins C8 and
            /// KOND_C1_C4_C5_C7. It reads on DC20V and stores the reading multiplied by 16.
            /// </summary>
            static void U_Z1_MIN()
            {
                // : HodnotaProm
                string parameter = "KALIBZ0P_19_5V";
                // HodnotaProm first holds the calibration result and is then overwritten by the
                // MCti reading.
                double HodnotaProm;

                // MUX = 7:0 = RVOLT.B_R-S_TALNELIO_V211b;
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.NC,
                           Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.D8_9__C11_12, Tester.MUX7._19_5V__S14);

                // DMUX = 7:0 = KALIBZ0P_19_5V
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 1);

                // BIN = xxxxxxxx
                BINNastav(0);

                //  Z: I_VST_MAX B_RS_TALNELIO_V212b
                ZNastav(10.5, 0);

                // MOD=0, ST=0, WT=0  //Nastavení měřícího rozsahu
                MNastav(Tester.MERVST.DC20V, 0);

                // WaitNEW()  //Pockej 2000 ms
                wait.ms(2000);

                // Kompenzace naměřené hodnoty
                KalibZ0q(0, 0);
                // Only the return value of this three-argument call on tester is stored. The
                // result of the two-argument KalibZ0q(0, 0) call just above is not kept.
                HodnotaProm = tester.KalibZ0q(1.21875, 10.5, 0.02);
                // ZNastav(10.5, 0) is repeated after calibration with the same values as before
                // it.
                ZNastav(10.5, 0);

                // : MCti()  >> [HodnotaProm]
                // parameter; // PARAMETR  
                frm.Uloz_do_table(parameter, HodnotaProm.ToString(), 3);

                // Nastavení MUXU
                parameter = "U_Z1_MIN";
                // MUX = 7:0 = RVOLT.B_R-S_TALNELIO_V211b;
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3._5V__C2__S35,
                           Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.D8_9__C11_12, Tester.MUX7.NC);

                // DMUX = 7:0 = U_Z1_MIN;
                DMUXNastav(0, 0, 0, 4, 0, 0, 0, 1);

                // BIN=1xxxxxxx KOND_C8
                BINNastav(Tester.BINPIN.C8, true);

                // WaitNEW() B_RS_TALNELIO_V112b //Čekej 100 ms
                wait.ms(100);

                // BIN=x1xxxxxx :Filtr-Normal;
                BINNastav(Tester.BINPIN.KOND_C1_C4_C5_C7, true);

                // Nastav měřicí funkci B_RS_TALNELIO_V302b
                MNastav(Tester.MERVST.DC20V, 0);

                // WaitNEW() B_RS_TALNELIO_V303b
                wait.ms(1000);

                // naměř hodnotu
                MCti(out HodnotaProm);
                // The stored value is 16 times the reading, for example 0.75 read gives 12 stored
                // under both U_Z1_MIN and U_Z1_MAX.
                HodnotaProm *= 16;
                frm.Uloz_do_table(parameter, HodnotaProm.ToString(), 2);

                // MAX=U_Z1_MAX; // HodnotaProm;
                frm.Uloz_do_table("U_Z1_MAX", HodnotaProm.ToString(), 2);

                // Vypnutí testu //Vypni testovací relé
                OdpojSignal();
            }

            /// <summary>
            /// The routine stores five parameter pairs in sequence. U_TP5_ON comes from
            /// MCtiZ0Nastav and U_TP5_OFF from a plain MCti, both scaled by 16. U_TP7_OFF comes
            /// after moving MUX3 to _5V__U_REF and DMUX channel 3 to 1. I_OMEZ is read on the DC1m1
            /// range without touching MUX. Each pair stores one reading under both its MIN and MAX
            /// name.
            /// </summary>
            static void U_TP5_ON_MIN()
            {
                // parameter is passed into MCtiZ0Nastav as well as used as the table key, and is
                // later reassigned to U_TP7_OFF_MIN and I_OMEZ_MIN.
                string parameter = "U_TP5_ON_MIN";

                // MUX = 7:0 = RVOLT.B_R-S_TALNELIO_V211b;
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3._5V__C2__S35,
                           Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.D8_9__C11_12, Tester.MUX7.NC);

                // DMUX = 7:0 = U_TP5_ON_MIN;
                DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0);

                // Z: 7.7 B_RS_TALNELIO_V304b
                ZNastav(7.7, 0);

                // BIN=x1xxxxxx
                BINNastav(Tester.BINPIN.KOND_C1_C4_C5_C7, true);

                // MOD=0, ST=0, WT=200 B_RS_TALNELIO_V305b
                MNastav(Tester.MERVST.DC20V, 0);

                // WaitNEW() B_RS_TALNELIO_V306b
                wait.ms(200);

                // CyklickyTest1()
                double pom;
                // MCtiZ0Nastav returns its value through out pom. Its 7.7 argument matches the
                // ZNastav(7.7, 0) call above.
                MCtiZ0Nastav(parameter, out pom, 7.7, 10, 0.24, 3, 200);
                // Scaling by 16: a result of 0.48 is stored as 7.68, with last argument 3, for
                // both U_TP5_ON names.
                pom *= 16;
                frm.Uloz_do_table(parameter, pom.ToString(), 3);

                // MIN=U_TP5_ON_MIN;  MAX=U_TP5_ON_MAX;
                frm.Uloz_do_table("U_TP5_ON_MAX", pom.ToString(), 3);

                // MOD=0, WT=200 // MCti(); >> [HodnotaProm]
                MCti(out pom);
                // No MUX, DMUX, BIN or range call is made between the ON and OFF readings in this
                // method, and the OFF reading gets the same ×16 scaling.
                pom *= 16;

                // MIN=U_TP5_OFF_MIN;
                frm.Uloz_do_table("U_TP5_OFF_MIN", pom.ToString(), 3);

                // MAX=U_TP5_OFF_MAX;
                frm.Uloz_do_table("U_TP5_OFF_MAX", pom.ToString(), 3);

                // Nastavení MUXU
                parameter = "U_TP7_OFF_MIN";
                // MUX = 7:0 = RVOLT.B_R-S_TALNELIO_V307b;
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3._5V__U_REF,
                           Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.D8_9__C11_12, Tester.MUX7.NC);

                // DMUX = 7:0 = U_TP7_OFF_MIN;
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);

                // MOD=1, ST=0, WT=200 B_RS_TALNELIO_V308b
                MNastav(Tester.MERVST.DC01V, 0);

                // WaitNEW() B_RS_TALNELIO_V177b
                wait.ms(1000);

                // : MCti() >> [HodnotaProm]
                MCti(out pom);

                // parameter; // : HodnotaProm
                frm.Uloz_do_table(parameter, pom.ToString(), 2);

                // MAX=U_TP7_OFF_MAX; // HodnotaProm;
                frm.Uloz_do_table("U_TP7_OFF_MAX", pom.ToString(), 2);

                // Nastavení
                parameter = "I_OMEZ_MIN";
                // MOD=5, ST=0, WT=200
                MNastav(Tester.MERVST.DC1m1, 0);

                // WaitNEW() B_RS_TALNELIO_V178b
                wait.ms(100);

                // : MCti() >> [HodnotaProm]
                MCti(out pom);

                // parameter; // : HodnotaProm
                frm.Uloz_do_table(parameter, pom.ToString(), 2);

                // MAX=I_OMEZ_MAX; // HodnotaProm;
                frm.Uloz_do_table("I_OMEZ_MAX", pom.ToString(), 2);

                // Vypnutí testu //Vypni testovací relé
                OdpojSignal();
            }
        }
        /// <summary>
        /// Runs the LED board tests. Parametry selects and dispatches rows, KALIBZ0P_5V performs
        /// every measurement this class knows, and OdpojSignal resets the tester afterwards.
        /// </summary>
        public static class B_IB_LED
        {
            const int repeatCom = 20;
            /// <summary>
            /// Runs every selected, not yet measured row against the tester opened with board code
            /// "PPZ343".
            /// </summary>
            static public void Parametry()
            {
                DataTable mainDt = frm.grid.DataSource as DataTable;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken.
                    // Otherwise the empty filter makes DataTable.Select return all rows.
                    DataRow[] rows = mainDt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Returning here still runs the finally block, so Tester_Close is called even
                    // though Tester_Open has not been.
                    if (rows == null || rows.Length.Equals(0)) return;

                    // The tester is opened once for the whole loop, not once per row.
                    Tester_Open("PPZ343", 10);
                    foreach (DataRow row in rows)    // prochází všemi vybranými řádky
                    {
                        string parametr = row["PARAMETR"].ToString();
                        // A row is skipped when its PARAMETR is empty or Namereno returns a
                        // non-empty string for it.
                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr)))
                        {
                            // parametr není nastavený nebo je již naměřený, pokračuje na další
                            continue;
                        }

                        frm.Blikej_gridem(parametr);
                        // There is no default branch, so a name that matches no case is only
                        // passed to Blikej_gridem and nothing is measured for it.
                        switch (parametr)
                        {
                            // All three identification names run the same Tester_identif call.
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            // All nine names lead to KALIBZ0P_5V, which writes a value for every
                            // one of them in one pass. Whether the remaining rows of the group are
                            // then skipped depends on what Namereno reports for them.
                            case "KALIBZ0P_5V":
                            case "I_LED_MIN":
                            case "I_LED_MAX":
                            case "U_LED1_MIN":
                            case "U_LED1_MAX":
                            case "U_LED2_MIN":
                            case "U_LED2_MAX":
                            case "U_LED3_MIN":
                            case "U_LED3_MAX":
                                KALIBZ0P_5V();
                                break;
                        }
                    }
                }
                finally
                {
                    // Tester_Close runs after a normal finish, after the early return, and when
                    // any routine throws.
                    Tester_Close();
                }
            }
            /// <summary>
            /// Three stages. First a KalibZ0q(5, 0.2) result is stored as KALIBZ0P_5V, with MUX0
            /// and MUX2 set and DMUX channels 0 and 2 at 7. Then I_LED is read on DC1m1 with every
            /// MUX at NC and DMUX all zero. Finally U_LED1, U_LED2 and U_LED3 are read on DC01V,
            /// each pairing MUX0 _5V__D3 with one LED channel (DMUX channel 4 = 5, channel 4 = 2,
            /// channel 6 = 5). No BIN pin is switched in this method before OdpojSignal.
            /// </summary>
            static void KALIBZ0P_5V()
            {
                // parameter is reassigned before each stage. Each reading is stored under its MIN
                // name and repeated under the literal MAX name.
                string parameter = "KALIBZ0P_5V";

                //  MUX = 7:0 = RVOLT.B_IB_LED_V128b;
                MUXNastav(Tester.MUX0._5V__D3, Tester.MUX1.NC, Tester.MUX2._D6__D7_Z5_MIN,
                            Tester.MUX3.NC, Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.NC, Tester.MUX7.NC);

                // DMUX = 7:0 = odpojeno;
                //            = 1:0 Test_GND + Test_S10
                DMUXNastav(7, 0, 7, 0, 0, 0, 0, 0);

                // Z: 5 B_IB_LED_V130b
                ZNastav(5, 0);

                // Nastav měřicí funkci MOD=1, ST=1, WT=0
                MNastav(Tester.MERVST.DC01V, 0);

                // Čekej 1 s B_IB_LED_V206b
                wait.ms(1000);

                // Kompenzace naměřené hodnoty
                double pom = KalibZ0q(5, 0.2);

                //naměřené hodnoty z D4
                frm.Uloz_do_table(parameter, pom.ToString(), 3);


                // Nastavení MUXU
                parameter = "I_LED_MIN";
                // MUX = 7:0 = odpojeno;
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.NC,
                            Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.NC, Tester.MUX7.NC);

                // DMUX = 7:0 = odpojeno;
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                // Z: 5 B_IB_LED_V130b
                ZNastav(5, 0);

                // Nastav měřicí funkci MOD=5, ST=0, WT=0
                MNastav(Tester.MERVST.DC1m1, 0);

                // Čekej 1 s B_IB_LED_V206b
                wait.ms(100);

                // : MCti()
                MCti(out pom);

                // HodnotaProm
                frm.Uloz_do_table(parameter, pom.ToString(), 2);

                // MAX=I_LED_MAX;
                frm.Uloz_do_table("I_LED_MAX", pom.ToString(), 2);

                // Nastavení MUXU
                parameter = "U_LED1_MIN";
                // MUX = 7:0 = RVOLT.B_IB_LED_V128b;
                MUXNastav(Tester.MUX0._5V__D3, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.NC,
                            Tester.MUX4._5V__LED1, Tester.MUX5.NC, Tester.MUX6.NC, Tester.MUX7.NC);

                // DMUX = 7:0 = odpojeno;
                //         = 4 :LED1
                DMUXNastav(7, 0, 0, 0, 5, 0, 0, 0);

                // Nastav měřicí funkci MOD=5, ST=0, WT=0
                MNastav(Tester.MERVST.DC01V, 0);

                // Čekej 1 s B_IB_LED_V127b
                wait.ms(100);

                // : MCti()
                MCti(out pom);

                // HodnotaProm
                frm.Uloz_do_table(parameter, pom.ToString(), 2);

                // MAX=U_LED1_MAX;
                frm.Uloz_do_table("U_LED1_MAX", pom.ToString(), 2);


                // Nastavení MUXU
                parameter = "U_LED2_MIN";
                // MUX = 7:0 = RVOLT.B_IB_LED_V128b;
                MUXNastav(Tester.MUX0._5V__D3, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.NC,
                            Tester.MUX4._5V__LED2, Tester.MUX5.NC, Tester.MUX6.NC, Tester.MUX7.NC);

                // DMUX = 7:0 = odpojeno;
                //         = 2 :LED2
                DMUXNastav(7, 0, 0, 0, 2, 0, 0, 0);

                // Nastav měřicí funkci MOD=5, ST=0, WT=0
                MNastav(Tester.MERVST.DC01V, 0);

                // Čekej 1 s B_IB_LED_V127b
                wait.ms(100);

                // : MCti()
                MCti(out pom);

                // HodnotaProm
                frm.Uloz_do_table(parameter, pom.ToString(), 2);

                // MAX=U_LED2_MAX;
                frm.Uloz_do_table("U_LED2_MAX", pom.ToString(), 2);



                // Nastavení MUXU
                parameter = "U_LED3_MIN";
                // MUX = 7:0 = RVOLT.B_IB_LED_V128b;
                MUXNastav(Tester.MUX0._5V__D3, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.NC,
                            Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6._5V__LED3, Tester.MUX7.NC);

                // DMUX = 7:0 = odpojeno;
                //         = 5 :LED3
                DMUXNastav(7, 0, 0, 0, 0, 0, 5, 0);

                // Nastav měřicí funkci MOD=5, ST=0, WT=0
                MNastav(Tester.MERVST.DC01V, 0);

                // Čekej 1 s B_IB_LED_V127b
                wait.ms(100);

                // : MCti()
                MCti(out pom);

                // HodnotaProm
                frm.Uloz_do_table(parameter, pom.ToString(), 2);

                // MAX=U_LED3_MAX;
                frm.Uloz_do_table("U_LED3_MAX", pom.ToString(), 2);


                // Vypnutí testu //Vypni testovací relé
                OdpojSignal();

            }

            /// <summary>
            /// The reset order is BIN zero, ZNastav(0, 0), MUX6 on D8_9__C11_12 with all other MUX
            /// at NC, and DMUX all zero. A separator and message are then printed to the monitor.
            /// </summary>
            static void OdpojSignal()
            {
                // BIN=xxxxxxxx
                BINNastav(0);

                // Z: 0
                ZNastav(0, 0);

                // MUX = 7:0 = GND
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.NC,
                           Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.D8_9__C11_12, Tester.MUX7.NC);

                // DMUX = 7:0 = 0;
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                // Vypnutí testu
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                // The 200 ms pause follows the reset, so the next routine's settings begin at
                // least that long after it.
                wait.ms(200);
            }
        }

        public static partial class B_RS_DNZ
        {
            private const int repeatCom = 20;

            /// <summary>
            /// Dispatches the same way as B_IB_LED.Parametry, with board code "PPZ329" and more
            /// parameter groups. Each group of MIN/MAX names runs one routine.
            /// </summary>
            public static void Parametry()
            {
                DataTable mainDt = frm.grid.DataSource as DataTable;
                try
                {
                    DataRow[] rows = mainDt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Returning here still passes through finally and calls Tester_Close.
                    if (rows == null || rows.Length.Equals(0)) return;

                    Tester_Open("PPZ329", 10);
                    foreach (DataRow row in rows)    // prochází všemi vybranými řádky
                    {
                        string parametr = row["PARAMETR"].ToString();
                        // Rows with an empty name, or with a non-empty Namereno result, are
                        // skipped.
                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr)))
                        {
                            // parametr není nastavený nebo je již naměřený, pokračuje na další
                            continue;
                        }

                        frm.Blikej_gridem(parametr);
                        // Names outside these cases only go to Blikej_gridem, since the switch has
                        // no default.
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;

                            case "U_TP5_TP4_Z1_MIN":
                            case "U_TP5_TP4_Z1_MAX":
                                U_TP5_TP4_Z1_MIN();
                                break;

                            // I_IZ0P1_MIN writes values for all six names in this group.
                            case "I_IZ0P1_MIN":
                            case "I_IZ0P1_MAX":
                            case "U_TP1_2_UBYT_MIN":
                            case "U_TP1_2_UBYT_MAX":
                            case "U_TP2_5_UBYT_MIN":
                            case "U_TP2_5_UBYT_MAX":
                                I_IZ0P1_MIN();
                                break;

                            case "U_TP9_TP12_Z2Z3_MIN":
                            case "U_TP9_TP12_Z2Z3_MAX":
                                U_TP9_TP12_Z2Z3_MIN();
                                break;

                            // These ten names, including I_IZ0P2, are all handled by one call to
                            // U_TP7_TP12_MIN.
                            case "U_TP7_TP12_MIN":
                            case "U_TP7_TP12_MAX":
                            case "U_TP10_TP12_MIN":
                            case "U_TP10_TP12_MAX":
                            case "U_TP15_TP12_MIN":
                            case "U_TP15_TP12_MAX":
                            case "U_TP17_TP12_MIN":
                            case "U_TP17_TP12_MAX":
                            case "I_IZ0P2_MIN":
                            case "I_IZ0P2_MAX":
                                U_TP7_TP12_MIN();
                                break;

                            // These fourteen ZAT240 and I_IZ0P3 names are all handled by one call
                            // to U_TP7_TP12_ZAT240_MIN.
                            case "U_TP7_TP12_ZAT240_MIN":
                            case "U_TP7_TP12_ZAT240_MAX":
                            case "U_TP9_TP12_ZAT240_MIN":
                            case "U_TP9_TP12_ZAT240_MAX":
                            case "U_TP9_TP13_ZAT240_MIN":
                            case "U_TP9_TP13_ZAT240_MAX":
                            case "U_TP14_TP15_ZAT240_MIN":
                            case "U_TP14_TP15_ZAT240_MAX":
                            case "U_TP15_TP12_ZAT240_MIN":
                            case "U_TP15_TP12_ZAT240_MAX":
                            case "U_TP17_TP12_ZAT240_MIN":
                            case "U_TP17_TP12_ZAT240_MAX":
                            case "I_IZ0P3_MIN":
                            case "I_IZ0P3_MAX":
                                U_TP7_TP12_ZAT240_MIN();
                                break;

                            case "U_TP17_TP12_Z5Z6_MIN":
                            case "U_TP17_TP12_Z5Z6_MAX":
                                U_TP17_TP12_Z5Z6_MIN();
                                break;

                            // All eight ZAT6K2 names run U_TP22_TP18_ZAT6K2_MIN.
                            case "U_TP22_TP18_ZAT6K2_MIN":
                            case "U_TP22_TP18_ZAT6K2_MAX":
                            case "U_TP22_TP19_ZAT6K2_MIN":
                            case "U_TP22_TP19_ZAT6K2_MAX":
                            case "U_TP22_TP20_ZAT6K2_MIN":
                            case "U_TP22_TP20_ZAT6K2_MAX":
                            case "U_TP22_TP21_ZAT6K2_MIN":
                            case "U_TP22_TP21_ZAT6K2_MAX":
                                U_TP22_TP18_ZAT6K2_MIN();
                                break;
                        }
                    }
                }
                finally
                {
                    // Also runs when U_TP5_TP4_Z1_MIN throws, so the tester is closed even though
                    // the loop stops there.
                    Tester_Close();
                }
            }

            /// <summary>
            /// Follows the same reset order and 200 ms pause as B_IB_LED.OdpojSignal.
            /// </summary>
            static void OdpojSignal()
            {
                // BIN=xxxxxxxx
                BINNastav(0);

                // Z: 0
                ZNastav(0, 0);

                // MUX = 7:0 = GND
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.NC,
                           Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.D8_9__C11_12, Tester.MUX7.NC);

                // DMUX = 7:0 = 0;
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                // Vypnutí testu
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }

            /// <summary>
            /// A KalibZ1q stage comes before the measurement. The measurement then moves MUX0, MUX1
            /// and MUX7 and passes REL_PRIPR_TEST to the single-argument BINNastav. The result is
            /// checked, and a failed check stops the whole run.
            /// </summary>
            static void U_TP5_TP4_Z1_MIN()
            {
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.NC,
                            Tester.MUX4.VST__C17, Tester.MUX5.NC, Tester.MUX6.D8_9__C11_12, Tester.MUX7.NC);
                // DMUX channel 4 = 5 and channel 6 = 1 are set for the KalibZ1q stage only and are
                // replaced at the next DMUXNastav call.
                DMUXNastav(0, 0, 0, 0, 5, 0, 1, 0);

                // Quick CEK DALSI Z0
                ZNastav(0, 10);

                // B_RS_DNZ_V605b = 1s
                MNastav(Tester.MERVST.DC01V, 0);
                wait.ms(1000);

                // CEK DALSI Z0
                KalibZ1q(10, 0.2);

                string parametr = "U_TP5_TP4_Z1_MIN";
                MUXNastav(Tester.MUX0._5V, Tester.MUX1.TP5_TP4, Tester.MUX2.NC, Tester.MUX3.NC,
                            Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.D8_9__C11_12, Tester.MUX7._12_15V);
                DMUXNastav(1, 3, 0, 0, 0, 0, 1, 3);
                BINNastav((ushort)Tester.BINPIN.REL_PRIPR_TEST);

                ZNastav(0, 10);
                MNastav(Tester.MERVST.DC01V, 0);
                wait.ms(500);
                // The reading is declared inline with out double data and stored with last
                // argument 3.
                MCti(out double data);
                frm.Uloz_do_table(parametr, data.ToString(), 3);

                frm.Uloz_do_table("U_TP5_TP4_Z1_MAX", data.ToString(), 3);

                // If Stav returns false for either stored name, the Exception is thrown before
                // OdpojSignal, so this method's reset is skipped. The exception leaves the
                // Parametry loop, no further rows are measured, and only the finally block's
                // Tester_Close runs.
                if (!Stav(parametr) || !Stav("U_TP5_TP4_Z1_MAX")) throw new Exception("Nelze pokračovat v měření");

                OdpojSignal();
            }

            /// <summary>
            /// A KalibZ0q(6, 0.2) stage runs first and its result is not stored. Three pairs
            /// follow: I_IZ0P1 on DC1m1 with all MUX at NC and pin KOND_C3; U_TP1_2_UBYT on DC01V
            /// through MUX0 _5V and MUX2 D6_9__A18; U_TP2_5_UBYT through MUX0 _19_5V and MUX2
            /// _7_2V.
            /// </summary>
            static void I_IZ0P1_MIN()
            {
                // KALIBZ0P_7_2V
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2._7_2V, Tester.MUX3.NC,
                            Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.D8_9__C11_12, Tester.MUX7.NC);
                // DMUX channel 2 = 5 and channel 6 = 1 are used only during calibration. They are
                // cleared to all zero before the current reading.
                DMUXNastav(0, 0, 5, 0, 0, 0, 1, 0);
                ZNastav(6, 0);
                MNastav(Tester.MERVST.DC01V, 0);
                wait.ms(1000);

                KalibZ0q(6, 0.2);

                string parametr = "I_IZ0P1_MIN";

                // ZNastav(6, 0) is repeated after calibration with the values used before it.
                ZNastav(6, 0);
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.NC,
                            Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.NC, Tester.MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                // The single-argument BINNastav call with KOND_C3 comes right before the DC1m1
                // range is selected and the current is read.
                BINNastav((ushort)Tester.BINPIN.KOND_C3);
                MNastav(Tester.MERVST.DC1m1, 0);
                wait.ms(500);
                // The current reading is stored under both I_IZ0P1 names with last argument 3.
                MCti(out double data);
                frm.Uloz_do_table(parametr, data.ToString(), 3);

                frm.Uloz_do_table("I_IZ0P1_MAX", data.ToString(), 3);

                //// U_TP1_2_UBYT
                parametr = "U_TP1_2_UBYT_MIN";
                // DMUX is set to all zero for this reading as well, so only the MUX changes
                // between the current and voltage readings.
                MUXNastav(Tester.MUX0._5V, Tester.MUX1.NC, Tester.MUX2.D6_9__A18, Tester.MUX3.NC,
                    Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.NC, Tester.MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.DC01V, 0);
                wait.ms(500);
                MCti(out data);

                frm.Uloz_do_table(parametr, data.ToString(), 3);

                frm.Uloz_do_table("U_TP1_2_UBYT_MAX", data.ToString(), 3);

                //// U_TP2_5_UBYT
                parametr = "U_TP2_5_UBYT_MIN";
                // The last MNastav call in this method is the DC01V one above, so no range call is
                // made for this reading.
                MUXNastav(Tester.MUX0._19_5V, Tester.MUX1.NC, Tester.MUX2._7_2V, Tester.MUX3.NC,
                    Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.NC, Tester.MUX7.NC);
                // DMUX channel 0 = 1 is the only DMUX change from the previous step.
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(500);
                MCti(out data);

                frm.Uloz_do_table(parametr, data.ToString(), 3);

                frm.Uloz_do_table("U_TP2_5_UBYT_MAX", data.ToString(), 3);

                // All six values are written before the reset.
                OdpojSignal();
            }

            /// <summary>
            /// ZNastav(14.6, 13) is called before the multiplexers are set, unlike the other
            /// routines. A single DC01V reading with MUX1 _12_15V, DMUX channel 1 = 6 and pin
            /// KOND_C8 is stored under both Z2Z3 names.
            /// </summary>
            static void U_TP9_TP12_Z2Z3_MIN()
            {
                string parametr = "U_TP9_TP12_Z2Z3_MIN";

                ZNastav(14.6, 13);
                MUXNastav(Tester.MUX0.NC, Tester.MUX1._12_15V, Tester.MUX2.NC, Tester.MUX3.NC,
                    Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.D8_9__C11_12, Tester.MUX7.NC);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                BINNastav((ushort)Tester.BINPIN.KOND_C8);

                MNastav(Tester.MERVST.DC01V, 0);
                wait.ms(500);
                // The 500 ms wait after MNastav is the only delay between setup and this reading.
                MCti(out double data);

                frm.Uloz_do_table(parametr, data.ToString(), 3);

                frm.Uloz_do_table("U_TP9_TP12_Z2Z3_MAX", data.ToString(), 3);

                // The reset runs only after both values are stored.
                OdpojSignal();
            }
        }
    }
}
