/*
 * Lets the user edit two XML settings files kept in the user's roaming application data folder:
 * the PDF signature appearance templates (ConfigFile.fTemplate) and the timestamp service setting
 * (ConfigFile.fTSA). On load, the template controls are reset to a preset, the combo is filled
 * with a "new template" entry at index 0 followed by the stored template names, and the timestamp
 * setting is read into its tab. Choosing a combo entry unlocks the editor. It then either restores
 * the preset (index 0) or copies the chosen Template element's "1"/"0" flags into the radio
 * buttons and check boxes, and every check box change rebuilds the preview text through ShowLabel.
 * Saving turns the controls into a TemplatePDF and then appends a new Template element or rewrites
 * the selected one. It also keeps SignerProfile's DefaultTemplate attribute, which is a zero-based
 * position among the Template elements or "-1", in step with inserts, edits and deletes.
 */
using LorveRo.Host.Common;
using log4net;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.XPath;

namespace LorveRo.Host.Forms
{
    public partial class frm_Config : MetroFramework.Forms.MetroForm
    {
        /// <summary>
        /// Receives the exceptions caught while saving a template or the timestamp setting; the
        /// user only sees a generic message box.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Position text for the template being edited. It is filled from a loaded template's
        /// Position element or from the frm_AddPosition prompt, cleared when checkChucVu is
        /// unticked, and written back as Position on save.
        /// </summary>
        public string chucVu = string.Empty;
        public int isNew;
        public frm_Config()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Editing stays locked until cbxTemplate_SelectedIndexChanged fires. loadDefault runs
        /// before the combo is filled, so the preview reflects the preset from the start.
        /// </summary>
        private void frm_Config_Load(object sender, EventArgs e)
        {
            groupBoxDisplaySignature.Enabled = false;
            txtNameTemplate.Enabled = false;
            // Setting Checked from code raises CheckedChanged whenever the value actually changes,
            // so the preset below already rebuilds the preview label several times.
            loadDefault();
            loadNameTemplate();
            loadConfigTimestamp();
        }

        /// <summary>
        /// Resets the template controls to the preset for a new template: image plus text, every
        /// info box ticked except position, not marked default, and delete disabled. checkChucVu is
        /// set false before the other boxes are ticked, so the ShowLabel calls these ticks trigger
        /// never open the position prompt. checkCKToChuc is not touched here.
        /// </summary>
        private void loadDefault()
        {
            rdioImageAndText.Checked = true;
            checkChucVu.Checked = false;
            checkNhan.Checked = true;
            checkEmail.Checked = true;
            checkCoQuan.Checked = true;
            checkDonVi.Checked = true;
            checkThoiGianKy.Checked = true;
            btnDeleteTemplate.Enabled = false;
            checkDefaultTemplate.Checked = false;

            //load logo mặc định
            var bytes = Convert.FromBase64String(Base64File.Logox150);
            using (var ms = new MemoryStream(bytes))
            {
                // The built-in default logo is shown whenever no stored image applies: at load,
                // for a new template, and after a delete. GDI+ needs the source stream for the
                // whole life of an image, so the picture box gets a copy.
                picLogoTemplate.Image = new Bitmap(Image.FromStream(ms));
            }
        }


        /// <summary>
        /// Fills the combo with the Name attribute of each Template element directly under the
        /// root, in file order, after the fixed entry at index 0. Combo index i therefore names the
        /// Template at position i - 1 when every Template element sits under the root.
        /// </summary>
        private void loadNameTemplate()
        {
            try
            {
                // Clearing first keeps the reload after a save or delete from doubling the
                // entries.
                cbxTemplate.Items.Clear();
                string spath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string filePath = Path.Combine(spath, ConfigFile.fTemplate);
                // A missing or malformed file throws here, and the catch below passes the same
                // exception to the caller unchanged.
                XDocument xml = XDocument.Load(filePath);
                List<string> lstTemplate = xml.Root.Elements("Template").Attributes("Name").Select(x => (string)x)
                    .ToList();
                // Index 0 is always this entry. cbxTemplate_SelectedIndexChanged and
                // btnSaveTemplate_Click both read index 0 as "create a new template".
                cbxTemplate.Items.Add("Tạo mẫu mới");
                foreach (string templateName in lstTemplate)
                {
                    cbxTemplate.Items.Add(templateName);
                }

                // Points the combo back at the name in the name box. After a save this is the
                // saved template's name; after a delete or on first load the name box is empty.
                cbxTemplate.Text = txtNameTemplate.Text;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Shows one stored template in the controls. Everything is unticked first, then the
        /// Template element whose Name equals nameTemplate has its flags copied in. A flag ticks
        /// only when its stored value is exactly "1". XElement.Attribute and Element return null
        /// when the item is absent, so a Template missing any of the read attributes or child
        /// elements makes .Value throw, and the catch rethrows it.
        /// </summary>
        private void loadContentTemplate(string nameTemplate)
        {
            try
            {
                string spath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string filePath = Path.Combine(spath, ConfigFile.fTemplate);
                XDocument xml = XDocument.Load(filePath);
                IEnumerable<XElement> elements = xml.Descendants("Template");
                // Because everything is cleared first, each stored flag below only ever needs to
                // tick a box. Unticking checkChucVu here also clears chucVu through its handler.
                loadUnCheckAll();
                foreach (XElement element in elements)
                {
                    // Every Template element is read in turn, so each one needs a Name attribute,
                    // not only the one being looked for.
                    var pdfName = element.Attribute("Name").Value;
                    if (pdfName == nameTemplate)
                    {
                        var template = new TemplatePDF();
                        template.Name = pdfName;
                        template.AppearanceMode = element.Attribute("AppearanceMode").Value;
                        template.OrgProfile = element.Attribute("OrgProfile").Value;
                        template.SLabel = element.Attribute("SLabel").Value;
                        template.SEmail = element.Attribute("SEmail").Value;
                        template.SOrg = element.Attribute("SOrg").Value;
                        template.SUnit = element.Attribute("SUnit").Value;
                        template.Position = element.Element("Position").Value;
                        template.STime = element.Attribute("STime").Value;
                        template.Base64Images = element.Element("Base64Images").Value;

                        // AppearanceMode maps "0" to image and text, "1" to image only, and "2" to
                        // text only. Any other value leaves all three radios unchecked.
                        if (template.AppearanceMode == "0")
                        {
                            rdioImageAndText.Checked = true;
                        }
                        else if (template.AppearanceMode == "1")
                        {
                            rdioImage.Checked = true;
                            // pic
                        }
                        else if (template.AppearanceMode == "2")
                        {
                            rdioText.Checked = true;
                            // text
                        }

                        // Each of these stored flags is compared with "1" only. A "0" or any other
                        // value leaves the box unticked from loadUnCheckAll.
                        if (template.OrgProfile == "1")
                        {
                            checkCKToChuc.Checked = true;
                        }

                        if (template.SLabel == "1")
                        {
                            checkNhan.Checked = true;
                        }

                        if (template.SEmail == "1")
                        {
                            checkEmail.Checked = true;
                        }

                        if (template.SOrg == "1")
                        {
                            checkCoQuan.Checked = true;
                        }

                        if (template.SUnit == "1")
                        {
                            checkDonVi.Checked = true;
                        }

                        // chucVu is set before checkChucVu is ticked. The tick runs ShowLabel
                        // through the handler, and ShowLabel only prompts for a position when
                        // chucVu is empty.
                        if (!string.IsNullOrEmpty(template.Position))
                        {
                            chucVu = template.Position;
                            checkChucVu.Checked = true;
                        }
                        else
                        {
                            // Stops a position from the previously shown template carrying over
                            // into this one.
                            chucVu = string.Empty;
                        }

                        if (template.STime == "1")
                        {
                            checkThoiGianKy.Checked = true;
                        }



                        // An empty Base64Images leaves whatever picture the box already shows.
                        if (!string.IsNullOrEmpty(template.Base64Images))
                        {
                            var bytes = Convert.FromBase64String(template.Base64Images);
                            using (var ms = new MemoryStream(bytes))
                            {
                                var image = Image.FromStream(ms);

                                // 274 is the EXIF Orientation tag. The image is turned upright
                                // here so the preview and a later re-save as PNG no longer depend
                                // on that tag.
                                if (Array.IndexOf(image.PropertyIdList, 274) > -1)
                                {
                                    // The first byte holds the orientation code 1 to 8. For
                                    // example, code 6 rotates the image by 90 degrees, and code 1
                                    // leaves it as it is.
                                    var orientation = (int)image.GetPropertyItem(274).Value[0];
                                    switch (orientation)
                                    {
                                        case 1:
                                            // No rotation required.
                                            break;
                                        case 2:
                                            image.RotateFlip(RotateFlipType.RotateNoneFlipX);
                                            break;
                                        case 3:
                                            image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                            break;
                                        case 4:
                                            image.RotateFlip(RotateFlipType.Rotate180FlipX);
                                            break;
                                        case 5:
                                            image.RotateFlip(RotateFlipType.Rotate90FlipX);
                                            break;
                                        case 6:
                                            image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                                            break;
                                        case 7:
                                            image.RotateFlip(RotateFlipType.Rotate270FlipX);
                                            break;
                                        case 8:
                                            image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                            break;
                                    }
                                    // This EXIF data is now invalid and should be removed.
                                    image.RemovePropertyItem(274);
                                }
                                // The copy is made inside the using block, while the stream the
                                // decoded image reads from is still open.
                                picLogoTemplate.Image = new Bitmap(image);
                            }
                        }

                        //kiểm tra mẫu chữ ký mặc định
                        XElement signerProfile = xml.Descendants("SignerProfile").Single();
                        // DefaultTemplate holds the default template's zero-based position among
                        // the Template elements, written as text.
                        string defaultTemplate = signerProfile.Attribute("DefaultTemplate").Value;
                        // Works out this template's position. For example, with templates A, B and
                        // C and DefaultTemplate "1", loading B ticks the default box.
                        var templateIndex = xml.Descendants("Template")
                            .Select((templateElement, index) => new { Item = templateElement, Index = index })
                            .Where(item => item.Item.Attribute("Name").Value == nameTemplate).Select(item => item.Index)
                            .First();
                        if (templateIndex.ToString() == defaultTemplate)
                        {
                            checkDefaultTemplate.Checked = true;
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Clears every radio and check box without changing their Enabled state, the picture or
        /// the name box.
        /// </summary>
        private void loadUnCheckAll()
        {
            rdioImageAndText.Checked = false;
            rdioImage.Checked = false;
            rdioText.Checked = false;
            checkChucVu.Checked = false;
            checkCKToChuc.Checked = false;
            checkNhan.Checked = false;
            checkEmail.Checked = false;
            checkCoQuan.Checked = false;
            checkDonVi.Checked = false;
            checkThoiGianKy.Checked = false;
            checkDefaultTemplate.Checked = false;
        }

        /// <summary>
        /// Hiển thị dữ liệu chữ ký thuộc phần nào ra Label
        /// </summary>
        private void ShowLabel()
        {
            // Rebuilds the preview text from the ticked boxes. countLine counts the extra lines
            // added, and it drives the label's position and font size when the picture is shown.
            // isLine records that the organisation branch ran, so the later branches neither
            // repeat the agency line nor replace its text.
            var countLine = 0;
            var isLine = false;
            //checked chữ ký tổ chức
            lblThongTin.Text = LabelSignTemplate.lblNhan_NguoiKy;
            // Organisation signature: the text starts from the organisation header, or from the
            // short form when checkNhan is off. Agency and unit are appended with commas.
            if (checkCKToChuc.Checked)
            {
                lblThongTin.Text = LabelSignTemplate.lblTCNhan;
                if (!checkNhan.Checked)
                {
                    lblThongTin.Text = LabelSignTemplate.lblTC;
                }

                if (checkCoQuan.Checked)
                {
                    lblThongTin.Text = lblThongTin.Text + "," + LabelSignTemplate.lblTCNhan_CoQuan;
                }

                if (checkDonVi.Checked)
                {
                    lblThongTin.Text = lblThongTin.Text + "," + LabelSignTemplate.lblTCNhan_DonVi;
                    countLine++;
                }

                // When both agency and unit are ticked, the text from the two steps above is
                // replaced whole. The unit goes on the first line and the agency on a second line,
                // which gives countLine 2. The replacement always starts from lblTCNhan, whatever
                // checkNhan is.
                if (checkCoQuan.Checked && checkDonVi.Checked)
                {
                    lblThongTin.Text = LabelSignTemplate.lblTCNhan + "," + LabelSignTemplate.lblTCNhan_DonVi + "," + Environment.NewLine + LabelSignTemplate.lblTCNhan_CoQuan;
                    countLine++;
                }
                // From here on, the agency already appears in the organisation lines.
                isLine = true;
            }
            //checked chữ ký người ký
            if (checkNhan.Checked)
            {
                if (checkEmail.Checked)
                {
                    lblThongTin.Text = lblThongTin.Text + Environment.NewLine + LabelSignTemplate.lblNhan_Email;
                    countLine++;
                }

                // The agency line is skipped when the organisation branch has already placed it.
                if (checkCoQuan.Checked && !isLine)
                {
                    lblThongTin.Text = lblThongTin.Text + Environment.NewLine + LabelSignTemplate.lblNhan_CoQuan;
                    countLine++;
                }

                // With position ticked and no text yet, a modal frm_AddPosition asks for it. The
                // answer is kept in chucVu, so later rebuilds reuse it instead of asking again.
                if (checkChucVu.Checked)
                {
                    /* Mẫu chữ ký*/
                    if (!string.IsNullOrEmpty(chucVu))
                    {
                        // The formatted position is also written into LabelSignTemplate itself,
                        // not only into this form's label.
                        LabelSignTemplate.lblNhan_ChucVu = "Chức vụ: " + chucVu;
                        lblThongTin.Text = lblThongTin.Text + Environment.NewLine + LabelSignTemplate.lblNhan_ChucVu;
                        countLine++;
                    }
                    else
                    {
                        frm_AddPosition _AddPosition = new frm_AddPosition();
                        _AddPosition.ShowDialog();
                        LabelSignTemplate.lblNhan_ChucVu = "Chức vụ: " + _AddPosition.ChucVu;
                        chucVu = _AddPosition.ChucVu;
                        _AddPosition.Dispose();
                        lblThongTin.Text = lblThongTin.Text + Environment.NewLine + LabelSignTemplate.lblNhan_ChucVu;
                        countLine++;
                    }
                }
                // The time shown is the moment of this rebuild, not a stored value.
                if (checkThoiGianKy.Checked)
                {
                    lblThongTin.Text = lblThongTin.Text + Environment.NewLine + LabelSignTemplate.lblNhan_ThoiGianKy + DateTime.Now;
                    countLine++;
                }
                // Căn chỉnh vị trí cho Label nội dung
                if (!rdioText.Checked)
                {
                    // A label with no extra lines is moved down to (184, 52) and drawn at size 11,
                    // which puts it beside the picture. With one or more lines it goes back to
                    // (184, 14) at size 9. This layout step runs only in the labelled branch and
                    // only when the picture is shown.
                    if (countLine == 0)
                    {
                        lblThongTin.Location = new Point(184, 52);
                        lblThongTin.Font = new Font(this.Font.FontFamily, 11);
                    }
                    else
                    {
                        lblThongTin.Location = new Point(184, 14);
                        lblThongTin.Font = new Font(this.Font.FontFamily, 9);
                    }
                }
            }

            // Without the label option, the unlabelled text variants are used. The unit is shown
            // only by the organisation branch.
            if (!checkNhan.Checked)
            {
                if (!isLine)
                {
                    // The organisation lines, if any, are kept and the personal lines are appended
                    // below them.
                    lblThongTin.Text = LabelSignTemplate.lbl_NguoiKy;
                }

                if (checkEmail.Checked)
                {
                    lblThongTin.Text = lblThongTin.Text + Environment.NewLine + LabelSignTemplate.lbl_Email;
                    countLine++;
                }

                if (checkCoQuan.Checked)
                {
                    lblThongTin.Text = lblThongTin.Text + Environment.NewLine + LabelSignTemplate.lbl_CoQuan;
                    countLine++;
                }

                if (checkChucVu.Checked)
                {
                    // Mẫu chữ ký
                    if (!string.IsNullOrEmpty(chucVu))
                    {
                        // Here the position is shown as entered, without the prefix that the
                        // labelled branch adds.
                        LabelSignTemplate.lblNhan_ChucVu = chucVu;
                        lblThongTin.Text = lblThongTin.Text + Environment.NewLine + LabelSignTemplate.lblNhan_ChucVu;
                        countLine++;
                    }
                    else
                    {
                        frm_AddPosition _AddPosition = new frm_AddPosition();
                        _AddPosition.ShowDialog();
                        LabelSignTemplate.lblNhan_ChucVu = _AddPosition.ChucVu;
                        chucVu = _AddPosition.ChucVu;
                        lblThongTin.Text = lblThongTin.Text + Environment.NewLine + LabelSignTemplate.lblNhan_ChucVu;
                        countLine++;
                    }
                }

                if (checkThoiGianKy.Checked)
                {
                    lblThongTin.Text = lblThongTin.Text + Environment.NewLine + LabelSignTemplate.lbl_ThoiGianKy;
                    countLine++;
                }
            }
        }

        /// <summary>
        /// Load dữ liệu dấu thời gian của form config
        /// </summary>
        private void loadConfigTimestamp()
        {
            // Reads the single SignTSA element, which has use and url children. Errors are shown
            // in a message box instead of being thrown to the Load handler, unlike the template
            // loaders.
            try
            {
                string spath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string filePath = Path.Combine(spath, ConfigFile.fTSA);
                XDocument xml = XDocument.Load(filePath);
                // Single throws unless the file holds exactly one SignTSA element.
                XElement element = xml.Descendants("SignTSA").Single();
                // Ticking the box raises its handler, which enables the address box.
                if (element.Element("use").Value == "1")
                {
                    checkUseTimestamp.Checked = true;
                }
                else
                {
                    txtUrlTimestamp.Enabled = false;
                }

                txtUrlTimestamp.Text = element.Element("url").Value;
                // A blank stored address is replaced in the box with a preset one. The file itself
                // is not changed until the user saves.
                if (string.IsNullOrWhiteSpace(txtUrlTimestamp.Text))
                {
                    txtUrlTimestamp.Text = "http://example.com";
                }

                // This must come after the assignments above. Setting Checked and Text both raise
                // handlers that enable Save, so disabling it last makes the tab open with no
                // pending change.
                btnSaveTimestamp.Enabled = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Có lỗi xảy ra: " + ex.Message, "Thông báo", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The address can only be edited while the service is ticked. Any toggle counts as a
        /// change to save.
        /// </summary>
        private void checkUseTimestamp_CheckedChanged(object sender, EventArgs e)
        {
            if (checkUseTimestamp.Checked)
            {
                txtUrlTimestamp.Enabled = true;
            }
            else
            {
                txtUrlTimestamp.Enabled = false;
            }

            btnSaveTimestamp.Enabled = true;
        }

        private void txtUrlTimestamp_TextChanged(object sender, EventArgs e)
        {
            btnSaveTimestamp.Enabled = true;
        }

        /// <summary>
        /// With the service ticked, writes use "1" and the trimmed address, but refuses a blank
        /// address. With it unticked, writes use "0" and keeps whatever address is typed, even an
        /// empty one. Each branch reloads the file and changes only these two values before saving.
        /// </summary>
        private void btnSaveTimestamp_Click(object sender, EventArgs e)
        {
            if (checkUseTimestamp.Checked)
            {
                if (!string.IsNullOrEmpty(txtUrlTimestamp.Text.Trim()))
                {
                    try
                    {
                        string spath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        string filePath = Path.Combine(spath, ConfigFile.fTSA);
                        XDocument xml = XDocument.Load(filePath);
                        XElement element = xml.Descendants("SignTSA").Single();
                        element.Element("use").Value = "1";
                        element.Element("url").Value = txtUrlTimestamp.Text.Trim();
                        xml.Save(filePath);
                        MessageBox.Show("Cập nhật thành công", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception exx)
                    {
                        _logger.Error(exx);
                        MessageBox.Show("Có lỗi xảy ra khi cập nhật dịch vụ dấu thời gian\nVui lòng liên hệ nhà phát triển. ", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(@"Địa chỉ dấu thời gian không được để trống", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Nothing is written, and the Save button stays enabled so the user can retry.
                    return;
                }
            }
            else
            {
                try
                {
                    string spath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    string filePath = Path.Combine(spath, ConfigFile.fTSA);
                    XDocument xml = XDocument.Load(filePath);
                    XElement element = xml.Descendants("SignTSA").Single();
                    element.Element("use").Value = "0";
                    // The address is kept while the service is off, so it reappears when the
                    // service is ticked again.
                    element.Element("url").Value = txtUrlTimestamp.Text.Trim();
                    xml.Save(filePath);
                    MessageBox.Show("Cập nhật thành công", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception exx)
                {
_logger.Error(exx);
                    MessageBox.Show("Có lỗi xảy ra khi cập nhật dịch vụ dấu thời gian\nVui lòng liên hệ nhà phát triển. ", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void btnClose_Timestamp_Click(object sender, EventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// Index 0 starts a new template from the preset with an empty name. Any other index loads
        /// the named template and allows deletion.
        /// </summary>
        private void cbxTemplate_SelectedIndexChanged(object sender, EventArgs e)
        {
            groupBoxDisplaySignature.Enabled = true;
            txtNameTemplate.Enabled = true;
            int indexList = cbxTemplate.SelectedIndex;
            object item = cbxTemplate.SelectedItem;
            if (indexList != 0)
            {
                btnDeleteTemplate.Enabled = true;
                // The name box starts out holding the stored name. btnSaveTemplate_Click compares
                // it with the combo text to detect a rename.
                txtNameTemplate.Text = cbxTemplate.Text;
                loadContentTemplate(cbxTemplate.Text);
            }
            else
            {
                txtNameTemplate.Text = string.Empty;
                loadDefault();
                btnDeleteTemplate.Enabled = false;
                // An explicit rebuild is needed because loadDefault raises CheckedChanged only for
                // boxes whose value changes, and it may change none.
                ShowLabel();
            }
        }

        /// <summary>
        /// CheckedChanged fires on unchecking as well as on checking, and none of these three radio
        /// handlers test Checked, so each applies its layout either way.
        /// </summary>
        private void rdioImageAndText_CheckedChanged(object sender, EventArgs e)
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
            // Width 162 is the designer width of the picture, leaving room for the text on its
            // right.
            picLogoTemplate.Width = 162;
        }

        private void rdioImage_CheckedChanged(object sender, EventArgs e)
        {
            if (!picLogoTemplate.Visible)
            {
                picLogoTemplate.Visible = true;
            }
            // The picture widens to 398, which nearly fills the 406-wide panel, and the text is
            // hidden.
            picLogoTemplate.Width = 398;
            lblThongTin.Visible = false;
        }

        /// <summary>
        /// Text-only mode hides the picture.
        /// </summary>
        private void rdioText_CheckedChanged(object sender, EventArgs e)
        {
            picLogoTemplate.Visible = false;

            if (!lblThongTin.Visible)
            {
                lblThongTin.Visible = true;
            }
            // With the picture hidden, the text moves to the panel's left edge.
            lblThongTin.Location = new Point(15, 14);
        }

        private void picLogoTemplate_Click(object sender, EventArgs e)
        {
            // OpenFileDialog needs a single-threaded apartment, so the dialog runs on its own STA
            // thread. The chosen picture is shown from this thread once that one ends.
            Image chosen = null;
            var thread = new Thread(() =>
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Multiselect = false;
                fileDialog.Filter = @"Picture|*.jpg;*.png;*.jpeg";
                fileDialog.Title = @"Select document";
                // Cancelling leaves chosen null, so the current picture stays.
                if (fileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // The same EXIF orientation step as in loadContentTemplate turns the file's image
                // upright before it is shown.
                var img = Image.FromFile(fileDialog.FileName);
                if (Array.IndexOf(img.PropertyIdList, 274) > -1)
                {
                    var orientation = (int)img.GetPropertyItem(274).Value[0];
                    switch (orientation)
                    {
                        case 1:
                            // No rotation required.
                            break;
                        case 2:
                            img.RotateFlip(RotateFlipType.RotateNoneFlipX);
                            break;
                        case 3:
                            img.RotateFlip(RotateFlipType.Rotate180FlipNone);
                            break;
                        case 4:
                            img.RotateFlip(RotateFlipType.Rotate180FlipX);
                            break;
                        case 5:
                            img.RotateFlip(RotateFlipType.Rotate90FlipX);
                            break;
                        case 6:
                            img.RotateFlip(RotateFlipType.Rotate90FlipNone);
                            break;
                        case 7:
                            img.RotateFlip(RotateFlipType.Rotate270FlipX);
                            break;
                        case 8:
                            img.RotateFlip(RotateFlipType.Rotate270FlipNone);
                            break;
                    }
                    // This EXIF data is now invalid and should be removed.
                    img.RemovePropertyItem(274);
                }
                chosen = img;
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Join blocks the UI thread until the dialog closes, so chosen is read only after the
            // worker thread has finished writing it.
            thread.Join();
            if (chosen != null)
            {
                // The previous picture, including the built-in logo copy, is disposed only after
                // the box has been given the new one.
                Image previous = picLogoTemplate.Image;
                picLogoTemplate.Image = chosen;
                previous?.Dispose();
            }
        }

        /// <summary>
        /// An organisation signature excludes a personal position. Ticking it clears and locks
        /// position, agency and unit. Unticking unlocks only position. The cleared boxes may
        /// rebuild the preview themselves, and the final call covers the case where none of them
        /// changed.
        /// </summary>
        private void checkCKToChuc_CheckedChanged(object sender, EventArgs e)
        {
            if (checkCKToChuc.Checked)
            {
                checkChucVu.Checked = false;
                checkChucVu.Enabled = false;
                checkCoQuan.Checked = false;
                checkDonVi.Checked = false;
            }

            if (!checkCKToChuc.Checked)
            {
                checkChucVu.Enabled = true;
            }

            // The label text depends on the new checkCKToChuc state, so it is rebuilt even when no
            // other box changed.
            ShowLabel();
        }

        private void checkNhan_CheckedChanged(object sender, EventArgs e)
        {
            ShowLabel();
        }

        private void checkEmail_CheckedChanged(object sender, EventArgs e)
        {
            ShowLabel();
        }

        private void checkCoQuan_CheckedChanged(object sender, EventArgs e)
        {
            ShowLabel();
        }

        private void checkDonVi_CheckedChanged(object sender, EventArgs e)
        {
            ShowLabel();
        }

        private void checkChucVu_CheckedChanged(object sender, EventArgs e)
        {
            if (checkChucVu.Checked && string.IsNullOrEmpty(chucVu))
            {
                chucVu = string.Empty;
            }

            // Clearing chucVu on untick means ticking the box again makes ShowLabel ask for a new
            // position.
            if (!checkChucVu.Checked)
            {
                chucVu = string.Empty;
            }

            ShowLabel();
        }

        private void checkThoiGianKy_CheckedChanged(object sender, EventArgs e)
        {
            ShowLabel();
        }

        /// <summary>
        /// Deletes the first Template element whose Name matches the combo text, shifts
        /// DefaultTemplate to match, saves, and returns the form to its just-loaded state. Any
        /// failure, such as a DefaultTemplate value that int.Parse rejects, is shown in a message
        /// box and nothing is saved.
        /// </summary>
        private void btnDeleteTemplate_Click(object sender, EventArgs e)
        {
            try
            {
                // The combo text is the stored name. The name box may already hold an unsaved
                // rename.
                var nameTemplate = cbxTemplate.Text;
                string spath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string filePath = Path.Combine(spath, ConfigFile.fTemplate);
                XDocument xml = XDocument.Load(filePath);
                XElement templateResult = new XElement("Template");
                XElement templateCurrent = xml.Descendants("Template").Where(x => x.Attribute("Name").Value == nameTemplate).First();
                // DefaultTemplate is a position: it is cleared when the default itself goes, and
                // moves up by one when a template before it goes.
                XElement signerProfile = xml.Descendants("SignerProfile").Single();
                int deletedIndex = xml.Descendants("Template").ToList().IndexOf(templateCurrent);
                int defaultIndex = int.Parse(signerProfile.Attribute("DefaultTemplate").Value);
                // For example, with templates A, B and C and default 2 (C): deleting B (1) makes
                // the default 1, deleting C makes it -1, and deleting A (0) makes it 1. With
                // default 0, deleting B leaves it at 0.
                if (defaultIndex >= deletedIndex)
                {
                    signerProfile.Attribute("DefaultTemplate").Value = (defaultIndex == deletedIndex ? -1 : defaultIndex - 1).ToString();
                }
                templateCurrent.Remove();
                xml.Save(filePath);
                // Both texts are cleared before loadNameTemplate, so its final combo assignment
                // selects no template.
                txtNameTemplate.Text = string.Empty;
                cbxTemplate.Text = string.Empty;
                // The combo is rebuilt without the deleted name, and the editor is locked again,
                // as on first load.
                loadNameTemplate();
                groupBoxDisplaySignature.Enabled = false;
                txtNameTemplate.Enabled = false;
                loadDefault();
                MessageBox.Show("Xóa mẫu chữ ký thành công", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Có lỗi xảy ra: " + ex.Message);
            }
        }

        /// <summary>
        /// Requires a non-blank trimmed name. Index 0 appends a new Template unless the name is
        /// already taken. Any other index rewrites the selected Template in place and checks only a
        /// changed name for clashes. Both paths then keep DefaultTemplate in step with the default
        /// check box.
        /// </summary>
        private void btnSaveTemplate_Click(object sender, EventArgs e)
        {
            var nameTemplate = txtNameTemplate.Text.Trim();
            if (!string.IsNullOrEmpty(nameTemplate))
            {

                // Index 0 is the fixed "new template" entry added by loadNameTemplate.
                if (cbxTemplate.SelectedIndex == 0) //Tao mau chu ky moi
                {
                    try
                    {
                        var template = GetTemplate(nameTemplate, picLogoTemplate.Image, chucVu);

                        string spath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                        string filePath = Path.Combine(spath, ConfigFile.fTemplate);
                        XDocument xmlTemp = XDocument.Load(filePath);

                        // The duplicate test is an exact, case-sensitive comparison with the
                        // trimmed name.
                        var templates = xmlTemp.Descendants("Template").Where(x => x.Attribute("Name").Value == nameTemplate).ToList();
                        if (templates.Count == 0) //check tên mẫu chữ ký có bị trùng ?
                        {
                            XElement subtemplate = new XElement("Template");
                            subtemplate.Add(new XAttribute("Name", template.Name));
                            subtemplate.Add(new XAttribute("AppearanceMode", template.AppearanceMode));
                            subtemplate.Add(new XAttribute("OrgProfile", template.OrgProfile));
                            subtemplate.Add(new XAttribute("SLabel", template.SLabel));
                            subtemplate.Add(new XAttribute("SEmail", template.SEmail));
                            subtemplate.Add(new XAttribute("SOrg", template.SOrg));
                            subtemplate.Add(new XAttribute("SUnit", template.SUnit));
                            subtemplate.Add(new XAttribute("STime", template.STime));
                            subtemplate.Add(new XElement("Position", template.Position));
                            subtemplate.Add(new XElement("Base64Images", template.Base64Images));
                            // The file's root must be SignerProfile. The new element goes last, so
                            // its position is the Template count minus one.
                            xmlTemp.Element("SignerProfile").Add(subtemplate);
                            if (checkDefaultTemplate.Checked)
                            {
                                // The count already includes the new element. For example, 3
                                // existing templates plus this one gives 4, so DefaultTemplate
                                // becomes "3". An unticked box leaves the current default
                                // unchanged.
                                int countItem = xmlTemp.XPathSelectElements("//SignerProfile//Template").Count();
                                XElement signerProfile = xmlTemp.Descendants("SignerProfile").Single();
                                signerProfile.Attribute("DefaultTemplate").Value = (countItem - 1).ToString();
                            }
                            xmlTemp.Save(filePath);
                            // The combo is rebuilt, and its text is set to the name box, which now
                            // holds the new template's name.
                            loadNameTemplate();
                            MessageBox.Show("Thêm mới mẫu chữ ký thành công.", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            MessageBox.Show("Tên mẫu chữ ký đã tồn tại", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    catch (Exception exx)
                    {
                        _logger.Error(exx);
                        MessageBox.Show("Lỗi trong quá trình lưu mẫu chữ ký.\nVui lòng liên hệ nhà phát triển. ", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    bool nameExists = false;
                    var nameOldTemplate = cbxTemplate.Text;
                    // GetTemplateEdit leaves Base64Images unset when there is no picture. The
                    // check further down then keeps the stored image.
                    var template = GetTemplateEdit(nameTemplate, picLogoTemplate.Image, chucVu);
                    string spath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    string filePath = Path.Combine(spath, ConfigFile.fTemplate);
                    XDocument xmlTemp = XDocument.Load(filePath);
                    // The name clash is checked only when the name has changed, so keeping the
                    // same name does not count as a duplicate of itself.
                    if (nameTemplate != cbxTemplate.Text)
                    {
                        var templates = xmlTemp.Descendants("Template").Where(x => x.Attribute("Name").Value == nameTemplate).ToList();
                        if (templates.Count != 0)
                        {                            
                            nameExists = true;
                            
                        }
                    }
                    if (nameExists==false)
                    {
                        // The element is found by its old name, the combo text, because the name
                        // box may hold the new one.
                        XElement subTemplate = xmlTemp.Descendants("Template").Where(x => x.Attribute("Name").Value == nameOldTemplate).First();
                        subTemplate.Attribute("Name").Value = template.Name;
                        subTemplate.Attribute("AppearanceMode").Value = template.AppearanceMode;
                        subTemplate.Attribute("OrgProfile").Value = template.OrgProfile;
                        subTemplate.Attribute("SLabel").Value = template.SLabel;
                        subTemplate.Attribute("SEmail").Value = template.SEmail;
                        subTemplate.Attribute("SOrg").Value = template.SOrg;
                        subTemplate.Attribute("SUnit").Value = template.SUnit;
                        subTemplate.Attribute("STime").Value = template.STime;
                        subTemplate.Element("Position").Value = template.Position;
                        // An empty image string leaves the stored picture in place.
                        if (!string.IsNullOrEmpty(template.Base64Images))
                        {
                            subTemplate.Element("Base64Images").Value = template.Base64Images;
                        }

                        if (checkDefaultTemplate.Checked)
                        {
                            XElement signerProfile = xmlTemp.Descendants("SignerProfile").Single();
                            // The rename is already applied, so looking up the new name finds this
                            // same element's position.
                            var templateIndex = xmlTemp.Descendants("Template")
                                .Select((element, index) => new { Item = element, Index = index })
                                .Where(item => item.Item.Attribute("Name").Value == nameTemplate).Select(item => item.Index)
                                .First();
                            signerProfile.Attribute("DefaultTemplate").Value = templateIndex.ToString();
                        }
                        else
                        {
                            // Only this template's own default mark is cleared; another
                            // template's stays.
                            XElement signerProfile = xmlTemp.Descendants("SignerProfile").Single();
                            var templateIndex = xmlTemp.Descendants("Template").ToList().IndexOf(subTemplate);
                            if (signerProfile.Attribute("DefaultTemplate").Value == templateIndex.ToString())
                            {
                                signerProfile.Attribute("DefaultTemplate").Value = "-1";
                            }
                        }
                        // Reloading the combo after the save lists the new name if the template
                        // was renamed.
                        xmlTemp.Save(filePath);
                        loadNameTemplate();
                        MessageBox.Show("Cập nhật mẫu chữ ký thành công.", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        MessageBox.Show("Tên mẫu chữ ký đã tồn tại ", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            else
            {
                MessageBox.Show(@"Chưa đặt tên cho mẫu chữ ký ", "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Lưu Mẫu chữ ký mới
        /// </summary>
        /// <param name="nameTemplate"></param>
        /// <param name="img"></param>
        /// <param name="chucVu"></param>
        /// <returns></returns>
        private TemplatePDF GetTemplate(string nameTemplate, Image img, string chucVu)
        {
            // Builds a new template from the controls. Each flag defaults to "0" and becomes "1"
            // when its box is ticked. Position is the chucVu passed in.
            var template = new TemplatePDF();
            template.Name = nameTemplate;
            template.OrgProfile = "0";
            template.SLabel = "0";
            template.SEmail = "0";
            template.SOrg = "0";
            template.SUnit = "0";
            template.Position = chucVu;
            template.STime = "0";
            // This empty value is always replaced below, either by the encoded picture or by the
            // built-in logo.
            template.Base64Images = string.Empty;

            if (rdioImageAndText.Checked)
            {
                template.AppearanceMode = "0"; //hinh và text
            }
            if (rdioImage.Checked)
            {
                template.AppearanceMode = "1"; // hình
            }
            if (rdioText.Checked)
            {
                template.AppearanceMode = "2"; // text
            }

            if (checkCKToChuc.Checked)
            {
                template.OrgProfile = "1";
            }

            if (checkNhan.Checked)
            {
                template.SLabel = "1";
            }

            if (checkEmail.Checked)
            {
                template.SEmail = "1";
            }

            if (checkCoQuan.Checked)
            {
                template.SOrg = "1";
            }

            if (checkDonVi.Checked)
            {
                template.SUnit = "1";
            }

            if (checkThoiGianKy.Checked)
            {
                template.STime = "1";
            }

            // The picture is copied into a new Bitmap and re-encoded as PNG before Base64
            // encoding, so a JPG chosen by the user is stored as PNG.
            if (img != null)
            {
                using (Bitmap bmp = new Bitmap(img))
                using (MemoryStream ms = new MemoryStream())
                {
                    bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    byte[] bitmapData = ms.ToArray();
                    template.Base64Images = Convert.ToBase64String(bitmapData);
                }
            }
            else
            {
                // A new template with no picture stores the built-in logo string as it is.
                template.Base64Images = Base64File.Logox150;
            }
            return template;
        }
        /// <summary>
        /// Lưu Mẫu chữ ký (Cập nhật)
        /// </summary>
        /// <param name="nameTemplate"></param>
        /// <param name="img"></param>
        /// <param name="chucVu"></param>
        /// <returns></returns>
        private TemplatePDF GetTemplateEdit(string nameTemplate, Image img, string chucVu)
        {
            // Builds the same fields as GetTemplate, except that Base64Images is set only when
            // there is a picture. That lets the update path in btnSaveTemplate_Click keep the
            // stored image.
            var template = new TemplatePDF();
            template.Name = nameTemplate;
            template.OrgProfile = "0";
            template.SLabel = "0";
            template.SEmail = "0";
            template.SOrg = "0";
            template.SUnit = "0";
            template.Position = chucVu;
            template.STime = "0";
            if (rdioImageAndText.Checked)
            {
                template.AppearanceMode = "0"; //hinh và text
            }
            if (rdioImage.Checked)
            {
                template.AppearanceMode = "1"; // hình
            }
            if (rdioText.Checked)
            {
                template.AppearanceMode = "2"; // text
            }

            if (checkCKToChuc.Checked)
            {
                template.OrgProfile = "1";
            }

            if (checkNhan.Checked)
            {
                template.SLabel = "1";
            }

            if (checkEmail.Checked)
            {
                template.SEmail = "1";
            }

            if (checkCoQuan.Checked)
            {
                template.SOrg = "1";
            }

            if (checkDonVi.Checked)
            {
                template.SUnit = "1";
            }

            if (checkThoiGianKy.Checked)
            {
                template.STime = "1";
            }

            // The same PNG re-encoding as in GetTemplate.
            if (img != null)
            {
                using (Bitmap bmp = new Bitmap(img))
                using (MemoryStream ms = new MemoryStream())
                {
                    bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    byte[] bitmapData = ms.ToArray();
                    template.Base64Images = Convert.ToBase64String(bitmapData);
                }
            }
            return template;
        }



        /// <summary>
        /// Closes the form without saving pending template changes.
        /// </summary>
        private void btnCloseTemplate_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
