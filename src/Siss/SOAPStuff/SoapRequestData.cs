/*
 * Base for SOAP request bodies. A subclass supplies the root element name, its raw attribute text
 * and the parameter object, and ToString serializes that object into a fragment wrapped in the
 * root element. Namespace supplies the namespace that the sign classes bind to the m prefix when
 * they serialize the whole request object.
 */
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace SignHelper.Siss
{
    /// <summary>
    /// Rappresenta il body di una richiesta SOAP
    /// </summary>
    public abstract class SoapRequestData
    {
        protected abstract string RootElementName();
        protected abstract string RootElementAttributes();
        protected abstract object RequestParameters();


        /// <summary>
        /// Return the namespace for the client call (e.g. http://tempuri.org), it can be empty
        /// </summary>
        /// <returns></returns>
        public virtual string Namespace()
        {
            return "";
        }
        public override string ToString()
        {
            var namespaces = new XmlSerializerNamespaces(new[] {
                XmlQualifiedName.Empty
            });
            var requestParams = RequestParameters();
            var serializer = new XmlSerializer(requestParams.GetType());

            var serSettings = new XmlWriterSettings
            {
                Indent = false,
                NewLineHandling=NewLineHandling.None,
                OmitXmlDeclaration=true
            };

            using (var textWriter = new StringWriter())
            {
                using (var xmlWriter = XmlTextWriter.Create(textWriter, serSettings))
                {
                    serializer.Serialize(xmlWriter, requestParams, namespaces);
                    // Parameters are written without a declaration, indentation or the default
                    // xsi/xsd declarations. With root "R" and attributes "a=\"1\"" the result is
                    // <R a="1">…</R>, and the attribute text is inserted verbatim.
                    return string.Format("<{0} {1}>{2}</{0}>", RootElementName(),RootElementAttributes(), textWriter.ToString());
                }
            }
        }
    }
}
