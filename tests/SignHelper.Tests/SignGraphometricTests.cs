using System;
using System.IO;
using System.Linq;
using SignHelper.Common;
using SignHelper.Graphometric;
using SignHelper.NET4;
using Xunit;

namespace SignHelper.Tests
{
    public class SignGraphometricTests : IDisposable
    {
        private readonly string _folder = TestFiles.NewFolder();

        public SignGraphometricTests()
        {
            // Three readers separated by semicolons; the middle one carries the |smartcard tag,
            // which keeps it out of the tablet list the tests expect.
            Environment.SetEnvironmentVariable("FCX_READERS", "Wacom STU-530;Bit4id miniLector|smartcard;Wacom STU-540");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("FCX_READERS", null);
        }

        private (SignResultEventArgs result, string signature) Sign(SignGraphometric signer)
        {
            string input = TestFiles.Pdf(_folder);
            byte[] original = File.ReadAllBytes(input);
            var obj = new SignObjectGraphometric { ID = "1", FilenameInput = input, FilenameOutput = Path.Combine(_folder, "signed.pdf") };
            File.WriteAllText(obj.FilenameOutput, "signed by an earlier run"); // SignatureOverwriteFile: overwritten

            var result = Assert.Single(TestFiles.Sign(signer, () => signer.Sign(obj)));

            Assert.Equal(original, File.ReadAllBytes(input));
            // A failed signature must leave no output, so the stale file written above has to be
            // gone for null to come back.
            if (!File.Exists(obj.FilenameOutput))
                return (result, null);
            byte[] signed = File.ReadAllBytes(obj.FilenameOutput);
            // The signed file must start with the unchanged input bytes, so the signature is
            // appended after them.
            Assert.Equal(original, signed.Take(original.Length));
            return (result, File.ReadAllLines(obj.FilenameOutput).Last());
        }

        [Fact]
        public void GetManagedCertificatesListsTheTabletsOnly()
        {
            Assert.Equal(new[] { "Wacom STU-530", "Wacom STU-540" }, new SignGraphometric(false, 5).GetManagedCertificates());
        }

        [Fact]
        public void SignOnTheFirstTabletSignsACopy()
        {
            var (result, signature) = Sign(new SignGraphometric(false, 5));

            Assert.Equal(SignError.NoError, result.Error);
            // With no SelectedReader set, the first tablet in the list is the one that signs.
            Assert.StartsWith("%fcx graphometric signature reader=Wacom STU-530 time=", signature);
        }

        [Fact]
        public void SignOnTheSelectedReaderAtTheLayoutPosition()
        {
            var signer = new SignGraphometric(true, 16) { SelectedReader = "Wacom STU-540" };
            signer.SignLayout = new GraphometricSignLayout { Page = 2, Left = 10, Top = 20, Width = 150, Height = 40 };

            var (result, signature) = Sign(signer);

            Assert.Equal(SignError.NoError, result.Error);
            // The marker gives the layout as page|left|top|width|height; page 2 exists because the
            // test PDF has two pages.
            Assert.StartsWith("%fcx graphometric signature reader=Wacom STU-540 position=2|10|20|150|40| time=", signature);
        }

        [Fact]
        public void SignWithNoTabletFaultsAndLeavesNoOutput()
        {
            // Replaces the constructor's list with the smart card reader alone, so no tablet is
            // left to sign on.
            Environment.SetEnvironmentVariable("FCX_READERS", "Bit4id miniLector|smartcard");

            var (result, signature) = Sign(new SignGraphometric(false, 5));

            Assert.Equal(SignError.GenericError, result.Error);
            Assert.Contains("not attached", result.ErrorMessage);
            Assert.Null(signature);
        }

        [Fact]
        public void VerifyChecksAP7m()
        {
            SignLanneZaTests.AssertCardSignature(new SignGraphometric(false, 5).Verify(SignLanneZaTests.SignCades("Consenso informato")));
        }
    }
}
