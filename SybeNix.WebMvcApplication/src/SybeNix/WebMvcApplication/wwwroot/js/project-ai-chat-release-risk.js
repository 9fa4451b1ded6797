// Project AI chat page: release risk reports; not wired in the page's plain form (see project-ai-chat.js).
