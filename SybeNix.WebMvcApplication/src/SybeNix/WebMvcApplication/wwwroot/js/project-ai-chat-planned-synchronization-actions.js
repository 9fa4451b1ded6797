// Project AI chat page: planned synchronization actions; not wired in the page's plain form (see project-ai-chat.js).
