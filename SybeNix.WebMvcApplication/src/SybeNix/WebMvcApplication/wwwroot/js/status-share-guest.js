// The shared status page (StatusShareGuestController): hands the link's secret, which travels in its fragment
// (#s=…) and so stays in the browser, over to the exchange form once. A file, as the page's security header
// allows scripts from this origin only.
(function () {
    'use strict';
    const secret = new URLSearchParams(location.hash.slice(1)).get('s');
    const form = document.getElementById('StatusShareExchange');
    if (secret && form) {
        form.elements.secret.value = secret;
        history.replaceState(null, '', location.pathname);
        form.submit();
    }
})();
