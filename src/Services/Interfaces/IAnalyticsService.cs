/*
 * Declares analytics setup and tracking of named events and exceptions.
 */
namespace Debate.Services.Interfaces
{
    public interface IAnalyticsService
    {
        void Initialise();

        void TrackEvent(string eventName);
        void TrackError(Exception exception);

        void TrackErrorOnce(Exception exception);
    }
}
