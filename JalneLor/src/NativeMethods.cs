/*
 * Declares Win32 calls from user32 (window long values, window position, system menu items), gdi32
 * font family enumeration, and one export of TRDRV.dll that takes a printer name.
 */
using System;
using System.Runtime.InteropServices;

namespace JalneLor
{
    internal class NativeMethods
    {
        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags);

        [DllImport("user32.dll")]
        public static extern IntPtr GetSystemMenu(IntPtr hWnd, int bRevert);

        [DllImport("user32.dll")]
        public static extern bool RemoveMenu(IntPtr hMenu, int uPosition, int uFlags);

        [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
        public static extern int EnumFontFamiliesEx(IntPtr hdc, [In] LogFont lpLogfont, EnumFontExDelegate lpEnumFontFamExProc, IntPtr lParam, uint dwFlags);

        /// <summary>
        /// The name is passed as an ANSI string; with best-fit mapping off and
        /// ThrowOnUnmappableChar on, a character with no ANSI match raises an exception instead of
        /// being replaced.
        /// </summary>
        [DllImport("TRDRV.dll", EntryPoint = "TRCheckSupportPrinter", BestFitMapping = false, ThrowOnUnmappableChar = true)]
        public static extern uint TRDRV_TRCheckSupportPrinter([MarshalAs(UnmanagedType.LPStr)] string printerName);
    }
}
