/*
 * Serves MCP tool calls that hand a test run to another user, look up test cases similar to a
 * given title, and read, stop or set status-report schedules. Setting a schedule takes two calls:
 * preview mode validates the input and stores a draft in the preview store for five minutes,
 * returning a token; a later call commits that token, which saves the draft. Failures raised by
 * the subscription layer are turned into AiActionException codes by WithStatusReportErrors. A pair
 * of converters maps schedule configuration between JSON and StatusReportInput, so previews,
 * listings and saves share one shape.
 */
using System.Globalization;
using System.Net.Mail;
using System.Threading.Channels;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;

using SybeNix.Runtime.Code.BusinessLogic.Base;using SybeNix.Runtime.Code.BusinessLogic.Projects;using SybeNix.Runtime.Code.BusinessLogic.Projects.Upgrading;using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Mcp.Code.Models;
using SybeNix.WebMvcApplication.Code.AI.Actions;
using SybeNix.WebMvcApplication.Code.NotificationChannels;
using SybeNix.WebMvcApplication.Code.Services;
using SybeNix.WebMvcApplication.Code.Services.StatusReports;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Mcp.Code.Services;

public sealed partial class McpToolService
{
    JObject HandoverRun(McpAccessContext context, JObject arguments)
    {
        var access = PersonalWriteActor(context);
        // The caller's expected revision goes to the handover service with the run and recipient
        // ids, so the outcome depends on that revision as well as on the ids.
        var result =RunHandoverService.Handover(access.Project,access.User,arguments.Value<int>("runId"),arguments.Value<int>("recipientUserId"),arguments.Value<int>("expectedRevision"));
        // A notification is published only for Appointed, not Unchanged, and only if the run can
        // still be loaded by its id.
        if(result.Outcome==RunHandoverOutcome.Appointed)
        {
            TestRun run =access.Project.TestRunManager.GetTestRunByID(arguments.Value<int>("runId"));
            if(run is not null)
            {
                // The event key joins the run ID and the expected revision; run 42 at revision 7
                // gives "handover:42:7".
                NotificationChannelPublisher.Run("run_handed_over",run,$"handover:{run.ID}:{arguments.Value<int>("expectedRevision")}");
            }
        }
        // Appointed and Unchanged both succeed, with mailStatus null when the result carries none;
        // Forbidden maps to Forbidden, InvalidRecipient to InvalidInput, and every other outcome
        // to Conflict.
        switch(result.Outcome)
        {case RunHandoverOutcome.Appointed:case RunHandoverOutcome.Unchanged:
            return new JObject{["outcome"]=result.Outcome.DeclaredName(),["mailStatus"]=result.MailStatus?.ToString()};
        case RunHandoverOutcome.Forbidden:throw new AiActionException(AiActionErrorCode.Forbidden);
        case RunHandoverOutcome.InvalidRecipient:throw new AiActionException(AiActionErrorCode.InvalidInput);
        default:throw new AiActionException(AiActionErrorCode.Conflict);}
    }
    JObject SimilarCasesRead(McpAccessContext context,JObject arguments)
    {
        var access=context.ProjectAccess;
        // Calls made with the global admin key, or by an inactive user, are refused before the
        // title is looked at.
        if(access.AuthenticatedViaGlobalAdminKey||!access.User.IsActive)throw new UnauthorizedAccessException("Similar test cases require an active project identity.");
        var title=arguments.Value<string>("title")?.Trim();
        // The title is trimmed before validation; a missing title reaches ValidTitles as a
        // one-element array holding null.
        if(!SimilarTestCasesService.ValidTitles([title]))throw new McpInvalidParamsException("A test case title must contain between 3 and 250 characters.");
        // Single requires Find to yield exactly one result for the one title passed; the search is
        // cancelled if the request is aborted, and runs uncancellable without an HttpContext.
        var result=SimilarTestCasesService.Find(access.Project,access.User,[title],_httpContextAccessor.HttpContext?.RequestAborted??CancellationToken.None).Single();
        return JObject.FromObject(result);
    }
    JObject StatusReportCall(McpAccessContext context,JObject arguments,string operation)
    {
        var access=PersonalWriteActor(context);var http=_httpContextAccessor.HttpContext!;
        // Non-secure transport is refused before any header is set or any schedule is touched.
        if(!AcceptanceInvitationSession.IsSecureTransport(http.Request))throw new AiActionException(AiActionErrorCode.Forbidden);
        http.Response.Headers.CacheControl="no-store";
        http.Response.Headers["Referrer-Policy"]="no-referrer";
        var subscriptions=http.RequestServices.GetRequiredService<StatusReportSubscriptions>();
        // Every branch runs inside the wrapper, so subscription exceptions reach the client as
        // action error codes.
        return WithStatusReportErrors(()=>
        {
            long? id=arguments.Value<long?>("scheduleId");
            if(operation=="garravio_status_report_schedule_read")
            {
                // With a scheduleId only that schedule is returned, or NotFound is raised; without
                // one every schedule that List returns is included.
                var items=id.HasValue?new[]{ReadStatusReport(subscriptions,access,id.Value)}:subscriptions.List(access.Project,access.User);
                return new JObject{["items"]=new JArray(items.Select(StatusReportItem))};
            }
            if(operation=="garravio_status_report_schedule_stop")
            {
                // The caller's revision is passed to Stop, and a false result is reported as
                // Conflict.
                if(!subscriptions.Stop(access.Project,access.User,id!.Value,arguments.Value<long>("revision")))throw new AiActionException(AiActionErrorCode.Conflict);
                return new JObject{["scheduleId"]=id,["stopped"]=true};
            }
            var previews=http.RequestServices.GetRequiredService<AiActionPreviewStore>();
            // The binding ties the preview to project, user, access key and the MCP surface; the
            // principal string is the key id plus the user GUID in D format, and the confirm call
            // must build the same binding.
            var actor=new AiActionActorBinding(access.Project.UniqueIDAsString,access.User.ID,$"{access.KeyId}/{access.User.UniqueID:D}",AiCapabilitySurface.Mcp);
            // Only mode "preview" prepares a draft; any other mode is treated as a confirmation of
            // previewToken.
            return arguments.Value<string>("mode")=="preview"?PrepareStatusReport(subscriptions,previews,access,actor,arguments,id):
                ConfirmStatusReport(subscriptions,previews,access,actor,arguments.Value<string>("previewToken")!);
        });
    }
    /// <summary>
    /// The specific exception types are caught before the general ArgumentException and
    /// InvalidOperationException; any other exception propagates unchanged.
    /// </summary>
    static JObject WithStatusReportErrors(Func<JObject> operation)
    {
        try{return operation();}
        catch(UnauthorizedAccessException exception){throw new AiActionException(AiActionErrorCode.Forbidden,exception);}
        catch(ProjectSchemaUpgradeRequiredException exception){throw new AiActionException(AiActionErrorCode.ProjectUpgradeRequired,WorkflowText.AdminWeb_ProjectUpgradeRequired,exception);}
        catch(StatusReportConfigurationException exception){throw new AiActionException(AiActionErrorCode.InvalidInput,StatusReportUiText.Get("MailConfiguration"),exception);}
        catch(ArgumentException exception){throw new AiActionException(AiActionErrorCode.InvalidInput,exception);}
        catch(InvalidOperationException exception){throw new AiActionException(AiActionErrorCode.Conflict,exception);}
    }
    /// <summary>
    /// Builds a preview draft for a new or edited schedule and stores it, returning the token,
    /// expiry, stored preview and replay flag from the handle.
    /// </summary>
    static JObject PrepareStatusReport(StatusReportSubscriptions subscriptions,AiActionPreviewStore previews,McpProjectAccessContext access,AiActionActorBinding actor,JObject arguments,long? id)
    {
        string kind=arguments.Value<string>("targetKind")!;string? target=arguments.Value<string>("targetId");long? revision=arguments.Value<long?>("revision");
        // scheduleId and revision must both be given (edit) or both be absent (create); one
        // without the other is InvalidInput.
        if(id.HasValue!=revision.HasValue)throw new AiActionException(AiActionErrorCode.InvalidInput);
        if(id.HasValue)
        {
            var current=ReadStatusReport(subscriptions,access,id.Value);
            // An edit may not change the target kind or target id.
            if(current.Kind!=kind||current.TargetId!=target)throw new AiActionException(AiActionErrorCode.InvalidInput);
            // A disabled schedule or a revision other than the stored one means the caller's view
            // is stale, so Conflict.
            if(!current.Enabled||current.Revision!=revision!.Value)throw new AiActionException(AiActionErrorCode.Conflict);
        }
        // The preview holds the configuration re-serialized from the validated input rather than
        // the raw arguments.
        var input=subscriptions.Validate(access.Project,access.User,kind,target,StatusReportInputFrom((JObject)arguments["configuration"]!));
        var preview=new JObject{["scheduleId"]=id,["revision"]=revision,["targetKind"]=kind,["targetId"]=target,["configuration"]=StatusReportConfiguration(input)};
        // The idempotency key is normalized with ToString("D"), so the same GUID written uppercase
        // or in braces gives the same key; the version string is the revision, or "new" for a
        // create.
        var handle=previews.Prepare(new(actor,"project.status-report-schedule.set",Guid.Parse(arguments.Value<string>("idempotencyKey")!).ToString("D"),preview,
            revision?.ToString(CultureInfo.InvariantCulture)??"new",preview,TimeSpan.FromMinutes(5)));
        return new JObject{["previewToken"]=handle.Token,["expiresAtUtc"]=handle.ExpiresAtUtc,["preview"]=handle.Preview,["idempotentReplay"]=handle.IsReplay};
    }
    static JObject ConfirmStatusReport(StatusReportSubscriptions subscriptions,AiActionPreviewStore previews,McpProjectAccessContext access,AiActionActorBinding actor,string previewToken)
    {
        // The save callback receives the stored draft, not fresh client arguments; a create passes
        // 0 for both the missing schedule id and revision.
        var receipt=previews.Commit(previewToken,actor,"project.status-report-schedule.set",draft=>WithStatusReportErrors(()=>
        {
            var arguments=draft.Arguments;
            var subscription=subscriptions.Save(access.Project,access.User,arguments.Value<string>("targetKind")!,arguments.Value<string>("targetId"),
                arguments.Value<long?>("scheduleId")??0L,arguments.Value<long?>("revision")??0L,StatusReportInputFrom((JObject)arguments["configuration"]!));
            return new JObject{["scheduleId"]=subscription.Id,["revision"]=subscription.Revision,["nextSendUtc"]=subscription.Next?.ToUniversalTime()};
        }),(_,receipt)=>ReadStatusReport(subscriptions,access,receipt.Value<long>("scheduleId")));
        return new JObject{["schedule"]=receipt.Result,["idempotentReplay"]=receipt.IsReplay};
    }
    static StatusReportSubscription ReadStatusReport(StatusReportSubscriptions subscriptions,McpProjectAccessContext access,long id)=>
        subscriptions.Get(access.Project,access.User,id)??throw new AiActionException(AiActionErrorCode.NotFound);
    static JObject StatusReportItem(StatusReportSubscription item)=>new()
    {
        ["scheduleId"]=item.Id,["revision"]=item.Revision,["targetKind"]=item.Kind,["targetId"]=item.TargetId,["title"]=item.Title,
        ["configuration"]=StatusReportConfiguration(item.Input),["enabled"]=item.Enabled,["nextSendUtc"]=item.Next?.ToUniversalTime(),
        ["createdBy"]=item.CreatorName
    };
    static JObject StatusReportConfiguration(StatusReportInput input)
    {
        // The stored recipient string is split on semicolons with entries trimmed and empty ones
        // dropped, so "a; ;b" becomes ["a","b"].
        var configuration=new JObject
        {
            ["recipients"]=new JArray((object[])input.Recipients.Split(';',StringSplitOptions.RemoveEmptyEntries|StringSplitOptions.TrimEntries)),
            ["rhythm"]=input.Rhythm,["time"]=input.Time,["timeZoneId"]=input.TimeZoneId,["endMode"]=input.EndMode,
            ["weekday"]=input.Weekday,["monthDay"]=input.MonthDay,
            ["includeErrors"]=input.IncludeErrors,["includeFindings"]=input.IncludeFindings,["attachment"]=input.Attachment
        };
        // endDate is written only when set, as yyyy-MM-dd in the invariant culture.
        if(input.EndDate is{} endDate)configuration["endDate"]=endDate.ToString("yyyy-MM-dd",CultureInfo.InvariantCulture);
        return configuration;
    }
    static StatusReportInput StatusReportInputFrom(JObject configuration)
    {
        // Each recipient is trimmed before it is checked and joined.
        var recipients=((JArray)configuration["recipients"]!).Values<string>().Select(value=>value!.Trim()).ToArray();
        // A recipient must parse as a mail address whose Address equals the whole value, which
        // rejects display-name forms, and must contain no comma, semicolon, CR or LF, so joining
        // with ';' and splitting again yields the same list.
        if(recipients.Any(value=>!MailAddress.TryCreate(value,out var address)||address.Address!=value||
            value.IndexOfAny([',',';','\r','\n'])>=0))throw new AiActionException(AiActionErrorCode.InvalidInput);
        DateOnly? end=null;
        if(configuration.Value<string>("endDate") is{} text)
        {
            // Only the exact yyyy-MM-dd form is accepted; a missing endDate leaves the end date
            // null.
            if(!DateOnly.TryParseExact(text,"yyyy-MM-dd",CultureInfo.InvariantCulture,DateTimeStyles.None,out var date))
                throw new AiActionException(AiActionErrorCode.InvalidInput);
            end=date;
        }
        // Missing weekday and monthDay default to 1, missing include flags to false, and a missing
        // attachment to "none".
        return new()
        {
            Recipients=string.Join(';',recipients),Rhythm=configuration.Value<string>("rhythm"),Time=configuration.Value<string>("time"),
            TimeZoneId=configuration.Value<string>("timeZoneId"),EndMode=configuration.Value<string>("endMode"),EndDate=end,
            Weekday=configuration.Value<int?>("weekday")??1,MonthDay=configuration.Value<int?>("monthDay")??1,
            IncludeErrors=configuration.Value<bool>("includeErrors"),IncludeFindings=configuration.Value<bool>("includeFindings"),
            Attachment=configuration.Value<string>("attachment")??"none"
        };
    }
}
