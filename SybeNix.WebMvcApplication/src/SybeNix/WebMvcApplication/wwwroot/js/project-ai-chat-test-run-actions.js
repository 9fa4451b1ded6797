// Project AI chat page: test run actions; not wired in the page's plain form (see project-ai-chat.js).
