/*
 * Runs the parametric tests for three board types. Each nested class has a Parametry loop, plus
 * measurement routines that it dispatches to by the grid row's PARAMETR name. Each loop takes the
 * rows of the grid's DataTable, opens a tester by description and skips rows that are empty or
 * already measured. It calls the matching routine and closes the tester in a finally block, even
 * after an exception or an early return. A routine sets the supply (ZNastav), the multiplexers
 * (MUXNastav, DMUXNastav), the binary outputs (BINNastav) and the meter mode (MNastav), then reads
 * a value and stores it through frm.Uloz_do_table. The routines for LP08 depend on the battery
 * flag test_s_baterkou, which is set once per run; the supercapacitor routines also read timing
 * history from the database.
 */
using System;
using System.Linq;

using System.Data.SqlClient;
using GenDB;
using System.Windows.Forms;
using System.Data;
using EEPROM;
using Tester;
using PELMELIO;
using Telves.Comms.Core.DataFabric;

namespace Testovani
{
    static partial class Testy            //Vyhodnocení naměřených dat
    {
        public static partial class d_omezovace_LP08    
        {
            // testovani parametru
            public static void Parametry()
            {
                // The grid is expected to be bound to a DataTable; the cast throws if it is bound
                // to anything else.
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are tested.
                    // Otherwise the empty filter makes Select return every row.
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : ""); 
                    // This return is inside the try, so Tester_Close in the finally block still
                    // runs although Tester_Open was never called.
                    if (rows == null || rows.Length.Equals(0)) return;

                    // repeatCom is passed to the tester and is also the number of one-second polls
                    // that KontrolaBaterka waits for the board.
                    Tester_Open("PPZ204", repeatCom);

                    // The battery check runs once, before any row, and its result gates the cases
                    // below and decides whether DatCasInic power-cycles the board.
                    test_s_baterkou = KontrolaBaterka();

                    foreach (DataRow row in rows)
                    {
                        string parametr = row["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(parametr)) continue;
                        // A row that already holds a measured value is skipped, so repeating the
                        // run measures only the missing parameters.
                        if (!string.IsNullOrEmpty(Namereno(parametr))) continue;

                        frm.Blikej_gridem(parametr);
                        // A name that matches no case falls through and nothing is measured for
                        // that row.
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C": Tester_identif(); break;
                            case "VER_DPS": VER_DPS(); break;
                            case "DatCasInic": DatCasInic(); break;
                            // Each MIN/MAX pair calls one routine, which writes the same reading
                            // into both rows.
                            case "IKL_MIN":
                            case "IKL_MAX": 
                                // IKL, U_MP2 and R1-8 need a board without a battery, and UB_MP2
                                // and UB_MP2_Z need one. A wrong state throws, which ends the
                                // whole loop; the finally block still closes the tester.
                                if(test_s_baterkou) throw new Exception("Nelze meřit s baterií");
                                IKL();
                                break;
                            case "U_MP2_MIN":
                            case "U_MP2_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze meřit s baterií");
                                U_MP2();
                                break;
                            case "R1-8_MIN":
                            case "R1-8_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze meřit s baterií");
                                R1_8();
                                break;
                            case "UB_MP2_MIN":
                            case "UB_MP2_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze meřit bez baterie");
                                UB_MP2();
                                break;
                            case "UB_MP2_Z_MIN":
                            case "UB_MP2_Z_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze meřit bez baterie");
                                UB_MP2_Z();
                                break;
                        }
                    }
                }
                finally { Tester_Close(); }
            }

            /// <summary>
            /// Takes two readings: in M_NAP mode a value above 2 counts as a battery present, and
            /// in M_OHM_U mode a value below 20 counts as the board sitting in the needle bed.
            /// Returns the battery flag. For example, readings of 3.1 and 500 return true at once,
            /// while 0.2 and 12 return false without waiting.
            /// </summary>
            static bool KontrolaBaterka()
            {
                double m = 0; bool s_bat, bez_bat;
                s_bat = bez_bat = false;
                // kontrola baterky
                MUXNastav(MUX0.MUXNenastaveno, MUX1.MUXNenastaveno, MUX2.MUXNenastaveno, MUX3.MUXRiu3v3, MUX4.MUXNenastaveno, MUX5.MUXNenastaveno, MUX6.MUXRiu10k2V, MUX7.MUXCNTL);
                MNastav(MERVST.M_NAP, 0);
                MCti(out m);
                s_bat = (m > 2);

                MNastav(MERVST.M_OHM_U, 0);
                MCti(out m);
                bez_bat = (m < 20);

                // Both conditions at once are rejected: a board with a battery must not be in the
                // needle bed.
                if (s_bat && bez_bat)
                {
                    MonitorPrint("\r\nPři testu DPS s baterií nesmí být DPS v jehlovém poli");
                    throw new Exception("Při testu DPS s baterií nesmí být DPS v jehlovém poli");
                }
                // Without a battery the method waits for the board. It polls the ohm reading up to
                // repeatCom times, one second apart, and breaks as soon as the value drops below
                // 20.
                if (!s_bat)
                {
                    for (int i = 0; i < repeatCom; i++)
                    {
                        MCti(out m);
                        // The assignment keeps the latest comparison in bez_bat, which the check
                        // after the loop reads.
                        if (bez_bat = (m < 20))
                            break;
                        wait.ms(1000);
                        MonitorPrint("\r\nZalož DPS do jehlového pole (" + i + "s)");
                        // The result box prompt is set only on the first failed poll. Later polls
                        // only print the elapsed count.
                        if (i.Equals(0))
                        {
                            frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.NUL);
                            frm.textBoxResult.Text = "Založ DPS do jehlového pole";
                        }
                    }
                    // The timeout is reported in seconds because each poll waits 1000 ms.
                    if (!bez_bat)
                    {
                        MonitorPrint("\r\nDPS do jehlového pole nezaložena (timeOut=" + repeatCom + "s)");
                        throw new Exception("DPS do jehlového pole nezaložena (timeOut=" + repeatCom + "s)");
                    }
                    else
                    {
                        MonitorPrint("\r\nDPS v jehlovém poli rozpoznáná");
                        frm.textBoxResult.Text = "DPS v jehlovém poli rozpoznáná";
                    }
                }
                // The no-battery path reaches this return only after the board was detected, and
                // then returns false.
                return s_bat;
            }

            /// <summary>
            /// Builds the EEPROM record: the serial number from txtVyrC, the HW version, the server
            /// time, StopMod 170 and zeroed counters. It writes the record over I2C at address 160,
            /// offset 0, then reads it back into a second instance. The date is stored only when
            /// both records compare equal; otherwise an empty string is stored.
            /// </summary>
            static void DatCasInic()
            {
                string p = "DatCasInic";
                EEPROM.WRITE_DS2756_EEPROM_1 stru = new EEPROM.WRITE_DS2756_EEPROM_1(); // zapisuje strukturu
                EEPROM.WRITE_DS2756_EEPROM_1 stru1 = new EEPROM.WRITE_DS2756_EEPROM_1();// cte strukturu
                // Both buffers are sized from StructSize, so Serialize and the read-back cover the
                // whole record.
                byte[] b_stru = new byte[stru.StructSize];
                byte[] b_stru1 = new byte[stru1.StructSize];

                // presun DPS
                ZNastav(3.6, 0);
                MUXNastav(MUX0.MUXNenastaveno, MUX1.MUXNenastaveno, MUX2.MUXRiu200k2V, MUX3.MUXRiu200k2V, MUX4.MUXNenastaveno, MUX5.MUXNenastaveno, MUX6.MUXRiu200k2V, MUX7.MUXCNTL);
                DMUXNastav(DMUX0.DMUXNenastaveno, DMUX1.DMUXNenastaveno, DMUX2.DMUXNC1, DMUX3.DMUXNC1, DMUX4.DMUXNenastaveno, DMUX5.DMUXNenastaveno, DMUX6.DMUXNC1, DMUX7.DMUXNenastaveno);

                // naplni strukturu EEPROM
                stru.VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
                stru.VerzeHW = HeliosVER_DPS();
                stru.DatCasInic = DB.GetServerDateTime(DB.Con);
                stru.StopMod = (byte)(170);
                stru.Spotreba = 0;
                stru.PocetRepasi = 0;
               
                stru.Serialize(b_stru, 0);
                ZapisI2C(160, 0, b_stru, 4);

                // Without a battery the supply is switched off for 500 ms and back on before the
                // read-back. With a battery the read-back follows the write directly.
                if (!test_s_baterkou)
                {
                    ZNastav(0, 0);
                    wait.ms(500);
                    ZNastav(3.6, 0);
                    wait.ms(100);
                }

                CteniI2C(160, 0, ref b_stru1, b_stru1.Length, 4);
                stru1.Deserialize(b_stru1, 0);
                string cteno = string.Empty;
                // A mismatch leaves cteno empty, so the row gets no date.
                if (stru.IsEqual(stru1)) cteno = stru1.DatCasInic.ToString();

                frm.Uloz_do_table(p, cteno);
            }
            /// <summary>
            /// Sets the supply to 3.6 with all multiplexers unset and the meter in current mode.
            /// After a 2 s settle, CekejNaInterval takes the reading.
            /// </summary>
            static void IKL()
            {
                string p = "IKL_MIN";
                double m = 0;

                ZNastav(3.6, 0);
                MUXNastav(MUX0.MUXNenastaveno, MUX1.MUXNenastaveno, MUX2.MUXNenastaveno, MUX3.MUXNenastaveno, MUX4.MUXNenastaveno, MUX5.MUXNenastaveno, MUX6.MUXNenastaveno, MUX7.MUXNenastaveno);
                DMUXNastav(DMUX0.DMUXNenastaveno, DMUX1.DMUXNenastaveno, DMUX2.DMUXNenastaveno, DMUX3.DMUXNenastaveno, DMUX4.DMUXNenastaveno, DMUX5.DMUXNenastaveno, DMUX6.DMUXNenastaveno, DMUX7.DMUXNenastaveno);
                MNastav(MERVST.M_PROUD, 0);
                wait.ms(2000); // cekam na ustaleni
                CekejNaInterval(p, out m, 3, 200, 2000, 400);
                // The absolute value is stored, so a reading of either sign gives the same result.
                m = Math.Abs(m);
                frm.Uloz_do_table(p, m.ToString(), 3);
                frm.Uloz_do_table("IKL_MAX", m.ToString(), 3);
            }
            /// <summary>
            /// Takes two steps. First it reads through MUX2 at a 3.6 supply. Then it sets the
            /// supply to 7.2 minus that reading and measures MP2 through MUX3.
            /// </summary>
            static void U_MP2()
            {
                string p = "U_MP2_MIN";
                double m = 0;
                MNastav(MERVST.M_NAP, 0);
                ZNastav(3.6, 0);
                MUXNastav(MUX0.MUXNenastaveno, MUX1.MUXNenastaveno, MUX2.MUXRiu1v5, MUX3.MUXNenastaveno, MUX4.MUXNenastaveno, MUX5.MUXNenastaveno, MUX6.MUXNenastaveno, MUX7.MUXCNTL);
                DMUXNastav(DMUX0.DMUXNenastaveno, DMUX1.DMUXNenastaveno, DMUX2.DMUXNenastaveno, DMUX3.DMUXNenastaveno, DMUX4.DMUXNenastaveno, DMUX5.DMUXNenastaveno, DMUX6.DMUXNenastaveno, DMUX7.DMUXNenastaveno);
                MCti(out m); // cteni napajeciho napeti
                // For example, a first reading of 0.3 sets the supply to 6.9 for the MP2
                // measurement.
                double napajeci = 7.2 - m; // 2 monočlánky
                // namerim napeti na MP2
                ZNastav(napajeci, 0);
                MUXNastav(MUX0.MUXNenastaveno, MUX1.MUXNenastaveno, MUX2.MUXNenastaveno, MUX3.MUXRiu3v3, MUX4.MUXNenastaveno, MUX5.MUXNenastaveno, MUX6.MUXNenastaveno, MUX7.MUXCNTL);
                DMUXNastav(DMUX0.DMUXNenastaveno, DMUX1.DMUXNenastaveno, DMUX2.DMUXNenastaveno, DMUX3.DMUXNenastaveno, DMUX4.DMUXNenastaveno, DMUX5.DMUXNenastaveno, DMUX6.DMUXNenastaveno, DMUX7.DMUXNenastaveno);
                CekejNaInterval(p, out m, 3, 200, 2000, 400);
                frm.Uloz_do_table(p, m.ToString(), 3);
                frm.Uloz_do_table("U_MP2_MAX", m.ToString(), 3);
            }
            /// <summary>
            /// Sets BIN output 1 and waits 200 ms. It then averages one reading in M_V mode and one
            /// in M_PROUD mode and stores their quotient in both R1-8 rows.
            /// </summary>
            static void R1_8()
            {
                string p = "R1-8_MIN";
                double I1, I2, Rw;
                I1 = I2 = Rw = 0;

                // presun DPS do testovaci polohy (DPS zalozene do pole presune operator)
                ZNastav(3.6, 0);
                MUXNastav(MUX0.MUXNenastaveno, MUX1.MUXNenastaveno, MUX2.MUXRiu22k2V, MUX3.MUXRiu20mA200mA, MUX4.MUXNenastaveno, MUX5.MUXNenastaveno, MUX6.MUXNenastaveno, MUX7.MUXNenastaveno);
                DMUXNastav(DMUX0.DMUXNenastaveno, DMUX1.DMUXNenastaveno, DMUX2.DMUXNenastaveno, DMUX3.DMUXNenastaveno, DMUX4.DMUXNenastaveno, DMUX5.DMUXNenastaveno, DMUX6.DMUXNenastaveno, DMUX7.DMUXNenastaveno);

                MNastav(MERVST.M_V, 0);
                BINNastav(1);
                wait.ms(200);
                CtiPrumer(out I1, 100, 300);
                MNastav(MERVST.M_PROUD, 0);
                CtiPrumer(out I2, 100, 300);
                // For example, I1 = 2.0 and I2 = 0.004 give 500. An I2 of zero gives Infinity or
                // NaN as a double, and that is stored as text.
                Rw = I1 / I2;
                // BIN output 1 is released only after both readings, so both are taken under the
                // same setting.
                BINNastav(0);
                
                frm.Uloz_do_table(p, Rw.ToString(), 3);
                frm.Uloz_do_table("R1-8_MAX", Rw.ToString(), 3); 
            }
            /// <summary>
            /// No ZNastav is called here; the switch reaches this method only when a battery was
            /// detected.
            /// </summary>
            static void UB_MP2()
            {
                string p = "UB_MP2_MIN";
                double m = 0;
                MUXNastav(MUX0.MUXNenastaveno, MUX1.MUXNenastaveno, MUX2.MUXNenastaveno, MUX3.MUXRiu3v3, MUX4.MUXNenastaveno, MUX5.MUXNenastaveno, MUX6.MUXNenastaveno, MUX7.MUXCNTL);
                DMUXNastav(DMUX0.DMUXNenastaveno, DMUX1.DMUXNenastaveno, DMUX2.DMUXNenastaveno, DMUX3.DMUXNenastaveno, DMUX4.DMUXNenastaveno, DMUX5.DMUXNenastaveno, DMUX6.DMUXNenastaveno, DMUX7.DMUXNenastaveno);
                MNastav(MERVST.M_NAP, 0);
                CekejNaInterval(p, out m, 3, 200, 2000, 400);
                frm.Uloz_do_table(p, m.ToString(), 3);
                frm.Uloz_do_table("UB_MP2_MAX", m.ToString(), 3);
            }
            /// <summary>
            /// Switches BIN output 2 on and waits 2 s, then switches BIN output 1 on and measures
            /// voltage. It clears the BIN outputs afterwards.
            /// </summary>
            static void UB_MP2_Z()
            {
                string p = "UB_MP2_Z_MIN";
                double m = 0;
                MUXNastav(MUX0.MUXNenastaveno, MUX1.MUXNenastaveno, MUX2.MUXNenastaveno, MUX3.MUXRiu3v3, MUX4.MUXNenastaveno, MUX5.MUXNenastaveno, MUX6.MUXNenastaveno, MUX7.MUXCNTL);
                DMUXNastav(DMUX0.DMUXNenastaveno, DMUX1.DMUXNenastaveno, DMUX2.DMUXNenastaveno, DMUX3.DMUXNenastaveno, DMUX4.DMUXNenastaveno, DMUX5.DMUXNenastaveno, DMUX6.DMUXNenastaveno, DMUX7.DMUXNenastaveno);
                BINNastav(2);
                wait.ms(2000);// cekani na vybiti
                BINNastav(1);
                MNastav(MERVST.M_NAP, 0);
                // The fifth argument is 4000 here, against 2000 in the other CekejNaInterval
                // calls.
                CekejNaInterval(p, out m, 3, 200, 4000, 400);
                BINNastav(0);
                frm.Uloz_do_table(p, m.ToString(), 3);
                frm.Uloz_do_table("UB_MP2_Z_MAX", m.ToString(), 3);
            }



        }
        public static class d_omezovace_uElcor
        {
            /// <summary>
            /// Opens tester "PPZ171" and two USB devices by description at 57600 baud; only the
            /// first gets the extra true argument. No battery check is done for this board type.
            /// </summary>
            public static void Parametry()                		
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : ""); 
                    if (rows == null || rows.Length.Equals(0)) return;

                    // The tester is opened with a fixed 10 in place of repeatCom.
                    Tester_Open("PPZ171", 10);

                    usbC0.Open_Desc("PPZ148C0", 57600, true);
                    usbC1.Open_Desc("PPZ148C1", 57600);	                    
	
					foreach (DataRow row in rows)
                    {
                        string parametr = row["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(parametr)) continue;
                        if (!string.IsNullOrEmpty(Namereno(parametr))) continue;

                        frm.Blikej_gridem(parametr);
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C": Tester_identif(); break;
                            case "VER_DPS": VER_DPS(); break;
                            case "DatCasInic": DatCasInic(); break;
                            case "IKL": IKL(); break;
                            case "UB_MIN":
                            case "UB_MAX": UB(); break;
                            case "UBz_MIN":
                            case "UBz_MAX": UBz(); break;
                            case "Iz": Iz(); break;
                            // Tt and Tb share T_1Wire, and C1 and C0 share C_1Wire. Each of these
                            // routines writes both of its rows.
                            case "Tt":
                            case "Tb": T_1Wire(); break;
                            case "C1":
                            case "C0": C_1Wire(); break;
                            case "UB1": UB1_1Wire(); break;
                        }
                    }
                }
                finally { Tester_Close(); }                
            }
            

            /// <summary>
            /// Fills a WRITE_DS2436 record with the serial number, the HW version and the server
            /// time, then writes it over 1-Wire with command 23. Commands 68 and 34 follow, each
            /// followed by a StatusDS2436 NVB call. After a power cycle, command 17 reads the
            /// record back, and the date is stored only if it matches what was written.
            /// </summary>
            static void DatCasInic()
            {
                EEPROM.WRITE_DS2436 ee = new EEPROM.WRITE_DS2436();     // zapisovaná data
                EEPROM.WRITE_DS2436 ee1 = new EEPROM.WRITE_DS2436();    // načítaná data
                string p = "DatCasInic";
                ZNastav(3.6, 0);
                MUXNastav(MUX0.MUXNenastaveno, MUX1.MUXNenastaveno, MUX2.MUXRiu200k2V, MUX3.MUXRiu200k2V, MUX4.MUXR2500V, MUX5.MUXNenastaveno, MUX6.MUXR1k1V, MUX7.MUXNenastaveno);
                DMUXNastav(DMUX0.DMUXNenastaveno, DMUX1.DMUXNenastaveno, DMUX2.DMUXNenastaveno, DMUX3.DMUXNenastaveno, DMUX4.DMUXNenastaveno, DMUX5.DMUXNenastaveno, DMUX6.DMUXNenastaveno, DMUX7.DMUXNenastaveno);
                // Convert.ToUInt32 throws when txtVyrC is not a number or is larger than
                // UInt32.MaxValue.
                ee.VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text); 
                ee.VerzeHW =  HeliosVER_DPS();
                int ret = 0;
                // SetDateTime writes the server time into the DatumInicializace field of the
                // record; ret is passed by reference.
                Pelmelio.SetDateTime(ee.DatumInicializace, ref ret, DB.GetServerDateTime(DB.Con));

                // The buffer is a fixed 24 bytes, not sized from the record.
                byte[] zapis = new byte[24];
                ee.Serialize(zapis, 0);
                RW_1Wire((byte)23, 0, zapis);

                StatusDS2436(EEPROM.STATUS_DS2436.NVB);
                RW_1Wire((byte)68);
                StatusDS2436(EEPROM.STATUS_DS2436.NVB);
                // The store-to-non-volatile command follows the data write and command 68,
                // so whatever was written is committed.
                RW_1Wire((byte)34); // uloz do NV

                StatusDS2436(EEPROM.STATUS_DS2436.NVB);
                

                // načte strukturu z registru (zapsanou v NV)
                ZNastav(0, 0); // !!! zmenen zpusob cteni pameti
                wait.ms(500);
                ZNastav(3.6, 0);
                byte[] b_cteni = RW_1Wire((byte)17, 0, (byte)23);
                ee1.Deserialize(b_cteni, 0);
                string cteno = string.Empty;
                // On a mismatch cteno stays empty and the row gets no date.
                if (ee1.IsEqual(ee))
                {
                    DATETIMEFabric datum_cas = new DATETIMEFabric(ee1.DatumInicializace, 0);
                    // The date text comes from DATETIMEFabric built over the read-back field, not
                    // from the server time.
                    cteno = datum_cas.ToString("");
                }
                frm.Uloz_do_table(p, cteno);
            }
            /// <summary>
            /// Leaves MUX3 unset when the assembly id is 110 and sets it to MUXRiu200k2V otherwise.
            /// It then measures current with CekejNaHodnotu and stores the single IKL row.
            /// </summary>
            static void IKL()
            {
                string p = "IKL";
                ZNastav(3.6, 0);
				int id_sestava = frm.id_sestava;
                if (id_sestava.Equals(110))				//poheledem přes id sestavy odstraněna možnost výběru revize DPS v parametrech testu , jelikož, jelikož rev.JK8 nemá osezen R2500V výsledek máme opravený podle revize testovane DPS
                    MUXNastav(MUX0.MUXNenastaveno, MUX1.MUXNenastaveno, MUX2.MUXRiu200k2V, MUX3.MUXNenastaveno, MUX4.MUXR2500V, MUX5.MUXNenastaveno, MUX6.MUXR1k1V, MUX7.MUXNenastaveno);
                else
                    MUXNastav(MUX0.MUXNenastaveno, MUX1.MUXNenastaveno, MUX2.MUXRiu200k2V, MUX3.MUXRiu200k2V, MUX4.MUXR2500V, MUX5.MUXNenastaveno, MUX6.MUXR1k1V, MUX7.MUXNenastaveno);
                
                DMUXNastav(DMUX0.DMUXNenastaveno, DMUX1.DMUXNenastaveno, DMUX2.DMUXNenastaveno, DMUX3.DMUXNenastaveno, DMUX4.DMUXNenastaveno, DMUX5.DMUXNenastaveno, DMUX6.DMUXNenastaveno, DMUX7.DMUXNenastaveno);
                MNastav(MERVST.M_PROUD, 0);
                double m = 0;
                CekejNaHodnotu(p, out m, 3, 200, 5000, 1000);
                frm.Uloz_do_table(p, m.ToString(), 3);
            }
            
            /// <summary>
            /// Uses a 3.5 supply, against the 3.6 used by the other uElcor routines, and stores one
            /// reading into both UB rows.
            /// </summary>
            static void UB()
            {
                string p = "UB_MIN";
                double m = 0;
                ZNastav(3.5, 0);
                MUXNastav(MUX0.MUXNenastaveno, MUX1.MUXNenastaveno, MUX2.MUXNenastaveno, MUX3.MUXNenastaveno, MUX4.MUXR22k2V, MUX5.MUXRiu3v3, MUX6.MUXR1k1V, MUX7.MUXNenastaveno);
                DMUXNastav(DMUX0.DMUXNenastaveno, DMUX1.DMUXNenastaveno, DMUX2.DMUXNenastaveno, DMUX3.DMUXNenastaveno, DMUX4.DMUXNenastaveno, DMUX5.DMUXNenastaveno, DMUX6.DMUXNenastaveno, DMUX7.DMUXNenastaveno);
                MNastav(MERVST.M_NAP, 0);
                CekejNaInterval(p, out m, 3, 200, 2000, 400);
                frm.Uloz_do_table(p, m.ToString(), 3);
                frm.Uloz_do_table("UB_MAX", m.ToString(), 3);
            }
            /// <summary>
            /// Sets BIN output 1 and a supply of 4, then stores the voltage into both UBz rows. BIN
            /// output 1 stays set when the method returns; T_1Wire, C_1Wire and UB1_1Wire clear it
            /// with BINNastav(0) at their start.
            /// </summary>
            static void UBz()
            {
                string p = "UBz_MIN";
                double m = 0;
                BINNastav(1);
                ZNastav(4, 0);
                MUXNastav(MUX0.MUXNenastaveno, MUX1.MUXNenastaveno, MUX2.MUXNenastaveno, MUX3.MUXNenastaveno, MUX4.MUXR22k2V, MUX5.MUXRiu3v3, MUX6.MUXR1k1V, MUX7.MUXNenastaveno);
                DMUXNastav(DMUX0.DMUXNenastaveno, DMUX1.DMUXNenastaveno, DMUX2.DMUXNenastaveno, DMUX3.DMUXNenastaveno, DMUX4.DMUXNenastaveno, DMUX5.DMUXNenastaveno, DMUX6.DMUXNenastaveno, DMUX7.DMUXNenastaveno);
                MNastav(MERVST.M_NAP, 0); 
                CekejNaInterval(p, out m, 3, 200, 2000, 400);
                frm.Uloz_do_table(p, m.ToString(), 3);
                frm.Uloz_do_table("UBz_MAX", m.ToString(), 3);
            }
            /// <summary>
            /// Averages the voltage reading and divides it by 360. For example, 1.8 gives 0.005.
            /// </summary>
            static void Iz()
            {
                string p = "Iz";
                double m = 0;
                BINNastav(1);
                ZNastav(4, 0);
                MUXNastav(MUX0.MUXNenastaveno, MUX1.MUXNenastaveno, MUX2.MUXNenastaveno, MUX3.MUXNenastaveno, MUX4.MUXR22k2V, MUX5.MUXRiu3v3, MUX6.MUXNenastaveno, MUX7.MUXCNTL);
                DMUXNastav(DMUX0.DMUXNenastaveno, DMUX1.DMUXNenastaveno, DMUX2.DMUXNenastaveno, DMUX3.DMUXNenastaveno, DMUX4.DMUXNenastaveno, DMUX5.DMUXNenastaveno, DMUX6.DMUXNenastaveno, DMUX7.DMUXNenastaveno);
                MNastav(MERVST.M_NAP, 0);
                CtiPrumer(out m, 100, 500);
                m = m / 360; // převod na proud
                frm.Uloz_do_table(p, m.ToString(), 3);
            }
            /// <summary>
            /// Stores the tester's own temperature reading as Tt. It then starts a conversion with
            /// 1-Wire command 210 and waits for status TB. It reads bytes 0x60–0x61 as a UInt16 and
            /// stores the decoded value as Tb.
            /// </summary>
            static void T_1Wire() // Tt - teplota meřená teplotníim čidlem, Tb - Teplota meřená přes 1-WIRE
            {
                string p = "Tt";
                BINNastav(0);
                ZNastav(3.6, 0);
                MUXNastav(MUX0.MUXNenastaveno, MUX1.MUXNenastaveno, MUX2.MUXRiu200k2V, MUX3.MUXRiu200k2V, MUX4.MUXR2500V, MUX5.MUXNenastaveno, MUX6.MUXR1k1V, MUX7.MUXNenastaveno);
                DMUXNastav(DMUX0.DMUXNenastaveno, DMUX1.DMUXNenastaveno, DMUX2.DMUXNenastaveno, DMUX3.DMUXNenastaveno, DMUX4.DMUXNenastaveno, DMUX5.DMUXNenastaveno, DMUX6.DMUXNenastaveno, DMUX7.DMUXNenastaveno);
                double T = tester.TeplCti(); // cteni teploty Tt
                frm.Uloz_do_table(p, T.ToString());

                RW_1Wire((byte)210); // spustit měření
                StatusDS2436(EEPROM.STATUS_DS2436.TB);
                byte[] b_T = RW_1Wire((byte)178, 0x60, 0x61);
                ushort vT = Myarray.MyArray.BuffToUInt16(b_T, 0);

                double Tb = Temp_decodeDS2436(vT); // cteni teploty z 2436

                // This four-argument overload of Uloz_do_table also receives p ("Tt").
                frm.Uloz_do_table("Tb", p, Tb.ToString(), 1);
            }
            /// <summary>
            /// Sends command 184, then command 181 as many times as the configured value of C1. It
            /// reads bytes 130–131 as C1. It then sends 184 again and reads the same bytes as C0.
            /// </summary>
            static void C_1Wire()
            {
                string p = "C1";
                BINNastav(0);
                ZNastav(3.6, 0);
                MUXNastav(MUX0.MUXNenastaveno, MUX1.MUXNenastaveno, MUX2.MUXRiu200k2V, MUX3.MUXRiu200k2V, MUX4.MUXR2500V, MUX5.MUXNenastaveno, MUX6.MUXR1k1V, MUX7.MUXNenastaveno);
                DMUXNastav(DMUX0.DMUXNenastaveno, DMUX1.DMUXNenastaveno, DMUX2.DMUXNenastaveno, DMUX3.DMUXNenastaveno, DMUX4.DMUXNenastaveno, DMUX5.DMUXNenastaveno, DMUX6.DMUXNenastaveno, DMUX7.DMUXNenastaveno);
                RW_1Wire((byte)184);

                // Hodnota(p) is parsed again on every pass; a value that is not an integer throws
                // FormatException before any C1 is stored.
                for (int i = 0; i < int.Parse(Hodnota(p)); i++) // delici C1 a C0
                    RW_1Wire((byte)181);
                byte[] b_C = RW_1Wire((byte)178, 130, 131);
                ushort vC = Myarray.MyArray.BuffToUInt16(b_C, 0);
                frm.Uloz_do_table(p, vC.ToString()); // C1

                RW_1Wire((byte)184);
                byte[] b_C0 = RW_1Wire((byte)178, 130, 131);
                ushort vC0 = Myarray.MyArray.BuffToUInt16(b_C0, 0);
                frm.Uloz_do_table("C0", vC0.ToString()); // C0
            }
            /// <summary>
            /// Starts a conversion with command 180 and waits for status ADB. It reads bytes
            /// 119–120 as a UInt16 and stores the value decoded by Volts_decodeDS2436.
            /// </summary>
            static void UB1_1Wire()
            {
                string p = "UB1";
                BINNastav(0);
                ZNastav(3.6, 0);
                MUXNastav(MUX0.MUXNenastaveno, MUX1.MUXNenastaveno, MUX2.MUXRiu200k2V, MUX3.MUXRiu200k2V, MUX4.MUXR2500V, MUX5.MUXNenastaveno, MUX6.MUXR1k1V, MUX7.MUXNenastaveno);
                DMUXNastav(DMUX0.DMUXNenastaveno, DMUX1.DMUXNenastaveno, DMUX2.DMUXNenastaveno, DMUX3.DMUXNenastaveno, DMUX4.DMUXNenastaveno, DMUX5.DMUXNenastaveno, DMUX6.DMUXNenastaveno, DMUX7.DMUXNenastaveno);
                RW_1Wire((byte)180); // prevod

                StatusDS2436(EEPROM.STATUS_DS2436.ADB);
                byte[] b_UB1 = RW_1Wire((byte)178, 119, 120);
                ushort vUB1 = Myarray.MyArray.BuffToUInt16(b_UB1, 0);
                double UB1 = Volts_decodeDS2436(vUB1);
                
                frm.Uloz_do_table(p, UB1.ToString(), 3);
            }
        }
        public static partial class d_supercapacitor
        {            
            // testovani parametru
            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : ""); 
                    if (rows == null || rows.Length.Equals(0)) return;

                    // Opens tester "PPZ296" with a fixed 10. The rows are handled in grid order,
                    // which Tdelta and U1_T1 rely on because they read dT0 and dT1 measured
                    // earlier in the run.
                    Tester_Open("PPZ296", 10);

                    foreach (DataRow row in rows)
                    {
                        string parametr = row["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(parametr)) continue;
                        if (!string.IsNullOrEmpty(Namereno(parametr))) continue;

                        frm.Blikej_gridem(parametr);
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C": Tester_identif(); break;

                            case "U0":
                            case "T0": U0_T0(); break;

                            case "dT0":
                            case "dT1":
                            // The dT rows report elapsed time from an earlier run, and the p rows
                            // copy values from an earlier run. The U2, T2 and IKL rows all go to
                            // U2_T2.
                            case "dT2": Tdelta(parametr); break;

                            case "pT0":
                            case "pT1":
                            case "pU1": HodnotaMinula(parametr); break;

                            case "U1":
                            case "T1": U1_T1(); break;

                            case "U2":
                            case "T2":
                            case "IKL": U2_T2(); break;
                        }
                    }
                }
                finally { Tester_Close(); }
            }
            
            static double DejHodnotu(string parametr)
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                DataRow r = DB.FindDataRowDlePARAMETRU(dt, parametr);
                if (r == null) throw new Exception("Parametr (" + parametr + ") nenalezen");
                return Convert.ToDouble(r["HODNOTA"]);
            }
            /// <summary>
            /// vraci delku doby od posledniho testu v sekundach
            /// </summary>
            /// <param name="parametr">cislovani dT0...dT2 , nebo i dT3...dT10</param>
            static void Tdelta(string parametr)
            {
                double delka = 0; // nebylo provedeno mereni
                // The run index is the last character of the name plus one. For example, dT0 gives
                // 1 and dT2 gives 3.
                int poradi_testu = Convert.ToInt32(parametr.Substring(parametr.Length - 1, 1)) + 1;
                string sql = DB.T_Tdelta(frm.txtVyrC.Text, poradi_testu);
                DataTable dt = DB.GetDataTable(sql, DB.Con);

                if (dt != null && dt.Rows.Count > 0)
                {
                    // Elapsed time is computed only when the first returned row has STAV true;
                    // otherwise 0 is stored. The cast throws if STAV is DBNull.
                    if ((bool)dt.Rows[0]["STAV"])
                    {
                        // Dividing TotalMilliseconds by 1000 gives seconds. For example, a DATCAS
                        // two hours ago gives 7200.
                        delka = (DateTime.Now - Convert.ToDateTime(dt.Rows[0]["DATCAS"])).TotalMilliseconds / 1000;
                    }
                }
                // pro dT1, dT2 neni povoleno opoustet okno definice v parametrech testu - vynulovat display
                if (parametr == "dT1" && IsExist("dT0"))
                {
                    if (delka > Convert.ToDouble(Namereno("dT0"))) delka = 0;
                }
                if (parametr == "dT2" && IsExist("dT1"))
                {
                    if (delka > Convert.ToDouble(Namereno("dT1"))) delka = 0;
                }

                frm.Uloz_do_table(parametr, delka.ToString(), 3);
            }
            static void HodnotaMinula(string parametr)
            {
                // The run index is derived as in Tdelta; for example, pU1 gives 2. The query uses
                // the serial number, that index and the parameter name.
                int poradi_testu = Convert.ToInt32(parametr.Substring(parametr.Length - 1, 1)) + 1; string sql = DB.T_HodnotaMinula(frm.txtVyrC.Text, poradi_testu, parametr);
                DataTable dt = DB.GetDataTable(sql, DB.Con);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // If no row comes back, or STAV is false, nothing is stored and the row stays
                    // unmeasured.
                    if ((bool)dt.Rows[0]["STAV"])
                    { 
                        frm.Uloz_do_table(parametr, dt.Rows[0]["NAMERENO"].ToString(), 3); 
                    }
                }
            }
            /// <summary>
            /// Sets a 12 supply and BIN output 0x10, then times how long MerHodnotu takes, with a
            /// limit derived from the configured T0. After a CekejNaHodnotu check it stores U0 and
            /// T0. It clears the BIN outputs and replaces U0 with an average. Finally it sets the
            /// supply to 0 and unsets the multiplexers.
            /// </summary>
            static void U0_T0() 
            {
                string p = "U0";
                double m = 0;
                
                MUXNastav(MUX0.MUXRiu1mA10mA, MUX1.MUXNenastaveno, MUX2.MUXRiu64k3V, MUX3.MUXNenastaveno, MUX4.MUXNenastaveno, MUX5.MUXNenastaveno, MUX6.MUXNenastaveno, MUX7.MUXNenastaveno);
                DMUXNastav(DMUX0.DMUXNenastaveno, DMUX1.DMUXNenastaveno, DMUX2.DMUXNenastaveno, DMUX3.DMUXNenastaveno, DMUX4.DMUXNenastaveno, DMUX5.DMUXNenastaveno, DMUX6.DMUXNenastaveno, DMUX7.DMUXNenastaveno);
                ZNastav(12, 0);
                BINNastav(0x10); 
                wait.ms(100); 
                MNastav(MERVST.M_NAP, 0);

                DateTime t0 = DateTime.Now;
                // The limit is (T0 − 1) seconds in milliseconds, truncated by the long cast. For
                // example, T0 = 30.5 gives 29000.
                MerHodnotu(p, out m, 2, 1000, 1000 * (long)(DejHodnotu("T0") - 1));
                // t is taken before CekejNaHodnotu, so the stored T0 excludes that extra check.
                double t = (DateTime.Now - t0).TotalMilliseconds / 1000;
                CekejNaHodnotu(p, out m, 2, 100, 600, 200);

                frm.Uloz_do_table(p, m.ToString(), 3);
                frm.Uloz_do_table("T0", t.ToString(), 3);

                BINNastav(0);
                // This second reading, taken with the BIN outputs cleared, overwrites the U0
                // stored just above.
                CtiPrumer(out m, 50, 200);
                frm.Uloz_do_table(p, m.ToString(), 3);

                ZNastav(0, 0);
                MUXNastav(MUX0.MUXNenastaveno, MUX1.MUXNenastaveno, MUX2.MUXNenastaveno, MUX3.MUXNenastaveno, MUX4.MUXNenastaveno, MUX5.MUXNenastaveno, MUX6.MUXNenastaveno, MUX7.MUXNenastaveno);
                DMUXNastav(DMUX0.DMUXNenastaveno, DMUX1.DMUXNenastaveno, DMUX2.DMUXNenastaveno, DMUX3.DMUXNenastaveno, DMUX4.DMUXNenastaveno, DMUX5.DMUXNenastaveno, DMUX6.DMUXNenastaveno, DMUX7.DMUXNenastaveno);
            }
            /// <summary>
            /// Measures only if both dT1 and dT0 passed, checking dT1 first. The time of the
            /// earlier run in each message is now minus the measured seconds. For example, a
            /// configured dT0 of 86400 is reported as 24 hours.
            /// </summary>
            static void U1_T1()
            {
                string p = "U1";
                double m = 0;
                if (!Stav("dT1"))
                    throw new Exception("Test ukončen uživatelem, protože již byl spušten " + DateTime.Now.AddSeconds(-1 * Convert.ToDouble(Namereno("dT1"))));
                if (!Stav("dT0"))
                    throw new Exception("Nesplněná podmínka doby " + (DejHodnotu("dT0") / 3600).ToString() + " hodin od předchozího testu z " + DateTime.Now.AddSeconds(-1 * Convert.ToDouble(Namereno("dT0"))).ToShortTimeString());

                MUXNastav(MUX0.MUXRiu1mA10mA, MUX1.MUXNenastaveno, MUX2.MUXRiu64k3V, MUX3.MUXNenastaveno, MUX4.MUXNenastaveno, MUX5.MUXNenastaveno, MUX6.MUXNenastaveno, MUX7.MUXNenastaveno);
                DMUXNastav(DMUX0.DMUXNenastaveno, DMUX1.DMUXNenastaveno, DMUX2.DMUXNenastaveno, DMUX3.DMUXNenastaveno, DMUX4.DMUXNenastaveno, DMUX5.DMUXNenastaveno, DMUX6.DMUXNenastaveno, DMUX7.DMUXNenastaveno);
                MNastav(MERVST.M_NAP, 0);
                wait.ms(100);
                // T1 is the time spent in CekejNaHodnotu, counted after the 100 ms settle. No
                // supply is set before the measurement; at the end the supply goes to 0 and the
                // outputs and multiplexers are reset.
                DateTime t0 = DateTime.Now;
                CekejNaHodnotu(p, out m, 3, 100, 1000, 300);
                
                double t = (DateTime.Now - t0).TotalMilliseconds / 1000;
                frm.Uloz_do_table(p, m.ToString(), 3);
                frm.Uloz_do_table("T1", t.ToString(), 3);
                
                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(MUX0.MUXNenastaveno, MUX1.MUXNenastaveno, MUX2.MUXNenastaveno, MUX3.MUXNenastaveno, MUX4.MUXNenastaveno, MUX5.MUXNenastaveno, MUX6.MUXNenastaveno, MUX7.MUXNenastaveno);
                DMUXNastav(DMUX0.DMUXNenastaveno, DMUX1.DMUXNenastaveno, DMUX2.DMUXNenastaveno, DMUX3.DMUXNenastaveno, DMUX4.DMUXNenastaveno, DMUX5.DMUXNenastaveno, DMUX6.DMUXNenastaveno, DMUX7.DMUXNenastaveno);
            }
        }
    }
}
