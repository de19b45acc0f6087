/*
 * Wraps a bPACBase instance for the GUI and turns most SDK throws into failure values. A typical
 * member checks that the instance exists, forwards its arguments to the bPACBase method of the
 * same name or to Get/SetCableAttribute, and maps a throw to false, -1, null or an Invalid enum.
 * The class also keeps its own state: the selected text object index, the display unit, two
 * read-and-clear flags, and three position-aligned media lists (IDs, metric names, inch names).
 * UpdateSupportedMediaNames reloads those lists after a successful open, cable type change or
 * printer change. Media names are classified by prefix into a MediaType and matched against the
 * cable type's MediaType to filter and check media. Initial must run first, because until then the
 * SDK instance and the media lists are null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace bPACEx4DORRAVEL
{
    /// <summary>
    /// Facade over bPACBase used by the GUI. Every public call returns a failure value (false, -1,
    /// null or an Invalid enum) when Initial has not succeeded, and most swallow SDK exceptions the
    /// same way. Setters raise updatePreviewFlag, which the GUI reads once through
    /// GetUpdatePreviewFlag.
    /// </summary>
    public class bPACInterface
    {
        /// <summary>
        /// The one SDK wrapper this class drives. Initial assigns it before calling its own
        /// Initial, so it stays non-null even when that call fails, and the null guards in later
        /// members then pass.
        /// </summary>
        private bPACBase _bPACBase = null;
        /// <summary>
        /// Chooses which cached name list GetSupportedMediaNames returns. It starts as MM and
        /// changes only through SetUnitType.
        /// </summary>
        private UnitType unitType = UnitType.MM;
        /// <summary>
        /// Index of the text object the GUI edits. It is -1 until Initial runs. SetCableType,
        /// SetBlockSize and SetFlagLayout force it back to 0 when a change could leave it out of
        /// range, without raising selectedIndexChanged.
        /// </summary>
        int selectedIndex = -1;
        /// <summary>
        /// Raised by most setters, by GetLabelLength(true) and by SetUpdatePreviewFlag. Only
        /// GetUpdatePreviewFlag clears it.
        /// </summary>
        private bool updatePreviewFlag = false;
        /// <summary>
        /// Raised only by a successful SetSelectedObjectIndex, even when the index is unchanged.
        /// Cleared only by GetSelectedTextObjectChangedFlag.
        /// </summary>
        private bool selectedIndexChanged = false;

        /// <summary>
        /// Entry k of this list and entry k of each name list describe the same media. listMapping
        /// and SetCurrentMediaName depend on that alignment. UpdateSupportedMediaNames replaces the
        /// three lists whole rather than editing them.
        /// </summary>
        List<int> mediaIdList = null;
        List<string> mediaNameMMList = null;
        List<string> mediaNameInchList = null;

        /// <summary>
        /// SDK cable type to GUI enum, nine pairs. An SDK value with no pair here makes
        /// GetCableType return InvalidCableType.
        /// </summary>
        private static readonly Dictionary<bpaccable.CableType, CableTypeEx> dictCableTypeB2E = new Dictionary<bpaccable.CableType, CableTypeEx> {
            {bpaccable.CableType.bctGeneral, CableTypeEx.General},
            {bpaccable.CableType.bctFacePlate, CableTypeEx.FacePlate},
            {bpaccable.CableType.bctCableWrap, CableTypeEx.CableWrap},
            {bpaccable.CableType.bctHeatShrink, CableTypeEx.HeatShrinkTube},
            {bpaccable.CableType.bctCableFlag, CableTypeEx.CableFlag},
            {bpaccable.CableType.bctPatchPanel, CableTypeEx.PatchPanel},
            {bpaccable.CableType.bctPunchDown, CableTypeEx.PunchDownBlock},
            {bpaccable.CableType.bctPVCTube, CableTypeEx.PVCTube},
            {bpaccable.CableType.bctDieCutFlag, CableTypeEx.DiecutFlag},
        };

        /// <summary>
        /// The inverse of dictCableTypeB2E, and it must keep the same nine pairs. InvalidCableType
        /// has no entry, so SetCableType rejects it before the lookup. Any other unmapped value
        /// throws in the lookup and SetCableType returns false.
        /// </summary>
        private static readonly Dictionary<CableTypeEx, bpaccable.CableType> dictCableTypeE2B = new Dictionary<CableTypeEx, bpaccable.CableType> {
            {CableTypeEx.General, bpaccable.CableType.bctGeneral},
            {CableTypeEx.FacePlate, bpaccable.CableType.bctFacePlate},
            {CableTypeEx.CableWrap, bpaccable.CableType.bctCableWrap},
            {CableTypeEx.HeatShrinkTube, bpaccable.CableType.bctHeatShrink},
            {CableTypeEx.CableFlag, bpaccable.CableType.bctCableFlag},
            {CableTypeEx.PatchPanel, bpaccable.CableType.bctPatchPanel},
            {CableTypeEx.PunchDownBlock, bpaccable.CableType.bctPunchDown},
            {CableTypeEx.PVCTube, bpaccable.CableType.bctPVCTube},
            {CableTypeEx.DiecutFlag, bpaccable.CableType.bctDieCutFlag},
        };

        /// <summary>
        /// Returns true only when both the construction and the SDK Initial succeed. A second call
        /// replaces _bPACBase with a fresh instance and resets the selection and the three media
        /// lists.
        /// </summary>
        public bool Initial()
        {
            bool bRet = false;
            try
            {
                _bPACBase = new bPACBase();
                if (null == _bPACBase)
                {
                    return false;
                }
                // When this returns false, _bPACBase keeps the new instance but the selection and
                // media lists are not set up, so they stay as before (null and -1 on a first
                // call).
                if (false == _bPACBase.Initial())
                {
                    return false;
                }

                // Selection starts on the first text object. The media lists stay empty until a
                // document is opened, the cable type is set or a printer is set.
                selectedIndex = Constant.DEF_SELECTED_TEXT_OBJ_IDX;

                // These are empty lists rather than null, so GetSupportedMediaNames and
                // listMapping have something to read before the first refresh. listMapping on two
                // empty lists finds index -1 and returns null.
                mediaIdList = new List<int>();
                mediaNameMMList = new List<string>();
                mediaNameInchList = new List<string>();

                bRet = true;
            }
            catch (Exception e)
            {
            }

            // A throw from the constructor or from the SDK Initial ends here as false.
            return bRet;
        }

        /// <summary>
        /// Forwards the flag unchanged. The result is the SDK's own answer, and false also covers a
        /// throw or a missing instance.
        /// </summary>
        public bool EnableGoogleAnalytics(bool enableGoogleAnalytics)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.EnableGoogleAnalytics(enableGoogleAnalytics);
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Forwards withDB unchanged and reports the SDK's result, with false on a throw.
        /// </summary>
        public bool TrackTransfer(bool withDB)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.TrackTransfer(withDB);
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// When value is omitted, 0 is sent. The action and the message are passed through
        /// unchanged as the event's action and label.
        /// </summary>
        public bool TrackEvent(string action, string errMsg, int value = 0)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            // The result is false when the SDK returns false or throws, so callers cannot tell the
            // two apart.
            bool bRet = false;
            try
            {
                // The category is always "Error".
                bRet = _bPACBase.TrackEvent("Error", action, errMsg, value);
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Returns true only when validation, close and open all succeed. If the file validates and
        /// the close succeeds but the SDK open fails, the earlier document is already closed and
        /// the result is false.
        /// </summary>
        public bool Open(string pathLBXFile, bool isTemplate)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                // The current document is closed only after the file validates, and the new file
                // is opened only if the close succeeded. This keeps the old document open when the
                // path is bad.
                if (_bPACBase.IsLBXFileValid(pathLBXFile))
                {
                    // When the close fails, the new file is not opened and the result stays false.
                    if (_bPACBase.Close())
                    {
                        bRet = _bPACBase.Open(pathLBXFile, isTemplate);
                        if (bRet)
                        {
                            // Selection is reset to the first text object and media lists are
                            // reloaded for the new document.
                            SetSelectedObjectIndex(0);

                            // Until this runs, the cached media lists still describe the previous
                            // document. SetSelectedObjectIndex(0) above raises
                            // selectedIndexChanged. It leaves the index unchanged if the new
                            // document has no text objects, and its result is ignored.
                            UpdateSupportedMediaNames();
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Forwards to the SDK only. Neither the selection nor the cached media lists are touched,
        /// so they keep describing the closed document until the next Open.
        /// </summary>
        public bool Close()
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.Close();
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Saves to the document's current path through the SDK. False covers both an SDK refusal
        /// and a throw.
        /// </summary>
        public bool Save()
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.Save();
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Unlike the export methods, the path is not checked here, and lockNewFile is forwarded
        /// unchanged.
        /// </summary>
        public bool SaveAs(string pathLBXFile, bool lockNewFile)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SaveAs(pathLBXFile, lockNewFile);
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Read-and-clear, so only the first caller after a change sees true.
        /// </summary>
        public bool GetUpdatePreviewFlag()
        {
            if (updatePreviewFlag)
            {
                updatePreviewFlag = false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the SDK type through a ref argument and maps it with dictCableTypeB2E. A false SDK
        /// read, a throw or a missing instance all give InvalidCableType.
        /// </summary>
        public CableTypeEx GetCableType()
        {
            if (null == _bPACBase)
            {
                return CableTypeEx.InvalidCableType;
            }

            try
            {
                // The initial value only satisfies the ref argument. When the SDK read returns
                // false, it is ignored.
                bpaccable.CableType cableType = bpaccable.CableType.bctGeneral;
                if (_bPACBase.GetCableType(ref cableType))
                {
                    // Throws KeyNotFoundException for an SDK type with no mapping. It is swallowed
                    // and the result becomes InvalidCableType.
                    return dictCableTypeB2E[cableType];
                }
            }
            catch (Exception e)
            {
            }

            return CableTypeEx.InvalidCableType;
        }

        /// <summary>
        /// Converts the GUI enum to the SDK type, applies it, then refreshes media and the
        /// selection. The returned value reflects only the SDK's SetCableType result.
        /// </summary>
        public bool SetCableType(CableTypeEx cableTypeEx)
        {
            if ((null == _bPACBase) || (CableTypeEx.InvalidCableType == cableTypeEx))
            {
                return false;
            }

            bool bRet = false;
            try
            {
                // A value outside the dictionary, for example one cast from an out-of-range
                // integer, throws here. It then returns false without raising the preview flag or
                // touching the selection.
                bpaccable.CableType cableType = dictCableTypeE2B[cableTypeEx];

                bRet = _bPACBase.SetCableType(cableType);
                if (bRet)
                {
                    // Media lists are reloaded only when the SDK accepted the new type. A rejected
                    // type leaves them describing the old one.
                    UpdateSupportedMediaNames();
                }

                // Set even when the SDK rejects the type, so the GUI redraws against whatever
                // state the SDK ended in.
                updatePreviewFlag = true;       // anyway

                // The && binds tighter than ||. The index resets when it is out of range, for any
                // CableWrap, or for CableFlag and DiecutFlag with a layout of 0 or AAVertical.
                // Cable wrap and AA flag layouts expose a single text object, as
                // GetTextObjectCount shows.
                if (selectedIndex >= _bPACBase.GetTextObjectCount() ||
                    ((CableTypeEx.CableWrap == cableTypeEx) ||
                     ((CableTypeEx.CableFlag == cableTypeEx) ||
                      (CableTypeEx.DiecutFlag == cableTypeEx)) && (0 == GetFlagLayout() || FlagLayout.AAVertical == GetFlagLayout())
                    ))
                {
                    // This reset does not raise selectedIndexChanged, so the GUI sees it only by
                    // reading GetSelectedObjectIndex. A throw while evaluating the condition above
                    // leaves the index as it was, and the already-set result is still returned.
                    selectedIndex = 0;
                }
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// The height is range-checked against the Constant bounds before the SDK is called, then
        /// forwarded unchanged. An empty path is rejected without reaching the SDK.
        /// </summary>
        public bool ExportDocument2Bmp(string pathExportFile, double exportHeight)
        {
            // The export height must lie between 1 and 999.9.
            if ((null == _bPACBase) || string.IsNullOrEmpty(pathExportFile) || (exportHeight < Constant.MIN_EXPORT_FILE_HEIGHT) || (exportHeight > Constant.MAX_EXPORT_FILE_HEIGHT))
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.ExportDocument2Bmp(pathExportFile, exportHeight);
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Only the path's emptiness is checked here. Whether it can be written is left to the SDK.
        /// </summary>
        public bool ExportDocument2PAF(string pathPAF)
        {
            if ((null == _bPACBase) || string.IsNullOrEmpty(pathPAF))
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.ExportDocument2PAF(pathPAF);
            }
            catch (Exception e)
            {
            }

            return bRet;
        }


        /// <summary>
        /// Returns the SDK's orientation as given. InvalidTextOrientation means either a missing
        /// instance or a throw.
        /// </summary>
        public TextOrientation GetOrientation()
        {
            if (null == _bPACBase)
            {
                return TextOrientation.InvalidTextOrientation;
            }

            TextOrientation orientation = TextOrientation.InvalidTextOrientation;
            try
            {
                orientation = _bPACBase.GetOrientation();
            }
            catch (Exception e)
            {
            }

            return orientation;
        }

        public bool SetOrientation(TextOrientation orientation)
        {
            // Only Horizontal and Vertical are accepted. The Invalid value and any other value are
            // rejected.
            if ((null == _bPACBase) || ((TextOrientation.Horizontal != orientation) && (TextOrientation.Vertical != orientation)))
            {
                return false;
            }

            bool bRet = false;
            try
            {
                // The preview flag below is raised whether or not the SDK accepted the
                // orientation, but not when this call throws. Most setters in this class follow
                // the same order.
                bRet = _bPACBase.SetOrientation(orientation);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// A false result cannot distinguish "auto length off" from a failed read.
        /// </summary>
        public bool GetTextAutoLength()
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.GetTextAutoLength();
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Forwards the flag and requests a redraw even when the SDK refuses it.
        /// </summary>
        public bool SetTextAutoLength(bool autoLength)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetTextAutoLength(autoLength);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Side effect: reading the length also requests a preview refresh. Call
        /// GetLabelLength(false) to avoid it.
        /// </summary>
        public int GetLabelLength()
        {
            return GetLabelLength(true);
        }

        /// <summary>
        /// Passing false reads the length without touching updatePreviewFlag.
        /// </summary>
        public int GetLabelLength(bool updateFlg)
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int nRet = -1;
            try
            {
                // Label length is derived as module plus both margins, e.g. 40 + 2 + 2 = 44. A module
                // length of -1 (unreadable) gives -1.
                int moduleLength = GetModuleLength();
                // GetMarginLeft and GetMarginRight here are this class's wrappers, which return -1
                // on failure instead of throwing. A failed margin read therefore lowers the sum
                // instead of making it -1: module 40 with left -1 and right 2 gives 41.
                nRet = (moduleLength < 0) ? -1 : moduleLength + GetMarginLeft() + GetMarginRight();

                if (updateFlg)
                {
                    updatePreviewFlag = true;
                }
            }
            catch (Exception e)
            {
            }

            return nRet;
        }

        /// <summary>
        /// No null check, unlike its neighbours. It calls into bPACBase directly and lets
        /// exceptions propagate.
        /// </summary>
        public int GetPreviewLength()
        {
            // The length comes straight from the SDK's own GetLabelLength, not from the
            // module-plus-margins sum in GetLabelLength.
            return _bPACBase.GetLabelLength();
        }

        /// <summary>
        /// Stores the length as the object width. The margins themselves are never changed by this
        /// call.
        /// </summary>
        public bool SetLabelLength(int labelLength)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                // The inverse of GetLabelLength, clamped at 0. For example, 44 - (2 + 2) gives a
                // module width of 40.
                int moduleLength = labelLength - (_bPACBase.GetMarginLeft() + _bPACBase.GetMarginRight());
                // The margins here are read from _bPACBase directly, so a failed margin read
                // throws and the call returns false. GetLabelLength, by contrast, folds a -1 into
                // its sum.
                if (moduleLength < 0)
                {
                    moduleLength = 0;
                }                
                // This writes the same bcaObjectWidth attribute that SetModuleLength writes, so
                // SetLabelLength(44) with margins 2 and 2 has the same effect as
                // SetModuleLength(40).
                bRet = _bPACBase.SetCableAttribute(bpaccable.CableAttribute.bcaObjectWidth, moduleLength);            

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Returns the SDK's left margin, or -1 on a throw or a missing instance. GetLabelLength
        /// adds this value without checking it.
        /// </summary>
        public int GetMarginLeft()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int nRet = -1;
            try
            {
                nRet = _bPACBase.GetMarginLeft();
            }
            catch (Exception e)
            {
            }

            return nRet;
        }

        /// <summary>
        /// The right-hand counterpart of GetMarginLeft, with the same -1 failure value.
        /// </summary>
        public int GetMarginRight()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int nRet = -1;
            try
            {
                nRet = _bPACBase.GetMarginRight();
            }
            catch (Exception e)
            {
            }

            return nRet;
        }

        /// <summary>
        /// Reads bcaObjectWidth as a dynamic value. A null attribute and a failed conversion both
        /// give -1, which GetLabelLength treats as unreadable.
        /// </summary>
        public int GetModuleLength()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int nRet = -1;
            try
            {
                dynamic objRet = _bPACBase.GetCableAttribute(bpaccable.CableAttribute.bcaObjectWidth);
                if (null != objRet)
                {
                    nRet = (int)objRet;
                }
            }
            catch (Exception e)
            {
            }

            return nRet;
        }

        /// <summary>
        /// No clamp or range check here, unlike SetLabelLength. A negative width is passed to the
        /// SDK as is.
        /// </summary>
        public bool SetModuleLength(int moduleLength)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetCableAttribute(bpaccable.CableAttribute.bcaObjectWidth, moduleLength);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Returns the SDK's raw text object count only for cable wrap. GetCableType here is this
        /// class's wrapper, so an unreadable type also yields -1.
        /// </summary>
        public int GetWrapTextObjectCount()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int count = -1;
            if (CableTypeEx.CableWrap == GetCableType())
            {
                // The null test is redundant after the guard above. Returns -1 for any type other
                // than cable wrap.
                count = (null == _bPACBase) ? -1 : _bPACBase.GetTextObjectCount();
            }

            return count;
        }

        /// <summary>
        /// Gives the number of text objects the GUI should offer. This can differ from the SDK's
        /// raw count, which SetSelectedObjectIndex and GetTextObjectNameByIndex use as their bound.
        /// </summary>
        public int GetTextObjectCount()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int count = -1;
            CableTypeEx type = GetCableType();
            // Cable wrap is reported as one editable object regardless of how many the SDK holds.
            // Use GetWrapTextObjectCount for the raw count.
            if (CableTypeEx.CableWrap == type)
            {
                count = 1;
            }
            else
            {
                // For flags the count follows the layout alone: AA layouts give 1, AB layouts give
                // 2. An unreadable layout reaches the default branch and gives -1.
                if ((CableTypeEx.CableFlag == type) || (CableTypeEx.DiecutFlag == type))
                {
                    FlagLayout flagLayout = GetFlagLayout();
                    switch (flagLayout)
                    {
                        case FlagLayout.AAHorizontal:
                        case FlagLayout.AAVertical:
                            count = 1;
                            break;

                        case FlagLayout.ABHorizontal:
                        case FlagLayout.ABVertical:
                            count = 2;
                            break;

                        default:
                            count = -1; //invalid flag layout
                            break;
                    }
                }
                else
                {
                    // General, face plate, heat shrink, patch panel, punch-down and PVC types, and
                    // an unreadable InvalidCableType, all take this branch and report the SDK's
                    // raw count.
                    count = (null == _bPACBase) ? -1 : _bPACBase.GetTextObjectCount();
                }
            }

            return count;
        }

        /// <summary>
        /// The bound check sits outside the try, so a throw from GetTextObjectCount reaches the
        /// caller instead of becoming null. An index of -1 or the count itself returns null.
        /// </summary>
        public string GetTextObjectNameByIndex(int i)
        {
            if ((null == _bPACBase) || (i < 0) || (i >= _bPACBase.GetTextObjectCount()))
            {
                return null;
            }

            string sRet = null;
            try
            {
                sRet = _bPACBase.GetTextObjectNameByIndex(i);
            }
            catch (Exception e)
            {
            }

            return sRet;
        }

        /// <summary>
        /// No bound check here. An out-of-range index is passed to the SDK, and any resulting throw
        /// becomes null.
        /// </summary>
        public string GetTextObjectContentByIndex(int i)
        {
            if (null == _bPACBase)
            {
                return null;
            }

            string sRet = null;
            try
            {
                sRet = _bPACBase.GetTextObjectContentByIndex(i);
            }
            catch (Exception e)
            {
            }

            return sRet;
        }

        /// <summary>
        /// Returns nothing, so callers cannot see a failure. Only updatePreviewFlag shows whether
        /// the text was written. A null text or a missing instance returns silently.
        /// </summary>
        public void SetTextObjectContentByIndex(int i, string text)
        {
            if ((null == _bPACBase) || (null == text))
            {
                return;
            }

            try
            {
                // to satisfy "product requirement" - n: num of lines
                int found = -1, n = 0;
                // Counts up to nine newlines. When a tenth exists, found is left on it and the
                // text is cut there, so at most ten lines survive. For example, "a\nb\n...\nk"
                // with eleven lines keeps "a" through "j".
                while ((found = text.IndexOf("\n", found + 1)) >= 0 && n < 9)
                {
                    // Only "\n" is counted. In text with "\r\n" endings, the "\r" before the cut
                    // point is kept at the end of the tenth line.
                    ++n;
                }
                // After the loop ends naturally found is -1, so this only truncates when the count
                // limit stopped the loop on a real newline.
                if (found >= 0 && found < text.Length)
                {
                    // The condition found < text.Length always holds when found >= 0, because
                    // IndexOf returns an index inside the string.
                    text = text.Substring(0, found);
                }
                
            // Applied after the line cut, so the 256-character limit counts the kept lines and
            // their newlines.
            if (text.Length > Constant.TEXT_OBJECT_CONTENT_LENGTH_LIMIT) {
                // Cutting by character count can split the final line in the middle.
                text = text.Substring(0, Constant.TEXT_OBJECT_CONTENT_LENGTH_LIMIT);
            }

                // The old text is read at the same index i, so an index the SDK rejects throws
                // here, before anything is written.
                string oldText = _bPACBase.GetTextObjectContentByIndex(i);
                // Writes only on a real change so the preview is not refreshed for identical text.
                if (oldText != text)
                {
                    // A write is reached only when the trimmed text differs by ordinal string
                    // comparison. A null old value therefore always differs from any text.
                    _bPACBase.SetTextObjectContentByIndex(i, text);

                    updatePreviewFlag = true;
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Returns the SDK's label width, or -1 on a throw or a missing instance.
        /// </summary>
        public int GetLabelWidth()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int nRet = -1;
            try
            {
                nRet = _bPACBase.GetLabelWidth();
            }
            catch (Exception e)
            {
            }

            return nRet;
        }

        /// <summary>
        /// Hands back the SDK's list itself, or null on a throw or a missing instance.
        /// </summary>
        public System.Collections.Generic.IList<bpaccable.Object> GetObjectList()
        {
            if (null == _bPACBase)
            {
                return null;
            }

            System.Collections.Generic.IList<bpaccable.Object> ret = null;
            try
            {
                ret = _bPACBase.GetObjectList();
            }
            catch (Exception e)
            {
            }

            return ret;
        }

        /// <summary>
        /// Null here means one of three cases: no printers, a missing instance, or a failure.
        /// Cast&lt;string&gt; throws while the list is being built if an element is not a string,
        /// and that also ends as null.
        /// </summary>
        public List<string> GetInstalledPtPrinters()
        {
            if (null == _bPACBase)
            {
                return null;
            }

            List<string> arrPrinter = null;
            try
            {
                object[] printers = _bPACBase.GetInstalledPtPrinters();
                // An empty printer array is reported as null, not as an empty list.
                if ((null == printers) || (0 >= printers.Length))
                {
                    return null;
                }

                arrPrinter = new List<string>(printers.Cast<string>());
            }
            catch (Exception e)
            {
            }

            return arrPrinter;
        }


        /// <summary>
        /// An empty name is rejected before the SDK is asked. SetPrinter runs this same SDK check
        /// in its guard.
        /// </summary>
        public bool IsPrinterExistAndSupported(string strPrinterName)
        {
            if ((null == _bPACBase) || string.IsNullOrEmpty(strPrinterName))
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.IsPrinterExistAndSupported(strPrinterName);
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Returns the SDK's printer ID, or -1 on a throw or a missing instance.
        /// </summary>
        public int GetCurrentPrinterID()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int nRet = -1;
            try
            {
                nRet = _bPACBase.GetCurrentPrinterID();
            }
            catch (Exception e)
            {
            }

            return nRet;
        }

        /// <summary>
        /// Returns the SDK's printer name, or null on a throw or a missing instance.
        /// </summary>
        public string GetCurrentPrinterName()
        {
            if (null == _bPACBase)
            {
                return null;
            }

            string sRet = null;
            try
            {
                sRet = _bPACBase.GetCurrentPrinterName();
            }
            catch (Exception e)
            {
            }

            return sRet;
        }

        /// <summary>
        /// A false result covers "not supported", no current printer as the SDK reports it, and a
        /// failed call.
        /// </summary>
        public bool IsTransferSupportedOnCurrentPrinter()
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.IsTransferSupportedOnCurrentPrinter();
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// The existence check in the guard runs outside the try, so a throw from it reaches the
        /// caller instead of returning false.
        /// </summary>
        public bool SetPrinter(string printer)
        {
            if ((null == _bPACBase) || string.IsNullOrEmpty(printer) || !_bPACBase.IsPrinterExistAndSupported(printer))
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetPrinter(printer);
                if (bRet)
                {
                    // The media lists are reloaded only after the SDK accepts the printer. The
                    // preview flag below is raised in either case.
                    UpdateSupportedMediaNames();
                }

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Refreshes the ID list and both unit name lists, which are kept position-aligned. Call
        /// this after anything that can change the supported media: open, cable type or printer.
        /// </summary>
        private void UpdateSupportedMediaNames()
        {
            // This method has no try of its own. Each caller invokes it inside its own try after
            // its result is already set, so a throw partway through leaves the lists from mixed
            // refreshes while the caller still returns true.
            if (null == _bPACBase)
            {
                return;
            }

            // IDs are fetched first and the two name lists after. SetCurrentMediaName and
            // listMapping reject pairs whose counts differ, so a mismatch shows up as a failed
            // lookup there.
            mediaIdList = _bPACBase.GetSupportedMediaIds();

            mediaNameMMList = _bPACBase.GetSupportedMediaNamesByUnit(UnitType.MM);

            mediaNameInchList = _bPACBase.GetSupportedMediaNamesByUnit(UnitType.Inch);
        }

        /// <summary>
        /// Forwards the given printer name rather than reading the current printer. An empty name
        /// returns false without reaching the SDK.
        /// </summary>
        public bool IsCurrentPrinterOnline(string printerName)
        {
            if ((null == _bPACBase) || string.IsNullOrEmpty(printerName))
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.IsCurrentPrinterOnline(printerName);
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Returns the SDK's port name, or null on a throw or a missing instance.
        /// </summary>
        public string GetCurrentPrinterPortName()
        {
            if (null == _bPACBase)
            {
                return null;
            }

            string strRet = null;
            try
            {
                strRet = _bPACBase.GetCurrentPrinterPortName();
            }
            catch (Exception e)
            {
            }

            return strRet;
        }

        /// <summary>
        /// Before Initial, cutOption comes back exactly as the caller passed it, together with
        /// false.
        /// </summary>
        public bool GetPrinterCutOption(ref bpaccable.PrintOptionConstants cutOption)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.GetPrinterCutOption(ref cutOption);
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Same pattern as GetPrinterCutOption, but reads the option from the printer driver
        /// through the SDK.
        /// </summary>
        public bool GetSelectedCutOptionFromCurPrinterDriver(ref bpaccable.PrintOptionConstants cutOption)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.GetSelectedCutOptionFromCurPrinterDriver(ref cutOption);
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Returns the SDK's maximum page value, or -1 on a throw or a missing instance.
        /// </summary>
        public int GetPrinterMaxPage()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int nMaxPage = -1;
            try
            {
                nMaxPage = _bPACBase.GetPrinterMaxPage();
            }
            catch (Exception e)
            {
            }

            return nMaxPage;
        }

        /// <summary>
        /// All four arguments are forwarded unchecked. False covers an SDK refusal, a throw and a
        /// missing instance.
        /// </summary>
        public bool StartPrint(bpaccable.PrintOptionConstants cutOption, bpaccable.DataSource dataType, int pagePrintOut, int pageTimes)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.StartPrint(cutOption, dataType, pagePrintOut, pageTimes);
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        public bool PrintOut(int copyCount)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            // Unlike the other wrappers, a false return here is turned into DriverDamagedException
            // and exceptions are not caught. Callers must handle both.
            bool bRet = _bPACBase.PrintOut(copyCount);
            // Without an instance, the method returns false without throwing. Once initialised, a
            // normal return is always true.
            if (false == bRet)
            {
                throw new DriverDamagedException();
            }

            return bRet;
        }

        /// <summary>
        /// Forwards to the SDK. A throw becomes false, so callers that need the end of a print job
        /// confirmed should check the result.
        /// </summary>
        public bool EndPrint()
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.EndPrint();
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// A null from the SDK, a throw and a missing instance all give null. CheckCableType treats
        /// null as "no media", which accepts any cable type.
        /// </summary>
        public string GetCurrentMediaName()
        {
            if (null == _bPACBase)
            {
                return null;
            }

            string sRet = null;
            try
            {
                string mediaName = _bPACBase.GetCurrentMediaName();
                if (null != mediaName)
                {
                    sRet = mediaName;
                }
            }
            catch (Exception e)
            {
            }

            return sRet;
        }

        /// <summary>
        /// Finds the ID by position. For example, with cached inch names [A", B"] and fresh IDs [5,
        /// 7], the name B" gives index 1 and ID 7. When 7 is already current, the result is true
        /// without a write or a preview refresh.
        /// </summary>
        public bool SetCurrentMediaName(string mediaName)
        {
            if ((null == _bPACBase) || string.IsNullOrEmpty(mediaName))
            {
                return false;
            }

            bool bRet = false;
            try
            {
                List<string> mediaNames = null;
                // These IDs come fresh from the SDK, while the names come from the cached lists. A
                // refresh that failed earlier can therefore leave the counts unequal, which the
                // check below rejects.
                List<int> mediaIds = _bPACBase.GetSupportedMediaIds();
                // The unit is inferred from the name. A double quote means inch and "mm" means
                // metric. Names with neither fall through with mediaNames null and fail.
                if (mediaName.Contains(Constant.UNIT_TYPE_INCH_STRING))
                {
                    // Reads the cached lists from UpdateSupportedMediaNames, while the IDs above
                    // are fetched fresh. The lengths are checked before they are paired.
                    mediaNames = GetSupportedMediaNamesByUnit(UnitType.Inch);
                }
                else if (mediaName.Contains(Constant.UNIT_TYPE_MM_STRING))
                {
                    // The inch test runs first, so a name containing both unit markers is looked
                    // up among the inch names.
                    mediaNames = GetSupportedMediaNamesByUnit(UnitType.MM);
                }

                // Names and IDs are matched by position, so the lists must be the same length.
                // Otherwise the index lookup would pair the wrong ID.
                if ((null == mediaNames) || (0 == mediaNames.Count) || (null == mediaIds) || (0 == mediaIds.Count) || (mediaNames.Count != mediaIds.Count))
                {
                    // The name must match an entry exactly, with the same case and spacing. A name
                    // not in the list leaves index -1 and the result false.
                    return false;
                }

                var index = mediaNames.IndexOf(mediaName);
                if (index >= 0)
                {
                    // SetCurrentMediaId is skipped when the media is already current.
                    int currentMediaId = _bPACBase.GetCurrentMediaId();
                    if (currentMediaId != mediaIds[index])
                    {
                        bRet = _bPACBase.SetCurrentMediaId(mediaIds[index]);

                        // Raised even when SetCurrentMediaId returns false, so the GUI redraws
                        // against whatever media the SDK ends on.
                        updatePreviewFlag = true;
                    }
                    else
                    {
                        bRet = true;
                    }
                }
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Returns the SDK's current media ID, or -1 on a throw or a missing instance.
        /// </summary>
        public int GetCurrentMediaId()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int nRet = -1;
            try
            {
                nRet = _bPACBase.GetCurrentMediaId();
            }
            catch (Exception e)
            {
            }

            return nRet;
        }

        /// <summary>
        /// Unlike SetCurrentMediaName, the ID is not checked against the supported list. It goes
        /// straight to the SDK, and a redraw is requested whatever the SDK returns.
        /// </summary>
        public bool SetCurrentMediaId(int mediaId)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetCurrentMediaId(mediaId);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Returns the SDK's media name for the printer, or null on a throw or a missing instance.
        /// </summary>
        public string GetCurrentMediaNameInPrinter()
        {
            if (null == _bPACBase)
            {
                return null;
            }

            string sRet = null;
            try
            {
                sRet = _bPACBase.GetCurrentMediaNameInPrinter();
            }
            catch (Exception e)
            {
            }

            return sRet;
        }

        /// <summary>
        /// Returns the cached list object itself, so a caller that edits the result edits the
        /// cache. A unit other than MM or Inch gets a new empty list.
        /// </summary>
        private List<string> GetSupportedMediaNamesByUnit(UnitType unitType)
        {
            List<string> mediaNameList = null;
            switch (unitType)
            {
                case UnitType.MM:
                    mediaNameList = mediaNameMMList;
                    break;

                case UnitType.Inch:
                    mediaNameList = mediaNameInchList;
                    break;

                default:
                    mediaNameList = new List<string>();
                    break;
            }

            return mediaNameList;
        }

        /// <summary>
        /// The unit comes from the unitType field set by SetUnitType. Before Initial this can
        /// return null.
        /// </summary>
        public List<string> GetSupportedMediaNames()
        {
            return GetSupportedMediaNamesByUnit(unitType);
        }

        /// <summary>
        /// Returns the SDK's block size, or -1 on a throw or a missing instance.
        /// </summary>
        public int GetBlockSize()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int nRet = -1;
            try
            {
                nRet = _bPACBase.GetBlockSize();
            }
            catch (Exception e)
            {
            }

            return nRet;
        }

        public bool SetBlockSize(int blockSize)
        {
            // Block size is accepted only in the range 1 to 50.
            if ((null == _bPACBase) || (blockSize < Constant.MIN_BLOCK_SIZE) || (blockSize > Constant.MAX_BLOCK_SIZE))
            {
                // Out-of-range sizes are refused here without any SDK call or preview refresh.
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetBlockSize(blockSize);
                if (bRet)
                {
                    // Shrinking the block count can orphan the selection, so it is reset to the
                    // first block.
                    if (selectedIndex >= blockSize)
                    {
                        // The reset compares the index with the block size rather than the text
                        // object count. It does not raise selectedIndexChanged.
                        selectedIndex = 0;
                    }
                }

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Returns the SDK's font family name, or null when the SDK gives null, throws, or there is
        /// no instance.
        /// </summary>
        public string GetFontFamily()
        {
            if (null == _bPACBase)
            {
                return null;
            }

            string sRet = null;
            try
            {
                string fontFamily = _bPACBase.GetFontFamily();
                if (null != fontFamily)
                {
                    sRet = fontFamily;
                }
            }
            catch (Exception e)
            {
            }

            return sRet;
        }

        /// <summary>
        /// Forwards a non-empty family name. The name is not checked against
        /// GetPrinterFontFamilyList.
        /// </summary>
        public bool SetFontFamily(string font)
        {
            if ((null == _bPACBase) || string.IsNullOrEmpty(font))
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetFontFamily(font);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// The list is built and returned inside the try. If the SDK returns null, Cast throws and
        /// the result becomes null, the same as any other failure.
        /// </summary>
        public List<string> GetPrinterFontFamilyList(int id)
        {
            if (null == _bPACBase)
            {
                return null;
            }

            List<string> arrRet = null;
            try
            {
                // The id is cast to uint, so a negative id wraps to a large value.
                return new List<string>(_bPACBase.GetPrinterFontFamilyList((uint)id).Cast<string>());
            }
            catch (Exception e)
            {
            }

            return arrRet;
        }

        /// <summary>
        /// Returns the SDK's font size, or -1 on a throw or a missing instance.
        /// </summary>
        public int GetFontSize()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int nRet = -1;
            try
            {
                nRet = _bPACBase.GetFontSize();
            }
            catch (Exception e)
            {
            }

            return nRet;
        }

        public bool SetFontSize(int fontSize)
        {
            // Font size is accepted only in the range 10 to 9999, in SDK units.
            if ((null == _bPACBase) || (fontSize < Constant.MIN_FONT_SIZE) || (fontSize > Constant.MAX_FONT_SIZE))
            {
                // Sizes outside the Constant range are refused without an SDK call or preview
                // refresh.
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetFontSize(fontSize);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Checks _bPACBase inside the try instead of up front, so before initialisation the
        /// NullReferenceException is caught and false is returned.
        /// </summary>
        public bool GetUsePrinterFontFamily()
        {
            // Any SDK value other than 1, such as 0 or 2, reads as false, the same as a failure.
            bool bRet = false;
            try
            {
                // The SDK reports this setting as an integer, and only 1 counts as true.
                bRet = (1 == _bPACBase.GetUsePrinterFontFamily());
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// There is no null guard, so before Initial the NullReferenceException is swallowed. The
        /// result is false, and the preview flag is not raised because the throw comes first.
        /// </summary>
        public bool SetUsePrinterFontFamily(bool usePrinterFont)
        {
            bool bRet = false;
            try
            {
                // true is sent as 1 and false as 0, matching the 1 == test in
                // GetUsePrinterFontFamily.
                bRet = _bPACBase.SetUsePrinterFontFamily(usePrinterFont ? 1 : 0);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// A false result cannot distinguish a non-bold font from a failed read.
        /// </summary>
        public bool GetFontBold()
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.GetFontBold();
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Forwards the bold flag. A redraw is requested even when the SDK refuses it.
        /// </summary>
        public bool SetFontBold(bool bold)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetFontBold(bold);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// As with GetFontBold, false also covers a throw or a missing instance.
        /// </summary>
        public bool GetFontItalic()
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.GetFontItalic();
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Forwards the italic flag and requests a redraw unless the call throws.
        /// </summary>
        public bool SetFontItalic(bool italic)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetFontItalic(italic);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Same shape as GetFontUnderline but forwards to the SDK's GetFontUnderline69. False
        /// covers failure too.
        /// </summary>
        public bool GetFontUnderline69()
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.GetFontUnderline69();
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Forwards to the SDK's SetFontUnderline69 and requests a redraw unless the call throws.
        /// </summary>
        public bool SetFontUnderline69(bool underline69)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetFontUnderline69(underline69);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// False means either no underline or a failed read.
        /// </summary>
        public bool GetFontUnderline()
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.GetFontUnderline();
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Forwards the underline flag and requests a redraw unless the call throws.
        /// </summary>
        public bool SetFontUnderline(bool underline)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetFontUnderline(underline);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }


        /// <summary>
        /// Returns the SDK's wrap unit, or InvalidWrapUOM on a throw or a missing instance.
        /// </summary>
        public WrapUOM GetWrapUOM()
        {
            if (null == _bPACBase)
            {
                return WrapUOM.InvalidWrapUOM;
            }

            WrapUOM wrapUOM = WrapUOM.InvalidWrapUOM;
            try
            {
                wrapUOM = _bPACBase.GetWrapUOM();
            }
            catch (Exception e)
            {
            }

            return wrapUOM;
        }

        /// <summary>
        /// Only InvalidWrapUOM is refused here. Any other value, including one cast from an
        /// arbitrary integer, reaches the SDK.
        /// </summary>
        public bool SetWrapUOM(WrapUOM wrapUOM)
        {
            if ((null == _bPACBase) || (WrapUOM.InvalidWrapUOM == wrapUOM))
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetWrapUOM(wrapUOM);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Uses the same dynamic read as GetModuleLength, on bcaWrapDia. A null attribute gives -1.
        /// </summary>
        public int GetWrapDia()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int nRet = -1;
            try
            {
                dynamic objRet = _bPACBase.GetCableAttribute(bpaccable.CableAttribute.bcaWrapDia);
                if (null != objRet)
                {
                    nRet = (int)objRet;
                }
            }
            catch (Exception e)
            {
            }

            return nRet;
        }

        /// <summary>
        /// No range check. The value goes to bcaWrapDia unchanged.
        /// </summary>
        public bool SetWrapDia(int wrapDia)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetCableAttribute(bpaccable.CableAttribute.bcaWrapDia, wrapDia);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// The same dynamic read pattern, on bcaWrapCir.
        /// </summary>
        public int GetWrapCir()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int nRet = -1;
            try
            {
                dynamic objRet = _bPACBase.GetCableAttribute(bpaccable.CableAttribute.bcaWrapCir);
                if (null != objRet)
                {
                    nRet = (int)objRet;
                }
            }
            catch (Exception e)
            {
            }

            return nRet;
        }

        /// <summary>
        /// Writes bcaWrapCir unchanged. No check ties it to the diameter.
        /// </summary>
        public bool SetWrapCir(int wrapCir)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetCableAttribute(bpaccable.CableAttribute.bcaWrapCir, wrapCir);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// A false result covers both "repeat off" and a failed read.
        /// </summary>
        public bool GetWrapRepeat()
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.GetWrapRepeat();
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Forwards the repeat flag and requests a redraw unless the call throws.
        /// </summary>
        public bool SetWrapRepeat(bool wrapRepeat)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetWrapRepeat(wrapRepeat);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Read through a dedicated SDK method rather than a cable attribute. -1 means failure.
        /// </summary>
        public int GetWrapAWG()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int nRet = -1;
            try
            {
                nRet = _bPACBase.GetWrapAWG();
            }
            catch (Exception e)
            {
            }

            return nRet;
        }

        /// <summary>
        /// Forwards the AWG value unchecked and requests a redraw unless the call throws.
        /// </summary>
        public bool SetWrapAWG(int wrapAWG)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetWrapAWG(wrapAWG);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// SetCableType and GetTextObjectCount both depend on this value. An InvalidFlagLayout
        /// result makes GetTextObjectCount report -1 for flag types.
        /// </summary>
        public FlagLayout GetFlagLayout()
        {
            if (null == _bPACBase)
            {
                return FlagLayout.InvalidFlagLayout;
            }

            FlagLayout flagLayout = FlagLayout.InvalidFlagLayout;
            try
            {
                // An unboxing cast from the SDK value. If that value is not a
                // FlagLayout-compatible boxed type, the exception is swallowed and
                // InvalidFlagLayout is returned.
                flagLayout = (FlagLayout)_bPACBase.GetCableAttribute(bpaccable.CableAttribute.bcaFlagLayout);
            }
            catch (Exception e)
            {
            }

            return flagLayout;
        }

        /// <summary>
        /// Takes an int and casts it to FlagLayout without a range check. A value matching no named
        /// layout still resets the selection and is sent to the SDK.
        /// </summary>
        public bool SetFlagLayout(int flagLayout)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                // If reading the current layout throws, nothing is written and the result is
                // false.
                FlagLayout oriStyle = (FlagLayout)_bPACBase.GetCableAttribute(bpaccable.CableAttribute.bcaFlagLayout);
                FlagLayout flagStyle = (FlagLayout)flagLayout;
                // Keeps selectedIndex only when switching between ABHorizontal and ABVertical,
                // since both have two text objects. Any other transition, including setting the
                // same layout again, resets it to 0.
                if ((FlagLayout.ABHorizontal != oriStyle || FlagLayout.ABVertical != flagStyle) &&
                    (FlagLayout.ABVertical != oriStyle || FlagLayout.ABHorizontal != flagStyle))
                {
                    // This reset happens before the SDK write, so a layout the SDK refuses still
                    // moves the selection to 0.
                    selectedIndex = 0;
                }
                                
                // The raw int is passed, not the FlagLayout cast.
                bRet = _bPACBase.SetCableAttribute(bpaccable.CableAttribute.bcaFlagLayout, flagLayout);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Uses the same dynamic read pattern on bcaFlagDia. A null attribute gives -1.
        /// </summary>
        public int GetFlagDia()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int nRet = -1;
            try
            {
                dynamic objRet = _bPACBase.GetCableAttribute(bpaccable.CableAttribute.bcaFlagDia);
                if (null != objRet)
                {
                    nRet = (int)objRet;
                }
            }
            catch (Exception e)
            {
            }

            return nRet;
        }

        /// <summary>
        /// Writes bcaFlagDia unchanged and requests a redraw unless the call throws.
        /// </summary>
        public bool SetFlagDia(int flagDia)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetCableAttribute(bpaccable.CableAttribute.bcaFlagDia, flagDia);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        public int GetFlagLength()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int nRet = -1;
            try
            {
                dynamic objRet = _bPACBase.GetCableAttribute(bpaccable.CableAttribute.bcaFlagLength);
                // The margin here is read from _bPACBase directly, so a failed margin read throws
                // and the whole result becomes -1.
                if (null != objRet)
                {
                    // The SDK stores flag length without the left margin, so the margin is added
                    // for display. SetFlagLength subtracts it again, so the two round-trip. For
                    // example, 30 stored plus a margin of 2 reads as 32.
                    nRet = (int)objRet + _bPACBase.GetMarginLeft(); // skip left margin
                }
            }
            catch (Exception e)
            {
            }

            return nRet;
        }

        public bool SetFlagLength(int flagLength)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                // The inverse of GetFlagLength, clamped at 0 so a length shorter than the margin
                // cannot go negative.
                int flagModuleLength = flagLength - _bPACBase.GetMarginLeft();
                // For example, a flag length of 1 with a left margin of 2 gives -1, which is
                // stored as 0. GetFlagLength then reads it back as 2, not 1.
                if (flagModuleLength < 0)
                {
                    flagModuleLength = 0;
                }
                bRet = _bPACBase.SetCableAttribute(bpaccable.CableAttribute.bcaFlagLength, flagModuleLength);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Returns the SDK's array, or null on a throw or a missing instance.
        /// </summary>
        public int[] GetMultipliers()
        {
            if (null == _bPACBase)
            {
                return null;
            }

            int[] arrRet = null;
            try
            {
                arrRet = _bPACBase.GetMultipliers();
            }
            catch (Exception e)
            {
            }

            return arrRet;
        }

        /// <summary>
        /// Only null and empty arrays are refused. The element values and the length are not
        /// checked against the block size.
        /// </summary>
        public bool SetMultipliers(int[] multipliers)
        {
            if ((null == _bPACBase) || (null == multipliers) || (0 == multipliers.Length))
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetMultipliers(multipliers);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// False covers both "not reversed" and a failed read.
        /// </summary>
        public bool GetIsReverse()
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.GetIsReverse();
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Forwards the flag and requests a redraw unless the call throws.
        /// </summary>
        public bool SetIsReverse(bool reverse)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetIsReverse(reverse);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Returns the SDK's separator value, with -1 as the failure value.
        /// </summary>
        public int GetSeparator()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int nRet = -1;
            try
            {
                nRet = _bPACBase.GetSeparator();
            }
            catch (Exception e)
            {
            }

            return nRet;
        }

        /// <summary>
        /// Forwards the separator unchecked.
        /// </summary>
        public bool SetSeparator(int separator)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetSeparator(separator);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Uses the same dynamic read as GetModuleLength, on bcaBlockLength.
        /// </summary>
        public int GetBlockLength()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int nRet = -1;
            try
            {
                dynamic objRet = _bPACBase.GetCableAttribute(bpaccable.CableAttribute.bcaBlockLength);
                if (null != objRet)
                {
                    nRet = (int)objRet;
                }
            }
            catch (Exception e)
            {
            }

            return nRet;
        }

        /// <summary>
        /// Writes bcaBlockLength unchanged. No range check.
        /// </summary>
        public bool SetBlockLength(int blockLength)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetCableAttribute(bpaccable.CableAttribute.bcaBlockLength, blockLength);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// A plain cast without the null test the dynamic getters use. A null or incompatible
        /// attribute throws and gives -1.
        /// </summary>
        public int GetBlockType()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int nRet = -1;
            try
            {
                nRet = (int)_bPACBase.GetCableAttribute(bpaccable.CableAttribute.bcaBlockType);
            }
            catch (Exception e)
            {
            }

            return nRet;
        }

        /// <summary>
        /// The int is written to bcaBlockType unchecked.
        /// </summary>
        public bool SetBlockType(int blockType)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetCableAttribute(bpaccable.CableAttribute.bcaBlockType, blockType);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Same cast-and-swallow pattern as GetBlockType, on bcaSequenceType.
        /// </summary>
        public int GetSequenceType()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int nRet = -1;
            try
            {
                nRet = (int)_bPACBase.GetCableAttribute(bpaccable.CableAttribute.bcaSequenceType);
            }
            catch (Exception e)
            {
            }

            return nRet;
        }

        /// <summary>
        /// Writes bcaSequenceType unchanged and requests a redraw unless the call throws.
        /// </summary>
        public bool SetSequenceType(int sequenceType)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetCableAttribute(bpaccable.CableAttribute.bcaSequenceType, sequenceType);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// -1 is also the failure value, so a start value of -1 cannot be told apart from a failed
        /// read.
        /// </summary>
        public int GetStartValue()
        {
            if (null == _bPACBase)
            {
                return -1;
            }

            int nRet = -1;
            try
            {
                nRet = (int)_bPACBase.GetCableAttribute(bpaccable.CableAttribute.bcaStartValue);
            }
            catch (Exception e)
            {
            }

            return nRet;
        }

        /// <summary>
        /// Writes bcaStartValue unchanged. No range check.
        /// </summary>
        public bool SetStartValue(int startValue)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                bRet = _bPACBase.SetCableAttribute(bpaccable.CableAttribute.bcaStartValue, startValue);

                updatePreviewFlag = true;
            }
            catch (Exception e)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Returns the cached index without checking it. It is -1 before Initial and can be stale
        /// after a change the setters above do not track.
        /// </summary>
        public int GetSelectedObjectIndex()
        {
            return selectedIndex;
        }

        public bool SetSelectedObjectIndex(int i)
        {
            if (null == _bPACBase)
            {
                return false;
            }

            bool bRet = false;
            // The bound is the SDK's raw object count, not the per-type count from
            // GetTextObjectCount.
            if ((i >= 0) && (i < _bPACBase.GetTextObjectCount()))
            {
                // An index outside the range leaves selectedIndex and the changed flag untouched,
                // and false is returned.
                selectedIndex = i;

                selectedIndexChanged = true;

                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// Read-and-clear, the same as the preview flag.
        /// </summary>
        public bool GetSelectedTextObjectChangedFlag()
        {
            // Same read-and-clear logic as GetUpdatePreviewFlag, but for selection changes made
            // through SetSelectedObjectIndex.
            bool bRet = false;
            if (selectedIndexChanged)
            {
                selectedIndexChanged = false;
                bRet = true;
            }
            else
            {
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Order matters: "FL " is tested before the " x " check, so FL names containing " x "
        /// still classify as FL. Any other name containing " x " is invalid, even when it starts
        /// with "HS ". Throws if mediaName is null.
        /// </summary>
        public static MediaType GetMediaType(string mediaName)
        {
            // StartsWith and Contains are case-sensitive here, so "fl " does not match the FL
            // prefix.
            if (mediaName.StartsWith("FL "))
            {
                return MediaType.FL;
            }
            else if (mediaName.Contains(" x "))
            {
                return MediaType.InvalidMediaType;
            }
            else if (mediaName.StartsWith("HS "))
            {
                return MediaType.HS;
            }
            else if (mediaName.StartsWith("Φ ") || mediaName.StartsWith("PVC Dia ") || mediaName.StartsWith("F "))
            {
                return MediaType.PVC;
            }
            else
            {
                // For example, "12mm" matches no prefix and contains no " x ", so it is Normal.
                // "HS 1 x 2" is Invalid.
                return MediaType.Normal;
            }
        }

        /// <summary>
        /// CableFlag falls to the default and maps to Normal, while DiecutFlag maps to FL. General,
        /// FacePlate, CableWrap, PatchPanel and PunchDownBlock also map to Normal.
        /// </summary>
        private static MediaType GetMediaType(CableTypeEx cableType)
        {
            switch (cableType)
            {
                case CableTypeEx.HeatShrinkTube:
                    return MediaType.HS;

                case CableTypeEx.PVCTube:
                    return MediaType.PVC;

                case CableTypeEx.DiecutFlag:
                    return MediaType.FL;

                case CableTypeEx.InvalidCableType:
                    return MediaType.InvalidMediaType;

                default:
                    break;
            }

            return MediaType.Normal;
        }

        /// <summary>
        /// Builds a List.FindAll predicate that classifies each name with GetMediaType(string) and
        /// compares the result with the given type.
        /// </summary>
        private static Predicate<string> CheckMediaType(MediaType mediaType)
        {
            return delegate(string str) {
                return GetMediaType(str) == mediaType;
            };
        }

        /// <summary>
        /// Filters the cached names for the current unit down to those matching the cable type's
        /// media kind. Names containing " x " (other than FL) classify as Invalid, so none of the
        /// filters here keep them.
        /// </summary>
        public List<string> GetPrinterSupportedMediaNames()
        {
            if (null == _bPACBase)
            {
                return null;
            }

            List<string> filteredMediaNames = null;
            try
            {
                CableTypeEx cableType = GetCableType();
                if (CableTypeEx.InvalidCableType == cableType)
                {
                    return null;
                }

                // 已不考虑页面的横向与纵向，直接以印刷类型区分
                MediaType mediaType = GetMediaType(cableType);
                // If the cached list is null, FindAll below throws and the catch returns null.
                List<string> avaMediaNames = GetSupportedMediaNames();
                if (MediaType.InvalidMediaType != mediaType)
                {
                    // Falls back to Normal media when the printer offers none of the cable type's
                    // own kind.
                    filteredMediaNames = avaMediaNames.FindAll(CheckMediaType(mediaType));
                    // For example, a heat shrink cable type on a printer with no "HS " names gets
                    // the Normal names instead.
                    if (0 == filteredMediaNames.Count)
                    {
                        filteredMediaNames = avaMediaNames.FindAll(CheckMediaType(MediaType.Normal));
                    }
                }
                else
                {
                    filteredMediaNames = avaMediaNames.FindAll(CheckMediaType(MediaType.Normal));
                }
            }
            catch (Exception e)
            {
                // Any failure from GetCableType onward gives null rather than a partial list.
                return null;
            }

            return filteredMediaNames;
        }

        /// <summary>
        /// Maps a key to the element at the same position in a parallel list. It returns
        /// default(T2) on a length mismatch or a missing key, since IndexOf returns -1 and the
        /// indexer then throws.
        /// </summary>
        private static T2 listMapping<T1, T2>(T1 key, List<T1> list1, List<T2> list2)
        {
            try
            {
                if (list1.Count != list2.Count)
                {
                    return default(T2);
                }

                // A key not found gives IndexOf -1, and the indexer throws, which the catch turns
                // into default(T2). With duplicate keys, the first match wins.
                return list2[list1.IndexOf(key)];
            }
            catch (Exception e)
            {
                return default(T2);
            }
        }

        /// <summary>
        /// Converts a metric name to the inch name at the same position. For example, MM [a, b] and
        /// inch [a', b'] map b to b'. An unknown name gives null.
        /// </summary>
        public string GetMediaName4InchByMM(string mediaNameMM)
        {
            return listMapping(mediaNameMM, mediaNameMMList, mediaNameInchList);
        }

        /// <summary>
        /// The reverse lookup, from an inch name to the metric name at the same position.
        /// </summary>
        public string GetMediaName4MMByInch(string mediaNameInch)
        {
            return listMapping(mediaNameInch, mediaNameInchList, mediaNameMMList);
        }

        /// <summary>
        /// Pairs cached IDs with the names for the given unit. A unit other than MM or Inch gets an
        /// empty list, and the lookup then returns null.
        /// </summary>
        public string GetMediaNameById(int mediaId, UnitType unitType)
        {
            return listMapping(mediaId, mediaIdList, GetSupportedMediaNamesByUnit(unitType));
        }

        /// <summary>
        /// Returns the unit stored by SetUnitType, MM unless changed.
        /// </summary>
        public UnitType GetUnitType()
        {
            return unitType;
        }

        /// <summary>
        /// Only switches which cached list GetSupportedMediaNames returns. No reload, no SDK call
        /// and no preview refresh.
        /// </summary>
        public void SetUnitType(UnitType unitType)
        {
            this.unitType = unitType;
        }

        /// <summary>
        /// Lets the GUI force a redraw without changing anything. The flag is cleared by the next
        /// GetUpdatePreviewFlag.
        /// </summary>
        public void SetUpdatePreviewFlag()
        {
            updatePreviewFlag = true;
        }

        /// <summary>
        /// With no current media name, any cable type is accepted.
        /// </summary>
        public bool CheckCableType(CableTypeEx cableType)
        {
            string curMediaName = GetCurrentMediaName();
            if (string.IsNullOrEmpty(curMediaName))
            {
                return true;
            }
            else
            {
                // Compares the name's classification with the cable type's. For example,
                // DiecutFlag with an "FL " media gives FL against FL, which is true. CableFlag
                // with the same media gives Normal against FL, which is false.
                return (GetMediaType(curMediaName) == GetMediaType(cableType));
            }
        }
    }
}
