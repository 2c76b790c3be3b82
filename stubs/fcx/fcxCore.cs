// Stand-in for the fcx COM component (fcx.fcxCore), which takes a graphometric signature on a
// signature tablet; neither the component nor a tablet can be had here. The attached readers are
// read from FCX_READERS ("name;name|smartcard;..."), and a signature on a tablet is recorded by a
// comment line appended to the PDF.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace fcx
{
    [Guid("476AF428-B97A-4CB6-A538-008F1AA1CCF8")]
    public class fcxCore
    {
        public fcxReaders GetReaders(bool includeTablets, bool includeSmartCards)
        {
            var readers = new fcxReaders();
            foreach (var entry in (Environment.GetEnvironmentVariable("FCX_READERS") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = entry.Split('|');
                bool smartCard = parts.Length > 1 && parts[1] == "smartcard";
                if (smartCard ? includeSmartCards : includeTablets)
                    readers.Add(new fcxReader { Name = parts[0], SmartCard = smartCard });
            }
            return readers;
        }

        public bool Execute(string fileName, fcx_action action, fcx_mode mode, string cfg, out string err)
        {
            var settings = new Dictionary<string, string>();
            foreach (var pair in cfg.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(item => item.Split(new[] { '=' }, 2)))
                settings[pair[0]] = pair.Length > 1 ? pair[1] : "";

            string reader;
            settings.TryGetValue("Readername", out reader);
            var tablets = GetReaders(true, false);
            if (!Enumerable.Range(0, tablets.Count).Any(i => tablets[i].Name == reader))
            {
                err = "Signature tablet not attached: " + reader;
                return false;
            }
            if (!File.Exists(fileName))
            {
                err = "File not found: " + fileName;
                return false;
            }
            byte[] header;
            using (var file = new BinaryReader(File.OpenRead(fileName)))
                header = file.ReadBytes(5);
            if (Encoding.ASCII.GetString(header) != "%PDF-")
            {
                err = "Not a PDF file: " + fileName;
                return false;
            }

            string position;
            settings.TryGetValue("WidgetPDFSignaturePosition", out position);
            File.AppendAllText(fileName, string.Format("\n%fcx graphometric signature reader={0}{1} time={2:o}\n",
                reader, position == null ? "" : " position=" + position, DateTime.Now));
            err = "";
            return true;
        }
    }
}
