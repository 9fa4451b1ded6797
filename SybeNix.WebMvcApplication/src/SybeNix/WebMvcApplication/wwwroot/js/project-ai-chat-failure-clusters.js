// Project AI chat page: failure clusters; not wired in the page's plain form (see project-ai-chat.js).
