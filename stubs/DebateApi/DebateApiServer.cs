// Stand-in for the debate API: takes POST /DebateIdea/Submit with {"language": …, "question": …} on 127.0.0.1,
// in origin form or in proxy form (the app reaches it as its HTTP proxy), refuses an idea with an empty field,
// keeps and prints the ideas it accepts.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace DebateApi;

public class DebateApiServer : IDisposable
{
	private const int MaxHeaderBytes = 64 * 1024;
	private static readonly JsonSerializerOptions _jsonOptions = new() { PropertyNamingPolicy = JsonNamingPolicy.CamelCase };

	private readonly List<(string Language, string Question)> _ideas = new();
	private TcpListener _listener;
	private CancellationTokenSource _stopping;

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
		if (_listener != null)
			throw new InvalidOperationException("The server is already started.");

		_stopping = new CancellationTokenSource();
		_listener = new TcpListener(IPAddress.Loopback, port);
		_listener.Start();
		Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
		_ = AcceptAsync(_listener, _stopping.Token);
	}

	public void Stop()
	{
		if (_listener == null)
			return;

		_stopping.Cancel();
		_listener.Stop();
		_listener = null;
		_stopping.Dispose();
		_stopping = null;
	}

	public void Dispose() => Stop();

	private async Task AcceptAsync(TcpListener listener, CancellationToken stopping)
	{
		while (!stopping.IsCancellationRequested)
		{
			TcpClient client;
			try
			{
				client = await listener.AcceptTcpClientAsync(stopping);
			}
			catch (Exception) when (stopping.IsCancellationRequested)
			{
				return;
			}
			catch (SocketException)
			{
				return;
			}
			_ = Task.Run(() => HandleAsync(client, stopping));
		}
	}

	private async Task HandleAsync(TcpClient client, CancellationToken stopping)
	{
		using (client)
		{
			try
			{
				var stream = client.GetStream();
				var (status, text) = await AnswerAsync(stream, stopping);
				var body = Encoding.UTF8.GetBytes(text);
				var head = $"HTTP/1.1 {status} {Reason(status)}\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n";
				await stream.WriteAsync(Encoding.ASCII.GetBytes(head), stopping);
				await stream.WriteAsync(body, stopping);
			}
			catch (Exception) when (stopping.IsCancellationRequested)
			{
			}
			catch (IOException)
			{
			}
		}
	}

	private async Task<(int Status, string Text)> AnswerAsync(NetworkStream stream, CancellationToken stopping)
	{
		// Headers up to the blank line.
		var received = new List<byte>();
		var buffer = new byte[8192];
		int headerEnd;
		while ((headerEnd = IndexOfBlankLine(received)) < 0)
		{
			if (received.Count > MaxHeaderBytes)
				return (400, "Headers too long");
			var read = await stream.ReadAsync(buffer, stopping);
			if (read == 0)
				return (400, "Incomplete request");
			received.AddRange(buffer.AsSpan(0, read).ToArray());
		}

		var lines = Encoding.Latin1.GetString(received.ToArray(), 0, headerEnd).Split("\r\n");
		var requestLine = lines[0].Split(' ');
		if (requestLine.Length != 3)
			return (400, "Bad request line");
		var method = requestLine[0];
		var path = PathOf(requestLine[1]);

		var contentLength = 0;
		foreach (var line in lines.Skip(1))
		{
			var colon = line.IndexOf(':');
			if (colon > 0 && line[..colon].Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase)
				&& !int.TryParse(line[(colon + 1)..].Trim(), out contentLength))
				return (400, "Bad Content-Length");
		}

		// The body: what came after the blank line, then the rest up to Content-Length.
		var body = received.Skip(headerEnd + 4).ToList();
		while (body.Count < contentLength)
		{
			var read = await stream.ReadAsync(buffer.AsMemory(0, Math.Min(buffer.Length, contentLength - body.Count)), stopping);
			if (read == 0)
				return (400, "Incomplete body");
			body.AddRange(buffer.AsSpan(0, read).ToArray());
		}

		if (method != "POST" || !path.Equals("/DebateIdea/Submit", StringComparison.OrdinalIgnoreCase))
			return (404, "Not found");

		IdeaBody idea;
		try
		{
			idea = JsonSerializer.Deserialize<IdeaBody>(Encoding.UTF8.GetString(body.Take(contentLength).ToArray()), _jsonOptions);
		}
		catch (JsonException)
		{
			return (400, "Not an idea");
		}
		if (string.IsNullOrWhiteSpace(idea?.Language) || string.IsNullOrWhiteSpace(idea.Question))
			return (400, "An idea needs a language and a question");

		lock (_ideas)
			_ideas.Add((idea.Language, idea.Question));
		Console.WriteLine($"Idea received: [{idea.Language}] {idea.Question}");
		return (200, "OK");
	}

	// Proxy form (http://host/path?query) or origin form (/path?query): the path alone.
	private static string PathOf(string target)
	{
		if (Uri.TryCreate(target, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
			return uri.AbsolutePath;
		var query = target.IndexOf('?');
		return query < 0 ? target : target[..query];
	}

	private static int IndexOfBlankLine(List<byte> bytes)
	{
		for (var i = 0; i + 3 < bytes.Count; i++)
		{
			if (bytes[i] == '\r' && bytes[i + 1] == '\n' && bytes[i + 2] == '\r' && bytes[i + 3] == '\n')
				return i;
		}
		return -1;
	}

	private static string Reason(int status) => status switch
	{
		200 => "OK",
		400 => "Bad Request",
		_ => "Not Found",
	};

	private sealed class IdeaBody
	{
		public string Language { get; set; }

		public string Question { get; set; }
	}
}
