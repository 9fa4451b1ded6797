// Project AI chat page: attribute actions; not wired in the page's plain form (see project-ai-chat.js).
