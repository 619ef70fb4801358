// Stand-in for the BarTender automation host (the COM server "BarTender.Application"), which can't
// run here: a plain host that opens a label format, keeps its named substrings and prints it.
// A format is read as text, one named substring a line ("Name=Value"); printing a label appends its
// substrings as one line to the printer file beside the format (<format>.prn).
using System;
using System.Collections.Generic;
using System.IO;

namespace BarTender
{
    public class Application
    {
        public Formats Formats { get; } = new Formats();
        public bool Visible { get; set; } = true;

        /// <summary>Closes every open format; the stand-in never changes a format, so nothing is saved.</summary>
        public void Quit(Enum SaveChanges)
        {
            Formats.Clear();
        }
    }

    public class Formats : List<Format>
    {
        public Format Open(string FileName, bool CloseOutFirstFormat = false, string UsePrinter = "")
        {
            if (CloseOutFirstFormat && Count > 0) RemoveAt(0);
            Format format = new Format(FileName, UsePrinter);
            Add(format);
            return format;
        }
    }

    public class Format
    {
        private readonly string printer;

        public NamedSubStrings NamedSubStrings { get; } = new NamedSubStrings();

        internal Format(string fileName, string printer)
        {
            this.printer = string.IsNullOrEmpty(printer) ? fileName + ".prn" : printer;
            foreach (string line in File.ReadAllLines(fileName))
            {
                int i = line.IndexOf('=');
                if (i > 0) NamedSubStrings.Add(new SubString { Name = line.Substring(0, i), Value = line.Substring(i + 1) });
            }
        }

        /// <summary>Prints one label; returns 0 (btSuccess).</summary>
        public int PrintOut(bool ShowStatusWindow = false, bool ShowPrintDialog = false)
        {
            List<string> fields = new List<string>();
            foreach (SubString s in NamedSubStrings) fields.Add(s.Name + "=" + s.Value);
            File.AppendAllText(printer, string.Join(";", fields) + Environment.NewLine);
            return 0;
        }
    }

    public class NamedSubStrings : List<SubString> { }

    public class SubString
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
