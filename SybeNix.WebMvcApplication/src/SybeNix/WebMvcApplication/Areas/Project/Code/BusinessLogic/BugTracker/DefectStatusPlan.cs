using SybeNix.Runtime.Code.BusinessLogic.BugTracker;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;

/// <summary>
/// Переход существующей карточки дефекта во внешней системе в другое состояние.
/// </summary>
/// <param name="Code">Технический код результата.</param>
/// <param name="Owner">Владелец черновика внешней ссылки.</param>
/// <param name="Link">Внешняя ссылка.</param>
/// <param name="BeforeState">Состояние до перехода.</param>
/// <param name="ExternalState">Состояние после выполнения перехода во внешней системе.</param>
public sealed record DefectStatusPlan(
    DefectWorkflowCode Code,
    DefectLinkOwner Owner,
    BugTrackerItem? Link,
    string? BeforeState,
    string? ExternalState = null)
{
    /// <summary>
    /// Определяет, что рабочий процесс завершился без ошибок.
    /// </summary>
    public bool IsSuccess => Code == DefectWorkflowCode.Succeeded;
}
