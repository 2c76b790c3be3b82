/*
 * Signs files with a graphometric signature through the fcx engine. The constructor fixes the
 * engine settings and picks a tablet PC model or an external device model. DoSign then handles
 * each request in turn: it builds a semicolon-separated configuration string from SignLayout and a
 * reader name chosen by GetReaderName, signs either the input file or a copy of it, and reports
 * each outcome through NotifySigned or NotifyFaulted before a single NotifyCompleted. Verification
 * is handed to SignLanneZa. The engine objects live for the whole instance and are released in the
 * finalizer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using SignHelper.Common;
using SignHelper.Common.Interfaces;
using SignHelper.LanneZa;

namespace SignHelper.Graphometric
{
    public abstract class SignGraphometricBase : SignBase<SignObjectGraphometric>
    {
        private fcx.fcxCore _fcxcore;
        private fcx.fcxSetting _fcxsetting;
        public GraphometricSignLayout SignLayout { get; set; }
        public string SelectedReader { get; set; }

        /// <summary>
        /// DeviceModel is cast to the TabletPC model enum or the external device model enum
        /// depending on FromTabletPC, so its value must be valid for the enum that is chosen.
        /// </summary>
        public SignGraphometricBase(bool FromTabletPC, int DeviceModel)
        {
            _fcxcore = new fcx.fcxCore();
            _fcxsetting = new fcx.fcxSetting();
            _fcxsetting.SignatureSaveSignedFileInSameFolder = true;           
            _fcxsetting.AdvancedSignatureFromTabletPC = false;
            _fcxsetting.SignatureOverwriteFile = true;
            _fcxsetting.SignatureOpenPdfAfterSign = false;
            _fcxsetting.SignatureNoPdfSignInfo = true;
            _fcxsetting.AdvancedSignatureNoPrintStamp = true;
            _fcxsetting.AdvancedSignatureNoTimestamp = true;
            _fcxsetting.AdvancedSignatureUseInkColor = true;
            _fcxsetting.AdvancedSignatureInkColor = fcx.fcx_InkColor.fcx_InkColor_Blue;
            _fcxsetting.AdvancedSignatureShowSignatureFieldsAfterSign = false;
            _fcxsetting.AdvancedSignatureShowSignatureFieldsBeforeSign = false;
            _fcxsetting.AdvancedSignatureShowDocumentInSecondaryMonitor = true;
            _fcxsetting.AdvancedSignaturePreviewControllerEnabled = true;
            _fcxsetting.AdvancedSignatureShownDocumentSignAllMode = true;
            _fcxsetting.PdfViewerSignatureFieldSelectedColor = "#FF8000";

            // This replaces the false set above with the caller's choice, and the same flag
            // decides which model property receives DeviceModel.
            _fcxsetting.AdvancedSignatureFromTabletPC = FromTabletPC;
            if (FromTabletPC)
            {
                _fcxsetting.AdvancedSignatureTabletPCModel = (fcx.fcx_TabletPCModel)DeviceModel;
            }
            else
            {
                _fcxsetting.AdvancedSignatureExternalDeviceTabletModel = (fcx.fcx_ExternalDeviceTabletModel)DeviceModel;
            }

            SignLayout = new GraphometricSignLayout();
            // DoSign checks SignLayout.IsSet to choose between a fixed widget position and the
            // viewer layout options.
            SignLayout.Unset();

        }

        ~SignGraphometricBase()
        {
            // Each object is released only when it is a COM object, and both fields are cleared
            // afterwards.
            if (_fcxcore != null && Marshal.IsComObject(_fcxcore))
            {
                Marshal.FinalReleaseComObject(_fcxcore);
            }
            if (_fcxsetting != null && Marshal.IsComObject(_fcxsetting))
            {
                Marshal.FinalReleaseComObject(_fcxsetting);
            }
            _fcxcore = null;
            _fcxsetting = null;
        }

        /// <summary>
        ///     Restituisce il nome del lettore da utilizzare
        /// </summary>
        private string GetReaderName()
        {
            string retVal = null;
            
                fcx.fcxReaders readers = _fcxcore.GetReaders(true, true);
                string _readerName = string.Empty;

                // The loop stops once the selected reader is found, while retVal keeps the first
                // non-smartcard reader as the fallback. For example, with readers A (smartcard), B
                // and C and SelectedReader "C", the method returns C; with SelectedReader "X" it
                // returns B. With no non-smartcard reader it returns null, and DoSign then writes
                // "Readername=;".
                for (var i = 0; i < readers.Count && string.IsNullOrEmpty(_readerName); i++)
                {
                    if (!readers[i].SmartCard)
                    {
                        string current = readers[i].Name;

                        // Assegno il valore di default a retVal ma solo se non è già stato settato
                        retVal = retVal ?? current;

                        // se SelectedReader è stato impostato verifica se è questo lettore
                        if (!string.IsNullOrEmpty(SelectedReader) && SelectedReader == current)
                        {
                            _readerName = current;
                        }
                    }
                }

            return string.IsNullOrEmpty(_readerName) ? retVal : _readerName;
        }

        /// <summary>
        ///     Restituisce la lista dei lettori, che possono essere utilizzati con la firma grafometrica.
        ///     In pratica tutti quelli che non sono SmartCard
        /// </summary>
        public List<string> GetManagedCertificates()
        {
            var retVal = new List<string>();
            fcx.fcxReaders readers = _fcxcore.GetReaders(true, true);
            for (int i = 0; i < readers.Count; i++)
            {
                if (!readers[i].SmartCard) retVal.Add(readers[i].Name);
            }
            return retVal;
        }

        /// <summary>
        /// Each object is handled on its own, and exceptions are caught per object so later objects
        /// still run. NotifyCompleted fires once after the loop, even for an empty sequence. If
        /// objs is null, foreach throws before any notification is sent.
        /// </summary>
        public void DoSign(IEnumerable<SignObjectGraphometric> objs)
        {
           
            bool res = false;
            string err = string.Empty;
            foreach (SignObjectGraphometric conf in objs)
            {
                // Every failure is reported with GenericError.
                SignError serr = SignError.GenericError;
                try
                {
                    // With layout Page=1, Left=100, Top=200, Width=150, Height=50 and reader R,
                    // the string becomes
                    // "BiometricData=1;WidgetPDFSignaturePosition=1|100|200|150|50|;Readername=R;BiometricDataSignerCertFile=;".
                    var cfg = "BiometricData=1;";
                    if (SignLayout.IsSet)
                    {
                        cfg += string.Format("WidgetPDFSignaturePosition={0}|{1}|{2}|{3}|{4}|;",
                                                               SignLayout.Page, SignLayout.Left,
                                                               SignLayout.Top, SignLayout.Width,
                                                               SignLayout.Height);
                    }
                    else
                    {
                        cfg += "BiometricSignaturePdfViewerLayoutOptions=STARTFROMFIRSTPAGE|INITIALZOOMFITPAGE;";
                    }
                    // Readers are enumerated again for every object.
                    cfg +="Readername=" + GetReaderName() + ";";
                    cfg += "BiometricDataSignerCertFile=;";
                    

                    // A copy is signed only when the output name is non-empty and differs from the
                    // input name, ignoring case, so in that case the input file stays untouched.
                    bool useOutput = !string.IsNullOrEmpty(conf.FilenameOutput) && !conf.FilenameInput.Equals(conf.FilenameOutput, StringComparison.OrdinalIgnoreCase);
                    string inputFile = conf.FilenameInput;
                    if (useOutput)
                    {
                        File.Copy(conf.FilenameInput, conf.FilenameOutput, true);
                        inputFile = conf.FilenameOutput;
                    }
                    // This reset means the finally block still sees false if Execute throws.
                    res = false;
                    try
                    {
                        res = _fcxcore.Execute(inputFile, fcx.fcx_action.fcx_action_sign,
                                               fcx.fcx_mode.fcx_mode_singlefile, cfg, out err);

                        if (res)
                        {
                            NotifySigned(conf);
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(err))
                            {
                                NotifyFaulted(conf, serr, err);
                            }
                            else
                            {
                                NotifyFaulted(conf, serr, "Unexpected error");
                            }
                        }
                    }
                    finally
                    {
                        // Removes the copy after a failed or throwing Execute. A failed File.Copy
                        // happens before this try block, so it never reaches this cleanup.
                        if (useOutput && !res)
                            File.Delete(conf.FilenameOutput);
                    }
                }
                catch (Exception ex)
                {
                    // This covers exceptions from copying, deleting and the engine, and it reports
                    // only the exception's message.
                    NotifyFaulted(conf, serr, ex.Message);
                }
            }
            NotifyCompleted();
        }

        public override VerifyResult Verify(string filePath)
        {
            return new SignLanneZa().Verify(filePath);
        }

        public override VerifyResult Verify(Stream fileStream)
        {
            return new SignLanneZa().Verify(fileStream);
        }
    }

    /// <summary>
    /// DoSign reads only FilenameInput and FilenameOutput; ID and Data are not used in the signing
    /// path.
    /// </summary>
    public class SignObjectGraphometric : ISignObject
    {
        public string ID { get; set; }
        public string FilenameInput { get; set; }
        public string FilenameOutput { get; set; }
        public Stream Data { get; set; }
    }
}
