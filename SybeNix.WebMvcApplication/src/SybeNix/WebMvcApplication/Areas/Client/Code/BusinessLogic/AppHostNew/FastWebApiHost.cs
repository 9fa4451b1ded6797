/*
 * Hosts the runtime for one project and one user inside the web server, and sends that project's
 * mails. Initialize opens the two settings storages once per process under a lock and makes the
 * first initialized host the WebHost's Current; every later host only runs its own instance setup
 * and reads the same static storages. SetCurrentProject and SetCurrentUser fill the state that the
 * overridden properties, the bug tracker module and SendEMail read, so they must be called before
 * those are used.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Text;
using Microsoft.AspNetCore.Http;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using SybeNix.PlugInConnector.Common;
using SybeNix.Runtime.Code.BackupAndRestore.Backup;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.EMails;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeClientServerShared.CommunicationModels.EMail;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Areas.Client.Controllers;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AppHostNew
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

    /// <summary>
    /// A light runtime host made for one request or job (the first one made, at the program's start, is the WebHost's
    /// Current): it carries one project and one user,
    /// shares the settings storages of the process and hands links to inline images out signed. Backups and copies of the
    /// project go to its folder storage's backup and projects folders.
    /// </summary>
    public sealed class FastWebApiHost : SybeNix.WebMvcApplication.Code.AppHost.WebHost, IBackupEnvironment, IEMailSendingProvider
    {
        /// <summary>
        /// Guards the one-time creation of the static storages when several hosts initialize at the
        /// same time.
        /// </summary>
        private static readonly object StorageLock = new();
        /// <summary>
        /// Shared by every host of the process and null until the first Initialize call, so
        /// GlobalPersistentStorage and UserPersistentStorage return null before it.
        /// </summary>
        private static IPersistentPairStorage _globalStorage;
        private static IPersistentPairStorage _userStorage;

        private readonly FastWebApiHostOptions _options;
        private readonly BugTrackerModule _bugTrackerModule;
        private readonly FastWebApiHostInlineImageUrlConverter _inlineImageUrlConverter;
        /// <summary>
        /// Set only through SetCurrentProject and SetCurrentUser; both stay null until then, and
        /// CurrentProject, CurrentUser and CacheManager return null in the meantime.
        /// </summary>
        private Project _currentProject;
        private User _currentUser;

        public FastWebApiHost(IHttpContextAccessor webContext)
            : base(webContext)
        {
            _options = new FastWebApiHostOptions(this);
            // The lambda reads _currentUser at each call, so the module sees a user set later by
            // SetCurrentUser, while its project is pushed in by SetCurrentProject.
            _bugTrackerModule = new BugTrackerModule(null, () => _currentUser);
            _inlineImageUrlConverter = new FastWebApiHostInlineImageUrlConverter(this);
        }

        /// <summary>
        /// The settings files are opened once per process; every host after the first reuses them.
        /// </summary>
        public void Initialize()
        {
            lock (StorageLock)
            {
                // Only the first host to get here creates the storages, points PersistanceHelper
                // at the user storage and becomes Current; later hosts skip the whole block.
                if (_globalStorage == null)
                {
                    _globalStorage = new PersistentXmlFilePairStorage { FilePath = Path.Combine(MiscSettingsFolderPath.FullName, "settings.xml") };
                    _userStorage = new PersistentXmlFilePairStorage { FilePath = Path.Combine(MiscSettingsFolderPath.FullName, "settings-web.xml") };
                    PersistanceHelper.Storage = _userStorage;
                    Current = this;
                }
            }
            // Runs for every host, outside the lock, once the shared storages exist.
            InitializeInstance();
        }

        public void SetCurrentProject(Project project)
        {
            _currentProject = project;
            // Keeps the bug tracker module on the same project as the host.
            _bugTrackerModule.Project = project;
        }

        public void SetCurrentUser(User user) => _currentUser = user;

        public override bool WantParseCommandLine => false;

        public override LinkToDBObjectGenerator LinkToDBObjectGenerator => SybeNix.Runtime.Code.BusinessLogic.Linking.LinkingHelper.GetGarravioLinkToElement;

        public override IPersistentPairStorage GlobalPersistentStorage => _globalStorage;

        public override IPersistentPairStorage UserPersistentStorage => _userStorage;

        public override BugTrackerModuleBase BugTrackerModule => _bugTrackerModule;

        public override Project CurrentProject => _currentProject;

        public override User CurrentUser => _currentUser;

        public override IPlugInHost PlugInHost { get; set; }

        public override RuntimeAppBaseHostOptions Options => _options;

        public override DataCacheManager CacheManager => _currentProject?.CacheManager;

        public override IntPtr MainFormHandle => IntPtr.Zero;

        public override IInlineImageUrlConverter InlineImageUrlConverter => _inlineImageUrlConverter;

        public bool ReloadWebProjectOnFolderPathChange { get; set; }

        /// <summary>
        /// The project's mails (<see cref="ProjectContext.EMailSendingProvider"/>): one message a receiver through the
        /// current project's SMTP server, from the current user's address where it is valid, else the project's default
        /// sender, as a Windows client's mails are sent.
        /// </summary>
        public void SendEMail(EMailInformation information)
        {
            // Requires a current project set through SetCurrentProject.
            var settings = _currentProject.Settings;
            if (!settings.IsSmtpClientConfigured)
                throw new Exception(SybeNix.Runtime.Properties.Resources.SmtpServerNotConfigured);
            // The sender is picked once for all receivers: a user address that passes
            // IsValidEMailAddress wins, and a missing user, a missing address or an invalid one
            // falls back to the project's default sender and display name.
            var sender = _currentUser?.EMail is { } address && address.IsValidEMailAddress()
                ? new MailAddress(address, _currentUser.NameIntelli)
                : new MailAddress(settings.EMailDefaultSenderAddress, settings.EMailDefaultSenderDisplayName);
            // Returns the text unchanged when there is no replacer or the text is empty or blank.
            string Replace(string text) => information.EMailPlaceholderReplacer == null || string.IsNullOrWhiteSpace(text) ? text : information.EMailPlaceholderReplacer.ReplacePlaceholders(text);
            // Each receiver gets a separate message and SMTP client, so no receiver sees the other
            // addresses; two receivers mean two sends. An exception from Send ends the loop, so
            // earlier receivers have been mailed and later ones have not.
            foreach (var receiver in information.ReceiverEMailAddresses)
            {
                using var message = new MailMessage { From = sender, Subject = Replace(information.MessageSubject), Body = Replace(information.MessageBody), BodyEncoding = Encoding.UTF8, SubjectEncoding = Encoding.UTF8 };
                // The receiver's address also serves as its display name.
                message.To.Add(new MailAddress(receiver, receiver));
                // A null attachment list adds nothing.
                foreach (var path in information.AttachmentFilePaths ?? [])
                    message.Attachments.Add(new Attachment(path));
                // Built from the project's SMTP settings in the same model the Windows client
                // service uses, and disposed after each send.
                using var client = WindowsClientServiceController.getSmtpClient(new EMailSmtpServerModel
                {
                    SmtpServer = settings.SmtpServer, SmtpPort = settings.SmtpPort, SmtpUseDefaultCredentials = settings.SmtpUseDefaultCredentials,
                    SmtpEnableSsl = settings.SmtpEnableSsl, SmtpUserName = settings.SmtpUserName, SmtpUserPassword = settings.SmtpUserPassword,
                    SmtpUserDomain = settings.SmtpUserDomain
                });
                client.Send(message);
            }
        }
    }

    public sealed class FastWebApiHostOptions(RuntimeAppBaseHost host) : RuntimeAppBaseHostOptions(host);
}
