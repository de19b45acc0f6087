/*
 * Adds a PerformClick extension that raises a Button's click through its UI Automation invoke
 * pattern, as if the user had pressed it.
 */
using System.Windows.Controls;

using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
using System.Windows.Automation.Provider;

namespace JalneLor
{ 
    public static class AutoClickButton
    {
        // Perform a click on the button.
        public static void PerformClick(this Button button)
        {
            ButtonAutomationPeer peer = new ButtonAutomationPeer(button);
            IInvokeProvider invokeProv = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
            invokeProv.Invoke();
        }
    }
}
