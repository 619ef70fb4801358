using Myarray;
using Tester;

namespace Testovani
{
	internal static partial class Testy
	{
		// implementace externich dotazu
		public static partial class picoDatcomR_d_zakladni
		{
			/// <summary>
			/// Retry count for the basic-test routines in this class.
			/// </summary>
			const int repeatCom = 30;

			// Cesty multiplexerů MUX0..MUX7 přípravku PPZ254 (jako picoElcorLite_d_zakladni); VYP = 7 je NC.
			// Cesty k J48, J50/J55 a RXD přípravek sourozence nemá: volné hodnoty.
			const int
				ID_MUX0_PROUD_U_J9_I_J66 = 0, ID_MUX0_PROUD_POWER_DWN1_DUNSPWR = 1, ID_MUX0_PROUD_I_J48 = 2,
				ID_MUX1_UI_JI_J59 = 0, ID_MUX1_U_J80_J81 = 1, ID_MUX1_UJ_J51_J56_J69_J70 = 2, ID_MUX1_UJ_J50_J55 = 3,
				ID_MUX2_U_J11 = 0, ID_MUX2_VYP = 7,
				ID_MUX3_U_J17 = 0, ID_MUX3_DWN_U_J56 = 1, ID_MUX3_UI_J74_J75_U_J83_BAT_MODEM = 2, ID_MUX3_DWN_U_J55 = 3,
				ID_MUX4_U_J59 = 0, ID_MUX4_J68_J71_0 = 1, ID_MUX4_J68_J71_1 = 2, ID_MUX4_RXD_0 = 3, ID_MUX4_RXD_1 = 4,
				ID_MUX5_UI_J62_J68_U_J51_J56 = 0, ID_MUX5_DWN_U_J67_69_J70_J71 = 1, ID_MUX5_J68_J71_0 = 2, ID_MUX5_J68_J71_1 = 3,
				ID_MUX6_U_J7 = 0,
				ID_MUX7_U_J81_U_J80 = 0, ID_MUX7_U_J83_J84 = 1, ID_MUX7_BAT_BTWR = 2;

			/// <summary>Bit vstupu RXD ve stavovém bajtu 1 (volný bit vedle J68 = 0x10 a J71 = 0x20).</summary>
			const byte STAV1_RXD = 0x01;
		}
	}
}
