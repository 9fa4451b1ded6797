using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;

/// <summary>
/// Сведения, которые используются при createItem во внешней BugTracker.
/// </summary>
/// <param name="Summary">Краткое описание проблемы из формы BugTracker.</param>
/// <param name="Description">Подробное описание проблемы из формы BugTracker или шаблона.</param>
/// <param name="AdvancedSettings">Значения расширенных настроек внешней ссылки.</param>
public sealed record DefectCreatePayload(string Summary, string Description, Dictionary<string, string> AdvancedSettings);
