// Project AI chat page: answer passports; not wired in the page's plain form (see project-ai-chat.js).
