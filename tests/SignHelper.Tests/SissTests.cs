using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.Pkcs;
using System.Text;
using System.Threading.Tasks;
using SignHelper.Common;
using SignHelper.NET4;
using SignHelper.Siss;
using SignHelper.SissStub;
using Xunit;

namespace SignHelper.Tests
{
    /// <summary>
    /// Starts the server before the first SissTests test and disposes it after the last, since
    /// xUnit gives one fixture instance to all tests of the class.
    /// </summary>
    public class SissServerFixture : IDisposable
    {
        private readonly SissServer _server;

        public SissServerFixture()
        {
            Url = "http://127.0.0.1:" + FreePort() + "/";
            _server = new SissServer(Url);
            _server.Start();
        }

        public string Url { get; }

        public static int FreePort()
        {
            // Port 0 lets the system pick a free port. The port is read back and the listener
            // stopped, so the server or a test can bind it, or leave it unbound to get refused
            // connections.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            _server.Dispose();
        }
    }

    public class SissTests : IClassFixture<SissServerFixture>
    {
        private readonly string _url;
        private readonly string _folder = TestFiles.NewFolder();

        public SissTests(SissServerFixture server)
        {
            _url = server.Url;
        }

        private SignSissCommonBase Client(string kind, string url = null, string appl = "TEST")
        {
            switch (kind)
            {
                case "SignSiss":
                    return new SignSiss { URL = url ?? _url };
                case "SignSissWay":
                    return new SignSissWay { URL = url ?? _url, Appl = appl };
                default:
                    // Any other kind, "SignGenSiss" included, gives this client, with one
                    // Oscuramento entry added.
                    var client = new SignGenSiss { URL = url ?? _url, Appl = appl };
                    client.Oscuramento.Add(1, true);
                    return client;
            }
        }

        [Theory]
        [InlineData("SignSiss")]
        [InlineData("SignSissWay")]
        [InlineData("SignGenSiss")]
        public void SignsAPdfAndAText(string kind)
        {
            string pdf = TestFiles.Pdf(_folder);
            string text = TestFiles.Text(_folder, "referto.txt");
            // For SignGenSiss the text item gets no output file, so its envelope is expected in
            // obj.Data instead.
            var objs = new[]
            {
                new SignObjectSiss { ID = "PDF-1", FilenameInput = pdf, FilenameOutput = pdf + ".p7m" },
                new SignObjectSiss { ID = "TXT-1", FilenameInput = text, FilenameOutput = kind == "SignGenSiss" ? null : text + ".p7m" }
            };
            var client = Client(kind);

            var results = TestFiles.Sign(client, () => client.Sign(objs));

            Assert.Equal(2, results.Count);
            Assert.All(results, r => Assert.Equal(SignError.NoError, r.Error));
            foreach (var obj in objs)
            {
                // Each item's bytes must verify with exactly one signature of status 0 and decode
                // as an attached CMS whose content equals the input file.
                byte[] p7m = obj.FilenameOutput != null ? File.ReadAllBytes(obj.FilenameOutput) : ((MemoryStream)obj.Data).ToArray();
                var signature = Assert.Single(client.Verify(new MemoryStream(p7m)).Signatures);
                Assert.Equal(0, signature.Status);
                var cms = new SignedCms();
                cms.Decode(p7m);
                Assert.Equal(File.ReadAllBytes(obj.FilenameInput), cms.ContentInfo.Content);
            }
            // Verification by path is checked on the PDF item only, the one that has an output
            // file for every kind.
            Assert.Single(client.Verify(objs[0].FilenameOutput).Signatures);
        }

        [Fact]
        public void AMissingFileFaultsAndTheOthersAreSigned()
        {
            var objs = new[]
            {
                new SignObjectSiss { ID = "1", FilenameInput = Path.Combine(_folder, "missing.pdf") },
                new SignObjectSiss { ID = "2", FilenameInput = TestFiles.Text(_folder, "ok.txt") }
            };
            var client = Client("SignSiss");

            var results = TestFiles.Sign(client, () => client.Sign(objs));

            // Only the item whose input file is missing fails, with DownloadError; the other is
            // still signed.
            Assert.Equal(SignError.DownloadError, results.Single(r => r.SignObject == objs[0]).Error);
            Assert.Equal(SignError.NoError, results.Single(r => r.SignObject == objs[1]).Error);
        }

        [Theory]
        [InlineData("SignSiss")]
        [InlineData("SignSissWay")]
        [InlineData("SignGenSiss")]
        public void DuplicateIdsFaultEveryItem(string kind)
        {
            var objs = new[]
            {
                new SignObjectSiss { ID = "1", FilenameInput = TestFiles.Text(_folder, "a.txt") },
                new SignObjectSiss { ID = "1", FilenameInput = TestFiles.Text(_folder, "b.txt") }
            };
            var client = Client(kind);

            var results = TestFiles.Sign(client, () => client.Sign(objs));

            Assert.Equal(2, results.Count);
            // Two items sharing ID 1 reject the whole batch: both fault with the same GenericError
            // message.
            Assert.All(results, r => Assert.Equal(SignError.GenericError, r.Error));
            Assert.All(results, r => Assert.Equal("Some IDs are duplicated", r.ErrorMessage));
        }

        [Theory]
        [InlineData("SignSiss")]
        [InlineData("SignSissWay")]
        [InlineData("SignGenSiss")]
        public void ARefusedDocumentIsNotSigned(string kind)
        {
            var objs = new[]
            {
                new SignObjectSiss { ID = "FAKE", FilenameInput = TestFiles.Text(_folder, "fake.pdf", "not a pdf") },
                new SignObjectSiss { ID = "OK", FilenameInput = TestFiles.Text(_folder, "ok.txt") }
            };
            var client = Client(kind);

            var results = TestFiles.Sign(client, () => client.Sign(objs));

            var refused = results.Single(r => r.SignObject == objs[0]);
            Assert.Equal(SignError.NoSign, refused.Error);
            Assert.Equal("Sign refused", refused.ErrorMessage);
            Assert.Equal(SignError.NoError, results.Single(r => r.SignObject == objs[1]).Error);
        }

        [Theory]
        [InlineData("SignSiss", "Empty content for document EMPTY")]
        [InlineData("SignSissWay", "appl missing")]
        [InlineData("SignGenSiss", "appl missing")]
        public void TheServersErrorReachesItemSignFaulted(string kind, string serverMessage)
        {
            var obj = new SignObjectSiss { ID = "EMPTY", FilenameInput = TestFiles.Text(_folder, "empty.txt", "") };
            // With appl null, SignSissWay and SignGenSiss are expected to get the server's appl
            // error. SignSiss, to which Client gives no Appl, gets the empty-content error for
            // document EMPTY.
            var client = Client(kind, appl: null);

            var result = Assert.Single(TestFiles.Sign(client, () => client.Sign(obj)));

            Assert.Equal(SignError.GenericError, result.Error);
            Assert.Contains(serverMessage, result.ErrorMessage);
        }

        [Fact]
        public void AnEmptyAnswerFaultsThatDocumentOnly()
        {
            // A server that takes each document, then answers its ottieniDocumentoFirmato with a nil envelope
            string url = "http://127.0.0.1:" + SissServerFixture.FreePort() + "/";
            using var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    // Every request other than ottieniDocumentoFirmato gets an envelope with an
                    // empty body, which lets the client go on to that call for each document.
                    bool ottieni = new StreamReader(context.Request.InputStream).ReadToEnd().Contains("ottieniDocumentoFirmato");
                    byte[] answer = Encoding.UTF8.GetBytes("<Envelope xmlns=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"" +
                        (ottieni ? " xsi:nil=\"true\"/>" : "><Body/></Envelope>"));
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                }
            });
            var objs = new[]
            {
                new SignObjectSiss { ID = "1", FilenameInput = TestFiles.Text(_folder, "a.txt") },
                new SignObjectSiss { ID = "2", FilenameInput = TestFiles.Text(_folder, "b.txt") }
            };
            var client = Client("SignSiss", url);

            var results = TestFiles.Sign(client, () => client.Sign(objs));

            // Each document fails with its own message naming its ID, and the messages are
            // compared in item order.
            Assert.Equal(new[] { "No response received for file 1", "No response received for file 2" }, results.Select(r => r.ErrorMessage));
        }

        [Theory]
        [InlineData("SignSiss")]
        [InlineData("SignSissWay")]
        [InlineData("SignGenSiss")]
        public void NothingListeningFaultsEveryItem(string kind)
        {
            var objs = new[]
            {
                new SignObjectSiss { ID = "1", FilenameInput = TestFiles.Text(_folder, "a.txt") },
                new SignObjectSiss { ID = "2", FilenameInput = TestFiles.Pdf(_folder) }
            };
            // A port taken from FreePort and then released has nothing bound to it, so requests
            // are refused and each item faults with GenericError.
            var client = Client(kind, "http://127.0.0.1:" + SissServerFixture.FreePort() + "/");

            var results = TestFiles.Sign(client, () => client.Sign(objs));

            Assert.Equal(2, results.Count);
            Assert.All(results, r => Assert.Equal(SignError.GenericError, r.Error));
        }
    }
}
