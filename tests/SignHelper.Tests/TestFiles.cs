/*
 * Creates inputs for the signer tests in a fresh temp folder, runs a signing call while collecting
 * the signer's result events, and checks the CMS signature embedded in a signed PDF.
 */
using System;
using System.Collections.Generic;
using System.Formats.Asn1;
using System.IO;
using System.Linq;
using System.Security.Cryptography.Pkcs;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using PdfSharp.Pdf;
using SignHelper.Common;
using SignHelper.Common.Interfaces;
using Xunit;

// The stand-ins read environment variables (CCYPHER_DB, CCYPHER_PIN, FCX_READERS): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SignHelper.Tests
{
    internal static class TestFiles
    {
        public static string NewFolder()
        {
            // A new GUID under signhelper-tests in the temp folder, so no two test instances share
            // files.
            string folder = Path.Combine(Path.GetTempPath(), "signhelper-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string Pdf(string folder, string name = "document.pdf")
        {
            string path = Path.Combine(folder, name);
            using (var document = new PdfDocument())
            {
                // Two pages, so a layout on page 2 points at a real page.
                document.AddPage();
                document.AddPage();
                document.Save(path);
            }
            return path;
        }

        public static string Text(string folder, string name, string text = "Referto di prova")
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>Signs through the caller's own Sign and gives the ItemSigned / ItemSignFaulted events once ProcessCompleted came.</summary>
        public static List<SignResultEventArgs> Sign<T>(SignBase<T> signer, Action sign) where T : ISignObject
        {
            var results = new List<SignResultEventArgs>();
            var completed = new ManualResetEventSlim();
            // The handlers are attached before sign runs, so events raised during the call itself
            // are collected as well.
            signer.ItemSigned += (sender, e) => results.Add(e);
            signer.ItemSignFaulted += (sender, e) => results.Add(e);
            signer.ProcessCompleted += (sender, e) => completed.Set();
            sign();
            // Waits up to 60 seconds, so a signer that never raises ProcessCompleted fails the
            // test instead of hanging it.
            Assert.True(completed.Wait(TimeSpan.FromSeconds(60)), "ProcessCompleted not raised");
            return results;
        }

        /// <summary>Checks the PDF's one signature: its CMS over the ByteRange holds; gives the PDF's text.</summary>
        public static string AssertSignedPdf(byte[] pdf)
        {
            string text = Encoding.Latin1.GetString(pdf);
            var range = Regex.Match(text, @"/ByteRange\s*\[\s*(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s*\]");
            Assert.True(range.Success, "no /ByteRange in the PDF");
            int[] r = Enumerable.Range(1, 4).Select(i => int.Parse(range.Groups[i].Value)).ToArray();
            // ByteRange holds the start and length of the two signed spans, and their bytes are
            // joined in that order.
            byte[] signedBytes = pdf.Skip(r[0]).Take(r[1]).Concat(pdf.Skip(r[2]).Take(r[3])).ToArray();
            // The gap between the spans holds the hex Contents inside angle brackets: +1 skips '<'
            // and -2 drops both brackets. With [0 100 1102 50] the gap is bytes 100 to 1101, and
            // the hex runs from 101 for 1000 chars, decoding to 500 bytes.
            byte[] contents = Convert.FromHexString(text.Substring(r[0] + r[1] + 1, r[2] - r[0] - r[1] - 2));
            // The decoded hex has padding after the CMS; the length of its first BER element cuts
            // that padding off before decoding.
            AsnDecoder.ReadEncodedValue(contents, AsnEncodingRules.BER, out _, out _, out int length);
            var cms = new SignedCms(new ContentInfo(signedBytes), true);
            cms.Decode(contents.Take(length).ToArray());
            // Passing true checks the signature alone, not the certificate's chain.
            cms.CheckSignature(true);
            return text;
        }
    }
}
