// Stand-in for the maker's signing library (LorveRoLib): OOXML (docx, xlsx, pptx) signing,
// rebuilt from the callers in LorveRo.Core. Mono's PackageDigitalSignatureManager is not
// implemented, so the OPC signature part is written with SignedXml.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace LorveRoLib.Office
{
    public class OfficeSignature
    {
        private const string ContentTypesPart = "[Content_Types].xml";
        private const string PackageRelationshipsPart = "_rels/.rels";
        private const string OriginPart = "_xmlsignatures/origin.sigs";
        private const string OriginRelationshipsPart = "_xmlsignatures/_rels/origin.sigs.rels";
        private const string SignaturePart = "_xmlsignatures/sig1.xml";
        private const string ContentTypesNamespace = "http://schemas.openxmlformats.org/package/2006/content-types";
        private const string RelationshipsNamespace = "http://schemas.openxmlformats.org/package/2006/relationships";
        private const string DigitalSignatureNamespace = "http://schemas.openxmlformats.org/package/2006/digital-signature";
        private const string Sha256Uri = "http://www.w3.org/2001/04/xmlenc#sha256";

        public X509Certificate2 DigitalSignatureCertificate { get; set; }

        /// <summary>
        /// Copies the package at input to output and adds the digital signature origin and an
        /// XML-DSig signature part whose Manifest holds the SHA-256 digest of every other part.
        /// </summary>
        public void ApplyDigitalSignature(string input, string output)
        {
            Dictionary<string, byte[]> parts = new Dictionary<string, byte[]>();
            using (ZipArchive source = ZipFile.OpenRead(input))
            {
                foreach (ZipArchiveEntry entry in source.Entries.Where(e => !e.FullName.EndsWith("/")))
                {
                    using (Stream stream = entry.Open())
                    using (MemoryStream copy = new MemoryStream())
                    {
                        stream.CopyTo(copy);
                        parts[entry.FullName] = copy.ToArray();
                    }
                }
            }

            XmlDocument contentTypes = Load(parts[ContentTypesPart]);
            AddContentType(contentTypes, "Default", "Extension", "sigs", "application/vnd.openxmlformats-package.digital-signature-origin");
            AddContentType(contentTypes, "Override", "PartName", "/" + SignaturePart, "application/vnd.openxmlformats-package.digital-signature-xmlsignature+xml");
            parts[ContentTypesPart] = Save(contentTypes);

            XmlDocument packageRelationships = Load(parts[PackageRelationshipsPart]);
            AddRelationship(packageRelationships, "rIdSignatureOrigin", "digital-signature/origin", OriginPart);
            parts[PackageRelationshipsPart] = Save(packageRelationships);

            XmlDocument originRelationships = CreateDocument("Relationships", RelationshipsNamespace);
            AddRelationship(originRelationships, "rIdSignature1", "digital-signature/signature", "sig1.xml");

            byte[] signature = Sign(parts, contentTypes);
            parts[OriginPart] = new byte[0];
            parts[OriginRelationshipsPart] = Save(originRelationships);
            parts[SignaturePart] = signature;

            using (ZipArchive target = ZipFile.Open(output, ZipArchiveMode.Create))
            {
                foreach (KeyValuePair<string, byte[]> part in parts)
                {
                    using (Stream stream = target.CreateEntry(part.Key).Open())
                    {
                        stream.Write(part.Value, 0, part.Value.Length);
                    }
                }
            }
        }

        private byte[] Sign(Dictionary<string, byte[]> parts, XmlDocument contentTypes)
        {
            XmlDocument document = new XmlDocument();
            XmlElement packageObject = document.CreateElement("Object", SignedXml.XmlDsigNamespaceUrl);
            XmlElement manifest = document.CreateElement("Manifest", SignedXml.XmlDsigNamespaceUrl);
            packageObject.AppendChild(manifest);
            foreach (KeyValuePair<string, byte[]> part in parts.Where(p => p.Key != ContentTypesPart))
            {
                XmlElement reference = document.CreateElement("Reference", SignedXml.XmlDsigNamespaceUrl);
                reference.SetAttribute("URI", "/" + part.Key + "?ContentType=" + ContentTypeOf(contentTypes, part.Key));
                XmlElement digestMethod = document.CreateElement("DigestMethod", SignedXml.XmlDsigNamespaceUrl);
                digestMethod.SetAttribute("Algorithm", Sha256Uri);
                reference.AppendChild(digestMethod);
                XmlElement digestValue = document.CreateElement("DigestValue", SignedXml.XmlDsigNamespaceUrl);
                using (SHA256 sha256 = SHA256.Create())
                {
                    digestValue.InnerText = Convert.ToBase64String(sha256.ComputeHash(part.Value));
                }
                reference.AppendChild(digestValue);
                manifest.AppendChild(reference);
            }

            XmlElement properties = document.CreateElement("SignatureProperties", SignedXml.XmlDsigNamespaceUrl);
            XmlElement property = document.CreateElement("SignatureProperty", SignedXml.XmlDsigNamespaceUrl);
            property.SetAttribute("Id", "idSignatureTime");
            property.SetAttribute("Target", "#idPackageSignature");
            XmlElement time = document.CreateElement("mdssi", "SignatureTime", DigitalSignatureNamespace);
            time.AppendChild(document.CreateElement("mdssi", "Format", DigitalSignatureNamespace)).InnerText = "YYYY-MM-DDThh:mm:ssTZD";
            time.AppendChild(document.CreateElement("mdssi", "Value", DigitalSignatureNamespace)).InnerText = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
            property.AppendChild(time);
            properties.AppendChild(property);
            packageObject.AppendChild(properties);

            SignedXml signedXml = new SignedXml(document) { SigningKey = DigitalSignatureCertificate.GetRSAPrivateKey() };
            signedXml.Signature.Id = "idPackageSignature";
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NTransformUrl;
            signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
            DataObject dataObject = new DataObject { Id = "idPackageObject", Data = packageObject.ChildNodes };
            signedXml.AddObject(dataObject);
            Reference objectReference = new Reference("#idPackageObject") { Type = "http://www.w3.org/2000/09/xmldsig#Object", DigestMethod = Sha256Uri };
            objectReference.AddTransform(new XmlDsigC14NTransform());
            signedXml.AddReference(objectReference);
            KeyInfo keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(DigitalSignatureCertificate));
            signedXml.KeyInfo = keyInfo;
            signedXml.ComputeSignature();

            XmlDocument signature = new XmlDocument();
            signature.AppendChild(signature.ImportNode(signedXml.GetXml(), true));
            return Save(signature);
        }

        private static string ContentTypeOf(XmlDocument contentTypes, string part)
        {
            foreach (XmlElement item in contentTypes.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                if (item.LocalName == "Override" && string.Equals(item.GetAttribute("PartName"), "/" + part, StringComparison.OrdinalIgnoreCase))
                {
                    return item.GetAttribute("ContentType");
                }
            }
            string extension = Path.GetExtension(part).TrimStart('.');
            XmlElement byExtension = contentTypes.DocumentElement.ChildNodes.OfType<XmlElement>()
                .FirstOrDefault(item => item.LocalName == "Default" && string.Equals(item.GetAttribute("Extension"), extension, StringComparison.OrdinalIgnoreCase));
            return byExtension == null ? "" : byExtension.GetAttribute("ContentType");
        }

        private static void AddContentType(XmlDocument contentTypes, string kind, string keyName, string key, string contentType)
        {
            XmlElement item = contentTypes.CreateElement(kind, ContentTypesNamespace);
            item.SetAttribute(keyName, key);
            item.SetAttribute("ContentType", contentType);
            contentTypes.DocumentElement.AppendChild(item);
        }

        private static void AddRelationship(XmlDocument relationships, string id, string type, string target)
        {
            XmlElement relationship = relationships.CreateElement("Relationship", RelationshipsNamespace);
            relationship.SetAttribute("Id", id);
            relationship.SetAttribute("Type", "http://schemas.openxmlformats.org/package/2006/relationships/" + type);
            relationship.SetAttribute("Target", target);
            relationships.DocumentElement.AppendChild(relationship);
        }

        private static XmlDocument CreateDocument(string root, string ns)
        {
            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateElement(root, ns));
            return document;
        }

        private static XmlDocument Load(byte[] data)
        {
            XmlDocument document = new XmlDocument { PreserveWhitespace = true };
            using (MemoryStream stream = new MemoryStream(data))
            {
                document.Load(stream);
            }
            return document;
        }

        private static byte[] Save(XmlDocument document)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    document.Save(writer);
                }
                return stream.ToArray();
            }
        }
    }
}
