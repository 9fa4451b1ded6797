/*
 * Builds route values for the Project area from the caller's values. It adds culture and
 * ui-culture, both set to the current language that LanguageHelper reads from the app settings.
 */
using Microsoft.AspNetCore.Routing;
using RuntimeWebMain.BusinessLogic.Internationalization;
using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Code.Http
{
	public static class ExploratoryTestingNavigation
	{
		public static RouteValueDictionary RouteValues(IAppSettings settings, object values = null)
		{
			var languageHelper = new LanguageHelper(settings);

			var cultureName = languageHelper.CurrentLanguage;

			// The initializer calls Add, which throws if values already holds area, culture or
			// ui-culture.
			var route =
				new RouteValueDictionary(values)
				{
					{ "area", "Project" },
					{ "culture", cultureName },
					{ "ui-culture", cultureName }
				};

			return route;
		}
	}
}
