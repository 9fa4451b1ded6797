// Project AI chat page: user group actions; not wired in the page's plain form (see project-ai-chat.js).
