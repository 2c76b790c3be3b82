#region

using System;
using System.IO;
using System.Linq;
using log4net;
using SignHelper.Common;
using SignHelper.Common.Interfaces;
using SignHelper.LanneZa;
using System.Xml;
using System.Xml.Serialization;
#endregion



namespace SignHelper.Siss
{
    public abstract class SignSissCommonBase : SignBase<SignObjectSiss>
    {
        public string Appl { get; set; }
        public string URL { get; set; }
        public int TimeoutInSeconds { get; set; } = 30;

        /// <summary>
        /// Parse the string xml representing the whole xml response
        /// from a SOAP call.
        /// </summary>
        /// <typeparam name="BodyT">Body part of the response</typeparam>
        /// <param name="xml"></param>
        /// <returns></returns>
        protected SoapResponse<BodyT> ParseResponse<BodyT>(String xml)
        {
            // An empty string is rejected with the same ArgumentNullException as null, so callers
            // cannot tell the two apart.
            if (string.IsNullOrEmpty(xml))
            {
                throw new System.ArgumentNullException("xml");
            }
            

            XmlSerializer serializer = new XmlSerializer(typeof(SoapResponse<BodyT>));
            // If the response carries a DTD, reading throws an XmlException, and no external
            // resource is fetched while parsing.
            var readerSettings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };
            using (TextReader reader = new StringReader(xml))
            {
                using (XmlReader xmlReader = XmlReader.Create(reader, readerSettings))
                {
                    // XML that does not match SoapResponse<BodyT> makes Deserialize throw
                    // InvalidOperationException.
                    return (SoapResponse<BodyT>)serializer.Deserialize(xmlReader);
                }
            }
        }


        /// <summary>
        /// Call the SOAP web service.
        /// </summary>
        /// <param name="url">Address of the web service</param>
        /// <param name="xmlRequest">Whole SOAP envelope to send</param>
        /// <param name="timeout">Timeout in seconds; when not given TimeoutInSeconds is used</param>
        /// <returns>The response, or null if the call failed</returns>
        protected string CallWebService(string url, string xmlRequest, int? timeout = null)
        {
            // Only null falls back to TimeoutInSeconds; an explicit 0 is passed on as given.
            if (timeout == null)
                timeout = TimeoutInSeconds;

            using (var client = new SISSWebClient(timeout.Value))
            {
                // Any exception from the upload gives null, so callers must test for null before
                // calling ParseResponse, which would throw on it.
                try
                {
                    var resp = client.UploadString(url, xmlRequest);
                    return resp;
                }
                catch(Exception)
                {
                    return null;
                }
                
            }
        }


        protected string VersionShort()
        {
            return "1.0.0";
        }
        /// <summary>
        /// Store the signed content received from the service
        /// </summary>
        /// <param name="content"></param>
        /// <param name="objToSign"></param>
        protected void ManageSignOk(string content, ref SignObjectSiss objToSign)
        {
            // Content that is not valid Base64 throws FormatException here, before any file or
            // stream is touched.
            byte[] signedDoc = Convert.FromBase64String(content);

            // Output names that are URIs are not written to disk; like an empty name, they get the
            // signed bytes in Data instead.
            if (!string.IsNullOrEmpty(objToSign.FilenameOutput) && 
                !this.IsUri(objToSign.FilenameOutput))
            {
                File.WriteAllBytes(objToSign.FilenameOutput, signedDoc);
            }
            else
            {
                objToSign.Data = BufToStream(signedDoc);
            }
            // Runs in both branches, only after the signed bytes are stored.
            NotifySigned(objToSign);
        }

        public override VerifyResult Verify(string filePath)
        {
            return new SignLanneZa().Verify(filePath);
        }

        public override VerifyResult Verify(Stream fileStream)
        {
            return new SignLanneZa().Verify(fileStream);
        }

    }
}
