using System.Xml.Serialization;

namespace SignHelper.Siss
{
    /// <summary>
    /// Rappresenta il body del ottienidocumentofirmato 
    /// </summary>
    [XmlRoot(ElementName ="OttieniDocumentoFirmato")]
    public class OttieniDocumentoFirmato : SoapRequestData
    {
        [XmlElement(ElementName = "param", IsNullable = false)]
        public OttieniDocumentoFirmatoParam Param { get; set; }


        protected override string RootElementName()
        {
            return "OttieniDocumentoFirmato";
        }

        protected override string RootElementAttributes()
        {
            return "";
        }

        protected override object RequestParameters()
        {
            return this.Param;
        }
    }

    [XmlType("")]
    public class OttieniDocumentoFirmatoParam
    {
        [XmlElement("dati",IsNullable =false)]
        public OttieniDocumentoFirmatoDati Dati { get; set; }
    }
    
    [XmlType("")]
    public class OttieniDocumentoFirmatoDati
    {
        [XmlElement(ElementName="inizioLotto", IsNullable = false)]
        public int InizioLotto { get; set; } = 1;
        [XmlElement(ElementName = "fineLotto", IsNullable = false)]
        public int FineLotto { get; set; } = 0;

        [XmlElement(ElementName = "documento", IsNullable = false)]
        public OttieniDocumentoFirmatoDatiDocumento Documento { get; set; }
    }

    [XmlType("")]
    public class OttieniDocumentoFirmatoDatiDocumento
    {
        /// <summary>
        /// Codice identificativo univoco del documento da firmare
        /// </summary>
        [XmlElement(ElementName="identificativoDocumento",
            IsNullable = false)]
        public string IdentificativoDocumento { get; set; }
    }
}
