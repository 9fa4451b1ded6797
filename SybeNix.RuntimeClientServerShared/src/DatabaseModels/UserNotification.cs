/*
 * Entity for one notification row keyed by ID. ReceivingUserID and ReceivingUserGroupID are
 * separate nullable ints, so either, both or neither may be set; nothing here enforces a choice.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels;

/// <summary>
/// This class maps the database table UserNotifications.
/// </summary>
[Table("UserNotifications")]
public sealed class UserNotification
{
    [Key]
    public int ID { get; set; }

    public System.Guid? UniqueID { get; set; }

    public int? ReceivingUserID { get; set; }

    public int? ReceivingUserGroupID { get; set; }

    public System.DateTime? SendingDate { get; set; }

    public int? SendingUserID { get; set; }

    public string Message { get; set; }

    public bool? WasRead { get; set; }

    public System.DateTime? DateCreated { get; set; }

    public System.DateTime? DateModified { get; set; }

    public string UserSamNameCreated { get; set; }

    public string UserSamNameModified { get; set; }

    public System.Guid? GroupUniqueID { get; set; }

    /// <summary>
    /// RelatedUniqueIDs is one string, not a Guid list, and AssociatedElementID with
    /// AssociatedElementTableName pairs an integer ID with a table name, the same shape as
    /// MainHtmlRenderingSingleItemInfoModel.
    /// </summary>
    public string RelatedUniqueIDs { get; set; }

    public int? AssociatedElementID { get; set; }

    public string AssociatedElementTableName { get; set; }
}
