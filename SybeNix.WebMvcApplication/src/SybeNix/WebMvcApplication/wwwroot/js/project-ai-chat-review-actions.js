// Project AI chat page: review actions; not wired in the page's plain form (see project-ai-chat.js).
