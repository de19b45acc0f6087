/*
 * Tracks numbered text ranges inside one region of a WPF rich text document, each held as a
 * SerialNumberData entry with TextPointer bounds, an expected Text and a background color index.
 * Active entries live in SerialNumberData; disabled ones move to SerialNumberDataDisabled and can
 * be revived by index through SetSerialNumberData. After edits, UpdateSerialNumberDataTextByIndex
 * and the two Repair methods nudge the bounds until each range again holds its stored Text, and
 * the preview methods repaint backgrounds from the configured color list.
 * SaveSerialNumberDataSettings turns pointers into character counts and nulls them, and
 * LoadSerialNumberDataSettings rebuilds them against new document bounds. The query methods tell
 * the editor which entries a selection or caret touches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Media;

namespace JalneLor
{
    public class SerialNumberObject
    {
        public string ObjectTextTitle = string.Empty;
        /// <summary>
        /// Plain text of the region; UpdateSerialNumberDataTextByIndex refreshes it from the
        /// document with the final paragraph break removed.
        /// </summary>
        public string Document = string.Empty;
        /// <summary>
        /// Receives the same value as Document in the constructor and in
        /// UpdateSerialNumberDataTextByIndex.
        /// </summary>
        public string Doc4SerialNumberBK = string.Empty;
        /// <summary>
        /// Start and end of the region. While both are null the update and preview methods return
        /// early, and SaveSerialNumberDataSettings nulls them.
        /// </summary>
        public TextPointer tpDocumentStart;
        public TextPointer tpDocumentEnd;
        /// <summary>
        /// False only while the region pointers are live: set false when the constructor gets both
        /// pointers or on load, true again after saving.
        /// </summary>
        public bool IsSleeping = true;
        /// <summary>
        /// Active entries. New and revived entries are inserted in order of their start position;
        /// the in-place update branch of SetSerialNumberData does not reorder.
        /// </summary>
        public List<SerialNumberData> SerialNumberData;
        /// <summary>
        /// Entries taken out of use by DisableSerialNumberData. They keep their settings and
        /// pointers so SetSerialNumberData can revive them by index.
        /// </summary>
        public List<SerialNumberData> SerialNumberDataDisabled;
        /// <summary>
        /// One flag per configured color, true meaning the color index is taken;
        /// GetNextSerialNumberColorIndex picks the lowest index whose flag is false.
        /// </summary>
        public bool[] SerialNumberColorStatus;

        #region Constructor
        /// <summary>
        /// Stores the title and text and starts with empty entry lists. The object only becomes
        /// awake when both region pointers are supplied.
        /// </summary>
        public SerialNumberObject(string strObjectTextTitle, string strObjectTextContent,
                                  TextPointer tpDocumentStart, TextPointer tpDocumentEnd)
        {
            ObjectTextTitle = strObjectTextTitle;
            Document = strObjectTextContent;
            Doc4SerialNumberBK = strObjectTextContent;
            this.tpDocumentStart = tpDocumentStart;
            this.tpDocumentEnd = tpDocumentEnd;
            this.SerialNumberData = new List<SerialNumberData>();
            this.SerialNumberDataDisabled = new List<SerialNumberData>();

            if (null != tpDocumentStart && null != tpDocumentEnd)
            {
                IsSleeping = false;
            }

            // The length is fixed here from the configured color count, so color indexes checked
            // against it match the list that GetBrushByIndex reads.
            SerialNumberColorStatus = new bool[ConfigInfoMgr.ConfigInfoData.SerialNumberColor.Count];
        }
        #endregion

        #region methods : Set serial number data
        /// <summary>
        /// Works in three modes. With bRevive false and serialIdx inside the active list, the
        /// existing entry's bounds and settings are overwritten in place and nothing is recolored
        /// or moved. With bRevive false and any other index, such as -1, a new entry is created.
        /// With bRevive true, the disabled entry at serialIdx gets the new settings but keeps its
        /// own pointers, while the passed pointers still decide its sorted slot and the colored
        /// range.
        /// </summary>
        public void SetSerialNumberData(int serialIdx, int colorIdx, bool bRevive,
                                        TextPointer tpTextStart, TextPointer tpTextEnd, Radix radix,
                                        string strStartText, string strEndText, int nStepSize, int nCopyCount)
        {
            // colorIdx is ignored in this branch, so an in-place update never changes an entry's
            // color.
            if (!bRevive && serialIdx >= 0 && serialIdx < this.SerialNumberData.Count)
            {
                this.SerialNumberData[serialIdx].TextStart = tpTextStart;
                this.SerialNumberData[serialIdx].TextEnd = tpTextEnd;
                this.SerialNumberData[serialIdx].Radix = radix;
                this.SerialNumberData[serialIdx].StartText = strStartText;
                this.SerialNumberData[serialIdx].EndText = strEndText;
                this.SerialNumberData[serialIdx].StepSize = nStepSize;
                this.SerialNumberData[serialIdx].CopyCount = nCopyCount;
                return;
            }

            SerialNumberData serialNumberdata = null;
            if (!bRevive)
            {
                serialNumberdata = new SerialNumberData(colorIdx, tpTextStart, tpTextEnd, radix,
                                                        strStartText, strEndText, nStepSize, nCopyCount);
            }
            else
            {
                // Here serialIdx must be a valid index into the disabled list; an index outside it
                // makes the List indexer throw.
                serialNumberdata = SerialNumberDataDisabled[serialIdx];
                serialNumberdata.BgColorIndex = colorIdx;
                serialNumberdata.Radix = radix;
                serialNumberdata.StartText = strStartText;
                serialNumberdata.EndText = strEndText;
                serialNumberdata.StepSize = nStepSize;
                serialNumberdata.CopyCount = nCopyCount;
            }

            if (0 == SerialNumberData.Count)
            {
                SerialNumberData.Add(serialNumberdata);
            }
            else
            {
                // Finds the first entry whose start lies after the new start and inserts before
                // it. For example, with starts at offsets 3, 10 and 20 and a new start at 12, the
                // entry goes in at index 2. An entry with an equal start compares as 0, so the new
                // one lands after it.
                int iInserIndex = -1;
                for (int indx = 0; indx < SerialNumberData.Count; indx++)
                {
                    if (-1 == (tpTextStart.CompareTo(SerialNumberData[indx].TextStart)))
                    {
                        iInserIndex = indx;
                        break;
                    }
                }

                if (iInserIndex >= 0)
                {
                    this.SerialNumberData.Insert(iInserIndex, serialNumberdata);
                }
                else
                {
                    this.SerialNumberData.Add(serialNumberdata);
                }
            }
            
            // refresh background
            TextRange textRange = new TextRange(tpTextStart, tpTextEnd);
            textRange.ApplyPropertyValue(TextElement.BackgroundProperty, GetBrushByIndex(colorIdx));

            // The revived entry is removed by index before the loop below, because that loop
            // deletes entries and would shift the index.
            if (bRevive && serialIdx >= 0 &&
                serialIdx < SerialNumberDataDisabled.Count)
            {
                SerialNumberDataDisabled.RemoveAt(serialIdx);
            }

            // remove other conflicted serial data in tpTextStart and tpTextEnd
            for (int indx = SerialNumberDataDisabled.Count - 1; indx >= 0; indx--)
            {
                if (-1 == tpTextStart.GetInsertionPosition(LogicalDirection.Forward).
                                      CompareTo(SerialNumberDataDisabled[indx].TextEnd.
                                      GetInsertionPosition(LogicalDirection.Forward)) &&
                    1 == tpTextEnd.GetInsertionPosition(LogicalDirection.Backward).
                                      CompareTo(SerialNumberDataDisabled[indx].TextStart.
                                      GetInsertionPosition(LogicalDirection.Backward)))
                {
                    SerialNumberDataDisabled.RemoveAt(indx);
                }
            }
        }
        #endregion

        #region methods : update serial number data
        /// <summary>
        /// Realigns every active entry after an edit and repaints backgrounds. prev and next are
        /// the indexes of the entries on either side of the edit, -1 for none. The order matters:
        /// leading and trailing paragraph breaks are trimmed first, then the optional repair, then
        /// the background refresh, and finally two passes that fix bounds sitting on a paragraph
        /// boundary.
        /// </summary>
        public void UpdateSerialNumberDataTextByIndex(int prev, int next, bool bIsRepairSDData = false)
        {
            if (null == tpDocumentStart || null == tpDocumentEnd)
            {
                return;
            }

            TextRange tr = new TextRange(tpDocumentStart, tpDocumentEnd);
            Document = tr.Text;
            // A TextRange that reaches the end of the last paragraph includes that paragraph's
            // "\r\n", so it is cut off here to leave only the visible text.
            if (Document.EndsWith("\r\n"))
            {
                Document = Document.Substring(0, Document.Length - 2);
            }
            Doc4SerialNumberBK = Document;
            tr = null;

            for (int indx = 0; indx < SerialNumberData.Count; indx++)
            {
                TextRange tempTR = new TextRange(SerialNumberData[indx].TextStart, SerialNumberData[indx].TextEnd);
                // A range that begins with a paragraph break has its start moved one insertion
                // position forward, past the break. Only one step is taken, so a range that starts
                // with two breaks keeps the second.
                if ((tempTR.Text).StartsWith("\r\n"))
                {
                    SerialNumberData[indx].TextStart =
                        SerialNumberData[indx].TextStart.GetNextInsertionPosition(LogicalDirection.Forward);
                }
            }

            // Applies only when no range follows the edit (next is -1) and just a line break
            // remains after the last range. The last range's end is pulled back until its text
            // equals Text. The two checks below ensure Text is a prefix of the range, so that
            // equality is reachable; a range cut shorter than Text is left as it is.
            if (SerialNumberData.Count > 0 && next < 0)
            {
                TextRange TR;
                TextRange TR_Last;
                TR = new TextRange(SerialNumberData[SerialNumberData.Count - 1].TextEnd, tpDocumentEnd);
                if (("\r\n") == TR.Text)
                {
                    TR_Last = new TextRange(SerialNumberData[SerialNumberData.Count - 1].TextStart, SerialNumberData[SerialNumberData.Count - 1].TextEnd);
                    if ((TR_Last.Text == Document.Substring(Document.Length - TR_Last.Text.Length, TR_Last.Text.Length)) &&
                       TR_Last.Text.StartsWith(SerialNumberData[SerialNumberData.Count - 1].Text, StringComparison.Ordinal))
                    {
                        while (TR_Last.Text != SerialNumberData[SerialNumberData.Count - 1].Text)
                        {
                            SerialNumberData[SerialNumberData.Count - 1].TextEnd = SerialNumberData[SerialNumberData.Count - 1].TextEnd.GetNextInsertionPosition(LogicalDirection.Backward);
                            TR_Last = new TextRange(SerialNumberData[SerialNumberData.Count - 1].TextStart, SerialNumberData[SerialNumberData.Count - 1].TextEnd);
                        }

                        TR_Last = null;
                    }
                }
            }


            for (int indx = 0; indx < SerialNumberData.Count; indx++)
            {
                TextRange TR = new TextRange(SerialNumberData[indx].TextStart, SerialNumberData[indx].TextEnd);
                // Same one-step trim for the end: a range ending in a paragraph break has its end
                // pulled back one insertion position.
                if ((TR.Text).EndsWith("\r\n"))
                {
                    SerialNumberData[indx].TextEnd =
                        SerialNumberData[indx].TextEnd.GetNextInsertionPosition(LogicalDirection.Backward);
                }
            }
            // When prev equals next the edit is inside one entry, and all three branches below
            // make the same call, so that entry is repaired from its start side. When they differ,
            // each side is repaired separately, and either Repair call ignores -1.
            if (bIsRepairSDData)
            {
                if (prev == next)
                {
                    if (prev >= 0)
                    {
                        if (this.SerialNumberData[prev].TextStart.IsAtInsertionPosition)
                        {
                            RepairNextSerialNumberData(next);
                        }
                        else if (this.SerialNumberData[prev].TextEnd.IsAtInsertionPosition)
                        {
                            RepairNextSerialNumberData(next);
                        }
                        else
                        {
                            RepairNextSerialNumberData(next);
                        }
                    }
                }
                else
                {
                    RepairPreviousSerialNumberData(prev);
                    RepairNextSerialNumberData(next);
                }
            }

            // refresh the color of background
            TextRange rangeTemp = null;
            // Background is cleared before the first entry, in each gap between neighbouring
            // entries and after the last entry, so only the entries themselves stay colored.
            for (int indx = 0; indx < SerialNumberData.Count; indx++)
            {
                if (0 == indx)
                {
                    rangeTemp = new TextRange(tpDocumentStart, SerialNumberData[indx].TextStart);
                    rangeTemp.ApplyPropertyValue(TextElement.BackgroundProperty, null);
                    rangeTemp = null;
                }

                TextRange textRange = new TextRange(SerialNumberData[indx].TextStart, SerialNumberData[indx].TextEnd);
                if (null != textRange)
                {
                    // The entry's brush is reapplied only when the range has one non-null
                    // background whose string form differs from "#FF" plus the configured color. A
                    // mixed background reads as DependencyProperty.UnsetValue, and a missing one
                    // as null; neither triggers a repaint here.
                    if (textRange.GetPropertyValue(TextElement.BackgroundProperty) != null
                        && DependencyProperty.UnsetValue != textRange.GetPropertyValue(TextElement.BackgroundProperty)
                        && (textRange.GetPropertyValue(TextElement.BackgroundProperty).ToString()
                            != "#FF" + ConfigInfoMgr.ConfigInfoData.SerialNumberColor[SerialNumberData[indx].BgColorIndex]))
                    {
                        textRange.ApplyPropertyValue(TextElement.BackgroundProperty,
                                                     GetBrushByIndex(SerialNumberData[indx].BgColorIndex));
                    }

                    textRange = null;
                }

                if (SerialNumberData.Count - 1 == indx)
                {
                    rangeTemp = new TextRange(SerialNumberData[indx].TextEnd, tpDocumentEnd);
                    rangeTemp.ApplyPropertyValue(TextElement.BackgroundProperty, null);
                    rangeTemp = null;
                }
                else
                {
                    rangeTemp = new TextRange(SerialNumberData[indx].TextEnd, SerialNumberData[indx + 1].TextStart);
                    rangeTemp.ApplyPropertyValue(TextElement.BackgroundProperty, null);
                    rangeTemp = null;
                }
            }

            // Fixes a start that sits on a paragraph boundary, where the "\r\n" shows up in the
            // text of the whole but in neither part. For example, before "ab", current "cd" and
            // whole "ab\r\ncd": one step forward gives before "ab\r\n", which satisfies every
            // check, so the start moves past the break.
            for (int indx = 0; indx < SerialNumberData.Count; indx++)
            {
                TextRange beforeTextRange
                    = new TextRange(tpDocumentStart, this.SerialNumberData[indx].TextStart);
                TextRange currentTextRange = new TextRange(this.SerialNumberData[indx].TextStart,
                                                          this.SerialNumberData[indx].TextEnd);
                TextRange afterTextRange
                    = new TextRange(this.tpDocumentStart, this.SerialNumberData[indx].TextEnd);
                TextPointer tpStart = this.SerialNumberData[indx].TextStart.GetNextInsertionPosition
                                      (LogicalDirection.Backward);
                // At the very beginning of the document there is no earlier insertion position, so
                // the region start stands in.
                if (null == tpStart)
                {
                    tpStart = this.tpDocumentStart;
                }
                TextPointer tpEnd = this.SerialNumberData[indx].TextStart.GetNextInsertionPosition
                                    (LogicalDirection.Forward);
                TextRange newBeforeRange = new TextRange(this.tpDocumentStart, tpEnd);
                TextRange newAfterRange = new TextRange(tpStart, this.SerialNumberData[indx].TextEnd);
                if ((beforeTextRange.Text + currentTextRange.Text != afterTextRange.Text)
                    && (newBeforeRange.Text + currentTextRange.Text == afterTextRange.Text)
                    && (beforeTextRange.Text + newAfterRange.Text == afterTextRange.Text)
                    && (beforeTextRange.Text + "\r\n" == newBeforeRange.Text)
                    && ("\r\n" + currentTextRange.Text == newAfterRange.Text))
                {
                    this.SerialNumberData[indx].TextStart
                        = this.SerialNumberData[indx].TextStart.GetNextInsertionPosition(LogicalDirection.Forward);
                }
            }

            // Mirror of the previous pass for the end. For example, current "cd", after "ef" and
            // total "cd\r\nef": the "\r\n" lies one step across TextEnd, so the end is pulled back
            // one position and the break falls outside the range.
            for (int indx = 0; indx < SerialNumberData.Count; indx++)
            {
                TextRange afterTextRange
                    = new TextRange(this.SerialNumberData[indx].TextEnd, this.tpDocumentEnd);
                TextRange currentTextRange = new TextRange(this.SerialNumberData[indx].TextStart,
                                                          this.SerialNumberData[indx].TextEnd);
                TextRange totalTextRange = new TextRange(this.SerialNumberData[indx].TextStart, this.tpDocumentEnd);
                TextPointer tpEnd = this.SerialNumberData[indx].TextEnd.GetNextInsertionPosition
                                    (LogicalDirection.Forward);
                if (null == tpEnd)
                {
                    tpEnd = this.tpDocumentEnd;
                }
                TextPointer tpStart = this.SerialNumberData[indx].TextEnd.GetNextInsertionPosition
                                      (LogicalDirection.Backward);
                TextRange newAfterTextRange = new TextRange(tpStart, this.tpDocumentEnd);
                TextRange newTotalTextRange = new TextRange(this.SerialNumberData[indx].TextStart, tpEnd);
                if ((currentTextRange.Text + afterTextRange.Text != totalTextRange.Text)
                    && (currentTextRange.Text + newAfterTextRange.Text == totalTextRange.Text)
                    && (newTotalTextRange.Text + afterTextRange.Text == totalTextRange.Text)
                    && ("\r\n" + afterTextRange.Text == newAfterTextRange.Text)
                    && (currentTextRange.Text + "\r\n" == newTotalTextRange.Text))
                {
                    this.SerialNumberData[indx].TextEnd
                        = this.SerialNumberData[indx].TextEnd.GetNextInsertionPosition(LogicalDirection.Backward);
                }
            }
        }

        /// <summary>
        /// Shrinks the entry before an edit until its range text equals its stored Text. If the
        /// range already starts with Text, only the end is pulled back. Otherwise the start is
        /// advanced until Text begins the range, and then the end is pulled back. For example,
        /// range "x0071" with Text "007" first loses "x" at the start and then "1" at the end.
        /// </summary>
        private void RepairPreviousSerialNumberData(int prev = -1)
        {
            if (prev >= 0 && prev < this.SerialNumberData.Count)
            {
                // A fresh pointer at the old end position is kept so the strip cut off the end can
                // be uncolored after trimming.
                int offset = tpDocumentStart.GetOffsetToPosition(this.SerialNumberData[prev].TextEnd);
                TextPointer tpTemEnd = tpDocumentStart.GetPositionAtOffset(offset);

                TextRange TR = new TextRange(this.SerialNumberData[prev].TextStart, this.SerialNumberData[prev].TextEnd);
                if (TR.Text.IndexOf(this.SerialNumberData[prev].Text) == 0)
                {
                    while (this.SerialNumberData[prev].Text != TR.Text)
                    {
                        TR = null;
                        this.SerialNumberData[prev].TextEnd = this.SerialNumberData[prev].TextEnd.GetNextInsertionPosition(LogicalDirection.Backward);
                        TR = new TextRange(this.SerialNumberData[prev].TextStart, this.SerialNumberData[prev].TextEnd);
                    }
                }
                else
                {
                    while (TR.Text.IndexOf(this.SerialNumberData[prev].Text) != 0)
                    {
                        TR = null;
                        this.SerialNumberData[prev].TextStart = this.SerialNumberData[prev].TextStart.GetNextInsertionPosition(LogicalDirection.Forward);
                        TR = new TextRange(this.SerialNumberData[prev].TextStart, this.SerialNumberData[prev].TextEnd);
                    }

                    while (this.SerialNumberData[prev].Text != TR.Text)
                    {
                        TR = null;
                        this.SerialNumberData[prev].TextEnd = this.SerialNumberData[prev].TextEnd.GetNextInsertionPosition(LogicalDirection.Backward);
                        TR = new TextRange(this.SerialNumberData[prev].TextStart, this.SerialNumberData[prev].TextEnd);
                    }
                }
                TR = null;

                // Set the color of background  to null
                TextPointer tpStart = this.SerialNumberData[prev].TextEnd;
                // Clears the background on what was trimmed from the end, that is, from the new
                // end up to the old end.
                TextRange textRange = new TextRange(tpStart, tpTemEnd);
                textRange.ApplyPropertyValue(TextElement.BackgroundProperty, null);
                textRange = null;
            }
        }

        /// <summary>
        /// Mirror of RepairPreviousSerialNumberData for the entry after an edit. It checks whether
        /// the range ends with Text, where the last match index equals the length difference, and
        /// then advances the start. Otherwise it first pulls the end back until Text closes the
        /// range. For example, range "x007" with Text "007" has a difference of 1 and a last index
        /// of 1, so only the start moves, by one step.
        /// </summary>
        private void RepairNextSerialNumberData(int next = -1)
        {
            if (next >= 0 && next < this.SerialNumberData.Count)
            {
                int offset = tpDocumentStart.GetOffsetToPosition(this.SerialNumberData[next].TextStart);
                // Remembers the old start so the strip dropped from the front can be uncolored
                // afterwards.
                TextPointer tpTemStart = tpDocumentStart.GetPositionAtOffset(offset);
                TextRange TR = new TextRange(this.SerialNumberData[next].TextStart, this.SerialNumberData[next].TextEnd);
                if (TR.Text.Length - this.SerialNumberData[next].Text.Length == TR.Text.LastIndexOf(this.SerialNumberData[next].Text))
                {
                    while (this.SerialNumberData[next].Text != TR.Text)
                    {
                        TR = null;
                        this.SerialNumberData[next].TextStart = this.SerialNumberData[next].TextStart.GetNextInsertionPosition(LogicalDirection.Forward);
                        TR = new TextRange(this.SerialNumberData[next].TextStart, this.SerialNumberData[next].TextEnd);
                    }
                }
                else
                {
                    while (TR.Text.Length - this.SerialNumberData[next].Text.Length != TR.Text.LastIndexOf(this.SerialNumberData[next].Text))
                    {
                        TR = null;
                        this.SerialNumberData[next].TextEnd = this.SerialNumberData[next].TextEnd.GetNextInsertionPosition(LogicalDirection.Backward);
                        TR = new TextRange(this.SerialNumberData[next].TextStart, this.SerialNumberData[next].TextEnd);
                    }

                    while (this.SerialNumberData[next].Text != TR.Text)
                    {
                        TR = null;
                        this.SerialNumberData[next].TextStart = this.SerialNumberData[next].TextStart.GetNextInsertionPosition(LogicalDirection.Forward);
                        TR = new TextRange(this.SerialNumberData[next].TextStart, this.SerialNumberData[next].TextEnd);
                    }
                }
                TR = null;

                // Set the color of background  to null
                TextPointer tpEnd = this.SerialNumberData[next].TextStart;
                TextRange textRange = new TextRange(tpTemStart, tpEnd);
                textRange.ApplyPropertyValue(TextElement.BackgroundProperty, null);
                textRange = null;
            }
        }
        #endregion

        #region methods : misc functions
        /// <summary>
        /// Counts the active entries that overlap the given span, using the same strict overlap
        /// test as the conflict check, so touching entries are not counted. For a caret, where the
        /// two pointers are equal by ==, an entry whose text from the caret to its end equals its
        /// whole Text is not counted, because the caret sits at its front. A caret that hits
        /// nothing returns -1, and a positive count falls to 0 when the span has no background.
        /// </summary>
        public int GetSerialNumberDataCountInTextRange(TextPointer tpTextStart, TextPointer tpTextEnd)
        {
            int nCount = 0;
            for (int indx = 0; indx < SerialNumberData.Count; indx++)
            {
                if (null == this.SerialNumberData[indx].TextStart || null == this.SerialNumberData[indx].TextEnd)
                {
                    continue;
                }

                if (-1 == tpTextStart.GetInsertionPosition(LogicalDirection.Forward).
                                      CompareTo(this.SerialNumberData[indx].TextEnd.
                                      GetInsertionPosition(LogicalDirection.Forward)) &&
                    1 == tpTextEnd.GetInsertionPosition(LogicalDirection.Backward).
                                      CompareTo(this.SerialNumberData[indx].TextStart.
                                      GetInsertionPosition(LogicalDirection.Backward)))
                {
                    bool bCalledNormally = true;
                    if (tpTextStart == tpTextEnd)
                    {
                        TextRange rangeTem = null;
                        // Both branches run the same test, so the result does not depend on
                        // whether the entry's start is at an insertion position.
                        if (this.SerialNumberData[indx].TextStart.IsAtInsertionPosition)
                        {
                            rangeTem = new TextRange(tpTextStart, this.SerialNumberData[indx].TextEnd);
                            if (null != rangeTem)
                            {
                                if (rangeTem.Text == SerialNumberData[indx].Text)
                                {
                                    bCalledNormally = false;
                                }

                                rangeTem = null;
                            }
                        }
                        else if (!this.SerialNumberData[indx].TextStart.IsAtInsertionPosition)
                        {
                            rangeTem = new TextRange(tpTextStart, this.SerialNumberData[indx].TextEnd);
                            if (null != rangeTem)
                            {
                                if (rangeTem.Text == SerialNumberData[indx].Text)
                                {
                                    bCalledNormally = false;
                                }

                                rangeTem = null;
                            }
                        }
                    }

                    if (bCalledNormally)
                    {
                        nCount++;
                    }
                }
            }

            if (0 == nCount && tpTextStart == tpTextEnd)
            {
                nCount = -1;
            }

            if (nCount > 0)
            {
                TextRange range = new TextRange(tpTextStart, tpTextEnd);
                // A null value means no background is set. A mixed background returns
                // DependencyProperty.UnsetValue, which is not null, so the count is kept.
                Object obj = range.GetPropertyValue(TextElement.BackgroundProperty);
                range = null;
                if (null == obj)
                {
                    nCount = 0;
                }
            }

            return nCount;
        }

        /// <summary>
        /// True when the entry's range no longer holds its stored Text. An index outside the active
        /// list gives false.
        /// </summary>
        public bool IsSerialNumberDataDestoried(int idxSerialNumberData)
        {
            bool bIsDestoried = false;

            if (idxSerialNumberData >= 0 && idxSerialNumberData < SerialNumberData.Count)
            {
                TextRange range = new TextRange(SerialNumberData[idxSerialNumberData].TextStart,
                                                SerialNumberData[idxSerialNumberData].TextEnd);
                if (range.Text != SerialNumberData[idxSerialNumberData].Text)
                {
                    bIsDestoried = true;
                }
            }

            return bIsDestoried;
        }

        /// <summary>
        /// Decides whether a selection must be blocked from editing. Missing pointers give true,
        /// and an empty selection gives false. Otherwise it is read-only when it overlaps an entry,
        /// with two exceptions: a selection that is just the final paragraph break at the region
        /// end, and a selection with no background.
        /// </summary>
        public bool IsReadOnly4RTB(TextPointer tpSelectionStart, TextPointer tpSelectionEnd)
        {
            if (null == tpDocumentStart || null == tpSelectionStart || null == tpSelectionEnd)
            {
                return true;
            }

            // These are symbol offsets from the region start, counting element boundaries as well
            // as characters, not plain-text lengths.
            int iStart = tpDocumentStart.GetOffsetToPosition(tpSelectionStart);
            int iEnd = tpDocumentStart.GetOffsetToPosition(tpSelectionEnd);
            if (iStart == iEnd)
            {
                return false;
            }

            int nCount = 0;
            for (int indx = 0; indx < SerialNumberData.Count; indx++)
            {
                if (null == this.SerialNumberData[indx].TextStart || null == this.SerialNumberData[indx].TextEnd)
                {
                    continue;
                }

                int iSDStart = tpDocumentStart.GetOffsetToPosition(this.SerialNumberData[indx].TextStart);
                int iSDEnd = tpDocumentStart.GetOffsetToPosition(this.SerialNumberData[indx].TextEnd);
                // Strict overlap: a selection from 5 to 8 and an entry from 8 to 12 give 5 < 12
                // but 8 <= 8, so they do not overlap and the selection stays editable.
                if (!(iStart >= iSDEnd) && !(iEnd <= iSDStart))
                {
                    nCount += 1;
                }
            }

            bool bIsReadOnly = (nCount > 0);

            TextRange tRange = new TextRange(tpSelectionStart, tpSelectionEnd);
            if ((null != tRange) && (0 == tpDocumentEnd.CompareTo(tpSelectionEnd)) && ("\r\n" == tRange.Text))
            {
                bIsReadOnly = false;
            }

            if (bIsReadOnly)
            {
                TextRange range1 = new TextRange(tpSelectionStart, tpSelectionEnd);
                Object obj = range1.GetPropertyValue(TextElement.BackgroundProperty);
                if (null == obj)
                {
                    bIsReadOnly = false;
                }
            }

            return bIsReadOnly;
        }

        /// <summary>
        /// Returns the active entry at the index, or null when the index is outside the list.
        /// </summary>
        public SerialNumberData GetSerialNumberDataByIndex(int iSerialNumberDataIndex)
        {
            SerialNumberData serialNumberdata = null;

            if (iSerialNumberDataIndex >= 0 && iSerialNumberDataIndex < this.SerialNumberData.Count)
            {
                serialNumberdata = this.SerialNumberData[iSerialNumberDataIndex];
            }

            return serialNumberdata;
        }

        /// <summary>
        /// Re-validates disabled entries after an edit at tpCursor, walking backwards so removals
        /// are safe. An entry whose range still holds its Text is kept unchanged. One whose range
        /// text got shorter or stayed the same length but changed is dropped. A longer range is
        /// either trimmed back to its Text or dropped.
        /// </summary>
        public void DisableSerialNumberDataValidity(TextPointer tpCursor)
        {
            for (int indx = SerialNumberDataDisabled.Count - 1; indx >= 0; indx--)
            {
                TextRange range = new TextRange(SerialNumberDataDisabled[indx].TextStart,
                                                SerialNumberDataDisabled[indx].TextEnd);
                if (SerialNumberDataDisabled[indx].Text != range.Text)
                {
                    if (range.Text.Length < SerialNumberDataDisabled[indx].Text.Length ||
                        range.Text.Length == SerialNumberDataDisabled[indx].Text.Length)
                    {
                        SerialNumberDataDisabled.RemoveAt(indx);
                    }
                    else
                    {
                        TextRange temRg = new TextRange(tpCursor, SerialNumberDataDisabled[indx].TextEnd);
                        if (temRg.Text == SerialNumberDataDisabled[indx].Text)
                        {
                            // This is the symbol distance from the entry start to the cursor, so
                            // moving the start by it lands on the cursor. For example, 10 symbols
                            // from start to end and 7 from cursor to end move the start 3 forward.
                            int nLenth = SerialNumberDataDisabled[indx].TextStart.GetOffsetToPosition(SerialNumberDataDisabled[indx].TextEnd) -
                                         tpCursor.GetOffsetToPosition(SerialNumberDataDisabled[indx].TextEnd);
                            SerialNumberDataDisabled[indx].TextStart = SerialNumberDataDisabled[indx].TextStart.GetPositionAtOffset(nLenth);
                        }
                        else if (SerialNumberDataDisabled[indx].Text == range.Text.Substring(0, SerialNumberDataDisabled[indx].Text.Length))
                        {
                            TextRange temTR = null;
                            // Text is a strict prefix of the longer range here, so at least one
                            // backward step is needed and the loop stops once the range equals
                            // Text.
                            do
                            {
                                SerialNumberDataDisabled[indx].TextEnd = SerialNumberDataDisabled[indx].TextEnd.GetNextInsertionPosition(LogicalDirection.Backward);
                                temTR = new TextRange(SerialNumberDataDisabled[indx].TextStart, SerialNumberDataDisabled[indx].TextEnd);
                            } while (temTR.Text != SerialNumberDataDisabled[indx].Text);
                        }
                        else
                        {
                            SerialNumberDataDisabled.RemoveAt(indx);
                        }

                        temRg = null;
                    }
                }

                range = null;
            }
        }

        /// <summary>
        /// Repaints from scratch. It clears the whole region, then for each entry with both
        /// pointers rewrites the range with its Text when they differ and applies its color.
        /// </summary>
        public void UpdateSerialNumberDataPreview()
        {
            if (null == tpDocumentStart || null == tpDocumentEnd)
            {
                return;
            }

            TextRange range = new TextRange(tpDocumentStart, tpDocumentEnd);
            range.ApplyPropertyValue(TextElement.BackgroundProperty, null);
            range = null;

            for (int indx = 0; indx < SerialNumberData.Count; indx++)
            {
                if (null != SerialNumberData[indx].TextEnd && null != SerialNumberData[indx].TextStart)
                {
                    TextRange textRange = new TextRange(SerialNumberData[indx].TextStart,
                                                        SerialNumberData[indx].TextEnd);
                    if (textRange.Text != SerialNumberData[indx].Text)
                    {
                        // Assigning TextRange.Text replaces the content, so the entry's bounds are
                        // taken back from the range below to cover the new text.
                        textRange.Text = SerialNumberData[indx].Text;
                    }

                    textRange.ApplyPropertyValue(TextElement.BackgroundProperty,
                                                    GetBrushByIndex(SerialNumberData[indx].BgColorIndex));
                    SerialNumberData[indx].TextStart = textRange.Start;
                    SerialNumberData[indx].TextEnd = textRange.End;

                    textRange = null;
                }
            }
        }

        /// <summary>
        /// Like UpdateSerialNumberDataPreview, but it realigns instead of rewriting text: the full
        /// UpdateSerialNumberDataTextByIndex pass with repair runs once for each entry before that
        /// entry is colored. Unlike the other preview method, it does not check the region pointers
        /// for null.
        /// </summary>
        public void UpdateSerialNumberDataPreviewEx(int iPreTextInput_PrevSD, int iPreTextInput_NextSD)
        {
            TextRange range = new TextRange(tpDocumentStart, tpDocumentEnd);
            range.ApplyPropertyValue(TextElement.BackgroundProperty, null);
            range = null;

            for (int indx = 0; indx < SerialNumberData.Count; indx++)
            {
                if (null != SerialNumberData[indx].TextEnd && null != SerialNumberData[indx].TextStart)
                {
                    UpdateSerialNumberDataTextByIndex(iPreTextInput_PrevSD, iPreTextInput_NextSD, true);
                    TextRange textRange = new TextRange(SerialNumberData[indx].TextStart,
                                                        SerialNumberData[indx].TextEnd);
                    textRange.ApplyPropertyValue(TextElement.BackgroundProperty,
                                                 GetBrushByIndex(SerialNumberData[indx].BgColorIndex));
                    textRange = null;
                }
            }
        }

        /// <summary>
        /// Returns the index of the first disabled entry whose snapped start and end both equal the
        /// given span, or -1 if there is none. The result is the index SetSerialNumberData expects
        /// for a revive.
        /// </summary>
        public int GetDisabledSerialNumberDataIndex(TextPointer tpTextStart, TextPointer tpTextEnd)
        {
            int iDisabledIndex = -1;
            for (int indx = 0; indx < SerialNumberDataDisabled.Count; indx++)
            {
                if (0 == tpTextStart.GetInsertionPosition(LogicalDirection.Forward).
                                     CompareTo(SerialNumberDataDisabled[indx].TextStart.
                                     GetInsertionPosition(LogicalDirection.Forward)) &&
                    0 == tpTextEnd.GetInsertionPosition(LogicalDirection.Backward).
                                     CompareTo(SerialNumberDataDisabled[indx].TextEnd.
                                     GetInsertionPosition(LogicalDirection.Backward)))
                {
                    iDisabledIndex = indx;
                    break;
                }
            }

            return iDisabledIndex;
        }

        /// <summary>
        /// Returns the disabled entry at the index, or null when the index is outside the list.
        /// </summary>
        public SerialNumberData GetDisabledSerialNumberDataByIndex(int nDisabledSerialNumberDataIndex)
        {
            SerialNumberData serialData = null;
            if (nDisabledSerialNumberDataIndex >= 0 && nDisabledSerialNumberDataIndex < SerialNumberDataDisabled.Count)
            {
                serialData = SerialNumberDataDisabled[nDisabledSerialNumberDataIndex];
            }

            return serialData;
        }

        /// <summary>
        /// Moves every active entry that overlaps the span into the disabled list and frees its
        /// color. The loop runs backwards, so entries are appended to the disabled list last-first.
        /// The whole region is repainted only if something moved.
        /// </summary>
        public bool DisableSerialNumberData(TextPointer tpTextStart, TextPointer tpTextEnd)
        {
            bool bSuccess = false;

            for (int indx = SerialNumberData.Count - 1; indx >= 0; indx--)
            {
                if (-1 == tpTextStart.GetInsertionPosition(LogicalDirection.Forward).
                                      CompareTo(SerialNumberData[indx].TextEnd.
                                      GetInsertionPosition(LogicalDirection.Forward)) &&
                    1 == tpTextEnd.GetInsertionPosition(LogicalDirection.Backward).
                                      CompareTo(SerialNumberData[indx].TextStart.
                                      GetInsertionPosition(LogicalDirection.Backward)))
                {
                    this.SerialNumberDataDisabled.Add(SerialNumberData[indx]);
                    SetSerialNumberColorStatus(SerialNumberData[indx].BgColorIndex, false);
                    SerialNumberData.RemoveAt(indx);
                    bSuccess = true;
                }
            }

            if (bSuccess)
            {
                UpdateSerialNumberDataPreview();
            }

            return bSuccess;
        }
        #endregion
        
        #region Methods for xml-serialization
        /// <summary>
        /// Prepares for the document pointers going away: it clears the background, stores each
        /// entry's bounds as character counts in StartPos and EndPos, nulls all pointers and marks
        /// the object asleep. LoadSerialNumberDataSettings is the counterpart.
        /// </summary>
        public void SaveSerialNumberDataSettings()
        {
            if (null == this.tpDocumentStart || null == this.tpDocumentEnd)
            {
                return;
            }

            // set background color to null
            TextRange textRange = new TextRange(this.tpDocumentStart, this.tpDocumentEnd);
            textRange.ApplyPropertyValue(TextElement.BackgroundProperty, null);

            // The same conversion is applied to active and disabled entries, and it reuses the
            // captured textRange variable for each measurement.
            Action<SerialNumberData> ConvertPostion = serialData =>
            {
                textRange = new TextRange(this.tpDocumentStart, serialData.TextStart);
                // StartPos is the length of the plain text from the document start to the range
                // start, plus 2. That text counts each paragraph break as "\r\n", two characters.
                // For example, 5 characters before the range give StartPos 7.
                // LoadSerialNumberDataSettings finds the position that this character count
                // means, whatever paragraphs and runs lie before it.
                serialData.StartPos = 2 + textRange.Text.Length;
                textRange = new TextRange(this.tpDocumentStart, serialData.TextEnd);
                serialData.EndPos = 2 + textRange.Text.Length;
                serialData.TextStart = null;
                serialData.TextEnd = null;
            };

            SerialNumberData.ForEach(ConvertPostion);
            SerialNumberDataDisabled.ForEach(ConvertPostion);

            this.tpDocumentStart = null;
            this.tpDocumentEnd = null;
            this.IsSleeping = true;
        }

        /// <summary>
        /// Counterpart of SaveSerialNumberDataSettings: it wakes the object with new region bounds
        /// and turns each stored count back into a pointer.
        /// </summary>
        public void LoadSerialNumberDataSettings(TextPointer tpDocStart, TextPointer tpDocEnd)
        {
            this.IsSleeping = false;
            this.tpDocumentStart = tpDocStart;
            this.tpDocumentEnd = tpDocEnd;

            // A stored position is 2 plus the characters before it, a line break counting 2: the
            // text is walked until that many characters lie before the pointer. A position past
            // the text gives null.
            Func<int, TextPointer> GetPositionAtTextOffset = nPos =>
            {
                // The search starts at the first insertion position at or after the region start
                // and stops as soon as the text before the pointer reaches nPos - 2 characters.
                TextPointer tpPosition = this.tpDocumentStart.GetInsertionPosition(LogicalDirection.Forward);
                while (null != tpPosition && new TextRange(this.tpDocumentStart, tpPosition).Text.Length < nPos - 2)
                {
                    tpPosition = tpPosition.GetNextInsertionPosition(LogicalDirection.Forward);
                }
                return tpPosition;
            };

            for (int indx = 0; indx < this.SerialNumberData.Count; indx++)
            {
                // UpdateSerialNumberDataPreview skips entries with a null pointer.
                this.SerialNumberData[indx].TextStart = GetPositionAtTextOffset(this.SerialNumberData[indx].StartPos);
                this.SerialNumberData[indx].TextEnd = GetPositionAtTextOffset(this.SerialNumberData[indx].EndPos);
                // -1 marks the counts as consumed once the pointers are live again.
                this.SerialNumberData[indx].StartPos = -1;
                this.SerialNumberData[indx].EndPos = -1;
            }

            for (int indx = 0; indx < this.SerialNumberDataDisabled.Count; indx++)
            {
                this.SerialNumberDataDisabled[indx].TextStart = GetPositionAtTextOffset(this.SerialNumberDataDisabled[indx].StartPos);
                this.SerialNumberDataDisabled[indx].TextEnd = GetPositionAtTextOffset(this.SerialNumberDataDisabled[indx].EndPos);
                this.SerialNumberDataDisabled[indx].StartPos = -1;
                this.SerialNumberDataDisabled[indx].EndPos = -1;
            }

            // The repaint also rewrites any entry whose restored range does not hold its Text.
            UpdateSerialNumberDataPreview();
        }
        #endregion

        /// <summary>
        /// Returns the lowest color index not yet in use, or -1 when every flag is set.
        /// </summary>
        public int GetNextSerialNumberColorIndex()
        {
            int iIndex = -1;

            for (int indx = 0; indx < SerialNumberColorStatus.Length; indx++)
            {
                if (!SerialNumberColorStatus[indx])
                {
                    iIndex = indx;
                    break;
                }
            }

            return iIndex;
        }

        /// <summary>
        /// Marks a color index as taken (true) or free (false); an index outside the array is
        /// ignored.
        /// </summary>
        public void SetSerialNumberColorStatus(int iSerialNumberColorIndex, bool bStatus)
        {
            if (iSerialNumberColorIndex >= 0 && iSerialNumberColorIndex < SerialNumberColorStatus.Length)
            {
                SerialNumberColorStatus[iSerialNumberColorIndex] = bStatus;
            }
        }

        /// <summary>
        /// True only for an index inside the array whose color is free.
        /// </summary>
        public bool IsSerialNumberColorUsable(int iSerialNumberColorIndex)
        {
            bool bIsOK = false;

            if (iSerialNumberColorIndex >= 0 && iSerialNumberColorIndex < SerialNumberColorStatus.Length)
            {
                if (false == SerialNumberColorStatus[iSerialNumberColorIndex])
                {
                    bIsOK = true;
                }
                else
                {
                    bIsOK = false;
                }
            }
            else
            {
                bIsOK = false;
            }

            return bIsOK;
        }

        /// <summary>
        /// Reports through the ref arguments the first active entry touching the character just
        /// before tpStart (previous) and the first one touching the character just after tpEnd
        /// (next), or -1 for either. Entry bounds are widened outward to insertion positions first.
        /// Both values can name the same entry when the span is inside it, and the loop stops once
        /// both are found.
        /// </summary>
        public void IsAtBoundaryOfSerialNumberData(TextPointer tpStart, TextPointer tpEnd,
                                                   ref int iPreviousSerialNumberDataIndex,
                                                   ref int iNextSerialNumberDataIndex)
        {
            iPreviousSerialNumberDataIndex = -1;
            iNextSerialNumberDataIndex = -1;

            TextPointer tpInsertionStart = tpStart.GetNextInsertionPosition(LogicalDirection.Backward);
            if (null == tpInsertionStart)
            {
                tpInsertionStart = tpStart;
            }
            TextPointer tpInsertionEnd = tpEnd.GetNextInsertionPosition(LogicalDirection.Forward);
            if (null == tpInsertionEnd)
            {
                tpInsertionEnd = tpEnd;
            }

            for (int indx = 0; indx < SerialNumberData.Count; indx++)
            {
                if (null == SerialNumberData[indx].TextStart || null == SerialNumberData[indx].TextEnd)
                {
                    continue;
                }

                TextPointer tpCurrentSerialNumberDataStart =
                    SerialNumberData[indx].TextStart.GetInsertionPosition(LogicalDirection.Backward);
                if (null == tpCurrentSerialNumberDataStart)
                {
                    tpCurrentSerialNumberDataStart = SerialNumberData[indx].TextStart;
                }
                TextPointer tpCurrentSerialNumberDataEnd =
                    SerialNumberData[indx].TextEnd.GetInsertionPosition(LogicalDirection.Forward);
                if (null == tpCurrentSerialNumberDataEnd)
                {
                    tpCurrentSerialNumberDataEnd = SerialNumberData[indx].TextEnd;
                }

                // For an entry covering positions p0 to p3 and a caret at p3, the start extended
                // back is p2: p2 < p3 and p3 > p0, so this entry is previous. For next, p3 < p3
                // fails, so it is not next.
                if (iPreviousSerialNumberDataIndex < 0 &&
                     -1 == tpInsertionStart.GetInsertionPosition(LogicalDirection.Forward).
                                            CompareTo(tpCurrentSerialNumberDataEnd) &&
                     1 == tpStart.GetInsertionPosition(LogicalDirection.Backward).
                                            CompareTo(tpCurrentSerialNumberDataStart))
                {
                    iPreviousSerialNumberDataIndex = indx;
                }

                if (iNextSerialNumberDataIndex < 0 &&
                     -1 == tpEnd.GetInsertionPosition(LogicalDirection.Forward).
                                         CompareTo(tpCurrentSerialNumberDataEnd) &&
                     1 == tpInsertionEnd.GetInsertionPosition(LogicalDirection.Backward).
                                         CompareTo(tpCurrentSerialNumberDataStart))
                {
                    iNextSerialNumberDataIndex = indx;
                }

                if (iPreviousSerialNumberDataIndex >= 0 && iNextSerialNumberDataIndex >= 0)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the index of the first active entry whose snapped start and end equal the
        /// selection's, or -1 if there is none.
        /// </summary>
        public int IsExactlySelected(TextPointer tpTextStart, TextPointer tpTextEnd)
        {
            int iIsSelected = -1;
            for (int indx = 0; indx < SerialNumberData.Count; indx++)
            {
                if (tpTextStart.GetInsertionPosition(LogicalDirection.Forward).
                                      CompareTo(this.SerialNumberData[indx].TextStart.
                                      GetInsertionPosition(LogicalDirection.Forward)) == 0 &&
                    tpTextEnd.GetInsertionPosition(LogicalDirection.Backward).
                                      CompareTo(this.SerialNumberData[indx].TextEnd.
                                      GetInsertionPosition(LogicalDirection.Backward)) == 0)
                { 
                    iIsSelected = indx;
                    break;
                }
            }

            return iIsSelected;
        }

        /// <summary>
        /// Builds an opaque brush from the configured color at the index by prefixing "#FF" before
        /// parsing, and creates a new brush on each call. The index must be valid for the
        /// configured color list.
        /// </summary>
        private static Brush GetBrushByIndex(int index)
        {
            String strBrush = "#FF" + ConfigInfoMgr.ConfigInfoData.SerialNumberColor[index];
            Color newColor = (Color)ColorConverter.ConvertFromString(strBrush);
            return new SolidColorBrush(newColor);
        }
    }
}
