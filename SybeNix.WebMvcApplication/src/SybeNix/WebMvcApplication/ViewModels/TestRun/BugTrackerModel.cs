/*
 * Shapes bug tracker data for views. BugTrackerItemModel is built either from a field definition
 * for entering a bug, which fills name, type, default and list choices, or from an existing bug
 * entry, which fills issue number, creator, date and ticket link. Each of these constructors
 * leaves the other group of properties at their defaults. ListValueItem turns list entries or
 * attachments into key and value pairs.
 */
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using SybeNix.WebMvcApplication.Code.AppHost;

namespace SybeNix.WebMvcApplication.ViewModels.TestRun
{
    public class BugTrackerModel
    {
        public BugTrackerModel()
        {
            
        }
        public int ID;
        public List<BugTrackerItemModel> BugEnteringFieldInfos { get; set;}

    }

    public class ListValueItem
    {
        /// <summary>
        /// Expects text of the form "label&lt;key&gt;", so "High&lt;2&gt;" gives Value "High" and
        /// Key "2". Only the first two pieces are read, and text without '&lt;' has no second piece
        /// to index.
        /// </summary>
        public ListValueItem(string s)
        {
            var splitted = s.Split('<');
            Key = splitted[1].TrimEnd('>');
            Value = splitted[0];
        }

        public ListValueItem(Attachment attachment)
        {
            Key = attachment.ID.ToString();
            Value = attachment.UserReadableName;
        }

        public string Value { get; set; }
        public string Key { get; set; }

    }

    public class BugTrackerItemModel
    {
        public BugTrackerItemModel(ConfigureBugEnteringFieldInfo configureBugEnteringFieldInfo)
        {
            SymbolicName = configureBugEnteringFieldInfo.SymbolicName;
            FieldType= configureBugEnteringFieldInfo.FieldType;
            // The projection is lazy, so ListValueItem objects are built on each enumeration
            // rather than here. A null list stays null.
            ListValues = configureBugEnteringFieldInfo.ListValues?.Select(x => new ListValueItem(x));
            DefaultValue = configureBugEnteringFieldInfo.DefaultValue;
            Name = configureBugEnteringFieldInfo.Name;
            InputRequired = configureBugEnteringFieldInfo.InputRequired;
            IsReadOnly = configureBugEnteringFieldInfo.IsReadOnly;
        }

        public BugTrackerItemModel(BugTrackerItem bugItem)
        {
            ID = bugItem.ID;
            IssueID = bugItem.IssueID;
            DateCreated = bugItem.DateCreated.ToShortDateString();
            UserSamNameCreated = bugItem.UserCreated.SamName;
            // The link comes from the web host's bug tracker module, which receives both issue IDs
            // and the owning object.
            BugTicketUrl = Code.AppHost.WebHost.Current.BugTrackerModule.GetBugTicketUrl(bugItem.IssueID, bugItem.AlternativeIssueID, bugItem.OwnerObject);
        }

        public BugTrackerItemModel()
        {
        }

        public bool IsReadOnly { get; set; }
        public bool InputRequired { get; set; }
        public string BugTicketUrl { get; set; }
        public int IssueID { get; set; }
        public int ID { get; set; }
        public string UserSamNameCreated { get; set; }
        public string DateCreated { get; set; }
        public FieldType FieldType { get; set; }
        public string Name { get;  set; }

        public string DefaultValue { get; set; }
        public IEnumerable<ListValueItem> ListValues { get; set; }

        public string SymbolicName { get; set; }
    }
}
