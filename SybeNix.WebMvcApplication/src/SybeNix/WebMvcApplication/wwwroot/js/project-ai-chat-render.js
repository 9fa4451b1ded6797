// Project AI chat page: the transcript. Each turn shows its question, its answer (or why there is none), the answer's
// sources and its suggested follow-ups; a click on a follow-up is handed to the page (project-ai-chat.js).
window.ProjectAiChatRender = (function () {
    'use strict';

    const Pending = 1, Succeeded = 2;

    function element(tag, className, text) {
        const result = document.createElement(tag);
        if (className) result.className = className;
        if (text != null) result.textContent = text;
        return result;
    }

    function turn(item, onFollowUp) {
        const article = element('article', 'project-ai-chat__turn');
        article.dataset.turnId = item.TurnId;
        article.append(element('p', 'project-ai-chat__question', item.Question));
        const answer = item.Status === Pending ? 'Waiting for the answer…'
            : item.Status === Succeeded ? item.Answer : (item.ErrorMessage || 'No answer.');
        article.append(element('div', 'project-ai-chat__answer' + (item.Status > Succeeded ? ' error' : ''), answer));
        if (item.Status === Succeeded && item.ProviderCaption) {
            article.append(element('small', 'project-ai-chat__caption', item.ProviderCaption + ' · ' + item.ModelCaption));
        }
        // The sources the answer's evidence names, each a link to its own page where it has one.
        const sources = item.Status === Succeeded && item.Evidence ? item.Evidence.Sources || [] : [];
        if (sources.length > 0) {
            const list = element('ul', 'project-ai-chat__sources');
            sources.forEach(source => {
                const entry = element(source.Url ? 'a' : 'span', null, source.DisplayName || source.SourceId);
                if (source.Url) entry.href = source.Url;
                const line = element('li');
                line.append(entry);
                list.append(line);
            });
            article.append(list);
        }
        const actions = item.Status === Succeeded && item.Evidence ? item.Evidence.SuggestedActions || [] : [];
        if (actions.length > 0) {
            const followUps = element('nav', 'project-ai-chat__follow-ups');
            followUps.setAttribute('aria-label', 'Suggested follow-ups');
            actions.forEach(action => {
                const button = element('button', 'project-ai-chat__follow-up', action.Label);
                button.type = 'button';
                button.title = action.Description || '';
                button.addEventListener('click', () => onFollowUp(item, action, article));
                followUps.append(button);
            });
            article.append(followUps);
        }
        return article;
    }

    function body() { return document.getElementById('ProjectAiChatTranscriptBody'); }

    return {
        conversation(turns, onFollowUp) {
            body().replaceChildren(...turns.map(item => turn(item, onFollowUp)));
            if (turns.length === 0) body().append(element('div', 'project-ai-chat__empty', 'Ask a question about this project.'));
        },
        add(item, onFollowUp) {
            const empty = body().querySelector('.project-ai-chat__empty');
            if (empty) empty.remove();
            body().append(turn(item, onFollowUp));
        },
        // The evidence an answer rests on (its facts and their sources), shown under the turn.
        evidence(item, article) {
            if (article.querySelector('.project-ai-chat__evidence')) return;
            const list = element('ul', 'project-ai-chat__evidence');
            (item.Evidence.Facts || []).forEach(fact => list.append(element('li', null,
                fact.Text + (fact.SourceIds.length > 0 ? ' [' + fact.SourceIds.join(', ') + ']' : ''))));
            article.append(list);
        },
        element: element
    };
})();
