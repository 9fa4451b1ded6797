// Project AI chat page: object permission actions; not wired in the page's plain form (see project-ai-chat.js).
