/*
 * Declares read-write user settings: debate timer length and switch, two text display preferences,
 * and a reset.
 */
namespace Debate.Services.Interfaces
{
    public interface ISettingsService
    {
        void Reset();

        int DebateTimerMinutes { get; set; }
        bool DebateTimerEnabled { get; set; }

        bool FlipWhiteTeamText { get; set; }
        bool PreferQuestionShortForm { get; set; }
    }
}
