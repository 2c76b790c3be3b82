/*
 * Reads the card's certificate, with or without a PIN, and its stored data.
 */
namespace SignHelper.Common.Interfaces
{
    public interface ISignSmartCard
    {
        SignCertificate ReadCertificate();
        SignCertificate ReadCertificate(string pin);
        SmartCardData ReadData();
    }
}
