/*
 * Exposes a user's UI preferences as typed properties stored in that user's DynamicSettings. Each
 * property reads its key through ConvertHelper with a fixed fallback and writes back an
 * invariant-culture string, so booleans are stored as "True" or "False" on every locale. Most
 * setters do not flush; TreeFilterInformationObjectID calls Flush and ResultStatusFilter calls
 * FlushSynchron right after writing, and FlushSynchron on this class covers the rest.
 * ResultStatusFilter packs a list of IDs and two flags into three keys and re-checks them on every
 * read.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement
{
    /// <summary>
    /// User project settings for layout including property grid provider, tree options, and information flags.
    /// </summary>
    public class UserProjectSettings
    {
        #region private fields

        /// <summary>
        /// Every property reads and writes through this user's DynamicSettings, so the user given
        /// to the constructor must be non-null before any property is used.
        /// </summary>
        private User _user;
        /// <summary>
        /// Created on first access to PropertyGridProvider and kept afterwards.
        /// </summary>
        [AllowNull, MaybeNull]
        private UserProjectSettingsPropertyGridProvider _propertyGridProvider;

        #endregion

        public UserProjectSettings(User user)
        {
            _user = user;
        }

        #region public UserProjectSettingsPropertyGridProvider PropertyGridProvider
        /// <summary>
        /// Returns an object that can be added to a property grid which reflects
        /// these settings.
        /// </summary>
        public UserProjectSettingsPropertyGridProvider PropertyGridProvider
        {
            get
            {
                // The ??= assignment builds one provider bound to this settings object and returns
                // that same instance on later reads.
                return _propertyGridProvider ??= new (this);
            }
        }
        #endregion

        #region public void FlushSynchron()
        public void FlushSynchron()
        {
            // Delegates to the settings store; call it after changing properties whose setters do
            // not flush themselves.
            _user.DynamicSettings.FlushSynchron();
        }
        #endregion

        #region public bool MainTabShowGridAsFirstTabIfAvailable
        public bool MainTabShowGridAsFirstTabIfAvailable
        {
            get
            {
                // False is the fallback handed to ConvertHelper for this key; the setter stores
                // "True" or "False".
                return ConvertHelper.ToBoolean(_user.DynamicSettings["MainTabShowGridAsFirstTabIfAvailable"], false);
            }
            set
            {
                _user.DynamicSettings["MainTabShowGridAsFirstTabIfAvailable"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }
        #endregion

        #region public bool TreeShowTestTemplateIfAvailable
        public bool TreeShowTestTemplateIfAvailable
        {
            get
            {
                // Most tree flags fall back to true, unlike the tab and grid flags, which fall
                // back to false.
                return ConvertHelper.ToBoolean(_user.DynamicSettings["TreeShowTestTemplateIfAvailable"], true);
            }
            set
            {
                _user.DynamicSettings["TreeShowTestTemplateIfAvailable"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }
        #endregion

        #region public bool TreeShowVariants
        public bool TreeShowVariants
        {
            get
            {
                return ConvertHelper.ToBoolean(_user.DynamicSettings["TreeShowVariants"], true);
            }
            set
            {
                _user.DynamicSettings["TreeShowVariants"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }
        #endregion

        #region public bool TreeShowInactiveItems
        public bool TreeShowInactiveItems
        {
            get
            {
                return ConvertHelper.ToBoolean(_user.DynamicSettings["TreeShowInactiveItems"], true);
            }
            set
            {
                _user.DynamicSettings["TreeShowInactiveItems"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }
        #endregion

        #region public bool TreeShowTestRunChildren
        public bool TreeShowTestRunChildren
        {
            get
            {
                // The one tree display flag that falls back to false.
                return ConvertHelper.ToBoolean(_user.DynamicSettings["TreeShowTestRunChildren"], false);
            }
            set
            {
                _user.DynamicSettings["TreeShowTestRunChildren"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }
        #endregion

        #region public bool ShowInformationTabPages
        public bool ShowInformationTabPages
        {
            get
            {
                return ConvertHelper.ToBoolean(_user.DynamicSettings["ShowInformationTabPages"], false);
            }
            set
            {
                _user.DynamicSettings["ShowInformationTabPages"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }
        #endregion

        #region public bool CanOpenDialogsForPlannedItems
        public bool CanOpenDialogsForPlannedItems
        {
            get
            {
                return ConvertHelper.ToBoolean(_user.DynamicSettings["CanOpenDialogsForPlannedItems"], false);
            }
            set
            {
                _user.DynamicSettings["CanOpenDialogsForPlannedItems"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }
        #endregion

        #region public bool ShowColumnFilterOnTestCaseGrids
        public bool ShowColumnFilterOnTestCaseGrids
        {
            get
            {
                return ConvertHelper.ToBoolean(_user.DynamicSettings["ShowColumnFilterOnTestCaseGrids"], false);
            }
            set
            {
                _user.DynamicSettings["ShowColumnFilterOnTestCaseGrids"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }
        #endregion

        #region public bool TreeHideEnvironmentIfOnlyOne
        public bool TreeHideEnvironmentIfOnlyOne
        {
            get
            {
                return ConvertHelper.ToBoolean(_user.DynamicSettings["TreeHideEnvironmentIfOnlyOne"], true);
            }
            set
            {
                _user.DynamicSettings["TreeHideEnvironmentIfOnlyOne"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }
        #endregion

        #region public bool UseIntelligentDoubleClickOnNodes
        public bool UseIntelligentDoubleClickOnNodes
        {
            get
            {
                return ConvertHelper.ToBoolean(_user.DynamicSettings["UseIntelligentDoubleClickOnNodes"], true);
            }
            set
            {
                _user.DynamicSettings["UseIntelligentDoubleClickOnNodes"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }
        #endregion

        #region public bool UseSimpleDialogsWhereApplicable
        public bool UseSimpleDialogsWhereApplicable
        {
            get
            {
                return ConvertHelper.ToBoolean(_user.DynamicSettings["UseSimpleDialogsWhereApplicable"], true);
            }
            set
            {
                _user.DynamicSettings["UseSimpleDialogsWhereApplicable"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }
        #endregion

        #region public string TreeFilterInformationObjectID
        public string TreeFilterInformationObjectID
        {
            get
            {
                // A null from ConvertHelper becomes an empty string, so this getter does not
                // return null.
                return ConvertHelper.ToString(_user.DynamicSettings["TreeFilterInformationObjectID"]) ?? string.Empty;
            }
            set
            {
                // Unlike the boolean setters, this one stores the string unchanged and flushes
                // right away.
                _user.DynamicSettings["TreeFilterInformationObjectID"] = value;
                _user.DynamicSettings.Flush(); // User setting is changed via UI for main tree (not via edit item)
            }
        }
        #endregion

        #region public bool CanDragDropInMainTree
        /// <summary>
        /// If set to true, the tests the user sees in the main treeview can
        /// be dragged and dropped.
        /// </summary>
        public bool CanDragDropInMainTree
        {
            get
            {
                return ConvertHelper.ToBoolean(_user.DynamicSettings["CanDragDropInMainTree"], false);
            }
            set
            {
                _user.DynamicSettings["CanDragDropInMainTree"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }
        #endregion

        #region public bool CanMultiSelectInMainTree
        public bool CanMultiSelectInMainTree
        {
            get
            {
                return ConvertHelper.ToBoolean(_user.DynamicSettings["CanMultiSelectInMainTree"], false);
            }
            set
            {
                _user.DynamicSettings["CanMultiSelectInMainTree"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }
        #endregion

        #region public ResultStatusFilter ResultStatusFilter
        public ResultStatusFilter ResultStatusFilter
        {
            get
            {
                // The ID list is kept as one comma-separated string; a missing key becomes empty
                // text.
                string persistedIds = ConvertHelper.ToString(_user.DynamicSettings["ResultStatusFilter.DefinitionIds"]) ?? string.Empty;
                // Empty text maps to an empty array, because splitting "" would yield one empty
                // part that parses to 0 and marks the filter invalid. Each part parses with
                // NumberStyles.None, so signs, spaces and non-digits fail and become 0: "3,7,x"
                // gives [3, 7, 0].
                int[] ids = (persistedIds.Length == 0 ? [] : persistedIds.Split(',')).Select(value => int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out int id) ? id : 0).ToArray();

                // HasInvalidSelection is recomputed on each read: any ID of 0 or below (failed
                // parses included) or more than 128 IDs sets it, and the stored flag is OR-ed in,
                // so [3, 7, 0] is invalid even when the stored flag is false.
                return new ResultStatusFilter
                {
                    ResultDefinitionIds = ids,
                    IncludeNoResult = ConvertHelper.ToBoolean(_user.DynamicSettings["ResultStatusFilter.IncludeNoResult"], false),
                    HasInvalidSelection = ids.Any(id => id <= 0) || ids.Length > 128 ||
                        ConvertHelper.ToBoolean(_user.DynamicSettings["ResultStatusFilter.HasInvalidSelection"], false)
                };
            }
            set
            {
                // Null is rejected before any key is written.
                ArgumentNullException.ThrowIfNull(value);
                // More than 128 IDs are rejected here, the same limit at which the getter reports
                // an invalid selection.
                if (value.ResultDefinitionIds.Length > 128)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                // Joined with commas, e.g. [3, 7] becomes "3,7"; IDs of 0 or below are written as
                // they are and flagged on the next read.
                _user.DynamicSettings["ResultStatusFilter.DefinitionIds"] = string.Join(',', value.ResultDefinitionIds);
                _user.DynamicSettings["ResultStatusFilter.IncludeNoResult"] = value.IncludeNoResult.ToString(CultureInfo.InvariantCulture);
                _user.DynamicSettings["ResultStatusFilter.HasInvalidSelection"] = value.HasInvalidSelection.ToString(CultureInfo.InvariantCulture);
                // Flushes synchronously once all three keys are set, unlike most setters here.
                _user.DynamicSettings.FlushSynchron();
            }
        }
        #endregion
    }
}
