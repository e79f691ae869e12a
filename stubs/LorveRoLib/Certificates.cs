// Stand-in for the maker's signing library (LorveRoLib): certificate status checks, rebuilt from
// the callers in LorveRo.Core and LorveRo.Host on the framework's X509Chain.
using System;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace LorveRoLib
{
    public enum HashAlgorithm
    {
        SHA1,
        SHA256
    }
}

namespace LorveRoLib.Certificates
{
    public enum VerificationType
    {
        OnlyCheckCertificateExpire,
        Localtime,
        LocalTime = Localtime,
        OnlyCheckCertificateRevocation,
        FullCheckCertificateExpireAndRevocation,
        OCSP,
        OnlineOCSP,
        CRL,
        OnlineCRL,
        OfflineCRL
    }

    public enum CertificateStatus
    {
        Valid,
        Ok = Valid,
        VALID = Valid,
        Expired,
        EXPIRED = Expired,
        Revoked,
        REVOKED = Revoked,
        Revocation = Revoked,
        CouldNotCheckRevocationStatus,
        OCSPError = CouldNotCheckRevocationStatus,
        Exception = CouldNotCheckRevocationStatus,
        INVALID = CouldNotCheckRevocationStatus,
        OCSPUnknown,
        OCSPUrlNotFound,
        OCSPNoResponse,
        OCSPNotSupported,
        CertificateNoRevocationList,
        Unknowned
    }

    public static class DigitalCertificate
    {
        /// <summary>
        /// Checks the validity dates, then, for the revocation types, builds the certificate's
        /// chain (offline for OfflineCRL, online for the others). detail gets the chain's status
        /// text.
        /// </summary>
        public static CertificateStatus VerifyDigitalCertificate(X509Certificate2 certificate, VerificationType type, ref string detail)
        {
            DateTime now = DateTime.Now;
            if (now < certificate.NotBefore || now > certificate.NotAfter)
            {
                detail = "Certificate is outside its validity period";
                return CertificateStatus.Expired;
            }
            if (type == VerificationType.OnlyCheckCertificateExpire || type == VerificationType.Localtime)
            {
                detail = "";
                return CertificateStatus.Valid;
            }

            X509Chain chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = type == VerificationType.OfflineCRL ? X509RevocationMode.Offline : X509RevocationMode.Online;
            chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
            chain.Build(certificate);

            StringBuilder text = new StringBuilder();
            X509ChainStatusFlags flags = X509ChainStatusFlags.NoError;
            foreach (X509ChainStatus status in chain.ChainStatus)
            {
                flags |= status.Status;
                text.Append(status.Status).Append(' ');
            }
            detail = text.Length > 0 ? text.ToString().Trim() : "Good";

            if (flags == X509ChainStatusFlags.NoError)
            {
                return CertificateStatus.Valid;
            }
            if ((flags & X509ChainStatusFlags.Revoked) != 0)
            {
                return CertificateStatus.Revoked;
            }
            if ((flags & X509ChainStatusFlags.NotTimeValid) != 0)
            {
                return CertificateStatus.Expired;
            }
            return CertificateStatus.CouldNotCheckRevocationStatus;
        }
    }
}
