namespace LorveRo.Host.Common
{
    /// <summary>
    /// Tax XML signing request. TagPath gives the path to the node that is signed.
    /// </summary>
    public class XmlSignInfo_Tax_NTK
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
        /// Path of the node to be signed
        /// </summary>
        public string TagPath { get; set; }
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
