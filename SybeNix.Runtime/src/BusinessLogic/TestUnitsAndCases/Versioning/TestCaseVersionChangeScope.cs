/*
 * Wraps a change to a test case so that a revision can be captured when the change completes.
 * Scopes chain through an async-local ambient value. A nested scope on the same case skips every
 * check and every capture. A top-level scope checks the user, opens a release review transaction
 * if none is current, and locks the listed tables. It then rejects a reused operation ID or a
 * stale expected head before becoming ambient. Complete captures and commits; Dispose restores the
 * previous scope.
 */
#nullable enable
using System;
using System.Threading;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;

public sealed class TestCaseVersionChangeScope : IDisposable
{
	/// <summary>
	/// Scopes are kept per async flow, so scopes on other threads or tasks never see each other.
	/// </summary>
	static readonly AsyncLocal<TestCaseVersionChangeScope?> ambient = new();

	readonly TestCaseVersionChangeScope? previous;
	readonly TestCase item;
	readonly User? user;
	readonly ReleaseReviewTransaction? owned;
	readonly bool nested;
	readonly string operationID;
	readonly string note;
	bool complete;

	internal string? RestoredFromID { get; set; }

	public TestCaseRevision? Revision { get; private set; }

	internal static bool Contains(TestCase item)
	{
		// Walks from the innermost scope outward and skips other projects. A match is by reference
		// or by a shared positive ID, so unsaved cases match only by reference.
		for (var current = ambient.Value; current != null; current = current.previous)
		{
			if (current.item.Project != item.Project)
			{
				continue;
			}

			if (ReferenceEquals(current.item, item)
				|| (current.item.ID > 0 && current.item.ID == item.ID))
			{
				return true;
			}
		}

		return false;
	}

	internal TestCaseVersionChangeScope(
		TestCase item,
		User? user,
		string? expectedHead,
		string? operationID,
		string? note
	)
	{
		this.item = item;
		this.user = user;
		this.operationID = operationID ?? Guid.NewGuid().ToString("D");
		this.note = note ?? "";
		// A supplied operation ID must parse as a GUID, and a note longer than 10000 characters is
		// rejected.
		if (!Guid.TryParse(this.operationID, out _) || this.note.Length > 10000)
		{
			throw TestCaseVersionService.Error("Invalid");
		}

		nested = Contains(item);
		previous = ambient.Value;
		// Quick items and nested scopes only register as ambient, with no permission check,
		// transaction or locks, and Complete captures nothing for them.
		if (item.IsQuick || nested)
		{
			ambient.Value = this;
			return;
		}

		if (item.ID > 0)
		{
			TestCaseVersionService.Check(item.Project, user, item.ID, true);
		}
		else if (user == null || user.Project != item.Project || !user.IsActive)
		{
			throw TestCaseVersionService.Error("Forbidden");
		}

		if (ReleaseReviewTransaction.Current(item.Project) == null)
		{
			owned = new ReleaseReviewTransaction(item.Project);
		}

		try
		{
			var transaction = ReleaseReviewTransaction.Current(item.Project)!;

			foreach (var tableName in new[]
			{
				"Users",
				"UserGroups",
				"UserMemberships",
				"ObjectPermissions",
				"TestSuits",
				"TestCases",
				"TestCaseVariants",
				"TestCaseVariantValues",
				"Attributes",
				"AttributeStyleFields",
				"Settings",
				"Attachments",
				"TestCaseDependencies",
				"ReusableTestStepBlocks",
				"ReusableTestStepRevisions",
				"ReusableTestStepSections",
				"TestCaseRevisions",
				"TestCaseRevisionAssets",
				"Tags",
				"ChainElements",
				"ReqChapters"
			})
			{
				if (!transaction.TryLockVistaTable(tableName))
				{
					// If the transaction cannot lock the table its own way, this query holds a
					// table lock until the transaction ends.
					transaction.Value($"SELECT COUNT(*) FROM [{tableName}] WITH (TABLOCK,HOLDLOCK)");
				}
			}

			var activeValue = transaction.Value(
				"SELECT [IsActive] FROM [Users] WHERE [ID]=@ID",
				("@ID", user!.ID)
			);
			// The active flag is re-read inside the transaction. Existing cases need reusable-step
			// permission, and new cases need creation permission on their test unit.
			if (activeValue == null || activeValue is DBNull || !Convert.ToBoolean(activeValue)
				|| (item.ID > 0
					? !item.Project.ObjectPermissionManager.HasReusableStepPermission(transaction, user, item, true)
					: item.TestUnit == null || !item.Project.ObjectPermissionManager.HasLibraryCreationPermission(transaction, user, item.TestUnit)))
			{
				throw TestCaseVersionService.Error("Forbidden");
			}

			if (item.ID > 0 && TestCaseVersionService.Rows(
					item.Project,
					"SELECT [ID] FROM [TestCaseRevisions] WHERE [TestCaseID]=@ID AND [OperationID]=@Operation",
					("@ID", item.ID),
					("@Operation", this.operationID)
				).Length > 0
			)
			{
				throw TestCaseVersionService.Error("Conflict");
			}

			var head = item.ID > 0 ? TestCaseVersionService.GetHeadCore(item.Project, item.ID) : null;
			// When no head exists, only an empty expectedHead matches; a null expectedHead skips
			// the check.
			if (expectedHead != null && expectedHead != (head?.ID ?? ""))
			{
				throw TestCaseVersionService.Error("Conflict");
			}

			if (item.ID > 0 && head == null)
			{
				// An existing case with no revision gets a baseline revision first, under a fresh
				// operation ID.
				TestCaseVersionService.CaptureCore(item, user.ID, Guid.NewGuid().ToString("D"), "", true);
			}

			ambient.Value = this;
		}
		catch (Exception original)
		{
			try
			{
				owned?.Dispose();
			}
			catch (Exception cleanup)
			{
				throw new AggregateException("Test case version initialization cleanup failed.", original, cleanup);
			}
			throw;
		}
	}

	public void Complete()
	{
		Complete(false);
	}

	public void Complete(bool recordOperation)
	{
		if (complete)
		{
			return;
		}

		// Captures only while the case still exists, so a case deleted inside the scope yields no
		// revision.
		if (!item.IsQuick && !nested && item.ID > 0 && TestCaseVersionService.Rows(item.Project, "SELECT [ID] FROM [TestCases] WHERE [ID]=@ID", ("@ID", item.ID)).Length > 0)
		{
			Revision = TestCaseVersionService.CaptureCore(item, user!.ID, operationID, note, false, RestoredFromID, recordOperation);
		}

		owned?.Commit();
		complete = true;
	}

	public void Dispose()
	{
		// Runs whether or not Complete was called, and the data cache is invalidated in both
		// cases.
		ambient.Value = previous;
		owned?.Dispose();
		item.Project.DataQuerier.CacheManager.InvalidateData();
	}
}
