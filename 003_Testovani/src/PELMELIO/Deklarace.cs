using System.Windows.Forms;
using Ciselniky;
using Myarray;
using WAIT_MS_US;
using Param_NV;
using Testovani;
using Usb;

namespace PELMELIO
{
	#region Deklarace
	internal enum CRYPTED_ELG
	{
		Unknown     = 0,
		None        = 1,
		Elcor3      = 2
	}

	internal enum HESLO_ELG
	{
		Neni            = 0,
		Prazdne         = 1,
		Uplne           = 2,
		Stare           = 3,
		Nezakodovane    = 4
	}

	/// <summary>Čísla okamžitých hodnot picoElcoru (vstup nebo číslo veličiny pro Pelmelio.ActualValue*).</summary>
	internal enum picoElcor_EnumOkam
	{
		FYZ_HODNOTA_ZBATERIE    = 1,
		BAROMETR_ELEC           = 2
	}

	/// <summary>Kódy příkazu HW_UNIVERSAL_COMMAND picoElcoru (první bajt dat).</summary>
	internal enum picoElcor_EnumKonst
	{
		SW_VAR_ZAPNUTI_PROCESORU = 1
	}

	/// <summary>Kód stisknuté klávesy (první bajt odpovědi TEST_OKAMZITE_HODNOTY); 0 = nic.</summary>
	internal enum picoElcor_EnumKeyboard
	{
		Key1 = 1,
		Key2 = 2,
		Key3 = 3,
		Key4 = 4,
		Key5 = 5,
		Key6 = 6
	}

	internal static class DefsPelmelio
	{
		/// <summary>Čísla hesel pro Pelmelio.WritePassword (800 uživatelské, 801 servisní).</summary>
		internal enum NewLogin
		{
			ServisniMin_801 = 801
		}
	}
#endregion

#region struktury
#region Struktura TEST_PROT5
	/// <summary>
	/// Field order and types are those of the exchanged test record; changing either would shift
	/// every field after it.
	/// </summary>
	public struct TEST_PROT5
	{
		public uint		flags;
		public byte		keyboard;
		public byte		ext_pwr;
		public byte		disp_radic;
	}
#endregion
#endregion

}
