/*
 * Plain holder for values read from a signing certificate, in three groups: certificate-wide
 * values, issuer fields and subject fields. The issuer and subject groups carry the same person
 * fields under different prefixes. Every value is a string, dates and key length included, so
 * callers must parse what they need.
 */
using System;

namespace SignHelper.Common
{
    public class SignCertificate
    {
        public string AllData { get; set; }
        public string Id { get; set; }
        public string ValidFrom { get; set; }
        public string ValidTo { get; set; }
        public string Description { get; set; }
        public string CertType { get; set; }
        public string Version { get; set; }
        public string SerialNumber { get; set; }
        public string AlgorithmIdentifier { get; set; }
        public string PublicKeyAlg { get; set; }
        public string PublicKeyLen { get; set; }
        public string ThumprintAlg { get; set; }
        public string Thumprint { get; set; }
        public string IssuerCompleteName { get; set; }
        public string IssuerDateBirth { get; set; }
        public string IssuerFiscalCode { get; set; }
        public string IssuerEMail { get; set; }
        public string IssuerRole { get; set; }
        public string IssuerFirstName { get; set; }
        public string IssuerLastName { get; set; }
        public string SubjectCompleteName { get; set; }
        public string SubjectDateBirth { get; set; }
        public string SubjectFiscalCode { get; set; }
        public string SubjectEMail { get; set; }
        public string SubjectRole { get; set; }
        public string SubjectFirstName { get; set; }
        public string SubjectLastName { get; set; }

        public override string ToString()
        {
            // Returns AllData as is, which is null if it was never set.
            return AllData;
        }

    }
}
