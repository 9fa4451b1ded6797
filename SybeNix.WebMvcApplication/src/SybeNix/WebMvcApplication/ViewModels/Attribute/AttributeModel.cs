/*
 * Turns one attribute style field definition and its stored string value into a flat object for a
 * view. The constructor copies the shared fields (ID, name, value, type), then switches on the
 * field type and fills only the extra properties that type uses. For example, MinValue and
 * MaxValue stay 0 for anything but Integer fields, and field types without a branch keep just ID,
 * Key, Value and Type.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.Collections;

namespace SybeNix.WebMvcApplication.ViewModels.Attribute
{
    public class AttributeModel
    {
        public AttributeModel(AttributeStyleField pa, string value)
        {
            ID = pa.ID;
            Key = pa.Name;
            Value = value;
            Type = pa.FieldType;

            // Each branch casts FieldInfo to the info class for that field type, so the cast
            // throws InvalidCastException if a definition carries info of another class.
            if (Type == AttributeStyleFieldType.Integer)
            {
                // Value keeps the raw string, and ValueInt holds the converted number next to it.
                ValueInt = ConvertHelper.ToInt32(Value);
                var integerInfo = (AttributeStyleFieldTypeInfoNumericIntegerUpDown)pa.FieldInfo;
                MaxValue = integerInfo.MaxValue;
                MinValue = integerInfo.MinValue;
            }
            else if (Type == AttributeStyleFieldType.DropDownList)
            {
                var comboBoxInfo = (AttributeStyleFieldTypeInfoDropDownList)pa.FieldInfo;
                DropDownItems = comboBoxInfo.DropDownItems;
            }
            else if (Type == AttributeStyleFieldType.MultiSelectDropDown)
            {
                var multiSelectDropDown = (AttributeStyleFieldTypeInfoMultiSelectDropDownList)pa.FieldInfo;
                DropDownItems = multiSelectDropDown.DropDownItems;
            }
            else if (Type == AttributeStyleFieldType.DateTime)
            {
                ValueDate = ConvertHelper.ToDateTime(Value);

            }
            else if (Type == AttributeStyleFieldType.CheckBox)
            {
                var info = (AttributeStyleFieldTypeInfoCheckBox)pa.FieldInfo;
                LabelText = info.LabelText;
            }
            else if (Type == AttributeStyleFieldType.HyperLink)
            {
                var info = (AttributeStyleFieldTypeInfoHyperLink)pa.FieldInfo;
                LabelText = info.LabelText;
                Url = info.Url;
            }
            else if (Type == AttributeStyleFieldType.Menu)
            {
                var info = (AttributeStyleFieldTypeInfoMenu)pa.FieldInfo;
                ButtonText = info.ButtonText;
                MenuItemPairs = info.MenuItemPairs;
            }
        }

        /// <summary>
        /// Creates an empty model, for code that instantiates the type and fills it through its
        /// setters.
        /// </summary>
        public AttributeModel()
        {
        }

        public AttributeStyleFieldType Type { get; set; }
        /// <summary>
        /// Gives the enum name as text, such as "Integer" or "DropDownList", computed on each read.
        /// </summary>
        public string TypeString => Type.ToString();
        public string Value { get; set; }
        public string Key { get; set; }
        public int ValueInt { get; set; }
        public DateTime ValueDate { get; set; }

        public int ID { get; set; }
        /// <summary>
        /// The constructor does not set this, so it stays null unless a caller assigns it.
        /// </summary>
        public string ValueString { get; set; }

        public int MinValue { get; set; }
        public int MaxValue { get; set; }

        public string[] DropDownItems { get; set; }

        public string LabelText { get; set; }
        public string Url { get; set; }
        public MyTuple<string, string>[] MenuItemPairs { get; set; }
        public string ButtonText { get; set; }
    }
}
