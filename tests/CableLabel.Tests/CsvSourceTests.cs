/*
 * Checks how SourceData reads a CSV file into its table: Load writes the text to cables.csv in a
 * new temporary folder, builds the source with or without a header row and fills Datatable from
 * OpenDataBase(true), and the tests then read fields and the helper columns column_rowindex,
 * column_copy and column_mark.
 */
using System.IO;
using DataBaseInterface;
using Xunit;

namespace CableLabel.Tests
{
    public class CsvSourceTests
    {
        private static SourceData Load(string text, bool hdr)
        {
            string csv = Path.Combine(Directory.CreateTempSubdirectory("csv").FullName, "cables.csv");
            File.WriteAllText(csv, text);
            var source = new SourceData(csv, hdr);
            source.Datatable = source.OpenDataBase(true);
            return source;
        }

        [Fact]
        public void QuotedFieldsKeepCommasQuotesAndLineBreaks()
        {
            var source = Load("a,\"b,c\",\"say \"\"hi\"\"\"\n\"two\nlines\",x\n", false);
            var rows = source.Datatable.Rows;
            Assert.Equal(new object[] { "a", "b,c", "say \"hi\"" }, new[] { rows[0][0], rows[0][1], rows[0][2] });
            Assert.Equal("two\nlines", rows[1][0]);
            // A short row leaves the missing fields empty.
            Assert.Equal("", rows[1][2]);
            // The second data row gets 2, so the row index counts from one.
            Assert.Equal(2, rows[1]["column_rowindex"]);
            Assert.Equal(1, rows[1]["column_copy"]);
            Assert.Equal("cables", source.TransferName);
        }

        [Fact]
        public void HeaderRowNamesTheColumns()
        {
            var source = Load("Port,,Port,Port\n1,2,3,4\n5,6,7,8,9\n", true);
            // An empty header becomes F plus its position, repeated names get 1 and 2 appended,
            // and a fifth field found only in a later row becomes F5.
            Assert.Equal(new[] { "Port", "F2", "Port1", "Port2", "F5" }, source.ColumnList);
            Assert.Equal(2, source.Datatable.Rows.Count);
            Assert.Equal("9", source.Datatable.Rows[1]["F5"]);
            source.Datatable.Rows[1]["column_mark"] = true;
            // Only the second row, Rows[1], is marked, and the result is 1.
            Assert.Equal(new[] { 1 }, source.GetSelectIndexs());
        }
    }
}
