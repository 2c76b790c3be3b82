/*
 * Maps the SOAP body returned for a firmaMarcaDocumenti call onto objects, with
 * ResponseBodyFirmaMarcaDocumenti holding either the namespaced response element or a Fault. The
 * response carries an overall esito, optional error code and text, and a flat list of exceptions.
 * Its documenti list has one entry per document, reporting the id, an outcome, the type, the
 * signature kind and both the original and the signed content.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace SignHelper.Siss {
    // ----------------------------------------------------------------------------------------
    // ---- Response to FirmaMarcaDocumenti --------------------------------------------------
    // ----------------------------------------------------------------------------------------
    public class ResponseBodyFirmaMarcaDocumenti {
        /// <summary>
        /// Nothing creates these two members, so whichever element is absent stays null and callers
        /// can test which one arrived.
        /// </summary>
        [XmlElement(ElementName = "REF.firmaMarcaDocumentiResponse", Namespace = "http://santer.it/schemas/SISSWAY/2007-01/firmaMarcaDocumenti/", IsNullable = true)]
        public FirmaMarcaDocumentiResponse FirmaMarcaDocumentiResponse { get; set; }
        [XmlElement(ElementName = "Fault", IsNullable = true)]
        public ResponseBodyFaultResponse Fault { get; set; }
    }
    public class FirmaMarcaDocumentiResponse {
        [XmlElement(ElementName = "esito", Namespace = "", IsNullable = false)]
        public string Esito { get; set; }

        [XmlElement(ElementName = "documenti", Namespace = "")]
        public ListaDocumentiSissway Documenti { get; set; }

        [XmlElement("codiceErrore")]
        public string CodiceErrore { get; set; }

        [XmlElement("descErrore")]
        public string DescErrore { get; set; }

        /// <summary>
        /// With no XmlArray, each listaEccezioni element becomes one array item rather than a
        /// wrapper that holds items.
        /// </summary>
        [XmlElement("listaEccezioni")]
        public Eccezione[] Eccezioni { get; set; }
    }

    [XmlRoot(ElementName = "documenti")]
    public class ListaDocumentiSissway {

        /// <summary>
        /// A documenti element with no documento children still yields an empty list here.
        /// Documenti on the response stays null if the element is missing.
        /// </summary>
        public ListaDocumentiSissway() {
            this.Documento = new List<DocumentoResponse>();
        }

        [XmlElement(ElementName = "documento")]
        public List<DocumentoResponse> Documento { get; set; }
    }

    [XmlRoot("documento")]
    public class DocumentoResponse {
        [XmlElement(ElementName = "identificativoDocumento", Namespace = "", IsNullable = true)]
        public string IdentificativoDocumento { get; set; }

        [XmlElement(ElementName = "esitoOperazione", Namespace = "")]
        public OperationResult EsitoOperazione { get; set; }

        [XmlElement(ElementName = "tipoDocumento", Namespace = "", IsNullable = true)]
        public string TipoDocumento { get; set; }

        [XmlElement(ElementName = "tipoFirma", Namespace = "")]
        public TipoFirma TipoFirma { get; set; }

        [XmlElement(ElementName = "contenuto", Namespace = "", IsNullable = true)]
        public string Contenuto { get; set; }

        [XmlElement(ElementName="contenutoFirmato", Namespace="", IsNullable=true)]
        public string ContenutoFirmato { get; set; }
    }
}
