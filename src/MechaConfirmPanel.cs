using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks whether to switch into the mecha: yes plays the rewarded ad and the callback gets
/// whether it was watched; no gives false. The panel closes either way.
/// </summary>
public class MechaConfirmPanel : MonoBehaviour {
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

    Action<bool> mOnResult;

    public static void Create(Action<bool> onResult) {
        var root = ViewNode.Add<RectTransform>(GameManager.popupLayer, "MechaConfirmPanel");
        ViewNode.Add<Button>(root, "yes");
        ViewNode.Add<Button>(root, "no");
        root.gameObject.AddComponent<MechaConfirmPanel>().mOnResult = onResult;
    }

    void Awake() {
        ccyes_Button.onClick.AddListener(OnClickYes);
        ccno_Button.onClick.AddListener(OnClickNo);
    }

    void OnClickYes() {
        GameManager.PlayRewardsVideoAds(GameManager.eAdsTag.reward_use_mecha, Close);
    }

    void OnClickNo() {
        Close(false);
    }

    void Close(bool result) {
        Destroy(gameObject);
        mOnResult?.Invoke(result);
    }
}
