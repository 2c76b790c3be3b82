/*
 * Deserialization target for a SOAP 1.1 response envelope: the Body element in the envelope
 * namespace is read into T, such as ResponseBodyFirmaMarcaDocumenti.
 */
using System;
using System.Xml.Serialization;

namespace SignHelper.Siss
{
    /// <summary>
    ///     Generic SOAP message
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    [XmlType(Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
    [XmlRoot(ElementName = "Envelope", 
        Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
    public class SoapResponse<T>
    {
        [XmlElement("Body")]
        public T Body { get; set; } 
    }
}
