/*
 * Runs a fixed sequence of tester steps: each step routes signals with MUXNastav (one position for
 * each of MUX0 to MUX7) and DMUXNastav (eight integers), sets the multimeter mode with MNastav,
 * waits, takes one reading and writes it to the results table with frm.Uloz_do_table. KALIBZ0P_10V
 * and U_TP38_10V_MIN work through many test points under ZNastav(10, 0), and U_TP38_10V_MIN then
 * moves to ZNastav(15, 0). The three U_Z methods each take one DCV reading and scale it by 16.
 * Settings from ZNastav, BINNastav, MNastav and the MUX calls carry over from one step to the
 * next, so a block can depend on calls made in an earlier block. Each of the five methods ends
 * with OdpojSignal.
 */
namespace Testovani
{
    static partial class Testy
    {
        public static partial class B_RS_d_oddelovace
        {
            #region K

            /// <summary>
            /// Keeps ZNastav(10, 0) for the whole method: first the KalibZ0q step, then two current
            /// readings and ten voltage readings at test points TP3 to TP39. Every reading goes
            /// into the table twice, under a _MIN name and a _MAX name.
            /// </summary>
            private static void KALIBZ0P_10V()
            {
                string nazevKroku = "KALIBZ0P_10V"; 
                // MUX0 is set to Nozovka only in the two calibration blocks, here and at
                // KALIBZ0P_15V. The measurement block that follows each of them puts MUX0 back to
                // Nic.
                Testy.MUXNastav(Tester.MUX0.Nozovka, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                // Every MUXNastav call in this document is followed at once by a DMUXNastav call
                // with eight integers. When adding or copying a step, carry both calls over as a
                // pair.
                Testy.DMUXNastav(2, 0, 0, 0, 0, 4, 0, 0);


                Testy.ZNastav(10, 0); 
                // This is the integer overload, called once near the start of a method. The BIN01
                // pin is switched on and off separately later through the BINPIN/bool overload.
                Testy.BINNastav(64); 
                Testy.MNastav(Tester.MERVST.CidlaMS, 0); //Nastavení multimetru  

                // Each 1000 ms pause in this document follows a ZNastav call. Blocks that only
                // change the MUX positions use 100 ms.
                wait.ms(1000);//Čekání než se ustálí napětí 

                double hodnota; 
                // KalibZ0q gets the same 10 that was passed to ZNastav, plus 0.2, and its return
                // value becomes hodnota. This step never calls MCti, even though MNastav set a
                // mode just above.
                hodnota = KalibZ0q(10, 0.2);

                // Calibration results are stored once, under a fixed name, with 3 as the last
                // argument. Most measurement rows pass 2. double.ToString() uses the current
                // culture, so the decimal separator in the stored text follows the machine's
                // settings.
                frm.Uloz_do_table("KALIBZ0P_10V", hodnota.ToString(), 3);
                // Sets ZNastav(10, 0) again after KalibZ0q, so the current steps below run with
                // the same arguments as the calibration, whatever KalibZ0q set.
                Testy.ZNastav(10, 0);
                nazevKroku = "Iklid_NJB_0_MIN"; 
                // For this first current reading every MUX is Nic and every DMUX entry is 0. The
                // next current step differs only in MUX5 = MUX_11V and a 4 in the sixth DMUX
                // entry.
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.Nic, Tester.MUX6.Nic, Tester.MUX7.Nic);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
               
             
                // DCmA is chosen for the two current readings. Each voltage block later switches
                // back to CidlaMS with its own MNastav call.
                Testy.MNastav(Tester.MERVST.DCmA, 0); //Nastavení multimetru  


                wait.ms(100);//Čekání než se ustálí napětí 


                Testy.MCti(out hodnota);//Změří proud 

                // The same reading is saved under both the _MIN and the _MAX step name, so the two
                // table rows always get the same value. This pattern repeats for every measurement
                // below.
                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("Iklid_NJB_0_MAX", hodnota.ToString(), 2);


                 nazevKroku = "Iklid_NJB_MIN"; 
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.Nic, Tester.MUX7.Nic);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 4, 0, 0);



                Testy.MNastav(Tester.MERVST.DCmA, 0); //Nastavení multimetru  


                wait.ms(100);//Čekání než se ustálí napětí 


                Testy.MCti(out hodnota);//Změří proud 

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("Iklid_NJB_MAX", hodnota.ToString(), 2);
             
                //TP3

                nazevKroku = "U_TP3_10V_MIN"; 
                // TP3 is the only block in this method that sets MUX7 to MUX_60V together with a 3
                // in the last DMUX entry. TP27 uses MUX_60V with a 7 instead.
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.MUX_60V);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 4, 0, 3);



                // BIN01 is switched on here and stays on through the TP11 reading. It is switched
                // off only after TP11, so both TP3 and TP11 are measured with the pin set. Moving
                // either block would change this.
                Testy.BINNastav(Tester.BINPIN.BIN01, true);
                Testy.MNastav(Tester.MERVST.CidlaMS, 0); //Nastavení multimetru  



                wait.ms(100);//Čekání než se ustálí napětí 


                Testy.MCti(out hodnota);//Změří napětí 

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 3);

                frm.Uloz_do_table("U_TP3_10V_MAX", hodnota.ToString(), 3);


                //TP11

                nazevKroku = "U_TP11_10V_MIN"; 
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_25V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 1, 0, 0);

             

                // Each voltage block in this method calls MNastav with CidlaMS itself, even when
                // the block before it already used that mode. The blocks therefore do not depend
                // on each other for the meter setting.
                Testy.MNastav(Tester.MERVST.CidlaMS, 0); //Nastavení multimetru  



                wait.ms(100);//Čekání než se ustálí napětí 


                Testy.MCti(out hodnota);//Změří napětí 

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 3);

                frm.Uloz_do_table("U_TP11_10V_MAX", hodnota.ToString(), 3);

                // Clears BIN01 before TP12, so the remaining 10 V steps, TP12 to TP39, run with
                // the pin off.
                Testy.BINNastav(Tester.BINPIN.BIN01, false);
                //TP12

                nazevKroku = "U_TP12_10V_MIN"; 
                // TP12 and TP23 use the same MUX selection. They differ only in the second DMUX
                // entry, 0 here and 7 at TP23.
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.MUX_2_5V, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 4, 0, 0);

            

                Testy.MNastav(Tester.MERVST.CidlaMS, 0); //Nastavení multimetru  



                wait.ms(100);//Čekání než se ustálí napětí 


                Testy.MCti(out hodnota);//Změří napětí 

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("U_TP12_10V_MAX", hodnota.ToString(), 2);

                //TP28

                nazevKroku = "U_TP28_10V_MIN"; 
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.MUX_2_5V, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 4, 0, 0);



                Testy.MNastav(Tester.MERVST.CidlaMS, 0); //Nastavení multimetru  



                wait.ms(100);//Čekání než se ustálí napětí 


                Testy.MCti(out hodnota);//Změří napětí 

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("U_TP28_10V_MAX", hodnota.ToString(), 2);

                //TP25

                nazevKroku = "U_TP25_10V_MIN"; 
                // TP25 is the only block that sets nonzero values in both the seventh and eighth
                // DMUX entries (7, 7), with MUX6 and MUX7 both routed.
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_25V, Tester.MUX7.MUX_25V_1);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 4, 7, 7);



                Testy.MNastav(Tester.MERVST.CidlaMS, 0); //Nastavení multimetru  



                wait.ms(100);//Čekání než se ustálí napětí 


                Testy.MCti(out hodnota);//Změří napětí 

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("U_TP25_10V_MAX", hodnota.ToString(), 2);

                //TP24

                nazevKroku = "U_TP24_10V_MIN"; 
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_25V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 2, 0, 0);


          

                Testy.MNastav(Tester.MERVST.CidlaMS, 0); //Nastavení multimetru  



                wait.ms(100);//Čekání než se ustálí napětí 


                Testy.MCti(out hodnota);//Změří napětí 

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("U_TP24_10V_MAX", hodnota.ToString(), 2);

                //TP27
                nazevKroku = "U_TP27_10V_MIN";
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.MUX_60V);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 4, 0, 7);


              

                Testy.MNastav(Tester.MERVST.CidlaMS, 0); //Nastavení multimetru  


                wait.ms(100);//Čekání než se ustálí napětí 


                Testy.MCti(out hodnota);//Změří napětí 

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("U_TP27_10V_MAX", hodnota.ToString(), 2);

                //TP26

                nazevKroku = "U_TP26_10V_MIN"; 
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_25V_2, Tester.MUX7.MUX_25V);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 4, 6, 0);

           
                Testy.MNastav(Tester.MERVST.CidlaMS, 0); //Nastavení multimetru  



                wait.ms(100);//Čekání než se ustálí napětí 


                Testy.MCti(out hodnota);//Změří napětí 

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("U_TP26_10V_MAX", hodnota.ToString(), 2);

                //TP23

                nazevKroku = "U_TP23_10V_MIN"; 
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.MUX_2_5V, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                Testy.DMUXNastav(0, 7, 0, 0, 0, 4, 0, 0);


        
                Testy.MNastav(Tester.MERVST.CidlaMS, 0); //Nastavení multimetru  



                wait.ms(100);//Čekání než se ustálí napětí 


                Testy.MCti(out hodnota);//Změří napětí 

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("U_TP23_10V_MAX", hodnota.ToString(), 2);

                //TP39

                nazevKroku = "U_TP39_10V_MIN"; 
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.MUX_11V_1S);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 4, 0, 2);

            

                Testy.MNastav(Tester.MERVST.CidlaMS, 0); //Nastavení multimetru  



                wait.ms(100);//Čekání než se ustálí napětí 


                Testy.MCti(out hodnota);//Změří napětí 

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("U_TP39_10V_MAX", hodnota.ToString(), 2);

                // Runs after the last reading, as at the end of each of the other four methods.
                OdpojSignal();

            }

            /// <summary>
            /// Sets ZNastav(10, 0), BINNastav(64) and CidlaMS again instead of relying on
            /// KALIBZ0P_10V. It then takes ten voltage readings, TP38 to TP31, moves to ZNastav(15,
            /// 0) for a second calibration, and finishes with one current reading and two voltage
            /// readings at 15 V.
            /// </summary>
            private static void U_TP38_10V_MIN() 
            {

                string nazevKroku="U_TP38_10V_MIN";
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_25V, Tester.MUX7.MUX_11V_1);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 4, 1, 0);

                Testy.ZNastav(10, 0);                 
                Testy.BINNastav(64);
                Testy.MNastav(Tester.MERVST.CidlaMS, 0); //Nastavení multimetru  


                // This longer pause follows the ZNastav call above, as in the other blocks that
                // change ZNastav.
                wait.ms(1000);//Čekání než se ustálí napětí 

                double hodnota;

                Testy.MCti(out hodnota);//Změří napětí 

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("U_TP38_10V_MAX", hodnota.ToString(), 2);

                //TP8

                nazevKroku="U_TP8_10V_MIN";
                // No MNastav call appears from here until KALIBZ0P_15V. TP8 to TP31 are all read
                // in the CidlaMS mode set for TP38. A block inserted in between that changes the
                // meter mode would change what these nine readings return.
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.MUX_25V_A, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                Testy.DMUXNastav(0, 0, 0, 7, 0, 4, 0, 0);
                wait.ms(100);//Čekání než se ustálí napětí 
                Testy.MCti(out hodnota);

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("U_TP8_10V_MAX", hodnota.ToString(), 2);

                //TP9
                nazevKroku="U_TP9_10V_MIN";
                // TP9, TP10, TP40 and TP30 share this exact MUX selection. Only the second DMUX
                // entry differs: 2, 4, 1 and 6 in that order.
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.MUX_2_5V, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                Testy.DMUXNastav(0, 2, 0, 0, 0, 4, 0, 0);
                wait.ms(100);//Čekání než se ustálí napětí 
                Testy.MCti(out hodnota);

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("U_TP9_10V_MAX", hodnota.ToString(), 2);

                //TP10

                nazevKroku="U_TP10_10V_MIN";
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.MUX_2_5V, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                Testy.DMUXNastav(0, 4, 0, 0, 0, 4, 0, 0);
                wait.ms(100);//Čekání než se ustálí napětí 
                Testy.MCti(out hodnota);

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("U_TP10_10V_MAX", hodnota.ToString(), 2);

                //TP29
                nazevKroku="U_TP29_10V_MIN";
                // TP29 and TP41 each route a different MUX (MUX2 = MUX_25V_3, MUX4 = MUX_25V_4),
                // with a 1 in the matching position of the DMUX arguments.
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.MUX_25V_3, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                Testy.DMUXNastav(0, 0, 1, 0, 0, 4, 0, 0);
                wait.ms(100);//Čekání než se ustálí napětí 
                Testy.MCti(out hodnota);

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("U_TP29_10V_MAX", hodnota.ToString(), 2);

                //TP40

                nazevKroku="U_TP40_10V_MIN";
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.MUX_2_5V, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                Testy.DMUXNastav(0, 1, 0, 0, 0, 4, 0, 0);
                wait.ms(100);//Čekání než se ustálí napětí 
                Testy.MCti(out hodnota);

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("U_TP40_10V_MAX", hodnota.ToString(), 2);

                //TP41
                nazevKroku="U_TP41_10V_MIN";
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.MUX_25V_4, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 4, 0, 0);
                wait.ms(100);//Čekání než se ustálí napětí 
                Testy.MCti(out hodnota);

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("U_TP41_10V_MAX", hodnota.ToString(), 2);

                //TP42
                nazevKroku="U_TP42_10V_MIN";
                // TP42 and TP31 both put MUX0 on MUX_25V_5 and differ only in the first DMUX
                // entry: 1 here and 5 at TP31.
                Testy.MUXNastav(Tester.MUX0.MUX_25V_5, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                Testy.DMUXNastav(1, 0, 0, 0, 0, 4, 0, 0);
                wait.ms(100);//Čekání než se ustálí napětí 
                Testy.MCti(out hodnota);

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("U_TP42_10V_MAX", hodnota.ToString(), 2);

                //TP30
                nazevKroku="U_TP30_10V_MIN";
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.MUX_2_5V, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                Testy.DMUXNastav(0, 6, 0, 0, 0, 4, 0, 0);
                wait.ms(100);//Čekání než se ustálí napětí 
                Testy.MCti(out hodnota);

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("U_TP30_10V_MAX", hodnota.ToString(), 2);

                //TP31
                nazevKroku="U_TP31_10V_MIN";
                Testy.MUXNastav(Tester.MUX0.MUX_25V_5, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                Testy.DMUXNastav(5, 0, 0, 0, 0, 4, 0, 0);
                wait.ms(100);//Čekání než se ustálí napětí 
                Testy.MCti(out hodnota);

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("U_TP31_10V_MAX", hodnota.ToString(), 2);

                // From here on the method runs under ZNastav(15, 0). As in the 10 V calibration,
                // KalibZ0q receives the same number as ZNastav plus 0.2, and ZNastav is set again
                // right after it.
                nazevKroku = "KALIBZ0P_15V"; 
                Testy.MUXNastav(Tester.MUX0.Nozovka, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                Testy.DMUXNastav(2, 0, 0, 0, 0, 4, 0, 0);


                Testy.ZNastav(15, 0);
                Testy.BINNastav(64); 
                Testy.MNastav(Tester.MERVST.CidlaMS, 0); //Nastavení multimetru  

                wait.ms(1000);//Čekání než se ustálí napětí 

                // Overwrites the last TP31 reading in hodnota. TP31 has already been stored, so
                // nothing is lost.
                hodnota = KalibZ0q(15, 0.2);

                frm.Uloz_do_table("KALIBZ0P_15V", hodnota.ToString(), 3);
                Testy.ZNastav(15, 0);

                //Iklid_NJB

                nazevKroku = "Iklid_NJB_15V_MIN"; 
                // At 15 V only one current reading is taken. It matches the second 10 V current
                // step (MUX5 = MUX_11V, DMUX sixth entry 4); there is no all-Nic reading at this
                // level.
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.Nic, Tester.MUX7.Nic);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 4, 0, 0);

             

                // Switches the meter from CidlaMS to DCmA. The TP11 block below must set CidlaMS
                // again before it reads a voltage.
                Testy.MNastav(Tester.MERVST.DCmA, 0); //Nastavení multimetru  


                wait.ms(100);//Čekání než se ustálí napětí 


                Testy.MCti(out hodnota);//Změří proud 

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("Iklid_NJB_15V_MAX", hodnota.ToString(), 2);

                //TP11

                nazevKroku = "U_TP11_15V_MIN"; 
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_25V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 1, 0, 0);

                // At 15 V, BIN01 is on for the TP11 reading only and is cleared right after it,
                // before TP12.
                Testy.BINNastav(Tester.BINPIN.BIN01, true);

                Testy.MNastav(Tester.MERVST.CidlaMS, 0); //Nastavení multimetru  


                wait.ms(100);//Čekání než se ustálí napětí 


                Testy.MCti(out hodnota);//Změří napětí 

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 3);

                frm.Uloz_do_table("U_TP11_15V_MAX", hodnota.ToString(), 3);
                Testy.BINNastav(Tester.BINPIN.BIN01, false);

                //TP12

                nazevKroku = "U_TP12_15V_MIN"; 
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.MUX_2_5V, Tester.MUX2.Nic, Tester.MUX3.Nic, Tester.MUX4.Nic, Tester.MUX5.MUX_11V, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 4, 0, 0);

            

                Testy.MNastav(Tester.MERVST.CidlaMS, 0); //Nastavení multimetru  


                wait.ms(100);//Čekání než se ustálí napětí 


                Testy.MCti(out hodnota);//Změří napětí 

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 2);

                frm.Uloz_do_table("U_TP12_15V_MAX", hodnota.ToString(), 2);

                OdpojSignal();
            }
            /// <summary>
            /// Takes one DCV reading with ZNastav(0, 0), MUX3 = MUX_ZESUL, DMUX (0, 0, 0, 3, 0, 0,
            /// 0, 0) and BINNastav(16), and stores it scaled by 16.
            /// </summary>
            private static void U_Z1_p24V_MIN() 
            {
                // The step name contains '+', while the method name uses p. Uloz_do_table receives
                // the string, so the table rows are named with the '+'.
                string nazevKroku = "U_Z1_+24V_MIN"; 
              
                Testy.ZNastav(0, 0);
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.MUX_ZESUL, Tester.MUX4.Nic, Tester.MUX5.Nic, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                Testy.DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);

                Testy.BINNastav(16);

                Testy.MNastav(Tester.MERVST.DCV, 0); //Nastavení multimetru  


                // The 1000 ms pause follows ZNastav(0, 0), which is set at the top of the method.
                wait.ms(1000);//Čekání než se ustálí napětí 


                double hodnota; 
                Testy.MCti(out hodnota);//Změří napětí 
                // The raw DCV reading is multiplied by 16 before it is stored. For example, a
                // reading of 1.5 is saved as 24. The meter's unscaled value is not written
                // anywhere.
                hodnota = hodnota * 16;

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 3);

                frm.Uloz_do_table("U_Z1_+24V_MAX", hodnota.ToString(), 3);

                OdpojSignal();
              
            }
            /// <summary>
            /// Has the same routing, DMUX arguments and scaling as U_Z1_p24V_MIN. Only ZNastav(0,
            /// 15) and BINNastav(32) differ, and the step names use '-'.
            /// </summary>
            private static void U_Z1_m15V_MIN() 
            {
                string nazevKroku = "U_Z1_-15V_MIN";
               
                Testy.ZNastav(0, 15);
    
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.MUX_ZESUL, Tester.MUX4.Nic, Tester.MUX5.Nic, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                Testy.DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);

                Testy.BINNastav(32);

                Testy.MNastav(Tester.MERVST.DCV, 0); //Nastavení multimetru  


                wait.ms(1000);//Čekání než se ustálí napětí 

                double hodnota; 
                Testy.MCti(out hodnota);//Změří napětí 
                // The factor is the same 16 as in the +24V step. For example, a reading of -0.9375
                // is stored as -15.
                hodnota = hodnota * 16;

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 3);

                frm.Uloz_do_table("U_Z1_-15V_MAX", hodnota.ToString(), 3);

                OdpojSignal();
            }
            /// <summary>
            /// Uses the same MUX selection as the two U_Z1 methods, but puts 6 instead of 3 in the
            /// fourth DMUX entry and passes 128 to BINNastav, with ZNastav(0, 0).
            /// </summary>
            private static void U_Z2_p24V_MIN() 
            {
                string nazevKroku="U_Z2_+24V_MIN";
                

                Testy.ZNastav(0, 0);
                Testy.MUXNastav(Tester.MUX0.Nic, Tester.MUX1.Nic, Tester.MUX2.Nic, Tester.MUX3.MUX_ZESUL, Tester.MUX4.Nic, Tester.MUX5.Nic, Tester.MUX6.MUX_11V_NJB, Tester.MUX7.Nic);
                Testy.DMUXNastav(0, 0, 0, 6, 0, 0, 0, 0);

                Testy.BINNastav(128);
                Testy.MNastav(Tester.MERVST.DCV, 0); //Nastavení multimetru  

                wait.ms(1000);//Čekání než se ustálí napětí 


                double hodnota; 

                Testy.MCti(out hodnota);//Změří napětí 
                // Scaled by 16 like the U_Z1 readings. For example, a reading of 1.5 is stored as
                // 24.
                hodnota = hodnota * 16;

                frm.Uloz_do_table(nazevKroku, hodnota.ToString(), 3);

                frm.Uloz_do_table("U_Z2_+24V_MAX", hodnota.ToString(), 3);

                OdpojSignal();
            }

            #endregion

        }
    }
}
