/*
 * Chooses the default attribute style for test cases. With no parent test unit, it uses the
 * project-wide default for test cases from the settings. Otherwise it uses the parent test unit's
 * effective default style, reached by casting the unit to IAttributeAware.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.Runtime.Code.BusinessLogic.Attributes
{
    public sealed class AttributeStyleDefaultController
    {
        public AttributeStyleDefaultController(Project project)
        {
            _project = project;
        }

        public AttributeStyle GetDefaultAttributeStyleForTestCases(TestUnit parentTestUnit)
        {
            if (parentTestUnit == null)
            {
                return _project.Settings.SettingsAttributeStyles.GetDefaultAttributeStyleFor(AttributeStyleFor.TestCases);
            }
            return ((IAttributeAware)parentTestUnit).EffectiveDefaultAttributeStyleForThisElement;
        }

        #region Variables
        private Project _project;
        #endregion
    }
}
