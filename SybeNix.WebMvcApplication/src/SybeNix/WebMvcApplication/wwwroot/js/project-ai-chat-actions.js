// Project AI chat page: project actions (prepare and commit); not wired in the page's plain form (see project-ai-chat.js).
