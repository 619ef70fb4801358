/*
 * Runs measurement sequences on the board through the tester's multiplexers, binary outputs, meter
 * and supply, and reads its CPU over Modbus. UP_MIN, IKL_VCC_CPU2_VZAL0V0_MIN and OTACKY each
 * start the same way: only the bus route is connected, BIN is set to 1, the source is set to 3.6
 * V, and the code waits one second. Each then switches MUX/DMUX routes, lets the signal settle,
 * averages a reading with CtiPrumer, scales it where needed and stores it with frm.Uloz_do_table.
 * Most readings are stored under both the _MIN and the _MAX name, so one value is checked against
 * both limits. These three routines end with OdpojSignal. TEST_CPU instead compares the serial
 * number and hardware version read from the regCPU registers.
 */
using System;
using System.Windows.Forms;
using Ciselniky;
using EEPROM;
using MODBUS;
using ModbusPPZ;

using Tester;






namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class elcor3_indexer_interface2
        {
            /// <summary>
            /// Measures the supply voltages, the LED output voltages and the LED on/off states in
            /// one pass. The steps share hardware state, so their order matters. jlink.InitCommands
            /// must run after the board is powered and before the pin writes in the LED steps. The
            /// LED2_ON_ON step relies on PD7 and PA3 having been set high in the LED1_ON_ON step.
            /// </summary>
            static void UP_MIN()
            {
                string parametr = "UP_MIN";
                // During power-up only the bus route (MUX5/DMUX5) is connected while BIN 1 and the
                // 3.6 V source start the board.
                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.OPEN, MUX3.OPEN, MUX4.OPEN, MUX5.BUS, MUX6.OPEN, MUX7.OPEN);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.OPEN, (ushort)DMUX3.OPEN, (ushort)DMUX4.OPEN, (ushort)DMUX5.bus, (ushort)DMUX6.OPEN, (ushort)DMUX7.OPEN);
                BINNastav(1); // spusti EDT
                MNastav(MERVST.FVrychlost, 0);
                ZNastav(3.6, 0);   //////nasimulovat baterky 3v6
                wait.ms(1000);  //cekej na init
                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.KLAV, MUX3.OPEN, MUX4.OPEN, MUX5.OPEN, MUX6.OPEN, MUX7.PLUS);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.plus, (ushort)DMUX3.OPEN, (ushort)DMUX4.OPEN, (ushort)DMUX5.OPEN, (ushort)DMUX6.OPEN, (ushort)DMUX7.plus);
                // 0x0801 + 0x0010 is 0x0811. It keeps bit 0x0001 from the power-up value and adds
                // 0x0800 and 0x0010.
                BINNastav(0x0801 + 0x0010); //  !!!!!!!!!!!!!!!!!!    add A1 & SPRAS
                wait.ms(2000);  //zjisteni napajeni
                // Runs after the 2 s supply wait so the probe reaches a powered target; every
                // jlink.SetValue call later in this method depends on it.
                jlink.InitCommands();
                wait.ms(1000);
                double hodnota;
                CtiPrumer(out hodnota, 100, 500);
                frm.Uloz_do_table(parametr, hodnota.ToString(), 2);
                // Replace swaps every MIN substring, so each parameter name here must contain MIN
                // only as its suffix for the MAX name to come out right; for example, UP_MIN
                // becomes UP_MAX.
                frm.Uloz_do_table(parametr.Replace("MIN", "MAX"), hodnota.ToString(), 2);
                parametr = "UP_ZATEZ_MIN";
                // Only MUX4 (f2Hz) and DMUX4 (plus) differ from the UP routing, so this is the
                // sole difference between the unloaded and the loaded supply reading.
                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.KLAV, MUX3.OPEN, MUX4.f2Hz, MUX5.OPEN, MUX6.OPEN, MUX7.PLUS);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.plus, (ushort)DMUX3.OPEN, (ushort)DMUX4.plus, (ushort)DMUX5.OPEN, (ushort)DMUX6.OPEN, (ushort)DMUX7.plus);
                MNastav(MERVST.FVrychlost, 0);
                wait.ms(500);  //zjisteni napajeni
                CtiPrumer(out hodnota, 100, 500);
                frm.Uloz_do_table(parametr, hodnota.ToString(), 2);
                frm.Uloz_do_table(parametr.Replace("MIN", "MAX"), hodnota.ToString(), 2);


                parametr = "LED1_OUT_MIN";
                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.KLAV, MUX3.OPEN, MUX4.OPEN, MUX5.OPEN, MUX6.OPEN, MUX7.PLUS);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.plus, (ushort)DMUX3.OPEN, (ushort)DMUX4.OPEN, (ushort)DMUX5.OPEN, (ushort)DMUX6.OPEN, (ushort)DMUX7.adc1);
                MNastav(MERVST.FVrychlost, 0);    //vse je zruseno (2921) a je zapnute jen napajeni
                wait.ms(500);
                CtiPrumer(out hodnota, 100, 500);
                // Scales the averaged reading by 3.2, so a reading of 1.5 is stored as 4.8.
                // LED2_OUT uses the same factor.
                hodnota *= 3.2;
                frm.Uloz_do_table(parametr, hodnota.ToString(), 2);
                frm.Uloz_do_table(parametr.Replace("MIN", "MAX"), hodnota.ToString(), 2);
                parametr = "LED2_OUT_MIN";
                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.KLAV, MUX3.OPEN, MUX4.OPEN, MUX5.OPEN, MUX6.OPEN, MUX7.PLUS);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.plus, (ushort)DMUX3.OPEN, (ushort)DMUX4.OPEN, (ushort)DMUX5.OPEN, (ushort)DMUX6.OPEN, (ushort)DMUX7.adc2);
                MNastav(MERVST.FVrychlost, 0);    //vse je zruseno (2921) a je zapnute jen napajeni
                wait.ms(500);
                CtiPrumer(out hodnota, 100, 500);
                hodnota *= 3.2;
                frm.Uloz_do_table(parametr, hodnota.ToString(), 2);
                frm.Uloz_do_table(parametr.Replace("MIN", "MAX"), hodnota.ToString(), 2);


                parametr = "LED1_ON_ON_MIN";
                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.KLAV, MUX3.OPEN, MUX4.OPEN, MUX5.OPEN, MUX6.OPEN, MUX7.PLUS);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.plus, (ushort)DMUX3.OPEN, (ushort)DMUX4.OPEN, (ushort)DMUX5.OPEN, (ushort)DMUX6.OPEN, (ushort)DMUX7.led1);
                MNastav(MERVST.FVrychlost, 0);
                // Drives PD7 and PA3 high through the probe. They stay high through the LED2_ON_ON
                // reading below, which sets no pins of its own.
                jlink.SetValue("PD", 7, true);
                jlink.SetValue("PA", 3, true);
                wait.ms(100);
                CtiPrumer(out hodnota, 100, 500);
                frm.Uloz_do_table(parametr, hodnota.ToString(), 2);
                frm.Uloz_do_table(parametr.Replace("MIN", "MAX"), hodnota.ToString(), 2);
                parametr = "LED2_ON_ON_MIN";
                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.KLAV, MUX3.OPEN, MUX4.OPEN, MUX5.OPEN, MUX6.OPEN, MUX7.PLUS);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.plus, (ushort)DMUX3.OPEN, (ushort)DMUX4.OPEN, (ushort)DMUX5.OPEN, (ushort)DMUX6.OPEN, (ushort)DMUX7.led2);
                MNastav(MERVST.FVrychlost, 0);
                wait.ms(100);
                CtiPrumer(out hodnota, 100, 500);
                frm.Uloz_do_table(parametr, hodnota.ToString(), 2);
                frm.Uloz_do_table(parametr.Replace("MIN", "MAX"), hodnota.ToString(), 2);

                parametr = "LED1_ON_OFF_MIN";
                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.KLAV, MUX3.OPEN, MUX4.OPEN, MUX5.OPEN, MUX6.OPEN, MUX7.PLUS);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.plus, (ushort)DMUX3.OPEN, (ushort)DMUX4.OPEN, (ushort)DMUX5.OPEN, (ushort)DMUX6.OPEN, (ushort)DMUX7.led1);
                MNastav(MERVST.FVrychlost, 0);
                // Both pins go low before the LED1 reading. The LED2 OFF reading that follows also
                // relies on them staying low.
                jlink.SetValue("PD", 7, false);    //proudove udaje v mA
                jlink.SetValue("PA", 3, false);    //proudove udaje v mA
                wait.ms(100);
                CtiPrumer(out hodnota, 100, 500);
                // Dividing by 100 turns a reading of 250 into 2.5. LED2_ON_OFF applies the same
                // divisor.
                hodnota /= 100;    //630K diferencialni
                frm.Uloz_do_table(parametr, hodnota.ToString(), 2);
                frm.Uloz_do_table(parametr.Replace("MIN", "MAX"), hodnota.ToString(), 2);
                parametr = "LED2_ON_OFF_MIN"; 
                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.KLAV, MUX3.OPEN, MUX4.OPEN, MUX5.OPEN, MUX6.OPEN, MUX7.PLUS);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.plus, (ushort)DMUX3.OPEN, (ushort)DMUX4.OPEN, (ushort)DMUX5.OPEN, (ushort)DMUX6.OPEN, (ushort)DMUX7.led2);
                MNastav(MERVST.FVrychlost, 0);
                wait.ms(100);
                CtiPrumer(out hodnota, 100, 500);
                hodnota /= 100;    //630K diferencialni
                frm.Uloz_do_table(parametr, hodnota.ToString(), 2);
                frm.Uloz_do_table(parametr.Replace("MIN", "MAX"), hodnota.ToString(), 2);

                // Releases the fixture after the last LED reading so that the next routine starts
                // from open routes and zero outputs.
                OdpojSignal();
            }
            /// <summary>
            /// Measures leakage readings at several VZAL levels, then the VZAL and CPU supply
            /// voltages. Each leakage reading follows one pattern: route to adc3 with MUX6 on GND,
            /// call CekejNaInterval, reroute to kalgnd and average. CtiPrumer overwrites the
            /// hodnota that CekejNaInterval returns, so only its waiting and switching effect
            /// matters. The second ZNastav argument, which the comments tie to VZAL, goes from 0 to
            /// 3 before the second block and then stays at 3 until the fourth block.
            /// </summary>
            static void IKL_VCC_CPU2_VZAL0V0_MIN()
            {
                string parametr = "IKL_VCC_CPU2_VZAL0V0_MIN";
                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.OPEN, MUX3.OPEN, MUX4.OPEN, MUX5.BUS, MUX6.OPEN, MUX7.OPEN);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.OPEN, (ushort)DMUX3.OPEN, (ushort)DMUX4.OPEN, (ushort)DMUX5.bus, (ushort)DMUX6.OPEN, (ushort)DMUX7.OPEN);
                BINNastav(1); // spusti EDT
                MNastav(MERVST.FVrychlost, 0);
                ZNastav(3.6, 0);   //////nasimulovat baterky 3v6
                wait.ms(1000);  //cekej na init

                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.OPEN, MUX3.KLAV, MUX4.OPEN, MUX5.OPEN, MUX6.GND, MUX7.OPEN);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.OPEN, (ushort)DMUX3.plus, (ushort)DMUX4.OPEN, (ushort)DMUX5.OPEN, (ushort)DMUX6.p2_3_5, (ushort)DMUX7.OPEN);
                // 0x10 + 0x02 + 0x01 is 0x13; the note ties bit 0x10 to VZAL behind RS485/2.
                BINNastav(0x10 + 0x02 + 0x01); //  !!!!!!!!!!!!!!!!!!    add A1 & SPRAS a +0x10 VZAL za RS485/2
                wait.ms(3000);  //cekej na init
                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.OPEN, MUX3.KLAV, MUX4.OPEN, MUX5.ALG, MUX6.GND, MUX7.OPEN);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.OPEN, (ushort)DMUX3.plus, (ushort)DMUX4.OPEN, (ushort)DMUX5.adc3, (ushort)DMUX6.p2_3_5, (ushort)DMUX7.OPEN);
                double hodnota;  //generovani prurazu
                CekejNaInterval(out hodnota, 0, 0.1, 100, 6000);
                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.OPEN, MUX3.KLAV, MUX4.OPEN, MUX5.ALG, MUX6.OPEN, MUX7.PLUS);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.OPEN, (ushort)DMUX3.plus, (ushort)DMUX4.OPEN, (ushort)DMUX5.adc3, (ushort)DMUX6.OPEN, (ushort)DMUX7.kalgnd);
                wait.ms(200);
                CtiPrumer(out hodnota, 100, 300);    //napeti zavady
                // Scales by -8e-06, so a reading of -12500 is stored as 0.1. Every leakage reading
                // in this method uses the same factor.
                hodnota *= -8e-06;
                frm.Uloz_do_table(parametr, hodnota.ToString(), 2);
                frm.Uloz_do_table(parametr.Replace("MIN", "MAX"), hodnota.ToString(), 2);

                parametr = "IKL_VCC_CPU2_VZAL3V0_MIN";
                ZNastav(3.6, 3);   //zvys VZAL
                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.OPEN, MUX3.KLAV, MUX4.OPEN, MUX5.OPEN, MUX6.GND, MUX7.OPEN);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.OPEN, (ushort)DMUX3.plus, (ushort)DMUX4.OPEN, (ushort)DMUX5.OPEN, (ushort)DMUX6.p2_3_5, (ushort)DMUX7.OPEN); // kontrola ADC7=5.00 napajeni RS485/2 musi byt okamzite
                wait.ms(1000);  //stabilizace VZAL
                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.OPEN, MUX3.KLAV, MUX4.OPEN, MUX5.ALG, MUX6.GND, MUX7.OPEN);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.OPEN, (ushort)DMUX3.plus, (ushort)DMUX4.OPEN, (ushort)DMUX5.adc3, (ushort)DMUX6.p2_3_5, (ushort)DMUX7.OPEN);
                CekejNaInterval(out hodnota, 0, 0.1, 100, 6000);  //generovani prurazu
                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.OPEN, MUX3.KLAV, MUX4.OPEN, MUX5.ALG, MUX6.OPEN, MUX7.PLUS);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.OPEN, (ushort)DMUX3.plus, (ushort)DMUX4.OPEN, (ushort)DMUX5.adc3, (ushort)DMUX6.OPEN, (ushort)DMUX7.kalgnd);
                wait.ms(200);
                CtiPrumer(out hodnota, 100, 300);
                hodnota *= -8e-06;    //mereni napeti zavady
                frm.Uloz_do_table(parametr, hodnota.ToString(), 2);
                frm.Uloz_do_table(parametr.Replace("MIN", "MAX"), hodnota.ToString(), 2);

                parametr = "IKL_VZAL_VCC_CPU2_3V6_MIN";
                // No rerouting happens here. The adc3/kalgnd routing from the previous step stays,
                // VZAL stays at 3, and only MNastav switches to UPV_IKL.
                MNastav(MERVST.UPV_IKL, 0);
                wait.ms(2000);  //stabilizace napajeni vzalovnika VZAL
                CtiPrumer(out hodnota, 100, 500);  //(ADC2)
                frm.Uloz_do_table(parametr, hodnota.ToString(), 2);
                frm.Uloz_do_table(parametr.Replace("MIN", "MAX"), hodnota.ToString(), 2);

                parametr = "IKL_VZAL_VCC_CPU2_2V5_MIN";
                // Steps the first ZNastav value down to 2.65 and then to 2.15, with the second
                // kept at 3. Each step is followed by a 2 s wait and a new average under the same
                // routing.
                ZNastav(2.65, 3);
                wait.ms(2000);  //stabilizace
                CtiPrumer(out hodnota, 100, 500);  //(ADC2)
                frm.Uloz_do_table(parametr, hodnota.ToString(), 2);
                frm.Uloz_do_table(parametr.Replace("MIN", "MAX"), hodnota.ToString(), 2);

                parametr = "IKL_VZAL_VCC_CPU2_2V3_MIN";
                ZNastav(2.15, 3);
                wait.ms(2000);  //stabilizace
                CtiPrumer(out hodnota, 100, 500);  //(ADC2)
                frm.Uloz_do_table(parametr, hodnota.ToString(), 2);
                frm.Uloz_do_table(parametr.Replace("MIN", "MAX"), hodnota.ToString(), 2);

                parametr = "IKL_VZAL_VCC_CPU2_0V0_MIN";
                ZNastav(3.3, 3);
                wait.ms(500);  //cekej na init

                // BIN goes 0x11, then 0x1D (0x10 + 0x0C + 0x01), then 0x1C below, which clears bit
                // 0x01 again. Per the notes, 0x11 stops the keyboard SPI, and from 0x1C on the
                // KLAV pin has no function.
                BINNastav(0x11); // hov. zastavit SPI - komunikaci s klavesnici
                wait.ms(100);  //cekej na init
                BINNastav(0x10 + 0x0c + 0x01); //  !!!!!!!!!!!!!!!!!!    add A1 & SPRAS a +0x10 VZAL za RS485/2
                // Changes both source values to 3.0 and 3.3 before the last leakage block.
                ZNastav(3.0, 3.3);
                MNastav(MERVST.FVrychlost, 0);
                wait.ms(500);

                BINNastav(0x1c);    //pin KLAV nadale bez funkce - klavesnice komunikuje
                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.OPEN, MUX3.KLAV, MUX4.OPEN, MUX5.OPEN, MUX6.GND, MUX7.OPEN); 
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.OPEN, (ushort)DMUX3.plus, (ushort)DMUX4.OPEN, (ushort)DMUX5.OPEN, (ushort)DMUX6.p2_3_5, (ushort)DMUX7.OPEN); // kontrola ADC7=5.00 napajeni RS485/2 musi byt okamzite
                wait.ms(1000);  //stabilizace VZAL a doznij generovany zkrat
                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.OPEN, MUX3.KLAV, MUX4.OPEN, MUX5.ALG, MUX6.GND, MUX7.OPEN);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.OPEN, (ushort)DMUX3.plus, (ushort)DMUX4.OPEN, (ushort)DMUX5.adc3, (ushort)DMUX6.p2_3_5, (ushort)DMUX7.OPEN);
                CekejNaInterval(out hodnota, 0, 0.1, 100, 6000);  //generovani prurazu
                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.OPEN, MUX3.KLAV, MUX4.OPEN, MUX5.ALG, MUX6.OPEN, MUX7.PLUS);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.OPEN, (ushort)DMUX3.plus, (ushort)DMUX4.OPEN, (ushort)DMUX5.adc3, (ushort)DMUX6.OPEN, (ushort)DMUX7.kalgnd);
                wait.ms(200);
                CtiPrumer(out hodnota, 100, 300);  //mereni napeti zavady
                hodnota *= -8e-06;
                frm.Uloz_do_table(parametr, hodnota.ToString(), 2);
                frm.Uloz_do_table(parametr.Replace("MIN", "MAX"), hodnota.ToString(), 2);

                parametr = "VZAL_VCC_MIN";
                // VZAL_VCC and VZAL_VCC_CPU2 differ only in which line goes to kalgnd: DMUX6 here,
                // and DMUX3 with MUX3 on plus in the next step. Neither average is scaled.
                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.KLAV, MUX3.OPEN, MUX4.OPEN, MUX5.OPEN, MUX6.GND, MUX7.OPEN);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.plus, (ushort)DMUX3.OPEN, (ushort)DMUX4.OPEN, (ushort)DMUX5.OPEN, (ushort)DMUX6.kalgnd, (ushort)DMUX7.OPEN);
                MNastav(MERVST.FVrychlost, 0);   //kruzit na VZAL
                wait.ms(500);
                CtiPrumer(out hodnota, 100, 500);    // PROUdOVÝ DELIC 20-----------------------------
                frm.Uloz_do_table(parametr, hodnota.ToString(), 2);
                frm.Uloz_do_table(parametr.Replace("MIN", "MAX"), hodnota.ToString(), 2);
                parametr = "VZAL_VCC_CPU2_MIN";
                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.KLAV, MUX3.plus, MUX4.OPEN, MUX5.OPEN, MUX6.OPEN, MUX7.OPEN);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.plus, (ushort)DMUX3.kalgnd, (ushort)DMUX4.OPEN, (ushort)DMUX5.OPEN, (ushort)DMUX6.OPEN, (ushort)DMUX7.OPEN);
                MNastav(MERVST.FVrychlost, 0);   //kruzit na CPU
                wait.ms(500);
                CtiPrumer(out hodnota, 100, 500);    // PROUdOVÝ DELIC 20-----------------------------
                frm.Uloz_do_table(parametr, hodnota.ToString(), 2);
                frm.Uloz_do_table(parametr.Replace("MIN", "MAX"), hodnota.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Drives pulses by toggling BIN bits, then reads back the Vc counter as OTACKY and
            /// judges the CPU status register as OTACKY_STATUS. Two register writes into the
            /// Tovarni section come first, so the readback follows them.
            /// </summary>
            static void OTACKY()
            {
                string parametr = "OTACKY";
                double hodnota;
                string otacky_stav = string.Empty;
                long otacky_value = 0;

                MUXNastav(MUX0.OPEN, MUX1.OPEN, MUX2.OPEN, MUX3.OPEN, MUX4.OPEN, MUX5.BUS, MUX6.OPEN, MUX7.OPEN);
                DMUXNastav((ushort)DMUX0.OPEN, (ushort)DMUX1.OPEN, (ushort)DMUX2.OPEN, (ushort)DMUX3.OPEN, (ushort)DMUX4.OPEN, (ushort)DMUX5.bus, (ushort)DMUX6.OPEN, (ushort)DMUX7.OPEN);
                BINNastav(1); // spusti EDT
                MNastav(MERVST.FVrychlost, 0);
                ZNastav(3.6, 0);   //////nasimulovat baterky 3v6
                wait.ms(1000);  //cekej na init
                MUXNastav(MUX0.GND, MUX1.GND, MUX2.OPEN, MUX3.OPEN, MUX4.OPEN, MUX5.OPEN, MUX6.OPEN, MUX7.OPEN);
                DMUXNastav((ushort)DMUX0.p7, (ushort)DMUX1.p7, (ushort)DMUX2.OPEN, (ushort)DMUX3.OPEN, (ushort)DMUX4.OPEN, (ushort)DMUX5.OPEN, (ushort)DMUX6.OPEN, (ushort)DMUX7.OPEN);
                BINNastav(0x01 + 0x10); //  !!!!!!!!!!!!!!!!!!    add A1 & SPRAS
                wait.ms(2000);  //cekej na init
                // Both writes pass 190, the same value as regCPU.heslo, and target the Vc and Vm
                // counter registers in the Tovarni section.
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 190, AdrModul, regCPU.stav_pocitadla_Vc, MODBUS.SECTION.Tovarni, 2); // povoleni rychle komunikace, enter tovarni mod
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 190, AdrModul, regCPU.stav_pocitadla_Vm, MODBUS.SECTION.Tovarni, 2); // povoleni rychle komunikace, enter tovarni mod
                wait.ms(500);
                // Starting from 0x11, 0x31 sets bit 0x20, 0x71 adds 0x40, 0x51 drops 0x20 and 0x11
                // drops 0x40, 100 ms apart. Each of the two bits rises and falls once, with the
                // 0x20 edge leading.
                BINNastav(0x31);
                wait.ms(100);
                BINNastav(0x71);
                wait.ms(100);
                BINNastav(0x51);
                wait.ms(100);
                BINNastav(0x11);
                wait.ms(1000);
                // Read after a 1 s settle; the value is stored unscaled.
                MODBUS.Modbus.CtiRegModbus(usbC0, out hodnota, AdrModul, regCPU.stav_pocitadla_Vc, 2);
                frm.Uloz_do_table(parametr, hodnota.ToString(), 2);

                // Polls the status register up to 15 times, 1 s apart, and stops at the first read
                // that is 0 once bit 0x2000 is masked off. If no read reaches 0, the last one is
                // used below.
                for (int pokus = 15; pokus > 0; pokus--)
                {
                    MODBUS.Modbus.CtiRegModbus(usbC0, out otacky_value, AdrModul, regCPU.status, 1, 2);
                    otacky_value &= ~0x2000L;
                    if (otacky_value.Equals(0x00))
                        break;
                    wait.ms(1000);
                }
                // Names each set bit among the low eight through the MODULY_STATUS enum; bits 0
                // and 2 give two enum names, each followed by "; ".
                for (int i = 0; i < 8; ++i)
                {
                    int j = 1 << i;

                    if (Convert.ToBoolean(otacky_value & j))
                        otacky_stav = otacky_stav + (ELCOR3MODULY.MODULY_STATUS)j + "; ";
                }
                // TrimEnd strips trailing ';' and ' ' characters. When no low bit is set the
                // number itself is used, so 0 gives "0" while a value with only higher bits set,
                // for example 0x100, gives "256".
                if (!string.IsNullOrEmpty(otacky_stav))
                    otacky_stav = otacky_stav.TrimEnd("; ".ToCharArray());
                else
                    otacky_stav = otacky_value.ToString();

                // Only a masked status of 0 yields OK. Any named bit or any leftover higher bit
                // yields ERR.
                frm.Uloz_do_table("OTACKY_STATUS", otacky_stav == "0" ? "OK" : "ERR");


                OdpojSignal();
            }
            #region CONST regELCOR3

            /// <summary>
            /// Expected low byte of the ver_hw register. TEST_CPU throws when the low byte differs
            /// from it.
            /// </summary>
            static byte verDPS = 0x00;
            static string cpuType = "EFM32LG230F256";
            /// <summary>
            /// Register addresses passed to the Modbus reads and writes in this class.
            /// </summary>
            struct regCPU
            {
                public const byte ver_sw = 1;              // Ro UST32 verze sw
                public const byte ver_hw = 0;              // Ro UST32 verze desky
                public const byte vyr_c = 2;               // Ro UST32 vyr.cislo
                public const ushort heslo = 190;
                public const byte status = 198;            // Ro UST32 samostatny status vyhodnocovany na test os. - bit, co se muze vyskytnout v kazde variante
                public const byte stav_pocitadla_Vm = 199; // Ro UST32 stav PULS_D1
                public const byte stav_pocitadla_Vc = 203; // Ro UST32 stav TIM3
            }




            #endregion
            /// <summary>
            /// Checks board identity after NastavKomunikaci. It reads two registers at vyr_c and
            /// requires them to equal the serial number in frm.txtVyrC, then requires the low byte
            /// of ver_hw to equal verDPS. It throws on either mismatch and records OK only when
            /// both checks pass.
            /// </summary>
            static void TEST_CPU()
            {
                string parametr = "TEST_CPU";

                NastavKomunikaci();
                long hodnota;
                MODBUS.Modbus.CtiRegModbus(usbC0, out hodnota, AdrModul, regCPU.vyr_c, 2, 2);
                // Convert.ToInt64 throws on text that is not a number. The message pads the read
                // value to ten digits, so 12345 appears as 0000012345.
                if (!hodnota.Equals(Convert.ToInt64(frm.txtVyrC.Text)))
                    throw new Exception("VYR_C DPS(" + hodnota.ToString("0000000000") + ")");

                MODBUS.Modbus.CtiRegModbus(usbC0, out hodnota, AdrModul, regCPU.ver_hw, 1, 2);
                if ((hodnota & 0xFF) != verDPS)
                    throw new Exception("ver_hw != " + verDPS);

                frm.Uloz_do_table(parametr, "OK");
            }
        }

    }
}
