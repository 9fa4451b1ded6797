/*
 * Describes a read-only single-line text field whose shown value comes from an SQL query.
 * ExecuteQuery fills placeholders in the stored query from the context object, its attributes and
 * the host. It then runs the query either through the project's DataQuerier or, when a connection
 * string is set, over its own OleDb connection, and returns the scalar result as text. Query,
 * connection string and password live in the style field's DynamicSettings.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using Ralvenor.VoyagerLibrary.Core.Common;
using ZetaShortPaths;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes.StyleFieldTypeInfos {
public class AttributeStyleFieldTypeInfoReadOnlyTextBoxSingleLineSqlSource : AttributeStyleFieldTypeInfoBase {
	public AttributeStyleFieldTypeInfoReadOnlyTextBoxSingleLineSqlSource (AttributeStyleField associatedStyleField) : base(associatedStyleField, AttributeStyleFieldType.ReadOnlyTextBoxSingleLineSqlSource) {
	}

	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public override Type NetType {
		get {
			return typeof(string);
		}
	}

	[LocalizableCategory("SR_SQL_Category", typeof(Resources))]
	[LocalizableDisplayName("SR_SqlQuery_DisplayName", typeof(Resources))]
	[LocalizableDescription("SR_SqlQuery_Description", typeof(Resources))]
	[DefaultValue("")]
	public string SqlQuery {
		get {
			return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["SqlQuery"]);
		}
		set {
			AssociatedStyleField.DynamicSettings["SqlQuery"] = value;
		}
	}

	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string EffectiveConnectionString {
		get {
			string connectionString = ConnectionString;
			if (!String.IsNullOrEmpty(connectionString)) {
				// The password goes in first, replacing each literal "$(Password)", and the host's
				// placeholder expansion then runs over the whole result, password included; a null
				// password becomes an empty string.
				return ((IPlaceholdersExpander)AssociatedStyleField.Project.Context.Host).ExpandPlaceHolders(connectionString.Replace("$(Password)", ConnectionStringPassword ?? string.Empty));
			}
			return connectionString;
		}
	}

	[LocalizableCategory("SR_SQL_Category", typeof(Resources))]
	[LocalizableDisplayName("SR_ConnectionString_DisplayName", typeof(Resources))]
	[LocalizableDescription("SR_ConnectionString_Description", typeof(Resources))]
	[DefaultValue("")]
	public string ConnectionString {
		get {
			return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["ConnectionString"]);
		}
		set {
			AssociatedStyleField.DynamicSettings["ConnectionString"] = value;
		}
	}

	[LocalizableCategory("SR_SQL_Category", typeof(Resources))]
	[LocalizableDisplayName("SR_ConnectionStringPassword_DisplayName", typeof(Resources))]
	[LocalizableDescription("SR_ConnectionStringPassword_Description", typeof(Resources))]
	[DefaultValue("")]
	[PasswordPropertyText(true)]
	public string ConnectionStringPassword {
		get {
			return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["ConnectionStringPassword"]);
		}
		set {
			AssociatedStyleField.DynamicSettings["ConnectionStringPassword"] = value;
		}
	}

	public string ExecuteQuery(Project project, SybeNix.Runtime.Code.BusinessLogic.Hierarchy.IHierarchy contextObject) {
		string sql = SqlQuery;
		if (string.IsNullOrEmpty(sql)) {
			return string.Empty;
		}
		// With no context object, none of the three placeholder passes run and the query is
		// executed as stored.
		if (contextObject != null) {
			// The ID is formatted with the invariant culture so its text does not depend on the
			// current culture.
			sql = sql.Replace("{Context.ID}", contextObject.HierarchyItemID.ToString(System.Globalization.CultureInfo.InvariantCulture));
			sql = doReplaceAttributePlaceholders(sql, contextObject as IAttributeAware);
			sql = ((IPlaceholdersExpander)AssociatedStyleField.Project.Context.Host).ExpandPlaceHolders(sql);
		}
		string con = EffectiveConnectionString;
		if (string.IsNullOrEmpty(con)) {
			// Without a connection string of its own, the query runs through the project passed
			// in; a null or DBNull result gives an empty string.
			var rtObj = project.DataQuerier.ExecuteValue(sql);
			if (rtObj != null && rtObj != DBNull.Value) {
				return rtObj.ToString();
			}
			return string.Empty;
		}
		// Both using blocks dispose the command and connection even when ExecuteScalar throws.
		using (var connection = new System.Data.OleDb.OleDbConnection(con)) {
			connection.Open();
			using (var command = new System.Data.OleDb.OleDbCommand(sql, connection)) {
				var rtObj = command.ExecuteScalar();
				return rtObj == null || rtObj == DBNull.Value ? string.Empty : rtObj.ToString();
			}
		}
	}

	private string doReplaceAttributePlaceholders(string sql, IAttributeAware contextObject) {
		return AttributeReplacementHelper.ReplaceAttributePlaceholders(sql, (attributeName) => {
			// The cumulated attribute value wins, and only when it is null is the matching field's
			// default used. Single quotes are doubled, so it's becomes it''s inside a quoted SQL
			// literal; a null result passes through as null.
			string value = contextObject.Project.AttributeManager.GetCumulatedAttributeValue(contextObject, attributeName) ?? getDefault(attributeName);
			return value?.Replace("'", "''");
		});
	}

	private string getDefault(string attributeName) {
		// Takes the first field of the same attribute style whose name matches with EqualsNoCase;
		// with no match the empty string is returned.
		foreach (AttributeStyleField field in AssociatedStyleField.AttributeStyle.Fields) {
			if (field.Name.EqualsNoCase(attributeName)) {
				return field.FieldInfo.DefaultValueExpanded;
			}
		}
		return string.Empty;
	}

	public override string FormatValue(string value, SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase contextObject, bool htmlEncodeIfApplicable) {
		return base.FormatValue(value, contextObject, htmlEncodeIfApplicable);
	}
}
}
