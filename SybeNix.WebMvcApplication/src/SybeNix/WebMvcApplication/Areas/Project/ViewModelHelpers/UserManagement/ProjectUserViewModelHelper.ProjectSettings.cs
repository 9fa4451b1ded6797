/*
 * Treats the writable, browsable bool properties of a user's project-settings grid provider as a
 * list of yes/no settings. It reads their values for display and writes posted values back by
 * property name. Reading and writing both select properties through SettingProperties, so the keys
 * shown are exactly the keys that are accepted.
 */
using System.ComponentModel;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.UserManagement;

public static partial class ProjectUserViewModelHelper
{
    /// <summary>
    /// The personal project settings are the yes/no entries of the user's settings grid, named and
    /// described as the grid shows them.
    /// </summary>
    public static ProjectUserProjectSettingsViewModel CreateProjectSettingsViewModel(User user) => CreateProjectSettingsViewModel([user]);

    /// <summary>
    /// For several users the values shown are the first user's.
    /// </summary>
    public static ProjectUserProjectSettingsViewModel CreateProjectSettingsViewModel(IReadOnlyList<User> users)
    {
        // users must hold at least one user, or users[0] throws. The values, the user ID and the
        // password right come from the first user, while the names of all users are joined, e.g.
        // "A, B". DefaultValue is true only when a DefaultValueAttribute holds boolean true;
        // without the attribute it is false.
        var first = users[0];
        var provider = first.ProjectSettings.PropertyGridProvider;
        return new ProjectUserProjectSettingsViewModel
        {
            UserId = first.ID,
            UserIds = users.Select(user => user.ID).ToList(),
            UserName = users.Count == 1 ? first.NameIntelli : string.Join(", ", users.Select(user => user.NameIntelli)),
            IsMultiUser = users.Count > 1,
            SelectedUserCount = users.Count,
            CanChangePassword = users.Count == 1 && first.CanChangePassword(),
            Settings = SettingProperties(provider).Select(property => new ProjectUserProjectSettingItemViewModel
            {
                Key = property.Name,
                Name = property.DisplayName,
                Description = property.Description ?? string.Empty,
                Category = property.Category ?? string.Empty,
                DefaultValue = property.Attributes[typeof(DefaultValueAttribute)] is DefaultValueAttribute { Value: true },
                Value = (bool)property.GetValue(provider)!
            }).ToList()
        };
    }

    /// <summary>
    /// Sets the sent values by key; unknown keys are ignored. The caller stores the user.
    /// </summary>
    public static void ApplyProjectSettings(User user, IEnumerable<ProjectUserProjectSettingSaveValue>? values)
    {
        var provider = user.ProjectSettings.PropertyGridProvider;
        // Keys match by exact, case-sensitive name, so a key that differs only in case is ignored
        // like any unknown key. A null list, a null entry or a null key sets nothing.
        var properties = SettingProperties(provider).ToDictionary(property => property.Name, StringComparer.Ordinal);
        foreach (var value in values ?? [])
        {
            if (value?.Key != null && properties.TryGetValue(value.Key, out var property))
            {
                property.SetValue(provider, value.Value);
            }
        }
    }

    /// <summary>
    /// Only bool properties that are browsable and not read-only count as settings, for both
    /// display and saving.
    /// </summary>
    private static IEnumerable<PropertyDescriptor> SettingProperties(UserProjectSettingsPropertyGridProvider provider) =>
        TypeDescriptor.GetProperties(provider).Cast<PropertyDescriptor>()
            .Where(property => property.PropertyType == typeof(bool) && property.IsBrowsable && !property.IsReadOnly);
}
