/*
 * Builds a short readable text summary of a project's bug tracker settings, one labelled line each
 * for the tracker type, root URL and user name, with the labels taken from the resources.
 */
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider
{
   public static class ProjectPropertyGridProviderExtensions
   {
      public static string GetUserFriendlyConfigurationSummary( this ProjectPropertyGridProvider pgp)
      {
         var builder = new DumpBuilder();
         // The tracker type is an enum, so it is turned into display text through its description
         // instead of being shown as the raw value.
         builder.AddLine( Resources.BugTracker_Summary_Type,
            StringHelper.GetEnumDescription( pgp.BugtrackerType, withFallbackToToString: true ) );
         builder.AddLine( Resources.BugTracker_Summary_RootUrl, pgp.BugTrackerRootUrl );
         builder.AddLine( Resources.BugTracker_Summary_UserName, pgp.BugTrackerUserName );
         return builder.ToString();
      }
   }
}
