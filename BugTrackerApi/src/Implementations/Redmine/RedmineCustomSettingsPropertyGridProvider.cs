using System.ComponentModel;
using BugTrackerApi.Common;
using BugTrackerApi.Internals;
using BugTrackerApi.Internals.Localization;

namespace BugTrackerApi.Implementations.Redmine;

//!                                                                               !\\
// В данной реализации позволяется перезаписать некоторые параметры подключения.  \\
// Для этого необходимо реализовать закрытый класс, унаследовынный от             \\
// CustomSettingsPropertyGridProviderBase.                                        \\
// Все открытые свойства данного класса автоматически будут отображены            \\
// пользователю в диалоге редактирования подключения.                             \\
// !                                                                             !\\

sealed class RedmineCustomSettingsPropertyGridProvider : CustomSettingsPropertyGridProviderBase
{
    public RedmineCustomSettingsPropertyGridProvider(BugTrackerApiSettings settings) : base(settings) {}

    /// <summary>
    /// Shown in the connection editing dialog like every public property of this provider; the
    /// value is stored in the settings as a string under "UseUserImpersonation".
    /// </summary>
    [LocalizableCategory("Common", typeof(RedmineResources))]
    [LocalizableDisplayName("UseUserImpersonation_DisplayName", typeof(RedmineResources))]
    [LocalizableDescription("UseUserImpersonation_Description", typeof(RedmineResources))]
    [DefaultValue(false)]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    public bool UseUserImpersonation
    {
        // A missing or unparsable stored value reads as false, matching the DefaultValue
        // attribute.
        get => GetValue("UseUserImpersonation", null).ToBoolean(false);
        set => SetValue("UseUserImpersonation", value.ToString());
    }
}
