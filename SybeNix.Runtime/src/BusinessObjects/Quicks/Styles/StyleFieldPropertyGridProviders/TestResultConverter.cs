/*
 * Maps test results between the names shown in a property grid and their ObjectID values, and
 * offers a drop-down listing every test result name in the project's test run manager. The grid
 * asks GetStandardValues for the list. ConvertFrom turns a chosen name into its ObjectID, and
 * ConvertTo turns a value back into a name for display. Both try Name first and then ObjectID.
 * GetTestResultIntelligent does the same lookup from a Project, with two more fallbacks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults;


namespace SybeNix.Runtime.Code.BusinessObjects.Quicks.Styles.StyleFieldPropertyGridProviders
{
  public class TestResultConverter : TypeConverter
  {

    /// <summary>
    /// Returning true limits input to the listed values, so free text typed into the grid is
    /// rejected.
    /// </summary>
    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
      return true;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      // context and its Instance must be a QuickStyleFieldPropertyGridProviderBase, or the cast
      // throws.
      var quickStyleFieldPropertyGridProvider = (QuickStyleFieldPropertyGridProviderBase)context.Instance;

      // The leading empty entry lets the user clear the selection, which ConvertFrom turns into
      // null.
      var liste = new List<string> { string.Empty };
      liste.AddRange(from t in quickStyleFieldPropertyGridProvider.AssociatedStyleField.Project.TestRunManager.GetAllTestResults() select t.Name);

      var result = new StandardValuesCollection(liste);
      return result;
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType == typeof(string))
        return true;
      return base.CanConvertTo(context, destinationType);
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      if (sourceType == typeof(string))
        return true;
      return base.CanConvertFrom(context, sourceType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(string))
      {
        // A value that is not a string, or is empty, is shown as null.
        var s = value as string;
        if (String.IsNullOrEmpty(s))
          return null;

        var quickStyleFieldPropertyGridProvider = (QuickStyleFieldPropertyGridProviderBase)context.Instance;
        var testResultsCollections =
          quickStyleFieldPropertyGridProvider.AssociatedStyleField.Project.TestRunManager.GetAllTestResults();

        // Name is tried before ObjectID, so a stored ObjectID is still displayed as its result's
        // name; an unmatched value displays as null.
        var testResult = testResultsCollections.FirstOrDefault(x => string.Equals(x.Name, s))
          ?? testResultsCollections.FirstOrDefault(x => string.Equals(x.ObjectID, s));

        if (testResult != null)
          return testResult.Name;

        return null;
      }

      return base.ConvertTo(
        context,
        culture,
        value,
        destinationType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value == null)
        return null;

      var s = value as string;
      if (String.IsNullOrEmpty(s))
        return null;
      var quickStyleFieldPropertyGridProvider = (QuickStyleFieldPropertyGridProviderBase)context.Instance;
      var testResultsCollections =
        quickStyleFieldPropertyGridProvider.AssociatedStyleField.Project.TestRunManager.GetAllTestResults();

      var testResult = testResultsCollections.FirstOrDefault(x => string.Equals(x.Name, s))
        ?? testResultsCollections.FirstOrDefault(x => string.Equals(x.ObjectID, s));
      // Whether the user picked a name or an ObjectID, the ObjectID is returned; an unknown text
      // yields null.
      if (testResult != null)
        return testResult.ObjectID;

      return null;
    }

    public static TestResult GetTestResultIntelligent(Project project, string value)
    {
      if (string.IsNullOrEmpty(value))
        return null;

      var testResultsCollections = project.TestRunManager.GetAllTestResults();

      // The first of four case-sensitive matches wins: Name, ObjectID, TitleIntelligent, then the
      // invariant-culture ID, so an ID of 42 matches "42".
      var testResult = testResultsCollections.FirstOrDefault(x => String.Equals(x.Name, value))
        ?? testResultsCollections.FirstOrDefault(x => String.Equals(x.ObjectID, value))
        ?? testResultsCollections.FirstOrDefault(x => String.Equals(x.TitleIntelligent, value))
        ?? testResultsCollections.FirstOrDefault(x => String.Equals(x.ID.ToString(CultureInfo.InvariantCulture), value));
      return testResult;
    }
  }
}
