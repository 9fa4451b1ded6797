using System;
using System.IO;
using System.Text.Json;
using Microsoft.AspNetCore.DataProtection;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Settings;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Projects;

/// <summary>Persists editable project-creation defaults in the admin database settings, keeping the SQL password protected.</summary>
internal sealed class ProjectCreationDefaultsStore
{
	private const string SettingsKey = "ProjectCreationDefaults.V1";

	/// <summary>Gets the purpose-separated protector for the stored SQL password.</summary>
	private readonly IDataProtector protector;

	public ProjectCreationDefaultsStore(IDataProtectionProvider protection)
	{
		// Changing this purpose string makes every password blob already stored unreadable.
		protector = protection.CreateProtector("SybeNixManagement.ProjectCreationDefaults.SqlPassword.v1");
	}

	/// <summary>Reads the edit model and password blob; the plaintext browser model never receives a retained password.</summary>
	internal (AdminProjectCreationDefaultsModel defaults, string ProtectedPassword) Read()
	{
		string? stored = AdminDatabaseSettingsManager.GetValue(SettingsKey);
		if (stored == null)
		{
			// With nothing saved yet, defaults come back empty and no password blob is returned.
			return (new AdminProjectCreationDefaultsModel(), null);
		}
		Document document = JsonSerializer.Deserialize<Document>(stored) ?? throw new InvalidDataException("Invalid project creation defaults.");
		// The stored form never carries plaintext; the flag only tells the page whether a
		// protected password exists.
		document.Form.SqlPassword = null;
		document.Form.HasStoredSqlPassword = !string.IsNullOrEmpty(document.ProtectedPassword);
		return (document.Form, document.ProtectedPassword);
	}

	/// <summary>Reads a password only when the requested SQL identity is identical to the explicitly saved defaults.</summary>
	internal string? ReadPasswordFor(string server, string user)
	{
		var (form, protectedPassword) = Read();
		return protectedPassword != null && SameIdentity(form, server, user)
			? protector.Unprotect(protectedPassword)
			: null;
	}

	/// <summary>Stores the defaults, preserves a matching password and clears the submitted plaintext property.</summary>
	internal void Save(AdminProjectCreationDefaultsModel form)
	{
		var (existing, protectedPassword) = Read();
		// A new password is protected and stored; a blank one keeps the old blob only for the same
		// server and user, and integrated security or no server drops it.
		protectedPassword = form.UseIntegratedSecurity || string.IsNullOrEmpty(form.SqlServer)
			? null
			: string.IsNullOrEmpty(form.SqlPassword)
				? SameIdentity(existing, form.SqlServer, form.SqlUserName) ? protectedPassword : null
				: protector.Protect(form.SqlPassword);
		// SQL authentication with a server but no password from the form or from a matching saved
		// identity is rejected before anything is written.
		if (!form.UseIntegratedSecurity && !string.IsNullOrEmpty(form.SqlServer) && protectedPassword == null)
		{
			throw new ProjectCreationValidationException("SqlPasswordRequired");
		}
		// The plaintext is cleared before serialization so only the protected blob reaches the
		// settings store.
		form.SqlPassword = null;
		form.HasStoredSqlPassword = false;
		AdminDatabaseSettingsManager.SetValue(SettingsKey, JsonSerializer.Serialize(new Document(form, protectedPassword)));
	}

	/// <summary>Compares explicitly saved defaults against a submitted identity without treating another account as authorized.</summary>
	private static bool SameIdentity(AdminProjectCreationDefaultsModel form, string server, string user)
	{
		// Server names compare case-insensitively and user names exactly, both after trimming the
		// request, so a different account never reuses the stored password.
		return !form.UseIntegratedSecurity
			&& string.Equals(form.SqlServer, server?.Trim(), StringComparison.OrdinalIgnoreCase)
			&& string.Equals(form.SqlUserName, user?.Trim(), StringComparison.Ordinal);
	}

	/// <summary>Persisted JSON shape.</summary>
	private sealed record Document(AdminProjectCreationDefaultsModel Form, string ProtectedPassword);
}
