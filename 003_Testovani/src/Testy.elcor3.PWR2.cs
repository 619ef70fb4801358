/*
 * Drives the tester fixture through a fixed sequence of power-supply, GSM-supply and logic-level
 * measurements on the device and stores each reading in the result table. Every routine follows
 * the same pattern: route the signal with MUXNastav and DMUXNastav, set the meter mode with
 * MNastav, the supplies with ZNastav and the fixture operation word with BINNastav, wait for
 * settling, then read with MCti or the averaging CtiPrumer. Settings persist between steps, so a
 * step that omits one of these calls measures with whatever the previous step left, and the step
 * order inside each routine matters. Each routine ends by calling OdpojSignal.
 */
using System;
using FTD2XX_NET;
using KeyManager;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class elcor3_PWR2
        {
            #region PWR2
            //konstanty
            static byte EEPROM_I2C_address = 0xA2;
            static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;

            /// <summary>
            /// Operace přípravku PPZ319 (BINNastav, celé slovo): ZAP_GSM = 96 a VCC_GSM = 80 jako u U_ZAP_GSM_ON/U_VCC_GSM_ON,
            /// PPZ_disle = 0x70 (oba GSM signály, jako při zápisu EEPROM); PPZ_disle_BAT a OPERACE_PS_ON přidávají volné bity 0x100 a 0x200.
            /// </summary>
            static class KONT_OPERACE
            {
                /// <summary>
                /// In decimal PPZ_disle is 112 and PPZ_disle_BAT is 368. EXT_PWR_LOG0 switches from
                /// the first to the second to get its LOG1 reading.
                /// </summary>
                public const int EVC_ON = 96, GSM_ON = 80, PPZ_disle = 0x70, PPZ_disle_BAT = 0x170;
            }
            /// <summary>
            /// Evaluates to 0x240 (576): the base word 64 used before power-on in several routines,
            /// with bit 0x200 set on top.
            /// </summary>
            const int OPERACE_PS_ON = 64 | 0x200;

            /// <summary>
            /// Runs ten measurement pairs in one pass. Each reading is written to both its _MIN and
            /// _MAX row, so both rows of a pair carry the same value.
            /// </summary>
            static void PS_IKLID_BAT_MIN() //a PS_IKLID_BAT_MAX
            {
                String parametr = "PS_IKLID_BAT_MIN";

                MUXNastav(MUX0.EXT_PWR_OFF, MUX1.NO_SIGNAL, MUX2.NO_SIGNAL, MUX3.EXT_PWR_OFF, MUX4.NO_SIGNAL, MUX5.NO_SIGNAL, MUX6.NO_SIGNAL, MUX7.NO_SIGNAL);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.LINK_ON, 0);
                ZNastav(3, 4.2);
                // The base word is applied and allowed to settle for a second before OPERACE_PS_ON
                // adds bit 0x200. Reversing this would apply both bits in one step with no settled
                // base state.
                BINNastav(64);
                wait.ms(1000);                  //cekani na ustaleni
                BINNastav(OPERACE_PS_ON);       //za predpokladu ze je napajan pristroj nezapina se PS a tudiz neni nutna komunikace eEEPROM
                MCtiWait(5000);        //cekani na odezvu od TP18
                double temp;
                CtiPrumer(out temp, 100, 500);       //nejakou dobu muze trvat nez baterie bude vybita,
                frm.Uloz_do_table(parametr, temp.ToString() ,2);

                frm.Uloz_do_table("PS_IKLID_BAT_MAX", temp.ToString(), 2);

                parametr = "PS_IKLID_PS_MIN"; //a PS_IKLID_PS_MAX
                // Only the meter mode changes here. Routing, supplies and the operation word stay
                // as set for the battery-current step, so this reading is taken under the same
                // conditions with the link inverted.
                MNastav(MERVST.LINK_INVERT, 0);
                wait.ms(100);
                CtiPrumer(out temp, 100, 300);
                frm.Uloz_do_table(parametr, temp.ToString(),2);
                frm.Uloz_do_table("PS_IKLID_PS_MAX", temp.ToString(), 2);

                parametr = "PS_U_TP14_MIN"; //a PS_U_TP14_MAX
                MUXNastav(MUX0.MNAP, MUX1.NO_SIGNAL, MUX2.NO_SIGNAL, MUX3.EXT_PWR_OFF, MUX4.NO_SIGNAL, MUX5.NO_SIGNAL, MUX6.BAT_ON, MUX7.NO_SIGNAL);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.LINE_OK, 0);
                wait.ms(100);
                MCti(out temp);
                frm.Uloz_do_table(parametr, temp.ToString(),2);
                frm.Uloz_do_table("PS_U_TP14_MAX", temp.ToString(), 2);

                parametr = "PS_U_TP53_MIN"; //a PS_U_TP53_MAX
                // MNastav is not called, so the meter stays in LINE_OK from the TP14 step.
                MUXNastav(MUX0.EXT_PWR_OFF, MUX1.NO_SIGNAL, MUX2.MUX3, MUX3.EXT_PWR_OFF, MUX4.NO_SIGNAL, MUX5.NO_SIGNAL, MUX6.BAT_ON, MUX7.NO_SIGNAL);
                DMUXNastav(0, 0, 7, 0, 0, 0, 0, 0);
                wait.ms(100);
                MCti(out temp);
                frm.Uloz_do_table(parametr, temp.ToString(),2);
                frm.Uloz_do_table("PS_U_TP53_MAX", temp.ToString(),2);

                parametr = "PS_IKLID_BAT_ZAT_MIN"; //a PS_IKLID_BAT_ZAT_MAX
                MUXNastav(MUX0.EXT_PWR_OFF, MUX1.NO_SIGNAL, MUX2.NO_SIGNAL, MUX3.EXT_PWR_OFF, MUX4.NO_SIGNAL, MUX5.NO_SIGNAL, MUX6.NO_SIGNAL, MUX7.NO_SIGNAL);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                // Sets the MRAZENI pin for the loaded measurements. This routine does not clear it
                // again, so every later step here runs with it set.
                BINNastav(BINPIN.MRAZENI, true);
                MNastav(MERVST.LINK_ON, 0);
                wait.ms(100);
                CtiPrumer(out temp, 100, 300);
                frm.Uloz_do_table(parametr, temp.ToString(),2);
                frm.Uloz_do_table("PS_IKLID_BAT_ZAT_MAX", temp.ToString(),2);


                parametr = "PS_I_PS_ZAT_MIN"; //a PS_I_PS_ZAT_MAX
                MNastav(MERVST.LINK_INVERT, 0);
                wait.ms(100);
                CtiPrumer(out temp, 100, 300);        
                double pusobeniZdrojeRef = temp;   //potreba pro dalsi vypocet PS_R_TRANZ
                frm.Uloz_do_table(parametr, temp.ToString(),2);        
                frm.Uloz_do_table("PS_I_PS_ZAT_MAX", temp.ToString(),2);


                parametr = "PS_U_T1D5_MIN"; //a PS_U_T1D5_MAX
                MUXNastav(MUX0.MNAP, MUX1.NO_SIGNAL, MUX2.BAT_ON, MUX3.EXT_PWR_OFF, MUX4.NO_SIGNAL, MUX5.NO_SIGNAL, MUX6.NO_SIGNAL, MUX7.VCC_GSM);
                DMUXNastav(6, 0, 0, 0, 0, 0, 0, 3);
                MNastav(MERVST.LINE_OK, 0);
                wait.ms(100);
                MCti(out temp);
                frm.Uloz_do_table(parametr, temp.ToString(),2);
                frm.Uloz_do_table("PS_U_T1D5_MAX", temp.ToString(),2);


                parametr = "PS_R_TRANZ_MIN"; //a PS_R_TRANZ_MAX
                MUXNastav(MUX0.TRANZ_R, MUX1.NO_SIGNAL, MUX2.MS_AP2_REG, MUX3.EXT_PWR_OFF, MUX4.NO_SIGNAL, MUX5.NO_SIGNAL, MUX6.NO_SIGNAL, MUX7.VCC_GSM);
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 3);
                MNastav(MERVST.LINK_OFF, 0);
                wait.ms(100);
                MCti(out temp);
                // The transistor value is the voltage read here divided by the averaged current
                // kept from PS_I_PS_ZAT, e.g. 0.6 / 0.2 = 3. The same quotient goes to both rows.
                // Because the operands are double, a zero current gives Infinity or NaN instead of
                // an exception.
                frm.Uloz_do_table(parametr, (temp / pusobeniZdrojeRef).ToString(),2);
                frm.Uloz_do_table("PS_R_TRANZ_MAX", (temp / pusobeniZdrojeRef).ToString(),2);


                parametr = "PS_U_TP20_MIN"; //a PS_U_TP20_MAX
                MUXNastav(MUX0.EXT_PWR_OFF, MUX1.NO_SIGNAL, MUX2.NO_SIGNAL, MUX3.EXT_PWR_OFF, MUX4.SYSTEM_ON, MUX5.NO_SIGNAL, MUX6.BAT_ON, MUX7.VCC_GSM);
                DMUXNastav(2, 0, 0, 0, 7, 0, 0, 3);
                MNastav(MERVST.LINE_OK, 0);
                // The supply is lowered from 4.2 to 3.6 for this step, and the new level stays in
                // force for the TP43 reading too.
                ZNastav(3, 3.6);
                wait.ms(100);
                MCti(out temp);
                frm.Uloz_do_table(parametr, temp.ToString(),2);
                frm.Uloz_do_table("PS_U_TP20_MAX", temp.ToString(),2);


                parametr = "PS_U_TP43_MIN"; //a PS_U_TP43_MAX
                // DMUXNastav is not called, so the demultiplexer keeps the TP20 setting (first,
                // fifth and eighth values 2, 7 and 3) while only the multiplexer routing changes.
                MUXNastav(MUX0.MNAP, MUX1.NO_SIGNAL, MUX2.NO_SIGNAL, MUX3.EXT_PWR_OFF, MUX4.NO_SIGNAL, MUX5.NO_SIGNAL, MUX6.BAT_ON, MUX7.VCC_GSM);
                wait.ms(100);
                MCti(out temp);
                frm.Uloz_do_table(parametr, temp.ToString(),2);
                frm.Uloz_do_table("PS_U_TP43_MAX", temp.ToString(),2);

                OdpojSignal();
            }

            /// <summary>
            /// Measures the current drawn with operation word EVC_ON (96) and ZNastav(3.3, 0). One
            /// averaged reading, taken after a one-second settle, fills both the MIN and MAX rows.
            /// </summary>
            static void EVC_IKLID_ZAP_GSM_MIN() //a EVC_IKLID_ZAP_GSM_MAX
            {
                String parametr = "EVC_IKLID_ZAP_GSM_MIN";

                MUXNastav(MUX0.NO_SIGNAL, MUX1.NO_SIGNAL, MUX2.NO_SIGNAL, MUX3.NO_SIGNAL, MUX4.NO_SIGNAL, MUX5.NO_SIGNAL, MUX6.NO_SIGNAL, MUX7.NO_SIGNAL);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(KONT_OPERACE.EVC_ON);
                MNastav(MERVST.LINK_ON, 0);
                ZNastav(3.3, 0);
                wait.ms(1000);                  //cekani na ustaleni
                double temp;
                CtiPrumer(out temp, 100, 300);
                frm.Uloz_do_table(parametr, temp.ToString(),2);
                frm.Uloz_do_table("EVC_IKLID_ZAP_GSM_MAX", temp.ToString(),2);

                OdpojSignal();
            }

            /// <summary>
            /// Same setup as EVC_IKLID_ZAP_GSM_MIN but with GSM_ON (80), a shorter 300 ms settle
            /// and a single MCti reading instead of an average.
            /// </summary>
            static void EVC_IKLID_VCC_GSM_MIN() //a EVC_IKLID_VCC_GSM_MAX
            {
                String parametr = "EVC_IKLID_VCC_GSM_MIN";
                
                MUXNastav(MUX0.NO_SIGNAL, MUX1.NO_SIGNAL, MUX2.NO_SIGNAL, MUX3.NO_SIGNAL, MUX4.NO_SIGNAL, MUX5.NO_SIGNAL, MUX6.NO_SIGNAL, MUX7.NO_SIGNAL);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(KONT_OPERACE.GSM_ON);
                MNastav(MERVST.LINK_ON, 0);
                ZNastav(3.3, 0);
                wait.ms(300);                  //cekani na ustaleni
                double temp;
                MCti(out temp);
                frm.Uloz_do_table(parametr, temp.ToString(),2);
                frm.Uloz_do_table("EVC_IKLID_VCC_GSM_MAX", temp.ToString(),2);

                OdpojSignal();
            }

            /// <summary>
            /// Measures two outputs, each at rest and when driven. The base word 64 gives the LOG0
            /// reading; then 80 (the GSM_ON value) or 96 (the EVC_ON value) gives the ON reading,
            /// which is stored to both ON_MIN and ON_MAX.
            /// </summary>
            static void U_VCC_GSM_ON_LOG0() //a U_ZAP_GSM_ON_LOG0
            {
                String parametr = "U_VCC_GSM_ON_LOG0";
                MUXNastav(MUX0.EXT_PWR_OFF, MUX1.PS_PI_EXT, MUX2.NO_SIGNAL, MUX3.EXT_PWR_OFF, MUX4.NO_SIGNAL, MUX5.NO_SIGNAL, MUX6.BAT_ON, MUX7.NO_SIGNAL);
                DMUXNastav(0, 3, 0, 0, 0, 0, 0, 0);

                ZNastav(3, 0);
                BINNastav(64);
                MNastav(MERVST.LINE_OK, 0);
                wait.ms(200);
                double temp;
                MCti(out temp);
                frm.Uloz_do_table(parametr, temp.ToString(),2);

                parametr = "U_VCC_GSM_ON_MIN";
                BINNastav(80);
                wait.ms(200);
                MCti(out temp);
                frm.Uloz_do_table(parametr, temp.ToString(),2);
                frm.Uloz_do_table("U_VCC_GSM_ON_MAX", temp.ToString(),2);                


                parametr = "U_ZAP_GSM_ON_LOG0";
                MUXNastav(MUX0.EXT_PWR_OFF, MUX1.PS_PI_EXT, MUX2.NO_SIGNAL, MUX3.EXT_PWR_OFF, MUX4.NO_SIGNAL, MUX5.NO_SIGNAL, MUX6.BAT_ON, MUX7.NO_SIGNAL);
                // Routing is the same as for the VCC step except that the second demultiplexer
                // value changes from 3 to 1.
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0);

                // The word is reset to 64 so the LOG0 reading is taken before 96 is applied.
                // Without this, the word 80 from the previous step would still be active.
                BINNastav(64);
                MNastav(MERVST.LINE_OK, 0);
                wait.ms(200);
                MCti(out temp);
                frm.Uloz_do_table(parametr, temp.ToString(),2);

                parametr = "U_ZAP_GSM_ON_MIN";
                BINNastav(96);
                wait.ms(200);
                MCti(out temp);
                frm.Uloz_do_table(parametr, temp.ToString(),2);
                frm.Uloz_do_table("U_ZAP_GSM_ON_MAX", temp.ToString(),2);    
                
                OdpojSignal();
            }

            /// <summary>
            /// Takes the LOG0 reading after 64, then PPZ_disle (112) and a one-second wait. It then
            /// switches to PPZ_disle_BAT (368) and reads again after 1.5 s for LOG1.
            /// </summary>
            static void EXT_PWR_LOG0()   //a EXT_PWR_LOG1
            {
                String parametr = "EXT_PWR_LOG0";
                MUXNastav(MUX0.EXT_PWR_OFF, MUX1.NO_SIGNAL, MUX2.NO_SIGNAL, MUX3.EXT_PWR_ON, MUX4.NO_SIGNAL, MUX5.NO_SIGNAL, MUX6.BAT_ON, MUX7.NO_SIGNAL);
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);
                ZNastav(4, 5);
                BINNastav(64);
                MNastav(MERVST.LINE_OK, 0);
                wait.ms(200);
                BINNastav(KONT_OPERACE.PPZ_disle);
                wait.ms(1000);
                double temp;
                MCti(out temp);
                frm.Uloz_do_table(parametr, temp.ToString(),2);

                parametr = "EXT_PWR_LOG1";
                BINNastav(KONT_OPERACE.PPZ_disle_BAT);
                wait.ms(1500);                      //moment kdy se vypne napajeni vnitrni PWR CPU a pak se prepne prepinac napajeni na BAT
                MCti(out temp);
                frm.Uloz_do_table(parametr, temp.ToString(),2);

                OdpojSignal();
            }

            /// <summary>
            /// Reads a chain of logic levels under one operation word: after 64 and PPZ_disle are
            /// applied once, each following step only reroutes the multiplexers and reads. Steps
            /// that skip DMUXNastav inherit the previous demultiplexer setting. For example,
            /// LOGOUT_LOG1 keeps the sixth value 4 and SLEEP_LOG1 keeps 6.
            /// </summary>
            static void LOGOUT_LOG0()    //a LOGOUT_LOG1
            {
                String parametr = "LOGOUT_LOG0";
                MUXNastav(MUX0.EXT_PWR_OFF, MUX1.NO_SIGNAL, MUX2.NO_SIGNAL, MUX3.EXT_PWR_OFF, MUX4.NO_SIGNAL, MUX5.MUX4, MUX6.BAT_ON, MUX7.SYSTEM_ON);   //RiZ/ZAT vystupuje z AP2 (MUX7), proto je potreba nechat vystup s MUX7.SYSTEM_ON, aby se vizualizoval logicky stav z APT
                DMUXNastav(0, 0, 0, 0, 0, 4, 0, 0);
                ZNastav(3, 0);
                BINNastav(64);
                MNastav(MERVST.LINE_OK, 0);
                wait.ms(200);
                BINNastav(KONT_OPERACE.PPZ_disle);
                wait.ms(1000);
                double temp;
                MCti(out temp);
                frm.Uloz_do_table(parametr, temp.ToString(),2);

                parametr = "LOGOUT_LOG1";
                MUXNastav(MUX0.EXT_PWR_OFF, MUX1.NO_SIGNAL, MUX2.NO_SIGNAL, MUX3.EXT_PWR_OFF, MUX4.NO_SIGNAL, MUX5.MUX4, MUX6.BAT_ON, MUX7.VCC_GSM);   //RiZ/ZAT vystupuje z AP2 (MUX7), proto se neda kontrolovat
                wait.ms(100);
                MCti(out temp);
                frm.Uloz_do_table(parametr, temp.ToString(),2);

                parametr = "SLEEP_LOG0";
                MUXNastav(MUX0.EXT_PWR_OFF, MUX1.PS_PI_EXT, MUX2.NO_SIGNAL, MUX3.EXT_PWR_OFF, MUX4.NO_SIGNAL, MUX5.DO_SLEEP, MUX6.BAT_ON, MUX7.NO_SIGNAL);
                DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0);
                wait.ms(100);
                MCti(out temp);
                frm.Uloz_do_table(parametr, temp.ToString(),2);

                parametr = "SLEEP_LOG1";
                MUXNastav(MUX0.EXT_PWR_OFF, MUX1.PS_PI_EXT, MUX2.NO_SIGNAL, MUX3.EXT_PWR_OFF, MUX4.NO_SIGNAL, MUX5.DO_SLEEP_IN, MUX6.BAT_ON, MUX7.NO_SIGNAL);
                wait.ms(100);
                MCti(out temp);
                frm.Uloz_do_table(parametr, temp.ToString(),2);

                parametr = "ZAP_GSM_LOG1";
                MUXNastav(MUX0.EXT_PWR_OFF, MUX1.PS_PI_EXT, MUX2.NO_SIGNAL, MUX3.EXT_PWR_OFF, MUX4.NO_SIGNAL, MUX5.NO_SIGNAL, MUX6.BAT_ON, MUX7.NO_SIGNAL);
                DMUXNastav(0, 7, 0, 0, 0, 0, 0, 0);
                wait.ms(100);
                MCti(out temp);
                frm.Uloz_do_table(parametr, temp.ToString(),2);

                parametr = "VCC_GSM_LOG1";
                MUXNastav(MUX0.EXT_PWR_OFF, MUX1.NO_SIGNAL, MUX2.NO_SIGNAL, MUX3.EXT_PWR_OFF, MUX4.NO_SIGNAL, MUX5.MUX4, MUX6.BAT_ON, MUX7.NO_SIGNAL);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(100);
                MCti(out temp);
                frm.Uloz_do_table(parametr, temp.ToString(),2);

                parametr = "I_BAT_ALL_ON_MIN";
                MUXNastav(MUX0.EXT_PWR_OFF, MUX1.NO_SIGNAL, MUX2.NO_SIGNAL, MUX3.EXT_PWR_OFF, MUX4.NO_SIGNAL, MUX5.NO_SIGNAL, MUX6.NO_SIGNAL, MUX7.NO_SIGNAL);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(100);
                BINNastav(KONT_OPERACE.PPZ_disle);
                // The last step switches the meter from LINE_OK to LINK_ON and reads the current
                // once, storing it in both rows.
                MNastav(MERVST.LINK_ON, 0);
                wait.ms(100);
                MCti(out temp);
                frm.Uloz_do_table(parametr, temp.ToString(),2);
                frm.Uloz_do_table("I_BAT_ALL_ON_MAX", temp.ToString(),2);

                OdpojSignal();
            }




            /// <summary>
            /// Checks the GSM serial lines by routing the test signals and running TestKomunikace
            /// on usbC1 with 50 as the last argument. A true result is stored as OK and false as
            /// ERR. The TXD check keeps the same multiplexer routing and operation word and only
            /// changes the fifth and sixth demultiplexer values from 6 and 1 to 4 and 3.
            /// </summary>
            static void TEST_RXD_GSM() //a TEST_TXD_GSM
            {
                String parametr = "TEST_RXD_GSM";
                byte[] Data = new byte[] { 0x00, 0x00, 0xF8, 0x03, 0x00, 0x00, 0x00, 0x01 };
                MUXNastav(MUX0.EXT_PWR_OFF, MUX1.NO_SIGNAL, MUX2.NO_SIGNAL, MUX3.EXT_PWR_OFF, MUX4.TXD_TEST, MUX5.RXD_TEST, MUX6.NO_SIGNAL, MUX7.NO_SIGNAL);
                DMUXNastav(0, 0, 0, 0, 6, 1, 0, 0);
                ZNastav(3, 0);
                BINNastav(64);
                wait.ms(200);
                BINNastav(KONT_OPERACE.PPZ_disle);
                wait.ms(1000);
                frm.Uloz_do_table(parametr, TestKomunikace(usbC1, usbC1, 50) ? "OK" : "ERR");
                parametr = "TEST_TXD_GSM";

                MUXNastav(MUX0.EXT_PWR_OFF, MUX1.NO_SIGNAL, MUX2.NO_SIGNAL, MUX3.EXT_PWR_OFF, MUX4.TXD_TEST, MUX5.RXD_TEST, MUX6.NO_SIGNAL, MUX7.NO_SIGNAL);
                DMUXNastav(0, 0, 0, 0, 4, 3, 0, 0);
                wait.ms(500);
                frm.Uloz_do_table(parametr, TestKomunikace(usbC1, usbC1, 50) ? "OK" : "ERR");

                OdpojSignal();
            }
            #endregion
        }
	}
}
