/*
 * Holds four user settings in fields loaded from Preferences at construction and writes each back
 * only when a setter receives a different value. Reset removes the stored keys and restores the
 * fields to the same defaults the field initialisers use.
 */
using Debate.Services.Interfaces;

namespace Debate.Services
{
    class SettingsService : ISettingsService
    {
        /// <summary>
        /// The defaults assigned here must match those passed to Preferences.Get below, or values
        /// after Reset would differ from a fresh install; no change notification is raised.
        /// </summary>
        public void Reset()
        {
            Preferences.Remove("DebateTimerMinutes");
            Preferences.Remove("DebateTimerEnabled");
            Preferences.Remove("FlipWhiteTeamText");
            Preferences.Remove("PreferQuestionShortForm");
            _debateTimerMinutes = 5;
            _debateTimerEnabled = true;
            _flipWhiteTeamText = false;
            _preferQuestionShortForm = false;
        }

        /// <summary>
        /// Defaults to 5 when nothing is stored; no range is enforced, so zero or negative values
        /// are persisted as given.
        /// </summary>
        private int _debateTimerMinutes = Preferences.Get("DebateTimerMinutes", 5);
        public int DebateTimerMinutes
        {
            get
            {
                return _debateTimerMinutes;
            }
            set
            {
                // Skipping an equal value avoids a redundant Preferences write; the other setters
                // follow the same pattern.
                if (_debateTimerMinutes == value)
                    return;

                _debateTimerMinutes = value;
                Preferences.Set("DebateTimerMinutes", value);
            }
        }

        private bool _debateTimerEnabled = Preferences.Get("DebateTimerEnabled", true);
        public bool DebateTimerEnabled
        {
            get
            {
                return _debateTimerEnabled;
            }
            set
            {
                if (_debateTimerEnabled == value)
                    return;

                _debateTimerEnabled = value;
                Preferences.Set("DebateTimerEnabled", value);
            }
        }


        private bool _flipWhiteTeamText = Preferences.Get("FlipWhiteTeamText", false);
        public bool FlipWhiteTeamText
        {
            get
            {
                return _flipWhiteTeamText;
            }
            set
            {
                if (_flipWhiteTeamText == value)
                    return;

                _flipWhiteTeamText = value;
                Preferences.Set("FlipWhiteTeamText", value);
            }
        }


        private bool _preferQuestionShortForm = Preferences.Get("PreferQuestionShortForm", false);
        public bool PreferQuestionShortForm
        {
            get
            {
                return _preferQuestionShortForm;
            }
            set
            {
                if (_preferQuestionShortForm == value)
                    return;

                _preferQuestionShortForm = value;
                Preferences.Set("PreferQuestionShortForm", value);
            }
        }
    }
}
