using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LorveRo.Host.Common
{
    /// <summary>
    /// Root of profile.xml, read and written through XmlSerializer. Element and attribute names
    /// must match the file exactly.
    /// </summary>
    [XmlRoot(ElementName = "SignerProfile")]
    public class SignerProfile
    {
        /// <summary>
        /// Defacault Signer
        /// </summary>
        [XmlAttribute(AttributeName = "DefaultSigner")]
        public string DefaultSigner { get; set; }
        /// <summary>
        /// List of templates
        /// </summary>
        [XmlElement(ElementName = "Template")]
        public List<TemplatePDF> Template { get; set; }
    }

    /// <summary>
    /// Template of signature on PDF file
    /// </summary>
    public class TemplatePDF
    {
        /// <summary>
        /// Name of template (ex: default)
        /// </summary>
        [XmlAttribute(AttributeName="Name")]
        public string Name { get; set; }
        /// <summary>
        /// Appearance of template (0: Only signature text, 1: Only image, 2: description + image, 3: image + description)
        /// </summary>
        [XmlAttribute(AttributeName = "AppearanceMode")]
        public string AppearanceMode { get; set; }
        /// <summary>
        /// Path of profile(Department) in Certificate (ex: O, OU, CN)
        /// </summary>
        [XmlAttribute(AttributeName = "OrgProfile")]
        public string OrgProfile { get; set; }
        /// <summary>
        /// String of sign label
        /// </summary>
        [XmlAttribute(AttributeName = "SLabel")]
        public string SLabel { get; set; }
        /// <summary>
        /// String of email
        /// </summary>
        [XmlAttribute(AttributeName = "SEmail")]
        public string SEmail { get; set; }
        /// <summary>
        /// String of organization name
        /// </summary>
        [XmlAttribute(AttributeName = "SOrg")]
        public string SOrg { get; set; }
        /// <summary>
        /// String of department name
        /// </summary>
        [XmlAttribute(AttributeName = "SUnit")]
        public string SUnit { get; set; }
        /// <summary>
        /// String of sign time
        /// </summary>
        [XmlAttribute(AttributeName = "sTime")]
        public string STime { get; set; }
        /// <summary>
        /// Tag name of the position in the document will be replace by signature
        /// </summary>
        [XmlElement(ElementName = "SPosition")]
        public string Position { get; set; }
        /// <summary>
        /// Base64 date of the images that will display in signature
        /// </summary>
        [XmlElement(ElementName = "Base64Images")]
        public string Base64Images { get; set; }
    }
}
