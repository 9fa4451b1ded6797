// The site-wide helpers the pages' scripts call as App.…: a loading panel, the message of a failed request, downloads.
window.App = (function () {
	let loadPanel = null;

	function showLoadingPanel(message) {
		if (!loadPanel) {
			const element = $('<div>').appendTo(document.body);
			loadPanel = element.dxLoadPanel ? element.dxLoadPanel({ shading: true, showPane: true }).dxLoadPanel('instance')
				: { option() { }, show() { element.addClass('site-loading').show(); }, hide() { element.hide(); } };
		}
		loadPanel.option('message', message || '');
		loadPanel.show();
	}

	function getXHRErrorMessage(xhr) {
		const json = xhr && xhr.responseJSON;
		const message = json && (json.Message || json.message || json.error || json.title);
		return message || (xhr && (xhr.responseText || xhr.statusText)) || '';
	}

	function downloadBlob(blob, fileName) {
		const url = URL.createObjectURL(blob);
		const link = $('<a>').attr({ href: url, download: fileName || '' }).appendTo(document.body);
		link[0].click();
		link.remove();
		setTimeout(() => URL.revokeObjectURL(url), 1000);
	}

	return {
		showLoadingPanelSimple(message) { showLoadingPanel(message); },
		hideLoadingPanel() { if (loadPanel) loadPanel.hide(); },
		getXHRErrorMessage,
		handleErrorXHR(xhr) { toastr.error(getXHRErrorMessage(xhr)); },
		// Puts HTML a request answered into a container (jQuery runs the scripts it holds).
		fillHtmlIntoContainer(html, container) { $(container).html(html); },
		escapeHtml(value) { return $('<div>').text(value == null ? '' : String(value)).html().replace(/"/g, '&quot;').replace(/'/g, '&#39;'); },
		downloadBlob,
		// Fetches the file behind the loading panel, named as the server's Content-Disposition names it.
		downloadWithLoading(url, message) {
			showLoadingPanel(message);
			fetch(url, { credentials: 'same-origin' }).then(async response => {
				if (!response.ok) throw new Error((await response.text()) || response.statusText);
				const disposition = response.headers.get('Content-Disposition') || '';
				const match = /filename\*=UTF-8''([^;]+)|filename="?([^";]+)"?/i.exec(disposition);
				downloadBlob(await response.blob(), match ? decodeURIComponent(match[1] || match[2]) : '');
			}).catch(error => toastr.error(error.message)).finally(() => this.hideLoadingPanel());
		},
		// The result of a bug-tracker state refresh that could not read every issue: each issue with its message.
		showBugTrackerStatusSyncResult(data, texts) {
			const list = $('<ul class="text-start">');
			(data.Errors || []).forEach(error => list.append($('<li>').text(`${error.DisplayId}: ${error.Message}`)));
			return Swal.fire({ icon: 'warning', title: texts.completedWithErrorsTitle, html: $('<div>').append($('<p>').text(texts.errorDetailsTitle), list)[0], confirmButtonText: texts.confirmButtonText });
		},
		// A dialog over an open modal is placed inside it, so that the modal's focus trap lets its buttons be used.
		createModalAwareSwalOptions(options) {
			const modal = document.querySelector('.modal.show, .dx-overlay-wrapper .dx-popup-content');
			return modal ? Object.assign({}, options, { target: modal }) : options;
		}
	};
})();
