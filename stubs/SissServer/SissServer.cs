// Replacement for the SOAP servers of the regional health system (SISS and SISSWAY), which can't be
// had here. It answers SA.richiediFirmaDocumento and SA.ottieniDocumentoFirmato (SISS),
// REF.firmaMarcaDocumenti and REF.generaFirmaMarca (SISSWAY), and signs each document it accepts:
// a CMS SignedData with the content attached (.p7m), SHA-256, with a certificate made at start.
// Every answer, a SOAP fault too, comes with HTTP 200.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using log4net;

namespace SignHelper.SissStub
{
    public class SissServer : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SissServer));

        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace RichiediNs = "http://www.crs.lombardia.it/schemas/CRS-SISS/SA/2009-01/richiediFirmaDocumento/";
        private static readonly XNamespace OttieniNs = "http://www.crs.lombardia.it/schemas/CRS-SISS/SA/2009-01/ottieniDocumentoFirmato/";
        private static readonly XNamespace FirmaMarcaNs = "http://santer.it/schemas/SISSWAY/2007-01/firmaMarcaDocumenti/";
        private static readonly XNamespace GeneraNs = "http://www.crs.lombardia.it/schemas/PS_R/SISSWAY/2011-01/generaFirmaMarca/";

        private class FaultException : Exception
        {
            public FaultException(string message) : base(message) { }
        }

        private class KeptDocument
        {
            public string TipoDocumento;
            public string TipoFirma;
            public byte[] Contenuto;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly X509Certificate2 _certificate;
        private readonly ConcurrentDictionary<string, KeptDocument> _documents = new ConcurrentDictionary<string, KeptDocument>();

        public SissServer(string prefix)
        {
            _listener.Prefixes.Add(prefix);
            using (var key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=SISS replacement server, O=SignHelper", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                _certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
            }
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            XElement body;
            try
            {
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                XElement operation;
                using (var reader = XmlReader.Create(context.Request.InputStream, settings))
                    operation = XDocument.Load(reader).Root?.Element(Soap + "Body")?.Elements().FirstOrDefault();
                log.InfoFormat("{0}", operation?.Name);

                if (operation?.Name == RichiediNs + "SA.richiediFirmaDocumento")
                    body = RichiediFirmaDocumento(operation);
                else if (operation?.Name == OttieniNs + "SA.ottieniDocumentoFirmato")
                    body = OttieniDocumentoFirmato(operation);
                else if (operation?.Name == FirmaMarcaNs + "REF.firmaMarcaDocumenti")
                    body = FirmaMarcaDocumenti(operation);
                else if (operation?.Name == GeneraNs + "REF.generaFirmaMarca")
                    body = GeneraFirmaMarca(operation);
                else
                    throw new FaultException("Unknown operation: " + operation?.Name);
            }
            catch (Exception ex)
            {
                log.Warn("Fault: " + ex.Message);
                body = new XElement(Soap + "Fault",
                    new XElement("faultcode", ex is FaultException ? "SOAP-ENV:Client" : "SOAP-ENV:Server"),
                    new XElement("faultstring", ex.Message));
            }

            var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "SOAP-ENV", Soap), new XElement(Soap + "Body", body));
            byte[] answer = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            context.Response.StatusCode = 200;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }

        private XElement RichiediFirmaDocumento(XElement operation)
        {
            var documento = operation.Element("param")?.Element("dati")?.Element("documento") ?? throw new FaultException("documento missing");
            string id = documento.Element("identificativoDocumento")?.Value;
            string contenuto = documento.Element("contenuto")?.Value;
            XElement answer;
            if (string.IsNullOrEmpty(contenuto))
            {
                answer = new XElement("esitoNegativo", new XElement("codiceErrore", "CONTENUTO_VUOTO"), new XElement("descErrore", "Empty content for document " + id));
            }
            else
            {
                _documents[id ?? ""] = new KeptDocument
                {
                    TipoDocumento = documento.Element("tipoDocumento")?.Value,
                    TipoFirma = documento.Element("tipoFirma")?.Value,
                    Contenuto = Content(documento.Element("contenuto"))
                };
                answer = new XElement("datiRisposta", new XElement("identificativoDocumento", id));
            }
            return new XElement(RichiediNs + "SA.richiediFirmaDocumentoResponse", new XElement("param", answer));
        }

        private XElement OttieniDocumentoFirmato(XElement operation)
        {
            string id = operation.Element("param")?.Element("dati")?.Element("documento")?.Element("identificativoDocumento")?.Value;
            KeptDocument document;
            if (id == null || !_documents.TryGetValue(id, out document))
                throw new FaultException("Unknown document: " + id);

            byte[] signed = Sign(document.TipoDocumento == "PDF", document.Contenuto);
            return new XElement(OttieniNs + "SA.ottieniDocumentoFirmatoResponse",
                new XElement("param", new XElement("datiRisposta",
                    new XElement("esitoOperazione", signed != null ? "FIRMA_OK" : "FIRMA_LEGALE_RIFIUTATA"),
                    new XElement("identificativoDocumento", id),
                    signed == null ? null : new XElement("documentoFirmato",
                        new XElement("tipoDocumento", document.TipoDocumento),
                        new XElement("tipoFirma", document.TipoFirma),
                        new XElement("contenutoFirmato", Convert.ToBase64String(signed))))));
        }

        private XElement FirmaMarcaDocumenti(XElement operation)
        {
            RequireAppl(operation);
            var documenti = operation.Element("documenti")?.Elements("documento").Select(documento =>
            {
                string tipoDocumento = documento.Element("tipoDocumento")?.Value;
                byte[] signed = Sign(tipoDocumento == "PDF", Content(documento.Element("contenuto")));
                return new XElement("documento",
                    new XElement("identificativoDocumento", documento.Element("identificativoDocumento")?.Value),
                    new XElement("esitoOperazione", signed != null ? "OK" : "FIRMA_LEGALE_RIFIUTATA"),
                    new XElement("tipoDocumento", tipoDocumento),
                    new XElement("tipoFirma", documento.Element("tipoFirma")?.Value),
                    signed == null ? null : new XElement("contenutoFirmato", Convert.ToBase64String(signed)));
            });
            return new XElement(FirmaMarcaNs + "REF.firmaMarcaDocumentiResponse", new XElement("esito", "OK"), new XElement("documenti", documenti));
        }

        private XElement GeneraFirmaMarca(XElement operation)
        {
            RequireAppl(operation);
            var documenti = operation.Element("documenti");
            foreach (var oscuramento in documenti?.Element("oscuramento")?.Elements("tipoOscuramento") ?? Enumerable.Empty<XElement>())
            {
                string valore = oscuramento.Element("valoreOscuramento")?.Value;
                if (valore != "S" && valore != "N")
                    throw new FaultException("valoreOscuramento must be S or N: " + valore);
            }

            var answers = documenti?.Elements("documento").Select(documento =>
            {
                var contenuto = documento.Element("listaDocumenti")?.Element("documento");
                string formato = contenuto?.Element("formato")?.Value;
                byte[] signed = Sign(formato == "PDF", Content(contenuto?.Element("contenuto")));
                return new XElement("documento",
                    new XElement("identificativoDocumento", documento.Element("identificativoDocumento")?.Value),
                    new XElement("esitoOperazione", signed != null ? "OK" : "FIRMA_LEGALE_RIFIUTATA"),
                    signed == null ? null : new XElement("listaDocumenti", new XElement("documento",
                        new XElement("contenuto", Convert.ToBase64String(signed)),
                        new XElement("formato", formato),
                        new XElement("firmato", "TRUE"))));
            }).ToList();
            return new XElement(GeneraNs + "REF.generaFirmaMarcaResponse", new XElement("esito", "OK"), new XElement("documenti", answers));
        }

        private static void RequireAppl(XElement operation)
        {
            if (string.IsNullOrEmpty(operation.Element("appl")?.Value))
                throw new FaultException("appl missing");
        }

        private static byte[] Content(XElement contenuto)
        {
            return Convert.FromBase64String(contenuto?.Value ?? "");
        }

        /// <summary>
        ///     The operator's signature: null (refused) for a document declared PDF whose content is not a PDF.
        /// </summary>
        private byte[] Sign(bool declaredPdf, byte[] content)
        {
            if (declaredPdf && !Encoding.ASCII.GetString(content.Take(5).ToArray()).Equals("%PDF-"))
                return null;
            var cms = new SignedCms(new ContentInfo(content), false);
            cms.ComputeSignature(new CmsSigner(_certificate) { DigestAlgorithm = new Oid("2.16.840.1.101.3.4.2.1") });
            return cms.Encode();
        }
    }
}
