// Namespaces that the callers import but take no type from; each holds one marker so the import resolves.
namespace DevExpress.DataProcessing { internal static class NamespaceMarker { } }
namespace SybeNix.Runtime.Code.BusinessLogic.ObjectMetaInformation { internal static class NamespaceMarker { } }
namespace SybeNix.Runtime.Code.BusinessLogic.Plugins { internal static class NamespaceMarker { } }
namespace SybeNix.Runtime.Code.BusinessLogic.RunHost { internal static class NamespaceMarker { } }
namespace SybeNix.Runtime.Code.BusinessLogic.Settings { internal static class NamespaceMarker { } }
namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.Templates.Models { internal static class NamespaceMarker { } }
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainerAnalysers { internal static class NamespaceMarker { } }
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEvents { internal static class NamespaceMarker { } }
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestHistoryEntries { internal static class NamespaceMarker { } }
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestVariants { internal static class NamespaceMarker { } }
