/*
 * Serves the comment discussion attached to a project object, which is identified by a kind string
 * and an integer id: reading pages, mention suggestions, Markdown preview, adding, removing, and a
 * link endpoint used by notification mail. Each request endpoint passes through Invoke, which
 * checks the current project, an active user, the comments setting, demo-visitor status for writes
 * and read access to the target, then serializes the operation's result as camelCase JSON. Invoke
 * maps expected rejection exceptions to status codes. Comment Markdown reaches the browser only
 * after HTML conversion and sanitizing in Render. The nested CommentMentionMail validates mentions
 * and sends mail, and it builds the links that Open later resolves.
 */
using Ganss.Xss;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Comments;
using SybeNix.Runtime.Code.BusinessLogic.EMails;
using SybeNix.Runtime.Code.BusinessLogic.Notifications;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Code.AI.Demo;
using SybeNix.WebMvcApplication.Localization;
using ZL = Ralvenor.VoyagerLibrary.Core.Logging.LogCentral;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

/// <summary>
/// Target-bound comment discussion for project-user pages. Read access to the target is re-checked
/// on every request.
/// </summary>
[Area("Project")]
[Authorize(Policy = "project")]
[Route("project/comments")]
[ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
public sealed class ObjectCommentsController(
    IAuthorizationService authorizationService,
    ILogger<ObjectCommentsController> logger) : ProjectMvcBaseController
{
    /// <summary>
    /// Invoke uses these settings for every JSON response, so record properties such as
    /// AddReceipt.MailFailed are sent as mailFailed.
    /// </summary>
    private static readonly JsonSerializerSettings JsonSettings = new()
    {
        ContractResolver = new CamelCasePropertyNamesContractResolver()
    };

    /// <summary>
    /// This is the body shared by preview, add and remove. Kind and Id select the target. Markdown
    /// is read by preview and add, CommentId by add and remove, and ParentId and MentionUserIds by
    /// add only.
    /// </summary>
    public sealed record CommentRequest(
        string Kind,
        int Id,
        Guid CommentId,
        string Markdown,
        Guid? ParentId,
        int[] MentionUserIds);

    /// <summary>
    /// When Created is false, AddComment sends no mail and no reply notification, and MailFailed is
    /// false. MailFailed is true when any selected mention could not be validated or delivered.
    /// </summary>
    public sealed record AddReceipt(Guid CommentId, bool Created, bool MailFailed);

    /// <summary>
    /// This is a read operation, so shared demo visitors may use it. Comments and activity are
    /// paged separately, and the caller passes back the next offsets returned in the page.
    /// </summary>
    [HttpGet("read")]
    public Task<IActionResult> Read(string kind, int id, int offset = 0, Guid? commentId = null,
        int activityOffset = 0)
        => Invoke(new ObjectCommentTarget(kind, id), false, (project, user, target) =>
        {
            ObjectCommentPage page = ObjectCommentService.Read(
                project, user, target, offset, commentId, activityOffset);
            return Responses(page, user.ID);
        });

    /// <summary>
    /// A missing query reaches Suggest as an empty string.
    /// </summary>
    [HttpGet("mentions")]
    public Task<IActionResult> Mentions(string kind, int id, string query)
        => Invoke(new ObjectCommentTarget(kind, id), false, (project, user, target) =>
            ObjectCommentService.Suggest(project, user, target, query ?? ""));

    /// <summary>
    /// Nothing is persisted, but read access to the target is still checked. The Markdown goes
    /// through the same Render path as stored comments.
    /// </summary>
    [HttpPost("preview")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(65536)]
    public Task<IActionResult> Preview([FromBody] CommentRequest request)
        => WithRequest(request, false, (_, _, _, input) => new { html = Render(input.Markdown) });

    [HttpPost("add")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(65536)]
    public Task<IActionResult> Add([FromBody] CommentRequest request)
        => WithRequest(request, true, AddComment);

    /// <summary>
    /// An ArgumentException raised here becomes a 400 response in Invoke.
    /// </summary>
    internal static AddReceipt AddComment(Runtime.Code.BusinessLogic.Projects.Project project, User user,
        ObjectCommentTarget target, CommentRequest input)
    {
        // A list longer than MaximumMentions (for example 21 ids) is rejected before anything is
        // stored. A null list passes here and is treated as empty further down.
        if (input.MentionUserIds is { Length: > CommentMentionMail.MaximumMentions })
        {
            throw new ArgumentException();
        }

        // Persist before attempting outbound mail: a mail-server outage or recipient rejection must not hide or
        // duplicate the comment.
        ObjectCommentAddResult result = ObjectCommentService.Add(project, user, target,
            input.CommentId, input.Markdown ?? "", input.ParentId);
        // Because of the && short-circuit, Send runs only when the service reports a new comment.
        bool mailFailed = result.Created
            && CommentMentionMail.Send(project, user, target, result.Comment, input.MentionUserIds ?? []);
        // Replies notify the author of the replied-to comment.
        if (result.Created && result.ReplyAuthorId is { } authorId
            && project.UserManager.GetUserByID(authorId) is { } other)
        {
            // If the replied-to author no longer resolves to a user, the reply notification is
            // skipped without any error.
            ProjectNotificationService.PublishComment(project, NotificationKind.CommentReply, user, other,
                target, result.Comment.Id);
        }

        return new AddReceipt(result.Comment.Id, result.Created, mailFailed);
    }

    /// <summary>
    /// The smaller size limit fits a body that needs no Markdown. Only CommentId is used.
    /// </summary>
    [HttpPost("remove")]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(4096)]
    public Task<IActionResult> Remove([FromBody] CommentRequest request)
        => WithRequest(request, true, (project, user, target, input) =>
        {
            ObjectCommentService.Remove(project, user, target, input.CommentId);
            return new { removed = true };
        });

    /// <summary>
    /// A null body yields 400 before any project or user lookup. Otherwise the four-argument
    /// operation is adapted to Invoke's three-argument form, with the request captured.
    /// </summary>
    private Task<IActionResult> WithRequest(CommentRequest request, bool write,
        Func<Runtime.Code.BusinessLogic.Projects.Project, User, ObjectCommentTarget, CommentRequest, object> operation)
    {
        if (request is null)
        {
            return Task.FromResult<IActionResult>(BadRequest());
        }

        return Invoke(new ObjectCommentTarget(request.Kind, request.Id), write,
            (project, user, target) => operation(project, user, target, request));
    }

    /// <summary>
    /// The checks run in a fixed order: model state (400), project and active user (403), comments
    /// enabled (404), demo visitor on writes (403), then read access (403).
    /// </summary>
    private async Task<IActionResult> Invoke(ObjectCommentTarget target, bool write,
        Func<Runtime.Code.BusinessLogic.Projects.Project, User, ObjectCommentTarget, object> operation)
    {
        if (!ModelState.IsValid)
        {
            return BadRequest();
        }

        // The user is looked up through the current project's user manager, so the id must belong
        // to that project.
        var project = this.GetCurrentProject();
        User? user = project?.UserManager.GetUserByID(this.GetCurrentUserId());
        if (project is null || user is null || !user.IsActive)
        {
            return HttpForbiddenResult();
        }

        if (!project.Settings.CommentsEnabled)
        {
            return NotFound();
        }

        // Only write operations are blocked here. Read, mentions and preview remain open to shared
        // visitors.
        if (write && await PublicDemoAccessMiddleware.IsSharedVisitorAsync(this.HttpContext))
        {
            // Shared demo visitors may not write comments.
            return HttpForbiddenResult();
        }

        // The scope is opened after the cheap checks and covers both the access check and the
        // operation.
        using var databaseScope = new ProjectRequestOperationScope(HttpContext, project, user.ID);
        try
        {
            // Re-check read access to the target on every request.
            if (!ObjectCommentService.CanRead(project, user, target))
            {
                return HttpForbiddenResult();
            }

            return new JsonResult(operation(project, user, target), JsonSettings);
        }
        catch (Exception ex) when (ex is ArgumentException or UnauthorizedAccessException
            or KeyNotFoundException or InvalidOperationException)
        {
            // These exception types are treated as expected rejections and logged at information
            // level. Any other exception type propagates out of Invoke.
            logger.LogInformation(ex, "Comment operation rejected for project object {ObjectKind} {ObjectId}.",
                target.Kind, target.Id);
            // ProjectSchemaUpgradeRequiredException is tested first, and it can only reach this
            // point if it derives from one of the filtered types. Otherwise the mapping is:
            // UnauthorizedAccessException gives 403, KeyNotFoundException gives 404,
            // InvalidOperationException gives 409, and any other ArgumentException gives 400.
            return ex is ProjectSchemaUpgradeRequiredException
                ? Conflict(new { error = WorkflowText.AdminWeb_ProjectUpgradeRequired })
                : StatusCode(ex is UnauthorizedAccessException ? 403
                    : ex is KeyNotFoundException ? 404
                    : ex is InvalidOperationException ? 409 : 400);
        }
    }

    /// <summary>
    /// Each comment's Markdown is rendered through Render. canWithdraw is true only for the
    /// caller's own comment that is neither withdrawn nor deleted; for example, user 7 viewing
    /// their own withdrawn comment gets false.
    /// </summary>
    private static object Responses(ObjectCommentPage page, int userId) => new
    {
        comments = page.Comments.Select(c => new
        {
            id = c.Id,
            authorId = c.AuthorId,
            authorName = c.AuthorName,
            createdUtc = c.CreatedUtc,
            parentId = c.ParentId,
            withdrawn = c.Withdrawn,
            deleted = c.Deleted,
            html = Render(c.Markdown),
            canWithdraw = c.AuthorId == userId && !c.Withdrawn && !c.Deleted
        }),
        activity = page.Activity,
        nextOffset = page.NextOffset,
        nextActivityOffset = page.NextActivityOffset
    };

    /// <summary>Limited Markdown HTML is the only representation emitted to browsers.</summary>
    private static string Render(string markdown)
    {
        // A new sanitizer is created on every call. IntersectWith narrows the library defaults to
        // the listed names, so a listed tag that is not allowed by default stays disallowed.
        var sanitizer = new HtmlSanitizer();
        sanitizer.AllowedTags.IntersectWith(["a", "p", "br", "em", "strong", "del", "code", "pre", "blockquote",
            "ul", "ol", "li", "hr", "h1", "h2", "h3", "h4", "h5", "h6", "table", "thead", "tbody", "tr", "th", "td"]);
        // Only href, title and start survive, so attributes such as style, class or src are
        // stripped.
        sanitizer.AllowedAttributes.IntersectWith(["href", "title", "start"]);
        // Markdown is converted first and sanitizing runs second, so raw HTML embedded in the
        // Markdown is filtered as well.
        return sanitizer.Sanitize(Runtime.Code.Helper.MarkdownToHtmlConverter.Convert(markdown));
    }

    /// <summary>
    /// Authenticated notification destination. Unless the link's own project is the current one, the browser is
    /// sent to that project's login; a valid comment redirects to the commented object.
    /// </summary>
    [HttpGet("open")]
    [AllowAnonymous]
    public async Task<IActionResult> Open(Guid projectUnique, string kind, int id, Guid commentId)
    {
        // Only the four kinds that ObjectPath can resolve are accepted, together with a positive
        // id and non-empty GUIDs.
        if (!ModelState.IsValid || projectUnique == Guid.Empty || commentId == Guid.Empty || id <= 0
            || kind is not ("test-case" or "requirement" or "run" or "result"))
        {
            return BadRequest();
        }

        // The action allows anonymous access, so the project policy is evaluated by hand. A failed
        // evaluation leaves project null, which leads to the login redirect below.
        var authorization = await authorizationService.AuthorizeAsync(User, "project");
        Runtime.Code.BusinessLogic.Projects.Project? project = authorization.Succeeded
            ? this.GetCurrentProject()
            : null;
        // This branch covers both an anonymous visitor and a user signed in to a different
        // project.
        if (project?.UniqueID != projectUnique)
        {
            // Log in to the link's project first and come back here afterwards.
            var pathBase = Request.PathBase.Value ?? "";
            // The return URL is rebuilt from the validated values rather than the raw query
            // string, includes the path base, and is escaped as a single parameter.
            var returnUrl = pathBase + CommentMentionMail.OpenPath(projectUnique,
                new ObjectCommentTarget(kind, id), commentId);
            return LocalRedirect(pathBase + "/project/account/login?projectUnique=" + projectUnique.ToString("D")
                + "&returnUrl=" + Uri.EscapeDataString(returnUrl));
        }

        if (!project.Settings.CommentsEnabled)
        {
            return NotFound();
        }

        // Read access is checked again here before the redirect, just as Invoke does for the other
        // endpoints.
        User? user = project.UserManager.GetUserByID(this.GetCurrentUserId());
        var target = new ObjectCommentTarget(kind, id);
        if (user is null || !ObjectCommentService.CanRead(project, user, target))
        {
            return HttpForbiddenResult();
        }

        var path = CommentMentionMail.ObjectPath(project, target, commentId);
        // A null path, such as a result without a resolvable variant, gives 404.
        return path is null ? NotFound() : LocalRedirect(Request.PathBase.Value + path);
    }

    /// <summary>Validates @mentions against current participant rules and sends notification mail.</summary>
    internal static class CommentMentionMail
    {
        /// <summary>
        /// Add rejects requests above this count before persisting.
        /// </summary>
        internal const int MaximumMentions = 20;

        /// <summary>
        /// Returns true if at least one distinct recipient other than the sender failed. For
        /// example, [5, 5, 9], where 9 may not be mentioned, processes 5 once, fails on 9, and
        /// returns true. An empty selection returns false.
        /// </summary>
        internal static bool Send(Runtime.Code.BusinessLogic.Projects.Project project, User sender,
            ObjectCommentTarget target, ObjectCommentEntry comment, int[] selected)
        {
            if (selected.Length == 0)
            {
                return false;
            }

            bool failed = false;
            foreach (var id in selected.Distinct())
            {
                // The sender's own id is skipped without counting as a failure.
                if (id == sender.ID) { continue; }
                try
                {
                    if (!ObjectCommentService.CanMention(project, sender, target, id))
                    {
                        failed = true;
                        continue;
                    }

                    // Only a recipient whose exact @Name appears in the comment body counts as mentioned.
                    var recipient = project.UserManager.GetUserByID(id);
                    // A permitted id whose user is missing, or whose exact @Name is absent from
                    // the body, counts as a failure.
                    if (recipient is null || !ContainsMention(comment.Markdown, recipient.NameIntelli))
                    {
                        failed = true;
                        continue;
                    }

                    // The mail is sent from the callback, which can also set the captured failed
                    // flag. Whether and when the callback runs is up to PublishComment.
                    ProjectNotificationService.PublishComment(project, NotificationKind.CommentMention, sender,
                        recipient, target, comment.Id, () =>
                    {

                        Uri? link = BuildLink(project, target, comment.Id);
                        // Missing SMTP configuration, an unusable base URL or an invalid recipient
                        // address skips the mail and marks failure.
                        if (!project.Settings.IsSmtpClientConfigured || link is null
                            || !MailAddress.TryCreate(recipient.EMail, out MailAddress? mailRecipient))
                        {
                            failed = true;
                            return;
                        }

                        IEMailSendingProvider provider = project.Context.EMailSendingProvider;
                        var message = new EMailInformation
                        {
                            ReceiverEMailAddresses = [mailRecipient.Address],
                            MessageSubject = ObjectCommentRes.Get("MailSubject"),
                            MessageBody = ObjectCommentRes.Get("MailBody")
                                + Environment.NewLine + link.AbsoluteUri
                        };
                        provider.SendEMail(message);
                    });
                }
                catch (Exception ex)
                {
                    // Only the exception type and stack trace are logged. The failure is recorded
                    // and the loop continues with the next recipient.
                    ZL.Current.LogWarn("Comment notification failed (" + ex.GetType().Name + ")."
                        + Environment.NewLine + ex.StackTrace);
                    failed = true;
                }
            }

            return failed;
        }

        /// <summary>Exact-name mention token; a letter, digit or underscore directly before the "@" or after the
        /// name means no mention, so "prefix@TestLeader" and "@TestLeaderX" do not count.</summary>
        private static bool ContainsMention(string? text, string name)
            => !string.IsNullOrWhiteSpace(name) && Regex.IsMatch(text ?? "",
                @"(?<![\p{L}\p{N}_])@" + Regex.Escape(name) + @"(?![\p{L}\p{N}_])",
                RegexOptions.CultureInvariant);

        /// <summary>
        /// Returns null unless the base URL is an absolute http or https URL with no user info,
        /// query or fragment.
        /// </summary>
        private static Uri? BuildLink(Runtime.Code.BusinessLogic.Projects.Project project,
            ObjectCommentTarget target, Guid commentId)
        {
            if (!Uri.TryCreate(project.Settings.WebAccessBaseUrl, UriKind.Absolute, out Uri? baseUrl)
                || baseUrl.Scheme is not ("http" or "https")
                || baseUrl.UserInfo.Length > 0 || baseUrl.Query.Length > 0 || baseUrl.Fragment.Length > 0
                // A path starting with "//" would be parsed as a scheme-relative URI with another host.
                || baseUrl.AbsolutePath.StartsWith("//", StringComparison.Ordinal))
            {
                return null;
            }

            return new Uri(baseUrl, baseUrl.AbsolutePath.TrimEnd('/') + OpenPath(project.UniqueID, target, commentId));
        }

        /// <summary>
        /// GUIDs use the hyphenated "D" format and the id uses invariant digits, which keeps them
        /// matching what Open binds.
        /// </summary>
        internal static string OpenPath(Guid projectId, ObjectCommentTarget target, Guid commentId)
            => "/project/comments/open?projectUnique=" + projectId.ToString("D")
                + "&kind=" + target.Kind + "&id=" + target.Id.ToString(CultureInfo.InvariantCulture)
                + "&commentId=" + commentId.ToString("D");

        /// <summary>
        /// The planned result is looked up only for the "result" kind. Every path ends in "?" or
        /// "&amp;", so commentId is appended as the next query parameter.
        /// </summary>
        internal static string? ObjectPath(Runtime.Code.BusinessLogic.Projects.Project project,
            ObjectCommentTarget target, Guid commentId)
        {
            var id = target.Id.ToString(CultureInfo.InvariantCulture);
            PlannedTestCaseResultItem? result = target.Kind == "result"
                ? project.TestRunManager.GetPlannedTestCaseResultItemByID(target.Id)
                : null;
            string? path = target.Kind switch
            {
                "test-case" => "/project/test-library/case/" + id + "?",
                "requirement" => "/project/requirements/chapter/" + id + "?",
                "run" => "/project/testrun/details/" + id + "?",
                "result" => result?.PlannedTestCaseVariant is { ID: > 0 } variant
                    ? "/project/testcase/details/" + variant.ID.ToString(CultureInfo.InvariantCulture)
                        + "?commentResultId=" + id + "&"
                    : null,
                _ => null
            };
            // For example, test case 42 becomes
            // "/project/test-library/case/42?commentId=…#ObjectCommentsSection", and result 17
            // with variant 8 becomes
            // "/project/testcase/details/8?commentResultId=17&commentId=…#ObjectCommentsSection".
            return path is null ? null : path + "commentId=" + commentId.ToString("D") + "#ObjectCommentsSection";
        }
    }
}
