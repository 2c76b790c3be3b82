/*
 * Builds one GeneraFirmaMarca SOAP request for a batch of documents, sends it and dispatches each
 * document's outcome. DoSign drives the sequence. GetSoapReq validates IDs, reads each input file
 * as Base64 and wraps the request through EnvelopeXML and SerializeRequest. CallWebService then
 * posts it with a 600-second timeout, and ManageResponse matches each returned document to its
 * object by ID. Objects are reported through NotifySigned or NotifyFaulted, and NotifyCompleted
 * runs in the finally block.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using log4net;
using SignHelper.Common;
using SignHelper.Common.Interfaces;

#endregion



namespace SignHelper.Siss
{
    public abstract class SignGenSissBase : SignSissCommonBase
    {
        /// <summary>
        ///     Dictionary of oscuramenti to specify for the request: key is the code, value is the flag
        ///     sent as 'S' or 'N'
        /// </summary>
        public Dictionary<int, bool> Oscuramento { get; set; } = 
                        new Dictionary<int, bool>();

        private static ILog log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Serializes without a declaration or indentation. The empty qualified name drops the
        /// default xsi and xsd declarations, and prefix m is bound to the namespace from
        /// Namespace(), so elements in that namespace carry the m: prefix.
        /// </summary>
        private string SerializeRequest<T>(T xmlData) where T : SoapRequestData
        {
            var settings = new XmlWriterSettings
            {
                Indent = false,
                NewLineHandling = NewLineHandling.None,
                OmitXmlDeclaration = true
            };
            var namespaces = new XmlSerializerNamespaces(new[] {XmlQualifiedName.Empty});

            namespaces.Add("m", xmlData.Namespace());
            XmlSerializer serializer = new XmlSerializer(xmlData.GetType());

            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, settings))
                {
                    serializer.Serialize(xmlWriter, xmlData, namespaces);
                    return textWriter.ToString();
                }
            }
        }


        /// <summary>
        /// Validation runs before any file is read, so a missing or duplicate ID throws for the
        /// whole batch, and DoSign's catch then reports every object with GenericError. A file read
        /// error instead faults only that object, which is left out of the request.
        /// </summary>
        public string GetSoapReq(IEnumerable<SignObjectSiss> objs)
        {
            var req=new GeneraFirmaMarca();
            req.Appl = Appl;
            if (objs.Any(o => o.ID == null || string.IsNullOrWhiteSpace(o.ID)))
            {
                throw new Exception("Some IDs are not been specified");
            }
            else if (objs.GroupBy(o => o.ID).Where(g => g.Count() > 1).Count()>0)
            {
                throw new Exception("Some IDs are duplicated");
            }

            // objs is enumerated again by Count() and ElementAt(i) on each pass, so this relies on
            // it yielding the same items in the same order every time.
            for (int i = 0; i < objs.Count(); i++)
            {
                var obj = objs.ElementAt(i);
                var documento = new documentiDocumento();
                documento.identificativoDocumento = obj.ID;
                documento.tipoFirma = TipoFirma.LEGALE_OPERATORE;
                documento.generaDao = "N";
                documento.firmaMarca = FirmaMarca.FIRMA;
                documento.listaDocumenti = new documentiDocumentoListaDocumenti();
                documento.listaDocumenti.documento = new documentiDocumentoListaDocumentiDocumento();
                try
                {
                    // Only the format depends on the extension, compared case-insensitively:
                    // "a.PDF" gives "PDF", while "a.txt" or no extension gives "TESTO". A path
                    // that does not exist skips this check, fails when opened below and lands in
                    // the catch.
                    if (File.Exists(obj.FilenameInput))
                    {
                        string ext = Path.GetExtension(obj.FilenameInput);
                        if (ext == null || ext.Equals(".pdf", StringComparison.OrdinalIgnoreCase))
                        {
                            documento.listaDocumenti.documento.formato = "PDF";
                        }
                        else
                        {
                            documento.listaDocumenti.documento.formato = "TESTO";
                        }
                    }
                    documento.listaDocumenti.documento.firmato = "FALSE";
                    using (var fs = new FileStream(obj.FilenameInput, FileMode.Open, FileAccess.Read))
                    {
                        using (var ms = new MemoryStream())
                        {
                            fs.CopyTo(ms);
                            documento.listaDocumenti.documento.contenuto = 
                                                        Convert.ToBase64String(ms.ToArray());
                        }
                    }

                    req.Documenti.Documento.Add(documento);
                }
                catch (Exception e)
                {
                    // The object is reported as NoSign, but the loop continues, so the request
                    // still goes out with the remaining documents.
                    NotifyFaulted(obj, SignError.NoSign, e.Message);
                }

            }

            // The list is filled only when the dictionary has entries. An entry 3 → true becomes
            // codiceCausaleOscuramento 3 with valoreOscuramento "S".
            if (this.Oscuramento.Count > 0)
            {
                req.Documenti.oscuramento = new List<documentiTipoOscuramento>();
                foreach (var oscu in Oscuramento)
                {
                    req.Documenti.oscuramento.Add(new documentiTipoOscuramento
                    {
                        codiceCausaleOscuramento = oscu.Key,
                        valoreOscuramento = (oscu.Value ? "S" : "N")
                    });
                }
            }

            // The body goes into a SOAP 1.1 envelope with no header.
            var strReq = this.EnvelopeXML(req);
            return strReq;
        }

        /// <summary>
        /// Expects the raw response text and the same objects passed to GetSoapReq. Null or empty
        /// text and a SOAP fault both throw, which DoSign turns into GenericError for every object.
        /// A body with neither a fault nor a GeneraFirmaMarcaResponse leaves every object
        /// unnotified here.
        /// </summary>
        public void ManageResponse(string resp, IEnumerable<SignObjectSiss> objs)
        {
            if (string.IsNullOrEmpty(resp))
                throw new Exception("No response received");

            var soapResp = this.ParseResponse<ResponseBodyGeneraFirmaMarca>(resp);
            if (soapResp == null)
            {
                throw new Exception("Response parsed as null");
            }

            //Se la response contiene un Fault da la sottoeccezione.
            //Se non c'è è andata a buon fine e si può estrarre la firma e salvarla nel percorso di output o nello stream di output.
            if (soapResp.Body?.Fault != null)
            {
                throw new Exception(string.Format("Fault received {0} - {1}",
                    soapResp.Body.Fault.FaultCode,
                    soapResp.Body.Fault.FaultString));
            }
            else if (soapResp.Body?.GeneraFirmaMarcaResponse != null)
            {
                var result = soapResp.Body.GeneraFirmaMarcaResponse;

                List<string> returnedIds = new List<string>();
                foreach (var documento in result.Documenti.Documento)
                {
                    // First() throws if the service returns an ID not among objs, and that
                    // exception propagates to the caller.
                    var obj = objs.Where(x => x.ID == documento.IdentificativoDocumento).First();
                    returnedIds.Add(documento.IdentificativoDocumento);
                    // OK passes the Base64 contenuto to ManageSignOk, which stores it to
                    // FilenameOutput or Data and notifies success; any other outcome is reported
                    // as NoSign.
                    if (documento.EsitoOperazione == OperationResult.OK)
                    {
                        //signed
                        ManageSignOk(documento.ListaDocumenti.documento.contenuto, ref obj);
                    }
                    else
                    {
                        NotifyFaulted(obj, SignError.NoSign, "Sign refused");
                    }
                }

                //Evaluate unexistent docs
                var listUnexisting = objs.Where(x => !returnedIds.Contains(x.ID));
                // Objects whose IDs the service did not return are faulted here, including any
                // skipped earlier because their file could not be read.
                foreach (var unexisting in listUnexisting)
                {
                    NotifyFaulted(unexisting, SignError.NoSign,
                                    "Document not included in Sissway response");
                }
            }
        }

        public void DoSign(IEnumerable<SignObjectSiss> objs)
        {
            try
            {
                log.DebugFormat("GeneraFirmaMarca for {0} objects", objs.Count());
                var reqStr = this.GetSoapReq(objs);
                log.DebugFormat(">> GeneraFirmaMarca Request - URL {0}\n\n{1}", 
                                this.URL, this.FormatXml(reqStr));
                // SISSWebClient applies the 600 seconds as a 600000 ms timeout. CallWebService
                // returns null on failure, and ManageResponse rejects that by throwing.
                string resp = CallWebService(URL, reqStr, 600);
                log.DebugFormat("<< GeneraFirmaMarca Response \n\n{0}", this.FormatXml(resp));
                
                ManageResponse(resp, objs);
            }
            catch (Exception e)
            {
                // Every object is then faulted with GenericError, whatever it was notified before.
                log.ErrorFormat("GeneraFirmaMarca Error: {0}" + "\nStackTrace: {1}", e.Message,
                    e.StackTrace);
                foreach (var obj in objs)
                {
                    NotifyFaulted(obj, SignError.GenericError, e.Message);
                }
            }
            finally { this.NotifyCompleted(); }
        }


        /// <summary>
        ///     Create a whole xml file envelope for the soap request,
        ///     including <Envelope> and <Body>
        /// </summary>
        /// <param name="xmlData">Nested app data to serialize</param>
        /// <returns></returns>
        private string EnvelopeXML<T>(T xmlData) where T : SoapRequestData
        {
            //build full soap envelope
            string request =
                string.Format(
                    "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>" +
                    "<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" " +
                    "xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\" " +
                    "xmlns:xsd=\"http://www.w3.org/1999/XMLSchema\" xmlns:xsi=\"http://www.w3.org/1999/XMLSchema-instance\" " +
                    "SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\">" +
                    "<SOAP-ENV:Body>" +
                    "{0}" +
                    "</SOAP-ENV:Body>" +
                    "</SOAP-ENV:Envelope>"
                    ,
                    SerializeRequest(xmlData));
            return request;
        }
    }
}
