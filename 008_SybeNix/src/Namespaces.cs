// Namespaces that the callers import but take no type from; each holds one marker so the import resolves.
namespace SybeNix.Runtime.Code.BusinessLogic.Reports { internal static class NamespaceMarker { } }
namespace SybeNix.RuntimeBase.Code.BusinessLogic.Reports { internal static class NamespaceMarker { } }
namespace SybeNix.PlugInConnector.Base { internal static class NamespaceMarker { } }
