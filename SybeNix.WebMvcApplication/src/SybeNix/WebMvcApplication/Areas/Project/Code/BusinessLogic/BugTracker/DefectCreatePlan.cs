using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;

/// <summary>
/// Создание карточки дефекта во внешней BugTracker.
/// </summary>
/// <param name="Code">Технический код результата.</param>
/// <param name="Owner">Владелец черновика внешней ссылки.</param>
/// <param name="Fields">Мета-поля внешней системы, которые пользователь заполнил в форме.</param>
/// <param name="Attachments">Вложения внешней ссылки, загруженные в MediaStorage.</param>
/// <param name="Payload">Снимок черновика.</param>
public sealed record DefectCreatePlan(
    DefectWorkflowCode Code,
    DefectLinkOwner Owner,
    IReadOnlyList<DefectFieldValue> Fields,
    IReadOnlyList<Attachment> Attachments,
    DefectCreatePayload Payload = null)
{
    /// <summary>
    /// Определяет, что рабочий процесс завершился без ошибок.
    /// </summary>
    public bool IsSuccess => Code == DefectWorkflowCode.Succeeded;
}
