/*
 * A hosted background service that builds localized plain-text mails and sends them over SMTP with
 * MailKit. Staging methods read the current settings, build a message, and write the settings and
 * message pair to a bounded channel without waiting. ExecuteAsync is the single reader: it sends
 * each pair and then disposes the message. The test path skips the queue, sends at once and
 * returns a classified result. FromHost turns host SMTP settings into the configuration used here,
 * filling in default port, security and authentication.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MimeKit;
using MimeKit.Text;
using MailKit;
using MailKit.Net.Smtp;
using MailKit.Security;
using RuntimeWebMain.Services;
using Resources;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Recovery;

namespace SybeNix.WebMvcApplication.Areas.Admin.Code.Recovery;

/// <summary>Admin-owned recovery-mail queue. Delivery settings are read when each message is staged.</summary>
public sealed class AdminRecoveryMail:BackgroundService {
  /// <summary>
  /// Called on every staging and test call, so a settings change applies to the next message. A
  /// queued message keeps the settings captured when it was staged.
  /// </summary>
  readonly Func<AdminSmtpConfiguration> _settings;
  readonly ILogger<AdminRecoveryMail> _logger;
  public AdminRecoveryMail(AdminSmtpStore settings,ILogger<AdminRecoveryMail> logger) : this(settings.GetDeliverySettings,logger) { }
  /// <summary>
  /// Holds at most 32 pending messages. With the default full mode, TryWrite returns false when the
  /// queue is full instead of waiting, so callers never block.
  /// </summary>
  readonly Channel<(AdminSmtpConfiguration,MimeMessage)> _queue=Channel.CreateBounded<(AdminSmtpConfiguration,MimeMessage)>(
    new BoundedChannelOptions(32) { SingleReader=true });
  /// <summary>
  /// Accepts any settings source. The public constructor binds it to the store's
  /// GetDeliverySettings.
  /// </summary>
  internal AdminRecoveryMail(Func<AdminSmtpConfiguration> settings,ILogger<AdminRecoveryMail> logger) {
    _settings=settings;
    _logger=logger;
  }

  /// <summary>Whether a delivery destination has been configured.</summary>
  public bool IsConfigured => AdminSmtpStore.IsUsable(_settings());

  /// <summary>Stages one email-verification code without blocking the caller.</summary>
  public bool TryQueue(string recipient,string code,bool forPasswordReset) =>
    !string.IsNullOrWhiteSpace(code) && QueueMessage(recipient,forPasswordReset ? "RecoveryResetMail" : "RecoveryVerifyMail",code);

  /// <summary>Stages the completion notice for an existing confirmed mailbox owner.</summary>
  public bool TryQueuePasswordChanged(string confirmedRecipient) => QueueMessage(confirmedRecipient,"RecoveryPasswordChangedMail");

  /// <summary>Stages a scheduled-job failure notice for one configured administrator.</summary>
  internal bool TryQueueScheduledJobFailure(string recipient,long scheduleId,long runId) =>
    QueueMessage(recipient,"ScheduledJobFailureMail",scheduleId,runId);

  /// <summary>Sends one test message through the current delivery settings.</summary>
  public async Task<AdminSmtpTestResult> TestDeliveryAsync(string recipient,CancellationToken ct) {
    var settings=_settings();
    // The current local time is the single format argument for the test body.
    using var message=Prepare(settings,recipient,"SmtpTestMail",DateTime.Now);
    // A null message means the settings are unusable or the recipient is invalid; both report
    // InvalidSettings.
    return message==null ? AdminSmtpTestResult.InvalidSettings : await SendAsync(settings,message,ct);
  }

  /// <summary>
  /// Returns false when Prepare rejects the input or the queue is full. The message is disposed
  /// here when the write fails, because the reader never received it.
  /// </summary>
  bool QueueMessage(string recipient,string resource,params object[] arguments) {
    var settings=_settings();
    var message=Prepare(settings,recipient,resource,arguments);
    if(message==null) return false;
    if(_queue.Writer.TryWrite((settings,message))) return true;
    message.Dispose();
    return false;
  }

  /// <summary>
  /// Subject and body come from the AccountRes keys resource plus "Subject" and resource plus
  /// "Body" in the current UI culture. The arguments fill the body placeholders; for
  /// ScheduledJobFailureMail they are the schedule id and the run id.
  /// </summary>
  static MimeMessage Prepare(AdminSmtpConfiguration settings,string recipient,string resource,params object[] arguments) {
    if(!AdminSmtpStore.IsUsable(settings)||!AdminRecoveryStore.IsValidAddress(recipient)) return null;
    var culture=CultureInfo.CurrentUICulture;
    return new MimeMessage {
      From = { MailboxAddress.Parse(settings.FromAddress) },
      To = { MailboxAddress.Parse(recipient) },
      Subject = AccountRes.ResourceManager.GetString(resource+"Subject",culture),
      Body = new TextPart(TextFormat.Plain) {
        Text = string.Format(culture,AccountRes.ResourceManager.GetString(resource+"Body",culture),arguments),
        ContentTransferEncoding = ContentEncoding.Base64
      }
    };
  }

  async Task<AdminSmtpTestResult> SendAsync(AdminSmtpConfiguration settings,MimeMessage message,CancellationToken ct) {
    // No user-controlled deadline can pin a background worker on a hostile listener.
    using var timeout=CancellationTokenSource.CreateLinkedTokenSource(ct);
    // One 15-second limit covers connecting, fetching the token, authenticating and sending
    // together.
    timeout.CancelAfter(TimeSpan.FromSeconds(15));
    var token=timeout.Token;
    using var client=new SmtpClient();
    // When enabled, every server certificate is accepted.
    if(settings.IgnoreCertificateErrors) client.ServerCertificateValidationCallback=
      static (_,_,_,_) => true;
    try {
      // Unrecognised values, such as the -1 that FromHost stores for unparseable text, throw here
      // and end as Failed through the general catch.
      var security=settings.Security switch {
        AdminSmtpSecurity.ImplicitTls => SecureSocketOptions.SslOnConnect,
        AdminSmtpSecurity.StartTls => SecureSocketOptions.StartTls,
        AdminSmtpSecurity.None => SecureSocketOptions.None,
        _ => throw new InvalidOperationException("Unsupported SMTP security mode.")
      };
      await client.ConnectAsync(settings.Host,settings.Port,security,token);
      if(settings.Authentication==AdminSmtpAuthentication.Password)
        await client.AuthenticateAsync(settings.UserName,settings.Password,token);
      else if(settings.Authentication==AdminSmtpAuthentication.Microsoft365) {
        var bearer=await AdminSmtpMicrosoftToken.GetAsync(settings.TenantId,settings.ClientId,settings.Password,token);
        // The fetched bearer token is presented through OAuth2 SASL under the configured user
        // name.
        await client.AuthenticateAsync(new SaslMechanismOAuth2(settings.UserName,bearer),token);
      }
      await client.SendAsync(message,token);
      return AdminSmtpTestResult.Accepted;
    } catch(OperationCanceledException) when(timeout.IsCancellationRequested) {
      if(!ct.IsCancellationRequested) _logger.LogWarning("Admin recovery SMTP send timed out.");
      return AdminSmtpTestResult.ConnectionFailed;
    } catch(Exception ex) {
      // Only the exception type name is logged, not its message.
      _logger.LogError(new InvalidOperationException(ex.GetType().Name),
        "Admin recovery SMTP delivery failed ({ExceptionType}).",ex.GetType().Name);
      // Arms are tested top-down. An HttpRequestException with status 400, 401 or 403 maps to
      // AuthenticationRejected before the later arm sends other HTTP failures to ConnectionFailed.
      // TLS errors count only if the client never connected.
      return ex switch {
        SslHandshakeException or NotSupportedException
          when !client.IsConnected => AdminSmtpTestResult.CertificateOrTls,
        AuthenticationException or ServiceNotAuthenticatedException => AdminSmtpTestResult.AuthenticationRejected,
        HttpRequestException { StatusCode:{} status } when
          status is HttpStatusCode.BadRequest or HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden =>
          AdminSmtpTestResult.AuthenticationRejected,
        SmtpCommandException { ErrorCode:SmtpErrorCode.RecipientNotAccepted } =>
          AdminSmtpTestResult.RecipientRejected,
        SocketException or IOException or HttpRequestException =>
          AdminSmtpTestResult.ConnectionFailed,
        _ => AdminSmtpTestResult.Failed
      };
    }
  }

  protected override async Task ExecuteAsync(CancellationToken stoppingToken) {
    try {
      // Each message is disposed after its attempt. SendAsync returns a code on failure instead of
      // throwing, so one bad message does not stop the loop.
      await foreach(var (settings,message) in _queue.Reader.ReadAllAsync(stoppingToken)) using(message)
        await SendAsync(settings,message,stoppingToken);
    } catch(OperationCanceledException) when(stoppingToken.IsCancellationRequested) {
    } finally {
      // Completing the writer makes later TryWrite calls fail. The drain then disposes messages
      // that were never sent.
      _queue.Writer.TryComplete();
      while(_queue.Reader.TryRead(out var message)) message.Item2.Dispose();
    }
  }
}

/// <summary>
/// Gives HasPassword and an override flag instead of the stored password.
/// </summary>
public sealed record AdminSmtpView(string Host,int Port,AdminSmtpSecurity Security,string FromAddress,
                                   string UserName,bool HasPassword,bool IsOverride,AdminSmtpAuthentication Authentication,
                                   bool IgnoreCertificateErrors,string TenantId,string ClientId);

internal sealed class AdminSmtpConfiguration {
  public string Host { get; set; }
  public int Port { get; set; }
  public string FromAddress { get; set; }
  public string UserName { get; set; }
  public string Password { get; set; }
  public AdminSmtpSecurity Security { get; set; }
  public AdminSmtpAuthentication Authentication { get; set; }
  public bool IgnoreCertificateErrors { get; set; }
  public string TenantId { get; set; }
  public string ClientId { get; set; }
  /// <summary>
  /// True only when no Security text is given and UseSsl is explicitly false.
  /// </summary>
  internal bool LegacyPlainRelay { get; init; }
  internal static AdminSmtpConfiguration FromHost(SmtpSettings settings) {
    // Without explicit text, security and authentication come from UseSsl and from whether a user
    // name is set.
    var security=settings.UseSsl==false ? AdminSmtpSecurity.None : AdminSmtpSecurity.ImplicitTls;
    var authentication=string.IsNullOrEmpty(settings.UserName) ? AdminSmtpAuthentication.None : AdminSmtpAuthentication.Password;
    // Explicit text overrides these defaults, case-insensitively. Text that fails to parse becomes
    // -1, which SendAsync rejects.
    if(settings.Security!=null && !Enum.TryParse(settings.Security,true,out security)) security=(AdminSmtpSecurity)(-1);
    if(settings.Authentication!=null && !Enum.TryParse(settings.Authentication,true,out authentication)) authentication=(AdminSmtpAuthentication)(-1);
    return new AdminSmtpConfiguration {
      Host=settings.Host,
      Port=settings.Port==0 ? security==AdminSmtpSecurity.ImplicitTls ? 465 : 587 : settings.Port,
      FromAddress=settings.FromAddress,
      UserName=settings.UserName,
      Password=settings.Password,
      Security=security,
      Authentication=authentication,
      IgnoreCertificateErrors=settings.IgnoreCertificateErrors,
      TenantId=settings.TenantId,
      ClientId=settings.ClientId,
      LegacyPlainRelay=settings.Security==null && settings.UseSsl==false
    };
  }
}
