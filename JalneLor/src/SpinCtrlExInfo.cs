/*
 * Pairs a spin control with the callback AttributeUnit calls to recompute its base value. On
 * construction it applies the right-to-left workaround to the control's value text box.
 */
#define CODE_ANALYSIS

using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace JalneLor
{
    public class SpinCtrlExInfo
    {
        public SpinCtrlEx SpinCtrlEx;
        public Func<int> UpdateProc;
        public SpinCtrlExInfo(SpinCtrlEx spinCtrlEx, Func<int> updateProc)
        {
            SpinCtrlEx = spinCtrlEx;
            UpdateProc = updateProc;
            CommonFunc.ForceFlowDirection((FrameworkElement)SpinCtrlEx.i_tbValue);
        }
    }
}
