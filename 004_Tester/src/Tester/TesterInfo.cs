/*
 * Plain settable record of a production number, identification text, serial number and
 * description.
 */
namespace Tester
{
	public class TesterInfo
	{
		public uint VyrCislo { get; set; }
		public string Idn { get; set; }
		public string SerialNumber { get; set; }
		public string Description { get; set; }
		public TesterInfo()
		{
		}
	}
}
