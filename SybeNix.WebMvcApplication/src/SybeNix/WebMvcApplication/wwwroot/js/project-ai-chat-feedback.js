// Project AI chat page: answer feedback; not wired in the page's plain form (see project-ai-chat.js).
