/*
 * Maps the reply to an SA.ottieniDocumentoFirmato call. The body holds the namespaced response or
 * a Fault. The response nests param and then datiRisposta, which holds an outcome, the document id
 * and a documentoFirmato with the document type, the signature kind and the signed content.
 */
using System.Xml.Serialization;

namespace SignHelper.Siss {
    public class ResponseBodyOttieniDocumentoFirmato {
        /// <summary>
        /// Only the element present in the body is filled, and the other stays null.
        /// </summary>
        [XmlElement(ElementName = "SA.ottieniDocumentoFirmatoResponse", Namespace = "http://www.crs.lombardia.it/schemas/CRS-SISS/SA/2009-01/ottieniDocumentoFirmato/", IsNullable = true)]
        public OttieniDocumentoFirmatoResponse OttieniDocumentoFirmatoResponse { get; set; }
        [XmlElement(ElementName = "Fault", IsNullable = true)]
        public ResponseBodyFaultResponse Fault { get; set; }
    }

    public class OttieniDocumentoFirmatoResponse {
        /// <summary>
        /// Each level builds the next in its constructor, and the serializer keeps those objects
        /// when an element is missing. So Param, Dati and DocumentoFirmato are non-null even in a
        /// reply that lacks them, and callers should check inner values such as ContenutoFirmato
        /// instead.
        /// </summary>
        public OttieniDocumentoFirmatoResponse() {
            this.Param = new OttieniDocumentoFirmatoResponseParam();
        }
        [XmlElement(ElementName = "param", Namespace = "", IsNullable = false)]
        public OttieniDocumentoFirmatoResponseParam Param { get; set; }
    }

    [XmlRoot("param", Namespace = "", IsNullable = false)]
    public class OttieniDocumentoFirmatoResponseParam {
        public OttieniDocumentoFirmatoResponseParam() {
            this.Dati = new OttieniDocumentoFirmatoResponseDati();
        }
        [XmlElement(ElementName = "datiRisposta", Namespace = "")]
        public OttieniDocumentoFirmatoResponseDati Dati { get; set; }
    }

    [XmlRoot("datiRisposta", Namespace = "")]
    public class OttieniDocumentoFirmatoResponseDati {
        public OttieniDocumentoFirmatoResponseDati() {
            this.DocumentoFirmato = new DocumentoFirmato();
        }
        [XmlElement(ElementName = "esitoOperazione")]
        public EsitoOperazioneOttieniDocumento EsitoOperazione { get; set; }
        [XmlElement(ElementName = "identificativoDocumento")]
        public string IdentificativoDocumento { get; set; }
        [XmlElement(ElementName = "documentoFirmato")]
        public DocumentoFirmato DocumentoFirmato { get; set; }
    }

    [XmlRoot("documentoFirmato")]
    public class DocumentoFirmato {
        [XmlElement(ElementName = "tipoDocumento")]
        public FormatoIT TipoDocumento { get; set; }
        [XmlElement(ElementName = "tipoFirma")]
        public TipoFirma TipoFirma { get; set; }
        [XmlElement(ElementName = "contenutoFirmato")]
        public string ContenutoFirmato { get; set; }
    }
}
