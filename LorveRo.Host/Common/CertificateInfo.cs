using System.Collections.Generic;
using System.Linq;

namespace LorveRo.Host.Common
{
    /// <summary>
    /// Information of the Certificate
    /// </summary>
    public class CertificateInfo
    {
        /// <summary>
        /// Number in List of Certificate
        /// </summary>
        public string STT { get; set; }
        /// <summary>
        /// Serial number of cert
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// The names of the people who owns this cert
        /// </summary>
        public string CN { get; set; }
        /// <summary>
        /// Name of the issuer
        /// </summary>
        public string IssuedBy { get; set; }
        /// <summary>
        /// Valid from
        /// </summary>
        public string ValidFrom { get; set; }
        /// <summary>
        /// Valid to
        /// </summary>
        public string ValidTo { get; set; }
        /// <summary>
        /// Base64 data of cert
        /// </summary>
        public string Base64 { get; set; }
        /// <summary>
        /// Identification number of the person
        /// </summary>
        public string UID { get; set; }
        /// <summary>
        /// Email of the person
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// Code of process(0: default, 1: authentication)
        /// </summary>
        public int Code { get; set; }
        /// <summary>
        /// Message when process successsful(ex: error message when authentication failed)
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// Information of the Certificate 2
    /// </summary>
    public class CertificateInfo2
    {
        /// <summary>
        /// Number in List of Certificate
        /// </summary>
        public string STT { get; set; }
        /// <summary>
        /// Serial number of cert
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// The names of the people who owns this cert
        /// </summary>
        public string CN { get; set; }
        /// <summary>
        /// Name of the issuer
        /// </summary>
        public string IssuedBy { get; set; }
        /// <summary>
        /// Valid from
        /// </summary>
        public string ValidFrom { get; set; }
        /// <summary>
        /// Valid to
        /// </summary>
        public string ValidTo { get; set; }
        /// <summary>
        /// Base64 data of cert
        /// </summary>
        public string Base64 { get; set; }
        /// <summary>
        /// Identification number of the person
        /// </summary>
        public string UID { get; set; }
        /// <summary>
        /// Email of the person
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// Code of process(0: default, 1: authentication)
        /// </summary>
        public int Code { get; set; }
        /// <summary>
        /// Message when process successsful(ex: error message when authentication failed)
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Status Token
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// Description login token
        /// </summary>
        public string Description { get; set; }
    }

    /// <summary>
    /// Reduced certificate view that has only identity and validity and no Base64 data or contact
    /// fields. Validity dates are strings, so compare them only after parsing.
    /// </summary>
    public class CertificateInfoRA
    {
        /// <summary>
        /// Number in List of Certificate
        /// </summary>
        public string STT { get; set; }
        /// <summary>
        /// Serial number of cert
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// The names of the people who owns this cert
        /// </summary>
        public string CN { get; set; }
        /// <summary>
        /// Name of the issuer
        /// </summary>
        public string IssuedBy { get; set; }
        /// <summary>
        /// Valid from
        /// </summary>
        public string ValidFrom { get; set; }
        /// <summary>
        /// Valid to
        /// </summary>
        public string ValidTo { get; set; }
    }
}
