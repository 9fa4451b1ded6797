namespace SybeNix.WebMvcApplication.Localization {
    using System;
    
    
    public partial class WebUiRes {
        
        /// <summary>
        /// The configured OpenRouter client is invalid.
        /// </summary>
        public static string AiOpenRouterInvalidConfiguration {
            get {
                return ResourceManager.GetString("AiOpenRouterInvalidConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        /// OpenRouter credential verification failed before receiving a valid response.
        /// </summary>
        public static string AiOpenRouterProbeTransportFailed {
            get {
                return ResourceManager.GetString("AiOpenRouterProbeTransportFailed", resourceCulture);
            }
        }
        
        /// <summary>
        /// OpenRouter rejected the selected profile with HTTP status {0}.
        /// </summary>
        public static string AiOpenRouterProbeRejectedWithHttpStatusFormat {
            get {
                return ResourceManager.GetString("AiOpenRouterProbeRejectedWithHttpStatusFormat", resourceCulture);
            }
        }
        
        /// <summary>
        /// OpenRouter returned an unexpected verification response.
        /// </summary>
        public static string AiOpenRouterProbeInvalidResponse {
            get {
                return ResourceManager.GetString("AiOpenRouterProbeInvalidResponse", resourceCulture);
            }
        }
        
        /// <summary>
        /// The OpenRouter request could not be completed because the transport failed.
        /// </summary>
        public static string AiOpenRouterExecutionTransportFailed {
            get {
                return ResourceManager.GetString("AiOpenRouterExecutionTransportFailed", resourceCulture);
            }
        }
        
        /// <summary>
        /// OpenRouter returned an unexpected execution result.
        /// </summary>
        public static string AiOpenRouterExecutionInvalidResult {
            get {
                return ResourceManager.GetString("AiOpenRouterExecutionInvalidResult", resourceCulture);
            }
        }
        
        /// <summary>
        /// Data-zone values are only supported for the official OpenRouter endpoints; blank, official from Germany, official from US, and official from Northeastern EU.
        /// </summary>
        public static string AiOpenRouterInvalidEndpointForDataZone {
            get {
                return ResourceManager.GetString("AiOpenRouterInvalidEndpointForDataZone", resourceCulture);
            }
        }
        
        /// <summary>
        /// The friendly name, selected endpoint, profile model, and secret must be set together. Review the provider endpoint, profile model, and data-zone assignment.
        /// </summary>
        public static string AiOpenRouterInvalidProfileOrSecret {
            get {
                return ResourceManager.GetString("AiOpenRouterInvalidProfileOrSecret", resourceCulture);
            }
        }
        
        /// <summary>
        /// OpenRouter returned HTTP {0}: {1}.
        /// </summary>
        public static string AiOpenRouterProviderErrorWithStatusFormat {
            get {
                return ResourceManager.GetString("AiOpenRouterProviderErrorWithStatusFormat", resourceCulture);
            }
        }
        
        /// <summary>
        /// OpenRouter returned an unsuccessful response without an error message.
        /// </summary>
        public static string AiOpenRouterProviderErrorWithoutStatus {
            get {
                return ResourceManager.GetString("AiOpenRouterProviderErrorWithoutStatus", resourceCulture);
            }
        }
        
        /// <summary>
        /// Only one detailed AI request can be selected at a time. Clear the other checkbox or leave both unchecked.
        /// </summary>
        public static string UiOnlyOnePrimaryVariantCanBeSelected_AI {
            get {
                return ResourceManager.GetString("UiOnlyOnePrimaryVariantCanBeSelected_AI", resourceCulture);
            }
        }
        
        /// <summary>
        /// Replay {0} and scenarios {1} resolve to the same quick-row variant. Use distinct scenario context and actual input values.
        /// </summary>
        public static string UiDuplicateVariantId_AI {
            get {
                return ResourceManager.GetString("UiDuplicateVariantId_AI", resourceCulture);
            }
        }
        
        /// <summary>
        /// The submitted screen row is no longer part of the selected case. Reload the case before saving replay inputs.
        /// </summary>
        public static string UiQuickRowNotFound_AI {
            get {
                return ResourceManager.GetString("UiQuickRowNotFound_AI", resourceCulture);
            }
        }
        
        /// <summary>
        /// Row {0} was submitted more than once. Remove the duplicate row before saving replay inputs.
        /// </summary>
        public static string UiDuplicateQuickRowId_AI {
            get {
                return ResourceManager.GetString("UiDuplicateQuickRowId_AI", resourceCulture);
            }
        }
        
        /// <summary>
        /// Field {0} no longer belongs to image {1}. Reload the case before saving replay inputs.
        /// </summary>
        public static string UiQuickStyleFieldNotFound_AI {
            get {
                return ResourceManager.GetString("UiQuickStyleFieldNotFound_AI", resourceCulture);
            }
        }
        
        /// <summary>
        /// Field {0} was submitted more than once for image {1}. Remove the duplicate before saving replay inputs.
        /// </summary>
        public static string UiDuplicateQuickFieldId_AI {
            get {
                return ResourceManager.GetString("UiDuplicateQuickFieldId_AI", resourceCulture);
            }
        }
        
        /// <summary>
        /// The submitted image contains {0} active rows. At most {1} rows can be saved at once. No changes were saved.
        /// </summary>
        public static string UiAtMostQuickRowsCanBeSavedFormat_AI {
            get {
                return ResourceManager.GetString("UiAtMostQuickRowsCanBeSavedFormat_AI", resourceCulture);
            }
        }
        
        /// <summary>
        /// One or more object attributes are invalid. Names are required, must be unique within the submitted object, and cannot contain control characters.
        /// </summary>
        public static string UiTheAttributeValueIsInvalid_AI {
            get {
                return ResourceManager.GetString("UiTheAttributeValueIsInvalid_AI", resourceCulture);
            }
        }
        
        /// <summary>
        /// An object attribute name or value exceeds the 4000-character limit.
        /// </summary>
        public static string UiTheAttributeValueIsTooLong_AI {
            get {
                return ResourceManager.GetString("UiTheAttributeValueIsTooLong_AI", resourceCulture);
            }
        }
        
        /// <summary>
        /// Instance {0} contains {1} attributes. At most {2} attributes are supported per instance.
        /// </summary>
        public static string UiTooManyObjectAttributes_AI {
            get {
                return ResourceManager.GetString("UiTooManyObjectAttributes_AI", resourceCulture);
            }
        }
        
        /// <summary>
        /// Instance {0} submits attribute '{1}' more than once. Keep each attribute name unique within an instance.
        /// </summary>
        public static string UiDuplicateObjectAttribute_AI {
            get {
                return ResourceManager.GetString("UiDuplicateObjectAttribute_AI", resourceCulture);
            }
        }
        
        public static string UiRequirementWordImportPreviewFormat_Manual {
            get {
                return ResourceManager.GetString("UiRequirementWordImportPreviewFormat_Manual", resourceCulture);
            }
        }
        
        public static string UiConfirmRequirementWordImport_Manual {
            get {
                return ResourceManager.GetString("UiConfirmRequirementWordImport_Manual", resourceCulture);
            }
        }
        
        public static string UiMyWork_Manual {
            get {
                return ResourceManager.GetString("UiMyWork_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Search all commands or open work that is assigned to you.
        /// </summary>
        public static string UiMyWorkDescription_Manual {
            get {
                return ResourceManager.GetString("UiMyWorkDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiOpenTestRuns_Manual {
            get {
                return ResourceManager.GetString("UiOpenTestRuns_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Open the assigned execution that requires your attention.
        /// </summary>
        public static string UiOpenTestRunsDescription_Manual {
            get {
                return ResourceManager.GetString("UiOpenTestRunsDescription_Manual", resourceCulture);
            }
        }
        
        public static string UiReviewTasks_Manual {
            get {
                return ResourceManager.GetString("UiReviewTasks_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Work through assigned review cases one at a time.
        /// </summary>
        public static string UiReviewWorkbookDescription_Manual {
            get {
                return ResourceManager.GetString("UiReviewWorkbookDescription_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// No execution is currently assigned to you.
        /// </summary>
        public static string UiNoOpenTestRuns_Manual {
            get {
                return ResourceManager.GetString("UiNoOpenTestRuns_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// No review case is currently assigned to you.
        /// </summary>
        public static string UiNoReviewTasks_Manual {
            get {
                return ResourceManager.GetString("UiNoReviewTasks_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// All
        /// </summary>
        public static string UiShowAll_Manual {
            get {
                return ResourceManager.GetString("UiShowAll_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Quick access
        /// </summary>
        public static string UiQuickAccess_Manual {
            get {
                return ResourceManager.GetString("UiQuickAccess_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Open quick navigation
        /// </summary>
        public static string UiOpenCommandPalette_Manual {
            get {
                return ResourceManager.GetString("UiOpenCommandPalette_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Quick navigation
        /// </summary>
        public static string UiCommandPalette_Manual {
            get {
                return ResourceManager.GetString("UiCommandPalette_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Search commands and recent places; the matching workspace filter stays available.
        /// </summary>
        public static string UiCommandPaletteDescription_Manual {
            get {
                return ResourceManager.GetString("UiCommandPaletteDescription_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Search commands
        /// </summary>
        public static string UiSearchCommands_Manual {
            get {
                return ResourceManager.GetString("UiSearchCommands_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Favorites
        /// </summary>
        public static string UiFavoriteCommands_Manual {
            get {
                return ResourceManager.GetString("UiFavoriteCommands_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Recently used
        /// </summary>
        public static string UiRecentCommands_Manual {
            get {
                return ResourceManager.GetString("UiRecentCommands_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// All commands
        /// </summary>
        public static string UiAllCommands_Manual {
            get {
                return ResourceManager.GetString("UiAllCommands_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Matching commands
        /// </summary>
        public static string UiSearchResults_Manual {
            get {
                return ResourceManager.GetString("UiSearchResults_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// No command matches the current search.
        /// </summary>
        public static string UiNoCommandsFound_Manual {
            get {
                return ResourceManager.GetString("UiNoCommandsFound_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Save this command as a favorite
        /// </summary>
        public static string UiAddCommandFavorite_Manual {
            get {
                return ResourceManager.GetString("UiAddCommandFavorite_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Remove this favorite
        /// </summary>
        public static string UiRemoveCommandFavorite_Manual {
            get {
                return ResourceManager.GetString("UiRemoveCommandFavorite_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Keyboard shortcuts
        /// </summary>
        public static string UiKeyboardShortcuts_Manual {
            get {
                return ResourceManager.GetString("UiKeyboardShortcuts_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Ctrl
        /// </summary>
        public static string UiShortcutControlKey_Manual {
            get {
                return ResourceManager.GetString("UiShortcutControlKey_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// K
        /// </summary>
        public static string UiShortcutKKey_Manual {
            get {
                return ResourceManager.GetString("UiShortcutKKey_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Enter
        /// </summary>
        public static string UiShortcutEnterKey_Manual {
            get {
                return ResourceManager.GetString("UiShortcutEnterKey_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Esc
        /// </summary>
        public static string UiShortcutEscapeKey_Manual {
            get {
                return ResourceManager.GetString("UiShortcutEscapeKey_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Open quick navigation
        /// </summary>
        public static string UiOpenCommandPaletteShortcut_Manual {
            get {
                return ResourceManager.GetString("UiOpenCommandPaletteShortcut_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Open keyboard shortcut help
        /// </summary>
        public static string UiOpenShortcutHelp_Manual {
            get {
                return ResourceManager.GetString("UiOpenShortcutHelp_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Move through commands
        /// </summary>
        public static string UiNavigateCommands_Manual {
            get {
                return ResourceManager.GetString("UiNavigateCommands_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Open the selected command
        /// </summary>
        public static string UiOpenSelectedCommand_Manual {
            get {
                return ResourceManager.GetString("UiOpenSelectedCommand_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Close edit and dialog boxes
        /// </summary>
        public static string UiCloseCommandPalette_Manual {
            get {
                return ResourceManager.GetString("UiCloseCommandPalette_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// On a project search, focus search
        /// </summary>
        public static string UiExistingProjectSearchShortcut_Manual {
            get {
                return ResourceManager.GetString("UiExistingProjectSearchShortcut_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Recently used
        /// </summary>
        public static string UiRecentlyUsed_Manual {
            get {
                return ResourceManager.GetString("UiRecentlyUsed_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Access a recently opened project location.
        /// </summary>
        public static string UiRecentlyUsedDescription_Manual {
            get {
                return ResourceManager.GetString("UiRecentlyUsedDescription_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Saved views
        /// </summary>
        public static string UiSavedViews_Manual {
            get {
                return ResourceManager.GetString("UiSavedViews_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Saved views
        /// </summary>
        public static string UiOpenSavedViews_Manual {
            get {
                return ResourceManager.GetString("UiOpenSavedViews_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Save, restore, or remove the grid layout used on this page.
        /// </summary>
        public static string UiSavedViewsDescription_Manual {
            get {
                return ResourceManager.GetString("UiSavedViewsDescription_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Save current view
        /// </summary>
        public static string UiSaveCurrentView_Manual {
            get {
                return ResourceManager.GetString("UiSaveCurrentView_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// View name
        /// </summary>
        public static string UiViewName_Manual {
            get {
                return ResourceManager.GetString("UiViewName_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Enter a recognizable name
        /// </summary>
        public static string UiViewNamePlaceholder_Manual {
            get {
                return ResourceManager.GetString("UiViewNamePlaceholder_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Make available on all devices
        /// </summary>
        public static string UiMakeAvailableOnAllDevices_Manual {
            get {
                return ResourceManager.GetString("UiMakeAvailableOnAllDevices_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Otherwise it remains available only in this browser.
        /// </summary>
        public static string UiMakeAvailableOnAllDevicesDescription_Manual {
            get {
                return ResourceManager.GetString("UiMakeAvailableOnAllDevicesDescription_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Browser
        /// </summary>
        public static string UiBrowserOnly_Manual {
            get {
                return ResourceManager.GetString("UiBrowserOnly_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Project account
        /// </summary>
        public static string UiProjectAccount_Manual {
            get {
                return ResourceManager.GetString("UiProjectAccount_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// No saved views are available for this page.
        /// </summary>
        public static string UiNoSavedViews_Manual {
            get {
                return ResourceManager.GetString("UiNoSavedViews_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Apply now
        /// </summary>
        public static string UiApplyView_Manual {
            get {
                return ResourceManager.GetString("UiApplyView_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Apply on open
        /// </summary>
        public static string UiApplyViewOnOpen_Manual {
            get {
                return ResourceManager.GetString("UiApplyViewOnOpen_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Stop applying on open
        /// </summary>
        public static string UiStopApplyingViewOnOpen_Manual {
            get {
                return ResourceManager.GetString("UiStopApplyingViewOnOpen_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Delete
        /// </summary>
        public static string UiDeleteSavedView_Manual {
            get {
                return ResourceManager.GetString("UiDeleteSavedView_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Default
        /// </summary>
        public static string UiDefaultView_Manual {
            get {
                return ResourceManager.GetString("UiDefaultView_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Reset current layout
        /// </summary>
        public static string UiResetCurrentLayout_Manual {
            get {
                return ResourceManager.GetString("UiResetCurrentLayout_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Reset this layout?
        /// </summary>
        public static string UiResetCurrentLayoutConfirmTitle_Manual {
            get {
                return ResourceManager.GetString("UiResetCurrentLayoutConfirmTitle_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Column sizing, widths, order, and visibility will return to defaults. Unsaved column changes may be lost.
        /// </summary>
        public static string UiResetCurrentLayoutConfirmText_Manual {
            get {
                return ResourceManager.GetString("UiResetCurrentLayoutConfirmText_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Delete saved view?
        /// </summary>
        public static string UiDeleteSavedViewConfirmTitle_Manual {
            get {
                return ResourceManager.GetString("UiDeleteSavedViewConfirmTitle_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// '{0}' will be removed from this page.
        /// </summary>
        public static string UiDeleteSavedViewConfirmTextFormat_Manual {
            get {
                return ResourceManager.GetString("UiDeleteSavedViewConfirmTextFormat_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Replace saved view?
        /// </summary>
        public static string UiOverwriteSavedViewConfirmTitle_Manual {
            get {
                return ResourceManager.GetString("UiOverwriteSavedViewConfirmTitle_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// '{0}' already exists. The new name will replace it.
        /// </summary>
        public static string UiOverwriteSavedViewConfirmTextFormat_Manual {
            get {
                return ResourceManager.GetString("UiOverwriteSavedViewConfirmTextFormat_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Enter a view name before saving.
        /// </summary>
        public static string UiSavedViewNameRequired_Manual {
            get {
                return ResourceManager.GetString("UiSavedViewNameRequired_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// The project has reached its saved-view limit. Delete an unused view before saving this one.
        /// </summary>
        public static string UiSavedViewLimitReached_Manual {
            get {
                return ResourceManager.GetString("UiSavedViewLimitReached_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Saved views could not be loaded. The current layout remains unchanged.
        /// </summary>
        public static string UiSavedViewsLoadFailed_Manual {
            get {
                return ResourceManager.GetString("UiSavedViewsLoadFailed_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Saved views could not be updated. Verify your permissions and retry.
        /// </summary>
        public static string UiSavedViewsSaveFailed_Manual {
            get {
                return ResourceManager.GetString("UiSavedViewsSaveFailed_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Saved views are unavailable because their stored format is invalid.
        /// </summary>
        public static string UiSavedViewsInvalid_Manual {
            get {
                return ResourceManager.GetString("UiSavedViewsInvalid_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Saved view updated.
        /// </summary>
        public static string UiSavedViewSaved_Manual {
            get {
                return ResourceManager.GetString("UiSavedViewSaved_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Clear all filters
        /// </summary>
        public static string UiClearFilter_Manual {
            get {
                return ResourceManager.GetString("UiClearFilter_Manual", resourceCulture);
            }
        }
        
        /// <summary>
        /// Release assessment
        /// </summary>
        public static string ReleaseReview_Title {
            get {
                return ResourceManager.GetString("ReleaseReview_Title", resourceCulture);
            }
        }
        
        /// <summary>
        /// Review released context plans against execution evidence recorded in saved test runs.
        /// </summary>
        public static string ReleaseReview_Lead {
            get {
                return ResourceManager.GetString("ReleaseReview_Lead", resourceCulture);
            }
        }
        
        public static string ReleaseReview_ManageContexts {
            get {
                return ResourceManager.GetString("ReleaseReview_ManageContexts", resourceCulture);
            }
        }
        
        public static string ReleaseReview_Restart {
            get {
                return ResourceManager.GetString("ReleaseReview_Restart", resourceCulture);
            }
        }
        
        /// <summary>
        /// Base
        /// </summary>
        public static string ReleaseReview_Base {
            get {
                return ResourceManager.GetString("ReleaseReview_Base", resourceCulture);
            }
        }
        
        /// <summary>
        /// Target
        /// </summary>
        public static string ReleaseReview_Target {
            get {
                return ResourceManager.GetString("ReleaseReview_Target", resourceCulture);
            }
        }
        
        /// <summary>
        /// Choose context plan
        /// </summary>
        public static string ReleaseReview_Choose {
            get {
                return ResourceManager.GetString("ReleaseReview_Choose", resourceCulture);
            }
        }
        
        /// <summary>
        /// Comparison source
        /// </summary>
        public static string ReleaseReview_Source {
            get {
                return ResourceManager.GetString("ReleaseReview_Source", resourceCulture);
            }
        }
        
        /// <summary>
        /// Evaluate released plans against current live execution evidence.
        /// </summary>
        public static string ReleaseReview_Live {
            get {
                return ResourceManager.GetString("ReleaseReview_Live", resourceCulture);
            }
        }
        
        /// <summary>
        /// Load release saved tests
        /// </summary>
        public static string ReleaseReview_LoadRuns {
            get {
                return ResourceManager.GetString("ReleaseReview_LoadRuns", resourceCulture);
            }
        }
        
        /// <summary>
        /// Select a current-version plan to load its persisted release saved tests.
        /// </summary>
        public static string ReleaseReview_RunHelp {
            get {
                return ResourceManager.GetString("ReleaseReview_RunHelp", resourceCulture);
            }
        }
        
        /// <summary>
        /// No current-version released saved test is available for this context plan.
        /// </summary>
        public static string ReleaseReview_NoRuns {
            get {
                return ResourceManager.GetString("ReleaseReview_NoRuns", resourceCulture);
            }
        }
        
        /// <summary>
        /// Finished
        /// </summary>
        public static string ReleaseReview_Finished {
            get {
                return ResourceManager.GetString("ReleaseReview_Finished", resourceCulture);
            }
        }
        
        /// <summary>
        /// Active
        /// </summary>
        public static string ReleaseReview_Active {
            get {
                return ResourceManager.GetString("ReleaseReview_Active", resourceCulture);
            }
        }
        
        /// <summary>
        /// Expected scope
        /// </summary>
        public static string ReleaseReview_ExpectedScope {
            get {
                return ResourceManager.GetString("ReleaseReview_ExpectedScope", resourceCulture);
            }
        }
        
        /// <summary>
        /// Current saved template
        /// </summary>
        public static string ReleaseReview_CurrentTemplate {
            get {
                return ResourceManager.GetString("ReleaseReview_CurrentTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        /// Compare
        /// </summary>
        public static string ReleaseReview_Compare {
            get {
                return ResourceManager.GetString("ReleaseReview_Compare", resourceCulture);
            }
        }
        
        /// <summary>
        /// Select a release context plan to compare its persisted evidence current execution evidence.
        /// </summary>
        public static string ReleaseReview_NeedContexts {
            get {
                return ResourceManager.GetString("ReleaseReview_NeedContexts", resourceCulture);
            }
        }
        
        /// <summary>
        /// Captured
        /// </summary>
        public static string ReleaseReview_Captured {
            get {
                return ResourceManager.GetString("ReleaseReview_Captured", resourceCulture);
            }
        }
        
        /// <summary>
        /// current and unchanged since capture
        /// </summary>
        public static string ReleaseReview_UnchangedSinceCapture {
            get {
                return ResourceManager.GetString("ReleaseReview_UnchangedSinceCapture", resourceCulture);
            }
        }
        
        /// <summary>
        /// does not match the current saved template
        /// </summary>
        public static string ReleaseReview_ChangedSinceCapture {
            get {
                return ResourceManager.GetString("ReleaseReview_ChangedSinceCapture", resourceCulture);
            }
        }
        
        /// <summary>
        /// freshness is unavailable
        /// </summary>
        public static string ReleaseReview_FreshnessUnknown {
            get {
                return ResourceManager.GetString("ReleaseReview_FreshnessUnknown", resourceCulture);
            }
        }
        
        /// <summary>
        /// New comparison
        /// </summary>
        public static string ReleaseReview_NewComparison {
            get {
                return ResourceManager.GetString("ReleaseReview_NewComparison", resourceCulture);
            }
        }
        
        /// <summary>
        /// saved snapshots
        /// </summary>
        public static string ReleaseReview_SavedSnapshots {
            get {
                return ResourceManager.GetString("ReleaseReview_SavedSnapshots", resourceCulture);
            }
        }
        
        /// <summary>
        /// →
        /// </summary>
        public static string ReleaseReview_To {
            get {
                return ResourceManager.GetString("ReleaseReview_To", resourceCulture);
            }
        }
        
        /// <summary>
        /// Improved
        /// </summary>
        public static string ReleaseReview_Improved {
            get {
                return ResourceManager.GetString("ReleaseReview_Improved", resourceCulture);
            }
        }
        
        /// <summary>
        /// Regressed
        /// </summary>
        public static string ReleaseReview_Regressed {
            get {
                return ResourceManager.GetString("ReleaseReview_Regressed", resourceCulture);
            }
        }
        
        /// <summary>
        /// Not comparable
        /// </summary>
        public static string ReleaseReview_NotComparable {
            get {
                return ResourceManager.GetString("ReleaseReview_NotComparable", resourceCulture);
            }
        }
        
        /// <summary>
        /// Executed
        /// </summary>
        public static string ReleaseReview_Executed {
            get {
                return ResourceManager.GetString("ReleaseReview_Executed", resourceCulture);
            }
        }
        
        /// <summary>
        /// Review the expected scope
        /// </summary>
        public static string ReleaseReview_ScopeDetails {
            get {
                return ResourceManager.GetString("ReleaseReview_ScopeDetails", resourceCulture);
            }
        }
        
        /// <summary>
        /// Filter:
        /// </summary>
        public static string ReleaseReview_Filter {
            get {
                return ResourceManager.GetString("ReleaseReview_Filter", resourceCulture);
            }
        }
        
        /// <summary>
        /// All
        /// </summary>
        public static string ReleaseReview_All {
            get {
                return ResourceManager.GetString("ReleaseReview_All", resourceCulture);
            }
        }
        
        /// <summary>
        /// Apply
        /// </summary>
        public static string ReleaseReview_Apply {
            get {
                return ResourceManager.GetString("ReleaseReview_Apply", resourceCulture);
            }
        }
        
        /// <summary>
        /// Test
        /// </summary>
        public static string ReleaseReview_Test {
            get {
                return ResourceManager.GetString("ReleaseReview_Test", resourceCulture);
            }
        }
        
        /// <summary>
        /// Change
        /// </summary>
        public static string ReleaseReview_Change {
            get {
                return ResourceManager.GetString("ReleaseReview_Change", resourceCulture);
            }
        }
        
        /// <summary>
        /// Details
        /// </summary>
        public static string ReleaseReview_Details {
            get {
                return ResourceManager.GetString("ReleaseReview_Details", resourceCulture);
            }
        }
        
        /// <summary>
        /// Content
        /// </summary>
        public static string ReleaseReview_Content {
            get {
                return ResourceManager.GetString("ReleaseReview_Content", resourceCulture);
            }
        }
        
        /// <summary>
        /// The persisted snapshots state a changed requirement statement.
        /// </summary>
        public static string ReleaseReview_RequirementsChanged {
            get {
                return ResourceManager.GetString("ReleaseReview_RequirementsChanged", resourceCulture);
            }
        }
        
        /// <summary>
        /// Prerequisite relationship or requirement-link metadata changed.
        /// </summary>
        public static string ReleaseReview_PrerequisitesChanged {
            get {
                return ResourceManager.GetString("ReleaseReview_PrerequisitesChanged", resourceCulture);
            }
        }
        
        /// <summary>
        /// Open the execution from the comparison base
        /// </summary>
        public static string ReleaseReview_OpenBaseRun {
            get {
                return ResourceManager.GetString("ReleaseReview_OpenBaseRun", resourceCulture);
            }
        }
        
        /// <summary>
        /// Open the execution from the comparison target
        /// </summary>
        public static string ReleaseReview_OpenTargetRun {
            get {
                return ResourceManager.GetString("ReleaseReview_OpenTargetRun", resourceCulture);
            }
        }
        
        /// <summary>
        /// At least one watched property changed.
        /// </summary>
        public static string ReleaseReview_ContentChanged {
            get {
                return ResourceManager.GetString("ReleaseReview_ContentChanged", resourceCulture);
            }
        }
        
        /// <summary>
        /// No rows match the selected filter.
        /// </summary>
        public static string ReleaseReview_NoRows {
            get {
                return ResourceManager.GetString("ReleaseReview_NoRows", resourceCulture);
            }
        }
        
        /// <summary>
        /// Previous
        /// </summary>
        public static string ReleaseReview_Previous {
            get {
                return ResourceManager.GetString("ReleaseReview_Previous", resourceCulture);
            }
        }
        
        /// <summary>
        /// Next
        /// </summary>
        public static string ReleaseReview_Next {
            get {
                return ResourceManager.GetString("ReleaseReview_Next", resourceCulture);
            }
        }
        
        /// <summary>
        /// Acceptance
        /// </summary>
        public static string ReleaseReview_Acceptance {
            get {
                return ResourceManager.GetString("ReleaseReview_Acceptance", resourceCulture);
            }
        }
        
        /// <summary>
        /// Save a decision for the displayed comparison and counts. Revoking does not delete decision history.
        /// </summary>
        public static string ReleaseReview_AcceptanceHelp {
            get {
                return ResourceManager.GetString("ReleaseReview_AcceptanceHelp", resourceCulture);
            }
        }
        
        /// <summary>
        /// Snapshot name
        /// </summary>
        public static string ReleaseReview_SnapshotName {
            get {
                return ResourceManager.GetString("ReleaseReview_SnapshotName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Save snapshot
        /// </summary>
        public static string ReleaseReview_SaveSnapshot {
            get {
                return ResourceManager.GetString("ReleaseReview_SaveSnapshot", resourceCulture);
            }
        }
        
        /// <summary>
        /// Decision
        /// </summary>
        public static string ReleaseReview_Decision {
            get {
                return ResourceManager.GetString("ReleaseReview_Decision", resourceCulture);
            }
        }
        
        /// <summary>
        /// Responsible
        /// </summary>
        public static string ReleaseReview_Responsible {
            get {
                return ResourceManager.GetString("ReleaseReview_Responsible", resourceCulture);
            }
        }
        
        /// <summary>
        /// Comment
        /// </summary>
        public static string ReleaseReview_Comment {
            get {
                return ResourceManager.GetString("ReleaseReview_Comment", resourceCulture);
            }
        }
        
        /// <summary>
        /// Open points
        /// </summary>
        public static string ReleaseReview_OpenPoints {
            get {
                return ResourceManager.GetString("ReleaseReview_OpenPoints", resourceCulture);
            }
        }
        
        /// <summary>
        /// List unresolved follow-up items one per line.
        /// </summary>
        public static string ReleaseReview_OpenPointsHelp {
            get {
                return ResourceManager.GetString("ReleaseReview_OpenPointsHelp", resourceCulture);
            }
        }
        
        /// <summary>
        /// Confirm
        /// </summary>
        public static string ReleaseReview_ConfirmDecision {
            get {
                return ResourceManager.GetString("ReleaseReview_ConfirmDecision", resourceCulture);
            }
        }
        
        /// <summary>
        /// Record decision
        /// </summary>
        public static string ReleaseReview_RecordDecision {
            get {
                return ResourceManager.GetString("ReleaseReview_RecordDecision", resourceCulture);
            }
        }
        
        /// <summary>
        /// Read only
        /// </summary>
        public static string ReleaseReview_ReadOnly {
            get {
                return ResourceManager.GetString("ReleaseReview_ReadOnly", resourceCulture);
            }
        }
        
        /// <summary>
        /// History
        /// </summary>
        public static string ReleaseReview_History {
            get {
                return ResourceManager.GetString("ReleaseReview_History", resourceCulture);
            }
        }
        
        /// <summary>
        /// No decision recorded
        /// </summary>
        public static string ReleaseReview_NoDecision {
            get {
                return ResourceManager.GetString("ReleaseReview_NoDecision", resourceCulture);
            }
        }
        
        /// <summary>
        /// View reviewed scope ({0})
        /// </summary>
        public static string ReleaseReview_ShowReviewedScope {
            get {
                return ResourceManager.GetString("ReleaseReview_ShowReviewedScope", resourceCulture);
            }
        }
        
        /// <summary>
        /// Accepted
        /// </summary>
        public static string ReleaseReview_Accepted {
            get {
                return ResourceManager.GetString("ReleaseReview_Accepted", resourceCulture);
            }
        }
        
        /// <summary>
        /// Accepted with conditions
        /// </summary>
        public static string ReleaseReview_AcceptedWithConditions {
            get {
                return ResourceManager.GetString("ReleaseReview_AcceptedWithConditions", resourceCulture);
            }
        }
        
        /// <summary>
        /// Rejected
        /// </summary>
        public static string ReleaseReview_Rejected {
            get {
                return ResourceManager.GetString("ReleaseReview_Rejected", resourceCulture);
            }
        }
        
        /// <summary>
        /// Revoked
        /// </summary>
        public static string ReleaseReview_Revoked {
            get {
                return ResourceManager.GetString("ReleaseReview_Revoked", resourceCulture);
            }
        }
        
        /// <summary>
        /// Release decision recorded.
        /// </summary>
        public static string ReleaseReview_Saved {
            get {
                return ResourceManager.GetString("ReleaseReview_Saved", resourceCulture);
            }
        }
        
        /// <summary>
        /// A release decision was recorded.
        /// </summary>
        public static string ReleaseReview_DecisionSaved {
            get {
                return ResourceManager.GetString("ReleaseReview_DecisionSaved", resourceCulture);
            }
        }
        
        /// <summary>
        /// Unknown
        /// </summary>
        public static string ReleaseReview_Unknown {
            get {
                return ResourceManager.GetString("ReleaseReview_Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        /// Unavailable
        /// </summary>
        public static string ReleaseReview_Unavailable {
            get {
                return ResourceManager.GetString("ReleaseReview_Unavailable", resourceCulture);
            }
        }
        
        /// <summary>
        /// Changed
        /// </summary>
        public static string ReleaseReview_Changed {
            get {
                return ResourceManager.GetString("ReleaseReview_Changed", resourceCulture);
            }
        }
        
        /// <summary>
        /// The requested context plan is not available.
        /// </summary>
        public static string ReleaseReview_InvalidSelection {
            get {
                return ResourceManager.GetString("ReleaseReview_InvalidSelection", resourceCulture);
            }
        }
        
        /// <summary>
        /// A complete live scope requires complete historical evidence.
        /// </summary>
        public static string ReleaseReview_IncompleteScope {
            get {
                return ResourceManager.GetString("ReleaseReview_IncompleteScope", resourceCulture);
            }
        }
        
        /// <summary>
        /// No active decision is available to revoke.
        /// </summary>
        public static string ReleaseReview_NothingToRevoke {
            get {
                return ResourceManager.GetString("ReleaseReview_NothingToRevoke", resourceCulture);
            }
        }
        
        /// <summary>
        /// No change
        /// </summary>
        public static string ReleaseReview_Unchanged {
            get {
                return ResourceManager.GetString("ReleaseReview_Unchanged", resourceCulture);
            }
        }
        
        /// <summary>
        /// Status changed
        /// </summary>
        public static string ReleaseReview_StatusChanged {
            get {
                return ResourceManager.GetString("ReleaseReview_StatusChanged", resourceCulture);
            }
        }
        
        /// <summary>
        /// Newly executed
        /// </summary>
        public static string ReleaseReview_NewlyExecuted {
            get {
                return ResourceManager.GetString("ReleaseReview_NewlyExecuted", resourceCulture);
            }
        }
        
        /// <summary>
        /// Both untested
        /// </summary>
        public static string ReleaseReview_BothUntested {
            get {
                return ResourceManager.GetString("ReleaseReview_BothUntested", resourceCulture);
            }
        }
        
        /// <summary>
        /// No longer executed
        /// </summary>
        public static string ReleaseReview_NoLongerExecuted {
            get {
                return ResourceManager.GetString("ReleaseReview_NoLongerExecuted", resourceCulture);
            }
        }
        
        /// <summary>
        /// Added to scope
        /// </summary>
        public static string ReleaseReview_AddedToScope {
            get {
                return ResourceManager.GetString("ReleaseReview_AddedToScope", resourceCulture);
            }
        }
        
        /// <summary>
        /// Removed from scope
        /// </summary>
        public static string ReleaseReview_RemovedFromScope {
            get {
                return ResourceManager.GetString("ReleaseReview_RemovedFromScope", resourceCulture);
            }
        }
        
        /// <summary>
        /// Missing
        /// </summary>
        public static string ReleaseReview_Missing {
            get {
                return ResourceManager.GetString("ReleaseReview_Missing", resourceCulture);
            }
        }
        
        /// <summary>
        /// Not executed
        /// </summary>
        public static string ReleaseReview_Untested {
            get {
                return ResourceManager.GetString("ReleaseReview_Untested", resourceCulture);
            }
        }
        
        /// <summary>
        /// Missing current execution evidence
        /// </summary>
        public static string ReleaseReview_MissingEvidence {
            get {
                return ResourceManager.GetString("ReleaseReview_MissingEvidence", resourceCulture);
            }
        }
        
        /// <summary>
        /// Prerequisite execution evidence is missing in at least one reconstructed scope.
        /// </summary>
        public static string ReleaseReview_PrerequisiteEvidenceMissing {
            get {
                return ResourceManager.GetString("ReleaseReview_PrerequisiteEvidenceMissing", resourceCulture);
            }
        }
        
        /// <summary>
        /// Reference run #{0}
        /// </summary>
        public static string ReleaseReview_ReferenceRun {
            get {
                return ResourceManager.GetString("ReleaseReview_ReferenceRun", resourceCulture);
            }
        }
        
        /// <summary>
        /// Snapshot {0}
        /// </summary>
        public static string ReleaseReview_SavedSnapshot {
            get {
                return ResourceManager.GetString("ReleaseReview_SavedSnapshot", resourceCulture);
            }
        }
        
        /// <summary>
        /// Select a context plan to compare released expected scope with current execution evidence.
        /// </summary>
        public static string ReleaseReview_ContextPlanNotSelected {
            get {
                return ResourceManager.GetString("ReleaseReview_ContextPlanNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        /// Current saved template
        /// </summary>
        public static string ReleaseReview_CurrentTemplateScope {
            get {
                return ResourceManager.GetString("ReleaseReview_CurrentTemplateScope", resourceCulture);
            }
        }
        
        /// <summary>
        /// A selected reference does not cover every test in the displayed comparison. Re-run the comparison for complete governance.
        /// </summary>
        public static string ReleaseReview_PartialReferenceScope {
            get {
                return ResourceManager.GetString("ReleaseReview_PartialReferenceScope", resourceCulture);
            }
        }
        
        /// <summary>
        /// The run is not completed. Evidence is treated as incomplete.
        /// </summary>
        public static string ReleaseReview_RunNotCompleted {
            get {
                return ResourceManager.GetString("ReleaseReview_RunNotCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        /// This legacy release snapshot contains duplicate identities. Only evidence that matches one saved entry is treated as current.
        /// </summary>
        public static string ReleaseReview_AmbiguousIdentity {
            get {
                return ResourceManager.GetString("ReleaseReview_AmbiguousIdentity", resourceCulture);
            }
        }
        
        /// <summary>
        /// Selected run has no execution evidence.
        /// </summary>
        public static string ReleaseReview_ExecutionEvidenceMissing {
            get {
                return ResourceManager.GetString("ReleaseReview_ExecutionEvidenceMissing", resourceCulture);
            }
        }
        
        /// <summary>
        /// Saved release snapshot did not contain valid historical content.
        /// </summary>
        public static string ReleaseReview_HistoricalContentUnavailable {
            get {
                return ResourceManager.GetString("ReleaseReview_HistoricalContentUnavailable", resourceCulture);
            }
        }
        
        /// <summary>
        /// The displayed comparison includes legacy or unproven scope, so expected-case totals may be misleading.
        /// </summary>
        public static string ReleaseReview_UnprovenScopeDifference {
            get {
                return ResourceManager.GetString("ReleaseReview_UnprovenScopeDifference", resourceCulture);
            }
        }
        
        /// <summary>
        /// The selected historical comparison uses an unsupported or malformed result mode. Reload the comparison before making release conclusions.
        /// </summary>
        public static string ReleaseReview_InvalidResultMode {
            get {
                return ResourceManager.GetString("ReleaseReview_InvalidResultMode", resourceCulture);
            }
        }
        
        /// <summary>
        /// A selected historical comparison could not recover prerequisite evidence.
        /// </summary>
        public static string ReleaseReview_HistoricalPrerequisiteEvidenceMissing {
            get {
                return ResourceManager.GetString("ReleaseReview_HistoricalPrerequisiteEvidenceMissing", resourceCulture);
            }
        }
        
        /// <summary>
        /// Selected run has no execution evidence for this quick row.
        /// </summary>
        public static string ReleaseReview_QuickRowEvidenceMissing {
            get {
                return ResourceManager.GetString("ReleaseReview_QuickRowEvidenceMissing", resourceCulture);
            }
        }
        
        /// <summary>
        /// At least one displayed live execution could not identify its exact selected historical scope. Reload the comparison before making release conclusions.
        /// </summary>
        public static string ReleaseReview_CurrentSourceIncomplete {
            get {
                return ResourceManager.GetString("ReleaseReview_CurrentSourceIncomplete", resourceCulture);
            }
        }
        
        /// <summary>
        /// At least one comparison execution is outside the selected historical scope. Reload the comparison before making release conclusions.
        /// </summary>
        public static string ReleaseReview_ExecutionOutsideExpectedScope {
            get {
                return ResourceManager.GetString("ReleaseReview_ExecutionOutsideExpectedScope", resourceCulture);
            }
        }
        
        /// <summary>
        /// A selected historical comparison could not recover exact execution evidence. Reload the comparison before making release conclusions.
        /// </summary>
        public static string ReleaseReview_HistoricalEvidenceMissing {
            get {
                return ResourceManager.GetString("ReleaseReview_HistoricalEvidenceMissing", resourceCulture);
            }
        }
        
        /// <summary>
        /// Historical test metadata unavailable.
        /// </summary>
        public static string ReleaseReview_HistoricalTextUnavailable {
            get {
                return ResourceManager.GetString("ReleaseReview_HistoricalTextUnavailable", resourceCulture);
            }
        }
        
        /// <summary>
        /// Missing quick-window coverage
        /// </summary>
        public static string ReleaseReview_MissingCoverage {
            get {
                return ResourceManager.GetString("ReleaseReview_MissingCoverage", resourceCulture);
            }
        }
        
        /// <summary>
        /// Cancel
        /// </summary>
        public static string ReleaseReview_Cancel {
            get {
                return ResourceManager.GetString("ReleaseReview_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        /// The stored evidence identity no longer matches the current saved test.
        /// </summary>
        public static string ReleaseReview_IdentityNotMatched {
            get {
                return ResourceManager.GetString("ReleaseReview_IdentityNotMatched", resourceCulture);
            }
        }
        
        /// <summary>
        /// Linked requirements
        /// </summary>
        public static string ReleaseReview_LinkedRequirements {
            get {
                return ResourceManager.GetString("ReleaseReview_LinkedRequirements", resourceCulture);
            }
        }
        
        /// <summary>
        /// Checked requirements (not covered by this test)
        /// </summary>
        public static string ReleaseReview_CheckedRequirements {
            get {
                return ResourceManager.GetString("ReleaseReview_CheckedRequirements", resourceCulture);
            }
        }
    }
}
