/*
 * Result returned by SignBase.Verify: an overall Ok flag and a list of SignatureData entries, each
 * holding status codes and messages for the signature, its timestamp and its certificate.
 */
using System.Collections.Generic;

namespace SignHelper.Common
{
    public class VerifyResult
    {
        public bool Ok { get; set; }
        /// <summary>
        /// This list is not initialized here, so it stays null until the verifier assigns one.
        /// </summary>
        public List<SignatureData> Signatures { get; set; }
    }

    public class SignatureData
    {
        public int Status { get; set; }
        public string ErrorMessage { get; set; }

        public bool HasTimeStamp { get; set; }
        public int TimeStampStatus { get; set; }
        public string TimeStampErrorMessage { get; set; }

        public int CertificateStatus { get; set; }
        public string CertificateErrorMessage { get; set; }
        public SignCertificate Certificate { get; set; }

    }
}
