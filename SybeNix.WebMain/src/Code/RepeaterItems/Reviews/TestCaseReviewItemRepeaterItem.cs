/*
 * Presents a review item to a repeater: test case ID, review date, reviewing user ID and comment.
 * Also provides a typed collection.
 */
using System;
using SybeNix.WebMain.Code.RepeaterItems.Base;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using System.Collections.Generic;

namespace SybeNix.WebMain.Code.RepeaterItems.Reviews
{
    public class TestCaseReviewItemRepeaterItem : RepeaterItemBase<TestCaseReviewItemRepeaterItem, ReviewItem>
    {
        public int TestCaseID
        {
            // This is the reviewed object's ID, not the review item's own ID from the base class.
            get { return Item.ObjectID; }
        }

        public DateTime ReviewDate
        {
            get { return Item.ReviewDate; }
        }

        public int ReviewUserID
        {
            get { return Item.ReviewUserID; }
        }

        public string ReviewComment
        {
            get { return Item.ReviewComment; }
        }

    }

    public class TestCaseReviewItemRepeaterItemCollection : RepeaterItemCollectionBase<TestCaseReviewItemRepeaterItem, ReviewItem>
    {
        public TestCaseReviewItemRepeaterItemCollection() { }

        public TestCaseReviewItemRepeaterItemCollection(IEnumerable<TestCaseReviewItemRepeaterItem> items)
            : base(items)
        { }
    }
}
