// Project AI chat page: defect link actions; not wired in the page's plain form (see project-ai-chat.js).
