using System;
using System.Runtime.InteropServices;

namespace Honeywell.WinForms.JALRIVO.Utility
{
    public enum Win32Errors
    {
        NO_ERROR = 0,
        ERROR_HOTKEY_ALREADY_REGISTERED = 1409
    }

    /// <summary>
    /// The Win32 calls the SDK and the controls need: hotkeys, posted messages and sounds.
    /// </summary>
    public class UtilMethods
    {
        /// <summary>
        /// Hotkey ids handed to RegisterHotKey; one id per trigger key, so registering a key again
        /// replaces its earlier registration on the same window.
        /// </summary>
        public enum HotkeyID
        {
            ONSCAN_KEY_1 = 1,
            ESCAPE_TYPE_KEY,
            UP_DIR_KEY,
            DOWN_DIR_KEY,
            LEFT_DIR_KEY,
            RIGHT_DIR_KEY,
            SPACE_KEY,
            FUNCION_1_KEY,
            FUNCION_2_KEY,
            FUNCION_3_KEY,
            FUNCION_4_KEY,
            FUNCION_5_KEY,
            FUNCION_6_KEY,
            FUNCION_7_KEY,
            FUNCION_8_KEY,
            FUNCION_9_KEY,
            FUNCION_10_KEY,
            FUNCION_11_KEY,
            FUNCION_12_KEY,
            RIGHT_FRM_KEY
        }

        /// <summary>
        /// RegisterHotKey's MOD_ values.
        /// </summary>
        [Flags]
        public enum HotkeyMod
        {
            MOD_NONE = 0,
            MOD_ALT = 1,
            MOD_CONTROL = 2,
            MOD_SHIFT = 4
        }

        const uint SND_ASYNC = 0x0001;
        const uint SND_NODEFAULT = 0x0002;
        const uint SND_FILENAME = 0x00020000;

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", EntryPoint = "UnregisterHotKey", SetLastError = true)]
        static extern bool UnregisterHotKeyWin(IntPtr hWnd, int id);

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        static extern bool PostMessageWin(IntPtr hWnd, int nMsg, IntPtr wParam, IntPtr lParam);

        [DllImport("winmm.dll", EntryPoint = "PlaySound", CharSet = CharSet.Ansi)]
        static extern bool PlaySoundWin(string strSound, IntPtr hMod, uint uFlags);

        /// <summary>
        /// Plays a wave file without waiting. Like the Win32 call it never throws: a missing file
        /// or sound library just returns false.
        /// </summary>
        public static bool PlaySound(string strFileName)
        {
            try
            {
                return PlaySoundWin(strFileName, IntPtr.Zero, SND_ASYNC | SND_NODEFAULT | SND_FILENAME);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the Win32 error instead of a flag, so callers can tell a key taken by another
        /// window (ERROR_HOTKEY_ALREADY_REGISTERED) from other failures.
        /// </summary>
        public static Win32Errors RegisterHotKeyWinError(IntPtr hWnd, HotkeyID keyID, HotkeyMod keyMods, int nKeyCode)
        {
            if (RegisterHotKey(hWnd, (int)keyID, (uint)keyMods, (uint)nKeyCode))
                return Win32Errors.NO_ERROR;

            return (Win32Errors)Marshal.GetLastWin32Error();
        }

        public static bool UnregisterHotKey(IntPtr hWnd, HotkeyID keyID)
        {
            return UnregisterHotKeyWin(hWnd, (int)keyID);
        }

        public static bool sysPostMessage(IntPtr hWnd, int nMsg, IntPtr wParam, IntPtr lParam)
        {
            return PostMessageWin(hWnd, nMsg, wParam, lParam);
        }
    }
}
