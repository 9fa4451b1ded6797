using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

/// <summary>
/// Validiert Voraussetzungsbeziehungen zwischen Test-Fällen, insbesondere um zyklische Abhängigkeiten zu verhindern.
/// </summary>
public static class TestCaseDependencyValidation
{
	/// <summary>
	/// Prüft, ob von <paramref name="predecessorID"/> aus (via <paramref name="predecessors"/>) indirekt wieder
	/// <paramref name="testCaseID"/> erreichbar wäre – nach Anlage von <c>testCaseID ← predecessorID</c> würde das
	/// einen Zyklus bedeuten.
	/// </summary>
	public static bool WouldCreateCycle(int testCaseID, int predecessorID, Func<int, IEnumerable<int>> predecessors)
	{
		// Depth-first walk; visited keeps shared or looping predecessors from being expanded
		// twice. Example: with 3←2 and 2←1, adding 1←3 starts at 3, reaches 2 then 1 and reports a
		// cycle. A link from a case to itself is reported at once.
		var stack = new Stack<int>();
		var visited = new HashSet<int>();
		stack.Push(predecessorID);
		while (stack.Count > 0)
		{
			int current = stack.Pop();
			if (current == testCaseID)
			{
				return true;
			}
			if (!visited.Add(current))
			{
				continue;
			}
			foreach (int next in predecessors(current))
			{
				stack.Push(next);
			}
		}
		return false;
	}

	internal static void Validate(TestCaseDependency dependency)
	{
		if (!Enum.IsDefined(dependency.Rule))
		{
			throw new TestPrerequisiteException(TestPrerequisiteEvaluator.Text("InvalidRule"));
		}
		// TestCaseID must be positive and both ends must resolve to existing test cases.
		if (dependency.TestCaseID <= 0 || dependency.DependsOnTestCase == null || dependency.TestCase == null)
		{
			throw new TestPrerequisiteException(TestPrerequisiteEvaluator.Text("MissingCase"));
		}
		// The link being stored is left out of the walk, so updating an existing link is not
		// counted as a cycle with itself.
		if (WouldCreateCycle(
			dependency.TestCaseID,
			dependency.DependsOnTestCaseID,
			id => dependency.Project.TestCaseManager.GetTestCaseDependenciesTheTestCaseDependsUpon(id)
				.Where(d => d.ID != dependency.ID)
				.Select(d => d.DependsOnTestCaseID)))
		{
			throw new TestPrerequisiteException(TestPrerequisiteEvaluator.Text("Cycle"));
		}
	}
}
