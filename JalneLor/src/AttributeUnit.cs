/*
 * Base for the attribute editors. Derived units assign the shared controls and fill
 * m_listSpinCtrlExInfo, and this class keeps those controls in step with the settings held by
 * Static.bPAC and Static.MainWindow. User input goes from the handlers here into Static.bPAC,
 * either directly or through MainWindow.DoLoadingProc. Flag-layout changes and media checks go to
 * the main window through m_lpfnWndEventProc, which SetParam must supply first. After a media
 * change, a successful media check or an auto-length change, each spin control's base value is
 * recomputed from its UpdateProc callback.
 */
#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalneLor
{
    /// <summary>
    /// AttributeUnit.xaml 的交互逻辑
    /// </summary>
    public abstract class AttributeUnit : UserControl
    {
        #region Variable
        protected Boolean m_bInitialized;

        private ComboBox _cbMediaName;
        /// <summary>
        /// Every assignment also applies the right-to-left workaround to the new combo box, so
        /// derived units assign it through this property rather than through the backing field.
        /// </summary>
        protected ComboBox m_cbMediaName
        {
            get { return _cbMediaName; }
            set 
            {
                _cbMediaName = value;
                CommonFunc.ForceFlowDirection(value);
            }
        }

        protected RadioButton m_rbOrientationHorizontal;
        protected RadioButton m_rbOrientationVertical;
        protected CheckBox m_cbAutoLength;
        /// <summary>
        /// Maps each flag layout to its radio button. It may stay null, in which case
        /// UpdateFlagLayout does nothing.
        /// </summary>
        protected Dictionary<bPACEx4DORRAVEL.FlagLayout, RadioButton> dictFlagLayout;
        protected Boolean m_bLabelSettingsLock;

        protected WndEventProc m_lpfnWndEventProc;
        protected List<SpinCtrlExInfo> m_listSpinCtrlExInfo = new List<SpinCtrlExInfo>();
        #endregion

        #region Constructor and destructor
        protected AttributeUnit()
        {
        }
        #endregion

        #region Public methods
        public void SetParam(WndEventProc lpfnWndEventProc)
        {
            m_lpfnWndEventProc = lpfnWndEventProc;
        }
        public virtual void InitialCtrl()
        {
        }
        // return value: true - 设备已被连接 / false - 设备未被连接
        protected Boolean UpdateUnitTypeEx()
        {
            if (m_listSpinCtrlExInfo == null || m_listSpinCtrlExInfo.Count == 0)
            {
                return false;
            }
            Boolean bReturnValue = true;

            bPACEx4DORRAVEL.UnitType eUnitType = Static.bPAC.GetUnitType();
            foreach (SpinCtrlExInfo spinInfo in m_listSpinCtrlExInfo)
            {
                spinInfo.SpinCtrlEx.SetUnitType(eUnitType);
            }
            if (bPACEx4DORRAVEL.UnitType.InvalidUnitType == eUnitType)
            {
                bReturnValue = false;
            }
            return bReturnValue;
        }
        // used for update after printer changed
        public void UpdateAttributeDataByPrinter()
        {
            if (m_cbMediaName == null)
            {
                return;
            }
            UpdateLabelWidth(false, true);
        }
        public void UpdateUnitType(bPACEx4DORRAVEL.UnitType eUnitType)
        {
            if (Const.bIsCableTypeChangedEvent) // 更换打印机时，不需要及时判断单位设置状态：等到打开Tube标签配置时一起判定
            {
                return;
            }
            // The new unit is compared with the one currently in Static.bPAC, so repeating the
            // same unit does nothing.
            bPACEx4DORRAVEL.UnitType OriginalUnitType = Static.bPAC.GetUnitType();
            if (OriginalUnitType == eUnitType)
            {
                return;
            }
            m_bLabelSettingsLock = true;
            // Static.bPAC is switched before the spin controls and the media list are refreshed,
            // so everything refreshed afterwards sees the new unit.
            Static.bPAC.SetUnitType(eUnitType);
            foreach (SpinCtrlExInfo spinInfo in m_listSpinCtrlExInfo)
            {
                spinInfo.SpinCtrlEx.SetUnitType(eUnitType);
            }

            CheckAndUpdateMediaName();
            m_bLabelSettingsLock = false;
        }
        public virtual void UpdateAttributeData()
        {
        }
        public virtual void UpdateAttributeDataByTextSettings()
        {
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Rebuilds the media items from MainWindow.listMediaName4CurPrinter, then runs the media
        /// check. A non-null result is an error text that is shown to the user, and in that case
        /// the spin controls are left untouched.
        /// </summary>
        protected void UpdateLabelWidth(bool bIsMediaNameCheckRequired = false, bool bCheckJobHasDone = true)
        {
            // Clearing the items drops the selection; the SelectionChanged handler ignores a null
            // selected item.
            m_cbMediaName.Items.Clear();
            {
                ComboBoxItemEx item;
                foreach (string strMediaName in Static.MainWindow.listMediaName4CurPrinter)
                {
                    item = new ComboBoxItemEx(strMediaName);
                    m_cbMediaName.Items.Add(item);
                }
            }
            string strMsg = CheckMediaProc(bIsMediaNameCheckRequired, bCheckJobHasDone);
            if (strMsg != null)
            Message.ErrMsg(strMsg);
        }
        protected void i_cbMediaName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_cbMediaName == null || m_cbMediaName.SelectedItem == null)
            {
                return;
            }
            string strMediaName = m_cbMediaName.SelectedItem.ToString();
            // Returns when the chosen name is already the current media in bPAC, so choosing the
            // active media again triggers no refresh.
            if (Static.bPAC.GetCurrentMediaName() == strMediaName)
            {
                return;
            }
            // The choice is recorded in MainWindow and in bPAC before the spin values are
            // recomputed from their UpdateProc callbacks.
            Static.MainWindow.strCheckedMediaName4CurPrinter = strMediaName;
            Static.bPAC.SetCurrentMediaName(strMediaName);

            foreach (SpinCtrlExInfo spinInfo in m_listSpinCtrlExInfo)
            {
                spinInfo.SpinCtrlEx.SetBaseValue(spinInfo.UpdateProc());
            }

            #region 选择不同的label时，字体大小发生变化
            Static.MainWindow.i_ctrlTextSetting.UpdateFontSize(-1);
            #endregion

            Static.MainWindow.UpdatePreviewLabelWidth(null);
        }

        protected void i_cbMediaName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Every key press is marked as handled before the combo box sees it, so the keyboard
            // cannot change or type into the media selection.
            e.Handled = true;
        }
        protected void i_btnMediaCheck_Click(object sender, RoutedEventArgs e)
        {
            if (m_cbMediaName == null)
            {
                return;
            }
            // Forces the main-window query by passing bTapeCheck true and bCheckJobHasDone false.
            string strMsg = CheckMediaProc(true, false);
            if (strMsg != null)
            Message.ErrMsg(strMsg);
        }
        private void CheckAndUpdateMediaName()
        {
            if (m_cbMediaName == null)
            {
                return;
            }
            Boolean bIsMediaNameCheckRequired = false;
            // A check is needed when nothing is selected but text is shown that is not among the
            // items. CheckMediaProc displays a stored media name that is missing from the list in
            // exactly this way.
            if (-1 == m_cbMediaName.SelectedIndex && !string.IsNullOrEmpty(m_cbMediaName.Text)
                && !ComboBoxEx.ContainsString(m_cbMediaName.Items, m_cbMediaName.Text))
            {
                bIsMediaNameCheckRequired = true;
            }
            // The list is reloaded for the current printer first, because UpdateLabelWidth
            // rebuilds the items from it.
            Static.MainWindow.ReloadMediaNameList4CurPrinter();
            UpdateLabelWidth(bIsMediaNameCheckRequired, false);
        }
        protected void i_cbAutoLength_CheckStatusChanged(object sender, RoutedEventArgs e)
        {
            // IsChecked.Value assumes a two-state check box; a null state would throw.
            Boolean bAutoLengthValue = m_cbAutoLength.IsChecked.Value;

            if (!Const.bIsCableTypeChangedEvent) // 更换打印机时，不需要及时判断单位设置状态：等到打开Tube标签配置时一起判定
            {
                // The private overload below writes to bPAC inside DoLoadingProc. During a cable
                // type change only the spin controls are updated.
                Static.MainWindow.DoLoadingProc(i_cbAutoLength_CheckStatusChanged, bAutoLengthValue, true);
            }
            foreach (SpinCtrlExInfo spinInfo in m_listSpinCtrlExInfo)
            {
                // The auto status is set before the base value, so each spin control gets its new
                // value with the new mode already in place.
                spinInfo.SpinCtrlEx.SetAutoValueStatus(bAutoLengthValue);
                spinInfo.SpinCtrlEx.SetBaseValue(spinInfo.UpdateProc());
            }
        }
        /// <summary>
        /// Unboxes the check state passed through DoLoadingProc and returns null as its result.
        /// </summary>
        private object i_cbAutoLength_CheckStatusChanged(object objParam)
        {
            bool value = (bool)objParam;
            Static.bPAC.SetTextAutoLength(value);
            return null;
        }

        public void UpdateOrientation()
        {
            bPACEx4DORRAVEL.TextOrientation TextOrientation = Static.bPAC.GetOrientation();
            if (bPACEx4DORRAVEL.TextOrientation.Horizontal == TextOrientation)
            {
                m_rbOrientationHorizontal.IsChecked = true;
            }
            else if (bPACEx4DORRAVEL.TextOrientation.Vertical == TextOrientation)
            {
                m_rbOrientationVertical.IsChecked = true;
            }
            else
            {
                // Any orientation other than Horizontal or Vertical clears both buttons.
                m_rbOrientationHorizontal.IsChecked = false;
                m_rbOrientationVertical.IsChecked = false;
            }
        }

        protected void i_rbOrientationHorizontal_Checked(object sender, RoutedEventArgs e)
        {
            i_rbOrientationChanged(bPACEx4DORRAVEL.TextOrientation.Horizontal);
        }
        protected void i_rbOrientationVertical_Checked(object sender, RoutedEventArgs e)
        {
            i_rbOrientationChanged(bPACEx4DORRAVEL.TextOrientation.Vertical);
        }
        private void i_rbOrientationChanged(bPACEx4DORRAVEL.TextOrientation orientation)
        {
            if (Const.bIsCableTypeChangedEvent) // 更换打印机时，不需要及时判断单位设置状态：等到打开Tube标签配置时一起判定
            {
                return;
            }
            // The orientation is captured by the lambda, so DoLoadingProc gets null as its
            // parameter.
            Static.MainWindow.DoLoadingProc(
                obj => Static.bPAC.SetOrientation(orientation), null, true);
        }

        protected void UpdateFlagLayout()
        {
            if (dictFlagLayout == null)
            {
                return;
            }
            bPACEx4DORRAVEL.FlagLayout FlagLayout = Static.bPAC.GetFlagLayout();
            // A layout with no matching button leaves the current checks as they are.
            if (dictFlagLayout.Keys.Contains(FlagLayout))
            {
                dictFlagLayout[FlagLayout].IsChecked = true;
            }
        }
        protected void i_rbFlagLayout_Checked(object sender, RoutedEventArgs e)
        {
            if (Const.bIsCableTypeChangedEvent) // 更换打印机时，不需要及时判断单位设置状态：等到打开Tube标签配置时一起判定
            {
                return;
            }
            // -1 marks that no button was found. The sender is matched by reference against the
            // dictionary values, so a sender that is not in the dictionary stops at the check
            // below.
            bPACEx4DORRAVEL.FlagLayout eFlagLayout = (bPACEx4DORRAVEL.FlagLayout)(-1);
            foreach (KeyValuePair<bPACEx4DORRAVEL.FlagLayout, RadioButton> item in dictFlagLayout)
            {
                if (item.Value == sender)
                {
                    eFlagLayout = item.Key;
                    break;
                }
            }

            if (eFlagLayout == (bPACEx4DORRAVEL.FlagLayout)(-1))
            {
                return;
            }

            #region Inform MainWindow
            // Unlike orientation, a layout change is not written to bPAC here: it is sent to the
            // main window as WndEvent.UpdateFlagLayout, with the layout as the argument.
            m_lpfnWndEventProc(WndEvent.UpdateFlagLayout, eFlagLayout);
            #endregion
        }

        /// <summary>
        /// Queries the main window only when bCheckJobHasDone is false and either bTapeCheck forces
        /// a check or no media name is stored yet. For example, UpdateLabelWidth(false, true) after
        /// a printer change skips the query. CheckAndUpdateMediaName with nothing stored queries
        /// with bTapeCheck false. Skipping the query counts the same as success.
        /// </summary>
        private string CheckMediaProc(bool bTapeCheck, bool bCheckJobHasDone)
        {
            string strMsg = null;
            if (!bCheckJobHasDone)
            {
                if (bTapeCheck || Static.MainWindow.strCheckedMediaName4CurPrinter == null)
                {
                    // The callback's object result is cast to string, and a non-null value is
                    // returned as the error text.
                    strMsg = (string)m_lpfnWndEventProc(WndEvent.CheckMediaNameInCurPrinter, bTapeCheck);
                }
            }
            if (strMsg == null) // 校验成功后或校验取消时，spinctrl的最小值是主窗体传回的当前打印机中被选中的media名称的尺寸
            {
                string strMediaNameInCurPrinter = Static.MainWindow.strCheckedMediaName4CurPrinter;
                Static.MainWindow.UpdatePreviewLabelWidth(strMediaNameInCurPrinter);
                Static.MainWindow.UpdatePreviewLength();

                // Items are compared by their ToString text, the same text the SelectionChanged
                // handler reads.
                List<string> ComboBoxItems = new List<string>(m_cbMediaName.Items.Cast<object>().Select(item => item.ToString()));
                m_cbMediaName.SelectedIndex = ComboBoxItems.IndexOf(strMediaNameInCurPrinter); // 原始media name项
                if (-1 == m_cbMediaName.SelectedIndex) // 原始media name项被主动删除
                {
                    m_cbMediaName.Text = strMediaNameInCurPrinter;
                }

                // Base values are recomputed only on success; after an error the spin controls
                // keep their old base.
                foreach (SpinCtrlExInfo spinInfo in m_listSpinCtrlExInfo)
                {
                    spinInfo.SpinCtrlEx.SetBaseValue(spinInfo.UpdateProc());
                }
            }
            return strMsg;
        }
        #endregion
    }
}
