/*
 * Builds a two-table DataSet for a user permissions report: a "user" table with one row per user
 * and a "usergroup" table with one row per group. Every value is written as display text, such as
 * the yes or no resource for the active flag, a short date or the Never resource for the last
 * login, and a list of group names with their role names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Tools;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Core.Logging;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement;

public class UserManagementController : BusinessLogicControllerBase
{
    public UserManagementController(Project project) : base(project)
    {

    }

    public System.Data.DataSet GenerateDataForUserPermissionsReport()
    {
		DataTable userPermissionsData = new DataTable("user");
		userPermissionsData.Columns.Add("Name");
		userPermissionsData.Columns.Add("IsActive");
		userPermissionsData.Columns.Add("LastLogin");
		userPermissionsData.Columns.Add("Groups");

		foreach (User user in Project.UserManager.GetAllUsers())
		{
			DataRow row = userPermissionsData.NewRow();
			userPermissionsData.Rows.Add(row);
			var nameIntelli = user.NameIntelli;
			row["Name"] = nameIntelli;
			row["IsActive"] = user.IsActive ? global::SybeNix.Runtime.Properties.Resources.SR___Yes : global::SybeNix.Runtime.Properties.Resources.SR___No;
			// DateTime.MinValue is shown as Never; any later time is formatted with the current
			// culture's short date pattern "d".
			row["LastLogin"] = (user.LastLogin > DateTime.MinValue ? user.LastLogin.ToString("d") : global::SybeNix.Runtime.Properties.Resources.Never);
			// All of the user's groups go into this one text cell.
			row["Groups"] = getGroups(user);
		}

		DataTable userGroupData = new DataTable("usergroup");
		userGroupData.Columns.Add("Name");
		userGroupData.Columns.Add("IsActive");
		userGroupData.Columns.Add("Role");
		foreach (UserGroup userGroup in Project.UserManager.GetAllUserGroups())
		{
			DataRow row = userGroupData.NewRow();
			userGroupData.Rows.Add(row);
			row["Name"] = userGroup.Name;
			row["IsActive"] = userGroup.IsActive ? global::SybeNix.Runtime.Properties.Resources.SR___Yes : global::SybeNix.Runtime.Properties.Resources.SR___No;
			row["Role"] = userGroup.RoleName;
		}

		DataSet userPermissions = new DataSet();
		userPermissions.Tables.Add(userPermissionsData);
		userPermissions.Tables.Add(userGroupData);

        return userPermissions;
    }

    private static string getGroups(User user)
    {
        var groupNames = new List<string>();
        foreach (UserGroup group in user.Groups)
        {
            // Each entry is the group name followed by its role name in parentheses. Entries are
            // joined with Environment.NewLine, so a user in two groups gets two lines, and a user
            // with no groups gets an empty string.
            groupNames.Add(group.Name + " (" + group.RoleName + ")");
        }

        return string.Join(
            Environment.NewLine,
            groupNames.ToArray());
    }
}
