/*
 * Keeps per-user settings under HKEY_CURRENT_USER at ParentKey\name, where name is either a form
 * name or the setting key itself. For forms it saves window state, bounds and up to four splitter
 * positions, and for single values each write is read back through the matching read method.
 * Separate methods check and set three binary flags under a fixed HKEY_LOCAL_MACHINE path, read a
 * binary value there, and delete a per-user subkey. ParentKey is shared static state, so it must
 * be set before any per-user call and applies to all of them.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.AccessControl;

namespace RWREG
{
    public static class RWReg
    {
        /// <summary>
        /// This is the prefix that every per-user method joins through PutPath. For example,
        /// ParentKey "Software\App" with name "FormMain" gives "Software\App\FormMain".
        /// </summary>
        public static string ParentKey = string.Empty;

        public static void WriteRegCurrUserForm(Form form, SplitContainer container1 = null, SplitContainer container2 = null, SplitContainer container3 = null, SplitContainer container4 = null)
        {
            RegistryKey root = Registry.CurrentUser;
            RegistryKey key = root.CreateSubKey(PutPath(ParentKey, form.Name));
            if (key != null  && form != null)
            {
                bool maximized = form.WindowState == FormWindowState.Maximized;
                key.SetValue("Maximized", maximized);

                // we need to know the size and location of
                // the window only when it's in the "normal" state.

                if (form.WindowState == FormWindowState.Normal)
                {
                    // Bounds are saved only in the Normal state, so closing while maximized or
                    // minimized keeps the last restored size and position.
                    key.SetValue("width", form.Width);
                    key.SetValue("height", form.Height);
                    key.SetValue("top", form.Top);
                    key.SetValue("left", form.Left);
                }
                // Each container is saved under the value name of its parameter slot, splitter1 to
                // splitter4, so ReadRegCurrUserForm must receive the containers in the same slots.
                if (container1 != null) key.SetValue("splitter1", container1.SplitterDistance);
                if (container2 != null) key.SetValue("splitter2", container2.SplitterDistance);
                if (container3 != null) key.SetValue("splitter3", container3.SplitterDistance);
                if (container4 != null) key.SetValue("splitter4", container4.SplitterDistance);
            }
        }

        public static void ReadRegCurrUserForm(Form form, SplitContainer container1 = null, SplitContainer container2 = null, SplitContainer container3 = null, SplitContainer container4 = null)
        {
            RegistryKey root = Registry.CurrentUser;
            // OpenSubKey returns null for a form that was never saved, and then nothing is
            // restored.
            RegistryKey key = root.OpenSubKey(PutPath(ParentKey, form.Name));
            if (key != null && form != null)
            {
                // Maximized was written from a bool, which the registry keeps as the text True or
                // False, and Convert.ToBoolean parses that text back.
                if (Convert.ToBoolean(key.GetValue("Maximized", false))) form.WindowState = FormWindowState.Maximized;
                else
                {
                    form.WindowState = FormWindowState.Normal;
                    // Each read falls back to the form's current value, so a missing entry leaves
                    // that dimension unchanged. The values were written from ints as DWORDs, which
                    // lets the int cast succeed.
                    form.Width = (int) key.GetValue("width", form.Width);
                    form.Height = (int)key.GetValue("height", form.Height);
                    form.Top = (int)key.GetValue("top", form.Top);
                    form.Left = (int)key.GetValue("left", form.Left);
                }
                // Setting SplitterDistance can throw when a stored distance does not fit the
                // container's current size. The catch ignores it, but containers after the failing
                // one are then not restored.
                try
                {
                    if (container1 != null) container1.SplitterDistance = (int)key.GetValue("splitter1", container1.SplitterDistance);
                    if (container2 != null) container2.SplitterDistance = (int)key.GetValue("splitter2", container2.SplitterDistance);
                    if (container3 != null) container3.SplitterDistance = (int)key.GetValue("splitter3", container3.SplitterDistance);
                    if (container4 != null) container4.SplitterDistance = (int)key.GetValue("splitter4", container4.SplitterDistance);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Zapise do registru na klice ParentKey(statická veřejná proměnná) /formName/KEY
        /// </summary>
        /// <param name="KEY">jméno klíče</param>
        /// <param name="value">string hodnota klíče</param>
        public static object WriteRegCurrUser(string formName, string KEY, object value, object defaultValue)
        {
            RegistryKey root = Registry.CurrentUser;
            RegistryKey key = root.CreateSubKey(PutPath(ParentKey, formName));
            // A null value or one whose text is empty is replaced by defaultValue. For example,
            // value "" with default "0" stores "0", and passing null for both makes SetValue
            // throw.
            if (value == null || string.IsNullOrEmpty(Convert.ToString(value))) value = defaultValue;
            key.SetValue(KEY, value);
            // Returns what the registry now holds, read back with a null default, so a bool comes
            // back as its text.
            return ReadRegCurrUser(formName, KEY, null);
        }

        /// <summary>
        /// Cte z registru na klice ParentKey(statická veřejná proměnná) /formName/KEY
        /// </summary>
        /// <param name="KEY">jméno klíče</param>
        /// <param name="defaultValue">pri nedefinovaném klíči vrací defaultní hodnotu</param>
        /// <returns>vraci string hodnotu klíče, při chybě defaultValue</returns>
        public static object ReadRegCurrUser(string formName, string KEY, object defaultValue)
        {
            RegistryKey root = Registry.CurrentUser;
            RegistryKey key = root.OpenSubKey(PutPath(ParentKey, formName));
            // A missing subkey, a missing value or a value whose text is empty all return
            // defaultValue. Otherwise the value is read again and returned in its registry type:
            // int for a DWORD, string, or byte[] for binary.
            if (key == null || string.IsNullOrEmpty(Convert.ToString(key.GetValue(KEY, defaultValue)))) return defaultValue;
            else return key.GetValue(KEY, defaultValue);
        }


        /// <summary>
        /// Zapise do registru na klice ParentKey(statická veřejná proměnná) /KEY 
        /// </summary>
        /// <param name="KEY">jméno klíče</param>
        /// <param name="value">string hodnota klíče</param>
        public static object WriteRegCurrUser(string KEY, object value, object defaultValue = null)
        {
            RegistryKey root = Registry.CurrentUser;
            // This overload uses KEY both as the subkey under ParentKey and as the value name. For
            // example, KEY "Tiskarna" writes the value Tiskarna in subkey ParentKey\Tiskarna.
            RegistryKey key = root.CreateSubKey(PutPath(ParentKey, KEY));
            if (value == null || string.IsNullOrEmpty(Convert.ToString(value)))
                value = defaultValue;
            key.SetValue(KEY, value);
            return ReadRegCurrUser(KEY, null);
        }

        /// <summary>
        /// Cte z registru na klice ParentKey(statická veřejná proměnná) /KEY
        /// </summary>
        /// <param name="KEY">jméno klíče</param>
        /// <param name="defaultValue">pri nedefinovaném klíči vrací defaultní hodnotu</param>
        /// <returns>vraci hodnotu klíče, při chybě defaultValue</returns>
        public static object ReadRegCurrUser(string KEY, object defaultValue)
        {
            RegistryKey root = Registry.CurrentUser;
            RegistryKey key = root.OpenSubKey(PutPath(ParentKey, KEY));
            if (key == null || string.IsNullOrEmpty(Convert.ToString(key.GetValue(KEY, defaultValue))))
                return defaultValue;
            else return key.GetValue(KEY, defaultValue);
        }

        /// <summary>Zápis do registru USB HIE</summary>
        public static void WriteRegUsb()
        {
            // The local ParentKey hides the static field, so this method always works on this
            // fixed machine-wide path.
            string ParentKey = @"SYSTEM\CurrentControlSet\Control\UsbFlags";

            RegistryKey root = Registry.LocalMachine;
            // The key is opened read-only for the check, and a writable handle is requested only
            // when a value has to be set.
            RegistryKey key = root.OpenSubKey(ParentKey, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);
            object IgnoreHWSerNum1050460 = key.GetValue("IgnoreHWSerNum04036001");
            object IgnoreHWSerNum105046A = key.GetValue("IgnoreHWSerNum0403A540");
            object IgnoreHWSerNum7050460 = key.GetValue("IgnoreHWSerNum04036015");

            // A missing value, or a first byte of zero in any of the three values, triggers the
            // write. The casts assume the values are binary.
            if (IgnoreHWSerNum1050460 == null || ((byte[])IgnoreHWSerNum1050460)[0] == 0
                || IgnoreHWSerNum105046A == null || ((byte[])IgnoreHWSerNum105046A)[0] == 0
                || IgnoreHWSerNum7050460 == null || ((byte[])IgnoreHWSerNum7050460)[0] == 0)
            {
                try
                {
                    root = Registry.LocalMachine;
                    RegistryKey key1 = root.OpenSubKey(ParentKey, true);
                    key1.SetValue("IgnoreHWSerNum04036001", new byte[] { 1 }, RegistryValueKind.Binary);
                    key1.SetValue("IgnoreHWSerNum0403A540", new byte[] { 1 }, RegistryValueKind.Binary);
                    key1.SetValue("IgnoreHWSerNum04036015", new byte[] { 1 }, RegistryValueKind.Binary);
                }
                catch
                {
                    // Any failure while opening or writing the key, such as missing rights, is
                    // reported with this message instead.
                    throw new Exception(@"Zápis do registru \\HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\UsbFlags se neprovedl. Spustite program jako administrátor nebo importujte ručne HIE04_nemapuj_novy_port.reg.");
                }
                // Reaching this line means all three values were written, and the caller is
                // stopped with an exception asking for a restart. The method returns normally only
                // when all three values were already set.
                throw new Exception(@"Pro další pokračování restartujte počítač !!! Byl proveden zápis do USB HIE registru \\HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\UsbFlags.");
            }
            key.Close();
        }

        public static byte[] ReadRegUsb(string Key, string Path)
        {
            RegistryKey root = Registry.LocalMachine;
            RegistryKey key = root.OpenSubKey(Path);
            // The cast gives null when the value is absent and throws when the value is not
            // binary. A missing Path leaves key null, so GetValue throws.
            return (byte[])key.GetValue(Key);
        }

        /// <summary>Smaze klic z registru</summary> 
        public static void DeleteReg(string KEY)
        {
            RegistryKey root = Registry.CurrentUser;
            // DeleteSubKey throws when the subkey does not exist or still has subkeys of its own.
            root.DeleteSubKey(PutPath(ParentKey, KEY));
        }

        /// <summary>Slouci string do cesty</summary>
        private static string PutPath(string PATH, string KEY) { return PATH + @"\" + KEY; }
    }
}
