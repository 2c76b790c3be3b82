// Stand-in for the CCypher COM component (CCypher.Digest), the Windows smart-card crypto
// component that SignLannezaBase drives; it can't be had here. The smart card is stood in by a
// folder, the "database": card.pfx holds the card's key and certificate (its password is the PIN),
// card.properties the card's data. The crypto is real: CMS through System.Security.Cryptography.Pkcs,
// PAdES through PDFsharp.
using System;
using System.Collections.Generic;
using System.Formats.Asn1;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Annotations;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Signatures;

namespace CCypher
{
    public class Digest
    {
        private const string TimeStampTokenOid = "1.2.840.113549.1.9.16.2.14";

        private static readonly Dictionary<enumHashType, string> HashOids = new Dictionary<enumHashType, string>
        {
            { enumHashType.HTC_SHA1, "1.3.14.3.2.26" },
            { enumHashType.HTC_SHA256, "2.16.840.1.101.3.4.2.1" },
            { enumHashType.HTC_SHA384, "2.16.840.1.101.3.4.2.2" },
            { enumHashType.HTC_SHA512, "2.16.840.1.101.3.4.2.3" }
        };

        private static readonly Dictionary<enumCertInfoItem, string> NameOids = new Dictionary<enumCertInfoItem, string>
        {
            { enumCertInfoItem.CI_NAME, "2.5.4.3" },
            { enumCertInfoItem.CI_DATEBIRTH, "1.3.6.1.5.5.7.9.1" },
            { enumCertInfoItem.CI_FISCALCODE, "2.5.4.5" },
            { enumCertInfoItem.CI_EMAIL, "1.2.840.113549.1.9.1" },
            { enumCertInfoItem.CI_ROLE, "2.5.4.12" },
            { enumCertInfoItem.CI_DESCRIPTION, "2.5.4.13" },
            { enumCertInfoItem.CI_FIRSTNAME, "2.5.4.42" },
            { enumCertInfoItem.CI_LASTNAME, "2.5.4.4" },
            { enumCertInfoItem.CI_ORGANIZATION, "2.5.4.10" }
        };

        private class P7k
        {
            public enumP7kType Type;
            public List<CmsSigner> Signers = new List<CmsSigner>();
            public MemoryStream Content;
            public SignedCms Cms;
        }

        private readonly Dictionary<enumPARAM, object> _params = new Dictionary<enumPARAM, object>();
        private readonly Dictionary<int, object> _handles = new Dictionary<int, object>();
        private int _lastHandle;
        private string _db;
        private X509Certificate2Collection _card;

        public bool IsLogon
        {
            get { return _card != null; }
        }

        public void SetParam(enumPARAM param, object value)
        {
            _params[param] = value;
        }

        public void GetDefaultConnectionString(out string connectionString)
        {
            connectionString = Environment.GetEnvironmentVariable("CCYPHER_DB") ?? Path.Combine(AppContext.BaseDirectory, "card");
        }

        public void OpenDb(string connectionString)
        {
            if (!Directory.Exists(connectionString))
                throw new DirectoryNotFoundException("Smart card not found: " + connectionString);
            _db = connectionString;
        }

        /// <summary>Logon(0) logs off; LOGONTYPE_INTERACTIVE asks the PIN, here from CCYPHER_PIN.</summary>
        public void Logon(enumLOGONTYPE logonType)
        {
            _card = null;
            if (logonType == enumLOGONTYPE.LOGONTYPE_INTERACTIVE)
                UnattendedLogon(Environment.GetEnvironmentVariable("CCYPHER_PIN"), 0);
        }

        public void UnattendedLogon(string pin, int flags)
        {
            _card = null;
            if (pin == null)
                throw new CryptographicException("No PIN given");
            var card = new X509Certificate2Collection();
            card.Import(Path.Combine(Db(), "card.pfx"), pin, X509KeyStorageFlags.DefaultKeySet);
            _card = card;
        }

        public object GetSmartCardProperty(enumPropertyName property)
        {
            string name = property.ToString().Substring("scProp".Length);
            string value = File.ReadAllLines(Path.Combine(Db(), "card.properties"))
                .Select(line => line.Split(new[] { '=' }, 2))
                .Where(pair => pair.Length == 2 && pair[0].Trim() == name)
                .Select(pair => pair[1].Trim())
                .FirstOrDefault();
            if (value == null)
                throw new KeyNotFoundException("Smart card property not found: " + name);

            if (name.EndsWith("Hex"))
                return Enumerable.Range(0, value.Length / 2).Select(i => Convert.ToByte(value.Substring(i * 2, 2), 16)).ToArray();
            if (property == enumPropertyName.scPropUserDateBirth)
                return DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (property >= enumPropertyName.scPropSmartcardCapacity && property <= enumPropertyName.scPropDSFSCertStoreSize)
                return int.Parse(value, CultureInfo.InvariantCulture);
            return value;
        }

        public void GetSmartCardCertificate(string id, enumKeyType keyType, out int hCert, out int numCert)
        {
            hCert = NewHandle(CardCertificate());
            numCert = _card.Count;
        }

        public void ExportCertificateBuf(int hCert, out object buffer)
        {
            buffer = Get<X509Certificate2>(hCert).RawData;
        }

        #region x509

        public void x509LoadFromBuf(object buffer, out int hCert)
        {
            hCert = NewHandle(new X509Certificate2((byte[])buffer));
        }

        public void x509GetInfo(int hCert, enumCertInfoCategory category, enumCertInfoItem item, out string info)
        {
            var certificate = Get<X509Certificate2>(hCert);
            switch (category)
            {
                case enumCertInfoCategory.CC_ALL:
                    info = certificate.ToString(true);
                    break;
                case enumCertInfoCategory.CC_ISSUER:
                    info = NameInfo(certificate.IssuerName, item);
                    break;
                case enumCertInfoCategory.CC_SUBJECT:
                    info = NameInfo(certificate.SubjectName, item);
                    break;
                default:
                    info = GeneralInfo(certificate, item);
                    break;
            }
        }

        public void x509Free(int hCert)
        {
            _handles.Remove(hCert);
        }

        private static string GeneralInfo(X509Certificate2 certificate, enumCertInfoItem item)
        {
            switch (item)
            {
                case enumCertInfoItem.CI_ID:
                    var keyId = certificate.Extensions.OfType<X509SubjectKeyIdentifierExtension>().FirstOrDefault();
                    return keyId == null ? "" : keyId.SubjectKeyIdentifier;
                case enumCertInfoItem.CI_VALID_FROM:
                    return certificate.NotBefore.ToString(CultureInfo.InvariantCulture);
                case enumCertInfoItem.CI_VALID_TO:
                    return certificate.NotAfter.ToString(CultureInfo.InvariantCulture);
                case enumCertInfoItem.CI_DESCRIPTION:
                    return NameInfo(certificate.SubjectName, item);
                case enumCertInfoItem.CI_CERTTYPE:
                    var usage = certificate.Extensions.OfType<X509KeyUsageExtension>().FirstOrDefault();
                    return usage == null ? "" : usage.KeyUsages.ToString();
                case enumCertInfoItem.CI_VERSION:
                    return certificate.Version.ToString(CultureInfo.InvariantCulture);
                case enumCertInfoItem.CI_SERIALNUMBER:
                    return certificate.SerialNumber;
                case enumCertInfoItem.CI_ALGORITHMIDENTIFIER:
                    return certificate.SignatureAlgorithm.FriendlyName ?? certificate.SignatureAlgorithm.Value;
                case enumCertInfoItem.CI_PUBLICKEYALG:
                    return certificate.PublicKey.Oid.FriendlyName ?? certificate.PublicKey.Oid.Value;
                case enumCertInfoItem.CI_PUBLICKEYKEYLEN:
                    var key = (AsymmetricAlgorithm)certificate.GetRSAPublicKey() ?? certificate.GetECDsaPublicKey();
                    return key == null ? "" : key.KeySize.ToString(CultureInfo.InvariantCulture);
                case enumCertInfoItem.CI_THUMPRINTALG:
                    return "SHA1";
                case enumCertInfoItem.CI_THUMPRINT:
                    return certificate.Thumbprint;
                default:
                    return "";
            }
        }

        private static string NameInfo(X500DistinguishedName name, enumCertInfoItem item)
        {
            if (item == enumCertInfoItem.CI_DN)
                return name.Name;
            string oid;
            if (!NameOids.TryGetValue(item, out oid))
                return "";

            var rdns = new AsnReader(name.RawData, AsnEncodingRules.DER).ReadSequence();
            while (rdns.HasData)
            {
                var rdn = rdns.ReadSetOf(true);
                while (rdn.HasData)
                {
                    var attribute = rdn.ReadSequence();
                    if (attribute.ReadObjectIdentifier() == oid)
                        return attribute.ReadCharacterString((UniversalTagNumber)attribute.PeekTag().TagValue);
                }
            }
            return "";
        }

        #endregion

        #region P7k (CAdES)

        public void P7kNew(out int hP7k)
        {
            hP7k = NewHandle(new P7k());
        }

        public void P7kSetType(int hP7k, enumP7kType type)
        {
            Get<P7k>(hP7k).Type = type;
        }

        public void P7kAddSignature(int hP7k, enumHashType hashType, int hCert)
        {
            CardCertificate();
            var signer = new CmsSigner(Get<X509Certificate2>(hCert)) { DigestAlgorithm = new Oid(HashOids[hashType]) };
            signer.SignedAttributes.Add(new Pkcs9SigningTime(DateTime.UtcNow));
            Get<P7k>(hP7k).Signers.Add(signer);
        }

        public void P7kContentInit(int hP7k)
        {
            Get<P7k>(hP7k).Content = new MemoryStream();
        }

        public void P7kContentWriteFromFile(int hP7k, string fileName)
        {
            P7kContentWriteFromBuf(hP7k, File.ReadAllBytes(fileName));
        }

        public void P7kContentWriteFromBuf(int hP7k, byte[] buffer)
        {
            Get<P7k>(hP7k).Content.Write(buffer, 0, buffer.Length);
        }

        public void P7kContentFinish(int hP7k)
        {
            var p7k = Get<P7k>(hP7k);
            if (p7k.Type != enumP7kType.P7kSigned)
                throw new NotSupportedException("P7k type not supported: " + p7k.Type);
            p7k.Cms = new SignedCms(new ContentInfo(p7k.Content.ToArray()), false);
            foreach (var signer in p7k.Signers)
                p7k.Cms.ComputeSignature(signer);
        }

        public void P7kSaveToFile(int hP7k, string fileName)
        {
            File.WriteAllBytes(fileName, Get<P7k>(hP7k).Cms.Encode());
        }

        public void P7kSaveToBuf(int hP7k, out object buffer)
        {
            buffer = Get<P7k>(hP7k).Cms.Encode();
        }

        public void P7kLoadFromFile(string fileName, int flags, out int hP7k)
        {
            P7kLoadFromBuf(File.ReadAllBytes(fileName), flags, out hP7k);
        }

        public void P7kLoadFromBuf(byte[] buffer, int flags, out int hP7k)
        {
            var cms = new SignedCms();
            cms.Decode(buffer);
            hP7k = NewHandle(new P7k { Cms = cms });
        }

        public void P7kGetSignatureCount(int hP7k, out int count)
        {
            count = Get<P7k>(hP7k).Cms.SignerInfos.Count;
        }

        public void P7kVerifySignature(int hP7k, int index, out int status, out string errorString, out bool hasTimeStamp,
            out int timeStampStatus, out string timeStampErrorString, out int certificateStatus, out string certificateErrorString)
        {
            var signer = Get<P7k>(hP7k).Cms.SignerInfos[index];
            status = Check(() => signer.CheckSignature(true), out errorString);

            var token = signer.UnsignedAttributes.Cast<CryptographicAttributeObject>().FirstOrDefault(a => a.Oid.Value == TimeStampTokenOid);
            hasTimeStamp = token != null;
            timeStampStatus = 0;
            timeStampErrorString = "";
            if (hasTimeStamp)
                timeStampStatus = Check(() =>
                {
                    var timeStamp = new SignedCms();
                    timeStamp.Decode(token.Values[0].RawData);
                    timeStamp.CheckSignature(true);
                }, out timeStampErrorString);

            var signingTime = signer.SignedAttributes.Cast<CryptographicAttributeObject>()
                .SelectMany(a => a.Values.OfType<Pkcs9SigningTime>())
                .Select(t => t.SigningTime.ToUniversalTime())
                .DefaultIfEmpty(DateTime.UtcNow).First();
            certificateStatus = Check(() =>
            {
                if (signer.Certificate == null)
                    throw new CryptographicException("Signer certificate not found");
                if (signingTime < signer.Certificate.NotBefore.ToUniversalTime() || signingTime > signer.Certificate.NotAfter.ToUniversalTime())
                    throw new CryptographicException("Certificate not valid at the signing time " + signingTime.ToString("u", CultureInfo.InvariantCulture));
            }, out certificateErrorString);
        }

        public void P7kGetSignerInfo(int hP7k, int index, out enumHashType hashType, out object certificate)
        {
            var signer = Get<P7k>(hP7k).Cms.SignerInfos[index];
            hashType = HashOids.FirstOrDefault(h => h.Value == signer.DigestAlgorithm.Value).Key;
            certificate = signer.Certificate == null ? null : signer.Certificate.RawData;
        }

        public void P7kFree(int hP7k)
        {
            _handles.Remove(hP7k);
        }

        private static int Check(Action check, out string errorString)
        {
            try
            {
                check();
                errorString = "";
                return 0;
            }
            catch (Exception ex)
            {
                errorString = ex.Message;
                return 1;
            }
        }

        #endregion

        #region PAdES

        public void PADES_OpenFromFile(string fileName, out int hPades)
        {
            PADES_OpenFromBuf(File.ReadAllBytes(fileName), out hPades);
        }

        public void PADES_OpenFromBuf(byte[] buffer, out int hPades)
        {
            hPades = NewHandle(PdfReader.Open(new MemoryStream(buffer), PdfDocumentOpenMode.Modify));
        }

        /// <summary>Options: the Name="value" lines that SignLannezaBase writes.</summary>
        public void PADES_AddSignature(int hPades, string options)
        {
            var certificate = CardCertificate();
            var document = Get<PdfDocument>(hPades);
            var values = new Dictionary<string, string>();
            foreach (var pair in options.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Split(new[] { '=' }, 2)))
                if (pair.Length == 2)
                    values[pair[0].Trim()] = pair[1].Trim().Trim('"');

            string value;
            int page = values.TryGetValue("PdfSignPage", out value) ? int.Parse(value, CultureInfo.InvariantCulture) : -1;
            bool visible = !values.TryGetValue("PdfSignVisible", out value) || value != "N";
            var signOptions = new DigitalSignatureOptions
            {
                Reason = values.TryGetValue("PdfSignReason", out value) ? value : null,
                PageIndex = page > 0 ? page - 1 : document.PageCount - 1,
                Rectangle = visible ? new XRect(Number(values, "PdfSignX"), Number(values, "PdfSignY"), Number(values, "PdfSignW"), Number(values, "PdfSignH")) : new XRect(),
                AppearanceHandler = new FrameAppearance()
            };

            DigitalSignatureHandler.ForDocument(document, new PdfSharpDefaultSigner(certificate, PdfMessageDigestType.SHA256), signOptions);
        }

        public void PADES_SaveToFile(int hPades, string fileName)
        {
            Get<PdfDocument>(hPades).Save(fileName);
        }

        public void PADES_SaveToBuf(int hPades, out object buffer)
        {
            using (var ms = new MemoryStream())
            {
                Get<PdfDocument>(hPades).Save(ms);
                buffer = ms.ToArray();
            }
        }

        public void PADES_Free(int hPades)
        {
            Get<PdfDocument>(hPades).Dispose();
            _handles.Remove(hPades);
        }

        /// <summary>A visible signature's appearance: a frame (PDFsharp's own draws text, which needs fonts that may not be here).</summary>
        private class FrameAppearance : IAnnotationAppearanceHandler
        {
            public void DrawAppearance(XGraphics gfx, XRect rect)
            {
                gfx.DrawRectangle(XPens.Black, rect);
            }
        }

        private static double Number(Dictionary<string, string> values, string name)
        {
            string value;
            return values.TryGetValue(name, out value) ? double.Parse(value, CultureInfo.InvariantCulture) : 0;
        }

        #endregion

        private string Db()
        {
            if (_db == null)
                throw new InvalidOperationException("Smart card not opened");
            return _db;
        }

        private X509Certificate2 CardCertificate()
        {
            if (_card == null)
                throw new CryptographicException("Smart card logon required");
            return _card.Cast<X509Certificate2>().First(c => c.HasPrivateKey);
        }

        private int NewHandle(object value)
        {
            _handles[++_lastHandle] = value;
            return _lastHandle;
        }

        private T Get<T>(int handle)
        {
            object value;
            if (!_handles.TryGetValue(handle, out value) || !(value is T))
                throw new ArgumentException("Invalid handle: " + handle);
            return (T)value;
        }
    }
}
