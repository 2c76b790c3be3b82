using System.Xml.Serialization;

namespace SignHelper.Siss
{
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class ResponseBodyRichiestaFirmaDocumento
    {
        [XmlElement("RichiediFirmaDocumentoResponse")]
        public RichiediFirmaDocumentoResponse RichiediFirmaDocumentoResponse { get; set; }
            
        [XmlElement("Fault")]
        public SoapFault Fault { get; set; }

    }
}
