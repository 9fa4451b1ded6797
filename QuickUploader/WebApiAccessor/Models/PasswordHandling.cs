namespace QuickUploader.WebApiAccessor.Models;

/// <summary>
/// Provides a password and a method how to use it.
/// </summary>
public sealed class PasswordHandling
{
	/// <summary>
	/// If true, use a password. In this case you need to provide <see cref="PasswordMode"/> and <see cref="Password"/>.
	/// </summary>
	public bool Use { get; set; }

	/// <summary>
	/// The password to use.
	/// </summary>
	public string Password { get; set; }

	/// <summary>
	/// Sets the way of including the password in the e-mail notification.
	/// </summary>
	public UploadPasswordMode PasswordMode { get; set; }

}
