using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;

/// <summary>
/// Запись комментария в существующую карточку дефекта во внешней BugTracker.
/// </summary>
/// <param name="Code">Технический код результата.</param>
/// <param name="Owner">Владелец черновика внешней ссылки.</param>
/// <param name="Link">Внешняя ссылка.</param>
/// <param name="Comment">Текст комментария.</param>
/// <param name="Attachments">Вложения внешней ссылки, загруженные в MediaStorage.</param>
public sealed record DefectCommentPlan(
    DefectWorkflowCode Code,
    DefectLinkOwner Owner,
    BugTrackerItem? Link,
    string? Comment,
    IReadOnlyList<Attachment> Attachments)
{
    /// <summary>
    /// Определяет, что рабочий процесс завершился без ошибок.
    /// </summary>
    public bool IsSuccess => Code == DefectWorkflowCode.Succeeded;
}
