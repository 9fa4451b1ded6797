using System.ComponentModel;
using System.Linq;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.SettingProperties
{
    /// <summary>
    /// Offers the sign-in names of the project's active users for the auto-login setting; an empty entry turns auto-login off.
    /// </summary>
    public class AutoLoginUserNamesPropertyGridConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var names = new List<string> { string.Empty };
            if (context?.Instance is ProjectSettingsPropertyGridProvider provider)
            {
                names.AddRange(provider.Project.UserManager.GetAllUsers().Where(u => u.IsActive && !string.IsNullOrEmpty(u.SamName)).Select(u => u.SamName));
            }
            return new StandardValuesCollection(names);
        }
    }
}
