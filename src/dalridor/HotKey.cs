/*
 * Declares Windows user32 bindings for registering and unregistering a system-wide hot key on a
 * window handle by id, with the modifier flags that go with it.
 */
using System.Windows.Forms;
using System;
using System.Runtime.InteropServices;


namespace dalridor
{
    /// <summary>
    /// Summary description for HotKey.
    /// </summary>
    class HotKey
    {
        #region User32 Functions

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, KeyModifiers fsModifiers, Keys vk);
        
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        #endregion

        /// <summary>
        /// These are bit flags, so modifiers combine with |; for example, Ctrl|Shift is 6.
        /// </summary>
        [Flags]
        public enum KeyModifiers
        {
            None = 0,
            Alt = 1,
            Ctrl = 2,
            Shift = 4,
            WindowsKey = 8
        }
    }
}
