/*
 * Round-trips settings through the program's shared XML settings file and through
 * EncryptedXmlSettings. The two tests that use the shared file copy its text first and, in
 * finally, write it back or delete the file they created, so the user's settings stay as they
 * were. The EncryptedXmlSettings test works on a random temp file and deletes it afterwards.
 */
using System;
using System.IO;
using System.Text;
using VideoEditor.Log;
using VideoEditor.Model;
using VideoEditor.Properties;
using VideoEditor.Resources;
using VideoEditor.ServerInteraction;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void SettingsProjectKeepsAccountPortalAddressAndPanelWidth()
    {
        string file = XmlSettingsProgram.FilePath;
        // A null snapshot means no file existed before the test, and finally then deletes the file
        // instead of restoring it.
        string saved = File.Exists(file) ? File.ReadAllText(file) : null;
        try
        {
            new SettingsProject { PortalAddress = "http://127.0.0.1:1", LastUserMail = "user@portal.test", LastUserPwd = "secret", LeftPanelSize = 312.5 }.WriteToXmlFile();
            var read = new SettingsProject();
            read.ReadFromXmlFile();

            Assert.Equal("http://127.0.0.1:1", read.PortalAddress);
            Assert.Equal("user@portal.test", read.LastUserMail);
            Assert.Equal("secret", read.LastUserPwd);
            Assert.Equal(312.5, read.LeftPanelSize);
            // The mail must not appear as plain text in the written file.
            Assert.DoesNotContain("user@portal.test", File.ReadAllText(file));

            // The remembered password is not stored in the old reversible form, and a file
            // written in that form still reads back.
            string stored = (string)XmlSettingsProgram.GetValueParameter("MainSettings", "LastUserPwd");
            string oldDecoding = null;
            // DecodeResponse may throw FormatException on a value not in the old encoding;
            // oldDecoding then stays null, which still differs from the password.
            try { oldDecoding = ServerInteractionModule.Instance.DecodeResponse(stored, LocalizedStrings.ProductFileName); } catch (FormatException) { }
            Assert.NotEqual("secret", oldDecoding);
            // Writes the password directly in the old encoding, so the next read must still accept
            // that form.
            XmlSettingsProgram.WriteParameters("MainSettings", "LastUserPwd", ServerInteractionModule.Instance.EncodeRequest("old", LocalizedStrings.ProductFileName));
            read.ReadFromXmlFile();
            Assert.Equal("old", read.LastUserPwd);
        }
        finally
        {
            if (saved == null) File.Delete(file); else File.WriteAllText(file, saved);
        }
    }

    [Fact]
    public void EncryptedXmlSettingsReadsTheNewestValueAndStoresNoPlainText()
    {
        string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        try
        {
            // Each write uses a fresh instance on the same file, so reading from a third instance
            // shows the later value wins across instances.
            new EncryptedXmlSettings(file, Encoding.UTF8.GetBytes("key"))["mail"] = "old@portal.test";
            new EncryptedXmlSettings(file, Encoding.UTF8.GetBytes("key"))["mail"] = "user@portal.test";

            Assert.Equal("user@portal.test", new EncryptedXmlSettings(file, Encoding.UTF8.GetBytes("key"))["mail"]);
            // Neither mail may appear as plain text.
            Assert.DoesNotContain("portal.test", File.ReadAllText(file));
        }
        finally
        {
            File.Delete(file);
        }
    }

    /// <summary>
    /// The welcome screen's setting is kept under a hidden name that is no valid XML name; an
    /// update frequency of Never is read back.
    /// </summary>
    [Fact]
    public void OptionsAreReadBackFromTheSettingsFile()
    {
        string file = XmlSettingsProgram.FilePath;
        string saved = File.Exists(file) ? File.ReadAllText(file) : null;
        try
        {
            // The key is used exactly as ReservedStatics.blo returns it.
            string key = ReservedStatics.blo("lWPHhZS\\PRZl\\MZZQ");
            // The array overload writes a name and value pair under the section named by
            // Settings.Default.EditProjectFilePath.
            XmlSettingsProgram.WriteParameters(Settings.Default.EditProjectFilePath, new[] { key, false.ToString() });
            XmlSettingsProgram.WriteParameters("LauncherSettings", "UpdateFrequency", EnumUpdateFrequency.Never.ToString());
            var read = new SettingsProject();
            read.ReadFromXmlFile();

            // false.ToString() is "False", so the stored text reads back unchanged.
            Assert.Equal("False", XmlSettingsProgram.GetValueParameter(Settings.Default.EditProjectFilePath, key));
            Assert.Equal(EnumUpdateFrequency.Never, read.LauncherFrequency);
        }
        finally
        {
            if (saved == null) File.Delete(file); else File.WriteAllText(file, saved);
        }
    }
}
