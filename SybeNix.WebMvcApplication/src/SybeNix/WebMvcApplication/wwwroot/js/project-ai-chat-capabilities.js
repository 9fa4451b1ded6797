// Project AI chat page: capability switches; not wired in the page's plain form (see project-ai-chat.js).
