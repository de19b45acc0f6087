/*
 * Shows a startup window while a supplied callback runs on a background thread, then closes the
 * window from the UI thread once the callback returns. The window's system menu and Alt+F4 are
 * suppressed, so only the finished callback closes it. Static holds shared window references and
 * the printer interface, plus settings stored in the registry under "CableLabel".
 */
using System;
using System.Linq;
using System.Windows;
using bPACEx4DORRAVEL;

namespace JalneLor
{
    /// <summary>
    /// StartUpDlg.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class StartUpDlg : Window
    {
        const int GWL_STYLE = -16;
        const int WS_SYSMENU = 0x00080000;

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            IntPtr hWnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            // Clearing the WS_SYSMENU bit removes the system menu and title-bar close button; this
            // must happen here because the window handle exists only once the source is
            // initialized.
            NativeMethods.SetWindowLong(hWnd, GWL_STYLE, NativeMethods.GetWindowLong(hWnd, GWL_STYLE) & ~WS_SYSMENU);
        }

        StartUpProc m_lpfnStartUpProc;
        System.Threading.Thread threadStartUp;
        string VersionInfoContent = string.Empty;

        public StartUpDlg(StartUpProc lpfnStartUpProc, string _VersionInfoContent)
        {
            m_lpfnStartUpProc = lpfnStartUpProc;
            VersionInfoContent = _VersionInfoContent;

            threadStartUp = new System.Threading.Thread(this.ThreadProc);
            threadStartUp.Start();

            // Spins until the worker reports alive, then sleeps 1 ms to yield, so the callback is
            // already running while InitializeComponent builds the window.
            do
            {
            }
            while (!threadStartUp.IsAlive);

            System.Threading.Thread.Sleep(1);

            InitializeComponent();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Waits for the worker to finish; ThreadProc posts Close only after the callback
            // returns, so the thread is normally at its end here.
            threadStartUp.Join();
            threadStartUp = null;
        }

        private void ThreadProc()
        {
            if (m_lpfnStartUpProc != null)
            {
                m_lpfnStartUpProc();
            }

            // Close must run on the window's own thread, so it is queued to the dispatcher rather
            // than called from the worker.
            this.Dispatcher.BeginInvoke(new Action(() => { this.Close(); }));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The label exists only after InitializeComponent, so the text kept from the
            // constructor is applied at Loaded.
            VersionInfo.Content = VersionInfoContent;
        }

        private void startup_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Alt+F4 arrives as a system key, so the real key is in SystemKey; marking it handled
            // keeps the window open.
            if ((System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Alt) 
                && (e.SystemKey == System.Windows.Input.Key.F4))
            {
                e.Handled = true;
                return;
            }
        }
    }

    class Static
    {
        public static MainWindow MainWindow;
        public static DataBaseWndBase DatabaseWnd;
        public static SerialNumberDataWnd SerialNumberDataWnd;
        /// <summary>
        /// The as cast gives null when DatabaseWnd holds the other window type, and DatabaseRange
        /// behaves the same way.
        /// </summary>
        public static DataBaseWnd DatabaseBind { get { return DatabaseWnd as DataBaseWnd; } }
        public static DataBaseRangeWnd DatabaseRange { get { return DatabaseWnd as DataBaseRangeWnd; } }

        public static bool GoogleAnalytics = false;

        public static bPACInterface bPAC;
        public static RegistryInfoMgr RegistryInfo;

        public static bool ShowNewDlg
        {
            get
            {
                // A missing value defaults to 1, so the dialog shows until it is switched off.
                return 1 == Static.RegistryInfo.GetValue<int>("CableLabel", "ShowNewDlg", 1);
            }
            set
            {
                Static.RegistryInfo.SetValue<int>("CableLabel", "ShowNewDlg", (value ? 1 : 0), true);
            }
        }

        public static DatabaseConnectionMode Database_ConnectionMode
        {
            get
            {
                return (DatabaseConnectionMode)Static.RegistryInfo.GetValue<int>("CableLabel", "ConnectionMode", (int)DatabaseConnectionMode.BindingColumn);
            }

            set
            {
                Static.RegistryInfo.SetValue<int>("CableLabel", "ConnectionMode", (int)value, false);
            }
        }

        public static string Language
        {
            get
            {
                return Static.RegistryInfo.GetValue<string>("CableLabel", "Language", ConfigInfoMgr.GetLocalLanguage());
            }

            set
            {
                Static.RegistryInfo.SetValue<string>("CableLabel", "Language", value, false);
            }
        }

        public static string Database_FilePath = string.Empty;

        public static bool Database_HDR = true;

        public static bool Database_AutoMatch = true;

        /// <summary>
        /// Evaluated on each access from the current printer name, so bPAC must be set first.
        /// </summary>
        public static bool Database_IsRangeDBSupported { get { return CommonFunc.IsRangeDBSupported(bPAC.GetCurrentPrinterName()); } }
    }
}
