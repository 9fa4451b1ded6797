/*
 * Entity for one membership row keyed by ID; UserID and UserGroupID are non-nullable ints, so an
 * unset link is 0, not null, unlike the nullable audit dates.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels;

/// <summary>
/// This class maps the database table UserMemberships.
/// </summary>
[Table("UserMemberships")]
public sealed class UserMembership
{
    [Key]
    public int ID { get; set; }

    public System.Guid? UniqueID { get; set; }

    public int UserID { get; set; }

    public int UserGroupID { get; set; }

    public System.DateTime? DateCreated { get; set; }

    public System.DateTime? DateModified { get; set; }

    public string UserSamNameCreated { get; set; }

    public string UserSamNameModified { get; set; }
}
