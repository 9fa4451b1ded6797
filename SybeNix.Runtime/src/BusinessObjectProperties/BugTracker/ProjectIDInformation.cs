/*
 * Bundles a project ID with the grid provider and API object that go with it, so they travel
 * together. ToString yields only the ID.
 */
namespace SybeNix.Runtime.Code.BusinessObjectProperties.BugTracker
{
    using System;
    using System.Globalization;
    using BugTrackerApi.Common;
    using SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings.PropertyGridProvider;
    
    public class ProjectIDInformation
    {
        #region PROPERTIES

        public ProjectPropertyGridProvider ProjectPropertyGridProvider { get; set; }

        public BugTrackerApi BugTrackerApi { get; set; }

        public Int32 ProjectID { get; set; }
        
        #endregion

        #region METHODS

        public override String ToString()
        {
            // Invariant culture keeps the ID's text independent of the current culture.
            return ProjectID.ToString(CultureInfo.InvariantCulture);
        }
        
        #endregion
    }
}
