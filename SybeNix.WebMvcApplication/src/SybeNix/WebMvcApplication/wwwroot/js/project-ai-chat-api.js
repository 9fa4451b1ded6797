// Project AI chat page: the JSON calls of the chat's API under the page's own address (/project/ai-chat), posted with
// the page's anti-forgery token. Each call answers { ok, status, data }.
window.ProjectAiChatApi = (function () {
    'use strict';

    const base = window.location.pathname.replace(/\/+$/, '');

    async function send(method, path, body) {
        const token = document.querySelector('#ProjectAiChatAntiForgeryForm [name=__RequestVerificationToken]').value;
        const response = await fetch(base + path, {
            method: method,
            credentials: 'same-origin',
            headers: method === 'GET' ? {} : { 'Content-Type': 'application/json', 'RequestVerificationToken': token },
            body: body === undefined ? undefined : JSON.stringify(body)
        });
        let data = null;
        try { data = await response.json(); } catch (error) { data = null; }
        return { ok: response.ok, status: response.status, data: data };
    }

    return {
        submit: request => send('POST', '/submit', request),
        result: executionId => send('GET', '/executions/' + executionId + '/result'),
        chat: chatId => send('GET', '/chats/' + chatId),
        rename: (chatId, title) => send('POST', '/chats/' + chatId + '/rename', { Title: title }),
        remove: chatId => send('DELETE', '/chats/' + chatId),
        suggestedAction: (chatId, turnId, actionId) => send('POST', '/suggested-action?chatId=' + chatId + '&turnId=' + turnId
            + '&actionId=' + encodeURIComponent(actionId)),
        runQuestionPack: packId => send('POST', '/question-packs/run', { PackId: packId }),
        // The message of a refused call, as the API words it.
        message: answer => (answer.data && (answer.data.message || answer.data.errorMessage || answer.data.error))
            || 'The request failed (HTTP ' + answer.status + ').'
    };
})();
