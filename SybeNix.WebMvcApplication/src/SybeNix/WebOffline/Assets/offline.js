// Offline page script: shows the texts of the chosen language and reloads the page once the
// server answers its probe again.
(function () {
  const script = document.querySelector("script[data-garravio-offline]");
  const config = JSON.parse(script.getAttribute("data-garravio-offline"));
  const messages = config.Messages[config.Language] || config.Messages.en;
  document.documentElement.setAttribute("data-theme", config.Theme);
  document.querySelectorAll("[data-offline-text]").forEach(element => {
    const text = messages[element.getAttribute("data-offline-text")];
    if (text) element.textContent = text;
  });

  function status(key) {
    const element = document.getElementById("garravio-offline-status");
    if (element) element.textContent = messages[key] || "";
  }

  function check() {
    status("Checking");
    return fetch(config.PathBase + "_offline/probe", { cache: "no-store" })
      .then(response => response.ok ? response.json() : null)
      .then(body => {
        if (body && body.marker === "garravio-web-available-v1") {
          status("Recovered");
          location.reload();
        } else {
          status("Unavailable");
        }
      })
      .catch(() => status("Unavailable"));
  }

  document.addEventListener("DOMContentLoaded", () => {
    const retry = document.getElementById("garravio-offline-retry");
    if (retry) retry.addEventListener("click", check);
    if (document.body.hasAttribute("data-offline-fallback")) setInterval(check, 15000);
  });
})();
