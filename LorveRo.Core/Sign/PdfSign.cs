/*
 * Produces signed PDFs as base64 strings through PdfSignature, using a certificate supplied by the
 * caller. Each overload first checks revocation: online OCSP comes first, then online CRL if OCSP
 * gave an error, unknown or no-URL result, then offline CRL if one of those three results still
 * stands. Only a final Ok status leads to signing. The document is decoded, the visible signature
 * is configured (font, text, page, a rectangle or preset position, an optional image and date) and
 * it is signed under the timestamp standard. Failures never throw to the caller: they return null
 * with a Vietnamese message in ref message, and the widest overload also sets a numeric code.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using LorveRoLib.Certificates;
using System.Drawing;
using System.Drawing.Drawing2D;
using LorveRoLib.Pdf;
using System.IO;
using log4net;
using LorveRo.Core.Common;
using HashAlgorithm = LorveRoLib.HashAlgorithm;

namespace LorveRo.Core.Sign
{
    public class PdfSign
    {
        /// <summary>
        /// One logger is shared by all instances, named after the class's short name.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(typeof(PdfSign).Name);
        private readonly string subjectName;
        private X509Certificate2 cert = null;

        
        public PdfSign()
        {

        }

        /// <summary>
        /// Overload that places the signature in an explicit rectangle and always hashes with
        /// SHA-256. It returns the signed PDF as base64, or null with message set.
        /// </summary>
        public string SignPdfBase64(string fileData, X509Certificate2 x509, string textSignature, string base64Images, int typeImage, string urlTimestamp, int page, int pageX, int pageY, int pageW, int pageH,int border, ref string message)
        {
            if (x509 != null)
            {
                string ocspUrl = "";
                // ocspUrl is passed by ref through every check in the cascade. For example, if the
                // OCSP responder is unreachable it returns OCSPError, the online CRL check then
                // runs, and if that returns Ok signing goes ahead.
                CertificateStatus status = DigitalCertificate.VerifyDigitalCertificate(x509, VerificationType.OnlineOCSP, ref ocspUrl);
                if (status == CertificateStatus.OCSPError || status == CertificateStatus.OCSPUnknown || status == CertificateStatus.OCSPUrlNotFound)
                {
                    status = DigitalCertificate.VerifyDigitalCertificate(x509, VerificationType.OnlineCRL, ref ocspUrl);
                }
                // Runs the offline CRL check only when the online CRL result is still OCSPError,
                // OCSPUnknown or OCSPUrlNotFound. Expired or Revoked from any step skips the
                // remaining checks.
                if (status == CertificateStatus.OCSPError || status == CertificateStatus.OCSPUnknown || status == CertificateStatus.OCSPUrlNotFound)
                {
                    status = DigitalCertificate.VerifyDigitalCertificate(x509, VerificationType.OfflineCRL, ref ocspUrl);
                }
                // Any status other than Ok falls through to the message branches below, and null
                // is returned.
                if (status == CertificateStatus.Ok)
                {
                    try
                    {
                        byte[] file = Convert.FromBase64String(fileData);

                        PdfSignature pdfSig = new PdfSignature();

                        pdfSig.LoadPdfDocument(file);
                        pdfSig.DigitalSignatureCertificate = x509;
                        // Looks for Resources\times.ttf next to the running executable. If that
                        // file is missing, the bytes from Key.FontBase64 are written to a
                        // GUID-named .ttf in the temp folder and used instead.
                        string fileFont = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\Resources\\times.ttf";
                        if(!File.Exists(fileFont))
                        {
                            string path = Path.GetTempPath();
                            string id = path + Guid.NewGuid().ToString();
                            File.WriteAllBytes(id + ".ttf", Convert.FromBase64String(Key.FontBase64));
                            fileFont = id + ".ttf";
                        }
                        pdfSig.FontFile = fileFont;
                        pdfSig.SignatureText = textSignature;
                        pdfSig.SignaturePage = page;
                        pdfSig.SignatureAppearsOnAllPages = false;
                        // The four integers are passed straight through as the x, y, width and
                        // height of the signature box. For example, 50, 700, 200, 60 gives a 200
                        // by 60 box at (50, 700).
                        pdfSig.SignatureAdvancedPosition = new Rectangle(pageX, pageY, pageW, pageH);
                        // typeImage maps as follows: 0 is Logo, 1 is Both and 3 is Background. A
                        // value of 2 means no image even when base64Images is given. Any other
                        // value sets the image bytes but leaves SignatureImageType unchanged.
                        if (!String.IsNullOrEmpty(base64Images) && typeImage != 2 )
                        {
                            byte[] images = Convert.FromBase64String(base64Images);
                            pdfSig.SignatureImage = images;
                            if (typeImage == 0)
                            {
                                pdfSig.SignatureImageType = SignatureImageType.Logo;
                            }
                            if (typeImage == 1)
                            {
                                pdfSig.SignatureImageType = SignatureImageType.Both;
                            }
                            if (typeImage == 3)
                            {
                                pdfSig.SignatureImageType = SignatureImageType.Background;
                            }

                        }
                        // This overload always uses SHA-256, with no choice given to the caller.
                        pdfSig.HashAlgorithm = HashAlgorithm.SHA256;
                        pdfSig.SignatureStandard = PdfSignatureStandard.Timestamp;
                        // With an empty urlTimestamp no server is set here, and TimeStamping keeps
                        // whatever ServerUrl it already had.
                        if (!String.IsNullOrEmpty(urlTimestamp))
                        {
                            pdfSig.TimeStamping.ServerUrl = new Uri(urlTimestamp);
                        }
                        // ApplyDigitalSignature returns the signed document bytes, which are
                        // base64-encoded for the caller.
                        return Convert.ToBase64String(pdfSig.ApplyDigitalSignature());

                    }
                    catch (Exception ex)
                    {
                        // Errors from base64 decoding, loading, image setup, a malformed timestamp
                        // URL or signing all end here as a generic retry message and a null
                        // result.
                        message = "Lỗi trong quá trình ký. Vui lòng thử lại";
                        _logger.Error("Sign PDF error: " + ex);
                        return null;
                    }
                }
                else if (status == CertificateStatus.Expired)
                {
                    // Certificate has expired.
                    message = "Chứng thư số đã hết hạn";
                }
                else if (status == CertificateStatus.Revoked)
                {
                    // Certificate has been revoked.
                    message = "Chứng thư số đã bị thu hồi";
                }
                else if (status == CertificateStatus.OCSPError)
                {
                    // Reached only when the offline CRL check also ended in OCSPError: revocation
                    // status could not be checked.
                    message = "Không kiểm tra được tình trạng thu hồi chứng thư số";
                }
                else
                {
                    // Covers OCSPUnknown, OCSPUrlNotFound and any other non-Ok status: no
                    // revocation information was found.
                    message = "Không tìm thấy thông tin kiểm tra trạng thái thu hồi chứng thư số";
                }
            }
            else
            {
                // A null certificate skips the revocation checks and gives the not-found message.
                message = "Không tìm thấy chứng thư số. Vui lòng kiểm tra lại";
            }
            return null;
        }

        /// <summary>
        /// Widest overload. It adds a target field name, a fixed sign date, border, text colour,
        /// font size, a choice of hash algorithm and a PAdes LTV level, and reports a numeric code.
        /// The codes are: 100 for success or not-yet-failed, 101 for a signing exception (the
        /// message includes ex.Message), 102 for a null certificate, 103 for expired, 104 for
        /// revoked, 105 for a revocation check error and 106 for any other status.
        /// </summary>
        public string SignPdfBase64(string fileData, X509Certificate2 x509, string textSignature,string fieldName,string signDate, string base64Images, int typeImage, string urlTimestamp, int page, int pageX, int pageY, int pageW, int pageH, int border, string textSignatureColor,float fontSize,string alg, ref string message, ref int code)
        {
            // Set before any check and left unchanged on success, so a non-null result always
            // comes with code 100.
            code = 100;
            if (x509 != null)
            {
                string ocspUrl = "";
                CertificateStatus status = DigitalCertificate.VerifyDigitalCertificate(x509, VerificationType.OnlineOCSP, ref ocspUrl);
                if (status == CertificateStatus.OCSPError || status == CertificateStatus.OCSPUnknown || status == CertificateStatus.OCSPUrlNotFound)
                {
                    status = DigitalCertificate.VerifyDigitalCertificate(x509, VerificationType.OnlineCRL, ref ocspUrl);
                }
                if (status == CertificateStatus.OCSPError || status == CertificateStatus.OCSPUnknown || status == CertificateStatus.OCSPUrlNotFound)
                {
                    status = DigitalCertificate.VerifyDigitalCertificate(x509, VerificationType.OfflineCRL, ref ocspUrl);
                }
                // Only a final Ok status reaches signing; every other status falls through to the
                // coded branches below.
                if (status == CertificateStatus.Ok)
                {
                    try
                    {
                        byte[] file = Convert.FromBase64String(fileData);

                        PdfSignature pdfSig = new PdfSignature();

                        pdfSig.LoadPdfDocument(file);
                        pdfSig.DigitalSignatureCertificate = x509;
                        string fileFont = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\Resources\\times.ttf";
                        if(!File.Exists(fileFont))
                        {
                            string path = Path.GetTempPath();
                            // The .ttf extension is added to the GUID name directly, which gives
                            // the same temp font path form as the first overload.
                            string id = path + Guid.NewGuid().ToString() + ".ttf";
                            File.WriteAllBytes(id, Convert.FromBase64String(Key.FontBase64));
                            fileFont = id;
                        }
                        pdfSig.FontFile = fileFont;
                        pdfSig.SignatureText = textSignature;
                        pdfSig.SignaturePage = page;
                        pdfSig.SignatureAppearsOnAllPages = false;
                        pdfSig.SignatureAdvancedPosition = new Rectangle(pageX, pageY, pageW, pageH);
                        
                        // signDate must exactly match dd-MM-yyyy HH:mm:ss, with two-digit day and
                        // month and a 24-hour clock. ParseExact with a null provider uses the
                        // current culture, and a mismatch throws FormatException, which the catch
                        // turns into code 101.
                        if(!String.IsNullOrEmpty(signDate))
                        {
                            pdfSig.SignatureDate = DateTime.ParseExact(signDate, "dd-MM-yyyy HH:mm:ss", null);
                        }
                        else
                        {
                            // The current local time goes through the same format and back, which
                            // drops sub-second precision, so both branches yield a date in whole
                            // seconds.
                            string dateNow = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
                            pdfSig.SignatureDate = DateTime.ParseExact(dateNow, "dd-MM-yyyy HH:mm:ss", null);
                        }
                        
                        if (!String.IsNullOrEmpty(base64Images) && typeImage != 2 )
                        {
                            byte[] images = Convert.FromBase64String(base64Images);
                            pdfSig.SignatureImage = images;
                            if (typeImage == 0)
                            {
                                pdfSig.SignatureImageType = SignatureImageType.Logo;
                            }
                            if (typeImage == 1)
                            {
                                pdfSig.SignatureImageType = SignatureImageType.Both;
                            }
                            if (typeImage == 3)
                            {
                                pdfSig.SignatureImageType = SignatureImageType.Background;
                            }

                        }
                        // Only the value 1 turns the border on; any other value leaves the library
                        // default.
                        if (border == 1)
                        {
                            pdfSig.IsBroderSignature = true;
                        }
                        // An empty colour string keeps the library's default text colour.
                        // Otherwise the string is handed over as given.
                        if (!String.IsNullOrEmpty(textSignatureColor))
                        {
                           pdfSig.SignatureTextColor = textSignatureColor;
                        }
                        // A font size of 0 or less keeps the library default.
                        if(fontSize > 0)
                        {
                            pdfSig.FontSize = fontSize;
                        }
                        // SHA-1 is the default. Only the exact, case-sensitive string SHA256RSA
                        // switches to SHA-256, so for example sha256rsa or SHA256 stay on SHA-1.
                        pdfSig.HashAlgorithm = HashAlgorithm.SHA1;
                        if (alg == "SHA256RSA")
                        {
                            pdfSig.HashAlgorithm = HashAlgorithm.SHA256;
                        }

                        // Of all the overloads, only this one sets a PAdes LTV level, choosing
                        // IncludeRevocationCache.
                        pdfSig.PadesLtvLevel = PadesLtvLevel.IncludeRevocationCache;
                        pdfSig.SignatureStandard = PdfSignatureStandard.Timestamp;

                        if (!String.IsNullOrEmpty(urlTimestamp))
                        {
                            pdfSig.TimeStamping.ServerUrl = new Uri(urlTimestamp);
                        }
                        string strReturn = string.Empty;
                        // With a field name, the signature goes into that named field. Otherwise
                        // the parameterless call uses the page and rectangle configured above.
                        if(!string.IsNullOrEmpty(fieldName))
                        {
                            strReturn = Convert.ToBase64String(pdfSig.ApplyDigitalSignature(fieldName));
                        }
                        else
                        {
                            strReturn = Convert.ToBase64String(pdfSig.ApplyDigitalSignature());
                        }

                        return strReturn;
                    }
                    catch (Exception ex)
                    {
                        // Code 101 covers every exception after a successful revocation check,
                        // including a bad signDate format or invalid base64.
                        code = 101;
                        message = "Lỗi trong quá trình ký. Vui lòng thử lại " + ex.Message;
                        _logger.Error("Sign PDF error: " + ex);
                        return null;
                    }
                }
                else if (status == CertificateStatus.Expired)
                {
                    code = 103;
                    message = "Chứng thư số đã hết hạn";
                }
                else if (status == CertificateStatus.Revoked)
                {
                    code = 104;
                    message = "Chứng thư số đã bị thu hồi";
                }
                else if (status == CertificateStatus.OCSPError)
                {
                    // Code 105 is reached only when the offline CRL check also returned OCSPError.
                    code = 105;
                    message = "Không kiểm tra được tình trạng thu hồi chứng thư số";
                }
                else
                {
                    // Code 106 covers OCSPUnknown, OCSPUrlNotFound and any other status not
                    // handled above.
                    code = 106;
                    message = "Không tìm thấy thông tin kiểm tra trạng thái thu hồi chứng thư số";
                }
            }
            else
            {
                code = 102;
                message = "Không tìm thấy chứng thư số. Vui lòng kiểm tra lại";
            }
            // Reached for every non-Ok status and for a null certificate. The code set in the
            // branch above tells which case applied.
            return null;
        }

        /// <summary>
        /// Overload that places the signature by a SignaturePosition preset instead of a rectangle,
        /// accepts an optional fixed sign date and always hashes with SHA-256. No code is reported;
        /// only message is set on failure.
        /// </summary>
        public string SignPdfBase64HTop(string fileData, X509Certificate2 x509, string textSignature,string signDate, string base64Images, int typeImage, string urlTimestamp, int page,SignaturePosition position, ref string message)
        {
            if (x509 != null)
            {
                string ocspUrl = "";
                CertificateStatus status = DigitalCertificate.VerifyDigitalCertificate(x509, VerificationType.OnlineOCSP, ref ocspUrl);
                if (status == CertificateStatus.OCSPError || status == CertificateStatus.OCSPUnknown || status == CertificateStatus.OCSPUrlNotFound)
                {
                    status = DigitalCertificate.VerifyDigitalCertificate(x509, VerificationType.OnlineCRL, ref ocspUrl);
                }
                if (status == CertificateStatus.OCSPError || status == CertificateStatus.OCSPUnknown || status == CertificateStatus.OCSPUrlNotFound)
                {
                    status = DigitalCertificate.VerifyDigitalCertificate(x509, VerificationType.OfflineCRL, ref ocspUrl);
                }
                if (status == CertificateStatus.Ok)
                {
                    try
                    {
                        byte[] file = Convert.FromBase64String(fileData);

                        PdfSignature pdfSig = new PdfSignature();

                        pdfSig.LoadPdfDocument(file);
                        pdfSig.DigitalSignatureCertificate = x509;
                        // Here the font path is always Resources\times.ttf next to the executable.
                        // No temp-file fallback from Key.FontBase64 is attempted.
                        pdfSig.FontFile = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\Resources\\times.ttf";
                        pdfSig.SignatureText = textSignature;
                        pdfSig.SignaturePage = page;
                        pdfSig.SignatureAppearsOnAllPages = false;
                        // The preset position replaces the explicit rectangle the other overloads
                        // set through SignatureAdvancedPosition.
                        pdfSig.SignaturePosition = position;
                        // Same date rule as the widest overload: an exact dd-MM-yyyy HH:mm:ss
                        // string, or the current time truncated to whole seconds.
                        if (!String.IsNullOrEmpty(signDate))
                        {
                            pdfSig.SignatureDate = DateTime.ParseExact(signDate, "dd-MM-yyyy HH:mm:ss", null);
                        }
                        else
                        {
                            string dateNow = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
                            pdfSig.SignatureDate = DateTime.ParseExact(dateNow, "dd-MM-yyyy HH:mm:ss", null);
                        }
                        // Same typeImage mapping as the other overloads: 2 suppresses the image,
                        // while 0, 1 and 3 choose Logo, Both and Background.
                        if (!String.IsNullOrEmpty(base64Images) && typeImage != 2 )
                        {
                            byte[] images = Convert.FromBase64String(base64Images);
                            pdfSig.SignatureImage = images;
                            if (typeImage == 0)
                            {
                                pdfSig.SignatureImageType = SignatureImageType.Logo;
                            }
                            if (typeImage == 1)
                            {
                                pdfSig.SignatureImageType = SignatureImageType.Both;
                            }
                            if (typeImage == 3)
                            {
                                pdfSig.SignatureImageType = SignatureImageType.Background;
                            }

                        }
                        pdfSig.HashAlgorithm = HashAlgorithm.SHA256;
                        pdfSig.SignatureStandard = PdfSignatureStandard.Timestamp;
                        if (!String.IsNullOrEmpty(urlTimestamp))
                        {
                            pdfSig.TimeStamping.ServerUrl = new Uri(urlTimestamp);
                        }
                        // No field name is taken here, so the signature is applied through the
                        // parameterless call at the preset position.
                        return Convert.ToBase64String(pdfSig.ApplyDigitalSignature());

                    }
                    catch (Exception ex)
                    {
                        // Any exception becomes a generic retry message and a null result, with
                        // the full exception logged.
                        message = "Lỗi trong quá trình ký. Vui lòng thử lại";
                        _logger.Error("Sign PDF error: " + ex);                        
                        return null;
                    }
                }
                else if (status == CertificateStatus.Expired)
                {
                    message = "Chứng thư số đã hết hạn";
                }
                else if (status == CertificateStatus.Revoked)
                {
                    message = "Chứng thư số đã bị thu hồi";
                }
                else if (status == CertificateStatus.OCSPError)
                {
                    // As in the other overloads, this branch means the offline CRL check also
                    // ended in OCSPError.
                    message = "Không kiểm tra được tình trạng thu hồi chứng thư số";
                }
                else
                {
                    message = "Không tìm thấy thông tin kiểm tra trạng thái thu hồi chứng thư số";
                }
            }
            else
            {
                message = "Không tìm thấy chứng thư số. Vui lòng kiểm tra lại";
            }
            // Every non-Ok status and a null certificate end here with null; message tells the
            // caller which case applied.
            return null;
        }
        
  
    }

}
