using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// A project sign-in with the authenticator app that the project requires, and with the company's identity provider,
/// over the web server's HTTPS port as those pages ask.
/// </summary>
[Collection("WebServer")]
public sealed class ProjectSignInTests(WebServerFixture server)
{
    const string Password = "Admin-password-1";

    static string Field(string page, string name) => WebUtility.HtmlDecode(Regex.Match(page, $"name=\"{name}\"(?: type=\"hidden\")? value=\"([^\"]*)\"").Groups[1].Value);

    [Fact]
    public async Task AUserForWhomTheProjectRequiresTheAuthenticatorAppSignsInWithItsCode()
    {
        string id = await server.CreateExampleProjectAsync("Authenticator");
        server.AddProjectUser(Path.Combine(server.Projects.FullName, "Authenticator"), "rita", "Rita-password-1");
        using HttpClient admin = server.CreateHttpsClient();
        await server.SignInProjectAdminAsync(admin, id);
        // The factor is for users who sign in with a password of the project; its policy page asks for a tester's role.
        await WebServerFixture.PostFormAsync(admin, "/project/account/change-password", "/project/account/change-password", new() { ["NewPassword"] = Password });
        await admin.PostAsJsonAsync("/project/users/groups/save", new { Id = 0, Name = "Testers", Role = "Tester", IsActive = true });
        var users = await admin.GetFromJsonAsync<JsonElement>("/project/users/load");
        int ritaId = users.GetProperty("data").EnumerateArray().Single(row => row.GetProperty("SamName").GetString() == "rita").GetProperty("Id").GetInt32();
        await admin.PostAsJsonAsync("/project/users/groups/members/add", new { GroupId = 2, UserIds = new[] { 1, ritaId } });

        const string page = "/project/account/local-factor?setup=true";
        string setup = await admin.GetStringAsync(page);
        byte[] key = Base32(Regex.Match(setup, "id=\"factor-setup-key\"[^>]*>([A-Z2-7]+)<").Groups[1].Value);
        long step = DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 30;
        string confirmed = await (await WebServerFixture.PostFormAsync(admin, page, "/project/account/local-factor/confirm",
            new() { ["Challenge"] = Field(setup, "Challenge"), ["Password"] = Password, ["NewCode"] = Code(key, step) })).Content.ReadAsStringAsync();
        Assert.Contains("Recovery codes", confirmed);
        Assert.Equal(HttpStatusCode.Redirect, (await WebServerFixture.PostFormAsync(admin, "/project/settings/local-factor", "/project/settings/local-factor",
            new() { ["required"] = "true", ["minimumPasswordLength"] = "10" })).StatusCode);

        using HttpClient again = server.CreateHttpsClient();
        var asked = await WebServerFixture.SignInProjectAsync(again, id, "admin", Password);
        string codeForm = await asked.Content.ReadAsStringAsync();
        Assert.Contains("Code from the authenticator app or a recovery code", codeForm);
        async Task<HttpResponseMessage> SendCodeAsync(string code) => await again.PostAsync("/project/account/login", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["__RequestVerificationToken"] = Field(codeForm, "__RequestVerificationToken"), ["FactorChallenge"] = Field(codeForm, "FactorChallenge"), ["Code"] = code,
        }));
        Assert.Equal(HttpStatusCode.Unauthorized, (await SendCodeAsync("123")).StatusCode);
        Assert.Equal(HttpStatusCode.Redirect, (await SendCodeAsync(Code(key, step + 1))).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await again.GetAsync("/project/account/local-factor")).StatusCode);

        // A user of the project's password without the app is not signed in.
        using HttpClient rita = server.CreateHttpsClient();
        var refused = await WebServerFixture.SignInProjectAsync(rita, id, "rita", "Rita-password-1");
        Assert.Contains("This project requires an authenticator app code at sign-in.", await refused.Content.ReadAsStringAsync());
    }

    /// <summary>The six digits of an authenticator app for the key and 30-second step (RFC 6238).</summary>
    static string Code(byte[] key, long step)
    {
        byte[] counter = BitConverter.GetBytes(step);
        if (BitConverter.IsLittleEndian) Array.Reverse(counter);
        byte[] hash = HMACSHA1.HashData(key, counter);
        int offset = hash[^1] & 15;
        int value = ((hash[offset] & 0x7f) << 24 | hash[offset + 1] << 16 | hash[offset + 2] << 8 | hash[offset + 3]) % 1000000;
        return value.ToString("D6");
    }

    static byte[] Base32(string text)
    {
        var bytes = new List<byte>();
        int buffer = 0, bits = 0;
        foreach (char c in text)
        {
            buffer = buffer << 5 | "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567".IndexOf(c);
            if ((bits += 5) >= 8) bytes.Add((byte)(buffer >> (bits -= 8)));
        }
        return [.. bytes];
    }
}
