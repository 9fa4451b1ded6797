// Project AI chat page: counterfactual replays; not wired in the page's plain form (see project-ai-chat.js).
