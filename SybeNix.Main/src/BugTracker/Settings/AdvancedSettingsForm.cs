/*
 * Supplies the dialog's suggested values for a named advanced setting. A defaults source exists
 * only when both the bug tracker API and the project provider are set. The project ID is read once
 * and cached until SetAdvancedSettings resets it. checkGetCanFillListValues calls these members
 * before the value drop-down opens.
 */
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using Ralvenor.VoyagerLibrary.Core.Logging;
using ExtendedControlsLibrary.Skinning.CustomPanel;
using Ralvenor.VoyagerLibrary.Core;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using Ralvenor.VoyagerLibrary.Core.WinForms.Persistance;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SybeNix.Main.BugTracker.Settings
{
    public partial class AdvancedSettingsForm : SybeNix.Main.Helper.Base.ExtendedFormBase
    {
        /// <summary>
        /// Working copy of the settings; putListToSettings clears it and refills it from the list
        /// box.
        /// </summary>
        private Dictionary<string, string> _advancedSettings;
        private BugTrackerApi.Common.BugTrackerApi _bugTrackerApi;
        private DorbevanListItem[] _cachedListDefaults;
        private bool _isInsideDetailsSetToControls;
        private bool _isInsideInitialFill;
        private bool _isInsidePutSettingsToList;
        /// <summary>
        /// Index whose editor text is written back when the selection changes; -1 means none.
        /// </summary>
        private int _previousIndex;
        private string _previousKey;
        private int? _projectIDCache;
        private ProjectPropertyGridProvider _projectPropertyGridProvider;
        private string[] _supportedAdvancedSettingNames;

        protected virtual bool HasAdvancedSettingsDefaultsSource
        {
            get { return _bugTrackerApi != null && _projectPropertyGridProvider != null; }
        }

        protected virtual int GetAdvancedSettingsProjectId()
        {
            if (!_projectIDCache.HasValue && _projectPropertyGridProvider != null)
            {
                _projectIDCache = _projectPropertyGridProvider.BugTrackerProjectID.ProjectID;
            }

            // Yields 0 with no provider, which checkGetCanFillListValues rejects only for Redmine.
            return _projectIDCache.GetValueOrDefault();
        }

        /// <summary>
        /// Exceptions propagate to checkGetCanFillListValues, which logs them and leaves the cached
        /// defaults null.
        /// </summary>
        protected virtual DorbevanListItem[] ReadAdvancedSettingsDefaults(string key)
        {
            return _bugTrackerApi.GetListValues(new BugTrackerApi.Common.Params.FieldListValuesInformation
            {
                ProjectID = _projectPropertyGridProvider.BugTrackerProjectID.ProjectID,
                SettingKey = key,
                AdvancedSettings = _projectPropertyGridProvider.LookupBugTrackerAdvancedSettings()
            }).Values;
        }
    }
}
