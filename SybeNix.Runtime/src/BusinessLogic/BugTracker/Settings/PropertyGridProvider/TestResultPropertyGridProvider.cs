/*
 * Adds one grid setting on top of the base provider: whether the add-to-bug-tracking check box
 * starts checked. The value is read and written in the given settings provider's dynamic settings
 * under its own key. The grid shows it in the general category with localized texts and a
 * localized boolean converter, and treats false as its default.
 */
using System.ComponentModel;

using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.Localization;

namespace SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider
{
	public class TestResultPropertyGridProvider : BugTrackerPropertyGridProviderBase
	{
		public TestResultPropertyGridProvider(IBugTrackerModuleBase module, IDynamicSettingsProvider settings)
			: base(module, settings)
		{
		}
		
		[SybeNix.Runtime.Code.Localization.LocalizableCategory("SR_General_Category", typeof(SybeNix.Runtime.Properties.Resources))]
		[SybeNix.Runtime.Code.Localization.LocalizableDisplayName("SR_IsAddToBugTrackingCheckBoxCheckedByDefault_DisplayName", typeof(SybeNix.Runtime.Properties.Resources))]
		[SybeNix.Runtime.Code.Localization.LocalizableDescription("SR_IsAddToBugTrackingCheckBoxCheckedByDefault_Description", typeof(SybeNix.Runtime.Properties.Resources))]
		[DefaultValue(false)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool IsAddToBugTrackingCheckBoxCheckedByDefault
		{
			get { return Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToBoolean(Settings.DynamicSettings["BugTracker-IsAddToBugTrackingCheckBoxCheckedByDefault"]); }
			set { Settings.DynamicSettings["BugTracker-IsAddToBugTrackingCheckBoxCheckedByDefault"] = value; }
		}
	}
}
