// Project AI chat page: quality lenses; not wired in the page's plain form (see project-ai-chat.js).
