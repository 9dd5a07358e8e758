/*
 * Connects the ad network and the store to the game through a game-wide singleton. ShowVideo
 * allows one rewarded video at a time: videoPlaying blocks repeats until VideoFinished reports the
 * result to the scene's Gameplay, if one exists. Interstitials are skipped once SaveManager
 * records no-ads. Purchase and restore share one product id and one handler, which records only a
 * paid answer.
 */
using UnityEngine;
using AdNetwork;
using AppStore;

public class AdsManager : BaseGameManager<AdsManager> {

    public const string noAdsProductId = "no_ads";

    private bool videoPlaying = false;

    public bool IsVideoPlaying() {
        return videoPlaying;
    }

    public bool NeedToShowVideo() {
        return Advertisement.IsRewardedVideoReady();
    }

    public void ShowVideo() {
        if (videoPlaying || !Advertisement.IsRewardedVideoReady()) {
            return;
        }
        videoPlaying = true;
        Advertisement.ShowRewardedVideo(VideoFinished);
    }

    void VideoFinished(bool watched) {
        videoPlaying = false;
        if (Gameplay.Instance != null) {
            Gameplay.Instance.VideoShown(watched);
        }
    }

    public void ShowInterstitial() {
        if (!SaveManager.GetInstance().NoAds()) {
            Advertisement.ShowInterstitial();
        }
    }

    public void TestAds() {
        Advertisement.ShowTestInterstitial();
    }

    public void BuyNoAds() {
        Store.Purchase(noAdsProductId, NoAdsAnswered);
    }

    public void RestorePurchases() {
        Store.Restore(noAdsProductId, NoAdsAnswered);
    }

    void NoAdsAnswered(bool paid) {
        if (paid) {
            SaveManager.GetInstance().NoAdsBought();
        }
    }
}
