/*
 * Builds the URL a Windows client opens to show an admin page on this server. Both public methods
 * pass a fixed admin path to one shared builder. When the request names a project and a positive
 * user id, the builder wraps that path in a sign-in link that carries it as returnUrl. The result
 * joins the link to the request's base URL and is marked successful.
 */
using System;
using Microsoft.AspNetCore.Http;
using RuntimeWebMain.Services;
using ZetaShortPaths;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Dashboard;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.LogIn;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.AdminDashboard;

public sealed class WindowsClientDashboardProcessor
{
    private IMemoryCaching memoryCaching;
    private IAppManager appManager;

    public WindowsClientDashboardProcessor(
        IMemoryCaching memoryCaching,
        IAppManager appManager = null)
    {
        this.memoryCaching = memoryCaching;
        this.appManager = appManager;
    }

    public PrepareShowServerAdminDashboardResultModel PrepareShowAdminServerDashboard(
        HttpContext httpContext,
        PrepareShowServerAdminDashboardInfoModel information)
    {
        return PrepareShowAdminPage(httpContext, information, "/admin/entry");
    }

    public PrepareShowServerAdminDashboardResultModel PrepareShowAdminSystemHealth(
        HttpContext httpContext,
        PrepareShowServerAdminDashboardInfoModel information)
    {
        return PrepareShowAdminPage(httpContext, information, "/admin/system-health");
    }

    private PrepareShowServerAdminDashboardResultModel PrepareShowAdminPage(
        HttpContext httpContext,
        PrepareShowServerAdminDashboardInfoModel information,
        string targetPath)
    {
        // For example, "/admin/entry" becomes "admin/entry", which is joined to the base URL,
        // while the slashed form is kept for returnUrl.
        string pathAndQuery = targetPath.TrimStart('/');

        // The null-conditional lets a missing model fall through to the plain admin path instead
        // of throwing.
        if(!string.IsNullOrWhiteSpace(information?.ProjectUnique) && information.ProjectUserID > 0)
        {
            WinWebInitiateLogInInformation identity = WindowsClientWebSignIn.ResolveIdentity(
                memoryCaching,
                information,
                appManager);
            string loginPath = identity == null
                ? WindowsClientWebSignIn.LoginPath(information)
                : "project/account/win-login/"
                    + WinWebLogInHelper.InitiateLogIn(identity);

            // "&" follows LoginPath's link, which the code treats as already carrying a query, and
            // "?" starts the query on the win-login link.
            pathAndQuery = loginPath
                + (identity == null ? "&" : "?")
                + "returnUrl="
                + Uri.EscapeDataString(targetPath);
        }

        PrepareShowServerAdminDashboardResultModel result = new PrepareShowServerAdminDashboardResultModel();
        result.DashboardUrl =
            ZspPathHelper.CombineVirtual(
            BaseWindowsClientServiceController.GetBaseUrl(httpContext),
            pathAndQuery);
        result.IsSuccess = true;
        // Null when no model was given, yet the result still reports success.
        result.SessionID = information?.SessionID;
        return result;
    }
}
