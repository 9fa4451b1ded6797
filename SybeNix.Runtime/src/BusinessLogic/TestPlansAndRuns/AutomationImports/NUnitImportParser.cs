/*
 * Reads an NUnit 3 test-run document into the same case and report types the JUnit parser
 * produces. Parse checks the unqualified test-run root, then rejects the whole document when the
 * run or any suite is cancelled, inconclusive or aborted. ParseCase checks each test-case's
 * placement and maps its result to an outcome. It also rejects cases whose details contradict a
 * pass. Identity hashes use JUnitImportParser.Hash over a profile tag, the suite path and the full
 * name, so they never coincide with JUnit-derived hashes. Duration, start time and message go
 * through AutomationImportParser helpers.
 */
using Newtonsoft.Json;
using System.Xml.Linq;
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.AutomationImports;

internal static class NUnitImportParser {
  internal static JUnitImportReport Parse(XElement root, string xml) {
    // A wrong root name and a namespaced descendant both raise XmlNamespace.
    if (root.Name != "test-run" || root.Descendants().Any(node => node.Name.NamespaceName.Length != 0)) {
      throw new AutomationImportException("XmlNamespace", null);
    }
    string result = AutomationImportParser.Text(root, "result", false);
    // The run result may be empty, Passed, Failed or Skipped.
    if (result is not ("" or "Passed" or "Failed" or "Skipped") ||
        AutomationImportParser.Text(root, "label", false) == "Cancelled" ||
        root.Descendants("test-suite").Any(suite => AutomationImportParser.Text(suite, "label", false) == "Cancelled" ||
          AutomationImportParser.Text(suite, "result", false) is "Inconclusive" or "Aborted")) {
      throw new AutomationImportException("ConflictingStatus", null);
    }
    // Cases are gathered at any depth; ParseCase enforces that each sits directly in a test-suite.
    JUnitImportCase[] cases = root.Descendants("test-case").Select(ParseCase).ToArray();
    return AutomationImportParser.Report(xml, cases);
  }

  private static JUnitImportCase ParseCase(XElement node) {
    if (node.Parent?.Name.LocalName != "test-suite" ||
        node.Ancestors().Any(parent => parent.Name.LocalName is not "test-suite" and not "test-run")) {
      throw new AutomationImportException("CaseParent", null);
    }
    string name = AutomationImportParser.Text(node, "name", true);
    string fullName = AutomationImportParser.Text(node, "fullname", true);
    string className = AutomationImportParser.Text(node, "classname", false);
    string[] suites = node.Ancestors("test-suite").Reverse()
      .Select(s => AutomationImportParser.Text(s, "name", false)).ToArray();
    // The result attribute is required, and any value besides the three listed, such as
    // Inconclusive, fails the import.
    JUnitImportOutcome outcome = AutomationImportParser.Text(node, "result", true) switch {
      "Passed" => JUnitImportOutcome.Success,
      "Failed" => JUnitImportOutcome.Failure,
      "Skipped" => JUnitImportOutcome.Skipped,
      _ => throw new AutomationImportException("ConflictingStatus", null)
    };
    string label = AutomationImportParser.Text(node, "label", false);
    string retryCount = AutomationImportParser.Text(node, "retry-count", false);
    // A passed case conflicts if it has a label, its own failure element, a non-Passed assertion,
    // or an enclosing suite failure not sited at "Child". For example, a suite failure with site
    // "SetUp" rejects its passed children.
    if (label == "Cancelled" || retryCount.Length > 0 && retryCount != "0" || outcome == JUnitImportOutcome.Success &&
        (label.Length > 0 || node.Element("failure") != null ||
         node.Ancestors("test-suite").Any(parent => parent.Element("failure") != null &&
           AutomationImportParser.Text(parent, "site", false) != "Child") ||
         node.Descendants("assertion").Any(a => AutomationImportParser.Text(a, "result", false) is not ("Passed"))
        )) {
      throw new AutomationImportException("ConflictingStatus", null);
    }
    // The hash omits class name and short name, relying on the full name. The message comes from
    // failure, or else reason, with its child elements' text joined by newlines.
    return new JUnitImportCase(
      JUnitImportParser.Hash(JsonConvert.SerializeObject(new {
        Profile = "NUnit3", Suites = suites, FullName = fullName
      })), string.Join(" / ", suites), className, name, outcome,
      AutomationImportParser.Seconds((string)node.Attribute("duration")),
      AutomationImportParser.Timestamp((string)node.Attribute("start-time")),
      AutomationImportParser.Message((node.Element("failure") ?? node.Element("reason")) is { } detail
        ? string.Join("\n", detail.Elements().Select(item => item.Value)) : ""));
  }
}
