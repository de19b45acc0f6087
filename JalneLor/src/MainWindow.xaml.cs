/*
 * Runs the main window of a label editor that drives a shared bPAC document: a start-up dialog
 * loads registry settings, opens the template, picks a printer and cable type, and then the window
 * builds its menus, attribute controls and combo boxes. A background thread polls bPAC every 10 ms
 * and queues preview redraws on the UI thread. File new/open/save, transfer, printing and the
 * serial-number and database windows all act on the same bPAC instance, mostly through
 * DoLoadingProc, which wraps work in a loading dialog but runs nested calls directly. The static
 * flags LbxSaveName, LbxChanged and LbxFileReading hold document state shared by every handler.
 * Settings are read from RegistryInfo at start-up and once per cable type, and are written back
 * when the window closes.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;
using bPACEx4DORRAVEL;
using TransferCnv;
using System.Threading;
using System.Drawing.Printing;

namespace JalneLor
{
    public partial class MainWindow : WindowBase, IDisposable
    {
        /// <summary>
        /// Folder of the file last opened or saved, always ending in a backslash because it is cut
        /// at the last '\' plus one; SaveAs compares it with the chosen folder to tell whether the
        /// user picked the current file, and the open and save dialogs start there.
        /// </summary>
        public static string DefFolder4App = string.Empty;
        /// <summary>
        /// File name without folder. Null means the document has never been saved, so Save hands
        /// over to SaveAs; it is reset to null for a new file, set by OpenFile and SaveAs, and
        /// shown in the window title when non-empty.
        /// </summary>
        private static string LbxSaveName = null;
        /// <summary>
        /// True while a new or opened file is being loaded. The cable type handler then keeps the
        /// file's own font styles and marks the type as loaded instead of applying registry values,
        /// and CheckPrinterIsExist swallows one "printer not available" error and clears the flag.
        /// </summary>
        private static bool LbxFileReading = false;
        /// <summary>
        /// Unsaved-changes flag. UpdatePreview sets it once AppInitialized is true; successful
        /// saves and completed loads clear it; closing, New and Open ask to save while it is set.
        /// </summary>
        private static bool LbxChanged = false;
        /// <summary>
        /// Forwards to Static so the other windows share the same bPAC instance; setting it to null
        /// here also clears the shared one, and the preview thread leaves its loop when it sees
        /// null.
        /// </summary>
        private bPACInterface bPAC { get { return Static.bPAC; } set { Static.bPAC = value; } }
        /// <summary>
        /// Shared registry settings, created in getVersionInfo before anything else reads them.
        /// </summary>
        private RegistryInfoMgr RegistryInfo { get { return Static.RegistryInfo; } set { Static.RegistryInfo = value; } }

        /// <summary>
        /// Set only at the very end of MainWndLoadProc. Before that, preview redraws do not mark
        /// the document changed, CheckPrinterIsExist returns true at once, and the cable type
        /// handler treats the selection as the initial one.
        /// </summary>
        private bool AppInitialized = false;

        /// <summary>
        /// Folder of the running executable; the template file path is built from it.
        /// </summary>
        private string AppStartupPath;

        /// <summary>
        /// Rebuilt on every UpdatePreviewData from bPAC's text objects at the current preview
        /// scale; mouse hit-testing and the scroll-to-selection step read its borders.
        /// </summary>
        private LBXData m_dataLBX;
        /// <summary>
        /// One AttributeCtrl per CustomizeWnd attribute entry. Its index is the cable type's
        /// numeric value, the same as the cable type combo index, and only the entry for the
        /// selected type is visible.
        /// </summary>
        public List<AttributeCtrl> m_listAttributeCtrl;

        /// <summary>
        /// Non-null while a loading dialog is showing. DoLoadingProc then runs work directly, the
        /// preview thread skips updates, and the printer handler rethrows errors instead of showing
        /// them.
        /// </summary>
        public LoadingDlg m_dlgLoading = null;

        /// <summary>存储当前CableTypeEx对应为Media maybe name1,name2,name3</summary>
        public List<string> listMediaName4CurPrinter = null;
        /// <summary>
        /// Media name picked by the last CheckMedia. ReloadMediaNameList4CurPrinter resets it to
        /// null, and null makes the printer and cable type loaders run a media check.
        /// </summary>
        public string strCheckedMediaName4CurPrinter = null;

        /// <summary>
        /// Non-null only while an open or save dialog is up; Window_Closing refuses to close and
        /// the keyboard shortcuts are swallowed during that time.
        /// </summary>
        private FileDialog fileDialog = null;
        /// <summary>
        /// True while a file dialog or any owned PopupWnd is open; Menu_PreviewKeyDown marks keys
        /// handled and does nothing then.
        /// </summary>
        public bool HasPopupWindow
        {
            get { return null != fileDialog || null != OwnedWindows.OfType<PopupWnd>().FirstOrDefault(); }
        }

        /// <summary>
        /// Re-entrancy guard. Editing the printer combo's items or selection inside
        /// CheckPrinterIsExist raises i_cbPrinter_SelectionChanged again, and that handler returns
        /// early while this flag is set.
        /// </summary>
        private bool bIsPrinterChecking = false;

        /// <summary>
        /// Per cable type, whether the saved registry settings have already been applied.
        /// SetLoadCableType applies each at most once; a new file marks all of them true so the
        /// template's values stay.
        /// </summary>
        public Dictionary<CableTypeEx, bool> LoadCableTypeCompleted = null;

        /// <summary>
        /// Handshake with the preview thread: 1 keeps its loop running, 0 asks it to stop, and the
        /// thread writes -1 when it leaves the loop; Window_Closed waits for the negative value.
        /// </summary>
        private int iPreviewThreadStatus = -1;
        public Thread m_threadPreview;
        /// <summary>
        /// Page limit of the current printer, read from bPAC on every printer change and handed to
        /// print jobs and database windows; -1 until the first printer load.
        /// </summary>
        private int iMaxPage4CurPrinter = -1;

        /// <summary>
        /// Printers bPAC reported at start-up; InitialPrinter fills the combo from this list.
        /// </summary>
        public List<string> m_listInstalledPTPrinter = null;

        /// <summary>
        /// Printers holds the print option remembered for each printer, loaded from the registry
        /// "Printer" section. NewPrinters holds only the entries added or changed this session, and
        /// only those are written back on close.
        /// </summary>
        ObservableCollection<PrinterInfo> Printers;
        ObservableCollection<PrinterInfo> NewPrinters;

        /// <summary>
        /// Outcome of MainWndInitializeProc. False makes the constructor throw; a null or empty
        /// message means the process exits without showing one.
        /// </summary>
        private bool bStartUpDlgResult = true;
        private string strStartUpErrMsg = string.Empty;

        // 记录MainWindow当前将发生的WndEvent.
        private WndEvent eWndEvent4Current = WndEvent.None;

        /// <summary>
        /// Version text shown by the start-up dialog and the About window.
        /// </summary>
        private string VersionInfoContent = string.Empty;

        #region Initial

        /// <summary>
        /// Initialization runs inside StartUpDlg through MainWndInitializeProc, which reports
        /// failure only through bStartUpDlgResult. Only after it succeeds are the XAML parts built
        /// and the preview thread started; any exception, including the deliberate one below, shows
        /// the stored message if there is one and ends the process.
        /// </summary>
        public MainWindow()
        {
            try
            {
                getVersionInfo();
                StartUpDlg dlgStartUp = new StartUpDlg(MainWndInitializeProc, VersionInfoContent);
                dlgStartUp.ShowDialog();
                if (!bStartUpDlgResult)
                {
                    // Jumps to the catch block, so InitializeComponent never runs after a failed
                    // start-up.
                    throw new Exception();
                }
                InitializeComponent();
                this.DataContext = this;
                // The culture comes from ConfigInfoMgr, whose language the start-up step has just
                // set.
                Thread.CurrentThread.CurrentCulture = ConfigInfoMgr.CurrentCulture;
                // The status must be 1 before the thread starts, otherwise UpdatePreviewProc's
                // loop would end at once.
                iPreviewThreadStatus = 1;
                m_threadPreview = new Thread(UpdatePreviewProc);
                m_threadPreview.Start();
                while (!m_threadPreview.IsAlive) ;
                Thread.Sleep(1);
            }
            catch (Exception)
            {
                if (!string.IsNullOrEmpty(strStartUpErrMsg))
                {
                    Message.ErrMsg(strStartUpErrMsg);
                }
                CloseAppWithError();
                return;
            }
        }

        public void getVersionInfo()
        {
            // The registry manager is built from a relative XML path against the current user
            // hive; it must exist before the start-up dialog because MainWndInitializeProc and
            // later handlers read it.
            RegistryInfo = new RegistryInfoMgr(".\\ConfigInfo\\RegInfo.xml", Microsoft.Win32.Registry.CurrentUser);
            if (null == RegistryInfo)
            {
                throw new Exception();
            }

            // The version is read from the machine-wide hive; when the value is absent a fixed
            // version string is shown instead.
            object value = RegistryInfo.GetDataFromRegedit(Microsoft.Win32.Registry.LocalMachine, @"Software\Brother Industries, Ltd.\CableLabel\Settings", "ProductVersion");
            if (value == null)
            {
                VersionInfoContent = "Cable Label Tool Version 1.0.100";
            }
            else
            {
                VersionInfoContent = value.ToString();
            }
        }

        /// <summary>
        /// Called by StartUpDlg. Four try blocks run in order: registry, language and remembered
        /// printers; bPAC creation; template open; then unit, printer, cable type and saved
        /// settings. Each failure sets bStartUpDlgResult to false, stores a message (null means
        /// none) and returns; failures after the template opened also close bPAC and clear it.
        /// </summary>
        public void MainWndInitializeProc() //MainWindow Constructor
        {
            // Some initialization need do under MainWindow thread
            try {
                // Published first so other classes can reach the window during the remaining
                // setup.
                Static.MainWindow = this;

                // GetAppDirectory
                AppStartupPath = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                // Loads all registry data, pushes Static.Language into the config, then reads back
                // the language the config settled on.
                if (null != RegistryInfo) { RegistryInfo.GetDataFromRegedit(); ConfigInfoMgr.SetLocalLanguage(Static.Language); Static.Language = ConfigInfoMgr.GetLocalLanguage(); } //Used to determine Language value

                // Remembered printer options need only the registry, so they are loaded before
                // bPAC exists.
                Printers = GetUsedPrinters();
                NewPrinters = new ObservableCollection<PrinterInfo>();

            } catch (Exception) {
                bStartUpDlgResult = false;
                // A null message ends start-up silently.
                strStartUpErrMsg = null;
                return;
            }

            try {
                bPAC = new bPACInterface();
                // A false result is turned into an exception so the same catch reports that the
                // library is not installed.
                if (!bPAC.Initial()) {
                    throw new Exception("Library[bPACInterface.dll] initial failed.");
                }
            } catch (Exception) {
                bStartUpDlgResult = false;
                strStartUpErrMsg = ConfigInfoMgr.ErrorMsg.bPACNotInstalled;
                return;
            }

            try {
                // Opens the template from the program folder as a template (second argument true),
                // giving bPAC a document before printer and cable type are set.
                bPAC.Open(AppStartupPath + @"\" + ConfigInfoMgr.ConfigInfo.TemplateFile, true);

                // InvalidCableType from GetCableType means the template gave no usable cable type.
                if (CableTypeEx.InvalidCableType == bPAC.GetCableType()) {
                    throw new Exception("Invalid CableType!");
                }

            } catch (Exception) {
                bStartUpDlgResult = false;
                strStartUpErrMsg = ConfigInfoMgr.ErrorMsg.OpenLBXFileFailed;
                // The template failure path closes bPAC and clears the shared instance before
                // returning.
                bPAC.Close();
                bPAC = null;
                return;
            }

            try {
                #region UnitType
                // The OS unit is applied first; GetAppInfoMgrData below overrides it when a unit
                // is stored in the registry.
                bPAC.SetUnitType(CommonFunc.GetOSUnitType());
                #endregion

                #region Printer
                m_listInstalledPTPrinter = bPAC.GetInstalledPtPrinters();
                // No installed printer ends start-up with the "usable printer not found" message.
                if (null == m_listInstalledPTPrinter || m_listInstalledPTPrinter.Count <= 0) {
                    bStartUpDlgResult = false;
                    strStartUpErrMsg = ConfigInfoMgr.ErrorMsg.UsablePrinterNotFound;
                    return;
                }

                // Printer priority: the one saved in the registry, then the OS default printer
                // from a fresh PrintDocument, then bPAC's current printer, then the first
                // installed one; each candidate is used only if it is in the installed list.
                // Example: saved "X" is not installed and the default "Y" is, so "Y" is chosen.
                string strPrinter2Set = string.Empty;

                string strPrinter = RegistryInfo.GetValue<string>("CableLabeling", "Printer", string.Empty);
                if (!string.IsNullOrEmpty(strPrinter) && m_listInstalledPTPrinter.Contains(strPrinter)) {
                    strPrinter2Set = strPrinter;
                }
                else {

                    PrintDocument printDoc = new PrintDocument();
                    string strDefaultPrinterName = printDoc.PrinterSettings.PrinterName;
                    if (!string.IsNullOrEmpty(strDefaultPrinterName)
                        && m_listInstalledPTPrinter.Contains(strDefaultPrinterName)) {

                        strPrinter2Set = strDefaultPrinterName;
                    }
                    else {

                        string strLastSelectedPrinter = bPAC.GetCurrentPrinterName();
                        if (!string.IsNullOrEmpty(strLastSelectedPrinter)
                            && m_listInstalledPTPrinter.Contains(strLastSelectedPrinter)) {
                            strPrinter2Set = strLastSelectedPrinter;
                        }
                        else {
                            strPrinter2Set = m_listInstalledPTPrinter[0];
                        }
                    }
                }
                // bPAC must have the printer before the cable type and media settings below are
                // applied.
                bPAC.SetPrinter(strPrinter2Set);
                #endregion

                #region CableType
                // Saved cable type as an int, General when absent; InitialCableType later selects
                // combo index 0 if bPAC reports a type outside the combo list.
                int iCableType = RegistryInfo.GetValue<int>("CableLabeling", "CableType", Convert.ToInt32(CableTypeEx.General));
                bPAC.SetCableType((CableTypeEx)iCableType);
                #endregion

                // Applies the saved media id, font name and unit.
                GetAppInfoMgrData();
            } catch (Exception) {
                bStartUpDlgResult = false;
                strStartUpErrMsg = null;
                bPAC.Close();
                bPAC = null;
                return;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

          // MainWndLoadProc runs inside a loading dialog; the new-file dialog is only offered
          // afterwards, once the combos and preview exist.
          DoLoadingProc(new lpfnMethod4LoadingDlg(MainWndLoadProc), null);

          if (Static.ShowNewDlg)
          {
            CreateNewFile();
          }
          // Initial keyboard focus goes to the serial-number text box.
          i_ctrlTextSetting.i_ctrlSerialNumber.i_rtbSerialNumber.Focus();

          // Consent is read from the current user hive first and from the machine hive only when
          // the user value is missing. Any value other than 1 becomes 0, and missing in both
          // becomes 0. Example: user value 2 gives 0, so analytics are off and the machine value
          // is never read.
          object google_analytics_agree = RegistryInfo.GetDataFromRegedit(Microsoft.Win32.Registry.CurrentUser, @"Software\Brother Industries, Ltd.\CableLabel\Settings\GoogleAnalytics", "Agreed");
          if (google_analytics_agree != null)
          {
            if (Convert.ToInt32(google_analytics_agree) != 1)
            {
              google_analytics_agree = 0;
            }
          }
          else
          {
            google_analytics_agree = RegistryInfo.GetDataFromRegedit(Microsoft.Win32.Registry.LocalMachine, @"Software\Brother Industries, Ltd.\CableLabel\Settings\GoogleAnalytics", "Agreed");
            if (google_analytics_agree != null)
            {
              if (Convert.ToInt32(google_analytics_agree) != 1)
              {
                google_analytics_agree = 0;
              }
            }
            else
            {
              google_analytics_agree = 0;
            }
          }
          Static.GoogleAnalytics = Convert.ToBoolean(google_analytics_agree);
          // bPAC receives the final on/off value.
          bPAC.EnableGoogleAnalytics(Static.GoogleAnalytics);
        }

        /// <summary>
        /// Bound through DataContext = this; right-to-left languages get the mirrored icon.
        /// </summary>
        public string TransferMenuImage
        {
            get
            {
                if ((!ConfigInfoMgr.isRTLLanguage()))
                    return "Resources/MainMenu/transfer_normal.png";
                else
                    return "Resources/MainMenu/transfer_RTL.png";
            }
        }

        /// <summary>
        /// First load, run inside a loading dialog: sets localized texts, hooks the text settings
        /// to WndEventProc4Appli, creates the hidden attribute controls, resets the per-type load
        /// map, fills the printer and cable type combos (whose selection handlers do the actual
        /// loading), draws the preview, and only then sets AppInitialized.
        /// </summary>
        public object MainWndLoadProc(object objParam) //MainWindow.Window_Loaded
        {
            Message.wndOwner = this;

            #region Initial UI
            this.Title = ConfigInfoMgr.UIString.AppName;

            i_menuFile_Label.Content = ConfigInfoMgr.UIString.MainMenuFile;
            i_menuFile_submenuNewFile.Header = ConfigInfoMgr.UIString.MainMenuFile_NewFile;
            i_menuFile_submenuOpenFile.Header = ConfigInfoMgr.UIString.MainMenuFile_OpenFile;
            i_menuFile_submenuSave.Header = ConfigInfoMgr.UIString.MainMenuFile_Save;
            i_menuFile_submenuSaveAs.Header = ConfigInfoMgr.UIString.MainMenuFile_SaveAs;
            i_menuFile_submenuPrint.Header = ConfigInfoMgr.UIString.MainMenuFile_Print;
            i_menuFile_submenuQuit.Header = ConfigInfoMgr.UIString.MainMenuFile_Quit;

            i_menuTransfer_Label.Content = ConfigInfoMgr.UIString.MainMenuTransfer;

            i_menuToolOption_Label.Content = ConfigInfoMgr.UIString.MainMenuToolOptions;
            i_menuToolOption_submenuOptions.Header = ConfigInfoMgr.UIString.MainMenuToolOptions_Options;
            i_menuToolOption_submenuInformation.Header = ConfigInfoMgr.UIString.MainMenuToolOptions_Information;

            i_lPrinter.Content = ConfigInfoMgr.UIString.Printer;
            i_btnPrintOption.Content = ConfigInfoMgr.UIString.PrintOption;
            i_btnPrint.Content = ConfigInfoMgr.UIString.Print;
            #endregion

            #region TextSettings Init

            // From here on the text settings report their changes through WndEventProc4Appli.
            i_ctrlTextSetting.TextSettingsCtrl_Loaded(WndEventProc4Appli);

            #endregion

            #region AttributeCtrl Init

            m_listAttributeCtrl = new List<AttributeCtrl>();

            // Init all of attribute-labels
            foreach (CustomizeWnd_AttibuteCtrl attrArea in ConfigInfoMgr.CustomizeWnd.AttibuteCtrl)
            {
                // One control per configured attribute entry, so list index i matches entry i,
                // which is later passed to Initial.
                m_listAttributeCtrl.Add(new AttributeCtrl());
            }

            for (int i = 0; i < m_listAttributeCtrl.Count; i++)
            {
                // All start hidden; the cable type handler initializes the selected one on first
                // use and shows it.
                m_listAttributeCtrl[i].Visibility = Visibility.Hidden;
                i_gAttributeCtrl.Children.Add(m_listAttributeCtrl[i]);
            }

            #endregion

            // Every cable type starts unloaded, so the first selection of each applies its saved
            // registry settings.
            LoadCableTypeCompleted = new Dictionary<CableTypeEx, bool>();
            LoadCableTypeCompleted.Add(CableTypeEx.General, false);
            LoadCableTypeCompleted.Add(CableTypeEx.FacePlate, false);
            LoadCableTypeCompleted.Add(CableTypeEx.CableFlag, false);
            LoadCableTypeCompleted.Add(CableTypeEx.DiecutFlag, false);
            LoadCableTypeCompleted.Add(CableTypeEx.PatchPanel, false);
            LoadCableTypeCompleted.Add(CableTypeEx.CableWrap, false);
            LoadCableTypeCompleted.Add(CableTypeEx.PunchDownBlock, false);
            LoadCableTypeCompleted.Add(CableTypeEx.HeatShrinkTube, false);
            LoadCableTypeCompleted.Add(CableTypeEx.PVCTube, false);

            // Order matters: selecting the printer loads the media list and fonts, and the cable
            // type selection that follows uses that media list. AppInitialized is still false, so
            // CheckPrinterIsExist returns true and the document is not marked as changed.
            InitialPrinter();
            InitialCableType();


            // Draws at once instead of waiting for the poller; RefreshPreview only draws when bPAC
            // reports an update pending.
            this.RefreshPreview();

            // Later changes now mark the document as changed and the printer checks become active.
            AppInitialized = true;

            return null;
        }

        public void CloseAppWithError()
        {
            // Environment.Exit ends the process immediately, so Window_Closing and Window_Closed
            // do not run and nothing is saved to the registry.
            Environment.Exit(0);
        }
        #endregion

        #region Wnd Event
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Three open windows always block closing. With two, closing is refused unless the
            // second is the serial-number or database window, and even then a file dialog blocks
            // it. With any other count only a file dialog blocks it. Example: main window plus the
            // serial data window and no file dialog may close.
            if (3 == Application.Current.Windows.Count)
            {
                e.Cancel = true;
                return;
            }
            else if (2 == Application.Current.Windows.Count)
            {
                if (null == Static.SerialNumberDataWnd && null == Static.DatabaseWnd)
                {
                    e.Cancel = true;
                    return;
                }
                else
                {
                    if (null != fileDialog)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
            else
            {
                if (null != fileDialog)
                {
                    e.Cancel = true;
                    return;
                }
            }

            if (true == LbxChanged)
            {
                // Yes saves; a failed save shows an error and cancels, and a null result (the
                // SaveAs dialog was dismissed) cancels silently. No closes without saving; Cancel
                // keeps the window open.
                MessageBoxResult msgResult = Message.QuestionMsg(ConfigInfoMgr.QuestionMsg.SaveLBXFile);
                switch (msgResult)
                {
                    case MessageBoxResult.No:
                        break;
                    case MessageBoxResult.Yes:
                        {
                            bool? bSaveResult = Save();
                            if (null != bSaveResult)
                            {
                                if ((bool)bSaveResult)
                                {

                                }
                                else
                                {
                                    Message.ErrMsg(ConfigInfoMgr.ErrorMsg.SaveLBXFileFailed);
                                    e.Cancel = true;
                                }
                            }
                            else
                            {
                                e.Cancel = true;
                            }
                        }
                        break;
                    case MessageBoxResult.Cancel:
                        {
                            e.Cancel = true;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the new or changed printer options, stops the preview thread, then writes
        /// settings from bPAC to RegistryInfo and the registry, releases the config, and closes the
        /// serial data window. The thread has left its loop before bPAC settings are read.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            //Save User Setting
            SaveUsedPrinters(NewPrinters);

            //destroy thread
            if (null != m_threadPreview)
            {
                // 0 tells UpdatePreviewProc to leave its loop; this thread then spins until the
                // poller writes -1.
                iPreviewThreadStatus = 0;
                while (iPreviewThreadStatus >= 0)
                {
                    Thread.Sleep(1);
                }
                m_threadPreview = null;
            }

            SetAppInfoMgrData();
            RegistryInfo.SetDataToRegedit();
            ConfigInfoMgr.Destroy();
            if (null != Static.SerialNumberDataWnd)
            {
                // AllowClose first so the serial window accepts the Close call.
                Static.SerialNumberDataWnd.AllowClose();
                Static.SerialNumberDataWnd.Close();
            }
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // The companion windows are repositioned to follow the main window whenever it moves.
            if (null != Static.DatabaseWnd)
                Static.DatabaseWnd.AdjustWnd();
            if (null != Static.SerialNumberDataWnd)
                Static.SerialNumberDataWnd.AdjustWnd();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The length label's position depends on the window width, so it is recomputed on
            // every resize.
            UpdatePreviewLength();
            if (null != Static.DatabaseWnd)
                Static.DatabaseWnd.AdjustWnd();
            if (null != Static.SerialNumberDataWnd)
                Static.SerialNumberDataWnd.AdjustWnd();
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (null != Static.SerialNumberDataWnd)
                Static.SerialNumberDataWnd.AdjustWnd();
            if (null != Static.DatabaseWnd)
                Static.DatabaseWnd.AdjustWnd();
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Message.ms is brought forward whenever the main window is activated.
            if (null != Message.ms)
                Message.ms.Activate();

            // Focus is moved off the serial-number box onto the update button when the window is
            // activated.
            if (i_ctrlTextSetting.i_ctrlSerialNumber.i_rtbSerialNumber.IsFocused)
            {
                i_ctrlTextSetting.i_ctrlSerialNumber.i_btnUpdateSerialNumberDataA.Focus();
            }
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Same focus move when the window is deactivated.
            if (i_ctrlTextSetting.i_ctrlSerialNumber.i_rtbSerialNumber.IsFocused)
            {
                i_ctrlTextSetting.i_ctrlSerialNumber.i_btnUpdateSerialNumberDataA.Focus();
            }
        }

        /// <summary>
        /// Central callback for the text settings, attribute controls and the serial and database
        /// windows. The outermost event is stored in eWndEvent4Current so nested calls can tell
        /// what triggered them, and only that outermost call resets it. Exceptions are swallowed,
        /// with media checks turned into an error string, and the per-event result or null is
        /// returned.
        /// </summary>
        private object WndEventProc4Appli(WndEvent eWndEvent, object objParam)
        {
            #region Dispatch WndEvent
            object objReturn = null;

            bool bIs4Outside = false;
            // Only a call that finds no event in progress claims the slot; nested calls leave it
            // alone.
            if (WndEvent.None == eWndEvent4Current)
            {
                eWndEvent4Current = eWndEvent;
                bIs4Outside = true;
            }

            try
            {
                switch (eWndEvent)
                {
                    case WndEvent.RefreshTextObject:
                        // The serial data table is not resized when the refresh comes from
                        // selecting a text object, only from other refreshes.
                        if (WndEvent.SetSelectedTextObject != eWndEvent4Current)
                        {
                            if (null != Static.SerialNumberDataWnd)
                            {
                                Static.SerialNumberDataWnd.ResizeDataTable4CableTypeChanged();
                            }
                        }
                        if (null != Static.DatabaseBind)
                        {
                            // The database binding panel follows the currently selected object.
                            Static.DatabaseBind.UpdateDataBaseSettingsData(bPAC.GetSelectedObjectIndex());
                        }
                        break;

                    case WndEvent.AttributeChanged4PunchDownBlock:
                        // Null marks every text object for reload before the refresh.
                        i_ctrlTextSetting.i_ctrlSerialNumber.SerialNumberMgr.SetTextObjectReloadFlag(null, true);
                        i_ctrlTextSetting.i_ctrlSerialNumber.SerialNumberMgr.RefreshTextObject();
                        break;
                    case WndEvent.SerialNumberWndClosed:
                        // Closing the serial-number window clears all serial number data.
                        i_ctrlTextSetting.i_ctrlSerialNumber.ClearAllSerialNumberData();
                        break;

                    case WndEvent.SetSelectedTextObject:
                        {
                            // Selects the object in bPAC and scrolls so its border is centred:
                            // offset = left margin − (viewport width − border width) / 2. Example:
                            // margin 300, width 100, viewport 400 gives 300 − 150 = 150.
                            int idxSelected = (int)objParam;
                            bPAC.SetSelectedObjectIndex(idxSelected);
                            double dMargin = m_dataLBX[idxSelected].Border.Margin.Left;
                            double dWidth = m_dataLBX[idxSelected].Border.Width;
                            double hOffset = dMargin - (i_svPreview.ActualWidth - dWidth) / 2;
                            i_svPreview.ScrollToHorizontalOffset(hOffset);
                            i_ctrlTextSetting.i_ctrlSerialNumber.UpdateAttributeData();
                        }
                        break;
                    case WndEvent.SetTextObjectContentByIndex:
                        {
                            // Expects index, text and three flags in that order, forwarded
                            // unchanged.
                            object[] objParams = (object[])objParam;
                            i_ctrlTextSetting.i_ctrlSerialNumber.SerialNumberMgr.SetTextObjectContentByIndex((int)objParams[0], (string)objParams[1],
                                                                                                              (bool)objParams[2], (bool)objParams[3], (bool)objParams[4]);
                        }
                        break;
                    case WndEvent.SerialNumberRTBKeyEvent4Ctrl:
                        {
                            Key objKey = (Key)objParam;
                            switch (objKey)
                            {
                                case Key.B:
                                    if (null != i_ctrlTextSetting.i_btnBold.IsChecked)
                                    {
                                        bool bIsChecked = (bool)i_ctrlTextSetting.i_btnBold.IsChecked;
                                        if (bIsChecked)
                                            i_ctrlTextSetting.i_btnBold.IsChecked = false;
                                        else
                                            i_ctrlTextSetting.i_btnBold.IsChecked = true;
                                    }
                                    break;
                                case Key.I:
                                    if (null != i_ctrlTextSetting.i_btnItalic.IsChecked)
                                    {
                                        bool bIsChecked = (bool)i_ctrlTextSetting.i_btnItalic.IsChecked;
                                        if (bIsChecked)
                                            i_ctrlTextSetting.i_btnItalic.IsChecked = false;
                                        else
                                            i_ctrlTextSetting.i_btnItalic.IsChecked = true;
                                    }
                                    break;
                                case Key.U:
                                    if (null != i_ctrlTextSetting.i_btnUnderline.IsChecked)
                                    {
                                        bool bIsChecked = (bool)i_ctrlTextSetting.i_btnUnderline.IsChecked;
                                        if (bIsChecked)
                                            i_ctrlTextSetting.i_btnUnderline.IsChecked = false;
                                        else
                                            i_ctrlTextSetting.i_btnUnderline.IsChecked = true;
                                    }
                                    break;
                                case Key.Oem4:
                                    i_ctrlTextSetting.i_btnFontSize_Smaller_Click();
                                    break;
                                case Key.Oem6:
                                    i_ctrlTextSetting.i_btnFontSize_Bigger_Click();
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;

                    case WndEvent.UpdateLabelLength4WithAutoValue:
                        // The attribute control for the current cable type is indexed by the
                        // type's numeric value.
                        m_listAttributeCtrl[Convert.ToInt32(bPAC.GetCableType())].UpdateAttributeDataByTextSettings();
                        break;

                    case WndEvent.SetNull2PopupWnd:
                        // A closing popup passes itself; a reference comparison picks which static
                        // slot to clear. Both branches redraw the overlays, and the database
                        // branch also unchecks the database button.
                        if (Static.DatabaseWnd == objParam)
                        {
                            Static.DatabaseWnd = null;
                            UpdatePreviewData();
                            i_ctrlTextSetting.i_btnDataBaseSetting.IsChecked = false;
                        }
                        else if(Static.SerialNumberDataWnd == objParam)
                        {
                            Static.SerialNumberDataWnd = null;
                            UpdatePreviewData();
                        }
                        break;

                    case WndEvent.DataBaseBtnClick:
                        // Result is whether a database window is open afterwards.
                        objReturn = DataBaseBtnClick();
                        break;

                    case WndEvent.CheckMediaNameInCurPrinter:
                        {
                            // Packs the tape-check flag and current media list for
                            // CheckMediaProc4Loading, which runs in a loading dialog, or directly
                            // if one is already showing. The result is null on success or an error
                            // string.
                            object[] objParams;
                            objParams = new object[2];
                            objParams[0] = (bool)objParam;
                            objParams[1] = listMediaName4CurPrinter;
                            objReturn = DoLoadingProc(new lpfnMethod4LoadingDlg(CheckMediaProc4Loading), objParams, true);
                            objParams = null;
                        }
                        break;

                    case WndEvent.UpdateFlagLayout:
                        {
                            // Adjusts ObjectBindInfo toward idxLayout % 2 + 1 entries, one entry
                            // per call, by removing the last key or adding the next key with an
                            // empty column. Example: idxLayout 3 aims at 2 entries; with 1 entry,
                            // key 1 is added. Then bPAC gets the layout and the serial objects are
                            // reloaded.
                            int idxLayout = (int)objParam;
                            if (null != Static.DatabaseBind)
                            {
                                if ((idxLayout % 2 + 1) < Static.DatabaseBind.ObjectBindInfo.Count)
                                {
                                    Static.DatabaseBind.ObjectBindInfo.Remove(Static.DatabaseBind.ObjectBindInfo.Count - 1);
                                }
                                else if ((idxLayout % 2 + 1) > Static.DatabaseBind.ObjectBindInfo.Count)
                                {
                                    Static.DatabaseBind.ObjectBindInfo.Add(Static.DatabaseBind.ObjectBindInfo.Count, String.Empty);
                                }
                            }
                            bPAC.SetFlagLayout(idxLayout);
                            i_ctrlTextSetting.i_ctrlSerialNumber.ReloadObjects();
                        }
                        break;
                }
            
            }
            catch (Exception)
            { 
                // A media check that throws reports the media error; null would read as success.
                if (WndEvent.CheckMediaNameInCurPrinter == eWndEvent)
                {
                    objReturn = ConfigInfoMgr.ErrorMsg.PrinterOfflineOrMediaFailed;
                }
            }

            // Only the call that claimed the slot clears it.
            if (bIs4Outside)
            {
                eWndEvent4Current = WndEvent.None;
            }

            return objReturn;
            #endregion
        }

        /// <summary>
        /// Shows the cable type dialog seeded with the current printer and type (-1 becomes 0). The
        /// printer picked there is checked even when the dialog was cancelled; an unsupported
        /// printer after OK shows an error, and exits when none are installed. Returns true and
        /// writes the indices back only when OK was pressed and the printer is supported.
        /// </summary>
        private bool OpenSelectCableTypeDlg(ComboBox cbPrinter, ref int idxPrinter, ref int iCableType)
        {
            bool bIsLoadOk = false;
            if (-1 == iCableType)
            {
                iCableType = 0;
            }
            SelectCableTypeDlg dlg = new SelectCableTypeDlg(this, cbPrinter, idxPrinter, iCableType);

            bool? bSelectResult = dlg.ShowDialog();
            // Read from the dialog's combo whatever the dialog result was.
            bool IsCurPrinterSupport = bPAC.IsPrinterExistAndSupported(dlg.i_cbPrinter.SelectedItem.ToString());

            if (bSelectResult == true && IsCurPrinterSupport == false)
            {
                List<string> installedList = bPAC.GetInstalledPtPrinters();
                if (installedList == null || installedList.Count == 0)
                {
                    Message.ErrMsg(ConfigInfoMgr.ErrorMsg.UsablePrinterNotFound);
                    CloseAppWithError();
                }
                else
                    Message.ErrMsg(ConfigInfoMgr.ErrorMsg.PrinterNotAvailiable);
            }

            // Re-syncs the main printer combo with the installed printers without error pop-ups.
            CheckPrinterIsExist(i_cbPrinter, false);

            if(!IsCurPrinterSupport)
                return bIsLoadOk;

            if (bSelectResult == true && bSelectResult != null)
            {
                idxPrinter = dlg.i_cbPrinter.SelectedIndex;
                iCableType = dlg.m_idxCableType;
                bIsLoadOk = true;
            }

            return bIsLoadOk;
        }

        /// <summary>
        /// When a loading dialog is already showing, the work runs directly on the calling thread
        /// and its result is returned, so nested calls do not stack dialogs. Otherwise a LoadingDlg
        /// runs it and ShowDialogEx's result is returned; m_dlgLoading is cleared in finally, and
        /// exceptions pass through unchanged.
        /// </summary>
        public object DoLoadingProc(lpfnMethod4LoadingDlg lpfnLoadingProc, object objParam, bool bIsLogicProc = false, bool lowPriority = false)
        {
            object objReturn = null;

            if(null != m_dlgLoading)
            {
                objReturn = lpfnLoadingProc(objParam);
            }
            else
            {
                try
                {
                    m_dlgLoading = new LoadingDlg(lpfnLoadingProc, objParam, bIsLogicProc, lowPriority);
                    objReturn = m_dlgLoading.ShowDialogEx();
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    m_dlgLoading = null;
                }
            }

            return objReturn;
        }

        protected void UpdatePreviewProc()
        {
            // Loop runs while the status is 1; Window_Closed sets 0 to end it.
            while (1 == iPreviewThreadStatus)
            {
                #region Need Catch Thread Exception
                try
                {
                    // No updates while a loading dialog is up, so redraws wait until the loading
                    // work is done.
                    if (null == m_dlgLoading)
                    {
                        if (null != bPAC)
                        {
                            // The image is regenerated only on the update flag; the overlays are
                            // rebuilt on either flag. Both calls queue work on the UI thread.
                            bool bUpdate = bPAC.GetUpdatePreviewFlag();
                            bool bObjChg = bPAC.GetSelectedTextObjectChangedFlag();
                            if (bUpdate) UpdatePreview();
                            if (bUpdate || bObjChg) UpdatePreviewData();
                        }
                        else
                        {
                            // A null bPAC ends the thread at once.
                            return;
                        }
                    }
                }
                catch (Exception)
                {

                }
                #endregion
                Thread.Sleep(10);
            }
            // Tells Window_Closed the loop has exited.
            iPreviewThreadStatus = -1;
        }

        private void RefreshPreview()
        {
            // Same check as the poller but synchronous, for use right after loads and on first
            // display.
            if (null != bPAC && bPAC.GetUpdatePreviewFlag())
            {
                UpdatePreview();
                UpdatePreviewData();
            }
        }

        //Pls Call it if TextSetting is changed or LBX is changed
        protected void UpdatePreview()
        {
            // After start-up every redraw marks the document as changed; callers that load files
            // clear the flag again afterwards.
            if (AppInitialized && !LbxChanged)
            {
                LbxChanged = true;
            }

            // Queued on the UI thread, so it works from both the poller and UI code. The document
            // is exported at 120 to a temp bitmap, which is read, shown and deleted.
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Each export gets a new GUID file name in the temp folder.
                    string strDestFile = System.IO.Path.GetTempPath() + @"\~" + CommonFunc.GenerateGUID() + @".bmp";
                    if (null != bPAC && bPAC.ExportDocument2Bmp(strDestFile, 120))
                    {
                        // Up to 10 checks for the file with one second of sleep between misses,
                        // run on the UI thread; if the file never appears the old image stays.
                        for (int i = 0; i < 10; i++)
                        {
                            if (File.Exists(strDestFile))
                            {
                                WriteableBitmap bitMap = null;
                                MemoryStream imgStream = null;
                                // The bytes are read into memory first so the temp file is not
                                // held open when it is deleted.
                                imgStream = new MemoryStream(File.ReadAllBytes(strDestFile));
                                bitMap = new WriteableBitmap(BitmapFrame.Create(imgStream));
                                imgStream.Close();
                                i_imgPreview.Source = bitMap;

                                CableTypeEx cableType = bPAC.GetCableType();

                                // General, heat shrink and PVC tube previews are scaled to 120
                                // units high keeping the aspect: width = PixelWidth × 120 /
                                // PixelHeight. Example: 600×240 pixels gives 300. Other types are
                                // shown at pixel width.
                                if (cableType == CableTypeEx.General || cableType == CableTypeEx.HeatShrinkTube || cableType == CableTypeEx.PVCTube)
                                {   
                                    i_imgPreview.Width = bitMap.PixelWidth * (120.0 / bitMap.PixelHeight);
                                }
                                else
                                {
                                    i_imgPreview.Width = bitMap.PixelWidth;
                                }


                                // The white background follows the image width.
                                i_bgWhiteMark.Width = i_imgPreview.Width;
                                UpdatePreviewLength();
                                File.Delete(strDestFile);
                                // Passing true makes the runtime collect before returning; the
                                // size value is not used.
                                GC.GetTotalMemory(true);
                                break;
                            }
                            else
                            {
                                Thread.Sleep(1000);
                            }
                        }
                    }
                }), null);
        }

        /// <summary>
        /// Media names starting with "FL " hide the length label. Otherwise the preview length is
        /// shown in mm with one decimal or in inches with two, and the label is centred under the
        /// visible part of the image.
        /// </summary>
        public void UpdatePreviewLength()
        {
            string mediaName = bPAC.GetCurrentMediaName();
            if (mediaName.StartsWith("FL "))
            {
                i_imgPreview_Length.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }
            else
            {
                i_imgPreview_Length.Visibility = System.Windows.Visibility.Visible;
            }

            int iPreviewLength = bPAC.GetPreviewLength();
            switch (bPAC.GetUnitType())
            {
                case UnitType.MM:
                    i_imgPreview_Length.Content = CommonFunc.Dpi2MM(iPreviewLength, 1) + " " + ConfigInfoMgr.ConfigInfo.UnitType.MM;
                    break;
                case UnitType.Inch:
                    i_imgPreview_Length.Content = CommonFunc.Dpi2Inch(iPreviewLength, 2) + " " + ConfigInfoMgr.ConfigInfo.UnitType.Inch;
                    break;
                default:
                    break;
            }

            // Layout is forced so the ActualWidth values below are current.
            i_imgPreview.UpdateLayout();
            i_imgPreview_Length.UpdateLayout();

            // Visible width is the image's right edge, capped at window width minus 16; the part
            // of the left margin still on screen after scrolling is taken off and later added back
            // as an offset. Example: image 500, margin 20, window 400, no scroll: min(520, 384) =
            // 384, offset 20, 364 left; a 60-wide label gets left 152 + 20 = 172.
            double dAvailWidth = Math.Min(i_imgPreview.ActualWidth + i_imgPreview.Margin.Left, this.ActualWidth - 16);

            double dOffset = Math.Max(0, i_imgPreview.Margin.Left - i_svPreview.HorizontalOffset);

            dAvailWidth -= dOffset;

            Thickness lableMargin = i_imgPreview_Length.Margin;
            lableMargin.Left = (dAvailWidth - i_imgPreview_Length.ActualWidth) / 2 + dOffset;
            // Puts the label just below the vertically centred image. Example: viewer 200 high,
            // image 120 gives (200 − 120) / 2 − 4 = 36.
            lableMargin.Bottom = (i_svPreview.ActualHeight - i_imgPreview.Height) / 2 - 4;

            i_imgPreview_Length.Margin = lableMargin;
        }

        private void i_svPreview_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Scrolling moves the visible part, so the label is re-centred.
            UpdatePreviewLength();
        }

        /// <summary>
        /// Queued on the UI thread. The overlay grid is rebuilt from scratch with one LBXData item
        /// per bPAC text object: borders, serial flags, partner flags, database column labels. Then
        /// the selection is marked, the serial box is enabled or disabled, and the scroll area is
        /// sized.
        /// </summary>
        public void UpdatePreviewData()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                i_imgPreview.UpdateLayout();

                // Fixed at 120 to match the preview image height.
                i_gPreview.Height = 120;
                i_gPreview.Width = i_imgPreview.ActualWidth;

                // Cleared before the bPAC check, so a null bPAC leaves an empty overlay.
                i_gPreview.Children.Clear();
                i_gPreview.UpdateLayout();

                if (null == bPAC)
                {
                    return;
                }

                // Maps bPAC preview units to screen pixels. Example: image 300 wide, preview
                // length 600 gives 0.5.
                double dMagnif = i_imgPreview.ActualWidth / bPAC.GetPreviewLength();
                CableTypeEx iCableType4Refresh = bPAC.GetCableType();

                m_dataLBX = new LBXData(bPAC, dMagnif);

                for (int i = 0; i < m_dataLBX.Count; i++)
                {
                    i_gPreview.Children.Add(m_dataLBX[i].Border);

                    // Serial flags only show while the serial data window is open and the object
                    // has serial numbers.
                    if (null != Static.SerialNumberDataWnd && i_ctrlTextSetting.i_ctrlSerialNumber.SerialNumberMgr.GetSerialNumberCountByTextObjectIndex(i) > 0)
                    {
                        i_gPreview.Children.Add(m_dataLBX[i].SerialFlag);
                    }

                    if (CableTypeEx.CableFlag == iCableType4Refresh || CableTypeEx.DiecutFlag == iCableType4Refresh)
                    {
                        // Partner flags appear only for cable or die-cut flags in an AA layout.
                        if (bPAC.GetFlagLayout() == FlagLayout.AAHorizontal || FlagLayout.AAVertical == bPAC.GetFlagLayout())
                        {
                            i_gPreview.Children.Add(m_dataLBX[i].PartnerFlag);
                        }
                    }
                }

                if (null != Static.DatabaseBind)
                {
                    for (int i = 0; i < m_dataLBX.Count; i++)
                    {
                        i_gPreview.UpdateLayout();
                        // A shown partner flag takes its label size plus one more, so the column
                        // label is shifted by that much.
                        int iPartOffset = i_gPreview.Children.Contains(m_dataLBX[i].PartnerFlag) ? (m_dataLBX[i].PartnerFlag.labelSize + 1) : 0;

                        string strDBColName = Static.DatabaseBind.GetBindingColumnName(i);
                        if (!string.IsNullOrEmpty(strDBColName))
                        {
                            // The width passed is the grid space to the right of the border plus
                            // the partner offset.
                            m_dataLBX[i].DatabaseFlag.SetColumnName(strDBColName, (i_gPreview.ActualWidth - m_dataLBX[i].Border.Margin.Left - m_dataLBX[i].Border.Width) + iPartOffset);
                            i_gPreview.Children.Add(m_dataLBX[i].DatabaseFlag);
                        }

                        // Cable wrap keeps only the first object's binding: later ObjectBindInfo
                        // entries are blanked and the loop ends after the first object.
                        if (CableTypeEx.CableWrap == iCableType4Refresh)
                        {
                            for (int a = 1; a < Static.DatabaseBind.ObjectBindInfo.Count; a++)
                            {
                                Static.DatabaseBind.ObjectBindInfo[a] = string.Empty;
                            }
                            break;
                        }

                        // AA flag layouts label only the first object.
                        if ((CableTypeEx.CableFlag == iCableType4Refresh || CableTypeEx.DiecutFlag == iCableType4Refresh) &&
                            (bPAC.GetFlagLayout() == FlagLayout.AAHorizontal || FlagLayout.AAVertical == bPAC.GetFlagLayout()))
                            break;
                    }
                }

                if (null != Static.DatabaseRange)
                {
                    // Range mode labels the i-th object with the i-th selected cell, up to the
                    // smaller of the two counts.
                    List<string> rangeList = Static.DatabaseRange.GetSelectedCells();
                    for (int i = 0; i < rangeList.Count && i < m_dataLBX.Count; i++)
                    {
                        i_gPreview.UpdateLayout();
                        int iPartOffset = i_gPreview.Children.Contains(m_dataLBX[i].PartnerFlag) ? (m_dataLBX[i].PartnerFlag.labelSize + 1) : 0;

                        m_dataLBX[i].DatabaseFlag.SetColumnName(rangeList[i], (i_gPreview.ActualWidth - m_dataLBX[i].Border.Margin.Left - m_dataLBX[i].Border.Width) + iPartOffset);
                        i_gPreview.Children.Add(m_dataLBX[i].DatabaseFlag);

                        if ((CableTypeEx.CableFlag == iCableType4Refresh || CableTypeEx.DiecutFlag == iCableType4Refresh) &&
                            (bPAC.GetFlagLayout() == FlagLayout.AAHorizontal || FlagLayout.AAVertical == bPAC.GetFlagLayout()))
                            break;
                    }
                }

                if (m_dataLBX.Count > 0)
                {
                    // The selection falls back to 0 when it points past the object count, for
                    // example after switching to a type with fewer objects.
                    if (bPAC.GetSelectedObjectIndex() >= m_dataLBX.Count)
                    {
                        bPAC.SetSelectedObjectIndex(0);
                    }
                    int idxSelectedObject = bPAC.GetSelectedObjectIndex();

                    for (int i = 0; i < m_dataLBX.Count; i++)
                    {
                        m_dataLBX[i].Pressed = (idxSelectedObject == i) ? true : false;
                    }

                    i_ctrlTextSetting.i_ctrlSerialNumber.i_rtbSerialNumber.IsEnabled = true;
                    // The serial box is disabled when the selected object is fed by the database,
                    // through a bound column or a selected range cell at its index.
                    if ((null != Static.DatabaseBind && !string.IsNullOrEmpty(Static.DatabaseBind.GetBindingColumnName(idxSelectedObject))) ||
                        (null != Static.DatabaseRange && (Static.DatabaseRange.GetSelectedCells().Count > idxSelectedObject)))
                    {
                        i_ctrlTextSetting.i_ctrlSerialNumber.i_rtbSerialNumber.IsEnabled = false;
                    }
                }

                // The scroll grid becomes preview width plus the width-label height when that
                // exceeds its own height; otherwise its width equals its height.
                if (i_gPreview.ActualWidth + i_imgPreview_Width.Height > i_g4ScrollViewer.ActualHeight)
                {
                    i_g4ScrollViewer.Width = i_gPreview.ActualWidth + i_imgPreview_Width.Height;
                }
                else
                {
                    i_g4ScrollViewer.Width = i_g4ScrollViewer.ActualHeight;
                }
            }), null);
        }

        /// <summary>
        /// Shows the media name above the preview; when none is passed, the current media id's name
        /// in the current unit is used.
        /// </summary>
        public void UpdatePreviewLabelWidth(string strMediaName = null)
        {
            if (null == bPAC)
                return;

            if (null == strMediaName)
            {
                strMediaName = bPAC.GetMediaNameById(bPAC.GetCurrentMediaId(), bPAC.GetUnitType());
            }
            i_imgPreview_Width.Content = strMediaName;
        }

        public void ChangeSerialNumberDataWndStatus(bool bShow, bool bUpdateSerialNumberData2Preview, bool bIsLoadingDlg = false)
        {
            // Packs the show flag and the update-preview flag; already inside a loading dialog the
            // work runs directly, otherwise DoLoadingProc wraps it.
            object[] objParams = new object[2];
            objParams[0] = bShow;
            objParams[1] = bUpdateSerialNumberData2Preview;
            if (bIsLoadingDlg)
            {
                ChangeSerialNumberDataWndStatus4Loading(objParams);
            }
            else
            {
                DoLoadingProc(new lpfnMethod4LoadingDlg(ChangeSerialNumberDataWndStatus4Loading), objParams);
            }
            objParams = null;
        }

        /// <summary>
        /// Show creates the window if there is none (position, table, show, fill) or refreshes and
        /// shows the existing one; either may push the current row into the text objects and
        /// redraw. Hide closes an existing window and clears the static slot; hide with no window
        /// does nothing. Exceptions are swallowed and null is always returned.
        /// </summary>
        private object ChangeSerialNumberDataWndStatus4Loading(object objParam)
        {
            try
            {
            object[] objParams = (object[])objParam;
            if (null == Static.SerialNumberDataWnd)
            {
                if ((bool)objParams[0])
                {
                    Static.SerialNumberDataWnd = new SerialNumberDataWnd(this, i_ctrlTextSetting.i_ctrlSerialNumber.SerialNumberMgr, WndEventProc4Appli);
                    Static.SerialNumberDataWnd.AdjustWnd();
                    Static.SerialNumberDataWnd.InitialDataTable();
                    Static.SerialNumberDataWnd.Show();
                    Static.SerialNumberDataWnd.UpdateSerialNumberData();
                    if ((bool)objParams[1])
                    {
                        UpdateSerialNumberData2Preview();
                        UpdatePreviewData();
                    }
                }
            }
            else
            {
                if ((bool)objParams[0])
                {
                    Static.SerialNumberDataWnd.UpdateSerialNumberData();
                    Static.SerialNumberDataWnd.Show();
                    if ((bool)objParams[1])
                    {
                        UpdateSerialNumberData2Preview();
                        UpdatePreviewData();
                    }
                }
                else
                {
                    // AllowClose first so Close is accepted.
                    Static.SerialNumberDataWnd.AllowClose();
                    Static.SerialNumberDataWnd.Close();
                    Static.SerialNumberDataWnd = null;
                }
            }
            }
            catch (Exception)
            { 
            
            }

            return null;
        }

        /// <summary>
        /// For each text object index that has at least one serial number, the current row's value
        /// is written; objects without serial numbers keep their content.
        /// </summary>
        public void UpdateSerialNumberData2Preview()
        {
            if (null == Static.SerialNumberDataWnd)
                return;

            string[] strSerialNumberData = Static.SerialNumberDataWnd.GetCurrentSerialNumberData();

            for (int i = 0; i < strSerialNumberData.Length; i++)
            {
                if (i_ctrlTextSetting.i_ctrlSerialNumber.SerialNumberMgr.GetSerialNumberCountByTextObjectIndex(i) > 0)
                {
                    i_ctrlTextSetting.i_ctrlSerialNumber.SerialNumberMgr.SetTextObjectContentByIndex(i, strSerialNumberData[i], false, false, true);
                }
            }
        }

        /// <summary>
        /// True when there is nothing to save or the user chose No; the Save result on Yes (with
        /// the title updated on success); null on Cancel. Callers stop on null and report failure
        /// on false.
        /// </summary>
        private bool? SaveWhenLbxChanged()
        {
            if (!LbxChanged)
            {
                return true;
            }

            bool? bSaveResult = null;
            MessageBoxResult msgResult = Message.QuestionMsg(ConfigInfoMgr.QuestionMsg.SaveLBXFile);
            if (MessageBoxResult.Yes == msgResult)
            {
                bSaveResult = Save();
                if (bSaveResult != null && bSaveResult == true)
                {
                    UpdateAppTitle();
                }
            }
            else if (MessageBoxResult.No == msgResult)
            {
                bSaveResult = true;
            }

            return bSaveResult;
        }

        private void SetPrinter(int idxSelectedPrinter)
        {
            // Setting the same index raises no SelectionChanged, so the combo is first reset to -1
            // (which the handler ignores) to make the reload happen even for the current printer.
            if (i_cbPrinter.SelectedIndex == idxSelectedPrinter)
            {
                i_cbPrinter.SelectedIndex = -1;
            }
            i_cbPrinter.SelectedIndex = idxSelectedPrinter; //Reload cableType
        }

        private void SetCableType(int idxSelectedCableType)
        {
            // Same reset trick for the cable type; the handler ignores -1.
            if (i_cbCableType.SelectedIndex == idxSelectedCableType)
            {
                i_cbCableType.SelectedIndex = -1;
            }
            i_cbCableType.SelectedIndex = idxSelectedCableType; //Reload Preview
        }

        /// <summary>
        /// 菜单项点击 - 新建文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainMenu_File_SubMenu_NewFile_Click(object sender, RoutedEventArgs e)
        {
            // Null means the user cancelled, so nothing happens.
            bool? bSaveResult = SaveWhenLbxChanged();
            if (null == bSaveResult)
            {
                return;
            }
            if (!(bool)bSaveResult)
            {
                Message.ErrMsg(ConfigInfoMgr.ErrorMsg.SaveLBXFileFailed);
                return;
            }

            CreateNewFile();
        }

        /// <summary>
        /// After the dialog returns a printer and cable type, the template is reloaded under a
        /// loading dialog, the save name and title are reset, and the preview is redrawn.
        /// LbxFileReading stays true throughout so the reload keeps the template's styles; errors
        /// exit the process when no printer is installed.
        /// </summary>
        private void CreateNewFile()
        {
            try
            {
                int idxPrinter = i_cbPrinter.SelectedIndex;
                int idxCableType = i_cbCableType.SelectedIndex;
                // Stops on cancel or an unsupported printer.
                if (!OpenSelectCableTypeDlg(i_cbPrinter, ref idxPrinter, ref idxCableType))
                    return;

                LbxFileReading = true;

                object[] objParams = new object[2];
                objParams[0] = idxPrinter;
                objParams[1] = idxCableType;

                DoLoadingProc(new lpfnMethod4LoadingDlg(CreateNewFile), objParams);
                LbxSaveName = null;
                this.Title = ConfigInfoMgr.UIString.AppName;

                RefreshPreview();

                // Cleared after the redraw because UpdatePreview marks the document changed.
                LbxChanged = false;

                LbxFileReading = false;
            }
            catch (Exception exp)
            {
                LbxFileReading = false;
                if (exp.Message == ConfigInfoMgr.ErrorMsg.UsablePrinterNotFound)
                {
                    Message.ErrMsg(exp.Message);
                    CloseAppWithError();
                }
                else if (exp.Message == ConfigInfoMgr.ErrorMsg.PrinterNotAvailiable)
                {
                    Message.ErrMsg(exp.Message);
                }
                else
                {
                    Message.ErrMsg(ConfigInfoMgr.ErrorMsg.OpenLBXFileFailed);
                }
            }
        }

        /// <summary>
        /// Loader run inside the loading dialog. Opens the template, returning null on failure,
        /// marks every cable type as loaded so registry values do not overwrite the template, then
        /// selects printer and cable type through the combos, whose handlers do the reload.
        /// Exceptions while selecting are swallowed.
        /// </summary>
        private object CreateNewFile(object objParam)
        {
            if (!OpenLBXFile(AppStartupPath + @"\" + ConfigInfoMgr.ConfigInfo.TemplateFile, true))
            {
                return null;
            }

            object[] objParams = (object[])objParam;

            // Expects exactly two values: printer index and cable type index.
            if (null == objParams || 2 != objParams.Count())
            {
                return null;
            }

            try
            {
                int idxSelectedPrinter = (int)objParams[0];
                int idxSelectedCableType = (int)objParams[1];

                SetPrinter(idxSelectedPrinter); //Reload cableType

                LoadCableTypeCompleted[CableTypeEx.General] = true;
                LoadCableTypeCompleted[CableTypeEx.FacePlate] = true;
                LoadCableTypeCompleted[CableTypeEx.CableFlag] = true;
                LoadCableTypeCompleted[CableTypeEx.DiecutFlag] = true;
                LoadCableTypeCompleted[CableTypeEx.PatchPanel] = true;
                LoadCableTypeCompleted[CableTypeEx.CableWrap] = true;
                LoadCableTypeCompleted[CableTypeEx.PunchDownBlock] = true;
                LoadCableTypeCompleted[CableTypeEx.HeatShrinkTube] = true;
                LoadCableTypeCompleted[CableTypeEx.PVCTube] = true;

                SetCableType(idxSelectedCableType); //Reload Preview
            }
            catch (Exception)
            { 
            
            }

            return null;
        }

        /// <summary>
        /// Loader for a chosen .lbx file: a failed open throws so the caller shows the open-failed
        /// message. The path is split at the last backslash; example "C:\a\b.lbx" gives folder
        /// "C:\a\" and name "b.lbx". The file's printer is selected if listed, and its cable type
        /// afterwards.
        /// </summary>
        private object OpenFile(object objParam) //for dispatcher
        {
            try
            {
                string strSelectFileName = (string)objParam;
                if (!OpenLBXFile(strSelectFileName, false))
                {
                    throw new Exception();
                }
                MainWindow.DefFolder4App = strSelectFileName.Substring(0, strSelectFileName.LastIndexOf('\\') + 1);
                LbxSaveName = strSelectFileName.Substring(strSelectFileName.LastIndexOf('\\') + 1);

                //Refresh Printer ComboBox            
                string strPrinter4LBXFitle = bPAC.GetCurrentPrinterName();
                // Index of the file's printer in the combo, -1 when the file names a printer not
                // in the list.
                int idxPrinter = -1;
                for (int i = 0; i < i_cbPrinter.Items.Count; i++)
                {
                    if (i_cbPrinter.Items[i].ToString() == strPrinter4LBXFitle)
                    {
                        idxPrinter = i;
                        break;
                    }
                }
                
                // If Printer not in my list, left the current printer NOT changed
                if (-1 == idxPrinter)
                {
                    idxPrinter = i_cbPrinter.SelectedIndex;
                    // bPAC is pointed back at the printer shown in the combo.
                    bPAC.SetPrinter(i_cbPrinter.SelectedItem.ToString());
                }

                //Refresh CableType ComboBox
                int idxCableType = Convert.ToInt32(bPAC.GetCableType());
                SetPrinter(idxPrinter); //Reload cableType
                SetCableType(idxCableType); //Reload Preview
            }
            catch (Exception)
            {//Caller must catch this!
                throw;
            }
            return null;
        }

        /// <summary>
        /// 菜单项点击 - 打开文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void i_menuFile_submenuOpenFile_Click(object sender, RoutedEventArgs e)
        {
            // The lambda shows the dialog; a cancelled dialog leaves the path empty, which
            // OpenFileProcess treats as nothing to do.
            OpenFileProcess(
                () =>
                {
                    string openedFilePath = string.Empty;
                    OpenFileDlg(ref openedFilePath);
                    return openedFilePath;
                });
        }

        private void Window_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            // Marking the event handled with no effect refuses anything but files.
            e.Handled = true;
            if (!e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                e.Effects = System.Windows.DragDropEffects.None;
            }
        }

        private void Window_Drop(object sender, System.Windows.DragEventArgs e)
        {
            e.Handled = true;
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                string[] filePaths = (string[])e.Data.GetData(DataFormats.FileDrop);
                // Only the first dropped path is used.
                string filePath = filePaths[0];
                if (filePath != string.Empty)
                {
                    // The open runs later, at ApplicationIdle priority; only names ending in
                    // ".lbx" in any case are opened.
                    this.Dispatcher.BeginInvoke(
                        new Action(delegate()
                        {
                            if (filePath.ToLower().EndsWith(".lbx"))
                            {
                                OpenFileProcess(() =>
                                {
                                    return filePath;
                                });
                            }
                            else
                            {
                                Message.ErrMsg(ConfigInfoMgr.ErrorMsg.Drog_FormatIncorrect);
                            }
                        }), DispatcherPriority.ApplicationIdle);
                }
            }
            else
            {
                // Anything other than a file drop shows the format error.
                this.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            Message.ErrMsg(ConfigInfoMgr.ErrorMsg.Drog_FormatIncorrect);
                        }), null);
            }
        }

        /// <summary>
        /// Asks to save unsaved changes first, then gets the path from the delegate, which may show
        /// a dialog; an empty path stops here. The file loads under a low-priority loading dialog,
        /// then title, preview and the changed flag are updated.
        /// </summary>
        private void OpenFileProcess(Func<string> filePath)
        {
            bool? bSaveResult = SaveWhenLbxChanged();
            if (null == bSaveResult)
            {
                return;
            }
            if (!(bool)bSaveResult)
            {
                Message.ErrMsg(ConfigInfoMgr.ErrorMsg.SaveLBXFileFailed);
                return;
            }

            try
            {
                string strFileName = filePath.Invoke();

                if (strFileName == string.Empty)
                    return;

                LbxFileReading = true;

                DoLoadingProc(new lpfnMethod4LoadingDlg(OpenFile), strFileName, false, true);
                UpdateAppTitle();
                RefreshPreview();

                // Cleared after the redraw because UpdatePreview marks the document changed.
                LbxChanged = false;

                LbxFileReading = false;
            }
            catch (Exception exp)
            {
                LbxFileReading = false;
                if (exp.Message == ConfigInfoMgr.ErrorMsg.UsablePrinterNotFound)
                {
                    Message.ErrMsg(exp.Message);
                    // Without any installed printer the program exits.
                    CloseAppWithError();
                }
                else
                {
                    Message.ErrMsg(ConfigInfoMgr.ErrorMsg.OpenLBXFileFailed);
                }
            }       
        }

        /// <summary>
        /// While the dialog is open, fileDialog blocks closing and shortcuts, the database window
        /// is disabled, DoRemoveMove is called on the companion windows and drag-and-drop is off;
        /// all of this is undone afterwards and fileDialog is cleared. Returns whether a file was
        /// chosen.
        /// </summary>
        private bool OpenFileDlg(ref string strFilePath)
        {
            fileDialog = new OpenFileDialog();
            fileDialog.Filter = string.Join("|", ConfigInfoMgr.ConfigInfo.OpenFileType);
            // Starts in DefFolder4App, or the default labels folder through GetFolderPath.
            fileDialog.InitialDirectory = CommonFunc.GetFolderPath(DefFolder4App, GetDefPath4OpenAndSave());
            fileDialog.Title = ConfigInfoMgr.UIString.MainMenuFile_OpenFileDialogTitle;

            if (null != Static.DatabaseWnd)
            {
                Static.DatabaseWnd.IsEnabled = false;
                CommonFunc.DoRemoveMove(Static.DatabaseWnd);
            }
            if (null != Static.SerialNumberDataWnd)
            {
                CommonFunc.DoRemoveMove(Static.SerialNumberDataWnd);
            }
            this.AllowDrop = false;

            bool bIsPass;
            bool? bSelectResult = fileDialog.ShowDialog();
            // On cancel strFilePath is left as passed in.
            bIsPass = (bool)bSelectResult;
            if (bIsPass)
            {
                strFilePath = fileDialog.FileName;
            }

            this.AllowDrop = true;
            if (null != Static.DatabaseWnd)
            {
                Static.DatabaseWnd.IsEnabled = true;
                CommonFunc.DoAddMove(Static.DatabaseWnd);
            }
            if (null != Static.SerialNumberDataWnd)
            {
                CommonFunc.DoAddMove(Static.SerialNumberDataWnd);
            }
            fileDialog = null;

            return bIsPass;
        }

        /// <summary>
        /// On a successful open any database window is closed with bNewAndOpenFlag set, and every
        /// text object is flagged for serial-number reload. Exceptions reach the caller.
        /// </summary>
        private bool OpenLBXFile(string pathLBXFile, bool bIsTemplateLBXFile)
        {
            bool bIsPass = false;

            try
            {
                bIsPass = bPAC.Open(pathLBXFile, bIsTemplateLBXFile);
                if (bIsPass)
                {
                    if (null != Static.DatabaseWnd)
                    {
                        Static.DatabaseWnd.bNewAndOpenFlag = true;
                        Static.DatabaseWnd.Close();
                    }
                    i_ctrlTextSetting.i_ctrlSerialNumber.SerialNumberMgr.SetTextObjectReloadFlag(true, true);
                }
            }
            catch (Exception)
            {
                //Caller must catch this!
                throw;
            }

            return bIsPass;
        }

        /// <summary>
        /// The labels folder under Documents; the Desktop is used when the Documents path is empty.
        /// </summary>
        private string GetDefPath4OpenAndSave()
        {
            string strDefPath = null;
            string defPath_MyDocmnets = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            if (string.IsNullOrEmpty(defPath_MyDocmnets))
            {
                strDefPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            }
            else
            {
                strDefPath = defPath_MyDocmnets + "\\My Labels\\";
            }
            return strDefPath;
        }

        /// <summary>
        /// 菜单-保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainMenu_File_SubMenu_Save_Click(object sender, RoutedEventArgs e)
        {
            // Null means the user cancelled the dialog, so no message is shown.
            bool? bIsSaveLbxFile = Save();
            if (null != bIsSaveLbxFile)
            {
                if (true == (bool)bIsSaveLbxFile)
                {
                    UpdateAppTitle();
                }
                else
                {
                    Message.ErrMsg(ConfigInfoMgr.ErrorMsg.SaveLBXFileFailed);
                }
            }
        }

        /// <summary>
        /// 菜单-另存为
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainMenu_File_SubMenu_SaveAs_Click(object sender, RoutedEventArgs e)
        {
            // Same result handling as Save.
            bool? bIsSaveLbxFile = SaveAs();
            if (null != bIsSaveLbxFile)
            {
                if (true == (bool)bIsSaveLbxFile)
                {
                    UpdateAppTitle();
                }
                else
                {
                    Message.ErrMsg(ConfigInfoMgr.ErrorMsg.SaveLBXFileFailed);
                }
            }
        }

        /// <summary>
        /// 保存。null则出错，false保存失败，true保存成功。
        /// </summary>
        /// <returns></returns>
        private bool? Save()
        {
            // Goes to SaveAs when the document was never saved or the name is empty with no
            // folder; otherwise bPAC.Save writes the open file. An exception sets the name to
            // empty, which sends later saves to SaveAs only when DefFolder4App is also empty.
            bool? bResult = null;
            try
            {
                if (null == LbxSaveName || (string.IsNullOrEmpty(DefFolder4App) && (string.Empty == LbxSaveName)))
                {
                    bResult = SaveAs();
                }
                else
                {
                    if (bPAC.Save())
                    {
                        bResult = true;
                        LbxChanged = false;
                    }
                    else
                    {
                        bResult = false;
                    }
                }
            }
            catch (Exception)
            {
                LbxSaveName = string.Empty;
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// 另存为。null则出错，false保存失败，true保存成功。
        /// </summary>
        /// <returns></returns>
        private bool? SaveAs()
        {
            // Companion windows are handled as in OpenFileDlg. Choosing the current file falls
            // back to Save; any other path uses bPAC.SaveAs and then records folder and name.
            // Returns null when the dialog is cancelled, false on failure, true on success.
            bool? bResult = null;
            if (null != Static.DatabaseWnd)
            {
                Static.DatabaseWnd.IsEnabled = false;
                CommonFunc.DoRemoveMove(Static.DatabaseWnd);
            }
            if (null != Static.SerialNumberDataWnd)
            {
                CommonFunc.DoRemoveMove(Static.SerialNumberDataWnd);
            }
            this.AllowDrop = false;

            #region Create file save dialog
            try
            {
                fileDialog = new SaveFileDialog();
                fileDialog.Filter = string.Join("|", ConfigInfoMgr.ConfigInfo.SaveFileType);

                // The default name is the first text object's content, or its object name when the
                // content is empty.
                string defName = bPAC.GetTextObjectContentByIndex(0);
                if (string.IsNullOrEmpty(defName))
                {
                    defName = bPAC.GetTextObjectNameByIndex(0);
                }
                defName = defName.Replace("\r\n", "");
                // Folder + name + ".lbx" must fit in 260 characters less one for the terminating
                // null. Example: folder 200, name 70 gives 274 > 259, so the name is cut to 259 −
                // 204 = 55 characters.
                if (DefFolder4App.Length + defName.Length + ".lbx".Length > 260 - "\0".Length)
                {
                    defName = defName.Substring(0, 260 - "\0".Length - (DefFolder4App.Length + ".lbx".Length));
                }
                defName += ".lbx";
                // An existing save name wins over the generated default.
                fileDialog.FileName = string.IsNullOrEmpty(LbxSaveName) ? defName : LbxSaveName;
                fileDialog.InitialDirectory = CommonFunc.GetFolderPath(DefFolder4App, GetDefPath4OpenAndSave());
                fileDialog.Title = ConfigInfoMgr.UIString.MainMenuFile_SaveFileDialogTitle;
                if (true == fileDialog.ShowDialog(this))
                {
                    string strTempFileDefPath = fileDialog.FileName.Substring(0, fileDialog.FileName.LastIndexOf('\\') + 1);
                    string strTempFileSaveName = fileDialog.FileName.Substring(fileDialog.FileName.LastIndexOf('\\') + 1);
                    // ".lbx" is added unless already present in any case; "a.txt" becomes
                    // "a.txt.lbx".
                    if (!System.IO.Path.HasExtension(strTempFileSaveName) || !System.IO.Path.GetExtension(strTempFileSaveName).Equals(".lbx", StringComparison.CurrentCultureIgnoreCase))
                    {
                        strTempFileSaveName = strTempFileSaveName + ".lbx";
                    }

                    // Exact string comparison, so a difference only in letter case is treated as a
                    // new path.
                    if (strTempFileDefPath == DefFolder4App && strTempFileSaveName == LbxSaveName)
                    {
                        bResult = Save();
                    }
                    else if (bPAC.SaveAs(strTempFileDefPath + strTempFileSaveName, true))
                    {
                        DefFolder4App = strTempFileDefPath;
                        LbxSaveName = strTempFileSaveName;

                        LbxChanged = false;
                        bResult = true;
                    }
                    else
                    {
                        bResult = false;
                    }
                }
            }
            catch (Exception)
            {
                bResult = false;
            }
            #endregion

            this.AllowDrop = true;
            if (null != Static.DatabaseWnd)
            {
                Static.DatabaseWnd.IsEnabled = true;
                CommonFunc.DoAddMove(Static.DatabaseWnd);
            }
            if (null != Static.SerialNumberDataWnd)
            {
                CommonFunc.DoAddMove(Static.SerialNumberDataWnd);
            }
            fileDialog = null;

            return bResult;
        }

        private void MainMenu_File_SubMenu_Print_Click(object sender, RoutedEventArgs e)
        {
            ShowPrintWnd();
        }

        private void i_menuFile_submenuQuit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /////////////////////////////////////
        #region Transfer
        private void MainMenu_Transfer_Click(object sender, RoutedEventArgs e)
        {
            // Checks that the printer supports transfer and is connected, with PTInfo receiving
            // the printer's file name list, and shows TransferWnd. CSV is used only when its
            // checkbox is visible and checked. The transfer runs as logic work in a loading
            // dialog; its bool result picks the success or failure message.
            if (null == bPAC)
                return;
            try
            {
                if (!bPAC.IsTransferSupportedOnCurrentPrinter())
                {
                    Message.ErrMsg(ConfigInfoMgr.ErrorMsg.Transfer_PrinterNotSupported);
                    return;
                }

                // Check printer status
                string portName = bPAC.GetCurrentPrinterPortName();
                string printerName = bPAC.GetCurrentPrinterName();
                int printerId = bPAC.GetCurrentPrinterID();
                List<string> PTInfo = null;
                // The status query fills PTInfo; a false result means not connected.
                if (!TransferClass.GetPrinterStatusForApp(portName, printerName, printerId, ref PTInfo))
                {
                    Message.ErrMsg(ConfigInfoMgr.ErrorMsg.Transfer_PrinterNotConnected);
                    return;
                }

                // Then open window
                TransferWnd w = new TransferWnd(this);
                if ((bool)w.ShowDialog())
                {
                    // Transfer begin
                    bool isCSV = false;
                    if(Visibility.Visible == w.cbcsv.Visibility)
                    {
                        if (true == w.cbcsv.IsChecked)
                        {
                            isCSV = true;
                        }
                    }
                    bPAC.TrackTransfer(isCSV);
                    bool isTransferComplete = false;
                    // The parameter order is the contract of the worker below: transfer id, CSV
                    // flag, CSV data getter (bound to the database window only when CSV is used),
                    // printer file names.
                    isTransferComplete = (bool)DoLoadingProc(
                        new lpfnMethod4LoadingDlg(MainMenu_Transfer_Click),
                        new object[] { w.iCurTransferId, isCSV, isCSV ? new Func<object[]>(Static.DatabaseWnd.GetDataTable4Transfer) : null, PTInfo },
                        true);

                    if (isTransferComplete)
                    {
                        Message.NoticeMsg(ConfigInfoMgr.NoticeMsg.Transfer_Succeeded);
                    }
                    else
                    {
                        Message.ErrMsg(ConfigInfoMgr.ErrorMsg.Transfer_Failed);
                    }
                }
            }
            catch (Exception)
            {
                Message.ErrMsg(ConfigInfoMgr.ErrorMsg.Transfer_Failed);
            }
        }

        /// <summary>
        /// 以ANSI方式获取字符串长度
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static int GetAnsiLength(string str)
        {
            // Byte count in the system default ANSI code page; example "AB" gives 2, and a
            // double-byte character counts as 2.
            var defaultBytes = Encoding.GetEncoding(0).GetBytes(str);
            return defaultBytes.Length;
        }

        /// <summary>
        /// 以ANSI方式截取字符串从开始到指定长度
        /// </summary>
        /// <param name="str"></param>
        private static string TakeByAnsiLength(string str, int length)
        {
            // Returns the string unchanged when its byte count is below the limit; otherwise the
            // first length bytes are decoded.
            byte[] defaultBytes = Encoding.GetEncoding(0).GetBytes(str);
            if (defaultBytes.Length < length)
            {
                return str;
            }
            else
            {
                string s2 = Encoding.GetEncoding(0).GetString(defaultBytes, 0, length);
                // The ANSI code page turns a double-byte character that is cut in half into '?', so
                // a trailing '?' is removed.
                if (s2.Last<char>() == '?')//会是一个半个汉字
                {
                    s2 = s2.Remove(s2.Length - 1);//截取掉半个汉字
                }
                return s2;
            }
        }

        private string checkTransferNameExisted(string strCsvFileName, string pathSystemTemp, List<string> fileNames)
        {
            // Base name is the part before the last dot; it is cut to 15 ANSI bytes. While that
            // name is in fileNames, 1, 2, … is appended and the base trimmed so the whole stays
            // within 15 bytes. Example: 15-byte "ABCDEFGHIJKLMNO" clashes; index 1 gives 16 > 15,
            // so 14 bytes + "1".
            string name = strCsvFileName.Substring(0, strCsvFileName.LastIndexOf("."));//不包括.csv
            string destFileName = TakeByAnsiLength(name, 15);
            int index = 0;
            while (fileNames.Contains(destFileName))
            {
                string uIndex = (++index).ToString();
                destFileName = TakeByAnsiLength(name, (GetAnsiLength(name) + uIndex.Length) > 15 ? (15 - uIndex.Length) : GetAnsiLength(name)) + uIndex;
            }
            destFileName += strCsvFileName.Substring(strCsvFileName.LastIndexOf("."));//加上.csv
            //判断使用转存后名称存在的话，更改csv名称
            System.IO.File.Move(pathSystemTemp + "\\" + strCsvFileName, pathSystemTemp + "\\" + destFileName);
            return destFileName;
        }

        /// <summary>
        /// 用于文件转存的Thread
        /// </summary>
        /// <param name="objParam">objParam[0-3] = {transferIndex, isCsv,CsvDataGetters,win32name}</param>
        /// <returns></returns>
        private object MainMenu_Transfer_Click(object objParam)
        {
            // Worker: makes a GUID subfolder in the temp folder, saves a copy of the document
            // there (named after LbxSaveName or "<transferIndex>.lbx"), writes the CSV if
            // requested, then runs TransferStart, the CSV transfer, the LBX transfer and
            // TransferEnd. The finally block deletes the files and the whole folder; returns true
            // only when every step succeeded.
            bool bRetVal = false;

            string tempPath = null, lbxFileName = null, csvFileName = null;

            try
            {
                object[] objParams = (object[])objParam;

                // Unboxing needs the boxed value to be exactly UInt32, so the transfer id must be
                // passed as that type.
                UInt32 transferIndex = (UInt32)objParams[0];
                bool isCSV = (bool)objParams[1];

                // Save current data as lbx
                // sep files to temp folder
                tempPath = System.IO.Path.GetTempPath();
                // A missing or empty temp path ends the transfer before anything is written.
                if (string.IsNullOrEmpty(tempPath) || !System.IO.Directory.Exists(tempPath))
                {
                    throw new Exception("System temp path is invalid!");
                }
                string strGUID = CommonFunc.GenerateGUID();
                tempPath += strGUID;
                if (!System.IO.Directory.Exists(tempPath))
                {
                    System.IO.Directory.CreateDirectory(tempPath);
                }
                // Checked again because CreateDirectory may have failed to produce the folder.
                if (!System.IO.Directory.Exists(tempPath))
                {
                    throw new Exception("System temp path for transfer is invalid!");
                }

                if (string.IsNullOrEmpty(LbxSaveName))
                {
                    lbxFileName = tempPath + "\\" + transferIndex.ToString() + ".lbx";
                    if (!bPAC.SaveAs(tempPath + "\\" + transferIndex.ToString() + ".lbx", false))
                    {
                        throw new Exception("Save as to LBX for transfer failed!");
                    }
                }
                else
                {
                    lbxFileName = tempPath + "\\" + LbxSaveName;
                    if (!bPAC.SaveAs(tempPath + "\\" + LbxSaveName, false))
                    {
                        throw new Exception("Save to LBX for transfer failed!");
                    }
                }
                string printerName = bPAC.GetCurrentPrinterName();
                string portName = bPAC.GetCurrentPrinterPortName();
                int printerId = bPAC.GetCurrentPrinterID();

                Func<object[]> CSVDataGetter = null;
                if (isCSV)
                {
                    CSVDataGetter = (Func<object[]>)objParams[2];
                    // GenerateCsv returns only the file name; the full path is built after the
                    // clash check.
                    csvFileName = GenerateCsv(CSVDataGetter, tempPath);
                    if (string.IsNullOrEmpty(csvFileName))
                    {
                        throw new Exception("Generate csv file failed!");
                    }
                    List<string> win32Name = (List<string>)objParams[3];
                    // With the printer's name list, a clashing CSV name is renamed before
                    // transfer.
                    if (win32Name != null)
                        //如果csvFileName存在于打印机中,此时csvFileName在在打印机中的名称与win32name名称一样,需要更改csvFileName名称
                        csvFileName = checkTransferNameExisted(csvFileName, tempPath, win32Name);
                    csvFileName = tempPath + "\\" + csvFileName;
                }

                bool isNetworkPrinter = false;

                // If TransferStart fails, the result stays false and nothing is sent.
                if (TransferCnv.TransferClass.TransferStart(printerName, portName, ref isNetworkPrinter, ConfigInfoMgr.ConfigInfo.Language))
                {
                    bRetVal = true;
                    if (isCSV)
                    {
                        // The CSV goes first; the LBX is sent only after a successful CSV
                        // transfer, or directly when no CSV is used.
                        bRetVal = TransferCnv.TransferClass.TransferCsv(transferIndex, csvFileName, tempPath, strGUID, printerName, portName, printerId, isNetworkPrinter);
                    }

                    if (bRetVal)
                    {
                        bRetVal = TransferCnv.TransferClass.Transfer(transferIndex, lbxFileName, tempPath, strGUID, printerName, portName, printerId,
                            isCSV ? csvFileName : null, isCSV ? Static.DatabaseWnd.ObjectBindInfo : null, isNetworkPrinter);
                    }

                    // Runs whenever TransferStart succeeded, whatever the transfer results.
                    TransferCnv.TransferClass.TransferEnd(isNetworkPrinter);
                }
            }
            catch (Exception)
            {
                bRetVal = false;
            }
            finally
            {
                if (!string.IsNullOrEmpty(LbxSaveName) && !string.IsNullOrEmpty(lbxFileName) && File.Exists(lbxFileName))
                {
                    File.Delete(lbxFileName);
                }
                if (!string.IsNullOrEmpty(csvFileName) && File.Exists(csvFileName))
                {
                    File.Delete(csvFileName);
                }
                // Deletes the GUID folder recursively, removing anything left inside.
                if (!string.IsNullOrEmpty(tempPath) && System.IO.Directory.Exists(tempPath))
                {
                    System.IO.Directory.Delete(tempPath, true);
                }
            }

            return bRetVal;
        }
        #endregion
        /////////////////////////////////////

        private void MainMenu_ToolOption_Click(object sender, RoutedEventArgs e)
        {
            #region Tools Options
            // On OK the chosen unit goes to the current attribute control. An open database window
            // is kept as is when its matching range or binding object exists; otherwise it is
            // reopened in the current mode with the same sheet and the button checked again. A
            // duplicate sheet name or other failure closes it with a message.
            ToolOptions dlg = new ToolOptions(this);
            if (null != dlg)
            {
                bool? bOpenResult = dlg.ShowDialog();
                if (bOpenResult != null && (bool)bOpenResult)
                {
                    UnitType unitType = dlg.GetUnitType();
                    if (null != m_listAttributeCtrl)
                    {
                        m_listAttributeCtrl[i_cbCableType.SelectedIndex].SetUnitType(unitType);
                    }

                    #region Change Database when unit changed
                    if (null != Static.DatabaseWnd)
                    {
                        if (null != Static.DatabaseRange && DatabaseConnectionMode.RangeSelect == Static.Database_ConnectionMode)
                        {
                            return;
                        }

                        if (null != Static.DatabaseBind && DatabaseConnectionMode.BindingColumn == Static.Database_ConnectionMode)
                        {
                            return;
                        }

                        // The selected sheet is kept so the reopened window shows the same sheet.
                        string strPreSelectSheet = Static.DatabaseWnd.Sourcedata.Selectsheet;
                        Static.DatabaseWnd.bNewAndOpenFlag = true;
                        Static.DatabaseWnd.Close();

                        if (Static.Database_ConnectionMode == DatabaseConnectionMode.BindingColumn)
                        {
                            Static.DatabaseWnd = new DataBaseWnd(this, WndEventProc4Appli, iMaxPage4CurPrinter);
                        }
                        else
                        {
                            Static.DatabaseWnd = new DataBaseRangeWnd(this, WndEventProc4Appli);
                        }

                        try
                        {
                            Static.DatabaseWnd.InitialSourceData();
                            Static.DatabaseWnd.Sourcedata.Selectsheet = strPreSelectSheet;
                            Static.DatabaseWnd.AdjustWnd();
                            Static.DatabaseWnd.Show();
                            Static.DatabaseWnd.Activate();
                            // Closing the old window unchecked the database button.
                            i_ctrlTextSetting.i_btnDataBaseSetting.IsChecked = true;
                        }
                        catch (ArgumentException aex)
                        {
                            // Only the "SameSheetName" argument error is reported here; other
                            // argument errors propagate.
                            if (aex.Message == "SameSheetName")
                            {
                                Static.DatabaseWnd.Close();
                                Message.ErrMsg(ConfigInfoMgr.ErrorMsg.DataBase_SameSheetName);
                            }
                            else
                                throw;
                        }
                        catch (Exception)
                        {
                            Static.DatabaseWnd.Close();
                            Message.ErrMsg(ConfigInfoMgr.ErrorMsg.DataBase_OpenFailed);
                        }
                    }
                    #endregion
                }
            }
            #endregion
        }

        /// <summary>
        /// Ignores -1, null and re-entry. An unsupported range database closes the range window
        /// and, if it is still open, reverts the combo to the previous printer. After the printer
        /// list check, printer switch, fonts and media check run in a loading dialog, and the
        /// results feed the text settings, attribute control and database limits.
        /// </summary>
        private void i_cbPrinter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            #region Refresh SystemPrinter && SavePrinter2File
            try
            {
                if (-1 == i_cbPrinter.SelectedIndex)
                    return;

                if (null == i_cbPrinter.SelectedItem)
                    return;

                if (bIsPrinterChecking)
                    return;
                // The guard covers the range check, which may change the combo selection itself.
                bIsPrinterChecking = true;

                string strPrinter4Change = i_cbPrinter.SelectedItem.ToString();

                if (null != Static.DatabaseRange)
                {
                    if (!CommonFunc.IsRangeDBSupported(strPrinter4Change))
                    {
                        Static.DatabaseRange.Close();
                        if (null != Static.DatabaseRange && e.RemovedItems.Count > 0)
                        {
                            // Selecting the old printer again raises this handler once more after
                            // the guard is cleared.
                            i_cbPrinter.SelectedItem = e.RemovedItems[0] as string;
                            bIsPrinterChecking = false;
                            return;
                        }
                    }
                }
                bIsPrinterChecking = false;

                // False means the combo had lost its selection and was moved to index 0; the
                // handler stops then.
                if (!CheckPrinterIsExist(i_cbPrinter, true))
                    return;

                // The result array layout is set by PrinterChangedWndLoadProc: fonts, font family,
                // transfer support, use-printer-font flag, media error.
                object[] objReturn = (object[])DoLoadingProc(new lpfnMethod4LoadingDlg(PrinterChangedWndLoadProc), strPrinter4Change, true);
                i_ctrlTextSetting.InitialPrinterFontFamily((List<string>)objReturn[0]);
                i_ctrlTextSetting.strFontFamily4bPAC = (string)objReturn[1];
                i_ctrlTextSetting.UpdateUsePrinterFontFamilyStatus((bool)objReturn[2], (bool)objReturn[3]);

                if (AppInitialized)
                {
                    // The attribute control of the current cable type re-reads printer limits only
                    // after start-up.
                    m_listAttributeCtrl[Convert.ToInt32(bPAC.GetCableType())].UpdateAttributeDataByPrinter();
                }

                if (null != Static.DatabaseBind)
                {
                    Static.DatabaseBind.SetMaxCopy(iMaxPage4CurPrinter);
                }
                // Printers without range database support force column binding mode.
                if (!Static.Database_IsRangeDBSupported)
                {
                    Static.Database_ConnectionMode = DatabaseConnectionMode.BindingColumn;
                }

                string strMsg = (string)objReturn[4];
                if (null != strMsg)
                {
                    Message.ErrMsg(strMsg);
                }
            }
            catch (Exception ex)
            {
                // Errors are shown only outside a loading dialog; inside one they are rethrown for
                // the outer handler. No installed printer exits the program.
                if (null == m_dlgLoading)
                {
                    Message.ErrMsg(ex.Message);
                    if (ex.Message == ConfigInfoMgr.ErrorMsg.UsablePrinterNotFound)
                    {
                        CloseAppWithError();
                    }
                }
                else
                {
                    throw;
                }
            }
            #endregion
        }

        /// <summary>
        /// Saves and applies the printer only when it differs from bPAC's, reloads the media list
        /// (which clears the checked media, so the media check below runs on every call), reads the
        /// page limit and returns five values for the UI thread.
        /// </summary>
        private object PrinterChangedWndLoadProc(object objParam)
        {
            object[] objReturn = new object[5];
            string strPrinter4Change = (string)objParam;
            string printerName = bPAC.GetCurrentPrinterName();

            if (strPrinter4Change != printerName)
            {
                RegistryInfo.SetValue<string>("CableLabeling", "Printer", strPrinter4Change, false);
                bPAC.SetPrinter(strPrinter4Change);
            }

            ReloadMediaNameList4CurPrinter();

            iMaxPage4CurPrinter = bPAC.GetPrinterMaxPage();
            // Font list for the local language ID.
            objReturn[0] = bPAC.GetPrinterFontFamilyList(ConfigInfoMgr.GetLocalLanguageID());
            objReturn[1] = bPAC.GetFontFamily();
            objReturn[2] = bPAC.IsTransferSupportedOnCurrentPrinter();
            objReturn[3] = bPAC.GetUsePrinterFontFamily();
            string strErrorMsg = null;
            if (null == strCheckedMediaName4CurPrinter)
            {
                strErrorMsg = (string)WndEventProc4Appli(WndEvent.CheckMediaNameInCurPrinter, false);
            }
            objReturn[4] = strErrorMsg;
            return objReturn;
        }

        /// <summary>
        /// LoadPrinter之后需要LoadMediaInCurPrinter
        /// </summary>
        public void ReloadMediaNameList4CurPrinter()
        {
            // Clearing the checked name forces the next media check; Clear empties the old list
            // object before it is replaced by bPAC's list.
            strCheckedMediaName4CurPrinter = null;
            if (null == listMediaName4CurPrinter)
            {
                listMediaName4CurPrinter = new List<string>();
            }
            listMediaName4CurPrinter.Clear();
            listMediaName4CurPrinter = bPAC.GetPrinterSupportedMediaNames();
        }

        public bool CheckPrinterIsExist(ComboBox cbPrinter, bool bIsPopupUpErrorMsg = true)
        {
            // Before start-up completes this always reports success without touching the combo.
            if (!AppInitialized) { return true; }

            bool bWasOk = true;
            // Nested calls return true at once.
            if (bIsPrinterChecking)
                return true;
            bIsPrinterChecking = true;
            Exception findException = null;
            // The currently selected entry must exist; a null selection would throw here.
            bool bIsCurrentPrinterSupport = bPAC.IsPrinterExistAndSupported(cbPrinter.SelectedItem.ToString());
            List<string> installedList = bPAC.GetInstalledPtPrinters();
            if (!bIsCurrentPrinterSupport)
            {
                // Errors are only produced when pop-ups are requested: none installed gives
                // "usable printer not found"; otherwise "not available", except while a file is
                // loading, when LbxFileReading is cleared instead of raising it.
                if (bIsPopupUpErrorMsg)
                {
                    if (installedList == null || installedList.Count == 0)
                    {
                        findException = new Exception(ConfigInfoMgr.ErrorMsg.UsablePrinterNotFound);
                    }
                    else
                    {
                        if (!LbxFileReading)
                            findException = new Exception(ConfigInfoMgr.ErrorMsg.PrinterNotAvailiable);
                        else
                            LbxFileReading = false;
                    }
                }
            }

            // The combo is synced with the installed list: missing printers removed, new ones
            // added.
            if (null != installedList && installedList.Count != 0)
            {
                #region 打印机列表修正
                //Delete unconnected printer
                for (int i = cbPrinter.Items.Count - 1; i >= 0; i--)
                {
                    // Walking backwards keeps indices valid while removing.
                    if (!installedList.Contains(cbPrinter.Items[i].ToString()))
                    {
                        cbPrinter.Items.RemoveAt(i);
                    }
                }

                //Add new printer
                for (int i = 0; i < installedList.Count; i++)
                {
                    if (!cbPrinter.Items.Contains(installedList[i]))
                    {
                        cbPrinter.Items.Add(installedList[i]);
                    }
                }

                if (cbPrinter.Items.Count <= 0)
                {
                    findException = new Exception(ConfigInfoMgr.ErrorMsg.UsablePrinterNotFound);
                }
                #endregion
            }

            // A lost selection moves to the first entry and reports false.
            if (-1 == cbPrinter.SelectedIndex)
            {
                cbPrinter.SelectedIndex = 0;
                bWasOk = false;
            }
            bIsPrinterChecking = false;
            if (null != findException)
            {
                // Thrown only after the guard is reset, so later checks still run.
                throw findException;
            }
            return bWasOk;
        }

        /// <summary>
        /// With bTapeCheck the printer must be online and the media is read from the printer;
        /// otherwise the document's media is used. Names in the wrong unit are converted. A listed
        /// name is used directly; an unlisted one is kept for a tape check, or replaced from
        /// listMediaName for a document check. Returns null on success or an error string.
        /// </summary>
        public string CheckMedia(bool bTapeCheck, List<string> listMediaName, ref string strCheckedMediaName)
        {
            if (bTapeCheck)
            {
                if (!bPAC.IsCurrentPrinterOnline(bPAC.GetCurrentPrinterName()))
                {
                    return ConfigInfoMgr.ErrorMsg.PrinterOfflineOrMediaFailed;
                }
            }

            string strMediaName = string.Empty;
            if (bTapeCheck)
            {
                strMediaName = bPAC.GetCurrentMediaNameInPrinter();
            }
            else
            {
                strMediaName = bPAC.GetCurrentMediaName();
            }
            if (string.IsNullOrEmpty(strMediaName))
            {
                return ConfigInfoMgr.ErrorMsg.PrinterOfflineOrMediaFailed;
            }

            // A name containing '"' is converted to its mm name in mm mode; one containing "mm" is
            // converted to its inch name in inch mode.
            if (strMediaName.IndexOf('"') >= 0 && bPAC.GetUnitType() == UnitType.MM)
            {
                strMediaName = bPAC.GetMediaName4MMByInch(strMediaName);
            }
            else if (strMediaName.IndexOf("mm") >= 0 && bPAC.GetUnitType() == UnitType.Inch)
            {
                strMediaName = bPAC.GetMediaName4InchByMM(strMediaName);
            }

            int idx = listMediaName.IndexOf(strMediaName);
            if (-1 == idx)
            {
                if (!bTapeCheck)
                {
                    List<string> listCurrentPrinterSupportsMedia = bPAC.GetSupportedMediaNames();
                    MediaType oldMediaType = bPACInterface.GetMediaType(strMediaName);
                    // Only supported media of the same media type as the current one are
                    // considered.
                    listCurrentPrinterSupportsMedia = listCurrentPrinterSupportsMedia.FindAll(str => bPACInterface.GetMediaType(str) == oldMediaType);
                    int idx4listCurrentPrinterSupportsMedia = listCurrentPrinterSupportsMedia.IndexOf(strMediaName);
                    if (idx4listCurrentPrinterSupportsMedia < 0)
                    {
                        idx4listCurrentPrinterSupportsMedia = 0; //If not found any media name same in this printer, use the first media in this printer supported.
                    }
                    else if (idx4listCurrentPrinterSupportsMedia >= listMediaName.Count)
                    {
                        // The index found in the filtered list is reused on listMediaName and
                        // clamped to its end. Example: match at 4 in a filtered list of 5,
                        // listMediaName has 3 entries, so index 2 is used.
                        idx4listCurrentPrinterSupportsMedia = listMediaName.Count - 1;
                    }
                    strMediaName = listMediaName[idx4listCurrentPrinterSupportsMedia]; 
                }

                strCheckedMediaName = strMediaName;
            }
            else
            {
                strCheckedMediaName = listMediaName[idx];
            }

            return null;
        }
        /// <summary>
        /// Thread
        /// </summary>
        /// <param name="objParam">传递bool:IsCheckTap和List<string>:list4Check</param>
        /// <returns></returns>
        private object CheckMediaProc4Loading(object objParam)
        {
            // The result is written straight into strCheckedMediaName4CurPrinter by reference; on
            // success bPAC switches to that media if it differs.
            string strError = string.Empty;
            object[] objParams=(object[])objParam;
            strError = CheckMedia((bool)objParams[0],(List<string>)objParams[1],ref strCheckedMediaName4CurPrinter);
            if (null == strError)
            {
                string strMediaName = bPAC.GetCurrentMediaName();
                if (strMediaName != strCheckedMediaName4CurPrinter)
                {
                    bPAC.SetCurrentMediaName(strCheckedMediaName4CurPrinter);
                }
            }
            return strError;
        }

        /// <summary>
        /// Ignores -1 and null. Toolbar font styles are packed as bits, or null while loading or
        /// before start-up so bPAC's styles are read back. Loading runs in a dialog; then the
        /// illustration, attribute control, database bindings and text settings are refreshed.
        /// </summary>
        private void i_cbCableType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            #region Refresh Printer/SavePrinter
            if (-1 == i_cbCableType.SelectedIndex)
                return;

            if (null == i_cbCableType.SelectedItem)
                return;

            int idxSelectedCableType = i_cbCableType.SelectedIndex;
            try
            {
                // Marks a cable type change for other code while this handler runs; cleared again
                // on the success path.
                Const.bIsCableTypeChangedEvent = true;

                object[] objParams = new object[2];
                objParams[0] = idxSelectedCableType;

                int iTempValue = 0;

                if (AppInitialized && !LbxFileReading)
                {
                    // Bits: bold 0x1000, italic 0x100, underline 0x10, underline69 0x1. Example:
                    // bold and underline give 0x1010.
                    if (true == i_ctrlTextSetting.i_btnBold.IsChecked) { iTempValue |= 0x1000; }
                    if (true == i_ctrlTextSetting.i_btnItalic.IsChecked) { iTempValue |= 0x100; }
                    if (true == i_ctrlTextSetting.i_btnUnderline.IsChecked) { iTempValue |= 0x10; }
                    if (true == i_ctrlTextSetting.i_btnUnderline69.IsChecked) { iTempValue |= 0x1; }
                    objParams[1] = iTempValue;
                }
                else
                {
                    objParams[1] = null;
                }

                object[] objReturn = (object[])DoLoadingProc(new lpfnMethod4LoadingDlg(i_cbCableType_SelectionChanged), objParams, true);

                string strCableTypeImgPath = "Resources/illust/";
                // The illustration file name comes from the configured name of the cable type at
                // this index.
                strCableTypeImgPath += "LabelType_" + ConfigInfoMgr.ConfigInfo.CableType.CableTypeInfo[idxSelectedCableType].Name + ".png";
                i_imgIllust.Source = new BitmapImage(new Uri(strCableTypeImgPath, UriKind.RelativeOrAbsolute));

                for (int i = 0; i < m_listAttributeCtrl.Count; i++)
                {
                    m_listAttributeCtrl[i].Visibility = Visibility.Hidden;
                }

                // Each attribute control is initialized on first display with its configured
                // entry.
                if (!m_listAttributeCtrl[idxSelectedCableType].bIsInitialized)
                {
                    m_listAttributeCtrl[idxSelectedCableType].Initial(ConfigInfoMgr.CustomizeWnd.AttibuteCtrl[idxSelectedCableType], WndEventProc4Appli);
                }
                m_listAttributeCtrl[idxSelectedCableType].Visibility = Visibility.Visible;

                CableTypeEx oldCableType = (CableTypeEx)idxSelectedCableType,
                    newCableType = (CableTypeEx)objReturn[0];
                // The condition is symmetric: bindings and range selections are cleared when
                // exactly one of the selected index and bPAC's previous type is PunchDownBlock.
                if ( CableTypeEx.PunchDownBlock != newCableType && CableTypeEx.PunchDownBlock == oldCableType || 
                    CableTypeEx.PunchDownBlock == newCableType && CableTypeEx.PunchDownBlock != oldCableType)
                {
                    if (null != Static.DatabaseBind)
                    {
                        for (int i = 0; i < Static.DatabaseBind.ObjectBindInfo.Count; i++)
                        {
                            Static.DatabaseBind.ObjectBindInfo[i] = string.Empty;
                        }
                    }
                    if (null != Static.DatabaseRange)
                    {
                        Static.DatabaseRange.dataArea.UnselectAllCells();
                    }
                }

                i_ctrlTextSetting.i_ctrlSerialNumber.UpdateAttributeData();
                i_ctrlTextSetting.strFontFamily4bPAC = (string)objReturn[1];
                // The forced-update flag is true before start-up or while a file loads;
                // objReturn[2] is null when the toolbar supplied the styles.
                i_ctrlTextSetting.UpdateAttributeData(!AppInitialized || LbxFileReading, objReturn[2], (int)objReturn[3]);

                m_listAttributeCtrl[i_cbCableType.SelectedIndex].UpdateAttributeData();

                if (null != Static.DatabaseBind)
                {
                    if (AppInitialized)
                    {
                        // Column info is reset only after start-up; the settings panel is always
                        // refreshed.
                        Static.DatabaseBind.ResetObjectColInfo4Sheet();
                    }
                    Static.DatabaseBind.UpdateDataBaseSettingsData(bPAC.GetSelectedObjectIndex());
                }

                Const.bIsCableTypeChangedEvent = false;
                if (!i_ctrlTextSetting.i_ctrlSerialNumber.i_rtbSerialNumber.IsFocused)
                    i_ctrlTextSetting.i_ctrlSerialNumber.i_rtbSerialNumber.Focus();

                string strErrorMsg = (string)objReturn[4];
                if (null != strErrorMsg)
                {
                    Message.ErrMsg(strErrorMsg);
                }
            }
            catch (Exception)
            {
                return;
            }

            #endregion
        }

        /// <summary>
        /// Loader: stores and applies the cable type only when it changed, applies the packed style
        /// bits, loads the type's registry settings once (or, while reading a file, only marks
        /// bPAC's previous type as loaded), reloads media after start-up, and returns previous
        /// type, font family, style bits or null, font size and media error.
        /// </summary>
        private object i_cbCableType_SelectionChanged(object objParam)
        {
            object[] objParams = (object[])objParam;
            object[] objReturn = new object[5];

            CableTypeEx oldCableType = bPAC.GetCableType();
            CableTypeEx eCableType = (CableTypeEx)objParams[0];

            if (oldCableType != eCableType)
            {
                RegistryInfo.SetValue<int>("CableLabeling", "CableType", (int)objParams[0], false);
                bPAC.SetCableType((CableTypeEx)objParams[0]);
            }

            if (null != objParams[1])
            {
                // Each bit is tested separately; 0x1010 sets bold and underline and clears italic
                // and underline69.
                bPAC.SetFontBold((((int)objParams[1]) & 0x1000) > 0);
                bPAC.SetFontItalic((((int)objParams[1]) & 0x100) > 0);
                bPAC.SetFontUnderline((((int)objParams[1]) & 0x10) > 0);
                bPAC.SetFontUnderline69((((int)objParams[1]) & 0x1) > 0);
            }

            if (!LbxFileReading)
            {
                SetLoadCableType(eCableType);
            }
            else
            {
                LoadCableTypeCompleted[oldCableType] = true;
            }

            // Before start-up the media list comes from the printer handler instead.
            if (AppInitialized)
            {
                //Reload m_listinstalledpt
                ReloadMediaNameList4CurPrinter();
            }

            objReturn[0] = oldCableType;
            objReturn[1] = bPAC.GetFontFamily();

            if (null != objParams[1])
            {   
                // Null tells the text settings to keep its own toggles; otherwise bPAC's styles
                // are packed with the same bits. Example: italic only gives 0x100.
                objReturn[2] = null;
            }
            else
            {
                int iTempValue = 0;
                if (bPAC.GetFontBold()) { iTempValue |= 0x1000; }
                if (bPAC.GetFontItalic()) { iTempValue |= 0x100; }
                if (bPAC.GetFontUnderline()) { iTempValue |= 0x10; }
                if (bPAC.GetFontUnderline69()) { iTempValue |= 0x1; }
                objReturn[2] = iTempValue;
            }
            objReturn[3] = bPAC.GetFontSize();

            string strErrorMsg = null;
            // Runs the check only when no media is checked yet, which after start-up is always the
            // case because the reload above cleared it.
            if (null == strCheckedMediaName4CurPrinter)
            {
                strErrorMsg = (string)WndEventProc4Appli(WndEvent.CheckMediaNameInCurPrinter, false);
            }
            objReturn[4] = strErrorMsg;

            return objReturn;
        }

        private void ShowPrintWnd()
        {
            // A cable type that does not match the media asks first; Cancel stops.
            if (!bPAC.CheckCableType((CableTypeEx)i_cbCableType.SelectedIndex))
            {
                if (MessageBoxResult.Cancel == Message.QuestionMsg2(ConfigInfoMgr.ErrorMsg.Print_MediaTypeNotMatch))
                {
                    return;
                }
            }

            // The print window gets a fresh PrinterInfo for the selected printer.
            PrintWnd dlg = new PrintWnd(this, GetCurrentPrinter());
            dlg.ShowDialog();
        }

        private void i_gPreview_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Nothing to hit when the overlay is empty or the type is invalid.
            CableTypeEx objType = bPAC.GetCableType();
            if (null == m_dataLBX || 0 == m_dataLBX.Count || CableTypeEx.InvalidCableType == objType)
                return;

            for (int i = 0; i < m_dataLBX.Count; i++)
            {
                // Cable wrap and AA flag layouts only accept clicks on the first object.
                if (CableTypeEx.CableWrap == objType ||
                    ((CableTypeEx.CableFlag == objType || CableTypeEx.DiecutFlag == objType) && 
                    (bPAC.GetFlagLayout() == FlagLayout.AAHorizontal || FlagLayout.AAVertical == bPAC.GetFlagLayout()) ))
                {
                    if (i > 0)
                    {
                        return;
                    }
                }

                double dPointX, dPointY;
                dPointX = e.GetPosition(m_dataLBX[i].Border).X;
                dPointY = e.GetPosition(m_dataLBX[i].Border).Y;

                // Hit test with a 2-unit tolerance around each border; the first hit wins.
                if (dPointX >= -2 && dPointX <= m_dataLBX[i].Border.Width + 2 &&
                    dPointY >= -2 && dPointY <= m_dataLBX[i].Border.Height + 2)
                {
                    // Re-selecting the pressed object or clicking while serial data is destroyed
                    // does not raise the selection event.
                    if (!m_dataLBX[i].Pressed && !i_ctrlTextSetting.i_ctrlSerialNumber.IsSerialNumberDataDestoried())
                    {
                        WndEventProc4Appli(WndEvent.SetSelectedTextObject, i);
                    }
                    i_ctrlTextSetting.i_ctrlSerialNumber.i_rtbSerialNumber.Focus();
                    break;
                }
            }
        }

        /// <summary>
        /// 从设备中更新文本
        /// </summary>
        /// <param name="idxRecord">系统会进行数据库表最大值判断</param>
        public void UpdateNextDataBaseData(int idxRecord)
        {
            for (int i = 0; i < bPAC.GetTextObjectCount(); i++)
            {
                // Only objects bound to a column get the record's value, but CurRow is set to
                // the record either way.
                string colName = Static.DatabaseBind.GetBindingColumnName(i);
                if (!string.IsNullOrWhiteSpace(colName))
                {
                    // Value of the record for that column.
                    string strdataItem = Static.DatabaseBind.GetDataBaseData(idxRecord, colName);
                    bPAC.SetTextObjectContentByIndex(i, strdataItem);
                }
                Static.DatabaseWnd.Sourcedata.CurRow = idxRecord;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // The serial data window is disposed on every call; the disposed flag guards only the
            // rest.
            if (null != Static.SerialNumberDataWnd)
            {
                Static.SerialNumberDataWnd.Dispose();
                Static.SerialNumberDataWnd = null;
            }
            if (!disposed)
            {
                disposed = true;
                if (disposing)
                {
                    // Called only from the explicit Dispose path.
                    GC.SuppressFinalize(this);
                }
            }
        }

        public void Dispose()
        {
            // Repeated calls after the first do nothing.
            if (!disposed)
            {
                Dispose(true);
            }
        }

        private bool disposed = false;
        #endregion

        #region AppInfoMGr
        public void GetAppInfoMgrData()
        {
            // Saved media id, else bPAC's current one; applied only when non-negative.
            int iMediaId = RegistryInfo.GetValue<int>("CableLabeling", "MediaId", -1);
            if (-1 == iMediaId)
                iMediaId = bPAC.GetCurrentMediaId();
            if (iMediaId >= 0)
                bPAC.SetCurrentMediaId(iMediaId);

            string strFontName = RegistryInfo.GetValue<string>("CableLabeling", "FontName", bPAC.GetFontFamily());
            // Applied only when non-empty and different from bPAC's font.
            if (!string.IsNullOrEmpty(strFontName) && strFontName != bPAC.GetFontFamily())
                bPAC.SetFontFamily(strFontName);

            // A non-negative stored unit picks inch for 1 and mm for any other value.
            int iUnitType = RegistryInfo.GetValue<int>("CableLabeling", "Unit", Convert.ToInt32(UnitType.InvalidUnitType));
            if (iUnitType >= 0)
            {
                if (1 == iUnitType)
                    bPAC.SetUnitType(UnitType.Inch);
                else
                    bPAC.SetUnitType(UnitType.MM);
            }
        }

        public void SetLoadCableType(CableTypeEx eCableTypeEx)
        {
            // Each type is loaded at most once per map; a null map does nothing.
            if (null != LoadCableTypeCompleted && !LoadCableTypeCompleted[eCableTypeEx])
            {
                //load registry data
                LoadingCableType(eCableTypeEx);
                //Set Dictionary既保存在Registry，又最多只读一次
                LoadCableTypeCompleted[eCableTypeEx] = true;
            }
        }

        /// <summary>
        /// 加载注册表保存的选项
        /// </summary>
        /// <param name="CableType"></param>
        public void LoadingCableType(CableTypeEx CableType)
        {
            // Each setting is read with bPAC's current value as default. Orientation, separator
            // and block type apply when ≥ 0, block counts when ≥ 1, font sizes when ≥ 10 (several
            // types re-apply the current size otherwise). Auto 1 turns on automatic length and
            // skips Length; any other value turns it off and applies the saved Length.
            int iValue = 0;
            switch (CableType)
            {
                #region Cable Type
                case CableTypeEx.General:
                    iValue = RegistryInfo.GetValue<int>("General", "Orientation", Convert.ToInt32(bPAC.GetOrientation()));
                    if (iValue >= 0)
                    {
                        bPAC.SetOrientation((TextOrientation)iValue);
                    }
                    iValue = RegistryInfo.GetValue<int>("General", "FontSize", bPAC.GetFontSize());
                    if (iValue >= 10)
                    {
                        bPAC.SetFontSize(iValue);
                    }
                    iValue = RegistryInfo.GetValue<int>("General", "Auto", Convert.ToInt32(bPAC.GetTextAutoLength()));
                    // Example: Auto stored as 0 turns auto off, then the saved or current length
                    // is set.
                    bPAC.SetTextAutoLength(1 == iValue ? true : false);
                    if (1 != iValue)
                    {
                        iValue = RegistryInfo.GetValue<int>("General", "Length", bPAC.GetLabelLength());
                        bPAC.SetLabelLength(iValue);
                    }
                    break;

                case CableTypeEx.FacePlate:
                    iValue = RegistryInfo.GetValue<int>("FacePlate", "BlockNum", bPAC.GetBlockSize());
                    if (iValue >= 1)
                    {
                        bPAC.SetBlockSize(iValue);
                    }
                    iValue = RegistryInfo.GetValue<int>("FacePlate", "Orientation", Convert.ToInt32(bPAC.GetOrientation()));
                    if (iValue >= 0)
                    {
                        bPAC.SetOrientation((TextOrientation)iValue);
                    }
                    iValue = RegistryInfo.GetValue<int>("FacePlate", "FontSize", bPAC.GetFontSize());
                    if (iValue >= 10)
                    {
                        bPAC.SetFontSize(iValue);
                    }
                    else
                    {
                        iValue = bPAC.GetFontSize();
                        bPAC.SetFontSize(iValue);
                    }
                    iValue = RegistryInfo.GetValue<int>("FacePlate", "Length", bPAC.GetLabelLength());
                    bPAC.SetLabelLength(iValue);
                    break;

                case CableTypeEx.CableWrap:
                    //set mesarment
                    WrapUOM objUOM = (WrapUOM)RegistryInfo.GetValue<int>("CableWrap", "UnitOfMeasure", Convert.ToInt32(bPAC.GetWrapUOM()));
                    // The measure is applied unless it is the invalid value.
                    if (objUOM != WrapUOM.InvalidWrapUOM)
                    {
                        bPAC.SetWrapUOM(objUOM);
                    }
                    //set AWG                    
                    int iAWG = RegistryInfo.GetValue<int>("CableWrap", "AWG", bPAC.GetWrapAWG());
                    // The AWG is applied only when the measure read from the registry is AWG.
                    if (objUOM == WrapUOM.AWG && iAWG >= 0)
                    {
                        bPAC.SetWrapAWG(iAWG);
                    }
                    //set repeat
                    iValue = RegistryInfo.GetValue<int>("CableWrap", "Repeat", Convert.ToInt32(bPAC.GetWrapRepeat()));
                    bPAC.SetWrapRepeat(1 == iValue ? true : false);
                    //set fontsize
                    iValue = RegistryInfo.GetValue<int>("CableWrap", "FontSize", bPAC.GetFontSize());
                    if (iValue >= 10)
                    {
                        bPAC.SetFontSize(iValue);
                    }
                    else
                    {
                        iValue = bPAC.GetFontSize();
                        bPAC.SetFontSize(iValue);
                    }
                    break;
                case CableTypeEx.HeatShrinkTube:
                    iValue = RegistryInfo.GetValue<int>("HeatShrink", "FontSize", bPAC.GetFontSize());
                    if (iValue >= 10)
                    {
                        bPAC.SetFontSize(iValue);
                    }
                    iValue = RegistryInfo.GetValue<int>("HeatShrink", "Auto", Convert.ToInt32(bPAC.GetTextAutoLength()));
                    bPAC.SetTextAutoLength(1 == iValue ? true : false);
                    if (1 != iValue)
                    {
                        iValue = RegistryInfo.GetValue<int>("HeatShrink", "Length", bPAC.GetLabelLength());
                        bPAC.SetLabelLength(iValue);
                    }
                    break;
                case CableTypeEx.CableFlag:
                    iValue = RegistryInfo.GetValue<int>("CableFlag", "FlagLen", bPAC.GetFlagLength());
                    bPAC.SetFlagLength(iValue);
                    iValue = RegistryInfo.GetValue<int>("CableFlag", "Dim", bPAC.GetFlagDia());
                    bPAC.SetFlagDia(iValue);
                    // The flag layout is stored split; combined value = orientation × 2 + layout.
                    // Example: orientation 1, layout 1 gives 3. Both parts must be non-negative.
                    int iValueFlagLayout = RegistryInfo.GetValue<int>("CableFlag", "FlagLayout", Convert.ToInt32(bPAC.GetFlagLayout()));
                    int iValueOrientation = RegistryInfo.GetValue<int>("CableFlag", "Orientation", Convert.ToInt32(bPAC.GetOrientation()));
                    if (iValueFlagLayout >= 0 && iValueOrientation >= 0)
                    {
                        bPAC.SetFlagLayout(iValueOrientation * 2 + iValueFlagLayout);
                    }
                    iValue = RegistryInfo.GetValue<int>("CableFlag", "FontSize", bPAC.GetFontSize());
                    if (iValue >= 10)
                    {
                        bPAC.SetFontSize(iValue);
                    }
                    else
                    {
                        iValue = bPAC.GetFontSize();
                        bPAC.SetFontSize(iValue);
                    }
                    break;
                case CableTypeEx.DiecutFlag:
                    iValueFlagLayout = RegistryInfo.GetValue<int>("DiecutFlag", "FlagLayout", Convert.ToInt32(bPAC.GetFlagLayout()));
                    iValueOrientation = RegistryInfo.GetValue<int>("DiecutFlag", "Orientation", Convert.ToInt32(bPAC.GetOrientation()));
                    if (iValueFlagLayout >= 0 && iValueOrientation >= 0)
                    {
                        bPAC.SetFlagLayout(iValueOrientation * 2 + iValueFlagLayout);
                    }
                    iValue = RegistryInfo.GetValue<int>("DiecutFlag", "FontSize", bPAC.GetFontSize());
                    if (iValue >= 10)
                    {
                        bPAC.SetFontSize(iValue);
                    }
                    else
                    {
                        iValue = bPAC.GetFontSize();
                        bPAC.SetFontSize(iValue);
                    }
                    break;
                case CableTypeEx.PatchPanel:
                    iValue = RegistryInfo.GetValue<int>("PatchPanel", "BlockLen", bPAC.GetBlockLength());
                    bPAC.SetBlockLength(iValue);
                    iValue = RegistryInfo.GetValue<int>("PatchPanel", "BlockNum", bPAC.GetBlockSize());
                    if (iValue >= 1)
                    {
                        bPAC.SetBlockSize(iValue);
                    }
                    iValue = RegistryInfo.GetValue<int>("PatchPanel", "Separator", bPAC.GetSeparator());
                    if (iValue >= 0)
                    {
                        bPAC.SetSeparator(iValue);
                    }
                    iValue = RegistryInfo.GetValue<int>("PatchPanel", "Orientation", Convert.ToInt32(bPAC.GetOrientation()));
                    if (iValue >= 0)
                    {
                        bPAC.SetOrientation((TextOrientation)iValue);
                    }
                    iValue = RegistryInfo.GetValue<int>("PatchPanel", "FontSize", bPAC.GetFontSize());
                    if (iValue >= 10)
                    {
                        bPAC.SetFontSize(iValue);
                    }
                    else
                    {
                        iValue = bPAC.GetFontSize();
                        bPAC.SetFontSize(iValue);
                    }
                    break;
                case CableTypeEx.PunchDownBlock:
                    iValue = RegistryInfo.GetValue<int>("PunchDownBlock", "BlockType", bPAC.GetBlockType());
                    if (iValue >= 0)
                    {
                        bPAC.SetBlockType(iValue);
                    }
                    iValue = RegistryInfo.GetValue<int>("PunchDownBlock", "SequenceType", bPAC.GetSequenceType());
                    if (iValue >= 0)
                    {
                        bPAC.SetSequenceType(iValue);
                    }
                    iValue = RegistryInfo.GetValue<int>("PunchDownBlock", "FontSize", bPAC.GetFontSize());
                    if (iValue >= 10)
                    {
                        bPAC.SetFontSize(iValue);
                    }
                    else
                    {
                        iValue = bPAC.GetFontSize();
                        bPAC.SetFontSize(iValue);
                    }
                    iValue = RegistryInfo.GetValue<int>("PunchDownBlock", "ModuleWidth", bPAC.GetModuleLength());
                    bPAC.SetModuleLength(iValue);
                    break;
                case CableTypeEx.PVCTube:
                    iValue = RegistryInfo.GetValue<int>("PVCTube", "FontSize", bPAC.GetFontSize());
                    if (iValue >= 10)
                    {
                        bPAC.SetFontSize(iValue);
                    }
                    iValue = RegistryInfo.GetValue<int>("PVCTube", "Auto", Convert.ToInt32(bPAC.GetTextAutoLength()));
                    bPAC.SetTextAutoLength(1 == iValue ? true : false);
                    if (1 != iValue)
                    {
                        iValue = RegistryInfo.GetValue<int>("PVCTube", "Length", bPAC.GetLabelLength());
                        bPAC.SetLabelLength(iValue);
                    }
                    break;
                default:
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Writes general settings, then those of the cable type selected in the combo, using the
        /// same keys LoadingCableType reads. The printer comes from the combo's selected item.
        /// </summary>
        public void SetAppInfoMgrData()
        {
            RegistryInfo.SetValue<int>("CableLabeling", "CableType", (int)bPAC.GetCableType(), false);
            RegistryInfo.SetValue<string>("CableLabeling", "Printer", i_cbPrinter.SelectedItem.ToString(), false);
            RegistryInfo.SetValue<int>("CableLabeling", "MediaId", bPAC.GetCurrentMediaId(), false);
            RegistryInfo.SetValue<string>("CableLabeling", "FontName", bPAC.GetFontFamily(), false);
            RegistryInfo.SetValue<int>("CableLabeling", "Unit", Convert.ToInt32(bPAC.GetUnitType()), false);
            switch ((CableTypeEx)i_cbCableType.SelectedIndex)
            {
                #region Cable Type
                case CableTypeEx.General:
                    RegistryInfo.SetValue<int>("General", "Orientation", Convert.ToInt32(bPAC.GetOrientation()), false);
                    RegistryInfo.SetValue<int>("General", "FontSize", bPAC.GetFontSize(), false);
                    RegistryInfo.SetValue<int>("General", "Length", bPAC.GetLabelLength(), false);
                    RegistryInfo.SetValue<int>("General", "Auto", Convert.ToInt32(bPAC.GetTextAutoLength()), false);
                    break;
                case CableTypeEx.FacePlate:
                    RegistryInfo.SetValue<int>("FacePlate", "BlockNum", bPAC.GetBlockSize(), false);
                    RegistryInfo.SetValue<int>("FacePlate", "Orientation", Convert.ToInt32(bPAC.GetOrientation()), false);
                    RegistryInfo.SetValue<int>("FacePlate", "FontSize", bPAC.GetFontSize(), false);
                    RegistryInfo.SetValue<int>("FacePlate", "Length", bPAC.GetLabelLength(), false);
                    break;

                case CableTypeEx.CableWrap:
                    RegistryInfo.SetValue<int>("CableWrap", "FontSize", bPAC.GetFontSize(), false);
                    RegistryInfo.SetValue<int>("CableWrap", "UnitOfMeasure", (int)bPAC.GetWrapUOM(), false);
                    RegistryInfo.SetValue<int>("CableWrap", "AWG", bPAC.GetWrapAWG(), false);
                    RegistryInfo.SetValue<int>("CableWrap", "Repeat", bPAC.GetWrapRepeat() ? 1 : 0, false);
                    break;
                case CableTypeEx.HeatShrinkTube:
                    RegistryInfo.SetValue<int>("HeatShrink", "FontSize", bPAC.GetFontSize(), false);
                    RegistryInfo.SetValue<int>("HeatShrink", "Length", bPAC.GetLabelLength(), false);
                    RegistryInfo.SetValue<int>("HeatShrink", "Auto", Convert.ToInt32(bPAC.GetTextAutoLength()), false);
                    break;
                case CableTypeEx.CableFlag:
                    RegistryInfo.SetValue<int>("CableFlag", "FontSize", bPAC.GetFontSize(), false);
                    RegistryInfo.SetValue<int>("CableFlag", "FlagLen", bPAC.GetFlagLength(), false);
                    RegistryInfo.SetValue<int>("CableFlag", "Dim", bPAC.GetFlagDia(), false);
                    int iTempValue = Convert.ToInt32(bPAC.GetFlagLayout());
                    // Splits the combined layout the way LoadingCableType rebuilds it: 3 gives
                    // layout 3 % 2 = 1 and orientation 3 / 2 = 1.
                    RegistryInfo.SetValue<int>("CableFlag", "FlagLayout", iTempValue % 2, false);
                    RegistryInfo.SetValue<int>("CableFlag", "Orientation", iTempValue / 2, false);
                    break;
                case CableTypeEx.DiecutFlag:
                    RegistryInfo.SetValue<int>("DiecutFlag", "FontSize", bPAC.GetFontSize(), false);
                    int iTempValue2 = Convert.ToInt32(bPAC.GetFlagLayout());
                    RegistryInfo.SetValue<int>("DiecutFlag", "FlagLayout", iTempValue2 % 2, false);
                    RegistryInfo.SetValue<int>("DiecutFlag", "Orientation", iTempValue2 / 2, false);
                    break;
                case CableTypeEx.PatchPanel:
                    RegistryInfo.SetValue<int>("PatchPanel", "FontSize", bPAC.GetFontSize(), false);
                    RegistryInfo.SetValue<int>("PatchPanel", "BlockLen", bPAC.GetBlockLength(), false);
                    RegistryInfo.SetValue<int>("PatchPanel", "BlockNum", bPAC.GetBlockSize(), false);
                    RegistryInfo.SetValue<int>("PatchPanel", "Separator", bPAC.GetSeparator(), false);
                    RegistryInfo.SetValue<int>("PatchPanel", "Orientation", Convert.ToInt32(bPAC.GetOrientation()), false);
                    break;
                case CableTypeEx.PunchDownBlock:
                    RegistryInfo.SetValue<int>("PunchDownBlock", "FontSize", bPAC.GetFontSize(), false);
                    RegistryInfo.SetValue<int>("PunchDownBlock", "BlockType", bPAC.GetBlockType(), false);
                    RegistryInfo.SetValue<int>("PunchDownBlock", "SequenceType", bPAC.GetSequenceType(), false);
                    RegistryInfo.SetValue<int>("PunchDownBlock", "ModuleWidth", bPAC.GetModuleLength(), false);
                    break;
                case CableTypeEx.PVCTube:
                    RegistryInfo.SetValue<int>("PVCTube", "FontSize", bPAC.GetFontSize(), false);
                    RegistryInfo.SetValue<int>("PVCTube", "Length", bPAC.GetLabelLength(), false);
                    RegistryInfo.SetValue<int>("PVCTube", "Auto", Convert.ToInt32(bPAC.GetTextAutoLength()), false);
                    break;
                default:
                    break;
                #endregion
            }
        }
        #endregion

        #region Print


        /// <summary>
        /// The main print button asks about a media mismatch first. The job type is chosen in
        /// order: database columns with bindings, range with bindings, serial data window, general.
        /// After printing, serial data and database selection move to the next record, and the
        /// printer's options are remembered.
        /// </summary>
        public bool print(PrinterInfo printer, bool isMain = false)
        {
            bool isPrintSucced = false;

            if (isMain)
                if (!bPAC.CheckCableType((CableTypeEx)i_cbCableType.SelectedIndex))
                    if (Message.QuestionMsg2(ConfigInfoMgr.ErrorMsg.Print_MediaTypeNotMatch) == MessageBoxResult.Cancel)
                        return false;

            try
            {
                #region SerialNumber/Database check
                // Only one job type is used; a database binding wins over an open serial data
                // window.
                if (null != Static.DatabaseBind && Static.DatabaseBind.IsHasBinding())
                {
                    printer.PrintJob = new DatabasePrint(bPAC, printer.UserSetting, Static.DatabaseWnd.Sourcedata, UpdateNextDataBaseData, Static.DatabaseBind.GetCopy(), isMain);//UpdateData 1 bulid RecordCount
                }
                else if (null != Static.DatabaseRange && Static.DatabaseRange.IsHasBinding())
                {
                    printer.PrintJob = new DatabaseRangePrint(bPAC, printer.UserSetting, Static.DatabaseRange.GetSelectedCells());
                }
                else if (null != Static.SerialNumberDataWnd)
                {
                    printer.PrintJob = new SerialNumberPrint(bPAC, printer.UserSetting, Static.SerialNumberDataWnd.SerialNumberData, Static.SerialNumberDataWnd.i_dgSerialNumberData.Items.Count, Static.SerialNumberDataWnd.SelectedRowIndex);
                }
                else
                    printer.PrintJob = new GeneralPrint(bPAC, printer.UserSetting);
                #endregion

                // DoPrintJob returns the exception instead of throwing; it is rethrown here so the
                // typed handlers below show the matching message.
                object ret = DoLoadingProc(new lpfnMethod4LoadingDlg(DoPrintJob), printer, true);
                //Exception catch
                if (null != ret) { throw (Exception)ret; }

                if (null != Static.SerialNumberDataWnd)
                {//ChangeSerialNumberForNext
                    // Advances by the count just printed, then the count returns to 1.
                    Static.SerialNumberDataWnd.MoveToNextRecord(printer.UserSetting.SerialNumberCount);
                    UpdateSerialNumberData2Preview();
                    printer.UserSetting.SerialNumberCount = 1; //恢复初始值
                }

                if (null != Static.DatabaseBind && Static.DatabaseBind.IsHasBinding())
                {//ChangeDatabaseSelectionForNext
                    // The grid selection follows the record the print job stopped at.
                    Static.DatabaseBind.dataArea.SelectedIndex = Static.DatabaseBind.Sourcedata.CurRow;
                    Static.DatabaseBind.dataArea.ScrollIntoView(Static.DatabaseBind.dataArea.SelectedItem);
                    Static.DatabaseBind.UpdateDataFromDBToPreview();
                }

                #region Save Printer settings
                // New printers go into both lists; a changed copy count or option replaces the
                // remembered entry in Printers and NewPrinters; unchanged ones are left alone.
                PrinterInfo otherPrinter1 = Printers.SingleOrDefault(p => p.PrinterName == printer.PrinterName);
                if (otherPrinter1 == null)
                {
                    Printers.Add(printer);
                    NewPrinters.Add(printer);
                }
                else if (otherPrinter1.UserSetting.Copy != printer.UserSetting.Copy || otherPrinter1.UserSetting.Option != printer.UserSetting.Option)
                {
                    Printers.Remove(otherPrinter1);
                    Printers.Add(printer);


                    PrinterInfo otherPrinter2 = NewPrinters.SingleOrDefault(p => p.PrinterName == printer.PrinterName);
                    if (otherPrinter2 == null)
                    {
                        NewPrinters.Add(printer);
                    }
                    else
                    {
                        NewPrinters.Remove(otherPrinter1);
                        NewPrinters.Add(printer);
                    }
                }

                #endregion
                isPrintSucced = true;
            }
            catch (CopyException copyEx)
            {
                // The exception's limit is formatted into the message.
                string format = string.Format(ConfigInfoMgr.ErrorMsg.Print_InvalidCopyNumber, copyEx.Max);
                Message.ErrMsg(format);
            }
            catch (SerialNumberCountException serialNumEx)
            {
                string format = string.Format(ConfigInfoMgr.ErrorMsg.Print_InvalidCopyNumber, serialNumEx.Max);
                Message.ErrMsg(format);
            }
            catch (PageLimitException pageEx)
            {
                string format = string.Format(ConfigInfoMgr.ErrorMsg.Print_PageLimitExceeded, pageEx.Max);
                Message.ErrMsg(format);
            }
            catch (RangeException rangeEx)
            {
                // Max 0 means the from/to numbers themselves are invalid; otherwise the limit is
                // shown.
                if (rangeEx.Max == 0)
                    Message.ErrMsg(ConfigInfoMgr.ErrorMsg.FromToNumberInvalid);
                else
                {
                    string format = string.Format(ConfigInfoMgr.ErrorMsg.Print_InvalidRangeNumber, rangeEx.Max);
                    Message.ErrMsg(format);
                }
            }
            catch (DriverDamagedException)
            {
                string format = string.Format(ConfigInfoMgr.ErrorMsg.Print_DriverDamaged);
                Message.ErrMsg(format);
            }
            catch (Exception)
            {
                Message.ErrMsg(ConfigInfoMgr.ErrorMsg.Print_PrintFailed);
            }

            return isPrintSucced;
        }

        /// <summary>
        /// Exceptions are returned as the value so they pass back through the loading dialog to
        /// print.
        /// </summary>
        private object DoPrintJob(object objParam)
        {
            try
            {
                ((PrinterInfo)objParam).PrintJob.Print(iMaxPage4CurPrinter);
            }
            catch (Exception ex)
            {
                return ex;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// 加载可用打印机列表
        /// </summary>
        private void InitialPrinter()
        {
            // Filled from the list captured at start-up, then bPAC's current printer is selected,
            // which raises the printer handler; -1 when it is not listed.
            foreach (string strPrinter in m_listInstalledPTPrinter)
            {
                i_cbPrinter.Items.Add(strPrinter);
            }

            string strPrinterName = bPAC.GetCurrentPrinterName();
            int idxPrinter = -1;
            for (int i = 0; i < i_cbPrinter.Items.Count; i++)
            {
                if (i_cbPrinter.Items[i].ToString() == strPrinterName)
                {
                    idxPrinter = i;
                    break;
                }
            }

            i_cbPrinter.SelectedIndex = idxPrinter;
        }

        /// <summary>
        /// 加载电缆标签类型
        /// </summary>
        private void InitialCableType()
        {
            // Titles are added in config order, so the combo index equals the CableTypeEx value
            // that other code casts between.
            foreach (ConfigInfo_CableTypeInfo cableType in ConfigInfoMgr.ConfigInfo.CableType.CableTypeInfo)
            {
                i_cbCableType.Items.Add(cableType.Title);
            }

            int iCableTypeId = Convert.ToInt32(bPAC.GetCableType());
            // Out-of-range types fall back to index 0.
            if ((iCableTypeId >= 0) && iCableTypeId < i_cbCableType.Items.Count)
            {
                i_cbCableType.SelectedIndex = iCableTypeId;
            }
            else//将通用设备设置为默认的cableType
            {
                i_cbCableType.SelectedIndex = 0;
            }
        }

        private void i_menuToolOption_submenuInformation_Click(object sender, RoutedEventArgs e)
        {
            // Shows the version text read at start-up.
            AboutWnd aboutWnd = new AboutWnd(this, VersionInfoContent);
            if (aboutWnd != null)
            {
                aboutWnd.ShowDialog();
            }
        }

        #region Preview/PrintEvent

        private ObservableCollection<PrinterInfo> GetUsedPrinters()
        {
            ObservableCollection<PrinterInfo> printers = new ObservableCollection<PrinterInfo>();

            // Every key in the registry "Printer" section becomes an entry with its stored option,
            // 0 when absent.
            string[] names = RegistryInfo.registryInfo["Printer"].Keys.ToArray();

            for (int i = 0; i < names.Count(); i++)
            {
                printers.Add(new PrinterInfo(names[i], (bpaccable.PrintOptionConstants)RegistryInfo.GetValue<int>("Printer", names[i], 0)));
            }
            
            return printers;
        }

        private void SaveUsedPrinters(ObservableCollection<PrinterInfo> printers)
        {
            foreach (PrinterInfo p in printers)
            {
                // The option is stored as its int value under the printer's name.
                RegistryInfo.SetValue("Printer", p.PrinterName, (int)p.UserSetting.Option, true);
            }
        }

        /// <summary>
        /// The printer chosen in i_cbPrinter: the option remembered for it, or else the one its
        /// driver has selected, with the port, page limit and cut options of the current printer.
        /// </summary>
        public PrinterInfo GetCurrentPrinter()
        {
            // A remembered entry is cloned; otherwise the option comes from the printer driver's
            // selected cut option.
            string strPrinterName = i_cbPrinter.SelectedItem.ToString();
            PrinterInfo rememberedPrinter = Printers.SingleOrDefault(p => p.PrinterName == strPrinterName);
            PrinterInfo printer;
            if (null != rememberedPrinter)
            {
                printer = (PrinterInfo)rememberedPrinter.Clone();
            }
            else
            {
                bpaccable.PrintOptionConstants driverOption = bpaccable.PrintOptionConstants.bpoDefault;
                bPAC.GetSelectedCutOptionFromCurPrinterDriver(ref driverOption);
                printer = new PrinterInfo(strPrinterName, driverOption);
            }
            // Supported cut options, port and page limit are always read fresh from bPAC, even for
            // remembered entries.
            bpaccable.PrintOptionConstants supportOption = bpaccable.PrintOptionConstants.bpoDefault;
            bPAC.GetPrinterCutOption(ref supportOption);
            printer.SupportOption = supportOption;
            printer.Port = bPAC.GetCurrentPrinterPortName();
            printer.MaxPage = bPAC.GetPrinterMaxPage();
            return printer;
        }

        private void i_btnPrintOption_Click(object sender, RoutedEventArgs e)
        {
            ShowPrintWnd();
        }

        private void i_btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Prints straight away with the main-window flag set.
            this.print(this.GetCurrentPrinter(), true);
        }
        #endregion

        private void Menu_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With a file dialog or popup open, shortcuts are swallowed.
            if (this.HasPopupWindow)
            {
                e.Handled = true;
                return;
            }

            // Only plain Ctrl without other modifiers triggers N, O, S or P.
            if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
            {
                if (e.Key == System.Windows.Input.Key.N)
                {
                    this.MainMenu_File_SubMenu_NewFile_Click(sender, e);
                    e.Handled = true;
                }
                else if (e.Key == System.Windows.Input.Key.O)
                {
                    this.i_menuFile_submenuOpenFile_Click(sender, e);
                    e.Handled = true;
                }
                else if (e.Key == System.Windows.Input.Key.S)
                {
                    this.MainMenu_File_SubMenu_Save_Click(sender, e);
                    e.Handled = true;
                }
                else if (e.Key == System.Windows.Input.Key.P)
                {
                    this.MainMenu_File_SubMenu_Print_Click(sender, e);
                    e.Handled = true;
                }
            }
        }

        private string GenerateCsv(Func<object[]> CSVDataGetter, string saveDirectory)
        {
            // Null getter or missing folder returns null without calling the getter.
            if (null == CSVDataGetter || !Directory.Exists(saveDirectory))
            {
                return null;
            }
            string fileName = null;
            try
            {
                // The getter returns the base name and a MemoryStream.
                object[] datas = CSVDataGetter();
                fileName = (string)datas[0] + ".csv";
                using (MemoryStream mStream = (MemoryStream)datas[1])
                {
                    using (FileStream fs = new FileStream(saveDirectory + "\\" + fileName, FileMode.Create))
                    {
                        // Writes only Length bytes of the buffer, since GetBuffer may be longer;
                        // an existing file is overwritten.
                        fs.Write(mStream.GetBuffer(), 0, (int)mStream.Length);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure returns null, which the transfer turns into an error.
                fileName = null;
            }

            return fileName;
        }

        private void UpdateAppTitle()
        {
            string appTitle = ConfigInfoMgr.UIString.AppName;
            // Example title: "AppName - file.lbx"; the app name alone for a new file.
            if (!string.IsNullOrEmpty(LbxSaveName))
            {
                appTitle += " - " + LbxSaveName;
            }
            this.Title = appTitle;
        }

        private bool DataBaseBtnClick()
        {
            // Refused while the serial data window is open.
            if (null != Static.SerialNumberDataWnd)
            {
                Message.ErrMsg(ConfigInfoMgr.ErrorMsg.DataBase_CloseSerialData);
                return false;
            }
            
            string dbFile = string.Empty;
            // An open database window is closed and its file path is passed to the open dialog.
            if (null != Static.DatabaseWnd)
            {
                Static.DatabaseWnd.Close();
                dbFile = Static.Database_FilePath;
            }
            // The open dialog appears only if no database window is registered after that close.
            if (null == Static.DatabaseWnd)
            {
                DataBaseOpenWnd wnd = new DataBaseOpenWnd(dbFile, this);
                if ((bool)wnd.ShowDialog())
                {
                    if (DatabaseConnectionMode.BindingColumn == Static.Database_ConnectionMode)
                    {
                        Static.DatabaseWnd = new DataBaseWnd(this, WndEventProc4Appli, iMaxPage4CurPrinter);
                    }
                    else
                    {
                        Static.DatabaseWnd = new DataBaseRangeWnd(this, WndEventProc4Appli);
                    }

                    try
                    {
                        Static.DatabaseWnd.InitialSourceData();
                        Static.DatabaseWnd.AdjustWnd();
                        Static.DatabaseWnd.Show();
                    }
                    catch (ArgumentException aex)
                    {
                        if (aex.Message == "SameSheetName")
                        {
                            Static.DatabaseWnd.Close();
                            Message.ErrMsg(ConfigInfoMgr.ErrorMsg.DataBase_SameSheetName);
                        }
                        else
                            throw;
                    }
                    catch (Exception)
                    {
                        Static.DatabaseWnd.Close();
                        Message.ErrMsg(ConfigInfoMgr.ErrorMsg.DataBase_OpenFailed);
                    }
                }
            }

            // Result is whether a database window is open at the end.
            return (null != Static.DatabaseWnd);
        }

        private void i_svPreview_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus is sent to the serial-number box whenever the preview gets it.
            i_ctrlTextSetting.i_ctrlSerialNumber.i_rtbSerialNumber.Focus();
        }
    }
}
