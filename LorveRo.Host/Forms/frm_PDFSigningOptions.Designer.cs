namespace LorveRo.Host.Forms
{
    partial class frm_PDFSigningOptions
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frm_PDFSigningOptions));
            this.groupBoxWindowsCertificateStore = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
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
            this.groupHTCKy = new System.Windows.Forms.GroupBox();
            this.linkMauChuKy = new System.Windows.Forms.LinkLabel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lblThongTin = new System.Windows.Forms.Label();
            this.picLogoTemplate = new System.Windows.Forms.PictureBox();
            this.cbxTemplate = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.btnAproove = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.groupBoxWindowsCertificateStore.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLoading)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picRefresh)).BeginInit();
            this.groupHTCKy.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogoTemplate)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBoxWindowsCertificateStore
            // 
            this.groupBoxWindowsCertificateStore.Controls.Add(this.label5);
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
            this.groupBoxWindowsCertificateStore.Location = new System.Drawing.Point(23, 63);
            this.groupBoxWindowsCertificateStore.Name = "groupBoxWindowsCertificateStore";
            this.groupBoxWindowsCertificateStore.Size = new System.Drawing.Size(414, 250);
            this.groupBoxWindowsCertificateStore.TabIndex = 17;
            this.groupBoxWindowsCertificateStore.TabStop = false;
            this.groupBoxWindowsCertificateStore.Text = "Thông tin người ký";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(14, 205);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(111, 13);
            this.label5.TabIndex = 22;
            this.label5.Text = "Phương thức kiểm tra:";
            // 
            // lblMethod
            // 
            this.lblMethod.ForeColor = System.Drawing.Color.Teal;
            this.lblMethod.Location = new System.Drawing.Point(123, 205);
            this.lblMethod.Name = "lblMethod";
            this.lblMethod.Size = new System.Drawing.Size(281, 31);
            this.lblMethod.TabIndex = 21;
            this.lblMethod.Text = "certificates";
            // 
            // lblInfoSignature
            // 
            this.lblInfoSignature.AutoSize = true;
            this.lblInfoSignature.Location = new System.Drawing.Point(14, 99);
            this.lblInfoSignature.Name = "lblInfoSignature";
            this.lblInfoSignature.Size = new System.Drawing.Size(103, 13);
            this.lblInfoSignature.TabIndex = 4;
            this.lblInfoSignature.Text = "Thông tin chứng thư";
            // 
            // labelStatusCertificates
            // 
            this.labelStatusCertificates.ForeColor = System.Drawing.Color.Green;
            this.labelStatusCertificates.Location = new System.Drawing.Point(15, 174);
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
            // groupHTCKy
            // 
            this.groupHTCKy.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupHTCKy.Controls.Add(this.linkMauChuKy);
            this.groupHTCKy.Controls.Add(this.panel2);
            this.groupHTCKy.Controls.Add(this.cbxTemplate);
            this.groupHTCKy.Controls.Add(this.label3);
            this.groupHTCKy.Location = new System.Drawing.Point(23, 319);
            this.groupHTCKy.Name = "groupHTCKy";
            this.groupHTCKy.Size = new System.Drawing.Size(414, 191);
            this.groupHTCKy.TabIndex = 29;
            this.groupHTCKy.TabStop = false;
            this.groupHTCKy.Text = "Hiển thị chữ ký";
            // 
            // linkMauChuKy
            // 
            this.linkMauChuKy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.linkMauChuKy.AutoSize = true;
            this.linkMauChuKy.Location = new System.Drawing.Point(303, 33);
            this.linkMauChuKy.Name = "linkMauChuKy";
            this.linkMauChuKy.Size = new System.Drawing.Size(101, 13);
            this.linkMauChuKy.TabIndex = 6;
            this.linkMauChuKy.TabStop = true;
            this.linkMauChuKy.Text = "Quản lý mẫu chữ ký";
            this.linkMauChuKy.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkMauChuKy_LinkClicked);
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.lblThongTin);
            this.panel2.Controls.Add(this.picLogoTemplate);
            this.panel2.Location = new System.Drawing.Point(6, 59);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(398, 122);
            this.panel2.TabIndex = 5;
            // 
            // lblThongTin
            // 
            this.lblThongTin.AutoSize = true;
            this.lblThongTin.Location = new System.Drawing.Point(135, 15);
            this.lblThongTin.MaximumSize = new System.Drawing.Size(220, 0);
            this.lblThongTin.Name = "lblThongTin";
            this.lblThongTin.Size = new System.Drawing.Size(49, 13);
            this.lblThongTin.TabIndex = 1;
            this.lblThongTin.Text = "Người ký";
            // 
            // picLogoTemplate
            // 
            this.picLogoTemplate.Image = global::LorveRo.Host.Properties.Resources.alroto_logo___wm;
            this.picLogoTemplate.Location = new System.Drawing.Point(3, 3);
            this.picLogoTemplate.Name = "picLogoTemplate";
            this.picLogoTemplate.Size = new System.Drawing.Size(117, 114);
            this.picLogoTemplate.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picLogoTemplate.TabIndex = 0;
            this.picLogoTemplate.TabStop = false;
            // 
            // cbxTemplate
            // 
            this.cbxTemplate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbxTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxTemplate.FormattingEnabled = true;
            this.cbxTemplate.Location = new System.Drawing.Point(57, 25);
            this.cbxTemplate.Name = "cbxTemplate";
            this.cbxTemplate.Size = new System.Drawing.Size(240, 21);
            this.cbxTemplate.TabIndex = 2;
            this.cbxTemplate.SelectedIndexChanged += new System.EventHandler(this.cbxTemplate_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(11, 28);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(28, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Mẫu";
            // 
            // btnAproove
            // 
            this.btnAproove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAproove.BackColor = System.Drawing.Color.IndianRed;
            this.btnAproove.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnAproove.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnAproove.FlatAppearance.BorderColor = System.Drawing.Color.LimeGreen;
            this.btnAproove.FlatAppearance.BorderSize = 0;
            this.btnAproove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAproove.ForeColor = System.Drawing.Color.White;
            this.btnAproove.Image = global::LorveRo.Host.Properties.Resources.penx16;
            this.btnAproove.Location = new System.Drawing.Point(223, 516);
            this.btnAproove.Name = "btnAproove";
            this.btnAproove.Size = new System.Drawing.Size(103, 25);
            this.btnAproove.TabIndex = 34;
            this.btnAproove.Text = "  Ký số";
            this.btnAproove.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnAproove.UseVisualStyleBackColor = false;
            this.btnAproove.Click += new System.EventHandler(this.btnAproove_Click);
            // 
            // btnExit
            // 
            this.btnExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExit.BackColor = System.Drawing.Color.IndianRed;
            this.btnExit.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnExit.FlatAppearance.BorderColor = System.Drawing.Color.DarkRed;
            this.btnExit.FlatAppearance.BorderSize = 0;
            this.btnExit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnExit.ForeColor = System.Drawing.Color.White;
            this.btnExit.Image = global::LorveRo.Host.Properties.Resources.closex16;
            this.btnExit.Location = new System.Drawing.Point(332, 516);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(105, 25);
            this.btnExit.TabIndex = 35;
            this.btnExit.Text = "  Hủy bỏ";
            this.btnExit.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnExit.UseVisualStyleBackColor = false;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // frm_PDFSigningOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(461, 560);
            this.Controls.Add(this.btnAproove);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.groupHTCKy);
            this.Controls.Add(this.groupBoxWindowsCertificateStore);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_PDFSigningOptions";
            this.Resizable = false;
            this.Style = MetroFramework.MetroColorStyle.Red;
            this.Text = "Thông tin ký số";
            this.Load += new System.EventHandler(this.frm_PDFSigningOptions_Load);
            this.groupBoxWindowsCertificateStore.ResumeLayout(false);
            this.groupBoxWindowsCertificateStore.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLoading)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picRefresh)).EndInit();
            this.groupHTCKy.ResumeLayout(false);
            this.groupHTCKy.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogoTemplate)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBoxWindowsCertificateStore;
        private System.Windows.Forms.Label lblInfoSignature;
        private System.Windows.Forms.Label labelStatusCertificates;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.LinkLabel linkViewCert;
        private System.Windows.Forms.PictureBox picLoading;
        private System.Windows.Forms.PictureBox picRefresh;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxCertificates;
        private System.Windows.Forms.GroupBox groupHTCKy;
        private System.Windows.Forms.LinkLabel linkMauChuKy;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label lblThongTin;
        private System.Windows.Forms.PictureBox picLogoTemplate;
        private System.Windows.Forms.ComboBox cbxTemplate;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnAproove;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Label lblMethod;
        private System.Windows.Forms.Label label5;
    }
}
