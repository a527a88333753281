/*
 * Exposes the list of question packs for the main page as view models built lazily from the
 * question service. The list is cached until the service signals a pack change, and help and
 * settings pages are pushed through the view service.
 */
using Debate.Services.Interfaces;

namespace Debate.ViewModels;

public class MainViewModel : BaseViewModel
{
    private readonly IQuestionService _questionService;
    private readonly IReviewService _reviewService;
    private readonly IPurchaseService _purchaseService;
    private readonly ISettingsService _settingsService;
    private List<QuestionPackViewModel> _questionPacks;

    public MainViewModel(IQuestionService questionService, IReviewService reviewService, IPurchaseService purchaseService, ISettingsService settingsService)
    {
        this._questionService = questionService;
        this._reviewService = reviewService;
        this._purchaseService = purchaseService;
        this._settingsService = settingsService;

        // Handlers run in subscription order: the cache is cleared before the notification below
        // is queued, so the binding's re-read rebuilds the list.
        this._questionService.QuestionPacksChanged += (s, e) => this._questionPacks = null;
        this._questionService.QuestionPacksChanged += (s, e) => RaisePropertyChanged(nameof(QuestionPacks));
    }

    /// <summary>
    /// ??= builds the wrappers on first read and reuses them until the cache is cleared.
    /// </summary>
    public List<QuestionPackViewModel> QuestionPacks { get => this._questionPacks ??= _questionService.QuestionPacks.Select(m => new QuestionPackViewModel(m, _reviewService, _purchaseService, _settingsService)).ToList(); }
    public Command Command_Help
    {
        get => new Command(async () =>
        {
            await Ioc.GetService<IViewService>().PushAsync(Ioc.GetService<HelpViewModel>());
        });
    }

    public Command Command_OpenSettings
    {
        get => new Command(async () =>
        {
            await Ioc.GetService<IViewService>().PushAsync(Ioc.GetService<SettingsViewModel>());
        });
    }
}
