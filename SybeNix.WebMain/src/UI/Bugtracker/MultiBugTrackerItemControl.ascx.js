// The "Add a note" link of an issue in the result's list: the note is added to that issue (the link names it).
function OnBugTicketUpdateClick(id) {
    var link = document.querySelector('a[data-bug="' + id + '"]');
    performTests.addBug(false, parseInt(link.getAttribute('data-issue'), 10));
}
