/*
 * Builds route values for the results tab by keeping only query-string pairs whose keys are
 * allowed for that tab, with each value flattened to a string.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.LibraryMaintenance;

public static class LibraryMaintenanceRoutes
{
	public static RouteValueDictionary ResultValues(IQueryCollection query)
	{
		var values = new RouteValueDictionary(query.Where(pair=>IsAllowed("results",pair.Key)).Select(pair=>new KeyValuePair<string,object?>(pair.Key,pair.Value.ToString())));
		// Tab is not an allowed key, so it is added here rather than copied from the query.
		values["tab"]="results";
		return values;
	}

	public static bool IsAllowed(string tab,string key)
	{
		var extra=tab switch
		{
			"health"=>"UnitId CaseId AgeDays Reason Page PageSize",
			"impact"=>"SourceType SourceID BaselineID Query Context Skip Take",
			"results"=>"TestPlanId TestEnvironmentId FromUtc ToUtc LookbackRuns",
			_=>""
		};
		// Matching ignores case, so for the health tab "pagesize" is allowed as well as
		// "PageSize".
		return ("culture ui-culture focusKind focusId "+extra).Split(' ').Contains(key,StringComparer.OrdinalIgnoreCase);
	}
}
