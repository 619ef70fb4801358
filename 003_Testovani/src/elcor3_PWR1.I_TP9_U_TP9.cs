
/*
 * Two measurements at test point TP9, each run as one fixed sequence. MUXNastav and DMUXNastav set
 * the routing, ZNastav and BINNastav set the supply and switches, and MNastav picks the range.
 * After a settling wait, MCti takes a single reading. Each reading is stored under both its _MIN
 * and _MAX row names, and each routine ends with OdpojSignal.
 */
using Tester;

namespace Testovani
{
    static partial class Testy {
        public static partial class elcor3_PWR1 {
            static byte EEPROM_I2C_address       = 0xAE;
            static byte EEPROM_ADDR_T_MODULE_INFO  = (byte)0;



            //****************************
            // ZKRAT BAT_TP9 PROTI GND
            //****************************

            static void I_TP9_min10V_MIN()
            {
                string nameMin = "I_TP9_min10V_MIN";
                MUXNastav(0b111, 0b111, 0b111, 0b011, 0b111, 0b111, 0b010, 0b111);
                DMUXNastav(0, 0, 0, 0, 0, 0,      0, 0);

                ZNastav(0, 10);              // I-max pro 5 ampérů (zatížení 2Ohm)
                BINNastav(BINPIN.BATTERY_OFF, true);
                BINNastav(Tester.BINPIN.BIN6,   true);

                MNastav(MERVST.R50, 0); //DC0.3
                // The 1000 ms settling wait comes after all switching and range selection, so MCti
                // reads only once ZNastav and both BINNastav calls are in place.
                wait.ms(1000);
                double ret;                                                   // int {0..16380}/1023*5V  /2kOhm  =>   AD7/120/2kOhm=>   pro I=2A  ->   8190uA  ->  AD=1,4mV
                MCti(out ret);
                frm.Uloz_do_table(nameMin, ret.ToString(), 2);
                frm.Uloz_do_table("I_TP9_min10V_MAX", ret.ToString(), 2);


                nameMin = "U_TP9_min10V_MIN";    
                // Only the range changes for the voltage reading. The routing and switches from
                // the current reading stay, so both values come from the same setup, with a
                // shorter 100 ms wait.
                MNastav(MERVST.DC20, 0);
                wait.ms(100);

                MCti(out ret);    
                frm.Uloz_do_table(nameMin, ret.ToString(),   2);
                frm.Uloz_do_table("U_TP9_min10V_MAX", ret.ToString(),   2);

                OdpojSignal();
            }



            //******************
            // NAPETÍ 14V TP9
            //******************

            static void U_TP9_14V_MIN()
            {
                const string name = "U_TP9_14V_MIN";
                MUXNastav(0b111, 0b111, 0b111, 0b011, 0b111, 0b111, 0b010, 0b111);
                DMUXNastav(0, 0, 0, 0, 0, 0,      0, 0);

                // Same routing as I_TP9_min10V_MIN, but ZNastav gets 14 in its first argument
                // instead of 10 in its second, and BAT_PROTECT and BAT_K2 are switched instead.
                ZNastav(14, 0);             
                BINNastav(BINPIN.BAT_PROTECT, true);      
                BINNastav(BINPIN.BAT_K2,      true);      
                MNastav(MERVST.DC20, 0);                 
                wait.ms(1000);
                double result;                 
                MCti(out result);            
                frm.Uloz_do_table(name, result.ToString(), 2);
                frm.Uloz_do_table("U_TP9_14V_MAX", result.ToString(), 2);

                OdpojSignal();
            }
        }
    }
}
