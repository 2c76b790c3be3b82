/*
 * Defines the generaFirmaMarca request along with exception and negative-outcome types that the
 * response classes reuse. A GeneraFirmaMarca holds an appl string, a dataSetVersion attribute and
 * a Documenti container. Each documentiDocumento inside names a document and carries a generaDao
 * string, a FirmaMarca, a TipoFirma and a listaDocumenti that wraps exactly one entry of
 * contenuto, formato, firmato and marcato. Documenti can also carry a list of tipoOscuramento
 * entries, each a numeric code and a string value. Constructors build the main containers, but the
 * oscuramento list and each document's listaDocumenti stay null, and so are left out, until the
 * caller sets them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace SignHelper.Siss {
    [System.ComponentModel.DesignerCategory("code")]
    [SerializableAttribute()]
    [XmlType(AnonymousType=true, Namespace="http://www.crs.lombardia.it/schemas/PS_R/SISSWAY/2011-01/generaFirmaMarca/")]
    [XmlRoot("REF.generaFirmaMarca", Namespace="http://www.crs.lombardia.it/schemas/PS_R/SISSWAY/2011-01/generaFirmaMarca/", IsNullable=false)]
    public class GeneraFirmaMarca : SoapRequestData {
        private string applField;
        private Documenti documentiField;
        /// <summary>
        /// An empty Namespace keeps appl unqualified while the root sits in the generaFirmaMarca
        /// namespace.
        /// </summary>
        [XmlElement("appl", Namespace="")]
        public string Appl {
            get {
                return applField;
            }
            set {
                applField = value;
            }
        }
        /// <summary>
        /// Also unqualified. The constructor sets it, so a fresh request already has a Documenti to
        /// fill.
        /// </summary>
        [XmlElement("documenti", Namespace="")]
        public Documenti Documenti {
            get {
                return documentiField;
            }
            set {
                documentiField = value;
            }
        }
        /// <summary>
        /// A public field serialized as the root's dataSetVersion attribute. Its 1.0 default and
        /// the 1.0 in RootElementAttributes are separate values.
        /// </summary>
        [XmlAttributeAttribute("dataSetVersion")]
        public string Dataset = "1.0";

        public GeneraFirmaMarca() {
            this.Documenti = new Documenti();
        }

        /// <summary>
        /// Hands the whole object to the base rather than a nested param element.
        /// </summary>
        protected override object RequestParameters() {
            return this;
        }

        /// <summary>
        /// Declares prefix m for the generaFirmaMarca namespace, which the name from
        /// RootElementName depends on.
        /// </summary>
        protected override string RootElementAttributes() {
            return @"xmlns:m=""http://www.crs.lombardia.it/schemas/PS_R/SISSWAY/2011-01/generaFirmaMarca/"" dataSetVersion = ""1.0""";
        }

        protected override string RootElementName() {
            return @"m:REF.generaFirmaMarca";
        }

        /// <summary>
        /// Returns the same URI as the XmlRoot namespace and the m prefix declaration.
        /// </summary>
        public override string Namespace() {
            return @"http://www.crs.lombardia.it/schemas/PS_R/SISSWAY/2011-01/generaFirmaMarca/";
        }
    }

    [System.ComponentModel.DesignerCategory("code")]
    [SerializableAttribute()]
    [XmlType(AnonymousType=true)]
    [XmlRoot("documenti", Namespace="", IsNullable=false)]
    public class Documenti {
        /// <summary>
        /// The constructor creates documentoField but not oscuramentoField, which stays null until
        /// assigned.
        /// </summary>
        private List<documentiDocumento> documentoField;
        private List<documentiTipoOscuramento> oscuramentoField;
        /// <summary>
        /// Each documento is written as a repeated element directly inside documenti, with no
        /// wrapper element.
        /// </summary>
        [XmlElement("documento")]
        public List<documentiDocumento> Documento {
            get {
                return documentoField;
            }
            set {
                documentoField = value;
            }
        }

        /// <summary>
        /// With only XmlArrayItem present, the list is written as an oscuramento wrapper holding
        /// one tipoOscuramento child per item. IsNullable false means null items are skipped
        /// instead of being written as nil elements. A null list writes no oscuramento element at
        /// all.
        /// </summary>
        [XmlArrayItem("tipoOscuramento", IsNullable=false)]
        public List<documentiTipoOscuramento> oscuramento {
            get {
                return oscuramentoField;
            }
            set {
                oscuramentoField = value;
            }
        }

        public Documenti() {
            this.Documento = new List<documentiDocumento>();
        }
    }

    /// <summary>
    /// The members have no XML attributes, so each property is written under its own name, in
    /// declaration order: identificativoDocumento, generaDao, firmaMarca, tipoFirma, then
    /// listaDocumenti.
    /// </summary>
    [System.ComponentModel.DesignerCategory("code")]
    [SerializableAttribute()]
    [XmlType(AnonymousType=true)]
    public class documentiDocumento {
        private string identificativoDocumentoField;
        private string generaDaoField;
        private FirmaMarca firmaMarcaField;
        private TipoFirma tipoFirmaField;
        private documentiDocumentoListaDocumenti listaDocumentiField;

        public string identificativoDocumento {
            get {
                return this.identificativoDocumentoField;
            }
            set {
                this.identificativoDocumentoField = value;
            }
        }

        public string generaDao {
            get {
                return this.generaDaoField;
            }
            set {
                this.generaDaoField = value;
            }
        }

        public FirmaMarca firmaMarca {
            get {
                return this.firmaMarcaField;
            }
            set {
                this.firmaMarcaField = value;
            }
        }

        public TipoFirma tipoFirma {
            get {
                return this.tipoFirmaField;
            }
            set {
                this.tipoFirmaField = value;
            }
        }

        /// <summary>
        /// Null by default, so the listaDocumenti element is left out unless the caller creates
        /// one.
        /// </summary>
        public documentiDocumentoListaDocumenti listaDocumenti {
            get {
                return this.listaDocumentiField;
            }
            set {
                this.listaDocumentiField = value;
            }
        }
    }

    [System.ComponentModel.DesignerCategory("code")]
    [SerializableAttribute()]
    [XmlType(AnonymousType=true)]
    public class documentiDocumentoListaDocumenti {
        /// <summary>
        /// Creates the single inner documento so its content and flags can be set right after
        /// construction.
        /// </summary>
        public documentiDocumentoListaDocumenti() {
            this.documentoField = new documentiDocumentoListaDocumentiDocumento();
        }
        private documentiDocumentoListaDocumentiDocumento documentoField;

        public documentiDocumentoListaDocumentiDocumento documento {
            get {
                return this.documentoField;
            }
            set {
                this.documentoField = value;
            }
        }
    }

    /// <summary>
    /// Element order follows the properties rather than the fields: contenuto, formato, firmato,
    /// then marcato. All four are strings, so any that are null are not written.
    /// </summary>
    [System.ComponentModel.DesignerCategory("code")]
    [SerializableAttribute()]
    [XmlType(AnonymousType=true)]
    public class documentiDocumentoListaDocumentiDocumento {
        private string contenutoField;
        private string formatoField;
        private string marcatoField;
        private string firmatoField;

        public string contenuto {
            get {
                return this.contenutoField;
            }
            set {
                this.contenutoField = value;
            }
        }

        public string formato {
            get {
                return this.formatoField;
            }
            set {
                this.formatoField = value;
            }
        }

        public string firmato {
            get {
                return this.firmatoField;
            }
            set {
                this.firmatoField = value;
            }
        }

        public string marcato {
            get {
                return this.marcatoField;
            }
            set {
                this.marcatoField = value;
            }
        }
    }

    /// <summary>
    /// codiceCausaleOscuramento is an int, so it is always written, as 0 if never set.
    /// valoreOscuramento is left out when null.
    /// </summary>
    [System.ComponentModel.DesignerCategory("code")]
    [SerializableAttribute()]
    [XmlType(AnonymousType=true)]
    public class documentiTipoOscuramento {
        private int codiceCausaleOscuramentoField;
        private string valoreOscuramentoField;

        public int codiceCausaleOscuramento {
            get {
                return this.codiceCausaleOscuramentoField;
            }
            set {
                this.codiceCausaleOscuramentoField = value;
            }
        }

        public string valoreOscuramento {
            get {
                return this.valoreOscuramentoField;
            }
            set {
                this.valoreOscuramentoField = value;
            }
        }
    }

    /// <summary>
    /// One exception entry: codes and descriptions for the exception and for the field involved,
    /// the field name and value, and a ROI string.
    /// </summary>
    [XmlRoot(ElementName = "eccezione")]
    public class Eccezione {
        [XmlElement(ElementName = "codiceEccezione")]
        public string CodiceEccezione { get; set; }
        [XmlElement(ElementName = "descEccezione")]
        public string DescEccezione { get; set; }
        [XmlElement(ElementName = "nomeCampo")]
        public string NomeCampo { get; set; }
        [XmlElement(ElementName = "valoreCampo")]
        public string ValoreCampo { get; set; }
        [XmlElement("descEccezioneCampo")]
        public string DescEccezioneCampo { get; set; }
        [XmlElement("codiceEccezioneCampo")]
        public string CodiceEccezioneCampo { get; set; }
        [XmlElement("ROI")]
        public string ROI { get; set; }
    }
    /// <summary>
    /// Read as a listaEccezioni element with eccezione children. The response classes instead map
    /// each listaEccezioni element straight to one Eccezione.
    /// </summary>
    [XmlRoot(ElementName = "listaEccezioni")]
    public class ListaEccezioni {
        [XmlElement(ElementName = "eccezione")]
        public List<Eccezione> Eccezione { get; set; }
    }

    /// <summary>
    /// A negative outcome with a transaction id, an error code and text, and a nested exception
    /// list. RichiediFirmaDocumentoResponseParam reads it from esitoNegativo.
    /// </summary>
    [XmlRoot(ElementName = "esitoNegativo")]
    public class EsitoNegativo {
        [XmlElement(ElementName = "idTransazione")]
        public string IdTransazione { get; set; }
        [XmlElement(ElementName = "codiceErrore")]
        public string CodiceErrore { get; set; }
        [XmlElement(ElementName = "descErrore")]
        public string DescErrore { get; set; }
        [XmlElement(ElementName = "listaEccezioni")]
        public ListaEccezioni ListaEccezioni { get; set; }
    }
}
