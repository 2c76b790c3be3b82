using System.Xml.Serialization;

namespace SignHelper.Siss
{
    [XmlRoot(Namespace ="", IsNullable =false)]
    public class ResponseBodyOttieniDocumentoFirmato
    {
        [XmlElement(ElementName = "Fault")]
        public SoapFault Fault { get; set; }
        [XmlElement(ElementName = "OttieniDocumentoFirmatoResponse")]
        public OttieniDocumentoFirmatoResponse OttieniDocumentoFirmatoResponse { get; set; }
    }
}
