/*
 * Drives the QuickUploader client against a server object created per test, with a fixed API key
 * and a storage folder inside a fresh temp work folder, then inspects what that server recorded.
 * HighLevelManager uploads either a single file or a zipped folder, and StatusManager queries the
 * server. Server() builds the connection data and takes a different key for the authentication
 * failure case. Dispose stops the server before deleting the work folder it stores into.
 */
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using QuickUploader.ServerStandIn;
using QuickUploader.WebApiAccessor;
using QuickUploader.WebApiAccessor.Models;
using Xunit;

namespace SybeNix.Tests.QuickUploader;

public sealed class QuickUploaderTests : IDisposable
{
    const string ApiKey = "test-api-key";
    readonly string _work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "qu-" + Guid.NewGuid().ToString("N"))).FullName;
    readonly QuickUploaderServerStandIn _server;

    public QuickUploaderTests() => _server = new QuickUploaderServerStandIn(ApiKey, Path.Combine(_work, "server"));

    public void Dispose()
    {
        _server.Dispose();
        Directory.Delete(_work, true);
    }

    ServerInformation Server(string apiKey = ApiKey) => new() { BaseUrl = _server.BaseUrl + "/", EMail = "tester@example.org", ApiKey = apiKey };

    [Fact]
    public async Task Uploads_a_file_in_chunks_with_a_password_mode_and_reads_the_status()
    {
        var content = RandomNumberGenerator.GetBytes(2 * 1024 * 1024 + 100);
        var filePath = Path.Combine(_work, "report.bin");
        File.WriteAllBytes(filePath, content);

        var progress = new List<UploadProgressInformation>();
        var result = await new HighLevelManager(Server()).UploadFile(filePath, "Subject", "Remarks", ["receiver@example.org"], "en",
            new PasswordHandling { Use = true, Password = " secret ", PasswordMode = UploadPasswordMode.Enforce },
            progressCallback: p => { progress.Add(p); return Task.CompletedTask; });

        var upload = Assert.Single(_server.Uploads);
        Assert.Equal(content, File.ReadAllBytes(upload.FilePath));
        // NextChunkIndex 3 means three chunks arrived; 2,097,252 bytes in 1 MiB chunks gives two
        // full chunks and a 100-byte tail.
        Assert.Equal(3, upload.NextChunkIndex);
        Assert.Equal("report.bin", Path.GetFileName(upload.FilePath));
        Assert.True(upload.Request.UsePasswordProtection);
        Assert.Equal("secret", upload.Request.Password);
        Assert.Equal(UploadPasswordMode.Enforce, upload.Request.PasswordMode);
        Assert.Equal(upload.Id, result.Id);
        // Progress is reported per chunk and rounded down: 1,048,576 of 2,097,252 bytes is 49.99
        // %, giving 49; 2,097,152 is 99.995 %, giving 99; the last chunk gives 100.
        Assert.Equal([49, 99, 100], progress.Select(p => p.ProgressPercentage));
        Assert.StartsWith("100 % of ", progress[^1].ProgressText);
        // The returned hash is the lower-case hex SHA-256 of the uploaded bytes.
        Assert.Equal(Convert.ToHexString(SHA256.HashData(content)).ToLowerInvariant(), result.ContentSha256);
        Assert.True(await new StatusManager(Server()).CheckStatus());
    }

    [Fact]
    public async Task Uploads_a_folder_zipped_with_its_password_and_without_excluded_entries()
    {
        var folder = Directory.CreateDirectory(Path.Combine(_work, "logs")).FullName;
        File.WriteAllText(Path.Combine(folder, "a.txt"), "alpha");
        Directory.CreateDirectory(Path.Combine(folder, "sub"));
        File.WriteAllText(Path.Combine(folder, "sub", "b.txt"), "beta");
        File.WriteAllText(Path.Combine(folder, "skip.tmp"), "ignored");

        // The .tmp file must be left out of the zip, no receivers are passed, and the password
        // encrypts the zip entries while DoNotSend is the mode the server records.
        await new HighLevelManager(Server()).UploadFolder(folder, [".tmp"], "Subject", "Remarks", null, "de",
            new PasswordHandling { Use = true, Password = "zip-pw", PasswordMode = UploadPasswordMode.DoNotSend });

        var upload = Assert.Single(_server.Uploads);
        Assert.Equal("logs.zip", Path.GetFileName(upload.FilePath));
        Assert.Equal(UploadPasswordMode.DoNotSend, upload.Request.PasswordMode);
        using var zip = new ZipFile(upload.FilePath) { Password = "zip-pw" };
        // Entry names are relative to the folder with forward slashes; only file entries are
        // compared, so directory entries don't affect the check.
        Assert.Equal(["a.txt", "sub/b.txt"], zip.Cast<ZipEntry>().Where(e => e.IsFile).Select(e => e.Name).Order());
        Assert.True(zip.GetEntry("a.txt").IsCrypted);
        using var reader = new StreamReader(zip.GetInputStream(zip.GetEntry("sub/b.txt")));
        Assert.Equal("beta", reader.ReadToEnd());
    }

    [Fact]
    public async Task Failed_authentication_is_reported_as_the_server_error()
    {
        var filePath = Path.Combine(_work, "a.txt");
        File.WriteAllText(filePath, "alpha");

        // With retries turned off, the test expects the server's error text as the exception
        // message and no upload recorded.
        var error = await Assert.ThrowsAnyAsync<Exception>(() =>
            new HighLevelManager(Server("wrong-key")).UploadFile(filePath, "Subject", "Remarks", null, "en", useRetry: false));

        Assert.Equal("Invalid user name or API key.", error.Message);
        Assert.Empty(_server.Uploads);
    }
}
