using System.ComponentModel.DataAnnotations;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reviews
{
	/// <summary>
	/// Row shape for the Reviews landing DevExtreme grid.
	/// </summary>
	public sealed class ReviewItemInListViewModel
	{
		public string Id { get; set; } = string.Empty;
		public string ObjectTableName { get; set; } = string.Empty;
		public int ObjectId { get; set; }
		public string Name { get; set; } = string.Empty;
		public string TypeCaption { get; set; } = string.Empty;
		public string ParentPath { get; set; } = string.Empty;
		public string ReviewState { get; set; } = string.Empty;
		public string MostRecentComment { get; set; } = string.Empty;
		/// <summary>
		/// Sent back unchanged with a ReviewActionRequest so the server can detect that the item
		/// changed since the list was loaded.
		/// </summary>
		public string ExpectedRevisionFingerprint { get; set; }
		public string IconCssClass { get; set; } = string.Empty;
		public string TargetUrl { get; set; } = string.Empty;
		public bool CanPerformReview { get; set; }
	}

	/// <summary>
	/// Payload sent by the modal to perform a single review-state transition.
	/// </summary>
	public sealed class ReviewActionRequest
	{
		public string ObjectTableName { get; set; } = string.Empty;
		public int ObjectId { get; set; }
		public string TargetState { get; set; } = string.Empty;
		public string Comment { get; set; } = string.Empty;
		/// <summary>
		/// Must echo the value from the list row. A mismatch means the item was revised in the
		/// meantime.
		/// </summary>
		public string ExpectedRevisionFingerprint { get; set; }
	}

	/// <summary>
	/// Payload sent by the "Review anlegen" modal to start a review or forward a
	/// not-yet-reviewed item to another reviewer group.
	/// </summary>
	public sealed class ReviewStartRequest
	{
		public string ObjectTableName { get; set; } = string.Empty;
		public int ObjectId { get; set; }
		/// <summary>
		/// When this is null, no reviewer group is chosen explicitly.
		/// </summary>
		public int? ReviewUserGroupId { get; set; }
	}

	/// <summary>
	/// Payload sent by the per-item review settings modal.
	/// </summary>
	public sealed class ReviewSettingsSaveRequest
	{
		public string ObjectTableName { get; set; } = string.Empty;
		public int ObjectId { get; set; }

		/// <summary>
		/// 0 means &quot;no review&quot;; positive values are user-group ids.
		/// </summary>
		public int ReviewUserGroupId { get; set; }

		/// <summary>
		/// Fingerprint of the served editable state used to update this item.
		/// </summary>
		public string ExpectedEditFingerprint { get; set; } = string.Empty;
	}

	public sealed class ReviewsIndexViewModel
	{
		public string ProjectName { get; set; } = string.Empty;
		public bool IsReviewEnabled { get; set; }
		public bool CanManageReviewSettings { get; set; }
		public bool CanCreateReviewStatusReport { get; set; }
		public int ReviewItemCount { get; set; }
		/// <summary>
		/// The minimum comment length the review modal enforces on the client.
		/// </summary>
		public int ReviewCommentMinCharacters { get; set; }
	}
}
