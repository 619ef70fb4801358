using System;
using GenDB;
using Ciselniky;
using EEPROM;
using Tester;
using MERRAN = Tester.MERROZSAH;

namespace Testovani
{
    internal static partial class Testy
    {
        /// <summary>
        /// testy Omezovače HB01 na prípravku PPZ143
        /// </summary>
        public static partial class d_omezovace_HB01
        {
            #region RGB-C6
            /// <summary>
            /// Measures the ratio of the C6 voltage to the USB voltage with load pattern 40 on the
            /// binary outputs. The USB reference is read first on DMUX 6/3, then C6 on DMUX 2/1, so
            /// both reads share one supply setting.
            /// </summary>
            private static void RGB1_C6()
            {
                string nazevveliciny = "RGB1-C6_MIN";
                double napetiC6 = 0;
                double napetiUSB = 0;
                ZNastav(3.7, 0);
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.C6, MUX3.NC, MUX4.NC, MUX5.NC,
                          MUX6.USB, MUX7.NC);
                DMUXNastav(0, 0, 6, 0, 0, 0, 3, 0);
                MNastav(MERVST.NAPETI, (int)MERRAN.VST);
                BINNastav((ushort)40);
                wait.ms(200);
                // This read is the divisor of the result below. A zero reading here gives an
                // infinite or NaN result, not an exception.
                CtiPrumer(out napetiUSB, 100, 300);
                DMUXNastav(0, 0, 2, 0, 0, 0, 1, 0);
                CtiPrumer(out napetiC6, 100, 300);
                // Abs keeps the figure positive whatever the polarity of the DMUX path. For
                // example, C6 = 0.05 V and USB = 4.0 V give 160 * 0.05 / 4.0 = 2.0.
                double rezultat = System.Math.Abs(160 * napetiC6 / napetiUSB);
                // MIN and MAX get the same value, so both limit rows of the grid are filled by one
                // measurement.
                frm.Uloz_do_table(nazevveliciny, rezultat.ToString(), 3); //jedna větev je nastavena pro zapis
                frm.Uloz_do_table("RGB1-C6_MAX", rezultat.ToString(), 3); //jedna větev je nastavena pro zapis
            }

            /// <summary>
            /// Same ratio as RGB1_C6 but with load pattern 34 and DMUX 1/2 for the second read.
            /// There is no Abs here, so the sign of the reading is kept.
            /// </summary>
            private static void R_J8_2()
            {
                string nazevveliciny = "R-J8-2_MIN";
                double napetiC6 = 0;
                double napetiUSB = 0;
                ZNastav(3.7, 0);
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.C6, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.USB, MUX7.NC);
                DMUXNastav(0, 0, 6, 0, 0, 0, 3, 0);
                MNastav(MERVST.NAPETI, (int)MERRAN.VST);
                BINNastav((ushort)34);
                wait.ms(200);

                CtiPrumer(out napetiUSB, 100, 300);
                DMUXNastav(0, 0, 1, 0, 0, 0, 2, 0);
                // Unlike RGB1_C6, this waits after switching the DMUX so the second path can
                // settle before averaging.
                wait.ms(200);
                CtiPrumer(out napetiC6, 100, 300);
                // Dividing by a zero USB reading yields infinity or NaN, which is written to the
                // grid unchanged.
                double rezultat_2 = 160 * napetiC6 / napetiUSB;
                frm.Uloz_do_table(nazevveliciny, rezultat_2.ToString(), 3);
                frm.Uloz_do_table("R-J8-2_MAX", rezultat_2.ToString(), 3);
            }

            /// <summary>
            /// generování napětí na U_CP1 - podsvícení displeje "tři prou", je třeba ponechat za vstupem
            /// </summary>
            private static void UBAT()
            {
                string nazevveliciny = "UBAT_MIN";
                double napetiUsb = 0;

                // Starts at 3.7 V nominal. The supply is corrected below from the actual USB
                // reading.
                ZNastav(3.7, 0);
                MNastav(MERVST.NAPETI, (int)MERRAN.VST);

                MUXNastav(MUX0.NC, MUX1.NC, MUX2.C6, MUX3.NC, MUX4.NC,
                          MUX5.NC, MUX6.USB, MUX7.NC);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);

                // nastaveni Bin //
                BINNastav(32);                        //UCP1
                wait.ms(100);

                //ctenu namerene na USB (z DMUX3)
                MCti(out napetiUsb);     //~~2,41V~~2,36
                // KalibraceU returns the supply setting that should bring the USB voltage to 3.7
                // V. It must run before the chip is read so that UBAT is taken at the corrected
                // supply.
                double odchylkaU = KalibraceU(3.7, napetiUsb, 1);
                ZNastav(odchylkaU, 0); //modifikace napětí na ZAS2 pro dosažení napětí na USB 3,7V
                wait.ms(100);

                // This reading is not used further; it only repeats the measurement after the
                // correction.
                MCti(out napetiUsb);
                //nastaveni MUX//
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.UBAT, MUX3.UBAT, MUX4.CPU_UCP1, MUX5.NC, MUX6.USB, MUX7.NC);    //zapojení UBAT do ADC
                DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);
                wait.ms(200);
                // The request words are sent unchanged to SProved. The reply must hold at least 9
                // words, because index 8 is decoded as the chip voltage.
                ushort[] prijimam = { 0x0003, 0x031A, 0xCC69, 0x0000 };

                ushort[] prectene;
                SProved(prijimam, out prectene);
                // The voltage comes from the chip's own register, not from the meter, so this
                // tests the one-wire measurement path.
                double ubat_prectena = Volts_decodeDS2756(prectene[8]);

                frm.Uloz_do_table(nazevveliciny, ubat_prectena.ToString(), 3);
                frm.Uloz_do_table("UBAT_MAX", ubat_prectena.ToString(), 3);
            }

            /// <summary>
            /// generování proudu na U_CP1 - podsvícení baliček, je třeba ponechat za vstupem
            /// </summary>
            private static void IZ20()
            {
                // Current reference: the meter reads the voltage across the reference path, and
                // dividing by 160 gives current. The chip's current register is then read and
                // subtracted.
                string nazevveliciny = "IZ20_1W_ETAL";
                double napetiUsb = 0;
                double napetiR05_ETAL;

                ZNastav(3.7, 0);
                MNastav(MERVST.NAPETI, (int)MERRAN.VST);

                MUXNastav(MUX0.NC, MUX1.NC, MUX2.C6, MUX3.NC, MUX4.NC,
                          MUX5.NC, MUX6.USB, MUX7.NC);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                
                // nastaveni Bin //
                BINNastav(32);                        //UCP1
                wait.ms(100);

                //ctenu namerene na USB (z DMUX3)
                MCti(out napetiUsb);     //~~2,41V~~2,36
                double odchylkaU = KalibraceU(3.7, napetiUsb, 1);
                ZNastav(odchylkaU, 0); //modifikace napětí na ZAS2 pro dosažení napětí na USB 3,7V
                wait.ms(100);               
                
                //nastaveni MUX//
                DMUXNastav(0, 0, 6, 0, 0, 0, 3, 0);
                BINNastav((ushort)34);   //PB8 zapnout zdroj konstatntního proudu //PC2 zapnout podsvícení baliček
                wait.ms(100);
                CtiPrumer(out napetiR05_ETAL, 100, 300);
                // For example, a 0.16 V average gives 0.16 / 160 = 0.001 A.
                double proud = napetiR05_ETAL / 160;

                frm.Uloz_do_table(nazevveliciny, proud.ToString(), 3); //jedna větev je nastavena pro zapis

                nazevveliciny = "IZ20_1W_MIN";
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.UBAT, MUX3.UBAT, MUX4.CPU_UCP1,
                          MUX5.NC, MUX6.USB, MUX7.NC);    //zapojení UBAT do ADC
                DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);
                wait.ms(200);
                ushort[] prijimam = { 0x0003, 0x031A, 0xCC69, 0x0000 };

                ushort[] prectene;
                SProved(prijimam, out prectene);
                // Index 9 of the same reply layout is the current register. It is decoded against
                // R_1Wire, which must match the sense resistor on the board.
                double ibat_prectena = Curr_decodeDS2756(prectene[9], R_1Wire);
                // This is the difference between the fixture reference current and the chip's
                // current, not an absolute current.
                double proud_20 = proud - ibat_prectena;

                frm.Uloz_do_table(nazevveliciny, proud_20.ToString(), 3); //jedna větev je nastavena pro zapis
                frm.Uloz_do_table("IZ20_1W_MAX", proud_20.ToString(), 3); //jedna větev je nastavena pro zapis
            }

            /// <summary>
            /// čítáni stavu registru UBAT se zátěží, ale se zajáhlou LED (UC)
            /// </summary>
            private static void UBAT_B()
            {
                string nazevveliciny = "UBAT_B_MIN";

                // All binary outputs are cleared first, so no load or LED influences this
                // battery-voltage read.
                BINNastav(0);     //taky zajištění, aby nesvíticý obě LED
                //nastaveni MUX//
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.UBAT, MUX3.UBAT, MUX4.CPU_UCP1,
                          MUX5.NC, MUX6.NC, MUX7.NC);    //zapojení UBAT do ADC
                DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);
                wait.ms(200);
                ushort[] prijimam = {0x0003, 0x031A, 0xCC69, 0x0000};

                ushort[] prectene;
                SProved(prijimam, out prectene);
                double ubat_prectena = Volts_decodeDS2756(prectene[8]);

                frm.Uloz_do_table(nazevveliciny, ubat_prectena.ToString(), 3);
                frm.Uloz_do_table("UBAT_B_MAX", ubat_prectena.ToString(), 3);
            }
            #endregion

            #region GB1 - GB2 - C6
            private static void UGB2_IGB2_C6()
            {
                // The voltage is read on DMUX 0, then the meter switches to current mode on the
                // IGB2 path.
                string nazevveliciny = "UGB2";
                double temp = 0;

                BINNastav(0);     //zajištění, aby nesvíticý obě LED
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.C6, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.USB, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.NAPETI, (int)MERRAN.VST);
                wait.ms(200);
                CtiPrumer(out temp, 100, 300);

                frm.Uloz_do_table(nazevveliciny, temp.ToString(), 3); //jedna větev je nastavena pro zapis

                nazevveliciny = "IGB2-C6_MIN";

                MUXNastav(MUX0.NC, MUX1.NC, MUX2.IGB2_UGB2, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.USB, MUX7.NC);
                MNastav(MERVST.PROUD, (int)MERRAN.VST);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                wait.ms(200);
                CtiPrumer(out temp, 100, 300);

                // Scales the meter reading by the fixed divisor 9 and ignores Imin. For example,
                // 0.9 from the meter gives 0.1.
                double temproud = temp / 9;    //imax=(Uout/Rout*rk)-Imin -->Imin zanedbám

                frm.Uloz_do_table(nazevveliciny, temproud.ToString(), 3); //jedna větev je nastavena pro zapis
                frm.Uloz_do_table("IGB2-C6_MAX", temproud.ToString(), 3); //jedna větev je nastavena pro zapis
            }

            /// <summary>
            /// Mirror of UGB2_IGB2_C6 for GB1. Only the MUX2 source and DMUX channel 2 differ.
            /// </summary>
            private static void UGB1_IGB1_C6()
            {
                string nazevveliciny = "UGB1";
                double temp = 0;

                BINNastav(0);     //zajištění, aby nesvíticý obě LED
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.C6, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.USB, MUX7.NC);
                DMUXNastav(0, 0, 2, 0, 0, 0, 0, 0);
                MNastav(MERVST.NAPETI, (int)MERRAN.VST);
                wait.ms(200);
                CtiPrumer(out temp, 100, 300);

                frm.Uloz_do_table(nazevveliciny, temp.ToString(), 3); //jedna větev je nastavena pro zapis

                nazevveliciny = "IGB1-C6_MIN";

                MUXNastav(MUX0.NC, MUX1.NC, MUX2.IGB1_UGB1, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.USB, MUX7.NC);
                DMUXNastav(0, 0, 2, 0, 0, 0, 1, 0);
                // Here the meter mode is changed after the DMUX switch, the reverse of the GB2
                // order. Both are followed by the same 200 ms settle.
                MNastav(MERVST.PROUD, (int)MERRAN.VST);
                wait.ms(200);
                CtiPrumer(out temp, 100, 300);
                double temproud = temp / 9;    //imax=(Uout/Rout*rk)-Imin -->Imin zanedbám

                frm.Uloz_do_table(nazevveliciny, temproud.ToString(), 3); //jedna větev je nastavena pro zapis
                frm.Uloz_do_table("IGB1-C6_MAX", temproud.ToString(), 3); //jedna větev je nastavena pro zapis
            }
            #endregion

            #region UC6
            //!! opraveno 14.,7, 2013
            private static void IZKRAT_UC6()
            {
                // Short-circuit current, taken from the voltage on VST with output 1 driven, then
                // divided by 3.522. For example, 3.522 V gives 1.0 A.
                string nazevveliciny = "IZKRAT_MIN";
                double temp;

                MUXNastav(MUX0.NC, MUX1.NC, MUX2.C6, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.USB, MUX7.NC);
                DMUXNastav(0, 0, 5, 0, 0, 0, 4, 0);     //nastavit D-MUX tak, aby se do Vout propsal IGB true
                MNastav(MERVST.NAPETI, (int)MERRAN.VST);

                BINNastav(1);
                // Only 100 ms settle and a single MCti read, with no averaging, because the value
                // is taken while the short is applied.
                wait.ms(100);
                MCti(out temp); //namerit na VST
                double rezultat = temp / 3.522;

         
                frm.Uloz_do_table(nazevveliciny, rezultat.ToString(), 3);            
                frm.Uloz_do_table("IZKRAT_MAX", rezultat.ToString(), 3);

                nazevveliciny = "UC6";
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.C6, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.USB, MUX7.NC);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                // Read immediately after the DMUX switch, with no settle delay and without
                // clearing binary output 1.
                MCti(out temp); //namerit na UC6
                frm.Uloz_do_table(nazevveliciny, temp.ToString(), 3); //jedna větev je nastavena pro zapis
            }
            #endregion
                                   
        }
    }
}
