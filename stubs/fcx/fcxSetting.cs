// Stand-in for the fcx COM component (fcx.fcxSetting): keeps the settings that SignGraphometricBase writes.
using System.Runtime.InteropServices;

namespace fcx
{
    [Guid("2273D2D1-F3DA-4902-BFB5-D445BAC7ED7E")]
    public class fcxSetting
    {
        public bool SignatureSaveSignedFileInSameFolder { get; set; }
        public bool SignatureOverwriteFile { get; set; }
        public bool SignatureOpenPdfAfterSign { get; set; }
        public bool SignatureNoPdfSignInfo { get; set; }
        public bool AdvancedSignatureFromTabletPC { get; set; }
        public bool AdvancedSignatureNoPrintStamp { get; set; }
        public bool AdvancedSignatureNoTimestamp { get; set; }
        public bool AdvancedSignatureUseInkColor { get; set; }
        public fcx_InkColor AdvancedSignatureInkColor { get; set; }
        public bool AdvancedSignatureShowSignatureFieldsAfterSign { get; set; }
        public bool AdvancedSignatureShowSignatureFieldsBeforeSign { get; set; }
        public bool AdvancedSignatureShowDocumentInSecondaryMonitor { get; set; }
        public bool AdvancedSignaturePreviewControllerEnabled { get; set; }
        public bool AdvancedSignatureShownDocumentSignAllMode { get; set; }
        public string PdfViewerSignatureFieldSelectedColor { get; set; }
        public fcx_TabletPCModel AdvancedSignatureTabletPCModel { get; set; }
        public fcx_ExternalDeviceTabletModel AdvancedSignatureExternalDeviceTabletModel { get; set; }
    }
}
