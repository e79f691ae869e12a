/*
 * Carries a file as Base64 with its certificate serial, status, description and signed result;
 * Save writes FileData to disk.
 */
using System;
using System.IO;

namespace LorveRo.Host.Common
{
    public class OfficeSignInfo_Book
    {
        public int Status { get; set; }
        public string Description { get; set; }
        public string FileData { get; set; }
        public string CertSerial { get; set; }
        public string FileDataSigned { get; set; }

        /// <summary>
        /// Decodes only FileData, never FileDataSigned; null or bad Base64 throws rather than
        /// returning false.
        /// </summary>
        public bool Save(string path)
        {
            File.WriteAllBytes(path, Convert.FromBase64String(FileData));
            return true;
        }
    }
}
