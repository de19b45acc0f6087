/*
 * Options dialog that shows the current settings from Static and writes them back when OK is
 * clicked. The constructor loads check boxes and radio buttons from Static, and Window_Loaded sets
 * captions and fills the language list. The OK handler stores the new values, saves the analytics
 * choice in the current-user registry and passes it to bPAC, then closes with DialogResult true.
 * The unit type is not written by OK; callers read it through GetUnitType.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using bPACEx4DORRAVEL;
using Microsoft.Win32;

namespace JalneLor
{
    /// <summary>
    /// ToolOptions.xaml の相互作用ロジック
    /// </summary>
    public partial class ToolOptions : PopupWnd
    {
        /** Constructor		Date 2010/11/16
        	@param		System.Windows.Window wndOwner		: owner of Pop-up window.
        	@return		none
        */
        public ToolOptions(System.Windows.Window wndOwner)
            : base(wndOwner)
        {
            InitializeComponent();

            // The check box means "do not display", so it holds the inverse of ShowNewDlg.
            i_cbShowNewDlgBox.IsChecked = !Static.ShowNewDlg;
            i_GoogleCheckBox.IsChecked = Static.GoogleAnalytics;

            // When range databases are unsupported, the mode group is hidden and the mode is
            // forced to BindingColumn, so the switch below always checks the binding-column
            // button.
            if (!Static.Database_IsRangeDBSupported)
            {
                i_DBConnectModeGB.Visibility = Visibility.Collapsed;            // hide option
                Static.Database_ConnectionMode = DatabaseConnectionMode.BindingColumn;
            }

            // A unit type other than MM or Inch leaves both buttons unchecked, and GetUnitType
            // then reports Inch.
            switch (Static.bPAC.GetUnitType())
            {
                case UnitType.MM: i_rbUnitTypeMM.IsChecked = true; break;
                case UnitType.Inch: i_rbUnitTypeInch.IsChecked = true; break;
            }

            switch (Static.Database_ConnectionMode)
            {
                case DatabaseConnectionMode.RangeSelect: i_rbRangeSelection.IsChecked = true; break;
                case DatabaseConnectionMode.BindingColumn: i_rbBindingColumn.IsChecked = true; break;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title = ConfigInfoMgr.UIString.ToolOptions_Title;
            i_UnitGB.Header = ConfigInfoMgr.UIString.ToolOptions_UnitType_Title;
            i_rbUnitTypeMM.Content = ConfigInfoMgr.UIString.ToolOptions_UnitType_MM;
            i_rbUnitTypeInch.Content = ConfigInfoMgr.UIString.ToolOptions_UnitType_Inch;
            i_DBConnectModeGB.Header = ConfigInfoMgr.UIString.ToolOptions_DBConnectMode_Title;
            i_rbRangeSelection.Content = ConfigInfoMgr.UIString.ToolOptions_DBConnectMode_RangeSelection;
            i_rbBindingColumn.Content = ConfigInfoMgr.UIString.ToolOptions_DBConnectMode_BindingColumn;
            i_cbShowNewDlgBox.Content = ConfigInfoMgr.UIString.ToolOptions_IsNotDisplay;
            i_LanguageGB.Header = ConfigInfoMgr.UIString.ToolOptions_Language_Title;
            i_lbRestart.Content = ConfigInfoMgr.UIString.ToolOptions_Restart_Intro;
            i_GoogleGB.Header = ConfigInfoMgr.UIString.ToolOptions_Google_Title;
            i_GoogleTextBox.Text = ConfigInfoMgr.UIString.ToolOptions_Google_TextBox;
            i_GoogleCheckBox.Content = ConfigInfoMgr.UIString.ToolOptions_Google_IsSend;
            i_btnOk.Content = ConfigInfoMgr.UIString.OK;

            // Languages are added in list order, and the entry whose Language equals
            // Static.Language is selected; if none matches, nothing is selected.
            foreach (ConfigInfo configItem in ConfigInfoMgr.ConfigInfoData.ConfigInfoList)
            {
                i_cbChooseLanguage.Items.Add(configItem.Text);
                if (configItem.Language == Static.Language)
                {
                    i_cbChooseLanguage.SelectedItem = configItem.Text;
                }
            }
            // Applied after the combo box is filled, so its flow direction covers the added items.
            CommonFunc.ForceFlowDirection(i_cbChooseLanguage);
        }

        /** GetUnitType		Date 2010/11/16
        	@param		none
        	@return		bPACEx4DORRAVEL.UnitType
        */
        public UnitType GetUnitType()
        {
            // IsChecked is a nullable bool, so only an explicit true counts as MM; false or null
            // falls through to Inch.
            if (i_rbUnitTypeMM.IsChecked == true)         // i_rbUnitTypeMM is check
            {
                return UnitType.MM;
            }
            else                                        // i_rbUnitTypeInch is check
            {
                return UnitType.Inch;
            }
        }

        /** i_btnOk_Click		Date 2011/04/15
            @param		System.Object sender			: control.
            @param		System.Object e					: event.
            @return     none
        */
        void i_btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Stores the inverse of the check box again, matching how the constructor loaded it.
            Static.ShowNewDlg = !(i_cbShowNewDlgBox.IsChecked == true);
            
            // The language is found by comparing display text; if several entries share one text,
            // the last match wins.
            foreach (ConfigInfo configItem in ConfigInfoMgr.ConfigInfoData.ConfigInfoList)
            {
                if (configItem.Text == i_cbChooseLanguage.SelectedItem.ToString())
                {
                    Static.Language = configItem.Language;
                }
            }

            // Only an explicit true on the range button selects RangeSelect; any other state gives
            // BindingColumn.
            Static.Database_ConnectionMode = (i_rbRangeSelection.IsChecked == true)
                        ? DatabaseConnectionMode.RangeSelect
                        : DatabaseConnectionMode.BindingColumn;

            Static.GoogleAnalytics = (bool)i_GoogleCheckBox.IsChecked;
            // Writes 1 or 0 under the value name "Agreed" in the current user's registry hive, so
            // the choice is kept across sessions.
            Static.RegistryInfo.SetDataToRegedit(Registry.CurrentUser, "Software\\Brother Industries, Ltd.\\CableLabel\\Settings\\GoogleAnalytics", "Agreed", Static.GoogleAnalytics ? 1 : 0);
            Static.bPAC.EnableGoogleAnalytics(Static.GoogleAnalytics);

            // Setting DialogResult to true tells the caller to read the new settings, such as
            // GetUnitType.
            DialogResult = true;
            Close();
        }

    }
}
