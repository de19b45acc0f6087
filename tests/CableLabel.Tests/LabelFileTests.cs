/*
 * Checks that bPACInterface keeps label settings and texts through SaveAs and a fresh Open. It
 * also checks that the die-cut flag cable type hides an object, that long texts are cut, and how
 * media names, ids and printers relate. Each test works on its own Label and removes it through
 * using.
 */
using System.Linq;
using bPACEx4DORRAVEL;
using Xunit;

namespace CableLabel.Tests
{
    public class LabelFileTests
    {
        [Fact]
        public void SavedLabelOpensWithItsTextsAndSettings()
        {
            using (var label = new Label(2))
            {
                Assert.True(label.Bpac.SetCableType(CableTypeEx.PatchPanel));
                Assert.True(label.Bpac.SetBlockSize(4));
                Assert.True(label.Bpac.SetMultipliers(new[] { 1, 2, 1, 2 }));
                Assert.True(label.Bpac.SetFontFamily("Helsinki"));
                Assert.True(label.Bpac.SetLabelLength(3000));
                label.Bpac.SetTextObjectContentByIndex(1, "line1\nline2\tend");
                Assert.True(label.Bpac.SaveAs(label.Path("saved.lbl"), true));

                // A second instance opened from the saved file, so the values below come from the
                // file and not from the first instance.
                var again = new bPACInterface();
                Assert.True(again.Initial());
                Assert.True(again.Open(label.Path("saved.lbl"), false));
                Assert.Equal(CableTypeEx.PatchPanel, again.GetCableType());
                Assert.Equal(4, again.GetBlockSize());
                Assert.Equal(new[] { 1, 2, 1, 2 }, again.GetMultipliers());
                Assert.Equal("Helsinki", again.GetFontFamily());
                Assert.Equal(3000, again.GetLabelLength());
                Assert.Equal("line1\nline2\tend", again.GetTextObjectContentByIndex(1));
                // A failed Open returns false and keeps the label that is already open, so its
                // cable type still reads PatchPanel.
                Assert.False(again.Open(label.Path("missing.lbl"), false));
                Assert.Equal(CableTypeEx.PatchPanel, again.GetCableType());
            }
        }

        [Fact]
        public void DieCutFlagHidesTheSecondDocumentObject()
        {
            // Attribute value 8 in the file reads back as DiecutFlag.
            using (var label = new Label(3, 8))
            {
                Assert.Equal(CableTypeEx.DiecutFlag, label.Bpac.GetCableType());
                // Text1 is left out, so from here on index 1 addresses Text2, as the list check
                // below shows.
                Assert.Equal(new[] { "Text0", "Text2" }, label.Bpac.GetObjectList().Select(o => o.Name));
                label.Bpac.SetTextObjectContentByIndex(1, "B");
                Assert.Equal("B", label.Bpac.GetTextObjectContentByIndex(1));
                Assert.Equal("B", label.Bpac.GetObjectList()[1].Text);
            }
        }

        [Fact]
        public void TextIsCutToTenLinesAnd256Characters()
        {
            using (var label = new Label(1))
            {
                // Twelve lines, 0 to 11, keep only 0 to 9; below, 300 characters keep 256.
                label.Bpac.SetTextObjectContentByIndex(0, string.Join("\n", Enumerable.Range(0, 12)));
                Assert.Equal(string.Join("\n", Enumerable.Range(0, 10)), label.Bpac.GetTextObjectContentByIndex(0));
                label.Bpac.SetTextObjectContentByIndex(0, new string('x', 300));
                Assert.Equal(256, label.Bpac.GetTextObjectContentByIndex(0).Length);
            }
        }

        [Fact]
        public void MediaNamesAreMatchedToIdsByPosition()
        {
            using (var label = new Label(1, 3))
            {
                // Selecting a known name sets the current id to 513 and maps to the inch name
                // checked below.
                Assert.True(label.Bpac.SetCurrentMediaName("HS 11.2mm"));
                Assert.Equal(513, label.Bpac.GetCurrentMediaId());
                Assert.Equal("HS 0.44\"", label.Bpac.GetMediaName4InchByMM("HS 11.2mm"));
                Assert.Equal(new[] { "HS 11.2mm" }, label.Bpac.GetPrinterSupportedMediaNames());
                Assert.False(label.Bpac.SetCurrentMediaName("99mm"));
                // Cable type 3 from the file accepts HeatShrinkTube and rejects General.
                Assert.True(label.Bpac.CheckCableType(CableTypeEx.HeatShrinkTube));
                Assert.False(label.Bpac.CheckCableType(CableTypeEx.General));
                // A printer without that media still reports the label's own, so CheckMedia can replace it.
                Assert.True(label.Bpac.SetPrinter("Label Printer P2"));
                Assert.Equal("HS 11.2mm", label.Bpac.GetCurrentMediaName());
                // The current media name survives the printer change even though the new printer's
                // list lacks it.
                Assert.DoesNotContain("HS 11.2mm", label.Bpac.GetSupportedMediaNames());
            }
        }
    }
}
