// Stand-in for the Google Mobile Ads plugin v3's RewardBasedVideoAd (a service, not rebuilt): loading succeeds on the next frame unless a test called FailNextLoad; Show raises opening, started, rewarded, closed.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd s_pInstance;
        private static string s_strFailMessage;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        private bool m_bLoaded = false;

        private RewardBasedVideoAd() { }

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (s_pInstance == null) s_pInstance = new RewardBasedVideoAd();
                return s_pInstance;
            }
        }

        #region Stand-in hooks for tests
        // the next load to finish fails with this message (e.g. "Network Error")
        public static void FailNextLoad(string message) { s_strFailMessage = message; }

        // drops the singleton and its handlers (a fresh engine starts with none)
        public static void ResetForTests()
        {
            s_pInstance = null;
            s_strFailMessage = null;
        }
        #endregion

        /// <summary>
        /// The ad unit id is ignored here.
        /// </summary>
        public void LoadAd(AdRequest request, string adUnitId)
        {
            Engine.CallNextFrame(() =>
            {
                if (s_pInstance != this) return;
                if (s_strFailMessage != null)
                {
                    string strMessage = s_strFailMessage;
                    s_strFailMessage = null;
                    m_bLoaded = false;
                    if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = strMessage });
                    return;
                }
                m_bLoaded = true;
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return m_bLoaded; }

        // opening and started now, rewarded on the next frame, closed on the one after; then it must be loaded again
        public void Show()
        {
            if (!m_bLoaded) return;
            m_bLoaded = false;
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
            Engine.CallNextFrame(() =>
            {
                if (s_pInstance != this) return;
                // The reward carries no type or amount, unlike the plugin's Reward.
                if (OnAdRewarded != null) OnAdRewarded(this, new Reward());
                Engine.CallNextFrame(() =>
                {
                    if (s_pInstance == this && OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
                });
            });
        }
    }
}
