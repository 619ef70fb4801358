/*
 * Lists the save choices Quit accepts: prompt the user, discard changes, or save them.
 */
namespace BarTender
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [TypeIdentifier("d58562c1-e51b-11cf-8941-00a024a9083f", "BarTender.BtSaveOptions")]
    public enum BtSaveOptions
    {
        btPromptSave,
        btDoNotSaveChanges,
        btSaveChanges
    }
}
