using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using SybeNix.RuntimeBase.Code.Collections;
using BugTrackerApi.Common;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;

/// <summary>
/// Represents information about a user-configurable property for entering a new bug report.
/// </summary>
[Serializable]
[DebuggerDisplay("{_name} ({_symbolicName}) = {_defaultValue}")]
public class ConfigureBugEnteringFieldInfo : IOrderPosition, ICloneable, IComparable, IComparable<ConfigureBugEnteringFieldInfo>
{
    #region Private Variables

    private string _defaultValue;

    /// <summary>
    /// Defaults set in the constructor (String type, one line high, visible) match the fallbacks
    /// LoadFromXml uses for missing attributes.
    /// </summary>
    private FieldType _fieldType;

    private int _heightInLines;

    private bool _inputRequired;

    /// <summary>
    /// In child mode only symbolicName, defaultValue and list values are read from XML; the master
    /// attributes keep their current values.
    /// </summary>
    private bool _isChildMode;

    private bool _isReadOnly;

    private bool _isVisible;

    private string[] _listValues;

    private string _name;

    private int _orderPosition;

    private string _symbolicName;

    #endregion Private Variables

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigureBugEnteringFieldInfo"/> class.
    /// </summary>
    /// <param name="isChildMode">A flag indicating whether this instance is in child mode.</param>
    public ConfigureBugEnteringFieldInfo(bool isChildMode)
    {
        this._fieldType = FieldType.String;
        this._heightInLines = 1;
        this._isVisible = true;
        this._isChildMode = isChildMode;
    }

    #endregion Constructor

    #region Properties

    /// <summary>
    /// Gets or sets the height in lines.
    /// </summary>
    /// <value>The height in lines.</value>
    public int HeightInLines
    {
        get => this._heightInLines;
        set => this._heightInLines = value;
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is read only.
    /// </summary>
    /// <value><c>true</c> if this instance is read only; otherwise, <c>false</c>.</value>
    public bool IsReadOnly
    {
        get => this._isReadOnly;
        set => this._isReadOnly = value;
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is visible.
    /// </summary>
    /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
    public bool IsVisible
    {
        get => this._isVisible;
        set => this._isVisible = value;
    }

    /// <summary>
    /// Gets or sets a value indicating whether [input required].
    /// </summary>
    /// <value><c>true</c> if [input required]; otherwise, <c>false</c>.</value>
    public bool InputRequired
    {
        get => this._inputRequired;
        set => this._inputRequired = value;
    }

    /// <summary>
    /// Gets the field's empty value.
    /// </summary>
    /// <value>The value for an empty string value or <c>null</c> if not supported.</value>
    public string EmptyValue
    {
        get
        {
            // Every known field type has no empty value; a new FieldType member must be added here
            // or this getter throws.
            switch (this.FieldType)
            {
                case FieldType.BugTitle:
                case FieldType.BugDescription:
                case FieldType.Attachments:
                case FieldType.String:
                case FieldType.DropDownList:
                case FieldType.MultiSelectDropDownList:
                case FieldType.Integer:
                case FieldType.DateTime:
                    return null;
                default:
                    throw new ArgumentOutOfRangeException("FieldType", this.FieldType, "Unexcpected bug tracker field type.");
            }
        }
    }

    /// <summary>
    /// Gets the default value.
    /// </summary>
    /// <value>The default value.</value>
    public string DefaultValue
    {
        get => this._defaultValue;
        set => this._defaultValue = value;
    }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name
    {
        get => this._name;
        set => this._name = value;
    }

    /// <summary>
    /// Gets or sets the symbolic name.
    /// </summary>
    /// <value>The symbolic name.</value>
    public string SymbolicName
    {
        get => this._symbolicName;
        set => this._symbolicName = value;
    }

    /// <summary>
    /// Gets the name of the field type.
    /// </summary>
    /// <value>The name of the field type.</value>
    public string FieldTypeName => StringHelper.GetEnumDescription(this.FieldType, true);

    /// <summary>
    /// Gets or sets the type of the field.
    /// </summary>
    /// <value>The type of the field.</value>
    public FieldType FieldType
    {
        get => this._fieldType;
        set => this._fieldType = value;
    }

    /// <summary>
    /// Gets or sets the list values.
    /// </summary>
    /// <value>The list values.</value>
    public string[] ListValues
    {
        get => this._listValues;
        set => this._listValues = value;
    }

    /// <summary>
    /// Gets the clean list values.
    /// </summary>
    /// <value>The clean list values.</value>
    public MyTuple<string, string>[] ListValuesClean
    {
        get
        {
            // Throws when ListValues is null, which LoadFromXml produces for an absent or
            // all-empty list, so callers must check ListValues first.
            return this._listValues.Select(BugTrackerHelper.SplitValue)
                .Select(sp => new MyTuple<string, string>(sp.Key, sp.Value)).ToArray();
        }
    }
    /// <summary>
    /// Gets or sets a value indicating whether this instance is in child mode.
    /// </summary>
    /// <value><c>true</c> if this instance is in child mode; otherwise, <c>false</c>.</value>
    public bool IsChildMode
    {
        get => this._isChildMode;
        set => this._isChildMode = value;
    }
    #endregion Properties

    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    /// <returns>A new object that is a copy of this instance.</returns>
    public object Clone()
    {
        // The child-mode flag is passed to the constructor because CopyFrom does not copy it.
        ConfigureBugEnteringFieldInfo clone = new ConfigureBugEnteringFieldInfo(this._isChildMode);
        clone.CopyFrom(this);
        return clone;
    }

    /// <summary>
    /// Compares the current instance with another object of the same type and returns an integer that indicates
    /// whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.
    /// </summary>
    /// <param name="obj">An object to compare with this instance.</param>
    /// <returns>A value that indicates the relative order of the objects being compared.
    /// The return value has these meanings: Value Meaning Less than zero This instance precedes <paramref name="obj"/> in the sort order. Zero This instance occurs in the same position in the sort order as <paramref name="obj"/>. Greater than zero This instance follows <paramref name="obj"/> in the sort order.</returns>
    public int CompareTo(object obj)
    {
        return this.CompareTo((ConfigureBugEnteringFieldInfo)obj);
    }

    /// <summary>
    /// Compares the current object with another object of the same type.
    /// </summary>
    /// <param name="other">An object to compare with this object.</param>
    /// <returns>
    /// A value that indicates the relative order of the objects being compared.
    /// The return value has the following meanings: Value Meaning Less than zero This object is less than the <paramref name="other"/> parameter.Zero This object is equal to <paramref name="other"/>. Greater than zero This object is greater than <paramref name="other"/>.
    /// </returns>
    public int CompareTo(ConfigureBugEnteringFieldInfo other)
    {
        // Ordering uses only the order position, so Sort on the collection arranges fields by row
        // number; equal positions compare as equal.
        return this._orderPosition.CompareTo(other._orderPosition);
    }

    #region IOrderPosition Members

    /// <summary>
    /// Stores the order position of some object in the database.
    /// </summary>
    /// <param name="storeInformation">The store information.</param>
    void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
    {
        // do nothing
    }

    /// <summary>
    /// Gets or sets the order position of the element.
    /// </summary>
    /// <par>For our application, this is the row number.</par>
    /// <value>The order position.</value>
    int IOrderPosition.OrderPosition
    {
        get => this._orderPosition;
        set => this._orderPosition = value;
    }

    #endregion IOrderPosition Members

    #region Xml

    /// <summary>
    /// Loads from XML.
    /// </summary>
    /// <param name="itemNode">The item node.</param>
    public void LoadFromXml(XmlNode itemNode)
    {
        #region Attributes: Master

        // fieldType is read only in master mode, but SaveToXml writes it in both modes, so a child
        // node keeps a fieldType attribute it never reads back.
        if (!this._isChildMode && itemNode.Attributes != null)
        {
            XmlHelper.ReadAttribute(out this._heightInLines, itemNode.Attributes["heightInLines"], 1);
            XmlHelper.ReadAttribute(out this._isReadOnly, itemNode.Attributes["isReadOnly"], false);
            XmlHelper.ReadAttribute(out this._isVisible, itemNode.Attributes["isVisible"], true);
            XmlHelper.ReadAttribute(out this._inputRequired, itemNode.Attributes["inputRequired"], false);
            XmlHelper.ReadAttribute(out this._name, itemNode.Attributes["name"], string.Empty);
            // orderPosition is read without an explicit fallback, unlike the other attributes.
            XmlHelper.ReadAttribute(out this._orderPosition, itemNode.Attributes["orderPosition"]);
            // fieldType is stored as the enum's integer value, e.g. "0" rather than a name, so
            // renumbering FieldType changes the meaning of saved configurations.
            XmlHelper.ReadAttribute(out this._fieldType, itemNode.Attributes["fieldType"], FieldType.String);
        }

        #endregion Attributes: Master

        #region Attributes: Common

        if (itemNode.Attributes != null)
        {
            XmlHelper.ReadAttribute(
                out this._symbolicName,
                itemNode.Attributes["symbolicName"],
                string.Empty);
            XmlHelper.ReadAttribute(
                out this._defaultValue,
                itemNode.Attributes["defaultValue"],
                string.Empty);
        }

        #endregion Attributes: Common

        #region ListValues

        // The list is reset first, so an item node without list values clears any values left from
        // an earlier load.
        this._listValues = null;
        var listValuesNodes = itemNode.SelectNodes("listValues/item");
        if (listValuesNodes != null)
        {
            var list = new List<string>();
            foreach (XmlNode listValueNode in listValuesNodes)
            {
                // Empty entries are dropped, and an empty result becomes null rather than an empty
                // array, matching SaveToXml, which writes no listValues element for null or empty.
                if (!string.IsNullOrEmpty(listValueNode.InnerText))
                {
                    list.Add(listValueNode.InnerText);
                }
            }

            this._listValues = list.Count > 0 ? list.ToArray() : null;
        }
        #endregion ListValues
    }

    /// <summary>
    /// Saves to XML.
    /// </summary>
    /// <param name="itemNode">The item node.</param>
    public void SaveToXml(XmlNode itemNode)
    {
        // Without an owner document nothing at all is written.
        if (itemNode.OwnerDocument != null)
        {
            #region Attributes: Master

            // Child mode writes only the common attributes; master layout settings such as height,
            // visibility and order are left out.
            if (!this._isChildMode)
            {
                XmlAttribute attrHeightInLines = itemNode.OwnerDocument.CreateAttribute("heightInLines");
                // Invariant culture keeps numbers and booleans readable on machines with another
                // culture, e.g. "True" and "12".
                attrHeightInLines.InnerText = this._heightInLines.ToString(System.Globalization.CultureInfo.InvariantCulture);
                itemNode.Attributes?.Append(attrHeightInLines);

                XmlAttribute attrIsReadOnly = itemNode.OwnerDocument.CreateAttribute("isReadOnly");
                attrIsReadOnly.InnerText = this._isReadOnly.ToString(System.Globalization.CultureInfo.InvariantCulture);
                itemNode.Attributes?.Append(attrIsReadOnly);

                XmlAttribute attrIsVisible = itemNode.OwnerDocument.CreateAttribute("isVisible");
                attrIsVisible.InnerText = this._isVisible.ToString(System.Globalization.CultureInfo.InvariantCulture);
                itemNode.Attributes?.Append(attrIsVisible);

                XmlAttribute attrInputRequired = itemNode.OwnerDocument.CreateAttribute("inputRequired");
                attrInputRequired.InnerText = this._inputRequired.ToString(System.Globalization.CultureInfo.InvariantCulture);
                itemNode.Attributes?.Append(attrInputRequired);

                XmlAttribute attrName = itemNode.OwnerDocument.CreateAttribute("name");
                attrName.InnerText = this._name;
                itemNode.Attributes?.Append(attrName);

                XmlAttribute attrOrderPosition = itemNode.OwnerDocument.CreateAttribute("orderPosition");
                attrOrderPosition.InnerText = this._orderPosition.ToString(System.Globalization.CultureInfo.InvariantCulture);
                itemNode.Attributes?.Append(attrOrderPosition);
            }

            #endregion Attributes: Master

            #region Attributes: Common and specific to child

            XmlAttribute attrSymbolicName = itemNode.OwnerDocument.CreateAttribute("symbolicName");
            attrSymbolicName.InnerText = this._symbolicName;
            itemNode.Attributes?.Append(attrSymbolicName);

            XmlAttribute attrDefaultValue = itemNode.OwnerDocument.CreateAttribute("defaultValue");
            attrDefaultValue.InnerText = this._defaultValue;
            itemNode.Attributes?.Append(attrDefaultValue);

            XmlAttribute attrFieldType = itemNode.OwnerDocument.CreateAttribute("fieldType");
            attrFieldType.InnerText = ((int)this._fieldType).ToString(System.Globalization.CultureInfo.InvariantCulture);
            itemNode.Attributes?.Append(attrFieldType);
            #endregion Attributes: Common and specific to child

            #region ListValues

            if (this._listValues != null && this._listValues.Length > 0)
            {
                XmlElement listValuesNode = itemNode.OwnerDocument.CreateElement("listValues");
                itemNode.AppendChild(listValuesNode);
                foreach (string listValue in this._listValues)
                {
                    if (itemNode.OwnerDocument != null)
                    {
                        XmlElement itemNode2 = itemNode.OwnerDocument.CreateElement("item");
                        listValuesNode.AppendChild(itemNode2);
                        itemNode2.InnerText = listValue;
                    }
                }
            }
            #endregion ListValues
        }
    }

    #endregion Xml
    /// <summary>
    /// Copies from.
    /// </summary>
    /// <param name="source">The source.</param>
    public void CopyFrom(ConfigureBugEnteringFieldInfo source)
    {
        // IsChildMode is not copied; the target keeps its own mode.
        ConfigureBugEnteringFieldInfo other = source;

        this._name = other._name;
        this._orderPosition = other._orderPosition;
        this._heightInLines = other._heightInLines;
        this._isReadOnly = other._isReadOnly;
        this._isVisible = other._isVisible;
        this._inputRequired = other._inputRequired;
        this._defaultValue = other._defaultValue;
        this._fieldType = other._fieldType;
        // The array is copied, so editing the clone's list does not change the source; the strings
        // themselves are shared.
        this._listValues = other._listValues == null ? null : new List<string>(other._listValues).ToArray();
        this._symbolicName = other._symbolicName;
    }
}
