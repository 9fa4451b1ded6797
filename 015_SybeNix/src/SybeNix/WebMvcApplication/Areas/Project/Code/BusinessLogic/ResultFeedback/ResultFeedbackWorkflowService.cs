using SybeNix.Runtime.Code.Json;
using SybeNix.Runtime.Code.Managers.ModuleResults;
using SybeNix.Runtime.Code.Managers.Project;
using SybeNix.Runtime.Code.Managers.Repositories;
using SybeNix.Runtime.Code.Managers.Security;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ResultFeedback;
