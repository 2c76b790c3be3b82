/*
 * Signs, verifies and reads smart-card data through a CCypher.Digest session. Each public
 * operation opens its own session with Init, which opens the default database and may log on. It
 * then does its work and calls Leave in a finally block to log off and drop the session. DoSign
 * uses one session for a whole batch: it builds a CAdES envelope or a PAdES signature for each
 * object and reports each one through NotifySigned or NotifyFaulted, then calls NotifyCompleted
 * once. Verification loads a signed container, and DoVerify collects each signature's status
 * together with the signer certificate that CertificateFromBuf decodes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using SignHelper.Common;
using SignHelper.Common.Interfaces;


namespace SignHelper.LanneZa
{
    /// <summary>
    /// Subclasses supply only the PIN overload of Sign; the other two Sign overloads route into it,
    /// the PIN-less one passing null.
    /// </summary>
    public abstract class SignLannezaBase : SignBase<SignObjectLanneZa>, ISignSmartCard, ISignPin<SignObjectLanneZa>
    {
        #region private Methods

        /// <summary>
        /// The result code is moved forward before each stage, so the catch reports the stage that
        /// threw: NoDatabase while configuring and opening the database, then WrongPin during
        /// logon, and NoError only after every step has succeeded. On any failure ds is set to
        /// null, so callers must check the result before touching ds. The constructor runs outside
        /// the try, so an exception there reaches the caller instead of becoming a code.
        /// </summary>
        private SignError Init(out CCypher.Digest ds, bool login, string pin = null)
        {
            ds = new CCypher.Digest();

            var result = SignError.GenericError;
            try
            {
                result = SignError.NoDatabase;

                // No GUI, and errors are raised as exceptions; the stage-based error mapping in
                // the catch below depends on failures being thrown.
                ds.SetParam(CCypher.enumPARAM.DS_GUI, false);
                ds.SetParam(CCypher.enumPARAM.DS_RAISE_EXCEPTIONS, true);

                string driverDb;
                // The default connection string is read from the library itself and used to open
                // the database; no database path is passed in by callers.
                ds.GetDefaultConnectionString(out driverDb);
                ds.OpenDb(driverDb);

                if (login)
                {
                    result = SignError.WrongPin;

                    // Logon(0) is the same call Leave uses to end a session, so an existing logon
                    // is closed before a new one is opened.
                    if (ds.IsLogon)
                        ds.Logon(0);

                    // A null PIN means an interactive logon; any other value, including an empty
                    // string, is passed to UnattendedLogon as the PIN.
                    if(pin == null)
                        ds.Logon(CCypher.enumLOGONTYPE.LOGONTYPE_INTERACTIVE);
                    else
                        ds.UnattendedLogon(pin, 0);
                }

                result = SignError.NoError;
            }
            catch (Exception)
            {
                // With ds null, the caller's Leave returns without calling anything for this
                // session.
                ds = null;
            }

            return result;
        }

        /// <summary>
        /// Takes ds by ref so the caller's variable is cleared too. Returns at once on null, which
        /// is what Init leaves after a failure, so every finally block can call it unconditionally.
        /// </summary>
        private void Leave(ref CCypher.Digest ds)
        {
            if (ds == null)
                return;

            if (ds.IsLogon)
                ds.Logon(0);

            ds = null;
        }

        /// <summary>
        /// Starts with Ok true and an empty list, then adds one SignatureData per signature index
        /// from 0 to count minus 1. Ok only says whether every library call completed; the validity
        /// of each signature is in its Status fields. If a call throws, Ok becomes false but
        /// entries already added stay: with 3 signatures and a failure at index 1, the list holds
        /// only the entry for index 0.
        /// </summary>
        private VerifyResult DoVerify(CCypher.Digest ds, int hP7M)
        {
            var result = new VerifyResult
            {
                Ok = true,
                Signatures = new List<SignatureData>()
            };

            try
            {
                int numSignatures;
                ds.P7kGetSignatureCount(hP7M, out numSignatures);

                for (var i = 0; i < numSignatures; i++)
                {
                    int status;
                    int timeStampStatus;
                    int certificateStatus;
                    string errorString;
                    string timeStampErrorString;
                    string certificateErrorString;
                    bool hasTimeStamp;

                    ds.P7kVerifySignature(hP7M, i, out status, out errorString, out hasTimeStamp, out timeStampStatus, out timeStampErrorString, out certificateStatus, out certificateErrorString);


                    // The hash type output is discarded; only the signer certificate buffer is
                    // used.
                    CCypher.enumHashType dummy; object objBuf;
                    ds.P7kGetSignerInfo(hP7M, i, out dummy, out objBuf);


                    var signData = new SignatureData
                        {
                            Status = status,
                            ErrorMessage = errorString,

                            HasTimeStamp = hasTimeStamp,
                            TimeStampStatus = timeStampStatus,
                            TimeStampErrorMessage = timeStampErrorString,

                            CertificateStatus = certificateStatus,
                            CertificateErrorMessage = certificateErrorString,

                            // get certificate
                            Certificate = CertificateFromBuf(ds, objBuf)
                        };

                    result.Signatures.Add(signData);
                }
            }
            catch (Exception)
            {
                result.Ok = false;
            }

            return result;
        }

        /// <summary>
        /// Loads the buffer into a certificate handle, then fills one field per x509GetInfo call
        /// from a category/item pair. CC_ALL gives the full text dump, CC_GENERAL gives the general
        /// fields, and CC_ISSUER and CC_SUBJECT are each read with the same seven items. The single
        /// str variable is reused for every read. If any call throws, x509Free is skipped and the
        /// exception goes to the caller.
        /// </summary>
        private SignCertificate CertificateFromBuf(CCypher.Digest ds, object certBuf)
        {
            int hCert;
            ds.x509LoadFromBuf(certBuf, out hCert);

            var certificate = new SignCertificate();

            string str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_ALL, CCypher.enumCertInfoItem.CI_NA, out str);
            certificate.AllData = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_GENERAL, CCypher.enumCertInfoItem.CI_ID, out str);
            certificate.Id = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_GENERAL, CCypher.enumCertInfoItem.CI_VALID_FROM, out str);
            certificate.ValidFrom = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_GENERAL, CCypher.enumCertInfoItem.CI_VALID_TO, out str);
            certificate.ValidTo = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_GENERAL, CCypher.enumCertInfoItem.CI_DESCRIPTION, out str);
            certificate.Description = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_GENERAL, CCypher.enumCertInfoItem.CI_CERTTYPE, out str);
            certificate.CertType = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_GENERAL, CCypher.enumCertInfoItem.CI_VERSION, out str);
            certificate.Version = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_GENERAL, CCypher.enumCertInfoItem.CI_SERIALNUMBER, out str);
            certificate.SerialNumber = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_GENERAL, CCypher.enumCertInfoItem.CI_ALGORITHMIDENTIFIER, out str);
            certificate.AlgorithmIdentifier = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_GENERAL, CCypher.enumCertInfoItem.CI_PUBLICKEYALG, out str);
            certificate.PublicKeyAlg = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_GENERAL, CCypher.enumCertInfoItem.CI_PUBLICKEYKEYLEN, out str);
            certificate.PublicKeyLen = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_GENERAL, CCypher.enumCertInfoItem.CI_THUMPRINTALG, out str);
            certificate.ThumprintAlg = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_GENERAL, CCypher.enumCertInfoItem.CI_THUMPRINT, out str);
            certificate.Thumprint = str;

            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_ISSUER, CCypher.enumCertInfoItem.CI_NAME, out str);
            certificate.IssuerCompleteName = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_ISSUER, CCypher.enumCertInfoItem.CI_DATEBIRTH, out str);
            certificate.IssuerDateBirth = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_ISSUER, CCypher.enumCertInfoItem.CI_FISCALCODE, out str);
            certificate.IssuerFiscalCode = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_ISSUER, CCypher.enumCertInfoItem.CI_EMAIL, out str);
            certificate.IssuerEMail = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_ISSUER, CCypher.enumCertInfoItem.CI_ROLE, out str);
            certificate.IssuerRole = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_ISSUER, CCypher.enumCertInfoItem.CI_FIRSTNAME, out str);
            certificate.IssuerFirstName = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_ISSUER, CCypher.enumCertInfoItem.CI_LASTNAME, out str);
            certificate.IssuerLastName = str;

            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_SUBJECT, CCypher.enumCertInfoItem.CI_NAME, out str);
            certificate.SubjectCompleteName = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_SUBJECT, CCypher.enumCertInfoItem.CI_DATEBIRTH, out str);
            certificate.SubjectDateBirth = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_SUBJECT, CCypher.enumCertInfoItem.CI_FISCALCODE, out str);
            certificate.SubjectFiscalCode = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_SUBJECT, CCypher.enumCertInfoItem.CI_EMAIL, out str);
            certificate.SubjectEMail = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_SUBJECT, CCypher.enumCertInfoItem.CI_ROLE, out str);
            certificate.SubjectRole = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_SUBJECT, CCypher.enumCertInfoItem.CI_FIRSTNAME, out str);
            certificate.SubjectFirstName = str;
            ds.x509GetInfo(hCert, CCypher.enumCertInfoCategory.CC_SUBJECT, CCypher.enumCertInfoItem.CI_LASTNAME, out str);
            certificate.SubjectLastName = str;

            // The handle is freed only after all fields have been copied into the returned object.
            ds.x509Free(hCert);

            return certificate;
        }

        #endregion



        #region ISignSmartCard Methods


        /// <summary>
        /// Passes a null PIN, which makes Init use an interactive logon.
        /// </summary>
        public SignCertificate ReadCertificate()
        {
            return ReadCertificate(null);
        }

        /// <summary>
        /// Logs on, takes the card certificate for the signing key type (KTC_SIGN) with an empty
        /// first argument, exports it to a buffer and decodes it. Returns null when Init fails.
        /// Exceptions after Init reach the caller, but Leave still closes the session.
        /// </summary>
        public SignCertificate ReadCertificate(string sPin)
        {
            CCypher.Digest ds = null;

            var result = SignError.GenericError;
            try
            {
                result = Init(out ds, true, sPin);
                if (result == SignError.NoError)
                {
                    int hCert;
                    int numCert;
                    object buf;

                    var keyType = CCypher.enumKeyType.KTC_SIGN;
                    ds.GetSmartCardCertificate("", keyType, out hCert, out numCert);
                    ds.ExportCertificateBuf(hCert, out buf);

                    return CertificateFromBuf(ds, buf);
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                Leave(ref ds);
            }
        }

        /// <summary>
        /// Opens a session without logging on. Each property is cast to its target type. A null
        /// result is accepted for the string fields but throws for the int and DateTime fields,
        /// because unboxing null fails. That exception reaches the caller after Leave has run.
        /// </summary>
        public SmartCardData ReadData()
        {
            CCypher.Digest ds = null;

            var result = SignError.GenericError;
            try
            {
                result = Init(out ds, false);
                if (result == SignError.NoError)
                {
                    var data = new SmartCardData
                        {
                            SmartcardName = (string)ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropSmartcardName),
                            SmartcardATRString = (string)ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropSmartcardATRString),
                            UserUniqueIDString = (string)ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropUserUniqueIDString),
                            UserFirstName = (string)ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropUserFirstName),
                            UserLastName = (string)ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropUserLastName),
                            UserFiscalCode = (string)ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropUserFiscalCode),
                            UserCountry = (string)ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropUserCountry),
                            UserEmail = (string)ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropUserEmail),
                            UserOrganization = (string)ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropUserOrganization),
                            UserOrganizationalUnit = (string)ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropUserOrganizationalUnit),
                            UserSCNumber = (string)ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropUserSCNumber),

                            SmartcardCapacity = (int)ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropSmartcardCapacity),
                            SmartcardUsed = (int)ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropSmartcardUsed),
                            SmartcardFree = (int)ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropSmartcardFree),

                            DSFSVersion = (int)ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropDSFSVersion),
                            DSFSAllocated = (int)ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropDSFSAllocated),
                            DSFSUsed = (int)ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropDSFSUsed),
                            DSFSFree = (int)ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropDSFSFree),
                            DSFSCertStoreSize = (int)ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropDSFSCertStoreSize),

                            SmartcardATRHex = (byte[])ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropSmartcardATRHex),
                            UserUniqueIDHex = (byte[])ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropUserUniqueIDHex),

                            UserDateBirth = (DateTime)ds.GetSmartCardProperty(CCypher.enumPropertyName.scPropUserDateBirth)
                        };
                    return data;
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                Leave(ref ds);
            }
        }

        /// <summary>
        /// Returns Init's code directly: NoError, NoDatabase, WrongPin or GenericError. A null PIN
        /// triggers an interactive logon. The session is closed in every case.
        /// </summary>
        public SignError CheckPin(string sPin)
        {
            CCypher.Digest ds = null;

            var result = SignError.GenericError;
            try
            {
                result = Init(out ds, true, sPin);
                return result;
            }
            finally
            {
                Leave(ref ds);
            }
        }

        #endregion


        /// <summary>
        /// Uses one logged-on session for the whole batch. Each object has its own try block, so
        /// one failure does not stop the rest. signResult records the stage at each point:
        /// DownloadError while loading input, SignNotValid during the signing call, GenericError
        /// while saving. A thrown exception is reported with the stage's code and its message.
        /// NotifyCompleted fires once in the finally block, even when Init fails, and before the
        /// session is closed.
        /// </summary>
        protected void DoSign(IEnumerable<SignObjectLanneZa> objs, string pin)
        {
            CCypher.Digest ds = null;
            try
            {
                var result = Init(out ds, true, pin);
                if (result == SignError.NoError)
                {
                    foreach (var signObject in objs)
                    {
                        var signResult = SignError.GenericError;
                        try
                        {
                            // The exception is caught below and reported with GenericError,
                            // because signResult has not yet moved forward.
                            if (signObject == null)
                                throw new Exception("Invalid sign object");

                            // CAdES builds a signed P7k container hashed with SHA-256. The
                            // certificate is read from the card again for each object.
                            if (signObject.Mode == SignMode.CAdES)
                            {
                                signResult = SignError.DownloadError;

                                int hCert;
                                int hP7M;
                                int numCert;

                                var signHashType = CCypher.enumHashType.HTC_SHA256;
                                var keyType = CCypher.enumKeyType.KTC_SIGN;

                                ds.GetSmartCardCertificate("", keyType, out hCert, out numCert);
                                ds.P7kNew(out hP7M);
                                ds.P7kSetType(hP7M, CCypher.enumP7kType.P7kSigned);

                                // The signer is attached before the content stream is opened; the
                                // content is then written between P7kContentInit and
                                // P7kContentFinish.
                                ds.P7kAddSignature(hP7M, signHashType, hCert);


                                ds.P7kContentInit(hP7M);
                                // A non-empty FilenameInput takes precedence, and Data is used
                                // only when no input file name is set.
                                if (!String.IsNullOrEmpty(signObject.FilenameInput))
                                    ds.P7kContentWriteFromFile(hP7M, signObject.FilenameInput);
                                else
                                    ds.P7kContentWriteFromBuf(hP7M, StreamToBuf(signObject.Data));

                                // A failure in P7kContentFinish is reported as SignNotValid.
                                signResult = SignError.SignNotValid;
                                ds.P7kContentFinish(hP7M);

                                signResult = SignError.GenericError;
                                // With no output file name, the signed bytes replace the object's
                                // Data stream, so the caller reads the result from the same
                                // property that held the input.
                                if (!String.IsNullOrEmpty(signObject.FilenameOutput))
                                    ds.P7kSaveToFile(hP7M, signObject.FilenameOutput);
                                else
                                {
                                    object objBuf;
                                    ds.P7kSaveToBuf(hP7M, out objBuf);

                                    signObject.Data = BufToStream((byte[]) objBuf);
                                }

                                ds.P7kFree(hP7M);

                                // Success is reported only after the container has been saved and
                                // freed.
                                NotifySigned(signObject);
                            }
                            else if (signObject.Mode == SignMode.PAdES)
                            {
                                // PAdES opens the PDF from the file name or, when none is set,
                                // from the Data stream, with the same precedence as CAdES.
                                signResult = SignError.DownloadError;

                                int hP7k;

                                if (!String.IsNullOrEmpty(signObject.FilenameInput))
                                {
                                    ds.PADES_OpenFromFile(signObject.FilenameInput, out hP7k);
                                }
                                else
                                {
                                    ds.PADES_OpenFromBuf(StreamToBuf(signObject.Data), out hP7k);
                                }


                                // Options are newline-separated key="value" lines. The date is
                                // DateTime.Now formatted by String.Format, so its text follows the
                                // current culture.
                                var optionsStr = String.Format("PdfSignUseImage=\"N\"\r\nPdfSignImage=\"\"\r\nPdfSignTimeType=\"2\"\r\nPdfSignDateTime=\"{0}\"\r\nPdfSignTSP=\"0\"", DateTime.Now);


                                // When an appearance is set, the signature is visible and 13
                                // values fill the placeholders in order, with each flag turned
                                // into a Y/N string by ToYN. For example, Left 10 and Top 20 give
                                // PdfSignX="10" and PdfSignY="20". Without an appearance, only
                                // PdfSignVisible="N" is added.
                                if (signObject.Appareance != null)
                                {
                                    optionsStr += String.Format("\r\nPdfSignVisible=\"Y\"\r\nPdfSignX=\"{0}\"\r\nPdfSignY=\"{1}\"\r\nPdfSignW=\"{2}\"\r\nPdfSignH=\"{3}\"\r\nPdfSignReason=\"{4}\"\r\nPdfSignCN=\"{5}\"\r\nPdfSignEmail=\"{6}\"\r\nPdfSignCF=\"{7}\"\r\nPdfSignRole=\"{8}\"\r\nPdfSignValid=\"{9}\"\r\nPdfSignIssue=\"{10}\"\r\nPdfSignTime=\"{11}\"\r\nPdfSignPage=\"{12}\"",
                                            signObject.Appareance.Left, signObject.Appareance.Top, signObject.Appareance.Width, signObject.Appareance.Height,
                                            signObject.Appareance.Reason, signObject.Appareance.FlagCN.ToYN(), signObject.Appareance.FlagEMail.ToYN(),
                                            signObject.Appareance.FlagCF.ToYN(), signObject.Appareance.FlagRole.ToYN(), signObject.Appareance.FlagValid.ToYN(),
                                            signObject.Appareance.FlagIssue.ToYN(), signObject.Appareance.FlagTime.ToYN(), signObject.Appareance.Page);
                                }
                                else
                                {
                                    optionsStr += "\r\nPdfSignVisible=\"N\"";
                                }


                                signResult = SignError.SignNotValid;
                                // A failure while adding the signature is reported as
                                // SignNotValid.
                                ds.PADES_AddSignature(hP7k, optionsStr);

                                signResult = SignError.GenericError;
                                // As in the CAdES branch, a missing output file name replaces Data
                                // with the signed PDF bytes.
                                if (!String.IsNullOrEmpty(signObject.FilenameOutput))
                                    ds.PADES_SaveToFile(hP7k, signObject.FilenameOutput);
                                else
                                {
                                    object objBuf;
                                    ds.PADES_SaveToBuf(hP7k, out objBuf);
                                    signObject.Data = BufToStream((byte[])objBuf);
                                }

                                ds.PADES_Free(hP7k);


                                NotifySigned(signObject);
                            }
                            else
                            {
                                // Unsupported modes are reported without throwing, so the loop
                                // goes on to the next object.
                                NotifyFaulted(signObject, SignError.GenericError, "Sign method Not implemeted yet");
                            }

                        }
                        catch (Exception ex)
                        {
                            NotifyFaulted(signObject, signResult, ex.Message);
                        }

                        
                    }
                }
                else
                {
                    // When Init fails, every object is faulted with Init's code and an empty
                    // message, and none of them is attempted.
                    foreach (var o in objs)
                        NotifyFaulted(o, result, "");
                }
            }
            finally
            {
                NotifyCompleted();
                Leave(ref ds);
            }
        }

        /// <summary>
        /// Wraps the single object in a one-item list and routes it through the batch overload.
        /// </summary>
        public void Sign(SignObjectLanneZa obj, string pin)
        {
            Sign(new List<SignObjectLanneZa> { obj }, pin);
        }

        /// <summary>
        /// A null PIN is passed on to the PIN overload.
        /// </summary>
        public override void Sign(IEnumerable<SignObjectLanneZa> objs)
        {
            Sign(objs, null);
        }

        public abstract void Sign(IEnumerable<SignObjectLanneZa> objs, string pin);

        /// <summary>
        /// Verification needs no logon. If Init fails, this returns Ok false with an empty list
        /// instead of throwing. An exception while loading the file is not caught here and reaches
        /// the caller, though Leave still runs.
        /// </summary>
        public override VerifyResult Verify(string filePath)
        {
            CCypher.Digest ds = null;

            var result = SignError.GenericError;
            try
            {
                result = Init(out ds, false);
                if (result != SignError.NoError)
                    return new VerifyResult { Ok = false, Signatures = new List<SignatureData>() };

                // load file embedded
                int hP7M;
                // The container is loaded into a handle, DoVerify reads it, and the handle is
                // freed before the result is returned.
                ds.P7kLoadFromFile(filePath, 0, out hP7M);

                var digestSignResult = DoVerify(ds, hP7M);

                ds.P7kFree(hP7M);

                return digestSignResult;
            }
            finally
            {
                Leave(ref ds);
            }
        }

        /// <summary>
        /// Works like the file-path overload, except the stream is first converted to a buffer with
        /// StreamToBuf.
        /// </summary>
        public override VerifyResult Verify(Stream fileStream)
        {
            CCypher.Digest ds = null;

            var result = SignError.GenericError;
            try
            {
                result = Init(out ds, false);
                if (result != SignError.NoError)
                    return new VerifyResult { Ok = false, Signatures = new List<SignatureData>() };

                // load file embedded
                int hP7M;
                ds.P7kLoadFromBuf(StreamToBuf(fileStream), 0, out hP7M);

                var digestSignResult = DoVerify(ds, hP7M);

                ds.P7kFree(hP7M);

                return digestSignResult;
            }
            finally
            {
                Leave(ref ds);
            }
        }
    }
}
