/*
 * Helpers for results and request bodies. SetStatusCode sets a ViewResult's status and returns it
 * for chaining. The GetRawBody methods enable buffering when the body cannot seek, so it can be
 * read from the start as text or bytes.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Net;
using System.Text;

namespace SybeNix.WebMvcApplication.Code.Http
{
	public static class RequestExtensions
	{
		public static ViewResult SetStatusCode(this ViewResult result, int statusCode)
		{
			result.StatusCode = statusCode;
			return result;
		}

		public static ViewResult SetStatusCode(this ViewResult result, HttpStatusCode statusCode)
		{
			return result.SetStatusCode((int)statusCode);
		}

		public static async Task<string> GetRawBodyAsStringAsync(
			this HttpRequest request,
			Encoding? encoding = null)
		{
			if (!request.Body.CanSeek)
			{
				request.EnableBuffering();
			}

			request.Body.Position = 0;

			var reader = new StreamReader(request.Body, encoding ?? Encoding.UTF8);

			var result = await reader.ReadToEndAsync().ConfigureAwait(false);

			// Rewinding after the read lets model binding or a later reader see the body again.
			request.Body.Position = 0;

			return result;
		}

		public static async Task<byte[]> GetRawBodyAsBytesAsync(
			this HttpRequest request)
		{
			if (!request.Body.CanSeek)
			{
				request.EnableBuffering();
			}

			request.Body.Position = 0;

			await using var ms = new MemoryStream();

			await request.Body.CopyToAsync(ms);

			return ms.ToArray();
		}
	}
}
