/*
 * Signs a batch of documents with a single FirmaMarcaDocumenti SOAP call. DoSign validates IDs,
 * reads each input file into a Documento as Base64 and wraps the whole request through EnvelopeXML
 * and SerializeRequest. It posts the request with the default TimeoutInSeconds and matches each
 * returned document to its object by ID. A failure to validate, call or parse faults every object
 * with GenericError, and NotifyCompleted runs in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using SignHelper;
using System.Collections;
using System.IO;
using log4net;
using SignHelper.Common;
using SignHelper.Common.Interfaces;
using System.Xml.Serialization;
using System.Xml;

namespace SignHelper.Siss
{
    public abstract class SignSissWayBase : SignSissCommonBase
    {
        /// <summary>
        /// Serializes without a declaration or indentation. The empty qualified name drops the
        /// default xsi and xsd declarations, and prefix m is bound to the namespace from
        /// Namespace().
        /// </summary>
        private string SerializeRequest<T>(T xmlData) where T : SoapRequestData
        {
            var serSettings = new XmlWriterSettings
            {
                Indent = false,
                NewLineHandling = NewLineHandling.None,
                OmitXmlDeclaration = true
            };
            var emptyNamepsaces = new XmlSerializerNamespaces(new[] {XmlQualifiedName.Empty});
           
            emptyNamepsaces.Add("m", xmlData.Namespace());
            XmlSerializer s = new XmlSerializer(xmlData.GetType());

            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlTextWriter.Create(textWriter, serSettings))
                {
                    s.Serialize(xmlWriter, xmlData, emptyNamepsaces);
                    return textWriter.ToString();
                }
            }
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
            // The body goes into a SOAP 1.1 envelope with no header.
            return request;
        }






        protected void DoSign(IEnumerable<SignObjectSiss> objs)
        {
            FirmaMarcaDocumenti req=new FirmaMarcaDocumenti();
            req.Appl = Appl;
            try
            {
                // A missing or duplicate ID, for example "A", "B", "A", throws before any file is
                // read, and the catch faults every object.
                if (objs.Any(o => o.ID == null || string.IsNullOrWhiteSpace(o.ID)))
                {
                    throw new Exception("Some IDs are not been specified");
                }
                else if (objs.GroupBy(o => o.ID).Where(g => g.Count() > 1).Count() > 0)
                {
                    throw new Exception("Some IDs are duplicated");
                }
                // objs is enumerated again by Count() and ElementAt(i), so it must yield the same
                // items in the same order each time.
                for (int i = 0; i < objs.Count(); i++)
                {
                    var obj = objs.ElementAt(i);
                    var documento = new Documento();
                    documento.IdentificativoDocumento = obj.ID;
                    documento.TipoFirma = TipoFirma.LEGALE_OPERATORE;
                    documento.FirmaMarca = FirmaMarca.FIRMA;
                    documento.FlagFirmato = "FALSE";
                    try
                    {
                        // The extension decides only TipoDocumento: ".pdf" in any case gives "PDF"
                        // and other extensions give "TESTO". A nonexistent path fails when opened
                        // below and is caught.
                        if (File.Exists(obj.FilenameInput))
                        {
                            string ext = Path.GetExtension(obj.FilenameInput);
                            if (ext == null || ext.Equals(".pdf", StringComparison.OrdinalIgnoreCase))
                            {
                                documento.TipoDocumento = "PDF";
                            }
                            else
                            {
                                documento.TipoDocumento = "TESTO";
                            }
                        }
                        using (var fs = new FileStream(obj.FilenameInput, FileMode.Open, FileAccess.Read))
                        {
                            using (var ms = new MemoryStream())
                            {
                                fs.CopyTo(ms);
                                documento.Contenuto = Convert.ToBase64String(ms.ToArray());
                            }
                        }

                        req.documenti.Documento.Add(documento);
                    }
                    catch (Exception e)
                    {
                        // A read failure faults only this object, which is left out of the
                        // request.
                        NotifyFaulted(obj, SignError.NoSign,
                            e.Message);
                    }
                }

                string reqStr = this.EnvelopeXML<FirmaMarcaDocumenti>(req);
                // CallWebService uses TimeoutInSeconds here. On failure it returns null, which
                // ParseResponse rejects by throwing, so the catch faults every object.
                var soapResp = ParseResponse<ResponseBodyFirmaMarcaDocumenti>(
                                        CallWebService(URL, reqStr));

                // Only a fault or a FirmaMarcaDocumentiResponse leads to notifications. A body
                // with neither leaves the objects without an individual outcome.
                if (soapResp == null)
                {
                    throw new Exception("No response received");
                }
                else if (soapResp.Body?.Fault != null)
                {
                    throw new Exception(string.Format("Fault received {0} - {1}",
                                                      soapResp.Body.Fault.FaultCode,
                                                      soapResp.Body.Fault.FaultString));
                }
                else if (soapResp.Body?.FirmaMarcaDocumentiResponse != null)
                {
                    var result = soapResp.Body.FirmaMarcaDocumentiResponse;

                    foreach (var documento in result.Documenti.Documento)
                    {
                        // First() throws if the response carries an ID not among objs, which sends
                        // the batch to the catch.
                        var obj = objs.Where(x => x.ID ==
                                        documento.IdentificativoDocumento)
                                        .First();
                        // OK passes ContenutoFirmato to ManageSignOk, and any other outcome is
                        // NoSign. Objects that were sent but are missing from the response get no
                        // individual notification.
                        if (documento.EsitoOperazione == OperationResult.OK)
                        {
                            //firmato
                            ManageSignOk(documento.ContenutoFirmato, ref obj);
                        }
                        else
                        {
                            NotifyFaulted(obj, SignError.NoSign, "Sign refused");
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // Every object is faulted with GenericError, including any already faulted or
                // signed earlier in the call.
                foreach (var obj in objs)
                {
                    NotifyFaulted(obj, SignError.GenericError, e.Message);
                }
            }
            finally { this.NotifyCompleted(); }
        }


    }
}
