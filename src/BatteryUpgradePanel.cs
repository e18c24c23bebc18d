using System;

/// <summary>
/// Asks whether to upgrade the turret for a rewarded ad.
/// </summary>
public class BatteryUpgradePanel : AdConfirmPanel {
    public static void Create(Action<bool> onResult) {
        Create<BatteryUpgradePanel>(GameManager.eAdsTag.reward_battery_upgrade, onResult);
    }
}
