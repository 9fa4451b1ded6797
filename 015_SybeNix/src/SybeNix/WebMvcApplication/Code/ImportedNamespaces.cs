// Namespaces that the views import but take no type from; each holds one marker so the import resolves.
namespace SybeNix.WebMvcApplication.Services.API { internal static class NamespaceMarker { } }
namespace SybeNix.WebMvcApplication.Services.API.Entities { internal static class NamespaceMarker { } }
namespace SybeNix.WebMvcApplication.Models { internal static class NamespaceMarker { } }
namespace SybeNix.Runtime.Code.BusinessLogic.Settings { internal static class NamespaceMarker { } }
