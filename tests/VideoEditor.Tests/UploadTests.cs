using System;
using System.IO;
using System.Net;
using System.Reflection;
using VideoEditor.ServerInteraction;
using Xunit;

/// <summary>
/// The older upload (SendProjectToSite, with its status query) against stubs/Portal, for a
/// registered user. The newer upload hands an UploadWindowModel, which holds a brush and a
/// Visibility and cannot load under Mono.
/// </summary>
public class UploadTests : IClassFixture<PortalFixture>
{
    private readonly PortalFixture _fixture;

    public UploadTests(PortalFixture fixture)
    {
        _fixture = fixture;
    }

    /// <summary>
    /// MultiPartForm sets the request's Content-Type from a hidden string, whose control
    /// characters HttpWebRequest refuses: the status query and the upload fail before anything is
    /// sent, and the stand-in receives neither.
    /// </summary>
    [Fact]
    public void StatusQueryAndUploadFailInMultiPartForm()
    {
        ServerInteractionModule module = ServerInteractionModule.Instance;
        string portal = _fixture.Server.Address;
        string pwd = (string)typeof(ServerInteractionModule).GetField("pwdclient", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
        using (var client = new WebClient())
        {
            client.UploadString(portal + "/user_control/user_register.php", string.Format("user_mail={0}&user_password={1}&magic_number={2}",
                module.EncodeRequest("upload@in.test", pwd), module.EncodeRequest("secret", pwd), module.EncodeRequest("1", pwd)));
        }
        string avsx = Path.GetTempFileName();
        File.WriteAllText(avsx, "<avsx/>");

        // With a portal project id the status query goes first; without one only the upload.
        foreach (string projectId in new[] { "1", string.Empty })
        {
            ArgumentException error = Assert.Throws<ArgumentException>(() =>
                module.SendProjectToSite(portal, "Project", avsx, avsx, "upload@in.test", "secret", projectId));
            Assert.Contains("set_ContentType", error.StackTrace);
        }
        Assert.Equal(new[] { "/user_control/user_register.php" }, _fixture.Server.Received);
        File.Delete(avsx);
    }

    /// <summary>The upload's checksum is read from a video that another reader holds open.</summary>
    [Fact]
    public void Md5OfAFileOpenForReading()
    {
        string video = Path.GetTempFileName();
        File.WriteAllText(video, "abc");
        using (new FileStream(video, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", ServerInteractionModule.GetMD5HashFromFile(video));
        }
        File.Delete(video);
    }
}
