// Project AI chat page: knowledge guideline actions; not wired in the page's plain form (see project-ai-chat.js).
