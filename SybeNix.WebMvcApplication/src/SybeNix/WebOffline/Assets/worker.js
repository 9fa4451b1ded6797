// Offline service worker: pages of the listed routes fall back to the offline page when the
// network fails; everything else goes to the network untouched. offlineConfig is prepended by
// the server.
const offlinePage = offlineConfig.basePath + "_offline/offline.html";
const cacheName = "garravio-offline-" + offlineConfig.version;

self.addEventListener("install", event => {
  event.waitUntil(caches.open(cacheName)
    .then(cache => cache.addAll([offlinePage, offlineConfig.basePath + "_offline/offline.js", offlineConfig.basePath + "_offline/offline.css"]))
    .then(() => self.skipWaiting()));
});

self.addEventListener("activate", event => {
  event.waitUntil(caches.keys()
    .then(keys => Promise.all(keys.filter(key => key.startsWith("garravio-offline-") && key !== cacheName).map(key => caches.delete(key))))
    .then(() => self.clients.claim()));
});

function isListedPage(url) {
  if (url.origin !== self.location.origin || !url.pathname.startsWith(offlineConfig.basePath)) return false;
  const path = url.pathname.substring(offlineConfig.basePath.length).replace(/\/+$/, "").toLowerCase();
  return offlineConfig.routes.some(route => route.path === path);
}

self.addEventListener("fetch", event => {
  const request = event.request;
  if (request.method !== "GET" || request.mode !== "navigate" || !isListedPage(new URL(request.url))) return;
  event.respondWith(fetch(request).catch(() => caches.match(offlinePage)));
});
