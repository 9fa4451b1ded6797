using Newtonsoft.Json.Linq;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.SavedViews;

/// <summary>
/// Named query plan of a saved view.
/// </summary>
internal sealed record ProjectQueryView(Guid Id, string Name, JObject Plan);
