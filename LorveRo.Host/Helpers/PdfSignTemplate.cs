/*
 * Builds the visible PDF signature text from the flag strings of a TemplatePDF and the signing
 * certificate, and reads the timestamp server setting from an XML file in the user's application
 * data folder. A flag is on only when it equals "1"; SLabel is also tested against "0", which
 * changes which captions appear. Lines are joined with Environment.NewLine, while the unit and the
 * organization are appended after commas.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using LorveRo.Host.Common;

namespace LorveRo.Host.Helpers
{
    public class PdfSignTemplate
    {
        /// <summary>
        /// The visible signature text for a template, by the rules frm_PDFSigningOptions uses for
        /// its preview, with signDate (now when empty) as the time. A template without a Name
        /// gives the signer line and the time line.
        /// </summary>
        public string GetTextSignature(TemplatePDF TemplatePDF, X509Certificate2 x509, string signDate)
        {
            // signDate is used as given, without parsing. Only a null or empty value makes it the
            // current local time in dd-MM-yyyy HH:mm:ss.
            string time = string.IsNullOrEmpty(signDate) ? DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss") : signDate;
            string cn = x509.GetNameInfo(X509NameType.SimpleName, false);
            string text = LabelSignTemplate.lblNhan_NguoiKy_Sign + cn;
            // With no template, or no Name, every flag is skipped and the result is exactly two
            // lines: the signer caption with the name, then the time caption with the time.
            if (TemplatePDF == null || TemplatePDF.Name == null)
            {
                return text + Environment.NewLine + LabelSignTemplate.lblNhan_ThoiGianKy_Sign + time;
            }

            // All three fields are read whatever the flags say. An empty result is skipped by the
            // != "" tests below.
            nInfoCertificate info = new nInfoCertificate();
            string email = info.getEmailCertificate(x509);
            string unit = info.getOUCertificate(x509.Subject);
            string organization = info.getOCertificate(x509.Subject);
            bool orgProfile = TemplatePDF.OrgProfile == "1";
            bool captions = TemplatePDF.SLabel == "1";
            // With OrgProfile on, the first line is rebuilt as the caption (dropped only when
            // SLabel is "0"), then the name, then the unit and organization if their flags allow,
            // for example caption + "CN,Unit,Org".
            if (orgProfile)
            {
                text = (TemplatePDF.SLabel == "0" ? "" : LabelSignTemplate.lblTCNhan_Sign) + cn;
                if (TemplatePDF.SUnit == "1" && unit != "")
                {
                    text = text + "," + unit;
                }
                if (TemplatePDF.SOrg == "1" && organization != "")
                {
                    text = text + "," + organization;
                }
            }
            // An SLabel that is neither "1" nor "0", such as null, stops here. The result is only
            // the first line: the signer line, or the organization line when OrgProfile is on.
            if (!captions && TemplatePDF.SLabel != "0")
            {
                return text;
            }
            // Past this point SLabel is "1" or "0". With "0" and no OrgProfile, the first line
            // becomes the bare name without its caption.
            if (!captions && !orgProfile)
            {
                text = cn;
            }
            if (TemplatePDF.SEmail == "1" && email != "")
            {
                text = text + Environment.NewLine + (captions ? LabelSignTemplate.lblNhan_Email_Sign : "") + email;
            }
            // The separate unit line is off when SUnit is not "1", or when captions and OrgProfile
            // are both on.
            bool unitLine = TemplatePDF.SUnit == "1" && !(captions && orgProfile);
            if (unitLine && unit != "")
            {
                text = text + Environment.NewLine + (captions ? LabelSignTemplate.lblNhan_CoQuan_Sign : "") + unit;
            }
            // The organization follows the unit after a comma. If the unit is empty but the unit
            // line applies, no unit line is added and ",organization" ends the previous line
            // instead.
            if (unitLine && TemplatePDF.SOrg == "1" && organization != "")
            {
                text = text + "," + organization;
            }
            if (!string.IsNullOrEmpty(TemplatePDF.Position))
            {
                text = text + Environment.NewLine + (captions ? LabelSignTemplate.lblNhan_ChucVu_Sign : "") + TemplatePDF.Position;
            }
            if (TemplatePDF.STime == "1")
            {
                // Without captions the time still gets a caption, lbl_ThoiGianKy, while the other
                // lines go bare.
                text = text + Environment.NewLine + (captions ? LabelSignTemplate.lblNhan_ThoiGianKy_Sign : LabelSignTemplate.lbl_ThoiGianKy) + time;
            }
            return text;
        }

        /// <summary>
        /// The timestamp server address of the settings file when it is switched on, else "".
        /// </summary>
        public string GetTSAConfig()
        {
            string appdataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // This throws when the file is missing or not XML. Single throws unless there is
            // exactly one SignTSA element, and a missing use or url child gives a
            // NullReferenceException.
            XElement element = XDocument.Load(Path.Combine(appdataPath, ConfigFile.fTSA)).Descendants("SignTSA").Single();
            return element.Element("use").Value == "1" ? element.Element("url").Value : "";
        }
    }
}
