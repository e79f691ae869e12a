/*
 * Signs one element of a Base64-encoded XML document with a certificate's RSA key and returns the
 * signed document, again as Base64. SignXmlTT78 first checks the sign date against the
 * certificate's validity window, then runs the status checks. Only when the certificate is Valid
 * does it build the signature: it makes sure a signature container and a signer element exist,
 * signs the element named by tagSign through two Id references, and appends the ds:Signature under
 * the signer element. The IncludeKeyInfo and IncludeSignatureCertificate flags, true by default,
 * choose which KeyInfo clauses are written. On failure it returns null and sets message.
 */
using log4net;
using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Security.Cryptography;
using System.Deployment.Internal.CodeSigning;
using LorveRoLib.Certificates;
namespace LorveRo.Core.Sign
{
    public class XmlSignPKCS
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(XmlSign).Name);
        public bool IncludeKeyInfo { get; set; }
        public bool IncludeSignatureCertificate { get; set; }
        public bool RemoveWhitespaces { get; set; }

        public XmlSignPKCS()
        {
            this.IncludeKeyInfo = true;
            this.IncludeSignatureCertificate = true;
            this.RemoveWhitespaces = true;
        }

        /// <summary>
        /// fileData must be the Base64 of UTF-8 XML. On failure, message gets a text and the method
        /// returns null. certSign is set to item only on success.
        /// </summary>
        public string SignXmlTT78(string fileData, string tagSign, string nodeSignature, string tagSigner, ref string message, DateTime signDate,
            string signDate2, string alg, X509Certificate2 item, ref string serialNumberCert, ref X509Certificate2 certSign)
        {
            // Both bounds are inclusive, so a signDate exactly equal to NotBefore or NotAfter
            // still passes. Any date outside the window goes straight to the invalid-date message
            // in the else branch.
            if (!(signDate < item.NotBefore || signDate > item.NotAfter))
            {
                string VerificationError = "";
                //Kiểm tra trạng thái chứng thư số
                var validateStatus = DigitalCertificate.VerifyDigitalCertificate(item, VerificationType.OnlyCheckCertificateExpire, ref VerificationError);
                // The checks escalate from expiry only, to revocation only, to a full check. Each
                // later check runs only while the earlier ones are Valid, and the first non-Valid
                // status picks the message below.
                if (validateStatus == CertificateStatus.Valid)
                    validateStatus = DigitalCertificate.VerifyDigitalCertificate(item, VerificationType.OnlyCheckCertificateRevocation, ref VerificationError);
                if (validateStatus == CertificateStatus.Valid)
                    validateStatus = DigitalCertificate.VerifyDigitalCertificate(item, VerificationType.FullCheckCertificateExpireAndRevocation, ref VerificationError);
                // The document is signed only if the certificate stays Valid through all three
                // checks. Any other status skips to the message chain below without loading the
                // XML.
                if (validateStatus == CertificateStatus.Valid)
                {
                    try
                    {

                        #region Ký văn bản

                        // With no alg passed, a sha256RSA certificate signs with SHA256. .NET 4.5
                        // does not map the rsa-sha256 URI by default, so SignedXml needs this
                        // registration whenever SHA256 is used.
                        if (string.IsNullOrEmpty(alg) && item.SignatureAlgorithm.FriendlyName.ToUpper() == "SHA256RSA")
                        {
                            alg = "SHA256";
                        }
                        // The registration runs on every SHA256 call and changes the process-wide
                        // CryptoConfig, not just this SignedXml instance.
                        if (alg == "SHA256")
                        {
                            CryptoConfig.AddAlgorithm(typeof(RSAPKCS1SHA256SignatureDescription),
                                    new string[] { "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256" });
                        }
                        // This is only the initial SigningKey. It is replaced below by either a
                        // re-imported copy of the key or the cast provider.
                        AsymmetricAlgorithm key = item.PrivateKey;

                        //Đọc nội dung file.
                        XmlDocument doc = new XmlDocument();
                        // Whitespace inside the signed element is part of the canonicalized bytes
                        // that get digested, so it must not be dropped on load. The null resolver
                        // stops loading from fetching external DTDs or entities.
                        doc.PreserveWhitespace = true;
                        doc.XmlResolver = null;
                        // Invalid Base64 or malformed XML throws here, and the catch below turns
                        // it into the signing error message.
                        string xmlData = Encoding.UTF8.GetString(Convert.FromBase64String(fileData));
                        doc.LoadXml(xmlData);
                        //Define Node Signature.
                        XmlNodeList list = doc.GetElementsByTagName(nodeSignature);
                        //nếu chưa tồn tại tag ChuKySo tạo
                        if (list.Count == 0)
                        {
                            // When no nodeSignature element exists, one is created and appended as
                            // the last child of tagSign's parent, that is, as a sibling after the
                            // signed element. If tagSign is not found, sParentNode is null and the
                            // resulting exception is caught below.
                            XmlElement sNode = doc.CreateElement(nodeSignature);
                            XmlNode sParentNode = doc.SelectSingleNode("//" + tagSign);
                            XmlNode wNode = sParentNode.ParentNode;
                            wNode.AppendChild(sNode);//Append vào node cha
                            // list now holds the parent itself, not the new element, so the
                            // tagSigner lookup below searches the parent's children.
                            list = wNode.SelectNodes(".");
                        }
                        XmlNode tagSignerNode = null;

                        // With several signature containers, the loop keeps only the last
                        // container's result, even when that result is null.
                        foreach (XmlNode nodeItem in list)
                        {
                            tagSignerNode = nodeItem.SelectSingleNode(tagSigner);
                        }
                        string sNodeName = tagSignerNode == null ? "" : tagSignerNode.Name;
                        if (sNodeName == "")
                        {
                            // The signer element goes into the first nodeSignature in document
                            // order. It is then looked up again so that tagSignerNode points at
                            // the attached node.
                            XmlElement sNode = doc.CreateElement(tagSigner);//Element de hien thi chu ky
                            XmlNode sParentNode = doc.SelectSingleNode("//" + nodeSignature);
                            sParentNode.AppendChild(sNode);
                            tagSignerNode = sParentNode.SelectSingleNode(tagSigner);
                        }
                        //Node to be Signed
                        XmlNode nodeToBeSigned = doc.SelectSingleNode("//" + tagSign);
                        // The signed element must carry an Id attribute; without one this line
                        // throws and the catch returns null.
                        string tagSignId = nodeToBeSigned.Attributes["Id"].Value;
                        XmlElement elementToBeSigned = (XmlElement)nodeToBeSigned;
                        SignedXml signedXml = new SignedXml(elementToBeSigned) { SigningKey = key };

                        // Example: tagSigner "NBan" and Id "TT1" give the signature Id "NBanTT1".
                        signedXml.Signature.Id = tagSigner + tagSignId;
                        var idSig = signedXml.Signature.Id;
                        //Add Reference 
                        XmlDsigC14NTransform c14 = new XmlDsigC14NTransform();
                        RSACryptoServiceProvider rsaKey = null;
                        try
                        {
                            // The private key is exported with ToXmlString(true) and imported into
                            // a fresh provider with PersistKeyInCsp false, so the copy is not
                            // saved to a key container. If the export fails, the catch falls back
                            // to casting PrivateKey. That cast yields null for a key of another
                            // type, and ComputeSignature then throws into the outer catch.
                            string liveProviderXml = item.PrivateKey.ToXmlString(true);
                            rsaKey = new RSACryptoServiceProvider(new CspParameters(24));
                            rsaKey.PersistKeyInCsp = false;
                            rsaKey.FromXmlString(liveProviderXml);
                            signedXml.SigningKey = rsaKey;
                        }
                        catch (Exception)
                        {
                            rsaKey = item.PrivateKey as RSACryptoServiceProvider;
                            signedXml.SigningKey = rsaKey;
                        }


                        // SignedInfo uses inclusive C14N without comments. Any alg other than
                        // "SHA256" leaves SignedXml's default signature method in place.
                        signedXml.SignedInfo.CanonicalizationMethod = c14.Algorithm;
                        if (!string.IsNullOrEmpty(alg))
                        {
                            if (alg == "SHA256")
                            {
                                signedXml.SignedInfo.SignatureMethod = @"http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
                            }
                        }
                        //Include Key Information
                        if ((this.IncludeKeyInfo) || (this.IncludeSignatureCertificate))
                        {
                            KeyInfo keyInfo = new KeyInfo();
                            // IncludeKeyInfo writes the RSA public key values taken from rsaKey.
                            // IncludeSignatureCertificate writes the certificate and its subject
                            // name as X509Data. With both flags false, no KeyInfo is emitted.
                            if (this.IncludeKeyInfo)
                            {
                                keyInfo.AddClause(new RSAKeyValue(rsaKey));
                            }
                            if (this.IncludeSignatureCertificate)
                            {

                                KeyInfoX509Data keyInfoData = new KeyInfoX509Data(item);
                                keyInfoData.AddSubjectName(item.Subject);
                                keyInfo.AddClause(keyInfoData);
                            }

                            signedXml.KeyInfo = keyInfo;
                        }
                        // Continuing the example, the references are "#TT1" and "#ObjectNBanTT1".
                        // SignedXml resolves each fragment against elements' Id attributes in the
                        // document.
                        string[] referenceIds = { tagSignId, @"Object" + idSig };
                        foreach (string referenceId in referenceIds)
                        {
                            //Create Reference
                            Reference reference = new Reference();
                            reference.Uri = "#" + referenceId;
                            if (!string.IsNullOrEmpty(alg))
                            {
                                if (alg == "SHA256")
                                {
                                    // With SHA256, reference digests switch to SHA-256 to match
                                    // the signature method set above.
                                    reference.DigestMethod = @"http://www.w3.org/2001/04/xmlenc#sha256";
                                }
                            }
                            XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
                            // Every reference gets the enveloped-signature transform unless its Id
                            // is the literal "SigningTime". With the two Ids built above, that
                            // happens only if the signed element's own Id is "SigningTime".
                            if (referenceId != "SigningTime")
                            {
                                reference.AddTransform(env);
                            }
                            signedXml.AddReference(reference);
                        }

                        //Compute the signature
                        signedXml.ComputeSignature();
                        //Add a <ds:Signature ...> tag to the document
                        XmlElement signature = signedXml.GetXml();

                        // The signature is placed inside the signer element before the document is
                        // serialized, so the output includes it.
                        tagSignerNode.AppendChild(signature);

                        // Mirrors the decoding step: the serialized XML is turned into UTF-8 bytes
                        // and then into Base64.
                        byte[] byteArray = Encoding.UTF8.GetBytes(doc.OuterXml);
                        string fileSigned = Convert.ToBase64String(byteArray);
                        certSign = item;
                        return fileSigned;
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        // Any exception from loading, node lookup, key handling or signing ends
                        // here. The exception text is appended to a fixed message, the full
                        // exception is logged, and null is returned.
                        message = "Lỗi trong quá trình ký. Vui lòng thử lại: " + ex.Message;
                        _logger.Error("Sign  XML error: " + ex);
                        return null;

                    }
                }
                else if (validateStatus == CertificateStatus.Expired)
                    message = "Chứng thư số đã hết hạn";
                else if (validateStatus == CertificateStatus.Revocation)
                    message = "Chứng thư số đã bị thu hồi";
                else if (validateStatus == CertificateStatus.Exception)
                    message = "Không kiểm tra được tình trạng thu hồi chứng thư số";
                else if (validateStatus == CertificateStatus.CertificateNoRevocationList)
                    message = "Không tìm thấy thông tin kiểm tra trạng thái thu hồi chứng thư số";



            }
            else
            { message = "Ngày ký không hợp lệ với ngày hiệu lực chứng thư số"; }
            // This line is reached after a date failure or a non-Valid status. A status other than
            // the four handled above leaves message as the caller passed it.
            return null;

        }
    }
}
