/*
 * Writes action results as application/bson when the request's Accept header lists that media
 * type. The object is serialized with a default JsonSerializer through a BsonDataWriter into a
 * memory buffer. The buffer is then rewound and copied to the response body after the content type
 * is set.
 */
using Microsoft.AspNetCore.Mvc.Formatters;
using Newtonsoft.Json;
using System.Linq;
using System.Threading.Tasks;

namespace SybeNix.WebMvcApplication.Code.Http.Bson
{
	public sealed class BsonOutputFormatter : OutputFormatter
	{
		public BsonOutputFormatter()
		{
			SupportedMediaTypes.Add(Microsoft.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/bson"));
		}

		public override bool CanWriteResult(OutputFormatterCanWriteContext context)
		{
			var request = context.HttpContext.Request;
			// Only the Accept header is checked, and each entry's media type must equal
			// "application/bson" exactly.
			return request.GetTypedHeaders()
						  .Accept
						  .Any(x => x.MediaType == "application/bson");
		}

		public override async Task WriteResponseBodyAsync(OutputFormatterWriteContext context)
		{
			var response = context.HttpContext.Response;
			var serializer = new JsonSerializer();

			using (var ms = new MemoryStream())
			{
				var bsonWriter = new Newtonsoft.Json.Bson.BsonDataWriter(ms);
				await using (bsonWriter)
				{
					serializer.Serialize(bsonWriter, context.Object);

					// Flushing moves any output the writer still holds into ms before the buffer
					// is copied.
					await bsonWriter.FlushAsync();

					ms.Position = 0;
					response.ContentType = "application/bson";
					await ms.CopyToAsync(response.Body);
					return;
				}
			}
		}
	}
}
