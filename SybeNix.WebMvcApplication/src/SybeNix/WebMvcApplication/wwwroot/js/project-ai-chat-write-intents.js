// Project AI chat page: write intents; not wired in the page's plain form (see project-ai-chat.js).
