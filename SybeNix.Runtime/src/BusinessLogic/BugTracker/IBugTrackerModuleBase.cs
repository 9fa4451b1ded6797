/*
 * Bug-tracker integration tied to one project. It reports whether it is enabled and gets the user,
 * web proxy and proxy wrapper through delegates, so each is obtained when called. It also builds
 * its settings grid provider, answers discrete value queries, and adds or updates tracker items.
 */
using System;
using System.Collections.Generic;
using System.Net;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker
{
    public interface IBugTrackerModuleBase
    {
        Projects.Project Project { get; }
        Func<User> GetUser { get; }
        bool IsEnabled { get; }
        Func<IWebProxy> Proxy { get; }
        Action<System.Action> DoProxyProtect { get; }
        BugTrackerPropertyGridProviderBase GetPropertyGridProvider(IDynamicSettingsProvider settings);
        object GetDiscreteValue(DiscreteBugTrackerItem key, object scopeElement);
        /// <summary>
        /// Its three outputs are the same values that DoAddBugTrackerItem takes after the aware
        /// object.
        /// </summary>
        void ExtractInformation(IBugTrackerAware bugTrackerAware, out string summary, out string description, out AttachmentCollection attachments);
        void DoAddBugTrackerItem(IBugTrackerAware bugTrackerAware, string summary, string description, AttachmentCollection attachments, Dictionary<string, string> advancedSettings, LinkToDBObjectGenerator linkGenerator);
        void DoUpdateBugTrackerItem(BugTrackerItem bugTrackerItem, string description, AttachmentCollection attachments, Dictionary<string, string> advancedSettings);
    }
}
