/*
 * Forwards log4net events to a remote logging web service, filtered by an optional level range, as
 * asynchronous calls. ActivateOptions has to run before Append: it builds the service client once,
 * applies the URL, timeout and proxy settings, and subscribes to completion so that failed calls
 * still reach log4net's ErrorHandler. OnClose disposes the client and clears the field. Setup and
 * send errors go to the ErrorHandler and do not propagate.
 */
using System;
using System.ComponentModel;
using System.Net;
using SybeNix.Runtime.com.sybenix.www;
using SybeNix.Runtime.Properties;
using Zeta.EnterpriseLibrary.Tools;
using Zeta.EnterpriseLibrary.Logging;
using log4net.Appender;
using log4net.Core;
using log4net.Filter;

namespace SybeNix.Runtime.Code.Sys
{
	public enum WebProxyUsage
	{
		NoProxy = 0,
		CustomProxy = 1,
		DefaultProxy = 2
	}

	/// <summary>
	/// So kann die Logging-Ausgabe direkt über ein Webservice an andere Anwendungen weitergeleitet werden.
	/// </summary>
	public class WebServiceAppender : AppenderSkeleton
	{
		/// <summary>
		/// Nullable so that "unset" can be told apart from an explicit value; the getters report
		/// true when unset, but the CustomProxy setup falls back to WebProxy's own defaults
		/// instead.
		/// </summary>
		private bool? _proxyBypassOnLocal;
		private bool? _proxyUseDefaultCredentials;
		private LoggingService _loggingService;

		public WebServiceAppender()
		{
			UseProxy = WebProxyUsage.DefaultProxy;
		}

		public LevelRangeFilter Filter { get; set; }

		public string ApiKey { get; set; }

		public string Url { get; set; }

		public int TimeoutSeconds { get; set; }

		public WebProxyUsage UseProxy { get; set; }

		public string ProxyUrl { get; set; }

		public bool ProxyBypassOnLocal
		{
			get => _proxyBypassOnLocal ?? true;
            set => _proxyBypassOnLocal = value;
        }

		public bool ProxyUseDefaultCredentials
		{
			get => _proxyUseDefaultCredentials ?? true;
            set => _proxyUseDefaultCredentials = value;
        }

		public string ProxyCredentialsDomain { get; set; }

		public string ProxyCredentialsUserName { get; set; }

		public string ProxyCredentialsPassword { get; set; }
        
		public override void ActivateOptions()
		{
			base.ActivateOptions();
			InitializeServiceConnection();
		}

		/// <summary>
		/// Write the logging event to the logging service.
		/// </summary>
		/// <param name="loggingEvent">The logging event to log.</param>
	    protected override void Append(LoggingEvent loggingEvent)
		{
			try
			{
				// With no filter every level passes; otherwise both bounds are inclusive, so
				// Info..Error passes Warn and drops Debug.
				if (Filter == null || (loggingEvent.Level >= Filter.LevelMin && loggingEvent.Level <= Filter.LevelMax))
				{
					var message = loggingEvent.RenderedMessage;
					if (!string.IsNullOrEmpty(message))
					{
						// A null message stays null; only non-empty text is trimmed.
						message = message.Trim();
					}

					var communicationInformation = new WebServiceCommunicationInformation
					{
						ApiKey = ApiKey,
						ExceptionSerializedAsString = StringHelper.SerializeToString(loggingEvent.ExceptionObject),
						Level = loggingEvent.Level.Name,
						Message = message,
						ContextInformation = LoggingInformation.All
					};

					// The call returns at once and its outcome arrives in LogCompleted; the new
					// Guid is the per-call user state. If activation never created the client,
					// this throws and the catch below reports it.
					_loggingService.LogAsync(communicationInformation, Guid.NewGuid());
				}
			}
			catch (Exception ex)
			{
				ErrorHandler.Error(Resources.SR_WebServiceAppender_Append_LoggingService, ex, ErrorCode.WriteFailure);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this appender requires a <see cref="P:log4net.Appender.AppenderSkeleton.Layout"/> to be set.
		/// </summary>
		/// <returns>false in this case.</returns>
        protected override bool RequiresLayout => false;

		protected override void OnClose()
		{
			base.OnClose();

			if (_loggingService != null)
			{
				_loggingService.Dispose();
				_loggingService = null;
			}
		}

        #region Utility members

        private void InitializeServiceConnection()
		{
			try
			{
				// Repeated activation reuses the existing client instead of replacing it.
				if (_loggingService == null)
				{
					_loggingService = new LoggingService();
					_loggingService.LogCompleted += _serviceLogging_LogCompleted;

					if (!string.IsNullOrEmpty(Url))
					{
						_loggingService.Url = Url;
					}

					if (TimeoutSeconds > 0)
					{
						// Converts seconds to milliseconds, so 30 becomes 30000; zero or negative
						// keeps the client's own timeout.
						_loggingService.Timeout = TimeoutSeconds*1000;
					}

					switch (UseProxy)
					{
						case WebProxyUsage.CustomProxy:
							var proxy = new WebProxy();
							// A null or malformed ProxyUrl throws here; the client already exists,
							// so it keeps running without this proxy and the error is reported
							// below.
							proxy.Address = new Uri(ProxyUrl);
							proxy.BypassProxyOnLocal = _proxyBypassOnLocal ?? proxy.BypassProxyOnLocal;
							proxy.UseDefaultCredentials = _proxyUseDefaultCredentials ?? proxy.UseDefaultCredentials;

							// Explicit credentials are attached only when default credentials are
							// switched off.
							if (!proxy.UseDefaultCredentials)
							{
								var credentials = new NetworkCredential();
								credentials.Domain = ProxyCredentialsDomain;
								credentials.UserName = ProxyCredentialsUserName;
								credentials.Password = ProxyCredentialsPassword;

								proxy.Credentials = credentials;
							}
							_loggingService.Proxy = proxy;
							break;
						case WebProxyUsage.NoProxy:
							// A WebProxy with no address sends requests directly.
							_loggingService.Proxy = new WebProxy();
							break;
						case WebProxyUsage.DefaultProxy:
							_loggingService.Proxy = WebRequest.GetSystemWebProxy();
							break;
					}
				}
			}
			catch (Exception ex)
			{
				ErrorHandler.Error(Resources.SR_WebServiceAppender_InitializeServiceConnection_Service, ex, ErrorCode.GenericFailure);
			}
		}

		private void _serviceLogging_LogCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// This is the only place send failures surface, since Append has already returned.
			if (e.Error != null)
			{
				ErrorHandler.Error(Resources.SR_WebServiceAppender_Append_LoggingService, e.Error, ErrorCode.WriteFailure);
			}
		}
        #endregion
    }
}
