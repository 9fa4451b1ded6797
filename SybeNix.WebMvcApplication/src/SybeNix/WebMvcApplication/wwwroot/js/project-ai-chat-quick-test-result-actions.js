// Project AI chat page: quick test result actions; not wired in the page's plain form (see project-ai-chat.js).
