/*
 * Lets MVC bind request bodies sent as application/bson. CanRead accepts a request only when its
 * Content-Type starts with that media type, ignoring case. ReadRequestBodyAsync then copies the
 * whole body into memory and deserializes it into the action's model type with a default
 * Newtonsoft JsonSerializer.
 */
using Microsoft.AspNetCore.Mvc.Formatters;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace SybeNix.WebMvcApplication.Code.Http.Bson
{
	public sealed class BsonInputFormatter : InputFormatter
	{
		public BsonInputFormatter()
		{
			SupportedMediaTypes.Add(Microsoft.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/bson"));
		}

		public override bool CanRead(InputFormatterContext context)
		{
			var request = context.HttpContext.Request;
			if (string.IsNullOrEmpty(request.ContentType) ||
				!request.ContentType.StartsWith("application/bson", StringComparison.OrdinalIgnoreCase))
				return false;
			return base.CanRead(context);
		}

		public override async Task<InputFormatterResult> ReadRequestBodyAsync(InputFormatterContext context)
		{
			var request = context.HttpContext.Request;

			using (var memoryStream = new MemoryStream())
			{
				await request.Body.CopyToAsync(memoryStream);
				// The copy leaves the position at the end, so the stream is rewound or the BSON
				// reader would see no data.
				memoryStream.Position = 0;

				var bsonReader = new Newtonsoft.Json.Bson.BsonDataReader(memoryStream);
				await using (bsonReader)
				{
					var serializer = new JsonSerializer();
					var model = serializer.Deserialize(bsonReader, context.ModelType);
					return await InputFormatterResult.SuccessAsync(model);
				}
			}
		}
	}
}
