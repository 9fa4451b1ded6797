/*
 * Contracts for project AI chat: a link builder with one string method per project page or item,
 * some taking an int id, and an evidence collector that gathers evidence for a question from
 * earlier turns, a context envelope, the project, the user and the AI request context.
 */
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Http;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.Context;
using RuntimeWebMain.AI.ProjectChat;
using SybeNix.Runtime.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;
using SybeNix.WebMvcApplication.Code.Authentication;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectChat
{
    public interface IProjectAiChatLinkBuilder
    {
        string ProjectHome();
        string Requirements();
        /// <summary>
        /// Each id-taking method gets a plain int, so the type cannot tell a folder id from a
        /// requirement id.
        /// </summary>
        string RequirementFolder(int id);
        string RequirementDocument(int id);
        string Requirement(int id);
        string TestLibrary();
        string TestUnit(int id);
        string TestCase(int id);
        string TestPlansAndRuns();
        string ProjectEnvironments();
        string TestPlan(int id);
        string TestRun(int id);
        string ProjectUsers();
        string ReleaseContexts();
        string ChangeIntelligence();
        string Attachment(int id);
        string DashboardResult(int id);
    }

    public interface IProjectAiChatEvidenceCollector
    {
        Task<ProjectAiChatEvidenceSet> CollectAsync(string question,
            IReadOnlyList<ProjectAiChatConversationContextTurn> previousTurns,ProjectAiContextEnvelope contextEnvelope,
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
            SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,AiRequestContext aiContext,CancellationToken cancellationToken);
    }
}
