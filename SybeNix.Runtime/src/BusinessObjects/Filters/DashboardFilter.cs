/*
 * Represents a dashboard filter saved as a row of the ConfiguredFilters table. Load copies the
 * name, tree node key, tree path and the parameter XML from a DataRow into the properties and the
 * parameter collection, and Store(row) writes them back with the fixed "Dashboard" type. Store()
 * opens an updater on the row with the current ID, fills the fetched or newly added row and
 * updates it, and Delete removes that row by ID; both then call the base method. WriteXml writes
 * the name, tree path and each parameter key with its values, ToXml runs this through
 * XmlSerializer, and because ReadXml throws the XML can only be written, never read back.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Code.Sys;
using VisualNotes.Core.Code.BusinessObjects.Upgrade.Database;
using VisualNotes.Core.Code.BusinessObjects.Upgrade.Versions;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.LogicalTree;
using VisualNotes.Core.Code.Sys.DependencyInjection;
using ZetaLongPaths;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.Polls;
using SybeNix.Runtime.Code.BusinessLogic.Security.Encryption;
using SybeNix.Runtime.Code.BusinessLogic.Tasks.RecurrencePatterns;
using SybeNix.Runtime.Code.BusinessLogic.Tasks.TaskItems;
using SybeNix.Runtime.Code.BusinessLogic.UserRelationFilters;
using SybeNix.Runtime.Code.BusinessObjects.Attachments;
using SybeNix.Runtime.Code.BusinessObjects.Attributes;
using SybeNix.Runtime.Code.BusinessObjects.ObjectTree;
using SybeNix.Runtime.Code.BusinessObjects.ObjectTree.ObjectTreeNode;
using SybeNix.Runtime.Code.BusinessObjects.Permissions;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.Settings;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessObjects.UserManagement;
using SybeNix.Runtime.Code.Sys.Events;
using SybeNix.Runtime.Code.Sys.Utilities.ConstructorSignatureReflection;
using SybeNix.Runtime.Code.Sys.Xml;
using SybeNix.Runtime.Properties;
using SybeNix.RuntimeBase.Code.Sys;
using Ralvenor.VoyagerLibrary.Tools;

namespace SybeNix.Runtime.Code.BusinessObjects.Filters
{
    public class DashboardFilter : DBObjectBase, IPermittableObject, IXmlSerializable
    {
        #region properties

        public string Name { get; set; }
        public string TreeNodeKeyValue { get; set; }
        public string TreePath { get; set; }
        public string Parameters { get; set; }

        /// <summary>
        /// Constant type tag that Store writes into the row's Type column.
        /// </summary>
        public static string Type
        {
            get { return "Dashboard"; }
        }

        #endregion
        #region template implementation
        /// <summary>
        /// Reading this always throws NotApplicableException, so callers must not ask a dashboard
        /// filter for an inline images folder.
        /// </summary>
        protected internal override string RelativeHtmlEditorInlineImagesFolderPath
        {
            get { throw new NotApplicableException(); }
        }

        public override string TableName
        {
            get { return "ConfiguredFilters"; }
        }

        public override string ShortTableName
        {
            get { return "CF"; }
        }

        public override string UserReadableObjectType
        {
            get { return "Dashboard Filter"; }
        }

        /// <summary>
        /// Holds the parsed parameters; Load replaces it and Store and WriteXml serialize it, while
        /// the Parameters string property is not read by either.
        /// </summary>
        public DashboardFilterParameterCollection ParameterCollection
        {
            get { return _parameters; }
        }

        #endregion

        #region interface implementations

        #region IXmlSerializable

        /// <summary>
        /// Returning null is the usual IXmlSerializable answer when no schema is supplied.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Throws on every call, so XmlSerializer.Deserialize cannot rebuild this type from the XML
        /// that WriteXml produces.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            throw new NotApplicableException();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("name");
            writer.WriteString(Name);
            writer.WriteEndElement();
            writer.WriteStartElement("treepath");
            writer.WriteString(TreePath);
            writer.WriteEndElement();
            // Each key becomes an attribute element holding one value element per value, in the
            // collection's enumeration order; a key with no values yields an empty attribute
            // element.
            writer.WriteStartElement("parameters");

            foreach (string key in ParameterCollection.Keys)
            {
                writer.WriteStartElement("attribute");
                writer.WriteAttributeString("name", key);

                var values = ParameterCollection[key];

                foreach (string value in values)
                {
                    writer.WriteStartElement("value");
                    writer.WriteString(value);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            // Closes the parameters element opened before the loop, so the three elements stay
            // siblings under the root that the serializer writes.
            writer.WriteEndElement();
        }

        #endregion

        #endregion

        #region methods

        /// <summary>
        /// Name must not be null, because its Length is read.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Names up to 60 characters are returned whole; a 61-character name is cut to its
                // first 35 characters plus "...", giving 38 characters.
                if (Name.Length <= 60)
                {
                    return Name;
                }
                else
                {
                    return Name.Substring(0, 35) + "...";
                }
            }
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Fills the properties from a row whose Name, TreeNodeKeyValue, TreePath and Parameters
        /// columns exist, and replaces the parameter collection with one parsed from the Parameters
        /// XML.
        /// </summary>
        public override void Load(System.Data.DataRow row)
        {
            // IMPORTANT: never forget to call this too, 
            // because all low-level properties must be loaded.
            base.Load(row);

            this.Name = DBHelper.ReadFieldString(row["Name"]);
            this.TreeNodeKeyValue = DBHelper.ReadFieldString(row["TreeNodeKeyValue"]);
            this.TreePath = DBHelper.ReadFieldString(row["TreePath"]);
            this._parameters = DashboardFilterParameterCollection.FromXml(DBHelper.ReadFieldString(row["Parameters"]));
        }

        protected internal override void Store(System.Data.DataRow row)
        {
            base.Store(row);

            row["Name"] = DBHelper.WriteField(this.Name);
            row["Type"] = DBHelper.WriteField(Type);
            row["TreeNodeKeyValue"] = DBHelper.WriteField(TreeNodeKeyValue);
            row["TreePath"] = DBHelper.WriteField(TreePath);
            row["Parameters"] = DBHelper.WriteField(ParameterCollection.ToXml());
        }

        public override void Store()
        {
            // Disposing the updater in the using block releases it even if Open or Update throws.
            using (var updater = Project.DataQuerier.CreateUpdater())
            {
                updater.Open(
                    new Ralvenor.VoyagerLibrary.Data.Caching.DataCacheInformation("ConfiguredFilters"),
                    "SELECT * FROM [ConfiguredFilters] WHERE [ID]=@ID",
                    Project.DataQuerier.CreateParameterCollection(
                        Project.DataQuerier.CreateParameter("@ID", ID)));

                // Gets the row matched by the query, or adds a new one when none matches, so the
                // same path serves both insert and update.
                var row = updater.CheckGetOrAddNewRow();

                this.Store(row);
                // _id is passed by reference so that the updater can write the row's ID back into
                // this object.
                updater.Update(ref _id, "ConfiguredFilters");
            }

            // The base store runs only after the table row has been written.
            base.Store();
        }

        public override void Delete()
        {
            // Deletes the row by ID first, then lets the base class finish its own clean-up.
            Project.DataQuerier.ExecuteNonQuery(
                "DELETE FROM [ConfiguredFilters] WHERE [ID]=@ID",
                Project.DataQuerier.CreateParameterCollection(
                    Project.DataQuerier.CreateParameter("@ID", ID)));

            base.Delete();
        }

        private DashboardFilterParameterCollection _parameters = new DashboardFilterParameterCollection();

        /// <summary>
        /// XmlSerializer calls WriteXml through IXmlSerializable, so the result is the name,
        /// treepath and parameters elements inside a root element named after the runtime type.
        /// </summary>
        public string ToXml()
        {
            XmlSerializer xs = new XmlSerializer(this.GetType());
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);

            xs.Serialize(sw, this);

            return sb.ToString();
        }

        #endregion
    }
}
