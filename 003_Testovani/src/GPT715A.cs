/*
 * Drives an instrument over a USB link with ASCII text commands. The nested classes only hold
 * command strings: the plain forms have no terminator and get a value and newline appended by
 * NastavKontroluj or Nastav, while the Q forms already end in a query mark and newline for direct
 * use with WRCommand. WCommand only writes, WRCommand writes and reads one reply, and the
 * set-and-read helpers build on both with a 200 ms pause between them. Test runs a whole sequence:
 * start, poll the state, read the measurement, then stop on every exit path.
 */
using System;
using System.Text;
using WAIT_MS_US;
using Usb;
using Myarray;

namespace Testovani
{
    static class GPT715A
    {
        /// <summary>
        /// Shared delay helper used for every pause in this class; each pause blocks the calling
        /// thread.
        /// </summary>
        private static WAIT_MS_US.Wait wait = new WAIT_MS_US.Wait();
        #region deklarace

        public static string GROup = ":GROup";
        public static string GROupQ = ":GROup?\n";

        public static class UTILity
        {
            public static string FREQuency = ":UTILity:FREQuency";
            public static string FREQuencyQ = ":UTILity:FREQuency?\n";

            public class ARC
            {
                public static string CURRent = ":UTILity:ARC:CURRent";
                public static string CURRentQ = ":UTILity:ARC:CURRent?\n";

                public static string MODe = ":UTILity:ARC:MODe";
                public static string MODeQ = ":UTILity:ARC:MODe?\n";
            }

            public class TEST
            {
                public static string MODe = ":UTILity:TEST:MODe";
                public static string MODeQ = ":UTILity:TEST:MODe?\n";
            }

            public class IRTest
            {
                public static string MODe = ":UTILity:IRTest:MODe";
                public static string MODeQ = ":UTILity:IRTest:MODe?\n";
            }

            public class GBZero
            {
                public static string STATe = ":UTILity:GBZero:STATe";
                public static string TEST = ":UTILity:GBZero:TEST";
            }
		}

        /// <summary>
        /// Numeric codes matched against the first comma-separated field of the MEASure? reply in
        /// Test; Empty is only the starting value before a reply is parsed.
        /// </summary>
        public enum MEAS_STATUS
		{
			Empty=0,
			OK=10,
			Fail=20,
			Interloc=21,
			LowVoltage=22,
			HiVoltage=23,
			ARC=24,
			Stop=30,
			HightVoltage=32,
            HeatsinkIsTooHot=33,
            MesOverLimitMax = 25,
            MesBelowLimitMin = 26
        }

		public static string STEP = ":STEP";
		public static string STEPQ = ":STEP?\n";

		public static class ACContinue
		{
			public static string VOLTage = ":ACContinue:VOLTage";
			public static string VOLTageQ = ":ACContinue:VOLTage?\n";

			public static string CMINimum = ":ACContinue:CMINimum";
			public static string CMINimumQ = ":ACContinue:CMINimum?\n";

			public static string CMAXimum = ":ACContinue:CMAXimum";
			public static string CMAXimumQ = ":ACContinue:CMAXimum?\n";

			public static string RTIMe= ":ACContinue:RTIMe";
			public static string RTIMeQ = ":ACContinue:RTIMe?\n";
        }

		public static class DCContinue
		{
			public static string VOLTage = ":DCContinue:VOLTage";
			public static string VOLTageQ = ":DCContinue:VOLTage?\n";

			public static string CMINimum = ":DCContinue:CMINimum";
			public static string CMINimumQ = ":DCContinue:CMINimum?\n";

			public static string CMAXimum = ":DCContinue:CMAXimum";
			public static string CMAXimumQ = ":DCContinue:CMAXimum?\n";

			public static string RTIMe = ":DCContinue:RTIMe";
			public static string RTIMeQ = ":DCContinue:RTIMe?\n";
		}

		public static class ACWStanding
		{
			public static string VOLTage = ":ACWStanding:VOLTage";
			public static string VOLTageQ = ":ACWStanding:VOLTage?\n";

			public static string CMINimum = ":ACWStanding:CMINimum";
			public static string CMINimumQ = ":ACWStanding:CMINimum?\n";

			public static string CMAXimum = ":ACWStanding:CMAXimum";
			public static string CMAXimumQ = ":ACWStanding:CMAXimum?\n";

			public static string RTIMe = ":ACWStanding:RTIMe";
			public static string RTIMeQ = ":ACWStanding:RTIMe?\n";

			public static string TTIMe = ":ACWStanding:TTIMe";
			public static string TTIMeQ = ":ACWStanding:TTIMe?\n";
		}


		public static class DCWStanding
		{
			public static string VOLTage = ":DCWStanding:VOLTage";
			public static string VOLTageQ = ":DCWStanding:VOLTage?\n";

			public static string CMINimum = ":DCWStanding:CMINimum";
			public static string CMINimumQ = ":DCWStanding:CMINimum?\n";

			public static string CMAXimum = ":DCWStanding:CMAXimum";
			public static string CMAXimumQ = ":DCWStanding:CMAXimum?\n";

			public static string RTIMe = ":DCWStanding:RTIMe";
			public static string RTIMeQ = ":DCWStanding:RTIMe?\n";

			public static string TTIMe = ":DCWStanding:TTIMe";
			public static string TTIMeQ = ":DCWStanding:TTIMe?\n";
		}


		public static class IRESistance
		{
			public static string VOLTage = ":IRESistance:VOLTage";
			public static string VOLTageQ = ":IRESistance:VOLTage?\n";

			public static string RMINimum = ":IRESistance:RMINimum";
			public static string RMINimumQ = ":IRESistance:RMINimum?\n";

			public static string RMAXimum = ":IRESistance:RMAXimum";
			public static string RMAXimumQ = ":IRESistance:RMAXimum?\n";

			public static string TTIMe = ":IRESistance:TTIMe";
			public static string TTIMeQ = ":IRESistance:TTIMe?\n";
		}


		public static class GBONd
		{
			public static string CURRent = ":GBONd:CURRent";
			public static string CURRentQ = ":GBONd:CURRent?\n";

			public static string RMINimum = ":GBONd:RMINimum";
			public static string RMINimumQ = ":GBONd:RMINimum?\n";

			public static string RMAXimum = ":GBONd:RMAXimum";
			public static string RMAXimumQ = ":GBONd:RMAXimum?\n";

			public static string TTIMe = ":GBONd:TTIMe";
			public static string TTIMeQ = ":GBONd:TTIMe?\n";
		}


		public static class CONTinuity
		{
			public static string RMINimum = ":GBONd:RMINimum";
			public static string RMINimumQ = ":GBONd:RMINimum?\n";

			public static string RMAXimum = ":GBONd:RMAXimum";
			public static string CMAXimumQ = ":GBONd:RMAXimum?\n";

			public static string TTIMe = ":GBONd:TTIMe";
			public static string TTIMeQ = ":GBONd:TTIMe?\n";
		}

		public static string MEASure = ":MEASure";
		public static string MEASureQ = ":MEASure?\n";

		public static class STATus
		{

			public static string PRESet = ":STATus:PRESet";

			public class OPERation
			{
				public static string CONDitionQ = ":STATus:OPERation:CONDition?\n";

				public static string ENABle = ":STATus:OPERation:ENABle";
				public static string ENABleQ = ":STATus:OPERation:ENABle ?\n";

				public static string EVENtQ = ":STATus:OPERation:EVENt ?\n";
			}

			public class QUEStionable
			{
				public static string CONDitionQ = ":STATus:QUEStionable:CONDition ?\n";

				public static string ENABle = ":STATus:QUEStionable:ENABle";
				public static string ENABleQ = ":STATus:QUEStionable:ENABle ?\n";

				public static string EVENtQ = ":STATus:QUEStionable:EVENt ?\n";
			}
		}

		public static class SYSTem
		{
			public static string ERRorQ = ":SYSTem:ERRor?\n";

			public static string VERSionQ = ":SYSTem:VERSion?\n";
		}

		public static string CLS = "*CLS";

		public static string ESE = "*ESE";
		public static string ESEQ = "*ESE?\n";

		public static string ESRQ = "*ESR?\n";

		public static string SRE = "*SRE";
		public static string SREQ = "*SRE?\n";

		public static string STBQ = "*STB?\n";

		public static string IDNQ = "*IDN?\n";

		public static string OPC = "*OPC";
		public static string OPCQ = "*OPC?\n";

		public static string RST = "*RST";

		public static class FUNCtion
		{
			public class TEST
			{
				public static string MODe = ":FUNCtion:TEST:MODe";  // AUTO MANU - default
				public static string MODeQ = ":FUNCtion:TEST:MODe?\n";

				public static string STATe = ":FUNCtion:TEST:STATe";
				public static string STATeQ = ":FUNCtion:TEST:STATe?\n";
			}
		}

		public static string TSTQ = "*TST?\n";

		public static string WAI = "*WAI";

        #endregion

        #region metody

        /// <summary>
        /// Sends the text as ASCII bytes and reads nothing back; the caller must include any
        /// terminator, as NastavKontroluj and Nastav do by appending a newline.
        /// </summary>
        public static void WCommand(USB usb, string commandText)
		{
			byte[] bWBuffer = System.Text.Encoding.ASCII.GetBytes(commandText);
			usb.WriteBuf(bWBuffer, bWBuffer.Length);
		}

		/// <summary>
		/// Writes the command and reads one reply into a 200-byte buffer in a single exchange. The
		/// last received byte is dropped, so a 2-byte reply "1\n" yields "1"; when nothing arrives
		/// the result is an empty string, not null.
		/// </summary>
		public static string WRCommand(USB usb, string commandText)
		{
			String readbackText = String.Empty;
			byte[] bRBuffer = new byte[200];
			int read_pocet = 0;

			byte[] bWBuffer = System.Text.Encoding.ASCII.GetBytes(commandText);

			usb.OutInDataUSB(bWBuffer, bWBuffer.Length, bRBuffer, ref read_pocet, 200, 3);
			if (!read_pocet.Equals(0))
				readbackText = System.Text.Encoding.ASCII.GetString(bRBuffer, 0, read_pocet - 1);
			return readbackText;
		}

		/// <summary>
		/// Sets a value and confirms it: sends "command value\n", waits 200 ms, then queries the
		/// same command with "?\n" appended and compares the reply with the requested text. A
		/// mismatch throws, so the caller gets either a confirmed setting or an exception.
		/// commandText must be the plain form, since the query mark and newline are appended here.
		/// </summary>
		public static void NastavKontroluj(USB usb, string commandText, string hodnotaText)
		{
			string commandSend = commandText + " " + hodnotaText + "\n";

            WCommand(usb, commandSend);
            wait.ms(200);
            string vyctenaText = WRCommand(usb, commandText + "?\n");
            if (!Myarray.MyArray.CompareString(vyctenaText, hodnotaText))
                throw new Exception("fce GPT715A.NastavZkontroluj(zapsano (" + commandSend + "), nastavena hodnota (" + hodnotaText +
                    ") nesouhlasí s vyčtenou (" + vyctenaText + ") )");
        }

		public static double Nastav(USB usb, string commandText, double hodnota)
		{
			// The number is formatted with the current culture and any decimal comma is turned
			// into a dot, so 1,5 is sent as "1.5".
			string commandSend = commandText + " " + hodnota.ToString().Replace(',', '.') + "\n";

			WCommand(usb, commandSend);
			wait.ms(200);

			// The reply is turned back to comma decimals and parsed with a comma separator, so
			// "1.500" becomes 1.5. The returned value is what the device reports and is not
			// compared with the requested one; an empty or non-numeric reply makes the conversion
			// throw.
			string hodnotaText = WRCommand(usb, commandText + "?\n").Replace('.', ',');
			return Convert.ToDouble(hodnotaText, new System.Globalization.NumberFormatInfo { NumberDecimalSeparator = ",", NumberGroupSeparator = " " });
		}

		/// <summary>
		/// Runs one test and returns the MEAS_STATUS name of the result, such as "OK" for a reply
		/// beginning "10,". The start is confirmed through NastavKontroluj, then the state is
		/// polled once per second until the device reports "0". A code missing from MEAS_STATUS
		/// comes back as its number, e.g. "27".
		/// </summary>
		public static string Test(USB usb)
		{
			MEAS_STATUS measStatus = MEAS_STATUS.Empty;

			try
			{
				NastavKontroluj(usb, GPT715A.FUNCtion.TEST.STATe, "1");

				String testPotvrzeni = String.Empty;
				int i = 0;
				// At most 100 polls one second apart, about 100 seconds in total; once the state
				// drops to 0, a further 1 s pause comes before the measurement is read.
				for (i = 0; i < 100; i++)		// USER timeout
				{
					if (WRCommand(usb, GPT715A.FUNCtion.TEST.STATeQ).Equals("0")) // timeout in SEQuence or USER initiated
					{
						wait.ms(1000);
						testPotvrzeni = WRCommand(usb, GPT715A.MEASureQ);
						break;
					}
					else
						wait.ms(1000);
				}
				// i reaches 100 only when the loop ran out without a break, since a break on the
				// last pass leaves it at 99.
				if (i.Equals(100))
					throw new Exception("fce GPT715A.Test(timeout(test=100sec))");

				if (String.IsNullOrEmpty(testPotvrzeni))
					throw new Exception("fce GPT715A.Test(result=Empty)");

				// Only the first field is used; a non-numeric first field makes Convert.ToInt32
				// throw, and that exception still passes through the finally block.
				string[] test2 = testPotvrzeni.Split(new Char[] { ',' });
				measStatus = (MEAS_STATUS)Convert.ToInt32(test2[0]);
			}
			finally
			{
				// Stops the test on every exit path, including timeouts and parse failures; if
				// this confirmation itself throws, its exception replaces any one already in
				// flight.
				NastavKontroluj(usb, GPT715A.FUNCtion.TEST.STATe, "0");
			}
			return measStatus.ToString();
		}

		#endregion
	}
}
