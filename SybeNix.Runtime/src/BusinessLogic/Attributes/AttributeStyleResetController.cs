using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes
{
	/// <summary>
	/// Centralizes the logic for reseting all AttributeStyles
	/// </summary>
	public sealed class AttributeStyleResetController
	{
		private readonly Project _project;

		public AttributeStyleResetController(Project project)
		{
			_project = project;
		}

		/// <summary>
		/// Calls ResetAllChildren on all children IAttributeAwares in recursive fashion. This logic is in the child objects itself, because the reset logic may differ.
		/// </summary>
		public void ResetAllChildren(IAttributeAware attributeAware)
		{
			// A null input or a node without children does nothing. The starting node's own
			// default is left untouched; only its descendants are reset.
			var childAttributeAwares = attributeAware?.ChildAttributeAwares;

			if (childAttributeAwares != null)
			{
				foreach (var childAttributeAware in childAttributeAwares)
				{
					doResetAllChildren(childAttributeAware);
				}
			}
		}

		private static void doResetAllChildren(IAttributeAware attributeAware)
		{
			if (attributeAware != null)
			{
				// Only nodes that have a default are stored, so untouched nodes cause no database
				// writes.
				if (attributeAware.DefaultAttributeStyleForChildElements != null)
				{
					attributeAware.DefaultAttributeStyleForChildElements = null;
					attributeAware.StoreDefaultAttributeStyleForChildElements();
				}

				// Recursion goes on below a node even when that node had no default. There is no
				// guard against cycles, so the child links must form a tree.
				var childAttributeAwares = attributeAware.ChildAttributeAwares;

				if (childAttributeAwares != null)
				{
					foreach (var childAttributeAware in childAttributeAwares)
					{
						doResetAllChildren(childAttributeAware);
					}
				}
			}
		}
	}
}
