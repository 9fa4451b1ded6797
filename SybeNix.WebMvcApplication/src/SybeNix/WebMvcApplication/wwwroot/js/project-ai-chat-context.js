// Project AI chat page: the context a question is asked in, the items the page was opened for
// (?contextEntity=…&contextId=…, as a requirement chapter links it). It is sent with the question while "Client context" is checked.
window.ProjectAiChatContext = (function () {
    'use strict';

    const query = new URLSearchParams(window.location.search);
    const entities = query.getAll('contextEntity'), ids = query.getAll('contextId');
    const selection = document.getElementById('ProjectAiChatContextSelection');
    if (selection && entities.length > 0) {
        selection.textContent = 'Selection: ' + entities.map((entity, index) => entity + ' ' + (ids[index] || '')).join(', ');
    }

    return {
        envelope() {
            const attach = document.getElementById('ProjectAiChatAttachClientContextInput');
            if (entities.length === 0 || (attach && !attach.checked)) return null;
            return {
                Version: 'project-ai-context/v1',
                References: entities.map((entity, index) => ({ Entity: entity, Id: ids[index] || '', Origin: 'web-selection' }))
            };
        }
    };
})();
