/*
 * Display types for bug tracker data. One is a plain pair of a bug entering field description and
 * its entered value. The other is a repeater item for a bug tracker item. It exposes the issue ID,
 * the creation date and creator, a ticket URL from the current bug tracker module, and a
 * client-side update call.
 */
using System;
using SybeNix.WebMain.Code.RepeaterItems.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.WebMain.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.WebMain.Code.RepeaterItems.BugTracker
{
    public class BugEnteringFieldInfoRepeaterItem
    {
        public global::SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.ConfigureBugEnteringFieldInfo Item { get; set; }

        public string Value { get; set; }
    }


    public class MultiBugTrackerRepeaterItem : RepeaterItemBase<MultiBugTrackerRepeaterItem, SybeNix.Runtime.Code.BusinessLogic.BugTracker.BugTrackerItem>
    {
        public string IssueID
        {
            get
            {
                return Item.AlternativeIssueIDIntelligent;
            }
        }

        public DateTime DateCreated
        {
            get { return Item.DateCreated; }
        }

        public string DateCreatedFormated
        {
            // The "g" format uses the current culture's short date and short time.
            get { return string.Format( "{0:g}", DateCreated ); }
        }

        public string UserSamNameCreated
        {
            get
            {
                // Returns null when no creating user is set.
                if( Item.UserCreated != null )
                {
                    return Item.UserCreated.SamName;
                }
                return null;
            }
        }

        public string BugTicketUrl
        {
            get
            {
                // The owner object is cast directly, so an owner that isn't an
                // IDynamicSettingsProvider throws InvalidCastException.
                return WebFormsHost.Current.BugTrackerModule.GetBugTicketUrl
                    (
                    Item.IssueID,
                    Item.AlternativeIssueID,
                    (IDynamicSettingsProvider)Item.OwnerObject
                    );
            }
        }

        public string OnBugTicketUpdateClick
        {
            // ID 42 gives "OnBugTicketUpdateClick(42)".
            get { return string.Format( "OnBugTicketUpdateClick({0})", Item.ID ); }
        }
    }
}
