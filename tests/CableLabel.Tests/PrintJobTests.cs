/*
 * Runs each print job class against a Label and checks the PrintOut lines it logs: the copy count
 * first, then the texts of the objects. Every Print takes a limit. A refused job throws an
 * exception, whose Max the tests check, and logs nothing. DatabasePrint gets its records from a
 * CSV loaded into SourceData, and PrintRecords gives it a callback that moves the label to each
 * row.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using bPACEx4DORRAVEL;
using DataBaseInterface;
using Xunit;

namespace CableLabel.Tests
{
    public class PrintJobTests
    {
        [Fact]
        public void GeneralPrintSendsTheLabelWithItsCopies()
        {
            using (var label = new Label(2))
            {
                // Copy 3 gives one PrintOut with count 3, followed by t0 and t1.
                new GeneralPrint(label.Bpac, new PrintUserSetting { Copy = 3 }).Print(999);
                Assert.Equal(new[] { new[] { "3", "t0", "t1" } }, label.Printed());
                // bpoDefault reaches the printer as cut at end.
                Assert.Contains("StartPrint\tbpoCutAtEnd\tbdsNormal\t1\t0", File.ReadAllText(label.Path("print.log")));
            }
        }

        [Theory]
        [InlineData(0)]
        [InlineData(11)]
        public void GeneralPrintRefusesACopyCountOutsideThePrinterLimit(int copy)
        {
            using (var label = new Label(1))
            {
                // 0 is below and 11 is above the limit of 10, which the exception returns as Max.
                var ex = Assert.Throws<CopyException>(() => new GeneralPrint(label.Bpac, new PrintUserSetting { Copy = copy }).Print(10));
                Assert.Equal(10, ex.Max);
                Assert.Empty(label.Printed());
            }
        }

        /// <summary>
        /// Row i holds No i + 1 and the texts a&lt;i&gt; and b&lt;i&gt;; only A and B reach the
        /// printed objects.
        /// </summary>
        private static DataTable SerialTable(int rows)
        {
            var table = new DataTable();
            foreach (var name in new[] { "No", "A", "B" }) table.Columns.Add(name);
            for (int i = 0; i < rows; i++) table.Rows.Add(i + 1, "a" + i, "b" + i);
            return table;
        }

        [Fact]
        public void SerialNumberPrintWrapsRowsFromTheStartRow()
        {
            using (var label = new Label(2))
            {
                var setting = new PrintUserSetting { Copy = 2, SerialNumberCount = 4 };
                // With start row 2 of three rows, four serial labels read rows 2, 0, 1 and 2,
                // wrapping after the last row, and each prints twice.
                new SerialNumberPrint(label.Bpac, setting, SerialTable(3), 3, 2).Print(999);
                var printed = label.Printed();
                Assert.Equal(new[] { "a2", "a0", "a1", "a2" }, printed.Select(p => p[1]));
                Assert.Equal(new[] { "b2", "b0", "b1", "b2" }, printed.Select(p => p[2]));
                Assert.All(printed, p => Assert.Equal("2", p[0]));
            }
        }

        [Fact]
        public void SerialNumberPrintRefusesCountsPastTheLimits()
        {
            using (var label = new Label(2))
            {
                // Serial counts 0 and 11 are refused; below, 3 copies of 4 labels make 12 pages,
                // over the limit of 10.
                Assert.Throws<SerialNumberCountException>(() => new SerialNumberPrint(label.Bpac, new PrintUserSetting { SerialNumberCount = 0 }, SerialTable(3), 3, 0).Print(10));
                Assert.Throws<SerialNumberCountException>(() => new SerialNumberPrint(label.Bpac, new PrintUserSetting { SerialNumberCount = 11 }, SerialTable(3), 3, 0).Print(10));
                Assert.Throws<PageLimitException>(() => new SerialNumberPrint(label.Bpac, new PrintUserSetting { Copy = 3, SerialNumberCount = 4 }, SerialTable(3), 3, 0).Print(10));
                Assert.Empty(label.Printed());
            }
        }

        /// <summary>A CSV with a header and eight records, loaded as DataBaseWnd loads it.</summary>
        private static SourceData Records(Label label)
        {
            string csv = label.Path("data.csv");
            // Eight records, n1,p1 to n8,p8, follow the Name,Port header.
            File.WriteAllLines(csv, new[] { "Name,Port" }.Concat(Enumerable.Range(1, 8).Select(i => "n" + i + ",p" + i)));
            var source = new SourceData(csv, true);
            // The loaded table names its columns F1 and F2, as the callback reads them. It also
            // carries column_copy and column_mark, which the tests set per row.
            source.Datatable = source.OpenDataBase(true);
            source.CurRow = 0;
            return source;
        }

        /// <summary>Prints as MainWindow.print does, moving the label to each record.</summary>
        private static List<string[]> PrintRecords(Label label, SourceData source, PrintUserSetting setting, bool isMain = false)
        {
            // The callback puts the row's two values into objects 0 and 1 and moves CurRow, so
            // each printed label shows its own record.
            new DatabasePrint(label.Bpac, setting, source, row =>
            {
                label.Bpac.SetTextObjectContentByIndex(0, source.Datatable.Rows[row]["F1"].ToString());
                label.Bpac.SetTextObjectContentByIndex(1, source.Datatable.Rows[row]["F2"].ToString());
                source.CurRow = row;
            }, 1, isMain).Print(999);
            return label.Printed();
        }

        [Fact]
        public void DatabasePrintPrintsEveryRecordWithItsOwnCopies()
        {
            using (var label = new Label(2))
            {
                var source = Records(label);
                // Row 1 gets 3 copies and row 4 gets 0, so n5 is left out and 7 PrintOuts remain;
                // rows left unset print once.
                source.Datatable.Rows[1]["column_copy"] = 3;
                source.Datatable.Rows[4]["column_copy"] = 0;
                var printed = PrintRecords(label, source, new PrintUserSetting { Printwhatdata = PrintWhatData.All });
                // The first PrintOut's texts are not checked; the rest run from n2 to n8 without
                // n5.
                Assert.Equal(new[] { "n2", "n3", "n4", "n6", "n7", "n8" }, printed.Skip(1).Select(p => p[1]));
                Assert.Equal(new[] { "1", "3", "1", "1", "1", "1", "1" }, printed.Select(p => p[0]));
            }
        }

        [Fact]
        public void DatabasePrintFromTheMainWindowPrintsMarkedRecordsElseTheCurrentOne()
        {
            using (var label = new Label(2))
            {
                var source = Records(label);
                source.CurRow = 3;
                // The label already shows the current record, CurRow 3, which is n4.
                label.Bpac.SetTextObjectContentByIndex(0, "n4");
                var setting = new PrintUserSetting { Printwhatdata = PrintWhatData.All };
                // With no marked rows, the main window prints only the current record and switches
                // the setting from All to Current.
                Assert.Equal(new[] { "n4" }, PrintRecords(label, source, setting, true).Select(p => p[1]));
                Assert.Equal(PrintWhatData.Current, setting.Printwhatdata);

                // Removing the log leaves only the next job's output to compare.
                File.Delete(label.Path("print.log"));
                source.Datatable.Rows[1]["column_mark"] = true;
                source.Datatable.Rows[5]["column_mark"] = true;
                // Marked rows 1 and 5 print as n2 and n6, even though the setting now says
                // Current.
                Assert.Equal(new[] { "n2", "n6" }, PrintRecords(label, source, setting, true).Select(p => p[1]));
            }
        }

        [Fact]
        public void DatabasePrintTakesACustomRangeEveryNthRecord()
        {
            using (var label = new Label(2))
            {
                var source = Records(label);
                // The database window's copy count, set on every record.
                foreach (System.Data.DataRow row in source.Datatable.Rows) row["column_copy"] = 3;
                // Records 2 to 7, taking every second one, give n2, n4 and n6, each with its 3
                // copies.
                var setting = new PrintUserSetting { Printwhatdata = PrintWhatData.Range, PrintRangeFrom = 2, PrintRangeTo = 7, PrintRangeEvery = 2 };
                var printed = PrintRecords(label, source, setting);
                Assert.Equal(new[] { "n2", "n4", "n6" }, printed.Select(p => p[1]));
                Assert.All(printed, p => Assert.Equal("3", p[0]));
                Assert.Equal(new[] { "p2", "p4", "p6" }, printed.Select(p => p[2]));
                // After printing, the range start has been reset to 0.
                Assert.Equal(0, setting.PrintRangeFrom);
            }
        }

        [Fact]
        public void DatabasePrintRefusesBadRangesAndPageCounts()
        {
            using (var label = new Label(2))
            {
                var source = Records(label);
                // From 5 to 2 is reversed and reports Max 0.
                var reversed = Assert.Throws<RangeException>(() => PrintRecords(label, source, new PrintUserSetting { Printwhatdata = PrintWhatData.Range, PrintRangeFrom = 5, PrintRangeTo = 2, PrintRangeEvery = 1 }));
                Assert.Equal(0, reversed.Max);
                // 9 is past the eight records, so Max reports 8.
                var outside = Assert.Throws<RangeException>(() => PrintRecords(label, source, new PrintUserSetting { Printwhatdata = PrintWhatData.Range, PrintRangeFrom = 1, PrintRangeTo = 9, PrintRangeEvery = 1 }));
                Assert.Equal(8, outside.Max);
                // 1000 copies of one record pass the limit of 999.
                source.Datatable.Rows[0]["column_copy"] = 1000;
                Assert.Throws<PageLimitException>(() => PrintRecords(label, source, new PrintUserSetting { Printwhatdata = PrintWhatData.All }));
                Assert.Empty(label.Printed());
            }
        }

        [Fact]
        public void DatabaseRangePrintFillsTheObjectsInOrderPaddedToWholeLabels()
        {
            using (var label = new Label(3))
            {
                var values = new List<string> { "a", "b", "c", "d" };
                // Four values over three objects fill two labels, the second padded with empty
                // texts, and each label prints twice.
                new DatabaseRangePrint(label.Bpac, new PrintUserSetting { Copy = 2 }, values).Print(999);
                Assert.Equal(new[] { new[] { "2", "a", "b", "c" }, new[] { "2", "d", "", "" } }, label.Printed());
                Assert.Equal("a", label.Bpac.GetTextObjectContentByIndex(0));
                // Two labels at 2 copies make 4 pages, past a limit of 3.
                Assert.Throws<PageLimitException>(() => new DatabaseRangePrint(label.Bpac, new PrintUserSetting { Copy = 2 }, values).Print(3));
            }
        }
    }
}
