namespace LorveRo.Host.Forms
{
    partial class frm_Config
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frm_Config));
            this.metroTab_TSAConfig = new MetroFramework.Controls.MetroTabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnClose_Timestamp = new System.Windows.Forms.Button();
            this.btnSaveTimestamp = new System.Windows.Forms.Button();
            this.txtUrlTimestamp = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.checkUseTimestamp = new System.Windows.Forms.CheckBox();
            this.metroTab_TempalteConfig = new MetroFramework.Controls.MetroTabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnDeleteTemplate = new System.Windows.Forms.Button();
            this.txtNameTemplate = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnCloseTemplate = new System.Windows.Forms.Button();
            this.btnSaveTemplate = new System.Windows.Forms.Button();
            this.groupBoxDisplaySignature = new System.Windows.Forms.GroupBox();
            this.checkNhan = new System.Windows.Forms.CheckBox();
            this.checkThoiGianKy = new System.Windows.Forms.CheckBox();
            this.checkChucVu = new System.Windows.Forms.CheckBox();
            this.checkDonVi = new System.Windows.Forms.CheckBox();
            this.checkDefaultTemplate = new System.Windows.Forms.CheckBox();
            this.checkCoQuan = new System.Windows.Forms.CheckBox();
            this.checkEmail = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblThongTin = new System.Windows.Forms.Label();
            this.picLogoTemplate = new System.Windows.Forms.PictureBox();
            this.rdioText = new System.Windows.Forms.RadioButton();
            this.rdioImage = new System.Windows.Forms.RadioButton();
            this.rdioImageAndText = new System.Windows.Forms.RadioButton();
            this.checkCKToChuc = new System.Windows.Forms.CheckBox();
            this.cbxTemplate = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.mTabConfig = new MetroFramework.Controls.MetroTabControl();
            this.metroTab_TSAConfig.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.metroTab_TempalteConfig.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBoxDisplaySignature.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogoTemplate)).BeginInit();
            this.mTabConfig.SuspendLayout();
            this.SuspendLayout();
            // 
            // metroTab_TSAConfig
            // 
            this.metroTab_TSAConfig.Controls.Add(this.groupBox2);
            this.metroTab_TSAConfig.HorizontalScrollbarBarColor = true;
            this.metroTab_TSAConfig.HorizontalScrollbarHighlightOnWheel = false;
            this.metroTab_TSAConfig.HorizontalScrollbarSize = 10;
            this.metroTab_TSAConfig.Location = new System.Drawing.Point(4, 38);
            this.metroTab_TSAConfig.Name = "metroTab_TSAConfig";
            this.metroTab_TSAConfig.Size = new System.Drawing.Size(624, 389);
            this.metroTab_TSAConfig.TabIndex = 1;
            this.metroTab_TSAConfig.Text = "    Dấu thời gian   ";
            this.metroTab_TSAConfig.VerticalScrollbarBarColor = true;
            this.metroTab_TSAConfig.VerticalScrollbarHighlightOnWheel = false;
            this.metroTab_TSAConfig.VerticalScrollbarSize = 10;
            // 
            // groupBox2
            // 
            this.groupBox2.BackColor = System.Drawing.Color.White;
            this.groupBox2.Controls.Add(this.btnClose_Timestamp);
            this.groupBox2.Controls.Add(this.btnSaveTimestamp);
            this.groupBox2.Controls.Add(this.txtUrlTimestamp);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.checkUseTimestamp);
            this.groupBox2.Location = new System.Drawing.Point(3, 18);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(623, 143);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Thông tin dấu thời gian";
            // 
            // btnClose_Timestamp
            // 
            this.btnClose_Timestamp.FlatAppearance.BorderColor = System.Drawing.Color.Goldenrod;
            this.btnClose_Timestamp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnClose_Timestamp.Image = global::LorveRo.Host.Properties.Resources.cancelx16;
            this.btnClose_Timestamp.Location = new System.Drawing.Point(505, 105);
            this.btnClose_Timestamp.Name = "btnClose_Timestamp";
            this.btnClose_Timestamp.Size = new System.Drawing.Size(88, 26);
            this.btnClose_Timestamp.TabIndex = 8;
            this.btnClose_Timestamp.Text = "   Đóng";
            this.btnClose_Timestamp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnClose_Timestamp.UseVisualStyleBackColor = true;
            this.btnClose_Timestamp.Click += new System.EventHandler(this.btnClose_Timestamp_Click);
            // 
            // btnSaveTimestamp
            // 
            this.btnSaveTimestamp.FlatAppearance.BorderColor = System.Drawing.Color.LimeGreen;
            this.btnSaveTimestamp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSaveTimestamp.Image = global::LorveRo.Host.Properties.Resources.floppyx16;
            this.btnSaveTimestamp.Location = new System.Drawing.Point(406, 105);
            this.btnSaveTimestamp.Name = "btnSaveTimestamp";
            this.btnSaveTimestamp.Size = new System.Drawing.Size(86, 26);
            this.btnSaveTimestamp.TabIndex = 7;
            this.btnSaveTimestamp.Text = "   Lưu";
            this.btnSaveTimestamp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnSaveTimestamp.UseVisualStyleBackColor = true;
            this.btnSaveTimestamp.Click += new System.EventHandler(this.btnSaveTimestamp_Click);
            // 
            // txtUrlTimestamp
            // 
            this.txtUrlTimestamp.Location = new System.Drawing.Point(112, 64);
            this.txtUrlTimestamp.Name = "txtUrlTimestamp";
            this.txtUrlTimestamp.Size = new System.Drawing.Size(380, 20);
            this.txtUrlTimestamp.TabIndex = 2;
            this.txtUrlTimestamp.TextChanged += new System.EventHandler(this.txtUrlTimestamp_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(63, 67);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(43, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Địa chỉ:";
            // 
            // checkUseTimestamp
            // 
            this.checkUseTimestamp.AutoSize = true;
            this.checkUseTimestamp.Location = new System.Drawing.Point(38, 30);
            this.checkUseTimestamp.Name = "checkUseTimestamp";
            this.checkUseTimestamp.Size = new System.Drawing.Size(189, 17);
            this.checkUseTimestamp.TabIndex = 0;
            this.checkUseTimestamp.Text = "Sử dụng dịch vụ cấp dấu thời gian";
            this.checkUseTimestamp.UseVisualStyleBackColor = true;
            this.checkUseTimestamp.CheckedChanged += new System.EventHandler(this.checkUseTimestamp_CheckedChanged);
            // 
            // metroTab_TempalteConfig
            // 
            this.metroTab_TempalteConfig.Controls.Add(this.groupBox1);
            this.metroTab_TempalteConfig.HorizontalScrollbarBarColor = true;
            this.metroTab_TempalteConfig.HorizontalScrollbarHighlightOnWheel = false;
            this.metroTab_TempalteConfig.HorizontalScrollbarSize = 10;
            this.metroTab_TempalteConfig.Location = new System.Drawing.Point(4, 38);
            this.metroTab_TempalteConfig.Name = "metroTab_TempalteConfig";
            this.metroTab_TempalteConfig.Size = new System.Drawing.Size(624, 389);
            this.metroTab_TempalteConfig.TabIndex = 0;
            this.metroTab_TempalteConfig.Text = "Mẫu chữ ký PDF ";
            this.metroTab_TempalteConfig.VerticalScrollbarBarColor = true;
            this.metroTab_TempalteConfig.VerticalScrollbarHighlightOnWheel = false;
            this.metroTab_TempalteConfig.VerticalScrollbarSize = 10;
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.Color.White;
            this.groupBox1.Controls.Add(this.btnDeleteTemplate);
            this.groupBox1.Controls.Add(this.txtNameTemplate);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.btnCloseTemplate);
            this.groupBox1.Controls.Add(this.btnSaveTemplate);
            this.groupBox1.Controls.Add(this.groupBoxDisplaySignature);
            this.groupBox1.Controls.Add(this.cbxTemplate);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(3, 7);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(620, 382);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            // 
            // btnDeleteTemplate
            // 
            this.btnDeleteTemplate.FlatAppearance.BorderColor = System.Drawing.Color.Crimson;
            this.btnDeleteTemplate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDeleteTemplate.Image = global::LorveRo.Host.Properties.Resources.trashx16;
            this.btnDeleteTemplate.Location = new System.Drawing.Point(23, 337);
            this.btnDeleteTemplate.Name = "btnDeleteTemplate";
            this.btnDeleteTemplate.Size = new System.Drawing.Size(108, 26);
            this.btnDeleteTemplate.TabIndex = 9;
            this.btnDeleteTemplate.Text = "   Xóa mẫu";
            this.btnDeleteTemplate.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnDeleteTemplate.UseVisualStyleBackColor = true;
            this.btnDeleteTemplate.Click += new System.EventHandler(this.btnDeleteTemplate_Click);
            // 
            // txtNameTemplate
            // 
            this.txtNameTemplate.Location = new System.Drawing.Point(105, 61);
            this.txtNameTemplate.Name = "txtNameTemplate";
            this.txtNameTemplate.Size = new System.Drawing.Size(341, 20);
            this.txtNameTemplate.TabIndex = 8;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(14, 64);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(90, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Tên mẫu chữ ký :";
            // 
            // btnCloseTemplate
            // 
            this.btnCloseTemplate.FlatAppearance.BorderColor = System.Drawing.Color.Goldenrod;
            this.btnCloseTemplate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCloseTemplate.Image = global::LorveRo.Host.Properties.Resources.cancelx16;
            this.btnCloseTemplate.Location = new System.Drawing.Point(490, 337);
            this.btnCloseTemplate.Name = "btnCloseTemplate";
            this.btnCloseTemplate.Size = new System.Drawing.Size(108, 26);
            this.btnCloseTemplate.TabIndex = 6;
            this.btnCloseTemplate.Text = "   Đóng";
            this.btnCloseTemplate.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnCloseTemplate.UseVisualStyleBackColor = true;
            this.btnCloseTemplate.Click += new System.EventHandler(this.btnCloseTemplate_Click);
            // 
            // btnSaveTemplate
            // 
            this.btnSaveTemplate.FlatAppearance.BorderColor = System.Drawing.Color.LimeGreen;
            this.btnSaveTemplate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSaveTemplate.Image = global::LorveRo.Host.Properties.Resources.floppyx16;
            this.btnSaveTemplate.Location = new System.Drawing.Point(369, 337);
            this.btnSaveTemplate.Name = "btnSaveTemplate";
            this.btnSaveTemplate.Size = new System.Drawing.Size(108, 26);
            this.btnSaveTemplate.TabIndex = 5;
            this.btnSaveTemplate.Text = "   Lưu";
            this.btnSaveTemplate.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnSaveTemplate.UseVisualStyleBackColor = true;
            this.btnSaveTemplate.Click += new System.EventHandler(this.btnSaveTemplate_Click);
            // 
            // groupBoxDisplaySignature
            // 
            this.groupBoxDisplaySignature.Controls.Add(this.checkNhan);
            this.groupBoxDisplaySignature.Controls.Add(this.checkThoiGianKy);
            this.groupBoxDisplaySignature.Controls.Add(this.checkChucVu);
            this.groupBoxDisplaySignature.Controls.Add(this.checkDonVi);
            this.groupBoxDisplaySignature.Controls.Add(this.checkDefaultTemplate);
            this.groupBoxDisplaySignature.Controls.Add(this.checkCoQuan);
            this.groupBoxDisplaySignature.Controls.Add(this.checkEmail);
            this.groupBoxDisplaySignature.Controls.Add(this.panel1);
            this.groupBoxDisplaySignature.Controls.Add(this.rdioText);
            this.groupBoxDisplaySignature.Controls.Add(this.rdioImage);
            this.groupBoxDisplaySignature.Controls.Add(this.rdioImageAndText);
            this.groupBoxDisplaySignature.Controls.Add(this.checkCKToChuc);
            this.groupBoxDisplaySignature.Location = new System.Drawing.Point(23, 97);
            this.groupBoxDisplaySignature.Name = "groupBoxDisplaySignature";
            this.groupBoxDisplaySignature.Size = new System.Drawing.Size(575, 221);
            this.groupBoxDisplaySignature.TabIndex = 3;
            this.groupBoxDisplaySignature.TabStop = false;
            this.groupBoxDisplaySignature.Text = "Hiển thị chữ ký";
            // 
            // checkNhan
            // 
            this.checkNhan.AutoSize = true;
            this.checkNhan.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.checkNhan.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.checkNhan.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.checkNhan.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkNhan.Location = new System.Drawing.Point(458, 43);
            this.checkNhan.Name = "checkNhan";
            this.checkNhan.Size = new System.Drawing.Size(49, 17);
            this.checkNhan.TabIndex = 10;
            this.checkNhan.Text = "Nhãn";
            this.checkNhan.UseVisualStyleBackColor = true;
            this.checkNhan.CheckedChanged += new System.EventHandler(this.checkNhan_CheckedChanged);
            // 
            // checkThoiGianKy
            // 
            this.checkThoiGianKy.AutoSize = true;
            this.checkThoiGianKy.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.checkThoiGianKy.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.checkThoiGianKy.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.checkThoiGianKy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkThoiGianKy.Location = new System.Drawing.Point(458, 181);
            this.checkThoiGianKy.Name = "checkThoiGianKy";
            this.checkThoiGianKy.Size = new System.Drawing.Size(81, 17);
            this.checkThoiGianKy.TabIndex = 9;
            this.checkThoiGianKy.Text = "Thời gian ký";
            this.checkThoiGianKy.UseVisualStyleBackColor = true;
            this.checkThoiGianKy.CheckedChanged += new System.EventHandler(this.checkThoiGianKy_CheckedChanged);
            // 
            // checkChucVu
            // 
            this.checkChucVu.AutoSize = true;
            this.checkChucVu.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.checkChucVu.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.checkChucVu.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.checkChucVu.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkChucVu.Location = new System.Drawing.Point(458, 154);
            this.checkChucVu.Name = "checkChucVu";
            this.checkChucVu.Size = new System.Drawing.Size(63, 17);
            this.checkChucVu.TabIndex = 8;
            this.checkChucVu.Text = "Chức vụ";
            this.checkChucVu.UseVisualStyleBackColor = true;
            this.checkChucVu.CheckedChanged += new System.EventHandler(this.checkChucVu_CheckedChanged);
            // 
            // checkDonVi
            // 
            this.checkDonVi.AutoSize = true;
            this.checkDonVi.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.checkDonVi.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.checkDonVi.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.checkDonVi.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkDonVi.Location = new System.Drawing.Point(458, 125);
            this.checkDonVi.Name = "checkDonVi";
            this.checkDonVi.Size = new System.Drawing.Size(54, 17);
            this.checkDonVi.TabIndex = 7;
            this.checkDonVi.Text = "Đơn vị";
            this.checkDonVi.UseVisualStyleBackColor = true;
            this.checkDonVi.CheckedChanged += new System.EventHandler(this.checkDonVi_CheckedChanged);
            // 
            // checkDefaultTemplate
            // 
            this.checkDefaultTemplate.AutoSize = true;
            this.checkDefaultTemplate.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.checkDefaultTemplate.Location = new System.Drawing.Point(15, 192);
            this.checkDefaultTemplate.Name = "checkDefaultTemplate";
            this.checkDefaultTemplate.Size = new System.Drawing.Size(129, 17);
            this.checkDefaultTemplate.TabIndex = 4;
            this.checkDefaultTemplate.Text = "Mẫu chữ ký mặc định";
            this.checkDefaultTemplate.UseVisualStyleBackColor = true;
            // 
            // checkCoQuan
            // 
            this.checkCoQuan.AutoSize = true;
            this.checkCoQuan.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.checkCoQuan.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.checkCoQuan.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.checkCoQuan.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkCoQuan.Location = new System.Drawing.Point(458, 97);
            this.checkCoQuan.Name = "checkCoQuan";
            this.checkCoQuan.Size = new System.Drawing.Size(63, 17);
            this.checkCoQuan.TabIndex = 6;
            this.checkCoQuan.Text = "Cơ quan";
            this.checkCoQuan.UseVisualStyleBackColor = true;
            this.checkCoQuan.CheckedChanged += new System.EventHandler(this.checkCoQuan_CheckedChanged);
            // 
            // checkEmail
            // 
            this.checkEmail.AutoSize = true;
            this.checkEmail.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.checkEmail.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.checkEmail.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.checkEmail.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkEmail.Location = new System.Drawing.Point(458, 69);
            this.checkEmail.Name = "checkEmail";
            this.checkEmail.Size = new System.Drawing.Size(48, 17);
            this.checkEmail.TabIndex = 5;
            this.checkEmail.Text = "Email";
            this.checkEmail.UseVisualStyleBackColor = true;
            this.checkEmail.CheckedChanged += new System.EventHandler(this.checkEmail_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.lblThongTin);
            this.panel1.Controls.Add(this.picLogoTemplate);
            this.panel1.Location = new System.Drawing.Point(17, 59);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(406, 122);
            this.panel1.TabIndex = 4;
            // 
            // lblThongTin
            // 
            this.lblThongTin.AutoSize = true;
            this.lblThongTin.Location = new System.Drawing.Point(184, 14);
            this.lblThongTin.Name = "lblThongTin";
            this.lblThongTin.Size = new System.Drawing.Size(49, 13);
            this.lblThongTin.TabIndex = 1;
            this.lblThongTin.Text = "Người ký";
            // 
            // picLogoTemplate
            // 
            this.picLogoTemplate.Location = new System.Drawing.Point(3, 3);
            this.picLogoTemplate.Name = "picLogoTemplate";
            this.picLogoTemplate.Size = new System.Drawing.Size(162, 114);
            this.picLogoTemplate.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picLogoTemplate.TabIndex = 0;
            this.picLogoTemplate.TabStop = false;
            this.picLogoTemplate.Click += new System.EventHandler(this.picLogoTemplate_Click);
            // 
            // rdioText
            // 
            this.rdioText.AutoSize = true;
            this.rdioText.Location = new System.Drawing.Point(287, 30);
            this.rdioText.Name = "rdioText";
            this.rdioText.Size = new System.Drawing.Size(70, 17);
            this.rdioText.TabIndex = 3;
            this.rdioText.TabStop = true;
            this.rdioText.Text = "Thông tin";
            this.rdioText.UseVisualStyleBackColor = true;
            this.rdioText.CheckedChanged += new System.EventHandler(this.rdioText_CheckedChanged);
            // 
            // rdioImage
            // 
            this.rdioImage.AutoSize = true;
            this.rdioImage.Location = new System.Drawing.Point(183, 30);
            this.rdioImage.Name = "rdioImage";
            this.rdioImage.Size = new System.Drawing.Size(68, 17);
            this.rdioImage.TabIndex = 2;
            this.rdioImage.TabStop = true;
            this.rdioImage.Text = "Hình ảnh";
            this.rdioImage.UseVisualStyleBackColor = true;
            this.rdioImage.CheckedChanged += new System.EventHandler(this.rdioImage_CheckedChanged);
            // 
            // rdioImageAndText
            // 
            this.rdioImageAndText.AutoSize = true;
            this.rdioImageAndText.Location = new System.Drawing.Point(17, 30);
            this.rdioImageAndText.Name = "rdioImageAndText";
            this.rdioImageAndText.Size = new System.Drawing.Size(127, 17);
            this.rdioImageAndText.TabIndex = 1;
            this.rdioImageAndText.TabStop = true;
            this.rdioImageAndText.Text = "Hình ảnh và thông tin";
            this.rdioImageAndText.UseVisualStyleBackColor = true;
            this.rdioImageAndText.CheckedChanged += new System.EventHandler(this.rdioImageAndText_CheckedChanged);
            // 
            // checkCKToChuc
            // 
            this.checkCKToChuc.AutoSize = true;
            this.checkCKToChuc.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.checkCKToChuc.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.checkCKToChuc.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.checkCKToChuc.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkCKToChuc.Location = new System.Drawing.Point(458, 19);
            this.checkCKToChuc.Name = "checkCKToChuc";
            this.checkCKToChuc.Size = new System.Drawing.Size(99, 17);
            this.checkCKToChuc.TabIndex = 0;
            this.checkCKToChuc.Text = "Chữ ký Tổ chức";
            this.checkCKToChuc.UseVisualStyleBackColor = true;
            this.checkCKToChuc.CheckedChanged += new System.EventHandler(this.checkCKToChuc_CheckedChanged);
            // 
            // cbxTemplate
            // 
            this.cbxTemplate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxTemplate.FormattingEnabled = true;
            this.cbxTemplate.Location = new System.Drawing.Point(105, 22);
            this.cbxTemplate.Name = "cbxTemplate";
            this.cbxTemplate.Size = new System.Drawing.Size(341, 21);
            this.cbxTemplate.TabIndex = 2;
            this.cbxTemplate.SelectedIndexChanged += new System.EventHandler(this.cbxTemplate_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(69, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Mẫu chữ ký :";
            // 
            // mTabConfig
            // 
            this.mTabConfig.Controls.Add(this.metroTab_TempalteConfig);
            this.mTabConfig.Controls.Add(this.metroTab_TSAConfig);
            this.mTabConfig.Dock = System.Windows.Forms.DockStyle.Top;
            this.mTabConfig.Location = new System.Drawing.Point(20, 60);
            this.mTabConfig.Name = "mTabConfig";
            this.mTabConfig.SelectedIndex = 0;
            this.mTabConfig.Size = new System.Drawing.Size(632, 431);
            this.mTabConfig.Style = MetroFramework.MetroColorStyle.Red;
            this.mTabConfig.TabIndex = 3;
            this.mTabConfig.UseSelectable = true;
            // 
            // frm_Config
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(672, 509);
            this.Controls.Add(this.mTabConfig);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Movable = false;
            this.Name = "frm_Config";
            this.Resizable = false;
            this.Style = MetroFramework.MetroColorStyle.Red;
            this.Text = "Cấu hình";
            this.Load += new System.EventHandler(this.frm_Config_Load);
            this.metroTab_TSAConfig.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.metroTab_TempalteConfig.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBoxDisplaySignature.ResumeLayout(false);
            this.groupBoxDisplaySignature.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogoTemplate)).EndInit();
            this.mTabConfig.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private MetroFramework.Controls.MetroTabPage metroTab_TSAConfig;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button btnClose_Timestamp;
        private System.Windows.Forms.Button btnSaveTimestamp;
        private System.Windows.Forms.TextBox txtUrlTimestamp;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox checkUseTimestamp;
        private MetroFramework.Controls.MetroTabPage metroTab_TempalteConfig;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnDeleteTemplate;
        private System.Windows.Forms.TextBox txtNameTemplate;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnCloseTemplate;
        private System.Windows.Forms.Button btnSaveTemplate;
        private System.Windows.Forms.GroupBox groupBoxDisplaySignature;
        private System.Windows.Forms.CheckBox checkNhan;
        private System.Windows.Forms.CheckBox checkThoiGianKy;
        private System.Windows.Forms.CheckBox checkChucVu;
        private System.Windows.Forms.CheckBox checkDonVi;
        private System.Windows.Forms.CheckBox checkDefaultTemplate;
        private System.Windows.Forms.CheckBox checkCoQuan;
        private System.Windows.Forms.CheckBox checkEmail;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblThongTin;
        private System.Windows.Forms.PictureBox picLogoTemplate;
        private System.Windows.Forms.RadioButton rdioText;
        private System.Windows.Forms.RadioButton rdioImage;
        private System.Windows.Forms.RadioButton rdioImageAndText;
        private System.Windows.Forms.CheckBox checkCKToChuc;
        private System.Windows.Forms.ComboBox cbxTemplate;
        private System.Windows.Forms.Label label1;
        private MetroFramework.Controls.MetroTabControl mTabConfig;
    }
}
