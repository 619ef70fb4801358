using System;
using System.Linq;
using System.Windows.Forms;
using FTD2XX_NET;
using ModbusPPZ;
using Tester;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 004 Tester against the FTDI stand-in: one PPZ148 tester "PPZ14801A" (v.č. 14801) with its DUT lines C0, C1.
    /// The collection keeps tests that share the stand-in's device list from running at the same time.
    /// </summary>
    [Collection("FTDI")]
    public class TesterTests
    {
        static PPZ148Tester Zarizeni(string serial)
        {
            return (PPZ148Tester)FTDIDevices.List.Single(d => d.SerialNumber == serial);
        }

        [Fact]
        public void Open_ReadsIdentityAndParameters()
        {
            TesterPPZ148 t = new TesterPPZ148("PPZ14801A");
            t.Open();
            Assert.Equal(0, t.Status);
            Assert.Equal("Tester PPZ148", t.TesterIdn().Trim());
            Assert.Equal(14801u, t.VyrCisloTesteru);
            t.CtiParametryPole(out string idn, out uint vc, out ADDR adresa);
            Assert.Equal(ADDR.A2, adresa);
            t.Close();
        }

        [Fact]
        public void ManualWindow_SetsAndReadsBackMultiplexers()
        {
            using (FormRucniOvladani f = new FormRucniOvladani())
            {
                f.Show();
                // Pumps pending messages so the shown form finishes its load handling before
                // buttons are clicked.
                Application.DoEvents();
                // Find searches nested controls as well; the [0] index throws if no control has
                // that name.
                Button Tlacitko(string name) => (Button)f.Controls.Find(name, true)[0];
                Tlacitko("buttonOtevřít").PerformClick();
                Control panel = f.Controls[0];
                panel.Controls.OfType<ComboBox>().ElementAt(1).SelectedItem = "MUX0.GND";   // 0: tester, 1: MUX0
                panel.Controls.OfType<NumericUpDown>().First().Value = 5;
                Tlacitko("buttonNastavit").PerformClick();
                Tlacitko("buttonČíst").PerformClick();
                // The last TextBox collects the output of the Open and Read clicks, so the three
                // checks below read the tester identity and both multiplexer rows from it.
                string vypis = panel.Controls.OfType<TextBox>().Last().Text;
                Assert.Contains("Tester Tester PPZ148, výrobní číslo 14801", vypis);
                Assert.Contains("MUX: GND NC NC NC NC NC NC NC", vypis);
                // The 5 set on the first NumericUpDown comes back as the first of eight values.
                Assert.Contains(": 5 0 0 0 0 0 0 0", vypis);
                f.Close();
            }
        }

        [Fact]
        public void Measure_ReadsSuppliesOnMeterAndTemperature()
        {
            TesterPPZ148 t = new TesterPPZ148("PPZ14801A");
            t.Open();
            t.BINNastav(BINPIN.ALL, true);
            // Setting ALL reads back as 4095, which is twelve set bits.
            Assert.Equal(4095, t.BINCti());
            t.ZNastav(2, 3);
            t.MNastav(MERVST.M_UM, 0);
            t.MCti(out double avg, out double min, out double max);
            // The average must equal 5 to three decimal places.
            Assert.Equal(5, avg, 3);
            t.MNastav(MERVST.M_U, 0);
            t.MCti(out avg, out min, out max);
            Assert.Equal(0, avg);
            Assert.Equal(25, t.TeplCti(), 3);
            t.ZNastav(0, 0);
            t.Close();
        }

        [Fact]
        public void FirmwareUpload_WritesTiTxtBlocksAndLeavesLoader()
        {
            PPZ148Tester zarizeni = Zarizeni("PPZ14801A");
            TesterPPZ148 t = new TesterPPZ148("PPZ14801A");
            t.Open();
            // The TI-TXT text has an @address line before each run of hex bytes and ends with q.
            // It loads 01 02 03 at 0x4400 and 00 44 at 0xFFFE.
            using (FormNahratFirmware f = new FormNahratFirmware(t, "@4400\n01 02 03\n@FFFE\n00 44\nq\n"))
            {
                f.Show();
                RichTextBox konzole = f.Controls.OfType<RichTextBox>().Single();
                // Polls for up to 500 rounds of 10 ms, which is about 5 s, pumping messages so the
                // form's upload can report to the console.
                for (int i = 0; i < 500 && !konzole.Text.Contains("Nahrani firmware"); i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                Assert.Contains("Nahrani firmware: ok", konzole.Text);
            }
            Assert.Equal(new byte[] { 1, 2, 3 }, zarizeni.Flash.Skip(0x4400).Take(3));
            // Skip(0xFFFE) must leave exactly the two bytes, so Flash has to end at 0x10000.
            Assert.Equal(new byte[] { 0x00, 0x44 }, zarizeni.Flash.Skip(0xFFFE));
            Assert.False(zarizeni.Loader);
            t.Close();
        }

        [Fact]
        public void Modbus_CrcAndExceptionReplies()
        {
            // 0x4B37 is the standard CRC-16/MODBUS check value for the ASCII string "123456789".
            Assert.Equal(0x4B37, ModbusDevice.ModbusCRC("123456789", 9));
            ModbusDevice md = new ModbusDevice { UseD2XX = true, USBDeviceDescriptor = "PPZ148CA", SlaveAddress = ADDR.A1, InterFrameTimeout = 200 };
            Assert.Equal(0, md.Init());
            Assert.Equal(-2, md.ReadHoldingReg(0xFF, 2, out ushort[] data));   // past the register bank
            Assert.Equal(-1, md.SendRec("\x2B", out string odpoved, 0));        // unknown function
            md.SlaveAddress = ADDR.A5;                                          // nobody there
            Assert.Equal(-22, md.ReadHoldingReg(0, 1, out data));
            md.Close();
            // An unknown USB descriptor makes Init return -40.
            Assert.Equal(-40, new ModbusDevice { UseD2XX = true, USBDeviceDescriptor = "PPZ999" }.Init());
        }

        [Fact]
        public void Open_SerialThenVyrCisloThenSettingsThenDescription()
        {
            // A second tester listed first, so opening by description finds it.
            FTDIDevices.List.Insert(0, new PPZ148Tester("PPZ14802A", 0x2011, 14802, "Tester B"));
            try
            {
                TesterPPZ148.ConfiguredSerialNumber = "PPZ14801A";
                TesterPPZ148.ConfiguredVyrCislo = 14802;
                // An explicit serial or production number wins over the configured values.
                Assert.Equal("PPZ14802A", Otevri(new TesterPPZ148("PPZ14802A")));
                Assert.Equal("PPZ14802A", Otevri(new TesterPPZ148(14802u)));
                // With no argument, the configured serial wins over a configured production number
                // that points at the other tester.
                Assert.Equal("PPZ14801A", Otevri(new TesterPPZ148()));
                TesterPPZ148.ConfiguredSerialNumber = null;
                TesterPPZ148.ConfiguredVyrCislo = 14801;
                Assert.Equal("PPZ14801A", Otevri(new TesterPPZ148()));
                TesterPPZ148.ConfiguredVyrCislo = null;
                // With nothing configured, opening takes the first listed device, which is the
                // inserted tester.
                TesterPPZ148 t = new TesterPPZ148();
                t.Open();
                Assert.Equal(14802u, t.VyrCisloTesteru);
                t.Close();
                // Once a configuration exists but names no tester, Open throws instead of falling
                // back to the first device.
                TesterPPZ148.ConfigExists = true;
                Assert.Throws<InvalidOperationException>(() => new TesterPPZ148().Open());
            }
            finally
            {
                // Restores the shared device list and the static settings so later tests see the
                // single default tester.
                FTDIDevices.List.RemoveAt(0);
                TesterPPZ148.ConfiguredSerialNumber = null;
                TesterPPZ148.ConfiguredVyrCislo = null;
                TesterPPZ148.ConfigExists = false;
            }
        }

        /// <summary>
        /// Reads the static ActiveSerialNumber between Open and Close to show which device the
        /// constructor's arguments selected.
        /// </summary>
        static string Otevri(TesterPPZ148 t)
        {
            t.Open();
            string serial = TesterPPZ148.ActiveSerialNumber;
            t.Close();
            return serial;
        }

        [Fact]
        public void SProvedNova_ReadCountBeyondReply()
        {
            // 17 registers come back from 0x8C: two header words and 30 data bytes.
            TesterPPZ148 t = new TesterPPZ148("PPZ14801A");
            t.Open();
            t.SProvedNova(SFUNKCE.I2CWriteRead, 1, 30, new byte[] { 0x41 }, out byte[] data);
            Assert.Equal(30, data.Length);
            // Asking for 31 bytes is more than the reply carries, so the result is empty rather
            // than cut short.
            t.SProvedNova(SFUNKCE.I2CWriteRead, 1, 31, new byte[] { 0x41 }, out data);
            Assert.Empty(data);
            t.Close();
        }

        [Fact]
        public void Emulator_SProvedNovaShortRead()
        {
            // The emulator returns exactly the requested number of bytes.
            new TesterEmulator().SProvedNova(SFUNKCE.I2CWriteRead, 1, 3, new byte[] { 0x41 }, out byte[] data);
            Assert.Equal(3, data.Length);
        }
    }
}
