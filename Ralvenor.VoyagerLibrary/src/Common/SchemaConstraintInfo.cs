namespace Ralvenor.VoyagerLibrary.Core.Data.Common
{
    using System.Diagnostics;

    /// <summary>
    /// Information about schema constraints.
    /// </summary>
    [DebuggerDisplay("ConstraintName = {ConstraintName}, TableName = {TableName}, ConstraintType = {ConstraintType}")]
    public struct SchemaConstraintInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SchemaConstraintInfo"/> struct.
        /// </summary>
        /// <param name="constraintCatalogName">
        /// The constraint catalog name.
        /// </param>
        /// <param name="constraintSchemaName">
        /// The constraint schema name.
        /// </param>
        /// <param name="constraintName">
        /// Name of the constraint.
        /// </param>
        /// <param name="constraintType">
        /// The constraint type.
        /// </param>
        /// <param name="tableCatalogName">
        /// Name of the table catalog.
        /// </param>
        /// <param name="tableSchemaName">
        /// Name of the table schema.
        /// </param>
        /// <param name="tableName">
        /// Name of the table.
        /// </param>
        public SchemaConstraintInfo(
            string constraintCatalogName, string constraintSchemaName, string constraintName, string constraintType,
            string tableCatalogName, string tableSchemaName, string tableName)
        {
            // This constructor covers table constraints, which have a type string and an owning
            // table.
            this.ConstraintCatalogName = constraintCatalogName;
            this.ConstraintSchemaName = constraintSchemaName;
            this.ConstraintName = constraintName;
            this.TableCatalogName = tableCatalogName;
            this.TableSchemaName = tableSchemaName;
            this.TableName = tableName;
            // The match ignores case, so "PRIMARY KEY" and "primary key" are treated alike.
            // Spacing must match exactly, and a null or unrecognised type maps to Unknown.
            switch (constraintType?.ToLowerInvariant())
            {
                case "check":
                    this.ConstraintType = SchemaConstraintType.TableConstraintCheck;
                    break;
                case "foreign key":
                    this.ConstraintType = SchemaConstraintType.TableConstraintForeignKey;
                    break;
                case "primary key":
                    this.ConstraintType = SchemaConstraintType.TableConstraintPrimaryKey;
                    break;
                case "unique":
                    this.ConstraintType = SchemaConstraintType.TableConstraintUnique;
                    break;
                default:
                    this.ConstraintType = SchemaConstraintType.Unknown;
                    break;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SchemaConstraintInfo" /> struct.
        /// </summary>
        /// <param name="constraintCatalogName">
        /// The constraint catalog name.
        /// </param>
        /// <param name="constraintSchemaName">
        /// The constraint schema name.
        /// </param>
        /// <param name="constraintName">
        /// Name of the constraint.
        /// </param>
        public SchemaConstraintInfo(string constraintCatalogName, string constraintSchemaName, string constraintName)
        {
            // This constructor covers referential constraints, which have no type string and no
            // table.
            this.ConstraintCatalogName = constraintCatalogName;
            this.ConstraintSchemaName = constraintSchemaName;
            this.ConstraintName = constraintName;
            // The type is always ReferentialConstraint here, and the table fields stay null, so
            // code that reads TableName has to allow for null.
            this.ConstraintType = SchemaConstraintType.ReferentialConstraint;
            this.TableCatalogName = null;
            this.TableSchemaName = null;
            this.TableName = null;
        }

        /// <summary>
        /// Gets the name of the constraint.
        /// </summary>
        /// <value>
        /// The constraint catalog name.
        /// </value>
        public string ConstraintCatalogName { get; }
        /// <summary>
        /// Gets the constraint schema name.
        /// </summary>
        /// <value>
        /// The constraint schema name.
        /// </value>
        public string ConstraintSchemaName { get; }
        /// <summary>
        /// Gets the name of the constraint.
        /// </summary>
        /// <value>
        /// The constraint name.
        /// </value>
        public string ConstraintName { get; }
        /// <summary>
        /// Gets the type of the constraint.
        /// </summary>
        /// <value>
        /// The type of the constraint.
        /// </value>
        public SchemaConstraintType ConstraintType { get; }
        /// <summary>
        /// Gets the name of the of the table that constraint is assigned to.
        /// </summary>
        /// <value>
        /// The table catalog name.
        /// </value>
        public string TableCatalogName { get; }
        /// <summary>
        /// Gets the name of the table schema.
        /// </summary>
        /// <value>
        /// The name of the table schema.
        /// </value>
        public string TableSchemaName { get; }
        /// <summary>
        /// Gets the name of the table.
        /// </summary>
        /// <value>
        /// The name of the table.
        /// </value>
        public string TableName { get; }
    }
}
