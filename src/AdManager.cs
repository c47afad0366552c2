/*
 * Keeps one ad controller alive across scenes, loads a bottom banner when it starts, and loads
 * other ads on demand. Other scripts reach it through the static instance. GameManager and
 * MainSceneManager call ShowInterstitialAd and ShowVideoAd. The id passed to ShowVideoAd is later
 * read by the reward handler to choose between the main-scene coin bonus (0) and resuming play
 * (1). Interstitials are reloaded after each show call, and rewarded videos after their reward or
 * close events.
 */
using UnityEngine;
using System;
using Facebook.Unity;
using GoogleMobileAds.Api;

public class AdManager : MonoBehaviour
{

    /// <summary>
    /// Created by RequestInterstitial and stays null until the first ShowInterstitialAd call, so
    /// that call can only start a load.
    /// </summary>
    private InterstitialAd interstitial;
    private RewardBasedVideoAd rewardBasedVideo;
    private BannerView bannerView;

    /// <summary>
    /// Stops the reward and close handlers from being added more than once. RequestRewardBasedVideo
    /// runs after every reward and every close, and it reuses the shared
    /// RewardBasedVideoAd.Instance each time.
    /// </summary>
    private bool rewardBasedEventHandlersSet = false;

    /// <summary>
    /// Set by ShowVideoAd just before the video is shown. HandleRewardBasedVideoRewarded reads it
    /// to pick the reward: 0 for the main-scene daily bonus, 1 for continuing a game.
    /// </summary>
    private int rewardedVideoID;

    /// <summary>
    /// When true, ShowInterstitialAd neither shows nor requests interstitials. Banners and rewarded
    /// videos do not check this flag.
    /// </summary>
    public static bool noAds;

    public static AdManager instance;

    /// <summary>
    /// The first instance survives scene loads. Any later copy destroys its own GameObject, so only
    /// one set of ad objects exists.
    /// </summary>
    public void Awake()
    {
        if (instance == null)
        {
            instance = this;

            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void Start()
    {
        string appId = "YOUR_ADMOB_APP_ID";

        MobileAds.Initialize(appId);

        RequestAds();
    }

    /// <summary>
    /// Only the banner is loaded here. Interstitial and rewarded ads are requested when first used.
    /// </summary>
    public void RequestAds()
    {
        RequestBanner();
    }

    private void RequestInterstitial()
    {
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

        interstitial = new InterstitialAd(adUnitId);

        AdRequest request = new AdRequest.Builder().Build();

        interstitial.LoadAd(request);
    }

    private void RequestRewardBasedVideo()
    {
        string adUnitId = "YOUR_REWARDED_VIDEO_AD_UNIT_ID";

        rewardBasedVideo = RewardBasedVideoAd.Instance;
        if (!rewardBasedEventHandlersSet)
        {
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            rewardBasedEventHandlersSet = true;
        }
        AdRequest request = new AdRequest.Builder().Build();

        rewardBasedVideo.LoadAd(request, adUnitId);
    }

    private void RequestBanner()
    {
        string adUnitId = "YOUR_BANNER_AD_UNIT_ID";

        bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder().Build();

        bannerView.LoadAd(request);

    }

    /// <summary>
    /// With id 0, the bonus goes through MainSceneManager when the Managers object exists;
    /// otherwise 20 coins are added straight to the saved coinCount, the same amount
    /// GetTheDailyBonus grants. With id 1, play resumes only if Managers is found. A new video is
    /// requested afterwards either way.
    /// </summary>
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        //main scene
        if (rewardedVideoID == 0)
        {
            GameObject managers = GameObject.Find("Managers");
            if (managers != null)
                managers.GetComponent<MainSceneManager>().GetTheDailyBonus();
            else
            {
                int coinCount = PlayerPrefs.GetInt("coinCount");
                coinCount += 20;
                PlayerPrefs.SetInt("coinCount", coinCount);
            }

        }
        //game scene
        else if (rewardedVideoID == 1)
        {
            GameObject managers = GameObject.Find("Managers");

            if (managers != null)
                managers.GetComponent<GameManager>().ContToPlay();
        }

        RequestRewardBasedVideo();
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        RequestRewardBasedVideo();
    }

    /// <summary>
    /// Shows a loaded interstitial and then starts loading the next one. The first call in a
    /// session therefore only loads, and an ad appears on a later call.
    /// </summary>
    public void ShowInterstitialAd()
    {
        if (!noAds)
        {
            if (interstitial != null && interstitial.IsLoaded())
            {
                interstitial.Show();
            }

            RequestInterstitial();
        }
    }

    /// <summary>
    /// While no video object exists, a call only starts a load. Later calls show the video if it
    /// has finished loading and do nothing otherwise. The id is stored only when a video is
    /// actually shown.
    /// </summary>
    public void ShowVideoAd(int id)
    {
        if (rewardBasedVideo != null)
        {
            if (rewardBasedVideo.IsLoaded())
            {
                rewardedVideoID = id;
                rewardBasedVideo.Show();
            }
        }
        else if (rewardBasedVideo == null)
        {
            RequestRewardBasedVideo();
        }

    }

    /// <summary>
    /// Releases the native banner and interstitial views when this object is destroyed.
    /// </summary>
    public void OnDestroy()
    {
        if (bannerView != null)
        {
            bannerView.Destroy();
        }

        if (interstitial != null)
        {
            interstitial.Destroy();
        }
    }


    public void DisableAds()
    {
        if (interstitial != null)
            interstitial.Destroy();
        if (bannerView != null)
            bannerView.Destroy();

    }


}
