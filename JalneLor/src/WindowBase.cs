/*
 * Base window that, once loaded, applies the configured font, right-to-left direction and combo
 * box alignment. AdjustWnd docks it according to the main window's state: a fixed strip at the
 * screen edge when the main window is maximized, hidden when it is minimized, and otherwise beside
 * it with the same top and height.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace JalneLor
{
    public class WindowBase : Window
    {
        public WindowBase()
        {
            Loaded += SetControlFont;
            Loaded += CommonFunc.SetComboBoxAlignment;
        }

        private void SetControlFont(object sender, RoutedEventArgs e)
        {
            // The font list falls back to Arial for characters the configured font lacks.
            FontFamily = new FontFamily(ConfigInfoMgr.ConfigInfo.FontType + ", Arial");
            if (ConfigInfoMgr.isRTLLanguage())
            {
                FlowDirection = FlowDirection.RightToLeft;
            }

            foreach (Control ctrl in CommonFunc.GetChildObjects<Control>(this))
            {
                ctrl.FontFamily = FontFamily;
            }
        }

        public void AdjustWnd()
        {
            if (Static.MainWindow != null)
            {
                var isRTL = ConfigInfoMgr.isRTLLanguage();
                if (WindowState.Maximized == Static.MainWindow.WindowState)
                {
                    // For example, on a 1920x1080 primary screen the strip is 320 wide at Left
                    // 1560 (Left 40 in right-to-left), with Top 40 and Height 980.
                    Width = 320;
                    if (isRTL)
                    {
                        Left = 40;
                    }
                    else
                    {
                        Left = SystemParameters.PrimaryScreenWidth - 40 - 320;
                    }
                    Top = 40;
                    Height = SystemParameters.PrimaryScreenHeight - 40 - 60;
                    WindowState = WindowState.Normal;
                }
                else if ((WindowState.Normal == Static.MainWindow.WindowState && Static.MainWindow.Top == -32000)
                         || WindowState.Minimized == Static.MainWindow.WindowState)
                {
                    Hide();
                    WindowState = WindowState.Minimized;
                }
                else
                {
                    if (Visibility == Visibility.Hidden)
                    {
                        Show();
                    }

                    if (isRTL)
                    {
                        // For example, with the main window at Left 100 and Width 800 this window
                        // goes to Left 900, or, if it is 320 wide, to Left -220 in right-to-left.
                        Left = Static.MainWindow.Left - Width;
                    }
                    else
                    {
                        Left = Static.MainWindow.Left + Static.MainWindow.Width;
                    }
                    // When the main window's height is exactly the work area height plus 7, this
                    // window moves 7 further outward.
                    if (Static.MainWindow.Height == (SystemParameters.WorkArea.Height + 7))
                    {
                        if (isRTL)
                        {
                            Left -= 7;
                        }
                        else
                        {
                            Left += 7;
                        }
                    }
                    Top = Static.MainWindow.Top;
                    Height = Static.MainWindow.Height;
                    WindowState = WindowState.Normal;
                }
            }
        }
    }
}
