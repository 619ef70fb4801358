/*
 * Runs board tests on a hardware tester. Measurement routines set the MUX, DMUX, BIN and meter
 * states, wait, read a value and write it into the grid's parameter table. Parametry drives the
 * test, in this order: an optional countdown picture, a check of board version against mode,
 * filtering of the parameter rows, opening the tester and USB devices, an optional checkpoint, and
 * a backup-battery check. It then walks the selected rows and dispatches each one that has no
 * value yet to the routine that handles its group of names. A finally block disconnects the
 * signal, closes the tester and resets the Pelmelio globals whether the run ends normally, returns
 * early or throws.
 */
using System;
using System.Collections.Generic;
using Tester;
using System.Windows.Forms;
using GenDB;
using System.Data;
using System.Linq;
using ModbusPPZ;
using Ciselniky;
using FTD2XX_NET;
using PELMELIO;
using static Testovani.Testy.TEST;

namespace Testovani
{
    partial class Testy
    {
        public static partial class elcor3_d_vstupu_plus
        {
            #region menice
            /// <summary>
            /// Takes four readings: D2 ON, D2 OFF, D3 ON and D3 OFF. ON and OFF differ only in MUX7
            /// (UTP74_2 vs UTP74) and the seventh DMUX value (0 vs 7). D2 and D3 differ only in the
            /// last DMUX value (0 vs 1). ZNastav(0, 0) is issued once, at the start, so all four
            /// readings share it.
            /// </summary>
            static void UTP74_D2_ON_MIN()
            {
                // par is reassigned before each step and always names the _MIN row of the step
                // being measured.
                string par = "UTP74_D2_ON_MIN";
                ZNastav(0, 0);
                MUXNastav(MUX0.Di_ON_OFF, MUX1.F_Enabled, MUX2.F_Enabled, MUX3.F_Enabled, MUX4.F_Enabled, MUX5.F_Enabled, MUX6.UTP74, MUX7.UTP74_2);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0);
                MNastav(MERVST.MERENI,0);
                // Settling delay after switching, so the reading is not taken while the routing is
                // still changing.
                wait.ms(100);
                double VALUE;
                MCti(out VALUE);
                // Each single reading is written to both the _MIN and _MAX rows of its step, so
                // one call fills all eight rows of this routine.
                frm.Uloz_do_table(par, VALUE.ToString(), 3);

                frm.Uloz_do_table("UTP74_D2_ON_MAX", VALUE.ToString(), 3);

                par = "UTP74_D2_OFF_MIN";
                // The OFF step changes only the routing. BINNastav and MNastav are not re-issued,
                // so the reading depends on the BIN and meter state set just before.
                MUXNastav(MUX0.Di_ON_OFF, MUX1.F_Enabled, MUX2.F_Enabled, MUX3.F_Enabled, MUX4.F_Enabled, MUX5.F_Enabled, MUX6.UTP74, MUX7.UTP74);
                DMUXNastav(5, 0, 0, 0, 0, 0, 7, 0);
                wait.ms(100);
                MCti(out VALUE);
                frm.Uloz_do_table(par, VALUE.ToString(), 3);

                frm.Uloz_do_table("UTP74_D2_OFF_MAX", VALUE.ToString(), 3);

                par = "UTP74_D3_ON_MIN";
                MUXNastav(MUX0.Di_ON_OFF, MUX1.F_Enabled, MUX2.F_Enabled, MUX3.F_Enabled, MUX4.F_Enabled, MUX5.F_Enabled, MUX6.UTP74, MUX7.UTP74_2);
                // Before the D3 ON reading, BIN and the meter mode are set again, as they were for
                // D2 ON.
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 1);
                BINNastav(0);
                MNastav(MERVST.MERENI,0);
                wait.ms(100);
                MCti(out VALUE);
                frm.Uloz_do_table(par, VALUE.ToString(), 3);

                frm.Uloz_do_table("UTP74_D3_ON_MAX", VALUE.ToString(), 3);

                par = "UTP74_D3_OFF_MIN";
                MUXNastav(MUX0.Di_ON_OFF, MUX1.F_Enabled, MUX2.F_Enabled, MUX3.F_Enabled, MUX4.F_Enabled, MUX5.F_Enabled, MUX6.UTP74, MUX7.UTP74);
                DMUXNastav(5, 0, 0, 0, 0, 0, 7, 1);
                wait.ms(100);
                MCti(out VALUE);
                frm.Uloz_do_table(par, VALUE.ToString(), 3);

                frm.Uloz_do_table("UTP74_D3_OFF_MAX", VALUE.ToString(), 3);
                
                // Releases the routing once all four readings are stored.
                OdpojSignal();
            }
            /// <summary>
            /// Measures a frequency on four digital inputs, one table entry at a time. For each
            /// entry it reads the limits, then makes up to four attempts. Each attempt starts the
            /// tester counter, toggles the input through three pulse pairs and halves the counter
            /// reading. The first result inside the limits ends the attempts.
            /// </summary>
            static void DI12_NF()
            {
                /* Nf na DI1-DI4 */
                long delka_pulzu = 50;
                // The attempt loop runs pokus = 3, 2, 1, 0, so there are opakovani + 1 = 4
                // attempts in all.
                const int opakovani = 3;
                // Keeps the last computed value across attempts. Whatever it holds after the loop
                // is what gets stored, in range or not.
                double freq = 0;

                // One entry per input. BIN1 is the "pulse" BIN word (one of the bits 128, 256, 512
                // or 1024 plus 1) and BIN2 is the "idle" BIN word (0 to 3). Every entry uses DMUX1
                // = 1 and DMUX2 = 0.
                var limitu = new[] {

                    new {parametr = "DI12_NF", DMUX1 = 1, DMUX2 = 0, BIN1 = 128+1, BIN2 = 0},
                    new {parametr = "DI22_NF", DMUX1 = 1, DMUX2 = 0, BIN1 = 256+1, BIN2 = 1},
                    new {parametr = "DI32_NF", DMUX1 = 1, DMUX2 = 0, BIN1 = 512+1, BIN2 = 2},
                    new {parametr = "DI42_NF", DMUX1 = 1, DMUX2 = 0, BIN1 = 1024+1, BIN2 = 3},
                };

                // Initial value only; it is reset before every switching call inside the pulse
                // loop.
                DateTime start_cti = DateTime.Now;
                uint cas;
                // Sets up the common routing once for all four inputs; each attempt then changes
                // only the DMUX and BIN words.
                ZNastav(kalibU0, 0);
                MUXNastav(MUX0.Disabled, MUX1.F_Enabled, MUX2.F_Enabled, MUX3.DI1_DI4, MUX4.F_Enabled, MUX5.F_Enabled, MUX6.F_Enabled, MUX7.Disabled);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0);
                wait.ms(100);


                int pokus;
                foreach (var limit in limitu)
                {
                    // The limits come from the grid's bound table, looked up by the names parametr
                    // + "_MIN" and parametr + "_MAX".
                    DataTable dt = (DataTable)frm.grid.DataSource;
                    DataRow radek_DI_NF_Min = DB.FindDataRowDlePARAMETRU(dt, limit.parametr + "_MIN");
                    DataRow radek_DI_NF_Max = DB.FindDataRowDlePARAMETRU(dt, limit.parametr + "_MAX");
                    // HODNOTA is divided by 1000 before comparing. For example, a stored 1500
                    // becomes a limit of 1.5.
                    double NF_min = Convert.ToDouble(radek_DI_NF_Min["HODNOTA"]) / 1000;
                    double NF_max = Convert.ToDouble(radek_DI_NF_Max["HODNOTA"]) / 1000;
                    for (pokus = opakovani; pokus >= 0; pokus--)
                    {

                        // The retry message is printed only from the second attempt on, when pokus
                        // has dropped below opakovani.
                        if (pokus != opakovani) MonitorPrint("\r\nOpakujem " + limit.parametr + "\r\n");
                        // The idle state is applied before TStart, so the counter starts from a
                        // known input level.
                        DMUXNastav(0, 0, 0, (ushort)limit.DMUX2, 0, 0, 0, 0);
                        BINNastav((ushort)limit.BIN2);
                        tester.TStart(false);
                        ChybaTester();
                        // Three pulse pairs. Each half of a pair holds for about delka_pulzu = 50
                        // ms.
                        for (int i = 0; i < 3; i++)
                        {

                            /* zacnu na spatne a pak až na dopredne */
                            start_cti = DateTime.Now;
                            DMUXBINNastav(0, 0, 0, (ushort)limit.DMUX1, 0, 0, 0, 0, (ushort)limit.BIN1);
                            // cas is how many milliseconds the switching call itself took. For
                            // example, if the call took 12 ms, the wait is 50 − 12 = 38 ms,
                            // keeping each half near 50 ms.
                            cas = Convert.ToUInt32((TimeSpan.FromTicks(DateTime.Now.Ticks) - TimeSpan.FromTicks(start_cti.Ticks)).TotalMilliseconds);
                            // Math.Min keeps the wait from going negative. If the call took 70 ms,
                            // the wait is 50 − 50 = 0.
                            wait.ms(delka_pulzu - Math.Min(delka_pulzu, cas));

                            start_cti = DateTime.Now;
                            DMUXBINNastav(0, 0, 0, (ushort)limit.DMUX2, 0, 0, 0, 0, (ushort)limit.BIN2);
                            cas = Convert.ToUInt32((TimeSpan.FromTicks(DateTime.Now.Ticks) - TimeSpan.FromTicks(start_cti.Ticks)).TotalMilliseconds);
                            wait.ms(delka_pulzu - Math.Min(delka_pulzu, cas));
                        }

                        // Halves the value read back from the tester counter after the three pulse
                        // pairs.
                        freq = tester.TCti() / 2;
                        ChybaTester();
                        // The range check is inclusive at both ends; a value equal to either limit
                        // passes.
                        if (freq >= NF_min && freq <= NF_max) break;

                    }

                    // Writes the last value to both rows even if all four attempts missed the
                    // limits, so a failing value still reaches the table.
                    frm.Uloz_do_table(limit.parametr + "_MIN", freq.ToString(), 3);
                    frm.Uloz_do_table(limit.parametr + "_MAX", freq.ToString(), 3);
                }

                OdpojSignal();
            }
            /// <summary>
            /// Takes two averaged readings on the same routing. They differ only in the BIN word:
            /// 0x21 for the "_1" pair of rows and 0x01 for the "_0" pair. Each reading fills both
            /// its _MIN and _MAX row.
            /// </summary>
            static void UTP16_1()
            {
                //UTP16_1
                string par = "UTP16_1_MIN";
                ZNastav(kalibU0, 0);
                MUXNastav(MUX0.Disabled, MUX1.F_Enabled, MUX2.UTP1516, MUX3.F_Enabled, MUX4.F_Enabled, MUX5.F_Enabled, MUX6.UTP74, MUX7.Disabled);
                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                BINNastav(0x21);
                MNastav(MERVST.MERENI,0);
                wait.ms(100);
                double VALUE;
                
                // CtiPrumer returns the reading used for both rows of this step; the two numeric
                // arguments are passed as they stand.
                CtiPrumer(out VALUE,100,500);
                frm.Uloz_do_table(par, VALUE.ToString(), 3);
                frm.Uloz_do_table("UTP16_1_MAX", VALUE.ToString(), 3);

                par = "UTP16_0_MIN";
                // The full setup is repeated for the second reading, although only BINNastav
                // changes from the first one.
                ZNastav(kalibU0, 0);
                MUXNastav(MUX0.Disabled, MUX1.F_Enabled, MUX2.UTP1516, MUX3.F_Enabled, MUX4.F_Enabled, MUX5.F_Enabled, MUX6.UTP74, MUX7.Disabled);
                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                BINNastav(0x01);
                MNastav(MERVST.MERENI,0);
                wait.ms(100);
                CtiPrumer(out VALUE,100,500);
                frm.Uloz_do_table(par, VALUE.ToString(), 3);
                frm.Uloz_do_table("UTP16_0_MAX", VALUE.ToString(), 3);

                OdpojSignal();
            }
            /// <summary>
            /// Same scheme as UTP16_1, with two differences: the DMUX words are all zero, and the
            /// first BIN word is 0x11 instead of 0x21. The second reading uses 0x01 again.
            /// </summary>
            static void UTP34_1()
            {
                //UTP34_1
                string par = "UTP34_1_MIN";
                ZNastav(kalibU0, 0);
                MUXNastav(MUX0.Disabled, MUX1.F_Enabled, MUX2.UTP1516, MUX3.F_Enabled, MUX4.F_Enabled, MUX5.F_Enabled, MUX6.UTP74, MUX7.Disabled);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0x11);
                MNastav(MERVST.MERENI,0);
                wait.ms(100);
                double VALUE;
                CtiPrumer(out VALUE,100,500);
                frm.Uloz_do_table(par, VALUE.ToString(), 3);
                frm.Uloz_do_table("UTP34_1_MAX", VALUE.ToString(), 3);

                par = "UTP34_0_MIN";
                ZNastav(kalibU0, 0);
                MUXNastav(MUX0.Disabled, MUX1.F_Enabled, MUX2.UTP1516, MUX3.F_Enabled, MUX4.F_Enabled, MUX5.F_Enabled, MUX6.UTP74, MUX7.Disabled);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0x01);
                MNastav(MERVST.MERENI,0);
                wait.ms(100);
                CtiPrumer(out VALUE,100,500);
                frm.Uloz_do_table(par, VALUE.ToString(), 3);
                frm.Uloz_do_table("UTP34_0_MAX", VALUE.ToString(), 3);

                OdpojSignal();
            }
            #endregion
        }

        public static partial class elcor3_d_zakladni
        {
            #region Promenne
            const byte repeatCom = 30;

            const long WaitAfterStart = 2500;

            const double koefNaboj = 0.033203125;
            #endregion
            #region Parametry
            /// <summary>
            /// Entry point for the whole test run. It rewrites and prunes the grid's table in
            /// place, prepares the hardware, then dispatches each selected row that has no value
            /// yet. Errors are thrown as exceptions, and the finally block always releases the
            /// tester and clears the Pelmelio serial number.
            /// </summary>
            public static void Parametry()
            {
                // This is the grid's own DataSource, so row edits and removals below show in the
                // grid and affect what is selected later.
                DataTable dataTable = (DataTable)frm.grid.DataSource;
                try
                {

                    // An empty string means no checkpoint. When the TESTUJ column is hidden, this
                    // string is used as the row filter, and DataTable.Select with an empty filter
                    // returns every row.
                    string sCheckpoint = "";
                    // The countdown picture is shown only for the two module-test operations.
                    if (In(frm.id_operace_input,
                        new[] 
                                {
                                    OPERACE_TEST_MODULU, 
                                    OPERACE_TEST_PARAM_MODULU,
                                }
                        )
                       )
                    {
                        // The loop shows 5, 4, 3, 2, 1, one second each, about five seconds in
                        // all, unless cut short.
                        double fCounter = 5;

                        //Picturebox bude obslouzen v konstruktroru v FormTestObrazek
                        formTestObrazek.textBoxContainer.Visible = true;
                        formTestObrazek.btnOK.Focus();
                        formTestObrazek.HideErr();
                        while (fCounter > 0)
                        {
                            formTestObrazek.textBoxContainer.Text = Convert.ToString(fCounter);
                            formTestObrazek.Show();
                            wait.ms(1000);
                            fCounter--;
                            formTestObrazek.pictureBox2.Refresh();
                            //Zkracovani postupu testu
                            if (formTestObrazek.hide || frm.StopTest)
                            {
                                // If the picture form was hidden or the test was stopped, the form
                                // is hidden and the countdown ends early.
                                formTestObrazek.Hide();
                                break;
                            }

                        }
                        // Hides the form after a countdown that ran to the end. The early-exit
                        // path has already hidden it, and hiding twice does no harm.
                        formTestObrazek.Hide();

                    }

                    

                    // verDPS is read before the version check and before row filtering, because
                    // both depend on it.
                    verDPS = HeliosVER_DPS();

                    {
                        //Zkusi se je bez otevreni desky  (verDPS = 0)
                        //Zkusi se je s posunem kalibrace (verDPS = 1)
                        //Prida se tento test              (verDPS = 2)
                        //Zmaznout display 16x2
                        //Zmena zapojeni ABS                (verDPS = 3)
                        //Zmena na 5                        (verDPS = 4)
                        //Kontrola stejnosmerky             (verDPS = 5)
                        if (IsExist("VER_DPS") || IsExist("VER_DPS_ONLY"))
                        {
                            // This check runs only when the table holds a VER_DPS or VER_DPS_ONLY
                            // row. A and P accept versions 3, 5 and 6. B and BP accept 5 and 6.
                            // Any other mode throws, whatever the version.
                            switch (frm.mod)
                            {
                                case "A":
                                case "P":
                                    if (verDPS != 3 &&
                                        verDPS != 5 &&
                                        verDPS != 6
                                        ) throw new Exception("Nespravna verze desky - pro Mod A/P je verze 3,5,6");
                                    break;
                                case "B":
                                case "BP":
                                    // For B and BP, the CPU type and program-parameter address are
                                    // switched to their second values before the version test. The
                                    // JLink created below therefore uses cpuType2.
                                    cpuType = cpuType2;
                                    adrPROG_PARAM = adrPROG_PARAM2;
                                    if (verDPS != 5 &&
                                        verDPS != 6
                                        ) throw new Exception("Nespravna verze desky - pro Mod B/S je verze 5,6");
                                    break;
                                default:
                                    throw new Exception("Neznama kombinace Mod a verDPS.");

                            }

                        }
                        
                    }

                    // Created after the mode switch, so it picks up whichever cpuType the switch
                    // left in place.
                    jlink = new JLink(cpuType, ELCORTYP.ELCORplus, null, 0);

                    // Iterates from the last row down because rows are removed inside the loop.
                    // Going forward would skip the row that slides into a removed row's index.
                    for (int i = dataTable.Rows.Count - 1; i >= 0; i--)
                    {
                        // MakeVersionFilter strips "_#" tags from the name and returns an empty
                        // string when a tag does not match the selected options. An emptied row is
                        // removed and skips the version test below.
                        dataTable.Rows[i]["PARAMETR"] = MakeVersionFilter(dataTable.Rows[i]["PARAMETR"].ToString());
                        if (dataTable.Rows[i]["PARAMETR"].Equals(String.Empty))
                        {
                            dataTable.Rows.Remove(dataTable.Rows[i]);
                            continue;
                        }

                        // From board version 4 on, rows whose POPIS contains "_#" are also
                        // removed.
                        if (verDPS >= 4) 
                            if (dataTable.Rows[i]["POPIS"].ToString().Contains("_#")) dataTable.Rows.Remove(dataTable.Rows[i]);
                    }
                    //zjistim, jestli verze displeje je 2x16 nebo segmentovy
                    segmentovyDisplej = ((RadioButton)frm.flowLayoutPanel1.Controls.Find("radioButtonSegment", true)[0]).Checked;
                    // Find(...)[0] assumes the radio button exists somewhere under
                    // flowLayoutPanel1; without it, indexing the empty result throws.
                    segmentovyDisplejVelky = ((RadioButton)frm.flowLayoutPanel1.Controls.Find("radioButtonSegmentVelky", true)[0]).Checked;

                    // ReplaceFW receives the table by ref, so it can change or replace it before
                    // rows are selected.
                    ReplaceFW(ref dataTable);
                    ReplaceOEM(frm.txtVyrC.Text);
                    // Chooses the tester by description. PPZ358 is opened only when both hold:
                    // board version 5 or later and a module-test operation. Every other case opens
                    // PPZ297.
                    if (verDPS >= 5 &&
                        In(frm.id_operace_input,
                            new[] 
                                {
                                    OPERACE_TEST_MODULU, 
                                    OPERACE_TEST_PARAM_MODULU,
                                }
                        )
                       )
                        Tester_Open("PPZ358", 3);
                    else
                        Tester_Open("PPZ297", 3);

                    // Both USB channels are opened by device description at baudeSpeed before any
                    // parameter routine runs.
                    usbC0.Open_Desc("PPZ148C0", baudeSpeed);
                    usbC1.Open_Desc("PPZ148C1", baudeSpeed);

                    // The checkpoint is loaded by the serial number typed in txtVyrC and the
                    // operation's order number.
                    sCheckpoint = LoadCheckpoint(frm.txtVyrC.Text, frm.id_operace_por_cislo);

                    // When a checkpoint exists, the operator must first confirm the switch
                    // settings in a modal dialog, and KALIBZ0 runs before rows are selected.
                    if (sCheckpoint != "")
                    {
                        formObrazek = new FormObrazek("Zkontroluj přepínače - ON, Zkontroluj přepínače - ON",
                            System.Windows.Forms.Application.StartupPath + "\\Images\\DipE3_ON_90.bmp");
                        formObrazek.ShowDialog();
                        KALIBZ0();
                    }
                    // If TESTUJ is visible, the rows with TESTUJ = 1 are chosen. Otherwise the
                    // checkpoint string is the filter, and an empty checkpoint selects every row.
                    var selectedRows = dataTable.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : sCheckpoint);
                    // With nothing selected the method returns at once; the finally block still
                    // disconnects and closes the tester.
                    if (selectedRows == null || selectedRows.Length.Equals(0)) return;

                    // The backup-battery check runs only for operations other than the two module
                    // tests.
                    if (frm.id_operace_input != OPERACE_TEST_MODULU &&
                        frm.id_operace_input != OPERACE_TEST_PARAM_MODULU)
                    {
                        #region detekce zalohy
                        DMUXEnable(ADDR.DMUX3, false);
                        DMUXEnable(ADDR.DMUX4, false);
                        
                        MUXNastav(MUX0.Disabled, MUX1.F_Enabled, MUX2.UTP1516, MUX3.F_Enabled, MUX4.F_Enabled, MUX5.F_Enabled, MUX6.UTP74, MUX7.Disabled);
                        DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ADDR.DMUX3);
                        wait.ms(100);
                        MNastav(MERVST.MERENI,0);

                        double VALUE;
                        // The reading is compared with 0.5 below. Any value above it throws, and
                        // the board is not tested further.
                        CtiPrumer(out VALUE,100,300);

                        if(VALUE>0.5)
                        {
                            throw new Exception("V desce je vlozena zal. baterie");
                        }
                        #endregion
                    }

                    // Sets the Pelmelio static state for this board. Both values are reset in
                    // finally so they do not carry over to the next board.
                    PELMELIO.Pelmelio.isCrypted = PELMELIO.CRYPTED_ELG.Unknown;
                    // UInt32.Parse throws on a non-numeric or out-of-range serial. This happens
                    // inside the try, so cleanup still runs.
                    PELMELIO.Pelmelio.Elcor3_VyrobniCisloDesky = UInt32.Parse(frm.txtVyrC.Text);

                    KeyManager.ClassKeyManager.SetStorage("SQL", "");

                    foreach (var rowData in selectedRows)
                    {
                        var par = (rowData["PARAMETR"]).ToString();
                        // Skips rows with an empty name and rows for which Namereno already
                        // returns text. One routine can fill several rows, so the rest of its
                        // group is normally passed over once it has run.
                        if (String.IsNullOrEmpty(par) || !String.IsNullOrEmpty(Namereno(par))) continue;
                        // Highlights the current row in the grid before its routine runs.
                        frm.Blikej_gridem(par);
                        // Many names share one routine. A name that matches no case does nothing
                        // and the loop moves on.
                        switch (par)
                        {
                            // All four identification names go to the same routine.
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "POLE_D_VYR_C2":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            // CHECKPOINT saves progress at the point where its row sits in the
                            // table order.
                            case "CHECKPOINT":
                                SaveCheckpoint();
                                break;

                            case "VER_DPS":
                                VyrInfoElcor3();
                                break;
                            // Both calibration names share KALIBZ0, which also runs earlier when a
                            // checkpoint exists.
                            case "KALIBZ0":
                            case "KALIBZ1":
                                KALIBZ0();
                                break;

                            case "READ_USER_DATA":
                                READ_USER_DATA();
                                break;

                            // Every programming step, from loader to keys, goes through the same
                            // PROG call.
                            case "PROG_LOADER":
                            case "PROG_METROLOG":
                            case "PROG_SW":
                            case "PROG_PARAM":
                            case "PROG_USER_DATA":
                            case "PROG_KEYS":
                                PROG();                                
                                break;

                            case "PARTNER_PARAM_INI":
                                Partner_param();
                                break;

                            case "PARTNER_HWINFO_SIGN":
                                Partner_HwInfoSign();
                                break;

                            case "TEST_CRC_FW":
                                TEST_CRC_FW();
                                break;

                            
                            case "VER_SW":
                            case "VER_LOAD":
                            case "FLASH":
                                VerSwLoad();
                                break;

                            case "RTC":
                            case "RTC_KOR":
                                RTC();
                                break;
                            
                            case "RTC_10s_MIN":
                            case "RTC_10s_MAX":
                                RTC_10s();
                                break;

                            // The switch, button, digital-input and interrupt-level names, both
                            // states of each, share one routine.
                            case "PREP_S1_OFF":
                            case "PREP_S2_OFF":
                            case "PREP_S1_ON":
                            case "PREP_S2_ON":
                            case "TL_S3_OFF":
                            case "TL_S3_ON":
                            case "DI1_0":
                            case "DI1_1":
                            case "DI2_0":
                            case "DI2_1":
                            case "DI3_0":
                            case "DI3_1":
                            case "DI4_0":
                            case "DI4_1":
                            case "EXT_PWR_M_0":
                            case "EXT_PWR_M_1":
                            case "LOGOUT_GSM_0":
                            case "LOGOUT_GSM_1":
                            case "RXD_GSM_0":
                            case "RXD_GSM_1":
                            case "RXD_GSM_INT_0":
                            case "RXD_GSM_INT_1":
                            case "IB_INT_0":
                            case "IB_INT_1":
                            case "RX_VIKO_0":
                            case "RX_VIKO_1":
                            case "CPU2_INT_0":
                            case "CPU2_INT_1":
                            case "INT_KLAV_0":
                            case "INT_KLAV_1":
                            case "JAZ_IN_0":
                            case "JAZ_IN_1":
                            case "BAT_CMP_1":
                            case "BAT_CMP_0":
                                
                                PREP_S1_OFF();
                                break;
                                


                            // The logic-level voltage names, each with 0/1 states and MIN/MAX
                            // limits, all go to U_TP42_1_MIN.
                            case "U_TP42_1_MIN":
                            case "U_TP42_1_MAX":
                            case "U_TP42_0_MIN":
                            case "U_TP42_0_MAX":
                            case "U_TP25_MIN":
                            case "U_TP25_MAX":
                            case "U_TP21_0_MIN":
                            case "U_TP21_0_MAX":
                            case "U_TP21_1_MIN":
                            case "U_TP21_1_MAX":
                            case "A0_0_MIN":
                            case "A0_0_MAX":
                            case "A0_1_MIN":
                            case "A0_1_MAX":
                            case "RES_0_MIN":
                            case "RES_0_MAX":
                            case "RES_1_MIN":
                            case "RES_1_MAX":
                            case "CS_0_MIN":
                            case "CS_0_MAX":
                            case "CS_1_MIN":
                            case "CS_1_MAX":
                            case "SDA_0_MIN":
                            case "SDA_0_MAX":
                            case "SDA_1_MIN":
                            case "SDA_1_MAX":
                            case "SCL_0_MIN":
                            case "SCL_0_MAX":
                            case "SCL_1_MIN":
                            case "SCL_1_MAX":
                            case "BCKLT_0_MIN":
                            case "BCKLT_0_MAX":
                            case "BCKLT_1_MIN":
                            case "BCKLT_1_MAX":
                            case "U_TP32_0_MIN":
                            case "U_TP32_0_MAX":
                            case "U_TP32_1_MIN":
                            case "U_TP32_1_MAX":
                            case "U_TP36_0_MIN":
                            case "U_TP36_0_MAX":
                            case "U_TP36_1_MIN":
                            case "U_TP36_1_MAX":
                            case "U_TP74_0_MIN":
                            case "U_TP74_0_MAX":
                            case "U_TP74_1_MIN":
                            case "U_TP74_1_MAX":
                            case "U_TP75_0_MIN":
                            case "U_TP75_0_MAX":
                            case "U_TP75_1_MIN":
                            case "U_TP75_1_MAX":
                            case "U_TP86_0_MIN":
                            case "U_TP86_0_MAX":
                            case "U_TP86_1_MIN":
                            case "U_TP86_1_MAX":
                            
                            case "U_TP87_0_MIN":
                            case "U_TP87_0_MAX":
                            case "U_TP87_1_MIN":
                            case "U_TP87_1_MAX":
                            case "U_TP12_0_MIN":
                            case "U_TP12_0_MAX":
                            case "U_TP12_1_MIN":
                            case "U_TP12_1_MAX":
                            case "U_TP4_0_MIN":
                            case "U_TP4_0_MAX":
                            case "U_TP4_1_MIN":
                            case "U_TP4_1_MAX":

                            case "U_TP13_0_MIN":
                            case "U_TP13_0_MAX":
                            case "U_TP13_1_MIN":
                            case "U_TP13_1_MAX":
                            case "U_TP7_0_MIN":
                            case "U_TP7_0_MAX":
                            case "U_TP7_1_MIN":
                            case "U_TP7_1_MAX":
                            case "U_TP58_0_MIN":
                            case "U_TP58_0_MAX":
                            case "U_TP58_1_MIN":
                            case "U_TP58_1_MAX":
                            case "U_TP59_0_MIN":
                            case "U_TP59_0_MAX":
                            case "U_TP59_1_MIN":
                            case "U_TP59_1_MAX":

                            case "U_TP89_0_MIN":
                            case "U_TP89_0_MAX":
                            case "U_TP89_1_MIN":
                            case "U_TP89_1_MAX":
                            case "U_TP60_0_MIN":
                            case "U_TP60_0_MAX":
                            case "U_TP60_1_MIN":
                            case "U_TP60_1_MAX":
                            case "U_TP61_0_MIN":
                            case "U_TP61_0_MAX":
                            case "U_TP61_1_MIN":
                            case "U_TP61_1_MAX":
                            case "U_TP62_0_MIN":
                            case "U_TP62_0_MAX":
                            case "U_TP62_1_MIN":
                            case "U_TP62_1_MAX":

                            case "U_TP2_0_MIN":
                            case "U_TP2_0_MAX":
                            case "U_TP2_1_MIN":
                            case "U_TP2_1_MAX":

                            case "U_TP81_0_MIN":
                            case "U_TP81_0_MAX":
                            case "U_TP81_1_MIN":
                            case "U_TP81_1_MAX":
                            case "U_TP83_0_MIN":
                            case "U_TP83_0_MAX":
                            case "U_TP83_1_MIN":
                            case "U_TP83_1_MAX":

                            case "U_TP34_0_MIN":
                            case "U_TP34_0_MAX":
                            case "U_TP34_1_MIN":
                            case "U_TP34_1_MAX":
                                U_TP42_1_MIN();
                                break;

                            // The supply and battery-charge voltage and current names are handled
                            // together by U_TP15_MIN.
                            case "U_TP15_MIN":
                            case "U_TP15_MAX":
                            case "U_TP16_MIN":
                            case "U_TP16_MAX":
                            case "U_TP54_MIN":
                            case "U_TP54_MAX":
                            case "U_TP57_36_MIN":
                            case "U_TP57_36_MAX":
                            case "VCC_P_MIN":
                            case "VCC_P_MAX":
                            case "U_TP73_1_MIN":
                            case "U_TP73_1_MAX":

                            case "IKL_BATZ36_36_MIN":
                            case "IKL_BATZ36_36_MAX":
                            case "ZAL_BAT_MEAS_MIN":
                            case "ZAL_BAT_MEAS_MAX":
                            case "U_D2_MIN":
                            case "U_D2_MAX":
                            case "U_D11_MIN":
                            case "U_D11_MAX":
                            case "U_TP57_27_MIN":
                            case "U_TP57_27_MAX":
                            case "U_TP73_0_MIN":
                            case "U_TP73_0_MAX":
                            case "IKL_BATZ36_27_MIN":
                            case "IKL_BATZ36_27_MAX":
                            case "U_TP55_47_MIN":
                            case "U_TP55_47_MAX":
                            case "VZAL_U_TP88_RZ_MIN":
                            case "VZAL_U_TP88_RZ_MAX":

                            case "U_TP57_MIN":
                            case "U_TP57_MAX":
                                U_TP15_MIN();
                                
                                break;

                            // The external-supply and battery-current names are handled together
                            // by U_TP1_MIN.
                            case "U_TP1_MIN":
                            case "U_TP1_MAX":
                            case "BAT+_P_MIN":
                            case "BAT+_P_MAX":
                            case "I_BAT+_P_RZ_MIN":
                            case "I_BAT+_P_RZ_MAX":
                            case "UEXT_31_MIN":
                            case "UEXT_31_MAX":

                            case "IKL_BAT+_31_MIN":
                            case "IKL_BAT+_31_MAX":
                            case "U_TP57_31_MIN":
                            case "U_TP57_31_MAX":
                            case "UEXT_33_MIN":
                            case "UEXT_33_MAX":

                            case "IKL_BAT+_33_MIN":
                            case "IKL_BAT+_33_MAX":
                            case "U_TP57_33_MIN":
                            case "U_TP57_33_MAX":
                            case "IKL2_BAT+_31_MIN":
                            case "IKL2_BAT+_31_MAX":
                            case "U_TP57_2_31_MIN":
                            case "U_TP57_2_31_MAX":
                                
                                U_TP1_MIN();
                                break;
                            // The piezo, bus loopback and battery-current names share PIEZO_MIN.
                            case "PIEZO_MIN":
                            case "PIEZO_MAX":
                            case "I2C_SDA/SCL_0":
                            case "I2C_SDA/SCL_1":
                            case "TXD/RXD_IB0":
                            case "TXD/RXD_IB1":
                            case "TXD/RXD_COM1":
                            case "TXD/RXD_COM2":
                            case "IKL_BAT_MIN":
                            case "IKL_BAT_MAX":
                              
                                PIEZO_MIN();
                                break;

                            // Graphic-display test and its average current rows share one routine.
                            case "TEST_DISPLEJ_G":
                            case "I_BAT_AVG_G_MIN":
                            case "I_BAT_AVG_G_MAX":
                                TEST_DISPLEJ_G();
                                break;
                            // The 30 backup-battery voltage and current rows share one routine.
                            case "U_ZALB30_MIN":
                            case "U_ZALB30_MAX":
                            case "I_ZALB30_MIN":
                            case "I_ZALB30_MAX":
                            case "IZ_ZALB30_MIN":
                            case "IZ_ZALB30_MAX":
                            case "U_VCC_ZB30_MIN":
                            case "U_VCC_ZB30_MAX":
                                
                                U_ZALB30_MIN();
                                break;

                            // Segment-display test and its current rows share one routine.
                            case "TEST_DISPLEJ_S":
                            case "I_BAT_AVG_S_MIN":
                            case "I_BAT_AVG_S_MAX":
                            case "I_BAT_LO_S_MIN":
                            case "I_BAT_LO_S_MAX":
                                TEST_DISPLEJ_S();
                                break;

                            // The 36 backup-battery voltage and current rows share one routine.
                            case "U_ZALB36_MIN":
                            case "U_ZALB36_MAX":
                            case "I_ZALB36_MIN":
                            case "I_ZALB36_MAX":
                            case "IZ_ZALB36_MIN":
                            case "IZ_ZALB36_MAX":
                            case "U_VCC_ZB36_MIN":
                            case "U_VCC_ZB36_MAX":
                                U_ZALB36_MIN();
                                break;
                            
                        }
                    }
                }
                finally
                {
                    // Runs on success, early return or exception. It disconnects the signal,
                    // closes the tester, and clears the Pelmelio crypt state and serial number set
                    // before the loop.
                    OdpojSignal();
                    Tester_Close();
                    PELMELIO.Pelmelio.isCrypted = PELMELIO.CRYPTED_ELG.Unknown;
                    PELMELIO.Pelmelio.Elcor3_VyrobniCisloDesky = 0;

                }
            }
            /// <summary>
            /// Splits a name on "_#". The first part is the name kept; every later part is a tag
            /// that must match a checked radio button. Tags: G means Graph; S means either segment
            /// button; S1 means Segment; S2 means SegmentVelky; 1 means Gombik; 2 means Valec. Any
            /// unmet tag empties the result. Unknown tags are ignored. For example, "X_#S1_#1"
            /// stays "X" only if Segment and Gombik are both checked.
            /// </summary>
            static string MakeVersionFilter(string parametr)
            {
                // The test is > 0, not >= 0, so a name that starts with "_#" is returned
                // unchanged.
                if (parametr.IndexOf("_#") > 0)
                {
                    var param = parametr.Split(new[] { "_#" }, StringSplitOptions.None);

                    parametr = param[0];

                    // FirstOrDefault(...) != null acts as a membership test over all the split
                    // parts, including the base name.
                    if (param.FirstOrDefault(stringToCheck => stringToCheck.Equals("G")) != null &&
                        !((RadioButton)frm.flowLayoutPanel1.Controls.Find("radioButtonGraph", true)[0]).Checked)
                        parametr = "";

                    // The S tag fails only when neither segment button is checked.
                    if (param.FirstOrDefault(stringToCheck => stringToCheck.Equals("S")) != null &&
                        (
                        !((RadioButton)frm.flowLayoutPanel1.Controls.Find("radioButtonSegment", true)[0]).Checked
                        &&
                        !((RadioButton)frm.flowLayoutPanel1.Controls.Find("radioButtonSegmentVelky", true)[0]).Checked)
                        )                            
                        parametr = "";

                    if (param.FirstOrDefault(stringToCheck => stringToCheck.Equals("S1")) != null &&
                        !((RadioButton)frm.flowLayoutPanel1.Controls.Find("radioButtonSegment", true)[0]).Checked)
                        parametr = "";

                    if (param.FirstOrDefault(stringToCheck => stringToCheck.Equals("S2")) != null &&
                        !((RadioButton)frm.flowLayoutPanel1.Controls.Find("radioButtonSegmentVelky", true)[0]).Checked)
                        parametr = "";

                    if (param.FirstOrDefault(stringToCheck => stringToCheck.Equals("1")) != null &&
                        !((RadioButton)frm.flowLayoutPanel1.Controls.Find("radioButtonGombik", true)[0]).Checked)
                        parametr = "";

                    if (param.FirstOrDefault(stringToCheck => stringToCheck.Equals("2")) != null &&
                        !((RadioButton)frm.flowLayoutPanel1.Controls.Find("radioButtonValec", true)[0]).Checked)
                        parametr = "";
                }
                // Returns the base name, or an empty string if any tag failed. The caller removes
                // rows that come back empty.
                return parametr;
            }
            #endregion
        }
    }
}
