// Stand-in for the label printer SDK's interop assembly (namespace bpaccable). The real SDK is a
// renderer and a device driver and is not rebuilt here: this keeps the state the library reads
// back (cable attributes, text objects, the current printer), stores labels in its own plain text
// format, reads its printers from printers.xml beside it, and appends what it prints to a log file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace bpaccable
{
    public enum CableType { bctGeneral, bctFacePlate, bctCableWrap, bctHeatShrink, bctCableFlag, bctPatchPanel, bctPunchDown, bctPVCTube, bctDieCutFlag }

    public enum CableAttribute
    {
        bcaCableType, bcaTextOrientation, bcaTextAutoLength, bcaObjectWidth, bcaPrinter, bcaMediaName, bcaMediaId,
        bcaBlockSize, bcaBlockLength, bcaBlockType, bcaSequenceType, bcaStartValue, bcaFontName, bcaFontSize,
        bcaUsePrinterFont, bcaFontBold, bcaFontItalics, bcaFontUnderline, bcaFontUnderline69, bcaWrapUOM, bcaWrapRepeat,
        bcaWrapAWG, bcaWrapDia, bcaWrapCir, bcaFlagLayout, bcaFlagDia, bcaFlagLength, bcaMultipliers, bcaReverse, bcaSeparator
    }

    public enum ExportType { bexOpened, bexBmp, bexPAF }

    [Flags]
    public enum PrintOptionConstants { bpoDefault = 0, bpoAutoCut = 1, bpoHalfCut = 2, bpoChainPrint = 4, bpoSpecialTape = 8, bpoMirroring = 16, bpoCutMark = 32, bpoQuality = 64, bpoCutAtEnd = 128 }

    public enum DataSource { bdsNormal, bdsDatabase, bdsSerialize }

    public interface IObject
    {
        int X { get; }
        int Y { get; }
        int Width { get; }
        int Height { get; }
    }

    public class Object : IObject
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class Objects : IEnumerable
    {
        internal readonly List<Object> items = new List<Object>();
        public Object this[int index] { get { return items[index]; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Printer
    {
        private static XElement settings;
        private readonly XElement entry;

        public Printer() : this(null) { }

        internal Printer(string name)
        {
            entry = name == null ? Installed().FirstOrDefault() : Installed().FirstOrDefault(p => (string)p.Attribute("Name") == name);
            if (entry == null) throw new ArgumentException("Printer not installed: " + name);
        }

        internal static XElement Settings
        {
            get { return settings ?? (settings = XElement.Load(Path.Combine(AppContext.BaseDirectory, "printers.xml"))); }
        }

        internal static IEnumerable<XElement> Installed() { return Settings.Elements("Printer"); }

        internal string Name { get { return (string)entry.Attribute("Name"); } }
        public string PortName { get { return (string)entry.Attribute("Port"); } }
        internal IEnumerable<XElement> Media { get { return entry.Elements("Media"); } }
        internal XElement LoadedMedia { get { return Media.ElementAtOrDefault((int)entry.Attribute("LoadedMedia")); } }

        public object[] GetInstalledPtPrinters() { return Installed().Select(p => (object)(string)p.Attribute("Name")).ToArray(); }
        public int GetPrinterID() { return (int)entry.Attribute("Id"); }
        public bool IsTransferSupported() { return (bool)entry.Attribute("Transfer"); }
        public bool IsPrinterOnline(string name)
        {
            var printer = Installed().FirstOrDefault(p => (string)p.Attribute("Name") == name);
            return printer != null && (bool)printer.Attribute("Online");
        }
        public PrintOptionConstants GetPrintOption() { return ParseOption("Option"); }
        public PrintOptionConstants GetCurrentPrintOption() { return ParseOption("CurrentOption"); }
        private PrintOptionConstants ParseOption(string attribute)
        {
            return (PrintOptionConstants)Enum.Parse(typeof(PrintOptionConstants), (string)entry.Attribute(attribute));
        }
        public int GetPrinterMaxPage() { return (int)entry.Attribute("MaxPage"); }
        public string GetMediaName() { return LoadedMedia == null ? null : (string)LoadedMedia.Attribute("MM"); }
        public object[] GetSupportedMediaNamesByUnit(int unit) { return Media.Select(m => (object)(string)m.Attribute(unit == 0 ? "MM" : "Inch")).ToArray(); }
        public object[] GetSupportedMediaIds() { return Media.Select(m => (object)(int)m.Attribute("Id")).ToArray(); }
        public object GetPrinterFontList(uint lcid) { return entry.Elements("Font").Select(f => (object)f.Value).ToArray(); }
    }

    public class Document
    {
        private readonly Dictionary<CableAttribute, object> attributes = new Dictionary<CableAttribute, object>();
        private readonly Objects objects = new Objects();
        private string path;
        private string job;

        public Document() { Printer = new Printer(); }

        public Objects Objects { get { return objects; } }
        public Printer Printer { get; private set; }
        public int Width { get; private set; }
        public int MarginLeft { get; private set; }
        public int MarginRight { get; private set; }
        public int Length { get { return (int)(GetCableAttribute(CableAttribute.bcaObjectWidth) ?? 0) + MarginLeft + MarginRight; } }

        public bool Open(string file)
        {
            if (!File.Exists(file)) return false;
            attributes.Clear();
            objects.items.Clear();
            Width = MarginLeft = MarginRight = 0;
            foreach (string[] f in File.ReadAllLines(file).Where(l => l.Length > 0 && l[0] != '#').Select(l => l.Split('\t')))
            {
                switch (f[0])
                {
                    case "Width": Width = int.Parse(f[1]); break;
                    case "MarginLeft": MarginLeft = int.Parse(f[1]); break;
                    case "MarginRight": MarginRight = int.Parse(f[1]); break;
                    case "Attribute":
                        object value = f[2] == "i" ? int.Parse(f[3]) : f[2] == "a" ? f[3].Split(',').Select(int.Parse).ToArray() : (object)Unescape(f[3]);
                        attributes[(CableAttribute)Enum.Parse(typeof(CableAttribute), f[1])] = value;
                        break;
                    case "Object":
                        objects.items.Add(new Object { Name = f[1], X = int.Parse(f[2]), Y = int.Parse(f[3]), Width = int.Parse(f[4]), Height = int.Parse(f[5]), Text = Unescape(f[6]) });
                        break;
                }
            }
            path = file;
            return true;
        }

        public bool Close() { path = null; return true; }

        public bool Save() { return path != null && Write(path); }

        public bool SaveAs(ExportType type, string file, bool lockNewFile)
        {
            if (!Write(file)) return false;
            if (lockNewFile) path = file;
            return true;
        }

        // For a bitmap the third argument is the resolution in dots per inch: the label's width and
        // length (in twips, 1440 an inch) are scaled by it.
        public bool Export(ExportType type, string file, int dpi)
        {
            if (type != ExportType.bexBmp) return Write(file);
            int h = Math.Max(1, Width * dpi / 1440), w = Math.Max(1, Length * dpi / 1440), stride = (w * 3 + 3) / 4 * 4;
            using (var writer = new BinaryWriter(File.Create(file)))
            {
                writer.Write((ushort)0x4D42); writer.Write(54 + stride * h); writer.Write(0); writer.Write(54);
                writer.Write(40); writer.Write(w); writer.Write(h); writer.Write((ushort)1); writer.Write((ushort)24);
                writer.Write(0); writer.Write(stride * h); writer.Write(2835); writer.Write(2835); writer.Write(0); writer.Write(0);
                // The bitmap comes out all white, with none of the label's objects drawn on it,
                // whereas the SDK's own bitmap export renders the label.
                writer.Write(Enumerable.Repeat((byte)0xFF, stride * h).ToArray());
            }
            return true;
        }

        private bool Write(string file)
        {
            var lines = new List<string> { "Width\t" + Width, "MarginLeft\t" + MarginLeft, "MarginRight\t" + MarginRight };
            foreach (var a in attributes)
            {
                string kind = a.Value is int ? "i" : a.Value is int[] ? "a" : "s";
                string text = a.Value is int[] ? string.Join(",", (int[])a.Value) : Escape(a.Value.ToString());
                lines.Add(string.Join("\t", "Attribute", a.Key, kind, text));
            }
            lines.AddRange(objects.items.Select(o => string.Join("\t", "Object", o.Name, o.X, o.Y, o.Width, o.Height, Escape(o.Text))));
            File.WriteAllLines(file, lines);
            return true;
        }

        private static string Escape(string s) { return (s ?? "").Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n"); }

        private static string Unescape(string s)
        {
            var result = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { result.Append(s[i]); continue; }
                char c = s[++i];
                result.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c);
            }
            return result.ToString();
        }

        public object GetCableAttribute(CableAttribute attribute)
        {
            object value;
            if (!attributes.TryGetValue(attribute, out value)) return null;
            return attribute == CableAttribute.bcaCableType ? (CableType)(int)value : value;
        }

        public bool SetCableAttribute(CableAttribute attribute, object value)
        {
            if (value == null) return false;
            if (attribute == CableAttribute.bcaPrinter)
            {
                Printer = new Printer((string)value);
                return true;
            }
            attributes[attribute] = value is Enum ? Convert.ToInt32(value) : value;
            return true;
        }

        public void GetCableText(int index, ref string text) { text = objects[index].Text; }

        public void SetCableText(int index, string text) { objects[index].Text = text; }

        public string GetPrinterName() { return Printer.Name; }
        public string GetMediaName()
        {
            object id = GetCableAttribute(CableAttribute.bcaMediaId);
            // The label's media is known whatever printer is chosen: it is looked up among the media
            // of all installed printers.
            var media = id == null ? Printer.LoadedMedia : Printer.Installed().Elements("Media").FirstOrDefault(m => (int)m.Attribute("Id") == (int)id);
            return media == null ? null : (string)media.Attribute("MM");
        }
        public int GetMediaId() { return Printer.LoadedMedia == null ? -1 : (int)Printer.LoadedMedia.Attribute("Id"); }

        public bool StartPrint(string name, PrintOptionConstants option, DataSource source, int pagePrintOut, int pageTimes)
        {
            if (job != null) return false;
            job = option.ToString().Replace(", ", "|");
            Log(string.Join("\t", "StartPrint", job, source, pagePrintOut, pageTimes));
            return true;
        }

        public bool PrintOut(int copies, PrintOptionConstants option)
        {
            if (job == null || copies < 1) return false;
            Log(string.Join("\t", new[] { "PrintOut", copies.ToString(), job }.Concat(objects.items.Select(o => Escape(o.Text)))));
            return true;
        }

        public bool EndPrint()
        {
            if (job == null) return false;
            job = null;
            Log("EndPrint");
            return true;
        }

        private static void Log(string line)
        {
            string file = Environment.GetEnvironmentVariable("BPACCABLE_PRINT_LOG") ?? (string)Printer.Settings.Attribute("PrintLog");
            File.AppendAllText(Path.Combine(AppContext.BaseDirectory, file), line + Environment.NewLine);
        }

        // Usage analytics: the stand-in sends nothing.
        public bool EnableGoogleAnalytics(bool enable) { return true; }
        public bool TrackTransfer(bool withDB) { return true; }
        public bool TrackEvent(string category, string action, string label, int value) { return true; }
    }
}
