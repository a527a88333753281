// Stand-in for Mopups: PopupPage and MopupService (push, pop all, the popup stack); popups show above the
// navigation stack and get Appearing / Disappearing.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace Mopups.Hosting
{
	public static class AppHostBuilderExtensions
	{
		/// <summary>
		/// Registers nothing and returns the builder unchanged, whereas the real call sets up the
		/// popup handlers.
		/// </summary>
		public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder) => builder;
	}
}

namespace Mopups.Pages
{
	public class PopupPage : ContentPage { }
}

namespace Mopups.Interfaces
{
	using Mopups.Pages;

	public interface IPopupNavigation
	{
		IReadOnlyList<PopupPage> PopupStack { get; }
		Task PushAsync(PopupPage page, bool animate = true);
		Task PopAsync(bool animate = true);
		Task PopAllAsync(bool animate = true);
	}
}

namespace Mopups.Services
{
	using Mopups.Interfaces;
	using Mopups.Pages;

	public class MopupService : IPopupNavigation
	{
		readonly List<PopupPage> _stack = new();

		public static IPopupNavigation Instance { get; internal set; } = new MopupService();

		public IReadOnlyList<PopupPage> PopupStack => _stack.ToList();

		public Task PushAsync(PopupPage page, bool animate = true)
		{
			_stack.Add(page);
			page.Parent = Application.Current;
			page.SendAppearing();
			return Task.CompletedTask;
		}

		public Task PopAsync(bool animate = true)
		{
			var page = _stack[^1];
			_stack.RemoveAt(_stack.Count - 1);
			page.SendDisappearing();
			page.Parent = null;
			return Task.CompletedTask;
		}

		public async Task PopAllAsync(bool animate = true)
		{
			while (_stack.Count > 0)
				await PopAsync(animate);
		}
	}
}
