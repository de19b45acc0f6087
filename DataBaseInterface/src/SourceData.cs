using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Linq;
using System.Threading;

namespace DataBaseInterface
{
    public class SourceData : INotifyPropertyChanged, IDisposable
    {
        const int MAX_ROW_COUNT = 2000;	// Maximum row count to load.
        const int MAX_COLUMN_COUNT = 255;	// Maximum column count to load.

        #region Event / Property
        public event PropertyChangedEventHandler PropertyChanged;
        
        private void PropertyEventCall(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
        
        /// <summary>
        /// 업로드 된 파일 디렉토리 (참조만) [File directory to upload (reference only)]
        /// </summary>
        public string Filepath { get; set; }

        /// <summary>
        /// 업로드 된 파일이름. [File name uploaded.]
        /// </summary>
        public string Filename
        {
            get { return this.filename; }
            set
            {
                this.filename = value;
                this.PropertyEventCall("Filename");
            }
        }
        private string filename;

        /// <summary>
        /// 선택된 Sheet 이름 (.csv의 경우 Filename) [Selected Sheet name (Filename for .csv)]
        /// </summary>
        public string Selectsheet
        {
            get { return this.selectsheet; }
            set
            {
                this.selectsheet = value;
                this.PropertyEventCall("Selectsheet");
            }
        }
        private string selectsheet;

        /// <summary>
        /// UI 타이틀에 사용되는 원본 데이터 명. [Original data name used for UI title.]
        /// </summary>
        public string TransferName
        {
            get
            {
                // Example: data.xlsx with sheet 'Sheet1$' gives data_Sheet1. A csv file, or a name
                // without a dot, gets no sheet suffix. Filename must be set, and Selectsheet as
                // well for non-csv files.
                string result = this.Filename;
                int extentionIndex = result.LastIndexOf(".");
                if (extentionIndex >= 0)
                {
                    result = result.Substring(0, extentionIndex);
                    if (Document.GetFileType(this.Filename) != FileType.csv)
                    {
                        string sheetName = this.selectsheet;
                        if (sheetName.StartsWith("'") && sheetName.EndsWith("'"))
                            sheetName = sheetName.Substring(1, sheetName.Length - 2);
                        if (sheetName.EndsWith("$"))
                            sheetName = sheetName.Substring(0, sheetName.Length - 1);
                        result = result + "_" + sheetName;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Excel 내부의 Sheet 원본 이름 [Origin name of Sheet inside Excel]
        /// </summary>
        public List<string> Sheetnames
        {
            get { return this.sheetnames; }
            set
            {
                this.sheetnames = value;
                this.PropertyEventCall("Sheetnames");

                // ViewSheetNames is rebuilt on every assignment, keyed by the raw name. Example:
                // 'My Sheet$' shows as My Sheet, and Sheet1$ as Sheet1. The value must not be
                // null.
                this.ViewSheetNames = new Dictionary<string, string>();
                foreach (string sheetname in this.Sheetnames)
                {
                    string viewSheetName = sheetname;
                    if (viewSheetName.StartsWith("'") && viewSheetName.EndsWith("'"))
                        viewSheetName = viewSheetName.Substring(1, viewSheetName.Length - 2);
                    if (viewSheetName.EndsWith("$"))
                        viewSheetName = viewSheetName.Substring(0, viewSheetName.Length - 1);
                    this.ViewSheetNames.Add(sheetname, viewSheetName);
                }
            }
        }
        private List<string> sheetnames;

        /// <summary>
        /// Excel 내부의 Sheet 표시용 이름 [Name for display of Sheet inside Excel]
        /// </summary>
        public Dictionary<string, string> ViewSheetNames
        {
            get { return this.viewSheetNames; }
            set
            {
                this.viewSheetNames = value;
                this.PropertyEventCall("ViewSheetNames");
            }
        }
        private Dictionary<string, string> viewSheetNames;

        /// <summary>
        /// 데이터
        /// </summary>
        public DataTable Datatable
        {
            get { return this.datatable; }
            set
            {
                // The previous table is disposed here. Anyone still holding it must not use it
                // after Datatable is replaced or set to null.
                if (this.datatable != null)
                    this.datatable.Dispose();
                this.datatable = value;
                this.PropertyEventCall("Datatable");
            }
        }
        private DataTable datatable;

        /// <summary>
        /// 처음 UI에 들어가는 컬럼수 [Number of columns entered into the UI at first]
        /// </summary>
        public List<string> ColumnList = null;

        /// <summary>
        /// 현재 선택된 UI 행 [Currently selected UI row]
        /// </summary>
        public int CurRow = -1;

        private bool Hdr;
        #endregion

        /// <summary>
        /// Excel의 첫 Sheet를 기본으로 선택하는 생성자 [Constructor that selects the first sheet of Excel as default]
        /// </summary>
        /// <param name="path">Path to read source file</param>
        /// <param name="hdr">To make a heading to the column</param>
        public SourceData(String path, bool hdr)
        {
            this.Sheetnames = new List<string>();
            this.Filepath = path;
            this.Hdr = hdr;

            this.Filename = Path.GetFileName(this.Filepath);
            if (Document.GetFileType(this.Filename) == FileType.csv)
            {
                this.Selectsheet = this.Filename;
            }
            else
            {
                try
                {
                    if (OleDBOutOfMemory)
                        throw new OutOfMemoryException();

                    // Assigning Sheetnames builds ViewSheetNames with Dictionary.Add, which throws
                    // ArgumentException on a repeated raw sheet name. That exception, and any from
                    // GetSheets, surfaces as "SameSheetName". The OutOfMemoryException thrown
                    // above is not caught here.
                    this.Sheetnames = Document.GetSheets(this.Filepath);
                    if (this.Sheetnames != null && this.Sheetnames.Count > 0)
                        this.Selectsheet = this.Sheetnames[0];
                }
                catch (ArgumentException ex)
                {
                    throw new ArgumentException("SameSheetName", ex);
                }
            }
        }

        /// <summary>
        /// Open csv file.
        /// </summary>
        /// <param name="pathCsv"></param>
        /// <returns></returns>
        private static DataTable OpenCsv(string pathCsv)
        {
            if (string.IsNullOrEmpty(pathCsv) || !File.Exists(pathCsv))
                throw new FileNotFoundException("Invalid csv path!");

            DataTable dt = new DataTable();
            
            using (StreamReader sr = new StreamReader(new FileStream(pathCsv, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.GetEncoding(0)))
            {
                Func<char, Func<char, bool>> checkChar = (check) => (ch) => ch == check;
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    // An odd number of quotes means a quoted field stays open past the line end.
                    // It counts as such only when the text before the first quote is empty or ends
                    // with a comma. Following lines are joined with "\r\n" until a line with an
                    // odd quote count closes the field, so one record may span many physical
                    // lines.
                    if (line.Count(checkChar('"')) % 2 == 1)
                    {
                        var tempStr = line.Substring(0, line.IndexOf("\"")).TrimEnd();
                        if (tempStr.Length == 0 || tempStr.EndsWith(","))
                        {
                            string nextLine = sr.ReadLine();
                            while (nextLine != null)
                            {
                                line = line + "\r\n" + nextLine;
                                if (nextLine.Count(checkChar('"')) % 2 == 1)
                                    break;
                                nextLine = sr.ReadLine();
                            }
                            // If the field never closes and the file's last character is '\n',
                            // "\r\n" is appended so that final break stays part of the open field.
                            if (line.Count(checkChar('"')) % 2 == 1 && sr.EndOfStream)
                            {
                                sr.BaseStream.Seek(-1, SeekOrigin.End);
                                if (sr.Read() == '\n')
                                    line += "\r\n";
                            }
                        }
                    }

                    List<string> temp = new List<string>();
                    List<string> tempA = new List<string>();
                    
                    // Splitting on every comma also cuts quoted fields. A piece with an odd quote
                    // count opens or closes a sequence, and the pieces in between are rejoined
                    // with commas. Example: a,"b,c",d splits into a | "b | c" | d, and "b and c"
                    // rejoin as "b,c".
                    bool isSequence = false;
                    foreach (string s in line.Split(','))
                    {
                        if (s.Count(checkChar('"')) % 2 == 0)
                        {
                            if (isSequence)
                                tempA.Add(s);
                            else
                                temp.Add(s);
                        }
                        else
                        {
                            if (isSequence)
                            {
                                tempA.Add(s);
                                temp.Add(string.Join(",", tempA));
                                tempA.Clear();

                                isSequence = false;
                            }
                            else
                            {
                                tempA.Add(s);
                                isSequence = true;
                            }
                        }
                    }
                    // A sequence still open at the end of the record becomes one last field
                    // instead of being dropped.
                    if (tempA.Count > 0)
                    {
                        temp.Add(string.Join(",", tempA));
                        tempA.Clear();
                    }

                    if (temp.Count > MAX_COLUMN_COUNT)
                        temp.RemoveRange(MAX_COLUMN_COUNT, temp.Count - MAX_COLUMN_COUNT);

                    if (temp.Count > dt.Columns.Count)
                    {
                        for (int i = dt.Columns.Count; i < temp.Count; i++)
                            dt.Columns.Add("F" + (i + 1));
                    }
                    DataRow dr = dt.NewRow();
                    for (int i = 0; i < temp.Count; i++)
                    {
                        temp[i] = temp[i].Replace("\t", "");
                        // Unquoting: the outer quotes are stripped, and doubled quotes are parked
                        // as '\0' so that removing stray single quotes leaves them intact.
                        // Example: "say ""hi""" becomes say "hi".
                        if (temp[i].StartsWith("\""))
                        {
                            temp[i] = temp[i].Substring(1, temp[i].Length - 1);
                            if (temp[i].EndsWith("\""))
                                temp[i] = temp[i].Substring(0, temp[i].Length - 1);
                            temp[i] = temp[i].Replace("\"\"", "\0");
                            temp[i] = temp[i].Replace("\"", "");
                            temp[i] = temp[i].Replace("\0", "\"");
                        }

                        dr[i] = temp[i];
                    }
                    dt.Rows.Add(dr);

                    // The check follows the add, so up to MAX_ROW_COUNT + 1 records are read.
                    // OpenDataBase caps the copied rows at MAX_ROW_COUNT again.
                    if (dt.Rows.Count > MAX_ROW_COUNT) break;
                }
            }
            // An empty file still yields one F1 column and one blank row, so callers always get at
            // least one cell.
            if (dt.Columns.Count == 0 || dt.Rows.Count == 0)
            {
                dt.Columns.Add("F1");
                dt.Rows.Add(dt.NewRow());
            }
            return dt;
        }

        private DataTable OpenXls(bool retry = false)
        {
            Task ts;
            DataTable dtTask = null;
            Exception ex = null;

            if (OleDBOutOfMemory)
                return dtTask;

            try
            {
                // Exceptions are captured into ex rather than left on the task, so they can be
                // rethrown on the calling thread after ForceRelease in the finally block.
                ts = new Task(() =>
                {
                    try
                    {
                        dtTask = Document.Open(this.Filepath, this.Selectsheet, this.Hdr, retry);
                    }
                    catch (Exception exception) { ex = exception; }
                });
                ts.Start();

                //20초 응답 없는 경우 OleDB 문제가 생긴 것으로 프로그램의 응답속도를 위해 OleDB 부분만 강제 취소.
                if (!ts.Wait(20000))
                    OleDBOutOfMemory = true;
                else
                    ts.Dispose();	// A task still running can't be disposed.
            }
            catch (ThreadAbortException) { }
            finally
            {
                ForceRelease(false);

                // Task에서 발생한 부분을 재전달. [Retransfer part that occurs in Task.]
                if (ex != null)
                    throw ex;
            }
            return dtTask;
        }

        private void UpdateColumnName(DataTable table)
        {
            //UI에 넘어갈 첫 컬럼 수집. [Column column to collect on U.I.]
            this.ColumnList = new List<string>();

            //컬럼 명 변경이 필요한 경우를 구분. [Distinguish when column name changes are needed.]
            if (this.Hdr)
            {
                string[] arrHdrName = new string[table.Columns.Count];
                if (Document.GetFileType(this.Filename) != FileType.csv)
                {
                    try
                    {
                        //Header가 아닌 데이터 시트 자체의 Column Name 일 경우 통과. [If it is a Column Name of the data sheet itself, not a header.]
                        object[] names = Document.GetColumnNames(this.Filepath, this.Selectsheet, table.Columns.Count);
                        for (int i = 0; i < table.Columns.Count; i++)
                        {
                            string columnName = names[i].ToString();
                            arrHdrName[i] = String.IsNullOrEmpty(columnName) ? "F" + (i + 1) : columnName;
                        }
                    }
                    catch { }
                }
                else
                {
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        // For csv the first data row is the header. It is read here and removed,
                        // which is why OpenCsv may return one row beyond MAX_ROW_COUNT.
                        string columnName = table.Rows[0][i].ToString();
                        arrHdrName[i] = String.IsNullOrEmpty(columnName) ? "F" + (i + 1) : columnName;
                    }
                    table.Rows.RemoveAt(0);
                }

                //컬럼명은 음수가 될 수 없음. 중복되는 컬럼명은 거르고 탐. [Column names can not be negative. Duplicate column names.]
                Dictionary<string, int> multiNames = new Dictionary<string, int>();

                for (int i = 0; i < table.Columns.Count && i < MAX_COLUMN_COUNT; i++)
                {
                    string hdrColumnName = arrHdrName[i] ?? "F" + (i + 1);	// No sheet name read for this column.
                    hdrColumnName = hdrColumnName.Replace("\r\n", "_");	// newline 및 중간 종료 부호를 _로 대체. [Replace newline and intermediate termination characters with _.]
                    hdrColumnName = hdrColumnName.Replace("\n", "_");	// newline 및 중간 종료 부호를 _로 대체. [Replace newline and intermediate termination characters with _.]
                    hdrColumnName = hdrColumnName.Replace("\v", "");	// Vertical Form Feeds 및 오류 특수 부호 제거. [Remove Vertical Form Feeds and Error Special Signs]
                    hdrColumnName = hdrColumnName.Replace("\f", "");	// Same

                    // Duplicate header names get a numeric suffix from a per-name counter. Name,
                    // Name, Name become Name, Name1, Name2. If a suffixed name is itself taken,
                    // the loop suffixes again, so Name, Name1, Name gives Name, Name1, Name11.
                    while (multiNames.ContainsKey(hdrColumnName))
                    {
                        hdrColumnName = hdrColumnName + multiNames[hdrColumnName]++;	// "columnname" -> "columnname1"
                    }
                    multiNames.Add(hdrColumnName, 1);				// Add column names to be used
                    this.ColumnList.Add(hdrColumnName);				// Add the adjusted name to the columntable.
                }

                //모든 시트에 대해 Ado Net로 읽기가 끝나면 Header 컬럼이 존재해도 실제 변경된 Column Name은 [시트명_숫자]로 자동 변경됨. [After reading with Ado Net for all sheets, the actual changed Column Name changes to [sheet name_number] automatically even if the header column exists.]
                //시트 필터로 최종 변경하면 시트 상의 명칭에서 컬럼명이 다른 것이 확인됨. 시트 방식의 필터가 필요하면 이부분 제거. [If you change it to the final filter with the sheet filter, it is confirmed that the column name in the sheet name is different.]
                bool allRenamed = false;
                // Renaming a column to "F" + (i + 1) throws while another column still holds that
                // name, and headers such as F2, F1 would block each other on every pass. So each
                // column first takes a name no header holds; then one pass succeeds. Afterwards the
                // table uses positional names, and the header names exist only in ColumnList.
                for (int i = 0; i < table.Columns.Count; i++)
                    table.Columns[i].ColumnName = Guid.NewGuid().ToString();
                while (!allRenamed)
                {
                    allRenamed = true;
                    for (int i = 0; i < table.Columns.Count; i++)
                    {
                        try
                        {
                            table.Columns[i].ColumnName = "F" + (i + 1); //Column의 순서대로 이름이 변경됨. [Names are changed in the order of Column.]
                        }
                        catch
                        {
                            allRenamed = false;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < table.Columns.Count && i < MAX_COLUMN_COUNT; i++)
                {
                    this.ColumnList.Add(table.Columns[i].ColumnName);
                }
            }
        }

        /// <summary>
        /// 데이터를 읽음.
        /// </summary>
        /// <param name="hasBinding">바인딩컬럼 추가 여부. (RowIndex)</param>
        /// <returns></returns>
        public DataTable OpenDataBase(bool hasBinding = false)
        {
            DataTable dt = null;
            DataTable temp = null;
            try
            {
                if (Document.GetFileType(this.Filename) == FileType.csv)
                    dt = OpenCsv(this.Filepath);
                else
                {
                    // A null result (timeout flag set, or Document.Open returning null) gets one
                    // more attempt with retry = true.
                    dt = this.OpenXls();
                    if (dt == null)
                        dt = this.OpenXls(true);
                }

                if (dt == null)
                    return null;

                temp = new DataTable();
                UpdateColumnName(dt);

                //연산할 RowData를 만들 기본 Column명 정보를 처음으로 저장. [Save basic Column name information for the first time to create RowData to calculate.]
                for (int j = 0; j < dt.Columns.Count && j < MAX_COLUMN_COUNT; j++)
                {
                    temp.Columns.Add(dt.Columns[j].ColumnName);
                }

                if (hasBinding)
                {
                    temp.Columns.Add("column_rowindex", typeof(int));		//원본데이터 인덱스 저장컬럼. [Save index column of original data.]
                    temp.Columns.Add("column_mark", typeof(bool));			//선택된 로우(CheckBox) 저장컬럼. [Selected row (CheckBox) storage column.]
                    temp.Columns.Add("column_copy", typeof(int));			//선택된 로우의 Copy 개수 저장 컬럼. [Save column number of selected row.]
                }

                //데이터를 추출하여 입력. [Extract and enter data.]
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    DataRow drTemp = temp.NewRow();
                    for (int j = 0; j < dt.Columns.Count && j < MAX_COLUMN_COUNT; j++)
                    {
                        string s = dt.Rows[i][j].ToString();
                        // Every value is copied as a string. Dates before 1900 keep only the text
                        // after the first space of their string form, and midnight dates only the
                        // text before it.
                        if (dt.Rows[i][j] is DateTime)
                        {
                            DateTime curDate = (DateTime)dt.Rows[i][j];
                            if (curDate.Year < 1900)
                            {
                                //1899-12-31 같은 값은 12-31 로. [A value such as 1899-12-31 is 12-31.]
                                drTemp[j] = s.Substring(s.IndexOf(" ") + 1);
                            }
                            else if (curDate.TimeOfDay.ToString() == "00:00:00")
                            {
                                //00:00시의 날짜는 0시0분0초를 제거함. [The date of 00:00 removes 0 hours, 0 minutes and 0 seconds.]
                                drTemp[j] = s.Substring(0, s.IndexOf(" "));
                            }
                            else
                                drTemp[j] = s;
                        }
                        else
                            drTemp[j] = s.Replace("\r", "");
                    }

                    //바인딩용 컬럼 체크 안 되어 있을시 제거. [If binding column is not checked, remove it.]
                    if (hasBinding)
                    {
                        // column_rowindex is the 1-based position in the loaded data. It differs
                        // from the 0-based indexes returned by GetSelectIndexs.
                        drTemp["column_rowindex"] = i + 1;
                        drTemp["column_mark"] = false;
                        drTemp["column_copy"] = 1;	//카피는 선택된 횟수 만큼 붙여넣음 [Copy and paste as many times as you select.]
                    }

                    temp.Rows.Add(drTemp);

                    if (temp.Rows.Count >= MAX_ROW_COUNT)
                        break;	// 2000줄 이상을 읽어야 하면 중지
                }

                temp.TableName = this.Selectsheet;
                // As in OpenCsv, an empty result still gets one row, with the binding columns
                // filled if present.
                if (temp.Rows.Count == 0)
                {
                    DataRow tempdr = temp.NewRow();
                    if (hasBinding)
                    {	//바인딩용 컬럼 체크 안 되어 있을시 제거. [If binding column is not checked, remove it.]
                        tempdr["column_rowindex"] = 1;
                        tempdr["column_mark"] = false;
                        tempdr["column_copy"] = 1;
                    }
                    temp.Rows.Add(tempdr);
                }
                return temp;
            }
            catch (Exception)
            {
                // Any failure, including one rethrown from OpenXls, is reported to the caller only
                // as null.
                return null;
            }
            finally
            {
                // The source table is always disposed; only the copied table leaves this method.
                if (dt != null)
                    dt.Dispose();

                //데이터를 읽은 뒤 컨트롤을 마치고 강제로 ResourceRelease함. [After reading data, control is finished and ResourceRelease is forced.]
                this.ForceRelease(false);
            }
        }

        /// <summary>
        /// 선택된 행의 List를 반환
        /// </summary>
        /// <returns></returns>
        public List<int> GetSelectIndexs()
        {
            // This requires Datatable to have been loaded with hasBinding = true, since Select
            // fails without column_mark. The result holds 0-based positions in Datatable.Rows.
            return (from row in this.Datatable.Select("column_mark = true") select this.Datatable.Rows.IndexOf(row)).ToList();
        }

        /// <summary>
        /// 선택된 행의 갯수를 반환
        /// </summary>
        /// <returns></returns>
        public int GetSelectCount()
        {
            return GetSelectIndexs().Count;
        }

        private bool CheckSpaceOnlySheetname(string sheetname)
        {
            string checkstr = "\\s+\\$$";
            string checkstr2 = "^'\\s+\\$'$";

            MatchCollection matches = Regex.Matches(sheetname, checkstr, RegexOptions.IgnoreCase);
            if (matches.Count == 0)
                matches = Regex.Matches(sheetname, checkstr2, RegexOptions.IgnoreCase);
            return matches.Count > 0;
        }

        private static bool OleDBOutOfMemory = false;
        private void ForceRelease(bool finalize = true)
        {
            // Cleanup runs on its own task, and ForceRelease returns without waiting for it.
            // ReleaseObjectPool sits between the collections so pooled OLE DB connections can be
            // released and finalized.
            Task ts = new Task(() =>
            {
                //Memory Free.
                GC.Collect();
                OleDbConnection.ReleaseObjectPool();
                GC.WaitForPendingFinalizers();
                GC.Collect();

                if (finalize)
                {
                    // With finalize set, the task keeps collecting every 500 ms until the managed
                    // heap reports at most 20,000,000 bytes.
                    while (GC.GetTotalMemory(true) > 20000000)
                    {
                        GC.WaitForPendingFinalizers();
                        GC.Collect();
                        Thread.Sleep(500);
                    }
                }
            });
            ts.Start();
        }

        /// <summary>
        /// SourceData.Dispose Process.
        /// </summary>
        /// <param name="disposing">Is using Dispose, true or false.</param>
        protected virtual void Dispose(bool disposing)
        {
            // This also runs from the finalizer, where setting Datatable disposes the table and
            // raises PropertyChanged. Only an explicit Dispose starts the full memory release.
            Datatable = null;
            if (disposing)
                ForceRelease(true);
        }

        /// <summary>
        /// SourceData.Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~SourceData()
        {
            Dispose(false);
        }
    }
}
