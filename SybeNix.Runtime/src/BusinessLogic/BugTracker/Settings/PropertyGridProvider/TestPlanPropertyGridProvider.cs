/*
 * A test plan variant with no members of its own; the constructor forwards the module and the
 * dynamic settings to the shared base class.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider
{
   public class TestPlanPropertyGridProvider : BugTrackerPropertyGridProviderBase
   {
      public TestPlanPropertyGridProvider( IBugTrackerModuleBase module, Projects.Settings.IDynamicSettingsProvider settings )
         : base( module, settings )
      { }
   }
}
