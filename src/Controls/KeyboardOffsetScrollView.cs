/*
 * Makes a ScrollView switch the Android soft keyboard to resize the window while its page is
 * shown, and back to panning when the page goes away. When the control gets a parent, it walks up
 * to the nearest Page and hooks that page's Appearing and Disappearing events. Any exception is
 * reported to the analytics service rather than thrown.
 */
using Debate.Services.Interfaces;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;

namespace Debate.Controls
{
    public class KeyboardOffsetScrollView : ScrollView
    {
        public KeyboardOffsetScrollView()
        {
        }

		#region Margin

		Thickness? _margin;

		#endregion Margin

		protected override void OnParentChanged()
        {
            base.OnParentChanged();
            //switch to adjust resize for the android window. Required for the scrollview to work
            try
            {
                Element next = Parent;
                // Climbs until a Page is found; with no Page ancestor the loop ends at null and no
                // handlers are added.
                while (next != null && !(next is Page))
                {
                    next = next.Parent;
                }
                if (next is Page myPage)
                {
                    // The soft input mode is application-wide, so it is reapplied each time this
                    // page appears and undone when it disappears.
                    myPage.Appearing += (s, e) => 
                    {
                        try
                        {
                            Microsoft.Maui.Controls.Application.Current
                                .On<Microsoft.Maui.Controls.PlatformConfiguration.Android>()
                                .UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
                        }
                        catch (Exception ex)
                        {
                            Ioc.GetService<IAnalyticsService>().TrackError(ex);
                        }
                    };
                    myPage.Disappearing += (s, e) => 
                    {
                        try
                        {
                            Microsoft.Maui.Controls.Application.Current
                                .On<Microsoft.Maui.Controls.PlatformConfiguration.Android>()
                                .UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);
                        }
                        catch (Exception ex)
                        {
                            Ioc.GetService<IAnalyticsService>().TrackError(ex);
                        }
                    };
                }
            } catch (Exception e) 
            {
                Ioc.GetService<IAnalyticsService>().TrackError(e);
            }
        }

    }
}
