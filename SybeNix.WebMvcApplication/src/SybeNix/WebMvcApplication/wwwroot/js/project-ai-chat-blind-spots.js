// Project AI chat page: blind-spot reports; not wired in the page's plain form (see project-ai-chat.js).
