// Stand-in for the maker's update server (not reachable here): an HttpListener on 127.0.0.1 that answers the
// update check (POST <base>/api/v1/check-update/is-update-present) from the latest version given at its start,
// compared with the version the caller sends, and the backend status (GET <base>/v1.0/status) that the web
// server's system health reads. It serves no downloads. Hosted by a test, or run as a program:
// dotnet run --project stubs/UpdateServer -f net10.0 -- <port> <latest version>.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UpdateServer;

public sealed class UpdateServerStandIn : IDisposable
{
	private readonly HttpListener _listener = new();

	/// <param name="port">0 picks a free port.</param>
	/// <param name="latestVersion">The newest version the server knows, e.g. "1.1.0".</param>
	public UpdateServerStandIn(int port, string latestVersion)
	{
		if (port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}

		LatestVersion = Version.Parse(latestVersion);
		BaseUrl = $"http://127.0.0.1:{port}/";
		_listener.Prefixes.Add(BaseUrl);
		_listener.Start();
		_listener.BeginGetContext(received, null);
	}

	/// <summary>The address that the "ws.url.checkUpdate" settings point at.</summary>
	public string BaseUrl { get; }

	public Version LatestVersion { get; }

	public void Dispose() => _listener.Close();

	private static void Main(string[] args)
	{
		using var server = new UpdateServerStandIn(args.Length > 0 ? int.Parse(args[0]) : 0, args.Length > 1 ? args[1] : "1.0.0");
		Console.WriteLine("Update server stand-in at " + server.BaseUrl + " (latest version " + server.LatestVersion + "); Ctrl+C stops it.");
		Thread.Sleep(Timeout.Infinite);
	}

	/// <summary>Takes the next request while this one is answered; ends once the listener is closed.</summary>
	private void received(IAsyncResult result)
	{
		HttpListenerContext context;
		try
		{
			context = _listener.EndGetContext(result);
			_listener.BeginGetContext(received, null);
		}
		catch (Exception ex) when (ex is HttpListenerException or ObjectDisposedException or InvalidOperationException)
		{
			return;
		}
		answer(context);
	}

	private void answer(HttpListenerContext context)
	{
		int status = 200;
		JObject body;
		string path = context.Request.Url!.AbsolutePath.TrimEnd('/');
		try
		{
			string request;
			using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) request = reader.ReadToEnd();
			if (context.Request.HttpMethod == "POST" && path.EndsWith("/api/v1/check-update/is-update-present", StringComparison.OrdinalIgnoreCase))
				body = check(JObject.Parse(request));
			else if (context.Request.HttpMethod == "GET" && path.EndsWith("/v1.0/status", StringComparison.OrdinalIgnoreCase))
				body = new JObject { ["Success"] = true };
			else
				(status, body) = (404, new JObject { ["Message"] = "Unknown path " + path });
		}
		catch (Exception ex) when (ex is JsonException or FormatException or ArgumentException or OverflowException)
		{
			(status, body) = (400, new JObject { ["Message"] = "Invalid request: " + ex.Message });
		}

		var response = context.Response;
		response.StatusCode = status;
		response.ContentType = "application/json";
		byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
		response.ContentLength64 = bytes.Length;
		response.OutputStream.Write(bytes, 0, bytes.Length);
		response.Close();
	}

	/// <summary>
	/// An update is present when the latest version is newer than the caller's (missing parts count as 0); the
	/// request's names are read in any case (the web server sends camel case, the desktop client Pascal case).
	/// </summary>
	private JObject check(JObject request)
	{
		string current = request.GetValue("CurrentVersionStringToCheckAgainst", StringComparison.OrdinalIgnoreCase)?.Value<string>()
			?? throw new ArgumentException("CurrentVersionStringToCheckAgainst is missing.");
		Version installed = full(Version.Parse(current)), latest = full(LatestVersion);
		bool isPresent = latest > installed;
		return new JObject
		{
			["ApiKey"] = request.GetValue("ApiKey", StringComparison.OrdinalIgnoreCase)?.Value<string>(),
			["IsPresent"] = isPresent,
			["NewVersionNumber"] = isPresent ? LatestVersion.ToString() : null,
			["IsMajorUpdate"] = isPresent && latest.Major > installed.Major,
			["IsMinorUpdate"] = isPresent && latest.Major == installed.Major && latest.Minor > installed.Minor,
			["CustomValues"] = new JArray()
		};
	}

	private static Version full(Version version) =>
		new(version.Major, version.Minor, Math.Max(0, version.Build), Math.Max(0, version.Revision));
}
