// Stand-in for the outside ad service's plugin (banner, interstitial, rewarded video); plain: it shows no ad.
using System;

namespace Plugins
{
    /// <summary>
    /// Records what the game asked of the ad service. A rewarded video reports "not watched"
    /// unless a test's own call to WatchNextRewardedVideo set the next one as watched.
    /// </summary>
    public class AdService
    {
        /// <summary>Banner position last set with SetPosition.</summary>
        public int PositionX { get; private set; }
        public int PositionY { get; private set; }

        /// <summary>Whether the banner is showing now.</summary>
        public bool IsBannerShown { get; private set; }

        /// <summary>How many interstitials were shown.</summary>
        public int InterstitialShownCount { get; private set; }

        private bool _watchNextVideo = false;

        public void SetPosition(int x, int y)
        {
            PositionX = x;
            PositionY = y;
        }

        public void ShowBanner()
        {
            IsBannerShown = true;
        }

        public void HideBanner()
        {
            IsBannerShown = false;
        }

        /// <summary>Counts it; the ad closes at once.</summary>
        public void ShowInterstitial(Action onClosed)
        {
            InterstitialShownCount++;
            if (onClosed != null)
                onClosed();
        }

        /// <summary>
        /// Answers at once: watched only if a test set the next video as watched (used up here).
        /// </summary>
        public void ShowRewardedVideo(Action<bool> onClosed)
        {
            bool watched = _watchNextVideo;
            _watchNextVideo = false;
            if (onClosed != null)
                onClosed(watched);
        }

        /// <summary>Test-only: the next rewarded video counts as watched to the end.</summary>
        public void WatchNextRewardedVideo()
        {
            _watchNextVideo = true;
        }
    }
}
