/*
 * Keeps the LDAP import configurations in memory and round-trips them through an XML string whose
 * root element is "configurations", together with a remembered selected-configuration ID. Loading
 * clears the list, reads each "configuration" child into a new item bound to this collection, and
 * sorts the items by name using ordinal comparison. Storing writes the selected ID and then each
 * item in list order. StoreCopyPreservingUniqueID updates the item that has the same UniqueID, or
 * appends a new one, and then sorts again.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Xml;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import
{
	public class UserLdapImportConfigurationCollection : List<UserLdapImportConfiguration>
	{
		/// <summary>
		/// Filled only from the root attribute during Load and written back by Store; no member
		/// shown here changes it in between.
		/// </summary>
		private Guid _selectedConfigurationUniqueID;

		public UserLdapImportConfigurationCollection(string xml)
		{
			Load(xml);
		}

		public UserLdapImportConfiguration FactoryNewConfiguration()
		{
			return new UserLdapImportConfiguration(this);
		}

		#region Overrides
		public new void Add(UserLdapImportConfiguration item)
		{
			base.Add(item);
		}
		#endregion

		public UserLdapImportConfiguration StoreCopyPreservingUniqueID(UserLdapImportConfiguration source)
		{
			if (source == null)
				throw new ArgumentNullException(nameof(source));

			UserLdapImportConfiguration target = GetByUniqueID(source.UniqueID);
			if (target == null)
			{
				target = FactoryNewConfiguration();
				Add(target);
			}

			target.CopyFromForOwningCollection(source, this);
			// A new item is appended at the end, so the list is sorted again to restore ordinal
			// name order. Ordinal order puts upper case before lower case, so "Zeta" sorts before
			// "alpha".
			Sort(static (a, b) => string.CompareOrdinal(a.Name, b.Name));
			return target;
		}

		private void Load(string xml)
		{
			Clear();

			if (string.IsNullOrEmpty(xml) == false)
			{
				XmlDocument d = new XmlDocument();
				d.LoadXml(xml);
				XmlNode n = d.SelectSingleNode("/configurations");
				// A missing root element or a missing attribute leaves the field at its default
				// value instead of throwing.
				if (n?.Attributes != null)
					XmlHelper.ReadAttribute(out _selectedConfigurationUniqueID, n.Attributes["selectedConfigurationUniqueID"]);

				XmlNodeList nl = d.SelectNodes("/configurations/configuration");
				if (nl != null)
					foreach (XmlNode n2 in nl)
					{
						UserLdapImportConfiguration ldapConfiguration = new UserLdapImportConfiguration(this);
						ldapConfiguration.Load(n2);
						Add(ldapConfiguration);
					}
			}

			Sort(static (a, b) => string.CompareOrdinal(a.Name, b.Name));
		}

		internal string Store()
		{
			// An empty collection stores as null rather than as an empty root element, so the
			// selected ID is not persisted when there are no configurations.
			if (Count <= 0)
				return null;

			XmlDocument d = XmlHelper.CreateDocument();
			XmlElement e = d.CreateElement("configurations");
			d.AppendChild(e);

			e.SetAttribute("selectedConfigurationUniqueID", _selectedConfigurationUniqueID.ToString());

			foreach (UserLdapImportConfiguration ldapImportConfiguration in this)
			{
				XmlElement e2 = d.CreateElement("configuration");
				e.AppendChild(e2);
				ldapImportConfiguration.Store(e2);
			}

			return d.OuterXml;
		}

		public UserLdapImportConfiguration GetByUniqueID(Guid uniqueID)
		{
			foreach (UserLdapImportConfiguration configuration in this)
				if (configuration.UniqueID == uniqueID)
					return configuration;
			// The first item with a matching ID wins, and null is returned when nothing matches.
			return null;
		}
	}
}
