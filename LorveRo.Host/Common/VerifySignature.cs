/*
 * Carries the results of checking one signature as strings: its name, status and detail, file
 * integrity, signer and TSA certificate status, sign and check dates, and both certificates in
 * Base64.
 */
namespace LorveRo.Host.Common
{
    /// <summary>
    /// Information of the signature
    /// </summary>
    public class VerifySignature
    {
        public string FileData { get; set; }
        public int Status { get; set; }
        public string SignatureName { get; set; }
        public string SignatureStatus { get; set; }
        public string SignatureDetail { get; set; }
        public string FileIntegrity { get; set; }
        public string CertificateStatus { get; set; }
        public string CertificateTSAStatus { get; set; }
        public string SignDate { get; set; }
        public string CheckDate { get; set; }
        public string Base64Certificate { get; set; }
        public string Base64CertificateTSA { get; set; }
    }
}
