// Stand-in for the maker's app base class YHApplicationImp (ad, in-app purchase, analytics, remote config, local
// notification and login SDKs): plain. Nothing is fetched, shown or bought; it holds the state and keeps what the
// game sent, and a test may set the outcomes (the public fields, SetRemote, ClickAd, RestoreIap).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class YHApplicationImp : MonoBehaviour
{
    // One product of the store's catalogue.
    public class IapProduct
    {
        public string productId;
        public string price;
    }

    public string appTag = "";

    public bool interstitialAvailable, incentivizedAvailable;
    // The outcome ShowIncentivizedAd reports.
    public bool incentivizedRewarded;
    public bool bannerShown, loggedIn;

    public readonly List<string> analyticsEvents = new List<string>();
    // Each event with a copy of its parameters (a token event has "eventToken").
    public readonly List<KeyValuePair<string, Dictionary<string, object>>> analytics = new List<KeyValuePair<string, Dictionary<string, object>>>();
    public readonly List<string> notifications = new List<string>();
    public readonly Dictionary<string, string> nativeValues = new Dictionary<string, string>();

    // The catalogue, one product for each IAP index the data uses (spelled as the game spells it).
    public readonly List<IapProduct> IapProdcuts = new List<IapProduct>
    {
        new IapProduct { productId = "product_0", price = "$0.99" },
        new IapProduct { productId = "product_1", price = "$1.99" },
        new IapProduct { productId = "product_2", price = "$2.99" },
    };

    public event Action onGetRemoteParamsCompleted;
    public event Action onADWasClicked;
    public event Action<string, string> onIapRestored;

    readonly Dictionary<string, object> mRemote = new Dictionary<string, object>();

    // The app object lives across scenes; the remote parameters "arrive" on the first frame, after the
    // subclass's Awake has subscribed.
    protected virtual void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Invoke(nameof(RemoteParamsArrived), 0f);
    }

    protected virtual void Update()
    {
    }

    void RemoteParamsArrived()
    {
        onGetRemoteParamsCompleted?.Invoke();
    }

    public void SetRemote(string key, object value)
    {
        mRemote[key] = value;
    }

    public bool GetRemoteBool(string key, bool defaultValue)
    {
        return mRemote.TryGetValue(key, out object v) ? Convert.ToBoolean(v, CultureInfo.InvariantCulture) : defaultValue;
    }

    public int GetRemoteInt(string key, int defaultValue)
    {
        return mRemote.TryGetValue(key, out object v) ? Convert.ToInt32(v, CultureInfo.InvariantCulture) : defaultValue;
    }

    public float GetRemoteFloat(string key, float defaultValue)
    {
        return mRemote.TryGetValue(key, out object v) ? Convert.ToSingle(v, CultureInfo.InvariantCulture) : defaultValue;
    }

    public bool IsInterstitialAdAvailable()
    {
        return interstitialAvailable;
    }

    // The ad closes at once.
    public void ShowInterstitialAd(Action onClosed)
    {
        Debug.Log("Ads: interstitial shown");
        onClosed?.Invoke();
    }

    public bool IsIncentivizedAdAvailable()
    {
        return incentivizedAvailable;
    }

    public void ShowIncentivizedAd(Action<bool> onFinished)
    {
        Debug.Log("Ads: rewarded video shown, rewarded " + incentivizedRewarded);
        onFinished?.Invoke(incentivizedRewarded);
    }

    public void ShowBanner(bool flag)
    {
        bannerShown = true;
    }

    public void HideBanner()
    {
        bannerShown = false;
    }

    public void SetKeyValue2NativeCode(string key, string value)
    {
        nativeValues[key] = value;
    }

    // A click on the ad being shown, as the ad SDK reports it.
    public void ClickAd()
    {
        onADWasClicked?.Invoke();
    }

    public void RestoreIap(string productId, string receipt)
    {
        onIapRestored?.Invoke(productId, receipt);
    }

    public void AnalyticsCustom(string eventName, Dictionary<string, object> parameters)
    {
        var copy = new Dictionary<string, object>(parameters);
        var fields = new List<string>();
        foreach (var p in copy) fields.Add(p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture));
        Keep(eventName, copy, string.Join(" ", fields));
    }

    public void AnalyticsCustomWithEventToken(string eventName, string eventToken)
    {
        Keep(eventName, new Dictionary<string, object> { { "eventToken", eventToken } }, "eventToken=" + eventToken);
    }

    void Keep(string eventName, Dictionary<string, object> parameters, string text)
    {
        Debug.Log("Analytics: " + eventName + " " + text);
        analyticsEvents.Add(eventName);
        analytics.Add(new KeyValuePair<string, Dictionary<string, object>>(eventName, parameters));
    }

    public void RegisterLocalNotification()
    {
    }

    public void ClearAllLocalNotifications()
    {
        notifications.Clear();
    }

    // The next-day, third-day and fourth-day reminders.
    public void AddCommonLocalNotifications(string nextDayText, string thirdDayText, string fourthDayText)
    {
        notifications.Add(nextDayText);
        notifications.Add(thirdDayText);
        notifications.Add(fourthDayText);
    }

    public void Login()
    {
        Debug.Log("Login");
        loggedIn = true;
    }
}
