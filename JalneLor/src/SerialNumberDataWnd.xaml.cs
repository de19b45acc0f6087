/*
 * Shows a grid preview of serial numbers in a 2000-row DataTable. Column 0 holds the row number 1
 * to 2000, and column i+1 holds the text of the manager's valid text object i, looked up by that
 * object's ObjectTextTitle. InitialDataTable must run first to build the columns and rows;
 * ResizeDataTable4CableTypeChanged later brings the columns back in line with the manager.
 * UpdateSerialNumberData regenerates the selected object's column by stepping its numbered
 * segments row by row, then binds a copy cut at the first repeat of row 0. SelectedRowIndex,
 * shared by MoveToNextRecord, SetSelectedRow and GetCurrentSerialNumberData, marks the current
 * row, and closing asks the user first unless AllowClose was called.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;

namespace JalneLor
{
 /// <summary>
 /// Interaction logic for SerialNumberDataWnd.xaml
 /// </summary>
    public partial class SerialNumberDataWnd : WindowBase, IDisposable
    {
        /// <summary>
        /// ç· è™Ÿè³‡æ–™
        /// </summary>
        public DataTable SerialNumberData;
        /// <summary>
        /// é¸æ“‡çš„åˆ—æ•¸
        /// </summary>
        public int SelectedRowIndex;
        /// <summary>
        /// ç· è™Ÿç‰©ä»¶ç®¡ç†å“¡
        /// </summary>
        SerialNumberObjectMgr SerialNumberMgr;
        /// <summary>
        /// Callback to the owner; when it is null, closing raises no events.
        /// </summary>
        WndEventProc m_lpfnWndEventProc;
        /// <summary>
        /// åˆ¤æ–·è¦–çª—æ˜¯å¦å¯ä»¥é—œé–‰
        /// </summary>
        bool m_bAllowCloseFlag;
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Runs only after the base class has finished initializing the window source.
            CommonFunc.WindowPropertyFunction(this, false);
        }
        /// <summary>
        /// å»ºæ§‹å‡½å¼
        /// </summary>
        /// <param name="owner">æ“æœ‰è€…è¦–çª—</param>
        /// <param name="objSerialNumberDataMgr">ç· è™Ÿè³‡æ–™ç®¡ç†å“¡</param>
        /// <param name="lpfnWndEventProc">å›žèª¿å‡½å¼</param>
        public SerialNumberDataWnd(Window owner, SerialNumberObjectMgr objSerialNumberDataMgr, WndEventProc lpfnWndEventProc)
        {
            // Owner is set before InitializeComponent; the table starts with no columns or rows,
            // so InitialDataTable has to run before any method that indexes Rows[j] up to 1999.
            this.Owner = owner;
            InitializeComponent();
            SerialNumberData = new DataTable();
            SerialNumberMgr = objSerialNumberDataMgr;
            m_lpfnWndEventProc = lpfnWndEventProc;
            m_bAllowCloseFlag = false;
        }
        /// <summary>
        /// Reached only if Dispose() was not called, since Dispose(true) suppresses finalization;
        /// passes false so that suppression call is skipped.
        /// </summary>
        ~SerialNumberDataWnd()
        {
            Dispose(false);
        }
        /// <summary>
        /// ç•«é¢è¼‰å…¥
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //  æ›´æ–°è¦–çª—åç¨±
            this.Title = ConfigInfoMgr.UIString.SerialNumber_Title;
            // The window title and the header label show the same configured string, set once when
            // the window loads.
            this.i_lWndName.Content = ConfigInfoMgr.UIString.SerialNumber_Title;
        }
        /// <summary>
        /// å…è¨±é—œé–‰æ­¤å°è©±æ¡†
        /// </summary>
        public void AllowClose()
        {
            // Lets the next Close run without the confirmation prompt and without the
            // SerialNumberWndClosed callback; the flag is never cleared again.
            m_bAllowCloseFlag = true;
        }
        /// <summary>
        /// å³å°‡é—œé–‰å°è©±æ¡†
        /// </summary>
        /// <param name="sender"> ç™¼å‡ºäº‹ä»¶ç‰©ä»¶</param>
        /// <param name="e">äº‹ä»¶è³‡è¨Š</param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //  è©¢å•æ˜¯å¦çœŸçš„è¦é—œé–‰æ­¤å°è©±æ¡†ã€æ›´æ–°æ¨“å±¤ç®¡ç†åŠé—œé–‰ç‹€æ…‹
            if (m_bAllowCloseFlag == false)
            {
                // Only a prompt answered with OK lets the close go on; any other answer sets
                // Cancel below and the window stays open.
                if (MessageBoxResult.OK == Message.QuestionMsg2(ConfigInfoMgr.QuestionMsg.Serial_Closing))
                {
                    if (m_lpfnWndEventProc != null)
                        m_lpfnWndEventProc(WndEvent.SerialNumberWndClosed, null);
                    // The owner is activated so focus goes back to it as this window closes.
                    this.Owner.Activate();
                }
                else
                    e.Cancel = true;
            }
        }
        /// <summary>
        /// è¦–çª—é—œé–‰éŽå¾Œ
        /// </summary>
        /// <param name="sender">ç™¼å‡ºäº‹ä»¶ç‰©ä»¶</param>
        /// <param name="e"> ç³»çµ±è·¯ç”±äº‹ä»¶åƒæ•¸</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Raised after every close, whether the user confirmed it or AllowClose allowed it,
            // and passes this window as the argument.
            if (m_lpfnWndEventProc != null)
                m_lpfnWndEventProc(WndEvent.SetNull2PopupWnd, this);
        }
        /// <summary>
        /// åˆå§‹åŒ–è³‡æ–™è¡¨
        /// </summary>
        public void InitialDataTable()
        {
            // Column 0 holds the row number; its name is empty, so the DataTable gives it a
            // default name on Add, and SetSelectedRow later blanks its grid header.
            DataColumn col = new DataColumn(string.Empty);
            SerialNumberData.Columns.Add(col);
            //  åŠ å…¥æœ‰æ•ˆæ–‡å­—ç‰©ä»¶æ¬„å

            int iCntValidTextObj = SerialNumberMgr.GetValidTextObjectCount();
            // One column per valid text object, named by its title; two objects with the same
            // title would make Columns.Add throw DuplicateNameException, since DataTable column
            // names must be unique.
            for (int i = 0; i < iCntValidTextObj; i++)
            {
                col = new DataColumn(SerialNumberMgr[i].ObjectTextTitle);
                SerialNumberData.Columns.Add(col);
            }
            //  åŠ å…¥é è¨­è³‡æ–™åˆ—
            for (int i = 0; i < 2000; i++)
            {
                // Every row starts with each object's Document; UpdateSerialNumberData later
                // rewrites the selected object's column with numbered values. Example: with 2
                // objects row 0 is {"1", doc0, doc1} and row 1999 is {"2000", doc0, doc1}.
                DataRow objRow = SerialNumberData.NewRow();
                objRow[0] = (i + 1).ToString();
                for (int j = 0; j < iCntValidTextObj; j++)
                {
                    objRow[SerialNumberMgr[j].ObjectTextTitle] = SerialNumberMgr[j].Document;
                }
                SerialNumberData.Rows.Add(objRow);
            }
        }
        /// <summary>
        /// é¡¯ç¤ºæ›´æ–°(ç¸œæª”è¦æ ¼è®Šæ›´)
        /// </summary>
        public void ResizeDataTable4CableTypeChanged()
        {
            //  åˆ¤æ–·æ˜¯å¦æ¸…å‡ºæ‰€æœ‰è³‡æ–™
            if (SerialNumberMgr.GetCurSerialNumberDataCount() == 0)
            {
                // With no serial data left the window closes itself; AllowClose comes first so
                // Window_Closing skips the prompt, and the return keeps the later steps from
                // touching the table.
                AllowClose();
                this.Close();
                return;
            }
            int iCntValidTextObj = SerialNumberMgr.GetValidTextObjectCount();
            // Text object i keeps data column i+1, which is read by its title. Where the list was
            // rebuilt, a column takes the title and Document of the object now in its place, as an
            // added column does. Stale titles first take a free name, so moved titles don't collide.
            List<int> listRetitled = new List<int>();
            // Columns past the object count also get a GUID name here, but they are removed
            // further down, so only columns that still have an object are kept for retitling.
            for (int i = 1; i < SerialNumberData.Columns.Count; i++)
            {
                if (i > iCntValidTextObj || SerialNumberData.Columns[i].ColumnName != SerialNumberMgr[i - 1].ObjectTextTitle)
                {
                    SerialNumberData.Columns[i].ColumnName = Guid.NewGuid().ToString();
                    if (i <= iCntValidTextObj)
                        listRetitled.Add(i);
                }
            }
            // Runs only after every stale name has been freed, so a title that moved from column 3
            // to column 2 can be given to column 2 while column 3 still exists under a GUID name.
            foreach (int i in listRetitled)
            {
                SerialNumberData.Columns[i].ColumnName = SerialNumberMgr[i - 1].ObjectTextTitle;
                // A retitled column loses any generated values and goes back to the object's
                // Document in all 2000 rows.
                for (int j = 0; j < 2000; j++)
                    SerialNumberData.Rows[j][i] = SerialNumberMgr[i - 1].Document;
            }
            //  é‡è¨­è³‡æ–™è¡¨ç„¶å¾Œåˆå§‹
            if (iCntValidTextObj < SerialNumberData.Columns.Count - 1)
            {
                // Removes surplus columns from the end backwards so the indices still to be
                // removed do not shift. Example: 2 objects and 4 columns (0 to 3) removes only
                // index 3.
                for (int i = SerialNumberData.Columns.Count - 1; i >= iCntValidTextObj + 1; i--)
                    SerialNumberData.Columns.RemoveAt(i);
            }
            else if (iCntValidTextObj > SerialNumberData.Columns.Count - 1)
            {
                // Adds a column for each object from the current data-column count up to the
                // object count minus one. Example: 2 columns (1 data column) and 3 objects adds
                // columns for objects 1 and 2, each filled with its Document.
                for (int i = SerialNumberData.Columns.Count - 1; i < iCntValidTextObj; i++)
                {
                    string strCol = SerialNumberMgr[i].ObjectTextTitle;
                    string strDoc = SerialNumberMgr[i].Document;
                    SerialNumberData.Columns.Add(new DataColumn(strCol));
                    for (int j = 0; j < 2000; j++)
                        SerialNumberData.Rows[j][strCol] = strDoc;
                }
            }
            // Regenerates the selected object's column and rebinds the grid, so the shown rows
            // match the new column layout.
            UpdateSerialNumberData();
        }
        /// <summary>
        /// æ›´æ–°ç· è™Ÿè³‡æ–™
        /// </summary>
        public void UpdateSerialNumberData()
        {
            // Only the column of the manager's SelectedTextObject is rebuilt, and only when that
            // index is a valid text object; every other column keeps its cells. The index i is the
            // object index, so its cells live in data column i+1.
            for (int i = 0; i < SerialNumberData.Columns.Count; i++)
            {
                if (i == SerialNumberMgr.SelectedTextObject)
                {
                    if (i < SerialNumberMgr.GetValidTextObjectCount())
                    {
                        //  å–å‡ºç•¶å‰çµæ§‹ç‰©ä»¶æ–‡å­—è³‡æ–™
                        int iIdx = -1;
                        // iIdx stays -1 when the object has no numbered segments, which sends it
                        // to the branch that fills the column with plain Document text.
                        if (SerialNumberMgr[i].SerialNumberData.Count > 0)
                            //  å¦‚æžœä¸æ˜¯ç©ºå€¼çš„è©±å°±å°‡è©²ç­†è³‡æ–™ç•¶æˆå€¼è¨ˆç®—
                            iIdx = i;
                        //  å¦‚æžœéƒ½æ˜¯ç©ºå€¼å‰‡å–å‡ºæ–‡å­—ç‰©ä»¶é è¨­å€¼
                        if (iIdx >= 0)
                        {
                            List<SerialNumberData> SerialData = SerialNumberMgr[iIdx].SerialNumberData;
                            // strSection holds the literal text around the numbers: the text
                            // before the first one, the separators between them and the text after
                            // the last, so it has one entry more than strValue. Example: "A01-B7"
                            // with numbers 01 and 7 gives "A", "-B" and an empty tail.
                            string[] strSection = new string[SerialData.Count + 1];
                            string[] strValue = new string[SerialData.Count];
                            int[] iCount = new int[SerialData.Count];
                            for (int j = 0; j < SerialData.Count; j++)
                            {
                                //  æ‰¾å‡ºèµ·å§‹ä½ç½®
                                if (j == 0)
                                {
                                    // A sleeping object is cut from its Document string by the
                                    // StartPos and EndPos offsets; otherwise the text is taken
                                    // with TextRange between the object's text pointers.
                                    if (SerialNumberMgr[iIdx].IsSleeping == true)
                                        strSection[0] = SerialNumberMgr[iIdx].Document.Substring(0, SerialData[j].StartPos);
                                    else
                                    {
                                        TextRange tr = new TextRange(SerialNumberMgr[iIdx].tpDocumentStart, SerialData[j].TextStart);
                                        strSection[0] = tr.Text;
                                    }
                                }
                                // Every number starts from its StartText in row 0.
                                strValue[j] = SerialData[j].StartText;
                                //  å–å¾—ç·¨è™Ÿä¹‹é–“åˆ†éš”ç¬¦è™Ÿå„è‡ªå€¼
                                if (SerialData.Count - 1 != j)
                                {
                                    if (SerialNumberMgr[iIdx].IsSleeping == true)
                                        strSection[j + 1] = SerialNumberMgr[iIdx].Document.Substring(SerialData[j].EndPos, SerialData[j + 1].StartPos - SerialData[j].EndPos);
                                    else
                                    {
                                        TextRange tr = new TextRange(SerialData[j].TextEnd, SerialData[j + 1].TextStart);
                                        strSection[j + 1] = tr.Text;
                                    }
                                }
                                else
                                {
                                    //  å¦‚æžœæ˜¯æœ€å¾Œä¸€å€‹çš„è©±æ‰¾å‡ºæœ€çµ‚å€¼
                                    if (SerialNumberMgr[iIdx].IsSleeping == true)
                                        strSection[j + 1] = SerialNumberMgr[iIdx].Document.Substring(SerialData[j].EndPos, SerialNumberMgr[iIdx].Document.Length - SerialData[j].EndPos);
                                    else
                                    {
                                        TextRange tr = new TextRange(SerialData[j].TextEnd, SerialNumberMgr[iIdx].tpDocumentEnd);
                                        strSection[j + 1] = tr.Text;
                                    }
                                    // Drops one trailing CR LF from the tail so the generated
                                    // values do not end with a line break; a tail shorter than two
                                    // characters is kept as it is.
                                    if (strSection[j + 1].Length >= 2 && "\r\n" == strSection[j + 1].Substring(strSection[j + 1].Length - 2))
                                        strSection[j + 1] = strSection[j + 1].Substring(0, strSection[j + 1].Length - 2);
                                }
                                // iCount[k] counts how many more rows the current value of number
                                // k repeats before it steps.
                                iCount[j] = SerialData[j].CopyCount;
                            }
                            // Each row's values are derived from the previous row's, so the 2000
                            // cells are built strictly in order.
                            for (int j = 0; j < 2000; j++)
                            {
                                string strNewVal = string.Empty;
                                for (int k = 0; k < strValue.Length; k++)
                                {
                                    // The leading section is written once per row, before the
                                    // first number.
                                    if (k == 0)
                                        strNewVal += strSection[k];
                                    //  åŸ·è¡ŒéžåŽŸå§‹å€¼ç·¨è™Ÿå‹•ä½œ
                                    if (j > 0)
                                        iCount[k]--;
                                    //  å¦‚æžœç·¨è™Ÿè¨ˆç®—åˆ°æœ€å¾Œå‰‡å¾žé ­é‡æ–°è¨ˆç®—
                                    if (0 == iCount[k])
                                    {
                                        // When the count reaches zero the value is stepped
                                        // StepSize times and the count is reset. In row 0 nothing
                                        // is decremented, so this runs there only when CopyCount
                                        // is 0, and each step then leaves the value as it is,
                                        // apart from the EndText reset below.
                                        for (int y = 0; y < SerialData[k].StepSize; y++)
                                        {
                                            //  åˆ¤æ–·æŽ¨é€²æ­¥å¹…å¤§å°æ˜¯å¦è¶…éŽç·¨è™Ÿçµ‚å€¼
                                            if (strValue[k] == SerialData[k].EndText)
                                            {
                                                // Reaching EndText ends the stepping at StartText,
                                                // so a step past the end lands exactly on StartText
                                                // instead of carrying over. Example: StartText "1",
                                                // EndText "3", StepSize 2, CopyCount 1 gives 1, 3,
                                                // 1, 3, because from "3" the first step resets and
                                                // breaks.
                                                strValue[k] = SerialData[k].StartText;
                                                break;
                                            }
                                            string strNewNum = string.Empty;
                                            bool bResult = false;
                                            // Adds one to the string from its rightmost character
                                            // leftwards; once a character takes the increment,
                                            // bResult turns true and the rest are copied
                                            // unchanged. If every character wraps, the length
                                            // stays the same, so "99" in decimal becomes "00".
                                            for (int i3 = strValue[k].Length - 1; i3 >= 0; i3--)
                                            {
                                                char cNum = strValue[k][i3];
                                                //  å¦‚æžœé€²ä½æˆåŠŸå‰‡ç¹¼çºŒä¸å†é€²ä½
                                                if (bResult == true || j == 0)
                                                    strNewNum = cNum + strNewNum;
                                                //  æº–å‚™åŠ ä¸€é€²ä½è™•ç† é€²ä½æ¢ä»¶ï¼š2â†’3ã€Aâ†’B æˆ– 1Aâ†’2Bã€9â†’0A æˆ– 9Zâ†’0Aã€Zâ†’Aa æˆ– Zzâ†’AaaÊšÊšÊšÊšÊš
                                                else
                                                {
                                                    // Characters the radix does not cover are copied,
                                                    // and the carry passes over them to the next
                                                    // character on the left. Example in decimal: "1-9"
                                                    // becomes "2-0".
                                                    if (Radix.Oct == SerialData[k].Radix)
                                                    {
                                                        // Octal: 0 to 6 go up by one, and 7 wraps to 0 and
                                                        // carries; 8, 9 and letters pass the carry on.
                                                        if (cNum >= '0' && cNum <= '6')
                                                        {
                                                            strNewNum = (char)(strValue[k][i3] + 1) + strNewNum;
                                                            bResult = true;
                                                        }
                                                        else if ('7' == cNum)
                                                            strNewNum = '0' + strNewNum;
                                                        else
                                                            strNewNum = cNum + strNewNum;
                                                    }
                                                    else if (Radix.Dec == SerialData[k].Radix)
                                                    {
                                                        // Decimal also steps letters within their own case:
                                                        // 'a' to 'y' and 'A' to 'Y' go up by one, and 'z'
                                                        // and 'Z' wrap to 'a' and 'A' and carry. Example:
                                                        // "1Z" becomes "2A", while "9Z" becomes "0A" with
                                                        // the last carry dropped.
                                                        if (cNum >= '0' && cNum <= '8')
                                                        {
                                                            strNewNum = (char)(strValue[k][i3] + 1) + strNewNum;
                                                            bResult = true;
                                                        }
                                                        else if ('9' == cNum)
                                                            strNewNum = '0' + strNewNum;
                                                        else if (cNum >= 'a' && cNum <= 'y')
                                                        {
                                                            strNewNum = (char)(strValue[k][i3] + 1) + strNewNum;
                                                            bResult = true;
                                                        }
                                                        else if ('z' == cNum)
                                                            strNewNum = 'a' + strNewNum;
                                                        else if (cNum >= 'A' && cNum <= 'Y')
                                                        {
                                                            strNewNum = (char)(strValue[k][i3] + 1) + strNewNum;
                                                            bResult = true;
                                                        }
                                                        else if ('Z' == cNum)
                                                            strNewNum = 'A' + strNewNum;
                                                        else
                                                            strNewNum = cNum + strNewNum;
                                                    }
                                                    else if (Radix.Hex == SerialData[k].Radix)
                                                    {
                                                        // Hexadecimal steps upper-case digits only: '9' goes
                                                        // to 'A', and 'F' wraps to '0' and carries, while
                                                        // lower-case letters are copied like any other
                                                        // character. Example: "1F" becomes "20".
                                                        if (cNum >= '0' && cNum <= '8')
                                                        {
                                                            strNewNum = (char)(strValue[k][i3] + 1) + strNewNum;
                                                            bResult = true;
                                                        }
                                                        else if ('9' == cNum)
                                                        {
                                                            strNewNum = 'A' + strNewNum;
                                                            bResult = true;
                                                        }
                                                        else if (cNum >= 'A' && cNum <= 'E')
                                                        {
                                                            strNewNum = (char)(strValue[k][i3] + 1) + strNewNum;
                                                            bResult = true;
                                                        }
                                                        else if ('F' == cNum)
                                                            strNewNum = '0' + strNewNum;
                                                        else
                                                            strNewNum = cNum + strNewNum;
                                                    }
                                                    else
                                                        strNewNum = cNum + strNewNum;
                                                }
                                            }
                                            // The stepped string replaces the value before the
                                            // next of the StepSize steps.
                                            strValue[k] = strNewNum;
                                        }
                                        // Resetting to CopyCount makes each value appear in
                                        // CopyCount rows. Example: StartText "08", CopyCount 2,
                                        // StepSize 1 in decimal gives 08, 08, 09, 09, 10, 10.
                                        iCount[k] = SerialData[k].CopyCount;
                                    }
                                    //  é‡æ–°çµ„åˆç·¨è™Ÿæ¨™è¨˜
                                    strNewVal += strValue[k];
                                    // Each number is followed by the section after it, so a cell
                                    // reads prefix, number, separator, number and so on, then the
                                    // tail.
                                    strNewVal += strSection[k + 1];
                                }
                                // Cells are written by the column's name, which
                                // ResizeDataTable4CableTypeChanged keeps equal to the object's
                                // title.
                                SerialNumberData.Rows[j][SerialNumberData.Columns[i + 1].ColumnName] = strNewVal;
                            }
                        }
                        else
                        {
                            // Without numbered segments, all 2000 cells of the column go back to
                            // the object's Document.
                            for (int k = 0; k < 2000; k++)
                            {
                                string strNewVal = SerialNumberMgr[i].Document;
                                SerialNumberData.Rows[k][SerialNumberData.Columns[i + 1].ColumnName] = strNewVal;
                            }
                        }
                    }
                }
            }
            // The grid's columns are cleared before the new view is bound, so none from the
            // previous binding stay.
            i_dgSerialNumberData.Columns.Clear();
            // The grid shows only the filtered copy, while SerialNumberData keeps all 2000 rows;
            // the copy holds the first rows of SerialNumberData in the same order, so
            // SelectedRowIndex indexes both.
            i_dgSerialNumberData.ItemsSource = FilterRepeatData().AsDataView();
            SetSelectedRow();
        }
        /// <summary>
        /// éŽæ¿¾é‡è¤‡è³‡æ–™
        /// </summary>
        /// <returns></returns>
        private DataTable FilterRepeatData()
        {
            DataTable dt = null;
            // The search for a repeat starts at the largest CopyCount of any number of any valid
            // object, and at least at 1, so that the first value's own repeated rows are not taken
            // as the end of the cycle.
            int iMaxCopyCount = 1;
            for (int i1 = 0; i1 < SerialNumberMgr.GetValidTextObjectCount(); i1++)
            {
                for (int i2 = 0; i2 < SerialNumberMgr[i1].SerialNumberData.Count; i2++)
                {
                    if (iMaxCopyCount < SerialNumberMgr[i1].SerialNumberData[i2].CopyCount)
                        iMaxCopyCount = SerialNumberMgr[i1].SerialNumberData[i2].CopyCount;
                }
            }
            int iFinalNumberIdx = -1;
            // Finds the first row from there whose data columns, column 0 excluded, all equal row
            // 0; the rows before it form one cycle. Example: values 1, 2, 3 with CopyCount 2
            // repeat at row 6, so 6 rows are kept.
            for (int i1 = iMaxCopyCount; i1 < SerialNumberData.Rows.Count; i1++)
            {
                bool bCheck = true;
                for (int i2 = 1; i2 < SerialNumberData.Columns.Count; i2++)
                {
                    if (SerialNumberData.Rows[0][i2].ToString() != SerialNumberData.Rows[i1][i2].ToString())
                    {
                        bCheck = false;
                        break;
                    }
                }
                if (bCheck == true)
                {
                    iFinalNumberIdx = i1;
                    break;
                }
            }
            // With no repeat found, all rows are kept.
            if (iFinalNumberIdx < 0)
                iFinalNumberIdx = SerialNumberData.Rows.Count;
            // Copies the columns by name and every cell as a string into a new table, leaving
            // SerialNumberData unchanged.
            dt = new DataTable();
            for (int i = 0; i < SerialNumberData.Columns.Count; i++)
                dt.Columns.Add(SerialNumberData.Columns[i].ToString());
            for (int i = 0; i < iFinalNumberIdx; i++)
            {
                DataRow objRow = dt.NewRow();
                for (int j = 0; j < SerialNumberData.Columns.Count; j++)
                {
                    objRow[j] = SerialNumberData.Rows[i][j].ToString();
                }
                dt.Rows.Add(objRow);
            }
            // A selection beyond the shortened row list goes back to the first row.
            if (this.SelectedRowIndex >= dt.Rows.Count)
                SelectedRowIndex = 0;
            return dt;
        }
        /// <summary>
        /// ç§»å‹•åˆ°ä¸‹å€‹è³‡æ–™åˆ—
        /// </summary>
        /// <param name="n">ç§»å‹•åˆ—æ•¸</param>
        public void MoveToNextRecord(int n)
        {
            // Steps one row at a time, wrapping to row 0 at 2000 or at the grid's item count,
            // whichever comes first. Example: 5 shown rows, index 3 and n of 4 gives 4, 0, 1, 2.
            // With n of 0 or less the index stays and the row is only reselected.
            for (int i = 0; i < n; i++)
            {
                this.SelectedRowIndex++;
                if (this.SelectedRowIndex >= 2000 || this.SelectedRowIndex >= i_dgSerialNumberData.Items.Count)
                    this.SelectedRowIndex = 0;
            }
            SetSelectedRow();
        }
        /// <summary>
        /// å–å¾—ç›®å‰ç•«é¢è³‡æ–™
        /// </summary>
        /// <returns></returns>
        public string[] GetCurrentSerialNumberData()
        {
            // Returns one string per valid text object, read from SerialNumberData at
            // SelectedRowIndex by the object's title rather than from the grid's selected item, so
            // the table's column names must match the current objects.
            string[] strData = new string[SerialNumberMgr.GetValidTextObjectCount()];
            DataRowView drView = (DataRowView)i_dgSerialNumberData.SelectedItem;
            for (int i = 0; i < SerialNumberMgr.GetValidTextObjectCount(); i++)
            {
                strData[i] = this.SerialNumberData.Rows[SelectedRowIndex][SerialNumberMgr[i].ObjectTextTitle].ToString();
            }
            return strData;
        }
        /// <summary>
        /// æ»‘é¼ å³éµæŒ‰ä¸‹å®Œç•¢å¾Œ
        /// </summary>
        /// <param name="sender">ç™¼å‡ºäº‹ä»¶ç‰©ä»¶</param>
        /// <param name="e">æ»‘é¼ ä¹‹ç›¸é—œè³‡è¨Š</param>
        private void i_dgSerialNumberData_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Marks the right-button release as handled in its tunnelling phase so the grid and
            // its rows do not act on it.
            e.Handled = true;
        }
        /// <summary>
        /// è¨­å®šé¸å–˜çš„åˆ—æ•¸
        /// </summary>
        public void SetSelectedRow()
        {
            // The first grid column, the row-number column, gets an empty header.
            i_dgSerialNumberData.Columns[0].Header = "";
            // ContainerFromIndex gives null for a row that has no generated container, such as one
            // scrolled out of a virtualized grid, so the index is then selected through
            // SelectedIndex.
            DataGridRow row = i_dgSerialNumberData.ItemContainerGenerator.ContainerFromIndex(SelectedRowIndex) as DataGridRow;
            if (row != null)
                row.IsSelected = true;
            else
                i_dgSerialNumberData.SelectedIndex = SelectedRowIndex;

            // Layout is brought up to date first so ScrollIntoView works on the current rows.
            i_dgSerialNumberData.UpdateLayout();
            if (i_dgSerialNumberData.SelectedItem != null)
                i_dgSerialNumberData.ScrollIntoView(i_dgSerialNumberData.SelectedItem);
        }

        #region â– æ¸…é™¤å…ƒä»¶è³‡æºå€ â–
        /// <summary>
        /// è¿½è¹¤åš´é‡éŒ¯èª¤èˆ‡å¦
        /// </summary>
        bool disposed = false;

        /// <summary>
        /// æ¸…é™¤å ±å‘Šè³‡æ–™
        /// </summary>
        /// <param name="fDisposing">åˆ¤æ–·è¦åŸ·è¡Œå“ªå€‹æ¸…é™¤å‹•ä½œå€¼</param>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed")]
        protected virtual void Dispose(bool fDisposing)
        {
            // The table is cleared, disposed and set to null on the first call in either path;
            // later calls find it null and skip this step.
            if (SerialNumberData != null)
            {
                SerialNumberData.Clear();
                SerialNumberData.Dispose();
                SerialNumberData = null;
            }
            // The disposed flag lets the rest run once, and Dispose() checks it as well, so a
            // second Dispose() does nothing.
            if (disposed == false)
            {
                //  æŒ‡å®šå·²ç¶“è¢«æ¸…é™¤
                disposed = true;
                // Only an explicit Dispose() suppresses the finalizer; the finalizer path passes
                // false.
                if (fDisposing == true)
                {
                    //  æ¸…é™¤å—ç®¡ç†ä¹‹ç‰©ä»¶
                    GC.SuppressFinalize(this);
                }
            }
        }
        /// <summary>
        /// æ¸…é™¤å ±å‘Šè³‡æ–™æ™‚åŸ·è¡Œ
        /// </summary>
        public void Dispose()
        {
            //  è©¢å•æ˜¯å¦é‚„æœ‰è³‡æº
            if (disposed == false)
            {
                //  åŸ·è¡Œæ¸…é™¤å‹•ä½œ
                this.Dispose(true);
            }
        }
        #endregion
    }
}
