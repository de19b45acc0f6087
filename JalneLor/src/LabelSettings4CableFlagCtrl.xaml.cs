/*
 * Builds the cable-flag label settings panel: it sets localized captions, wires the media combo
 * box and media-check button, sets up spin controls for flag length and cable diameter, and maps
 * four flag-layout radio buttons. A spin-control edit is written to Static.bPAC, and then both
 * spin controls are read back from bPAC, so they show the values bPAC holds. UpdateAttributeData
 * refreshes unit type, width and layout through inherited helpers. dictFlagLayout and the
 * spin-control registrations only exist after InitialCtrl has run.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace JalneLor
{
    /// <summary>
    /// LabelSettings4CableFlagCtrl.xaml  Interaction logic.
    /// </summary>
    public partial class LabelSettings4CableFlagCtrl : AttributeUnit
    {
        /** Constructor     Date 2014/10/22
        @return     none
        */
        public LabelSettings4CableFlagCtrl()
            : base()
        {
            InitializeComponent();
        }

        /** 
        Initial all player in Label Settings.
        @return     void
        */
        public override void InitialCtrl()
        {
            i_generalGB.Header = ConfigInfoMgr.UIString.LabelSetting_Title;
            i_lFlagLength.Content = ConfigInfoMgr.UIString.LabelSetting_FlagLength;
            i_Diameter.Content = ConfigInfoMgr.UIString.LabelSetting_CableDiameter;
            i_DiaHeight.Content = ConfigInfoMgr.UIString.LabelSetting_Width;
            i_Option.Header = ConfigInfoMgr.UIString.LabelSetting_FlagLayout;
            i_btnMediaCheck.Content = ConfigInfoMgr.UIString.LabelSetting_MediaCheck;
            // Hands this panel's media combo box to the inherited field, so base-class code works
            // on this control.
            m_cbMediaName = i_cbMediaName;
            i_cbMediaName.SelectionChanged += new SelectionChangedEventHandler(i_cbMediaName_SelectionChanged);
            i_btnMediaCheck.Click += new RoutedEventHandler(i_btnMediaCheck_Click);

            // The spin controls are only set up and registered when the inherited list exists;
            // when it is null they stay uninitialized and unregistered.
            if (m_listSpinCtrlExInfo != null)
            {
                i_scFlagLength.Initial(Static.MainWindow, i_scFlagLength_UpdateValue);
                // Each spin control gets one MM entry and one Inch entry, with different arguments
                // per unit (1 and 1.0 for MM, 2 and 0.1 for Inch).
                i_scFlagLength.AddUnitInfo(bPACEx4DORRAVEL.UnitType.MM, ConfigInfoMgr.ConfigInfo.UnitType.MM, 1, Const.POINT_PER_MM, 1.0);
                i_scFlagLength.AddUnitInfo(bPACEx4DORRAVEL.UnitType.Inch, ConfigInfoMgr.ConfigInfo.UnitType.Inch, 2, Const.POINT_PER_INCH, 0.1);
                // Pairs the spin control with the bPAC getter that supplies its value, so code
                // that walks the list can refresh it.
                m_listSpinCtrlExInfo.Add(new SpinCtrlExInfo(i_scFlagLength, Static.bPAC.GetFlagLength));

                i_scDiameter.Initial(Static.MainWindow, i_scDiameter_UpdateValue);
                i_scDiameter.AddUnitInfo(bPACEx4DORRAVEL.UnitType.MM, ConfigInfoMgr.ConfigInfo.UnitType.MM, 1, Const.POINT_PER_MM, 1.0);
                i_scDiameter.AddUnitInfo(bPACEx4DORRAVEL.UnitType.Inch, ConfigInfoMgr.ConfigInfo.UnitType.Inch, 2, Const.POINT_PER_INCH, 0.1);
                m_listSpinCtrlExInfo.Add(new SpinCtrlExInfo(i_scDiameter, Static.bPAC.GetFlagDia));
            }

            // A fresh dictionary on every call, so a repeated call replaces the map and does not
            // hit a duplicate key.
            dictFlagLayout = new Dictionary<bPACEx4DORRAVEL.FlagLayout, RadioButton>();
            dictFlagLayout.Add(bPACEx4DORRAVEL.FlagLayout.AAHorizontal, i_rbFLAAHorizontal);
            dictFlagLayout.Add(bPACEx4DORRAVEL.FlagLayout.AAVertical, i_rbFLAAVertical);
            dictFlagLayout.Add(bPACEx4DORRAVEL.FlagLayout.ABHorizontal, i_rbFLABHorizontal);
            dictFlagLayout.Add(bPACEx4DORRAVEL.FlagLayout.ABVertical, i_rbFLABVertical);
            // All four layout buttons share one Checked handler.
            i_rbFLAAHorizontal.Checked += new RoutedEventHandler(i_rbFlagLayout_Checked);
            i_rbFLAAVertical.Checked += new RoutedEventHandler(i_rbFlagLayout_Checked);
            i_rbFLABHorizontal.Checked += new RoutedEventHandler(i_rbFlagLayout_Checked);
            i_rbFLABVertical.Checked += new RoutedEventHandler(i_rbFlagLayout_Checked);
        }

        /** Update AttributeUnit UI Data
        @return     void
        */
        public override void UpdateAttributeData()
        {
            // DiameterHeight unit type
            UpdateUnitTypeEx();

            // DiameterHeight Data
            UpdateLabelWidth(false, true);

            // FlagLayout
            UpdateFlagLayout();
        }

        /** Spin control of Flag Length's event.
        @param      double	lfBaseValue	:	point unit.
        @return     void	:
        */
        private void i_scFlagLength_UpdateValue(double lfBaseValue)
        {
            // Edits are ignored while a cable-type change is in progress or the settings are
            // locked, so values set programmatically are not written back to bPAC.
            if ( Const.bIsCableTypeChangedEvent || m_bLabelSettingsLock )
            {
                return;
            }
            // The point value is cast to int, which drops the fraction, e.g. 12.7 points is stored
            // as 12.
            Static.bPAC.SetFlagLength((int)lfBaseValue);
            // Both controls are reloaded from bPAC after the set, so they show what bPAC now holds
            // rather than the raw typed value.
            i_scFlagLength.SetBaseValue(Static.bPAC.GetFlagLength());
            i_scDiameter.SetBaseValue(Static.bPAC.GetFlagDia());
        }

        /** Spin control of Cable Diameter's event.
        @param      double	lfBaseValue	:	point unit.
        @return     void	:
        */
        private void i_scDiameter_UpdateValue(double lfBaseValue)
        {
            if ( Const.bIsCableTypeChangedEvent || m_bLabelSettingsLock )
            {
                return;
            }
            // Same truncating int cast as for flag length; the diameter is stored in points.
            Static.bPAC.SetFlagDia((int)lfBaseValue);
            // Mirrors the flag-length handler: both controls are re-read from bPAC after the set.
            i_scDiameter.SetBaseValue(Static.bPAC.GetFlagDia());
            i_scFlagLength.SetBaseValue(Static.bPAC.GetFlagLength());
        }
    }
}
