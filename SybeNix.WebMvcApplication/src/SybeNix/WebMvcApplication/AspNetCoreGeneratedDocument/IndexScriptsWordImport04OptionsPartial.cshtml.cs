/*
 * Emits script that saves and restores the Word import options in localStorage under
 * requirementsWordImportOptionsStorageKey. The options are existing-chapter handling, whether to
 * change the review state, and the initial review state. Restoring sets the widget values inside
 * withRequirementWordImportOptionPersistenceSuppressed, so change handlers that call persist
 * during the restore do not write back half-restored values. The flag is put back to its previous
 * value in finally, so nested calls or a throwing action leave it as it was.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_Requirements_Partials_IndexScriptsWordImport04OptionsPartial), @"mvc.1.0.view", @"/Areas/Project/Views/Requirements/Partials/IndexScriptsWordImport04OptionsPartial.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    /// <summary>
    /// The page is typed on object and uses no model. The script relies on the page defining
    /// requirementsWordImportOptionsStorageKey, requirementsWordImportSuppressOptionPersistence and
    /// requirementsWordImportIsBusy before these functions run.
    /// </summary>
    internal sealed class Areas_Project_Views_Requirements_Partials_IndexScriptsWordImport04OptionsPartial : Microsoft.AspNetCore.Mvc.Razor.RazorPage<object>
    {
        /// <summary>
        /// Stored data is checked before use. Missing storage, unparsable JSON, an array, or a
        /// non-object all yield an empty object. Handling is applied only when it is one of the
        /// three listed names. ChangeReviewState is applied only when it is a boolean. A review
        /// state is applied only when it matches some item's Value in the select box's array
        /// dataSource, so that dataSource must be set before restoring.
        /// </summary>
        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
            // When saving, handling defaults to IgnoreExisting if the radio group is missing or
            // empty. ChangeReviewState is true only for a literal true. InitialReviewState falls
            // back to an empty string. A failed setItem is swallowed. The review-state select box
            // stays disabled while busy or whenever the checkbox value is not exactly true.
            WriteLiteral("""
<script>
	function updateRequirementWordImportReviewStateEnabled() {
		const checkBox = $('#RequirementWordImportChangeReviewState').dxCheckBox('instance');
		const selectBox = $('#RequirementWordImportReviewState').dxSelectBox('instance');
		if (!checkBox || !selectBox) return;

		selectBox.option('disabled', requirementsWordImportIsBusy === true || checkBox.option('value') !== true);
	}

	function getStoredRequirementWordImportOptions() {
		try {
			if (!window.localStorage) return {};

			const raw = window.localStorage.getItem(requirementsWordImportOptionsStorageKey);
			const parsed = raw ? JSON.parse(raw) : {};
			return parsed && typeof parsed === 'object' && !Array.isArray(parsed) ? parsed : {};
		} catch {
			return {};
		}
	}

	function restoreRequirementWordImportOptions() {
		const options = getStoredRequirementWordImportOptions();

		withRequirementWordImportOptionPersistenceSuppressed(function () {
			const handling = normalizeRequirementWordImportExistingHandling(options.ExistingChapterHandling);
			const handlingRadioGroup = $('#RequirementWordImportExistingHandling').dxRadioGroup('instance');
			if (handlingRadioGroup && handling) {
				handlingRadioGroup.option('value', handling);
			}

			const changeReviewState = $('#RequirementWordImportChangeReviewState').dxCheckBox('instance');
			if (changeReviewState && typeof options.ChangeReviewState === 'boolean') {
				changeReviewState.option('value', options.ChangeReviewState);
			}

			const reviewState = $('#RequirementWordImportReviewState').dxSelectBox('instance');
			if (reviewState && isRequirementWordImportReviewStateAvailable(options.InitialReviewState)) {
				reviewState.option('value', options.InitialReviewState);
			}
		});

		updateRequirementWordImportReviewStateEnabled();
	}

	function persistRequirementWordImportOptions() {
		if (requirementsWordImportSuppressOptionPersistence) return;

		const handlingRadioGroup = $('#RequirementWordImportExistingHandling').dxRadioGroup('instance');
		const changeReviewState = $('#RequirementWordImportChangeReviewState').dxCheckBox('instance');
		const reviewState = $('#RequirementWordImportReviewState').dxSelectBox('instance');

		const options = {
			ExistingChapterHandling: handlingRadioGroup ? handlingRadioGroup.option('value') || 'IgnoreExisting' : 'IgnoreExisting',
			ChangeReviewState: changeReviewState ? changeReviewState.option('value') === true : false,
			InitialReviewState: reviewState ? reviewState.option('value') || '' : ''
		};

		try {
			if (window.localStorage) {
				window.localStorage.setItem(requirementsWordImportOptionsStorageKey, JSON.stringify(options));
			}
		} catch {
			// Browser storage can be disabled; importing should still work.
		}
	}

	function withRequirementWordImportOptionPersistenceSuppressed(action) {
		const previousValue = requirementsWordImportSuppressOptionPersistence;
		requirementsWordImportSuppressOptionPersistence = true;
		try {
			action();
		} finally {
			requirementsWordImportSuppressOptionPersistence = previousValue;
		}
	}

	function normalizeRequirementWordImportExistingHandling(value) {
		return ['IgnoreExisting', 'SkipExisting', 'OverwriteExisting'].indexOf(value) >= 0 ? value : null;
	}

	function isRequirementWordImportReviewStateAvailable(value) {
		if (!value) return false;

		const reviewState = $('#RequirementWordImportReviewState').dxSelectBox('instance');
		const dataSource = reviewState ? reviewState.option('dataSource') || [] : [];
		return Array.isArray(dataSource) &&
			dataSource.some(function (item) { return item && item.Value === value; });
	}
</script>

""");
        }
    }
}
