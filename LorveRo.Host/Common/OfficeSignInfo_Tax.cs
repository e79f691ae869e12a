using System.IO;

namespace LorveRo.Host.Common
{
    /// <summary>
    /// Signing request for a tax filing file of any supported type. FileType picks the format and
    /// the decoded bytes of FileData are written to disk.
    /// </summary>
    public class OfficeSignInfo_Tax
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
            // Throws on null or malformed Base64 data. WriteAllBytes overwrites an existing file
            // without asking.
            File.WriteAllBytes(path, System.Convert.FromBase64String(this.FileData));
            return true;
        }

        /// <summary>
        /// Writes FileData under a name built from FilePath. Returns false only when FileData is
        /// null; other failures surface as exceptions.
        /// </summary>
        internal bool Save()
        {
            // A null FileData means there is nothing to save, so the method returns false and does
            // not throw.
            if (this.FileData != null)
            {
                // Get file name
                string FileName = Path.GetFileName(this.FilePath);
                // Parse the full path of output file
                string FullName = Path.Combine(Path.GetDirectoryName(this.FilePath), System.DateTime.Now.ToString("HHmm") + "signed_" + FileName);
                // The file goes beside FilePath. Example: FilePath "C:\in\a.xml" at 14:05 gives
                // "C:\in\1405signed_a.xml". The same name within one minute overwrites the earlier
                // file.
                if (this.Save(FullName) == true)
                    return true;
            }
            return false;
        }
    }
}
