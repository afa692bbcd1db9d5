/*
 * Checks how Updater.CheckUpdates maps the portal stub's answer, which is shared through
 * PortalFixture, by changing the stub's LatestVersion before each call.
 */
using VideoEditor.Update;
using Xunit;

public class UpdaterTests : IClassFixture<PortalFixture>
{
    private readonly Portal.PortalServer _server;

    public UpdaterTests(PortalFixture fixture)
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
        // An equal version gives No.
        Assert.Equal(UpdatesStatus.No, Updater.Instance.CheckUpdates(_server.Address, "2.0.0.0", out link));
        // An empty LatestVersion makes the check return Error.
        _server.LatestVersion = "";
        Assert.Equal(UpdatesStatus.Error, Updater.Instance.CheckUpdates(_server.Address, "1.0.0.0", out link));
    }
}
