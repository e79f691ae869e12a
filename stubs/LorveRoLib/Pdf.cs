// Stand-in for the maker's signing library (LorveRoLib): PDF signing and signature reading,
// rebuilt from the callers in LorveRo.Core and LorveRo.Host on iTextSharp.LGPLv2.Core and
// BouncyCastle. The CMS signature is made with the certificate's own private key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.util;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Org.BouncyCastle.Security;
using BcX509Certificate = Org.BouncyCastle.X509.X509Certificate;
using PdfSignatureDictionary = iTextSharp.text.pdf.PdfSignature;
using Rectangle = iTextSharp.text.Rectangle;

namespace LorveRoLib.Pdf
{
    public enum SignatureImageType
    {
        Logo,
        Both,
        Background
    }

    public enum PdfSignatureStandard
    {
        Timestamp
    }

    public enum PadesLtvLevel
    {
        IncludeRevocationCache
    }

    /// <summary>
    /// Fixed boxes: Left, Center and Right are at the top of the page.
    /// </summary>
    public enum SignaturePosition
    {
        Left,
        Center,
        Right,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    public class TimeStamping
    {
        public Uri ServerUrl { get; set; }
    }

    public class TimestampInfo
    {
        public X509Certificate2 TsaCertificate { get; set; }
    }

    public class DigitalSignature
    {
        public string SignatureName { get; set; }
        public DateTime SignatureTime { get; set; }
        public X509Certificate2 SignatureCertificate { get; set; }
        public bool SignatureIsValid { get; set; }
        public bool SignatureIsTimestamped { get; set; }
        public TimestampInfo TimestampInfo { get; set; }
    }

    public class DocumentProperties
    {
        public List<DigitalSignature> DigitalSignatures { get; } = new List<DigitalSignature>();
    }

    public class PdfSignature
    {
        private const int ReservedSignatureSize = 16384;
        private const float FixedBoxWidth = 200;
        private const float FixedBoxHeight = 60;
        private const float FixedBoxMargin = 20;

        private byte[] document;

        public X509Certificate2 DigitalSignatureCertificate { get; set; }
        public string FontFile { get; set; }
        public float FontSize { get; set; }
        public string SignatureText { get; set; }
        public string SignatureTextColor { get; set; }
        public int SignaturePage { get; set; }
        public bool SignatureAppearsOnAllPages { get; set; }
        public System.Drawing.Rectangle SignatureAdvancedPosition { get; set; }
        public SignaturePosition? SignaturePosition { get; set; }
        public DateTime SignatureDate { get; set; } = DateTime.Now;
        public byte[] SignatureImage { get; set; }
        public SignatureImageType SignatureImageType { get; set; }
        public bool IsBroderSignature { get; set; }
        public HashAlgorithm HashAlgorithm { get; set; }
        public PadesLtvLevel PadesLtvLevel { get; set; }
        public PdfSignatureStandard SignatureStandard { get; set; }
        public TimeStamping TimeStamping { get; } = new TimeStamping();
        public DocumentProperties DocumentProperties { get; private set; }

        /// <summary>
        /// Keeps the document and reads its signatures; throws when the data is not a PDF.
        /// </summary>
        public void LoadPdfDocument(byte[] data)
        {
            PdfReader reader = new PdfReader(data);
            document = data;
            DocumentProperties = new DocumentProperties();
            AcroFields fields = reader.AcroFields;
            foreach (string name in fields.GetSignatureNames())
            {
                PdfPkcs7 pkcs7 = fields.VerifySignature(name);
                DigitalSignature signature = new DigitalSignature
                {
                    SignatureName = name,
                    SignatureTime = pkcs7.SignDate,
                    SignatureCertificate = new X509Certificate2(pkcs7.SigningCertificate.GetEncoded()),
                    SignatureIsValid = IsIntact(pkcs7),
                    SignatureIsTimestamped = pkcs7.TimeStampToken != null
                };
                if (pkcs7.TimeStampToken != null)
                {
                    BcX509Certificate tsa = pkcs7.TimeStampToken.GetCertificates().EnumerateMatches(pkcs7.TimeStampToken.SignerID).FirstOrDefault();
                    signature.TimestampInfo = new TimestampInfo { TsaCertificate = tsa == null ? null : new X509Certificate2(tsa.GetEncoded()) };
                }
                DocumentProperties.DigitalSignatures.Add(signature);
            }
            reader.Close();
        }

        public byte[] ApplyDigitalSignature()
        {
            return ApplyDigitalSignature(null);
        }

        /// <summary>
        /// Adds a signature field (fieldName, or the next free "SignatureN") in an incremental
        /// update and fills it with a detached CMS signature over the signed byte range.
        /// </summary>
        public byte[] ApplyDigitalSignature(string fieldName)
        {
            PdfReader reader = new PdfReader(document);
            MemoryStream output = new MemoryStream();
            PdfStamper stamper = PdfStamper.CreateSignature(reader, output, '\0', null, true);
            PdfSignatureAppearance appearance = stamper.SignatureAppearance;
            appearance.SignDate = SignatureDate;
            appearance.Acro6Layers = true;

            int page = SignaturePage < 1 ? 1 : Math.Min(SignaturePage, reader.NumberOfPages);
            Rectangle box = SignatureBox(reader.GetPageSize(page));
            appearance.SetVisibleSignature(box, page, string.IsNullOrEmpty(fieldName) ? appearance.GetNewSigName() : fieldName);
            if (!appearance.IsInvisible())
            {
                DrawAppearance(appearance, box.Width, box.Height);
            }

            BcX509Certificate signer = DotNetUtilities.FromX509Certificate(DigitalSignatureCertificate);
            PdfSignatureDictionary dictionary = new PdfSignatureDictionary(PdfName.AdobePpklite, PdfName.AdbePkcs7Detached);
            dictionary.Date = new PdfDate(appearance.SignDate);
            dictionary.Name = DigitalSignatureCertificate.GetNameInfo(X509NameType.SimpleName, false);
            appearance.CryptoDictionary = dictionary;
            NullValueDictionary<PdfName, int> exclusions = new NullValueDictionary<PdfName, int>();
            exclusions[PdfName.Contents] = ReservedSignatureSize * 2 + 2;
            appearance.PreClose(exclusions);

            string digestName = HashAlgorithm == HashAlgorithm.SHA256 ? "SHA-256" : "SHA-1";
            MemoryStream signedRange = new MemoryStream();
            Stream range = appearance.RangeStream;
            byte[] buffer = new byte[8192];
            int read;
            // The range stream answers -1, not 0, at its end, so Stream.CopyTo cannot be used.
            while ((read = range.Read(buffer, 0, buffer.Length)) > 0)
            {
                signedRange.Write(buffer, 0, read);
            }
            byte[] hash = DigestUtilities.CalculateDigest(digestName, signedRange.ToArray());

            PdfPkcs7 pkcs7 = new PdfPkcs7(null, new[] { signer }, null, digestName, false);
            byte[] attributes = PdfPkcs7.GetAuthenticatedAttributeBytes(hash, appearance.SignDate, null);
            RSA key = DigitalSignatureCertificate.GetRSAPrivateKey();
            HashAlgorithmName keyHash = HashAlgorithm == HashAlgorithm.SHA256 ? HashAlgorithmName.SHA256 : HashAlgorithmName.SHA1;
            pkcs7.SetExternalDigest(key.SignData(attributes, keyHash, RSASignaturePadding.Pkcs1), null, "RSA");
            ITsaClient tsaClient = TimeStamping.ServerUrl == null ? null : new TsaClientBouncyCastle(TimeStamping.ServerUrl.ToString());
            byte[] encoded = pkcs7.GetEncodedPkcs7(hash, appearance.SignDate, tsaClient, null);

            byte[] contents = new byte[ReservedSignatureSize];
            Array.Copy(encoded, contents, encoded.Length);
            PdfDictionary update = new PdfDictionary();
            update.Put(PdfName.Contents, new PdfString(contents).SetHexWriting(true));
            appearance.Close(update);
            return output.ToArray();
        }

        private static bool IsIntact(PdfPkcs7 pkcs7)
        {
            try
            {
                return pkcs7.Verify();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The fixed position when one is set, else SignatureAdvancedPosition as X, Y from the top,
        /// width and height in percent of the page; an empty width or height gives an empty
        /// (invisible) box.
        /// </summary>
        private Rectangle SignatureBox(Rectangle pageSize)
        {
            if (SignaturePosition.HasValue)
            {
                SignaturePosition position = SignaturePosition.Value;
                float left = pageSize.Left + FixedBoxMargin;
                if (position == LorveRoLib.Pdf.SignaturePosition.Center || position == LorveRoLib.Pdf.SignaturePosition.BottomCenter)
                {
                    left = pageSize.Left + (pageSize.Width - FixedBoxWidth) / 2;
                }
                else if (position == LorveRoLib.Pdf.SignaturePosition.Right || position == LorveRoLib.Pdf.SignaturePosition.BottomRight)
                {
                    left = pageSize.Right - FixedBoxMargin - FixedBoxWidth;
                }
                bool bottom = position >= LorveRoLib.Pdf.SignaturePosition.BottomLeft;
                float lower = bottom ? pageSize.Bottom + FixedBoxMargin : pageSize.Top - FixedBoxMargin - FixedBoxHeight;
                return new Rectangle(left, lower, left + FixedBoxWidth, lower + FixedBoxHeight);
            }
            System.Drawing.Rectangle percent = SignatureAdvancedPosition;
            if (percent.Width <= 0 || percent.Height <= 0)
            {
                return new Rectangle(0, 0, 0, 0);
            }
            float x = pageSize.Left + pageSize.Width * percent.X / 100f;
            float top = pageSize.Top - pageSize.Height * percent.Y / 100f;
            return new Rectangle(x, top - pageSize.Height * percent.Height / 100f, x + pageSize.Width * percent.Width / 100f, top);
        }

        private void DrawAppearance(PdfSignatureAppearance appearance, float width, float height)
        {
            PdfTemplate layer = appearance.GetLayer(2);
            Rectangle textBox = new Rectangle(2, 2, width - 2, height - 2);
            if (SignatureImage != null)
            {
                Image image = Image.GetInstance(SignatureImage);
                if (SignatureImageType == SignatureImageType.Background)
                {
                    image.ScaleAbsolute(width, height);
                    image.SetAbsolutePosition(0, 0);
                }
                else
                {
                    float imageWidth = SignatureImageType == SignatureImageType.Logo ? width / 2 : width;
                    image.ScaleToFit(imageWidth, height);
                    image.SetAbsolutePosition((imageWidth - image.ScaledWidth) / 2, (height - image.ScaledHeight) / 2);
                    if (SignatureImageType == SignatureImageType.Logo)
                    {
                        textBox = new Rectangle(width / 2 + 2, 2, width - 2, height - 2);
                    }
                }
                layer.AddImage(image);
            }

            BaseFont baseFont = BaseFont.CreateFont(FontFile, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
            BaseColor color = BaseColor.Black;
            if (!string.IsNullOrEmpty(SignatureTextColor))
            {
                color = new BaseColor(System.Drawing.ColorTranslator.FromHtml(SignatureTextColor));
            }
            string text = SignatureText ?? "";
            float size = FontSize > 0 ? FontSize : PdfSignatureAppearance.FitText(new Font(baseFont), text, textBox, 12, PdfWriter.RUN_DIRECTION_DEFAULT);
            ColumnText column = new ColumnText(layer);
            column.SetSimpleColumn(new Phrase(text, new Font(baseFont, size, Font.NORMAL, color)), textBox.Left, textBox.Bottom, textBox.Right, textBox.Top, size * 1.2f, Element.ALIGN_LEFT);
            column.Go();

            if (IsBroderSignature)
            {
                layer.SetLineWidth(1);
                layer.Rectangle(0.5f, 0.5f, width - 1, height - 1);
                layer.Stroke();
            }
        }
    }
}
