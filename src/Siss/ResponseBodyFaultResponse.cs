/*
 * Maps a SOAP Fault: faultcode and faultstring, plus a detail that nests a faultDetail holding an
 * error code and error stack text.
 */
using System.Xml.Serialization;

namespace SignHelper.Siss {
    public class ResponseBodyFaultResponse {
        /// <summary>
        /// Namespace is empty because SOAP 1.1 fault children are unqualified. Fault itself is
        /// matched by the enclosing body types.
        /// </summary>
        [XmlElement(ElementName = "faultcode", Namespace = "")]
        public string FaultCode { get; set; }
        [XmlElement(ElementName = "faultstring", Namespace = "")]
        public string FaultString { get; set; }
        [XmlElement(ElementName = "detail", Namespace = "")]
        public ResponseBodyFaultResponseDetail Detail { get; set; }
    }

    public class ResponseBodyFaultResponseDetail {
        [XmlElement(ElementName = "faultDetail", Namespace = "")]
        public ResponseBodyFaultResponseFaultDetail FaultDetail { get; set; }
    }

    public class ResponseBodyFaultResponseFaultDetail {
        [XmlElement(ElementName = "errorCode", Namespace = "")]
        public string ErrorCode { get; set; }
        [XmlElement(ElementName = "errorStack", Namespace = "")]
        public string ErrorStack { get; set; }
    }
}
