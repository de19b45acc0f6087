/*
 * Shows and edits the length, auto-length and orientation settings of a general label, writing
 * changes to Static.bPAC and reading them back. InitialCtrl must run first. It sets the captions,
 * hands its controls to the inherited AttributeUnit fields, wires the handlers and sets up the
 * length spin box. UpdateAttributeData then fills the controls from bPAC. Length edits go through
 * the spin box callback, which stores the truncated value and then shows bPAC's preview length.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using bPACEx4DORRAVEL;

namespace JalneLor
{
    /// <summary>
    /// LabelSettings4GeneralCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class LabelSettings4GeneralCtrl : AttributeUnit
    {
        public LabelSettings4GeneralCtrl()
        {
            InitializeComponent();
        }

        public override void InitialCtrl()
        {
            //初始化標題名稱
            i_generalGB.Header = ConfigInfoMgr.UIString.LabelSetting_Title;
            i_Doc_Length.Content = ConfigInfoMgr.UIString.LabelSetting_LabelLength;
            i_cbAutoLength.Content = ConfigInfoMgr.UIString.LabelSetting_Auto;
            i_Doc_Width.Content = ConfigInfoMgr.UIString.LabelSetting_Width;
            i_btnMediaCheck.Content = ConfigInfoMgr.UIString.LabelSetting_MediaCheck;
            i_Option.Header = ConfigInfoMgr.UIString.LabelSetting_Options;
            i_orientation.Content = ConfigInfoMgr.UIString.LabelSetting_Orientation;
            i_rbOrientationHorizontal.Content = ConfigInfoMgr.UIString.LabelSetting_Horizontal;
            i_rbOrientationVertical.Content = ConfigInfoMgr.UIString.LabelSetting_Vertical;
            // Copies the media combo and the orientation radio buttons into inherited fields that
            // are shared with the AttributeUnit base.
            m_cbMediaName = i_cbMediaName;
            m_rbOrientationHorizontal = i_rbOrientationHorizontal;
            m_rbOrientationVertical = i_rbOrientationVertical;
            //初始化事件
            i_cbMediaName.SelectionChanged += new SelectionChangedEventHandler(i_cbMediaName_SelectionChanged);
            i_btnMediaCheck.Click += new RoutedEventHandler(i_btnMediaCheck_Click);
            i_rbOrientationHorizontal.Checked += new RoutedEventHandler(i_rbOrientationHorizontal_Checked);
            // Handlers run in the order they were added, so the length box is refreshed from bPAC
            // only after the horizontal handler has run; the vertical button is wired the same
            // way.
            i_rbOrientationHorizontal.Checked += new RoutedEventHandler(this.OrientationStatusChanged);
            i_rbOrientationVertical.Checked += new RoutedEventHandler(i_rbOrientationVertical_Checked);
            i_rbOrientationVertical.Checked += new RoutedEventHandler(this.OrientationStatusChanged);
            //初始化對話框
            if (m_listSpinCtrlExInfo != null)
            {
                // The length spin box gets its units, its auto text and its entry in the shared
                // list only when that inherited list exists; otherwise it is left without a value
                // callback.
                i_scLabelLength.Initial(Static.MainWindow, this.i_scLabelLength_UpdateValue, double.NaN, double.NaN, false);
                i_scLabelLength.AddUnitInfo(bPACEx4DORRAVEL.UnitType.MM, ConfigInfoMgr.ConfigInfo.UnitType.MM, 1, Const.POINT_PER_MM, 1);
                i_scLabelLength.AddUnitInfo(bPACEx4DORRAVEL.UnitType.Inch, ConfigInfoMgr.ConfigInfo.UnitType.Inch, 2, Const.POINT_PER_INCH, 0.1);
                i_scLabelLength.SetAutoValueStringAndNotifyProc(ConfigInfoMgr.UIString.LabelSetting_Auto, i_scLabelLength_UpdateAutoValueStatus);
                i_scLabelLength.AddUIElement4LostFocusBlock(this.i_cbAutoLength);

                // Registers the length box with a getter for bPAC's preview length, so code that
                // walks the shared list can re-read its value.
                m_listSpinCtrlExInfo.Add(new SpinCtrlExInfo(this.i_scLabelLength, delegate { return Static.bPAC.GetPreviewLength(); }));
            }
            // Two-state only, so the checkbox holds true or false when it mirrors the auto status.
            i_cbAutoLength.IsThreeState = false;
            // Both states go to one handler. Assigning IsChecked here, from the spin box's auto
            // notification or in UpdateAttributeData, raises these events whenever the state
            // actually changes.
            i_cbAutoLength.Checked += i_cbAutoLength_CheckStatusChanged;
            i_cbAutoLength.Unchecked += i_cbAutoLength_CheckStatusChanged;
            m_cbAutoLength = i_cbAutoLength;
        }

        public override void UpdateAttributeData()
        {
            UpdateUnitTypeEx();
            i_cbAutoLength.IsChecked = Static.bPAC.GetTextAutoLength();
            UpdateLabelWidth(false, true);
            UpdateOrientation();
        }

        public override void UpdateAttributeDataByTextSettings()
        {
            // While the lock is set, i_scLabelLength_UpdateValue returns early, so showing the
            // length from the text settings does not write it back to bPAC as a label length.
            m_bLabelSettingsLock = true;
            i_scLabelLength.SetBaseValue(Static.bPAC.GetPreviewLength());
            m_bLabelSettingsLock = false;
        }

        #region ControlsProc
        private void i_scLabelLength_UpdateValue(double lfBaseValue)
        {
            // Nothing is stored while the cable-type change flag is set, so refreshes made during
            // that change stay out of bPAC.
            if (Const.bIsCableTypeChangedEvent)
                return;
            if (m_bLabelSettingsLock == true)
                return;
            // The cast truncates toward zero, so 25.9 is stored as 25. The box is then reset to
            // bPAC's preview length, so it shows what bPAC reports rather than what was typed.
            Static.bPAC.SetLabelLength((int)lfBaseValue);
            i_scLabelLength.SetBaseValue(Static.bPAC.GetPreviewLength());
        }

        private void i_scLabelLength_UpdateAutoValueStatus(bool bAutoValueStatus)
        {
            // Mirrors the spin box's auto state onto the checkbox, which raises
            // i_cbAutoLength_CheckStatusChanged when the state changes.
            i_cbAutoLength.IsChecked = bAutoValueStatus;
        }

        private void OrientationStatusChanged(object sender, RoutedEventArgs e)
        {
            i_scLabelLength.SetBaseValue(Static.bPAC.GetPreviewLength());
        }
        #endregion
    }
}
