/*
 * Tests the display board rows: the SW1 and SW3 buttons pressed by an operator, plus REED,
 * DISP_LED, a set of voltages on J5 to J20, and COM_DISP. Each check routes signals with MUXNastav
 * and DMUXNastav, sets the meter with MNastav and applies ZNastav values. It then reads with MCti,
 * CtiPrumer or CekejNaIntervalPrumerMin and stores a number or an OK/ERR string through
 * frm.Uloz_do_table. The button check also drives the operator prompt on the form and plays GenDB
 * sounds.
 */
namespace Testovani
{
    using System;
    internal static partial class Testy
    {
        /// <summary>
        /// Testy modulu nanoElcor_d
        /// </summary>
        public static partial class nanoElcor_d_displeje
        {
            #region Tlačítka SW1..SW3
            /// <summary>
            /// Tests SW1 and then SW3 with the same mux, meter and ZNastav settings; only the
            /// seventh demux value changes, from 1 to 2. Each button ends as OK, ERR (no valid
            /// press within 100 attempts) or ERR(zkrat) (a reading of 1E-3 or more before the
            /// prompt). Any result other than OK plays Chyba_měření before it is stored.
            /// </summary>
            private static void TlacitkoSW1_SW3()
            {
                string v = "TL_SW1";
                string r = "ERR";
                double namereno = 0;
                Testy.ZNastav(0.0, 3.3);
                Testy.MUXNastav((Tester.MUX0)0x07, (Tester.MUX1)0x07, (Tester.MUX2)0x04, (Tester.MUX3)0x07, (Tester.MUX4)0x07, (Tester.MUX5)0x07, (Tester.MUX6)0x02, (Tester.MUX7)0x00);
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)1, (ushort)0);
                Testy.MNastav((Tester.MERVST)2, 0);
                // The prompt sound plays once, before SW1. The SW3 step shows its own text but
                // plays no new prompt sound.
                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.TL_SW1a3);
                Testy.MCti(out namereno);
                // A reading below 1E-3 means the button is released, so the prompt can start. A
                // reading at or above 1E-3 is treated as a short and the wait loop is skipped.
                if (namereno < 1E-3)
                {
                    Testy.frm.textBoxResult.Text = "Podrž stisknuté tlačítko SW1";
                    Testy.frm.pictureBoxVysledek.Visible = true;
                    Testy.frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.TL_SW1a3);

                    Testy.MonitorPrint("\r\nČekám na stisknutí tlačítka SW1, MaxPokusu = (" + 100.ToString() + ")");

                    #region Cekani na SW1
                    // Each of the up to 100 attempts lasts at least 300 ms, so the operator has at
                    // least about 30 s. DotazStopTest is called at the start of every attempt,
                    // before the image toggles and the reading is taken.
                    for (int p = 0; p < 100; p++)
                    {
                        Testy.frm.DotazStopTest();
                        Testy.frm.CyklujImage("TLS1red_disp.JPG", "TLS13black_disp.JPG");

                        Testy.wait.ms(300);//začátek cyklu při stisku

                        Testy.MCti(out namereno);//tlačítko sepnuto
                        // A press counts only if two readings 100 ms apart both exceed 8.0E-3. A
                        // reading between 1E-3 and 8.0E-3 counts as not pressed. For example,
                        // 0.012 then 0.010 gives OK, while 0.012 then 0.004 moves on to the next
                        // attempt.
                        if (namereno > 8.0E-3)
                        {//delší stisk
                            Testy.wait.ms(100);//cekame na zakmitani relé

                            Testy.MCti(out namereno);//tlačítko sepnuto
                            if (namereno > 8.0E-3)
                            {//dluhý stisk
                                r = "OK";
                                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.TL_SW1a3_Stop);
                                break;
                            }
                        }

                        Testy.MonitorPrint("\r\n\r\nPokus " + (p + 1).ToString("0") + "/" + 100.ToString() + "\r\n============================");
                    }
                    #endregion Cekani na SW1
                }
                else
                {
                    Testy.MonitorPrint("\r\nTlačítko SW1 je zkratované");
                    r = r + "(zkrat)";
                }

                if (!r.Equals("OK"))
                    GenDB.DB.Zahraj(GenDB.DB.TypHlasky.Chyba_měření);
                Testy.frm.Uloz_do_table(v, r);//SW1

                v = "TL_SW3";
                r = "ERR";
                // Only the demux changes for SW3. The short check is repeated with a fresh reading
                // before the operator is prompted.
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)2, (ushort)0);

                Testy.MCti(out namereno);
                if (namereno < 1E-3)
                {
                    Testy.frm.textBoxResult.Text = "Podrž stisknuté tlačítko SW3";
                    Testy.frm.pictureBoxVysledek.Visible = true;
                    Testy.frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.TL_SW1a3);

                    Testy.MonitorPrint("\r\nČekám na stisknutí tlačítka SW3, MaxPokusu = (" + 100.ToString() + ")");

                    #region Cekani na SW3
                    for (int p = 0; p < 100; p++)
                    {
                        Testy.frm.DotazStopTest();
                        Testy.frm.CyklujImage("TLS3red_disp.JPG", "TLS13black_disp.JPG");

                        Testy.wait.ms(300);//začátek cyklu při stisku

                        Testy.MCti(out namereno);//tlačítko sepnuto
                        if (namereno > 8.0E-3)
                        {//delší stisk
                            Testy.wait.ms(100);//cekame na zakmitani relé

                            Testy.MCti(out namereno);//tlačítko sepnuto
                            if (namereno > 8.0E-3)
                            {//dluhý stisk
                                r = "OK";
                                GenDB.DB.Zahraj(GenDB.DB.TypHlasky.TL_SW1a3_Stop);
                                break;
                            }
                        }

                        Testy.MonitorPrint("\r\n\r\nPokus " + (p + 1).ToString("0") + "/" + 100.ToString() + "\r\n============================");
                    }
                    #endregion Cekani na SW3
                }
                else
                {
                    Testy.MonitorPrint("\r\nTlačítko SW3 je zkratované");
                    r = r + "(zkrat)";
                }

                if (!r.Equals("OK"))
                    GenDB.DB.Zahraj(GenDB.DB.TypHlasky.Chyba_měření);
                Testy.frm.Uloz_do_table(v, r);//SW3
                // The prompt picture and text are cleared only here, after SW3, and not between
                // the two buttons.
                Testy.frm.pictureBoxVysledek.Visible = false;
                Testy.frm.textBoxResult.Text = string.Empty;
            }
            #endregion  Tlačítka SW1..SW3

            #region REED
            /// <summary>
            /// A reading above 0.0001 before BINNastav(1) stores ERR(zkrat); this threshold is
            /// lower than the 1E-3 used for the buttons. Otherwise BINNastav(1) is set, one reading
            /// is taken, and BINNastav(0) is restored before the result is judged, so the output is
            /// reset whatever the reading. A reading above 8.0E-3 gives OK and anything else gives
            /// ERR.
            /// </summary>
            private static void REED()
            {
                string v = "REED";
                double namereno = 0;
                string r = "ERR";
                Testy.MUXNastav((Tester.MUX0)0x07, (Tester.MUX1)0x07, (Tester.MUX2)0x04, (Tester.MUX3)0x07, (Tester.MUX4)0x07, (Tester.MUX5)0x07, (Tester.MUX6)0x02, (Tester.MUX7)0x00);
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)3, (ushort)0);
                Testy.MNastav((Tester.MERVST)2, 0);
                Testy.ZNastav(0.0, 3.3);
                Testy.MCti(out namereno);
                if (namereno > 0.0001)
                    r = r + "(zkrat)";
                else
                {
                    Testy.BINNastav(1);
                    Testy.MCti(out namereno);
                    Testy.BINNastav(0);
                    if (namereno > 8.0E-3)
                        r = "OK";
                }
                Testy.frm.Uloz_do_table(v, r);//REED
            }
            #endregion REED
            #region DISP_LED
            /// <summary>
            /// Takes one reading with ZNastav(0.0, 8.0) and no wait. A reading above 5.0E-3 stores
            /// OK, otherwise ERR. Unlike the button and REED checks, there is no separate short
            /// test.
            /// </summary>
            private static void DISP_LED()
            {
                string v = "DISP_LED";
                double namereno = 0;
                Testy.MUXNastav((Tester.MUX0)0x07, (Tester.MUX1)0x07, (Tester.MUX2)0x04, (Tester.MUX3)0x07, (Tester.MUX4)0x07, (Tester.MUX5)0x07, (Tester.MUX6)0x02, (Tester.MUX7)0x00);
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)1, (ushort)0, (ushort)0, (ushort)0, (ushort)4, (ushort)0);
                Testy.MNastav((Tester.MERVST)2, 0);
                Testy.ZNastav(0.0, 8.0);
                Testy.MCti(out namereno);
                Testy.frm.Uloz_do_table(v, (namereno > 5.0E-3) ? "OK" : "ERR");//DISP_LED
            }
            #endregion DISP_LED

            #region Testy s hodnotami na J5 až J20
            /// <summary>
            /// Runs seven measurements into thirteen rows in a fixed order that later steps rely
            /// on. The first reading corrects the first ZNastav value, and the U_J16 result kept in
            /// namber is the reference that both dU steps subtract from, so U_J16 must stay before
            /// them. Meter setting 1 and the second ZNastav value of 3.3 stay in effect throughout.
            /// </summary>
            private static void U_J5_20()
            {
                string v = "U_J5_OFF_MIN";
                double namaxeno = 0;
                double namereno = 0;
                double namber = 0;
                double namax = 0;

                Testy.MUXNastav((Tester.MUX0)0x07, (Tester.MUX1)0x07, (Tester.MUX2)0x07, (Tester.MUX3)0x03, (Tester.MUX4)0x07, (Tester.MUX5)0x07, (Tester.MUX6)0x02, (Tester.MUX7)0x01);
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)2, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                Testy.MNastav((Tester.MERVST)1, 0);
                Testy.ZNastav(3.3, 3.3);

                Testy.wait.ms(300);
                Testy.MCti(out namereno);
                // The new first ZNastav value is 6.6 minus the reading, which is 3.3 plus the
                // amount the reading fell short of 3.3. For example, a reading of 3.25 gives 3.35
                // and a reading of 3.4 gives 3.2.
                double UTPsetJ5OFF = 6.6 - namereno;
                Testy.ZNastav(UTPsetJ5OFF, 3.3);

                Testy.MUXNastav((Tester.MUX0)0x07, (Tester.MUX1)0x07, (Tester.MUX2)0x03, (Tester.MUX3)0x00, (Tester.MUX4)0x07, (Tester.MUX5)0x07, (Tester.MUX6)0x02, (Tester.MUX7)0x00);
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)4, (ushort)3, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                // U_J5_OFF is measured only after the corrected ZNastav value is applied, with a
                // different mux and demux routing.
                Testy.CekejNaIntervalPrumerMin(v, out namereno, 3, 200, 5000, 1000);
                Testy.frm.Uloz_do_table(v, namereno.ToString(), 3);//U_J5_OFF_MIN
                Testy.frm.Uloz_do_table("U_J5_OFF_MAX", namereno.ToString(), 3);//U_J5_OFF_MAX

                v = "U_J16_MIN";
                Testy.MUXNastav((Tester.MUX0)0x07, (Tester.MUX1)0x07, (Tester.MUX2)0x07, (Tester.MUX3)0x03, (Tester.MUX4)0x07, (Tester.MUX5)0x07, (Tester.MUX6)0x02, (Tester.MUX7)0x01);
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)2, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                // namber holds the U_J16 result because namereno is reused by the following steps.
                Testy.CekejNaIntervalPrumerMin(v, out namber, 3, 200, 5000, 1000);
                Testy.frm.Uloz_do_table(v, namber.ToString(), 3);//U_J16_MIN
                Testy.frm.Uloz_do_table("U_J16_MAX", namber.ToString(), 3);//U_J16_MAX

                v = "dU_J5";
                Testy.MUXNastav((Tester.MUX0)0x07, (Tester.MUX1)0x07, (Tester.MUX2)0x03, (Tester.MUX3)0x07, (Tester.MUX4)0x07, (Tester.MUX5)0x07, (Tester.MUX6)0x02, (Tester.MUX7)0x01);
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)4, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                // dU_J5 is read with CtiPrumer after a fixed 300 ms wait rather than with
                // CekejNaIntervalPrumerMin, and only one row is written, with no MIN/MAX pair.
                Testy.wait.ms(300); Testy.CtiPrumer(out namereno, 200, 1000);
                // This is the difference from the U_J16 reference. For example, namber 3.30 and a
                // reading of 3.28 give 0.02. A reading above the reference gives a negative value.
                namaxeno = namber - namereno;
                Testy.frm.Uloz_do_table(v, namaxeno.ToString(), 3);//dU_J5

                v = "dU_J17_MIN";
                // Only the third demux value changes, from 4 to 5; the mux from the dU_J5 step
                // stays in effect.
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)5, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                Testy.wait.ms(300); Testy.CtiPrumer(out namereno, 200, 1000);
                namax = namber - namereno;
                Testy.frm.Uloz_do_table(v, namax.ToString(), 3);//dU_J17_MIN
                Testy.frm.Uloz_do_table("dU_J17_MAX", namax.ToString(), 3);//dU_J17_MAX

                v = "U_J12_MIN";
                // U_J12 also keeps the dU_J5 mux and sets the third demux value to 6.
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)6, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                Testy.CekejNaIntervalPrumerMin(v, out namereno, 3, 200, 5000, 1000);
                Testy.frm.Uloz_do_table(v, namereno.ToString(), 3);//U_J12_MIN
                Testy.frm.Uloz_do_table("U_J12_MAX", namereno.ToString(), 3);//U_J12_MAX

                v = "U_J19_MIN";
                // Restores the mux used for U_J16 with the demux cleared. U_J20 then only sets the
                // fourth demux value to 1.
                Testy.MUXNastav((Tester.MUX0)0x07, (Tester.MUX1)0x07, (Tester.MUX2)0x07, (Tester.MUX3)0x03, (Tester.MUX4)0x07, (Tester.MUX5)0x07, (Tester.MUX6)0x02, (Tester.MUX7)0x01);
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                Testy.CekejNaIntervalPrumerMin(v, out namereno, 3, 200, 5000, 1000);
                Testy.frm.Uloz_do_table(v, namereno.ToString(), 3);//U_J19_MIN
                Testy.frm.Uloz_do_table("U_J19_MAX", namereno.ToString(), 3);//U_J19_MAX

                v = "U_J20_MIN";
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)1, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                Testy.CekejNaIntervalPrumerMin(v, out namereno, 3, 200, 5000, 1000);
                Testy.frm.Uloz_do_table(v, namereno.ToString(), 3);//U_J20_MIN
                Testy.frm.Uloz_do_table("U_J20_MAX", namereno.ToString(), 3);//U_J20_MAX
            }
            #endregion Testy s hodnotami na J5 až J20

            #region Testy komunikace displayn
            /// <summary>
            /// Sends the eleven bytes of SOUT through tester.SProvedNova as a MISC function and
            /// judges only tester.Status afterwards. SOK stores OK, SNOACK stores ERR(ACK), and any
            /// other status stores plain ERR. The result depends on Status alone, not on the
            /// content of SINP.
            /// </summary>
            private static void COM_DISP()
            {
                string v = "COM_DISP";
                byte[] SOUT = { 0x70, 0x80, 0xC8, 0x80, 0xE0, 0x80, 0x00, 0x40, 0xFF, 0xFF, 0xFF };
                byte[] SINP;
                string r = "ERR";

                Testy.MUXNastav((Tester.MUX0)0x07, (Tester.MUX1)0x07, (Tester.MUX2)0x06, (Tester.MUX3)0x06, (Tester.MUX4)0x07, (Tester.MUX5)0x07, (Tester.MUX6)0x06, (Tester.MUX7)0x00);
                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)0x07, (ushort)0x07, (ushort)0, (ushort)0, (ushort)0x07, (ushort)0);
                Testy.MNastav((Tester.MERVST)1, 0);
                Testy.ZNastav(3.3, 3.3);

                // The length argument is SOUT.Length, so changing the contents of SOUT changes the
                // sent count with it.
                Testy.tester.SProvedNova(Tester.SFUNKCE.MISC, SOUT.Length, 0, SOUT, out SINP);
                if (Testy.tester.Status.Equals(Tester.SCHYBA.SOK))
                    r = "OK";
                else if (Testy.tester.Status.Equals(Tester.SCHYBA.SNOACK))
                    r = r + "(ACK)";
                Testy.frm.Uloz_do_table(v, r);
            }

            #endregion Testy komunikace displayn

        }
    }
}
