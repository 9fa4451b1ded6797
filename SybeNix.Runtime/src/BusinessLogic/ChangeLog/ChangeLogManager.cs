/*
 * Creates change log entries and fills them from the live database row of the record being
 * changed. FillChangeLogItemBefore records the time, user, referenced table and the current row as
 * XML; FillChangeLogItemAfter updates the time, records the new row XML and environment remarks,
 * and then stores the item. Both do nothing while the project's EnableChangeLog setting is off.
 * The remaining methods clear, count or export the whole ChangeLog table.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Data;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

namespace SybeNix.Runtime.Code.BusinessLogic.ChangeLog
{
	public class ChangeLogManager : DBObjectsManagerBase
	{
		public ChangeLogManager(Project project) : base(project)
		{
		}

		public ChangeLogItem CreateNewChangeLogItem()
		{
			return new ChangeLogItem
			{
				OwningManager = this,
			};
		}

		public void FillChangeLogItemBefore(ChangeLogItem item, IChangeLogProvider provider)
		{
			if (Project.Settings.EnableChangeLog)
			{
				item.DateOfOperation = DateTime.Now;
				// CurrentUser may be null, in which case the user name stays null.
				item.UserSamName = Project.Context.Host.CurrentUser?.SamName;
				item.OldXmlText = getChangeLogItemLiveDataXml(provider);
				item.ReferingTableName = provider.TableName;
				item.ReferingTableID = provider.TableID;
			}
		}

		public void FillChangeLogItemAfter(ChangeLogItem item, IChangeLogProvider provider)
		{
			if (Project.Settings.EnableChangeLog)
			{
				item.DateOfOperation = DateTime.Now;
				item.NewXmlText = getChangeLogItemLiveDataXml(provider);
				item.Remarks = buildEnvironmentRemarks();
				item.Store();
			}
		}

		private static string buildEnvironmentRemarks()
		{
			return string.Format(
				"{0}\\{1} @ {2}",
				Environment.UserDomainName,
				Environment.UserName,
				Environment.MachineName);
		}

		private string getChangeLogItemLiveDataXml(IChangeLogProvider provider)
		{
			// Returns null without querying when the provider is null or its TableID is zero or
			// negative.
			if (provider != null && provider.TableID > 0)
			{
				// The always-true comparison against a fresh GUID makes the query text differ on
				// every call.
				var dt = Project.DataQuerier.ExecuteRow(
					string.Format(
						@"SELECT *
							FROM [{0}]
							WHERE [ID]={1}
							AND '{2}'='{2}'",
						provider.TableName,
						provider.TableID,
						Guid.NewGuid()),
					DataCacheInformation.OnlyLive(provider.TableName));
				if (dt == null)
				{
					return null;
				}
				using (var sw = new StringWriter())
				{
					using (var xtw = new XmlTextWriter(sw))
					{
						// Naming the table after the provider's table gives the serialized rows
						// that name inside the data root element.
						dt.Table.TableName = provider.TableName;
						xtw.Formatting = Formatting.Indented;
						xtw.WriteStartDocument();
						xtw.WriteStartElement("data");
						((IXmlSerializable)dt.Table).WriteXml(xtw);
						xtw.WriteEndElement();
						xtw.WriteEndDocument();
						xtw.Flush();
						xtw.Close();
						sw.Flush();
						return sw.ToString();
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Removes every entry, regardless of table or user.
		/// </summary>
		public void ClearChangeLog()
		{
			Project.DataQuerier.ExecuteNonQuery(
				@"DELETE
				FROM [ChangeLog]",
				new DataCacheInformation("ChangeLog"));
		}

		public int GetChangeLogSize()
		{
			return Project.DataQuerier.ExecuteValue(
				@"SELECT COUNT(*)
					FROM [ChangeLog]",
				new DataCacheInformation("ChangeLog")).ToInt32();
		}

		public string GetRawChangeLog()
		{
			var dt = Project.DataQuerier.ExecuteTable(
				@"SELECT *
					FROM [ChangeLog]",
				new DataCacheInformation("ChangeLog"));
			if (dt == null)
			{
				return null;
			}
			using (var sw = new StringWriter())
			{
				using (var xtw = new XmlTextWriter(sw))
				{
					// The table name comes from a fresh item, so the export uses ChangeLog as its
					// element name.
					dt.TableName = CreateNewChangeLogItem().TableName;
					xtw.Formatting = Formatting.Indented;
					xtw.WriteStartDocument();
					xtw.WriteStartElement("data");
					((IXmlSerializable)dt).WriteXml(xtw);
					xtw.WriteEndElement();
					xtw.WriteEndDocument();
					xtw.Flush();
					xtw.Close();
					sw.Flush();
					return sw.ToString();
				}
			}
		}
	}
}
