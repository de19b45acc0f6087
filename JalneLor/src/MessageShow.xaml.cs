/*
 * A dialog that stands in for MessageBox. It takes a message, a caption, a button set, an image
 * kind and an owner, and returns the button pressed as a MessageBoxResult. The constructor only
 * stores these values. Window_Loaded then applies the caption, the message and the localized
 * button labels, shows the buttons for the chosen set and picks a system icon. Each button handler
 * records its result in MBR and closes the window, so closing any other way leaves MBR at None.
 * Closing also clears Message.ms.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Diagnostics.CodeAnalysis;


namespace JalneLor
{
    /// <summary>
    /// Interaction logic for MessageShow.xaml
    /// </summary>
    public partial class MessageShow : PopupWnd
    {
        private string Msg;

        private string Caption;

    

        private MessageBoxButton MBB;

        private MessageBoxImage MBI;

        public MessageBoxResult MBR
        {
            get;
            set;
        }

        /// <summary>
        /// With no owner the dialog centers on the screen; otherwise it centers over the owner.
        /// </summary>
        public MessageShow(string msg, string caption, MessageBoxButton mbb, MessageBoxImage mbi, Window wndOwner) : base(wndOwner)
        {
            InitializeComponent();
            if (wndOwner == null)
            {
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            }
            else
            {
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            }
            // None stays the result unless a button handler replaces it.
            MBR = MessageBoxResult.None;
            Msg = msg;
            Caption = caption;
            MBB = mbb;
            MBI = mbi;
        }

        private void SetIcon()
        {
            System.Drawing.Icon i = null;

            // Error and Stop share Hand's value, Warning shares Exclamation's, and Information
            // shares Asterisk's, so these cases cover every named MessageBoxImage; any other value
            // leaves the image unchanged.
            switch (MBI)
            {
                case MessageBoxImage.Hand:
                    i = System.Drawing.SystemIcons.Error;
                    break;
                case MessageBoxImage.Question:
                    i = System.Drawing.SystemIcons.Question;
                    break;
                case MessageBoxImage.Exclamation:
                    i = System.Drawing.SystemIcons.Warning;
                    break;
                case MessageBoxImage.None:
                case MessageBoxImage.Asterisk:
                    i = System.Drawing.SystemIcons.Information;
                    break;
                default:
                    break;
            }

            if (i != null)
            {
                // Int32Rect.Empty takes the whole icon rather than a sub-rectangle.
                image.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(i.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
        }

        private void ShowBtn()
        {
            // Only the grids for the chosen set are made visible here. IsDefault makes Enter press
            // a button and IsCancel makes Esc press one. For YesNo, Esc therefore gives No, while
            // for YesNoCancel the No button has neither role.
            switch (MBB)
            {
                case MessageBoxButton.OK:
                    {
                        GridOK.Visibility = Visibility.Visible;
                        BtnOK.IsDefault = true;
                    }
                    break;
                case MessageBoxButton.OKCancel:
                    {
                        GridOK.Visibility = Visibility.Visible;
                        BtnOK.IsDefault = true;

                        GridCancel.Visibility = Visibility.Visible;
                        BtnCancel.IsCancel = true;
                    }
                    break;
                case MessageBoxButton.YesNo:
                    {
                        GridYes.Visibility = Visibility.Visible;
                        BtnYes.IsDefault = true;

                        GridNO.Visibility = Visibility.Visible;
                        BtnNO.IsCancel = true;
                    }
                    break;
                case MessageBoxButton.YesNoCancel:
                    {
                        GridYes.Visibility = Visibility.Visible;
                        BtnYes.IsDefault = true;

                        GridNO.Visibility = Visibility.Visible;

                        GridCancel.Visibility = Visibility.Visible;
                        BtnCancel.IsCancel = true;
                    }
                    break;
                default:
                    break;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Texts are applied at load, so values passed to the constructor are shown even though
            // the XAML is built first.
            Title = Caption;
            messageText.Text = Msg;

            BtnYes.Content = ConfigInfoMgr.UIString.Yes;
            BtnNO.Content = ConfigInfoMgr.UIString.NO;
            BtnOK.Content = ConfigInfoMgr.UIString.OK;
            BtnCancel.Content = ConfigInfoMgr.UIString.Cancel;

            ShowBtn();
            SetIcon();
        }

        /// <summary>
        /// The new method hides Window.ShowDialog, which returns bool?; a call through a Window
        /// reference reaches the base method and never sees MBR.
        /// </summary>
        public new MessageBoxResult ShowDialog()
        {
            base.ShowDialog();
            return MBR;
        }

        private void BtnYes_Click(object sender, RoutedEventArgs e)
        {
            MBR = MessageBoxResult.Yes;
            Close();
        }

        private void BtnNO_Click(object sender, RoutedEventArgs e)
        {
            MBR = MessageBoxResult.No;
            Close();
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            MBR = MessageBoxResult.OK;
            Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            MBR = MessageBoxResult.Cancel;
            Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every close path, whether a button or the window's own close.
            Message.ms = null;
        }
    }
}
