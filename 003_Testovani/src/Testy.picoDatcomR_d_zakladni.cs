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
		}
	}
}
