/*
 * Signs Office documents with a certificate from the current user's store, which is either passed
 * in or picked once by serial number in the constructor. OfficeSignature works on file paths, so
 * the base64 overloads round-trip the document through two temp files: they decode into an input
 * file, sign into an output file, read that file back, re-encode it and delete both files.
 * SignOfficeLink writes a signed copy of a file on disk, and SignOfficeFolder runs it over every
 * .docx, .xlsx and .pptx in a directory tree. When the constructor found no certificate, the
 * methods that rely on it write a user message into the ref parameter instead of signing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using LorveRoLib.Office;
using System.Collections;
using log4net;
using LorveRo.Core.Common;

using LorveRoLib.Certificates;

namespace LorveRo.Core.Sign
{
    public class OfficeSign
    {
        /// <summary>
        /// One logger is shared by all instances, named after the class's short name.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(typeof(OfficeSign).Name);
        private readonly string subjectName;
        /// <summary>
        /// Stays null when no store certificate matches the serial or reading its name fails. Each
        /// method that signs with it checks for null first.
        /// </summary>
        private X509Certificate2 cert = null;

        public OfficeSign(string serialCert)
        {

            // The constructor that takes only a StoreLocation opens the personal (My) store, the
            // same store GetListCert reads.
            X509Store store = new X509Store(StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            X509Certificate2Collection coll = store.Certificates;
            // Because validOnly is true, Find returns only certificates that pass chain
            // validation. An expired or untrusted certificate with the right serial therefore
            // leaves cert null.
            X509Certificate2Collection fcollection = coll.Find(X509FindType.FindBySerialNumber, serialCert, true);
            foreach (var item in fcollection)
            {
                // Re-checks the serial with an exact string comparison on top of Find. If several
                // certificates pass, the last one enumerated is the one kept.
                if (item.SerialNumber == serialCert)
                {
                    try
                    {
                        cert = item;
                        // If reading the subject's simple name throws, the catch resets cert to
                        // null, so the instance behaves as if no certificate had been found.
                        subjectName = cert.GetNameInfo(X509NameType.SimpleName, false);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Find Certificate Error: " + ex);
                        cert = null;
                    }
                }
                
            }
            store.Close();
            
        }


        /// <summary>
        /// On success, certsign receives the certificate actually used. message is written only
        /// when no certificate was loaded; signing failures are logged and rethrown instead.
        /// </summary>
        public string SignOfficeBase64(string fileData, ref string message,ref X509Certificate2 certsign)
        {

            if (cert != null)
            {
                string path = Path.GetTempPath();
                // Input and output get separate GUID names in the temp folder, with no extension,
                // so concurrent calls cannot overwrite each other's files.
                string id = path + Guid.NewGuid().ToString();
                string outputFiled = path + Guid.NewGuid().ToString();

                try
                {
                    // Invalid base64 throws FormatException here. The catch still deletes both
                    // paths, and File.Delete does nothing when a file was never created.
                    File.WriteAllBytes(id, Convert.FromBase64String(fileData));

                    OfficeSignature officeSignature = new OfficeSignature();
                    officeSignature.DigitalSignatureCertificate = cert;
                    officeSignature.ApplyDigitalSignature(id, outputFiled);

                    byte[] updatedFileData = File.ReadAllBytes(outputFiled);
                    string strBase64 = Convert.ToBase64String(updatedFileData);


                    // Both temp files are removed before returning, so only the base64 result
                    // leaves the method.
                    File.Delete(id);
                    File.Delete(outputFiled);
                    certsign = cert;
                    return strBase64;
                }
                catch (Exception ex)
                {
                    _logger.Error("Sign Office  Error 1: " + ex);
                    File.Delete(id);
                    File.Delete(outputFiled);
                    throw;
                }
            }
            // Reached only when cert is null. The caller gets null plus a Vietnamese "certificate
            // not found, please check again" message.
            message = "Không tìm thấy chứng thư số. Vui lòng kiểm tra lại";
            _logger.Error("Sign Office SolnoRex: Certificate not found.");
            
            return null;
            
        }


        /// <summary>
        /// Same temp-file pipeline, but the certificate comes from the caller, so the stored cert
        /// plays no part. message is never written; failures surface as rethrown exceptions after
        /// cleanup.
        /// </summary>
        public string SignOfficeBase64(string fileData, X509Certificate2 x509, ref string message)
        {
            string path = Path.GetTempPath();
            string id = path + Guid.NewGuid().ToString();
            string outputFiled = path + Guid.NewGuid().ToString();

            try
            {
                File.WriteAllBytes(id, Convert.FromBase64String(fileData));

                OfficeSignature officeSignature = new OfficeSignature();
                officeSignature.DigitalSignatureCertificate = x509;
                officeSignature.ApplyDigitalSignature(id, outputFiled);

                byte[] updatedFileData = File.ReadAllBytes(outputFiled);
                string strBase64 = Convert.ToBase64String(updatedFileData);

                File.Delete(id);
                File.Delete(outputFiled);
                return strBase64;
            }
            catch (Exception ex)
            {
                _logger.Error("Sign Office  Error 2: " + ex);
                File.Delete(id);
                File.Delete(outputFiled);
                throw;
            }
        }

        /// <summary>
        /// Signs a file on disk and returns the path of the signed copy, leaving the source file as
        /// it is. For example, C:\docs\a.docx signed at 14:05 becomes C:\docs\a_1405_signed.docx,
        /// or D:\out\a_1405_signed.docx when savePath is D:\out. The HHmm stamp has minute
        /// resolution, so two signings of one file within the same minute target the same output
        /// name.
        /// </summary>
        public string SignOfficeLink(string linkFileData, string savePath, ref string message)
        {

            if (cert != null)
            {
                try
                {
                    string outPutFile = "";
                    // nếu savepath không tồn tại thì lưu thư mục cũ
                    if (string.IsNullOrEmpty(savePath))
                    {
                        outPutFile = Path.Combine(Path.GetDirectoryName(linkFileData), Path.GetFileNameWithoutExtension(linkFileData) + "_" + DateTime.Now.ToString("HHmm") + "_signed" + Path.GetExtension(linkFileData));
                    }
                    else
                    {
                        // savePath is joined to the file name with a literal backslash.
                        outPutFile = savePath + "\\" + Path.GetFileNameWithoutExtension(linkFileData) + "_" + DateTime.Now.ToString("HHmm") + "_signed" + Path.GetExtension(linkFileData);
                    }
                    new OfficeSignature { DigitalSignatureCertificate = cert }.ApplyDigitalSignature(linkFileData, outPutFile);
                    return outPutFile;

                }
                catch (Exception ex)
                {
                    _logger.Error("Sign Office SolnoRex Error: " + ex);
                    throw;
                }
            }
            else
            {
                message = "Không tìm thấy chứng thư số. Vui lòng kiểm tra lại";
                _logger.Error("Sign Office SolnoRex: Certificate not found.");
                return null;
            }

        }


        /// <summary>
        /// Returns 0 when at least one matching file was found and all of them were signed, and 1
        /// otherwise. Any exception, including one rethrown by SignOfficeLink, stops the loop and
        /// puts the exception text into message. Files signed before that point keep their signed
        /// copies.
        /// </summary>
        public int SignOfficeFolder(string linkFileData, string savePath, ref string message)
        {
            int code = 1;
            if (cert != null)
            {
                try
                {
                    // GetFiles accepts a single pattern, so the three extensions are split on ';'
                    // and searched one by one through all subdirectories, with results gathered in
                    // one list.
                    string strListFile = "*.docx;*.xlsx;*.pptx";
                    string[] listFile = strListFile.Split(';');
                    ArrayList filesArray = new ArrayList();
                    DirectoryInfo folder = new DirectoryInfo(linkFileData);
                    foreach (string filter in listFile)
                    {
                        filesArray.AddRange(folder.GetFiles(filter, SearchOption.AllDirectories));
                    }
                    FileInfo[] fileList = (FileInfo[])filesArray.ToArray(typeof(FileInfo));
                    foreach (FileInfo file in fileList)
                    {
                        // The returned output path is ignored. SignOfficeLink writes message only
                        // when cert is null, which cannot happen inside this branch.
                        SignOfficeLink(file.FullName, savePath, ref message);
                    }
                    // An empty folder, or one with no matching files, leaves code at 1 and sets a
                    // not-found message.
                    if (fileList.Length > 0)
                    {
                        code = 0;
                    }
                    else
                    {
                        message = "Không tìm thấy file Xml trong thư mục";
                    }
                    return code;
                }
                catch (Exception ex)
                {
                    _logger.Error("Sign Office Folder SolnoRex Error: " + ex);
                    message = "Lỗi trong quá trình ký. Vui lòng thử lại: " + ex.Message;
                    return code;
                }
            }
            else
            {
                message = "Không tìm thấy chứng thư số. Vui lòng kiểm tra lại";
                _logger.Error("Sign Office Folder SolnoRex: Certificate not found.");
                return code;
            }

        }


    }
}
