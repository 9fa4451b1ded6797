using System.CodeDom.Compiler;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace SybeNix.ClientSetup.Properties
{
  [CompilerGenerated()]
  [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.12.0.0")]
  internal sealed partial class Settings : ApplicationSettingsBase
  {
    private static Settings defaultInstance = ((Settings)(System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
    public static Settings Default
    {
      get
      {
        return defaultInstance;
      }
    }
  }
}
