/*
 * Holds the field configurations of a bug entering form and converts them to and from an XML
 * string with a configuration root and one item element per entry. Besides the items, it carries
 * the module, API object, project provider, supported advanced setting names and the provider it
 * was resolved for, and Clone passes all of these unchanged to the copy. Setting the child-mode
 * flag pushes it into the items already present, and loading passes it into every new item. Both
 * loading and saving sort the list, so the saved order is the sorted order and not the insertion
 * order.
 */
using System.Collections.Generic;

using BugTrackerApi.Common;

namespace SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings
{
    public class ConfigureBugEnteringFieldInfoCollection : List<ConfigureBugEnteringFieldInfo>
    {
        #region Fields
        private BugTrackerApi.Common.BugTrackerApi _bugTrackerApi;
        private IBugTrackerModuleBase _module;
        private PropertyGridProvider.ProjectPropertyGridProvider _projectPropertyGridProvider;
        private string[] _supportedAdvancedSettingNames;
        private bool _isChildMode;
        #endregion

        #region Constructor
        /// <summary>
        /// The isChildMode argument goes through the IsChildMode setter, but the list is still
        /// empty at this point, so nothing is propagated; items loaded later get the flag through
        /// their own constructor.
        /// </summary>
        public ConfigureBugEnteringFieldInfoCollection(PropertyGridProvider.BugTrackerPropertyGridProviderBase currentProvider, PropertyGridProvider.ProjectPropertyGridProvider projectPropertyGridProvider, BugTrackerApi.Common.BugTrackerApi bugTrackerApi, IBugTrackerModuleBase module, string[] supportedAdvancedSettingNames, bool isChildMode)
            : base()
        {
            CurrentProvider = currentProvider;
            _projectPropertyGridProvider = projectPropertyGridProvider;
            _bugTrackerApi = bugTrackerApi;
            _module = module;
            _supportedAdvancedSettingNames = supportedAdvancedSettingNames;
            IsChildMode = isChildMode;
        }
        #endregion
        #region Properties
        public IBugTrackerModuleBase Module
        {
            get { return _module; }
        }
        public string[] SupportedAdvancedSettingNames
        {
            get { return _supportedAdvancedSettingNames; }
        }
        public BugTrackerApi.Common.BugTrackerApi BugTrackerApi
        {
            get { return _bugTrackerApi; }
        }
        public PropertyGridProvider.ProjectPropertyGridProvider ProjectPropertyGridProvider
        {
            get { return _projectPropertyGridProvider; }
        }
        public bool IsChildMode
        {
            get { return _isChildMode; }
            // Rewrites the flag on every item already in the list; items added afterwards with Add
            // keep whatever flag they already have.
            set
            {
                _isChildMode = value;
                foreach (ConfigureBugEnteringFieldInfo bef in this)
                {
                    bef.IsChildMode = value;
                }
            }
        }
        public PropertyGridProvider.BugTrackerPropertyGridProviderBase CurrentProvider { get; internal set; }
        #endregion
        #region Methods
        public override string ToString()
        {
            return SybeNix.Runtime.Properties.Resources.ConfigureBugEnteringFieldInfoCollection_ToString_Configure_bug_entering_form;
        }
        /// <summary>
        /// A null or empty string, or a document whose root is not a configuration element, leaves
        /// the collection empty. Malformed XML makes LoadXml throw after the list has already been
        /// cleared.
        /// </summary>
        public void LoadFromXml(string rawXml)
        {
            Clear();
            if (!string.IsNullOrEmpty(rawXml))
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.LoadXml(rawXml);
                System.Xml.XmlNode configurationNode = xmlDoc.SelectSingleNode("/configuration");
                if (configurationNode != null)
                {
                    loadFromXml(configurationNode);
                }
            }
        }
        public string SaveToXml()
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            System.Xml.XmlElement rootElement = xmlDoc.CreateElement("configuration");
            xmlDoc.AppendChild(rootElement);
            saveToXml(rootElement);
            return xmlDoc.OuterXml;
        }
        private void loadFromXml(System.Xml.XmlNode configurationNode)
        {
            Clear();
            // Only direct item children of the configuration node are read, and each one becomes a
            // new entry built with the current child-mode flag.
            System.Xml.XmlNodeList itemNodes = configurationNode.SelectNodes("item");
            if (itemNodes != null)
            {
                foreach (System.Xml.XmlNode itemNode in itemNodes)
                {
                    ConfigureBugEnteringFieldInfo bef = new ConfigureBugEnteringFieldInfo(this.IsChildMode);
                    bef.LoadFromXml(itemNode);
                    this.Add(bef);
                }
            }
            // Sort uses the element type's default comparison, so the order after loading matches
            // the order saveToXml writes.
            Sort();
        }
        private void saveToXml(System.Xml.XmlNode configurationNode)
        {
            // Sorting here also reorders this live collection as a side effect of saving.
            Sort();
            foreach (ConfigureBugEnteringFieldInfo bef in this)
            {
                if (configurationNode.OwnerDocument != null)
                {
                    System.Xml.XmlElement itemElement = configurationNode.OwnerDocument.CreateElement("item");
                    configurationNode.AppendChild(itemElement);
                    bef.SaveToXml(itemElement);
                }
            }
        }
        /// <summary>
        /// The copy gets the same context objects and flag, and CopyFrom then fills it with this
        /// collection's items.
        /// </summary>
        public ConfigureBugEnteringFieldInfoCollection Clone()
        {
            ConfigureBugEnteringFieldInfoCollection ret = new ConfigureBugEnteringFieldInfoCollection(this.CurrentProvider, this.ProjectPropertyGridProvider, this.BugTrackerApi, this.Module, this.SupportedAdvancedSettingNames, this.IsChildMode);
            ret.CopyFrom(this);
            return ret;
        }
        /// <summary>
        /// Clears this list first, then adds each item of source in order; the child-mode flags on
        /// those items are not changed.
        /// </summary>
        public void CopyFrom(ConfigureBugEnteringFieldInfoCollection source)
        {
            Clear();
            source.ForEach(Add);
        }
        /// <summary>
        /// Linear scan that stops at the first item whose FieldType equals fd; an empty collection
        /// returns false.
        /// </summary>
        public bool ContainsFieldType(Code.BusinessObjectProperties.BugTracker.FieldType fd)
        {
            foreach (ConfigureBugEnteringFieldInfo bef in this)
            {
                if (bef.FieldType == fd)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
