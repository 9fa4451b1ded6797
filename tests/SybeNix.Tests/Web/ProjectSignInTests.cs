/*
 * Runs two project sign-ins end to end over HTTPS: one where the project requires
 * authenticator-app codes, and one through an OpenID Connect identity provider started inside the
 * test. Each test first prepares the project with an admin client: a password, a Testers group and
 * the project setting. It then signs in with a new client, so no earlier cookies carry over. Form
 * values come out of the returned HTML through Field and Fields. Code works out the authenticator
 * codes from the key that Base32 reads off the setup page.
 */
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.RegularExpressions;
using CompanyIdentityProvider;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// A project sign-in with the authenticator app that the project requires, and with the company's identity provider,
/// over the web server's HTTPS port as those pages ask.
/// </summary>
[Collection("WebServer")]
public sealed class ProjectSignInTests(WebServerFixture server)
{
    /// <summary>
    /// Set as the admin's project password below, then used again to confirm the factor and for the
    /// later sign-in; at 16 characters it meets the minimum length of 10 set later.
    /// </summary>
    const string Password = "Admin-password-1";

    /// <summary>
    /// Reads an input's value by name, with an optional type="hidden" between name and value, and
    /// HTML-decodes it so entities go back as the server wrote them; when nothing matches, the
    /// group's value is empty and the field is sent as an empty string.
    /// </summary>
    static string Field(string page, string name) => WebUtility.HtmlDecode(Regex.Match(page, $"name=\"{name}\"(?: type=\"hidden\")? value=\"([^\"]*)\"").Groups[1].Value);

    [Fact]
    public async Task AUserForWhomTheProjectRequiresTheAuthenticatorAppSignsInWithItsCode()
    {
        string id = await server.CreateExampleProjectAsync("Authenticator");
        // rita has only a project password and no authenticator; she is used at the end to show
        // the requirement refuses her.
        server.AddProjectUser(Path.Combine(server.Projects.FullName, "Authenticator"), "rita", "Rita-password-1");
        using HttpClient admin = server.CreateHttpsClient();
        await server.SignInProjectAdminAsync(admin, id);
        // The factor is for users who sign in with a password of the project; its policy page asks for a tester's role.
        await WebServerFixture.PostFormAsync(admin, "/project/account/change-password", "/project/account/change-password", new() { ["NewPassword"] = Password });
        await admin.PostAsJsonAsync("/project/users/groups/save", new { Id = 0, Name = "Testers", Role = "Tester", IsActive = true });
        var users = await admin.GetFromJsonAsync<JsonElement>("/project/users/load");
        // Finds rita's id among the rows of the users list by SamName; Single throws if she is
        // there zero times or twice.
        int ritaId = users.GetProperty("data").EnumerateArray().Single(row => row.GetProperty("SamName").GetString() == "rita").GetProperty("Id").GetInt32();
        // Takes 2 as the id of the Testers group saved just before and 1 as the admin's id, the
        // same ids the company sign-in test uses, so both users get the tester role.
        await admin.PostAsJsonAsync("/project/users/groups/members/add", new { GroupId = 2, UserIds = new[] { 1, ritaId } });

        const string page = "/project/account/local-factor?setup=true";
        string setup = await admin.GetStringAsync(page);
        // The setup page shows the secret as Base32 text; the character class keeps to the Base32
        // alphabet, so Base32 finds each character.
        byte[] key = Base32(Regex.Match(setup, "id=\"factor-setup-key\"[^>]*>([A-Z2-7]+)<").Groups[1].Value);
        // Current 30-second step, e.g. 1,700,000,015 seconds gives step 56,666,667.
        long step = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30;
        // Confirming needs the page's Challenge, the password and a code for the current step; the
        // recovery codes in the reply show the factor was set up.
        string confirmed = await (await WebServerFixture.PostFormAsync(admin, page, "/project/account/local-factor/confirm",
            new() { ["Challenge"] = Field(setup, "Challenge"), ["Password"] = Password, ["NewCode"] = Code(key, step) })).Content.ReadAsStringAsync();
        Assert.Contains("Recovery codes", confirmed);
        // The factor becomes required only after the admin has a confirmed one, so the admin can
        // still sign in.
        Assert.Equal(HttpStatusCode.Redirect, (await WebServerFixture.PostFormAsync(admin, "/project/settings/local-factor", "/project/settings/local-factor",
            new() { ["required"] = "true", ["minimumPasswordLength"] = "10" })).StatusCode);

        using HttpClient again = server.CreateHttpsClient();
        // A new client with no cookies gets the code form instead of a finished sign-in.
        var asked = await WebServerFixture.SignInProjectAsync(again, id, "admin", Password);
        string codeForm = await asked.Content.ReadAsStringAsync();
        Assert.Contains("Code from the authenticator app or a recovery code", codeForm);
        // Every send reuses the token and FactorChallenge from the same code form, so the second
        // send checks that a failed code leaves the challenge usable.
        async Task<HttpResponseMessage> SendCodeAsync(string code) => await again.PostAsync("/project/account/login", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["__RequestVerificationToken"] = Field(codeForm, "__RequestVerificationToken"), ["FactorChallenge"] = Field(codeForm, "FactorChallenge"), ["Code"] = code,
        }));
        Assert.Equal(HttpStatusCode.Unauthorized, (await SendCodeAsync("123")).StatusCode);
        // Sends the next step's code, not the one used at confirmation; the redirect shows the
        // server accepts it.
        Assert.Equal(HttpStatusCode.Redirect, (await SendCodeAsync(Code(key, step + 1))).StatusCode);
        // Reaching the factor page with OK shows the session is signed in.
        Assert.Equal(HttpStatusCode.OK, (await again.GetAsync("/project/account/local-factor")).StatusCode);

        // A user of the project's password without the app is not signed in.
        using HttpClient rita = server.CreateHttpsClient();
        var refused = await WebServerFixture.SignInProjectAsync(rita, id, "rita", "Rita-password-1");
        // rita's correct password is not enough once the project requires the factor.
        Assert.Contains("This project requires an authenticator app code at sign-in.", await refused.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// The server's administrator sets the company's identity provider (the stand-in), the project lets its users sign in
    /// with it, and its user signs in with the company account of the user's e-mail address.
    /// </summary>
    [Fact]
    public async Task AUserSignsInToTheProjectWithTheCompanyAccount()
    {
        // The provider serves HTTPS with the fixture's certificate and knows client sybenix with
        // the same secret entered on the admin page below.
        await using var provider = await IdentityProviderServer.StartAsync(0, "sybenix", "client-secret", WebServerFixture.Certificate);
        using HttpClient serverAdmin = server.CreateClient();
        await server.SignInAdminAsync(serverAdmin);
        // Server-wide setting that matches accounts by e-mail, so the provider's account must
        // equal a project user's EMail.
        Assert.Equal(HttpStatusCode.Redirect, (await WebServerFixture.PostFormAsync(serverAdmin, "/admin/company-sign-in", "/admin/company-sign-in", new()
        {
            ["Enabled"] = "true", ["Name"] = "Company", ["Authority"] = provider.Authority, ["ClientId"] = "sybenix", ["ClientSecret"] = "client-secret",
            ["MatchBy"] = "email", ["Scopes"] = "openid profile email",
        })).StatusCode);
        string id = await server.CreateExampleProjectAsync("Company");
        using HttpClient admin = server.CreateHttpsClient();
        await server.SignInProjectAdminAsync(admin, id);
        // The project's company sign-in setting asks for a tester's role.
        await admin.PostAsJsonAsync("/project/users/groups/save", new { Id = 0, Name = "Testers", Role = "Tester", IsActive = true });
        // Gives admin the e-mail the provider account will use and puts it in groups 1 and 2, the
        // second being the Testers group just saved.
        await admin.PostAsJsonAsync("/project/users/update-basics", new { Id = 1, SamName = "admin", Name = "admin", EMail = "admin@example.test", IsActive = true, UserGroupIds = new[] { 1, 2 } });
        Assert.Equal(HttpStatusCode.Redirect, (await WebServerFixture.PostFormAsync(admin, "/project/settings/company-sign-in", "/project/settings/company-sign-in",
            new() { ["mode"] = "optional" })).StatusCode);

        using HttpClient browser = server.CreateHttpsClient();
        Assert.Contains("Sign in with the company account", await browser.GetStringAsync("/project/account/login"));
        // The reply is a redirect to the provider's authorize page; the test reads Location
        // itself, so these clients hand back redirects instead of following them.
        var challenge = await WebServerFixture.PostFormAsync(browser, "/project/account/login", "/project/account/company-sign-in", new() { ["ProjectId"] = id });
        // The provider's sign-in page takes the account; its answer posts the code back to the server, as the browser does.
        using var toProvider = new HttpClient(new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (_, certificate, _, _) => certificate?.Thumbprint == WebServerFixture.Certificate.Thumbprint
        });
        // Takes the hidden fields of the provider's page and adds the account; toProvider's
        // callback accepts only the fixture certificate's thumbprint, the one the provider serves.
        var fields = Fields(await toProvider.GetStringAsync(challenge.Headers.Location));
        fields["account"] = "admin@example.test";
        string answer = await (await toProvider.PostAsync(provider.Authority + "/authorize", new FormUrlEncodedContent(fields))).Content.ReadAsStringAsync();
        // The answer's form action and fields are posted with the browser client, so the callback
        // reaches the server from the client that started the challenge.
        var called = await browser.PostAsync(WebUtility.HtmlDecode(Regex.Match(answer, "action=\"([^\"]+)\"").Groups[1].Value), new FormUrlEncodedContent(Fields(answer)));
        Assert.Equal("/project/account/company-complete", called.Headers.Location!.OriginalString);

        var completed = await browser.GetAsync(called.Headers.Location);
        // Completion redirects again, and the notifications page answering OK shows the project
        // session exists.
        Assert.Equal(HttpStatusCode.Redirect, completed.StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await browser.GetAsync("/project/notifications")).StatusCode);
    }

    /// <summary>
    /// Collects each name/value pair written side by side; names with characters outside \w are
    /// skipped, and two inputs with the same name make ToDictionary throw.
    /// </summary>
    static Dictionary<string, string> Fields(string page) =>
        Regex.Matches(page, "name=\"(\\w+)\" value=\"([^\"]*)\"").ToDictionary(match => match.Groups[1].Value, match => WebUtility.HtmlDecode(match.Groups[2].Value));

    /// <summary>The six digits of an authenticator app for the key and 30-second step (RFC 6238).</summary>
    static string Code(byte[] key, long step)
    {
        byte[] counter = BitConverter.GetBytes(step);
        // The counter must be the step as 8 bytes, most significant first, so it is reversed on
        // little-endian machines.
        if (BitConverter.IsLittleEndian) Array.Reverse(counter);
        byte[] hash = HMACSHA1.HashData(key, counter);
        // The low four bits of the last byte give an offset of 0 to 15, so the four bytes read end
        // by index 18 of the 20-byte SHA-1 hash; a last byte of 0x5A reads bytes 10 to 13.
        int offset = hash[^1] & 15;
        // Masking with 0x7f drops the top bit, so the number is not negative before the modulo
        // keeps six digits.
        int value = ((hash[offset] & 0x7f) << 24 | hash[offset + 1] << 16 | hash[offset + 2] << 8 | hash[offset + 3]) % 1000000;
        // D6 pads with zeros, e.g. 4213 becomes 004213.
        return value.ToString("D6");
    }

    static byte[] Base32(string text)
    {
        var bytes = new List<byte>();
        int buffer = 0, bits = 0;
        foreach (char c in text)
        {
            buffer = buffer << 5 | "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567".IndexOf(c);
            // Once 8 or more bits are waiting, the top 8 go out as a byte and bits drops below 8
            // again; 8 characters give 40 bits and 5 bytes, and fewer than 8 bits left at the end
            // are dropped.
            if ((bits += 5) >= 8) bytes.Add((byte)(buffer >> (bits -= 8)));
        }
        return [.. bytes];
    }
}
