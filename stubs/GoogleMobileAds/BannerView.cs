// Stand-in for the Google Mobile Ads plugin v3's BannerView and InterstitialAd (a service, not rebuilt): state kept for tests; loading succeeds on the next frame.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        /// <summary>
        /// All three arguments are ignored, unlike the plugin's banner.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public bool IsShown { get; private set; }
        public bool IsDestroyed { get; private set; }

        // as the plugin: a loaded banner shows itself
        public void LoadAd(AdRequest request) { if (!IsDestroyed) IsShown = true; }
        public void Show() { if (!IsDestroyed) IsShown = true; }
        public void Hide() { IsShown = false; }
        public void Destroy() { IsShown = false; IsDestroyed = true; }
    }

    public class InterstitialAd
    {
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        private bool m_bLoaded = false;
        private bool m_bDestroyed = false;

        public InterstitialAd(string adUnitId) { }

        /// <summary>
        /// OnAdFailedToLoad is never raised here; loading always succeeds.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            Engine.CallNextFrame(() =>
            {
                if (m_bDestroyed) return;
                m_bLoaded = true;
            });
        }

        public bool IsLoaded() { return m_bLoaded && !m_bDestroyed; }

        // opening now, closed on the next frame; then it must be loaded again
        public void Show()
        {
            if (!IsLoaded()) return;
            m_bLoaded = false;
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            Engine.CallNextFrame(() =>
            {
                if (!m_bDestroyed && OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
            });
        }

        public void Destroy()
        {
            m_bDestroyed = true;
            m_bLoaded = false;
        }
    }
}
