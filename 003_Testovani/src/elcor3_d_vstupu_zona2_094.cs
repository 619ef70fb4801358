using System;
using System.Windows.Forms;
using Tester;
using static Tester.BINPIN;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_d_vstupu_zona2_094
		{
			// MUXn_r: route r of multiplexer n (7 = NC), the numbers that MUXNastav(int, ...) takes.
			const int MUX0_0 = 0, MUX0_1 = 1, MUX0_3 = 3, MUX0_6 = 6, MUX0_7 = 7, MUX1_2 = 2, MUX1_5 = 5, MUX1_7 = 7;
			const int MUX2_3 = 3, MUX2_7 = 7, MUX3_3 = 3, MUX3_7 = 7, MUX4_2 = 2, MUX4_3 = 3, MUX4_4 = 4, MUX4_7 = 7;
			const int MUX5_1 = 1, MUX5_6 = 6, MUX5_7 = 7, MUX6_2 = 2, MUX6_3 = 3, MUX6_7 = 7, MUX7_2 = 2, MUX7_6 = 6, MUX7_7 = 7;
			const ModbusPPZ.ADDR INDUL = ModbusPPZ.ADDR.INDUL;

			private static void IB1_NAP()
			{
				String key;
				
				/**********************************/
				/*IB1 Napajeci cesta U a I napajeni*/
				/**********************************/
				
				//-Min. Úbytek napětí na IB1.U2 Parameter: U_TP157_15V_MIN- [c9]
				//Measurement Range 13[250]mV
				//Measurment of Voltage on IB1.U2 pin 5
				key = "U_TP157_15V_MIN";
				// Every test group starts with OdpojSignal and VybijKondyVCC and ends with
				// OdpojSignal, so no routing or stored charge carries over from one group to the
				// next. Keep this order when adding a group.
				OdpojSignal();
				VybijKondyVCC();
				ZNastav(0,15);
				BINNastav(BIN11,true,INDUL);
				MUXNastav(MUX0_7, MUX1_7, MUX2_7, MUX3_3, MUX4_7, MUX5_7, MUX6_2, MUX7_7);//MUX_DMUX:TP158(5),TP156(4),TP157(2),TP39(0)
				DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				// The first reading after switching the supply and load waits 500 ms. Readings
				// taken after a mux or range change on an already powered board wait only 100 ms.
				wait.ms(500);
				double pom;
				MCti(out pom);
				// Each reading is stored under both its MIN and its MAX key, because the same
				// value is checked against both limits. The last argument is the number of decimal
				// places: 2 for voltage drops, 1 for most currents.
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("U_TP157_15V_MAX", pom.ToString(), 2);
				
				//-Min. Odebíraný proud z IB1.U2 Parameter: I_IB1_VST_15V_MIN- [c10]
				//Measurement Range 500uA[5mA]
				//Measurment of Voltage UTP32 pin 3
				key = "I_IB1_VST_15V_MIN";
				// Only the meter range changes here. The mux routing from the previous step is
				// kept, and that same path gives the supply-current reading.
				MNastav(MERVST.ST_500uA_5mA);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 1);
				frm.Uloz_do_table("I_IB1_VST_15V_MAX", pom.ToString(), 1);
				
				//-Min. Úbytek napětí na IB1.U1 Parameter: U_TP157_5V_MIN- [c11]
				//Measurement Range 13[250]mV
				//Measurment of Voltage on IB1.U1 pin 8
				key = "U_TP157_5V_MIN";
				MUXNastav(MUX0_7, MUX1_7, MUX2_7, MUX3_3, MUX4_7, MUX5_1, MUX6_2, MUX7_7);//MUX_DMUX:TP158(5),TP156(4),TP157(2),TP39(0)
				DMUXNastav(0, 0, 0, 4, 0, 3, 0, 0, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("U_TP157_5V_MAX", pom.ToString(), 2);
				
				//-Min. Odebíraný proud z IB1.U1 Parameter: I_IB1_VST_5V_MIN- [c12]
				//Measurement Range 500uA[5mA]
				//Measurment of Voltage UTP32 pin 3
				key = "I_IB1_VST_5V_MIN";
				MNastav(MERVST.ST_500uA_5mA);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 1);
				frm.Uloz_do_table("I_IB1_VST_5V_MAX", pom.ToString(), 1);
				
				//-Min. Úbytek napětí na TP158 Parameter: U_TP158_MIN- [o2]
				//Measurement Range 13[250]mV
				//Measurment of Voltage on TP158 pin 3
				key = "U_TP158_MIN";
				MUXNastav(MUX0_3, MUX1_7, MUX2_7, MUX3_7, MUX4_7, MUX5_7, MUX6_2, MUX7_7);//MUX_DMUX:TP158(5),TP156(4),TP157(2),TP39(0)
				DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("U_TP158_MAX", pom.ToString(), 2);
				
				//-Min. Úbytek napětí na TP158_ZAT Parameter: U_TP158_ZAT_MIN- [o4]
				//Measurement Range 13[250]mV
				//Measurment of Voltage on TP156 pin 3
				key = "U_TP158_ZAT_MIN";
				// BIN2 adds the load, so the remaining ZAT readings in this method are taken under
				// load. It is never switched back before the final OdpojSignal.
				BINNastav(BIN2,true,INDUL);
				MUXNastav(MUX0_3, MUX1_7, MUX2_7, MUX3_7, MUX4_7, MUX5_7, MUX6_2, MUX7_7);//MUX_DMUX:TP158(5),TP156(4),TP157(2),TP39(0)
				DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				// Waits 500 ms again because the load has just been switched on.
				wait.ms(500);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("U_TP158_ZAT_MAX", pom.ToString(), 2);
				
				//-Min. Úbytek napětí na TP157_ZAT Parameter: U_TP157_ZAT_MIN- [o6]
				//Measurement Range 13[250]mV
				//Measurment of Voltage on TP157 pin 3
				key = "U_TP157_ZAT_MIN";
				MUXNastav(MUX0_7, MUX1_7, MUX2_7, MUX3_3, MUX4_7, MUX5_1, MUX6_2, MUX7_7);//MUX_DMUX:TP158(5),TP156(4),TP157(2),TP39(0)
				DMUXNastav(0, 0, 0, 4, 0, 3, 0, 0, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("U_TP157_ZAT_MAX", pom.ToString(), 2);
				
				//-Min. Úbytek napětí na TP156_ZAT Parameter: U_TP156_ZAT_MIN- [o8]
				//Measurement Range 13[250]mV
				//Measurment of Voltage on TP156 pin 3
				key = "U_TP156_ZAT_MIN";
				MUXNastav(MUX0_7, MUX1_7, MUX2_7, MUX3_3, MUX4_7, MUX5_1, MUX6_2, MUX7_7);//MUX_DMUX:TP158(5),TP156(4),TP157(2),TP39(0)
				// Same routing as the TP157 load step except DMUX3 is 6, which selects TP156.
				DMUXNastav(0, 0, 0, 6, 0, 3, 0, 0, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("U_TP156_ZAT_MAX", pom.ToString(), 2);
				
				OdpojSignal();
				
			}
			
			private static void IB1_RS485()
			{
				String key;
				/****************************/
				/*IB1 Napajeci cesta RS485*/
				/***************************/
				
				//-Min. Doba náběhu obvodu IB1.RS485 Parameter: TIME_485_IB1_MIN- [c22]
				//Measurement Range 1[3]us
				//Měří se doba mezi a 5% max a 95%max náběhu signálu na IB1.13
				key = "TIME_485_IB1_MIN";
				OdpojSignal();
				VybijKondyVCC();
				ZNastav(3.3,5);
    			Zapni_VCC_PWDN();
				BINNastav(BIN11,true,INDUL);
				wait.ms(100);
				MUXNastav(MUX0_1, MUX1_7, MUX2_7, MUX3_7, MUX4_7, MUX5_7, MUX6_7, MUX7_6);//MUX_DMUX:U39(7),RS485(4),EVC_BUS(3)
				DMUXNastav(4, 0, 0, 0, 0, 0, 0, 4, INDUL);//MUX_DMUX:U39(7),RS485(4),EVC_BUS(3)
				wait.ms(500);
				// The tester's timer is armed while MUX0 is on input 1. MUX0 is then moved to
				// input 0, and that switch gives the edge whose rise time TCti returns.
				// ChybaTester checks the tester state between arming and switching.
				Testy.tester.TStart(true);
				ChybaTester();
				MUXNastav(MUX0_0, MUX1_7, MUX2_7, MUX3_7, MUX4_7, MUX5_7, MUX6_7, MUX7_6);
				DMUXNastav(4, 0, 0, 0, 0, 0, 0, 4, INDUL);
				wait.ms(500);
				double pom=Testy.tester.TCti();
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("TIME_485_IB1_MAX", pom.ToString(), 2);
				
				//-Min. Komunikace telegramu Cech - SELNEZO - CPU Parameter: KOM_CPU_SELNEZO_38400- [c22]//
				key = "KOM_CPU_SELNEZO_38400";
				// DTR is raised on both USB serial ports before routing the link. The same is done
				// again before the reverse direction, so each test sets it itself and does not
				// rely on the state left behind.
				Testy.usbC0.SetDtr(true);
				Testy.usbC1.SetDtr(true);
				MUXNastav(MUX0_6, MUX1_7, MUX2_7, MUX3_7, MUX4_4, MUX5_6, MUX6_2, MUX7_7);//MUX_DMUX:RX(7),CSDP(5),RS485(4),EVC_BUS(3),TP594(2),TP570(1),TP47(0)
				DMUXNastav(4, 0, 0, 0, 2, 4, 0, 0, INDUL);//MUX_DMUX:RX(7),CSDP(5),RS485(4),EVC_BUS(3),TP594(2),TP570(1),TP47(0)
				wait.ms(200);
				// usbC0 sends and usbC1 receives here, with 50 passed as the last parameter. The
				// next test swaps the two ports to check the opposite direction.
				frm.Uloz_do_table(key, TestKomunikace(Testy.usbC0, Testy.usbC1, 50) ? "OK" : "ERR");
				
				//-Min. Komunikace telegramu SELNEZO - CPU - Xilinx Parameter: KOM_SELNEZO_CPU_38400- [c13]//
				key = "KOM_SELNEZO_CPU_38400";
				Testy.usbC0.SetDtr(true);
				Testy.usbC1.SetDtr(true);
				MUXNastav(MUX0_7, MUX1_5, MUX2_7, MUX3_7, MUX4_4, MUX5_6, MUX6_2, MUX7_7);
				DMUXNastav(0, 4, 0, 0, 2, 4, 0, 0, INDUL);
				wait.ms(200);
				// The arguments are reversed compared with the test above, so the link is checked
				// in the other direction.
				frm.Uloz_do_table(key, TestKomunikace(Testy.usbC1, Testy.usbC0, 50) ? "OK" : "ERR");
				OdpojSignal();
				
			}
			
			
		    private static void PWR4_EXTNAP_15V()
			{
				String key;
				/***************************************************/
				/*IB1.PWR4 Extrerní napětí 15V*/
				/***************************************************/
				//-Min. Proudový odběr z modulu PWR4 v režimu STOP při napájení z CVC a z EVC Parameter: PWR4_IVST_15V_MIN- [c49]//
				//Měří se napětí na TP151 - 15V na IB1.PWR4
				key = "PWR4_IVST_15V_MIN";
				OdpojSignal();
				VybijKondyVCC();
				ZNastav(15,0);
				BINNastav(Tester.BINPIN.BIN6,true,INDUL);
				MNastav(MERVST.ST_50uA_500uA);
				// Waits 1 s before the current reading on the 50-500 uA range so the supply
				// settles before a current this small is measured.
				wait.ms(1000);
				double pom;
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 1);
				frm.Uloz_do_table("PWR4_IVST_15V_MAX", pom.ToString(), 1);
				
				//-Min. Pokles napětí na PWR4.D2, PWR4.L1 Parameter: U_MOD_15V_MIN- [o18]//
				//Measurement Range 13[250]mV
				//Měří se napětí na D2 leva noha GND na IB1.PWR4
				key = "PWR4_U_MOD_15V_MIN";
				MUXNastav(MUX0_7, MUX1_7, MUX2_7, MUX3_7, MUX4_7, MUX5_7, MUX6_3, MUX7_2);
				DMUXNastav(0, 0, 0, 0, 0, 0, 6, 2, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("PWR4_U_MOD_15V_MAX", pom.ToString(), 2);
				
				//-Min. Pokles napětí na PWR4.D7 Parameter: U_EVC_15V_MIN- [o20]//
				//Measurement Range 13[250]mV
				//Měří se napětí na D7 modrý kablík na IB1.PWR4
				key = "PWR4_U_EVC_15V_MIN";
				MUXNastav(MUX0_3, MUX1_7, MUX2_7, MUX3_7, MUX4_7, MUX5_7, MUX6_7, MUX7_2);
				DMUXNastav(7, 0, 0, 0,0, 0, 0, 2, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("PWR4_U_EVC_15V_MAX", pom.ToString(), 2);
				OdpojSignal();
			
			}
			private static void PWR4_EXTNAP_9V()
			{
				String key;
				/***************************************************/
				/*IB1.PWR4 Extrerní napětí 9V*/
				/***************************************************/
				//-Min. Proudový odběr z modulu PWR4 v režimu STOP při napájení z CVC a z EVC Parameter: PWR4_IVST_9V_MIN- [c50]//
				//Měří se napětí na TP151 - 9V na IB1.PWR4 tahle funkce provádí sérii měření dokud se nenaměří validní hodnota
				OdpojSignal();
				VybijKondyVCC();
				// The supply is set to 8 V, while the keys and comments refer to 9 V.
				ZNastav(8,0);
				BINNastav(Tester.BINPIN.BIN6,true,INDUL);
				key="PWR4_IVST_9V_MIN";
				MNastav(MERVST.ST_50uA_500uA);
				wait.ms(1000);
				double pom;
				// Repeats the reading until it falls inside the limits of this key. The arguments
				// appear to be decimals, poll step, timeout and a further interval; the 5000 here
				// is half the 10000 used for the battery current.
				CekejNaInterval(key, out pom, 1, 100, 5000 ,200);
				frm.Uloz_do_table(key, pom.ToString(), 1);
				frm.Uloz_do_table("PWR4_IVST_9V_MAX", pom.ToString(), 1);
				
				//-Min. Pokles napětí na PWR4.D2, PWR4.L1 Parameter: U_MOD_9V_MIN- [o22]//
				//Measurement Range 13[250]mV
				//Měří se napětí na D2 leva noha GND na IB1.PWR4
				key = "PWR4_U_MOD_9V_MIN";
				MUXNastav(MUX0_7, MUX1_7, MUX2_7, MUX3_7, MUX4_7, MUX5_7, MUX6_3, MUX7_2);
				DMUXNastav(0, 0, 0, 0, 0, 0, 6, 2, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("PWR4_U_MOD_9V_MAX", pom.ToString(), 2);
				
				//-Min. Pokles napětí na PWR4.D7 Parameter: U_EVC_9V_MIN- [o24]//
				//Měří se napětí na D7 modrý kablík na IB1.PWR4
				key = "PWR4_U_EVC_9V_MIN";
				MUXNastav(MUX0_3, MUX1_7, MUX2_7, MUX3_7, MUX4_7, MUX5_7, MUX6_7, MUX7_2);
				DMUXNastav(7, 0, 0, 0, 0, 0, 0, 2, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("PWR4_U_EVC_9V_MAX", pom.ToString(), 2);
				
				//-Max. Proudový odběr z modulu PWR4 v režimu STOP při napájení z CVC a z BAT Parameter: PWR4_IVST_ZAT_MOD_EVC_MIN- [c53]//
				//Měří se napětí na TP151 - 9V na IB1.PWR4
				key="PWR4_IVST_ZAT_MOD_EVC_MIN";
				// BIN12 and BIN4 turn on the load for the loaded STOP current. Both stay on for
				// the voltage-drop readings that follow, until the EVC steps below switch them
				// again.
				BINNastav(BIN12,true,INDUL);
				BINNastav(BIN4,true,INDUL);
				MNastav(MERVST.ST_50uA_500uA);
				wait.ms(1000);
				CekejNaInterval(key,out pom, 1, 100, 5000 ,200);
				frm.Uloz_do_table(key, pom.ToString(),1);
				frm.Uloz_do_table("PWR4_IVST_ZAT_MOD_EVC_MAX", pom.ToString(), 1);
				
				//-Max. Pokles napětí na PWR4.L4, PWR4.D12 u okruhu BAT tj. 9V Parameter: U_L4_D12_MIN- [o26]//
				//Měří se napětí na L4 bílý šroubek - na IB1.PWR4
				key = "PWR4_U_L4_D12_MIN";
				MUXNastav(MUX0_3, MUX1_7, MUX2_7, MUX3_7, MUX4_2, MUX5_7, MUX6_7, MUX7_7);
				DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("PWR4_U_L4_D12_MAX", pom.ToString(), 2);
				
				//-Max. Pokles napětí na IB1.D20 Parameter: U_F1_MIN- [o33]//
				//Měří se napětí na F1 černá noha - na IB1.PWR4
				key = "PWR4_U_F1_MIN";
				MUXNastav(MUX0_7, MUX1_7, MUX2_7, MUX3_7, MUX4_3, MUX5_7, MUX6_2, MUX7_7);
				DMUXNastav(0, 0, 0, 0, 1, 0, 1, 0, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				// The signal here alternates between two levels, so a single read can land on the
				// low one. CekejNaInterval first waits for a reading in range, then CtiPrumer
				// overwrites pom with an average, and only that average is stored.
				CekejNaInterval(key,out pom, 1, 100, 5000 ,200);//nakonec jsou dve hodnoty 0V a 9V jelikož D20 se střídají tak se někdy podaří naměřit 0V až patrně tato funkce je efektivnejsi
				CtiPrumer(out pom, 100,300);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("PWR4_U_F1_MAX", pom.ToString(), 2);
				
				//-Max. Pokles napětí na IB1.D13 Parameter: U_D13_MIN- [o39]//
				//Měří se napětí na D13 leva noha - na IB1.PWR4
				key = "PWR4_U_D13_MIN";
				MUXNastav(MUX0_7, MUX1_7, MUX2_7, MUX3_7, MUX4_3, MUX5_7, MUX6_2, MUX7_7);
				DMUXNastav(0, 0, 0, 0, 3, 0, 6, 0, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("PWR4_U_D13_MAX", pom.ToString(), 2);
				
				//-Max. Pokles napětí na IB1.D18 Parameter: U_TP154_MIN- [o42]//
				//Měří se napětí na TP154 sroubek strana PWR4 pred D18 - na IB1.PWR4
				key = "PWR4_U_TP154_MIN";
				MUXNastav(MUX0_7, MUX1_7, MUX2_7, MUX3_3, MUX4_7, MUX5_7, MUX6_2, MUX7_7);
				DMUXNastav(0, 0, 0, 5, 0, 0, 0, 0, INDUL);//MUX_DMUX:TP158(5),TP156(4),TP157(2),TP39(0)
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("PWR4_U_TP154_MAX", pom.ToString(), 2);
				
				//-Max. Pokles napětí na IB1.D39 Parameter: U_TP39_MIN- [o44]//
				//Měří se napětí na TP39 sroubek zespod vedle konektoru CVC - na IB1
				key = "PWR4_U_TP39_MIN";
				MUXNastav(MUX0_3, MUX1_7, MUX2_7, MUX3_7, MUX4_7, MUX5_7, MUX6_2, MUX7_7);
				DMUXNastav(7, 0, 0, 0,0, 0, 0, 0, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("PWR4_U_TP39_MAX", pom.ToString(), 2);
				
				//-Max. Pokles napětí na IB1.D15A Parameter: U_TP90_MIN- [o48]//
				//Měří se napětí na TP90 sroubek zespod vedle konektoru CVC - na IB1
				key = "PWR4_U_TP90_MIN";
				MUXNastav(MUX0_7, MUX1_7, MUX2_3, MUX3_7, MUX4_7, MUX5_7, MUX6_2, MUX7_7);
				DMUXNastav(0, 0, 7, 0, 0, 0, 0, 2, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("PWR4_U_TP90_MAX", pom.ToString(), 2);
				
				//-Min. Proudový odběr z modulu PWR4 v režimu STOP při napájení z EVC Parameter: PWR4_EVC_IVYST_MIN- [c55]//
				//Měří se napětí na TP151 - 9V na IB1.PWR4
				key="PWR4_EVC_IVYST_MIN";
				BINNastav(BIN12,false,INDUL);
				BINNastav(BIN4,true,INDUL);
				MUXNastav(MUX0_7, MUX1_2, MUX2_7, MUX3_3, MUX4_7, MUX5_7, MUX6_7, MUX7_7);
				DMUXNastav(0, 2, 0, 7,0, 0, 0, 0, INDUL);//MUX_DMUX:SDWI4(6),SDWI3(5),TP90(2),CBEDT_I(1),TP39(0)
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				// Halved because the measured current passes through the measuring path twice, so
				// the stored value is half the raw reading. If the two paths are ever joined, this
				// divisor and the limit tolerance for this key must change together.
				pom /= 2; //potrebuji tu zprumerovat hodnotu jelikož na os na kartu jsou už dva prd 4A zpřímené jeden ze EVC vede ten je na to nutno projit dvakrát pokud se bude spojovat nutno změnit != 100mA na jinou toleranci
				frm.Uloz_do_table(key, pom.ToString(),1);
				frm.Uloz_do_table("PWR4_EVC_IVYST_MAX", pom.ToString(), 1);
				
				//-Min. I_OMEZ napájecí větve EVC [rualty] Parameter: PWR4_IOMEZ_EVC_ZKRAT_MIN- [c59]//
				//Měří se napětí na TP151 - 9V na IB1.PWR4
				key="PWR4_IOMEZ_EVC_ZKRAT_MIN";
				// Both load switches are turned off and given 100 ms before BIN3 is switched on,
				// so the two paths are never on at the same time.
				BINNastav(BIN12,false,INDUL);
				BINNastav(BIN4,false,INDUL);
				wait.ms(100);
				BINNastav(BIN3,true,INDUL);
				MUXNastav(MUX0_7, MUX1_2, MUX2_7, MUX3_3, MUX4_7, MUX5_7, MUX6_7, MUX7_7);
				DMUXNastav(0, 2, 0, 7,0, 0, 0, 0, INDUL);//MUX_DMUX:SDWI4(6),SDWI3(5),TP90(2),CBEDT_I(1),TP39(0)
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				// Same halving as the STOP current above, for the same doubled path. Keep the two
				// divisors in step with each other and with the limits.
				pom /= 2; //potrebuji tu zprumerovat hodnotu jelikož na os na kartu jsou už dva prd 4A zpřímené jeden ze EVC vede ten je na to nutno projit dvakrát pokud se bude spojovat nutno změnit != 100mA na jinou toleranci
				frm.Uloz_do_table(key, pom.ToString(),1);
				frm.Uloz_do_table("PWR4_IOMEZ_EVC_ZKRAT_MAX", pom.ToString(), 1);
				OdpojSignal();
			}
			private static void PWR4_NAP_BAT()
			{
				String key;
				/***************************************************/
				/*IB1.PWR4 Napájení z baterie*/
				/***************************************************/
				//-Min. Proudový odběr z modulu PWR4 v režimu SLEEP při napájení z BAT Parameter: PWR4_IVST_BAT_3V3_MIN- [c58]//
				//Měří se napětí na TP151 - 9V na IB1.PWR4 tahle funkce provádí sérii měření dokud se nenaměří validní hodnota
				key="PWR4_IVST_BAT_3V3_MIN";
				OdpojSignal();
				VybijKondyVCC();
				// BIN12 and BIN4 are switched on, held for 1 s and switched off again before the
				// supply is set. The on, wait, off order wakes the processor, so the following
				// sleep-current reading starts from a known state. Do not reorder or shorten this.
				BINNastav(BIN12,true,INDUL);//odpojeni baterie od akumulatoru - spinac probouzi procesor rucne nejprve zapnout, počkat, vypnout a zapnout
				BINNastav(BIN4,true,INDUL);
				wait.ms(1000);
				BINNastav(BIN12,false,INDUL);//odpojeni baterie od akumulatoru - spinac probouzi procesor rucne nejprve zapnout, počkat, vypnout a zapnout
				BINNastav(BIN4,false,INDUL);
				ZNastav(0,3.6);
				BINNastav(BIN9,true,INDUL);//zapojeni 3.6V na baterii
				MNastav(MERVST.ST_500uA_5mA);
				wait.ms(1000);
				double pom;
				// Timeout 10000 rather than 5000, so the board gets longer to settle into sleep
				// before the current is accepted.
				CekejNaInterval(key, out pom, 1, 100, 10000, 200);
				frm.Uloz_do_table(key, pom.ToString(), 1);
				frm.Uloz_do_table("PWR4_IVST_BAT_3V3_MAX", pom.ToString(), 1);
				
				//-Min. Pokles napětí na IB1.TP159 na modulu PWR4 Parameter: U_BAT_TP159_MIN- [o60]//
				//Měří se napětí na PWR4.TP159 -3V3 na IB1.PWR4
				key = "PWR4_U_BAT_TP159_MIN";
				MUXNastav(MUX0_7, MUX1_7, MUX2_7, MUX3_7, MUX4_3, MUX5_7, MUX6_2, MUX7_7);//MUX_DMUX:TP158(5),TP156(4),TP157(2),TP39(0)
				DMUXNastav(0, 0, 0, 0, 4, 0, 0, 0, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("PWR4_U_BAT_TP159_MAX", pom.ToString(), 2);
				
				//-Min. Pokles napětí na IB1.TP149 na modulu PWR4 Parameter: U_BAT_TP149_MIN- [o62]//
				//Měří se napětí na PWR4.TP149 3V8 na IB1.PWR4
				key = "PWR4_U_BAT_TP149_MIN";
				MUXNastav(MUX0_7, MUX1_7, MUX2_7, MUX3_7, MUX4_7, MUX5_7, MUX6_3, MUX7_2);//MUX_DMUX:TP158(5),TP156(4),TP157(2),TP39(0)
				DMUXNastav(0, 0, 0, 0, 0, 0, 6, 2, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("PWR4_U_BAT_TP149_MAX", pom.ToString(), 2);
				
				//-Min. Pokles napětí na IB1.TP39 na modulu PWR4 Parameter: U_BAT_TP39_MIN- [c57]//
				//Měří se napětí na PWR4.TP39 Poč3V3 na IB1.PWR4
				key = "PWR4_U_BAT_TP39_MIN";
				MUXNastav(MUX0_3, MUX1_7, MUX2_7, MUX3_7, MUX4_7, MUX5_7, MUX6_7, MUX7_2);//MUX_DMUX:TP158(5),TP156(4),TP157(2),TP39(0)
				DMUXNastav(7, 0, 0, 0, 0, 0, 0, 2, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				// Waits for a value inside the limits of this key instead of taking one reading,
				// because the point alternates between two levels and one read may catch the low
				// one.
				CekejNaInterval(key,out pom, 2, 100, 5000 ,200);//nakonec jsou dve hodnoty 0V a 3.3V jelikož D20 se střídají tak se někdy podaří naměřit 0V až patrně tato funkce je efektivnejsi
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("PWR4_U_BAT_TP39_MAX", pom.ToString(), 2);
				
				//-Min. Proudový odběr z modulu PWR4 v režimu SLEEP při napájení z BAT Parameter: PWR4_IVST_BAT_ZAT_MOD_MIN- [c61]//
				//Měří se napětí na TP151 - 3.3V na IB1.PWR4
				key="PWR4_IVST_BAT_ZAT_MOD_MIN";
				// Only BIN12 is set again here, adding the load for the loaded-current reading.
				// BIN9 stays on from above, so the 3.6 V battery is still connected.
				BINNastav(BIN12,true,INDUL);//odpojeni baterie od akumulatoru - spinac probouzi procesor rucne nejprve zapnout, počkat, vypnout a zapnout
				MNastav(MERVST.ST_500uA_5mA);
				wait.ms(1000);
				MCti(out pom);
				// Stored with 2 decimals, unlike the other current readings in this file, which
				// use 1.
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("PWR4_IVST_BAT_ZAT_MOD_MAX", pom.ToString(), 2);
				
				//-Min. Pokles napětí na PWR4.Q15A, PWR4.Q15B, PWR4.Q17 tj. na okruhu 3.3V3 pod zátěží BAT Parameter: U_Q15_Q17_MIN- [c72]//
				//Měří se napětí na L4 bílý šroubek - na IB1.PWR4
				key = "PWR4_U_Q15_Q17_MIN";
				MUXNastav(MUX0_3, MUX1_7, MUX2_7, MUX3_7, MUX4_2, MUX5_7, MUX6_7, MUX7_7);//MUX_DMUX:TP158(5),TP156(4),TP157(2),TP39(0)
				DMUXNastav(3, 0, 0, 0, 4, 0, 0, 0, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("PWR4_U_Q15_Q17_MAX", pom.ToString(), 2);
				
				//-Min. Pokles napětí na IB1.D11 Parameter: U_BAT_3V3_MIN- [o78]//
				key = "PWR4_U_D11_MIN";
				MUXNastav(MUX0_7, MUX1_7, MUX2_7, MUX3_7, MUX4_3, MUX5_7, MUX6_2, MUX7_7);//MUX_DMUX:TP158(5),TP156(4),TP157(2),TP39(0)
				DMUXNastav(0, 0, 0, 0,4, 0, 6, 0, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("PWR4_U_D11_MAX", pom.ToString(), 2);
				
				//-Min. Pokles napětí na PWR4.TP149 na modulu PWR4 pod zátěží BAT Parameter: U_BAT_ZAT_TP149_MIN- [o82]//
				//Měří se napětí na PWR4.TP149 3V8 pod zátěží na IB1.PWR4
				key = "PWR4_U_BAT_ZAT_TP149_MIN";
				MUXNastav(MUX0_7, MUX1_7, MUX2_7, MUX3_7, MUX4_7, MUX5_7, MUX6_3, MUX7_2);//MUX_DMUX:TP158(5),TP156(4),TP157(2),TP39(0)
				DMUXNastav(0, 0, 0, 0, 0, 0, 6, 2, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("PWR4_U_BAT_ZAT_TP149_MAX", pom.ToString(), 2);
				
				OdpojSignal();
			}
			private static void PWR4_PREP_2G_3V()
			{
				String key;
				/***************************************************/
				/*IB1.PWR4 Přepínání mezi 2/3G */
				/***************************************************/
				//-Min. U_TP159 při napájení pouze z BAT Parameter: U_TP159_ONLY_BAT_MIN- [c66]//
				//Měří se napětí na TP151 - 3.3V na IB1.PWR4
				key="PWR4_U_TP159_ONLY_BAT_MIN";
				OdpojSignal();
				VybijKondyVCC();
				ZNastav(2.9,3.6);
				BINNastav(BIN9,true,INDUL);
				MUXNastav(MUX0_7, MUX1_7, MUX2_7, MUX3_7, MUX4_3, MUX5_7, MUX6_2, MUX7_7); //MUX_DMUX:TP158(5),TP156(4),TP157(2),TP39(0)
				DMUXNastav(0, 0, 0, 0, 4, 0, 0, 0, INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				double pom;
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("PWR4_U_TP159_ONLY_BAT_MAX", pom.ToString(), 2);
				
				//-Min. U_TP159 při napájení z CVC a BAT Parameter: U_TP159_EXT_PWR_MIN- [c69]//
				//Měří se napětí na TP151 - 3.3V na IB1.PWR4
				key="PWR4_U_TP159_EXT_PWR_MIN";
				// BIN10 adds the external supply while the battery on BIN9 stays on, so this
				// reading is taken with both sources present.
				BINNastav(BIN10,true,INDUL);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("PWR4_U_TP159_EXT_PWR_MAX", pom.ToString(), 2);
				
				//Měří se napětí na TP151 - 2.5V na IB1.PWR4
				key="PWR4_U_TP159_ONLY_BAT2_MIN";
				// The first supply value is lowered from 2.9 to 2.5 while BIN9 and BIN10 stay on.
				// Only the supply level differs from the previous reading.
				ZNastav(2.5,3.6);
				MNastav(MERVST.ST_13mV_250mV);
				wait.ms(100);
				MCti(out pom);
				frm.Uloz_do_table(key, pom.ToString(), 2);
				frm.Uloz_do_table("PWR4_U_TP159_ONLY_BAT2_MAX", pom.ToString(), 2);
				OdpojSignal();
			}
		}
	}
}
