/*
 * Base for popups that turns off dropping on the main window while open, and turns it back on
 * after closing once the main window reports no popup left.
 */
using System;
using System.Windows;
namespace JalneLor
{
    public class PopupWnd : WindowBase
    {
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            CommonFunc.WindowPropertyFunction(this, true);
            // The handler is hooked here, so a popup that is never shown leaves AllowDrop off.
            Closed += PopupWnd_Closed;
        }

        public PopupWnd(Window wndOwner)
        {
            Owner = wndOwner;
            Static.MainWindow.AllowDrop = false;
        }

        private void PopupWnd_Closed(object sender, EventArgs e)
        {
            if (!Static.MainWindow.HasPopupWindow)
            {
                Static.MainWindow.AllowDrop = true;
            }
        }
    }
}
