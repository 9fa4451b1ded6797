// The attachment preview's renderer (ZetaFilePreviewRenderer), which _AttachmentPreviewModalScriptPartial calls: a file
// preview as the server describes it (FilePreviewResponse: text, table, archive, image, video, audio, pdf; an office
// document's PDF or its fallback preview; a page) in the dialog's content element, else a message and the download link.
(function () {
    function create(tag, properties, children) {
        const element = Object.assign(document.createElement(tag), properties || {});
        if (children) element.append(...children);
        return element;
    }
    // Only this server's addresses (and, for pictures, data: images) are shown or offered.
    function safeUrl(url, allowData) {
        if (!url) return null;
        if (allowData && /^data:image\//i.test(url)) return url;
        try {
            const parsed = new URL(url, window.location.href);
            return parsed.origin === window.location.origin ? parsed.href : null;
        } catch {
            return null;
        }
    }
    function message(container, text) {
        container.replaceChildren(create('p', { textContent: text }));
    }
    function fallback(container, item, labels, text) {
        message(container, text || labels.unavailable);
        const href = item && safeUrl(item.downloadUrl || item.previewUrl);
        if (href) container.append(create('p', {}, [create('a', { href: href, download: item.fileName || '', textContent: labels.download })]));
    }
    function table(rows, head) {
        const body = rows.map(row => create('tr', {}, row.map(cell => create('td', { textContent: cell ?? '' }))));
        return create('div', { className: 'zt-preview-table' }, [create('table', { className: 'grid' }, [
            create('thead', {}, head ? [create('tr', {}, head.map(cell => create('th', { textContent: cell })))] : []), create('tbody', {}, body)])]);
    }
    function note(container, doc, labels) {
        if (doc.truncated) container.append(create('p', { textContent: doc.tail ? labels.tail : labels.truncated }));
    }
    function render(container, doc, item, labels, signal) {
        if (!doc) return fallback(container, item, labels);
        if (doc.preview) return render(container, doc.preview, item, labels, signal);
        if (doc.mode === 'office') return window.ZetaOfficePdfViewer.show(container, safeUrl(doc.previewUrl), item, labels, signal);
        const contentUrl = safeUrl(doc.contentUrl || item.previewUrl, doc.kind === 'image');
        switch (doc.kind) {
            case 'image':
                return contentUrl ? container.replaceChildren(create('img', { src: contentUrl, alt: item.fileName || labels.images })) : fallback(container, item, labels);
            case 'video':
            case 'audio':
                return contentUrl ? container.replaceChildren(create(doc.kind, { src: contentUrl, controls: true })) : fallback(container, item, labels);
            case 'pdf':
                return contentUrl ? window.ZetaOfficePdfViewer.show(container, contentUrl, item, labels, signal) : fallback(container, item, labels);
            case 'html':
                return contentUrl ? container.replaceChildren(create('iframe', { className: 'zt-preview-html', src: contentUrl, sandbox: '' })) : fallback(container, item, labels);
            case 'text':
                container.replaceChildren(create('pre', { textContent: doc.text || labels.empty }));
                return note(container, doc, labels);
            case 'table':
            case 'archive': {
                const sheets = doc.sheets || [];
                container.replaceChildren(...sheets.flatMap(sheet => [
                    ...(sheet.Name || sheet.name ? [create('h3', { textContent: labels.sheet + ': ' + (sheet.Name || sheet.name) })] : []),
                    table(sheet.Rows || sheet.rows || [], doc.kind === 'archive' ? [labels.archiveName, labels.archiveSize] : null)]));
                if (!sheets.length) message(container, labels.empty);
                return note(container, doc, labels);
            }
            default:
                return fallback(container, item, labels);
        }
    }
    window.ZetaFilePreviewRenderer = {
        safeUrl: safeUrl,
        render: render,
        message: message,
        fallback: fallback,
        dispose: function (container) {
            (container.ztObjectUrls || []).forEach(url => URL.revokeObjectURL(url));
            container.ztObjectUrls = [];
        },
        // The pictures of rich texts open in the preview on a click (the preview's own click handler); they show it.
        observeRichImages: function (labels) {
            const mark = root => root.querySelectorAll('.contains-prosa img').forEach(image => {
                image.style.cursor = 'zoom-in';
                image.title = image.title || labels.images;
            });
            mark(document);
            new MutationObserver(records => records.forEach(record => record.addedNodes.forEach(node => node.nodeType === 1 && mark(node))))
                .observe(document.body, { childList: true, subtree: true });
        }
    };
})();
