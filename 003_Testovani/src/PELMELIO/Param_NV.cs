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
