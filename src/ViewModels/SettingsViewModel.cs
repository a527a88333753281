/*
 * Backs the settings page. It provides purchase, restore and review actions, a support email
 * prefilled with device and diagnostic details, navigation to idea submission, and timer settings
 * passed straight through to the settings service. Purchase-option visibility follows
 * HasPurchasesAvailable and is refreshed both by the service's event and after each purchase
 * action.
 */
using Debate.Resources;
using Debate.Services.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Debate.ViewModels;

public class SettingsViewModel : BaseViewModel
{
    private readonly IPurchaseService _purchaseService;
    private readonly ISettingsService _settingsService;
    private readonly IReviewService _reviewService;
    public SettingsViewModel(IPurchaseService purchaseService, ISettingsService settingsService, IReviewService reviewService)
    {
        this._purchaseService = purchaseService;
        this._settingsService = settingsService;
        this._reviewService = reviewService;

        this._purchaseService.HasPremiumChanged += (s, e) => RaisePropertyChanged(nameof(ShowPurchaseOptions));
    }

    public Command Command_Email
    {
        get => new Command(async () =>
        {
            try
            {
                // The body is built as CRLF-separated lines with a blank line at the end, leaving
                // room for the user's message.
                string message = "";

                message += "App Version: " + AppInfo.VersionString + "\r\n";
                message += $"Device Platform: {DeviceInfo.Platform}\r\n";
                message += "Device OS: " + DeviceInfo.VersionString + "\r\n";
                message += "Device Model: " + DeviceInfo.Model + "\r\n";
                // Preferences.Get returns the given empty-string default when the key was never
                // stored.
                message += "Diagnostics-Restore: " + Preferences.Get("Diagnostics_Restore", "") + "\r\n";
                message += "Diagnostics-Purchase: " + Preferences.Get("Diagnostics_Purchase", "") + "\r\n\r\n";

                await Email.ComposeAsync(new EmailMessage
                {
                    Subject = "Debate",
                    Body = message,
                    To = new List<string> { "support@appmaker.example" },
                });
            }
            catch (FeatureNotSupportedException ex)
            {
                // An unsupported email feature only shows the alert; it is not sent to analytics,
                // unlike the general case below.
                await Ioc.GetService<IViewService>().DisplayAlertAsync(Strings.GeneralText.Settings_EmailUS_Error_Title, ex.Message, Strings.GeneralText.Settings_EmailUS_Error_OK);
            }
            catch (Exception ex)
            {
                await Ioc.GetService<IViewService>().DisplayAlertAsync(Strings.GeneralText.Settings_EmailUS_Error_Title, ex.Message, Strings.GeneralText.Settings_EmailUS_Error_OK);
                Ioc.GetService<IAnalyticsService>().TrackError(ex);
            }
        });
    }

    public bool ShowPurchaseOptions { get => _purchaseService.HasPurchasesAvailable; }

    public bool ShowReviewOptions { get => _reviewService.ReviewEnabled; }

    public Command Command_PurchaseRestore
    {
        get => new Command(async () =>
        {
            await _purchaseService.PurchaseRestoreAsync();

            // Waits briefly before re-reading availability so the service's state can settle after
            // the purchase flow returns.
            await Task.Delay(100);

            RaisePropertyChanged(nameof(ShowPurchaseOptions));
        });
    }

    public Command Command_Purchase
    {
        get => new Command(async () =>
        {
            await _purchaseService.Purchase_PremiumAsync();

            await Task.Delay(100);

            RaisePropertyChanged(nameof(ShowPurchaseOptions));
        });
    }

    public Command Command_Review
    {
        // Synchronous, unlike the other commands, because LeaveReview is not awaited.
        get => new Command(() =>
        {
            Ioc.GetService<IReviewService>().LeaveReview();
        });
    }

    public Command Command_SubmitNewDebateIdea
    {
        get => new Command(async () =>
        {
            await Ioc.GetService<IViewService>().PushAsync(Ioc.GetService<SubmitNewDebateIdeaViewModel>());
        });
    }

    public Command Command_Close
    {
        get => new Command(async () =>
        {
            await Ioc.GetService<IViewService>().PopAsync();
        });
    }

    public bool DebateTimerEnabled
    {
        get => _settingsService.DebateTimerEnabled;
        // No change notification is raised; DebateViewModel reads these values only when a
        // question is played.
        set
        {
            _settingsService.DebateTimerEnabled = value;
        }
    }

    public int DebateTimerMinutes
    {
        get => _settingsService.DebateTimerMinutes;
        set
        {
            _settingsService.DebateTimerMinutes = value;
        }
    }
}
