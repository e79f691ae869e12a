/*
 * Looks up certificates in the current user's personal (My) store, either by serial number or by
 * subject name. Each method opens the store with OpenExistingOnly, runs one or more Find calls,
 * then returns or copies the matches, and closes the store in a finally block whether the lookup
 * succeeds or not. An exception raised inside the try is logged through the shared static logger
 * and becomes a null return, so callers must tell null (failure) apart from an empty result (no
 * match).
 */
using log4net;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace LorveRo.Core.Common
{
    public class DigitalCertificateInfo
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Splits serial on semicolons and runs one Find per piece with validOnly true, so only
        /// certificates that pass chain validation come back. For example, "01AB;02CD" yields the
        /// matches for both serials in that order, and a serial listed twice adds its certificate
        /// twice. A null serial throws at Split, before the try, so that exception reaches the
        /// caller unlogged.
        /// </summary>
        public static List<X509Certificate2> GetListCert(string serial)
        {
            string[] serials = serial.Split(';');
            List<X509Certificate2> lstCerFulls = new List<X509Certificate2>();
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.OpenExistingOnly);
                foreach (string serialNumber in serials)
                {
                    X509Certificate2Collection collection = store.Certificates.Find(X509FindType.FindBySerialNumber, serialNumber, true);
                    foreach (X509Certificate2 _cert in collection)
                    {
                        lstCerFulls.Add(_cert);
                    }
                }
                return lstCerFulls;
            }
            catch (System.Exception ex)
            {
                _logger.Error("Get List Certificates From Store " + ex);
                return null;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// The loop keeps the last certificate the serial search finds. With no match it returns
        /// the empty X509Certificate2 created up front rather than null, so a null check alone will
        /// not detect a missing certificate.
        /// </summary>
        public static X509Certificate2 GetCert(string serial)
        {
            X509Certificate2 cerFull = new X509Certificate2();
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.OpenExistingOnly);
                X509Certificate2Collection collection = store.Certificates.Find(X509FindType.FindBySerialNumber, serial, true);
                foreach (X509Certificate2 _cert in collection)
                {
                    cerFull = _cert;
                }
                return cerFull;
            }
            catch (System.Exception ex)
            {
                _logger.Error("Get Certificates From Store " + ex);
                return null;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// When mst is given, this searches by subject name (a substring match, validOnly false);
        /// otherwise it passes an empty issuer-name string. The collection is handed back as found,
        /// after the store has been closed in finally.
        /// </summary>
        public static X509Certificate2Collection GetCertificatesFromStore(bool validonly, string mst)
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.OpenExistingOnly);
                X509Certificate2Collection collection;
                if (!string.IsNullOrEmpty(mst))
                {
                    collection = store.Certificates.Find(X509FindType.FindBySubjectName, mst, false);
                }
                else
                {
                    collection = store.Certificates.Find(X509FindType.FindByIssuerName, "", false);
                }


                return collection;
            }
            catch (System.Exception ex)
            {
                _logger.Error("Get Certificates From Store " + ex);
                return null;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Runs the same search as GetCertificatesFromStore but copies the matches into a List,
        /// which is empty when nothing matches.
        /// </summary>
        public static List<X509Certificate2> GetListCert2(string mst)
        {
            List<X509Certificate2> serial = new List<X509Certificate2>();
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.OpenExistingOnly);
                X509Certificate2Collection collection;
                if (!string.IsNullOrEmpty(mst))
                {
                    collection = store.Certificates.Find(X509FindType.FindBySubjectName, mst, false);
                }
                else
                {
                    collection = store.Certificates.Find(X509FindType.FindByIssuerName, "", false);
                }

                foreach (X509Certificate2 _cert in collection)
                {
                    serial.Add(_cert);
                }
                return serial;
            }
            catch (System.Exception ex)
            {
                _logger.Error("Get List Certificates From Store " + ex);
                return null;
            }
            finally
            {
                store.Close();
            }
        }

    }
}
