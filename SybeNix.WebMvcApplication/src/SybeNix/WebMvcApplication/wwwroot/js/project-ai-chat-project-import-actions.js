// Project AI chat page: project import actions; not wired in the page's plain form (see project-ai-chat.js).
