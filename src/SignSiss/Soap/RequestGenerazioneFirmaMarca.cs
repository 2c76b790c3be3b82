using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SignHelper.Siss
{
    [Serializable]
    [XmlRoot(Namespace = "http://tempuri.org/", IsNullable = false)]
    [XmlType(Namespace = "http://tempuri.org/")]
    [XmlInclude(typeof(GeneraFirmaMarca))]
    public class GeneraFirmaMarca : SoapRequestData
    {
        protected override string RootElementName()
        {
            return "m:GeneraFirmaMarca";
        }
        protected override string RootElementAttributes()
        {
            return "";
        }
        protected override object RequestParameters()
        {
            return this;
        }


        public GeneraFirmaMarca()
        {
            this.Documenti = new GeneraFirmaMarcaDocumenti();
        }

        [XmlElement(Order = 1, IsNullable = false)]
        public string Appl { get; set; }

        [XmlElement(Order = 2, IsNullable = false)]
        public GeneraFirmaMarcaDocumenti Documenti { get; set; }
    }

    [XmlRoot(Namespace = "", IsNullable = false)]
    public class GeneraFirmaMarcaDocumenti
    {
        public GeneraFirmaMarcaDocumenti()
        {
            this.Documento = new List<documentiDocumento>();
        }


        /// <summary>
        ///     List of oscuramenti: each item holds the code of the causal of oscuramento
        ///     and its flag.
        /// </summary>
        [XmlElement(IsNullable=false)]
        public List<documentiTipoOscuramento> oscuramento { get; set; }
        [XmlElement("documento")]
        public List<documentiDocumento> Documento { get; set; }
    }
}
