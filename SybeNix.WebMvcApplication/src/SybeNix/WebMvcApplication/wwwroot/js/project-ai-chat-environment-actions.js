// Project AI chat page: environment actions; not wired in the page's plain form (see project-ai-chat.js).
