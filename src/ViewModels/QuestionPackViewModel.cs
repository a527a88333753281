/*
 * Wraps one question pack for the main list. It exposes the pack's details and chooses the play
 * button text by whether the pack needs a review or a purchase first. Playing performs that step
 * if needed, then shows an optional content warning and pushes a DebateViewModel with the pack's
 * questions. Events from the review and purchase services re-raise the affected notifications.
 */
using Debate.Models;
using Debate.Resources;
using Debate.Services.Interfaces;
using System.Threading.Tasks;

namespace Debate.ViewModels;

public class QuestionPackViewModel : BaseViewModel
{
    private QuestionPack _questionPack;
    private readonly IReviewService _reviewService;
    private readonly IPurchaseService _purchaseService;
    private readonly ISettingsService _settingsService;

    public QuestionPackViewModel(QuestionPack questionPack, IReviewService reviewService, IPurchaseService purchaseService, ISettingsService settingsService) : base()
    {
        this._questionPack = questionPack;
        this._reviewService = reviewService;
        this._purchaseService = purchaseService;
        this._settingsService = settingsService;

        // Subscribes only if the pack is review-gated at construction; a wrapper built after the
        // review was requested never listens.
        if (this.IsReview)
        {
            this._reviewService.ReviewRequestedChanged += (s, e) =>
            {
                RaisePropertyChanged(nameof(IsReview));
                RaisePropertyChanged(nameof(PlayButtonText));
            };
        }

        if (_questionPack.Premium)
        {
            this._purchaseService.HasPremiumChanged += (s, e) =>
            {
                RaisePropertyChanged(nameof(IsPremium));
                RaisePropertyChanged(nameof(PlayButtonText));
            };

            this._purchaseService.PremiumPriceChanged += (s, e) =>
            {
                RaisePropertyChanged(nameof(PlayButtonText));
            };
        }
    }

    public string Name => _questionPack.Name;
    public string Description { get => _questionPack.Description; }
    public string Icon { get => _questionPack.Icon; }

    /// <summary>
    /// True while the pack is premium and purchases are still available; this is the state in which
    /// playing first starts a purchase.
    /// </summary>
    public bool IsPremium { get => _questionPack.Premium && _purchaseService.HasPurchasesAvailable; }
    public bool IsReview { get => _questionPack.Review && !_reviewService.ReviewRequested; }

    public bool Over18 { get => _questionPack.Over18; }
    public bool HasWarning { get => _questionPack.HasWarning; }

    public string PlayButtonText
    {
        get
        {
            // The review gate takes precedence over the premium gate in the button text, matching
            // the order checked in Command_Play.
            if (IsReview)
                return Strings.GeneralText.PlayReview;

            if (IsPremium)
                return Strings.GeneralText.PlayPremium ?? "";

            return Strings.GeneralText.Play;
        }
    }
    public Command Command_Play
    {
        get => new Command(async () =>
        {
            if (this.IsPremium)
            {
                await _purchaseService.Purchase_PremiumAsync();

                // After a short pause IsPremium is checked again. If it is still true, the
                // purchase is treated as not completed and play stops.
                await Task.Delay(100);

                if (this.IsPremium)
                    return;
            }
            else if (this.IsReview)
            {
                // The review path continues into play whatever the review call's outcome.
                await _reviewService.LeaveReviewForFreebieAsync();
            }

            // Questions are loaded only after the warning, if any, is accepted.
            if (await ShowWarningPromptAsync())
                await Ioc.GetService<IViewService>().PushAsync(new DebateViewModel(await _questionPack.GetQuestionsAsync(), _settingsService));
        });
    }

    private async Task<bool> ShowWarningPromptAsync()
    {
        if (!this.HasWarning)
            return true;

        var model = new Debate.ViewModels.Popups.MessagePromptPopupViewModel()
        {
            Title = _questionPack.WarningTitle,
            Message = _questionPack.WarningMessage,
            Close = Strings.GeneralText.WarningPrompt_Cancel,
            Accept = Strings.GeneralText.WarningPrompt_Accept,
        };

        // Waits until the popup closes, then reads the choice from the same model instance the
        // popup was given.
        await Ioc.GetService<IViewService>().PushAndWaitPopupAsync(model);

        return model.Accepted;
    }
}
