/*
 * Supports web access invitations for a project by finding or creating the user for an e-mail
 * address and building that user's login link. A new user is active and named after the address,
 * gets a random numeric SamName, and gets a random numeric password only when the project does not
 * use password verifiers. For an existing user, a blank SamName or Name is filled in, and the user
 * is stored only when something changed or it has no unique ID yet. GetLoginUrl adds the user's
 * and the project's unique IDs, as 32-digit hex, to the configured base URL as parameters u and p.
 */
using System;
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Core.Tools.Web;

namespace SybeNix.Runtime.Code.BusinessLogic.WebAccess;

public class WebAccessController : BusinessLogicControllerBase
{
    public WebAccessController(Project project)
        : base(project)
    {
    }

    /// <summary>Creates a local 'User' entity for the local user.</summary>
    /// <remarks>If the user does not exist yet, we will create them.</remarks>
    public User? CheckCreateTesterUser(string emailAddress)
    {
        // Try to get user
        var user = Project.UserManager.GetUserByEMail(emailAddress);

        // If there is no user yet, create one
        if (user == null || user.IsEmpty)
        {
            user = Project.UserManager.CreateNewUser();

            user.IsActive = true;
            user.Description = string.Format(
                Resources.WebAccessController_CheckCreateTesterUser_Automatically_created_by_SybeNix_Web_Access_invite_on__0__,
                DateTime.Now);

            user.EMail = emailAddress;
            user.Name = emailAddress;
            user.SamName = Math.Abs(Guid.NewGuid().GetHashCode()).ToString(CultureInfo.InvariantCulture);
            if (!Project.UsesPasswordVerifiers)
                user.Password = Math.Abs(Guid.NewGuid().GetHashCode()).ToString(CultureInfo.InvariantCulture);

            user.Store();
            return user;
        }

        var needsStore = false;
        if (string.IsNullOrEmpty(user.SamName))
        {
            user.SamName = Math.Abs(Guid.NewGuid().GetHashCode()).ToString(CultureInfo.InvariantCulture);
            needsStore = true;
        }

        if (string.IsNullOrEmpty(user.Name))
        {
            user.Name = user.EMail;
            needsStore = true;
        }

        // The non-short-circuit | evaluates both sides; either an empty UniqueID or a changed
        // field triggers Store.
        if (user.UniqueID == Guid.Empty | needsStore)
            user.Store();

        return user;
    }

    public string GetLoginUrl(User user)
    {
        var url = new QueryString
        {
            BeforeUrl = Project.Settings.WebAccessBaseUrl
        }.SetParameter(
            "u",
            user.UniqueID.ToString("N"));

        return url.SetParameter(
            "p",
            Project.UniqueID.ToString("N")).AllUrl;
    }
}
