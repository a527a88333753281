// Stand-in for Microsoft.Maui.Controls' pages, navigation and Application: DisplayAlert, ActionSheet and
// Prompt are answered by the host; Appearing and Disappearing follow the navigation stack.
using Microsoft.Maui.Controls.PlatformConfiguration;

namespace Microsoft.Maui.Controls
{
	public class Page : VisualElement
	{
		public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);

		public event EventHandler Appearing;
		public event EventHandler Disappearing;

		public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

		public virtual INavigation Navigation => (Parent as NavigationPage)?.Navigation ?? (Parent as Page)?.Navigation;

		internal virtual void SendAppearing() => Appearing?.Invoke(this, EventArgs.Empty);
		internal virtual void SendDisappearing() => Disappearing?.Invoke(this, EventArgs.Empty);

		public Task DisplayAlert(string title, string message, string cancel)
			=> Stubs.Alert.Show(title, message, cancel);

		public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
			=> await Stubs.Alert.Show(title, message, cancel, accept) == accept;

		public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
			=> Stubs.Alert.Show(title, null, new[] { cancel, destruction }.Concat(buttons).Where(b => b != null).ToArray());

		public Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = null, int maxLength = -1, Keyboard keyboard = null, string initialValue = "")
			=> Stubs.Alert.Prompt(title, message, accept, cancel, initialValue);

		public IPlatformElementConfiguration<T, Page> On<T>() where T : IConfigPlatform => new PlatformElementConfiguration<T, Page>(this);
	}

	[ContentProperty(nameof(Content))]
	public class ContentPage : Page
	{
		public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
			propertyChanged: (b, o, n) => ContentView.Adopt(b, o, n));

		public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
		public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Append(Content).Where(e => e != null);
	}

	public interface INavigation
	{
		IReadOnlyList<Page> NavigationStack { get; }
		Task PushAsync(Page page);
		Task PushAsync(Page page, bool animated);
		Task<Page> PopAsync();
		Task<Page> PopAsync(bool animated);
	}

	public class NavigationPage : Page, INavigation
	{
		public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);

		readonly List<Page> _stack = new();

		public NavigationPage(Page root) => Push(root);

		public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
		public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);

		public override INavigation Navigation => this;
		public IReadOnlyList<Page> NavigationStack => _stack.ToList();
		public Page CurrentPage => _stack.LastOrDefault();
		public override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Concat(_stack);

		bool _shown;

		void Push(Page page)
		{
			_stack.Add(page);
			page.Parent = this;
		}

		public Task PushAsync(Page page) => PushAsync(page, true);

		public Task PushAsync(Page page, bool animated)
		{
			var previous = CurrentPage;
			Push(page);
			if (_shown)
			{
				previous?.SendDisappearing();
				page.SendAppearing();
			}
			return Task.CompletedTask;
		}

		public Task<Page> PopAsync() => PopAsync(true);

		public Task<Page> PopAsync(bool animated)
		{
			if (_stack.Count <= 1)
				return Task.FromResult<Page>(null);
			var page = CurrentPage;
			_stack.Remove(page);
			if (_shown)
			{
				page.SendDisappearing();
				CurrentPage.SendAppearing();
			}
			page.Parent = null;
			return Task.FromResult(page);
		}

		internal override void SendAppearing()
		{
			_shown = true;
			base.SendAppearing();
			CurrentPage?.SendAppearing();
		}

		internal override void SendDisappearing()
		{
			_shown = false;
			CurrentPage?.SendDisappearing();
			base.SendDisappearing();
		}
	}

	public class Application : Element, IApplication
	{
		Page _mainPage;

		public Application()
		{
			Current = this;
		}

		public static Application Current { get; set; }

		public ResourceDictionary Resources { get; set; } = new();

		public Page MainPage
		{
			get => _mainPage;
			set
			{
				if (_mainPage != null)
					_mainPage.Parent = null;
				_mainPage = value;
				if (value != null)
					value.Parent = this;
			}
		}

		public override IEnumerable<Element> LogicalChildren => new[] { MainPage }.Where(p => p != null);

		public void Quit() => Stubs.Phone.Hand("quit", null);

		protected virtual void OnStart() { }

		internal void SendStart() => OnStart();

		public IPlatformElementConfiguration<T, Application> On<T>() where T : IConfigPlatform => new PlatformElementConfiguration<T, Application>(this);
	}
}

namespace Microsoft.Maui.Controls.Internals
{
	[AttributeUsage(AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute
	{
		public bool AllMembers { get; set; }
		public bool Conditional { get; set; }
	}
}

namespace Microsoft.Maui
{
	public class Keyboard { }

	public interface IApplication { }
}

namespace Microsoft.Maui.Hosting
{
	using Microsoft.Extensions.DependencyInjection;

	public sealed class MauiApp
	{
		internal MauiApp(IServiceProvider services) => Services = services;

		public IServiceProvider Services { get; }

		public static MauiAppBuilder CreateBuilder() => new();
	}

	public sealed class MauiAppBuilder
	{
		public IServiceCollection Services { get; } = new ServiceCollection();

		public MauiAppBuilder UseMauiApp<TApp>() where TApp : class, IApplication
		{
			Services.AddSingleton<IApplication, TApp>();
			return this;
		}

		public MauiApp Build() => new(Services.BuildServiceProvider());
	}
}
