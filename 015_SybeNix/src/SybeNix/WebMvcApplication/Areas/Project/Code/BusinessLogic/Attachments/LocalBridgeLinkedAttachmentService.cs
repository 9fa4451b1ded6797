using SybeNix.Runtime.Code.Json;
using SybeNix.Runtime.Code.Managers;
using SybeNix.Runtime.Code.Managers.Model;
using SybeNix.Runtime.Code.Managers.Project;
using SybeNix.Runtime.Code.Managers.Repositories;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;
