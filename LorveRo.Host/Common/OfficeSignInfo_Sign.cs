/*
 * Holds a Base64 file, its signed data and certificate serial, with a status, error code and error
 * detail.
 */
namespace LorveRo.Host.Common
{
    public class OfficeSignInfo_Sign
    {
        public string FileData { get; set; }
        public string DataSigned { get; set; }
        public string CertSerial { get; set; }
        public int Status { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorDetail { get; set; }
    }
}
