// Stand-in OpenAI-compatible provider: one loopback HttpListener that answers GET {base}/models,
// POST {base}/chat/completions and POST {base}/embeddings the way such a provider does, with
// answers made from the request itself (no model behind it; see ProviderServer.Replies.cs). The base URL ends
// in "/v1/". A configured API key is checked as bearer token; requests are kept for tests to look at.
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace OpenAiCompatibleServer;

public sealed partial class ProviderServer : IDisposable
{
	public const string ModelId = "stand-in-model";

	private readonly HttpListener _listener = new();
	private readonly string? _apiKey;
	private readonly List<JsonObject> _chatRequests = [];

	/// <param name="port">0 picks a free port.</param>
	/// <param name="apiKey">When set, every request must carry it as bearer token.</param>
	public ProviderServer(int port = 0, string? apiKey = null)
	{
		if (port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}

		_apiKey = apiKey;
		Root = $"http://127.0.0.1:{port}/";
		_listener.Prefixes.Add(Root);
		_listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public string Root { get; }

	/// <summary>The base URL a provider profile points at.</summary>
	public string BaseUrl => Root + "v1";

	/// <summary>The chat-completion bodies received so far.</summary>
	public IReadOnlyList<JsonObject> ChatRequests
	{
		get { lock (_chatRequests) return [.. _chatRequests]; }
	}

	public void Dispose() => _listener.Close();

	private static void Main(string[] args)
	{
		using var server = new ProviderServer(args.Length > 0 ? int.Parse(args[0]) : 0, args.Length > 1 ? args[1] : null);
		Console.WriteLine("OpenAI-compatible stand-in at " + server.BaseUrl + " (model " + ModelId + "); Ctrl+C stops it.");
		Thread.Sleep(Timeout.Infinite);
	}

	private void Serve()
	{
		while (_listener.IsListening)
		{
			HttpListenerContext context;
			try { context = _listener.GetContext(); }
			catch (Exception) { return; }
			ThreadPool.QueueUserWorkItem(_ => Answer(context));
		}
	}

	private void Answer(HttpListenerContext context)
	{
		int status = 200;
		string body;
		try
		{
			string request;
			using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) request = reader.ReadToEnd();
			string path = context.Request.Url!.AbsolutePath.TrimEnd('/');
			if (_apiKey != null && context.Request.Headers["Authorization"] != "Bearer " + _apiKey)
				(status, body) = (401, Error("Incorrect API key provided.", "invalid_api_key"));
			else if (context.Request.HttpMethod == "GET" && path == "/v1/models")
				body = new JsonObject { ["object"] = "list", ["data"] = new JsonArray(new JsonObject { ["id"] = ModelId, ["object"] = "model", ["owned_by"] = "stand-in" }) }.ToJsonString();
			else if (context.Request.HttpMethod == "POST" && path == "/v1/chat/completions")
				body = Chat(JsonNode.Parse(request)!.AsObject());
			else if (context.Request.HttpMethod == "POST" && path == "/v1/embeddings")
				body = Embeddings(JsonNode.Parse(request)!.AsObject());
			else
				(status, body) = (404, Error("Unknown path " + path, "not_found"));
		}
		catch (Exception ex) when (ex is JsonException or InvalidOperationException or NullReferenceException)
		{
			(status, body) = (400, Error("Invalid request body.", "invalid_request_error"));
		}

		var response = context.Response;
		response.StatusCode = status;
		response.ContentType = "application/json";
		byte[] bytes = Encoding.UTF8.GetBytes(body);
		response.ContentLength64 = bytes.Length;
		response.OutputStream.Write(bytes, 0, bytes.Length);
		response.Close();
	}

	/// <summary>
	/// Answers with a JSON object built from the request when a JSON answer is asked for, or when
	/// free-text instructions show the JSON objects to answer with; else with a text naming the last
	/// user message; usage counts words.
	/// </summary>
	private string Chat(JsonObject request)
	{
		lock (_chatRequests) _chatRequests.Add(request);
		string model = request["model"]?.GetValue<string>() ?? throw new InvalidOperationException();
		JsonArray messages = request["messages"]!.AsArray();
		string lastUser = messages.LastOrDefault(m => m?["role"]?.GetValue<string>() == "user")?["content"] switch
		{
			JsonValue value => value.GetValue<string>(),
			JsonArray parts => string.Join(" ", parts.Select(p => p?["text"]?.GetValue<string>()).Where(t => t != null)),
			_ => string.Empty
		};
		string answer = request["response_format"]?["type"]?.GetValue<string>() switch
		{
			"json_schema" => JsonReply(request["response_format"]!["json_schema"]?["schema"], messages, lastUser),
			"json_object" => JsonReply(null, messages, lastUser),
			_ => ExampleReply(messages, lastUser) ?? "Stand-in answer: " + lastUser
		};
		int promptTokens = messages.Sum(m => Words(m?["content"]?.ToJsonString() ?? string.Empty));
		int completionTokens = Words(answer);
		return new JsonObject
		{
			["id"] = "chatcmpl-" + Guid.NewGuid().ToString("N"),
			["object"] = "chat.completion",
			["created"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
			["model"] = model,
			["choices"] = new JsonArray(new JsonObject
			{
				["index"] = 0,
				["message"] = new JsonObject { ["role"] = "assistant", ["content"] = answer },
				["finish_reason"] = "stop"
			}),
			["usage"] = new JsonObject { ["prompt_tokens"] = promptTokens, ["completion_tokens"] = completionTokens, ["total_tokens"] = promptTokens + completionTokens }
		}.ToJsonString();
	}

	/// <summary>Eight numbers per input, taken from a hash of its text.</summary>
	private static string Embeddings(JsonObject request)
	{
		JsonNode input = request["input"]!;
		string[] texts = input is JsonArray array ? [.. array.Select(i => i!.GetValue<string>())] : [input.GetValue<string>()];
		var data = new JsonArray();
		for (int i = 0; i < texts.Length; i++)
		{
			byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(texts[i]));
			data.Add(new JsonObject { ["object"] = "embedding", ["index"] = i, ["embedding"] = new JsonArray([.. hash.Take(8).Select(b => (JsonNode)(b / 255f))]) });
		}
		int tokens = texts.Sum(Words);
		return new JsonObject { ["object"] = "list", ["data"] = data, ["model"] = request["model"]?.GetValue<string>(), ["usage"] = new JsonObject { ["prompt_tokens"] = tokens, ["total_tokens"] = tokens } }.ToJsonString();
	}

	private static int Words(string text) => text.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries).Length;

	private static string Error(string message, string code) =>
		new JsonObject { ["error"] = new JsonObject { ["message"] = message, ["type"] = "invalid_request_error", ["code"] = code } }.ToJsonString();
}
