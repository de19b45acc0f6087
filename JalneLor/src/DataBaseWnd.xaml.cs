/*
 * Shows a table loaded from a data file in a grid and links each text object on the layout to one
 * of its columns, so that the selected row's values are pushed into those objects. Loading runs
 * inside the main window's loading procedure: a CSV path loads on window load, and other sources
 * load when a sheet is picked. After loading, SetBindingRelationship rebuilds the object-to-column
 * map in ObjectBindInfo, binds the grid and refills the column list through
 * SetDataBaseColumnsToList. Selecting a row calls UpdateDataFromDBToPreview, which sends every
 * bound column's value through the window event callback. Per-row copy counts live in column_copy
 * and are capped by MaxCopy, and checked rows are marked in column_mark.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using Microsoft.Win32;
using System.Windows.Input;
using Binding = System.Windows.Data.Binding;
using bPACEx4DORRAVEL;
using Path = System.IO.Path;
using Application = System.Windows.Application;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using ContextMenu = System.Windows.Controls.ContextMenu;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridCell = System.Windows.Controls.DataGridCell;
using DataGridCellInfo = System.Windows.Controls.DataGridCellInfo;
using Grid = System.Windows.Controls.Grid;
using MenuItem = System.Windows.Controls.MenuItem;
using UserControl = System.Windows.Controls.UserControl;
using DataBaseInterface;
using TransferCnv;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace JalneLor
{
    /// <summary>
    /// DataBaseWnd.xaml の相互作用ロジック
    /// </summary>
    public partial class DataBaseWnd : DataBaseWndBase
    {
        /// <summary>
        /// Set while a sheet change is processed, so a nested sheet SelectionChanged raised during
        /// that work returns at once instead of reloading.
        /// </summary>
        private bool dataBaseLoadingFlag = false;
        /// <summary>
        /// Upper limit for copies per row, used to clamp column_copy, the spin control range and
        /// the repeat buttons; it is zero until the constructor sets it.
        /// </summary>
        int MaxCopy = 0;

        public DataBaseWnd(Window owner, WndEventProc _lpfnWndEventProc,int iMaxCopy)
            : base(owner, _lpfnWndEventProc)
        {
            InitializeComponent();
            lpfnWndEventProc = _lpfnWndEventProc;
            CommonFunc.ForceFlowDirection(label_DataBasePath);
            MaxCopy = iMaxCopy;
            _dataArea = dataArea;
			// MaxCopy must be assigned before this call because it becomes the spin range
			// (1..MaxCopy); spin changes reach SpinCtrlCount_UpdateValue, which writes into
			// checked rows.
			SpinCtrlCount.Initial(this, new UpdateBaseValue(SpinCtrlCount_UpdateValue), 1, MaxCopy, true);
			SpinCtrlCount.AddUnitInfo(null, null, 0, 1, 1);
		}

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lpfnMethod4LoadingDlg lpfnMethod = null;
            this.Title = ConfigInfoMgr.UIString.DataBase_Title;
            this.AllSelectCheckBox.Content = ConfigInfoMgr.UIString.DataBase_SelectAll;
            this.i_lPrint.Header = ConfigInfoMgr.UIString.DataBase_Copies;
            this.AllCopySetting.Text = ConfigInfoMgr.UIString.DataBase_SetCopies;
            this.i_Sheet.Content = ConfigInfoMgr.UIString.DataBase_Sheet;
            this.i_Column.Content = ConfigInfoMgr.UIString.DataBase_Column;

            CommonFunc.ForceFlowDirection(cbb_SheetNames);
            CommonFunc.ForceFlowDirection(cbb_ColumnNames);
			// The check is case-insensitive, so "DATA.CSV" also qualifies; for other paths nothing
			// is loaded here.
			if (Sourcedata.Filepath.ToLower().EndsWith(".csv"))
			{
                // A CSV has a single table, so the sheet selector is hidden.
                stackPanel_Sheet.Visibility = System.Windows.Visibility.Collapsed;
				SpinCtrlCount.SetBaseValue(1.0);

				//ずっとLoading画面表示
				try
                {
					// Order matters: the data is loaded first, then column names, and only then
					// the binding map, which reads Sourcedata.Datatable and ColumnList.
					Static.MainWindow.DoLoadingProc(lpfnMethod = delegate(object obj)
					{
						this.LoadingDatabaseData(true);
						UpdateDGColumnNames();
						SetBindingRelationship();
						dataArea.UpdateLayout();
                        return null;
					}, null, false, false);

                }
                catch (Exception)
                {
                    //行が一つもない場合、エラー
                    cbb_ColumnNames.IsEnabled = Sourcedata.Datatable != null;

                    // Any failure inside the loading delegate ends here, leaving the column combo
                    // enabled only if a table exists.
                    Message.ErrMsg(ConfigInfoMgr.ErrorMsg.DataBase_OpenFailed);
                }
			}

			SpinCtrlCount.SetUpdateBaseValueAtTextChangedFlag(); 
		}
        private void Window_Closed(object sender, EventArgs e)
        {
            // Detaching first keeps the swap to an empty view from running the preview update for
            // a vanishing selection.
            dataArea.SelectionChanged -= DataGrid_SelectionChanged;
            dataArea.ItemsSource = new DataTable().DefaultView;
            base.Window_Closed(sender, e);
        }

        // Sheetの変わり可能なラベルリストに合わせてスケール
        public void ResetObjectColInfo4Sheet()
        {
            // The target size is the block size for a patch panel cable type, otherwise the text
            // object count.
            int textObjectCount = 0;
            if (CableTypeEx.PatchPanel == Static.bPAC.GetCableType())
            {
                textObjectCount = Static.bPAC.GetBlockSize();
            }
            else
            {
                textObjectCount = Static.bPAC.GetTextObjectCount();
            }
            // Resizes ObjectBindInfo while keeping existing bindings, assuming keys run
            // 0..Count-1: with 3 entries and a target of 5, keys 3 and 4 are added empty; with 5
            // and a target of 2, keys 4, 3 and 2 are removed in that order.
            if (ObjectBindInfo.Count < textObjectCount)
            {
                for (int i = ObjectBindInfo.Count; i < textObjectCount; i++)
                {
                    ObjectBindInfo.Add(i, string.Empty);
                }
            }
            else if (ObjectBindInfo.Count > textObjectCount)
            {
                while (ObjectBindInfo.Count > textObjectCount)
                {
                    ObjectBindInfo.Remove(ObjectBindInfo.Count - 1);
                }
            }
        }

        // 指定したオブジェクト連携情報を返す
        public string GetBindingColumnName(int i)
        {
            // A missing key or any other exception yields an empty string, the same value an
            // unbound object has.
            try
            {
                return ObjectBindInfo[i];
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        // 対象の番号に合わせて、連携データを自動的に更新
        public void UpdateDataBaseSettingsData(int idxObject)
        {
            // Only indexes present in the map are synced to the column combo.
            if (ObjectBindInfo.Keys.Contains(idxObject) == false)
            {
                return; // 対象以外は無視
            }
            string columnName = ObjectBindInfo[idxObject];
            BindingColumns bindsTemp = (this.FindResource("columns") as BindingColumns);
            if (string.IsNullOrEmpty(columnName))
            {
                // An empty binding selects index 0, the "no bind" entry that
                // SetDataBaseColumnsToList always puts first.
                bindsTemp.bIsSelectedAction = true;
                bindsTemp.BindingIndex = 0;
            }
            else
            {
                bindsTemp.bIsSelectedAction = false;
                // When a real column carries the same text as the "no bind" label, selecting by
                // name could land on entry 0, so that column's recorded index is used instead;
                // bIsSelectedAction stays false while the binding is set.
                if (bindsTemp.iColumn4SameName >= 0 && columnName == ConfigInfoMgr.UIString.DataBase_NoBind)
                {
                    bindsTemp.BindingIndex = bindsTemp.iColumn4SameName;
                }
                else
                {
                    bindsTemp.BindingColumn = columnName;
                }
                bindsTemp.bIsSelectedAction = true;
            }
        }

        // FacePlateの変わり可能なラベルリストに合わせてスケール
        public void ResetObjectColInfo4Sheet4FacePlate()
        {
            // Same resize as ResetObjectColInfo4Sheet, but the target is always the text object
            // count.
            int textObjectCount = Static.bPAC.GetTextObjectCount();
            if (textObjectCount < ObjectBindInfo.Count)
            {
                while (textObjectCount < ObjectBindInfo.Count)
                {
                    ObjectBindInfo.Remove(ObjectBindInfo.Count - 1);
                }
            }
            else if (textObjectCount > ObjectBindInfo.Count)
            {
                while (textObjectCount > ObjectBindInfo.Count)
                {
                    ObjectBindInfo.Add(ObjectBindInfo.Count, string.Empty);
                }
            }
        }

        //datacolumns
        private void cbb_ColumnNames_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BindingColumns bindsTemp = (this.FindResource("columns") as BindingColumns);
            // The combo's change is handled by the shared BindingColumns resource.
            bindsTemp.SelectedChangedAction();
        }

        private void cbb_SheetNames_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            lpfnMethod4LoadingDlg lpfnMethod = null;
            // Skips re-entrant calls and reselection of the sheet whose table is already loaded.
            if (dataBaseLoadingFlag) return;
            if (Sourcedata.Datatable != null
                && Sourcedata.Datatable.TableName.Equals(Sourcedata.Selectsheet)) return;
            try
            {
                dataBaseLoadingFlag = true;

                // If objects are bound and the user declines the warning, the previous sheet key
                // (items are KeyValuePair<string,string>) is restored and nothing reloads.
                if (e.RemovedItems.Count > 0
                    && IsHasBinding() == true
                    && MessageBoxResult.OK != Message.QuestionMsg2(ConfigInfoMgr.QuestionMsg.DataBase_Changing))
                {
                    Sourcedata.Selectsheet = ((KeyValuePair<string, string>)e.RemovedItems[0]).Key;
                    return;
                }

                //ずっとLoading画面表示
                try
                {
                    Static.MainWindow.DoLoadingProc(lpfnMethod = delegate(object obj)
                    {
						try
						{
							LoadingDatabaseData(true);
							AllSelectCheckBox.IsChecked = false;
							// Only the two fixed grid columns (mark, copies) are kept. The rest
							// belong to the previous sheet and are removed before the new sheet's
							// columns are added.
							while (dataArea.Columns.Count > 2)
							{
								dataArea.Columns.RemoveAt(2);
							}
							UpdateDGColumnNames();
						}
						catch
						{
							throw;	// 前のtryでは、finallyのみなのでエラーはここで拾う
						}
					    finally
						{
							// These steps run even when loading threw: the binding map is rebuilt,
							// the copies spin is reset to 1 and the layout is refreshed.
							this.cbb_ColumnNames.IsEnabled = Sourcedata.Datatable != null;
							SetBindingRelationship();

							SpinCtrlCount.SetBaseValue(1.0);

							dataArea.UpdateLayout();
                        } return null;
                    }, null, false, false);
                }
                catch (Exception)
                {
                    // On failure the selector goes back to the sheet that was shown before.
                    Message.ErrMsg(ConfigInfoMgr.ErrorMsg.DataBase_OpenFailed);

                    if (e.RemovedItems.Count > 0)
                    {
                        Sourcedata.Selectsheet = ((KeyValuePair<string, string>)e.RemovedItems[0]).Key;
                    }
                }
            }
            finally
            {
                // Cleared last, so SelectionChanged events raised while restoring the sheet are
                // ignored.
                dataBaseLoadingFlag = false;
            }
        }

		/// <summary>
		/// Rebuilds the map with one entry per text object; with auto-match, object i binds
		/// positionally to column i, e.g. 3 objects and 2 columns give 0→column 0, 1→column 1,
		/// 2→unbound.
		/// </summary>
		public void SetBindingRelationship()
		{
			ObjectBindInfo.Clear();
			// オブジェクトと連携テーブルの連結
			int textObjectCount = Static.bPAC.GetTextObjectCount();
			for (int i = 0; i < textObjectCount; i++)
			{
				if (Static.Database_AutoMatch && i < Sourcedata.ColumnList.Count)
				{
					ObjectBindInfo.Add(i, Sourcedata.ColumnList[i]);
					Static.bPAC.SetUpdatePreviewFlag();//データベース読み込む時にプレビューチェック表示
				}
				else
				{
					ObjectBindInfo.Add(i, string.Empty);
				}
			}
			// The preview refresh runs after the whole map is built.
			Static.MainWindow.UpdatePreviewData();

			// 初回はこのタイミングでバインド
			dataArea.ItemsSource = Sourcedata.Datatable.DefaultView;

			//始め表示のはじめに選択されてないから、
			//UpdateDataFromDBToPreview()は実行できない。原因はまだ分からない。
			dataArea.SelectedIndex = 0;
			// With an empty table the selection stays -1, so the preview update is called
			// directly; it then sends an empty string to each bound object. Otherwise the
			// selection change itself reaches UpdateDataFromDBToPreview through
			// DataGrid_SelectionChanged.
			if (dataArea.SelectedIndex == -1)
			{
				UpdateDataFromDBToPreview();
			}
			SetDataBaseColumnsToList(Sourcedata.ColumnList);
		}

		/// <summary>
		/// Fills the combo so that entry 0 is "no bind" and data column k sits at index k+1; a
		/// column whose text equals the "no bind" label has its index stored in iColumn4SameName.
		/// </summary>
		public void SetDataBaseColumnsToList(List<string> columns)
		{
			BindingColumns bindsTemp = (this.FindResource("columns") as BindingColumns);
			bindsTemp.Columns.Clear();
			// The selection is cleared before the list is rebuilt, and the combo is then synced to
			// the currently selected object.
			bindsTemp.BindingIndex = -1;
			bindsTemp.Columns.Add(ConfigInfoMgr.UIString.DataBase_NoBind);
			foreach (string item in columns)
			{
				if (item == ConfigInfoMgr.UIString.DataBase_NoBind)
				{
					bindsTemp.iColumn4SameName = bindsTemp.Columns.Count;
				}
				bindsTemp.Columns.Add(item);
			}
			// テキストの情報による連携
			UpdateDataBaseSettingsData(Static.bPAC.GetSelectedObjectIndex());
		}

		void CheckBox_AllChecked(object sender, RoutedEventArgs e)
        {
            // Does nothing without a table; otherwise sets column_mark on every row.
            if (Sourcedata.Datatable == null) return;
            foreach (DataRow dr in Sourcedata.Datatable.Rows)
            {
                dr["column_mark"] = true;
            }
            AllSelectCheckBox.IsChecked = true;
        }

        void CheckBox_AllUnChecked(object sender, RoutedEventArgs e)
        {
            // Does nothing without a table; otherwise clears column_mark on every row.
            if (Sourcedata.Datatable == null) return;
            foreach (DataRow dr in Sourcedata.Datatable.Rows)
            {
                dr["column_mark"] = false;
            }
            AllSelectCheckBox.IsChecked = false;
        }

        private void SpinCtrlCount_UpdateValue ( double lfBaseValue )
        {
        	// The spin value is truncated toward zero, so 3.7 becomes 3.
        	SetTextNumberToRowitem((int)lfBaseValue);
        }

        /// <summary>
        /// Writes the copy count into checked rows, capped by MaxCopy, then clamps any other row
        /// above the cap; with MaxCopy 10 and a value of 12, checked rows get 10.
        /// </summary>
        private void SetTextNumberToRowitem(int text)
        {
            if (Sourcedata.Datatable == null) return;

            DataRow[] drs = Sourcedata.Datatable.Select("column_mark = true");//チェックマークがあるなら
            foreach (DataRow dr in drs)
            {
                dr["column_copy"] = Math.Min(text, MaxCopy);
            }

            drs = Sourcedata.Datatable.Select("column_copy > " + MaxCopy);
            foreach (DataRow dr in drs)//コピー数は最大部数より大きい行が有って場合
            {
                dr["column_copy"] = MaxCopy;
            }
        }

        public int GetCurRecord()
        {
            // Returns -1 when no row is selected.
            return dataArea.SelectedIndex;
        }

        public int GetRecordCount()
        {
            return Sourcedata.GetSelectCount();
        }
        public int GetAllRowsCount()
        {
            if (Sourcedata.Datatable == null)
            {
                return 0;
            }
            return Sourcedata.Datatable.Rows.Count;
        }

        public int GetCopy()
        {
            // The spin value is truncated to an integer.
            return (int)SpinCtrlCount.GetBaseValue();
        }

        /// <summary>
        /// The column's position in ColumnList is used as the DataTable column index; an unknown
        /// name or a bad row shows the open-failed message and returns an empty string.
        /// </summary>
        public string GetDataBaseData(int row, string columnName)
        {
            string strData = string.Empty;
            try
            {
                int columnIndex = Sourcedata.ColumnList.IndexOf(columnName);
                if (columnIndex < 0)
                {
                    throw new Exception();
                }
                strData = Sourcedata.Datatable.Rows[row][columnIndex].ToString();
            }
            catch (Exception)
            {
                Message.ErrMsg(ConfigInfoMgr.ErrorMsg.DataBase_OpenFailed);
            }
            return strData;
        }

        // DataTableの行が目的のもの、かつ、readonlyではなくなった時に対象行が選ばれるように。
        void DataGrid_IsEnableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // CurRow holds the row index that UpdateDataFromDBToPreview stored.
            dataArea.SelectedIndex = Sourcedata.CurRow;
            // Restores the row that was current before the grid was disabled.
            dataArea.ScrollIntoView(dataArea.SelectedItem);
        }

        /// <summary>
        /// Selection changes made while the grid is disabled are swallowed; CurRow keeps the
        /// previous row, which DataGrid_IsEnableChanged reselects once the grid is enabled again.
        /// </summary>
        void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // この変更中にユーザーが選ぼうとする時があるので、その時は無視するように。
            if (!dataArea.IsEnabled)
            {
                dataArea.IsEnabledChanged -= DataGrid_IsEnableChanged;	// one handler, however often this runs
                dataArea.IsEnabledChanged += DataGrid_IsEnableChanged;
                e.Handled = true;
                return;
            }
            UpdateDataFromDBToPreview();
        }

        /// <summary>
        /// CurRow is stored before the bounds check, so even an out-of-range or -1 index is
        /// remembered.
        /// </summary>
        public void UpdateDataFromDBToPreview()
        {
            int rowIndex = GetCurRecord();
            Sourcedata.CurRow = rowIndex;
            if (rowIndex >= GetAllRowsCount())
            {
                return;
            }
            // Looks up keys 0..Count-1, relying on contiguous keys; unbound objects are skipped,
            // and a row of -1 sends an empty string.
            for (int i = 0; i < ObjectBindInfo.Count; i++)
            {
                if(ObjectBindInfo[i].Equals(string.Empty) == false)
                {
                    string strData=string.Empty;
                    if(rowIndex<0)
                        strData=string.Empty;
                    else
                        strData = GetDataBaseData(rowIndex, ObjectBindInfo[i]);
                    if (lpfnWndEventProc != null)
                        lpfnWndEventProc(WndEvent.SetTextObjectContentByIndex, new object[] { i, strData ,true, true, false});
                }
            }
        }

        public override bool IsHasBinding()
        {
            // Returns true if any object has a column; an empty map gives false.
            return !ObjectBindInfo.Values.All(string.IsNullOrEmpty);
        }

        /// <summary>
        /// Sets the header box three ways: none checked gives false, all checked gives true,
        /// anything else gives null (indeterminate), e.g. 3 of 5 rows gives null.
        /// </summary>
        void ItemDataChecked(object sender, RoutedEventArgs e)
        {
            int checkCount = GetRecordCount();

            if (checkCount == 0)
            {
                AllSelectCheckBox.IsChecked = false;
                return;
            }

            if (checkCount == Sourcedata.Datatable.Rows.Count)
            {
                AllSelectCheckBox.IsChecked = true;
                return;
            }

            AllSelectCheckBox.IsChecked = null;
        }

        public void SetMaxCopy(int iMaxCopy)
		{
			// Rows above the new cap are lowered to it, then the spin range becomes 1..MaxCopy;
			// rows below the cap are left unchanged.
			MaxCopy = iMaxCopy;

            if (Sourcedata.Datatable != null)
            {
                DataRow[] drs = Sourcedata.Datatable.Select("column_copy > " + MaxCopy);
                foreach (DataRow dr in drs)//コピー数は最大部数より大きい行が有って場合
                {
                    dr["column_copy"] = MaxCopy;
                }
            }
            SpinCtrlCount.ResetMinAndMaxValue(1, MaxCopy);
        }
        /// <summary>
        /// Steps the row's count by one and clamps it to 1..MaxCopy; with MaxCopy 5, adding to "5"
        /// gives 6, which is clamped back to 5.
        /// </summary>
        private void RepeatButton_Pressed(System.Windows.Controls.Primitives.RepeatButton sender, bool isAdd)
        {
            TextBlock textBlock = sender.FindName("TextBlock_Count") as TextBlock;
            if (textBlock != null)
            {
                int iTemp = System.Int32.Parse(textBlock.Text);
                iTemp += isAdd ? 1 : -1;
                if(iTemp > MaxCopy) iTemp = MaxCopy;
                if(iTemp <1) iTemp = 1;
                textBlock.Text = iTemp.ToString();
            }
        }

        private void RepeatButton_Add(object sender, RoutedEventArgs e)
        {
            RepeatButton_Pressed(sender as System.Windows.Controls.Primitives.RepeatButton, true);
        }

        private void RepeatButton_Subtract(object sender, RoutedEventArgs e)
        {
            RepeatButton_Pressed(sender as System.Windows.Controls.Primitives.RepeatButton, false);
        }

    }
}
