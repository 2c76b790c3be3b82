/*
 * Holds a firmaMarcaDocumenti request for XML serialization: an appl string, a dataSetVersion
 * attribute and a documenti wrapper of repeated documento entries. Each entry has an id, a type, a
 * signature kind, a signed flag and content. The overrides give the SoapRequestData base the whole
 * object as the parameters, an m-prefixed root element name, and attributes that bind prefix m to
 * the same namespace as the XmlRoot.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace SignHelper.Siss {
    [SerializableAttribute()]
    [XmlRoot("REF.firmaMarcaDocumenti", Namespace="http://santer.it/schemas/SISSWAY/2007-01/firmaMarcaDocumenti/", IsNullable=false)]
    public class FirmaMarcaDocumenti : SoapRequestData {
        /// <summary>
        /// An empty Namespace makes appl and documenti unqualified children instead of members of
        /// the root namespace.
        /// </summary>
        [XmlElement("appl", Namespace="")]
        public string Appl { get; set; }

        [XmlElement("documenti", Namespace="")]
        public ListaDocumenti documenti;

        /// <summary>
        /// Serialized as the root's dataSetVersion attribute. The text returned by
        /// RootElementAttributes spells out 1.0 on its own, apart from this field.
        /// </summary>
        [XmlAttribute("dataSetVersion", Namespace="")]
        public string Dataset = "1.0";

        /// <summary>
        /// The wrapper is created here so callers can add to documenti.Documento straight after
        /// construction.
        /// </summary>
        public FirmaMarcaDocumenti() {
            documenti = new ListaDocumenti();
        }

        /// <summary>
        /// Returns the object itself rather than a nested param element, unlike the SA requests
        /// that return Param.
        /// </summary>
        protected override object RequestParameters() {
            return this;
        }

        protected override string RootElementAttributes() {
            // Binds prefix m, which RootElementName uses, to the firmaMarcaDocumenti namespace.
            return @"xmlns:m=""http://santer.it/schemas/SISSWAY/2007-01/firmaMarcaDocumenti/"" dataSetVersion = ""1.0""";
        }

        protected override string RootElementName() {
            return @"m:REF.firmaMarcaDocumenti";
        }

        public override string Namespace() {
            return @"http://santer.it/schemas/SISSWAY/2007-01/firmaMarcaDocumenti/";
        }
    }

    [XmlRoot(ElementName = "documenti")]
    public class ListaDocumenti {
        /// <summary>
        /// The list starts empty so documents can be added without a null check.
        /// </summary>
        public ListaDocumenti() {
            this.Documento = new List<Documento>();
        }

        [XmlElement(ElementName = "documento")]
        public List<Documento> Documento { get; set; }
    }

    [XmlRoot("documento")]
    public class Documento {
        [XmlElement(ElementName = "identificativoDocumento")]
        public string IdentificativoDocumento { get; set; }
        [XmlElement(ElementName = "firmaMarca")]
        public FirmaMarca FirmaMarca { get; set; }
        [XmlElement(ElementName = "tipoDocumento")]
        public string TipoDocumento { get; set; }
        [XmlElement(ElementName = "tipoFirma")]
        public TipoFirma TipoFirma { get; set; }
        [XmlElement(ElementName = "flagFirmato")]
        public string FlagFirmato { get; set; }
        [XmlElement(ElementName = "contenuto")]
        public string Contenuto { get; set; }
    }
}
