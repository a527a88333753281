/*
 * Runs a debate session over a shuffled copy of a pack's questions. The selection phase shows the
 * current question, Command_PlayQuestion randomly assigns sides, sets the timer and switches to
 * the debate phase, and Command_Stop moves to the next question and back to selection. Most
 * displayed values are computed getters, so every state change ends with UpdateStatusAsync
 * re-raising notifications for all bound properties. When the list is empty or the index is past
 * its end, the text getters return empty strings.
 */
using Debate.Resources;
using Debate.Services.Interfaces;

namespace Debate.ViewModels;

public class DebateViewModel : BaseViewModel
{
    private ISettingsService _settingsService;
    private List<Debate.Models.Question> _questions;
    private int _currentQuestion;
    public bool _flipSides = false;
    private readonly bool _shortForm;

    public bool Visible_QuestionSelection { get; set; } = true;
    public TimeSpan TimeRemaining { get; set; } = TimeSpan.Zero;
    public DebateViewModel(List<Debate.Models.Question> questions, ISettingsService settingsService)
    {
        // Ordering by a fresh random key per item shuffles the questions, and ToList builds a new
        // list, so the caller's list keeps its order.
        this._questions = questions.OrderBy(m => Random.Shared.Next()).ToList();
        this._settingsService = settingsService;

        // Read once at construction, so changing the preference mid-session has no effect on this
        // debate.
        _shortForm = _settingsService.PreferQuestionShortForm;
    }

    public string QuestionHeader
    {
        get
        {
            // The header is non-empty only in short form when the question has short text; an
            // empty string hides it through Visible_QuestionHeader.
            if (_currentQuestion < _questions.Count && _shortForm && !string.IsNullOrEmpty(_questions[_currentQuestion].QuestionShort))
                return _questions[_currentQuestion].QuestionShortHeader;

            return "";
        }
    }

    public string Question
    {
        get
        {
            if (_currentQuestion < _questions.Count)
            {
                // Falls back to the long text when short form is off or this question has no short
                // text.
                if (!_shortForm || string.IsNullOrEmpty(_questions[_currentQuestion].QuestionShort))
                    return _questions[_currentQuestion].QuestionLong;

                return _questions[_currentQuestion].QuestionShort;
            }

            return "";
        }
    }

    public string Team1_Text
    {
        get
        {
            if (_currentQuestion >= _questions.Count)
                return "";

            // With _flipSides false, team 1 argues Against and team 2 argues For; true swaps them.
            return _flipSides ? _questions[_currentQuestion].For : _questions[_currentQuestion].Against;
        }
    }
    public string Team2_Text
    {
        get
        {
            if (_currentQuestion >= _questions.Count)
                return "";

            return _flipSides ? _questions[_currentQuestion].Against : _questions[_currentQuestion].For;
        }
    }

    public string StopText
    {
        get
        {
            return "Next Question";
        }
    }

    public bool Visible_QuestionHeader { get => !string.IsNullOrEmpty(QuestionHeader); }
    public bool Visible_Finished { get; set; }
    public bool Visible_Debate { get => !Visible_QuestionSelection; }
    public bool Visible_DebateToolTip { get => Visible_Debate && TimeRemaining > TimeSpan.Zero; }

    public Command Command_Close
    {
        get => new Command(async () =>
        {
           await Ioc.GetService<IViewService>().PopAsync();
        });
    }

    public Command Command_NextQuestion
    {
        get => new Command(async () =>
        {
            // On the last question the index is not advanced, so after the game-over alert the
            // last question stays shown.
            if (_currentQuestion < _questions.Count - 1)
                _currentQuestion++;
            else
                await Ioc.GetService<IViewService>().DisplayAlertAsync(Strings.GeneralText.Debate_GameOver_Title, Strings.GeneralText.Debate_GameOver_Message, Strings.GeneralText.Debate_GameOver_Close);

            await UpdateStatusAsync();
        });
    }

    public bool ShowPreviousQuestionButton { get => _currentQuestion > 0; }
    /// <summary>
    /// Each read builds a new Command, so the notification for this property in UpdateStatusAsync
    /// makes the binding pick up a command whose can-execute check sees the current index.
    /// </summary>
    public Command Command_PreviousQuestion
    {
        get => new Command(async () =>
        {
            if (_currentQuestion > 0)
                _currentQuestion--;

            await UpdateStatusAsync();
        }, () => _currentQuestion > 0);
    }

    public Command Command_PlayQuestion
    {
        get => new Command(async () =>
        {
            // Next(0, 2) returns 0 or 1, giving each side assignment an even chance per round.
            _flipSides = Random.Shared.Next(0, 2) == 0;
            Visible_QuestionSelection = false;

            // The TimeSpan arguments are hours, minutes and seconds. For example, an enabled timer
            // of 3 minutes gives 00:03:00, and a disabled timer gives zero, which hides the debate
            // tooltip.
            TimeRemaining = new TimeSpan(0, _settingsService.DebateTimerEnabled ? _settingsService.DebateTimerMinutes : 0, 0);

            await UpdateStatusAsync();
        });
    }

    public int WhiteTeamRotation
    {
        get
        {
            // The value is in degrees: 180 turns the white team's text upside down.
            return _settingsService.FlipWhiteTeamText ? 180 : 0;
        }
    }
    public Command Command_FlipText
    {
        get => new Command(async () =>
        {
            _settingsService.FlipWhiteTeamText = !_settingsService.FlipWhiteTeamText;
            // Only the rotation depends on this flag, so no full status refresh is needed.
            RaisePropertyChanged(nameof(WhiteTeamRotation));
        });
    }
    public Command Command_StopTimer
    {
        get => new Command(async () =>
        {
            // The debate phase stays visible; only the finished state is added.
            Visible_Finished = true;
            await UpdateStatusAsync();
        });
    }

    public Command Command_Stop
    {
        get => new Command(async () =>
        {
            // Unlike Command_NextQuestion, reaching the end here shows the alert and then leaves
            // the page. The flags below are still reset afterwards.
            if (_currentQuestion < _questions.Count - 1)
                _currentQuestion++;
            else
            {
                await Ioc.GetService<IViewService>().DisplayAlertAsync(Strings.GeneralText.Debate_GameOver_Title, Strings.GeneralText.Debate_GameOver_Message, Strings.GeneralText.Debate_GameOver_Close);
                await Ioc.GetService<IViewService>().PopAsync();
            }

            Visible_Finished = false;
            Visible_QuestionSelection = true;
            await UpdateStatusAsync();
        });
    }

    private async Task UpdateStatusAsync()
    {
        // RaisePropertyChanged dispatches to the main thread again, so each notification arrives
        // on a later main-thread pass than this block.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            RaisePropertyChanged(nameof(Command_PreviousQuestion));
            RaisePropertyChanged(nameof(Question));
            RaisePropertyChanged(nameof(QuestionHeader));
            RaisePropertyChanged(nameof(StopText));
            RaisePropertyChanged(nameof(Team1_Text));
            RaisePropertyChanged(nameof(Team2_Text));

            RaisePropertyChanged(nameof(Visible_QuestionSelection));
            RaisePropertyChanged(nameof(Visible_Debate));
            RaisePropertyChanged(nameof(Visible_Finished));

            RaisePropertyChanged(nameof(TimeRemaining));

            RaisePropertyChanged(nameof(ShowPreviousQuestionButton));
            RaisePropertyChanged(nameof(Visible_DebateToolTip));
            RaisePropertyChanged(nameof(Visible_QuestionHeader));
        });
    }
}
