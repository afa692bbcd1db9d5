using System;
using System.Diagnostics;
using VideoEditor.Log;
using VideoEditor.Model;
using VideoEditor.Resources;
using VideoEditor.ServerInteraction;
using VideoEditor.UI.Dialogs;

/// <summary>
/// The newer code's entry to the portal: each call hands on to the ServerInteractionModule member
/// that does the same work.
/// </summary>
public sealed class ServiceApi
{
    private static ServiceApi _instance;

    public static ServiceApi Instance
    {
        get { return _instance ?? (_instance = new ServiceApi()); }
    }

    /// <summary>
    /// The support page named in the registration error message.
    /// </summary>
    public string ServerSupportUrl
    {
        get { return LocalizedStrings.LnkSupport; }
    }

    /// <summary>
    /// The serial number of the volume with the given drive letter.
    /// </summary>
    public static string azl(string driveLetter)
    {
        return ServerInteractionModule.GetVolumeSerial(driveLetter);
    }

    public RegisterUserResult RegisterUser(string portal, string mail, string pwd)
    {
        return ServerInteractionModule.Instance.RegisterUser(portal, mail, pwd);
    }

    /// <summary>
    /// The portal's form for creating a widget of the given type.
    /// </summary>
    public ServiceFormData GetService(string portal, string serviceType)
    {
        return ServerInteractionModule.Instance.GetCreateServiceForm(portal, serviceType);
    }

    /// <summary>
    /// The portal's form for editing the widget.
    /// </summary>
    public ServiceFormData GetEditServiceForm(string portal, Service service)
    {
        return ServerInteractionModule.Instance.GetEditServiceForm(portal, service);
    }

    public bool DeleteService(string portal, Service service)
    {
        return ServerInteractionModule.Instance.DeleteService(portal, service);
    }

    /// <summary>
    /// Starts the newer upload of the upload window's project: the project file, and the video
    /// unless the portal holds it already (the status query as the window opens sets FlvExist).
    /// </summary>
    public void UploadProject(UploadWindowModel model)
    {
        ActioUser user = model.MainModel.User;
        ServerInteractionModule.Instance.UploadProject(user.PortalAddressExt, user.Login, user.Password,
                                                       model.VideoFile, model.AvsFile, model.MainModel.Project.ID, model);
    }

    /// <summary>
    /// Opens the video portal in the browser at the project with the given GUID.
    /// </summary>
    public void OpenUserUploadPage(ActioUser user, string projectGuid)
    {
        try
        {
            Process.Start(user.PortalAddressExt + LocalizedStrings.LnkVideoPortal + projectGuid);
        }
        catch (Exception ex)
        {
            VideoEditorLog.WriteException(ex);
        }
    }
}
