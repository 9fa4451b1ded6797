// Project AI chat page: planned library actions; not wired in the page's plain form (see project-ai-chat.js).
