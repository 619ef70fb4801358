/*
 * Starts the Windows Forms application with visual styles on and runs FormRucniOvladani as the
 * main window.
 */
using System;
using System.Windows.Forms;
namespace Tester
{
	static class Program
	{
		/// <summary>
		/// Main entry point.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new FormRucniOvladani());
		}
	}
}
