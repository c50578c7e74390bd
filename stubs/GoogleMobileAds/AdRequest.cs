// Stand-in for the Google Mobile Ads Unity plugin v3 (a service, not rebuilt): requests, sizes, positions and event arguments; no network.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        // the plugin starts its SDK here; the stand-in has nothing to start
        public static void Initialize(string appId)
        {
        }
    }

    public class AdRequest
    {
        private AdRequest() { }

        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdSize
    {
        public static readonly AdSize MediumRectangle = new AdSize(300, 250);
        public static readonly AdSize SmartBanner = new AdSize(-1, -2);

        /// <summary>
        /// Drops width and height, which the plugin's AdSize keeps.
        /// </summary>
        public AdSize(int width, int height) { }
    }

    public enum AdPosition { Top, Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
    }
}
