/*
 * Registers the BSON input and output formatters at index 0, so MVC tries them before any
 * formatter already in the lists.
 */
using Microsoft.AspNetCore.Mvc;

namespace SybeNix.WebMvcApplication.Code.Http.Bson
{
	public static class BsonInputOutputFormatterExtensions
	{
		public static MvcOptions AddBsonInputOutputFormatter(this MvcOptions options)
		{
			options.InputFormatters.Insert(0, new BsonInputFormatter());
			options.OutputFormatters.Insert(0, new BsonOutputFormatter());
			return options;
		}
	}
}
