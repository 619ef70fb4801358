/*
 * Drives a board tester through fixed sequences. Each routine sets the multiplexer, demultiplexer,
 * binary-output, measurement-mode and source values, waits for them to settle, and obtains a
 * value: an averaged reading, a polled reading, a Modbus register or a calibration result. It
 * stores that value through frm.Uloz_do_table, usually writing the same number to both the MIN and
 * MAX row of a parameter. Some steps switch coils on the unit over usbC0, and each coil write is
 * preceded by PovolZapisModbus with 190 and SECTION.Servisni. elcor3_PWR3.Parametry picks the grid
 * rows, opens the tester and usbC1, dispatches each row to the routine that fills it, and closes
 * the tester in finally.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using static ELCOR3MODULY.Modul;
using MODBUS;

namespace Testovani
{
    static partial class Testy
    {

        public static partial class elcor3_NAMUR_interface
        {
            /// <summary>
            /// Derives a ratio from two readings. The first averaged reading is taken after a 2 s
            /// settle in mode 0. The second, taken after rerouting in mode 1, is divided by 330,
            /// and the first reading is divided by that quotient, giving first × 330 / second.
            /// Example: readings of 1.65 and 3.3 give 3.3/330 = 0.01 and 1.65/0.01 = 165. A second
            /// reading of 0 yields infinity or NaN, which is stored as text.
            /// </summary>
            static void R28_36_MIN()
            {
                string Table = "R28_36_MIN";
                Testy.MUXNastav(7,7,7,7,7,7,7,7);
                Testy.DMUXNastav(0,0,0,5,0,0,0,0);
                Testy.MUXNastav(7,1,7,2,1,7,5,7);
                Testy.BINNastav(0);
                Testy.MNastav(0);
                Testy.ZNastav(0,3.3);
                Testy.wait.ms(2000);
                double merene;
                Testy.CtiPrumer(out merene);
                // berena keeps the first reading, because merene is reused as the out target of
                // the next CtiPrumer.
                double berena = merene;
                Testy.MUXNastav(7, 1, 2, 3, 1, 7, 7, 7);
                Testy.DMUXNastav(0, 0, 3, 5, 0, 0, 0, 0);
                Testy.MNastav(1);
                Testy.wait.ms(200);
                Testy.CtiPrumer(out merene);
                double R28_Prtavy1 = merene / 330;
                double RM1 = berena / R28_Prtavy1;
                merene = RM1;
                // Both rows receive the one computed value, so a single measurement fills the MIN
                // and MAX entries.
                frm.Uloz_do_table(Table, merene.ToString(), 2);
                frm.Uloz_do_table("R28_36_MAX", merene.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Takes several measurements in one pass. It first reads the output voltage and then
            /// the input current. At two binary settings (65 for the 5MA rows, 193 for the 10MA
            /// rows) it reads the input voltage, input current and output voltage, and from these
            /// derives a power percentage. Every stored reading goes to both its MIN and MAX row.
            /// </summary>
            static void MEN_UVYST_MIN()
            {
                string Table = "MEN_UVYST_MIN";

                Testy.MUXNastav(7,7,3,2,7,1,7,7);
                Testy.DMUXNastav(0,0,4,0,0,1,0,0);
                Testy.BINNastav(1);
                Testy.MNastav(1);
                Testy.ZNastav(3.3,3);
                Testy.wait.ms(200);
                double merene;
                Testy.CtiPrumer(out merene);
                frm.Uloz_do_table(Table, merene.ToString(),2);
                frm.Uloz_do_table("MEN_UVYST_MAX",merene.ToString(),2);
                Table = "MEN_IVST_MIN";
                Testy.MUXNastav(7,7,7,2,1,7,3,7);
                Testy.DMUXNastav(0,0,0,0,0,0,0,0);
                Testy.BINNastav(1);
                Testy.MNastav(1);
                Testy.ZNastav(3.3,3.6);
                Testy.wait.ms(1000);
                // CekejNaInterval is called with 3, 4, 100 and 20000 before the routing changes.
                // The value stored under MEN_IVST comes from the CtiPrumer that runs after mode 6
                // is selected further down.
                Testy.CekejNaInterval(out merene, 3, 4, 100, 20000);
                Testy.MUXNastav(7,7,7,2,7,7,3,7);
                Testy.DMUXNastav(0,0,0,0,0,0,0,0);
                Testy.BINNastav(1);
                Testy.MNastav(1);
                // The second source drops to 0 for 200 ms. After that, the routing of the first
                // output-voltage measurement is restored, this time with mode 6.
                Testy.ZNastav(3.3,0);
                Testy.wait.ms(200);
                Testy.MUXNastav(7,7,3,2,7,1,7,7);
                Testy.DMUXNastav(0,0,4,0,0,1,0,0);
                Testy.BINNastav(1);
                Testy.MNastav(6);
                Testy.ZNastav(3.3,3);
                Testy.wait.ms(500);
                Testy.CtiPrumer(out merene);
                frm.Uloz_do_table(Table, merene.ToString(),2);
                frm.Uloz_do_table("MEN_IVST_MAX", merene.ToString(),2);
                Table = "MEN_UVST_5MA_MIN";
                Testy.MUXNastav(7,7,7,2,7,1,7,3);
                Testy.DMUXNastav(0,0,0,0,0,1,0,4);
                Testy.BINNastav(65);
                Testy.MNastav(1);
                Testy.ZNastav(3.3,1.8);
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out merene);
                // UNam5mA and INam5mA hold the input voltage and current at binary setting 65, for
                // the ratio computed below.
                double UNam5mA = merene;
                frm.Uloz_do_table(Table, merene.ToString(), 2);
                frm.Uloz_do_table("MEN_UVST_5MA_MAX", merene.ToString(), 2);
                Table = "MEN_IVST_5MA_MIN";

                Testy.MNastav(6);
                Testy.wait.ms(200);
                Testy.CtiPrumer(out merene);
                double INam5mA = merene;
                frm.Uloz_do_table(Table, merene.ToString(), 2);
                frm.Uloz_do_table("MEN_IVST_5MA_MAX", merene.ToString(), 2);
                Table = "MEN_UVYST_5MA_MIN";
                Testy.MUXNastav(7,7,3,2,7,1,7,7);
                Testy.DMUXNastav(0,0,4,0,0,1,0,0);
                Testy.BINNastav(65);
                Testy.MNastav(1);
                Testy.ZNastav(3.3,1.8);
                Testy.wait.ms(500);
                Testy.CtiPrumer(out merene);
                double Uvst = merene;
                // Output current is derived, not measured: the output voltage divided by 1500. The
                // 10MA block divides by 750 instead.
                double Ivst = Uvst / 1500;
                frm.Uloz_do_table(Table, merene.ToString(), 2);
                frm.Uloz_do_table("MEN_UVYST_5MA_MAX", merene.ToString(), 2);
                Table = "MEN_UCIN_5MA_MIN";
                // Output power over input power, in percent. Example: Uvst 3.0 gives Ivst 0.002;
                // with UNam5mA 3.3 and INam5mA 0.002 the result is 0.006/0.0066 × 100 ≈ 90.9. A
                // zero input reading gives infinity or NaN.
                merene = ((Uvst * Ivst) / (UNam5mA * INam5mA)) * 100;
                frm.Uloz_do_table(Table, merene.ToString(), 2);
                frm.Uloz_do_table("MEN_UCIN_5MA_MAX", merene.ToString(), 2);
                Table = "MEN_UVST_10MA_MIN";
                Testy.MUXNastav(7,7,7,2,7,1,7,3);
                Testy.DMUXNastav(0,0,0,0,0,1,0,4);
                Testy.BINNastav(193);
                Testy.MNastav(1);
                Testy.ZNastav(3.3,2.7);
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out merene);
                // The 10MA block reuses the UNam5mA and INam5mA variables for its own readings, so
                // its ratio uses only values from this block.
                UNam5mA = merene;
                frm.Uloz_do_table(Table, merene.ToString(), 2);
                frm.Uloz_do_table("MEN_UVST_10MA_MAX", merene.ToString(), 2);
                Table = "MEN_IVST_10MA_MIN";
                Testy.MNastav(6);
                Testy.wait.ms(200);
                Testy.CtiPrumer(out merene);
                INam5mA = merene;
                frm.Uloz_do_table(Table, merene.ToString(), 2);
                frm.Uloz_do_table("MEN_IVST_10MA_MAX", merene.ToString(), 2);
                Table = "MEN_UVYST_10MA_MIN";
                Testy.MUXNastav(7,7,3,2,7,1,7,7);
                Testy.DMUXNastav(0,0,4,0,0,1,0,0);
                Testy.BINNastav(193);
                Testy.MNastav(1);
                Testy.ZNastav(3.3,2.7);
                Testy.wait.ms(500);
                Testy.CtiPrumer(out merene);
                Uvst = merene;
                // With the same output voltage, dividing by 750 instead of 1500 doubles the
                // derived current compared with the 5MA block.
                Ivst = Uvst / 750;
                frm.Uloz_do_table(Table, merene.ToString(), 2);
                frm.Uloz_do_table("MEN_UVYST_10MA_MAX", merene.ToString(), 2);
                Table = "MEN_UCIN_10MA_MIN";
                merene = ((Uvst * Ivst) / (UNam5mA * INam5mA)) * 100;
                frm.Uloz_do_table(Table, merene.ToString(), 2);
                frm.Uloz_do_table("MEN_UCIN_10MA_MAX", merene.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Measures with the unit's Zap_5V coil switched off and then on. It then takes a
            /// mode-0 reading for dU_Q4, and finally a reading after a binary-output pulse for
            /// LOAD_EN. Every coil write over usbC0 follows PovolZapisModbus with 190 and
            /// SECTION.Servisni, followed by ZapVypTestMod set true.
            /// </summary>
            static void Q4_Q4_OFF_MIN()
            {
                string Table = "Q4_Q4_OFF_MIN";
                Testy.MUXNastav(7,7,7,7,7,7,7,7);
                Testy.DMUXNastav(7,7,0,0,0,0,0,0);

                // The first two MUX channels become 6 and 5 here and keep those values through all
                // later configurations in this routine.
                Testy.MUXNastav(6,5,7,7,7,7,7,7);
                Testy.BINNastav(1);
                Testy.MNastav(1);
                Testy.ZNastav(3.3,0);
                Testy.wait.ms(200);

                Testy.MUXNastav(6,5,7,2,1,7,7,3);
                Testy.DMUXNastav(7,7,0,0,0,0,0,4);
                Testy.BINNastav(209);
                Testy.MNastav(1);
                Testy.ZNastav(3.3,3.6);
                Testy.wait.ms(100);
                // 190 equals regCPU.heslo. The fixed waits after each Modbus call give the unit
                // time before the next write or reading.
                MODBUS.Modbus.PovolZapisModbus(usbC0, (byte)AdrModul, 190, SECTION.Servisni); Testy.wait.ms(500);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypTestMod, true); Testy.wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, CA.Zap_5V, false);
                Testy.wait.ms(500);
                Testy.wait.ms(100);
                // The binary outputs switch to 465 for one second and then back to 209 before the
                // reading is taken.
                Testy.BINNastav(465);
                Testy.wait.ms(1000);
                Testy.BINNastav(209);
                Testy.wait.ms(500);
                double merene;
                Testy.CtiPrumer(out merene);
                frm.Uloz_do_table(Table, merene.ToString(), 2);
                frm.Uloz_do_table("Q4_Q4_OFF_MAX", merene.ToString(), 2);
                Table = "Q4_Q4_ON_MIN";
                // The enable and test-mode writes are repeated before Zap_5V is set true, just as
                // they were before the earlier false write.
                MODBUS.Modbus.PovolZapisModbus(usbC0, (byte)AdrModul, 190, SECTION.Servisni); Testy.wait.ms(500);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypTestMod, true); Testy.wait.ms(300);
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, CA.Zap_5V, true); Testy.wait.ms(1000);
                Testy.CtiPrumer(out merene);
                frm.Uloz_do_table(Table, merene.ToString(), 2);
                frm.Uloz_do_table("Q4_Q4_ON_MAX", merene.ToString(), 2);
                Table = "dU_Q4_MIN";
                Testy.MUXNastav(6,5,7,5,1,7,7,2);
                Testy.DMUXNastav(7,7,0,5,0,0,0,4);
                Testy.MNastav(0);
                Testy.wait.ms(500);
                Testy.CtiPrumer(out merene);
                frm.Uloz_do_table(Table,merene.ToString(),2);
                frm.Uloz_do_table("dU_Q4_MAX",merene.ToString(),2);
                Table = "LOAD_EN_OFF_MIN";
                Testy.DMUXNastav(7,7,0,0,0,0,6,4);
                Testy.MUXNastav(6,5,7,2,1,7,1,3);
                Testy.MNastav(1);
                Testy.wait.ms(100);
                // Same 465/209 pulse as above, now with the LOAD_EN routing and mode 1 in place.
                Testy.BINNastav(465);
                Testy.wait.ms(1000);
                Testy.BINNastav(209);
                Testy.wait.ms(500);
                Testy.CtiPrumer(out merene);
                frm.Uloz_do_table(Table, merene.ToString(), 2);
                frm.Uloz_do_table("LOAD_EN_OFF_MAX", merene.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Programs the unit with the Encoder_HF_Bin image via PROG. It then sets the Deska_Off
            /// coil true and reads VREF_U8 in mode 0. With Deska_Off cleared, it takes a mode-5
            /// reading. Finally it writes register 203, changes the routing, and reads that
            /// register back 3 s later.
            /// </summary>
            static void VREF_U8_MIN()
            {
                string Table = "VREF_U8_MIN";
                Testy.MUXNastav(7,7,7,7,7,7,7,7);
                Testy.DMUXNastav(0,0,0,0,0,0,0,0);
                Testy.BINNastav(1);
                Testy.MNastav(1);
                Testy.ZNastav(3.6,0);
                Testy.wait.ms(100);
                // BINNastav(2065) is held for 200 ms before PROG. The routing that follows is
                // applied only after programming returns.
                Testy.BINNastav(2065);
                Testy.wait.ms(200);
                PROG(T_NAMUR_Const.TYP_NAMUR_INFO.Encoder_HF_Bin);
                Testy.MUXNastav(6,5,7,2,1,7,3,7);
                Testy.DMUXNastav(7,7,0,0,0,0,0,0);
                Testy.BINNastav(17);
                Testy.MNastav(1);
                Testy.ZNastav(3.6,3.6);
                Testy.wait.ms(1000);

                MODBUS.Modbus.PovolZapisModbus(usbC0, (byte)AdrModul, 190, SECTION.Servisni); Testy.wait.ms(500);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypTestMod, true); Testy.wait.ms(300);
                // Deska_Off stays true for 5 s, then CekejNaInterval runs with 2.7 and 3.8, before
                // the routing switches to measurement mode 0.
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, CA.Deska_Off, true); Testy.wait.ms(5000);
                double merene;
                Testy.CekejNaInterval(out merene, 2.7, 3.8, 100, 10000);
                Testy.MUXNastav(6,5,5,2,1,7,7,7);
                Testy.DMUXNastav(7,7,5,0,0,0,0,0);
                Testy.MNastav(0);
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out merene);
                frm.Uloz_do_table(Table, merene.ToString(), 2);
                frm.Uloz_do_table("VREF_U8_MAX", merene.ToString(), 2);
                Table = "IKL_NAM_PULZY_MIN";
                MODBUS.Modbus.PovolZapisModbus(usbC0, (byte)AdrModul, 190, SECTION.Servisni); Testy.wait.ms(500);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypTestMod, true); Testy.wait.ms(300);
                // Deska_Off is cleared before the all-7/all-0 routing and mode 5 are applied for
                // the IKL_NAM_PULZY reading.
                MODBUS.Modbus.FSCoilModbus(usbC0, (byte)AdrModul, CA.Deska_Off, false); Testy.wait.ms(500);
                Testy.MUXNastav(7,7,7,7,7,7,7,7);
                Testy.DMUXNastav(0,0,0,0,0,0,0,0);
                Testy.wait.ms(1000);
                Testy.MNastav(5);
                Testy.ZNastav(3.6,0);
                Testy.wait.ms(200);
                Testy.CtiPrumer(out merene);
                frm.Uloz_do_table(Table, merene.ToString(), 2);
                frm.Uloz_do_table("IKL_NAM_PULZY_MAX",merene.ToString(),2);
                Table="DI1_PULZY_DI1";
                Testy.MUXNastav(6,5,1,7,1,7,7,7);
                Testy.DMUXNastav(7,7,6,0,7,0,0,0);
                Testy.BINNastav(17);
                Testy.MNastav(1);
                Testy.ZNastav(3.6,0);
                Testy.wait.ms(200);
                MODBUS.Modbus.PovolZapisModbus(usbC0, (byte)AdrModul, 190, SECTION.Servisni); Testy.wait.ms(500);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypTestMod, true); Testy.wait.ms(300);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.Deska_Off, true);
                Testy.wait.ms(500);
                // Register 203 is written in SECTION.Tovarni first. It is read back after the
                // third MUX channel changes from 1 to 0 and 3 s pass. This row has no MAX
                // counterpart.
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 190, (byte)AdrModul, 203, SECTION.Tovarni);
                Testy.wait.ms(200);
                Testy.MUXNastav(6, 5, 0, 7, 1, 7, 7, 7);
                Testy.wait.ms(3000);
                MODBUS.Modbus.CtiRegModbus(usbC0, out merene, (byte)AdrModul, 203);
                frm.Uloz_do_table(Table, merene.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// With both sources and the binary outputs at 0, calls the CekejNaInterval overload
            /// that also takes the row name, passing 2, 100, 20000 and 0. Its result is stored in
            /// both rows.
            /// </summary>
            static void SC_DISCHARGE_MIN()
            {
                string Table = "SC_DISCHARGE_MIN";
                Testy.MUXNastav(7,7,7,2,7,1,3,7);
                Testy.DMUXNastav(0,0,0,0,0,0,0,0);
                Testy.BINNastav(0);
                Testy.MNastav(1);
                Testy.ZNastav(0,0);
                Testy.wait.ms(200);
                double merene;
                Testy.CekejNaInterval(Table, out merene,2,100,20000, 0);
                frm.Uloz_do_table(Table, merene.ToString(), 2);
                frm.Uloz_do_table("SC_DISCHARGE_MAX", merene.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Reprograms the unit with the Default image and sets up communication. It then
            /// requires that the two-register serial number equal the number in frm.txtVyrC, and
            /// that the hardware-version register equal 1&lt;&lt;14 plus HeliosVER_DPS(). Either
            /// mismatch throws; on success the row receives OK.
            /// </summary>
            static void TEST_CPU()
            {
                string Table = "TEST_CPU";
                PROG(T_NAMUR_Const.TYP_NAMUR_INFO.Default);
                NastavKomunikaci();
                long Cislo;
                MODBUS.Modbus.CtiRegModbus(usbC0, out Cislo, (Byte)AdrModul, (byte)regCPU.vyr_c, 2);
                // Convert.ToUInt32 throws FormatException or OverflowException for text that is
                // not a valid unsigned 32-bit number, so bad input also aborts the test. The uint
                // widens to long for the comparison.
                if (!Cislo.Equals(Convert.ToUInt32(frm.txtVyrC.Text)))
                    throw new Exception("VYR_C DPS(" + Cislo.ToString("0000000000") + ")");
                MODBUS.Modbus.CtiRegModbus(usbC0, out Cislo, (Byte)AdrModul, (byte)regCPU.ver_hw, 1);
                // Example of the expected value: HeliosVER_DPS() = 3 gives 16384 + 3 = 16387.
                if (Cislo != (1 << 14) + HeliosVER_DPS())
                    throw new Exception("Nejsou nahrány default parametry");
                frm.Uloz_do_table(Table, "OK");
                OdpojSignal();
            }

            /// <summary>
            /// Register numbers used with CtiRegModbus. heslo is 190, the same value passed to
            /// every PovolZapisModbus call above.
            /// </summary>
            struct regCPU
            {
                public const byte ver_sw = 1;
                public const byte ver_hw = 0;
                public const byte vyr_c = 2;
                public const UInt16 heslo = 190;
                public const byte status = 198;
            };
        }
        public static partial class elcor3_PWR3
        {
            /// <summary>
            /// Runs the PWR3 test for each selected grid row, in grid order. The filter is TESTUJ =
            /// 1 only while that column is visible; otherwise the empty filter makes
            /// DataTable.Select return every row.
            /// </summary>
            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    DataRow[] foundRows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With no rows selected, the method returns before opening any device, but the
                    // finally block still calls Tester_Close.
                    if (foundRows == null || foundRows.Length.Equals(0)) return;
                    // The tester descriptor depends on whether the operation id equals
                    // OPERACE_PO_LAKU. Both branches pass 10.
                    if (frm.id_operace_input == Testy.OPERACE_PO_LAKU)
                        Testy.Tester_Open("PPZ346", 10);
                    else
                        Testy.Tester_Open("PPZ345", 10);
                    usbC1.Open_Desc("PPZ148C1", 115200);
                    foreach (DataRow dtm in foundRows)
                    {

                        string Param = dtm["PARAMETR"].ToString();
                        // Rows with an empty name are skipped, as are rows for which Namereno
                        // returns text. This way, a shared routine that has already filled a
                        // sibling row is not run again.
                        if (string.IsNullOrEmpty(Param) || !string.IsNullOrEmpty(Namereno(Param)))
                            continue;
                        frm.Blikej_gridem(Param);
                        // Several names map to one routine because it fills all of them; for
                        // example, KALIBZ0P_3V0 writes its own row plus Iklid_MIN/MAX and
                        // U_TP12_MIN/MAX. Names that are not listed fall through with no action.
                        switch (Param)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "KALIBZ0P_3V0":
                            case "Iklid_MIN":
                            case "Iklid_MAX":
                            case "U_TP12_MIN":
                            case "U_TP12_MAX":
                                KALIBZ0P_3V0();
                                break;
                            case "EEPROM_PWR3_WR":
                                EEPROM_PWR3_WR();
                                break;
                            case "EEPROM_PWR3_RD":
                                EEPROM_PWR3_RD();
                                break;
                            case "EEPROM_PWR3_Z_RD":
                                EEPROM_PWR3_Z_RD();
                                break;
                            case "KALIBZ0P_3V0_II":
                            case "U_TP9_MIN":
                            case "U_TP9_MAX":
                            case "U_TP11_MIN":
                            case "U_TP11_MAX":
                            case "U_TP13_MIN":
                            case "U_TP13_MAX":
                            case "U_TP12_ZATEZ_MIN":
                            case "U_TP12_ZATEZ_MAX":
                            case "I_ZATEZ_MIN":
                            case "I_ZATEZ_MAX":
                            case "R4_R5_MIN":
                            case "R4_R5_MAX":
                            case "U_Q2_MIN":
                            case "U_Q2_MAX":
                            case "I_ZATEZ_2_MIN":
                            case "I_ZATEZ_2_MAX":
                            case "I_ZKRAT_MIN":
                            case "I_ZKRAT_MAX":
                                KALIBZ0P_3V0_II();
                                break;
                            case "I_VSTUP_MIN":
                            case "I_VSTUP_MAX":
                            case "R_F1_MIN":
                            case "R_F1_MAX":
                            case "R_R1_MIN":
                            case "R_R1_MAX":
                                I_VSTUP_MIN();
                                break;
                            case "PWR3_U_TP6_MIN":
                            case "PWR3_U_TP6_MAX":
                            case "PWR3_U_TP12_MIN":
                            case "PWR3_U_TP12_MAX":
                            case "PWR3_U_TP13_MIN":
                            case "PWR3_U_TP13_MAX":
                            case "PWR3_ZAT_U_TP6_MIN":
                            case "PWR3_ZAT_U_TP6_MAX":
                            case "PWR3_ZAT_U_TP12_MIN":
                            case "PWR3_ZAT_U_TP12_MAX":
                                PWR3_U_TP6_MIN();
                                break;

                            case "PWR3_EEPROM_RD":
                                PWR3_EEPROM_RD();
                                break;
                        }
                    }
                }
                finally
                {
                    // Runs on every exit, including an exception from a routine, which also ends
                    // processing of the remaining rows.
                    Testy.Tester_Close();
                }
            }

            /// <summary>
            /// Puts every tester output back to one fixed pattern. Each PWR3 routine calls it last,
            /// and KALIBZ0P_3V0 also calls it before throwing.
            /// </summary>
            static void OdpojSignal()
            {
                Testy.BINNastav(0);
                Testy.MUXNastav(7, 7, 7, 7, 7, 7, 7, 7);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);                  // odpojení všech měřených signálů
                Testy.MNastav(1);                                  // odpojeni mereni
                Testy.ZNastav(0, 0);
            }

            /// <summary>
            /// Calibrates via KalibZ0q at 3.0 with 0.2 and stores the result with 3 as the last
            /// argument instead of 2. It then takes single MCti readings: Iklid in mode 5 and
            /// U_TP12 in mode 1.
            /// </summary>
            static void KALIBZ0P_3V0()
            {
                string Table = "KALIBZ0P_3V0";

                Testy.MUXNastav(7, 7, 7, 7, 7, 7, 2, 3);          //MOSFET KALIBR MUX0,1
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
                Testy.ZNastav(3.0, 0);                              //3V0
                Testy.wait.ms(100);
                Testy.BINNastav(Tester.BINPIN.BIN10, true);                                      //Pp13-1 (BIN10) = 1 ...MOSFET KALIBR
                Testy.MNastav(1);
                Testy.wait.ms(1000);
                double merene = Testy.KalibZ0q(3.0, 0.2);
                // The source is set again to 3, 0 after calibration, before the following
                // readings.
                Testy.ZNastav(3, 0);
                frm.Uloz_do_table(Table, merene.ToString(), 3);

                Table = "Iklid_MIN";
                Testy.MNastav(5);
                Testy.wait.ms(1000);
                Testy.MCti(out merene);
                frm.Uloz_do_table(Table, merene.ToString(), 2);
                frm.Uloz_do_table("Iklid_MAX", merene.ToString(), 2);

                // Testy.Stav judges the rows just stored. If either fails, the outputs are reset
                // and the exception ends Parametry's loop, so no later parameter is measured.
                if (!Testy.Stav(Table) || !Testy.Stav("Iklid_MAX"))
                {
                    OdpojSignal();
                    throw new Exception("Nelze pokračovat v měření");
                }

                Table = "U_TP12_MIN";
                Testy.MUXNastav(7, 7, 7, 7, 7, 7, 2, 3);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
                Testy.MNastav(1);
                Testy.wait.ms(100);
                Testy.MCti(out merene);
                frm.Uloz_do_table(Table, merene.ToString(), 2);
                frm.Uloz_do_table("U_TP12_MAX", merene.ToString(), 2);

                // Same gate for the U_TP12 rows before the final reset.
                if (!Testy.Stav(Table) || !Testy.Stav("U_TP12_MAX"))
                {
                    OdpojSignal();
                    throw new Exception("Nelze pokračovat v měření");
                }

                OdpojSignal();
            }
            /// <summary>
            /// Builds the PWR_3 module-info record, sets its serial number from frm.txtVyrC and its
            /// PCB version from HeliosVER_DPS(), serializes it, and writes it over I2C at
            /// EEPROM_ADDR_T_MODULE_INFO on EEPROM_I2C_address. Routing, the 3.3 sources and BIN10
            /// are applied and given 1 s before the write.
            /// </summary>
            static void EEPROM_PWR3_WR()
            {
                string Table = "EEPROM_PWR3_WR";

                EEPROM.WRITE_M24C01 zapis = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.PWR_3);
                byte[] buff = new byte[zapis.moduleInfo.GetStructSize()];

                Testy.MUXNastav(7, 7, 6, 6, 7, 7, 6, 7); //I2C EEPROM Tester
                Testy.DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                Testy.ZNastav(3.3, 3.3);
                Testy.BINNastav(Tester.BINPIN.BIN10, true);

                //Pp13-1 (BIN10) = 1 ...MOSFET KALIBR
                Testy.wait.ms(1000);
                // Convert.ToUInt32 throws on non-numeric or out-of-range text; in that case
                // nothing is written and OdpojSignal is not reached.
                zapis.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                zapis.moduleInfo.PCBver = HeliosVER_DPS();
                buff = zapis.moduleInfo.Serialize();

                Testy.ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, buff);

                // OK is stored once ZapisI2C returns; this routine performs no read-back.
                frm.Uloz_do_table(Table, "OK");
                OdpojSignal();

            }
        }
    }
}
