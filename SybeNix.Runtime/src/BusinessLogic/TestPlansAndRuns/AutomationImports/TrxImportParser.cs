/*
 * Turns a parsed Visual Studio TRX TestRun element into the shared import report and refuses
 * anything ambiguous. Parse first checks the namespace, the run summary, that results sit directly
 * under Results, and that definition ids are unique. It then hands each result to ParseCase, which
 * joins it to its UnitTest definition by testId to get the class name and storage. Every rejection
 * is an AutomationImportException carrying a short code, and the raw XML goes to
 * AutomationImportParser.Report along with the cases.
 */
using System.Globalization;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;

/// <summary>
/// Parses conservative Visual Studio <c>TestRun</c> XML.
/// </summary>
internal static class TrxImportParser
{
  /// <summary>
  /// Visual Studio TRX namespace.
  /// </summary>
  private static readonly XNamespace Ns = "http://microsoft.com/schemas/VisualStudio/TeamTest/2010";

  /// <summary>
  /// Parses a TRX XML document into a Test Case Manager import model.
  /// </summary>
  /// <param name="root">Parsed TRX root element.</param>
  /// <param name="xml">Original XML payload passed to the generic parser.</param>
  /// <returns>Parsed Test Case Manager import report.</returns>
  /// <exception cref="AutomationImportException">Thrown when the TRX contains conflicting or malformed result data.</exception>
  internal static JUnitImportReport Parse(XElement root, string xml)
  {
    // Every descendant must be in the TRX namespace, so a single foreign or unqualified element
    // rejects the whole document.
    if (root.Name != Ns + "TestRun"
        || root.Descendants().Any(node => node.Name.Namespace != Ns))
      throw new AutomationImportException("XmlNamespace");
    var summary = root.Element(Ns + "ResultSummary");
    // A blank summary outcome is accepted, as are Completed, Passed and Failed; any other
    // run-level outcome is treated as conflicting with the per-test results.
    if (summary is not null
        && AutomationImportParser.Text(summary, "outcome", required: false) is not ("" or "Completed" or "Passed" or "Failed"))
      throw new AutomationImportException("ConflictingStatus");
    if (summary is not null)
    {
      var runInfos = summary.Element(Ns + "RunInfos");
      // The == true comparison lets a missing RunInfos element pass, while any RunInfo reporting
      // Error or Aborted rejects the run.
      if (runInfos?.Elements().Any(info
                                   => AutomationImportParser.Text(info, "outcome", required: false)
                                      is "Error" or "Aborted") == true)
        throw new AutomationImportException("ConflictingStatus");
    }
    var resultContainer = root.Element(Ns + "Results");
    var results = resultContainer?.Elements().ToArray() ?? [];
    // Counting every UnitTestResult descendant catches results placed outside Results. For
    // example, two direct children plus one nested elsewhere gives 3 against 2 and throws
    // CaseParent.
    if (results.Any(node => node.Name != Ns + "UnitTestResult")
        || root.Descendants(Ns + "UnitTestResult").Count() != results.Length)
      throw new AutomationImportException("CaseParent");
    var definitionsContainer = root.Element(Ns + "TestDefinitions");
    var definitions = definitionsContainer?.Elements(Ns + "UnitTest").ToArray() ?? [];
    // Rejecting duplicate ids here guarantees the SingleOrDefault lookup in ParseCase finds at
    // most one definition.
    if (definitions.GroupBy(node => AutomationImportParser.Text(node, "id", required: true))
                   .Any(group => group.Count() > 1))
      throw new AutomationImportException("DuplicateCase");
    // Cases keep the order of the Results children.
    var cases = results.Select(node => ParseCase(node, definitions)).ToArray();
    return AutomationImportParser.Report(xml, cases);
  }

  /// <summary>
  /// Parses one TRX unit test result.
  /// </summary>
  /// <param name="node">Unit test result node.</param>
  /// <param name="definitions">Unit test definitions.</param>
  /// <returns>Normalized JUnit import case.</returns>
  /// <exception cref="AutomationImportException">Thrown when one TRX unit test result is ambiguous.</exception>
  private static JUnitImportCase ParseCase(XElement node, XElement[] definitions)
  {
    var testId = AutomationImportParser.Text(node, "testId", required: true);
    var name = AutomationImportParser.Text(node, "testName", required: true);
    // A result without a matching definition still parses, with an empty class name and empty
    // storage.
    var definition = definitions.SingleOrDefault(item => AutomationImportParser.Text(item, "id", required: true) == testId);
    var method = definition?.Element(Ns + "TestMethod");
    var className = method is null ? "" : AutomationImportParser.Text(method, "className", required: false);
    var storage = definition is null ? "" : AutomationImportParser.Text(definition, "storage", required: false);
    var outcome = AutomationImportParser.Text(node, "outcome", required: true) switch
                  {
                    "Passed" => JUnitImportOutcome.Success,
                    "Failed" or "Error" or "Timeout" => JUnitImportOutcome.Failure,
                    "NotExecuted" => JUnitImportOutcome.Skipped,
                    _ => throw new AutomationImportException("ConflictingStatus")
                  };
    // Nested InnerResults are refused rather than flattened. A Passed result that carries
    // ErrorInfo contradicts itself and is also refused.
    if (node.Element(Ns + "InnerResults") is not null
        || (outcome == JUnitImportOutcome.Success && node.Element(Ns + "Output")?.Element(Ns + "ErrorInfo") is not null))
      throw new AutomationImportException("ConflictingStatus");
    TimeSpan? duration = null;
    var durationText = (string?) node.Attribute("duration");
    if (durationText is not null)
    {
      // The "c" format expects text such as "00:00:01.5000000", which gives 1.5 seconds. Negative
      // durations or more than int.MaxValue seconds throw, and a missing attribute leaves the
      // duration null.
      if (!TimeSpan.TryParseExact(durationText, "c", CultureInfo.InvariantCulture, out var parsedDuration)
          || parsedDuration < TimeSpan.Zero
          || parsedDuration.TotalSeconds > int.MaxValue)
        throw new AutomationImportException("InvalidDuration");
      duration = parsedDuration;
    }
    var errorInfo = node.Element(Ns + "Output")?.Element(Ns + "ErrorInfo");
    // The text of each ErrorInfo child is joined with newlines before Message shapes it into the
    // case details.
    var details = errorInfo is null ? "" : string.Join('\n', errorInfo.Elements().Select(item => item.Value));
    // The key hashes testId, class name and test name, so the same result yields the same key on
    // every import; changing any of these fields changes the key.
    var stableKey = JUnitImportParser.Hash(JsonConvert.SerializeObject(new
                                                                    {
                                                                      Format = "TRX",
                                                                      TestId = testId,
                                                                      ClassName = className,
                                                                      TestName = name
                                                                    }));
    // The definition's storage value becomes the case's suite.
    return new JUnitImportCase(stableKey, storage, className, name, outcome, duration, AutomationImportParser.Timestamp((string?) node.Attribute("startTime")), AutomationImportParser.Message(details));
  }
}
