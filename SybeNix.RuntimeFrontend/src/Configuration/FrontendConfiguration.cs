using SybeNix.RuntimeFrontend.Environment;

namespace SybeNix.RuntimeFrontend.Configuration
{
    /// <summary>
    /// The server backend a desktop client talks to, kept in the client's environment under the
    /// settings "backendServerUrl" and "backendServerApiKey".
    /// </summary>
    public sealed class FrontendConfiguration
    {
        private const string BackendServerUrlKey = "backendServerUrl";
        private const string BackendServerApiKeyKey = "backendServerApiKey";

        private readonly IFrontendEnvironment _environment;

        public FrontendConfiguration(IFrontendEnvironment environment)
        {
            _environment = environment;
        }

        public string BackendServerUrl
        {
            get => _environment.GetValue(BackendServerUrlKey);
            set => _environment.SetValue(BackendServerUrlKey, value);
        }

        public string BackendServerApiKey
        {
            get => _environment.GetValue(BackendServerApiKeyKey);
            set => _environment.SetValue(BackendServerApiKeyKey, value);
        }
    }
}
