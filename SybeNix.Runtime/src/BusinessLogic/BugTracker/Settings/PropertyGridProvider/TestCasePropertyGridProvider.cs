/*
 * A test case variant of the bug tracker property grid provider; every behaviour comes from the
 * base class, which receives the module and settings unchanged.
 */
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider
{
   public class TestCasePropertyGridProvider : BugTrackerPropertyGridProviderBase
   {
      public TestCasePropertyGridProvider( IBugTrackerModuleBase module, Projects.Settings.IDynamicSettingsProvider settings )
         : base( module, settings )
      { }
   }
}
