using System;

/// <summary>
/// Asks whether to switch into the mecha for a rewarded ad.
/// </summary>
public class MechaConfirmPanel : AdConfirmPanel {
    public static void Create(Action<bool> onResult) {
        Create<MechaConfirmPanel>(GameManager.eAdsTag.reward_use_mecha, onResult);
    }
}
