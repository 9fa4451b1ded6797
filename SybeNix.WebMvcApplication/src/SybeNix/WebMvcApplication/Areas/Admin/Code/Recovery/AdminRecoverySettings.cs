namespace SybeNix.WebMvcApplication.Areas.Admin.Code.Recovery;

/// <summary>
/// StartTls upgrades a plain connection, ImplicitTls opens with TLS, None sends without encryption.
/// </summary>
public enum AdminSmtpSecurity
{
	StartTls,
	ImplicitTls,
	None
}

/// <summary>
/// Microsoft365 is a separate option from the plain password login.
/// </summary>
public enum AdminSmtpAuthentication
{
	None,
	Password,
	Microsoft365
}

/// <summary>Result of an explicit administrator-supervised SMTP test delivery attempt.</summary>
public enum AdminSmtpTestResult
{
	/// <summary>The recovery mail was accepted by the configured SMTP server. Delivery is not guaranteed.</summary>
	Accepted,

	/// <summary>The saved configuration is incomplete or unsafe.</summary>
	InvalidSettings,

	/// <summary>The secure connection could not be established or validated.</summary>
	CertificateOrTls,

	/// <summary>The configured sender or credentials were rejected.</summary>
	AuthenticationRejected,

	/// <summary>The signed-in administrator's mailbox was rejected.</summary>
	RecipientRejected,

	/// <summary>The SMTP server could not be reached or did not answer within the timeout.</summary>
	ConnectionFailed,

	/// <summary>The server rejected delivery without a more specific safe category.</summary>
	Failed
}
