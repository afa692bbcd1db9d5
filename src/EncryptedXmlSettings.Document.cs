/*
 * Loads the settings XML and converts the root element's content to and from a single
 * XML-Encryption EncryptedData element, using the class's _fileName and _algorithm fields.
 * IsEncrypted tells which state a document is in, so that DecryptDocument gets an encrypted
 * document and EncryptDocument gets a plain one.
 */
using System;
using System.IO;
using System.Security.Cryptography.Xml;
using System.Xml;

/// <summary>
/// The settings file is an XML document whose root element holds the settings; on disk the
/// root's content is one AES-encrypted EncryptedData element.
/// </summary>
public sealed partial class EncryptedXmlSettings {
    const String
        RootName = "settings";

    XmlDocument LoadDocument() {
        var document = new XmlDocument { PreserveWhitespace = true };
        // A missing file gives a new document with an empty root, so every later step finds a
        // DocumentElement.
        if (File.Exists(_fileName))
            document.Load(_fileName);
        else
            document.AppendChild(document.CreateElement(RootName));
        return document;
    }

    static XmlElement FindEncryptedData(XmlDocument document) {
        var documentElement = document.DocumentElement;
        if (documentElement == null)
            return null;
        // Only direct children of the root in the XML-Encryption namespace are searched; null
        // means the content is plain.
        return documentElement["EncryptedData", EncryptedXml.XmlEncNamespaceUrl];
    }

    static Boolean IsEncrypted(XmlDocument document) {
        return FindEncryptedData(document) != null;
    }

    void EncryptDocument(XmlDocument document) {
        var documentElement = document.DocumentElement;
        if (documentElement == null)
            return;
        var encryptedXml = new EncryptedXml();
        var encryptedData = new EncryptedData {
            Type = EncryptedXml.XmlEncElementContentUrl,
            EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncAES256Url),
            CipherData = new CipherData(encryptedXml.EncryptData(documentElement, _algorithm, true))
        };
        EncryptedXml.ReplaceElement(documentElement, encryptedData, true);
    }

    void DecryptDocument(XmlDocument document) {
        // The document must be encrypted: with no EncryptedData element, element is null and
        // LoadXml throws.
        var element = FindEncryptedData(document);
        var encryptedData = new EncryptedData();
        encryptedData.LoadXml(element);
        var encryptedXml = new EncryptedXml();
        // The decrypted bytes are parsed and put back where the EncryptedData element was.
        encryptedXml.ReplaceData(element, encryptedXml.DecryptData(encryptedData, _algorithm));
    }
}
