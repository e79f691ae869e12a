/*
 * Exposes Web API actions that sign and verify documents on the machine that hosts the service.
 * The PDF and Office signing actions open a modal Windows Forms dialog where the user picks a
 * certificate and template. The serial-based action finds certificates by serial number and shows
 * no dialog. Each signing action writes its result into the request object it received, signs
 * through PdfSign or OfficeSign, and on success logs in through LogingServer to record the
 * certificate's details. Verification loads a base64 PDF and returns its signatures as a JSON
 * list.
 */
using LorveRo.Core.Common;
using LorveRo.Core.Sign;
using LorveRo.Host.Common;
using LorveRo.Host.Forms;
using LorveRo.Host.Helpers;
using LorveRoLib.Pdf;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Web.Http;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace LorveRo.Host.API
{
    /// <summary>
    /// Any origin, header and method may call these actions, so script from pages on other origins
    /// can post documents here.
    /// </summary>
    [System.Web.Http.Cors.EnableCors("*", "*", "*")]
    public class LorveRoController : ApiController
    {
        /// <summary>
        /// One static logger is shared by every controller instance; the exception handlers and the
        /// serial action's timestamp conversion write to it.
        /// </summary>
        static readonly ILog _logger = LogManager.GetLogger("LorveRo");

        /// <summary>
        /// Accepts both GET and POST; the request body is bound to signinfo, which is updated in
        /// place and returned as the response.
        /// </summary>
        [HttpPost, AcceptVerbs("GET", "POST")]
        public PdfSignInfo_Sign SignPdf([FromBody]PdfSignInfo_Sign signinfo)
        {
            try
            {
                // ErrorDetail and Status are passed by ref into SignPdfBase64, which can overwrite
                // them; they start out empty and 100.
                string ErrorDetail = "";
                int Status = 100;
                X509Certificate2 _cert = new X509Certificate2();

                TemplatePDF templatePDF = new TemplatePDF();
                // The dialog is built with blank certificate and template objects, and after OK
                // its Cert and TemplatePDF properties hold the user's choice. If the user cancels,
                // none of the signing runs and the request is returned with its fields unchanged.
                frm_PDFSigningOptions options = new frm_PDFSigningOptions("", "") { Cert = new X509Certificate2(), TemplatePDF = new TemplatePDF() };
                // TopMost keeps the dialog above other windows; ShowDialog blocks this request
                // until the user closes it.
                options.TopMost = true;
                if (options.ShowDialog() == DialogResult.OK)
                {
                    _cert = options.Cert;
                    templatePDF = options.TemplatePDF;
                    PdfSignTemplate pdfTemplate = new PdfSignTemplate();
                    string txt = pdfTemplate.GetTextSignature(templatePDF, _cert, signinfo.SignDate);
                    string tsaUrl = pdfTemplate.GetTSAConfig();
                    int ImageMode = 0;

                    // ImageMode stays 0 unless a named template sets AppearanceMode to the string
                    // "1" or "2"; any other value, such as "3", leaves it at 0.
                    if (templatePDF.Name != null)
                    {
                        if(templatePDF.AppearanceMode == "1")
                        {
                            ImageMode = 1;
                        }
                        if (templatePDF.AppearanceMode == "2")
                        {
                            ImageMode = 2;
                        }
                    }
                    else if (String.IsNullOrEmpty(signinfo.SignDate))
                    {
                        txt = txt + Environment.NewLine + signinfo.SignDate;
                    }
                    int borderSign = signinfo.SignatureBorder;

                    PdfSign pdfsign = new PdfSign();
                    signinfo.Status = FileStatus.New;
                    string sigAlgorithm = "SHA1RSA";

                    // The choice comes from the friendly name of the certificate's own signature
                    // algorithm, compared in upper case; only sha256RSA selects SHA256RSA, so a
                    // name such as sha384RSA falls back to SHA1RSA.
                    if (_cert.SignatureAlgorithm.FriendlyName.ToUpper() == "SHA256RSA")
                    {
                        sigAlgorithm = "SHA256RSA";
                    }

                    // An empty result means signing failed. The reason is then in ErrorDetail and
                    // a code in Status, and the code below tests the returned string rather than
                    // Status.
                    signinfo.FileDataSigned = pdfsign.SignPdfBase64(signinfo.FileData, _cert, txt, signinfo.FieldName, signinfo.SignDate, templatePDF.Base64Images, ImageMode, tsaUrl, signinfo.Page, signinfo.PX, signinfo.PY, signinfo.PW, signinfo.PH, borderSign, signinfo.SignatureTextColor, signinfo.FontSize, sigAlgorithm, ref ErrorDetail, ref Status);

                    if (!String.IsNullOrEmpty(signinfo.FileDataSigned))
                    {
                        // On success the status is set to 100 directly instead of copying the
                        // Status filled in by the call.
                        signinfo.Status = 100;
                        signinfo.ErrorDetail = "";
                        // Login and audit logging sit in their own try block with an empty catch,
                        // so a failure there never turns an already signed document into an error.
                        try
                        {
                            ResponeTokenAPI loginResult = LogingServer.Login();
                            if (!String.IsNullOrEmpty(loginResult.token))
                            {
                                string APIName = "api/lorvero/signpdf";

                                string dt = DateTime.Now.ToString();

                                nInfoCertificate ifc = new nInfoCertificate();
                                string uid = ifc.fX509GetUID(_cert);
                                // Keeps the text after the last colon of the UID, so "abc:123"
                                // gives "123"; with no colon LastIndexOf returns -1 and the whole
                                // UID is kept.
                                string iden = uid.Substring(uid.LastIndexOf(":") + 1);

                                string commonName = _cert.GetNameInfo(X509NameType.SimpleName, false);
                                string sub = _cert.Subject;
                                string serial = _cert.SerialNumber;
                                // The same status 5 and provider text are sent for every logged
                                // call in all three signing actions.
                                int status = 5;
                                string provider = "LorveRo Cloud";

                                // Passing true reads the issuer's simple name, so copName holds
                                // the issuing authority's name, not the signer's.
                                string copName = _cert.GetNameInfo(X509NameType.SimpleName, true);
                                string validfrom = _cert.NotBefore.ToString();
                                string validto = _cert.NotAfter.ToString();

                                LogingServer.SaveLog(APIName, dt, iden, commonName, sub, serial, status, provider, loginResult.token,  copName, validfrom, validto);

                            }
                        }
                        catch
                        {
                        }

                    }
                    else
                    {

                        // The signing is retried once on this certificate when the error text
                        // contains this message. The retry reuses the same ref variables, so if it
                        // fails they hold the retry's error. A successful retry returns at once
                        // and skips the audit log.
                        if (ErrorDetail.Contains("Invalid algorithm specified"))
                        {
                            sigAlgorithm = "SHA1";
                            signinfo.FileDataSigned = pdfsign.SignPdfBase64(signinfo.FileData, _cert, txt, signinfo.FieldName, signinfo.SignDate, templatePDF.Base64Images, ImageMode, tsaUrl, signinfo.Page, signinfo.PX, signinfo.PY, signinfo.PW, signinfo.PH,borderSign, signinfo.SignatureTextColor, signinfo.FontSize, sigAlgorithm, ref ErrorDetail, ref Status);

                            if (!String.IsNullOrEmpty(signinfo.FileDataSigned))
                            {
                                signinfo.Status = Status;
                                signinfo.ErrorDetail = "";
                                return signinfo;
                            }
                        }

                        // On failure the response carries the status and message from the last
                        // SignPdfBase64 call.
                        signinfo.Status = Status;
                        signinfo.ErrorDetail = ErrorDetail;
                    }

                }
            }
            catch (Exception ex)
            {
                // The full exception goes to the log, while the caller gets only a fixed
                // Vietnamese message and the error status.
                _logger.Error("Pdf error: " + ex.ToString());
                signinfo.Status = FileStatus.Error;
                signinfo.ErrorDetail = "Lỗi trong quá trình ký. Vui lòng thử lại";
            }
            return signinfo;
        }


        /// <summary>
        /// Signs with a certificate chosen by serial number instead of through the dialog, and
        /// takes the image, template mode and signature text from the request.
        /// </summary>
        [HttpPost, AcceptVerbs("GET", "POST")]
        public PdfSignInfo_Sign SignPdfSerial([FromBody] PdfSignInfo_Sign signinfo)
        {
            try
            {
                string ErrorDetail = "";
                int Status = 100;
                
                // A missing or whitespace-only FileData skips signing and returns status 107.
                if (!String.IsNullOrWhiteSpace(signinfo.FileData))
                {
                    // Every certificate matching CertSerial is listed; an empty list returns
                    // status 102.
                    List<X509Certificate2> listcert = DigitalCertificateInfo.GetListCert(signinfo.CertSerial);
                    if (listcert.Count > 0)
                    {
                        // The certificates are tried in order and the first success ends the loop.
                        // Each failure overwrites Status and ErrorDetail, so after the loop they
                        // describe the last certificate tried.
                        foreach (X509Certificate2 _cert in listcert)
                        {
                            string sigAlgorithm = "SHA1RSA";
                            if (_cert.SignatureAlgorithm.FriendlyName.ToUpper() == "SHA256RSA")
                            {
                                sigAlgorithm = "SHA256RSA";
                            }
                            // The date goes into a local copy, so the request's SignDate is
                            // returned exactly as it was sent.
                            var SignDate = signinfo.SignDate;

                            if (String.IsNullOrEmpty(SignDate))
                            {
                                DateTime Time = DateTime.Now;
                                // FindSystemTimeZoneById throws when this Windows zone ID is not
                                // installed, and the outer catch then returns status 101.
                                TimeZoneInfo tzi = TimeZoneInfo.FindSystemTimeZoneById("SE Asia Standard Time");
                                DateTime tstTime = TimeZoneInfo.ConvertTime(Time, TimeZoneInfo.Local, tzi);

                                _logger.Info("2 tstTime:" + tstTime.ToString());
                                // Day-month-year with 24-hour time, and the same value is passed
                                // to the signer as the signing date.
                                SignDate = tstTime.ToString("dd-MM-yyyy HH:mm:ss");
                                _logger.Info("3 tstTime:" + SignDate);

                            }

                            // Text supplied in the request wins; otherwise two lines are built
                            // from the signer's simple name and the date.
                            var txt = signinfo.SignatureText;
                            if (String.IsNullOrWhiteSpace(txt))
                            {
                                txt = "Ký bởi : " + _cert.GetNameInfo(X509NameType.SimpleName, false) + "\nNgày ký: " + SignDate;
                            }
                            var txtImagesBase64 = signinfo.Base64Image;
                            PdfSign pdfsign = new PdfSign();
                            signinfo.Status = FileStatus.New;

                            // A missing TSA URL is filled from the template configuration and
                            // stored back on the request, so later certificates in the loop and
                            // the response reuse it.
                            if(string.IsNullOrEmpty(signinfo.TSAUrl))
                            {
                                PdfSignTemplate pdfTemplate = new PdfSignTemplate();
                                signinfo.TSAUrl = pdfTemplate.GetTSAConfig();
                            }

                            // Unlike SignPdf, the images and the template mode come from the
                            // request, and signing starts from the sign date worked out above.
                            signinfo.FileDataSigned = pdfsign.SignPdfBase64(signinfo.FileData, _cert, txt, signinfo.FieldName, SignDate,  txtImagesBase64, signinfo.SignTemplate, signinfo.TSAUrl, signinfo.Page, signinfo.PX, signinfo.PY, signinfo.PW, signinfo.PH, signinfo.SignatureBorder, signinfo.SignatureTextColor, signinfo.FontSize, sigAlgorithm, ref ErrorDetail, ref Status);

                            if (!String.IsNullOrEmpty(signinfo.FileDataSigned))
                            {
                                signinfo.Status = 100;
                                signinfo.ErrorDetail = "";
                                try
                                    {
                                        ResponeTokenAPI loginResult = LogingServer.Login();
                                        if (!String.IsNullOrEmpty(loginResult.token))
                                        {
                                            string APIName = "api/lorvero/signpdfserial";

                                            string dt = DateTime.Now.ToString();

                                            nInfoCertificate ifc = new nInfoCertificate();
                                            string uid = ifc.fX509GetUID(_cert);
                                            string iden = uid.Substring(uid.LastIndexOf(":") + 1);

                                            string commonName = _cert.GetNameInfo(X509NameType.SimpleName, false);
                                            string sub = _cert.Subject;
                                            string serial = _cert.SerialNumber;
                                            int status = 5;
                                            string provider = "LorveRo Cloud";

                                            string copName = _cert.GetNameInfo(X509NameType.SimpleName, true);
                                            string validfrom = _cert.NotBefore.ToString();
                                            string validto = _cert.NotAfter.ToString();

                                            LogingServer.SaveLog(APIName, dt, iden, commonName, sub, serial, status, provider, loginResult.token, copName, validfrom, validto);

                                        }
                                    }
                                    catch
                                    {
                                    }
                                // Stops at the first certificate that signs successfully, so later
                                // matches are never used and control falls through to the final
                                // return.
                                break;
                            }
                            else
                            {

                                // The retry uses SHA1RSA on the same certificate. On success it
                                // returns at once, skipping both the audit log and the remaining
                                // certificates.
                                if (ErrorDetail.Contains("Invalid algorithm specified"))
                                {
                                    sigAlgorithm = "SHA1RSA";
                                    signinfo.FileDataSigned = pdfsign.SignPdfBase64(signinfo.FileData, _cert, txt, signinfo.FieldName, SignDate, txtImagesBase64, signinfo.SignTemplate, signinfo.TSAUrl, signinfo.Page, signinfo.PX, signinfo.PY, signinfo.PW, signinfo.PH, signinfo.SignatureBorder, signinfo.SignatureTextColor, signinfo.FontSize, sigAlgorithm, ref ErrorDetail, ref Status);

                                    if (!String.IsNullOrEmpty(signinfo.FileDataSigned))
                                    {
                                        signinfo.Status = 100;
                                        signinfo.ErrorDetail = "";
                                        return signinfo;
                                    }
                                }

                                signinfo.Status = Status;
                                signinfo.ErrorDetail = ErrorDetail;
                            }

                        }
                    }
                    else
                    {
                        signinfo.Status = 102;
                        signinfo.ErrorDetail = "Không tìm thấy chứng thư số.";
                    }
                }
                else
                {
                    signinfo.Status = 107;
                    signinfo.ErrorDetail = "Không có dữ liệu ký.";
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Pdf serial error: " + ex.ToString());
                // A failure anywhere in the loop, including the time zone lookup, ends with status
                // 101 and the generic message.
                signinfo.Status = 101;
                signinfo.ErrorDetail = "Lỗi trong quá trình ký. Vui lòng thử lại";
            }
            return signinfo;

        }

        /// <summary>
        /// Signs an Office document with a certificate chosen in the same dialog; no template is
        /// set, because only the certificate is read back.
        /// </summary>
        [HttpPost, AcceptVerbs("GET", "POST")]
        public OfficeSignInfo_Sign SignOffice([FromBody]OfficeSignInfo_Sign signinfo)
        {
            try
            {
                string ErrorDetail="";
                X509Certificate2 _cert = new X509Certificate2();
                frm_PDFSigningOptions options = new frm_PDFSigningOptions("", "") { Cert = new X509Certificate2()};
                options.TopMost = true;
                if (options.ShowDialog() == DialogResult.OK)
                {
                    _cert = options.Cert;
                    OfficeSign _sign = new OfficeSign("");
                    // Signing runs only when FileData is present; otherwise the request is marked
                    // as an error with a fixed message.
                    if (signinfo?.FileData != null)
                    {
                        signinfo.Status = FileStatus.New;
                        // SignOfficeBase64 returns the signed file as base64 and reports any
                        // problem through ErrorDetail.
                        signinfo.DataSigned = _sign.SignOfficeBase64(signinfo.FileData, _cert, ref ErrorDetail);

                        signinfo.Status = FileStatus.Signed;
                        try
                        {
                            ResponeTokenAPI loginResult = LogingServer.Login();
                            if (!String.IsNullOrEmpty(loginResult.token))
                            {
                                string APIName = "api/lorvero/signoffice";

                                string dt = DateTime.Now.ToString();

                                nInfoCertificate ifc = new nInfoCertificate();
                                // The identifier, names, serial and validity dates are built
                                // exactly as in the PDF actions, and only the API name differs.
                                string uid = ifc.fX509GetUID(_cert);
                                string iden = uid.Substring(uid.LastIndexOf(":") + 1);

                                string commonName = _cert.GetNameInfo(X509NameType.SimpleName, false);
                                string sub = _cert.Subject;
                                string serial = _cert.SerialNumber;
                                int status = 5;
                                string provider = "LorveRo Cloud";

                                string copName = _cert.GetNameInfo(X509NameType.SimpleName, true);
                                string validfrom = _cert.NotBefore.ToString();
                                string validto = _cert.NotAfter.ToString();

                                LogingServer.SaveLog(APIName, dt, iden, commonName, sub, serial, status, provider, loginResult.token, copName, validfrom, validto);

                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        signinfo.Status = FileStatus.Error;
                        signinfo.ErrorDetail = "Không có dữ liệu ký";
                    }

                }
            }
            catch (Exception ex)
            {
                // The full exception is logged, and the caller gets the generic message with the
                // error status.
                _logger.Error("Office  error: " + ex.ToString());
                signinfo.Status = FileStatus.Error;
                signinfo.ErrorDetail = "Lỗi trong quá trình ký. Vui lòng thử lại";
            }
            return signinfo;

        }


        /// <summary>
        /// Returns a JSON array with one entry per signature in the PDF, never a typed object, so
        /// callers must parse the string.
        /// </summary>
        [HttpPost, AcceptVerbs("GET", "POST")]
        public string VerifyPdf([FromBody] VerifySignature signinfo)
        {
            List<VerifySignature> listVF = new List<VerifySignature>();
            try
            {
                PdfSignature signaturePdf = new PdfSignature();
                // Invalid base64 throws here and goes to the catch below, which returns a single
                // Status 2 entry.
                signaturePdf.LoadPdfDocument(Convert.FromBase64String(signinfo.FileData));
                // Signatures are listed by signing time, earliest first.
                var ordered = signaturePdf.DocumentProperties.DigitalSignatures.OrderBy(x => x.SignatureTime);

                foreach (var item in ordered)
                {
                    VerifySignature vf = new VerifySignature();
                    string timeSign = item.SignatureTime.ToString("dd/MM/yyyy HH:mm:ss tt");
                    vf.SignDate = timeSign;
                    // Turns the field name into a readable label, so "Signature1" becomes "Chữ ký
                    // 1" followed by the signer's simple name.
                    vf.SignatureName = item.SignatureName.Replace("Signature", "Chữ ký ") + ": Ký bởi " + item.SignatureCertificate.GetNameInfo(X509NameType.SimpleName, false);
                    bool isValid = item.SignatureIsValid;
                    // A valid signature sets all three status texts; an invalid one leaves
                    // CertificateStatus unset.
                    if (isValid)
                    {
                        vf.SignatureStatus = "Chữ ký số hợp lệ.";
                        vf.FileIntegrity = "Tài liệu chưa bị thay đổi từ khi được ký số.";
                        vf.CertificateStatus = "Chứng thư số của người ký hợp lệ tại thời điểm ký số.";
                    }
                    else
                    {
                        vf.SignatureStatus = "Chữ ký số không hợp lệ.";
                        vf.FileIntegrity = "Tài liệu đã bị thay đổi sau khi được ký số.";
                    }
                    bool isTimeStamped = item.SignatureIsTimestamped;

                    if (isTimeStamped)
                    {
                        vf.CertificateTSAStatus = "Chữ ký số có gắn dấu thời gian hợp lệ";
                        // The timestamp authority's certificate is exported in DER form and then
                        // encoded as base64.
                        vf.Base64CertificateTSA = Convert.ToBase64String(item.TimestampInfo.TsaCertificate.Export(X509ContentType.Cert));
                    }
                    // CheckDate records when verification ran; the format shows 24-hour time
                    // followed by the AM/PM designator.
                    vf.CheckDate = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss tt");
                    vf.Base64Certificate = Convert.ToBase64String(item.SignatureCertificate.Export(X509ContentType.Cert));
                    // Status 1 marks an entry that came from a parsed signature.
                    vf.Status = 1;
                    listVF.Add(vf);
                }
                string jsonString = JsonConvert.SerializeObject(listVF);
                return jsonString;
            }
            catch (Exception)
            {
                // Any failure adds an entry with Status 2. Because listVF is declared outside the
                // try, entries added before the failure stay ahead of it in the returned array.
                listVF.Add(new VerifySignature()
                {
                    Status = 2,
                });
                string jsonString = JsonConvert.SerializeObject(listVF);
                return jsonString;
            }
            
        }

        [HttpPost, AcceptVerbs("GET", "POST")]
        public string VerifyOffice([FromBody] VerifySignature signinfo)
        {
            // Every request gets this same fixed Vietnamese message, whatever its content.
            return "Chưa có hàm xử lý kiểm tra file office";
        }

    }
}
