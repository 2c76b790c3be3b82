/*
 * Enums for sign errors, SISS provider and signature mode.
 */
namespace SignHelper.Common
{
    public enum SignError
    {
        /// <summary>
        /// NoError is -1, so GenericError is 0 and an unset SignError reads as GenericError.
        /// </summary>
        NoError = -1,
        GenericError = 0,
        NoDatabase,
        NoPin,
        NoSign,
        SignNotValid,
        WrongPin,
        DownloadError
    }

    public enum SISSProvider
    {
        SISS,
        SISSWAY
    }

    public enum SignMode
    {
        CAdES,
        PAdES
    }
}
