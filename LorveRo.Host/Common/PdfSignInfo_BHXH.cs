using System;

namespace LorveRo.Host.Common
{
    /// <summary>
    /// Signing request for a social insurance PDF. Placement values PX, PY, PW and PH are
    /// percentages of the page (0~100), not points.
    /// </summary>
    public class PdfSignInfo_BHXH
    {
        /// <summary>
        /// Base64 data of PDF file for signing.
        /// </summary>
        public string FileData { get; set; }
        /// <summary>
        /// Tax code (Mã số thuế)
        /// </summary>
        public string MST { get; set; }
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
        /// Error code of sign action(-1: Chưa đăng nhập hoặc chưa chọn chứng thư số; -2: Lỗi ký số không xác định; -3: File type is invalid)
        /// </summary>
        public int ErrorCode { get; set; }
        /// <summary>
        /// Info of the error
        /// </summary>
        public string ErrorDetail { get; set; }
        /// <summary>
        /// Base64 data of certificate
        /// </summary>
        public string Base64Certificate { get; set; }
        /// <summary>
        /// Visible state of sign border (0: hide, 1: shown)
        /// </summary>
        public int SignatureBorder { get; set; }
     
    }
}
