using SybeNix.Runtime.Code.BusinessLogic.BugTracker;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;

/// <summary>
/// Результат выполнения <see cref="DefectCreatePlan"/>.
/// </summary>
/// <param name="Code">Технический код результата.</param>
/// <param name="Owner">Владелец черновика внешней ссылки.</param>
/// <param name="Link">Созданная внешняя ссылка, или null, если черновик не был создан.</param>
/// <param name="IssueDisplayId">Отображаемый идентификатор карточки дефекта BugTracker.</param>
/// <param name="BacklinkWarning">Предупреждение о частичном успехе backlink-шага.</param>
/// <param name="StatusWarning">Предупреждение о частичном успехе статусного перехода.</param>
public sealed record DefectCreateResult(
    DefectWorkflowCode Code,
    DefectLinkOwner Owner,
    BugTrackerItem? Link,
    string? IssueDisplayId,
    bool BacklinkWarning,
    bool StatusWarning)
{
    /// <summary>
    /// Определяет, что рабочий процесс завершился без ошибок.
    /// </summary>
    public bool IsSuccess => Code == DefectWorkflowCode.Succeeded;
}
