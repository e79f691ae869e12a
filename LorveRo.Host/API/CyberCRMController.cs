/*
 * Provides a certificate picker and two PDF signing actions that build their appearance from a
 * template through PdfSignTemplate. SignPdf asks the user to choose a certificate and template in
 * a dialog. SignMultiPdf skips the dialog and looks the certificate up by serial. Both choose
 * SHA256RSA or SHA1RSA from the certificate, retry once with SHA1RSA on "Invalid algorithm
 * specified", and report through Status and ErrorDetail. After a first-try success, each logs in
 * to LogingServer and sends a usage record; any failure there is swallowed so it cannot change the
 * signing result.
 */
using LorveRo.Core.Common;
using LorveRo.Core.Sign;
using LorveRo.Host.Common;
using LorveRo.Host.Forms;
using LorveRo.Host.Helpers;
using System;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.Http;
using System.Web.Http.Cors;

namespace LorveRo.Host.API
{
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    public class CyberCRMController : ApiController
    {
        /// <summary>
        /// Static, shared by all requests, and used only in the exception handlers.
        /// </summary>
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("CyberCRM");

        /// <summary>
        /// Unlike the other GetCert, this returns the form's own CertificateInfo object and has no
        /// try/catch, so exceptions reach Web API. A cancelled dialog returns a new, empty
        /// CertificateInfo.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public CertificateInfo GetCert(string Mst)
        {
            var response = new CertificateInfo();
            using (var form = new frm_SelectCertMetro(Mst))
            {
                form.Cert = new CertificateInfo();
                form.TopMost = true;
                if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    response = form.Cert;
                }
            }

            return response;
        }
        //api/CyberCRM/SignPdf
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public PdfSignInfo_CRM SignPdf([FromBody]PdfSignInfo_CRM signinfo)
        {

            // Proceeds only when the options dialog returns OK. Any other result returns signinfo
            // as received, with Status untouched. Exceptions set Error with a fixed ErrorDetail.
            try
            {
                string err = "";
                int errcode = 100;
                X509Certificate2 cert = new X509Certificate2();
                TemplatePDF TemplatePDF = new TemplatePDF();
                // Cert and TemplatePDF are seeded before showing and read back after OK. The
                // dialog result is captured before Dispose.
                var form = new frm_PDFSigningOptions(signinfo.MST, signinfo.CertSerial);
                form.Cert = new X509Certificate2();
                form.TemplatePDF = new TemplatePDF();
                form.TopMost = true;
                System.Windows.Forms.DialogResult dialogResult = form.ShowDialog();
                form.Dispose();
                if (dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    cert = form.Cert;
                    TemplatePDF = form.TemplatePDF;
                    PdfSignTemplate pdfSignTemplate = new PdfSignTemplate();
                    // The appearance text comes from the chosen template, the certificate and the
                    // caller's SignDate. The TSA URL comes from configuration.
                    string Signature = pdfSignTemplate.GetTextSignature(TemplatePDF, cert, signinfo.SignDate);
                    string TSAUrl = pdfSignTemplate.GetTSAConfig();
                    int imageMode = 0;
                    // imageMode stays 0 unless the template has a Name and AppearanceMode is
                    // exactly "1" or "2". For example, Name "A" with mode "3" gives 0.
                    if (TemplatePDF.Name != null)
                    {
                        if (TemplatePDF.AppearanceMode == "1")
                        {
                            imageMode = 1;
                        }
                        if (TemplatePDF.AppearanceMode == "2")
                        {
                            imageMode = 2;
                        }
                    }

                    // Only an exact, case-insensitive "SHA256RSA" certificate algorithm selects
                    // SHA256RSA; anything else uses SHA1RSA.
                    string algorsigner = "SHA1RSA";
                    if (cert.SignatureAlgorithm.FriendlyName.ToUpper() == "SHA256RSA")
                    {
                        algorsigner = "SHA256RSA";
                    }

                    PdfSign pdfSign = new PdfSign();

                    signinfo.Status = FileStatus.New;
                    // A font size of 0 is passed here, whereas CyberBookController passes the
                    // caller's FontSize.
                    signinfo.FileDataSigned = pdfSign.SignPdfBase64(signinfo.FileData, cert, Signature, signinfo.FieldName,
                        signinfo.SignDate, TemplatePDF.Base64Images, imageMode, TSAUrl, signinfo.Page, signinfo.PX, signinfo.PY
                        , signinfo.PW, signinfo.PH, signinfo.SignatureBorder, signinfo.SignatureTextColor, 0, algorsigner, ref err, ref errcode);

                    if (!string.IsNullOrEmpty(signinfo.FileDataSigned))
                    {
                        signinfo.Status = FileStatus.Signed;
                        signinfo.ErrorDetail = "";

                        // The usage log is sent only after a first-try success. The empty catch
                        // keeps login or network failures from turning a signed result into an
                        // error.
                        try
                        {
                            ResponeTokenAPI _TokenAPI = LogingServer.Login();
                            if (!string.IsNullOrEmpty(_TokenAPI.token))
                            {
                                string RequestPath = "api/cybercrm/signpdf";
                                string RequestTime = DateTime.Now.ToString();
                                nInfoCertificate objCheckCert = new nInfoCertificate();
                                string CertUID = objCheckCert.fX509GetUID(cert);
                                // Keeps the text after the last ':' of the UID. With no colon,
                                // LastIndexOf returns -1 and the whole UID is kept. For example,
                                // "X:0101" becomes "0101".
                                string TaxId = CertUID.Substring(CertUID.LastIndexOf(":") + 1);
                                string CertCN = cert.GetNameInfo(X509NameType.SimpleName, false);
                                string CertSubject = cert.Subject;
                                string SerialNumber = cert.SerialNumber;
                                int Partner = 2;
                                string ClientName = "CyberQLBH";
                                string IssuedBy = cert.GetNameInfo(X509NameType.SimpleName, true);
                                // Formatted with the host culture's default pattern, unlike the
                                // fixed dd/MM/yyyy used in GetCertStore.
                                string ValidFrom = cert.NotBefore.ToString();
                                string ValidTo = cert.NotAfter.ToString();

                                LogingServer.SaveLog(RequestPath, RequestTime, TaxId, CertCN, CertSubject, SerialNumber, Partner, ClientName, _TokenAPI.token, IssuedBy, ValidFrom, ValidTo);
                            }
                        }
                        catch
                        {

                        }

                    }
                    else
                    {
                        // A success on this SHA1RSA retry returns early, so no usage log is sent
                        // for it.
                        if (err.Contains("Invalid algorithm specified"))
                        {
                            algorsigner = "SHA1RSA";
                            signinfo.FileDataSigned = pdfSign.SignPdfBase64(signinfo.FileData, cert, Signature, signinfo.FieldName,
                          signinfo.SignDate, TemplatePDF.Base64Images, imageMode, TSAUrl, signinfo.Page, signinfo.PX, signinfo.PY
                          , signinfo.PW, signinfo.PH, signinfo.SignatureBorder, signinfo.SignatureTextColor, 0, algorsigner, ref err, ref errcode);
                            if (!string.IsNullOrEmpty(signinfo.FileDataSigned))
                            {
                                signinfo.Status = FileStatus.Signed;
                                signinfo.ErrorDetail = "";
                                return signinfo;
                            }
                        }

                        // Status becomes Error, and ErrorDetail holds err from the last call.
                        signinfo.Status = FileStatus.Error;
                        signinfo.ErrorDetail = err;

                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged without a prefix, and the caller gets a fixed message.
                _logger.Error(ex.ToString());
                signinfo.Status = FileStatus.Error;
                signinfo.ErrorDetail = "Lỗi trong quá trình ký. Vui lòng thử lại";
            }


            return signinfo;

        }

        //api/CyberCRM/SignMultiPdf
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public PdfSignInfo_CRM SignMultiPdf([FromBody]PdfSignInfo_CRM signinfo)
        {

            // Signs without showing a dialog. The certificate comes from GetCert by CertSerial,
            // and the template is the fresh TemplatePDF just assigned to the form. Empty FileData
            // skips everything and returns signinfo as received. The signing, retry and usage-log
            // steps match SignPdf, with its own request path.
            try
            {
                string err = "";
                int errcode = 100;
                X509Certificate2 cert = new X509Certificate2();
                TemplatePDF TemplatePDF = new TemplatePDF();
                var form = new frm_PDFSigningOptions(signinfo.MST, signinfo.CertSerial);
                form.Cert = new X509Certificate2();
                form.TemplatePDF = new TemplatePDF();

                if(!string.IsNullOrEmpty(signinfo.FileData))
                {
                    {
                        cert = DigitalCertificateInfo.GetCert(signinfo.CertSerial);
                        // This is the empty TemplatePDF assigned above, so imageMode depends on
                        // its default Name and AppearanceMode.
                        TemplatePDF = form.TemplatePDF;
                        form.Dispose();

                        PdfSignTemplate pdfSignTemplate = new PdfSignTemplate();

                        string Signature = pdfSignTemplate.GetTextSignature(TemplatePDF, cert, signinfo.SignDate);
                        string TSAUrl = pdfSignTemplate.GetTSAConfig();
                        int imageMode = 0;
                        if (TemplatePDF.Name != null)
                        {
                            if (TemplatePDF.AppearanceMode == "1")
                            {
                                imageMode = 1;
                            }
                            if (TemplatePDF.AppearanceMode == "2")
                            {
                                imageMode = 2;
                            }
                        }

                        string algorsigner = "SHA1RSA";
                        // Uses the same algorithm rule as SignPdf: SHA256RSA only for an exact
                        // "SHA256RSA" match.
                        if (cert.SignatureAlgorithm.FriendlyName.ToUpper() == "SHA256RSA")
                        {
                            algorsigner = "SHA256RSA";
                        }

                        PdfSign pdfSign = new PdfSign();


                        signinfo.Status = FileStatus.New;
                        signinfo.FileDataSigned = pdfSign.SignPdfBase64(signinfo.FileData, cert, Signature, signinfo.FieldName,
                            signinfo.SignDate, TemplatePDF.Base64Images, imageMode, TSAUrl, signinfo.Page, signinfo.PX, signinfo.PY
                            , signinfo.PW, signinfo.PH, signinfo.SignatureBorder, signinfo.SignatureTextColor, 0, algorsigner, ref err, ref errcode);


                        if (!string.IsNullOrEmpty(signinfo.FileDataSigned))
                        {

                            signinfo.Status = FileStatus.Signed;
                            signinfo.ErrorDetail = "";

                            try
                            {
                                ResponeTokenAPI _TokenAPI = LogingServer.Login();
                                if (!string.IsNullOrEmpty(_TokenAPI.token))
                                {
                                    // This request path tells the usage record apart from
                                    // SignPdf's.
                                    string RequestPath = "api/cybercrm/signmultipdf";
                                    string RequestTime = DateTime.Now.ToString();
                                    nInfoCertificate objCheckCert = new nInfoCertificate();
                                    string CertUID = objCheckCert.fX509GetUID(cert);
                                    // Takes the text after the last ':' of the UID, or the whole
                                    // UID when it has no colon.
                                    string TaxId = CertUID.Substring(CertUID.LastIndexOf(":") + 1);
                                    string CertCN = cert.GetNameInfo(X509NameType.SimpleName, false);
                                    string CertSubject = cert.Subject;
                                    string SerialNumber = cert.SerialNumber;
                                    int Partner = 2;
                                    string ClientName = "CyberQLBH";
                                    string IssuedBy = cert.GetNameInfo(X509NameType.SimpleName, true);
                                    string ValidFrom = cert.NotBefore.ToString();
                                    string ValidTo = cert.NotAfter.ToString();

                                    LogingServer.SaveLog(RequestPath, RequestTime, TaxId, CertCN, CertSubject, SerialNumber, Partner, ClientName, _TokenAPI.token, IssuedBy, ValidFrom, ValidTo);
                                }
                            }
                            catch
                            {

                            }

                        }
                        else
                        {
                            if (err.Contains("Invalid algorithm specified"))
                            {
                                // A success on the retry returns before the usage-log block, so no
                                // usage log is sent for it.
                                algorsigner = "SHA1RSA";
                                signinfo.FileDataSigned = pdfSign.SignPdfBase64(signinfo.FileData, cert, Signature, signinfo.FieldName,
                              signinfo.SignDate, TemplatePDF.Base64Images, imageMode, TSAUrl, signinfo.Page, signinfo.PX, signinfo.PY
                              , signinfo.PW, signinfo.PH, signinfo.SignatureBorder, signinfo.SignatureTextColor, 0, algorsigner, ref err, ref errcode);
                                if (!string.IsNullOrEmpty(signinfo.FileDataSigned))
                                {
                                    signinfo.Status = FileStatus.Signed;
                                    signinfo.ErrorDetail = "";
                                    return signinfo;
                                }
                            }

                            // Reached when both the first attempt and any retry failed;
                            // ErrorDetail carries err from the last call.
                            signinfo.Status = FileStatus.Error;
                            signinfo.ErrorDetail = err;

                        }
                    }
                } 
            }
            catch (Exception ex)
            {
                _logger.Error(ex.ToString());
                signinfo.Status = FileStatus.Error;
                // Unlike SignPdf, this returns the full exception text, stack included, behind a
                // "C-" prefix.
                signinfo.ErrorDetail = "C-Lỗi trong quá trình ký. Vui lòng thử lại" + ex.ToString();
            }


            return signinfo;

        }
    }
}
