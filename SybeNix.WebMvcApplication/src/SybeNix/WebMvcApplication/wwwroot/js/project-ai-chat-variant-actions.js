// Project AI chat page: test variant actions; not wired in the page's plain form (see project-ai-chat.js).
