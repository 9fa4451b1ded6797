// Project AI chat page: user actions; not wired in the page's plain form (see project-ai-chat.js).
