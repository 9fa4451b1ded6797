/*
 * Base for server replies, carrying session ID, success flag, error text, stack trace and a flag
 * for logging failure only as a warning.
 */
namespace SybeNix.RuntimeClientServerShared.CommunicationModels.Base
{
    public abstract class ClientServerCommunicationFromServerBaseModel
    {
        public string SessionID { get; set; } = null!;

        public bool IsSuccess { get; set; }

        public bool OnlyLogFailureAsWarning { get; set; }

        public string ErrorMessage { get; set; } = null!;

        public string StackTrace { get; set; } = null!;

        /// <summary>
        /// Local time, set when the object is constructed.
        /// </summary>
        public DateTime TimeStamp { get; set; } = DateTime.Now;
    }
}
