using Ciselniky;
using Myarray;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using Usb;
using WAIT_MS_US;


namespace EEPROM
{
#region Deklarace

	/// <summary>
	/// Bit positions in the status byte; several bits can be set at once.
	/// </summary>
	internal enum STATUS_DS2436       // pozice bitu FUNCTION COMMAND              
	{
		TB            = 0x01,       // Battery Valid 
		NVB           = 0x02,       // Lockable OTP Available
		LOCK          = 0x04,       // OTP Lock
		ADB			  = 0x08,       // 1Wire bez napajeni
	}
#endregion
}
