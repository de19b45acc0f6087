using System.Windows;

namespace JalneLor
{
    /// <summary>
    /// Shows the program's messages in the MessageShow window, owned by wndOwner; ms is the one
    /// open now.
    /// </summary>
    public static class Message
    {
        public static MessageShow ms;
        public static Window wndOwner;

        private static MessageBoxResult Show(string msg, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            ms = new MessageShow(msg, caption, button, image, wndOwner);
            return ms.ShowDialog();
        }

        public static void ErrMsg(string msg)
        {
            Show(msg, ConfigInfoMgr.UIString.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// A question closed by its title-bar X or Alt+F4 (no button chosen) is a cancel, as Esc is.
        /// </summary>
        private static MessageBoxResult Question(string msg, MessageBoxButton button)
        {
            MessageBoxResult result = Show(msg, ConfigInfoMgr.QuestionMsg.Title, button, MessageBoxImage.Question);
            return result == MessageBoxResult.None ? MessageBoxResult.Cancel : result;
        }

        public static MessageBoxResult QuestionMsg(string msg)
        {
            return Question(msg, MessageBoxButton.YesNoCancel);
        }

        public static MessageBoxResult QuestionMsg2(string msg)
        {
            return Question(msg, MessageBoxButton.OKCancel);
        }

        public static void NoticeMsg(string msg)
        {
            Show(msg, ConfigInfoMgr.NoticeMsg.Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
