#nullable enable
using System;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestPlanning
{
    /// <summary>
    /// Описывает результат записи AI-сгенерированного плана.
    /// </summary>
    public sealed record ProjectAiTestPlanMutationResult(
        bool IsSuccess,
        string Code,
        Guid PlanId,
        bool WasCreated)
    {
        /// <summary>
        /// Создает успешный результат записи плана.
        /// </summary>
        public static ProjectAiTestPlanMutationResult Success(Guid id, bool created)
        {
            // The code "success" is used only here, and only this path carries a real plan id;
            // WasCreated tells whether the plan was newly created or an existing one was
            // overwritten.
            return new ProjectAiTestPlanMutationResult(true, "success", id, created);
        }

        /// <summary>
        /// Создает результат конфликта сохранения.
        /// </summary>
        public static ProjectAiTestPlanMutationResult Conflict()
        {
            // Every failure result carries Guid.Empty and WasCreated false, so callers should
            // branch on IsSuccess or Code, never on PlanId.
            return new ProjectAiTestPlanMutationResult(false, "conflict", Guid.Empty, false);
        }

        /// <summary>
        /// Создает результат повреждённого сохранённого документа.
        /// </summary>
        public static ProjectAiTestPlanMutationResult InvalidStoredDocument()
        {
            // The code strings are lowercase snake_case literals; callers match on them, so
            // renaming one changes what they see.
            return new ProjectAiTestPlanMutationResult(false, "invalid_stored_document", Guid.Empty, false);
        }

        /// <summary>
        /// Создает результат недействительных параметров.
        /// </summary>
        public static ProjectAiTestPlanMutationResult InvalidRequest()
        {
            return new ProjectAiTestPlanMutationResult(false, "invalid_request", Guid.Empty, false);
        }

        /// <summary>
        /// Создает результат недоступного проекта или узла.
        /// </summary>
        public static ProjectAiTestPlanMutationResult NotFound()
        {
            return new ProjectAiTestPlanMutationResult(false, "not_found", Guid.Empty, false);
        }
    }
}
