using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using RuntimeWebMain.Services;
using SybeNix.RuntimeClientServerShared.CommunicationModels.EMail;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.EMail;

/// <summary>
/// The sender and SMTP server of an e-mail that a Windows client has the server send: the mail
/// settings of the client's project.
/// </summary>
public sealed class WindowsClientEMailProcessor(IAppManager appManager)
{
    /// <summary>
    /// The sender is the user's own address where it is valid, else the project's default sender;
    /// a project without an SMTP server refuses.
    /// </summary>
    public void FillFromProject(EMailSendInfoModel information)
    {
        using FullLoadedProjectInfo loaded = FullProjectLoader.GetInfoByUnique(information.ProjectUnique, appManager);
        var settings = loaded.Project.Settings;
        if (!settings.IsSmtpClientConfigured)
            throw new Exception(SybeNix.Runtime.Properties.Resources.SmtpServerNotConfigured);

        var user = information.ProjectUserID > 0 ? loaded.Project.UserManager.GetUserByID(information.ProjectUserID) : null;
        information.EMailDefaultSenderAddress = user?.EMail is { } address && address.IsValidEMailAddress()
            ? address
            : settings.EMailDefaultSenderAddress;
        information.EMailDefaultSenderDisplayName = string.IsNullOrEmpty(user?.NameIntelli)
            ? settings.EMailDefaultSenderDisplayName
            : user.NameIntelli;
        information.SmtpServerInformation = new EMailSmtpServerModel
        {
            SmtpServer = settings.SmtpServer,
            SmtpPort = settings.SmtpPort,
            SmtpUseDefaultCredentials = settings.SmtpUseDefaultCredentials,
            SmtpEnableSsl = settings.SmtpEnableSsl,
            SmtpUserName = settings.SmtpUserName,
            SmtpUserPassword = settings.SmtpUserPassword,
            SmtpUserDomain = settings.SmtpUserDomain
        };
    }
}
