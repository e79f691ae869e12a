using log4net;
using System;
using System.Deployment.Internal.CodeSigning;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using LorveRo.Core.Common;
using LorveRoLib.Certificates;

namespace LorveRo.Core.Sign
{
    /// <summary>
    /// Signs base64-encoded UTF-8 XML documents (e-invoices, tax and social-insurance filings) with
    /// an enveloped XML-DSig signature made by the certificate whose serial is given. Each method
    /// returns the signed document as base64 UTF-8, or null with message set.
    /// </summary>
    public class XmlSign
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(XmlSign).Name);
        private const string RsaSha256Url = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
        private const string Sha256Url = "http://www.w3.org/2001/04/xmlenc#sha256";
        private X509Certificate2 cert = null;

        public bool IncludeKeyInfo { get; set; }
        public bool IncludeSignatureCertificate { get; set; }
        public bool RemoveWhitespaces { get; set; }

        public XmlSign(string serialCert)
        {
            this.IncludeKeyInfo = true;
            this.IncludeSignatureCertificate = true;
            this.RemoveWhitespaces = true;

            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2Collection fcollection = store.Certificates.Find(X509FindType.FindBySerialNumber, serialCert, true);
            foreach (X509Certificate2 item in fcollection)
            {
                if (item.SerialNumber == serialCert)
                {
                    cert = item;
                }
            }
            store.Close();
        }

        /// <summary>
        /// Signs the whole document; typeID 1 narrows the reference with an XPath filter on the
        /// root element. The signature becomes the last child of the root.
        /// </summary>
        public string SignXml(string xml, int typeID, ref string message, DateTime signDate, ref string certSerial, ref X509Certificate2 certSign)
        {
            return SignXmlTT32(xml, typeID, ref message, signDate, null, ref certSerial, ref certSign);
        }

        /// <summary>
        /// As SignXml, and records signDate as the signing time.
        /// </summary>
        public string SignXmlTT32(string xml, int typeID, ref string message, DateTime fromDate, string signDate, ref string certSerial, ref X509Certificate2 certSign)
        {
            string signed = Sign(xml, fromDate, ref message, ref certSign, doc =>
            {
                string filter = typeID == 1 ? doc.DocumentElement.Name : null;
                AddSignature(doc, "", filter, null, signDate, doc.DocumentElement);
            });
            if (signed != null)
            {
                certSerial = cert.SerialNumber;
            }
            return signed;
        }

        public string SignXmlTT78(string xml, string tagSign, string nodeSignature, string tagSigner, ref string message, DateTime fromDate, string signDate,
            string alg, ref string certSerial, ref X509Certificate2 certSign)
        {
            if (cert == null)
            {
                message = "Không tìm thấy chứng thư số. Vui lòng kiểm tra lại";
                return null;
            }
            XmlSignPKCS xmlSignPKCS = new XmlSignPKCS
            {
                IncludeKeyInfo = this.IncludeKeyInfo,
                IncludeSignatureCertificate = this.IncludeSignatureCertificate,
                RemoveWhitespaces = this.RemoveWhitespaces
            };
            string signed = xmlSignPKCS.SignXmlTT78(xml, tagSign, nodeSignature, tagSigner, ref message, fromDate, signDate, alg, cert, ref certSerial, ref certSign);
            if (signed != null)
            {
                certSerial = cert.SerialNumber;
            }
            return signed;
        }

        public string SignXmlMTT(string xml, string tagSign, string nodeSignature, string tagSigner, ref string message, DateTime fromDate, string signDate,
            string alg, ref string certSerial, ref X509Certificate2 certSign)
        {
            return SignXmlTT78(xml, tagSign, nodeSignature, tagSigner, ref message, fromDate, signDate, alg, ref certSerial, ref certSign);
        }

        /// <summary>
        /// Social-insurance filing: the whole document is signed, and the signature (Id
        /// tagSignName) goes into the first tagSign element, made as the root's last child when
        /// the document has none.
        /// </summary>
        public string SignXml(string xml, string signDate, string tagSign, string tagSignName, ref string message, ref X509Certificate2 certSign)
        {
            return Sign(xml, DateTime.Now, ref message, ref certSign, doc =>
                AddSignature(doc, "", null, tagSignName, signDate, SignatureHolder(doc, tagSign)));
        }

        public string SignXmlNTK(string xml, string signDate, string tagSign, string tagSignName, ref string message, ref X509Certificate2 certSign)
        {
            return SignXml(xml, signDate, tagSign, tagSignName, ref message, ref certSign);
        }

        /// <summary>
        /// Tax filing: the whole document narrowed by an XPath filter on tagPath, the signature
        /// placed in tagSign as in the social-insurance filing.
        /// </summary>
        public string SignXmlNTDT(string xml, DateTime fromdate, string signDate, string tagSign, string tagPath, ref string message, ref X509Certificate2 certSign)
        {
            return Sign(xml, fromdate, ref message, ref certSign, doc =>
                AddSignature(doc, "", tagPath, null, signDate, SignatureHolder(doc, tagSign)));
        }

        /// <summary>
        /// Signs the element whose Id is nodeId; the signature goes into CKyDTu when the document
        /// has one, else it becomes the last child of the root.
        /// </summary>
        public string SignXmlFile(string fileData, string nodeId, ref string message, ref X509Certificate2 certSign)
        {
            return Sign(fileData, DateTime.Now, ref message, ref certSign, doc =>
            {
                XmlNodeList holders = doc.GetElementsByTagName("CKyDTu");
                XmlNode holder = holders.Count > 0 ? holders[0] : doc.DocumentElement;
                AddSignature(doc, "#" + nodeId, null, null, null, holder);
            });
        }

        public string SignXmlNTKTT80(string xml, ref string message, ref X509Certificate2 certSign)
        {
            return SignXmlFile(xml, "_NODE_TO_SIGN", ref message, ref certSign);
        }

        /// <summary>
        /// Signs the file at path as SignXmlFile does and writes the signed copy beside it, or into
        /// savePath, named as OfficeSign.SignOfficeLink names its output. Returns that path.
        /// </summary>
        public string SignLinkXmlFile(string path, string savePath, string nodeId, ref string message)
        {
            X509Certificate2 certSign = null;
            string signed = SignXmlFile(Convert.ToBase64String(File.ReadAllBytes(path)), nodeId, ref message, ref certSign);
            if (signed == null)
            {
                return null;
            }
            string outPutFile = Path.GetFileNameWithoutExtension(path) + "_" + DateTime.Now.ToString("HHmm") + "_signed" + Path.GetExtension(path);
            outPutFile = string.IsNullOrEmpty(savePath) ? Path.Combine(Path.GetDirectoryName(path), outPutFile) : savePath + "\\" + outPutFile;
            File.WriteAllBytes(outPutFile, Convert.FromBase64String(signed));
            return outPutFile;
        }

        /// <summary>
        /// Signs every .xml file below folder as SignLinkXmlFile does. Returns 0, or 1 with message
        /// set when there is no file or a file could not be signed.
        /// </summary>
        public int SignFolderXml(string folder, string savePath, string nodeId, ref string message)
        {
            string[] files = Directory.GetFiles(folder, "*.xml", SearchOption.AllDirectories);
            if (files.Length == 0)
            {
                message = "Không tìm thấy file Xml trong thư mục";
                return 1;
            }
            foreach (string file in files)
            {
                if (SignLinkXmlFile(file, savePath, nodeId, ref message) == null)
                {
                    return 1;
                }
            }
            return 0;
        }

        public bool SignDataPreSHA256(ref string message)
        {
            return SignDataPre(HashAlgorithmName.SHA256, ref message);
        }

        public bool SignDataPreSHA1(ref string message)
        {
            return SignDataPre(HashAlgorithmName.SHA1, ref message);
        }

        /// <summary>
        /// Signs a short byte array with the private key and verifies it with the public key, to
        /// check that the key can be used with that hash.
        /// </summary>
        private bool SignDataPre(HashAlgorithmName hashName, ref string message)
        {
            if (cert == null)
            {
                message = "Không tìm thấy chứng thư số. Vui lòng kiểm tra lại";
                return false;
            }
            try
            {
                byte[] data = Encoding.UTF8.GetBytes("LorveRo");
                byte[] signature = cert.GetRSAPrivateKey().SignData(data, hashName, RSASignaturePadding.Pkcs1);
                return cert.GetRSAPublicKey().VerifyData(data, signature, hashName, RSASignaturePadding.Pkcs1);
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Checks the certificate and signDate as XmlSignPKCS.SignXmlTT78 does, loads the document,
        /// lets sign add the signature and returns the document as base64 UTF-8.
        /// </summary>
        private string Sign(string xml, DateTime signDate, ref string message, ref X509Certificate2 certSign, Action<XmlDocument> sign)
        {
            if (cert == null)
            {
                message = "Không tìm thấy chứng thư số. Vui lòng kiểm tra lại";
                _logger.Error("Sign XML: Certificate not found.");
                return null;
            }
            if (signDate < cert.NotBefore || signDate > cert.NotAfter)
            {
                message = "Ngày ký không hợp lệ với ngày hiệu lực chứng thư số";
                return null;
            }
            string verificationError = "";
            CertificateStatus validateStatus = DigitalCertificate.VerifyDigitalCertificate(cert, VerificationType.OnlyCheckCertificateExpire, ref verificationError);
            if (validateStatus == CertificateStatus.Valid)
                validateStatus = DigitalCertificate.VerifyDigitalCertificate(cert, VerificationType.OnlyCheckCertificateRevocation, ref verificationError);
            if (validateStatus == CertificateStatus.Valid)
                validateStatus = DigitalCertificate.VerifyDigitalCertificate(cert, VerificationType.FullCheckCertificateExpireAndRevocation, ref verificationError);
            if (validateStatus == CertificateStatus.Expired)
                message = "Chứng thư số đã hết hạn";
            else if (validateStatus == CertificateStatus.Revocation)
                message = "Chứng thư số đã bị thu hồi";
            else if (validateStatus == CertificateStatus.Exception)
                message = "Không kiểm tra được tình trạng thu hồi chứng thư số";
            else if (validateStatus == CertificateStatus.CertificateNoRevocationList)
                message = "Không tìm thấy thông tin kiểm tra trạng thái thu hồi chứng thư số";
            if (validateStatus != CertificateStatus.Valid)
            {
                return null;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.PreserveWhitespace = !this.RemoveWhitespaces;
                doc.XmlResolver = null;
                doc.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(xml)));
                sign(doc);
                certSign = cert;
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(doc.OuterXml));
            }
            catch (Exception ex)
            {
                message = "Lỗi trong quá trình ký. Vui lòng thử lại: " + ex.Message;
                _logger.Error("Sign XML error: " + ex);
                return null;
            }
        }

        /// <summary>
        /// The first tagSign element, created as the root's last child when there is none.
        /// </summary>
        private static XmlNode SignatureHolder(XmlDocument doc, string tagSign)
        {
            XmlNodeList holders = doc.GetElementsByTagName(tagSign);
            if (holders.Count > 0)
            {
                return holders[0];
            }
            return doc.DocumentElement.AppendChild(doc.CreateElement(tagSign));
        }

        /// <summary>
        /// Computes an enveloped C14N signature over uri (narrowed by an XPath filter when
        /// xpathFilter is set), with a signed SigningTime object when signingTime is set, and
        /// appends it to holder.
        /// </summary>
        private void AddSignature(XmlDocument doc, string uri, string xpathFilter, string signatureId, string signingTime, XmlNode holder)
        {
            bool sha256 = cert.SignatureAlgorithm.FriendlyName.ToUpper() == "SHA256RSA";
            if (sha256)
            {
                CryptoConfig.AddAlgorithm(typeof(RSAPKCS1SHA256SignatureDescription), new string[] { RsaSha256Url });
            }
            string digestMethod = sha256 ? Sha256Url : SignedXml.XmlDsigSHA1Url;
            SignedXml signedXml = new SignedXml(doc) { SigningKey = cert.PrivateKey };
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NTransformUrl;
            signedXml.SignedInfo.SignatureMethod = sha256 ? RsaSha256Url : SignedXml.XmlDsigRSASHA1Url;
            if (!string.IsNullOrEmpty(signatureId))
            {
                signedXml.Signature.Id = signatureId;
            }

            Reference reference = new Reference(uri) { DigestMethod = digestMethod };
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            if (!string.IsNullOrEmpty(xpathFilter))
            {
                reference.AddTransform(XmlDsigXPathTransformWithFilter.Create(xpathFilter));
            }
            signedXml.AddReference(reference);

            if (signingTime != null)
            {
                XmlElement property = doc.CreateElement("SignatureProperty", SignedXml.XmlDsigNamespaceUrl);
                property.SetAttribute("Target", "#" + (signatureId ?? "Signature"));
                property.AppendChild(doc.CreateElement("SigningTime")).InnerText = signingTime;
                XmlElement properties = doc.CreateElement("SignatureProperties", SignedXml.XmlDsigNamespaceUrl);
                properties.AppendChild(property);
                signedXml.AddObject(new DataObject { Id = "SigningTime", Data = properties.SelectNodes(".") });
                signedXml.AddReference(new Reference("#SigningTime") { DigestMethod = digestMethod });
            }

            if (this.IncludeKeyInfo || this.IncludeSignatureCertificate)
            {
                KeyInfo keyInfo = new KeyInfo();
                if (this.IncludeKeyInfo)
                {
                    keyInfo.AddClause(new RSAKeyValue((RSA)cert.PublicKey.Key));
                }
                if (this.IncludeSignatureCertificate)
                {
                    KeyInfoX509Data keyInfoData = new KeyInfoX509Data(cert);
                    keyInfoData.AddSubjectName(cert.Subject);
                    keyInfo.AddClause(keyInfoData);
                }
                signedXml.KeyInfo = keyInfo;
            }

            signedXml.ComputeSignature();
            holder.AppendChild(doc.ImportNode(signedXml.GetXml(), true));
        }
    }
}
