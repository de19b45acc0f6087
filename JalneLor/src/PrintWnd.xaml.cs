/*
 * Dialog that shows the printer's name and port and offers the cut options it supports. It also
 * reads the copy count or, when a database is bound or serial numbering is open, the record range
 * or the serial count. Window_Loaded fills the controls from the printer's saved UserSetting and
 * decides which groups are shown. The Print click reads back only the shown groups into that
 * setting, then calls MainWindow.print with the printer. The window closes only when print reports
 * success, so after a failure the choices stay on screen.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using bPACEx4DORRAVEL;
using bpaccable;

namespace JalneLor
{
    /// <summary>
    /// Print options: the cut options the printer supports, the copy count, and which records a
    /// bound database or serial numbering prints. Print hands them to MainWindow.print.
    /// </summary>
    public partial class PrintWnd : PopupWnd
    {
        private readonly PrinterInfo m_printer;
        /// <summary>
        /// Each entry links a cut option's flag to its check box, so loading and printing walk the
        /// same seven pairs; a new option needs only a new entry here.
        /// </summary>
        private readonly Dictionary<PrintOptionConstants, CheckBox> m_dictCutOption;

        public PrintWnd(Window wndOwner, PrinterInfo printer)
            : base(wndOwner)
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            m_printer = printer;
            m_dictCutOption = new Dictionary<PrintOptionConstants, CheckBox>
            {
                { PrintOptionConstants.bpoAutoCut, i_cbAutoCut },
                { PrintOptionConstants.bpoHalfCut, i_cbHalfCut },
                { PrintOptionConstants.bpoChainPrint, i_cbChainPrinting },
                { PrintOptionConstants.bpoSpecialTape, i_cbSpecialTape },
                { PrintOptionConstants.bpoMirroring, i_cbMirrorPrinting },
                { PrintOptionConstants.bpoCutMark, i_cbCutMark },
                { PrintOptionConstants.bpoQuality, i_cbQuality },
            };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title = ConfigInfoMgr.UIString.PrintWnd;
            i_gbPrinter.Header = ConfigInfoMgr.UIString.PrintWnd_Printer;
            i_lbPrinterName.Content = ConfigInfoMgr.UIString.PrintWnd_PrinterName;
            i_lbPrinterNameValue.Content = m_printer.PrinterName;
            i_lbLocation.Content = ConfigInfoMgr.UIString.PrintWnd_Location;
            i_lbLocationValue.Content = m_printer.Port;
            i_gbOption.Header = ConfigInfoMgr.UIString.PrintWnd_Option;
            i_cbAutoCut.Content = ConfigInfoMgr.UIString.PrintWnd_CutOptions_AutoCut;
            i_cbHalfCut.Content = ConfigInfoMgr.UIString.PrintWnd_CutOptions_HalfCut;
            i_cbChainPrinting.Content = ConfigInfoMgr.UIString.PrintWnd_CutOptions_ChainPrinting;
            i_cbSpecialTape.Content = ConfigInfoMgr.UIString.PrintWnd_CutOptions_SpecialTape;
            i_cbMirrorPrinting.Content = ConfigInfoMgr.UIString.PrintWnd_CutOptions_MirrorPrinting;
            i_cbCutMark.Content = ConfigInfoMgr.UIString.PrintWnd_CutOptions_CutMark;
            i_cbQuality.Content = ConfigInfoMgr.UIString.PrintWnd_CutOptions_Quality;
            i_gbCopyCount.Header = ConfigInfoMgr.UIString.PrintWnd_CopyCountTitle;
            i_lbCopyCount.Content = ConfigInfoMgr.UIString.PrintWnd_CopyCount;
            i_gbRecordRange.Header = ConfigInfoMgr.UIString.PrintWnd_RecordRange;
            i_rbAllRecords.Content = ConfigInfoMgr.UIString.PrintWnd_AllRecords;
            i_rbCurrentRecord.Content = ConfigInfoMgr.UIString.PrintWnd_CurrentRecord;
            i_rbMarkedRecord.Content = ConfigInfoMgr.UIString.PrintWnd_MarkedRecord;
            i_rbCustomRange.Content = ConfigInfoMgr.UIString.PrintWnd_CustomRange;
            i_lbRangeFrom.Content = ConfigInfoMgr.UIString.PrintWnd_RangeFrom;
            i_lbRangeTo.Content = ConfigInfoMgr.UIString.PrintWnd_RangeTo;
            i_lbRangeEvery.Content = ConfigInfoMgr.UIString.PrintWnd_RangeEvery;
            i_gbRecordCount.Header = ConfigInfoMgr.UIString.PrintWnd_RecordCountTitle;
            i_lbRecordCount.Content = ConfigInfoMgr.UIString.PrintWnd_RecordCount;
            i_btnPrint.Content = ConfigInfoMgr.UIString.PrintWnd_Print;
            i_btnCancel.Content = ConfigInfoMgr.UIString.Cancel;

            // Only the cut options the printer supports are offered.
            foreach (KeyValuePair<PrintOptionConstants, CheckBox> cutOption in m_dictCutOption)
            {
                // A hidden box still takes its saved state, but Print ignores it because it checks
                // support again.
                cutOption.Value.Visibility = m_printer.SupportOption.HasFlag(cutOption.Key) ? Visibility.Visible : Visibility.Collapsed;
                cutOption.Value.IsChecked = m_printer.UserSetting.Option.HasFlag(cutOption.Key);
            }

            // The copy count control is set up with 1 and the printer's MaxPage and starts at the
            // saved copy count.
            i_scCopyCount.Initial(this, null, 1, m_printer.MaxPage, true);
            i_scCopyCount.AddUnitInfo(null, null, 0, 1, 1);
            i_scCopyCount.SetBaseValue(m_printer.UserSetting.Copy);

            // A bound database wins over serial numbering: the serial count group is set up only
            // when no binding exists.
            if (null != Static.DatabaseBind && Static.DatabaseBind.IsHasBinding())
            {
                // Each record prints the copies the database window gives it.
                int iRecordCount = Static.DatabaseBind.Sourcedata.Datatable.Rows.Count;
                // Hiding the copy group also keeps Print from overwriting the saved Copy value.
                i_gbCopyCount.Visibility = Visibility.Collapsed;
                i_gbRecordRange.Visibility = Visibility.Visible;
                // The custom range starts as every row; for a table of 25 rows it reads 1 to 25.
                i_tbRangeFrom.Text = "1";
                i_tbRangeTo.Text = iRecordCount.ToString();
                i_lbRangeRecords.Content = string.Format(ConfigInfoMgr.UIString.PrintWnd_RangeRecords, iRecordCount);
            }
            else if (null != Static.SerialNumberDataWnd)
            {
                i_gbRecordCount.Visibility = Visibility.Visible;
                i_scRecordCount.Initial(this, null, 1, m_printer.MaxPage, true);
                i_scRecordCount.AddUnitInfo(null, null, 0, 1, 1);
                i_scRecordCount.SetBaseValue(m_printer.UserSetting.SerialNumberCount);
            }
        }

        /// <summary>
        /// Text that isn't a whole number gives 0, so "" and "3a" both become 0; no range is
        /// checked here.
        /// </summary>
        private static int ReadRangeNumber(TextBox tbNumber)
        {
            int iNumber;
            return int.TryParse(tbNumber.Text, out iNumber) ? iNumber : 0;
        }

        private void i_btnPrint_Click(object sender, RoutedEventArgs e)
        {
            PrintUserSetting userSetting = m_printer.UserSetting;
            // The option starts from the default flag and gains each supported, checked option;
            // for example, Auto cut and Half cut checked on a printer that supports both give the
            // default combined with both flags.
            PrintOptionConstants option = PrintOptionConstants.bpoDefault;
            foreach (KeyValuePair<PrintOptionConstants, CheckBox> cutOption in m_dictCutOption)
            {
                if (m_printer.SupportOption.HasFlag(cutOption.Key) && cutOption.Value.IsChecked == true)
                {
                    option |= cutOption.Key;
                }
            }
            userSetting.Option = option;
            if (i_gbCopyCount.Visibility == Visibility.Visible)
            {
                // Read only while the copy group is shown; the cast drops any fraction the
                // control's value carries.
                userSetting.Copy = (int)i_scCopyCount.GetBaseValue();
            }

            if (i_gbRecordRange.Visibility == Visibility.Visible)
            {
                // The radio buttons are read in the order All, Marked, Custom range; any other
                // state, including none checked, counts as the current record.
                if (i_rbAllRecords.IsChecked == true)
                    userSetting.Printwhatdata = PrintWhatData.All;
                else if (i_rbMarkedRecord.IsChecked == true)
                    userSetting.Printwhatdata = PrintWhatData.Marked;
                else if (i_rbCustomRange.IsChecked == true)
                    userSetting.Printwhatdata = PrintWhatData.Range;
                else
                    userSetting.Printwhatdata = PrintWhatData.Current;
                // The three range numbers are stored whatever mode was chosen.
                userSetting.PrintRangeFrom = ReadRangeNumber(i_tbRangeFrom);
                userSetting.PrintRangeTo = ReadRangeNumber(i_tbRangeTo);
                userSetting.PrintRangeEvery = ReadRangeNumber(i_tbRangeEvery);
            }
            if (i_gbRecordCount.Visibility == Visibility.Visible)
            {
                // As with the copy count, the cast drops any fraction.
                userSetting.SerialNumberCount = (int)i_scRecordCount.GetBaseValue();
            }

            // On false the window stays open with the user's choices.
            if (Static.MainWindow.print(m_printer))
            {
                Close();
            }
        }
    }
}
