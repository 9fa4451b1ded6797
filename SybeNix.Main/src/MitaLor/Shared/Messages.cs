/*
 * String constants for messages: the message key, URI scheme and result values, a URL parameter,
 * and OK.
 */
namespace MitaLor.Shared
{
    public static class Messages
    {
        public const string Message = "Message";
        public const string MessageValueUriScheme = "UriScheme";
        public const string MessageValueResult = "Result";
        public const string ParamUrl = "Url";
        public const string ResultValueOK = "OK";
    }
}
