// Stand-in for the debate API: a minimal ASP.NET Core app on 127.0.0.1 that takes POST /DebateIdea/Submit
// with {"language": …, "question": …}, in origin form or in proxy form (the app reaches it as its HTTP proxy),
// keeps and prints the ideas.
namespace DebateApi;

public class DebateApiServer : IDisposable
{
	private readonly List<(string Language, string Question)> _ideas = new();
	private WebApplication _app;

	public int Port { get; private set; }

	/// <summary>The ideas accepted, in order.</summary>
	public IReadOnlyList<(string Language, string Question)> Ideas
	{
		get
		{
			lock (_ideas)
				return _ideas.ToList();
		}
	}

	public void Start(int port = 0)
	{
		if (_app != null)
			throw new InvalidOperationException("The server is already started.");

		var builder = WebApplication.CreateSlimBuilder();
		builder.Logging.ClearProviders();
		builder.Services.AddSingleton<IHostLifetime, NoLifetime>();
		_app = builder.Build();
		_app.Urls.Add($"http://127.0.0.1:{port}");
		_app.MapPost("/DebateIdea/Submit", (Idea idea) =>
		{
			lock (_ideas)
				_ideas.Add((idea.Language, idea.Question));
			Console.WriteLine($"Idea received: [{idea.Language}] {idea.Question}");
		});
		_app.StartAsync().GetAwaiter().GetResult();
		Port = new Uri(_app.Urls.First()).Port;
	}

	public void Dispose()
	{
		_app?.StopAsync().GetAwaiter().GetResult();
		_app?.DisposeAsync().AsTask().GetAwaiter().GetResult();
		_app = null;
	}

	private sealed record Idea(string Language, string Question);

	// Instead of the console lifetime, which would catch Ctrl+C and kill and keep the program running.
	private sealed class NoLifetime : IHostLifetime
	{
		public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;

		public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
	}
}
