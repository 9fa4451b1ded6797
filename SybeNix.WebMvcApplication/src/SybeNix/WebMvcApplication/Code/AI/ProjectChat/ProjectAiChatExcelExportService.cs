/*
 * Rebuilds the Excel export for one rich result of a succeeded chat turn by running that result's
 * stored export query again, rather than reusing rows saved with the chat. CreateAsync checks the
 * result ID's format and loads the conversation scoped to the project and user. It then finds the
 * turn and the result, caps the row limit at 200 and executes a single-step plan with the current
 * project and user. Finally it rebuilds evidence from the turn's question and hands the step and
 * answer passport to the exporter. Every failed check or lookup along the way returns null.
 */
using System.Globalization;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;
using SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectChat;

/// <summary>Server-side source of truth for AI chat spreadsheet exports.</summary>
public sealed class ProjectAiChatExcelExportService
{
    private readonly IProjectAiChatHistoryStore historyStore;
    private readonly ProjectKnowledgeExecutionService executionService;
    private readonly ProjectKnowledgeEvidenceBuilder evidenceBuilder;
    private readonly ProjectAiChatExcelExporter exporter;

    /// <summary>Creates the bounded server-side Excel export service.</summary>
    public ProjectAiChatExcelExportService(
        IProjectAiChatHistoryStore historyStore,
        ProjectKnowledgeExecutionService executionService,
        ProjectKnowledgeEvidenceBuilder evidenceBuilder,
        ProjectAiChatExcelExporter exporter)
    {
        this.historyStore = historyStore;
        this.executionService = executionService;
        this.evidenceBuilder = evidenceBuilder;
        this.exporter = exporter;
    }

    /// <summary>Regenerates a bounded permission-filtered grid from persisted chat evidence.</summary>
    public async Task<ProjectAiChatExcelFile?> CreateAsync(
        Guid chatId,
        Guid turnId,
        string resultId,
        Project project,
        User user,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(project);
        ArgumentNullException.ThrowIfNull(user);

        // A malformed ID gives null, the same result as an unknown one, before any store access.
        if (!IsResultId(resultId))
        {
            return null;
        }

        var conversation = await historyStore.GetAsync(
            chatId,
            project.UniqueIDAsString,
            user.ID.ToString(CultureInfo.InvariantCulture),
            cancellationToken);
        // Only Succeeded turns count, so a failed or pending turn gives null. SingleOrDefault
        // throws if more than one item matches.
        var turn = conversation?.Turns.SingleOrDefault(item =>
            item.TurnId == turnId && item.Status == ProjectAiChatTurnStatus.Succeeded);
        var richResult = turn?.Evidence.RichResults.SingleOrDefault(item =>
            string.Equals(item.ResultId, resultId, StringComparison.Ordinal));
        if (richResult?.CanExportExcel != true || richResult.ExportQuery is null)
        {
            return null;
        }

        // The step ID is set to the result ID, and the limit is clamped: a stored limit of 500
        // becomes 200, and 50 stays 50.
        var query = richResult.ExportQuery with
        {
            StepId = richResult.ResultId,
            Limit = Math.Min(richResult.ExportQuery.Limit, 200)
        };
        var plan = new ProjectKnowledgeQueryPlan("project-knowledge-query/v1", [query]);
        var result = executionService.Execute(plan, project, user, cancellationToken);
        // The plan holds exactly one query, and Single throws if the result has any other number
        // of steps.
        var step = result.Steps.Single();
        // The turn is known to be non-null here, because a non-null richResult could only come
        // from a non-null turn.
        var evidence = evidenceBuilder.Build(turn!.Question, project.UniqueIDAsString, result);
        return exporter.Create(step, project.Name ?? string.Empty, result.GeneratedUtc, evidence.AnswerPassport);
    }

    private static bool IsResultId(string value)
    {
        return !string.IsNullOrWhiteSpace(value)
            && value.Length <= 64
            && value.All(character => char.IsAsciiLetterOrDigit(character) || character is '-' or '_');
    }
}
