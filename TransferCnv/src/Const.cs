using System;
using System.Linq;

namespace TransferCnv
{
    class Const
    {
        /// <summary>
        ///  NO error.
        /// </summary>
        public const uint TR_ERR_SUCCESS = 0;
        /// <summary>
        ///  Driver is under construction.
        /// </summary>
        public const uint TR_ERR_INITPRINTER = 1;
        /// <summary>
        ///  Initialization is not performed.
        /// </summary>
        public const uint TR_ERR_NOTINIT = 2;
        /// <summary>
        ///  Error in sending to a printer.
        /// </summary>
        public const uint TR_ERR_WRITEERR = 3;
        /// <summary>
        /// Error in receiving from a printer.
        /// </summary>
        public const uint TR_ERR_READERR = 4;
        /// <summary>
        ///  Connection time-out.
        /// </summary>
        public const uint TR_ERR_TIMEOUT = 5;
        /// <summary>
        ///  The prescribed number of bytes from time-out with printer cannot be sent.
        /// </summary>
        public const uint TR_ERR_SETBLOCK = 6;
        /// <summary>
        ///  Notification with printer cannot be sent.
        /// </summary>
        public const uint TR_ERR_TRANSNOTICE = 7;
        /// <summary>
        ///  Cancelled by a callback.
        /// </summary>
        public const uint TR_ERR_CANCEL = 8;


        //TR_KIND
        public const UInt16 TR_KIND_SYSTEM =0x0000;        //unused
        /// <summary>
        /// The kind codes are carried in the high byte. TransferProc writes only that byte into the
        /// PD3 header.
        /// </summary>
        public const UInt16 TR_KIND_TEMPLATE =0x0100;      //Template
        public const UInt16 TR_KIND_DATABASE =0x0200;      //Database
        public const UInt16 TR_KIND_FONT =0x0300;          //Bitmap Font
        public const UInt16 TR_KIND_SYMBOL =0x0400;        //Symbol
        public const UInt16 TR_KIND_MEMORY =0x0500;        //operation memory
        public const UInt16 TR_KIND_PROGRAM =0x0600;       //unused
        public const UInt16 TR_KIND_MACRO =0x0700;         //unused
        public const UInt16 TR_KIND_USERCHR =0x0800;       //Code User character set
        public const UInt16 TR_KIND_USERMSG =0x0900;       //unused
        public const UInt16 TR_KIND_BLF =0x0A00;           //unused
        public const UInt16 TR_KIND_BIN =0x0B00;           //setting information (Bin) and TrueType Font

        /// <summary>
        /// The nKind values equal the high byte of the TR_KIND codes times 0x40, for example 0x02
        /// becomes 0x080. They match a file header's DataKind shifted right by two.
        /// </summary>
        public const int nKindSystem = 0x000;
        public const int nKindTemplate = 0x040;
        public const int nKindDatabase = 0x080;
        public const int nKindFont = 0x0C0;
        public const int nKindSymbol = 0x100;
        public const int nKindMemory = 0x140;
        public const int nKindProgram = 0x180;
        public const int nKindMacro = 0x1C0;
        public const int nKindUserChar = 0x200;
        public const int nKindUserMsg = 0x240;
        public const int nKindUPreset = 0x280;
        public const int nKindBin = 0x2C0;

        /// <summary>
        /// Timeout in milliseconds for each file list request.
        /// </summary>
        public const int GetFileListTimeOut = 30000;

        /// <summary>
        /// {0} is replaced with the port name. The key exists only for Standard TCP/IP ports, and
        /// its presence is what marks a printer as networked.
        /// </summary>
        public static string PRINTER_INFO_PATH_IN_REGEDIT = "System\\CurrentControlSet\\control\\Print\\Monitors\\Standard TCP/IP Port\\Ports\\{0}";


        /// <summary>
        /// Printer status
        /// </summary>
        public static readonly uint[] OID_PRINTER_TR_STATUS = { 1, 3, 6, 1, 4, 1, 2435, 3, 3, 9, 1, 6, 3, 0 };

        /// <summary>
        /// Storage count/number of file
        /// </summary>
        public static readonly uint[] OID_PRINTER_TR_NUM = { 1, 3, 6, 1, 4, 1, 2435, 3, 3, 9, 1, 6, 4, 0 };
    }

    /// <summary>
    /// Commands of the converter's QueryInfo: set the label language, or ask whether paths go
    /// to it as wide strings (a result above 0 selects its W entry points).
    /// </summary>
    enum QueryInfoKind : uint
    {
        Language,
        WCHARToChar
    }

    /// <summary>
    /// Results of the transfer driver calls, after the TR_ERR codes above: a list call without a
    /// buffer answers TRDataTooSmall with the count it needs.
    /// </summary>
    enum TR_ERR_Type : uint
    {
        TRSuccess = Const.TR_ERR_SUCCESS,
        TRDataTooSmall = Const.TR_ERR_CANCEL + 1
    }
}
