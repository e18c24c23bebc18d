using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks whether to take an offer paid with a rewarded ad: yes plays the ad and the callback gets
/// whether it was watched; no gives false. The panel closes either way.
/// </summary>
public abstract class AdConfirmPanel : MonoBehaviour {
    Button myes_Button;
    public Button ccyes_Button { get {
            if (myes_Button == null) myes_Button = transform.Find("yes").GetComponent<Button>();
            return myes_Button;
        } }
    Button mno_Button;
    public Button ccno_Button { get {
            if (mno_Button == null) mno_Button = transform.Find("no").GetComponent<Button>();
            return mno_Button;
        } }

    GameManager.eAdsTag mAdsTag;
    Action<bool> mOnResult;

    protected static void Create<T>(GameManager.eAdsTag adsTag, Action<bool> onResult) where T : AdConfirmPanel {
        var root = ViewNode.Add<RectTransform>(GameManager.popupLayer, typeof(T).Name);
        ViewNode.Add<Button>(root, "yes");
        ViewNode.Add<Button>(root, "no");
        T panel = root.gameObject.AddComponent<T>();
        panel.mAdsTag = adsTag;
        panel.mOnResult = onResult;
    }

    void Awake() {
        ccyes_Button.onClick.AddListener(OnClickYes);
        ccno_Button.onClick.AddListener(OnClickNo);
    }

    void OnClickYes() {
        GameManager.PlayRewardsVideoAds(mAdsTag, Close);
    }

    void OnClickNo() {
        Close(false);
    }

    void Close(bool result) {
        Destroy(gameObject);
        mOnResult?.Invoke(result);
    }
}
