using System;

namespace LorveRo.Host.Common
{
    /// <summary>
    /// General PDF signing request with full control of appearance: custom text, image, template,
    /// color, font size and timestamp server. It reports its result through Description rather than
    /// an ErrorCode.
    /// </summary>
    public class PdfSignInfo_Sign
    {
        /// <summary>
        /// Base64 data of PDF file for signing.
        /// </summary>
        public string FileData { get; set; }
        /// <summary>
        /// Serial of certificate for signing
        /// </summary>
        public string CertSerial { get; set; }
        /// <summary>
        /// Date of signature
        /// </summary>
        public string SignDate { get; set; }
        /// <summary>
        /// Name of the signature field
        /// </summary>
        public string FieldName { get; set; }
        /// <summary>
        /// Page number of PDF file for signing (-1: A new page or first page)
        /// </summary>
        public int Page { get; set; }
        /// <summary>
        /// Position X (0~100) of the signature on that page
        /// </summary>
        public int PX { get; set; }
        /// <summary>
        /// Position Y (0~100) of the signature on that page
        /// </summary>
        public int PY { get; set; }
        /// <summary>
        /// Width (0~100) of the signature on that page
        /// </summary>
        public int PW { get; set; }
        /// <summary>
        /// Height (0~100) of the signature on that page
        /// </summary>
        public int PH { get; set; }
        /// <summary>
        /// Type of the signature (0: Only Signature Text; 1: Only Picture; 2: Signature Text + Picture)
        /// </summary>
        public int TypeSign { get; set; }
        /// <summary>
        /// Base64 data of the signed PDF file
        /// </summary>
        public string FileDataSigned { get; set; }
        /// <summary>
        /// Status (New: 1, Signed: 2, Error: 3)
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// Status detail of signing action
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Info of the error
        /// </summary>
        public string ErrorDetail { get; set; }
        /// <summary>
        /// Base64 data of certificate
        /// </summary>
        public string Base64Certificate { get; set; }
        /// <summary>
        /// Signature Text with user-defined content
        /// </summary>
        public string SignatureText { get; set; }
        /// <summary>
        /// Base64 data of image insert on signature
        /// </summary>
        public string Base64Image { get; set; }
        /// <summary>
        /// Display template for signature
        /// </summary>
        public int SignTemplate { get; set; }
        /// <summary>
        /// Visible state of sign border (0: hide, 1: shown)
        /// </summary>
        public int SignatureBorder { get; set; }
        /// <summary>
        /// The string of RGB color (ex: #000000) will be changed if font color changed
        /// </summary>
        public string SignatureTextColor { get; set; }
        /// <summary>
        /// Font size of Signature
        /// </summary>
        public float FontSize { get; set; }
        /// <summary>
        /// URL of TimeStamp
        /// </summary>
        public string TSAUrl { get; set; }
    }
}
