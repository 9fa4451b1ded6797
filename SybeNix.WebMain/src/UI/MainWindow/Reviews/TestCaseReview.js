// The reviews page: a test case picked from the list is shown with the review form; saving sends the comment and
// the chosen state to the form's callback.
var reviews = {
    id: 0,
    select: function (id) { reviews.id = id; DetailsTopPanel.PerformCallback(String(id)); },
    loaded: function () { ReviewComment.SetEnabled(true); ReviewStatus.SetEnabled(true); ReviewSave.SetEnabled(true); },
    save: function () {
        ReviewCallback.PerformCallback(JSON.stringify({ comment: ReviewComment.GetText(), status: ReviewStatus.GetValue(), testCaseID: reviews.id }));
    }
};
