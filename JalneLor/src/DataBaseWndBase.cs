/*
 * Base for owned windows that show a database table in a DataGrid and can export it as CSV. A
 * subclass calls InitialSourceData to create the SourceData and make it the DataContext, then
 * LoadingDatabaseData to fill its table, then UpdateDGColumnNames to add bound columns to
 * _dataArea; each step relies on what the previous one set. The constructor hooks activation
 * changes of this window and of the main window, so the grid's selection colours follow whether
 * any application window is active. Window_Closed reports to the callback, disposes the data and
 * unhooks the main-window handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using DataBaseInterface;

namespace JalneLor
{
    public abstract class DataBaseWndBase : WindowBase
    {
        protected WndEventProc lpfnWndEventProc; // 处理主窗口中数据的回调函数

        public Dictionary<int, string> ObjectBindInfo { get; set; } // 水线id -> 物件名
        public SourceData Sourcedata { get; set; } // 补足的数据
        protected DataGrid _dataArea;
        /// <summary>
        /// When true, the next closing attempt skips the confirmation prompt; Window_Closing resets
        /// it to false every time it runs.
        /// </summary>
        public bool bNewAndOpenFlag = false;

        public abstract bool IsHasBinding();

        /// <summary>
        /// Overrides.
        /// </summary>
        #region

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            CommonFunc.WindowPropertyFunction(this, false);
        }

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        #region

        public DataBaseWndBase(Window owner, WndEventProc _lpfnWndEventProc)
        {
            this.Owner = owner;
            lpfnWndEventProc = _lpfnWndEventProc;
            ObjectBindInfo = new Dictionary<int, string>() { };
            this.Activated += DataBaseWndBase_ActiveChanged;
            this.Deactivated += DataBaseWndBase_ActiveChanged;
            this.Closing += Window_Closing;

            // Handlers on the main window keep this window reachable from it until Window_Closed
            // removes them.
            Static.MainWindow.Activated += DataBaseWndBase_ActiveChanged;
            Static.MainWindow.Deactivated += DataBaseWndBase_ActiveChanged;
        }

        #endregion

        /// <summary>
        /// Events.
        /// </summary>
        #region

        private static readonly Style cellDirection = new Style(typeof(TextBlock))
        {
            Setters =
            { 
                new Setter(TextBlock.FlowDirectionProperty, FlowDirection.LeftToRight),
                new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right)
            }
        };
        private static readonly Trigger selectedCells = new Trigger()
        {
            Property = DataGridCell.IsSelectedProperty,
            Value = true,
            Setters =
            {
                new Setter(Control.BackgroundProperty,
                           new SolidColorBrush(SystemColors.HighlightColor)),
                new Setter(Control.ForegroundProperty,
                           new SolidColorBrush(SystemColors.HighlightTextColor))
            }
        };
        /// <summary>
        /// 预解决表格选择时默认灰色单元格的问题
        /// </summary>
        private void DataBaseWndBase_ActiveChanged(object sender, EventArgs e)
        {
            // There is nothing to restyle until a subclass assigns the grid; its CellStyle must
            // also be non-null, since its setters are enumerated below.
            if (_dataArea == null) return;

            // A new style is built each time and only the current setters are carried over, so
            // earlier triggers are dropped and the highlight trigger is never added twice.
            var defaultStyle = new Style(typeof(DataGridCell));
            foreach (var setter in _dataArea.CellStyle.Setters)
            {
                defaultStyle.Setters.Add(setter);
            }

            var isAnyActive = false;
            foreach (Window wnd in Application.Current.Windows)
            {
                if (wnd.IsActive)
                {
                    isAnyActive = true;
                    break;
                }
            }

            // While any application window is active, selected cells get the system highlight
            // colours; otherwise the trigger is left out.
            if (isAnyActive) { defaultStyle.Triggers.Add(selectedCells); }

            _dataArea.CellStyle = defaultStyle;
        }

        public void InitialSourceData()
        {
            Sourcedata = new SourceData(Static.Database_FilePath, Static.Database_HDR);
            DataContext = Sourcedata;
        }

        protected virtual void Window_Closing(object sender, CancelEventArgs e)
        {
            // The prompt appears only when the main window exists, the subclass reports a binding
            // and the flag is clear; in every other case the owner is reactivated at once.
            if (Static.MainWindow != null && IsHasBinding() && !bNewAndOpenFlag)
            {
                if (MessageBoxResult.OK != Message.QuestionMsg2(ConfigInfoMgr.QuestionMsg.DataBase_Closing))
                {
                    // Cancelling keeps the window open, and the owner is not activated.
                    e.Cancel = true;
                }
                else
                {
                    Owner.Activate();
                }
            }
            else
            {
                Owner.Activate();
            }

            bNewAndOpenFlag = false;

            return;
        }

        protected void Window_Closed(object sender, EventArgs e)
        {
            if (lpfnWndEventProc != null)
            {
                lpfnWndEventProc(WndEvent.SetNull2PopupWnd, this);
            }

            if (Sourcedata != null)
            {
                Sourcedata.Dispose();
            }

            // Detaching here stops the main window from calling into a closed window.
            Static.MainWindow.Activated -= DataBaseWndBase_ActiveChanged;
            Static.MainWindow.Deactivated -= DataBaseWndBase_ActiveChanged;
        }

        #endregion

        /// <summary>
        /// Function.
        /// </summary>
        #region

        protected void LoadingDatabaseData(bool hasBinding)
        {
            // Requires InitialSourceData to have run first, or Sourcedata is null.
            DataTable dt = Sourcedata.OpenDataBase(hasBinding);
            if (dt == null)
            {
                throw new Exception("open failed");
            }

            Sourcedata.Datatable = dt;
        }

        /// <summary>
        /// Add columns to datagrid with data binding.
        /// </summary>
        protected void UpdateDGColumnNames()
        {
            if (Sourcedata.Datatable == null)
            {
                throw new Exception("Invalid datatable!");
            }

            // Column i binds to the DataTable column at the same index by its name and takes
            // ColumnList[i] as its header, so the table must have at least ColumnList.Count
            // columns.
            for (int i = 0; i < Sourcedata.ColumnList.Count; i++)
            {
                var columnIndex = Sourcedata.Datatable.Columns[i].ColumnName;
                DataGridTextColumn c = new DataGridTextColumn();
                if (ConfigInfoMgr.isRTLLanguage())
                {
                    c.HeaderStyle = (Style)FindResource("DataGridRTLColumnHeaderStyle");
                    c.ElementStyle = cellDirection;
                }

                c.Binding = new Binding(columnIndex);
                c.Header = Sourcedata.ColumnList[i];
                _dataArea.Columns.Add(c);
            }
        }

        public object[] GetDataTable4Transfer()
        {
            if (Sourcedata.Datatable == null)
            {
                return null;
            }

            var filename = Sourcedata.TransferName;
            // On Windows NewLine is two characters, so no header or row line may exceed 8189
            // characters; the limit counts characters, not encoded bytes.
            var maxLength = 8191 - Environment.NewLine.Length;
            // The writer is not disposed, so the MemoryStream stays open for the caller.
            // Code page 0 is the system ANSI code page (App registers the code page provider).
            var stream = new StreamWriter(new MemoryStream(), Encoding.GetEncoding(0));
            // A quote inside a field is doubled, so the field ends at its own closing quote.
            var head = "\"" + string.Join("\",\"", Sourcedata.ColumnList.Select(name => name.Replace("\"", "\"\""))) + "\"";
            if (head.Length > maxLength)
            {
                throw new Exception("Overlong csv line");
            }

            stream.WriteLine(head);
            foreach (DataRow row in Sourcedata.Datatable.Rows)
            {
                // Only the first ColumnList.Count values of a row are written, and a DBNull value
                // becomes an empty quoted field. For example the value He said "hi" is written as
                // "He said ""hi""".
                var line = "\"" + string.Join("\",\"", row.ItemArray.Take(Sourcedata.ColumnList.Count).Select(value => value.ToString().Replace("\"", "\"\""))) + "\"";
                if (line.Length > maxLength)
                {
                    throw new Exception("Overlong csv line");
                }
                stream.WriteLine(line);
            }
            stream.Flush();

            // After writing, the stream is positioned at its end, so a reader must seek back to
            // the start; the first element is the transfer file name.
            return new object[2] { filename, stream.BaseStream };
        }

        #endregion
    }
}
