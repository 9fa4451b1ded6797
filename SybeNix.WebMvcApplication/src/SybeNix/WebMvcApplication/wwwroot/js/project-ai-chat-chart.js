// Project AI chat page: chart results; not wired in the page's plain form (see project-ai-chat.js).
