/*
 * Holds the settings for a bug tracker import into test cases and saves part of them to XML and
 * back. ToXml builds an "importInfo" root that carries the name prefix, suffix, project name,
 * project ID and attachment flag as attributes, then passes that element to the associations
 * collection. FromXml clears first, then looks for the same element beneath the given node and
 * reads it back.
 */
using BugTrackerApi.Common.Objects;
using System.Xml;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.BugTracker
{
	// The program's own Project namespaces would hide the project class here.
	using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

	public sealed class BugTrackerImportIntoTestCasesInformation
	{
		/// <summary>
		/// Project, ParentTestUnit and Issues are never written or read by the XML methods, so
		/// callers set them directly.
		/// </summary>
		public Project Project { get; set; }
		public TestUnit ParentTestUnit { get; set; }
		public DorbevanIssue[] Issues { get; set; }
		public bool ImportAttachments { get; set; }
		public string BugTrackerProjectName { get; set; }
		public string BugTrackerProjectID { get; set; }
		public string TestCaseNamePrefix { get; set; }
		public string TestCaseNameSuffix { get; set; }
		public BugTrackerImportIntoTestCasesAssociationInformationCollection Associations { get; set; }

		public bool IsValid
		{
			// Only the project name and at least one association are required; prefix, suffix and
			// project ID may be empty.
			get { return !string.IsNullOrEmpty(BugTrackerProjectName) && Associations != null && Associations.Count > 0; }
		}

		public string ToXml()
		{
			XmlDocument document = XmlHelper.CreateDocument();
			XmlElement el = document.CreateElement("importInfo");
			document.AppendChild(el);
			// Because the root is the parent, the attributes land on importInfo itself and the
			// associations go beneath it.
			ToXml(el);
			return document.OuterXml;
		}

		internal void ToXml(XmlElement parentNode)
		{
			if (parentNode.OwnerDocument != null)
			{
				XmlAttribute xa = parentNode.OwnerDocument.CreateAttribute("testCaseNamePrefix");
				parentNode.Attributes.Append(xa);
				xa.Value = TestCaseNamePrefix;

				xa = parentNode.OwnerDocument.CreateAttribute("testCaseNameSuffix");
				parentNode.Attributes.Append(xa);
				xa.Value = TestCaseNameSuffix;

				xa = parentNode.OwnerDocument.CreateAttribute("projectName");
				parentNode.Attributes.Append(xa);
				xa.Value = BugTrackerProjectName;

				xa = parentNode.OwnerDocument.CreateAttribute("projectID");
				parentNode.Attributes.Append(xa);
				xa.Value = BugTrackerProjectID;

				xa = parentNode.OwnerDocument.CreateAttribute("importAttachments");
				parentNode.Attributes.Append(xa);
				// Invariant culture yields "True" or "False" whatever the locale.
				xa.Value = ImportAttachments.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}

			if (Associations != null)
			{
				Associations.ToXml(parentNode);
			}
		}

		public void FromXml(string xml)
		{
			Clear();
			// Null or empty input leaves the object cleared.
			if (!string.IsNullOrEmpty(xml))
			{
				XmlDocument document = XmlHelper.CreateDocument();
				document.LoadXml(xml);
				// The document node is passed, so the overload finds importInfo as its child,
				// matching what ToXml produces.
				FromXml(document);
			}
		}

		public void FromXml(XmlNode parentNode)
		{
			Clear();

			XmlNode node = parentNode.SelectSingleNode("importInfo");
			if (node != null)
			{
				if (node.Attributes != null)
				{
					string tmp;
					// A missing attribute keeps the current value: null for prefix, suffix and
					// name after Clear, but the pre-call value for projectID and
					// importAttachments, which Clear leaves untouched.
					XmlHelper.ReadAttribute(out tmp, node.Attributes["testCaseNamePrefix"], TestCaseNamePrefix);
					TestCaseNamePrefix = tmp;

					XmlHelper.ReadAttribute(out tmp, node.Attributes["testCaseNameSuffix"], TestCaseNameSuffix);
					TestCaseNameSuffix = tmp;

					XmlHelper.ReadAttribute(out tmp, node.Attributes["projectName"], BugTrackerProjectName);
					BugTrackerProjectName = tmp;

					XmlHelper.ReadAttribute(out tmp, node.Attributes["projectID"], BugTrackerProjectID);
					BugTrackerProjectID = tmp;

					bool tmp2;
					XmlHelper.ReadAttribute(out tmp2, node.Attributes["importAttachments"], ImportAttachments);
					ImportAttachments = tmp2;
				}

				// If no importInfo node exists, the previous collection stays, emptied by Clear.
				Associations = new BugTrackerImportIntoTestCasesAssociationInformationCollection();
				Associations.FromXml(node);
			}
		}

		public void Clear()
		{
			TestCaseNamePrefix = null;
			TestCaseNameSuffix = null;
			if (Associations != null)
			{
				// The collection instance is kept and emptied, so IsValid becomes false.
				Associations.Clear();
			}
			BugTrackerProjectName = null;
		}
	}
}
