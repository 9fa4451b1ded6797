using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Xml;
using BugTrackerApi.Common;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.Collections;
using Ralvenor.VoyagerLibrary.Tools;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessObjectProperties.BugTracker;

namespace SybeNix.Runtime.Code.BusinessObjects.BugTracker.Settings {
    /// <class>
    /// Stores information about custom bug entering fields
    /// </class>
    [Serializable]
    [DebuggerDisplay("{_name} ({_symbolicName}) = {_defaultValue}")]
    public class ConfigureBugEnteringFieldInfo : IOrderPosition, ICloneable, IComparable,
                                                 IComparable<ConfigureBugEnteringFieldInfo> {
        /// <summary>
        /// These three initial values match the fallbacks LoadFromXml uses when an attribute is
        /// missing, so a new instance and one loaded from a bare node start out alike.
        /// </summary>
        private FieldType _fieldType = FieldType.String;
        private int _heightInLines = 1;
        private bool _isVisible = true;
        private string _defaultValue;
        private bool _inputRequired;
        private bool _isChildMode;
        private bool _isReadOnly;
        private string[] _listValues;
        private string _name;
        private int _orderPosition;
        private string _symbolicName;

        /// <summary>
        /// Initializes a new instance of the bug entering fields.
        /// </summary>
        public ConfigureBugEnteringFieldInfo(bool isChildMode) {
            _isChildMode = isChildMode;
        }

        /// <summary>
        /// Gets or sets the height in lines.
        /// </summary>
        public int HeightInLines {
            get { return _heightInLines; }
            set { _heightInLines = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is read only.
        /// </summary>
        public bool IsReadOnly {
            get { return _isReadOnly; }
            set { _isReadOnly = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        public bool IsVisible {
            get { return _isVisible; }
            set { _isVisible = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [input required].
        /// </summary>
        public bool InputRequired {
            get { return _inputRequired; }
            set { _inputRequired = value; }
        }

        /// <summary>
        /// Gets the empty value.
        /// </summary>
        /// <value>The empty value.</value>
        public string EmptyValue {
            // Every listed field type yields null; a value outside the listed cases throws
            // ArgumentOutOfRangeException.
            get {
                switch (FieldType) {
                    case FieldType.BugTitle:
                        return null;
                    case FieldType.BugDescription:
                        return null;
                    case FieldType.Attachments:
                        return null;
                    case FieldType.String:
                        return null;
                    case FieldType.DropDownList:
                        return null;
                    case FieldType.MultiSelectDropDownList:
                        return null;
                    case FieldType.Integer:
                        return null;
                    case FieldType.DateTime:
                        return null;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        public string DefaultValue {
            get { return _defaultValue; }
            set { _defaultValue = value; }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets or sets the symbolic name.
        /// </summary>
        public string SymbolicName {
            get { return _symbolicName; }
            set { _symbolicName = value; }
        }

        /// <summary>
        /// Gets the field type name.
        /// </summary>
        /// <value>The field type.</value>
        public string FieldTypeName {
            get { return FieldType.GetEnumDescription(); }
        }

        /// <summary>
        /// Gets or sets the field type.
        /// </summary>
        /// <value>The field type.</value>
        public FieldType FieldType {
            get { return _fieldType; }
            set { _fieldType = value; }
        }

        /// <summary>
        /// Gets or sets the list values.
        /// </summary>
        public string[] ListValues {
            get { return _listValues; }
            set { _listValues = value; }
        }

        /// <summary>
        /// Gets the list values clean.
        /// </summary>
        /// <value>The list values clean.</value>
        public MyTuple<string, string>[] ListValuesClean {
            // ListValues must not be null here, since LINQ Select throws ArgumentNullException on
            // a null source; each entry becomes one key and value pair.
            get {
                var pairs = _listValues.Select(BugTrackerHelper.SplitValue);
                return pairs.Select(sp => new MyTuple<string, string>(sp.Key, sp.Value)).ToArray();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is child mode value.
        /// </summary>
        /// <value><c>true</c> if this instance is child mode value; otherwise, <c>false</c>.</value>
        public bool IsChildMode {
            get { return _isChildMode; }
            set { _isChildMode = value; }
        }

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone() {
            var info = new ConfigureBugEnteringFieldInfo(_isChildMode);
            info.CopyFrom(this);
            return info;
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Compares the current instance with another object of the same type and returns an integer that indicates
        /// whether the current instance precedes, follows, or occurs in the same position in the sort order
        /// as the other object.
        /// </summary>
        /// <param name="obj">An object to compare with this instance.</param>
        /// <returns>
        /// A value that indicates the relative order of the objects being compared. The return value has these meanings:
        /// Value Meaning Less than zero This instance precedes <paramref name="obj" /> in the sort order.
        /// Zero This instance occurs in the same position in the sort order as <paramref name="obj" />.
        /// Greater than zero This instance follows <paramref name="obj" /> in the sort order.
        /// </returns>
        public int CompareTo(object obj) {
            // An object of another type throws InvalidCastException; a null argument passes the
            // cast and then fails on the field access.
            return CompareTo((ConfigureBugEnteringFieldInfo) obj);
        }

        #endregion

        #region IComparable<ConfigureBugEnteringFieldInfo> Members

        /// <summary>
        /// Compares the current object with another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// A 32-bit signed integer that indicates the relative order of the objects being compared. The return value has
        /// these meanings: Value Meaning Less than zero This object is less than the <paramref name="other" /> parameter.
        /// Zero This object is equal to <paramref name="other" />. Greater than zero This object is greater than <paramref name="other" />.
        /// </returns>
        public int CompareTo(ConfigureBugEnteringFieldInfo other) {
            // Sorting uses only the order position, so two fields with the same position compare
            // as equal whatever their names.
            return _orderPosition.CompareTo(other._orderPosition);
        }

        #endregion

        #region IOrderPosition Members

        void IOrderPosition.StoreOrderPosition(object threadPoolManager, object postExecuteCallback,
                                               AsynchronousMode asynchronousMode, object userValue) {
        }

        int IOrderPosition.OrderPosition {
            get { return _orderPosition; }
            set { _orderPosition = value; }
        }

        #endregion

        /// <summary>
        /// Loads from XML.
        /// </summary>
        /// <param name="itemNode">The item node.</param>
        public void LoadFromXml(XmlNode itemNode) {
            // In child mode only symbolicName, defaultValue and the list are read; the other
            // settings, fieldType included, keep their current values.
            if (!_isChildMode) {
                if (itemNode.Attributes != null) {
                    XmlHelper.ReadAttribute(out _heightInLines, itemNode.Attributes["heightInLines"], 1);
                    XmlHelper.ReadAttribute(out _isReadOnly, itemNode.Attributes["isReadOnly"], false);
                    XmlHelper.ReadAttribute(out _isVisible, itemNode.Attributes["isVisible"], true);
                    XmlHelper.ReadAttribute(out _inputRequired, itemNode.Attributes["inputRequired"], false);
                    XmlHelper.ReadAttribute(out _name, itemNode.Attributes["name"], string.Empty);
                    XmlHelper.ReadAttribute(out _orderPosition, itemNode.Attributes["orderPosition"]);
                    XmlHelper.ReadAttribute(out _fieldType, itemNode.Attributes["fieldType"], FieldType.String);
                }
            }
            if (itemNode.Attributes != null) {
                XmlHelper.ReadAttribute(out _symbolicName, itemNode.Attributes["symbolicName"], string.Empty);
                XmlHelper.ReadAttribute(out _defaultValue, itemNode.Attributes["defaultValue"], string.Empty);
            }

            // Cleared first so a node without list items never keeps values from an earlier load.
            _listValues = null;
            XmlNodeList itemNodeList = itemNode.SelectNodes("listValues/item");
            if (itemNodeList != null) {
                var sl = new List<string>();
                foreach (XmlNode itemListNode in itemNodeList) {
                    // Empty items are dropped, but whitespace-only items are kept as they stand.
                    if (!string.IsNullOrEmpty(itemListNode.InnerText)) {
                        sl.Add(itemListNode.InnerText);
                    }
                }
                // No usable items gives null, never an empty array, so an empty list saved and
                // reloaded comes back as null.
                _listValues = (sl.Count > 0 ? sl.ToArray() : null);
            }
        }

        /// <summary>
        /// Saves to XML.
        /// </summary>
        /// <param name="itemNode">The item node.</param>
        public void SaveToXml(XmlNode itemNode) {
            // Without an owner document nothing is written at all, not even the list values.
            if (itemNode.OwnerDocument != null) {
                XmlAttribute attr;
                if (!_isChildMode) {
                    attr = itemNode.OwnerDocument.CreateAttribute("heightInLines");
                    // Invariant culture keeps numbers and booleans readable by LoadFromXml under
                    // any user locale; booleans come out as "True" or "False".
                    attr.InnerText = _heightInLines.ToString(CultureInfo.InvariantCulture);
                    if (itemNode.Attributes != null) {
                        // Appending an attribute whose name is already present replaces the old
                        // one, so repeated saves do not duplicate attributes.
                        itemNode.Attributes.Append(attr);
                    }

                    attr = itemNode.OwnerDocument.CreateAttribute("isReadOnly");
                    attr.InnerText = _isReadOnly.ToString(CultureInfo.InvariantCulture);
                    if (itemNode.Attributes != null) {
                        itemNode.Attributes.Append(attr);
                    }

                    attr = itemNode.OwnerDocument.CreateAttribute("isVisible");
                    attr.InnerText = _isVisible.ToString(CultureInfo.InvariantCulture);
                    if (itemNode.Attributes != null) {
                        itemNode.Attributes.Append(attr);
                    }

                    attr = itemNode.OwnerDocument.CreateAttribute("inputRequired");
                    attr.InnerText = _inputRequired.ToString(CultureInfo.InvariantCulture);
                    if (itemNode.Attributes != null) {
                        itemNode.Attributes.Append(attr);
                    }

                    attr = itemNode.OwnerDocument.CreateAttribute("name");
                    attr.InnerText = _name;
                    if (itemNode.Attributes != null) {
                        itemNode.Attributes.Append(attr);
                    }

                    attr = itemNode.OwnerDocument.CreateAttribute("orderPosition");
                    attr.InnerText = _orderPosition.ToString(CultureInfo.InvariantCulture);
                    if (itemNode.Attributes != null) {
                        itemNode.Attributes.Append(attr);
                    }
                }

                attr = itemNode.OwnerDocument.CreateAttribute("symbolicName");
                attr.InnerText = _symbolicName;
                if (itemNode.Attributes != null) {
                    itemNode.Attributes.Append(attr);
                }

                attr = itemNode.OwnerDocument.CreateAttribute("defaultValue");
                attr.InnerText = _defaultValue;
                if (itemNode.Attributes != null) {
                    itemNode.Attributes.Append(attr);
                }

                attr = itemNode.OwnerDocument.CreateAttribute("fieldType");
                // The enum is stored as its integer value rather than its name, so renaming a
                // FieldType member keeps saved files readable but renumbering does not.
                attr.InnerText = ((int) _fieldType).ToString(CultureInfo.InvariantCulture);
                if (itemNode.Attributes != null) {
                    itemNode.Attributes.Append(attr);
                }

                // An empty array is written like null, with no listValues element.
                if (_listValues != null && _listValues.Length > 0) {
                    // Each call adds a new listValues element, so the node is expected to have
                    // none yet.
                    XmlElement listValuesItem = itemNode.OwnerDocument.CreateElement("listValues");
                    itemNode.AppendChild(listValuesItem);
                    foreach (string t in _listValues) {
                        if (itemNode.OwnerDocument != null) {
                            XmlElement childItem = itemNode.OwnerDocument.CreateElement("item");
                            listValuesItem.AppendChild(childItem);
                            childItem.InnerText = t;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        public void CopyFrom(ConfigureBugEnteringFieldInfo source) {
            // Child mode is not copied; the target keeps its own.
            var info = source;
            _name = info._name;
            _orderPosition = info._orderPosition;
            _heightInLines = info._heightInLines;
            _isReadOnly = info._isReadOnly;
            _isVisible = info._isVisible;
            _inputRequired = info._inputRequired;
            _defaultValue = info._defaultValue;
            _fieldType = info._fieldType;
            // The array is duplicated so later changes to one instance's list do not show in the
            // other; the strings themselves are shared.
            _listValues = (info._listValues == null ? null : new List<string>(info._listValues).ToArray());
            _symbolicName = info._symbolicName;
        }
    }
}
