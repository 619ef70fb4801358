/*
 * Drives a test fixture through fixed sequences of switch settings and records each reading in the
 * result table held by frm. Each step applies ZNastav, MUXNastav, DMUXNastav and BINNastav,
 * sometimes MNastav, then waits and reads a value through MCti, CtiPrumer, tester.TCti or
 * TestKomunikace. The value is stored with frm.Uloz_do_table, usually once under a _MIN name and
 * once under a _MAX name. Settings persist from step to step, so a later step that sets only some
 * of them depends on the steps before it. The order of steps inside each method therefore matters.
 * Every method except UTP28_ON_MIN ends with OdpojSignal.
 */
using GenDB;
using System;
using System.Data;
using System.Linq;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_d_vstupu
        {
            const int d0 = 0;
            const int d1 = 1;
            const int d2 = 2;
            const int d3 = 3;
            const int d4 = 4;
            const int d5 = 5;
            const int d6 = 6;
            const int d7 = 7;

            /// <summary>
            /// b0 to b15 are single-bit masks, where bN equals 1 shifted left by N, and sums of
            /// them form the word passed to BINNastav; for example b1 + b7 = 2 + 128 = 130 (0x82).
            /// Because the masks are added and not ORed, a mask listed twice would carry into the
            /// next bit instead of staying set.
            /// </summary>
            const int b0 = 1;
            const int b1 = 2;
            const int b2 = 4;
            const int b3 = 8;
            const int b4 = 16;
            const int b5 = 32;
            const int b6 = 64;
            const int b7 = 128;
            const int b8 = 256;
            const int b9 = 512;
            const int b10 = 1024;
            const int b11 = 2048;
            const int b12 = 4096;
            const int b13 = 8192;
            const int b14 = 16384;
            const int b15 = 32768;

            /// <summary>
            /// Reads six states in a fixed order: ON then OFF for UTP28, UTP29 and UTP39. ON states
            /// wait 500 ms and OFF states wait 100 ms before the reading. This method does not call
            /// OdpojSignal, so the last configuration is still applied when it returns.
            /// </summary>
            private static void UTP28_ON_MIN()
            {
                string par = "UTP28_ON_MIN";
                double tmp = 0.0;
                Testy.ZNastav(kalibU0, 0.0);
                Testy.MUXNastav(MUX0.U5, MUX1.U5, MUX2.U5, MUX3.U1, MUX4.U5, MUX5.U5, MUX6.U2, MUX7.U5);
                Testy.DMUXNastav(d0, d0, d0, d0, d0, d0, d2, d0);
                // 0x0002 is b1 alone.
                Testy.BINNastav(0x0002);
                // The measurement mode is set only here, and every later MCti in this method
                // relies on it.
                Testy.MNastav(MERVST.MERVST1);
                Testy.wait.ms(500);
                Testy.MCti(out tmp);
                // The first pair is stored with 2 as the third argument; every later pair in this
                // method uses 3.
                frm.Uloz_do_table(par, tmp.ToString(), 2);
                frm.Uloz_do_table("UTP28_ON_MAX", tmp.ToString(), 2);

                par = "UTP28_OFF_MIN";
                Testy.MUXNastav(MUX0.U0, MUX1.U5, MUX2.U5, MUX3.U1, MUX4.U5, MUX5.U5, MUX6.U2, MUX7.U5);
                Testy.DMUXNastav(d2, d0, d0, d0, d0, d0, d2, d0);
                // b1 + b7 = 130.
                Testy.BINNastav(b1 + b7);
                Testy.wait.ms(100);
                Testy.MCti(out tmp);
                frm.Uloz_do_table(par, tmp.ToString(), 3);
                frm.Uloz_do_table("UTP28_OFF_MAX", tmp.ToString(), 3);

                par = "UTP29_ON_MIN";
                Testy.MUXNastav(MUX0.U5, MUX1.U5, MUX2.U5, MUX3.U1, MUX4.U5, MUX5.U5, MUX6.U2, MUX7.U5);
                Testy.DMUXNastav(d0, d0, d0, d1, d0, d0, d2, d0);
                Testy.BINNastav(0x0002);
                Testy.wait.ms(500);
                Testy.MCti(out tmp);
                frm.Uloz_do_table(par, tmp.ToString(), 3);
                frm.Uloz_do_table("UTP29_ON_MAX", tmp.ToString(), 3);

                par = "UTP29_OFF_MIN";
                // Only BIN changes here, to b0 + b1 + b8 = 259. MUX and DMUX keep the values set
                // for UTP29_ON, so this reading is valid only if that block ran first.
                Testy.BINNastav(b0 + b1 + b8);
                Testy.wait.ms(100);
                Testy.MCti(out tmp);
                frm.Uloz_do_table(par, tmp.ToString(), 3);
                frm.Uloz_do_table("UTP29_OFF_MAX", tmp.ToString(), 3);

                par = "UTP39_ON_MIN";
                // MUX is left as set for UTP29; only the fourth DMUX argument moves from d1 to d2.
                Testy.DMUXNastav(d0, d0, d0, d2, d0, d0, d2, d0);
                Testy.BINNastav(b0 + b1);
                Testy.wait.ms(500);
                Testy.MCti(out tmp);
                frm.Uloz_do_table(par, tmp.ToString(), 3);
                frm.Uloz_do_table("UTP39_ON_MAX", tmp.ToString(), 3);

                par = "UTP39_OFF_MIN";
                // b1 + b9 = 514, with DMUX kept from the UTP39_ON block.
                Testy.BINNastav(b1 + b9);
                Testy.wait.ms(100);
                Testy.MCti(out tmp);
                frm.Uloz_do_table(par, tmp.ToString(), 3);
                frm.Uloz_do_table("UTP39_OFF_MAX", tmp.ToString(), 3);
            }

            /// <summary>
            /// Takes eight readings in two halves with the same shape: UTP19 and UTP60 use d6 as
            /// the last DMUX argument, then UTP18 and UTP61 use d7. In each half MUX7 is stepped
            /// U0, U1, U0 for 100 ms each, and the OFF readings are then taken with MUX7 at U0. The
            /// ON readings are taken with MUX7 at U1.
            /// </summary>
            private static void UTP19_OFF_MIN()
            {
                string par = "UTP19_OFF_MIN";
                double tmp = 0.0;

                // ZNastav gets the fixed values 3.3 and 5.0 here instead of kalibU0; 0x0006 = b1 +
                // b2.
                Testy.ZNastav(3.3, 5.0);
                Testy.BINNastav(0x0006);
                Testy.MUXNastav(MUX0.U5, MUX1.U5, MUX2.U5, MUX3.U1, MUX4.U5, MUX5.U5, MUX6.U2, MUX7.U0);
                Testy.DMUXNastav(d0, d0, d0, d3, d0, d0, d0, d6);

                Testy.wait.ms(100);


                Testy.MUXNastav(MUX0.U5, MUX1.U5, MUX2.U5, MUX3.U1, MUX4.U5, MUX5.U5, MUX6.U2, MUX7.U1);
                Testy.DMUXNastav(d0, d0, d0, d3, d0, d0, d0, d6);
                Testy.wait.ms(100);

                Testy.MUXNastav(MUX0.U5, MUX1.U5, MUX2.U5, MUX3.U1, MUX4.U5, MUX5.U5, MUX6.U2, MUX7.U0);
                Testy.MNastav(MERVST.MERVST1);
                Testy.wait.ms(500);
                Testy.MCti(out tmp);
                frm.Uloz_do_table(par, tmp.ToString(), 2);
                frm.Uloz_do_table("UTP19_OFF_MAX", tmp.ToString(), 2);

                par = "UTP60_OFF_MIN";
                // The UTP60 readings move the active selection from MUX3.U1 and the fourth DMUX
                // argument to MUX4.U3 and the fifth DMUX argument d6; MUX7 stays at U0 for OFF.
                Testy.MUXNastav(MUX0.U5, MUX1.U5, MUX2.U5, MUX3.U5, MUX4.U3, MUX5.U5, MUX6.U2, MUX7.U0);
                Testy.DMUXNastav(d0, d0, d0, d0, d6, d0, d0, d6);
                Testy.wait.ms(500);
                Testy.MCti(out tmp);
                frm.Uloz_do_table(par, tmp.ToString(), 2);
                frm.Uloz_do_table("UTP60_OFF_MAX", tmp.ToString(), 2);

                par = "UTP19_ON_MIN";
                Testy.MUXNastav(MUX0.U5, MUX1.U5, MUX2.U5, MUX3.U1, MUX4.U5, MUX5.U5, MUX6.U2, MUX7.U1);
                Testy.DMUXNastav(d0, d0, d0, d3, d0, d0, d0, d6);
                Testy.wait.ms(500);
                Testy.MCti(out tmp);
                frm.Uloz_do_table(par, tmp.ToString(), 2);
                frm.Uloz_do_table("UTP19_ON_MAX", tmp.ToString(), 2);

                par = "UTP60_ON_MIN";
                Testy.MUXNastav(MUX0.U5, MUX1.U5, MUX2.U5, MUX3.U5, MUX4.U3, MUX5.U5, MUX6.U2, MUX7.U1);
                Testy.DMUXNastav(d0, d0, d0, d0, d6, d0, d0, d6);
                Testy.wait.ms(500);
                Testy.MCti(out tmp);
                frm.Uloz_do_table(par, tmp.ToString(), 2);
                frm.Uloz_do_table("UTP60_ON_MAX", tmp.ToString(), 2);


                par = "UTP18_OFF_MIN";
                // The second half reapplies Z and BIN, so it does not depend on their state at the
                // end of the first half; the fourth DMUX argument is d4 and the last is d7.
                Testy.ZNastav(3.3, 5.0);
                Testy.BINNastav(0x0006);
                Testy.MUXNastav(MUX0.U5, MUX1.U5, MUX2.U5, MUX3.U1, MUX4.U5, MUX5.U5, MUX6.U2, MUX7.U0);
                Testy.DMUXNastav(d0, d0, d0, d4, d0, d0, 0, d7);

                Testy.wait.ms(100);


                Testy.MUXNastav(MUX0.U5, MUX1.U5, MUX2.U5, MUX3.U1, MUX4.U5, MUX5.U5, MUX6.U2, MUX7.U1);
                Testy.wait.ms(100);

                Testy.MUXNastav(MUX0.U5, MUX1.U5, MUX2.U5, MUX3.U1, MUX4.U5, MUX5.U5, MUX6.U2, MUX7.U0);
                Testy.MNastav(MERVST.MERVST1);
                Testy.wait.ms(500);
                Testy.MCti(out tmp);
                frm.Uloz_do_table(par, tmp.ToString(), 2);
                frm.Uloz_do_table("UTP18_OFF_MAX", tmp.ToString(), 2);

                par = "UTP61_OFF_MIN";
                // MUX5.U3 with the sixth DMUX argument d6 plays the role that MUX4.U3 and the
                // fifth argument played for UTP60.
                Testy.MUXNastav(MUX0.U5, MUX1.U5, MUX2.U5, MUX3.U5, MUX4.U5, MUX5.U3, MUX6.U2, MUX7.U0);
                Testy.DMUXNastav(d0, d0, d0, d0, d0, d6, d0, d7);
                Testy.wait.ms(500);
                Testy.MCti(out tmp);
                frm.Uloz_do_table(par, tmp.ToString(), 2);
                frm.Uloz_do_table("UTP61_OFF_MAX", tmp.ToString(), 2);

                par = "UTP18_ON_MIN";

                Testy.MUXNastav(MUX0.U5, MUX1.U5, MUX2.U5, MUX3.U1, MUX4.U5, MUX5.U5, MUX6.U2, MUX7.U1);
                Testy.DMUXNastav(d0, d0, d0, d4, d0, d0, d0, d7);
                Testy.wait.ms(500);
                Testy.MCti(out tmp);
                frm.Uloz_do_table(par, tmp.ToString(), 2);
                frm.Uloz_do_table("UTP18_ON_MAX", tmp.ToString(), 2);

                par = "UTP61_ON_MIN";
                Testy.MUXNastav(MUX0.U5, MUX1.U5, MUX2.U5, MUX3.U5, MUX4.U5, MUX5.U3, MUX6.U2, MUX7.U1);
                Testy.DMUXNastav(d0, d0, d0, d0, d0, d6, d0, d7);
                Testy.wait.ms(500);
                Testy.MCti(out tmp);
                frm.Uloz_do_table(par, tmp.ToString(), 2);
                frm.Uloz_do_table("UTP61_ON_MAX", tmp.ToString(), 2);
                // Releases the signal configuration after the last reading.
                OdpojSignal();
            }

            /// <summary>
            /// Takes two tester readings. For each one the tester is started with TStart(true) and
            /// checked with ChybaTester, one byte is written to a USB channel, and TCti is read 100
            /// ms later. T_U11 writes through usbC1; T_U9 writes through usbC0 with different Z,
            /// MUX, DMUX and BIN settings.
            /// </summary>
            private static void T_U11_MIN()
            {
                string par = "T_U11_MIN";
                // The same one-byte buffer is used for both writes, and its length comes from
                // sendData.Length.
                byte[] sendData = new byte[] { 0x55 };
                double H_MIN =0.0;

                

                // Both channels are opened at 38400 baud with DTR cleared; the other communication
                // methods open them again with their own settings.
                usbC0.Open_Desc("PPZ148C0", 38400);
                usbC1.Open_Desc("PPZ148C1", 38400);

                usbC0.SetDtr(false);
                usbC1.SetDtr(false);

                ZNastav(kalibU0, 0.0);
                MUXNastav(MUX0.U5, MUX1.U5, MUX2.U5, MUX3.U6, MUX4.U6, MUX5.U5, MUX6.U5, MUX7.U5);
                DMUXNastav(d0, d0, d0, d5, d2, d0, d0, d0);
                // b10 + b1 + b0 = 1024 + 2 + 1 = 1027.
                BINNastav(b10 + b1 + b0);
                
                // The tester is started and checked before the byte is written and read only after
                // the 100 ms wait, so the write always falls between start and read.
                tester.TStart(true);
                ChybaTester();
                usbC1.WriteBuf(sendData, sendData.Length);
                
                wait.ms(100);
                H_MIN = tester.TCti();
                frm.Uloz_do_table(par, H_MIN.ToString(), 3);
                frm.Uloz_do_table("T_U11_MAX", H_MIN.ToString(), 3);
               

                par = "T_U9_MIN";
                ZNastav(kalibU0, kalibU1);
                MUXNastav(MUX0.U6, MUX1.U5, MUX2.U5, MUX3.U6, MUX4.U5, MUX5.U5, MUX6.U5, MUX7.U5);
                DMUXNastav(d0, d0, d0, d5, d0, d0, d0, d0);
                // b11 + b3 + b1 + b0 = 2048 + 8 + 2 + 1 = 2059.
                BINNastav(b11 + b3 + b1 + b0);
                tester.TStart(true);
                ChybaTester();
                usbC0.WriteBuf(sendData, sendData.Length);
                wait.ms(100);
                H_MIN = tester.TCti();
                frm.Uloz_do_table(par, H_MIN.ToString(), 3);
                frm.Uloz_do_table("T_U9_MAX", H_MIN.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Runs four communication checks, each stored as "OK" or "ERR" from TestKomunikace
            /// with 50 as its third argument. The order of the port arguments varies: usbC0 then
            /// usbC1 for the first two checks, usbC1 twice for TP43, and usbC1 then usbC0 for TP11.
            /// </summary>
            private static void KOM_RS485_TTL_TP2()
            {
                string par = "KOM_RS485_TTL_TP2";

                usbC0.Open_Desc("PPZ148C0", 38400);
                usbC1.Open_Desc("PPZ148C1", 38400);

                // usbC0 gets DTR set to true here, while T_U11_MIN and KOM_TTL_TP42 clear DTR on
                // both channels.
                usbC0.SetDtr(true);
                usbC1.SetDtr(false);

                ZNastav(kalibU0, 0.0);
                MUXNastav(MUX0.U4, MUX1.U6, MUX2.U5, MUX3.U5, MUX4.U6, MUX5.U1, MUX6.U5, MUX7.U5);
                DMUXNastav(d1, d1, d0, d0, d2, d2, d0, d0);
                // b0 + b1 + b4 = 19. The next step drops b4 and changes the sixth DMUX argument
                // from d2 to d3.
                BINNastav(b0 + b1 + b4);
                wait.ms(100);
                frm.Uloz_do_table( par, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                par = "KOM_RS485_TTL";
                ZNastav(kalibU0, 0.0);
                MUXNastav(MUX0.U4, MUX1.U6, MUX2.U5, MUX3.U5, MUX4.U6, MUX5.U1, MUX6.U5, MUX7.U5);
                DMUXNastav(d1, d1, d0, d0, d2, d3, d0, d0);
                BINNastav(b0 + b1);
                wait.ms(100);
                frm.Uloz_do_table( par, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                par = "KOM_TTL_TP43";
                // Only the sixth DMUX argument changes, to d7, and there is no wait. Z, MUX and
                // BIN carry over from KOM_RS485_TTL, and the same channel is passed twice.
                DMUXNastav(d1, d1, d0, d0, d2, d7, d0, d0);
                frm.Uloz_do_table( par, TestKomunikace(usbC1, usbC1, 50) ? "OK" : "ERR");

                par = "KOM_TTL_TP11";
                ZNastav(kalibU0, 0.0);
                // MUX5 returns from U1 to U5, and the port order is reversed compared with the
                // first two checks.
                MUXNastav(MUX0.U4, MUX1.U6, MUX2.U5, MUX3.U5, MUX4.U6, MUX5.U5, MUX6.U5, MUX7.U5);
                DMUXNastav(d1, d1, d0, d0, d2, d3, d0, d0);
                BINNastav(b0 + b1);
                wait.ms(100);
                frm.Uloz_do_table( par, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");
                OdpojSignal();
            }

            /// <summary>
            /// A single check with both channels at 38400 baud and DTR cleared, passing usbC1 as
            /// both ports.
            /// </summary>
            private static void KOM_TTL_TP42()
            {
                string par = "KOM_TTL_TP42";
                usbC0.Open_Desc("PPZ148C0", 38400);
                usbC1.Open_Desc("PPZ148C1", 38400);

                usbC0.SetDtr(false);
                usbC1.SetDtr(false);

                ZNastav(kalibU0, 0.0);
                MUXNastav(MUX0.U5, MUX1.U5, MUX2.U5, MUX3.U5, MUX4.U6, MUX5.U1, MUX6.U5, MUX7.U5);
                DMUXNastav(d0, d0, d0, d0, d4, d3, d0, d0);
                BINNastav(b0 + b1);
                wait.ms(100);
                frm.Uloz_do_table( par, TestKomunikace(usbC1, usbC1, 50) ? "OK" : "ERR");
                OdpojSignal();
            }

            /// <summary>
            /// Runs six checks at 115200 baud. Every step sets DTR on both channels explicitly, so
            /// the true DTR on usbC1 during TP6 and TP30 does not carry into the next step. The
            /// steps after the first change only MUX and DMUX and call TestKomunikace without a
            /// wait.
            /// </summary>
            private static void COM1_TP51()
            {
                string par = "COM1_TP51";
                usbC0.Open_Desc("PPZ148C0", 115200);
                usbC1.Open_Desc("PPZ148C1", 115200);

                usbC0.SetDtr(false);
                usbC1.SetDtr(false);

                // Z uses both calibration values, and BIN b0 + b1 + b3 = 11 stays in force for all
                // six steps.
                ZNastav(kalibU0, kalibU1);
                MUXNastav(MUX0.U6, MUX1.U5, MUX2.U5, MUX3.U5, MUX4.U5, MUX5.U1, MUX6.U5, MUX7.U5);
                DMUXNastav(d0, d0, d0, d0, d0, d5, d0, d0);
                BINNastav(b0 + b1 + b3);
                wait.ms(100);
                frm.Uloz_do_table( par, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                par = "COM1_TP6";
                usbC0.SetDtr(false);
                usbC1.SetDtr(true);

                MUXNastav(MUX0.U6, MUX1.U5, MUX2.U5, MUX3.U5, MUX4.U1, MUX5.U2, MUX6.U5, MUX7.U5);
                // All DMUX arguments are d0 for TP6, as they are for TP30.
                DMUXNastav(d0, d0, d0, d0, d0, d0, d0, d0);
                frm.Uloz_do_table(par, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                par = "COM1_TP9";
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);

                MUXNastav(MUX0.U7, MUX1.U5, MUX2.U5, MUX3.U5, MUX4.U1, MUX5.U5, MUX6.U5, MUX7.U5);
                DMUXNastav(d0, d0, d0, d0, d1, d0, d0, d0);
                frm.Uloz_do_table( par, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                par = "COM1_TP52";
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);

                MUXNastav(MUX0.U5, MUX1.U5, MUX2.U5, MUX3.U5, MUX4.U2, MUX5.U1, MUX6.U5, MUX7.U5);
                DMUXNastav(d0, d0, d0, d0, d3, d1, d0, d0);
                // usbC1 is passed as both ports for TP52.
                frm.Uloz_do_table( par, TestKomunikace(usbC1, usbC1, 50) ? "OK" : "ERR");

                par = "COM1_TP30";
                usbC0.SetDtr(false);
                usbC1.SetDtr(true);
                MUXNastav(MUX0.U5, MUX1.U7, MUX2.U5, MUX3.U5, MUX4.U1, MUX5.U2, MUX6.U5, MUX7.U5);
                DMUXNastav(d0, d0, d0, d0, d0, d0, d0, d0);
                // TP30 and TP30_1 reverse the port order to usbC1 then usbC0.
                frm.Uloz_do_table(par, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");

                par = "COM1_TP30_1";
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);

                MUXNastav(MUX0.U5, MUX1.U6, MUX2.U5, MUX3.U5, MUX4.U6, MUX5.U5, MUX6.U5, MUX7.U5);
                DMUXNastav(d0, d0, d0, d0, d3, d0, d0, d0);
                frm.Uloz_do_table( par, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");

                OdpojSignal();
            }

            /// <summary>
            /// Reads D3 ON, D3 OFF, D4 ON and D4 OFF, each after 100 ms. The ON steps use BIN b1 +
            /// b2 = 6 and MUX7.U1; the OFF steps use MUX7.U5.
            /// </summary>
            private static void UTP62_D3_ON_MIN()
            {
                string par = "UTP62_D3_ON_MIN";
                double tmp = 0.0;

                Testy.ZNastav(kalibU0, kalibU1);
                Testy.MUXNastav(MUX0.U3, MUX1.U1, MUX2.U0, MUX3.U5, MUX4.U5, MUX5.U5, MUX6.U2, MUX7.U1);
                Testy.DMUXNastav(d6, d0, d7, d0, d0, d0, d4, d7);
                Testy.BINNastav(b1 + b2);
                // MNastav is reapplied for each ON step; the OFF steps rely on the mode already
                // set.
                Testy.MNastav(MERVST.MERVST1);
                Testy.wait.ms(100);
                Testy.MCti(out tmp);
                frm.Uloz_do_table(par, tmp.ToString(), 3);
                frm.Uloz_do_table("UTP62_D3_ON_MAX", tmp.ToString(), 3);


                par = "UTP62_D3_OFF_MIN";
                Testy.MUXNastav(MUX0.U3, MUX1.U5, MUX2.U5, MUX3.U5, MUX4.U5, MUX5.U5, MUX6.U2, MUX7.U5);
                Testy.DMUXNastav(d6, d3, d0, d0, d0, d0, d6, d0);
                // D3 OFF clears BIN to 0.
                Testy.BINNastav(0);
                Testy.wait.ms(100);
                Testy.MCti(out tmp);
                frm.Uloz_do_table(par, tmp.ToString(), 3);
                frm.Uloz_do_table("UTP62_D3_OFF_MAX", tmp.ToString(), 3);

                par = "UTP62_D4_ON_MIN";
                Testy.MUXNastav(MUX0.U3, MUX1.U0, MUX2.U5, MUX3.U5, MUX4.U5, MUX5.U5, MUX6.U2, MUX7.U1);
                Testy.DMUXNastav(d6, d3, d0, d0, d0, d0, d4, d6);
                // BIN is set back to 6, and the D4 OFF step does not change it, so D4 OFF is
                // measured with BIN 6 while D3 OFF was measured with BIN 0.
                Testy.BINNastav(b1 + b2);
                Testy.MNastav(MERVST.MERVST1);
                Testy.wait.ms(100);
                Testy.MCti(out tmp);
                frm.Uloz_do_table(par, tmp.ToString(), 3);
                frm.Uloz_do_table("UTP62_D4_ON_MAX", tmp.ToString(), 3);

                par = "UTP62_D4_OFF_MIN";
                Testy.MUXNastav(MUX0.U3, MUX1.U5, MUX2.U5, MUX3.U5, MUX4.U5, MUX5.U5, MUX6.U2, MUX7.U5);
                Testy.DMUXNastav(d6, d0, d0, d4, d0, d0, d6, d0);
                Testy.wait.ms(100);
                Testy.MCti(out tmp);
                frm.Uloz_do_table(par, tmp.ToString(), 3);
                frm.Uloz_do_table("UTP62_D4_OFF_MAX", tmp.ToString(), 3);

                OdpojSignal();
            }
          
            /// <summary>
            /// Measures the three inputs listed in vstupy. For each input it reads limits from the
            /// grid, alternates two switch states, reads the tester, and retries while the reading
            /// is outside the limits. The last reading is then stored under both _MIN and _MAX.
            /// Tuple fields are: name prefix, BIN word for the second state (Item2), BIN word for
            /// the first state (Item3), first DMUX argument for the first state (Item4), and first
            /// DMUX argument for the second state (Item5).
            /// </summary>
            private static void DI12_NF()
            {
                // For DI12 the first state is BIN 131 (b7 + b1 + b0) with d0, and the second state
                // is BIN 3 (b0 + b1) with d2. The three entries differ only in the extra bit b7,
                // b8 or b9 and in the second-state DMUX value.
                Tuple<string, int, int, int, int>[] vstupy ={
            new Tuple<string,int, int, int, int>("DI12_NF",3, b7 + b1 + b0,d0, d2),
            new Tuple<string,int, int, int, int>("DI22_NF",3, b8 + b0 + b1, d0, d3),
            new Tuple<string,int, int, int, int>("DI32_NF",3, b9 + b1 + b0, d0, d4)
                };

                // cekej is the time in milliseconds each state is held, counting the time spent
                // switching.
                long cekej = 100;
                DateTime start;
                double tt;

                // MUX, Z and the starting BIN are set once before the loop; inside the loop only
                // BIN and the first DMUX argument change.
                MUXNastav(MUX0.U1, MUX1.U5, MUX2.U5, MUX3.U6, MUX4.U5, MUX5.U5, MUX6.U5, MUX7.U5);
                DMUXNastav(d0, d0, d0, d7, d0, d0, d0, d0);

                ZNastav(kalibU0, 0);
                BINNastav(0);

                uint ms;
                foreach (var vstup in vstupy)
                {
                    // The limits are the HODNOTA values of the rows named prefix + "_MIN" and
                    // prefix + "_MAX" in the grid's DataTable.
                    DataTable dmin = ((DataTable)frm.grid.DataSource);
                    DataRow rmin = GenDB.DB.FindDataRowDlePARAMETRU(dmin, vstup.Item1 + "_MIN");
                    DataRow rmax = GenDB.DB.FindDataRowDlePARAMETRU(dmin, vstup.Item1 + "_MAX");



                    // Limits are divided by 1000 before comparison with tt; for example stored
                    // values 2500 and 3000 become 2.5 and 3.0.
                    double max = Convert.ToDouble(rmax["HODNOTA"]) / 1000.0;
                    double min = Convert.ToDouble(rmin["HODNOTA"]) / 1000.0;

                    // The loop runs at most five passes. opakuj is only decremented when a reading
                    // is out of range; it is tested at 4, 3, 2, 1 and then 0, where 0 > 0 ends the
                    // loop even if the reading is still out of range.
                    int opakuj = 4;
                    do
                    {
                        // opakuj is still 4 on the first pass, so the message appears only on
                        // repeated passes.
                        if (opakuj != 4)
                            MonitorPrint("\r\nOpakujem " + vstup.Item1 + "\r\n");
                        // The first state is applied before TStart(false), so the tester starts
                        // with the input already in that state.
                        BINNastav((ushort)vstup.Item3);
                        DMUXNastav((ushort)vstup.Item4, d0, d0, d7, d0, d0, d0, d0);
                        tester.TStart(false);
                        ChybaTester();

                        // Each iteration holds the first state and then the second state for cekej
                        // ms each, giving three full cycles before the reading.
                        for (int k = 0; k < 3; k++) //cekam na ustalenie testeru
                        {
                            start = DateTime.Now;
                            BINNastav((ushort)vstup.Item3);
                            DMUXNastav((ushort)vstup.Item4, d0, d0, d7, d0, d0, d0, d0);
                            // Elapsed switching time comes from the Ticks difference, rounded by
                            // Convert.ToUInt32. Math.Min keeps the wait from going negative: 12 ms
                            // of switching leaves an 88 ms wait, while 130 ms of switching leaves
                            // 0.
                            ms = Convert.ToUInt32((TimeSpan.FromTicks(DateTime.Now.Ticks) - TimeSpan.FromTicks(start.Ticks)).TotalMilliseconds);
                            wait.ms(cekej - Math.Min(cekej, ms));

                            start = DateTime.Now;
                            BINNastav((ushort)vstup.Item2);
                            DMUXNastav((ushort)vstup.Item5, d0, d0, d7, d0, d0, d0, d0);
                            ms = Convert.ToUInt32((TimeSpan.FromTicks(DateTime.Now.Ticks) - TimeSpan.FromTicks(start.Ticks)).TotalMilliseconds);
                            wait.ms(cekej - Math.Min(cekej, ms));
                        }

                        // The tester reading is halved before the range check, and ChybaTester
                        // runs after the read.
                        tt = tester.TCti() / (2.0);
                        ChybaTester();
                    } while ((tt < min || tt > max) && (opakuj--) > 0);

                    // The last tt is stored whether or not it fell inside the limits.
                    frm.Uloz_do_table(vstup.Item1 + "_MIN", tt.ToString(), 3);
                    frm.Uloz_do_table(vstup.Item1 + "_MAX", tt.ToString(), 3);
                }
                OdpojSignal();
            }

            /// <summary>
            /// Takes two readings with CtiPrumer(out tmp, 100, 500) in place of MCti. UTP59_1 uses
            /// BIN b0 and the seventh DMUX argument d0 after 300 ms. UTP59_0 uses BIN 0 and d6
            /// after 500 ms.
            /// </summary>
            private static void UTP59_1()
            {
                string par = "UTP59_1_MIN";
                Testy.ZNastav(kalibU0, 0.0);
                Testy.MUXNastav(MUX0.U3, MUX1.U5, MUX2.U5, MUX3.U5, MUX4.U5, MUX5.U5, MUX6.U2, MUX7.U5);
                Testy.DMUXNastav(d5, d0, d0, d0, d0, d0, d0, d0);
                Testy.BINNastav(b0);
                Testy.MNastav(MERVST.MERVST1);
                Testy.wait.ms(300);
                double tmp;
               
                Testy.CtiPrumer(out tmp, 100, 500);
                frm.Uloz_do_table(par, tmp.ToString(), 3);
                frm.Uloz_do_table("UTP59_1_MAX", tmp.ToString(), 3);

                par = "UTP59_0_MIN";
                Testy.DMUXNastav(d5, d0, d0, d0, d0, d0, d6, d0);
                Testy.BINNastav(0);
                Testy.MNastav(MERVST.MERVST1);
                Testy.wait.ms(500);

                Testy.CtiPrumer(out tmp, 100, 500);
                frm.Uloz_do_table(par, tmp.ToString(), 3);
                frm.Uloz_do_table("UTP59_0_MAX", tmp.ToString(), 3);
                OdpojSignal();
            }
        }
    }
}
