using System.Xml.Serialization;

namespace SignHelper.Siss
{
    /// <summary>
    /// Rappresenta il body del richiedifirmadocumento
    /// </summary>
    [XmlRoot(ElementName = "RichiediFirmaDocumento")]
    public class RichiediFirmaDocumento : SoapRequestData
    {
        public RichiediFirmaDocumentoParam Param { get; set; }

        protected override string RootElementName()
        {
            return "m:RichiediFirmaDocumento";
        }

        protected override string RootElementAttributes()
        {
            return "";
        }

        protected override object RequestParameters()
        {
            return this.Param;
        }

        public override string Namespace()
        {
            return "http://tempuri.org";
        }
    }

    [XmlType(TypeName = "")]
    public class RichiediFirmaDocumentoParam
    {
        [XmlElement(ElementName="dati",IsNullable =false)]
        public RichiediFirmaDocumentoDati Dati { get; set; }
    }

    [XmlType(TypeName = "")]
    public class RichiediFirmaDocumentoDati
    {
        [XmlElement(ElementName="inizioLotto", IsNullable = false)]
        public int InizioLotto { get; set; } = 1;
        [XmlElement(ElementName = "fineLotto", IsNullable = false)]
        public int FineLotto { get; set; } = 0;

        [XmlElement(ElementName="documento", IsNullable =false)]
        public RichiediFirmaDocumentoDocumento Documento { get; set; }
    }

    [XmlType(TypeName ="")]
    public class RichiediFirmaDocumentoDocumento
    {
        /// <summary>
        /// Codice identificativo univoco del documento da firmare
        /// </summary>
        [XmlElement(ElementName = "identificativoDocumento",
                IsNullable = false)]
        public string IdentificativoDocumento { get; set; }
        /// <summary>
        /// Firma Autografa (OTP) o Legale
        /// </summary>
        [XmlElement(ElementName = "tipoFirma", IsNullable = false)]
        public TipoFirma TipoFirma { get; set; }
        /// <summary>
        /// Formato del documento da firmare (PDF o TESTO)
        /// </summary>
        [XmlElement(ElementName = "tipoDocumento", IsNullable = false)]
        public FormatoIT TipoDocumento { get; set; }
        /// <summary>
        /// Contenuto del documento da firmare. Il contenuto del documento deve essere rappresentato in formato
        /// Base64.
        /// </summary>
        [XmlElement(ElementName="contenuto", IsNullable =false)]
        public string Contenuto { get; set; }
    }
}
