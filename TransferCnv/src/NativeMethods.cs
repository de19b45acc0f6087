/*
 * Declares the native entry points the program uses for file conversion, printer transfer and
 * status queries, along with the fixed error texts and the fixed-layout file header that go with
 * them. Conversion goes through TrCnv.dll (PAF or CSV to PD3, then PD3 to BLF). Network transfer
 * goes through pttmnet.dll and ptfilontm.dll, and local printer transfer through TRDRV.dll.
 * winspool.drv and kernel32 supply printer handles and INI settings. NativeMethods and
 * TransferErrorCode hold no state; native sends report progress back through CallbackDelegate.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using System.Text;

namespace TransferCnv
{
	/// <summary>
	/// The runtime builds a native thunk for each delegate passed to SendFileLk or TRSendFileEx, so
	/// the caller must keep its own reference to the delegate alive for as long as native code may
	/// invoke it; a collected delegate cannot be called back.
	/// </summary>
	internal delegate bool CallbackDelegate(int iPercent);

	/// <summary>
	/// Fixed message texts, one for each failing step of printer setup, file conversion, address
	/// lookup, port locking and sending, with OKEY for success.
	/// </summary>
	internal class TransferErrorCode
	{
		public const string OKEY = "OK!";
		public const string INITIAL_PRINTER_FAILED = "Initial Printer Failed!";
		public const string GENERATE_PAF_FILE_FAILED = "Generate PAF file failed!";
		public const string CONVERT_PAF_FILE_TO_PD3_FILE_FAILED = "Convert PAF file to PD3 file failed!";
		public const string GENERATE_CSV_FILE_FAILED = "Generate CSV file failed!";
		public const string CONVERT_CSV_FILE_TO_PD3_FILE_FAILED = "Convert CSV file to PD3 file failed!";
		public const string CONVERT_PD3_FILE_TO_BLF_FILE_FAILED = "Convert PD3 file to PAF file failed!";
		public const string GET_PRINTER_IP_ADDRESS_FAILED = "Get Printer IP address Failed!";
		public const string PTTMNET_OPEN_FAILED = "pttmnet.Open() failed!";
		public const string GET_PRINTER_STATUS_FAILED = "Get Printer status failed.";
		public const string INVALID_NETWORK_PRINTER_FAILED = "Initial network Printer failed!";
		public const string NETWORK_PRINTER_ISNOTREADY = "Network printer is not ready!";
		public const string PTTMNET_LOCKPORT_FAILED = "pttmnet.LockPort() failed!";
		public const string SEND_INITIAL_CMD_2_PRINTER_FAILED = "Send initial cmd to printer failed.";
		public const string PTTMNET_UNLOCKPORT_FAILED = "pttmnet.UnlockPort() failed!";
		public const string SEND_BLF_FILE_FAILED = "Send BLF file failed!";
		public const string PTTMNET_SENDFILELK_TIMEOUT = "pttmnet.SendFileLk timeout.";
	}

	/// <summary>
	/// The sequential layout sums as follows: six single bytes, a short and four ushorts make 16
	/// bytes; a uint adds 4 and the 8-byte FILETIME brings it to 28. The inline arrays then add
	/// 4+16+16+5+7+52 = 100, so the struct marshals to 128 bytes. Each array field must hold
	/// exactly its SizeConst length before marshalling, or the marshaller throws.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	internal struct PtTrFileHeader
	{
		public byte HeaderMark;
		public byte HeaderSize;
		public byte SeriesCode;
		public byte MachineCode;
		public byte CountryCode;
		public byte NotUsed;
		public short DataKind;
		public ushort DataIndex;
		public ushort DataAttr;
		public ushort FuncKey;
		public ushort ChkSum;
		public uint DataSize;
		/// <summary>
		/// FILETIME is two 32-bit halves forming the Windows count of 100-nanosecond intervals
		/// since 1601.
		/// </summary>
		public System.Runtime.InteropServices.ComTypes.FILETIME UpdateTime;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] Reserved1;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] Name;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] Reserved2;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public byte[] Version;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
		public byte[] Spec;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 52)]
		public byte[] Reserved3;
	}

	internal class NativeMethods
	{
		#region TrCnv.dll

		/// <summary>
		/// This is an ANSI export. With BestFitMapping off and ThrowOnUnmappableChar on, a printer
		/// name with characters outside the system code page raises ArgumentException instead of
		/// being silently altered.
		/// </summary>
		[DllImport("TrCnv.dll", EntryPoint = "Initialize", BestFitMapping = false, ThrowOnUnmappableChar = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool TrCnv_Initialize([MarshalAs(UnmanagedType.LPStr)] string strPrinterName);

		[DllImport("TrCnv.dll", EntryPoint = "QueryInfo")]
		public static extern int TrCnv_CnvQueryInfo(uint command, uint wParam, uint lParam);

		/// <summary>
		/// The W entries take UTF-16 paths, so any file name passes unchanged, while their ANSI
		/// twins need paths representable in the system code page and throw otherwise.
		/// </summary>
		[DllImport("TrCnv.dll", EntryPoint = "CnvPafToPd3W")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool TrCnv_CnvPafToPd3W([MarshalAs(UnmanagedType.LPWStr)]string strPafPath, [MarshalAs(UnmanagedType.LPWStr)]string strPd3Path);

		[DllImport("TrCnv.dll", EntryPoint = "CnvPafToPd3", BestFitMapping = false, ThrowOnUnmappableChar = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool TrCnv_CnvPafToPd3([MarshalAs(UnmanagedType.LPStr)]string strPafPath, [MarshalAs(UnmanagedType.LPStr)]string strPd3Path);

		[DllImport("TrCnv.dll", EntryPoint = "CnvPd3ToBlfW")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool TrCnv_CnvPd3ToBlfW([MarshalAs(UnmanagedType.LPWStr)]string strPd3Path, [MarshalAs(UnmanagedType.LPWStr)]string strBlfPath);

		[DllImport("TrCnv.dll", EntryPoint = "CnvPd3ToBlf", BestFitMapping = false, ThrowOnUnmappableChar = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool TrCnv_CnvPd3ToBlf([MarshalAs(UnmanagedType.LPStr)]string strPd3Path, [MarshalAs(UnmanagedType.LPStr)]string strBlfPath);

		#endregion TrCnv.dll

		#region pttmnet.dll

		/// <summary>
		/// pttmnet entries are declared Cdecl; on 32-bit processes a mismatched convention
		/// unbalances the stack, so any new entry from this DLL must keep it.
		/// </summary>
		[DllImport("pttmnet.dll", EntryPoint = "PTFileInitNet", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool pttmnet_PTFileInitNet([MarshalAs(UnmanagedType.LPStr)]string strIP);

		/// <summary>
		/// nDataSize is passed by reference, so the native side can both read it and write a new
		/// value back into the caller's variable.
		/// </summary>
		[DllImport("pttmnet.dll", EntryPoint = "PTWriteFileNet", CallingConvention = CallingConvention.Cdecl)]
		public static extern int pttmnet_PTWriteFileNet(byte[] byHeader, uint nHeaderSize, ref uint nDataSize);

		[DllImport("pttmnet.dll", EntryPoint = "LockPort", CallingConvention = CallingConvention.Cdecl)]
		public static extern int pttmnet_LockPort();

		[DllImport("pttmnet.dll", EntryPoint = "UnlockPort", CallingConvention = CallingConvention.Cdecl)]
		public static extern int pttmnet_UnlockPort();

		[DllImport("pttmnet.dll", EntryPoint = "SendFileLk", BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
		public static extern int pttmnet_SendFileLk([MarshalAs(UnmanagedType.LPStr)]string pd3Path, CallbackDelegate callback);

		/// <summary>
		/// The marshaller gives native code a buffer sized from the StringBuilder's Capacity, so
		/// the caller must set a capacity large enough for the address text before the call.
		/// </summary>
		[DllImport("pttmnet.dll", EntryPoint = "GetIPByNodeName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
		public static extern int pttmnet_GetIPByNodeName([MarshalAs(UnmanagedType.LPStr)]string strNodeName, [MarshalAs(UnmanagedType.LPStr)]StringBuilder sbIP);

		#endregion pttmnet.dll


		#region ptfilontm.dll

		[DllImport("ptfilontm.dll", EntryPoint = "Open")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ptfilontm_Open();

		[DllImport("ptfilontm.dll", EntryPoint = "Close")]
		public static extern void ptfilontm_Close();

		/// <summary>
		/// With no MarshalAs and no CharSet, this string marshals as ANSI by default, matching the
		/// other address parameters.
		/// </summary>
		[DllImport("ptfilontm.dll", EntryPoint = "IsReady", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ptfilontm_IsReady(string strIPAddress);

		/// <summary>
		/// nOID and byStatus are blittable arrays pinned for the duration of the call, so native
		/// code reads and writes the caller's own arrays, which the caller must allocate.
		/// </summary>
		[DllImport("ptfilontm.dll", EntryPoint = "GetTransferStatus", BestFitMapping = false, ThrowOnUnmappableChar = true, CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ptfilontm_GetTransferStatus([MarshalAs(UnmanagedType.LPStr)]string strIPAddress, uint[] nOID, ushort nSize, byte[] byStatus);

		/// <summary>
		/// fileInfo is an unmanaged buffer that the caller allocates and frees. nCount is passed by
		/// value, so native code cannot report a count back through it.
		/// </summary>
		[DllImport("ptfilontm.dll", EntryPoint = "GetFileList", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ptfilontm_GetFileList(
			[MarshalAs(UnmanagedType.LPStr)]string strIPAddress,
			IntPtr fileInfo,
			uint nCount);
		#endregion ptfilontm.dll

		#region TRDRV.dll

		/// <summary>
		/// TRDRV entries use the default Winapi convention, which is stdcall on 32-bit Windows,
		/// unlike the Cdecl pttmnet entries; their uint results are raw codes left for the caller
		/// to interpret.
		/// </summary>
		[DllImport("TRDRV.dll", EntryPoint = "TRInitPrinter", BestFitMapping = false, ThrowOnUnmappableChar = true)]
		public static extern uint TRDRV_TRInitPrinter([MarshalAs(UnmanagedType.LPStr)]string strPrinterName, [MarshalAs(UnmanagedType.LPStr)]string strSerialNum);

		[DllImport("TRDRV.dll", EntryPoint = "TRCmdInit")]
		public static extern uint TRDRV_TRCmdInit(uint nTimeout);

		[DllImport("TRDRV.dll", EntryPoint = "TRGetStatus")]
		public static extern uint TRDRV_TRGetStatus(byte[] byStatus, uint nTimeout);

		/// <summary>
		/// byHeader, byNative and byStatus are caller-allocated arrays pinned for the call.
		/// nDataSize is passed by reference, and callback is invoked from native code during the
		/// send.
		/// </summary>
		[DllImport("TRDRV.dll", EntryPoint = "TRSendFileEx")]
		public static extern uint TRDRV_TRSendFileEx(byte[] byHeader, uint nHeaderSize, byte[] byNative, ref uint nDataSize, byte[] byStatus, uint nTimeout, CallbackDelegate callback);

		/// <summary>
		/// byHeader is an unmanaged buffer owned by the caller; nDataSize is passed by reference so
		/// the driver can read it and write a value back.
		/// </summary>
		[DllImport("TRDRV.dll", EntryPoint = "TRGetFileList")]
		public static extern uint TRDRV_TRGetFileList(IntPtr byHeader, ref uint nDataSize, uint nTimeout);

		[DllImport("TRDRV.dll", EntryPoint = "TRGetFileListEx")]
		public static extern uint TRDRV_TRGetFileListEx(IntPtr byHeader, ref uint nDataSize, uint nTimeout);
		#endregion TRDRV.dll


		#region winspool.drv

		/// <summary>
		/// Without a CharSet these bind to the ANSI exports. A handle obtained here must be
		/// released with WinSpool_ClosePrinter, and because SetLastError is set,
		/// Marshal.GetLastWin32Error reports why a call failed.
		/// </summary>
		[DllImport("winspool.drv", EntryPoint = "OpenPrinter", SetLastError = true)]
		public static extern bool WinSpool_OpenPrinter(string pPrinterName, out IntPtr hPrinter, IntPtr pDefault);

		[DllImport("winspool.drv", EntryPoint = "ClosePrinter", SetLastError = true)]
		public static extern bool WinSpool_ClosePrinter(IntPtr hPrinter);

		/// <summary>
		/// GetPrinter returns printer info
		/// </summary>
		/// <param name="dwLevel">level</param>
		/// <param name="pPrinter">buffer</param>
		/// <param name="cbBuf">buffer size</param>
		/// <param name="pcbNeeded">buffer size needed</param>
		/// <returns>successful?</returns>
		[DllImport("winspool.drv", EntryPoint = "GetPrinter", SetLastError = true)]
		public static extern bool WinSpool_GetPrinter(IntPtr hPrinter, int dwLevel, IntPtr pPrinter, int cbBuf, out int pcbNeeded);
		#endregion winspool.drv

		#region kernel32.dll
		// -----------------------------------------------------------
		/// <summary>
		/// Call kernel32.dll based API (WritePrivateProfileString) to write data into INI file.
		/// </summary>
		[DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
		public static extern int WritePrivateProfileString(
			 string section,
			 string key,
			 string val,
			 string filepath);

		// -----------------------------------------------------------
		/// <summary>
		/// Call kernel32.dll based API (GetPrivateProfileString) to read data from INI file.
		/// </summary>
		[DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
		public static extern int GetPrivateProfileString(
			 string section,
			 string key,
			 string def,
			 StringBuilder retval,
			 int size,
			 string filePath);
		#endregion kernel32.dll

		#region DLL for ApiTransCSVApi.dll

		[DllImport("TrCnv.dll", EntryPoint = "CnvCsvToPd3W")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool TrCnv_CnvCsvToPd3W(
			[MarshalAs(UnmanagedType.LPWStr)] string strCsvPath,
			[MarshalAs(UnmanagedType.LPWStr)] string strPd3Path);

		/// <summary>
		/// This is the CSV counterpart of the PAF conversion and follows the same
		/// unmappable-character rule as the other ANSI entries.
		/// </summary>
		[DllImport("TrCnv.dll", EntryPoint = "CnvCsvToPd3", BestFitMapping = false, ThrowOnUnmappableChar = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool TrCnv_CnvCsvToPd3(
			[MarshalAs(UnmanagedType.LPStr)] string strCsvPath,
			[MarshalAs(UnmanagedType.LPStr)] string strPd3Path);

		/// <summary>
		/// strKeyName is passed as an input UTF-16 string, so native code cannot return text
		/// through it; nCount goes by reference so its value can be read and updated.
		/// </summary>
		[DllImport("TrCnv.dll", EntryPoint = "GetKeyInfo")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetKeyInfo(
			uint nIndex,
			uint nKind,
			[MarshalAs(UnmanagedType.LPWStr)] string strKeyName,
			ref uint nCount);

		#endregion DLL for ApiTransCSVApi.dll
	}
}
