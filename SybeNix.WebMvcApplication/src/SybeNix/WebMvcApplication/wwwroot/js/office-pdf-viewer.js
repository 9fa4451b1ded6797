// The attachment preview's PDF viewer (ZetaOfficePdfViewer): a PDF (an attachment's, or an office document converted
// by the server) fetched and shown by the browser's own viewer from a local copy, since the server sends previews
// sandboxed, where the browser shows no PDF.
(function () {
    window.ZetaOfficePdfViewer = {
        show: function (container, url, item, labels, signal) {
            window.ZetaFilePreviewRenderer.message(container, labels.loading);
            return fetch(url, { signal: signal, credentials: 'same-origin', cache: 'no-store' })
                .then(response => {
                    if (!response.ok) throw new Error(`PDF HTTP ${response.status}`);
                    return response.blob();
                })
                .then(blob => {
                    if (blob.type && blob.type !== 'application/pdf') {
                        // The server answers a document it cannot convert with its fallback preview.
                        return blob.text().then(text => window.ZetaFilePreviewRenderer.render(container, JSON.parse(text), item, labels, signal));
                    }
                    const local = URL.createObjectURL(new Blob([blob], { type: 'application/pdf' }));
                    container.ztObjectUrls = [...(container.ztObjectUrls || []), local];
                    container.replaceChildren(Object.assign(document.createElement('iframe'),
                        { className: 'zt-office-pdf-viewer', src: local, title: item.fileName || labels.officeFallback }));
                });
        }
    };
})();
