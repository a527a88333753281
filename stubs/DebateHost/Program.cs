// The host stand-in's console: starts Debate on the phone stand-in, prints the screen as numbered lines
// and reads commands from standard input.
using Stubs;

var dataDirectory = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "debate-phone");
using var host = PhoneHost.Start(Debate.MauiProgram.CreateMauiApp, dataDirectory);
var handed = 0;

Console.WriteLine("Commands: N (tap line N), type N TEXT, down N (stepper), back, quit. An empty line shows the screen again.");
while (true)
{
	Thread.Sleep(400);
	lock (Phone.Handed)
		foreach (var (what, item) in Phone.Handed.Skip(handed))
			Console.WriteLine($"[phone] {what}: {Describe(item)}");
	handed = Phone.Handed.Count;
	if (host.HasQuit)
		break;

	Console.WriteLine();
	foreach (var line in host.Screen())
		Console.WriteLine(line);
	Console.Write("> ");

	var command = Console.ReadLine();
	if (command == null || command.Trim() == "quit")
		break;
	try
	{
		var words = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			continue;
		if (words[0] == "back")
			host.Back();
		else if (words[0] == "type" && words.Length >= 2)
			host.Type(Line(words[1]), words.Length > 2 ? words[2] : "");
		else if (words[0] == "down" && words.Length == 2)
			host.StepDown(Line(words[1]));
		else
			host.Tap(Line(words[0]));
	}
	catch (Exception ex)
	{
		Console.WriteLine($"! {ex.Message}");
	}
}

ScreenLine Line(string number) => host.Screen().SingleOrDefault(l => l.Number.ToString() == number) ?? throw new ArgumentException($"No line {number}");

static string Describe(object item) => item switch
{
	Microsoft.Maui.ApplicationModel.Communication.EmailMessage mail => $"to {string.Join(", ", mail.To)}, subject {mail.Subject}\n{mail.Body}",
	null => "",
	_ => item.ToString(),
};
