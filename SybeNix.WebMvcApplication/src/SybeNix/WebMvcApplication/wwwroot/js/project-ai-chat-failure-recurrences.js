// Project AI chat page: failure recurrences; not wired in the page's plain form (see project-ai-chat.js).
