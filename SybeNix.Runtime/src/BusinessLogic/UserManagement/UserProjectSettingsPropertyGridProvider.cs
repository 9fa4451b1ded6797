/*
 * Exposes a user's per-project display settings to a property grid. Each public bool property
 * reads and writes straight through to the wrapped UserProjectSettings, so an edit in the grid
 * changes that object at once, with no copy or commit step. The attributes supply Resources keys
 * for the localized category, name and description, a default value, and a converter that shows
 * true/false as localized text. A list type holds several providers and sorts them on construction
 * when the first element is comparable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Core.Tools;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement {
    /// <summary>
    /// Holds no state of its own beyond the wrapped settings object, so two providers built on the
    /// same settings always show the same values.
    /// </summary>
    public class UserProjectSettingsPropertyGridProvider {
        #region ----- Member Variable -----
        /// <summary>
        /// Target of every property getter and setter; set once by the constructor and never
        /// replaced.
        /// </summary>
        private UserProjectSettings beo;
        #endregion

        /// <summary>
        /// The argument is not checked. A null settings is accepted here and only fails with a
        /// NullReferenceException when a property is first read or written.
        /// </summary>
        public UserProjectSettingsPropertyGridProvider(UserProjectSettings settings) {
            beo = settings;
        }


        /// <summary>
        /// Properties sharing the SR_MainTree_Category key are grouped under one heading in the
        /// grid, whatever order they are declared in.
        /// </summary>
        [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_TreeShowTestTemplateIfAvailable_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_TreeShowTestTemplateIfAvailable_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool TreeShowTestTemplateIfAvailable { get { return beo.TreeShowTestTemplateIfAvailable; } set { beo.TreeShowTestTemplateIfAvailable = value; } }


        /// <summary>
        /// Only property in the SR_MainTab_Category group.
        /// </summary>
        [LocalizableCategory("SR_MainTab_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_MainTabShowGridAsFirstTabIfAvailable_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_MainTabShowGridAsFirstTabIfAvailable_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool MainTabShowGridAsFirstTabIfAvailable { get { return beo.MainTabShowGridAsFirstTabIfAvailable; } set { beo.MainTabShowGridAsFirstTabIfAvailable = value; } }

        /// <summary>
        /// Inverts the stored flag so the grid shows the positive form. Setting true stores
        /// TreeHideEnvironmentIfOnlyOne = false, and a stored true reads back as false. The
        /// DefaultValue of false therefore matches a stored hide flag of true. The resource keys
        /// still use the stored property's name.
        /// </summary>
        [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_TreeHideEnvironmentIfOnlyOne_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_TreeHideEnvironmentIfOnlyOne_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool TreeShowEnvironment { get { return !beo.TreeHideEnvironmentIfOnlyOne; } set { beo.TreeHideEnvironmentIfOnlyOne = !value; } }

        /// <summary>
        /// Plain pass-through. The same get/set pattern repeats for every property below, with only
        /// the category, keys and default changing.
        /// </summary>
        [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_CanDragDropInMainTree_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_CanDragDropInMainTree_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool CanDragDropInMainTree { get { return beo.CanDragDropInMainTree; } set { beo.CanDragDropInMainTree = value; } }

        [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_CanMultiSelectInMainTree_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_CanMultiSelectInMainTree_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool CanMultiSelectInMainTree { get { return beo.CanMultiSelectInMainTree; } set { beo.CanMultiSelectInMainTree = value; } }

        [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_UseIntelligentDoubleClickOnNodes_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_UseIntelligentDoubleClickOnNodes_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool UseIntelligentDoubleClickOnNodes { get { return beo.UseIntelligentDoubleClickOnNodes; } set { beo.UseIntelligentDoubleClickOnNodes = value; } }

        [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_UseSimpleDialogsWhereApplicable_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_UseSimpleDialogsWhereApplicable_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool UseSimpleDialogsWhereApplicable { get { return beo.UseSimpleDialogsWhereApplicable; } set { beo.UseSimpleDialogsWhereApplicable = value; } }

        [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_TreeShowVariants_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_TreeShowVariants_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool TreeShowVariants { get { return beo.TreeShowVariants; } set { beo.TreeShowVariants = value; } }

        [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_TreeShowInactiveItems_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_TreeShowInactiveItems_Description", typeof(Resources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool TreeShowInactiveItems { get { return beo.TreeShowInactiveItems; } set { beo.TreeShowInactiveItems = value; } }

        [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_TreeShowTestRunChildren_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_TreeShowTestRunChildren_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool TreeShowTestRunChildren { get { return beo.TreeShowTestRunChildren; } set { beo.TreeShowTestRunChildren = value; } }

        /// <summary>
        /// First of the properties in the SR_Miscellaneous_Category group; this one and the next
        /// two appear together there.
        /// </summary>
        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ShowInformationTabPages_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ShowInformationTabPages_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool ShowInformationTabPages { get { return beo.ShowInformationTabPages; } set { beo.ShowInformationTabPages = value; } }


        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_CanOpenDialogsForPlannedItems_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_CanOpenDialogsForPlannedItems_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool CanOpenDialogsForPlannedItems { get { return beo.CanOpenDialogsForPlannedItems; } set { beo.CanOpenDialogsForPlannedItems = value; } }

        [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
        [LocalizableDisplayName("SR_ShowColumnFilterOnTestCaseGrids_DisplayName", typeof(Resources))]
        [LocalizableDescription("SR_ShowColumnFilterOnTestCaseGrids_Description", typeof(Resources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool ShowColumnFilterOnTestCaseGrids { get { return beo.ShowColumnFilterOnTestCaseGrids; } set { beo.ShowColumnFilterOnTestCaseGrids = value; } }
    }

    /// <summary>
    /// Ordinary List of providers. Only the enumerable constructor adds extra behaviour.
    /// </summary>
    public class UserProjectSettingsPropertyGridProviderCollection : List<UserProjectSettingsPropertyGridProvider> {
        /// <summary>
        /// Starts empty and does no sorting.
        /// </summary>
        public UserProjectSettingsPropertyGridProviderCollection() : base() {

        }

        /// <summary>
        /// A null collection gives an empty list instead of throwing.
        /// </summary>
        public UserProjectSettingsPropertyGridProviderCollection(IEnumerable<UserProjectSettingsPropertyGridProvider> collection) {
            if (collection != null) {
                // Items are added in enumeration order; the list keeps that order unless the sort
                // below runs.
                AddRange(collection);
                // Zero or one item is already in order, so sorting is skipped.
                if (Count <= 1) {
                    return;
                }
                // Only the first element is tested. The provider class declared above implements
                // neither interface, so its instances keep their added order unless a derived type
                // implements one.
                if (this[0] is IComparable || this[0] is IComparable<UserProjectSettingsPropertyGridProvider>) {
                    // List.Sort uses the default comparer for the element type. It throws
                    // InvalidOperationException if an element it compares cannot be compared.
                    Sort();
                }
            }
        }
    }

}
