/*
 * A modal picker for the cable type of a new file, with a printer choice and a checkbox for
 * whether the picker appears again. The constructor copies printer names from the caller's combo
 * box and frames the preselected template's image. Window_Loaded fills the labels from
 * configuration. Mouse handlers move a hover frame over the nine images. A click on an image
 * records its index and goes through CheckAndClose, which saves both settings to the registry and
 * closes the dialog with a true result.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace JalneLor
{
    /// <summary>
    /// Interaction logic for SelectCableTypeDlg.xaml
    /// </summary>
    public partial class SelectCableTypeDlg : PopupWnd
    {
        /// <summary>
        /// Image order matches the CableTypeInfo indices 0 to 8 used in Window_Loaded, so a
        /// position in this list is also a cable type index.
        /// </summary>
        List<Image> imageList;
        /// <summary>
        /// Stays -1 until an image is clicked; callers read it after the dialog returns.
        /// </summary>
        public int m_idxCableType = -1;

        public SelectCableTypeDlg(Window wndOwner, ComboBox cbPrinter, int idxPrinter, int iTemplate)
            : base(wndOwner)
        {
            InitializeComponent();
            imageList = new List<Image>() { i_imgGeneral, i_imgFacePlate, i_imgPatchPanel, i_imgPunchDownBlock, i_imgCableWrap, i_imgCableFlag, i_imgDiecutFlag, i_imgHeatShrinkTube, i_imgPVCTube };

            foreach (Object printer in cbPrinter.Items)
            {
                // Only the string form of each item is copied, so later reads of SelectedItem here
                // yield strings.
                i_cbPrinter.Items.Add(printer.ToString());
            }
            i_cbPrinter.SelectedIndex = idxPrinter;
            // -1 means no template, so the General image (index 0) is framed; any other value
            // indexes imageList directly and must be 0 to 8.
            if (-1 == iTemplate)
                iTemplate = 0;     // General selected
            SetBorder(i_lSelectedBorder, imageList[iTemplate]);
            // The checkbox is the inverse of the flag: checked means the dialog is not shown.
            i_cbDisplayDialogBox.IsChecked = !(Static.ShowNewDlg);

            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title = ConfigInfoMgr.UIString.SelectCableTypeDlg_Title;
            i_lbNewFile.Content = ConfigInfoMgr.UIString.SelectCableTypeDlg_NewFile;
            i_cbDisplayDialogBox.Content = ConfigInfoMgr.UIString.SelectCableTypeDlg_IsNotDisplay;
            i_lbPrinter.Content = ConfigInfoMgr.UIString.SelectCableTypeDlg_Printer;
            // CableTypeInfo needs at least nine entries, in the same order as imageList.
            i_lbGeneral.Content = ConfigInfoMgr.ConfigInfo.CableType.CableTypeInfo[0].Title;
            i_lbFacePlate.Content = ConfigInfoMgr.ConfigInfo.CableType.CableTypeInfo[1].Title;
            i_lbPatchPanel.Content = ConfigInfoMgr.ConfigInfo.CableType.CableTypeInfo[2].Title;
            i_lbPunchDownbLock.Content = ConfigInfoMgr.ConfigInfo.CableType.CableTypeInfo[3].Title;
            i_lbCableWrap.Content = ConfigInfoMgr.ConfigInfo.CableType.CableTypeInfo[4].Title;
            i_lbCableFlag.Content = ConfigInfoMgr.ConfigInfo.CableType.CableTypeInfo[5].Title;
            i_lbDiecutFlag.Content = ConfigInfoMgr.ConfigInfo.CableType.CableTypeInfo[6].Title;
            i_lbHeatShrinkTube.Content = ConfigInfoMgr.ConfigInfo.CableType.CableTypeInfo[7].Title;
            i_lbPVCTube.Content = ConfigInfoMgr.ConfigInfo.CableType.CableTypeInfo[8].Title;
        }

        private void i_cbPrinter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (-1 == i_cbPrinter.SelectedIndex || null == i_cbPrinter.SelectedItem)
                    return ;
                // CheckPrinterIsExist reports problems here by throwing, which the catch below
                // handles.
                if (!Static.MainWindow.CheckPrinterIsExist(i_cbPrinter, true))
                    return;
            }
            catch (Exception exc)
            {
                // Without a loading dialog the error is shown here, and the app closes only when
                // the message text equals UsablePrinterNotFound; otherwise the exception goes back
                // to the caller.
                if (null == Static.MainWindow.m_dlgLoading)
                {
                    Message.ErrMsg(exc.Message);
                    if (exc.Message == ConfigInfoMgr.ErrorMsg.UsablePrinterNotFound)
                        Static.MainWindow.CloseAppWithError();
                }
                else
                    throw;
            }
        }

        private void CheckAndClose()
        {
            // Setting DialogResult before Close makes ShowDialog return true.
            DialogResult = true;
            // Stores 0 when the box is checked (do not show) and 1 otherwise; SelectedItem on the
            // next line must not be null.
            Static.RegistryInfo.SetValue("CableLabel", "ShowNewDlg", (true == i_cbDisplayDialogBox.IsChecked) ? 0 : 1, true);
            Static.RegistryInfo.SetValue("CableLabeling", "Printer", i_cbPrinter.SelectedItem.ToString(), true);

            Close();
        }

        private void image_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            i_lMouseEnterBorder.Visibility = Visibility.Hidden;
        }

        private void image_MouseEnter(object sender, MouseEventArgs e)
        {
            SetBorder(i_lMouseEnterBorder, sender as Image);
        }

        private void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // IndexOf gives -1 for a sender that is not in imageList.
            m_idxCableType = imageList.IndexOf(sender as Image);
            CheckAndClose();
        }

        private void SetBorder(Label border, Image image)
        {
            border.Visibility = Visibility.Visible;
            // Shifts the frame up and left by its border width so the border sits just outside the
            // image; for example, an image margin of (20,30) with a 2-pixel border gives (18,28).
            border.Margin = new Thickness(image.Margin.Left - border.BorderThickness.Left, image.Margin.Top - border.BorderThickness.Top, 0, 0);
        }
    }
}
