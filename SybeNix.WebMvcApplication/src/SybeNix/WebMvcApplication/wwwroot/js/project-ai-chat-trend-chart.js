// Project AI chat page: trend charts; not wired in the page's plain form (see project-ai-chat.js).
