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

		/// <summary>
		/// Null here unless the page's parent is a NavigationPage, whereas in MAUI every page has a
		/// navigation object.
		/// </summary>
		public virtual INavigation Navigation => (Parent as NavigationPage)?.Navigation;

		internal virtual void SendAppearing() => Appearing?.Invoke(this, EventArgs.Empty);
		internal virtual void SendDisappearing() => Disappearing?.Invoke(this, EventArgs.Empty);

		public Task DisplayAlert(string title, string message, string cancel)
			=> Stubs.Alert.Show(title, message, cancel);

		public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
			=> await Stubs.Alert.Show(title, message, cancel, accept) == accept;

		public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
			=> Stubs.Alert.Show(title, null, new[] { cancel, destruction }.Concat(buttons).Where(b => b != null).ToArray());

		/// <summary>
		/// The placeholder, maxLength and keyboard arguments are ignored here, whereas MAUI applies
		/// them to the prompt's entry.
		/// </summary>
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
		Task PushAsync(Page page);
		Task<Page> PopAsync();
	}

	public class NavigationPage : Page, INavigation
	{
		public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);

		readonly List<Page> _stack = new();

		public NavigationPage(Page root) => Push(root);

		public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);

		public override INavigation Navigation => this;
		public Page CurrentPage => _stack.LastOrDefault();

		void Push(Page page)
		{
			_stack.Add(page);
			page.Parent = this;
		}

		public Task PushAsync(Page page)
		{
			var previous = CurrentPage;
			Push(page);
			previous?.SendDisappearing();
			page.SendAppearing();
			return Task.CompletedTask;
		}

		public Task<Page> PopAsync()
		{
			if (_stack.Count <= 1)
				return Task.FromResult<Page>(null);
			var page = CurrentPage;
			_stack.Remove(page);
			page.SendDisappearing();
			CurrentPage.SendAppearing();
			page.Parent = null;
			return Task.FromResult(page);
		}

		internal override void SendAppearing()
		{
			base.SendAppearing();
			CurrentPage?.SendAppearing();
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
				_mainPage = value;
				value.Parent = this;
			}
		}

		/// <summary>
		/// Only hands quit to the host, which stops its main loop, rather than closing the app as
		/// MAUI does.
		/// </summary>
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
