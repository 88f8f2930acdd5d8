// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api): no network. Loading succeeds at once and raises
// the loaded event; showing an interstitial prints one line naming its ad unit and raises its closed event; a banner
// prints a line when it is shown or hidden. Lines go through EngineHost.Output. Events arrive on the next frame, after
// the call that caused them has returned, as the plugin's do (Banner relies on that).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>Nothing to set up: no ad service is reached.</summary>
        public static void Initialize(string appId)
        {
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class InterstitialAd
    {
        private readonly string adUnitId;
        private bool loaded;

        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>A loaded ad is shown once and closed on the next frame; it must be loaded again before the next show.</summary>
        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            EngineHost.Output("Ad: interstitial " + adUnitId + " shown");
            AdEvents.nextFrame(() =>
            {
                if (OnAdClosed != null)
                {
                    OnAdClosed(this, EventArgs.Empty);
                }
            });
        }
    }

    public class BannerView
    {
        private readonly string adUnitId;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdClosed;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            AdEvents.nextFrame(() =>
            {
                if (OnAdLoaded != null)
                {
                    OnAdLoaded(this, EventArgs.Empty);
                }
            });
        }

        public void Show()
        {
            EngineHost.Output("Ad: banner " + adUnitId + " shown");
        }

        public void Hide()
        {
            EngineHost.Output("Ad: banner " + adUnitId + " hidden");
        }
    }

    /// <summary>Raises queued ad events in its Update; created on first use, an engine reset drops the queue.</summary>
    internal sealed class AdEvents : MonoBehaviour
    {
        private static AdEvents instance;
        private readonly List<Action> queued = new List<Action>();

        internal static void nextFrame(Action raise)
        {
            if (instance == null)
            {
                instance = new GameObject("[Ads]").AddComponent<AdEvents>();
            }
            instance.queued.Add(raise);
        }

        private void Update()
        {
            Action[] due = queued.ToArray();
            queued.Clear();
            foreach (Action raise in due)
            {
                raise();
            }
        }
    }
}
