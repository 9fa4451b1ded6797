// Project AI chat page: question packs. A pack's button runs the pack (read-only project queries, no provider call) and
// shows each step's tables and message in the transcript.
(function () {
    'use strict';

    function table(result, element) {
        const grid = element('table', 'grid');
        const head = grid.createTHead().insertRow();
        result.Columns.forEach(column => head.append(element('th', null, column.DisplayName)));
        const rows = grid.createTBody();
        result.Rows.forEach(row => {
            const line = rows.insertRow();
            result.Columns.forEach(column => line.append(element('td', null, row.Values[column.Name])));
        });
        return grid;
    }

    document.querySelectorAll('.project-ai-chat__question-pack .project-ai-chat__prompt[data-prompt]').forEach(button =>
        button.addEventListener('click', async () => {
            const api = window.ProjectAiChatApi, element = window.ProjectAiChatRender.element;
            const answer = await api.runQuestionPack(button.dataset.prompt);
            const article = element('article', 'project-ai-chat__turn');
            if (!answer.ok) {
                article.append(element('div', 'project-ai-chat__answer error', api.message(answer)));
            } else {
                article.append(element('p', 'project-ai-chat__question', answer.data.Title));
                answer.data.Steps.forEach(step => {
                    article.append(element('h3', null, step.Title));
                    step.Tables.forEach(result => article.append(table(result, element)));
                    if (step.Message) article.append(element('p', null, step.Message));
                });
            }
            document.getElementById('ProjectAiChatTranscriptBody').append(article);
            article.scrollIntoView();
        }));
})();
