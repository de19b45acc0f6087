/*
 * Wraps one bpaccable.Document label object and exposes its file, cable-attribute, text, export
 * and printing operations as methods that return a sentinel instead of throwing. The sentinels are
 * false, -1, null or an Invalid enum member. Most methods first check that Initial has created the
 * document, then forward a single library call inside a try block whose catch discards the
 * exception. Cable attributes are read through GetCableAttribute, where a null result means the
 * attribute is not set, and 0/1 integers are mapped to bool both ways. The shared state is the
 * document, a cached cable type that Initial and Open clear, and the path Save writes to, which
 * Open and SaveAs set. For die-cut-flag cable types the library's second object is hidden:
 * GetObjectList drops it and the text accessors shift indexes above zero by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace bPACEx4DORRAVEL
{
    /// <summary>
    /// Holds one label document at a time; most public calls report failure only through their
    /// return value, so callers must check it rather than catch exceptions.
    /// </summary>
    internal class bPACBase
    {
        /// <summary>
        /// Null until Initial succeeds; each method that checks it returns its failure value while
        /// it is null, and the two use-printer-font methods that skip the check reach the same
        /// value through a caught null dereference.
        /// </summary>
        private bpaccable.Document document = null;

        /// <summary>
        /// True once cableType holds a value read or written through this wrapper; Initial and Open
        /// clear it because a new or reopened document may carry a different cable type.
        /// </summary>
        private bool cableTypeCached = false;
        /// <summary>
        /// Last cable type stored by GetCableType or SetCableType; only used while cableTypeCached
        /// is true.
        /// </summary>
        private bpaccable.CableType cableType;

        /// <summary>
        /// Target path for Save; null until a non-template Open or a locking SaveAs sets it, and
        /// opening a template clears it again.
        /// </summary>
        private string pathLBX4SaveAs = null;

        public bPACBase()
        {
        }

        /// <summary>
        /// Creates the document and clears the cable-type cache; returns false only when
        /// construction throws. Call this before anything else, since every method that checks the
        /// document returns its failure value until it has run. The save target is not reset here.
        /// </summary>
        public bool Initial()
        {
            bool ret = false;

            try
            {
                cableTypeCached = false;

                document = new bpaccable.Document();

                if (document != null)
                {
                    ret = true;
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Forwards the flag to the library and returns its result; false when Initial has not run
        /// or the call throws.
        /// </summary>
        public bool EnableGoogleAnalytics(bool enableGoogleAnalytics)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.EnableGoogleAnalytics(enableGoogleAnalytics);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Forwards withDB unchanged and returns the library's result, with false for a missing
        /// document or an exception.
        /// </summary>
        public bool TrackTransfer(bool withDB)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.TrackTransfer(withDB);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Passes all four values through unchanged; no argument is checked locally.
        /// </summary>
        public bool TrackEvent(string category, string action, string label, int value)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.TrackEvent(category, action, label, value);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Checks a file without touching the wrapped document. It opens the path in a separate,
        /// short-lived Document, reads the cable-type attribute and closes it again, so neither the
        /// current document nor the save target changes, and Initial is not needed. The result is
        /// true only when the file opens and the attribute is non-null.
        /// </summary>
        public bool IsLBXFileValid(string pathLBXFile)
        {
            bool ret = false;

            bpaccable.Document docOpenLBX = null;

            try
            {
                docOpenLBX = new bpaccable.Document();

                if (docOpenLBX != null)
                {
                    if (docOpenLBX.Open(pathLBXFile))
                    {
                        docOpenLBX.Objects[0].Text = docOpenLBX.Objects[0].Text;
                        // Read while the temporary document is still open; the null test comes
                        // after Close so the document is released on both outcomes.
                        object cableType = docOpenLBX.GetCableAttribute(bpaccable.CableAttribute.bcaCableType);

                        docOpenLBX.Close();

                        if (cableType != null)
                        {
                            ret = true;
                        }
                    }

                    docOpenLBX = null;
                }
            }
            catch (Exception ex)
            {
                // An exception after construction still closes the temporary document before false
                // is returned.
                if (docOpenLBX != null)
                {
                    docOpenLBX.Close();
                    docOpenLBX = null;
                }
            }

            return ret;
        }

        /// <summary>
        /// Opens a file into the wrapped document and returns the library's result. On success a
        /// non-template file becomes the Save target and a template clears it; a failed open leaves
        /// the previous target in place.
        /// </summary>
        public bool Open(string pathLBXFile, bool isTemplate)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                // Cleared before the attempt, so even a failed open forces the next GetCableType
                // to read from the library.
                cableTypeCached = false;

                ret = document.Open(pathLBXFile);

                if (ret && !isTemplate)
                {
                    pathLBX4SaveAs = pathLBXFile;
                }
                else if (ret)
                {
                    pathLBX4SaveAs = null;	// The earlier file is no save target for the template.
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Closes the library document but keeps this wrapper's document reference and save target,
        /// so later calls still reach the library object.
        /// </summary>
        public bool Close()
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.Close();
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Chooses the save call from pathLBX4SaveAs: with no target, or when the target file still
        /// exists, it uses the library's plain Save. Only a target whose file is missing leads to
        /// SaveAs. Example: open a non-template file, delete it on disk, then call Save; the target
        /// is set but absent, so the document is written back to that same path.
        /// </summary>
        public bool Save()
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                if (string.IsNullOrEmpty(pathLBX4SaveAs))
                {
                    ret = document.Save();
                }
                else if (System.IO.File.Exists(pathLBX4SaveAs))
                {
                    ret = document.Save();
                }
                else
                {
                    // Recreates the missing file in the opened format; the third argument true
                    // locks it, the same flag SaveAs uses to record a path as the target.
                    ret = document.SaveAs(bpaccable.ExportType.bexOpened, pathLBX4SaveAs, true);
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Writes the document to a new path in the opened format. Only when the write succeeds and
        /// lockNewFile is true does that path become the Save target; an unlocked copy leaves Save
        /// aimed at the previous target.
        /// </summary>
        public bool SaveAs(string pathLBXFile, bool lockNewFile)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.SaveAs(bpaccable.ExportType.bexOpened, pathLBXFile, lockNewFile);

                if (ret)
                {
                    if (lockNewFile)
                    {
                        pathLBX4SaveAs = pathLBXFile;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Reports the cable type through the ref parameter. A cached value is copied in first and
        /// makes the result true. The library attribute is then read and, when non-null, overrides
        /// both the output and the result. Whatever cableType holds at the end is stored as the new
        /// cache. Example: IsCableTypeDiecut passes bctGeneral, so a document whose attribute reads
        /// null is cached as bctGeneral.
        /// </summary>
        public bool GetCableType(ref bpaccable.CableType cableType)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                if (cableTypeCached)
                {
                    cableType = this.cableType;

                    ret = true;
                }

                //If the label is created with the default label cable type, the value is NULL.
                dynamic objCableType = document.GetCableAttribute(bpaccable.CableAttribute.bcaCableType);

                if (objCableType != null)
                {
                    cableType = (bpaccable.CableType)objCableType;

                    ret = true;
                }

                cableTypeCached = true;
                this.cableType = cableType;
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// True only for bctDieCutFlag; a failed type read counts as not die-cut, which leaves the
        /// object list and the text indexes unshifted.
        /// </summary>
        private bool IsCableTypeDiecut()
        {
            bpaccable.CableType cableType = bpaccable.CableType.bctGeneral;

            if (GetCableType(ref cableType))
            {
                return cableType == bpaccable.CableType.bctDieCutFlag;
            }

            return false;
        }

        /// <summary>
        /// Writes the attribute and then records the type in the cache; the cache is updated
        /// whatever the library returns, but not when the call throws.
        /// </summary>
        public bool SetCableType(bpaccable.CableType cableType)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.SetCableAttribute(bpaccable.CableAttribute.bcaCableType, cableType);

                cableTypeCached = true;
                this.cableType = cableType;
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Exports a bitmap whose pixel size follows from exportHeight; an empty path, a missing
        /// document or a height outside the Constant bounds returns false before the library is
        /// called.
        /// </summary>
        public bool ExportDocument2Bmp(string pathExportFile, double exportHeight)
        {
            if (document == null || string.IsNullOrEmpty(pathExportFile) || exportHeight < Constant.MIN_EXPORT_FILE_HEIGHT || exportHeight > Constant.MAX_EXPORT_FILE_HEIGHT)
            {
                return false;
            }

            bool ret = false;

            try
            {
                // The third argument is the resolution in dots per inch at which the label's width
                // (in twips, 1440 an inch) is exportHeight pixels, truncated toward zero. Example:
                // height 100 and width 720 give 100 * 1440 / 720 = 200.
                ret = document.Export(bpaccable.ExportType.bexBmp, pathExportFile, (int)(exportHeight * Constant.DPI_PER_INCH / document.Width));
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Exports to PAF with 0 in the slot the bitmap export uses for resolution; only the path
        /// is checked locally.
        /// </summary>
        public bool ExportDocument2PAF(string pathPAF)
        {
            if (document == null || string.IsNullOrEmpty(pathPAF))
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.Export(bpaccable.ExportType.bexPAF, pathPAF, 0);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// A null attribute or a failed read gives InvalidTextOrientation. The stored integer is
        /// cast to the enum without a range check, so an unknown library value becomes an undefined
        /// TextOrientation value rather than the invalid one.
        /// </summary>
        public TextOrientation GetOrientation()
        {
            if (document == null)
            {
                return TextOrientation.InvalidTextOrientation;
            }

            TextOrientation ret = TextOrientation.InvalidTextOrientation;

            try
            {
                dynamic obj = document.GetCableAttribute(bpaccable.CableAttribute.bcaTextOrientation);

                if (obj != null)
                {
                    ret = (TextOrientation)(int)obj;
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// InvalidTextOrientation is refused here, so it is never written to the document; other
        /// values go to the library as their integer.
        /// </summary>
        public bool SetOrientation(TextOrientation orientation)
        {
            if (document == null || TextOrientation.InvalidTextOrientation == orientation)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.SetCableAttribute(bpaccable.CableAttribute.bcaTextOrientation, (int)orientation);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Only an attribute value of exactly 1 counts as true; null, 0, any other integer or a
        /// failed read all give false. The other bool getters in this class follow the same rule.
        /// </summary>
        public bool GetTextAutoLength()
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                dynamic obj = document.GetCableAttribute(bpaccable.CableAttribute.bcaTextAutoLength);

                if (obj != null)
                {
                    if (1 == (int)obj)
                    {
                        ret = true;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Stored as 1 or 0, the form the matching getter tests for.
        /// </summary>
        public bool SetTextAutoLength(bool textAutoLength)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.SetCableAttribute(bpaccable.CableAttribute.bcaTextAutoLength, textAutoLength ? 1 : 0);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Unlike most methods this has no try block, so an exception from the property reaches the
        /// caller; -1 only signals a missing document.
        /// </summary>
        public int GetMarginLeft()
        {
            if (document == null)
            {
                return -1;
            }

            return document.MarginLeft;
        }

        /// <summary>
        /// Same shape as GetMarginLeft: no try block, and -1 only when there is no document.
        /// </summary>
        public int GetMarginRight()
        {
            if (document == null)
            {
                return -1;
            }

            return document.MarginRight;
        }

        /// <summary>
        /// Counts objects as GetObjectList sees them, so a die-cut document reports one fewer than
        /// the library holds. If GetObjectList returns null, reading Count throws and the catch
        /// yields -1.
        /// </summary>
        public int GetTextObjectCount()
        {
            if (document == null)
            {
                return -1;
            }

            int ret = -1;

            try
            {
                ret = GetObjectList().Count;
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// i indexes the filtered list from GetObjectList, not the library's own collection; an
        /// out-of-range index throws inside the try and gives null.
        /// </summary>
        public string GetTextObjectNameByIndex(int i)
        {
            if (document == null)
            {
                return null;
            }

            string ret = null;

            try
            {
                ret = GetObjectList()[i].Name;
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Maps the caller's index onto the library's. For die-cut documents every index above 0
        /// moves up one to skip the hidden second object. Example: i = 0 reads library text 0, i =
        /// 1 reads 2 and i = 2 reads 3. The text arrives through the ref argument; ret stays null
        /// if the call throws.
        /// </summary>
        public string GetTextObjectContentByIndex(int i)
        {
            if (document == null)
            {
                return null;
            }

            string ret = null;

            try
            {
                if (IsCableTypeDiecut() && i > 0)
                {
                    i++;
                }

                document.GetCableText(i, ref ret);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Uses the same index shift as GetTextObjectContentByIndex, so a read and a write with one
        /// index reach the same library object. A null text is ignored, and nothing tells the
        /// caller whether the write succeeded.
        /// </summary>
        public void SetTextObjectContentByIndex(int i, string text)
        {
            if (document == null || text == null)
            {
                return;
            }

            try
            {
                if (IsCableTypeDiecut() && i > 0)
                {
                    i++;
                }

                document.SetCableText(i, text);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns the library's length value unchanged, in its own units; -1 for a missing
        /// document or a throwing read.
        /// </summary>
        public int GetLabelLength()
        {
            if (document == null)
            {
                return -1;
            }

            int ret = -1;

            try
            {
                ret = document.Length;
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// The same Width property is the divisor in ExportDocument2Bmp's resolution formula.
        /// </summary>
        public int GetLabelWidth()
        {
            if (document == null)
            {
                return -1;
            }

            int ret = -1;

            try
            {
                ret = document.Width;
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Copies the library's Objects collection into a new list, keeping only elements that are
        /// bpaccable.Object. For die-cut documents the element at index 1 is removed, the same
        /// object the text accessors skip. The list is a separate copy, so removing from it leaves
        /// the document unchanged. Returns null when there is no document or the copy throws.
        /// </summary>
        public IList<bpaccable.Object> GetObjectList()
        {
            if (document == null)
            {
                return null;
            }

            IList<bpaccable.Object> list = null;

            try
            {
                list = document.Objects.OfType<bpaccable.Object>().ToList();

                if (IsCableTypeDiecut())
                {
                    list.RemoveAt(1);
                }
            }
            catch (Exception ex)
            {
            }

            return list;
        }

        /// <summary>
        /// Lists printers through a new bpaccable.Printer instead of the document's printer, so the
        /// result does not depend on which printer the document uses; the document check only gates
        /// the call.
        /// </summary>
        public object[] GetInstalledPtPrinters()
        {
            if (document == null)
            {
                return null;
            }

            object[] listInstalledPtPrinters = null;

            try
            {
                bpaccable.Printer printer = new bpaccable.Printer();

                if (printer == null)
                {
                    return null;
                }

                listInstalledPtPrinters = printer.GetInstalledPtPrinters();
            }
            catch (Exception ex)
            {
            }

            return listInstalledPtPrinters;
        }

        /// <summary>
        /// The name must match an entry exactly: Contains compares each element by object equality,
        /// which for strings is ordinal and case-sensitive. A null or empty list gives false.
        /// </summary>
        public bool IsPrinterExistAndSupported(string printerName)
        {
            if (document == null || string.IsNullOrEmpty(printerName))
            {
                return false;
            }

            bool ret = false;

            try
            {
                object[] listInstalledPtPrinters = GetInstalledPtPrinters();

                if (listInstalledPtPrinters != null && listInstalledPtPrinters.Length > 0)
                {
                    ret = listInstalledPtPrinters.Contains(printerName);
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// The ID comes from document.Printer; -1 for a missing document or an exception.
        /// </summary>
        public int GetCurrentPrinterID()
        {
            if (document == null)
            {
                return -1;
            }

            int ret = -1;

            try
            {
                ret = document.Printer.GetPrinterID();
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// The name is read from the document itself, while the ID and port name come from
        /// document.Printer.
        /// </summary>
        public string GetCurrentPrinterName()
        {
            if (document == null)
            {
                return null;
            }

            string ret = null;

            try
            {
                ret = document.GetPrinterName();
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Returns the library's answer for the document's printer; false when there is no document
        /// or the query throws.
        /// </summary>
        public bool IsTransferSupportedOnCurrentPrinter()
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.Printer.IsTransferSupported();
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Selects the printer by writing its name as the bcaPrinter cable attribute; null or empty
        /// names are refused before the library is called.
        /// </summary>
        public bool SetPrinter(string printer)
        {
            if (document == null || string.IsNullOrEmpty(printer))
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.SetCableAttribute(bpaccable.CableAttribute.bcaPrinter, printer);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Asks about the printer named in the argument, which need not be the document's current
        /// printer.
        /// </summary>
        public bool IsCurrentPrinterOnline(string printerName)
        {
            if (document == null || string.IsNullOrEmpty(printerName))
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.Printer.IsPrinterOnline(printerName);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        public string GetCurrentPrinterPortName()
        {
            if (document == null)
            {
                return null;
            }

            string ret = null;

            try
            {
                ret = document.Printer.PortName;
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Reads GetPrintOption from the document's printer; true only says cutOption was written,
        /// and on an exception cutOption keeps the caller's value.
        /// </summary>
        public bool GetPrinterCutOption(ref bpaccable.PrintOptionConstants cutOption)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                cutOption = document.Printer.GetPrintOption();

                ret = true;
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Same shape as GetPrinterCutOption but reads GetCurrentPrintOption instead.
        /// </summary>
        public bool GetSelectedCutOptionFromCurPrinterDriver(ref bpaccable.PrintOptionConstants cutOption)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                cutOption = document.Printer.GetCurrentPrintOption();

                ret = true;
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Returns the printer's value unchanged; -1 for a missing document or an exception.
        /// </summary>
        public int GetPrinterMaxPage()
        {
            if (document == null)
            {
                return -1;
            }

            int ret = -1;

            try
            {
                ret = document.Printer.GetPrinterMaxPage();
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// bpoDefault is replaced by bpoCutAtEnd before the job starts, so the library never
        /// receives the default option through this method. The first argument is always an empty
        /// string, and the other values pass through unchanged.
        /// </summary>
        public bool StartPrint(bpaccable.PrintOptionConstants cutOption, bpaccable.DataSource dataType, int pagePrintOut, int pageTimes)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                if (cutOption == bpaccable.PrintOptionConstants.bpoDefault)
                {
                    cutOption = bpaccable.PrintOptionConstants.bpoCutAtEnd;
                }

                ret = document.StartPrint("", cutOption, dataType, pagePrintOut, pageTimes);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Prints copyCount copies with bpoDefault as the option; copyCount is not range-checked
        /// here.
        /// </summary>
        public bool PrintOut(int copyCount)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.PrintOut(copyCount, bpaccable.PrintOptionConstants.bpoDefault);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Returns the library's result for ending the job; false for a missing document or an
        /// exception.
        /// </summary>
        public bool EndPrint()
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.EndPrint();
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Prefers the media name stored as a cable attribute and falls back to the document's
        /// GetMediaName only when the attribute is null. A non-string attribute throws on the cast
        /// and gives null.
        /// </summary>
        public string GetCurrentMediaName()
        {
            if (document == null)
            {
                return null;
            }

            string ret = null;

            try
            {
                dynamic obj = document.GetCableAttribute(bpaccable.CableAttribute.bcaMediaName);

                if (obj == null)
                {
                    ret = document.GetMediaName();
                }
                else
                {
                    ret = (string)obj;
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Same fallback as GetCurrentMediaName: the bcaMediaId attribute first, then GetMediaId
        /// when it is null; a failed cast gives -1.
        /// </summary>
        public int GetCurrentMediaId()
        {
            if (document == null)
            {
                return -1;
            }

            int ret = -1;

            try
            {
                dynamic obj = document.GetCableAttribute(bpaccable.CableAttribute.bcaMediaId);

                if (obj == null)
                {
                    ret = document.GetMediaId();
                }
                else
                {
                    ret = (int)obj;
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Writes the ID as the bcaMediaId attribute without a local range check, so
        /// GetCurrentMediaId returns it afterwards instead of the fallback.
        /// </summary>
        public bool SetCurrentMediaId(int mediaId)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.SetCableAttribute(bpaccable.CableAttribute.bcaMediaId, mediaId);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Reads the media name from the printer, not from the document's attribute, so it can
        /// differ from GetCurrentMediaName.
        /// </summary>
        public string GetCurrentMediaNameInPrinter()
        {
            if (document == null)
            {
                return null;
            }

            string ret = null;

            try
            {
                ret = document.Printer.GetMediaName();
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Passes the unit as its integer. A null or empty result becomes null rather than an empty
        /// list, so callers only need a null check. The List constructor enumerates Cast inside the
        /// try, so a non-string element also ends in null.
        /// </summary>
        public List<string> GetSupportedMediaNamesByUnit(UnitType unitType)
        {
            if (document == null)
            {
                return null;
            }

            try
            {
                object[] result = document.Printer.GetSupportedMediaNamesByUnit((int)unitType);

                if (result == null || result.Length <= 0)
                {
                    return null;
                }

                //object[] to List<string>
                return new List<string>(result.Cast<string>());
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Same conversion as GetSupportedMediaNamesByUnit, with elements that are not boxed ints
        /// making the cast throw and the method return null.
        /// </summary>
        public List<int> GetSupportedMediaIds()
        {
            if (document == null)
            {
                return null;
            }

            try
            {
                object[] result = document.Printer.GetSupportedMediaIds();

                if (result == null || result.Length <= 0)
                {
                    return null;
                }

                //object[] to List<int>
                return new List<int>(result.Cast<int>());
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// A null attribute or a failed cast leaves -1.
        /// </summary>
        public int GetBlockSize()
        {
            if (document == null)
            {
                return -1;
            }

            int ret = -1;

            try
            {
                dynamic obj = document.GetCableAttribute(bpaccable.CableAttribute.bcaBlockSize);

                if (obj != null)
                {
                    ret = (int)obj;
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Values outside Constant.MIN_BLOCK_SIZE..MAX_BLOCK_SIZE, bounds included as valid, return
        /// false before the library is called.
        /// </summary>
        public bool SetBlockSize(int blockSize)
        {
            if (document == null || blockSize < Constant.MIN_BLOCK_SIZE || blockSize > Constant.MAX_BLOCK_SIZE)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.SetCableAttribute(bpaccable.CableAttribute.bcaBlockSize, blockSize);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// A null attribute means no font name is set and gives null, as does a failed read.
        /// </summary>
        public string GetFontFamily()
        {
            if (document == null)
            {
                return null;
            }

            string ret = null;

            try
            {
                dynamic obj = document.GetCableAttribute(bpaccable.CableAttribute.bcaFontName);

                if (obj != null)
                {
                    ret = (string)obj;
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Null or empty names are refused locally; any other string goes to the library unchecked.
        /// </summary>
        public bool SetFontFamily(string font)
        {
            if (document == null || string.IsNullOrEmpty(font))
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.SetCableAttribute(bpaccable.CableAttribute.bcaFontName, font);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// LCID passes through unchanged; a result that is not an object[] makes the cast throw and
        /// the method return null.
        /// </summary>
        public object[] GetPrinterFontFamilyList(uint LCID)
        {
            if (document == null)
            {
                return null;
            }

            object[] ret = null;

            try
            {
                ret = (object[])document.Printer.GetPrinterFontList(LCID);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Same null-to-minus-one rule as GetBlockSize.
        /// </summary>
        public int GetFontSize()
        {
            if (document == null)
            {
                return -1;
            }

            int ret = -1;

            try
            {
                dynamic obj = document.GetCableAttribute(bpaccable.CableAttribute.bcaFontSize);

                if (obj != null)
                {
                    ret = (int)obj;
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Sizes outside the Constant font bounds, inclusive, return false without calling the
        /// library.
        /// </summary>
        public bool SetFontSize(int fontSize)
        {
            if (document == null || fontSize < Constant.MIN_FONT_SIZE || fontSize > Constant.MAX_FONT_SIZE)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.SetCableAttribute(bpaccable.CableAttribute.bcaFontSize, fontSize);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// No document check: with no document the call throws inside the try, so the result is -1;
        /// a null attribute also throws on the int cast and gives -1.
        /// </summary>
        public int GetUsePrinterFontFamily()
        {
            int ret = -1;

            try
            {
                ret = (int)document.GetCableAttribute(bpaccable.CableAttribute.bcaUsePrinterFont);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Also skips the document check; a missing document throws inside the try and yields
        /// false. The integer is written without mapping or range check.
        /// </summary>
        public bool SetUsePrinterFontFamily(int usePrinterFont)
        {
            bool ret = false;

            try
            {
                ret = document.SetCableAttribute(bpaccable.CableAttribute.bcaUsePrinterFont, usePrinterFont);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Bold is true only for an attribute value of exactly 1.
        /// </summary>
        public bool GetFontBold()
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                dynamic obj = document.GetCableAttribute(bpaccable.CableAttribute.bcaFontBold);

                if (obj != null)
                {
                    if (1 == (int)obj)
                    {
                        ret = true;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Written as 1 or 0 to match GetFontBold.
        /// </summary>
        public bool SetFontBold(bool bold)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.SetCableAttribute(bpaccable.CableAttribute.bcaFontBold, bold ? 1 : 0);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Reads bcaFontItalics with the same exact-1 rule.
        /// </summary>
        public bool GetFontItalic()
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                dynamic obj = document.GetCableAttribute(bpaccable.CableAttribute.bcaFontItalics);

                if (obj != null)
                {
                    if (1 == (int)obj)
                    {
                        ret = true;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Written as 1 or 0 to bcaFontItalics.
        /// </summary>
        public bool SetFontItalic(bool italic)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.SetCableAttribute(bpaccable.CableAttribute.bcaFontItalics, italic ? 1 : 0);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Reads bcaFontUnderline69, an attribute separate from bcaFontUnderline, with the same
        /// exact-1 rule.
        /// </summary>
        public bool GetFontUnderline69()
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                dynamic obj = document.GetCableAttribute(bpaccable.CableAttribute.bcaFontUnderline69);

                if (obj != null)
                {
                    if (1 == (int)obj)
                    {
                        ret = true;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Written as 1 or 0; the plain underline attribute is not touched.
        /// </summary>
        public bool SetFontUnderline69(bool underline69)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.SetCableAttribute(bpaccable.CableAttribute.bcaFontUnderline69, underline69 ? 1 : 0);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Reads bcaFontUnderline only; the 69 variant is independent.
        /// </summary>
        public bool GetFontUnderline()
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                dynamic obj = document.GetCableAttribute(bpaccable.CableAttribute.bcaFontUnderline);

                if (obj != null)
                {
                    if (1 == (int)obj)
                    {
                        ret = true;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Written as 1 or 0 to bcaFontUnderline.
        /// </summary>
        public bool SetFontUnderline(bool underline)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.SetCableAttribute(bpaccable.CableAttribute.bcaFontUnderline, underline ? 1 : 0);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// The attribute value is cast straight to WrapUOM, so an unknown integer becomes an
        /// undefined member rather than InvalidWrapUOM.
        /// </summary>
        public WrapUOM GetWrapUOM()
        {
            if (document == null)
            {
                return WrapUOM.InvalidWrapUOM;
            }

            WrapUOM ret = WrapUOM.InvalidWrapUOM;

            try
            {
                dynamic obj = document.GetCableAttribute(bpaccable.CableAttribute.bcaWrapUOM);

                if (obj != null)
                {
                    ret = (WrapUOM)obj;
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// InvalidWrapUOM is refused here and never written; other values go to the library as
        /// their integer.
        /// </summary>
        public bool SetWrapUOM(WrapUOM wrapUOM)
        {
            if (document == null || WrapUOM.InvalidWrapUOM == wrapUOM)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.SetCableAttribute(bpaccable.CableAttribute.bcaWrapUOM, (int)wrapUOM);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Exact-1 rule as for the other bool getters.
        /// </summary>
        public bool GetWrapRepeat()
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                dynamic obj = document.GetCableAttribute(bpaccable.CableAttribute.bcaWrapRepeat);

                if (obj != null)
                {
                    if (1 == (int)obj)
                    {
                        ret = true;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Written as 1 or 0 to match GetWrapRepeat.
        /// </summary>
        public bool SetWrapRepeat(bool wrapRepeat)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.SetCableAttribute(bpaccable.CableAttribute.bcaWrapRepeat, wrapRepeat ? 1 : 0);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Null or a failed cast gives -1.
        /// </summary>
        public int GetWrapAWG()
        {
            if (document == null)
            {
                return -1;
            }

            int ret = -1;

            try
            {
                dynamic obj = document.GetCableAttribute(bpaccable.CableAttribute.bcaWrapAWG);

                if (obj != null)
                {
                    ret = (int)obj;
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// The value is written as given, without a range check.
        /// </summary>
        public bool SetWrapAWG(int wrapAWG)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.SetCableAttribute(bpaccable.CableAttribute.bcaWrapAWG, wrapAWG);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// The attribute must be an int[]; any other type makes the cast throw and the method
        /// return null.
        /// </summary>
        public int[] GetMultipliers()
        {
            if (document == null)
            {
                return null;
            }

            int[] ret = null;

            try
            {
                dynamic obj = document.GetCableAttribute(bpaccable.CableAttribute.bcaMultipliers);

                if (obj != null)
                {
                    ret = (int[])obj;
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Null or empty arrays are refused before the library is called.
        /// </summary>
        public bool SetMultipliers(int[] multipliers)
        {
            if (document == null || multipliers == null || multipliers.Length == 0)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.SetCableAttribute(bpaccable.CableAttribute.bcaMultipliers, multipliers);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Exact-1 rule on bcaReverse.
        /// </summary>
        public bool GetIsReverse()
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                dynamic obj = document.GetCableAttribute(bpaccable.CableAttribute.bcaReverse);

                if (obj != null)
                {
                    if (1 == (int)obj)
                    {
                        ret = true;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Written as 1 or 0 to match GetIsReverse.
        /// </summary>
        public bool SetIsReverse(bool reverse)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.SetCableAttribute(bpaccable.CableAttribute.bcaReverse, reverse ? 1 : 0);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Null or a failed cast gives -1.
        /// </summary>
        public int GetSeparator()
        {
            if (document == null)
            {
                return -1;
            }

            int ret = -1;

            try
            {
                dynamic obj = document.GetCableAttribute(bpaccable.CableAttribute.bcaSeparator);

                if (obj != null)
                {
                    ret = (int)obj;
                }
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// The value is written without a range check.
        /// </summary>
        public bool SetSeparator(int separator)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.SetCableAttribute(bpaccable.CableAttribute.bcaSeparator, separator);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Reads any attribute unchanged; null can mean either an unset attribute or a failed read.
        /// </summary>
        public object GetCableAttribute(bpaccable.CableAttribute attribute)
        {
            if (document == null)
            {
                return null;
            }

            object ret = null;

            try
            {
                ret = document.GetCableAttribute(attribute);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }

        /// <summary>
        /// Writes any attribute without the local checks the typed setters apply. Writing
        /// bcaCableType here does not update the cable-type cache that SetCableType keeps.
        /// </summary>
        public bool SetCableAttribute(bpaccable.CableAttribute attribute, object value)
        {
            if (document == null)
            {
                return false;
            }

            bool ret = false;

            try
            {
                ret = document.SetCableAttribute(attribute, value);
            }
            catch (Exception ex)
            {
            }

            return ret;
        }
    }
}
