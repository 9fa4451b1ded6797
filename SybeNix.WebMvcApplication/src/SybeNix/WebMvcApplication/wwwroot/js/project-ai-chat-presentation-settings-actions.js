// Project AI chat page: presentation settings actions; not wired in the page's plain form (see project-ai-chat.js).
