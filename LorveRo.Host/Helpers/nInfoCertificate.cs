using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace LorveRo.Host.Helpers
{
    /// <summary>
    /// Reads single fields out of a certificate or its subject text. Each returns "" when the
    /// field is absent.
    /// </summary>
    public class nInfoCertificate
    {
        /// <summary>
        /// The subject's UID attribute (OID 0.9.2342.19200300.100.1.1), e.g. MST:0101234567.
        /// </summary>
        public string fX509GetUID(X509Certificate2 cert)
        {
            return SubjectValue(cert.Subject, "UID|OID\\.0\\.9\\.2342\\.19200300\\.100\\.1\\.1");
        }

        public string GetUID(X509Certificate2 cert)
        {
            return fX509GetUID(cert);
        }

        public string getEmailCertificate(X509Certificate2 cert)
        {
            return cert.GetNameInfo(X509NameType.EmailName, false) ?? "";
        }

        public string getOUCertificate(string subject)
        {
            return SubjectValue(subject, "OU");
        }

        public string getOCertificate(string subject)
        {
            return SubjectValue(subject, "O");
        }

        /// <summary>
        /// The first value of the named attribute in a subject such as "CN=A, OU=B, O=C", without
        /// the quotes that surround values holding commas.
        /// </summary>
        private static string SubjectValue(string subject, string names)
        {
            Match match = Regex.Match(subject, "(?:^|,)\\s*(?:" + names + ")=(\"(?:[^\"]|\"\")*\"|[^,]*)");
            if (!match.Success)
            {
                return "";
            }
            string value = match.Groups[1].Value.Trim();
            return value.StartsWith("\"") ? value.Substring(1, value.Length - 2).Replace("\"\"", "\"") : value;
        }
    }
}
