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

        public object Clone() => MemberwiseClone();

        /// <summary>Takes over the other's states and texts; it has no attributes to materialize.</summary>
        public void CopyFrom(ReviewTriggerEMailInfo source, Attributes.AttributeMaterialization attributeMaterialization)
        {
            FromState = source.FromState;
            ToState = source.ToState;
            Subject = source.Subject;
            Content = source.Content;
        }
    }
}
