/*
 * Runs a board test through a J-Link probe, storing each result in the form's table under the name
 * held in jmPar. It first has the operator set two DIP switches to OFF and then ON and press and
 * release button S3, with the probe's pin state read back each time. It then drives each digital
 * input in two states through the tester's multiplexers or relays and reads the matching
 * microcontroller pin. It ends with a battery comparator check at two ZNastav values. The steps
 * must run in order, because each block leaves fixture routing that the next block reconfigures.
 */
using GenDB;
using KeyManager;
using ModbusPPZ;
using System.Windows.Forms;
using Tester;
using Ciselniky;
using static Testovani.Testy.TEST;
            
namespace Testovani
{
   internal static partial class Testy
   {

      public static partial class elcor3_d_zakladni
      {
         #region PREDREPORT

         #region PREPINACE

         /// <summary>
         /// Each measured value passes through a double and is stored as its string form. The pin
         /// reads pass a third argument of 0 to Uloz_do_table, which the switch and button prompts
         /// do not.
         /// </summary>
         private static void PREP_S1_OFF()
         {
            // The sequence opens with OdpojSignal, the call it also ends with, and then enables
            // JTAG. InitCommands and a 100 ms wait come before the first pin access.
            OdpojSignal();
            ZapniJtag();
            jlink.InitCommands();
            wait.ms(100);
            // odpojeni JAZ
            BINNastav(BINPIN.RL5, true, ADDR.BIN2);
            BINNastav(BINPIN.RL7, true, ADDR.BIN2);

            // jmPar is reassigned before every store, so each name is paired only with the
            // measurement taken just before it.
            string jmPar = "PREP_S1_OFF";
            DB.Zahraj(DB.TypHlasky.Vloz_prepinace_DIP);
            // The pin is set with SetValue true and mode Input_PUP right before every Prepinace
            // call, so each prompt starts from the same pin setup whatever earlier steps left.
            jlink.SetValue("PE", 5, true);
            jlink.SetMode("PE", 5, "Input_PUP");
            // Prepinace gets the port, the pin, the expected state (false here), an image file and
            // the operator prompt, and its result is recorded as is.
            double nmr0 = Prepinace("PE", 5, false, "DipE3_OFF_90.bmp", "Prepni prepinace do polohy OFF");
            frm.Uloz_do_table(jmPar, nmr0.ToString());
            jmPar = "PREP_S2_OFF";
            jlink.SetValue("PE", 6, true);
            jlink.SetMode("PE", 6, "Input_PUP");
            double nmr = Prepinace("PE", 6, false, "DipE3_OFF_90.bmp", "Prepni prepinace do polohy OFF");
            frm.Uloz_do_table(jmPar, nmr.ToString());
            // Only in modes "P" and "BP" are both DMUX units disabled and the fixture rerouted
            // between the OFF and ON stages (MUX4 and MUX6 to ground values, DMUX1 seventh
            // position to 7). Other modes keep the earlier routing.
            if (frm.mod == "P" || frm.mod == "BP")
            {
               DMUXEnable(ADDR.DMUX1, false);
               DMUXEnable(ADDR.DMUX2, false);
               MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.ZEM, MUX5.NC, MUX6.ZEM0, MUX7.NC);
               DMUXNastav(0, 0, 0, 0, 0, 0, 7, 0, ADDR.DMUX1);
               wait.ms(100);
            }
            jmPar = "PREP_S1_ON";
            jlink.SetValue("PE", 5, true);
            jlink.SetMode("PE", 5, "Input_PUP");
            // The ON stage repeats the OFF stage on the same PE5 and PE6 pins, now expecting true
            // and showing the ON image.
            nmr0 = Prepinace("PE", 5, true, "DipE3_ON_90.bmp", "Prepni prepinace do polohy ON");
            frm.Uloz_do_table(jmPar, nmr0.ToString());
            jmPar = "PREP_S2_ON";
            jlink.SetValue("PE", 6, true);
            jlink.SetMode("PE", 6, "Input_PUP");
            nmr = Prepinace("PE", 6, true, "DipE3_ON_90.bmp", "Prepni prepinace do polohy ON");
            frm.Uloz_do_table(jmPar, nmr.ToString());

            #endregion
            #region TLACITKO S3

            // Button S3 is read on PC7 twice, first pressed (expected true), then released
            // (expected false).
            jmPar = "TL_S3_ON";
            jlink.SetValue("PC", 7, true);
            jlink.SetMode("PC", 7, "Input_PUP");
            nmr = Prepinace("PC", 7, true, "Elcor3_TL_S3_red.jpg", "Stiskni tlacitko S3");
            frm.Uloz_do_table(jmPar, nmr.ToString());
            jmPar = "TL_S3_OFF";
            jlink.SetValue("PC", 7, true);
            jlink.SetMode("PC", 7, "Input_PUP");
            nmr = Prepinace("PC", 7, false, "Elcor3_TL_S3.jpg", "Uvolni tlacitko S3");
            frm.Uloz_do_table(jmPar, nmr.ToString());
            // After the operator-driven part, the probe commands are initialised again before the
            // electrical input checks.
            jlink.InitCommands();
            wait.ms(100);

            #endregion
            #region DI1
            // Each input block follows the same pattern. Both DMUX units are disabled, then MUX
            // and DMUX2 are routed, and after 100 ms the pin is read as _0. Then one MUX line is
            // switched between ZEM and NAP33 and the pin is read again as _1.
            jmPar = "DI1_0";
            DMUXEnable(ADDR.DMUX1, false);
            DMUXEnable(ADDR.DMUX2, false);
            MUXNastav(MUX0.NC, MUX1.NC, MUX2.ZEM, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            // The nonzero DMUXNastav position matches the index of the MUX line being toggled.
            // Here the third position (3) goes with MUX2, as DI3 pairs its second position with
            // MUX1 and EXT_PWR_M pairs its first position with MUX0.
            DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0, ADDR.DMUX2);
            wait.ms(100);
            nmr = jlink.ReadPin("PC", 0);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            jmPar = "DI1_1";
            // Only MUX2 changes for the _1 read; the DMUX2 selection from the _0 step stays in
            // place, so no disable is repeated.
            MUXNastav(MUX0.NC, MUX1.NC, MUX2.NAP33, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            wait.ms(100);
            nmr = jlink.ReadPin("PC", 0);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            #endregion
            #region DI2
            jmPar = "DI2_0";
            DMUXEnable(ADDR.DMUX1, false);
            DMUXEnable(ADDR.DMUX2, false);
            MUXNastav(MUX0.NC, MUX1.NC, MUX2.ZEM, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            DMUXNastav(0, 0, 2, 0, 0, 0, 0, 0, ADDR.DMUX2);
            wait.ms(100);
            nmr = jlink.ReadPin("PC", 4);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            jmPar = "DI2_1";
            MUXNastav(MUX0.NC, MUX1.NC, MUX2.NAP33, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            wait.ms(100);
            nmr = jlink.ReadPin("PC", 4);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            #endregion
            #region DI3
            jmPar = "DI3_0";
            DMUXEnable(ADDR.DMUX1, false);
            DMUXEnable(ADDR.DMUX2, false);
            MUXNastav(MUX0.NC, MUX1.ZEM, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            DMUXNastav(0, 5, 0, 0, 0, 0, 0, 0, ADDR.DMUX2);
            wait.ms(100);
            nmr = jlink.ReadPin("PE", 8);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            jmPar = "DI3_1";
            MUXNastav(MUX0.NC, MUX1.NAP33, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            wait.ms(100);
            nmr = jlink.ReadPin("PE", 8);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);

            #endregion
            #region DI4
            jmPar = "DI4_0";
            DMUXEnable(ADDR.DMUX1, false);
            DMUXEnable(ADDR.DMUX2, false);
            MUXNastav(MUX0.NC, MUX1.ZEM, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0, ADDR.DMUX2);
            wait.ms(100);
            nmr = jlink.ReadPin("PC", 1);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            jmPar = "DI4_1";
            MUXNastav(MUX0.NC, MUX1.NAP33, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            wait.ms(100);
            nmr = jlink.ReadPin("PC", 1);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);

            #endregion
            #region EXT_PWR_M
            // EXT_PWR_M, LOGOUT_GSM and RXD_GSM all toggle MUX0 and differ only in the first DMUX2
            // position (7, 2, 4) and the pin read.
            jmPar = "EXT_PWR_M_0";
            DMUXEnable(ADDR.DMUX1, false);
            DMUXEnable(ADDR.DMUX2, false);
            MUXNastav(MUX0.ZEM, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0, ADDR.DMUX2);
            wait.ms(100);
            nmr = jlink.ReadPin("PA", 9);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            jmPar = "EXT_PWR_M_1";
            MUXNastav(MUX0.NAP33, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            wait.ms(100);
            nmr = jlink.ReadPin("PA", 9);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            #endregion
            #region LOGOUT_GSM
            jmPar = "LOGOUT_GSM_0";
            DMUXEnable(ADDR.DMUX1, false);
            DMUXEnable(ADDR.DMUX2, false);
            MUXNastav(MUX0.ZEM, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0, ADDR.DMUX2);
            wait.ms(100);
            nmr = jlink.ReadPin("PD", 10);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            jmPar = "LOGOUT_GSM_1";
            MUXNastav(MUX0.NAP33, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            wait.ms(100);
            nmr = jlink.ReadPin("PD", 10);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            #endregion
            #region RXD_GSM
            jmPar = "RXD_GSM_0";
            DMUXEnable(ADDR.DMUX1, false);
            DMUXEnable(ADDR.DMUX2, false);
            MUXNastav(MUX0.ZEM, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            DMUXNastav(4, 0, 0, 0, 0, 0, 0, 0, ADDR.DMUX2);
            wait.ms(100);
            nmr = jlink.ReadPin("PE", 1);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            jmPar = "RXD_GSM_1";
            MUXNastav(MUX0.NAP33, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            wait.ms(100);
            nmr = jlink.ReadPin("PE", 1);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            #endregion
            #region RXD_GSM_INT
            // RXD_GSM_INT reuses exactly the RXD_GSM routing (first DMUX2 position 4) but reads
            // PE9 instead of PE1, so one stimulus is checked at a second pin.
            jmPar = "RXD_GSM_INT_0";
            DMUXEnable(ADDR.DMUX1, false);
            DMUXEnable(ADDR.DMUX2, false);
            MUXNastav(MUX0.ZEM, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            DMUXNastav(4, 0, 0, 0, 0, 0, 0, 0, ADDR.DMUX2);
            wait.ms(100);
            nmr = jlink.ReadPin("PE", 9);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            jmPar = "RXD_GSM_INT_1";
            MUXNastav(MUX0.NAP33, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            wait.ms(100);
            nmr = jlink.ReadPin("PE", 9);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            #endregion
            #region IB_INT
            // Here the order is reversed: the _0 read is taken with MUX1 at NAP33 and the _1 read
            // with MUX1 at ZEM. CPU2_INT does the same with MUX3.
            jmPar = "IB_INT_0";
            DMUXEnable(ADDR.DMUX1, false);
            DMUXEnable(ADDR.DMUX2, false);
            MUXNastav(MUX0.NC, MUX1.NAP33, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            DMUXNastav(0, 7, 0, 0, 0, 0, 0, 0, ADDR.DMUX2);
            wait.ms(100);
            nmr = jlink.ReadPin("PA", 7);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            jmPar = "IB_INT_1";
            MUXNastav(MUX0.NC, MUX1.ZEM, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            wait.ms(100);
            nmr = jlink.ReadPin("PA", 7);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            #endregion
            #region RX_VIKO
            jmPar = "RX_VIKO_0";
            DMUXEnable(ADDR.DMUX1, false);
            DMUXEnable(ADDR.DMUX2, false);
            MUXNastav(MUX0.NC, MUX1.NC, MUX2.ZEM, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            DMUXNastav(0, 0, 7, 0, 0, 0, 0, 0, ADDR.DMUX2);
            wait.ms(100);
            nmr = jlink.ReadPin("PC", 6);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            jmPar = "RX_VIKO_1";
            MUXNastav(MUX0.NC, MUX1.NC, MUX2.NAP33, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            wait.ms(100);
            nmr = jlink.ReadPin("PC", 6);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            #endregion
            #region CPU2_INT
            jmPar = "CPU2_INT_0";
            DMUXEnable(ADDR.DMUX1, false);
            DMUXEnable(ADDR.DMUX2, false);
            MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NAP33, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0, ADDR.DMUX2);
            wait.ms(100);
            nmr = jlink.ReadPin("PA", 12);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            jmPar = "CPU2_INT_1";
            MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.ZEM, MUX4.NC, MUX5.NC, MUX6.ZEM, MUX7.NC);
            wait.ms(100);
            nmr = jlink.ReadPin("PA", 12);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            #endregion
            #region INT_KLAV
            // INT_KLAV is driven by relay RL3 on BIN1 instead of the multiplexers: the relay is on
            // for the _0 read and off for the _1 read. The MUX settings left by CPU2_INT are not
            // changed here.
            jmPar = "INT_KLAV_0";
            DMUXEnable(ADDR.DMUX1, false);
            DMUXEnable(ADDR.DMUX2, false);
            BINNastav(BINPIN.RL3, true, ADDR.BIN1);
            wait.ms(100);
            nmr = jlink.ReadPin("PF", 5);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            jmPar = "INT_KLAV_1";
            BINNastav(BINPIN.RL3, false, ADDR.BIN1);
            wait.ms(100);
            nmr = jlink.ReadPin("PF", 5);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            #endregion
            #region JAZ_IN
            // JAZ_IN uses the same relay pattern with RL8 on BIN1 and reads PF3.
            jmPar = "JAZ_IN_0";
            DMUXEnable(ADDR.DMUX1, false);
            DMUXEnable(ADDR.DMUX2, false);
            BINNastav(BINPIN.RL8, true, ADDR.BIN1);
            wait.ms(100);
            nmr = jlink.ReadPin("PF", 3);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            jmPar = "JAZ_IN_1";
            BINNastav(BINPIN.RL8, false, ADDR.BIN1);
            wait.ms(100);
            nmr = jlink.ReadPin("PF", 3);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            #endregion
            #region BAT_CMP
            // The _1 result is taken first, at ZNastav(2.9) after 500 ms. The _0 result follows at
            // ZNastav(3.3) after a longer 1000 ms wait. Both read PD12.
            jmPar = "BAT_CMP_1";
            ZNastav(2.9);
            wait.ms(500);
            nmr = jlink.ReadPin("PD", 12);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);
            jmPar = "BAT_CMP_0";
            ZNastav(3.3);
            wait.ms(1000);
            nmr = jlink.ReadPin("PD", 12);
            frm.Uloz_do_table(jmPar, nmr.ToString(), 0);

            #endregion
            // The sequence closes with the same OdpojSignal call it began with. The BIN2 relays
            // RL5 and RL7 set at the start are not switched back explicitly in this method.
            OdpojSignal();
         }
         #endregion
      }
   }

}
