/*
 * Builds the offline-site options: an identifier, a display name and the routes to capture, each
 * paired with query parameter names, which are empty for all but project/search and
 * admin/version-history.
 */
using SybeNix.WebOffline;

namespace SybeNix.WebMvcApplication.Code.Services;

public static class WebsiteOfflineIntegration
{
    public static WebsiteOfflineOptions CreateOptions() => new("garravio-web", "SybeNix Management", [new("project", []), new("project/about", []), new("project/performed-tests", []), new("project/test-library", []), new("project/requirements", []), new("project/search", ["q", "eid", "cid", "searchIn", "searchCaseSensitive", "searchWholeWords", "reviewState", "currentNodeTable", "currentNodeId", "testCaseLibraryMode"]), new("admin/version-history", ["search", "category", "component", "status", "since", "page", "pageSize", "order"])]);
}
