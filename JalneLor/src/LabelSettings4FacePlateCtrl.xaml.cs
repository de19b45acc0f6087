/*
 * Binds the face-plate label settings panel to Static.bPAC. InitialCtrl sets the captions, passes
 * the media combo and the orientation radios to inherited fields, wires their handlers and
 * registers the length spin box. UpdateAttributeData then refreshes the unit, width, block count
 * and orientation from the store, in that order. Edits to the block count and the length are
 * written back. A block change also reloads the serial-number objects and, when a database binding
 * exists, its face-plate column info.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace JalneLor
{
    /// <summary>
    ///  Definition of Label setting control for Face Plate file
    /// </summary>
    public partial class LabelSettings4FacePlateCtrl : AttributeUnit
    {
        /// <summary>
        /// Constructor. Load the layout of the control.
        /// </summary>
        public LabelSettings4FacePlateCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialize the controls of interface
        /// </summary>
        override public void InitialCtrl()
        {
            i_generalGB.Header = ConfigInfoMgr.UIString.LabelSetting_Title;
            i_Doc_Length.Content = ConfigInfoMgr.UIString.LabelSetting_LabelLength;
            i_flag.Content = ConfigInfoMgr.UIString.LabelSetting_BlockSize;
            i_Doc_Width.Content = ConfigInfoMgr.UIString.LabelSetting_Width;           
            i_btnMediaCheck.Content = ConfigInfoMgr.UIString.LabelSetting_MediaCheck;
            
            i_Option.Header = ConfigInfoMgr.UIString.LabelSetting_Options;
            i_orientation.Content = ConfigInfoMgr.UIString.LabelSetting_Orientation;
            i_rbOrientationHorizontal.Content = ConfigInfoMgr.UIString.LabelSetting_Horizontal;
            i_rbOrientationVertical.Content = ConfigInfoMgr.UIString.LabelSetting_Vertical;
            
            this.m_cbMediaName = i_cbMediaName;
            this.m_rbOrientationHorizontal = i_rbOrientationHorizontal;
            this.m_rbOrientationVertical = i_rbOrientationVertical;

            i_cbMediaName.SelectionChanged += new SelectionChangedEventHandler(i_cbMediaName_SelectionChanged);
            i_btnMediaCheck.Click += new RoutedEventHandler(i_btnMediaCheck_Click);
            i_rbOrientationHorizontal.Checked += new RoutedEventHandler(i_rbOrientationHorizontal_Checked);                       
            i_rbOrientationVertical.Checked += new RoutedEventHandler(i_rbOrientationVertical_Checked);
            
            // The length spin box is initialised and registered with GetPreviewLength only when
            // the inherited list exists.
            if (m_listSpinCtrlExInfo != null)
            {
                this.i_scLabelLength.Initial(Static.MainWindow, new UpdateBaseValue(this.i_scLabelLength_UpdateValue), Double.NaN, Double.NaN, false);
                this.i_scLabelLength.AddUnitInfo(bPACEx4DORRAVEL.UnitType.MM, ConfigInfoMgr.ConfigInfo.UnitType.MM, 1, Const.POINT_PER_MM, 1.0);
                this.i_scLabelLength.AddUnitInfo(bPACEx4DORRAVEL.UnitType.Inch, ConfigInfoMgr.ConfigInfo.UnitType.Inch, 2, Const.POINT_PER_INCH, 0.1);
                this.m_listSpinCtrlExInfo.Add(new SpinCtrlExInfo(this.i_scLabelLength, Static.bPAC.GetPreviewLength));
            }
        }

        /// <summary>
        ///  Update the settings
        /// </summary>
        override public void UpdateAttributeData()
        {
            UpdateUnitTypeEx();
            UpdateLabelWidth(false, true);          
            UpdateLabelBlocks();
            UpdateOrientation();
        }

        private void UpdateLabelBlocks()
        {
            // The items are filled only once, and later calls only reselect, so repeated updates
            // never duplicate entries.
            if (i_cbBlocks.Items.Count == 0)
            {
                foreach(int index in ConfigInfoMgr.ConfigInfo.ModularNum)
                {
                    i_cbBlocks.Items.Add(index);
                }
            }

            // A block size maps to the index size - 1, so a stored size of 3 selects the third
            // item. This assumes item i holds the value i + 1.
            i_cbBlocks.SelectedIndex = Static.bPAC.GetBlockSize() - 1;
        }

        private void i_cbBlocks_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Const.bIsCableTypeChangedEvent)
            {
                return;
            }
            
            // Despite its name, this holds the newly selected size, so index 2 gives 3. With no
            // selection the index is -1 and the value is 0, but the null-item check below skips
            // the write.
            int nOldBlockSize = this.i_cbBlocks.SelectedIndex + 1;

            if (i_cbBlocks.SelectedItem != null)
            {
                Static.bPAC.SetBlockSize(nOldBlockSize);
            }

            // The serial numbers and database columns are refreshed even when no size was written.
            Static.MainWindow.i_ctrlTextSetting.i_ctrlSerialNumber.ReloadObjects();

            if (Static.DatabaseBind != null)
            {
                Static.DatabaseBind.ResetObjectColInfo4Sheet4FacePlate();
                Static.DatabaseBind.UpdateDataBaseSettingsData(Static.bPAC.GetSelectedObjectIndex());
            }            
        }        

        /// <summary>
        /// Unlike the wrap handlers, this one has no mode check. The value is truncated to int,
        /// written with SetLabelLength and read back through GetPreviewLength, so the box shows
        /// what the store reports.
        /// </summary>
        private void i_scLabelLength_UpdateValue(double lfBaseValue)
        {
            if (Const.bIsCableTypeChangedEvent || m_bLabelSettingsLock)
            {
                return;
            }

            Static.bPAC.SetLabelLength((int)lfBaseValue);
            this.i_scLabelLength.SetBaseValue(Static.bPAC.GetPreviewLength());           
        }
    }
}
