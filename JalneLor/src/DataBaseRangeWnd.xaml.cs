/*
 * Lets the user pick cells from a tabular data source and pushes the picked values into the
 * label's text objects for preview. For a CSV source, the window loads and shows the data through
 * the main window's loading procedure when it opens. Changing the sheet in the combo box reloads
 * the grid, asking for confirmation first when cells are already selected, and puts the old sheet
 * back on refusal or failure. Each selection change updates the select-all checkbox, refreshes the
 * preview and rebuilds ObjectBindInfo, with GetSelectedCells supplying the values in row-major
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;


namespace JalneLor
{
    public partial class DataBaseRangeWnd : DataBaseWndBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner"></param>
        public DataBaseRangeWnd(Window owner, WndEventProc _lpfnWndEventProc) : base(owner, _lpfnWndEventProc)
        {
            InitializeComponent();  // 初期化メソッドを実行し、XAMLに記述したUIオブジェクトを初期配置。
 
            // Must follow InitializeComponent, because dataArea is only created from the XAML
            // there.
            _dataArea = dataArea;
            CommonFunc.ForceFlowDirection(label_DataBasePath);
        }

        // ここは、実際にユーザに見せるウインドウへの初期表示データの動的更新。
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title = ConfigInfoMgr.UIString.DataBase_Title;
            AllSelectCheckBox.Content = ConfigInfoMgr.UIString.DataBase_SelectAll; 
            i_Sheet.Content = ConfigInfoMgr.UIString.DataBase_Sheet;
            CommonFunc.ForceFlowDirection(cbb_SheetNames);

            if (Sourcedata.Filepath.ToLower().EndsWith(".csv"))
            {
                // csv csvは遅いので途中でロード・画面更新するようにします。
                try
                {
                    // A CSV source has no sheets, so the sheet selector is collapsed.
                    stackPanel_Sheet.Visibility = Visibility.Collapsed;
                    Static.MainWindow.DoLoadingProc((o) =>
                    {
                        LoadingDatabaseData(false);
                        UpdateDGDataArea();
                        dataArea.UpdateLayout();
                        return null;
                    }, null, false, false);
                }
                catch (Exception)
                {
                    Message.ErrMsg(ConfigInfoMgr.ErrorMsg.DataBase_OpenFailed);
                }
            }
        }

        public override bool IsHasBinding()
        {
            // A binding exists as soon as at least one cell is selected.
            return GetSelectedCells().Count > 0;
        }

        private void UpdateDGDataArea()
        {
            dataArea.Columns.Clear();
            UpdateDGColumnNames();

            dataArea.ItemsSource = Sourcedata.Datatable.DefaultView;
            // 選択タイミングでナンチャラしようと思っていますが、
            // 複数選択はその途中ではないので、一旦全選択した上で描登タイミングでナンチャラする
            dataArea.SelectedCellsChanged -= DataGrid_SelectedCellsChanged;
            dataArea.SelectAllCells();
            DataGridCellInfo firstCell = dataArea.SelectedCells[0];
            dataArea.UnselectAllCells();
            dataArea.SelectedCellsChanged += DataGrid_SelectedCellsChanged;
            dataArea.SelectedCells.Add(firstCell);
        }

        private void dataArea_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Row headers are 1-based: the row at index 0 shows "1".
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }

        // シートが変更された時にコンボボックスで通知がくる
        private void cbb_SheetNames_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips the reload when the loaded table already belongs to the selected sheet.
            if (Sourcedata.Datatable != null && Sourcedata.Datatable.TableName.Equals(Sourcedata.Selectsheet))
            {
                return; //ウインドウオープンをちゃんとできていないのでなぜか呼ばれてしまう
            }

            try
            {
                // RemovedItems is non-empty only when a previous sheet existed. If cells are
                // selected and the user does not confirm, Selectsheet gets the previous item's key
                // back and nothing is reloaded.
                if (e.RemovedItems.Count > 0 && GetSelectedCells().Count > 0 &&
                    Message.QuestionMsg2(ConfigInfoMgr.QuestionMsg.DataBase_Changing) != MessageBoxResult.OK)
                {
                    Sourcedata.Selectsheet = ((KeyValuePair<string, string>)(e.RemovedItems[0])).Key;
                    return;
                }
                Static.MainWindow.DoLoadingProc((o) =>
                {
                    try
                    {
                        LoadingDatabaseData(false);
                        UpdateDGDataArea();
                    }
                    catch (Exception)
                    {
                        // The rethrow sends the failure on past the lambda, and finally still
                        // refreshes the grid layout. If the failure reaches the outer catch, it
                        // shows the error and restores the previous sheet.
                        throw;
                    }
                    finally
                    {
                        dataArea.UpdateLayout();
                    }
                    return null;
                }, null, false, false);
            }
            catch(Exception)
            {
                Message.ErrMsg(ConfigInfoMgr.ErrorMsg.DataBase_OpenFailed);
                if (e.RemovedItems.Count > 0)
                {
                    Sourcedata.Selectsheet = ((KeyValuePair<string, string>)(e.RemovedItems[0])).Key;
                }
                return;
            }

        }

        private void CheckBox_AllChecked(object sender, RoutedEventArgs e)
        {
            dataArea.SelectAllCells();
        }

        private void CheckBox_AllUnChecked(object sender, RoutedEventArgs e)
        {
            dataArea.UnselectAllCells();
        }

        public List<string> GetSelectedCells()
        {
            List<string> result = new List<string>();

            // OrderBy is stable, so sorting by column and then by row gives row-major order. For
            // example, the cells (row1,col0), (row0,col1), (row0,col0) come out as row0col0,
            // row0col1, row1col0.
            foreach (DataGridCellInfo item in dataArea.SelectedCells.OrderBy(c=>dataArea.Columns.IndexOf(c.Column)).OrderBy(c=>dataArea.Items.IndexOf(c.Item)))
            {
                // DataGridが参照しているデータや表示行、列数の情報にアクセス
                // Datatable.Rows, DefaultView, DefaultView[index].Row, 
                DataRow dataRow = (item.Item as DataRowView).Row;
                // Grid column i is bound to table column i, wherever the user has dragged it.
                object data = dataRow[dataArea.Columns.IndexOf(item.Column)];

                // Each value is added as its string form, whatever the cell's type.
                result.Add(data.ToString());
            }

            return result;
        }

        private void DataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (dataArea.SelectedCells.Count == 0)
            {
                AllSelectCheckBox.IsChecked = false;
            }
            else if (dataArea.SelectedCells.Count == Sourcedata.Datatable.Columns.Count * Sourcedata.Datatable.Rows.Count)
            {
                AllSelectCheckBox.IsChecked = true;
            }
            else
            {
                AllSelectCheckBox.IsChecked = null;
            }

            Static.MainWindow.UpdatePreviewData();

            //プレビュー画像表示処理
            List<string> SelectedItemList = GetSelectedCells();
            // Selected value i goes to text object i, and the loop stops at whichever count is
            // smaller, so surplus values or surplus objects are left alone.
            for (int i = 0; i < Static.bPAC.GetTextObjectCount() && (i < SelectedItemList.Count); i++)
            {
                object[] args = new object[] { i, SelectedItemList[i], true, true, false };// index, strText, AllReplace, SendPrint, bCheckOverText
                lpfnWndEventProc(WndEvent.SetTextObjectContentByIndex, args);
            }

            //選択列情報を更新
            ObjectBindInfo.Clear();
            // The same minimum as the loop above, so ObjectBindInfo ends up with one entry for
            // each text object that received a value, keyed 0 upward.
            int TextObjectCount = Math.Min(Static.bPAC.GetTextObjectCount(), GetSelectedCells().Count);
            for (int i = 0; i < TextObjectCount; i++)
            {
                ObjectBindInfo.Add(i, Sourcedata.ColumnList[0]);
            }
            return;
        }
    }

}
