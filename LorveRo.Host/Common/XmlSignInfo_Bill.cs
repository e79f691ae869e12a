using System;

namespace LorveRo.Host.Common
{
    /// <summary>
    /// XML signing request for an e-invoice. TypeID chooses whether the target is found by tag (0)
    /// or by XPath (1).
    /// </summary>
    public class XmlSignInfo_Bill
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
        /// Type of sign: 0: Tagsign, 1: XPath sign
        /// </summary>
        public int TypeID { get; set; }
        /// <summary>
        /// Status(0: Error, 1: Success)
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// Message when status = 0
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// XML data prepared for signing, sent as Base64, with a 0/1 Status.
    /// </summary>
    public class SignDataPre
    {
        /// <summary>
        /// Certificate Serial
        /// </summary>
        public string CertSerial { get; set; }
        /// <summary>
        /// Base64 data of the XML content
        /// </summary>
        public string XmlData { get; set; }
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
