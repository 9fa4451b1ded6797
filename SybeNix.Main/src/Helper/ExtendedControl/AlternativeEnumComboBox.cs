/*
 * Lists the values of an enum type in a combo box, each labelled with its enum description, and
 * exposes the chosen value through SelectedValue. Initialize records the enum type and the
 * optional empty-item text, clears the items and marks the list as unfilled. Fill builds the list
 * lazily on the first read or write of SelectedValue, so the list stays empty until Initialize has
 * supplied a type. Each item is a tuple of display text and enum value; the items are sorted
 * ordinally by text, after an optional leading empty entry whose value is null. Values for which
 * IgnoreInListAttribute.GetAttribute returns an attribute are left out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using ExtendedControlsLibrary;
using ExtendedControlsLibrary.Skinning.CustomComboBoxEdit;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.Helper;
using SybeNix.RuntimeBase.Code.Collections;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

namespace SybeNix.Main.Helper.ExtendedControl;

public class AlternativeEnumComboBox : MyComboBoxEdit
{
    #region Variables

    #region Public

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Enum? SelectedValue
    {
        get
        {
            if (DesignModeHelper.IsDesignMode)
                return null;

            // Filling here means a read works even if nothing else has touched the items yet.
            Fill();
            var item = (MyTuple<string, Enum>?)SelectedItem;
            var returnValue = item?.Item2;

            return returnValue;
        }
        set
        {
            if (DesignModeHelper.IsDesignMode)
                return;

            Fill();
            // Fill puts the empty entry at index 0 whenever its text is non-empty. Without empty
            // text, a null value falls through to SelectedIndex -1.
            if (value == null && !string.IsNullOrEmpty(_emptyItemText))
            {
                SelectedIndex = 0;
                return;
            }

            foreach (MyTuple<string, Enum> item in Properties.Items)
            {
                // The first item whose value compares equal wins. If no item matches, the
                // selection is cleared with index -1.
                if (value != null && item.Item2 != null && item.Item2.CompareTo(value) == 0)
                {
                    SelectedItem = item;
                    return;
                }
            }
            SelectedIndex = -1;
        }
    }

    #endregion

    #region Private

    private string? _emptyItemText;
    private Type? _enumType;
    private bool _isFilled;

    #endregion

    #endregion

    #region Initialization

    public void Initialize(Type enumType, string? emptyItemText = null)
    {
        if (!enumType.IsEnum)
            throw new ArgumentException(Resources.SR_EnumComboBox_Initialize_TMustBeAnEnum);

        Properties.Items.Clear();
        Properties.TextEditStyle = TextEditStyles.HideTextEditor;

        _enumType = enumType;
        _emptyItemText = emptyItemText;
        // Resetting the flag makes the next SelectedValue access rebuild the list for the new
        // type.
        _isFilled = false;
    }

    #endregion

    #region Methods

    #region Private

    private void Fill()
    {
        if (DesignMode)
            return;

        if (_isFilled)
            return;

        if (_enumType == null)
            return;

        Properties.Items.Clear();
        _isFilled = true;

        List<MyTuple<string, Enum>> items = new List<MyTuple<string, Enum>>();
        // Distinct keeps one entry per underlying value, so an enum with A = 1 and B = 1 yields a
        // single item.
        foreach (Enum value in Enum.GetValues(_enumType).Cast<Enum>().Distinct())
        {
            var ignoreInListAttribute = IgnoreInListAttribute.GetAttribute(value);
            if (ignoreInListAttribute != null)
                continue;

            // The label comes from parsing the value's Int32 text back into the enum.
            // Convert.ToInt32 throws OverflowException for a value outside the Int32 range, such
            // as a large ulong member.
            var item = new MyTuple<string, Enum>(
                StringHelper.GetEnumDescription((Enum)Enum.Parse(_enumType, Convert.ToInt32(value)
                                                                                    .ToString(CultureInfo.InvariantCulture)),
                                                true),
                value);
            items.Add(item);
        }

        // An ordinal comparison puts uppercase before lowercase, so "Zebra" sorts ahead of
        // "apple".
        items.Sort((a, b) => string.Compare(a.Item1, b.Item1, StringComparison.Ordinal));

        if (!string.IsNullOrEmpty(_emptyItemText))
            Properties.Items.Add(new MyTuple<string, Enum>(_emptyItemText, null));

        foreach (MyTuple<string, Enum> item in items)
        {
            Properties.Items.Add(item);
        }
    }

    #endregion

    #endregion
}
