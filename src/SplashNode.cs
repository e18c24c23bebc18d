using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The startup splash on the scene object "SplashNode": shows the channel's logo and texts, then
/// hides and calls back after its duration.
/// </summary>
public class SplashNode : MonoBehaviour {
    public float duration = 2f;

    Action mOnFinished;

    public void Show(Action onFinished) {
        mOnFinished = onFinished;
        if (DifferenceManager.showTaptapLogo) ViewNode.Add<Image>(transform, "taptapLogo");
        if (DifferenceManager.showSignature) ViewNode.Add<Text>(transform, "signature");
        if (DifferenceManager.showHealthTips) ViewNode.Add<Text>(transform, "healthTips");
        if (DifferenceManager.showUserPrivacy) {
            ViewNode.Add<Text>(transform, "privacy").text = GameManager.GetText(DifferenceManager.privacyStringKey);
            ViewNode.Add<Text>(transform, "userAgreement").text = GameManager.GetText(DifferenceManager.userAgreementStringKey);
        }
        Invoke("OnFinished", duration);
    }

    void OnFinished() {
        gameObject.SetActive(false);
        mOnFinished();
    }
}
