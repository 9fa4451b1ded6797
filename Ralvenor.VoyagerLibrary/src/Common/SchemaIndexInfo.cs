namespace Ralvenor.VoyagerLibrary.Core.Data.Common
{
    using System.Diagnostics;

    /// <summary>
    /// Information about the ADO.NET schema index.
    /// </summary>
    [DebuggerDisplay("TableName = {TableName}, IndexName = {IndexName}, IndexType = {IndexType}")]
    public readonly struct SchemaIndexInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SchemaIndexInfo"/> struct.
        /// </summary>
        /// <param name="catalogName">
        /// The name of the catalog.
        /// </param>
        /// <param name="schemaName">
        /// The name of the schema index.
        /// </param>
        /// <param name="indexName">
        /// The name of the index.
        /// </param>
        /// <param name="indexType">
        /// The type of index.
        /// </param>
        /// <param name="tableName">
        /// Name of the table.
        /// </param>
        public SchemaIndexInfo(
            string catalogName, string schemaName, string indexName, SchemaIndexType indexType, string tableName)
        {
            // The values are stored as given, with no validation; null names are allowed.
            CatalogName = catalogName;
            SchemaName = schemaName;
            IndexName = indexName;
            IndexType = indexType;
            TableName = tableName;
        }

        /// <summary>
        /// Gets the name of the catalog.
        /// </summary>
        /// <value>
        /// The name of the catalog.
        /// </value>
        public string CatalogName { get; }
        /// <summary>
        /// Gets the name of the schema.
        /// </summary>
        /// <value>
        /// The name of the schema.
        /// </value>
        public string SchemaName { get; }
        /// <summary>
        /// Gets the name of the index.
        /// </summary>
        /// <value>
        /// The name of the index.
        /// </value>
        public string IndexName { get; }
        /// <summary>
        /// Gets the type of the index.
        /// </summary>
        /// <value>
        /// The type of the index.
        /// </value>
        public SchemaIndexType IndexType { get; }
        /// <summary>
        /// Gets the name of the table.
        /// </summary>
        /// <value>
        /// The name of the table.
        /// </value>
        public string TableName { get; }
    }
}
