/*
 * Builds a label file in a new temporary folder, opens it through bPACInterface, and reads back
 * the PrintOut lines that printing writes to a log in that folder. The constructor points
 * BPACCABLE_PRINT_LOG at the folder, then writes and opens the file. Dispose deletes the folder
 * and everything in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using bPACEx4DORRAVEL;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CableLabel.Tests
{
    /// <summary>
    /// A label opened through bPACInterface on the printer SDK stand-in, with its own print log.
    /// </summary>
    public sealed class Label : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("cablelabel").FullName;
        public readonly bPACInterface Bpac = new bPACInterface();

        public Label(int objects, int cableType = 0)
        {
            // The variable is process-wide, which is why parallel test runs are turned off above.
            Environment.SetEnvironmentVariable("BPACCABLE_PRINT_LOG", Path("print.log"));
            var lines = new List<string> { "Width\t1440", "MarginLeft\t100", "MarginRight\t100", "Attribute\tbcaCableType\ti\t" + cableType };
            // With objects 2 this adds Object lines for Text0 and Text1, whose fourth fields are 0
            // and 200 and whose texts are t0 and t1.
            lines.AddRange(Enumerable.Range(0, objects).Select(i => string.Join("\t", "Object", "Text" + i, 0, i * 200, 1000, 200, "t" + i)));
            File.WriteAllLines(Path("label.lbl"), lines);
            Assert.True(Bpac.Initial());
            Assert.True(Bpac.Open(Path("label.lbl"), false));
        }

        public string Path(string name) { return System.IO.Path.Combine(Folder, name); }

        /// <summary>The texts of each PrintOut in the log, with its copy count first.</summary>
        public List<string[]> Printed()
        {
            string log = Path("print.log");
            if (!File.Exists(log)) return new List<string[]>();
            // Field 1 is the copy count and field 2 is dropped, so "PrintOut\t3\tx\tt0" becomes
            // ["3", "t0"].
            return File.ReadAllLines(log).Where(l => l.StartsWith("PrintOut\t"))
                .Select(l => l.Split('\t')).Select(f => new[] { f[1] }.Concat(f.Skip(3)).ToArray()).ToList();
        }

        public void Dispose() { Directory.Delete(Folder, true); }
    }
}
