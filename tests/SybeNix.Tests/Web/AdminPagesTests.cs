/*
 * Tests of the admin pages as a browser would use them. Each test gets a fresh admin client from
 * AdminAsync, posts forms through WebServerFixture, and undoes any change to shared server state
 * (SMTP settings, recovery address, logging) in a finally block. The fixture is shared with every
 * test in the WebServer collection, so a leftover change would affect the others. Mail is checked
 * by pointing the SMTP settings at a loopback listener. ReceiveMailAsync reads one SMTP session
 * from that listener, and CodeOf takes from each mail the 32-hex-digit code that the next form
 * requires.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using MimeKit;
using RuntimeWebMain.AI.Evaluation;
using RuntimeWebMain.AI.Feedback;
using Resources;
using SybeNix.WebMvcApplication.Code.AI.Feedback;
using SybeNix.WebMvcApplication.Localization;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// The admin area's pages as the administrator uses them: each form posted as the browser posts it.
/// </summary>
[Collection("WebServer")]
public sealed partial class AdminPagesTests(WebServerFixture server)
{
    /// <summary>
    /// Each call returns a new HttpClient signed in as the admin, which the caller disposes. The
    /// server is the fixture captured by the primary constructor of this partial class.
    /// </summary>
    async Task<HttpClient> AdminAsync()
    {
        HttpClient admin = server.CreateClient();
        await server.SignInAdminAsync(admin);
        return admin;
    }

    [Fact]
    public async Task TheSmtpTestReportsAServerThatCannotBeReached()
    {
        using HttpClient admin = await AdminAsync();
        // Starting and stopping a listener on port 0 yields a free port on which nothing listens
        // afterwards, so the SMTP connection is refused.
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        // The SMTP settings are saved first, because the test action uses the stored settings
        // rather than the posted form.
        await WebServerFixture.PostFormAsync(admin, "/admin/smtp", "/admin/smtp/save", new()
        {
            ["Host"] = "127.0.0.1", ["Port"] = port.ToString(), ["Security"] = "2", ["Authentication"] = "0", ["FromAddress"] = "sybenix@example.test"
        });
        try
        {
            var tested = await WebServerFixture.PostFormAsync(admin, "/admin/smtp", "/admin/smtp/test", new() { ["recipient"] = "admin@example.test" });

            Assert.Contains(AdminRes.SmtpTestConnectionError, await tested.Content.ReadAsStringAsync());
        }
        finally
        {
            // Restores the SMTP settings that were in place before the save, even if the assertion
            // failed.
            await WebServerFixture.PostFormAsync(admin, "/admin/smtp", "/admin/smtp/restore", new());
        }
    }

    /// <summary>
    /// Takes the next message of a loopback SMTP conversation, answering every command with success.
    /// </summary>
    internal static async Task<MimeMessage> ReceiveMailAsync(TcpListener sink)
    {
        using TcpClient client = await sink.AcceptTcpClientAsync();
        // Reader and writer share the client's stream. AutoFlush sends each reply as soon as it is
        // written, and replies end in CRLF as SMTP requires.
        using var reader = new StreamReader(client.GetStream());
        using var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
        // The greeting has to come first, because the client sends no command before it.
        await writer.WriteLineAsync("220 sink");
        var data = new MemoryStream();
        // Every command gets a 250 reply until QUIT arrives or the stream ends. Each call accepts
        // a single connection, so it reads one mail per session.
        for (string? line; (line = await reader.ReadLineAsync()) != null && !line.StartsWith("QUIT");)
            if (line.StartsWith("DATA"))
            {
                await writer.WriteLineAsync("354 go on");
                // Message lines are collected until a line holding only ".", each rejoined with
                // CRLF.
                for (string? text; (text = await reader.ReadLineAsync()) != ".";)
                    data.Write(System.Text.Encoding.UTF8.GetBytes(text + "\r\n"));
                await writer.WriteLineAsync("250 kept");
            }
            else
                await writer.WriteLineAsync("250 ok");
        // The buffer is rewound before MimeKit parses it. Without that, parsing would start at the
        // end and find nothing.
        data.Position = 0;
        return await MimeMessage.LoadAsync(data);
    }

    /// <summary>
    /// Returns the first run of 32 uppercase hex digits in the text body, or an empty string if
    /// there is none.
    /// </summary>
    static string CodeOf(MimeMessage mail) => Regex.Match(mail.TextBody, "[0-9A-F]{32}").Value;

    [Fact]
    public async Task ARecoveryResetEndsOnTheSignInAndMailsThatThePasswordChanged()
    {
        // The listener stays open for the whole test and receives three mails in turn: the
        // confirmation code, the reset code and the notice that the password changed.
        var sink = new TcpListener(IPAddress.Loopback, 0);
        sink.Start();
        using HttpClient admin = await AdminAsync();
        await WebServerFixture.PostFormAsync(admin, "/admin/smtp", "/admin/smtp/save", new()
        {
            ["Host"] = "127.0.0.1", ["Port"] = ((IPEndPoint)sink.LocalEndpoint).Port.ToString(), ["Security"] = "2", ["Authentication"] = "0", ["FromAddress"] = "sybenix@example.test"
        });
        try
        {
            // Setting the recovery address needs the current password, and the server then mails a
            // code to confirm it.
            await WebServerFixture.PostFormAsync(admin, "/admin/recovery", "/admin/recovery/address", new() { ["recoveryEmail"] = "admin@example.test", ["currentPassword"] = WebServerFixture.AdminPassword });
            await WebServerFixture.PostFormAsync(admin, "/admin/recovery", "/admin/recovery/confirm", new() { ["code"] = CodeOf(await ReceiveMailAsync(sink)) });
            using HttpClient visitor = server.CreateClient();
            // An anonymous client starts the forgot-password flow, as someone who cannot sign in
            // would.
            await WebServerFixture.PostFormAsync(visitor, "/admin/recovery/forgot", "/admin/recovery/forgot", new() { ["recoveryEmail"] = "admin@example.test" });

            // The new password is the same as the current one, so later sign-ins by other tests
            // still work.
            var reset = await WebServerFixture.PostFormAsync(visitor, "/admin/recovery/reset", "/admin/recovery/reset", new()
            {
                ["code"] = CodeOf(await ReceiveMailAsync(sink)), ["newPassword"] = WebServerFixture.AdminPassword, ["repeatPassword"] = WebServerFixture.AdminPassword
            });

            // A successful reset redirects to the admin sign-in page and then sends a third mail
            // announcing the change.
            Assert.Equal("/admin/account/login", reset.Headers.Location?.OriginalString);
            Assert.Equal(AccountRes.RecoveryPasswordChangedMailSubject, (await ReceiveMailAsync(sink)).Subject);
        }
        finally
        {
            // The listener is stopped first. A new admin client then removes the recovery address
            // and restores SMTP, because the earlier client's session may not outlive the reset.
            sink.Stop();
            using HttpClient again = await AdminAsync();
            await WebServerFixture.PostFormAsync(again, "/admin/recovery", "/admin/recovery/remove", new() { ["currentPassword"] = WebServerFixture.AdminPassword });
            await WebServerFixture.PostFormAsync(again, "/admin/smtp", "/admin/smtp/restore", new());
        }
    }

    [Fact]
    public async Task TheAdminPasswordIsNotStoredAsItsUnsaltedDigest()
    {
        using HttpClient admin = await AdminAsync();

        // The stored value must differ from a plain SHA-256 of the password. This only holds if
        // the stored hash involves more than the password itself.
        Assert.NotEqual(SybeNix.Runtime.Code.Helper.SybeNixStringHelper.Sha256(WebServerFixture.AdminPassword),
            SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Settings.AdminDatabaseSettingsManager.GetValue("AdminPasswordHashed"));
    }

    [Fact]
    public async Task TheLogFilesPageListsTheLogThatLoggingWrites()
    {
        using HttpClient admin = await AdminAsync();
        // Turning logging on makes the server write garravio-web.log, which the page should then
        // list. Logging is turned off again in the finally block.
        await WebServerFixture.PostFormAsync(admin, "/admin/log-files", "/admin/log-files/logging", new() { ["enabled"] = "true" });
        try
        {
            Assert.Contains("<td>garravio-web.log</td>", await admin.GetStringAsync("/admin/log-files"));
        }
        finally
        {
            await WebServerFixture.PostFormAsync(admin, "/admin/log-files", "/admin/log-files/logging", new() { ["enabled"] = "false" });
        }
    }

    [Fact]
    public async Task TheExampleProjectIsOpened()
    {
        using HttpClient admin = await AdminAsync();

        var opened = await WebServerFixture.PostFormAsync(admin, "/admin/opened-projects", "/admin/opened-projects/open-standard-example", new());

        Assert.Equal(HttpStatusCode.Redirect, opened.StatusCode);
        // The example project is expected to be created under the fixture's projects folder in a
        // subfolder named Standard, and the opened-projects page shows that path.
        Assert.Contains(Path.Combine(server.Projects.FullName, "Standard"), await admin.GetStringAsync("/admin/opened-projects"));
    }

    [Fact]
    public async Task AnOutOfRangeChatMemoryShowsTheValidationMessage()
    {
        using HttpClient admin = await AdminAsync();

        // MaximumHistoryTurns is 99, outside the allowed 0 to 20. The other fields are valid, so
        // only this one should produce an error.
        var refused = await WebServerFixture.PostFormAsync(admin, "/admin/ai/chat-context", "/admin/ai/chat-context", new()
        {
            ["Mode"] = "0", ["MaximumHistoryTurns"] = "99", ["MaximumPreviousQuestionCharacters"] = "2000",
            ["MaximumPreviousAnswerCharacters"] = "4000", ["MaximumHistoryTokens"] = "16000"
        });

        // Invalid input re-renders the form with 200 and the range message, instead of redirecting
        // the way a successful save does.
        Assert.Equal(HttpStatusCode.OK, refused.StatusCode);
        Assert.Contains("between 0 and 20", await refused.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task TheAiEvaluationPassesItsCases()
    {
        using HttpClient admin = await AdminAsync();

        var run = await WebServerFixture.PostFormAsync(admin, "/admin/ai/evaluation", "/admin/ai/evaluation/run", new());

        Assert.Equal(HttpStatusCode.Redirect, run.StatusCode);
        // The run redirects to its result page. All 16 cases of the suite must pass, so adding or
        // removing cases changes this expected count.
        Assert.Contains("<strong>16 / 16</strong>", await admin.GetStringAsync(run.Headers.Location!.OriginalString));
    }

    /// <summary>A case proposed from AI feedback is rejected with its review form's Reject button.</summary>
    [Fact]
    public async Task AProposedEvaluationCaseIsRejectedFromItsReviewForm()
    {
        using HttpClient admin = await AdminAsync();
        // The draft is written directly through the store that the server's DI container resolves,
        // with no feedback flow involved. Its base case is the first one of
        // ProjectKnowledgeEvaluationSuite.
        var candidate = await server.Services.GetRequiredService<IAiEvaluationCandidateStore>().CreateDraftAsync(new AiEvaluationCandidate
        {
            CandidateId = Guid.NewGuid(), Revision = 1, Status = AiEvaluationCandidateStatus.Draft, SourceFeatureId = "chat", SourceCapabilityId = "answer",
            SourceResultKind = AiFeedbackResultKind.ChatAnswer, SourceReason = AiFeedbackReason.Misunderstood, FeedbackCountSnapshot = 3,
            BaseCaseId = ProjectKnowledgeEvaluationSuite.CreateCases().First().CaseId, CheckKind = AiEvaluationCandidateCheckKind.RequiredResponseFragment,
            DataClassification = AiEvaluationCandidateDataClassification.Synthetic, CheckValue = "release", CreatedByPseudonym = new string('a', 64),
            CreatedUtc = DateTime.UtcNow, ModifiedUtc = DateTime.UtcNow
        }, CancellationToken.None);

        // The posted Revision 1 matches the draft's revision. Status "Rejected" is the value the
        // review form's Reject button sends.
        await WebServerFixture.PostFormAsync(admin, "/admin/ai/evaluation", "/admin/ai/evaluation/candidates/review",
            new() { ["CandidateId"] = candidate.CandidateId.ToString(), ["Revision"] = "1", ["Status"] = "Rejected" });

        Assert.Contains("<td>Rejected</td>", await admin.GetStringAsync("/admin/ai/evaluation"));
    }

    [Fact]
    public async Task TheAiEvaluationPageLoadsItsStyleSheets()
    {
        using HttpClient admin = await AdminAsync();

        string page = await admin.GetStringAsync("/admin/ai/evaluation");

        // Every stylesheet link on the page must resolve to 200, not only the AI feedback sheet
        // checked after the loop.
        foreach (Match sheet in Regex.Matches(page, "<link rel=\"stylesheet\" href=\"([^\"]+)\""))
            Assert.Equal(HttpStatusCode.OK, (await admin.GetAsync(sheet.Groups[1].Value)).StatusCode);
        Assert.Contains("/css/ai-feedback.css", page);
    }

    [Fact]
    public async Task TheAiSystemCheckShowsItsStatesInWords()
    {
        using HttpClient admin = await AdminAsync();

        string page = await admin.GetStringAsync("/admin/ai/health");

        // The summary paragraph shows one of three localized states followed by " · AI". The table
        // cells only ever show Ready or Attention.
        Assert.Matches($"<p>({AiProviderSetupLocalization.HealthReady}|{AiProviderSetupLocalization.HealthRepairable}|{AiProviderSetupLocalization.HealthAttention}) · AI", page);
        Assert.Matches($"<td>({AiProviderSetupLocalization.HealthReady}|{AiProviderSetupLocalization.HealthAttention})</td><td>", page);
    }

    [Fact]
    public async Task TheCapabilityExplorerShowsTheCapabilityListsText()
    {
        using HttpClient admin = await AdminAsync();

        Assert.Contains("<code>garravio_capabilities_list</code><br />List GARRAVIO AI capabilities", await admin.GetStringAsync("/admin/mcp/capabilities"));
    }

    [Fact]
    public async Task TheUsersGridsLoadPanelImageIsServed()
    {
        using HttpClient admin = await AdminAsync();

        // The image path comes from the grid's JSON options embedded in the page, under
        // loadPanel.indicatorOptions.src.
        string image = Regex.Match(await admin.GetStringAsync("/admin/users"), "\"loadPanel\":\\{\"indicatorOptions\":\\{\"src\":\"([^\"]+)\"").Groups[1].Value;

        // The path may carry a query string after the file name, so only its start is compared.
        Assert.StartsWith("/images/loading.svg", image);
        var served = await admin.GetAsync(image);
        Assert.Equal(HttpStatusCode.OK, served.StatusCode);
        Assert.Equal("image/svg+xml", served.Content.Headers.ContentType!.MediaType);
    }

    /// <summary>Company sign-in turned off on its page: the page opens again, showing it off.</summary>
    [Fact]
    public async Task CompanySignInTurnedOffOpensItsPageAgain()
    {
        using HttpClient admin = await AdminAsync();

        // A successful save redirects. Opening the page again must then work with sign-in turned
        // off.
        var saved = await WebServerFixture.PostFormAsync(admin, "/admin/company-sign-in", "/admin/company-sign-in", new() { ["Enabled"] = "false" });

        Assert.Equal(HttpStatusCode.Redirect, saved.StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await admin.GetAsync("/admin/company-sign-in")).StatusCode);
    }

    [Fact]
    public async Task TheAiUsageCsvBeginsWithTheUtf8ByteOrderMark()
    {
        using HttpClient admin = await AdminAsync();

        byte[] csv = await admin.GetByteArrayAsync("/admin/ai/usage/export/csv");

        // The CSV export must begin with the UTF-8 byte order mark EF BB BF.
        Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, csv.Take(3));
    }
}
