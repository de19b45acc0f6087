/*
 * Checks the shipped configuration that ConfigInfoMgr loads against the enums and against the
 * program's own files, found by climbing from the test output to the JalneLor folder.
 * ConfigInfoMgr holds static state, so the tests that use it call Initial first, and the test that
 * calls Destroy leaves it cleared until the next Initial. The template is opened through
 * bPACInterface, and its values are held to the configured lists and limits.
 */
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
        /// <summary>
        /// Five levels up from the test binaries, then JalneLor; the Resources, src, Template and
        /// ConfigInfo folders below are read from here.
        /// </summary>
        private static readonly string Program = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "JalneLor");

        private static void AllTextsPresent(object entry)
        {
            // Only public string fields are checked; the failure message names the type and the
            // field.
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
            // There is one entry per cable type except InvalidCableType, looked up by the enum's
            // number, so each valid value must be a list index.
            Assert.Equal(Enum.GetValues<CableTypeEx>().Length - 1, info.CableType.CableTypeInfo.Count);
            foreach (CableTypeEx type in Enum.GetValues<CableTypeEx>().Where(t => t != CableTypeEx.InvalidCableType))
            {
                Assert.Equal(type.ToString(), info.CableType.CableTypeInfo[(int)type].Name);
                Assert.True(File.Exists(Path.Combine(Program, "Resources", "illust", "LabelType_" + info.CableType.CableTypeInfo[(int)type].Name + ".png")));
                // The attribute control of each cable type is the class that CtrlType + "Ctrl" names.
                string ctrlClass = "class " + ConfigInfoMgr.CustomizeWnd.AttibuteCtrl[(int)type].CtrlType + "Ctrl ";
                // The trailing space in the search text keeps a longer class name that starts the
                // same way from matching.
                Assert.Contains(Directory.GetFiles(Path.Combine(Program, "src"), "*.cs"), f => File.ReadAllText(f).Contains(ctrlClass));
            }
            Assert.Equal(Enum.GetValues<WrapUOM>().Length - 1, info.MeasureUnit.Count);
            Assert.All(ConfigInfoMgr.ConfigInfoData.SerialNumberColor, c => Assert.Matches("^[0-9A-F]{6}$", c));
            // Each file-type filter has exactly one '|', splitting it into two parts.
            Assert.All(info.OpenFileTypeDB.Concat(info.OpenFileType).Concat(info.SaveFileType), t => Assert.Equal(2, t.Split('|').Length));
            foreach (string format in new[] { ConfigInfoMgr.ErrorMsg.Print_InvalidCopyNumber, ConfigInfoMgr.ErrorMsg.Print_InvalidRangeNumber, ConfigInfoMgr.ErrorMsg.Print_PageLimitExceeded, ConfigInfoMgr.UIString.PrintWnd_RangeRecords })
            {
                Assert.Contains("{0}", format);
            }

            // The template that the start opens is a valid label with the objects a die-cut flag needs.
            var bpac = OpenTemplate();
            Assert.True(bpac.SetCableType(CableTypeEx.DiecutFlag));
            Assert.True(bpac.SetFlagLayout((int)FlagLayout.ABHorizontal));
            Assert.Equal(2, bpac.GetObjectList().Count);
        }

        private static bPACInterface OpenTemplate()
        {
            var bpac = new bPACInterface();
            Assert.True(bpac.Initial());
            // The configured path may use backslashes; only its file name is kept and looked up in
            // the program's Template folder.
            Assert.True(bpac.Open(Path.Combine(Program, "Template", Path.GetFileName(ConfigInfoMgr.ConfigInfo.TemplateFile.Replace('\\', '/'))), true));
            return bpac;
        }

        [Fact]
        public void TemplateGivesEachSettingsControlAValueItsListsAndLimitsAccept()
        {
            Assert.True(ConfigInfoMgr.Initial());
            var info = ConfigInfoMgr.ConfigInfo;
            var bpac = OpenTemplate();
            Assert.True(bpac.SetCableType(CableTypeEx.PunchDownBlock));
            // LabelSettings4PunchDownBlockCtrl shows block type 0 at index 0 and type n at n - 1.
            int blockType = bpac.GetBlockType();
            // Block type 0 maps to index 0 and type 3 to index 2, which must lie inside
            // Modulartype.
            Assert.InRange(blockType == 0 ? 0 : blockType - 1, 0, info.Modulartype.Count - 1);
            Assert.InRange(bpac.GetSequenceType(), 0, info.Ordertype.Count - 1);
            Assert.InRange(bpac.GetStartValue(), 1, 99999);
            Assert.InRange((int)bpac.GetWrapUOM(), 0, info.MeasureUnit.Count - 1);
            Assert.InRange(bpac.GetWrapAWG(), 0, info.AWGData.Count - 1);
            Assert.InRange(bpac.GetSeparator(), 0, info.Delimiter.Count - 1);
            // The stored size is ten times the listed one, so 120 must match a listed 12.
            Assert.Contains(bpac.GetFontSize() / 10, info.FontSize);
            Assert.Equal(TextOrientation.Horizontal, bpac.GetOrientation());
            Assert.False(string.IsNullOrEmpty(bpac.GetFontFamily()));
            Assert.All(new[] { bpac.GetWrapDia(), bpac.GetWrapCir(), bpac.GetFlagDia(), bpac.GetFlagLength(), bpac.GetBlockLength(), bpac.GetModuleLength() }, v => Assert.True(v > 0));

            // The preview band is 120 pixels high; the bitmap keeps the label's proportions.
            string folder = Directory.CreateTempSubdirectory("preview").FullName, bmp = Path.Combine(folder, "preview.bmp");
            Assert.True(bpac.ExportDocument2Bmp(bmp, 120));
            using (var reader = new BinaryReader(File.OpenRead(bmp)))
            {
                // A BMP stores its width and height as 32-bit little-endian numbers from byte 18.
                reader.BaseStream.Position = 18;
                int width = reader.ReadInt32(), height = reader.ReadInt32();
                // The height may round down by up to two pixels. The width range scales the
                // preview length by the same 118 to 120 over the label width.
                Assert.InRange(height, 118, 120);
                Assert.InRange(width, bpac.GetPreviewLength() * 118 / bpac.GetLabelWidth(), bpac.GetPreviewLength() * 120 / bpac.GetLabelWidth());
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void UnknownLanguageFallsBackToTheFilesLanguage()
        {
            Assert.True(ConfigInfoMgr.Initial());
            // An unknown language is still accepted and reports the language the files use.
            Assert.True(ConfigInfoMgr.SetLocalLanguage("xx-XX"));
            Assert.Equal(ConfigInfoMgr.ConfigInfoData.CurrentLanguage, ConfigInfoMgr.GetLocalLanguage());
            // Destroy clears the loaded texts, so UIString reads null until Initial runs again.
            ConfigInfoMgr.Destroy();
            Assert.Null(ConfigInfoMgr.UIString);
        }

        [Fact]
        public void RegistryGroupsCoverEveryKeyTheProgramUses()
        {
            string regInfo = File.ReadAllText(Path.Combine(Program, "ConfigInfo", "RegInfo.xml"));
            string sources = string.Concat(Directory.GetFiles(Path.Combine(Program, "src"), "*.cs").Select(File.ReadAllText));
            // Each GetValue or SetValue call, with or without a type argument, whose first two
            // arguments are string literals yields a group and a key name.
            foreach (Match use in Regex.Matches(sources, "(?:GetValue|SetValue)(?:<\\w+>)?\\(\"(\\w+)\", ?\"(\\w+)\""))
            {
                // The key must sit inside that group's own KeyNameList, because the pattern cannot
                // cross the closing tag into a later group.
                Assert.Matches("<KeyGroup Name=\"" + use.Groups[1].Value + "\"[^>]*>\\s*<KeyNameList>(?:(?!</KeyNameList>)[\\s\\S])*<string>" + use.Groups[2].Value + "</string>", regInfo);
            }
            // The expected text has a bare \n and six spaces, so the file must use LF line endings
            // and that indentation.
            Assert.Contains("<KeyGroup Name=\"Printer\" KeyPath=\"Printer\">\n      <KeyNameList />", regInfo);
        }
    }
}
