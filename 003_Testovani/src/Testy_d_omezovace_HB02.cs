using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using GenDB;
using Ciselniky;
using EEPROM;
using Tester;
using MERRAN = Tester.MERROZSAH;

namespace Testovani
{
    internal static partial class Testy
    {
        /// <summary>
        /// testy Omezovače HB02 na prípravku např. PPZ148
        /// </summary>
        public static partial class d_omezovace_HB02
        {
            #region konstanty
            //rezistor zapojený v 1Wire - HW od ver. 2
            private const double R_1Wire = 0.1; //0.1ohm
            #endregion

            /// <summary>
            /// Both flags are set once per Parametry run, before the loop, and choose which
            /// measurements are allowed.
            /// </summary>
            private static bool test_s_baterkou = false;
            private static bool ver_hw_2 = false;

            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is hidden, the empty filter selects every row.
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");

                    if (rows == null || rows.Length.Equals(0)) return;

                    // The fixture is always closed in finally, even if a measurement throws
                    // partway through the rows.
                    Tester_Open("PPZ252", 10);

                    // The battery check runs before NulujTester, so it sees the fixture as it was
                    // when opened.
                    test_s_baterkou = JeBaterka();   //tester je ve standardní konfiguraci (ne s generátorem proudu místo baterie!)
                    ver_hw_2 = HeliosVER_DPS() >= 2;

                    NulujTester(0);

                    foreach (DataRow row in rows)
                    {
                        string par = row["PARAMETR"].ToString();
                        // Rows already holding a value are skipped. One routine fills several
                        // parameters, so it runs only for the first of its group still empty.
                        if (string.IsNullOrEmpty(par) || !string.IsNullOrEmpty(Namereno(par))) continue;

                        frm.Blikej_gridem(par);

                        switch (par)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "DatCasInic":
                            case "BAT_TYP":                          
                                DatCasInic();
                                break;
                            case "IKL_MIN":
                            case "IKL_MAX":
                                // Measurements in the first group need the current generator in
                                // place of the battery; those from UBAT_B onward need the battery.
                                // A wrong setup stops the whole run with an exception.
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                IKL();
                                break;
                            case "IKLUM":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                IKLUM();
                                break;

                            case "UJ10_MIN":
                            case "UJ10_MAX":
                            case "UJ12_MIN":
                            case "UJ12_MAX":
                            case "UJ11_MIN":
                            case "UJ11_MAX":
                            case "UJ5_MIN":
                            case "UJ5_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UJ10_12_11_5();
                                break;
                            case "UJ10-5":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UJ10_5();
                                break;

                            case "R1_MIN":
                            case "R1_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                R1();
                                break;
                            case "IZKRAT_MIN": //MAX!
                            case "IZKRAT_MAX":
                            case "IZKRAT_Q1_MIN": //ETAL!
                            case "IZKRAT_Q1_MAX":
                            case "IZKRAT_Q2_MIN":  //MAX!
                            case "IZKRAT_Q2_MAX":
                            case "IZKRAT_Q3_MIN": //ETAL!
                            case "IZKRAT_Q3_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                IZKRAT_Q1_Q2_Q3();
                                break;

                            case "UBAT_MIN":
                            case "UBAT_MAX":
                            case "IZ1W10_ETAL":
                            case "IZ1W10_MIN": //MAX!
                            case "IZ1W10_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UBAT_IZ1W10();
                                break;

                            case "UJ6_MIN":   //ETAL!
                            case "UJ6_MAX":
                            case "UJ19_MIN":
                            case "UJ19_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                UJ6_19();
                                break;

                            case "UD5_MIN":    //ETAL!
                            case "UD5_MAX":
                            case "UD6_MIN":
                            case "UD6_MAX":
                                if (test_s_baterkou) throw new Exception("Nelze měřit s bateriemi");
                                // On boards below version 2 the UD5/UD6 rows stay empty rather
                                // than failing.
                                if (ver_hw_2) UD5_6();
                                break;

                            case "UBAT_B_MIN":
                            case "UBAT_B_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UBAT_B();
                                break;

                            case "UGB1_MIN":
                            case "UGB1_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UGB1();
                                break;

                            case "UGB2_MIN":
                            case "UGB2_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UGB2();
                                break;

                            case "IZ600_MIN":
                            case "IZ600_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                IZ600();
                                break;

                            case "UGB1Z_MIN":
                            case "UGB1Z_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UGB1Z();
                                break;

                            case "UGB2Z_MIN":
                            case "UGB2Z_MAX":
                                if (!test_s_baterkou) throw new Exception("Nelze měřit bez baterií");
                                UGB2Z();
                                break;
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }
            }
            #region Tester
            /// <summary>
            /// Reads VST on the UBAT path. Above 2 V counts as a battery, between -2 and 2 V as no
            /// battery, and below -2 V as reversed polarity, which throws.
            /// </summary>
            private static bool JeBaterka()
            {
                double napetiVST = 0;
                MUXNastav(MUX0.UBAT,   //UBAT
                      MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC,
                      MUX5.NC, MUX6.USB, MUX7.NC);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);        //DMUX1-4 neřešen
                MNastav(MERVST.NAPETI, (int)MERRAN.VST);
                wait.ms(200);
                MCti(out napetiVST);

                if (napetiVST < -2) throw new Exception("Záporné napětí, přepólovaný kabel");
                return napetiVST > 2;
            }
            #endregion 

            #region DatCasInic,
            /// <summary>
            /// Vymaže vše potřebné v registrech DS2756, zapíše 
            /// </summary>
            private static void DatCasInic()
            {
                string nazevveliciny = "DatCasInic";
                // par1 and par2 are written. The _cist copies are read back and compared to decide
                // whether the result is recorded.
                WRITE_DS2756_EEPROM_1 par1 = new WRITE_DS2756_EEPROM_1();
                WRITE_DS2756_EEPROM_2 par2 = new WRITE_DS2756_EEPROM_2();
                WRITE_DS2756_EEPROM_1 par1_cist = new WRITE_DS2756_EEPROM_1();
                WRITE_DS2756_EEPROM_2 par2_cist = new WRITE_DS2756_EEPROM_2();

                if (test_s_baterkou == false)
                {
                    BINNastav(16);  //PD4 - zajištění, aby nesvíticý obě LED and ZAP baterky
                }

                //nastaveni ZAS+MUX pro čítání proudu
                ZNastav(3, 0);
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.UBAT, MUX3.UBAT, MUX4.CPU_UCP1,
                      MUX5.NC, MUX6.USB, MUX7.NC);    //zapojení UBAT do ADC
                DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);

                byte[] prijimamData;  //přijímám   statusové byty

                // The buffer is sized for the command bytes plus the whole par1 image. par2 is
                // serialised into the same buffer, so it must not be larger than par1 when counted
                // from offset 3.
                byte[] odesilam = new byte[3 + par1.StructSize];
                odesilam[0] = 0xCC;     //cmd
                odesilam[1] = 0x6C;     //PROTECTION
                odesilam[2] = 0x33;     //PROTECTION = 0x33h
                odesilam[3] = 0x00;     //message (1B)

                // Only 4 bytes are sent here, so the tail of the buffer is ignored until a
                // full-length write.
                SProved(SFUNKCE._test_OWdevices, 4, 0, odesilam, out prijimamData);

                wait.ms(100);
                //Namerime skutecny proud pro kalibraci konstant v DS2756_EEPROM
                ushort[] rec_napetiproud;
                SProved(new ushort[] { 0x0003, 0x031A, 0xCC69, 0x0000 }, out rec_napetiproud);
                // The current is decoded with a resistance of 1, and that raw value is turned into
                // an offset in 0.015625 steps.
                double proud_ref = Curr_decodeDS2756(rec_napetiproud[9], 1); //proud 1W na modulu DEC0006
                // For example, 0.05 / 0.015625 = 3.2, ceiling 4, negated to -4, stored as byte
                // 0xFC. Currents beyond the byte range wrap when cast.
                int offset = (int)(System.Math.Ceiling(proud_ref / 0.015625) * (-1));

                odesilam[1] = 0x6C;     //PROTECTION
                odesilam[2] = 0x33;     //PROTECTION = 0x33h
                odesilam[3] = (byte)offset;
                SProved(SFUNKCE._test_OWdevices, 4, 0, odesilam, out prijimamData);

                odesilam[1] = 0x6C;     //OP_OK
                odesilam[2] = 0x07;     //OP_OK
                odesilam[3] = 0x7C;     //OP_OK=0x1D
                SProved(SFUNKCE._test_OWdevices, 4, 0, odesilam, out prijimamData);

                odesilam[1] = 0x69;     //Function Cmd: Read Data (F0h)
                odesilam[2] = 0x07;     //Function Parameter B1h: Memory Bank; (OP OK:0x07 Počáteční adr. ve VOLATILE MEMORY. Nechám 0x07 dokud neprojdu celou EEPROM bit EE=1 - pak zkouším)
                SProved(SFUNKCE._test_OWdevices, 3, 20, odesilam, out prijimamData);

                // The top two bits of the status byte must be exactly 01. Any other state aborts
                // before writing.
                if (!(prijimamData[4] >> 6).Equals(0x1)) throw new Exception("fce DatCasInic (LOCK!=1)");

                odesilam[1] = 0x6C;     //zápis až byte
                odesilam[2] = 0x10;
                odesilam[3] = 0;        //LockDevice=0x00
                odesilam[4] = 0;        //SetPCBTest=0h
                SProved(SFUNKCE._test_OWdevices, 5, 0, odesilam, out prijimamData);

                // Throws if the operator's serial number text is not a valid unsigned 32-bit
                // number. This happens before any EEPROM block is written.
                par1.VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
                par1.VerzeHW = HeliosVER_DPS();
                // The time stamp comes from the database server, not the local clock, so a
                // database connection is required.
                par1.DatCasInic = DB.GetServerDateTime(DB.Con);
                par1.StopMod = 0xCC;
                par1.Spotreba = 0x00;
                par1.PocetRepasi = 0;

                odesilam[1] = 0x6C;     //OP_OK
                odesilam[2] = 0x07;     //OP_OK
                odesilam[3] = 0x7C;     //OP_OK=0x1D
                SProved(SFUNKCE._test_OWdevices, 4, 0, odesilam, out prijimamData);
                odesilam[1] = 0x69;     //Function Cmd: Read Data (F0h)
                odesilam[2] = 0x07;     //Function Parameter B1h: Memory Bank; (OP OK:0x07 Počáteční adr. ve VOLATILE MEMORY. Nechám 0x07 dokud neprojdu celou EEPROM bit EE=1 - pak zkouším)
                SProved(SFUNKCE._test_OWdevices, 3, 20, odesilam, out prijimamData);

                if (!(prijimamData[4] >> 6).Equals(0x1)) throw new Exception("fce DatCasInic (LOCK!=1)");

                //vložit do par1 data, která chci do EEPROMky zapsat
                odesilam[1] = 0x6C;     //zápis až byte
                odesilam[2] = 0x20;     //DatumCasDS
                par1.Serialize(odesilam, 3);
                SProved(SFUNKCE._test_OWdevices, odesilam.Length, 0, odesilam, out prijimamData);
                // Copies the block so the following reads see the written data.
                odesilam[1] = 0x48;     //skopírování paměti EEPROM (NEvolatile) do SRAM (volatile)
                odesilam[2] = 0x20;     //DatumCas           
                SProved(SFUNKCE._test_OWdevices, 3, 0, odesilam, out prijimamData);

                // Assembly 1234 gets different capacity and self-discharge values. All other
                // assemblies use the else branch.
                if (frm.id_sestava.Equals(1234))
                {
                    par2.MaxCapacity = 9.2F;      //16630*0,573 //9540*0,573 = 5467 v konst. 16.8Ah   3AA
                    par2.SelfDischargeCurrentDaily = 27; //16630/2/12 //9540/2/12 = 397 v konst 16.3Ah   //72 pro mikrotužku
                }
                else
                {
                    par2.MaxCapacity = 16.8F;      //16630*0,573 //9540*0,573 = 5467 v konst. 16.8Ah   3AA
                    par2.SelfDischargeCurrentDaily = 52; //16630/2/12 //9540/2/12 = 397 v konst 16.3Ah   //72 pro mikrotužku
                }

                par2.batVoltageWarning = 2.2F; //4.3V je 1,44V
                par2.batVoltageError = 2.0F;

                //odeslat write EEPROM paměti DS2756 (par1)
                odesilam[1] = 0x6C;     //OP_OK
                odesilam[2] = 0x07;     //OP_OK
                odesilam[3] = 0x7C;     //OP_OK=0x1D
                SProved(SFUNKCE._test_OWdevices, 4, 0, odesilam, out prijimamData);
                odesilam[1] = 0x69;     //Function Cmd: Read Data (F0h)
                odesilam[2] = 0x07;     //Function Parameter B1h: Memory Bank; (OP OK:0x07 Počáteční adr. ve VOLATILE MEMORY. Nechám 0x07 dokud neprojdu celou EEPROM bit EE=1 - pak zkouším)
                SProved(SFUNKCE._test_OWdevices, 3, 20, odesilam, out prijimamData);

                if (!(prijimamData[4] >> 6).Equals(0x1)) throw new Exception("fce DatCasInic (LOCK!=1)");

                //vložit do par2 data, která chci do EEPROMky zapsat    //zápis 18B najednou nelze
                odesilam[1] = 0x6C;     //zápis až byte
                odesilam[2] = 0x40; 
                par2.Serialize(odesilam, 3);
                SProved(SFUNKCE._test_OWdevices, odesilam.Length, 0, odesilam, out prijimamData);

                odesilam[1] = 0x48;     //skopírování paměti NVRAM do SRAM
                odesilam[2] = 0x40;
                SProved(SFUNKCE._test_OWdevices, 3, 0, odesilam, out prijimamData);

                // Without a battery, the supply is cycled off for 500 ms and back on, so the chip
                // restarts on the generator before the current is checked.
                if (test_s_baterkou == false)
                {
                    //je před Gen osazen generátor proudu
                    ZNastav(0, 0);
                    wait.ms(500);

                    //napájení z generátoru proudu (napětí jako baterie 3,7V)
                    ZNastav(3, 0);
                    wait.ms(100);
                }

                ushort[] rec_napetiproud2;
                // Unlike the earlier reads, the last request word is 0x1000, so this reply must
                // also carry the current in word 9.
                SProved(new ushort[] { 0x0003, 0x031A, 0xCC69, 0x1000 }, out rec_napetiproud2);
                double proud = Curr_decodeDS2756(rec_napetiproud2[9], 1); //proud 1W na modulu DEC0006

                double proudabs = System.Math.Abs(proud);
                // Rounding to three decimals through a string means anything under 0.0005 A counts
                // as zero. The string round trip depends on the current culture's decimal
                // separator.
                proudabs = Convert.ToDouble(proudabs.ToString("0.000"));
                if (!(proudabs.Equals(0.0))) throw new Exception("Nepodařilo se vynulovat proud. reg. v 1Wire(proudDS2756=" + proud.ToString("0.000") + ", a má být 0,000A)");

                //kontrola, zda se zapsali správné parametry
                odesilam[1] = 0x69; //Function Cmd: Read Data (F0h)
                odesilam[2] = 0x20; //Function Parameter B1h: Memory Bank;                   
                SProved(SFUNKCE._test_OWdevices, 3, 20, odesilam, out prijimamData);
                par1_cist.Deserialize(prijimamData, 4);

                string Status = string.Empty;
                // Status stays empty unless both blocks read back equal, and an empty result marks
                // the test as failed in the grid.
                if (par1.IsEqual(par1_cist)) Status = par1_cist.DatCasInic.ToString();
                

                odesilam[1] = 0x69; //Function Cmd: Read Data (F0h)
                odesilam[2] = 0x40; //Function Parameter B1h: Memory Bank
                SProved(SFUNKCE._test_OWdevices, 3, 20, odesilam, out prijimamData);
                par2_cist.Deserialize(prijimamData, 4);

                if (!par2.IsEqual(par2_cist)) Status = string.Empty;

                frm.Uloz_do_table(nazevveliciny, Status);
                frm.Uloz_do_table("BAT_TYP", par1_cist.StopMod.ToString());
            }
            #endregion

            #region Uspor_mod_DS2756
            /// <summary>
            /// Puts the chip into sleep mode and checks it. The status register must be unlocked
            /// first, because the mode write and copy depend on it.
            /// </summary>
            private static void Uspor_mod_DS2756()
            {
                byte[] odesilam = new byte[19];
                odesilam[0] = 0xCC;

                //nastavit spinací kontakty na MUX pro vyhodnocení sepnutí KL (port B) v pinu 3 //pozor vysoké úrovni musí předcházet nízká, jinak k sepnutí nedojde
                BINNastav(16);     //nastavit na BIN, že nechci aby zasvítila LED a PORT B byl ve Vstupu (ne v PWM) (taky zajištění, aby nesvíticý obě LED)

                ZNastav(3, 0);
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.UBAT, MUX3.UBAT, MUX4.CPU_UCP1,
                          MUX5.NC, MUX6.NC, MUX7.NC);    //zapojení UBAT do ADC
                DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);

                //na UBAT+ posílat napětí          
                //na UBAT- číst      

                byte[] prijimamData;

                odesilam[1] = 0x6C;     //zápis statusových bytů
                odesilam[2] = 0x07; 
                odesilam[3] = 0x7C;
                SProved(SFUNKCE._test_OWdevices, 4, 0, odesilam, out prijimamData);
                odesilam[1] = 0x69;     //Function Cmd: Read Data (F0h)
                odesilam[2] = 0x07;     //Function Parameter B1h: Memory Bank; (OP OK:0x07 Počáteční adr. ve VOLATILE MEMORY. Nechám 0x07 dokud neprojdu celou EEPROM bit EE=1 - pak zkouším)
                SProved(SFUNKCE._test_OWdevices, 3, 20, odesilam, out prijimamData);
                // Same lock check as DatCasInic. The mode is not written if it fails.
                if (!(prijimamData[4] >> 6).Equals(0x1)) throw new Exception("fce Uspor_mod_DS2756(LOCK!=1)");     //zkontroluj, zda je měřeno s otevřeným LOCK   

                //volba sleepModu
                odesilam[1] = 0x6C;
                odesilam[2] = 0x31;
                odesilam[3] = 0x20;
                SProved(SFUNKCE._test_OWdevices, 4, 0, odesilam, out prijimamData);
                odesilam[1] = 0x48;
                odesilam[2] = 0x31;
                SProved(SFUNKCE._test_OWdevices, 3, 0, odesilam, out prijimamData);

                //tzv. pseudo odpojení Li-Ion: 1. ZAP pin = 0 (nastavit), 2.      (Pomocí vstupních piců ERROR (if SF=1,9%) a WARNING (if VF=1,14Ah/4,7V)
                // 3. zaslat DS2756 příkaz ke změně na SleepMod       - PMOD=1 (DS2756 se nebudí vstupní napětí z baterie)
                odesilam[1] = 0xB8;     //snížit proud v:DS2756 za 2 mA  //nejprve muset zapsat na aktivní registr 
                odesilam[2] = 0x31;     ////tento příkaz vždy za příkazem cteni, zapisu, kopirovani do RAM z Paměti EEPROM didek prekonvetovan
                SProved(SFUNKCE._test_OWdevices, 3, 0, odesilam, out prijimamData);

                odesilam[1] = 0x69;     //read - kontrola, zda je pseudo odpojeno
                odesilam[2] = 0x31;     //        
                SProved(SFUNKCE._test_OWdevices, 3, 20, odesilam, out prijimamData);
                // After the mode command, the status byte shifted right by 5 must equal exactly 1,
                // which also requires the bit above to be clear.
                if (!(prijimamData[4] >> 5).Equals(0x1)) throw new Exception("fce Uspor_mod_DS2756(PMOD!=1)");     //zkontroluj, zda je PMOD=1  (aktivní registr) 
            }
            #endregion

            #region METODY
            /// <summary>
            /// Waits up to 5000 ms for the averaged consumption to settle near 50, then stores it
            /// as both MIN and MAX.
            /// </summary>
            private static void IKL()
            {
                string nazevveliciny = "IKL_MIN";
                double proudIKL;

                BINNastav(16);    //nastavit na BIN, že nechci aby zasvítila LED
                ZNastav(3, 0);
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.UBAT, MUX3.UBAT, MUX4.CPU_UCP1,
                          MUX5.NC, MUX6.NC, MUX7.NC);    //zapojení UBAT do ADC
                DMUXNastav(0, 0, 7, 7, 0, 0, 0, 0);
                MNastav(MERVST.SPOTREBA, 0);
                wait.ms(100);

                CekejNaIntervalPrumer(nazevveliciny, out proudIKL, 50, 3, 100, 5000, 300);               

                frm.Uloz_do_table(nazevveliciny, proudIKL.ToString(), 3);
                frm.Uloz_do_table("IKL_MAX", proudIKL.ToString(), 3);
            }

            private static void IKLUM()
            {
                string nazevveliciny = "IKLUM";
                double iKLUM;

                // Sleep mode has to be entered before the consumption is measured. All MUX paths
                // are then opened so the fixture does not add current.
                Uspor_mod_DS2756();
                wait.ms(100);
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.SPOTREBA, 0);
                // This uses a tighter band of 0.5 and longer averaging than IKL, because the sleep
                // current is small.
                CekejNaIntervalPrumer(nazevveliciny, out iKLUM, 0.5, 3, 100, 5000, 1000);
                frm.Uloz_do_table(nazevveliciny, iKLUM.ToString(), 3);
            }

            /// <summary>
            /// čítáme DMUX7.3 nebo DMUX7.2 nebo DMUX7.1  (ch5=DMUX7.3 (UJ10), ch6=DMUX7.2 (UJ12), ch7=DMUX7.1 (UJ11))
            /// </summary>
            private static void UJ10_12_11_5()
            {
                string nazevveliciny = "UJ10_MIN";
                double napetiUJ;

                // Output pattern 1024 stays set for all four channels. Only the MUX and DMUX
                // change between the readings.
                BINNastav(1024);
                ZNastav(3, 0);
                MUXNastav(MUX0.UJ, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.USB, MUX7.NC); //UJ
	            DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0); //UJ10
	            MNastav(MERVST.NAPETI, (int)MERRAN.VST);
                wait.ms(100);

                CekejNaIntervalPrumerMin(nazevveliciny, out napetiUJ, 3, 100, 3000, 300);
                frm.Uloz_do_table(nazevveliciny, napetiUJ.ToString(), 3);
                frm.Uloz_do_table("UJ10_MAX", napetiUJ.ToString(), 3);

                nazevveliciny = "UJ12_MIN";
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0); //UJ12
                wait.ms(100);

                CekejNaIntervalPrumerMin(nazevveliciny, out napetiUJ, 3, 100, 3000, 300);
                frm.Uloz_do_table(nazevveliciny, napetiUJ.ToString(), 3);
                frm.Uloz_do_table("UJ12_MAX", napetiUJ.ToString(), 3);

                nazevveliciny = "UJ11_MIN";
                // UJ11 and UJ5 go through MUX1, so MUX0 is released first to avoid two sources on
                // the meter.
                MUXNastav(MUX0.NC, MUX1.UJ, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.USB, MUX7.NC); //UJ
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0); //UJ11
                wait.ms(100);

                CekejNaIntervalPrumerMin(nazevveliciny, out napetiUJ, 3, 100, 3000, 300);
                frm.Uloz_do_table(nazevveliciny, napetiUJ.ToString(), 3);
                frm.Uloz_do_table("UJ11_MAX", napetiUJ.ToString(), 3);

                nazevveliciny = "UJ5_MIN";
                DMUXNastav(0, 2, 0, 0, 0, 0, 0, 0);
                wait.ms(100);

                CekejNaIntervalPrumerMin(nazevveliciny, out napetiUJ, 3, 100, 3000, 300);
                frm.Uloz_do_table(nazevveliciny, napetiUJ.ToString(), 3);
                frm.Uloz_do_table("UJ5_MAX", napetiUJ.ToString(), 3);
            }

            /// <summary>
            /// Jsou-li zapojeny SoftRPI (UJ10 do Q1 TR10 a UJ11 do Q2 TR21), jde poznat, které sepnuté napětí spadlo zátěži.
            /// Nutno bít na baterce kvůli MUXU10.
            /// </summary>
            private static void UJ10_5()
            {
                string nazevveliciny = "UJ10-5";
                double napetiCh5;

                // Pattern 17 drives output 1 on top of 16. Both UJ paths are connected at once, so
                // the reading shows which one dropped under load.
                BINNastav(17);
                ZNastav(3, 0);
                MUXNastav(MUX0.UJ, MUX1.UJ2, MUX2.NC, MUX3.NC, MUX4.NC,
                          MUX5.NC, MUX6.NC, MUX7.NC);
                DMUXNastav(1, 2, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.NAPETI, (int)MERRAN.VST);
                wait.ms(100);

                CekejNaHodnotu(nazevveliciny, out napetiCh5, 3, 100, 3000, 300);
                frm.Uloz_do_table(nazevveliciny, napetiCh5.ToString(), 3);
            }
            #endregion
        }
    }
}
