/*
 * Data for the project mail settings page and the form it posts. The index model holds the web
 * base URL, browser warning flags, default sender and SMTP connection values for display, with
 * empty-string defaults instead of null. The save request mirrors these fields as nullable strings
 * and adds a password mode string and an optional password. PasswordModeOptions lists Id/Text
 * pairs for the page.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectMailSettingsIndexViewModel
{
	public string WebAccessBaseUrl { get; set; } = string.Empty;
	public bool CanManageProjectSettings { get; set; }
	public bool WarnTooOldBrowsers { get; set; }
	public bool WarnTooOldBrowsersUserCanHidePermanently { get; set; }
	public bool EMailDefaultSenderEnforce { get; set; }
	public string EMailDefaultSenderAddress { get; set; } = string.Empty;
	public string EMailDefaultSenderDisplayName { get; set; } = string.Empty;
	public string SmtpServer { get; set; } = string.Empty;
	public int SmtpPort { get; set; }
	public bool SmtpEnableSsl { get; set; }
	public bool SmtpUseDefaultCredentials { get; set; }
	public string SmtpUserName { get; set; } = string.Empty;
	public string SmtpUserDomain { get; set; } = string.Empty;
	/// <summary>
	/// Only the presence of a stored password reaches the page, because this model has no field for
	/// the password text.
	/// </summary>
	public bool HasSmtpUserPassword { get; set; }
	public List<ProjectMailSettingsPasswordModeOptionViewModel> PasswordModeOptions { get; set; } = new();
}

public sealed class ProjectMailSettingsPasswordModeOptionViewModel
{
	public string Id { get; set; } = string.Empty;
	public string Text { get; set; } = string.Empty;
}

public sealed class ProjectMailSettingsSaveRequest
{
	public string? WebAccessBaseUrl { get; set; }
	public bool WarnTooOldBrowsers { get; set; }
	public bool WarnTooOldBrowsersUserCanHidePermanently { get; set; }
	public bool EMailDefaultSenderEnforce { get; set; }
	public string? EMailDefaultSenderAddress { get; set; }
	public string? EMailDefaultSenderDisplayName { get; set; }
	public string? SmtpServer { get; set; }
	public int SmtpPort { get; set; }
	public bool SmtpEnableSsl { get; set; }
	public bool SmtpUseDefaultCredentials { get; set; }
	public string? SmtpUserName { get; set; }
	public string? SmtpUserDomain { get; set; }
	public string? SmtpPasswordMode { get; set; }
	public string? SmtpUserPassword { get; set; }
}
