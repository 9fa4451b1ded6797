// Project AI chat page: requirement actions; not wired in the page's plain form (see project-ai-chat.js).
