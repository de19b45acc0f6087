/*
 * Drives a label settings panel for flag-style die-cut labels. InitialCtrl sets localized
 * headings, hooks up the media and flag-layout controls and maps each flag-layout value to its
 * radio button, so it must run before any of those handlers can fire. UpdateAttributeData
 * refreshes unit type, label width and flag layout, in that order. Value-change callbacks pass
 * flag length and diameter to Static.bPAC unless a cable-type change or the settings lock is in
 * progress.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace JalneLor
{
    /// <summary>
    /// LabelSettings4DiecutFlagCtrl.xaml 的互動邏輯
    /// </summary>
    public partial class LabelSettings4DiecutFlagCtrl : AttributeUnit
    {
        public LabelSettings4DiecutFlagCtrl()
        {
            InitializeComponent();
        }

        public override void InitialCtrl()
        {
            i_generalGB.Header = ConfigInfoMgr.UIString.LabelSetting_Title;
            i_Option.Header = ConfigInfoMgr.UIString.LabelSetting_FlagLayout;
            i_btnMediaCheck.Content = ConfigInfoMgr.UIString.LabelSetting_MediaCheck;

            m_cbMediaName = i_cbMediaName;
            i_cbMediaName.SelectionChanged += i_cbMediaName_SelectionChanged;
            i_btnMediaCheck.Click += i_btnMediaCheck_Click;

            // All four radio buttons share one Checked handler, and this dictionary maps each
            // layout value to its button.
            dictFlagLayout = new Dictionary<bPACEx4DORRAVEL.FlagLayout, RadioButton>();
            dictFlagLayout.Add( bPACEx4DORRAVEL.FlagLayout.AAHorizontal, i_rbFLAAHorizontal );
            dictFlagLayout.Add( bPACEx4DORRAVEL.FlagLayout.AAVertical, i_rbFLAAVertical );
            dictFlagLayout.Add( bPACEx4DORRAVEL.FlagLayout.ABHorizontal, i_rbFLABHorizontal );
            dictFlagLayout.Add( bPACEx4DORRAVEL.FlagLayout.ABVertical, i_rbFLABVertical );
            i_rbFLAAHorizontal.Checked += i_rbFlagLayout_Checked;
            i_rbFLAAVertical.Checked += i_rbFlagLayout_Checked;
            i_rbFLABHorizontal.Checked += i_rbFlagLayout_Checked;
            i_rbFLABVertical.Checked += i_rbFlagLayout_Checked;
        }

        public override void UpdateAttributeData()
        {
            UpdateUnitTypeEx();
            UpdateLabelWidth( false, true );
            UpdateFlagLayout();
        }

        private void i_scFlagLength_UpdateValue( double lfBaseValue )
        {
            if( Const.bIsCableTypeChangedEvent || m_bLabelSettingsLock )
                return;

            // The cast truncates toward zero, so 12.7 is sent as 12.
            Static.bPAC.SetFlagLength( (int)lfBaseValue );
        }

        private void i_scDiameter_UpdateValue( double lfBaseValue )
        {
            // Same guard as for flag length: while either flag is set, a diameter change is not
            // passed on.
            if (Const.bIsCableTypeChangedEvent || m_bLabelSettingsLock)
                return;

            Static.bPAC.SetFlagDia( (int)lfBaseValue );
        }


    }
}
