/*
 * Resolves a mail-merge field written as GetElementByID('table', id).property to the text of one
 * public property of an object loaded from the project. Fields with another prefix resolve to an
 * empty string. A field with the right prefix that fails any later check resolves to a red, bold
 * HTML error message. A value is returned only if the user is an administrator or has permission
 * on the object, and only for scalar property types.
 */
using System;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Reporting
{
    public static partial class MailMergeDynamicHtmlFieldResolver
    {
        /// <summary>
        /// "GetElementByID('Orders', 42).Title" gives table "Orders", id "42" and property "Title".
        /// Whitespace is allowed around the brackets, comma and dot, and case is ignored. Table
        /// names allow only letters, digits and underscores.
        /// </summary>
        [GeneratedRegex(@"^GetElementByID\s*\(\s*'(?<table>[A-Za-z0-9_]+)'\s*,\s*(?<id>\d+)\s*\)\s*\.\s*(?<property>[A-Za-z_][A-Za-z0-9_]*)$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)]
        private static partial Regex FieldPattern();

        public static string Resolve(Project project, User user, string fieldName)
        {
            ArgumentNullException.ThrowIfNull(project);
            ArgumentNullException.ThrowIfNull(user);

            // The prefix test decides between an empty result, for fields meant for other
            // resolvers, and the error text for malformed ones.
            if (string.IsNullOrWhiteSpace(fieldName) || !fieldName.StartsWith("GetElementByID", StringComparison.OrdinalIgnoreCase))
                return string.Empty;

            var missingErr = "<font color=red><b>" + Resources.SR_MailMergeHelper_mailMergeMergeField_FieldCouldNotBeLocated + "</b></font>";
            var match = FieldPattern().Match(fieldName.Trim());
            if (!match.Success)
                return missingErr;

            // An id with too many digits for an int fails TryParse, and zero is rejected, so both
            // give the error text.
            if (!int.TryParse(match.Groups["id"].Value, out var id) || id <= 0)
                return missingErr;

            var item = project.LoadDynamicDBObject(id, match.Groups["table"].Value, false);
            // A null result, or an object that does not implement IPermittableObject, fails the
            // type pattern and gives the error text.
            if (item is not IPermittableObject permittable || !CanRead(project, user, permittable))
                return missingErr;

            // Only public instance properties are found, and the name must match case-sensitively.
            // Indexers and non-scalar types give the error text.
            var runtimeProperty = item.GetType().GetProperty(match.Groups["property"].Value, BindingFlags.Public | BindingFlags.Instance);
            if (runtimeProperty is null || !runtimeProperty.CanRead || runtimeProperty.GetIndexParameters().Length > 0 || !IsSafeScalar(runtimeProperty.PropertyType))
                return missingErr;

            return Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToString(runtimeProperty.GetValue(item), string.Empty);
        }

        private static bool CanRead(Project project, User user, IPermittableObject item)
        {
            return
                UserManager.UserHasRole(user, UserRole.Administrator) ||
                project.ObjectPermissionManager
                    .HasUserPermissionOnObject(user, item, AllowedObjectPermissions.Any, ChildCheckMode.Shallow);
        }

        private static bool IsSafeScalar(Type type)
        {
            // Nullable types are unwrapped, so int? is accepted as int. IsPrimitive covers types
            // such as bool, char, int and double.
            type = Nullable.GetUnderlyingType(type) ?? type;
            return
                type == typeof(string) ||
                type == typeof(DateTime) ||
                type == typeof(DateTimeOffset) ||
                type == typeof(TimeSpan) ||
                type == typeof(Guid) ||
                type == typeof(decimal) ||
                type.IsPrimitive ||
                type.IsEnum;
        }
    }
}
