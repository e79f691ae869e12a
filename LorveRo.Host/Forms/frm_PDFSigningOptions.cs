/*
 * Lets the user pick a signing certificate from the current user's personal certificate store and
 * a signature-appearance template, checks the certificate's revocation status off the UI thread,
 * and previews how the visible signature will look. On Load the form fills the certificate list
 * and then the template list. Picking a certificate sets selectedCert and starts a
 * BackgroundWorker whose DoWork runs checkCertificate, which updates the labels through Invoke.
 * When the worker finishes, it is restarted if the selection has moved on, and the preview is
 * redrawn from the template file. ShowLabel previews with real certificate fields and
 * ShowLabelTemp with placeholder text. The sign button fills Cert and the template handler fills
 * TemplatePDF.
 */
using LorveRo.Host.Common;
using LorveRo.Host.Helpers;
using LorveRoLib;
using LorveRoLib.Certificates;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml.Linq;

namespace LorveRo.Host.Forms
{
    public partial class frm_PDFSigningOptions : MetroFramework.Forms.MetroForm
    {
        /// <summary>
        /// The certificate the latest selection points at. The UI thread and the worker both read
        /// it. DoWork, checkCertificate and RunWorkerCompleted compare it by reference, not by
        /// content, to tell whether the user picked another entry while a check was running.
        /// Entries come from signingCerts, so the same index yields the same object until the list
        /// is reloaded.
        /// </summary>
        public X509Certificate2 selectedCert;
        /// <summary>
        /// The Win32 value -1 for hWndInsertAfter, which places the window above all windows that
        /// are not topmost.
        /// </summary>
        private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        /// <summary>
        /// Created in the constructor and reused for every check. The IsBusy test in the selection
        /// handler keeps it to one run at a time.
        /// </summary>
        BackgroundWorker backgroundWorker1;
        /// <summary>
        /// These flags are combined in Load so that SetWindowPos ignores the size and position
        /// arguments (all zero there) and only changes the z-order and shows the window.
        /// </summary>
        private const UInt32 SWP_NOSIZE = 0x0001;
        private const UInt32 SWP_NOMOVE = 0x0002;
        private const UInt32 SWP_SHOWWINDOW = 0x0040;
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Win32 SetWindowPos from user32, used only to raise the dialog above other applications'
        /// windows when it opens.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        /// <summary>
        /// Holds the certificates in the same order as comboBoxCertificates' items, because
        /// LoadCertificates adds one item per certificate while enumerating this collection. Every
        /// handler maps a selection to a certificate with
        /// signingCerts[comboBoxCertificates.SelectedIndex].
        /// </summary>
        X509Certificate2Collection signingCerts = new X509Certificate2Collection();
        /// <summary>
        /// Store search filters given to the constructor. Mst takes precedence: when both are set,
        /// only the subject-name search runs.
        /// </summary>
        public string Mst = string.Empty;
        public string SerialCert = string.Empty;
        /// <summary>
        /// Stores the filters and wires the worker events. WorkerReportsProgress must stay true,
        /// because DoWork calls ReportProgress, and BackgroundWorker throws
        /// InvalidOperationException when progress reporting is off.
        /// </summary>
        public frm_PDFSigningOptions(string Mst, string SerialCert)
        {
            this.InitializeComponent();
            this.Mst = Mst;
            this.SerialCert = SerialCert;
            backgroundWorker1 = new BackgroundWorker();
            backgroundWorker1.WorkerReportsProgress = true;
            backgroundWorker1.WorkerSupportsCancellation = true;
            backgroundWorker1.DoWork +=
               new DoWorkEventHandler(backgroundWorker1_DoWork);
            backgroundWorker1.ProgressChanged +=
               new ProgressChangedEventHandler(backgroundWorker1_ProgressChanged);
            backgroundWorker1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
            backgroundWorker1_RunWorkerCompleted);
        }

        /// <summary>
        /// Set only by btnAproove_Click, to the entry selected when the sign button is pressed.
        /// </summary>
        public X509Certificate2 Cert { get; set; }
        /// <summary>
        /// Set only by cbxTemplate_SelectedIndexChanged, and only after the chosen template was
        /// read successfully.
        /// </summary>
        public TemplatePDF TemplatePDF { get; set; }

        /// <summary>
        /// Opens the CurrentUser "My" store with OpenExistingOnly, so a missing store makes Open
        /// throw instead of creating one. Any exception is logged and turns into a null return. The
        /// finally block closes the store on both paths. The Find calls pass validOnly false, so
        /// expired or untrusted certificates are listed too and are judged later by
        /// checkCertificate.
        /// </summary>
        private X509Certificate2Collection GetCertificatesFromStore(bool validonly)
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.OpenExistingOnly);
                X509Certificate2Collection certificates;
                if (!string.IsNullOrEmpty(Mst))
                {
                    // FindBySubjectName matches when the value appears anywhere in the subject
                    // name, so an Mst that appears in several subjects returns all of them.
                    certificates = store.Certificates.Find(X509FindType.FindBySubjectName, Mst, false);
                }
                else
                    if (!string.IsNullOrEmpty(SerialCert))
                {
                    certificates = store.Certificates.Find(X509FindType.FindBySerialNumber, SerialCert.ToUpper(), false);
                }
                else
                {
                    certificates = store.Certificates.Find(X509FindType.FindByIssuerName, "", false);
                }
                return certificates;
            }
            catch (Exception ex)
            {
                _logger.Error("Get Certificates From Store " + ex);
                return null;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Rebuilds both the combo box and signingCerts from the store. The display text is each
        /// certificate's simple name, so two certificates with the same name show as identical
        /// items and only their index tells them apart. The status labels are hidden because no
        /// check has run for the new list.
        /// </summary>
        private void LoadCertificates(bool validonly)
        {
            comboBoxCertificates.Items.Clear();
            signingCerts = GetCertificatesFromStore(validonly);

            var certEnum = signingCerts.GetEnumerator();
            while (certEnum.MoveNext())
            {
                X509Certificate2 cert = certEnum.Current;
                comboBoxCertificates.Items.Add(cert.GetNameInfo(X509NameType.SimpleName, false));
            }
            lblInfoSignature.Visible = false;
            labelStatusCertificates.Visible = false;
            this.lblMethod.Visible = false;
        }

        /// <summary>
        /// LoadCertificates must run before LoadTemplate, since LoadTemplate reads
        /// comboBoxCertificates.SelectedIndex and signingCerts to decide between the real and the
        /// placeholder preview. At open nothing is selected yet, so the placeholder preview is
        /// used.
        /// </summary>
        private void frm_PDFSigningOptions_Load(object sender, EventArgs e)
        {
            // TopMost and SetWindowPos with HWND_TOPMOST bring the dialog in front of other
            // applications. Setting TopMost back to false at the end lets other windows cover it
            // afterwards.
            this.TopLevel = true;
            this.TopMost = true;
            SetWindowPos(this.Handle, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_SHOWWINDOW);
            LoadCertificates(true);
            LoadTemplate();
            // Signing stays off until a background check finds the selected certificate valid.
            btnAproove.Enabled = false;
            picLoading.Visible = false;
            this.Focus();
            this.BringToFront();
            this.TopMost = false;
        }

        /// <summary>
        /// Fills the certificate summary (subject simple name, issuer simple name via the forIssuer
        /// argument true, and NotBefore to NotAfter as dd/MM/yyyy), clears the old status and
        /// starts the revocation check. The status color defaults to red here, and checkCertificate
        /// switches it only for a valid result.
        /// </summary>
        private void comboBoxCertificates_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                labelStatusCertificates.Text = "";
                this.lblMethod.Text = "";
                X509Certificate2 x509 = signingCerts[comboBoxCertificates.SelectedIndex];
                lblInfoSignature.Text = "Chủ sở hữu: " + signingCerts[comboBoxCertificates.SelectedIndex].GetNameInfo(X509NameType.SimpleName, false) +
                        Environment.NewLine + Environment.NewLine + "Đơn vị cấp phát: " + signingCerts[comboBoxCertificates.SelectedIndex].GetNameInfo(X509NameType.SimpleName, true) +
                        Environment.NewLine + Environment.NewLine + "Thời gian hiệu lực: " + signingCerts[comboBoxCertificates.SelectedIndex].NotBefore.ToString("dd/MM/yyyy") + " đến " + signingCerts[comboBoxCertificates.SelectedIndex].NotAfter.ToString("dd/MM/yyyy");
                lblInfoSignature.Visible = true;

                labelStatusCertificates.ForeColor = Color.Red;


                // Assigned before the worker starts, because DoWork and RunWorkerCompleted read
                // this field rather than taking it as an argument. Signing stays off until this
                // certificate has been checked.
                selectedCert = signingCerts[comboBoxCertificates.SelectedIndex];
                btnAproove.Enabled = false;
                // The spinner stays visible until ProgressChanged hides it at the end of DoWork.
                picLoading.Visible = true;
                // A check that is still running checks selectedCert again before it ends, so its
                // completion handler shows the preview for the current selectedCert.
                if (!backgroundWorker1.IsBusy)
                {
                    // No argument is passed. DoWork reads selectedCert itself.
                    backgroundWorker1.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                MessageBox.Show("Có lỗi xảy ra khi kiểm tra chứng thư số.", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Opens the Windows certificate viewer on a new X509Certificate2 built from the selected
        /// entry. With no selection the user gets a warning instead.
        /// </summary>
        private void linkViewCert_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                if (comboBoxCertificates.SelectedIndex >= 0)
                {
                    X509Certificate2UI.DisplayCertificate(new X509Certificate2(signingCerts[comboBoxCertificates.SelectedIndex]));
                }
                else
                {
                    MessageBox.Show("Chưa chọn chứng thư số.", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                MessageBox.Show("Có lỗi xảy ra khi xem chứng thư số.", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Reloads the list from the store. The sign button is turned off because the reload clears
        /// the selection that was checked.
        /// </summary>
        private void picRefresh_Click(object sender, EventArgs e)
        {
            LoadCertificates(false);
            btnAproove.Enabled = false;
        }

        /// <summary>
        /// Runs on the worker thread, so every label and button change goes through
        /// labelStatusCertificates.Invoke, which runs the lambda on the UI thread and waits for it.
        /// A certificate outside its NotBefore to NotAfter window is rejected without any network
        /// check. Otherwise OCSP is tried first, then CRL, then LocalTime. Each later method runs
        /// only while the result is neither VALID nor REVOKED. Example: OCSP returns INVALID and
        /// CRL returns REVOKED, so the chain stops, the revoked text is shown and lblMethod reads
        /// "CRL : " plus CRL's error text. A status none of the branches below handles leaves the
        /// labels as they were.
        /// </summary>
        private void checkCertificate(X509Certificate2 x509)
        {
            try
            {
                // NotAfter and NotBefore are in local time, so they are compared with DateTime.Now
                // rather than UtcNow.
                if (DateTime.Now > x509.NotAfter)
                {
                    labelStatusCertificates.Invoke(new Action(() => { labelStatusCertificates.Text = "Tình trạng: Chứng thư số đã hết hạn"; btnAproove.Enabled = false; }));
                }
                else if (DateTime.Now < x509.NotBefore)
                {
                    labelStatusCertificates.Invoke(new Action(() => { labelStatusCertificates.Text = "Tình trạng: Chứng thư số đã hết hạn"; btnAproove.Enabled = false; }));
                }
                else
                {
                    // These defaults (green, plain validity message) hold when OCSP or CRL gave
                    // the answer.
                    Color colorValid;
                    string messValid = "Tình trạng: Chứng thư số có hiệu lực ";
                    string methodCheck = "";
                    string errorstring = "";
                    colorValid = Color.Green;
                    // errorstring is passed by ref and overwritten by each later attempt, so
                    // methodCheck always describes the last method tried.
                    CertificateStatus result_CheckOCSP = LorveRoLib.Certificates.DigitalCertificate.VerifyDigitalCertificate(x509, VerificationType.OCSP, ref errorstring);
                    methodCheck = "OCSP : " + errorstring;
                    // REVOKED is a definite answer as much as VALID, so a revoked result from OCSP
                    // is never retried with CRL.
                    if (result_CheckOCSP != CertificateStatus.VALID && result_CheckOCSP != CertificateStatus.REVOKED)
                    {
                        result_CheckOCSP = LorveRoLib.Certificates.DigitalCertificate.VerifyDigitalCertificate(x509, VerificationType.CRL, ref errorstring);
                        methodCheck = "CRL : " + errorstring;
                    }
                    if (result_CheckOCSP != CertificateStatus.VALID && result_CheckOCSP != CertificateStatus.REVOKED)
                    {
                        // When this fallback returns VALID, revocation was never confirmed. That
                        // is why the message and the orange color change here. A certificate that
                        // OCSP or CRL reports revoked never reaches it.
                        result_CheckOCSP = LorveRoLib.Certificates.DigitalCertificate.VerifyDigitalCertificate(x509, VerificationType.LocalTime, ref errorstring);
                        messValid = "Tình trạng: Chứng thư số có thời gian hợp lệ. Không kiểm tra được tình trạng thu hồi CTS thông qua OCSP và CRL";
                        colorValid = Color.Orange;
                        methodCheck = "LocalTime : " + errorstring;
                    }
                    if (result_CheckOCSP == CertificateStatus.VALID)
                    {
                        // The comparison runs inside Invoke on the UI thread. If the user picked
                        // another certificate while this one was being checked, the button stays
                        // off, and DoWork loops to check the new one.
                        labelStatusCertificates.Invoke(new Action(() => { labelStatusCertificates.Text = messValid; labelStatusCertificates.ForeColor = colorValid; btnAproove.Enabled = x509 == selectedCert; this.lblMethod.Text = methodCheck; }));
                    }
                    else if (result_CheckOCSP == CertificateStatus.EXPIRED)
                    {
                        labelStatusCertificates.Invoke(new Action(() => { labelStatusCertificates.Text = "Tình trạng: Chứng thư số đã hết hạn"; btnAproove.Enabled = false; this.lblMethod.Text = methodCheck; }));
                    }
                    else if (result_CheckOCSP == CertificateStatus.REVOKED)
                    {
                        labelStatusCertificates.Invoke(new Action(() => { labelStatusCertificates.Text = "Tình trạng: Chứng thư số đã bị thu hồi"; btnAproove.Enabled = false; this.lblMethod.Text = methodCheck; }));
                    }
                    else if (result_CheckOCSP == CertificateStatus.INVALID)
                    {
                        labelStatusCertificates.Invoke(new Action(() => { labelStatusCertificates.Text = "Tình trạng: Không kiểm tra được tình trạng thu hồi chứng thư số."; this.lblMethod.Text = methodCheck; btnAproove.Enabled = false; }));
                    }
                    else if (result_CheckOCSP == CertificateStatus.Unknowned)
                    {
                        labelStatusCertificates.Invoke(new Action(() => { labelStatusCertificates.Text = "Tình trạng: Không tìm thấy thông tin kiểm tra trạng thái thu hồi chứng thư số. "; this.lblMethod.Text = methodCheck; btnAproove.Enabled = false; }));
                    }
                }
            }
            catch
            {
                // Rethrown unchanged. On the worker thread this ends DoWork, and BackgroundWorker
                // hands the exception to RunWorkerCompleted as e.Error.
                throw;
            }
        }

        /// <summary>
        /// Checks again while the selection changed during a check. ReportProgress(100) marks the
        /// end of the check, and ProgressChanged hides the spinner.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender,
           DoWorkEventArgs e)
        {
            // Example: the user selects A and the check of A starts. Meanwhile the user selects B,
            // and the selection handler does not start a second run because the worker is busy.
            // After A's check, selectedCert is B, not A, so the loop checks B. When B finishes and
            // the selection is unchanged, the loop exits.
            X509Certificate2 checkedCert;
            do
            {
                checkedCert = selectedCert;
                checkCertificate(checkedCert);
            } while (checkedCert != selectedCert);
            // Carries the last certificate checked, so RunWorkerCompleted can compare it with
            // selectedCert.
            e.Result = checkedCert;
            backgroundWorker1.ReportProgress(100);
        }
        /// <summary>
        /// Raised on the UI thread, so picLoading can be changed directly.
        /// </summary>
        private void backgroundWorker1_ProgressChanged(object sender,
           ProgressChangedEventArgs e)
        {
            if (!backgroundWorker1.CancellationPending)
            {
                
                picLoading.Visible = false;
            }
            
        }

        /// <summary>
        /// Raised on the UI thread after DoWork returns or throws. The worker no longer counts as
        /// busy inside this handler, which is why RunWorkerAsync can be called again here.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender,
           RunWorkerCompletedEventArgs e)
        {
            
            //check and show
            labelStatusCertificates.Visible = true;
            this.lblMethod.Visible = true;
            // e.Error is tested first because reading e.Result when Error is set throws. The
            // else-if keeps the Result comparison out of that case.
            if (e.Error != null)
            {
                _logger.Error(e.Error);
                picLoading.Visible = false;
                labelStatusCertificates.Text = "Tình trạng: Không kiểm tra được tình trạng thu hồi chứng thư số.";
                btnAproove.Enabled = false;
            }
            else if (e.Result != selectedCert)
            {
                // A selection made after the last check ended is checked now.
                picLoading.Visible = true;
                // Starts a fresh check, whose DoWork reads the current selectedCert.
                backgroundWorker1.RunWorkerAsync();
            }
            // If the template file cannot be read, LoadContentTemplate returns null, and the
            // preview keeps its previous text.
            TemplatePDF tempcheck = LoadContentTemplate(this.cbxTemplate.Text);
            // The preview is drawn for selectedCert, the latest selection, with the template name
            // currently shown in cbxTemplate.
            if (tempcheck != null)
            {
                ShowLabel(tempcheck, selectedCert);
            }
        }
        /// <summary>
        /// Reads the whole template file on every call and scans every Template element without
        /// stopping. If several share the name, the last one wins. With no match, the TemplatePDF
        /// built before the loop is returned with Name null, and ShowLabel and ShowLabelTemp treat
        /// that as having no template. A missing attribute or element makes .Value throw; the catch
        /// logs it and returns null.
        /// </summary>
        private TemplatePDF LoadContentTemplate(string nameTemplate)
        {
            try
            {
                string appdataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // The file lives under the roaming application-data folder, at the relative path
                // held in ConfigFile.fTemplate.
                string fileconfigTemplate = System.IO.Path.Combine(appdataPath, ConfigFile.fTemplate);
                XDocument document = XDocument.Load(fileconfigTemplate);
                IEnumerable<XElement> elements = document.Descendants("Template");
                TemplatePDF temppdf = new TemplatePDF();
                foreach (XElement element in elements)
                {
                    string name = element.Attribute("Name").Value;
                    if (name == nameTemplate)
                    {
                        // Position and Base64Images are child elements and the rest are
                        // attributes. Flag fields hold the strings "0" or "1", and AppearanceMode
                        // holds "0", "1" or "2".
                        temppdf = new TemplatePDF
                        {
                            Name = name,
                            AppearanceMode = element.Attribute("AppearanceMode").Value,
                            OrgProfile = element.Attribute("OrgProfile").Value,
                            SLabel = element.Attribute("SLabel").Value,
                            SEmail = element.Attribute("SEmail").Value,
                            SOrg = element.Attribute("SOrg").Value,
                            SUnit = element.Attribute("SUnit").Value,
                            Position = element.Element("Position").Value,
                            STime = element.Attribute("STime").Value,
                            Base64Images = element.Element("Base64Images").Value
                        };
                    }
                }
                return temppdf;
            }
            catch (Exception ex)
            {
                _logger.Error("Load Content Template " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Builds the signature preview text in lblThongTin from the certificate's fields,
        /// following the template's "1"/"0" flags. OrgProfile "1" starts from the organization
        /// label and appends the OU and O values with commas. SLabel "1" appends fields as labeled
        /// lines, and SLabel "0" appends them bare. valueSThongTin counts the optional lines. With
        /// none, the text is set in size 11 at y 52; otherwise size 8 at y 14. Example: SLabel "1",
        /// SEmail "1", STime "1", other flags "0", AppearanceMode "0" gives name, email and time
        /// lines, a count of 2, size 8 at (184,14), and a logo 162 wide. AppearanceMode is applied
        /// last and can move the label again.
        /// </summary>
        private void ShowLabel(TemplatePDF temp, X509Certificate2 x509)
        {
            int valueSThongTin = 0;
            bool orgProfile = false;
            lblThongTin.Text = LabelSignTemplate.lblNhan_NguoiKy_Sign + x509.GetNameInfo(X509NameType.SimpleName, false);

            // Supplies the OU, O and email lookups used below. The OU and O values are read from
            // the certificate's Subject string.
            nInfoCertificate info = new nInfoCertificate();
            if (temp.Name != null)
            {
                if (temp.OrgProfile == "1")
                {
                    lblThongTin.Text = LabelSignTemplate.lblTCNhan_Sign + x509.GetNameInfo(X509NameType.SimpleName, false);
                    if (temp.SLabel == "0")
                    {
                        lblThongTin.Text = x509.GetNameInfo(X509NameType.SimpleName, false);
                    }
                    if (temp.SUnit == "1")
                    {
                        string unit = info.getOUCertificate(x509.Subject);
                        if (!string.IsNullOrEmpty(unit))
                        {
                            lblThongTin.Text = lblThongTin.Text + "," + unit;
                        }
                        valueSThongTin++;
                    }
                    if (temp.SOrg == "1")
                    {
                        string organization = info.getOCertificate(x509.Subject);
                        if (!string.IsNullOrEmpty(organization))
                        {
                            lblThongTin.Text = lblThongTin.Text + "," + organization;
                        }
                    }
                    orgProfile = true;
                }
                if (temp.SLabel == "1")
                {
                    if (temp.SEmail == "1")
                    {
                        string email = info.getEmailCertificate(x509);
                        if (!string.IsNullOrEmpty(email))
                        {
                            lblThongTin.Text = lblThongTin.Text + Environment.NewLine + LabelSignTemplate.lblNhan_Email_Sign + email;
                        }
                        valueSThongTin++;
                    }
                    if (temp.SUnit == "1" && !orgProfile)
                    {
                        string unit = info.getOUCertificate(x509.Subject);
                        if (!string.IsNullOrEmpty(unit))
                        {
                            lblThongTin.Text = lblThongTin.Text + Environment.NewLine + LabelSignTemplate.lblNhan_CoQuan_Sign + unit;
                        }
                        valueSThongTin++;
                    }
                    if (temp.SOrg == "1" && !orgProfile)
                    {
                        string organization = info.getOCertificate(x509.Subject);
                        // The organization is added only when SUnit is also "1", but the counter
                        // grows either way.
                        if (!string.IsNullOrEmpty(organization) && temp.SUnit == "1")
                        {
                            lblThongTin.Text = lblThongTin.Text + "," + organization;
                        }
                        valueSThongTin++;
                    }
                    if (!string.IsNullOrEmpty(temp.Position))
                    {
                        // Writes a static member of LabelSignTemplate, so the position text stays
                        // changed for any other code that reads it after this preview.
                        LabelSignTemplate.lblNhan_ChucVu = "Chức vụ: " + temp.Position;
                        lblThongTin.Text = lblThongTin.Text + Environment.NewLine + LabelSignTemplate.lblNhan_ChucVu;
                        valueSThongTin++;
                    }
                    if (temp.STime == "1")
                    {
                        lblThongTin.Text = lblThongTin.Text + Environment.NewLine + LabelSignTemplate.lblNhan_ThoiGianKy + DateTime.Now.ToString();
                        valueSThongTin++;
                    }
                    // In this labeled branch, text-only mode "2" skips the font and position
                    // change, and the label keeps whatever size it had from an earlier preview.
                    if (temp.AppearanceMode != "2")
                    {
                        if (valueSThongTin == 0)
                        {
                            lblThongTin.Location = new Point(184, 52);
                            lblThongTin.Font = new Font(this.Font.FontFamily, 11);
                        }
                        else
                        {
                            lblThongTin.Location = new Point(184, 14);
                            lblThongTin.Font = new Font(this.Font.FontFamily, 8);
                        }
                    }
                }
                if (temp.SLabel == "0")
                {
                    if (!orgProfile)
                    {
                        lblThongTin.Text = x509.GetNameInfo(X509NameType.SimpleName, false);
                    }

                    if (temp.SEmail == "1")
                    {
                        string email = info.getEmailCertificate(x509);
                        if (!string.IsNullOrEmpty(email))
                        {
                            lblThongTin.Text = lblThongTin.Text + Environment.NewLine + email;
                        }
                        valueSThongTin++;
                    }
                    if (temp.SUnit == "1")
                    {
                        string unit = info.getOUCertificate(x509.Subject);
                        if (!string.IsNullOrEmpty(unit))
                        {
                            lblThongTin.Text = lblThongTin.Text + Environment.NewLine + unit;
                        }
                        valueSThongTin++;
                    }
                    if (temp.SOrg == "1")
                    {
                        string organization = info.getOCertificate(x509.Subject);
                        if (!string.IsNullOrEmpty(organization) && temp.SUnit == "1")
                        {
                            lblThongTin.Text = lblThongTin.Text + "," + organization;
                        }
                        valueSThongTin++;
                    }
                    if (!string.IsNullOrEmpty(temp.Position))
                    {
                        LabelSignTemplate.lblNhan_ChucVu = temp.Position;
                        lblThongTin.Text = lblThongTin.Text + Environment.NewLine + temp.Position;
                        valueSThongTin++;
                    }
                    if (temp.STime == "1")
                    {
                        lblThongTin.Text = lblThongTin.Text + Environment.NewLine + LabelSignTemplate.lbl_ThoiGianKy + DateTime.Now.ToString();
                        valueSThongTin++;
                    }
                    if (valueSThongTin == 0)
                    {
                        lblThongTin.Location = new Point(184, 52);
                        lblThongTin.Font = new Font(this.Font.FontFamily, 11);
                    }
                    else
                    {
                        lblThongTin.Location = new Point(184, 14);
                        lblThongTin.Font = new Font(this.Font.FontFamily, 8);
                    }
                }

                // Mode "0" shows the text beside a logo 162 wide. Mode "1" shows only the logo
                // across the full 398-pixel panel width. Mode "2" shows only the text, moved to
                // the left edge.
                if (temp.AppearanceMode == "0")
                {
                    if (!lblThongTin.Visible)
                    {
                        lblThongTin.Visible = true;
                    }
                    lblThongTin.Location = new Point(184, 14);
                    if (!picLogoTemplate.Visible)
                    {
                        picLogoTemplate.Visible = true;
                    }
                    picLogoTemplate.Width = 162;
                }
                if (temp.AppearanceMode == "1")
                {
                    if (!picLogoTemplate.Visible)
                    {
                        picLogoTemplate.Visible = true;
                    }
                    picLogoTemplate.Width = 398;
                    lblThongTin.Visible = false;
                }
                if (temp.AppearanceMode == "2")
                {
                    picLogoTemplate.Visible = false;
                    if (!lblThongTin.Visible)
                    {
                        lblThongTin.Visible = true;
                    }
                    lblThongTin.Location = new Point(15, 14);
                }
                // A malformed string makes Convert.FromBase64String throw FormatException, which
                // this method does not catch. The caller's handling decides what the user sees.
                if (!string.IsNullOrEmpty(temp.Base64Images))
                {
                    byte[] bitmapData = Convert.FromBase64String(temp.Base64Images);

                    using (System.IO.MemoryStream streamBitmap = new System.IO.MemoryStream(bitmapData))
                    {
                        // GDI+ needs the source stream for the whole life of an image, so the
                        // preview gets a copy that does not depend on the disposed stream.
                        picLogoTemplate.Image = new Bitmap(Image.FromStream(streamBitmap));
                    }
                }
            }
            else
            {
                // Reached when LoadContentTemplate found no template with the requested name. The
                // preview is the signer line plus the current time.
                lblThongTin.Text = lblThongTin.Text + Environment.NewLine + LabelSignTemplate.lblNhan_ThoiGianKy + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss tt");
            }
        }

        /// <summary>
        /// Applies the same layout rules as ShowLabel, but with placeholder texts from
        /// LabelSignTemplate in place of certificate fields. It is used while no certificate is
        /// selected. Unlike ShowLabel's labeled branch, this one adds no separate unit line when
        /// SUnit is "1". Like ShowLabel, it writes LabelSignTemplate.lblNhan_ChucVu when a position
        /// is set.
        /// </summary>
        private void ShowLabelTemp(TemplatePDF temp)
        {
            int valueSThongTin = 0;
            bool orgProfile = false;
            lblThongTin.Text = LabelSignTemplate.lblNhan_NguoiKy;
            if (temp.Name != null)
            {
                if (temp.OrgProfile == "1")
                {
                    lblThongTin.Text = LabelSignTemplate.lblTCNhan;
                    if (temp.SLabel == "0")
                    {
                        lblThongTin.Text = LabelSignTemplate.lblTC;
                    }
                    if (temp.SUnit == "1")
                    {
                        string unit = LabelSignTemplate.lblTCNhan_DonVi;
                        if (!string.IsNullOrEmpty(unit))
                        {
                            lblThongTin.Text = lblThongTin.Text + "," + unit;
                        }
                        valueSThongTin++;
                    }
                    if (temp.SOrg == "1")
                    {
                        string organization = LabelSignTemplate.lblTCNhan_CoQuan;
                        if (!string.IsNullOrEmpty(organization))
                        {
                            lblThongTin.Text = lblThongTin.Text + "," + organization;
                        }
                    }
                    orgProfile = true;
                }
                if (temp.SLabel == "1")
                {
                    if (temp.SEmail == "1")
                    {
                        string email = LabelSignTemplate.lblNhan_Email;
                        if (!string.IsNullOrEmpty(email))
                        {
                            lblThongTin.Text = lblThongTin.Text + Environment.NewLine + email;
                        }
                        valueSThongTin++;
                    }
                    if (temp.SOrg == "1" && !orgProfile)
                    {
                        string organization = LabelSignTemplate.lblNhan_CoQuan;
                        if (!string.IsNullOrEmpty(organization) && temp.SUnit == "1")
                        {
                            lblThongTin.Text = lblThongTin.Text + Environment.NewLine + organization;
                        }
                        valueSThongTin++;
                    }
                    if (!string.IsNullOrEmpty(temp.Position))
                    {
                        LabelSignTemplate.lblNhan_ChucVu = "Chức vụ: " + temp.Position;
                        lblThongTin.Text = lblThongTin.Text + Environment.NewLine + LabelSignTemplate.lblNhan_ChucVu;
                        valueSThongTin++;
                    }
                    if (temp.STime == "1")
                    {
                        lblThongTin.Text = lblThongTin.Text + Environment.NewLine + LabelSignTemplate.lblNhan_ThoiGianKy + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss tt");
                        valueSThongTin++;
                    }
                    if (temp.AppearanceMode != "2")
                    {
                        if (valueSThongTin == 0)
                        {
                            lblThongTin.Location = new Point(184, 52);
                            lblThongTin.Font = new Font(this.Font.FontFamily, 11);
                        }
                        else
                        {
                            lblThongTin.Location = new Point(184, 14);
                            lblThongTin.Font = new Font(this.Font.FontFamily, 8);
                        }
                    }
                }
                if (temp.SLabel == "0")
                {
                    if (!orgProfile)
                    {
                        lblThongTin.Text = LabelSignTemplate.lbl_NguoiKy;
                    }

                    if (temp.SEmail == "1")
                    {
                        string email = LabelSignTemplate.lbl_Email;
                        if (!string.IsNullOrEmpty(email))
                        {
                            lblThongTin.Text = lblThongTin.Text + Environment.NewLine + email;
                        }
                        valueSThongTin++;
                    }
                    if (temp.SOrg == "1")
                    {
                        string organization = LabelSignTemplate.lbl_CoQuan;
                        if (!string.IsNullOrEmpty(organization) && temp.SUnit == "1")
                        {
                            lblThongTin.Text = lblThongTin.Text + "," + organization;
                        }
                        valueSThongTin++;
                    }
                    if (!string.IsNullOrEmpty(temp.Position))
                    {
                        LabelSignTemplate.lblNhan_ChucVu = temp.Position;
                        lblThongTin.Text = lblThongTin.Text + Environment.NewLine + temp.Position;
                        valueSThongTin++;
                    }
                    if (temp.STime == "1")
                    {
                        lblThongTin.Text = lblThongTin.Text + Environment.NewLine + LabelSignTemplate.lbl_ThoiGianKy + DateTime.Now.ToString();
                        valueSThongTin++;
                    }
                    if (valueSThongTin == 0)
                    {
                        lblThongTin.Location = new Point(184, 52);
                        lblThongTin.Font = new Font(this.Font.FontFamily, 11);
                    }
                    else
                    {
                        lblThongTin.Location = new Point(184, 14);
                        lblThongTin.Font = new Font(this.Font.FontFamily, 8);
                    }
                }

                if (temp.AppearanceMode == "0")
                {
                    if (!lblThongTin.Visible)
                    {
                        lblThongTin.Visible = true;
                    }
                    lblThongTin.Location = new Point(184, 14);
                    if (!picLogoTemplate.Visible)
                    {
                        picLogoTemplate.Visible = true;
                    }
                    picLogoTemplate.Width = 162;
                }
                if (temp.AppearanceMode == "1")
                {
                    if (!picLogoTemplate.Visible)
                    {
                        picLogoTemplate.Visible = true;
                    }
                    picLogoTemplate.Width = 398;
                    lblThongTin.Visible = false;
                }
                if (temp.AppearanceMode == "2")
                {
                    picLogoTemplate.Visible = false;
                    if (!lblThongTin.Visible)
                    {
                        lblThongTin.Visible = true;
                    }
                    lblThongTin.Location = new Point(15, 14);
                }
                if (!string.IsNullOrEmpty(temp.Base64Images))
                {
                    byte[] bitmapData = Convert.FromBase64String(temp.Base64Images);

                    using (System.IO.MemoryStream streamBitmap = new System.IO.MemoryStream(bitmapData))
                    {
                        picLogoTemplate.Image = new Bitmap(Image.FromStream(streamBitmap));
                    }
                }
            }
            else
            {
                // LoadTemplate passes an empty TemplatePDF, whose Name is null, to reach this path
                // when no default template applies.
                lblThongTin.Text = lblThongTin.Text + Environment.NewLine + LabelSignTemplate.lblNhan_ThoiGianKy + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss tt");
            }
        }

        /// <summary>
        /// Lists the template names from the root's Template children and previews the default. The
        /// default is stored in SignerProfile's DefaultTemplate attribute as a zero-based position,
        /// not a name. Single makes a missing or repeated SignerProfile throw, and the catch
        /// rethrows it to the caller. Example: templates A, B, C with DefaultTemplate "1". A is
        /// added, and index 0 does not match, so a placeholder preview is shown. B is added, index
        /// 1 matches, B is selected and previewed, and the loop breaks, so C is not added to the
        /// list.
        /// </summary>
        private void LoadTemplate()
        {
            try
            {
                cbxTemplate.Items.Clear();
                string appdataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string fileconfigTemplate = System.IO.Path.Combine(appdataPath, ConfigFile.fTemplate);
                XDocument fileRead = XDocument.Load(fileconfigTemplate);
                List<string> listTemp = fileRead.Root.Elements("Template").Attributes("Name").Select(x => (string)x).ToList();
                XElement loadProfile = fileRead.Descendants("SignerProfile").Single();
                string DefaultTemplate = loadProfile.Attribute("DefaultTemplate").Value;
                if (listTemp.Count > 0)
                {
                    foreach (var node in listTemp)
                    {
                        cbxTemplate.Items.Add(node.ToString());
                        // The position of the first Template element with this name, compared as
                        // text with DefaultTemplate.
                        var templateIndex = fileRead.Descendants("Template").Select((element, index) => new
                                            {
                                                element,
                                                index
                                            })
                                            .Where(item => item.element.Attribute("Name").Value == node.ToString())
                                            .Select(item => item.index).First();
                        if (templateIndex.ToString() == DefaultTemplate)
                        {
                            // Setting SelectedIndex raises cbxTemplate_SelectedIndexChanged, which
                            // already previews this template and stores it in TemplatePDF before
                            // the lines below read and preview it again.
                            cbxTemplate.SelectedIndex = templateIndex;
                            TemplatePDF temp = LoadContentTemplate(node.ToString());
                            if (temp == null)
                            {
                                _logger.Error("LoadTemplate null");
                                MessageBox.Show("Có lỗi xảy ra trong quá trình đọc mẫu ký ", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                return;
                            }
                            if (comboBoxCertificates.SelectedIndex >= 0)
                            {
                                X509Certificate2 x509 = signingCerts[comboBoxCertificates.SelectedIndex];
                                ShowLabel(temp, x509);
                            }
                            else
                            {
                                picLogoTemplate.Visible = false;
                                lblThongTin.Location = new Point(15, 14);
                                ShowLabelTemp(temp);
                            }
                            break;
                        }
                        else
                        {
                            ShowLabelTemp(new TemplatePDF());
                            lblThongTin.Location = new Point(15, 14);
                            picLogoTemplate.Visible = false;
                        }
                    }

                }
                else
                {
                    // A file with no templates leaves the list empty and shows the placeholder
                    // text alone, without the logo.
                    ShowLabelTemp(new TemplatePDF());
                    lblThongTin.Location = new Point(15, 14);
                    picLogoTemplate.Visible = false;
                }
            }
            catch
            {
                // Rethrown to Load or to linkMauChuKy_LinkClicked, whichever called this method.
                throw;
            }
        }

        /// <summary>
        /// Closing a form shown modally through Close makes it return DialogResult.Cancel, and Cert
        /// stays unset.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Reads the chosen template again from the file and previews it. When a certificate is
        /// selected the preview uses its real fields; otherwise it uses placeholders. TemplatePDF
        /// is updated only when the read succeeds, so a failed read keeps the previous template.
        /// The picture is made visible and the label moved to the left before ShowLabel, which then
        /// places both according to AppearanceMode.
        /// </summary>
        private void cbxTemplate_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                string text = cbxTemplate.Text;
                TemplatePDF temp = LoadContentTemplate(text);
                if (temp == null)
                {
                    MessageBox.Show("Có lỗi xảy ra trong quá trình đọc mẫu ký ", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                if (comboBoxCertificates.SelectedIndex >= 0)
                {
                    picLogoTemplate.Visible = true;
                    lblThongTin.Location = new Point(15, 14);
                    X509Certificate2 x509 = signingCerts[comboBoxCertificates.SelectedIndex];
                    ShowLabel(temp, x509);
                }
                else
                {
                    ShowLabelTemp(temp);
                }
                TemplatePDF = temp;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                MessageBox.Show("Có lỗi xảy ra trong quá trình đọc mẫu ký ", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
        }

        /// <summary>
        /// Opens the template configuration dialog modally and disposes it when it closes.
        /// LoadTemplate then rereads the file and rebuilds the list and the preview.
        /// </summary>
        private void linkMauChuKy_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (frm_Config frm = new frm_Config())
            {
                frm.ShowDialog();
            }
            LoadTemplate();
        }

        /// <summary>
        /// The designer gives this button DialogResult.OK, so after this handler the modal dialog
        /// closes with OK. The button is enabled only after a VALID check of the certificate that
        /// is still selected.
        /// </summary>
        private void btnAproove_Click(object sender, EventArgs e)
        {
            this.Cert = signingCerts[comboBoxCertificates.SelectedIndex];
        }
    }
}
