using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;

/// <summary>
/// User configurable list of fields shown to the user when entering a new bug.
/// </summary>
public class ConfigureBugEnteringFieldInfoCollection : List<ConfigureBugEnteringFieldInfo>
{
    /// <summary>
    /// The flag is pushed down to every contained field when set, but fields added later get it
    /// only through loadFromXml's constructor argument.
    /// </summary>
    private bool _isChildMode;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigureBugEnteringFieldInfoCollection" /> class.
    /// </summary>
    public ConfigureBugEnteringFieldInfoCollection(BugTrackerPropertyGridProviderBase currentProvider, ProjectPropertyGridProvider projectPropertyGridProvider, BugTrackerApi.Common.BugTrackerApi bugTrackerApi, IBugTrackerModuleBase module, string[] supportedAdvancedSettingNames, bool isChildMode)
    {
        this.CurrentProvider = currentProvider;
        this.ProjectPropertyGridProvider = projectPropertyGridProvider;
        this.BugTrackerApi = bugTrackerApi;
        this.Module = module;
        this.SupportedAdvancedSettingNames = supportedAdvancedSettingNames;
        this.IsChildMode = isChildMode;
    }

    public IBugTrackerModuleBase Module { get; }

    public string[] SupportedAdvancedSettingNames { get; }

    public BugTrackerApi.Common.BugTrackerApi BugTrackerApi { get; }

    public ProjectPropertyGridProvider ProjectPropertyGridProvider { get; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is in child mode.
    /// </summary>
    /// <value><c>true</c> if this instance is in child mode; otherwise, <c>false</c>.</value>
    public bool IsChildMode
    {
        get => this._isChildMode;
        set
        {
            // Setting the flag from the constructor runs this loop over an empty list, so only the
            // field is set there.
            this._isChildMode = value;
            foreach (ConfigureBugEnteringFieldInfo fi in this)
            {
                fi.IsChildMode = value;
            }
        }
    }

    /// <summary>
    /// Gets the property grid provider which currently governs this instance.
    /// </summary>
    public BugTrackerPropertyGridProviderBase CurrentProvider { get; internal set; }

    /// <summary>
    /// Returns a <see cref="System.String" /> that represents this instance.
    /// </summary>
    /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
    public override string ToString()
    {
        return Resources.ConfigureBugEnteringFieldInfoCollection_ToString_Configure_bug_entering_form;
    }

    /// <summary>
    /// Loads from XML.
    /// </summary>
    /// <param name="rawXml">The raw XML.</param>
    public void LoadFromXml(string rawXml)
    {
        // An empty or null string leaves an empty collection; malformed XML throws from LoadXml
        // after the list has already been cleared.
        this.Clear();
        if (!string.IsNullOrEmpty(rawXml))
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(rawXml);
            // Only a root element named configuration is accepted; any other root yields an empty
            // collection without an error.
            XmlNode n1 = doc.SelectSingleNode("/configuration");
            if (n1 != null)
            {
                loadFromXml(n1);
            }
        }
    }

    /// <summary>
    /// Saves to XML.
    /// </summary>
    public string SaveToXml()
    {
        XmlDocument doc = new XmlDocument();
        XmlElement n1 = doc.CreateElement("configuration");
        doc.AppendChild(n1);
        saveToXml(n1);
        return doc.OuterXml;
    }

    /// <summary>
    /// Loads from XML.
    /// </summary>
    /// <param name="configurationNode">The configuration node.</param>
    private void loadFromXml(XmlNode configurationNode)
    {
        this.Clear();
        var items = configurationNode.SelectNodes("item");
        if (items != null)
        {
            foreach (XmlNode itemNode in items)
            {
                ConfigureBugEnteringFieldInfo bf = new ConfigureBugEnteringFieldInfo(this.IsChildMode);
                bf.LoadFromXml(itemNode);
                this.Add(bf);
            }
        }

        // Items are sorted by their order position after loading, not by document order.
        this.Sort();
    }

    /// <summary>
    /// Saves to XML.
    /// </summary>
    /// <param name="configurationNode">The configuration node.</param>
    private void saveToXml(XmlNode configurationNode)
    {
        // Sorting reorders the collection itself, so saving has the side effect of arranging it by
        // order position.
        this.Sort();
        foreach (ConfigureBugEnteringFieldInfo bf in this)
        {
            if (configurationNode.OwnerDocument != null)
            {
                XmlElement itemNode = configurationNode.OwnerDocument.CreateElement("item");
                configurationNode.AppendChild(itemNode);
                bf.SaveToXml(itemNode);
            }
        }
    }

    /// <summary>
    /// Copies from.
    /// </summary>
    /// <param name="source">The source.</param>
    public void CopyFrom(ConfigureBugEnteringFieldInfoCollection source)
    {
        Clear();
        // Items are shared, not cloned, so changes to a field show up in both collections; the
        // source's child mode is not applied to them.
        source.ForEach(Add);
    }

    public bool ContainsFieldType(FieldType fd)
    {
        return this.Any(fi => fi.FieldType == fd);
    }
}
