namespace VideoEditor.Log
{
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    using VideoEditor.Resources;

    /// <summary>
    /// The program's XML settings file: parameters grouped in sections; an empty section name
    /// stands for the root.
    /// </summary>
    public static class XmlSettingsProgram
    {
        private const string RootName = "Settings";

        public static string FilePath
        {
            get { return Path.Combine(SettingsProject.CreateFolderCalmeno(), LocalizedStrings.ProductFileName + ".xml"); }
        }

        public static bool ExistsFile()
        {
            return File.Exists(FilePath);
        }

        public static object GetValueParameter(string section, string parameter)
        {
            if (!ExistsFile())
                return null;
            var element = Section(Load(), section, false);
            element = element == null ? null : element.Element(Name(parameter));
            return element == null ? null : element.Value;
        }

        public static void WriteParameters(string section, string parameter, string value)
        {
            var document = Load();
            Section(document, section, true).SetElementValue(Name(parameter), value ?? string.Empty);
            document.Save(FilePath);
        }

        /// <summary>Writes pairs of parameter name and value into the section.</summary>
        public static void WriteParameters(string section, string[] parametersAndValues)
        {
            var document = Load();
            var element = Section(document, section, true);
            for (int i = 0; i + 1 < parametersAndValues.Length; i += 2)
                element.SetElementValue(Name(parametersAndValues[i]), parametersAndValues[i + 1] ?? string.Empty);
            document.Save(FilePath);
        }

        private static XDocument Load()
        {
            if (!ExistsFile())
                return new XDocument(new XElement(RootName));
            // Read through a stream: XDocument.Load(string) takes the path as a URI.
            using (var stream = File.OpenRead(FilePath))
                return XDocument.Load(stream);
        }

        /// <summary>
        /// Names the code hides (ReservedStatics) hold characters an XML name cannot, such as '\'
        /// and '{': they are stored escaped; plain names stay as they are.
        /// </summary>
        private static XName Name(string name)
        {
            return XmlConvert.EncodeLocalName(name);
        }

        private static XElement Section(XDocument document, string section, bool create)
        {
            if (string.IsNullOrEmpty(section))
                return document.Root;
            var element = document.Root.Element(Name(section));
            if (element == null && create)
            {
                element = new XElement(Name(section));
                document.Root.Add(element);
            }
            return element;
        }
    }
}
