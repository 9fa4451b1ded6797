// The status-share dialog of the performed-tests page (StatusShareController, share/{kind}/{id}): loaded into the
// page as a modal, its link and report forms posted in place, a created link copied, its close links closing it.
(function () {
    'use strict';

    function request(url, options) {
        options = options || {};
        options.credentials = 'same-origin';
        options.headers = { 'X-Requested-With': 'XMLHttpRequest' };
        return fetch(url, options).then(function (response) {
            // A saved report answers with the shared-links page, where its notice is shown.
            if (response.redirected) { window.location.href = response.url; return null; }
            if (!response.ok) throw new Error(String(response.status));
            return response.text();
        });
    }

    function dialog() { return document.getElementById('statusShareDialog'); }

    function failed(error) {
        const element = dialog();
        window.alert((element && element.getAttribute('data-error')) || error.message);
    }

    function show(html) {
        if (html === null) return;
        const loaded = new DOMParser().parseFromString(html, 'text/html').getElementById('statusShareDialog');
        const open = dialog();
        if (!loaded) return;
        if (open) {
            open.setAttribute('data-error', loaded.getAttribute('data-error') || '');
            open.querySelector('.modal-content').replaceWith(loaded.querySelector('.modal-content'));
            return;
        }
        document.body.appendChild(loaded);
        loaded.addEventListener('hidden.bs.modal', function () { loaded.remove(); });
        bootstrap.Modal.getOrCreateInstance(loaded).show();
    }

    // url: the dialog's address (share/{kind}/{id}).
    function open(url) {
        return request(url).then(show).catch(failed);
    }

    document.addEventListener('submit', function (e) {
        const form = e.target;
        // The file export answers with the file itself, which the browser downloads.
        if (!form.closest('#statusShareDialog') || /\/file\//.test(form.action)) return;
        e.preventDefault();
        const saving = dialog().querySelector('[data-share-saving]');
        if (saving) saving.hidden = false;
        request(form.action, { method: 'POST', body: new FormData(form) }).then(show).catch(failed);
    });

    document.addEventListener('click', function (e) {
        const element = dialog();
        if (!element) return;
        if (e.target.closest('#statusShareDialog [data-share-close]')) {
            e.preventDefault();
            bootstrap.Modal.getOrCreateInstance(element).hide();
            return;
        }
        const primary = e.target.closest('#statusSharePrimary');
        const link = element.querySelector('#statusShareLink');
        if (primary && !primary.getAttribute('form') && link) {
            e.preventDefault();
            const url = new URL(link.value, window.location.href).href;
            navigator.clipboard.writeText(url).then(function () { primary.textContent = primary.getAttribute('data-copied'); });
        }
    });

    window.statusShare = { open: open };
})();
