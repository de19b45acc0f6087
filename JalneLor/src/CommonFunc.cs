/*
 * Static helpers for the Win32 window frame and system menu, unit conversion and locale, printer
 * support and folder choice. The window helpers take the native handle of a WPF Window and,
 * through NativeMethods, change its extended style or remove commands from its system menu, so the
 * handle has to exist. GetFolderPath tries the given paths in order with IsDirectoryAvailible and
 * falls back to the desktop.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace JalneLor
{
    public static partial class CommonFunc
    {
        #region Constant
        /// <summary>
        /// Win32 values for GetWindowLong and SetWindowLong, SetWindowPos flags and system-menu
        /// command identifiers.
        /// </summary>
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_DLGMODALFRAME = 0x01;
        private const int SWP_NOSIZE = 0x01;
        private const int SWP_NOMOVE = 0x02;
        private const int SWP_NOZORDER = 0x04;
        private const int SWP_FRAMECHANGED = 0x20;
        private const uint WM_SETICON = 0x0080;
        private const int MF_REMOVE = 0x1000;
        private const int SC_RESTORE = 0xF120;
        private const int SC_MOVE = 0xF010;
        private const int MF_BYPOSITION = 0xF010;
        private const int SC_SIZE = 0xF000;
        private const int SC_MINIMIZE = 0xF020;
        private const int SC_MAXIMIZE = 0xF030;
        private const int SC_SEPARATOR = 0xF00F;
        #endregion
        
        #region Public methods
        [SuppressMessage("Microsoft.Security", "CA2102:CatchNonClsCompliantExceptionsInGeneralHandlers")] // it's not required: not a COM component or Non-CLS compliant exception
        public static string GenerateGUID()
        {
            // The default format gives 32 hex digits in hyphen-separated groups, 36 characters in
            // all.
            return Guid.NewGuid().ToString();
        }

        public static double Dpi2MM(int dpi, int precision)
        {
            // The value is rounded twice, both times in the current culture: first to precision
            // decimals with the F format, then to one decimal with N1. For example, a raw 2.3681
            // with precision 3 becomes 2.368, then 2.4.
            double dTemp = Convert.ToDouble((dpi * bPACEx4DORRAVEL.Constant.MM_PER_INCH / Const.POINT_PER_INCH).ToString("F" + precision.ToString()));
            string str = dTemp.ToString("N1");
            return Convert.ToDouble(str);
        }
        public static double Dpi2Inch(int dpi, int precision)
        {
            // Same double rounding, but the second pass keeps two decimals (N2). For example,
            // 0.12349 with precision 4 becomes 0.1235, then 0.12.
            double dTemp = Convert.ToDouble((dpi / Const.POINT_PER_INCH).ToString("F" + precision.ToString()));
            string str = dTemp.ToString("N2");
            return Convert.ToDouble(str);
        }

        public static bPACEx4DORRAVEL.UnitType GetOSUnitType()
        {
            // The choice follows the user's current region setting.
            if (RegionInfo.CurrentRegion.IsMetric)
            {
                return bPACEx4DORRAVEL.UnitType.MM;
            }
            else
            {
                return bPACEx4DORRAVEL.UnitType.Inch;
            }
        }

        public static bool IsRangeDBSupported(string printerName)
        {
            // Only the NOTSUPPORT result counts as unsupported; any other return value is treated
            // as supported.
            return NativeMethods.TRDRV_TRCheckSupportPrinter(printerName) != (uint)TRDRV_TRCheckSupportPrinterResult.TR_CSP_RES_NOTSUPPORT;
        }

        /*
        http://stackoverflow.com/questions/520347/c-sharp-how-to-tell-if-a-directory-path-is-legal
        */
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "ULONG")]
        public static String GetFolderPath(String currentPath, String defaultPath)
        {
            // The desktop is the last resort when neither path is usable, including when
            // defaultPath is empty or unreadable.
            String m_strFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            if (IsDirectoryAvailible(currentPath) == (int)LegalDirectory.Availible)
            {
                m_strFolderPath = currentPath;
            }
            else
            {
                int iCheckResult = IsDirectoryAvailible(defaultPath);
                if (iCheckResult == (int)LegalDirectory.Availible)
                {
                    m_strFolderPath = defaultPath;
                }
                else if (iCheckResult == (int)LegalDirectory.NotExist)
                {
                    // Creation errors are ignored; defaultPath is used only if a second
                    // availability check passes.
                    try { Directory.CreateDirectory(defaultPath); }
                    catch (Exception) { }
                    if (IsDirectoryAvailible(defaultPath) == (int)LegalDirectory.Availible) m_strFolderPath = defaultPath;
                }
            }
            return m_strFolderPath;
        }
        #endregion

        #region Private methods
        // http://driverwizardplus.com/Archives/Customize-Windows-Controls-Window-System-Menu-Expansion-Bound-methods/
        public static void WindowPropertyFunction(Window wnd, Boolean bMinMax = false)
        {
            // The handle is zero until the native window has been created.
            IntPtr hwnd = new WindowInteropHelper(wnd).Handle;
            // WS_EX_DLGMODALFRAME is OR-ed into the existing extended style, so the other bits are
            // kept.
            int exstyle = NativeMethods.GetWindowLong(hwnd, GWL_EXSTYLE);
            NativeMethods.SetWindowLong(hwnd, GWL_EXSTYLE, exstyle | WS_EX_DLGMODALFRAME);
            // SWP_FRAMECHANGED makes the new style take effect. The other flags keep size,
            // position and z-order, so the zero coordinates are ignored.
            NativeMethods.SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOZORDER | SWP_FRAMECHANGED);
            IntPtr wndMenu = NativeMethods.GetSystemMenu(hwnd, 0);
            // Size is always removed from the system menu; bMinMax also removes restore, minimize
            // and maximize.
            NativeMethods.RemoveMenu(wndMenu, SC_SIZE, MF_REMOVE);
            if (bMinMax == true)
            {
                NativeMethods.RemoveMenu(wndMenu, SC_RESTORE, MF_REMOVE);
                NativeMethods.RemoveMenu(wndMenu, SC_MINIMIZE, MF_REMOVE);
                NativeMethods.RemoveMenu(wndMenu, SC_MAXIMIZE, MF_REMOVE);
            }
            hwnd = IntPtr.Zero;
        }

        public static void DoAddMove(Window wnd)
        {
            IntPtr hDlg = new WindowInteropHelper(wnd).Handle;
            if (IntPtr.Zero != hDlg)
            {
                // Passing 1 reverts the system menu to its default, which brings back commands
                // removed earlier such as Move. Size is then removed again from the fresh menu.
                NativeMethods.GetSystemMenu(hDlg, 1);
                IntPtr lSys = NativeMethods.GetSystemMenu(hDlg, 0);
                if (IntPtr.Zero != lSys)
                {
                    NativeMethods.RemoveMenu(lSys, SC_SIZE, MF_REMOVE);
                    hDlg = IntPtr.Zero;
                }
            }
        }

        public static void DoRemoveMove(Window wnd)
        {
            IntPtr hDlg = new WindowInteropHelper(wnd).Handle;
            if (IntPtr.Zero != hDlg)
            {
                IntPtr lSys = NativeMethods.GetSystemMenu(hDlg, 0);
                if (IntPtr.Zero != lSys)
                {
                    NativeMethods.RemoveMenu(lSys, SC_MOVE, MF_REMOVE); // delete the original move command
                    hDlg = IntPtr.Zero;
                }
            }
        }

        #region IsDirectoryAvailible
        /// <summary>
        /// Returns a LegalDirectory code as an int: Empty for a null or empty path, NotExist when
        /// the directory is missing, IllegalCharacters when listing its files throws for any
        /// reason, and Availible otherwise.
        /// </summary>
        private static int IsDirectoryAvailible(String strDirectoryPath)
        {
            int iResult = (int)LegalDirectory.Availible;
            if (string.IsNullOrEmpty(strDirectoryPath))
            {
                iResult = (int)LegalDirectory.Empty;
            }
                
            else if (!Directory.Exists(strDirectoryPath))
            {
                iResult = (int)LegalDirectory.NotExist;
            }
            else
            {
                try
                {
                    DirectoryInfo di = new DirectoryInfo(strDirectoryPath);
                    // Enumerating the files only probes that the directory can be read.
                    foreach (FileInfo fi in di.GetFiles("*.*"))
                    {
                    } /* do nothing */
                }
                catch (Exception)
                {
                    iResult = (int)LegalDirectory.IllegalCharacters;
                }
            }
            return iResult;
        }
        #endregion
        #endregion
    }
}
