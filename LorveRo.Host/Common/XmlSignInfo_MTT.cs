namespace LorveRo.Host.Common
{
    /// <summary>
    /// XML signing request naming both the signature tag and the node to be signed.
    /// </summary>
    public class XmlSignInfo_MTT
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
        /// Tag of the node will be signed
        /// </summary>
        public string NodeSignature { get; set; }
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
