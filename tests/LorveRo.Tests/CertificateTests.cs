/*
 * Runs end-to-end tests against the in-process host shared through the Host collection.
 * Certificate listing routes are read over HTTP. Routes that open the certificate selection dialog
 * are driven from the test thread: the test finds the open form and reaches its private controls
 * by reflection. Several tests overwrite the user's template or TSA configuration under
 * ApplicationData and restore the saved text in finally blocks, so a failing test still leaves the
 * files as they were. Dialog callbacks close the form when they fail, so no stale dialog stays
 * open for a later test's WaitFor to find.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using LorveRo.Host.Common;
using LorveRo.Host.Forms;
using LorveRo.Host.Helpers;
using Newtonsoft.Json;
using Xunit;

namespace LorveRo.Tests
{
    /// <summary>
    /// Sharing the Host collection gives every test class one HostFixture, so the service starts
    /// once and these tests do not run in parallel with the other classes in the collection.
    /// </summary>
    [Collection("Host")]
    public class CertificateTests
    {
        private readonly HostFixture host;

        public CertificateTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void VersionAnswersTheHostFileVersion()
        {
            // The expected value is read from the host assembly's file version resource, so the
            // test follows whatever version the build stamps.
            string expected = FileVersionInfo.GetVersionInfo(typeof(LorveRo.Host.Program).Assembly.Location).FileVersion;
            Assert.Equal(expected, host.Post<string>("api/info/Version", new { }));
        }

        [Fact]
        public void SolnoRexStoreListsTheSignerOfATaxCode()
        {
            // The list is filtered by the Mst query: the signer appears with a UID of MST: plus
            // that code, and an unknown code answers an empty list rather than an error.
            List<CertificateInfo> list = host.Get<List<CertificateInfo>>("api/solnorex/GetCertStore?Mst=0101234567");
            CertificateInfo signer = list.Single(c => c.Serial == HostFixture.Serial);
            Assert.Equal("MST:0101234567", signer.UID);
            Assert.Equal("ketoan@example.com", signer.Email);
            Assert.Empty(host.Get<List<CertificateInfo>>("api/solnorex/GetCertStore?Mst=9999999999"));
        }

        [Fact]
        public void CyberBookStoreListsEveryCertificateForAnEmptyMst()
        {
            // This route answers a JSON string that itself holds JSON, so it is deserialized
            // twice: once by Get<string> and again on the next line.
            string json = host.Get<string>("api/cyberbook/GetCertStore?mst=");
            List<CertificateInfoRA> list = JsonConvert.DeserializeObject<List<CertificateInfoRA>>(json);
            // An empty mst lists all three test certificates, including the expired and revoked
            // ones; sorting the serials makes the check independent of store order, and the
            // expected array is already in that order.
            Assert.Equal(new[] { HostFixture.Serial, HostFixture.ExpiredSerial, HostFixture.RevokedSerial }, list.Select(c => c.Serial).OrderBy(s => s));
        }

        [Fact]
        public void LorvoTorCertStringCarriesUidAndEmail()
        {
            // The same empty-Mst listing is used, and the signer's CN must equal SignerName.
            CertificateInfo signer = host.Get<List<CertificateInfo>>("api/lorvotor/GetCertString?Mst=").Single(c => c.Serial == HostFixture.Serial);
            Assert.Equal("MST:0101234567", signer.UID);
            Assert.Equal(HostFixture.SignerName, signer.CN);
        }

        /// <summary>
        /// Each route opens the selection dialog; the test picks the signer and approves, and every
        /// route must answer the same certificate fields.
        /// </summary>
        [Theory]
        [InlineData("api/cyberbill/GetCert?Mst=0101234567")]
        [InlineData("api/solnorex/GetCertAll")]
        [InlineData("api/lorvotor/GetCert?Mst=")]
        [InlineData("api/cybercrm/GetCert?Mst=0101234567")]
        public void SelectDialogReturnsTheApprovedCertificate(string route)
        {
            // WithDialog sends the POST on a pool thread and hands the open form to the callback;
            // the answer is read only after Approve has clicked the button.
            CertificateInfo picked = HostFixture.WithDialog(() => host.Post<CertificateInfo>(route, new { }),
                form => HostFixture.Approve(form, HostFixture.SignerName));
            Assert.Equal(HostFixture.Serial, picked.Serial);
            Assert.Equal("MST:0101234567", picked.UID);
            Assert.Equal("ketoan@example.com", picked.Email);
        }

        [Fact]
        public void CyberBookSelectDialogAnswersStatus100()
        {
            CertificateInfo2 picked = HostFixture.WithDialog(() => host.Post<CertificateInfo2>("api/cyberbook/GetCert?Mst=", new { }),
                form => HostFixture.Approve(form, HostFixture.SignerName));
            // This route wraps the choice in CertificateInfo2 with a Status code, which is
            // expected to be 100 after approval.
            Assert.Equal(100, picked.Status);
            Assert.Equal(HostFixture.Serial, picked.Serial);
        }

        [Fact]
        public void ExpiredCertificateKeepsApproveDisabled()
        {
            CertificateInfo picked = HostFixture.WithDialog(() => host.Post<CertificateInfo>("api/cyberbill/GetCertAll", new { }), form =>
            {
                // Choosing the expired certificate starts the background check, which must end
                // with approval still disabled.
                Button approve = HostFixture.Choose(form, "Tran Thi Het Han");
                Label status = HostFixture.Control<Label>(form, "labelStatusCertificates");
                // WaitFor needs a reference result, so the probe returns the label when the text
                // matches and null otherwise; the text is read through Invoke because the label
                // belongs to the dialog's thread.
                HostFixture.WaitFor(() => (string)form.Invoke(new Func<string>(() => status.Text)) == "Tình trạng: Chứng thư số đã hết hạn" ? status : null);
                Assert.False((bool)form.Invoke(new Func<bool>(() => approve.Enabled)));
                form.Invoke(new Action(() => form.Close()));
            });
            // Closing without approval answers an empty selection, seen as a null Serial.
            Assert.Null(picked.Serial);
        }

        [Theory]
        [InlineData("api/cyberbill/GetCertAll")]
        [InlineData("api/lorvero/SignPdf")]
        public void SelectionMadeDuringACheckIsCheckedItself(string route)
        {
            // A sample PDF and a small rectangle on page 1 make a complete SignPdf request; the
            // GetCertAll route is given the same body.
            PdfSignInfo_Sign request = new PdfSignInfo_Sign { FileData = PdfCheck.SamplePdf(), Page = 1, PX = 10, PY = 10, PW = 40, PH = 12 };
            HostFixture.WithDialog(() => host.Post<object>(route, request), form =>
            {
                try
                {
                    ComboBox combo = HostFixture.Control<ComboBox>(form, "comboBoxCertificates");
                    Button approve = HostFixture.Control<Button>(form, "btnAproove");
                    Label status = HostFixture.Control<Label>(form, "labelStatusCertificates");
                    // Both selections run in one Invoke, so the second change lands while the
                    // check started by the first may still be running; the later, expired choice
                    // must be checked as well, and the earlier result must not enable approval.
                    form.Invoke(new Action(() =>
                    {
                        combo.SelectedIndex = combo.Items.IndexOf(HostFixture.SignerName);
                        combo.SelectedIndex = combo.Items.IndexOf("Tran Thi Het Han");
                    }));
                    HostFixture.WaitFor(() => (string)form.Invoke(new Func<string>(() => status.Text)) == "Tình trạng: Chứng thư số đã hết hạn" ? status : null);
                    Assert.False((bool)form.Invoke(new Func<bool>(() => approve.Enabled)));
                }
                finally
                {
                    // Closing in finally ends the dialog whether or not the asserts pass, so the
                    // request can finish and no open form is left for later tests.
                    form.Invoke(new Action(() => form.Close()));
                }
            });
        }

        [Fact]
        public void RevokedCertificateKeepsSigningDisabled()
        {
            PdfSignInfo_Sign request = new PdfSignInfo_Sign { FileData = PdfCheck.SamplePdf(), Page = 1, PX = 10, PY = 10, PW = 40, PH = 12 };
            PdfSignInfo_Sign answer = HostFixture.WithDialog(() => host.Post<PdfSignInfo_Sign>("api/lorvero/SignPdf", request), form =>
            {
                try
                {
                    Button approve = HostFixture.Choose(form, "Le Van Thu Hoi");
                    Label status = HostFixture.Control<Label>(form, "labelStatusCertificates");
                    // The status label must reach the revoked text before the button state is
                    // read, since the check runs in the background.
                    HostFixture.WaitFor(() => (string)form.Invoke(new Func<string>(() => status.Text)) == "Tình trạng: Chứng thư số đã bị thu hồi" ? status : null);
                    Assert.False((bool)form.Invoke(new Func<bool>(() => approve.Enabled)));
                }
                finally
                {
                    form.Invoke(new Action(() => form.Close()));
                }
            });
            // With signing never approved, the answer carries no signed file data.
            Assert.Null(answer.FileDataSigned);
        }

        [Fact]
        public void TextSignatureFollowsTheTemplate()
        {
            PdfSignTemplate template = new PdfSignTemplate();
            // Every label and field is switched on, giving one line each for signer, email,
            // organisation (unit and organisation joined by a comma), position and time, joined by
            // Environment.NewLine.
            TemplatePDF full = new TemplatePDF { Name = "Mẫu 1", AppearanceMode = "0", OrgProfile = "0", SLabel = "1", SEmail = "1", SOrg = "1", SUnit = "1", STime = "1", Position = "Kế toán trưởng" };
            string expected = string.Join(Environment.NewLine, "Người ký: Nguyen Van An", "Email: ketoan@example.com", "Cơ quan: Phong Ke Toan,Cong Ty Thu Nghiem",
                "Chức vụ: Kế toán trưởng", "Thời gian ký: 01-02-2026 10:00:00");
            Assert.Equal(expected, template.GetTextSignature(full, HostFixture.Signer, "01-02-2026 10:00:00"));

            // With OrgProfile 1 and labels off, only the name and organisation remain, joined by a
            // comma on one line; the empty time string adds nothing.
            TemplatePDF organisation = new TemplatePDF { Name = "Mẫu 2", OrgProfile = "1", SLabel = "0", SOrg = "1", SUnit = "0", STime = "0" };
            Assert.Equal("Nguyen Van An,Cong Ty Thu Nghiem", template.GetTextSignature(organisation, HostFixture.Signer, ""));

            // A template with no attributes set is expected to give the labelled signer line
            // followed by the time line.
            Assert.Equal("Người ký: Nguyen Van An" + Environment.NewLine + "Thời gian ký: 01-02-2026 10:00:00",
                template.GetTextSignature(new TemplatePDF(), HostFixture.Signer, "01-02-2026 10:00:00"));
        }

        [Fact]
        public void TsaAddressIsUsedOnlyWhenSwitchedOn()
        {
            // GetTSAConfig reads this tsa.xml, so the test rewrites it and restores its text; the
            // file must already exist, because ReadAllText of a missing file throws before the
            // try.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LorveRo", "config", "TSA", "tsa.xml");
            string saved = File.ReadAllText(path);
            try
            {
                // Only the returned string is compared: with use 1 the url comes back as is, and
                // with use 0 an empty string comes back although the url is still present.
                File.WriteAllText(path, "<SignTSA><use>1</use><url>http://127.0.0.1:1/tsa</url></SignTSA>");
                Assert.Equal("http://127.0.0.1:1/tsa", new PdfSignTemplate().GetTSAConfig());
                File.WriteAllText(path, "<SignTSA><use>0</use><url>http://127.0.0.1:1/tsa</url></SignTSA>");
                Assert.Equal("", new PdfSignTemplate().GetTSAConfig());
            }
            finally
            {
                File.WriteAllText(path, saved);
            }
        }

        [Fact]
        public void ConfigKeepsTheDefaultWhenAnotherTemplateIsSavedOrDeleted()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LorveRo", "config", "Template", "profile.xml");
            string saved = File.ReadAllText(path);
            frm_Config config = null;
            try
            {
                // Three templates differ only in their name, and DefaultTemplate points at index
                // 1.
                string template = "<Template Name=\"{0}\" AppearanceMode=\"2\" OrgProfile=\"0\" SLabel=\"1\" SEmail=\"0\" SOrg=\"0\" SUnit=\"0\" STime=\"0\"><Position /><Base64Images /></Template>";
                File.WriteAllText(path, "<SignerProfile DefaultTemplate=\"1\">" + string.Concat(new[] { "Mẫu A", "Mẫu B", "Mẫu C" }.Select(name => string.Format(template, name))) + "</SignerProfile>");
                // The config form runs modally on its own pool thread. The test waits until its
                // template combo holds four entries: one more than the three templates written.
                Task.Run(() => new frm_Config().ShowDialog());
                config = HostFixture.WaitFor(() => Application.OpenForms.OfType<frm_Config>().FirstOrDefault(f => f.Visible && HostFixture.Control<ComboBox>(f, "cbxTemplate").Items.Count == 4));
                // press selects an index with Invoke, then clicks with BeginInvoke because the
                // click shows a modal message box that would block a synchronous Invoke; the
                // message form is found by type name and closed.
                Action<int, string> press = (index, button) =>
                {
                    config.Invoke(new Action(() => HostFixture.Control<ComboBox>(config, "cbxTemplate").SelectedIndex = index));
                    config.BeginInvoke(new Action(() => HostFixture.Control<Button>(config, button).PerformClick()));
                    Form message = HostFixture.WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"));
                    message.Invoke(new Action(() => message.Close()));
                };
                // Saving the template at combo index 3 must leave the stored default at 1.
                press(3, "btnSaveTemplate");
                Assert.Equal("1", XDocument.Load(path).Root.Attribute("DefaultTemplate").Value);
                // After deleting the entry at combo index 1, the stored default is expected to
                // read 0.
                press(1, "btnDeleteTemplate");
                Assert.Equal("0", XDocument.Load(path).Root.Attribute("DefaultTemplate").Value);
            }
            finally
            {
                // config stays null if the form never appeared, hence the null-conditional close
                // before profile.xml is restored.
                config?.Invoke(new Action(() => config.Close()));
                File.WriteAllText(path, saved);
            }
        }

        [Fact]
        public void CheckCompletionKeepsThePreviewWhenATemplateLacksAnAttribute()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LorveRo", "config", "Template", "profile.xml");
            string saved = File.ReadAllText(path);
            try
            {
                // The default points at 5 although only two templates exist, and the second
                // template lacks Name and every flag attribute; signing must still succeed with
                // this profile.
                File.WriteAllText(path, "<SignerProfile DefaultTemplate=\"5\"><Template Name=\"Mẫu 1\" AppearanceMode=\"2\" OrgProfile=\"0\" SLabel=\"1\" SEmail=\"0\" SOrg=\"0\" SUnit=\"0\" STime=\"0\"><Position /><Base64Images /></Template>"
                    + "<Template AppearanceMode=\"2\"><Position /><Base64Images /></Template></SignerProfile>");
                PdfSignInfo_Sign request = new PdfSignInfo_Sign { FileData = PdfCheck.SamplePdf(), Page = 1, PX = 10, PY = 10, PW = 40, PH = 12 };
                PdfSignInfo_Sign answer = HostFixture.WithDialog(() => host.Post<PdfSignInfo_Sign>("api/lorvero/SignPdf", request), form =>
                {
                    try
                    {
                        Button approve = HostFixture.Choose(form, HostFixture.SignerName);
                        // Approve is enabled only after the dialog's own check has finished, so
                        // the completion raised next comes after it.
                        HostFixture.WaitFor(() => (bool)form.Invoke(new Func<bool>(() => approve.Enabled)) ? approve : null);
                        // Mono posts the worker's completion to the first thread that made a control, so it is raised here.
                        MethodInfo completed = form.GetType().GetMethod("backgroundWorker1_RunWorkerCompleted", BindingFlags.NonPublic | BindingFlags.Instance);
                        // The completion arguments carry the form's selectedCert as the result,
                        // with no error and not cancelled.
                        RunWorkerCompletedEventArgs done = new RunWorkerCompletedEventArgs(((frm_PDFSigningOptions)form).selectedCert, null, false);
                        // The private handler is invoked on the form's thread with a null sender.
                        form.Invoke(new Action(() => completed.Invoke(form, new object[] { null, done })));
                        form.Invoke(new Action(() => approve.PerformClick()));
                    }
                    catch
                    {
                        form.Invoke(new Action(() => form.Close()));
                        throw;
                    }
                });
                // Status 100 and a verifiable SHA-256 signature by the signer show that the
                // malformed profile did not stop signing.
                Assert.Equal(100, answer.Status);
                PdfCheck.AssertSignedBy(answer.FileDataSigned, HostFixture.Signer);
            }
            finally
            {
                File.WriteAllText(path, saved);
            }
        }

        [Fact]
        public void TemplateSavedInConfigIsListedAndUsedBySigningDialog()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LorveRo", "config", "Template", "profile.xml");
            string saved = File.ReadAllText(path);
            try
            {
                // SignDate fixes the time that the signature appearance shows.
                PdfSignInfo_Sign request = new PdfSignInfo_Sign { FileData = PdfCheck.SamplePdf(), Page = 1, PX = 10, PY = 10, PW = 60, PH = 15, SignDate = "01-02-2026 10:00:00" };
                PdfSignInfo_Sign answer = HostFixture.WithDialog(() => host.Post<PdfSignInfo_Sign>("api/lorvero/SignPdf", request), form =>
                {
                    // The link handler is private, so it is found by reflection; BeginInvoke keeps
                    // the test thread from waiting on the handler, which opens the config form.
                    MethodInfo openConfig = form.GetType().GetMethod("linkMauChuKy_LinkClicked", BindingFlags.NonPublic | BindingFlags.Instance);
                    form.BeginInvoke(new Action(() => openConfig.Invoke(form, new object[] { null, null })));
                    frm_Config config = HostFixture.WaitFor(() => Application.OpenForms.OfType<frm_Config>().FirstOrDefault(f => f.Visible));
                    // The edits run on the config form's thread: the template at index 0 is
                    // renamed and marked as the default.
                    config.Invoke(new Action(() =>
                    {
                        HostFixture.Control<ComboBox>(config, "cbxTemplate").SelectedIndex = 0;
                        HostFixture.Control<TextBox>(config, "txtNameTemplate").Text = "Mẫu kế toán";
                        HostFixture.Control<CheckBox>(config, "checkDefaultTemplate").Checked = true;
                    }));
                    // The click goes through BeginInvoke for the same reason as in press above: it
                    // shows a modal message box, which is then found and closed.
                    config.BeginInvoke(new Action(() => HostFixture.Control<Button>(config, "btnSaveTemplate").PerformClick()));
                    Form message = HostFixture.WaitFor(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"));
                    message.Invoke(new Action(() => message.Close()));
                    config.Invoke(new Action(() => config.Close()));

                    // After the config form closes, the signing dialog must show the new name in
                    // its template combo; the test polls the combo text until it does.
                    ComboBox templates = HostFixture.Control<ComboBox>(form, "cbxTemplate");
                    HostFixture.WaitFor(() => (string)form.Invoke(new Func<string>(() => templates.Text)) == "Mẫu kế toán" ? templates : null);
                    HostFixture.Approve(form, HostFixture.SignerName);
                });
                Assert.Equal(100, answer.Status);
                PdfCheck.AssertSignedBy(answer.FileDataSigned, HostFixture.Signer);
                // Shows must find the signer's email drawn in a form XObject of the signed PDF.
                Assert.True(PdfCheck.Shows(answer.FileDataSigned, "ketoan@example.com"));
                // The new name must also have been written to profile.xml.
                Assert.Contains("Name=\"Mẫu kế toán\"", File.ReadAllText(path));
            }
            finally
            {
                File.WriteAllText(path, saved);
            }
        }
    }
}
