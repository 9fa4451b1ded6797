/*
 * Shortcuts that add a model error under the empty key, which MVC treats as a model-level error
 * rather than one tied to a property.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace SybeNix.WebMvcApplication.Code.Http
{
	public static class ModelStateDictionaryExtensions
	{
		public static void AddModelError(
			this ModelStateDictionary d,
			string errorMessage)
		{
			d.AddModelError(
				string.Empty,
				errorMessage);
		}

		public static void AddModelError(
			this ModelStateDictionary d,
			Exception exception,
			ModelMetadata metadata)
		{
			d.AddModelError(
				string.Empty,
				exception,
				metadata);
		}
	}
}
