/*
 * A modal wait dialog that runs a supplied method with one parameter, closes itself when done, and
 * returns the method's result from ShowDialogEx. When the window loads, a worker thread starts.
 * That thread either runs the method itself or queues it to the UI dispatcher, and then queues
 * Close. With low priority set, both are queued at Input priority. Closing joins the worker, and
 * the title-bar system menu and Alt+F4 are disabled so the user cannot close the dialog early.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;

namespace JalneLor
{
    public partial class LoadingDlg : PopupWnd
    {
        private System.Threading.Thread m_threadDoSomething = null; 
        private lpfnMethod4LoadingDlg m_lpfnMethod = null;
        private object m_objParam = null;
        private bool m_bIsLogicProc = false;
        private bool lowPriority = false;
        /// <summary>
        /// Written by the task and read after ShowDialog returns; it stays null when no method was
        /// given.
        /// </summary>
        private object m_objRes = null;

        public LoadingDlg(lpfnMethod4LoadingDlg lpfnMethod, object objParam, bool bIsLogicProc, bool _lowPriority = false)
            : base(Static.MainWindow)
        {
            m_lpfnMethod = lpfnMethod;
            m_objParam = objParam;
            m_bIsLogicProc = bIsLogicProc;
            lowPriority = _lowPriority;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            m_threadDoSomething = new Thread(ThreadProc);
            m_threadDoSomething.Start();
            Thread.Sleep(1);
        }

        void BeginInvoke(Action action)
        {
            // Input priority sits below the default Normal priority, so layout and pending input
            // are handled before the queued work.
            if (lowPriority)
                Dispatcher.BeginInvoke(action, System.Windows.Threading.DispatcherPriority.Input);
            else
                Dispatcher.BeginInvoke(action);

        }

        private void ThreadProc()
        {
			Action task = () => {
				if(m_lpfnMethod != null)
					m_objRes = m_lpfnMethod(m_objParam); 
			};
			// For a logic proc the method runs on the worker thread and must not touch UI objects;
			// otherwise it runs on the UI thread through the dispatcher.
			if(m_bIsLogicProc)
				task();
			else
				BeginInvoke(task);
			// Close is queued after the task at the same priority, and the dispatcher runs them in
			// order, so the task always finishes before the dialog closes.
			BeginInvoke(new Action(()=> Close()));
        }

        public object ShowDialogEx()
        {
            ShowDialog();
            return m_objRes;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // By now the worker has either queued everything or returned from the method, so Join
            // waits at most for the thread to exit.
            if (m_threadDoSomething != null)
            {
                m_threadDoSomething.Join();
                m_threadDoSomething = null;
            }
        }

        #region Disable Alt+F4
        /// <summary>
        /// GWL_STYLE
        /// </summary>
        const int GWL_STYLE = -16;
        /// <summary>
        /// WS_SYSMENU
        /// </summary>
        const int WS_SYSMENU = 0x00080000;

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            // Clearing WS_SYSMENU from the window style removes the system menu and its close
            // button.
            NativeMethods.SetWindowLong(hwnd, GWL_STYLE, NativeMethods.GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
            hwnd = IntPtr.Zero;
        }

        private void load_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Alt+F4 arrives as a system key, so the check uses SystemKey instead of Key.
            if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == System.Windows.Input.Key.F4)
            {
                e.Handled = true;
            }
        }
        #endregion
    }
}
