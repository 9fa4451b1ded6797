// Project AI chat page: requirement Word import; not wired in the page's plain form (see project-ai-chat.js).
