/*
 * Posts a debate idea as camel-cased JSON to a fixed endpoint and returns whether the server
 * answered with a success status.
 */
using Debate.Models;
using Debate.Services.Interfaces;
using System.Text;
using System.Text.Json;

namespace Debate.Services;

public class DebateIdeaService : IDebateIdeaService
{
	static string API_SENDIDEA = @"http://debate-api.example/DebateIdea/Submit";

	HttpClient? _client;
	JsonSerializerOptions? _serializerOptions;

	public async Task<bool> SendIdea(DebateIdea item)
	{
		// The client and options are created on the first call and reused afterwards.
		if (_client == null)
		{
			_client = new HttpClient();
			_serializerOptions = new JsonSerializerOptions
			{
				PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
				WriteIndented = true
			};
		}

		try
		{
			var json = JsonSerializer.Serialize(item, _serializerOptions);
			StringContent content = new StringContent(json, Encoding.UTF8, "application/json");

			HttpResponseMessage result = await _client.PostAsync(new Uri(API_SENDIDEA), content);

			return result.IsSuccessStatusCode;
		}
		catch (Exception exc)
		{
			// Network or serialization failures are reported to analytics and give false.
			Ioc.GetService<IAnalyticsService>().TrackError(exc);
		}

		return false;
	}
}
