/*
 * Builds route values for library page links on top of ExploratoryTestingNavigation.RouteValues.
 * It carries over a from=requirements marker and at most one focus target from the query.
 * LinkValues flattens the same routes into a string dictionary.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using RuntimeWebMain.Services;

namespace SybeNix.WebMvcApplication.Code.Http
{
	public static class LibraryPageNavigation
	{
		public static Dictionary<string, string> LinkValues(
			IAppSettings settings,
			IQueryCollection query)
		{
			return
				Routes(settings, query)
				.ToDictionary(pair => pair.Key, pair => pair.Value.ToString());
		}

		public static RouteValueDictionary Routes(
			IAppSettings settings,
			IQueryCollection query,
			object values = null)
		{
			var route = ExploratoryTestingNavigation.RouteValues(settings, values);

			var cameFromRequirements =
				query["from"] == "requirements";

			if (cameFromRequirements)
			{
				route["from"] = "requirements";
			}

			var focusKind = query["focusKind"].ToString();

			var hasKnownFocusKind =
				focusKind == "unit" ||
				focusKind == "case" ||
				focusKind == "case-variant";

			// An explicit focusKind of unit, case or case-variant with a positive focusId wins.
			// For example, focusKind=case&focusId=7 gives focusKind=case and focusId=7.
			if (hasKnownFocusKind &&
				int.TryParse(query["focusId"].ToString(), out var focusId) &&
				focusId > 0)
			{
				route["focusKind"] = focusKind;
				route["focusId"] = focusId;
			}

			else
			{
				// Otherwise the first of these keys that holds a positive integer sets the focus.
				// For example, UnitId=0&testUnitID=5 skips UnitId and yields focusKind=unit,
				// focusId=5.
				foreach (var pair in new[]
				{
					new KeyValuePair<string, string>("CaseId", "case"),
					new KeyValuePair<string, string>("UnitId", "unit"),
					new KeyValuePair<string, string>("testUnitID", "unit"),
					new KeyValuePair<string, string>("targetTestUnitId", "unit")
				})
				{
					if (!int.TryParse(query[pair.Key].ToString(), out var id) ||
						id <= 0)
					{
						continue;
					}

					route["focusKind"] = pair.Value;
					route["focusId"] = id;
					break;
				}
			}

			return route;
		}
	}
}
