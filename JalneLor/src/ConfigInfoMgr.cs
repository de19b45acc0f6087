/*
 * Reads six XML settings files from the ConfigInfo folder beside the program and keeps the entries
 * of one language in public static fields for the rest of the program to read. Initial must run
 * first: it loads the files in turn, then calls SetLocalLanguage. SetLocalLanguage fills
 * ConfigInfo, UIString, ErrorMsg, QuestionMsg and NoticeMsg from the loaded lists. The language
 * getters build a CultureInfo from ConfigInfo.Language, so they need a successful selection.
 * Destroy drops every loaded object, and Initial has to run again before anything is read.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace JalneLor
{
    /// <summary>
    /// Loads the settings files of the ConfigInfo folder beside the program, and hands out the
    /// entries of the current language.
    /// </summary>
    public static class ConfigInfoMgr
    {
        public static ConfigInfoData ConfigInfoData;
        public static ConfigInfo ConfigInfo;
        public static UIString UIString;
        public static ErrorMsg ErrorMsg;
        public static QuestionMsg QuestionMsg;
        public static NoticeMsg NoticeMsg;
        public static CustomizeWnd CustomizeWnd;

        private static UIStringData uiStringData;
        private static ErrorMsgMgr errorMsgMgr;
        private static QuestionMsgMgr questionMsgMgr;
        private static NoticeMsgMgr noticeMsgMgr;

        /// <summary>
        /// Computed once, when the class is first used, so the files are looked up beside the
        /// program and not in the working directory.
        /// </summary>
        private static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "ConfigInfo");

        public static bool Initial()
        {
            // The reads short-circuit: the first file that reports failure ends Initial with
            // false, and the files after it are not read.
            if (!XMLReader.GetConfigData(Path.Combine(Folder, "ConfigInfo.xml"), ref ConfigInfoData)
                || !XMLReader.GetConfigData(Path.Combine(Folder, "UIString.xml"), ref uiStringData)
                || !XMLReader.GetConfigData(Path.Combine(Folder, "Dialog.xml"), ref CustomizeWnd)
                || !XMLReader.GetConfigData(Path.Combine(Folder, "ErrorMsg.xml"), ref errorMsgMgr)
                || !XMLReader.GetConfigData(Path.Combine(Folder, "QuestionMsg.xml"), ref questionMsgMgr)
                || !XMLReader.GetConfigData(Path.Combine(Folder, "NoticeMsg.xml"), ref noticeMsgMgr))
            {
                return false;
            }
            return SetLocalLanguage(ConfigInfoData.CurrentLanguage);
        }

        /// <summary>
        /// Picks the entries of a language; one that the files don't hold falls back to the
        /// files' current language.
        /// </summary>
        public static bool SetLocalLanguage(string language)
        {
            // Only ConfigInfoList is checked for the name, so a language it holds but another list
            // lacks still passes here and makes the method return false.
            if (!ConfigInfoData.ConfigInfoList.Any(c => c.Language == language))
            {
                language = ConfigInfoData.CurrentLanguage;
            }
            // If the fallback language is missing too, every lookup finds nothing and the method
            // returns false.
            ConfigInfo = ConfigInfoData.ConfigInfoList.FirstOrDefault(c => c.Language == language);
            UIString = uiStringData.UIStringList.FirstOrDefault(c => c.Language == language);
            ErrorMsg = errorMsgMgr.ErrorMsg.FirstOrDefault(c => c.Language == language);
            QuestionMsg = questionMsgMgr.QuestionMsg.FirstOrDefault(c => c.Language == language);
            NoticeMsg = noticeMsgMgr.NoticeMsg.FirstOrDefault(c => c.Language == language);
            // The five fields are replaced even when this returns false, so a failed switch can
            // leave some of them null.
            return ConfigInfo != null && UIString != null && ErrorMsg != null && QuestionMsg != null && NoticeMsg != null;
        }

        public static string GetLocalLanguage()
        {
            return ConfigInfo.Language;
        }

        public static CultureInfo CurrentCulture
        {
            // A new CultureInfo is made on each read, and a language name the platform doesn't
            // know throws CultureNotFoundException here.
            get { return new CultureInfo(GetLocalLanguage()); }
        }

        public static int GetLocalLanguageID()
        {
            return CurrentCulture.LCID;
        }

        public static bool isRTLLanguage()
        {
            return CurrentCulture.TextInfo.IsRightToLeft;
        }

        public static void Destroy()
        {
            ConfigInfoData = null;
            ConfigInfo = null;
            UIString = null;
            ErrorMsg = null;
            QuestionMsg = null;
            NoticeMsg = null;
            CustomizeWnd = null;
            uiStringData = null;
            errorMsgMgr = null;
            questionMsgMgr = null;
            noticeMsgMgr = null;
        }
    }
}
