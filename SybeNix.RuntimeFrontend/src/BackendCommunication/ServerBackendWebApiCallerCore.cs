/*
 * Sends request models to a backend web API as BSON or JSON POST bodies, turns the replies back
 * into response models, and downloads attachments to local files. Each public overload builds a
 * relative "/Client/..." URI, optionally with a query string made from route values, and hands it
 * to the Uri-taking PostBson or PostJson. Those run the request inside
 * ZspSimpleFileAccessProtector.Protect, with doHandleRetryException as its HandleException
 * callback. Requests and replies are logged with password-like properties masked. Failed results
 * are either logged as warnings, handed to a caller callback, or thrown as exceptions that carry
 * the masked result JSON in Data.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Ralvenor.VoyagerLibrary.Core.Logging;
using ZetaShortPaths;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Attachments;
using SybeNix.RuntimeClientServerShared.CommunicationModels.Base;
using SybeNix.RuntimeFrontend.Helper;

namespace SybeNix.RuntimeFrontend.BackendCommunication;

public class ServerBackendWebApiCallerCore
{
	public const string ResultObjectRawTextDataKey = "ResultObject";
    /// <summary>
    /// Key under which exception Data stores either the raw error body or the masked result JSON;
    /// it has the same value as ResultObjectRawTextDataKey, so both constants name one Data entry.
    /// </summary>
    public const string ResultObjectJsonDataKey = "ResultObject";

	public U PostBson<T, U>(T input, string action,
		PostBsonInformation<U> information = null)
		where T : ClientServerCommunicationToServerBaseModel
		where U : ClientServerCommunicationFromServerBaseModel
	{
		// Uses the default controller, so action "GetItems" becomes
		// "/Client/WindowsClientService/GetItems".
		string uri = "/Client/WindowsClientService/" + action;
		return PostBson(input, new Uri(uri, UriKind.Relative), information);
	}

	public U PostBson<T, U>(T input, string action, string controller,
		PostBsonInformation<U> information = null)
		where T : ClientServerCommunicationToServerBaseModel
		where U : ClientServerCommunicationFromServerBaseModel
	{
		string uri = "/Client/" + controller + "/" + action;
		return PostBson(input, new Uri(uri, UriKind.Relative), information);
	}

	public U PostBson<T, U>(T input, string action, string controller, object routeValues,
		PostBsonInformation<U> information = null)
		where T : ClientServerCommunicationToServerBaseModel
		where U : ClientServerCommunicationFromServerBaseModel
	{
		// Public properties of routeValues become query parameters, and createQueryString encodes
		// their values.
		var rvs = TypeHelper.ObjectToDictionary(routeValues);
		var qs = createQueryString(rvs);
		// TrimEnd drops the trailing '?' when there are no route values, so "/Client/C/A?" becomes
		// "/Client/C/A".
		string uri = $"/Client/{controller}/{action}?{qs}".TrimEnd('?', '&');
		return PostBson(input, new Uri(uri, UriKind.Relative), information);
	}

	public U PostBson<T, U>(T input, Uri uri,
		PostBsonInformation<U> information = null)
		where T : ClientServerCommunicationToServerBaseModel
		where U : ClientServerCommunicationFromServerBaseModel
	{
		return ZspSimpleFileAccessProtector.Protect(() =>
		{
			// Passing false sets both Content-Type and Accept to BSON; the API key comes from the
			// input model, not from Information.
			var svc = getSvc(false, input.ApiKey);

			// Joins the configured base URL with the relative path, and a null join result becomes
			// an empty string.
			string url = ZspPathHelper.CombineVirtual(Information.Url, uri.ToString()) ?? string.Empty;

			// Serialize input model to BSON and send that to API.
			using (MemoryStream ms = new())
			{
				// The writer is closed at the end of this block, before ms.ToArray reads the
				// buffer to send it.
				using (var dataWriter = new BsonDataWriter(ms))
				{
					JsonSerializer serializer = new();
					serializer.Serialize(dataWriter, input);
				}

				// The masked copy only feeds the log; the bytes sent come from the unmasked input.
				var protectedInput = protectPasswords(input);
				var inputJson = JsonConvert.SerializeObject(protectedInput);

				LogCentral.Current.Info("About to post BSON to URL '" + url + "':");
				LogCentral.Current.Info(Logger.IndentText(inputJson, "    "));

				// WebClient's UploadData with no method argument sends a POST and returns the raw
				// response bytes.
				byte[] data = svc.UploadData(url, ms.ToArray());

				// Received result in BSON, so convert back to model.
				LogCentral.Current.Info("Received result from BSON post to URL '" + url + "':");

				U ret;
				using (var ms2 = new MemoryStream(data))
				{
					using (var reader = new BsonDataReader(ms2))
					{
						JsonSerializer serializer = new();
						// A null result skips the failure handling below and is returned as it is.
						ret = serializer.Deserialize<U>(reader);
					}
				}

				LogCentral.Current.Info(Logger.IndentText(JsonConvert.SerializeObject(protectPasswords(ret)), "    "));

				if (ret is not null && ret.IsSuccess is false)
				{
					if (ret.OnlyLogFailureAsWarning)
					{
						// Api wants to show only warning not the actual error, e.g. when user cancels an operation from web UI.
						LogCentral.Current.Info(Logger.IndentText("Unsuccessful result, but requested to not show to user, only log as a warning.", "    "));
					}
					else
					{
						// With no information object or no callback, a new
						// UnsuccessfulResultContinue defaults ThrowException to true, so the call
						// throws; a callback returning ThrowException false makes the method
						// return the failed model instead.
						var unsuccessfulResultContinue = information?.HandleUnsuccessfulResult?.Invoke(ret) ?? new UnsuccessfulResultContinue();
						if (unsuccessfulResultContinue.ThrowException)
						{
							// A missing or whitespace-only server message falls back to a generic
							// resource text.
							string errorMessage = ret.ErrorMessage?.Trim();
							if (string.IsNullOrEmpty(errorMessage))
								errorMessage = Properties.Resources.ErrorCallingBackend;

							var exc = new Exception(errorMessage)
							{
								Data =
								{
									["Stack trace"] = ret.StackTrace,
									[ResultObjectJsonDataKey] = JsonConvert.SerializeObject(protectPasswords(ret))
								}
							};
							exc.MarkAsPassThroughZspProtector();
							throw exc;
						}
					}
				}

				return ret;
			}
		}, new ZspSimpleFileAccessProtectorInformation()
		{
			HandleException = doHandleRetryException
		});
	}

	public ServerBackendWebApiCallerCore(ServerBackendWebApiCallerInformation information)
	{
		Information = information;
	}

	private ServerBackendWebApiCallerInformation Information { get; }

	/// <summary>
	/// A new client is built per call; the json flag picks the content type, and only BSON requests
	/// also set Accept.
	/// </summary>
	private WebClientEnhanced getSvc(bool json, string apiKey)
	{
		WebClientEnhanced svc = new();
		svc.Encoding = System.Text.Encoding.UTF8;
		if (Information.Proxy != null)
			svc.Proxy = Information.Proxy;
		svc.Headers[HttpRequestHeader.ContentType] = json ? "application/json" : "application/bson";
		svc.Headers["api-key"] = apiKey;
		if (json is false)
		{
			// when binary, have to accept for deserialization of result
			svc.Headers[HttpRequestHeader.Accept] = "application/bson";
		}
		return svc;
	}

	/// <summary>
	/// The destination directory is created and any existing file is deleted before Protect runs,
	/// so these steps happen once and are outside its exception handling.
	/// </summary>
	public void DownloadAttachmentBinary(DownloadDirectAttachmentInfoModel model)
	{
		// ProjectUnique and AttachmentUnique are concatenated into the query without URL encoding.
		string uri = "/Client/DownloadAttachment?pu=" + model.ProjectUnique + "&au=" + model.AttachmentUnique;

		var fi = new FileInfo(model.DestinationFilePath);
		fi.Directory.SafeCheckCreate();
		fi.SafeDelete();

		ZspSimpleFileAccessProtector.Protect(() =>
		{
			var svc = getSvc(true, model.ApiKey);

			string url = ZspPathHelper.CombineVirtual(Information.Url, uri) ?? string.Empty;
			LogCentral.Current.Info($"About to download file from URL '{url}' to local file path '{model.DestinationFilePath}'.");
			svc.DownloadFile(url, model.DestinationFilePath);
		}, new ZspSimpleFileAccessProtectorInformation()
		{
			HandleException = doHandleRetryException
		});
	}

	/// <summary>
	/// Check the exception for some specific known situations 
	/// and modify the exception accordingly to make them more helpful.
	/// </summary>
	/// <param name="hei"></param>
	private void doHandleRetryException(ZspHandleExceptionInfo hei)
	{
		// Every exception is logged, but only a WebException that carries an HTTP response is
		// rewrapped; in each rewrapped case the original becomes the InnerException.
		LogCentral.Current.Error(hei.Exception);
		HttpWebResponse response;
		if (hei.Exception is WebException wex
			&& (response = wex.Response as HttpWebResponse) is not null)
		{
			// The error body is read in full here, so the response stream is consumed by this
			// handler.
			using var dataStream = response.GetResponseStream();
			using var reader = new StreamReader(dataStream);
			string body = reader.ReadToEnd();

			if (string.IsNullOrEmpty(body) is false
				&& LocalJsonHelper.IsValidJson(body))
			{
				// A body such as {"title":"Bad Request","status":400,"detail":"Name missing"}
				// yields an exception message "Name missing" with Title "Bad Request" and Status
				// 400 in Data.
				ProblemDetails errorDetails = JsonConvert.DeserializeObject<ProblemDetails>(body);
				if (errorDetails != null
					&& string.IsNullOrEmpty(errorDetails.Detail) is false)
				{
					LogCentral.Current.Error("Title: " + errorDetails?.Title);
					LogCentral.Current.Error("Detail: " + errorDetails?.Detail);
					LogCentral.Current.Error($"Status: {errorDetails?.Status}");

					var ne = new Exception(errorDetails?.Detail, hei.Exception)
					{
						Data =
						{
							["Title"] = errorDetails?.Title,
							["Status"] = errorDetails?.Status,
							[ResultObjectJsonDataKey] = body,
						}
					};
					hei.Exception = ne;
				}
				else
				{
					// JSON without a Detail keeps the original message, and the whole body goes
					// into Data for callers to inspect.
					LogCentral.Current.Error("Error response: " + body);
					var ne = new Exception(hei.Exception.Message, hei.Exception)
					{
						Data =
						{
							[ResultObjectJsonDataKey] = body,
						}
					};
					hei.Exception = ne;
				}
			}
			else
			{   // not a valid json
				var ne = new Exception(hei.Exception.Message, hei.Exception)
				{
					Data =
					{
						[ResultObjectJsonDataKey] = body,
					}
				};
				hei.Exception = ne;
			}
		}
	}

	private string createQueryString(RouteValueDictionary rvs)
	{
		// An empty string makes the callers' TrimEnd remove the dangling '?'.
		if (rvs is null || rvs.Count == 0)
			return string.Empty;

		List<string> parts = new();
		foreach (var rv in rvs)
		{
			// A null value encodes to an empty string, and the key is then written alone; for
			// example a=1 and b=null give "a=1&b". Keys themselves are not encoded, and
			// WebUtility.UrlEncode turns spaces into '+'.
			string enc = WebUtility.UrlEncode(rv.Value?.ToString() ?? string.Empty);
			parts.Add(string.IsNullOrEmpty(enc) ? rv.Key : rv.Key + "=" + enc);
		}
		return string.Join("&", parts);
	}

	/// <summary>
	/// The JSON overloads build URIs exactly like the PostBson ones and differ only in the body
	/// format.
	/// </summary>
	public U PostJson<T, U>(T input, string action, PostJsonInformation<U> information = null)
		where T : ClientServerCommunicationToServerBaseModel
		where U : ClientServerCommunicationFromServerBaseModel
	{
		string uri = "/Client/WindowsClientService/" + action;
		return PostJson(input, new Uri(uri, UriKind.Relative), information);
	}

	public U PostJson<T, U>(T input, string action, string controller, PostJsonInformation<U> information = null)
		where T : ClientServerCommunicationToServerBaseModel
		where U : ClientServerCommunicationFromServerBaseModel
	{
		string uri = "/Client/" + controller + "/" + action;
		return PostJson(input, new Uri(uri, UriKind.Relative), information);
	}

	public U PostJson<T, U>(T input, string action, string controller, object routeValues, PostJsonInformation<U> information = null)
		where T : ClientServerCommunicationToServerBaseModel
		where U : ClientServerCommunicationFromServerBaseModel
	{
		var rvs = TypeHelper.ObjectToDictionary(routeValues);
		var qs = createQueryString(rvs);
		string uri = ($"/Client/{controller}/{action}?{qs}").TrimEnd('?', '&');
		return PostJson(input, new Uri(uri, UriKind.Relative), information);
	}

	public U PostJson<T, U>(T input, Uri uri,
		PostJsonInformation<U> information = null)
		where T : ClientServerCommunicationToServerBaseModel
		where U : ClientServerCommunicationFromServerBaseModel
	{

		return ZspSimpleFileAccessProtector.Protect(() =>
		{
			var svc = getSvc(true, input.ApiKey);

			string url = ZspPathHelper.CombineVirtual(Information.Url, uri.ToString()) ?? string.Empty;

			// The unmasked JSON is what is sent, and the masked serialization is only for logging.
			string inputJson = JsonConvert.SerializeObject(input);
			var protectedInput = protectPasswords(input);
			var inputJsonProtected = JsonConvert.SerializeObject(protectedInput);
			LogCentral.Current.Info("About to post JSON to URL '" + url + "':");
			LogCentral.Current.Info(Logger.IndentText(inputJsonProtected, "    "));

			// UploadString posts the text using the client's UTF-8 encoding and returns the reply
			// as a string.
			string result = svc.UploadString(url, inputJson);

			// Any deserialization error is raised inside Protect and goes through
			// doHandleRetryException like a network error.
			var ret = JsonConvert.DeserializeObject<U>(result);

			LogCentral.Current.Info("Received result from JSON post to URL '" + url + "':");
			LogCentral.Current.Info(Logger.IndentText(JsonConvert.SerializeObject(protectPasswords(ret)), "    "));

			if (ret is not null && ret.IsSuccess is false)
			{
				if (ret.OnlyLogFailureAsWarning)
				{
					// Api wants to show only warning not the actual error, e.g. when user cancels an operation from web UI.
					LogCentral.Current.Info(Logger.IndentText("Unsuccessful result, but requested to not show to user, only log as a warning.", "    "));
				}
				else
				{
					var unsuccessfulResultContinue = information?.HandleUnsuccessfulResult?.Invoke(ret) ?? new UnsuccessfulResultContinue();
					if (unsuccessfulResultContinue.ThrowException)
					{
						string errorMessage = ret.ErrorMessage?.Trim();
						if (string.IsNullOrEmpty(errorMessage))
							errorMessage = Properties.Resources.ErrorCallingBackend;

						var exc = new Exception(errorMessage)
						{
							Data =
							{
								["Stack trace"] = ret.StackTrace,
								[ResultObjectJsonDataKey] = JsonConvert.SerializeObject(protectPasswords(ret)),
							}
						};
						exc.MarkAsPassThroughZspProtector();
						throw exc;
					}
				}
			}

			return ret;
		}, new ZspSimpleFileAccessProtectorInformation()
		{
			HandleException = doHandleRetryException,
		});

	}

	/// <summary>
	/// Masks only top-level public writable string properties whose names contain "password",
	/// "passwort" or "kennwort", or equal "RememberedLoginToken", ignoring case; nested objects are
	/// not inspected. With no such property, the original object is returned. Otherwise, a JSON
	/// round trip makes a separate copy, so the caller's object keeps its real values.
	/// </summary>
	private object protectPasswords(object input)
	{
		if (input is null) return null;

		var passwordPropertiesToProtect = input.GetType().GetProperties().Where(property =>
			property.CanWrite &&
			property.PropertyType == typeof(string) &&
			(
				containsNoCase(property.Name, "password") ||
				containsNoCase(property.Name, "passwort") || // double t
				containsNoCase(property.Name, "kennwort") ||
				string.Equals(property.Name, "RememberedLoginToken", StringComparison.OrdinalIgnoreCase)
		)).ToArray();

		if (passwordPropertiesToProtect.Length == 0) return input;

		var jsonString = JsonConvert.SerializeObject(input);
		// Deserializing into the runtime type yields a fresh instance; for example, a model whose
		// UserPassword is "abc" comes back as a copy with "********".
		var light = JsonConvert.DeserializeObject(jsonString, input.GetType());

		if (light != null)
		{
			foreach (var passwordPropertyToProtect in passwordPropertiesToProtect)
			{
				passwordPropertyToProtect.SetValue(light, "********");
			}
		}

		return light;
	}

	private static bool containsNoCase(string text, string value)
	{
		// An ordinal, case-insensitive search, so "NewPassword" matches "password".
		return text.IndexOf(value, System.StringComparison.OrdinalIgnoreCase) >= 0;
	}

	/// <summary>
	/// Mirrors the JSON problem-details error shape (RFC 7807); the handler reads only Title,
	/// Detail and Status.
	/// </summary>
	private sealed class ProblemDetails
	{
		public string Type { get; set; }
		public string Title { get; set; }
		public string Detail { get; set; }
		public int? Status { get; set; }
		public string Instance { get; set; }
	}

}

/// <summary>
/// Url is the base that relative paths are joined to, and Proxy is applied to a client only when it
/// is non-null.
/// </summary>
public sealed class ServerBackendWebApiCallerInformation
{
	public string Url { get; set; }
	public string ApiKey { get; set; }
	public IWebProxy Proxy { get; set; }
}

/// <summary>
/// Returned by a HandleUnsuccessfulResult callback to choose between throwing and returning the
/// failed model.
/// </summary>
public sealed class UnsuccessfulResultContinue
{
	/// <summary>
	/// Specifies whether to throw an exception or when false just
	/// return the unsuccessful result model to the calling code to handle it itself.
	/// </summary>
	public bool ThrowException { get; set; } = true;
}
