/*
 * Drives a test fixture through the checks of a board carrying an ELS62 LTE modem. Each method
 * routes signals with MUXNastav and DMUXNastav, powers the board with ZNastav and BINNastav, waits
 * for it to settle, takes a reading and writes it with frm.Uloz_do_table. Most readings are
 * written twice, under the _MIN key and the matching _MAX key, so one value fills both rows.
 * PROG_MODEM and TIME_PULZ_ON_MIN also exchange text with the modem over usbC1 through
 * ModemAnswer, using a file named in the PATH cell of the current grid row. Every method ends with
 * OdpojSignal.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;

using DB = GenDB.DB;
using _myarray = Myarray.MyArray;
using Tester;


namespace Testovani
{
  static partial class Testy
  {

    #region elcor3_d_modemu_LTE_Cat1_ELS62
    static public partial class elcor3_d_modemu_LTE_Cat1_ELS62
    {
      /// <summary>
      /// Measures the supply and SIM voltages, checks the SIM with a PIN query, sends the file's AT
      /// lines, reads the IMEI and firmware revision, then powers the modem down and leaves the
      /// reset pins set for the following tests.
      /// </summary>
      static void PROG_MODEM()
      {
        // defName is reassigned before each step and serves as the table key under which that
        // step's result is written.
        string defName = "PROG_MODEM";
        double d = 0;
        // Stays empty while every file line is answered with OK, so an empty value later means the
        // programming step passed.
        string strError = string.Empty;
        string imei = string.Empty;
        string reg = string.Empty;
        string ikl = string.Empty;

        // The board supply is set and the CPU reset pin driven before any routing, and the 100 ms
        // wait lets it settle before the first switch.
        ZNastav(7, 0);
        BINNastav(BINPIN.W00RST_CPUPI_EDT, true);
        wait.ms(100);

        // aktivace SLAVE automatu v PPZ
        MUXNastav(MUX0.U5Y7, MUX1.U5Y7, MUX2.U5Y7, MUX3.U5Y7, MUX4.U5Y7, MUX5.U5Y7, MUX6.U5Y7, MUX7.U5Y1);
        // The last DMUX channel stays at 4 in every routing of this method, matching MUX7.U5Y1, so
        // the slave automat remains active throughout.
        DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
        wait.ms(100);

        // Sériová linka TE za DMUX: U38IN
        defName = "UNAP38_MIN";
        MUXNastav(MUX0.U5Y7, MUX1.U5Y7, MUX2.U5Y7, MUX3.U5Y3, MUX4.U5Y7, MUX5.U5Y7, MUX6.U5Y2, MUX7.U5Y1);
        DMUXNastav(0, 0, 0, 3, 0, 0, 0, 4);
        MNastav(MERVST.JEDNA_U6_MIN, 0);
        wait.s(1);
        MCti(out d);
        frm.Uloz_do_table(defName, d.ToString(), 2);
        frm.Uloz_do_table("UNAP38_MAX", d.ToString(), 2);

        // Sériová linka TE za DMUX: U23PC
        defName = "USIM_MIN";
        MUXNastav(MUX0.U5Y3, MUX1.U5Y7, MUX2.U5Y7, MUX3.U5Y7, MUX4.U5Y7, MUX5.U5Y7, MUX6.U5Y2, MUX7.U5Y1);
        DMUXNastav(7, 0, 0, 0, 0, 0, 0, 4);
        MNastav(MERVST.JEDNA_U6_MIN, 0);
        // The 13 s wait is the longest settle time before a voltage reading here; MCti reads only
        // after it, so a shorter wait could store a value taken before the SIM voltage has
        // settled.
        wait.s(13);
        MCti(out d);
        frm.Uloz_do_table(defName, d.ToString(), 2);
        frm.Uloz_do_table("USIM_MAX", d.ToString(), 2);
                
        // usb modem do stavu USIM.MIN
        defName = "USIM_LOAD_MIN";
        // With the GPIO pin held high, the reading after 1 s is taken under load on the channel
        // routed above; the pin is released right after the reading is stored.
        BINNastav(BINPIN.U33GPIO1_EDT, true);
        wait.s(1);
        MCti(out d);
        frm.Uloz_do_table(defName, d.ToString(), 2);
        frm.Uloz_do_table("USIM_LOAD_MAX", d.ToString(), 2);
        BINNastav(BINPIN.U33GPIO1_EDT, false);

        // naprogramování modemu pouze z COMu (38400Bd)
        defName = "PROG_MODEM";
        MUXNastav(MUX0.U5Y7, MUX1.U5Y7, MUX2.U5Y7, MUX3.U5Y7, MUX4.U5Y6, MUX5.U5Y5, MUX6.U5Y7, MUX7.U5Y1);
        DMUXNastav(0, 0, 0, 0, 6, 5, 0, 4);
        // The 20 s wait comes after routing the serial path and before the first modem command, so
        // the modem is given that time before it is queried.
        wait.s(20);

        // The PATH cell is appended to StartupPath with no separator added, so the cell value must
        // carry its own leading separator for the path to resolve.
        string filePath = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
        // A missing file stops the test before any command reaches the modem.
        if (!File.Exists(filePath)) throw new Exception("(!File.Exists(" + filePath + "))");

        // kontrola SIM karty
        if (ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup) == false)
        {
          // zkus komunikovat na 57600Bd
          usbC1.SetBaud(57600);
          // Only reached when the PIN query fails on the current baud; usbC1 stays at 57600 for
          // the rest of the method, and a second failure ends the test with an exception.
          if (ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup) == false)
          {
            throw new Exception("Nebyla vložená SIM karta");
          }
        }

        // zápis bin souboru z USB modemu (57600Bd) na ELS62 modem (38400Bd) přes UART
        MonitorPrint("\r\n==========\r\nzápis ze souboru");
        // Every line, blank ones included, is sent as a command that must be answered with OK; the
        // first line that fails is kept in strError and the remaining lines are not sent.
        foreach (string lineAT in File.ReadAllLines(filePath))
        {
          if (ModemAnswer(usbC1, usbC1, lineAT, OK, repeatRead) == false)
          {
            strError = lineAT;
            break;
          }
        }
        // An empty or fully answered file gives OK; otherwise the stored text names the failing
        // line.
        frm.Uloz_do_table(defName, string.IsNullOrEmpty(strError) ? "OK" : "ERR(zápis ze souboru " + strError + " na 38400Bd)");

        // čtení IMEI
        MonitorPrint("\r\n==========\r\nčtení IMEI");
        // This ModemAnswer overload returns the reply text in reg, and OnlyDigitLine extracts the
        // IMEI from it; the IMEI goes into the database only when the query succeeds.
        if (ModemAnswer(usbC1, usbC1, IMEI, OK, ref reg, repeatRead, 1000) == true)
        {
          imei = (OnlyDigitLine(reg));
          DB.DeleteInsertIMEI(imei, frm.txtVyrC.Text);
          MonitorPrint("\r\n==========\r\nIMEI: " + imei + "\r\npro VYR_C: " + frm.txtVyrC.Text + "\r\nzapsán do tabulky dbo.IMEI\r\n==========");
        }
        // If the query failed, imei is still empty and the error text is stored instead.
        frm.Uloz_do_table("IMEI", !string.IsNullOrEmpty(imei) ? imei : "ERR (čtení IMEI)");

        // čtení revision
        MonitorPrint("\r\n==========\r\nčtení VER FW");
        if (ModemAnswer(usbC1, usbC1, FW, REVISION, ref reg, repeatRead, 1000) == true)
        {
          // reg now holds the revision reply, reusing the string filled during the IMEI read; the
          // line containing REVISION is found, that token is removed and the rest is trimmed, so a
          // line of REVISION followed by spaces and a version leaves just the version.
          ikl = FindLine(reg, REVISION).Replace(REVISION, "").Trim();
        }
        frm.Uloz_do_table("VER_SW_MODEM", !string.IsNullOrEmpty(ikl) ? ikl : "ERR (čtení VER FW)");

        // usb modem do stavu POWER DOWN
        ModemAnswer(usbC1, usbC1, POWER_DOWN, POWER_DOWN_OK, 1);
        // The power-down reply is not checked and only one attempt is made, so a missing answer
        // does not fail the test.
        wait.s(1);

        // !!! potřebný pro měření !!! 
        // ELS62 usb modem do stavu AUTO; programovacíPIN_1 = 0, resetPIN_2 = 0
        BINNastav(0);
        // Both reset pins are set after the general BINNastav(0) call, and the 2 s wait gives the
        // modem time in that state before the signals are disconnected.
        BINNastav(BINPIN.U00RST_CPUPI_EDT, true);
        BINNastav(BINPIN.U00RST_RST_EDT, true);
        wait.s(2);

        OdpojSignal();
      }

      /// <summary>
      /// Calibrates the zero offset of one supply at 7.2 V, then powers the board and measures its
      /// idle current.
      /// </summary>
      static void KALIBZ0P_7V2()
      {
        string defName = "KALIBZ0P_7V2";

        // 1. Ibs sonda je vložená do země
        MUXNastav(MUX0.U5Y3, MUX1.U5Y7, MUX2.U5Y7, MUX3.U5Y7, MUX4.U5Y7, MUX5.U5Y7, MUX6.U5Y2, MUX7.U5Y7);
        DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);

        MNastav(MERVST.JEDNA_U6_MIN, 0);
        ZNastav(7.2, 0);
        wait.ms(200);
        // The offset returned for the 7.2 V point is stored before the routing is cleared.
        double offset = KalibZ0(7.2, 0.2);
        frm.Uloz_do_table(defName, offset.ToString(), 3);

        // The supply is set to 7.2 V again before all channels are disconnected and the board is
        // powered.
        ZNastav(7.2, 0);
        MUXNastav(MUX0.U5Y7, MUX1.U5Y7, MUX2.U5Y7, MUX3.U5Y7, MUX4.U5Y7, MUX5.U5Y7, MUX6.U5Y7, MUX7.U5Y7);
        DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
        wait.ms(1000);

        // zapnout napájení měřené části
        BINNastav(BINPIN.W00RST_CPUPI_EDT, true);

        // 2.1 (P)   (pouze pro produkci)
        defName = "I_KLID_MIN";
        MNastav(MERVST.PROUD_MIKROAMPERY, 0);
        wait.ms(100);
        // offset is reused to hold the idle current; the calibration value was already written, so
        // overwriting it is harmless.
        CekejNaInterval(defName, out offset, 2, 100, 5000, 500);
        frm.Uloz_do_table(defName, offset.ToString(), 2);
        frm.Uloz_do_table("I_KLID_MAX", offset.ToString(), 2);

        OdpojSignal();
      }

      /// <summary>
      /// Calibrates the second supply channel at 4.5 V with the first held at 0 and stores the
      /// returned offset.
      /// </summary>
      static void KALIBZ1P_4V5()
      {
        string defName = "KALIBZ1P_4V5";

        // 1. Ibs sonda je vložená do země
        MUXNastav(MUX0.U5Y3, MUX1.U5Y7, MUX2.U5Y7, MUX3.U5Y7, MUX4.U5Y7, MUX5.U5Y7, MUX6.U5Y2, MUX7.U5Y7);
        DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
        
        MNastav(MERVST.JEDNA_U6_MIN, 0);
        ZNastav(0, 4.5);
        wait.ms(200);
        double offset = KalibZ1q(4.5, 0.2);
        frm.Uloz_do_table(defName, offset.ToString(), 2);

        OdpojSignal();
      }

      /// <summary>
      /// Reads a current over I2C from the INA230 and accepts it only when it lies between the
      /// stored limits, retrying for up to five reads.
      /// </summary>
      static void I_INA230_MIN()
      {
        string defName = "I_INA230_MIN";
        double d = 0;
        // Two bytes hold one register read, and its length is passed to CteniI2C.
        Byte[] INA230_data = new byte[2];
        MUXNastav(MUX0.U5Y7, MUX1.U5Y1, MUX2.U5Y6, MUX3.U5Y6, MUX4.U5Y7, MUX5.U5Y7, MUX6.U5Y6, MUX7.U5Y7);
        DMUXNastav(0, 4, 6, 4, 2, 0, 6, 0);
        ZNastav(5, 3);

        BINNastav(BINPIN.W00RST_CPUPI_EDT, true);
        BINNastav(BINPIN.U00RST_CPUPI_I2C_EDT, true);
        wait.ms(500);
        // The CPU is released 500 ms after the I2C reset pin, and the 1 s wait lets it start
        // before the first read.
        BINNastav(BINPIN.U00RST_CPUPI_EDT, true);
        wait.ms(1000);
        // Counts in-range reads; the loop stops once three have been seen, whether or not they are
        // consecutive.
        int trysAgain = 3;
        for (int i = 0; i < 5; i++)
        {
          CteniI2C(128, 1, ref INA230_data, INA230_data.Length, 4);
          // The raw 16-bit value is scaled by 2.5e-6 and divided by 0.068; for example a raw 1000
          // gives 0.0025 / 0.068 ≈ 0.0368.
          d = (_myarray.BuffToUInt16Otoc(INA230_data, 0) * 2.5e-6 / 0.068);
          // Both limits are read from the table and divided by 1000 before the comparison, and the
          // bounds are exclusive.
          if ((Convert.ToDouble(Hodnota(defName)) / 1000 < d) && (Convert.ToDouble(Hodnota("I_INA230_MAX")) / 1000 > d))
          {
            trysAgain--;
            if (trysAgain <= 0) break;
          }
          else
          {
            // An out-of-range read is cleared to 0, so if the last of the five reads misses, 0 is
            // stored. For example, reads in, in, out, out, out store 0, while in, out, in, out, in
            // reach the third hit on the fifth read and store that value.
            d = 0;
            wait.ms(1000);
          }
        }
        
        frm.Uloz_do_table(defName, d.ToString(), 2);
        frm.Uloz_do_table("I_INA230_MAX", d.ToString(), 2);

        BINNastav(0);
        ZNastav(0, 0);
        BINNastav(BINPIN.U00RST_CPUPI_EDT, true);
        wait.s(1);

        OdpojSignal();
      }

      /// <summary>
      /// Measures the modem power-on pulse time, the 1.8 V rail, a command exchange from a file and
      /// the sleep currents, then powers everything off.
      /// </summary>
      static void TIME_PULZ_ON_MIN()
      {
        string defName = "TIME_PULZ_ON_MIN";

        // usbC1 is opened here at 57600 baud; the command exchange further down uses this
        // connection.
        usbC1.Open_Desc("PPZ148C1", 57600);

        // 1.Vext_5V 
        ZNastav(6, 0);
        BINNastav(BINPIN.W00RST_CPUPI_EDT, true);

        // Sériová linka TE za DMUX: U23PC
        MUXNastav(MUX0.U5Y7, MUX1.U5Y7, MUX2.U5Y7, MUX3.U5Y6, MUX4.U5Y6, MUX5.U5Y5, MUX6.U5Y7, MUX7.U5Y7);
        DMUXNastav(0, 0, 0, 0, 6, 5, 0, 4);

        // modem do stavu power.ON
        wait.ms(200);
        // Differs from the preceding routing only in MUX7, which switches to U5Y1 200 ms after the
        // serial path is set.
        MUXNastav(MUX0.U5Y7, MUX1.U5Y7, MUX2.U5Y7, MUX3.U5Y6, MUX4.U5Y6, MUX5.U5Y5, MUX6.U5Y7, MUX7.U5Y1);
        DMUXNastav(0, 0, 0, 0, 6, 5, 0, 4);
        
        wait.ms(200);
        // The timer is started only after the routing above, and TCti is read after 4 s, so the
        // stored pulse time depends on that order.
        tester.TStart(true);
        ChybaTester();

        wait.s(4);

        double d = tester.TCti();
        frm.Uloz_do_table(defName, d.ToString(), 2);
        frm.Uloz_do_table("TIME_PULZ_ON_MAX", d.ToString(), 2);

        defName = "VDD_EXT_1V8_MIN";
        MUXNastav(MUX0.U5Y7, MUX1.U5Y3, MUX2.U5Y7, MUX3.U5Y7, MUX4.U5Y7, MUX5.U5Y7, MUX6.U5Y2, MUX7.U5Y1);
        DMUXNastav(0, 3, 0, 0, 0, 0, 0, 4);
        MNastav(MERVST.JEDNA_U6_MIN, 0);
        wait.s(1);
        MCti(out d);
        frm.Uloz_do_table(defName, d.ToString(), 2);
        frm.Uloz_do_table("VDD_EXT_1V8_MAX", d.ToString(), 2);
        
        // 3. Test modemu
        defName = "TEST_MODEM";
        string tx;
        string rx;
        bool bOK = false;
        // The 30 s wait passes before the serial path is rerouted and the first line of the file
        // is sent.
        wait.s(30);

        MUXNastav(MUX0.U5Y7, MUX1.U5Y7, MUX2.U5Y7, MUX3.U5Y7, MUX4.U5Y6, MUX5.U5Y5, MUX6.U5Y7, MUX7.U5Y1);
        DMUXNastav(0, 0, 0, 0, 6, 5, 0, 4);

        string filePath = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
        if (!File.Exists(filePath)) throw new Exception("(!File.Exists(" + filePath + "))");

        MonitorPrint("\r\n==========\r\nkontrola podle souboru");

        StreamReader File_bin = new StreamReader(filePath, Encoding.Default, false);
        // The file holds pairs of lines, a command and then its expected reply; reading stops at
        // the first empty or missing command line.
        while (!string.IsNullOrEmpty(tx = File_bin.ReadLine()))
        {
          rx = File_bin.ReadLine();
          if (ModemAnswer(usbC1, usbC1, tx, rx, repeatRead) == false)
          {
            // Any failed pair gives ERR even if earlier pairs passed, and an empty file never sets
            // bOK, so it also gives ERR.
            bOK = false;
            break;
          }
          bOK = true;
        }
        File_bin.Close();
        frm.Uloz_do_table(defName, bOK ? "OK" : "ERR");

        defName = "IKL_VBAT_SLEEP_MIN"; // hlavní napájení v rozmezí A5.R312 + A5.R304 = 820 ohm

        // ustálení rippleCTS
        MUXNastav(MUX0.U5Y7, MUX1.U5Y7, MUX2.U5Y7, MUX3.U5Y7, MUX4.U5Y1, MUX5.U5Y1, MUX6.U5Y2, MUX7.U5Y1);
        DMUXNastav(0, 0, 0, 0, 6, 2, 0, 4);

        MNastav(MERVST.PROUD_MIKROAMPERY, 0);
        wait.ms(100);
        CekejNaInterval(defName, out d, 1, 100, 5000, 0);
        frm.Uloz_do_table(defName, d.ToString(), 2);
        frm.Uloz_do_table("IKL_VBAT_SLEEP_MAX", d.ToString(), 2);

        // nastavení přípravku pro měření modemu
        MUXNastav(MUX0.U5Y7, MUX1.U5Y7, MUX2.U5Y7, MUX3.U5Y7, MUX4.U5Y6, MUX5.U5Y0, MUX6.U5Y7, MUX7.U5Y1);
        // After 1 s the routing goes back to the serial path used for the file exchange, so that
        // POWER_DOWN reaches the modem.
        DMUXNastav(0, 0, 0, 0, 6, 2, 0, 4);
        wait.ms(1000);
        MUXNastav(MUX0.U5Y7, MUX1.U5Y7, MUX2.U5Y7, MUX3.U5Y7, MUX4.U5Y6, MUX5.U5Y5, MUX6.U5Y7, MUX7.U5Y1);
        DMUXNastav(0, 0, 0, 0, 6, 5, 0, 4);
        // As in PROG_MODEM, the power-down reply is not checked and only one attempt is made.
        ModemAnswer(usbC1, usbC1, POWER_DOWN, POWER_DOWN_OK, 1);
        wait.s(1);

        // modem v SLEEP
        if (verDPS < 3)
        {
          // Board versions below 3 store the reading under the PSM keys; others use the NOPSM
          // keys, and the measurement is the same in both branches.
          defName = "I_MOD_PSM_MIN";
          // v rozmezí A309 = 15 Ohm, A311 = 1.2 Ohm, p = 0.5
          //                  I_modem: min = (Z1 * 1e6 / 15) * 0.5 / 1.2, max = (Z1 * 1e6 / 1.2) * 0.5 / 15

          MNastav(MERVST.PROUD_MIKROAMPERY, 0);
          wait.ms(100);
          CekejNaInterval(defName, out d, 1, 100, 5000, 0);
          frm.Uloz_do_table(defName, d.ToString(), 2);
          frm.Uloz_do_table("I_MOD_PSM_MAX", d.ToString(), 2);
        }
        else
        {
          defName = "I_MOD_NOPSM_MIN";
          // v rozmezí A5.R312 + A5.R304 = 820 ohm; A5.R309 = 15 Ohm, A5.R311 = 1.2 Ohm, p = 0.5
          //                  I_modem_min = (Z1 * 1e3 / (820 + (15 * 1.2 / (15 + 1.2)))) * 0.5 / 1.2
          //                  I_modem_max = (Z1 * 1e3 / (820 + (15 * 1.2 / (15 + 1.2)))) * 0.5 / 15
          MNastav(MERVST.PROUD_MIKROAMPERY, 0);
          wait.ms(100);
          CekejNaInterval(defName, out d, 1, 100, 5000, 0);
          frm.Uloz_do_table(defName, d.ToString(), 2);
          frm.Uloz_do_table("I_MOD_NOPSM_MAX", d.ToString(), 2);
        }

        // 5. power OFF
        BINNastav(0);
        ZNastav(0, 0);
        BINNastav(BINPIN.U00RST_CPUPI_EDT, true);
        BINNastav(BINPIN.U00RST_RST_EDT, true);
        wait.s(2);

        OdpojSignal();
      }

      // V0502 RevD, RevE, RevF
      static void U_Q2_OFF_MIN()
      {
        /*
        A5.R315 = 0 Ohm
           min = (78.1 * 1e3 / 8.2) * Ip * 2/3
           max = (80.8 * 1e3 / 8.2) * Ip
        A5.R315 = 2.2E+3 Ohm
           min = (78.1 * 1e3 / 10.4) * Ip * 2/3
           max = (80.8 * 1e3 / 10.4) * Ip 
        */

        string defName = "U_Q2_OFF_MIN";
        MUXNastav(MUX0.U5Y2, MUX1.U5Y7, MUX2.U5Y3, MUX3.U5Y7, MUX4.U5Y7, MUX5.U5Y7, MUX6.U5Y7, MUX7.U5Y0);
        // DMUX channel 7 at 3 with MUX7.U5Y0 gives the off state; the ON step below clears only
        // that channel.
        DMUXNastav(6, 0, 7, 0, 0, 0, 0, 3);

        ZNastav(5, 0);
        BINNastav(BINPIN.W00RST_CPUPI_EDT, true);
        wait.ms(500);

        BINNastav(BINPIN.U00RST_CPUPI_EDT, true);
        wait.ms(500);

        MNastav(MERVST.JEDNA_U6_MIN, 0);
        wait.ms(100);
        double d;
        MCti(out d);
        frm.Uloz_do_table(defName, d.ToString(), 1);
        frm.Uloz_do_table("U_Q2_OFF_MAX", d.ToString(), 1);
        
        // Q2 ON
        defName = "U_Q2_ON_MIN";
        /* 
        A5.R314 = 0 Ohm
           nabuzeni: min = 33 mV, max = (700 / 502) * 72 + 33
           provoz: min = 0.02730368635 * Ip * 6, max = 0.1190904417 * Ip   
        A5.R314 = 2.2E+3 Ohm
           nabuzeni: min = (700 / 3020.906556) * 33 + 33, max = (700 / 502) * 72 + 33
           provoz: min = 0.02730368635 * Ip * 6, max = 0.1190904417 * Ip  
        */
        MUXNastav(MUX0.U5Y2, MUX1.U5Y7, MUX2.U5Y3, MUX3.U5Y7, MUX4.U5Y7, MUX5.U5Y7, MUX6.U5Y7, MUX7.U5Y7);
        // Only channel 7 changes from the off routing, and the 500 ms wait lets the new state
        // settle before the reading.
        DMUXNastav(6, 0, 7, 0, 0, 0, 0, 0);
        MNastav(MERVST.JEDNA_U6_MIN, 0);
        wait.ms(500);
        MCti(out d);
        frm.Uloz_do_table(defName, d.ToString(), 1);
        frm.Uloz_do_table("U_Q2_ON_MAX", d.ToString(), 1);

        OdpojSignal();
      }
      
      /// <summary>
      /// Measures the voltage at Q8 with GPIO0 high, then the Q1/Q4 voltage, and resets the board.
      /// </summary>
      static void U_Q8_MIN()
      {
        string defName = "U_Q8_MIN";
        
        //  test Q8 - pín 4 IO33 modemu je v H, je nastaven výstup na zelené 
        MUXNastav(MUX0.U5Y7, MUX1.U5Y7, MUX2.U5Y2, MUX3.U5Y3, MUX4.U5Y7, MUX5.U5Y7, MUX6.U5Y7, MUX7.U5Y7);
        DMUXNastav(0, 0, 1, 7, 0, 0, 0, 0);
        ZNastav(6, 0);
        BINNastav(BINPIN.W00RST_CPUPI_EDT, true);
        wait.ms(500);

        // GPIO0 is raised before the routing changes and the reset pin is set, so the modem enters
        // the test state with that pin already high.
        BINNastav(BINPIN.U33GPIO0_EDT, true);
        wait.ms(100);

        MUXNastav(MUX0.U5Y7, MUX1.U5Y7, MUX2.U5Y7, MUX3.U5Y3, MUX4.U5Y2, MUX5.U5Y7, MUX6.U5Y7, MUX7.U5Y1);
        DMUXNastav(0, 0, 0, 7, 0, 0, 0, 4);
        wait.ms(1000);
        
        // modem do stavu testu
        BINNastav(BINPIN.U00RST_RST_EDT, true);
        wait.ms(200);
        
        MNastav(MERVST.JEDNA_U6_MIN, 0);
        wait.ms(100);
        double d;
        MCti(out d);
        frm.Uloz_do_table(defName, d.ToString(), 1);
        frm.Uloz_do_table("U_Q8_MAX", d.ToString(), 1);
        
        defName = "U_Q1_Q4_MIN";
        MUXNastav(MUX0.U5Y7, MUX1.U5Y7, MUX2.U5Y3, MUX3.U5Y7, MUX4.U5Y2, MUX5.U5Y7, MUX6.U5Y7, MUX7.U5Y1);
        DMUXNastav(0, 0, 1, 0, 0, 0, 0, 4);
        MNastav(MERVST.JEDNA_U6_MIN, 0);
        wait.ms(100);
        MCti(out d);
        frm.Uloz_do_table(defName, d.ToString(), 1);
        frm.Uloz_do_table("U_Q1_Q4_MAX", d.ToString(), 1);

        BINNastav(0);
        ZNastav(0, 0);
        BINNastav(BINPIN.U00RST_CPUPI_EDT, true);
        BINNastav(BINPIN.U00RST_RST_EDT, true);
        wait.s(2);
        // The reset pins are held for 2 s before this second BINNastav(0) call.
        BINNastav(0);

        OdpojSignal();
      }

      /// <summary>
      /// Measures TP15 with only the 3.3 V supply on, then with the modem routing active, and
      /// resets the board the same way as U_Q8_MIN.
      /// </summary>
      static void U_TP15_VCC_ZAP_MIN()
      {
        string defName = "U_TP15_VCC_ZAP_MIN";
        
        //  test Q2 - pín 4 IO33 modemu je H, je nastaven výstup na zelené 
        MUXNastav(MUX0.U5Y7, MUX1.U5Y1, MUX2.U5Y7, MUX3.U5Y7, MUX4.U5Y7, MUX5.U5Y3, MUX6.U5Y2, MUX7.U5Y7);
        DMUXNastav(0, 4, 0, 0, 0, 4, 0, 0);

        ZNastav(3.3, 0);
        BINNastav(BINPIN.W00RST_CPUPI_EDT, true);
        wait.ms(500);

        MNastav(MERVST.JEDNA_U6_MIN, 0);
        wait.ms(100);
        double d;
        MCti(out d);
        frm.Uloz_do_table(defName, d.ToString(), 2);
        frm.Uloz_do_table("U_TP15_VCC_ZAP_MAX", d.ToString(), 2);
        
        defName = "U_TP15_MOD_ON_MIN";

        // Adds MUX2.U5Y3 and the channel-7 routing used for the modem, then waits 500 ms before
        // measuring.
        MUXNastav(MUX0.U5Y7, MUX1.U5Y1, MUX2.U5Y3, MUX3.U5Y7, MUX4.U5Y7, MUX5.U5Y7, MUX6.U5Y2, MUX7.U5Y1);
        DMUXNastav(0, 4, 1, 0, 0, 0, 0, 4);
        wait.ms(500);
        MNastav(MERVST.JEDNA_U6_MIN, 0);
        wait.ms(100);
        MCti(out d);
        frm.Uloz_do_table(defName, d.ToString(), 2);
        frm.Uloz_do_table("U_TP15_MOD_ON_MAX", d.ToString(), 2);

        BINNastav(0);
        ZNastav(0, 0);
        BINNastav(BINPIN.U00RST_CPUPI_EDT, true);
        BINNastav(BINPIN.U00RST_RST_EDT, true);
        wait.s(2);
        BINNastav(0);

        OdpojSignal();
      }

      /// <summary>
      /// Runs the overvoltage sequence with both supplies on: it measures the supply and TP23
      /// voltages, disconnects the modem by the method that suits the board version, then measures
      /// TP27, the D9 current and the supply after Q1 turns off.
      /// </summary>
      static void Prepeti_D9_U2_Q1()
      {
        // Both supplies are set and the two pins raised before any routing, and the 1 s wait lets
        // the board settle first.
        ZNastav(5, 4.5);
        BINNastav(BINPIN.U33GPIO0_EDT, true);
        BINNastav(BINPIN.BIN6, true);
        wait.ms(1000);
                
        // 2.c -5 Ohm
        string defName = "UNAP38_Q1_ON_MIN";
        
        // analyzer z modemu: D50.DR1_DTR -5 Ohm je vložen do větve
        DMUXEnable(ModbusPPZ.ADDR.DR1_DTR, false);                
        // DMUXEnable with false is called before this routing and again before the final
        // measurement.
        MUXNastav(MUX0.U5Y7, MUX1.U5Y7, MUX2.U5Y7, MUX3.U5Y3, MUX4.U5Y7, MUX5.U5Y7, MUX6.U5Y2, MUX7.U5Y7);
        DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);

        MNastav(MERVST.JEDNA_U6_MIN, 0);
        wait.ms(100);
        double d;
        MCti(out d);
        frm.Uloz_do_table(defName, d.ToString(), 2);
        frm.Uloz_do_table("UNAP38_Q1_ON_MAX", d.ToString(), 2);

        defName = "U_TP23_MIN";
        MUXNastav(MUX0.U5Y7, MUX1.U5Y7, MUX2.U5Y7, MUX3.U5Y7, MUX4.U5Y3, MUX5.U5Y7, MUX6.U5Y2, MUX7.U5Y7);
        DMUXNastav(0, 0, 0, 0, 3, 0, 0, 0);
        MNastav(MERVST.JEDNA_U6_MIN, 0);
        wait.ms(100);
        MCti(out d);
        frm.Uloz_do_table(defName, d.ToString(), 1);
        frm.Uloz_do_table("U_TP23_MAX", d.ToString(), 1);

        defName = "U_TP23_OV_MIN";
        MUXNastav(MUX0.U5Y7, MUX1.U5Y0, MUX2.U5Y7, MUX3.U5Y7, MUX4.U5Y3, MUX5.U5Y7, MUX6.U5Y2, MUX7.U5Y7);
        DMUXNastav(0, 7, 0, 0, 3, 0, 0, 0);
        MNastav(MERVST.JEDNA_U6_MIN, 0);

        // Vext je 4.6V, nesmíme propálit ochranné diody v modemu
        if (verDPS < 3)
        {
          // zrušit pull-up, čímž se sám modem odpojí, pokud nemá napájecí proud
          // nastavit na obou stranách výstupní hodnoty, chceme na delší dobu izolaci modemu
          wait.ms(200);
          // The 10 ms pulse on BIN5 is the only step that differs from newer boards.
          BINNastav(BINPIN.BIN5, true);
          wait.ms(10);
          BINNastav(BINPIN.BIN5, false);
        }
        else // verze DPS 2.1
        {
          // modem odpojen Q9.GATE na H => Q9.Drain na L
          wait.ms(200);
          // Only channel 7 changes from the routing above, to MUX7.U5Y0 and DMUX 1.
          MUXNastav(MUX0.U5Y7, MUX1.U5Y0, MUX2.U5Y7, MUX3.U5Y7, MUX4.U5Y3, MUX5.U5Y7, MUX6.U5Y2, MUX7.U5Y0);
          DMUXNastav(0, 7, 0, 0, 3, 0, 0, 1);
        }
        // The 150 ms wait applies to both branches, so the TP23 overvoltage reading comes after
        // the modem has been disconnected.
        wait.ms(150);
        
        MCti(out d);
        frm.Uloz_do_table(defName, d.ToString(), 2);
        frm.Uloz_do_table("U_TP23_OV_MAX", d.ToString(), 2);

        defName = "U_TP27_Q1_MIN";
        MUXNastav(MUX0.U5Y7, MUX1.U5Y0, MUX2.U5Y7, MUX3.U5Y7, MUX4.U5Y3, MUX5.U5Y7, MUX6.U5Y2, MUX7.U5Y7);
        // All DMUX channels are cleared while the MUX routing stays set.
        DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
        MNastav(MERVST.JEDNA_U6_MIN, 0);
        wait.ms(100);
        CekejNaInterval(defName, out d, 1, 100, 5000, 0);
        frm.Uloz_do_table(defName, d.ToString(), 1);
        frm.Uloz_do_table("U_TP27_Q1_MAX", d.ToString(), 1);

        // modem ve stavu programování; tester vypínací signál pro Q1
        defName = "I_D9_MIN";
        MNastav(MERVST.PROUD_MIKROAMPERY, 0);
        wait.ms(100);
        // The current is read once after 100 ms, without the interval wait used for the voltages.
        MCti(out d);
        frm.Uloz_do_table(defName, d.ToString(), 1);
        frm.Uloz_do_table("I_D9_MAX", d.ToString(), 1);

        // max 3 s
        defName = "UNAP38_Q1_OFF_MIN";
        DMUXEnable(ModbusPPZ.ADDR.DR1_DTR, false);
        MUXNastav(MUX0.U5Y7, MUX1.U5Y7, MUX2.U5Y7, MUX3.U5Y3, MUX4.U5Y7, MUX5.U5Y7, MUX6.U5Y2, MUX7.U5Y7);
        DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);
        MNastav(MERVST.JEDNA_U6_MIN, 0);
        wait.ms(100);
        // The timeout here is 3000 instead of the 5000 used for the other interval waits.
        CekejNaInterval(defName, out d, 1, 100, 3000, 0);
        frm.Uloz_do_table(defName, d.ToString(), 2);
        frm.Uloz_do_table("UNAP38_Q1_OFF_MAX", d.ToString(), 2);

        OdpojSignal();
      }

    }
    #endregion
  }
}
