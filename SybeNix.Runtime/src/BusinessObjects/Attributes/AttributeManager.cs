/*
 * Reads and creates the attributes attached to attribute-aware objects, together with the
 * attribute styles and style fields that describe them, all through the project's DataQuerier.
 * Every query passes a DataCacheInformation that names the tables it reads. Single-row lookups do
 * one of three things when nothing is stored: return null, hand back whatever LoadObjectFromRow
 * makes of the missing row, or build a new unsaved Attribute with the field's default value.
 * Inherited lookups walk up the ParentAttributeAware chain, and a parent's attribute counts only
 * when its Entail flag is set. Copying between objects reads the source rows and writes all the
 * copies in one updater batch.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.Common;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;

using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.Locking;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.Sys;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessObjects.Attributes
{
	/// <summary>
	/// Class AttributeManager.
	/// </summary>
	public class AttributeManager : DBObjectsManagerBase, ILockable, IDynamicObjectDiscoverer
	{
		/// <summary>
		/// Built in memory on first access and never read from or written to the database.
		/// </summary>
		private AttributeStyleField _defaultAttributeStyleField = null;


		#region Construction

		public AttributeManager(Project project)
			: base(project)
		{

		}

		#endregion


		/// <summary>
		/// Gets the default attribute style field.
		/// </summary>
		/// <value>The default attribute style field.</value>
		public AttributeStyleField DefaultAttributeStyleField
		{
			get
			{
				// The field is created only once, so every caller gets the same instance and sees
				// any change another caller makes to it.
				if(null == _defaultAttributeStyleField)
				{
					_defaultAttributeStyleField = this.CreateNewAttributeStyleField();
					_defaultAttributeStyleField.FieldType = AttributeStyleFieldType.TextBoxMultiLine;
				}
				return _defaultAttributeStyleField;
			}
		}



		#region IDynamicObjectDiscoverer implementation

		DBObjectBase IDynamicObjectDiscoverer.LoadDynamicDBObject(int id, string tableName)
		{
			// A throwaway Attribute is created only to read its TableName. Any other table name
			// gives null, so this discoverer resolves attribute IDs only.
			if(tableName == (new Attribute()).TableName)
			{
				return this.GetAttributeByID(id);
			}
			else
			{
				return null;
			}
		}

		#endregion


		#region ILockable Member

		int ILockable.ID
		{
			// The ID and Type are constants, so every AttributeManager instance reports the same
			// ID and type pair.
			get { return 1; }
		}

		string ILockable.Type
		{
			get { return "AttributeManager"; }
		}

		#endregion



		#region Convenience constructors

		/// <summary>
		/// Each factory only sets OwningManager on a new, unsaved object; nothing is stored until
		/// the caller stores it.
		/// </summary>
		public Attribute CreateNewAttribute()
		{
			var attribute = new Attribute() { OwningManager = this };
			return attribute;
		}

		public AttributeStyle CreateNewAttributeStyle()
		{
			var style = new AttributeStyle() { OwningManager = this };
			return style;
		}

		public AttributeStyleField CreateNewAttributeStyleField()
		{
			var field = new AttributeStyleField() { OwningManager = this };
			return field;
		}

		#endregion

		public Attribute GetAttribute(IAttributeAware obj, AttributeStyleField field)
		{
			// ObjectID and the field ID are formatted into the SQL text as integers, while
			// ObjectType goes in as a parameter. If several rows match, ORDER BY [Name] decides
			// which one comes first.
			string sql =
				String.Format(@"SELECT *
							FROM [Attributes] 
							WHERE [ObjectID]={0}
							AND [ObjectType]=@ObjectType
							AND [AttributeStyleFieldID]={1}
							ORDER BY [Name]", obj.ID, field.ID);

			var parameters = this.Project.DataQuerier.CreateParameterCollection(
				this.Project.DataQuerier.CreateParameter("@ObjectType", obj.Type));

			Attribute attribute = this.LoadObjectFromRow<Attribute>(this.Project.DataQuerier.ExecuteRow(
				sql,
				parameters,
				new DataCacheInformation("Attributes")));

			// With no stored row this overload never returns null. It returns a new unsaved
			// attribute bound to the field and object, and its value is the field's DefaultValue
			// when FieldInfo is set.
			if(DBObjectBase.IsNullOrEmpty(attribute))
			{
				attribute = this.CreateNewAttribute();
				attribute.AttributeStyleField = field;
				attribute.Object = obj;
				if(field.FieldInfo != null)
				{
					attribute.Value = field.FieldInfo.DefaultValue;
				}

				return attribute;
			}
			else
			{
				return attribute;
			}
		}

		/// <summary>
		/// Same as the field-only overload, but it also filters on the name and sets Name on the
		/// fallback attribute it builds.
		/// </summary>
		public Attribute GetAttribute(IAttributeAware obj, string attributeName, AttributeStyleField field)
		{
			const string sql =
				@"SELECT *
							FROM [Attributes] 
							WHERE [ObjectID]={0}
							AND [ObjectType]=@ObjectType
							AND [AttributeStyleFieldID]={1}
							AND [Name]=@Name";

			var commandText = String.Format(
				sql, 
				obj.ID, 
				field.ID);

			var parameters = this.Project.DataQuerier.CreateParameterCollection(
					this.Project.DataQuerier.CreateParameter("@ObjectType", obj.Type),
					this.Project.DataQuerier.CreateParameter("@Name", attributeName));

			Attribute attribute = 
				this.LoadObjectFromRow<Attribute>(
					this.Project.DataQuerier.ExecuteRow(
					commandText,
				parameters,
					new DataCacheInformation("Attributes")));

			if(DBObjectBase.IsNullOrEmpty(attribute))
			{
				attribute = this.CreateNewAttribute();
				attribute.AttributeStyleField = field;
				attribute.Name = attributeName;
				attribute.Object = obj;
				if(field.FieldInfo != null)
				{
					attribute.Value = field.FieldInfo.DefaultValue;
				}

				return attribute;
			}
			else
			{
				return attribute;
			}
		}

		public Attribute GetAttribute(IAttributeAware obj, string attributeName, bool inheritedToo)
		{
			// True searches the object and then its ancestors, starting at nesting level 0. False
			// looks only at the object itself and can return null.
			if(inheritedToo)
			{
				return this.doGetAttributeByNameWithInheritance(obj, attributeName, 0);
			}
			else
			{
				return this.GetAttribute(obj, attributeName);
			}
		}

		public Attribute GetAttribute(IAttributeAware obj, string attributeName)
		{
			string commandText =
				String.Format(@"SELECT *
							FROM [Attributes] 
							WHERE [ObjectID]={0}
							AND [ObjectType]=@ObjectType
							AND [Name]=@Name", obj.ID);

			var parameters = this.Project.DataQuerier.CreateParameterCollection(
				this.Project.DataQuerier.CreateParameter("@ObjectType", obj.Type),
				this.Project.DataQuerier.CreateParameter("@Name", attributeName));

			Attribute attribute = 
				this.LoadObjectFromRow<Attribute>(
				this.Project.DataQuerier.ExecuteRow(
				commandText, 
				parameters,
				new DataCacheInformation("Attributes")));

			// Unlike the field-based overloads, this one returns null when nothing is stored; it
			// does not build a new attribute.
			if(!DBObjectBase.IsNullOrEmpty(attribute))
			{
				return attribute;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Recurses up the ParentAttributeAware chain, adding one to nestingLevel per step. At
		/// level 0 the object's own attribute is returned whatever its Entail flag. Above level 0
		/// an attribute is returned only if Entail is set; otherwise the climb goes on. Example:
		/// the object has no 'Color', its parent P has a 'Color' with Entail false, and P's parent
		/// G has one with Entail true. Level 1 skips P's attribute and level 2 returns G's. The
		/// result is null once the chain runs out.
		/// </summary>
		private Attribute doGetAttributeByNameWithInheritance(IAttributeAware obj, string name, int nestingLevel)
		{
			Attribute attribute = (null == obj) ? null : this.GetAttribute(obj, name);
			if(DBObjectBase.IsNullOrEmpty(attribute))
			{
				IAttributeAware parent = (obj == null) ? null : obj.ParentAttributeAware;
				if(null == obj || null == parent)
				{
					return null;
				}
				else
				{
					return this.doGetAttributeByNameWithInheritance(parent, name, nestingLevel + 1);
				}
			}
			else
			{
				if(nestingLevel <= 0)
				{
					return attribute;
				}
				else
				{
					if(null != attribute && attribute.Entail)
					{
						return attribute;
					}
					else
					{
						// The climb restarts from the parent of the current object, so a
						// non-entailed match does not stop the search.
						return this.doGetAttributeByNameWithInheritance(
							(obj == null) ? null : obj.ParentAttributeAware,
							name,
							nestingLevel + 1);
					}
				}
			}
		}

		public AttributeCollection GetAttributesForObject(IAttributeAware obj)
		{
			// Returns every attribute of one object, sorted by name, with no inheritance.
			var parameters = this.Project.DataQuerier.CreateParameterCollection(
				this.Project.DataQuerier.CreateParameter("@ObjectType", obj.Type));

			AttributeCollection attributes = new AttributeCollection(this.LoadArrayFromTable<Attribute>(
				this.Project.DataQuerier.ExecuteTable(
					String.Format(
					@"SELECT *
								FROM [Attributes] 
								WHERE [ObjectID]={0}
								AND [ObjectType]=@ObjectType
								ORDER BY [Name]", obj.ID),
					parameters,
					new DataCacheInformation("Attributes"))));

			return attributes;
		}

		public AttributeCollection GetPromotedAttributesForObject(IAttributeAware obj)
		{
			// An attribute counts as promoted when its style field has a Settings row with scope
			// AttributeStyleField, name IsPromoted and a value that reads '1' after conversion to
			// NVARCHAR(100).
			string msSql =
						String.Format(
						@"SELECT *
							FROM [Attributes] 
							WHERE [ObjectID]={0}
							AND [ObjectType]=@ObjectType
							AND [AttributeStyleFieldID] IN
							(
								SELECT [Settings].[ScopeElementID]
								FROM [Settings]
								WHERE [Settings].[Scope]='AttributeStyleField'
								AND [Settings].[Name]='IsPromoted'
								AND CONVERT(NVARCHAR(100),[Settings].[Value])='1'
							)
							ORDER BY [Name]", obj.ID);

			var parameters = this.Project.DataQuerier.CreateParameterCollection(
				this.Project.DataQuerier.CreateParameter("@ObjectType", obj.Type));

			return new AttributeCollection(
				this.LoadArrayFromTable<Attribute>(
				this.Project.DataQuerier.ExecuteTable(
					msSql,
					parameters,
					new DataCacheInformation("Attributes", "Settings"))));
		}

		public void CopyAttributesFromTo(
			Project destinationProject,
			IAttributeAware source, 
			IAttributeAware destination)
		{
			// Both objects must already be stored, meaning their IDs are positive. Otherwise an
			// ArgumentException is thrown before anything is read.
			if(source.ID <= 0)
			{
				throw new ArgumentException(
					Properties.Resources.SR_AttributeManager_CopyAttributesFromTo_StoredBeforeCopying,
					"source");
			}

			if (destination.ID <= 0)
			{
				throw new ArgumentException(
					Properties.Resources.SR_AttributeManager_CopyAttributesFromTo_StoredBeforeCopying,
					"destination");
			}

			AttributeCollection attributes = this.GetAttributesForObject(source);

			// With no source attributes, no updater is created at all.
			if (attributes.Count > 0)
			{
				using (IAdoNetUpdater updater = this.Project.DataQuerier.CreateUpdater())
				{
					// The WHERE [ID]=0 query serves only to give the updater the Attributes table
					// layout for the new rows it adds.
					updater.Open(new DataCacheInformation("Attributes"), 
						@"SELECT * FROM [Attributes] WHERE [ID]=0");

					foreach (Attribute att in attributes)
					{
						// Each copy is created through the destination project's manager, so it is
						// owned there rather than by this manager.
						Attribute destinationAttribute = 
							destinationProject.AttributeManager.CreateNewAttribute();

						destinationAttribute.CopyFrom(att, AttributeMaterialization.Leave);
						// Resetting both IDs makes the copy a new row instead of overwriting the
						// source row. ObjectID and ObjectType then point it at the destination.
						destinationAttribute.ResetID();
						destinationAttribute.ResetUniqueID();
						destinationAttribute.ObjectID = destination.ID;
						destinationAttribute.ObjectType = destination.Type;

						DataRow row = updater.AddNewRow();
						destinationAttribute.Store(row);
					}

					// All the added rows are written by this single Update call once the loop
					// finishes.
					updater.Update(IdentityControl.MaterializeTable);
				}
			}
		}

		public UICategoryNameCollection GetAllDistinctAttributeCategoryNames()
		{
			// Covers every attribute in the table, across all objects and types.
			return new UICategoryNameCollection(
				DBObjectsManagerBase.LoadSimpleArrayFromTable<string>(
				this.Project.DataQuerier.ExecuteTable(
				@"SELECT DISTINCT ([UICategoryName])
						FROM [Attributes]",
				new DataCacheInformation("Attributes"))));
		}

		public string[] GetAllDistinctAttributeNames()
		{
			return DBObjectsManagerBase.LoadSimpleArrayFromTable<string>(
				this.Project.DataQuerier.ExecuteTable(
				@"SELECT DISTINCT ([Name])
						FROM [Attributes]",
				new DataCacheInformation("Attributes")));
		}

		public string[] GetAllDistinctAttributeNames(string objectType)
		{
			// Same as the overload above, but limited to attributes whose ObjectType equals the
			// given type.
			const string commandText =
				@"SELECT DISTINCT ([Name])
						FROM [Attributes]
						WHERE [ObjectType]=@OT";

			var parameters = this.Project.DataQuerier.CreateParameterCollection(
				this.Project.DataQuerier.CreateParameter("@OT", objectType));

			return DBObjectsManagerBase.LoadSimpleArrayFromTable<string>(
				this.Project.DataQuerier.ExecuteTable(
				commandText,
				parameters,
				new DataCacheInformation("Attributes")));
		}

		public UICategoryNameCollection GetAllDistinctAttributeStyleCategoryNames()
		{
			// Reads category names from AttributeStyles, not from Attributes.
			return new UICategoryNameCollection(
				DBObjectsManagerBase.LoadSimpleArrayFromTable<string>(
				this.Project.DataQuerier.ExecuteTable(
				@"SELECT DISTINCT ([UICategoryName])
						FROM [AttributeStyles]",
				new DataCacheInformation("AttributeStyles"))));
		}

		/// <summary>
		/// Goes through the object's attributes and its parents and
		/// returns a list of effective attributes, that means:
		/// 1. All attributes from the object itself are collected
		/// 2. All attributes of the parents are collected which have 
		///		the option to be abided by their parent turned on
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public AttributeCollection GetCumulatedEffectiveAttributesForObject(
			IAttributeAware obj)
		{
			var attributes = new List<Attribute>();
			// Names are stored lowercased, so the Contains check below matches them
			// case-insensitively.
			var attributeNames = new List<string>();	// used to remember names
														// in case there are multiple
														// attributes with the same name
			int level = 0;

			for (; obj != null; obj = obj.ParentAttributeAware)
			{
				AttributeCollection attributesOfObj = this.GetAttributesForObject(obj);

				foreach(Attribute att in attributesOfObj)
				{
					Attribute tempAttribute = att;

					bool abideByParent;

					// At level 0 every attribute of the object is kept, including any that share a
					// name.
					if (0 == level)
					{
						abideByParent = true;
					}
					else if (attributeNames.Contains(tempAttribute.Name.ToLowerInvariant()))
					{
						abideByParent = false;
					}
					else if (att.Entail && attributes.Find((a) => { return a.ID == tempAttribute.ID || String.Compare(a.Name, tempAttribute.Name, StringComparison.OrdinalIgnoreCase) == 0; }) == null)
					{
						abideByParent = true;
					}
					else
					{
						abideByParent = false;
					}

					// The name is recorded even when the attribute is rejected. Example: the
					// parent has 'B' with Entail false and the grandparent has 'B' with Entail
					// true. The parent's 'B' is rejected, yet its recorded name still shuts out
					// the grandparent's 'B'.
					attributeNames.Add(tempAttribute.Name.ToLowerInvariant());

					if (abideByParent)
					{
						attributes.Add(att);
					}
				}
				level++;
			}

			return new AttributeCollection(attributes);
		}

		/// <summary>
		/// Goes through the parents of the object and returns the first
		/// attribute that is entailed and has the same name as the given one.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="permission"></param>
		/// <returns></returns>
		public Attribute GetSimilarEntailedAttributeForObject(
			IAttributeAware obj, 
			Attribute permission)
		{
			// The search starts at the parent, so the object's own attributes are never returned.
			// The object itself must not be null.
			obj = obj.ParentAttributeAware;
			for (; obj != null; obj = obj.ParentAttributeAware)
			{
				AttributeCollection attributesOfObj = this.GetAttributesForObject(obj);

				// Only the name is compared, without regard to case, and the nearest ancestor with
				// an entailed match wins.
				Attribute att = attributesOfObj.Find((a) => { return (a.Entail && String.Compare(a.Name, permission.Name, StringComparison.OrdinalIgnoreCase) == 0); });
				if (null != att)
				{
					return att;
				}

			}

			return null;
		}

		public AttributeStyleFieldCollection GetAttributeStyleFields(AttributeStyle style)
		{

			// Sorting by ID after OrderPosition gives fields that share a position a fixed order.
			const string sql = 
							@"SELECT *
								FROM [AttributeStyleFields] 
								WHERE [AttributeStyleID]={0}
								ORDER BY [OrderPosition], [ID]";

			string commandText = String.Format(sql, style.ID);

			var fields = this.LoadArrayFromTable<AttributeStyleField>(
				this.Project.DataQuerier.ExecuteTable(
				commandText,
				new DataCacheInformation("AttributeStyleFields")));

			return new AttributeStyleFieldCollection(style, fields);
		}

		public AttributeStyleFieldCollection GetPromotedAttributeStyleFields(AttributeStyle style)
		{

			// Keeps only the fields flagged IsPromoted with a value of '1' in Settings, in the
			// same order as GetAttributeStyleFields.
			const string sql =
							@"SELECT *
								FROM [AttributeStyleFields] 
								WHERE [AttributeStyleID]={0}
								AND [ID] IN
								(
									SELECT [Settings].[ScopeElementID]
									FROM [Settings]
									WHERE [Settings].[Scope]='AttributeStyleField'
									AND [Settings].[Name]='IsPromoted'
									AND CONVERT(NVARCHAR(100),[Settings].[Value])='1'
								)
								ORDER BY [OrderPosition], [ID]";

			string commandText = String.Format(sql, style.ID);

			var fields = this.LoadArrayFromTable<AttributeStyleField>(
				this.Project.DataQuerier.ExecuteTable(
				commandText,
				new DataCacheInformation("AttributeStyleFields", "Settings")));

			return new AttributeStyleFieldCollection(style, fields);
		}

		public AttributeStyleFieldCollection GetListDisplayableAttributeStyleFields(AttributeStyle style)
		{

			// Same filter as the promoted fields, but on the IsDisplayedInLists setting.
			const string sql =
							@"SELECT *
								FROM [AttributeStyleFields] 
								WHERE [AttributeStyleID]={0}
								AND [ID] IN
								(
									SELECT [Settings].[ScopeElementID]
									FROM [Settings]
									WHERE [Settings].[Scope]='AttributeStyleField'
									AND [Settings].[Name]='IsDisplayedInLists'
									AND CONVERT(NVARCHAR(100),[Settings].[Value])='1'
								)
								ORDER BY [OrderPosition], [ID]";

			string commandText = String.Format(sql, style.ID);

			var fields = this.LoadArrayFromTable<AttributeStyleField>(
				this.Project.DataQuerier.ExecuteTable(
				commandText,
				new DataCacheInformation("AttributeStyleFields", "Settings")));

			return new AttributeStyleFieldCollection(style, fields);
		}

		public AttributeStyle GetAttributeStyleByID(int id)
		{
			// The lookup is split so internal callers can get the raw DataRow from the Core
			// method, while this method turns it into an object.
			return this.LoadObjectFromRow<AttributeStyle>(
				this.GetAttributeStyleByIDCore(id));
		}

		/// <summary>
		/// ID is passed as a parameter, and the query is cached under AttributeStyles.
		/// </summary>
		internal DataRow GetAttributeStyleByIDCore(int id)
		{
			const string sql =
					@"SELECT *
					FROM [AttributeStyles]
					WHERE [ID]=@ID";

			var parameters = this.Project.DataQuerier.CreateParameterCollection(
				this.Project.DataQuerier.CreateParameter("@ID", id));

			DataRow row = this.Project.DataQuerier.ExecuteRow(
								sql,
								parameters  ,
								new DataCacheInformation("AttributeStyles"));

			return row;
		}

		public AttributeStyleField GetAttributeStyleFieldByID(int id)
		{
			return this.LoadObjectFromRow<AttributeStyleField>(
				this.GetAttributeStyleFieldByIDCore(id));
		}

		internal DataRow GetAttributeStyleFieldByIDCore(int id)
		{
			const string sql =
					@"SELECT *
					FROM [AttributeStyleFields]
					WHERE [ID]=@ID";

			var parameters = this.Project.DataQuerier.CreateParameterCollection(
				this.Project.DataQuerier.CreateParameter("@ID", id));

			DataRow row = this.Project.DataQuerier.ExecuteRow(
								sql,
								parameters,
								new DataCacheInformation("AttributeStyleFields"));

			return row;
		}

		public AttributeStyleCollection GetAllAttributeStyles()
		{
			AttributeStyleCollection styles = new AttributeStyleCollection(
				this.LoadArrayFromTable<AttributeStyle>(
				this.Project.DataQuerier.ExecuteTable(
					@"SELECT *
							FROM [AttributeStyles] 
							ORDER BY [Name]",
					new DataCacheInformation("AttributeStyles"))));

			return styles;
		}

		public AttributeStyle GetAttributeStyleByName(string name)
		{
			// If several styles share a name, ExecuteRow supplies the single row that is used.
			const string sql = 
				@"SELECT *
						FROM [AttributeStyles]
						WHERE [Name]=@Name";

			var parameters = this.Project.DataQuerier.CreateParameterCollection(
				this.Project.DataQuerier.CreateParameter("@Name", name));

			return this.LoadObjectFromRow<AttributeStyle>(
				this.Project.DataQuerier.ExecuteRow(
				sql, 
				parameters,
				new DataCacheInformation("AttributeStyles")));
		}

		/// <summary>
		/// Also backs IDynamicObjectDiscoverer.LoadDynamicDBObject for the Attributes table.
		/// </summary>
		public Attribute GetAttributeByID(int id)
		{
			return this.LoadObjectFromRow<Attribute>(
				this.GetAttributeByIDCore(id));
		}

		internal DataRow GetAttributeByIDCore(int id)
		{
			const string sql =
					@"SELECT *
						FROM [Attributes]
						WHERE [ID]=@ID";

			var parameters = this.Project.DataQuerier.CreateParameterCollection(
				this.Project.DataQuerier.CreateParameter("@ID", id));

			DataRow row = this.Project.DataQuerier.ExecuteRow(
								sql,
								parameters,
								new DataCacheInformation("Attributes"));

			return row;
		}

		/// <summary>
		/// Deletes each attribute of the object one by one, then empties the object's in-memory
		/// collection.
		/// </summary>
		public void DeleteAllAttributes(IAttributeAware attributeAware)
		{
			foreach (Attribute att in attributeAware.Attributes)
			{
				att.Delete();
			}
			attributeAware.Attributes.Clear();
		}

		public string GetCumulatedAttributeValue(IAttributeAware aa, string attributeName)
		{
			// Searches the object's CumulatedEffectiveAttributes, which includes entailed
			// attributes from ancestors. The first name match, ignoring case, wins, and its raw
			// Value is returned without expanding #attribute references.
			foreach (Attribute att in aa.CumulatedEffectiveAttributes)
			{
				if (String.Compare(att.Name, attributeName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return att.Value;
				}
			}

			return null;

		}

		public string GetAttributeValue(IAttributeAware aa, string attributeName)
		{
			// Like GetCumulatedAttributeValue, but only the object's own Attributes are searched.
			// Null means no attribute has that name.
			foreach (Attribute att in aa.Attributes)
			{
				if (String.Compare(att.Name, attributeName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return att.Value;
				}
			}

			return null;

		}

		/// <summary>
		/// Collects the item's PromotedAttributes first and then those of each child, recursing
		/// depth-first. A null ChildAttributeAwares ends that branch.
		/// </summary>
		public AttributeCollection GetPromotedAttributesForObjectDeep(IAttributeAware item)
		{
			AttributeCollection att = new AttributeCollection(item.PromotedAttributes);

			if (item.ChildAttributeAwares != null)
			{
				foreach (IAttributeAware aa in item.ChildAttributeAwares)
				{
					att.AddRange(this.GetPromotedAttributesForObjectDeep(aa));
				}
			}

			return att;
		}
	}
}
