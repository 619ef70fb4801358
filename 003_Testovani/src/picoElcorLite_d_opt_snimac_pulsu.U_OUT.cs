/*
 * Runs measurement sequences on a board under test through the Testy helpers and writes each
 * result into the form's table by parameter name. Every routine follows the same pattern: set the
 * multiplexers (MUXNastav, DMUXNastav), the BIN output, the supply (ZNastav) and the measurement
 * mode (MNastav), wait, read with MCti, then store. The pulse-sensor routines read one reference
 * value and subtract later readings from it, reusing that reference as the DMUX setting and BIN
 * state change. picoElcorLite_d_vika.Parametry is the entry point shown: it picks the table rows
 * to test, opens the tester, waits for the board, dispatches each parameter name to a routine and
 * closes the tester in a finally block. Every routine writes one value under both the MIN and the
 * MAX name of a parameter.
 */
using System;
using System.Windows.Forms;

namespace Testovani
{
	/// <summary>
	/// Summary description for Testy.
	/// </summary>
	internal static partial class Testy
	{
		#region d_opt_snimac_pulsu
		public static partial class picoElcorLite_d_opt_snimac_pulsu
		{
            /// <summary>
            /// Measures the three outputs twice. With BIN at 0 it stores reference minus output
            /// reading. After a supply restart with BIN at 0x70 it stores the raw reading without a
            /// difference.
            /// </summary>
            private static void U_OUT_EXT()
            {
                string s = "U_OUT1_EXT_OFF_MIN";
                double ADCvycten0, ADCvycten7, VYCTENO;
                int wait_ms = 100;

                Testy.BINNastav(0);
                // The reference reading ADCvycten7 is taken once under this mux setup. It is then
                // reused for all three OFF differences, so it must be read before the mux is
                // switched below.
                Testy.MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)3, (Tester.MUX5)7, (Tester.MUX6)2, (Tester.MUX7)7); 	//R23=R24 (C1 jen pøi ladìném napájecím napìtí)
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.VYCTENO, 0);  //ADC=VYCTENO/258.2*5
                Testy.ZNastav(2.8, 0);
                Testy.wait.ms(wait_ms);
                Testy.MCti(out ADCvycten7);

                // The DMUX call is repeated here with the same values as before. Only the MUX
                // setting changes between the reference and the first output reading.
                Testy.MUXNastav((Tester.MUX0)2, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)3, (Tester.MUX5)7, (Tester.MUX6)7, (Tester.MUX7)7);  //R24
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);															  
                Testy.MCti(out ADCvycten0);
                // Difference of two readings taken in the same MNastav mode. For example, a
                // reference of 2.75 and a reading of 0.05 give VYCTENO = 2.70.
                VYCTENO = ADCvycten7 - ADCvycten0;

                // The same VYCTENO text goes under both the _MIN and the _MAX name. ToString uses
                // the current culture's decimal separator.
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT1_EXT_OFF_MAX", VYCTENO.ToString(), 3);
				
                s = "U_OUT2_EXT_OFF_MIN";              
                // Only the first DMUX argument changes between outputs (0, 1, 2). The ADCvycten7
                // reference is still the one read under the first mux setup.
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);												
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;
				
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT2_EXT_OFF_MAX", VYCTENO.ToString(), 3);

                s = "U_OUT3_EXT_OFF_MIN";             
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);											
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;
                
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT3_EXT_OFF_MAX", VYCTENO.ToString(), 3);

                // ON phase: a new mux setup with the fifth DMUX argument back at 0. From here the
                // readings are stored directly, not subtracted from a reference.
                s = "U_OUT1_EXT_ON_MIN";               
                Testy.MUXNastav((Tester.MUX0)3, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)7, (Tester.MUX5)7, (Tester.MUX6)2, (Tester.MUX7)7);  
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.BINNastav(0x70);                //zapnu LED
                // The supply is set to 0 for wait_ms and then back to 2.8. The ON readings are
                // therefore taken after the supply has been restarted with the new BIN value
                // already set.
                Testy.ZNastav(0, 0);  
                Testy.wait.ms(wait_ms);				  
                Testy.ZNastav(2.8, 0);  
                Testy.wait.ms(wait_ms);	
                // ADCvycten7 is overwritten here and holds an ON reading, not the reference used
                // above.
                Testy.MCti(out ADCvycten7);

                Testy.frm.Uloz_do_table(s, ADCvycten7.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT1_EXT_ON_MAX", ADCvycten7.ToString(), 3);
				
                s = "U_OUT2_EXT_ON_MIN";           
                Testy.DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                Testy.wait.ms(wait_ms);				
                Testy.MCti(out ADCvycten7);

                Testy.frm.Uloz_do_table(s, ADCvycten7.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT2_EXT_ON_MAX", ADCvycten7.ToString(), 3);

                s = "U_OUT3_EXT_ON_MIN";              
                Testy.DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                Testy.wait.ms(wait_ms);								
                Testy.MCti(out ADCvycten7);

                Testy.frm.Uloz_do_table(s, ADCvycten7.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT3_EXT_ON_MAX", ADCvycten7.ToString(), 3);
            }

			/// <summary>
			/// Nine difference measurements: three BIN settings (0x102, 0x104, 0x108), each read on
			/// DMUX first argument 0, 1 and 2. All of them are subtracted from the single reference
			/// read at the start under BIN 0x102.
			/// </summary>
			private static void U_OUT_IN_ZO()
			{
			    string s = "U_OUT1_IN1_ZO_MIN";
                double ADCvycten0, ADCvycten7, VYCTENO;
                int wait_ms = 100;

                Testy.BINNastav(0x102);
            
                Testy.MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)3, (Tester.MUX5)7, (Tester.MUX6)2, (Tester.MUX7)7);    //R23=R24 
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.VYCTENO, 0);  //ADC=VYCTENO/258.2*5
                // Unlike U_OUT_EXT, both ZNastav arguments are 2.8 here. This supply setting stays
                // for the whole routine.
                Testy.ZNastav(2.8, 2.8);
                Testy.wait.ms(wait_ms);
                Testy.MCti(out ADCvycten7);
                
                // No DMUX call follows this mux switch. The DMUX setting from the reference step
                // (first argument 0) stays in force for the first output reading.
                Testy.MUXNastav((Tester.MUX0)2, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)3, (Tester.MUX5)7, (Tester.MUX6)7, (Tester.MUX7)7);    //R24
                Testy.wait.ms(wait_ms);															  
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;

                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT1_IN1_ZO_MAX", VYCTENO.ToString(), 3);
				
                s = "U_OUT2_IN1_ZO_MIN";              
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);												
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;
				
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT2_IN1_ZO_MAX", VYCTENO.ToString(), 3);
				
                s = "U_OUT3_IN1_ZO_MIN";              
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);												
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;
			
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT3_IN1_ZO_MAX", VYCTENO.ToString(), 3);

                s = "U_OUT1_IN2_ZO_MIN";
        
                // The BIN setting changes, but ADCvycten7 is not read again. The IN2 and IN3
                // differences are taken against the reference read under BIN 0x102.
                Testy.BINNastav(0x104);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);															  
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;

                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT1_IN2_ZO_MAX", VYCTENO.ToString(), 3);
				
                s = "U_OUT2_IN2_ZO_MIN";              
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);												
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;
				
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT2_IN2_ZO_MAX", VYCTENO.ToString(), 3);
				
                s = "U_OUT3_IN2_ZO_MIN";              
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);												
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;
			
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT3_IN2_ZO_MAX", VYCTENO.ToString(), 3);

                s = "U_OUT1_IN3_ZO_MIN";
        
                Testy.BINNastav(0x108);            
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);															  
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;
				
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT1_IN3_ZO_MAX", VYCTENO.ToString(), 3);
				
                s = "U_OUT2_IN3_ZO_MIN";              
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);												
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;
				
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT2_IN3_ZO_MAX", VYCTENO.ToString(), 3);
				
                s = "U_OUT3_IN3_ZO_MIN";              
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);												
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;
			
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT3_IN3_ZO_MAX", VYCTENO.ToString(), 3);
			}

			/// <summary>
			/// Same sequence as the first part of U_OUT_IN_ZO, but with BIN at 0x0F and the second
			/// ZNastav argument at 1.5. It yields three differences, stored under the _15 names.
			/// </summary>
			private static void U_OUTIN_15()
			{
                string s = "U_OUTIN1_15_MIN";
                double ADCvycten0, ADCvycten7, VYCTENO;
                int wait_ms = 100;

                Testy.BINNastav(0x0F);
                
                Testy.MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)3, (Tester.MUX5)7, (Tester.MUX6)2, (Tester.MUX7)7);    //R23=R24 
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.VYCTENO, 0);  //ADC=VYCTENO/258.2*5
                // The second supply argument is the only hardware setting that differs from
                // U_OUTIN_16 (1.5 here, 1.6 there).
                Testy.ZNastav(2.8, 1.5);
                Testy.wait.ms(wait_ms);
                Testy.MCti(out ADCvycten7);
                
                Testy.MUXNastav((Tester.MUX0)2, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)3, (Tester.MUX5)7, (Tester.MUX6)7, (Tester.MUX7)7);     //R24
                Testy.wait.ms(wait_ms);															  
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;

                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN1_15_MAX", VYCTENO.ToString(), 3);
				
                s = "U_OUTIN2_15_MIN";             
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);												
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;
				
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN2_15_MAX", VYCTENO.ToString(), 3);
				
                s = "U_OUTIN3_15_MIN";               
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);												
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;
			
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN3_15_MAX", VYCTENO.ToString(), 3);
			}

            /// <summary>
            /// Same as U_OUTIN_15 except that the second ZNastav argument is 1.6 and the results go
            /// under the _16 names.
            /// </summary>
            private static void U_OUTIN_16()
            {
                string s = "U_OUTIN1_16_MIN";
                double ADCvycten0, ADCvycten7, VYCTENO;
                int wait_ms = 100;

                Testy.BINNastav(0x0F);

                Testy.MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)3, (Tester.MUX5)7, (Tester.MUX6)2, (Tester.MUX7)7);    //R23=R24 
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.VYCTENO, 0);  //ADC=VYCTENO/258.2*5
                Testy.ZNastav(2.8, 1.6);
                Testy.wait.ms(wait_ms);
                Testy.MCti(out ADCvycten7);

                Testy.MUXNastav((Tester.MUX0)2, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)3, (Tester.MUX5)7, (Tester.MUX6)7, (Tester.MUX7)7);     //R24 
                Testy.wait.ms(wait_ms);															  
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;

                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN1_16_MAX", VYCTENO.ToString(), 3);
				
                s = "U_OUTIN2_16_MIN";              
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);												
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;
				
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN2_16_MAX", VYCTENO.ToString(), 3);
				
                s = "U_OUTIN3_16_MIN";              
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);												
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;
			
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN3_16_MAX", VYCTENO.ToString(), 3);
			}

            /// <summary>
            /// Reads a voltage in VYCTENO mode, then a current in IERV mode on the same mux setup,
            /// and stores their ratio as R11.
            /// </summary>
            private static void R11()
            {
                string s = "R11_MIN";
                double ADCvycten0, ADCvycten7, PREPOCTENO;
                int wait_ms = 100;

                Testy.BINNastav(0);
                Testy.MUXNastav((Tester.MUX0)3, (Tester.MUX1)7, (Tester.MUX2)2, (Tester.MUX3)7, (Tester.MUX4)7, (Tester.MUX5)7, (Tester.MUX6)4, (Tester.MUX7)7); 	//R23=R11  OUT3 LED2 
                // The first DMUX argument is 6 here, while the output routines use 0 to 2.
                Testy.DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0);
                
                Testy.MNastav(Tester.MERVST.VYCTENO, 0);  //ADC=VYCTENO/258.2*5
                Testy.ZNastav(2.8, 2.8);
                Testy.wait.ms(wait_ms);
                Testy.MCti(out ADCvycten7);

                // Only the measurement mode changes between the two readings. The mux, DMUX and
                // supply settings stay as set above.
                Testy.MNastav(Tester.MERVST.IERV, 0);
                Testy.MCti(out ADCvycten0);																  
                // The absolute value makes the sign of the result follow only the voltage. For
                // example, 2.8 / |−0.0028| = 1000. A current reading of 0 gives an infinite
                // double, or NaN when the voltage is also 0, and that text is stored.
                PREPOCTENO = ADCvycten7 / Math.Abs(ADCvycten0);  //R=U/I
			
                // The last argument is 0 here, while the voltage routines pass 3.
                Testy.frm.Uloz_do_table(s, PREPOCTENO.ToString(), 0);
                Testy.frm.Uloz_do_table("R11_MAX", PREPOCTENO.ToString(), 0);
            }
		   
			/// <summary>
			/// Takes the reference and three ON differences with BIN at 0x10E, then sets BIN to 0
			/// and takes three OFF differences against the same reference.
			/// </summary>
			private static void U_OUTIN_22()
			{
                string s = "U_OUTIN1_22_ON_MIN";
                double ADCvycten0, ADCvycten7, VYCTENO;
                int wait_ms = 100;

                // BIN is set before the reference reading, so the reference is taken with this BIN
                // state active.
                Testy.BINNastav(0x10E);                     //zapnu LED
                
                Testy.MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)3, (Tester.MUX5)7, (Tester.MUX6)2, (Tester.MUX7)7);    //R23=R24 
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.VYCTENO, 0);  //ADC=VYCTENO/258.2*5
                Testy.ZNastav(2.8, 2.8);
                Testy.wait.ms(wait_ms);
                Testy.MCti(out ADCvycten7);

                Testy.MUXNastav((Tester.MUX0)2, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)3, (Tester.MUX5)7, (Tester.MUX6)7, (Tester.MUX7)7);     //R24 
                Testy.wait.ms(wait_ms);															  
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;

                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN1_22_ON_MAX", VYCTENO.ToString(), 3);
				
                s = "U_OUTIN2_22_ON_MIN";              
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);												
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;
				
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN2_22_ON_MAX", VYCTENO.ToString(), 3);
				
                s = "U_OUTIN3_22_ON_MIN";              
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);											
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;
			
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN3_22_ON_MAX", VYCTENO.ToString(), 3);

                s = "U_OUTIN1_22_OFF_MIN";    //s tìchto 3imi testy kontrola stavu vstupù
                // ADCvycten7 is not read again after BIN goes to 0. The OFF values are differences
                // against the reference taken while BIN was 0x10E.
                Testy.BINNastav(0); //zhasnu LED
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);												
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;

                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN1_22_OFF_MAX", VYCTENO.ToString(), 3);
				
                s = "U_OUTIN2_22_OFF_MIN";              
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);												
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;
				
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN2_22_OFF_MAX", VYCTENO.ToString(), 3);
				
                s = "U_OUTIN3_22_OFF_MIN";               
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);								
                Testy.MCti(out ADCvycten0);

                VYCTENO =  ADCvycten7 - ADCvycten0;
				
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN3_22_OFF_MAX", VYCTENO.ToString(), 3);
			}	

		   /// <summary>
		   /// Like U_OUTIN_22, but the reference is read with BIN at 0 and ZNastav(2.8, 2). BIN is
		   /// switched to 0x0F only for the ON readings, to 0x09 for the third ON reading, and back
		   /// to 0 for the OFF readings.
		   /// </summary>
		   private static void U_OUTIN_20()
			{
                string s = "U_OUTIN1_20_ON_MIN";
                double ADCvycten0, ADCvycten7, VYCTENO;
                int wait_ms = 100;

                Testy.BINNastav(0);
                
                Testy.MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)3, (Tester.MUX5)7, (Tester.MUX6)2, (Tester.MUX7)7);    //R23=R24=0
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.VYCTENO, 0);  //ADC=VYCTENO/258.2*5
                Testy.ZNastav(2.8, 2);
                Testy.wait.ms(wait_ms);
                Testy.MCti(out ADCvycten7);
                
                // BIN changes between the reference and the first output reading. The ON
                // differences therefore compare a BIN-0 reference with readings taken under 0x0F.
                Testy.BINNastav(0x0F);                     //zapnu LED
                Testy.MUXNastav((Tester.MUX0)2, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)3, (Tester.MUX5)7, (Tester.MUX6)7, (Tester.MUX7)7);     //R24 
                Testy.wait.ms(wait_ms);															  
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;

                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN1_20_ON_MAX", VYCTENO.ToString(), 3);
				
                s = "U_OUTIN2_20_ON_MIN";              
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);												
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;
				
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN2_20_ON_MAX", VYCTENO.ToString(), 3);
				
                s = "U_OUTIN3_20_ON_MIN";              
                // The third ON reading uses BIN 0x09 instead of 0x0F. BIN is also changed for the
                // third output in this routine, which the other ON phases do not do.
                Testy.BINNastav(0x09);                     //zapnu LED2+3
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);											
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;
			
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN3_20_ON_MAX", VYCTENO.ToString(), 3);

                s = "U_OUTIN1_20_OFF_MIN";    //s tìchto 3imi testy kontrola stavu vstupù        
                // The OFF readings return to BIN 0, the same state as when the reference was read.
                Testy.BINNastav(0); //LED off
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);												
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;

                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN1_20_OFF_MAX", VYCTENO.ToString(), 3);
				
                s = "U_OUTIN2_20_OFF_MIN";              
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);												
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;
				
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN2_20_OFF_MAX", VYCTENO.ToString(), 3);
				
                s = "U_OUTIN3_20_OFF_MIN";               
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(wait_ms);												
                Testy.MCti(out ADCvycten0);

                VYCTENO = ADCvycten7 - ADCvycten0;
				
                Testy.frm.Uloz_do_table(s, VYCTENO.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN3_20_OFF_MAX", VYCTENO.ToString(), 3);
			}		   
		}
		#endregion

		#region d_vika
		/// <summary>
		/// Test sequence selected by parameter name. Parametry drives it, and it shares the open
		/// tester connection and the form frm with the private measurement routines below.
		/// </summary>
		public static class picoElcorLite_d_vika
		{
			/// <summary>Max. pocet pokusu Cekej</summary>
			private const int maxPokusuCekej = 30;

			#region Protected and Private methods used by Testovani.
			/////////////////////////////////////////////////////////////////////////
			public static void Parametry()
			{
				// The grid's DataSource is cast to a DataTable. The rows read below and the values
				// written by Uloz_do_table both go through this form.
				System.Data.DataTable table = (System.Data.DataTable)frm.grid.DataSource;

				try
				{
					// When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken.
					// Otherwise the empty filter string makes DataTable.Select return every row.
					System.Data.DataRow[] rows = table.Select(
						frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");

					// This return sits inside the try block, so the finally block still calls
					// Tester_Close even though Tester_Open has not run yet.
					if (rows == null || rows.Length.Equals(0)) return;

					// The tester is opened once for the whole run. Every routine called from the
					// switch relies on this open connection.
					Tester_Open("PPZ255", 10);

					// If the board is not detected within the wait loop, an exception is thrown.
					// The finally block closes the tester, and the exception propagates to the
					// caller.
					if (!CekejDeska())
					{
						MonitorPrint("\r\nDPS nezaložena");
						throw new System.Exception("DPS nezaložena");
					}

					foreach(System.Data.DataRow row in rows)
					{
						string parametr = row["PARAMETR"].ToString();
						// Rows with an empty PARAMETR are skipped. So are rows for which Namereno
						// already returns text, which stops a routine that fills several names
						// from being rerun for each of them.
						if (string.IsNullOrEmpty(parametr) ||
							!string.IsNullOrEmpty(Namereno(parametr)))
							continue;

						frm.Blikej_gridem(parametr);

						// Several names map to one routine because each routine writes a MIN/MAX
						// or I/U group together. Names not listed here match no case: they only
						// blink in the grid and get no measurement.
						switch(parametr)
						{
							case "POLE":
							case "POLE_D_VYR_C":
							case "TESTER_VYR_C":
								Testy.Tester_identif();
								break;
							case "VER_DPS":
								Testy.VER_DPS();
								break;
							case "IKL_MIN":
							case "IKL_MAX":
                                IKL();
								break;
							case "I_LED_MIN":
							case "I_LED_MAX":
							case "U_LED_MIN":
							case "U_LED_MAX":
								I_U_LED();
								break;
							case "D_INFRA":
								D_INFRA();
								break;
						}
					}
				}
				finally
				{
					Tester_Close();
				}
			}

			/// <summary>
			/// Cekej na pripojeni desky
			/// </summary>
			/// <returns>true pokud OK, jinak false</returns>
			private static bool CekejDeska()
			{
				// Returns true when a reading in UMERENO mode is below 20. If the first reading
				// passes, it returns at once, with no prompt and no sound.
				double mereno = 0;

				// je pripojena redukce?
				bool vstup = false;

				// MUX1 ---------------------------------------
				Testy.MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, 
					(Tester.MUX2)7, (Tester.MUX3)2,
					(Tester.MUX4)7, (Tester.MUX5)7, 
					(Tester.MUX6)7, (Tester.MUX7)5);
			
				// MUX2 ---------------------------------------
				Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

				// MERENI ---------------
				Testy.MNastav(Tester.MERVST.UMERENO, 0);
				Testy.MCti(out mereno);
				// The threshold test is strict: a reading of exactly 20 counts as not connected.
				vstup = mereno < 20;
				if (!vstup)
				{
					GenDB.DB.Zahraj(GenDB.DB.TypHlasky.ZALOZ);
					frm.textBoxResult.Text = "Založte DPS a připojte plochý vodič";
					frm.textBoxResult.BackColor = 
						GenDB.DB.Barva(GenDB.DB.TypHlasky.ZALOZ);
					MonitorPrint("\r\nČekám na založení DPS a připojení plochého vodiče");
					// Polls at most maxPokusuCekej (30) times, about 300 ms apart, so the wait
					// lasts at least 9 s before it gives up.
					for (int i = maxPokusuCekej; i > 0; i--)
					{
						// DotazStopTest runs on every pass before the wait.
						frm.DotazStopTest();
						wait.ms(300);
						Testy.MCti(out mereno);
						vstup = mereno < 20;
						if (vstup)
						{
							// A reading below 20 must hold for a second reading 500 ms later
							// before it is accepted. A value that falls below 20 only once does
							// not end the wait.
							wait.ms(500);
							Testy.MCti(out mereno);
							vstup = mereno < 20;
							if (vstup)
							{
								GenDB.DB.Zahraj(GenDB.DB.TypHlasky.OK);
								break;
							}
						}
						// The remaining pass count is printed as a countdown. This line and
						// DoEvents are skipped on the pass that breaks out, and DoEvents keeps the
						// form responsive while the loop runs.
						MonitorPrint(i.ToString("0") + " ");
						System.Windows.Forms.Application.DoEvents();
					}
					// The prompt text is cleared whether the board was found or the passes ran
					// out. The background colour set above is not reset here.
					frm.textBoxResult.Text = string.Empty;
				}
				// After the passes run out without a confirmed reading, vstup is still false from
				// the last check, so Parametry throws.
				return vstup;
			}

			/// <summary>
			/// Kontrola napajeni desky
			/// </summary>
			private static void IKL()
			{
                // s names the parameter for CekejNaIntervalPrumerMin as well as for the first
                // table entry.
                string s = "IKL_MIN";
                double IKL;
    
                // All eight MUX selectors are 7 here. This is the only routine shown that leaves
                // DMUX as the previous routine set it.
                Testy.MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)7, (Tester.MUX5)7, (Tester.MUX6)7, (Tester.MUX7)7);
                Testy.MNastav(Tester.MERVST.IKL, 0);
                Testy.ZNastav(3.3, 2.8);

                // IKL receives its value through the out parameter. The numeric arguments are
                // passed to CekejNaIntervalPrumerMin as they stand.
                Testy.CekejNaIntervalPrumerMin(s, out IKL, 3, 100, 5000, 300);
				
		        // The same value is stored under IKL_MIN and IKL_MAX.
		        Testy.frm.Uloz_do_table(s, IKL.ToString(), 3);
                Testy.frm.Uloz_do_table("IKL_MAX", IKL.ToString(), 3);
			}

			/// <summary>
			/// Reads in IKL mode and then in VYCTENO mode on one mux setup and supply. The first
			/// value is stored under the I_LED names and the second under the U_LED names.
			/// </summary>
			private static void I_U_LED()
			{
                string s = "I_LED_MIN";
                double U_LED;
                
                // This setup stays unchanged for both readings. Only MNastav switches between
                // them.
                Testy.MUXNastav((Tester.MUX0)7, (Tester.MUX1)0, (Tester.MUX2)7, (Tester.MUX3)2, (Tester.MUX4)7, (Tester.MUX5)3, (Tester.MUX6)7, (Tester.MUX7)7);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 1, 0, 0);

                Testy.MNastav(Tester.MERVST.IKL, 0);
                Testy.ZNastav(3.3, 2.8);
                // Despite its name, U_LED holds the IKL-mode reading here. It is overwritten by
                // the VYCTENO-mode reading below.
                Testy.CekejNaInterval(s, out U_LED, 3, 100, 5000, 300);

                Testy.frm.Uloz_do_table(s, U_LED.ToString(), 3);
                Testy.frm.Uloz_do_table("I_LED_MAX", U_LED.ToString(), 3);

                s = "U_LED_MIN";
                Testy.MNastav(Tester.MERVST.VYCTENO, 0);
                Testy.CekejNaInterval(s, out U_LED, 3, 100, 5000, 300);

                Testy.frm.Uloz_do_table(s, U_LED.ToString(), 3);
                Testy.frm.Uloz_do_table("U_LED_MAX", U_LED.ToString(), 3);
			}
           
			/// <summary>
			/// Checks a reading in two steps and stores only "OK" or "ERR" under D_INFRA. The first
			/// step needs a low reading; the second needs a reading between 4 and 5 after the BIN
			/// pulse.
			/// </summary>
			private static void D_INFRA()
			{
                string s = "D_INFRA";
				
				double ADCvycten0 = 0;
				bool  vstup = true;

                Testy.BINNastav(0);
                Testy.ZNastav(3.3, 2.8);

                Testy.MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)7, (Tester.MUX5)3, (Tester.MUX6)7, (Tester.MUX7)2);

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.VYCTENO, 0);
                // t is declared outside the loops because the second loop's final value decides
                // the result.
                int t = 0;
				for(; t < 10; t++)
				{
                    Testy.MCti(out ADCvycten0);
                    // Both bounds are strict. For example, 0.005 passes, while 0 or 0.01 fail and
                    // the loop waits 200 ms and tries again, up to 10 readings.
                    vstup = ((ADCvycten0 > 0) && (ADCvycten0 < 0.01));
                    if (vstup)
						break;
					Testy.wait.ms(200);
					Testy.MonitorPrint(" " + t.ToString("0"));
				}
				// On failure, the last reading is printed to three decimals.
				if (!vstup) Testy.MonitorPrint("\r\nERR U(LED vyp.)=" + ADCvycten0.ToString("0.###") + "V");
				if (vstup)
				{
                    // BIN is set to 0x10 and straight back to 0 with no wait between them. The
                    // following readings are taken after this pulse.
                    Testy.BINNastav(0x10);
                    Testy.BINNastav(0);
					for(t = 0; t < 10; t++)
					{
                        Testy.MCti(out ADCvycten0);
                        // Readings strictly between 4 and 5 end the loop early. For example, 4.6
                        // read when t = 2 breaks out with t = 2.
                        if ((ADCvycten0 > 4) && (ADCvycten0 < 5))
							break;
						Testy.wait.ms(200);
						Testy.MonitorPrint(" " + t.ToString("0"));
					}
					// The loop breaks with t below 10 on success. If all 10 readings miss the
					// range, t ends at 10 and the result turns false.
					vstup = vstup && !t.Equals(10);
					if (!vstup) Testy.MonitorPrint("\r\nERR U(LED zap.)=" + ADCvycten0.ToString("0.###") + "V");
				}
                
				// This Uloz_do_table call takes two arguments and stores the OK/ERR text, not a
				// measured number.
				frm.Uloz_do_table(s, vstup ? "OK" : "ERR");
			}
			#endregion
		}
		#endregion

		#region d_zakladni
		public static partial class picoElcorLite_d_zakladni
		{
			private static byte verDPS;
            
			/// <summary>repeat std communication, max 30 is ok</summary>
			private const int repeatCom = 30;
		}
		#endregion
	}
}
