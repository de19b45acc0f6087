/*
 * A settings panel for tube labels that shows localized captions, sets up a spin control for label
 * length in millimetres and inches, and keeps that control in step with the printing object
 * Static.bPAC. InitialCtrl wires the handlers and hands the media combo box and the auto-length
 * check box to base-class fields. UpdateAttributeData then loads the unit type, the auto-length
 * flag and the width, and UpdateAttributeDataByTextSettings reloads the preview length. Each edit
 * on the spin control is written to bPAC, and the control is then reset to the length bPAC reports
 * back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using bpaccable;
using bPACEx4DORRAVEL;

namespace JalneLor
{
    /// <summary>
    /// LabelSettings4PVCTubeCtrl.xaml 的互動邏輯
    /// </summary>
    public partial class LabelSettings4PVCTubeCtrl : AttributeUnit
    {
        public LabelSettings4PVCTubeCtrl()
        {
            InitializeComponent();
        }

        public override void InitialCtrl()
        {
            i_generalGB.Header = ConfigInfoMgr.UIString.LabelSetting_Title;
            i_Doc_Length.Content = ConfigInfoMgr.UIString.LabelSetting_LabelLength;
            i_cbAutoLength.Content = ConfigInfoMgr.UIString.LabelSetting_Auto;
            i_Doc_Diameter.Content = ConfigInfoMgr.UIString.LabelSetting_TubeDiameter;

            m_cbMediaName = i_cbMediaName;
            i_cbMediaName.SelectionChanged += i_cbMediaName_SelectionChanged;

            // The length spin control is set up and registered, paired with GetPreviewLength as
            // its value source, only when the base-class list exists; otherwise i_scLabelLength is
            // left uninitialized.
            if (m_listSpinCtrlExInfo != null)
            {
                i_scLabelLength.Initial(Static.MainWindow, i_scLabelLength_UpdateValue, double.NaN, double.NaN, false);
                i_scLabelLength.AddUnitInfo(UnitType.MM, ConfigInfoMgr.ConfigInfo.UnitType.MM, 1, mm.Instance.Millimeters2Dots(20), 1);
                i_scLabelLength.AddUnitInfo(UnitType.Inch, ConfigInfoMgr.ConfigInfo.UnitType.Inch, 2, Inch.Instance.Inches2Dots(20), 0.1);
                i_scLabelLength.SetAutoValueStringAndNotifyProc(ConfigInfoMgr.UIString.LabelSetting_Auto, i_scLabelLength_UpdateAutoValueStatus);
                i_scLabelLength.AddUIElement4LostFocusBlock(i_cbAutoLength);
                m_listSpinCtrlExInfo.Add(new SpinCtrlExInfo(i_scLabelLength, Static.bPAC.GetPreviewLength));
            }

            // With three-state off the box only toggles between checked and unchecked, so one
            // handler on Checked and Unchecked covers every change.
            i_cbAutoLength.IsThreeState = false;
            i_cbAutoLength.Checked += i_cbAutoLength_CheckStatusChanged;
            i_cbAutoLength.Unchecked += i_cbAutoLength_CheckStatusChanged;

            m_cbAutoLength = i_cbAutoLength;
        }

        public override void UpdateAttributeData()
        {
            UpdateUnitTypeEx();

            // Assigning IsChecked raises Checked or Unchecked when the value changes, so
            // i_cbAutoLength_CheckStatusChanged also runs from here.
            i_cbAutoLength.IsChecked = Static.bPAC.GetTextAutoLength();

            UpdateLabelWidth(false, true);
        }

        public override void UpdateAttributeDataByTextSettings()
        {
            // While the lock is set, i_scLabelLength_UpdateValue returns at once, so reloading the
            // length cannot write it back to bPAC.
            m_bLabelSettingsLock = true;

            i_scLabelLength.SetBaseValue(Static.bPAC.GetPreviewLength());

            m_bLabelSettingsLock = false;
        }

        private void i_scLabelLength_UpdateValue(double lfBaseValue)
        {
            // Values are ignored during a cable-type change or while the settings lock is held.
            if (Const.bIsCableTypeChangedEvent || m_bLabelSettingsLock)
            {
                return;
            }
            // The cast truncates toward zero, so a base value of 12.7 is sent as 12; the control
            // is then reset to whatever GetPreviewLength returns rather than the value entered.
            Static.bPAC.SetLabelLength((int)lfBaseValue);
            i_scLabelLength.SetBaseValue(Static.bPAC.GetPreviewLength());
        }

        private void i_scLabelLength_UpdateAutoValueStatus(bool bAutoValueStatus)
        {
            // Mirrors the spin control's auto state into the check box, which in turn raises
            // Checked or Unchecked.
            i_cbAutoLength.IsChecked = bAutoValueStatus;
        }



    }
}
