/*
 * Pairs a numeric Id with a ProjectNotification as one immutable record.
 */
using System.Text.Json;
using DevExtreme.AspNet.Data;
using SybeNix.Runtime.Code.BusinessLogic.Core;
using SybeNix.Runtime.Code.BusinessLogic.Notifications;

namespace SybeNix.WebMvcApplication.Code.Notifications;

internal sealed record NotificationDigestEntry(long Id, ProjectNotification Notification);
