/*
 * Exposes a local HTTP API, hosted inside a Windows Forms application, that lists the current
 * user's certificates and signs XML, PDF and Office documents with a certificate chosen by serial
 * number. Certificates are listed either through a selection dialog or by reading the CurrentUser
 * personal store directly, and each one is flattened into a CertificateInfo. Each signing action
 * takes a request object and writes Status, the signed data and a message or error detail back
 * onto that same object. It returns the object instead of throwing. After a successful signature,
 * each action logs in through LogingServer and, when a token comes back, sends a usage record
 * built from the signing certificate. Exceptions from that logging step are caught inside the
 * action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Windows.Forms;
using System.Web.Http.Cors;
using System.Web;
using LorveRo.Host.Common;
using LorveRo.Core.Sign;
using LorveRoLib.Pdf;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using LorveRo.Host.Helpers;
using LorveRo.Host.Forms;
using System.Globalization;

namespace LorveRo.Host.API
{
    /// <summary>
    /// The CORS attribute admits any origin, header and method, so browser pages from any site can
    /// call these actions.
    /// </summary>
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    public class LorvoTorController : ApiController
    {
        /// <summary>
        /// Both GET and POST reach this action. The dialog runs on the host machine, so the request
        /// waits until the user closes it. Mst goes straight to the form's constructor.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public CertificateInfo GetCert(string Mst)
        {
            // This object is returned unchanged, with every field at its default, when the dialog
            // ends with anything other than OK.
            CertificateInfo certinfo = new CertificateInfo();

            frm_SelectCertMetro frm = new frm_SelectCertMetro(Mst);
            // The form starts with an empty CertificateInfo. On OK, whatever frm.Cert holds at
            // that point is returned.
            frm.Cert = new CertificateInfo();
            using (frm)
            {
                // TopMost keeps the picker above other windows, so the user sees it while the HTTP
                // call is waiting.
                frm.TopMost = true;
                //Check result from dialog
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    certinfo = frm.Cert;
                }
            }
            return certinfo;
        }

        /// <summary>
        /// Get User certificate
        /// </summary>
        /// <param name="Mst"></param>
        /// <returns></returns>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public List<CertificateInfo> GetCertString(string Mst)
        {
            // The list stays empty when nothing matches, so callers get an empty list rather than
            // null.
            List<CertificateInfo> list = new List<CertificateInfo>();

            // Only the current user's personal (My) store is read. OpenExistingOnly stops Open
            // from creating the store when it is absent.
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.OpenExistingOnly);
            X509Certificate2Collection certFiltereds;
            // A null or empty Mst switches the search to issuer name with the pattern shown; a
            // non-empty Mst is matched against subject names. Passing false for validOnly means
            // expired or untrusted certificates are returned too.
            if (string.IsNullOrEmpty(Mst))
                certFiltereds = store.Certificates.Find(X509FindType.FindByIssuerName, "", false);
            else
                certFiltereds = store.Certificates.Find(X509FindType.FindBySubjectName, Mst, false);
            // The store is closed before the loop. The Find result is a separate collection that
            // is enumerated afterwards.
            store.Close();

            X509Certificate2Enumerator enumerator = certFiltereds.GetEnumerator();
            while (enumerator.MoveNext())
            {
                X509Certificate2 c = enumerator.Current;
                CertificateInfo certinfo = new CertificateInfo();
                certinfo.Serial = c.SerialNumber;
                certinfo.CN = c.GetNameInfo(X509NameType.SimpleName, false);
                certinfo.IssuedBy = c.GetNameInfo(X509NameType.SimpleName, true);
                // Both validity dates use day/month/year separated by slashes, which differs from
                // the dash format SignXml expects in SignDate.
                certinfo.ValidFrom = c.NotBefore.ToString("dd/MM/yyyy");
                certinfo.ValidTo = c.NotAfter.ToString("dd/MM/yyyy");
                // Base64 carries only the public certificate (X509ContentType.Cert), never the
                // private key.
                certinfo.Base64 = Convert.ToBase64String(c.Export(X509ContentType.Cert));
                //GetUID
                X509Certificate2 cert = new X509Certificate2(c.Export(X509ContentType.Cert));
                nInfoCertificate nInfo = new nInfoCertificate();
                certinfo.UID = nInfo.GetUID(cert);
                certinfo.Email = nInfo.getEmailCertificate(cert);

                list.Add(certinfo);
            }
            return list;
        }

        /// <summary>
        /// Signs XmlData with the certificate whose serial is CertSerial. On success the request
        /// gets Status Signed and the new XML; on failure it gets Status Error, XmlData cleared and
        /// a Message.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public XmlSignInfo_BHXH SignXml([FromBody]XmlSignInfo_BHXH signinfo)
        {
            try
            {
                string message = "";
                // This empty certificate is passed by ref into XmlSign.SignXml. The usage record
                // below reads from whatever it holds after that call.
                X509Certificate2 certBHXH = new X509Certificate2();

                signinfo.Status = FileStatus.New;
                XmlSign xmlsign = new XmlSign(signinfo.CertSerial);

                // These flags embed key info and the signer's certificate in the signature and
                // turn on whitespace removal.
                xmlsign.IncludeKeyInfo = true;
                xmlsign.IncludeSignatureCertificate = true;

                xmlsign.RemoveWhitespaces = true;

                DateTime myDT;
                // SignDate is expected as dd-MM-yyyy HH:mm:ss. If parsing fails, myDT keeps
                // DateTime.MinValue, and that value passes the future-date check below.
                DateTime.TryParseExact(signinfo.SignDate
                                             , "dd-MM-yyyy HH:mm:ss"
                                             , CultureInfo.InvariantCulture
                                             , DateTimeStyles.None
                                             , out myDT);

                // Formatting to dd-MM-yyyy and parsing back drops the time, so only the calendar
                // day is compared. A SignDate later today still passes, because its midnight is
                // not after now; any later day is rejected.
                string dateformat = myDT.ToString("dd-MM-yyyy");
                DateTime myDateTime = DateTime.ParseExact(dateformat, "dd-MM-yyyy", null);
                if (myDateTime <= DateTime.Now)
                {
                    if (signinfo.XmlData != null)
                    {
                        // SignXml receives the raw SignDate string and the tag names. A null
                        // return counts as failure, and message carries the reason.
                        signinfo.XmlData = xmlsign.SignXml(signinfo.XmlData, signinfo.SignDate, signinfo.TagSign, signinfo.TagSignName, ref message, ref certBHXH);
                    }

                    // This is also false when the request had no XmlData, so a missing document
                    // ends in the error branch with an empty message.
                    if (signinfo.XmlData != null)
                    {
                        signinfo.Status = FileStatus.Signed;
                        signinfo.Message = "Ký số tài liệu thành công.";

                        try
                        {
                            // Usage logging is best effort: any exception from Login or SaveLog is
                            // swallowed, and the Signed result stands.
                            ResponeTokenAPI loginResult = LogingServer.Login();
                            if (!string.IsNullOrEmpty(loginResult.token))
                            {
                                string ep = "api/lorvotor/signxml";
                                string callDate = DateTime.Now.ToString();
                                nInfoCertificate nInfo = new nInfoCertificate();
                                string uid = nInfo.fX509GetUID(certBHXH);
                                // Keeps the text after the last colon of the UID. For example, a
                                // UID of "X:123" gives "123". A UID with no colon is kept whole,
                                // because LastIndexOf returns -1 and -1 + 1 is 0.
                                string certCode = uid.Substring(uid.LastIndexOf(":") + 1);
                                string alias = certBHXH.GetNameInfo(X509NameType.SimpleName, false);
                                string subject = certBHXH.Subject;
                                string serial = certBHXH.SerialNumber;
                                // documentType 3 and this client name set XML records apart; the
                                // PDF and Office actions send 2 with a different client name.
                                int documentType = 3;
                                string clientName = "CymeTo";
                                string organization = certBHXH.GetNameInfo(X509NameType.SimpleName, true);
                                string validFrom = certBHXH.NotBefore.ToString();
                                string validTo = certBHXH.NotAfter.ToString();
                                // The validity dates here use the host culture's default DateTime
                                // format, not the fixed format GetCertString uses.
                                LogingServer.SaveLog(ep, callDate, certCode, alias, subject, serial, documentType, clientName, loginResult.token, organization, validFrom, validTo);

                            }
                        }
                        catch { }

                    }
                    else
                    {
                        signinfo.Status = FileStatus.Error;
                        signinfo.XmlData = null;
                        signinfo.Message = message;
                    }
                }
                else
                {
                    signinfo.Status = FileStatus.Error;
                    signinfo.Message = "Thời gian ký không được phép lớn hơn ngày hiện tại.";
                    signinfo.XmlData = null;
                }
            }
            catch (Exception)
            {
                // Any exception from building XmlSign, parsing the date or signing ends up here.
                // The generic message replaces any specific one from the signer.
                signinfo.Status = FileStatus.Error;
                signinfo.Message = "Lỗi trong quá trình ký. Vui lòng thử lại";
                signinfo.XmlData = null;
            }
            return signinfo;
        }

        /// <summary>
        /// Tries each certificate returned for CertSerial in turn. Signed output is Base64 in
        /// FileDataSigned; a failure leaves it empty and puts the reason in ErrorDetail.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public PdfSignInfo_BHXH SignPdf([FromBody]PdfSignInfo_BHXH signinfo)
        {
            try
            {
                string message = "";
                // result is only passed by ref into SignPdfBase64 and is not read in this method.
                int result = 100;

                // The list is empty when no certificate matches the serial, which leads to the
                // not-found error at the end.
                List<X509Certificate2> certs = LorveRo.Core.Common.DigitalCertificateInfo.GetListCert(signinfo.CertSerial);
                if (certs.Count > 0)
                {
                    foreach (X509Certificate2 cert in certs)
                    {
                        // The hash follows the certificate's own signature algorithm. A
                        // FriendlyName of sha256RSA, in any letter case, selects SHA256RSA. Any
                        // other value, such as sha384RSA, falls back to SHA1RSA.
                        string algorithm = "SHA1RSA";
                        if (cert.SignatureAlgorithm.FriendlyName.ToUpper() == "SHA256RSA")
                        {
                            algorithm = "SHA256RSA"; // SHA256RSA
                        }
                        // The visible caption always uses the current local time in the host
                        // culture's default format. The request's SignDate is passed to the signer
                        // separately.
                        string SignDate = string.Empty;
                        if (string.IsNullOrEmpty(SignDate))
                            SignDate = DateTime.Now.ToString();
                        // The caption is the signer's simple name, followed by that time on a
                        // second line.
                        string signContent = "Ký bởi : " + cert.GetNameInfo(X509NameType.SimpleName, false) + "\nNgày ký: " + SignDate;

                        PdfSign pdfsign = new PdfSign();
                        signinfo.Status = FileStatus.New;
                        // TypeSign 1, 2 and 3 place the stamp by explicit page coordinates: PX,
                        // PY, PW and PH. Any other value uses a preset position instead.
                        if (signinfo.TypeSign == 1 || signinfo.TypeSign == 2 || signinfo.TypeSign == 3)
                        {
                            signinfo.FileDataSigned = pdfsign.SignPdfBase64(signinfo.FileData, cert
                                                                                      , signContent
                                                                                      , signinfo.FieldName
                                                                                      , signinfo.SignDate
                                                                                      , ""
                                                                                      , 2
                                                                                      , ""
                                                                                      , signinfo.Page
                                                                                      , signinfo.PX
                                                                                      , signinfo.PY
                                                                                      , signinfo.PW
                                                                                      , signinfo.PH
                                                                                      , signinfo.SignatureBorder
                                                                                      , ""
                                                                                      , 0F
                                                                                      , algorithm
                                                                                      , ref message, ref result);
                        }
                        else
                        {
                            // Left is the default, so TypeSign 4 and any unlisted value, such as 0
                            // or 10, both give a left placement. Values 5 to 9 select Center,
                            // Right and the three bottom positions.
                            SignaturePosition position = SignaturePosition.Left;
                            switch (signinfo.TypeSign)
                            {
                                case 4:
                                    position = SignaturePosition.Left;
                                    break;
                                case 5:
                                    position = SignaturePosition.Center;
                                    break;
                                case 6:
                                    position = SignaturePosition.Right;
                                    break;
                                case 7:
                                    position = SignaturePosition.BottomLeft;
                                    break;
                                case 8:
                                    position = SignaturePosition.BottomCenter;
                                    break;
                                case 9:
                                    position = SignaturePosition.BottomRight;
                                    break;
                            }

                            // The preset-position call takes no algorithm, FieldName or border
                            // argument.
                            signinfo.FileDataSigned = pdfsign.SignPdfBase64HTop(signinfo.FileData, cert
                                                                                      , signContent
                                                                                      , signinfo.SignDate
                                                                                      , ""
                                                                                      , 2
                                                                                      , ""
                                                                                      , signinfo.Page
                                                                                      , position
                                                                                      , ref message);
                        }

                        // Success is judged only by a non-empty Base64 result.
                        if (!string.IsNullOrEmpty(signinfo.FileDataSigned))
                        {
                            signinfo.Status = FileStatus.Signed;
                            signinfo.ErrorDetail = "";
                            try
                            {
                                ResponeTokenAPI loginResult = LogingServer.Login();
                                if (!string.IsNullOrEmpty(loginResult.token))
                                {
                                    // This record differs from the XML one only in endpoint,
                                    // documentType 2, client name, and the certificate taken from
                                    // the loop.
                                    string ep = "api/lorvotor/signpdf";
                                    string callDate = DateTime.Now.ToString();
                                    nInfoCertificate nInfo = new nInfoCertificate();
                                    string uid = nInfo.fX509GetUID(cert);
                                    string certCode = uid.Substring(uid.LastIndexOf(":") + 1);
                                    string alias = cert.GetNameInfo(X509NameType.SimpleName, false);
                                    string subject = cert.Subject;
                                    string serial = cert.SerialNumber;
                                    int documentType = 2;
                                    string clientName = "LorvoTor";
                                    string organization = cert.GetNameInfo(X509NameType.SimpleName, true);
                                    string validFrom = cert.NotBefore.ToString();
                                    string validTo = cert.NotAfter.ToString();
                                    LogingServer.SaveLog(ep, callDate, certCode, alias, subject, serial, documentType, clientName, loginResult.token, organization, validFrom, validTo);

                                }
                            }
                            catch { continue; }
                            // Reached after logging completes or is skipped because the token is
                            // empty. The loop ends, so this certificate's output is returned.
                            break;
                        }
                        else
                        {
                            // Retries once with SHA1RSA when the signer reports an invalid
                            // algorithm. The retry always uses the coordinate-based SignPdfBase64,
                            // even when the first attempt used a preset position.
                            if (message.Contains("Invalid algorithm specified"))
                            {
                                algorithm = "SHA1RSA";
                                signinfo.FileDataSigned = pdfsign.SignPdfBase64(signinfo.FileData, cert
                                                                                                , signContent
                                                                                                , signinfo.FieldName
                                                                                                , signinfo.SignDate
                                                                                                , ""
                                                                                                , 2
                                                                                                , ""
                                                                                                , signinfo.Page
                                                                                                , signinfo.PX
                                                                                                , signinfo.PY
                                                                                                , signinfo.PW
                                                                                                , signinfo.PH
                                                                                                , signinfo.SignatureBorder
                                                                                                , ""
                                                                                                , 0F
                                                                                                , algorithm
                                                                                                , ref message, ref result);
                                // A successful retry returns at once, without sending a usage
                                // record.
                                if (!string.IsNullOrEmpty(signinfo.FileDataSigned))
                                {
                                    signinfo.Status = FileStatus.Signed;
                                    signinfo.ErrorDetail = "";
                                    return signinfo;
                                }
                            }
                            // This Error is kept only if no later certificate signs. Status is
                            // reset to New on each pass, and a later success sets it to Signed.
                            signinfo.Status = FileStatus.Error;
                            signinfo.ErrorDetail = message;
                        }
                    }
                }
                else
                {
                    // Reached only when GetListCert returned no certificates for CertSerial.
                    signinfo.Status = FileStatus.Error;
                    signinfo.ErrorDetail = "Không tìm thấy chứng thư số.";
                }
            }
            catch (Exception)
            {
                // Any exception, including one from the PDF signer or certificate lookup, replaces
                // the result with this generic error. FileDataSigned is not cleared here.
                signinfo.Status = FileStatus.Error;
                signinfo.ErrorDetail = "Lỗi trong quá trình ký. Vui lòng thử lại";
            }

            return signinfo;
        }

        /// <summary>
        /// Signs Office FileData with the certificates for CertSerial until one produces output. A
        /// null body is replaced with an empty request, so it comes back as the no-data error
        /// instead of throwing.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public OfficeSignInfo_Sign SignOffice([FromBody]OfficeSignInfo_Sign signinfo)
        {
            signinfo = signinfo ?? new OfficeSignInfo_Sign();
            // This check runs before the try, so a missing document gets its own message and no
            // certificate lookup takes place.
            if (signinfo.FileData == null)
            {
                signinfo.Status = FileStatus.Error;
                signinfo.ErrorDetail = "Không có dữ liệu ký";
                return signinfo;
            }

            try
            {
                string message = "";

                List<X509Certificate2> certs = LorveRo.Core.Common.DigitalCertificateInfo.GetListCert(signinfo.CertSerial);
                if (certs.Count > 0)
                {
                    foreach (X509Certificate2 cert in certs)
                    {
                        // A new signer is created for each certificate, with an empty string as
                        // its constructor argument.
                        OfficeSign officesign = new OfficeSign("");

                        signinfo.Status = FileStatus.New;
                        signinfo.DataSigned = officesign.SignOfficeBase64(signinfo.FileData, cert, ref message);
                        // Status is set to Signed before the result is checked. The else branch
                        // below overwrites it with Error when DataSigned is empty.
                        signinfo.Status = FileStatus.Signed;
                        if (!string.IsNullOrEmpty(signinfo.DataSigned))
                        {
                            try
                            {
                                // Like the PDF action, this sends documentType 2 and the same
                                // client name, differing only in the endpoint.
                                ResponeTokenAPI loginResult = LogingServer.Login();
                                if (!string.IsNullOrEmpty(loginResult.token))
                                {
                                    string ep = "api/lorvotor/signoffice";
                                    string callDate = DateTime.Now.ToString();
                                    nInfoCertificate nInfo = new nInfoCertificate();
                                    string uid = nInfo.fX509GetUID(cert);
                                    string certCode = uid.Substring(uid.LastIndexOf(":") + 1);
                                    string alias = cert.GetNameInfo(X509NameType.SimpleName, false);
                                    string subject = cert.Subject;
                                    string serial = cert.SerialNumber;
                                    int documentType = 2;
                                    string clientName = "LorvoTor";
                                    string organization = cert.GetNameInfo(X509NameType.SimpleName, true);
                                    string validFrom = cert.NotBefore.ToString();
                                    string validTo = cert.NotAfter.ToString();
                                    LogingServer.SaveLog(ep, callDate, certCode, alias, subject, serial, documentType, clientName, loginResult.token, organization, validFrom, validTo);

                                }
                            }
                            catch { break; }
                            // The loop stops here whether logging succeeded or threw, so the first
                            // certificate that signs decides DataSigned.
                            break;
                        }
                        else
                        {
                            // ErrorDetail holds the message from the most recent certificate that
                            // failed to sign.
                            signinfo.Status = FileStatus.Error;
                            signinfo.ErrorDetail = message;

                        }
                    }

                }
                else
                {
                    // Reached only when GetListCert returned no certificates for CertSerial.
                    signinfo.Status = FileStatus.Error;
                    signinfo.ErrorDetail = "Không tìm thấy chứng thư số.";
                }
            }
            catch (Exception)
            {
                // Exceptions from lookup or signing become this generic error. DataSigned keeps
                // whatever value it had when the exception was thrown.
                signinfo.Status = FileStatus.Error;
                signinfo.ErrorDetail = "Lỗi trong quá trình ký. Vui lòng thử lại";
            }

            return signinfo;
        }

        
    }
}
