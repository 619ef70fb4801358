using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Management;

namespace Testovani
{
    internal static partial class Testy
    {
       
        public static partial class elcor3_d_vstupu
        {
            private static double kalibU0;
            private static double kalibU1;

            public static void Parametry()
            {
                
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    DataRow[] allMatchedRows;
                    // When the TESTUJ column is visible, only rows marked for testing are taken.
                    // Otherwise the empty filter selects every row.
                    allMatchedRows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : ""); // vyber radek

                    // If no rows are selected, the method returns before the tester or connectors
                    // are opened, so nothing has to be closed.
                    if (allMatchedRows == null || allMatchedRows.Length.Equals(0)) return; // vyber radek

                    // Opening the tester inside try means Tester_Close in finally also runs when
                    // the opening or any test throws.
                    Tester_Open("PPZ300", 10); // open tester

                    usbC0.Open_Desc("PPZ148C0", 38400);
                    usbC1.Open_Desc("PPZ148C1", 38400);      // Open konektory

                    // Both calibrated source values are measured once per run, before any test,
                    // and every test below reuses them. They must be set before the switch runs,
                    // because the tests read these static fields.
                    kalibU0 = KalibraceU0();
                    kalibU1 = KalibraceU1();

                    foreach (DataRow row in allMatchedRows) // Zacyklení testu pro všechny vybrané
                    {
                        string parametr = row["PARAMETR"].ToString();

                        if (String.IsNullOrEmpty(parametr)) continue;
                        // A parameter that already has a measured value is skipped. One call fills
                        // both the MIN and MAX rows, and often several test points, so the other
                        // rows of that group are not measured again.
                        if (!String.IsNullOrEmpty(Namereno(parametr))) continue;

                        frm.Blikej_gridem(parametr);

                        // Several parameter names share one routine. Whichever row of a group
                        // comes first triggers the whole group measurement.
                        switch (parametr)
                        {
                            // ----------------------------------------------
                            // identifikace
                            // ----------------------------------------------
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                    Tester_identif();
                                break;
                            case "VER_DPS":
                                   VER_DPS();
                                break;
                            case "IKL_VCC_MIN":
                            case "IKL_VCC_MAX":
                                   IKL_VCC_MIN(); // a MAX
                                break;

                            case "IKL_VCC_PWDN_MIN":
                            case "IKL_VCC_PWDN_MAX":
                                    IKL_VCC_PWDN_MIN(); //a MAX
                                break;

                            case "IKL_U1_MIN":
                            case "IKL_U1_MAX":
                                    IKL_U1_MIN();  // a MAX
                                break;

                            case "IKL_U0_MIN":
                            case "IKL_U0_MAX":
                                    IKL_U0_MIN(); // a MAX
                                break;

                            case "U_TP27_MIN":        
                            case "U_TP27_MAX":        
                            case "U_TP27_OFF_MIN":    
                            case "U_TP27_OFF_MAX":    
                                    U_TP27_MIN(); // + MAX,  + U_TP27_OFF_MIN, U_TP27_OFF_MAX
                                break;

                            case "U_TP31_MIN":     
                            case "U_TP31_MAX":     
                                    U_TP31_MIN(); 
                                break;

                            case "U_TP16_OFF_MIN":
                            case "U_TP16_OFF_MAX":
                            case "U_TP55_OFF_MIN":
                            case "U_TP55_OFF_MAX":
                            case "U_TP16_ON_MIN":
                            case "U_TP16_ON_MAX":
                            case "U_TP55_ON_MIN":
                            case "U_TP55_ON_MAX":
                                    U_TP16_OFF_MIN(); // a MAX,   UTP16_ON_MIN  a MAX, UTP55_OFF_MIN   a MAX,    UTP55_ON_MIN  a MAX
                                 break;

                            case "U_TP46_MIN": 
                            case "U_TP46_MAX":
                            case "U_TP10_MIN":
                            case "U_TP10_MAX":
                            case "U_TP49_MIN": 
                            case "U_TP49_MAX":
                                    U_TP46_MIN(); // + MAX,       U_TP10_MIN, U_TP10_MAX      U_TP49_MIN, U_TP49_MAX,   
                                break;

                            case "U_TP50_MIN": 
                            case "U_TP50_MAX":
                            case "U_TP47_MIN": 
                            case "U_TP47_MAX":
                            case "U_TP48_MIN": 
                            case "U_TP48_MAX":
                                U_TP50_MIN(); // + MAX,     U_TP47_MIN, U_TP47_MAX,     U_TP48_MIN, U_TP48_MAX
                                break;

                            case "RN5_B_MIN": 
                            case "RN5_B_MAX":
                                 // This measurement runs only when UserVER_DPS returns an empty
                                 // string. Otherwise the row is left without a value.
                                 if (UserVER_DPS() == "") RN5_B_MIN();  // snimac kod neni z display, pouze vypina nebo zapina zatizeni
                                break;

                            case "RN7B_5A_MIN": 
                            case "RN7B_5A_MAX":
                                 if (UserVER_DPS() == "") RN7B_5A_MIN(); // snimac kod neni z display, pouze vypina nebo zapina zatizeni
                                break;

                            case "UTP33_2_ON_MIN":
                            case "UTP33_2_ON_MAX":
                            case "UTP33_2_OFF_MIN": 
                            case "UTP33_2_OFF_MAX":
                                    // This has the same UserVER_DPS gate as above, so the UTP33_2
                                    // values are measured only when it returns an empty string.
                                    if (UserVER_DPS() == "") UTP33_2_ON_MIN();  //+UTP33_2_ON_MAX, UTP33_2_OFF_MIN, UTP33_2_OFF_MAX.

                                break;

                            case "UTP33_3_ON_MIN": 
                            case "UTP33_3_ON_MAX":
                            case "UTP33_3_OFF_MIN": 
                            case "UTP33_3_OFF_MAX":
                                UTP33_3_ON_MIN(); //+ UTP33_3_ON_MAX, UTP33_3_OFF_MIN, UTP33_3_OFF_MAX
                                break;

                            case "U_TP40_ON_MIN":
                            case "U_TP40_ON_MAX":
                            case "U_TP40_OFF_MIN":
                            case "U_TP40_OFF_MAX":
                            case "U_TP40_2_ON_MIN":
                            case "U_TP40_2_ON_MAX":
                                U_TP40_OFF_MIN(); // + U_TP40_ON_MAX, U_TP40_OFF_MIN, U_TP40_OFF_MAX
                                break;

                            case "UTP28_ON_MIN":
                            case "UTP28_ON_MAX":  
                            case "UTP28_OFF_MIN": 
                            case "UTP28_OFF_MAX": 
                            case "UTP29_ON_MIN":  
                            case "UTP29_ON_MAX":  
                            case "UTP29_OFF_MIN": 
                            case "UTP29_OFF_MAX": 
                            case "UTP39_ON_MIN":  
                            case "UTP39_ON_MAX":  
                            case "UTP39_OFF_MIN": 
                            case "UTP39_OFF_MAX": 
                                UTP28_ON_MIN(); // a MAX
                                break;

                            case "UTP19_OFF_MIN":
                            case "UTP19_OFF_MAX":
                            case "UTP60_ON_MIN":
                            case "UTP60_ON_MAX":
                            case "UTP19_ON_MIN":
                            case "UTP19_ON_MAX":
                            case "UTP60_OFF_MIN":
                            case "UTP60_OFF_MAX":
                            case "UTP18_OFF_MIN":
                            case "UTP18_OFF_MAX":
                            case "UTP61_OFF_MIN":
                            case "UTP61_OFF_MAX":
                            case "UTP18_ON_MIN": 
                            case "UTP18_ON_MAX":
                            case "UTP61_ON_MIN":
                            case "UTP61_ON_MAX":
                                UTP19_OFF_MIN(); // a MAX,   UTP19 ON MIN a MAX, UTP19 OFF MIN, UTP18 OFF MIN, UTP18 OFF MAX, UTP18 ON MIN, UTP18 ON MAX, UTP61 OFF MIN, UTP61 OFF MAX, UTP61 ON MIN, UTP61 ON MAX

                                break;

                            case "T_U11_MIN": 
                            case "T_U11_MAX":
                            case "T_U9_MIN": 
                            case "T_U9_MAX":
                                T_U11_MIN();
                                break;

                            case "KOM_RS485_TTL_TP2":
                            case "KOM_RS485_TTL":
                            case "KOM_TTL_TP43":
                            case "KOM_TTL_TP11":
                                KOM_RS485_TTL_TP2();
                                break;
                            case "KOM_TTL_TP42":
                                KOM_TTL_TP42();
                                break;

                            case "COM1_TP51":     
                            case "COM1_TP6":     
                            case "COM1_TP9":       
                            case "COM1_TP52":      
                            case "COM1_TP30":      
                            case "COM1_TP30_1":
                                COM1_TP51();
                                break;

                            case "UTP62_D3_ON_MIN":
                            case "UTP62_D3_ON_MAX":
                            case "UTP62_D3_OFF_MIN":
                            case "UTP62_D3_OFF_MAX":
                            case "UTP62_D4_ON_MIN":
                            case "UTP62_D4_ON_MAX":
                            case "UTP62_D4_OFF_MIN":
                            case "UTP62_D4_OFF_MAX":
                                UTP62_D3_ON_MIN();
                                break;

                            case "DI12_NF_MIN":
                            case "DI12_NF_MAX":
                            case "DI22_NF_MIN":
                            case "DI22_NF_MAX":
                            case "DI32_NF_MIN":
                            case "DI32_NF_MAX":
                                DI12_NF();
                                break;

                            case "UTP59_1_MIN":
                            case "UTP59_1_MAX":
                            case "UTP59_0_MIN":
                            case "UTP59_0_MAX":
                                UTP59_1(); 
                                break;

                            case "UTP45_1_MIN": 
                            case "UTP45_1_MAX":
                            case "UTP45_0_MIN": 
                            case "UTP45_0_MAX":
                                // This is also gated on an empty UserVER_DPS.
                                if (UserVER_DPS() == "") UTP45_1(); // + UTP45_1_MAX, UTP45_0_MIN, UTP45_0_MAX
                                break;
                        }

                    }
                }

                finally
                {
                    // The tester is always closed, even if the row loop or a measurement throws.
                    Tester_Close();
                }
              
            } // end parametry
            
            // -----------------------------------------------
            // Next functions
            // -----------------------------------------------

            private static void OdpojSignal()
            {
                // This puts the fixture in its idle state: all MUX and DMUX channels off, both
                // sources at 0 and the meter on its default range. Each test calls it at the end
                // so the next test starts from a known state.
                Testy.BINNastav(0); // Nastavi DPS BIN DIO konektor, data 0 = NIC a vypne dig. vstupy
                Testy.MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.NIC, Tester.MUX7.NIC); // Vstup Mux0 na unipolarni vstup tester karticky, U1 na glob. bus tester karticky, MUX2 na výstupní napětí z tester kar
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0); // Vstup DMux0 na unipolarni vstup tester karticky, U1 na glob. bus tester karticky, MUX2 na výstupní napětí z tester karticky
                Testy.MNastav(Tester.MERVST.MIN_10_mVEN, 0); // nastaveni multimetru min 10mV+ a TestPointu od tl. 1
                Testy.ZNastav(0, 0); // Nastavi DA1 a DA2 na danou hodnotu
            }

            /// <summary>
            /// This measures source DA1 set to 3.30 V and returns a corrected setpoint from
            /// Testy.KalibraceU with a tolerance of 0.1. The result is later used as the DA1 value,
            /// kalibU0.
            /// </summary>
            private static double KalibraceU0()
            {
                // vstup U0
                 double ret1 = 0;

                Testy.MUXNastav(Tester.MUX0.NIC, Tester.MUX1.U3, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.SV2, Tester.MUX7.NIC); // Vstup Mux0 na unipolarni vstup tester karticky, U1 na glob. bus tester karticky, MUX2 na výstupní napětí z tester kar
                Testy.DMUXNastav(0, 4, 0, 0, 0, 0, 0, 0); // Vstup DMux0 na unipolarni vstup tester karticky, U1 na glob. bus tester karticky, MUX2 na výstupní napětí z tester karticky
                Testy.MNastav(Tester.MERVST.MIN_10_mVEN, 0); // nastaveni multimetru min 10mV+ a TestPointu od tl. 1
                Testy.ZNastav(3.30, 0); // Nastavi DA1 a DA2 na danou hodnotu
                Testy.BINNastav(2); // Nastavi DPS BIN DIO konektor
                // The 500 ms pause lets the source and relays settle before the reading.
                Testy.wait.ms(500);
                Testy.MCti(out ret1);
                ret1 = Testy.KalibraceU(3.3, ret1, 0.1); 
                return ret1;
            }

            /// <summary>
            /// This works the same as KalibraceU0, but for DA2 at a nominal 5 V routed through
            /// DMUX1 channel 5. The result becomes kalibU1.
            /// </summary>
            private static double KalibraceU1()
            {
                // vstup U1
                double ret1 = 0;
                Testy.MUXNastav(Tester.MUX0.NIC, Tester.MUX1.U3, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.SV2, Tester.MUX7.NIC); // Vstup Mux0 na unipolarni vstup tester karticky, U1 na glob. bus tester karticky, MUX2 na výstupní napětí z tester kar
                Testy.DMUXNastav(0, 5, 0, 0, 0, 0, 0, 0); // Vstup DMux0 na unipolarni vstup tester karticky, U1 na glob. bus tester karticky, MUX2 na výstupní napětí z tester karticky
                Testy.MNastav(Tester.MERVST.MIN_10_mVEN, 0); // nastaveni multimetru min 10mV+ a TestPointu od tl. 1
                Testy.ZNastav(0, 5); // Nastavi DA1 a DA2 na danou hodnotu
                Testy.BINNastav(4); // test DPS
                Testy.wait.ms(500);
                Testy.MCti(out ret1);
                ret1= Testy.KalibraceU(5, ret1, 0.1);
                return ret1;
            }

            /// <summary>
            /// One reading fills both IKL_VCC_MIN and IKL_VCC_MAX. Each limit is checked against
            /// the same value.
            /// </summary>
            private static void IKL_VCC_MIN()
            {
                string met = "IKL_VCC_MIN";
                double ret;
                Testy.ZNastav(kalibU0, 0); // Nastavi DA1 a DA2 na danou hodnotu
                Testy.MUXNastav(Tester.MUX0.U1, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.U1, Tester.MUX5.NIC, Tester.MUX6.NIC, Tester.MUX7.NIC); // Nastavi vstupny Multiplexer karticky - u1->u0, u1 -> u6 (kontakt ze zdroje +6V na 12V svazek wago), u2 -> u2 SSES 
                Testy.DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0); // nastaveni demultiplexru - dmux0 - DPS
                Testy.BINNastav(3); // Nastavi DPS BIN DIO konektor, data 2 = ON, 3 = OFF, 5 = probracka, nastaveni uart v1.0.6
                Testy.MNastav(Tester.MERVST.IKL_VCC, 0); // nastaveni multimetru
                // This fixed 5 s wait comes before the interval wait. CekejNaInterval then waits
                // for the reading to settle under the limits given in its arguments.
                Testy.wait.ms(5000); // cekam na ustaleni
                Testy.CekejNaInterval(met, out ret, 3, 100, 3000, 500);
                frm.Uloz_do_table(met, ret.ToString(), 3);

                Testy.frm.Uloz_do_table("IKL_VCC_MAX", ret.ToString(), 3); // vkladam i do parametru MAX

                OdpojSignal();

            }

            /// <summary>
            /// The board is switched into power-down with BIN 2, then left for 10 s before the
            /// interval wait. Here the value is stored with precision 1 instead of 3.
            /// </summary>
            private static void IKL_VCC_PWDN_MIN()
            {
                string met = "IKL_VCC_PWDN_MIN";
                double ret;
                Testy.MUXNastav(Tester.MUX0.U1, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.U1, Tester.MUX5.NIC, Tester.MUX6.NIC, Tester.MUX7.NIC); // Nastavi vstupny Multiplexer karticky - u1->u0, u1 -> u6 (kontakt ze zdroje +6V na 12V svazek wago), u2 -> u2 SSES 
                Testy.DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0); // nastaveni DMUX - pri Uk DPS
                Testy.BINNastav(2); // nastaveni udiva prepnuti do PWDN
                Testy.MNastav(Tester.MERVST.IKL_VCC, 0); // nastaveni multimetru
                Testy.ZNastav(kalibU0, 0); // Nastavi DA1 a DA2 na danou hodnotu
                Testy.MonitorPrint("\r\nČekám na ustálení PWDN\r\n");
                Testy.wait.ms(10000); // cekam na ustaleni
                Testy.CekejNaInterval(met, out ret, 3, 100, 4000, 500);
                frm.Uloz_do_table(met, ret.ToString(), 1);
                Testy.frm.Uloz_do_table("IKL_VCC_PWDN_MAX", ret.ToString(), 1); // vkladam i do parametru MAX
                OdpojSignal();
            }

            /// <summary>
            /// DA2 is set to a fixed 3.60 V instead of a calibrated value, while DA1 gets kalibU0.
            /// </summary>
            private static void IKL_U1_MIN()
            {
                string met = "IKL_U1_MIN";
                double ret;
                Testy.ZNastav(kalibU0, 3.60); // Nastavi DA1 a DA2 na danou hodnotu
                Testy.MUXNastav(Tester.MUX0.U6, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.NIC, Tester.MUX7.NIC); // nastaveni multiplexoru
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0); // nastaveni DMUX
                Testy.BINNastav(42); // Nastavi DPS BIN DIO konektor
                Testy.MNastav(Tester.MERVST.IKL_U, 0); // nastaveni multimetru
                Testy.wait.ms(100); // cekam na ustaleni
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);

                Testy.frm.Uloz_do_table("IKL_U1_MAX", ret.ToString(), 3); // vkladam i do parametru MAX

                OdpojSignal();
            }

            /// <summary>
            /// Only DA2 is powered, from kalibU1, with every multiplexer off. The current is then
            /// read on the IKL_U range.
            /// </summary>
            private static void IKL_U0_MIN()
            {
                string met = "IKL_U0_MIN";
                double ret;

                Testy.ZNastav(0, kalibU1); // Nastavi DA1 a DA2 na danou hodnotu
                Testy.MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.NIC, Tester.MUX7.NIC); // nastaveni multiplexoru
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0); // nastaveni DMUX
                Testy.BINNastav(4); // Nastavi DPS BIN DIO konektor, pinV1 na MIN
                Testy.MNastav(Tester.MERVST.IKL_U, 0); // nastaveni multimetru
                Testy.wait.ms(3000); // cekam na ustaleni
                Testy.CekejNaInterval(met, out ret, 3, 100, 4000, 500);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);
                Testy.frm.Uloz_do_table("IKL_U0_MAX", ret.ToString(), 3); // vkladam i do parametru MAX
                OdpojSignal();
            }

            /// <summary>
            /// TP27 is read twice on the same routing: once loaded (DMUX6 = 1) and once with the
            /// load removed (DMUX6 = 7). Each reading fills both its MIN and MAX rows.
            /// </summary>
            private static void U_TP27_MIN()
            {
                string met = "U_TP27_MIN";
                double ret;

                Testy.ZNastav(kalibU0, 0); // Nastavi DA1 a DA2 na danou hodnotu
                Testy.MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.U3, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.SV2, Tester.MUX7.NIC); // nastaveni multiplexoru, Mux2 na U3, Mux6 na 5V
                Testy.DMUXNastav(0, 0, 4, 0, 0, 0, 1, 0); // nastaveni DMUX
                Testy.BINNastav(3); // Nastavi DPS BIN DIO konektor
                Testy.MNastav(Tester.MERVST.MIN_10_mVEN, 0); // nastaveni multimetru min 10mV+ a TestPointu od tl. 1
                Testy.wait.ms(100); // cekam na ustaleni
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);

                Testy.frm.Uloz_do_table("U_TP27_MAX", ret.ToString(), 3); // vkladam i do parametru MAX


                // OFF MIN MAX
                met = "U_TP27_OFF_MIN";

                Testy.ZNastav(kalibU0, 0); // Nastavi DA1 a DA2 na danou hodnotu
                Testy.MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.U3, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.SV2, Tester.MUX7.NIC); // nastaveni multiplexoru, Mux2 na U3, Mux6 na 5V
                Testy.DMUXNastav(0, 0, 4, 0, 0, 0, 7, 0); // odpojim zatez  -  DMUX7
                Testy.BINNastav(3); // Nastavi DPS BIN DIO konektor
                Testy.MNastav(Tester.MERVST.MIN_10_mVEN, 0); // nastaveni multimetru min 10mV+ a TestPointu od tl. 1
                Testy.wait.ms(100); // cekam na ustaleni
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP27_OFF_MAX", ret.ToString(), 3); // vkladam i do parametru MAX


                OdpojSignal();
            }

            private static void U_TP31_MIN()
            {
                string met = "U_TP31_MIN";
                double ret;

                Testy.ZNastav(kalibU0, 0); // Nastavi DA1 a DA2 na danou hodnotu
                Testy.MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.U3, Tester.MUX5.NIC, Tester.MUX6.SV2, Tester.MUX7.NIC); // bude se merit bez zatizeni cele DPS
                Testy.DMUXNastav(0, 0, 0, 0, 7, 0, 1, 0); // odpojuji od zeme tp31
                Testy.BINNastav(3); // Nastavi DPS BIN DIO konektor
                Testy.MNastav(Tester.MERVST.MIN_10_mVEN, 0); // nastaveni multimetru min 10mV+ a TestPointu od tl. 1
                Testy.wait.ms(100); // cekam na ustaleni
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);

                Testy.frm.Uloz_do_table("U_TP31_MAX", ret.ToString(), 3); // vkladam i do parametru MAX

                OdpojSignal();
            }

            /// <summary>
            /// The routing for TP16 and TP55 is set once. After that only DMUX2 and the BIN word
            /// change between the four readings, so these steps must keep their order.
            /// </summary>
            private static void U_TP16_OFF_MIN()
            {
                string met = "U_TP16_OFF_MIN";
                double ret;

                Testy.ZNastav(kalibU0, 0); // Nastavi DA1 a DA2 na danou hodnotu
                Testy.MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.U3, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.SV2, Tester.MUX7.NIC); // nastaveni multiplexoru, Mux2 na U3, Mux6 na 5V
                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 1, 0); // nastaveni DMUX
                Testy.BINNastav(3); // Nastavi DPS BIN DIO konektor
                Testy.MNastav(Tester.MERVST.MIN_10_mVEN, 0); // nastaveni multimetru min 10mV+ a TestPointu od tl. 1
                Testy.wait.ms(1000); // cekam na ustaleni
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP16_OFF_MAX", ret.ToString(), 3); // vkladam i do parametru MAX
                met = "U_TP55_OFF_MIN";

                Testy.DMUXNastav(0, 0, 2, 0, 0, 0, 1, 0); // nastaveni DMUX
                Testy.wait.ms(1000); // cekam na ustaleni
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP55_OFF_MAX", ret.ToString(), 3); // vkladam i do parametru MAX
                met = "U_TP16_ON_MIN";
  
                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 1, 0);
                // BIN 19 switches the outputs to their ON state. The remaining TP16 and TP55
                // readings depend on it staying set.
                Testy.BINNastav(19); // Nastavi DPS BIN DIO konektor
                Testy.wait.ms(100); // cekam na ustaleni
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP16_ON_MAX", ret.ToString(), 3); // vkladam i do parametru MAX
                met = "U_TP55_ON_MIN"; // merim ted TP55
                
                // TP55 ON is read right after switching DMUX2, with no settle delay.
                Testy.DMUXNastav(0, 0, 2, 0, 0, 0, 1, 0);
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP55_ON_MAX", ret.ToString(), 3); // vkladam i do parametru MAX

                OdpojSignal();
            }

            /// <summary>
            /// TP46, TP10 and TP49 are selected in turn through DMUX7 (3, 4, 5) with all other
            /// routing unchanged, so their order does not matter.
            /// </summary>
            private static void U_TP46_MIN()
            {
                string met = "U_TP46_MIN";
                double ret;

                Testy.ZNastav(0, kalibU1); // Nastavi DA1 a DA2 na danou hodnotu
                Testy.MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.SV2, Tester.MUX7.U3); // Vstup Mux0 na unipolarni vstup tester karticky, U1 na glob. bus tester karticky, MUX2 na výstupní napětí z tester kar
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 5, 3); // Vstup DMux0 na unipolarni vstup tester karticky, U1 na glob. bus tester karticky, MUX2 na výstupní napětí z tester karticky
                Testy.BINNastav(8); // Nastavi DPS BIN DIO konektor
                Testy.MNastav(Tester.MERVST.MIN_10_mVEN, 0); // nastaveni multimetru min 10mV+ a TestPointu od tl. 1
                Testy.wait.ms(100); // cekam na ustaleni
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP46_MAX", ret.ToString(), 3); // vkladam i do parametru MAX

                // U_TP10_MIN 

                met = "U_TP10_MIN";

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 5, 4); // Vstup DMux0 na unipolarni vstup tester karticky, U1 na glob. bus tester karticky, MUX2 na výstupní napětí z tester karticky
                Testy.wait.ms(100); // cekam na ustaleni
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);

                Testy.frm.Uloz_do_table("U_TP10_MAX", ret.ToString(), 3); // vkladam i do parametru MAX


                // U_TP49 

                met = "U_TP49_MIN";

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 5, 5); // Vstup DMux0 na unipolarni vstup tester karticky, U1 na glob. bus tester karticky, MUX2 na výstupní napětí z tester karticky
                Testy.wait.ms(100); // cekam na ustaleni
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);

                Testy.frm.Uloz_do_table("U_TP49_MAX", ret.ToString(), 3); // vkladam i do parametru MAX

                OdpojSignal();
            }

            /// <summary>
            /// The BIN word stays at 4 for TP50 and TP47 and changes to 6 only before TP48. Moving
            /// the TP48 step earlier would change the conditions for the others.
            /// </summary>
            private static void U_TP50_MIN()
            {
                string met = "U_TP50_MIN";
                double ret;

                Testy.ZNastav(0, kalibU1); // Nastavi DA1 a DA2 na danou hodnotu
                Testy.MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.SV2, Tester.MUX7.U3); 
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 4, 0); 
                Testy.BINNastav(4); 
                Testy.MNastav(Tester.MERVST.MIN_10_mVEN, 0); 
                Testy.wait.ms(100); // cekam na ustaleni
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);

                Testy.frm.Uloz_do_table("U_TP50_MAX", ret.ToString(), 3); // vkladam i do parametru MAX

                met = "U_TP47_MIN";

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 5, 1); // Vstup DMux0 na unipolarni vstup tester karticky, U1 na glob. bus tester karticky, MUX2 na výstupní napětí z tester karticky
                Testy.wait.ms(1000); // cekam na ustaleni
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);

                Testy.frm.Uloz_do_table("U_TP47_MAX", ret.ToString(), 3); // vkladam i do parametru MAX

                met = "U_TP48_MIN";

                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 5, 2);
                Testy.BINNastav(6); // Nastavi DPS BIN DIO konektor
                Testy.wait.ms(1000); // cekam na ustaleni
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);

                Testy.frm.Uloz_do_table("U_TP48_MAX", ret.ToString(), 3); // vkladam i do parametru MAX
                OdpojSignal();
            }

            /// <summary>
            /// No source or BIN word is set here. These values are whatever the previous test left,
            /// normally the idle state from OdpojSignal.
            /// </summary>
            private static void RN5_B_MIN()
            {
                string met = "RN5_B_MIN";
                double ret;

                Testy.MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.U5, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.SV2, Tester.MUX7.NIC); // Nastav na 15V, kontrola ze snimace kodovani neteku proudy na 2R5 a 15V
                Testy.DMUXNastav(0, 0, 0, 6, 0, 0, 7, 0);
                Testy.MNastav(Tester.MERVST.MIN, 0); // nastaveni multimetru min 

                Testy.wait.ms(100); // cekam na ustaleni
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);

                Testy.frm.Uloz_do_table("RN5_B_MAX", ret.ToString(), 3); // vkladam i do parametru MAX

                OdpojSignal();
            }

            private static void RN7B_5A_MIN()
            {
                string met = "RN7B_5A_MIN";
                double ret;

                Testy.MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.U5 , Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.SV2, Tester.MUX7.NIC); // Nastav na 15V, kontrola ze snimace kodovani neteku proudy na 2R5 a 15V
                Testy.DMUXNastav(0, 0, 5, 0, 0, 0, 6, 0);
                Testy.MNastav(Tester.MERVST.MIN, 0); // nastaveni multimetru min 

                Testy.wait.ms(100); // cekam na ustaleni
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);

                Testy.frm.Uloz_do_table("RN7B_5A_MAX", ret.ToString(), 3); // vkladam i do parametru MAX

                OdpojSignal();
            }

            /// <summary>
            /// The OFF reading only switches MUX2 to U0 and reads at once, without a settle delay,
            /// keeping the DMUX and BIN setup from the ON reading.
            /// </summary>
            private static void UTP33_2_ON_MIN()
            {
                string met = "UTP33_2_ON_MIN";
                double ret;

                Testy.ZNastav(kalibU0, 0); // Nastavi DA1 a DA2 na danou hodnotu
                Testy.MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.U3, Tester.MUX6.SV2, Tester.MUX7.NIC); // nastaveni multiplexoru, Mux5 na U3, Mux6 na 5V
                Testy.DMUXNastav(0, 0, 0, 0, 0, 4, 1, 0); // nastaveni DPS DMUX
                Testy.BINNastav(3); // Nastavi DPS BIN DIO konektor
                Testy.MNastav(Tester.MERVST.MIN_10_mVEN, 0); // nastaveni multimetru min 10mV+ a TestPointu od tl. 1
                Testy.wait.ms(100); // cekam na ustaleni
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);

                Testy.frm.Uloz_do_table("UTP33_2_ON_MAX", ret.ToString(), 3); // vkladam i do parametru MAX
                // OFF

                met = "UTP33_2_OFF_MIN";

                Testy.MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.U0, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.U3, Tester.MUX6.SV2, Tester.MUX7.NIC); // nastaveni multiplexoru, Mux2 na U0, Mux5 na U3, Mux6 na 5V
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);
                Testy.frm.Uloz_do_table("UTP33_2_OFF_MAX", ret.ToString(), 3); // vkladam i do parametru MAX
                
                OdpojSignal();
            }

            /// <summary>
            /// This differs from UTP33_2 in that the OFF state is set with MUX4 to U0 and BIN 2,
            /// followed by a 1 s settle.
            /// </summary>
            private static void UTP33_3_ON_MIN()
            {
                string met = "UTP33_3_ON_MIN";
                double ret;

                //MIN
                Testy.ZNastav(kalibU0, 0); // Nastavi DA1 a DA2 na danou hodnotu
                Testy.MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.U1, Tester.MUX5.U3, Tester.MUX6.SV2, Tester.MUX7.NIC); // nastaveni multiplexoru, Mux5 na U3, Mux6 na 5V
                Testy.DMUXNastav(0, 0, 0, 0, 5, 4, 1, 0); // nastaveni DPS DMUX
                Testy.BINNastav(3); // Nastavi DPS BIN DIO konektor
                Testy.MNastav(Tester.MERVST.MIN_10_mVEN, 0); // nastaveni multimetru min 10mV+ a TestPointu od tl. 1
                Testy.wait.ms(100); // cekam na ustaleni
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);

                Testy.frm.Uloz_do_table("UTP33_3_ON_MAX", ret.ToString(), 3); // vkladam i do parametru MAX

                met = "UTP33_3_OFF_MIN";

                Testy.MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.NIC, Tester.MUX3.NIC, Tester.MUX4.U0, Tester.MUX5.U3, Tester.MUX6.SV2, Tester.MUX7.NIC); // nastaveni multiplexoru, Mux5 na U3, Mux6 na 5V
                Testy.DMUXNastav(0, 0, 0, 0, 5, 4, 1, 0); // nastaveni DPS DMUX
                Testy.BINNastav(2); // Nastavi DPS BIN DIO konektor
                Testy.wait.ms(1000); // cekam na ustaleni
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);
                Testy.frm.Uloz_do_table("UTP33_3_OFF_MAX", ret.ToString(), 3); // vkladam i do parametru MAX
                
                OdpojSignal();
            }

            /// <summary>
            /// The ON state is measured first, and then BIN 67 gives the OFF state on the same
            /// routing. The meter range is not set here, so it is whatever was set last.
            /// </summary>
            private static void U_TP40_OFF_MIN()
            {
                string met = "U_TP40_ON_MIN";
                double ret;

                Testy.ZNastav(kalibU0, 0); // Nastavi DA1 a DA2 na danou hodnotu
                Testy.MUXNastav(Tester.MUX0.NIC, Tester.MUX1.NIC, Tester.MUX2.U3, Tester.MUX3.NIC, Tester.MUX4.NIC, Tester.MUX5.NIC, Tester.MUX6.SV2, Tester.MUX7.NIC); // nastaveni multiplexoru, Mux2 na U3, Mux6 na 5V
                Testy.BINNastav(3); // Nastavi DPS BIN DIO konektor
                Testy.DMUXNastav(0, 0, 6, 0, 0, 0, 2, 0); // nastaveni DPS DMUX
                Testy.wait.ms(500);
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);

                Testy.frm.Uloz_do_table("U_TP40_ON_MAX", ret.ToString(), 3); // vkladam i do parametru MAX

                // OFF casti

                met = "U_TP40_OFF_MIN";

                Testy.BINNastav(67); // Nastavi DPS BIN DIO konektor
                Testy.wait.ms(100); // cekam pro ustaleni
                Testy.MCti(out ret);
                Testy.frm.Uloz_do_table(met, ret.ToString(), 3);
                Testy.frm.Uloz_do_table("U_TP40_OFF_MAX", ret.ToString(), 3); // vkladam i do parametru MAX

                OdpojSignal();
            }
        }

    }

    


}
