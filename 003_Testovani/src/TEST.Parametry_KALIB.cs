/*
 * Runs a board test on a production tester. Parametry reads the parameter rows from the form's
 * grid, checks the board version against the selected mode, and drops rows that do not apply to
 * that version or to the selected radio buttons. It then opens the tester and serial links, checks
 * for a backup battery, and sends each selected row to one of the group routines in a large
 * switch. The helper methods below set the tester's supply voltages, MUX and DMUX routing and
 * binary outputs. OdpojSignal returns all of these to their idle state, and Parametry's finally
 * block always calls it so the next board starts clean.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using System.Runtime.InteropServices;
using Tester;
using static Testovani.Testy.elcor3_d_zakladni;

namespace Testovani
{
  internal static partial class Testy
  {
    public static partial class TEST
    {
        #region Display30 / Display36 / Books30

        #region SW

        /// <summary>
        /// Entry point for one test run. It shares static state with the rest of the class (frm,
        /// jlink, verDPS, cpuType, adrPROG_PARAM, the usb links) and expects frm.grid to be bound
        /// to a DataTable with PARAMETR and POPIS columns and a TESTUJ column in the grid.
        /// </summary>
        public static void Parametry()
        {
          DataTable dt;
              dt = (DataTable)frm.grid.DataSource;
            try
            {
              // verDPS is stored in a static field, so later routines in the run read the same
              // board version.
              verDPS = HeliosVER_DPS();

              // Mode A/P accepts board versions 3 and 5, and mode B/S accepts only 5; any other
              // mode ends the run through the exception before any hardware is opened.
              switch (frm.mod)
              {
                case "A":
                case "P":
                  if (verDPS != 3 && verDPS != 5) throw new Exception("Nespravna verze desky - pro Mod A/P je verze 3/5");
                  break;
                case "B":
                case "S":
                  // For B/S the shared cpuType and adrPROG_PARAM are overwritten with their
                  // alternates, and nothing here puts them back. They must be set before the JLink
                  // below is built with cpuType.
                  cpuType = cpuType2;
                  adrPROG_PARAM = adrPROG_PARAM2;
                  {
                    if (verDPS != 5) throw new Exception("Nespravna verze desky - pro Mod B/S je verze 5");
                  }
                  break;
                default:
                  throw new Exception("Neznama kombinace Mod a verDPS.");
              }
              jlink = new JLink(cpuType, ELCORTYP.ELCORplus, null, 0);

              // The loop runs from the last row to the first so that Rows.Remove does not shift
              // the index of rows not yet visited. Going forward would skip the row that moves
              // into slot i.
              for (int i = dt.Rows.Count - 1; i >= 0; i--)
              {
                // The row's PARAMETR is rewritten in place, so the later Select and the switch see
                // the trimmed name, for example "RTC" rather than "RTC_#G".
                dt.Rows[i]["PARAMETR"] = MakeVersionFilter(dt.Rows[i]["PARAMETR"].ToString()); //Pokud je parametr s _#_#_, tak pouzij jen cast dle verze

                // An empty name means MakeVersionFilter rejected the row for the current
                // radio-button choice. With the else-if, the POPIS check below only runs for rows
                // that survived this test.
                if (dt.Rows[i]["PARAMETR"].Equals(string.Empty)) dt.Rows.Remove(dt.Rows[i]); //Smaz vsechny, ktere mohou

                else if (verDPS == 4 || verDPS == 5)           //Smaz vsechny, ktere neplati pro desku 2 a jsou zbytecne
                  if (dt.Rows[i]["POPIS"].ToString().Contains("_#")) dt.Rows.Remove(dt.Rows[i]);
              }

              
              // ReplaceFW takes the table by ref and runs after filtering, so it only touches rows
              // that are still present.
              ReplaceFW(ref dt); //Pokud je v tabulce tagem {____.hgx} pak verzi nahraj z nazvu souboru
              string checkpoint = LoadCheckpoint(frm.txtVyrC.Text, frm.id_operace_por_cislo); //Zjisti kde se ma testovat
              // A non-empty checkpoint shows the switch-position picture as a modal dialog, and
              // the run waits until the operator closes it.
              if (checkpoint != "")
              {
                formObrazek = new FormObrazek("Zkontroluj přepínače - ON, Zkontroluj přepínače - ON", Application.StartupPath + "\\Images\\DipE3_ON_90.bmp");
                formObrazek.ShowDialog();
              }

              // When the TESTUJ column is visible, the rows ticked in the grid are tested.
              // Otherwise the checkpoint string is used directly as the Select filter expression,
              // and an empty checkpoint filter returns every row.
              DataRow[] drS = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : checkpoint); //Filtr nebo checkpoint
              // This return is inside the try, so the finally block still runs OdpojSignal and
              // Tester_Close even though Tester_Open has not been called yet.
              if (drS == null || drS.Length.Equals(0)) return; //Zadny radek

            // Board version 5 in either module operation opens the tester with one description and
            // argument. Every other case opens a different one and also opens both usb links at
            // baudeSpeed.
            if (verDPS == 5 && In(frm.id_operace_input, new int[] { OPERACE_TEST_MODULU, OPERACE_TEST_PARAM_MODULU }))
              Tester_Open("PPZ358", 10);
            else
            {
                Tester_Open("PPZ297", 3);

                usbC0.Open_Desc("PPZ148C0", baudeSpeed);
                usbC1.Open_Desc("PPZ148C1", baudeSpeed);
            }
            
            // The backup-battery check is skipped for the two module operations.
            if (frm.id_operace_input != OPERACE_TEST_MODULU && frm.id_operace_input != OPERACE_TEST_PARAM_MODULU)
            {
              DMUXEnable(ModbusPPZ.ADDR.DMUX_PIN, false);
              DMUXEnable(ModbusPPZ.ADDR.DMUX_STATUS, false);

              // This routing and DMUX setting are held for 100 ms before the 400mV range is
              // selected and an average is read. A reading above 0.5 aborts the run before any row
              // is tested.
              MUXNastav(MUX0.EMPTY, MUX1.EMPTY, MUX2.JAZ1_Q_OUT1, MUX3.EMPTY, MUX4.EMPTY, MUX5.EMPTY, MUX6.BATZ, MUX7.EMPTY);
              DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.DMUX_PIN);
              wait.ms(100);
              MNastav(Tester.MERVST.MERVST_400mV, 0);
              double hodnota;
              CtiPrumer(out hodnota, 100, 300);
              if (hodnota > 0.5) throw new Exception("V desce je vlozena zal. baterie");
            }
            // When resuming from a checkpoint, calibration runs once before the row loop, whether
            // or not KALIBZ0/KALIBZ1 rows are selected.
            if (checkpoint != "") KALIBZ0();
            // Encryption state and the board serial number are global to PELMELIO; they are set
            // before the loop and reset in finally so a later board never inherits them. The
            // serial field must parse as uint or the run stops here.
            PELMELIO.Pelmelio.isCrypted = PELMELIO.CRYPTED_ELG.Unknown;
            PELMELIO.Pelmelio.Elcor3_VyrobniCisloDesky = uint.Parse(frm.txtVyrC.Text);
            KeyManager.ClassKeyManager.SetStorage("SQL", "");
            // drS was taken before this loop, so each routine below writes results into the rows
            // it already holds.
            foreach (DataRow dr in drS)
              {
                string pozadovano = dr["PARAMETR"].ToString();

                // A row is run only when Namereno returns an empty result for it. A group routine
                // can fill several rows in one call: KALIBZ0 stores both KALIBZ0 and KALIBZ1, so
                // the sibling row is skipped when the loop reaches it.
                if (!string.IsNullOrEmpty(pozadovano) && string.IsNullOrEmpty(Namereno(pozadovano))) //Testovat a je mozne namerit
                    {
                      frm.Blikej_gridem(pozadovano); //Zajisti videt (hlavne pri vetsim mnozstvi)

                      // Many keys map to one routine. The first selected key of a group triggers
                      // that routine, and keys not listed here are passed over without any action.
                      switch (pozadovano)
                      {
                        case "POLE":
                        case "POLE_D_VYR_C": //------------------POLE---------------------------
                        case "POLE_D_VYR_C2":
                        case "TESTER_VYR_C":
                          Tester_identif(); 
                          break;

                        case "CHECKPOINT":
                          SaveCheckpoint();
                          break;

                        case "VER_DPS": // ----------------- SW LOAD INFE -------------------
                          VyrInfoElcor3();
                          break;

                        #region KALIB
                        case "KALIBZ0": // -------------- KAlIBRACE -0------------
                        case "KALIBZ1": // -------------- KAlIBRACE -1------------
                          KALIBZ0();
                          break;
                        #endregion

                        case "READ_USER_DATA":
                            READ_USER_DATA();
                            break;
                        case "PROG_LOADER": case "PROG_METROLOG": case "PROG_SW": case "PROG_PARAM": case "PROG_USER_DATA": case "PROG_KEYS":
                          PROG();
                          break;

                        case "VER_SW":// ------------------ VER LOAD---------------------
                        case "VER_LOAD":
                        case "FLASH":
                          VerSwLoad(); 
                          break;
                        
                        case "RTC"://------------------- HW --------------------
                        case "RTC_KOR":
                          RTC(); 
                          break;
                        
                        case "RTC_10s_MIN":
                        case "RTC_10s_MAX":
                          RTC_10s(); 
                          break;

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
                          PREP_S1_OFF();
                          break;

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

                        case "TEST_DISPLEJ30":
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

                        case "TEST_DISPLEJ36":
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
            }
            finally
            {
              // The cleanup order matters: the signals are disconnected before the tester is
              // closed, and the PELMELIO globals are cleared even when a routine throws.
              OdpojSignal();
              Tester_Close();
              PELMELIO.Pelmelio.isCrypted = PELMELIO.CRYPTED_ELG.Unknown;
              PELMELIO.Pelmelio.Elcor3_VyrobniCisloDesky = 0;
            }
          }

        /// <summary>
        /// Pokud je parametr s _# posledni znak udava ktera verze SW se testuje: Graph, Segment, Gombik, Valec
        /// </summary>
        private static string MakeVersionFilter(string parametr)
        {
          // The marker must come after at least one character, because IndexOf > 0 ignores "_#" at
          // position 0. Each piece after the split that equals exactly G, S, 1 or 2 needs its
          // radio button checked. For example, "RTC_#G" becomes "RTC" when radioButtonGraph is
          // checked and "" otherwise, and "X_#G_#S" needs both buttons checked.
          if (parametr.IndexOf("_#") > 0)
          {
            string[] split = parametr.Split(new string[] { "_#" }, StringSplitOptions.None);
            parametr = split[0];

            // Controls.Find searches flowLayoutPanel1 and its children. Indexing [0] throws if no
            // control with that name exists.
            if (split.FirstOrDefault(stringToCheck => stringToCheck.Equals("G")) != null && !((RadioButton)(frm.flowLayoutPanel1.Controls.Find("radioButtonGraph", true)[0])).Checked )        parametr = "";
            if (split.FirstOrDefault(stringToCheck => stringToCheck.Equals("S")) != null && !((RadioButton)(frm.flowLayoutPanel1.Controls.Find("radioButtonSegment", true)[0])).Checked)       parametr = "";
            if (split.FirstOrDefault(stringToCheck => stringToCheck.Equals("1")) != null && !((RadioButton)(frm.flowLayoutPanel1.Controls.Find("radioButtonGombik", true)[0])).Checked)        parametr = "";
            if (split.FirstOrDefault(stringToCheck => stringToCheck.Equals("2")) != null && !((RadioButton)(frm.flowLayoutPanel1.Controls.Find("radioButtonValec", true)[0])).Checked)         parametr = "";
          }

          return parametr;
        }

        /// <summary>
        /// Returns the tester to its idle state: both supplies at 0, all 32 binary outputs cleared,
        /// both DMUX banks disabled and every MUX set to EMPTY, then a 100 ms settle. Because both
        /// banks are written as 0, this also clears any single pin set earlier, such as ENBATZ3V in
        /// KALIBZ0.
        /// </summary>
        internal static void OdpojSignal()
        {
          ZNastav(0, 0);
          BINNastav(0, ModbusPPZ.ADDR.BIN1_16);
          BINNastav(0, ModbusPPZ.ADDR.BIN17_32);

          DMUXEnable(ModbusPPZ.ADDR.DMUX_PIN, false);
          DMUXEnable(ModbusPPZ.ADDR.DMUX_STATUS, false);

          MUXNastav(MUX0.EMPTY, MUX1.EMPTY, MUX2.EMPTY, MUX3.EMPTY, MUX4.EMPTY, MUX5.EMPTY, MUX6.EMPTY, MUX7.EMPTY);

          wait.ms(100);
        }

        /// <summary>
        /// Holds PIN_VYBIJ high on both binary banks for 1000 ms and then clears it on both.
        /// ZapniJtag and ZapniCpu call it before they switch the supplies on.
        /// </summary>
        internal static void VybijKondy()
        {
          BINNastav(BINPIN.PIN_VYBIJ, true, ModbusPPZ.ADDR.BIN17_32);
          BINNastav(BINPIN.PIN_VYBIJ, true, ModbusPPZ.ADDR.BIN1_16);
          wait.ms(1000);
          BINNastav(BINPIN.PIN_VYBIJ, false, ModbusPPZ.ADDR.BIN17_32);
          BINNastav(BINPIN.PIN_VYBIJ, false, ModbusPPZ.ADDR.BIN1_16);
        }

        /// <summary>
        /// Measures both calibration points in one call, using supplies of 3.6 and 3.6 and the
        /// 400mV range. It stores the results under KALIBZ0 and KALIBZ1, which is why the switch
        /// sends both keys here.
        /// </summary>
        internal static void KALIBZ0()
        {
          string par = "KALIBZ0";
          Zapni_zdroje(3.6, 3.6);

          // ENBATZ3V is set and held for 500 ms before routing, so the measured node has settled
          // first.
          BINNastav(BINPIN.PIN_ENBATZ3V, true, ModbusPPZ.ADDR.BIN1_16);  //ENBATZ3V=1
          wait.ms(500);
          MUXNastav(MUX0.EMPTY, MUX1.EMPTY, MUX2.JAZ1_Q_OUT1, MUX3.EMPTY, MUX4.EMPTY, MUX5.EMPTY, MUX6.BATZ, MUX7.EMPTY);
          // The first point uses value 6 on the third DMUX channel of the DMUX_PIN bank.
          DMUXNastav(0, 0, 6, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.DMUX_PIN);

          MNastav(Tester.MERVST.MERVST_400mV, 0);
          wait.ms(300);
          double hodnota = KalibZ0(3.6, 0.2);
          frm.Uloz_do_table(par, hodnota.ToString(), 3);

          par = "KALIBZ1";
          MUXNastav(MUX0.EMPTY, MUX1.EMPTY, MUX2.JAZ1_Q_OUT1, MUX3.EMPTY, MUX4.EMPTY, MUX5.EMPTY, MUX6.BATZ, MUX7.EMPTY);
          // The second point uses value 1 on the same channel through the DMUXNastav overload that
          // takes no bank address.
          DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
          wait.ms(300);
          hodnota = KalibZ1(3.6, 0.2);
          frm.Uloz_do_table(par, hodnota.ToString(), 3);

          // Every output set here, including ENBATZ3V, is released at the end, so a later routine
          // starts from the idle state.
          OdpojSignal();
        }

        /// <summary>
        /// Asks the operator to set the switches or press S3, then polls the pin until it leaves
        /// the expected level. hodnota holds the last reading.
        /// </summary>
        private static void Prepinace(string port, int pin, bool OnOff, out double hodnota, bool tlacitkoS3)
        {
          int count = 250;

          // The pin value is set before the mode is changed to "Input_PUP", so the pin is in a
          // known state when reading starts.
          jlink.SetValue(port, pin, true);
          jlink.SetMode(port, pin, "Input_PUP");

          if (tlacitkoS3)
          {
            frm.textBoxResult.Text = "Stiskni tlacitko S3";
          }
          else
          {
            frm.textBoxResult.Text = OnOff ? "Prepni prepinace do polohy ON" : "Prepni prepinace do polohy OFF";
          }

          frm.pictureBoxVysledek.Visible = true;
          frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.Cekani);

          // Each pass reads the pin, swaps the prompt picture, lets DotazStopTest run, and waits
          // 200 ms. With count at 250 the wait lasts at least about 50 s.
          do
          {
            hodnota = jlink.ReadPin(port, pin);

            if (tlacitkoS3)
            {
              // For S3 the pictures cycle only when OnOff is true. With OnOff false the text
              // prompt is shown with no animation.
              if (OnOff != false)
                frm.CyklujImage("Elcor3_TL_S3_red.jpg", "Elcor3_TL_S3.jpg");
            }
            else
            {
              frm.CyklujImage(OnOff ? "DipE3_ON_90.bmp" : "DipE3_OFF_90.bmp",
                              "DipE3_free_90.bmp");
            }

            frm.DotazStopTest();
            wait.ms(200);
            count--;
          }
          while (hodnota == (OnOff ? 1 : 0) && (count > 0));

          // The prompt picture and text are cleared on both exits, timeout and change.
          frm.pictureBoxVysledek.Visible = false;

          frm.textBoxResult.Text = string.Empty;
        }

        /// <summary>
        /// Powers the board in a fixed order. ENVCPU is switched off before ZNastav changes U0 and
        /// U1, then EN3V6P and finally ENVCPU are switched on, with 50 ms between steps.
        /// </summary>
        internal static void Zapni_zdroje(double U0, double U1)
        {
          BINNastav(BINPIN.PIN_ENVCPU, false, ModbusPPZ.ADDR.BIN17_32);
          wait.ms(50);

          ZNastav(U0, U1);
          wait.ms(50);

          BINNastav(BINPIN.PIN_EN3V6P, true, ModbusPPZ.ADDR.BIN1_16);    //  EN3V6P=1
          wait.ms(50);
          BINNastav(BINPIN.PIN_ENVCPU, true, ModbusPPZ.ADDR.BIN17_32);     //  ENVCPU=1
        }

        /// <summary>
        /// Same power-up as ZapniCpu, with three differences: a 2 s wait at the start, TP76 driven
        /// high after the discharge pulse, and a 500 ms pause before the supplies are switched on.
        /// </summary>
        internal static void ZapniJtag()
        {
          wait.ms(2000);
          DMUXEnable(ModbusPPZ.ADDR.DMUX_PIN, false);
          DMUXEnable(ModbusPPZ.ADDR.DMUX_STATUS, false);

          // Before power-up, MUX7 carries BatZ3V_Out with the status bank zeroed. After power-up,
          // MUX6 and MUX7 are switched to BATZ and VCPU.
          MUXNastav(MUX0.EMPTY, MUX1.EMPTY, MUX2.EMPTY, MUX3.EMPTY, MUX4.EMPTY, MUX5.EMPTY, MUX6.EMPTY, MUX7.BatZ3V_Out);   //  BatZ3V na MUX
          DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.DMUX_STATUS);

          VybijKondy();
          BINNastav(BINPIN.PIN_TP76, true, ModbusPPZ.ADDR.BIN1_16);

          wait.ms(500);
          Zapni_zdroje(3.6, 0);
          MUXNastav(MUX0.EMPTY, MUX1.EMPTY, MUX2.EMPTY, MUX3.EMPTY, MUX4.EMPTY, MUX5.EMPTY, MUX6.BATZ, MUX7.VCPU);     //  BATZ, VCPU LED

          wait.ms(500);
        }

        /// <summary>
        /// Discharges, powers with U0 at 3.6 and U1 at 0, then routes BATZ and VCPU and waits 500
        /// ms for the board to start.
        /// </summary>
        internal static void ZapniCpu()
        {
          DMUXEnable(ModbusPPZ.ADDR.DMUX_PIN, false);
          DMUXEnable(ModbusPPZ.ADDR.DMUX_STATUS, false);

          MUXNastav(MUX0.EMPTY, MUX1.EMPTY, MUX2.EMPTY, MUX3.EMPTY, MUX4.EMPTY, MUX5.EMPTY, MUX6.EMPTY, MUX7.BatZ3V_Out);   //  BatZ3V na MUX
          DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.DMUX_STATUS);

          VybijKondy();
          Zapni_zdroje(3.6, 0);

          MUXNastav(MUX0.EMPTY, MUX1.EMPTY, MUX2.EMPTY, MUX3.EMPTY, MUX4.EMPTY, MUX5.EMPTY, MUX6.BATZ, MUX7.VCPU);     //  BATZ, VCPU LED
          wait.ms(500);
        }

        /// <summary>
        /// Sets usbC0 to 115200 with DTR false and routes MUX0/MUX1 to the IB lines, keeping BATZ
        /// on MUX6, with the pin bank zeroed.
        /// </summary>
        internal static void NastavKomunikaciHIE()
        {
          usbC0.SetBaud(115200);
          usbC0.SetDtr(false);
          DMUXEnable(ModbusPPZ.ADDR.DMUX_PIN, false);
          DMUXEnable(ModbusPPZ.ADDR.DMUX_STATUS, false);

          MUXNastav(MUX0.TXD_RXD_IB, MUX1.TXD_RXD_EIB, MUX2.EMPTY, MUX3.EMPTY, MUX4.EMPTY, MUX5.EMPTY, MUX6.BATZ, MUX7.EMPTY);     //  MUX
          DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.DMUX_PIN);

          wait.ms(100);
        }

        /// <summary>
        /// Uses usbC1 at 115200 with DTR false and routes MUX4/MUX5 to the COM lines. The status
        /// bank is all zero here.
        /// </summary>
        internal static void NastavKomunikaciCOM1()
        {
          usbC1.SetBaud(115200);
          usbC1.SetDtr(false);
          DMUXEnable(ModbusPPZ.ADDR.DMUX_PIN, false);
          DMUXEnable(ModbusPPZ.ADDR.DMUX_STATUS, false);

          MUXNastav(MUX0.EMPTY, MUX1.EMPTY, MUX2.EMPTY, MUX3.EMPTY, MUX4.TXD_RXD_COM, MUX5.TXD_RXD_ECOM, MUX6.BATZ, MUX7.EMPTY);     //  MUX
          DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.DMUX_STATUS);

          wait.ms(100);
        }

        /// <summary>
        /// Same as NastavKomunikaciCOM1 except that DMUX_STATUS channels 5 and 6 are set to 1.
        /// These two values are the only difference between the two routines.
        /// </summary>
        internal static void NastavKomunikaciCOM2()
        {
          usbC1.SetBaud(115200);
          usbC1.SetDtr(false);
          DMUXEnable(ModbusPPZ.ADDR.DMUX_PIN, false);
          DMUXEnable(ModbusPPZ.ADDR.DMUX_STATUS, false);

          MUXNastav(MUX0.EMPTY, MUX1.EMPTY, MUX2.EMPTY, MUX3.EMPTY, MUX4.TXD_RXD_COM, MUX5.TXD_RXD_ECOM, MUX6.BATZ, MUX7.EMPTY);     //  MUX

          DMUXNastav(0, 0, 0, 0, 1, 1, 0, 0, ModbusPPZ.ADDR.DMUX_STATUS);

          wait.ms(100);
        }

        /// <summary>
        /// Switches to a fixed routing for 100 ms and then restores the MUX and DMUX_PIN settings
        /// read at the start. The caller's routing is kept, though DMUX_STATUS is left at zero.
        /// </summary>
        internal static void Restart_device()
        {
          // The locals use the same names as their enum types. Inside this method MUX0.EMPTY still
          // resolves to the enum member, while MUX0 on its own is the saved value.
          MUX0 MUX0; MUX1 MUX1; MUX2 MUX2; MUX3 MUX3; MUX4 MUX4; MUX5 MUX5; MUX6 MUX6; MUX7 MUX7;
          tester.MUXCti(out MUX0, out MUX1, out MUX2, out MUX3, out MUX4, out MUX5, out MUX6, out MUX7);

          ushort D0; ushort D1; ushort D2; ushort D3; ushort D4; ushort D5; ushort D6; ushort D7;
          tester.DMUXCti(out D0, out D1, out D2, out D3, out D4, out D5, out D6, out D7, ModbusPPZ.ADDR.DMUX_PIN);

          MUXNastav(MUX0.EMPTY, MUX1.EMPTY, MUX2.JAZ1_Q_OUT1, MUX3.EMPTY, MUX4.EMPTY, MUX5.JAZ1_TP33, MUX6.EMPTY, MUX7.BatZ3V_Out);
          DMUXEnable(ModbusPPZ.ADDR.DMUX_PIN, false);
          DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.DMUX_STATUS);
          wait.ms(100);

          DMUXNastav(D0, D1, D2, D3, D4, D5, D6, D7, ModbusPPZ.ADDR.DMUX_PIN);
          MUXNastav(MUX0, MUX1, MUX2, MUX3, MUX4, MUX5, MUX6, MUX7);

          MonitorPrint("\r\n=============================\r\nReset proveden");
          // After the wait, ClearDatCasGlobal resets the date/time held globally in PELMELIO, so
          // values from before the reset are not reused.
          wait.ms(WaitAfterStart);
          PELMELIO.Pelmelio.ClearDatCasGlobal();
        }

        /// <summary>
        /// Sends the OPERACE_READ_SQL command through usbC up to three times, checking
        /// DotazStopTest before each attempt. The first exception ends the method without passing
        /// the error on, so three attempts are made only when none of them throws.
        /// </summary>
        internal static void UspiProcesor(Usb.USB usbC)
        {
          for (int i = 0; i < 3; i++)
          {
            frm.DotazStopTest();
            try
            {
              PELMELIO.Pelmelio.Protokol5Toshiba(usbC, (global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ)OPERACE_READ_SQL, 1000, 1);
            }
            catch (Exception)
            {
              return;
            }
          }
        }
        #endregion

        #endregion
    }
  }
}
