/*
 * Maps the reply to a generaFirmaMarca call, whose body holds either the namespaced response or a
 * Fault. The response has an overall esito, error fields and a documenti list. Each returned
 * document carries its id, an outcome, its own error fields, and a listaDocumenti read into the
 * same type the request uses for content and flags.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace SignHelper.Siss {
    public class ResponseBodyGeneraFirmaMarca {
        /// <summary>
        /// An absent element leaves its property null, which is how a caller tells a normal reply
        /// from a Fault.
        /// </summary>
        [XmlElement(ElementName = "REF.generaFirmaMarcaResponse", Namespace = "http://www.crs.lombardia.it/schemas/PS_R/SISSWAY/2011-01/generaFirmaMarca/", IsNullable = true)]
        public GeneraFirmaMarcaResponse GeneraFirmaMarcaResponse { get; set; }
        [XmlElement(ElementName = "Fault", IsNullable = true)]
        public ResponseBodyFaultResponse Fault { get; set; }
    }

    public class GeneraFirmaMarcaResponse {
        [XmlElement(ElementName = "esito", Namespace = "", IsNullable = false)]
        public string Esito { get; set; }

        [XmlElement(ElementName="documenti", Namespace="")]
        public ListaDocumentiGen Documenti { get; set; }

        [XmlElement("codiceErrore")]
        public string CodiceErrore { get; set; }

        [XmlElement("descErrore")]
        public string DescErrore { get; set; }

        /// <summary>
        /// Each listaEccezioni element is read as one Eccezione item, with no wrapper element.
        /// </summary>
        [XmlElement("listaEccezioni")]
        public Eccezione[] Eccezioni { get; set; }
    }

    [XmlRoot(ElementName = "documenti")]
    public class ListaDocumentiGen {
        /// <summary>
        /// Starts empty, so a documenti element without documento children gives an empty list.
        /// </summary>
        public ListaDocumentiGen() {
            this.Documento = new List<DocumentoGenResponse>();
        }

        [XmlElement(ElementName = "documento")]
        public List<DocumentoGenResponse> Documento { get; set; }
    }

    [XmlRoot("documento")]
    public class DocumentoGenResponse {
        [XmlElement(ElementName = "identificativoDocumento", Namespace = "", IsNullable = true)]
        public string IdentificativoDocumento { get; set; }

        [XmlElement(ElementName = "esitoOperazione", Namespace = "")]
        public OperationResult EsitoOperazione { get; set; }

        /// <summary>
        /// Reuses the request's single-entry wrapper, so the reply's contenuto, formato, firmato
        /// and marcato are read under the same element names they were written with.
        /// </summary>
        [XmlElement(ElementName = "listaDocumenti", Namespace = "")]
        public documentiDocumentoListaDocumenti ListaDocumenti { get; set; }

        [XmlElement("codiceErrore")]
        public string CodiceErrore { get; set; }

        [XmlElement("descErrore")]
        public string DescErrore { get; set; }

        [XmlElement("listaEccezioni")]
        public Eccezione[] Eccezioni { get; set; }
    }
}
