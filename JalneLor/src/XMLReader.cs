/*
 * Loads the program's XML settings and text files into typed objects through XmlSerializer.
 * GetConfigData<T> opens a file for reading, deserializes it into the caller's variable and
 * reports success as a bool instead of throwing. The other classes are the shapes those files are
 * read into. Each root class is bound to a "Brother" root element and holds a list of entries read
 * from repeated child elements. Most entries are told apart by a Language attribute; CustomizeWnd
 * entries use a Template attribute instead.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;

namespace JalneLor
{
    /// <summary>
    /// Stateless helper: its one method is static, so nothing is shared between calls and no
    /// instance is needed.
    /// </summary>
    public class XMLReader
    {
        #region * 取得 設定檔 資訊：GetConfigData(pathXML,ref ConfigurationFileData)
        /// <summary>
        /// 功能：取得 設定檔 資訊 ；
        ///       備註：在本檔案內要有 宣告 XmlRoot (EX:[XmlRoot("Brother")]) 及與設定檔內的 XML 檔對應的 Class
        /// </summary>
        /// <param name="pathXML">設定檔檔名包含路徑</param>
        /// <param name="ConfigurationFileData">宣告 為與設定檔內的 XML 檔對應的 Class EX:ConfigInfoData 的 變數 </param>
        /// <returns>true:取得資料是成功； false:取得資料是失敗；</returns>
        static public bool GetConfigData<T>(string pathXML, ref T ConfigurationFileData)
        {
            // The ref variable is reset before any file access, so on failure the caller holds
            // default(T) (null for these classes), not older data. Callers must check the return
            // value before using the variable.
            try
            {
                // 清除舊資料
                ConfigurationFileData = default(T);

                // 讀取設定檔
                XmlSerializer ser = new XmlSerializer(typeof(T));
                // FileMode.Open throws if the file is missing. The using block closes the stream
                // even when Deserialize throws, so a failed read leaves no file handle open.
                using (FileStream fs = new FileStream(pathXML, FileMode.Open, FileAccess.Read))
                {
                    // Deserialize throws when the root element name or the content does not match
                    // T, and the throw is caught below. The variable is assigned only after a
                    // complete read, so a partial object is never handed back.
                    ConfigurationFileData = (T)ser.Deserialize(fs);
                }

                return true;
            }
            catch (Exception)
            {
                // Every exception ends here: a bad path, denied access, malformed XML or a type
                // mismatch. The cause is discarded and only false comes back.
                return false;
            }
        }
        #endregion
    }


    //-------------------------------------------------
    // XML 讀取
    // 說明書5.7
    [XmlRoot("Brother")]
    public class ConfigInfoData
    {
        /// <summary>
        /// Read from the text of a child element of the same name. If the element is absent, the
        /// field stays null.
        /// </summary>
        public String CurrentLanguage;     // 設定檔目前語系
        /// <summary>
        /// Without an XmlElement attribute, a list is read from a wrapper element with this name
        /// whose items are &lt;string&gt; children.
        /// </summary>
        public List<String> SerialNumberColor;
        /// <summary>
        /// Entries sit directly under the root as repeated &lt;ConfigInfoData&gt; elements with no
        /// wrapper. Because the element name is set here, renaming the field does not change the
        /// XML.
        /// </summary>
        [XmlElement("ConfigInfoData")]
        public List<ConfigInfo> ConfigInfoList;
    }

    public class ConfigInfo
    {
        /// <summary>
        /// Read from an attribute on the entry element, not from a child element.
        /// </summary>
        [XmlAttribute]
        public string Language;
        [XmlAttribute]
        public string Text;
        public string FontType;
        public string TemplateFile;
        /// <summary>
        /// A nested element whose contents are mapped by ConfigInfo_CableType.
        /// </summary>
        public ConfigInfo_CableType CableType;
        public ConfigInfo_UnitType UnitType;
        /// <summary>
        /// A wrapper element with &lt;int&gt; children. Any item that is not a valid integer fails
        /// the whole read, and GetConfigData then returns false.
        /// </summary>
        public List<int> FontSize;
        public List<int> ModularNum;
        public List<String> MeasureUnit;
        public List<String> Delimiter;
        public List<String> Modulartype;
        public List<String> Ordertype;
        public List<String> OpenFileTypeDB;
        public List<String> OpenFileType;
        public List<String> SaveFileType;
        public List<String> AWGData;
    }

    public class ConfigInfo_CableType
    {
        /// <summary>
        /// Items are repeated &lt;CableTypeInfo&gt; elements directly inside &lt;CableType&gt;,
        /// with no extra wrapper.
        /// </summary>
        [XmlElement("CableTypeInfo")]
        public List<ConfigInfo_CableTypeInfo> CableTypeInfo;
    }

    public class ConfigInfo_CableTypeInfo
    {
        /// <summary>
        /// Name comes from an attribute, while Title comes from a child element.
        /// </summary>
        [XmlAttribute]
        public string Name;
        public String Title;
    }

    public class ConfigInfo_UnitType
    {
        /// <summary>
        /// Plain text of the &lt;MM&gt; and &lt;Inch&gt; child elements; an absent element leaves
        /// null.
        /// </summary>
        public String MM;
        public String Inch;
    }

    //-------------------------------------------------
    // UIString.xml
    // 說明書5.11
    [XmlRoot("Brother")]
    public class UIStringData
    {
        /// <summary>
        /// Each language's strings come from one repeated &lt;UIStringData&gt; element directly
        /// under the root.
        /// </summary>
        [XmlElement("UIStringData")]
        public List<UIString> UIStringList;
    }

    public class UIString
    {
        /// <summary>
        /// Attribute that tells the language blocks apart. Nothing here checks that its values are
        /// unique.
        /// </summary>
        [XmlAttribute]
        public string Language;
        /// <summary>
        /// Each field is read from a child element with exactly the same case-sensitive name; for
        /// example, NO needs &lt;NO&gt;. Any element not present in the file leaves its field null
        /// rather than causing an error.
        /// </summary>
        public string AppName;
        public string Yes;
        public string NO;
        public string OK;
        public string Cancel;
        public string Print;
        public string Printer;
        public string PrintOption;
        public string MainMenuFile;
        public string MainMenuFile_NewFile;
        public string MainMenuFile_OpenFile;
        public string MainMenuFile_Save;
        public string MainMenuFile_SaveAs;
        public string MainMenuFile_Print;
        public string MainMenuFile_Quit;
        public string MainMenuFile_OpenFileDialogTitle;
        public string MainMenuFile_SaveFileDialogTitle;
        public string MainMenuTransfer;
        public string MainMenuToolOptions;
        public string MainMenuToolOptions_Options;
        public string MainMenuToolOptions_Information;
        public string SelectCableTypeDlg_Title;
        public string SelectCableTypeDlg_NewFile;
        public string SelectCableTypeDlg_Printer;
        public string SelectCableTypeDlg_IsNotDisplay;
        public string ToolOptions_Title;
        public string ToolOptions_Language_Title;
        public string ToolOptions_Restart_Intro;
        public string ToolOptions_UnitType_Title;
        public string ToolOptions_UnitType_MM;
        public string ToolOptions_UnitType_Inch;
        public string ToolOptions_DBConnectMode_Title;
        public string ToolOptions_DBConnectMode_RangeSelection;
        public string ToolOptions_DBConnectMode_BindingColumn;
        public string ToolOptions_Google_Title;
        public string ToolOptions_Google_TextBox;
        public string ToolOptions_Google_IsSend;
        public string ToolOptions_IsNotDisplay;
        public string LabelSetting_Title;
        public string LabelSetting_MediaCheck;
        public string LabelSetting_Width;
        public string LabelSetting_Auto;
        public string LabelSetting_BlockLength;
        public string LabelSetting_FlagLength;
        public string LabelSetting_LabelLength;
        public string LabelSetting_BlockSize;
        public string LabelSetting_MeasureUnit;
        public string LabelSetting_CableDiameter;
        public string LabelSetting_ModuleWidth;
        public string LabelSetting_Modulartype;
        public string LabelSetting_Ordertype;
        public string LabelSetting_StartValue;
        public string LabelSetting_TubeDiameter;
        public string LabelSetting_Options;
        public string LabelSetting_Orientation;
        public string LabelSetting_TextOrientation;
        public string LabelSetting_FlagLayout;
        public string LabelSetting_Horizontal;
        public string LabelSetting_Vertical;
        public string LabelSetting_RepeatText;
        public string LabelSetting_Reverse;
        public string LabelSetting_Delimiter;
        public string LabelSetting_PortSize;
        public string TextSetting_IsUsePrinterFont;
        public string TextSetting_DataBase;
        public string TextSetting_SerialNumberSetting;
        public string Multipliers_Title;
        public string Multipliers_BlockNumber;
        public string Multipliers_PortSize;
        public string SerialNumber_Title;
        public string SerialNumberNotice_Title;
        public string SerialNumberNotice_Intro;
        public string SerialNumberSetting_RangeIntro;
        public string SerialNumberSetting_StepIntro;
        public string SerialNumberSetting_RepeatIntro;
        public string SerialNumberSetting_H8;
        public string SerialNumberSetting_H8Intro;
        public string SerialNumberSetting_H10;
        public string SerialNumberSetting_H10Intro;
        public string SerialNumberSetting_H16;
        public string SerialNumberSetting_H16Intro;
        public string SerialNumberSetting_Reset;
        public string SerialNumberSetting_Title;
        public string SerialNumberSetting_RangePreview;
        public string SerialNumberSetting_StepPreview;
        public string SerialNumberSetting_RepeatPreview;
        public string SerialNumberSetting_Range;
        public string SerialNumberSetting_Step;
        public string SerialNumberSetting_Repeat;
        public string SerialNumberSetting_Type;
        public string SerialNumberSetting_From;
        public string SerialNumberSetting_To;
        public string DataBase_Title;
        public string DataBase_NoBind;
        public string DataBase_Sheet;
        public string DataBase_Column;
        public string DataBase_Copies;
        public string DataBase_SelectAll;
        public string DataBase_SetCopies;
        public string DataBaseOpen_OpenFileDialogTitle;
        public string DataBaseOpen_Title;
        public string DataBaseOpen_Browse;
        public string DataBaseOpen_FileName;
        public string DataBaseOpen_1stRowAsColumn;
        public string DataBaseOpen_AutoMatch;
        public string PrintWnd;
        public string PrintWnd_Printer;
        public string PrintWnd_PrinterName;
        public string PrintWnd_Option;
        public string PrintWnd_Location;
        public string PrintWnd_CutOptions_AutoCut;
        public string PrintWnd_CutOptions_HalfCut;
        public string PrintWnd_CutOptions_ChainPrinting;
        public string PrintWnd_CutOptions_SpecialTape;
        public string PrintWnd_CutOptions_MirrorPrinting;
        public string PrintWnd_CutOptions_CutMark;
        public string PrintWnd_CutOptions_Quality;
        public string PrintWnd_CopyCountTitle;
        public string PrintWnd_CopyCount;
        public string PrintWnd_RecordRange;
        public string PrintWnd_AllRecords;
        public string PrintWnd_CurrentRecord;
        public string PrintWnd_MarkedRecord;
        public string PrintWnd_CustomRange;
        public string PrintWnd_RangeFrom;
        public string PrintWnd_RangeTo;
        public string PrintWnd_RangeEvery;
        public string PrintWnd_RangeRecords;
        public string PrintWnd_RecordCountTitle;
        public string PrintWnd_RecordCount;
        public string PrintWnd_Print;
        public string TransferWnd_Title;
        public string TransferWnd_Intro;
        public string TransferWnd_DataBase;
        public string TransferWnd_Transfer;
        public string AboutWnd_Info;
        public string AboutWnd_Link;
    }

    //-------------------------------------------------
    // Dialog.xml
    // 說明書5.13
    [XmlRoot("Brother")]
    public class CustomizeWnd
    {
        /// <summary>
        /// Reads repeated elements with exactly this spelling under the root. The XML must match
        /// this string, not the field name.
        /// </summary>
        [XmlElement("AttibuteCtrl")]
        public List<CustomizeWnd_AttibuteCtrl> AttibuteCtrl;
    }

    public class CustomizeWnd_AttibuteCtrl
    {
        /// <summary>
        /// Template is an attribute, while Name and CtrlType are child elements.
        /// </summary>
        [XmlAttribute]
        public string Template;
        public String Name;
        public String CtrlType;
    }

    //-------------------------------------------------
    // ErrorMsg.xml
    // 說明書5.15
    [XmlRoot("Brother")]
    public class ErrorMsgMgr
    {
        /// <summary>
        /// One repeated &lt;ErrorMsg&gt; element per entry, with no wrapper. The field shares its
        /// name with its element type.
        /// </summary>
        [XmlElement("ErrorMsg")]
        public List<ErrorMsg> ErrorMsg;
    }

    public class ErrorMsg
    {
        [XmlAttribute]
        public string Language;
        /// <summary>
        /// Messages map to child elements with exactly matching names, including case such as
        /// bPACNotInstalled. A missing element leaves null.
        /// </summary>
        public string OpenLBXFileFailed;
        public string SaveLBXFileFailed;
        public string UsablePrinterNotFound;
        public string PrinterNotAvailiable;
        public string UsableFontFamilyNotFound;
        public string PrinterOfflineOrMediaFailed;
        public string bPACNotInstalled;
        public string Transfer_PrinterNotSupported;
        public string Transfer_PrinterNotConnected;
        public string Transfer_Failed;
        public string Serial_TextInvalid;
        public string Serial_SelectionExist;
        public string Serial_CloseDataBase;
        public string Serial_FullUsed;
        public string Serial_StartOrEndInvalid;
        public string DataBase_OpenFailed;
        public string DataBase_FileNotFound;
        public string DataBase_CloseSerialData;
        public string DataBase_SameSheetName;
        public string FromToNumberInvalid;
        public string Print_InvalidCopyNumber;
        public string Print_InvalidRangeNumber;
        public string Print_PageLimitExceeded;
        public string Print_PrintFailed;
        public string Print_DriverDamaged;
        public string Print_MediaTypeNotMatch;
        public string Drog_FormatIncorrect;
    }

    //-------------------------------------------------
    // QuestionMsg.xml
    // 說明書5.16
    [XmlRoot("Brother")]
    public class QuestionMsgMgr
    {
        /// <summary>
        /// Repeated &lt;QuestionMsg&gt; elements directly under the root.
        /// </summary>
        [XmlElement("QuestionMsg")]
        public List<QuestionMsg> QuestionMsg;
    }

    public class QuestionMsg
    {
        [XmlAttribute]
        public string Language;

        /// <summary>
        /// Title comes from an attribute on the entry element, alongside Language. The message
        /// texts below are child elements.
        /// </summary>
        [XmlAttribute]
        public string Title;
        public string SaveLBXFile;
        public string Serial_Closing;
        public string DataBase_Closing;
        public string DataBase_Changing;
    }

    //-------------------------------------------------
    // NoticeMsg.xml
    // 說明書5.15
    [XmlRoot("Brother")]
    public class NoticeMsgMgr
    {
        /// <summary>
        /// Repeated &lt;NoticeMsg&gt; elements directly under the root.
        /// </summary>
        [XmlElement("NoticeMsg")]
        public List<NoticeMsg> NoticeMsg;
    }

    public class NoticeMsg
    {
        [XmlAttribute]
        public string Language;

        /// <summary>
        /// As in QuestionMsg, Title is an attribute and the notice texts are child elements.
        /// </summary>
        [XmlAttribute]
        public string Title;
        public string Transfer_Succeeded;
        public string DataBase_SearchFinished;
    }
}
