namespace SybeNix.Runtime.Code.BusinessLogic.Reviews
{
    /// <summary>
    /// The e-mail sent when a review item changes from one state to another.
    /// </summary>
    public class ReviewTriggerEMailInfo
    {
        public ReviewItemState FromState { get; set; }
        public ReviewItemState ToState { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }
    }
}
