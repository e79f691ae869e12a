namespace LorveRo.Host.Common
{
    /// <summary>
    /// E-invoice XML signing request with explicit signature and signer nodes.
    /// </summary>
    public class XmlSignInfo_Bill78
    {
        /// <summary>
        /// Certificate Serial
        /// </summary>
        public string CertSerial { get; set; }
        /// <summary>
        /// XML Data
        /// </summary>
        public string XmlData { get; set; }
        /// <summary>
        /// Date of signature
        /// </summary>
        public string SignDate { get; set; }
        /// <summary>
        /// Tag of signature in XML file
        /// </summary>
        public string TagSign { get; set; }
        /// <summary>
        /// Node that receives the signature, as in XmlSignInfo_MTT.
        /// </summary>
        public string NodeSignature { get; set; }
        public string TagSigner { get; set; }
        /// <summary>
        /// Status(0: Error, 1: Success)
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// Message when status = 0
        /// </summary>
        public string Message { get; set; }
    }
}
