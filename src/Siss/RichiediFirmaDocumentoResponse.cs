/*
 * Holds both sides of the SA.richiediFirmaDocumento call. The request nests param, then dati, then
 * documento, where documento carries the id, a FormatoIT type, a signature kind and the content.
 * Its root attributes declare dataSetVersion 2.0, and RequestParameters hands over Param. The
 * reply body holds either the namespaced response or a Fault. The response param holds
 * datiRisposta with a document id and, on a negative outcome, an esitoNegativo.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace SignHelper.Siss {
    // ----------------------------------------------------------------------------------------
    // ---- Response to RichiediFirmaDocumento -------------------------------------------------
    // ----------------------------------------------------------------------------------------
    public class ResponseBodyRichiestaFirmaDocumento {
        /// <summary>
        /// Elements missing from the body leave these null, so a Fault reply has
        /// RichiediFirmaDocumentoResponse null and Fault set.
        /// </summary>
        [XmlElement(ElementName = "SA.richiediFirmaDocumentoResponse", Namespace = "http://www.crs.lombardia.it/schemas/CRS-SISS/SA/2009-01/richiediFirmaDocumento/", IsNullable = true)]
        public RichiediFirmaDocumentoResponse RichiediFirmaDocumentoResponse { get; set; }
        [XmlElement(ElementName = "Fault", IsNullable = true)]
        public ResponseBodyFaultResponse Fault { get; set; }
    }

    public class RichiediFirmaDocumentoResponse {
        /// <summary>
        /// Param and Dati are built in advance, and the serializer keeps them when elements are
        /// missing. A reply containing only esitoNegativo therefore still has a non-null Dati, with
        /// a null IdentificativoDocumento.
        /// </summary>
        public RichiediFirmaDocumentoResponse() { this.Param = new RichiediFirmaDocumentoResponseParam(); }
        [XmlElement(ElementName = "param", Namespace = "")]
        public RichiediFirmaDocumentoResponseParam Param { get; set; }
    }

    [XmlRoot("param", IsNullable = false)]
    public class RichiediFirmaDocumentoResponseParam {
        [XmlElement("datiRisposta")]
        public RichiediFirmaDocumentoDatiRisposta Dati { get; set; }
        /// <summary>
        /// The constructor does not create it, so it is null unless the reply contains
        /// esitoNegativo, and callers can test it for a negative outcome.
        /// </summary>
        [XmlElement("esitoNegativo", IsNullable = true)]
        public EsitoNegativo EsitoNegativo;

        public RichiediFirmaDocumentoResponseParam() {
            this.Dati = new RichiediFirmaDocumentoDatiRisposta();
        }
    }

    [XmlRoot("datiRisposta")]
    public class RichiediFirmaDocumentoDatiRisposta {
        /// <summary>
        /// Uses the same element name as the document id that the OttieniDocumentoFirmato request
        /// sends.
        /// </summary>
        [XmlElement(ElementName = "identificativoDocumento")]
        public string IdentificativoDocumento { get; set; }
    }

    // ----------------------------------------------------------------------------------------
    // ---- Request to RichiediFirmaDocumento -------------------------------------------------
    // ----------------------------------------------------------------------------------------
    [SerializableAttribute()]
    [XmlType(AnonymousType=true, Namespace="http://www.crs.lombardia.it/schemas/CRS-SISS/SA/2009-01/richiediFirmaDocumento/")]
    [XmlRoot("SA.richiediFirmaDocumento", Namespace="http://www.crs.lombardia.it/schemas/CRS-SISS/SA/2009-01/richiediFirmaDocumento/", IsNullable=false)]
    public class RichiediFirmaDocumento : SoapRequestData {
        /// <summary>
        /// Unlike the other requests, no constructor creates Param here. It stays null until
        /// assigned, and RequestParameters returns whatever has been set.
        /// </summary>
        [XmlElement("param")]
        public RichiediFirmaDocumentoParam Param { get; set; }

        protected override object RequestParameters() {
            return Param;
        }

        protected override string RootElementName() {
            return @"m:SA.richiediFirmaDocumento";
        }

        protected override string RootElementAttributes() {
            return @"xmlns:m=""http://www.crs.lombardia.it/schemas/CRS-SISS/SA/2009-01/richiediFirmaDocumento/"" dataSetVersion = ""2.0""";
        }
    }
    [XmlRoot("param")]
    public class RichiediFirmaDocumentoParam {
        /// <summary>
        /// Builds dati, which in turn builds documento, so once Param is set the document fields
        /// can be filled right away.
        /// </summary>
        public RichiediFirmaDocumentoParam() {
            this.Dati = new RichiediFirmaDocumentoDati();
        }
        [XmlElement(ElementName = "dati")]
        public RichiediFirmaDocumentoDati Dati { get; set; }
    }
    [XmlRoot("dati")]
    public class RichiediFirmaDocumentoDati {
        /// <summary>
        /// Both are ints, so both are written, as 0 unless set.
        /// </summary>
        [XmlElement(ElementName = "inizioLotto")]
        public int InizioLotto { get; set; }
        [XmlElement(ElementName = "fineLotto")]
        public int FineLotto { get; set; }
        [XmlElement(ElementName = "documento")]
        public RichiediFirmaDocumentoDocumento Documento { get; set; }

        public RichiediFirmaDocumentoDati() {
            this.Documento = new RichiediFirmaDocumentoDocumento();
        }
    }
    [XmlRoot("documento")]
    public class RichiediFirmaDocumentoDocumento {
        [XmlElement(ElementName = "identificativoDocumento")]
        public string IdentificativoDocumento { get; set; }
        [XmlElement(ElementName = "tipoDocumento")]
        public FormatoIT TipoDocumento { get; set; }
        [XmlElement(ElementName = "tipoFirma")]
        public TipoFirma TipoFirma { get; set; }
        [XmlElement(ElementName = "contenuto")]
        public string Contenuto { get; set; }
    }
}
