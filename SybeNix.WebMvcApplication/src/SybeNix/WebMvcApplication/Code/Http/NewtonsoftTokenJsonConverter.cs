using System.Text.Json;
using System.Text.Json.Serialization;
using Newtonsoft.Json.Linq;

namespace SybeNix.WebMvcApplication.Code.Http;

/// <summary>
/// Lets the MVC JSON input and output (System.Text.Json) carry the Newtonsoft tokens (JObject, JArray, JToken) that
/// the controllers take and answer, as the JSON text they hold.
/// </summary>
internal sealed class NewtonsoftTokenJsonConverter : JsonConverterFactory
{
	public override bool CanConvert(Type typeToConvert) => typeof(JToken).IsAssignableFrom(typeToConvert);

	public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options) =>
		(JsonConverter)Activator.CreateInstance(typeof(TokenConverter<>).MakeGenericType(typeToConvert))!;

	private sealed class TokenConverter<T> : JsonConverter<T> where T : JToken
	{
		public override T? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			using var document = JsonDocument.ParseValue(ref reader);
			return (T)JToken.Parse(document.RootElement.GetRawText());
		}

		public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options) =>
			writer.WriteRawValue(value.ToString(Newtonsoft.Json.Formatting.None));
	}
}
