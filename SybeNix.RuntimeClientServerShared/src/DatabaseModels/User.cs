/*
 * Entity for one user row keyed by ID. IsActive is the only non-nullable bool, so it reads false
 * when unset, while the other flags are nullable and can hold true, false or null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels;

/// <summary>
/// This class maps the database table Users.
/// </summary>
[Table("Users")]
public sealed class User
{
    [Key]
    public int ID { get; set; }

    public bool IsActive { get; set; }

    public string Password { get; set; }

    /// <summary>
    /// DynamicSettings is one string, so any structured settings inside it are encoded by whatever
    /// writes it.
    /// </summary>
    public string DynamicSettings { get; set; }

    public string SamName { get; set; }

    public string ImportSourceUniqueIdentifier { get; set; }

    public Guid? ImportConfigurationID { get; set; }

    public string UICategoryName { get; set; }

    public string DomainName { get; set; }

    public string EMail { get; set; }

    public bool? IsActiveDirectoryUser { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public string DescriptionRaw { get; set; }

    public bool? AllowImplicitWindowsUserLogin { get; set; }

    public System.DateTime? DateCreated { get; set; }

    public System.DateTime? DateModified { get; set; }

    public System.DateTime? LastLogin { get; set; }

    public string UserSamNameCreated { get; set; }

    public string UserSamNameModified { get; set; }

    public Guid? UniqueID { get; set; }

    /// <summary>
    /// ApiKey and ApiSecret are separate strings, and nothing in this class ties them to the
    /// HasApiAccess flag.
    /// </summary>
    public string ApiKey { get; set; }

    public string ApiSecret { get; set; }
    public bool? HasApiAccess { get; set; }
}
