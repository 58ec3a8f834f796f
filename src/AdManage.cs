using UnityEngine;

using FyberPlugin;

public class AdManage : MonoBehaviour
{

    public delegate void adsFinished(bool iscomplete);
    public delegate void canGetReward(bool iscomplete);

    public static AdManage instance;
    public string HeyzaoAdsKey = "YOUR_HEYZAP_PUBLISHER_ID";

    public string AppID_IOS=string.Empty;
    public string AppID_Google=string.Empty;

    private float waitTime=1f;
    private float rateTime=10f;

    private static adsFinished adsFinishedListener;
    private static canGetReward canGetRewardListener;


    public bool noAds()
    {
        return PlayerPrefs.GetInt("ADSREMOVED") == 1 || PlayerPrefs.GetInt("noads") == 1;
    }
    // Use this for initialization
    void Awake()
    {
        if (instance!=null)
        {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
        instance = this;
        Debug.Log("AdmanageAwake");

        Heyzap.HeyzapAds.Start(HeyzaoAdsKey, Heyzap.HeyzapAds.FLAG_NO_OPTIONS);

    }

    void Start()
    {
        // fyberplugin frame rewardvideo callback
        Heyzap.HZIncentivizedAd.SetDisplayListener (RewardAdStateCallBack);
        Heyzap.HZInterstitialAd.SetDisplayListener (InterstitialListener);


        InvokeRepeating("FetchAd", waitTime, rateTime);
    }

    void InterstitialListener(string adState, string tag)
    {
        if (adState.Equals("show"))
        {
            AppsflyerMgr.instance.TrackEvent("601007", "1");
        }

        if (adState.Equals("hide"))
        {
        }


        if (adState.Equals("click"))
        {
            AppsflyerMgr.instance.TrackEvent("601008", "1");
        }

        if (adState.Equals("failed"))
        {
            AppsflyerMgr.instance.TrackEvent("601006", "1");
        }
            
        if (adState.Equals("available"))
        {
            Debug.Log("available");

        }
        if (adState.Equals("fetch_failed"))
        {
            Debug.Log("fetch_failed");
        }

        if (adState.Equals("audio_starting"))
        {
            Debug.Log("audio_starting");
        }

        if (adState.Equals("audio_finished"))
        {
            Debug.Log("audio_finished");
            if (adsFinishedListener!=null)
            {
                adsFinishedListener(true);
            }
        } 
    }

    void RewardAdStateCallBack(string adState, string tag)
    {
        if (adState.Equals("show"))
        {
            Debug.Log("show");
        }

        if (adState.Equals("hide"))
        {
            Debug.Log("hide");
        }


        if (adState.Equals("click"))
        {
            AppsflyerMgr.instance.TrackEvent("601012", "1");
        }

        if (adState.Equals("failed"))
        {
            Debug.Log("failed");
        }
            
        if (adState.Equals("available"))
        {
            Debug.Log("available");

        }
        if (adState.Equals("fetch_failed"))
        {
            AppsflyerMgr.instance.TrackEvent("601010", "1");
        }

        if (adState.Equals("audio_starting"))
        {
            Debug.Log("audio_starting");
        }

        if (adState.Equals("audio_finished"))
        {
            Debug.Log("audio_finished");
        }
        //激励视频完成
        if (adState.Equals("incentivized_result_complete"))
        {
            Debug.Log("incentivized_result_complete0");
            if (canGetRewardListener!=null)
            {
                AppsflyerMgr.instance.TrackEvent("601011", "1");
                canGetRewardListener(true);
            }
        }
        //激励视频未完成
        if (adState.Equals("incentivized_result_incomplete"))
        {
            Debug.Log("incentivized_result_incomplete0");
            if (canGetRewardListener!=null)
            {
                Debug.Log("incentivized_result_incomplete");
                canGetRewardListener(false);
            }
        }
    }

    //banner广告
    public void ShowAdBanner()
    {
        if (noAds())
        {
            Debug.Log("ShowAdBanner1");
            return;
        }

        AppsflyerMgr.instance.TrackEvent("601001", "1");

        Heyzap.HZBannerAd.ShowWithOptions(new Heyzap.HZBannerShowOptions {
            Position = Heyzap.HZBannerShowOptions.POSITION_BOTTOM,
        });
    }
    //banner广告关闭
    public void HideAdBanner()
    {
        Heyzap.HZBannerAd.Hide();
    }

    public void ShowVideoAd()
    {
        if (noAds())
        {
            return;
        }

        if (Heyzap.HZVideoAd.IsAvailable())
        {
            AppsflyerMgr.instance.TrackEvent("601013", "1");
            Heyzap.HZVideoAd.Show();
        }
    }

    //插屏广告
    public void ShowInterstitialAd()
    {
        if (noAds())
        {
            return;
        }
        if (Heyzap.HZInterstitialAd.IsAvailable())
        {
            AppsflyerMgr.instance.TrackEvent("601005", "1");
            Heyzap.HZInterstitialAd.Show();
        }
    }

    public void ShowIncentivizedAd()
    {
        Debug.Log("ShowIncentivizedAdPre");
        if (Heyzap.HZIncentivizedAd.IsAvailable())
        {
            AppsflyerMgr.instance.TrackEvent("601009", "1");
            Heyzap.HZIncentivizedAd.Show();
        }
    }


    //插屏回调
    public static void SetAdsFinishedListener(adsFinished listener)
    {
        adsFinishedListener = listener;
    }

    //奖励视频回调
    public static void SetDisplayListener(canGetReward listener)
    {
        canGetRewardListener = listener;
    }
    //显示插屏或视频广告
    public void ShowNoRewardAd(bool force=true)
    {
        Debug.Log("ShowNoRewardAdpre");
        if (force==false && noAds() == true)
        {
            Debug.Log("ShowNoRewardAd1");
            return;
        }
        if (Heyzap.HZInterstitialAd.IsAvailable())
        {
            AppsflyerMgr.instance.TrackEvent("601005", "1");
            Heyzap.HZInterstitialAd.Show();

        }
        else if (Heyzap.HZVideoAd.IsAvailable())
        {
            AppsflyerMgr.instance.TrackEvent("601013", "1");
            Heyzap.HZVideoAd.Show();
        }
      
    }

    public bool isNoRewardAdReady()
    {
        if (Heyzap.HZVideoAd.IsAvailable())
        {
            return true;
        }
        return Heyzap.HZInterstitialAd.IsAvailable();
    }
    public bool isVideoAdReady()
    {
        return Heyzap.HZVideoAd.IsAvailable();
    }
    public bool isInterstitialAdReady()
    {
        return Heyzap.HZInterstitialAd.IsAvailable();
    }
    public bool isIncentivizedAdReady()
    {
        return Heyzap.HZIncentivizedAd.IsAvailable();
    }
    private void FetchAd()
    {
        if (!Heyzap.HZVideoAd.IsAvailable()){
            Heyzap.HZVideoAd.Fetch();
        }

        if (!Heyzap.HZInterstitialAd.IsAvailable())
        {
            Heyzap.HZInterstitialAd.Fetch();
        }


        if (!Heyzap.HZIncentivizedAd.IsAvailable())
        {
            Heyzap.HZIncentivizedAd.Fetch();
        }
        
    }

   


    public void OpenAppStore()
    {
        #if UNITY_ANDROID
        Application.OpenURL("market://details?id=" + AppID_Google);

        #else
        Application.OpenURL("itms-apps://itunes.apple.com/app/" + AppID_IOS);
        #endif
    }
}
