/*
 * Builds the SA.ottieniDocumentoFirmato request: a param holding dati, which holds inizioLotto and
 * fineLotto integers and a documento naming the identificativoDocumento to fetch. Constructors
 * create param, dati and documento, so only the values need setting. Unlike the SISSWAY requests,
 * RequestParameters returns Param rather than the object itself, and the root attributes declare
 * dataSetVersion 2.0.
 */
using System;
using System.Xml.Serialization;

namespace SignHelper.Siss {
    [SerializableAttribute()]
    [XmlType(AnonymousType=true, Namespace="http://www.crs.lombardia.it/schemas/CRS-SISS/SA/2009-01/ottieniDocumentoFirmato/")]
    [XmlRoot("SA.ottieniDocumentoFirmato", Namespace="http://www.crs.lombardia.it/schemas/CRS-SISS/SA/2009-01/ottieniDocumentoFirmato/", IsNullable=false)]
    public class OttieniDocumentoFirmato : SoapRequestData {
        [XmlElement(ElementName = "param")]
        public OttieniDocumentoFirmatoParam Param { get; set; }

        /// <summary>
        /// Building Param here, together with the constructors below, lets
        /// Param.Dati.Documento.IdentificativoDocumento be set right away.
        /// </summary>
        public OttieniDocumentoFirmato() {
            this.Param = new OttieniDocumentoFirmatoParam();
        }

        /// <summary>
        /// The m prefix is bound by the attribute string that RootElementAttributes returns.
        /// </summary>
        protected override string RootElementName() {
            return @"m:SA.ottieniDocumentoFirmato";
        }

        protected override string RootElementAttributes() {
            return @"xmlns:m=""http://www.crs.lombardia.it/schemas/CRS-SISS/SA/2009-01/ottieniDocumentoFirmato/"" dataSetVersion = ""2.0""";
        }

        protected override object RequestParameters() {
            return this.Param;
        }
    }

    [XmlRoot("param")]
    public class OttieniDocumentoFirmatoParam {
        public OttieniDocumentoFirmatoParam() {
            this.Dati = new OttieniDocumentoFirmatoDati();
        }
        [XmlElement(ElementName = "dati")]
        public OttieniDocumentoFirmatoDati Dati { get; set; }
    }

    [XmlRoot("dati")]
    public class OttieniDocumentoFirmatoDati {
        /// <summary>
        /// Both bounds are ints, so both are always written, as 0 unless set.
        /// </summary>
        [XmlElement(ElementName = "inizioLotto")]
        public int InizioLotto { get; set; }
        [XmlElement(ElementName = "fineLotto")]
        public int FineLotto { get; set; }
        [XmlElement(ElementName = "documento")]
        public OttieniDocumentoFirmatoDatiDocumento Documento { get; set; }

        public OttieniDocumentoFirmatoDati() {
            this.Documento = new OttieniDocumentoFirmatoDatiDocumento();
        }
    }

    [XmlRoot("documento")]
    public class OttieniDocumentoFirmatoDatiDocumento {
        [XmlElement(ElementName = "identificativoDocumento")]
        public string IdentificativoDocumento { get; set; }
    }
}
