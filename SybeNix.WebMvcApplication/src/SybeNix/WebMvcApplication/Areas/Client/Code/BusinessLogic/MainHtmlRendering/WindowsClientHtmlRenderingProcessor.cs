/*
 * Renders a project's HTML template for a client request and returns the result as UTF-8 bytes.
 * RenderMainHtml applies the requested culture, loads the project by its local folder path, and
 * turns the requested items into database objects for the render scope. When the host uses the web
 * API inline image converter, its base URL is set before the template is rendered, and its image
 * URLs are finalized afterwards.
 */
using System;
using System.Linq;
using System.Text;
using RuntimeWebMain.Services;
using SybeNix.DynamicScripting.Code.TemplateScripting;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainHtmlRendering;
using SybeNix.RuntimeBase.Code.Sys;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;
using SybeNix.WebMvcApplication.Code.Helper;
using SybeNix.WebMvcApplication.Code.Http;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.MainHtmlRendering;

public sealed class WindowsClientHtmlRenderingProcessor
{
    private readonly IAppManager appManager;

    public WindowsClientHtmlRenderingProcessor(IAppManager am)
    {
        appManager = am;
    }

    public MainHtmlRenderingResultModel RenderMainHtml(MainHtmlRenderingInfoModel information)
    {
        CultureHelper.ApplyCultureToAllUIElements(information.Language2);

        // The using declaration disposes the loaded info when the method returns, so host and
        // project are only used inside this call.
        using var projectInfo = FullProjectLoader.GetInfoByFolderPath(information.ClientProjectLocalFolderPath, appManager);

        var host = projectInfo.Host;
        var project = projectInfo.Project;

        // Either part missing stops rendering with a localized error naming the folder path.
        if (host is null || project is null)
        {
            throw new Exception(
                string.Format(WebResources.ProjectWithLocalFolderPathNotFound,
                information.ClientProjectLocalFolderPath));
        }


        var renderObjects = getRenderObjects(information, project);

        if (host.InlineImageUrlConverter is FastWebApiHostInlineImageUrlConverter urlConverter)
        {
            // The base URL is null when no current HTTP context is available.
            urlConverter.ServerBaseUrl = MvcHelper.GetHttpContextAccessor()?.HttpContext?.ReplaceTildeAbsolute("~/");
        }

        var fileInfo = host.MakeTemplateFilePath(information.RelativeTemplateFilePath, true);


        var renderedHtml = RenderInterpreter.QuickRender(
            project,
            project.UserManager.GetUserByID(information.ProjectUserID),
            fileInfo,
            new MyRenderScopeContextProvider(renderObjects),
            new MyRenderAdditionalInfoProvider(host.FolderStorageManager.ResourcesBaseFolder, information.Language2)
        );

        if (host.InlineImageUrlConverter is FastWebApiHostInlineImageUrlConverter inlineImageUrlConverter)
        {
            renderedHtml = inlineImageUrlConverter.FinalizeInlineImageUrls(renderedHtml);
        }

        var result = new MainHtmlRenderingResultModel
        {
            IsSuccess = true,
            SessionID = information.SessionID,
            RenderedHtml = Encoding.UTF8.GetBytes(renderedHtml),
        };


        return result;
    }

    private static DBObjectBase[] getRenderObjects(MainHtmlRenderingInfoModel information, SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
    {
        var renderObjects =
            information.Items?.Select(i =>
            {
                // Items with a non-positive ID or an empty table name become null. For example,
                // items (5, "Orders") and (0, "Orders") yield one object.
                if (i.ID <= 0 || string.IsNullOrEmpty(i.TableName)) return null;
                var obj =
                project.LoadDynamicDBObject(
                i.ID, i.TableName, false);
                return obj;
            }
            ).ToArray();
        // A null Items list gives an empty array instead of null.
        renderObjects ??= [];
        // Drops the skipped items and any item whose load returned null.
        return renderObjects.Where(i => i != null).ToArray();
    }
}
