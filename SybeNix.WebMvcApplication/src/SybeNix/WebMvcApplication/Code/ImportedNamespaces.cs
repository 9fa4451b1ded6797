// LogCentral and ConvertHelper under the names Code/Helper/FileAccessProtector.cs and ProjectFeatureChecker.cs give them,
// which import Ralvenor.VoyagerLibrary.Logging and .Common (declared below) for Ralvenor.VoyagerLibrary's Core.Logging and Core.Common.
global using LogCentral = Ralvenor.VoyagerLibrary.Core.Logging.LogCentral;
global using ConvertHelper = Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper;
// The requirement pages' issue search answers the issues as the other pages' searches do.
global using RequirementBugTrackerIssueViewModel = SybeNix.WebMvcApplication.Areas.Project.ViewModels.BugTracker.BugTrackerIssueViewModel;

// Namespaces that the views import but take no type from; each holds one marker so the import resolves.
namespace SybeNix.WebMvcApplication.Services.API { internal static class NamespaceMarker { } }
namespace SybeNix.WebMvcApplication.Services.API.Entities { internal static class NamespaceMarker { } }
namespace SybeNix.WebMvcApplication.Models { internal static class NamespaceMarker { } }
namespace SybeNix.Runtime.Code.BusinessLogic.Settings { internal static class NamespaceMarker { } }

// Namespaces that files import and that hold nothing here: ViewModels/TestRun/TestScriptViewElement.cs,
// Code/AppHost/WebHostOptions.cs, Code/Helper/WebHostExecuteMethodHelper.cs, ProjectAiTestDesignMaterialization.cs
// and the two helpers above.
namespace Ralvenor.VoyagerLibrary.Common.ExceptionHandling { }
namespace Ralvenor.VoyagerLibrary.Common.IO { }
namespace Ralvenor.VoyagerLibrary.Common.Settings { }
namespace Ralvenor.VoyagerLibrary.Data.WinForms { }
namespace Ralvenor.VoyagerLibrary.Graphics { }
namespace Ralvenor.VoyagerLibrary.Logging { }
namespace SybeNix.Runtime.Code.BusinessLogic.AI.Resolution { }
namespace SybeNix.Runtime.Code.BusinessLogic.DataProviders.WebBrowser.BrowserSelection { }
namespace SybeNix.Runtime.Code.BusinessLogic.FileSystem { }
namespace SybeNix.Runtime.Code.BusinessLogic.ITestCase { }
namespace SybeNix.Runtime.Code.BusinessLogic.Software { }
namespace SybeNix.Runtime.Code.BusinessLogic.TestRun { }
namespace SybeNix.RuntimeBase.UI.Abstraction { }
namespace SybeNix.RuntimeClientServerShared.CommunicationModels.SiddiProject.AI { }
namespace SybeNix.WebMvcApplication.Code.ExceptionHandling { }
namespace SybeNix.WebMvcApplication.Code.Security { }
namespace SybeNix.WebMvcApplication.ViewModels.Project { }
