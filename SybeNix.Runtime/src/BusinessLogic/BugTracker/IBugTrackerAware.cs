/*
 * Contract for objects the bug-tracker code works with: an identity, type, owning project and
 * display path; its description and attribute counterparts; a summary and description pair; and
 * property-grid providers built for a given module. Its implementers also take part in chaining
 * and dynamic settings through the inherited interfaces.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.Sys;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker
{
    public interface IBugTrackerAware : IDynamicSettingsProvider, Chaining.IChainElement
    {
        int ID { get; }
        string Type { get; }
        Project Project { get; }
        string VisualPath { get; }
        IDescriptionAware AssociatedDescriptionAware { get; }
        IAttributeAware AssociatedAttributeAware { get; }
        /// <summary>
        /// Both out parameters must be assigned on every return path of an implementation, as C#
        /// requires.
        /// </summary>
        void GetInformation(out string summary, out string description);
        BugTrackerPropertyGridProviderBase CreatePropertyGridProvider(BugTrackerModuleBase bugTrackerModuleBase);
        BugTrackerPropertyGridProviderBase CreateChildPropertyGridProvider(BugTrackerModuleBase bugTrackerModuleBase);
        void Store();
    }
}
