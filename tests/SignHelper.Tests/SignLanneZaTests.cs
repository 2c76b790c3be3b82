using System;
using System.IO;
using System.Security.Cryptography.Pkcs;
using System.Text;
using SignHelper.Common;
using SignHelper.LanneZa;
using Xunit;

namespace SignHelper.Tests
{
    public class SignLanneZaTests
    {
        // The sample stand-in card (stubs/CCypher/card), found beside the test program
        private const string Pin = "12345678";
        private readonly string _folder = TestFiles.NewFolder();

        /// <summary>
        /// Expects exactly one signature with status 0 and certificate status 0, issued to the
        /// sample card's holder; the complete name, first name, last name and fiscal code are
        /// compared.
        /// </summary>
        internal static void AssertCardSignature(VerifyResult result)
        {
            Assert.True(result.Ok);
            var signature = Assert.Single(result.Signatures);
            Assert.Equal(0, signature.Status);
            Assert.Equal(0, signature.CertificateStatus);
            Assert.Equal("Mario Rossi", signature.Certificate.SubjectCompleteName);
            Assert.Equal("Mario", signature.Certificate.SubjectFirstName);
            Assert.Equal("Rossi", signature.Certificate.SubjectLastName);
            Assert.Equal("RSSMRA80A01F205X", signature.Certificate.SubjectFiscalCode);
        }

        /// <summary>
        /// Signs the UTF-8 text in CAdES mode and returns obj.Data, which after signing holds the
        /// envelope rather than the plain text; callers cast it to MemoryStream to get its bytes.
        /// </summary>
        internal static Stream SignCades(string text)
        {
            var obj = new SignObjectLanneZa { ID = "1", Data = new MemoryStream(Encoding.UTF8.GetBytes(text)), Mode = SignMode.CAdES };
            var signer = new SignLanneZa();
            Assert.Equal(SignError.NoError, Assert.Single(TestFiles.Sign(signer, () => signer.Sign(obj, Pin))).Error);
            return obj.Data;
        }

        [Fact]
        public void CadesFromFileIntoFileIsVerifiedFromThePath()
        {
            string input = TestFiles.Text(_folder, "referto.txt");
            var obj = new SignObjectLanneZa { ID = "1", FilenameInput = input, FilenameOutput = input + ".p7m", Mode = SignMode.CAdES };
            var signer = new SignLanneZa();

            var result = Assert.Single(TestFiles.Sign(signer, () => signer.Sign(obj, Pin)));

            Assert.Equal(SignError.NoError, result.Error);
            // The event must carry the very object that was passed in.
            Assert.Same(obj, result.SignObject);
            var cms = new SignedCms();
            cms.Decode(File.ReadAllBytes(obj.FilenameOutput));
            // The envelope is attached: its content is the whole input file, byte for byte.
            Assert.Equal(File.ReadAllBytes(input), cms.ContentInfo.Content);
            AssertCardSignature(signer.Verify(obj.FilenameOutput));
        }

        [Fact]
        public void CadesFromStreamIntoDataIsVerifiedFromTheStream()
        {
            AssertCardSignature(new SignLanneZa().Verify(SignCades("Referto in memoria")));
        }

        [Fact]
        public void VerifyOfAlteredContentFails()
        {
            byte[] p7m = ((MemoryStream)SignCades("Referto originale")).ToArray();
            // Latin-1 maps each byte to one char, so the char index found is also the byte index
            // in the envelope.
            int at = Encoding.Latin1.GetString(p7m).IndexOf("originale", StringComparison.Ordinal);
            // XOR 0x20 flips the case of an ASCII letter, so 'o' (0x6F) becomes 'O' (0x4F). The
            // content changes while the DER structure stays readable, so verification still
            // reports one signature, now with a nonzero status.
            p7m[at] ^= 0x20;

            var signature = Assert.Single(new SignLanneZa().Verify(new MemoryStream(p7m)).Signatures);

            Assert.NotEqual(0, signature.Status);
            Assert.NotEmpty(signature.ErrorMessage);
        }

        [Fact]
        public void VerifyWithoutTheCardDatabaseFails()
        {
            var p7m = SignCades("Referto");
            string path = Path.Combine(_folder, "referto.p7m");
            File.WriteAllBytes(path, ((MemoryStream)p7m).ToArray());
            // Points at a folder that does not exist, so the card database cannot be found; both
            // the stream and the path overloads must then fail.
            Environment.SetEnvironmentVariable("CCYPHER_DB", Path.Combine(_folder, "no-card"));
            try
            {
                Assert.False(new SignLanneZa().Verify(p7m).Ok);
                Assert.False(new SignLanneZa().Verify(path).Ok);
            }
            finally
            {
                Environment.SetEnvironmentVariable("CCYPHER_DB", null);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PadesSignsThePdf(bool fromFileWithAppareance)
        {
            string input = TestFiles.Pdf(_folder);
            var obj = new SignObjectLanneZa { ID = "1", Mode = SignMode.PAdES };
            // True signs from file to file with a visible appearance; false signs in memory with
            // none, which must give a zero-size rectangle and no reason.
            if (fromFileWithAppareance)
            {
                obj.FilenameInput = input;
                obj.FilenameOutput = Path.Combine(_folder, "signed.pdf");
                obj.Appareance = new SignAppareance { Reason = "Referto validato", Page = 1, Left = 40, Top = 40, Width = 200, Height = 50 };
            }
            else
            {
                obj.Data = new MemoryStream(File.ReadAllBytes(input));
            }
            var signer = new SignLanneZa();

            var result = Assert.Single(TestFiles.Sign(signer, () => signer.Sign(obj, Pin)));
            // The message argument shows the signer's error text if the assertion fails.
            Assert.True(result.Error == SignError.NoError, result.ErrorMessage);

            byte[] pdf = fromFileWithAppareance ? File.ReadAllBytes(obj.FilenameOutput) : ((MemoryStream)obj.Data).ToArray();
            string text = TestFiles.AssertSignedPdf(pdf);
            Assert.Equal(fromFileWithAppareance, text.Contains("/Reason(Referto validato)"));
            Assert.Equal(!fromFileWithAppareance, text.Contains("/Rect[0 0 0 0]"));
        }

        [Fact]
        public void ReadCertificateWithThePinOrByTheInteractiveLogon()
        {
            var signer = new SignLanneZa();
            Assert.Equal("RSSMRA80A01F205X", signer.ReadCertificate(Pin).SubjectFiscalCode);

            // With no PIN given and CCYPHER_PIN unset, the parameterless read gives null; setting
            // the variable lets the same call read the certificate.
            Assert.Null(signer.ReadCertificate());
            Environment.SetEnvironmentVariable("CCYPHER_PIN", Pin);
            try
            {
                var certificate = signer.ReadCertificate();
                Assert.Equal("mario.rossi@example.it", certificate.SubjectEMail);
                Assert.Equal("Mario Rossi", certificate.IssuerCompleteName);
                Assert.Contains("RSSMRA80A01F205X", certificate.AllData);
            }
            finally
            {
                Environment.SetEnvironmentVariable("CCYPHER_PIN", null);
            }
        }

        [Fact]
        public void ReadDataGivesTheCardData()
        {
            var data = new SignLanneZa().ReadData();

            Assert.Equal("RSSMRA80A01F205X", data.UserFiscalCode);
            Assert.Equal("Mario", data.UserFirstName);
            Assert.Equal(new DateTime(1980, 1, 1), data.UserDateBirth);
            Assert.Equal(32768, data.SmartcardCapacity);
            Assert.Equal(2048, data.DSFSCertStoreSize);
            // UserUniqueIDHex holds raw bytes despite its name and is compared element by element.
            Assert.Equal(new byte[] { 0x00, 0x01, 0x23, 0x45, 0x67, 0x89, 0x0A }, data.UserUniqueIDHex);
        }

        [Fact]
        public void CheckPin()
        {
            var signer = new SignLanneZa();
            Assert.Equal(SignError.NoError, signer.CheckPin(Pin));
            Assert.Equal(SignError.WrongPin, signer.CheckPin("00000000"));

            Environment.SetEnvironmentVariable("CCYPHER_DB", Path.Combine(_folder, "no-card"));
            try
            {
                // A missing database is reported even when the PIN is right.
                Assert.Equal(SignError.NoDatabase, signer.CheckPin(Pin));
            }
            finally
            {
                Environment.SetEnvironmentVariable("CCYPHER_DB", null);
            }
        }

        [Fact]
        public void SignWithAWrongPinFaultsEachItem()
        {
            var objs = new[]
            {
                new SignObjectLanneZa { ID = "1", FilenameInput = TestFiles.Text(_folder, "a.txt"), FilenameOutput = Path.Combine(_folder, "a.p7m") },
                new SignObjectLanneZa { ID = "2", FilenameInput = TestFiles.Pdf(_folder), FilenameOutput = Path.Combine(_folder, "b.pdf"), Mode = SignMode.PAdES }
            };
            var signer = new SignLanneZa();

            // A wrong PIN faults every item, the PAdES one included, and no output file is written
            // for the first.
            var results = TestFiles.Sign(signer, () => signer.Sign(objs, "00000000"));

            Assert.Equal(2, results.Count);
            Assert.All(results, r => Assert.Equal(SignError.WrongPin, r.Error));
            Assert.False(File.Exists(objs[0].FilenameOutput));
        }
    }
}
