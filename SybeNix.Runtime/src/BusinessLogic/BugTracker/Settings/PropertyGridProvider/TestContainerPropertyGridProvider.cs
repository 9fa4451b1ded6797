/*
 * Adds no members of its own; the constructor hands the module and the dynamic settings directly
 * to the bug tracker base class.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider
{
   public class TestContainerPropertyGridProvider : BugTrackerPropertyGridProviderBase
   {
      public TestContainerPropertyGridProvider( IBugTrackerModuleBase module, Projects.Settings.IDynamicSettingsProvider settings )
         : base( module, settings )
      { }
   }
}
