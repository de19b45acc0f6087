using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using bPACEx4DORRAVEL;

namespace TransferCnv
{
    /// <summary>
    /// This struct parallels with API from winspool.drv.
    /// </summary>
    struct PRINTER_INFO_5
    {
        public string pPrinterName;
        public string pPortName;
        public uint Attributes;
        public uint DeviceNotSelectedTimeout;
        public uint TransmissionRetryTimeout;
    }

    /// <summary>
    /// The class is to encapsulate all the function for data transfer.
    /// </summary>
    public static class TransferClass
    {
        /// <summary>
        /// Get the available transfer ID range from printer.
        /// </summary>
        /// <param name="iPrinterId">InPut: the printer ID in decimal system.</param>
        /// <param name="iMinTransferId">OutPut: min available transfer ID.</param>
        /// <param name="iMaxTransferId">OutPut: max available transfer ID.</param>
        /// <returns>Whether the printer driver for data transfer is installed.</returns>
        public static bool GetTransferIdRange(int iPrinterId, ref uint iMinTransferId, ref uint iMaxTransferId)
        {
            bool bResult = false;
            try
            {
                // The printer ID is passed as four uppercase hex digits, for example 258 becomes
                // "0102".
                if (!NativeMethods.TrCnv_Initialize(iPrinterId.ToString("X4")))
                {
                    throw new Exception(TransferErrorCode.INITIAL_PRINTER_FAILED);
                }

                // Transfer IDs always start at 1. Only the upper bound comes from the printer.
                iMinTransferId = 1;

                // When GetKeyInfo fails, iMaxTransferId may be left as the caller passed it, so
                // callers should check the returned bool before using the range.
                bResult = NativeMethods.GetKeyInfo(0, 256, null, ref iMaxTransferId);
            }
            catch (Exception ex)
            {
                
            }

            return bResult;
        }

        /// <summary>
        /// The transfer process for all data.
        /// </summary>
        /// <param name="uiTransferIndex">I:The unique ID for data transfer.</param>
        /// <param name="pathTransferFile">I:The local path of the transfer file.</param>
        /// <param name="iDataKind">I:The data kind for the file transfer. Indicating which dictionary the file 
        /// will be transferred to printer.</param>
        /// <param name="strSystemTempPath">I:The local temp path for operation.</param>
        /// <param name="strGUID4Transfer">I:The GUID for generating the temp file.</param>
        /// <param name="pathPd3">I:The PD3 file path for the transfer data.</param>
        /// <param name="strCurPrinterName">I:Printer name in system</param>
        /// <param name="strCurPrinterPortName">I:Printer port name in system</param>
        /// <param name="iCurPrinterID">I: Printer ID</param>
        /// <param name="bIsNetworkPrinter">I: indicates whether the transfer is for network printer.</param>
        /// <returns>Whether the transfer is succeed.</returns>
        private static bool TransferProc(uint uiTransferIndex, string pathTransferFile, int iDataKind,
            string strSystemTempPath, string strGUID4Transfer, string pathPd3,
            string strCurPrinterName, string strCurPrinterPortName, int iCurPrinterID, bool bIsNetworkPrinter)
        {
            bool bResult = false;
            string pathBlf = string.Empty;
            try
            {
                //0. Modify the head and data for PD3 file
                byte[] btHeader = null;
                uint sizeHeader = 0;
                byte[] btData = null;
                uint sizeData = 0;
                // A PD3 that could not be read or modified ends the transfer.
                if (!ModifyPd3Data(pathPd3, uiTransferIndex, pathTransferFile, bIsNetworkPrinter, iDataKind, iCurPrinterID,
                    ref btHeader, ref sizeHeader, ref btData, ref sizeData))
                    throw new Exception("Modify PD3 data failed.");

                //1 convert blf
                if (bIsNetworkPrinter)
                {
                    // The BLF path reuses the transfer GUID so that the finally block can delete
                    // it. The path stays empty for local printers, and File.Exists on an empty
                    // path is false.
                    pathBlf = strSystemTempPath + "\\" + strGUID4Transfer + ".blf";
                    //1.1 Convert pd3 to blf
                    GenerateBlf(pathPd3, pathBlf);
                }
                //2 Open the printer thru the Printer Port.
                if (!NativeMethods.TrCnv_Initialize(iCurPrinterID.ToString("X4")))
                {
                    throw new Exception(TransferErrorCode.INITIAL_PRINTER_FAILED);
                }
                //3 write blf
                if (bIsNetworkPrinter)
                {
                    //Get the IP of network printer.
                    string strIP = GetIP4NetworkTransfer(strCurPrinterName);
                    //3.1 Send the blf file and wait until the printer is ready.
                    uint sizeByHeader = 128;
                    byte[] byHeader = new byte[sizeByHeader];
                    // The BLF is sent before the readiness polling below. The returned code is
                    // checked only after the loop, so a failed send still waits for a matching
                    // status or the timeout.
                    int iRetCode = NativeMethods.pttmnet_SendFileLk(pathBlf, new CallbackDelegate(SetPercent));
                    {
                        // see the result
                        int i;
                        // Poll at most 400 times with a one-second sleep between polls, which
                        // gives roughly 400 seconds for the printer to accept the sent BLF. Any
                        // failed step in the condition just waits and retries.
                        for (i = 0; i < 400; ++i)
                        {
                            {
                                if (NativeMethods.ptfilontm_IsReady(strIP)
                                    && GetPrinterStatus(bIsNetworkPrinter, strIP, ref byHeader)
                                    && SendInitialCmd2Printer(bIsNetworkPrinter)
                                    && GetPrinterStatus(bIsNetworkPrinter, strIP, ref byHeader))
                                {
                                    // Treat the status reply as valid only when bytes 0 to 2 hold
                                    // the fixed 0x81 0x20 0x42 prefix and bytes 3 and 4 hold the
                                    // printer ID, low byte first. For an ID of 0x0209, byte 3 must
                                    // be 0x09 and byte 4 must be 0x02.
                                    bool bSendingBlf = (byHeader[0] == 0x81) &&
                                                       (byHeader[1] == 0x20) &&
                                                       (byHeader[2] == 0x42) &&
                                                       (byHeader[3] == (byte)(iCurPrinterID & 0xff)) &&
                                                       (byHeader[4] == (byte)(iCurPrinterID >> 8));
                                    if (bSendingBlf)
                                    {
                                        // Both branches leave the wait loop, so the value of byte
                                        // 6 does not change the result here. One matching status
                                        // reply is enough to end the wait.
                                        if (byHeader[6] != 0)
                                            break;
                                        else
                                            break;//break for sending the blf.
                                    }
                                }
                                //try later
                                Thread.Sleep(1000);
                            }
                        }
                        // The counter reaches 400 only when no poll produced a matching status, so
                        // a timeout is reported before the send result is checked.
                        if(i >= 400)
                            throw new Exception(TransferErrorCode.PTTMNET_SENDFILELK_TIMEOUT);

                        if (iRetCode != 0)
                            throw new Exception(TransferErrorCode.SEND_BLF_FILE_FAILED);

                        bResult = true;
                    }
                }
                else
                {
                    // Send Initial Cmd to printer
                    if (!SendInitialCmd2Printer(bIsNetworkPrinter))
                        throw new Exception(TransferErrorCode.SEND_INITIAL_CMD_2_PRINTER_FAILED);

                    // Get Printer status
                    uint sizeByHeader = 32;
                    byte[] byHeader = new byte[sizeByHeader];
                    if(!GetPrinterStatus(bIsNetworkPrinter, null, ref byHeader))
                        throw new Exception(TransferErrorCode.GET_PRINTER_STATUS_FAILED);

                    // Start transfer
                    byte[] info = new byte[sizeByHeader];
                    // Local printers get the modified header and data arrays directly, without a
                    // BLF file. The transfer waits up to 1200000 ms, which is 20 minutes, and
                    // SetPercent never cancels it.
                    if(NativeMethods.TRDRV_TRSendFileEx(btHeader, sizeHeader, btData, ref sizeData,
                        info, 1200000, new CallbackDelegate(SetPercent)
                        ) != (uint)TR_ERR_Type.TRSuccess)
                        throw new Exception(TransferErrorCode.SEND_BLF_FILE_FAILED);
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a timeout or a failed conversion, is reported only as
                // false. The exception detail is dropped.
                bResult = false;
            }
            finally
            {
                // This runs on success and on failure, so the temporary BLF never outlives one
                // transfer attempt.
                if (File.Exists(pathBlf))
                    File.Delete(pathBlf);
            }
            return bResult;
        }

        /// <summary>
        /// Initialize the printer.
        /// </summary>
        /// <param name="strCurPrinterName">I:Printer name in system</param>
        /// <param name="strCurPrinterPortName">I:Printer port name in system</param>
        /// <param name="bIsNetworkPrinter">O:indicating whether the printer is a network printer</param>
        /// <returns></returns>
        public static bool TransferStart(string strCurPrinterName, string strCurPrinterPortName, ref bool bIsNetworkPrinter, string language)
        {
            bool bResult = false;
            RegistryKey key = null;
            bool bIsOpenNetworkPort = false;
            byte[] btStatusRes = null;
            try
            {
                // The printer is treated as a network printer only if a Standard TCP/IP port key
                // exists under that port name. Ports managed by any other monitor are handled as
                // local USB printers.
                key = Registry.LocalMachine.OpenSubKey(String.Format(Const.PRINTER_INFO_PATH_IN_REGEDIT, strCurPrinterPortName));

                //1. Check if the printer is a network printer
                bIsNetworkPrinter = (null != key);
                if (bIsNetworkPrinter)
                {
                    string strIP = GetIP4NetworkTransfer(strCurPrinterName);

                    // 2. Open the printer port
                    if (!NativeMethods.ptfilontm_Open())
                    {
                        throw new Exception(TransferErrorCode.PTTMNET_OPEN_FAILED);
                    }

                    //for close port when exception
                    bIsOpenNetworkPort = true;//for stream close.

                    // Get Printer status
                    uint sizeByHeader = 128;
                    btStatusRes = new byte[sizeByHeader];
                    if(!GetPrinterStatus(bIsNetworkPrinter, strIP, ref btStatusRes))
                    {
                        throw new Exception(TransferErrorCode.GET_PRINTER_STATUS_FAILED);
                    }


                    // 4. Open target printer port.
                    if (!NativeMethods.pttmnet_PTFileInitNet(strIP))
                    {
                        throw new Exception(TransferErrorCode.INVALID_NETWORK_PRINTER_FAILED);
                    }

                    // 5. Check if the printer is ready for data tansfer
                    if (!NativeMethods.ptfilontm_IsReady(strIP))
                    {
                        throw new Exception(TransferErrorCode.NETWORK_PRINTER_ISNOTREADY);
                    }

                    // 6. Lock the netowrk port to prevent other client connects to the printer
                    if (NativeMethods.pttmnet_LockPort() != 0)
                    {
                        throw new Exception(TransferErrorCode.PTTMNET_LOCKPORT_FAILED);
                    }

                    //7. send The initial command to printer.
                    if (!SendInitialCmd2Printer(bIsNetworkPrinter))
                        throw new Exception(TransferErrorCode.SEND_INITIAL_CMD_2_PRINTER_FAILED);
                }
                else
                { 
                    //8//bind the driver with printer
                    NativeMethods.TRDRV_TRInitPrinter(strCurPrinterName, "000000000");

                    // Get Printer status
                    uint sizeByHeader = 32;
                    btStatusRes = new byte[sizeByHeader];
                    bResult = GetPrinterStatus(bIsNetworkPrinter, null, ref btStatusRes);
                }

                // Byte 5 of the status reply carries the printer's language code. If the status
                // read failed, this byte is still 0 from the new array and falls into the fallback
                // below.
                uint language_num = btStatusRes[5];// 0x30 ~ 0x3f

                // Some printer is not support 0x30 ~ 0x3f.
                if (language_num < 0x30 || language_num > 0x3f)
                {
                    switch (language)
                    {
                        case "en-US": language_num = 0x30; break;
                        case "ja-JP": language_num = 0x31; break;
                        case "zh-CN": language_num = 0x32; break;
                        case "ko-KR": language_num = 0x33; break;
                        case "zh-TW": language_num = 0x34; break;
                        case "ru-RU": language_num = 0x35; break;
                        case "th-TH": language_num = 0x36; break;
                        case "vi-VN": language_num = 0x37; break;
                        case "ar-AE": language_num = 0x38; break;
                        default: 
                            language_num = 0x30; break;
                    }
                }
               

                // The language is set in the converter, so it must happen before any PAF, CSV or
                // PD3 conversion in this session.
                NativeMethods.TrCnv_CnvQueryInfo((uint)QueryInfoKind.Language, language_num, 0);
                
                bResult = true;
            }
            catch (Exception ex)
            {
                //unlock the network printer when got exception.
                if (bIsOpenNetworkPort)
                    NativeMethods.ptfilontm_Close();
            }
            finally
            {
                if (key != null)
                {
                    key.Close();
                    key = null;
                }
            }

            return bResult;
        }

        /// <summary>
        /// End proc for transfer.
        /// </summary>
        /// <param name="bIsNetworkPrinter"></param>
        public static void TransferEnd(bool bIsNetworkPrinter)
        {
            if (bIsNetworkPrinter)
            {
                try
                {
                    // Unlock port 
                    if (NativeMethods.pttmnet_UnlockPort() != 0)
                    {
                        throw new Exception(TransferErrorCode.PTTMNET_UNLOCKPORT_FAILED);
                    }
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    NativeMethods.ptfilontm_Close();
                }
            }
        }

        /// <summary>
        /// Get printer status for external applications
        /// </summary>
        /// <param name="strCurPrinterPortName">I:Printer name in system</param>
        /// <param name="strCurPrinterName">I:Printer name in system</param>
        /// <param name="iCurPrinterID">I: Printer ID</param>
        /// <param name="fileNames">OutPut: File name list in printer.</param>
        /// <returns>Whether succeed to get printer status. </returns>
        public static bool GetPrinterStatusForApp(string strCurPrinterPortName, string strCurPrinterName, int iCurPrinterID, ref List<string> fileNames)
        {
            // 2. Check if the printer is a network printer
            bool bResult = false;
            RegistryKey key = null;
            bool bIsNetworkPrinter = false;
            string strIP = null;
            bool bIsPrinterPortOpen = false;
            byte[] btStatusRes = null;
            try
            {
                key = Registry.LocalMachine.OpenSubKey(String.Format(Const.PRINTER_INFO_PATH_IN_REGEDIT, strCurPrinterPortName));
                if (key != null)
                {
                    bIsNetworkPrinter = true;
                    // The key is only needed to detect a network port, so it is closed at once
                    // rather than in a finally block.
                    key.Close();
                    key = null;
                    
                }

                if (!NativeMethods.TrCnv_Initialize(iCurPrinterID.ToString("X4")))
                {
                    throw new Exception(TransferErrorCode.INITIAL_PRINTER_FAILED);
                }

                if (bIsNetworkPrinter)
                {
                    strIP = GetIP4NetworkTransfer(strCurPrinterName);
                    if (!NativeMethods.ptfilontm_Open())
                    {
                        throw new Exception(TransferErrorCode.PTTMNET_OPEN_FAILED);
                    }

                    bIsPrinterPortOpen = true;
                    uint sizeByHeader = 128;
                    btStatusRes = new byte[sizeByHeader];
                    bResult = GetPrinterStatus(bIsNetworkPrinter, strIP, ref btStatusRes);

                    // The network port is opened only for the status read. GetFileListEx below
                    // opens it again by itself.
                    NativeMethods.ptfilontm_Close();
                    bIsPrinterPortOpen = false;
                }
                else//8//bind the driver with printer
                {
                    NativeMethods.TRDRV_TRInitPrinter(strCurPrinterName, "000000000");
                    // Get Printer status
                    if(!SendInitialCmd2Printer(bIsNetworkPrinter))
                        throw new Exception(TransferErrorCode.SEND_INITIAL_CMD_2_PRINTER_FAILED);
                    
                    uint sizeByHeader = 32;
                    btStatusRes = new byte[sizeByHeader];
                    bResult = GetPrinterStatus(bIsNetworkPrinter, null, ref btStatusRes);
                }
            }
            catch
            {
                if (bIsPrinterPortOpen)
                {
                    NativeMethods.ptfilontm_Close();
                }
                return false;
            }
            // File names are collected only when the status reply carries the same 0x81 0x20 0x42
            // prefix and printer ID that TransferProc checks. Otherwise fileNames is left as the
            // caller passed it.
            if (bResult && btStatusRes != null)
            {
                bool bIsSamePrinter = (btStatusRes[0] == 0x81) &&
                                      (btStatusRes[1] == 0x20) &&
                                      (btStatusRes[2] == 0x42) &&
                                      (btStatusRes[3] == (byte)(iCurPrinterID & 0xff)) &&
                                      (btStatusRes[4] == (byte)(iCurPrinterID >> 8));
                if (bIsSamePrinter)
                {
                    List<PtTrFileHeader> listFileHeader = null;
                    // A nonzero byte 6 selects the extended list call, which uses 128-byte headers
                    // or the network OID query. A zero byte 6 uses the basic call with 64-byte
                    // headers.
                    if (btStatusRes[6] != 0)
                    {
                        // The list is requested twice at most. The second call runs only when the
                        // first returns null.
                        if ((listFileHeader = GetFileListEx(bIsNetworkPrinter, strIP)) != null || (listFileHeader = GetFileListEx(bIsNetworkPrinter, strIP)) != null)
                        {
                            fileNames = new List<string>();
                            foreach (PtTrFileHeader fileHeader in listFileHeader)
                            {
                                // The header stores the kind shifted left by two, so shifting
                                // right compares it against the nKind values. Program, symbol,
                                // font, user preset and system entries are hidden from the list.
                                int dataKind = fileHeader.DataKind >> 2;
                                if (dataKind == Const.nKindProgram || dataKind == Const.nKindSymbol || 
                                    dataKind == Const.nKindFont || dataKind == Const.nKindUPreset || 
                                    dataKind == Const.nKindSystem)
                                    continue;
                                string strFileName = System.Text.Encoding.GetEncoding(0).GetString(fileHeader.Name);
                                // Names are fixed-size byte fields padded with NULs, so the text
                                // is cut at the first NUL.
                                if (strFileName.IndexOf((char)0) != -1)
                                {
                                    strFileName = strFileName.Substring(0, strFileName.IndexOf((char)0));
                                }
                                fileNames.Add(strFileName);
                            }
                            return bResult;
                        }
                        else
                        {
                            // fileNames is null when the list could not be read, and it is an
                            // empty list when the printer holds no files. The result still
                            // reflects the status read.
                            fileNames = null;
                            return bResult;
                        }

                    }
                    else
                    {
                        // For a network printer GetFileList always returns null, so a zero byte 6
                        // on a network printer always produces a null list.
                        if ((listFileHeader = GetFileList(bIsNetworkPrinter)) != null || (listFileHeader = GetFileList(bIsNetworkPrinter)) != null)
                        {
                            fileNames = new List<string>();
                            foreach (PtTrFileHeader fileHeader in listFileHeader)
                            {
                                int dataKind = fileHeader.DataKind >> 2;
                                if (dataKind == Const.nKindProgram || dataKind == Const.nKindSymbol ||
                                    dataKind == Const.nKindFont || dataKind == Const.nKindUPreset ||
                                    dataKind == Const.nKindSystem)
                                    continue;
                                string strFileName = System.Text.Encoding.GetEncoding(0).GetString(fileHeader.Name);
                                if (strFileName.IndexOf((char)0) != -1)
                                {
                                    strFileName = strFileName.Substring(0, strFileName.IndexOf((char)0));
                                }
                                fileNames.Add(strFileName);
                            }
                            return bResult;
                        }
                        else
                        {
                            fileNames = null;
                            return bResult;
                        }
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// This function is to get printer status.
        /// </summary>
        /// <param name="bIsNetworkPrinter">I:indicating whether the printer is a network printer</param>
        /// <param name="strIP">I:printer IP address</param>
        /// <param name="btStatusRes">O:Status fromprinter.</param>
        /// <returns>Whether to get information from printer.</returns>
        private static bool GetPrinterStatus(bool bIsNetworkPrinter, string strIP, ref byte[] btStatusRes)
        {
            bool bResult = false;
            if (bIsNetworkPrinter)
            {
                // Get Printer status
                if (NativeMethods.ptfilontm_GetTransferStatus(strIP, Const.OID_PRINTER_TR_STATUS, 
                    (ushort)Const.OID_PRINTER_TR_STATUS.Length, btStatusRes))
                {
                    bResult = true;
                }
            }
            else
            {
                // Check printer status
                uint iRetCode = NativeMethods.TRDRV_TRGetStatus(btStatusRes, 10000);
                if (iRetCode == (uint)TR_ERR_Type.TRSuccess)
                {
                    bResult = true;
                }
            }
            return bResult;
        }

        /// <summary>
        /// This function is to send a initial command to printer, 
        /// in order to keep the TR port is in the right status.
        /// </summary>
        /// <param name="bIsNetworkPrinter">I:indicating whether the printer is a network printer</param>
        /// <returns></returns>
        private static bool SendInitialCmd2Printer(bool bIsNetworkPrinter)
        {
            bool bResult = false;
            if (bIsNetworkPrinter)
            {
                byte[] btWriteData = new byte[4] { 0x1B, (byte)'i', (byte)'F', (byte)'I' };
                uint iWrittenSize = 0;
                if (1 == NativeMethods.pttmnet_PTWriteFileNet(btWriteData, 4, ref iWrittenSize) &&
                    4 == iWrittenSize)
                {
                    bResult = true;
                }
            }
            else
            {
                // Local initial command with a 1000 ms timeout.
                if (NativeMethods.TRDRV_TRCmdInit(1000) == (uint)TR_ERR_Type.TRSuccess)
                {
                    bResult = true;
                }
            }
            return bResult;
        }

        /// <summary>
        /// This function is to generate PAF file from LBX file.
        /// </summary>
        /// <param name="pathLBX">Template file path.</param>
        /// <param name="pathPaf">Generated PAF file path.</param>
        /// <param name="strDatabasePath">Database file path. </param>
        /// <param name="listTextBind4DB">The txt obj field bind with database to transfer</param>
        /// <returns></returns>
        private static bool GeneratePaf(string pathLBX, string pathPaf, string strDatabasePath, Dictionary<int, string> listTextBind4DB)
        {
            bool bResult = false;
            bPACInterface api = new bPACInterface();
            // A new object is never null, so this check never fails.
            if (null == api)
            {
                return false;
            }

            if (!api.Initial())
            {
                return false;
            }

            if (api.Open(pathLBX, false))
            {
                if (api.ExportDocument2PAF(pathPaf))
                {
                    //write the database file and file list of text obj bind with db into paf file.
                    if (!string.IsNullOrEmpty(strDatabasePath))
                    {
                        // Only the file name part after the last backslash is stored in the PAF.
                        // If there is no backslash, the whole string is kept.
                        string strDatabaseFileName = strDatabasePath.Substring(strDatabasePath.LastIndexOf("\\")+1);
                        NativeMethods.WritePrivateProfileString("Template", "DatabaseFile", strDatabaseFileName, pathPaf);
                        if (listTextBind4DB != null)
                        {
                            // The keys are used as text object indexes 0 to Count-1. A dictionary
                            // with missing or non-contiguous keys throws KeyNotFoundException
                            // here.
                            for (int index = 0; index < listTextBind4DB.Count; index++)
                            {
                                if (!string.IsNullOrEmpty(listTextBind4DB[index]))
                                {
                                    string strSectionName = api.GetTextObjectNameByIndex(index);
                                    NativeMethods.WritePrivateProfileString(strSectionName, "FieldName", listTextBind4DB[index], pathPaf);
                                }
                            }
                        }
                    }
                    bResult = true;
                }
                // Close is called only after a successful Open. It is called even when the export
                // failed.
                api.Close();
            }
            return bResult;
        }

        /// <summary>
        /// This function is to generate PD3 file for PAF file.
        /// </summary>
        /// <param name="pathPaf">PAF file path.</param>
        /// <param name="pathPd3">PD3 file path.</param>
        /// <returns></returns>
        private static bool GeneratePd3ForPaf(string pathPaf, string pathPd3)
        {
            bool bResult = false;
            // A positive query result selects the wide-character converter entry point. Otherwise
            // the narrow entry point is used. GenerateBlf and GeneratePd3ForCsv choose the same
            // way.
            if(NativeMethods.TrCnv_CnvQueryInfo((uint)QueryInfoKind.WCHARToChar, 0, 0) > 0)
                bResult = NativeMethods.TrCnv_CnvPafToPd3W(pathPaf, pathPd3);
            else
                bResult = NativeMethods.TrCnv_CnvPafToPd3(pathPaf, pathPd3);
            return bResult;
        }

        /// <summary>
        /// This funcion is to modify the pd3 file content for data transfer.
        /// </summary>
        /// <param name="pathPd3"></param>
        /// <param name="uiTransferIndex"></param>
        /// <param name="pathLBX"></param>
        /// <param name="bIsNetworkPrinter"></param>
        /// <param name="iDataKind"></param>
        /// <param name="btHeader"></param>
        /// <param name="sizeHeader"></param>
        /// <param name="btData"></param>
        /// <param name="sizeData"></param>
        /// <returns></returns>
        private static bool ModifyPd3Data(string pathPd3, uint uiTransferIndex, string pathLBX, bool bIsNetworkPrinter,
            int iDataKind, int iCurPrinterID, ref byte[] btHeader, ref uint sizeHeader, ref byte[] btData, ref uint sizeData)
        {
            bool bResult = false;
            FileStream fileStream = null;
            try
            {
                fileStream = new FileStream(pathPd3, FileMode.Open, FileAccess.ReadWrite);
                //1.calc the byte array size for pd3 file header try to read.
                fileStream.Seek(1, SeekOrigin.Begin);
                // Byte 1 of the PD3 holds the header length, so the header is at most 255 bytes.
                // Indexes up to 47 are written below, so a header shorter than 48 bytes throws and
                // makes the method return false.
                sizeHeader = (uint)fileStream.ReadByte();
                //2. read the byte array and modify the infos in head sections. their index are from 0 to head size.
                btHeader = new byte[sizeHeader];
                fileStream.Seek(0, SeekOrigin.Begin);
                fileStream.Read(btHeader, 0, (int)sizeHeader);

                //printer id
                btHeader[2] = (byte)(iCurPrinterID & 0xff);
                btHeader[3] = (byte)(iCurPrinterID >> 8);

                // unable overwrite data if the file is already exited.
                btHeader[0x06] = 0x00;

                //kind
                btHeader[7] = (byte)(iDataKind >> 8);

                //transfer ID

                btHeader[12] = (byte)(uiTransferIndex & 0xff);
                // Only the low 16 bits of the transfer index are stored. For example, 0x12345 is
                // stored as 0x45 and 0x23.
                btHeader[13] = (byte)(uiTransferIndex >> 8);

                //file name
                string fileName = pathLBX.Substring(pathLBX.LastIndexOf("\\") + 1);
                int indexOfPoint = fileName.LastIndexOf(".");
                if (indexOfPoint >= 0)
                {
                    fileName = fileName.Substring(0, indexOfPoint);
                }

                //clear file name
                for (int i = 0; i < 16; ++i)
                    btHeader[32 + i] = 0;
                //set file name
                byte[] btFileName = System.Text.Encoding.GetEncoding(0).GetBytes(fileName);
                // The name is the source file name without its extension, encoded with the system
                // ANSI code page. It is cut to 16 bytes, which can split a multibyte character.
                for (int i = 0; i < 16 && i < btFileName.Length; ++i)
                    btHeader[32 + i] = btFileName[i];

                //data size
                sizeData = btHeader[16] |
                           ((uint)btHeader[17] << 8) |
                           ((uint)btHeader[18] << 16) |
                           ((uint)btHeader[19] << 24);

                //3. read the byte array from pd3 file.their index are from head size to total.
                btData = new byte[sizeData];
                // The data starts right after the header and is copied out for the local send
                // path.
                fileStream.Seek(sizeHeader, SeekOrigin.Begin);
                fileStream.Read(btData, 0, (int)sizeData);

                // Only the network path rewrites the PD3, because the BLF is built from the file
                // on disk. The local path sends the in-memory arrays.
                if (bIsNetworkPrinter)
                {
                    //* Write the modified header data back into the PD3 file
                    fileStream.Seek(0, SeekOrigin.Begin);
                    int fileLength = Convert.ToInt32(fileStream.Length);
                    byte[] btFileData = new byte[fileLength];
                    fileStream.Read(btFileData, 0, fileLength);
                    //set the file header
                    for (int fileHeaderIndex = 0; (fileHeaderIndex < (long)sizeHeader); fileHeaderIndex++)
                    {
                        btFileData[fileHeaderIndex] = btHeader[fileHeaderIndex];
                    }
                    fileStream.Close();
                    fileStream = null;
                    // FileMode.Create truncates the file, so the full content is written back with
                    // only the header bytes replaced.
                    fileStream = new FileStream(pathPd3, FileMode.Create, FileAccess.Write);
                    fileStream.Write(btFileData, 0, fileLength);
                }
                bResult = true;
            }
            catch (Exception ex)
            {
                bResult = false;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream = null;
                }
            }
            return bResult;
        }

        /// <summary>
        /// This function is to converting PD3 to BLF
        /// </summary>
        /// <param name="pathPd3">PD3 path</param>
        /// <param name="pathBlf">BLF path</param>
        private static void GenerateBlf(string pathPd3, string pathBlf)
        {
            if (NativeMethods.TrCnv_CnvQueryInfo((uint)QueryInfoKind.WCHARToChar, 0, 0) > 0)
            {
                if (!NativeMethods.TrCnv_CnvPd3ToBlfW(pathPd3, pathBlf))
                {
                    throw new Exception(TransferErrorCode.CONVERT_PD3_FILE_TO_BLF_FILE_FAILED);
                }
            }
            else
            {
                if (!NativeMethods.TrCnv_CnvPd3ToBlf(pathPd3, pathBlf))
                {
                    throw new Exception(TransferErrorCode.CONVERT_PD3_FILE_TO_BLF_FILE_FAILED);
                }
            }
        }

        /// <summary>
        /// Get Printer IP address
        /// </summary>
        /// <param name="strCurrentPrinterName"></param>
        /// <returns></returns>
        private static string GetIP4NetworkTransfer(string strCurrentPrinterName)
        {
            string strIP = null;

            // 3. Get the IP address from printer driver and open the port
            string strCurPrinterPortName = GetPrinterPortName(strCurrentPrinterName);
            StringBuilder sbIPAddress = new StringBuilder();
            // A return of -1 means the node-name lookup failed. In that case the IP address or
            // host name is read from the TCP/IP port registry key instead.
            if (-1 == NativeMethods.pttmnet_GetIPByNodeName(strCurPrinterPortName, sbIPAddress))
            {
                strIP = GetIPAddressFromPortName(strCurPrinterPortName);
            }
            else
            {
                strIP = sbIPAddress.ToString();
            }

            // Throws rather than returning empty, so callers never send to an empty address.
            if (string.IsNullOrEmpty(strIP))
            {
                throw new Exception(TransferErrorCode.GET_PRINTER_IP_ADDRESS_FAILED);
            }
            return strIP;
        }

        /// <summary>
        /// The transfer function for background file.
        /// </summary>
        /// <param name="uiTransferIndex">I: The unique ID for data transfer.</param>
        /// <param name="pathLBX">I: LBX file path.</param>
        /// <param name="strSystemTempPath">I: The local temp path for operation.</param>
        /// <param name="strGUID4Transfer">I: The GUID for generating the temp file.</param>
        /// <param name="strCurPrinterName">I: Printer name in system</param>
        /// <param name="strCurPrinterPortName">I: Printer port name in system</param>
        /// <param name="iCurPrinterID">I: Printer ID</param>
        /// <param name="strDatabasePath">I: Database file path to transfer</param>
        /// <param name="listTextBind4DB">I: The txt obj field bind with database to transfer</param>
        /// <param name="bIsNetworkPrinter">I: indicates whether the transfer is for network printer.</param>
        /// <returns></returns>
        public static bool Transfer(uint uiTransferIndex, string pathLBX, string strTempPath, string strGUID4Transfer,
            string strCurPrinterName, string strCurPrinterPortName, int iCurPrinterID,
            string strDatabasePath, Dictionary<int, string> listTextBind4DB, bool bIsNetworkPrinter)
        {
            bool bRet = false;
            string pathPaf = string.Empty;
            string pathPd3 = string.Empty;

            //1. Convert to PAF file
            pathPaf = strTempPath + "\\" + strGUID4Transfer + ".paf";
            if (!GeneratePaf(pathLBX, pathPaf, strDatabasePath, listTextBind4DB))
            {
                // Throws instead of returning false. Temporary files from this transfer are not
                // cleaned up on this path.
                throw new Exception(TransferErrorCode.GENERATE_PAF_FILE_FAILED);
            }

            //2. Convert to PD3
            pathPd3 = strTempPath + "\\" + strGUID4Transfer + ".pd3";
            if (!GeneratePd3ForPaf(pathPaf, pathPd3))
            {
                throw new Exception(TransferErrorCode.CONVERT_PAF_FILE_TO_PD3_FILE_FAILED);
            }

            // 3 do the transfer proc.
            bRet = TransferProc(uiTransferIndex, pathLBX, Const.TR_KIND_TEMPLATE, 
                strTempPath, strGUID4Transfer, pathPd3, 
                strCurPrinterName, strCurPrinterPortName, iCurPrinterID, bIsNetworkPrinter);

            // 4 clear data
            List<string> listFilePath4Transfer = new List<string>();
            listFilePath4Transfer.Add(pathPaf);
            listFilePath4Transfer.Add(pathPd3);
            // Cleanup runs whether or not the transfer succeeded. It is skipped only when PAF or
            // PD3 generation throws.
            ClearLocalData4Transfer(listFilePath4Transfer, strTempPath, strGUID4Transfer);
            listFilePath4Transfer.Clear();
            listFilePath4Transfer = null;

            return bRet;
        }

        /// <summary>
        /// The transfer function for CSV file.
        /// </summary>
        /// <param name="uiTransferIndex"></param>
        /// <param name="pathCSV"></param>
        /// <param name="strSystemTempPath"></param>
        /// <param name="strGUID4Transfer"></param>
        /// <param name="strCurPrinterName"></param>
        /// <param name="strCurPrinterPortName"></param>
        /// <param name="iCurPrinterID"></param>
        /// <param name="bIsNetworkPrinter"></param>
        /// <returns></returns>
        public static bool TransferCsv(uint uiTransferIndex, string pathCSV, string strTempPath, string strGUID4Transfer,
            string strCurPrinterName, string strCurPrinterPortName, int iCurPrinterID, bool bIsNetworkPrinter)
        {
            bool bRet = false;
            string pathPd3 = string.Empty;

            //1. Convert to PD3
            pathPd3 = strTempPath + "\\" + strGUID4Transfer + ".pd3";
            if (!GeneratePd3ForCsv(pathCSV, pathPd3))
            {
                throw new Exception(TransferErrorCode.CONVERT_CSV_FILE_TO_PD3_FILE_FAILED);
            }

            //2. do the transfer proc.
            bRet = TransferProc(uiTransferIndex, pathCSV, Const.TR_KIND_DATABASE, 
                strTempPath, strGUID4Transfer, pathPd3, strCurPrinterName, strCurPrinterPortName, iCurPrinterID, 
                bIsNetworkPrinter);

            // 3 clear data
            List<string> listFilePath4Transfer = new List<string>();
            
            listFilePath4Transfer.Add(pathPd3);
            ClearLocalData4Transfer(listFilePath4Transfer, strTempPath, strGUID4Transfer);
            listFilePath4Transfer.Clear();
            listFilePath4Transfer = null;

            return bRet;
        }

        /// <summary>
        /// Generate PD3 file for CSV.
        /// </summary>
        /// <param name="pathCsv"></param>
        /// <param name="pathPd3"></param>
        /// <returns></returns>
        private static bool GeneratePd3ForCsv(string pathCsv, string pathPd3)
        {
            bool bResult = false;
            if (NativeMethods.TrCnv_CnvQueryInfo((uint)QueryInfoKind.WCHARToChar, 0, 0) > 0)
                bResult = NativeMethods.TrCnv_CnvCsvToPd3W(pathCsv, pathPd3);
            else
                bResult = NativeMethods.TrCnv_CnvCsvToPd3(pathCsv, pathPd3);
            return bResult;
        }

        /// <summary>
        /// Clear data in local path.
        /// </summary>
        /// <param name="listFilePath4Transfer"></param>
        /// <param name="strSystemTempPath"></param>
        /// <param name="strGUID4Transfer"></param>
        private static void ClearLocalData4Transfer(List<string> listFilePath4Transfer, string strSystemTempPath, string strGUID4Transfer)
        {
            #region delete the temp file in system temp directory.
            if (listFilePath4Transfer != null)
            {
                for (int index = 0; index < listFilePath4Transfer.Count; index++)
                {
                    if (listFilePath4Transfer[index] != null && File.Exists(listFilePath4Transfer[index]))
                    {
                        File.Delete(listFilePath4Transfer[index]);
                    }
                }
            }
            // Delete the PP Preview file.
            string strPreviewFile = strSystemTempPath + "\\~" + strGUID4Transfer + ".bmp";
            if (File.Exists(strPreviewFile))
                File.Delete(strPreviewFile);
            //* Delete the PP Preview file.(can feedback pp)
            string strPreviewFile_Pvw = strSystemTempPath + "\\~" + strGUID4Transfer + "~pvw.bmp";
            if (File.Exists(strPreviewFile_Pvw))
                File.Delete(strPreviewFile_Pvw);
            #endregion
        }

        /// <summary>
        /// Set the current transfer percent.
        /// </summary>
        /// <param name="iPercent"></param>
        /// <returns></returns>
        private static bool SetPercent(int iPercent)
        {
            //---Do nothing...

            return true;//return "false" to stop downloading manually.
        }

        /// <summary>
        /// This function is to get printer port name.
        /// </summary>
        /// <param name="strPrinterName"></param>
        /// <returns></returns>
        private static string GetPrinterPortName(string strPrinterName)
        {
            string portName = String.Empty;

            // 1. Get print server handle
            IntPtr hPrintServer;
            if (!NativeMethods.WinSpool_OpenPrinter(strPrinterName, out hPrintServer, IntPtr.Zero))
            {
                return portName;
            }

            // 2. Get memory size to allocate print infomation.
            IntPtr infoPtr = IntPtr.Zero;
            int pcbNeeded;
            // The first call passes no buffer so that only the required size comes back in
            // pcbNeeded.
            NativeMethods.WinSpool_GetPrinter(hPrintServer, 5, IntPtr.Zero, 0, out pcbNeeded);
            if (pcbNeeded <= 0)
            {
                NativeMethods.WinSpool_ClosePrinter(hPrintServer);
                return portName;
            }

            // 3. Allocate memory and get printer information
            infoPtr = Marshal.AllocHGlobal(pcbNeeded);
            int pcbNeeded2;
            if (!NativeMethods.WinSpool_GetPrinter(hPrintServer, 5, infoPtr, pcbNeeded, out pcbNeeded2))
            {
                Marshal.FreeHGlobal(infoPtr);
                NativeMethods.WinSpool_ClosePrinter(hPrintServer);
                return portName;
            }

            //4. Get port information
            PRINTER_INFO_5 setting = (PRINTER_INFO_5)Marshal.PtrToStructure(infoPtr, typeof(PRINTER_INFO_5));
            Marshal.FreeHGlobal(infoPtr);
            NativeMethods.WinSpool_ClosePrinter(hPrintServer);

            portName = setting.pPortName;
            return portName;
        }

        /// <summary>
        /// Get IP address from printer port name.
        /// </summary>
        /// <param name="strPortName"></param>
        /// <returns></returns>
        private static string GetIPAddressFromPortName(string strPortName)
        {
            RegistryKey key = null;
            string strIP = String.Empty;
            try
            {
                key = Registry.LocalMachine.OpenSubKey(String.Format(Const.PRINTER_INFO_PATH_IN_REGEDIT, strPortName));
                if (key != null)
                {
                    // IPAddress is preferred and HostName is used when it is empty. A missing
                    // value makes ToString throw, which the catch turns into an empty result.
                    strIP = key.GetValue("IPAddress").ToString();
                    if (strIP.Length <= 0)
                    {
                        strIP = key.GetValue("HostName").ToString();
                        if (strIP.Length <= 0)
                        {
                            strIP = String.Empty;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                strIP = String.Empty;
            }
            finally
            {
                if (key != null)
                {
                    key.Close();
                    key = null;
                }
            }
            return strIP;
        }

        /// <summary>
        /// Get transferred file list in the local printer.
        /// </summary>
        /// <param name="isNetworkPrinter"></param>
        /// <returns></returns>
        private static List<PtTrFileHeader> GetFileList(bool isNetworkPrinter)
        {
            if (isNetworkPrinter)//network printer cann't get file list
            {
                return null;
            }
            else
            {
                return TRGetFileList(NativeMethods.TRDRV_TRGetFileList, 64);
            }
        }

        /// <summary>
        /// GetFileListEx for printer
        /// </summary>
        /// <param name="isNetworkPrinter"></param>
        /// <param name="strIP"></param>
        /// <returns></returns>
        private static List<PtTrFileHeader> GetFileListEx(bool isNetworkPrinter, string strIP)
        {
            // The local init command is sent on both branches, including before a network query.
            NativeMethods.TRDRV_TRCmdInit(1000);
            if (isNetworkPrinter)//network printer
            {
                if (!NativeMethods.ptfilontm_Open())
                {
                    return null;
                }

                List<PtTrFileHeader> files = ptfilontm_GetFileList(strIP);
                NativeMethods.ptfilontm_Close();
                return files;
            }
            else//local printer
            {
 
                 return TRGetFileList(NativeMethods.TRDRV_TRGetFileListEx, 128);
            }
        }

        /// <summary>
        /// Get file list in network printer.
        /// </summary>
        /// <param name="strIP"></param>
        /// <returns></returns>
        private static List<PtTrFileHeader> ptfilontm_GetFileList(string strIP)
        {
            int fileHeaderSize = Marshal.SizeOf(typeof(PtTrFileHeader));
            //* Get the file list
            List<PtTrFileHeader> listFileHeader = new List<PtTrFileHeader>();
            uint iCount = 0;
            IntPtr byHeader = IntPtr.Zero;
            // Get the number of files in printer
            try
            {
                uint size = 128;
                byte[] byBuf = new byte[size];
                // Up to 4 attempts, stopping once one attempt holds as many valid 128-byte
                // headers as the printer reports.
                for (int i = 0; i < 4; i++)
                {
                    if (NativeMethods.ptfilontm_GetTransferStatus(strIP, Const.OID_PRINTER_TR_NUM, (ushort)Const.OID_PRINTER_TR_NUM.Length, byBuf))
                    {
                        // The count is byBuf[0] (low byte) and byBuf[1] (high byte).
                        iCount = (uint)byBuf[0] | (((uint)byBuf[1]) << 8);
                    }
                    else
                    {
                        return null;
                    }

                    //no file
                    if (i == 0 && iCount == 0)
                    {
                        return listFileHeader;
                    }

                    if (i == 0)
                    {
                        byHeader = Marshal.AllocHGlobal(fileHeaderSize * (int)(iCount));
                    }
                    else if (iCount > 0)
                    {
                        // A later attempt may report more files than the first.
                        byHeader = Marshal.ReAllocHGlobal(byHeader, (IntPtr)(fileHeaderSize * (int)(iCount)));
                    }
                    //get file list
                    if (!NativeMethods.ptfilontm_GetFileList(strIP, byHeader, iCount))
                    {
                        return null;
                    }


                    listFileHeader.Clear();
                    for (int index = 0; index < iCount; ++index)
                    {
                        PtTrFileHeader fileHeader = (PtTrFileHeader)Marshal.PtrToStructure(byHeader + fileHeaderSize * index, typeof(PtTrFileHeader));
                        //* Actual data structure information
                        if (fileHeader.HeaderSize == 128)
                        {
                            listFileHeader.Add(fileHeader);
                        }
                    }
                    if (listFileHeader.Count >= iCount)
                    {
                        return listFileHeader;
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
            finally
            {
                // The network port is always closed here, so callers must not rely on it staying
                // open after this call.
                NativeMethods.ptfilontm_Close();
                if (byHeader != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(byHeader);
                }
                byHeader = IntPtr.Zero;
            }
        }

        /// <summary>
        /// TR GetFileList
        /// </summary>
        /// <param name="func"></param>
        /// <param name="headerSize"></param>
        /// <returns></returns>
        private static List<PtTrFileHeader> TRGetFileList(TRGetFileListType func, int headerSize)
        {
            List<PtTrFileHeader> listFileHeader = new List<PtTrFileHeader>();
            uint iCount = 0;
            IntPtr byHeader = IntPtr.Zero;
            try
            {
                //First get the count.
                uint ret = func(IntPtr.Zero, ref iCount, Const.GetFileListTimeOut);
                // The first call passes no buffer and must report TRDataTooSmall with the count.
                // Any other result, including success, means the list is unavailable.
                if ((uint)TR_ERR_Type.TRDataTooSmall != ret)
                {
                    return null;
                }

                if (iCount == 0)
                {
                    return listFileHeader; //no file
                }

                // Each entry takes headerSize bytes: 64 for the basic call and 128 for the
                // extended call. Entries are read at that stride.
                byHeader = Marshal.AllocHGlobal(headerSize * (int)iCount);

                //Then get file list with nDataSize.
                if (func(byHeader, ref iCount, Const.GetFileListTimeOut) != (uint)TR_ERR_Type.TRSuccess)
                {
                    return null;
                }

                for (int index = 0; index < iCount; ++index)
                {
                    PtTrFileHeader fileHeader = (PtTrFileHeader)Marshal.PtrToStructure(byHeader + headerSize * index, typeof(PtTrFileHeader));
                    listFileHeader.Add(fileHeader);
                }

                return listFileHeader;
            }
            catch
            {
                return null;
            }
            finally
            {
                if (byHeader != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(byHeader);
                }
                byHeader = IntPtr.Zero;
            }
        }

        #region TR GetFileList

        private delegate uint TRGetFileListType(IntPtr byHeader, ref UInt32 nDataSize, uint nTimeout);

        #endregion
    }
}
