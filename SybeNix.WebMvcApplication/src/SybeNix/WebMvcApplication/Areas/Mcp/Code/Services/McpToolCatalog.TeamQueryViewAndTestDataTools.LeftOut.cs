// Left out of the build (README): second copies of constants that build in McpToolCatalog.cs, kept beside McpToolCatalog.TeamQueryViewAndTestDataTools.cs.
    internal const string TeamQueryViewsList = "garravio_team_query_views_list";
    internal const string TeamQueryViewRun = "garravio_team_query_view_run";
    internal const string TeamQueryViewChangeTool = "garravio_team_query_view_change";
