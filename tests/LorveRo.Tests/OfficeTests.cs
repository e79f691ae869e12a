/*
 * Tests the Office signing routes with a minimal Word package built in memory and checks each
 * signed result on its own terms. The document part must be unchanged, the XML signature part must
 * verify with the signer certificate, and every Manifest reference digest must be the SHA-256 of
 * the part it names. One route also takes file paths and folders, so those tests write packages to
 * fresh temp folders and find the signed copies on disk. The last test checks the messages and
 * codes the routes answer for an empty folder, an unknown serial and missing data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using LorveRo.Host.Common;
using Xunit;

namespace LorveRo.Tests
{
    [Collection("Host")]
    public class OfficeTests
    {
        private readonly HostFixture host;

        public OfficeTests(HostFixture host)
        {
            this.host = host;
        }

        /// <summary>
        /// These are the three parts a package needs to open as a Word document: the content types,
        /// the root relationship to the main part, and the main part with one line of text.
        /// </summary>
        private static readonly Dictionary<string, string> SampleParts = new Dictionary<string, string>
        {
            { "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>" },
            { "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>" },
            { "word/document.xml", "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>Tờ khai thuế</w:t></w:r></w:p></w:body></w:document>" }
        };

        public static byte[] SampleDocx()
        {
            MemoryStream output = new MemoryStream();
            // leaveOpen is true so the MemoryStream can still be read after the archive is
            // disposed, which is when the zip's central directory is written.
            using (ZipArchive zip = new ZipArchive(output, ZipArchiveMode.Create, true))
            {
                foreach (KeyValuePair<string, string> part in SampleParts)
                {
                    // Each entry stream is disposed before the next entry is created, since a
                    // ZipArchive in Create mode allows only one open entry stream at a time.
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(part.Key).Open()))
                    {
                        writer.Write(part.Value);
                    }
                }
            }
            return output.ToArray();
        }

        /// <summary>
        /// Checks that the package keeps its document part, that its signature part verifies with
        /// the signer's certificate and that every Manifest digest matches its part.
        /// </summary>
        public static void AssertSigned(byte[] package)
        {
            using (ZipArchive zip = new ZipArchive(new MemoryStream(package)))
            {
                // part reads a whole entry into memory; GetEntry gives null for a name that is not
                // in the package, so a missing part ends the test with an exception.
                Func<string, byte[]> part = name =>
                {
                    MemoryStream data = new MemoryStream();
                    zip.GetEntry(name).Open().CopyTo(data);
                    return data.ToArray();
                };
                Assert.Equal(SampleParts["word/document.xml"], Encoding.UTF8.GetString(part("word/document.xml")));
                // PreserveWhitespace keeps the XML exactly as signed; reformatting it on load
                // could make verification fail.
                XmlDocument signature = new XmlDocument { PreserveWhitespace = true };
                signature.Load(new MemoryStream(part("_xmlsignatures/sig1.xml")));
                SignedXml signedXml = new SignedXml(signature);
                signedXml.LoadXml(signature.DocumentElement);
                // With verifySignatureOnly true, the signature value is checked with the
                // certificate's key, and the certificate chain is not built or validated.
                Assert.True(signedXml.CheckSignature(HostFixture.Signer, true));
                XmlNamespaceManager ns = new XmlNamespaceManager(signature.NameTable);
                ns.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
                XmlNodeList references = signature.SelectNodes("//ds:Manifest/ds:Reference", ns);
                // The Manifest must reference the main document part, whose URI is the part path
                // followed by a ContentType query.
                Assert.Contains(references.Cast<XmlElement>(), r => r.GetAttribute("URI").StartsWith("/word/document.xml?ContentType="));
                foreach (XmlElement reference in references)
                {
                    // The part name is the URI without its leading slash and query:
                    // /word/document.xml?ContentType=... gives word/document.xml.
                    string name = reference.GetAttribute("URI").Substring(1).Split('?')[0];
                    // The hash is computed here over the raw part bytes, so every reference is
                    // expected to be a SHA-256 digest of its part with no transform changing the
                    // bytes.
                    Assert.Equal(reference.SelectSingleNode("ds:DigestValue", ns).InnerText, Convert.ToBase64String(SHA256.Create().ComputeHash(part(name))));
                }
            }
        }

        [Fact]
        public void CyberBookOfficeSignsBySerial()
        {
            // This route takes base64 data and a serial, needs no dialog, and reports success as
            // Status 100 with the package in FileDataSigned.
            OfficeSignInfo_Book answer = host.Post<OfficeSignInfo_Book>("api/cyberbook/Office", new OfficeSignInfo_Book { FileData = Convert.ToBase64String(SampleDocx()), CertSerial = HostFixture.Serial });
            Assert.Equal(100, answer.Status);
            AssertSigned(Convert.FromBase64String(answer.FileDataSigned));
        }

        [Fact]
        public void LorvoTorSignOfficeAnswersDataSigned()
        {
            // This route reports success through FileStatus.Signed and returns the package in
            // DataSigned.
            OfficeSignInfo_Sign answer = host.Post<OfficeSignInfo_Sign>("api/lorvotor/SignOffice", new OfficeSignInfo_Sign { FileData = Convert.ToBase64String(SampleDocx()), CertSerial = HostFixture.Serial });
            Assert.Equal(FileStatus.Signed, answer.Status);
            AssertSigned(Convert.FromBase64String(answer.DataSigned));
        }

        [Fact]
        public void SolnoRexSignOfficeSignsBase64FileAndFolder()
        {
            // FileType 2 sends the package as base64 and gets the signed package back in FileData.
            OfficeSignInfo_Tax answer = host.Post<OfficeSignInfo_Tax>("api/solnorex/SignOffice", new OfficeSignInfo_Tax { FileType = 2, FileData = Convert.ToBase64String(SampleDocx()), CertSerial = HostFixture.Serial });
            Assert.Equal(FileStatus.Signed, answer.Status);
            AssertSigned(Convert.FromBase64String(answer.FileData));

            string folder = HostFixture.TempFolder();
            string saveFolder = HostFixture.TempFolder();
            File.WriteAllBytes(Path.Combine(folder, "to-khai.docx"), SampleDocx());
            // FileType 1 signs a file by path into FilePathSave. The saved name must start with
            // the original name plus an underscore, FilePath is echoed unchanged, and the save
            // folder must hold exactly one file.
            answer = host.Post<OfficeSignInfo_Tax>("api/solnorex/SignOffice", new OfficeSignInfo_Tax { FileType = 1, FilePath = Path.Combine(folder, "to-khai.docx"), FilePathSave = saveFolder, CertSerial = HostFixture.Serial });
            Assert.Equal(FileStatus.Signed, answer.Status);
            // Backslashes become slashes before comparing, so a Windows-style path from the
            // service still matches the Path.Combine result.
            Assert.StartsWith(Path.Combine(saveFolder, "to-khai_"), answer.FilePathSave.Replace('\\', '/'));
            Assert.Equal(Path.Combine(folder, "to-khai.docx"), answer.FilePath);
            AssertSigned(File.ReadAllBytes(Directory.GetFiles(saveFolder).Single()));

            Directory.CreateDirectory(Path.Combine(folder, "thang12"));
            // The package under an .xlsx name in a subfolder shows that folder signing visits
            // subdirectories.
            File.WriteAllBytes(Path.Combine(folder, "thang12", "bang-ke.xlsx"), SampleDocx());
            answer = host.Post<OfficeSignInfo_Tax>("api/solnorex/SignOffice", new OfficeSignInfo_Tax { FileType = 3, FilePath = folder, CertSerial = HostFixture.Serial });
            Assert.Equal(FileStatus.Signed, answer.Status);
            // FileType 3 signs every package in the folder tree; two *_signed.* copies are
            // expected, one per package, somewhere under the folder.
            string[] signed = Directory.GetFiles(folder, "*_signed.*", SearchOption.AllDirectories);
            Assert.Equal(2, signed.Length);
            Assert.All(signed, file => AssertSigned(File.ReadAllBytes(file)));
        }

        [Fact]
        public void LorveRoSignOfficeSignsWithTheChosenCertificate()
        {
            // Without a serial this route opens the selection dialog, which the test answers with
            // the signer.
            OfficeSignInfo_Sign answer = HostFixture.WithDialog(() => host.Post<OfficeSignInfo_Sign>("api/lorvero/SignOffice", new OfficeSignInfo_Sign { FileData = Convert.ToBase64String(SampleDocx()) }),
                form => HostFixture.Approve(form, HostFixture.SignerName));
            Assert.Equal(FileStatus.Signed, answer.Status);
            AssertSigned(Convert.FromBase64String(answer.DataSigned));
        }

        [Fact]
        public void OfficeErrorsAnswerTheControllersMessages()
        {
            // An empty folder with FileType 3 gives the message about finding no Xml file, even
            // though Office files are being signed, and a status other than Signed.
            OfficeSignInfo_Tax answer = host.Post<OfficeSignInfo_Tax>("api/solnorex/SignOffice", new OfficeSignInfo_Tax { FileType = 3, FilePath = HostFixture.TempFolder(), CertSerial = HostFixture.Serial });
            Assert.Equal("Không tìm thấy file Xml trong thư mục", answer.ErrorDetail);
            Assert.NotEqual(FileStatus.Signed, answer.Status);

            // The relative path does not exist, yet the answer is the certificate-not-found
            // message, so the unknown serial is what the route reports here.
            answer = host.Post<OfficeSignInfo_Tax>("api/solnorex/SignOffice", new OfficeSignInfo_Tax { FileType = 1, FilePath = "to-khai.docx", CertSerial = "0BADBAD0" });
            Assert.Equal(FileStatus.Error, answer.Status);
            Assert.Equal("Không tìm thấy chứng thư số. Vui lòng kiểm tra lại", answer.ErrorDetail);

            // A request with no FileData gets the no-data message with FileStatus.Error.
            OfficeSignInfo_Sign missing = host.Post<OfficeSignInfo_Sign>("api/lorvotor/SignOffice", new OfficeSignInfo_Sign { CertSerial = HostFixture.Serial });
            Assert.Equal(FileStatus.Error, missing.Status);
            Assert.Equal("Không có dữ liệu ký", missing.ErrorDetail);

            // This route reports an unknown serial as Status 104, with its message in Description
            // rather than ErrorDetail.
            OfficeSignInfo_Book unknown = host.Post<OfficeSignInfo_Book>("api/cyberbook/Office", new OfficeSignInfo_Book { FileData = Convert.ToBase64String(SampleDocx()), CertSerial = "0BADBAD0" });
            Assert.Equal(104, unknown.Status);
            Assert.Equal("Không tìm thấy chứng thư số.", unknown.Description);
        }
    }
}
