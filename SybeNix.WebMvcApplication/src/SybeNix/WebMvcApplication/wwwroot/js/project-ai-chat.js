// Project AI chat page: the composer (a question is posted to the chat's API and its answer polled until it is there),
// prompt templates, the conversations (open, new, search, rename, delete), follow-ups and the page's expand/collapse toggles.
(function () {
    'use strict';

    const api = window.ProjectAiChatApi, render = window.ProjectAiChatRender;
    const byId = id => document.getElementById(id);
    const input = byId('ProjectAiChatMessageInput'), status = byId('ProjectAiChatStatus'), submit = byId('ProjectAiChatSubmitButton');
    const picker = byId('ProjectAiChatConversationPicker');
    const SuggestedActionOrigin = 3, Local = 1, Navigation = 2, ProviderQuestion = 3, WorkbenchAction = 5;
    const sent = [];
    let chatId = null, busy = false, position = 0;

    function showStatus(text, isError) {
        status.textContent = text;
        status.classList.toggle('error', !!isError);
        if (isError) toastr.error(text);
    }

    function markActive(id) {
        if (picker && id) picker.value = id;
        document.querySelectorAll('.project-ai-chat__history-item').forEach(item =>
            item.classList.toggle('project-ai-chat__history-item--active', item.dataset.conversationId === id));
    }

    async function load(id) {
        chatId = id || null;
        markActive(chatId);
        if (!chatId) {
            render.conversation([], followUp);
            return showStatus('New conversation.');
        }
        showStatus('Loading chat...');
        const answer = await api.chat(chatId);
        if (!answer.ok) return showStatus(api.message(answer), true);
        render.conversation(answer.data.Turns, followUp);
        showStatus(answer.data.Title);
    }

    async function ask(message, origin) {
        if (busy) return;
        busy = true;
        submit.disabled = true;
        try {
            showStatus('Sending...');
            const submitted = await api.submit(Object.assign(
                { ChatId: chatId, Message: message, Context: window.ProjectAiChatContext.envelope() }, origin));
            if (!submitted.ok) return showStatus(api.message(submitted), true);
            const chat = submitted.data.Chat;
            if (picker && !picker.querySelector('option[value="' + chat.ChatId + '"]')) picker.prepend(new Option(chat.Title, chat.ChatId));
            chatId = chat.ChatId;
            markActive(chatId);
            position = sent.push(message);
            input.value = '';
            updateCounter();
            render.add(submitted.data.Turn, followUp);
            showStatus('Waiting for the answer...');
            let result;
            do {
                await new Promise(resolve => setTimeout(resolve, 1000));
                result = await api.result(submitted.data.ExecutionId);
            } while (result.status === 202);
            await load(chatId);
            if (!result.ok) showStatus(api.message(result), true);
        } finally {
            busy = false;
            submit.disabled = false;
        }
    }

    // A follow-up question is asked as a new turn of this chat that names the answer and the action it came from.
    async function followUp(item, action, article) {
        if (action.Mode === ProviderQuestion) {
            return ask(action.Arguments.question, { ParentTurnId: item.TurnId, OriginKind: SuggestedActionOrigin, SuggestedActionId: action.ActionId });
        }
        if (action.Mode === Local) return render.evidence(item, article);
        if (action.Mode === Navigation) {
            const reference = item.Evidence.Context && item.Evidence.Context.References[Number(action.Arguments.contextReferenceIndex || 0)];
            if (reference && reference.Url) window.location.href = reference.Url;
            return;
        }
        if (action.Mode === WorkbenchAction) {
            const answer = await api.suggestedAction(chatId, item.TurnId, action.ActionId);
            const url = answer.ok && answer.data && (answer.data.destinationUrl || answer.data.url);
            if (url) window.location.href = url; else showStatus(api.message(answer), true);
        }
    }

    function updateCounter() { byId('ProjectAiChatCounter').textContent = input.value.length + ' chars'; }

    function fill(prompt) {
        input.value = prompt;
        updateCounter();
        input.focus();
    }

    byId('ProjectAiChatComposer').addEventListener('submit', event => {
        event.preventDefault();
        // An empty question is sent too: the API refuses it, and its message is shown.
        ask(input.value);
    });
    input.addEventListener('input', updateCounter);

    const presets = byId('ProjectAiChatPromptPresetSelect');
    presets.addEventListener('change', () => {
        byId('ProjectAiChatPromptPresetDescription').textContent = presets.selectedOptions[0].dataset.description || '';
    });
    byId('ProjectAiChatInsertPromptPresetButton').addEventListener('click', () => fill(presets.value));
    document.querySelectorAll('.project-ai-chat__prompt[data-prompt]').forEach(button => {
        if (!button.closest('.project-ai-chat__question-pack')) button.addEventListener('click', () => fill(button.dataset.prompt));
    });

    // Input history: the questions sent from this page, stepped back and forward into the prompt box.
    byId('ProjectAiChatHistoryBackButton').addEventListener('click', () => { if (position > 0) fill(sent[--position]); });
    byId('ProjectAiChatHistoryForwardButton').addEventListener('click', () => {
        position = Math.min(position + 1, sent.length);
        fill(sent[position] || '');
    });
    byId('ProjectAiChatHistoryClearButton').addEventListener('click', () => { sent.length = position = 0; });

    // Expand and collapse: each toggle button shows or hides the part it controls.
    const stateTexts = { Expand: 'Collapse', Collapse: 'Expand', Show: 'Hide', Hide: 'Show', Hidden: 'Shown', Shown: 'Hidden' };
    document.querySelectorAll('.project-ai-chat button[aria-expanded][aria-controls]').forEach(button => button.addEventListener('click', () => {
        const part = byId(button.getAttribute('aria-controls'));
        part.hidden = !part.hidden;
        button.setAttribute('aria-expanded', String(!part.hidden));
        const state = button.querySelector('[class$="-state"]');
        if (state) state.textContent = stateTexts[state.textContent.trim()] || state.textContent;
    }));
    byId('ProjectAiChatOpenThreadsButton').addEventListener('click', () => { byId('ProjectAiChatThreadPanel').hidden = false; });
    byId('ProjectAiChatCloseThreadsButton').addEventListener('click', () => { byId('ProjectAiChatThreadPanel').hidden = true; });

    // Conversations: the picker and the history list open one, "New" starts one, the search filters the list by title.
    if (picker) {
        picker.addEventListener('change', () => load(picker.value));
        byId('ProjectAiChatNewConversationButton').addEventListener('click', () => load(null));
        byId('ProjectAiChatHistorySearchInput').addEventListener('input', event => {
            const text = event.target.value.trim().toLowerCase();
            document.querySelectorAll('.project-ai-chat__history-item').forEach(item => {
                item.hidden = !item.querySelector('.project-ai-chat__history-item-title').textContent.toLowerCase().includes(text);
            });
        });
        document.querySelectorAll('.project-ai-chat__history-item').forEach(item => {
            const id = item.dataset.conversationId, title = item.querySelector('.project-ai-chat__history-item-title');
            const titleInput = item.querySelector('.project-ai-chat__history-item-title-input');
            const on = (name, handler) => item.querySelector('.project-ai-chat__history-item-' + name).addEventListener('click', handler);
            on('main', () => load(id));
            on('action--rename', () => item.classList.add('project-ai-chat__history-item--renaming'));
            on('action--cancel', () => item.classList.remove('project-ai-chat__history-item--renaming'));
            on('action--save', async () => {
                const answer = await api.rename(id, titleInput.value);
                if (!answer.ok) return showStatus(api.message(answer), true);
                title.textContent = picker.querySelector('option[value="' + id + '"]').text = titleInput.value.trim();
                item.classList.remove('project-ai-chat__history-item--renaming');
            });
            on('action--delete', async () => {
                if (!window.confirm('Delete the conversation "' + title.textContent + '"?')) return;
                const answer = await api.remove(id);
                if (!answer.ok) return showStatus(api.message(answer), true);
                item.remove();
                picker.querySelector('option[value="' + id + '"]').remove();
                if (chatId === id) load(null);
            });
        });
    }

    load(picker ? picker.value : null);
})();
