/*
 * Stores named string values as child elements of an XML document's root and keeps the document
 * encrypted between accesses. Each indexer call loads the document, decrypts it if needed, reads
 * or prepends an element, and re-encrypts it. Only the setter writes the file back.
 */
using System;
using System.IO;
using System.Security.Cryptography;

public sealed partial class EncryptedXmlSettings {
    readonly String
        _fileName;

    readonly
        RijndaelManaged _algorithm;

    public EncryptedXmlSettings(String fileName, Byte[] key) {
        _fileName = fileName;
        var algorithm = new RijndaelManaged();
        // SHA-256 always yields 32 bytes, which is a 256-bit key that Rijndael accepts, so a key
        // of any length works.
        algorithm.Key = new SHA256Managed().ComputeHash(key);
        _algorithm = algorithm;
    }

    public String this[String name] {
        get {
            var document = LoadDocument();
            if (IsEncrypted(document))
                DecryptDocument(document);

            var documentElement = document.DocumentElement;
            if (documentElement == null)
                return null;

            // The XmlElement indexer returns the first child with that name, so the element the
            // setter prepends shadows older ones on the next read.
            var element = documentElement[name];
            if (!IsEncrypted(document))
                EncryptDocument(document);

            if (element != null)
                return element.InnerText;
            return null;
        }
        set {
            var document = LoadDocument();
            if (IsEncrypted(document))
                DecryptDocument(document);
            var element = document.CreateElement(name);
            element.InnerText = value;
            var documentElement = document.DocumentElement;
            if (documentElement != null)
                documentElement.PrependChild(element);
            if (!IsEncrypted(document))
                EncryptDocument(document);
            using (var stream = File.Create(_fileName))
                document.Save(stream);
        }
    }
}
