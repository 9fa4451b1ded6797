/*
 * Keeps a proxy's credentials in serializable fields and builds a proxy from them again. The
 * password is held only in encrypted form through unencryptedPassword. The WebProxy getter
 * decrypts it into a new credential on a freshly obtained system proxy.
 */
using System;
using System.Net;
using Ralvenor.VoyagerLibrary.Core.Tools.Text;

namespace SybeNix.Runtime.Code.Http;

[Serializable]
public class WebProxySerializator
{
	private readonly string _domain;
	private string _encryptedPassword;
	private readonly string _userName;

	public WebProxySerializator(IWebProxy webProxy)
	{
		if (webProxy is not null)
		{
			// When the credentials are not a NetworkCredential, all fields stay null and the
			// getter returns the bare system proxy.
			NetworkCredential credential = webProxy.Credentials as NetworkCredential;
			if (credential is not null)
			{
				_domain = credential.Domain;
				unencryptedPassword = credential.Password;
				_userName = credential.UserName;
			}
		}
	}

	public IWebProxy WebProxy
	{
		get
		{
			if (_domain is not null || unencryptedPassword is not null || _userName is not null)
			{
				NetworkCredential credential = new()
				{
					Domain = _domain,
					Password = unencryptedPassword,
					UserName = _userName
				};
				IWebProxy systemWebProxy = WebProxyHelper.SafeGetSystemWebProxy();
				if (systemWebProxy is not null)
				{
					systemWebProxy.Credentials = credential;
				}
				// Null when the system proxy could not be obtained.
				return systemWebProxy;
			}
			return WebProxyHelper.SafeGetSystemWebProxy();
		}
	}

	private string unencryptedPassword
	{
		get => StringHelper.DecryptString(_encryptedPassword, false);
		set => _encryptedPassword = StringHelper.EncryptString(value);
	}
}
