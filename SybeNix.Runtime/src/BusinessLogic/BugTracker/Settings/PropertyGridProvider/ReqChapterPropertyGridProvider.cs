/*
 * Adds no members of its own; the constructor passes the module and the dynamic settings straight
 * to the shared bug tracker base class.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider
{
   public class ReqChapterPropertyGridProvider : BugTrackerPropertyGridProviderBase
   {
      public ReqChapterPropertyGridProvider( IBugTrackerModuleBase module, Projects.Settings.IDynamicSettingsProvider settings )
         : base( module, settings )
      { }
   }
}
