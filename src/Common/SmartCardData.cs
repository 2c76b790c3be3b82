/*
 * Holder for smart card and card-holder data. Each property matches an enumPropertyName member
 * without its scProp prefix, with ints for counts, byte arrays for the hex forms and a DateTime
 * for the birth date.
 */
using System;

namespace SignHelper.Common
{
    public class SmartCardData
    {
        // Smartcard data
        public string SmartcardName { get; set; }
        public string SmartcardATRString { get; set; }
        public string UserUniqueIDString { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public string UserFiscalCode { get; set; }
        public string UserCountry { get; set; }
        public string UserEmail { get; set; }
        public string UserOrganization { get; set; }
        public string UserOrganizationalUnit { get; set; }
        public string UserSCNumber { get; set; }
        public int SmartcardCapacity { get; set; }
        public int SmartcardUsed { get; set; }
        public int SmartcardFree { get; set; }
        public int DSFSVersion { get; set; }
        public int DSFSAllocated { get; set; }
        public int DSFSUsed { get; set; }
        public int DSFSFree { get; set; }
        public int DSFSCertStoreSize { get; set; }
        public byte[] SmartcardATRHex { get; set; }
        public byte[] UserUniqueIDHex { get; set; }
        /// <summary>
        /// An unset UserDateBirth stays at DateTime.MinValue instead of null, so check for that
        /// value.
        /// </summary>
        public DateTime UserDateBirth { get; set; }
    }
}
