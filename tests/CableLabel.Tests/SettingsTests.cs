using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using bPACEx4DORRAVEL;
using JalneLor;
using Xunit;

namespace CableLabel.Tests
{
    public class SettingsTests
    {
        private static readonly string Program = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "002_JalneLor");

        private static void AllTextsPresent(object entry)
        {
            foreach (var field in entry.GetType().GetFields().Where(f => f.FieldType == typeof(string)))
            {
                Assert.False(string.IsNullOrEmpty((string)field.GetValue(entry)), entry.GetType().Name + "." + field.Name);
            }
        }

        [Fact]
        public void ShippedSettingsHoldWhatTheStartReads()
        {
            Assert.True(ConfigInfoMgr.Initial());
            Assert.Equal("en-US", ConfigInfoMgr.GetLocalLanguage());
            Assert.False(ConfigInfoMgr.isRTLLanguage());
            AllTextsPresent(ConfigInfoMgr.UIString);
            AllTextsPresent(ConfigInfoMgr.ErrorMsg);
            AllTextsPresent(ConfigInfoMgr.QuestionMsg);
            AllTextsPresent(ConfigInfoMgr.NoticeMsg);
            AllTextsPresent(ConfigInfoMgr.ConfigInfo);

            var info = ConfigInfoMgr.ConfigInfo;
            Assert.Equal(Enum.GetValues<CableTypeEx>().Length - 1, info.CableType.CableTypeInfo.Count);
            foreach (CableTypeEx type in Enum.GetValues<CableTypeEx>().Where(t => t != CableTypeEx.InvalidCableType))
            {
                Assert.Equal(type.ToString(), info.CableType.CableTypeInfo[(int)type].Name);
                Assert.True(File.Exists(Path.Combine(Program, "Resources", "illust", "LabelType_" + info.CableType.CableTypeInfo[(int)type].Name + ".png")));
                // The attribute control of each cable type is the class that CtrlType + "Ctrl" names.
                string ctrlClass = "class " + ConfigInfoMgr.CustomizeWnd.AttibuteCtrl[(int)type].CtrlType + "Ctrl ";
                Assert.Contains(Directory.GetFiles(Path.Combine(Program, "src"), "*.cs"), f => File.ReadAllText(f).Contains(ctrlClass));
            }
            Assert.Equal(Enum.GetValues<WrapUOM>().Length - 1, info.MeasureUnit.Count);
            Assert.All(ConfigInfoMgr.ConfigInfoData.SerialNumberColor, c => Assert.Matches("^[0-9A-F]{6}$", c));
            Assert.All(info.OpenFileTypeDB.Concat(info.OpenFileType).Concat(info.SaveFileType), t => Assert.Equal(2, t.Split('|').Length));
            foreach (string format in new[] { ConfigInfoMgr.ErrorMsg.Print_InvalidCopyNumber, ConfigInfoMgr.ErrorMsg.Print_InvalidRangeNumber, ConfigInfoMgr.ErrorMsg.Print_PageLimitExceeded, ConfigInfoMgr.UIString.PrintWnd_RangeRecords })
            {
                Assert.Contains("{0}", format);
            }

            // The template that the start opens is a valid label with the objects a die-cut flag needs.
            var bpac = new bPACInterface();
            Assert.True(bpac.Initial());
            Assert.True(bpac.Open(Path.Combine(Program, "Template", Path.GetFileName(info.TemplateFile.Replace('\\', '/'))), true));
            Assert.True(bpac.SetCableType(CableTypeEx.DiecutFlag));
            Assert.True(bpac.SetFlagLayout((int)FlagLayout.ABHorizontal));
            Assert.Equal(2, bpac.GetObjectList().Count);
        }

        [Fact]
        public void UnknownLanguageFallsBackToTheFilesLanguage()
        {
            Assert.True(ConfigInfoMgr.Initial());
            Assert.True(ConfigInfoMgr.SetLocalLanguage("xx-XX"));
            Assert.Equal(ConfigInfoMgr.ConfigInfoData.CurrentLanguage, ConfigInfoMgr.GetLocalLanguage());
            ConfigInfoMgr.Destroy();
            Assert.Null(ConfigInfoMgr.UIString);
        }

        [Fact]
        public void RegistryGroupsCoverEveryKeyTheProgramUses()
        {
            string regInfo = File.ReadAllText(Path.Combine(Program, "ConfigInfo", "RegInfo.xml"));
            string sources = string.Concat(Directory.GetFiles(Path.Combine(Program, "src"), "*.cs").Select(File.ReadAllText));
            foreach (Match use in Regex.Matches(sources, "(?:GetValue|SetValue)(?:<\\w+>)?\\(\"(\\w+)\", ?\"(\\w+)\""))
            {
                Assert.Matches("<KeyGroup Name=\"" + use.Groups[1].Value + "\"[^>]*>\\s*<KeyNameList>(?:(?!</KeyNameList>)[\\s\\S])*<string>" + use.Groups[2].Value + "</string>", regInfo);
            }
            Assert.Contains("<KeyGroup Name=\"Printer\" KeyPath=\"Printer\">\n      <KeyNameList />", regInfo);
        }
    }
}
