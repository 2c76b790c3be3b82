/*
 * Enums for SISS request and response values.
 */
namespace SignHelper.Siss
{
    #region Siss helper types
    public enum EsitoOperazioneOttieniDocumento
    {
        FIRMA_OK,
        FIRMA_LEGALE_RIFIUTATA
    }
    public enum FirmaMarca
    {
        FIRMA,
        FIRMAMARCA,
        MARCA
    }
    public enum Firmato
    {
        FALSE,
        TRUE
    }
    /// <summary>
    /// FirmatoSN puts N at 0 and S at 1, while YesNo puts S first, so converting between them by
    /// integer flips the meaning.
    /// </summary>
    public enum FirmatoSN
    {
        N,
        S
    }
    public enum Formato
    {
        PDF,
        TEXT,
        JPEG
    }
    /// <summary>
    /// FormatoIT keeps Formato's order, so the two convert by integer value.
    /// </summary>
    public enum FormatoIT
    {
        PDF,
        TESTO,
        JPEG
    }
    public enum OKKO
    {
        OK,
        KO
    }
    public enum OperationResult
    {
        OK,
        AUTORIZZAZIONE_FALLITA,
        FIRMA_LEGALE_RIFIUTATA,
        FIRMA_KO,
        MARCA_KO,
        KO
    }
    public enum PDLState
    {
        A,
        D
    }
    /// <summary>
    /// Provider has the same members in the same order as SISSProvider, so an integer cast maps
    /// each one to its same-named counterpart.
    /// </summary>
    public enum Provider
    {
        SISS,
        SISSWAY
    }
    public enum SessoCittadino
    {
        M,
        F
    }
    public enum SiNo
    {
        SI,
        NO
    }
    public enum TipoFirma
    {
        OPERATORE,
        LEGALE_OPERATORE
    }
    public enum YesNo
    {
        S,
        N
    }
    #endregion
}
