// Project AI chat page: AI investigations; not wired in the page's plain form (see project-ai-chat.js).
