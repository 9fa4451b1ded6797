/*
 * Describes a read-only single-line text field whose shown value comes from a SQL query. The
 * query, connection string and password are kept in the associated style field's DynamicSettings.
 * ExecuteQuery runs in a fixed order: it substitutes {Context.ID} and {Attribute.Name}
 * placeholders for the context object, expands host placeholders, and then runs the query as a
 * scalar. It uses the project's own data querier when no connection string is set and an OleDb
 * connection otherwise. Attribute placeholders fall back to the matching style field's default
 * value when the attribute has no value.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.OleDb;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms.VisualStyles;
using Ralvenor.VoyagerLibrary.Common;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessObjects.Attributes.StyleFieldTypeInfos;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Code.UI.Controls.Forms.Attributes.EditStyle;
using SybeNix.Runtime.Code.UI.Controls.TypeEditors.Localized;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Attributes.StyleFieldTypeInfos
{
	public class AttributeStyleFieldTypeInfoReadOnlyTextBoxSingleLineSqlSource : AttributeStyleFieldTypeInfoBase
	{

		#region Constructors

		public AttributeStyleFieldTypeInfoReadOnlyTextBoxSingleLineSqlSource(AttributeStyleField associatedStyleField)
			: base(associatedStyleField, AttributeStyleFieldType.ReadOnlyTextBoxSingleLineSqlSource)
		{
		}

		#endregion

		#region Overrides of AttributeStyleFieldTypeInfoBase

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override Type NetType
		{
			get
			{
				return typeof(string);
			}
		}

		#endregion

		#region Additional Properties

		[LocalizableCategory("SR_SQL_Category", typeof(Resources))]
		[LocalizableDescription("SR_SqlQuery_Description", typeof(Resources))]
		[Editor(typeof(MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[LocalizableDisplayName("SR_SqlQuery_DisplayName", typeof(Resources))]
		[DefaultValue("")]
		public string SqlQuery
		{
			get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["SqlQuery"]); }
			set { AssociatedStyleField.DynamicSettings["SqlQuery"] = value; }
		}

		/// <summary>
		/// Hidden from the property grid. It is derived from ConnectionString: the literal
		/// "$(Password)" is replaced with ConnectionStringPassword (null counts as empty), then
		/// Host.Current.ExpandPlaceHolders is applied. An empty or null connection string is
		/// returned unchanged, which tells ExecuteQuery to use the project querier.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string EffectiveConnectionString
		{
			get
			{
				var result = ConnectionString;
				return !string.IsNullOrEmpty(result)
				       	? Host.Current.ExpandPlaceHolders(result.Replace("$(Password)", ConnectionStringPassword ?? string.Empty))
				       	: result;
			}
		}


		[LocalizableDisplayName("SR_ConnectionString_DisplayName", typeof(Resources))]
		[LocalizableCategory("SR_SQL_Category", typeof(Resources))]
		[DefaultValue("")]
		[LocalizableDescription("SR_ConnectionString_Description", typeof(Resources))]
		public string ConnectionString
		{
			get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["ConnectionString"]); }
			set { AssociatedStyleField.DynamicSettings["ConnectionString"] = value; }
		}

		/// <summary>
		/// PasswordPropertyText masks the value in the property grid, and EffectiveConnectionString
		/// substitutes it for "$(Password)".
		/// </summary>
		[LocalizableDescription("SR_ConnectionStringPassword_Description", typeof(Resources))]
		[DefaultValue("")]
		[LocalizableDisplayName("SR_ConnectionStringPassword_DisplayName", typeof(Resources))]
		[LocalizableCategory("SR_SQL_Category", typeof(Resources))]
		[PasswordPropertyText(true)]
		public string ConnectionStringPassword
		{
			get { return ConvertHelper.ToString(AssociatedStyleField.DynamicSettings["ConnectionStringPassword"]); }
			set { AssociatedStyleField.DynamicSettings["ConnectionStringPassword"] = value; }
		}

		#endregion

		#region Additional Methods

		/// <summary>
		/// Returns the first column of the first row as text. An empty query, null or DBNull all
		/// give an empty string.
		/// </summary>
		public string ExecuteQuery(Project project, IHierarchy contextObject)
		{
			var effectveSql = SqlQuery;
			if (string.IsNullOrEmpty(effectveSql))
				return string.Empty;

			// Without a context object, no placeholder of any kind is replaced, and host
			// placeholders are not expanded either. The ID is formatted with the invariant culture
			// so that no culture-specific digits or separators reach the SQL.
			if (contextObject != null)
			{
				effectveSql = effectveSql.Replace("{Context.ID}",
				                                  contextObject.HierarchyItemID.ToString(CultureInfo.InvariantCulture));
				effectveSql = doReplaceAttributePlaceholders(effectveSql, contextObject as IAttributeAware);

				effectveSql = Host.Current.ExpandPlaceHolders(effectveSql);
			}


			// An empty effective connection string routes the query to project.DataQuerier.
			// Otherwise a new OleDb connection is opened and disposed for this single call.
			var cs = EffectiveConnectionString;
			if (string.IsNullOrEmpty(cs))
			{
				var value = project.DataQuerier.ExecuteValue(effectveSql);
				return (value != null && value != DBNull.Value) ? value.ToString() : string.Empty;
			}

			using (var conn = new OleDbConnection(cs))
			{
				conn.Open();
				using (var cmd = new OleDbCommand(effectveSql, conn))
				{
					var value = cmd.ExecuteScalar();
					return (value == null || value == DBNull.Value) ? string.Empty : value.ToString();
				}
			}
		}

		/// <summary>
		/// Works only when the context object implements IAttributeAware; otherwise the SQL is
		/// returned as is. The quick check compares only the first '{' with the first '}', so text
		/// whose first '}' comes before its first '{' skips replacement entirely.
		/// </summary>
		private string doReplaceAttributePlaceholders(string sql, IAttributeAware contextObject)
		{
			if (string.IsNullOrEmpty(sql) || contextObject == null)
				return sql;
			var posOpen = sql.IndexOf('{');
			if (posOpen >= 0)
			{
				var posClose = sql.IndexOf('}');
				if (posClose > posOpen)
				{
					// The lazy pattern stops each match at the first closing brace, so
					// "{Attribute.A} and {Attribute.B}" gives two matches, "A" and "B".
					var matches = Regex.Matches(sql, @"\{Attribute\.(.*?)\}");
					if (matches.Count > 0)
					{
						var overridden = contextObject;
						foreach (Match match in matches)
						{
							var toReplace = SybeNixStringHelper.GetEffectiveMatchGroups(match)[1].Value;
							// Uses the attribute's cumulated value when it is non-null, otherwise
							// the default of the same-named style field. string.Replace swaps
							// every occurrence of that placeholder text at once.
							var replacement = contextObject.Project.AttributeManager.GetCumulatedAttributeValue(overridden, toReplace) ?? getDefault(toReplace);
							sql = sql.Replace(match.Value, escapeSqlLiteral(replacement));
						}
					}
					return sql;
				}
				return sql;
			}
			return sql;
		}

		/// <summary>
		/// Doubles single quotes for use inside a quoted SQL literal, so "a'b" becomes "a''b". Null
		/// or empty becomes an empty string.
		/// </summary>
		private static string escapeSqlLiteral(string value)
		{
			return string.IsNullOrEmpty(value) ? string.Empty : value.Replace("'", "''");
		}

		/// <summary>
		/// Matches the style field by name, ignoring case under the invariant culture, and returns
		/// the default value of the first match. When no field matches, it returns an empty string.
		/// </summary>
		private string getDefault(string attributeName)
		{
			var styleFields = AssociatedStyleField.AttributeStyle.Fields;
			foreach (AttributeStyleField field in styleFields)
			{
				if (string.Compare(field.Name, attributeName, StringComparison.InvariantCultureIgnoreCase) == 0)
					return field.FieldInfo.DefaultValue;
			}
			return string.Empty;
		}

		#endregion
	}
}
