/*
 * A notice dialog with a single OK button that closes it. Window_Loaded sets the title, message
 * and button text from configuration. Setting DataContext to the dialog itself lets bindings read
 * SerialNoticeImage, which returns the RTL image path for right-to-left languages.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace JalneLor
{
    /// <summary>
    /// Serial Number Notice Dialog
    /// </summary>
    public partial class SerialNumberNoticeDlg : PopupWnd
    {
        public SerialNumberNoticeDlg(Window wndOwner)
            : base(wndOwner)
        {
            InitializeComponent();
            // Must follow InitializeComponent so that bindings declared in the markup resolve
            // against this instance.
            DataContext = this;
        }

        /// <summary>
        /// Exit the dialog box.
        /// </summary>
        private void i_btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title = ConfigInfoMgr.UIString.SerialNumberNotice_Title;
            i_lNoticeMsg.Text = ConfigInfoMgr.UIString.SerialNumberNotice_Intro;
            i_btnOK.Content = ConfigInfoMgr.UIString.OK;
        }

        public string SerialNoticeImage
        {
            get
            {
                // Both paths are relative.
                if (!ConfigInfoMgr.isRTLLanguage())
                    return @"Resources\serialize_error_image.png";
                else
                    return @"Resources\serialize_error_image_RTL.png";
            }
        }
    }
}
