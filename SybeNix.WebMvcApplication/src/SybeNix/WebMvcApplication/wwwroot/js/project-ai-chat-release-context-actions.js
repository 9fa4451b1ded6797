// Project AI chat page: release context actions; not wired in the page's plain form (see project-ai-chat.js).
