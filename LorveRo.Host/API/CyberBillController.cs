/*
 * Exposes a local HTTP API that lets a caller pick a certificate on the host machine and have XML
 * or PDF documents signed with it. Certificate selection opens a modal Windows Forms dialog on the
 * host's desktop and returns what the user chose. The XML actions share one path: parse the
 * requested signing time, reject it if it lies more than five minutes past the current UTC+7
 * clock, sign through XmlSign, then set a status and message on the result. After a first signing
 * attempt succeeds, each action logs in to LogingServer and sends a record of the certificate
 * used, ignoring any failure there. Every action returns the request object itself, changed in
 * place, rather than a new one.
 */
using LorveRo.Host.Common;
using LorveRo.Host.Forms;
using LorveRo.Core.Common;
using LorveRo.Core.Sign;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Web.Http;
using System.Windows.Forms;
using System.Web.Http.Cors;
using LorveRo.Host.Helpers;

namespace LorveRo.Host.API
{
    /// <summary>
    /// Allows cross-origin requests from any origin, with any headers and methods, so a browser
    /// page served from another origin can call these actions.
    /// </summary>
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    public class CyberBillController : ApiController
    {
        /// <summary>
        /// A single static log4net logger named "CyberBill", shared by every controller instance
        /// that Web API creates per request.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("CyberBill");

        /// <summary>
        /// Asks the user at the host machine to choose a certificate, passing Mst to the dialog,
        /// and blocks the request until the dialog closes. Returns the dialog's Cert when the user
        /// confirms with OK, an empty CertificateInfo when the dialog closes any other way, and
        /// null when anything throws, including a null Mst at the first log call.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public CertificateInfo GetCert(string Mst)
        {
            try
            {
                _logger.Info("1 GetCert request:" + Mst.ToString());

                // Result when the dialog is not confirmed: a blank object rather than null, so a
                // caller can tell cancellation (empty fields) from an exception (null).
                CertificateInfo retValue = new CertificateInfo();
                var dialog = new frm_SelectCertMetro(Mst);
                // Cert is seeded with an empty instance before the dialog is shown, so the value
                // read back on OK starts from a non-null object.
                dialog.Cert = new CertificateInfo();
                using (dialog)
                {
                    // TopMost keeps the dialog above other windows, because it is opened by an
                    // HTTP request rather than by anything the user did on this desktop.
                    dialog.TopMost = true;
                    // ShowDialog blocks this request thread until the user closes the dialog; only
                    // the OK result copies the chosen certificate out.
                    if (dialog.ShowDialog() == DialogResult.OK)
                        retValue = dialog.Cert;
                        
                }
                return retValue;
                
            }
            catch (Exception ex)
            {
                _logger.Error("getCert error: " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Same selection dialog as GetCert, but with an empty Mst. With no try/catch here, an
        /// exception from the dialog goes to Web API's own error handling instead of producing a
        /// null result.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public CertificateInfo GetCertAll()
        {
            string Mst = string.Empty;
            CertificateInfo retValue = new CertificateInfo();
            var dialog = new frm_SelectCertMetro(Mst);
            dialog.Cert = new CertificateInfo();
            using (dialog)
            {
                dialog.TopMost = true;
                if (dialog.ShowDialog() == DialogResult.OK)
                    retValue = dialog.Cert;
            }
            return retValue;
        }

        /// <summary>
        /// Signs signinfo.XmlData with the certificate chosen by signinfo.CertSerial, using
        /// XmlSign's default options. While it works the result carries Status New. It ends as
        /// Signed, with the signed XML and the serial actually used, or as Error, with XmlData
        /// cleared and a message. Any exception, including an unparsable SignDate, becomes the
        /// generic "please try again" message and is logged.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public XmlSignInfo_Bill SignXml([FromBody] XmlSignInfo_Bill signinfo)
        {
            try
            {
                string errMsg = string.Empty;
                string CertSerial = string.Empty;
                X509Certificate2 certSign = new X509Certificate2();

                // Status starts as New; every path below overwrites it with Signed or Error before
                // returning.
                signinfo.Status = FileStatus.New;
                XmlSign xmlSign = new XmlSign(signinfo.CertSerial);
                // SignDate must match one of these four patterns exactly (dashes or slashes, with
                // or without a 24-hour time), or ParseExact throws and the outer catch handles it.
                // A date-only value parses to 00:00 of that day.
                var inputFormats = new[] { "dd-MM-yyyy HH:mm:ss", "dd/MM/yyyy HH:mm:ss", "dd-MM-yyyy", "dd/MM/yyyy" };
                DateTime FromDate = DateTime.ParseExact(signinfo.SignDate, inputFormats, CultureInfo.InvariantCulture, DateTimeStyles.None);
                _logger.Info("1:"+FromDate.ToString());
                DateTime theTime = DateTime.Now;
                // The current local time is converted to the Windows "SE Asia Standard Time" zone
                // (UTC+7), so the window below uses that clock whatever the host's own zone.
                // FromDate is compared as if it were already in that zone.
                TimeZoneInfo seAsiaZone = TimeZoneInfo.FindSystemTimeZoneById ("SE Asia Standard Time");
                DateTime seAsiaTime = TimeZoneInfo.ConvertTime (theTime, TimeZoneInfo.Local, seAsiaZone);

                _logger.Info("2 tstTime:" + seAsiaTime.ToString());
                // A signing time may be at most five minutes ahead of the UTC+7 clock. If that
                // clock reads 10:00, a SignDate of 10:04 is accepted and 10:06 gets the message
                // that the signing time may not be later than now. Earlier times always pass.
                if (FromDate <= seAsiaTime.AddMinutes(5))
                {
                    if (signinfo.XmlData != null)
                    {
                        // A null result is treated as failure, with errMsg as the reason.
                        // CertSerial and certSign come back by ref and feed the audit record
                        // below. When XmlData is null on input, no call is made and the request
                        // falls to the error branch with an empty errMsg.
                        signinfo.XmlData = xmlSign.SignXml(signinfo.XmlData, signinfo.TypeID, ref errMsg, FromDate, ref CertSerial,ref certSign);
                    }
                    if (signinfo.XmlData != null)
                    {
                        signinfo.Status = FileStatus.Signed;
                        // The serial reported by XmlSign replaces the one the caller sent.
                        signinfo.CertSerial = CertSerial;
                        signinfo.Message = "Ký số tài liệu thành công.";
                        try
                        {
                            // Reporting to LogingServer runs only after the document is already
                            // signed. The empty catch below means a login or logging failure never
                            // changes the Signed result returned to the caller.
                            var resToken = LogingServer.Login();
                            if (!String.IsNullOrEmpty(resToken.token) )
                            {
                                string url_api = "api/cyberbill/signxml";
                                string datetime = DateTime.Now.ToString();
                                nInfoCertificate nInfo = new nInfoCertificate();
                                string uID = nInfo.fX509GetUID(certSign);
                                // The tax id is whatever follows the last colon of the
                                // certificate's UID. For "A:B" that gives "B". When the UID has no
                                // colon, LastIndexOf returns -1, the start index becomes 0 and the
                                // whole UID is kept.
                                string taxid = uID.Substring(uID.LastIndexOf(":") + 1);
                                // GetNameInfo with false reads the subject's simple name (the
                                // signer). The call with true further down reads the issuer's
                                // simple name, and that is what is sent as certcompany.
                                string signernamecert = certSign.GetNameInfo(X509NameType.SimpleName, false);

                                string subjectcert = certSign.Subject;
                                string serialcert = certSign.SerialNumber;
                                int isSigned = 1;
                                string clientname = "CyberBill Cloud";
                                string certcompany = certSign.GetNameInfo(X509NameType.SimpleName, true);
                                string validfromcert = certSign.NotBefore.ToString();
                                string validtocert = certSign.NotAfter.ToString();
                                // url_api tells LogingServer which action produced the record;
                                // each action sends its own route string in this position.
                                LogingServer.SaveLog(url_api, datetime, taxid, signernamecert, subjectcert, serialcert, isSigned, clientname, resToken.token, certcompany, validfromcert, validtocert);
                            }
                        }
                        catch
                        {

                        }
                       
                        

                    }
                    else
                    {
                        // Signing returned null, or there was no XML to sign. The caller gets
                        // XmlSign's error text, which is empty in the no-XML case.
                        signinfo.Status = FileStatus.Error;
                        signinfo.XmlData = null;
                        signinfo.Message = errMsg;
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
                // The full exception goes only to the log; the caller gets a fixed message with no
                // detail.
                _logger.Error("SignXml error: " + ex.ToString());
                signinfo.Status = FileStatus.Error;
                signinfo.Message = "Lỗi trong quá trình ký. Vui lòng thử lại";
                signinfo.XmlData = null;
            }
            return signinfo;
        }
        /// <summary>
        /// Same flow as SignXml, but through XmlSign.SignXmlTT32: KeyInfo is omitted, the signing
        /// certificate is included, whitespace is removed, and the raw SignDate string is passed
        /// along with the parsed FromDate.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public XmlSignInfo_Bill SignXmlTT32([FromBody] XmlSignInfo_Bill signinfo)
        {
            try
            {
                string errMsg = "";
                string CertSerial = "";
                X509Certificate2 certSign = new X509Certificate2();

                signinfo.Status = FileStatus.New;
                XmlSign xmlSign = new XmlSign(signinfo.CertSerial);
                // These options are set on this XmlSign instance before the SignXmlTT32 call
                // below, which is the only place the instance is used.
                xmlSign.IncludeKeyInfo = false;
                xmlSign.IncludeSignatureCertificate = true;
                xmlSign.RemoveWhitespaces = true;
                var inputFormats = new[] { "dd-MM-yyyy HH:mm:ss", "dd/MM/yyyy HH:mm:ss", "dd-MM-yyyy", "dd/MM/yyyy" };
                DateTime FromDate = DateTime.ParseExact(signinfo.SignDate, inputFormats, CultureInfo.InvariantCulture, DateTimeStyles.None);
                
               
                DateTime theTime = DateTime.Now;
                TimeZoneInfo seAsiaZone = TimeZoneInfo.FindSystemTimeZoneById("SE Asia Standard Time");
                DateTime seAsiaTime = TimeZoneInfo.ConvertTime(theTime, TimeZoneInfo.Local, seAsiaZone);

                 _logger.Info("2 tstTime:" + seAsiaTime.ToString());
               
                // Same five-minute window against the UTC+7 clock as in SignXml.
                if (FromDate <= seAsiaTime.AddMinutes(5))
                {
                    if (signinfo.XmlData != null)
                    {
                        // Passes both the parsed FromDate and the caller's original SignDate text.
                        // The certificate actually used comes back through CertSerial and
                        // certSign.
                        signinfo.XmlData = xmlSign.SignXmlTT32(signinfo.XmlData, signinfo.TypeID, ref errMsg, FromDate, signinfo.SignDate, ref CertSerial, ref certSign);
                    }
                    if (signinfo.XmlData != null)
                    {
                        signinfo.Status = FileStatus.Signed;
                        signinfo.CertSerial = CertSerial;
                        signinfo.Message = "Ký số tài liệu thành công.";
                        try
                        {
                            var resToken = LogingServer.Login();
                            if (!String.IsNullOrEmpty(resToken.token))
                            {
                                // Route string that identifies this action in the audit record.
                                string url_api = "api/cyberbill/signxmltt32";
                                string datetime = DateTime.Now.ToString();
                                nInfoCertificate nInfo = new nInfoCertificate();
                                string uID = nInfo.fX509GetUID(certSign);
                                string taxid = uID.Substring(uID.LastIndexOf(":") + 1);
                                string signernamecert = certSign.GetNameInfo(X509NameType.SimpleName, false);

                                string subjectcert = certSign.Subject;
                                string serialcert = certSign.SerialNumber;
                                int isSigned = 1;
                                string clientname = "CyberBill Cloud";
                                string certcompany = certSign.GetNameInfo(X509NameType.SimpleName, true);
                                string validfromcert = certSign.NotBefore.ToString();
                                string validtocert = certSign.NotAfter.ToString();
                                LogingServer.SaveLog(url_api, datetime, taxid, signernamecert, subjectcert, serialcert, isSigned, clientname, resToken.token, certcompany, validfromcert, validtocert);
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
                        signinfo.Message = errMsg;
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
                // Logged with the same "SignXml error" prefix as SignXml, so these log lines do
                // not say which of the two actions failed.
                _logger.Error("SignXml error: " + ex.ToString());
                signinfo.Status = FileStatus.Error;
                signinfo.Message = "Lỗi trong quá trình ký. Vui lòng thử lại";
                signinfo.XmlData = null;
            }
            return signinfo;
        }

        /// <summary>
        /// Signs with the certificate chosen by CertSerial and no document data, trying SHA-256
        /// first. SHA-1 is tried only when the first attempt's message contains "Invalid algorithm
        /// specified". Message always receives errMsg, so on success it holds whatever text XmlSign
        /// left there, possibly empty.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public SignDataPre SignDataPre([FromBody] SignDataPre signinfo)
        {
            try
            {
                string errMsg = string.Empty;
               
                XmlSign xmlSign = new XmlSign(signinfo.CertSerial);
                bool isSigned = xmlSign.SignDataPreSHA256(ref errMsg);
                // The fallback depends on this exact substring, so a failure worded any other way
                // stays an error without a SHA-1 attempt. errMsg is passed by ref again, so what
                // the SHA-1 attempt writes is what gets returned.
                if (errMsg.Contains("Invalid algorithm specified"))
                {
                    isSigned = xmlSign.SignDataPreSHA1(ref errMsg);
                }
                
                if (isSigned)
                {
                    signinfo.Status = FileStatus.Signed;

                }
                else
                {
                     
                    signinfo.Status = FileStatus.Error;
                   
                }
                signinfo.Message = errMsg;
                return signinfo;
            }
            catch (Exception ex)
            {

                signinfo.Status = FileStatus.Error;
                // Unlike SignXml, the exception's message is appended to the generic text and
                // nothing is logged.
                signinfo.Message = "Lỗi trong quá trình ký. Vui lòng thử lại" + ex.Message;
                signinfo.XmlData = null;
                return signinfo;
            }
            
        }

        /// <summary>
        /// Signs XML through XmlSign.SignXmlTT78. The caller chooses the tag to sign (TagSign), the
        /// node that receives the signature (NodeSignature, default "DSCKS") and TagSigner. The
        /// first attempt passes an empty algSign. If it fails with "Invalid algorithm specified",
        /// the same input is signed again with "SHA1". Only a first-attempt success is reported to
        /// LogingServer; a success on the retry returns with no record. Every branch returns
        /// directly.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public XmlSignInfo_Bill78 SignXmlTT78([FromBody] XmlSignInfo_Bill78 signinfo)
        {
            try
            {
                string errMsg = string.Empty;
                
                string CertSerial = string.Empty;
                string algSign = string.Empty;
                X509Certificate2 certSign = new X509Certificate2();

                signinfo.Status = FileStatus.New;
                XmlSign xmlSign = new XmlSign(signinfo.CertSerial);
                xmlSign.IncludeKeyInfo = false;
                xmlSign.IncludeSignatureCertificate = true;
                xmlSign.RemoveWhitespaces = true;
                if (string.IsNullOrEmpty(signinfo.NodeSignature))
                {
                    // Default signature node when the caller leaves NodeSignature null or empty.
                    signinfo.NodeSignature = "DSCKS";
                }
                var inputFormats = new[] { "dd-MM-yyyy HH:mm:ss", "dd/MM/yyyy HH:mm:ss", "dd-MM-yyyy", "dd/MM/yyyy" };
                DateTime FromDate = DateTime.ParseExact(signinfo.SignDate, inputFormats, CultureInfo.InvariantCulture, DateTimeStyles.None);
                // The original XML is kept in a local because the first attempt overwrites
                // signinfo.XmlData, with null on failure. The SHA-1 retry signs this saved copy.
                string xmlData = signinfo.XmlData;
                DateTime theTime = DateTime.Now;
                TimeZoneInfo seAsiaZone = TimeZoneInfo.FindSystemTimeZoneById("SE Asia Standard Time");
                DateTime seAsiaTime = TimeZoneInfo.ConvertTime(theTime, TimeZoneInfo.Local, seAsiaZone);

                _logger.Info("2 tstTime:" + seAsiaTime.ToString());
                // Same window as SignXml: with the UTC+7 clock at 10:00, 10:04 passes and 10:06
                // fails.
                if (FromDate <= seAsiaTime.AddMinutes(5))
                {
                    _logger.Info("SIGN");
                    if (signinfo.XmlData != null)
                    {
                        // algSign is still empty here, so this first attempt leaves the hash
                        // choice to XmlSign.
                        signinfo.XmlData = xmlSign.SignXmlTT78(xmlData, signinfo.TagSign, signinfo.NodeSignature,signinfo.TagSigner,ref errMsg, FromDate, signinfo.SignDate,algSign, ref CertSerial, ref certSign);

                    }
                    if (signinfo.XmlData != null)
                    {
                        signinfo.Status = FileStatus.Signed;
                        signinfo.CertSerial = CertSerial;
                        signinfo.Message = "Ký số tài liệu thành công.";
                        try
                        {
                            var resToken = LogingServer.Login();
                            if (!String.IsNullOrEmpty(resToken.token))
                            {
                                string url_api = "api/cyberbill/signxmltt78";
                                string datetime = DateTime.Now.ToString();
                                nInfoCertificate nInfo = new nInfoCertificate();
                                string uID = nInfo.fX509GetUID(certSign);
                                string taxid = uID.Substring(uID.LastIndexOf(":") + 1);
                                string signernamecert = certSign.GetNameInfo(X509NameType.SimpleName, false);
                                string subjectcert = certSign.Subject;
                                string serialcert = certSign.SerialNumber;
                                int isSigned = 1;
                                string clientname = "CyberBill Cloud";
                                string certcompany = certSign.GetNameInfo(X509NameType.SimpleName, true);
                                string validfromcert = certSign.NotBefore.ToString();
                                string validtocert = certSign.NotAfter.ToString();
                                LogingServer.SaveLog(url_api, datetime, taxid, signernamecert, subjectcert, serialcert, isSigned, clientname, resToken.token, certcompany, validfromcert, validtocert);
                            }
                        }
                        catch
                        {

                        }
                        // Returning here skips the SHA-1 fallback below, which runs only when the
                        // first attempt produced null.
                        return signinfo;
                        

                    }
                    
                    // Also reached when XmlData was null on input. errMsg is then still empty, so
                    // the plain error branch is taken.
                    if (errMsg.Contains("Invalid algorithm specified"))
                    {
                        algSign = "SHA1";
                        // Second attempt from the saved xmlData. errMsg, CertSerial and certSign
                        // are passed by ref again, so they now describe this attempt.
                        signinfo.XmlData = xmlSign.SignXmlTT78(xmlData, signinfo.TagSign, signinfo.NodeSignature, signinfo.TagSigner, ref errMsg, FromDate,signinfo.SignDate, algSign, ref CertSerial, ref certSign);
                        if (signinfo.XmlData == null)
                        {
                            signinfo.Status = FileStatus.Error;
                            signinfo.XmlData = null;
                            signinfo.Message = errMsg;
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
                    else
                    {
                        signinfo.Status = FileStatus.Error;
                        signinfo.XmlData = null;
                        signinfo.Message = errMsg;
                        return signinfo;
                    }
                }
                else
                {
                    
                    signinfo.Status = FileStatus.Error;
                    // The message appends the parsed FromDate and the host's local DateTime.Now,
                    // not the UTC+7 time the check used. On a host in another zone, the two times
                    // shown differ by that zone offset.
                    signinfo.Message = "Thời gian ký không được phép lớn hơn ngày hiện tại." + FromDate.ToString() + "--" + DateTime.Now.ToString();
                    signinfo.XmlData = null;
                    return signinfo;
                }
                

            }
            catch (Exception ex)
            {

                signinfo.Status = FileStatus.Error;
                // The exception message is appended, so the caller sees the cause; nothing is
                // logged here.
                signinfo.Message ="Lỗi trong quá trình ký. Vui lòng thử lại" + ex.Message;
                signinfo.XmlData = null;
                return signinfo;
            }
           
        }

        /// <summary>
        /// Same structure as SignXmlTT78: same defaults, time window, SHA-1 retry, audit only on a
        /// first-attempt success, and direct returns. It signs through XmlSign.SignXmlMTT and
        /// records the route "api/cyberbill/signxmlmtt".
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public XmlSignInfo_Bill78 SignXmlMTT([FromBody] XmlSignInfo_Bill78 signinfo)
        {
            try
            {
                string errMsg = "";
                string CertSerial = "";
                string algSign = string.Empty;
                X509Certificate2 certSign = new X509Certificate2();

                signinfo.Status = FileStatus.New;
                XmlSign xmlSign = new XmlSign(signinfo.CertSerial);
                xmlSign.IncludeKeyInfo = false;
                xmlSign.IncludeSignatureCertificate = true;
                xmlSign.RemoveWhitespaces = true;
                if (string.IsNullOrEmpty(signinfo.NodeSignature))
                {
                    signinfo.NodeSignature = "DSCKS";
                }
                var inputFormats = new[] { "dd-MM-yyyy HH:mm:ss", "dd/MM/yyyy HH:mm:ss", "dd-MM-yyyy", "dd/MM/yyyy" };
                DateTime FromDate = DateTime.ParseExact(signinfo.SignDate, inputFormats, CultureInfo.InvariantCulture, DateTimeStyles.None);
                // Kept for the SHA-1 retry, because the first call overwrites signinfo.XmlData.
                string xmlData = signinfo.XmlData;
                DateTime theTime = DateTime.Now;
                TimeZoneInfo seAsiaZone = TimeZoneInfo.FindSystemTimeZoneById("SE Asia Standard Time");
                DateTime seAsiaTime = TimeZoneInfo.ConvertTime(theTime, TimeZoneInfo.Local, seAsiaZone);

                _logger.Info("2 tstTime:" + seAsiaTime.ToString());
                if (FromDate <= seAsiaTime.AddMinutes(5))
                {
                    if (signinfo.XmlData != null)
                    {
                        signinfo.XmlData = xmlSign.SignXmlMTT(xmlData, signinfo.TagSign, signinfo.NodeSignature, signinfo.TagSigner, ref errMsg, FromDate, signinfo.SignDate, algSign, ref CertSerial, ref certSign);

                    }
                    if (signinfo.XmlData != null)
                    {
                        signinfo.Status = FileStatus.Signed;
                        signinfo.CertSerial = CertSerial;
                        signinfo.Message = "Ký số tài liệu thành công.";
                        try
                        {
                            var resToken = LogingServer.Login();
                            if (!String.IsNullOrEmpty(resToken.token))
                            {
                                string url_api = "api/cyberbill/signxmlmtt";
                                string datetime = DateTime.Now.ToString();
                                nInfoCertificate nInfo = new nInfoCertificate();
                                string uID = nInfo.fX509GetUID(certSign);
                                string taxid = uID.Substring(uID.LastIndexOf(":") + 1);
                                string signernamecert = certSign.GetNameInfo(X509NameType.SimpleName, false);
                                string subjectcert = certSign.Subject;
                                string serialcert = certSign.SerialNumber;
                                int isSigned = 1;
                                string clientname = "CyberBill Cloud";
                                string certcompany = certSign.GetNameInfo(X509NameType.SimpleName, true);
                                string validfromcert = certSign.NotBefore.ToString();
                                string validtocert = certSign.NotAfter.ToString();
                                LogingServer.SaveLog(url_api, datetime, taxid, signernamecert, subjectcert, serialcert, isSigned, clientname, resToken.token, certcompany, validfromcert, validtocert);
                            }
                        }
                        catch
                        {

                        }
                        return signinfo;


                    }

                    // An empty errMsg, as when no XML was sent, leads to the plain error branch.
                    if (errMsg.Contains("Invalid algorithm specified"))
                    {
                        algSign = "SHA1";
                        signinfo.XmlData = xmlSign.SignXmlMTT(xmlData, signinfo.TagSign, signinfo.NodeSignature, signinfo.TagSigner, ref errMsg, FromDate, signinfo.SignDate, algSign, ref CertSerial, ref certSign);
                        if (signinfo.XmlData == null)
                        {
                            signinfo.Status = FileStatus.Error;
                            signinfo.XmlData = null;
                            signinfo.Message = errMsg;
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
                    else
                    {
                        signinfo.Status = FileStatus.Error;
                        signinfo.XmlData = null;
                        signinfo.Message = errMsg;
                        return signinfo;
                    }
                }
                else
                {

                    signinfo.Status = FileStatus.Error;
                    // Like SignXmlTT78, the message shows the host's local time rather than the
                    // UTC+7 time that was compared.
                    signinfo.Message = "Thời gian ký không được phép lớn hơn ngày hiện tại." + FromDate.ToString() + "--" + DateTime.Now.ToString();
                    signinfo.XmlData = null;
                    return signinfo;
                }


            }
            catch (Exception ex)
            {

                signinfo.Status = FileStatus.Error;
                signinfo.Message = "Lỗi trong quá trình ký. Vui lòng thử lại" + ex.Message;
                signinfo.XmlData = null;
                return signinfo;
            }
        }

        /// <summary>
        /// Signs the base64 PDF in FileData and places a visible signature on Page at PX, PY, sized
        /// PW by PH. Certificates matching CertSerial are tried in list order. The first one that
        /// yields a non-empty FileDataSigned ends the loop. A failure sets Error and ErrorDetail
        /// and moves on to the next, so if every certificate fails, the last one's details remain.
        /// SignDate is optional and not checked against the clock. Results are reported through
        /// ErrorDetail, not Message.
        /// </summary>
        [HttpPost]
        [AcceptVerbs("GET", "POST")]
        public PdfSignInfo_Bill SignPdf([FromBody] PdfSignInfo_Bill signinfo)
        {
            try
            {
                string errMsg = string.Empty;
                // retValue is a ref output of SignPdfBase64; nothing here reads it after the
                // calls.
                int retValue = 100;
                // Null, empty or whitespace-only FileData goes straight to the "no data to sign"
                // error without looking up certificates.
                if (!string.IsNullOrWhiteSpace(signinfo.FileData))
                {
                    List<X509Certificate2> listCerts = DigitalCertificateInfo.GetListCert(signinfo.CertSerial);

                    // An empty list means no certificate matched the serial, which gives the
                    // "certificate not found" error.
                    if (listCerts.Count > 0)
                    {
                        foreach (X509Certificate2 certSign in listCerts)
                        {
                            // The hash follows the certificate's own signature algorithm:
                            // "SHA256RSA" when its friendly name upper-cases to SHA256RSA,
                            // otherwise "SHA1RSA". For example, a sha384RSA certificate gets
                            // "SHA1RSA".
                            string sigAlgorithm = "SHA1RSA";

                            if (certSign.SignatureAlgorithm.FriendlyName.ToUpper() == "SHA256RSA")
                            {
                                sigAlgorithm = "SHA256RSA";
                            }
                            var signDate = signinfo.SignDate;
                            // With no SignDate, the visible text shows the current UTC+7 time
                            // formatted with the host culture. signinfo.SignDate itself stays
                            // empty, and that empty value is what SignPdfBase64 receives.
                            if (string.IsNullOrEmpty(signDate))
                            {
                                DateTime theTime = DateTime.Now;
                                TimeZoneInfo seAsiaZone = TimeZoneInfo.FindSystemTimeZoneById("SE Asia Standard Time");
                                DateTime seAsiaTime = TimeZoneInfo.ConvertTime(theTime, TimeZoneInfo.Local, seAsiaZone);

                                _logger.Info("2 tstTime:" + seAsiaTime.ToString());

                                signDate = seAsiaTime.ToString();

                            }
                            // Builds the visible stamp: "signed by" with the subject's simple
                            // name, a line break, then "signing date" with signDate.
                            var appearanceText = "Ký bởi : " + certSign.GetNameInfo(X509NameType.SimpleName, false) + "\nNgày ký: " + signDate;
                            PdfSign pdfSign = new PdfSign();
                            signinfo.Status = FileStatus.New;
                            // The fixed positional values here (empty strings, 2 and 0) appear
                            // again in the retry call below; keep the two calls matching when
                            // changing either.
                            signinfo.FileDataSigned = pdfSign.SignPdfBase64(signinfo.FileData, certSign, appearanceText, signinfo.FieldName, signinfo.SignDate, "", 2, "", signinfo.Page,
                                                                            signinfo.PX, signinfo.PY, signinfo.PW, signinfo.PH, signinfo.SignatureBorder , "", 0, sigAlgorithm,
                                                                            ref errMsg,ref retValue);



                            // On success the audit record is sent, then the loop ends, so no other
                            // certificate is tried.
                            if (!string.IsNullOrEmpty(signinfo.FileDataSigned))
                            {
                                signinfo.Status = FileStatus.Signed;
                                signinfo.ErrorDetail = "";
                                
                                try
                                {
                                    var resToken = LogingServer.Login();
                                    if (!String.IsNullOrEmpty(resToken.token))
                                    {
                                        string url_api = "api/cyberbill/signpdf";
                                        string datetime = DateTime.Now.ToString();
                                        nInfoCertificate nInfo = new nInfoCertificate();
                                        string uID = nInfo.fX509GetUID(certSign);
                                        string taxid = uID.Substring(uID.LastIndexOf(":") + 1);
                                        string signernamecert = certSign.GetNameInfo(X509NameType.SimpleName, false);
                                        string subjectcert = certSign.Subject;
                                        string serialcert = certSign.SerialNumber;
                                        int isSigned = 1;
                                        string clientname = "CyberBill Cloud";
                                        string certcompany = certSign.GetNameInfo(X509NameType.SimpleName, true);
                                        string validfromcert = certSign.NotBefore.ToString();
                                        string validtocert = certSign.NotAfter.ToString();
                                        LogingServer.SaveLog(url_api, datetime, taxid, signernamecert, subjectcert, serialcert, isSigned, clientname, resToken.token, certcompany, validfromcert, validtocert);
                                    }
                                    // The break is in both the try and the catch, so a logging
                                    // exception cannot let the loop go on to sign with another
                                    // certificate.
                                    break;
                                }
                                catch
                                {
                                    break;
                                }
                               
                            }
                            else
                            {
                                // Retries the same certificate with SHA1RSA when the failure text
                                // contains "Invalid algorithm specified". A retry success returns
                                // at once, with no audit record.
                                if (errMsg.Contains("Invalid algorithm specified"))
                                {
                                    sigAlgorithm = "SHA1RSA";
                                    signinfo.FileDataSigned = pdfSign.SignPdfBase64(signinfo.FileData, certSign, appearanceText, signinfo.FieldName, signinfo.SignDate, "", 2, "", signinfo.Page,
                                                                            signinfo.PX, signinfo.PY, signinfo.PW, signinfo.PH, signinfo.SignatureBorder, "", 0, sigAlgorithm,
                                                                            ref errMsg,ref retValue);
                                    if (!string.IsNullOrEmpty(signinfo.FileDataSigned))
                                    {
                                        signinfo.Status = FileStatus.Signed;
                                        signinfo.ErrorDetail = "";
                                        return signinfo;
                                    }

                                }
                                // Reached when both attempts fail or the error was of another
                                // kind. The loop goes on to the next certificate, which overwrites
                                // these values if it succeeds.
                                signinfo.Status = FileStatus.Error;
                                signinfo.ErrorDetail = errMsg;
                            }
                        }
                    }
                    else
                    {
                        signinfo.Status = FileStatus.Error;
                        signinfo.ErrorDetail = "Không tìm thấy chứng thư số.";
                    }
                }
                else
                {
                    signinfo.Status = FileStatus.Error;
                    signinfo.ErrorDetail = "Không có dữ liệu ký.";
                }
            }
            catch (Exception)
            {
                // Any exception gives the generic "please try again" text. Unlike the XML actions,
                // it adds no exception detail and writes nothing to the log.
                signinfo.Status = FileStatus.Error;
                signinfo.ErrorDetail = "Lỗi trong quá trình ký. Vui lòng thử lại";
            }
            return signinfo;
        }

    }
}
