// Project AI chat page: attachment actions; not wired in the page's plain form (see project-ai-chat.js).
