// Stands in for an ad network (rewarded videos, interstitials) and an app store (in-app purchases),
// the services that AdsManager uses.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdNetwork
{
    public static class Advertisement
    {
        // A rewarded video is always ready.
        public static bool IsRewardedVideoReady() => true;

        // Prints "ad: video"; after 3 s of game time reports that it was watched to the end.
        public static void ShowRewardedVideo(Action<bool> onFinished)
        {
            Host.Print("ad: video");
            Host.Schedule(3f, () => onFinished?.Invoke(true));
        }

        public static void ShowInterstitial() => Host.Print("ad: interstitial");

        public static void ShowTestInterstitial() => Host.Print("ad: test interstitial");
    }
}

namespace AppStore
{
    public static class Store
    {
        static readonly HashSet<string> owned = new HashSet<string>();

        // For tests only: the store will answer that this product is owned (paid).
        public static void MarkOwnedForTest(string productId) => owned.Add(productId);

        // For tests only: forget every product marked owned.
        public static void ClearOwnedForTest() => owned.Clear();

        public static void Purchase(string productId, Action<bool> onResult) => Answer(productId, onResult);

        // Asks whether the product is owned, as a restore does.
        public static void Restore(string productId, Action<bool> onResult) => Answer(productId, onResult);

        static void Answer(string productId, Action<bool> onResult)
        {
            bool paid = owned.Contains(productId);
            Host.Print("store: " + productId + (paid ? " paid" : " not paid"));
            onResult?.Invoke(paid);
        }
    }
}
