/*
 * Declares the COM collection of formats. It can be enumerated, and Open loads a format from a
 * file name, optionally closing the first open format and naming a printer.
 */
namespace BarTender
{
    using System.Collections;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("66E43561-4379-11D2-B7D3-00104B639F6F"), TypeIdentifier]
    [ComImport]

    public interface IBtFormats : IEnumerable
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Format Open([In, MarshalAs(UnmanagedType.BStr)] string FileName, [In] bool CloseOutFirstFormat = false, [In, MarshalAs(UnmanagedType.BStr)] string UsePrinter = "");
    }
}
