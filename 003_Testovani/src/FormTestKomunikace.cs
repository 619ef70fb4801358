/*
 * Runs a communication test on up to ten devices at once, each placed in a numbered position.
 * Scanning a 10-digit serial in the text box calls NewPozice, which claims a free position and
 * merges that device's parameter rows into the shared table tab, which is also the grid's data
 * source. ButtonStart_Click then runs a loop that ticks about once a second until StopTest is set.
 * Each tick it counts GPRS_ON timeouts, reads registrations from the Gprs server (which is handed
 * the same tab) and saves finished devices through Uloz_test and Uloz_stav. Position labels carry
 * state in Tag: 1 means occupied and waiting, null means free or finished.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELMELIO;
using GenDB;
using GPRS;
using KeyManager;
using MODBUS;
using RWREG;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Enums;
using Tester;
using Usb;
using WAIT_MS_US;
using Zavady;

namespace Testovani
{
  /// <summary>
  /// Each labelPozice1..10 label stands for one position; their colors and Tag values are kept in
  /// step with the POZICE column of tab.
  /// </summary>
  public class FormTestKomunikace : Form
  {
    public FormMonitor frmMon;
    /// <summary>
    /// Static, so it outlives this form instance; it is opened when checkBoxStartGPRS is checked
    /// and released only in Tester_ClosePorty.
    /// </summary>
    private static TesterPPZ148 tester;
    /// <summary>
    /// USB port used by the Pelmelio calls in the test loop; it stays null until checkBoxStartGPRS
    /// opens it.
    /// </summary>
    private static USB usbC0;
    int id_operace = 0;
    /// <summary>
    /// Number of positions in use (1 to 10), kept in the registry under this form's Name.
    /// </summary>
    int maxPozic;
    /// <summary>
    /// Set by KeyDown on Return so that the matching KeyUp does not handle the same key press a
    /// second time; KeyUp clears it again.
    /// </summary>
    bool textBoxKeyDown;
    /// <summary>
    /// One row per device parameter, keyed by POZICE, ID_VYR_C and PARAMETR, with TEST and ULOZENO
    /// flags and the measured value in NAMERENO.
    /// </summary>
    DataTable tab = new DataTable();
    /// <summary>
    /// Serial of the most recent scan; TAB_PARAMETR_POR_CISLO and UpdateIMEI read it after
    /// NewPozice has set it.
    /// </summary>
    string vyr_c;
    Wait wait = new Wait();
    /// <summary>
    /// Test duration that Uloz_test passes to UlozTest; the time of day holds the elapsed seconds.
    /// </summary>
    DateTime cas_test;
    /// <summary>
    /// True whenever the test loop is not running; EnabledControl sets it equal to its enable
    /// argument.
    /// </summary>
    bool StopTest;
    // helios
    GenDB.DB.Hlaska hlaska;
    /// <summary>
    /// Flipped on every loop tick; occupied positions, the Start button and the GPRS check box
    /// blink with it.
    /// </summary>
    bool blikej = false;
    /// <summary>
    /// Set on close so that an exception caught in ButtonStart_Click after that point plays no
    /// sound.
    /// </summary>
    bool nehrej = false;
    /// <summary>
    /// Result of IsModem for the current serial; it picks the SQL variant in TAB_PARAMETR_POR_CISLO
    /// and turns on IMEI filling in the loop.
    /// </summary>
    private bool vzorek;
    Button buttonZavada;
    Gprs gprs = null;
    /// <summary>
    /// Local address that is used as the default GPRS_IP registry value.
    /// </summary>
    string ip = string.Empty;

    private delegate void Monitor(string txt);
    private Monitor monitor;
    /// <summary>
    /// Does nothing when no monitor window is open, so callers need no null check.
    /// </summary>
    private void MonitorPrint(string txt) { if (monitor != null) monitor(txt); }
    // helios end

    public TextBox textBoxResult;
    private Label label4;
    private CheckBox checkBoxMonitor;
    private SplitContainer splitContainer1;
    private Button buttonStart;
    private Label labelPozice;
    private Label label1;
    private Label label2;
    private TextBox txtVyrC;
    private Label label5;
    private Label labelPozice6;
    private Label labelPozice5;
    private Label labelPozice4;
    private Label labelPozice3;
    private Label labelPozice2;
    private Label labelPozice1;
    private Label labelPozice8;
    private Label labelPozice7;
    private Label labelPozice9;
    private Label labelPozice10;
    private System.Windows.Forms.Timer timer1;
    private CheckBox checkBoxOpravar;
    private Button buttonVycistit;
    private NumericUpDown numericUpDownPozice;
    private DataGridView grid;
    private CheckBox checkBoxStartGPRS;
    private CheckBox checkBoxHelios;
    private IContainer components = null;

    /// <summary>
    /// The operation id defaults to the communication test and is passed to every GenDB call that
    /// takes id_operace.
    /// </summary>
    public FormTestKomunikace(int id_operace = Testy.OPERACE_TEST_KOMUNIKACE_PRISTROJE)
    {
      InitializeComponent();

      hlaska = new GenDB.DB.Hlaska(Hlaska);                     

      // Restores the saved form and splitter layout; FormClosed writes it back.
      RWReg.ReadRegCurrUserForm(this, splitContainer1, null, null, null);

      this.id_operace = id_operace;
    }

    private void FormTestKomunikace_Load(object sender, EventArgs e)
    {
      // helios
      buttonZavada.Image = GenDB.DB.Images[14];
      StopTest = true;
      // Defaults to 9 positions when the registry has no value yet.
      maxPozic = (int)RWReg.ReadRegCurrUser(Name, "maxPozic", 9);
      numericUpDownPozice.Value = maxPozic;
      VisibleLabelPozice(maxPozic);

      txtVyrC.Text = Properties.Resources.labelVyrC;
      vyr_c = txtVyrC.Text;

      ip = Gprs.GetLocalIPAddress().ToString();
      // Writes the values it has just read back to the registry, so the GPRS port (default 13000)
      // and IP entries exist for editing after the first load.
      RWReg.WriteRegCurrUser(Name, "GPRS_Port", RWReg.ReadRegCurrUser(Name, "GPRS_Port", 13000), 13000);
      RWReg.WriteRegCurrUser(Name, "GPRS_IP", RWReg.ReadRegCurrUser(Name, "GPRS_IP", ip), ip);

      // Needs Parent to be set before Load, because the size is taken from it.
      Size = new Size(Parent.Size.Width - 242, Parent.Size.Height - 4);
    }

    private void FormTestKomunikace_Shown(object sender, EventArgs e)
    {
      txtVyrC.Focus();
      txtVyrC.SelectAll();
    }

    private void FormTestKomunikace_FormClosed(object sender, FormClosedEventArgs e)
    {
      // Setting StopTest lets a running test loop leave at its next check; nehrej keeps a late
      // exception silent.
      nehrej = true;
      StopTest = true;
      // The static monitor delegates in the libraries are cleared, so they no longer write into
      // the closed window.
      if (frmMon != null)
      {
        frmMon.Close();
        frmMon = null;
        monitor = null;
        Testy.monitor = null;
        Gprs._monitor = null;
        USB.monitor = null;
        Pelmelio.monitor = null;
        Modbus.monitor = null;
      }
      // ukladaní 
      RWReg.WriteRegCurrUserForm(this, splitContainer1, null, null, null);

      if (gprs != null)
      {
        gprs.ServerStartSyn(false);
        gprs = null;
      }

      // Releases the tester and USB port only after the Gprs server has been stopped.
      Tester_ClosePorty();
    }

    /// <summary>
    /// With plusText the text is appended on a new line; otherwise it replaces the box. The
    /// background color and sound come from typ, and the text is returned to the caller.
    /// </summary>
    private string Hlaska(string text, DB.TypHlasky typ, bool plusText)
    {
      MonitorPrint("\r\n" + text);
      if (plusText)
        textBoxResult.Text += textBoxResult.Text.Length > 0 ? "\r\n" + text : text;
      else
        textBoxResult.Text = text;
      textBoxResult.BackColor = GenDB.DB.Barva(typ);
      GenDB.DB.Zahraj(typ);
      // Repaints at once, because messages are often raised from inside the running test loop.
      Refresh();
      textBoxResult.Refresh();

      return text;
    }


    // helios end

    Control FindControl(string name)
    {
      // Searches only the direct children of Panel1, which hold the position labels, and returns
      // null when no control has that name.
      Control[] c = splitContainer1.Panel1.Controls.Find(name, false);
      return c.Length.Equals(0) ? null : c[0];
    }

    /// <summary>
    /// For max = 4, labels 1 to 4 are shown and labels 5 to 10 are hidden.
    /// </summary>
    void VisibleLabelPozice(int max)
    {
      for (int i = 1; i <= 10; i++)
        FindControl("labelPozice" + i).Visible = i <= max;
    }

    private void NumericUpDownPozice_ValueChanged(object sender, EventArgs e)
    {
      // Saves the new maximum; the NewPozice that follows removes any rows whose POZICE is greater
      // than it.
      maxPozic = (int)numericUpDownPozice.Value;
      RWReg.WriteRegCurrUser(Name, "maxPozic", maxPozic, 1);
      VisibleLabelPozice(maxPozic);
      txtVyrC.Focus();
      txtVyrC.SelectAll();
    }

    private void TxtVyrC_KeyUp(object sender, KeyEventArgs e)
    {
      // Acts only when KeyDown did not already handle this Return, and only for exactly ten
      // digits.
      if (!textBoxKeyDown && e.KeyCode == Keys.Return)
      {
        if (txtVyrC.Text.Length == 10 && GenDB.DB.IsNumeric(txtVyrC.Text))
        {
          NewPozice();
          if (StopTest)
            ButtonStart_Click(this, new EventArgs());
        }
        txtVyrC.Focus();
        txtVyrC.SelectAll();
      }
      textBoxKeyDown = false;
    }

    private void TxtVyrC_KeyDown(object sender, KeyEventArgs e)
    {
      // Unlike KeyUp, there is no length or digit check here; TestVyr_c inside NewPozice validates
      // the serial.
      if (e.KeyCode == Keys.Return)
      {
        textBoxKeyDown = true;
        RWReg.WriteRegCurrUser("Testuj", "txtVyrC", txtVyrC.Text, "");
        NewPozice();
        // Starts the test loop after the first scan if it is not already running.
        if (StopTest)
          ButtonStart_Click(this, new EventArgs());
        txtVyrC.Focus();
        txtVyrC.SelectAll();
      }
    }



    private void NewPozice()
    {
      vyr_c = txtVyrC.Text;
      // Starts from the free position shown in labelPozice; an empty table always restarts at 1.
      int i = Convert.ToInt32(labelPozice.Text);
      // Rows.Count still counts rows marked deleted, so delRow stays true after positions are
      // freed.
      bool delRow = tab != null && !tab.Rows.Count.Equals(0);
      i = delRow ? i : 1;

      int max = (int)numericUpDownPozice.Value;
      vzorek = GenDB.DB.IsModem(vyr_c);

      try
      {
        Cursor = Cursors.WaitCursor;
        // helios
        uint id_vyr_c = 0;
        int por_cislo = 0;
        int id_opearece_por_cislo = 0;
        bool add = true;
        // Validates the serial and returns its id and sequence number; on failure it returns at
        // once and finally restores the cursor.
        if (!GenDB.DB.TestVyr_c(vyr_c, out id_vyr_c, out por_cislo, hlaska))
          return;

        if( delRow )
        {
          // Picks the rows of a device scanned again and any rows above the current maximum. For
          // example, lowering the maximum from 5 to 3 selects the rows at positions 4 and 5.
          DataRow[] rows = tab.Select("id_vyr_c = " + id_vyr_c + " OR POZICE > " + max);
          if( rows != null && !rows.Length.Equals(0) )
          {
            Control label = FindControl("labelPozice" + rows[0]["POZICE"]);
            label.BackColor = SystemColors.Control;
            label.Tag = null;
            // Scanning a serial that is already placed frees its position instead of adding it
            // again; add = false skips the insert below.
            if (Convert.ToUInt32(rows[0]["ID_VYR_C"]).Equals(id_vyr_c))
            {
              add = false;
              hlaska(rows[0]["POZICE"] + ". " + Properties.Resources.PoziceUvolnena, DB.TypHlasky.Warning, false);
            }
            // Delete only marks the rows; Select leaves out deleted rows, so the search below
            // finds the freed position.
            foreach (DataRow row in rows)
              row.Delete();
          }
        } 

        // kontrola povolenosti HELIOSu
        if (checkBoxHelios.Checked)
          if (GenDB.DB.PovolenyTestHelios(vyr_c, id_operace, hlaska) != 0)
            return;

        // Finds the lowest position with no rows. With max = 3 and positions 1 and 3 taken, i
        // becomes 2. If none is free, labelPozice stays "0" and i keeps its earlier value.
        for (int j = 1; j <= max; j++)
        {
          labelPozice.Text = "0";
          DataRow[] rows = null;
          Control label = FindControl("labelPozice" + j);
          if (!tab.Rows.Count.Equals(0))
            rows = tab.Select("POZICE = " + j);
          if(rows == null || rows.Length.Equals(0))
          {
            i = j;
            labelPozice.Text = j.ToString();
            break;
          }
        }

        // i is 0 only when the previous scan left labelPozice at "0", meaning every position was
        // taken and this scan freed none.
        if (i.Equals(0) & delRow)
          hlaska(Properties.Resources.PoziceObsazeny, DB.TypHlasky.Error, false);
        else if(add)
        {
          //Helios
          if (!GenDB.DB.TestSestavy(vyr_c, id_vyr_c, id_operace, por_cislo, hlaska, true))
            return;

          // helios end
          hlaska(i + ". " + Properties.Resources.PoziceOK, DB.TypHlasky.Success, false);

          // Resolves the operation-and-sequence id under which the parameter rows are loaded and
          // later saved.
          id_opearece_por_cislo = GenDB.DB.Get_id_operace_por_cislo(por_cislo, id_operace);

          Control label = FindControl("labelPozice" + i);
          label.BackColor = GenDB.DB.Barva(DB.TypHlasky.Test);
          // Tag 1 marks the position as occupied and still under test; the loop blinks it and
          // Uloz_stav clears it.
          label.Tag = 1;
          TAB_PARAMETR_POR_CISLO(id_opearece_por_cislo, id_vyr_c, i);
          // The server holds the same table object, so it sees the new rows.
          if( gprs != null)
            gprs._tabGPRS_KOMUNIK = tab;

          // Works out the next free position for display; "0" here makes the next scan report that
          // all positions are full.
          for (int j = 1; j <= max; j++)
          {
            labelPozice.Text = "0";
            DataRow[] rows = null;
            Control lp = FindControl("labelPozice" + j);
            if (!tab.Rows.Count.Equals(0))
              rows = tab.Select("POZICE = " + j);
            if (rows == null || rows.Length.Equals(0))
            {
              labelPozice.Text = j.ToString();
              break;
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Reverts the position that was being filled when loading failed, for example on the
        // NoDataIMEI exception thrown by TAB_PARAMETR_POR_CISLO.
        Control label = FindControl("labelPozice" + i);
        if (label.Tag != null)
        {
          label.BackColor = SystemColors.Control;
          label.Tag = null;
        }

        for (int j = 1; j <= max; j++)
        {
          labelPozice.Text = "0";
          DataRow[] rows = null;
          Control lp = FindControl("labelPozice" + j);
          if (!tab.Rows.Count.Equals(0))
            rows = tab.Select("POZICE = " + j);
          if (rows == null || rows.Length.Equals(0))
          {
            labelPozice.Text = j.ToString();
            break;
          }
        }

        hlaska(ex.Message, DB.TypHlasky.Error, false);
      }
      finally
      {
        Cursor = Cursors.Default;
      }
    }

    /// <summary>
    /// Zaplní tabulku daty.
    /// </summary>
    public void TAB_PARAMETR_POR_CISLO(int id_operace_por_cislo, uint id_vyr_c, int pozice)
    {            
      DataTable tabParam; 
      // XML mode reads the rows directly; otherwise the rows are queried from the database and
      // their IMEI is replaced.
      if (GenDB.DB.IsXML())
        tabParam = GenDB.DB.GetXMLKomunikace(id_vyr_c, pozice);
      else
      {
        GenDB.DB.FindTableDB("C_PARAMETR_POR_CISLO", GenDB.DB.Con);
        GenDB.DB.MakeKompletaceAsHelios(vyr_c, id_vyr_c);

        string sqlText;

        if (vzorek)
          sqlText = GenDB.DB.FTK_TAB_PARAMETR_POR_CISLO_VZOREK(pozice, vyr_c, id_operace_por_cislo);
        else
          sqlText = GenDB.DB.FTK_TAB_PARAMETR_POR_CISLO(pozice, id_operace_por_cislo, id_vyr_c);

        tabParam = GenDB.DB.GetDataTable(sqlText, GenDB.DB.Con);

        // prepsani IMEI na aktuálne nahrané
        UpdateIMEI(tabParam, vyr_c);

      }
      // An empty result throws; NewPozice catches it and frees the label.
      if (tabParam == null || tabParam.Rows.Count == 0)
        throw new Exception(Properties.Resources.NoDataIMEI);

      // Adds the new rows to the table shared with the grid and the Gprs server.
      GenDB.DB.Merge(tab, tabParam);

      // The grid shows the rows ordered by position, whatever order they were merged in.
      tab.DefaultView.Sort = "POZICE";

      if (tab != null && tab.Rows.Count != 0 )
      {
          grid.DataSource = tab;

          grid.Columns["ID_VYR_C"].Visible = false;
          grid.Columns["ID_PARAMETR_POR_CISLO"].Visible = false;
          grid.Columns["ID_OPERACE_POR_CISLO"].Visible = false;
          grid.Columns["ULOZENO"].Visible = false;
          grid.Columns["PATH"].Visible = false;

          // Column sorting is switched off and the cells are read-only, so the grid stays ordered
          // by POZICE.
          foreach(DataGridViewColumn col in grid.Columns)
          {
              col.SortMode = DataGridViewColumnSortMode.NotSortable;
              col.ReadOnly = true;
          }
      }
    }

    /// <summary>
    /// The tab parameter hides the field of the same name; when IMEIHelios returns a non-empty
    /// value, it is written into every row of the table that was passed in.
    /// </summary>
    public void UpdateIMEI(DataTable tab, string vyr_c)
    {
      string iMEI = GenDB.DB.IMEIHelios(vyr_c);
      if (iMEI != "")
      {
        for (int i = 0; i < tab.Rows.Count; i++)
        {
          tab.Rows[i]["IMEI"] = iMEI;
        }
      }
    }

    private void ButtonStart_Click(object sender, EventArgs e)
    {
      Color color = SystemColors.Control;
      try
      {
        // The button caption tells start from stop. EnabledControl swaps the caption, so the next
        // click takes the stop branch.
        if (buttonStart.Text == Properties.Resources.buttonStart)
        {
          EnabledControl(false);
          // Everything else is disabled, but the button stays enabled so the operator can stop the
          // loop.
          buttonStart.Enabled = true; 
          try
          {
            if (frmMon != null)
            {
              frmMon.Close();
              frmMon = null;
              monitor = null;
              Gprs._monitor = null;
              USB.monitor = null;
              Pelmelio.monitor = null;
              Modbus.monitor = null;
            }

            if (checkBoxMonitor.Checked)
            {
              frmMon = new FormMonitor();
              frmMon.MdiParent = MdiParent;
              frmMon.Dock = DockStyle.Right;
              frmMon.Show();
              monitor = new Monitor(frmMon.Monitor);
              Gprs._monitor = new Gprs.Monitor(frmMon.Monitor);
              Usb.USB.monitor = new USB.Monitor(frmMon.Monitor);
              Pelmelio.monitor = new Pelmelio.Monitor(frmMon.Monitor);
              Modbus.monitor = new Modbus.Monitor(frmMon.Monitor);
            }
          }
          catch (Exception)
          {
            // Any failure while setting up the monitor ends the start with a single message.
            throw new Exception(Properties.Resources.MonitorErorr);
          }

          string gprsIP = RWReg.ReadRegCurrUser(Name, "GPRS_IP", ip).ToString();
          int gprsPort = (int)RWReg.ReadRegCurrUser(Name, "GPRS_Port", 13000);

          if ( gprs != null)
          {
            gprs.ServerStartSyn(false);
            gprs = null;
          }

          // A new server is made on every start from the registry IP and port, and it is given the
          // shared table.
          gprs = new Gprs(gprsPort, gprsIP, string.Empty);
          gprs._tabGPRS_KOMUNIK = tab;
          gprs.ServerStartSyn(true);
          MonitorPrint("\r\nStart naslouchání na IP(" + gprsIP + "), port(" + gprsPort + ")");

          while (!StopTest)
          {
            blikej = !blikej;
            // The loop runs about once a second; GPRS_ON counters below therefore count seconds.
            wait.ms(1000);

            if (tab != null && !tab.Rows.Count.Equals(0))
            {
              if (checkBoxStartGPRS.Checked)
              {
                Pelmelio.ClearDatCasGlobal();
                try
                {
                  // When checkBoxStartGPRS is checked, the USB device is contacted on every tick;
                  // the result only sets the color the check box blinks with.
                  Pelmelio.isCrypted = CRYPTED_ELG.Unknown;
                  PELMELIO.Pelmelio.ProtPelmelio(usbC0, PacketGroup.Radrobot3, HESLO_ELG.Prazdne, null, 100, 1);
                  PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.VP_CTENI_STAVU_POLOZKY, 100, 1);
                  color = GenDB.DB.Barva(DB.TypHlasky.Success);
                  GenDB.DB.Zahraj(DB.TypHlasky.Info);
                }
                catch (Exception)
                {
                  color = GenDB.DB.Barva(DB.TypHlasky.Error);
                }
              }

              // Every GPRS_ON row that is neither tested nor saved keeps its waiting time in
              // NAMERENO. An empty value starts at 0, and any text already in it (such as an IMEI
              // error) causes a save.
              DataRow[] start = tab.Select("PARAMETR = 'GPRS_ON' AND TEST = 0 AND ULOZENO = 0");
              if( start.Length != 0 )
              {
                foreach (DataRow dr in start)
                {
                  if (string.IsNullOrEmpty(dr["NAMERENO"].ToString()))
                    dr["NAMERENO"] = 0;
                  if (!DB.IsNumeric(dr["NAMERENO"].ToString()))
                    Uloz_test((uint)dr["ID_VYR_C"]);
                  if(DB.IsNumeric(dr["NAMERENO"].ToString()))
                  {
                    dr["NAMERENO"] = Convert.ToInt32(dr["NAMERENO"]) + 1;
                    // With HODNOTA = 60, the 61st tick replaces the count with "ERR(timeOut=60)"
                    // and saves the device.
                    if (Convert.ToInt32(dr["NAMERENO"]) > Convert.ToInt32(dr["HODNOTA"]))
                    {
                      dr["NAMERENO"] = "ERR(timeOut=" + dr["HODNOTA"] + ")";
                      Uloz_test((uint)dr["ID_VYR_C"]);
                    }

                  }


                }
              }

              // When gprs is null the lifted comparison is false and no registration is read.
              for (int registrated = 0; registrated < gprs?._pocetRegistraci; registrated++)
              {
                if(gprs._poleRegistraci[registrated] == null)
                  continue;

                // The serial is padded to ten digits, so 12345 becomes "0000012345" and matches
                // VYR_C.
                string vyr_c = gprs._poleRegistraci[registrated].VyrobniCisloPristroje.ToString("0000000000");

                if (GenDB.DB.IsXML() || vzorek)
                {
                  //doplnit imei na 0000000000
                  for (int k = 0; k < tab.Rows.Count; k++)
                  {
                    // In XML or sample mode, an IMEI made only of zeros is taken from the
                    // registering modem.
                    if (tab.Rows[k]["VYR_C"].ToString() == vyr_c && tab.Rows[k]["IMEI"].ToString().All(b => b == '0'))
                      tab.Rows[k]["IMEI"] = gprs._poleRegistraci[registrated].ID_Modem;
                  }
                }

                // A row with the same IMEI but a different serial wins, and the device is matched
                // by IMEI from then on.
                DataRow[] rows2 = tab.Select("(IMEI = " + gprs._poleRegistraci[registrated].ID_Modem + ") AND (VYR_C <> '" + vyr_c + "')");
                if (rows2.Length != 0)
                {
                  MonitorPrint("\r\nDle IMEI provedena záměna VYR_C(" + vyr_c + "), za VYR_C(" + rows2[0]["VYR_C"].ToString() + ")");
                  vyr_c = rows2[0]["VYR_C"].ToString();
                }

                DataRow[] rows = tab.Select("VYR_C = '" + vyr_c + "' AND PARAMETR = 'GPRS_ON' AND TEST = 0 AND ULOZENO = 0");
                if (rows.Length != 0)
                {
                  DataRow[] rows4 = tab.Select("VYR_C = '" + vyr_c + "' AND PARAMETR = 'GPRS_ON' AND TEST = 0 AND ULOZENO = 0 AND IMEI = " + gprs._poleRegistraci[registrated].ID_Modem);
                  // The serial matches but the IMEI does not; the error text is saved as
                  // non-numeric on the next tick.
                  if (rows4.Length.Equals(0))
                    rows[0]["NAMERENO"] = "ERR(IMEI " + gprs._poleRegistraci[registrated].ID_Modem + ")";
                }
                DataRow[] rows3 = tab.Select("VYR_C = '" + vyr_c + "' AND PARAMETR = 'GPRS_SIGNAL' AND TEST = 0 AND ULOZENO = 0");
                if (rows3.Length != 0)
                {
                  rows3[0]["NAMERENO"] = gprs._poleRegistraci[registrated].SilaSignalu;

                  DataRow[] rows2st = tab.Select("VYR_C = '" + vyr_c + "' AND PARAMETR = 'GPRS_KOMUNIK' AND TEST = 0 AND ULOZENO = 0");
                  if (rows2st.Length != 0)
                    rows2st[0]["NAMERENO"] = string.IsNullOrEmpty(gprs._komunikace[registrated]) ? "ERR(no result)" : gprs._komunikace[registrated];

                  // Clearing the slot means each registration is read only once; the device is
                  // then saved.
                  gprs._poleRegistraci[registrated] = null;
                  Uloz_test((uint)rows3[0]["ID_VYR_C"]);
                }
              }
              for (int j = 1; j <= 10; j++)
              {
                Control lp = FindControl("labelPozice" + j);
                // Only positions still under test (Tag above 0) blink; finished ones keep their
                // pass or fail color.
                if (lp != null && lp.Tag != null && (int)lp.Tag > 0)
                  if (blikej)
                    lp.BackColor = GenDB.DB.Barva(DB.TypHlasky.Test);
                  else
                    lp.BackColor = SystemColors.Control;
              }
            }
            if (blikej)
            {
              if(tab != null && !tab.Rows.Count.Equals(0))
                checkBoxStartGPRS.BackColor = checkBoxStartGPRS.Checked ? color : SystemColors.Control;
              buttonStart.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.Success);
            }
            else
              checkBoxStartGPRS.BackColor = buttonStart.BackColor = SystemColors.Control;
          }
          // Reached once StopTest is set, by the stop branch, by FormClosed or by EnabledControl.
          if (gprs != null)
          {
            gprs.ServerStartSyn(false);
            gprs = null;
            MonitorPrint("\r\nEnd naslouchání na IP(" + gprsIP + "), port(" + gprsPort + ")");
          }
          EnabledControl(true);
        }
        else
        {
          // The loop started by the earlier click leaves at its next check and re-enables the
          // controls.
          buttonStart.Enabled = false;
          StopTest = true;
        }
      }
      catch (Exception ex)
      {
        EnabledControl(true);
        buttonStart.Enabled = true;
        MonitorPrint("\r\nException(" + ex + ")");
        textBoxResult.Text = "Exception(" + ex + ")";
        textBoxResult.BackColor = GenDB.DB.Barva(DB.TypHlasky.Error);
        // After the form has closed, the error is shown without a sound.
        if (nehrej)
          return;
        GenDB.DB.Zahraj(DB.TypHlasky.Error);
      }     
    }

    /// <summary>
    /// Returns true when the device has no row for that parameter. Otherwise it evaluates the row,
    /// sets STAV and TEST, clears the label Tag and colors the label and the grid STAV cell green
    /// or red.
    /// </summary>
    private bool Uloz_stav(uint id_vyr_c, string parametr)
    {
      bool stav = true;
      DataRow[] rows = tab.Select("ID_VYR_C = " + id_vyr_c.ToString() + " AND PARAMETR = '" + parametr + "'", string.Empty);
      if(!rows.Length.Equals(0) )
      {
        int pozice = (int)rows[0]["POZICE"];
        int por_cislo = (int)rows[0]["POR_CISLO"];
        stav = GenDB.DB.Stav(tab, rows[0]);
        rows[0]["STAV"] = stav;
        rows[0]["TEST"] = true;
        Control label = FindControl("labelPozice" + pozice);
        label.Tag = null;
        if (stav)
          label.BackColor = GenDB.DB.Barva(DB.TypHlasky.Success);
        else
          label.BackColor = GenDB.DB.Barva(DB.TypHlasky.Error);

        int id = VratIdGrid(por_cislo, "POR_CISLO", id_vyr_c, "ID_VYR_C", grid);
        grid.Rows[id].Cells["STAV"].Style.BackColor = label.BackColor;
        grid.Rows[id].Selected = false;
      }

      return stav;
    }

    /// <summary>
    /// Saves every unsaved row of one device once; rows marked ULOZENO = 1 are skipped next time.
    /// </summary>
    private void Uloz_test(uint id_vyr_c)
    {
      try
      {
        if (tab == null || tab.Rows.Count.Equals(0))
          return;


        DataRow[] rows = tab.Select("ID_VYR_C = " + id_vyr_c + " AND ULOZENO = 0");
        if (rows.Length.Equals(0))
          return;

        bool stav = true;
        string por_cisla = string.Empty;
        int pozice = (int)rows[0]["POZICE"];
        double sekund = 0;
        // On error text the limit HODNOTA stands for the duration; otherwise NAMERENO holds the
        // counted seconds.
        if (rows[0]["NAMERENO"].ToString().Contains("ERR("))
          sekund = Convert.ToDouble(rows[0]["HODNOTA"]);
        else
          sekund = Convert.ToDouble(rows[0]["NAMERENO"].ToString());

        string cas = TimeSpan.FromSeconds(sekund).ToString();
        // Removes the fraction: 12.5 s gives "00:00:12.5000000" (16 characters), which becomes
        // "00:00:12". Convert.ToDateTime then gives today's date with that time.
        if (cas.Length.Equals(16))
          cas = cas.Remove(8, 8);
        cas_test = Convert.ToDateTime(cas);
        // Signal and communication are evaluated only when GPRS_ON passed.
        if (stav &= Uloz_stav(id_vyr_c, "GPRS_ON"))
        {
          stav &= Uloz_stav(id_vyr_c, "GPRS_SIGNAL");
          stav &= Uloz_stav(id_vyr_c, "GPRS_KOMUNIK");
        }

        foreach (DataRow row in rows)
        {
          if (!(bool)row["STAV"] && (bool)row["TEST"])
            por_cisla += row["POR_CISLO"] + ", ";
          row["ULOZENO"] = true;
        }
        por_cisla = por_cisla.TrimEnd(", ".ToCharArray());
        Result(stav, pozice);
        // Service mode shows the result but returns before both database saves and before the
        // focus lines at the end.
        if (checkBoxOpravar.Checked)
        {
          MonitorPrint("\r\n(Servisní režim, neukládá se do databáze)");
          textBoxResult.Text += "\r\n" + Properties.Resources.checkBoxOpravar + ", " + Properties.Resources.NeukladaDB;
          return;
        }
        else
        {
          int id = 0;
          int id_operace_por_cislo = (int)rows[0]["ID_OPERACE_POR_CISLO"];
          GenDB.DB.UlozTest(stav, rows, cas_test, id_operace_por_cislo, (uint)id_vyr_c, por_cisla, ref id);
        }
        // helios

        if (checkBoxHelios.Checked)
          GenDB.DB.UlozTestHelios(stav, rows[0]["VYR_C"].ToString(), id_operace, hlaska);
        // helios end
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "caption", MessageBoxButtons.OK);
      }

      txtVyrC.Focus();
      txtVyrC.SelectAll();
      txtVyrC.Refresh();
    }

    /// <summary>
    /// Returns the index of the grid row matching both values, or int.MinValue when there is none.
    /// It throws when the grid is empty or the columns are not int and uint.
    /// </summary>
    private int VratIdGrid(int intHodnota1, string colName1, uint intHodnota2, string colName2, DataGridView grid)
    {
      if (grid.Rows.Count.Equals(0) || grid.Columns[colName1].ValueType != typeof(int) || grid.Columns[colName2].ValueType != typeof(uint))
        throw new Exception("fce VratIdGrid(grid.Rows.Count.Equals(0) || grid.Columns[colName].ValueType != typeof(string))");
      foreach (DataGridViewRow row in grid.Rows)
        if ((int)row.Cells[colName1].Value == intHodnota1 && (uint)row.Cells[colName2].Value == intHodnota2)
          return row.Index;
      return int.MinValue;
    }

    void Result(bool result, int pozice)
    {
      if(result)
      hlaska(pozice + ". " + Properties.Resources.PoziceTestOK, DB.TypHlasky.Done, false);
      else
        hlaska(pozice + ". " + Properties.Resources.PoziceTestErr, DB.TypHlasky.Error, false);
    }

    private void EnabledControl(bool enable)
    {
      if (enable)
        buttonStart.Text = Properties.Resources.buttonStart;
      else
        buttonStart.Text = Properties.Resources.buttonStop;
      // Disabling controls means a test is running, so StopTest becomes false; enabling sets it
      // back to true.
      StopTest = enable;
      grid.Enabled = enable;
      checkBoxMonitor.Enabled = enable;
      checkBoxStartGPRS.Enabled = enable;
      numericUpDownPozice.Enabled = enable;
      buttonStart.Enabled = enable;
      checkBoxOpravar.Enabled = enable;

      if (enable)
      {
        // Positions still occupied get the test color back after blinking; the loop stops at the
        // first label that is missing.
        for (int j = 1; j <= 10; j++)
        {
          Control lp = FindControl("labelPozice" + j);
          if (lp == null)
          {
            break;
          }
          if (lp.Tag != null)
            if ((int)lp.Tag == 1)
              lp.BackColor = GenDB.DB.Barva(DB.TypHlasky.Test);
        }
        checkBoxStartGPRS.BackColor = buttonStart.BackColor = SystemColors.Control;
      }

      // The 50 ms timer refocuses the serial box once and then stops itself in Timer1_Tick.
      timer1.Start();
    }

    private void Timer1_Tick(object sender, EventArgs e)
    {
      txtVyrC.Focus();
      txtVyrC.SelectAll();
      timer1.Stop();
    }

    private void CheckBoxMonitor_CheckedChanged(object sender, EventArgs e)
    {
      txtVyrC.Focus();
      txtVyrC.SelectAll();
    }

    private void ButtonZavada_Click(object sender, EventArgs e)
    {
      // The dialog is modal and receives the serial currently typed, not the last one placed.
      Form fm = new FormZavada(id_operace, txtVyrC.Text);
      fm.Text = Text;
      fm.ShowDialog();

      txtVyrC.Focus();
      txtVyrC.SelectAll();
    }

    private void CheckBoxOpravar_CheckedChanged(object sender, EventArgs e)
    {
      bool check = false;
      bool isChecked = checkBoxOpravar.Checked;
      if (isChecked)
      {             
        // Only checking the box asks for a password; unchecking needs none.
        Result_heslo result = GenDB.DB.Heslo(Typ_heslo.Opravar);
        switch (result)
        {
          case Result_heslo.Close:
          case Result_heslo.Combobox:
            check = false;
            break;
          case Result_heslo.Error:
            MessageBox.Show(Properties.Resources.AccesDenied, Properties.Resources.PswErr, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            check = false;
            break; 
          case Result_heslo.OK:
            check = true;
            break;
        }
          
      }
        

     if (checkBoxOpravar.Checked != check)
     {
            // Setting Checked raises this handler again with false, which needs no password and
            // changes nothing more.
            checkBoxOpravar.Checked = check;
     }
     txtVyrC.Focus();
     txtVyrC.SelectAll();
    }


    private void ButtonVycistit_Click(object sender, EventArgs e)
    {
      // Clear removes every row from the table shared with the grid and the server, so every label
      // is reset and numbering restarts at 1.
      tab.Clear();
      for (int j = 1; j <= 10; j++)
      {
        Control lp = FindControl("labelPozice" + j);
        lp.Tag = null;
        lp.BackColor = SystemColors.Control;
      }
      labelPozice.Text = "1";
      txtVyrC.Focus();
      txtVyrC.SelectAll();
    }

    private void Tester_ClosePorty()
    {
      // Safe to call when nothing is open; both references are left null.
      usbC0?.Close();
      usbC0 = null;

      tester?.Close();
      tester = null;

      checkBoxStartGPRS.BackColor = Color.Empty;
    }

    private void CheckBoxStartGPRS_CheckedChanged(object sender, EventArgs e)
    {
      try
      {
        if (checkBoxStartGPRS.Checked)
        {
          // Closes anything already open, so only one tester and one USB port exist at a time.
          Tester_ClosePorty();
          tester = new TesterPPZ148();
          tester.Open(); 
          usbC0 = new Usb.USB();
          usbC0.Open_Desc("HIE04B", 38400);
          
          ClassKeyManager.SetStorage("SQL", "");
        }
        else
          Tester_ClosePorty();
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, Properties.Resources.StartGPRS_HIE, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        // Unchecking raises the handler again, which closes whatever was opened before the
        // failure.
        checkBoxStartGPRS.Checked = false;
      }
      finally
      {
        txtVyrC.Focus();
        txtVyrC.SelectAll();
      }
    }

    private void checkBoxHelios_CheckedChanged(object sender, EventArgs e)
    {
      if (!checkBoxHelios.Checked)
      {
        // Unchecking asks for a password; any result other than zero checks the box again, and
        // checking needs no password.
        if ((uint)GenDB.DB.Heslo(Typ_heslo.Destruct) != 0)
          checkBoxHelios.Checked = !checkBoxHelios.Checked;
      }

    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Layout from the designer: the spinner allows 1 to 10 positions, the serial box takes at most
    /// 10 characters, the refocus timer runs at 50 ms, and the monitor and Helios boxes start
    /// checked.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(FormTestKomunikace));
      DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
      this.buttonZavada = new Button();
      this.textBoxResult = new TextBox();
      this.label4 = new Label();
      this.checkBoxMonitor = new CheckBox();
      this.splitContainer1 = new SplitContainer();
      this.checkBoxStartGPRS = new CheckBox();
      this.buttonVycistit = new Button();
      this.checkBoxOpravar = new CheckBox();
      this.grid = new DataGridView();
      this.labelPozice10 = new Label();
      this.labelPozice9 = new Label();
      this.labelPozice8 = new Label();
      this.labelPozice7 = new Label();
      this.labelPozice5 = new Label();
      this.labelPozice4 = new Label();
      this.labelPozice3 = new Label();
      this.labelPozice2 = new Label();
      this.labelPozice1 = new Label();
      this.labelPozice6 = new Label();
      this.numericUpDownPozice = new NumericUpDown();
      this.label5 = new Label();
      this.label2 = new Label();
      this.txtVyrC = new TextBox();
      this.labelPozice = new Label();
      this.label1 = new Label();
      this.buttonStart = new Button();
      this.timer1 = new System.Windows.Forms.Timer(this.components);
      this.checkBoxHelios = new CheckBox();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      ((ISupportInitialize)(this.grid)).BeginInit();
      ((ISupportInitialize)(this.numericUpDownPozice)).BeginInit();
      this.SuspendLayout();
      // 
      // buttonZavada
      // 
      this.buttonZavada.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.buttonZavada.Image = ((Image)(resources.GetObject("buttonZavada.Image")));
      this.buttonZavada.Location = new Point(1163, 40);
      this.buttonZavada.Name = "buttonZavada";
      this.buttonZavada.Size = new Size(25, 25);
      this.buttonZavada.TabIndex = 20;
      this.buttonZavada.UseVisualStyleBackColor = true;
      this.buttonZavada.Click += new EventHandler(this.ButtonZavada_Click);
      // 
      // textBoxResult
      // 
      this.textBoxResult.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.textBoxResult.BackColor = SystemColors.Control;
      this.textBoxResult.BorderStyle = BorderStyle.FixedSingle;
      this.textBoxResult.Font = new Font("Microsoft Sans Serif", 18F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.textBoxResult.ForeColor = SystemColors.InfoText;
      this.textBoxResult.Location = new Point(7, 15);
      this.textBoxResult.Margin = new Padding(2);
      this.textBoxResult.Multiline = true;
      this.textBoxResult.Name = "textBoxResult";
      this.textBoxResult.ReadOnly = true;
      this.textBoxResult.ScrollBars = ScrollBars.Vertical;
      this.textBoxResult.Size = new Size(1278, 208);
      this.textBoxResult.TabIndex = 1;
      // 
      // label4
      // 
      this.label4.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
      this.label4.AutoSize = true;
      this.label4.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.label4.Location = new Point(6, 0);
      this.label4.Margin = new Padding(2, 0, 2, 0);
      this.label4.Name = "label4";
      this.label4.Size = new Size(107, 13);
      this.label4.TabIndex = 0;
      this.label4.Text = Properties.Resources.label4;
      // 
      // checkBoxMonitor
      // 
      this.checkBoxMonitor.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.checkBoxMonitor.AutoSize = true;
      this.checkBoxMonitor.Checked = true;
      this.checkBoxMonitor.CheckState = CheckState.Checked;
      this.checkBoxMonitor.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.checkBoxMonitor.Location = new Point(1090, 34);
      this.checkBoxMonitor.Margin = new Padding(2);
      this.checkBoxMonitor.Name = "checkBoxMonitor";
      this.checkBoxMonitor.Size = new Size(68, 17);
      this.checkBoxMonitor.TabIndex = 19;
      this.checkBoxMonitor.Text = Properties.Resources.checkBoxMonitor;
      this.checkBoxMonitor.UseVisualStyleBackColor = true;
      this.checkBoxMonitor.CheckedChanged += new EventHandler(this.CheckBoxMonitor_CheckedChanged);
      // 
      // splitContainer1
      // 
      this.splitContainer1.BackColor = SystemColors.Control;
      this.splitContainer1.BorderStyle = BorderStyle.Fixed3D;
      this.splitContainer1.Dock = DockStyle.Fill;
      this.splitContainer1.Location = new Point(0, 0);
      this.splitContainer1.Margin = new Padding(2);
      this.splitContainer1.Name = "splitContainer1";
      this.splitContainer1.Orientation = Orientation.Horizontal;
      // 
      // splitContainer1.Panel1
      // 
      this.splitContainer1.Panel1.BackColor = SystemColors.Control;
      this.splitContainer1.Panel1.Controls.Add(this.checkBoxHelios);
      this.splitContainer1.Panel1.Controls.Add(this.checkBoxStartGPRS);
      this.splitContainer1.Panel1.Controls.Add(this.buttonVycistit);
      this.splitContainer1.Panel1.Controls.Add(this.checkBoxOpravar);
      this.splitContainer1.Panel1.Controls.Add(this.grid);
      this.splitContainer1.Panel1.Controls.Add(this.labelPozice10);
      this.splitContainer1.Panel1.Controls.Add(this.labelPozice9);
      this.splitContainer1.Panel1.Controls.Add(this.labelPozice8);
      this.splitContainer1.Panel1.Controls.Add(this.labelPozice7);
      this.splitContainer1.Panel1.Controls.Add(this.labelPozice5);
      this.splitContainer1.Panel1.Controls.Add(this.labelPozice4);
      this.splitContainer1.Panel1.Controls.Add(this.labelPozice3);
      this.splitContainer1.Panel1.Controls.Add(this.labelPozice2);
      this.splitContainer1.Panel1.Controls.Add(this.labelPozice1);
      this.splitContainer1.Panel1.Controls.Add(this.labelPozice6);
      this.splitContainer1.Panel1.Controls.Add(this.numericUpDownPozice);
      this.splitContainer1.Panel1.Controls.Add(this.label5);
      this.splitContainer1.Panel1.Controls.Add(this.label2);
      this.splitContainer1.Panel1.Controls.Add(this.txtVyrC);
      this.splitContainer1.Panel1.Controls.Add(this.labelPozice);
      this.splitContainer1.Panel1.Controls.Add(this.label1);
      this.splitContainer1.Panel1.Controls.Add(this.buttonZavada);
      this.splitContainer1.Panel1.Controls.Add(this.checkBoxMonitor);
      this.splitContainer1.Panel1.Controls.Add(this.buttonStart);
      // 
      // splitContainer1.Panel2
      // 
      this.splitContainer1.Panel2.BackColor = SystemColors.Control;
      this.splitContainer1.Panel2.Controls.Add(this.label4);
      this.splitContainer1.Panel2.Controls.Add(this.textBoxResult);
      this.splitContainer1.Size = new Size(1291, 690);
      this.splitContainer1.SplitterDistance = 457;
      this.splitContainer1.SplitterWidth = 3;
      this.splitContainer1.TabIndex = 0;
      // 
      // checkBoxStartGPRS
      // 
      this.checkBoxStartGPRS.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.checkBoxStartGPRS.AutoSize = true;
      this.checkBoxStartGPRS.BackColor = SystemColors.Control;
      this.checkBoxStartGPRS.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.checkBoxStartGPRS.ForeColor = SystemColors.ControlText;
      this.checkBoxStartGPRS.Location = new Point(1090, 2);
      this.checkBoxStartGPRS.Margin = new Padding(2);
      this.checkBoxStartGPRS.Name = "checkBoxStartGPRS";
      this.checkBoxStartGPRS.Size = new Size(91, 17);
      this.checkBoxStartGPRS.TabIndex = 17;
      this.checkBoxStartGPRS.Text = Properties.Resources.StartGPRS;
      this.checkBoxStartGPRS.UseVisualStyleBackColor = false;
      this.checkBoxStartGPRS.CheckedChanged += new EventHandler(this.CheckBoxStartGPRS_CheckedChanged);
      // 
      // buttonVycistit
      // 
      this.buttonVycistit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.buttonVycistit.Location = new Point(1011, 40);
      this.buttonVycistit.Name = "buttonVycistit";
      this.buttonVycistit.Size = new Size(66, 27);
      this.buttonVycistit.TabIndex = 16;
      this.buttonVycistit.Text = Properties.Resources.Clear;
      this.buttonVycistit.UseVisualStyleBackColor = true;
      this.buttonVycistit.Click += new EventHandler(this.ButtonVycistit_Click);
      // 
      // checkBoxOpravar
      // 
      this.checkBoxOpravar.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.checkBoxOpravar.AutoSize = true;
      this.checkBoxOpravar.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.checkBoxOpravar.ForeColor = SystemColors.ControlText;
      this.checkBoxOpravar.Location = new Point(1090, 18);
      this.checkBoxOpravar.Margin = new Padding(2);
      this.checkBoxOpravar.Name = "checkBoxOpravar";
      this.checkBoxOpravar.Size = new Size(104, 17);
      this.checkBoxOpravar.TabIndex = 18;
      this.checkBoxOpravar.Text = Properties.Resources.checkBoxOpravar;
      this.checkBoxOpravar.UseVisualStyleBackColor = true;
      this.checkBoxOpravar.CheckedChanged += new EventHandler(this.CheckBoxOpravar_CheckedChanged);
      // 
      // grid
      // 
      this.grid.AllowUserToAddRows = false;
      this.grid.AllowUserToDeleteRows = false;
      this.grid.AllowUserToResizeColumns = false;
      this.grid.AllowUserToResizeRows = false;
      this.grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
      dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
      dataGridViewCellStyle1.BackColor = SystemColors.Control;
      dataGridViewCellStyle1.Font = new Font("Microsoft Sans Serif", 7.8F);
      dataGridViewCellStyle1.ForeColor = SystemColors.WindowText;
      dataGridViewCellStyle1.NullValue = null;
      dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
      dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
      dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
      this.grid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
      this.grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.grid.Location = new Point(2, 72);
      this.grid.Margin = new Padding(2);
      this.grid.MultiSelect = false;
      this.grid.Name = "grid";
      this.grid.ReadOnly = true;
      this.grid.RowHeadersVisible = false;
      this.grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
      this.grid.RowTemplate.DefaultCellStyle.NullValue = null;
      this.grid.RowTemplate.Height = 24;
      this.grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      this.grid.Size = new Size(1283, 379);
      this.grid.TabIndex = 22;
      // 
      // labelPozice10
      // 
      this.labelPozice10.BackColor = SystemColors.Control;
      this.labelPozice10.BorderStyle = BorderStyle.Fixed3D;
      this.labelPozice10.Font = new Font("Microsoft Sans Serif", 24F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.labelPozice10.Location = new Point(933, 1);
      this.labelPozice10.Margin = new Padding(2, 0, 2, 0);
      this.labelPozice10.Name = "labelPozice10";
      this.labelPozice10.Size = new Size(66, 66);
      this.labelPozice10.TabIndex = 13;
      this.labelPozice10.Text = "10";
      this.labelPozice10.TextAlign = ContentAlignment.MiddleCenter;
      // 
      // labelPozice9
      // 
      this.labelPozice9.BackColor = SystemColors.Control;
      this.labelPozice9.BorderStyle = BorderStyle.Fixed3D;
      this.labelPozice9.Font = new Font("Microsoft Sans Serif", 24F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.labelPozice9.Location = new Point(863, 1);
      this.labelPozice9.Margin = new Padding(2, 0, 2, 0);
      this.labelPozice9.Name = "labelPozice9";
      this.labelPozice9.Size = new Size(66, 66);
      this.labelPozice9.TabIndex = 12;
      this.labelPozice9.Text = "9";
      this.labelPozice9.TextAlign = ContentAlignment.MiddleCenter;
      // 
      // labelPozice8
      // 
      this.labelPozice8.BackColor = SystemColors.Control;
      this.labelPozice8.BorderStyle = BorderStyle.Fixed3D;
      this.labelPozice8.Font = new Font("Microsoft Sans Serif", 24F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.labelPozice8.Location = new Point(793, 1);
      this.labelPozice8.Margin = new Padding(2, 0, 2, 0);
      this.labelPozice8.Name = "labelPozice8";
      this.labelPozice8.Size = new Size(66, 66);
      this.labelPozice8.TabIndex = 11;
      this.labelPozice8.Text = "8";
      this.labelPozice8.TextAlign = ContentAlignment.MiddleCenter;
      // 
      // labelPozice7
      // 
      this.labelPozice7.BackColor = SystemColors.Control;
      this.labelPozice7.BorderStyle = BorderStyle.Fixed3D;
      this.labelPozice7.Font = new Font("Microsoft Sans Serif", 24F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.labelPozice7.Location = new Point(723, 1);
      this.labelPozice7.Margin = new Padding(2, 0, 2, 0);
      this.labelPozice7.Name = "labelPozice7";
      this.labelPozice7.Size = new Size(66, 66);
      this.labelPozice7.TabIndex = 10;
      this.labelPozice7.Text = "7";
      this.labelPozice7.TextAlign = ContentAlignment.MiddleCenter;
      // 
      // labelPozice5
      // 
      this.labelPozice5.BackColor = SystemColors.Control;
      this.labelPozice5.BorderStyle = BorderStyle.Fixed3D;
      this.labelPozice5.Font = new Font("Microsoft Sans Serif", 24F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.labelPozice5.Location = new Point(583, 1);
      this.labelPozice5.Margin = new Padding(2, 0, 2, 0);
      this.labelPozice5.Name = "labelPozice5";
      this.labelPozice5.Size = new Size(66, 66);
      this.labelPozice5.TabIndex = 8;
      this.labelPozice5.Text = "5";
      this.labelPozice5.TextAlign = ContentAlignment.MiddleCenter;
      // 
      // labelPozice4
      // 
      this.labelPozice4.BackColor = SystemColors.Control;
      this.labelPozice4.BorderStyle = BorderStyle.Fixed3D;
      this.labelPozice4.Font = new Font("Microsoft Sans Serif", 24F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.labelPozice4.Location = new Point(513, 1);
      this.labelPozice4.Margin = new Padding(2, 0, 2, 0);
      this.labelPozice4.Name = "labelPozice4";
      this.labelPozice4.Size = new Size(66, 66);
      this.labelPozice4.TabIndex = 7;
      this.labelPozice4.Text = "4";
      this.labelPozice4.TextAlign = ContentAlignment.MiddleCenter;
      // 
      // labelPozice3
      // 
      this.labelPozice3.BackColor = SystemColors.Control;
      this.labelPozice3.BorderStyle = BorderStyle.Fixed3D;
      this.labelPozice3.Font = new Font("Microsoft Sans Serif", 24F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.labelPozice3.Location = new Point(443, 1);
      this.labelPozice3.Margin = new Padding(2, 0, 2, 0);
      this.labelPozice3.Name = "labelPozice3";
      this.labelPozice3.Size = new Size(66, 66);
      this.labelPozice3.TabIndex = 6;
      this.labelPozice3.Text = "3";
      this.labelPozice3.TextAlign = ContentAlignment.MiddleCenter;
      // 
      // labelPozice2
      // 
      this.labelPozice2.BackColor = SystemColors.Control;
      this.labelPozice2.BorderStyle = BorderStyle.Fixed3D;
      this.labelPozice2.Font = new Font("Microsoft Sans Serif", 24F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.labelPozice2.Location = new Point(373, 1);
      this.labelPozice2.Margin = new Padding(2, 0, 2, 0);
      this.labelPozice2.Name = "labelPozice2";
      this.labelPozice2.Size = new Size(66, 66);
      this.labelPozice2.TabIndex = 5;
      this.labelPozice2.Text = "2";
      this.labelPozice2.TextAlign = ContentAlignment.MiddleCenter;
      // 
      // labelPozice1
      // 
      this.labelPozice1.BackColor = SystemColors.Control;
      this.labelPozice1.BorderStyle = BorderStyle.Fixed3D;
      this.labelPozice1.Font = new Font("Microsoft Sans Serif", 24F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.labelPozice1.Location = new Point(303, 1);
      this.labelPozice1.Margin = new Padding(2, 0, 2, 0);
      this.labelPozice1.Name = "labelPozice1";
      this.labelPozice1.Size = new Size(66, 66);
      this.labelPozice1.TabIndex = 4;
      this.labelPozice1.Text = "1";
      this.labelPozice1.TextAlign = ContentAlignment.MiddleCenter;
      // 
      // labelPozice6
      // 
      this.labelPozice6.BackColor = SystemColors.Control;
      this.labelPozice6.BorderStyle = BorderStyle.Fixed3D;
      this.labelPozice6.Font = new Font("Microsoft Sans Serif", 24F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.labelPozice6.Location = new Point(654, 1);
      this.labelPozice6.Margin = new Padding(2, 0, 2, 0);
      this.labelPozice6.Name = "labelPozice6";
      this.labelPozice6.Size = new Size(66, 66);
      this.labelPozice6.TabIndex = 9;
      this.labelPozice6.Text = "6";
      this.labelPozice6.TextAlign = ContentAlignment.MiddleCenter;
      // 
      // numericUpDownPozice
      // 
      this.numericUpDownPozice.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.numericUpDownPozice.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
      this.numericUpDownPozice.Location = new Point(1011, 14);
      this.numericUpDownPozice.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
      this.numericUpDownPozice.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
      this.numericUpDownPozice.Name = "numericUpDownPozice";
      this.numericUpDownPozice.Size = new Size(65, 26);
      this.numericUpDownPozice.TabIndex = 15;
      this.numericUpDownPozice.Value = new decimal(new int[] { 1, 0, 0, 0 });
      this.numericUpDownPozice.ValueChanged += new EventHandler(this.NumericUpDownPozice_ValueChanged);
      // 
      // label5
      // 
      this.label5.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.label5.AutoSize = true;
      this.label5.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.label5.Location = new Point(1009, 0);
      this.label5.Margin = new Padding(2, 0, 2, 0);
      this.label5.Name = "label5";
      this.label5.Size = new Size(68, 13);
      this.label5.TabIndex = 14;
      this.label5.Text = Properties.Resources.MaxPozic;
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.label2.Location = new Point(110, 7);
      this.label2.Margin = new Padding(2, 0, 2, 0);
      this.label2.Name = "label2";
      this.label2.Size = new Size(47, 13);
      this.label2.TabIndex = 2;
      this.label2.Text = Properties.Resources.labelVyrC;
      // 
      // txtVyrC
      // 
      this.txtVyrC.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
      this.txtVyrC.BorderStyle = BorderStyle.FixedSingle;
      this.txtVyrC.Font = new Font("Microsoft Sans Serif", 24F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
      this.txtVyrC.Location = new Point(94, 21);
      this.txtVyrC.Margin = new Padding(2);
      this.txtVyrC.MaxLength = 10;
      this.txtVyrC.Name = "txtVyrC";
      this.txtVyrC.Size = new Size(205, 44);
      this.txtVyrC.TabIndex = 0;
      this.txtVyrC.Text = "0000000009";
      this.txtVyrC.KeyDown += new KeyEventHandler(this.TxtVyrC_KeyDown);
      this.txtVyrC.KeyUp += new KeyEventHandler(this.TxtVyrC_KeyUp);
      // 
      // labelPozice
      // 
      this.labelPozice.AutoSize = true;
      this.labelPozice.Font = new Font("Microsoft Sans Serif", 24F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.labelPozice.Location = new Point(27, 22);
      this.labelPozice.Margin = new Padding(2, 0, 2, 0);
      this.labelPozice.Name = "labelPozice";
      this.labelPozice.Size = new Size(34, 37);
      this.labelPozice.TabIndex = 3;
      this.labelPozice.Text = "1";
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.label1.Location = new Point(3, 5);
      this.label1.Margin = new Padding(2, 0, 2, 0);
      this.label1.Name = "label1";
      this.label1.Size = new Size(80, 13);
      this.label1.TabIndex = 1;
      this.label1.Text = Properties.Resources.ObsadPozici;
      // 
      // buttonStart
      // 
      this.buttonStart.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.buttonStart.BackColor = SystemColors.Control;
      this.buttonStart.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.buttonStart.Location = new Point(1201, 16);
      this.buttonStart.Margin = new Padding(2);
      this.buttonStart.Name = "buttonStart";
      this.buttonStart.Size = new Size(77, 38);
      this.buttonStart.TabIndex = 21;
      this.buttonStart.Text = Properties.Resources.buttonStart;
      this.buttonStart.UseVisualStyleBackColor = false;
      this.buttonStart.Click += new EventHandler(this.ButtonStart_Click);
      // 
      // timer1
      // 
      this.timer1.Interval = 50;
      this.timer1.Tick += new EventHandler(this.Timer1_Tick);
      // 
      // checkBoxHelios
      // 
      this.checkBoxHelios.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.checkBoxHelios.AutoSize = true;
      this.checkBoxHelios.Checked = true;
      this.checkBoxHelios.CheckState = CheckState.Checked;
      this.checkBoxHelios.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
      this.checkBoxHelios.Location = new Point(1090, 51);
      this.checkBoxHelios.Margin = new Padding(2);
      this.checkBoxHelios.Name = "checkBoxHelios";
      this.checkBoxHelios.Size = new Size(61, 17);
      this.checkBoxHelios.TabIndex = 23;
      this.checkBoxHelios.Text = "&Helios";
      this.checkBoxHelios.UseVisualStyleBackColor = true;
      this.checkBoxHelios.CheckedChanged += new EventHandler(this.checkBoxHelios_CheckedChanged);
      // 
      // FormTestKomunikace
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.ClientSize = new Size(1291, 690);
      this.Controls.Add(this.splitContainer1);
      this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
      this.Name = "FormTestKomunikace";
      this.StartPosition = FormStartPosition.Manual;
      this.Text = Properties.Resources.FormTestKomunikace;
      this.FormClosed += new FormClosedEventHandler(this.FormTestKomunikace_FormClosed);
      this.Load += new EventHandler(this.FormTestKomunikace_Load);
      this.Shown += new EventHandler(this.FormTestKomunikace_Shown);
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel1.PerformLayout();
      this.splitContainer1.Panel2.ResumeLayout(false);
      this.splitContainer1.Panel2.PerformLayout();
      this.splitContainer1.ResumeLayout(false);
      ((ISupportInitialize)(this.grid)).EndInit();
      ((ISupportInitialize)(this.numericUpDownPozice)).EndInit();
      this.ResumeLayout(false);
    }
  }
}
