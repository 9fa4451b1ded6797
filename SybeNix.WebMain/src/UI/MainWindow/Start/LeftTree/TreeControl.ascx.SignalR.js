// Tells the tree of changes other users made: the hub's messages are fetched from "signalr/poll" every few
// seconds; a removed or renamed node makes the tree load its nodes again.
(function () {
    var last = -1, url = (document.querySelector('a.brand') || { href: '/' }).href.replace(/start$/, '') + 'signalr/poll';
    function poll() {
        var request = new XMLHttpRequest();
        request.open('GET', url + '?since=' + last, true);
        request.onload = function () {
            if (request.status !== 200) return;
            var answer = JSON.parse(request.responseText);
            if (last >= 0 && answer.messages.length > 0 && window.MainTreeList) MainTreeList.PerformCustomCallback(JSON.stringify({ message: 'refresh' }));
            last = answer.last;
        };
        request.send();
    }
    poll();
    setInterval(poll, 5000);
})();
