/*
 * Keeps one list of serial-number text objects for each of two cable-type groups, "Common" and
 * "PunchDownBlock", and keeps the selected list in step with the label engine held in Static.bPAC
 * and with the serial-number RichTextBox. RefreshTextObject is the central step: it picks the
 * group from the engine's cable type, resizes or reloads the list, saves and loads per-object
 * settings when the selection moves, and writes each object's text back to the engine. Most other
 * public methods pass straight to the selected SerialNumberObject, so they need a refresh to have
 * set the group and a valid SelectedTextObject first. Every method catches all exceptions; except
 * the constructor, each reports a failure through the repair callback instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using bPACEx4DORRAVEL;
using System.Windows.Documents;
using System.Windows.Controls;

namespace JalneLor
{
    /// <summary>
    /// Callers get results as plain values: on failure a method returns 0, -1, null, false or true
    /// for read-only, and the repair callback is raised.
    /// </summary>
    public class SerialNumberObjectMgr
    {
        // 编辑框控件维护
        private Dictionary<string, List<SerialNumberObject>> m_listTextObject = null;
        /// <summary>
        /// Reload flags, one per group. A true flag makes the next refresh for that group empty its
        /// list before rebuilding it from the engine.
        /// </summary>
        private Dictionary<string, bool> m_listTextObjectFlag = null;
        /// <summary>
        /// Cable type seen at the end of the last refresh. It starts as -1 cast to the enum, which
        /// stands for "no refresh yet".
        /// </summary>
        private bPACEx4DORRAVEL.CableTypeEx ePreviousCableTypeEx = (bPACEx4DORRAVEL.CableTypeEx)(-1);
        /// <summary>
        /// Engine text-object count from the last refresh that ran with a non-punch-down cable. It
        /// stays -1 until such a refresh, and GetValidTextObjectCount returns it as is.
        /// </summary>
        private int iPreviousTextObjectCount4bPAC = -1;
        /// <summary>
        /// Index of the object whose text is shown in the RichTextBox. It is set to -1 when the
        /// group changes, so the next comparison with the engine's selection fails and a reload
        /// follows.
        /// </summary>
        public int SelectedTextObject = 0;
        /// <summary>
        /// Key of the active group in m_listTextObject. While it is empty, CurrentTextObject throws
        /// KeyNotFoundException, which the callers catch.
        /// </summary>
        private string m_strTextObjectType = string.Empty;
        /// <summary>
        /// Callback that replaces the RichTextBox text. Refresh and repair call it before capturing
        /// document pointers.
        /// </summary>
        private SetText4TextObject SetText4TextObjectProc; // 设置线标
        private RichTextBox rtbSerialNumber = null;
        private WndEventProc m_lpfnWndEventProc;
        private RepairSerialNumberEventProc m_lpfnRepairSerialNumberEventProc;

        /// <summary>
        /// List for the active group. It depends on m_strTextObjectType, so it names a different
        /// list once RefreshTextObject changes the group.
        /// </summary>
        private List<SerialNumberObject> CurrentTextObject
        {
            get
            {
                return m_listTextObject[m_strTextObjectType];
            }
        }
        /// <summary>
        /// Object at SelectedTextObject in the active group. It throws when the index is -1 or out
        /// of range, so the callers that pass through to it rely on their catch blocks.
        /// </summary>
        private SerialNumberObject CurrentSerialNumber
        {
            get
            {
                return CurrentTextObject[SelectedTextObject];
            }
        }
        /// <summary>
        /// Gives outside callers read access to the active group's objects by position, with the
        /// same range rules as List indexing.
        /// </summary>
        public SerialNumberObject this[int i]
        {
            get
            {
                return CurrentTextObject[i];
            }
        }

        /// <summary>
        /// Both group lists start empty and both reload flags start true, so the first refresh of
        /// each group builds its list from scratch. Any exception here is swallowed without raising
        /// the repair callback.
        /// </summary>
        public SerialNumberObjectMgr(RichTextBox _rtbSerialNumber, SetText4TextObject lpfnSetText4TextObject, WndEventProc lpfnWndEventProc, RepairSerialNumberEventProc lpfnRepairSerialNumberEventProc)
        {
            try
            {
                m_listTextObject = new Dictionary<string, List<SerialNumberObject>>();
                m_listTextObject["Common"] = new List<SerialNumberObject>();
                m_listTextObject["PunchDownBlock"] = new List<SerialNumberObject>();

                m_listTextObjectFlag = new Dictionary<string, bool>();
                m_listTextObjectFlag["Common"] = true;
                m_listTextObjectFlag["PunchDownBlock"] = true;

                SetText4TextObjectProc = lpfnSetText4TextObject;

                rtbSerialNumber = _rtbSerialNumber;

                m_lpfnWndEventProc = lpfnWndEventProc;
                m_lpfnRepairSerialNumberEventProc = lpfnRepairSerialNumberEventProc;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// 设置TextObject是否需要重新刷新
        /// </summary>
        public void SetTextObjectReloadFlag(bool? bReset4Common, bool? bReset4PunchDownBlock)
        {
            // A null argument leaves that group's flag as it is. This lets a caller mark one group
            // for reload without touching the other.
            try
            {
                if (bReset4Common != null)
                {
                    m_listTextObjectFlag["Common"] = (bool)bReset4Common;
                }
                if (bReset4PunchDownBlock != null)
                {
                    m_listTextObjectFlag["PunchDownBlock"] = (bool)bReset4PunchDownBlock;
                }
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
            }
        }

        /// <summary>
        /// 刷新当前TextObject
        /// </summary>
        public void RefreshTextObject()
        {
            try
            {
                // Without an engine nothing can be synced, so the method returns before it reads
                // or changes any state.
                if (Static.bPAC == null)
                {
                    return;
                }

                // Punch-down cables use the "PunchDownBlock" list; every other cable type shares
                // the "Common" list.
                string strCurrentTextObjectType = (CableTypeEx.PunchDownBlock == Static.bPAC.GetCableType()) ? "PunchDownBlock" : "Common";

                // The group changed since the last refresh. CurrentTextObject still names the old
                // group here because m_strTextObjectType has not been updated yet, so the old
                // objects are saved and cleared before the switch.
                if (!string.IsNullOrEmpty(strCurrentTextObjectType) && !string.IsNullOrEmpty(m_strTextObjectType) && (strCurrentTextObjectType != m_strTextObjectType))
                {
                    if (SelectedTextObject >= 0 && SelectedTextObject < CurrentTextObject.Count)
                    {
                        // Stores the settings of the object that was shown, so they can be loaded
                        // again when this group comes back.
                        CurrentSerialNumber.SaveSerialNumberDataSettings();
                    }
                    for (int i = 0; i < CurrentTextObject.Count; i++)
                    {
                        // Folds each old object's serial-number ranges back into plain text, keeps
                        // them as disabled entries, and leaves the engine untouched because the
                        // engine now holds the other group's objects.
                        ClearSerialNumberDataByTextObjectIndex(i, false, false);
                    }
                    // A selection of -1 never equals an engine index, which sends this refresh
                    // into the branch that loads the new selection.
                    SelectedTextObject = -1;
                }
                m_strTextObjectType = strCurrentTextObjectType;
                // The flag is cleared at once, so the list is emptied only on the first refresh
                // after the flag is set.
                if (m_listTextObjectFlag[m_strTextObjectType])
                {
                    m_listTextObjectFlag[m_strTextObjectType] = false;
                    CurrentTextObject.Clear();
                }

                int nTextObjectCountBPAC = Static.bPAC.GetTextObjectCount();
                int iTextObjectCount = CurrentTextObject.Count;
                // The count is trimmed only when the cable type is the same as last time, is not
                // punch-down, and the engine count changed. The first refresh never trims, because
                // the stored type is still -1.
                if ((ePreviousCableTypeEx == Static.bPAC.GetCableType()) && (ePreviousCableTypeEx != CableTypeEx.PunchDownBlock) && (iPreviousTextObjectCount4bPAC != nTextObjectCountBPAC))
                {
                    // Keeps the smaller of the old and new counts. Example: old 5 and new 3 gives
                    // 3, so list items 4 and 3 are removed. Old 3 and new 5 also gives 3, so
                    // nothing is removed and the add loop below appends items 3 and 4.
                    int nMax = (iPreviousTextObjectCount4bPAC < nTextObjectCountBPAC) ? iPreviousTextObjectCount4bPAC : nTextObjectCountBPAC;
                    for (int i = iTextObjectCount - 1; i >= nMax; i--)
                    {
                        CurrentTextObject.RemoveAt(i);
                    }
                    iTextObjectCount = CurrentTextObject.Count;
                }
                // The list is shorter than the engine's: new objects are appended from the first
                // missing index up to the engine count.
                if (iTextObjectCount < nTextObjectCountBPAC)
                {
                    // An empty list means this is a full build: real engine content is read for
                    // every object, and the engine's selected object is bound to the RichTextBox
                    // afterwards.
                    bool bNeedSetSelectedTextObject = (0 == CurrentTextObject.Count);
                    for (int i = iTextObjectCount; i < nTextObjectCountBPAC; i++)
                    {
                        string strContent = string.Empty;
                        // Punch-down cables always take the engine's text. Objects appended to a
                        // list that already had items get a placeholder instead.
                        if (bNeedSetSelectedTextObject || (Static.bPAC.GetCableType() == CableTypeEx.PunchDownBlock))
                        {
                            strContent = Static.bPAC.GetTextObjectContentByIndex(i);
                        }
                        else
                        {//对于已经添加的编辑框（除了选择线芯端子排时已经生成好的编辑框，如果通过线使用导入的Excel文件来设置编辑框数量也会会已经生成好的编辑框），bPAC会返回之前已准备好的Text，如果保持原状的话Text的“标签属性”也没有，导致无法进行设置，所以在此进行设置
                            // Example: the object at index 2 gets the text "Text3".
                            strContent = "Text" + (i + 1).ToString();
                        }

                        // New objects carry no document pointers; only the object bound below gets
                        // the RichTextBox's content start and end.
                        CurrentTextObject.Add(new SerialNumberObject(Static.bPAC.GetTextObjectNameByIndex(i), strContent, null, null));
                    }
                    // The engine's selected object gets the RichTextBox document range and is
                    // marked awake. The clear routine then reads its text through TextPointers,
                    // while sleeping objects are read by string position.
                    if (bNeedSetSelectedTextObject)
                    {
                        int nSelectedTextObject = Static.bPAC.GetSelectedObjectIndex();
                        CurrentTextObject[nSelectedTextObject].tpDocumentStart = rtbSerialNumber.Document.ContentStart;
                        CurrentTextObject[nSelectedTextObject].tpDocumentEnd = rtbSerialNumber.Document.ContentEnd;
                        CurrentTextObject[nSelectedTextObject].IsSleeping = false;
                    }
                }
                else if (iTextObjectCount > nTextObjectCountBPAC)
                {
                    // Extra objects past the engine count are not removed here. Their
                    // serial-number ranges are cleared and their rebuilt text is written to the
                    // engine for indexes the engine still has.
                    for (int i = nTextObjectCountBPAC; i < m_listTextObject[strCurrentTextObjectType].Count; i++)
                    {
                        ClearSerialNumberDataByTextObjectIndex(i, false, true);
                    }
                }

                // The selection did not move, so the shown text is only re-synced when needed.
                if (SelectedTextObject == Static.bPAC.GetSelectedObjectIndex())
                {
                    if (SetText4TextObjectProc != null)
                    {
                        string strCurrentText = string.Empty;
                        TextRange trDocument = new TextRange(rtbSerialNumber.Document.ContentStart, rtbSerialNumber.Document.ContentEnd);
                        if (trDocument != null)
                        {
                            strCurrentText = trDocument.Text;
                            // A TextRange over a whole FlowDocument ends with a paragraph break,
                            // so the last two characters are removed before comparing with the
                            // stored Document string.
                            if (strCurrentText.EndsWith("\r\n"))
                            {
                                strCurrentText = strCurrentText.Substring(0, strCurrentText.Length - 2);
                            }

                            // A refresh happens only when the object has no serial-number ranges
                            // and either the shown text differs from Document, or some background
                            // is still applied. GetPropertyValue returns a non-null value both for
                            // a single background and for mixed values.
                            bool bNeedRefresh = false;
                            if (CurrentSerialNumber.SerialNumberData.Count == 0)
                            {
                                if (strCurrentText != CurrentSerialNumber.Document)
                                {
                                    bNeedRefresh = true;
                                }
                                else if (trDocument.GetPropertyValue(System.Windows.Documents.TextElement.BackgroundProperty) != null)
                                {
                                    bNeedRefresh = true;
                                }
                            }
                            if (bNeedRefresh)
                            {
                                SetText4TextObjectProc(CurrentSerialNumber.Document);
                            }
                        }
                    }
                }
                else
                {
                    // The selection moved: the previous object's settings are saved before
                    // SelectedTextObject changes, because CurrentSerialNumber follows that index.
                    if (SelectedTextObject >= 0 && SelectedTextObject < CurrentTextObject.Count)
                    {
                        CurrentSerialNumber.SaveSerialNumberDataSettings();
                    }
                    // Setting this first makes CurrentSerialNumber refer to the newly selected
                    // object in the calls below.
                    SelectedTextObject = Static.bPAC.GetSelectedObjectIndex();

                    if (SetText4TextObjectProc != null)
                    {
                        // The object's backup text is shown before its settings are loaded, so the
                        // pointers passed to LoadSerialNumberDataSettings refer to the new
                        // content.
                        SetText4TextObjectProc(CurrentSerialNumber.Doc4SerialNumberBK);
                    }

                    if (SelectedTextObject >= 0 && SelectedTextObject < CurrentTextObject.Count)
                    {
                        CurrentSerialNumber.LoadSerialNumberDataSettings(rtbSerialNumber.Document.ContentStart, rtbSerialNumber.Document.ContentEnd);
                    }
                }

                // Writes each cached Document to the engine where the two differ. The loop stops
                // at the engine's current count, so objects kept past that count are skipped.
                for (int i = 0; i < CurrentTextObject.Count; i++)
                {
                    if (i >= Static.bPAC.GetTextObjectCount())
                    {
                        break;
                    }

                    string strTextContebt = Static.bPAC.GetTextObjectContentByIndex(i);
                    if (strTextContebt != CurrentTextObject[i].Document)
                    {
                        Static.bPAC.SetTextObjectContentByIndex(i, CurrentTextObject[i].Document);
                    }
                }

                // Records the type for the next refresh. The count is stored only for
                // non-punch-down cables, which keeps the trimming rule and GetValidTextObjectCount
                // tied to the Common list.
                ePreviousCableTypeEx = Static.bPAC.GetCableType();
                if (ePreviousCableTypeEx != CableTypeEx.PunchDownBlock)
                {
                    iPreviousTextObjectCount4bPAC = nTextObjectCountBPAC;
                }

                if (m_lpfnWndEventProc != null)
                {
                    m_lpfnWndEventProc(WndEvent.RefreshTextObject, null);
                }
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
            }
        }

        /// <summary>
        /// For non-punch-down cables this returns the engine count from the last such refresh, or
        /// -1 if none has run yet. For punch-down cables it returns the size of the PunchDownBlock
        /// list.
        /// </summary>
        public int GetValidTextObjectCount()
        {
            int iCount = 0;
            try
            {
                if (ePreviousCableTypeEx != CableTypeEx.PunchDownBlock)
                {
                    iCount = iPreviousTextObjectCount4bPAC;
                }
                else
                {
                    iCount = m_listTextObject["PunchDownBlock"].Count;
                }
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
            }

            return iCount;
        }

        /// <summary>
        /// 设置指定编辑框的标签
        /// </summary>
        /// <param name="i">编辑框的索引</param>
        /// <param name="content">文本内容</param>
        public void SetTextObjectContentByIndex(int i, string content, bool bUpdate2SerialNumberRTB, bool bClearDisableSerialNumberData, bool bIs4SerialNumber)
        {
            // Sets one object's text in the cache and in the engine. Optionally it also shows the
            // text in the RichTextBox and drops the object's disabled serial-number entries.
            try
            {
                if ((i < 0 || i >= CurrentTextObject.Count) || (content == null))
                {
                    return;
                }
                // Returns early only when the cached text and the engine text both already equal
                // the new content, so a stale engine value is still overwritten.
                if (content == CurrentTextObject[i].Document && content == Static.bPAC.GetTextObjectContentByIndex(i))
                {
                    return;
                }
                CurrentTextObject[i].Document = content;
                // When the text is not meant for serial numbering, the backup copy is updated too;
                // that copy is what RefreshTextObject shows after a selection change.
                if (!bIs4SerialNumber)
                {
                    CurrentTextObject[i].Doc4SerialNumberBK = content;
                }

                Static.bPAC.SetTextObjectContentByIndex(i, content);

                // Lets the window recompute label length after the engine text changes.
                m_lpfnWndEventProc(WndEvent.UpdateLabelLength4WithAutoValue, null);
                // The RichTextBox is touched only when asked and only if the changed object is the
                // one currently shown.
                if (bUpdate2SerialNumberRTB && (SelectedTextObject == i) && (SetText4TextObjectProc != null))
                {
                    SetText4TextObjectProc(content);
                }
                if (bClearDisableSerialNumberData)
                {
                    CurrentTextObject[i].SerialNumberDataDisabled.Clear();
                }
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
            }
        }

        /// <summary>
        /// Passes straight to the selected object, so the result depends on SelectedTextObject
        /// being valid.
        /// </summary>
        public void UpdateSerialNumberDataTextByIndex(int iPreviousSerialNumberDataIndex, int iNextSerialNumberDataIndex, bool bIsRepairSDData = false)
        {
            try
            {
                CurrentSerialNumber.UpdateSerialNumberDataTextByIndex(iPreviousSerialNumberDataIndex, iNextSerialNumberDataIndex, bIsRepairSDData);
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
            }
        }

        public int GetSerialNumberDataCountInSelectedObject()
        {
            int nCount = 0;

            try
            {
                nCount = CurrentSerialNumber.SerialNumberData.Count;
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
            }

            return nCount;
        }

        /// <summary>
        /// Sums serial-number range counts over every object in the active group, not just the
        /// selected one. Before any group is chosen, the lookup throws, and the method raises
        /// repair and returns 0.
        /// </summary>
        public int GetCurSerialNumberDataCount()
        {
            int nCurSerialNumberDataCount = 0;
            try
            {
                if (CurrentTextObject == null)
                {
                    return -1;
                }
                for (int i = 0; i < CurrentTextObject.Count; i++)
                {
                    nCurSerialNumberDataCount += CurrentTextObject[i].SerialNumberData.Count;
                }
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
            }

            return nCurSerialNumberDataCount;
        }

        public int GetSerialNumberDataCountInTextRange(TextPointer tpTextStart, TextPointer tpTextEnd)
        {
            int nCount = 0;

            try
            {
                nCount = CurrentSerialNumber.GetSerialNumberDataCountInTextRange(tpTextStart, tpTextEnd);
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
            }

            return nCount;
        }

        /// <summary>
        /// Starts as true, so a failed check treats the selection as read-only.
        /// </summary>
        public bool IsReadOnly4RTB(RichTextBox rtb)
        {
            bool bReadOnly = true;

            try
            {
                bReadOnly = CurrentSerialNumber.IsReadOnly4RTB(rtb.Selection.Start, rtb.Selection.End);
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
            }

            return bReadOnly;
        }

        public SerialNumberData GetSerialNumberDataByIndex(int iSerialNumberDataIndex)
        {
            try
            {
                return CurrentSerialNumber.GetSerialNumberDataByIndex(iSerialNumberDataIndex);
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
                return null;
            }
        }

        public void DisableSerialNumberDataValidity(TextPointer tpCursor)
        {
            try
            {
                CurrentSerialNumber.DisableSerialNumberDataValidity(tpCursor);
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
            }
        }

        /// <summary>
        /// Picks a background color index and then creates or updates the range on the selected
        /// object. The color is looked up on the engine's selected object while the data goes to
        /// SelectedTextObject, so the two must already agree through RefreshTextObject.
        /// </summary>
        public void SetSerialNumberData(int nSerialNumberDataIndex, bool bRevive, TextPointer tpTextStart, TextPointer tpTextEnd, Radix radix, string strStartText, string strEndText, int nStepSize, int nCopyCount)
        {
            try
            {
                int idxCurrentObject = Static.bPAC.GetSelectedObjectIndex();
                int index = -1;
                // New range (index -1): take the next free color. Editing an existing range: keep
                // its color.
                if (!bRevive)
                {
                    if (-1 == nSerialNumberDataIndex)
                    {
                        index = CurrentTextObject[idxCurrentObject].GetNextSerialNumberColorIndex();
                    }
                    else
                    {
                        index = CurrentTextObject[idxCurrentObject].SerialNumberData[nSerialNumberDataIndex].BgColorIndex;
                    }
                }
                else
                {
                    // Reviving a disabled range reuses its old color if that color is still free;
                    // otherwise it takes the next free color.
                    index = CurrentSerialNumber.SerialNumberDataDisabled[nSerialNumberDataIndex].BgColorIndex;
                    if (!CurrentTextObject[idxCurrentObject].IsSerialNumberColorUsable(index))
                    {
                        index = CurrentTextObject[idxCurrentObject].GetNextSerialNumberColorIndex();
                    }
                }
                // Marks the chosen color as taken before the range is stored, so later
                // GetNextSerialNumberColorIndex calls skip it.
                CurrentTextObject[idxCurrentObject].SetSerialNumberColorStatus(index, true);

                CurrentSerialNumber.SetSerialNumberData(nSerialNumberDataIndex, index, bRevive, tpTextStart, tpTextEnd, radix, strStartText, strEndText, nStepSize, nCopyCount);
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
            }
        }

        public void UpdateSerialNumberDataPreview()
        {
            try
            {
                CurrentSerialNumber.UpdateSerialNumberDataPreview();
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
            }
        }

        public void UpdateSerialNumberDataPreviewEx(int iPreTextInput_PrevSD, int iPreTextInput_NextSD)
        {
            try
            {
                CurrentSerialNumber.UpdateSerialNumberDataPreviewEx(iPreTextInput_PrevSD, iPreTextInput_NextSD);
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
            }
        }

        public int GetDisabledSerialNumberDataIndex(TextPointer tpTextStart, TextPointer tpTextEnd)
        {
            try
            {
                return CurrentSerialNumber.GetDisabledSerialNumberDataIndex(tpTextStart, tpTextEnd);
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
                return -1;
            }
        }

        public SerialNumberData GetDisabledSerialNumberDataByIndex(int nDisabledSerialNumberDataIndex)
        {
            try
            {
                return CurrentSerialNumber.GetDisabledSerialNumberDataByIndex(nDisabledSerialNumberDataIndex);
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
                return null;
            }
        }

        public bool DisableSerialNumberData(TextPointer tpTextStart, TextPointer tpTextEnd)
        {
            try
            {
                return CurrentSerialNumber.DisableSerialNumberData(tpTextStart, tpTextEnd);
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
                return false;
            }
        }
        
        /// <summary>
        /// Asks the selected object for its next free color and returns -1 on failure, the same
        /// value that SetSerialNumberData treats as "new range" for a data index.
        /// </summary>
        public int GetNextSerialNumberColorIndex()
        {
            try
            {
                return CurrentSerialNumber.GetNextSerialNumberColorIndex();
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
                return -1;
            }
        }

        /// <summary>
        /// A bare cursor is checked as an empty range by passing the same pointer as both start and
        /// end.
        /// </summary>
        public void IsAtBoundaryOfSerialNumberData(TextPointer tpCurrent, ref int iPreviousSerialNumberDataIndex, ref int iNextSerialNumberDataIndex)
        {
            try
            {
                CurrentSerialNumber.IsAtBoundaryOfSerialNumberData(tpCurrent, tpCurrent, ref iPreviousSerialNumberDataIndex, ref iNextSerialNumberDataIndex);
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
            }
        }

        public void IsAtBoundaryOfSerialNumberData(TextSelection trSelection, ref int iPreviousSerialNumberDataIndex, ref int iNextSerialNumberDataIndex)
        {
            try
            {
                CurrentSerialNumber.IsAtBoundaryOfSerialNumberData(trSelection.Start, trSelection.End, ref iPreviousSerialNumberDataIndex, ref iNextSerialNumberDataIndex);
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
            }
        }

        public int IsExactlySelected(TextPointer tpTextStart, TextPointer tpTextEnd)
        {
            try
            {
                return CurrentSerialNumber.IsExactlySelected(tpTextStart, tpTextEnd);
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
                return -1;
            }
        }

        /// <summary>
        /// Returns -1 for an index out of range, before any group is chosen, or on failure;
        /// otherwise the number of active ranges in that object.
        /// </summary>
        public int GetSerialNumberCountByTextObjectIndex(int idxTextObject)
        {
            try
            {
                if ((idxTextObject >= 0) && (!string.IsNullOrEmpty(m_strTextObjectType)) && (idxTextObject < CurrentTextObject.Count))
                {
                    return CurrentTextObject[idxTextObject].SerialNumberData.Count;
                }
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
            }
            return -1;
        }

        /// <summary>
        /// Clears every object in the active group and writes the rebuilt text to the engine,
        /// keeping the removed ranges as disabled entries. Then it removes all background highlight
        /// from the RichTextBox.
        /// </summary>
        public void ClearAllSerialNumberData()
        {
            try
            {
                for (int i = 0; i < CurrentTextObject.Count; i++)
                {
                    ClearSerialNumberDataByTextObjectIndex(i, false, true);
                }
                TextRange trSerialNumberRTBContent = new TextRange(rtbSerialNumber.Document.ContentStart, rtbSerialNumber.Document.ContentEnd);
                trSerialNumberRTBContent.ApplyPropertyValue(System.Windows.Documents.TextElement.BackgroundProperty, null);
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
            }
        }
        /// <summary>
        /// Rebuilds an object's plain text from the pieces around its serial-number ranges, moves
        /// those ranges to the disabled list and frees all of its colors. It writes the text to the
        /// engine only when asked, and only for an index the engine has.
        /// </summary>
        private void ClearSerialNumberDataByTextObjectIndex(int i, bool bClearDisabledSerialNumberData, bool bUpdateContent2bPAC)
        {
            try
            {
                if (i < 0 || i >= CurrentTextObject.Count)
                {
                    return;
                }

                if (CurrentTextObject[i].SerialNumberData.Count > 0)
                {
                    string strContent = string.Empty;
                    for (int j = 0; j < CurrentTextObject[i].SerialNumberData.Count; j++)
                    {
                        // Sleeping objects have no live pointers, so the text is cut from Document
                        // by stored positions. Each StartPos and EndPos is two more than the
                        // matching Document index.
                        if (CurrentTextObject[i].IsSleeping)
                        {
                            if (0 == j)
                            {
                                // Example: Document "ab12cd34" with ranges at StartPos/EndPos 4-6
                                // and 8-10 gives "ab" + first range text + "cd" + second range
                                // text + "" (the empty tail).
                                strContent += CurrentTextObject[i].Document.Substring(0, CurrentTextObject[i].SerialNumberData[j].StartPos - 2);
                            }
                            strContent += CurrentTextObject[i].SerialNumberData[j].Text;
                            if ((CurrentTextObject[i].SerialNumberData.Count - 1) != j)
                            {
                                strContent += CurrentTextObject[i].Document.Substring(CurrentTextObject[i].SerialNumberData[j].EndPos - 2, CurrentTextObject[i].SerialNumberData[j + 1].StartPos - 2 - (CurrentTextObject[i].SerialNumberData[j].EndPos - 2));
                            }
                            else
                            {
                                strContent += CurrentTextObject[i].Document.Substring(CurrentTextObject[i].SerialNumberData[j].EndPos - 2, CurrentTextObject[i].Document.Length - (CurrentTextObject[i].SerialNumberData[j].EndPos - 2));
                            }
                        }
                        else
                        {
                            // The awake object is read through TextPointers from the RichTextBox:
                            // the prefix from document start, the gaps between ranges, and the
                            // tail to document end.
                            if (0 == j)
                            {
                                TextRange trSerialNumberRTBContent1 = new TextRange(CurrentTextObject[i].tpDocumentStart, CurrentTextObject[i].SerialNumberData[j].TextStart);
                                strContent += trSerialNumberRTBContent1.Text;
                            }
                            strContent += CurrentTextObject[i].SerialNumberData[j].Text;
                            if ((CurrentTextObject[i].SerialNumberData.Count - 1) != j)
                            {
                                TextRange trSerialNumberRTBContent2 = new TextRange(CurrentTextObject[i].SerialNumberData[j].TextEnd, CurrentTextObject[i].SerialNumberData[j + 1].TextStart);
                                strContent += trSerialNumberRTBContent2.Text;
                            }
                            else
                            {
                                TextRange trSerialNumberRTBContent3 = new TextRange(CurrentTextObject[i].SerialNumberData[j].TextEnd, CurrentTextObject[i].tpDocumentEnd);
                                strContent += trSerialNumberRTBContent3.Text;
                                // Only the tail reaches the end of the document, so only there is
                                // the final paragraph break removed.
                                if (strContent.EndsWith("\r\n"))
                                {
                                    strContent = strContent.Substring(0, strContent.Length - 2);
                                }
                            }
                        }
                    }
                    CurrentTextObject[i].Document = strContent;
                    if (bUpdateContent2bPAC && (i >= 0) && (i < Static.bPAC.GetTextObjectCount()))
                    {
                        Static.bPAC.SetTextObjectContentByIndex(i, strContent);
                    }

                    // Ranges are copied to the disabled list before the active list is cleared, so
                    // they can be revived later with their old color.
                    for (int j = 0; j < CurrentTextObject[i].SerialNumberData.Count; j++)
                    {
                        CurrentTextObject[i].SerialNumberDataDisabled.Add(CurrentTextObject[i].SerialNumberData[j]);
                    }
                    CurrentTextObject[i].SerialNumberData.Clear();

                    for(int j = 0; j < CurrentTextObject[i].SerialNumberColorStatus.Length; j++)
                    {
                        CurrentTextObject[i].SerialNumberColorStatus[j] = false;
                    }
                }
                // Disabled entries are kept unless the caller asks for them to be dropped.
                if (CurrentTextObject[i].SerialNumberDataDisabled.Count > 0)
                {
                    if (bClearDisabledSerialNumberData)
                    {
                        CurrentTextObject[i].SerialNumberDataDisabled.Clear();
                    }
                }
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
            }
        }
        /// <summary>
        /// Resets the selected object to a blank state: no ranges, no disabled entries, no colors
        /// taken. It then reloads the object's text from the engine at SelectedTextObject and uses
        /// that same text as the backup.
        /// </summary>
        public void RepairSerialNumberCtrl()
        {
            try
            {
                CurrentSerialNumber.SerialNumberData.Clear();
                CurrentSerialNumber.SerialNumberDataDisabled.Clear();
                for (int i = 0; i < CurrentSerialNumber.SerialNumberColorStatus.Length; i++)
                {
                    CurrentSerialNumber.SerialNumberColorStatus[i] = false;
                }
                CurrentSerialNumber.Document = Static.bPAC.GetTextObjectContentByIndex(SelectedTextObject);
                CurrentSerialNumber.Doc4SerialNumberBK = CurrentSerialNumber.Document;


                // The text is shown before the document pointers are captured, so the pointers
                // span the new content.
                SetText4TextObjectProc(CurrentSerialNumber.Document);

                CurrentSerialNumber.tpDocumentStart = rtbSerialNumber.Document.ContentStart;
                CurrentSerialNumber.tpDocumentEnd = rtbSerialNumber.Document.ContentEnd;

                m_lpfnWndEventProc(WndEvent.RefreshTextObject, null);

                // Asks the engine to rebuild its preview after the reset.
                Static.bPAC.SetUpdatePreviewFlag();
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
            }
        }

        /// <summary>
        /// Passes straight to the selected object; on failure the range is reported as not
        /// destroyed.
        /// </summary>
        public bool IsSerialNumberDataDestoried(int idxSerialNumberData)
        {
            try
            {
                return CurrentSerialNumber.IsSerialNumberDataDestoried(idxSerialNumberData);
            }
            catch (System.Exception)
            {
                if (m_lpfnRepairSerialNumberEventProc != null)
                {
                    m_lpfnRepairSerialNumberEventProc();
                }
                return false;
            }
        }
    }
}
