using System;
using System.Windows.Forms;
using Tester;
using MODBUS;

using Testovani;

namespace Testovani
{
    internal static partial class Testy
    {

        public static partial class maxiElcor_d_modemu_LTEH
        {

			private static byte repeatWakeup = 25;
			private static byte repeatRead = 7;

            #region String list
			private static string ATE0 = "ATE0";  //vypnout echo
            private static string ATBAUD = "AT+IPR=";
            private static string ATW= "AT&W";
            private static string OK = "OK"; 
            private static string IMEI = "AT+CGSN"; 
            private static string FW = "AT+CGMR"; 		
            private static string REVISION = "REVISION ";  
			private static string CPIN = "AT+CPIN?";
			private static string SYSSTART = "^SYSSTART";
			private static string PBREADY = "+PBREADY";
			private static string CGATT = "AT+CGATT";
			private static string VERSION = "REVISION ";
			private static string SMSO = "AT^SMSO";
			private static string SMSO_OK = "^SMSO: MS OFF";
			#endregion

			private static byte verDPS = 0;
			

            /// <summary>
           /// Testuje R51_MIN, R51_MAX, R11_MIN, R11_MAX
           /// </summary>
			private static void R51_MIN()
            {
                string Parametr = "R51_MIN";
                //-----------------------------------------------------------------
                ZNastav(3.6, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.SOP8, MUX4.OFF, MUX5.OFF, MUX6._2k5V, MUX7.OFF);
                //U_out = 3.6V; I_out = 0V
                // NV_MUX=0; NV_V_in = 0; NV_A_in = 0; NV_R12 =7; NV_R34 = 0; NV_R_Hall =0; NV_R_freq =0; NV_R_Temp =0
                DMUXNastav(0, 0, 0, 7, 0, 0, 0, 0);
                //NV_MERVST = 1; NV_CHpeak = 0
                MNastav(MERVST._100kOhm, 0);
                BINNastav(1);  //Bin: 0360 00000001
                wait.ms(100);  //čeká se 100 ms než se ustálí proud 0,2mA

                double odpor1, U_out= 0;  double pUs = 0;  
                // Averages three readings within the given limits with the reference path switched
                // in; odpor1 is the first of the two values whose difference gives the result.
                CekejNaIntervalPrumerMin(Parametr, out odpor1, 3, 200, 5000, 1000);

				//---------------------------------------           
                //MUX = 3 - Ri34; R4 = odpor pro cteni U_out
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.SOP12_, MUX5.OFF, MUX6._2k5V, MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 3, 0, 6, 0);
                wait.ms(100);
                double odpor2;
                CekejNaIntervalPrumerMin(Parametr, out odpor2, 3, 200, 5000, 1000);
                //-------------------------------- -
                //Vypocitat ampere
                pUs = odpor1 - odpor2;   //proud pres referencni odpor
                //Vypocitat proud pres zatezny odpor
                U_out = pUs / 360;   
                //Ulozit do tebulky
                frm.Uloz_do_table(Parametr, U_out.ToString(), 1);
                // The MAX row is filled here and never measured on its own, so the grid's limit
                // check applies to this single value at both bounds.
                frm.Uloz_do_table("R51_MAX", U_out.ToString(), 1);
                //-----------------------------------------------------------------
                Parametr = "R11_MIN";
                //-----------------------------------------------------------------
                ZNastav(3.6, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.SOP8, MUX4.OFF, MUX5.OFF, MUX6._2k5V, MUX7.OFF);
                //U_out = 3.6V; I_out = 0V
                //NV_MUX=0; NV_V_in =0; NV_A_in =0; NV_R12=7; NV_R34=0; NV_R_Hall =0; NV_R_freq=0; NV_R_Temp =0
                DMUXNastav(0, 0, 0, 7, 0, 0, 0, 0);
                //NV_MERVST = 1; NV_CHpeak =0
                MNastav(MERVST._100kOhm, 0);
                BINNastav(1);  //Bin: 0360 00000001
                wait.ms(100);  //čeká se 100 ms než se ustálí proud 0,2mA
                CekejNaIntervalPrumerMin(Parametr, out odpor1, 3, 200, 5000, 1000);
                //---------------------------------------
                MUXNastav(MUX0.OSP5, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.OFF, MUX5.OFF, MUX6._2k5V, MUX7.OFF);
                // The second R11 reading is taken on a different mux path and binary output 17,
                // with a shorter timeout and delay than the first reading.
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(17);
                CekejNaIntervalPrumerMin(Parametr, out odpor2, 3, 200, 1000, 100);
                //-------------------------------- -
                //Vypocitat ampere
                pUs = odpor1 - odpor2;          //proud pres referencni odpor
                //Vypocitat proud pres zatezny odpor
                U_out = pUs / 360;
                //Ulozit do tebulky
                frm.Uloz_do_table(Parametr, U_out.ToString(), 1);
                frm.Uloz_do_table("R11_MAX", U_out.ToString(), 1);


                // Disconnects the signals so the next test starts from a released fixture.
                OdpojSignal();
            }
			
        }
    }
}
