/*
 * Sends navigation, popups and dialogs through the UI thread: each public method runs its work
 * inside MainThread.InvokeOnMainThreadAsync, so callers on any thread can await it. Pages go on
 * the MainPage navigation stack and popups go on the Mopups stack. Dialogs show on the topmost
 * open popup, or on MainPage when no popup is open. The popup-push methods return only after the
 * pushed popup has disappeared.
 */
using Debate.Services.Interfaces;
using Debate.ViewModels;
using Debate.ViewModels.Popups;
using Debate.Views;
using Debate.Views.Popups;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Mopups.Pages;
using Mopups.Services;

namespace Debate.Services;

public class ViewService : IViewService
{
    public async Task PopPopupsAsync()
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await MopupService.Instance.PopAllAsync(true);
            }
        );
    }

    public async Task PushAndWaitPopupAsync(MessagePopupViewModel model)
    {
        await PushAndWaitPopupAsync(new MessagePopup()
        {
            BindingContext = model
        });
    }

    public async Task PushAndWaitPopupAsync(MessagePromptPopupViewModel model)
    {
        await PushAndWaitPopupAsync(new MessagePromptPopup()
        {
            BindingContext = model
        });
    }

    public async Task PopAsync()
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Any exception from popping is discarded, so callers get a completed task
                // whatever the navigation stack holds.
                try
                {
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
                catch
                {
                }
            }
        );
    }

    public async Task PushAsync(DebateViewModel model)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Application.Current.MainPage.Navigation.PushAsync(new DebatePage(model));
            }
        );
    }

    public async Task PushAsync(HelpViewModel model)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Application.Current.MainPage.Navigation.PushAsync(new HelpPage(model));
            }
        );
    }

    public async Task PushAsync(SubmitNewDebateIdeaViewModel model)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Application.Current.MainPage.Navigation.PushAsync(new SubmitNewDebateIdeaPage(model));
            }
        );
    }

    public async Task PushAsync(SettingsViewModel model)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Application.Current.MainPage.Navigation.PushAsync(new SettingsPage(model));
            }
        );
    }

    public async Task DisplayAlertAsync(string title, string message, string cancel)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            // The alert goes to CurrentPage so that it shows above any open popup.
            await CurrentPage.DisplayAlert(title, message, cancel);
        });
    }

    /// <summary>
    /// Topmost page for dialogs: the last entry in the Mopups popup stack, or MainPage when that
    /// stack is empty.
    /// </summary>
    private Page CurrentPage => MopupService.Instance.PopupStack.Any() ? MopupService.Instance.PopupStack.Last() : Application.Current.MainPage;

    public async Task<bool> DisplayAlertAsync(string title, string message, string accept, string cancel)
    {
        return await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            return await CurrentPage.DisplayAlert(title, message, accept, cancel);
        });
    }

    public async Task<string> DisplayActionSheetAsync(string title, string cancel, string destruction, params string[] buttons)
    {
        return await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            return await CurrentPage.DisplayActionSheet(title, cancel, destruction, buttons);
        });
    }

    public async Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = null, int maxLength = -1, Keyboard keyboard = null, string initialValue = "")
    {
        return await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            return await CurrentPage.DisplayPromptAsync(title, message, accept, cancel, placeholder, maxLength, keyboard, initialValue);
        });
    }

    /// <summary>
    /// Shows a popup and suspends the caller until the popup disappears. Both public
    /// PushAndWaitPopupAsync overloads use it.
    /// </summary>
    private async Task PushAndWaitPopupAsync(PopupPage page)
    {
        // The count starts at zero, so WaitAsync below cannot complete until the Disappearing
        // handler releases it.
        var waitHandle = new SemaphoreSlim(0);

        // The handler is attached before the push, so a Disappearing raised at any time after the
        // push is caught.
        page.Disappearing += (s, e) =>
        {
            waitHandle.Release();
        };

        await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await MopupService.Instance.PushAsync(page, true);
            }
        );

        // This await sits outside the main-thread call, so the UI thread is not blocked while the
        // popup stays open.
        await waitHandle.WaitAsync();

        // A fixed 100 ms pause follows the popup's disappearance before the caller resumes.
        await Task.Delay(100);
    }
}
