using Debate.Services.Interfaces;
using Debate.ViewModels.Popups;

namespace Debate.Services
{
    public class ReviewService : IReviewService
    {
        public event EventHandler ReviewRequestedChanged;

        private const string ANDROID_APPID = "YOUR_ANDROID_APP_ID";
        private const string WINDOWS_APPID = "";
        private const string IOS_APPID = "YOUR_IOS_APP_ID";

        public void Reset()
        {
            Preferences.Remove("ReviewRequested");
            _reviewRequested = false;
            MainThread.InvokeOnMainThreadAsync(() =>
            {
                ReviewRequestedChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        private string ReviewAppID
        {
            get
            {
                if (!CrossStoreReview.IsSupported)
                    return "";

#if IOS
                return IOS_APPID;
#elif WINDOWS
                return WINDOWS_APPID;
#else
                return ANDROID_APPID;
#endif
            }
        }

        public bool ReviewEnabled
        {
            get
            {
                return !string.IsNullOrEmpty(ReviewAppID);
            }
        }

        private bool _reviewRequested = Preferences.Get("ReviewRequested", false);
        public bool ReviewRequested
        {
            get
            {
                return _reviewRequested;
            }
            set
            {
                if (_reviewRequested == value)
                    return;

                _reviewRequested = value;
                MainThread.InvokeOnMainThreadAsync(() =>
                {
                    ReviewRequestedChanged?.Invoke(this, EventArgs.Empty);
                });
                Preferences.Set("ReviewRequested", value);
            }
        }

        public void LeaveReview()
        {
            if (!this.ReviewEnabled)
                return;

            this.ReviewRequested = true;
            MainThread.InvokeOnMainThreadAsync(() =>
            {
                CrossStoreReview.Current.OpenStoreReviewPage(ReviewAppID);
            });
        }

        public async Task LeaveReviewForFreebieAsync()
        {
            if (!this.ReviewEnabled)
                return;

            var model = new MessagePromptPopupViewModel
            {
                Title = Resources.Strings.GeneralText.FreebieReview_Title,
                Message = Resources.Strings.GeneralText.FreebieReview_Message,
                Accept = Resources.Strings.GeneralText.FreebieReview_Yes,
                Close = Resources.Strings.GeneralText.FreebieReview_No
            };
            await Ioc.GetService<IViewService>().PushAndWaitPopupAsync(model);
            if (model.Accepted)
            {
                LeaveReview();
                await Ioc.GetService<IViewService>().PushAndWaitPopupAsync(new MessagePopupViewModel
                {
                    Title = Resources.Strings.GeneralText.FreebieReview_LeftReview_Title,
                    Message = Resources.Strings.GeneralText.FreebieReview_LeftReview_Message,
                    Close = Resources.Strings.GeneralText.FreebieReview_LeftReview_Close
                });
            }
            else
            {
                await Task.Delay(100);
                await Ioc.GetService<IViewService>().PushAndWaitPopupAsync(new MessagePopupViewModel
                {
                    Title = Resources.Strings.GeneralText.FreebieReview_NoReview_Title,
                    Message = Resources.Strings.GeneralText.FreebieReview_NoReview_Message,
                    Close = Resources.Strings.GeneralText.FreebieReview_NoReview_Close
                });
            }
        }

        public void OpenUpdatePage()
        {
            CrossStoreReview.Current.OpenStoreListing(ReviewAppID);
        }
    }
}
