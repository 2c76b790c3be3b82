/*
 * Enumerations for a COM signing component, embedded as local interop types. Each carries a
 * TypeIdentifier made of one shared scope identifier and its full type name, so the runtime treats
 * it as the same type as the like-named type in any other assembly that embeds it. Members have
 * explicit numbers because they pass to and from the component as plain integers, so renumbering
 * or reordering a member changes what the component receives. Some enums parallel the shared
 * models here: enumPropertyName members match SmartCardData properties, and most enumCertInfoItem
 * names match SignCertificate fields.
 */
using System.Runtime.InteropServices;


namespace CCypher {
    [TypeIdentifier("cbbabf07-d183-11d2-819c-00001c011f1d", "CCypher.enumCertInfoCategory")]
    public enum enumCertInfoCategory
    {
        /// <summary>
        /// No member has the value 0, so default(enumCertInfoCategory) names no category and must
        /// be set explicitly.
        /// </summary>
        CC_ALL = 1,
        CC_GENERAL = 2,
        CC_ISSUER = 3,
        CC_SUBJECT = 4
    }

    [TypeIdentifier("cbbabf07-d183-11d2-819c-00001c011f1d", "CCypher.enumCertInfoItem")]
    public enum enumCertInfoItem
    {
        /// <summary>
        /// CI_NA is 0, which is also the value an unset field of this type holds.
        /// </summary>
        CI_NA = 0,
        CI_NAME = 1,
        CI_DATEBIRTH = 2,
        CI_FISCALCODE = 3,
        CI_EMAIL = 4,
        CI_ROLE = 5,
        CI_ID = 6,
        CI_VALID_FROM = 7,
        CI_VALID_TO = 8,
        CI_DESCRIPTION = 9,
        CI_CERTTYPE = 10,
        CI_VERSION = 11,
        CI_SERIALNUMBER = 12,
        CI_ALGORITHMIDENTIFIER = 13,
        CI_PUBLICKEYALG = 14,
        CI_PUBLICKEYKEYLEN = 15,
        CI_THUMPRINTALG = 16,
        CI_THUMPRINT = 17,
        CI_FIRSTNAME = 18,
        CI_LASTNAME = 19,
        CI_DN = 20,
        CI_ORGANIZATION = 21
    }

    [TypeIdentifier("cbbabf07-d183-11d2-819c-00001c011f1d", "CCypher.enumHashType")]
    public enum enumHashType
    {
        /// <summary>
        /// The values are distinct powers of two from 1 to 64, each one a separate bit.
        /// </summary>
        HTC_SHA1 = 1,
        HTC_RIPEMD = 2,
        HTC_MD2 = 4,
        HTC_MD5 = 8,
        HTC_SHA256 = 16,
        HTC_SHA384 = 32,
        HTC_SHA512 = 64
    }

    [TypeIdentifier("cbbabf07-d183-11d2-819c-00001c011f1d", "CCypher.enumKeyType")]
    public enum enumKeyType
    {
        /// <summary>
        /// KTC_UNUSED is 0, and the other members are distinct single bits from 1 to 16.
        /// </summary>
        KTC_UNUSED = 0,
        KTC_SIGN = 1,
        KTC_SIGN_AUTO = 2,
        KTC_SIGN_CERT = 4,
        KTC_SIGN_SELF_CERT = 8,
        KTC_ENCRYPTION = 16
    }

    [TypeIdentifier("cbbabf07-d183-11d2-819c-00001c011f1d", "CCypher.enumP7kType")]
    public enum enumP7kType
    {
        P7kSigned = 1,
        P7kSignedAndEnveloped = 2,
        P7kEnveloped = 3,
        P7kData = 4
    }

    [TypeIdentifier("cbbabf07-d183-11d2-819c-00001c011f1d", "CCypher.enumPARAM")]
    public enum enumPARAM
    {
        /// <summary>
        /// Numbered 0 to 14 with no gaps.
        /// </summary>
        DS_GUI = 0,
        DS_RAISE_EXCEPTIONS = 1,
        DS_PARENT_WINDOW = 2,
        DS_SC_OWNER_NAME = 3,
        DS_WRITE_BASE64 = 4,
        DS_SECURITY_MODE = 5,
        FORCE_LOGON_FOR_EVERY_SIGNATURE = 6,
        COPY_SCARD_CERT = 7,
        CHECK_CERT_TIME_NESTING = 8,
        CHECK_CERT_CRL = 9,
        SILENT_CRL_REFRESH = 10,
        FORCE_CRL_REFRESH_TIME = 11,
        DS_ALL_OPTIONS = 12,
        TREAT_WARNINGS_AS_ERROR = 13,
        DS_OFFLINE = 14
    }

    [TypeIdentifier("cbbabf07-d183-11d2-819c-00001c011f1d", "CCypher.enumPropertyName")]
    public enum enumPropertyName
    {
        scPropSmartcardName = 0,
        scPropSmartcardATRString = 1,
        scPropSmartcardATRHex = 2,
        scPropSmartcardCapacity = 3,
        scPropSmartcardUsed = 4,
        scPropSmartcardFree = 5,
        scPropDSFSVersion = 6,
        scPropDSFSAllocated = 7,
        scPropDSFSUsed = 8,
        scPropDSFSFree = 9,
        scPropDSFSCertStoreSize = 10,
        scPropUserDateBirth = 11,
        scPropUserUniqueIDString = 12,
        scPropUserUniqueIDHex = 13,
        scPropUserFirstName = 14,
        scPropUserLastName = 15,
        scPropUserFiscalCode = 16,
        scPropUserCountry = 17,
        scPropUserEmail = 18,
        scPropUserOrganization = 19,
        scPropUserOrganizationalUnit = 20,
        scPropUserSCNumber = 21
    }
}
