using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace JalneLor
{
    /// <summary>
    /// A number box with up/down buttons. It holds a base value in the library's unit and shows it
    /// in the current unit (base value = shown value * ratio), kept within the limits; a value the
    /// user types or steps goes to the UpdateBaseValue handler as a base value.
    /// </summary>
    public partial class SpinCtrlEx : UserControl
    {
        private UpdateBaseValue m_lpfnUpdateBaseValue;
        private double m_lfMinValue = double.NaN;
        private double m_lfMaxValue = double.NaN;
        private double m_lfBaseValue;

        private readonly List<UnitInfo> m_listUnitInfo = new List<UnitInfo>();
        private UnitInfo m_curUnitInfo;

        private string m_strAutoValue;
        private Action<bool> m_lpfnAutoValueNotify;
        private bool m_bAutoValueStatus;

        private readonly List<UIElement> m_listLostFocusBlock = new List<UIElement>();
        private bool m_bUpdateBaseValueAtTextChanged;
        private bool m_bShowingValue;
        private string m_strShownText;

        public SpinCtrlEx()
        {
            InitializeComponent();
        }

        public void Initial(Window wndOwner, UpdateBaseValue lpfnUpdateBaseValue)
        {
            Initial(wndOwner, lpfnUpdateBaseValue, double.NaN, double.NaN, false);
        }

        /// <summary>
        /// Limits are base values; NaN means none.
        /// </summary>
        public void Initial(Window wndOwner, UpdateBaseValue lpfnUpdateBaseValue, double lfMinValue, double lfMaxValue, bool bIsPopupWnd)
        {
            m_lpfnUpdateBaseValue = lpfnUpdateBaseValue;
            m_lfMinValue = lfMinValue;
            m_lfMaxValue = lfMaxValue;
        }

        /// <summary>
        /// The first unit added is the one shown until SetUnitType picks another; a null unit type
        /// is a plain number.
        /// </summary>
        public void AddUnitInfo(bPACEx4DORRAVEL.UnitType? eUnitType, string strUnitType, int iPrecision, double lfRatio, double lfStepValue)
        {
            UnitInfo unitInfo = new UnitInfo(eUnitType ?? bPACEx4DORRAVEL.UnitType.InvalidUnitType, strUnitType, iPrecision, lfRatio, lfStepValue);
            m_listUnitInfo.Add(unitInfo);
            if (m_curUnitInfo == null)
            {
                m_curUnitInfo = unitInfo;
                ShowValue();
            }
        }

        /// <summary>
        /// A unit that was not added leaves the current one.
        /// </summary>
        public void SetUnitType(bPACEx4DORRAVEL.UnitType eUnitType)
        {
            UnitInfo unitInfo = m_listUnitInfo.FirstOrDefault(u => u.eUnitType == eUnitType);
            if (unitInfo != null)
            {
                m_curUnitInfo = unitInfo;
                ShowValue();
            }
        }

        public void SetBaseValue(double lfBaseValue)
        {
            m_lfBaseValue = lfBaseValue;
            ShowValue();
        }

        public double GetBaseValue()
        {
            return m_lfBaseValue;
        }

        public void ResetMinAndMaxValue(double lfMinValue, double lfMaxValue)
        {
            m_lfMinValue = lfMinValue;
            m_lfMaxValue = lfMaxValue;
            SetBaseValue(LimitValue(m_lfBaseValue));
        }

        public void SetAutoValueStringAndNotifyProc(string strAutoValue, Action<bool> lpfnAutoValueNotify)
        {
            m_strAutoValue = strAutoValue;
            m_lpfnAutoValueNotify = lpfnAutoValueNotify;
        }

        public void SetAutoValueStatus(bool bAutoValueStatus)
        {
            m_bAutoValueStatus = bAutoValueStatus;
            ShowValue();
        }

        /// <summary>
        /// Moving the focus to this element (the auto check box) does not commit the typed value.
        /// </summary>
        public void AddUIElement4LostFocusBlock(UIElement element)
        {
            m_listLostFocusBlock.Add(element);
        }

        /// <summary>
        /// Every change of the text is committed at once, not only on Enter or leaving the box.
        /// </summary>
        public void SetUpdateBaseValueAtTextChangedFlag()
        {
            m_bUpdateBaseValueAtTextChanged = true;
        }

        private double LimitValue(double lfBaseValue)
        {
            if (!double.IsNaN(m_lfMinValue) && lfBaseValue < m_lfMinValue)
            {
                lfBaseValue = m_lfMinValue;
            }
            if (!double.IsNaN(m_lfMaxValue) && lfBaseValue > m_lfMaxValue)
            {
                lfBaseValue = m_lfMaxValue;
            }
            return lfBaseValue;
        }

        private void ShowValue()
        {
            if (m_curUnitInfo == null)
            {
                return;
            }
            m_bShowingValue = true;
            i_lbUnit.Content = m_curUnitInfo.strUnitType;
            i_tbValue.Text = (m_bAutoValueStatus && m_strAutoValue != null)
                ? m_strAutoValue
                : (m_lfBaseValue / m_curUnitInfo.lfRatio).ToString("F" + m_curUnitInfo.iPrecision, CultureInfo.CurrentCulture);
            m_strShownText = i_tbValue.Text;
            m_bShowingValue = false;
        }

        /// <summary>
        /// Takes a base value from the user: leaves the auto value, keeps it within the limits and
        /// hands it to the handler.
        /// </summary>
        private void CommitBaseValue(double lfBaseValue, bool bShowValue)
        {
            if (m_bAutoValueStatus && m_lpfnAutoValueNotify != null)
            {
                m_bAutoValueStatus = false;
                m_lpfnAutoValueNotify(false);
            }
            m_lfBaseValue = LimitValue(lfBaseValue);
            if (bShowValue)
            {
                ShowValue();
            }
            else
            {
                // Typed text the limits changed is not remembered, so Enter or leaving the box
                // commits it again and shows the value taken.
                m_strShownText = m_lfBaseValue == lfBaseValue ? i_tbValue.Text : null;
            }
            if (m_lpfnUpdateBaseValue != null)
            {
                m_lpfnUpdateBaseValue(m_lfBaseValue);
            }
        }

        /// <summary>
        /// Text that still holds the value last shown or taken (the auto value included) is not
        /// handed on again: its rounding would change the base value.
        /// </summary>
        private void CommitText(bool bShowValue)
        {
            if (m_curUnitInfo == null || i_tbValue.Text == m_strShownText)
            {
                return;
            }
            double lfValue;
            if (double.TryParse(i_tbValue.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out lfValue))
            {
                CommitBaseValue(lfValue * m_curUnitInfo.lfRatio, bShowValue);
            }
            else if (bShowValue)
            {
                ShowValue();
            }
        }

        private void StepValue(int iDirection)
        {
            if (m_curUnitInfo == null)
            {
                return;
            }
            double lfShownValue = Math.Round(m_lfBaseValue / m_curUnitInfo.lfRatio, m_curUnitInfo.iPrecision);
            CommitBaseValue((lfShownValue + iDirection * m_curUnitInfo.lfStepValue) * m_curUnitInfo.lfRatio, true);
        }

        private void i_btnUp_Click(object sender, RoutedEventArgs e)
        {
            StepValue(1);
        }

        private void i_btnDown_Click(object sender, RoutedEventArgs e)
        {
            StepValue(-1);
        }

        private void i_tbValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                CommitText(true);
            }
        }

        private void i_tbValue_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            DependencyObject newFocus = e.NewFocus as DependencyObject;
            if (newFocus != null && m_listLostFocusBlock.Any(element => element == newFocus || (newFocus is Visual && element.IsAncestorOf(newFocus))))
            {
                return;
            }
            CommitText(true);
        }

        private void i_tbValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_bUpdateBaseValueAtTextChanged && !m_bShowingValue)
            {
                CommitText(false);
            }
        }
    }
}
