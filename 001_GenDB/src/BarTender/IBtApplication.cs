/*
 * Declares a COM application interface that exposes its collection of formats, reads and sets
 * window visibility, and quits with a save choice that defaults to prompting. The Guid and DispId
 * values identify the interface and members to COM.
 */
namespace BarTender
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [TypeIdentifier, Guid("75248841-42D0-11D2-B7D3-00104B639F6F")]
    [ComImport]

    public interface IBtApplication
    {
        [DispId(3)]
        Formats Formats { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(7)]
        bool Visible { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(7)] [param: In] set; }
        [MethodImpl(MethodImplOptions.InternalCall), DispId(9)]
        void Quit([In] BtSaveOptions SaveChanges = BtSaveOptions.btPromptSave);
    }
}
