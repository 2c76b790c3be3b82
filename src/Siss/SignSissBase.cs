/*
 * Signs a batch of documents through a two-phase SOAP exchange, with one call per document in each
 * phase. DoSign first reads every input file into a RichiediFirmaDocumento request and sends them
 * in order, marking the first with InizioLotto and the last with FineLotto. Any failed or rejected
 * submission aborts the batch. It then sends one OttieniDocumentoFirmato call per submitted
 * document, with the same batch markers, and handles each answer separately. EnvelopeXML wraps
 * each body, built by SoapRequestData.ToString, in an envelope that carries an AppContext header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using SignHelper;
using System.Collections;
using System.IO;
using log4net;
using SignHelper.Common;
using SignHelper.Common.Interfaces;
using System.Xml.Serialization;

namespace SignHelper.Siss
{
    public abstract class SignSissBase : SignSissCommonBase
    {
        /// <summary>
        /// Logger under the fixed name "SignHelper" rather than the class name.
        /// </summary>
        private static readonly ILog log =
LogManager.GetLogger("SignHelper");


        /// <summary>
        /// reqs keeps only the documents whose file was read. The second phase iterates over it, so
        /// a document that fails here is neither submitted nor fetched.
        /// </summary>
        protected void DoSign(IEnumerable<SignObjectSiss> objs)
        {
            List<RichiediFirmaDocumento> reqs = new List<RichiediFirmaDocumento>();
            try
            {
                // A missing or duplicate ID, for example "A", "B", "A", throws before any file is
                // read, and the outer catch faults every object with GenericError.
                if (objs.Any(o => o.ID == null || string.IsNullOrWhiteSpace(o.ID)))
                {
                    throw new Exception("Some IDs are not been specified");
                }
                else if (objs.GroupBy(o => o.ID).Where(g => g.Count() > 1).Count() > 0)
                {
                    throw new Exception("Some IDs are duplicated");
                }

                for (int i = 0; i < objs.Count(); i++)
                {
                    var obj = objs.ElementAt(i);
                    // The request tree is built explicitly down to Documento. TipoDocumento is set
                    // only when the input file exists.
                    var req = new RichiediFirmaDocumento();
                    req.Param = new RichiediFirmaDocumentoParam();
                    req.Param.Dati = new RichiediFirmaDocumentoDati();
                    req.Param.Dati.Documento = new RichiediFirmaDocumentoDocumento
                    {
                        IdentificativoDocumento = obj.ID,
                        TipoFirma = TipoFirma.LEGALE_OPERATORE,
                    };
                    try
                    {
                        // ".pdf" in any case gives FormatoIT.PDF and any other extension gives
                        // TESTO. A nonexistent path skips this check and fails at the FileStream
                        // below.
                        if (File.Exists(obj.FilenameInput))
                        {
                            string ext = Path.GetExtension(obj.FilenameInput);
                            if (ext == null || ext.Equals(".pdf", StringComparison.OrdinalIgnoreCase))
                            {
                                req.Param.Dati.Documento.TipoDocumento = FormatoIT.PDF;
                            }
                            else
                            {
                                req.Param.Dati.Documento.TipoDocumento = FormatoIT.TESTO;
                            }
                        }

                        using (var fs = new FileStream(obj.FilenameInput, FileMode.Open, FileAccess.Read))
                        {
                            using (var ms = new MemoryStream())
                            {
                                fs.CopyTo(ms);

                                req.Param.Dati.Documento.Contenuto = Convert.ToBase64String(ms.ToArray());
                            }
                        }

                        reqs.Add(req);
                    }
                    catch (Exception e)
                    {
                        // Read failures are reported as DownloadError, and the loop goes on with
                        // the next object.
                        NotifyFaulted(obj, SignError.DownloadError, e.Message);
                    }
                }

                //the request overall is sorted as
                /* 
                 *     inizioLotto (1)
                 *         doc1
                 *     fineLotto (0)
                 *     
                 *     inizioLotto (0)
                 *         doc2
                 *     fineLotto (0)
                 *     
                 *     inizioLotto (0)
                 *         doc3
                 *     fineLotto (1)
                 */
                for (int i = 0; i < reqs.Count; i++)
                {
                    // With a single document, both InizioLotto and FineLotto are 1 on the same
                    // request.
                    var req = reqs[i];

                    int? timeoutInSeconds = null;
                    if (i == 0)
                    {
                        //development of example didn't set the zero value but let the default 
                        req.Param.Dati.InizioLotto = 1;
                    }
                    else
                    {
                        req.Param.Dati.InizioLotto = 0;
                    }

                    if (i == reqs.Count - 1) //last
                    {
                        req.Param.Dati.FineLotto = 1;
                    }
                    else
                    {
                        req.Param.Dati.FineLotto = 0;

                        // Only non-last requests set the timeout explicitly. The last keeps null,
                        // which CallWebService replaces with TimeoutInSeconds, so every call uses
                        // the same value.
                        timeoutInSeconds = TimeoutInSeconds;
                    }


                    var reqStr = this.EnvelopeXML<RichiediFirmaDocumento>(req);
                    log.DebugFormat(">> RichiestaFirmaDocumento Request - URL: {0}\n\n{1}", 
                                            this.URL, this.FormatXml(reqStr));
                    // A failed call returns null, which ParseResponse rejects by throwing, and the
                    // batch ends in the outer catch.
                    string resp = CallWebService(URL, reqStr, timeoutInSeconds);
                    log.DebugFormat("<< RichiestaFirmaDocumento Response\n\n{0}", 
                                          this.FormatXml(resp));
                    var SOAPresp = this.ParseResponse<ResponseBodyRichiestaFirmaDocumento>(resp);
                    log.DebugFormat("Fine chiamata a RichiestaFirmaDocumento\n\n{0}", SOAPresp?.Body);
                    // A null response, a fault or an EsitoNegativo aborts the remaining
                    // submissions and skips the second phase, because the exception leaves both
                    // loops.
                    if (SOAPresp == null)
                    {
                        throw new Exception("No response from WS");
                    }
                    else if (SOAPresp.Body?.Fault != null)
                    {
                        throw new Exception("Fault in WS request: " + SOAPresp.Body.Fault.FaultString);
                    }
                    else if (SOAPresp.Body?.RichiediFirmaDocumentoResponse?.Param?.EsitoNegativo != null)
                    {
                        throw new Exception("Error returned from WS: " + 
                            SOAPresp.Body.RichiediFirmaDocumentoResponse.Param.EsitoNegativo.DescErrore);
                    }
                }

                //once we sent all the requests we process the responses with the respective requests sent
                //using the id to do mapping
                log.Debug("Inizio richieste OttieniDocumentoFirmato");
                // Runs only after every submission was accepted. Each document is looked up by the
                // ID stored in its request, so objs must still contain that ID.
                for (int i = 0; i < reqs.Count; i++)
                {
                    var richiediFirma = reqs[i];
                    var obj = objs.Where(x => 
                                    x.ID == richiediFirma.Param.Dati.Documento.IdentificativoDocumento).First();
                    // The fetch request carries only the ID and the batch flags, with no content.
                    var req = new OttieniDocumentoFirmato();
                    req.Param = new OttieniDocumentoFirmatoParam();
                    req.Param.Dati = new OttieniDocumentoFirmatoDati();

                    // Batch flags follow the same first and last rule as in the submission phase.
                    if (i == 0)
                    {
                        req.Param.Dati.InizioLotto = 1;
                    }
                    else
                    {
                        req.Param.Dati.InizioLotto = 0;
                    }

                    if (i == reqs.Count - 1) //last
                    {
                        req.Param.Dati.FineLotto = 1;
                    }
                    else
                    {
                        req.Param.Dati.FineLotto = 0;
                    }
                    req.Param.Dati.Documento = new OttieniDocumentoFirmatoDatiDocumento();
                    req.Param.Dati.Documento.IdentificativoDocumento = obj.ID;

                    string reqStr = this.EnvelopeXML<OttieniDocumentoFirmato>(req);

                    log.DebugFormat(">> OttieniDocumentoFirmato Request - URL: {0}\n\n{1}", 
                                this.URL, this.FormatXml(reqStr));

                    // Unlike the first phase, every fetch passes TimeoutInSeconds explicitly.
                    string resp = CallWebService(URL, reqStr,TimeoutInSeconds);
                    log.DebugFormat("<< OttieniDocumentoFirmato Response\n\n{0}", 
                                  this.FormatXml(resp));
                    var ResultResponse = this.ParseResponse<ResponseBodyOttieniDocumentoFirmato>(resp);
                    log.DebugFormat("Fine chiamata a OttieniDocumentoFirmato\n\n{0}", ResultResponse?.Body);
                    if (ResultResponse == null)
                    {
                        NotifyFaulted(obj, SignError.GenericError, 
                                            string.Format("No response received for file {0}", 
                                            obj.ID));
                    }
                    //Se la response contiene un Fault da la sottoeccezione.
                    //Se non c'è è andata a buon fine e si può estrarre la firma e salvarla nel percorso di output o nello stream di output.
                    else if (ResultResponse.Body?.OttieniDocumentoFirmatoResponse != null)
                    {
                        var result = ResultResponse.Body.OttieniDocumentoFirmatoResponse.Param;
                        // Only FIRMA_OK stores the signed content. Any other outcome is reported
                        // as NoSign for this object alone, and the loop continues.
                        if (result.Dati.EsitoOperazione == EsitoOperazioneOttieniDocumento.FIRMA_OK)
                        {
                            // ManageSignOk decodes the Base64 ContenutoFirmato and writes it to
                            // FilenameOutput when that is set and not a URI, otherwise into Data,
                            // then notifies success.
                            ManageSignOk(result.Dati.DocumentoFirmato.ContenutoFirmato, ref obj);
                        }
                        else
                        {
                            NotifyFaulted(obj, SignError.NoSign, "Sign refused");
                        }
                    }
                    else if (ResultResponse.Body?.Fault != null)
                    {
                        // A fault here affects only this object, unlike a fault in the submission
                        // phase.
                        NotifyFaulted(obj, SignError.NoSign, ResultResponse.Body.Fault.FaultString);
                    }
                    else
                    {
                        // A body with neither a response nor a fault is still reported, so each
                        // fetched object gets an outcome.
                        NotifyFaulted(obj, SignError.NoSign, "Unexpected response");
                    }
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Exception: {0}\n\n{1}", e.Message, e.StackTrace);
                log.Error("LogException", e);
                // Every object is faulted with GenericError, including any already reported during
                // this call.
                foreach (var obj in objs)
                {
                    NotifyFaulted(obj, SignError.GenericError, e.Message);
                }
            }
            finally { this.NotifyCompleted(); }

        }


        /// <summary>
        ///     Create a whole xml file envelope for the soap request,
        ///     including <Envelope>, <Header> and <Body>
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
                    "xmlns:xsd=\"http://www.w3.org/1999/XMLSchema\" " +
                    "xmlns:xsi=\"http://www.w3.org/1999/XMLSchema-instance\" " +
                    "SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\">" +
                    "<SOAP-ENV:Header><AppContext><Request clientProd = \"Example.Client\" " +
                    "clientVer = \"{1}\" /></AppContext></SOAP-ENV:Header>" +
                    "<SOAP-ENV:Body>" +
                    "{0}" +
                    "</SOAP-ENV:Body>" +
                    "</SOAP-ENV:Envelope>"
                    ,
                    xmlData.ToString(), VersionShort());

            // Unlike the other envelope builders, the body comes from SoapRequestData.ToString,
            // which adds the root element from RootElementName and RootElementAttributes. The
            // header sends clientVer from VersionShort, which returns "1.0.0".
            return request;
        }


    }
}
