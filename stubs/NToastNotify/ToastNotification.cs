// Stand-in for NToastNotify: the messages of a request are kept in TempData, so they survive a
// redirect, and the <toastify> tag helper hands them to the toastr client library.
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.DependencyInjection;

namespace NToastNotify;

public class ToastrOptions
{
	/// <summary>
	/// Only the title is kept; NToastNotify's other toastr settings, such as position and timeout,
	/// are not offered here.
	/// </summary>
	public string Title { get; set; }
}

public interface IToastNotification
{
	void AddSuccessToastMessage(string message, ToastrOptions toastrOptions = null);
	void AddInfoToastMessage(string message, ToastrOptions toastrOptions = null);
	void AddErrorToastMessage(string message, ToastrOptions toastrOptions = null);
	void AddWarningToastMessage(string message, ToastrOptions toastrOptions = null);
}

internal sealed record ToastMessage(string Type, string Message, string Title);

internal sealed class ToastNotification(IHttpContextAccessor httpContextAccessor, ITempDataDictionaryFactory tempDataFactory) : IToastNotification
{
	internal const string TempDataKey = "NToastNotify.Messages";

	public void AddSuccessToastMessage(string message, ToastrOptions toastrOptions = null) => add("success", message, toastrOptions);
	public void AddInfoToastMessage(string message, ToastrOptions toastrOptions = null) => add("info", message, toastrOptions);
	public void AddErrorToastMessage(string message, ToastrOptions toastrOptions = null) => add("error", message, toastrOptions);
	public void AddWarningToastMessage(string message, ToastrOptions toastrOptions = null) => add("warning", message, toastrOptions);

	private void add(string type, string message, ToastrOptions options)
	{
		var tempData = tempDataFactory.GetTempData(httpContextAccessor.HttpContext ?? throw new InvalidOperationException("No current request."));
		var messages = Read(tempData);
		messages.Add(new ToastMessage(type, message, options?.Title));
		tempData[TempDataKey] = JsonSerializer.Serialize(messages);
	}

	internal static List<ToastMessage> Read(ITempDataDictionary tempData) =>
		tempData.Peek(TempDataKey) is string json ? JsonSerializer.Deserialize<List<ToastMessage>>(json) : [];
}

public static class NToastNotifyServiceCollectionExtensions
{
	public static IMvcBuilder AddNToastNotifyToastr(this IMvcBuilder builder)
	{
		builder.Services.AddHttpContextAccessor();
		builder.Services.AddScoped<IToastNotification, ToastNotification>();
		return builder;
	}
}
