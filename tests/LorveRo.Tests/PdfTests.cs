/*
 * Runs the host's PDF signing and verifying routes end to end through the shared HostFixture. Each
 * test builds a request around PdfCheck.SamplePdf, posts it to one route, and opens the returned
 * base64 PDF with PdfCheck. PdfCheck then confirms who signed it, which field holds the signature,
 * what text the box shows and where the box sits. Request supplies the common page and rectangle,
 * and each test then sets its route-specific fields. The error test reuses an already changed
 * request in later steps, so the order of calls inside a test matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorveRo.Host.Common;
using Newtonsoft.Json;
using Xunit;

namespace LorveRo.Tests
{
    /// <summary>
    /// Joining the "Host" collection makes xUnit give every class in it the same HostFixture
    /// instance and run those classes one after another, so tests never post to the host in
    /// parallel.
    /// </summary>
    [Collection("Host")]
    public class PdfTests
    {
        private readonly HostFixture host;

        public PdfTests(HostFixture host)
        {
            this.host = host;
        }

        private PdfSignInfo_Sign Request(string serial)
        {
            // Builds a new object on each call, so a test can change fields without affecting
            // other tests: page 1 with PX, PY, PW, PH of 10, 10, 40, 12.
            return new PdfSignInfo_Sign { FileData = PdfCheck.SamplePdf(), CertSerial = serial, Page = 1, PX = 10, PY = 10, PW = 40, PH = 12 };
        }

        [Fact]
        public void LorveRoSignPdfSerialDrawsTextImageAndBorder()
        {
            PdfSignInfo_Sign request = Request(HostFixture.Serial);
            // Template 0 with a border, an image, a red text colour and font size 9 must still
            // leave the signer line readable in the PDF text.
            request.Base64Image = Base64File.Logox150;
            request.SignTemplate = 0;
            request.SignatureBorder = 1;
            request.SignatureTextColor = "#FF0000";
            request.FontSize = 9;
            PdfSignInfo_Sign answer = host.Post<PdfSignInfo_Sign>("api/lorvero/SignPdfSerial", request);
            // Status 100 is the only value these routes answer that counts as success here. The
            // message joins Description and ErrorDetail so a failure shows the route's reason.
            Assert.True(100 == answer.Status, answer.Description + answer.ErrorDetail);
            // No FieldName is sent, so the field that AssertSignedBy returns is expected to be
            // "Signature1".
            Assert.Equal("Signature1", PdfCheck.AssertSignedBy(answer.FileDataSigned, HostFixture.Signer));
            Assert.True(PdfCheck.Shows(answer.FileDataSigned, "Ký bởi : Nguyen Van An"));
        }

        [Fact]
        public void CyberBookPdfShowsTheGivenText()
        {
            PdfSignInfo_Sign request = Request(HostFixture.Serial);
            request.SignatureText = "Đã ký điện tử";
            // The field name sent here is the one AssertSignedBy must return, so the route keeps
            // the caller's field name.
            request.FieldName = "KyDienTu";
            PdfSignInfo_Sign answer = host.Post<PdfSignInfo_Sign>("api/cyberbook/Pdf", request);
            Assert.True(100 == answer.Status, answer.Description + answer.ErrorDetail);
            Assert.Equal("KyDienTu", PdfCheck.AssertSignedBy(answer.FileDataSigned, HostFixture.Signer));
            Assert.True(PdfCheck.Shows(answer.FileDataSigned, "Đã ký điện tử"));
        }

        [Fact]
        public void CyberBillSignPdfSignsBySerial()
        {
            PdfSignInfo_Bill request = new PdfSignInfo_Bill { FileData = PdfCheck.SamplePdf(), CertSerial = HostFixture.Serial, Page = 1, PX = 60, PY = 80, PW = 30, PH = 10 };
            PdfSignInfo_Bill answer = host.Post<PdfSignInfo_Bill>("api/cyberbill/SignPdf", request);
            // This route reports FileStatus values rather than the numeric 100 used by the LorveRo
            // and CyberBook routes.
            Assert.True(FileStatus.Signed == answer.Status, answer.ErrorDetail);
            PdfCheck.AssertSignedBy(answer.FileDataSigned, HostFixture.Signer);
            Assert.True(PdfCheck.Shows(answer.FileDataSigned, "Nguyen Van An"));
        }

        [Fact]
        public void LorvoTorSignPdfPlacesTheBoxWhereAsked()
        {
            // TypeSign 1 selects one placement mode. The rectangle is the same one Request uses.
            PdfSignInfo_BHXH request = new PdfSignInfo_BHXH { FileData = PdfCheck.SamplePdf(), CertSerial = HostFixture.Serial, Page = 1, PX = 10, PY = 10, PW = 40, PH = 12, TypeSign = 1 };
            PdfSignInfo_BHXH answer = host.Post<PdfSignInfo_BHXH>("api/lorvotor/SignPdf", request);
            Assert.True(FileStatus.Signed == answer.Status, answer.ErrorDetail);
            float[] box = PdfCheck.Position(answer.FileDataSigned, PdfCheck.AssertSignedBy(answer.FileDataSigned, HostFixture.Signer));
            // Zip pairs the expected values with Position's values in order, and each pair must
            // differ by less than 0.5. For example, 59.3 passes against 59.5 but 59.0 fails.
            Assert.All(new[] { 1f, 59.5f, 656.8f, 297.6f, 757.8f }.Zip(box, (expected, actual) => Math.Abs(expected - actual)), difference => Assert.True(difference < 0.5));

            // The same request is sent again with only TypeSign changed to 5, so any move of the
            // box comes from the mode alone.
            request.TypeSign = 5;
            answer = host.Post<PdfSignInfo_BHXH>("api/lorvotor/SignPdf", request);
            Assert.True(FileStatus.Signed == answer.Status, answer.ErrorDetail);
            box = PdfCheck.Position(answer.FileDataSigned, PdfCheck.AssertSignedBy(answer.FileDataSigned, HostFixture.Signer));
            // The precision overload rounds both sides to one decimal, so the mean of the second
            // and fourth values must round to 297.5. For example, 297.46 passes and 297.4 fails.
            Assert.Equal(297.5f, (box[1] + box[3]) / 2, 1);
            Assert.True(box[4] > 800);
        }

        [Fact]
        public void CyberCrmSignMultiPdfUsesTheSerialWithoutDialog()
        {
            // A serial plus an MST is enough for this route to sign with no dialog handler
            // installed.
            PdfSignInfo_CRM request = new PdfSignInfo_CRM { FileData = PdfCheck.SamplePdf(), CertSerial = HostFixture.Serial, MST = "0101234567", Page = 1, PX = 10, PY = 10, PW = 40, PH = 12 };
            PdfSignInfo_CRM answer = host.Post<PdfSignInfo_CRM>("api/cybercrm/SignMultiPdf", request);
            Assert.True(FileStatus.Signed == answer.Status, answer.ErrorDetail);
            PdfCheck.AssertSignedBy(answer.FileDataSigned, HostFixture.Signer);
            Assert.True(PdfCheck.Shows(answer.FileDataSigned, "Người ký: Nguyen Van An"));
        }

        [Theory]
        [InlineData("api/lorvero/SignPdf")]
        [InlineData("api/cybercrm/SignPdf")]
        public void SigningDialogSignsWithTheChosenCertificate(string route)
        {
            // No CertSerial is sent, so the certificate has to come from the dialog. SignDate is a
            // fixed string that must appear word for word in the box.
            PdfSignInfo_CRM request = new PdfSignInfo_CRM { FileData = PdfCheck.SamplePdf(), Page = 1, PX = 10, PY = 10, PW = 40, PH = 12, SignDate = "01-02-2026 10:00:00" };
            // WithDialog runs the post while the handler approves the form by picking SignerName.
            PdfSignInfo_CRM answer = HostFixture.WithDialog(() => host.Post<PdfSignInfo_CRM>(route, request), form => HostFixture.Approve(form, HostFixture.SignerName));
            // Only FileDataSigned is checked here, not Status, so both routes are judged by their
            // output alone.
            Assert.NotNull(answer.FileDataSigned);
            PdfCheck.AssertSignedBy(answer.FileDataSigned, HostFixture.Signer);
            Assert.True(PdfCheck.Shows(answer.FileDataSigned, "Thời gian ký: 01-02-2026 10:00:00"));
        }

        [Fact]
        public void VerifyPdfTellsIntactFromChangedAndNonPdf()
        {
            // The PDF is signed once with the default request, then checked three ways: as
            // returned, with one bit changed, and with data that is not a PDF.
            string signed = host.Post<PdfSignInfo_Sign>("api/lorvero/SignPdfSerial", Request(HostFixture.Serial)).FileDataSigned;
            // Single fails the test unless the route reports exactly one signature entry.
            VerifySignature intact = Verify(signed).Single();
            Assert.Equal(1, intact.Status);
            Assert.Equal("Chữ ký số hợp lệ.", intact.SignatureStatus);
            Assert.Equal("Chữ ký 1: Ký bởi Nguyen Van An", intact.SignatureName);

            byte[] changed = Convert.FromBase64String(signed);
            // Byte 10 is in the binary comment under the header, inside the signed range.
            changed[10] ^= 1;
            // The bit flip keeps the file loadable, but the status text must switch to the invalid
            // verdict.
            Assert.Equal("Chữ ký số không hợp lệ.", Verify(Convert.ToBase64String(changed)).Single().SignatureStatus);

            // Three bytes are not a PDF, yet the answer is still a one-entry list, with Status 2.
            Assert.Equal(2, Verify(Convert.ToBase64String(new byte[] { 1, 2, 3 })).Single().Status);
        }

        private List<VerifySignature> Verify(string fileData)
        {
            // The VerifyPdf reply is read as a string that holds JSON, which is then parsed again
            // into the list.
            return JsonConvert.DeserializeObject<List<VerifySignature>>(host.Post<string>("api/lorvero/VerifyPdf", new VerifySignature { FileData = fileData }));
        }

        [Fact]
        public void PdfErrorsAnswerTheControllersStatuses()
        {
            PdfSignInfo_Sign empty = Request(HostFixture.Serial);
            // This empty request object is used again at the end against a different route.
            empty.FileData = "";
            PdfSignInfo_Sign answer = host.Post<PdfSignInfo_Sign>("api/cyberbook/Pdf", empty);
            Assert.Equal(103, answer.Status);
            Assert.Equal("FileData is empty", answer.Description);

            // An unknown serial answers 102 with the not-found text in Description.
            answer = host.Post<PdfSignInfo_Sign>("api/cyberbook/Pdf", Request("0BADBAD0"));
            Assert.Equal(102, answer.Status);
            Assert.Equal("Không tìm thấy chứng thư số.", answer.Description);

            // An expired serial also answers 102 and returns no signed data.
            answer = host.Post<PdfSignInfo_Sign>("api/lorvero/SignPdfSerial", Request(HostFixture.ExpiredSerial));
            Assert.Equal(102, answer.Status);
            Assert.Null(answer.FileDataSigned);

            // The same empty data on the LorveRo serial route answers 107 with its text in
            // ErrorDetail, while the CyberBook route answered 103 in Description.
            answer = host.Post<PdfSignInfo_Sign>("api/lorvero/SignPdfSerial", empty);
            Assert.Equal(107, answer.Status);
            Assert.Equal("Không có dữ liệu ký.", answer.ErrorDetail);
        }
    }
}
