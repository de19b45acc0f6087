/*
 * Fills and drives a WPF text-settings panel for the label object that Static.bPAC exposes: font
 * family, font size, bold, italic, the two underline toggles, and the serial-number and database
 * buttons. TextSettingsCtrl_Loaded must run first, because it builds the installed-font list that
 * InitialPrinterFontFamily intersects with. After that, user input flows through the event
 * handlers into the private SetFontFamily and SetFontSize and the bPAC setters, while the public
 * Update* methods pull values back from bPAC or a caller into the controls. Changes that can alter
 * the label's size are reported through i_ctrlSerialNumber.m_lpfnWndEventProc with
 * WndEvent.UpdateLabelLength4WithAutoValue. Most handlers do nothing while
 * Const.bIsCableTypeChangedEvent is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Text;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace JalneLor
{
    /// <summary>
    /// TextSettingsCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class TextSettingsCtrl : UserControl
    {
        /// <summary>
        /// Name of the font family last chosen in either combo box; UpdateFontFamily4System and
        /// UpdateFontFamily4Printer reselect it, and UpdateAttributeData compares the combo text
        /// against it.
        /// </summary>
        public string strFontFamily4bPAC;

        /// <summary>
        /// Static, so it is shared by every instance: names that System.Drawing.FontFamily failed
        /// to construct, kept so getFontName does not retry them. Entries are only ever added.
        /// </summary>
        private static List<string> missedFonts = new List<string>();
        /// <summary>
        /// Filled by TextSettingsCtrl_Loaded; InitialPrinterFontFamily passes it to Intersect,
        /// which throws if it is still null.
        /// </summary>
        private List<String> systemFontFamilies; // システムフォント
        
        public TextSettingsCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ターゲットフォントをコンボに選択する
        /// </summary>
        /// <param name="comboBox"></param>
        /// <param name="fontName"></param>
        private void SetComboBoxFontFamily(ComboBox comboBox, string fontName)
        {
            // Clearing first means that when no item matches, the fallback below selects index 0
            // instead of leaving the old selection. Names are compared after getFontName
            // normalises both sides, so two spellings of the same family still match.
            comboBox.SelectedIndex = -1;
            foreach (ComboBoxItemEx item in comboBox.Items) // newしない
            {
                if (getFontName(item) == getFontName(fontName))
                {
                    comboBox.SelectedItem = item;
                    break;
                }
            }
            if (comboBox.SelectedIndex == -1)
            {
                comboBox.SelectedIndex = 0;
            }
        }

        private void ComboBoxItemFontFamily_Loaded(object sender, RoutedEventArgs e)
        {
            // Each item is drawn in its own typeface only while it is loaded. Symbol-charset fonts
            // and fonts with no charset keep the default font, and any exception is swallowed so
            // the item stays readable.
            ComboBoxItemEx item = (ComboBoxItemEx)sender;
            try
            {
                var fontCharSet = GetFontCharSetByFontName(item);
                if (fontCharSet.Count > 0 && !(fontCharSet.Contains(FontCharSet.SYMBOL_CHARSET)))
                {
                    item.FontFamily = new FontFamily(item);
                }
            }
            catch (Exception) { }
        }

        private void ComboBoxItemFontFamily_Unloaded(object sender, RoutedEventArgs e)
        {
            ComboBoxItemEx item = (ComboBoxItemEx)sender;
            // On unload the item goes back to this control's own FontFamily, so typefaces are
            // applied only to items that are currently realised.
            item.FontFamily = FontFamily;
        }

        /// <summary>
        /// Fonts that support any of these charsets are sorted to the top of the system font list.
        /// </summary>
        private static readonly FontCharSet[] MultipleByteCharSets =
        {
            FontCharSet.SHIFTJIS_CHARSET,
            FontCharSet.HANGEUL_CHARSET,
            FontCharSet.GB2312_CHARSET,
            FontCharSet.CHINESEBIG5_CHARSET
        };
        public void TextSettingsCtrl_Loaded(WndEventProc lpfnWndEventProc)
        {
                // i_btnSerialNumberSetting is handed to the serial-number control so that control
                // can drive it; the label strings come from ConfigInfoMgr.UIString.
                i_ctrlSerialNumber.Initial(lpfnWndEventProc, i_btnSerialNumberSetting);
                i_cbUsePrinterFontFamily.Content = ConfigInfoMgr.UIString.TextSetting_IsUsePrinterFont;
                i_btnSerialNumberSetting.Content = ConfigInfoMgr.UIString.TextSetting_SerialNumberSetting;
                i_btnDataBaseSetting.Content = ConfigInfoMgr.UIString.TextSetting_DataBase;

            int multiByte = 0;
            // 何かしらの複数バイトに対応しているフォントの数
            int single = 0;
            // シンボル以外のフォントの数

            systemFontFamilies = GetInstalledFontList();
            // The list is built in three groups, and enumeration order is kept inside each group.
            // Multi-byte fonts are inserted at index multiByte, other non-symbol fonts at index
            // single, and symbol fonts are appended. For example, A(multi), B(single), C(symbol),
            // D(multi) gives [A], then [A,B], then [A,B,C], then [A,D,B,C].
            foreach (string fontFamily in systemFontFamilies)
            {
                var fontCharSet = GetFontCharSetByFontName(fontFamily);
                var item = new ComboBoxItemEx();
                item.Loaded += ComboBoxItemFontFamily_Loaded;
                item.Unloaded += ComboBoxItemFontFamily_Unloaded;
                item.Content = fontFamily;

                if (fontCharSet.Contains(FontCharSet.SYMBOL_CHARSET))
                {
                    i_cbFontFamily4System.Items.Add(item);
                }
                else if (fontCharSet.Overlaps(MultipleByteCharSets))
                {
                    i_cbFontFamily4System.Items.Insert(multiByte, item);
                    ++multiByte;
                    // single is advanced as well, so later single-byte fonts are still placed
                    // after every multi-byte font.
                    ++single;
                }
                else
                {
                    i_cbFontFamily4System.Items.Insert(single, item);
                    ++single;
                }
            }
            
            // An empty list means not even a symbol font was found, so an error is shown and the
            // window is asked to close.
            if (i_cbFontFamily4System.Items.Count == 0)
                {
                    Message.ErrMsg(ConfigInfoMgr.ErrorMsg.UsableFontFamilyNotFound); // 使用可能なフォントが見つかりません
                    Static.MainWindow.CloseAppWithError();
                }

            // The presets are whole values; elsewhere they are multiplied by 10 to match bPAC's
            // size units.
            foreach (int iFontSize in ConfigInfoMgr.ConfigInfo.FontSize)
            {
                i_cbFontSize.Items.Add(iFontSize);
            }

            // The copying handler cancels only drag-drop copies. The pasting handler cancels every
            // paste into the size box, keyboard pastes included.
            DataObject.AddCopyingHandler(i_cbFontSize, i_cbFontSize_DisableDragCopy);
            DataObject.AddPastingHandler(i_cbFontSize, i_cbFontSize_DisableDragPaste);
        }
	    private void i_cbFontSize_DisableDragCopy(object sender, DataObjectCopyingEventArgs e)
        {
            if (e.IsDragDrop)
            {
                e.CancelCommand();
            }
        }
        private void i_cbFontSize_DisableDragPaste(object sender, DataObjectPastingEventArgs e)
        {
            e.CancelCommand();
        }

        /// <summary>
        /// When a file is being opened, the combo is resynchronised to strFontFamily4bPAC.
        /// Otherwise the text currently shown in the active combo is pushed to bPAC if it differs
        /// from that name. In both cases the size and style toggles are refreshed afterwards.
        /// </summary>
        public void UpdateAttributeData(bool bLBXFileOpening, object param, int iFontSize)
        {
                if (bLBXFileOpening)
                {
                    if (i_cbUsePrinterFontFamily.IsChecked == true)
                    {
                        UpdateFontFamily4Printer();
                    }
                    else
                    {
                        UpdateFontFamily4System();
                    }
                }
                else
                {
                    string strFontFamily = string.Empty;
                    if (i_cbUsePrinterFontFamily.IsChecked == true)
                    {
                        strFontFamily = i_cbFontFamily4Printer.Text;
                    }
                    else
                    {
                        strFontFamily = i_cbFontFamily4System.Text;
                    }
                    if (strFontFamily != strFontFamily4bPAC)
                    {
                        SetFontFamily(strFontFamily);
                    }
                }

                UpdateFontSize(iFontSize);

                if (param != null)
                {
                    // param must be a boxed int. Bit 0x1000 sets bold, 0x100 italic, 0x10
                    // underline and 0x1 Underline69; for example, 0x1010 gives bold and underline
                    // on.
                    int iIndex = (int)param;
                    i_btnBold.IsChecked = ((iIndex & 0x1000) > 0);
                    i_btnItalic.IsChecked = ((iIndex & 0x100) > 0);
                    i_btnUnderline.IsChecked = ((iIndex & 0x10) > 0);
                    i_btnUnderline69.IsChecked = ((iIndex & 0x1) > 0);
                }

                UpdateSerialNumber();
        }
	
        public void UpdateFontBold()
        {
                // Setting IsChecked raises the Checked or Unchecked handlers, which write the
                // value back to bPAC unless Const.bIsCableTypeChangedEvent is set.
                i_btnBold.IsChecked = Static.bPAC.GetFontBold();
            }

        public void UpdateFontItalic()
        {
                i_btnItalic.IsChecked = Static.bPAC.GetFontItalic();
            }

        public void UpdateFontUnderline()
        {
                i_btnUnderline.IsChecked = Static.bPAC.GetFontUnderline();
            }

        public void UpdateFontUnderline69()
        {
                i_btnUnderline69.IsChecked = Static.bPAC.GetFontUnderline69();
            }

        public void UpdateFontBold2bPAC()
        {
                Static.bPAC.SetFontBold((i_btnBold.IsChecked == true));
            }

        public void UpdateFontItalic2bPAC()
        {
                Static.bPAC.SetFontItalic((i_btnItalic.IsChecked == true));
            }

        public void UpdateFontUnderline2bPAC()
        {
                Static.bPAC.SetFontUnderline((i_btnUnderline.IsChecked == true));
            }

        public void UpdateFontUnderline692bPAC()
        {
                Static.bPAC.SetFontUnderline69((i_btnUnderline69.IsChecked == true));
            }

        public void UpdateSerialNumber()
        {
                i_btnSerialNumberSetting.IsChecked = false;
            }

        public void InitialPrinterFontFamily(List<string> listFontFamily4Printer)
        {
                // Only printer fonts that are also installed locally are listed, since each item
                // is rendered with new FontFamily. Intersect also drops duplicates and keeps the
                // printer list's order.
                i_cbFontFamily4Printer.Items.Clear();

                foreach (string fontFamily in listFontFamily4Printer.Intersect(systemFontFamilies))
                {
                    ComboBoxItemEx item = new ComboBoxItemEx();
                    item.Content = fontFamily;
                    item.FontFamily = new FontFamily(fontFamily);
                    i_cbFontFamily4Printer.Items.Add(item);
                }
                // Nothing is selected here, so no SelectionChanged pushes a font;
                // UpdateFontFamily4Printer makes the selection later.
                i_cbFontFamily4Printer.SelectedIndex = -1;
            }

	    public void UpdateUsePrinterFontFamilyStatus(bool bIsTransferSupportedOnCurrentPrinter, bool bIsUsePrinterFontFamily)
        {
                // Going through null makes the final true or false a real change. The Checked or
                // Unchecked handler therefore always runs, switching which combo is visible and
                // telling bPAC, even when the value was already the same.
                i_cbUsePrinterFontFamily.IsChecked = null;
                i_cbUsePrinterFontFamily.IsEnabled = false;

                if (bIsTransferSupportedOnCurrentPrinter && (i_cbFontFamily4Printer.Items.Count > 0))
                {
                    i_cbUsePrinterFontFamily.IsChecked = bIsUsePrinterFontFamily;
                    i_cbUsePrinterFontFamily.IsEnabled = true;
                }
                else
                {
                    i_cbUsePrinterFontFamily.IsChecked = false;
                    i_cbUsePrinterFontFamily.IsEnabled = false;
                }
            
        }

        /// <summary>
        /// The two family combos share a place on screen; only the one matching the checkbox is
        /// visible, and it is reselected to strFontFamily4bPAC.
        /// </summary>
        private void i_cbUsePrinterFontFamily_Checked(object sender, RoutedEventArgs e)
        {
            i_cbFontFamily4System.Visibility = Visibility.Hidden;
            i_cbFontFamily4Printer.Visibility = Visibility.Visible;
            UpdateFontFamily4Printer();
            Static.bPAC.SetUsePrinterFontFamily(true);
        }

        private void i_cbUsePrinterFontFamily_UnChecked(object sender, RoutedEventArgs e)
        {
            i_cbFontFamily4System.Visibility = Visibility.Visible;
            i_cbFontFamily4Printer.Visibility = Visibility.Hidden;
            UpdateFontFamily4System();
            Static.bPAC.SetUsePrinterFontFamily(false);
        }

        private void i_btnFontSize_Bigger_Click(object sender, RoutedEventArgs e)
        {
            i_btnFontSize_Bigger_Click();
        }

        public void i_btnFontSize_Bigger_Click()
        {
            i_btnFontSize_Click(true);
        }

        private void i_btnFontSize_Smaller_Click(object sender, RoutedEventArgs e)
        {
            i_btnFontSize_Smaller_Click();
        }

        public void i_btnFontSize_Smaller_Click()
        {
            i_btnFontSize_Click(false);
        }

        /// <summary>
        /// Sizes are handled as ten times the displayed value. If the text is empty, the display is
        /// refilled from bPAC and no step is taken. Unparsable text falls back to bPAC's current
        /// size.
        /// </summary>
        public void i_btnFontSize_Click(bool isAdd)
        {
            if (string.IsNullOrEmpty(i_cbFontSize.Text))
            {
                i_cbFontSize.Text = (((double)Static.bPAC.GetFontSize()) / 10).ToString();
                return;
            }

            int iFontSize = -1;
            try
            {
                iFontSize = (int)(Convert.ToDouble(i_cbFontSize.Text) * 10);
            }
            catch (Exception)
            {
                iFontSize = Static.bPAC.GetFontSize();
            }

            // The step grows with the size. For example, text "12" becomes 120, which is at most
            // 240, so it steps to 140 and shows "14"; 500 steps to 580 or 420.
            if (iFontSize <= 100)
            {
                iFontSize += isAdd ? 10 : -10;
            }
            else if (iFontSize <= 240)
            {
                iFontSize += isAdd ? 20 : -20;
            }
            else if (iFontSize <= 400)
            {
                iFontSize += isAdd ? 40 : -40;
            }
            else
            {
                iFontSize += isAdd ? 80 : -80;
            }

            // The stepped value is clamped to bPACEx4DORRAVEL.Constant's MIN_FONT_SIZE and
            // MAX_FONT_SIZE before it is written.
            if (iFontSize < bPACEx4DORRAVEL.Constant.MIN_FONT_SIZE)
            {
                iFontSize = bPACEx4DORRAVEL.Constant.MIN_FONT_SIZE;
            }
            else if (iFontSize > bPACEx4DORRAVEL.Constant.MAX_FONT_SIZE)
            {
                iFontSize = bPACEx4DORRAVEL.Constant.MAX_FONT_SIZE;
            }

            SetFontSize(iFontSize);

            // If the new size equals a preset, that preset is selected; otherwise the selection is
            // cleared and the value is typed into the box instead.
            int cbFontSizeIndex = -1;
            for (int i = 0; i < i_cbFontSize.Items.Count; i++)
            {
                if (iFontSize == ((int)i_cbFontSize.Items[i]) * 10)
                {
                    cbFontSizeIndex = i;
                    break;
                }
            }
            i_cbFontSize.SelectedIndex = cbFontSizeIndex;

            if (cbFontSizeIndex < 0)
            {
                i_cbFontSize.Text = (((double)iFontSize) / 10).ToString();
            }
        }

        private void i_btnBold_Checked(object sender, RoutedEventArgs e)
        {
            // While Const.bIsCableTypeChangedEvent is set, toggle changes are not written to bPAC.
            // The same guard appears in every style handler below.
            if (Const.bIsCableTypeChangedEvent)
            {
                return;
            }
            Static.bPAC.SetFontBold(true);
            i_ctrlSerialNumber.m_lpfnWndEventProc(WndEvent.UpdateLabelLength4WithAutoValue, null);
        }

        private void i_btnBold_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Const.bIsCableTypeChangedEvent)
            {
                return;
            }
            Static.bPAC.SetFontBold(false);
            i_ctrlSerialNumber.m_lpfnWndEventProc(WndEvent.UpdateLabelLength4WithAutoValue, null);
        }

        private void i_btnItalic_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Const.bIsCableTypeChangedEvent)
            {
                return;
            }
            Static.bPAC.SetFontItalic(false);
            i_ctrlSerialNumber.m_lpfnWndEventProc(WndEvent.UpdateLabelLength4WithAutoValue, null);
        }

        private void i_btnItalic_Checked(object sender, RoutedEventArgs e)
        {
            if (Const.bIsCableTypeChangedEvent)
            {
                return;
            }
            Static.bPAC.SetFontItalic(true);
            i_ctrlSerialNumber.m_lpfnWndEventProc(WndEvent.UpdateLabelLength4WithAutoValue, null);
        }

        private void i_btnUnderline_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Const.bIsCableTypeChangedEvent)
            {
                return;
            }
            Static.bPAC.SetFontUnderline(false);
            i_ctrlSerialNumber.m_lpfnWndEventProc(WndEvent.UpdateLabelLength4WithAutoValue, null);
        }

        private void i_btnUnderline_Checked(object sender, RoutedEventArgs e)
        {
            if (Const.bIsCableTypeChangedEvent)
            {
                return;
            }
            // Underline and Underline69 are mutually exclusive. Clearing the other toggle fires
            // its Unchecked handler, which writes false to bPAC before this one writes true.
            i_btnUnderline69.IsChecked = false;
            Static.bPAC.SetFontUnderline(true);
            i_ctrlSerialNumber.m_lpfnWndEventProc(WndEvent.UpdateLabelLength4WithAutoValue, null);
        }

        private void i_btnUnderline69_Unchecked(object sender, RoutedEventArgs e)
        {
            if (Const.bIsCableTypeChangedEvent)
            {
                return;
            }
            Static.bPAC.SetFontUnderline69(false);
            i_ctrlSerialNumber.m_lpfnWndEventProc(WndEvent.UpdateLabelLength4WithAutoValue, null);
        }

        private void i_btnUnderline69_Checked(object sender, RoutedEventArgs e)
        {
            if (Const.bIsCableTypeChangedEvent)
            {
                return;
            }
            i_btnUnderline.IsChecked = false;
            Static.bPAC.SetFontUnderline69(true);
            i_ctrlSerialNumber.m_lpfnWndEventProc(WndEvent.UpdateLabelLength4WithAutoValue, null);
        }

        private void i_cbFontFamily4System_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (i_cbFontFamily4System.SelectedIndex >= 0 && !(Const.bIsCableTypeChangedEvent))
            {
                // The item's string form is used as the font name.
                string strFontName = i_cbFontFamily4System.SelectedItem.ToString();

                // Font name validation. Don't select "illegal" font
                var fontCharSets = GetFontCharSetByFontName(strFontName);
                // A font with no charset cannot be used, so the combo falls back to
                // ConfigInfoMgr.ConfigInfo.FontType, or to index 0 if that is not listed. That
                // reselection raises this handler again.
                if(fontCharSets.Count == 0)
                {
                    // The font cannot be selected.
                    // Select the configured default font instead.
                    SetComboBoxFontFamily(i_cbFontFamily4System, ConfigInfoMgr.ConfigInfo.FontType);
                    return;
                }

                SetFontFamily(strFontName);
                strFontFamily4bPAC = strFontName;
            }
        }
        private void UpdateFontFamily4System()
        {
            SetComboBoxFontFamily(i_cbFontFamily4System, strFontFamily4bPAC);
        }

        /// <summary>
        /// Unlike the system combo, there is no charset check and no Const.bIsCableTypeChangedEvent
        /// guard here.
        /// </summary>
        private void i_cbFontFamily4Printer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (i_cbFontFamily4Printer.SelectedIndex >= 0 )
            {
                SetFontFamily(i_cbFontFamily4Printer.SelectedItem.ToString());
                strFontFamily4bPAC = i_cbFontFamily4Printer.SelectedItem.ToString();
            }
        }

        public void UpdateFontFamily4Printer()
        {
            // With no printer fonts there is nothing to select, so the printer-font option is
            // switched off and disabled.
            if (i_cbFontFamily4Printer.Items.Count == 0)
            {
                i_cbFontFamily4Printer.IsEditable = false;
                i_cbUsePrinterFontFamily.IsChecked = false;
                i_cbUsePrinterFontFamily.IsEnabled = false;
            }
            else
            {
                SetComboBoxFontFamily(i_cbFontFamily4Printer, strFontFamily4bPAC);
            }
        }

        private void SetFontFamily(string strFontFamily)
        {
            // bPAC is written only when the family actually changes, so reselecting the same font
            // does not trigger a label-length update.
            if (strFontFamily != Static.bPAC.GetFontFamily())
            {
                Static.bPAC.SetFontFamily(strFontFamily);
                i_ctrlSerialNumber.m_lpfnWndEventProc(WndEvent.UpdateLabelLength4WithAutoValue, null);

                // After a family change, the style toggles are reread from bPAC.
                if (!(Const.bIsCableTypeChangedEvent))
                {
                    UpdateFontBold();
                    UpdateFontItalic();
                    UpdateFontUnderline();
                    UpdateFontUnderline69();
                }
            }
        }

        private void i_cbFontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (i_cbFontSize.SelectedIndex >= 0 && !(Const.bIsCableTypeChangedEvent))
            {
                // Preset values are whole sizes and bPAC takes ten times the value, so preset 12
                // is sent as 120.
                SetFontSize(((int)i_cbFontSize.SelectedItem) * 10);
            }
        }

        private void i_cbFontSize_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Typed text is scaled by 10 and clamped; a clamped value also clears the preset
                // selection.
                double iFontSize = Convert.ToDouble(i_cbFontSize.Text) * 10;
                int cbFontSizeIndex = -1;
                if (iFontSize < bPACEx4DORRAVEL.Constant.MIN_FONT_SIZE)
                {
                    iFontSize = bPACEx4DORRAVEL.Constant.MIN_FONT_SIZE;
                    i_cbFontSize.SelectedIndex = cbFontSizeIndex;
                }
                else if (iFontSize > bPACEx4DORRAVEL.Constant.MAX_FONT_SIZE)
                {
                    iFontSize = bPACEx4DORRAVEL.Constant.MAX_FONT_SIZE;
                    i_cbFontSize.SelectedIndex = cbFontSizeIndex;
                }
                else if (Static.bPAC.GetFontSize() != iFontSize)
                {
                    for (int i = 0; i < i_cbFontSize.Items.Count; i++)
                    {
                        if ((int)iFontSize == ((int)i_cbFontSize.Items[i]) * 10)
                        {
                            cbFontSizeIndex = i;
                            break;
                        }
                    }
                    i_cbFontSize.SelectedIndex = cbFontSizeIndex;
                }

                if (cbFontSizeIndex < 0)
                {
                    // One decimal place is shown only when the integer part of the scaled size has
                    // a non-zero last digit. For example, "10.54" gives 105.4, and 105 % 10 = 5,
                    // so the text becomes "10.5" and 105 is sent; "11" gives 110 and shows "11".
                    i_cbFontSize.Text = (((double)iFontSize) / 10).ToString("F" + (((int)iFontSize % 10) == 0 ? "0" : "1"));
                }

                SetFontSize((int)iFontSize);
            }
            catch (Exception)
            {
                // Unparsable text clears the selection and reloads the size from bPAC.
                i_cbFontSize.SelectedIndex = -1;
                UpdateFontSize();
            }
        }

        /// <summary>
        /// The default of -1 means the size is read from bPAC.
        /// </summary>
        public void UpdateFontSize(int iFontSize = -1)
        {
            if (-1 == iFontSize)
            {
                iFontSize = Static.bPAC.GetFontSize();
            }

            int cbFontSizeIndex = -1;
            for (int i = 0; i < i_cbFontSize.Items.Count; i++)
            {
                if (iFontSize == ((int)i_cbFontSize.Items[i]) * 10)
                {
                    cbFontSizeIndex = i;
                    break;
                }
            }
            // Resetting to -1 first makes the next assignment a real change even when the index is
            // unchanged, so SelectionChanged fires and pushes the preset size.
            i_cbFontSize.SelectedIndex = -1;
            i_cbFontSize.SelectedIndex = cbFontSizeIndex;

            if (-1 == cbFontSizeIndex)
            {
                i_cbFontSize.Text = (((double)iFontSize) / 10).ToString();
            }

            SetFontSize(iFontSize);
        }

        /// <summary>
        /// bPAC is written, and a label-length update raised, only when the size differs from
        /// bPAC's current value.
        /// </summary>
        private void SetFontSize(int iFontSize)
        {
            if (iFontSize != Static.bPAC.GetFontSize())
            {
                Static.bPAC.SetFontSize(iFontSize);
                i_ctrlSerialNumber.m_lpfnWndEventProc(WndEvent.UpdateLabelLength4WithAutoValue, null);
            }
        }

        private void i_btnDataBaseSetting_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The event procedure's result, if any, is expected to be a bool giving the
                // database button's new state. A result that cannot be cast is swallowed by the
                // catch.
                var result = i_ctrlSerialNumber.m_lpfnWndEventProc(WndEvent.DataBaseBtnClick, null);
                if (result != null)
                {
                    bool bIsDataBaseBtnChecked = (bool)result;
                    if (bIsDataBaseBtnChecked != i_btnDataBaseSetting.IsChecked)
                    {
                        i_btnDataBaseSetting.IsChecked = bIsDataBaseBtnChecked;
                    }
                }
            }
            catch (Exception) { }
        }

        private void i_btnSerialNumberSetting_Click(object sender, RoutedEventArgs e)
        {
            i_ctrlSerialNumber.i_rbSerialNumberSetting_Click();
        }

        /// <summary>
        /// FontType一致状態でShift+WをやるとSHIFTJISの選択項目がマークされてしまうのを回避
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void i_cbFontFamily_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = i_cbFontFamily_PreviewKeyDown(sender as ComboBox, e.Key);
        }

        /// <summary>
        /// Without modifiers, the key name is matched as a prefix of the item strings, and repeated
        /// presses cycle through the matches. For example, if the matches are at 3, 7 and 9: from 7
        /// the selection moves to 9, from 9 it wraps to 3, and from anything else it goes to 3.
        /// bHandled stays false here, so the combo also receives the key.
        /// </summary>
        private bool i_cbFontFamily_PreviewKeyDown(ComboBox cbFontFamily, Key key)
        {
            bool bHandled = false;
            List<int> tIndexList = new List<int>();
            if (Keyboard.Modifiers == ModifierKeys.None)
            {
                string sKey = key.ToString();
                for (int i = 0; i < cbFontFamily.Items.Count; i++)
                {
                    string sItem = cbFontFamily.Items[i].ToString();
                    if (sItem.StartsWith(sKey)) // sItemがsKeyではじまる場合
                    {
                        tIndexList.Add(i);
                    }
                }

                if (tIndexList.Count > 0)
                {
                    // The selection goes back to the first match when the current item is not a
                    // match or is the last match.
                    if (!tIndexList.Contains(cbFontFamily.SelectedIndex) ||
                        cbFontFamily.SelectedIndex == tIndexList[tIndexList.Count - 1])
                    {
                        cbFontFamily.SelectedIndex = tIndexList[0];
                    }
                    else
                    {
                        cbFontFamily.SelectedIndex =
                            tIndexList[tIndexList.IndexOf(cbFontFamily.SelectedIndex) + 1];
                    }
                }
            }
            else
            {
                // With any modifier, the key is swallowed unless it is Tab, Ctrl+C or Ctrl+A.
                bHandled = true;
                if (Key.Tab == key)
                {
                    bHandled = false;
                }
                else if (Keyboard.Modifiers == ModifierKeys.Control &&
                         Key.C == key)
                {
                    bHandled = false;
                }
                else if (Keyboard.Modifiers == ModifierKeys.Control &&
                         Key.A == key)
                {
                    bHandled = false;
                }
            }

            return bHandled;
        }

        /// <summary>
        ///　フォントセットを取得する
        /// </summary>
        /// <param name="font"></param>
        private static SortedSet<FontCharSet> GetFontCharSetByFontName(string font)
        {
            // An empty set marks a font as unusable in both the item Loaded handler and the
            // system-combo SelectionChanged handler.
            return new FontHelper()._GetFontCharSetByFontName(font);
        }

        private static List<String> GetInstalledFontList()
        {
            // @で始まるのはMicrosoftの作った多分縦書きのフォント群 MS Goth とかの縦書き版なのでカット
            return (new FontHelper()._GetInstalledFontList().Where(f => !f.StartsWith("@"))).ToList();
        }

        /// <summary>
        /// Returns the family name as System.Drawing.FontFamily reports it, or the input unchanged
        /// when construction fails. A failed name is cached in missedFonts so it is not constructed
        /// again.
        /// </summary>
        private static string getFontName(string s)
        {
            try
            {
                if (missedFonts.Contains(s))
                {
                    return s;
                }
                // The FontFamily is disposed once its name has been read.
                using (var fontFamily = new System.Drawing.FontFamily(s))
                {
                    return fontFamily.Name;
                }
            }
            catch
            {
                missedFonts.Add(s);
                return s;
            }
        }
    }
}
