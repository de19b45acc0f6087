/*
 * Modal dialog for picking a transfer ID. On load it sets localized texts, asks TransferClass for
 * the valid ID range of the current printer and sets up a spin control with that range. The
 * control's callback keeps iCurTransferId in step with the chosen value. Transfer closes with
 * DialogResult true and Cancel with false, and the chosen ID stays in the public field after the
 * dialog closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using TransferCnv;
using System.Windows.Threading;

namespace JalneLor
{
    /// <summary>
    /// TransferWnd.xaml 的互動邏輯
    /// </summary>
    public partial class TransferWnd : PopupWnd
    {
        /// <summary>
        /// Starts at 1 and is shown as the spin control's value when the window loads, so it can be
        /// set before the window is shown.
        /// </summary>
        public uint iCurTransferId = 1;

        public TransferWnd( Window wndOwner )
            : base( wndOwner )
        {
            InitializeComponent();

            cbcsv.Visibility = Static.DatabaseWnd != null ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Window_Loaded( object sender, RoutedEventArgs e )
        {
            Title = ConfigInfoMgr.UIString.TransferWnd_Title;
            NoticeInfo.Text = ConfigInfoMgr.UIString.TransferWnd_Intro;
            i_btTransfer.Content = ConfigInfoMgr.UIString.TransferWnd_Transfer;
            cbcsv.Content = ConfigInfoMgr.UIString.TransferWnd_DataBase;
            i_btCancel.Content = ConfigInfoMgr.UIString.Cancel;

            uint uiMinTransferId = 0;
            uint uiMaxTransferId = 0;
            // If the range lookup fails, IDs 1 to 99 are offered instead.
            if (!TransferClass.GetTransferIdRange(Static.bPAC.GetCurrentPrinterID(), ref uiMinTransferId, ref uiMaxTransferId))
            {
                uiMinTransferId = 1;
                uiMaxTransferId = 99;
            }

            i_scTransferId.Initial( this, i_scTransferId_UpdateValue, uiMinTransferId, uiMaxTransferId, false );
            i_scTransferId.AddUnitInfo( null, null, 0, 1, 1 );
            i_scTransferId.SetBaseValue( (double)iCurTransferId );
        }
        private object TransferWndLoadProc( object objParam )
        {
            DialogResult = true;
            return null;
        }

        private void TransferBtn_Click( object sender, RoutedEventArgs e )
        {
            DialogResult = true;
            Close();
        }

        private void CancelBtn_Click( object sender, RoutedEventArgs e )
        {
            DialogResult = false;
            Close();
        }

        private void i_scTransferId_UpdateValue( double lfBaseValue )
        {
            // Casting to uint drops the fraction, so 5.9 becomes 5.
            iCurTransferId = (uint)lfBaseValue;
        }
    }
}
