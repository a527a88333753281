// The host stand-in: plays the phone's part. Starts the app as MAUI does on Android (CreateMauiApp, the
// Application from its services, its MainPage shown, OnStart, the main thread running), shows the
// top-most screen as numbered lines and takes taps, typing, alert answers and back. Not part of any real package.
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;
using Mopups.Services;
using SkiaSharp.Views.Maui.Controls;

namespace Stubs;

/// <summary>One line of the screen: what it shows and the element (or alert button) behind it.</summary>
public record ScreenLine(int Number, string Text, object Target)
{
	public override string ToString() => $"{Number,3}  {Text}";
}

public sealed class PhoneHost : IDisposable
{
	readonly MainLoop _loop;

	PhoneHost(MainLoop loop) => _loop = loop;

	public Application Application { get; private set; }
	public MauiApp App { get; private set; }
	public bool HasQuit { get; private set; }

	/// <summary>Unhandled exceptions of work run on the main thread.</summary>
	public IReadOnlyList<Exception> Errors { get { lock (_loop.Errors) return _loop.Errors.ToList(); } }

	public static PhoneHost Start(Func<MauiApp> createMauiApp, string dataDirectory)
	{
		var host = new PhoneHost(MainThread.Loop = new MainLoop());
		Phone.DataDirectory = dataDirectory;
		lock (Phone.Handed)
			Phone.Handed.Clear();
		lock (Alert.Open)
			Alert.Open.Clear();
		MopupService.Instance = new MopupService();
		AppPackage.Assembly = createMauiApp.Method.DeclaringType.Assembly;
		Phone.HandedOver += host.OnHanded;
		host.Run(() =>
		{
			host.App = createMauiApp();
			host.Application = (Application)host.App.Services.GetRequiredService<IApplication>();
			host.Application.MainPage.SendAppearing();
			host.Application.SendStart();
		});
		return host;
	}

	void OnHanded(string what, object item)
	{
		if (what != "quit")
			return;
		HasQuit = true;
		_loop.Stop();
	}

	public void Dispose()
	{
		Phone.HandedOver -= OnHanded;
		_loop.Stop();
		if (MainThread.Loop == _loop)
			MainThread.Loop = null;
	}

	/// <summary>Runs the action on the main thread and waits for it.</summary>
	public void Run(Action action) => Run(() => { action(); return true; });

	public T Run<T>(Func<T> func)
	{
		var task = MainThread.InvokeOnMainThreadAsync(func);
		if (!task.Wait(TimeSpan.FromSeconds(10)))
			throw new TimeoutException("The main thread did not answer");
		return task.Result;
	}

	/// <summary>The top-most of: an open alert, the popup stack, the navigation stack's page.</summary>
	public object Top => Run<object>(() =>
	{
		lock (Alert.Open)
			if (Alert.Open.Count > 0)
				return Alert.Open[^1];
		var popups = MopupService.Instance.PopupStack;
		if (popups.Count > 0)
			return popups[^1];
		return Application.MainPage is NavigationPage navigation ? navigation.CurrentPage : Application.MainPage;
	});

	public IReadOnlyList<ScreenLine> Screen() => Run(() =>
	{
		var lines = new List<ScreenLine>();
		void Add(string text, object target) => lines.Add(new ScreenLine(lines.Count + 1, text, target));
		var top = Top;
		if (top is Alert alert)
		{
			Add(alert.Title, null);
			if (!string.IsNullOrEmpty(alert.Message))
				Add(alert.Message, null);
			if (alert.IsPrompt)
				Add($"[entry: {alert.Text}]", alert);
			foreach (var button in alert.Buttons)
				Add($"[{button}]", (alert, button));
			return lines;
		}
		var page = (Page)top;
		if (page is not Mopups.Pages.PopupPage && NavigationPage.GetHasNavigationBar(page) && !string.IsNullOrEmpty(page.Title))
			Add($"== {page.Title} ==", null);
		Walk(page, Add);
		return lines;
	});

	static void Walk(Element element, Action<string, object> add)
	{
		if (element is VisualElement { IsVisible: false })
			return;
		switch (element)
		{
			case Label label:
				var text = label.FormattedText?.ToString() ?? label.Text;
				if (!string.IsNullOrEmpty(text))
					add(text, label);
				break;
			case Button button:
				add($"[{button.Text}]", button);
				break;
			case ImageButton imageButton:
				add($"[{(imageButton.Source as FileImageSource)?.File}]", imageButton);
				break;
			case Image image:
				add($"({(image.Source as FileImageSource)?.File})", image);
				break;
			case AvatarView avatar:
				add($"({(avatar.ImageSource as FileImageSource)?.File})", avatar);
				break;
			case Entry entry:
				add($"[entry: {entry.Text}]", entry);
				break;
			case Switch toggle:
				add($"[switch: {(toggle.IsToggled ? "on" : "off")}]", toggle);
				break;
			case Stepper stepper:
				add($"[stepper: - {stepper.Value} +]", stepper);
				break;
		}
		IEnumerable<Element> children = element switch
		{
			ContentPage page => new[] { page.Content },
			ContentView view => new[] { view.Content },
			Layout layout => layout.Children.OfType<Element>(),
			_ => Array.Empty<Element>(),
		};
		foreach (var child in children.Where(c => c != null))
			Walk(child, add);
	}

	/// <summary>The first line whose text is the given one, else the first that contains it.</summary>
	public ScreenLine Find(string text, int nth = 0)
	{
		var lines = Screen();
		var exact = lines.Where(l => l.Text == text || l.Text == $"[{text}]" || l.Text == $"({text})").ToList();
		var found = exact.Count > nth ? exact[nth] : lines.Where(l => l.Text.Contains(text)).Skip(nth).FirstOrDefault();
		return found ?? throw new InvalidOperationException($"\"{text}\" is not on the screen:\n{string.Join("\n", lines)}");
	}

	public ScreenLine WaitFor(string text, double seconds = 5)
	{
		var until = DateTime.UtcNow.AddSeconds(seconds);
		while (true)
		{
			try { return Find(text); }
			catch (InvalidOperationException) when (DateTime.UtcNow < until) { Thread.Sleep(20); }
		}
	}

	public bool Shows(string text) => Screen().Any(l => l.Text.Contains(text));

	public void Tap(string text, int nth = 0) => Tap(Find(text, nth));

	public void Tap(ScreenLine line) => Run(() =>
	{
		switch (line.Target)
		{
			case ValueTuple<Alert, string> answer:
				answer.Item1.Answer(answer.Item2);
				return;
			case Button button:
				if (button.Command?.CanExecute(null) != false)
					button.Command?.Execute(null);
				return;
			case ImageButton imageButton:
				if (imageButton.Command?.CanExecute(null) != false)
					imageButton.Command?.Execute(null);
				return;
			case Switch toggle:
				toggle.IsToggled = !toggle.IsToggled;
				return;
			case Stepper stepper:
				stepper.Value += stepper.Increment;
				return;
			case SKCanvasView canvas:
				canvas.SendTap();
				return;
		}
		for (var element = line.Target as Element; element != null; element = element.Parent)
		{
			var tap = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
			if (tap != null)
			{
				if (tap.Command?.CanExecute(null) != false)
					tap.Command?.Execute(null);
				return;
			}
		}
		throw new InvalidOperationException($"Nothing to tap at \"{line.Text}\"");
	});

	/// <summary>The stepper's down button (a tap is its up button).</summary>
	public void StepDown(ScreenLine line) => Run(() => ((Stepper)line.Target).Value -= ((Stepper)line.Target).Increment);

	public void Type(ScreenLine line, string text) => Run(() =>
	{
		if (line.Target is Alert prompt)
			prompt.Text = text;
		else
			((Entry)line.Target).Text = text;
	});

	/// <summary>Answers the open alert with one of its buttons.</summary>
	public void Answer(string button) => Tap(Screen().First(l => l.Target is ValueTuple<Alert, string> a && a.Item2 == button));

	/// <summary>Android's back button: closes an alert, then a popup, then the top page.</summary>
	public void Back() => Run(() =>
	{
		if (Top is Alert alert)
			alert.Answer(alert.Buttons[0]);
		else if (MopupService.Instance.PopupStack.Count > 0)
			MopupService.Instance.PopAsync();
		else
			Application.MainPage.Navigation?.PopAsync();
	});

	/// <summary>The elements of the given type on the current page (visible or not).</summary>
	public List<T> All<T>() where T : Element => Run(() =>
	{
		var found = new List<T>();
		void Visit(Element e)
		{
			if (e is T t)
				found.Add(t);
			foreach (var child in e.LogicalChildren)
				Visit(child);
		}
		if (Top is Element top)
			Visit(top);
		return found;
	});
}
