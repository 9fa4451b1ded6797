// Project AI chat page: environment policy actions; not wired in the page's plain form (see project-ai-chat.js).
