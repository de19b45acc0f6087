/*
 * Binds the cable-wrap label settings panel to the label store in Static.bPAC. InitialCtrl fills
 * the captions and choice lists and wires the handlers. UpdateAttributeData pulls the stored wrap
 * mode, repeat flag and width into the controls, and the handlers write user edits back. The wrap
 * mode chosen in i_cbWrapUOM decides which one of the diameter spin box, the perimeter spin box or
 * the gauge list is shown. Every writer returns early while Const.bIsCableTypeChangedEvent is set,
 * and the spin-box writers also return while the mode handler holds m_bLabelSettingsLock.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace JalneLor
{
    /// <summary>
    ///  Definition of Label setting control for Cable Wrap file
    /// </summary>
    public partial class LabelSettings4CableWrapCtrl : AttributeUnit
    {
        /// <summary>
        /// Constructor. Load the layout of the control.
        /// </summary>
        public LabelSettings4CableWrapCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialize the controls of interface
        /// </summary>
        override public void InitialCtrl()
        {
            i_generalGB.Header = ConfigInfoMgr.UIString.LabelSetting_Title;
            i_Standard.Content = ConfigInfoMgr.UIString.LabelSetting_MeasureUnit;
            i_Doc_Width.Content = ConfigInfoMgr.UIString.LabelSetting_Width;
            i_cbRepeatText.Content = ConfigInfoMgr.UIString.LabelSetting_RepeatText;
            i_gbOption.Header = ConfigInfoMgr.UIString.LabelSetting_Options;
            
            i_btnMediaCheck.Content = ConfigInfoMgr.UIString.LabelSetting_MediaCheck;
            
            // The list position of each unit name is cast to WrapUOM in the selection handler, and
            // the stored mode is cast back to an index, so the order of MeasureUnit must match
            // that enum.
            foreach (string Cur in ConfigInfoMgr.ConfigInfo.MeasureUnit)
            {
                i_cbWrapUOM.Items.Add(Cur);
            }

            // A gauge is stored as its position in this list, because SetWrapAWG takes
            // SelectedIndex, and GetWrapAWG is later used as an index.
            foreach (string Cur in ConfigInfoMgr.ConfigInfo.AWGData)
            {
                i_cbWrapAWG.Items.Add(Cur);
            }

            this.m_cbMediaName = i_cbMediaName;
            i_cbMediaName.SelectionChanged += new SelectionChangedEventHandler(i_cbMediaName_SelectionChanged);
            i_btnMediaCheck.Click += new RoutedEventHandler(i_btnMediaCheck_Click);

            // The spin boxes are initialised and registered with their store getters only when the
            // inherited list exists. Each one gets a millimetre and an inch unit, and its update
            // callback is the matching handler below.
            if (m_listSpinCtrlExInfo != null)
            {
                this.i_scDiameter.Initial(Static.MainWindow, new UpdateBaseValue(this.i_scDiameter_UpdateValue), Double.NaN, Double.NaN, false);
                this.i_scDiameter.AddUnitInfo(bPACEx4DORRAVEL.UnitType.MM, ConfigInfoMgr.ConfigInfo.UnitType.MM, 1, Const.POINT_PER_MM, 1.0);
                this.i_scDiameter.AddUnitInfo(bPACEx4DORRAVEL.UnitType.Inch, ConfigInfoMgr.ConfigInfo.UnitType.Inch, 2, Const.POINT_PER_INCH, 0.1);
                this.m_listSpinCtrlExInfo.Add(new SpinCtrlExInfo(this.i_scDiameter, Static.bPAC.GetWrapDia));

                this.i_scPerimeter.Initial(Static.MainWindow, new UpdateBaseValue(this.i_scPerimeter_UpdateValue), Double.NaN, Double.NaN, false);
                this.i_scPerimeter.AddUnitInfo(bPACEx4DORRAVEL.UnitType.MM, ConfigInfoMgr.ConfigInfo.UnitType.MM, 1, Const.POINT_PER_MM, 1.0);
                this.i_scPerimeter.AddUnitInfo(bPACEx4DORRAVEL.UnitType.Inch, ConfigInfoMgr.ConfigInfo.UnitType.Inch, 2, Const.POINT_PER_INCH, 0.1);
                this.m_listSpinCtrlExInfo.Add(new SpinCtrlExInfo(this.i_scPerimeter, Static.bPAC.GetWrapCir));
            }

            // With two states only, a click never sets IsChecked to null, so the handler can read
            // IsChecked.Value.
            i_cbRepeatText.IsThreeState = false;
            i_cbRepeatText.Checked += new RoutedEventHandler(i_cbRepeatText_CheckStatusChanged);
            i_cbRepeatText.Unchecked += new RoutedEventHandler(i_cbRepeatText_CheckStatusChanged);
  }

        /// <summary>
        /// Update the settings of wrap
        /// </summary>
        override public void UpdateAttributeData()
        {
            UpdateUnitTypeEx();
            
            bPACEx4DORRAVEL.WrapUOM UOM = Static.bPAC.GetWrapUOM();
            // WPF raises SelectionChanged only when the index actually changes; only then does the
            // handler write the mode back and reset visibility. An unchanged mode is refreshed by
            // calling the handler, since the label's gauge may still differ.
            if (i_cbWrapUOM.SelectedIndex == (int)UOM)
                i_cbWrapUOM_SelectionChanged(i_cbWrapUOM, null);
            i_cbWrapUOM.SelectedIndex = (int) UOM;           
            i_cbRepeatText.IsChecked = Static.bPAC.GetWrapRepeat();

            UpdateLabelWidth(false, true);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
        private void i_cbWrapUOM_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The lock is held for the whole method. If SetBaseValue below raises the spin-box
            // callbacks, the diameter and perimeter handlers return instead of writing the
            // refreshed values back.
            m_bLabelSettingsLock = true;

            // All three inputs start hidden, and the switch reveals at most one of them. A mode
            // not listed below leaves all three hidden.
            i_scDiameter.Visibility = Visibility.Hidden;
            i_scPerimeter.Visibility = Visibility.Hidden;
            i_cbWrapAWG.Visibility = Visibility.Hidden;

            bPACEx4DORRAVEL.WrapUOM WrapUOM = (bPACEx4DORRAVEL.WrapUOM)i_cbWrapUOM.SelectedIndex;
            Static.bPAC.SetWrapUOM(WrapUOM);
            
            i_scDiameter.SetBaseValue(Static.bPAC.GetWrapDia());
            i_scPerimeter.SetBaseValue(Static.bPAC.GetWrapCir());

            switch (WrapUOM)
            {
                case bPACEx4DORRAVEL.WrapUOM.Diameter:
                    i_scDiameter.Visibility = Visibility.Visible;
                    i_scDiameter.IsEnabled = true;
                    break;

                case bPACEx4DORRAVEL.WrapUOM.Perimeter:
                    i_scPerimeter.Visibility = Visibility.Visible;
                    i_scPerimeter.IsEnabled = true;
                    break;

                // The cable presets show the perimeter but disable it, so the value can be read
                // but not edited here.
                case bPACEx4DORRAVEL.WrapUOM.CAT5_6:
                case bPACEx4DORRAVEL.WrapUOM.CAT6A:
                case bPACEx4DORRAVEL.WrapUOM.COAX:
                    i_scPerimeter.Visibility = Visibility.Visible;
                    i_scPerimeter.IsEnabled = false;
                    break;               

                case bPACEx4DORRAVEL.WrapUOM.AWG:
                    i_cbWrapAWG.Visibility = Visibility.Visible;
                    // Setting the index can raise the gauge handler, which writes the same index
                    // back and reloads both spin boxes.
                    i_cbWrapAWG.SelectedIndex = Static.bPAC.GetWrapAWG();
                    break;

                default:
                    // Do nothing
                    break;
            }

            m_bLabelSettingsLock = false;
        }

        /// <summary>
        /// A diameter is written only while the mode is Diameter and neither a mode change nor a
        /// cable-type change is in progress. The double is truncated to int, so 12.7 becomes 12.
        /// The stored value is then read back, so the box shows what the store kept.
        /// </summary>
        private void i_scDiameter_UpdateValue(double lfBaseValue)
        {
            if (Static.bPAC.GetWrapUOM() != bPACEx4DORRAVEL.WrapUOM.Diameter)
            {
                return;
            }
            else if (Const.bIsCableTypeChangedEvent || m_bLabelSettingsLock)
            {
                return;
            }
            else
            {
                Static.bPAC.SetWrapDia((int)lfBaseValue);
                i_scDiameter.SetBaseValue(Static.bPAC.GetWrapDia());
            }
        }

        /// <summary>
        /// The rules match the diameter handler but apply to Perimeter mode only, so the preset
        /// modes CAT5_6, CAT6A and COAX never write a perimeter through this path.
        /// </summary>
        private void i_scPerimeter_UpdateValue(double lfBaseValue)
        {
            if (Static.bPAC.GetWrapUOM() != bPACEx4DORRAVEL.WrapUOM.Perimeter)
            {
                return;
            }
            else if (Const.bIsCableTypeChangedEvent || m_bLabelSettingsLock)
            {
                return;
            }
            else
            {
                Static.bPAC.SetWrapCir((int)lfBaseValue);
                i_scPerimeter.SetBaseValue(Static.bPAC.GetWrapCir());
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
        private void i_cbWrapAWG_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Const.bIsCableTypeChangedEvent)
            {
                return;
            }
            else
            {
                // Both boxes are reloaded from the store instead of being computed here, so they
                // show whatever the store now returns for the new gauge.
                Static.bPAC.SetWrapAWG(i_cbWrapAWG.SelectedIndex);

                //Update diameter and perimeter . 
                i_scDiameter.SetBaseValue(Static.bPAC.GetWrapDia());
                i_scPerimeter.SetBaseValue(Static.bPAC.GetWrapCir());
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender"), SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "e")]
        private void i_cbRepeatText_CheckStatusChanged(Object sender, RoutedEventArgs e)
        {
            if (Const.bIsCableTypeChangedEvent)
            {
                return;
            }
            else
            {
                // This handler has no m_bLabelSettingsLock guard. When UpdateAttributeData changes
                // IsChecked, the new value is written straight back to the store.
                Static.bPAC.SetWrapRepeat(i_cbRepeatText.IsChecked.Value);
            }
        }
    }
}
