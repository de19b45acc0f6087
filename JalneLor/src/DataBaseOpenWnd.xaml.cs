/*
 * Dialog that takes a data file path and two reading options, header row and automatic column
 * matching, starting from the given path and the values kept in Static. Only OK with an existing
 * file writes the three values back to Static and closes with true, so Cancel leaves them
 * unchanged.
 */
using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace JalneLor
{
    /// <summary>
    /// Chooses the data file to connect, and how its first row and columns are read.
    /// </summary>
    public partial class DataBaseOpenWnd : PopupWnd
    {
        public DataBaseOpenWnd(string dbFile, Window wndOwner)
            : base(wndOwner)
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            i_tbFileName.Text = dbFile;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title = ConfigInfoMgr.UIString.DataBaseOpen_Title;
            i_lbFileName.Content = ConfigInfoMgr.UIString.DataBaseOpen_FileName;
            i_btnBrowse.Content = ConfigInfoMgr.UIString.DataBaseOpen_Browse;
            i_cb1stRowAsColumn.Content = ConfigInfoMgr.UIString.DataBaseOpen_1stRowAsColumn;
            i_cbAutoMatch.Content = ConfigInfoMgr.UIString.DataBaseOpen_AutoMatch;
            i_btnOK.Content = ConfigInfoMgr.UIString.OK;
            i_btnCancel.Content = ConfigInfoMgr.UIString.Cancel;
            i_cb1stRowAsColumn.IsChecked = Static.Database_HDR;
            i_cbAutoMatch.IsChecked = Static.Database_AutoMatch;
        }

        private void i_btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            // Each OpenFileTypeDB entry is one filter field, so the entries must alternate
            // description and pattern; for example "CSV (*.csv)" and "*.csv" join to "CSV
            // (*.csv)|*.csv".
            fileDialog.Filter = string.Join("|", ConfigInfoMgr.ConfigInfo.OpenFileTypeDB);
            fileDialog.Title = ConfigInfoMgr.UIString.DataBaseOpen_OpenFileDialogTitle;
            // The dialog opens in the current file's folder only when that file exists.
            if (File.Exists(i_tbFileName.Text))
            {
                fileDialog.InitialDirectory = Path.GetDirectoryName(i_tbFileName.Text);
            }
            if (true == fileDialog.ShowDialog(this))
            {
                i_tbFileName.Text = fileDialog.FileName;
            }
        }

        private void i_btnOK_Click(object sender, RoutedEventArgs e)
        {
            // A missing or empty path keeps the dialog open after the error.
            if (string.IsNullOrEmpty(i_tbFileName.Text) || !File.Exists(i_tbFileName.Text))
            {
                Message.ErrMsg(ConfigInfoMgr.ErrorMsg.DataBase_FileNotFound);
                return;
            }
            Static.Database_FilePath = i_tbFileName.Text;
            Static.Database_HDR = (i_cb1stRowAsColumn.IsChecked == true);
            Static.Database_AutoMatch = (i_cbAutoMatch.IsChecked == true);
            // Setting DialogResult closes the modal window and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
