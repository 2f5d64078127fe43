/*
 * Writes a new configuration file containing an XML declaration, a SqlBak root, a Security element
 * holding generated iv and key values, and empty Configuration and Jobs elements. Any existing
 * file at the path is overwritten.
 */
using System;
using System.Xml;
using System.Text;

using Zaldano.Core.Cryptography;
using Zaldano.SqlBak.Support;

namespace Zaldano.SqlBak.Installation
{
    public static class CreateConfig
    {
        /// <summary>
        /// Creates a basic configuration file
        /// </summary>
        public static void WriteConfig(string filePath)
        {
            XmlDocument doc = new XmlDocument();

            XmlDeclaration declaration = doc.CreateXmlDeclaration("1.0", "utf-8", null);

            XmlNode root = doc.CreateNode(XmlNodeType.Element, "SqlBak", null);
            // DocumentElement is still null here, so InsertBefore appends the declaration, and the
            // root added next lands after it.
            doc.InsertBefore(declaration, doc.DocumentElement);
            doc.AppendChild(root);

            //	<Security iv="" key="" />
            XmlElement securityElement = doc.CreateElement("Security");
            // Each value is 24 generated characters, UTF-8 encoded and passed through ProtectThis,
            // then stored as hyphen-separated hex by BitConverter.ToString, so bytes 0x0A 0xFF
            // become "0A-FF".
            byte[] iv = DpapiWrapper.ProtectThis(Encoding.UTF8.GetBytes(StringGenerator.Generate(24)));
            byte[] key = DpapiWrapper.ProtectThis(Encoding.UTF8.GetBytes(StringGenerator.Generate(24)));
            securityElement.SetAttribute("iv", BitConverter.ToString(iv));
            securityElement.SetAttribute("key", BitConverter.ToString(key));
            doc.DocumentElement.AppendChild(securityElement);

            //	<Configuration />
            XmlElement configurationElement = doc.CreateElement("Configuration");
            doc.DocumentElement.AppendChild(configurationElement);

            //  <Jobs />
            XmlElement jobsElement = doc.CreateElement("Jobs");
            doc.DocumentElement.AppendChild(jobsElement);

            using (XmlTextWriter xw = new XmlTextWriter(filePath, Encoding.UTF8))
                doc.WriteContentTo(xw);
        }
    }
}
