/*
 * Copies every certificate in the current user's personal (My) store into a new list. The store is
 * opened read-only and closed in the finally block even when enumeration throws, and any exception
 * reaches the caller unchanged.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace LorveRo.Core
{
    public class GetListCert
    {
        public List<X509Certificate2> CurrentUserCert()
        {
            List<X509Certificate2> listResult = new List<X509Certificate2>();
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                foreach (X509Certificate2 item in store.Certificates)
                {
                    listResult.Add(item);
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                store.Close();
            }
            return listResult;
            
        }
    }
}
