using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace JalneLor
{
    /// <summary>
    /// The label text editor: the text of the selected text object, and the serial numbering of
    /// parts of it. The text goes to the label through SerialNumberObjectMgr; a numbered part is
    /// set on a selection of the text, and the serial data window then lists the labels.
    /// </summary>
    public partial class SerialNumberCtrl : UserControl
    {
        public WndEventProc m_lpfnWndEventProc;
        public SerialNumberObjectMgr SerialNumberMgr;

        private ToggleButton m_btnSerialNumberSetting;
        private bool m_bSettingText = false;
        private bool m_bRepairing = false;
        private int m_iPreviousSerialNumberData = -1;
        private int m_iNextSerialNumberData = -1;
        /// <summary>
        /// The numbered part being set up: its index, or -1 for a new one on the selection.
        /// </summary>
        private int m_iEditedSerialNumberData = -1;
        /// <summary>
        /// The parked part that the selection holds exactly, revived with its settings, or -1.
        /// </summary>
        private int m_iRevivedSerialNumberData = -1;
        private TextPointer m_tpSettingStart;
        private TextPointer m_tpSettingEnd;

        public SerialNumberCtrl()
        {
            InitializeComponent();
        }

        public void Initial(WndEventProc lpfnWndEventProc, ToggleButton btnSerialNumberSetting)
        {
            m_lpfnWndEventProc = lpfnWndEventProc;
            m_btnSerialNumberSetting = btnSerialNumberSetting;
            SerialNumberMgr = new SerialNumberObjectMgr(i_rtbSerialNumber, SetText4TextObject, lpfnWndEventProc, RepairSerialNumberEventProc);

            i_gbSerialNumberSetting.Header = ConfigInfoMgr.UIString.SerialNumberSetting_Title;
            i_lbRange.Content = ConfigInfoMgr.UIString.SerialNumberSetting_Range;
            i_lbRange.ToolTip = ConfigInfoMgr.UIString.SerialNumberSetting_RangeIntro;
            i_lbFrom.Content = ConfigInfoMgr.UIString.SerialNumberSetting_From;
            i_lbTo.Content = ConfigInfoMgr.UIString.SerialNumberSetting_To;
            i_lbStep.Content = ConfigInfoMgr.UIString.SerialNumberSetting_Step;
            i_lbStep.ToolTip = ConfigInfoMgr.UIString.SerialNumberSetting_StepIntro;
            i_lbRepeat.Content = ConfigInfoMgr.UIString.SerialNumberSetting_Repeat;
            i_lbRepeat.ToolTip = ConfigInfoMgr.UIString.SerialNumberSetting_RepeatIntro;
            i_lbType.Content = ConfigInfoMgr.UIString.SerialNumberSetting_Type;
            i_rbH8.Content = ConfigInfoMgr.UIString.SerialNumberSetting_H8;
            i_rbH8.ToolTip = ConfigInfoMgr.UIString.SerialNumberSetting_H8Intro;
            i_rbH10.Content = ConfigInfoMgr.UIString.SerialNumberSetting_H10;
            i_rbH10.ToolTip = ConfigInfoMgr.UIString.SerialNumberSetting_H10Intro;
            i_rbH16.Content = ConfigInfoMgr.UIString.SerialNumberSetting_H16;
            i_rbH16.ToolTip = ConfigInfoMgr.UIString.SerialNumberSetting_H16Intro;
            i_btnReset.Content = ConfigInfoMgr.UIString.SerialNumberSetting_Reset;
            i_btnUpdateSerialNumberDataA.Content = ConfigInfoMgr.UIString.OK;
        }

        /// <summary>
        /// Shows a text in the editor without sending it back to the label.
        /// </summary>
        private void SetText4TextObject(string strText)
        {
            m_bSettingText = true;
            new TextRange(i_rtbSerialNumber.Document.ContentStart, i_rtbSerialNumber.Document.ContentEnd).Text = strText ?? string.Empty;
            m_bSettingText = false;
        }

        /// <summary>
        /// The manager calls this when its data no longer fit the editor: the selected object
        /// starts again from the label's text.
        /// </summary>
        private void RepairSerialNumberEventProc()
        {
            if (m_bRepairing)
            {
                return;
            }
            m_bRepairing = true;
            SerialNumberMgr.RepairSerialNumberCtrl();
            m_bRepairing = false;
        }

        public void ReloadObjects()
        {
            SerialNumberMgr.RefreshTextObject();
        }

        public void UpdateAttributeData()
        {
            SerialNumberMgr.RefreshTextObject();
            ShowSerialNumberSetting(false);
        }

        public void ClearAllSerialNumberData()
        {
            SerialNumberMgr.ClearAllSerialNumberData();
            ShowSerialNumberSetting(false);
        }

        public bool IsSerialNumberDataDestoried()
        {
            for (int i = 0; i < SerialNumberMgr.GetSerialNumberDataCountInSelectedObject(); i++)
            {
                if (SerialNumberMgr.IsSerialNumberDataDestoried(i))
                {
                    return true;
                }
            }
            return false;
        }

        private void ShowSerialNumberSetting(bool bShow)
        {
            i_gbSerialNumberSetting.Visibility = bShow ? Visibility.Visible : Visibility.Collapsed;
            if (m_btnSerialNumberSetting != null)
            {
                m_btnSerialNumberSetting.IsChecked = bShow;
            }
        }

        /// <summary>
        /// The serial number button: opens the settings of the selected text, a numbered part that
        /// is selected exactly, or closes them.
        /// </summary>
        public void i_rbSerialNumberSetting_Click()
        {
            if (i_gbSerialNumberSetting.Visibility == Visibility.Visible)
            {
                ShowSerialNumberSetting(false);
                return;
            }
            ShowSerialNumberSetting(false);

            TextSelection selection = i_rtbSerialNumber.Selection;
            if (selection.IsEmpty)
            {
                new SerialNumberNoticeDlg(Static.MainWindow).ShowDialog();
                return;
            }
            if (null != Static.DatabaseWnd)
            {
                Message.ErrMsg(ConfigInfoMgr.ErrorMsg.Serial_CloseDataBase);
                return;
            }

            m_iEditedSerialNumberData = SerialNumberMgr.IsExactlySelected(selection.Start, selection.End);
            m_iRevivedSerialNumberData = -1;
            if (m_iEditedSerialNumberData >= 0)
            {
                ShowSerialNumberData(SerialNumberMgr.GetSerialNumberDataByIndex(m_iEditedSerialNumberData));
            }
            else
            {
                if (selection.Text.Contains("\n"))
                {
                    Message.ErrMsg(ConfigInfoMgr.ErrorMsg.Serial_TextInvalid);
                    return;
                }
                if (SerialNumberMgr.GetSerialNumberDataCountInTextRange(selection.Start, selection.End) > 0)
                {
                    Message.ErrMsg(ConfigInfoMgr.ErrorMsg.Serial_SelectionExist);
                    return;
                }
                if (SerialNumberMgr.GetNextSerialNumberColorIndex() < 0)
                {
                    Message.ErrMsg(ConfigInfoMgr.ErrorMsg.Serial_FullUsed);
                    return;
                }
                // A part parked by closing the serial numbers comes back with its settings when
                // its text is selected again. One parked by an edit inside it does not: its text
                // has changed, so DisableSerialNumberDataValidity has dropped it.
                m_iRevivedSerialNumberData = SerialNumberMgr.GetDisabledSerialNumberDataIndex(selection.Start, selection.End);
                SerialNumberData parkedData = SerialNumberMgr.GetDisabledSerialNumberDataByIndex(m_iRevivedSerialNumberData);
                if (parkedData != null)
                {
                    ShowSerialNumberData(parkedData);
                }
                else
                {
                    i_tbFrom.Text = selection.Text;
                    i_tbTo.Text = selection.Text;
                    i_tbStep.Text = "1";
                    i_tbRepeat.Text = "1";
                }
            }
            m_tpSettingStart = selection.Start;
            m_tpSettingEnd = selection.End;
            ShowSerialNumberSetting(true);
            UpdatePreview();
        }

        private void ShowSerialNumberData(SerialNumberData serialNumberData)
        {
            i_tbFrom.Text = serialNumberData.StartText;
            i_tbTo.Text = serialNumberData.EndText;
            i_tbStep.Text = serialNumberData.StepSize.ToString();
            i_tbRepeat.Text = serialNumberData.CopyCount.ToString();
            i_rbH8.IsChecked = Radix.Oct == serialNumberData.Radix;
            i_rbH10.IsChecked = Radix.Dec == serialNumberData.Radix;
            i_rbH16.IsChecked = Radix.Hex == serialNumberData.Radix;
        }

        private Radix GetRadix()
        {
            if (i_rbH8.IsChecked == true)
            {
                return Radix.Oct;
            }
            return (i_rbH16.IsChecked == true) ? Radix.Hex : Radix.Dec;
        }

        /// <summary>
        /// The characters that count up in each radix, as SerialNumberDataWnd steps them.
        /// </summary>
        private static bool IsSerialNumberText(string strText, Radix radix)
        {
            switch (radix)
            {
                case Radix.Oct:
                    return strText.All(c => c >= '0' && c <= '7');
                case Radix.Hex:
                    return strText.All(c => (c >= '0' && c <= '9') || (c >= 'A' && c <= 'F'));
                default:
                    return strText.All(c => char.IsAsciiLetterOrDigit(c));
            }
        }

        private void SerialNumberSetting_Changed(object sender, RoutedEventArgs e)
        {
            UpdatePreview();
        }

        private void UpdatePreview()
        {
            if (ConfigInfoMgr.UIString == null || i_tbPreview == null)
            {
                return;
            }
            i_tbPreview.Text = string.Format(ConfigInfoMgr.UIString.SerialNumberSetting_RangePreview, i_tbFrom.Text, i_tbTo.Text) + "\n"
                + string.Format(ConfigInfoMgr.UIString.SerialNumberSetting_StepPreview, i_tbStep.Text) + "\n"
                + string.Format(ConfigInfoMgr.UIString.SerialNumberSetting_RepeatPreview, i_tbRepeat.Text);
        }

        private void i_btnReset_Click(object sender, RoutedEventArgs e)
        {
            i_tbFrom.Text = new TextRange(m_tpSettingStart, m_tpSettingEnd).Text;
            i_tbTo.Text = i_tbFrom.Text;
            i_tbStep.Text = "1";
            i_tbRepeat.Text = "1";
            i_rbH10.IsChecked = true;
        }

        /// <summary>
        /// Numbers the selected part from From to To: the part shows From, the manager keeps the
        /// settings, and the serial data window lists the labels.
        /// </summary>
        private void i_btnUpdateSerialNumberDataA_Click(object sender, RoutedEventArgs e)
        {
            if (i_gbSerialNumberSetting.Visibility != Visibility.Visible)
            {
                return;
            }
            Radix radix = GetRadix();
            int nStepSize, nCopyCount;
            string strStartText = i_tbFrom.Text, strEndText = i_tbTo.Text;
            if (strStartText.Length == 0 || strStartText.Length != strEndText.Length
                || !IsSerialNumberText(strStartText, radix) || !IsSerialNumberText(strEndText, radix)
                || !int.TryParse(i_tbStep.Text, out nStepSize) || nStepSize < 1
                || !int.TryParse(i_tbRepeat.Text, out nCopyCount) || nCopyCount < 1)
            {
                Message.ErrMsg(ConfigInfoMgr.ErrorMsg.Serial_StartOrEndInvalid);
                return;
            }

            // Writing the first value and colouring the part change the editor: that is not typing.
            TextRange trPart = new TextRange(m_tpSettingStart, m_tpSettingEnd);
            m_bSettingText = true;
            trPart.Text = strStartText;
            bool bRevive = m_iEditedSerialNumberData < 0 && m_iRevivedSerialNumberData >= 0;
            int iSerialNumberData = bRevive ? m_iRevivedSerialNumberData : m_iEditedSerialNumberData;
            SerialNumberData serialNumberData = bRevive ? SerialNumberMgr.GetDisabledSerialNumberDataByIndex(iSerialNumberData) : SerialNumberMgr.GetSerialNumberDataByIndex(iSerialNumberData);
            SerialNumberMgr.SetSerialNumberData(iSerialNumberData, bRevive, trPart.Start, trPart.End, radix, strStartText, strEndText, nStepSize, nCopyCount);
            if (serialNumberData != null)
            {
                // A part set again or revived holds the value just written, so it is not destroyed.
                serialNumberData.TextStart = trPart.Start;
                serialNumberData.TextEnd = trPart.End;
                serialNumberData.Text = strStartText;
            }
            SerialNumberMgr.UpdateSerialNumberDataTextByIndex(-1, -1);
            SerialNumberMgr.UpdateSerialNumberDataPreview();
            m_bSettingText = false;
            SerialNumberMgr.SetTextObjectContentByIndex(SerialNumberMgr.SelectedTextObject, GetEditorText(), false, false, false);
            ShowSerialNumberSetting(false);
            Static.MainWindow.ChangeSerialNumberDataWndStatus(true, true);
        }

        /// <summary>
        /// The editor's text as the manager keeps a Document: line breaks as "\r\n", without the
        /// final paragraph break.
        /// </summary>
        private string GetEditorText()
        {
            string strText = new TextRange(i_rtbSerialNumber.Document.ContentStart, i_rtbSerialNumber.Document.ContentEnd).Text;
            if (strText.EndsWith("\r\n"))
            {
                strText = strText.Substring(0, strText.Length - 2);
            }
            return strText;
        }

        private void i_rtbSerialNumber_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Control
                && (e.Key == Key.B || e.Key == Key.I || e.Key == Key.U || e.Key == Key.Oem4 || e.Key == Key.Oem6))
            {
                m_lpfnWndEventProc(WndEvent.SerialNumberRTBKeyEvent4Ctrl, e.Key);
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Enter)
            {
                // Without a selection, the character that Backspace or Delete removes is the edit.
                TextSelection selection = i_rtbSerialNumber.Selection;
                TextPointer tpEditStart = selection.Start, tpEditEnd = selection.End;
                if (selection.IsEmpty && e.Key == Key.Back)
                {
                    tpEditStart = selection.Start.GetNextInsertionPosition(LogicalDirection.Backward) ?? tpEditStart;
                }
                else if (selection.IsEmpty && e.Key == Key.Delete)
                {
                    tpEditEnd = selection.End.GetNextInsertionPosition(LogicalDirection.Forward) ?? tpEditEnd;
                }
                e.Handled = IsEditBlocked(tpEditStart, tpEditEnd);
            }
        }

        private void i_rtbSerialNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = IsEditBlocked(i_rtbSerialNumber.Selection.Start, i_rtbSerialNumber.Selection.End);
        }

        /// <summary>
        /// Cutting or pasting edits the selection as typing does.
        /// </summary>
        private void i_rtbSerialNumber_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Cut || e.Command == ApplicationCommands.Paste)
            {
                e.Handled = IsEditBlocked(i_rtbSerialNumber.Selection.Start, i_rtbSerialNumber.Selection.End);
            }
        }

        /// <summary>
        /// A numbered part can't be typed over: a selection that holds one blocks the edit. An edit
        /// inside a part parks it, so its text turns plain until it is selected and set again. The
        /// parts around the edit are kept for the manager to repair after it.
        /// </summary>
        private bool IsEditBlocked(TextPointer tpEditStart, TextPointer tpEditEnd)
        {
            if (SerialNumberMgr.IsReadOnly4RTB(i_rtbSerialNumber))
            {
                return true;
            }
            m_bSettingText = true;
            SerialNumberMgr.DisableSerialNumberData(tpEditStart, tpEditEnd);
            m_bSettingText = false;
            m_iPreviousSerialNumberData = -1;
            m_iNextSerialNumberData = -1;
            SerialNumberMgr.IsAtBoundaryOfSerialNumberData(i_rtbSerialNumber.Selection, ref m_iPreviousSerialNumberData, ref m_iNextSerialNumberData);
            return false;
        }

        private void i_rtbSerialNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_bSettingText || SerialNumberMgr == null)
            {
                return;
            }
            // Parked parts follow the edit; the numbered parts are trimmed back to their own text
            // and repainted. Neither is typing.
            m_bSettingText = true;
            SerialNumberMgr.DisableSerialNumberDataValidity(i_rtbSerialNumber.CaretPosition);
            bool bNumbered = SerialNumberMgr.GetSerialNumberDataCountInSelectedObject() > 0;
            if (bNumbered)
            {
                SerialNumberMgr.UpdateSerialNumberDataPreviewEx(m_iPreviousSerialNumberData, m_iNextSerialNumberData);
            }
            m_bSettingText = false;
            m_iPreviousSerialNumberData = -1;
            m_iNextSerialNumberData = -1;
            SerialNumberMgr.SetTextObjectContentByIndex(SerialNumberMgr.SelectedTextObject, GetEditorText(), false, false, false);
            // The serial table prints every object, numbered or not.
            if (bNumbered || null != Static.SerialNumberDataWnd)
            {
                Static.MainWindow.ChangeSerialNumberDataWndStatus(true, true, true);
            }
        }
    }
}
