/*
 * Runs the host's XML signing routes for invoices, insurance files and tax returns. Each test
 * base64-encodes a small XML sample, posts it with a certificate serial, and decodes the signed
 * reply. It then checks where the ds:Signature landed, what it references, the recorded signing
 * time, and that it verifies against HostFixture.Signer. Load and Signature feed either
 * AssertVerifies, for full checks, or AssertFiltered, for XPath Filter 2.0 signatures, whose
 * SignedInfo is checked by hand. Error tests cover a future sign date, expired, unknown and
 * revoked certificates, and file-mode failures.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using LorveRo.Host.Common;
using Xunit;

namespace LorveRo.Tests
{
    [Collection("Host")]
    public class XmlTests
    {
        /// <summary>
        /// DLHDon carries Id "Inv1" and non-ASCII text, so the sample needs the UTF-8 round trip
        /// done by Encode and Load.
        /// </summary>
        private const string Invoice = "<HDon><DLHDon Id=\"Inv1\"><TTChung><MST>0101234567</MST><Ten>Hàng hóa</Ten></TTChung></DLHDon></HDon>";
        /// <summary>
        /// The expected signature Id for this sample, "NBanInv1", is TagSigner "NBan" followed by
        /// DLHDon's Id "Inv1".
        /// </summary>
        private const string Invoice78 = "<HDon><DLHDon Id=\"Inv1\"><MST>0101234567</MST></DLHDon><Object Id=\"ObjectNBanInv1\"><SigningTime>2026-02-01T10:00:00</SigningTime></Object></HDon>";
        /// <summary>
        /// The part to sign carries a lowercase id attribute, and the empty CKyDTu element is where
        /// the tax routes must place the signature.
        /// </summary>
        private const string TaxReturn = "<HSoThueDTu><HSoKhaiThue id=\"_NODE_TO_SIGN\"><TTinChung>Tờ khai 01/GTGT</TTinChung></HSoKhaiThue><CKyDTu/></HSoThueDTu>";
        private readonly HostFixture host;
        /// <summary>
        /// Set to one minute before now in the dd-MM-yyyy HH:mm:ss form the routes accept. Being in
        /// the past keeps it clear of the refusal of later sign dates, and recorded SigningTime
        /// values are compared with this exact string.
        /// </summary>
        private readonly string signDate = DateTime.Now.AddMinutes(-1).ToString("dd-MM-yyyy HH:mm:ss");

        public XmlTests(HostFixture host)
        {
            this.host = host;
        }

        private static string Encode(string xml)
        {
            // XmlData and FileData travel as base64 of the UTF-8 bytes.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(xml));
        }

        private static XmlDocument Load(string base64)
        {
            // PreserveWhitespace keeps the returned text as signed. Without it, whitespace nodes
            // would be dropped on load and digests could stop matching.
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(base64)));
            return doc;
        }

        private static XmlElement Signature(XmlDocument doc)
        {
            // Returns the first Signature element in the XML-DSig namespace, or null when there is
            // none, after which the callers' assertions fail.
            return (XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0];
        }

        private static void AssertVerifies(XmlDocument doc, XmlElement signature)
        {
            SignedXml signedXml = new SignedXml(doc);
            signedXml.LoadXml(signature);
            // With verifySignatureOnly set to true, CheckSignature checks the digests and
            // signature value against the certificate's key but skips certificate validation.
            Assert.True(signedXml.CheckSignature(HostFixture.Signer, true));
        }

        /// <summary>
        /// For the XPath-filter signatures: the filter written and the SignatureValue over the
        /// canonical SignedInfo.
        /// </summary>
        private static void AssertFiltered(XmlElement signature, string path)
        {
            // Single fails the test unless exactly one Transform uses the XPath Filter 2.0
            // algorithm.
            XmlElement transform = signature.GetElementsByTagName("Transform", SignedXml.XmlDsigNamespaceUrl).Cast<XmlElement>()
                .Single(t => t.GetAttribute("Algorithm") == "http://www.w3.org/2002/06/xmldsig-filter2");
            // The transform's text is the filter expression. For example, path "HDon" must have
            // been written as "//HDon".
            Assert.Equal("//" + path, transform.InnerText);
            // SignedInfo is loaded as its own document and canonicalised with inclusive C14N
            // without comments. This yields the exact bytes the signature value covers.
            XmlDocument signedInfo = new XmlDocument { PreserveWhitespace = true };
            signedInfo.LoadXml(signature["SignedInfo", SignedXml.XmlDsigNamespaceUrl].OuterXml);
            XmlDsigC14NTransform c14n = new XmlDsigC14NTransform();
            c14n.LoadInput(signedInfo);
            MemoryStream canonical = new MemoryStream();
            ((Stream)c14n.GetOutput(typeof(Stream))).CopyTo(canonical);
            byte[] value = Convert.FromBase64String(signature["SignatureValue", SignedXml.XmlDsigNamespaceUrl].InnerText);
            // Verifies RSA SHA-256 with PKCS#1 v1.5 padding over the canonical bytes. This proves
            // only the signature over SignedInfo; the reference digests are not recomputed here.
            Assert.True(HostFixture.Signer.GetRSAPublicKey().VerifyData(canonical.ToArray(), value, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        private static string SigningTime(XmlElement signature)
        {
            // Searches for SigningTime with no namespace anywhere below the signature. Its third
            // ancestor must carry Id "SigningTime", which fixes the nesting depth. The raw text is
            // returned for comparison with signDate.
            XmlElement time = (XmlElement)signature.GetElementsByTagName("SigningTime")[0];
            Assert.Equal("SigningTime", ((XmlElement)time.ParentNode.ParentNode.ParentNode).GetAttribute("Id"));
            return time.InnerText;
        }

        [Fact]
        public void CyberBillSignXmlSignsTheWholeInvoice()
        {
            // TypeID 0 asks for a whole-document signature. The reply must also echo the serial
            // and the success message.
            XmlSignInfo_Bill answer = host.Post<XmlSignInfo_Bill>("api/cyberbill/SignXml", new XmlSignInfo_Bill { CertSerial = HostFixture.Serial, XmlData = Encode(Invoice), SignDate = signDate, TypeID = 0 });
            Assert.Equal(FileStatus.Signed, answer.Status);
            Assert.Equal("Ký số tài liệu thành công.", answer.Message);
            Assert.Equal(HostFixture.Serial, answer.CertSerial);
            XmlDocument doc = Load(answer.XmlData);
            XmlElement signature = Signature(doc);
            // Assert.Same requires the signature to be the root's last child, enveloped at the
            // end.
            Assert.Same(doc.DocumentElement.LastChild, signature);
            // An empty Reference URI means the whole document is covered.
            Assert.Equal("", signature["SignedInfo", SignedXml.XmlDsigNamespaceUrl]["Reference", SignedXml.XmlDsigNamespaceUrl].GetAttribute("URI"));
            AssertVerifies(doc, signature);

            // TypeID 1 switches the same invoice to a filter signature over "//HDon".
            answer = host.Post<XmlSignInfo_Bill>("api/cyberbill/SignXml", new XmlSignInfo_Bill { CertSerial = HostFixture.Serial, XmlData = Encode(Invoice), SignDate = signDate, TypeID = 1 });
            Assert.Equal(FileStatus.Signed, answer.Status);
            AssertFiltered(Signature(Load(answer.XmlData)), "HDon");
        }

        [Fact]
        public void SignXmlTT32RecordsTheSigningTime()
        {
            XmlSignInfo_Bill answer = host.Post<XmlSignInfo_Bill>("api/cyberbill/SignXmlTT32", new XmlSignInfo_Bill { CertSerial = HostFixture.Serial, XmlData = Encode(Invoice), SignDate = signDate });
            Assert.Equal(FileStatus.Signed, answer.Status);
            XmlDocument doc = Load(answer.XmlData);
            AssertVerifies(doc, Signature(doc));
            // The TT32 route must record the sent SignDate unchanged as SigningTime.
            Assert.Equal(signDate, SigningTime(Signature(doc)));

            // The CyberBook TT32 route is checked only for a valid signature, not for its signing
            // time.
            answer = host.Post<XmlSignInfo_Bill>("api/cyberbook/SignXmlTT32", new XmlSignInfo_Bill { CertSerial = HostFixture.Serial, XmlData = Encode(Invoice), SignDate = signDate });
            Assert.Equal(FileStatus.Signed, answer.Status);
            doc = Load(answer.XmlData);
            AssertVerifies(doc, Signature(doc));
        }

        [Theory]
        [InlineData("api/cyberbill/SignXmlTT78")]
        [InlineData("api/cyberbook/SignXmlTT78")]
        [InlineData("api/cyberbill/SignXmlMTT")]
        public void SignXmlTT78SignsIntoTheSignerNode(string route)
        {
            // TagSign names the element to sign and TagSigner the node that must hold the
            // signature, under DSCKS.
            XmlSignInfo_Bill78 answer = host.Post<XmlSignInfo_Bill78>(route, new XmlSignInfo_Bill78 { CertSerial = HostFixture.Serial, XmlData = Encode(Invoice78), SignDate = signDate, TagSign = "DLHDon", TagSigner = "NBan" });
            Assert.Equal(FileStatus.Signed, answer.Status);
            XmlDocument doc = Load(answer.XmlData);
            XmlElement signature = Signature(doc);
            Assert.Equal("NBanInv1", signature.GetAttribute("Id"));
            Assert.Equal("NBan", signature.ParentNode.Name);
            Assert.Equal("DSCKS", signature.ParentNode.ParentNode.Name);
            AssertVerifies(doc, signature);
        }

        [Fact]
        public void SignDataPreChecksTheKey()
        {
            // A known serial answers Signed with no data to sign at all; an unknown one answers
            // Error with the not-found message.
            SignDataPre answer = host.Post<SignDataPre>("api/cyberbill/SignDataPre", new SignDataPre { CertSerial = HostFixture.Serial });
            Assert.Equal(FileStatus.Signed, answer.Status);
            answer = host.Post<SignDataPre>("api/cyberbill/SignDataPre", new SignDataPre { CertSerial = "0BADBAD0" });
            Assert.Equal(FileStatus.Error, answer.Status);
            Assert.Equal("Không tìm thấy chứng thư số. Vui lòng kiểm tra lại", answer.Message);
        }

        [Fact]
        public void LorvoTorSignXmlPutsTheNamedSignatureInTagSign()
        {
            // TagSignName must become the Signature's Id, and TagSign the element that holds it.
            XmlSignInfo_BHXH answer = host.Post<XmlSignInfo_BHXH>("api/lorvotor/SignXml", new XmlSignInfo_BHXH
            {
                CertSerial = HostFixture.Serial, XmlData = Encode("<Hoso><NoiDung>Báo tăng lao động</NoiDung></Hoso>"), SignDate = signDate, TagSign = "CKy_Dvi", TagSignName = "sigDvi"
            });
            Assert.Equal(FileStatus.Signed, answer.Status);
            XmlDocument doc = Load(answer.XmlData);
            XmlElement signature = Signature(doc);
            Assert.Equal("sigDvi", signature.GetAttribute("Id"));
            // The input has no CKy_Dvi element, yet the holder must end up as the root's last
            // child.
            Assert.Same(doc.DocumentElement.LastChild, signature.ParentNode);
            Assert.Equal("CKy_Dvi", signature.ParentNode.Name);
            Assert.Equal(signDate, SigningTime(signature));
            AssertVerifies(doc, signature);
        }

        [Theory]
        [InlineData("api/cyberbook/SignXmlNTK")]
        [InlineData("api/solnorex/SignXmlNTK")]
        public void SignXmlNTKSignsTheTaxFiling(string route)
        {
            // TagSignName "NNT" is sent, but only the holder element and validity are asserted.
            XmlSignInfo_Tax_NTK answer = host.Post<XmlSignInfo_Tax_NTK>(route, new XmlSignInfo_Tax_NTK { CertSerial = HostFixture.Serial, XmlData = Encode(TaxReturn), SignDate = signDate, TagSign = "CKyDTu", TagSignName = "NNT" });
            Assert.Equal(FileStatus.Signed, answer.Status);
            XmlDocument doc = Load(answer.XmlData);
            Assert.Equal("CKyDTu", Signature(doc).ParentNode.Name);
            AssertVerifies(doc, Signature(doc));
        }

        [Fact]
        public void SignXmlNTKTT80SignsTheNodeToSignIntoCKyDTu()
        {
            // No SignDate or TagSign is sent, yet the signature must still land in CKyDTu.
            XmlSignInfo_Tax_NTK answer = host.Post<XmlSignInfo_Tax_NTK>("api/solnorex/SignXmlNTKTT80", new XmlSignInfo_Tax_NTK { CertSerial = HostFixture.Serial, XmlData = Encode(TaxReturn) });
            Assert.Equal(FileStatus.Signed, answer.Status);
            XmlDocument doc = Load(answer.XmlData);
            XmlElement signature = Signature(doc);
            Assert.Equal("CKyDTu", signature.ParentNode.Name);
            // The reference points at HSoKhaiThue through its lowercase id, so only that element
            // is covered.
            Assert.Equal("#_NODE_TO_SIGN", signature["SignedInfo", SignedXml.XmlDsigNamespaceUrl]["Reference", SignedXml.XmlDsigNamespaceUrl].GetAttribute("URI"));
            AssertVerifies(doc, signature);
        }

        [Theory]
        [InlineData("api/solnorex/SignXmlNTDT")]
        [InlineData("api/solnorex/SignXmlNNH")]
        public void SignXmlNTDTFiltersByTagPath(string route)
        {
            // TagPath becomes the filter "//HSoKhaiThue", and the signature in CKyDTu must also
            // carry the sent signing time.
            XmlSignInfo_Tax_NTK answer = host.Post<XmlSignInfo_Tax_NTK>(route, new XmlSignInfo_Tax_NTK { CertSerial = HostFixture.Serial, XmlData = Encode(TaxReturn), SignDate = signDate, TagSign = "CKyDTu", TagPath = "HSoKhaiThue" });
            Assert.Equal(FileStatus.Signed, answer.Status);
            XmlElement signature = Signature(Load(answer.XmlData));
            Assert.Equal("CKyDTu", signature.ParentNode.Name);
            Assert.Equal(signDate, SigningTime(signature));
            AssertFiltered(signature, "HSoKhaiThue");
        }

        [Fact]
        public void SolnoRexSignXmlSignsBase64FileAndFolder()
        {
            // FileType 2 takes base64 in FileData and returns the signed XML in FileData.
            XmlSignInfo_Tax answer = host.Post<XmlSignInfo_Tax>("api/solnorex/SignXml", new XmlSignInfo_Tax { CertSerial = HostFixture.Serial, FileType = 2, FileData = Encode(TaxReturn) });
            Assert.Equal(FileStatus.Signed, answer.Status);
            XmlDocument doc = Load(answer.FileData);
            AssertVerifies(doc, Signature(doc));

            // Two fresh folders keep the source file apart from the path mode's output.
            string folder = HostFixture.TempFolder();
            string saveFolder = HostFixture.TempFolder();
            File.WriteAllText(Path.Combine(folder, "tokhai.xml"), TaxReturn);
            // FileType 1 reads FilePath and writes the signed file into FilePathSave, where Single
            // expects exactly one file.
            answer = host.Post<XmlSignInfo_Tax>("api/solnorex/SignXml", new XmlSignInfo_Tax { CertSerial = HostFixture.Serial, FileType = 1, FilePath = Path.Combine(folder, "tokhai.xml"), FilePathSave = saveFolder });
            Assert.Equal(FileStatus.Signed, answer.Status);
            doc = Load(Convert.ToBase64String(File.ReadAllBytes(Directory.GetFiles(saveFolder).Single())));
            AssertVerifies(doc, Signature(doc));

            // FileType 3 signs the folder's XML files, writes the output beside them as
            // *_signed.xml and echoes the folder in FilePathSave. Single holds because the
            // FileType 1 output went to saveFolder, leaving only tokhai.xml here.
            answer = host.Post<XmlSignInfo_Tax>("api/solnorex/SignXml", new XmlSignInfo_Tax { CertSerial = HostFixture.Serial, FileType = 3, FilePath = folder });
            Assert.Equal(FileStatus.Signed, answer.Status);
            Assert.Equal(folder, answer.FilePathSave);
            doc = Load(Convert.ToBase64String(File.ReadAllBytes(Directory.GetFiles(folder, "*_signed.xml").Single())));
            AssertVerifies(doc, Signature(doc));

            // A fresh, empty folder must give Error with the not-found text in ErrorDetail.
            answer = host.Post<XmlSignInfo_Tax>("api/solnorex/SignXml", new XmlSignInfo_Tax { CertSerial = HostFixture.Serial, FileType = 3, FilePath = HostFixture.TempFolder() });
            Assert.Equal(FileStatus.Error, answer.Status);
            Assert.Equal("Không tìm thấy file Xml trong thư mục", answer.ErrorDetail);

            // FileType 4 with no data must answer the unsupported-format text.
            answer = host.Post<XmlSignInfo_Tax>("api/solnorex/SignXml", new XmlSignInfo_Tax { CertSerial = HostFixture.Serial, FileType = 4 });
            Assert.Equal("Định dạng file không hỗ trợ.", answer.ErrorDetail);
        }

        [Fact]
        public void XmlErrorsAnswerTheControllersMessages()
        {
            // A day ahead, in the same format, must be refused, with no XmlData returned.
            string tomorrow = DateTime.Now.AddDays(1).ToString("dd-MM-yyyy HH:mm:ss");
            XmlSignInfo_Bill answer = host.Post<XmlSignInfo_Bill>("api/cyberbill/SignXml", new XmlSignInfo_Bill { CertSerial = HostFixture.Serial, XmlData = Encode(Invoice), SignDate = tomorrow });
            Assert.Equal(FileStatus.Error, answer.Status);
            Assert.Equal("Thời gian ký không được phép lớn hơn ngày hiện tại.", answer.Message);
            Assert.Null(answer.XmlData);

            // Expired and unknown serials get the same not-found message on TT32, so an expired
            // certificate is treated as absent.
            foreach (string serial in new[] { HostFixture.ExpiredSerial, "0BADBAD0" })
            {
                answer = host.Post<XmlSignInfo_Bill>("api/cyberbill/SignXmlTT32", new XmlSignInfo_Bill { CertSerial = serial, XmlData = Encode(Invoice), SignDate = signDate });
                Assert.Equal(FileStatus.Error, answer.Status);
                Assert.Equal("Không tìm thấy chứng thư số. Vui lòng kiểm tra lại", answer.Message);
            }
        }

        [Fact]
        public void RevokedCertificateIsRefusedForXml()
        {
            // A revoked serial is refused on TT78 with the text in Message, while the SolnoRex
            // route puts the same text in ErrorDetail.
            XmlSignInfo_Bill78 invoice = host.Post<XmlSignInfo_Bill78>("api/cyberbill/SignXmlTT78", new XmlSignInfo_Bill78 { CertSerial = HostFixture.RevokedSerial, XmlData = Encode(Invoice78), SignDate = signDate, TagSign = "DLHDon", TagSigner = "NBan" });
            Assert.Equal(FileStatus.Error, invoice.Status);
            Assert.Equal("Chứng thư số đã bị thu hồi", invoice.Message);

            XmlSignInfo_Tax tax = host.Post<XmlSignInfo_Tax>("api/solnorex/SignXml", new XmlSignInfo_Tax { CertSerial = HostFixture.RevokedSerial, FileType = 2, FileData = Encode(TaxReturn) });
            Assert.Equal(FileStatus.Error, tax.Status);
            Assert.Equal("Chứng thư số đã bị thu hồi", tax.ErrorDetail);
        }
    }
}
