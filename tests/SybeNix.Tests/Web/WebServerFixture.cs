using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace SybeNix.Tests.Web;

/// <summary>
/// The web server started in-process through its own Program, on Kestrel at a free loopback port,
/// with its data (admin database, projects, settings) in a temporary folder.
/// </summary>
public sealed partial class WebServerFixture : IDisposable
{
    public const string AdminPassword = "correct horse battery";

    WebApplicationFactory<SybeNix.WebMvcApplication.Areas.Admin.Controllers.AccountController> factory;

    public WebServerFixture()
    {
        Data = Directory.CreateTempSubdirectory("sybenix-web-");
        Projects = Data.CreateSubdirectory("Projects");
        // Program reads its "Settings" before the host is built, so they come in as environment
        // variables, which the builder reads first.
        Environment.SetEnvironmentVariable("Settings__projectSearchFolderPaths", Projects.FullName);
        Environment.SetEnvironmentVariable("Settings__alternativeProjectsFolderPath", Projects.FullName);
        Environment.SetEnvironmentVariable("Settings__adminDatabaseFolderPath", Data.CreateSubdirectory("Admin").FullName);
        Environment.SetEnvironmentVariable("Settings__alternativeSettingsFolderPath", Data.CreateSubdirectory("Settings").FullName);
        Environment.SetEnvironmentVariable("Settings__alternativeCurrentUserStorageBaseFolderPath", Data.CreateSubdirectory("User").FullName);
        // Every test signs in from this one address; the sign-in rate limit (30 a minute) would refuse a fast run.
        Environment.SetEnvironmentVariable("AppSettings__LoginProtection__IpPermitLimit", "10000");
        // Production, as the README's start command runs it.
        factory = new WebApplicationFactory<SybeNix.WebMvcApplication.Areas.Admin.Controllers.AccountController>()
            .WithWebHostBuilder(builder => builder.UseEnvironment("Production")
                // The company sign-in's identity provider stand-in serves with the run's certificate, which the server
                // trusts as a machine trusts its development certificate.
                .ConfigureTestServices(services => services.PostConfigure<OpenIdConnectOptions>("ProjectCompanySignIn", options =>
                    ((HttpClientHandler)options.BackchannelHttpHandler!).ServerCertificateCustomValidationCallback =
                        (_, certificate, _, errors) => errors == SslPolicyErrors.None || certificate?.Thumbprint == Certificate.Thumbprint)));
        // The pages that ask for HTTPS (the authenticator app, company sign-in) are served on a second port, with a
        // certificate made for the run.
        factory.UseKestrel(options =>
        {
            options.Listen(IPAddress.Loopback, 0);
            options.Listen(IPAddress.Loopback, 0, listen => listen.UseHttps(Certificate));
        });
        factory.StartServer();
        var addresses = factory.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses;
        BaseAddress = new Uri(addresses.First(address => address.StartsWith("http:")));
        HttpsAddress = new Uri(addresses.First(address => address.StartsWith("https:")));
    }

    /// <summary>
    /// The pages whose forms give the antiforgery token that the helpers' sign-ins and admin forms send: the project
    /// login page and the admin's projects page would read every project of the folder for each project a test makes.
    /// </summary>
    public const string SignInTokenPage = "/admin/account/login", AdminTokenPage = "/admin/encrypt-string";

    public DirectoryInfo Data { get; }
    public DirectoryInfo Projects { get; }
    public Uri BaseAddress { get; }
    public Uri HttpsAddress { get; }

    /// <summary>A certificate of this machine's loopback names, for the servers the tests start over HTTPS.</summary>
    public static X509Certificate2 Certificate { get; } = CreateCertificate();

    static X509Certificate2 CreateCertificate()
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddDnsName("localhost");
        names.AddIpAddress(IPAddress.Loopback);
        request.CertificateExtensions.Add(names.Build());
        using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(7));
        return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
    }

    /// <summary>A browser-like client of the HTTPS port (trusting the run's certificate) with its own cookies.</summary>
    public HttpClient CreateHttpsClient() => new(new HttpClientHandler
    {
        AllowAutoRedirect = false, CookieContainer = new CookieContainer(),
        ServerCertificateCustomValidationCallback = (_, certificate, _, _) => certificate?.Thumbprint == Certificate.Thumbprint
    }) { BaseAddress = HttpsAddress };

    /// <summary>
    /// A browser-like client with its own cookies that does not follow redirects.
    /// </summary>
    public HttpClient CreateClient() =>
        new(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() }) { BaseAddress = BaseAddress };

    /// <summary>
    /// Posts a form the way the browser does: the antiforgery token is read from the page first.
    /// </summary>
    public static async Task<HttpResponseMessage> PostFormAsync(HttpClient client, string pagePath, string postPath, Dictionary<string, string> fields)
    {
        string page = await client.GetStringAsync(pagePath);
        fields["__RequestVerificationToken"] = AntiforgeryToken().Match(page).Groups[1].Value;
        return await client.PostAsync(postPath, new FormUrlEncodedContent(fields));
    }

    /// <summary>
    /// Sets the admin password on the first visit (from this machine) and signs the client in.
    /// </summary>
    public async Task SignInAdminAsync(HttpClient client)
    {
        using (HttpClient setup = CreateClient())
        {
            var initial = await setup.GetAsync("/admin/initial-settings");
            if (initial.StatusCode == HttpStatusCode.OK)
                await PostFormAsync(setup, "/admin/initial-settings", "/admin/initial-settings",
                    new() { ["password"] = AdminPassword, ["repeatPassword"] = AdminPassword });
        }
        var response = await PostFormAsync(client, "/admin/account/login", "/admin/account/login", new() { ["password"] = AdminPassword });
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
    }

    [GeneratedRegex("name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"")]
    private static partial Regex AntiforgeryToken();

    public void Dispose()
    {
        factory.Dispose();
        try { Data.Delete(true); } catch (IOException) { }
    }
}

[CollectionDefinition("WebServer")]
public sealed class WebServerCollection : ICollectionFixture<WebServerFixture>;
