using System;
using System.IO;

namespace LorveRo.Host.Common
{
    /// <summary>
    /// Tax XML signing request. NodeId selects the element to sign and the bytes of FileData are
    /// written to disk.
    /// </summary>
    public class XmlSignInfo_Tax
    {
        /// <summary>
        /// Base64 data of the file
        /// </summary>
        public string FileData { get; set; }
        /// <summary>
        /// The file path
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// The file path of saving file
        /// </summary>
        public string FilePathSave { get; set; }
        /// <summary>
        /// The file type (0:All, 1:XML, 2:PDF, 3: HTML, 4: XLS, 5: XLSX, 6: DOC, 7: DOCX, 8: DOCM)
        /// </summary>
        public int FileType { get; set; }
        /// <summary>
        /// Serial of certificate for signing
        /// </summary>
        public string CertSerial { get; set; }
        /// <summary>
        /// Id of node will be signed
        /// </summary>
        public string NodeId { get; set; }
        /// <summary>
        /// Status(New:1, Signed:2, Error :3)
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// Error code of sign action(-1: Chưa đăng nhập hoặc chưa chọn chứng thư số; -2: Lỗi ký số không xác định; -3: File type is invalid)
        /// </summary>
        public int ErrorCode { get; set; }
        /// <summary>
        /// Info of the error
        /// </summary>
        public string ErrorDetail { get; set; }

        /// <summary>
        /// Save file
        /// </summary>
        /// <param name="path">Full path to save file</param>
        public bool Save(string path)
        {
            // Throws on null or malformed Base64 data and overwrites any existing file.
            File.WriteAllBytes(path, System.Convert.FromBase64String(this.FileData));
            return true;
        }

        /// <summary>
        /// Unlike OfficeSignInfo_Tax, the name is taken from FilePathSave. The file is written in
        /// FilePathSave's folder as HHmm + "signed_" + name.
        /// </summary>
        internal bool Save()
        {
            if (this.FileData != null)
            {
                // Get file name
                string FileName = Path.GetFileName(this.FilePathSave);
                // Parse the full path of output file
                string FullName = Path.Combine(Path.GetDirectoryName(this.FilePathSave), System.DateTime.Now.ToString("HHmm") + "signed_" + FileName);
                // Saves made in the same minute with the same name overwrite each other.
                if (this.Save(FullName) == true)
                    return true;
            }
            return false;
        }
    }
}
