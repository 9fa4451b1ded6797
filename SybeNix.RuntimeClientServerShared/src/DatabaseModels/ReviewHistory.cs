/*
 * A row of ReviewHistory: one review step on an object, with date, reviewer, previous and new
 * state, and a comment.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels
{
    [Table("ReviewHistory")]
    public sealed class ReviewHistory
    {
        [Key]
        public int ID { get; set; }

        public Guid UniqueID { get; set; }

        /// <summary>
        /// The object is identified by ObjectID together with ObjectType, so both are needed to
        /// find it.
        /// </summary>
        public int ObjectID { get; set; }
        public string ObjectType { get; set; }
        public DateTime ReviewDate { get; set; }
        public int ReviewUserID { get; set; }
        public int? PreviousReviewState { get; set; }
        public int? ReviewState { get; set; }
        public string ReviewComment { get; set; }
    }
}
