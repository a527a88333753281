/*
 * Points the default HttpClient proxy at a local DebateApiServer and makes French the default
 * thread culture. Both are process-wide and are put back in Dispose. Each test opens the ideas
 * page from settings, submits, and checks what the server received, the alerts shown and the
 * window's soft input mode.
 */
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using DebateApi;
using AndroidApp = Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.Application;
using WindowSoftInputModeAdjust = Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust;

namespace Debate.Tests;

/// <summary>Settings → "Send us your ideas": the app posts to its own address, which the proxy sends to the API stand-in.</summary>
public class SubmitIdeaTests : AppTest
{
	/// <summary>
	/// Saved so that Dispose can restore these process-wide defaults.
	/// </summary>
	readonly IWebProxy _proxy = HttpClient.DefaultProxy;
	readonly CultureInfo _culture = CultureInfo.DefaultThreadCurrentCulture;
	readonly DebateApiServer _server = new();

	public SubmitIdeaTests()
	{
		_server.Start();
		// Requests that use the default proxy now reach the local server.
		HttpClient.DefaultProxy = new WebProxy($"http://127.0.0.1:{_server.Port}");
		CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("fr-FR");
	}

	PhoneHost OpenIdeaPage()
	{
		var host = StartOnMain();
		host.Tap("materialicons_settings_fill_40.png");
		host.Tap(host.WaitFor("Send us your ideas"));
		host.WaitFor("Submit");
		return host;
	}

	WindowSoftInputModeAdjust SoftInput => Host.Run(() => AndroidApp.GetWindowSoftInputModeAdjust(Microsoft.Maui.Controls.Application.Current));

	[Fact]
	public void SubmittedIdeaReachesTheApiThenThanksAndClosesThePage()
	{
		var host = OpenIdeaPage();
		// The first entry shows the language of the French culture.
		Assert.Equal("[entry: fr]", host.Find("[entry:").Text);
		// Resize applies while the page is open, and Pan applies again once it closes.
		Assert.Equal(WindowSoftInputModeAdjust.Resize, SoftInput);

		host.Type(host.Find("[entry:", 1), "Should homework be banned?");
		host.Tap("Submit");
		host.WaitFor("Thank You");
		Assert.Equal([("fr", "Should homework be banned?")], _server.Ideas);

		host.Answer("OK");
		host.WaitFor("Send us your ideas");
		Assert.Equal(WindowSoftInputModeAdjust.Pan, SoftInput);
	}

	[Fact]
	public void EmptyQuestionOrUnreachableServerKeepsThePage()
	{
		var host = OpenIdeaPage();
		host.Tap("Submit");
		host.WaitFor("Please fill in all the fields");
		host.Answer("OK");
		Assert.Empty(_server.Ideas);

		// Binding port 0 yields a free port, and stopping the listener leaves nothing listening
		// there, so the request fails.
		var closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		var port = ((IPEndPoint)closed.LocalEndpoint).Port;
		closed.Stop();
		HttpClient.DefaultProxy = new WebProxy($"http://127.0.0.1:{port}");

		host.Type(host.Find("[entry:", 1), "Should homework be banned?");
		host.Tap("Submit");
		host.WaitFor("We couldnt send it");
		host.Answer("OK");
		Thread.Sleep(300);
		Assert.True(host.Shows("[Submit]"));
	}

	public override void Dispose()
	{
		HttpClient.DefaultProxy = _proxy;
		CultureInfo.DefaultThreadCurrentCulture = _culture;
		_server.Dispose();
		// The base class disposes the host after the proxy and culture are restored.
		base.Dispose();
	}
}
