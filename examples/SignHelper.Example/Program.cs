// SignHelper's example: signs <file> with the smart card into <file>.p7m (CAdES), verifies it and,
// given a SISS URL, also signs <file> through SignSiss into <file>.siss.p7m.
//   dotnet run --project examples/SignHelper.Example -- <file> <pin> [<siss-url>]
using System;
using System.Threading;
using SignHelper.Common;
using SignHelper.Common.Interfaces;
using SignHelper.LanneZa;
using SignHelper.NET4;
using SignHelper.Siss;

namespace SignHelper.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Fewer than two arguments means the file or the PIN is missing, so usage is printed
            // and exit code 2 is returned before any signer is created.
            if (args.Length < 2)
            {
                Console.WriteLine("usage: SignHelper.Example <file> <pin> [<siss-url>]");
                return 2;
            }
            string file = args[0];

            var card = new SignLanneZa();
            // Signs with the card using the PIN from the second argument and writes the CAdES
            // envelope next to the input as file.p7m. SignAndWait returns only after the signer
            // reports completion, so the file can be verified next.
            SignAndWait(card, () => card.Sign(new SignObjectLanneZa { ID = "card", FilenameInput = file, FilenameOutput = file + ".p7m", Mode = SignMode.CAdES }, args[1]));

            var result = card.Verify(file + ".p7m");
            foreach (var signature in result.Signatures)
            {
                // Status 0 is treated as verified. The error messages are prefixed with a space to
                // separate them from the status codes.
                Console.WriteLine("Signature {0} (status {1}{2}), certificate status {3}{4}, signer {5} ({6})",
                    signature.Status == 0 ? "verified" : "NOT verified", signature.Status, " " + signature.ErrorMessage,
                    signature.CertificateStatus, " " + signature.CertificateErrorMessage,
                    signature.Certificate.SubjectCompleteName, signature.Certificate.SubjectFiscalCode);
            }

            // The SISS step runs only when a third argument gives the URL. Unlike the card step,
            // no PIN is passed.
            if (args.Length > 2)
            {
                var siss = new SignSiss { URL = args[2] };
                SignAndWait(siss, () => siss.Sign(new SignObjectSiss { ID = "siss", FilenameInput = file, FilenameOutput = file + ".siss.p7m" }));
            }
            return 0;
        }

        /// <summary>
        /// Attaches the logging handlers and the completion handler, runs the sign action, then
        /// blocks the calling thread until ProcessCompleted fires.
        /// </summary>
        private static void SignAndWait<T>(SignBase<T> signer, Action sign) where T : ISignObject
        {
            var completed = new ManualResetEventSlim();
            signer.ItemSigned += (sender, e) => Console.WriteLine("ItemSigned {0}: {1}", e.SignObject.ID, e.SignObject.FilenameOutput);
            signer.ItemSignFaulted += (sender, e) => Console.WriteLine("ItemSignFaulted {0}: {1} {2}", e.SignObject.ID, e.Error, e.ErrorMessage);
            signer.ProcessCompleted += (sender, e) => completed.Set();
            // The handlers are attached before sign runs, so a completion raised synchronously
            // inside it still sets the event, and Wait then returns at once.
            sign();
            completed.Wait();
        }
    }
}
