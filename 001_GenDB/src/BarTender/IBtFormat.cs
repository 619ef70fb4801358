/*
 * Declares a COM interface for one opened format. PrintOut prints it, with the status window and
 * print dialog off by default, and NamedSubStrings returns its collection of named substrings.
 */
namespace BarTender
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("A27F12A1-4305-11D2-BE48-004005A04EDF"), TypeIdentifier]
    [ComImport]

    public interface IBtFormat
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x11)]
        int PrintOut([In] bool ShowStatusWindow = false, [In] bool ShowPrintDialog = false);
        [DispId(0x1c)]
        NamedSubStrings NamedSubStrings { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1c)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
