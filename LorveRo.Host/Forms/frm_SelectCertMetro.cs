/*
 * Lets the user pick a signing certificate from the current user's personal Windows store, checks
 * whether it can be used, and fills a CertificateInfo supplied by the caller when the user
 * approves. On load, the store is read and optionally filtered by subject name Mst. The simple
 * names go into a drop-down whose indexes match signingCerts. Each selection shows the
 * certificate's details, turns approval off and starts a BackgroundWorker that checks dates and
 * revocation off the UI thread, posting results back through Invoke. selectedCert is the state
 * shared between the UI thread and the worker, and only a Valid result for the certificate still
 * selected turns approval on.
 */
using LorveRo.Host.Common;
using LorveRoLib.Certificates;
using log4net;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using LorveRo.Host.Helpers;
using X509Certificate2 = System.Security.Cryptography.X509Certificates.X509Certificate2;
namespace LorveRo.Host.Forms
{
    public class frm_SelectCertMetro : MetroFramework.Forms.MetroForm
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private BackgroundWorker backgroundWorker1;

        private IContainer components = null;
        private GroupBox groupBoxWindowsCertificateStore;
        private PictureBox picLoading;
        private PictureBox picRefresh;
        private Label label6;
        private Label label1;
        private Label lblInfoSignature;
        private Label labelStatusCertificates;
        private LinkLabel linkViewCert;
        private ComboBox comboBoxCertificates;
        private Button btnAproove;
        private Label label2;
        private Label lblMethod;

        X509Certificate2Collection signingCerts = new X509Certificate2Collection();

        public string Mst = string.Empty;

        /// <summary>
        /// Mst is kept for GetCertificatesFromStore. The worker is created after the designer
        /// controls, and its three handlers are wired here. DoWork runs on a pool thread, while
        /// ProgressChanged and RunWorkerCompleted come back on the UI thread that started the
        /// worker.
        /// </summary>
        public frm_SelectCertMetro(string Mst)
        {
            InitializeComponent();

            this.Mst = Mst;

            backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
        }

        /// <summary>
        /// The form never creates this object. btnAproove_Click writes into it, so the caller must
        /// assign an instance before the user can approve.
        /// </summary>
        public CertificateInfo Cert
        {
            get; set;
        }

        /// <summary>
        /// Win32 call used at load to put the window in the topmost z-order band. The flags keep
        /// its size and position and show it.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        const uint SWP_NOSIZE = 0x0001;
        const uint SWP_NOMOVE = 0x0002;
        const uint SWP_SHOWWINDOW = 0x0040;
        static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);

        /// <summary>
        /// Opens the current user's My store read-only, with OpenExistingOnly, so a missing store
        /// throws instead of being created. The catch logs and returns null, and the finally closes
        /// the store in both cases. With a non-empty Mst, FindBySubjectName keeps certificates
        /// whose subject contains Mst. The false argument means expired or untrusted certificates
        /// are not dropped here, so validity is left to checkCertificate.
        /// </summary>
        private X509Certificate2Collection GetCertificatesFromStore(Boolean validonly)
        {
            _logger.Info("1. GetCertificatesFromStore");


            var certStore = new X509Store(StoreName.My, StoreLocation.CurrentUser);

            try
            {
                certStore.Open(OpenFlags.OpenExistingOnly);

                X509Certificate2Collection Certs;

                _logger.Info("2. GetCertificatesFromStore:" + Mst);
                _logger.Info("3. GetCertificatesFromStore:" + certStore.Certificates.Count);

                if (!string.IsNullOrEmpty(Mst))
                {
                    Certs = certStore.Certificates.Find(X509FindType.FindBySubjectName, Mst, false);
                }
                else
                {
                    Certs = certStore.Certificates.Find(X509FindType.FindByIssuerName, "", false);
                }

                return Certs;
            }
            catch (Exception ex)
            {
                _logger.Error("Get Certificates From Store " + ex);
                return null;
            }
            finally
            {
                certStore.Close();
            }


        }

        /// <summary>
        /// Rebuilds both the drop-down and signingCerts so that combo item i is signingCerts[i].
        /// Every handler indexes signingCerts with comboBoxCertificates.SelectedIndex and relies on
        /// this match. Clearing the items can raise SelectedIndexChanged with index -1, which the
        /// selection handler ignores. The detail, status and method labels are hidden until a
        /// certificate is picked and checked.
        /// </summary>
        private void LoadCertificates(Boolean validonly)
        {
            _logger.Info("1. LoadCertificates");
            comboBoxCertificates.Items.Clear();
            signingCerts = GetCertificatesFromStore(validonly);

            X509Certificate2Enumerator signingCertsEnumerator = signingCerts.GetEnumerator();

            while (signingCertsEnumerator.MoveNext())
            {
                X509Certificate2 currentCert = signingCertsEnumerator.Current;
                // Subject simple name only. Two certificates with the same name show as identical
                // entries but stay distinct by index.
                comboBoxCertificates.Items.Add(currentCert.GetNameInfo(X509NameType.SimpleName, false));

            }

            lblInfoSignature.Visible = false;
            labelStatusCertificates.Visible = false;
            lblMethod.Visible = false;

        }

        /// <summary>
        /// The form is made topmost and pushed to the top of the z-order with SetWindowPos so it
        /// opens above other windows. TopMost is turned off at the end so it does not stay above
        /// them. Approval starts disabled and no check is running yet, so the loading icon is
        /// hidden.
        /// </summary>
        private void frm_SelectCertMetro_Load(object sender, EventArgs e)
        {

            this.TopLevel = true;
            this.TopMost = true;

            SetWindowPos(this.Handle, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_SHOWWINDOW);

            LoadCertificates(true);

            btnAproove.Enabled = false;

            picLoading.Visible = false;

            this.Focus();

            this.BringToFront();
            this.TopMost = false;
        }

        /// <summary>
        /// The button is enabled only after a Valid check of the certificate still selected, so
        /// SelectedIndex points into signingCerts here. Because the button's DialogResult is OK, a
        /// modal dialog closes with OK after this handler returns, and the caller then reads Cert.
        /// </summary>
        private void btnAproove_Click(object sender, EventArgs e)
        {
            this.Cert.Serial = signingCerts[comboBoxCertificates.SelectedIndex].SerialNumber;
            this.Cert.CN = signingCerts[comboBoxCertificates.SelectedIndex].GetNameInfo(X509NameType.SimpleName, false);
            // Passing true takes the simple name from the issuer instead of the subject.
            this.Cert.IssuedBy = signingCerts[comboBoxCertificates.SelectedIndex].GetNameInfo(X509NameType.SimpleName, true);
            // Day, month, year text; the "/" separator comes from the current culture.
            this.Cert.ValidFrom = signingCerts[comboBoxCertificates.SelectedIndex].NotBefore.ToString("dd/MM/yyyy");
            this.Cert.ValidTo = signingCerts[comboBoxCertificates.SelectedIndex].NotAfter.ToString("dd/MM/yyyy");
            // X509ContentType.Cert exports only the public certificate in DER form, without a
            // private key, so Base64 holds the encoded certificate alone.
            this.Cert.Base64 = Convert.ToBase64String(signingCerts[comboBoxCertificates.SelectedIndex].Export(X509ContentType.Cert));

            // A fresh instance built from those exported bytes is what nInfoCertificate reads the
            // UID and e-mail from.
            var x509 = new X509Certificate2(signingCerts[comboBoxCertificates.SelectedIndex].Export(X509ContentType.Cert));

            nInfoCertificate n = new nInfoCertificate();

            this.Cert.UID = n.GetUID(x509);
            this.Cert.Email = n.getEmailCertificate(x509);

        }

        private void comboBoxCertificates_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (comboBoxCertificates.SelectedIndex < 0)
                {
                    return;
                }

                labelStatusCertificates.Text = "";

                lblMethod.Text = "";


                X509Certificate2 x509 = signingCerts[comboBoxCertificates.SelectedIndex];

                // Owner, issuer and validity period in short date form appear at once, before the
                // slower revocation check finishes.
                lblInfoSignature.Text = "Chủ sở hữu: " + signingCerts[comboBoxCertificates.SelectedIndex].GetNameInfo(X509NameType.SimpleName, false) + Environment.NewLine + Environment.NewLine +
                 "Đơn vị cấp phát: " + signingCerts[comboBoxCertificates.SelectedIndex].GetNameInfo(X509NameType.SimpleName, true) + Environment.NewLine + Environment.NewLine +
                 "Thời gian hiệu lực: " + signingCerts[comboBoxCertificates.SelectedIndex].NotBefore.ToShortDateString() + " đến " + signingCerts[comboBoxCertificates.SelectedIndex].NotAfter.ToShortDateString();


                lblInfoSignature.Visible = true;
                // Red stays the status colour for every outcome except Valid, where the check
                // replaces it with green or orange.
                labelStatusCertificates.ForeColor = Color.Red;
                // The worker reads selectedCert on another thread, so it has to be set before
                // RunWorkerAsync starts. Approval stays off until this certificate is checked.
                selectedCert = signingCerts[comboBoxCertificates.SelectedIndex];
                btnAproove.Enabled = false;
                picLoading.Visible = true;

                // While a check is already running, it checks selectedCert again before it ends,
                // so the result on screen is for the current selection.
                if (!backgroundWorker1.IsBusy)
                {
                    backgroundWorker1.RunWorkerAsync();

                }
            }


            catch (Exception ex)
            {
                _logger.Error(ex);
                MessageBox.Show("Có lỗi xảy ra khi kiểm tra chứng thư số.", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Written only by the selection handler on the UI thread and read by the worker.
        /// Comparisons against it are by reference, so a certificate from an earlier
        /// LoadCertificates never matches one from a later load.
        /// </summary>
        public X509Certificate2 selectedCert;
        private void linkViewCert_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                if (comboBoxCertificates.SelectedIndex >= 0)
                {
                    // Opens the modal Windows certificate dialog for a copy of the selected
                    // certificate.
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
                MessageBox.Show("Có lỗi xảy ra khi xem chứng thư số.", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reloading clears the combo and rebuilds signingCerts, so approval is off until a
        /// certificate is picked and checked again.
        /// </summary>
        private void picRefresh_Click(object sender, EventArgs e)
        {
            LoadCertificates(false);
            btnAproove.Enabled = false;
        }

        public string responseMethod = "";

        /// <summary>
        /// Runs on the worker thread, so every control update goes through Invoke, which waits for
        /// the UI thread to apply it before the check goes on. Local time is compared with NotAfter
        /// and NotBefore first, and only a certificate inside its period reaches the revocation
        /// checks. The date branches leave lblMethod with the empty text set by the selection.
        /// </summary>
        private void checkCertificate(X509Certificate2 x509)
        {
            try
            {
                if (DateTime.Now > x509.NotAfter)
                {
                    labelStatusCertificates.Invoke(new Action(() =>
                     {
                         labelStatusCertificates.Text = "Tình trạng: Chứng thư số đã hết hạn";
                         btnAproove.Enabled = false;
                     }
                     ));
                }
                else if (DateTime.Now < x509.NotBefore)
                {
                    labelStatusCertificates.Invoke(new Action(() =>
                    {
                        labelStatusCertificates.Text = "Tình trạng: Chứng thư số đã hết hạn";
                        btnAproove.Enabled = false;
                    }
                    ));
                }
                else
                {
                    string messValid = "Tình trạng: Chứng thư số có hiệu lực ";
                    Color colorValid = Color.Green;
                    string methodCheck = "";

                    // kiểm tra xem chứng thư có bị thu hồi hay không, phương thức kiểm tra theo ưu tiên OCSP -> CRL

                    string checkDetail = "";

                    // The revocation checks run in priority order: OCSP first, then CRL, then
                    // local time only. Each later step runs only if the earlier one ends in
                    // CouldNotCheck, OCSPNoResponse or OCSPNotSupported. checkDetail is shared across
                    // the calls, so the method text shows the response text from the step that was
                    // used last.
                    CertificateStatus checkStatus = DigitalCertificate.VerifyDigitalCertificate(x509, VerificationType.OCSP, ref checkDetail);

                    // A detail text D from the OCSP step gives the method text "OCSP [ D ]". A
                    // later step replaces it.
                    methodCheck = "OCSP [ " + checkDetail + " ]";

                    if (checkStatus == CertificateStatus.CouldNotCheckRevocationStatus || checkStatus == CertificateStatus.OCSPNoResponse ||
                        checkStatus == CertificateStatus.OCSPNotSupported)
                    {
                        checkStatus = DigitalCertificate.VerifyDigitalCertificate(x509, VerificationType.CRL, ref checkDetail);
                        methodCheck = "CRL [ " + checkDetail + " ]";
                    }

                    if (checkStatus == CertificateStatus.CouldNotCheckRevocationStatus || checkStatus == CertificateStatus.OCSPNoResponse ||
                            checkStatus == CertificateStatus.OCSPNotSupported)
                    {
                        checkStatus = DigitalCertificate.VerifyDigitalCertificate(x509, VerificationType.Localtime, ref checkDetail);
                        // The fallback changes the wording and turns the colour orange, and only
                        // the Valid branch below shows them.
                        messValid = "Tình trạng: Chứng thư số có thời gian hợp lệ. Không kiểm tra được tình trạng thu hồi CTS thông qua OCSP và CRL";
                        colorValid = Color.Orange;
                        methodCheck = "LocalTime";
                    }


                    // Only the Valid branch turns approval on, and only for the certificate still
                    // selected. The selection turned it off before the check, and OCSPNotSupported
                    // matches no branch here, so it leaves the label untouched.
                    if (checkStatus == CertificateStatus.Valid)
                    {
                        labelStatusCertificates.Invoke(new Action(() =>
                        {
                            labelStatusCertificates.Text = messValid;
                            labelStatusCertificates.ForeColor = colorValid;
                            btnAproove.Enabled = x509 == selectedCert;
                            lblMethod.Text = "Phương thức kiểm tra: " + methodCheck;
                        }
                        ));
                    }
                    else if (checkStatus == CertificateStatus.Expired)
                    {
                        labelStatusCertificates.Invoke(new Action(() =>
                        {
                            labelStatusCertificates.Text = "Tình trạng: Chứng thư số đã hết hạn";
                            btnAproove.Enabled = false;
                            lblMethod.Text = "Phương thức kiểm tra: " + methodCheck;
                        }
                        ));
                    }
                    else if (checkStatus == CertificateStatus.Revoked)
                    {
                        labelStatusCertificates.Invoke(new Action(() =>
                        {
                            labelStatusCertificates.Text = "Tình trạng: Chứng thư số đã bị thu hồi. Vui lòng kiểm tra với nhà cung cấp CA.";
                            btnAproove.Enabled = false;
                            lblMethod.Text = "Phương thức kiểm tra: " + methodCheck;
                        }
                        ));
                    }
                    else if (checkStatus == CertificateStatus.CouldNotCheckRevocationStatus)
                    {
                        // Approval is not touched here, so it stays off from the selection.
                        labelStatusCertificates.Invoke(new Action(() =>
                        {
                            labelStatusCertificates.Text = "Tình trạng: Không kiểm tra được tình trạng thu hồi chứng thư số.";                          
                            lblMethod.Text = "Phương thức kiểm tra: " + methodCheck;
                        }
                        ));

                    }
                    else if (checkStatus == CertificateStatus.OCSPNoResponse)
                    {
                        labelStatusCertificates.Invoke(new Action(() =>
                        {
                            labelStatusCertificates.Text = "Tình trạng: Không tìm thấy thông tin kiểm tra trạng thái thu hồi chứng thư số. ";
                            lblMethod.Text = "Phương thức kiểm tra: " + methodCheck;
                            btnAproove.Enabled = false;
                        }
                           ));
                    }



                }
            }
            catch
            {
                // Rethrowing hands the exception to BackgroundWorker, which ends DoWork and passes
                // it to RunWorkerCompleted as e.Error.
                throw;
            }
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // Checks again while the selection changed during a check.
            X509Certificate2 checkedCert;
            do
            {
                checkedCert = selectedCert;
                checkCertificate(checkedCert);
            } while (checkedCert != selectedCert);
            // The result is the certificate the last pass checked, which RunWorkerCompleted
            // compares with selectedCert.
            e.Result = checkedCert;
            // Reporting progress switches to the UI thread to hide the loading icon before
            // completion is raised.
            backgroundWorker1.ReportProgress(100);
        }

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Nothing asks the worker to cancel, so the icon hides once the current selection is
            // checked.
            if (!backgroundWorker1.CancellationPending)
            {
                picLoading.Visible = false;
            }
        }

        /// <summary>
        /// Runs on the UI thread after DoWork ends, whether it returned or threw. The status and
        /// method labels hidden by LoadCertificates are shown after every run. e.Error is tested
        /// first because reading e.Result after an error throws. Once DoWork has returned, the
        /// worker is no longer busy, so it can be started again here for a newer selection.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            labelStatusCertificates.Visible = true;
            lblMethod.Visible = true;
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
                backgroundWorker1.RunWorkerAsync();
            }

        }

        private void linkMethod_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // responseMethod is never assigned in this form, so this shows an empty string unless
            // code outside the form sets it.
            MessageBox.Show(responseMethod);
        }

        /// <summary>
        /// Designer pattern: contained components are released only when disposing is true, then
        /// the base class releases the form's controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// All controls except btnAproove sit in the group box. Handlers for viewing, refresh,
        /// selection, approval and Load are wired here, and the worker's handlers are wired in the
        /// constructor. The combo is a DropDownList, so its selection always comes from the loaded
        /// items. The placeholder texts "method" and "certificates" are hidden by LoadCertificates
        /// during Load, before the form is first shown.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frm_SelectCertMetro));
            this.groupBoxWindowsCertificateStore = new System.Windows.Forms.GroupBox();
            this.lblMethod = new System.Windows.Forms.Label();
            this.lblInfoSignature = new System.Windows.Forms.Label();
            this.labelStatusCertificates = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.linkViewCert = new System.Windows.Forms.LinkLabel();
            this.picLoading = new System.Windows.Forms.PictureBox();
            this.picRefresh = new System.Windows.Forms.PictureBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxCertificates = new System.Windows.Forms.ComboBox();
            this.btnAproove = new System.Windows.Forms.Button();
            this.groupBoxWindowsCertificateStore.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLoading)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picRefresh)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBoxWindowsCertificateStore
            // 
            this.groupBoxWindowsCertificateStore.Controls.Add(this.lblMethod);
            this.groupBoxWindowsCertificateStore.Controls.Add(this.lblInfoSignature);
            this.groupBoxWindowsCertificateStore.Controls.Add(this.labelStatusCertificates);
            this.groupBoxWindowsCertificateStore.Controls.Add(this.label2);
            this.groupBoxWindowsCertificateStore.Controls.Add(this.linkViewCert);
            this.groupBoxWindowsCertificateStore.Controls.Add(this.picLoading);
            this.groupBoxWindowsCertificateStore.Controls.Add(this.picRefresh);
            this.groupBoxWindowsCertificateStore.Controls.Add(this.label6);
            this.groupBoxWindowsCertificateStore.Controls.Add(this.label1);
            this.groupBoxWindowsCertificateStore.Controls.Add(this.comboBoxCertificates);
            this.groupBoxWindowsCertificateStore.Location = new System.Drawing.Point(20, 63);
            this.groupBoxWindowsCertificateStore.Name = "groupBoxWindowsCertificateStore";
            this.groupBoxWindowsCertificateStore.Size = new System.Drawing.Size(414, 245);
            this.groupBoxWindowsCertificateStore.TabIndex = 16;
            this.groupBoxWindowsCertificateStore.TabStop = false;
            this.groupBoxWindowsCertificateStore.Text = "Thông tin người ký";
            // 
            // lblMethod
            // 
            this.lblMethod.ForeColor = System.Drawing.Color.Teal;
            this.lblMethod.Location = new System.Drawing.Point(14, 213);
            this.lblMethod.Name = "lblMethod";
            this.lblMethod.Size = new System.Drawing.Size(396, 24);
            this.lblMethod.TabIndex = 21;
            this.lblMethod.Text = "method";
            // 
            // lblInfoSignature
            // 
            this.lblInfoSignature.AutoSize = true;
            this.lblInfoSignature.Location = new System.Drawing.Point(11, 100);
            this.lblInfoSignature.Name = "lblInfoSignature";
            this.lblInfoSignature.Size = new System.Drawing.Size(103, 13);
            this.lblInfoSignature.TabIndex = 4;
            this.lblInfoSignature.Text = "Thông tin chứng thư";
            // 
            // labelStatusCertificates
            // 
            this.labelStatusCertificates.ForeColor = System.Drawing.Color.Green;
            this.labelStatusCertificates.Location = new System.Drawing.Point(11, 178);
            this.labelStatusCertificates.Name = "labelStatusCertificates";
            this.labelStatusCertificates.Size = new System.Drawing.Size(393, 31);
            this.labelStatusCertificates.TabIndex = 3;
            this.labelStatusCertificates.Text = "certificates";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(11, 73);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(123, 13);
            this.label2.TabIndex = 20;
            this.label2.Text = "Thông tin chứng thư số :";
            // 
            // linkViewCert
            // 
            this.linkViewCert.AutoSize = true;
            this.linkViewCert.Location = new System.Drawing.Point(325, 73);
            this.linkViewCert.Name = "linkViewCert";
            this.linkViewCert.Size = new System.Drawing.Size(62, 13);
            this.linkViewCert.TabIndex = 5;
            this.linkViewCert.TabStop = true;
            this.linkViewCert.Text = "Xem chi tiết";
            this.linkViewCert.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkViewCert_LinkClicked);
            // 
            // picLoading
            // 
            this.picLoading.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picLoading.Image = global::LorveRo.Host.Properties.Resources.loading;
            this.picLoading.Location = new System.Drawing.Point(382, 32);
            this.picLoading.Name = "picLoading";
            this.picLoading.Size = new System.Drawing.Size(22, 21);
            this.picLoading.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picLoading.TabIndex = 19;
            this.picLoading.TabStop = false;
            // 
            // picRefresh
            // 
            this.picRefresh.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picRefresh.Image = global::LorveRo.Host.Properties.Resources.refreshx16;
            this.picRefresh.Location = new System.Drawing.Point(351, 32);
            this.picRefresh.Name = "picRefresh";
            this.picRefresh.Size = new System.Drawing.Size(25, 21);
            this.picRefresh.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.picRefresh.TabIndex = 18;
            this.picRefresh.TabStop = false;
            this.picRefresh.Click += new System.EventHandler(this.picRefresh_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.ForeColor = System.Drawing.Color.Red;
            this.label6.Location = new System.Drawing.Point(99, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(14, 16);
            this.label6.TabIndex = 5;
            this.label6.Text = "*";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 35);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(73, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Chứng thư số:";
            // 
            // comboBoxCertificates
            // 
            this.comboBoxCertificates.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCertificates.FormattingEnabled = true;
            this.comboBoxCertificates.Location = new System.Drawing.Point(90, 32);
            this.comboBoxCertificates.Name = "comboBoxCertificates";
            this.comboBoxCertificates.Size = new System.Drawing.Size(255, 21);
            this.comboBoxCertificates.TabIndex = 1;
            this.comboBoxCertificates.SelectedIndexChanged += new System.EventHandler(this.comboBoxCertificates_SelectedIndexChanged);
            // 
            // btnAproove
            // 
            this.btnAproove.BackColor = System.Drawing.Color.IndianRed;
            this.btnAproove.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnAproove.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnAproove.FlatAppearance.BorderSize = 0;
            this.btnAproove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAproove.ForeColor = System.Drawing.Color.White;
            this.btnAproove.Image = global::LorveRo.Host.Properties.Resources.checkmarkx16;
            this.btnAproove.Location = new System.Drawing.Point(178, 314);
            this.btnAproove.Name = "btnAproove";
            this.btnAproove.Size = new System.Drawing.Size(99, 25);
            this.btnAproove.TabIndex = 17;
            this.btnAproove.Text = "   Đồng ý";
            this.btnAproove.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnAproove.UseVisualStyleBackColor = false;
            this.btnAproove.Click += new System.EventHandler(this.btnAproove_Click);
            // 
            // frm_SelectCertMetro
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(455, 348);
            this.Controls.Add(this.btnAproove);
            this.Controls.Add(this.groupBoxWindowsCertificateStore);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_SelectCertMetro";
            this.Resizable = false;
            this.Style = MetroFramework.MetroColorStyle.Red;
            this.Text = "Thông tin ký số";
            this.Load += new System.EventHandler(this.frm_SelectCertMetro_Load);
            this.groupBoxWindowsCertificateStore.ResumeLayout(false);
            this.groupBoxWindowsCertificateStore.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLoading)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picRefresh)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
