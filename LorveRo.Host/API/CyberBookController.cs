/*
 * Exposes HTTP actions, callable by GET or POST, that work with certificates found on the host
 * machine: a dialog-driven certificate picker, a JSON list of certificates for an mst value, PDF
 * and Office signing of base64 payloads, and three XML signing variants. Each signing action takes
 * a request object, writes status, description or message and signed data into it, and returns
 * that same object, so the caller always gets its own input back with the results attached. The
 * PDF and Office actions try every certificate matching the requested serial and stop at the first
 * one that yields output. The PDF and TT78 paths retry once with SHA1 when the signer's error text
 * contains "Invalid algorithm specified". Exceptions are caught per action and turned into a
 * status plus a fixed message, and the details go to the shared static logger.
 */
using LorveRo.Core.Common;
using LorveRo.Core.Sign;
using LorveRo.Host.Common;
using LorveRo.Host.Forms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.Http;
using System.Web.Http.Cors;

namespace LorveRo.Host.API
{
    /// <summary>
    /// Allows any origin, header and method, so scripts on pages from any site can call every
    /// action in this controller.
    /// </summary>
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    public class CyberBookController : ApiController
    {
        /// <summary>
        /// Static, so one logger serves every request. It is written on exception paths and when
        /// Pdf generates its own sign date.
        /// </summary>
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger("CyberBook");

        /// <summary>
        /// Shows the certificate picker modally on the host and blocks the request until the user
        /// closes it; TopMost keeps it above other windows. Only an OK result fills the response
        /// and sets status 100. A cancelled dialog returns a CertificateInfo2 with default Status
        /// and empty fields, which is not treated as an error.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public CertificateInfo2 GetCert(string Mst)
        {
            var response = new CertificateInfo2();
            try
            {
                using (var form = new frm_SelectCertMetro(Mst))
                {
                    // The form's Cert is assigned before showing and read back after OK; it is the
                    // only way the selection reaches this method.
                    form.Cert = new CertificateInfo();
                    form.TopMost = true;
                    if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // Copied field by field because the response type CertificateInfo2 differs
                        // from the form's CertificateInfo.
                        response.Base64 = form.Cert.Base64;
                        response.CN = form.Cert.CN;
                        response.Code = form.Cert.Code;
                        response.Email = form.Cert.Email;
                        response.IssuedBy = form.Cert.IssuedBy;
                        response.Serial = form.Cert.Serial;
                        response.UID = form.Cert.UID;
                        response.STT = form.Cert.STT;
                        response.ValidFrom = form.Cert.ValidFrom;
                        response.ValidTo = form.Cert.ValidTo;

                        response.Status = 100;
                        response.Description = "Success.";
                    }
                }
            }
            catch (Exception e)
            {
                // Status 101 is set only by an exception, and the exception text is returned to
                // the caller.
                response.Status = 101;
                response.Description = "Error exceptions :" + e.Message;
            }

            return response;
        }
        //api/cyberbook/GetCertStore?mst=
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public string GetCertStore(string mst)
        {
            // Returns every certificate GetListCert2 yields for mst. An empty list produces the
            // JSON "[]".
            List<X509Certificate2> listCA = DigitalCertificateInfo.GetListCert2(mst);

            List<CertificateInfoRA> listCertificateInfo = new List<CertificateInfoRA>();
            int i = 0;
            foreach (X509Certificate2 certSign in listCA)
            {
                CertificateInfoRA certinfo = new CertificateInfoRA();
                // STT is a zero-based running index as a string, because of the post-increment:
                // the first certificate gets "0", the second "1".
                certinfo.STT = (i++).ToString();
                certinfo.Serial = certSign.SerialNumber;
                certinfo.CN = certSign.GetNameInfo(X509NameType.SimpleName, false);
                // forIssuer true returns the issuer's simple name; the line above passes false to
                // get the subject's.
                certinfo.IssuedBy = certSign.GetNameInfo(X509NameType.SimpleName, true);
                // The "/" in a custom format is the current culture's date separator, so the
                // separator in the output depends on the host culture.
                certinfo.ValidFrom = certSign.NotBefore.ToString("dd/MM/yyyy");
                certinfo.ValidTo = certSign.NotAfter.ToString("dd/MM/yyyy");
                listCertificateInfo.Add(certinfo);
            }
            return JsonConvert.SerializeObject(listCertificateInfo);
        }

        //api/cyberbook/Pdf
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public PdfSignInfo_Sign Pdf([FromBody]PdfSignInfo_Sign signinfo)
        {

            // Empty FileData returns status 103 at once. Otherwise each matching certificate is
            // tried in turn: a hash is chosen, a sign date and appearance text are built, and
            // SignPdfBase64 is called. The first non-empty result sets 100 and ends the loop. When
            // every certificate fails, Status and Description hold the last attempt's errcode and
            // err. No match gives 102, and an exception gives 101.
            try
            {
                string err = "";
                // errcode starts at 100 and is passed by ref, so SignPdfBase64 can overwrite it.
                // This is the value reported when a certificate fails.
                int errcode = 100;
                if (String.IsNullOrEmpty(signinfo.FileData))
                {
                    signinfo.Status = 103;
                    signinfo.Description = "FileData is empty";
                    return signinfo;
                }
                List<X509Certificate2> Certs = DigitalCertificateInfo.GetListCert(signinfo.CertSerial);
                if (Certs.Count > 0)
                {
                    foreach (var cert in Certs)
                    {
                        // The hash follows the algorithm the issuer used to sign the certificate.
                        // Only an exact, case-insensitive "SHA256RSA" selects SHA256RSA, so for
                        // example "sha384RSA" falls back to SHA1RSA.
                        string algorsigner = "SHA1RSA";
                        if (cert.SignatureAlgorithm.FriendlyName.ToUpper() == "SHA256RSA")
                        {
                            algorsigner = "SHA256RSA";
                        }

                        // A caller-supplied SignDate is passed on untouched, in any format. When
                        // it is absent, the current local time is converted to the Windows zone
                        // "SE Asia Standard Time" and formatted as dd-MM-yyyy HH:mm:ss.
                        string _SignDate = signinfo.SignDate;
                        if( string.IsNullOrEmpty(signinfo.SignDate))
                        {
                            DateTime dtime = DateTime.Now;
                            TimeZoneInfo BaoCaoTimeZone = TimeZoneInfo.FindSystemTimeZoneById("SE Asia Standard Time");
                            // DateTime.Now has Kind Local, which matches the explicit source zone,
                            // so ConvertTime does not throw over a Kind mismatch.
                            DateTime dtimebc = TimeZoneInfo.ConvertTime(dtime, TimeZoneInfo.Local, BaoCaoTimeZone);
                            _logger.Info("2 tstTime:" + dtimebc.ToString());
                            _SignDate = dtimebc.ToString("dd-MM-yyyy HH:mm:ss");
                        }

                        string textSignature = "";
                        if (string.IsNullOrWhiteSpace(signinfo.SignatureText))
                        {
                            // The default appearance is two lines: a label with the subject's
                            // simple name, a newline, then a label with _SignDate. It is used only
                            // when SignatureText is null, empty or whitespace.
                            textSignature = "Ký bởi : " + cert.GetNameInfo(X509NameType.SimpleName, false) + "\nNgày ký: " + _SignDate;
                        }
                        else
                        {
                            textSignature = signinfo.SignatureText;
                        }

                        // A whitespace-only Base64Image is passed on as an empty string.
                        string Base64Images = "";
                        if (!string.IsNullOrWhiteSpace(signinfo.Base64Image))
                        {
                            Base64Images = signinfo.Base64Image;
                        }

                        PdfSign pdfSign = new PdfSign();

                        // Status is reset before each attempt, and every branch below overwrites
                        // it again.
                        signinfo.Status = FileStatus.New;
                        // Failure shows up as a null or empty FileDataSigned, with the reason in
                        // err and errcode, which come back by ref.
                        signinfo.FileDataSigned = pdfSign.SignPdfBase64(signinfo.FileData, cert, textSignature, signinfo.FieldName, _SignDate,
                            Base64Images, signinfo.SignTemplate, "", signinfo.Page, signinfo.PX, signinfo.PY, signinfo.PW, signinfo.PH
                            , signinfo.SignatureBorder, signinfo.SignatureTextColor, signinfo.FontSize, algorsigner, ref err, ref errcode);
                        if (!string.IsNullOrEmpty(signinfo.FileDataSigned))
                        {
                            signinfo.Status = 100;
                            signinfo.Description = "Success";
                            break;
                        }
                        else if (err.Contains("Invalid algorithm specified"))
                        {
                            // This retry runs only when the first attempt failed with that text.
                            // It reuses the same certificate, appearance and date, changing only
                            // the algorithm.
                            algorsigner = "SHA1RSA";
                            signinfo.FileDataSigned = pdfSign.SignPdfBase64(signinfo.FileData, cert, textSignature, signinfo.FieldName, _SignDate,
                              Base64Images, signinfo.SignTemplate, "", signinfo.Page, signinfo.PX, signinfo.PY, signinfo.PW, signinfo.PH
                              , signinfo.SignatureBorder, signinfo.SignatureTextColor, signinfo.FontSize, algorsigner, ref err, ref errcode);
                            if (!string.IsNullOrEmpty(signinfo.FileDataSigned))
                            {
                                signinfo.Status = 100;
                                signinfo.Description = "Success";
                                signinfo.ErrorDetail = "";
                                // Success on the retry returns at once and also clears
                                // ErrorDetail, which the first-try success path leaves as sent.
                                return signinfo;
                            }
                        }
                        // Reached when this certificate failed. The loop moves on to the next
                        // certificate, so the final values reflect the last one tried.
                        signinfo.Status = errcode;
                        signinfo.Description = err;
                    }
                }
                else
                {
                    // Status 102 is set only when the lookup finds no certificate at all.
                    signinfo.Status = 102;
                    signinfo.Description = "Không tìm thấy chứng thư số.";
                }
            }
            catch (Exception ex)
            {
                // The full exception goes to the log, while the caller gets only a fixed message.
                _logger.Error("CyberBook SignPdf error: " + ex.ToString());
                signinfo.Status = 101;
                signinfo.Description = "Lỗi trong quá trình ký. Vui lòng thử lại";
            }


            return signinfo;

        }

        //api/cyberbook/Office
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public OfficeSignInfo_Book Office([FromBody]OfficeSignInfo_Book signinfo)
        {

            // Follows the same pattern as Pdf, without choosing an algorithm, date or appearance.
            // Each certificate goes to SignOfficeBase64, and the first non-empty result sets 100.
            // A failed certificate and a missing certificate both give 104, unlike Pdf's 102.
            try
            {
                if (String.IsNullOrEmpty(signinfo.FileData))
                {
                    signinfo.Status = 103;
                    signinfo.Description = "FileData is empty";
                    return signinfo;
                }
                // err is shared by ref across iterations, so the failure description is whatever
                // the last call left in it.
                string err = "";
                List<X509Certificate2> Certs = DigitalCertificateInfo.GetListCert(signinfo.CertSerial);
                if (Certs.Count > 0)
                {
                    foreach (X509Certificate2 _cert in Certs)
                    {
                        // A new OfficeSign, with an empty constructor argument, is created for
                        // every certificate.
                        OfficeSign officeSig = new OfficeSign("");
                        signinfo.FileDataSigned = officeSig.SignOfficeBase64(signinfo.FileData, _cert, ref err);
                        if (!string.IsNullOrEmpty(signinfo.FileDataSigned))
                        {
                            signinfo.Status = 100;
                            signinfo.Description = "Success";
                            break;
                        }
                        signinfo.Status = 104;
                        signinfo.Description = err;
                    }
                }
                else
                {
                    signinfo.Status = 104;
                    signinfo.Description = "Không tìm thấy chứng thư số.";
                }
            }
            catch (Exception ex)
            {
                _logger.Error("CyberBook Office error: " + ex.ToString());
                signinfo.Status = 101;
                signinfo.Description = "Lỗi trong quá trình ký. Vui lòng thử lại";
            }

            return signinfo;
        }

        //api/cyberbook/SignXmlNTK
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public XmlSignInfo_Tax_NTK SignXmlNTK([FromBody]XmlSignInfo_Tax_NTK signinfo)
        {
            // The certificate is chosen inside XmlSign from CertSerial. SignDate must parse with
            // one of four formats and must not be later than the current local time. Unlike TT32
            // and TT78, there is no tolerance. A null or unmatched SignDate makes ParseExact
            // throw, which lands in the catch as a generic error.
            try
            {
                string err = "";
                X509Certificate2 cert = new X509Certificate2();
                signinfo.Status = FileStatus.New;
                XmlSign XmlSig = new XmlSign(signinfo.CertSerial);
                // The signature includes key info and the signing certificate, and whitespace is
                // removed.
                XmlSig.IncludeKeyInfo = true;
                XmlSig.IncludeSignatureCertificate = true;
                XmlSig.RemoveWhitespaces = true;

                // Invariant culture, so "/" and "-" must appear literally. A date-only value
                // parses as midnight of that day.
                string[] dateFormats = { "dd-MM-yyyy HH:mm:ss", "dd/MM/yyyy HH:mm:ss", "dd-MM-yyyy", "dd/MM/yyyy" };
                DateTime tSignDate = DateTime.ParseExact(signinfo.SignDate, dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None);

                // The parsed value has Kind Unspecified and is compared by ticks against local
                // now.
                if (tSignDate <= DateTime.Now)
                {
                    // A null XmlData skips signing and falls into the error branch with an empty
                    // err.
                    if (signinfo.XmlData != null)
                        signinfo.XmlData = XmlSig.SignXmlNTK(signinfo.XmlData, signinfo.SignDate, signinfo.TagSign, signinfo.TagSignName, ref err, ref cert);
                    // A null result from SignXmlNTK signals failure, and err carries the reason.
                    if (signinfo.XmlData != null)
                    {
                        signinfo.Status = FileStatus.Signed;
                        signinfo.Message = "Ký số tài liệu thành công.";
                    }
                    else
                    {
                        signinfo.Status = FileStatus.Error;
                        signinfo.XmlData = null;
                        signinfo.Message = err;
                    }
                }
                else
                {
                    signinfo.Status = FileStatus.Error;
                    signinfo.Message = "Thời gian ký không được phép lớn hơn ngày hiện tại.";
                    signinfo.XmlData = null;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("CyberBook SignXmlNTK error: " + ex.ToString());
                signinfo.Status = FileStatus.Error;
                signinfo.Message = "Lỗi trong quá trình ký. Vui lòng thử lại";
                signinfo.XmlData = null;
            }

            return signinfo;
        }
        // api/cyberbook/SignXmlTT32 

        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public XmlSignInfo_Bill SignXmlTT32([FromBody]XmlSignInfo_Bill signinfo)
        {
            // Same flow as SignXmlNTK, with three differences. The sign date may be up to five
            // minutes ahead. The parsed DateTime and TypeID go to SignXml. On success, the serial
            // returned by ref replaces the requested CertSerial. No XmlSign options are set here,
            // so the defaults of XmlSign apply.
            try
            {
                string err = "";
                string CertSerial = "";
                X509Certificate2 cert = new X509Certificate2();
                signinfo.Status = FileStatus.New;
                XmlSign XmlSig = new XmlSign(signinfo.CertSerial);
                string[] dateFormats = { "dd-MM-yyyy HH:mm:ss", "dd/MM/yyyy HH:mm:ss", "dd-MM-yyyy", "dd/MM/yyyy" };
                DateTime tSignDate = DateTime.ParseExact(signinfo.SignDate, dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None);
                // Example: at 10:00:00, a SignDate of 10:04:59 the same day is accepted and
                // 10:05:01 is rejected.
                if (tSignDate <= DateTime.Now.AddMinutes(5))
                {
                    if (signinfo.XmlData != null)
                        signinfo.XmlData = XmlSig.SignXml(signinfo.XmlData, signinfo.TypeID, ref err, tSignDate, ref CertSerial, ref cert);
                    if (signinfo.XmlData != null)
                    {
                        signinfo.Status = FileStatus.Signed;
                        // The caller learns the serial of the certificate actually used.
                        signinfo.CertSerial = CertSerial;
                        signinfo.Message = "Ký số tài liệu thành công.";
                    }
                    else
                    {
                        signinfo.Status = FileStatus.Error;
                        signinfo.XmlData = null;
                        signinfo.Message = err;
                    }
                }
                else
                {
                    signinfo.Status = FileStatus.Error;
                    signinfo.Message = "Thời gian ký không được phép lớn hơn ngày hiện tại.";
                    signinfo.XmlData = null;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("CyberBook SignXmlTT32 error: " + ex.ToString());
                signinfo.Status = FileStatus.Error;
                signinfo.Message = "Lỗi trong quá trình ký. Vui lòng thử lại";
                signinfo.XmlData = null;
            }

            return signinfo;
        }

        // api/cyberbook/SignXmlTT78 

        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public XmlSignInfo_Bill78 SignXmlTT78([FromBody]XmlSignInfo_Bill78 signinfo)
        {
            // Like TT32, with key info off, the certificate included and whitespace removed. It
            // adds a default signature node and one SHA1 retry. Every path returns inside the try
            // or the catch.
            try
            {
                string err = "";
                string CertSerial = "";
                // An empty algor on the first call leaves the algorithm choice to SignXmlTT78. The
                // retry passes "SHA1".
                string algor = string.Empty;
                X509Certificate2 cert = new X509Certificate2();
                signinfo.Status = FileStatus.New;
                XmlSign XmlSig = new XmlSign(signinfo.CertSerial);
                XmlSig.IncludeKeyInfo = false;
                XmlSig.IncludeSignatureCertificate = true;
                XmlSig.RemoveWhitespaces = true;
                if (string.IsNullOrEmpty(signinfo.NodeSignature))
                {
                    // Applied when NodeSignature is null or empty.
                    signinfo.NodeSignature = "DSCKS";
                }
                string[] dateFormats = { "dd-MM-yyyy HH:mm:ss", "dd/MM/yyyy HH:mm:ss", "dd-MM-yyyy", "dd/MM/yyyy" };
                DateTime tSignDate = DateTime.ParseExact(signinfo.SignDate, dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None);
                // Keeps the unsigned input, because signinfo.XmlData is overwritten by the first
                // call. This lets the retry sign the original XML rather than null.
                string strData = signinfo.XmlData;
                if (tSignDate <= DateTime.Now.AddMinutes(5))
                {
                    if (signinfo.XmlData != null)
                        signinfo.XmlData = XmlSig.SignXmlTT78(strData, signinfo.TagSign, signinfo.NodeSignature, signinfo.TagSigner, ref err, tSignDate, signinfo.SignDate, algor, ref CertSerial, ref cert);
                    if (signinfo.XmlData != null)
                    {
                        signinfo.Status = FileStatus.Signed;
                        signinfo.CertSerial = CertSerial;
                        signinfo.Message = "Ký số tài liệu thành công.";
                    }
                    else
                    {
                        // The retry reuses the same tag names, dates and XmlSign instance,
                        // changing only algor.
                        if (err.Contains("Invalid algorithm specified"))
                        {
                            algor = "SHA1";
                            signinfo.XmlData = XmlSig.SignXmlTT78(strData, signinfo.TagSign, signinfo.NodeSignature, signinfo.TagSigner, ref err, tSignDate, signinfo.SignDate, algor, ref CertSerial, ref cert);
                            if (signinfo.XmlData == null)
                            {
                                signinfo.Status = FileStatus.Error;
                                signinfo.XmlData = null;
                                signinfo.Message = err;
                                return signinfo;
                            }
                            else
                            {
                                signinfo.Status = FileStatus.Signed;
                                signinfo.CertSerial = CertSerial;
                                signinfo.Message = "Ký số tài liệu thành công.";
                                return signinfo;
                            }
                        }

                        signinfo.Status = FileStatus.Error;
                        signinfo.XmlData = null;
                        signinfo.Message = err;
                        return signinfo;
                    }
                }
                else
                {
                    signinfo.Status = FileStatus.Error;
                    // Appends the parsed and current times, formatted with the host culture, so
                    // the caller can see the clock difference.
                    signinfo.Message = "Thời gian ký không được phép lớn hơn ngày hiện tại." + tSignDate.ToString() + "--" + DateTime.Now.ToString();
                    signinfo.XmlData = null;
                    return signinfo;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("CyberBook SignXmlTT78 error: " + ex.ToString());
                signinfo.Status = FileStatus.Error;
                // Unlike the other actions, this one appends the exception message to the text
                // returned to the caller.
                signinfo.Message = "Lỗi trong quá trình ký. Vui lòng thử lại" + ex.Message;
                signinfo.XmlData = null;
                return signinfo;
            }

            return signinfo;
        }
    }
}
