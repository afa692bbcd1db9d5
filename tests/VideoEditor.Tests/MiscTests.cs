using System.IO;
using VideoEditor.Log;
using VideoEditor.Model;
using VideoEditor.Properties;
using VideoEditor.Update;
using Xunit;

public class MiscTests : IClassFixture<PortalFixture>
{
    private readonly Portal.PortalServer _server;

    public MiscTests(PortalFixture fixture)
    {
        _server = fixture.Server;
    }

    [Fact]
    public void UpdaterMapsTheUpdateSourcesAnswer()
    {
        string link;
        _server.LatestVersion = "2.0.0.0";
        Assert.Equal(UpdatesStatus.Yes, Updater.Instance.CheckUpdates(_server.Address, "1.0.0.0", out link));
        Assert.Equal(_server.Address + "/download", link);
        Assert.Equal(UpdatesStatus.No, Updater.Instance.CheckUpdates(_server.Address, "2.0.0.0", out link));
        _server.LatestVersion = "";
        Assert.Equal(UpdatesStatus.Error, Updater.Instance.CheckUpdates(_server.Address, "1.0.0.0", out link));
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
            string key = ReservedStatics.blo("lWPHhZS\\PRZl\\MZZQ");
            XmlSettingsProgram.WriteParameters(Settings.Default.EditProjectFilePath, new[] { key, false.ToString() });
            XmlSettingsProgram.WriteParameters("LauncherSettings", "UpdateFrequency", EnumUpdateFrequency.Never.ToString());
            var read = new SettingsProject();
            read.ReadFromXmlFile();

            Assert.Equal("False", XmlSettingsProgram.GetValueParameter(Settings.Default.EditProjectFilePath, key));
            Assert.Equal(EnumUpdateFrequency.Never, read.LauncherFrequency);
        }
        finally
        {
            if (saved == null) File.Delete(file); else File.WriteAllText(file, saved);
        }
    }
}
