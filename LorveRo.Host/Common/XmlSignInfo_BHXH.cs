namespace LorveRo.Host.Common
{
    /// <summary>
    /// XML signing request for social insurance. TagSign locates the signature and TagSignName
    /// names the node. Status here is 0 or 1, unlike the 1/2/3 codes of the file requests.
    /// </summary>
    public class XmlSignInfo_BHXH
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
        /// Name of the signature node
        /// </summary>
        public string TagSignName { get; set; }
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
