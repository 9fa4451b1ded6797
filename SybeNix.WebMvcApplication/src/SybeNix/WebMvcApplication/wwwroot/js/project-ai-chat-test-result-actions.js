// Project AI chat page: test result actions; not wired in the page's plain form (see project-ai-chat.js).
