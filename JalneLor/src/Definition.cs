using System;
using System.Runtime.InteropServices;

namespace JalneLor
{
    /// <summary>
    /// Events that child windows and controls send to the main window through its WndEventProc.
    /// </summary>
    public enum WndEvent
    {
        None,
        RefreshTextObject,
        AttributeChanged4PunchDownBlock,
        SerialNumberWndClosed,
        SetSelectedTextObject,
        SetTextObjectContentByIndex,
        SerialNumberRTBKeyEvent4Ctrl,
        UpdateLabelLength4WithAutoValue,
        SetNull2PopupWnd,
        DataBaseBtnClick,
        CheckMediaNameInCurPrinter,
        UpdateFlagLayout
    }

    public delegate object WndEventProc(WndEvent wndEvent, object param);
    public delegate void StartUpProc();
    public delegate object lpfnMethod4LoadingDlg(object param);
    public delegate void UpdateBaseValue(double baseValue);
    public delegate void SetText4TextObject(string text);
    public delegate void RepairSerialNumberEventProc();
    public delegate int EnumFontExDelegate(ref EnumLogFontEx lpelfe, IntPtr lpntme, int FontType, int lParam);

    /// <summary>
    /// How a database is joined to the label: columns bound to text objects, or a range of cells.
    /// </summary>
    public enum DatabaseConnectionMode
    {
        BindingColumn,
        RangeSelect
    }

    public enum Radix
    {
        Invalid,
        Oct,
        Dec,
        Hex
    }

    /// <summary>
    /// GDI character sets, as LOGFONT's lfCharSet holds them.
    /// </summary>
    public enum FontCharSet : byte
    {
        DEFAULT_CHARSET = 1,
        SYMBOL_CHARSET = 2,
        SHIFTJIS_CHARSET = 128,
        HANGEUL_CHARSET = 129,
        GB2312_CHARSET = 134,
        CHINESEBIG5_CHARSET = 136
    }

    public enum LegalDirectory
    {
        Availible,
        Empty,
        NotExist,
        IllegalCharacters
    }

    public enum TRDRV_TRCheckSupportPrinterResult : uint
    {
        TR_CSP_RES_NOTSUPPORT = 0
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class LogFont
    {
        public int lfHeight;
        public int lfWidth;
        public int lfEscapement;
        public int lfOrientation;
        public int lfWeight;
        public byte lfItalic;
        public byte lfUnderline;
        public byte lfStrikeOut;
        public FontCharSet lfCharSet;
        public byte lfOutPrecision;
        public byte lfClipPrecision;
        public byte lfQuality;
        public byte lfPitchAndFamily;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string lfFaceName;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct EnumLogFontEx
    {
        public LogFont elfLogFont;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string elfFullName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string elfStyle;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string elfScript;
    }

    /// <summary>
    /// Millimetres to dots of 1/72 inch, so 20 mm give the library units (1/1440 inch) of one mm.
    /// </summary>
    public class mm
    {
        public static readonly mm Instance = new mm();
        public double Millimeters2Dots(double millimeters) { return millimeters * 72 / bPACEx4DORRAVEL.Constant.MM_PER_INCH; }
    }

    /// <summary>
    /// Inches to dots of 1/72 inch, so 20 inches give the library units (1/1440 inch) of one inch.
    /// </summary>
    public class Inch
    {
        public static readonly Inch Instance = new Inch();
        public double Inches2Dots(double inches) { return inches * 72; }
    }
}
