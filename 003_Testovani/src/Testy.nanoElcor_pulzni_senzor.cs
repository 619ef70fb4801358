/*
 * Runs the pulse-sensor checks for the rows chosen in the form's grid. Parametry opens the tester,
 * walks the selected parameter rows and sends each one to a test routine, and closes the tester on
 * every exit. TestS1S2 uses the tester's multiplexers to read the two sensor contacts. It asks the
 * operator to bring the sensor to a magnet and then take it away, polling both contacts until each
 * has changed state or the wait runs out. Results go back into the grid through frm.Uloz_do_table,
 * and rows that already hold a value are skipped, so one routine can fill several rows.
 */
using System;
using System.Linq;
using GenDB;
using Ciselniky;
using MODBUS;
using Tester;
using System.Data;
using System.Windows.Forms;

namespace Testovani {
    static partial class Testy {
        /// <summary>
        /// Testy pulsniho senzoru
        /// </summary>
        public static partial class nanoElcor_pulzni_senzor {
            public static void Parametry() {
                DataTable table = (DataTable)frm.grid.DataSource;
                try {
                    // When the TESTUJ column is visible, only rows flagged TESTUJ = 1 are taken;
                    // otherwise the empty filter selects every row.
                    DataRow[] rows = table.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (rows == null || rows.Length.Equals(0)) return;
                    Tester_Open("PPZ206", 10);
                    foreach (DataRow row in rows) {
                        string fun = row["PARAMETR"].ToString();
                        // Rows that already hold a measured value are skipped; because TestS1S2
                        // stores both S1 and S2, the S2 row is skipped once the S1 row has run.
                        if (String.IsNullOrEmpty(fun) || !String.IsNullOrEmpty(Namereno(fun))) continue;
                        frm.Blikej_gridem(fun);
                        switch (fun) {
                            //================    ZÁKLADNÍ    ==========================================================//

                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            //=======================    TEST    ================//
                            case "S1":
                            case "S2":
                                TestS1S2();
                                break;
                        }
                    }
                }
                finally {
                    // Runs on every exit from the try block, including the early return and any
                    // exception thrown by a test routine or by frm.DotazStopTest.
                    Tester_Close();
                }
            }

            /// <summary>
            /// Each flag ends true only if its contact read the expected side of 2.9 in all three
            /// states: at rest, at the magnet and after removal. S1 must read above, then below,
            /// then above; S2 the reverse. A true flag is stored as OK, a false one as ERR.
            /// </summary>
            private static void TestS1S2() {
                string parametr = "S1";
                double mereno = 0;
                bool chyba = true;
                bool chyba2 = true;

                //pripojeni MERV 1 na Z a Pulzni senzor kontakty na COM0
                MUXNastav(MUX0.AI12, MUX1.Volno7, MUX2.Volno7, MUX3.Volno7, MUX4.Volno7, MUX5.Volno7, MUX6.MP2, MUX7.Volno7);
                MNastav(MERVST.MERV1, 0);
                ZNastav(3);
                // The first selector of the demultiplexer picks the contact: 0 is read into the S1
                // flag, 1 into the S2 flag.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MCti(out mereno);
                chyba = mereno > 2.9 ? true : false;
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                MCti(out mereno);
                chyba2 = mereno < 2.9 ? true : false;
               
                // Entered when either contact shows its resting state; if neither does, both flags
                // stay false, both prompts are skipped and both rows get ERR.
                if (chyba | chyba2) {                    
                    DB.Zahraj(DB.TypHlasky.PripojResitko);
                    frm.textBoxResult.Text = "Přiložte pulzní senzor k magnetu";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.PripojResitko);
                    MonitorPrint("\r\nČekám na přiložení senzoru k magnetu");
                    bool b1 = false, b2 = false;
                    // Up to 10 polls, each about 300 ms plus the read time; if both contacts never
                    // show the magnet state together, b1 and b2 keep the values from the last
                    // poll.
                    for (int timeout = 10; timeout > 0; timeout--) {
                        frm.DotazStopTest();                        
                        frm.CyklujImage("Kontakt.jpg", "KontaktON.jpg");
                        wait.ms(300);                       

                        DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                        MCti(out mereno);
                        b1 = mereno < 2.9 ? true : false;
                        
                        
                        DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                        MCti(out mereno);
                        b2 = mereno > 2.9 ? true : false;
                        
                        if (b1 & b2) {
                            DB.Zahraj(DB.TypHlasky.OK);
                            break;
                        }

                       
                        MonitorPrint(timeout.ToString("0") + " ");
                    }
                    // A flag stays true only if its contact switched; e.g. S1 reading 3.1 at rest
                    // and 2.5 at the magnet gives true & true = true.
                    chyba &= b1;
                    chyba2 &= b2;
                } 

                // Skipped when the magnet phase cleared both flags, since neither row can pass any
                // more.
                if (chyba | chyba2) {
                    frm.textBoxResult.Text = "Odeber pulzní senzor od magnetu";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.PripojResitko);
                    MonitorPrint("\r\nČekám na odebrání senzoru od magnetu");
                    bool b1 = false, b2 = false;
                    for (int timeout = 10; timeout > 0; timeout--) {
                        frm.DotazStopTest();                        
                        frm.CyklujImage("Kontakt.jpg", "KontaktOFF.jpg");
                        wait.ms(300);                       

                        DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                        MCti(out mereno);
                        b1 = mereno > 2.9 ? true : false;
                       
                        DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                        MCti(out mereno);
                        b2 = mereno < 2.9 ? true : false;
                       
                        if (b1 & b2) {
                            DB.Zahraj(DB.TypHlasky.OK);
                            break;
                        }

                        MonitorPrint(timeout.ToString("0") + " ");
                    }
                    chyba &= b1;
                    chyba2 &= b2;
                }    

                frm.pictureBoxVysledek.Visible = false;
                frm.textBoxResult.Text = String.Empty;
                // Lets the form repaint the cleared prompt before the results are written.
                Application.DoEvents();

                //vysledek
                frm.Uloz_do_table(parametr, chyba ? "OK" : "ERR");
                frm.Uloz_do_table("S2", chyba2 ? "OK" : "ERR");
            }
        }
    }        
}
