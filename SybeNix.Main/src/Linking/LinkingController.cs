/*
 * Builds a shareable link to a database object. On a local server it returns the direct link from
 * LinkingHelper as it is. Otherwise it sends that link to the server backend and returns the
 * redirect link the backend produces for it.
 */
using SybeNix.Main.ServerBackend;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Linking;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Url;


namespace SybeNix.Main.Linking;

public static class LinkingController
{
    public static string GenerateLink(DBObjectBase obj)
    {
        string garravioLink = LinkingHelper.GetGarravioLinkToElement(obj);

        if (IntelligentServerBackendManager.IsLocalServer)
        {
            return garravioLink;
        }

        // The backend method is found by its name, and a progress dialog is shown while the call
        // runs when applicable.
        ServerBackendCallerUiJsonInformation<GarravioRedirectInfoModel, GarravioRedirectResultModel> serverBackendCallerUiJsonInformation =
            new ServerBackendCallerUiJsonInformation<GarravioRedirectInfoModel, GarravioRedirectResultModel>
            {
                CallKind   = ServerBackendCallKind.ShowProgressDialogIfApplicable,
                MethodName = "GenerateGarravioRedirectLink"
            };
        GarravioRedirectInfoModel garravioRedirectInfoModel = new GarravioRedirectInfoModel();
        garravioRedirectInfoModel.GarravioLink       = garravioLink;
        serverBackendCallerUiJsonInformation.InputModel = garravioRedirectInfoModel;
        GarravioRedirectResultModel resultInfo               = ServerBackendCallerUiHelper.CallServerBackendService(serverBackendCallerUiJsonInformation);

        // If the backend returns no redirect link, the caller gets an empty string instead of
        // null.
        return resultInfo.RedirectLink ?? "";
    }
}
