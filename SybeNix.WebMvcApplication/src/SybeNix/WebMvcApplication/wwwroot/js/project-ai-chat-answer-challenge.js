// Project AI chat page: answer challenge; not wired in the page's plain form (see project-ai-chat.js).
