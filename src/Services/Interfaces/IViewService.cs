/*
 * Declares the navigation and dialog surface the view models use: pushing pages for specific view
 * model types, popping pages and popups, awaitable message popups, and alerts, action sheets and
 * prompts.
 */
using Debate.Models;
using Debate.ViewModels;
using Debate.ViewModels.Popups;

namespace Debate.Services.Interfaces
{
    public interface IViewService
    {
        Task PopPopupsAsync();
        Task PushAndWaitPopupAsync(MessagePopupViewModel model);
        Task PushAndWaitPopupAsync(MessagePromptPopupViewModel model);

        Task PopAsync();
        Task PushAsync(HelpViewModel model);
        Task PushAsync(DebateViewModel model);
        Task PushAsync(SettingsViewModel model);
        Task PushAsync(SubmitNewDebateIdeaViewModel model);

        Task DisplayAlertAsync(string title, string message, string cancel);
        /// <summary>
        /// Unlike the single-button form above, which returns a plain Task, the overload with both
        /// accept and cancel labels returns a bool.
        /// </summary>
        Task<bool> DisplayAlertAsync(string title, string message, string accept, string cancel);

        Task<string> DisplayActionSheetAsync(string title, string cancel, string destruction,
                    params string[] buttons);

        /// <summary>
        /// The optional parameters let callers pass only a title and message; the defaults are OK
        /// and Cancel labels, no placeholder, a maxLength of -1, no keyboard and an empty initial
        /// value.
        /// </summary>
        Task<string> DisplayPromptAsync(string title, string message,
         string accept = "OK", string cancel = "Cancel",
         string placeholder = null, int maxLength = -1,
         Keyboard keyboard = null, string initialValue = "");
    }
}
