/*
 * Writes browser JavaScript into the page as plain text; the script manages the image chosen for a
 * test result in either the create form or the edit form, picked by an isCreate flag. An image
 * comes from an uploaded file, which FileReader turns into a base64 data URL, or from a
 * predefined-image button's data-image-url. Both sources must pass the same data-URL pattern
 * before they are stored. The choice is held in shared page variables: one data URL for create,
 * and for edit a data URL plus a clear flag. After each change the script refreshes the preview,
 * the pressed state of the predefined buttons, and that form's save button.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_ProjectTestResults_Partials_IndexScriptsImageEditingPartial), @"mvc.1.0.view", @"/Areas/Project/Views/ProjectTestResults/Partials/IndexScriptsImageEditingPartial.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Authorization;
    using System.Net.Http.Headers;
    using Newtonsoft.Json.Linq;
    using DevExpress.Drawing;
    using DevExpress.Printing;
    using DevExpress.Docs;
    using DevExpress.Pdf;
    using DevExpress.Spreadsheet;
    using SybeNix.Runtime;
    using Microsoft.AspNetCore.Razor.Hosting;
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"f3a8f22e79fe9b968a7868f0d9e6235acf57c214974a220fd1823d490456eb3c", @"/Areas/Project/Views/ProjectTestResults/Partials/IndexScriptsImageEditingPartial.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"3078b4d3fac0bca2fe9c0436bb317b8d67172095a11579d66bde58b6734fe1a7", @"/Areas/Project/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Project/Views/ProjectTestResults/Partials/IndexScriptsImageEditingPartial.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Areas_Project_Views_ProjectTestResults_Partials_IndexScriptsImageEditingPartial : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #line default
        #line hidden
        #pragma warning disable 1998
        /// <summary>
        /// The script is written in several WriteLiteral chunks that are sent back to back. A split
        /// can fall inside a JavaScript string or identifier, so the chunks only form valid script
        /// when all of them are written in this order.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // resetProjectTestResultImageState discards any pending image. For edit it also sets
            // the clear flag back to false, so the stored image counts as unchanged. The preview
            // then shows imageSrc, or the placeholder when imageSrc is empty.
            WriteLiteral(@"		function resetProjectTestResultImageState(isCreate, imageSrc) {
			if (isCreate) {
				projectTestResultCreateImageDataUrl = null;
			} else {
				projectTestResultImageDataUrl = null;
				projectTestResultClearImage = false;
			}

			clearProjectTestResultPredefinedImageSelection(isCreate);
			resetProjectTestResultImageInput(isCreate);
			setProjectTestResultImagePreview(isCreate, imageSrc || '');
		}

		function resetProjectTestResultImageInput(isCreate) {
			const input = document.getElementById(isCreate
				? 'ProjectTestResultCreateImageFileInput'
				: 'ProjectTestResultImageFileInput');
			if (input) {
				input.value = '';
			}
		}

		function setProjectTestResultImagePreview(isCreate, imageSrc) {
			const image = document.getElementById(isCreate
				? 'ProjectTestResultCreateImagePreview'
				: 'ProjectTestResultImagePreview');
			const placeholder = document.getElementById(isCreate
				? 'ProjectTestResultCreateImagePlaceholder'
				: 'ProjectTestResultImagePlaceholder");
            // The preview returns quietly when either element is missing. With no source it
            // removes the src attribute and does not set it to an empty string, then hides the
            // image. clearProjectTestResultImage does nothing while busy or without manage rights.
            // For edit it sets the clear flag to true, which separates "remove the image" from a
            // null data URL that means "no change".
            WriteLiteral(@"');

			if (!image || !placeholder) return;

			if (imageSrc) {
				image.src = imageSrc;
				image.classList.remove('d-none');
				placeholder.classList.add('d-none');
			} else {
				image.removeAttribute('src');
				image.classList.add('d-none');
				placeholder.classList.remove('d-none');
			}
		}

		function clearProjectTestResultImage(isCreate) {
			if (projectTestResultsIsBusy || !projectTestResultsCanManage) return;

			if (isCreate) {
				projectTestResultCreateImageDataUrl = null;
			} else {
				projectTestResultImageDataUrl = null;
				projectTestResultClearImage = true;
			}

			clearProjectTestResultPredefinedImageSelection(isCreate);
			resetProjectTestResultImageInput(isCreate);
			setProjectTestResultImagePreview(isCreate, '');
			if (isCreate) {
				updateProjectTestResultCreateSaveButtonState();
			} else {
				updateProjectTestResultBasicsSaveButtonState();
			}
		}

		function selectProjectTestResultPredefinedImage(button, isCreate) {
			if (projectTest");
            // A missing button or dataset gives '', which fails the pattern and shows the
            // invalid-image error. The file input is emptied so a file chosen earlier does not
            // stay visible next to the predefined choice. The selection is cleared before the
            // clicked button is marked, so at most one button per form is pressed.
            WriteLiteral(@"ResultsIsBusy || !projectTestResultsCanManage) return;

			const imageDataUrl = button && button.dataset ? button.dataset.imageUrl || '' : '';
			if (!isProjectTestResultAcceptedImageDataUrl(imageDataUrl)) {
				showProjectTestResultError(projectTestResultsImageInvalidMessage);
				return;
			}

			if (isCreate) {
				projectTestResultCreateImageDataUrl = imageDataUrl;
			} else {
				projectTestResultImageDataUrl = imageDataUrl;
				projectTestResultClearImage = false;
			}

			resetProjectTestResultImageInput(isCreate);
			setProjectTestResultImagePreview(isCreate, imageDataUrl);
			selectProjectTestResultPredefinedImageButton(button, isCreate);
			if (isCreate) {
				updateProjectTestResultCreateSaveButtonState();
			} else {
				updateProjectTestResultBasicsSaveButtonState();
			}
		}

		function selectProjectTestResultPredefinedImageButton(button, isCreate) {
			clearProjectTestResultPredefinedImageSelection(isCreate);
			if (button) {
				button.classList.add('is-selected');
");
            // Buttons are found through data-project-test-result-predefined-image="create" or
            // "edit", so clearing one form never touches the other. Each doubled quote in this
            // text is sent as a single quote. readProjectTestResultImageFile empties the input
            // when busy or without manage rights, so the file does not appear as selected. Only
            // the first file is used. Empty files are rejected, and so are files larger than
            // projectTestResultsImageMaxBytes: with a limit of 2000000, a file of 2000000 bytes
            // passes and one of 2000001 bytes is rejected.
            WriteLiteral(@"				button.setAttribute('aria-pressed', 'true');
			}
		}

		function clearProjectTestResultPredefinedImageSelection(isCreate) {
			const scope = isCreate ? 'create' : 'edit';
			document
				.querySelectorAll(`[data-project-test-result-predefined-image=""${scope}""]`)
				.forEach(function (button) {
					button.classList.remove('is-selected');
					button.setAttribute('aria-pressed', 'false');
				});
		}

		function readProjectTestResultImageFile(input, isCreate) {
			if (projectTestResultsIsBusy || !projectTestResultsCanManage) {
				resetProjectTestResultImageInput(isCreate);
				return;
			}

			const file = input.files && input.files.length > 0 ? input.files[0] : null;
			if (!file) return;

			if (!isProjectTestResultAcceptedImageFile(file) ||
			    file.size <= 0 ||
			    file.size > projectTestResultsImageMaxBytes) {
				resetProjectTestResultImageInput(isCreate);
				showProjectTestResultError(projectTestResultsImageInvalidMessage);
				return;
			}

			const reader ");
            // onload runs later, so shared state changes only after the read succeeds. The data
            // URL is checked again because the file check accepts a file by extension alone. For
            // example, photo.png with type text/plain gets past that check, but its data URL
            // starts with data:text/plain and is rejected here.
            WriteLiteral(@"= new FileReader();
			reader.onload = function (event) {
				const imageDataUrl = event.target && typeof event.target.result === 'string'
					? event.target.result
					: '';

				if (!isProjectTestResultAcceptedImageDataUrl(imageDataUrl)) {
					resetProjectTestResultImageInput(isCreate);
					showProjectTestResultError(projectTestResultsImageInvalidMessage);
					return;
				}

				if (isCreate) {
					projectTestResultCreateImageDataUrl = imageDataUrl;
				} else {
					projectTestResultImageDataUrl = imageDataUrl;
					projectTestResultClearImage = false;
				}

				clearProjectTestResultPredefinedImageSelection(isCreate);
				setProjectTestResultImagePreview(isCreate, imageDataUrl);
				if (isCreate) {
					updateProjectTestResultCreateSaveButtonState();
				} else {
					updateProjectTestResultBasicsSaveButtonState();
				}
			};
			reader.onerror = function () {
				resetProjectTestResultImageInput(isCreate);
				showProjectTestResultError(projectTestResultsImageInvalidMe");
            // The file check accepts a listed MIME type and otherwise falls back to the file
            // extension, both compared in lower case. The data-URL pattern is anchored at the
            // start, ignores case and requires ";base64,". So "data:image/PNG;base64,..." passes,
            // while "data:image/svg+xml;base64,..." and non-base64 URLs fail.
            WriteLiteral(@"ssage);
			};
			reader.readAsDataURL(file);
		}

		function isProjectTestResultAcceptedImageFile(file) {
			const contentType = (file.type || '').toLowerCase();
			if (['image/bmp', 'image/gif', 'image/jpeg', 'image/jpg', 'image/png', 'image/x-ms-bmp'].includes(contentType)) {
				return true;
			}

			const fileName = (file.name || '').toLowerCase();
			return ['.bmp', '.gif', '.jpeg', '.jpg', '.png'].some(function (extension) {
				return fileName.endsWith(extension);
			});
		}

		function isProjectTestResultAcceptedImageDataUrl(imageDataUrl) {
			return /^data:image\/(bmp|gif|jpeg|jpg|png|x-ms-bmp);base64,/i.test(imageDataUrl || '');
		}
");
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// Razor sets these injected helpers before ExecuteAsync runs. The script output of this
        /// page does not read any of them.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IAuthorizationService AuthorizationService { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<dynamic> Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
