/*
 * Abstract base for signers of ISignObject items. A subclass supplies batch signing and
 * verification, reports each item's outcome through NotifySigned or NotifyFaulted, and marks the
 * end of a run with NotifyCompleted; these methods raise the public events. Signing a single
 * object goes through the batch overload as a one-element list. Protected helpers convert between
 * streams and byte arrays, test for http(s) URLs and pretty-print XML, returning the input when
 * formatting fails.
 */
using log4net;
using SignHelper.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace SignHelper.Common
{
    public abstract class SignBase<TSignObject> where TSignObject : ISignObject
    {
        #region Abstract methods
        public abstract void Sign(IEnumerable<TSignObject> objs);
        public abstract VerifyResult Verify(string filePath);
        public abstract VerifyResult Verify(System.IO.Stream fileStream);
        #endregion

        /// <summary>
        /// Wraps obj in a one-element list, so subclasses only implement the batch overload.
        /// </summary>
        public void Sign(TSignObject obj)
        {
            Sign(new List<TSignObject> { obj });
        }

        #region Events
        public event EventHandler<SignResultEventArgs> ItemSigned;
        public event EventHandler<SignResultEventArgs> ItemSignFaulted;
        public event EventHandler ProcessCompleted;

        protected void NotifyCompleted()
        {
            // Passes null instead of EventArgs.Empty, so handlers must not read members of their
            // args parameter; with no subscribers nothing is raised.
            ProcessCompleted?.Invoke(this, null);
        }
        protected void NotifySigned(TSignObject obj)
        {
            ItemSigned?.Invoke(this, new SignResultEventArgs { SignObject = obj, Error = SignError.NoError, ErrorMessage="" });
        }
        protected void NotifyFaulted(TSignObject obj, SignError error, string errorMessage)
        {
            ItemSignFaulted?.Invoke(this, new SignResultEventArgs { SignObject = obj, Error = error, ErrorMessage = errorMessage });
        }
        #endregion

        #region Utils
        protected byte[] StreamToBuf(System.IO.Stream data)
        {
            using(System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                // Copies from the stream's current position to its end; the caller's stream is
                // neither rewound nor disposed.
                data.CopyTo(ms);
                return ms.ToArray();
            }
        }

        protected System.IO.Stream BufToStream(byte[] buffer)
        {
            return new System.IO.MemoryStream(buffer);
        }

        protected bool IsUri(string str)
        {
            Uri result;
            return Uri.TryCreate(str, UriKind.Absolute, out result) && (result.Scheme == Uri.UriSchemeHttp || result.Scheme == Uri.UriSchemeHttps);
        }

        protected string FormatXml(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
                return xml;
            try
            {
                XmlDocument doc = new XmlDocument();
                // A null resolver keeps LoadXml from fetching external DTDs or entities.
                doc.XmlResolver = null;
                doc.LoadXml(xml);

                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                XmlTextWriter writer = new XmlTextWriter(ms, System.Text.Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                doc.WriteContentTo(writer);
                writer.Flush();
                ms.Flush();

                // Rewinds after writing so the reader starts at the first byte instead of at the
                // end.
                ms.Position = 0;

                System.IO.StreamReader sReader = new System.IO.StreamReader(ms);
                string formattedXml = sReader.ReadToEnd();

                return formattedXml;
            }
            catch (Exception ex)
            {
                log.WarnFormat("Xml non formatted: {0}\n\nStack trace:{1}", ex.Message, ex.StackTrace);
                // Input that fails to parse is logged and returned unchanged, so formatting never
                // blocks the caller.
                return xml;
            }
        }

        #endregion

        #region Data
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
