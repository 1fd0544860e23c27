// Stand-in for the ad service (GoogleMobileAds.Api), which cannot be reached here. A load fills at
// once. Show prints the ad and raises its events on a later frame, as the service does once the
// player has watched, never inside Show. A shown ad is no longer loaded.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api {
    public class AdRequest {
        public class Builder {
            public AdRequest Build() {
                return new AdRequest();
            }
        }
    }

    public class AdSize {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class Reward : EventArgs {
    }

    public class BannerView {
        public BannerView(string adUnitId, AdSize size, AdPosition position) {
        }

        public void LoadAd(AdRequest request) {
            Engine.Print("[ads] banner loaded");
        }

        public void Show() {
            Engine.Print("[ads] banner shown");
        }

        public void Hide() {
            Engine.Print("[ads] banner hidden");
        }

        public void Destroy() {
            Engine.Print("[ads] banner destroyed");
        }
    }

    public class InterstitialAd {
        bool loaded;

        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) {
        }

        public void LoadAd(AdRequest request) {
            loaded = true;
        }

        public bool IsLoaded() {
            return loaded;
        }

        public void Show() {
            loaded = false;
            Engine.Print("[ads] interstitial shown");
            Engine.later.Add(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }

        public void Destroy() {
            loaded = false;
            Engine.Print("[ads] interstitial destroyed");
        }
    }

    public class RewardBasedVideoAd {
        internal static RewardBasedVideoAd instance;
        bool loaded;

        public static RewardBasedVideoAd Instance => instance ??= new RewardBasedVideoAd();

        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId) {
            loaded = true;
        }

        public bool IsLoaded() {
            return loaded;
        }

        public void Show() {
            loaded = false;
            Engine.Print("[ads] rewarded video shown");
            Engine.later.Add(() => {
                // Every Show rewards before it closes, as if the player always watched to the end.
                // The real service raises OnAdRewarded only when the video is watched through.
                OnAdRewarded?.Invoke(this, new Reward());
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
