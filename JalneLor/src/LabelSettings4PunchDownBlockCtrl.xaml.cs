/*
 * A WPF settings panel for punch-down block labels, built on AttributeUnit. InitialCtrl sets
 * localized captions, wires the media combo and check button, and configures the spin controls.
 * UpdateAttributeData fills the block and sequence combos from config and loads the current values
 * from Static.bPAC. A change to block type, sequence type or start value clears the database bind
 * info, runs the matching setter through MainWindow.DoLoadingProc, then refreshes selection, font
 * flags and the database preview. Module length instead writes straight to bPAC and reads the
 * stored value back.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

#pragma warning disable 1591

namespace JalneLor
{
    public partial class LabelSettings4PunchDownBlockCtrl : AttributeUnit
    {
        public LabelSettings4PunchDownBlockCtrl()
        {
            InitializeComponent();
        }

        public override void InitialCtrl()
        {
            i_generalGB.Header = ConfigInfoMgr.UIString.LabelSetting_Title;
            i_Doc_Width.Content = ConfigInfoMgr.UIString.LabelSetting_Width;
            i_Module_width.Content = ConfigInfoMgr.UIString.LabelSetting_ModuleWidth;
            i_Block_type.Content = ConfigInfoMgr.UIString.LabelSetting_Modulartype;
            i_Sequence_types.Content = ConfigInfoMgr.UIString.LabelSetting_Ordertype;
            i_LbStart.Content = ConfigInfoMgr.UIString.LabelSetting_StartValue;
            i_btnMediaCheck.Content = ConfigInfoMgr.UIString.LabelSetting_MediaCheck;

            m_cbMediaName = i_cbMediaName;
            i_cbMediaName.SelectionChanged += new SelectionChangedEventHandler(i_cbMediaName_SelectionChanged);
            i_btnMediaCheck.Click += new RoutedEventHandler(i_btnMediaCheck_Click);

            // The module length spin is configured and registered only when the base list exists;
            // its entry pairs the control with GetModuleLength as the source of its value.
            if (m_listSpinCtrlExInfo != null)
            {
                i_scModuleLength.Initial(Static.MainWindow, new UpdateBaseValue(i_scModuleLength_UpdateValue), double.NaN, double.NaN, false);
                i_scModuleLength.AddUnitInfo(bPACEx4DORRAVEL.UnitType.MM, ConfigInfoMgr.ConfigInfo.UnitType.MM, 1, Const.POINT_PER_MM, 1.0);
                i_scModuleLength.AddUnitInfo(bPACEx4DORRAVEL.UnitType.Inch, ConfigInfoMgr.ConfigInfo.UnitType.Inch, 2, Const.POINT_PER_INCH, 0.1);
                m_listSpinCtrlExInfo.Add(new SpinCtrlExInfo(i_scModuleLength, Static.bPAC.GetModuleLength));
            }

            // Start value is limited to 1 through 99999 and registered with no unit types and a
            // factor of 1, so it stays a plain count.
            i_scStartValue.Initial(Static.MainWindow, new UpdateBaseValue(i_scStartValue_UpdateValue), 1.0, 99999.0, false);
            i_scStartValue.AddUnitInfo(null, null, 0, 1, 1);
        }

        public override void UpdateAttributeData()
        {
            UpdateUnitTypeEx();

            // The combos are filled only while empty, so repeated calls do not add duplicate
            // items.
            if (i_cbBlockType.Items.Count == 0)
            {
                for (int i = 0; i < ConfigInfoMgr.ConfigInfo.Modulartype.Count; ++i)
                    i_cbBlockType.Items.Add(ConfigInfoMgr.ConfigInfo.Modulartype[i]);
            }
            if (i_cbSequenceType.Items.Count == 0)
            {
                for (int i = 0; i < ConfigInfoMgr.ConfigInfo.Ordertype.Count; ++i)
                    i_cbSequenceType.Items.Add(ConfigInfoMgr.ConfigInfo.Ordertype[i]);
            }

            int iBlockType = Static.bPAC.GetBlockType();
            i_cbBlockType.SelectedIndex = iBlockType == 0 ? 0 : iBlockType - 1;
            i_cbSequenceType.SelectedIndex = Static.bPAC.GetSequenceType();
            i_scStartValue.SetBaseValue(Static.bPAC.GetStartValue());
            UpdateLabelWidth(false, true);
        }

        private void i_scModuleLength_UpdateValue(double lfBaseValue)
        {
            // Nothing is written during a cable type change or while the label settings lock is
            // set.
            if (Const.bIsCableTypeChangedEvent) return;
            if (m_bLabelSettingsLock) return;

            Static.bPAC.SetModuleLength((int)lfBaseValue);
            // The value is read back because the cast truncates it, so 12.7 is stored as 12 and
            // the spin is reset to 12.
            i_scModuleLength.SetBaseValue(Static.bPAC.GetModuleLength());
        }

        private void i_cbBlockType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 forces sequence index 0 and disables that combo. If the index changes, this
            // raises the sequence handler, which in turn disables the start value spin.
            if (i_cbBlockType.SelectedIndex == 0)
            {
                i_cbSequenceType.SelectedIndex = 0;
                i_cbSequenceType.IsEnabled = false;
            }
            else
            {
                i_cbSequenceType.IsEnabled = true;
            }

            // The enabled states above are updated even during a cable type change, but bPAC is
            // not written.
            if (Const.bIsCableTypeChangedEvent) return;
            ToDoBeforeUpdate();
            Static.MainWindow.DoLoadingProc(i_cbBlockType_SelectionChanged, i_cbBlockType.SelectedIndex == 0 ? 0 : i_cbBlockType.SelectedIndex + 1, true, false);
            ToDoAfterUpdate(true, true, true);
        }

        /// <summary>
        /// The DoLoadingProc callback receives the mapped block type as a boxed int.
        /// </summary>
        private object i_cbBlockType_SelectionChanged(object objParam)
        {
            Static.bPAC.SetBlockType((int)objParam);
            return null;
        }

        private void i_cbSequenceType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (i_cbSequenceType.SelectedIndex == 0)
            {
                i_scStartValue.IsEnabled = false;
            }
            else
            {
                i_scStartValue.IsEnabled = true;
            }

            if (Const.bIsCableTypeChangedEvent) return;
            ToDoBeforeUpdate();
            Static.MainWindow.DoLoadingProc(i_cbSequenceType_SelectionChanged, i_cbSequenceType.SelectedIndex, true, false);
            ToDoAfterUpdate(true, true, true);
        }

        private object i_cbSequenceType_SelectionChanged(object objParam)
        {
            Static.bPAC.SetSequenceType((int)objParam);
            return null;
        }

        private object i_scStartValue_UpdateValue(object objParam)
        {
            Static.bPAC.SetStartValue((int)objParam);
            return null;
        }

        /// <summary>
        /// This is the spin callback. It truncates the value to int and passes false flags, so
        /// there is no selection check and no database refresh.
        /// </summary>
        private void i_scStartValue_UpdateValue(double lfBaseValue)
        {
            if (Const.bIsCableTypeChangedEvent) return;
            ToDoBeforeUpdate();
            Static.MainWindow.DoLoadingProc(i_scStartValue_UpdateValue, (int)lfBaseValue, true, false);
            ToDoAfterUpdate(false, false, false);
        }

        /// <summary>
        /// Before a setting changes, each ObjectBindInfo entry is blanked. This does nothing when
        /// no database is bound.
        /// </summary>
        private void ToDoBeforeUpdate()
        {
            if (Static.DatabaseBind != null)
            {
                for (int i = 0; i < Static.DatabaseBind.ObjectBindInfo.Count; ++i)
                    Static.DatabaseBind.ObjectBindInfo[i] = string.Empty;
            }
        }

        private void ToDoAfterUpdate(bool bBlockCountCheck, bool bSDUpdate, bool bDBUpdate)
        {
            // A block or sequence change can shrink the text object count. If object 5 was
            // selected and only 4 remain, the selection falls back to 0.
            if (bBlockCountCheck)
            {
                int iSelectionObj = Static.bPAC.GetSelectedObjectIndex();
                if (iSelectionObj >= Static.bPAC.GetTextObjectCount())
                    Static.bPAC.SetSelectedObjectIndex(0);                  // prevent from py blocjs count drop and index exceeds
            }

            // The owner is notified only if it registered an event callback.
            if (m_lpfnWndEventProc != null)
                m_lpfnWndEventProc(WndEvent.AttributeChanged4PunchDownBlock, null);

            // The text settings panel's current bold, italic and underline states are pushed back
            // into bPAC after the change.
            Static.MainWindow.i_ctrlTextSetting.UpdateFontBold2bPAC();
            Static.MainWindow.i_ctrlTextSetting.UpdateFontItalic2bPAC();
            Static.MainWindow.i_ctrlTextSetting.UpdateFontUnderline2bPAC();
            Static.MainWindow.i_ctrlTextSetting.UpdateFontUnderline692bPAC();

            // The database columns are reset and the preview is reloaded only when the caller asks
            // for it and a binding exists.
            if (bDBUpdate && (Static.DatabaseBind != null))
            {
                Static.DatabaseBind.ResetObjectColInfo4Sheet4FacePlate();
                Static.DatabaseBind.UpdateDataFromDBToPreview();
            }
        }
    }
}
