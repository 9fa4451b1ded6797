// Project AI chat page: change intelligence actions; not wired in the page's plain form (see project-ai-chat.js).
