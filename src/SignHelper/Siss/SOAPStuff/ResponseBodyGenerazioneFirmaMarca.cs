using System;
using System.Xml.Serialization;
namespace SignHelper.Siss
{
    [Serializable]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class ResponseBodyGeneraFirmaMarca
    {
        public ResponseBodyGeneraFirmaMarca()
        {
        }

        [XmlElement("GeneraFirmaMarcaResponse")]
        public GeneraFirmaMarcaResponse GeneraFirmaMarcaResponse { get; set; }

        [XmlElement("Fault")]
        public SoapFault Fault { get; set; }
    }
}
