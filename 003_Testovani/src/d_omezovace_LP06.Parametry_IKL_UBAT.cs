/*
 * Runs the LP06 board test pass on the tester and writes each result back into the form's grid.
 * Parametry takes the rows to test, opens the tester, decides once whether a battery is present
 * and whether the board hardware version is 3 or higher, then sends each unmeasured parameter name
 * to a measurement method. It closes the tester in a finally block. Each measurement method sets
 * the source with ZNastav, routes signals with MUXNastav, DMUXNastav and BINNastav, waits for
 * settling, reads or averages, and stores results with frm.Uloz_do_table, often under several
 * parameter names at once. The battery flag and the hardware flag are shared fields set before the
 * loop and read by the methods. DatCasInic, Uspor_mod_DS2756 and UBAT also exchange frames with
 * the DS2756 through SProved and check what it returns.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using GenDB;
using System.Net.NetworkInformation;
using System.Data;
using Tester;
using EEPROM;
using System.IO.Ports;
using System.Management;

namespace Testovani
{
    internal static partial class Testy
    {
        #region Nastaveni parametru pro testovani den/noc omezovace LP06
        public static partial class d_omezovace_LP06
        {
            /// <summary>
            /// Runs the whole pass for the selected grid rows. Any exception from a measurement,
            /// including the battery-state checks in the switch, leaves the loop at once, so no
            /// later row is measured in that run. The finally block still closes the tester.
            /// </summary>
            public static void Parametry()
            {
                // The grid's data source must be a DataTable. Any other source makes this cast
                // throw before the try block, so the tester is neither opened nor closed in that
                // case.
                DataTable table = (DataTable)frm.grid.DataSource;
                
                // Everything from the row filter on sits inside try. The early return for an empty
                // selection and a failure inside Tester_Open itself therefore both still pass
                // through Tester_Close.
                try
                {
                    //---------------------------------------------------------
                    // Omezení testovaných položek dle stisknutých tlačítek.
                    //--------------------------------------------------------- 
                    DataRow[] rows = table.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With the TESTUJ column visible, only rows whose TESTUJ equals 1 are taken;
                    // when it is hidden, the empty filter selects every row. Select returns an
                    // empty array when nothing matches, so the Length test is what ends the run
                    // when nothing is selected.
                    if (rows == null || rows.Length.Equals(0)) return;

                    //--------------------------------------------------------
                    //  Tester_Open
                    //--------------------------------------------------------
                    Tester_Open("PPZ200",10);

                    //--------------------------------------------------------
                    // Zjištění jestli je na DPS vložena baterka.
                    //--------------------------------------------------------
                    test_s_baterkou = JeBaterka();

                    //--------------------------------------------------------
                    // Zjištění verze HW DPS
                    //--------------------------------------------------------
                    ver_hw_3 = (HeliosVER_DPS() >= 3);

                    //--------------------------------------------------------
                    // Bez baterky se repase odškrtne.
                    //--------------------------------------------------------
                    CheckBox repase = (CheckBox)frm.FindControl("Repase");
                    // test_s_baterkou and ver_hw_3 are set just above and stay fixed for the rest
                    // of the loop. Without a battery the repair checkbox is cleared here, and
                    // DatCasInic also demands a battery before it counts a repair, so both places
                    // must change together if that rule changes. A missing control, where
                    // FindControl returns null, is skipped.
                    if (repase != null && !test_s_baterkou)
                        repase.Checked = false;

                    //----------------------------------------------
                    // Nulovani tesetru
                    //----------------------------------------------
                    NulujTester(0);

                    //--------------------------------------------------------
                    // Vyhledat z GRIDu jednotlive položky, které se mají
                    // ověřovat. Pro každou položku je nutné spustit fci UKOL.
                    //--------------------------------------------------------
                    foreach (DataRow dr in rows)
                    {
                        // Rows are visited in grid order, and the PARAMETR text chooses the
                        // method. One method usually stores values for a whole group of names;
                        // UJ6, for example, fills eight. The Namereno test below is what stops the
                        // later rows of a group from repeating the measurement once their value is
                        // present. A name that matches no case is passed over without error.
                        string param = dr["PARAMETR"].ToString();

                        //----------------------------------------------
                        // Pokud je hodnota už naměřená v gridu,
                        // potom ji nezjiskávat znovu.
                        //----------------------------------------------
                        if (string.IsNullOrEmpty(param))
                            continue;
                        else if (!string.IsNullOrEmpty(Namereno(param)))
                            continue;

                        //--------------------------------------------------------
                        // zabliká odměřovanou položkou v gridu
                        //--------------------------------------------------------
                        frm.Blikej_gridem(param);

                        //--------------------------------------------------------
                        //	Zvolit metodu testu dle zadaneho parametru				
                        //--------------------------------------------------------
                        switch (param)
                        {
                            //--------------------------------------------------------
                            // Tester_identif
                            //--------------------------------------------------------
                            case "POLE":
                            // These three names share one identification call; whichever of them
                            // comes first in the selection runs it.
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;

                            //----------------------------------------------------------
                            // VER_DPS
                            //----------------------------------------------------------
                            case "VER_DPS":
                                // VER_DPS, the identification call and the DatCasInic group run
                                // whatever the battery flag is. Only the measurement cases below
                                // test it.
                                VER_DPS();
                                break;

                            //-------------------------------------------------------
                            // Zápis data a času inicializace, typu baterií a repase.
                            //-------------------------------------------------------
                            case "DatCasInic":
                            // One DatCasInic call writes the record to the DS2756 and then stores
                            // DatCasInic, BAT_TYP and, when the Repase control exists, Repase in
                            // the grid, so a single call covers all three names. It throws unless
                            // Hodnota("BAT_TYP") returns text that parses as a byte.
                            case "BAT_TYP":
                            case "Repase":
                                DatCasInic();
                                break;

                            //--------------------------------------------------------
                            // Měření s baterkou nebo bez
                            //--------------------------------------------------------
                            case "IKL":
                                // From IKL through IZ20 every case throws when a battery is
                                // present. From UBAT_B on every case throws when none is present.
                                // A run with a given board state can therefore finish only one of
                                // the two sets, and the first mismatched row ends the run.
                                if (test_s_baterkou)
                                    throw new Exception("Nelze měřit s bateriemi");
                                IKL();
                                break;

                            // Before measuring, IKLUM calls Uspor_mod_DS2756, which writes to and
                            // checks the DS2756. Measuring this row therefore changes the device
                            // as a side effect.
                            case "IKLUM":
                                if (test_s_baterkou)
                                    throw new Exception("Nelze měřit s bateriemi");

                                IKLUM();
                                break;

                            //--------------------------------------------------------
                            // 1W napětí na LCD
                            //--------------------------------------------------------
                            case "UJ8":
                            // All eight names lead to UJ6, which reads UJ8, UJ6_1, UJ10 and UJ6_2
                            // and derives UD1 and UD2. Each derived value is written into both its
                            // MIN and its MAX row.
                            case "UJ6_1":
                            case "UD1_MIN":
                            case "UD1_MAX":
                            case "UJ10":
                            case "UJ6_2":
                            case "UD2_MIN":
                            case "UD2_MAX":
                                if (test_s_baterkou)
                                    throw new Exception("Nelze měřit s bateriemi");

                                UJ6();
                                break;

                            //--------------------------------------------------------
                            // 1W napětí na LCD (C54 - C55)
                            //--------------------------------------------------------
                            case "dUJ1_MIN":
                            // dUJ1 computes one signed difference and writes it into both dUJ1_MIN
                            // and dUJ1_MAX.
                            case "dUJ1_MAX":
                                if (test_s_baterkou)
                                    throw new Exception("Nelze měřit s bateriemi");
                                
                                dUJ1();
                                break;

                            //--------------------------------------------------------
                            // 1W napětí na LCD
                            //--------------------------------------------------------
                            case "UJ1OFF":
                            // One UJ1_11_7 call produces all six OFF and ON readings from a single
                            // supply sweep, first stepped down and then raised.
                            case "UJ11OFF":
                            case "UJ7OFF":
                            case "UJ1ON":
                            case "UJ11ON":
                            case "UJ7ON":
                                if (test_s_baterkou)
                                    throw new Exception("Nelze měřit s bateriemi");

                                UJ1_11_7();
                                break;

                            //--------------------------------------------------------
                            // 1W převodní konstanta RGB2
                            //--------------------------------------------------------
                            case "RGB2-C6_MIN":
                            // Both names share one RGB2_C6 call that fills both rows.
                            case "RGB2-C6_MAX":
                                if (test_s_baterkou)
                                    throw new Exception("Nelze měřit s bateriemi");

                                // On hardware version 3 and above, RGB2_C6 is not called and
                                // nothing is stored for these two names. The battery check above
                                // still applies first and can throw even then.
                                if (!ver_hw_3) RGB2_C6();
                                break;

                            //--------------------------------------------------------
                            // 1W převodní konstanta RGB1
                            //--------------------------------------------------------
                            case "RGB1-C6_MIN":
                            case "RGB1-C6_MAX":
                                if (test_s_baterkou)
                                    throw new Exception("Nelze měřit s bateriemi");

                                RGB1_C6();
                                break;

                            //--------------------------------------------------------
                            // Rezistor ROM
                            //--------------------------------------------------------
                            case "ROM_MIN":
                            // ROM keeps the sign of its ratio, unlike RGB1_C6 and RGB2_C6, which
                            // store its magnitude.
                            case "ROM_MAX":
                                if (test_s_baterkou)
                                    throw new Exception("Nelze měřit s bateriemi");

                                ROM();
                                break;

                            //--------------------------------------------------------
                            // Napětí baterie UBAT (3,7)
                            //--------------------------------------------------------
                            case "UBAT_MIN":
                            // UBAT corrects the supply towards 3.7, reads the battery voltage back
                            // from the DS2756 rather than from the tester, and stores it under
                            // both names.
                            case "UBAT_MAX":
                                if (test_s_baterkou)
                                    throw new Exception("Nelze měřit s bateriemi");

                                UBAT();
                                break;

                            //--------------------------------------------------------
                            // Jiskření
                            //--------------------------------------------------------
                            case "IZ20_1W_ETAL":
                            // IZ20 is the last case that requires the battery to be absent.
                            case "IZ20_1W_MIN":
                            case "IZ20_1W_MAX":
                                if (test_s_baterkou)
                                    throw new Exception("Nelze měřit s bateriemi");

                                IZ20();
                                break;

                            //--------------------------------------------------------
                            // Napětí baterie UBAT_B
                            //--------------------------------------------------------
                            case "UBAT_B_MIN":
                            case "UBAT_B_MAX":
                                // From here on, each case needs the battery that the cases above
                                // forbid.
                                if (!test_s_baterkou)
                                    throw new Exception("Nelze měřit bez baterií");

                                UBAT_B();
                                break;

                            //--------------------------------------------------------
                            // 1W napětí UGB2
                            //--------------------------------------------------------
                            case "UGB2":
                            case "IGB2-C6_MIN":
                            case "IGB2-C6_MAX":
                                if (!test_s_baterkou)
                                    throw new Exception("Nelze měřit bez baterií");

                                UGB2_IGB2_C6();
                                break;

                            //--------------------------------------------------------
                            // 1W napětí UGB1
                            //--------------------------------------------------------
                            case "UGB1":
                            case "IGB1-C6_MIN":
                            case "IGB1-C6_MAX":
                                if (!test_s_baterkou)
                                    throw new Exception("Nelze měřit bez baterií");

                                UGB1_IGB1_C6();
                                break;

                            //--------------------------------------------------------
                            // 1W výstupní zkratové proudy
                            //--------------------------------------------------------
                            case "IZKRAT_MIN":
                            case "IZKRAT_MAX":
                            case "UC6":
                                if (!test_s_baterkou)
                                    throw new Exception("Nelze měřit bez baterií");

                                IZKRAT_UC6();
                                break;
                        }
                    }
                }
                finally
                {
                    // Runs on normal completion, on the early return for an empty selection and
                    // after any exception, including one thrown by Tester_Open.
                    Tester_Close();
                }
            }

            /// <summary>
            /// Zjištění jestli je na přípravku vložena baterka
            /// </summary>
            private static bool JeBaterka()
            {
                // Routes with MUX2 at C, MUX6 at E and DMUX2 at 2, takes one reading and treats
                // anything above 2 as a battery. A reading of 3.6 returns true, 0.1 returns false,
                // and exactly 2 also returns false. No ZNastav or BINNastav call is made here, and
                // Parametry calls this before NulujTester(0).
                double napeti = 0;

                //----------------------------------------------
                // Baterka ("UBAT")
                //----------------------------------------------
                MUXNastav(
                    MUX0.F,
                    MUX1.F,
                    MUX2.C,
                    MUX3.F,
                    MUX4.F,
                    MUX5.F,
                    MUX6.E,
                    MUX7.F);

                DMUXNastav(
                    0,
                    0,
                    2,
                    0,
                    0,
                    0,
                    0,
                    0);

                // This is the same measuring setting, E_I_2k, that UJ6, dUJ1, UJ1_11_7, RGB1_C6,
                // RGB2_C6, ROM and UBAT use for their readings.
                MNastav(MERVST.E_I_2k, 0);
                // A single MCti reading decides the result, not a CtiPrumer average, so one sample
                // near 2 settles which half of the parameter set can run.
                MCti(out napeti);

                return (napeti > 2);
            }

            /// <summary>
            /// Zápis data a času inicializace, typu baterií a počtu repasí do DS2756.
            /// </summary>
            private static void DatCasInic()
            {
                string param = "DatCasInic";
                // wdsData is the record that is read from the device, updated and written.
                // wdsChceData receives the readback after the write. The two are compared with
                // IsEqual before the timestamp goes into the grid.
                WRITE_DS2756_EEPROM_1 wdsData = new WRITE_DS2756_EEPROM_1();
                WRITE_DS2756_EEPROM_1 wdsChceData = new WRITE_DS2756_EEPROM_1();

                ushort[] vr;
                // This frame buffer holds three header bytes followed by the serialized record,
                // which Serialize places at offset 3. The same array is reused for every shorter
                // frame below. The count given to SProved matches the bytes filled in: 4 when
                // hex[3] carries data, 5 when hex[4] does too, and hex.Length for the whole
                // record.
                byte[] hex = new byte[3 + wdsData.StructSize];
                byte[] B;

                // Records only whether the Repase control exists. Whether it is checked is read
                // later, when the repair count is decided.
                bool je_repase_check = (frm.FindControl("Repase") != null);

                //----------------------------------------------
                // Nastavení proudového a napěťového zdroje.
                //----------------------------------------------
                ZNastav(3.7, 0);

                //--------------------------------------------------------
                // Komunikace s baterií přes 1-Wire sběrnici                        
                //--------------------------------------------------------
                BINNastav(32);

                // This MUX and DMUX set (MUX2 and MUX3 at G, MUX4 at B, DMUX 7, 7 and 4) is
                // repeated in Uspor_mod_DS2756 and IKL, and in UBAT with MUX6 at E. Every DS2756
                // frame in this file is sent under it.
                MUXNastav(
                    MUX0.F,
                    MUX1.F,
                    MUX2.G,		//(R54 - logika)
                    MUX3.G,		//(R53 - logika)
                    MUX4.B,
                    MUX5.F,
                    MUX6.F,
                    MUX7.F);

                DMUXNastav(
                    0,
                    0,
                    7,  //C106
                    7,  //C107
                    4,  //R57
                    0,
                    0,
                    0);

                //----------------------------------------------
                // Vynulování proudového registru v DS2756.
                //----------------------------------------------
                hex[0] = 0xCC;
                // hex[0] keeps the value set above for every frame in this method, while hex[1]
                // and hex[2] change from frame to frame. This first four-byte frame carries 0 in
                // hex[3], and the 100 ms wait after it comes before the current is read.
                hex[1] = 0x6C;
                hex[2] = 0x33;
                hex[3] = 0;

                SProved(SFUNKCE.ID03n_citVys, 0x04, 0x00, hex, out B);
                wait.ms(100);

                //----------------------------------------------
                // Čtení proudu z DS2756
                //----------------------------------------------  
                SProved(new ushort[] { 0x03, 0x031A, 0xCC69, 0x00 }, out vr);
                // vr[9] of the reply is the word Curr_decodeDS2756 turns into current, with a
                // factor of 1.0. UBAT sends the same request and decodes vr[8] as voltage instead.
                double proudDS2756 = Curr_decodeDS2756(vr[9], 1.0);

                //----------------------------------------------
                // Pokus o vyrovnání proudu v DS2756.
                //----------------------------------------------
                hex[1] = 0x6C;
                hex[2] = 0x33;
                // The current becomes a correction byte in steps of 0.015625 (1/64), with the
                // ceiling taken before negation. For example, 0.05 gives 3.2, ceiling 4, then -4,
                // which the unchecked byte cast stores as 252. A current of -0.05 gives
                // ceiling(-3.2) = -3, negated to 3, so positive and negative currents round
                // differently.
                hex[3] = (byte)(int)(Math.Ceiling(proudDS2756 / 0.015625) * -1);
                SProved(SFUNKCE.ID03n_citVys, 0x04, 0x00, hex, out B);

                //----------------------------------------------
                // Zápis a čtení adresy 07.
                //----------------------------------------------
                hex[1] = 0x6C;
                // This writes 0x7C with a four-byte frame. The 0x69 frame that follows asks for a
                // 0x14-byte reply, and that reply's B[4] is the byte checked below.
                hex[2] = 0x07;
                hex[3] = 0x7C;
                SProved(SFUNKCE.ID03n_citVys, 0x04, 0x00, hex, out B);

                hex[1] = 0x69;
                hex[2] = 0x07;
                SProved(SFUNKCE.ID03n_citVys, 0x03, 0x14, hex, out B);

                // Requires the top two bits of B[4] to be 01, a value from 0x40 to 0x7F. A
                // readback of 0x7C gives 0x7C >> 6 = 1 and passes; 0x3C gives 0 and 0xFC gives 3,
                // and both throw before any record data is written.
                if ((B[4] >> 6) != 0x01)
                    throw new Exception("fce DatCasInic (LOCK!=1)");

                //----------------------------------------------
                // Zápis do adresy 10H
                //----------------------------------------------
                hex[1] = 0x6c;
                hex[2] = 0x10;
                hex[3] = 0x00;
                hex[4] = 0x00;
                // Both hex[3] and hex[4] are zero here, which is why this frame's count is 0x05
                // rather than 0x04.
                SProved(SFUNKCE.ID03n_citVys, 0x05, 0x00, hex, out B);

                //--------------------------------------------------------
                // Čtení data a času inicializace                    
                //--------------------------------------------------------
                hex[1] = 0x69;
                hex[2] = 0x20;
                SProved(SFUNKCE.ID03n_citVys, 0x03, 0x14, hex, out B);
                // The stored record is read from address 0x20 and deserialized from reply offset
                // 4. Fields not assigned below therefore keep the values already on the device,
                // and PocetRepasi is incremented from that stored value.
                wdsData.Deserialize(B, 4);

                // Convert.ToUInt32 throws when the serial-number box is empty, not numeric or
                // outside the uint range. That happens after the correction and address-07 frames
                // but before the record itself is written.
                wdsData.VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
                // Stores the full version number, the same value that Parametry compares against 3
                // to set ver_hw_3.
                wdsData.VerzeHW = HeliosVER_DPS();

                // Aktuální čas a datum
                wdsData.DatCasInic = DB.GetServerDateTime(DB.Con);

                // Zjištění a uložení vybraného BAT_TYP
                if (!byte.TryParse(Hodnota("BAT_TYP"), out wdsData.StopMod))
                    throw new Exception("Hodnota parametru BAT_TYP nenalezena");

                // vynulování bajtu pro spotřebu proudu u DPS 
                wdsData.Spotreba = 0;

                // Test zda je zaškrtnutá repase
                if (!(je_repase_check && test_s_baterkou) || !((CheckBox)frm.FindControl("Repase")).Checked)
                {
                    // The repair count is set to 0 unless the Repase control exists, a battery is
                    // present and the box is checked. Only then is the count read from the device
                    // incremented, so 2 becomes 3. The || and && short-circuit, so the cast of
                    // FindControl's result runs only when the control exists.
                    wdsData.PocetRepasi = 0;
                }
                else
                    wdsData.PocetRepasi++;

                //----------------------------------------------
                // Zápis a čtení adresy 07.
                //----------------------------------------------
                hex[1] = 0x6c;
                // The address-07 write and the two-bit lock check are repeated immediately before
                // the record write, with the same 0x7C value and the same test.
                hex[2] = 0x07;
                hex[3] = 0x7C;
                SProved(SFUNKCE.ID03n_citVys, 0x04, 0x00, hex, out B);
                hex[1] = 0x69;
                hex[2] = 0x07;
                SProved(SFUNKCE.ID03n_citVys, 0x03, 0x14, hex, out B);

                if ((B[4] >> 6) != 0x01)
                    throw new Exception("fce DatCasInic (LOCK!=1)");

                //----------------------------------------------
                // Zápis dat do paměti.
                //----------------------------------------------
                hex[1] = 0x6c;
                hex[2] = 0x20;
                // Serialize fills hex from index 3 and overwrites whatever the earlier short
                // frames left there. The whole array, header bytes included, is then sent.
                wdsData.Serialize(hex, 3);

                SProved(SFUNKCE.ID03n_citVys, hex.Length, 0x00, hex, out B);

                // A three-byte 0x48 frame at address 0x20 follows the record write.
                // Uspor_mod_DS2756 uses the same 0x48 frame after its own register write.
                hex[1] = 0x48;
                hex[2] = 0x20;
                SProved(SFUNKCE.ID03n_citVys, 0x03, 0x00, hex, out B);

                //----------------------------------------------
                // Bez baterky vypnutí a opětovné zapnutí zdroje.
                //----------------------------------------------
                if (!test_s_baterkou)
                {
                    // Without a battery, the source is switched off for 500 ms and back to 3.7,
                    // with 100 ms to settle before the current is read again. With a battery this
                    // cycle is skipped.
                    ZNastav(0, 0);
                    wait.ms(500);
                    ZNastav(3.7, 0);
                    wait.ms(100);
                }

                //--------------------------------------------
                // Odečtení proudu 
                //--------------------------------------------
                SProved(new ushort[] { 0x03, 0x031A, 0xCC69, 0x1000 }, out vr);
                // This request differs from the first current read only in its last word, 0x1000
                // instead of 0x00. The current again comes from vr[9].
                proudDS2756 = Curr_decodeDS2756(vr[9], 1.0);
                double ampery = Math.Abs(proudDS2756);
                // The magnitude is rounded to three decimals by formatting and parsing, so
                // anything below 0.0005 counts as zero: 0.0004 passes, while 0.0006 becomes 0.001
                // and throws. Both the formatting and the parsing use the current culture, so the
                // round trip also holds where the decimal separator is a comma.
                ampery = Convert.ToDouble(ampery.ToString("0.000"));

                // Fce zastaví a ohlásí pokud proud není 0
                if (!ampery.Equals(0))
                    throw new Exception("Nepodařilo se vynulovat proud. reg. v 1Wire(proudDS2756=" + proudDS2756.ToString("0.000") + ", a má být 0,000A)");

                //--------------------------------------------------------
                // Čtení zapsaných dat z DS2756.
                //--------------------------------------------------------                  
                hex[1] = 0x69;
                hex[2] = 0x20;
                SProved(SFUNKCE.ID03n_citVys, 0x03, 0x14, hex, out B);
                // The readback is compared with the written record through IsEqual. On a mismatch
                // the DatCasInic cell is written empty, while BAT_TYP and Repase below are still
                // written from the readback.
                wdsChceData.Deserialize(B, 4);

                //--------------------------------------------------------
                // Ověření zapsaných dat                    
                //--------------------------------------------------------
                string hodnota = string.Empty;

                // Píše se do gridu pouze když je zapsaní OK
                if (wdsData.IsEqual(wdsChceData))
                    hodnota = wdsChceData.DatCasInic.ToString();

                // Zápis do GRIDu     
                frm.Uloz_do_table(param, hodnota);

                // Zápis do Gridu StopMod a Repase.
                frm.Uloz_do_table("BAT_TYP", wdsChceData.StopMod.ToString());
                // Repase is written only when the control exists, matching the check stored at the
                // start of the method.
                if (je_repase_check)
                    frm.Uloz_do_table("Repase", wdsChceData.PocetRepasi.ToString());
            }

            /// <summary>
            /// Nastavení úsporného módu DS2756
            /// </summary>
            private static void Uspor_mod_DS2756()
            {
                // Only hex[0] to hex[3] of this buffer are ever filled or sent here.
                byte[] hex = new byte[19];
                byte[] B;

                hex[0] = 0xcc;

                // Nastaveni parametru
                BINNastav(32);

                // Uses the same source level, binary outputs and 1-Wire routing as DatCasInic.
                // IKLUM relies on this method to finish its checks before it reroutes the tester.
                ZNastav(3.7, 0);

                // Nastavení multiplexoru
                MUXNastav(
                    MUX0.F,
                    MUX1.F,
                    MUX2.G,		//(R54 - logika)
                    MUX3.G,		//(R53 - logika)
                    MUX4.B,
                    MUX5.F,
                    MUX6.F,
                    MUX7.F);

                DMUXNastav(
                    0,
                    0,
                    7,  //C106
                    7,  //C107
                    4,  //R57
                    0,
                    0,
                    0);

                // Zápis a čtení adresy 07
                hex[1] = 0x6c;
                hex[2] = 0x07;
                hex[3] = 0x7C;
                SProved(SFUNKCE.ID03n_citVys, 0x04, 0x00, hex, out B);

                hex[1] = 0x69;
                hex[2] = 0x07;
                SProved(SFUNKCE.ID03n_citVys, 0x03, 0x14, hex, out B);

                // This is the same 01 test on the top two bits of B[4] as in DatCasInic, after
                // writing 0x7C to address 07 again.
                if ((B[4] >> 6) != 0x01)
                    throw new Exception("fce Uspor_mod_DS2756(LOCK!=1)");

                //----------------------------------------------
                // Zápis do Spec Funk. Registru 31H.
                //----------------------------------------------
                hex[1] = 0x6c;
                hex[2] = 0x31;    //Adresa Spec. Funk.Registru 31H
                // Writes 0x20 to register 0x31 in a four-byte frame. Three-byte frames with 0x48
                // and then 0xB8 for the same address follow before the readback.
                hex[3] = 0x20; //Data
                SProved(SFUNKCE.ID03n_citVys, 0x04, 0x00, hex, out B);

                hex[1] = 0x48;
                hex[2] = 0x31;    //Adresa Spec. Funk.Registru 31H
                SProved(SFUNKCE.ID03n_citVys, 0x03, 0x00, hex, out B);

                hex[1] = 0xB8;
                hex[2] = 0x31;    //Adresa Spec. Funk.Registru 31H
                SProved(SFUNKCE.ID03n_citVys, 0x03, 0x00, hex, out B);

                hex[1] = 0x69;
                hex[2] = 0x31;    //Adresa Spec. Funk.Registru 31H
                // The check below needs B[4] >> 5 to equal 1, so the readback must lie between
                // 0x20 and 0x3F. The written 0x20 itself satisfies it, while 0x60 gives 3 and
                // throws.
                SProved(SFUNKCE.ID03n_citVys, 0x03, 0x14, hex, out B);

                // Kontrola
                if ((B[4] >> 5) != 0x01) //PMOD=1
                    throw new Exception("fce Uspor_mod_DS2756(PMOD!=1)");
            }

            /// <summary>
            /// Zjištění celkového klidového proudu
            /// </summary>
            private static void IKL()
            {
                // Measures quiescent current with the binary outputs at 32 and the 1-Wire routing
                // in place, using the M_I_4k7 setting, and allows 100 ms before the helper call.
                string param = "IKL";
                double proud = 0;

                // Nastavení propojek.
                BINNastav(32);

                ZNastav(3.7, 0);
                MUXNastav(
                    MUX0.F,
                    MUX1.F,
                    MUX2.G,		//(R54 - logika)
                    MUX3.G,		//(R53 - logika)
                    MUX4.B,
                    MUX5.F,
                    MUX6.F,
                    MUX7.F);

                DMUXNastav(
                    0,
                    0,
                    7,  //C106
                    7,  //C107
                    4,  //R57
                    0,
                    0,
                    0);

                MNastav(MERVST.M_I_4k7, 0);
                wait.ms(100);

                // IKLUM calls the same helper with 0.5 and 10000 in place of 50 and 5000, with the
                // remaining arguments equal. The value left in proud is stored in the IKL row.
                CekejNaIntervalPrumer(param, out proud, 50, 3, 200, 5000, 1000);

                frm.Uloz_do_table(param, proud.ToString(), 3);
            }

            /// <summary>
            /// Zjištění celkového klidového proudu v úsporném módu
            /// </summary>
            private static void IKLUM()
            {
                string param = "IKLUM";
                double proud = 0;

                // Uspor_mod_DS2756 must come first because it needs the 1-Wire routing. The MUX
                // and DMUX calls below then remove that routing, setting every MUX to F and every
                // DMUX to 0.
                Uspor_mod_DS2756();
                ZNastav(3.7, 0);

                wait.ms(100);

                // Nastavení propojek
                MUXNastav(
                    MUX0.F,
                    MUX1.F,
                    MUX2.F,
                    MUX3.F,
                    MUX4.F,
                    MUX5.F,
                    MUX6.F,
                    MUX7.F);

                DMUXNastav(
                    0,
                    0,
                    0,
                    0,
                    0,
                    0,
                    0,
                    0);

                // Unlike IKL, the binary outputs are set after the routing, and no wait follows
                // MNastav. The only explicit wait is the 100 ms above, taken before the routing
                // changed.
                BINNastav(32);

                MNastav(MERVST.M_I_4k7, 0);

                CekejNaIntervalPrumer(param, out proud, 0.5, 3, 200, 10000, 1000);

                frm.Uloz_do_table(param, proud.ToString(), 3);
            }

            #region  1W napětí na LCD

            /// <summary>
            /// Metoda pro změření napětí UJ8, UJ6, UJ10 a jejich rozdílů UD1, UD2.
            /// </summary>
            private static void UJ6()
            {
                // param starts as UJ8 and is reassigned before each stored value. The order of
                // assignments and Uloz_do_table calls is what pairs each reading with its row.
                string param = "UJ8";

                double UJ8 = 0;
                double UJ6_1 = 0;
                double UJ6_2 = 0;
                double UJ10 = 0;

                ZNastav(3.7, 0);

                // Nastavení MUX a DMUX
                MUXNastav(
                    MUX0.F,
                    MUX1.F,
                    MUX2.C,
                    MUX3.F,
                    MUX4.F,
                    MUX5.F,
                    MUX6.E,
                    MUX7.F);

                DMUXNastav(
                    0,
                    0,
                    1,
                    0,
                    0,
                    0,
                    0,
                    0);

                // Komunikace s 1W
                BINNastav(32);

                // Mereni
                MNastav(MERVST.E_I_2k, 0);
                // 200 ms of settling, then CtiPrumer averages with (200, 1000), the arguments used
                // for every reading in UJ6.
                wait.ms(200);

                CtiPrumer(out UJ8, 200, 1000);

                frm.Uloz_do_table(param,UJ8.ToString(),3);
                
                // Nastavení MUX a DMUX
                param = "UJ6_1";

                MUXNastav(
                    MUX0.F,
                    MUX1.F,
                    MUX2.F,
                    MUX3.C,
                    MUX4.F,
                    MUX5.F,
                    MUX6.E,
                    MUX7.F);

                DMUXNastav(
                    0,
                    0,
                    0,
                    0,
                    0,
                    0,
                    0,
                    0);

                wait.ms(200);

                CtiPrumer(out UJ6_1, 200, 1000);

                frm.Uloz_do_table(param, UJ6_1.ToString(), 3);

                //----------------------------------------------------------------
                // Zápis rozdílu UJ8 - UJ6.
                //----------------------------------------------------------------
                param = "UD1_MIN";

                // Example: UJ8 = 3.10 and UJ6_1 = 2.95 give UD1 = 0.15. Math.Abs makes the order
                // of the two readings irrelevant, and the same number goes into UD1_MIN and
                // UD1_MAX.
                double UD1 = Math.Abs(UJ8 - UJ6_1);
                frm.Uloz_do_table(param, UD1.ToString(), 3);
                frm.Uloz_do_table("UD1_MAX", UD1.ToString(), 3);

                //----------------------------------------------------------
                // BIN = 0x00 (vypnutí LCD)
                //----------------------------------------------------------
                BINNastav(0);
                // The second pair is measured with the binary outputs at 0 and the source at 0.
                // The method ends in this state, and the shown measurement methods set the source
                // again at their start.
                ZNastav(0, 0);

                // Nastavení MUX a DMUX                
                param = "UJ10";

                // For UJ10, MUX4 moves to B and the DMUX entries marked C106 and R57 are added.
                // UJ6_2 below keeps only the R57 entry.
                MUXNastav(
                    MUX0.F,
                    MUX1.F,
                    MUX2.C,
                    MUX3.F,
                    MUX4.B,
                    MUX5.F,
                    MUX6.E,
                    MUX7.F);

                DMUXNastav(
                    0,
                    0,
                    7,	//C106
                    0,
                    4,   //R57
                    0,
                    0,
                    0);

                wait.ms(200);

                CtiPrumer(out UJ10, 200, 1000);

                frm.Uloz_do_table(param, UJ10.ToString(), 3);
                
                // Nastavení MUX a DMUX                
                param = "UJ6_2";

                MUXNastav(
                    MUX0.F,
                    MUX1.F,
                    MUX2.F,
                    MUX3.C,
                    MUX4.B,
                    MUX5.F,
                    MUX6.E,
                    MUX7.F);

                DMUXNastav(
                    0,
                    0,
                    0,
                    0,
                    4,	//R57
                    0,
                    0,
                    0);

                wait.ms(200);

                CtiPrumer(out UJ6_2, 200, 1000);

                frm.Uloz_do_table(param, UJ6_2.ToString(), 3);

                //----------------------------------------------------------------
                // Vypočítání rozdílu UJ10 - UJ6
                //----------------------------------------------------------------
                param = "UD2_MIN";

                // Same rule as UD1: the magnitude of UJ10 minus UJ6_2 goes into both UD2 rows.
                double UD2 = Math.Abs(UJ10 - UJ6_2);
                frm.Uloz_do_table(param, UD2.ToString(), 3);
                frm.Uloz_do_table("UD2_MAX", UD2.ToString(), 3);
            }            
            
            #endregion

            /// <summary>
            /// Rozdíl napětí dUJ1 před a po přepnutí binárních výstupů.
            /// </summary>
            private static void dUJ1()
            {
                // Measures how far UJ1 moves when the binary outputs change from 32 to 33 while
                // the supply is held near 3.7.
                string param = "dUJ1_MIN";

                double rozdil;
                double UJ1_pred = 0;
                double U_kal = 0;
                double UJ1_po = 0;
                double U_bat = 0;
                double napeti = 0;

                ZNastav(3.7, 0);

                // Nastavení MUX a DMUX
                MUXNastav(
                    MUX0.F,
                    MUX1.F,
                    MUX2.C,
                    MUX3.F,
                    MUX4.F,
                    MUX5.F,
                    MUX6.E,
                    MUX7.F);

                DMUXNastav(
                    0,
                    0,
                    1,
                    0,
                    0,
                    0,
                    0,
                    0);

                BINNastav(32);

                MNastav(MERVST.E_I_2k, 0);
                wait.ms(300);

                //----------------------------------------------------------------
                // Kalibrace napájecího napětí na 3,7V
                //----------------------------------------------------------------
                CtiPrumer(out U_kal, 100, 500);
                // KalibraceU derives a new source setting from the target 3.7 and the averaged
                // reading U_kal. That setting, kept in napeti, is the base for the corrections
                // below.
                napeti = KalibraceU(3.7, U_kal, 1);
                ZNastav(napeti, 0);

                //----------------------------------------------------------------
                // Napětí UJ1 před přepnutím
                //----------------------------------------------------------------
                DMUXNastav(
                    0,
                    0,
                    3,
                    0,
                    0,
                    0,
                    0,
                    0);

                wait.ms(300);
                // DMUX2 at 3 gives the UJ1 reading and DMUX2 at 2 the supply reading used for
                // correction. Switching between them is the only routing change in this method.
                CtiPrumer(out UJ1_pred, 100, 500);

                //----------------------------------------------------------------
                // Přepnutí a dorovnání napájecího napětí na 3,7V
                //----------------------------------------------------------------
                BINNastav(33);

                DMUXNastav(
                    0,
                    0,
                    2,
                    0,
                    0,
                    0,
                    0,
                    0);

                wait.ms(300);
                CtiPrumer(out U_bat, 100, 500);
                // There are two correction passes, each adding the shortfall 3.7 minus U_bat to
                // the current setting. For example, a setting of 3.75 with U_bat = 3.66 becomes
                // 3.79. The second pass, after another 300 ms, trims what the first left.
                napeti = 3.7 - U_bat + napeti;
                ZNastav(napeti, 0);

                wait.ms(300);
                CtiPrumer(out U_bat, 100, 500);
                napeti = 3.7 - U_bat + napeti;
                ZNastav(napeti, 0);

                //----------------------------------------------------------------
                // Napětí UJ1 po přepnutí
                //----------------------------------------------------------------
                DMUXNastav(
                    0,
                    0,
                    3,
                    0,
                    0,
                    0,
                    0,
                    0);

                wait.ms(300);
                CtiPrumer(out UJ1_po, 100, 500);

                // Signed difference, before minus after, unlike UD1 and UD2. A drop from 2.40 to
                // 2.25 gives 0.15, and a rise gives a negative value. The same number is stored in
                // both dUJ1 rows.
                rozdil = UJ1_pred - UJ1_po;

                frm.Uloz_do_table(param, rozdil.ToString(), 3);
                frm.Uloz_do_table("dUJ1_MAX", rozdil.ToString(), 3);
            }

            /// <summary>
            /// Zjištění UJ1_On, UJ11_On, UJ7_On, UJ1_Off, UJ11_Off, UJ7_Off.
            /// </summary>
            private static void UJ1_11_7()
            {
                string param = "UJ1OFF";

                double U1;
                double X;  // Pomocná proměnná
                double nula;               

                BINNastav(32);

                // Nastavení napětí
                ZNastav(3.7, 0);

                //---------------------------------------------------------------
                // UJ1_OFF :  
                //---------------------------------------------------------------
                MUXNastav(
                    MUX0.F,
                    MUX1.F,
                    MUX2.C,
                    MUX3.F,
                    MUX4.F,
                    MUX5.F,
                    MUX6.E,
                    MUX7.F);

                DMUXNastav(
                    0,
                    0,
                    1,
                    0,
                    0,
                    0,
                    0,
                    0);

                // Mereni
                MNastav(MERVST.E_I_2k, 0);
                wait.ms(100);

                // Stabilizace a kalibrace
                MCti(out X);
                // nula first holds a source setting of 7.4 minus one unaveraged reading: with X =
                // 3.65 the source goes to 3.75.
                nula = 7.4 - X;
                ZNastav(nula, 0);
                wait.ms(100);

                //----------------------------------------------------------------
                // Zjištění posunu napětí
                //----------------------------------------------------------------
                CtiPrumer(out X, 100, 500);
                // nula then becomes that setting minus the averaged reading taken at it. For
                // example, 3.75 with a reading of 3.70 leaves 0.05. Every later ZNastav adds nula,
                // so each target below is shifted by that same offset.
                nula = nula - X;

                DMUXNastav(
                    0,
                    0,
                    3,
                    0,
                    0,
                    0,
                    0,
                    0);

                // The supply is lowered in steps to 2.9, 2.7, 2.6, 2.55 and 2.45, each plus nula,
                // with 200 ms at each level rather than in one jump. All three OFF readings are
                // taken at the last level.
                wait.ms(200);

                //----------------------------------------------------------------
                // Postupné snižování napětí
                //----------------------------------------------------------------
                ZNastav(2.9 + nula, 0);
                wait.ms(200);
                ZNastav(2.7 + nula, 0);
                wait.ms(200);

                ZNastav(2.6 + nula, 0);
                wait.ms(200);

                ZNastav(2.55 + nula, 0);
                wait.ms(200);

                ZNastav(2.45 + nula, 0);
                wait.ms(200);

                // Zápis aktuálního napětí
                CtiPrumer(out U1, 200, 1000);
                frm.Uloz_do_table(param, U1.ToString(), 3);

                //---------------------------------------------------------------
                // UJ11_OFF
                //---------------------------------------------------------------
                param = "UJ11OFF";

                // UJ11OFF changes only the routing; the supply stays at 2.45 plus nula.
                MUXNastav(
                    MUX0.F,
                    MUX1.F,
                    MUX2.F,
                    MUX3.C,
                    MUX4.F,
                    MUX5.F,
                    MUX6.E,
                    MUX7.F);

                DMUXNastav(
                    0,
                    0,
                    0,
                    2,
                    0,
                    0,
                    0,
                    0);

                wait.ms(200);

                // Zápis aktuálního napětí
                CtiPrumer(out U1, 200, 1000);
                frm.Uloz_do_table(param, U1.ToString(), 3);

                //---------------------------------------------------------------
                // UJ7_OFF
                //---------------------------------------------------------------
                param = "UJ7OFF";

                // Only DMUX3 moves, from 2 to 1; MUX3 stays at C from the UJ11OFF step, and the
                // supply is unchanged.
                DMUXNastav(
                    0,
                    0,
                    0,
                    1,
                    0,
                    0,
                    0,
                    0);

                wait.ms(200);

                // Zápis aktuálního napětí
                CtiPrumer(out U1, 200, 1000);
                frm.Uloz_do_table(param, U1.ToString(), 3);

                //---------------------------------------------------------------
                // UJ1_ON
                //---------------------------------------------------------------
                param = "UJ1ON";

                // The ON readings reuse the three routings above after the supply is raised to 3
                // and then 3.2, each plus nula. They are therefore taken on the way up from the
                // low level, and swapping the OFF and ON blocks would reverse the sweep direction
                // for every reading.
                MUXNastav(
                    MUX0.F,
                    MUX1.F,
                    MUX2.C,
                    MUX3.F,
                    MUX4.F,
                    MUX5.F,
                    MUX6.E,
                    MUX7.F);

                DMUXNastav(
                    0,
                    0,
                    3,
                    0,
                    0,
                    0,
                    0,
                    0);

                // Nastavení vyššího napětí
                ZNastav(3 + nula, 0);
                wait.ms(100);
                ZNastav(3.2 + nula, 0);
                wait.ms(200);

                CtiPrumer(out U1, 200, 1000);
                frm.Uloz_do_table(param, U1.ToString(), 3);

                //---------------------------------------------------------------
                // UJ11_ON
                //---------------------------------------------------------------
                param = "UJ11ON";

                MUXNastav(
                    MUX0.F,
                    MUX1.F,
                    MUX2.F,
                    MUX3.C,
                    MUX4.F,
                    MUX5.F,
                    MUX6.E,
                    MUX7.F);

                DMUXNastav(
                    0,
                    0,
                    0,
                    2,
                    0,
                    0,
                    0,
                    0);

                wait.ms(200);

                CtiPrumer(out U1, 200, 1000);
                frm.Uloz_do_table(param, U1.ToString(), 3);

                //---------------------------------------------------------------
                // UJ7_ON
                //---------------------------------------------------------------
                param = "UJ7ON";

                DMUXNastav(
                    0,
                    0,
                    0,
                    1,
                    0,
                    0,
                    0,
                    0);
               
                wait.ms(200);

                CtiPrumer(out U1, 200, 1000);
                frm.Uloz_do_table(param, U1.ToString(), 3);
            }

            /// <summary>
            /// 1W převodní konstanta RGB2
            /// </summary>
            private static void RGB2_C6()
            {
                string param = "RGB2-C6_MIN";

                double UJ5 = 0;
                double X5 = 0;

                ZNastav(3.7, 0);

                MUXNastav(
                    MUX0.F,
                    MUX1.F,
                    MUX2.C,
                    MUX3.F,
                    MUX4.F,
                    MUX5.F,
                    MUX6.E,
                    MUX7.F);

                DMUXNastav(
                    0,
                    0,
                    6,
                    0,
                    0,
                    0,
                    4,
                    0);

                MNastav(MERVST.E_I_2k, 0);

                // Binary outputs 18, with DMUX2 at 6 and DMUX6 at 4, give the UJ5 reading after
                // 200 ms.
                BINNastav(18);
                wait.ms(200);

                CtiPrumer(out UJ5, 100, 1000);

                //--------------------------------------------
                // Nastavení X5
                //--------------------------------------------
                DMUXNastav(
                    0,
                    0,
                    0,
                    0,
                    0,
                    0,
                    1,
                    0);

                // The DMUX change just above leaves only DMUX6 set, at 1, and no wait comes
                // between that switch and this reading.
                CtiPrumer(out X5, 100, 1000);

                // The magnitude of 160 * X5 / UJ5: X5 = 0.5 and UJ5 = 2.0 give 40. A zero UJ5
                // gives Infinity, or NaN when X5 is also zero, rather than an exception, and that
                // text is what gets stored.
                double hodnota = Math.Abs(160 * X5 / UJ5);

                //-------------------------------------------------------------
                // Zápis do GRIDu výsledné hodnoty
                //-------------------------------------------------------------
                frm.Uloz_do_table(param, hodnota.ToString(), 3);
                frm.Uloz_do_table("RGB2-C6_MAX", hodnota.ToString(), 3);
            }

            /// <summary>
            /// 1W převodní konstanta RGB1
            /// </summary>
            private static void RGB1_C6()
            {
                string param = "RGB1-C6_MIN";               

                double U27_1 = 0;
                double I11_1 = 0;

                ZNastav(3.7, 0);

                MUXNastav(
                    MUX0.F,
                    MUX1.F,
                    MUX2.C,
                    MUX3.F,
                    MUX4.F,
                    MUX5.F,
                    MUX6.E,
                    MUX7.F);

                DMUXNastav(
                    0,
                    0,
                    6,
                    0,
                    0,
                    0,
                    4,
                    0);

                MNastav(MERVST.E_I_2k, 0);

                // Same source, routing and measuring setting as RGB2_C6, but with binary outputs
                // at 40.
                BINNastav(40);
                wait.ms(200);

                CtiPrumer(out I11_1, 100, 1000);

                DMUXNastav(
                    0,
                    0,
                    2,
                    0,
                    0,
                    0,
                    1,
                    0);

                // The first reading went to I11_1. This one, after DMUX2 = 2 and DMUX6 = 1 and
                // with no wait between, goes to U27_1.
                CtiPrumer(out U27_1, 100, 1000);

                // The magnitude of 160 * U27_1 / I11_1: U27_1 = 0.25 and I11_1 = 0.8 give 50. It
                // is stored in both rows.
                double hodnota = Math.Abs((160 * U27_1) / I11_1);

                //-----------------------------------------------
                // Zápis do GRIDu výsledné hodnoty
                //-----------------------------------------------
                frm.Uloz_do_table(param, hodnota.ToString(), 3);
                frm.Uloz_do_table("RGB1-C6_MAX", hodnota.ToString(), 3);
            }
            
            /// <summary>
            /// Odpor ROM (1W převodní konstanta odporu)
            /// </summary>
            private static void ROM()
            {
                string param = "ROM_MIN";

                double U27_1 = 0;
                double I11_1 = 0;

                ZNastav(3.7, 0);

                MUXNastav(
                    MUX0.F,
                    MUX1.F,
                    MUX2.C,
                    MUX3.F,
                    MUX4.F,
                    MUX5.F,
                    MUX6.E,
                    MUX7.F);

                DMUXNastav(
                    0,
                    0,
                    6,
                    0,
                    0,
                    0,
                    4,
                    0);

                MNastav(MERVST.E_I_2k, 0);

                //Nastavení propojek
                BINNastav(34);
                wait.ms(200);

                // Binary outputs 34 for the first reading. The MUX call after it repeats the same
                // settings; only the DMUX change (entry 2 to 3, entry 6 to 2) and a fresh 200 ms
                // wait separate the two readings.
                CtiPrumer(out I11_1, 100, 1000);

                MUXNastav(
                    MUX0.F,
                    MUX1.F,
                    MUX2.C,
                    MUX3.F,
                    MUX4.F,
                    MUX5.F,
                    MUX6.E,
                    MUX7.F);

                DMUXNastav(
                    0,
                    0,
                    3,
                    0,
                    0,
                    0,
                    2,
                    0);

                MNastav(MERVST.E_I_2k, 0);
                wait.ms(200);
                CtiPrumer(out U27_1, 100, 1000);

                // No Math.Abs here, so the sign of the ratio is kept. U27_1 = -0.3 and I11_1 = 1.2
                // give -40, which goes into both ROM rows as a negative number. A zero I11_1 gives
                // Infinity or NaN rather than an exception.
                double hodnota = 160 * U27_1 / I11_1;

                //--------------------------------------------
                // Zápis do GRIDu výsledné hodnoty
                //--------------------------------------------
                frm.Uloz_do_table(param, hodnota.ToString(), 3);
                frm.Uloz_do_table("ROM_MAX", hodnota.ToString(), 3);
            }

            /// <summary>
            /// Napětí baterie UBAT (3,7)
            /// </summary>
            private static void UBAT()
            {
                string param = "UBAT_MIN";

                double U28_1 = 0;
                double hodnota = 0;

                //----------------------------------------------
                // Dvoukvadrantový zdroj napětí a proudu.
                //----------------------------------------------
                ZNastav(3.7, 0);

                //----------------------------------------------
                // Proudový a napěťový rozsah a funkce
                //----------------------------------------------
                MNastav(MERVST.E_I_2k, 0);

                //----------------------------------------------
                // Nastavení propojek.
                //----------------------------------------------
                MUXNastav(
                    MUX0.F,
                    MUX1.F,
                    MUX2.C,
                    MUX3.F,
                    MUX4.F,
                    MUX5.F,
                    MUX6.E,
                    MUX7.F);

                DMUXNastav(
                    0,
                    0,
                    1,
                    0,
                    0,
                    0,
                    0,
                    0);

                BINNastav(32);

                wait.ms(300);

                // The supply is first read on the same routing UJ6 uses for UJ8, after 300 ms of
                // settling.
                CtiPrumer(out U28_1, 100, 500);

                // As in dUJ1, KalibraceU derives a new source setting from the target 3.7 and the
                // averaged reading. That setting stays in force while the DS2756 is read below.
                hodnota = KalibraceU(3.7, U28_1, 1);
                ZNastav(hodnota, 0);
                wait.ms(300);

                //----------------------------------------------                
                // Nastavení multiplexoru
                //----------------------------------------------
                MUXNastav(
                    MUX0.F,
                    MUX1.F,
                    MUX2.G,		//(R54 - logika)
                    MUX3.G,		//(R53 - logika)
                    MUX4.B,
                    MUX5.F,
                    MUX6.E,
                    MUX7.F);

                // This is the 1-Wire routing of DatCasInic, except that MUX6 stays at E.
                DMUXNastav(
                    0,
                    0,
                    7,  //C106
                    7,  //C107
                    4,  //R57
                    0,
                    0,
                    0);

                wait.ms(300);

                //------------------------------------------------
                // Čtení napětí z DS2756
                //------------------------------------------------
                ushort[] B = new ushort[] { 0x03, 0x031A, 0xCC69, 0x00 };
                ushort[] ushortovePole;

                // This is the same request as DatCasInic's first current read. Here reply word
                // vr[8] goes to Volts_decodeDS2756, while DatCasInic decodes vr[9] as current.
                SProved(B, out ushortovePole);
                hodnota = Volts_decodeDS2756(ushortovePole[8]);

                // The DS2756 reading is what gets stored, in both UBAT rows, not the tester's own
                // CtiPrumer value taken above.
                frm.Uloz_do_table(param, hodnota.ToString(), 3);
                frm.Uloz_do_table("UBAT_MAX", hodnota.ToString(), 3);
            }
        }
        #endregion
    }
}
