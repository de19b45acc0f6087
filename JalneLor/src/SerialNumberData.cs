/*
 * Holds one serial-number region of a rich text document: its bounds, radix, start and end text,
 * step size and copy count. The constructor also copies the text between the two pointers.
 */
using System;
using System.Windows.Documents;

namespace JalneLor
{
    public class SerialNumberData
    {
        public int BgColorIndex = -1;
        public TextPointer TextStart;
        public TextPointer TextEnd;
        /// <summary>
        /// The constructor does not set these, so they stay -1 unless assigned later.
        /// </summary>
        public int StartPos = -1;
        public int EndPos = -1;
        public Radix Radix = Radix.Invalid;
        public String StartText = String.Empty;
        public String EndText = String.Empty;
        public int StepSize = 1;
        public int CopyCount = 1;
        public String Text = String.Empty;

        public SerialNumberData(int bgColorIndex, TextPointer tpTextStart, TextPointer tpTextEnd,
            Radix radix, string strStartText, String strEndText, int nStepSize, int nCopyCount)
        {
            BgColorIndex = bgColorIndex;
            TextStart = tpTextStart;
            TextEnd = tpTextEnd;
            Radix = radix;
            StartText = strStartText;
            EndText = strEndText;
            StepSize = nStepSize;
            CopyCount = nCopyCount;

            // Text is a snapshot taken at construction, so later edits in the range do not update
            // it.
            TextRange tr = new TextRange(TextStart, TextEnd);
            Text = tr.Text;
        }
    }
}
