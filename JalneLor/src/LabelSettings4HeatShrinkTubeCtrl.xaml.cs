/*
 * WPF attribute panel for the heat shrink tube label settings: label length, automatic length,
 * width and a media check button. InitialCtrl must run first. It sets localized texts, wires the
 * event handlers and, only when m_listSpinCtrlExInfo exists, sets up the length spin control with
 * an MM and an Inch unit entry and registers it with GetPreviewLength as its source. Editing the
 * length writes it to bPAC and reads back the preview length. m_bLabelSettingsLock keeps values
 * pushed in from text settings from being written back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Diagnostics.CodeAnalysis;

namespace JalneLor
{
    public partial class LabelSettings4HeatShrinkTubeCtrl : AttributeUnit
    {
        public LabelSettings4HeatShrinkTubeCtrl()
        {
            InitializeComponent();
        }

        public override void InitialCtrl()
        {
            this.i_generalGB.Header = ConfigInfoMgr.UIString.LabelSetting_Title;
            this.i_Doc_Length.Content = ConfigInfoMgr.UIString.LabelSetting_LabelLength;
            this.i_cbAutoLength.Content = ConfigInfoMgr.UIString.LabelSetting_Auto;
            this.i_Doc_Width.Content = ConfigInfoMgr.UIString.LabelSetting_Width;
            this.i_btnMediaCheck.Content = ConfigInfoMgr.UIString.LabelSetting_MediaCheck;

            //标签名
            this.m_cbMediaName = this.i_cbMediaName;
            this.i_cbMediaName.SelectionChanged += new SelectionChangedEventHandler(this.i_cbMediaName_SelectionChanged);
            this.i_btnMediaCheck.Click += new RoutedEventHandler(this.i_btnMediaCheck_Click);

            //标签长度
            if (m_listSpinCtrlExInfo != null)
            {
                this.i_scLabelLength.Initial(Static.MainWindow, i_scLabelLength_UpdateValue);
                this.i_scLabelLength.AddUnitInfo(bPACEx4DORRAVEL.UnitType.MM, ConfigInfoMgr.ConfigInfo.UnitType.MM, 1, 72 * 0.78740157480315, 1);
                this.i_scLabelLength.AddUnitInfo(bPACEx4DORRAVEL.UnitType.Inch, ConfigInfoMgr.ConfigInfo.UnitType.Inch, 2, 72 * 20, 0.1);
                this.i_scLabelLength.SetAutoValueStringAndNotifyProc(ConfigInfoMgr.UIString.LabelSetting_Auto, i_scLabelLength_UpdateAutoValueStatus);
                this.i_scLabelLength.AddUIElement4LostFocusBlock(this.i_cbAutoLength);

                // Pairs the spin control with GetPreviewLength as its value source. When the list
                // is null, the whole length setup above is skipped.
                this.m_listSpinCtrlExInfo.Add(new SpinCtrlExInfo(this.i_scLabelLength, Static.bPAC.GetPreviewLength));
            }

            // Checked and Unchecked share one handler, so the handler runs on every toggle.
            this.i_cbAutoLength.IsThreeState = false;
            this.i_cbAutoLength.Checked += new RoutedEventHandler(this.i_cbAutoLength_CheckStatusChanged);
            this.i_cbAutoLength.Unchecked += new RoutedEventHandler(this.i_cbAutoLength_CheckStatusChanged);
            this.m_cbAutoLength = this.i_cbAutoLength;

        }

        public override void UpdateAttributeData()
        {
            this.UpdateUnitTypeEx();
            // Assigning IsChecked here raises Checked or Unchecked when the value changes, which
            // runs i_cbAutoLength_CheckStatusChanged.
            this.i_cbAutoLength.IsChecked = Static.bPAC.GetTextAutoLength();
            this.UpdateLabelWidth(false, true);
        }

        public override void UpdateAttributeDataByTextSettings()
        {
            // If SetBaseValue raises the update callback, the lock makes
            // i_scLabelLength_UpdateValue return early, so the preview length is not stored as a
            // new label length.
            this.m_bLabelSettingsLock = true;
            this.i_scLabelLength.SetBaseValue( Static.bPAC.GetPreviewLength() );
            this.m_bLabelSettingsLock = false;
        }

        private void i_scLabelLength_UpdateValue(double lfBaseValue)
        {
            // Changes are also ignored while the cable type change event is in progress.
            if( Const.bIsCableTypeChangedEvent || this.m_bLabelSettingsLock)
                return;

            // The cast truncates, so a base value of 25.9 is stored as 25.
            Static.bPAC.SetLabelLength( (int)lfBaseValue );
            //选择弹性自动修改标签长度时，需要在此将更新过的标签长度重置
            this.i_scLabelLength.SetBaseValue( Static.bPAC.GetPreviewLength() );
        }

        private void i_scLabelLength_UpdateAutoValueStatus(bool bAutoValueStatus)
        {
            // Mirrors the spin control's auto state into the checkbox, which also raises its
            // Checked or Unchecked handler.
            this.i_cbAutoLength.IsChecked = bAutoValueStatus;
        }
    }
}
