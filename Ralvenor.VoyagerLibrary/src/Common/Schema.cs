/*
 * ReferentialConstraint is -1, set apart from the positive table-constraint values, and Unknown is
 * 0, the default of an unset field.
 */
namespace Ralvenor.VoyagerLibrary.Core.Data.Common
{
    public enum SchemaConstraintType
    {
        ReferentialConstraint = -1,
        Unknown = 0,
        TableConstraintUnique = 1,
        TableConstraintPrimaryKey = 2,
        TableConstraintForeignKey = 3,
        TableConstraintCheck = 4
    }

    public enum SchemaIndexType
    {
        None,
        BTree,
        Hash,
        Content,
        Other
    }
}
