// Stand-in for the phone's alert dialogs: DisplayAlert, ActionSheet and Prompt wait here until the host
// answers them with one of their buttons. Not part of any real package.
namespace Stubs;

public class Alert
{
	readonly TaskCompletionSource<string> _answer = new(TaskCreationOptions.RunContinuationsAsynchronously);

	public string Title { get; init; }
	public string Message { get; init; }
	public string[] Buttons { get; init; }
	public bool IsPrompt { get; init; }
	public string Text { get; set; }

	/// <summary>Open alerts, the last one on top.</summary>
	public static List<Alert> Open { get; } = new();

	public static Task<string> Show(string title, string message, params string[] buttons) => Push(new Alert { Title = title, Message = message, Buttons = buttons });

	public static async Task<string> Prompt(string title, string message, string accept, string cancel, string initialValue)
	{
		var alert = new Alert { Title = title, Message = message, Buttons = new[] { cancel, accept }, IsPrompt = true, Text = initialValue };
		return await Push(alert) == accept ? alert.Text : null;
	}

	static Task<string> Push(Alert alert)
	{
		lock (Open)
			Open.Add(alert);
		return alert._answer.Task;
	}

	public void Answer(string button)
	{
		lock (Open)
			Open.Remove(this);
		_answer.TrySetResult(button);
	}
}
