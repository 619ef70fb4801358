/*
 * Runs a fixture that measures a module's supply behaviour, analog output, analog inputs and
 * digital inputs, and stores each reading in the form's table. Each test method starts with
 * OdpojSignal and VybijKondyVCC, then calls ZNastav and a power-on routine, and ends with
 * OdpojSignal. Each measurement follows one pattern: route signals with MUXNastav and DMUXNastav,
 * choose a meter mode with MNastav, wait, read, and store the value under both a _MIN name and a
 * _MAX name. The HW constants supply the MUXNastav routes and the BIN outputs. AOUT and AIN also
 * reach the module over Modbus through usbC0 and AdrModul, and many steps rely on the routing or
 * meter mode left by the step before them.
 */
using Tester;

namespace Testovani
{
  internal static partial class Testy
  {
    public static partial class elcor3_d_vstupu_zona2_094
    {
      /// <summary>
      /// Wiring of this fixture: MUXn_route is the route number that MUXNastav(int, ...) sets on
      /// multiplexer n (NC = 7, the other routes are numbered below it), BINn_name is output BINn.
      /// </summary>
      static class HW
      {
        /// <summary>
        /// Every multiplexer uses route 7 as NC. MUXNastav always takes eight routes in order from
        /// MUX0 to MUX7, so each call passes one constant from each row, with NC for any
        /// multiplexer that is not in use.
        /// </summary>
        public const int MUX0_IN0 = 0, MUX0_IN1 = 1, MUX0_UREF2 = 2, MUX0_NC = 7;
        public const int MUX1_I_AOUT0 = 0, MUX1_IN3 = 3, MUX1_NC = 7;
        public const int MUX2_U_BAT = 0, MUX2_NC = 7;
        public const int MUX3_TP166_CAS = 0, MUX3_NC = 7;
        public const int MUX4_NCURCENI_PPZ154 = 0, MUX4_NC = 7;
        public const int MUX5_U_IST28V = 0, MUX5_IST5V = 1, MUX5_OP4_OUT = 2, MUX5_NC = 7;
        public const int MUX6_I_MOD = 0, MUX6_NCURCENI_PPZ153 = 1, MUX6_NC = 7;
        public const int MUX7_TP136_OP4 = 0, MUX7_IN_DIG_IN = 1, MUX7_NC = 7;
        /// <summary>
        /// Only these two BIN outputs are named. NAP_VCC_ZAL switches BINPIN.BIN5 directly.
        /// </summary>
        public const BINPIN BIN0_KLID_RS485_OE = BINPIN.BIN0, BIN2_MW_24V_ZAP_OFF = BINPIN.BIN2;
      }

      /// <summary>
      /// Takes VCC, PWDN and current readings in three phases: first, then after BIN5 is driven
      /// false (the backup section), then after ZNastav is repeated and BIN5 is driven true again.
      /// MUX0 is on IN1 outside the backup section and on IN0 inside it.
      /// </summary>
      static void NAP_VCC_ZAL()
      {
        OdpojSignal();
        VybijKondyVCC();

        // Here a 3 s pause separates ZNastav from Zapni_VCC_CPU. In AOUT and AIN, power-on follows
        // ZNastav with no pause.
        ZNastav(3.4, 3.6);
        wait.ms(3000);
        Zapni_VCC_CPU();

        // zapneme napajeni movze a tim i mikrovlnku
        BINNastav(HW.BIN2_MW_24V_ZAP_OFF, true);
        wait.ms(100);
        string nazev = "VCC_NOZAL_MIN";
        MUXNastav(HW.MUX0_IN1, HW.MUX1_NC, HW.MUX2_U_BAT, HW.MUX3_NC, HW.MUX4_NC, HW.MUX5_NC, HW.MUX6_I_MOD, HW.MUX7_NC);
        // DMUX slot 2 selects the reading: 4 with slot 4 at 0 is used for the VCC steps, and 3
        // with slot 4 at 6 is used for the PWDN steps. This pairing repeats throughout the method.
        DMUXNastav(2, 0, 4, 0, 0, 0, 0, 0);
        MNastav(MERVST.DCV_2, 0);
        wait.ms(100);
        double merenivalue;
        MCti(out merenivalue);
        // Each reading is stored twice, under its _MIN and _MAX names, with the same value. In
        // this method the last argument is 2 for voltages and 1 for currents.
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 2);
        frm.Uloz_do_table("VCC_NOZAL_MAX", merenivalue.ToString(), 2);


        nazev = "PWDN_NOZAL_MIN";
        MUXNastav(HW.MUX0_IN1, HW.MUX1_NC, HW.MUX2_U_BAT, HW.MUX3_NC, HW.MUX4_NC, HW.MUX5_NC, HW.MUX6_I_MOD, HW.MUX7_NC);
        DMUXNastav(2, 0, 3, 0, 6, 0, 0, 0);
        MNastav(MERVST.DCV_2, 0);
        wait.ms(100);
        MCti(out merenivalue);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 2);
        frm.Uloz_do_table("PWDN_NOZAL_MAX", merenivalue.ToString(), 2);


        nazev = "I_NOZAL_MIN";
        // This current step keeps the routing from the PWDN step above and changes only the meter
        // mode. The stored value comes from CtiPrumer with arguments 100 and 2000.
        MNastav(MERVST.DCA_H, 0);
        wait.ms(100);
        CtiPrumer(out merenivalue, 100, 2000);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 1);
        frm.Uloz_do_table("I_NOZAL_MAX", merenivalue.ToString(), 1);

        // zalohovany rezim

        nazev = "PWDN_ZAL_MIN";
        MUXNastav(HW.MUX0_IN0, HW.MUX1_NC, HW.MUX2_U_BAT, HW.MUX3_NC, HW.MUX4_NC, HW.MUX5_NC, HW.MUX6_I_MOD, HW.MUX7_NC);
        DMUXNastav(2, 0, 3, 0, 6, 0, 0, 0);
        MNastav(MERVST.DCV_2, 0);
        wait.ms(100);

        // BIN5 goes false only after routing and meter mode are set. Then 1 s passes before
        // CekejNaInterval, and its result is the value stored.
        BINNastav(BINPIN.BIN5, false);
        wait.ms(1000);        

        CekejNaInterval(nazev, out merenivalue, 2, 100, 2000);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 2);
        frm.Uloz_do_table("PWDN_ZAL_MAX", merenivalue.ToString(), 2);


        nazev = "VCC_ZAL_MIN";
        MUXNastav(HW.MUX0_IN0, HW.MUX1_NC, HW.MUX2_U_BAT, HW.MUX3_NC, HW.MUX4_NC, HW.MUX5_NC, HW.MUX6_I_MOD, HW.MUX7_NC);
        // There is no MNastav call here, so the meter is still in DCV_2 from the PWDN_ZAL step.
        // Moving this block, or inserting a current step before it, would change the mode used for
        // this reading.
        DMUXNastav(2, 0, 4, 0, 0, 0, 0, 0);
        wait.ms(100);
        MCti(out merenivalue);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 2);
        frm.Uloz_do_table("VCC_ZAL_MAX", merenivalue.ToString(), 2);


        nazev = "I_ZAL_MIN";
        MNastav(MERVST.DCA_H, 0);
        wait.ms(100);
        // CtiPrumer on the next line overwrites the value from CekejNaInterval, so only the
        // CtiPrumer result is stored.
        CekejNaInterval(nazev, out merenivalue, 1, 100, 3000);
        CtiPrumer(out merenivalue, 100, 2000);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 1);
        frm.Uloz_do_table("I_ZAL_MAX", merenivalue.ToString(), 1);

        // let z 3.4 na 3.6

        nazev = "VCC_NOZAL2_MIN";
        // ZNastav repeats the 3.4 and 3.6 arguments from the start of the method, and BIN5 returns
        // to true before the NOZAL2 readings.
        ZNastav(3.4, 3.6);
        BINNastav(BINPIN.BIN5, true);
        wait.ms(1000);
        MUXNastav(HW.MUX0_IN1, HW.MUX1_NC, HW.MUX2_U_BAT, HW.MUX3_NC, HW.MUX4_NC, HW.MUX5_NC, HW.MUX6_I_MOD, HW.MUX7_NC);
        DMUXNastav(2, 0, 4, 0, 0, 0, 0, 0);
        MNastav(MERVST.DCV_2, 0);
        wait.ms(100);
        CekejNaInterval(nazev, out merenivalue, 2, 100, 3000);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 2);
        frm.Uloz_do_table("VCC_NOZAL2_MAX", merenivalue.ToString(), 2);


        nazev = "PWDN_NOZAL2_MIN";
        MUXNastav(HW.MUX0_IN1, HW.MUX1_NC, HW.MUX2_U_BAT, HW.MUX3_NC, HW.MUX4_NC, HW.MUX5_NC, HW.MUX6_I_MOD, HW.MUX7_NC);
        DMUXNastav(2, 0, 3, 0, 6, 0, 0, 0);
        MNastav(MERVST.DCV_2, 0);
        wait.ms(100);
        MCti(out merenivalue);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 2);
        frm.Uloz_do_table("PWDN_NOZAL2_MAX", merenivalue.ToString(), 2);


        nazev = "I_NOZAL2_MIN";
        MNastav(MERVST.DCA_H, 0);
        wait.ms(100);
        CtiPrumer(out merenivalue, 100, 2000);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 1);
        frm.Uloz_do_table("I_NOZAL2_MAX", merenivalue.ToString(), 1);

        // i v klidu
        nazev = "I_VCC_2_MIN";
        MUXNastav(HW.MUX0_IN1, HW.MUX1_NC, HW.MUX2_U_BAT, HW.MUX3_NC, HW.MUX4_NC, HW.MUX5_NC, HW.MUX6_I_MOD, HW.MUX7_NC);
        DMUXNastav(2, 0, 3, 0, 6, 0, 0, 0);
        // Routing is the same as in the NOZAL2 PWDN step, but the meter uses DCA_L instead of
        // DCA_H.
        MNastav(MERVST.DCA_L, 0);
        wait.ms(100);
        CtiPrumer(out merenivalue, 100, 2000);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 1);
        frm.Uloz_do_table("I_VCC_2_MAX", merenivalue.ToString(), 1);

        OdpojSignal();

        return;
      }

      /// <summary>
      /// Measures the TP136 voltage and the I_KLID current at two ZNastav settings, (3.3, 4) and
      /// then (3.3, 5). It then writes two setpoints to the module over Modbus and measures the
      /// current after each write.
      /// </summary>
      static void AOUT() 
      {
        string nazev = "U_TP136_28V_MIN";
        double merenivalue;
        OdpojSignal();
        VybijKondyVCC();

        ZNastav(3.3, 4);
        Zapni_VCC_CPU();

        // BIN0 is set once here and is not changed again in this method.
        BINNastav(HW.BIN0_KLID_RS485_OE, true);
        wait.ms(100);        
        MUXNastav(HW.MUX0_NC, HW.MUX1_IN3, HW.MUX2_NC, HW.MUX3_NC, HW.MUX4_NC, HW.MUX5_U_IST28V, HW.MUX6_I_MOD, HW.MUX7_NC);
        DMUXNastav(0, 4, 0, 0, 0, 1, 0, 0);
        MNastav(MERVST.DCV_2, 0);
        wait.ms(1000); // dlouho se nabiji kond
        MCti(out merenivalue);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 2);
        frm.Uloz_do_table("U_TP136_28V_MAX", merenivalue.ToString(), 2);

        nazev = "I_KLID_28V_MIN";
        // The current is read with the routing left from the voltage step; only the meter mode
        // changes.
        MNastav(MERVST.DCA_H, 0);
        wait.ms(100);
        MCti(out merenivalue);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 2);
        frm.Uloz_do_table("I_KLID_28V_MAX", merenivalue.ToString(), 2);

        nazev = "U_TP136_5V_MIN";
        // The 22-byte buffer starts out all zero, and only bytes 18 and 19 are set below. Because
        // the same buffer is reused, the second setpoint write differs from the first only in
        // those two bytes.
        byte[] databufwrite = new byte[22];

        // Routing passes through MUX5_IST5V with DMUX slot 5 at 1 before ZNastav(3.3, 5). Slot 5
        // then moves to 3, and the 28 V routing from the first step is restored before the meter
        // reads.
        MUXNastav(HW.MUX0_NC, HW.MUX1_NC, HW.MUX2_NC, HW.MUX3_NC, HW.MUX4_NC, HW.MUX5_IST5V, HW.MUX6_NC, HW.MUX7_NC);
        DMUXNastav(0, 4, 0, 0, 0, 1, 0, 0);               
        wait.ms(100);
        ZNastav(3.3, 5); 
        DMUXNastav(0, 4, 0, 0, 0, 3, 0, 0);
        MUXNastav(HW.MUX0_NC, HW.MUX1_IN3, HW.MUX2_NC, HW.MUX3_NC, HW.MUX4_NC, HW.MUX5_U_IST28V, HW.MUX6_I_MOD, HW.MUX7_NC); // jen kvuli kondum
        wait.ms(100);
        MNastav(MERVST.DCV_2, 0);
        wait.ms(500); // dlouho se nabiji kond
        MCti(out merenivalue);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 2);
        frm.Uloz_do_table("U_TP136_5V_MAX", merenivalue.ToString(), 2);
        
        nazev = "I_KLID_5V_MIN";
        MNastav(MERVST.DCA_H, 0);
        wait.ms(100);
        MCti(out merenivalue);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 2);
        frm.Uloz_do_table("I_KLID_5V_MAX", merenivalue.ToString(), 2);

        nazev = "I_NASTAV_5mA_MIN"; // 5 mA
        // This step uses MUX0_UREF2 and MUX1_I_AOUT0, with DMUX slots 0 and 1 at 2 and 6. AIN uses
        // the same pair for all four of its inputs.
        MUXNastav(HW.MUX0_UREF2, HW.MUX1_I_AOUT0, HW.MUX2_NC, HW.MUX3_NC, HW.MUX4_NC, HW.MUX5_U_IST28V, HW.MUX6_NC, HW.MUX7_NC);
        DMUXNastav(2, 6, 0, 0, 0, 3, 0, 0);               
        wait.ms(500);
        databufwrite[18] = 0x28;
        databufwrite[19] = 0x00;
        // The meter mode is set only after both Modbus writes have been sent.
        MODBUS.Modbus.ZapisDIOModbus(usbC0, databufwrite, AdrModul, 2);
        MODBUS.Modbus.ZapisDIOModbus(usbC0, databufwrite, AdrModul, 2); // zdvojit
        MNastav(MERVST.DCA_H, 0);
        wait.ms(100);
        // CekejNaInterval is called with 3, 100 and 5000, and its output is the value stored for
        // this setpoint.
        CekejNaInterval(nazev, out merenivalue, 3, 100, 5000);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 2);
        frm.Uloz_do_table("I_NASTAV_5mA_MAX", merenivalue.ToString(), 2);

        nazev = "I_NASTAV_20mA_MIN";
        // The buffer and routing are the same as in the 5 mA step; only bytes 18 and 19 change
        // before the double write.
        databufwrite[18] = 0x9f;
        databufwrite[19] = 0xff;
        MODBUS.Modbus.ZapisDIOModbus(usbC0, databufwrite, AdrModul, 2);
        MODBUS.Modbus.ZapisDIOModbus(usbC0, databufwrite, AdrModul, 2);
        MNastav(MERVST.DCA_H, 0);
        wait.ms(100);
        CekejNaInterval(nazev, out merenivalue, 3, 100, 5000);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 2);
        frm.Uloz_do_table("I_NASTAV_20mA_MAX", merenivalue.ToString(), 2);

        OdpojSignal();        

        return;
      }

      /// <summary>
      /// Reads four inputs through the module's own measurement. For each input, the routing is
      /// set, FStartMereniModbus is called, and after 120 ms one register from 0x018C to 0x018F is
      /// read and scaled. MUX0 and MUX1 stay the same for all four inputs; one extra route and its
      /// DMUX slot change per input.
      /// </summary>
      static void AIN() 
      {
        string nazev = "IN1_PROUD_MIN";
        double merenivalue = 0;
        // CtiRegModbus replaces this array through its out argument, and only the first two bytes
        // are used.
        byte[] databufread = new byte[4];
        
        OdpojSignal();
        VybijKondyVCC();
        ZNastav(3.3, 5);
        Zapni_VCC_CPU();
        BINNastav(HW.BIN0_KLID_RS485_OE, true);
        wait.ms(100);        
        MUXNastav(HW.MUX0_UREF2, HW.MUX1_I_AOUT0, HW.MUX2_NC, HW.MUX3_NC, HW.MUX4_NC, HW.MUX5_U_IST28V, HW.MUX6_NC, HW.MUX7_NC);
        DMUXNastav(2, 6, 0, 0, 0, 4, 0, 0);
        wait.ms(1000); // dlouho se nabiji kond        
        // For every input the order is the same: start, a 120 ms pause, then the register read.
        MODBUS.Modbus.FStartMereniModbus(usbC0);
        wait.ms(120);
        MODBUS.Modbus.CtiRegModbus(usbC0, out databufread, AdrModul, 0x018C, 2, false, 2);
        // The factor is about 25000000/65536, so the result is raw/65536 × 0.025. For example, raw
        // 32768 gives 0.0125, and raw 65535 gives about 0.0249996.
        merenivalue = ((Myarray.MyArray.BuffToUInt16Otoc(databufread, 0) * 381.4697266) / 1000000000);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 2);
        frm.Uloz_do_table("IN1_PROUD_MAX", merenivalue.ToString(), 2);


        nazev = "IN2_PROUD_MIN";
        // IN2 uses MUX7_TP136_OP4 with DMUX slot 7 at 3. IN3 uses MUX6 with slot 6 at 1, and IN4
        // uses MUX4 with slot 4 at 2. The register address rises by one for each input.
        MUXNastav(HW.MUX0_UREF2, HW.MUX1_I_AOUT0, HW.MUX2_NC, HW.MUX3_NC, HW.MUX4_NC, HW.MUX5_NC, HW.MUX6_NC, HW.MUX7_TP136_OP4);
        DMUXNastav(2, 6, 0, 0, 0, 0, 0, 3);
        wait.ms(500);
        MODBUS.Modbus.FStartMereniModbus(usbC0);
        wait.ms(120);
        MODBUS.Modbus.CtiRegModbus(usbC0, out databufread, AdrModul, 0x018D, 2, false, 2);
        merenivalue = ((Myarray.MyArray.BuffToUInt16Otoc(databufread, 0) * 381.4697266) / 1000000000);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 2);
        frm.Uloz_do_table("IN2_PROUD_MAX", merenivalue.ToString(), 2);

        nazev = "IN3_PROUD_MIN";
        MUXNastav(HW.MUX0_UREF2, HW.MUX1_I_AOUT0, HW.MUX2_NC, HW.MUX3_NC, HW.MUX4_NC, HW.MUX5_NC, HW.MUX6_NCURCENI_PPZ153, HW.MUX7_NC);
        DMUXNastav(2, 6, 0, 0, 0, 0, 1, 0);
        wait.ms(500);
        MODBUS.Modbus.FStartMereniModbus(usbC0);
        wait.ms(120);
        MODBUS.Modbus.CtiRegModbus(usbC0, out databufread, AdrModul, 0x018E, 2, false, 2);
        merenivalue = ((Myarray.MyArray.BuffToUInt16Otoc(databufread, 0) * 381.4697266) / 1000000000);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 2);
        frm.Uloz_do_table("IN3_PROUD_MAX", merenivalue.ToString(), 2);

        nazev = "IN4_PROUD_MIN";
        MUXNastav(HW.MUX0_UREF2, HW.MUX1_I_AOUT0, HW.MUX2_NC, HW.MUX3_NC, HW.MUX4_NCURCENI_PPZ154, HW.MUX5_NC, HW.MUX6_NC, HW.MUX7_NC);
        DMUXNastav(2, 6, 0, 0, 2, 0, 0, 0);
        wait.ms(500);
        MODBUS.Modbus.FStartMereniModbus(usbC0);
        wait.ms(120);
        MODBUS.Modbus.CtiRegModbus(usbC0, out databufread, AdrModul, 0x018F, 2, false, 2);
        merenivalue = ((Myarray.MyArray.BuffToUInt16Otoc(databufread, 0) * 381.4697266) / 1000000000);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 2);
        frm.Uloz_do_table("IN4_PROUD_MAX", merenivalue.ToString(), 2);

        OdpojSignal();        

        return;
      }

      /// <summary>
      /// For each of four inputs, measures an off-state voltage on MUX5_OP4_OUT with DMUX slot 6 at
      /// 3. It then measures a time, starting the timer while MUX7 is on IN_DIG_IN. One DMUX value
      /// selects the input in both steps: 7 for DIN1, 5 for DIN2, 0 for DIN3 and 2 for DIN4. It
      /// goes in slot 5 for the voltage step and in slots 3 and 7 for the time step.
      /// </summary>
      static void DIN() 
      {
        string nazev = "U_DIN1_OFF_MIN";
        OdpojSignal();        
        VybijKondyVCC();

        // Unlike the other tests, routing is set before ZNastav(3.3, 0), and power comes on
        // through Zapni_VCC rather than Zapni_VCC_CPU.
        MUXNastav(HW.MUX0_NC, HW.MUX1_NC, HW.MUX2_NC, HW.MUX3_NC, HW.MUX4_NC, HW.MUX5_OP4_OUT, HW.MUX6_I_MOD, HW.MUX7_NC);
        DMUXNastav(0, 0, 0, 0, 0, 7, 3, 0);
        ZNastav(3.3, 0);
        Zapni_VCC();

        wait.ms(100); // chvili to trva, nez je to ustalene
        MNastav(MERVST.DCV_2, 0);
        wait.ms(500); // chvili to trva, nez je to ustalene        
        double merenivalue;
        MCti(out merenivalue);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 2);
        frm.Uloz_do_table("U_DIN1_OFF_MAX", merenivalue.ToString(), 2);

        nazev = "DIN1_TIME_MIN";
        MUXNastav(HW.MUX0_NC, HW.MUX1_NC, HW.MUX2_NC, HW.MUX3_TP166_CAS, HW.MUX4_NC, HW.MUX5_NC, HW.MUX6_NC, HW.MUX7_IN_DIG_IN);
        DMUXNastav(0, 0, 0, 7, 0, 0, 0, 7);
        wait.ms(100);

        // TStart runs while MUX7 is still on IN_DIG_IN. ChybaTester follows, then MUX7 switches to
        // TP136_OP4, and TCti reads the timer 500 ms later.
        tester.TStart(true);
        ChybaTester();
        MUXNastav(HW.MUX0_NC, HW.MUX1_NC, HW.MUX2_NC, HW.MUX3_TP166_CAS, HW.MUX4_NC, HW.MUX5_NC, HW.MUX6_NC, HW.MUX7_TP136_OP4);
        
        // Nacaskat nez se nastavi out v DIO. Niczemu to nevadi
        wait.ms(500);
        merenivalue = tester.TCti();        
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 1);
        frm.Uloz_do_table("DIN1_TIME_MAX", merenivalue.ToString(), 1);

        nazev = "U_DIN2_OFF_MIN";
        MUXNastav(HW.MUX0_NC, HW.MUX1_NC, HW.MUX2_NC, HW.MUX3_NC, HW.MUX4_NC, HW.MUX5_OP4_OUT, HW.MUX6_I_MOD, HW.MUX7_NC);
        // From DIN2 onward, the voltage steps wait only 100 ms after MNastav, without the longer
        // settling used for DIN1.
        DMUXNastav(0, 0, 0, 0, 0, 5, 3, 0);
        MNastav(MERVST.DCV_2, 0);
        wait.ms(100);
        MCti(out merenivalue);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 2);
        frm.Uloz_do_table("U_DIN2_OFF_MAX", merenivalue.ToString(), 2);

        nazev = "DIN2_TIME_MIN";
        MUXNastav(HW.MUX0_NC, HW.MUX1_NC, HW.MUX2_NC, HW.MUX3_TP166_CAS, HW.MUX4_NC, HW.MUX5_NC, HW.MUX6_NC, HW.MUX7_IN_DIG_IN);
        DMUXNastav(0, 0, 0, 5, 0, 0, 0, 5);
        wait.ms(100);
        tester.TStart(true);
        ChybaTester();
        
        MUXNastav(HW.MUX0_NC, HW.MUX1_NC, HW.MUX2_NC, HW.MUX3_TP166_CAS, HW.MUX4_NC, HW.MUX5_NC, HW.MUX6_NC, HW.MUX7_TP136_OP4);
        wait.ms(500);
        merenivalue = tester.TCti();
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 1);
        frm.Uloz_do_table("DIN2_TIME_MAX", merenivalue.ToString(), 1);

        nazev = "U_DIN3_OFF_MIN";
        MUXNastav(HW.MUX0_NC, HW.MUX1_NC, HW.MUX2_NC, HW.MUX3_NC, HW.MUX4_NC, HW.MUX5_OP4_OUT, HW.MUX6_I_MOD, HW.MUX7_NC);
        DMUXNastav(0, 0, 0, 0, 0, 0, 3, 0);
        MNastav(MERVST.DCV_2, 0);
        wait.ms(100); 
        MCti(out merenivalue);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 2);
        frm.Uloz_do_table("U_DIN3_OFF_MAX", merenivalue.ToString(), 2);

        nazev = "DIN3_TIME_MIN";
        MUXNastav(HW.MUX0_NC, HW.MUX1_NC, HW.MUX2_NC, HW.MUX3_TP166_CAS, HW.MUX4_NC, HW.MUX5_NC, HW.MUX6_NC, HW.MUX7_IN_DIG_IN);
        // DIN3 uses route value 0, so this DMUX call sets every slot to 0.
        DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
        wait.ms(100);
        tester.TStart(true);
        ChybaTester();

        MUXNastav(HW.MUX0_NC, HW.MUX1_NC, HW.MUX2_NC, HW.MUX3_TP166_CAS, HW.MUX4_NC, HW.MUX5_NC, HW.MUX6_NC, HW.MUX7_TP136_OP4);
        wait.ms(500);
        merenivalue = tester.TCti();
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 1);
        frm.Uloz_do_table("DIN3_TIME_MAX", merenivalue.ToString(), 1);

        nazev = "U_DIN4_OFF_MIN";
        MUXNastav(HW.MUX0_NC, HW.MUX1_NC, HW.MUX2_NC, HW.MUX3_NC, HW.MUX4_NC, HW.MUX5_OP4_OUT, HW.MUX6_I_MOD, HW.MUX7_NC);
        DMUXNastav(0, 0, 0, 0, 0, 2, 3, 0);
        MNastav(MERVST.DCV_2, 0);
        wait.ms(100);
        MCti(out merenivalue);
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 2);
        frm.Uloz_do_table("U_DIN4_OFF_MAX", merenivalue.ToString(), 2);

        nazev = "DIN4_TIME_MIN";
        MUXNastav(HW.MUX0_NC, HW.MUX1_NC, HW.MUX2_NC, HW.MUX3_TP166_CAS, HW.MUX4_NC, HW.MUX5_NC, HW.MUX6_NC, HW.MUX7_IN_DIG_IN);
        DMUXNastav(0, 0, 0, 2, 0, 0, 0, 2);
        wait.ms(100);
        tester.TStart(true);
        ChybaTester();
        
        MUXNastav(HW.MUX0_NC, HW.MUX1_NC, HW.MUX2_NC, HW.MUX3_TP166_CAS, HW.MUX4_NC, HW.MUX5_NC, HW.MUX6_NC, HW.MUX7_TP136_OP4);
        wait.ms(500);
        merenivalue = tester.TCti();
        frm.Uloz_do_table(nazev, merenivalue.ToString(), 1);
        frm.Uloz_do_table("DIN4_TIME_MAX", merenivalue.ToString(), 1);

        OdpojSignal();        

        return;
      }
    }
  }
}
