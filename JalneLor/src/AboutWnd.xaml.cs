/*
 * Shows an about dialog owned by another window: once the native window exists it drops the system
 * menu, on load it fills its labels from the version text given to the constructor and from
 * localized strings, and its OK button closes it.
 */
using System.Windows;
using System.Windows.Interop;
using System;
using System.Windows.Controls;

namespace JalneLor
{
    /// <summary>
    /// AboutWnd.xaml の相互作用ロジック
    /// ・フレームのスタイルを「システムメニュー無し」にする
    /// ・[OK] ボタンを押したらウインドウを閉じる
    /// </summary>
    public partial class AboutWnd : PopupWnd
    {
        /// <summary>
        /// Win32 index of the window style word and the system-menu style bit; clearing this bit
        /// removes the title-bar menu together with its close button.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            // Reads the current style, masks out only WS_SYSMENU and writes it back, so every
            // other style bit stays as it was.
            NativeMethods.SetWindowLong(hwnd, GWL_STYLE,
                            NativeMethods.GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
            hwnd = IntPtr.Zero;
        }

        private string VersionInfoContent = string.Empty;

        public AboutWnd(Window wndOwner, string _VersionInfoContent)
            : base(wndOwner)
        {
            VersionInfoContent = _VersionInfoContent;

            InitializeComponent();  // 初期化メソッドを実行し、XAMLに記述したUIオブジェクトを初期配置。
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The version text passed in comes first, then a line break, then the localized about
            // text.
            AboutInfo.Content = VersionInfoContent + "\r\n" + ConfigInfoMgr.UIString.AboutWnd_Info;

            AboutInfo_url.Content = ConfigInfoMgr.UIString.AboutWnd_Link;

            i_btopenclose.Content = ConfigInfoMgr.UIString.OK;

            FlowDirection = FlowDirection.LeftToRight;
        }

        // [OK] ボタンを押して閉じる
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
