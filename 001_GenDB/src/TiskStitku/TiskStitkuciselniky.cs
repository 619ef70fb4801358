/*
 * Label printing helpers. Stitek drives the BarTender automation server to print one format file
 * and looks up values in a two-column name/value table. PrintDirect and LinePrinting both send RAW
 * data to a spooler printer through winspool.drv. PrintDirect opens, writes and closes within one
 * call. LinePrinting splits the job into OpenPrinter, then any number of PrintStrings or
 * WriteImage calls on the returned handle, then ClosPrinter to finish.
 */
using System;
using System.Runtime.InteropServices;


namespace TiskStitku
{
    public static class Stitek
    {
        /// <summary>
        /// Runs the automation server hidden, opens pokus.btw from the application's startup
        /// folder, prints it, and quits without saving changes to the format.
        /// </summary>
        public static void BarTender()
        {
            // Create a new instance of the BarTender ActiveX Automation
            // server.
            BarTender.Application btApp = new BarTender.Application();
            btApp.Visible = false;

            // Open an existing format
            BarTender.Format btFormat = btApp.Formats.Open(System.Windows.Forms.Application.StartupPath + @"\pokus.btw", false, "");

            // Print out the Format's Named SubStrings
            foreach (BarTender.SubString namedString in btFormat.NamedSubStrings)
            {
                string outMessage = "Name is: " + namedString.Name + ", Value is: " + namedString.Value;
            }

            btFormat.PrintOut(false, false);

            btApp.Quit(global::BarTender.BtSaveOptions.btDoNotSaveChanges);
        }

        // Hledani rigil v 2D array
        public static string FindParam(string promena, string[,] promene)
        {
            // Rank is 2 for any string[,], so the loop bound is Length / 2, which equals the row
            // count only when the array has exactly two columns. For example, a 3x2 array gives 6
            // / 2 = 3 rows. The result is column 1 of the first row whose column 0 equals promena
            // by string value.
            for (int i = promene.Length / promene.Rank, j = 0; j < i; j++)
                if (promene[j, 0] == promena) return promene[j, 1];
            // No match, including an empty array, returns an empty string rather than null.
            return string.Empty;
        }

        public static void Tisk(string tiskarna, int id_stitek, string[,] param)
        {
        }
    }


    /// <summary>Print dircect without dll</summary>
    public class PrintDirect
    {
        /// <summary>
        /// PrintDirect ends each line with CR LF, whereas LinePrinting uses LF alone.
        /// </summary>
        private const string CrLf = "\r\n";
        #region DllImport

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern long OpenPrinter(
                  string pPrinterName,
                  ref IntPtr phPrinter,
                  int pDefault);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern long StartDocPrinter(
                  IntPtr hPrinter,
                  int Level,
                  ref DOCINFO pDocInfo);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern long StartPagePrinter(IntPtr hPrinter);

        /// <summary>
        /// Declared with CharSet.Ansi, so the string is marshaled as one byte per character. Print
        /// passes its Length as the byte count, which matches for single-byte characters.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern long WritePrinter(
                  IntPtr hPrinter,
                  string data,
                  int buf,
                  ref int pcWritten);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern long EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern long EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern long ClosePrinter(IntPtr hPrinter);
        #endregion

        // Structure and API declarions:
        public struct DOCINFO
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pDocName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pOutputFile;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string pDataType;
        }

        /// <summary>Print to UNC path</summary>
        public static string Print(string UNCPath, params string[] data)
        {
            // Returns null on success or an error text otherwise. A name that opens no printer
            // leaves h at zero and yields the "not found" message.
            string data1 = string.Empty;
            IntPtr h;
            h = new IntPtr(0);

            DOCINFO di;
            di.pDocName = "Tisk stitku";
            di.pOutputFile = null;
            // The RAW data type hands the bytes to the printer without driver formatting, so data
            // must already be in the printer's own command language.
            di.pDataType = "RAW";
            int pcWritten = 0;

            OpenPrinter(UNCPath, ref h, 0);
            if (h == IntPtr.Zero) return "Printer \"" + UNCPath + "\" not found";

            StartDocPrinter(h, 1, ref di);
            StartPagePrinter(h);

            foreach (string d in data)
            {
                try
                {
                    // Each string is sent as its own write with CrLf appended. pcWritten must
                    // equal the length sent, otherwise the method stops with "Printing error".
                    data1 = d + CrLf;
                    WritePrinter(h, data1, data1.Length, ref pcWritten);
                }
                catch (Exception e)
                {
                    return e.Message;
                }
                if (!(data1.Length == pcWritten)) return "Printing error";
            }

            // Page, document and printer are closed in the reverse order of opening.
            EndPagePrinter(h);
            EndDocPrinter(h);
            ClosePrinter(h);

            return null;



        }
    }

    public class LinePrinting
    {
        private const string CrLf = "\n";
        #region DllImport

        /// <summary>
        /// Unicode layout of DOC_INFO_1, which is passed to StartDocPrinterW at level 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DOCINFOW { [MarshalAs(UnmanagedType.LPWStr)] public string pDocName; [MarshalAs(UnmanagedType.LPWStr)] 
        public string pOutputFile; [MarshalAs(UnmanagedType.LPWStr)] public string pDataType; };
        [DllImport("winspool.Drv", EntryPoint = "OpenPrinterW", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        private static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPWStr)] string src, ref IntPtr hPrinter, int pd);

        /// <summary>Close the Printer object</summary>
        [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        /// <summary>Start a document - a job to be sent to the printer</summary>
        [DllImport("winspool.Drv", EntryPoint = "StartDocPrinterW", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        private static extern bool StartDocPrinter(IntPtr hPrinter, int level, ref DOCINFOW pDI);

        /// <summary>End a document</summary>
        [DllImport("winspool.Drv", EntryPoint = "EndDocPrinter", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);

        /// <summary>Start a page</summary>
        [DllImport("winspool.Drv", EntryPoint = "StartPagePrinter", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);

        /// <summary>End a page</summary>
        [DllImport("winspool.Drv", EntryPoint = "EndPagePrinter", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);

        /// <summary>Write bytes</summary>
        [DllImport("winspool.Drv", EntryPoint = "WritePrinter", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        private static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, int dwCount, ref int dwWritten);
        #endregion

        /// <summary>
        /// Opens the printer and starts a RAW document and page in one step, and throws on the
        /// first step that fails. The returned handle serves PrintStrings, WriteImage and
        /// SendBytesToPrinter until ClosPrinter ends the job.
        /// </summary>
        public static IntPtr OpenPrinter(string szPrinterName)
        {
            IntPtr hPrinter = new IntPtr(0);
            DOCINFOW di = new DOCINFOW();
            #region StatickaFce
            di.pDocName = "NetVyroba";
            di.pDataType = "RAW";
            #endregion

            if (!OpenPrinter(szPrinterName, ref hPrinter, 0)) throw new Exception("fce LinePrinting.OpenPrinter(!OpenPrinter(szPrinterName, ref hPrinter, 0))");
            if (!StartDocPrinter(hPrinter, 1, ref di)) throw new Exception("fce LinePrinting.OpenPrinter(!StartDocPrinter(hPrinter, 1, ref di))");
            if (!StartPagePrinter(hPrinter)) throw new Exception("fce LinePrinting.OpenPrinter(!StartPagePrinter(hPrinter))");
            return hPrinter;
        }

        public static void ClosPrinter(IntPtr hPrinter)
        {
            if (hPrinter.Equals(0)) throw new Exception("fce LinePrinting.ClosePrinter(hPrinter.Equals(0))");
            string spom = string.Empty;
            // All three closing steps run even when one fails. Their failure markers are
            // concatenated and thrown as one exception afterwards.
            if (!EndPagePrinter(hPrinter)) spom = "(!EndPagePrinter(hPrinter))";
            if (!EndDocPrinter(hPrinter)) spom += "(!EndDocPrinter(hPrinter))";
            if (!ClosePrinter(hPrinter)) spom += "(!ClosePrinter(hPrinter))";
            if (!string.IsNullOrEmpty(spom)) throw new Exception("fce LinePrinting.ClosePrinter(" + spom + ")");
        }

        public static bool SendBytesToPrinter(IntPtr hPrinter, IntPtr pBytes, int dwCount)
        {
            int dwError;
            int dwWritten = 0;
            bool success = WritePrinter(hPrinter, pBytes, dwCount, ref dwWritten);
            if (!success) dwError = Marshal.GetLastWin32Error();
            return success;
        }

        public static bool SendStringToPrinter(IntPtr hPrinter, string szString)
        {
            bool dwError;
            IntPtr pBytes = new IntPtr(0);
            int dwCount = szString.Length;
            // The string is copied to unmanaged memory as ANSI, one byte per character, which is
            // why szString.Length serves as the byte count. The buffer is freed right after the
            // write.
            pBytes = System.Runtime.InteropServices.Marshal.StringToCoTaskMemAnsi(szString);
            dwError = SendBytesToPrinter(hPrinter, pBytes, dwCount);
            Marshal.FreeCoTaskMem(pBytes);
            return dwError;
        }

        public static void PrintStrings(IntPtr hPrinter, params string[] data)
        {
            if (hPrinter.Equals(0)) throw new Exception("fce LinePrinting.PrintStrings(hPrinter.Equals(0))");
            string pomRet = string.Empty;
            // All strings are joined with a trailing LF each and sent in one write. For example,
            // ("A", "BC") becomes "A\nBC\n", which is 5 bytes.
            foreach (string d in data) { pomRet = pomRet + d + CrLf; }
            if (!SendStringToPrinter(hPrinter, pomRet)) throw new Exception("fce LinePrinting.PrintStrings(!SendStringToPrinter(hPrinter, pomRet))");
        }

        public static void WriteImage(IntPtr hPrinter, string nameImageInPrinter, string pathImage)
        {
            if (hPrinter.Equals(0)) throw new Exception("fce LinePrinting.WriteImage(hPrinter.Equals(0))");
            if (string.IsNullOrEmpty(nameImageInPrinter)) throw new Exception("fce LinePrinting.WriteImage(string.IsNullOrEmpty(nameImageInPrinter))");
            if (!System.IO.File.Exists(pathImage)) throw new Exception("fce LinePrinting.WriteImage(!File.Exists(pathImage))");
            byte[] onByte = Myarray.MyArray.GetByteFile(pathImage);
            // One extra byte at the end holds a carriage return, since Keys.Return is 13. A
            // 1000-byte file is therefore sent as 1001 bytes, and that total goes into the command
            // line.
            byte[] oInBytes = new byte[onByte.Length + 1];
            Buffer.BlockCopy(onByte, 0, oInBytes, 0, onByte.Length);
            oInBytes[oInBytes.Length - 1] = Convert.ToByte(System.Windows.Forms.Keys.Return);
            IntPtr pUnmanagedBytes = Marshal.AllocCoTaskMem(oInBytes.Length);
            try
            {
                Marshal.Copy(oInBytes, 0, pUnmanagedBytes, oInBytes.Length);
                // Two command lines built from the image name and the byte count go out first. The
                // raw image bytes follow on the same open page.
                PrintStrings(hPrinter, "~MDELG," + nameImageInPrinter, "~Eb," + nameImageInPrinter + "," + oInBytes.Length.ToString());
                if (!SendBytesToPrinter(hPrinter, pUnmanagedBytes, oInBytes.Length)) throw new Exception("fce LinePrinting.WriteImage(!SendBytesToPrinter(hPrinter, pUnmanagedBytes, Convert.ToInt32(fs.Length)))");
            }
            finally
            {
                // The finally block frees the unmanaged copy even when a write throws.
                Marshal.FreeCoTaskMem(pUnmanagedBytes);
            }


        } 

    }
}
