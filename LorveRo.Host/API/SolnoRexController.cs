/*
 * Web API endpoints, callable from any origin by GET or POST, that let a client pick a certificate
 * on this machine, list certificates and digitally sign XML or Office documents. Certificate
 * selection opens a modal, topmost form on the host desktop and returns whatever the form chose.
 * Listing reads a certificate store and flattens each certificate into a CertificateInfo row. Each
 * signing action builds an XmlSign or OfficeSign for the requested certificate serial, writes
 * Status and an error text onto the same request object, and returns that object. After a
 * successful in-memory signing, details of the signer's certificate are sent to LogingServer, and
 * any failure there is ignored so the signing result stands.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Web.Http;
using System.Windows.Forms;
using LorveRo.Core.Common;
using LorveRo.Core.Sign;
using LorveRo.Host.Common;
using LorveRo.Host.Helpers;
using LorveRo.Host.Forms;
using RestSharp;
using log4net;
using Newtonsoft.Json;

using System.Globalization;

namespace LorveRo.Host.API
{
    [System.Web.Http.Cors.EnableCors(origins: "*", headers: "*", methods: "*")]
    public class SolnoRexController : ApiController
    {
        /// <summary>
        /// Shared by all requests, but only SignXmlNTKTT80's catch writes to it.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("SolnoRex");

        /// <summary>
        /// Shows the certificate picker for Mst and blocks the request until the user closes it.
        /// The form's Cert is returned only when the dialog ends with OK. On cancel or close the
        /// caller gets the empty CertificateInfo created first.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public CertificateInfo GetCert(string Mst)
        {
            CertificateInfo _CertificateInfo = new CertificateInfo();

            // The using block disposes the form once the dialog closes, so Cert is copied out
            // inside the block, before disposal.
            using (var selectCertForm = new frm_SelectCertMetro(Mst))
            {
                // Cert starts as an empty object, so what comes back on OK is whatever the form
                // left in it.
                selectCertForm.Cert = new CertificateInfo();
                // TopMost keeps the picker above every other desktop window while the HTTP request
                // waits on it.
                selectCertForm.TopMost = true;
                if (selectCertForm.ShowDialog() == DialogResult.OK)
                {
                    _CertificateInfo = selectCertForm.Cert;
                }
            }
            return _CertificateInfo;
        }

        /// <summary>
        /// Same flow as GetCert, but the form is given string.Empty as Mst. What an empty filter
        /// shows is decided by frm_SelectCertMetro.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public CertificateInfo GetCertAll()
        {
            string Mst = string.Empty;
            CertificateInfo _CertificateInfo = new CertificateInfo();

            using (var selectCertForm = new frm_SelectCertMetro(Mst))
            {
                selectCertForm.Cert = new CertificateInfo();
                selectCertForm.TopMost = true;
                if (selectCertForm.ShowDialog() == DialogResult.OK)
                {
                    _CertificateInfo = selectCertForm.Cert;
                }
            }
            return _CertificateInfo;
        }

        /// <summary>
        /// Lists certificates from DigitalCertificateInfo.GetCertificatesFromStore for Mst without
        /// any dialog. It returns one CertificateInfo per certificate, in the order the collection
        /// yields them.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public List<CertificateInfo> GetCertStore(string Mst)
        {
            List<CertificateInfo> lstcertinfo = new List<CertificateInfo>();
            try
            {
                X509Certificate2Collection lstCer = DigitalCertificateInfo.GetCertificatesFromStore(false, Mst);

                // STT is a 1-based running number: the first certificate gets "1", the second "2",
                // and so on.
                int i = 1;
                foreach (X509Certificate2 Cert in lstCer)
                {
                    // ValidFrom and ValidTo use "dd/MM/yyyy", where "/" becomes the current
                    // culture's date separator. Base64 holds only the DER-encoded public
                    // certificate, because X509ContentType.Cert exports no private key.
                    CertificateInfo certinfo = new CertificateInfo
                    {
                        STT = i++.ToString(),
                        Serial = Cert.SerialNumber,
                        CN = Cert.GetNameInfo(X509NameType.SimpleName, false),
                        IssuedBy = Cert.Issuer,
                        ValidFrom = Cert.NotBefore.ToString("dd/MM/yyyy"),
                        ValidTo = Cert.NotAfter.ToString("dd/MM/yyyy"),
                        Base64 = Convert.ToBase64String(Cert.Export(X509ContentType.Cert))
                    };
                    // A fresh nInfoCertificate per certificate supplies UID and Email, which are
                    // filled after the object initializer.
                    nInfoCertificate infoCertificate = new nInfoCertificate();
                    certinfo.UID = infoCertificate.GetUID(Cert);
                    certinfo.Email = infoCertificate.getEmailCertificate(Cert);

                    lstcertinfo.Add(certinfo);
                }
                return lstcertinfo;

            }
            catch (Exception)
            {
                // On any exception, the rows built before the failure are returned. A short or
                // empty list is therefore not a reliable error signal.
                return lstcertinfo;
            }
        }

        /// <summary>
        /// Signs XML in one of three modes chosen by FileType: 1 signs a file at a path, 2 signs
        /// data carried in the request, and 3 signs a whole folder. Any other FileType value ends
        /// as Error with a fixed message. Results go into Status, ErrorDetail and the path or data
        /// fields of the request object, which is returned.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public XmlSignInfo_Tax SignXml([FromBody] XmlSignInfo_Tax signinfo)
        {
            // A missing body becomes a new request object, so the method can still set Status on
            // it and return it instead of failing.
            signinfo = signinfo ?? new XmlSignInfo_Tax();
            try
            {
                string ErrorDetail = "";
                // Placeholder passed by ref to SignXmlFile in mode 2. The tracking block then
                // reads subject, issuer, serial and validity from whatever certificate it holds
                // after that call.
                X509Certificate2 pCertSign = new X509Certificate2();

                XmlSign xmlsign = new XmlSign(signinfo.CertSerial);
                // A null or empty NodeId falls back to "_NODE_TO_SIGN", so every mode passes
                // XmlSign a node id.
                if (signinfo.NodeId == null || signinfo.NodeId == "")
                {
                    signinfo.NodeId = "_NODE_TO_SIGN";
                }

                if (signinfo.FileType == 1)
                {
                    if (signinfo.FilePath != null)
                    {
                        signinfo.Status = FileStatus.New;
                        // FilePathSave is both the requested output location and, on return, the
                        // signed file's path. A null result marks Error. ErrorDetail is copied
                        // even on success, so it may be empty then.
                        signinfo.FilePathSave = xmlsign.SignLinkXmlFile(signinfo.FilePath, signinfo.FilePathSave, signinfo.NodeId, ref ErrorDetail);
                        signinfo.Status = signinfo.FilePathSave != null ? FileStatus.Signed : FileStatus.Error;
                        signinfo.ErrorDetail = ErrorDetail;
                    }
                    else
                    {
                        signinfo.Status = FileStatus.Error;
                        signinfo.ErrorDetail = "Không tìm thấy đường dẫn file ký";
                    }
                }
                else if (signinfo.FileType == 2)
                {
                    if (signinfo.FileData != null)
                    {
                        signinfo.Status = FileStatus.New;
                        // FileData is overwritten with the signed result, and null means signing
                        // failed.
                        signinfo.FileData = xmlsign.SignXmlFile(signinfo.FileData, signinfo.NodeId, ref ErrorDetail, ref pCertSign);
                        if (signinfo.FileData == null)
                        {
                            signinfo.Status = FileStatus.Error;
                            signinfo.ErrorDetail = ErrorDetail;
                            // Returning here skips tracking, so only successful signatures are
                            // reported.
                            return signinfo;
                        }
                        signinfo.Status = FileStatus.Signed;

                        // tracking
                        try
                        {
                            // Tracking runs only after a successful signature, and an empty token
                            // skips it. The empty catch swallows any failure from login,
                            // certificate reading or SaveLog, so the signed data is still
                            // returned.
                            ResponeTokenAPI objToken = LogingServer.Login();
                            if (!string.IsNullOrEmpty(objToken.token))
                            {
                                string APIUrlAction = "api/solnorex/signxml";
                                // datetime, NotBefore and NotAfter use the default ToString(), so
                                // their text follows the host's current culture.
                                string datetime = DateTime.Now.ToString();

                                nInfoCertificate infoCert = new nInfoCertificate();
                                string mst = infoCert.fX509GetUID(pCertSign);
                                // Keeps the text after the last colon. For example, "a:b:123"
                                // gives "123". With no colon, LastIndexOf returns -1 and -1 + 1 =
                                // 0, which keeps the whole string.
                                string mst_out = mst.Substring(mst.LastIndexOf(":") + 1);

                                string CN = pCertSign.GetNameInfo(X509NameType.SimpleName, false);
                                string Subject = pCertSign.Subject;
                                string SerialNumber = pCertSign.SerialNumber;

                                // provider 4 and the fixed NhaCC text are passed to SaveLog
                                // unchanged; SignOffice sends 3 instead.
                                int provider = 4;
                                string NhaCC = "SolnoRex";
                                // Passing true makes GetNameInfo read the issuer's simple name
                                // rather than the subject's.
                                string Issuer = pCertSign.GetNameInfo(X509NameType.SimpleName, true);
                                string NotBefore = pCertSign.NotBefore.ToString();
                                string NotAfter = pCertSign.NotAfter.ToString();
                                LogingServer.SaveLog(APIUrlAction, datetime, mst_out, CN, Subject, SerialNumber, provider, NhaCC, objToken.token, Issuer, NotBefore, NotAfter);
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
                else if (signinfo.FileType == 3)
                {
                    if (!String.IsNullOrEmpty(signinfo.FilePath))
                    {
                        signinfo.Status = FileStatus.New;
                        // A result of 0 is treated as success; any other value marks Error and
                        // copies ErrorDetail.
                        int result= xmlsign.SignFolderXml(signinfo.FilePath, signinfo.FilePathSave, signinfo.NodeId, ref ErrorDetail);
                        if (result == 0)
                        {
                            signinfo.Status = FileStatus.Signed;
                            if (String.IsNullOrEmpty(signinfo.FilePathSave))
                            {
                                // When no output folder was given, FilePath is reported back as
                                // FilePathSave.
                                signinfo.FilePathSave = signinfo.FilePath;
                            }
                        }
                        else
                        {
                            signinfo.Status = FileStatus.Error;
                            signinfo.ErrorDetail = ErrorDetail;
                        }
                    }
                    else
                    {
                        signinfo.Status = FileStatus.Error;
                        signinfo.ErrorDetail = "Không tìm thấy thư mục ký";
                    }
                }
                else
                {
                    signinfo.Status = FileStatus.Error;
                    signinfo.ErrorDetail = "Định dạng file không hỗ trợ.";
                }
            }
            catch (Exception)
            {
                // Any exception replaces ErrorDetail with a generic message, even if earlier steps
                // had already set Status or a result.
                signinfo.Status = FileStatus.Error;
                signinfo.ErrorDetail = "Lỗi trong quá trình ký. Vui lòng thử lại";
            }

            return signinfo;

        }

        /// <summary>
        /// Signs XML text in XmlData using the caller's SignDate, TagSign and TagSignName, after
        /// checking that the sign date is not in the future. Results are reported through Message
        /// rather than ErrorDetail. XmlData is set to null on every failure path, so the unsigned
        /// input is not returned as if it were signed.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public XmlSignInfo_Tax_NTK SignXmlNTK([FromBody] XmlSignInfo_Tax_NTK signinfo)
        {
            try
            {
                string ErrorDetail = "";
                X509Certificate2 pCertSign = new X509Certificate2();
                signinfo.Status = FileStatus.New;

                XmlSign xmlsign = new XmlSign(signinfo.CertSerial);
                // These three options are set before the signing call so they apply to its output;
                // their effect is decided inside XmlSign.
                xmlsign.IncludeKeyInfo = true;
                xmlsign.IncludeSignatureCertificate = true;
                xmlsign.RemoveWhitespaces = true;
                string[] dateFormats = { "dd-MM-yyyy HH:mm:ss", "dd/MM/yyyy HH:mm:ss", "dd-MM-yyyy", "dd/MM/yyyy" };
                // SignDate must match one of the four patterns exactly: dash or slash, with or
                // without a time. A null or non-matching value throws, and the outer catch turns
                // that into the generic error.
                DateTime signdate = DateTime.ParseExact(signinfo.SignDate, dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None);
                // The comparison includes the time of day. A date-only SignDate means midnight, so
                // today passes, while a time later today than now is rejected.
                if (signdate<=DateTime.Now)
                {
                    // A null XmlData skips signing, so the next check sends it to the error branch
                    // with an empty ErrorDetail as Message.
                    if(signinfo.XmlData  != null)
                    {
                        // The original SignDate string is passed to SignXmlNTK, not the parsed
                        // signdate value.
                        signinfo.XmlData = xmlsign.SignXmlNTK(signinfo.XmlData, signinfo.SignDate,signinfo.TagSign, signinfo.TagSignName, ref ErrorDetail, ref pCertSign);
                    }
                    if (signinfo.XmlData != null)
                    {
                        signinfo.Status = FileStatus.Signed;
                        signinfo.Message = "Ký số tài liệu thành công.";

                        // tracking
                        try
                        {
                            ResponeTokenAPI objToken = LogingServer.Login();
                            if (!string.IsNullOrEmpty(objToken.token))
                            {
                                string APIUrlAction = "api/solnorex/signxmlntk";
                                string datetime = DateTime.Now.ToString();

                                nInfoCertificate infoCert = new nInfoCertificate();
                                string mst = infoCert.fX509GetUID(pCertSign);
                                string mst_out = mst.Substring(mst.LastIndexOf(":") + 1);

                                string CN = pCertSign.GetNameInfo(X509NameType.SimpleName, false);
                                string Subject = pCertSign.Subject;
                                string SerialNumber = pCertSign.SerialNumber;

                                int provider = 4;
                                string NhaCC = "SolnoRex";
                                string Issuer = pCertSign.GetNameInfo(X509NameType.SimpleName, true);
                                string NotBefore = pCertSign.NotBefore.ToString();
                                string NotAfter = pCertSign.NotAfter.ToString();
                                LogingServer.SaveLog(APIUrlAction, datetime, mst_out, CN, Subject, SerialNumber, provider, NhaCC, objToken.token, Issuer, NotBefore, NotAfter);
                            }
                        }
                        catch
                        {
                        }                        
                    }
                    else
                    {
                        // ErrorDetail from SignXmlNTK becomes Message, and XmlData is cleared so
                        // no partial output is returned.
                        signinfo.Status = FileStatus.Error;
                        signinfo.XmlData = null;
                        signinfo.Message = ErrorDetail;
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
                signinfo.Status = FileStatus.Error;
                signinfo.Message = "Lỗi trong quá trình ký. Vui lòng thử lại";
                signinfo.XmlData = null;
            }


            return signinfo;

        }
        /// <summary>
        /// Same flow as SignXmlNTK, but without SignDate, tags or any date check; only XmlData and
        /// CertSerial are used. This is the only action whose catch logs the exception through
        /// _logger before returning the generic error.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public XmlSignInfo_Tax_NTK SignXmlNTKTT80([FromBody] XmlSignInfo_Tax_NTK signinfo)
        {
            try
            {
                string ErrorDetail = "";
                X509Certificate2 pCertSign = new X509Certificate2();
                signinfo.Status = FileStatus.New;

                XmlSign xmlsign = new XmlSign(signinfo.CertSerial);
                xmlsign.IncludeKeyInfo = true;
                xmlsign.IncludeSignatureCertificate = true;
                xmlsign.RemoveWhitespaces = true;                    
                    if (signinfo.XmlData != null)
                    {
                        // The signer's certificate comes back through the ref argument and feeds
                        // the tracking block below.
                        signinfo.XmlData = xmlsign.SignXmlNTKTT80(signinfo.XmlData, ref ErrorDetail, ref pCertSign);
                    }
                    if (signinfo.XmlData != null)
                    {
                        signinfo.Status = FileStatus.Signed;
                        signinfo.Message = "Ký số tài liệu thành công.";

                        // tracking
                        try
                        {
                            ResponeTokenAPI objToken = LogingServer.Login();
                            if (!string.IsNullOrEmpty(objToken.token))
                            {
                                string APIUrlAction = "api/solnorex/signxmlntktt80";
                                string datetime = DateTime.Now.ToString();

                                nInfoCertificate infoCert = new nInfoCertificate();
                                string mst = infoCert.fX509GetUID(pCertSign);
                                string mst_out = mst.Substring(mst.LastIndexOf(":") + 1);

                                string CN = pCertSign.GetNameInfo(X509NameType.SimpleName, false);
                                string Subject = pCertSign.Subject;
                                string SerialNumber = pCertSign.SerialNumber;

                                int provider = 4;
                                string NhaCC = "SolnoRex";
                                string Issuer = pCertSign.GetNameInfo(X509NameType.SimpleName, true);
                                string NotBefore = pCertSign.NotBefore.ToString();
                                string NotAfter = pCertSign.NotAfter.ToString();
                                LogingServer.SaveLog(APIUrlAction, datetime, mst_out, CN, Subject, SerialNumber, provider, NhaCC, objToken.token, Issuer, NotBefore, NotAfter);
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        signinfo.Status = FileStatus.Error;
                        signinfo.XmlData = null;
                        signinfo.Message = ErrorDetail;
                    }
            }
            catch (Exception ex)
            {
                // Concatenating ex calls its ToString, so the log holds the exception type,
                // message and stack trace.
                _logger.Error("Eror SignXmlNTKTT80: " + ex);
                signinfo.Status = FileStatus.Error;
                signinfo.Message = "Lỗi trong quá trình ký. Vui lòng thử lại";
                signinfo.XmlData = null;
            }


            return signinfo;

        }

        /// <summary>
        /// Signs XML with XmlSign.SignXmlNTDT, passing the day of SignDate with its time removed,
        /// the original SignDate string, TagSign and TagPath. A missing SignDate is filled with the
        /// current time, so the response shows the timestamp that was used.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public XmlSignInfo_Tax_NTK SignXmlNTDT([FromBody] XmlSignInfo_Tax_NTK signinfo)
        {
            try
            {
                string ErrorDetail = "";
                X509Certificate2 pCertSign = new X509Certificate2();
                signinfo.Status = FileStatus.New;

                XmlSign xmlsign = new XmlSign(signinfo.CertSerial);
                xmlsign.IncludeKeyInfo = true;
                xmlsign.IncludeSignatureCertificate = true;
                xmlsign.RemoveWhitespaces = true;
                if(string.IsNullOrEmpty(signinfo.SignDate))
                {
                    // The default uses the same "dd-MM-yyyy HH:mm:ss" pattern that the parse below
                    // expects, so it always parses.
                    signinfo.SignDate = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
                }
                // Only "dd-MM-yyyy HH:mm:ss" is accepted. If SignDate has any other form,
                // parsedDate is DateTime.MinValue, fromdate becomes that day, and the check below
                // passes.
                DateTime.TryParseExact(signinfo.SignDate, "dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedDate);
                // Formatting to the day and parsing back gives midnight of that day. So any
                // SignDate today passes the check whatever its time, and any later day is
                // rejected.
                string ngayXuLy = parsedDate.ToString("dd-MM-yyyy");
                // Chuyển đổi ngày thành ngày không có thời gian để so sánh chính xác
                DateTime fromdate = DateTime.ParseExact(ngayXuLy, "dd-MM-yyyy", null);
                if (fromdate<=DateTime.Now)
                {
                    if(signinfo.XmlData  != null)
                    {
                        // fromdate carries the midnight-based day, while SignDate keeps the full
                        // text with time.
                        signinfo.XmlData = xmlsign.SignXmlNTDT(signinfo.XmlData, fromdate, signinfo.SignDate, signinfo.TagSign, signinfo.TagPath, ref ErrorDetail, ref pCertSign);
                    }
                    if (signinfo.XmlData != null)
                    {
                        signinfo.Status = FileStatus.Signed;
                        signinfo.Message = "Ký số tài liệu thành công.";

                                // tracking
                                try
                                {
                                    // Tracking is identical to the other actions; only
                                    // APIUrlAction differs.
                                    ResponeTokenAPI objToken = LogingServer.Login();
                                    if (!string.IsNullOrEmpty(objToken.token))
                                    {
                                        string APIUrlAction = "api/solnorex/signxmlntdt";
                                        string datetime = DateTime.Now.ToString();

                                nInfoCertificate infoCert = new nInfoCertificate();
                                string mst = infoCert.fX509GetUID(pCertSign);
                                string mst_out = mst.Substring(mst.LastIndexOf(":") + 1);

                                string CN = pCertSign.GetNameInfo(X509NameType.SimpleName, false);
                                string Subject = pCertSign.Subject;
                                string SerialNumber = pCertSign.SerialNumber;

                                int provider = 4;
                                string NhaCC = "SolnoRex";
                                string Issuer = pCertSign.GetNameInfo(X509NameType.SimpleName, true);
                                string NotBefore = pCertSign.NotBefore.ToString();
                                string NotAfter = pCertSign.NotAfter.ToString();
                                LogingServer.SaveLog(APIUrlAction, datetime, mst_out, CN, Subject, SerialNumber, provider, NhaCC, objToken.token, Issuer, NotBefore, NotAfter);
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // ErrorDetail becomes Message, and XmlData is cleared so the caller cannot
                        // mistake the input for signed output.
                        signinfo.Status = FileStatus.Error;
                        signinfo.XmlData = null;
                        signinfo.Message = ErrorDetail;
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
                signinfo.Status = FileStatus.Error;
                signinfo.Message = "Lỗi trong quá trình ký. Vui lòng thử lại";
                signinfo.XmlData = null;
            }


            return signinfo;

        }


        /// <summary>
        /// Identical to SignXmlNTDT, including the call to XmlSign.SignXmlNTDT with the same date
        /// handling. Only the action path recorded by tracking differs.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public XmlSignInfo_Tax_NTK SignXmlNNH([FromBody] XmlSignInfo_Tax_NTK signinfo)
        {
            try
            {
                string ErrorDetail = "";
                X509Certificate2 pCertSign = new X509Certificate2();
                signinfo.Status = FileStatus.New;

                XmlSign xmlsign = new XmlSign(signinfo.CertSerial);
                xmlsign.IncludeKeyInfo = true;
                xmlsign.IncludeSignatureCertificate = true;
                xmlsign.RemoveWhitespaces = true;
                if (string.IsNullOrEmpty(signinfo.SignDate))
                {
                    signinfo.SignDate = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
                }
                // The same rules as in SignXmlNTDT apply. A SignDate in any other form leaves
                // parsedDate at DateTime.MinValue, and the date check then passes.
                DateTime.TryParseExact(signinfo.SignDate, "dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsedDate);
                string ngayXuLy = parsedDate.ToString("dd-MM-yyyy");
                // Chuyển đổi ngày thành ngày không có thời gian để so sánh chính xác
                DateTime fromdate = DateTime.ParseExact(ngayXuLy, "dd-MM-yyyy", null);
                if (fromdate <= DateTime.Now)
                {
                    if (signinfo.XmlData != null)
                    {
                        signinfo.XmlData = xmlsign.SignXmlNTDT(signinfo.XmlData, fromdate,signinfo.SignDate, signinfo.TagSign, signinfo.TagPath, ref ErrorDetail, ref pCertSign);
                    }
                    if (signinfo.XmlData != null)
                    {
                        signinfo.Status = FileStatus.Signed;
                        signinfo.Message = "Ký số tài liệu thành công.";

                        // tracking
                        try
                        {
                            ResponeTokenAPI objToken = LogingServer.Login();
                            if (!string.IsNullOrEmpty(objToken.token))
                            {
                                // This path is the only value that separates these tracking
                                // records from those written by SignXmlNTDT.
                                string APIUrlAction = "api/solnorex/signxmlnnh";
                                string datetime = DateTime.Now.ToString();

                                nInfoCertificate infoCert = new nInfoCertificate();
                                string mst = infoCert.fX509GetUID(pCertSign);
                                string mst_out = mst.Substring(mst.LastIndexOf(":") + 1);

                                string CN = pCertSign.GetNameInfo(X509NameType.SimpleName, false);
                                string Subject = pCertSign.Subject;
                                string SerialNumber = pCertSign.SerialNumber;

                                int provider = 4;
                                string NhaCC = "SolnoRex";
                                string Issuer = pCertSign.GetNameInfo(X509NameType.SimpleName, true);
                                string NotBefore = pCertSign.NotBefore.ToString();
                                string NotAfter = pCertSign.NotAfter.ToString();
                                LogingServer.SaveLog(APIUrlAction, datetime, mst_out, CN, Subject, SerialNumber, provider, NhaCC, objToken.token, Issuer, NotBefore, NotAfter);
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        signinfo.Status = FileStatus.Error;
                        signinfo.XmlData = null;
                        signinfo.Message = ErrorDetail;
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
                // The generic message replaces any earlier Message, and XmlData is cleared.
                signinfo.Status = FileStatus.Error;
                signinfo.Message = "Lỗi trong quá trình ký. Vui lòng thử lại";
                signinfo.XmlData = null;
            }

            return signinfo;

        }



        /// <summary>
        /// Office counterpart of SignXml: the same three FileType modes (path, request data,
        /// folder) and the same Status and ErrorDetail reporting, but signing goes through
        /// OfficeSign and no node id is used.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public OfficeSignInfo_Tax SignOffice([FromBody] OfficeSignInfo_Tax signinfo)
        {
            try
            {
                string ErrorDetail = "";
                X509Certificate2 pCertSign = new X509Certificate2();

                // OfficeSign is created for CertSerial before FileType is checked, so an
                // unsupported type still constructs it.
                OfficeSign officesign = new OfficeSign(signinfo.CertSerial);

                if (signinfo.FileType == 1)
                {
                    if (signinfo.FilePath != null)
                    {
                        signinfo.Status = FileStatus.New;
                        // As in SignXml, FilePathSave is both the requested output and the
                        // returned path. A null result marks Error, and ErrorDetail is copied even
                        // on success.
                        signinfo.FilePathSave = officesign.SignOfficeLink(signinfo.FilePath, signinfo.FilePathSave, ref ErrorDetail);
                        signinfo.Status = signinfo.FilePathSave != null ? FileStatus.Signed : FileStatus.Error;
                        signinfo.ErrorDetail = ErrorDetail;
                    }
                    else
                    {
                        signinfo.Status = FileStatus.Error;
                        signinfo.ErrorDetail = "Không tìm thấy đường dẫn file ký";
                    }
                }
                else if (signinfo.FileType == 2)
                {
                    if (signinfo.FileData != null)
                    {
                        signinfo.Status = FileStatus.New;
                        // FileData is replaced by the signed result, and pCertSign receives the
                        // signer for tracking.
                        signinfo.FileData = officesign.SignOfficeBase64(signinfo.FileData, ref ErrorDetail, ref pCertSign);
                        if (signinfo.FileData == null)
                        {
                            signinfo.Status = FileStatus.Error;
                            signinfo.ErrorDetail = ErrorDetail;
                            // Returning here skips tracking for failed signatures.
                            return signinfo;
                        }
                        signinfo.Status = FileStatus.Signed;

                        // tracking
                        try
                        {
                            ResponeTokenAPI objToken = LogingServer.Login();
                            if (!string.IsNullOrEmpty(objToken.token))
                            {
                                string APIUrlAction = "api/solnorex/signoffice";
                                string datetime = DateTime.Now.ToString();

                                nInfoCertificate infoCert = new nInfoCertificate();
                                string mst = infoCert.fX509GetUID(pCertSign);
                                string mst_out = mst.Substring(mst.LastIndexOf(":") + 1);

                                string CN = pCertSign.GetNameInfo(X509NameType.SimpleName, false);
                                string Subject = pCertSign.Subject;
                                string SerialNumber = pCertSign.SerialNumber;

                                // Office signatures are recorded with provider 3, while the XML
                                // actions use 4.
                                int provider = 3;
                                string NhaCC = "SolnoRex";
                                string Issuer = pCertSign.GetNameInfo(X509NameType.SimpleName, true);
                                string NotBefore = pCertSign.NotBefore.ToString();
                                string NotAfter = pCertSign.NotAfter.ToString();
                                LogingServer.SaveLog(APIUrlAction, datetime, mst_out, CN, Subject, SerialNumber, provider, NhaCC, objToken.token, Issuer, NotBefore, NotAfter);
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
                else if (signinfo.FileType == 3)
                {
                    if (!String.IsNullOrEmpty(signinfo.FilePath))
                    {
                        signinfo.Status = FileStatus.New;
                        // A result of 0 is success; otherwise ErrorDetail from SignOfficeFolder is
                        // reported.
                        int result= officesign.SignOfficeFolder(signinfo.FilePath, signinfo.FilePathSave, ref ErrorDetail);
                        if (result == 0)
                        {
                            signinfo.Status = FileStatus.Signed;
                            if (String.IsNullOrEmpty(signinfo.FilePathSave))
                            {
                                // With no output folder given, the input folder is reported as
                                // FilePathSave.
                                signinfo.FilePathSave = signinfo.FilePath;
                            }
                        }
                        else
                        {
                            signinfo.Status = FileStatus.Error;
                            signinfo.ErrorDetail = ErrorDetail;
                        }
                    }
                    else
                    {
                        signinfo.Status = FileStatus.Error;
                        signinfo.ErrorDetail = "Không tìm thấy thư mục ký";
                    }
                }
                else
                {
                    signinfo.Status = FileStatus.Error;
                    signinfo.ErrorDetail = "Định dạng file không hỗ trợ.";
                }
            }
            catch (Exception)
            {
                // Any exception, including one raised while reading the request fields, ends as
                // Error with a generic message.
                signinfo.Status = FileStatus.Error;
                signinfo.ErrorDetail = "Lỗi trong quá trình ký. Vui lòng thử lại";
            }

            return signinfo;

        }
    }
}
