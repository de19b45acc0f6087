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

        public static MessageBoxResult QuestionMsg(string msg)
        {
            return Show(msg, ConfigInfoMgr.QuestionMsg.Title, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
        }

        public static MessageBoxResult QuestionMsg2(string msg)
        {
            return Show(msg, ConfigInfoMgr.QuestionMsg.Title, MessageBoxButton.OKCancel, MessageBoxImage.Question);
        }

        public static void NoticeMsg(string msg)
        {
            Show(msg, ConfigInfoMgr.NoticeMsg.Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
