// Stand-in OpenAI-compatible provider: the JSON answers, built from the request. With a schema every property
// the schema names is filled by its type and name from the user message (a JSON payload as the program sends
// it): enums take their listed values, "...Id" fields number the items, "...Ids" lists cite the ids the payload
// carries (e.g. its sourceIds), an array gets as many items as the payload's "requested...Count" asks, a field
// the payload holds by the same name is copied, a list of enum values has one value per item of the payload's
// first list (a classification of its items), and text names the property and the payload's title. Without a
// schema the object holds the contract version the instructions name, a summary and the arrays they name.
// A free-text request whose instructions show whole JSON objects as its format gets the closest of them.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace OpenAiCompatibleServer;

public sealed partial class ProviderServer
{
	private static string JsonReply(JsonNode? schema, JsonArray messages, string lastUser)
	{
		string instructions = string.Join("\n", messages.Where(m => m?["role"]?.GetValue<string>() == "system").Select(m => m?["content"] is JsonValue v ? v.GetValue<string>() : ""));
		JsonObject? payload = null;
		try { payload = JsonNode.Parse(lastUser) as JsonObject; }
		catch (System.Text.Json.JsonException) { }
		string subject = Clean((payload == null ? null : Find(payload, "title").FirstOrDefault()) ?? lastUser.Split('\n')[0]);
		var reply = new Reply(payload, subject);
		if (schema != null) return reply.Fill(schema, "answer", -1)!.ToJsonString();

		var answer = new JsonObject();
		foreach (Match contract in Regex.Matches(instructions, @"\b(?:[Ss]chema|[Vv]ertrag|[Cc]ontract)\s+([\w./-]+)"))
			foreach (var field in payload ?? [])
				if (field.Value is JsonValue value && value.ToString() == contract.Groups[1].Value) answer[field.Key] = value.ToString();
		answer["summary"] = reply.Text("summary", -1);
		foreach (Match array in Regex.Matches(instructions, @"\b([a-z][A-Za-z]*)[- ][Aa]rray\b"))
			answer[array.Groups[1].Value] = new JsonArray();
		return answer.ToJsonString();
	}

	/// <summary>
	/// Free-text instructions that show whole JSON objects (one a line) as the answer's format: the
	/// example without nulls whose strings share the most words with the question; null without one.
	/// </summary>
	private static string? ExampleReply(JsonArray messages, string lastUser)
	{
		string instructions = string.Join("\n", messages.Where(m => m?["role"]?.GetValue<string>() == "system").Select(m => m?["content"] is JsonValue v ? v.GetValue<string>() : ""));
		var words = Regex.Matches(lastUser.ToLowerInvariant(), @"\w{3,}").Select(m => m.Value.TrimEnd('s')).ToHashSet();
		JsonObject? best = null;
		int bestScore = -1;
		foreach (string line in instructions.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith('{') && l.EndsWith('}')))
		{
			JsonObject? example;
			try { example = JsonNode.Parse(line) as JsonObject; }
			catch (System.Text.Json.JsonException) { continue; }
			if (example == null || example.ToJsonString().Contains("null")) continue;
			int score = Regex.Matches(example.ToJsonString().ToLowerInvariant(), @"[a-z]{3,}").Select(m => m.Value.TrimEnd('s')).Distinct().Count(words.Contains);
			if (score > bestScore) (best, bestScore) = (example, score);
		}
		return best?.ToJsonString();
	}

	/// <summary>The string values of every property of that name (or ending in it, e.g. primarySourceId for sourceId).</summary>
	private static IEnumerable<string> Find(JsonNode? node, string name) => node switch
	{
		JsonObject o => o.SelectMany(p => (p.Key == name || p.Key.EndsWith(char.ToUpperInvariant(name[0]) + name[1..], StringComparison.Ordinal)) && p.Value is JsonValue v && v.TryGetValue(out string? s)
			? [s] : Find(p.Value, name)),
		JsonArray a => a.SelectMany(i => Find(i, name)),
		_ => []
	};

	// Plain text as the program's parsers take it: no markup, no control characters, bounded.
	private static string Clean(string text)
	{
		string plain = new([.. Regex.Replace(text, "<[^>]*>", "").Where(c => !char.IsControl(c) && c is not '<' and not '>')]);
		return plain.Length > 200 ? plain[..200] : plain;
	}

	private sealed class Reply(JsonObject? payload, string subject)
	{
		/// <param name="index">The item's place in its array; -1 outside an array.</param>
		public JsonNode? Fill(JsonNode schema, string name, int index)
		{
			switch (TypeOf(schema))
			{
				case "object":
					var result = new JsonObject();
					foreach (var property in schema["properties"] as JsonObject ?? [])
						result[property.Key] = Fill(property.Value!, property.Key, index);
					return result;
				case "array":
					JsonNode items = schema["items"] ?? new JsonObject();
					string item = name.EndsWith('s') ? name[..^1] : name;
					if (TypeOf(items) == "string" && items["enum"] == null && item.EndsWith("Id"))
					{
						string[] cited = [.. Find(payload, item).Distinct().Take(6)];
						return new JsonArray([.. (cited.Length > 0 ? cited : [item[..^2] + "-1"]).Select(id => (JsonNode)id)]);
					}
					// A list of listed values classifies the payload's items: one value an item.
					int count = RequestedCount(item) ?? (items["enum"] != null ? InputCount() : null) ?? (TypeOf(items) == "object" ? 2 : 1);
					return new JsonArray([.. Enumerable.Range(0, count).Select(i => Fill(items, item, i))]);
				case "boolean": return true;
				case "integer": return Math.Max(index, 0) + 1;
				case "number": return 0.5;
				case "null": return null;
			}
			if (schema["enum"] is JsonArray options && options.Count > 0) return options[Math.Max(index, 0) % options.Count]!.DeepClone();
			if (payload?[name] is JsonValue same && same.TryGetValue(out string? copied)) return copied;
			if (name.EndsWith("Id") && name.Length > 2) return name[..^2] + "-" + (Math.Max(index, 0) + 1);
			return Text(name, index);
		}

		/// <summary>"Expected result 2: {title}" for expectedResult in the second item.</summary>
		public string Text(string name, int index)
		{
			string words = Regex.Replace(name, "(?<=[a-z])([A-Z])", m => " " + char.ToLowerInvariant(m.Value[0]));
			return char.ToUpperInvariant(words[0]) + words[1..] + (index >= 0 ? " " + (index + 1) : "") + ": " + subject;
		}

		/// <summary>The number of items of the payload's first list, such as the steps to classify.</summary>
		private int? InputCount() => payload?.Select(p => p.Value).OfType<JsonArray>().FirstOrDefault()?.Count;

		private int? RequestedCount(string item)
		{
			string key = "requested" + char.ToUpperInvariant(item[0]) + item[1..] + "Count";
			return payload?[key] is JsonValue value && value.TryGetValue(out int count) ? Math.Clamp(count, 0, 50) : null;
		}

		private static string TypeOf(JsonNode schema) => schema["type"] switch
		{
			JsonValue single => single.GetValue<string>(),
			JsonArray several => several.Select(t => t!.GetValue<string>()).FirstOrDefault(t => t != "null") ?? "null",
			_ => schema["properties"] != null ? "object" : "string"
		};
	}
}
