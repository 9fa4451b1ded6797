/*
 * Wraps the four NToastNotify message kinds (success, info, error and warning) so callers pass
 * only the text. When no title is given, each method fills it from a localized WebResources string
 * before queuing the toast with that title.
 */
using NToastNotify;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.Http
{
	public static class NToastNotifyExtensions
	{
		public static void Erfolg(this IToastNotification toastNotification, string text, string title = null)
		{
			// Only null falls back to the default; an empty-string title is kept as given.
			if (title == null)
				title = WebResources.MessageSuccess;
			toastNotification.AddSuccessToastMessage(text, new ToastrOptions { Title = title });
		}

		public static void Info(this IToastNotification toastNotification, string text, string title = null)
		{
			if (title == null)
				title = WebResources.MessageInformation;
			toastNotification.AddInfoToastMessage(text, new ToastrOptions { Title = title });
		}

		public static void Error(this IToastNotification toastNotification, string text, string title = null)
		{
			if (title == null)
				title = WebResources.MsgError;
			toastNotification.AddErrorToastMessage(text, new ToastrOptions { Title = title });
		}

		public static void Warn(this IToastNotification toastNotification, string text, string title = null)
		{
			if (title == null)
				title = WebResources.MessageWarning;
			toastNotification.AddWarningToastMessage(text, new ToastrOptions { Title = title });
		}
	}
}
