/*
 * Declares app review handling: enabled and requested flags, a change event for requested, review
 * actions, reset and an update-page opener.
 */
namespace Debate.Services.Interfaces
{
    public interface IReviewService
    {
        event EventHandler ReviewRequestedChanged;

        void Reset();

        bool ReviewEnabled { get; }

        void LeaveReview();


        bool ReviewRequested { get; }

        Task LeaveReviewForFreebieAsync();

        void OpenUpdatePage();
    }
}
