/*
 * Checks whether the server answers by sending a GET request to the status endpoint inside the
 * base class's wrapped call. It reports true only when a response arrives with Success set.
 */
using QuickUploader.RuntimeWebApiModels;
using QuickUploader.WebApiAccessor.Base;
using QuickUploader.WebApiAccessor.Internals.Helper;
using QuickUploader.WebApiAccessor.Models;
using RestSharp;
using System.Threading.Tasks;

namespace QuickUploader.WebApiAccessor;

/// <summary>
/// Abfrage des QuickUploader-Systemstatus
/// </summary>
public sealed class StatusManager(ServerInformation si) : BaseManager(si)
{
	/// <summary>
	/// Abfrage des aktuellen Systemstatus (ist der Server erreichbar).
	/// </summary>
	public async Task<bool> CheckStatus()
	{
		return await DoCallExceptionWrappedAsync<bool>(nameof(StatusManager) + "." + nameof(CheckStatus)
			, async () =>
			{
				using var client = CreateClient();
				var request = new RestRequest("status", Method.Get);
				var response = await client.IntelliGetAsync<StatusResponseApiModel>(request);
				// A null response also gives false.
				return response is { Success: true };
			});
	}
}
