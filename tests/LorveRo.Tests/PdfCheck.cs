/*
 * Builds a one-page sample PDF for signing requests and checks signed PDFs with iTextSharp and
 * BouncyCastle, independently of the service's own code. AssertSignedBy rebuilds the signed byte
 * range and verifies the CMS signature over it. Shows searches appearance streams for text encoded
 * as glyph IDs of the signature font.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Security;
using Xunit;

namespace LorveRo.Tests
{
    /// <summary>
    /// Sample PDFs and independent checks of what the service returns.
    /// </summary>
    public static class PdfCheck
    {
        public static string SamplePdf()
        {
            MemoryStream output = new MemoryStream();
            Document document = new Document(PageSize.A4);
            PdfWriter.GetInstance(document, output);
            // The PDF bytes are complete only after Close writes the trailer; ToArray still works
            // on a MemoryStream that the writer has closed.
            document.Open();
            document.Add(new Paragraph("Hoa don dien tu so 0000123"));
            document.Close();
            return Convert.ToBase64String(output.ToArray());
        }

        /// <summary>
        /// Checks that the last signature field holds a detached SHA-256 CMS signature by cert over
        /// the signed byte range, and returns the field name.
        /// </summary>
        public static string AssertSignedBy(string base64, X509Certificate2 cert)
        {
            byte[] pdf = Convert.FromBase64String(base64);
            AcroFields fields = new PdfReader(pdf).AcroFields;
            string name = fields.GetSignatureNames().Last();
            PdfDictionary signature = fields.GetSignatureDictionary(name);
            PdfArray range = signature.GetAsArray(PdfName.Byterange);
            MemoryStream signedBytes = new MemoryStream();
            // ByteRange holds offset and length pairs; [0 840 9000 1200] covers bytes 0 to 839 and
            // 9000 to 10199, skipping the Contents hole, and the pieces are joined in order.
            for (int i = 0; i < range.Size; i += 2)
            {
                signedBytes.Write(pdf, range.GetAsNumber(i).IntValue, range.GetAsNumber(i + 1).IntValue);
            }
            // The ranges serve as the detached content, and the Contents bytes are the CMS blob
            // whose digest BouncyCastle recomputes against them.
            CmsSignedData cms = new CmsSignedData(new CmsProcessableByteArray(signedBytes.ToArray()), signature.GetAsString(PdfName.Contents).GetOriginalBytes());
            SignerInformation signer = cms.GetSignerInfos().GetSigners().Single();
            // Verify checks the content digest against the byte ranges and the signature with the
            // certificate's public key.
            Assert.True(signer.Verify(DotNetUtilities.FromX509Certificate(cert)));
            // This OID is SHA-256, so any other digest algorithm fails the check.
            Assert.Equal("2.16.840.1.101.3.4.2.1", signer.DigestAlgOid);
            return name;
        }

        /// <summary>
        /// True when a form XObject of the document shows text in the signature font.
        /// </summary>
        public static bool Shows(string base64, string text)
        {
            // The search only works if the service draws with this same font file; with Identity-H
            // each character is written as its two-byte glyph ID.
            BaseFont font = BaseFont.CreateFont(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "times.ttf"), BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
            MethodInfo metrics = font.GetType().GetMethod("GetMetricsTt");
            // GetMetricsTt is reached by reflection, and element 0 of its result is the glyph ID;
            // it is written high byte first, so BitConverter's bytes are reversed on a
            // little-endian machine.
            byte[] glyphs = text.SelectMany(c => BitConverter.GetBytes((ushort)((int[])metrics.Invoke(font, new object[] { (int)c }))[0]).Reverse()).ToArray();
            byte[] expected = PdfContentByte.EscapeString(glyphs);
            // EscapeString wraps the bytes in parentheses as a content stream would; dropping the
            // first and last byte lets the text match inside a longer string.
            expected = expected.Skip(1).Take(expected.Length - 2).ToArray();
            PdfReader reader = new PdfReader(Convert.FromBase64String(base64));
            // Object numbers run from 1 to XrefSize - 1, and only streams with Subtype Form are
            // searched, since the signature appearance is drawn in form XObjects.
            for (int i = 1; i < reader.XrefSize; i++)
            {
                PrStream stream = reader.GetPdfObject(i) as PrStream;
                if (stream != null && PdfName.Form.Equals(stream.GetAsName(PdfName.Subtype)) && IndexOf(PdfReader.GetStreamBytes(stream), expected) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        public static int IndexOf(byte[] data, byte[] part)
        {
            // Tries every start offset and returns the first match, or -1; an empty part matches
            // at 0.
            for (int i = 0; i + part.Length <= data.Length; i++)
            {
                if (data.Skip(i).Take(part.Length).SequenceEqual(part))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The field's page and rectangle: page, llx, lly, urx, ury.
        /// </summary>
        public static float[] Position(string base64, string field)
        {
            return new PdfReader(Convert.FromBase64String(base64)).AcroFields.GetFieldPositions(field);
        }
    }
}
