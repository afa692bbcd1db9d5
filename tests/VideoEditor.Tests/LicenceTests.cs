using System;
using System.Linq;
using VideoEditor.Log;
using VideoEditor.Model;
using VideoEditor.Protection;
using VideoEditor.ServerInteraction;
using Xunit;

/// <summary>
/// RegisterKey and CheckSerial name WPF types (MessageBox, Window) and cannot run under Mono: the
/// tests follow them through what they check before a dialog or a server call.
/// </summary>
public class LicenceTests : IClassFixture<PortalFixture>
{
    /// <summary>40 hex bytes as RegisterCommand hands a key on: 120 characters, none signed.</summary>
    private static readonly string UnsignedKey = string.Concat(Enumerable.Repeat("5A ", 40));

    private readonly string _portal;

    public LicenceTests(PortalFixture fixture)
    {
        _portal = fixture.Server.Address;
    }

    [Fact]
    public void KeysThatDoNotVerifyAreRefusedBeforeAnyServerCall()
    {
        var sign = VideoEditorData.Instance.SignHelper;
        Assert.False(sign.CheckSignature(UnsignedKey));
        Assert.False(sign.CheckSignature("5A 5A "));
        Assert.False(sign.CheckSignature(UnsignedKey.Replace("5A", "ZZ")));
    }

    [Fact]
    public void PortalsKeyAnswerFailsTheSignatureCheck()
    {
        Assert.Equal(StatusRegisterKeyResult.Error, ServerInteractionModule.Instance.RegisterUserKey(_portal, UnsignedKey, "key@portal.test"));
    }

    [Fact]
    public void LicenceStateReadAfterARestartIsTheOneSaved()
    {
        VideoEditorData original = VideoEditorData.Instance;
        try
        {
            new VideoEditorData
                {
                    Key = UnsignedKey,
                    FistStartDate = new DateTime(2011, 10, 3),
                    ActivationStatus = UserRegistrationStatus.WaitingRegistrationConfirmation,
                    HardDrive = "1234",
                    UserRegistrationTime = new DateTime(2011, 10, 5),
                    KeyStatus = RegisterKeyStatus.Registred
                }.Save();
            var read = new VideoEditorData();
            read.Load();
            Assert.Equal(UnsignedKey, read.Key);
            Assert.Equal(new DateTime(2011, 10, 3), read.FistStartDate);
            Assert.Equal(UserRegistrationStatus.WaitingRegistrationConfirmation, read.ActivationStatus);
            Assert.Equal("1234", read.HardDrive);
            Assert.Equal(new DateTime(2011, 10, 5), read.UserRegistrationTime);
            // The key's status is not stored: CheckSerial checks the key again at each start.
            Assert.False(read.IsRegistred);
        }
        finally
        {
            original.Save();
        }
    }
}
