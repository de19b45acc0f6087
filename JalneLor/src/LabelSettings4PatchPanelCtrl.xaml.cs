/*
 * Shows and edits the patch-panel label settings, all kept in Static.bPAC: block length, block
 * size, reverse order, separator and text orientation. InitialCtrl sets the captions, shares the
 * media combo and orientation radio buttons with the AttributeUnit base, wires the handlers and
 * configures the two spin boxes. UpdateAttributeData then loads each control from bPAC. Edits flow
 * back through the handlers, and every handler except the coefficient button returns early while
 * Const.bIsCableTypeChangedEvent is set. A block size change also refreshes the block length, the
 * serial-number field objects and, when a database is bound, its column info and preview.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using bPACEx4DORRAVEL;

namespace JalneLor
{
    /// <summary>
    /// LabelSettings4PatchPanelCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class LabelSettings4PatchPanelCtrl : AttributeUnit
    {
        public LabelSettings4PatchPanelCtrl()
        {
            InitializeComponent();
        }

        public override void InitialCtrl()
        {
            //初始化標題名稱
            i_generalGB.Header = ConfigInfoMgr.UIString.LabelSetting_Title;
            i_Doc_Length.Content = ConfigInfoMgr.UIString.LabelSetting_BlockLength;
            i_flag.Content = ConfigInfoMgr.UIString.LabelSetting_BlockSize;
            i_PatchHeight.Content = ConfigInfoMgr.UIString.LabelSetting_Width;
            i_btCoefficient.ToolTip = ConfigInfoMgr.UIString.LabelSetting_PortSize;
            i_btnMediaCheck.Content = ConfigInfoMgr.UIString.LabelSetting_MediaCheck;
            i_Option.Header = ConfigInfoMgr.UIString.LabelSetting_Options;
            i_orientation.Content = ConfigInfoMgr.UIString.LabelSetting_TextOrientation;
            i_rbOrientationHorizontal.Content = ConfigInfoMgr.UIString.LabelSetting_Horizontal;
            i_rbOrientationVertical.Content = ConfigInfoMgr.UIString.LabelSetting_Vertical;
            i_cbIsReverse.Content = ConfigInfoMgr.UIString.LabelSetting_Reverse;
            i_Separation_line.Content = ConfigInfoMgr.UIString.LabelSetting_Delimiter;
            //绑定参考变量
            m_cbMediaName = i_cbMediaName;
            m_rbOrientationHorizontal = i_rbOrientationHorizontal;
            m_rbOrientationVertical = i_rbOrientationVertical;
            //初始化事件
            i_cbMediaName.SelectionChanged += new SelectionChangedEventHandler(i_cbMediaName_SelectionChanged);
            i_btnMediaCheck.Click += new RoutedEventHandler(i_btnMediaCheck_Click);
            i_rbOrientationHorizontal.Checked += new RoutedEventHandler(i_rbOrientationHorizontal_Checked);
            i_rbOrientationVertical.Checked += new RoutedEventHandler(i_rbOrientationVertical_Checked);
            //初始化對話框
            if (m_listSpinCtrlExInfo != null)
            {
                // Block length gets its mm and inch units and its getter in the shared list only
                // when that inherited list exists.
                i_scBlockLength.Initial(Static.MainWindow, this.i_scBlockLength_UpdateValue, double.NaN, double.NaN, false);
                i_scBlockLength.AddUnitInfo(bPACEx4DORRAVEL.UnitType.MM, ConfigInfoMgr.ConfigInfo.UnitType.MM, 1, Const.POINT_PER_MM, 1);
                i_scBlockLength.AddUnitInfo(bPACEx4DORRAVEL.UnitType.Inch, ConfigInfoMgr.ConfigInfo.UnitType.Inch, 2, Const.POINT_PER_INCH, 0.1);

                m_listSpinCtrlExInfo.Add(new SpinCtrlExInfo(this.i_scBlockLength, delegate { return Static.bPAC.GetBlockLength(); }));
            }

            // Block size is bounded by Constant.MIN_BLOCK_SIZE and Constant.MAX_BLOCK_SIZE and has
            // only an mm unit entry. It is set up whether or not the shared list exists.
            i_scBlockSize.Initial(Static.MainWindow, this.i_scBlockSize_UpdateValue, Constant.MIN_BLOCK_SIZE, Constant.MAX_BLOCK_SIZE, false);
            i_scBlockSize.AddUnitInfo(bPACEx4DORRAVEL.UnitType.MM, ConfigInfoMgr.ConfigInfo.UnitType.MM, 0, 1d, 1d);
        }

        public override void UpdateAttributeData()
        {
            UpdateUnitTypeEx();
            i_scBlockSize.SetBaseValue(Static.bPAC.GetBlockSize());
            UpdateLabelWidth(false, true);            
            i_cbIsReverse.IsChecked = Static.bPAC.GetIsReverse();
            UpdateSeparativeLine();
            UpdateOrientation();
        }

        #region ControlsProc
        private void i_scBlockLength_UpdateValue(double lfBaseValue)
        {
            if (Const.bIsCableTypeChangedEvent)
                return;
            // Unlike block size, block length also honours the inherited m_bLabelSettingsLock
            // flag.
            if (m_bLabelSettingsLock == true)
                return;
            // Truncates toward zero before storing, then re-reads bPAC's block length so the box
            // shows the stored value.
            Static.bPAC.SetBlockLength((int)lfBaseValue);
            i_scBlockLength.SetBaseValue(Static.bPAC.GetBlockLength());
        }

        private void i_btCoefficient_Click(object sender, RoutedEventArgs e)
        {
            MultipliersWnd dlg = new MultipliersWnd(Static.MainWindow);
            // Only an accepted dialog refreshes the block length box from bPAC; cancelling leaves
            // the box as it was.
            if(dlg.ShowDialog() == true && true == dlg.DialogResult)
            {
                i_scBlockLength.SetBaseValue(Static.bPAC.GetBlockLength());
            }
        }

        private void i_scBlockSize_UpdateValue(double lfBaseValue)
        {
            if (Const.bIsCableTypeChangedEvent)
                return;
            Static.bPAC.SetBlockSize((int)lfBaseValue);
            // The block length is re-read after the size change, so the length box follows
            // whatever bPAC now reports.
            i_scBlockLength.SetBaseValue(Static.bPAC.GetBlockLength());
            // 更新字段表示块号
            Static.MainWindow.i_ctrlTextSetting.i_ctrlSerialNumber.ReloadObjects();
            // 面板字段，显示块号时，需要将块号列更新指向状态
            if (Static.DatabaseBind != null)
            {
                // Both database refreshes are skipped when no database is bound. The preview
                // refresh targets the object index that bPAC reports as selected.
                Static.DatabaseBind.ResetObjectColInfo4Sheet4FacePlate();
                Static.DatabaseBind.UpdateDataBaseSettingsData(Static.bPAC.GetSelectedObjectIndex());// 更新当前选中字段行的预览
            }
        }

        private void UpdateSeparativeLine()
        {
            // The list is rebuilt from ConfigInfoMgr.ConfigInfo.Delimiter on each refresh. The
            // stored separator is a position in that list, so the list order decides which
            // delimiter an index stands for.
            i_cbSeparativeLine.Items.Clear();
            foreach (string strDelimiter in ConfigInfoMgr.ConfigInfo.Delimiter)
            {
                i_cbSeparativeLine.Items.Add(strDelimiter);
            }
            i_cbSeparativeLine.SelectedIndex = Static.bPAC.GetSeparator();
        }

        private void i_cbIsReverse_Checked(object sender, RoutedEventArgs e)
        {
            if (Const.bIsCableTypeChangedEvent)
                return;
            // The checked and unchecked handlers store true and false; neither re-reads the flag
            // from bPAC.
            Static.bPAC.SetIsReverse(true);
        }

        private void i_cbIsReverse_UnChecked(object sender, RoutedEventArgs e)
        {
            if (Const.bIsCableTypeChangedEvent)
                return;
            Static.bPAC.SetIsReverse(false);
        }

        private void i_cbSeparativeLine_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Const.bIsCableTypeChangedEvent)
                return;
            // Stores the position of the selection in the delimiter list, not the delimiter string
            // itself.
            Static.bPAC.SetSeparator(i_cbSeparativeLine.SelectedIndex);
        }
        #endregion
    }
}
