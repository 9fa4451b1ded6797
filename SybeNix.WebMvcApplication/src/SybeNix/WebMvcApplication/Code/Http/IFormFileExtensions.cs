/*
 * Reads an uploaded file's text line by line with StreamReader's default encoding. AppendLine ends
 * every line with Environment.NewLine, so a non-empty file always gets a trailing line break and
 * its line endings become the platform's.
 */
using Microsoft.AspNetCore.Http;
using System.Text;
using System.Threading.Tasks;

namespace SybeNix.WebMvcApplication.Code.Http
{
	public static class IFormFileExtensions
	{
		public static async Task<string> ReadAsStringAsync(this IFormFile file)
		{
			var result = new StringBuilder();

			using (var reader = new StreamReader(file.OpenReadStream()))
			{
				while (reader.Peek() >= 0)
				{
					result.AppendLine(await reader.ReadLineAsync());
				}
			}

			return result.ToString();
		}
	}
}
