/*
 * Base for client-to-server requests that identifies the caller by API key, session, project,
 * project user, client machine, user, instance and domain, plus the local project folder and
 * Language2.
 */
namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Base
{
    public abstract class ClientServerCommunicationToServerBaseModel
    {
        /// <summary>
        /// Has no initializer, so it stays DateTime.MinValue unless the sender sets it.
        /// </summary>
        public DateTime TimeStamp { get; set; }

        public string ApiKey { get; set; } = null!;

        public string ClientMachineUnique { get; set; } = null!;

        public string ClientUserUnique { get; set; } = null!;

        public string ClientInstanceUnique { get; set; } = null!;

        public int ProjectUserID { get; set; }

        public string ProjectUserUnique { get; set; } = null!;

        public string SessionID { get; set; } = null!;

        public string ProjectUnique { get; set; } = null!;

        public string ClientProjectLocalFolderPath { get; set; } = null!;

        public string ClientMachineName { get; set; } = null!;

        public string ClientUserName { get; set; } = null!;

        public string ClientUserDomainName { get; set; } = null!;

        public string Language2 { get; set; } = null!;
    }
}
